/*
 * Turns input/output examples into a learned column transformation and returns its source code for
 * one or more dataframe engines. DeriveColumn converts the examples and the additional rows into
 * PROSE rows, parsing pandas datetime strings and widening long outputs to double, then learns a
 * program on a Session. It then sets a translation constraint for each requested engine and
 * translates that same program to code. Finally it asks the session for significant inputs and
 * maps them back to positions in additionalRows. Each phase wraps its failures in its own
 * exception type, so callers can tell learning, translation and input lookup apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DataWrangler.PROSE.Common.Models;
using Microsoft.ProgramSynthesis.Transformation.Formula;
using Microsoft.ProgramSynthesis.Wrangling;
using Microsoft.ProgramSynthesis.Transformation.Formula.Constraints;
using System.Globalization;
using Microsoft.ProgramSynthesis.Transformation.Formula.Translation.Python;

namespace DataWrangler.PROSE.Common
{
    public static class DerivedColumnGenerator
    {
        /// <summary>
        /// Maps each engine to its translation target. WranglerEngine.Unknown has no entry, so
        /// asking to translate to it fails on lookup, and that failure surfaces as
        /// GeneralTranslateException.
        /// </summary>
        static readonly Dictionary<WranglerEngine, Microsoft.ProgramSynthesis.Translation.TargetLanguage> engineToTranslationTarget = new()
        { { WranglerEngine.Pandas, Microsoft.ProgramSynthesis.Translation.TargetLanguage.PandasSemantics }, { WranglerEngine.PySpark, Microsoft.ProgramSynthesis.Translation.TargetLanguage.PySpark },  };

        /// <summary>
        /// For pandas only, replaces string values in columns whose schema dtype is datetime64[ns]
        /// with parsed DateTime values; other engines get the row unchanged. The dictionary is
        /// changed in place and returned, so the caller's example and row dictionaries are altered
        /// too.
        /// </summary>
        static IDictionary<string, object> getMappedRow(WranglerEngine engine, IDictionary<string, string> schema, IDictionary<string, object> originalRow) {
            if (engine == WranglerEngine.Pandas) {
                // In pandas, cast strings with dtype datetime64[ns] to DateTime
                foreach (KeyValuePair<string, string> entry in schema) {
                    if (entry.Value == "datetime64[ns]" && originalRow[entry.Key] is string) {
                        // Parsing uses the invariant culture, and RoundtripKind keeps the kind, so
                        // "2021-03-04T05:06:07Z" becomes a UTC DateTime. A string that is not a
                        // date throws FormatException, and since this runs outside the try blocks,
                        // that exception is not wrapped.
                        originalRow[entry.Key] = DateTime.Parse((string)originalRow[entry.Key], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    }
                }
            }
            return originalRow;
        }

        /// <summary>
        /// Widens a boxed long to double, so 5L becomes 5.0; any other output, including an int,
        /// passes through unchanged.
        /// </summary>
        static object getMappedOutput(object output) {
            if (output is long) {
                output = Convert.ToDouble(output);
            }
            return output;
        }

        /// <summary>
        /// Forwards to the PROSE Session.WarmUp. DeriveColumn does not call it itself.
        /// </summary>
        public static void WarmUp()
        {
            Session.WarmUp();
        }

        /// <summary>
        /// The returned DerivedProgram is read from the entry for engine, so engine must be among
        /// enginesToTranslateTo when that array is supplied; by default only engine itself is
        /// translated.
        /// </summary>
        public static DerivedColumnResult DeriveColumn(
            WranglerEngine engine,
            IDictionary<string, string> schema,
            List<DerivedColumnExample> examples,
            List<IDictionary<string, object>> additionalRows,
            string derivedColumnName,
            string dataFrameName,
            int derivedColumnIndex,
            PROSELogger logger = null,
            WranglerEngine[] enginesToTranslateTo = null,
            ILocalizedStrings localizedStrings = null,
            CancellationToken cancellationToken = new())
        {
            localizedStrings ??= new LocalizedStrings();
            enginesToTranslateTo ??= new WranglerEngine[] { engine };
            
            List<Example> proseExamples = new List<Example>();
            foreach (DerivedColumnExample example in examples)
            {
                proseExamples.Add(new Example(new InputRow(getMappedRow(engine, schema, example.Input)), getMappedOutput(example.Output)));
            }

            // Maps each row to its index in additionalRows and is used at the end to turn
            // significant inputs back into indices. For rows that are equal as keys, only the
            // first index is kept.
            var additionalProseRowsMap = new Dictionary<IRow, int>();
            var additionalProseRows = new List<InputRow>();
            foreach (var row in additionalRows.Select((value, i) => new { i, value }))
            {
                var inputRow = new InputRow(getMappedRow(engine, schema, row.value));
                // Every row goes to the session, duplicates included; only the index map skips
                // repeats.
                additionalProseRows.Add(inputRow);
                if (!additionalProseRowsMap.ContainsKey(inputRow)) {
                    additionalProseRowsMap.Add(inputRow, row.i);
                }
            }

            var session = new Session(logger);
            session.Constraints.Add(proseExamples);
            session.Inputs.Add(additionalProseRows);
            // Added before Learn so that it applies to learning. The translation constraints are
            // added later, one per target, just before each Translate call.
            session.Constraints.AddOrReplace(new PandasLearnConstraint());
            
            Program program = null;

            try
            {
                program = session.Learn(cancellationToken: cancellationToken);
                // A cancellation seen after Learn returns is reported as TimeoutException. Like
                // NoProgramLearnedException below, it is caught and rethrown as
                // GeneralLearnException, with the original kept as inner exception.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new TimeoutException("Cancelled while learning");
                }

                if (program == null)
                {
                    throw new NoProgramLearnedException("No program learned");
                }
            } catch (Exception e) {
                throw new GeneralLearnException(e.Message, e);
            }

            Dictionary<WranglerEngine, string> derivedPrograms = new();

            // Every engine is translated from the same learned program. The first failure stops
            // the loop and is rethrown as GeneralTranslateException, so a partial dictionary is
            // never returned.
            foreach (WranglerEngine proseEngine in enginesToTranslateTo)
            {
                try
                {
                    string derivedProgram;
                    Microsoft.ProgramSynthesis.Translation.TargetLanguage translationTarget = engineToTranslationTarget[proseEngine];
                    if (translationTarget == Microsoft.ProgramSynthesis.Translation.TargetLanguage.PandasSemantics)
                    {
                        // The constraint carries the column name, dataframe name and column index
                        // that the generated code uses. It is replaced before each Translate call,
                        // so each target gets its own settings.
                        session.Constraints.AddOrReplace(new PandasTranslationConstraint
                        {
                            DerivedColumnName = derivedColumnName,
                            DataFrameName = dataFrameName,
                            DerivedColumnIndex = derivedColumnIndex,
                            LocalizedStrings = localizedStrings,
                        });
                    } else if (translationTarget == Microsoft.ProgramSynthesis.Translation.TargetLanguage.PySpark)
                    {
                        session.Constraints.AddOrReplace(new PySparkTranslationConstraint
                        {
                            DerivedColumnName = derivedColumnName,
                            DataFrameName = dataFrameName,
                            DerivedColumnIndex = derivedColumnIndex,
                            UseSqlDataFrame = true,
                            ImportPySpark = true,
                            LocalizedStrings = localizedStrings
                        });
                    }
                    // TrimEnd removes trailing whitespace, such as a final newline, from the
                    // generated code.
                    derivedProgram = session.Translate(translationTarget, program, cancellationToken).ToString().TrimEnd();
                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw new TimeoutException("Cancelled while translating");
                    }

                    if (derivedProgram == null)
                    {
                        throw new TranslationFailedException("Failed to translate " + translationTarget.ToString());
                    }

                    derivedPrograms[proseEngine] = derivedProgram;
                } catch (Exception e) {
                    throw new GeneralTranslateException(e.Message, e);
                }
            }

            IEnumerable<IRow> inputs;
            try
            {
                // Get the significant inputs, executed on the session
                inputs = session.GetSignificantInputsAsync(cancellationToken: cancellationToken).GetAwaiter().GetResult().Select(i => i.Input);
            } catch (Exception) {
                throw new GeneralGetInputsException("Failed getting significant inputs");
            }

            // Each significant input becomes its index in additionalRows, or -1 if it is not among
            // them. For example, with rows [a, b, a], a significant a gives 0.
            var sigInputIndices = inputs.Select(i => additionalProseRowsMap.GetValueOrDefault(i, -1)).ToList();

            return new DerivedColumnResult
            {
                DerivedProgram = derivedPrograms[engine],
                DerivedPrograms = derivedPrograms,
                ColumnsUsed = program.Meta.ColumnsUsed.ToList(),
                SignificantInputs = sigInputIndices,
                Score = program.Score,
            };
        }
    }
}
