/*
 * Record of one tracked exception: its full type name, message and stack trace.
 */
using System.Collections.Generic;

namespace DataWrangler.PROSE.RpcClient.Logger
{
    class ExceptionTelemetry
    {
        public string Name { get; set; }
        public string Message { get; set; } 
        public string Stack { get; set; }
    }
}
