namespace RENRILIO.FENDABEX.Common
{
    public enum UNCFormatCheck
    {
        /// <summary>
        /// Being zero, this is also what any unassigned field of this enum type holds.
        /// </summary>
        defaultFormat = 0,  // default used in case we are not sure what kind of format we're dealing with either FQDN, IP or just a short name.
        FQDNFormat = 1,     // FQDN format of the passed machine name parameter \\servername.domainname.example  
        IPFormat = 2,       // if the UNC path contains only an IP address and NOT an IP6     
        badFormat = 3       // if the computername/ip is neither of the above formats or if its badly formed. 
    }
}
