// A stand-in for the PROSE SDK (Microsoft.ProgramSynthesis.*), which no registry here serves: the strings that generated code uses.
namespace Microsoft.ProgramSynthesis.Transformation.Formula.Translation.Python
{
    public interface ILocalizedStrings
    {
        string TransformationCodeCommentPrefix { get; }
        string Output { get; }
    }

    public class DefaultLocalizedStrings : ILocalizedStrings
    {
        public string TransformationCodeCommentPrefix => "Derived column";
        public string Output => "output";
    }
}
