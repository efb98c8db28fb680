/*
 * Checks that a date string is read as a date for Pandas only. The schema marks "born" as
 * datetime64[ns], and the Pandas run is expected to replace the example's input string with a
 * DateTime in that same dictionary. Then the column taken as it is matches the DateTime output.
 * For PySpark the string stays.
 */
using System;
using System.Collections.Generic;
using DataWrangler.PROSE.Common;
using DataWrangler.PROSE.Common.Models;
using Xunit;

namespace DataWrangler.PROSE.RpcClient.Tests
{
    public class DerivedColumnGeneratorTests
    {
        private static readonly Dictionary<string, string> Schema = new() { ["born"] = "datetime64[ns]" };

        private static DerivedColumnExample BornExample()
        {
            return new DerivedColumnExample
            {
                Input = new Dictionary<string, object> { ["born"] = "1815-12-10" },
                Output = new DateTime(1815, 12, 10),
            };
        }

        /// <summary>
        /// One example, no additional rows, and the derived column "when" placed at index 1 of the
        /// frame "df".
        /// </summary>
        private static DerivedColumnResult Derive(WranglerEngine engine, DerivedColumnExample example)
        {
            return DerivedColumnGenerator.DeriveColumn(engine, Schema, new List<DerivedColumnExample> { example }, new List<IDictionary<string, object>>(), "when", "df", 1);
        }

        [Fact]
        public void ReadsDateStringsAsDatesForPandasOnly()
        {
            DerivedColumnExample pandas = BornExample();
            DerivedColumnResult result = Derive(WranglerEngine.Pandas, pandas);
            Assert.Equal(new[] { "born" }, result.ColumnsUsed);
            Assert.IsType<DateTime>(pandas.Input["born"]);
            Assert.Equal(result.DerivedProgram, Assert.Single(result.DerivedPrograms).Value);

            DerivedColumnExample pySpark = BornExample();
            // With "born" still a string, nothing fits the DateTime output: the column and its
            // cased forms are strings, and a join needs two string columns.
            Assert.Throws<GeneralLearnException>(() => Derive(WranglerEngine.PySpark, pySpark));
            Assert.IsType<string>(pySpark.Input["born"]);
        }
    }
}
