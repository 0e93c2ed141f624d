/*
 * Appends timestamped, tab-separated lines of time, page, step and message to App_Data/log.txt;
 * LogWriter forwards to ErrorLog, joining module and method into the step, so module Orders with
 * method Load gives Orders.Load.
 */
using System;
using System.IO;
using System.Web.Hosting;

namespace FT
{
    public static class ErrorLog
    {
        static readonly object fileLock = new object();

        public static void WriteLog(string page, string step, string message)
        {
            string folder = HostingEnvironment.MapPath("~/App_Data");
            // Serializes appends from concurrent requests within this process.
            lock (fileLock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "log.txt"),
                    string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}\t{3}{4}", DateTime.Now, page, step, message, Environment.NewLine));
            }
        }
    }

    public static class LogWriter
    {
        public static void WriteLog(string page, string method, string message, string module)
        {
            ErrorLog.WriteLog(page, module + "." + method, message);
        }
    }
}
