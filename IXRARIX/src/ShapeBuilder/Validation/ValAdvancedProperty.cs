/*
 * Implements the ValAdvanced validation command, which compares one advanced section property of
 * the current project with an expected number. The static constructor gathers the browsable
 * properties of AdvancedShapeProperties once. Validate checks the token count and that advanced
 * results exist, then finds the property by exact, case-sensitive name. It reads the value by
 * reflection and hands expected and actual to ValidateValue.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Validation;
using IXRARIX.Core.Utility;

namespace IXRARIX.ShapeBuilder.Validation
{
    public class ValAdvancedProperty : SynchronousActionCommand
    {
        private static readonly IEnumerable<PropertyInfo> mAdvancedProperties;

        public ValAdvancedProperty() : base("ValAdvanced")
        {
        }

        protected override string Validate(IReadOnlyList<string> tokens)
        {
            string p;
            var count = tokens.Count();
            if (count < 3 || count > 4)
            {
                return $"Syntax Error: {Command}, expecting 3 or 4 tokens, had {count}";
            }

            var advancedProperties = SB.Controller.Project.AdvSectionProperties;
            if (advancedProperties == null)
            {
                return "Failed " + Command + " " + tokens[1] + ": Advanced results are not available!";
            }

            p = tokens[1];
            // Any casing of "alpha" is mapped to the property named α; every other name must match
            // exactly.
            if (string.Compare("alpha", tokens[1], true) == 0)
            {
                p = "α";
            }

            var property = mAdvancedProperties.FirstOrDefault(prop => prop.Name == p);
            if (null == property)
            {
                return "Syntax Error " + Command + ": Requested property '" + tokens[1] +
                       "' is unknown, they are case-sensitive";
            }

            var actual = (double)property.GetValue(advancedProperties);
            if (!double.TryParse(tokens[2], out var expected))
            {
                return "Syntax Error " + Command + ": Expecting number at '" + tokens[2] + "'";
            }

            // Example: tokens "ValAdvanced alpha 0.3 a" store the actual α under "a" before
            // comparing it with 0.3, so the variable is set even when the check fails.
            if (count == 4)
            {
                Validator.Process.StoreVariable(tokens[3], actual);
            }

            return ValidateValue(expected, actual);
        }

        static ValAdvancedProperty()
        {
            mAdvancedProperties = ReflectionUtility.BrowsableProperties(typeof(AdvancedShapeProperties));
        }
    }
}
