/*
 * Implements ValShearFlow and GetShearFlow, which compare or store one quantity of a named shear
 * flow part. Four tokens are needed: the command, the part name, one of Qx, Qy, Fvx or Fvy, and
 * the value or variable for ValidateOrStore. The checks run in order, and each fails with its own
 * message. Token form comes first, then whether results are available, then the part lookup, then
 * extracting the value.
 */
using System.Collections.Generic;
using System.Linq;
using IXRARIX.ShapeBuilder.Data.Pipeline;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Validation;

namespace IXRARIX.ShapeBuilder.Validation
{
    public class ValShearFlow : BaseResultAction
    {
        public ValShearFlow(bool store) : base(store ? "GetShearFlow" : "ValShearFlow")
        {
        }

        protected override string Validate(IReadOnlyList<string> tokens)
        {
            var error = CheckNumberOfTokens(tokens, 4);
            if (!string.IsNullOrEmpty(error))
            {
                return Fail(error);
            }

            var isValidate = CheckTrueFalseInput(tokens[0], "ValShearFlow", "GetShearFlow");
            if (!isValidate.HasValue)
            {
                return Fail("Unrecognized command in Validate Shear Flow Command.");
            }

            error = CheckSingleInputToken(tokens[2], new[] { "Qx", "Qy", "Fvx", "Fvy" });
            if (!string.IsNullOrEmpty(error))
            {
                return Fail(error);
            }

            var shearFlow = SB.Controller.Project.ShearFlow;
            // Null results and an empty result list both fail here, before the part lookup.
            if (shearFlow == null || !shearFlow.Any())
            {
                return Fail("Shear flow results are not available.");
            }

            // Part names match ignoring case under the current culture; if names repeat, the first
            // match is used.
            var part = SB.Controller.Project.ShearFlow.FirstOrDefault(p => string.Equals(p.Name, tokens[1], System.StringComparison.CurrentCultureIgnoreCase));
            if (part == null)
            {
                return Fail("Unable to locate Shear Flow Part in the results.");
            }

            var value = GetValue(part, tokens[2]);
            if (!value.HasValue)
            {
                return Fail("Unable to parse Shear Flow result option (" + tokens[2] + "). Check the input value.");
            }

            return ValidateOrStore(tokens[3], isValidate.Value, value.Value);
        }

        private static double? GetValue(ShearFlowPart part, string v)
        {
            // Any casing of the four names is accepted; any other text returns null, which
            // Validate reports as an unparsable option.
            switch (v.ToLower())
            {
                case "qx":
                    return part.Qx;
                case "qy":
                    return part.Qy;
                case "fvx":
                    return part.Fvx;
                case "fvy":
                    return part.Fvy;
                default:
                    return null;
            }
        }
    }
}
