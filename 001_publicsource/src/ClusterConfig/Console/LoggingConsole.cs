    /*
     * Writes console text for the help classes and other callers: messages with an optional
     * severity prefix, printed with or without a trailing newline, and two-column label and
     * description lines padded to a given width. Every method is static and keeps no state, so the
     * empty constructor is not needed to call them.
     */
    #region using
   

    using System;
    #endregion

    namespace RENRILIO.FENDABEX.ClusterConfig.Console
    {
        /// <summary>
        /// This class for Console output only
        /// </summary>
        internal class LoggingConsole
        {
            /// <summary>
            /// Both prefix methods match only these three names, so a MsgType cast from any other
            /// integer gets no prefix.
            /// </summary>
            internal enum MsgType
            {
                WARN = 0,
                INFO = 1,
                ERR = 2
            };

            private const string prefixInfo = "Info <0000>: ";
            private const string prefixWarn = "Warning <0000>: ";
            private const string prefixErr = "Error <0000>: ";
            internal LoggingConsole()
            {
            }
           
            /// <summary>
            /// Uses an if/else chain: a type outside the three names leaves msgdisp empty, so only
            /// msg is printed. A null msg concatenates as empty, so only the prefix is printed.
            /// </summary>
            public static void DisplayMsgOnConsole(MsgType msgtype, string msg)
            {
                string msgdisp = string.Empty;
               
                if (msgtype == MsgType.ERR)
                {
                   
                    msgdisp = prefixErr;
                }
                else if (msgtype == MsgType.WARN)
                {
                    
                    msgdisp = prefixWarn;
                }
                else if (msgtype == MsgType.INFO)
                {
                    
                    msgdisp = prefixInfo;
                }
                System.Console.WriteLine(msgdisp + msg);

            }

            /// <summary>
            /// Chooses the prefix the same way as the method above, but uses Write, so the caller's
            /// next output continues on the same line.
            /// </summary>
            public static void DisplayMsgNoLine(MsgType msgtype, string msg)
            {
                string msgdisp = string.Empty;
                switch (msgtype)
                {
                    case MsgType.ERR:
                         msgdisp = prefixErr;
                        break;
                    case MsgType.WARN:
                        msgdisp = prefixWarn;
                        break;
                    case MsgType.INFO:
                        msgdisp = prefixInfo;
                        break;
                    default:
                        msgdisp = string.Empty;
                        break;
                }
                System.Console.Write(msgdisp + msg);
            }
            /// <summary>
            /// Prints msg as is, with no prefix.
            /// </summary>
            public static void DisplayMsgOnConsole(string msg)
            {
                System.Console.WriteLine(msg);
            }

            /// <summary>
            /// Pads label with spaces up to width and then prints text and a newline. With width
            /// 25, a 7-character label gets 18 spaces, so text starts at column 25. A 30-character
            /// label gives diff of -5, the loop never runs, and text follows the label directly.
            /// label must not be null, because its Length is read.
            /// </summary>
            public static void DisplayMsgWithFormat(string label, string text, int width)
            {
                System.Console.Write(label);
                int diff = width - (label.Length);
                for (int i = 0; i < diff; i++)
                {
                    System.Console.Write(" ");
                }
                System.Console.WriteLine(text);
            }
        }
    }
