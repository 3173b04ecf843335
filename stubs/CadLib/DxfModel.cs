// Stand-in for the CadLib DXF/DWG library (namespace WW.Cad): the drawing model that DxfReader fills
// from an ASCII DXF file. It holds the layers of the LAYER table (plus any layer an entity names
// that the table lacks) and the model-space entities, and gives the world bounds of the drawing.
using System;
using System.Collections.Generic;
using WW.Cad.Model.Entities;

namespace WW.Cad.Model
{
	public class DxfModel
	{
		private readonly List<DxfLayer> mLayers = new List<DxfLayer>();
		private readonly List<DxfEntity> mEntities = new List<DxfEntity>();

		public IReadOnlyList<DxfLayer> Layers
		{
			get { return mLayers; }
		}

		/// <summary>
		/// Model-space entities in file order; paper-space entities and entities the reader does not
		/// know are left out.
		/// </summary>
		public IReadOnlyList<DxfEntity> Entities
		{
			get { return mEntities; }
		}

		/// <summary>
		/// Layer names compare without regard to case, as in DXF; null when there is no such layer.
		/// </summary>
		public DxfLayer GetLayer(string name)
		{
			foreach (DxfLayer layer in mLayers)
			{
				if (string.Equals(layer.Name, name, StringComparison.OrdinalIgnoreCase))
				{
					return layer;
				}
			}
			return null;
		}

		/// <summary>
		/// The exact world bounds of every entity (arcs and circles by their true extremes); empty
		/// when the model has no entities.
		/// </summary>
		public DxfBounds GetBounds()
		{
			DxfBounds bounds = new DxfBounds();
			foreach (DxfEntity entity in mEntities)
			{
				entity.AddExtents(bounds);
			}
			return bounds;
		}

		internal void AddLayer(DxfLayer layer)
		{
			if (GetLayer(layer.Name) == null)
			{
				mLayers.Add(layer);
			}
		}

		/// <summary>
		/// The entity's layer name is replaced by the spelling of the layer already known, or the
		/// layer is added.
		/// </summary>
		internal void AddEntity(DxfEntity entity)
		{
			DxfLayer layer = GetLayer(entity.Layer);
			if (layer == null)
			{
				layer = new DxfLayer(entity.Layer);
				mLayers.Add(layer);
			}
			entity.Layer = layer.Name;
			mEntities.Add(entity);
		}
	}

	public class DxfLayer
	{
		public DxfLayer(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public struct DxfPoint
	{
		public DxfPoint(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public double X { get; }

		public double Y { get; }

		public double Z { get; }

		public override string ToString()
		{
			return $"({X}, {Y}, {Z})";
		}
	}

	public class DxfBounds
	{
		public bool IsEmpty { get; private set; } = true;

		public DxfPoint Min { get; private set; }

		public DxfPoint Max { get; private set; }

		public void Add(DxfPoint point)
		{
			if (IsEmpty)
			{
				Min = point;
				Max = point;
				IsEmpty = false;
				return;
			}
			Min = new DxfPoint(Math.Min(Min.X, point.X), Math.Min(Min.Y, point.Y), Math.Min(Min.Z, point.Z));
			Max = new DxfPoint(Math.Max(Max.X, point.X), Math.Max(Max.Y, point.Y), Math.Max(Max.Z, point.Z));
		}
	}
}
