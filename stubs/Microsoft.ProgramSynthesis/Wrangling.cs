// A stand-in for the PROSE SDK (Microsoft.ProgramSynthesis.*), which no registry here serves: its rows and its logger.
using System;
using System.Collections.Generic;

namespace Microsoft.ProgramSynthesis.Wrangling
{
    public interface IRow
    {
        object this[string columnName] { get; }
    }
}

namespace Microsoft.ProgramSynthesis.Wrangling.Logging
{
    public interface ILogger
    {
        void Debug(string area, string message, string userData = null);

        void Error(string area, string message, string userData = null);

        void Flush(bool wait);

        void Info(string area, string message, string userData = null);

        void TrackEvent(string eventName, IReadOnlyCollection<KeyValuePair<string, double>> metrics = null, IReadOnlyCollection<KeyValuePair<string, string>> properties = null, IReadOnlyCollection<KeyValuePair<string, string>> userDataProperties = null);

        void TrackException(Exception exception);

        void Warn(string area, string message, string userData = null);
    }
}
