/*
 * Implements ValNormalStress and GetNormalStress, which compare or store a normal stress from the
 * project's results. The constructor's flag picks the command name, and ValidateNormalStress reads
 * the first token back to decide between checking and storing. It fails early if the normal stress
 * analysis reported an error. It then takes the maximum, the minimum, or the value at a point
 * parsed from the second token, and passes that with the third token to ValidateOrStore.
 */
using System.Collections.Generic;
using IXRARIX.Core.Engineering.MeshResults;
using IXRARIX.Core.Interfaces;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Validation;

namespace IXRARIX.ShapeBuilder.Validation
{
    public class ValNormalStress : BaseResultAction
    {
        public ValNormalStress(bool store) : base(store ? "GetNormalStress" : "ValNormalStress")
        {
        }

        protected override string Validate(IReadOnlyList<string> tokens)
        {
            string text = CheckNumberOfTokens(tokens, 3);
            // text is empty on this path and is passed by reference so the helper can put later
            // errors in it.
            return !string.IsNullOrEmpty(text) ? Fail(text) : ValidateNormalStress(tokens, ref text);
        }

        private string ValidateNormalStress(IReadOnlyList<string> tokens, ref string error)
        {
            var isValidate = CheckTrueFalseInput(tokens[0], "ValNormalStress", "GetNormalStress");
            if (!isValidate.HasValue)
            {
                return Fail("Unrecogonized command in Validate Normal Stress Command.");
            }

            // A null anywhere in this chain leaves error null, and the check passes.
            error = SB.Controller.Project?.NormalStressInfo?.Error?.Heading;
            if (error != null)
            {
                return Fail(error);
            }

            // Example: "ValNormalStress max 120" checks the maximum against 120; a token that is
            // neither max nor min is parsed as a point by GetPoint.
            var wantMax = CheckTrueFalseInput(tokens[1], "max", "min");
            double? stressValue;
            if (!wantMax.HasValue)
            {
                var point = GetPoint(tokens[1], out error);
                if (!string.IsNullOrEmpty(error))
                {
                    return Fail(error);
                }

                stressValue = GetStressValue(point);
                if (!stressValue.HasValue)
                {
                    // A point away from the meshed results gives a null value; setting error keeps
                    // the .Value below from running.
                    error = "No mesh results exist close to the input point of " + point.PrintXY() + ".";
                }
            }
            else
            {
                stressValue = GetStressValue(wantMax.Value);
            }

            if (string.IsNullOrEmpty(error))
            {
                return ValidateOrStore(tokens[2], isValidate.Value, stressValue.Value);
            }

            return Fail(error);
        }

        private static double? GetStressValue(IPoint3D point)
        {
            return SB.Controller.Project.NormalStresses.ValueAtPoint(point);
        }

        private static double GetStressValue(bool wantMax)
        {
            return !wantMax ? SB.Controller.Project.NormalStresses.Min : SB.Controller.Project.NormalStresses.Max;
        }
    }
}
