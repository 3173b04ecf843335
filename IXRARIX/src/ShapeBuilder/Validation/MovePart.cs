/*
 * Moves a named shape part by a given offset as a script command, returning null on success or a
 * message that names the step that failed.
 */
using IXRARIX.UI.Validation;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Management;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Validation
{
    public class MovePart : SynchronousActionCommand
    {
        public MovePart()
            : base("MovePart")
        {
        }

        /// <summary>
        /// Expects the command, the part name, then dX and dY; for example "MovePart Web 2.5 0"
        /// shifts part "Web" by 2.5 in x. The first part whose name matches exactly is used.
        /// </summary>
        protected override string Validate(IReadOnlyList<string> tokens)
        {
            int num = tokens.Count();
            if ( num != 4 )
            {
                return string.Format("{0}: {1}, expecting 4 tokens, had {2}", "Syntax Error", Command, num);
            }
            StructuralSectionPart structuralSectionPart = SB.Controller.Project.Model.ShapeParts.FirstOrDefault(p => p.Name == tokens[1]);
            if ( structuralSectionPart == null )
            {
                return "Failed " + Command + " " + tokens[1] + ": shape part not found.";
            }
            if ( !double.TryParse(tokens[2], out var dx) )
            {
                return "Syntax Error " + Command + ": Expecting number for dX at '" + tokens[2] + "'";
            }
            if ( !double.TryParse(tokens[3], out var dy) )
            {
                return "Syntax Error " + Command + ": Expecting number for dY at '" + tokens[3] + "'";
            }
            // Parsing finishes before the controller is called, so a bad number leaves the shape
            // unmoved.
            if ( !SB.Controller.MoveShape(structuralSectionPart, dx, dy) )
            {
                return "Failed " + Command + ": shape '" + tokens[1] + "' failed to move.";
            }
            return null;
        }
    }
}
