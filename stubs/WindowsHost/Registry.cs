// Stand-in Windows host: not part of the product. The registry (Microsoft.Win32) of the machines in the
// host state: Machine/Registry/Key elements with Value children (Kind String, ExpandString, DWord, QWord,
// MultiString), read on this machine or on a remote one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WindowsHost;

namespace Microsoft.Win32
{
    public enum RegistryHive { ClassesRoot = -2147483648, CurrentUser = -2147483647, LocalMachine = -2147483646, Users = -2147483645, CurrentConfig = -2147483643 }

    public static class Registry
    {
        public static readonly RegistryKey LocalMachine = new RegistryKey(".", "HKEY_LOCAL_MACHINE");

        /// <summary>
        /// A value of a key named by its full path on this machine: null when the key does not exist.
        /// </summary>
        public static object GetValue(string keyName, string valueName, object defaultValue)
        {
            int slash = keyName.IndexOf('\\');
            // Any text before the first backslash is taken as the root here, whereas
            // Microsoft.Win32's Registry.GetValue throws ArgumentException when the key name does
            // not begin with a valid registry root.
            RegistryKey root = new RegistryKey(".", slash < 0 ? keyName : keyName.Substring(0, slash));
            RegistryKey key = slash < 0 ? root : root.OpenSubKey(keyName.Substring(slash + 1));
            return key == null ? null : key.GetValue(valueName, defaultValue);
        }
    }

    public class RegistryKey : IDisposable
    {
        private readonly string machine;

        internal RegistryKey(string machine, string name)
        {
            this.machine = machine;
            Name = name.TrimEnd('\\');
        }

        public string Name { get; private set; }

        public static RegistryKey OpenRemoteBaseKey(RegistryHive hKey, string machineName)
        {
            HostState.GetMachine(HostState.Load(), machineName);
            // Only LocalMachine gets its HKEY_ name here; every other hive keeps its enum name
            // (such as "CurrentUser"), unlike the real class, which names it HKEY_CURRENT_USER.
            return new RegistryKey(machineName, hKey == RegistryHive.LocalMachine ? "HKEY_LOCAL_MACHINE" : hKey.ToString());
        }

        private List<XElement> Keys(XDocument doc)
        {
            XElement registry = HostState.GetMachine(doc, machine).Element("Registry");
            return registry == null ? new List<XElement>() : registry.Elements("Key").ToList();
        }

        private static string Normalize(string path)
        {
            return string.Join("\\", path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public RegistryKey OpenSubKey(string name)
        {
            string path = Normalize(Name + "\\" + name);
            bool exists = Keys(HostState.Load()).Any(k =>
            {
                string keyPath = Normalize((string)k.Attribute("Path"));
                return keyPath.Equals(path, StringComparison.OrdinalIgnoreCase) || keyPath.StartsWith(path + "\\", StringComparison.OrdinalIgnoreCase);
            });
            return exists ? new RegistryKey(machine, path) : null;
        }

        public string[] GetSubKeyNames()
        {
            string prefix = Normalize(Name) + "\\";
            return Keys(HostState.Load())
                .Select(k => Normalize((string)k.Attribute("Path")))
                .Where(p => p.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Substring(prefix.Length).Split('\\')[0])
                .Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }

        private XElement Value(string name)
        {
            XElement key = Keys(HostState.Load()).FirstOrDefault(k => Normalize((string)k.Attribute("Path")).Equals(Normalize(Name), StringComparison.OrdinalIgnoreCase));
            return key == null ? null : key.Elements("Value").FirstOrDefault(v => string.Equals((string)v.Attribute("Name") ?? string.Empty, name ?? string.Empty, StringComparison.OrdinalIgnoreCase));
        }

        public object GetValue(string name)
        {
            return GetValue(name, null);
        }

        public object GetValue(string name, object defaultValue)
        {
            XElement value = Value(name);
            if (value == null)
            {
                return defaultValue;
            }
            switch ((string)value.Attribute("Kind") ?? "String")
            {
                case "DWord": return int.Parse(value.Value, CultureInfo.InvariantCulture);
                case "QWord": return long.Parse(value.Value, CultureInfo.InvariantCulture);
                case "MultiString": return value.Elements("V").Select(v => v.Value).ToArray();
                // ExpandString values come back unexpanded here, whereas the real GetValue expands
                // their environment variables.
                default: return value.Value;
            }
        }

        /// <summary>
        /// Nothing is released here, so the key stays usable after Dispose, unlike the real class,
        /// which throws ObjectDisposedException.
        /// </summary>
        public void Dispose() { }

        public override string ToString()
        {
            return Name;
        }
    }
}
