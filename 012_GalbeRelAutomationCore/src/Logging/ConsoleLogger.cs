using System;
using System.Text;
using System.Runtime.InteropServices;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Logging
{
	public class ConsoleLogger
	{
	    [DllImport("kernel32.dll")]
	    private static extern bool AttachConsole(int dwProcessId);
	
	    public static void EnableConsoleLoggingForWindowsApplication()
	    {
		    // -1 attaches to the parent process's console, so a WinForms app started from a
		    // command prompt can print there. The result is ignored; where kernel32 lacks the
		    // function (Mono off Windows) the process keeps the console it has.
		    try { AttachConsole(-1); } catch (EntryPointNotFoundException) { } catch (DllNotFoundException) { }
	    }
	    
	    public static void Information(string message)
	    {
	        Console.WriteLine(message);
	    }

	    public static void Warning(string message)
	    {
	        Console.WriteLine(message);
	    }

	    public static void Error(string message)
	    {
	        Console.WriteLine(message);
	    }

	    public static void Verbose(string message)
	    {
	        Console.WriteLine(message);
	    }

	    public static void Error(Exception e)
	    {
	        Error(null, e);
	    }

	    public static void Error(string message, Exception e)
	    {
            var sb = new StringBuilder();
            if (!Strings.IsEmpty(message))
                sb.AppendLine(message);

            // Only the exception message is written; the stack trace is dropped.
            sb.AppendLine(e.Message);

            Error(sb.ToString());
        }
	}
}
