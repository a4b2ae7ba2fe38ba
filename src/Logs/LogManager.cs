using UnityEngine;

namespace WelmeLin.Logs
{
    /// <summary>
    /// Manages logs created by the Log() method.
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// Set whether logs created by the Log() method show up. Do this before your first log.
        /// </summary>
        public static bool LoggingEnabled = true;

        /// <summary>
        /// Log to file and/or console according to default logger settings.
        /// </summary>
        public static void Log(string log)
        {
            // Checked on every call, so changing it later takes effect from the next log.
            if (!LoggingEnabled)
                return;

            // File logging currently writes nothing; only the console receives output.
            LogToFile(log);
            LogToConsole(log);
            
        }

        private static void LogToConsole(string log)
        {
            Debug.Log(log);
        }

        private static void LogToFile(string log)
        {

        }
    }
}
