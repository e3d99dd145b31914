/*
 * Holds the polygonal cutting regions used when exporting 2D primitives and clips primitive lists
 * against them. CuttingSpacesForExport2D is a list of point arrays. CuttingInfoForExport2D pairs
 * an entity with such a list and a bounding rectangle; GetCuttingPrimitives reads the rectangle
 * last computed by UpdateBoundingRange for its overlap tests. CuttingViewportInfoForExport2D
 * collects cutting infos and records each one's list position by external ID and entity ID, and
 * CuttingLayoutInfoForExport2D adds viewports looked up by ID. Export2DSettings carries export
 * options that are copied field by field.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Primitives;
using Math = ValleLia.Math;
using Matrix = ValleLia.Math.Matrix;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using System.Runtime.InteropServices;

namespace ValleLia.Entities
{
	public class CuttingSpacesForExport2D
	{
		protected List<Math.PointArray> cuttingSpaces;
		protected List<bool> cuttingEdgeMarkFlags;

		public CuttingSpacesForExport2D()
		{
			this.cuttingSpaces = new List<Math.PointArray>();
			this.cuttingEdgeMarkFlags = new List<bool>();
		}

		public void Add(Math.PointArray points)
		{
			this.cuttingSpaces.Add(points);
			// GC.KeepAlive keeps this instance reachable until this point and has no effect on the
			// list or the result; the same call recurs throughout these classes.
			GC.KeepAlive(this);
		}

		public int Count
		{
			get
			{
				var ret = this.cuttingSpaces.Count;
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// An index outside 0..Count-1 yields null rather than throwing, so callers must check the
		/// result.
		/// </summary>
		public Math.PointArray this[int index]
		{
			get
			{
				if (0 <= index && index < this.cuttingSpaces.Count)
				{
					var ret = this.cuttingSpaces[index];
					GC.KeepAlive(this);
					return ret;
				}
				GC.KeepAlive(this);
				return null;
			}
		}

		/// <summary>
		/// An out-of-range index is ignored silently.
		/// </summary>
		public void RemoveAt(int index)
		{
			if (0 <= index && index < this.cuttingSpaces.Count)
			{
				this.cuttingSpaces.RemoveAt(index);
			}
			GC.KeepAlive(this);
		}
	}
		
	public class CuttingInfoForExport2D
	{
		protected DbEntity entity;
		protected Math.Rectangle boundingRange;

		public CuttingSpacesForExport2D CuttingSpaces;

		public CuttingInfoForExport2D(DbEntity entity)
		{
			this.entity = entity;
			this.CuttingSpaces = new CuttingSpacesForExport2D();
		}

		public DbEntity Entity
		{
			get { return this.entity; }
		}

		public Math.Rectangle BoundingRange
		{
			get { return this.boundingRange; }
		}

		/// <summary>
		/// Computes an axis-aligned XY box over every point of every cutting space. With no spaces
		/// the previous rectangle is left unchanged.
		/// </summary>
		public void UpdateBoundingRange()
		{
			if (this.CuttingSpaces.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			// The first loop seeds min and max from the first point of the first non-empty space,
			// so leading empty arrays are skipped. If every array is empty the values stay at 0
			// and the box collapses to the origin.
			var startFlag = false;
			var minX = 0.0;
			var minY = 0.0;
			var maxX = 0.0;
			var maxY = 0.0;
			for (var i = 0; i < this.CuttingSpaces.Count; i++)
			{
				foreach (Math.Point p in this.CuttingSpaces[i])
				{
					startFlag = true;
					var x = p.X;
					maxX = minX = x;
					var y = p.Y;
					maxY = minY = y;

					break;
				}
				if (startFlag)
				{
					break;
				}
			}

			// Example: points (1,2) and (5,-1) give width 4, height 3 and mid values 3 and 0.5.
			for (var i = 0; i < this.CuttingSpaces.Count; i++)
			{
				foreach (Math.Point p in this.CuttingSpaces[i])
				{
					var x = p.X;
					if (x < minX)
					{
						minX = x;
					}
					if (x > maxX)
					{
						maxX = x;
					}
					var y = p.Y;
					if (y < minY)
					{
						minY = y;
					}
					if (y > maxY)
					{
						maxY = y;
					}
				}
			}

			this.boundingRange.Vector = Math.Point.XVector;
			this.boundingRange.Normal = Math.Point.ZVector;
			this.boundingRange.Width = maxX - minX;
			this.boundingRange.Height = maxY - minY;
			// The center is the X axis scaled by the mid X plus YVector scaled by the mid Y, which
			// is (3, 0.5) in the example above.
			var yVector = this.boundingRange.YVector * ((maxY + minY) * 0.5);
			var center = this.boundingRange.Vector * ((maxX + minX) * 0.5) + yVector;
			this.boundingRange.Center = center;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Clips primitiveList by every cutting space of this entity. Paint areas are not clipped
		/// here; each cutting space that applies to them is recorded in cuttingInfoForPaintAreas,
		/// which accumulates across calls.
		/// </summary>
		public PrimitiveList GetCuttingPrimitives(Explode2DSettings explode2DSettings, Math.Rectangle entityBoundingRange, PrimitiveList primitiveList, Dictionary<PaintArea, List<Math.PointArray>> cuttingInfoForPaintAreas, [MarshalAs(UnmanagedType.U1)] bool skipText)
		{
			// These four tests return the input list itself, not a copy, when this box and the
			// entity box do not overlap.
			if (this.boundingRange.Right.X < entityBoundingRange.Left.X)
			{
				GC.KeepAlive(this);
				return primitiveList;
			}
			if (this.boundingRange.Top.Y < entityBoundingRange.Bottom.Y)
			{
				GC.KeepAlive(this);
				return primitiveList;
			}
			if (this.boundingRange.Left.X > entityBoundingRange.Right.X)
			{
				GC.KeepAlive(this);
				return primitiveList;
			}
			if (this.boundingRange.Bottom.Y > entityBoundingRange.Top.Y)
			{
				GC.KeepAlive(this);
				return primitiveList;
			}

			// When the entity box lies strictly inside this box and the only space is a
			// quadrilateral whose points lie beyond it (upper right, upper left, lower left, lower
			// right in that order), the entity is fully covered and an empty list is returned.
			if (!skipText)
			{
				if (entityBoundingRange.Left.X > this.boundingRange.Left.X)
				{
					if (entityBoundingRange.Bottom.Y > this.boundingRange.Bottom.Y)
					{
						if (entityBoundingRange.Right.X < this.boundingRange.Right.X)
						{
							if (entityBoundingRange.Top.Y < this.boundingRange.Top.Y)
							{
								if (this.CuttingSpaces.Count == 1)
								{
									if (this.CuttingSpaces[0].Count == 4)
									{
										var points = this.CuttingSpaces[0];
										if (points[0].X > entityBoundingRange.Right.X &&
											points[0].Y > entityBoundingRange.Top.Y &&
											points[1].X < entityBoundingRange.Left.X &&
											points[1].Y > entityBoundingRange.Top.Y &&
											points[2].X < entityBoundingRange.Left.X &&
											points[2].Y < entityBoundingRange.Bottom.Y &&
											points[3].X > entityBoundingRange.Right.X &&
											points[3].Y < entityBoundingRange.Bottom.Y)
										{
											GC.KeepAlive(this);
											return new PrimitiveList();
										}
									}
								}
							}
						}
					}
				}
			}

			var ret = new PrimitiveList();
			foreach (var primitive in primitiveList)
			{
				// Only primitives that CheckCuttingForExplode2D accepts against this box are cut;
				// all others pass through unchanged.
				if (primitive.CheckCuttingForExplode2D(explode2DSettings, this.boundingRange))
				{
					var tmpPrimitives = new PrimitiveList();
					var circle = primitive as Circle;
					// A circle painted as both shape and area is replaced by a PaintArea built
					// from the points of Shape.Divide(16), so it is handled like any other paint
					// area below.
					if (circle != null && circle.AlwaysPaint && circle.Paint == PaintFlags.ShapeAndArea)
					{
						var paintArea = new PaintArea();
						paintArea.PenColor = circle.PenColor;
						paintArea.PenWidth = circle.PenWidth;
						paintArea.PenPattern = circle.PenPattern;
						paintArea.Paint = circle.Paint;

						foreach (Math.Point point in circle.Shape.Divide(16))
						{
							paintArea.Points.Add(point);
							paintArea.IsSplines.Add(false);
						}
						tmpPrimitives.Add(paintArea);
					}
					else
					{
						tmpPrimitives.Add(primitive);
					}
					// Each cutting space is applied in turn, and the output of one space becomes
					// the input to the next.
					for (var i = 0; i < this.CuttingSpaces.Count; i++)
					{
						var tmpPrimitives2 = new PrimitiveList();
						foreach (var tmpPrimitive in tmpPrimitives)
						{
							// When skipText is set, text is carried through uncut.
							if (skipText && (tmpPrimitive as Text) != null)
							{
								tmpPrimitives2.Add(tmpPrimitive);
							}
							else if (tmpPrimitive is PaintArea cuttingPaintArea)
							{
								tmpPrimitives2.Add(cuttingPaintArea);
								List<Math.PointArray> list = null;
								// The dictionary is keyed by the PaintArea instance, so the same
								// area reached from several spaces or calls collects all of their
								// point arrays.
								if (!cuttingInfoForPaintAreas.TryGetValue(cuttingPaintArea, out list))
								{
									list = new List<Math.PointArray>();
									cuttingInfoForPaintAreas[cuttingPaintArea] = list;
								}
								list.Add(this.CuttingSpaces[i]);
							}
							else
							{
								var tmpPrimitives3 = tmpPrimitive.CuttingForExplode2D(explode2DSettings, this.CuttingSpaces[i]);
								// A null result means the primitive is kept whole.
								if (tmpPrimitives3 != null)
								{
									tmpPrimitives2.AddRange(tmpPrimitives3);
								}
								else
								{
									tmpPrimitives2.Add(tmpPrimitive);
								}
							}
						}
						tmpPrimitives = tmpPrimitives2;
					}
					ret.AddRange(tmpPrimitives);
				}
				else
				{
					ret.Add(primitive);
				}
			}

			GC.KeepAlive(this);
			return ret;
		}

		public PrimitiveList GetCuttingPrimitives(Explode2DSettings explode2DSettings, Math.Rectangle entityBoundingRange, PrimitiveList primitiveList, Dictionary<PaintArea, List<Math.PointArray>> cuttingInfoForPaintAreas)
		{
			// Same as the full overload with skipText false, which also enables the full-coverage
			// early return.
			return this.GetCuttingPrimitives(explode2DSettings, entityBoundingRange, primitiveList, cuttingInfoForPaintAreas, false);
		}
	}

	public class CuttingViewportInfoForExport2D : CuttingInfoForExport2D
	{
		public CuttingViewportInfoForExport2D(DbEntity entity) : base(entity)
		{
			this.cuttingInfoList = new List<CuttingInfoForExport2D>();
			this.hollowInfoList = new List<CuttingInfoForExport2D>();
			// cuttingInfoOrders maps external ID, then entity ID, to a position in
			// cuttingInfoList; external ID 0 is the bucket used by the entity-only overloads.
			this.cuttingInfoOrders = new Dictionary<uint, Dictionary<uint, int>>();
			this.firstCuttingInfoOrderInExternal = new Dictionary<uint, int>();
		}

		protected List<CuttingInfoForExport2D> cuttingInfoList;
		public List<CuttingInfoForExport2D> CuttingInfoList
		{
			get { return this.cuttingInfoList; }
		}
		protected List<CuttingInfoForExport2D> hollowInfoList;
		public List<CuttingInfoForExport2D> HollowInfoList
		{
			get { return this.hollowInfoList; }
		}
		protected Dictionary<uint, Dictionary<uint, int>> cuttingInfoOrders;
		/// <summary>
		/// If no order is recorded, this falls back to one less than the first order recorded for
		/// the external ID, e.g. a first order of 5 yields 4. It returns -1 when neither is known.
		/// </summary>
		public int get_CuttingInfoOrder(uint externalID, uint entityID)
		{
			Dictionary<uint, int> cuttingInfoOrder = null;
			if (this.cuttingInfoOrders.TryGetValue(externalID, out cuttingInfoOrder) &&
				cuttingInfoOrder.TryGetValue(entityID, out int order))
			{
				GC.KeepAlive(this);
				return order;
			}
			// This binds to this class's uint indexer, which reads
			// firstCuttingInfoOrderInExternal, even in a CuttingLayoutInfoForExport2D, whose own
			// uint indexer hides it only at compile time.
			var firstCuttingInfoOrderInExternal = this[externalID];
			if (0 <= firstCuttingInfoOrderInExternal)
			{
				return firstCuttingInfoOrderInExternal - 1;
			}
			return -1;
		}
		/// <summary>
		/// Looks only in the external ID 0 bucket and has no first-order fallback.
		/// </summary>
		public int get_CuttingInfoOrder(uint entityID)
		{
			if (this.cuttingInfoOrders.TryGetValue(0, out Dictionary<uint, int> cuttingInfoOrder) &&
				cuttingInfoOrder.TryGetValue(entityID, out int order))
			{
				GC.KeepAlive(this);
				return order;
			}
			return -1;
		}
		/// <summary>
		/// Creates the inner map for the external ID on first use. A repeated entity ID overwrites
		/// the earlier order.
		/// </summary>
		public void set_CuttingInfoOrder(uint externalID, uint entityID, int orderIndex)
		{
			Dictionary<uint, int> cuttingInfoOrder = null;
			if (!this.cuttingInfoOrders.TryGetValue(externalID, out cuttingInfoOrder))
			{
				cuttingInfoOrder = new Dictionary<uint, int>();
				this.cuttingInfoOrders[externalID] = cuttingInfoOrder;
			}
			cuttingInfoOrder[entityID] = orderIndex;
			GC.KeepAlive(this);
		}
		public void set_CuttingInfoOrder(uint entityID, int orderIndex)
		{
			Dictionary<uint, int> cuttingInfoOrder = null;
			if (!this.cuttingInfoOrders.TryGetValue(0, out cuttingInfoOrder))
			{
				cuttingInfoOrder = new Dictionary<uint, int>();
				this.cuttingInfoOrders[0] = cuttingInfoOrder;
			}
			cuttingInfoOrder[entityID] = orderIndex;
			GC.KeepAlive(this);
		}
		protected Dictionary<uint, int> firstCuttingInfoOrderInExternal;
		/// <summary>
		/// Reading returns -1 for an external ID that was never set.
		/// </summary>
		public int this[uint externalID]
		{
			get
			{
				if (this.firstCuttingInfoOrderInExternal.TryGetValue(externalID, out int order))
				{
					GC.KeepAlive(this);
					return order;
				}
				return -1;
			}
			set
			{
				this.firstCuttingInfoOrderInExternal[externalID] = value;
				GC.KeepAlive(this);
			}
		}

		public void set_FirstCuttingInfoOrderInExternal(uint externalID, int value) => this[externalID] = value;

		public bool NonBackground;
		/// <summary>
		/// The order is recorded as the current list count before the Add, so it equals the new
		/// item's index. Null is ignored, and re-adding an entity makes its order point to the
		/// latest entry.
		/// </summary>
		public void AddCuttingInfo(CuttingInfoForExport2D cuttingInfo)
		{
			if (cuttingInfo != null)
			{
				var entity = cuttingInfo.Entity;
				this.set_CuttingInfoOrder(entity.ExternalID, entity.ID, this.cuttingInfoList.Count);
				this.cuttingInfoList.Add(cuttingInfo);
			}
			GC.KeepAlive(this);
		}
	}

	public class CuttingLayoutInfoForExport2D : CuttingViewportInfoForExport2D
	{
		protected List<CuttingViewportInfoForExport2D> cuttingViewportList;
		public List<CuttingViewportInfoForExport2D> CuttingViewportList
		{
			get { return this.cuttingViewportList; }
		}

		/// <summary>
		/// Maps a viewport entity ID to an index in cuttingViewportList. set_CuttingViewportOrder
		/// does not touch the list, so callers must keep the two in step.
		/// </summary>
		protected Dictionary<uint, int> cuttingViewportOrder;
		public int get_CuttingViewportOrder(uint entityID)
		{
			if (this.cuttingViewportOrder.TryGetValue(entityID, out int order))
			{
				GC.KeepAlive(this);
				return order;
			}
			return -1;
		}
		public void set_CuttingViewportOrder(uint entityID, int orderIndex)
		{
			this.cuttingViewportOrder[entityID] = orderIndex;
			GC.KeepAlive(this);
		}
		public CuttingLayoutInfoForExport2D(DbEntity entity) : base(entity)
		{
			this.cuttingViewportList = new List<CuttingViewportInfoForExport2D>();
			this.cuttingViewportOrder = new Dictionary<uint, int>();
		}
		/// <summary>
		/// Hides the inherited uint indexer and exposes it under the name CuttingViewportInfo. It
		/// returns null for an unregistered ID, and a recorded index must be valid for the list.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CuttingViewportInfo")]
		public new CuttingViewportInfoForExport2D this[uint viewportID]
		{
			get
			{
				var index = this.get_CuttingViewportOrder(viewportID);
				if (0 <= index)
				{
					var ret = this.cuttingViewportList[index];
					GC.KeepAlive(this);
					return ret;
				}
				GC.KeepAlive(this);
				return null;
			}
		}
	}

	public class Export2DSettings
	{
		public Math.Rectangle Range;
		public bool Paint;
		public bool NonePaint;
		public bool PaintOnly;
		public bool UseSingleByLayer;
		public bool NotExplodeMeasure;
		public Math.Point ExternalBasePoint;
		public System.Int16 ExternalColorId;
		/// <summary>
		/// Copies each field by assignment; Clone uses it to build an independent settings object.
		/// </summary>
		public void Copy(Export2DSettings source)
		{
			this.Range = source.Range;
			this.Paint = source.Paint;
			this.NonePaint = source.NonePaint;
			this.PaintOnly = source.PaintOnly;
			this.UseSingleByLayer = source.UseSingleByLayer;
			this.NotExplodeMeasure = source.NotExplodeMeasure;
			this.ExternalBasePoint = source.ExternalBasePoint;
			this.ExternalColorId = source.ExternalColorId;
		}
		public Export2DSettings Clone()
		{
			var ret = new Export2DSettings();
			ret.Copy(this);
			return ret;
		}
	}
}
