/*
 * Runs the layout tab editing command: OnInitialize keeps the shared selection, and OnStart fills
 * a LayoutTabSettingDialog with the document's layout groups, its layouts in saved order and their
 * viewports, then shows it modally. On OK it writes the result back in a fixed order. Copied
 * layouts are created first so that their new entity IDs exist. Then the tab order and groups,
 * each layout's name, tab attributes and paper (through ResizeLayout), viewport settings and
 * deletions are applied, followed by an optional context-menu action. The newLayoutInfos map,
 * keyed by the dialog-side layout ID, lets later steps turn source viewport IDs into the IDs of
 * the copies through GetNewViewportID.
 */
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using entities = ValleLia.Entities.Drawing;
using Cursors = System.Windows.Forms.Cursors;
using LayoutOrder = ValleLia.Entities.Drawing.LayoutOrder;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// レイアウトタブ編集コマンド
	/// </summary>
	public partial class LayoutTabSetting : Command
	{
		#region フィールド

		/// <summary>
		/// エンティティ選択
		/// </summary>
		private SelectEntity selectEntity;

		/// <summary>
		/// 用紙サイズを変更するレイアウトのID
		/// </summary>
		private uint sizeChangeLayoutID;

		#endregion フィールド

		#region メソッド

		/// <summary>
		/// コマンドを初期化する
		/// </summary>
		/// <param name="cmd">コマンド</param>
		/// <param name="args">引数</param>
		/// <param name="selectEntity">選択エンティティ</param>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Any earlier selection is cleared before the object is kept. With RelatedEntities
			// mode and SelectItem set, the context-menu actions in OnStart can add their results
			// to this same selection.
			selectEntity.Clear();
			this.selectEntity = selectEntity;
			this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.RelatedEntities;
			this.SelectItem = this.selectEntity;
			return true;
		}

		/// <summary>
		/// コマンドを開始する
		/// </summary>
		public override void OnStart()
		{
			LayoutTabSettingDialog dialog = new LayoutTabSettingDialog(
				this,
				this.DocumentName);

			// Saved dialog state is restored before the data is loaded. SaveDialogState runs on
			// both the OK and the cancel path.
			dialog.RestoreDialogState();

			dialog.Viewports = this.Viewports;
			dialog.DBEntities = this.FindEntities();

			string[] layoutGroupOrder = this.LayoutGroupOrder;
			if (layoutGroupOrder != null)
			{
				dialog.AddGroup(layoutGroupOrder);
			}

			uint[] layoutOrder = this.LayoutOrder;
			ValleLia.Drawing.Layouts layouts = this.Layouts;

			if (layoutOrder != null)
			{
				// Layouts are added in the saved tab order, and IDs that Layouts does not resolve
				// are skipped.
				for (int i = 0, iLen = layoutOrder.Length; i < iLen; ++i)
				{
					uint layoutID = layoutOrder[i];
					ValleLia.Drawing.Layout layout = layouts[layoutID];
					if (layout != null)
					{
						dialog.AddLayout(layout);

						// Viewports are walked from last to first. Only those whose database
						// entity is a viewport reach the dialog, together with their
						// layout-dependence and lock flags.
						for (int j = (layout.ViewportList.Count - 1); j >= 0; --j)
						{
							ValleLia.Drawing.Viewport viewport = layout.ViewportList[j];
							if (viewport != null)
							{
								entities.Viewport entity = this.FindEntity(viewport.ID) as entities.Viewport;
								if (entity != null)
								{
									dialog.AddViewport(viewport, entity.DependOnLayout, entity.Lock);
								}
							}
						}
					}
				}
			}

			dialog.AcquireParameters();
			// Nothing in the document changes unless the dialog closes with OK.
			if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
			{
				// The wait cursor stays on through the flush of updated entities and is then
				// restored.
				Cursor currentCursor = Application.MainForm.Cursor;
				Application.MainForm.Cursor = Cursors.WaitCursor;

				// レイアウト編集処理

				// レイアウトの追加・コピー
				LayoutOrder layoutOrderEntity = (LayoutOrder)this.FindEntity(typeof(LayoutOrder));
				// A LayoutOrder entity is created when the document has none, so the order and
				// groups below always have somewhere to be stored.
				if (layoutOrderEntity == null)
				{
					layoutOrderEntity = (LayoutOrder)this.CreateEntity(typeof(LayoutOrder));
				}

				List<LayoutTabSettingDialog.LayoutData> layoutDatas =
					dialog.GetLayoutDatas();
				List<LayoutTabSettingDialog.ViewportData> viewportDatas =
					dialog.GetViewportDatas();

				// Key is the layout ID as the dialog knew it before copying; value is the result
				// of the copy, and it may be null.
				Dictionary<uint, NewLayoutInfo> newLayoutInfos =
					new Dictionary<uint, NewLayoutInfo>();
				if (layoutOrderEntity != null)
				{
					// One slot per dialog layout, in dialog order, so the array index is the tab
					// position.
					uint[] saveOrder = new uint[layoutDatas.Count];
					for (int i = 0, iLen = layoutDatas.Count; i < iLen; ++i)
					{
						LayoutTabSettingDialog.LayoutData layoutData = layoutDatas[i];
						if (layoutData.Copied)
						{
							// The dialog-side ID is captured here because
							// CreateLayoutFromSourceLayout overwrites layoutData.ID with the new
							// entity's ID.
							uint newLayoutID = layoutData.ID;

							UInt32Collection excludeViewportIDs =
								new UInt32Collection();

							// For example, if the source layout lists viewports 11 and 12 and the
							// copy lists 12, then exclude becomes {11,12} minus {12}, which is
							// {11}. The copy therefore gets only viewport 12.
							if (layoutData.ID != layoutData.SourceID)
							{
								UInt32Collection newLayoutViewportIDs = new UInt32Collection();

								// 複写元レイアウトのビューポートのうち、
								// 複写先レイアウトに残っていないものを除外する
								foreach (LayoutTabSettingDialog.ViewportData viewportData in viewportDatas)
								{
									if (viewportData.LayoutID == layoutData.SourceID)
									{
										if (!excludeViewportIDs.Contains(viewportData.ID))
										{
											excludeViewportIDs.Add(viewportData.ID);
										}
									}
									else if (viewportData.LayoutID == newLayoutID)
									{
										if (!newLayoutViewportIDs.Contains(viewportData.ID))
										{
											newLayoutViewportIDs.Add(viewportData.ID);
										}
									}
								}

								excludeViewportIDs.RemoveRange(newLayoutViewportIDs);
							}

							NewLayoutInfo newLayoutInfo = this.CreateLayoutFromSourceLayout(
								layoutData, excludeViewportIDs);

							// If a dialog ID repeats, the first copy's info is kept.
							if (!newLayoutInfos.ContainsKey(newLayoutID))
							{
								newLayoutInfos.Add(newLayoutID, newLayoutInfo);
							}

							// After a successful copy this is already the new layout's entity ID;
							// after a failed copy it is still the dialog ID.
							saveOrder[i] = layoutData.ID;
						}
						else
						{
							saveOrder[i] = layoutData.ID;
						}
					}

					// IDの配列
					List<string> groups = dialog.GetGroups();
					layoutOrderEntity.GroupOrder = groups.ToArray();

					layoutOrderEntity.Order = saveOrder;
				}

				// レイアウトの設定
				foreach (LayoutTabSettingDialog.LayoutData layoutData in layoutDatas)
				{
					// Copied layouts now carry their new IDs, so this loop reaches the new
					// entities too. IDs with no layout entity are skipped.
					entities.Layout layout = this.FindEntity(layoutData.ID) as entities.Layout;
					if (layout != null)
					{
						layout.Name = layoutData.Name;
						layout.TabColor = layoutData.Color;
						layout.TabGroup = layoutData.Group;
						layout.TabHide = layoutData.Hide;

						this.ResizeLayout(layout, layoutData);
					}
				}

				// ビューポートの設定
				foreach (LayoutTabSettingDialog.ViewportData viewportData in viewportDatas)
				{
					// Viewports listed under a copied layout are redirected to their copies. All
					// others keep their own ID.
					uint viewport_id = GetNewViewportID(viewportData, newLayoutInfos);
					entities.Viewport entity = this.FindEntity(viewport_id) as entities.Viewport;
					if (entity != null)
					{
						string name = viewportData.Name;

						// The dialog's placeholder entry is stored as an empty name.
						if (name == "(レイアウト名と同じ)")
						{
							name = "";
						}

						entity.Name = name;

						// The centre is only written when it moved beyond IsNear's tolerance, and
						// the scroll offset is saved right after that write.
						if (!entity.Center.IsNear(viewportData.CenterPoint))
						{
							entity.Center = viewportData.CenterPoint;
							entity.SaveOffsetByCurrentScrollPosition();
						}

						entity.ImportPrintSetting(viewportData.PrintSetting);
					}
				}

				// レイアウトタブダイアログでレイアウト削除されていたら、削除処理
				if (dialog.DeleteEntities != null)
				{
					/// 空間ビューのエンティティが削除されたら
					/// 対応する断面ビューの記号も削除する

					DbEntities deleteEntities = new DbEntities();
					// Section view marks are looked up while their viewports still exist, and they
					// are deleted before those viewports. Entities that are not viewports are
					// ignored here.
					foreach (DbEntity ent in dialog.DeleteEntities)
					{
						entities.Viewport viewport = ent as entities.Viewport;
						if (viewport == null)
						{
							continue;
						}
						foreach (uint sectionViewMarkID in viewport.SectionViewMarkIDs)
						{
							SectionViewMark mark = this.FindEntity(sectionViewMarkID) as SectionViewMark;
							if (mark != null)
							{
								deleteEntities.Add(mark);
							}
						}
					}
					if (deleteEntities.Count != 0)
					{
						this.DeleteEntities(deleteEntities);
					}

					this.DeleteEntities(dialog.DeleteEntities);
				}

				// Buffered entity updates are committed before the dialog state is saved and the
				// follow-up command runs.
				this.FlushUpdateEntities();

				Application.MainForm.Cursor = currentCursor;

				dialog.SaveDialogState();
				dialog.UpdateParameters();

				// 右クリックメニューからでコマンドが呼ばれた場合の後開始処理
				LayoutTabSettingDialog.ContextMenuCommands command = dialog.ContextMenuCommand;
				// The follow-up actions run only after every edit above has been applied, so the
				// IDs they use are the final ones.
				if (command == LayoutTabSettingDialog.ContextMenuCommands.ViewOnly)
				{// 同一平面表示
					StringCollection viewportNames = new StringCollection();
					foreach (LayoutTabSettingDialog.ItemData itemData in dialog.SelectedItems)
					{
						if (itemData.IsViewportData())
						{
							LayoutTabSettingDialog.ViewportData viewportData =
								(LayoutTabSettingDialog.ViewportData)itemData;
							uint viewport_id = GetNewViewportID(viewportData, newLayoutInfos);

							ValleLia.Entities.Drawing.Viewport entity =
								this.FindEntity(viewport_id) as ValleLia.Entities.Drawing.Viewport;
							if (entity != null)
							{
								// Each viewport name is collected once, even when several selected
								// viewports share it.
								if (!viewportNames.Contains(entity.Name))
								{
									viewportNames.Add(entity.Name);
								}
							}
						}
					}

					// Entities are added to the selection only when a current layout and viewport
					// exist.
					ReSelectOnEnd = true;

					ValleLia.Drawing.Layout layout = this.CurrentLayout;
					ValleLia.Drawing.Viewport viewport = this.CurrentViewport;
					if (layout != null && viewport != null)
					{
						DbEntities entities = Database.FindEntities(
							new FindEntitiesByPrivateViewport(viewportNames, true));
						if (entities.Count != 0)
						{
							this.selectEntity.Add(entities, layout, viewport);
						}
					}
				}
				else if (command == LayoutTabSettingDialog.ContextMenuCommands.CommonTopPlane)
				{// 上面図と一致
					// Every CommonEntity is scanned, and only those that report
					// IsCommonTopPlaneViewport are selected.
					DbEntities all = Database.FindEntities(typeof(CommonEntity));

					// 上面図と一致可能なエンティティを取得
					DbEntities entities = new DbEntities();
					foreach (DbEntity ent in all)
					{
						CommonEntity commonEntity = ent as CommonEntity;

						if (commonEntity == null)
						{
							continue;
						}

						if (commonEntity.IsCommonTopPlaneViewport)
						{	/// 上面図と一致可能なエンティティ
							entities.Add(commonEntity);
						}
					}

					ReSelectOnEnd = true;

					ValleLia.Drawing.Layout layout = this.CurrentLayout;
					ValleLia.Drawing.Viewport viewport = this.CurrentViewport;
					if (layout != null && viewport != null && entities.Count != 0)
					{
						selectEntity.Add(entities, layout, viewport);
					}
				}
				else if (command == LayoutTabSettingDialog.ContextMenuCommands.LayoutProperty)
				{// プロパティ（レイアウト）
					string optionalParameter = "";

					foreach (LayoutTabSettingDialog.ItemData itemData in
						dialog.SelectedItems)
					{
						if (itemData.IsLayoutData())
						{// レイアウトのデータ
							LayoutTabSettingDialog.LayoutData layoutData =
								(LayoutTabSettingDialog.LayoutData)itemData;
							uint layoutID = layoutData.ID;

							// The layout IDs are appended with a bar before each one. For example,
							// layouts 3 and 8 give "Cmd.Property|3|8".
							optionalParameter += "|" + layoutID.ToString();
						}
					}

					string param = "Cmd.Property";

					// プロパティ ダイアログでエンティティのプロパティを表示・更新する
					Application.MainForm.OnCommand(param + optionalParameter);
				}
				else if (command == LayoutTabSettingDialog.ContextMenuCommands.ViewportProperty)
				{// プロパティ（空間ビュー）
					string optionalParameter = "";

					foreach (LayoutTabSettingDialog.ItemData itemData in
						dialog.SelectedItems)
					{
						if (itemData.IsViewportData())
						{// 空間ビューのデータ
							LayoutTabSettingDialog.ViewportData viewportData =
								(LayoutTabSettingDialog.ViewportData)itemData;
							// The IDs are mapped first, so a copied viewport opens the copy's
							// properties.
							uint viewport_id = GetNewViewportID(viewportData, newLayoutInfos);

							optionalParameter += "|" + viewport_id.ToString();
						}
					}

					string param = "Cmd.Property";

					// プロパティ ダイアログでエンティティのプロパティを表示・更新する
					Application.MainForm.OnCommand(param + optionalParameter);
				}
			}
			else
			{
				dialog.SaveDialogState();
			}

			// The command ends on both the OK and the cancel path.
			this.CommandEnd();
		}

		/// <summary>
		/// レイアウトデータよりレイアウトを作成する
		/// </summary>
		/// <param name="layoutData">レイアウトデータ</param>
		/// <param name="excludeViewportIDs">除外するビューポートIDのリスト</param>
		private NewLayoutInfo CreateLayoutFromSourceLayout(
			LayoutTabSettingDialog.LayoutData layoutData,
            UInt32Collection excludeViewportIDs)
		{
			// ID 0 marks the paper model layout, which is never copied; the caller then stores
			// null for it.
			if (layoutData.ID == 0)
			{	/// 用紙モデルレイアウトなら処理終了
				return null;
			}

			// レイアウトを作成する
			NewLayoutInfo newLayoutInfo = this.CopyLayout(
				layoutData.SourceID,
				excludeViewportIDs);

			if (newLayoutInfo == null)
			{
				return
					null;
			}

			// The new layout's name, paper size and tab attributes are taken from the dialog data.
			entities.Layout layout =
				(entities.Layout)this.FindEntity(newLayoutInfo.LayoutID);
			layout.Name = layoutData.Name;

			SizeF sizeF =
				new SizeF();
			sizeF.Height = (float)layoutData.PaperHeight;
			sizeF.Width = (float)layoutData.PaperWidth;
			layout.PaperSize = sizeF;

			layout.TabColor = layoutData.Color;
			layout.TabGroup = layoutData.Group;
			layout.TabHide = layoutData.Hide;

			// レイアウトデータの区分保持情報（最新化する）
			layoutData.ID = newLayoutInfo.LayoutID;

			// ビュースケール情報の変換
			Dictionary<uint, double> viewScales = new Dictionary<uint, double>();

			// The scales are re-keyed from source viewport IDs to copy IDs. For example, with
			// mapping 11→31 and ViewScales {11:50}, the result is {31:50}. ResizeLayout later
			// reads the scales by the copy's viewport ID.
			foreach (uint sourceViewportID in
				newLayoutInfo.ViewportMappingDict.Keys)
			{
				if (newLayoutInfo.ViewportMappingDict.ContainsKey(
					sourceViewportID))
				{
					uint newViewportID =
						newLayoutInfo.ViewportMappingDict[sourceViewportID];

					viewScales[newViewportID] =
						layoutData.ViewScales[sourceViewportID];
				}
			}

			// 変換したビュースケール情報に置き換える（レイアウトデータの区分保持情報）
			layoutData.ViewScales =
				viewScales;

			return
				newLayoutInfo;
		}

		/// <summary>
		/// レイアウト用紙サイズ変更対象検索時呼び出しコールバック関数
		/// </summary>
		/// <param name="entity">エンティティ</param>
		/// <returns>true:検索結果に追加、false:検索しない</returns>
		private bool FindEntitiesCallback(DbEntity entity)
		{
			// Returns true only for a paper-space CommonEntity whose LayoutID equals
			// sizeChangeLayoutID. Model-space entities and non-CommonEntity entities return false.
			CommonEntity commonEntity = entity as CommonEntity;
			if (commonEntity != null)
			{
				// モデルスペース
				if (commonEntity.IsModel)
				{
					return false;
				}

				// ペーパースペースかつ指定のレイアウトのエンティティであれば検索する
				uint layoutID = this.sizeChangeLayoutID;
				if (commonEntity.LayoutID == layoutID)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 画面情報よりビューポートの新しいIDを検索する
		/// </summary>
		/// <param name="viewportData">ビューポートデータ</param>
		/// <param name="newLayoutInfos">新規レイアウト情報</param>
		/// <returns>ビューポートID</returns>
		private uint GetNewViewportID(
			LayoutTabSettingDialog.ViewportData viewportData,
			Dictionary<uint, NewLayoutInfo> newLayoutInfos)
		{
			// For example, if layout 20 was copied with mapping 11→31, viewport data (ID 11,
			// LayoutID 20) yields 31. With no info or no mapping, the ID is returned unchanged.
			uint viewport_id = viewportData.ID;

			NewLayoutInfo newLayoutInfo = null;
			foreach (uint layoutID in newLayoutInfos.Keys)
			{
				if (layoutID == viewportData.LayoutID)
				{
					newLayoutInfo =
						newLayoutInfos[layoutID];
					if (newLayoutInfo != null)
					{
						break;
					}
				}
			}

			if (newLayoutInfo != null &&
				newLayoutInfo.ViewportMappingDict.ContainsKey(viewport_id))
			{
				viewport_id = newLayoutInfo.ViewportMappingDict[viewport_id];
			}

			return viewport_id;
		}

		#endregion メソッド

		/// <summary>
		/// Gives a layout the paper the dialog chose. When the size changed, the layout's viewports
		/// are scaled by the change ratio and moved by the change offset, as the paper size change
		/// command does; each viewport then takes the scale denominator the dialog set for it.
		/// </summary>
		private void ResizeLayout(entities.Layout layout, LayoutTabSettingDialog.LayoutData layoutData)
		{
			SizeF paperSize = new SizeF((float)layoutData.PaperWidth, (float)layoutData.PaperHeight);
			// The paper counts as resized only when both sides are positive and differ from the
			// current size. A zero or negative size leaves the paper, and the viewport geometry,
			// untouched.
			bool resized = paperSize.Width > 0 && paperSize.Height > 0 && layout.PaperSize != paperSize;
			if (resized)
			{
				if (!string.IsNullOrEmpty(layoutData.PaperSize))
				{
					layout.PaperName = layoutData.PaperSize;
				}
				layout.PaperSize = paperSize;
			}

			float ratio = (float)layoutData.ChangeRatio;
			// Without a ChangeViewSize the offset is 0, so the viewports are scaled only.
			float offsetX = layoutData.ChangeViewSize != null ? layoutData.ChangeViewSize.OffsetX : 0;
			float offsetY = layoutData.ChangeViewSize != null ? layoutData.ChangeViewSize.OffsetY : 0;
			foreach (entities.Viewport viewport in this.FindEntities(typeof(entities.Viewport)).Values)
			{
				if (viewport.LayoutID != layout.ID)
				{
					continue;
				}
				// Worked example: ratio 0.5, offset X 10, LocationX 100 and RangeWidth 200 give
				// LocationX 60 and RangeWidth 100. The alignment is switched to LeftBottom for the
				// rewrite and then restored.
				if (resized && ratio > 0)
				{
					// The centre is kept through the change, as in LayoutSizeChange.
					var center = viewport.Center;
					entities.Viewport.Alignment alignment = viewport.BaseAlignment;
					viewport.BaseAlignment = entities.Viewport.Alignment.LeftBottom;
					viewport.RangeWidth = viewport.RangeWidth * ratio;
					viewport.RangeHeight = viewport.RangeHeight * ratio;
					viewport.LocationX = offsetX + viewport.LocationX * ratio;
					viewport.LocationY = offsetY + viewport.LocationY * ratio;
					viewport.Center = center;
					viewport.BaseAlignment = alignment;
				}
				double denominator;
				// A denominator of 50 gives Scale 0.02. The write and the offset save are skipped
				// when the scale already matches within 1e-12 or the denominator is not positive.
				if (layoutData.ViewScales != null && layoutData.ViewScales.TryGetValue(viewport.ID, out denominator) && denominator > 0
					&& System.Math.Abs(viewport.Scale - 1 / denominator) > 1e-12)
				{
					viewport.Scale = 1 / denominator;
					viewport.SaveOffsetByCurrentScrollPosition();
				}
			}
		}
	}
}
