/*
 * Snapshot returned by GetBatch: events and exceptions queued since the previous call.
 */
using System.Collections.Generic;

namespace DataWrangler.PROSE.RpcClient.Logger
{
    class TelemetryBatch
    {
        public List<EventTelemetry> EventTelemetryBatch { get; set; }
        public List<ExceptionTelemetry> ExceptionTelemetryBatch { get; set; }
    }
}
