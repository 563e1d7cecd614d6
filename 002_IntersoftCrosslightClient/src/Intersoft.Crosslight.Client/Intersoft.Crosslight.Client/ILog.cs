/*
 * Logging contract with five severity levels: Debug, Error, Fatal, Info and Warn. Each level is
 * offered through the same six overloads, plus Trace methods that return an ITracer. The overloads
 * differ only in how extra context travels: as an object, a string-keyed dictionary, an exception,
 * or composite format arguments.
 */
using System;
using System.Collections.Generic;

namespace Intersoft.Crosslight
{
    public interface ILog
    {
        /// <summary>
        /// The compiler picks the overload from the static type of the argument. Debug(msg, ex)
        /// with ex typed as Exception takes the Exception overload, but the same exception held in
        /// an object variable goes to the object data overload.
        /// </summary>
        void Debug(object message);

        void Debug(object message, object data);

        void Debug(object message, Dictionary<string, object> data);

        void Debug(object message, Exception exception);

        void DebugFormat(string format, params object[] data);

        /// <summary>
        /// The IFormatProvider overload lets a caller fix the formatting culture, for example
        /// CultureInfo.InvariantCulture for numbers.
        /// </summary>
        void DebugFormat(IFormatProvider formatProvider, string format, params object[] data);

        void Error(object message);

        void Error(object message, object data);

        void Error(object message, Dictionary<string, object> data);

        void Error(object message, Exception exception);

        void ErrorFormat(string format, params object[] data);

        void ErrorFormat(IFormatProvider formatProvider, string format, params object[] data);

        void Fatal(object message);

        void Fatal(object message, object data);

        void Fatal(object message, Dictionary<string, object> data);

        void Fatal(object message, Exception exception);

        void FatalFormat(string format, params object[] data);

        void FatalFormat(IFormatProvider formatProvider, string format, params object[] data);

        void Info(object message);

        void Info(object message, object data);

        void Info(object message, Dictionary<string, object> data);

        void Info(object message, Exception exception);

        void InfoFormat(string format, params object[] data);

        void InfoFormat(IFormatProvider formatProvider, string format, params object[] data);

        void Warn(object message);

        void Warn(object message, object data);

        void Warn(object message, Dictionary<string, object> data);

        void Warn(object message, Exception exception);

        void WarnFormat(string format, params object[] data);

        void WarnFormat(IFormatProvider formatProvider, string format, params object[] data);

        /// <summary>
        /// Unlike the level methods, which return void, Trace returns an ITracer for the caller to
        /// keep.
        /// </summary>
        ITracer Trace(object message);

        ITracer TraceFormat(string format, params object[] data);

        ITracer TraceFormat(IFormatProvider formatProvider, string format, params object[] data);
    }
}
