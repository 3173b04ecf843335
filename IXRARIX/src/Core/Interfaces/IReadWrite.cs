using System.IO;

namespace IXRARIX.Core.Interfaces
{
	/// <summary>
	/// Saved and loaded in the binary project file; Read reads exactly what Write wrote.
	/// </summary>
	public interface IReadWrite
	{
		void Write(BinaryWriter stream);

		void Read(BinaryReader stream);
	}
}
