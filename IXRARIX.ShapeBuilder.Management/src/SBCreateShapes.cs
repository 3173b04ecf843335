using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Materials;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Model;

namespace IXRARIX.ShapeBuilder.Management
{
	public static class SBCreateShapes
	{
		// Some of these must be aligned with enums in OpenCascade
		public enum CADFileType { IGES, STEP, BREP, CSFDB };

		/// <summary>
		/// Returns null on success or an error message. Every exception is logged with its details,
		/// and the caller gets a generic message.
		/// </summary>
		public static string FromOpenCascadeFile(string fileName, CADFileType type, double scale)
		{
			try
			{
				return ImportOpenCascade(fileName, type, scale);
			}
			catch (Exception ex)
			{
				Log.Error($"CAD Import failed: Unable to create any shapes.{Environment.NewLine}Import Type: {type}{Environment.NewLine}Details: {ex.Message ?? "null"}");
				return "CAD Import failed: Unable to create any shapes.";
			}
		}

		#region Text file import

		/// <summary>
		/// Returns null after adding the polygon, or the first parse error or failure message.
		/// </summary>
		public static string FromText(string fileName)
		{
			FileInfo fileInfo = new FileInfo(fileName);
			if (fileInfo.Exists)
			{
				using (StreamReader sr = fileInfo.OpenText())
				if (sr != null)
				{
					string s;
					var points = new List<Point3D>();
					bool firstLine = true;
					string unit = "in";
					while ((s = sr.ReadLine()) != null)
					{
						// Some files come with a title line, and might have a unit line
						if (firstLine)
						{
							firstLine = false;

							// A header line has no digits. One that names a length unit sets the
							// unit for every value that follows; any other is a title, and the
							// line after it may still be the unit line. Without a unit line the
							// values are read as inches.
							if (!s.Any(char.IsDigit) && !string.IsNullOrWhiteSpace(s))
							{
								firstLine = Parse("1", s, out _) != null;
								if (!firstLine)
									unit = s;
								continue;
							}
						}

						// Handle tabs, commas, parenthesis
						s = s.Replace('\t', ' ');
						s = s.Replace(',', ' ');
						s = s.Replace('(', ' ');
						s = s.Replace(')', ' ');
						// Replacing three spaces and then two spaces is not enough for long gaps,
						// but the split below removes empty entries anyway.
						s = s.Replace("   ", " ");
						s = s.Replace("  ", " ");
						if (s.Length >= 3)
						{
							char[] delims = new[] {' '};
							var strings = s.Split(delims, StringSplitOptions.RemoveEmptyEntries);
							if (strings != null)
							{
								// Lines that do not split into exactly two numbers are skipped
								// without an error; only a value that fails to parse ends the
								// read.
								if (2 == strings.Count())
								{
									var ss = Parse(strings[0], unit, out double x);
									if (ss == null)
									{
										ss = Parse(strings[1], unit, out double y);
										if (ss == null)
										{
											points.Add(new Point3D(x, y));
										}
									}
									if (ss != null)
										return ss;
								}
							}
						}
					}
					if (points.Count >= 3)
					{
						var poly = Polygon3D.TryConstructPolygon3D(points);
						if (poly != null)
						{
							return FromPolygonList(new List<Polygon3D> {poly});
						}
						return "Points do not define a valid polygon";
					}
					return "Not enough points were found to define a polygon";
				}
				return "File could not be opened for reading?";
			}
			return "File does not exist?";
		}

		#endregion

		#region Import CAD model

		private static string ImportOpenCascade(string fileName, CADFileType type, double scale)
		{
			// Load the shape into OpenCascade
			var link = new OCCLink();
			switch (type)
			{
				case CADFileType.IGES:
					// The 10 is passed as the unit code for millimetres; the scale argument is
					// applied afterwards, in MakePolygonList.
					link.ReadIGESFile(fileName, 10); // 10 = mm
					break;
				case CADFileType.STEP:
					link.ReadSTEPFile(fileName, 10); // 10 = mm
					break;
				case CADFileType.BREP:
					link.ReadBRep(fileName, 10); // 10 = mm
					break;
				case CADFileType.CSFDB:
					link.ReadCsfdb(fileName, 10); // 10 = mm
					break;
				default:
					Debugging.CheckCondition(false);
					return "Unrecognized file type selected?";
			}
			// Going to make a copy of the list of points, with the correct scale applied
			var all = MakePolygonList(link, scale);
			if (all != null)
			{
				// An empty list and a null list give different messages, but MakePolygonList never
				// returns null.
				return all.Any() ? FromPolygonList(all) : "No polygons were defined in the import file.";
			}
			return "Ill-defined polygon in import file.";
		}

