/*
 * Adapts the calls of the ILogger interface onto one log object from the Hobex.ECR.Terminal.Logger
 * namespace, so code that depends on the interface writes through that object. The constructor
 * creates the log and names it "Hobex" before any other call can reach it. Every later method
 * hands its arguments to the log method of the same level and name. Apart from that one instance
 * no state is kept, and no method catches exceptions or checks arguments, so anything the log
 * throws reaches the caller unchanged.
 */
using System;
using System.Windows.Forms;
using Kassa;
using System.Net.NetworkInformation;

using Hobex.ECR.Terminal.Logger;

namespace Kassa
{
    class Logger : ILogger
    {
        /// <summary>
        /// Assigned only in the constructor, so all five levels and every overload share this one
        /// instance and its name.
        /// </summary>
        private log log;

        public Logger()
        {
            log = new log();
            // Naming happens right after creation, so it is in place before the first forwarded
            // message.
            log.setName("Hobex");
        }

        public void Debug(object str)
        {
            log.Debug(str);
        }

        /// <summary>
        /// The exception travels to the log as a separate argument; nothing here merges it into the
        /// message text.
        /// </summary>
        public void Debug(object str, Exception ex)
        {
            log.Debug(str, ex);
        }

        public void DebugFormat(string str, params object[] args)
        {
            log.DebugFormat(str, args);
        }

        public void DebugFormat(IFormatProvider provider, string str, params object[] args)
        {
            log.DebugFormat(str, args);
        }

        /// <summary>
        /// The fixed one-, two- and three-argument overloads pass their values one by one instead
        /// of packing them into an array as the params overload does.
        /// </summary>
        public void DebugFormat(string str, object arg0)
        {
            log.DebugFormat(str, arg0);
        }

        public void DebugFormat(string str, object arg0, object arg1)
        {
            log.DebugFormat(str, arg0, arg1);
        }

        public void DebugFormat(string str, object arg0, object arg1, object arg2)
        {
            log.DebugFormat(str, arg0, arg1, arg2);
        }

        /// <summary>
        /// Fatal, Error, Info and Warn repeat the Debug pattern. Each level has a plain message, a
        /// message with an exception, and five format overloads, and each forwards to the log
        /// method of the same name.
        /// </summary>
        public void Fatal(object str)
        {
            log.Fatal(str);
        }

        public void Fatal(object str, Exception ex)
        {
            log.Fatal(str, ex);
        }

        public void FatalFormat(string str, params object[] args)
        {
            log.FatalFormat(str, args);
        }

        public void FatalFormat(IFormatProvider provider, string str, params object[] args)
        {
            log.FatalFormat(str, args);
        }

        public void FatalFormat(string str, object arg0)
        {
            log.FatalFormat(str, arg0);
        }

        public void FatalFormat(string str, object arg0, object arg1)
        {
            log.FatalFormat(str, arg0, arg1);
        }

        public void FatalFormat(string str, object arg0, object arg1, object arg2)
        {
            log.FatalFormat(str, arg0, arg1, arg2);
        }

        public void Error(object str)
        {
            log.Error(str);
        }

        public void Error(object str, Exception ex)
        {
            log.Error(str, ex);
        }

        /// <summary>
        /// Callers with more than three format values resolve to this params overload, which passes
        /// the whole array on in one argument.
        /// </summary>
        public void ErrorFormat(string str, params object[] args)
        {
            log.ErrorFormat(str, args);
        }

        public void ErrorFormat(IFormatProvider provider, string str, params object[] args)
        {
            log.ErrorFormat(str, args);
        }

        public void ErrorFormat(string str, object arg0)
        {
            log.ErrorFormat(str, arg0);
        }

        public void ErrorFormat(string str, object arg0, object arg1)
        {
            log.ErrorFormat(str, arg0, arg1);
        }

        public void ErrorFormat(string str, object arg0, object arg1, object arg2)
        {
            log.ErrorFormat(str, arg0, arg1, arg2);
        }

        public void Info(object str)
        {
            log.Info(str);
        }

        public void Info(object str, Exception ex)
        {
            log.Info(str, ex);
        }

        public void InfoFormat(string str, params object[] args)
        {
            log.InfoFormat(str, args);
        }

        public void InfoFormat(IFormatProvider provider, string str, params object[] args)
        {
            log.InfoFormat(str, args);
        }

        public void InfoFormat(string str, object arg0)
        {
            log.InfoFormat(str, arg0);
        }

        public void InfoFormat(string str, object arg0, object arg1)
        {
            log.InfoFormat(str, arg0, arg1);
        }

        public void InfoFormat(string str, object arg0, object arg1, object arg2)
        {
            log.InfoFormat(str, arg0, arg1, arg2);
        }

        public void Warn(object str)
        {
            log.Warn(str);
        }

        public void Warn(object str, Exception ex)
        {
            log.Warn(str, ex);
        }

        public void WarnFormat(string str, params object[] args)
        {
            log.WarnFormat(str, args);
        }

        public void WarnFormat(IFormatProvider provider, string str, params object[] args)
        {
            log.WarnFormat(str, args);
        }

        public void WarnFormat(string str, object arg0)
        {
            log.WarnFormat(str, arg0);
        }

        public void WarnFormat(string str, object arg0, object arg1)
        {
            log.WarnFormat(str, arg0, arg1);
        }

        /// <summary>
        /// A call with exactly three values binds here rather than to the params overload, by C#
        /// overload resolution, so no array is allocated.
        /// </summary>
        public void WarnFormat(string str, object arg0, object arg1, object arg2)
        {
            log.WarnFormat(str, arg0, arg1, arg2);
        }
    }
}
