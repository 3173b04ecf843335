/*
 * Implements ValStress and GetStress, which compare or store a value from one of the advanced mesh
 * result sets. The token after the command picks the result set through a static table keyed by
 * lowercase names. The next token is max, min or a point, and the last goes to ValidateOrStore;
 * the first token decides whether that compares or stores. Any error from the advanced analysis is
 * reported before a result is read.
 */
using System.Collections.Generic;
using IXRARIX.Core.Engineering.MeshResults;
using IXRARIX.Core.Interfaces;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Validation;

namespace IXRARIX.ShapeBuilder.Validation
{
    public class ValStress : BaseResultAction
    {
        public ValStress(bool store) : base(store ? "GetStress" : "ValStress")
        {
        }

        /// <summary>
        /// Maps lowercase script names to result sets; filled once by the static constructor and
        /// only read afterwards.
        /// </summary>
        private static readonly Dictionary<string, AdvResult> mQuadResult;

        protected override string Validate(IReadOnlyList<string> tokens)
        {
            var error = CheckNumberOfTokens(tokens, 4);
            if (!string.IsNullOrEmpty(error))
            {
                return Fail(error);
            }

            var isValidate = CheckTrueFalseInput(tokens[0], "ValStress", "GetStress");
            if (!isValidate.HasValue)
            {
                return Fail("Unrecognized command in Validate Stress Command.");
            }

            error = SB.Controller.Project?.AdvancedInfo?.Error?.Heading;
            if (error != null)
            {
                return Fail(error);
            }

            // Lowercasing first means "TauXZ" and "tauxz" both select StVenantTauXZ.
            var resultType = ParseResultType(tokens[1].ToLower());
            if (!resultType.HasValue)
            {
                return Fail("Syntax Error: Requested result '" + tokens[1] + "' is unknown");
            }

            // Example: "GetStress restau max s" reads the largest resultant shear stress and
            // stores it under s.
            var wantMax = CheckTrueFalseInput(tokens[2], "max", "min");
            double? stressValue;
            if (!wantMax.HasValue)
            {
                var point = GetPoint(tokens[2], out error);
                if (!string.IsNullOrEmpty(error))
                {
                    return Fail(error);
                }

                stressValue = GetStressValue(resultType.Value, point);
                if (!stressValue.HasValue)
                {
                    error = "No mesh results exist close to the input point of " + point.PrintXY() + ".";
                }
            }
            else
            {
                stressValue = GetStressValue(resultType.Value, wantMax.Value);
                // The extreme itself can be null, so max and min requests get their own failure
                // message.
                if (!stressValue.HasValue)
                {
                    error = "Unable to locate a meshed result that meets the input criteria (" +
                            tokens[1] + ", " + tokens[2] + ").";
                }
            }

            if (string.IsNullOrEmpty(error))
            {
                return ValidateOrStore(tokens[3], isValidate.Value, stressValue.Value);
            }

            return Fail(error);
        }

        private static double? GetStressValue(AdvResult r, bool wantMax)
        {
            var project = SB.Controller.Project;
            // Indexing expects the chosen result set to be present in MeshResults.
            var result = project.MeshResults[r];
            return wantMax ? result.Max : result.Min;
        }

        private static double? GetStressValue(AdvResult r, IPoint3D point)
        {
            return SB.Controller.Project.MeshResults[r].ValueAtPoint(point);
        }

        private static AdvResult? ParseResultType(string sKey)
        {
            // Unknown names give null, which Validate reports as an unknown result.
            return mQuadResult.ContainsKey(sKey) ? mQuadResult[sKey] : null;
        }

        static ValStress()
        {
            // Keys must stay lowercase, since lookups use the lowercased token.
            mQuadResult = new Dictionary<string, AdvResult>
            {
                { "tauxz", AdvResult.StVenantTauXZ },
                { "tauyz", AdvResult.StVenantTauYZ },
                { "warp", AdvResult.WarpingFunction },
                { "fvxz", AdvResult.FlexuralShearStressXZ },
                { "fvyz", AdvResult.FlexuralShearStressYZ },
                { "restauxz", AdvResult.TotalCombinedShearStressXZ },
                { "restauyz", AdvResult.TotalCombinedShearStressYZ },
                { "restau", AdvResult.ResultantShearStress }
            };
        }
    }
}
