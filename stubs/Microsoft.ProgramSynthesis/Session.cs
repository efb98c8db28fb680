// A stand-in for the PROSE SDK (Microsoft.ProgramSynthesis.*), which no registry here serves. It does not synthesize: it learns
// from a small fixed space of programs (a column as it is, upper- or lower-cased, or two columns joined), checked against the examples.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ProgramSynthesis.Transformation.Formula.Constraints;
using Microsoft.ProgramSynthesis.Translation;
using Microsoft.ProgramSynthesis.Wrangling;
using Microsoft.ProgramSynthesis.Wrangling.Logging;

namespace Microsoft.ProgramSynthesis.Transformation.Formula
{
    public class ConstraintCollection
    {
        internal readonly List<object> Items = new List<object>();

        public void Add(IEnumerable<object> constraints)
        {
            Items.AddRange(constraints);
        }

        // Keeps one constraint of each type.
        public void AddOrReplace(object constraint)
        {
            Items.RemoveAll(c => c.GetType() == constraint.GetType());
            Items.Add(constraint);
        }
    }

    public class InputCollection
    {
        internal readonly List<IRow> Items = new List<IRow>();

        public void Add(IEnumerable<IRow> rows)
        {
            Items.AddRange(rows);
        }
    }

    public class SignificantInput
    {
        internal SignificantInput(IRow input)
        {
            Input = input;
        }

        public IRow Input { get; }
    }

    public class Session
    {
        private readonly ILogger logger;
        private List<Program> consistentPrograms = new List<Program>();

        public Session(ILogger logger)
        {
            this.logger = logger;
        }

        public ConstraintCollection Constraints { get; } = new ConstraintCollection();
        public InputCollection Inputs { get; } = new InputCollection();

        public static void WarmUp()
        {
            // The stand-in has nothing to load.
        }

        /// <summary>
        /// This stub ignores the cancellation token, while the PROSE session can stop learning when
        /// the token is cancelled.
        /// </summary>
        public Program Learn(CancellationToken cancellationToken = default)
        {
            return Tracked(() =>
            {
                List<Example> examples = Constraints.Items.OfType<Example>().ToList();
                consistentPrograms = Candidates(examples[0]).Where(p => examples.All(e => Same(p.Run(e.Input), e.Output))).ToList();
                logger?.TrackEvent("Learn", new Dictionary<string, double>
                {
                    ["Examples"] = examples.Count,
                    ["Inputs"] = Inputs.Items.Count,
                    ["Programs"] = consistentPrograms.Count,
                });
                Program program = consistentPrograms.FirstOrDefault();
                if (program != null)
                {
                    program.Score = 1.0 / consistentPrograms.Count;
                }
                return program;
            });
        }

        public string Translate(TargetLanguage target, Program program, CancellationToken cancellationToken = default)
        {
            return Tracked(() =>
            {
                bool pandas = target == TargetLanguage.PandasSemantics;
                TranslationConstraint constraint = pandas
                    ? Constraints.Items.OfType<PandasTranslationConstraint>().Single()
                    : Constraints.Items.OfType<PySparkTranslationConstraint>().Single();
                string df = constraint.DataFrameName;
                int index = constraint.DerivedColumnIndex;
                string name = Program.PythonLiteral(constraint.DerivedColumnName);
                string expression = program.ToCode(pandas, df);
                var code = new StringBuilder($"# {constraint.LocalizedStrings.TransformationCodeCommentPrefix} {name}\n");
                if (pandas)
                {
                    code.Append($"{df}.insert({index}, {name}, {expression})\n");
                }
                else
                {
                    if (constraint is PySparkTranslationConstraint { ImportPySpark: true })
                    {
                        code.Append("from pyspark.sql import functions as F\n");
                    }
                    code.Append($"{df} = {df}.select(*{df}.columns[:{index}], {expression}.alias({name}), *{df}.columns[{index}:])\n");
                }
                logger?.TrackEvent("Translate");
                return code.ToString();
            });
        }

        // The input rows on which the programs that fit the examples disagree.
        public Task<IEnumerable<SignificantInput>> GetSignificantInputsAsync(CancellationToken cancellationToken = default)
        {
            IEnumerable<SignificantInput> significant = Inputs.Items.Distinct()
                .Where(row => consistentPrograms.Any(p => !Same(p.Run(row), consistentPrograms[0].Run(row))))
                .Select(row => new SignificantInput(row))
                .ToList();
            return Task.FromResult(significant);
        }

        private T Tracked<T>(Func<T> work)
        {
            try
            {
                return work();
            }
            catch (Exception e)
            {
                logger?.TrackException(e);
                throw;
            }
        }

        // In this order: a column as it is, a string column upper-cased, lower-cased, two string columns joined by the
        // separator that the first example shows between them.
        private static IEnumerable<Program> Candidates(Example first)
        {
            List<string> texts = first.Input.Columns.Where(c => first.Input[c] is string).ToList();
            string output = first.Output as string ?? "";
            return first.Input.Columns.Select(c => new Program(Operation.Column, null, c))
                .Concat(texts.Select(c => new Program(Operation.Upper, null, c)))
                .Concat(texts.Select(c => new Program(Operation.Lower, null, c)))
                .Concat(from a in texts
                        from b in texts
                        let left = (string)first.Input[a]
                        let right = (string)first.Input[b]
                        where a != b && output.Length >= left.Length + right.Length
                            && output.StartsWith(left, StringComparison.Ordinal) && output.EndsWith(right, StringComparison.Ordinal)
                        select new Program(Operation.Join, output.Substring(left.Length, output.Length - left.Length - right.Length), a, b));
        }

        // Numbers compare by value, whatever their type.
        private static bool Same(object a, object b)
        {
            return IsNumber(a) && IsNumber(b) ? Convert.ToDouble(a) == Convert.ToDouble(b) : Equals(a, b);
        }

        private static bool IsNumber(object value)
        {
            return Type.GetTypeCode(value?.GetType()) is >= TypeCode.SByte and <= TypeCode.Decimal;
        }
    }
}
