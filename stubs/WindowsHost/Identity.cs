// Stand-in Windows host: not part of the product. The Windows identity of the user running the product:
// this machine's root user is its administrator.
using System;

namespace System.Security.Principal
{
    public enum WindowsBuiltInRole { Administrator = 544, User = 545, Guest = 546 }

    public class WindowsIdentity : IDisposable
    {
        internal bool IsAdministrator
        {
            get { return Environment.UserName == "root"; }
        }

        public static WindowsIdentity GetCurrent()
        {
            return new WindowsIdentity();
        }

        public void Dispose() { }
    }

    public class WindowsPrincipal
    {
        private readonly WindowsIdentity identity;

        public WindowsPrincipal(WindowsIdentity ntIdentity)
        {
            identity = ntIdentity;
        }

        public bool IsInRole(WindowsBuiltInRole role)
        {
            return role == WindowsBuiltInRole.User || (role == WindowsBuiltInRole.Administrator && identity.IsAdministrator);
        }
    }
}
