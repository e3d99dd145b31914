/*
 * Keeps an ordered list of image items and passes drawing, export and range queries on to each of
 * them. Add drops null entries, whether they are given alone or inside another collection, so the
 * loops can call every item without checking. Draw and Export visit the items in list order. The
 * Contains checks need every item to pass and the Intersects checks need only one, and both answer
 * false for an empty collection.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace ValleLia.Drawing
{
	/// <summary>画像情報を管理するクラス</summary>
	public class ImageItems
	{
		/// <summary>
		/// Backing store for the items. The List property returns this same instance, so any change
		/// made through it is seen by Draw, Export and the range checks.
		/// </summary>
		private List<ImageItem> list;

		/// <summary>生成</summary>
		public ImageItems()
		{
			this.list = new List<ImageItem>();
			return;
		}

		/// <summary>情報数を参照する</summary>
		public int Count { get { int count = this.list.Count; GC.KeepAlive(this); return (count); } }

		/// <summary>リストを参照する</summary>
		public List<ImageItem> List { get { return (this.list); } }

		/// <summary>情報を追加する</summary>
		/// <param name="items">情報</param>
		public void Add(ImageItems items)
		{
			if (items != null)
			{
				// Only the references from the other collection are added, and nulls are skipped,
				// so both collections then share the same item objects.
				foreach (ImageItem item in items.list)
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
		public void Add(ImageItem item)
		{
			if (item != null)
			{
				this.list.Add(item);
				GC.KeepAlive(this);
			}
			return;
		}

		/// <summary>情報をクリアする</summary>
		public void Clear()
		{
			this.list.Clear();
			GC.KeepAlive(this);
			return;
		}

		/// <summary>図面資源に画像情報を描画する</summary>
		/// <param name="drawingResource">図面資源</param>
		public void Draw(DrawingResource drawingResource)
		{
			foreach (ImageItem item in this.list)
			{
				item.Draw(drawingResource);
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>出力資源に画像情報を出力する</summary>
		/// <param name="exportResource">出力資源</param>
		public void Export(ExportResource exportResource)
		{
			foreach (ImageItem item in this.list)
			{
				item.Export(exportResource);
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>描画範囲に含まれるかどうかを確認する</summary>
		/// <param name="angle">角度</param>
		/// <param name="range">範囲</param>
		/// <returns>含まれる場合はtrue</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool Contains(double angle, RectangleF range)
		{
			// An empty collection is reported as not contained. Otherwise the loop returns false
			// at the first item that is not inside, and true only when none fail.
			if (this.list.Count > 0)
			{
				foreach (ImageItem item in this.list)
				{
					if (!item.Contains(angle, range))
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

		/// <summary>描画範囲に含まれるかどうかを確認する</summary>
		/// <param name="range">範囲</param>
		/// <returns>含まれる場合はtrue</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool Contains(RectangleF range)
		{
			// Uses the same all-items rule as the angle overload, but asks each item without an
			// angle.
			if (this.list.Count > 0)
			{
				foreach (ImageItem item in this.list)
				{
					if (!item.Contains(range))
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

		/// <summary>描画範囲と交差するかどうかを確認する</summary>
		/// <param name="angle">角度</param>
		/// <param name="range">範囲</param>
		/// <returns>交差する場合はtrue</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool Intersects(double angle, RectangleF range)
		{
			// Returns true at the first item that crosses the range. When no item crosses it, or
			// the list is empty, the result is false.
			if (this.list.Count > 0)
			{
				foreach (ImageItem item in this.list)
				{
					if (item.Intersects(angle, range))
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

		/// <summary>描画範囲と交差するかどうかを確認する</summary>
		/// <param name="range">範囲</param>
		/// <returns>交差する場合はtrue</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool Intersects(RectangleF range)
		{
			if (this.list.Count > 0)
			{
				foreach (ImageItem item in this.list)
				{
					if (item.Intersects(range))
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
