/*
 * Lists the entries of a directory path, and collects cluster file servers with their shares as
 * plain objects marked for XML serialization. Server names, owner nodes and type codes come from a
 * ClusterDataProvider, and share lists come from a Cimv2DataProvider; shares are matched to
 * servers by name. Each public method creates its own providers, so calls share no state. Every
 * failure is logged and rethrown as a new Exception whose message is the method name, " : " and
 * the original message. GetFileShares(fileServerName, hostName) is built on GetFileServersByHost.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using RENRILIO.FENDABEX.Common;
using RENRILIO.FENDABEX.WMI.MSCluster;
using RENRILIO.FENDABEX.WMI.CIMv2;

namespace RENRILIO.FENDABEX.FileServer
{
    /// <summary>
    /// One directory entry, serialized as a FileOrFolder element with Name, IsFolder and Size
    /// attributes; GetFilesOrFoldersByShare leaves Size at 0 for folders.
    /// </summary>
    [XmlRoot(ElementName = "FileOrFolder", IsNullable = false)]
    public class FileOrFolder
    {
        [XmlAttribute]
        public string Name
        {
            get;
            set;
        }
        [XmlAttribute]
        public bool IsFolder
        {
            get;
            set;
        }
        [XmlAttribute]
        public long Size
        {
            get;
            set;
        }

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to create instances when deserializing;
        /// this one also makes Name an empty string rather than null.
        /// </summary>
        public FileOrFolder()
        {
            this.Name = string.Empty;
            this.IsFolder = false;
            this.Size = 0;
        }

        public FileOrFolder(string name, bool isFolder)
        {
            this.Name = name;
            this.IsFolder = isFolder;
            this.Size = 0;
        }

        public FileOrFolder(string name, bool isFolder, long size)
        {
            this.Name = name;
            this.IsFolder = isFolder;
            this.Size = size;
        }
    }

    /// <summary>
    /// A share as returned by the share provider; all three fields start as empty strings, so an
    /// unset value is written as an empty attribute rather than left out.
    /// </summary>
    [XmlRoot(ElementName = "FileShare", IsNullable = false)]
    public class FileShare
    {
        //Name of the share
        private string name = string.Empty;
        [XmlAttribute]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        //The equivalent path on the server
        private string path = string.Empty;
        [XmlAttribute]
        public string Path
        {
            get { return this.path; }
            set { this.path = value; }
        }

        //The description
        private string description = string.Empty;
        [XmlAttribute]
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }
    }

    /// <summary>
    /// A cluster file server; Type holds a numeric code as text, which GetFileServersByCluster
    /// parses with int.Parse, and each FileShare in Shares is written as its own Shares element.
    /// </summary>
    [XmlRoot(ElementName = "FileServer", IsNullable = false)]
    public class ClusterFileServer
    {
        //The name of the file server
        private string name = string.Empty;
        [XmlAttribute]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        //The DNS name of the file server
        private string dnsName = string.Empty;
        [XmlAttribute]
        public string DnsName
        {
            get { return this.dnsName; }
            set { this.dnsName = value; }
        }

        //The owner node of the file server
        private string ownerNode = string.Empty;
        [XmlAttribute]
        public string OwnerNode
        {
            get { return this.ownerNode; }
            set { this.ownerNode = value; }
        }

        //The shares of the file server
        private List<FileShare> shares = null;
        [XmlElement]
        public List<FileShare> Shares
        {
            get { return this.shares; }
            set { this.shares = value; }
        }

        //The file server type
        private string type = string.Empty;
        [XmlAttribute]
        public string Type
        {
            get { return this.type; }
            set { this.type = value; }
        }
    }

    public static class FileServerBrowse
    {
        public static List<FileOrFolder> GetFilesOrFoldersByShare(string shareName)
        {
            List<FileOrFolder> result = new List<FileOrFolder>();

            Logging.LogCreate().Info(string.Format("Get the files and folders under the share or path {0}",shareName ));
            
            try
            {
                
                // Only the backslash is a separator, so each name is the text after the last
                // backslash: \\srv\data\reports splits into srv, data and reports, and the entry
                // is reports.
                char[] pathSeparators = new char[] { '\\' };
                //Get the folders
                Logging.LogCreate().Debug("Start getting directories.");
                // Folders are listed first and files second, and the result keeps that order;
                // neither call goes into subfolders.
                string[] folders = Directory.GetDirectories(shareName);
                Logging.LogCreate().Debug("Finished getting directories");

                foreach (string folder in folders)
                {
                    string[] items = folder.Split(pathSeparators, StringSplitOptions.RemoveEmptyEntries);
                    // RemoveEmptyEntries drops the empty parts left by a leading double backslash,
                    // and this check skips a path made only of separators.
                    if (items.Length > 0)
                    {
                        string f = items[items.Length - 1];
                        Logging.LogCreate().Debug(string.Format("Got the folder {0}", f));
                        result.Add(new FileOrFolder(items[items.Length - 1], true));
                    }
                }

                //Get the files
                Logging.LogCreate().Debug("Start getting files.");
                string[] files = Directory.GetFiles(shareName);
                Logging.LogCreate().Debug("Finished getting files.");
                foreach (string file in files)
                {
                    
                    string[] items = file.Split(pathSeparators, StringSplitOptions.RemoveEmptyEntries);
                    if (items.Length > 0)
                    {
                        string f = items[items.Length - 1];
                        Logging.LogCreate().Debug(string.Format("Got the file {0}", f));
                        // FileInfo reads the size in bytes; if a file is removed between the
                        // listing and this call, the exception ends the whole listing.
                        FileInfo fileInfo = new FileInfo(file);
                        result.Add(new FileOrFolder(items[items.Length - 1], false, fileInfo.Length));
                    }
                }
            }
            catch (Exception e)
            {
                // The new Exception carries only text, so callers lose the original exception type
                // and stack.
                string errmsg = MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                Logging.LogCreate().Error(string.Format("Failed to get the files and folders of the path {0} : {1}", shareName, errmsg));
                throw new Exception(errmsg);
            }

            return result;

        }


        public static List<ClusterFileServer> GetOnlyFileServers(string clusterName)
        {
            ClusterDataProvider clusterWmi = new RENRILIO.FENDABEX.WMI.MSCluster.ClusterDataProvider();
            try
            {
                // Returns the provider's list unchanged, with no share lookup, so Shares is
                // whatever the provider set.
                return clusterWmi.GetFileServerByCluster(clusterName);
            }
            catch (Exception e)
            {
                string errmsg = MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                Logging.LogCreate().Error(string.Format("Failed to get file servers : {0}", errmsg));
                throw new Exception(errmsg);
            }
        }

        public static List<ClusterFileServer> GetFileServersByCluster(string clusterName)
        {
            ClusterDataProvider clusterWmi = new RENRILIO.FENDABEX.WMI.MSCluster.ClusterDataProvider();
            Cimv2DataProvider cimv2Wmi = new Cimv2DataProvider();
            List<ClusterFileServer> result = new List<ClusterFileServer>();

            try
            {
                Logging.LogCreate().Info("Get the file servers");
                List<ClusterFileServer> fsList = clusterWmi.GetFileServerByCluster(clusterName);
                List<ClusterFileServer> scaleoutList = new List<ClusterFileServer>();
                // Maps each owner node to the names of the general file servers it owns, comparing
                // nodes without regard to case, so NODE1 and node1 share one list and that node's
                // shares are fetched only once.
                Dictionary<string, List<string>> generalFileServerDic = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
                foreach (ClusterFileServer fileServer in fsList)
                {
                    // Type must parse as an integer, and a null or non-numeric value throws, which
                    // fails the whole call; any code other than the general file server value
                    // sends the server to the scale-out list.
                    if (int.Parse(fileServer.Type) == (int)FileServerType.FileServer)
                    {
                        if (generalFileServerDic.ContainsKey(fileServer.OwnerNode))
                        {
                            generalFileServerDic[fileServer.OwnerNode].Add(fileServer.Name);
                        }
                        else
                        {
                            List<string> fileServerNames = new List<string>();
                            fileServerNames.Add(fileServer.Name);
                            generalFileServerDic.Add(fileServer.OwnerNode, fileServerNames);

                        }
                    }
                    else
                    {
                        scaleoutList.Add(fileServer);
                    }
                }

                // Get the file shares for the general file servers.
                if (generalFileServerDic.Count > 0)
                {
                    Logging.LogCreate().Info("Get the file shares for the general file servers");
                    foreach (string node in generalFileServerDic.Keys)
                    {
                        // Makes one share query per owner node; the returned dictionary is looked
                        // up by file server name.
                        Dictionary<string, List<FileShare>> fileSharesDic = cimv2Wmi.GetFileShares(node);

                        List<string> nodeFileServerNames = generalFileServerDic[node];
                        foreach (string fs in nodeFileServerNames)
                        {
                            ClusterFileServer clusterFileServer = new ClusterFileServer();
                            clusterFileServer.Name = fs;
                            clusterFileServer.OwnerNode = node;
                            // A new object is built instead of reusing the provider's, so DnsName
                            // stays empty and Type becomes the literal "100" whatever code was
                            // parsed.
                            clusterFileServer.Type = "100";
                            // The lookup uses the upper-cased name, so it finds an entry only when
                            // the dictionary's keys are upper case or its comparer ignores case.
                            string key = fs.ToUpper();
                            if (fileSharesDic.ContainsKey(key))
                            {
                                clusterFileServer.Shares = fileSharesDic[key];
                                result.Add(clusterFileServer);
                            }
                            else
                            {
                                // A general file server with no share entry is logged and left out
                                // of the result, while GetFileServersByHost keeps such servers.
                                Logging.LogCreate().Error(string.Format("File Server {0} does not have any shares", fs));
                            }
                        }

                    }
                }

                // Get the file shares for the scale out file servers.
                if (scaleoutList.Count > 0)
                {
                    Logging.LogCreate().Info("Get the file shares for the scale out file servers.");
                    // Scale-out shares are read once, with "." as the host, instead of once per
                    // owner node.
                    Dictionary<string, List<FileShare>> fileSharesDic = cimv2Wmi.GetFileShares(".");

                    // Each scale-out server whose name matches a key without regard to case is
                    // added, so general servers come first and scale-out servers follow in key
                    // order; a scale-out server with no matching key is dropped without a log
                    // entry.
                    foreach (string key in fileSharesDic.Keys)
                    {
                        foreach (ClusterFileServer fileServer in scaleoutList)
                        {
                            if (fileServer.Name.Equals(key, StringComparison.InvariantCultureIgnoreCase))
                            {
                                fileServer.Shares = fileSharesDic[key];
                                result.Add(fileServer);
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                string errmsg = MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                Logging.LogCreate().Error(string.Format("Failed to get the file servers : {0}", errmsg));
                throw new Exception(errmsg);
            }

            return result;

        }

        public static List<ClusterFileServer> GetFileServersByHost(string hostName)
        {
            ClusterDataProvider clusterWmi = new RENRILIO.FENDABEX.WMI.MSCluster.ClusterDataProvider();
            Cimv2DataProvider cimv2Wmi = new Cimv2DataProvider();
            // Stays null only when the provider call throws, and that path rethrows, so a normal
            // return gives the provider's own list.
            List<ClusterFileServer> result = null;

            try
            {
                result = clusterWmi.GetFileServers(hostName);
                Dictionary<string, List<FileShare>> fileSharesDic = cimv2Wmi.GetFileShares(hostName);
                foreach (ClusterFileServer fileServer in result)
                {
                    // Servers with no share entry are only warned about and stay in the list, with
                    // Shares left as the provider set it.
                    string key = fileServer.Name.ToUpper();
                    if (fileSharesDic.ContainsKey(key))
                    {
                        fileServer.Shares = fileSharesDic[key];
                    }
                    else
                    {
                        Logging.LogCreate().Warn(string.Format("No file shares for the file server {0}", key));
                    }
                }
            }
            catch (Exception e)
            {
                string errmsg = MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                Logging.LogCreate().Error(string.Format("Failed to get the file servers : {0}", errmsg));
                throw new Exception(errmsg);
            }

            return result;

        }

        /// <summary>
        /// Searches the servers reported for hostName and matches Name or DnsName without regard to
        /// case. Returns the first match's Shares, which may be null, or returns null when no
        /// server matches.
        /// </summary>
        public static List<FileShare> GetFileShares(string fileServerName, string hostName)
        {
            try
            {
                List<ClusterFileServer> fileservers = GetFileServersByHost(hostName);
                foreach (ClusterFileServer fileserver in fileservers)
                {
                    if (fileserver.Name.Equals(fileServerName, StringComparison.InvariantCultureIgnoreCase) ||
                        fileserver.DnsName.Equals(fileServerName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return fileserver.Shares;
                    }
                }
            }
            catch (Exception e)
            {
                string errmsg = MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                Logging.LogCreate().Error(string.Format("Failed to get the file shares : {0}", errmsg));
                throw new Exception(errmsg);
            }

            return null;

        }

        /// <summary>
        /// Asks the share provider directly by server name, without going through cluster data.
        /// </summary>
        public static List<FileShare> GetFileShares(string fileServerName)
        {
            Cimv2DataProvider cimv2Wmi = new Cimv2DataProvider();

            try
            {
                return cimv2Wmi.GetFileSharesByFileServer(fileServerName);
            }
            catch (Exception e)
            {
                string errmsg = MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                Logging.LogCreate().Error(string.Format("Failed to get the file shares of the file server {0} : {1}",fileServerName, errmsg));
                throw new Exception(errmsg);
            }

        }
    }
}
