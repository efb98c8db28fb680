/*
 * One example for learning: an input row keyed by column name, and the value expected for that
 * row.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DataWrangler.PROSE.Common.Models
{
    public class DerivedColumnExample
    {
        [JsonProperty(PropertyName = "input")]
        public IDictionary<string, object> Input;

        [JsonProperty(PropertyName = "output")]
        public object Output;
    }
}
