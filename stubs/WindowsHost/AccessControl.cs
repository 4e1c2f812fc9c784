// Stand-in Windows host: not part of the product. The access control lists of the shares in the host
// state (Acl elements: a path and the accounts, DOMAIN\name, that may use it), read as a file's ACL.
using System;
using System.Collections;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml.Linq;
using WindowsHost;

namespace System.Security.Principal
{
    public abstract class IdentityReference
    {
        public abstract string Value { get; }

        public override string ToString()
        {
            return Value;
        }
    }

    public sealed class NTAccount : IdentityReference
    {
        private readonly string name;

        public NTAccount(string name)
        {
            this.name = name;
        }

        public override string Value
        {
            get { return name; }
        }
    }
}

namespace System.Security.AccessControl
{
    public class FileSystemAccessRule
    {
        internal FileSystemAccessRule(IdentityReference identity)
        {
            IdentityReference = identity;
        }

        public IdentityReference IdentityReference { get; private set; }
    }

    public sealed class AuthorizationRuleCollection : ReadOnlyCollectionBase
    {
        internal AuthorizationRuleCollection(IEnumerable rules)
        {
            foreach (object rule in rules)
            {
                InnerList.Add(rule);
            }
        }
    }

    /// <summary>
    /// The ACL of a path: the Acl element of the host state with the longest path the path starts with.
    /// </summary>
    public sealed class FileSecurity
    {
        private readonly string path;

        internal FileSecurity(string path)
        {
            this.path = path;
        }

        public AuthorizationRuleCollection GetAccessRules(bool includeExplicit, bool includeInherited, Type targetType)
        {
            string normalized = path.TrimEnd('\\') + "\\";
            XElement acl = HostState.Load().Root.Elements("Acl")
                .Where(a => normalized.StartsWith(((string)a.Attribute("Path")).TrimEnd('\\') + "\\", StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(a => ((string)a.Attribute("Path")).Length).FirstOrDefault();
            string identities = acl == null ? string.Empty : (string)acl.Attribute("Identities");
            return new AuthorizationRuleCollection(identities.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(identity => new FileSystemAccessRule(new NTAccount(identity.Trim()))));
        }
    }
}

namespace System.IO
{
    public static class FileSystemAclExtensions
    {
        public static FileSecurity GetAccessControl(this FileInfo fileInfo)
        {
            return new FileSecurity(fileInfo.ToString());
        }
    }
}
