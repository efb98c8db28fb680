/*
 * Record of one event queued by the batch logger: its name, optional numeric metrics and string
 * properties.
 */
using System.Collections.Generic;

namespace DataWrangler.PROSE.RpcClient.Logger
{
    class EventTelemetry
    {
        public string EventName { get; set; }
        public Dictionary<string, double> Metrics { get; set; }
        public Dictionary<string, string> Properties { get; set; }
    }
}
