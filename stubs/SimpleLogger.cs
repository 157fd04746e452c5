// Stand-in: the outside SimpleLogger library that CountrySOSs logs through; no package of that
// name and shape is served. It appends time-stamped lines to log.txt beside the running program.
using System;
using System.IO;

namespace SimpleLogger
{
    public class LogWriter
    {
        private static readonly LogWriter instance = new LogWriter();

        private readonly object sync = new object();

        private LogWriter()
        {
        }

        public static LogWriter Instance
        {
            get { return instance; }
        }

        public void WriteToLog(string message)
        {
            lock (sync)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt"), string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, message, Environment.NewLine));
            }
        }
    }
}
