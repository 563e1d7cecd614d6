/*
 * Implements ILog as a logger that discards everything. Every Debug, Info, Warn, Error and Fatal
 * overload, Format variants included, ignores its arguments without formatting or storing them.
 * The three Trace methods return null instead of an ITracer, and the optional name is kept only so
 * it can be read back.
 */
using System;
using System.Collections.Generic;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// A logger that writes nothing.
    /// </summary>
    public class EmptyLogger : ILog
    {
        /// <summary>
        /// Leaves Name null.
        /// </summary>
        public EmptyLogger()
        {
        }

        public EmptyLogger(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Only the string constructor sets this, and no other member reads it.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Arguments are never touched, so a null message or a format string that does not match
        /// its data raises no error here.
        /// </summary>
        public void Debug(object message) { }
        public void Debug(object message, object data) { }
        public void Debug(object message, Dictionary<string, object> data) { }
        public void Debug(object message, Exception exception) { }
        public void DebugFormat(string format, params object[] data) { }
        public void DebugFormat(IFormatProvider formatProvider, string format, params object[] data) { }
        public void Error(object message) { }
        public void Error(object message, object data) { }
        public void Error(object message, Dictionary<string, object> data) { }
        public void Error(object message, Exception exception) { }
        public void ErrorFormat(string format, params object[] data) { }
        public void ErrorFormat(IFormatProvider formatProvider, string format, params object[] data) { }
        public void Fatal(object message) { }
        public void Fatal(object message, object data) { }
        public void Fatal(object message, Dictionary<string, object> data) { }
        public void Fatal(object message, Exception exception) { }
        public void FatalFormat(string format, params object[] data) { }
        public void FatalFormat(IFormatProvider formatProvider, string format, params object[] data) { }
        public void Info(object message) { }
        public void Info(object message, object data) { }
        public void Info(object message, Dictionary<string, object> data) { }
        public void Info(object message, Exception exception) { }
        public void InfoFormat(string format, params object[] data) { }
        public void InfoFormat(IFormatProvider formatProvider, string format, params object[] data) { }
        public void Warn(object message) { }
        public void Warn(object message, object data) { }
        public void Warn(object message, Dictionary<string, object> data) { }
        public void Warn(object message, Exception exception) { }
        public void WarnFormat(string format, params object[] data) { }
        public void WarnFormat(IFormatProvider formatProvider, string format, params object[] data) { }
        /// <summary>
        /// Returns null, so a caller that uses the returned tracer has to check for null first.
        /// </summary>
        public ITracer Trace(object message) { return null; }
        public ITracer TraceFormat(string format, params object[] data) { return null; }
        public ITracer TraceFormat(IFormatProvider formatProvider, string format, params object[] data) { return null; }
    }
}
