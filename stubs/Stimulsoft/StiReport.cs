// Stand-in for the Stimulsoft Reports.Wpf report engine: the report, its data dictionary, options
// and settings. The report keeps its pages and registered data, finds components by name, and a
// render walks the pages once (twice for DoublePass), raising the page and component print events
// in order, and keeps the pages as the rendered pages. It does not lay out, draw, print or export:
// printing says so, and export raises NotSupportedException.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Engine;
using Stimulsoft.Report.Export;

namespace Stimulsoft.Report
{
	public class StiReport
	{
		public StiReport()
		{
			Dictionary = new StiDictionary(this);
			Pages.Add(new StiPage(this));
		}

		public List<StiPage> Pages { get; } = new List<StiPage>();

		/// <summary>
		/// The pages of the last render.
		/// </summary>
		public List<StiPage> RenderedPages { get; } = new List<StiPage>();

		public StiDictionary Dictionary { get; }

		public List<StiDataSource> DataSources
		{
			get { return Dictionary.DataSources; }
		}

		/// <summary>
		/// Data registered by RegData, by table name.
		/// </summary>
		public Dictionary<string, DataTable> DataStore { get; } = new Dictionary<string, DataTable>();

		public StiBookmark Bookmark { get; } = new StiBookmark();

		public string[] ReferencedAssemblies { get; set; } = new string[0];

		public StiReportUnitType ReportUnit { get; set; }

		public StiEngineVersion EngineVersion { get; set; }

		public string ReportAlias { get; set; }

		public string ReportName { get; set; }

		public StiReportLanguageType ScriptLanguage { get; set; }

		public string ReportGuid { get; set; }

		public string ReportVersion { get; set; }

		public DateTime ReportChanged { get; set; }

		public DateTime ReportCreated { get; set; }

		public StiNumberOfPass NumberOfPass { get; set; }

		public bool NeedsCompiling { get; set; }

		/// <summary>
		/// There is no report script to compile, so the report itself serves as the compiled
		/// report.
		/// </summary>
		public StiReport CompiledReport { get; private set; }

		/// <summary>
		/// True during the first of the two passes of a DoublePass render.
		/// </summary>
		public bool IsFirstPass { get; private set; }

		public void Compile()
		{
			foreach (StiPage page in Pages)
			{
				page.ClearBeforePrint();
			}
			CompiledReport = this;
		}

		/// <summary>
		/// Every component of every page, at any depth.
		/// </summary>
		public List<StiComponent> GetComponents()
		{
			return Pages.SelectMany(page => page.AllComponents()).ToList();
		}

		/// <summary>
		/// Null when no component has the name.
		/// </summary>
		public StiComponent GetComponentByName(string name)
		{
			return GetComponents().FirstOrDefault(component => component.Name == name);
		}

		public void RegData(DataTable data)
		{
			DataStore[data.TableName] = data;
		}

		public void RenderWithWpf(bool showProgress)
		{
			StiReport report = CompiledReport ?? this;
			report.RenderedPages.Clear();
			int passes = NumberOfPass == StiNumberOfPass.DoublePass ? 2 : 1;
			for (int pass = 0; pass < passes; pass++)
			{
				report.IsFirstPass = passes == 2 && pass == 0;
				foreach (StiPage page in report.Pages)
				{
					page.Print();
				}
			}
			report.IsFirstPass = false;
			report.RenderedPages.AddRange(report.Pages);
		}

		public void Print(bool showPrintDialog)
		{
			if (showPrintDialog)
			{
				MessageBox.Show("Printing a report needs the report engine, which this build does not include.", ReportName);
			}
		}

		public void ExportDocument(StiExportFormat format, string path, StiPdfExportSettings settings)
		{
			throw new NotSupportedException($"{format} export needs the report engine, which this build does not include.");
		}
	}

	public class StiBookmark
	{
		public List<StiBookmark> Bookmarks { get; } = new List<StiBookmark>();
	}

	public enum StiReportUnitType
	{
		HundredthsOfInch
	}

	public enum StiReportLanguageType
	{
		CSharp
	}

	public enum StiNumberOfPass
	{
		SinglePass,
		DoublePass
	}

	public enum StiExportFormat
	{
		Pdf
	}