		private static List<Polygon3D> MakePolygonList(OCCLink link, double scale)
		{
			Debugging.AssertObject(link, "mLink must be defined");
			var polyList = new List<Polygon3D>();
			var shapeCount = link.ShapeCount();

			// Step through the loaded shapes
			for (int i = 0; i < shapeCount; ++i)
			{
				int numCorners = link.ShapeBoundaryCount(i);

				if (numCorners > 2)
				{
					var polygon = new Polygon3D();

					double[] xCoords = new double[numCorners];
					double[] yCoords = new double[numCorners];
					link.ShapeBoundaryCoordinates(i, xCoords, yCoords);

					for (int j = 0; j < numCorners; ++j)
					{
						var point = new Point3D(xCoords[j], yCoords[j])*scale;
						// The second argument is true only for the last corner, which marks the
						// polygon as complete.
						polygon.AddCorner(point, j == numCorners - 1);
					}
					polyList.Add(polygon);

					// Get the holes for this shape
					int numHoles = link.ShapeHoleCount(i);
					// Holes are added to the same flat list as outlines, so each hole becomes its
					// own imported part.
					for (int h = 0; h < numHoles; ++h)
					{
						int slots = link.ShapeHoleBoundaryCount(i, h);
						if (slots > 2)
						{
							Polygon3D hpoly = new Polygon3D();
							double[] xylots = new double[slots];
							double[] yslots = new double[slots];
							link.ShapeHoleCoordinates(i, h, xylots, yslots);
							for (int s = 0; s < slots; s++)
							{
								var point = new Point3D(xylots[s], yslots[s])*scale;
								hpoly.AddCorner(point, s == slots - 1);
							}
							// Holes are forced to clockwise order. The outer boundary is kept in
							// the order the file gives it.
							if (!hpoly.HasClockwiseOrdering)
							{
								hpoly.ReverseCorners();
							}

							polyList.Add(hpoly);
						}
					}
				}
			}
			return polyList;
		}

		#endregion

		#region Finishing the import process

		private static string FromPolygonList(List<Polygon3D> polygons)
		{
			var sMsg = CheckOrFixPlane(polygons);
			if (sMsg == null)
			{
				var parts = new List<StructuralSectionPart>();
				Material mat = SBSettings.DefaultGeneralMaterial;
				foreach (var poly in polygons)
				{
					var part = StructuralSection.CreateImportOrRectangle(SB.Controller.Project.Model.GetUniqueShapeName("Import"), poly, mat);
					parts.Add(part);
				}
				// If AddShapes fails, the list is cleared so the error message below is returned.
				if (!SB.Controller.AddShapes(parts))
					parts.Clear();
				if (!parts.Any())
				{
					sMsg = "Unable to create shapes from the import file. Suggestion: Simplify your import file to" +
						   " include just shape outlines. In DXF, you might trace shapes with POLYLINE entities.";
				}
			}
			return sMsg;
		}

		// Test 3D polygons to see if they are aligned on the X/Y/0 plane
		// If they are, then they will be treated as 2d polygons (later)
		private static string CheckOrFixPlane(List<Polygon3D> all)
		{
			// Null entries are removed before First() is used below.
			all.RemoveAll(p => p == null);

			// isOffXYPlane is true when any corner has Z off zero by more than 0.01; when every
			// Z is already near zero the polygons are left as they are.
			bool isOffXYPlane = all.Any(poly => poly.CornerPoints.Any(p => p.Z.NotZeroWithTolerance(0.01)));
			if (isOffXYPlane)
			{
				// Get the plane from the first polygon, then check the others
				bool isFlat = true;
				var globalPlane = all.First().Plane;
				// Only if every polygon shares the first one's plane are they mapped into that
				// plane's local coordinates; otherwise they are flattened by dropping Z.
				bool isSamePlane = all.All(poly => poly.Plane.IsSamePlane(globalPlane));
				if (isSamePlane)
				{
					isFlat = false;
					var tmpPoly = new List<Polygon3D>();
					// A plane whose normal is within 0.01 of the Z axis only needs Z dropped, so
					// GlobalToLocal is skipped for it.
					bool isXY = Math.Abs(globalPlane.Normal.Z).EqualsWithTolerance(1, 0.01);
					for (int i = 0; i < all.Count; ++i)
					{
						var poly = all[i];
						var points = new List<Point3D>();
						foreach (var point in poly.CornerPoints)
						{
							var pp = new Point3D(point.X, point.Y, 0);
							if (!isXY)
								pp = globalPlane.GlobalToLocal(point);
							points.Add(pp);
						}
						var poly2d = Polygon3D.TryConstructPolygon3D(points);
						if (poly2d == null)
						{
							// One polygon that fails to rebuild throws away all the mapped ones,
							// so the list never mixes mapped and flattened shapes.
							isFlat = true; // Revert
							break;
						}
						tmpPoly.Add(poly2d);
					}
					if (!isFlat)
					{
						// Keep the new polygons
						for (int i = 0; i < all.Count; ++i)
							all[i] = tmpPoly[i];
					}
				}
				if (isFlat)
				{
					for (int i = 0; i < all.Count; ++i)
					{
						var poly = all[i];
						var points = new List<Point3D>();
						foreach (var point in poly.CornerPoints)
						{
							var pp = new Point3D(point.X, point.Y, 0);
							points.Add(pp);
						}
						var poly2d = Polygon3D.TryConstructPolygon3D(points);
						if (poly2d == null)
							return "All shapes must be in the XY plane.";
						all[i] = poly2d;
					}
				}
			}
			return null;
		}

		// Convert a string and unit to a double value
		private static string Parse(string sValue, string unit, out double value)
		{
			var error = ETUnitError.None;
			string msg = sValue + " " + unit;
			value = Unit.parse(ETUnit.Length, msg, ref error, ETUnitRange.None);
			if (error != ETUnitError.None)
			{
				return Unit.LastParseMessage;
			}
			return null;
		}

		#endregion
	}
}
