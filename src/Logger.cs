using System;
using System.IO;
using System.Threading;

namespace VersaPadService
{
    internal interface ILogger
    {
        void Debug(params object[] values);
        void Info(params object[] values);
        void Error(params object[] values);
    }

    /// <summary>
    /// Appends one line per call to VersaPadService.log in the exe's folder.
    /// </summary>
    internal class Logger : ILogger
    {
        private static string m_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VersaPadService.log");
        private static object m_WriteSyncObject = new object();
        private string m_typeName;

        public Logger(Type type)
        {
            m_typeName = type.Name;
        }

        public void Debug(params object[] values)
        {
            Write(LogType.DEBUG, values);
        }

        public void Info(params object[] values)
        {
            Write(LogType.INFO, values);
        }

        public void Error(params object[] values)
        {
            Write(LogType.ERROR, values);
        }

        private void Write(LogType type, object[] values)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + type + " " + m_typeName + " "
                + string.Join(" ", values) + Environment.NewLine;
            Monitor.Enter(m_WriteSyncObject);
            try
            {
                File.AppendAllText(m_path, line);
            }
            finally
            {
                Monitor.Exit(m_WriteSyncObject);
            }
        }
    }
}
