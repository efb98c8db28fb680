// A stand-in for the PROSE SDK (Microsoft.ProgramSynthesis.*), which no registry here serves: input rows and examples.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ProgramSynthesis.Wrangling;

namespace Microsoft.ProgramSynthesis.Transformation.Formula
{
    public class InputRow : IRow
    {
        private readonly IDictionary<string, object> cells;

        public InputRow(IDictionary<string, object> cells)
        {
            this.cells = cells;
        }

        public object this[string columnName] => cells[columnName];

        internal IEnumerable<string> Columns => cells.Keys;

        public override bool Equals(object obj)
        {
            return obj is InputRow other && other.cells.Count == cells.Count
                && cells.All(cell => other.cells.TryGetValue(cell.Key, out object value) && Equals(cell.Value, value));
        }

        public override int GetHashCode()
        {
            return cells.Aggregate(0, (hash, cell) => hash ^ HashCode.Combine(cell.Key, cell.Value));
        }
    }

    public class Example
    {
        public Example(InputRow input, object output)
        {
            Input = input;
            Output = output;
        }

        internal InputRow Input { get; }
        internal object Output { get; }
    }
}
