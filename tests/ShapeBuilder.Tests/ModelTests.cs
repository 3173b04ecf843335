using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXRARIX.Core.Interfaces;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes.Parametric;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Loads;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Pipeline;
using IXRARIX.ShapeBuilder.Data.Reporting;
using Xunit;
using static ShapeBuilder.Tests.Compare;

namespace ShapeBuilder.Tests
{
	/// <summary>
	/// Drives a project as the controller does: a database W8X31 (A992) with a parametric 1/2" cover
	/// plate on its top flange, each change restarting the analysis pipeline.
	/// </summary>
	[Collection(ControllerTests.ProgramState)]
	public class ModelTests
	{
		private const string A992 = @"IXRARIX\Steel\ASTM A992";
		private static readonly DB_Base smW8X31;

		static ModelTests()
		{
			smW8X31 = LoadData();
		}

		private static DB_Base LoadData()
		{
			// The controller's start-up has loaded the shipped materials and a copy of the shipped shapes.
			Assert.Equal(ControllerTests.Shapes, ShapeDatabase.DataFolder);
			return ShapeDatabase.DB.FindShape("W8X31", true, true);
		}

		/// <summary>
		/// A project whose stage messages are collected; Wait blocks until the shear flow stage,
		/// the last one, reports, and fails on the first stage error.
		/// </summary>
		private sealed class Session
		{
			private readonly List<Change> mChanges = new List<Change>();
			public readonly ShapeProject Project;
			public Action<Change> OnStage;

			public Session()
			{
				Project = new ShapeProject(Received);
			}

			private void Received(Change change)
			{
				lock (mChanges)
				{
					mChanges.Add(change);
					Monitor.PulseAll(mChanges);
				}
				OnStage?.Invoke(change);
			}

			public int Count(ChangeType type)
			{
				lock (mChanges)
				{
					return mChanges.Count(c => c.Type == type);
				}
			}

			public void Wait()
			{
				lock (mChanges)
				{
					DateTime end = DateTime.UtcNow.AddMinutes(5);
					while (Project.ShearFlowInfo == null)
					{
						Change failed = mChanges.FirstOrDefault(c => c.ErrorMsg != null);
						Assert.True(failed == null, failed?.Type + ": " + failed?.ErrorMsg);
						Assert.True(DateTime.UtcNow < end, "the pipeline did not finish");
						Monitor.Wait(mChanges, 200);
					}
				}
			}

			public void Apply(Change change) => Assert.Null(change.ErrorMsg);

			public StructuralSectionPart AddW8X31()
			{
				Apply(Project.AddShape(smW8X31, 0.0, 0.0, true));
				return Project.Model.ShapeParts.Last();
			}

			/// <summary>
			/// Adds the shape away from the others, gives it the material (as the part inspector
			/// does), then moves its outline's centre to (x, y).
			/// </summary>
			public StructuralSectionPart Place(IXRARIX.Data.Shapes.ISection shape, string material, double x, double y)
			{
				Apply(Project.AddShape(shape, 50.0, 50.0, false));
				var part = Project.Model.ShapeParts.Last();
				var template = part.Clone();
				template.Material = MaterialDatabase.DB.FindMaterial(material);
				Apply(Project.ModifyShape(part, template));
				Apply(Project.MoveShape(part, x - part.GeometricCenterX, y - part.GeometricCenterY));
				return part;
			}

			public StructuralSectionPart AddCoverPlate(StructuralSectionPart w) =>
				Place(RectangleShape.TryConstruct(0.5, w.Right - w.Left).Item, A992, w.GeometricCenterX, w.Top + 0.25);

			/// <summary>
			/// Waits for one stage only, then stops the rest of the run.
			/// </summary>
			public IXRARIX.Core.Pipeline.TaskInfo Until(Func<IXRARIX.Core.Pipeline.TaskInfo> stage)
			{
				Assert.True(SpinWait.SpinUntil(() => stage() != null, TimeSpan.FromMinutes(2)));
				Project.StopAllWork();
				return stage();
			}

			public void SetLoad(Action<Load> change)
			{
				var template = new Load(Project.Load);
				change(template);
				Apply(Project.ModifyLoad(Project.Load, template));
			}
		}

