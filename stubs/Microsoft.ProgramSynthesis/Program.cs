// A stand-in for the PROSE SDK (Microsoft.ProgramSynthesis.*), which no registry here serves: a learned program, out of a small fixed space.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.ProgramSynthesis.Wrangling;

namespace Microsoft.ProgramSynthesis.Transformation.Formula
{
    internal enum Operation { Column, Upper, Lower, Join }

    public class ProgramMeta
    {
        internal ProgramMeta(IReadOnlyList<string> columnsUsed)
        {
            ColumnsUsed = columnsUsed;
        }

        public IReadOnlyList<string> ColumnsUsed { get; }
    }

    public class Program
    {
        private readonly Operation operation;
        private readonly string separator;

        internal Program(Operation operation, string separator, params string[] columns)
        {
            this.operation = operation;
            this.separator = separator;
            Meta = new ProgramMeta(columns);
        }

        public ProgramMeta Meta { get; }
        public double Score { get; internal set; }

        // Upper, lower and join apply to string cells only; elsewhere they give null.
        internal object Run(IRow row)
        {
            object first = row[Meta.ColumnsUsed[0]];
            if (operation == Operation.Column)
            {
                return first;
            }
            if (first is not string text)
            {
                return null;
            }
            switch (operation)
            {
                case Operation.Upper:
                    return text.ToUpperInvariant();
                case Operation.Lower:
                    return text.ToLowerInvariant();
                default:
                    return row[Meta.ColumnsUsed[1]] is string second ? text + separator + second : null;
            }
        }

        internal string ToCode(bool pandas, string dataFrameName)
        {
            List<string> columns = Meta.ColumnsUsed.Select(c => pandas ? $"{dataFrameName}[{PythonLiteral(c)}]" : $"F.col({PythonLiteral(c)})").ToList();
            switch (operation)
            {
                case Operation.Upper:
                    return pandas ? columns[0] + ".str.upper()" : $"F.upper({columns[0]})";
                case Operation.Lower:
                    return pandas ? columns[0] + ".str.lower()" : $"F.lower({columns[0]})";
                case Operation.Join:
                    return pandas ? $"{columns[0]} + {PythonLiteral(separator)} + {columns[1]}" : $"F.concat({columns[0]}, F.lit({PythonLiteral(separator)}), {columns[1]})";
                default:
                    return columns[0];
            }
        }

        internal static string PythonLiteral(string text)
        {
            var literal = new StringBuilder("\"");
            foreach (char c in text)
            {
                if (c == '"' || c == '\\')
                {
                    literal.Append('\\').Append(c);
                }
                else if (c < ' ' || c == '\x7f')
                {
                    literal.Append("\\x").Append(((int)c).ToString("x2"));
                }
                else
                {
                    literal.Append(c);
                }
            }
            return literal.Append('"').ToString();
        }
    }
}
