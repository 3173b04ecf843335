/*
 * A CAD file processor over a loaded DxfModel. It lists the model's layers and gives its bounds.
 * It also extracts objects from the chosen layers using import options.
 */
using System.Collections.Generic;
using IXRARIX.Core.Interfaces;
using IXRARIX.Data;
using WW.Cad.Model;

namespace IXRARIX.UI.Utilities
{
    public interface ICadProcessor
    {
        DxfModel Model { get; }
        IReadOnlyList<CadLayer> Layers { get; }
        IBox3D ModelBounds();
        CadFileObjects ProcessCadFile(IEnumerable<string> layers, CadImportOptions options);
    }
}
