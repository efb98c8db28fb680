// A stand-in for the PROSE SDK (Microsoft.ProgramSynthesis.*), which no registry here serves: the languages that it translates to.
namespace Microsoft.ProgramSynthesis.Translation
{
    public enum TargetLanguage { PandasSemantics, PySpark }
}
