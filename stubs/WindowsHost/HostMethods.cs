// Stand-in Windows host: not part of the product. The WMI methods the product invokes, carried out on the
// host state: Win32_Service Create, Change and Delete.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Xml.Linq;

namespace WindowsHost
{
    public static class HostMethods
    {
        private static readonly Dictionary<string, string[]> parameters = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Win32_Service.Create", new[] { "Name:string", "DisplayName:string", "PathName:string", "ServiceType:uint8", "ErrorControl:uint8", "StartMode:string", "DesktopInteract:boolean", "StartName:string", "StartPassword:string", "LoadOrderGroup:string", "LoadOrderGroupDependencies:string[]", "ServiceDependencies:string[]" } },
            { "Win32_Service.Change", new[] { "DisplayName:string", "PathName:string", "ServiceType:uint8", "ErrorControl:uint8", "StartMode:string", "DesktopInteract:boolean", "StartName:string", "StartPassword:string", "LoadOrderGroup:string", "LoadOrderGroupDependencies:string[]", "ServiceDependencies:string[]" } },
            { "Win32_Service.Delete", new string[0] },
        };

        private static string Key(string className, string methodName)
        {
            string key = className + "." + methodName;
            if (!parameters.ContainsKey(key))
            {
                throw new ManagementException(ManagementStatus.InvalidMethod, "Invalid method " + key);
            }
            return key;
        }

        /// <summary>
        /// The in-parameters object of a method, every parameter declared and null.
        /// </summary>
        public static ManagementBaseObject Parameters(string className, string methodName)
        {
            ManagementBaseObject inParams = new ManagementBaseObject();
            inParams.ClassNameValue = "__PARAMETERS";
            foreach (string parameter in parameters[Key(className, methodName)])
            {
                string[] parts = parameter.Split(':');
                inParams.Declare(parts[0], parts[1], null);
            }
            return inParams;
        }

        private static string In(ManagementBaseObject inParams, string name)
        {
            return inParams.Types.ContainsKey(name) && inParams.Values[name] != null ? Convert.ToString(inParams.Values[name]) : null;
        }

        /// <summary>
        /// Carries out a method on the state and returns its ReturnValue.
        /// </summary>
        public static uint Invoke(XDocument doc, XElement machine, XElement ns, string className, XElement instance, string methodName, ManagementBaseObject inParams)
        {
            switch (Key(className, methodName).ToLowerInvariant())
            {
                case "win32_service.create":
                    string name = In(inParams, "Name");
                    if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(In(inParams, "PathName")))
                    {
                        return 21; // Invalid Parameter
                    }
                    if (HostState.Instances(ns, "Win32_Service").Any(s => string.Equals(HostState.Text(s, "Name"), name, StringComparison.OrdinalIgnoreCase)))
                    {
                        return 23; // Service Exists
                    }
                    // Create keeps only the name, display name, path, start mode and start
                    // account. The other in-parameters (service type, error control, desktop
                    // interaction, password, load order group and dependencies) are dropped,
                    // whereas real WMI applies them to the new service.
                    ns.Add(HostState.NewInstance("Win32_Service",
                        "Name", "string", name,
                        "DisplayName", "string", In(inParams, "DisplayName") ?? name,
                        "PathName", "string", In(inParams, "PathName"),
                        "StartMode", "string", In(inParams, "StartMode") ?? "Manual",
                        "StartName", "string", In(inParams, "StartName") ?? "LocalSystem",
                        "State", "string", "Stopped"));
                    return 0;
                case "win32_service.change":
                    // Change likewise applies only these four string properties and ignores every
                    // other in-parameter it declares, which real WMI would apply to the service.
                    foreach (string property in new[] { "DisplayName", "PathName", "StartMode", "StartName" })
                    {
                        if (In(inParams, property) != null)
                        {
                            HostState.SetText(instance, property, "string", In(inParams, property));
                        }
                    }
                    return 0;
                default:
                    instance.Remove();
                    return 0;
            }
        }
    }
}
