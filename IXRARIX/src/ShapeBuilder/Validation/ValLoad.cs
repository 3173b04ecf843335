/*
 * Implements the ValLoad validation command, which checks one browsable numeric property of the
 * project's applied load against an expected value. The static constructor collects the property
 * list once from the Load type. The second token must name one of these properties exactly, case
 * included. The third is the expected number, and an optional fourth names a variable that
 * receives the actual value before ValidateValue compares the two.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Validation;
using IXRARIX.Core.Utility;

namespace IXRARIX.ShapeBuilder.Validation
{
    public class ValLoad : SynchronousActionCommand
    {
        private static readonly IEnumerable<PropertyInfo> mAdvancedLoad;

        public ValLoad() : base("ValLoad")
        {
        }

        protected override string Validate(IReadOnlyList<string> tokens)
        {
            var count = tokens.Count();
            // Accepts the command, the property name and the expected value, plus an optional
            // variable name; any other count is a syntax error.
            if (count < 3 || count > 4)
            {
                return $"Syntax Error: {Command}, expecting 3 or 4 tokens, had {count}";
            }

            var load = SB.Controller.Project.Load;
            if (load == null)
            {
                return "Failed " + Command + " " + tokens[1] + ": loads are not available!";
            }

            var property = mAdvancedLoad.FirstOrDefault(prop => prop.Name == tokens[1]);
            if (null == property)
            {
                return "Syntax Error " + Command + ": Requested property '" + tokens[1] + "' is unknown";
            }

            var actual = (double)property.GetValue(load);
            if (!double.TryParse(tokens[2], out var expected))
            {
                return "Syntax Error " + Command + ": Expecting number at '" + tokens[2] + "'";
            }

            if (count == 4)
            {
                Validator.Process.StoreVariable(tokens[3], actual);
            }

            return ValidateValue(expected, actual);
        }

        static ValLoad()
        {
            mAdvancedLoad = ReflectionUtility.BrowsableProperties(typeof(Data.Loads.Load));
        }
    }
}
