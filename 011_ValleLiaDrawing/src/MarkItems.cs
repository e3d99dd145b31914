/*
 * Defines the abstract mark item, whose range tests also take a scale, and a collection that
 * passes drawing, export and range queries on to its marks. Subclasses supply the geometry:
 * containment and intersection against a range, optionally with an angle, and a draw range
 * computed for a given scale. The collection keeps marks in insertion order and discards null
 * entries on Add. It combines the per-mark answers: all marks must lie inside for Contains, one
 * crossing mark is enough for Intersects, and an empty collection answers false to both.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace ValleLia.Drawing
{
	/// <summary>マーク情報</summary>
	public abstract class MarkItem
	{
		/// <summary>描画範囲に含まれているかどうかを確認する</summary>
		/// <param name="angle">角度</param>
		/// <param name="range">範囲</param>
		/// <param name="scale">縮尺</param>
		/// <returns>含まれている場合はtrue</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal abstract bool Contains(double angle, RectangleF range, float scale);

		/// <summary>描画範囲に含まれているかどうかを確認する</summary>
		/// <param name="range">範囲</param>
		/// <param name="scale">縮尺</param>
		/// <returns>含まれている場合はtrue</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal abstract bool Contains(RectangleF range, float scale);

		/// <summary>描画範囲と交差しているかどうかを確認する</summary>
		/// <param name="angle">角度</param>
		/// <param name="range">範囲</param>
		/// <param name="scale">縮尺</param>
		/// <returns>交差している場合はtrue</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal abstract bool Intersects(double angle, RectangleF range, float scale);

		/// <summary>描画範囲と交差しているかどうかを確認する</summary>
		/// <param name="range">範囲</param>
		/// <param name="scale">縮尺</param>
		/// <returns>交差している場合はtrue</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal abstract bool Intersects(RectangleF range, float scale);


		/// <summary>描画範囲を取得する</summary>
		/// <param name="scale">縮尺</param>
		/// <returns>描画範囲</returns>
		internal abstract RectangleF GetDrawRange(float scale);

		/// <summary>描画範囲管理を行うかどうかを取得する</summary>
		public virtual bool EnableDrawRange
		{
			// Marks take part in draw-range handling by default. A subclass opts out by overriding
			// this to return false.
			[return: MarshalAs(UnmanagedType.U1)]
			get { return (true); }
		}

		/// <summary>図面資源に描画する</summary>
		/// <param name="drawingResource">図面資源</param>
		internal abstract void Draw(DrawingResource drawingResource);

		/// <summary>出力資源に出力する</summary>
		/// <param name="exportResource">出力資源</param>
		internal abstract void Export(ExportResource exportResource);
	}

	/// <summary>マーク情報</summary>
	public class MarkItems
	{
		/// <summary>
		/// Holds the marks in insertion order. The List property returns this same instance, so
		/// callers can change its contents directly.
		/// </summary>
		private List<MarkItem> list;

		/// <summary>生成</summary>
		public MarkItems()
		{
			this.list = new List<MarkItem>();
			return;
		}

		/// <summary>情報数を参照する</summary>
		public int Count { get { int count = this.list.Count; GC.KeepAlive(this); return (count); } }

		/// <summary>リストを参照する</summary>
		public List<MarkItem> List { get { return (this.list); } }

		/// <summary>情報を追加する</summary>
		/// <param name="items">情報</param>
		public void Add(MarkItems items)
		{
			if (items != null)
			{
				// Only the references are copied, and nulls are skipped, so both collections share
				// the same mark objects afterwards.
				foreach (MarkItem item in items.list)
				{
					if (item != null)
					{
						this.list.Add(item);
						GC.KeepAlive(this);
					}
				}
			}
			return;
		}

		/// <summary>情報を追加する</summary>
		/// <param name="item">情報</param>
		public void Add(MarkItem item)
		{
			if (item != null)
			{
				this.list.Add(item);
				GC.KeepAlive(this);
			}
			return;
		}

		/// <summary>情報を削除する</summary>
		/// <param name="item">情報</param>
		public void Remove(MarkItem item)
		{
			// List.Remove drops only the first matching reference and does nothing when the mark
			// is absent. A mark added twice must therefore be removed twice.
			this.list.Remove(item);
			GC.KeepAlive(this);
			return;
		}

		/// <summary>情報をクリアする</summary>
		public void Clear()
		{
			this.list.Clear();
			GC.KeepAlive(this);
			return;
		}

		/// <summary>図面資源に描画する</summary>
		/// <param name="drawingResource">図面資源</param>
		public void Draw(DrawingResource drawingResource)
		{
			// Marks are drawn in list order, which is the order of the Add calls unless the list
			// was changed through List.
			foreach (MarkItem item in this.list)
			{
				item.Draw(drawingResource);
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>出力資源に出力する</summary>
		/// <param name="exportResource">出力資源</param>
		public void Export(ExportResource exportResource)
		{
			foreach (MarkItem item in this.list)
			{
				item.Export(exportResource);
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>描画範囲に含まれているかどうかを確認する</summary>
		/// <param name="angle">角度</param>
		/// <param name="range">範囲</param>
		/// <param name="scale">縮尺</param>
		/// <returns>含まれている場合はtrue</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool Contains(double angle, RectangleF range, float scale)
		{
			// Every mark receives the same angle, range and scale. The result is true only when
			// the list is non-empty and no mark reports itself outside, and the first failure ends
			// the loop.
			if (this.list.Count > 0)
			{
				foreach (MarkItem item in this.list)
				{
					if (!item.Contains(angle, range, scale))
					{
						GC.KeepAlive(this);
						return (false);
					}
				}
				return (true);
			}
			GC.KeepAlive(this);
			return (false);
		}

		/// <summary>描画範囲に含まれているかどうかを確認する</summary>
		/// <param name="range">範囲</param>
		/// <param name="scale">縮尺</param>
		/// <returns>含まれている場合はtrue</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool Contains(RectangleF range, float scale)
		{
			// Uses the same all-marks rule as the angle overload, with each mark asked without an
			// angle.
			if (this.list.Count > 0)
			{
				foreach (MarkItem item in this.list)
				{
					if (!item.Contains(range, scale))
					{
						GC.KeepAlive(this);
						return (false);
					}
				}
				return (true);
			}
			GC.KeepAlive(this);
			return (false);
		}

		/// <summary>描画範囲と交差しているかどうかを確認する</summary>
		/// <param name="angle">角度</param>
		/// <param name="range">範囲</param>
		/// <param name="scale">縮尺</param>
		/// <returns>交差している場合はtrue</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool Intersects(double angle, RectangleF range, float scale)
		{
			// Returns true at the first mark that crosses the range. The result is false when none
			// does or the list is empty.
			if (this.list.Count > 0)
			{
				foreach (MarkItem item in this.list)
				{
					if (item.Intersects(angle, range, scale))
					{
						GC.KeepAlive(this);
						return (true);
					}
				}
				return (false);
			}
			GC.KeepAlive(this);
			return (false);
		}

		/// <summary>描画範囲と交差しているかどうかを確認する</summary>
		/// <param name="range">範囲</param>
		/// <param name="scale">縮尺</param>
		/// <returns>交差している場合はtrue</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool Intersects(RectangleF range, float scale)
		{
			// Uses the same any-mark rule, asked without an angle.
			if (this.list.Count > 0)
			{
				foreach (MarkItem item in this.list)
				{
					if (item.Intersects(range, scale))
					{
						GC.KeepAlive(this);
						return (true);
					}
				}
				return (false);
			}
			GC.KeepAlive(this);
			return (false);
		}
	}
}
