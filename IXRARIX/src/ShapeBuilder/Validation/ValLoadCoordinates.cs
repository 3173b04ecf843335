/*
 * Implements the ValLoadCoordinates command, which checks where the applied load acts and at what
 * angle. Four tokens are needed: a coordinate system name, one of locx, locy or angle, and a value
 * or variable for ValidateOrStore. The named system must equal the load's own coordinate system.
 * Only then is the quantity derived from the project, using the origin, the centroid, the shear
 * center or the load's own location and angle, depending on that system.
 */
using System.Collections.Generic;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.ShapeBuilder.Data.Loads;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Validation;

namespace IXRARIX.ShapeBuilder.Validation
{
    public class ValLoadCoordinates : BaseResultAction
    {
        public ValLoadCoordinates() : base("ValLoadCoordinates")
        {
        }

        protected override string Validate(IReadOnlyList<string> tokens)
        {
            // A non-empty message means the token count is wrong, and it is reported through Fail.
            string text = CheckNumberOfTokens(tokens, 4);
            string result;
            if (!string.IsNullOrEmpty(text))
            {
                result = Fail(text);
            }
            else
            {
                Load load = SB.Controller.Project.Load;
                if (load == null)
                {
                    result = Fail("Applied Load is null. Did the Advanced Analysis Fail?");
                }
                else
                {
                    ShapeLoadCoordinates? shapeLoadCoordinates = ParseCoordinateSystem(tokens[1]);
                    if (!shapeLoadCoordinates.HasValue)
                    {
                        result = Fail("Unable to parse coordinate system token " + tokens[1] + ". Be sure to format token in CamelCase without spaces");
                    }
                    else
                    {
                        ShapeLoadCoordinates coordinateSystem = shapeLoadCoordinates.Value;
                        // A different system fails instead of being converted; values are only
                        // read for the system the load already uses.
                        if (coordinateSystem == load.CoordinateSystem)
                        {
                            CoordResultLocation? coordResultLocation = ParseCoordResultLocation(tokens[2]);
                            if (!coordResultLocation.HasValue)
                            {
                                result = Fail("Syntax Error: Unable to parse the requested coordinate system value of " + tokens[2]);
                                return result;
                            }
                            double actualValue = GetActualValue(coordResultLocation.Value, coordinateSystem);
                            // Passing true makes the fourth token a value to compare against,
                            // since this command has no storing form.
                            result = ValidateOrStore(tokens[3], true, actualValue);
                            return result;
                        }

                        result = Fail("The coordinate systems of the applied load (" + load.CoordinateSystem.GetNiceName() + ") does not match the expected value of " + coordinateSystem.GetNiceName() + ".");
                    }
                }
            }

            return result;
        }

        private static ShapeLoadCoordinates? ParseCoordinateSystem(string vToken)
        {
            // The token goes through SplitCamelCase before the lookup, matching the error text's
            // request for CamelCase without spaces; a key missing from LoadLocationOptions yields
            // null.
            string key = vToken.SplitCamelCase();
            ShapeLoadCoordinates? result;
            if (!Load.LoadLocationOptions.ContainsKey(key))
            {
                result = null;
            }
            else
            {
                // The stored option is cast to the enum, so the dictionary's values must be
                // ShapeLoadCoordinates members.
                result = (ShapeLoadCoordinates)Load.LoadLocationOptions[key];
            }

            return result;
        }

        private static CoordResultLocation? ParseCoordResultLocation(string vToken)
        {
            CoordResultLocation? result;
            // Matching ignores case: "LocX", "locx" and "LOCX" all select X.
            if (vToken.ToLower() == "locx")
            {
                result = CoordResultLocation.X;
            }
            else if (vToken.ToLower() == "locy")
            {
                result = CoordResultLocation.Y;
            }
            else if (vToken.ToLower() == "angle")
            {
                result = CoordResultLocation.Angle;
            }
            else
            {
                result = null;
            }

            return result;
        }

        private static double GetActualValue(CoordResultLocation location, ShapeLoadCoordinates coord)
        {
            // X and Y come from the point for the system, while Angle is taken separately.
            switch (location)
            {
                case CoordResultLocation.X:
                    return GetLoadLocation(coord).X;
                case CoordResultLocation.Y:
                    return GetLoadLocation(coord).Y;
                case CoordResultLocation.Angle:
                    return GetLoadAngle(coord);
                default:
                    throw new IXRARIXException("Added a new ValCoordSystem.CoordResultLocation enum value.");
            }
        }

        private static IPoint3D GetLoadLocation(ShapeLoadCoordinates coord)
        {
            switch (coord)
            {
                case ShapeLoadCoordinates.GlobalAxes:
                    // Global axes sit at the origin, so the location is (0, 0).
                    return new Point3D(0.0, 0.0);
                case ShapeLoadCoordinates.CentroidalAxes:
                // Centroidal and principal axes share the centroid from the simple section
                // properties.
                case ShapeLoadCoordinates.PrincipalAxes:
                    {
                        var simpleProperties = SB.Controller.Project.SimpleSectionProperties;
                        return new Point3D(simpleProperties.CentroidX, simpleProperties.CentroidY);
                    }
                case ShapeLoadCoordinates.ShearCenter:
                    {
                        var advancedProperties = SB.Controller.Project.AdvSectionProperties;
                        // The shear center comes from the advanced section properties.
                        return new Point3D(advancedProperties.ShearCenterX, advancedProperties.ShearCenterY);
                    }
                case ShapeLoadCoordinates.Other:
                    {
                        var load = SB.Controller.Project.Load;
                        // Other uses the coordinates stored on the load itself.
                        return new Point3D(load.OtherLocationX, load.OtherLocationY);
                    }
                default:
                    throw new IXRARIXException("Added a new ShapeLoadCoordinates enum value.");
            }
        }

        private static double GetLoadAngle(ShapeLoadCoordinates coord)
        {
            switch (coord)
            {
                // Only principal axes and Other carry a rotation; the other three systems report
                // an angle of 0.
                case ShapeLoadCoordinates.GlobalAxes:
                case ShapeLoadCoordinates.CentroidalAxes:
                case ShapeLoadCoordinates.ShearCenter:
                    return 0.0;
                case ShapeLoadCoordinates.PrincipalAxes:
                    return SB.Controller.Project.SimpleSectionProperties.PrincipalAngle;
                case ShapeLoadCoordinates.Other:
                    return SB.Controller.Project.Load.OtherAngle;
                default:
                    throw new IXRARIXException("Added a new ShapeLoadCoordinates enum value.");
            }
        }

        /// <summary>
        /// Selects the single value that GetActualValue returns: one coordinate of the system's
        /// origin point, or its angle.
        /// </summary>
        private enum CoordResultLocation
        {
            X,
            Y,
            Angle
        }
    }
}
