/*
 * Implements IPROSELogger by writing Debug, Info, Warn and Error lines to standard error while
 * keeping events and exceptions in memory instead of sending them anywhere. TrackEvent and
 * TrackException append records to two lists. GetBatch hands both lists to the caller and starts
 * fresh ones, so each record is returned by exactly one GetBatch call. Flush does nothing, so
 * queued data leaves the logger only through GetBatch.
 */
using DataWrangler.PROSE.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DataWrangler.PROSE.RpcClient.Logger
{
    class RpcBatchLogger : IPROSELogger
    {
        /// <summary>
        /// Records pending since the last GetBatch; the lists are replaced rather than cleared, so
        /// a list already handed out is never changed by this logger again.
        /// </summary>
        private List<EventTelemetry> _eventTelemetryBatch;
        private List<ExceptionTelemetry> _exceptionTelemetryBatch;

        public TelemetryBatch GetBatch()
        {
            List<EventTelemetry> eventTelemetryBatch = _eventTelemetryBatch;
            List<ExceptionTelemetry> exceptionTelemetryBatch = _exceptionTelemetryBatch;

            // Swapping in new lists lets the caller keep the old ones; if nothing was tracked, the
            // batch holds two empty lists, not nulls.
            _eventTelemetryBatch = new List<EventTelemetry>();
            _exceptionTelemetryBatch = new List<ExceptionTelemetry>();

            return new TelemetryBatch()
            {
                EventTelemetryBatch = eventTelemetryBatch,
                ExceptionTelemetryBatch = exceptionTelemetryBatch
            };
        }
        public RpcBatchLogger()
        {
            _eventTelemetryBatch = new List<EventTelemetry>();
            _exceptionTelemetryBatch = new List<ExceptionTelemetry>();
        }

        public void Debug(string area, string message)
        {
            // Log lines go to standard error because ProsePoc uses standard output for the
            // JSON-RPC stream.
            Console.Error.WriteLine("[DEBUG] area: {0}, message: {1}", area, message);
        }
        public void Error(string area, string message)
        {
            Console.Error.WriteLine("[ERROR] area: {0}, message: {1}", area, message);
        }
        public void Flush(bool wait) 
        {
            // Do nothing, class collects telemetry data in batches
            return;
        }
        public void Info(string area, string message)
        {
            Console.Error.WriteLine("[INFO] area: {0}, message: {1}", area, message);
        }
        public void TrackEvent(
            string eventName,
            IReadOnlyCollection<KeyValuePair<string, double>> metrics = null,
            IReadOnlyCollection<KeyValuePair<string, string>> properties = null
        )
        {
            // Metrics stay null when none are given, but properties default to an empty dictionary
            // so the timestamp can always be added. A duplicate key in either input makes
            // ToDictionary throw, and the event is then not recorded.
            Dictionary<string, double> metricsDictionary = metrics?.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            // The later Add throws if the caller already supplied an OriginalTimeStamp property;
            // the value is UTC in the sortable "s" form, with no offset suffix.
            Dictionary<string, string> propertiesDictionary = properties?.ToDictionary(kvp => kvp.Key, kvp => kvp.Value) ?? new Dictionary<string, string>();

            // Hacky implementation so that original timestamps are not changed during conversion to JSON
            propertiesDictionary.Add("OriginalTimeStamp", DateTime.UtcNow.ToString("s", CultureInfo.InvariantCulture));

            _eventTelemetryBatch.Add(
                new EventTelemetry()
                {
                    EventName = eventName,
                    Metrics = metricsDictionary,
                    Properties = propertiesDictionary
                }
            );
        }
        /// <summary>
        /// Keeps only type name, message and stack trace, without inner exceptions; StackTrace is
        /// null for an exception that was never thrown.
        /// </summary>
        public void TrackException(Exception exception)
        {
            _exceptionTelemetryBatch.Add(
                new ExceptionTelemetry()
                {
                    Name = exception.GetType().FullName,
                    Message = exception.Message,
                    Stack = exception.StackTrace
                }
            );
        }
        public void Warn(string area, string message)
        {
            Console.Error.WriteLine("[WARN] area: {0}, message: {1}", area, message);
        }
    }
}
