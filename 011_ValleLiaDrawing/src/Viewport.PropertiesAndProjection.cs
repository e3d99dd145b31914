/*
 * Answers a viewport's geometric and display questions: it converts points between model and paper
 * space with `toPaperMatrix`, `toModelMatrix`, `Scale` and `Offset`, and derives clip, margin and
 * fit rectangles from `Range`. It decides whether entities, floors and viewport names are shown,
 * snaps points to a grid whose pitch adapts to zoom, and trims lines against margins and hollow
 * edges. `ID`, `Layout.ID` and the clip are shared state that external-reference drawing rewrites.
 * `BeginExternal` changes them and takes a lock on `externalBackup`, so `EndExternal` must follow
 * on the same thread to restore them and release the lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using PointF = ValleLia.Math.PointF;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Drawing
{
	public partial class Viewport : IDrawingSurface
	{
		/// <summary>
		/// Only the low four bits of `ID` are read back, so a value of 3 stored by the setter
		/// (giving `ID` 0x80000023) returns 3, while values above 15 lose their upper bits. The
		/// setter replaces the whole `ID` with the value ORed with a fixed mask; that mask includes
		/// the high bit that `CloneForExternal` and `BeginExternal` also set.
		/// </summary>
		public int ViewportBarNo
		{
			get
			{
				int result = (int)(ID & 0x0000000F);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				ID = (uint)(value | 0x80000020);
				GC.KeepAlive(this);
			}
		}

		public bool IsPreviewViewport
		{
			// `MarshalAs(U1)` makes the bool cross interop as a single byte; the same attribute
			// recurs on the other bool members.
			[return: MarshalAs(UnmanagedType.U1)]
			get { return (ID == PreviewViewportID); }
		}

		/// <summary>
		/// ビューに床高線を引くことができるか。
		/// </summary>
		public bool CanDrawFloorHeightLine
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Both checks compare doubles exactly, so an elevation of 89.999 or a rotation of
				// 90.0001 is rejected.
				if (this.view.Elevation != 90d)
				{
					return false;
				}

				// Ｘ軸を中心軸として回転されたビューか。
				double rotate = this.view.Rotate;
				if (rotate == 0d || rotate == 180d || rotate == 90d || rotate == -90d)
				{
					// Ｘ軸を中心軸として回転されたビュー
				}
				else
				{
					// 特定回転方向以外
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Setting the clip through this property is what rebuilds `clipBox` from the clip's flags
		/// and boxes; null clears both. Code that swaps clips therefore assigns through `Clip`
		/// rather than the field so the two stay in step.
		/// </summary>
		public ViewportClip Clip
		{
			get { return clip; }
			set
			{
				clip = value;
				if (value != null)
				{
					ViewportClipBox box = new ViewportClipBox();
					clipBox = box;
					box.IsCheckClipByBasePoint = value.IsCheckClipByBasePoint;
					clipBox.IsFrameCut = value.FrameCut;
					bool excludeTop;
					bool excludeBottom = value.ExcludeBottom;
					excludeTop = value.ExcludeTop;
					clipBox.SetBoxes(value.GetBoxes(), excludeTop, excludeBottom);
				}
				else
				{
					clipBox = null;
				}
			}
		}

		public ViewportClipBox ClipBox
		{
			get { return clipBox; }
		}

		/// <summary>
		/// Draws box number index of the clip (0 the main box, then the sub boxes, as GetBoxItems
		/// lists them) as a rubber band.
		/// </summary>
		public void DrawClipRubber(DrawingResource drawingResource, int index)
		{
			// A null clip or an out-of-range index draws nothing and raises no error.
			var items = clip != null ? clip.GetBoxItems() : null;
			if (items != null && 0 <= index && index < items.Count)
			{
				var rubber = new RubberOfClipBox { Visible = true };
				rubber.SetBox(items[index].Box);
				rubber.DrawRubber(drawingResource);
			}
		}

		public bool ExistsMargin
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return ((MarginLeft > 0f) || (MarginTop > 0f) || (MarginRight > 0f) || (MarginBottom > 0f)); }
		}

		/// <summary>
		/// Margins are first clamped to zero or more. On a side whose two margins together exceed
		/// the size, each margin becomes the size minus the opposite margin, clamped at zero. For
		/// example, width 10 with left 6 and right 8 gives left 2 and right 4, leaving width 4 at
		/// X+2. The bottom margin, not the top one, shifts Y.
		/// </summary>
		public RectangleF MarginRange
		{
			get
			{
				float m, g, e, b;
				float h = MarginLeft;
				if (h > 0f)
				{
					m = h;
				}
				else
				{
					m = 0f;
				}
				h = m;
				float s = MarginTop;
				if (s > 0f)
				{
					g = s;
				}
				else
				{
					g = 0f;
				}
				s = g;
				float z = MarginRight;
				if (z > 0f)
				{
					e = z;
				}
				else
				{
					e = 0f;
				}
				float y = MarginBottom;
				if (y > 0f)
				{
					b = y;
				}
				else
				{
					b = 0f;
				}

				RectangleF range = Range;
				if (range.Width < e + m)
				{
					// `x` and `w` are both computed from the clamped left and right values before
					// either is overwritten.
					float x = (float)(range.Width - e);
					float w = (float)(range.Width - m);
					if (x > 0f)
					{
						h = x;
					}
					else
					{
						h = 0f;
					}
					if (w > 0f)
					{
						e = w;
					}
					else
					{
						e = 0f;
					}
				}

				if (range.Height < b + s)
				{
					float v = (float)(range.Height - b);
					// `t` uses the clamped top before `s` is replaced, matching the width case.
					float t = (float)(range.Height - s);
					if (v > 0f)
					{
						s = v;
					}
					else
					{
						s = 0f;
					}
					if (t > 0f)
					{
						b = t;
					}
					else
					{
						b = 0f;
					}
				}
				range.Width = (float)(range.Width - (e + h));
				range.Height = (float)(range.Height - (b + s));
				range.X = (float)(range.X + h);
				range.Y = (float)(range.Y + b);
				GC.KeepAlive(this);
				return range;
			}
		}

		/// <summary>
		/// Removes `Offset`, which is the shift `PointToPaper` adds, so the margin rectangle is
		/// expressed relative to the viewport's own origin.
		/// </summary>
		public RectangleF DrawMarginRange
		{
			get
			{
				RectangleF marginRange = MarginRange;
				Point offset = Offset;
				marginRange.Offset((float)-offset.X, (float)-offset.Y);
				GC.KeepAlive(this);
				return marginRange;
			}
		}

		public bool CommonTopPlane
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return (view.Elevation == 0d); }
		}

		/// <summary>
		/// 対象図面のマスク
		/// </summary>
		public FloorMask FloorMask
		{
			get { return floorMask; }
		}

		/// <summary>
		/// ビューポートバー外部参照図面のマスク
		/// </summary>
		public ExternalFloorMask ExternalFloorMask
		{
			get { return externalFloorMask; }
		}

		/// <summary>
		/// ビューポートバー外部参照図面画層階条件
		/// </summary>
		public FloorMask ExternalGroupFloorMask
		{
			get { return externalGroupFloorMask; }
		}

		/// <summary>
		/// ビューポートバー外部参照図面ビューポート毎有様存在図層状態
		/// </summary>
		public ExternalDoubleSingleStatus ExternalDoubleSingleStatus
		{
			get { return externalDoubleSingleStatus; }
		}

		public ExternalArchiBaseLineSettings ExternalArchiBaseLineSettings
		{
			get { return externalArchiBaseLineSettings; }
		}

		/// <summary>
		/// 何かの詳細が変更されたか。
		/// </summary>
		public bool IsAnyUpdateDrawEntity
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// `Layout` must not be null here. The result is true when any update flag is set
				// on either the layout or this viewport.
				var layout = this.Layout;
				return (layout.UpdateDrawEntity || layout.UpdateDrawEntityByLayer || layout.UpdateDrawEntityByEntity
					|| this.UpdateDrawEntity || this.UpdateDrawEntityByLayer);
			}
		}

		/// <summary>
		/// Between `BeginExternal` and `EndExternal`, `externalBackup` holds the `ID` from before
		/// the high bit was set, so this returns that saved value. Outside that window the backup
		/// is 0 and the current `ID` is returned.
		/// </summary>
		public uint OriginalID
		{
			get
			{
				uint result = externalBackup.ViewportID;
				if (result != 0)
				{
					return result;
				}
				return this.ID;
			}
		}

		/// <summary>
		/// ビュー（ビューポート）クリップロジカルサイズ座標＋ビュー（ビューポート）クリップロジカルサイズ座標を包括するポリゴン
		/// 何もない場合は空。
		/// </summary>
		public Point2DArrayArray RangeEdgeWithHollowEdgeArray
		{
			// A new container is built on each call; it is empty when the field is null, and
			// otherwise holds the field's contents added through `Add`.
			get
			{
				Point2DArrayArray result = new Point2DArrayArray();
				Point2DArrayArray rangeEdgeWithHollowEdge = rangeEdgeWithHollowEdgeArray;
				if (rangeEdgeWithHollowEdge != null)
				{
					result.Add(rangeEdgeWithHollowEdge);
				}
				GC.KeepAlive(this);
				return result;
			}
		}

		public Point2DArrayArray HollowEdgeArray
		{
			get
			{
				Point2DArrayArray result = new Point2DArrayArray();
				Point2DArrayArray hollowEdgeArray = this.hollowEdgeArray;
				if (hollowEdgeArray != null)
				{
					result.Add(hollowEdgeArray);
				}
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// マージンを太い線種で表示するか。
		/// </summary>
		public bool IsShowMarginTriangle
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Always false, so margins are never drawn with the heavy line style.
				return false;
			}
		}

		/// <summary>
		/// Scale の逆数
		/// </summary>
		public double ScaleDenominator
		{
			get
			{
				// Rounded to three decimals: `Scale` 0.01 gives 100 and `Scale` 0.003 gives
				// 333.333; a `Scale` of 0 yields positive infinity.
				double result = System.Math.Round(1d / this.Scale, 3);
				System.GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// ビューポートの名称インスタンスを取得します。
		/// </summary>
		public PrintViewportNameData PrintViewportName
		{
			get
			{
				// The name data is created on first read and the same instance is returned
				// afterwards.
				if (this.printViewportNameData == null)
				{
					this.printViewportNameData = new PrintViewportNameData();
				}

				return this.printViewportNameData;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool ContainsClipRange(System.Drawing.PointF point)
		{
			// `RectangleF.Contains` excludes the right and bottom edges, so a point exactly on
			// them is outside.
			bool result = Range.Contains(point);
			GC.KeepAlive(this);
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IntersectsClipRange(RectangleF range)
		{
			bool result = Range.IntersectsWith(range);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// ビューポートのクローンを作成し、 外部参照用にクリップを調整する。
		/// ビューポートの展開状態がIDに反映されるため、 レイアウトも Clone して、 ID を設定する。
		/// </summary>
		/// <param name="ersItem">外部参照している図面の外部参照設定</param>
		/// <returns>外部参照用に調整したビューポート</returns>
		public Viewport CloneForExternal(Viewport baseViewport, ExternalReferenceSetting.Item ersItem)
		{
			// The copy's `ID` and `Layout` are changed, and `this` keeps its own values; the clip
			// boxes are moved on a `Clone()`, so the clip object read from the copy is left
			// unmoved.
			Viewport result = new Viewport(this);

			// レイアウトを展開
			result.ID |= 0x80000000;

			if (result.Layout != null)
			{
				result.Layout = result.Layout.CloneForExternal();
			}

			ViewportClip clip = result.clip;
			if (clip != null)
			{
				ViewportClip newClip = clip.Clone();
				// Moving the boxes by the negated reference base point puts the clip into the
				// referenced drawing's coordinates. Assigning through `Clip` rebuilds the copy's
				// `clipBox` to match.
				Point point = -ersItem.BasePoint;
				newClip.MoveBoxes(point);
				result.Clip = newClip;
			}

			result.ExternalBaseViewport = baseViewport;
			result.ExternalBaseViewportUseOriginalClip = ersItem.ReferenceViewportUseOriginalClip;
			result.ExternalBaseViewportReferLayer = ersItem.ReferenceViewportReferLayer;
			result.ExternalBaseViewportReferDesign = ersItem.ReferenceViewportReferDesign;
			result.ExternalBaseViewportUsedInCG = ersItem.ReferenceViewportUsedInCG;
			result.ExternalBaseViewportShowEmergencyLightRange = ersItem.ReferenceViewportShowEmergencyLightRange;

			GC.KeepAlive(this);

			return result;
		}

		/// <summary>
		/// ビューポートの外部参照用処理開始
		/// </summary>
		/// <param name="baseViewport">ビューポートバーの図面上のビュー</param>
		/// <param name="ersItem">外部参照している図面の外部参照設定</param>
		public void BeginExternal(Viewport baseViewport, ExternalReferenceSetting.Item ersItem)
		{
			// The lock on `externalBackup` is held until `EndExternal` exits it. Because
			// `Monitor.Exit` must run on the thread that entered, both calls must happen on one
			// thread. `Layout` must be non-null, since its `ID` is saved and changed here.
			Monitor.Enter(externalBackup);
			externalBackup.ViewportID = ID;
			externalBackup.LayoutID = this.Layout.ID;
			externalBackup.Clip = clip;

			// ビューポートを展開
			ID |= 0x80000000;
			this.Layout.ID |= 0x80000000;

			// The original clip was saved above and is not moved; only a clone is shifted and
			// installed, so `EndExternal` can put the saved object back.
			ViewportClip currentClip = this.clip;
			if (currentClip != null)
			{
				ViewportClip newClip = currentClip.Clone();
				Point point = -ersItem.BasePoint;
				newClip.MoveBoxes(point);
				this.Clip = newClip;
			}

			this.ExternalBaseViewport = baseViewport;
			this.ExternalBaseViewportUseOriginalClip = ersItem.ReferenceViewportUseOriginalClip;
			this.ExternalBaseViewportReferLayer = ersItem.ReferenceViewportReferLayer;
			this.ExternalBaseViewportReferDesign = ersItem.ReferenceViewportReferDesign;
			this.ExternalBaseViewportUsedInCG = ersItem.ReferenceViewportUsedInCG;
			this.ExternalBaseViewportShowEmergencyLightRange = ersItem.ReferenceViewportShowEmergencyLightRange;
		}

		/// <summary>
		/// ビューポートの外部参照用処理終了
		/// </summary>
		public void EndExternal()
		{
			ExternalBackup backup = this.externalBackup;
			ID = backup.ViewportID;
			this.Layout.ID = backup.LayoutID;
			// Restoring through the `Clip` property also rebuilds `clipBox` from the saved clip,
			// or clears it if that clip was null.
			this.Clip = externalBackup.Clip;
			this.ExternalBaseViewport = null;
			// Resetting the saved `ViewportID` to 0 makes `OriginalID` fall back to the current
			// `ID` again.
			externalBackup.ViewportID = 0;
			externalBackup.LayoutID = 0;
			externalBackup.Clip = null;
			Monitor.Exit(externalBackup);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 詳細が現ビューポートで表示対象となるか。（クリップ範囲対象）
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsDisplayEntity(uint externalID, uint entityID)
		{
			RectangleF range = default(RectangleF);
			return GetDisplayEntityRange(externalID, entityID, ref range);
		}

		/// <summary>
		/// 詳細が現ビューポートで表示対象となるか。（クリップ範囲対象）
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetDisplayEntityRange(uint externalID, uint entityID, ref RectangleF range)
		{
			// External entities are searched in every list whose setting ID matches, with no early
			// exit, so when several lists match, the last one's result is used.
			DrawEntity instance = null;
			if (externalID == 0)
			{
				instance = entities.Find(entityID);
			}
			else
			{
				foreach (ExternalDrawEntities externalDrawEntities in externalDrawEntitiesList)
				{
					if (externalDrawEntities.SettingItem.ID == externalID)
					{
						instance = externalDrawEntities.DrawEntities.Find(entityID);
					}
				}
			}

			// 詳細取得
			if (instance == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			// 詳細範囲取得
			if (!instance.GetDrawRange(1f, ref range))
			{
				GC.KeepAlive(this);
				return false;
			}

			double top = range.Y;
			range.Y = (float)-(range.Height + top);
			Point offset = Offset;
			range.Offset((float)offset.X, (float)offset.Y);
			RectangleF clipRange = default(RectangleF);

			// 詳細が現ビューポートで表示対象となるか判定
			if (!instance.MarginClip)
			{
				// 通常クリップ
				clipRange = Range;
			}
			else
			{
				// マージンありクリップ
				clipRange = MarginRange;
			}

			// `RectangleF.Intersect` leaves an empty rectangle when there is no overlap, which is
			// caught below. On success, `range` holds the overlap, and the caller sees it even if
			// the final test fails.
			range.Intersect(clipRange);
			if ((range.Width == 0f) && (range.Height == 0f))
			{
				GC.KeepAlive(this);
				return false;
			}

			Point point = Offset;
			Point point2 = Offset;
			// The clip rectangle is shifted back by `-Offset`, so the entity's own intersection
			// test runs without the offset.
			clipRange.Offset((float)-point2.X, (float)-point.Y);

			bool result = instance.Intersects(clipRange, 1f);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 対象フロアが表示対象であるか。
		/// </summary>
		/// <param name="externalID">外部参照ID（対象図面なら0）</param>
		/// <param name="layerID">適合層ID</param>
		/// <param name="floorName">対象フロア名称</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsDisplayFloor(uint externalID, uint layerID, string floorName)
		{
			// 対象図面がマスク対象である層であり、対象フロアのフロアマスク条件でマスクされていないか。
			bool result = true;
			// For an external reference with no registered mask, the floor is treated as shown.
			if (externalID == 0)
			{
				result = floorMask.IsDisplay(layerID, floorName);
			}
			else
			{
				FloorMask mask = externalFloorMask.FindMask(externalID);
				if (mask != null)
				{
					result = mask.IsDisplay(layerID, floorName);
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 表示のフィット範囲を取得する。
		/// </summary>
		/// <param name="scale">CG線を測る基準にする拡大率</param>
		/// <param name="offsetRatio">図面範囲に対して取得範囲に指定した値分オフセットを設ける。（0.5で図面範囲から上下左右に半分の大きさのオフセットを設ける。一般的に約1 で使用する。）</param>
		/// <param name="range">取得した範囲</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetFitRange(float scale, float offsetRatio, ref RectangleF range)
		{
			bool result = false;
			RectangleF tempRange = default(RectangleF);
			// The main entities' fit range seeds the result. Each external entity set's range is
			// moved by its base point, converted to paper and scaled, with Y negated, and then
			// unioned in. If nothing reports a range, `range` is left as passed and false is
			// returned.
			if (entities.GetFitRange(scale, ref tempRange))
			{
				range = tempRange;
				result = true;
			}
			RectangleF a;
			foreach (ExternalDrawEntities externalDrawEntities in externalDrawEntitiesList)
			{
				if (externalDrawEntities.DrawEntities.GetFitRange(scale, ref tempRange))
				{
					Point point = externalDrawEntities.SettingItem.BasePoint * toPaperMatrix * Scale;
					PointF pointF = point;
					float y = -pointF.Y;
					tempRange.Offset(pointF.X, y);
					if (result)
					{
						a = RectangleF.Union(range, tempRange);
						range = a;
					}
					else
					{
						range = tempRange;
						result = true;
					}
				}
			}

			// 標示のフィット範囲にオフセットを設ける。
			if (result)
			{
				// The union is first mirrored in Y, then grown by `offsetRatio` in each direction.
				// For example, W 10 and H 4 at (0,0) with ratio 1 becomes Y -4, then W 20, H 8, X
				// -5, Y -6.
				double y2 = range.Y;
				range.Y = (float)-(range.Height + y2);
				double height = (double)range.Width * offsetRatio;
				range.Width = (float)(range.Width + height);
				double height2 = (double)range.Height * offsetRatio;
				range.Height = (float)(range.Height + height2);
				double x = range.X;
				double halfRatio = offsetRatio * 0.5;
				// The shift is half of the growth, so the enlarged range stays centred on the
				// original one.
				range.X = (float)(x - height * 0.5);
				double flippedY = range.Y;
				range.Y = (float)(flippedY - height2 * 0.5);
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 表示のフィット範囲を取得する。
		/// </summary>
		/// <param name="scale">CG線を測る基準にする拡大率</param>
		/// <param name="offsetRatio">図面範囲に対して取得範囲に指定した値分オフセットを設ける。（0.5で図面範囲から上下左右に半分の大きさのオフセットを設ける。一般的に約1 で使用する。）</param>
		/// <param name="range">取得した範囲</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetFitRangeForViewportBar(float scale, float offsetRatio, ref RectangleF range)
		{
			bool result = false;
			RectangleF tempRange = default(RectangleF);
			// Uses each entity set's viewport-bar fit range, with the same base-point offset,
			// union, Y mirror and growth as `GetFitRange`.
			if (entities.GetFitRangeForViewportBar(scale, ref tempRange))
			{
				range = tempRange;
				result = true;
			}
			RectangleF a;
			foreach (ExternalDrawEntities externalDrawEntities in externalDrawEntitiesList)
			{
				if (externalDrawEntities.DrawEntities.GetFitRangeForViewportBar(scale, ref tempRange))
				{
					Point point = externalDrawEntities.SettingItem.BasePoint * toPaperMatrix * Scale;
					PointF pointF = point;
					float y = -pointF.Y;
					tempRange.Offset(pointF.X, y);
					if (result)
					{
						a = RectangleF.Union(range, tempRange);
						range = a;
					}
					else
					{
						range = tempRange;
						result = true;
					}
				}
			}

			// 標示のフィット範囲にオフセットを設ける。
			if (result)
			{
				double y2 = range.Y;
				range.Y = (float)(-(range.Height + y2));
				double height = (double)range.Width * offsetRatio;
				range.Width = (float)(range.Width + height);
				double height2 = (double)range.Height * offsetRatio;
				range.Height = (float)(range.Height + height2);
				double x = range.X;
				double halfRatio = offsetRatio * 0.5;
				range.X = (float)(x - height * 0.5);
				double flippedY = range.Y;
				range.Y = (float)(flippedY - height2 * 0.5);
			}
			else
			{
				// 有様が無い場合は、詳細線のみ。
				result = GetFitRange(scale, offsetRatio, ref range);
			}

			return result;
		}

		public int GetDrawEntityCount()
		{
			// Counts the main entities plus every external entity set.
			int entityCount = entities.Count;
			foreach (ExternalDrawEntities externalDrawEntities in externalDrawEntitiesList)
			{
				entityCount += externalDrawEntities.DrawEntities.Count;
			}
			GC.KeepAlive(this);
			return entityCount;
		}

		/// <summary>
		/// This is `PointToPaper` in reverse order: remove `Offset`, divide by `Scale`, then apply
		/// `toModelMatrix`.
		/// </summary>
		public Point PointToModel(Point point)
		{
			Point offset = Offset;
			point -= offset;
			point /= Scale;
			point *= toModelMatrix;

			GC.KeepAlive(this);
			return point;
		}

		public Point PointToPaper(Point point)
		{
			// Paper position = model point × `toPaperMatrix` × `Scale` + `Offset`. For example,
			// `Scale` 0.01 and `Offset` (100,50) send a transformed point (200,300) to (102,53).
			point *= toPaperMatrix;
			point *= Scale;

			Point offset = Offset;
			point += offset;

			GC.KeepAlive(this);
			return point;
		}

		/// <summary>
		/// Vectors take only the matrix; `Scale` and `Offset` are not applied.
		/// </summary>
		public Point VectorToModel(Point vector)
		{
			vector *= toModelMatrix;
			GC.KeepAlive(this);
			return vector;
		}

		public Point VectorToPaper(Point vector)
		{
			vector *= toPaperMatrix;
			GC.KeepAlive(this);
			return vector;
		}

		/// <summary>
		/// 指定ビュー上の指定点をビューに垂直な任意点から任意面へ垂直投影した時のその任意点を返す。
		/// </summary>
		public Point ProjectPoint(Point basePoint, Point point)
		{
			Point normal = Normal;
			Point result = Plane.Project(basePoint, normal, point);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 指定ビュー上の指定点を基準面の法線に垂直な任意点から基準面へ垂直投影した時のその任意点を返す。
		/// </summary>
		public Point ProjectPointToBasePlane(Point basePoint, Point point)
		{
			Point basePlaneNormal = BasePlaneNormal;
			Point result = Plane.Project(basePoint, basePlaneNormal, point);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 指定ビュー上の指定点を基準面の法線に垂直な指定点方向に投影した任意点から、任意面へ垂直投影した時のその任意点を返す。
		/// </summary>
		public Point ProjectPointToBasePlaneOnPaper(Point basePoint, Point point)
		{
			// Both the base-plane normal and the view normal are passed to `Plane.Project`; the
			// other two projection methods pass a single normal.
			Point normal = Normal;
			Point basePlaneNormal = BasePlaneNormal;
			Point result = Plane.Project(basePoint, basePlaneNormal, point, normal);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 指定の間隔でポイントをグリッドスナップする。
		/// </summary>
		/// <param name="point">スナップしたい開始点</param>
		/// <param name="scale">基点に対して現在のスケール</param>
		/// <returns>丸められた開始点</returns>
		public Point ReviseOnGrid(Point point, double scale)
		{
			// The point is moved relative to `GridOrigin` before rounding and moved back
			// afterwards. The component along the view's base axis is given a pitch of 0, and any
			// other axis value skips rounding.
			double gridPitch = GetGridPitch(scale);
			point -= GridOrigin;
			View.Axis baseAxis = view.BaseAxis;
			GC.KeepAlive(this);
			switch (baseAxis)
			{
				case View.Axis.X:
					point.Revise(0d, gridPitch, gridPitch);
					break;
				case View.Axis.Y:
					point.Revise(gridPitch, 0d, gridPitch);
					break;
				case View.Axis.Z:
					point.Revise(gridPitch, gridPitch, 0d);
					break;
			}
			point += GridOrigin;
			GC.KeepAlive(this);
			return point;
		}

		/// <summary>
		/// 指定点からビューに垂直な線に引いた垂線の交点
		/// </summary>
		/// <param name="s">始点</param>
		/// <param name="e">終点</param>
		/// <param name="p">指定点</param>
		public Point ProjectPointToLine(Point s, Point e, Point p)
		{
			// All three points go to paper space, so the projection in `Line.ProjectXY` is done in
			// the paper XY plane. The result is then brought back with `toModelMatrix`.
			Point xY = s;
			xY *= toPaperMatrix;
			GC.KeepAlive(this);
			Point point = e;
			point *= toPaperMatrix;
			GC.KeepAlive(this);
			Point p2 = p;
			p2 *= toPaperMatrix;
			GC.KeepAlive(this);
			Point value = Line.ProjectXY(xY, point, p2);
			value *= toModelMatrix;
			GC.KeepAlive(this);
			Point result = value;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 指定ビューのZ軸ベクトルを修正できるか
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsEnableZVectorRevise()
		{
			View.Axis baseAxis = view.BaseAxis;
			GC.KeepAlive(this);
			if (baseAxis != View.Axis.Z)
			{
				return false;
			}
			double elevation = view.Elevation;
			// Requires a Z base axis and an elevation from `TriangleToViewEdge` to 170, both ends
			// inclusive.
			if (elevation >= TriangleToViewEdge && elevation <= 170d)
			{
				return true;
			}
			return false;
		}

		/// <summary> 
		/// 与えられた拡大率に適正なグリッドピッチを算出して返す。 
		/// </summary> 
		/// <param name="scale">拡縮処理を行う拡大率、相対値</param>
		public double GetGridPitch(double scale)
		{
			// `scoopPitch` is the smallest allowed on-paper spacing: 8 divided by the relative
			// zoom, so zoom 2 gives 4. A non-positive `GridPitch` disables the grid by returning
			// 0.
			double scoopPitch = 8d / scale;
			double gridPitch = GridPitch;
			if (gridPitch <= 0)
			{
				return 0d;
			}

			double otherDistance;
			// One grid step along each base-plane axis is converted to paper and flattened to Z 0.
			// `val` keeps the smaller of the two `Line.Distance` results, and a zero value means
			// the grid collapses, so 0 is returned.
			Point p = BasePlaneVectorOnPaper * (this.Scale * gridPitch);
			Point p2 = BasePlaneYVectorOnPaper * (this.Scale * gridPitch);
			p.Z = 0d;
			p2.Z = 0d;

			double val = Line.Distance(Point.Empty, p, p2);
			otherDistance = Line.Distance(Point.Empty, p2, p);
			if (otherDistance < val)
			{
				val = otherDistance;
			}

			if (val == 0)
			{
				GC.KeepAlive(this);
				return 0d;
			}

			if (val < scoopPitch)
			{
				// The pitch and its on-paper spacing grow together by `TriangleToViewEdge` until
				// the spacing reaches `scoopPitch`. The pitch is then refined to a fifth, or
				// failing that to a half, when the finer spacing still meets `scoopPitch`.
				do
				{
					gridPitch *= TriangleToViewEdge;
					val *= TriangleToViewEdge;
				}
				while (val < scoopPitch);
				if (val / 5d >= scoopPitch)
				{
					gridPitch /= 5d;
				}
				else if (val * 0.5 >= scoopPitch)
				{
					gridPitch *= 0.500;
				}
			}

			return gridPitch;
		}

		/// <summary>
		/// 指定共有ビューポートリスト名称の名前であったときに、このビューポートに出力するか。
		/// </summary>
		/// <param name="sharedNames">共有のビューポートリスト名称</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsDrawViewportName(string name, string[] sharedNames)
		{
			// The checks run in a fixed order. An empty name always draws, and the common
			// top-plane name depends only on elevation 0, even when it is also listed in
			// `ViewportNames`. After that come this viewport's `Name`, the shared names, and
			// finally `ViewportNames`.
			if (string.IsNullOrEmpty(name))
			{
				GC.KeepAlive(this);
				return true;
			}

			if (name == CommonTopPlaneName)
			{
				GC.KeepAlive(this);
				return (view.Elevation == 0d);
			}

			if (name == Name)
			{
				GC.KeepAlive(this);
				return true;
			}

			if (sharedNames != null)
			{
				for (int i = 0; i < sharedNames.Length; i++)
				{
					// This compares the entries of sharedNames with the name argument.
					if (sharedNames[i] == name)
					{
						return true;
					}
				}
			}
			string[] viewportNames = ViewportNames;
			if (viewportNames != null)
			{
				foreach (string text in viewportNames)
				{
					if (text == name)
					{
						return true;
					}
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 指定ビューポートリスト名称の名前であったときに、このビューポートに出力するか。
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsDrawViewportName(string name)
		{
			return IsDrawViewportName(name, null);
		}

		/// <summary>
		/// 指定X,Ysp点がマージンの範囲かどうか。
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsMarginArea(PointF point)
		{
			// A point counts as margin only when it is inside `Range` and outside `MarginRange`;
			// with no margins the two rectangles coincide, so this returns false.
			if (!Range.Contains(point))
			{
				GC.KeepAlive(this);
				return false;
			}
			RectangleF marginRange = MarginRange;
			bool result = !marginRange.Contains(point);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 指定点が多角形クリップの外側にあるか。
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsPolygonClipOut(PointF point)
		{
			// `PolygonClip` holds fractions of `Range`: with `Range` (10,20,100,50), the vertex
			// (0.5,1) maps to (60,70). Fewer than three vertices means no polygon clip, so nothing
			// is reported as outside.
			if (PolygonClip != null && PolygonClip.Length >= 3)
			{
				Point2DArray polygon = new Point2DArray();
				for (int i = 0; i < PolygonClip.Length; i++)
				{
					double yOnPaperToModel = Range.Height * PolygonClip[i].Y;
					double y = Range.Y + yOnPaperToModel;
					double xOnPaperToModel = Range.Width * PolygonClip[i].X;
					Point2D polygonPoint = new Point2D(Range.X + xOnPaperToModel, y);
					polygon.Add(polygonPoint);
				}

				double yOnPaperToModelMaybe = point.Y;
				Point2D point2D = new Point2D(point.X, yOnPaperToModelMaybe);
				bool result = !polygon.AlternateContains(point2D);
				GC.KeepAlive(this);
				return result;
			}
			return false;
		}

		/// <summary>
		/// クリップ領域図面の減法エッジ(描画マスクエッジ)を含んでいるか。
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool ContainsHollowEdges(PointF point)
		{
			// Returns true when any hollow-edge rectangle contains the point; an empty list gives
			// false.
			foreach (RectangleF item in hollowEdgeList)
			{
				if (item.Contains(point))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		public Line? GetExcludedMarginLine(Line line)
		{
			// Without margins the line is returned unchanged. Otherwise its endpoints are clipped
			// in paper space against `MarginRange`, and null is returned when `Calc.GetClipLine`
			// reports no part inside.
			if (ExistsMargin)
			{
				Point p = PointToPaper(line.S);
				Point p2 = PointToPaper(line.E);
				System.Drawing.PointF p4 = default(System.Drawing.PointF);
				System.Drawing.PointF p5 = default(System.Drawing.PointF);
				PointF p3 = p2;
				PointF start = p;
				if (Calc.GetClipLine(MarginRange, start, p3, ref p4, ref p5))
				{
					// Clipped endpoints are mapped back as fractions along the paper segment and
					// applied to the model line. For example, fractions 0.25 and 0.75 give S +
					// 0.25·(E−S) and S + 0.75·(E−S). Both use the original S and direction, so
					// changing S first does not skew E. A fraction near 0 or 1 leaves that
					// endpoint as it was.
					Point p6 = line.E - line.S;
					Point s = line.S;
					Point val = (Point)p4;
					double projectInterpolaterXY = Line.GetProjectInterpolaterXY(p, p2, val);
					if (!Calc.IsNearValue(projectInterpolaterXY, 0))
					{
						Point val2 = p6 * projectInterpolaterXY;
						Point val3 = s + val2;
						line.S = val3;
					}
					Point val4 = (Point)p5;
					double projectInterpolaterXY2 = Line.GetProjectInterpolaterXY(p, p2, val4);
					if (!Calc.IsNearValue(projectInterpolaterXY2, 1))
					{
						Point val5 = p6 * projectInterpolaterXY2;
						Point val6 = s + val5;
						line.E = val6;
					}
					Line? result = line;
					GC.KeepAlive(this);
					return result;
				}
				GC.KeepAlive(this);
				return null;
			}
			Line? result2 = line;
			GC.KeepAlive(this);
			return result2;
		}

		/// <summary>
		/// クリップ領域図面の減法エッジ(描画マスクエッジ)を含んで互いに重ならないように描画する線
		/// </summary>
		public List<Line> GetLinesNotContainsHollowEdges(Line line)
		{
			//* 減法を含まない線を取得。
			List<Line> lines = new List<Line>();

			// First collect, for each hollow-edge rectangle, the part of the line inside it.
			foreach (var hollowEdge in hollowEdgeList)
			{
				Line tempLine = default(Line);
				line.GetClipLineXY(hollowEdge, ref tempLine);
				lines.Add(tempLine);
			}

			//* 減法を含まない線にする。
			List<Line> resultOldLines = new List<Line>();
			resultOldLines.Add(line);

			// Each cut is removed from every current piece in turn; a piece for which
			// `PartialDeletionXY` returns null is kept whole. With no hollow edges, the result is
			// a list holding only the original line.
			foreach (var lineCut in lines)
			{
				List<Line> resultNewLines = new List<Line>();

				foreach (var resultLine in resultOldLines)
				{
					var result = resultLine.PartialDeletionXY(lineCut);
					if (result == null)
					{
						resultNewLines.Add(resultLine);
					}
					else
					{
						resultNewLines.AddRange(result);
					}
				}

				resultOldLines = resultNewLines;
			}

			var tempLines = resultOldLines;

			GC.KeepAlive(this);
			return tempLines;
		}

		/// <summary>
		/// マージンとビューポートサイズのリージョン（ 減法線を含むマージン領域を除いた領域）を作る。
		/// </summary>
		public Region GetShapeRegion(DrawingPanel drawingPanel)
		{
			// The region starts empty, takes `Range` in window coordinates, and then has every
			// hollow-edge rectangle excluded. The returned `Region` is a new disposable object
			// that the caller owns.
			Region result = new Region();
			result.MakeEmpty();
			Rectangle window = drawingPanel.RectangleToWindow(this.Range);
			result.Union(window);

			RectangleF clipR;
			foreach (RectangleF item in hollowEdgeList)
			{
				clipR = drawingPanel.RectangleToWindowF(item);
				result.Exclude(clipR);
			}

			GC.KeepAlive(this);
			return result;
		}
	}
}
