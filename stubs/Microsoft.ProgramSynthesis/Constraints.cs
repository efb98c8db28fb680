// A stand-in for the PROSE SDK (Microsoft.ProgramSynthesis.*), which no registry here serves: the constraints that steer learning and translation.
using Microsoft.ProgramSynthesis.Transformation.Formula.Translation.Python;

namespace Microsoft.ProgramSynthesis.Transformation.Formula.Constraints
{
    public class PandasLearnConstraint
    {
    }

    public abstract class TranslationConstraint
    {
        public string DerivedColumnName { get; set; }
        public string DataFrameName { get; set; }
        public int DerivedColumnIndex { get; set; }
        public ILocalizedStrings LocalizedStrings { get; set; }
    }

    public class PandasTranslationConstraint : TranslationConstraint
    {
    }

    // The stand-in writes pyspark.sql code whatever UseSqlDataFrame says.
    public class PySparkTranslationConstraint : TranslationConstraint
    {
        public bool UseSqlDataFrame { get; set; }
        public bool ImportPySpark { get; set; }
    }
}
