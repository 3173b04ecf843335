/*
 * Lays out report tables on fixed-height pages so that tables shorter than a page do not straddle
 * a page boundary. Short tables are placed in rounds: each round starts on a fresh page, stacks
 * the groups in key order via ReportMapper, and carries the first crossing table, plus every table
 * at or below it, into the next round. Taller tables are then stacked below the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Report.ReportMapping;

namespace IXRARIX.ShapeBuilder
{
  public class TableArranger
  {
    private readonly IReadOnlyList<TableLocation> mTables;
    private readonly double mPageHeight;
    private readonly double mPageWidth;

    public static IReadOnlyList<TableLocation> Arrange(IReadOnlyList<TableLocation> tables, double pageH, double pageW)
    {
      TableArranger a = new TableArranger(tables, pageH, pageW);
      return a.AdjustTables();
    }

    private TableArranger(IReadOnlyList<TableLocation> tables, double pageH, double pageW)
    {
      mTables = tables;
      mPageHeight = pageH;
      mPageWidth = pageW;
    }

    private IReadOnlyList<TableLocation> AdjustTables()
    {
      List<TableLocation> adjusted = new List<TableLocation>();
      List<TableLocation> toAdjust = mTables.Where(t => t.Height < mPageHeight).ToList();
      List<TableLocation> cross = toAdjust;

      while (cross.Any())
      {
        // Start of the page after the one holding the lowest top placed so far, or 0 in the first
        // round.
        double newTop = NextPage(adjusted);
        IReadOnlyList<TableLocation> arranged = Arrange(cross, newTop);

        TableLocation first = FirstCross(arranged);
        // When no table crosses, this list becomes empty and the loop ends.
        cross = After(arranged, first).ToList();

        adjusted.AddRange(arranged.Except(cross));
      }

      double top = Bottom(adjusted);

      foreach (TableLocation table in mTables.Except(toAdjust))
      {
        TableLocation moved = table.WithMove(top, table.Left);
        top += HeightWithBreaks(moved);
        adjusted.Add(moved);
      }

      return adjusted;
    }

    private double HeightWithBreaks(TableLocation table)
    {
      int headerCount = 0;

      while (true)
      {
        // The loop repeats until the header count settles. Example: page 100, top 0, height 250,
        // header 10 gives 2 crossings; 270 still gives 2, so 270 is returned.
        double height = table.Height + headerCount * table.HeaderHeight;
        int cross = Crosses(table.Top, table.Top + height);

        if (cross == headerCount)
          return height;

        headerCount = cross;
      }
    }

    private IReadOnlyList<TableLocation> Arrange(IReadOnlyList<TableLocation> tables, double start)
    {
      return tables
        .GroupBy(t => t.Table.GroupingID)
        .OrderBy(x => x.Key)
        .SelectMany(group =>
        {
          IReadOnlyList<TableLocation> arranged = ArrangeGroup(group.ToArray(), start);
          // Each group starts at the previous group's bottom. ToList runs the groups one by one in
          // key order, so this captured update applies in sequence.
          start = Bottom(arranged);
          return arranged;
        })
        .ToList();
    }

    private IReadOnlyList<TableLocation> ArrangeGroup(IReadOnlyList<TableLocation> tables, double start)
    {
      IEnumerable<Tuple<double, double>> positions = ReportMapper.Map(
        tables.Select(i => Tuple.Create(i.Table, i.Width, i.Height)).ToList(), mPageWidth);

      return positions
        .Zip(tables, (position, table) => table.WithMove(start + position.Item2, position.Item1))
        .ToList();
    }

    private int Page(double tableTop)
    {
      // Pages are numbered from 1. A top exactly on a boundary, such as 100 with page height 100,
      // is on page 2.
      return Enumerable.Range(1, int.MaxValue).First(i => tableTop < i * mPageHeight);
    }

    private double NextPage(IEnumerable<TableLocation> done)
    {
      return done.Any() ? Page(Top(done)) * mPageHeight : 0;
    }

    private int Crosses(TableLocation loc)
    {
      return Crosses(loc.Top, loc.Bottom);
    }

    private int Crosses(double top, double bottom)
    {
      // This counts the page ends passed below the top's page. For example, top 90, bottom 130,
      // page 100 gives ceil(0.3) = 1, and a table that ends inside its page gives 0.
      return (int)Math.Ceiling((bottom - Page(top) * mPageHeight) / mPageHeight);
    }

    private TableLocation FirstCross(IEnumerable<TableLocation> tables)
    {
      return tables.Where(t => Crosses(t) > 0).OrderBy(t => t.Top).FirstOrDefault();
    }

    private static IEnumerable<TableLocation> After(IEnumerable<TableLocation> tables, TableLocation loc)
    {
      return loc != null ? tables.Where(t => t.Top >= loc.Top) : Enumerable.Empty<TableLocation>();
    }

    private static double Bottom(IEnumerable<TableLocation> tables)
    {
      return tables.MaxOrZero(table => table.Bottom);
    }

    private static double Top(IEnumerable<TableLocation> tables)
    {
      return tables.MaxOrZero(table => table.Top);
    }
  }
}
