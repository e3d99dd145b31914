/*
 * Hides parts of polylines behind sets of meshes and turns the result into GDI drawing items.
 * HiddenLines holds HiddenLine objects and the union of their ranges, so HideLine can skip a whole
 * group with one range test against a HideMeshes set. HiddenLinesDictionary keys such groups by
 * viewport ID and writes them as flat string keys that its Read reads back. HideMeshes pairs each
 * mesh with its bounding range, which prunes the face-by-face work in CreateCrossLines and is kept
 * in step by Move. HiddenEntityItem bundles one HiddenLines with five HideMeshes sets and a few
 * flags and cross-line pen values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Math;

namespace ValleLia.Drawing
{
	/// <summary>
	/// Keeps HiddenLine objects with TotalRange, the union of their ranges, which Add and Move keep
	/// current; RemoveHiddenVertex, RemoveRouteCenterLine and Restore leave it unchanged.
	/// </summary>
	[Serializable]
	public class HiddenLines
	{
		public HiddenLines()
		{
			items = new List<HiddenLine>();
		}

		public List<HiddenLine> Items { get { return items; } }
		public bool Empty { get { return (items.Count <= 0); } }

		public HiddenLines Clone()
		{
			// Each line is cloned through HiddenLine.Clone, while No and TotalRange are assigned
			// to the copy.
			HiddenLines newItem = new HiddenLines();
			newItem.No = this.No;
			newItem.TotalRange = this.TotalRange;
			foreach (HiddenLine item in items) newItem.items.Add(item.Clone());
			return newItem;
		}

		public void Add(HiddenLine item)
		{
			// Empty lines are dropped before they can widen TotalRange, and UpdateRange refreshes
			// the line's Range before it is merged.
			if (item.Empty) return;
			item.UpdateRange();
			// The first line replaces TotalRange instead of being included into it, so the union
			// starts from that line's range and not from the earlier value.
			if (items.Count <= 0) TotalRange = item.Range;
			else TotalRange.Include(item.Range);
			items.Add(item);
		}

		public void Add(HiddenLines hiddenLines)
		{
			// Unlike Add(HiddenLine), this keeps empty lines and does not call UpdateRange, so it
			// relies on each line's Range already being current.
			if (hiddenLines == null) return;
			foreach (HiddenLine item in hiddenLines.items)
			{
				if (items.Count <= 0) TotalRange = item.Range;
				else TotalRange.Include(item.Range);
				items.Add(item);
			}
		}

		public void RemoveHiddenVertex()
		{
			for (int i = 0; i < items.Count; i++)
			{
				items[i].RemoveHiddenVertex();
				// Stepping i back after RemoveAt keeps the index on the element that shifted into
				// slot i, so no line is skipped.
				if (items[i].Empty) { items.RemoveAt(i);--i; }
			}
		}

		public bool ContainsRouteCenterLine()
		{
			for (int i = 0; i < items.Count; i++)
				if (items[i].RouteCenterLine) return true;
			return false;
		}


		public void RemoveRouteCenterLine()
		{
			for(int i=0;i<items.Count;i++)
				if (items[i].RouteCenterLine) { items.RemoveAt(i); --i; }
		}

		/// <summary>
		/// Returns false at once when the mesh set is empty or its range misses TotalRange;
		/// otherwise returns true if any line reported a change.
		/// </summary>
		public bool HideLine(HideMeshes hideMeshes, bool includeRouteCenterLine, short hidePenPattern, bool onlyIn2D)
		{
			if (hideMeshes.Empty) return false;
			if (!TotalRange.Overlap(hideMeshes.Range, onlyIn2D)) return false;
			bool result = false;
			// Every eligible line is processed; the loop does not stop at the first line that
			// changed.
			foreach (HiddenLine item in items)
				if (includeRouteCenterLine || !item.RouteCenterLine)
					if (item.HideLine(hideMeshes, hidePenPattern, onlyIn2D)) result = true;
			return result;
		}

		public void Restore()
		{
			// Lines marked CrossLineProcess are removed, all others are restored, with the same
			// index step-back as RemoveHiddenVertex.
			for (int i = 0; i < items.Count; i++)
				if (items[i].CrossLineProcess) { items.RemoveAt(i); --i; }
				else items[i].Restore();
		}

		public void Move(PointF vector)
		{
			// Shifting both corners of TotalRange keeps the union correct without recomputing it
			// from the lines.
			TotalRange.Min += vector;
			TotalRange.Max += vector;
			foreach (HiddenLine item in items) item.Move(vector);
		}

		/// <summary>
		/// For each HiddenLine, consecutive vertices with the same HidePenPattern are gathered into
		/// pieces and added to at most one solid item, one hidden item and a sequence of pattern
		/// items.
		/// </summary>
		public void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			GdiItem fullLine;
			GdiItem valvavanLine;
			GdiItem pGdiItem;
			PointFArray points = new PointFArray();

			foreach (HiddenLine hiddenLine in items)
			{
				fullLine = null;
				valvavanLine = null;
				pGdiItem = null;
				PointF p;
				short oldPenPattern, newPenPattern;
				foreach (HiddenLine.Vertexs valvavanLines in hiddenLine.Items)
				{
					bool closed = valvavanLines.Closed;
					// Each run starts with pattern 0 and no points, so a first vertex whose
					// pattern is not 0 only starts a new piece and flushes nothing.
					oldPenPattern = 0;
					foreach (HiddenLine.Vertex pt in valvavanLines)
					{
						newPenPattern = pt.HidePenPattern;

						// On a pattern change the boundary vertex ends the old piece and also
						// starts the new one, e.g. patterns 0,0,-2,-2 at A,B,C,D give a hidden
						// piece A-B-C and a solid piece C-D.
						if (oldPenPattern != newPenPattern)
						{
							if (points.Count > 0)
							{
								points.Add(pt.Point);
								// Pattern -2 goes to fullLine with the line's own pen; pieces
								// flushed mid-run are always added as open.
								if (oldPenPattern == -2)		//実線
								{
									if (fullLine == null)
									{
										fullLine = new GdiItem();
										fullLine.PenColor = hiddenLine.PenColor;
										fullLine.PenWidth = hiddenLine.PenWidth;
										fullLine.PenPattern = hiddenLine.PenPattern;
										fullLine.EndCapRoundPen = hiddenLine.EndCapRound;
									}
									CurveInfo curveInfo = valvavanLines.CurveInfo;
									if (curveInfo != null) fullLine.AddCurve(curveInfo, points, false);
									else fullLine.AddPolyline(points, false);
								}
								else if (oldPenPattern == -1 || oldPenPattern == 0)
								{
									// Patterns -1 and 0 share one item marked Hide = true and
									// drawn with the line's own pen.
									if (valvavanLine == null)
									{
										valvavanLine = new GdiItem();
										valvavanLine.Hide = true;
										valvavanLine.PenColor = hiddenLine.PenColor;
										valvavanLine.PenWidth = hiddenLine.PenWidth;
										valvavanLine.PenPattern = hiddenLine.PenPattern;
										valvavanLine.EndCapRoundPen = hiddenLine.EndCapRound;
									}
									CurveInfo curveInfo = valvavanLines.CurveInfo;
									if (curveInfo != null) valvavanLine.AddCurve(curveInfo, points, false);
									else valvavanLine.AddPolyline(points, false);
								}
								else//パターンのアイテムを登録する
								{
									// Any other pattern uses an item whose PenPattern is that
									// pattern and whose width is -1; a different pattern adds the
									// pending item to drawEntity at once, so patterns 3,4,3 yield
									// three items.
									if (pGdiItem != null)
									{
										if (pGdiItem.PenPattern != oldPenPattern) { drawEntity.AddGdiItem(pGdiItem); pGdiItem = null; }
									}
									if (pGdiItem == null) { pGdiItem = new GdiItem(); pGdiItem.PenColor = hiddenLine.PenColor; pGdiItem.PenWidth =-1; pGdiItem.PenPattern = oldPenPattern; }

									CurveInfo curveInfo = valvavanLines.CurveInfo;
									if (curveInfo != null) pGdiItem.AddCurve(curveInfo, points, false);
									else pGdiItem.AddPolyline(points, false);
								}
								points.Clear();
							}
							points.Add(pt.Point);
							oldPenPattern = newPenPattern;
							// Any change, even at the first vertex, clears closed, so a closed run
							// is shut by appending its first vertex to the last piece and not
							// through the closed flag.
							closed = false;
						}
						else points.Add(pt.Point);
					}
					if (!closed && valvavanLines.Closed && valvavanLines.Count > 0)
					{
						p = valvavanLines[0].Point;
						points.Add(p);
					}
					// A lone leftover point forms no segment and is dropped.
					if (points.Count > 1)
					{
						if (oldPenPattern == -2)		//実線
						{
							if (fullLine == null)
							{
								fullLine = new GdiItem();
								fullLine.PenColor = hiddenLine.PenColor;
								fullLine.PenWidth = hiddenLine.PenWidth;
								fullLine.PenPattern = hiddenLine.PenPattern;
								fullLine.EndCapRoundPen = hiddenLine.EndCapRound;
							}
							CurveInfo curveInfo = valvavanLines.CurveInfo;
							if (curveInfo != null) fullLine.AddCurve(curveInfo, points, closed);
							else if (fullLine.EndCapRoundPen && !closed && points.Count == 2)
							{
								// An open two-point solid piece with round end caps and no curve
								// info is added as a single line instead of a polyline.
								PointF pt2 = points[1];
								PointF pt1 = points[0];
								fullLine.AddLine(pt1, pt2);
							}
							else fullLine.AddPolyline(points, closed);
						}
						else if (oldPenPattern == -1 || oldPenPattern == 0)
						{
							if (valvavanLine == null)
							{
								valvavanLine = new GdiItem();
								valvavanLine.Hide = true;
								valvavanLine.PenColor = hiddenLine.PenColor;
								valvavanLine.PenWidth = hiddenLine.PenWidth;
								valvavanLine.PenPattern = hiddenLine.PenPattern;
								valvavanLine.EndCapRoundPen = hiddenLine.EndCapRound;
							}
							CurveInfo curveInfo = valvavanLines.CurveInfo;
							if (curveInfo != null) valvavanLine.AddCurve(curveInfo, points, closed);
							else valvavanLine.AddPolyline(points, closed);
						}
						else//パターンのアイテムを登録する
						{
							if (pGdiItem != null)
							{
								if (pGdiItem.PenPattern != oldPenPattern) { drawEntity.AddGdiItem(pGdiItem); pGdiItem = null; }
							}
							if (pGdiItem == null) { pGdiItem = new GdiItem(); pGdiItem.PenColor = hiddenLine.PenColor; pGdiItem.PenWidth = -1; pGdiItem.PenPattern = oldPenPattern; }

							CurveInfo curveInfo = valvavanLines.CurveInfo;
							if (curveInfo != null) pGdiItem.AddCurve(curveInfo, points, closed);
							else pGdiItem.AddPolyline(points, closed);
						}
					}
					// Points are cleared so the next run of the same HiddenLine starts with no
					// carried-over vertices.
					points.Clear();
				}
				// The solid and hidden items collect every run of this HiddenLine and are added
				// after them, followed by the last pattern item.
				if (fullLine != null) drawEntity.AddGdiItem(fullLine);
				if (valvavanLine != null) drawEntity.AddGdiItem(valvavanLine);
				if (pGdiItem != null) drawEntity.AddGdiItem(pGdiItem);

			}
		}

		/// <summary>
		/// Reads the keys Write writes; TotalRange comes from the stored Min and Max, not from the
		/// lines read.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			reader.ReadUInt32(key + "No", ref No);
			reader.ReadPointF(key + "Min", ref TotalRange.Min);
			reader.ReadPointF(key + "Max", ref TotalRange.Max);
			items.Clear();
			int count = 0;
			reader.ReadInt32(key + "Count", ref count);
			for (int i = 0; i < count; i++)
			{
				// Each line's keys get their own prefix, e.g. key "V" gives "V0." and "V1.".
				string key4 = key + i + ".";
				HiddenLine hiddenLine = new HiddenLine();
				hiddenLine.Read(reader, key4);
				items.Add(hiddenLine);
			}
		}

		public void Write(DictionaryWriter writer, string key)
		{
			uint no = No;
			writer.WriteUInt32(key + "No", no);
			writer.WritePointF(key + "Min", TotalRange.Min);
			writer.WritePointF(key + "Max", TotalRange.Max);
			writer.WriteInt32(key + "Count", items.Count);
			for (int i = 0; i < items.Count; i++)
			{
				string key6 = key + i + ".";
				items[i].Write(writer, key6);
			}
		}

		private List<HiddenLine> items;
		/// <summary>
		/// No is carried through Clone, Read and Write.
		/// </summary>
		public uint No;
		public RangeF TotalRange;
	}

	/// <summary>
	/// Maps viewport IDs to HiddenLines groups.
	/// </summary>
	[Serializable]
	public class HiddenLinesDictionary
	{
		public HiddenLinesDictionary()
		{
			dictionary = new Dictionary<uint, HiddenLines>();
		}

		public Dictionary<uint, HiddenLines> Dictionary { get { return dictionary; } }
		public int Count { get { return dictionary.Count; } }
		public Dictionary<uint, HiddenLines>.ValueCollection Values { get { return dictionary.Values; } }

		public HiddenLines this[uint viewportID]
		{
			get
			{
				HiddenLines hiddenLines = null;
				// An unknown viewport ID yields null instead of an exception.
				if (!dictionary.TryGetValue(viewportID, out hiddenLines)) return null;
				return hiddenLines;
			}
		}

		public bool Contains(uint id) { return dictionary.ContainsKey(id); }
		/// <summary>
		/// An existing entry for the same ID is replaced.
		/// </summary>
		public void Add(uint viewportID, HiddenLines hiddenLines) { dictionary[viewportID] = hiddenLines; }
		public void Remove(uint viewportID) { dictionary.Remove(viewportID); }
		public void Clear() { dictionary.Clear(); }

		/// <summary>
		/// An independent copy (each viewport's hidden lines cloned).
		/// </summary>
		public HiddenLinesDictionary Clone()
		{
			var clone = new HiddenLinesDictionary();
			foreach (KeyValuePair<uint, HiddenLines> item in dictionary)
			{
				clone.dictionary[item.Key] = item.Value.Clone();
			}
			return clone;
		}

		/// <summary>
		/// Re-keys the viewport IDs by the table; IDs not in the table are kept.
		/// </summary>
		public void ReplaceIDs(Dictionary<uint, uint> oldToNew)
		{
			// A new dictionary is built so keys are not changed during enumeration; when two
			// entries end with the same ID, e.g. 5 mapped to 7 while 7 is kept, only one survives.
			var replaced = new Dictionary<uint, HiddenLines>();
			foreach (KeyValuePair<uint, HiddenLines> item in dictionary)
			{
				uint id;
				replaced[oldToNew.TryGetValue(item.Key, out id) ? id : item.Key] = item.Value;
			}
			dictionary = replaced;
		}

		/// <summary>
		/// The key layout Read reads: key + "Count", then per viewport key + i + "." + "ID" and its lines.
		/// </summary>
		public void Write(DictionaryWriter writer, string key)
		{
			writer.WriteInt32(key + "Count", dictionary.Count);
			int i = 0;
			foreach (KeyValuePair<uint, HiddenLines> item in dictionary)
			{
				// With key "HL" the first entry writes "HL0.ID", then "HL0.No", "HL0.Min",
				// "HL0.Max", "HL0.Count" and lines under "HL0.0."; the index follows enumeration
				// order, not the ID.
				string key2 = key + i + ".";
				writer.WriteID(key2 + "ID", item.Key);
				item.Value.Write(writer, key2);
				i++;
			}
		}

		public void Read(DictionaryReader reader, string key)
		{
			// Earlier entries are cleared first, and a repeated ID in the data overwrites the
			// entry read before it.
			dictionary.Clear();
			int count = 0;
			reader.ReadInt32(key + "Count", ref count);
			for (int i = 0; i < count; i++)
			{
				string key2 = key + i + ".";
				uint viewportID = 0;
				reader.ReadID(key2 + "ID", ref viewportID);
				HiddenLines hiddenLines = new HiddenLines();
				hiddenLines.Read(reader, key2);
				dictionary[viewportID] = hiddenLines;
			}
		}

		private Dictionary<uint, HiddenLines> dictionary;
	}


	/// <summary>
	/// Holds meshes with their bounding ranges plus Range, the union of all of them.
	/// </summary>
	public class HideMeshes
	{
		public HideMeshes()
		{
			items = new List<Item>();
		}

		public List<Item> Items { get { return items; } }
		public bool Empty { get { return (items.Count <= 0); } }
		public void Add(Mesh mesh)
		{
			if (mesh == null) return;
			// Null or faceless meshes are ignored; the mesh range is computed once here and later
			// only shifted by Move.
			if (mesh.Faces.Count <= 0) return;
			Item item = new Item();
			item.Mesh = mesh;
			RangeF range2 = mesh.GetRange();
			item.Range = range2;
			if (items.Count <= 0) this.Range = item.Range;
			else Range.Include(item.Range);
			items.Add(item);
		}

		public void Add(HideMeshes hideMeshes)
		{
			if (hideMeshes == null) return;
			Item item2;
			foreach (Item item in hideMeshes.items)
			{
				item2 = new Item();
				// The other set's stored Range is reused rather than recomputed from the mesh.
				item2.Mesh = item.Mesh;
				item2.Range = item.Range;
				if (items.Count <= 0) this.Range = item2.Range;
				else Range.Include(item2.Range);
				items.Add(item2);
			}
		}

		public void ResetMeshMoved()
		{
			foreach (Item item in items) item.Mesh.Moved = false;
		}

		/// <summary>
		/// Ranges always shift, but a mesh moves only while its Moved flag is false and is then
		/// flagged, so one mesh reached through several items moves once; call ResetMeshMoved
		/// before the next batch, or flagged meshes stay put while their ranges shift.
		/// </summary>
		public void Move(PointF vector)
		{
			this.Range.Min += vector;
			this.Range.Max += vector;
			Mesh mesh;
			foreach (Item item in items)
			{
				item.Range.Min += vector;
				item.Range.Max += vector;
				mesh = item.Mesh;
				if (!mesh.Moved)
				{
					mesh.Move(vector);
					item.Mesh.Moved = true;
				}
			}
		}

		/// <summary>
		/// Returns null when the two sets' ranges do not meet, otherwise a JointLine that may hold
		/// no segments.
		/// </summary>
		public JointLine CreateCrossLines(HideMeshes hideMeshes)
		{
			if (!Range.Intersects(hideMeshes.Range)) return null;
			JointLine line = new JointLine();
			PointF[] pt = new PointF[2];
			RangeF r1, r2;
			Mesh.Vertex[] vertexs1,vertexs2;
			foreach (Item item1 in items)
			{
				if (item1.Range.Intersects(hideMeshes.Range))
				{
					foreach (Item item2 in hideMeshes.items)
					{
						if (item1.Range.Intersects(item2.Range))
						{
							foreach (Mesh.Face facet1 in item1.Mesh.Faces)
							{
								vertexs1 = facet1.Vertexs;
								// A face's range is built from its first four vertices, so each
								// face must have at least four.
								r1 = new RangeF(vertexs1[0].Point, vertexs1[1].Point, vertexs1[2].Point, vertexs1[3].Point);
								if (r1.Intersects(item2.Range))
								{
									foreach (Mesh.Face facet2 in item2.Mesh.Faces)
									{
										vertexs2 = facet2.Vertexs;
										r2 = new RangeF(vertexs2[0].Point, vertexs2[1].Point, vertexs2[2].Point, vertexs2[3].Point);
										// The face ranges are tested first; the two-point array is
										// reused, and CrossLine fills both endpoints when it
										// returns true.
										if(r1.Intersects(r2) && Mesh.CrossLine(facet1, facet2, pt))
											line.AddLine(pt[0], pt[1]);
									}
								}
							}
						}
					}
				}
			}
			return line;
		}

		#region クラス

		/// <summary>
		/// A mesh together with the range taken when it was added and shifted by Move.
		/// </summary>
		public class Item
		{
			public Mesh Mesh;
			public RangeF Range;
		}

		#endregion

		#region プロパティー変数

		private List<Item> items;

		public uint ID;

		public RangeF Range;			//範囲

		#endregion
	}

	/// <summary>
	/// The getters return the instances created in the constructor and have no setters, so callers
	/// fill these sets in place.
	/// </summary>
	public class HiddenEntityItem
	{
		public HiddenEntityItem()
		{
			hiddenLines = new HiddenLines();
			hideMeshes = new HideMeshes();
			gapHideMeshes = new HideMeshes();
			crossLineMeshes = new HideMeshes();
			hideMeshesInEntity = new HideMeshes();
			crossLineMeshesInEntity = new HideMeshes();
		}

		public HiddenLines HiddenLines { get { return hiddenLines; } }
		public HideMeshes HideMeshes { get { return hideMeshes; } }
		public HideMeshes GapHideMeshes { get { return gapHideMeshes; } }
		public HideMeshes CrossLineMeshes { get { return crossLineMeshes; } }
		public HideMeshes HideMeshesInEntity { get { return hideMeshesInEntity; } }
		public HideMeshes CrossLineMeshesInEntity { get { return crossLineMeshesInEntity; } }

		#region プロパティー変数
		private HiddenLines hiddenLines;
		private HideMeshes hideMeshes;
		private HideMeshes gapHideMeshes;
		private HideMeshes crossLineMeshes;
		public bool HiddenLineInEntity;
		private HideMeshes hideMeshesInEntity;
		private HideMeshes crossLineMeshesInEntity;
		public bool HiddenLineInItem;
		public short CrossLinePenColor;
		public short CrossLinePenWidth;
		public short CrossLinePenPattern;
		public bool Insulation;
		#endregion
	}
}
