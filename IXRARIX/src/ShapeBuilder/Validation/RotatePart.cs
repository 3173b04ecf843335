/*
 * Rotates a named shape part about its own location as a script command, returning null on success
 * or an error message otherwise.
 */
using IXRARIX.UI.Validation;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Management;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Validation
{
    public class RotatePart : SynchronousActionCommand
    {
        public RotatePart()
            :base("RotatePart")
        {}

        /// <summary>
        /// Expects the command, the part name and an angle in degrees, for example "RotatePart
        /// Flange 90".
        /// </summary>
        protected override string Validate(IReadOnlyList<string> tokens)
        {
            int num = tokens.Count();
            if ( num != 3 )
            {
                return string.Format("{0}: {1}, expecting 3 tokens, had {2}", "Syntax Error", Command, num);
            }
            StructuralSectionPart structuralSectionPart = SB.Controller.Project.Model.ShapeParts.FirstOrDefault(p => p.Name == tokens[1]);
            if ( structuralSectionPart == null )
            {
                return "Failed " + Command + " " + tokens[1] + ": shape part not found.";
            }
            if ( !double.TryParse(tokens[2], out var result) )
            {
                return "Syntax Error " + Command + ": Expecting number for rotation angle at '" + tokens[2] + "'";
            }
            // Converts degrees to radians: 180 / 57.29577951308232 gives about 3.14159.
            double angleInRadians = result / 57.29577951308232;
            if ( !SB.Controller.RotateShape(structuralSectionPart, angleInRadians, structuralSectionPart.Location) )
            {
                return "Failed " + Command + ": shape '" + tokens[1] + "' failed to move.";
            }
            return null;
        }
    }
}
