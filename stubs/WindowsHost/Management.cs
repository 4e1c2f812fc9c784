// Stand-in Windows host: not part of the product. The WMI client (System.Management) that the product
// calls, answered from the host state (see HostState.cs): scopes, queries, instances, associations and methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using WindowsHost;

namespace System.Management
{
    public enum ManagementStatus
    {
        NoError = 0,
        Failed = -2147217407,
        NotFound = -2147217406,
        AccessDenied = -2147217405,
        InvalidParameter = -2147217400,
        InvalidClass = -2147217392,
        InvalidNamespace = -2147217394,
        InvalidQuery = -2147217385,
        InvalidMethod = -2147217363
    }

    public enum AuthenticationLevel { Default = 0, None = 1, Connect = 2, Call = 3, Packet = 4, PacketIntegrity = 5, PacketPrivacy = 6, Unchanged = -1 }

    public class ManagementException : SystemException
    {
        public ManagementException(ManagementStatus errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public ManagementStatus ErrorCode { get; private set; }
    }

    public class ManagementNamedValueCollection { }

    public class ObjectGetOptions
    {
        public ObjectGetOptions(ManagementNamedValueCollection context) { }
    }

    public class InvokeMethodOptions { }

    public class ConnectionOptions
    {
        /// <summary>
        /// The credentials and authentication level are stored but never checked anywhere in this
        /// stub, so any user name or password connects. Real WMI authenticates them and refuses
        /// credentials on a local connection.
        /// </summary>
        public AuthenticationLevel Authentication { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class ManagementPath
    {
        public ManagementPath() { Path = string.Empty; }
        public ManagementPath(string path) { Path = path ?? string.Empty; }

        public string Path { get; set; }
        public string ClassName { get { return Cim.ParsePath(Path).ClassName; } }
        public string RelativePath { get { string p = Path; int c = p.IndexOf(':'); return c >= 0 && p.StartsWith(@"\\") ? p.Substring(c + 1) : p; } }
        public bool IsClass { get { return Cim.ParsePath(Path).Keys.Count == 0; } }
        public override string ToString() { return Path; }
    }

    /// <summary>
    /// A WMI namespace on a machine: \\machine\namespace, or a namespace of this machine.
    /// </summary>
    public class ManagementScope
    {
        public ManagementScope() : this(@"root\cimv2") { }
        public ManagementScope(string path) : this(path, null) { }
        public ManagementScope(string path, ConnectionOptions options)
        {
            Path = new ManagementPath(path);
            Options = options ?? new ConnectionOptions();
        }

        public ManagementPath Path { get; set; }
        public ConnectionOptions Options { get; set; }
        public bool IsConnected { get; private set; }

        internal string Machine
        {
            get
            {
                string p = Path.Path.Replace('/', '\\');
                if (!p.StartsWith(@"\\")) return ".";
                p = p.Substring(2);
                int slash = p.IndexOf('\\');
                return slash < 0 ? p : p.Substring(0, slash);
            }
        }

        internal string NamespaceName
        {
            get
            {
                string p = Path.Path.Replace('/', '\\');
                if (p.StartsWith(@"\\"))
                {
                    p = p.Substring(2);
                    int slash = p.IndexOf('\\');
                    p = slash < 0 ? @"root\cimv2" : p.Substring(slash + 1);
                }
                return string.IsNullOrEmpty(p) ? @"root\cimv2" : p;
            }
        }

        public void Connect()
        {
            Resolve(HostState.Load());
            IsConnected = true;
        }

        /// <summary>
        /// The machine and namespace elements of this scope in a loaded state; throws as WMI does when
        /// the machine cannot be reached or the namespace does not exist there.
        /// </summary>
        internal XElement Resolve(XDocument doc, out XElement machine)
        {
            machine = HostState.FindMachine(doc, Machine);
            if (machine == null)
            {
                throw new System.Runtime.InteropServices.COMException("The RPC server is unavailable. (" + Machine + ")", unchecked((int)0x800706BA));
            }
            XElement ns = HostState.FindNamespace(doc, machine, NamespaceName);
            if (ns == null)
            {
                throw new ManagementException(ManagementStatus.InvalidNamespace, "Invalid namespace " + NamespaceName);
            }
            return ns;
        }

        internal XElement Resolve(XDocument doc)
        {
            XElement machine;
            return Resolve(doc, out machine);
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query) { QueryString = query; }
        public string QueryString { get; set; }
        public override string ToString() { return QueryString; }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        public ManagementObjectSearcher(string queryString) : this(new ManagementScope(), new ObjectQuery(queryString)) { }
        public ManagementObjectSearcher(string scope, string queryString) : this(new ManagementScope(scope), new ObjectQuery(queryString)) { }
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            Scope = scope;
            Query = query;
        }

        public ManagementScope Scope { get; set; }
        public ObjectQuery Query { get; set; }

        public ManagementObjectCollection Get()
        {
            XDocument doc = HostState.Load();
            XElement machine;
            XElement ns = Scope.Resolve(doc, out machine);
            WqlResult result = Wql.Run(ns, Query.QueryString);
            List<ManagementBaseObject> objects = new List<ManagementBaseObject>();
            foreach (XElement instance in result.Instances)
            {
                objects.Add(ManagementObject.FromInstance(Scope, HostState.MachineName(machine), ns, instance, result.Properties));
            }
            return new ManagementObjectCollection(objects);
        }

        public void Dispose() { }
    }

