/*
 * Holds one paper-space layout: its viewport list, its own paper entities, an optional set of
 * external entities with their patterns, and its layer masks and print settings. It paints,
 * hit-tests and thumbnails all of these onto a DrawingResource or DrawingPanel. Most drawing
 * methods walk the viewports from the highest index down to 0, clipping away lower-index viewports
 * that are not NonBackground, so lower indices end up in front. External entities are drawn next,
 * bracketed by BeginExternalDraw and a restore of the saved patterns, and the layout's own
 * entities are drawn last. Static helpers map paper sizes to names through the "Paper" value list
 * and pack a viewport bar number into the low four bits of an ID.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ValleLia.Tools;
using ValleLia.Math;
using Matrix = System.Drawing.Drawing2D.Matrix;
using Point = System.Drawing.Point;
using PointF = ValleLia.Math.PointF;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Drawing
{
	/// <summary>
	/// Layoutのクラス
	/// </summary>
	public class Layout : IDrawingSurface
	{
		/// <summary>
		/// このLayoutをExternalLayoutObjectとして使用している数
		/// </summary>
		private int activeCount = 0;

		/// <summary>
		/// ビューポートの配列
		/// </summary>
		private ViewportList viewportList;

		/// <summary>
		/// エンティティの配列
		/// </summary>
		private DrawEntities entities;

		/// <summary>
		/// ExternalEntitie設定LayoutObject.ID
		/// </summary>
		private uint externalLayoutID = 0;

		/// <summary>
		/// ExternalEntity
		/// </summary>
		private DrawEntities externalEntities;

		/// <summary>
		/// ExternalPatterns
		/// </summary>
		private PatternsEx externalPatterns;

		/// <summary>
		/// レイヤーマスク
		/// </summary>
		private Mask layerMask;

		/// <summary>
		/// ExternalLayerマスク
		/// </summary>
		private ExternalMask externalLayerMask;

		/// <summary>
		/// ExternalGroupマスク
		/// </summary>
		private Mask externalGroupMask;

		/// <summary>
		/// レイヤー別印刷設定
		/// </summary>
		private PrintDesigns layerPrintDesigns;

		/// <summary>
		/// Externalレイヤー別印刷設定
		/// </summary>
		private ExternalPrintDesigns externalLayerPrintDesigns;

		/// <summary>
		/// Externalバックアップ用パターン
		/// </summary>
		private PatternsEx externalDrawBackupPatterns;

		/// <summary>
		/// 現在のビューポートのID
		/// </summary>
		private uint currentViewportID = 0;

		/// <summary>
		/// ビューポートバー（　非表示ビューポートが１つでも存在して場合に作成される）のID
		/// </summary>
		private const uint ViewportBarID = 0x80000010U;

		/// <summary>
		/// ID
		/// </summary>
		public uint ID = 0;

		/// <summary>
		/// Layout名
		/// </summary>
		public string Name = null;

		/// <summary>
		/// 用紙サイズ
		/// </summary>
		public SizeF Size;

		/// <summary>
		/// 用紙名
		/// </summary>
		public string PaperName = null;

		/// <summary>
		/// 印字マーク
		/// </summary>
		public int PrintMark = 0;

		/// <summary>
		/// タブの背景色
		/// </summary>
		public uint TabColor = 0;

		/// <summary>
		/// タブグループ（ブロックタブ）
		/// </summary>
		public string TabGroup = null;

		/// <summary>
		/// タブ非表示
		/// </summary>
		public bool TabHide = false;

		/// <summary>
		/// 図面要素を更新します。
		/// </summary>
		public bool UpdateDrawEntity = false;

		/// <summary>
		/// 図面要素をレイヤに従い更新する必要が有ります。
		/// </summary>
		public bool UpdateDrawEntityByLayer = false;

		/// <summary>
		/// 図面要素をエンティティに従い更新する必要が有ります。
		/// </summary>
		public bool UpdateDrawEntityByEntity = false;

		/// <summary>
		/// Viewportの外部関連図の図面要素を更新する必要が有ります。
		/// </summary>
		public bool UpdateDrawEntityOfFrameExternalReference = false;

		/// <summary>
		/// 参照中図枠ID
		/// </summary>
		public uint ReferenceSourceID = 0;

		/// <summary>
		/// プレビューレイアウトID
		/// </summary>
		public const uint PreviewLayoutID = 0x80000004;

		/// <summary>
		/// 複製するためにインスタンスを初期化します。
		/// </summary>
		/// <param name="source">複製元のインスタンス</param>
		protected Layout(Layout source)
		{
			// Assigns each field from source one by one; for members of reference type this shares
			// the object with source rather than duplicating it. CloneForExternal relies on this
			// and only changes the ID afterwards.
			activeCount = source.activeCount;
			viewportList = source.viewportList;
			entities = source.entities;
			externalLayoutID = source.externalLayoutID;
			externalEntities = source.externalEntities;
			externalPatterns = source.externalPatterns;
			layerMask = source.layerMask;
			externalLayerMask = source.externalLayerMask;
			externalGroupMask = source.externalGroupMask;
			layerPrintDesigns = source.layerPrintDesigns;
			externalLayerPrintDesigns = source.externalLayerPrintDesigns;
			externalDrawBackupPatterns = source.externalDrawBackupPatterns;
			currentViewportID = source.currentViewportID;
			// These five fields are declared further down next to their properties, but they are
			// copied here with the rest.
			createDrawEntityMode = source.createDrawEntityMode;
			drawLayers = source.drawLayers;
			externalDrawLayers = source.externalDrawLayers;
			searchPointInfo = source.searchPointInfo;
			layerThumbnail = source.layerThumbnail;
			ID = source.ID;
			Name = source.Name;
			Size = source.Size;
			PaperName = source.PaperName;
			PrintMark = source.PrintMark;
			TabColor = source.TabColor;
			TabGroup = source.TabGroup;
			TabHide = source.TabHide;
			UpdateDrawEntity = source.UpdateDrawEntity;
			UpdateDrawEntityByLayer = source.UpdateDrawEntityByLayer;
			UpdateDrawEntityByEntity = source.UpdateDrawEntityByEntity;
			UpdateDrawEntityOfFrameExternalReference = source.UpdateDrawEntityOfFrameExternalReference;
			ReferenceSourceID = source.ReferenceSourceID;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public Layout()
		{
			// A new layout starts flagged for an entity update. externalEntities,
			// externalPatterns, externalDrawBackupPatterns and searchPointInfo stay null until
			// they are set, which is why the drawing methods test externalEntities for null.
			UpdateDrawEntity = true;
			viewportList = new ViewportList();
			entities = new DrawEntities();
			layerMask = new Mask();
			externalLayerMask = new ExternalMask();
			externalGroupMask = new Mask();
			layerPrintDesigns = new PrintDesigns();
			externalLayerPrintDesigns = new ExternalPrintDesigns();
			drawLayers = new DrawLayers();
			externalDrawLayers = new ExternalDrawLayers();
		}

		/// <summary>
		/// 種類
		/// </summary>
		public virtual DrawingSurfaceType Type
		{
			get
			{
				// The property is virtual so subclasses can report another surface type; the base
				// class returns Layout.
				return DrawingSurfaceType.Layout;
			}
		}

		/// <summary>
		/// 隠線図を作成できる事を示す値を取得します。
		/// </summary>
		public virtual bool IsCreateHiddenEntity
		{
			get
			{
				// The base layout reports that it cannot build hidden-line entities; overriding
				// classes may change this.
				return false;
			}
		}

		/// <summary>
		/// 図面要素を作成する途中であるか
		/// </summary>
		public virtual bool IsNeedFlow
		{
			get
			{
				// Only the Trace and Rubber creation modes count as in progress; every other mode
				// returns false.
				return createDrawEntityMode == CreateDrawEntityMode.Trace || createDrawEntityMode == CreateDrawEntityMode.Rubber;
			}
		}

		/// <summary>
		/// 作成する図面要素のレイヤー属性
		/// </summary>
		/// <remarks>
		/// DrawingSurfaceでの図面要素の表示・非表示を決定するレイヤー属性色を作成します。
		/// </remarks>
		private DrawLayers drawLayers;
		public virtual DrawLayers DrawLayers
		{
			get
			{
				return drawLayers;
			}
		}

		/// <summary>
		/// 作成する図面要素の外部参照レイヤー属性
		/// </summary>
		/// <remarks>
		/// DrawingSurfaceでの図面要素の表示・非表示を決定するレイヤー属性色を作成します。
		/// </remarks>
		private ExternalDrawLayers externalDrawLayers;
		public virtual ExternalDrawLayers ExternalDrawLayers
		{
			get
			{
				return externalDrawLayers;
			}
		}

		/// <summary>
		/// 変換マトリックス
		/// </summary>
		public virtual ValleLia.Math.Matrix TransformMatrix
		{
			get
			{
				// A plain layout applies no transform, so the matrix is the identity.
				// GC.KeepAlive(this), here and throughout, only keeps this instance reachable
				// until that point and has no effect on the returned value.
				ValleLia.Math.Matrix transformMatrix = ValleLia.Math.Matrix.Identity;
				GC.KeepAlive(this);
				return transformMatrix;
			}
		}

		/// <summary>
		/// 逆変換マトリックス
		/// </summary>
		public virtual ValleLia.Math.Matrix TransformReverseMatrix
		{
			get
			{
				// The inverse of the identity is the identity, which keeps it consistent with
				// TransformMatrix.
				ValleLia.Math.Matrix transformReverseMatrix = ValleLia.Math.Matrix.Identity;
				GC.KeepAlive(this);
				return transformReverseMatrix;
			}
		}

		/// <summary>
		/// 変換倍率
		/// </summary>
		public virtual double TransformScale
		{
			get
			{
				// A scale of 1 and, below, a zero offset complete the identity mapping of a plain
				// layout.
				double transformScale = 1;
				GC.KeepAlive(this);
				return transformScale;
			}
		}

		/// <summary>
		/// 変換オフセット
		/// </summary>
		public virtual ValleLia.Math.Point TransformOffset
		{
			get
			{
				ValleLia.Math.Point transformOffset = ValleLia.Math.Point.Empty;
				GC.KeepAlive(this);
				return transformOffset;
			}
		}

		/// <summary>
		/// レイアウトのIDを取得します。
		/// </summary>
		public virtual uint LayoutID
		{
			get
			{
				return ID;
			}
		}

		/// <summary>
		/// レイアウトのビューポートのIDを取得します。
		/// </summary>
		public virtual uint ViewportID
		{
			get
			{
				// The base layout reports 0 here; BaseViewportID and BaseViewport below likewise
				// report 0 and null.
				uint id = 0;
				GC.KeepAlive(this);
				return id;
			}
		}

		/// <summary>
		/// 基準ビューポートＩＤ
		/// </summary>
		public virtual uint BaseViewportID
		{
			get
			{
				uint baseViewportID = 0;
				GC.KeepAlive(this);
				return baseViewportID;
			}
		}

		/// <summary>
		/// 基準ビューポート
		/// </summary>
		public virtual Viewport BaseViewport
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// 描画範囲
		/// </summary>
		public virtual RectangleF DrawRange
		{
			get
			{
				// The range starts at X 0 and Y 0 and has the paper Size. Draw, by contrast,
				// paints the sheet from Y -Size.Height up to 0.
				RectangleF drawRange = new RectangleF();
				drawRange.Width = Size.Width;
				drawRange.Height = Size.Height;
				GC.KeepAlive(this);
				return drawRange;
			}
		}

		/// <summary>
		/// 図面要素の作成モードを取得または設定します。
		/// </summary>
		private CreateDrawEntityMode createDrawEntityMode;
		public virtual CreateDrawEntityMode CreateDrawEntityMode
		{
			get
			{
				return createDrawEntityMode;
			}
			set
			{
				createDrawEntityMode = value;
			}
		}

		/// <summary>
		/// 検索点の情報
		/// </summary>
		private SearchPointInfo searchPointInfo = null;
		public virtual SearchPointInfo SearchPointInfo
		{
			get
			{
				return searchPointInfo;
			}
			set
			{
				searchPointInfo = value;
			}
		}

		/// <summary>
		/// 図面要素の作成時にクリッピングするかを取得します。
		/// </summary>
		public virtual bool ClipCreateDrawEntity
		{
			get
			{
				// The base layout never clips entities while they are being created.
				return false;
			}
		}

		/// <summary>
		/// レイヤーサムネイルを表示するかどうか
		/// </summary>
		private bool layerThumbnail = false;
		public virtual bool LayerThumbnail
		{
			get
			{
				return layerThumbnail;
			}
			set
			{
				layerThumbnail = value;
			}
		}

		/// <summary>
		/// Viewportの配列を取得します。
		/// </summary>
		public ViewportList ViewportList
		{
			get
			{
				return viewportList;
			}
		}

		/// <summary>
		/// DrawEntityの配列を取得します。
		/// </summary>
		public DrawEntities DrawEntities
		{
			get
			{
				return entities;
			}
		}

		/// <summary>
		/// ExternalDrawEntitiesの設定に使用したLayoutObject.IDを取得します。
		/// </summary>
		public uint ExternalDrawEntitiesLayoutID
		{
			get
			{
				return externalLayoutID;
			}
		}

		/// <summary>
		/// Externalの図面要素のコレクションを取得します。
		/// </summary>
		public DrawEntities ExternalDrawEntities
		{
			get
			{
				return externalEntities;
			}
		}

		/// <summary>
		/// レイヤーマスクを取得します。
		/// </summary>
		public Mask LayerMask
		{
			get
			{
				return layerMask;
			}
		}

		/// <summary>
		/// ExternalLayerマスクを取得します。
		/// </summary>
		public ExternalMask ExternalLayerMask
		{
			get
			{
				return externalLayerMask;
			}
		}

		/// <summary>
		/// ExternalGroupマスクを取得します。
		/// </summary>
		public Mask ExternalGroupMask
		{
			get
			{
				return externalGroupMask;
			}
		}

		/// <summary>
		/// レイヤー別印刷設定を取得します。
		/// </summary>
		public PrintDesigns LayerPrintDesigns
		{
			get
			{
				return layerPrintDesigns;
			}
		}

		/// <summary>
		/// Externalレイヤー別印刷設定を取得します。
		/// </summary>
		public ExternalPrintDesigns ExternalLayerPrintDesigns
		{
			get
			{
				return externalLayerPrintDesigns;
			}
		}

		/// <summary>
		/// このLayoutがexternalObjectとして使用されているかどうかを示す値を取得します。
		/// </summary>
		public bool IsActive
		{
			get
			{
				// True while at least one Active call has not yet been matched by a Deactive.
				return activeCount > 0;
			}
		}

		/// <summary>
		/// 現在のビューポートを取得、または設定します。
		/// </summary>
		public uint CurrentViewportID
		{
			get
			{
				// The stored ID is returned only while a viewport with that ID is still in the
				// list. Otherwise the getter falls back to the last viewport, and to 0 when the
				// list is empty. Example: stored ID 7 was removed and the list holds IDs 3 and 5
				// in that order, so the result is 5.
				if (viewportList.Contains(currentViewportID))
				{
					GC.KeepAlive(this);
					return currentViewportID;
				}
				else
				{
					if (viewportList.Count > 0)
					{
						int index = viewportList.Count - 1;
						uint id = viewportList[index].ID;
						GC.KeepAlive(this);
						return id;
					}
					else
					{
						GC.KeepAlive(this);
						return 0;
					}
				}
			}
			set
			{
				// The setter stores any value without checking it; the getter resolves stale IDs
				// when the value is read.
				currentViewportID = value;
			}
		}

		/// <summary>
		/// ビューポートバーであるかどうか
		/// </summary>
		public bool IsViewportBar
		{
			get
			{
				// The mask 0xfffffff0 drops the low four bits, which carry the bar number, so
				// every ID from ViewportBarID through ViewportBarID + 15 counts as a bar.
				bool isViewportBar = (ID & 0xfffffff0) == ViewportBarID;
				GC.KeepAlive(this);
				return isViewportBar;
			}
		}

		/// <summary>
		/// ビューポートバーＮｏ
		/// </summary>
		public int ViewportBarNo
		{
			get
			{
				// The low four bits give a number from 0 to 15. Example: ID 0x80000013 yields 3.
				uint viewportBarNo = (ID & 0x0000000f);
				GC.KeepAlive(this);
				return (int)viewportBarNo;
			}
			set
			{
				// ORs the number into ViewportBarID. Only values from 0 to 15 leave the upper bits
				// intact, because larger numbers spill into the bits that IsViewportBar compares.
				ID = (uint)(value | ViewportBarID);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// フルネーム
		/// </summary>
		public string FullName
		{
			get
			{
				string name = Name;
				string separator = "-";
				// Example: TabGroup null and Name "A" give "未設定-A", because TabGroupText
				// substitutes a placeholder when the group is missing.
				string fullName = TabGroupText + separator + name;
				GC.KeepAlive(this);
				return fullName;
			}
		}

		/// <summary>
		/// タブグループ（ブロックタブ）
		/// </summary>
		public string TabGroupText
		{
			get
			{
				string tabGroup;
				// Null and empty groups are treated alike.
				if (string.IsNullOrEmpty(TabGroup))
				{
					tabGroup = "未設定";
				}
				else
				{
					tabGroup = TabGroup;
				}
				return tabGroup;
			}
		}

		/// <summary>
		/// 点がクリップ範囲に含まれるかどうかを判断します。
		/// </summary>
		/// <param name="point">評価を行う点（用紙座標）</param>
		public virtual bool ContainsClipRange(System.Drawing.PointF point)
		{
			// The base layout clips nothing, so every point counts as inside; overriding classes
			// can narrow this.
			return true;
		}

		/// <summary>
		/// 図形がクリップ範囲と交差するかどうかを判断します。
		/// </summary>
		/// <param name="range">評価を行う図形の範囲（用紙領域）</param>
		public virtual bool IntersectsClipRange(RectangleF range)
		{
			// Likewise, every range counts as intersecting the clip in the base layout.
			return true;
		}

		/// <summary>
		/// ＩＤを除いたオブジェクトのデータを文字列に変換して取得します。
		/// </summary>
		/// <returns>文字列</returns>
		public override string ToString()
		{
			// Returns Name as it is, which may be null.
			return Name;
		}

		/// <summary>
		/// このインスタンスの複製を作成します。
		/// </summary>
		/// <returns>このインスタンスと同じ値を持つ新しいインスタンス</returns>
		public Layout CloneForExternal()
		{
			// Builds a copy through the copying constructor, so the copy shares the referenced
			// members with this instance. It then sets the highest bit of the copy's ID. Example:
			// ID 0x00000005 becomes 0x80000005.
			Layout target = new Layout(this);
			target.ID |= 0x80000000;
			return target;
		}

		/// <summary>
		/// このLayoutをExterlnalLayoutObjectに設定します。
		/// </summary>
		public void Active()
		{
			// Active and Deactive keep a use counter rather than a flag, so nested uses are
			// counted and IsActive stays true until each Active is matched.
			activeCount++;
		}

		/// <summary>
		/// このLayoutがExternalLayoutObjectで無いように設定します。
		/// </summary>
		public void Deactive()
		{
			// An unmatched call leaves the counter at zero or below, where IsActive reports false.
			activeCount--;
		}

		/// <summary>
		/// 指定したIDのビューポートがビューポートのリスト中に存在するかを判断します。
		/// </summary>
		/// <param name="viewportID">ビューポートのID</param>
		/// <returns>指定したIDのビューポートがビューポートのリスト中に存在するかどうか</returns>
		public bool ContainsViewport(uint viewportID)
		{
			bool ret = viewportList.Contains(viewportID);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// ビューポートオブジェクトがビューポートのリスト中に存在するかを判断します。
		/// </summary>
		/// <param name="viewport">Viewportオブジェクト</param>
		/// <returns>ビューポートオブジェクトがリスト中に存在するかどうか</returns>
		public bool ContainsViewport(Viewport viewport)
		{
			bool ret = viewportList.Contains(viewport);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 指定された点と交差するビューポートを検索します。
		/// </summary>
		/// <param name="point">ビューポートを検索する上で手掛りになる点(用紙空間）</param>
		/// <param name="index">インデックス</param>
		/// <returns>Viewport</returns>
		public Viewport FindViewport(PointF point, int index)
		{
			// bn counts the viewports found so far whose Range contains the point. The index-th
			// hit is returned. A hit that is not the requested one ends the search with null
			// unless it is NonBackground, so only see-through viewports let the search reach the
			// ones beneath them. Example: with index 1, a NonBackground first hit and any second
			// hit, the second hit is returned; if the first hit is opaque, the result is null.
			int bn = 0;
			Viewport viewport;
			foreach (Viewport item in viewportList.List)
			{
				viewport = item;
				if (viewport.Range.Contains(point))
				{
					if (bn == index)
					{
						GC.KeepAlive(this);
						return viewport;
					}
					else if (!viewport.NonBackground)
					{
						GC.KeepAlive(this);
						return null;
					}
					else
					{
						bn++;
					}
				}
			}
			// Also reached when fewer than index + 1 viewports contain the point.
			return null;
		}

		/// <summary>
		/// 指定された点と交差するビューポートを検索します。
		/// </summary>
		/// <param name="point">ビューポートを検索する上で手掛りになる点(用紙空間）</param>
		/// <param name="isExcludeHollowRects">中抜き部分にヒットしたか</param>
		/// <returns>Viewport</returns>
		public Viewport FindViewport(PointF point, bool isExcludeHollowRects)
		{
			// Returns the first viewport in list order whose Range contains the point. When
			// isExcludeHollowRects is set and the point lies on that viewport's hollow edges, the
			// result is null; viewports behind it are not tried.
			foreach (Viewport item in viewportList.List)
			{
				Viewport viewport = item;
				if (viewport.Range.Contains(point))
				{
					if (isExcludeHollowRects && viewport.ContainsHollowEdges(point))
					{
						GC.KeepAlive(this);
						return null;
					}
					GC.KeepAlive(this);
					return viewport;
				}
			}
			return null;
		}

		/// <summary>
		/// 指定された点と交差するビューポートを検索します。
		/// </summary>
		/// <param name="point">ビューポートを検索する上で手掛りになる点(用紙空間）</param>
		/// <returns>Viewport</returns>
		public Viewport FindViewport(PointF point)
		{
			return FindViewport(point, false);
		}

		/// <summary>
		/// マージン三角形を含めて、指定された点と交差するビューポートを検索します。
		/// </summary>
		/// <param name="drawingPanel">DrawingPanelオブジェクト</param>
		/// <param name="point">ビューポートを検索する上で手掛りになる点(ウィンドウ空間）</param>
		/// <returns>Viewport</returns>
		public Viewport FindViewportWithMarginTriangle(DrawingPanel drawingPanel, Point point)
		{
			Viewport viewport;
			// The margin-triangle test works in window coordinates, so the window point is only
			// widened to a PointF with Z 0. Only when no triangle is hit is the point converted to
			// paper space for the ordinary range test.
			PointF pointF = new PointF(point.X, point.Y, 0);
			viewport = FindMarginTriangleViewport(drawingPanel, pointF);
			if (viewport != null)
			{
				GC.KeepAlive(this);
				return viewport;
			}
			PointF paperPoint = drawingPanel.PointToPaper(point);
			GC.KeepAlive(this);
			return FindViewport(paperPoint, false);
		}

		/// <summary>
		/// 指定された点と交差するマージン三角形を含めたビューポートを検索します。
		/// </summary>
		/// <param name="drawingPanel">DrawingPanelオブジェクト</param>
		/// <param name="point">ビューポートを検索する上で手掛りになる点(ウィンドウ空間）</param>
		/// <returns>Viewport</returns>
		public Viewport FindMarginTriangleViewport(DrawingPanel drawingPanel, PointF point)
		{
			foreach (Viewport item in viewportList.List)
			{
				Viewport viewport = item;
				// A nonzero result from ContainsMarginTriangles counts as a hit, and the first
				// viewport in list order with a hit wins.
				if (viewport.ContainsMarginTriangles(drawingPanel, point) != 0)
				{
					GC.KeepAlive(this);
					return viewport;
				}
			}
			return null;
		}

		/// <summary>
		/// 図面要素を検索描画をします。
		/// </summary>
		/// <param name="drawingResource">描画情報</param>
		/// <param name="externalID">External描画を行う場合の参照元ID</param>
		/// <param name="id">図面要素ID</param>
		public void DrawSearchModel(DrawingResource drawingResource, uint externalID, uint id)
		{
			// Viewports are drawn from the highest index down. For each one, lower-index viewports
			// that are not NonBackground are excluded from the clip, and so is the current
			// viewport's hollow part, so its content does not paint over viewports lying in front.
			// Example with three viewports: index 2 is drawn with 0 and 1 excluded, then 1 with 0
			// excluded, then 0 with no exclusion.
			int index = viewportList.Count - 1;

			if (index >= 0)
			{
				Viewport viewport;

				do
				{
					// Cancellation is checked only before each viewport; a viewport that has
					// already started finishes.
					if (drawingResource.Cancel == true)
					{
						break;
					}

					Graphics graphics;
					// Saving the state before the exclusions and restoring it after drawing keeps
					// one viewport's clip from carrying over into the next iteration.
					GraphicsState state = drawingResource.Graphics.Save();

					int n = index - 1;

					if (index >= 1)
					{
						do
						{
							if (viewportList[n].NonBackground == false)
							{
								graphics = drawingResource.Graphics;
								viewportList[n].ExcludeClipTo(graphics);
							}
							n += -1;
						}
						while (n >= 0);
					}

					graphics = drawingResource.Graphics;
					viewportList[index].ExcludeHollowTo(graphics);

					viewport = viewportList[index] as Viewport;
					viewport.DrawSearch(drawingResource, externalID, id);

					drawingResource.Graphics.Restore(state);

					index += -1;
				}
				while (index >= 0);
			}

			// Runs even after a cancel. The break comes before Save, so the clip is already back
			// to its state before the loop.
			drawingResource.UpdateClipBounds();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図面要素を検索描画をします。
		/// </summary>
		/// <param name="drawingResource">描画情報</param>
		/// <param name="ids">図面要素IDコレクション</param>
		/// <param name="externalIDs">External図面要素IDコレクションのディクショナリ</param>
		public void DrawSearchModel(
			DrawingResource drawingResource,
			UInt32Collection ids,
			Dictionary<uint, UInt32Collection> externalIDs)
		{
			// Uses the same back-to-front clipping loop as the single-ID overload and passes both
			// ID collections on to each viewport.
			int index = viewportList.Count - 1;

			if (index >= 0)
			{
				Viewport viewport;

				do
				{
					if (drawingResource.Cancel == true)
					{
						break;
					}

					Graphics graphics;
					GraphicsState state = drawingResource.Graphics.Save();

					int n = index - 1;

					if (index >= 1)
					{
						do
						{
							if (viewportList[n].NonBackground == false)
							{
								graphics = drawingResource.Graphics;
								viewportList[n].ExcludeClipTo(graphics);
							}
							n += -1;
						}
						while (n >= 0);
					}

					graphics = drawingResource.Graphics;
					viewportList[index].ExcludeHollowTo(graphics);

					viewport = viewportList[index] as Viewport;
					viewport.DrawSearch(drawingResource, ids, externalIDs);

					drawingResource.Graphics.Restore(state);

					index += -1;
				}
				while (index >= 0);
			}

			drawingResource.UpdateClipBounds();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図面要素を検索描画をします。
		/// </summary>
		/// <param name="drawingResource">描画情報</param>
		/// <param name="external">EXTERNAL描画を行うかどうか</param>
		/// <param name="id">図面要素ID</param>
		public void DrawSearchPaper(DrawingResource drawingResource, bool external, uint id)
		{
			// External entities are drawn with the external patterns swapped in by
			// BeginExternalDraw and with the search color for external entities. The manual
			// restore after EndFixColor does the same as EndExternalDraw.
			if (external == true)
			{
				if ((externalEntities != null) && (drawingResource.Cancel == false))
				{
					BeginExternalDraw(drawingResource);

					Color color = Application.SystemColors.SearchExternalEntity;
					drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Search);

					// An ID that Find cannot resolve draws nothing, but the fixed-color bracket is
					// still closed.
					DrawEntity drawEntity = externalEntities.Find(id);
					if (drawEntity != null)
					{
						drawEntity.Draw(drawingResource);
					}

					drawingResource.EndFixColor();

					drawingResource.Patterns = this.externalDrawBackupPatterns;
					drawingResource.External = false;
				}
			}
			else
			{
				// Paper entities use the ordinary search color and need no pattern swap.
				if ((entities != null) && (drawingResource.Cancel == false))
				{
					Color color = Application.SystemColors.SearchEntity;
					drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Search);

					DrawEntity drawEntity = entities.Find(id);
					if (drawEntity != null)
					{
						drawEntity.Draw(drawingResource);
					}

					drawingResource.EndFixColor();
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図面要素を検索描画をします。
		/// </summary>
		/// <param name="drawingResource">描画情報</param>
		/// <param name="ids">図面要素IDコレクション</param>
		public void DrawSearchPaper(DrawingResource drawingResource, UInt32Collection ids)
		{
			// The fixed search color is set once around the whole ID loop. A cancel breaks out
			// after the entity being drawn, and EndFixColor still runs.
			if ((entities != null) && (drawingResource.Cancel == false))
			{
				Color color = Application.SystemColors.SearchEntity;
				drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Search);

				foreach (uint id in ids)
				{
					// Uses the indexer rather than Find; IDs for which it yields null are skipped.
					DrawEntity drawEntity = entities[id];
					if (drawEntity != null)
					{
						drawEntity.Draw(drawingResource);

						if (drawingResource.Cancel == true)
						{
							break;
						}
					}
				}

				drawingResource.EndFixColor();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図面要素の選択用の描画をします。
		/// </summary>
		/// <param name="drawingResource">描画情報</param>
		public void DrawSelect(DrawingResource drawingResource)
		{
			// Viewports go through the same back-to-front clipping loop, and the layout's own
			// entities are drawn afterwards, so they lie on top of viewport content.
			int index = viewportList.Count - 1;

			if (index >= 0)
			{
				Viewport viewport;

				do
				{
					if (drawingResource.Cancel == true)
					{
						break;
					}

					Graphics graphics;
					GraphicsState state = drawingResource.Graphics.Save();

					int n = index - 1;

					if (index >= 1)
					{
						do
						{
							if (viewportList[n].NonBackground == false)
							{
								graphics = drawingResource.Graphics;
								viewportList[n].ExcludeClipTo(graphics);
							}
							n += -1;
						}
						while (n >= 0);
					}

					graphics = drawingResource.Graphics;
					viewportList[index].ExcludeHollowTo(graphics);

					viewport = viewportList[index] as Viewport;
					viewport.DrawSelect(drawingResource);

					drawingResource.Graphics.Restore(state);

					index += -1;
				}
				while (index >= 0);
			}

			drawingResource.UpdateClipBounds();

			if ((entities != null) && (drawingResource.Cancel == false))
			{
				// Only the layout's own entities are drawn for selection here; external entities
				// are not.
				entities.DrawSelect(drawingResource, false);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図面要素をBlink表示をします。
		/// </summary>
		/// <param name="drawingResource">描画情報</param>
		/// <param name="idsDictionary">図面要素IDコレクションのディクショナリ</param>
		public void DrawBlink(DrawingResource drawingResource, UInt32CollectionDictionary idsDictionary)
		{
			// Uses the same back-to-front clipping loop as DrawSelect, passing the whole
			// dictionary to every viewport.
			int index = viewportList.Count - 1;

			if (index >= 0)
			{
				Viewport viewport;

				do
				{
					if (drawingResource.Cancel == true)
					{
						break;
					}

					Graphics graphics;
					GraphicsState state = drawingResource.Graphics.Save();

					int n = index - 1;

					if (index >= 1)
					{
						do
						{
							if (viewportList[n].NonBackground == false)
							{
								graphics = drawingResource.Graphics;
								viewportList[n].ExcludeClipTo(graphics);
							}
							n += -1;
						}
						while (n >= 0);
					}

					graphics = drawingResource.Graphics;
					viewportList[index].ExcludeHollowTo(graphics);

					viewport = viewportList[index] as Viewport;
					viewport.DrawBlink(drawingResource, idsDictionary);

					drawingResource.Graphics.Restore(state);

					index += -1;
				}
				while (index >= 0);
			}

			drawingResource.UpdateClipBounds();

			// The entry under key 0 holds the IDs of the layout's own entities; without that key
			// none of them blink.
			if ((entities != null) && (idsDictionary.ContainsKey(0) == true) &&
				(drawingResource.Cancel == false))
			{
				entities.DrawBlink(drawingResource, idsDictionary[0]);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Layoutを描画します。
		/// </summary>
		/// <param name="drawingResource">描画情報</param>
		/// <param name="document">ドキュメント</param>
		public void Draw(DrawingResource drawingResource, Document document)
		{
			int index;

			// Viewport bars get no sheet, shadow or paper name; only their viewports and entities
			// are drawn.
			if (!IsViewportBar)
			{
				using (SolidBrush brush = new SolidBrush(Application.SystemColors.PaperShadow))
				{
					// In capture mode the sheet and shadow fills are skipped, but the paper name
					// below is still drawn.
					if (!drawingResource.Capture)
					{
						RectangleF viewClipRange = drawingResource.Graphics.ClipBounds;

						// The sheet spans X 0 to Width and Y -Height to 0, and the shadow is the
						// same rectangle moved by 5 on both axes. Each is filled only where it
						// meets the current clip bounds. Example: a 420 by 297 sheet gives sheet
						// (0, -297, 420, 297) and shadow (5, -292, 420, 297).
						RectangleF paperRange = new RectangleF(0, -Size.Height, Size.Width, Size.Height);

						RectangleF paperShadowRange = new RectangleF(5, 5 - Size.Height, Size.Width, Size.Height);
						if (viewClipRange.IntersectsWith(paperShadowRange) == true)
						{
							paperShadowRange.Intersect(viewClipRange);
							drawingResource.Graphics.FillRectangle(brush, paperShadowRange);
						}

						// The shadow is filled first, so the sheet painted next covers all of the
						// shadow except the strips it is offset by.
						brush.Color = Application.SystemColors.Paper;
						if (viewClipRange.IntersectsWith(paperRange) == true)
						{
							paperRange.Intersect(viewClipRange);
							drawingResource.Graphics.FillRectangle(brush, paperRange);
						}
					}

					bool isPaperSizeTextRotate = false;

					// The text is rotated when the drawing area is relatively wider than the
					// sheet. Example: bounds of 1000 by 500 and a 420 by 297 sheet give ratios
					// 2.38 and 1.68, so the name is drawn vertically. A zero or negative paper
					// size skips the test and keeps the text horizontal.
					if (Size.Width > 0 && Size.Height > 0)
					{
						// 画面の横幅と用紙の横幅の比
						double bounds = (double)(drawingResource.Bounds.Width) / Size.Width;

						// 画面の高さと用紙の高さの比
						double bottom = (double)(drawingResource.Bounds.Height) / Size.Height;

						// 横幅の比の方が大きい場合は用紙名を縦に表示します。
						if (bounds > bottom)
						{
							isPaperSizeTextRotate = true;
						}
					}

					// Dividing by drawingResource.Scale makes the font smaller in drawing units as
					// the scale grows.
					float fontSize = (float)(9.448819F / drawingResource.Scale);

					using (Font font = new Font("Arial", fontSize, FontStyle.Regular))
					{
						brush.Color = Application.SystemColors.PaperSizeText;

						using (StringFormat format = new StringFormat())
						{
							if (!isPaperSizeTextRotate)
							{
								// LineAlignment Far puts the bottom of the text at the anchor, so
								// the name sits just outside the sheet corner at (0, -Height).
								format.LineAlignment = StringAlignment.Far;
								drawingResource.Graphics.DrawString(PaperName, font, brush, 0, -Size.Height, format);
							}
							else
							{
								// For the vertical case the Graphics is moved to (0, -Height) and
								// turned by -90 degrees, and the text is drawn at the origin with
								// both alignments set to Far. Saving and restoring the state
								// confines the rotation to this one string.
								GraphicsState state = drawingResource.Graphics.Save();

								Matrix matrix = new Matrix();
								matrix.Translate(0, -Size.Height);
								matrix.Rotate(-90f);
								drawingResource.Graphics.MultiplyTransform(matrix);

								format.LineAlignment = StringAlignment.Far;
								format.Alignment = StringAlignment.Far;

								drawingResource.Graphics.DrawString(PaperName, font, brush, 0, 0, format);

								drawingResource.Graphics.Restore(state);
							}
						}
					}
				}
			}

			// When DrawDisableColorByDrawingMode is set, whatever does not belong to the active
			// mode is drawn in the disable color. In paper mode that is the viewports; in other
			// modes it is the paper entities; external entities get it in either mode.
			bool isDrawingPaper = (document.SelectDrawingMode == DrawingMode.Paper) ? true : false;
			bool isDisableColorByDrawingMode = document.DrawDisableColorByDrawingMode;
			if (isDrawingPaper == true && isDisableColorByDrawingMode)
			{
				Color color = Application.SystemColors.DisableEntity;
				drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Disable);
			}

			// Uses the same back-to-front viewport loop as DrawSearchModel. In paper mode with
			// disabling on, the whole loop sits inside the fixed-color bracket opened above.
			index = viewportList.Count - 1;

			if (index >= 0)
			{
				do
				{
					if (drawingResource.Cancel == true)
					{
						break;
					}

					GraphicsState state = drawingResource.Graphics.Save();

					int n = index - 1;

					if (index >= 1)
					{
						do
						{
							if (viewportList[n].NonBackground == false)
							{
								Graphics graphics = drawingResource.Graphics;
								viewportList[n].ExcludeClipTo(graphics);
							}
							n += -1;
						}
						while (n >= 0);
					}

					Graphics graphics2 = drawingResource.Graphics;
					viewportList[index].ExcludeHollowTo(graphics2);

					Viewport viewport = viewportList[index] as Viewport;
					viewport.Draw(drawingResource, document);

					drawingResource.Graphics.Restore(state);

					index += -1;
				}
				while (index >= 0);
			}

			// Closes the bracket under the same condition that opened it, and this also happens
			// after a cancel.
			if (isDrawingPaper == true && isDisableColorByDrawingMode)
			{
				drawingResource.EndFixColor();
			}

			drawingResource.UpdateClipBounds();

			// External entities come after the viewports and before the layout's own entities, so
			// the layout's own entities end up on top.
			if ((externalEntities != null) && (drawingResource.Cancel == false))
			{
				BeginExternalDraw(drawingResource);

				if (isDisableColorByDrawingMode)
				{
					Color color = Application.SystemColors.DisableEntity;
					drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Disable);
				}

				externalEntities.Draw(drawingResource);

				if (isDisableColorByDrawingMode)
				{
					drawingResource.EndFixColor();
				}

				// Puts back the patterns saved by BeginExternalDraw, the same as EndExternalDraw.
				drawingResource.Patterns = this.externalDrawBackupPatterns;
				drawingResource.External = false;
			}

			if ((entities != null) && (drawingResource.Cancel == false))
			{
				if (isDrawingPaper == false && isDisableColorByDrawingMode)
				{
					Color color = Application.SystemColors.DisableEntity;
					drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Disable);
				}

				entities.Draw(drawingResource);

				if (isDrawingPaper == false && isDisableColorByDrawingMode)
				{
					drawingResource.EndFixColor();
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図面要素のレイヤーサムネイルを描画します。
		/// </summary>
		/// <param name="drawingResource">描画情報</param>
		/// <param name="externalID">外部参照レイヤーのID</param>
		/// <param name="layerIDs">レイヤーIDのコレクション</param>
		public void DrawLayerThumbnail(DrawingResource drawingResource, uint externalID, UInt32Collection layerIDs)
		{
			// Uses the same back-to-front clipping as Draw, but there is no cancel check and no
			// hollow exclusion, so every viewport is visited.
			int index = viewportList.Count - 1;

			if (index >= 0)
			{
				Viewport viewport;

				do
				{
					Graphics graphics;
					GraphicsState state = drawingResource.Graphics.Save();

					int n = index - 1;

					if (index >= 1)
					{
						do
						{
							if (viewportList[n].NonBackground == false)
							{
								graphics = drawingResource.Graphics;
								viewportList[n].ExcludeClipTo(graphics);
							}
							n += -1;
						}
						while (n >= 0);
					}

					viewport = viewportList[index] as Viewport;
					viewport.DrawLayerThumbnail(drawingResource, externalID, layerIDs);

					drawingResource.Graphics.Restore(state);

					index += -1;
				}
				while (index >= 0);
			}

			drawingResource.UpdateClipBounds();

			if (entities != null)
			{
				// The layout's own entities contribute only when externalID is 0, which selects
				// non-external layers.
				if (externalID == 0)
				{
					entities.DrawLayerThumbnail(drawingResource, layerIDs);
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図面要素のレイアウトサムネイルを描画します。
		/// </summary>
		/// <param name="drawingResource">描画情報</param>
		public void DrawLayoutThumbnail(DrawingResource drawingResource)
		{
			int index;
			// Here the layout's own entities are drawn before the viewports, the reverse of the
			// order in Draw.
			if (entities != null)
			{
				entities.DrawLayoutThumbnail(drawingResource);
			}

			index = viewportList.Count - 1;

			if (index >= 0)
			{
				Viewport viewport;

				do
				{
					Graphics graphics;
					GraphicsState state = drawingResource.Graphics.Save();

					int n = index - 1;

					if (index >= 1)
					{
						do
						{
							if (viewportList[n].NonBackground == false)
							{
								graphics = drawingResource.Graphics;
								viewportList[n].ExcludeClipTo(graphics);
							}
							n += -1;
						}
						while (n >= 0);
					}

					viewport = viewportList[index] as Viewport;
					viewport.DrawLayoutThumbnail(drawingResource);

					drawingResource.Graphics.Restore(state);

					index += -1;
				}
				while (index >= 0);
			}

			drawingResource.UpdateClipBounds();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// External描画を行います。バックアップを行います。
		/// </summary>
		/// <param name="drawingResource">描画情報</param>
		public void BeginExternalDraw(DrawingResource drawingResource)
		{
			// Saves the current patterns so they can be put back later. It then switches the
			// resource into external mode with the external patterns, external color off and a
			// zero offset. Calls must not nest, because a second call would overwrite the saved
			// patterns with the external ones.
			externalDrawBackupPatterns = drawingResource.Patterns;
			drawingResource.Patterns = externalPatterns;
			drawingResource.EnabledExternalColor = false;
			drawingResource.External = true;
			drawingResource.ExternalOffset = PointF.Empty;
		}

		/// <summary>
		/// External描画を終了します。バックアップをリストアします。
		/// </summary>
		/// <param name="drawingResource">描画情報</param>
		public void EndExternalDraw(DrawingResource drawingResource)
		{
			// Only the patterns and the External flag are restored; EnabledExternalColor and
			// ExternalOffset keep the values BeginExternalDraw set.
			drawingResource.Patterns = externalDrawBackupPatterns;
			drawingResource.External = false;
		}

		/// <summary>
		/// 图面要素为空判断
		/// </summary>
		/// <returns>true:为空 false:非空</returns>
		public bool IsEmptyDrawEntity()
		{
			// The layout counts as empty only when its own entities, any external entities and
			// every viewport report no entities. entities is created by the constructor, so it is
			// not tested for null.
			if (entities.Count > 0)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (externalEntities != null && externalEntities.Count > 0)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (!viewportList.IsEmptyDrawEntity())
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}


		/// <summary>
		/// 図面要素を削除します。
		/// </summary>
		public void ClearDrawEntity()
		{
			// externalEntities is emptied and then dropped, so Draw and DrawSearchPaper skip the
			// external pass until SetExternalDrawEntities is called again. externalLayoutID and
			// externalPatterns keep their values.
			entities.DeleteAll();
			if (externalEntities != null)
			{
				externalEntities.DeleteAll();
				externalEntities = null;
			}
			viewportList.ClearDrawEntity();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 描画レイヤーを削除します。
		/// </summary>
		/// <param name="id">レイヤーのID</param>
		public void RemoveDrawLayer(uint id)
		{
			drawLayers.Remove(id);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Externalの図面要素をセットします。
		/// </summary>
		/// <param name="entities">Externalの図面要素のコレクション</param>
		/// <param name="patterns">Externalのパターン</param>
		/// <param name="layoutID">Externalの図面要素を作成したLayoutObject.ID</param>
		public void SetExternalDrawEntities(
			DrawEntities entities, PatternsEx patterns, uint layoutID)
		{
			// Stores the three values as given. Passing null entities turns off the external pass
			// of Draw, because Draw tests externalEntities for null.
			externalLayoutID = layoutID;
			externalEntities = entities;
			externalPatterns = patterns;
		}

		/// <summary>
		/// ビューポートバーを使用して、ビューポートの枠を描画します。
		/// </summary>
		/// <param name="drawingPanel">DrawingPanelオブジェクト</param>
		/// <param name="graphics">Graphicsオブジェクト</param>
		/// <param name="drawingMode">現在の描画モード</param>
		/// <param name="shadingViewPoint">シェーディングの視点情報</param>
		/// <param name="shadingWalkMode">シェーディングで歩行モードを使用しているかどうか</param>
		/// <param name="hideButtonOnlyCurrentViewport">ボタンやタイトルを現在作業中ビューポートのみの表示とする</param>
		public void DrawViewportBorder(
			DrawingPanel drawingPanel, Graphics graphics, DrawingMode drawingMode, ShadingViewPoint shadingViewPoint, bool shadingWalkMode, bool hideButtonOnlyCurrentViewport)
		{
			int index;
			Viewport viewport = null;
			PointF paperPoint = new PointF();

			// The viewport under the mouse is looked up only in model mode with the cross cursor
			// enabled and the mouse inside the panel. Otherwise viewport stays null and no
			// viewport gets a cross cursor.
			if (drawingMode == DrawingMode.Model)
			{
				if (Application.StaticSettings.ShowCrossCursor == true)
				{
					if (drawingPanel.IsMouseEnter == true)
					{
						Point point = drawingPanel.MouseMovePoint;
						paperPoint = drawingPanel.PointToPaper(point);

						// マウス位置のビューポート
						viewport = FindViewport(paperPoint, false);
					}
				}
			}

			// Read once through the property, so a stale stored ID has already fallen back to the
			// last viewport.
			uint currentViewportID = CurrentViewportID;

			GraphicsState state = graphics.Save();
			int marginTrianglesViewportIndex = -1;
			Rectangle clientRectangle = drawingPanel.ClientRectangle;

			index = viewportList.Count - 1;

			// First pass, back to front, over viewports whose window rectangle meets the client
			// area. Opaque lower-index viewports are clipped away before the cross cursor, shading
			// position, plain edge and print name are drawn. Each iteration's clip is undone by
			// restoring state2.
			for (; index >= 0; index--)
			{
				if (clientRectangle.IntersectsWith(drawingPanel.RectangleToWindow(viewportList[index].Range)))
				{
					GraphicsState state2 = graphics.Save();

					for (int i = index - 1; i >= 0; i--)
					{
						if (viewportList[i].NonBackground == false)
						{
							Rectangle windowRange = drawingPanel.RectangleToWindow(viewportList[i].Range);
							if (clientRectangle.IntersectsWith(windowRange) == true)
							{
								Rectangle useRange = Rectangle.Intersect(windowRange, clientRectangle);
								graphics.ExcludeClip(useRange);
							}
						}
					}

					// マウス位置のビューポートにクロスカーソルを表示します。
					if (viewport == viewportList[index])
					{
						viewportList[index].DrawCrossCursor(graphics, drawingPanel, paperPoint);
					}

					if (shadingViewPoint != null)
					{
						viewportList[index].DrawShadingPosition(graphics, drawingPanel, shadingViewPoint.Position, shadingViewPoint.Vector, shadingWalkMode);
					}

					if (currentViewportID == viewportList[index].ID)
					{
						// Records the index of the current viewport only when it shows margin
						// triangles; otherwise the earlier value, -1, is kept.
						marginTrianglesViewportIndex = (!viewportList[index].IsShowMarginTriangle) ? (marginTrianglesViewportIndex) : index;
					}

					viewportList[index].DrawEdge(graphics, drawingPanel, false);
					if (viewportList[index].PrintViewportName.Enable == true)
					{
						viewportList[index].DrawViewportNameForPrint(graphics, drawingPanel, drawingMode, hideButtonOnlyCurrentViewport);
					}

					graphics.Restore(state2);
				}
			}

			// Second pass, in list order. The current viewport's edge is drawn highlighted, and
			// each viewport's title and view button are drawn. The viewport's area is then
			// excluded from the clip, so viewports later in the list cannot paint over them.
			// Opaque viewports exclude their whole window rectangle, and NonBackground ones
			// exclude only their shape region. These exclusions accumulate until state is
			// restored.
			foreach (Viewport item in viewportList.List)
			{ 
				Viewport next_viewport = item;
				Rectangle rect = drawingPanel.RectangleToWindow(next_viewport.Range);
				if (clientRectangle.IntersectsWith(rect))
				{
					if (currentViewportID == next_viewport.ID)
					{
						next_viewport.DrawEdge(graphics, drawingPanel, true);
					}

					next_viewport.DrawTitle(graphics, drawingPanel, drawingMode, hideButtonOnlyCurrentViewport);
					next_viewport.DrawViewButton(graphics, drawingPanel);
					if (!next_viewport.NonBackground)
					{
						Rectangle useRange = Rectangle.Intersect(rect, clientRectangle);
						graphics.ExcludeClip(useRange);
					}
					else
					{
						Region region = next_viewport.GetShapeRegion(drawingPanel);
						region.Intersect(clientRectangle);
						graphics.ExcludeClip(region);
					}
				}
			}

			// Margin triangles are drawn last, on a reset clip that excludes only the opaque
			// viewports in front of the current one, so they lie over the titles drawn above.
			graphics.Restore(state);
			if (marginTrianglesViewportIndex >= 0)
			{
				GraphicsState sta = graphics.Save();

				for (int j = marginTrianglesViewportIndex - 1; j >= 0; j--)
				{
					Viewport vp = viewportList[j];
					if (vp.NonBackground == false)
					{
						Rectangle rect = drawingPanel.RectangleToWindow(vp.Range);
						if (clientRectangle.IntersectsWith(rect))
						{
							Rectangle useRange = Rectangle.Intersect(rect, clientRectangle);
							graphics.ExcludeClip(useRange);
						}
					}
				}

				viewportList[marginTrianglesViewportIndex].DrawMarginTriangles(graphics, drawingPanel);
				graphics.Restore(sta);
			}

			// After the per-viewport cursors, a layout-wide cross cursor is drawn at the mouse
			// position without any viewport clipping.
			if (drawingMode == DrawingMode.Model)
			{
				if (Application.StaticSettings.ShowCrossCursor == true)
				{
					if (drawingPanel.IsMouseEnter == true)
					{
						Point point = drawingPanel.MouseMovePoint;
						paperPoint = drawingPanel.PointToPaper(point);
						DrawCrossCursor(graphics, drawingPanel, paperPoint);
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Layoutにクロスカーソルを表示します。
		/// </summary>
		/// <param name="graphics">Graphicsオブジェクト</param>
		/// <param name="drawingPanel">drawingPanelオブジェクト</param>
		/// <param name="point">クロスカーソルの位置（用紙空間）</param>
		public void DrawCrossCursor(Graphics graphics, DrawingPanel drawingPanel, PointF point)
		{
			// Nothing is drawn in capture mode.
			if (drawingPanel.CaptureMode == false)
			{
				double pitch;
				double limit;
				GraphicsState graphicsState;
				Pen pen;
				SolidBrush brush;
				Font font;
				System.Drawing.PointF xBeginPoint;
				System.Drawing.PointF xEndPoint;
				Point xBeginPointWindow;
				Point xEndPointWindow;
				ValleLia.Math.Point axisVector;
				ValleLia.Math.Point axisVectorR;
				int degreeFontSize;
				int degreeFontHeight;
				StringFormat degreeFormat;
				ValleLia.Math.Point testPoint;
				RectangleF clipRange;
				RectangleF paperRange;
				// 数値を表示する目盛の間隔
				int count = 5;

				// クリップ範囲
				clipRange = graphics.ClipBounds;

				// クリップ範囲を用紙空間に変換します。
				paperRange = drawingPanel.RectangleToPaperF(clipRange);

				// 座標軸ベクトル
				axisVector = ValleLia.Math.Point.XVector;
				axisVectorR = ValleLia.Math.Point.YVector;

				// １ｍｍに当たるピッチ
				float dpiX = graphics.DpiX / 25.4f;
				// limit is 100 mm in window pixels divided by the panel scale. Example: at 96 dpi
				// a millimetre is about 3.78 pixels, so at Scale 1 the limit is about 378.
				limit = dpiX * 100.0 / drawingPanel.Scale;

				// ピッチとカウントを入手する
				pitch = 0.1;

				// Climbs by powers of ten from 0.1 while the tenfold value is still below limit.
				// Example: a limit of 378 goes through 0.1, 1, 10 and 100, and stops at 100
				// because 1000 is not below 378.
				if (1 < limit)
				{
					double pitchBase;
					pitchBase = 0.1;

					while (pitchBase * 10.0 < limit)
					{
						pitchBase *= 10.0;
					}

					pitch = pitchBase;
				}

				// The pitch is then stretched by 5, or else by 2.5, while it stays below limit,
				// and divided by 5 to give the minor tick spacing. Example: 500 is not below 378
				// but 250 is, so ticks are 50 paper units apart. When limit is at most 1, the
				// pitch starts from 0.1.
				double pitchArea5 = pitch * 5;

				if (pitchArea5 < limit)
				{
					pitch = pitchArea5;
				}
				else
				{
					double pitchArea2_5 = pitch * 2.5;
					if (pitchArea2_5 < limit)
					{
						pitch = pitchArea2_5;
					}
				}

				pitch /= 5;

				// グラフィックスの状態を保存
				graphicsState = graphics.Save();

				// 描画に使用するペン
				pen = new Pen(Application.SystemColors.CrossCursor);
				brush = new SolidBrush(Application.SystemColors.CrossCursor);

				// フォント
				font = new Font("Arial", dpiX * 2.5f, System.Drawing.FontStyle.Regular);

				// 度に関する部分の編集で使用
				degreeFormat = new StringFormat();
				degreeFormat.LineAlignment = StringAlignment.Far;
				degreeFormat.Alignment = StringAlignment.Center;

				xBeginPoint = new System.Drawing.PointF();
				xEndPoint = new System.Drawing.PointF();

				// X軸ベクトルに沿った線と、そのベクトルに直行する線の2回の処理を行います。
				for (int lineVecIndoex = 2; lineVecIndoex > 0; lineVecIndoex--)
				{
					// There are two passes. The first runs along the X vector with Y as its
					// perpendicular; the second, after the swap at the end of the loop, runs along
					// Y with the reversed X vector as its perpendicular.
					PointF axisPoint = (PointF)axisVector;

					// ２点とクリップ範囲が交差しているなら、
					if (ValleLia.Math.Calc.GetClipXLine(paperRange, point, axisPoint, ref xBeginPoint, ref xEndPoint))
					{
						// GetClipXLine clips the line through the cursor point along the axis to
						// the paper-space clip range. When it returns false, the line and its
						// ticks are skipped for this axis.
						xBeginPointWindow = drawingPanel.PointToWindow(xBeginPoint);
						xEndPointWindow = drawingPanel.PointToWindow(xEndPoint);

						graphics.DrawLine(pen, xBeginPointWindow, xEndPointWindow);

						// グラフィックスの状態を保存
						GraphicsState lineState = graphics.Save();

						// 文字の表示用に角度の情報が必要です。
						ValleLia.Math.Point axisVec = new ValleLia.Math.Point();
						axisVec = axisVectorR;
						float textAngle;
						textAngle = (float)axisVector.AngleXY();
						if (textAngle > 90.1f && textAngle < -89.9f)
						{
							// 文字の表示の向きが下にならないように調整します。
							textAngle += 180.0f;
							axisVec.Reverse();
						}

						textAngle = -textAngle;
						// The perpendicular vector, scaled by half a millimetre in pixels and
						// rounded, gives the half-length of a minor tick, with its Y negated.
						// Example on the X pass: axisVec is (0, 1), so degreeFontSize is 0 and
						// degreeFontHeight is about -2 at 96 dpi, which makes a vertical tick.
						degreeFontSize = (int)ValleLia.Math.Calc.Round(axisVec.X * dpiX * 0.5, 0);
						degreeFontHeight = (int)ValleLia.Math.Calc.Round(-axisVec.Y * dpiX * 0.5, 0);

						// Ticks are walked first along the axis direction and then, after
						// axisVector.Reverse, in the opposite direction. The second reversal
						// returns axisVector to its starting direction before the axes are
						// swapped.
						for (int d = 2; d > 0; d--)
						{
							// クロスカーソルのピッチの値。
							double thisPitch = pitch;

							int index = 1;

							// 今回の中心点
							testPoint = (ValleLia.Math.Point)point;

							// 今回描画対象の直線
							ValleLia.Math.Point nowPointVec = axisVector * pitch;
							PointF testPointF = (testPoint + nowPointVec);

							// 中心点からクリップ範囲の端までの目盛線をすべて描画していきます。
							testPointF = (testPoint + nowPointVec);
							// Ticks sit at multiples of pitch from the cursor point until one
							// leaves the paper-space clip range. index starts at 1, so the 5th,
							// 10th and later ticks are drawn at double length with a label showing
							// thisPitch, their distance from the cursor.
							while (paperRange.Contains(testPointF))
							{
								PointF point2 = (testPoint + nowPointVec);

								// 目盛線を描画
								{
									// 描画対象の点を画面の座標に変換します。
									Point pw = drawingPanel.PointToWindow(point2);

									if (index >= count)
									{
										index = 0;

										// 数値を表示する目盛線は２倍の長さとします。
										int HeightDoubled;
										int WidthDoubled;
										HeightDoubled = (degreeFontHeight * 2);
										WidthDoubled = (degreeFontSize * 2);

										// 目盛線を描画します。
										graphics.DrawLine(pen, pw.X + WidthDoubled, pw.Y + HeightDoubled, pw.X - WidthDoubled, pw.Y - HeightDoubled);

										// グラフィックスのコンテキストを保存
										Matrix backupTransform = graphics.Transform;

										// 数値表示コンテキストの位置へ移動させる。
										float pwY = pw.Y + HeightDoubled;
										graphics.TranslateTransform(pw.X + WidthDoubled, pwY);

										// コンテキストを回転する
										graphics.RotateTransform(textAngle);

										// 描画を行います
										double value;
										value = thisPitch;
										graphics.DrawString(value.ToString(), font, brush, 0.0f, 0.0f, degreeFormat);

										// 画面の座標系に戻す
										graphics.Transform = backupTransform;
									}
									else
									{
										int oneintervalHeightDoubled = degreeFontHeight;
										int oneintervalWidthDoubled = degreeFontSize;
										// 目盛線を描画します。
										graphics.DrawLine(pen, pw.X + oneintervalWidthDoubled, pw.Y + oneintervalHeightDoubled, pw.X - oneintervalWidthDoubled, pw.Y - oneintervalHeightDoubled);
									}

									// 次の目盛の位置
									thisPitch += pitch;
									index++;
									testPoint = (ValleLia.Math.Point)point;
									nowPointVec = axisVector * thisPitch;
									testPointF = (testPoint + nowPointVec);
								}
							}

							// 方向により、向きかえす
							axisVector.Reverse();
						}

						// グラフィックスの状態を元に戻す
						graphics.Restore(lineState);
					}

					// 次の軸へ切り替えます。
					ValleLia.Math.Point nextVectorR = axisVector;
					// The old perpendicular becomes the new axis, and the reversed old axis
					// becomes the new perpendicular.
					nextVectorR.Reverse();
					axisVector = axisVectorR;
					axisVectorR = nextVectorR;
				}

				// 利用したＧＤＩＯＢＪは削除します。
				font.Dispose();
				brush.Dispose();
				pen.Dispose();

				// グラフィックスの状態を元に戻す
				graphics.Restore(graphicsState);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// クロスカーソルのピッチ値とカウント値を取得する。
		/// </summary>
		/// <param name="limit">
		/// ピッチの最大値
		/// </param>
		/// <param name="pitch">
		/// 除算したクロス線の間隔
		/// </param>
		/// <param name="count">
		/// 数値を表示する目盛の間隔
		/// </param>
		public void GetCrossCursorPitch(double limit, ref double pitch, ref int count)
		{
			// Uses the same pitch selection as DrawCrossCursor, with results returned through ref
			// parameters. count is 5 on every path, so pitch always ends up divided by 5. Example:
			// a limit of 50 climbs 0.1, 1 and stops at 10; 50 is not below 50 but 25 is, so pitch
			// is 25 / 5 = 5.
			count = 5;
			pitch = 0.1;
			double pitchBase;
			double pitchArea2, pitchArea5;
			if (1 < limit)
			{
				pitchBase = 0.1;
				while ((pitchBase * 10.0) < limit)
				{
					pitchBase *= 10.0;
				}
				pitch = pitchBase;
			}

			pitchArea5 = pitch * 5;
			if (pitchArea5 < limit)
			{
				pitch = pitchArea5;
				count = 5;
			}
			else
			{
				pitchArea2 = pitch * 2.5;
				if (pitchArea2 < limit)
				{
					pitch = pitchArea2;
					count = 5;
				}
			}

			pitch /= (double)(count);
		}

		/// <summary>
		/// 用紙サイズから用紙名を取得します。
		/// </summary>
		/// <param name="size">用紙サイズ</param>
		/// <returns>用紙名</returns>
		public static string SizeToPaperName(SizeF size)
		{
			string paperName;

			// The size is turned into a string by StringConvert and looked up as a value in the
			// "Paper" value list. A missing list or no match gives the placeholder name.
			string value = StringConvert.ToString(new float[] { size.Width, size.Height });
			paperName = null;

			const string id = "Paper";
			ValueList valueList = Application.ValueLists[id];
			if (valueList != null)
			{
				paperName = valueList.get_NameOfValue(value);
			}

			if (String.IsNullOrEmpty(paperName) == true)
			{
				paperName = "カスタム";
			}

			return paperName;
		}

		/// <summary>
		/// 用紙サイズから用紙の完全名を取得します。
		/// </summary>
		/// <param name="size">用紙サイズ</param>
		/// <returns>用紙の完全名</returns>
		public static string SizeToPaperFullName(SizeF size)
		{
			// Example: a 100 by 200 size with no name in the list gives "カスタム（100mm×200mm）".
			return String.Format("{0}（{1}mm×{2}mm）",
					SizeToPaperName(size),
					size.Width, size.Height);
		}

		/// <summary>
		/// 用紙名から用紙サイズを取得します。
		/// </summary>
		/// <param name="paperName">用紙名</param>
		/// <returns>用紙サイズ</returns>
		public static SizeF PaperNameToSize(string paperName)
		{
			// Each missing step returns SizeF.Empty: no list, no value for the name, or fewer than
			// two numbers. Numbers after the first two are ignored.
			const string id = "Paper";
			ValueList valueList = Application.ValueLists[id];
			if (valueList == null)
			{
				return SizeF.Empty;
			}

			string value = valueList.get_ValueOfName(paperName);
			if (string.IsNullOrEmpty(value) == true)
			{
				return SizeF.Empty;
			}

			float[] values = StringConvert.ToSingleArray(value);
			if (values.Length < 2)
			{
				return SizeF.Empty;
			}

			SizeF size = new SizeF(values[0], values[1]);
			return size;
		}

		/// <summary>
		/// ビューポートバーであるかを判断します。
		/// </summary>
		/// <param name="id">判断するID</param>
		/// <returns>ビューポートバーであるかどうか</returns>
		public static bool IsViewportBarID(int id)
		{
			// Applies the same mask test as IsViewportBar to a raw ID.
			return ((id & 0xfffffff0) == ViewportBarID) ? true : false;
		}

		/// <summary>
		/// ビューポートバーＮｏからＩＤに変換
		/// </summary>
		public static uint ToViewportBarID(int no)
		{
			// Example: number 3 gives 0x80000013. Only 0 to 15 keep the upper bits unchanged.
			return (uint)(no | ViewportBarID);
		}

		/// <summary>
		/// ビューポートバーＩＤからＮｏに変換
		/// </summary>
		public static int ToViewportBarNo(uint id)
		{
			// Keeps the low four bits, which reverses ToViewportBarID for numbers 0 to 15.
			return (int)id & 15;
		}

		/// <summary>
		/// 面積における、最大サイズのビューポートのリストを作る
		/// </summary>
		/// <param name="isPlane">共通平面のビューポートのみを対象とするかどうか</param>
		/// <returns>最大サイズのビューポートのリスト</returns>
		public ViewportList GetLargeSizeViewports(bool isPlane)
		{
			ViewportList largeSizeViewports = new ViewportList();
			// maxArea starts below any real area, so the first eligible viewport is always taken.
			// Areas come from rounded widths and heights.
			double maxArea = -1;
			double area = 0;

			// 最大サイズのビューポートを作る処理
			for (int vpIndex = 0; vpIndex < viewportList.Count; vpIndex++)
			{
				Viewport viewport = viewportList[vpIndex] as Viewport;
				// 共通平面でないビューポートは除外します。
				if (isPlane && viewport.CommonTopPlane == false)
				{
					continue;
				}
				double width = Calc.Round(viewport.Range.Width);
				double height = Calc.Round(viewport.Range.Height);
				area = height * width;

				// A clearly larger area clears the list before adding; an area near the current
				// maximum is appended instead. Example: areas 100, 200, 200 and 150 give a list
				// holding the two 200 viewports. maxArea then takes the latest kept area, even
				// when that is a slightly smaller near-equal value.
				if (maxArea < 0 || area > maxArea || Calc.IsNearValue(maxArea, area))
				{
					if (!Calc.IsNearValue(maxArea, area))
					{
						largeSizeViewports.Clear();
					}
					largeSizeViewports.Add(viewport);
					maxArea = area;
				}
			}

			GC.KeepAlive(this);

			return largeSizeViewports;
		}

	}

}
