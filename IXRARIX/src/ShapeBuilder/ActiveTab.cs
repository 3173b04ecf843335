/*
 * Three tabs: the sketch, result and report views.
 */
namespace IXRARIX.ShapeBuilder
{
    public enum ActiveTab { SketchView, ResultView, ReportView };
}
