/*
 * Shared helpers for synchronous result commands that parse script tokens. They read a
 * case-insensitive true/false word, parse a two-value point and either compare a computed value
 * with an expected number or store it under a variable name.
 */
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.UI.Validation;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Validation
{
    public abstract class BaseResultAction : SynchronousActionCommand
    {
        protected BaseResultAction(string command)
            : base(command)
        {
        }

        /// <summary>
        /// Compares case-insensitively. Returns true for trueString, false for falseString and null
        /// for anything else, including a null checkString. Example: ("YES", "yes", "no") gives
        /// true.
        /// </summary>
        protected bool? CheckTrueFalseInput(string checkString, string trueString, string falseString)
        {
            string text = checkString?.ToLower();
            string value = trueString.ToLower();
            if ( text != value )
            {
                value = falseString.ToLower();
                if ( text != value )
                {
                    return null;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Strips parentheses and spaces, then splits on commas: "(1.5, -2)" becomes (1.5, -2).
        /// Callers must check failMessage, because a point is returned even on failure.
        /// </summary>
        protected IPoint3D GetPoint(string point, out string failMessage)
        {
            failMessage = null;
            string[] array = point.Replace("(", "").Replace(")", "").Replace(" ", "")
                .Split(',');
            if ( array.Count() != 2 )
            {
                failMessage = Fail("Unable to convert " + point + " to a point. Format should be (0.0, 0.0), where first value is 'x' and second is 'y' location.");
                return new Point3D();
            }
            double? x = DoubleUtility.TryParse(array[0]);
            double? y = DoubleUtility.TryParse(array[1]);
            if ( !x.HasValue || !y.HasValue )
            {
                failMessage = Fail("Unable to convert " + point + " to a point. Format should be (0.0, 0.0), where first value is 'x' and second is 'y' location.");
            }
            // If only one value parsed, the other falls back to 0.0 while failMessage is still
            // set.
            return new Point3D(x ?? 0.0, y ?? 0.0);
        }

        /// <summary>
        /// With validate set, expectedToken must be a number to compare with actual; otherwise it
        /// is a variable name that receives actual, and null is returned.
        /// </summary>
        protected string ValidateOrStore(string expectedToken, bool validate, double actual)
        {
            if ( validate )
            {
                double? num = DoubleUtility.TryParse(expectedToken);
                if ( !num.HasValue )
                {
                    return Fail("Unable to parse the expected value (" + expectedToken + ").");
                }
                return ValidateValue(num.Value, actual);
            }
            if ( IXRARIX.UI.Validation.Validator.Process.IsVariableNameInvalid(expectedToken) )
            {
                return Fail("Invalid variable name (" + expectedToken + ")");
            }
            IXRARIX.UI.Validation.Validator.Process.StoreVariable(expectedToken, actual);
            return null;
        }
    }
}
