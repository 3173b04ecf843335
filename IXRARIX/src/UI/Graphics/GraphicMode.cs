/*
 * Graphic modes, from Model through InfluenceDiagram.
 */
namespace IXRARIX.UI.Graphics
{
    public enum GraphicMode { Model, Results, Design, ReportView, MemberGraph, NodeGraph, InfluenceDiagram };
}
