/*
 * Writes formatted text to the console for a command-line front end. Every message goes through
 * String.Format and then GetCliFormat before output. PrintCliMessage sets the foreground color
 * only for its own call. The error helpers print a red message followed by the white help hint,
 * and the assembly-info properties feed PrintApplicationDetails.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Runtime;

namespace APS_UI.CLI
{
    public class ConsoleManagment
    {
        #region private fields

        /// <summary>
        /// Built once, when the class is first used, from the running process name without its
        /// extension; for a process named aps it reads "Type aps /? for help.".
        /// </summary>
        static readonly string TypeHelp= String.Format("Type {0} /? for help.",
                                 Process.GetCurrentProcess().ProcessName);
        #endregion

        #region public methods

        public static void PrintCliMessage(ConsoleColor color,
                                                            bool printTime,
                                                            string message,
                                                            params object[] args)
        {
            // Saves the caller's color so it can be restored after the message. The time prefix
            // uses Write so it shares one line with the message, in the current culture's long
            // time format.
            ConsoleColor bkColor = Console.ForegroundColor;
            Console.ForegroundColor = color;
            if (printTime)
            {
                WriteToConsole("{0}: ", DateTime.Now.ToLongTimeString());
            }
            WriteLineToConsole(message, args);
            Console.ForegroundColor = bkColor;
        }

        public static void WriteLineToConsole(string msg, params object[] args)
        {
            // The text is formatted before GetCliFormat runs, so any ® or © that comes from the
            // arguments is replaced too.
            Console.WriteLine(GetCliFormat(String.Format(msg, args)));
        }

        public static void WriteToConsole(string msg, params object[] args)
        {
            Console.Write(GetCliFormat(String.Format(msg, args)));
        }

        #region assembly info

        public static string AssemblyCopyright
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return GetCliFormat(((AssemblyCopyrightAttribute)attributes[0]).Copyright);
            }
        }
        public static string AssemblyVersion
        {
            get
            {
                // Gives the assembly name's version in its dotted form.
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public static void PrintApplicationDetails()
        {
            ConsoleManagment.WriteLineToConsole("{1} version {2}{0}{3}", Environment.NewLine, "Intel® APS Software", ConsoleManagment.AssemblyVersion, ConsoleManagment.AssemblyCopyright);
        }

        public static void PrintHelpMessage()
        {
            PrintCliMessage(ConsoleColor.White, false, TypeHelp);
        }

        public static void WrongCommand(string command)
        {
            ConsoleManagment.PrintCliMessage(ConsoleColor.Red, false, "ERROR: '{0}' is illegal command.", command);
            ConsoleManagment.PrintHelpMessage();
        }

        internal static void WrongArguments(ApsCli.Commands command)
        {
            ConsoleManagment.PrintCliMessage(ConsoleColor.Red, false, "ERROR: for the command '{0}', it is illegal argument/s or number of arguments are wrong.", command);
            ConsoleManagment.PrintHelpMessage();
        }

        public static void WrongArgument(string command, string argument)
        {
            ConsoleManagment.PrintCliMessage(ConsoleColor.Red, false, "ERROR: for the command '{0}', the argument '{1}' is illegal.", command, argument);
            ConsoleManagment.PrintHelpMessage();
        }

        #endregion

        #endregion

        #region private methods only

        /// <summary>
        /// Replaces [®] with [(R)] and [©] with [(C)] only in CLI
        /// </summary>
        private static string GetCliFormat(string msg)
        {
            return msg.Replace("®", "(R)").Replace("©","(C)");
        }
        #endregion
    }
}
