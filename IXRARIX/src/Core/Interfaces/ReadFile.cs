using System.Collections.Generic;
using System.IO;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Interfaces
{
	/// <summary>
	/// Checks of the versioned binary records. A record is bracketed by its version stamp, a yyyymmdd date
	/// written as Int32 before and after the fields; a failed check throws IXRARIXException with a message for
	/// the user, so the file is not read on with the stream out of step.
	/// </summary>
	public static class ReadFile
	{
		/// <summary>
		/// Below this a number read where a stamp should be is not a stamp: the stream is not at the record.
		/// </summary>
		private const int EarliestVersion = 19900101;

		/// <summary>
		/// Reads the leading stamp of a tag record and returns it, so the caller can read older layouts.
		/// </summary>
		public static int CheckVersion(this BinaryReader reader, string tag, int currentVersion)
		{
			int version = reader.ReadInt32();
			if (version < EarliestVersion)
				throw new IXRARIXException($"The file is damaged or not a project file: no {tag} record where one was expected.");
			if (version > currentVersion)
				throw new IXRARIXException($"The file was saved by a newer version of the program ({tag} version {version}; this program reads up to {currentVersion}). Please update the program to open it.");
			return version;
		}

		/// <summary>
		/// Reads the trailing stamp of a record and checks that it matches the leading one, which shows that the
		/// fields read were exactly the fields written.
		/// </summary>
		public static void DoubleCheckVersion(this BinaryReader reader, int version)
		{
			int closing = reader.ReadInt32();
			if (closing != version)
				throw new IXRARIXException($"The file is damaged: a record of version {version} ended with {closing}.");
		}

		/// <summary>
		/// Skips the rest of a record no longer read, up to and including its trailing stamp.
		/// </summary>
		public static void EatTheStream(BinaryReader reader, int version)
		{
			// The last four bytes read, as the Int32 they make in the writer's little-endian order.
			uint window = 0;
			for (int count = 1; ; count++)
			{
				window = window >> 8 | (uint)reader.ReadByte() << 24;
				if (count >= 4 && window == (uint)version)
					return;
			}
		}

		public static void WriteSeq(BinaryWriter writer, IReadOnlyCollection<double> values)
		{
			writer.Write(values.Count);
			foreach (double value in values)
				writer.Write(value);
		}

		/// <summary>
		/// Replaces the list's contents with the values WriteSeq wrote.
		/// </summary>
		public static void ReadSeq(BinaryReader reader, List<double> values)
		{
			int count = reader.ReadInt32();
			values.Clear();
			for (int i = 0; i < count; i++)
				values.Add(reader.ReadDouble());
		}
	}
}