		/// <summary>
		/// Area, first and second moments about the global origin of the parts' outlines (holes
		/// subtracted), by the polygon formulas.
		/// </summary>
		private static (double a, double qx, double ixx) Outline(IEnumerable<StructuralSectionPart> parts)
		{
			double a = 0.0, qx = 0.0, ixx = 0.0;
			void Add(IEnumerable<IPoint3D> polygon, double sign)
			{
				var p = polygon.ToList();
				double pa = 0.0, pq = 0.0, pi = 0.0;
				for (int i = 0; i < p.Count; i++)
				{
					IPoint3D p0 = p[i], p1 = p[(i + 1) % p.Count];
					double cross = p0.X * p1.Y - p1.X * p0.Y;
					pa += cross / 2.0;
					pq += cross * (p0.Y + p1.Y) / 6.0;
					pi += cross * (p0.Y * p0.Y + p0.Y * p1.Y + p1.Y * p1.Y) / 12.0;
				}
				double s = sign * Math.Sign(pa);
				a += s * pa;
				qx += s * pq;
				ixx += s * pi;
			}
			foreach (var geometry in parts.SelectMany(p => p.Geometry))
			{
				Add(geometry.Boundary.CornerPoints, 1.0);
				foreach (var hole in geometry.Holes)
				{
					Add(hole.CornerPoints, -1.0);
				}
			}
			return (a, qx, ixx);
		}

		[Fact]
		public void DatabasePartTorsionAndWarpingMatchPublishedValues()
		{
			var session = new Session();
			session.AddW8X31();
			session.Wait();

			// AISC: J = 0.536 in^4, Cw = 530 in^6 (the published J counts the fillets).
			Near(smW8X31.J.Value, session.Project.AdvSectionProperties.J, 0.08);
			Near(smW8X31.Cw.Value, session.Project.AdvSectionProperties.Cw, 0.03);
		}

		[Fact]
		public void ParametricAndDatabasePartGiveSectionResults()
		{
			var session = new Session();
			var w = session.AddW8X31();
			var plate = session.AddCoverPlate(w);
			var project = session.Project;
			var (a, qx, ixx) = Outline(project.Model.ShapeParts);
			double yc = qx / a, ix = ixx - a * yc * yc;
			// A shear for the cut at the plate's underside and 1.2 times the first-yield moment.
			double fy = 50.0, top = plate.Top - yc, bottom = yc - w.Bottom;
			double m = 1.2 * fy * ix / Math.Max(top, bottom);
			session.SetLoad(l => { l.Vb = 10.0; l.Ma = m; });
			session.Apply(project.ModifyShearFlowLocations(new ShearFlowLocations(new double[0], new[] { plate.Bottom })));
			session.Wait();

			// Both parts are A992 and touch, so they flatten into one area of the two outlines.
			Assert.Single(project.FlattenedModel);
			var props = project.SimpleSectionProperties;
			Near(a, props.Area, 1e-6);
			Near(yc, props.CentroidY, 1e-6);
			Near(ix, props.Ix, 1e-6);
			Assert.True(project.Mesh.ElementCount > 100);
			Near(a, Enumerable.Range(0, project.Mesh.ElementCount).Sum(i => project.Mesh.Element(i).Area), 1e-6);

			// Cw of a monosymmetric I (flange centroids h apart); J at least the sum of its three
			// rectangles, which leaves out what the junctions and fillets add.
			double b = w.Right - w.Left, tf = 0.435, tw = 0.285, d = w.Top - w.Bottom;
			double i1 = (tf + 0.5) * b * b * b / 12.0, i2 = tf * b * b * b / 12.0, h = d + 0.5 - (tf + 0.5) / 2.0 - tf / 2.0;
			Near(h * h * i1 * i2 / (i1 + i2), project.AdvSectionProperties.Cw, 0.03);
			double Rect(double l, double t) => l * t * t * t * (1.0 / 3.0 - 0.21 * t / l * (1.0 - Math.Pow(t / l, 4) / 12.0));
			double rectangles = Rect(b, tf + 0.5) + Rect(b, tf) + Rect(d - 2.0 * tf, tw);
			Assert.InRange(project.AdvSectionProperties.J, rectangles, 1.12 * rectangles);

			// Shear flow through the cut: q = V Q / I with Q the plate's first moment.
			double qPlate = 0.5 * b * (plate.Bottom + 0.25 - yc);
			var cut = project.ShearFlow.OfType<ShearFlowLine>().Single();
			Near(qPlate, cut.Qx, 1e-3);
			Near(10.0 * qPlate / ix, cut.Fvy, 1e-3);

			// Elastic normal stress under Mx: M c / I at the top and bottom fibres.
			Near(m * top / ix, project.NormalStresses.Max, 1e-6);
			Near(-m * bottom / ix, project.NormalStresses.Min, 1e-6);

			// Plastic: 1.2 times the first-yield moment yields the far fibre, so no stress passes Fy.
			session.Apply(project.ModifyNormalStressMethod(true));
			session.Wait();
			double extreme = Math.Max(project.NormalStresses.Max, -project.NormalStresses.Min);
			Near(fy, extreme, 1e-3);

			// The part table lists each part with its own area.
			ControllerTests.ReportTables();
			var table = new PartPropertiesTable();
			Assert.True(table.Generate(new TextReport(project)));
			Assert.Equal(project.Model.ShapeParts.Select(p => p.Name).OrderBy(n => n), table.GeneratedRows.Select(r => r.Cells[0].Text).OrderBy(n => n));
			Near(a, table.GeneratedRows.Sum(r => r.Cells[4].Value.Value), 1e-6);

			// Twice the squash load is past what the section can carry: no stress balances it.
			session.SetLoad(l => l.P = 2.0 * fy * a);
			Assert.True(session.Until(() => project.NormalStressInfo).HasError);
		}

