/*
 * Fills each public property by reflection from the supplied dictionary, matched by property name,
 * and falls back to the same-named property on DefaultLocalizedStrings.
 */
using Microsoft.ProgramSynthesis.Transformation.Formula.Translation.Python;
using System.Collections.Generic;

namespace DataWrangler.PROSE.Common
{
    public class LocalizedStrings : ILocalizedStrings
    {
        public string TransformationCodeCommentPrefix { get; set; }
        public string Output { get; set; }

        public LocalizedStrings(IDictionary<string, string> locStrings = null)
        {
            ILocalizedStrings defaultStrings = new DefaultLocalizedStrings();
            // For example, with {"Output": "Result"}, Output becomes "Result" and
            // TransformationCodeCommentPrefix takes its default. A null dictionary gives all
            // defaults, and keys that match no property are ignored.
            foreach (var prop in GetType().GetProperties())
            {
                if (locStrings != null && locStrings.ContainsKey(prop.Name))
                {
                    prop.SetValue(this, locStrings[prop.Name]);
                }
                else
                {
                    prop.SetValue(this, defaultStrings.GetType().GetProperty(prop.Name).GetValue(defaultStrings));
                }
            }
        }
    }
}
