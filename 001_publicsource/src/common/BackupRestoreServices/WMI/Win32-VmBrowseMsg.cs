using System.Management;

namespace RENRILIO.FENDABEX.WMI

{
    public enum VmBrowseType
    {
        ShowAll = 0 ,
        ShowSMB = 1,
        ShowCSV = 2,

    }
}
