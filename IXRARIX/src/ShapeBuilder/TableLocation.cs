/*
 * Holds a report table's size, header height and page position as an immutable value, with Bottom
 * fixed at construction as Top plus Height.
 */
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder
{
  public class TableLocation
  {
    private readonly double top;
    private readonly double left;
    private readonly IReportTable table;
    private readonly double height;
    private readonly double width;
    private readonly double headerHeight;
    private readonly double bottom;


    public double Top => top;

    public double Left => left;

    public IReportTable Table => table;

    public double Height => height;

    public double Width => width;

    public double HeaderHeight => headerHeight;

    public double Bottom => bottom;

    public TableLocation(IReportTable table, double height, double width, double headerHeight,
      double top = 0, double left = 0)
    {
      this.table = table;
      this.height = height;
      this.width = width;
      this.headerHeight = headerHeight;
      this.top = top;
      this.left = left;
      bottom = Top + Height;
    }

    /// <summary>
    /// Builds a new instance at the given position and leaves this one unchanged, so the arranger's
    /// input objects keep their original positions.
    /// </summary>
    public TableLocation WithMove(double top, double left)
    {
      return new TableLocation(Table, Height, Width, HeaderHeight, top, left);
    }
  }
}
