/*
 * Times and logs through whatever ILog the registered ILogService returns for the caller's type.
 * CaptureTime records a start time and LogPerf later writes the elapsed seconds, both only while
 * EnablePerfLog is true. If no log service or logger is found, Debug and Error silently do
 * nothing.
 */
using System;

namespace Intersoft.Crosslight
{
    public class Logger
    {
        public static void CaptureTime()
        {
            if (EnablePerfLog)
                _capturedTime = DateTime.Now;
        }

        public static bool EnablePerfLog = false;

        public static void LogPerf(object obj, string message)
        {
            if (EnablePerfLog)
            {
                // With message "Load" and 1.25 seconds elapsed this logs "Load: 1.25"; up to
                // eleven decimals are kept and trailing zeros are dropped. Without a prior
                // CaptureTime the value is "0".
                Debug(obj, message + ": {0}",
                      (_capturedTime.HasValue ? (DateTime.Now - _capturedTime.Value).TotalSeconds.ToString("0.###########") : "0"));
                // Clearing the time means each capture is reported only once.
                _capturedTime = null;
            }
        }

        /// <summary>
        /// Static, so every caller shares one captured time.
        /// </summary>
        private static  DateTime? _capturedTime = null;

       private static ILog GetLogger(object obj)
        {
            var logService = ServiceProvider.GetService<ILogService>();
            return logService?.GetLogger(obj.GetType());
        }

        internal static void Debug(object obj, string message, params object[] formatParams)
        {
            var logger = GetLogger(obj);
            logger?.DebugFormat(message, formatParams);
        }

        internal static void Error(object obj, string message, Exception exception)
        {
            var logger = GetLogger(obj);
            logger?.Error(message, exception);
        }
    }
}
