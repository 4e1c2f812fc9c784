// Stand-in Windows host: not part of the product. The Garladex backup agent (avagent) that runs as a
// cluster service, and its backup server (MCS, the BackupServer element of the host state): a started
// agent registers its client with the server, writing cid.bin and avagent.log lines in its var dir.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace WindowsHost
{
    public static class Agent
    {
        public const string CidFile = "cid.bin";
        public const string LogFile = "avagent.log";

        /// <summary>
        /// The value of a --name=value flag of an agent command line, without quotes; null when missing.
        /// </summary>
        public static string Flag(string parameters, string name)
        {
            Match match = Regex.Match(parameters ?? string.Empty, @"(^|\s)--" + Regex.Escape(name) + @"=(""[^""]*""|\S*)");
            return match.Success ? match.Groups[2].Value.Trim('"') : null;
        }

        /// <summary>
        /// A file of the var dir, named as the product names it (var dir + "\" + file).
        /// </summary>
        public static string VarFile(string varDir, string file)
        {
            return varDir.TrimEnd('\\') + "\\" + file;
        }

        private static void Log(string varDir, string message)
        {
            if (!Directory.Exists(varDir))
            {
                Directory.CreateDirectory(varDir);
            }
            File.AppendAllText(VarFile(varDir, LogFile), DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " avagent " + message + Environment.NewLine);
        }

        private static XElement Server(XDocument doc, string address)
        {
            return doc.Root.Elements("BackupServer").FirstOrDefault(s =>
                string.Equals((string)s.Attribute("Name"), address, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(((string)s.Attribute("Name") ?? string.Empty).Split('.')[0], address, StringComparison.OrdinalIgnoreCase) ||
                string.Equals((string)s.Attribute("Address"), address, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Starts the agent of the given command line: it registers its client (--hostname, else the
        /// network name of its cluster group) with the backup server.
        /// </summary>
        public static void Start(XDocument doc, string parameters, string defaultClient)
        {
            string varDir = Flag(parameters, "vardir");
            if (string.IsNullOrEmpty(varDir))
            {
                throw new HostException("The agent has no --vardir.");
            }
            string address = Flag(parameters, "mcsaddr");
            string port = Flag(parameters, "mcsport") ?? "28001";
            string domain = Flag(parameters, "dpndomain") ?? "/clients";
            string client = Flag(parameters, "hostname") ?? defaultClient;
            Log(varDir, "INFO <0000>: starting, server " + address + ":" + port + ", domain " + domain + ", client " + client);

            XElement server = string.IsNullOrEmpty(address) ? null : Server(doc, address);
            if (server == null || (string)server.Attribute("Port") != port)
            {
                Log(varDir, "ERROR <0000>: unable to contact the MCS at " + address + ":" + port + ".");
                return;
            }
            if (!server.Elements("Domain").Any(d => string.Equals(((string)d.Attribute("Path")).TrimStart('/'), domain.TrimStart('/'), StringComparison.OrdinalIgnoreCase)))
            {
                Log(varDir, "ERROR <0000>: MCS#112 the domain " + domain + " does not exist on the MCS.");
                return;
            }
            XElement registered = server.Elements("Client").FirstOrDefault(c => string.Equals((string)c.Attribute("Name"), client, StringComparison.OrdinalIgnoreCase));
            if (registered != null && !string.Equals((string)registered.Attribute("Domain"), domain, StringComparison.OrdinalIgnoreCase))
            {
                Log(varDir, "ERROR <0000>: MCS#115 the client " + client + " is registered in the domain " + (string)registered.Attribute("Domain") + ".");
                return;
            }
            string cid = registered != null ? (string)registered.Attribute("Cid") : Guid.NewGuid().ToString("N");
            if (registered == null)
            {
                server.Add(new XElement("Client", new XAttribute("Name", client), new XAttribute("Domain", domain), new XAttribute("Cid", cid)));
            }
            File.WriteAllBytes(VarFile(varDir, CidFile), Convert.FromHexString(cid));
            Log(varDir, "INFO <0000>: registered client " + client + " in " + domain + " with the MCS " + address + ", cid " + cid + ".");
        }

        /// <summary>
        /// Deregisters the agent's client from the backup server.
        /// </summary>
        public static void Deregister(XDocument doc, string parameters, string defaultClient)
        {
            string varDir = Flag(parameters, "vardir");
            string address = Flag(parameters, "mcsaddr");
            string client = Flag(parameters, "hostname") ?? defaultClient;
            XElement server = string.IsNullOrEmpty(address) ? null : Server(doc, address);
            XElement registered = server == null ? null : server.Elements("Client").FirstOrDefault(c => string.Equals((string)c.Attribute("Name"), client, StringComparison.OrdinalIgnoreCase));
            if (registered != null)
            {
                registered.Remove();
            }
            if (!string.IsNullOrEmpty(varDir))
            {
                Log(varDir, "INFO <0000>: client " + client + " deregistered from the MCS " + address + ".");
            }
        }

        /// <summary>
        /// True when the agent of the var dir has registered (its cid.bin exists).
        /// </summary>
        public static bool IsRegistered(string varDir)
        {
            return File.Exists(VarFile(varDir, CidFile));
        }
    }
}
