/*
 * Imports a CAD file into a fresh project as a validation step. Open must be called first: it
 * silently force-closes the current project, creates a new one and only then keeps the path in a
 * static field shared by all instances. The ValImportDXF command parses a multiplier, an arc
 * division count and a hole flag. It passes them, together with the default steel material and any
 * further tokens, to SBCadUtility.ImportDxf and returns that call's result string.
 */
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Data;
using IXRARIX.Data.Management;
using IXRARIX.Data.Materials;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Validation;

namespace IXRARIX.ShapeBuilder.Validation
{
    public class ValImportDXF : SynchronousActionCommand
    {
        private static string mCurrentFile;

        public ValImportDXF() : base("ValImportDXF")
        {
        }

        public static bool IsCAD(string path)
        {
            // The comparison is case-sensitive, so names ending in ".DXF" or ".DWG" do not count
            // as CAD.
            return path.EndsWith(".dxf") || path.EndsWith(".dwg");
        }

        public static string Open(string filePath)
        {
            SB.Controller.CloseProject(ProjectFile.CloseOption.SilentForceClose);
            if (!SB.Controller.NewProject())
            {
                return "Failed to create project for DXF import.";
            }

            mCurrentFile = filePath;
            return null;
        }

        protected override string Validate(IReadOnlyList<string> tokens)
        {
            int num = tokens.Count();
            if (num < 4)
            {
                return Fail($"Syntax Error: Expecting 4 or more tokens, had {num}");
            }

            if (!double.TryParse(tokens[1], out var cadMultiplier))
            {
                return "Syntax Error " + Command + ": Expecting a number at '" + tokens[1] + "'";
            }

            if (!int.TryParse(tokens[2], out var arcDivisions))
            {
                return "Syntax Error " + Command + ": Expecting an intiger at '" + tokens[2] + "'";
            }

            if (!bool.TryParse(tokens[3], out var importAsAHole))
            {
                return "Syntax Error " + Command + ": Expecting a boolean at '" + tokens[3] + "'";
            }

            // With exactly four tokens, null is passed instead of a list. Otherwise the command
            // and its three options are dropped, e.g. "ValImportDXF 1 16 false A B" passes [A, B].
            var list = tokens.ToList();
            if (num < 5)
            {
                list = null;
            }
            else
            {
                list.RemoveRange(0, 4);
            }

            return SBCadUtility.ImportDxf(mCurrentFile, new CadImportOptions(cadMultiplier, arcDivisions, importAsAHole, Steel.Default), list);
        }
    }
}
