using System;
using System.IO;
using System.Reflection;

namespace RENRILIO.FENDABEX.Common
{
    /// <summary>
    /// Shared log file writer used by the cluster configuration console and the virtual client cmdlets.
    /// Each line starts with the date and time in the ClusterConstants.LogFileDateTimeFormat format.
    /// </summary>
    public class Logging
    {
        #region Private fields
        private static readonly object logLock = new object();
        private static Logging logger = null;
        private static string loggerErrorMsg = string.Empty;
        private StreamWriter logWriter = null;
        #endregion

        #region Constructors
        private Logging()
        {
            // The log goes next to this assembly, not into the working directory. It is named
            // after the program that started the process. GetEntryAssembly() is null when that
            // program is unmanaged, so a fixed name is used instead.
            string logDir = Path.GetDirectoryName(typeof(Logging).Assembly.Location);
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            string logName = (entryAssembly != null ? entryAssembly.GetName().Name : "av_cluster_config") + ClusterConstants.logExtension;
            try
            {
                // Append mode keeps earlier runs, and AutoFlush puts each line on disk as it is
                // written. If opening fails, the logger still exists: writes are skipped and the
                // reason is kept in loggerErrorMsg.
                logWriter = new StreamWriter(Path.Combine(logDir, logName), true);
                logWriter.AutoFlush = true;
                loggerErrorMsg = string.Empty;
            }
            catch (Exception ex)
            {
                logWriter = null;
                loggerErrorMsg = ex.Message;
            }
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Returns the shared logger, opening the log file the first time.
        /// </summary>
        public static Logging LogCreate()
        {
            lock (logLock)
            {
                if (logger == null)
                {
                    logger = new Logging();
                }
                return logger;
            }
        }

        /// <summary>
        /// True when the log file could be opened.
        /// </summary>
        public static bool IsLoggerValid()
        {
            // This opens the log file when no logger exists yet.
            return LogCreate().logWriter != null;
        }

        /// <summary>
        /// Why the log file could not be opened, or an empty string.
        /// </summary>
        public static string GetLoggerErrorMsg()
        {
            return loggerErrorMsg;
        }

        /// <summary>
        /// Closes the shared logger; the next LogCreate() opens the log file again.
        /// </summary>
        public static void CloseLog()
        {
            // CloseLogging takes logLock again. Monitor locks are re-entrant on the same thread,
            // so this does not deadlock.
            lock (logLock)
            {
                if (logger != null)
                {
                    logger.CloseLogging();
                }
            }
        }
        #endregion

        #region Public methods
        public void Debug(string message) { Write("DEBUG", message); }

        public void Info(string message) { Write("INFO", message); }

        public void Warn(string message) { Write("WARN", message); }

        public void Error(string message) { Write("ERROR", message); }

        /// <summary>
        /// Closes the log file of this logger.
        /// </summary>
        public void CloseLogging()
        {
            lock (logLock)
            {
                if (logWriter != null)
                {
                    logWriter.Dispose();
                    logWriter = null;
                }
                // Only the shared instance empties the static slot, so the next LogCreate() opens
                // the file again.
                if (logger == this)
                {
                    logger = null;
                }
            }
        }
        #endregion

        #region Private methods
        private void Write(string level, string message)
        {
            lock (logLock)
            {
                if (logWriter != null)
                {
                    // The lock stops lines from different threads interleaving and stops a write
                    // racing with CloseLogging.
                    logWriter.WriteLine(DateTime.Now.ToString(ClusterConstants.LogFileDateTimeFormat) + " " + level + " " + message);
                }
            }
        }
        #endregion
    }
}
