// Stand-in Windows host: not part of the product. The service control manager (System.ServiceProcess)
// of the machines in the host state: their Win32_Service instances, whose State is the service's status.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using WindowsHost;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, StartPending = 2, StopPending = 3, Running = 4, ContinuePending = 5, PausePending = 6, Paused = 7 }

    [Flags]
    public enum ServiceType { KernelDriver = 1, FileSystemDriver = 2, Adapter = 4, RecognizerDriver = 8, Win32OwnProcess = 16, Win32ShareProcess = 32, InteractiveProcess = 256 }

    public class ServiceController : IDisposable
    {
        public ServiceController(string name) : this(name, ".") { }

        public ServiceController(string name, string machineName)
        {
            ServiceName = name;
            MachineName = machineName;
        }

        public string ServiceName { get; private set; }
        public string MachineName { get; private set; }

        private static XElement Cimv2(XDocument doc, string machineName)
        {
            return HostState.FindNamespace(doc, HostState.GetMachine(doc, machineName), @"root\cimv2");
        }

        private XElement Instance(XDocument doc)
        {
            XElement service = HostState.Instances(Cimv2(doc, MachineName), "Win32_Service")
                .FirstOrDefault(s => string.Equals(HostState.Text(s, "Name"), ServiceName, StringComparison.OrdinalIgnoreCase));
            if (service == null)
            {
                throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '" + MachineName + "'.");
            }
            return service;
        }

        /// <summary>
        /// A handle to the service; throws when the service is not installed.
        /// </summary>
        public SafeHandle ServiceHandle
        {
            get
            {
                Instance(HostState.Load());
                return new ServiceHandleStandIn();
            }
        }

        public ServiceControllerStatus Status
        {
            get
            {
                ServiceControllerStatus status;
                string state = HostState.Text(Instance(HostState.Load()), "State") ?? "Stopped";
                return Enum.TryParse(state.Replace(" ", string.Empty), true, out status) ? status : ServiceControllerStatus.Stopped;
            }
        }

        public void Start()
        {
            // The state becomes Running at once with no check, whereas the real Start throws
            // InvalidOperationException for a running service.
            HostState.Update(doc => HostState.SetText(Instance(doc), "State", "string", "Running"));
        }

        public void Stop()
        {
            HostState.Update(doc => HostState.SetText(Instance(doc), "State", "string", "Stopped"));
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            // The status is checked once and the timeout is ignored, unlike the real class, which
            // polls until the timeout and throws System.ServiceProcess.TimeoutException rather
            // than System.TimeoutException.
            if (Status != desiredStatus)
            {
                throw new System.TimeoutException("Time out has expired and the operation has not been completed.");
            }
        }

        public void Close() { }

        public void Dispose() { }

        public static ServiceController[] GetServices(string machineName)
        {
            XDocument doc = HostState.Load();
            return HostState.Instances(Cimv2(doc, machineName), "Win32_Service")
                .Select(s => new ServiceController(HostState.Text(s, "Name"), machineName)).ToArray();
        }

        private class ServiceHandleStandIn : SafeHandle
        {
            internal ServiceHandleStandIn() : base(new IntPtr(1), true) { }
            public override bool IsInvalid { get { return false; } }
            protected override bool ReleaseHandle() { return true; }
        }
    }
}
