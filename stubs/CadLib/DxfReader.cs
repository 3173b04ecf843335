// Stand-in for the CadLib DXF/DWG library (namespace WW.Cad): reads an ASCII DXF file into a
// DxfModel. A DXF file is a list of groups, each a line with an integer group code and a line with
// its value. The reader takes the LAYER table of the TABLES section and the LINE, ARC, CIRCLE,
// LWPOLYLINE and POLYLINE/VERTEX/SEQEND entities of the ENTITIES section; other sections and
// entities are skipped. DWG and binary DXF files are refused with a NotSupportedException, and a
// malformed file raises an InvalidDataException naming the line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using WW.Cad.Model;
using WW.Cad.Model.Entities;

namespace WW.Cad.IO
{
	public static class DxfReader
	{
		private const string SaveAsDxf = "Save the drawing as an ASCII DXF file and import that file.";

		public static DxfModel Read(string path)
		{
			if (string.Equals(Path.GetExtension(path), ".dwg", StringComparison.OrdinalIgnoreCase))
			{
				throw new NotSupportedException($"DWG drawings cannot be read ({Path.GetFileName(path)}). {SaveAsDxf}");
			}
			byte[] bytes = File.ReadAllBytes(path);
			string start = Encoding.ASCII.GetString(bytes, 0, Math.Min(bytes.Length, 22));
			if (start.StartsWith("AC10", StringComparison.Ordinal) || start.StartsWith("AC1.", StringComparison.Ordinal))
			{
				throw new NotSupportedException($"{Path.GetFileName(path)} is a DWG drawing, which cannot be read. {SaveAsDxf}");
			}
			if (start.StartsWith("AutoCAD Binary DXF", StringComparison.Ordinal))
			{
				throw new NotSupportedException($"{Path.GetFileName(path)} is a binary DXF file, which cannot be read. {SaveAsDxf}");
			}
			return Read(Groups(Decode(bytes)));
		}

		/// <summary>
		/// Files from 2007 on are UTF-8; older ones use a single-byte code page, read as Latin-1.
		/// </summary>
		private static string Decode(byte[] bytes)
		{
			try
			{
				return new UTF8Encoding(false, true).GetString(bytes);
			}
			catch (DecoderFallbackException)
			{
				return Encoding.Latin1.GetString(bytes);
			}
		}

		private static List<DxfGroup> Groups(string text)
		{
			List<DxfGroup> groups = new List<DxfGroup>();
			string[] lines = text.Split('\n');
			int count = lines.Length;
			// A final line break leaves an empty last entry, which is no line of the file.
			if (count > 0 && lines[count - 1].Trim().Length == 0)
			{
				count--;
			}
			for (int i = 0; i < count; i += 2)
			{
				string codeText = lines[i].Trim();
				if (!int.TryParse(codeText, NumberStyles.Integer, CultureInfo.InvariantCulture, out int code))
				{
					throw new InvalidDataException($"Line {i + 1}: a DXF group code was expected, not '{Shorten(codeText)}'. The file is not an ASCII DXF file or is damaged.");
				}
				if (i + 1 >= count)
				{
					throw new InvalidDataException($"Line {i + 1}: the file ends after group code {code}, without its value.");
				}
				groups.Add(new DxfGroup(code, lines[i + 1].TrimEnd('\r'), i + 2));
			}
			return groups;
		}

		private static string Shorten(string text)
		{
			return text.Length > 40 ? text.Substring(0, 40) + "..." : text;
		}

		private static DxfModel Read(List<DxfGroup> groups)
		{
			DxfModel model = new DxfModel();
			bool sawSection = false;
			int i = 0;
			while (i < groups.Count)
			{
				if (groups[i].IsStart("EOF"))
				{
					break;
				}
				if (!groups[i].IsStart("SECTION") || i + 1 >= groups.Count || groups[i + 1].Code != 2)
				{
					i++;
					continue;
				}
				sawSection = true;
				string name = groups[i + 1].Value.Trim();
				i += 2;
				if (name == "TABLES")
				{
					i = ReadTables(groups, i, model);
				}
				else if (name == "ENTITIES")
				{
					i = ReadEntities(groups, i, model);
				}
				else
				{
					while (i < groups.Count && !groups[i].IsStart("ENDSEC"))
					{
						i++;
					}
				}
			}
			if (!sawSection)
			{
				throw new InvalidDataException("The file has no DXF sections; it is not a DXF drawing.");
			}
			return model;
		}

