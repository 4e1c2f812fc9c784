// Stand-in Windows host: not part of the product. A plain stand-in for the domain's sign-in service
// (System.DirectoryServices.AccountManagement): accounts and groups come from the Domain element of the
// host state.
using System;
using System.Linq;
using System.Xml.Linq;
using WindowsHost;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType { Machine = 0, Domain = 1, ApplicationDirectory = 2 }

    public class PrincipalServerDownException : Exception
    {
        public PrincipalServerDownException(string message) : base(message) { }
    }

    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType, string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        internal XElement Domain(XDocument doc)
        {
            XElement domain = doc.Root.Elements("Domain").FirstOrDefault(d =>
                string.Equals((string)d.Attribute("Name"), Name, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(((string)d.Attribute("Name") ?? string.Empty).Split('.')[0], Name, StringComparison.OrdinalIgnoreCase) ||
                string.Equals((string)d.Attribute("NetBiosName"), Name, StringComparison.OrdinalIgnoreCase));
            if (domain == null)
            {
                throw new PrincipalServerDownException("The server could not be contacted.");
            }
            return domain;
        }

        /// <summary>
        /// True when the domain has the account and the password is its password.
        /// </summary>
        public bool ValidateCredentials(string userName, string password)
        {
            return Domain(HostState.Load()).Elements("Account").Any(a =>
                string.Equals((string)a.Attribute("Name"), userName, StringComparison.OrdinalIgnoreCase) &&
                (string)a.Attribute("Password") == password);
        }

        public void Dispose() { }
    }

    /// <summary>
    /// An account of the domain; computer accounts are named without their trailing $.
    /// </summary>
    public class Principal : IDisposable
    {
        internal Principal(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public void Dispose() { }
    }

    /// <summary>
    /// A group of the domain: the accounts whose Groups list names it.
    /// </summary>
    public class GroupPrincipal : Principal
    {
        private readonly PrincipalContext context;

        private GroupPrincipal(PrincipalContext context, string name) : base(name)
        {
            this.context = context;
        }

        private static bool IsMember(XElement account, string group)
        {
            return ((string)account.Attribute("Groups") ?? string.Empty).Split(';').Any(g => string.Equals(g.Trim(), group, StringComparison.OrdinalIgnoreCase));
        }

        public static GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            bool exists = context.Domain(HostState.Load()).Elements("Account").Any(a => IsMember(a, identityValue));
            return exists ? new GroupPrincipal(context, identityValue) : null;
        }

        public Principal[] GetMembers(bool recursive)
        {
            return context.Domain(HostState.Load()).Elements("Account").Where(a => IsMember(a, Name))
                .Select(a => new Principal(((string)a.Attribute("Name")).TrimEnd('$'))).ToArray();
        }
    }
}

namespace System.DirectoryServices.ActiveDirectory
{
    public class ActiveDirectoryObjectNotFoundException : Exception
    {
        public ActiveDirectoryObjectNotFoundException(string message) : base(message) { }
    }

    /// <summary>
    /// The domain this machine belongs to: the Domain element of the host state.
    /// </summary>
    public class Domain
    {
        private Domain(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public static Domain GetComputerDomain()
        {
            XElement domain = HostState.Load().Root.Element("Domain");
            if (domain == null)
            {
                throw new ActiveDirectoryObjectNotFoundException("Current security context is not associated with an Active Directory domain or forest.");
            }
            return new Domain((string)domain.Attribute("Name"));
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
