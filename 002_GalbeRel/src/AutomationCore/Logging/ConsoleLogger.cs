/*
 * Writes log messages of every level unchanged to standard output. It also lets a Windows
 * application attach to its parent process's console, so that output shows up when the program is
 * started from a command prompt.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Logging
{
    public class ConsoleLogger
	{
        [DllImport("kernel32.dll")]
        static extern bool AttachConsole(int dwProcessId);

        public static void EnableConsoleLoggingForWindowsApplication()
        {
            // -1 is the ATTACH_PARENT_PROCESS value of the Win32 AttachConsole call; its return
            // value is ignored, so a process without a parent console carries on without one.
            const int ATTACH_PARENT_PROCESS = -1;
            AttachConsole(ATTACH_PARENT_PROCESS);
        }

        public static void Information(String message)
        {
            Console.WriteLine(message);
        }

        public static void Warning(String message)
        {
            Console.WriteLine(message);
        }

        public static void Error(String message)
        {
            Console.WriteLine(message);
        }

        public static void Verbose(String message)
        {
            Console.WriteLine(message);
        }

        public static void Error(Exception e)
        {
            Error(null, e);
        }

        /// <summary>
        /// A null or empty message is skipped, leaving only the exception's Message on its own
        /// line; the stack trace is not written.
        /// </summary>
        public static void Error(string message, Exception e)
        {
            StringBuilder builder = new StringBuilder();
            if (!Strings.IsEmpty(message))
            {
                builder.AppendLine(message);
            }
            builder.AppendLine(e.Message);
            Error(builder.ToString());
        }
	}
}
