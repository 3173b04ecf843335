using System.IO;

namespace IXRARIX.UI.Controls
{
	/// <summary>
	/// A file of the recent-file list or the examples; lists show its file name.
	/// </summary>
	public class RecentFileItem
	{
		public RecentFileItem(string filePath)
		{
			FilePath = filePath;
		}

		public string FilePath { get; }

		public string FileName => Path.GetFileNameWithoutExtension(FilePath);

		public override string ToString()
		{
			return FileName;
		}
	}
}
