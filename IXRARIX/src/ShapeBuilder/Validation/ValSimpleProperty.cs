/*
 * Validates one scripted command against the current project's simple section property results.
 * Token 1 names a property, token 2 gives the expected number or "?", and an optional token 3
 * names a variable that receives the actual value. The property is looked up by display name among
 * the browsable properties of SimpleProperties, which are collected once in the static
 * constructor. A null return means the check passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IXRARIX.Core.Utility;
using IXRARIX.UI.Validation;
using IXRARIX.ShapeBuilder.Management;

namespace IXRARIX.ShapeBuilder.Validation
{
    public class ValSimpleProperty : SynchronousActionCommand
    {
        public ValSimpleProperty() : base("ValSimple")
        {
        }

        static readonly IEnumerable<PropertyInfo> mSimpleProperties;
        static ValSimpleProperty()
        {
            mSimpleProperties = typeof(IXRARIX.Core.ShapeCalculator.SimpleProperties).BrowsableProperties();
        }

        protected override String Validate(IReadOnlyList<String> tokens)
        {
            int count = tokens.Count();
            if (count < 3 || count > 4)
            {
                return Fail($"Syntax Error: Expecting 3 or 4 tokens, had {count}");
            }

            IXRARIX.Core.ShapeCalculator.SimpleProperties obj = SB.Controller.Project.SimpleSectionProperties;

            if (obj == null)
            {
                return Fail("Simple results are not available.");
            }

            // Lets "alpha" be typed in any case in place of the Greek display name. Every other
            // name must match the display name exactly.
            string propName = string.Compare("alpha", tokens[1], true) == 0 ? "α" : tokens[1];
            PropertyInfo prop = mSimpleProperties.FirstOrDefault((p) => p.PropertyDisplayName() == propName);
            if (prop == null)
            {
                return Fail($@"Requested property '{tokens[1]}' is unknown");
            }

            (double? test, string err) = ParseNull(tokens[2]);
            if (err != null)
                return Fail(err);

            var actual = (double?)prop.GetValue(obj);
            if (!test.HasValue)
            {
                // An expected "?" passes only when the actual value is null.
                return actual.HasValue ? Fail(tokens[2] + ": Expected value to be null, but it is not") : null;
            }
            else if (!actual.HasValue)
            {
                return Fail($@"Value for '{tokens[1]}' is not available.");
            }

            // The variable is stored before the comparison, so it is set even when the value check
            // fails.
            if (count == 4)
            {
                Validator.Process.StoreVariable(tokens[3], actual.Value);
            }

            return ValidateValue(test.Value, actual.Value);
        }

        private static (double? value, String errMsg) ParseNull(string v)
        {
            if (double.TryParse(v, out double x))
                return (x, null);

            // Anything other than a number or "?" (for example "abc") becomes a syntax error.
            if (string.Equals(v, "?"))
                return (null, null);

            return (null, "Expecting number at '" + v + "'");
        }
    }
}
