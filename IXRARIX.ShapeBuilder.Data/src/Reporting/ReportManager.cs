/*
 * Owns the project's active text report and a list of stored project reports. It forwards table
 * edits to the active report and marks its tables dirty so they regenerate. Most edit methods end
 * in FinishChange, and the width and selection methods do so only when something changed. Write
 * saves the stored reports and then the active report, with a version number at both ends. Read
 * replaces the stored list and reads into the existing active report.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using IXRARIX.Core;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Data.Materials;
using IXRARIX.Data;
using IXRARIX.Core.Units;
using IXRARIX.Data.Report;
using System.Windows;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
	public class ReportManager
	{
		private IReadOnlyProject mProject;
		private TextReport mActiveTextReport;
		private List<TextReport> mProjectReports;

		/// <summary>
		/// Written at both the start and the end of the stream, and Read checks both copies.
		/// </summary>
		private const int CURRENT_VERSION = 20170622;

		public ReportManager(IReadOnlyProject project)
		{
			Debugging.AssertObject(project, "project must be defined");
			mProject = project;
			mActiveTextReport = new TextReport(project, ReportStatus.ProjectReport);
			mProjectReports = new List<TextReport>();
		}

		public void OnChange()
		{
			mActiveTextReport.SetTablesDirty();
		}

		public ChangeType CreateEmptyReport(ChangeType change)
		{
			// Replaces the active report with an empty project report; the change value is passed
			// back unchanged.
			mActiveTextReport = new TextReport(mProject, ReportStatus.ProjectReport);
			return change;
		}

		public void CreateReport(ITextReport style)
		{
			Debugging.AssertObject(style, "style or report must exist");
			var valReport = style as BasicReport;
			// A style that is a BasicReport becomes the active report itself; any other style is
			// dropped in favour of a new report on the project.
			mActiveTextReport = valReport ?? new TextReport(mProject);
		}

		public IProgramTextReport ActiveTextReport => mActiveTextReport;

		public void ActiveReportRearrangeTables(IReadOnlyList<IReportTable> includedTables)
		{
			Debugging.AssertObject(includedTables, "includedTables must be defined");
			Debugging.AssertObject(mActiveTextReport, "must have an active report");
			mActiveTextReport.RearrangeTables(includedTables);
			FinishChange();
		}

		public void ActiveReportAddTable(IReportTable table)
		{
			Debugging.AssertObject(table, "table must be defined");
			Debugging.AssertObject(mActiveTextReport, "must have an active report");
			mActiveTextReport.AddTable(table);
		}

		public void ActiveReportRemoveTable(IReportTable table)
		{
			Debugging.AssertObject(table, "table must be defined");
			Debugging.AssertObject(mActiveTextReport, "must have an active report");
			mActiveTextReport.RemoveTable(table);
			FinishChange();
		}

		public void ActiveReportSelectTable(string tableName)
		{
			mActiveTextReport.SetSelectedTable(tableName);
			if (mActiveTextReport.SelectedTable != null)
			{
				FinishChange();
			}
		}

		public void ActiveReportRenameSelectedTable(string tableName, Change change)
		{
			change.ErrorMsg = mActiveTextReport.RenameActiveTable(tableName);
			FinishChange();
		}

		public void ActiveReportWidthType(TableWidthType value)
		{
			// Returns early when the width is unchanged, so no regeneration is triggered.
			if (value == ActiveTable.WidthType) return;
			ActiveTable.WidthType = value;
			FinishChange();
		}

		public void ActiveReportGroupID(int value)
		{
			ActiveTable.GroupingID = value;
			FinishChange();
		}

		public void ActiveReportShowDescriptions(bool showDescriptions)
		{
			foreach (ReportTable tble in mActiveTextReport.IncludedTables.Where(x=>x.Group!=TableGroup.Graphic))
			{ // visual tables are left untouched
				// Hiding descriptions keeps only default columns at a third of the width; showing
				// them restores every available column at full width.
				tble.IncludedColumns = showDescriptions ? tble.AvailableColumns : (tble.AvailableColumns.Where(x => x.IsDefaultColumn).ToList());
				tble.WidthType = showDescriptions ? TableWidthType.Full : TableWidthType.Third;
			}
			FinishChange();
		}

		private void FinishChange()
		{
			mActiveTextReport.SetTablesDirty();
		}

		private ReportTable ActiveTable => mActiveTextReport.SelectedTable as ReportTable;

		public void ClearProjectReports()
		{
			mProjectReports.Clear();
		}

		public void Write(BinaryWriter stream)
		{
			// File format:
			//   Int, = 20170622
			//   Int / count of reports  mProjectReports.Count
			//   For each project report:  mProjectReports[X].Write

			//   then mActiveTextReport.Write

			stream.Write(CURRENT_VERSION);
			stream.Write(mProjectReports.Count);
			foreach (var rep in mProjectReports)
			{
				rep.Write(stream);
			}
			mActiveTextReport.Write(stream);
			// Matches the trailing version check in Read.
			stream.Write(CURRENT_VERSION);
		}

		public void Read(BinaryReader stream)
		{
			var version = IXRARIX.Core.Interfaces.ReadFile.CheckVersion(stream, "ReportManager", CURRENT_VERSION);
			mProjectReports.Clear();
			var count = stream.ReadInt32();
			for (var xx = 1; xx <= count; xx++)
			{
				// Each stored report is created with IXRARIXStyle status before its data is read.
				var added = new TextReport(mProject, ReportStatus.IXRARIXStyle);
				added.Read(stream);
				mProjectReports.Add(added);
			}
			// Files older than 20151202 hold no active report, so the current active report is
			// kept unchanged.
			if (version >= 20151202)
			{
				mActiveTextReport.Read(stream);
			}
			IXRARIX.Core.Interfaces.ReadFile.DoubleCheckVersion(stream, version);
		}
	}
}
