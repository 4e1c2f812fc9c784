// Stand-in Windows host: not part of the product. WMI values, object paths, classes and associations
// of the host state (see HostState.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace WindowsHost
{
    /// <summary>
    /// Typed WMI property values as the state file stores them: a P element with a Type attribute
    /// (string, boolean, uint8..uint64, sint8..sint64, real64, datetime, ref, object, each also as an array "T[]").
    /// </summary>
    public static class Cim
    {
        #region Values
        public static object Read(XElement p)
        {
            string type = (string)p.Attribute("Type") ?? "string";
            // A null array that Write stored (a Null attribute and no V elements) comes back from
            // here as an empty array, because this branch runs before the Null check. WMI gives
            // null for a null array property.
            if (type.EndsWith("[]"))
            {
                string itemType = type.Substring(0, type.Length - 2);
                List<XElement> items = p.Elements("V").ToList();
                Array array = Array.CreateInstance(ClrType(itemType), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(Scalar(itemType, items[i]), i);
                }
                return array;
            }
            if ((bool?)p.Attribute("Null") == true)
            {
                return null;
            }
            return Scalar(type, p);
        }

        private static object Scalar(string type, XElement element)
        {
            string text = element.Value;
            switch (type)
            {
                case "boolean": return bool.Parse(text);
                case "uint8": return byte.Parse(text, CultureInfo.InvariantCulture);
                case "uint16": return ushort.Parse(text, CultureInfo.InvariantCulture);
                case "uint32": return uint.Parse(text, CultureInfo.InvariantCulture);
                case "uint64": return ulong.Parse(text, CultureInfo.InvariantCulture);
                case "sint8": return sbyte.Parse(text, CultureInfo.InvariantCulture);
                case "sint16": return short.Parse(text, CultureInfo.InvariantCulture);
                case "sint32": return int.Parse(text, CultureInfo.InvariantCulture);
                case "sint64": return long.Parse(text, CultureInfo.InvariantCulture);
                case "real64": return double.Parse(text, CultureInfo.InvariantCulture);
                case "object": return element.Element("Instance");
                default: return text;
            }
        }

        public static Type ClrType(string type)
        {
            switch (type)
            {
                case "boolean": return typeof(bool);
                case "uint8": return typeof(byte);
                case "uint16": return typeof(ushort);
                case "uint32": return typeof(uint);
                case "uint64": return typeof(ulong);
                case "sint8": return typeof(sbyte);
                case "sint16": return typeof(short);
                case "sint32": return typeof(int);
                case "sint64": return typeof(long);
                case "real64": return typeof(double);
                case "object": return typeof(object);
                default: return typeof(string);
            }
        }

        /// <summary>
        /// Converts a value to a property's CIM type, as WMI does when a property is set.
        /// </summary>
        public static object Convert(string type, object value)
        {
            if (value == null) return null;
            if (type.EndsWith("[]"))
            {
                Type itemType = ClrType(type.Substring(0, type.Length - 2));
                Array source = value as Array ?? new object[] { value };
                Array target = Array.CreateInstance(itemType, source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    target.SetValue(Convert(type.Substring(0, type.Length - 2), source.GetValue(i)), i);
                }
                return target;
            }
            if (type == "object" || value is XElement) return value;
            if (value.GetType().IsEnum) value = System.Convert.ToInt64(value);
            Type clr = ClrType(type);
            if (clr == typeof(string)) return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (clr == typeof(bool) && value is string) return bool.Parse((string)value);
            return System.Convert.ChangeType(value, clr, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes a value into a P element of the given type.
        /// </summary>
        public static void Write(XElement p, object value)
        {
            string type = (string)p.Attribute("Type") ?? "string";
            p.RemoveNodes();
            p.SetAttributeValue("Null", null);
            if (value == null)
            {
                p.SetAttributeValue("Null", true);
                return;
            }
            value = Convert(type, value);
            if (type.EndsWith("[]"))
            {
                foreach (object item in (Array)value)
                {
                    p.Add(new XElement("V", ScalarText(item)));
                }
            }
            else if (value is XElement)
            {
                p.Add(new XElement((XElement)value));
            }
            else
            {
                p.Value = ScalarText(value);
            }
        }

        private static string ScalarText(object value)
        {
            if (value is bool) return (bool)value ? "true" : "false";
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        #endregion

        #region Classes
        /// <summary>
        /// True when className is baseName or derives from it (Class elements of the namespace give the bases).
        /// </summary>
        public static bool IsA(XElement ns, string className, string baseName)
        {
            for (int depth = 0; className != null && depth < 16; depth++)
            {
                if (string.Equals(className, baseName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                XElement cls = ns == null ? null : ns.Elements("Class").FirstOrDefault(c => string.Equals((string)c.Attribute("Name"), className, StringComparison.OrdinalIgnoreCase));
                className = cls == null ? null : (string)cls.Attribute("Base");
            }
            return false;
        }
        #endregion

        #region Paths
        /// <summary>
        /// The key properties of an instance: its ref properties for an association, else Name.
        /// </summary>
        public static List<string> KeyNames(XElement instance)
        {
            List<string> refs = instance.Elements("P").Where(p => (string)p.Attribute("Type") == "ref").Select(p => (string)p.Attribute("Name")).ToList();
            if (refs.Count > 0)
            {
                return refs;
            }
            string key = (string)instance.Attribute("Key");
            return new List<string>(key != null ? key.Split(',') : new[] { "Name" });
        }

        /// <summary>
        /// The instance's relative path, e.g. MSCluster_Resource.Name="SQL Server".
        /// </summary>
        public static string RelativePath(XElement instance)
        {
            StringBuilder sb = new StringBuilder((string)instance.Attribute("Class"));
            string separator = ".";
            foreach (string key in KeyNames(instance))
            {
                XElement p = HostState.Property(instance, key);
                string value = p == null ? string.Empty : p.Value;
                sb.Append(separator).Append(key).Append("=\"").Append(value.Replace("\\", "\\\\").Replace("\"", "\\\"")).Append('"');
                separator = ",";
            }
            return sb.ToString();
        }

        /// <summary>
        /// Splits an object path (\\server\namespace:Class.Key="value",...) into its parts.
        /// </summary>
        public static ObjectPath ParsePath(string path)
        {
            ObjectPath result = new ObjectPath();
            path = path.Trim();
            int colon = path.IndexOf(':');
            int quote = path.IndexOf('"');
            int apostrophe = path.IndexOf('\'');
            int firstQuote = quote < 0 ? apostrophe : (apostrophe < 0 ? quote : Math.Min(quote, apostrophe));
            if (colon >= 0 && (firstQuote < 0 || colon < firstQuote))
            {
                string prefix = path.Substring(0, colon);
                path = path.Substring(colon + 1);
                if (prefix.StartsWith(@"\\") || prefix.StartsWith("//"))
                {
                    prefix = prefix.Substring(2);
                    int slash = prefix.IndexOfAny(new[] { '\\', '/' });
                    result.Server = slash < 0 ? prefix : prefix.Substring(0, slash);
                    result.Namespace = slash < 0 ? null : prefix.Substring(slash + 1);
                }
                else
                {
                    result.Namespace = prefix;
                }
            }
            int dot = path.IndexOf('.');
            int equals = path.IndexOf('=');
            if (dot < 0 || (equals >= 0 && equals < dot))
            {
                result.ClassName = equals < 0 ? path : path.Substring(0, path.IndexOf('='));
                return result;
            }
            result.ClassName = path.Substring(0, dot);
            string keys = path.Substring(dot + 1);
            int pos = 0;
            while (pos < keys.Length)
            {
                int eq = keys.IndexOf('=', pos);
                if (eq < 0) break;
                string name = keys.Substring(pos, eq - pos).Trim();
                pos = eq + 1;
                StringBuilder value = new StringBuilder();
                if (pos < keys.Length && (keys[pos] == '"' || keys[pos] == '\''))
                {
                    char q = keys[pos++];
                    while (pos < keys.Length && keys[pos] != q)
                    {
                        if (keys[pos] == '\\' && pos + 1 < keys.Length) pos++;
                        value.Append(keys[pos++]);
                    }
                    pos++;
                }
                else
                {
                    while (pos < keys.Length && keys[pos] != ',') value.Append(keys[pos++]);
                }
                result.Keys[name] = value.ToString();
                while (pos < keys.Length && (keys[pos] == ',' || keys[pos] == ' ')) pos++;
            }
            return result;
        }

        /// <summary>
        /// True when the instance is the object the path names.
        /// </summary>
        public static bool Matches(XElement ns, XElement instance, ObjectPath path)
        {
            if (!IsA(ns, (string)instance.Attribute("Class"), path.ClassName))
            {
                return false;
            }
            // A singleton path such as Cls=@ parses to a class name with no keys, so here it
            // matches no instance and Find gives null. WMI resolves such a path to the class's
            // single instance.
            if (path.Keys.Count == 0)
            {
                return false;
            }
            foreach (KeyValuePair<string, string> key in path.Keys)
            {
                XElement p = HostState.Property(instance, key.Key);
                if (p == null)
                {
                    return false;
                }
                string value = p.Value;
                if ((string)p.Attribute("Type") == "ref")
                {
                    if (!SamePath(ns, value, key.Value)) return false;
                }
                else if (!string.Equals(value, key.Value, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool SamePath(XElement ns, string a, string b)
        {
            ObjectPath pa = ParsePath(a);
            ObjectPath pb = ParsePath(b);
            return string.Equals(pa.ClassName, pb.ClassName, StringComparison.OrdinalIgnoreCase) &&
                   pa.Keys.Count == pb.Keys.Count &&
                   pa.Keys.All(k => pb.Keys.ContainsKey(k.Key) && string.Equals(pb.Keys[k.Key], k.Value, StringComparison.OrdinalIgnoreCase));
        }

        public static XElement Find(XElement ns, ObjectPath path)
        {
            return ns == null ? null : ns.Elements("Instance").FirstOrDefault(i => Matches(ns, i, path));
        }
        #endregion

        #region Associations
        /// <summary>
        /// The association instances of the namespace that refer to the instance, with the name of the
        /// ref property that refers to it (its role).
        /// </summary>
        public static IEnumerable<KeyValuePair<XElement, string>> References(XElement ns, XElement instance)
        {
            foreach (XElement association in ns.Elements("Instance"))
            {
                foreach (XElement p in association.Elements("P").Where(p => (string)p.Attribute("Type") == "ref"))
                {
                    if (Matches(ns, instance, ParsePath(p.Value)))
                    {
                        yield return new KeyValuePair<XElement, string>(association, (string)p.Attribute("Name"));
                    }
                }
            }
        }

        /// <summary>
        /// The objects associated with the instance (ASSOCIATORS OF), filtered as WQL's WHERE clause does.
        /// </summary>
        public static List<XElement> Associators(XElement ns, XElement instance, string resultClass, string role, string assocClass)
        {
            List<XElement> result = new List<XElement>();
            foreach (KeyValuePair<XElement, string> reference in References(ns, instance))
            {
                XElement association = reference.Key;
                if (role != null && !string.Equals(reference.Value, role, StringComparison.OrdinalIgnoreCase)) continue;
                if (assocClass != null && !IsA(ns, (string)association.Attribute("Class"), assocClass)) continue;
                foreach (XElement p in association.Elements("P").Where(p => (string)p.Attribute("Type") == "ref"))
                {
                    if (string.Equals((string)p.Attribute("Name"), reference.Value, StringComparison.OrdinalIgnoreCase)) continue;
                    XElement other = Find(ns, ParsePath(p.Value));
                    if (other == null || result.Contains(other)) continue;
                    if (resultClass != null && !IsA(ns, (string)other.Attribute("Class"), resultClass)) continue;
                    result.Add(other);
                }
            }
            return result;
        }
        #endregion
    }

    /// <summary>
    /// The parts of a WMI object path.
    /// </summary>
    public class ObjectPath
    {
        public string Server;
        public string Namespace;
        public string ClassName;
        public Dictionary<string, string> Keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }
}