	/// <summary>
	/// Process-wide viewer and engine options; unread, as the stand-in viewer has none of these tools.
	/// </summary>
	public static class StiOptions
	{
		public static class Viewer
		{
			public static string ViewerTitle { get; set; }

			public static bool ShowHyperlinkToolTip { get; set; }

			public static bool ShowSuperToolTip { get; set; }

			public static bool DisableShortcutInViewer { get; set; }

			public static class Windows
			{
				public static bool ShowBookmarksPanel { get; set; }

				public static bool ShowVertScrollBar { get; set; }

				public static bool ScrollToEditableComponent { get; set; }

				public static bool ShowPageDesignButton { get; set; }

				public static bool ShowPageNewButton { get; set; }

				public static bool ShowPageDeleteButton { get; set; }

				public static bool ShowEditorTool { get; set; }

				public static bool ShowSaveDocumentFileButton { get; set; }

				public static bool ShowSendEMailButton { get; set; }

				public static bool ShowParametersButton { get; set; }

				public static bool ShowThumbsButton { get; set; }

				public static bool ShowThumbsPanel { get; set; }

				public static bool ShowFindTool { get; set; }

				public static class Exports
				{
					public static bool ShowOdt { get; set; }

					public static bool ShowData { get; set; }

					public static bool ShowOds { get; set; }
				}
			}
		}

		public static class Appearance
		{
			public static bool ShowTooltipsHelp { get; set; }
		}

		public static class Engine
		{
			public static bool HideExceptions { get; set; }
		}
	}

	/// <summary>
	/// Settings of the engine's export dialogs, which the stand-in does not have: nothing is kept.
	/// </summary>
	public static class StiSettings
	{
		public static void Load()
		{
		}

		public static void Save()
		{
		}

		public static void Set(string control, string name, object value)
		{
		}
	}
}

namespace Stimulsoft.Report.Dictionary
{
	/// <summary>
	/// The data sources of a report; Synchronize makes one for each table registered by RegData.
	/// </summary>
	public class StiDictionary
	{
		private readonly StiReport mReport;

		internal StiDictionary(StiReport report)
		{
			mReport = report;
		}

		public StiDataSourcesCollection DataSources { get; } = new StiDataSourcesCollection();

		public void Clear()
		{
			DataSources.Clear();
		}

		/// <summary>
		/// The stand-in keeps no state besides the data sources, which Clear removes.
		/// </summary>
		public void ClearAllStates()
		{
		}

		/// <summary>
		/// The report view calls this right after Clear, so there is no data source left to remove.
		/// </summary>
		public void RemoveUnusedDataSourcesV2()
		{
		}

		public void Synchronize()
		{
			foreach (DataTable table in mReport.DataStore.Values)
			{
				DataSources.RemoveAll(source => source.Name == table.TableName);
				DataSources.Add(new StiDataSource(table));
			}
		}
	}

	public class StiDataSourcesCollection : List<StiDataSource>
	{
		/// <summary>
		/// Null when no data source has the name.
		/// </summary>
		public StiDataSource this[string name]
		{
			get { return this.FirstOrDefault(source => source.Name == name); }
		}
	}

	public class StiDataSource
	{
		internal StiDataSource(DataTable table)
		{
			Name = table.TableName;
			foreach (DataColumn column in table.Columns)
			{
				Columns.Add(new StiDataColumn(column.ColumnName));
			}
		}

		public string Name { get; }

		public List<StiDataColumn> Columns { get; } = new List<StiDataColumn>();
	}

	public class StiDataColumn
	{
		internal StiDataColumn(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}

namespace Stimulsoft.Report.Engine
{
	public enum StiEngineVersion
	{
		EngineV2
	}
}

namespace Stimulsoft.Report.Export
{
	public class StiPdfExportSettings
	{
		public float ImageResolution { get; set; }
	}
}

namespace Stimulsoft.Report.CodeDom
{
	public static class StiCodeDomSerializator
	{
		/// <summary>
		/// A name usable as an identifier in report expressions: every character other than a
		/// letter, digit or underscore becomes an underscore, and a leading digit gets one in front.
		/// </summary>
		public static string ReplaceSymbols(string name)
		{
			StringBuilder result = new StringBuilder(name.Length + 1);
			foreach (char c in name)
			{
				result.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
			}
			if (result.Length == 0 || char.IsDigit(result[0]))
			{
				result.Insert(0, '_');
			}
			return result.ToString();
		}
	}
}
