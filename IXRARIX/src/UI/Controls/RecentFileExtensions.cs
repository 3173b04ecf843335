using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace IXRARIX.UI.Controls
{
	public static class RecentFileExtensions
	{
		/// <summary>
		/// The files with the extension in the "Examples" folder beside the program, by name.
		/// </summary>
		public static ObservableCollection<RecentFileItem> SetupExampleFiles(string extension)
		{
			var folder = Path.Combine(AppContext.BaseDirectory, "Examples");
			var items = new ObservableCollection<RecentFileItem>();
			if (Directory.Exists(folder))
			{
				foreach (var file in Directory.GetFiles(folder, "*" + extension).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
					items.Add(new RecentFileItem(file));
			}
			return items;
		}
	}
}
