/*
 * Engines that code can be translated to; JSON reads and writes them as names such as "PySpark".
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace DataWrangler.PROSE.Common
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum WranglerEngine { Unknown, Pandas, PySpark }
}
