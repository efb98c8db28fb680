/*
 * Holds what DeriveColumn returns: code for the requested engine, code for each translated engine,
 * indices of significant rows, the columns read, and the program score.
 */
using System.Collections.Generic;

namespace DataWrangler.PROSE.Common.Models
{
    public class DerivedColumnResult
    {
        public string DerivedProgram { get; set; }

        public Dictionary<WranglerEngine, string> DerivedPrograms { get; set; }

        public List<int> SignificantInputs { get; set; }
        public List<string> ColumnsUsed { get; set; }
        public double Score { get; set; }
    }
}