		private static int ReadTables(List<DxfGroup> groups, int i, DxfModel model)
		{
			while (i < groups.Count && !groups[i].IsStart("ENDSEC"))
			{
				if (!groups[i].IsStart("LAYER"))
				{
					i++;
					continue;
				}
				string name = null;
				for (i++; i < groups.Count && groups[i].Code != 0; i++)
				{
					if (groups[i].Code == 2)
					{
						name = groups[i].Value.Trim();
					}
				}
				if (!string.IsNullOrEmpty(name))
				{
					model.AddLayer(new DxfLayer(name));
				}
			}
			return i;
		}

		private static int ReadEntities(List<DxfGroup> groups, int i, DxfModel model)
		{
			while (i < groups.Count && !groups[i].IsStart("ENDSEC"))
			{
				string type = groups[i].Value.Trim();
				DxfEntity entity = null;
				switch (type)
				{
					case "LINE":
						entity = new DxfLine();
						break;
					case "ARC":
						entity = new DxfArc();
						break;
					case "CIRCLE":
						entity = new DxfCircle();
						break;
					case "LWPOLYLINE":
						entity = new DxfPolyline(true);
						break;
					case "POLYLINE":
						entity = new DxfPolyline(false);
						break;
				}
				bool paperSpace = false;
				for (i++; i < groups.Count && groups[i].Code != 0; i++)
				{
					if (groups[i].Code == 67)
					{
						paperSpace = groups[i].ToInt() == 1;
					}
					else
					{
						entity?.ReadGroup(groups[i]);
					}
				}
				if (type == "POLYLINE")
				{
					i = ReadVertices(groups, i, (DxfPolyline)entity);
				}
				if (entity != null && !paperSpace && !(entity is DxfPolyline polyline && polyline.IsMesh))
				{
					model.AddEntity(entity);
				}
			}
			return i;
		}

		/// <summary>
		/// The VERTEX records up to SEQEND; spline frame control points (flag 16) are not part of
		/// the drawn outline.
		/// </summary>
		private static int ReadVertices(List<DxfGroup> groups, int i, DxfPolyline polyline)
		{
			while (i < groups.Count && groups[i].IsStart("VERTEX"))
			{
				DxfVertex vertex = new DxfVertex();
				int flags = 0;
				for (i++; i < groups.Count && groups[i].Code != 0; i++)
				{
					switch (groups[i].Code)
					{
						case 10:
							vertex.X = groups[i].ToDouble();
							break;
						case 20:
							vertex.Y = groups[i].ToDouble();
							break;
						case 30:
							vertex.Z = groups[i].ToDouble();
							break;
						case 42:
							vertex.Bulge = groups[i].ToDouble();
							break;
						case 70:
							flags = groups[i].ToInt();
							break;
					}
				}
				if ((flags & 16) == 0)
				{
					polyline.AddVertex(vertex);
				}
			}
			if (i < groups.Count && groups[i].IsStart("SEQEND"))
			{
				for (i++; i < groups.Count && groups[i].Code != 0; i++)
				{
				}
			}
			return i;
		}
	}

	internal struct DxfGroup
	{
		public DxfGroup(int code, string value, int line)
		{
			Code = code;
			Value = value;
			Line = line;
		}

		public int Code { get; }

		public string Value { get; }

		/// <summary>
		/// The line of the file holding the value.
		/// </summary>
		public int Line { get; }

		public bool IsStart(string name)
		{
			return Code == 0 && Value.Trim() == name;
		}

		public double ToDouble()
		{
			if (!double.TryParse(Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
			{
				throw new InvalidDataException($"Line {Line}: a number was expected for DXF group code {Code}, not '{Value.Trim()}'.");
			}
			return value;
		}

		public int ToInt()
		{
			if (!int.TryParse(Value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
			{
				throw new InvalidDataException($"Line {Line}: an integer was expected for DXF group code {Code}, not '{Value.Trim()}'.");
			}
			return value;
		}
	}
}
