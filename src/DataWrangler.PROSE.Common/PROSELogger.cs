/*
 * Adapts a host-supplied IPROSELogger to the PROSE ILogger interface, forwarding each call to the
 * method of the same name. DeriveColumn hands a PROSELogger to the Session it creates.
 */
using Microsoft.ProgramSynthesis.Wrangling.Logging;
using System;
using System.Collections.Generic;

namespace DataWrangler.PROSE.Common
{
    public interface IPROSELogger
    {
        void Debug(string area, string message);

        void Error(string area, string message);

        void Flush(bool wait);

        void Info(string area, string message);

        void TrackEvent(
            string eventName, 
            IReadOnlyCollection<KeyValuePair<string, double>> metrics = null, 
            IReadOnlyCollection<KeyValuePair<string, string>> properties = null);

        void TrackException(Exception exception);

        void Warn(string area, string message);
    }

    public class PROSELogger : ILogger
    {
        private IPROSELogger internalLogger;

        public PROSELogger(IPROSELogger logger)
        {
            this.internalLogger = logger;
        }

        /// <summary>
        /// Each level method drops its userData argument and passes on only area and message.
        /// </summary>
        public void Debug(string area, string message, string userData = null)
        {
            this.internalLogger.Debug(area, message);
        }

        public void Error(string area, string message, string userData = null)
        {
            this.internalLogger.Error(area, message);
        }

        public void Flush(bool wait)
        {
            this.internalLogger.Flush(wait);
        }

        public void Info(string area, string message, string userData = null)
        {
            this.internalLogger.Info(area, message);
        }

        /// <summary>
        /// Only eventName and metrics reach the wrapped logger: properties is passed as null and
        /// userDataProperties is dropped.
        /// </summary>
        public void TrackEvent(string eventName, IReadOnlyCollection<KeyValuePair<string, double>> metrics = null, IReadOnlyCollection<KeyValuePair<string, string>> properties = null, IReadOnlyCollection<KeyValuePair<string, string>> userDataProperties = null)
        {
            this.internalLogger.TrackEvent(eventName, metrics, null);
        }

        public void TrackException(Exception exception)
        {
            this.internalLogger.TrackException(exception);
        }

        public void Warn(string area, string message, string userData = null)
        {
            this.internalLogger.Warn(area, message);
        }
    }
}
