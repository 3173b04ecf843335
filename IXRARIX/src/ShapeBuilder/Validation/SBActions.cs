/*
 * Opens a project or CAD file for validation scripts and registers each ShapeBuilder script
 * command with the validation process.
 */
using static IXRARIX.UI.Validation.Validator;
using IXRARIX.ShapeBuilder.Management;

namespace IXRARIX.ShapeBuilder.Validation
{
    public class SBActions
    {
        /// <summary>
        /// CAD files go to the DXF importer and its message is returned; any other file opens as a
        /// project. Null means success.
        /// </summary>
        public static string Open(string filePath)
        {
            if ( ValImportDXF.IsCAD(filePath) )
            {
                return ValImportDXF.Open(filePath);
            }
            if ( !SB.Controller.OpenProject(filePath, false, true, true) )
            {
                return "Failed to open project.";
            }
            return null;
        }

        /// <summary>
        /// ValShearFlow, ValStress and ValNormalStress are each registered twice, once with store
        /// set and once without.
        /// </summary>
        public static void AddCommands()
        {
            Process.AddAction(new SimpleAnalysis());
            Process.AddAction(new AdvancedAnalysis());
            Process.AddAction(new NormalStressAnalysis());
            Process.AddAction(new ShearFlowAnalysis());
            Process.AddAction(new ValSimpleProperty());
            Process.AddAction(new ValShearFlow(store: true));
            Process.AddAction(new ValShearFlow(store: false));
            Process.AddAction(new ValAdvancedProperty());
            Process.AddAction(new ValImportDXF());
            Process.AddAction(new ValLoad());
            Process.AddAction(new ValLoadCoordinates());
            Process.AddAction(new ValStress(store: true));
            Process.AddAction(new ValStress(store: false));
            Process.AddAction(new ValNormalStress(store: true));
            Process.AddAction(new ValNormalStress(store: false));
            Process.AddAction(new MovePart());
            Process.AddAction(new RotatePart());
        }
    }
}
