// Stand-in Windows host: not part of the product. It plays the Windows machines the product drives
// (their WMI namespaces, registry, services and files), the failover cluster and the domain, answering
// from one XML host state file named by the environment variable WINDOWS_HOST_STATE.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;

namespace WindowsHost
{
    /// <summary>
    /// The host state file. Every read loads it and every change saves it, so the state persists from one
    /// run to the next. In the file, %COMPUTERNAME% stands for this machine's name and %HOSTDIR% for the
    /// directory that holds WindowsHost.dll (the built console or module).
    /// </summary>
    public static class HostState
    {
        public const string StateVariable = "WINDOWS_HOST_STATE";

        public static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(StateVariable);
                if (string.IsNullOrEmpty(path))
                {
                    throw new InvalidOperationException("The Windows host state is not set: set " + StateVariable + " to a host state file.");
                }
                return path;
            }
        }

        public static string LocalName
        {
            get { return Dns.GetHostName(); }
        }

        public static string HostDirectory
        {
            get { return Path.GetDirectoryName(typeof(HostState).Assembly.Location); }
        }

        /// <summary>
        /// Loads the current state.
        /// </summary>
        public static XDocument Load()
        {
            using (FileStream stream = Open(FileAccess.Read, FileShare.Read))
            {
                return Parse(new StreamReader(stream).ReadToEnd());
            }
        }

        /// <summary>
        /// Loads the state, applies a change and saves it, holding the file for the whole change.
        /// </summary>
        public static T Update<T>(Func<XDocument, T> change)
        {
            using (FileStream stream = Open(FileAccess.ReadWrite, FileShare.None))
            {
                XDocument doc = Parse(new StreamReader(stream).ReadToEnd());
                T result = change(doc);
                stream.SetLength(0);
                doc.Save(stream);
                return result;
            }
        }

        public static void Update(Action<XDocument> change)
        {
            Update<bool>(doc => { change(doc); return true; });
        }

        private static XDocument Parse(string text)
        {
            text = text.Replace("%COMPUTERNAME%", LocalName).Replace("%HOSTDIR%", HostDirectory);
            return XDocument.Parse(text);
        }

        private static FileStream Open(FileAccess access, FileShare share)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new FileStream(FilePath, FileMode.Open, access, share);
                }
                catch (IOException) when (attempt < 200 && File.Exists(FilePath))
                {
                    Thread.Sleep(25);
                }
            }
        }

        #region Machines
        /// <summary>
        /// The machine of the given name; null, "", "." and "localhost" name this machine.
        /// </summary>
        public static XElement FindMachine(XDocument doc, string name)
        {
            if (string.IsNullOrEmpty(name) || name == "." || name.Equals("localhost", StringComparison.OrdinalIgnoreCase))
            {
                name = LocalName;
            }
            string shortName = name.Split('.')[0];
            return doc.Root.Elements("Machine").FirstOrDefault(m =>
                string.Equals((string)m.Attribute("Name"), name, StringComparison.OrdinalIgnoreCase) ||
                string.Equals((string)m.Attribute("Name"), shortName, StringComparison.OrdinalIgnoreCase));
        }

        public static XElement GetMachine(XDocument doc, string name)
        {
            XElement machine = FindMachine(doc, name);
            if (machine == null)
            {
                throw new IOException("The network path was not found: " + name);
            }
            return machine;
        }

        public static string MachineName(XElement machine)
        {
            return (string)machine.Attribute("Name");
        }

        /// <summary>
        /// True when the machine runs the cluster service, which makes the cluster's namespace visible from it.
        /// </summary>
        public static bool IsClusterServiceRunning(XElement machine)
        {
            XElement service = Instances(machine.Elements("Namespace").FirstOrDefault(IsCimv2), "Win32_Service")
                .FirstOrDefault(s => string.Equals(Text(s, "Name"), "ClusSvc", StringComparison.OrdinalIgnoreCase));
            return service != null && Text(service, "State") == "Running";
        }

        /// <summary>
        /// A WMI namespace as seen from a machine: its own namespaces, and the cluster-wide ones (at the
        /// root of the state) while its cluster service runs.
        /// </summary>
        public static XElement FindNamespace(XDocument doc, XElement machine, string name)
        {
            name = name.Replace('/', '\\').Trim('\\');
            XElement ns = machine.Elements("Namespace").FirstOrDefault(n => NameIs(n, name));
            if (ns == null && IsClusterServiceRunning(machine))
            {
                ns = doc.Root.Elements("Namespace").FirstOrDefault(n => NameIs(n, name));
            }
            return ns;
        }

        private static bool IsCimv2(XElement ns)
        {
            return NameIs(ns, @"root\cimv2");
        }

        private static bool NameIs(XElement element, string name)
        {
            return string.Equals((string)element.Attribute("Name"), name, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Instances
        public static IEnumerable<XElement> Instances(XElement ns, string className)
        {
            if (ns == null)
            {
                return Enumerable.Empty<XElement>();
            }
            return ns.Elements("Instance").Where(i => string.Equals((string)i.Attribute("Class"), className, StringComparison.OrdinalIgnoreCase));
        }

        public static XElement Property(XElement instance, string name)
        {
            return instance.Elements("P").FirstOrDefault(p => string.Equals((string)p.Attribute("Name"), name, StringComparison.OrdinalIgnoreCase));
        }

        public static string Text(XElement instance, string name)
        {
            XElement p = Property(instance, name);
            return p == null ? null : p.Value;
        }

        /// <summary>
        /// Sets a scalar property of an instance, adding it when it is missing.
        /// </summary>
        public static void SetText(XElement instance, string name, string type, string value)
        {
            XElement p = Property(instance, name);
            if (p == null)
            {
                p = new XElement("P", new XAttribute("Name", name), new XAttribute("Type", type));
                instance.Add(p);
            }
            p.RemoveNodes();
            p.Value = value ?? string.Empty;
        }

        public static XElement NewInstance(string className, params object[] properties)
        {
            XElement instance = new XElement("Instance", new XAttribute("Class", className));
            for (int i = 0; i + 2 < properties.Length; i += 3)
            {
                SetText(instance, (string)properties[i], (string)properties[i + 1], Convert.ToString(properties[i + 2], System.Globalization.CultureInfo.InvariantCulture));
            }
            return instance;
        }
        #endregion
    }
}
