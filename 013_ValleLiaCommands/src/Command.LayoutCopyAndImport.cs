/*
 * Builds and updates layouts in the drawing database for commands. It can duplicate a layout
 * together with its viewports, member entities and groups. It can create a new layout with one or
 * two viewports to hold imported data. It also refreshes document settings such as dates and
 * external property data. CopyLayout creates the new layout and viewports first, recreates the
 * source layout's entities through a ReplacedInformation aimed at the new layout, and then relinks
 * text with RestorationTextLink using the ID mapping that info collected. The shorter
 * CreateImportLayout overloads all end in the eight-argument version, and
 * LoadExternalDocumentProperty calls UpdateLayoutLinkedText to back up layouts whose linked text
 * may change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Web.CloudStorage;
using Entity = ValleLia.Entities.Entity;
using Layout = ValleLia.Entities.Drawing.Layout;
using Point = ValleLia.Math.Point;
using View = ValleLia.Math.View;
using Viewport = ValleLia.Entities.Drawing.Viewport;
using Text = ValleLia.Entities.General.Text;
using Layer = ValleLia.Drawing.Layer;

namespace ValleLia.Commands
{
	/// <summary>
	/// コマンドクラスです。
	/// <para>ユーザーの入力から機能を実行するためのクラスです。</para>
	/// </summary>
	public abstract partial class Command
	{
		/// <summary>
		/// 指定ID以外のビューポートを含んだレイアウトを複製（子エンティティを含む）します。
		/// </summary>
		/// <param name="sourceLayoutID">コピー元のレイアウトのID。</param>
		/// <param name="excludeViewportIDs">除外するビューポートのID一覧。</param>
		/// <returns>作成したレイアウト情報。</returns>
		protected NewLayoutInfo CopyLayout(uint sourceLayoutID, UInt32Collection excludeViewportIDs)
		{
			// If the ID resolves to nothing, or to an entity that is not a Layout, the method
			// returns null before anything is created, so callers must check the result before
			// reading LayoutID.
			DbEntity dbEntity = this.database.FindEntity(sourceLayoutID);
			GC.KeepAlive(this);
			Layout sourceLayout = dbEntity as Layout;
			// 対象がレイアウトでない場合は終了
			if (sourceLayout == null)
			{
				// A null result means no layout, viewport or entity has been added to the
				// database.
				return null;
			}

			// 作成結果
			NewLayoutInfo result = new NewLayoutInfo();
			// Maps each copied source viewport ID to its new viewport ID. Viewports that are
			// excluded, or whose ID does not resolve to a Viewport entity, get no entry.
			result.ViewportMappingDict = new Dictionary<uint, uint>();

			// 新規レイアウトを作成
			string destinationName = sourceLayout.Name;
			// The new layout takes a name that the database derives from the source name, not the
			// source name itself.
			string layoutName = this.database.CopyLayoutName(destinationName);
			GC.KeepAlive(this);

			// Paper height and width are gathered into one SizeF and assigned as a single
			// PaperSize value.
			SizeF paperSize = new SizeF();
			paperSize.Height = sourceLayout.PaperHeight;
			paperSize.Width = sourceLayout.PaperWidth;
			Type layoutType = typeof(Layout);

			DbEntity dbEntity2 = this.database.CreateEntity(layoutType);
			GC.KeepAlive(this);

			Layout destinationLayout = (Layout)dbEntity2;

			destinationLayout.Name = layoutName;
			destinationLayout.PaperSize = paperSize;
			destinationLayout.PrintMark = sourceLayout.PrintMark;
			destinationLayout.TabColor = sourceLayout.TabColor;
			destinationLayout.TabGroup = sourceLayout.TabGroup;
			destinationLayout.LayerMask = sourceLayout.LayerMask;
			destinationLayout.ExternalLayerMask = sourceLayout.ExternalLayerMask;
			destinationLayout.ExternalGroupMask = sourceLayout.ExternalGroupMask;
			destinationLayout.LayerPrintDesigns = sourceLayout.LayerPrintDesigns;
			destinationLayout.ExternalLayerPrintDesigns = sourceLayout.ExternalLayerPrintDesigns;
			// Besides paper size, the copy takes the source's print mark, tab colour and tab
			// group, layer and external layer/group masks, print designs, and drawing info
			// property.
			destinationLayout.SetDrawingInfoProperty(sourceLayout.GetDrawingInfoProperty());

			result.LayoutID = destinationLayout.ID;

			// コピー元のビューポートを取得
			Layouts layouts = this.database.Layouts;
			GC.KeepAlive(this);

			// The drawing-side layout object with the same ID supplies the ordered viewport list
			// that the loop copies.
			ValleLia.Drawing.Layout sourceLayoutForView = layouts[sourceLayout.ID];
			// sortNo starts at the viewport count and drops by one for every listed viewport,
			// excluded or not, so each copy keeps its original slot. For example, with three
			// viewports and the second excluded, the first copy gets 3, the third gets 1, and 2
			// stays unused.
			int sortNo = sourceLayoutForView.ViewportList.Count;
			foreach (ValleLia.Drawing.Viewport sourceViewport in sourceLayoutForView.ViewportList.List)
			{
				// 除外対象のビューポートである場合はスキップ
				if (excludeViewportIDs.Contains(sourceViewport.ID))
				{
					// Decrementing before skipping keeps the numbers of the remaining viewports
					// aligned with their positions in the source list.
					--sortNo;
					continue;
				}

				DbEntity dbEntity3 = this.database.FindEntity(sourceViewport.ID);
				GC.KeepAlive(this);

				Viewport sourceViewportEntity = dbEntity3 as Viewport;
				// An ID that does not resolve to a Viewport entity creates nothing here, but it
				// still uses up its sort number below.
				if (sourceViewportEntity != null)
				{
					// ビューポートを作成
					Type viewportType = typeof(Viewport);

					DbEntity dbEntity4 = this.database.CreateEntity(viewportType);
					GC.KeepAlive(this);

					Viewport destinationViewport = (Viewport)dbEntity4;

					// The copy is attached to the new layout first. CopyBasicData is then followed
					// by explicit copies of range, offset, external double/single status and
					// hollow ranges.
					destinationViewport.LayoutID = destinationLayout.ID;
					destinationViewport.CopyBasicData(sourceViewportEntity);
					RectangleF range = sourceViewportEntity.Range;
					destinationViewport.Range = range;
					Point offset = sourceViewportEntity.Offset;
					destinationViewport.Offset = offset;
					destinationViewport.SortNo = sortNo;
					destinationViewport.ExternalDoubleSingleStatus = sourceViewportEntity.ExternalDoubleSingleStatus;
					destinationViewport.HollowRangeList = sourceViewportEntity.HollowRangeList;
					uint id = sourceViewport.ID;
					result.ViewportMappingDict[id] = destinationViewport.ID;
				}

				--sortNo;
			}

			// レイアウトに属するエンティティを取得
			ValleLia.Entities.FindEntitiesByLayoutID findEntity = new ValleLia.Entities.FindEntitiesByLayoutID(sourceLayoutID);
			// Gathers every entity whose layout ID is the source layout; these are recreated below
			// under the new layout.
			DbEntities oldEntities = this.database.FindEntities(findEntity);
			GC.KeepAlive(this);

			// グループを取得
			DbEntities entities = oldEntities;
			UInt32Collection groupIDs = new UInt32Collection();
			foreach (DbEntity entity in oldEntities.Values)
			{
				Entity hasGroupIDEntity = entity as Entity;
				if (hasGroupIDEntity != null)
				{
					// A GroupID of 0 means no group. Each nonzero group ID is collected once, so a
					// group shared by several entities is added only once.
					if (hasGroupIDEntity.GroupID != 0 && !groupIDs.Contains(hasGroupIDEntity.GroupID))
					{
						groupIDs.Add(hasGroupIDEntity.GroupID);
					}
				}
			}

			foreach (uint groupID in groupIDs)
			{
				// Group IDs that do not resolve to a Group entity are skipped without notice.
				Group group = this.FindEntity(groupID) as Group;
				if (group != null)
				{
					// entities is the same collection as oldEntities, so each group added here is
					// part of the set that CreateEntities and RestorationTextLink receive.
					entities.Add(group);
				}
			}

			// 階層の復元情報
			ReplacedInformation info = new ReplacedInformation();

			// 復元対象を設定
			info.ReplaceLayer = false;
			// Group, layout and document settings references of the recreated entities are
			// replaced, while layer and private viewport references are not. The targets are the
			// new layout, through DefaultLayout, and the current document settings entity, through
			// DefaultDocumentSettings. After CreateEntities, the source layout ID is also entered
			// into info's dictionary before RestorationTextLink resolves IDs through info.
			info.ReplaceGroup = true;
			info.ReplaceLayout = true;
			info.ReplaceDocumentSettings = true;
			info.ReplacePrivateViewport = false;

			// 復元先のレイアウトを設定
			info.DefaultLayout = destinationLayout.ID;

			// 復元先の図面設定を設定
			info.DefaultDocumentSettings = this.GetDocumentSettingsEntity().ID;

			// エンティティを復元
			this.database.CreateEntities(entities, info);
			GC.KeepAlive(this);

			// レイアウト情報を復元するためにディクショナリを登録
			info.Dictionary[sourceLayoutID] = destinationLayout.ID;

			// 文字列にリンクするエンティティを復元
			this.RestorationTextLink(entities, info);

			// 外部参照図面の取り込み位置を復元
			FrameExternalReferenceSetting referenceSetting = this.database.FrameExternalReferenceSetting;
			GC.KeepAlive(this);

			// The frame external reference placement stored for the source layout is read and
			// stored again under the new layout ID, so the copy keeps the same import position.
			FrameExternalReferenceSetting.ReferenceLayout referenceLayout = referenceSetting.GetReferenceLayout(sourceLayout.ID);
			uint destinationID = destinationLayout.ID;
			this.database.SetFrameExternalReferenceLayout(destinationID, referenceLayout);
			GC.KeepAlive(this);

			GC.KeepAlive(this);

			// The caller receives the new layout ID and the viewport mapping. The entity ID
			// mapping stays inside info and is not returned.
			return result;
		}

		/// <summary>
		/// レイアウトを複製（子エンティティを含む）します。
		/// </summary>
		/// <param name="sourceLayoutID">コピー元のレイアウトのID。</param>
		/// <returns>作成したレイアウト情報。</returns>
		protected NewLayoutInfo CopyLayout(uint sourceLayoutID)
		{
			// An empty exclusion list makes every viewport of the source layout eligible for
			// copying.
			return this.CopyLayout(sourceLayoutID, new UInt32Collection());
		}

		/// <summary>
		/// インポート用の新しいレイアウトを生成します。
		/// </summary>
		/// <param name="tabGroup">タブグループ名称。</param>
		/// <param name="layoutName">レイアウト名称。</param>
		/// <param name="viewName">ビュー名称。</param>
		/// <param name="select">生成したレイアウトを開くかどうか。</param>
		/// <param name="fit">外部データをフィットさせるかどうか。</param>
		/// <param name="dispLayerFileNameCollection">表示レイヤファイル名コレクション。</param>
		/// <param name="drawSize">用紙サイズ外枠区分値。</param>
		/// <param name="drawScale">縮尺。</param>
		/// <returns>生成したレイアウトのID。インポートする図形が無い場合「0」</returns>
		protected uint CreateImportLayout(string tabGroup, string layoutName, string viewName, bool select, bool fit, StringCollection dispLayerFileNameCollection, string drawSize, double drawScale)
		{
			Type layoutType = typeof(Layout);
			// The layout entity is created first so that its ID is available for ordering,
			// viewport ownership and selection below.
			DbEntity dbEntity = this.database.CreateEntity(layoutType);
			GC.KeepAlive(this);

			Layout layout = (Layout)dbEntity;

			// DocumentDrawingLayerVisibilityRule再作成
			layout.InitializeLayerMaskFromDatabase();

			layout.Name = layoutName;

			// 既定の用紙サイズは「A1」相当
			SizeF paperSize = new SizeF(841, 594);
			// size stays equal to paperSize and is later used for the viewport range and centre,
			// so both follow any override from the value list.
			SizeF size = paperSize;
			string valueListName = "Paper";
			// The paper value list is optional. Without it, the layout keeps the 841 by 594
			// default whatever drawSize says.
			ValueList paperSettings = Application.ValueLists[valueListName];
			if (paperSettings != null)
			{
				// 用紙サイズ外枠区分値の指定値が「0」～「3」以外の場合は、「1」を設定する
				if (drawSize != "0" && drawSize != "1" && drawSize != "2" && drawSize != "3")
				{
					// Any other value, including null, becomes "1", so the lookup below only ever
					// uses one of the names A0 to A3.
					drawSize = "1";
				}
				string paperSetting = paperSettings.get_ValueOfName("A" + drawSize);
				if (!string.IsNullOrEmpty(paperSetting))
				{
					// The setting string is parsed into floats and only the first two are used, as
					// width then height. Fewer than two values leave the default size in place.
					float[] sizeFloat = StringConvert.ToSingleArray(paperSetting);
					if (sizeFloat.Length >= 2)
					{
						size = new SizeF(sizeFloat[0], sizeFloat[1]);
						paperSize = size;
					}
				}
			}
			layout.PaperSize = paperSize;
			// A null or empty tab group falls back to the current layout's group. With no current
			// layout, the tab group is not assigned at all.
			if (!string.IsNullOrEmpty(tabGroup))
			{
				layout.TabGroup = tabGroup;
			}
			else
			{
				// パラメータファイルのデフォルトのタブグループがない場合は現在のレイアウトと同じグループに置く
				ValleLia.Drawing.Layout currentLayout = this.database.CurrentLayout;
				GC.KeepAlive(this);

				if (currentLayout != null)
				{
					layout.TabGroup = currentLayout.TabGroup;
				}
			}

			// The new layout is inserted at index 0 of the layout order.
			this.InsertLayoutOrder(0, layout.ID);

			Type viewportType = typeof(Viewport);
			DbEntity dbEntity2 = this.database.CreateEntity(viewportType);
			GC.KeepAlive(this);
			Viewport viewport = (Viewport)dbEntity2;

			// The single viewport belongs to the new layout through LayoutID.
			viewport.LayoutID = layout.ID;

			// A name equal to the marker string is treated like an empty name, and a fresh name is
			// generated from the viewport's ViewName instead.
			if (!string.IsNullOrEmpty(viewName) && viewName != "#####_CommonTopPlane_$$$$$")
			{
				viewport.Name = viewName;
			}
			else
			{
				viewport.Name = this.GetNewViewportName(viewport.ViewName, true);
			}

			viewport.Scale = drawScale;
			// The viewport range covers the whole sheet, starting at the origin.
			RectangleF range = new RectangleF(0, 0, size.Width, size.Height);
			viewport.Range = range;
			// The centre is the sheet centre divided by the scale, truncated to integers. With the
			// default A1 sheet and scale 0.01, this gives 420.5 / 0.01 = 42050 and 297 / 0.01 =
			// 29700.
			int height = (int)(size.Height * 0.5 / drawScale);
			Point center = new Point((int)(size.Width * 0.5 / drawScale), (int)height, 0);
			viewport.Center = center;
			viewport.GridPitch = 1000;
			viewport.EnabledFloorHeightLine = true;
			viewport.SetAutoHiddenLineFromSettings();
			// A null or empty list leaves the viewport layer mask untouched, so every layer keeps
			// its database display state.
			if (dispLayerFileNameCollection != null && dispLayerFileNameCollection.Count > 0)
			{
				// ビューポートのレイヤマスクを取得
				Mask layerMask = viewport.LayerMask;
				// ビューポートのレイヤマスクを調整（パラメータファイルの表示状態ベース）
				Layers layers = this.database.Layers;
				GC.KeepAlive(this);

				foreach (Layer layer in layers.LayerCollection)
				{
					string dispFileName;
					// A layer without a file name is matched as an empty string, so it stays shown
					// only if the list holds an empty entry.
					if (layer.Filename != null)
					{
						dispFileName = layer.Filename;
					}
					else
					{
						dispFileName = "";
					}
					// 表示レイヤファイル一覧に取込むレイヤのファイル名が含まれていない場合
					if (!dispLayerFileNameCollection.Contains(dispFileName))
					{
						// データベースの表示状態だけの操作なのでマスクを直接操作
						layerMask.set_Display(layer.ID, false);
					}
				}
				// Only Display flags are cleared in the loop; layers already hidden in the mask
				// are never turned back on.
				viewport.LayerMask = layerMask;
			}

			// ビューポートを取得
			if (fit)
			{
				Viewports viewports = this.database.Viewports;
				GC.KeepAlive(this);

				ValleLia.Drawing.Viewport vp = viewports[viewport.ID];
				RectangleF fitRange = new RectangleF();
				// GetFitRange fills fitRange through ref and reports whether a range was found.
				// When it returns false, the viewport keeps the centre and scale computed above.
				bool getFit = this.database.GetFitRange(vp, ref fitRange);
				GC.KeepAlive(this);

				if (getFit)
				{
					viewport.Fit(fitRange, true);
				}
			}

			// 取り込んだ後に作成したレイアウトを開く設定の場合
			if (select)
			{
				// 画面左下のレイアウトタブを再描画する（レイアウトの追加を反映させるため）
				this.database.UpdateTabPanel();
				this.SelectLayout(layout.ID);
			}
			uint createdLayoutID = layout.ID;
			// The new layout's frame external reference layout is set to null, unlike CopyLayout,
			// which carries over the source layout's value.
			this.database.SetFrameExternalReferenceLayout(createdLayoutID, null);
			GC.KeepAlive(this);

			uint result = layout.ID;
			GC.KeepAlive(this);

			return result;
		}

		/// <summary>
		/// インポート用の新しいレイアウトを生成します。
		/// </summary>
		/// <param name="tabGroup">タブグループ名称。</param>
		/// <param name="layoutName">レイアウト名称。</param>
		/// <param name="viewName">ビュー名称。</param>
		/// <param name="select">生成したレイアウトを開くかどうか。</param>
		/// <param name="fit">外部データをフィットさせるかどうか。</param>
		/// <param name="dispLayerFileNameCollection">表示レイヤファイル名コレクション。</param>
		/// <returns>生成したレイアウトのID。インポートする図形が無い場合「0」</returns>
		protected uint CreateImportLayout(string tabGroup, string layoutName, string viewName, bool select, bool fit, StringCollection dispLayerFileNameCollection)
		{
			// Supplies size class "1" and scale 0.01, which the eight-argument overload uses for
			// the paper lookup and the viewport scale.
			return this.CreateImportLayout(tabGroup, layoutName, viewName, select, fit, dispLayerFileNameCollection, "1", 0.01);
		}

		/// <summary>
		/// インポート用の新しいレイアウトを生成します。
		/// </summary>
		/// <param name="tabGroup">タブグループ名称。</param>
		/// <param name="layoutName">レイアウト名称。</param>
		/// <param name="viewName">ビュー名称。</param>
		/// <param name="select">生成したレイアウトを開くかどうか。</param>
		/// <param name="fit">外部データをフィットさせるかどうか。</param>
		/// <param name="dispLayerFileName1">表示レイヤファイル名１。</param>
		/// <param name="dispLayerFileName2">表示レイヤファイル名２。</param>
		/// <param name="drawSize">用紙サイズ外枠区分値。</param>
		/// <param name="drawScale">縮尺。</param>
		/// <returns>生成したレイアウトのID。インポートする図形が無い場合「0」</returns>
		protected uint CreateImportLayout(string tabGroup, string layoutName, string viewName, bool select, bool fit, string dispLayerFileName1, string dispLayerFileName2, string drawSize, double drawScale)
		{
			// The second name is added only when the first is non-null and the second differs from
			// it. A null first name therefore yields an empty list, which means no layer masking.
			StringCollection layerFileNames = new StringCollection();
			if (dispLayerFileName1 != null)
			{
				layerFileNames.Add(dispLayerFileName1);
				if (dispLayerFileName2 != null && !layerFileNames.Contains(dispLayerFileName2))
				{
					layerFileNames.Add(dispLayerFileName2);
				}
			}
			GC.KeepAlive(this);

			return this.CreateImportLayout(tabGroup, layoutName, viewName, select, fit, layerFileNames, drawSize, drawScale);
		}

		/// <summary>
		/// インポート用の新しいレイアウトを生成します。
		/// </summary>
		/// <param name="tabGroup">タブグループ名称。</param>
		/// <param name="layoutName">レイアウト名称。</param>
		/// <param name="viewName">ビュー名称。</param>
		/// <param name="select">生成したレイアウトを開くかどうか。</param>
		/// <param name="fit">外部データをフィットさせるかどうか。</param>
		/// <param name="dispLayerFileName1">表示レイヤファイル名１。</param>
		/// <param name="dispLayerFileName2">表示レイヤファイル名２。</param>
		/// <returns>生成したレイアウトのID。インポートする図形が無い場合「0」</returns>
		protected uint CreateImportLayout(string tabGroup, string layoutName, string viewName, bool select, bool fit, string dispLayerFileName1, string dispLayerFileName2)
		{
			// Uses the same defaults as the other short overload: size class "1" and scale 0.01.
			return this.CreateImportLayout(tabGroup, layoutName, viewName, select, fit, dispLayerFileName1, dispLayerFileName2, "1", 0.01);
		}

		/// <summary>
		/// インポート用の新しいレイアウトを生成します。
		/// </summary>
		/// <param name="tabGroup">タブグループ名称。</param>
		/// <param name="layoutName">生成するレイアウト名称。</param>
		/// <param name="viewNameTop">ビュー名称（平面図）。</param>
		/// <param name="viewNameFront">ビュー名称（正面図）。</param>
		/// <param name="select">生成したレイアウトを開くかどうか。</param>
		/// <param name="fit">外部データをフィットさせるかどうか。</param>
		/// <param name="dispLayerFileNameCollection">表示レイヤファイル名コレクション。</param>
		/// <returns>生成したレイアウトのID。インポートする図形が無い場合「0」</returns>
		protected uint CreateImportLayoutTopAndFront(string tabGroup, string layoutName, string viewNameTop, string viewNameFront, bool select, bool fit, StringCollection dispLayerFileNameCollection)
		{
			Type layoutType = typeof(Layout);
			DbEntity dbEntity = this.database.CreateEntity(layoutType);
			GC.KeepAlive(this);

			Layout layout = (Layout)dbEntity;

			layout.Name = layoutName;

			// 用紙サイズを「A1」相当に設定
			SizeF paperSize = new SizeF(841, 594);
			// This variant always uses 841 by 594 and never consults the paper value list, and its
			// viewports use a fixed scale of 0.01.
			layout.PaperSize = paperSize;
			if (!string.IsNullOrEmpty(tabGroup))
			{
				layout.TabGroup = tabGroup;
			}
			else
			{
				// パラメータファイルのデフォルトのタブグループがない場合は現在のレイアウトと同じグループに置く
				ValleLia.Drawing.Layout currentLayout = this.database.CurrentLayout;
				GC.KeepAlive(this);

				if (currentLayout != null)
				{
					layout.TabGroup = currentLayout.TabGroup;
				}
			}

			this.InsertLayoutOrder(0, layout.ID);

			Type viewportType = typeof(Viewport);
			DbEntity dbEntity2 = this.database.CreateEntity(viewportType);
			GC.KeepAlive(this);

			Viewport viewportTop = (Viewport)dbEntity2;

			viewportTop.LayoutID = layout.ID;
			viewportTop.Name = viewNameTop;
			viewportTop.Scale = 0.01;
			// The sheet is split into two equal halves. The top viewport takes the left half,
			// which on the default sheet is 420.5 wide by 594 high.
			RectangleF range = new RectangleF(0, 0, paperSize.Width / 2, paperSize.Height);
			viewportTop.Range = range;
			// Both viewports start centred on the empty point; the fit step below may move them.
			Point center = Point.Empty;
			viewportTop.Center = center;
			// Sort numbers 1 and 2 are fixed for the top and front viewports.
			viewportTop.SortNo = 1;
			viewportTop.GridPitch = 1000;
			viewportTop.EnabledFloorHeightLine = true;
			viewportTop.SetAutoHiddenLineFromSettings();

			Type viewportType2 = typeof(Viewport);
			DbEntity dbEntity3 = this.database.CreateEntity(viewportType2);
			GC.KeepAlive(this);

			Viewport viewportFront = (Viewport)dbEntity3;

			viewportFront.LayoutID = layout.ID;
			viewportFront.Name = viewNameFront;
			viewportFront.Scale = 0.01;
			View frontView = viewportFront.View;
			// The front viewport differs from the top one by an elevation of 90 on its view. View
			// is read, changed and assigned back as a whole.
			frontView.Elevation = 90;
			viewportFront.View = frontView;
			// The front viewport starts at half the paper width (420.5 on the default sheet) and
			// has the same width and full height.
			RectangleF range2 = new RectangleF(paperSize.Width / 2, 0, paperSize.Width / 2, paperSize.Height);
			viewportFront.Range = range2;
			Point center2 = Point.Empty;
			viewportFront.Center = center2;
			viewportFront.SortNo = 2;
			viewportFront.GridPitch = 1000;
			viewportFront.EnabledFloorHeightLine = true;
			viewportFront.SetAutoHiddenLineFromSettings();

			// 表示レイヤプロセス2010→2012対応改善の結果、
			// 2010で作成したレイアウトが2012以降で表示されない現象が発生するため以下の改修を実施した。
			// 【概要】
			// 旧仕様では表示レイヤの状態をビューポート単位で保持していたが、
			// 本改修では表示レイヤの状態をビューポートではなくレイアウトで保持することにした。
			// なお、ビューポート単位で表示レイヤの状態を保持する機能自体は存在しているものの取込み時に
			// レイアウト単位に移行するため、以降は機能として使用しないこと。
			// 【レイアウト単位の表示レイヤマスクの状態の作成手順】
			// データベースの表示状態（Visible）をベースにレイアウト単位の表示レイヤマスク（LayerMask）に登録し、
			// 表示レイヤパラメータファイル内に出力された構成図設定レイヤの表示状態を参照して調整を行う。
			if (dispLayerFileNameCollection != null && dispLayerFileNameCollection.Count > 0)
			{
				// レイアウトのレイヤマスクを取得（データベースの表示状態ベース）
				Mask layerMask = layout.LayerMask;
				// レイアウトのレイヤマスクを調整（パラメータファイルの表示状態ベース）
				Layers layers = this.database.Layers;
				GC.KeepAlive(this);
				foreach (Layer layer in layers.LayerCollection)
				{
					string dispFileName;
					if (layer.Filename != null)
					{
						dispFileName = layer.Filename;
					}
					else
					{
						dispFileName = "";
					}
					// 表示レイヤファイル一覧に取込むレイヤのファイル名が含まれていない場合
					if (!dispLayerFileNameCollection.Contains(dispFileName))
					{
						// データベースの表示状態だけの操作なのでマスクを直接操作
						layerMask.set_Display(layer.ID, false);
					}
				}
				// Here the adjusted mask is stored on the layout, not on either viewport, so both
				// viewports share one layer display state.
				layout.LayerMask = layerMask;
			}

			// ビューポートを取得
			if (fit)
			{
				Viewports viewports = this.database.Viewports;
				GC.KeepAlive(this);

				ValleLia.Drawing.Viewport vp = viewports[viewportTop.ID];
				RectangleF fitRange = new RectangleF();
				bool getFit = this.database.GetFitRange(vp, ref fitRange);
				GC.KeepAlive(this);

				if (getFit)
				{
					viewportTop.Fit(fitRange, true);
				}
				Viewports viewports2 = this.database.Viewports;
				GC.KeepAlive(this);

				ValleLia.Drawing.Viewport vp2 = viewports2[viewportFront.ID];
				// fitRange is reused for the front viewport and overwritten by this second call,
				// so each viewport is fitted to its own range.
				bool getFit2 = this.database.GetFitRange(vp2, ref fitRange);
				GC.KeepAlive(this);

				if (getFit2)
				{
					viewportFront.Fit(fitRange, true);
				}
			}

			// 取り込んだ後に作成したレイアウトを開く設定の場合
			if (select)
			{
				// 画面左下のレイアウトタブを再描画する（レイアウトの追加を反映させるため）
				this.database.UpdateTabPanel();
				this.SelectLayout(layout.ID);
			}
			uint createdLayoutID = layout.ID;
			this.database.SetFrameExternalReferenceLayout(createdLayoutID, null);
			GC.KeepAlive(this);

			uint result = layout.ID;
			GC.KeepAlive(this);

			return result;
		}

		/// <summary>
		/// ドキュメント設定の現在日時を更新します。
		/// </summary>
		protected void UpdateCurrentDateTime()
		{
			// Stamps the document settings with the local time from DateTime.Now.
			DocumentSettings settings = this.GetDocumentSettingsEntity();
			DateTime currentDateTime = DateTime.Now;
			settings.CurrentDateTime = currentDateTime;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ドキュメント設定の最終ファイル更新日時を更新します。
		/// </summary>
		protected void UpdateLastFileWriteDateTime()
		{
			DocumentSettings settings = this.GetDocumentSettingsEntity();

			string fileName;
			// 図面変換中は、変換対象データベースから作成されるため、
			// 最上位ドキュメント（変換元）の情報が取得されてしまうので以下の対応を実施
			if (this.database.IsExternal)
			{
				// For an external database, the file comes from its reference setting. A
				// cloud-stored file resolves to its local cache path through the parent database's
				// document.
				if (this.database.ExternalReferenceSettingItem.IsCloudStorageFile)
				{
					Database dbase = this.database;
					string cloudStorageService = dbase.ExternalReferenceSettingItem.CloudStorageService;
					fileName = dbase.ParentDatabase.Document.CloudStorageFileManager.GetCacheFile(cloudStorageService, dbase.ExternalReferenceSettingItem.FileName, false);
				}
				else
				{
					fileName = this.database.ExternalReferenceSettingItem.FileName;
				}
			}
			else
			{
				// For the top document, a cloud-stored file likewise resolves to its cache file;
				// otherwise the document file name is used.
				if (this.DocumentIsCloudStorageFile)
				{
					fileName = this.Document.CloudStorageFileManager.GetCacheFile(this.DocumentCloudStorageService, this.DocumentCloudStoragePath, false);
				}
				else
				{
					fileName = this.DocumentFileName;
				}
			}

			// When the resolved path does not exist, LastFileWriteDateTime keeps its previous
			// value. File.Exists also returns false for a null or empty path.
			if (File.Exists(fileName))
			{
				DateTime lastFileWriteDateTime = File.GetLastWriteTime(fileName);
				settings.LastFileWriteDateTime = lastFileWriteDateTime;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 外部参照図面のプロパティを読み込みます。
		/// </summary>
		/// <param name="forceLoad">強制的に再取得を行う場合true</param>
		/// <returns>プロパティの参照設定を行っている場合true</returns>
		/// <remarks>外部参照図面のレイアウト内にある「リンク文字」を更新します。</remarks>
		protected bool LoadExternalDocumentProperty(bool forceLoad)
		{
			// 外部参照図面の場合はプロパティを読みこまない
			if (this.database.IsExternal)
			{
				// External databases never load properties and always report false.
				GC.KeepAlive(this);
				return false;
			}

			DocumentSettings settings = this.GetDocumentSettingsEntity();

			ExternalDocumentPropertySetting setting = settings.GetExternalDocumentPropertySetting();
			// Work happens only when a setting exists and either its status is Requested or the
			// caller forces a reload; otherwise the method returns false.
			if (setting.Exists)
			{
				if (setting.ReferenceStatus == ExternalDocumentPropertySetting.Status.Requested || forceLoad)
				{
					// The current cursor is saved so it can be restored after loading, and the
					// wait cursor is shown in the meantime.
					Cursor currentCursor = Application.MainForm.Cursor;
					Application.MainForm.Cursor = Application.Cursors["WaitCursor"];

					string[] errors = new string[0];

					string filepath = setting.Filename;
					if (setting.IsCloudStorageFile)
					{
						// A cloud-stored reference file is downloaded first, and the returned
						// local path replaces the file name.
						filepath = this.Document.CloudStorageFileManager.DownloadFile(setting.CloudStorageService, setting.Filename, false);
					}

					// Three cases follow: a usable path, a named file that produced no path, and
					// no file named at all.
					if (!string.IsNullOrEmpty(filepath))
					{
						if (File.Exists(filepath))
						{
							// 外部参照図面のプロパティを読み込む
							ExternalDocumentPropertyData data = new ExternalDocumentPropertyData();

							string fn;

							// 最上位の図面のパスを取得
							if (this.DocumentIsCloudStorageFile)
							{
								fn = this.DocumentCloudStoragePath;
							}
							else
							{
								fn = this.DocumentFileName;
							}

							//ファイル名部分を取得する。
							string curFileName = Path.GetFileName(fn);

							// Load receives only the file name part of the top document's path and
							// returns an array of error messages, which is empty on success.
							errors = data.Load(filepath, curFileName);
							if (errors.Length == 0)
							{
								// The old property data is compared with the new data before the
								// new data is stored, so layouts affected by either set are backed
								// up.
								this.UpdateLayoutLinkedText(settings.GetExternalDocumentPropertyData(), data);

								settings.SetExternalDocumentPropertyData(data);

								// プロパティを参照完了に設定
								setting.ReferenceStatus = ExternalDocumentPropertySetting.Status.Finished;
							}
						}
						else
						{
							// A path that is not on disk produces the same not-found message as an
							// unresolved one, and the reporting loop below matches on that exact
							// text.
							errors = new string[] { "参照ファイルが見つかりません。" };
						}
					}
					else if (!string.IsNullOrEmpty(setting.Filename))
					{
						// ファイルが指定されているが、見つからない場合
						errors = new string[] { "参照ファイルが見つかりません。" };
					}
					else
					{
						// ファイルが指定がない場合
						setting = null;

						// With no file named, linked text is updated against no new data and the
						// setting itself is cleared. errors stays empty, so the error branch is
						// not taken.
						this.UpdateLayoutLinkedText(settings.GetExternalDocumentPropertyData(), null);
					}
					// On any error, linked text is refreshed against no new data, the status
					// becomes Error, and each message is reported.
					if (errors.Length > 0)
					{
						// エラーが発生した場合
						this.UpdateLayoutLinkedText(settings.GetExternalDocumentPropertyData(), null);

						// プロパティをエラーに設定
						setting.ReferenceStatus = ExternalDocumentPropertySetting.Status.Error;

						// エラーダイアログを表示
						for (int index = 0; index < errors.Length; index++)
						{
							string error = errors[index];
							Application.Message.Stock.Error(string.Format("図面のプロパティの参照ファイルの読み込みに失敗しました。（{0}）", error));

							// The not-found message is followed by the file name, prefixed with
							// the cloud service name for cloud files.
							if (error == "参照ファイルが見つかりません。")
							{
								if (setting.IsCloudStorageFile)
								{
									Application.Message.Stock.Error(CloudStorageManager.GetServiceName(setting.CloudStorageService) + " - " + setting.Filename);
								}
								else
								{
									Application.Message.Stock.Error(setting.Filename);
								}
							}
						}
					}
					// The setting is stored back in every handled case, as null when no file was
					// named.
					settings.SetExternalDocumentPropertySetting(setting);

					Application.MainForm.Cursor = currentCursor;

					GC.KeepAlive(this);
					// True means a load was attempted, whether or not it succeeded.
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 文字列にリンクするエンティティを復元します。
		/// </summary>
		/// <param name="oldEntities">作成元のエンティティ。</param>
		/// <param name="info">復元用の作成情報。</param>
		private void RestorationTextLink(DbEntities oldEntities, ReplacedInformation info)
		{
			// For each source Text, the copy is found through info's ID mapping, where 0 means the
			// entity was not copied. Non-text entities and texts without a copy are skipped.
			foreach (DbEntity entity in oldEntities)
			{
				Text oldText = entity as Text;
				if (oldText == null)
				{
					continue;
				}
				uint destinationID = info.GetNewID(entity.ID);
				if (destinationID == 0)
				{
					continue;
				}
				Text newText = this.FindEntity(destinationID) as Text;
				if (newText == null)
				{
					continue;
				}
				// The copy receives the source text's StringFormat before its links are
				// redirected.
				newText.StringFormat = oldText.StringFormat;

				foreach (LinkageItem item in oldText.GetLinkageItems())
				{
					// Each linkage item that points to a copied entity is redirected to the copy.
					// Items with no mapping, or whose mapping gives back the same ID, are left as
					// they are.
					uint id = info.GetNewID(item.ID);
					if (id != 0)
					{
						uint oldId = item.ID;
						if (id != oldId)
						{
							newText.ReplaceTextLinkageEntity(oldId, id);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 変更が発生しているレイアウトを更新します。
		/// </summary>
		/// <param name="olddata">未更新の要素群</param>
		/// <param name="newdata">更新要素群（再割付アイテム追加）</param>
		/// <remarks>外部参照図面のレイアウト内にある「リンク文字」を更新します。</remarks>
		private void UpdateLayoutLinkedText(ExternalDocumentPropertyData olddata, ExternalDocumentPropertyData newdata)
		{
			// ビューポートを除くエンティティのみデリゲートが実装されているため、
			// 再計算の通信量を抑えるためにレイアウトを単位に更新する

			// パス名－図面プロパティに対して、一箇所も図面プロパティを指定していない場合は更新不要
			if (!(olddata.HasDrawingInfoProperty || (newdata != null && newdata.HasDrawingInfoProperty)))
			{
				// olddata is dereferenced above without a null check, so callers must pass a
				// non-null value; newdata may be null. This early return applies when neither set
				// holds any drawing info property, so no layout needs a backup.
				GC.KeepAlive(this);
				return;
			}

			// すべてのレイアウトについて
			uint[] layoutOrder = this.database.LayoutOrder;
			GC.KeepAlive(this);

			// Every layout in the database's layout order is examined, and IDs that do not resolve
			// to a Layout are skipped.
			for (int index = 0 ; index < layoutOrder.Length ; ++index)
			{
				uint id = layoutOrder[index];
				DbEntity dbEntity = this.database.FindEntity(id);
				GC.KeepAlive(this);

				Layout layout = dbEntity as Layout;
				if (layout != null)
				{
					// linkedListにリンクする可能性のある文字列を参照
					List<uint> linkedList = layout.GetLinkedList();
					// Only the first linked key that resolves to a Text decides for the layout. If
					// the old or new data holds a drawing info property for its tab group and
					// name, the layout is backed up, and the loop stops either way.
					if (linkedList != null)
					{
						// 文字列に含まれるかどうか
						foreach (uint key in linkedList)
						{
							DbEntity dbEntity2 = this.database.FindEntity(key);
							GC.KeepAlive(this);

							bool isText = dbEntity2 is Text;

							if (isText)
							{
								if (olddata.ContainsDrawingInfoProperty(layout.TabGroup, layout.Name) ||
									(newdata != null && newdata.ContainsDrawingInfoProperty(layout.TabGroup, layout.Name)))
								{
									layout.Backup();
								}
								break;
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// レイアウトに対するビューポート名の情報の一覧を取得します。
		/// </summary>
		/// <param name="database">データベース。</param>
		/// <param name="findEntity">エンティティから取得するかどうか。</param>
		/// <returns>文字列を格納した配列。</returns>
		/// <remarks>外部参照図面で設定※のビューポート名を持つ場合の制御のために追加</remarks>
		protected static List<string> GetViewportNames(Database database, bool findEntity)
		{
			// Names are collected without duplicates and without empty values, so the returned
			// list may be empty.
			List<string> viewNames = new List<string>();
			// With findEntity true, names come from every entity: private viewport names, except
			// the marker string, and names of Viewport entities.
			if (findEntity)
			{
				foreach (DbEntity entity in database.Entities)
				{
					ValleLia.Entities.IPrivateViewport privateVeiw = entity as ValleLia.Entities.IPrivateViewport;
					if (privateVeiw != null)
					{
						string viewname = privateVeiw.GetViewportName();
						if (!string.IsNullOrEmpty(viewname) && viewname != "#####_CommonTopPlane_$$$$$" && viewNames.Contains(viewname) == false)
						{
							viewNames.Add(viewname);
						}
					}
					else
					{
						Viewport view = entity as Viewport;
						if (view != null)
						{
							if (!string.IsNullOrEmpty(view.Name) && !viewNames.Contains(view.Name))
							{
								viewNames.Add(view.Name);
							}
						}
					}
				}
			}
			else
			{
				// Otherwise names come from the drawing-side viewports, plus the parent database's
				// viewports when this database is external.
				foreach (ValleLia.Drawing.Viewport view in database.Viewports.Values)
				{
					if (!string.IsNullOrEmpty(view.Name) && !viewNames.Contains(view.Name))
					{
						viewNames.Add(view.Name);
					}
				}
				// 自分自身が外部図面なら親のビューポート名も含める
				if (database.IsExternal == true)
				{
					foreach (ValleLia.Drawing.Viewport view in database.ParentDatabase.Viewports.Values)
					{
						if (!string.IsNullOrEmpty(view.Name) && !viewNames.Contains(view.Name))
						{
							viewNames.Add(view.Name);
						}
					}
				}
			}
			// Sorting and then reversing gives descending order under the default string comparer.
			viewNames.Sort();
			viewNames.Reverse();
			return viewNames;
		}

		/// <summary>
		/// レイアウトに対するビューポート名の情報の一覧を取得します。
		/// </summary>
		/// <param name="findEntity">エンティティから取得するかどうか。</param>
		/// <returns>文字列を格納した配列。</returns>
		/// <remarks>外部参照図面で設定※のビューポート名を持つ場合の制御のために追加</remarks>
		protected List<string> GetViewportNames(bool findEntity)
		{
			// Instance wrapper that passes this command's database to the static version.
			List<string> viewNames = Command.GetViewportNames(this.database, findEntity);
			GC.KeepAlive(this);
			return viewNames;
		}
	}
}
