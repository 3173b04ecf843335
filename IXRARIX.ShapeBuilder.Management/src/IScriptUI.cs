/*
 * Declares the operations a script can request from the user interface: DXF import, material and
 * section picking, zooming, dimensions, reports and result export.
 */
namespace IXRARIX.ShapeBuilder.Management
{
	public interface IScriptUI
	{
		string ImportDXF( string path, IXRARIX.Data.CadImportOptions options, string layer );
		string PickMaterial();

		void ZoomExtents();

		void GenerateDimensions();

		void AddBasicReport();

		string ExportReport( string path );

		string PickDatabaseSection();

		string QuickResults();
		void ExportResults( string path );
	}
}
