/*
 * Drives the RpcClient end to end with examples the learner can fit: joining the two name columns
 * with a space is the only program that fits both rows. Three tests share the fixture's process
 * and so each other's telemetry. The first test starts its own process to check that it exits when
 * its stdin closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using StreamJsonRpc;
using Xunit;

namespace DataWrangler.PROSE.RpcClient.Tests
{
    public class RpcClientTests : IClassFixture<RpcClientProcess>
    {
        private static readonly object[] Names =
        {
            Example(new { first = "Ada", last = "Lovelace" }, "Ada Lovelace"),
            Example(new { first = "Alan", last = "Turing" }, "Alan Turing"),
        };

        private readonly RpcClientProcess client;

        public RpcClientTests(RpcClientProcess client)
        {
            this.client = client;
        }

        private static object Example(object input, object output)
        {
            return new { input, output };
        }

        [Fact]
        public async Task StartsDerivesAColumnTranslatesItToEachEngineAndExits()
        {
            using var started = new RpcClientProcess();
            JObject result = await started.Derive("Pandas", Names, enginesToTranslateTo: new[] { "Pandas", "PySpark" });

            string pandas = (string)result["DerivedProgram"];
            Assert.Equal(pandas, (string)result["DerivedPrograms"]["Pandas"]);
            // The separator " " is what the first output shows between the two names; column names
            // and strings are written as Python literals.
            Assert.Contains("people.insert(2, \"full\", people[\"first\"] + \" \" + people[\"last\"])", pandas);
            string pySpark = (string)result["DerivedPrograms"]["PySpark"];
            Assert.Contains("from pyspark.sql import", pySpark);
            Assert.Contains("people = people.select(", pySpark);
            Assert.Equal(new[] { "first", "last" }, result["ColumnsUsed"].ToObject<string[]>());
            // Score is one over the number of fitting programs; the reverse join fails because the
            // first output does not start with the last name.
            Assert.Equal(1, (double)result["Score"]);

            // "X" to "X" is the column as it is or upper-cased: only the row "y" tells them apart.
            JObject ambiguous = await started.Derive("Pandas", new[] { Example(new { a = "X" }, "X") }, new[] { new { a = "Y" }, new { a = "y" } });
            // Significant rows are given by their position in the additional rows, so the row "y"
            // is 1; with two fitting programs the score is one half.
            Assert.Equal(new[] { 1 }, ambiguous["SignificantInputs"].ToObject<int[]>());
            Assert.True((double)ambiguous["Score"] < 1);
            Assert.True(started.ExitsWhenItsStdinCloses());
        }

        [Fact]
        public async Task UsesTheLocalizedStringsGivenAndTheDefaultsOtherwise()
        {
            JObject localized = await client.Derive("Pandas", Names, localizedStrings: new Dictionary<string, string> { ["TransformationCodeCommentPrefix"] = "Abgeleitete Spalte" });
            Assert.StartsWith("# Abgeleitete Spalte ", (string)localized["DerivedProgram"]);

            // By position, as the host may send them.
            JObject defaults = await client.Rpc.InvokeAsync<JObject>("prose/derivedColumnCompletions", "Pandas", null, new Dictionary<string, string>(), Names, new object[0], "full", "people", 2, null);
            Assert.StartsWith("# Derived column ", (string)defaults["DerivedProgram"]);
        }

        [Fact]
        public async Task AnswersLearnAndTranslateErrorsAndKeepsServing()
        {
            // The column gives "X", upper case "X" and lower case "x", never "Q", so nothing is
            // learned; the error data carries the exception type.
            var learn = await Assert.ThrowsAsync<RemoteInvocationException>(() => client.Derive("Pandas", new[] { Example(new { a = "X" }, "Q") }));
            Assert.Equal("No program learned", learn.Message);
            Assert.EndsWith(".GeneralLearnException", (string)((JToken)learn.ErrorData)["type"]);

            var translate = await Assert.ThrowsAsync<RemoteInvocationException>(() => client.Derive("Unknown", Names));
            Assert.EndsWith(".GeneralTranslateException", (string)((JToken)translate.ErrorData)["type"]);

            // The same process still answers after both errors.
            Assert.Equal(1, (double)(await client.Derive("Pandas", Names))["Score"]);
        }

        [Fact]
        public async Task HandsOverTheTelemetrySinceTheLastCall()
        {
            // Drains what earlier tests on the shared process left, so the next batch holds only
            // this call's events.
            await client.GetTelemetry();
            await client.Derive("Pandas", Names);

            JObject batch = await client.GetTelemetry();
            JToken learn = batch["EventTelemetryBatch"].Single(e => (string)e["EventName"] == "Learn");
            Assert.Equal(2, (double)learn["Metrics"]["Examples"]);
            Assert.NotNull(learn["Properties"]["OriginalTimeStamp"]);
            Assert.Empty((await client.GetTelemetry())["EventTelemetryBatch"]);

            // The second example lacks the column "last".
            await Assert.ThrowsAsync<RemoteInvocationException>(() => client.Derive("Pandas", new[] { Names[0], Example(new { first = "Alan" }, "Alan Turing") }));
            JToken exception = Assert.Single((await client.GetTelemetry())["ExceptionTelemetryBatch"]);
            Assert.Equal(typeof(KeyNotFoundException).FullName, (string)exception["Name"]);
        }
    }
}
