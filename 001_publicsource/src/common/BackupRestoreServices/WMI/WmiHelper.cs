using System.Management;

namespace RENRILIO.FENDABEX.WMI
{
    public enum ReturnCode
    {
        Completed = 0,
        Started = 4096,
        Failed = 32768,
        AccessDenied = 32769,
        NotSupported = 32770,
        Unknown = 32771,
        Timeout = 32772,
        InvalidParameter = 32773,
        SystemInUse = 32774,
        InvalidState = 32775,
        IncorrectDataType = 32776,
        SystemNotAvailable = 32777,
        OutOfMemory = 32778
    };
}