    public class ManagementObjectCollection : ICollection, IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> items;

        internal ManagementObjectCollection(List<ManagementBaseObject> items)
        {
            this.items = items;
        }

        public int Count { get { return items.Count; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return this; } }
        public void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public void Dispose() { }
    }

    public class PropertyData
    {
        private readonly ManagementBaseObject owner;

        internal PropertyData(ManagementBaseObject owner, string name)
        {
            this.owner = owner;
            Name = name;
        }

        public string Name { get; private set; }

        public object Value
        {
            get { return owner.GetPropertyValue(Name); }
            set { owner.SetPropertyValue(Name, value); }
        }
    }

    public class PropertyDataCollection : ICollection, IEnumerable
    {
        private readonly ManagementBaseObject owner;

        internal PropertyDataCollection(ManagementBaseObject owner)
        {
            this.owner = owner;
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                if (!owner.Types.ContainsKey(propertyName))
                {
                    throw new ManagementException(ManagementStatus.NotFound, "Not found");
                }
                return new PropertyData(owner, owner.Types.Keys.First(k => string.Equals(k, propertyName, StringComparison.OrdinalIgnoreCase)));
            }
        }

        public int Count { get { return owner.Types.Count; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return this; } }
        public void CopyTo(Array array, int index) { this.Cast<object>().ToList().CopyTo((object[])array, index); }

        public IEnumerator GetEnumerator()
        {
            return owner.Order.Select(name => new PropertyData(owner, name)).ToList().GetEnumerator();
        }
    }

    /// <summary>
    /// A WMI object: an instance read from the host state, an embedded object, or method parameters.
    /// </summary>
    public class ManagementBaseObject : IDisposable
    {
        internal string ClassNameValue;
        internal string ServerValue = string.Empty;
        internal string NamespaceValue = string.Empty;
        internal string RelativePathValue = string.Empty;
        internal readonly List<string> Order = new List<string>();
        internal readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementBaseObject() { }

        public PropertyDataCollection Properties { get { return new PropertyDataCollection(this); } }

        public object this[string propertyName]
        {
            get { return GetPropertyValue(propertyName); }
            set { SetPropertyValue(propertyName, value); }
        }

        public object GetPropertyValue(string propertyName)
        {
            // Only these five system properties are answered. Others that real WMI objects carry,
            // such as __GENUS or __DERIVATION, fall through to the lookup below and throw
            // NotFound, and there is no SystemProperties collection.
            switch (propertyName.ToUpperInvariant())
            {
                case "__CLASS": return ClassNameValue;
                case "__SERVER": return ServerValue;
                case "__NAMESPACE": return NamespaceValue;
                case "__RELPATH": return RelativePathValue;
                case "__PATH": return ToString();
            }
            if (!Types.ContainsKey(propertyName))
            {
                throw new ManagementException(ManagementStatus.NotFound, "Not found");
            }
            object value = Values[propertyName];
            return value is XElement ? FromXml((XElement)value) : value;
        }

