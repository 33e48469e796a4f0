/*
 * Appends timestamped entries to error_log.txt in the executing assembly's directory. Opening or
 * writing errors are swallowed, so logging never throws to the caller.
 */
using System;
using System.IO;
using System.Reflection;

namespace TalviTra
{
    public class LogWriter
    {
        public static void LogWrite(string logMessage)
        {
            String codebase = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            try
            {
                using (StreamWriter w = File.AppendText(codebase + "\\error_log.txt"))
                {
                    Log(logMessage, w);
                }
            }
            catch (Exception e)
            {
                // 避免由于日志记录错误导致崩溃
            }
        }

        private static void Log(string logMessage, TextWriter txtWriter)
        {
            try
            {
                // Each entry starts on a new line with the time and date, then the message, then a
                // dashed separator.
                txtWriter.Write("\r\nLog Entry : ");
                txtWriter.WriteLine("{0} {1}", DateTime.Now.ToLongTimeString(),
                    DateTime.Now.ToLongDateString());
                txtWriter.WriteLine("  :");
                txtWriter.WriteLine("  :{0}", logMessage);
                txtWriter.WriteLine("-------------------------------");
            }
            catch (Exception e)
            {
                // 避免由于日志记录错误导致崩溃
            }
        }
    }
}
