// Stand-in Windows host: not part of the product. The host's side of the Windows security and .NET
// Framework calls the PowerShell module makes: domain logons, account SIDs and account rights (for the
// native advapi32 stand-in), and the regasm.exe and InstallUtil.exe programs (native/host_program.c).
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WindowsHost
{
    public static class Security
    {
        private const string DomainSidPrefix = "S-1-5-21-3623811015-3361044348-30300820-";

        /// <summary>
        /// The domain account DOMAIN\name (or name of the only domain), or null.
        /// </summary>
        public static XElement Account(XDocument doc, string domain, string name)
        {
            if (string.IsNullOrEmpty(domain) && name.Contains("\\"))
            {
                domain = name.Substring(0, name.IndexOf('\\'));
                name = name.Substring(name.IndexOf('\\') + 1);
            }
            XElement domainElement = doc.Root.Elements("Domain").FirstOrDefault(d => string.IsNullOrEmpty(domain) ||
                string.Equals((string)d.Attribute("NetBiosName"), domain, StringComparison.OrdinalIgnoreCase) ||
                string.Equals((string)d.Attribute("Name"), domain, StringComparison.OrdinalIgnoreCase));
            return domainElement == null ? null : domainElement.Elements("Account").FirstOrDefault(a => string.Equals((string)a.Attribute("Name"), name, StringComparison.OrdinalIgnoreCase));
        }

        public static bool Logon(XDocument doc, string domain, string name, string password)
        {
            XElement account = Account(doc, domain, name);
            return account != null && (string)account.Attribute("Password") == password;
        }

        /// <summary>
        /// An account's SID: the domain's SID and the account's place in the domain.
        /// </summary>
        public static string Sid(XDocument doc, string name)
        {
            XElement account = Account(doc, null, name);
            return account == null ? null : DomainSidPrefix + (1100 + account.ElementsBeforeSelf("Account").Count());
        }

        public static void AddAccountRight(XDocument doc, string machine, string sid, string right)
        {
            XElement machineElement = HostState.GetMachine(doc, machine);
            if (!machineElement.Elements("AccountRight").Any(r => (string)r.Attribute("Sid") == sid && (string)r.Attribute("Name") == right))
            {
                machineElement.Add(new XElement("AccountRight", new XAttribute("Sid", sid), new XAttribute("Name", right)));
            }
        }

        #region .NET Framework programs
        /// <summary>
        /// regasm.exe ASSEMBLY [/codebase] registers the assembly on this machine; with /unregister removes it.
        /// </summary>
        public static void RegAsm(XDocument doc, string[] args)
        {
            string assembly = args.First(a => !a.StartsWith("/"));
            string path = @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\" + Path.GetFileNameWithoutExtension(assembly.Replace('\\', '/'));
            XElement registry = HostState.GetMachine(doc, null).Element("Registry");
            XElement key = registry.Elements("Key").FirstOrDefault(k => string.Equals((string)k.Attribute("Path"), path, StringComparison.OrdinalIgnoreCase));
            if (args.Contains("/unregister", StringComparer.OrdinalIgnoreCase))
            {
                if (key == null)
                {
                    throw new HostException("RegAsm : error RA0000 : The assembly '" + assembly + "' is not registered.");
                }
                key.Remove();
                return;
            }
            key?.Remove();
            registry.Add(new XElement("Key", new XAttribute("Path", path), new XElement("Value", new XAttribute("Name", "CodeBase"), assembly)));
        }

        /// <summary>
        /// InstallUtil.exe [/u] PROGRAM installs the program as a service of its name on this machine, which
        /// starts and logs to the var dir beside the program's bin dir; /u uninstalls it.
        /// </summary>
        public static void InstallUtil(XDocument doc, string[] args)
        {
            string program = args.First(a => !a.StartsWith("/"));
            string name = Path.GetFileNameWithoutExtension(program.Replace('\\', '/'));
            XElement machine = HostState.GetMachine(doc, null);
            XElement service = Services.Find(doc, HostState.MachineName(machine), name);
            if (args.Contains("/u", StringComparer.OrdinalIgnoreCase))
            {
                if (service == null)
                {
                    throw new HostException("The service '" + name + "' is not installed.");
                }
                service.Remove();
                return;
            }
            if (service != null)
            {
                throw new HostException("The service '" + name + "' already exists.");
            }
            HostState.FindNamespace(doc, machine, @"root\cimv2").Add(HostState.NewInstance("Win32_Service", "Name", "string", name, "DisplayName", "string", name,
                "PathName", "string", program, "StartMode", "string", "Auto", "StartName", "string", "LocalSystem", "State", "string", "Running"));
            int bin = program.LastIndexOf(@"\bin\", StringComparison.OrdinalIgnoreCase);
            if (bin >= 0)
            {
                string varDir = program.Substring(0, bin) + @"\var";
                Directory.CreateDirectory(varDir);
                File.AppendAllText(Agent.VarFile(varDir, name + ".log"), DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " " + name + " service started" + Environment.NewLine);
            }
        }
        #endregion
    }
}