        public void SetPropertyValue(string propertyName, object propertyValue)
        {
            if (!Types.ContainsKey(propertyName))
            {
                throw new ManagementException(ManagementStatus.NotFound, "Not found");
            }
            if (propertyValue is ManagementBaseObject)
            {
                Values[propertyName] = ((ManagementBaseObject)propertyValue).ToXml();
            }
            else
            {
                Values[propertyName] = Cim.Convert(Types[propertyName], propertyValue);
            }
        }

        internal void Declare(string name, string cimType, object value)
        {
            if (!Types.ContainsKey(name))
            {
                Order.Add(name);
            }
            Types[name] = cimType;
            Values[name] = value;
        }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(RelativePathValue))
            {
                return string.Empty;
            }
            return @"\\" + ServerValue + @"\" + NamespaceValue + ":" + RelativePathValue;
        }

        /// <summary>
        /// The object as an Instance element of the state.
        /// </summary>
        internal XElement ToXml()
        {
            XElement instance = new XElement("Instance", new XAttribute("Class", ClassNameValue ?? string.Empty));
            foreach (string name in Order)
            {
                XElement p = new XElement("P", new XAttribute("Name", name), new XAttribute("Type", Types[name]));
                Cim.Write(p, Values[name]);
                instance.Add(p);
            }
            return instance;
        }

        internal static ManagementBaseObject FromXml(XElement instance)
        {
            ManagementBaseObject obj = new ManagementBaseObject();
            obj.Fill(instance, null);
            return obj;
        }

        internal void Fill(XElement instance, List<string> selected, XElement ns = null)
        {
            ClassNameValue = (string)instance.Attribute("Class");
            for (string cls = ClassNameValue; ns != null && cls != null; )
            {
                XElement schema = ns.Elements("Class").FirstOrDefault(c => string.Equals((string)c.Attribute("Name"), cls, StringComparison.OrdinalIgnoreCase));
                foreach (XElement declared in schema == null ? Enumerable.Empty<XElement>() : schema.Elements("P"))
                {
                    string name = (string)declared.Attribute("Name");
                    if (HostState.Property(instance, name) == null && (selected == null || selected.Contains(name, StringComparer.OrdinalIgnoreCase)))
                    {
                        Declare(name, (string)declared.Attribute("Type"), null);
                    }
                }
                cls = schema == null ? null : (string)schema.Attribute("Base");
            }
            foreach (XElement p in instance.Elements("P"))
            {
                string name = (string)p.Attribute("Name");
                if (selected != null && !selected.Contains(name, StringComparer.OrdinalIgnoreCase))
                {
                    continue;
                }
                string type = (string)p.Attribute("Type") ?? "string";
                Declare(name, type == "ref" ? "ref" : type, Cim.Read(p));
            }
        }

        public void Dispose() { }
    }

    public class ManagementObject : ManagementBaseObject
    {
        public ManagementObject() { Scope = new ManagementScope(); Path = new ManagementPath(); }
        public ManagementObject(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
        {
            Scope = scope ?? new ManagementScope();
            Path = path ?? new ManagementPath();
            ObjectPath parsed = Cim.ParsePath(Path.Path);
            if (parsed.Server != null || parsed.Namespace != null)
            {
                Scope = new ManagementScope(@"\\" + (parsed.Server ?? ".") + @"\" + (parsed.Namespace ?? Scope.NamespaceName), Scope.Options);
            }
            ClassNameValue = parsed.ClassName;
            if (parsed.Keys.Count > 0)
            {
                // A path with keys is read from the host state at once, so a missing instance
                // throws from this constructor. The real ManagementObject binds lazily and fails
                // only on first use.
                Get();
            }
        }

        public ManagementScope Scope { get; set; }
        public ManagementPath Path { get; set; }

        internal static ManagementObject FromInstance(ManagementScope scope, string server, XElement ns, XElement instance, List<string> selected)
        {
            ManagementObject obj = new ManagementObject();
            obj.Scope = new ManagementScope(@"\\" + server + @"\" + scope.NamespaceName, scope.Options);
            obj.ServerValue = server;
            obj.NamespaceValue = (string)ns.Attribute("Name");
            obj.RelativePathValue = Cim.RelativePath(instance);
            obj.Path = new ManagementPath(obj.ToString());
            obj.Fill(instance, selected, ns);
            return obj;
        }

        private XElement FindInstance(XDocument doc, out XElement ns, out XElement machine)
        {
            ns = Scope.Resolve(doc, out machine);
            XElement instance = Cim.Find(ns, Cim.ParsePath(string.IsNullOrEmpty(RelativePathValue) ? Path.RelativePath : RelativePathValue));
            if (instance == null)
            {
                throw new ManagementException(ManagementStatus.NotFound, "Not found");
            }
            return instance;
        }

        /// <summary>
        /// Reads the object named by Path from the host state.
        /// </summary>
        public void Get()
        {
            XElement ns, machine;
            XElement instance = FindInstance(HostState.Load(), out ns, out machine);
            Order.Clear();
            Types.Clear();
            Values.Clear();
            ServerValue = HostState.MachineName(machine);
            NamespaceValue = (string)ns.Attribute("Name");
            RelativePathValue = Cim.RelativePath(instance);
            Fill(instance, null, ns);
        }

        /// <summary>
        /// Writes the object's properties back to the host state.
        /// </summary>
        public ManagementPath Put()
        {
            HostState.Update(doc =>
            {
                XElement ns, machine;
                XElement instance = FindInstance(doc, out ns, out machine);
                foreach (string name in Order)
                {
                    XElement p = HostState.Property(instance, name);
                    if (p == null)
                    {
                        p = new XElement("P", new XAttribute("Name", name), new XAttribute("Type", Types[name]));
                        instance.Add(p);
                    }
                    if ((string)p.Attribute("Type") != "ref")
                    {
                        Cim.Write(p, Values[name]);
                    }
                }
            });
            return Path;
        }

        public ManagementObjectCollection GetRelated(string relatedClass)
        {
            return Related(relatedClass, null);
        }

        private ManagementObjectCollection Related(string relatedClass, string relationshipClass)
        {
            XDocument doc = HostState.Load();
            XElement ns, machine;
            XElement instance = FindInstance(doc, out ns, out machine);
            List<ManagementBaseObject> objects = Cim.Associators(ns, instance, relatedClass, null, relationshipClass)
                .Select(i => (ManagementBaseObject)FromInstance(Scope, HostState.MachineName(machine), ns, i, null)).ToList();
            return new ManagementObjectCollection(objects);
        }

        /// <summary>
        /// The association instances that refer to this object.
        /// </summary>
        public ManagementObjectCollection GetRelationships(string relationshipClass)
        {
            XDocument doc = HostState.Load();
            XElement ns, machine;
            XElement instance = FindInstance(doc, out ns, out machine);
            List<ManagementBaseObject> objects = Cim.References(ns, instance)
                .Where(r => relationshipClass == null || Cim.IsA(ns, (string)r.Key.Attribute("Class"), relationshipClass))
                .Select(r => (ManagementBaseObject)FromInstance(Scope, HostState.MachineName(machine), ns, r.Key, null)).ToList();
            return new ManagementObjectCollection(objects);
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return HostMethods.Parameters(ClassNameValue, methodName);
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            ManagementBaseObject outParameters = new ManagementBaseObject();
            uint returnValue = HostState.Update(doc =>
            {
                XElement machine;
                XElement ns = Scope.Resolve(doc, out machine);
                XElement instance = null;
                if (!string.IsNullOrEmpty(RelativePathValue) || !Path.IsClass)
                {
                    XElement n;
                    instance = FindInstance(doc, out n, out machine);
                }
                return HostMethods.Invoke(doc, machine, ns, ClassNameValue, instance, methodName, inParameters ?? new ManagementBaseObject());
            });
            outParameters.Declare("ReturnValue", "uint32", returnValue);
            return outParameters;
        }

    }

    public class ManagementClass : ManagementObject
    {
        /// <summary>
        /// Only the class name of the given path is passed on, so a server or namespace written in
        /// that path is dropped and the scope alone picks the machine and namespace. The real class
        /// takes them from a full path.
        /// </summary>
        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options) : base(scope, new ManagementPath(path.ClassName), options) { }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectSearcher(Scope, new ObjectQuery("SELECT * FROM " + ClassNameValue)).Get();
        }
    }
}