		[Fact]
		public void ManualFlatteningUsesPartsAsPlaced()
		{
			var session = new Session();
			var project = session.Project;
			session.Apply(project.ToggleAutoFlatten(false));
			// A concrete block with a hole part and an embedded steel bar, and a steel pipe with a bar
			// inside its hole, clear of the wall.
			const string concrete = @"IXRARIX\Concrete\Normal Weight 4 ksi";
			session.Place(RectangleShape.TryConstruct(10.0, 10.0).Item, concrete, 0.0, 0.0);
			session.Place(RectangleShape.TryConstruct(2.0, 2.0).Item, concrete, -2.5, 0.0);
			session.Apply(project.ToggleSelectedShapeHole());
			session.Place(CircleShape.TryConstruct(2.0).Item, A992, 2.5, 0.0);
			session.Place(PipeShape.TryConstruct(6.0, 5.0).Item, A992, 20.0, 0.0);
			session.Place(CircleShape.TryConstruct(2.0).Item, A992, 20.0, 0.0);
			var info = session.Until(() => project.FlattenInfo);
			Assert.True(!info.HasError, info.Error?.Heading);
			var flat = project.FlattenedModel.Select(f => (f.Holes.Count, f.EmbeddedAreas.Count)).OrderBy(f => f);
			Assert.Equal(new[] { (0, 0), (1, 0), (1, 1) }, flat);

			// A bar across the pipe wall overlaps it: manual flattening refuses to resolve that.
			session.Place(RectangleShape.TryConstruct(1.0, 2.0).Item, A992, 20.0, 2.75);
			Assert.Contains("overlap", session.Until(() => project.FlattenInfo).Error.Heading);
		}

		[Fact]
		public void NestedMaterialsEachKeepTheirOwn()
		{
			// Squares of 2, 6 and 10 of steel, aluminum and concrete on one centre, innermost placed first.
			var session = new Session();
			var project = session.Project;
			session.Place(RectangleShape.TryConstruct(2.0, 2.0).Item, A992, 0.0, 0.0);
			session.Place(RectangleShape.TryConstruct(6.0, 6.0).Item, @"IXRARIX\Aluminum\6061-T6 Sheet", 0.0, 0.0);
			session.Place(RectangleShape.TryConstruct(10.0, 10.0).Item, @"IXRARIX\Concrete\Normal Weight 4 ksi", 0.0, 0.0);
			Assert.False(session.Until(() => project.MeshInfo).HasError);

			// Each ring weighted by its E over the base E.
			double e = project.Model.BaseMaterial.E, steel = 29000.0 / e, aluminum = 10100.0 / e, concrete = 3605.0 / e;
			double a = steel * 4.0 + aluminum * (36.0 - 4.0) + concrete * (100.0 - 36.0);
			double ix = (steel * 16.0 + aluminum * (1296.0 - 16.0) + concrete * (10000.0 - 1296.0)) / 12.0;
			Near(a, project.SimpleSectionProperties.Area, 1e-9);
			Near(ix, project.SimpleSectionProperties.Ix, 1e-9);
			Near(a, Enumerable.Range(0, project.Mesh.ElementCount).Sum(i => project.Mesh.Element(i).Area * project.ElementInfo[i].Material.E / e), 1e-9);
		}

		[Fact]
		public void ChangeMidRunRestartsPipeline()
		{
			var session = new Session();
			var paused = new ManualResetEventSlim();
			var resume = new ManualResetEventSlim();
			// The pipeline waits after its first stage until the model has changed under it.
			session.OnStage = c =>
			{
				if (c.Type == ChangeType.FlatteningDone && !paused.IsSet)
				{
					paused.Set();
					resume.Wait();
				}
			};
			var w = session.AddW8X31();
			Assert.True(paused.Wait(TimeSpan.FromMinutes(1)));
			session.AddCoverPlate(w);
			Assert.Null(session.Project.FlattenedModel);
			resume.Set();
			Assert.False(session.Until(() => session.Project.SimplePropsInfo).HasError);

			Assert.True(session.Count(ChangeType.FlatteningDone) >= 2);
			Near(Outline(session.Project.Model.ShapeParts).a, session.Project.SimpleSectionProperties.Area, 1e-6);
		}
	}
}
