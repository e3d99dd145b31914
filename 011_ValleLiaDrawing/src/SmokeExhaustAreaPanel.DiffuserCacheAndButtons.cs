/*
 * Backs the smoke exhaust area panel with per-area caches of fixture data and with the handlers
 * for its context menus and toolbar buttons. CacheDiffusersByAreas groups fixture entities by
 * their SmokeExhaustAreaID parameter and builds one CacheDiffusersByArea per area, which reads
 * type, aperture ratio and size parameters from the document once. The panel then queries this
 * data by area ID through cacheDiffusersByAreas and gets empty results for unknown areas. Most
 * handlers first cancel any grid edit, then build pipe-delimited command strings and pass them to
 * OnCommand or document.OnCommand. The multi-stage selection handler reads grid cells, shows a
 * dialog, writes the chosen values back into cells, sends the changed cells as one command and
 * then restores the selection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

using SpreadsheetGear;

using DataGridView = ValleLia.Forms.Controls.DataGridView;
using Rectangle = System.Drawing.Rectangle;


namespace ValleLia.Drawing
{
    /// <summary>
    /// 排煙エリアパネル
    /// </summary>
    public partial class SmokeExhaustAreaPanel : UserControl
    {
		/// <summary>
		/// 行グループタグクラス
		/// </summary>
		private class RowGroupTag
		{
            /// <summary>
            /// 排煙区画系統ID
            /// </summary>
            private uint groupId;
			/// <summary>
			/// グループ行が折りたたまれているかどうか
			/// </summary>
			public bool IsCollapsed;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="groupId">グループID</param>
			public RowGroupTag(uint groupId)
			{
				// The ID is fixed at construction and exposed read-only through GroupID, while
				// IsCollapsed stays mutable so the expand and collapse buttons can flip it in
				// place.
				this.groupId = groupId;
			}

			/// <summary>
			/// グループIDの取得。
			/// </summary>
			public uint GroupID
			{
				// Read by handlers such as AreaGroupRemoveToolStripMenuItem_Click to look up the
				// group in the document's smoke exhaust area setting.
				get { return groupId; }
			}
		}

        /// <summary>
        /// 排煙区画設備ごとのキャッシュクラス
        /// </summary>
        private class CacheDiffusersByArea
        {
            /// <summary>
            /// 排煙区画ID
            /// </summary>
            private uint smokeExhaustAreaId;

            /// <summary>
            /// 排煙設備タイプ
            /// </summary>
            private SmokeExhaustFixtureType smokeExhaustFixtureType;

            /// <summary>
            /// ディフューザーID
            /// </summary>
            private UInt32Collection diffusers;

            /// <summary>
            /// ディフューザーの開口率リスト
            /// </summary>
            private List<double> diffuserApertureRatios;

            /// <summary>
            /// ディフューザーの開口サイズリスト
            /// </summary>
            private List<Tuple<double, double>> diffuserSizes;

            /// <summary>
            /// ディフューザーの面積
            /// </summary>
            /// <remarks>
            /// 面積計算は横サイズ×縦サイズとします。
            /// </remarks>
            private Dictionary<EntityKey, double> diffuserAreaSizeDic;

            /// <summary>
            /// ディフューザーの開口率
            /// </summary>
            private Dictionary<EntityKey, double> diffuserApertureRatioDic;

            /// <summary>
            /// 排煙区画設備ごとのキャッシュコンストラクタ
            /// </summary>
            /// <param name="document"></param>
            /// <param name="smokeExhaustAreaId">排煙区画ID</param>
            /// <param name="diffusers">ディフューザーID</param>
            public CacheDiffusersByArea(Document document, uint smokeExhaustAreaId, UInt32Collection diffusers)
            {
                // メンバ設定
                this.smokeExhaustAreaId = smokeExhaustAreaId;
                // The collection is kept as given, so GetDiffuserIds and GetDiffuserCount reflect
                // exactly the IDs grouped for this area, including any repeated ID.
                this.diffusers = diffusers;

                // 排煙設備タイプチェック
                var fixtureIdDic = new Dictionary<EntityKey, SmokeExhaustFixtureType>();
                // The first pass classifies each entity and folds the classes into one area-wide
                // type. smokeExhaustFixtureType starts at its default, Empty (0), until the first
                // entity is seen.
                string entityTypeName = null;
                // Every ID gets an entry in fixtureIdDic here, which the later loops rely on when
                // they index fixtureIdDic[eKey] without checking.
                foreach (uint id in diffusers)
                {
                    var eKey = new EntityKey(id);

                    //「EntityTypeName」属性は全排煙設備で登録されている
                    entityTypeName = null;
                    // A missing EntityTypeName is treated as an empty string, so that entity falls
                    // into the EdgeWovenWire branch below.
                    if (!document.TryGetParameterFromEntity(eKey, "EntityTypeName", ref entityTypeName)) { entityTypeName = ""; }
                    // The test is a plain substring match: any type name containing "Diffuser"
                    // counts as a diffuser, and every other entity, including one with no name,
                    // counts as edge woven wire.
                    if (!string.IsNullOrEmpty(entityTypeName) && entityTypeName.Contains("Diffuser"))
                    {
                        // The per-entity type chooses which parameter names the aperture ratio and
                        // size loops read.
                        fixtureIdDic[eKey] = SmokeExhaustFixtureType.Diffuser;

                        // 複合
                        switch (smokeExhaustFixtureType)
                        {
                            // Once the area is Mixied it stays Mixied, whatever entities follow.
                            case SmokeExhaustFixtureType.Mixied:
                                //何もしない
                                break;
                            case SmokeExhaustFixtureType.EdgeWovenWire:
                                // A diffuser after an edge woven wire entity makes the area mixed.
                                // Example: types Wire, Diffuser give EdgeWovenWire, then Mixied.
                                smokeExhaustFixtureType = SmokeExhaustFixtureType.Mixied;
                                break;
                            default:
                                // Reached from Empty or Diffuser, so an area whose entities so far
                                // are all diffusers stays Diffuser.
                                smokeExhaustFixtureType = SmokeExhaustFixtureType.Diffuser;
                                break;
                        }
                    }
                    else
                    {
                        // Entities that failed the name test are recorded as edge woven wire.
                        fixtureIdDic[eKey] = SmokeExhaustFixtureType.EdgeWovenWire;

                        // 複合
                        switch (smokeExhaustFixtureType)
                        {
                            // Mixied is final for the area.
                            case SmokeExhaustFixtureType.Mixied:
                                //何もしない
                                break;
                            case SmokeExhaustFixtureType.Diffuser:
                                // An edge woven wire entity after a diffuser makes the area mixed,
                                // mirroring the branch above.
                                smokeExhaustFixtureType = SmokeExhaustFixtureType.Mixied;
                                break;
                            default:
                                // Reached from Empty or EdgeWovenWire.
                                smokeExhaustFixtureType = SmokeExhaustFixtureType.EdgeWovenWire;
                                break;
                        }
                    }
                }

                // 開口率キャッシュ
                diffuserApertureRatios = new List<double>();
                // The list holds distinct ratios for display, and the dictionary holds the ratio
                // per entity for calculation.
                diffuserApertureRatioDic = new Dictionary<EntityKey, double>();
                // These variables are reused across iterations, so strApertureRatio is reset to
                // null before each lookup.
                string strApertureRatio = null;
                double dblApertureRatio;
                string name;
                foreach (uint id in diffusers)
                {
                    var eKey = new EntityKey(id);

                    strApertureRatio = null;

                    // Diffusers store the ratio under the Japanese parameter name and wire
                    // entities under "ApertureRatio".
                    name = fixtureIdDic[eKey] == SmokeExhaustFixtureType.Diffuser ? "開口比" : "ApertureRatio";
                    // Entities without the parameter get no entry in either cache, so the
                    // dictionary can hold fewer keys than there are IDs.
                    if (!document.TryGetParameterFromEntity(eKey, name, ref strApertureRatio)) { continue; }
                    // The parameter is a percentage converted to a fraction, e.g. "40" becomes
                    // 0.4.
                    dblApertureRatio = StringConvert.ToDouble(strApertureRatio) / 100.0;
                    // Zero and negative results are clamped to 0.0, so no cached ratio is ever
                    // negative.
                    if (dblApertureRatio <= 0.0) { dblApertureRatio = 0.0; }

                    // Indexer assignment overwrites, so a repeated ID keeps the last value read.
                    diffuserApertureRatioDic[eKey] = dblApertureRatio;
                    // Uniqueness is checked by exact double equality, e.g. ratios 0.4, 0.4, 0.5
                    // give the list [0.4, 0.5] in first-seen order.
                    if (!diffuserApertureRatios.Contains(dblApertureRatio)) { diffuserApertureRatios.Add(dblApertureRatio); }
                }

                // ディフューザーサイズキャッシュ
                diffuserSizes = new List<Tuple<double, double>>();

                //面積キャッシュ
                diffuserAreaSizeDic = new Dictionary<EntityKey, double>();
                // Width and height strings are reset before each lookup because the variables are
                // shared across iterations.
                string strX = null, strY = null, tmpName;
                double dblDfuX;
                double dblDfuY;
                // The third pass caches the opening area per entity and the distinct width and
                // height pairs for the area.
                foreach (uint id in diffusers)
                {
                    var eKey = new EntityKey(id);

                    strX = null;

                    // Diffusers use the Japanese width and height parameter names, and wire
                    // entities use Duct_W and Duct_H.
                    if (fixtureIdDic[eKey] == SmokeExhaustFixtureType.Diffuser)
                    {
                        tmpName = "横サイズ";
                    }
                    else
                    {
                        tmpName = "Duct_W";
                    }

                    // If the width is missing, the entity is skipped before the height is read, so
                    // it appears in neither the area dictionary nor the size list.
                    if (!document.TryGetParameterFromEntity(eKey, tmpName, ref strX)) { continue; }
                    strY = null;

                    if (fixtureIdDic[eKey] == SmokeExhaustFixtureType.Diffuser)
                    {
                        tmpName = "縦サイズ";
                    }
                    else
                    {
                        tmpName = "Duct_H";
                    }

                    // A missing height also skips the entity, so only entities with both values
                    // get cached.
                    if (!document.TryGetParameterFromEntity(eKey, tmpName, ref strY)) { continue; }
                    dblDfuX = StringConvert.ToDouble(strX);
                    dblDfuY = StringConvert.ToDouble(strY);
                    // Area is width times height in the parameters' own units, e.g. 600 × 300
                    // gives 180000.
                    diffuserAreaSizeDic[eKey] = dblDfuY * dblDfuX;

                    // 横サイズ、縦サイズ
                    var tpl = new Tuple<double, double>(dblDfuX, dblDfuY);
                    // Tuple equality compares components by value, so two entities of 600 × 300
                    // add one entry, and 300 × 600 is a separate entry.
                    if (!diffuserSizes.Contains(tpl)) { diffuserSizes.Add(tpl); }
                }
            }

			/// <summary>
			/// 排煙設備タイプの取得
			/// </summary>
			/// <returns>排煙設備タイプを返す</returns>
			public SmokeExhaustFixtureType GetFixtureType()
            {
                // The type was fixed by the constructor's first pass; Empty means the area had no
                // entities to classify.
                return smokeExhaustFixtureType;
            }

            /// <summary>
            /// ディフューザーの設置箇所数の取得
            /// </summary>
            /// <returns>ディフューザーの設置箇所数を返す</returns>
            public int GetDiffuserCount()
            {
                // ディフューザー個数
                int count = diffusers.Count;
                // The count includes every grouped ID, even entities skipped by the ratio or size
                // caches for missing parameters.
                return count;
            }

            /// <summary>
            /// ディフューザーのエンティティIDリストの取得
            /// </summary>
            /// <returns>ディフューザーのエンティティIDリストを返す</returns>
            public UInt32Collection GetDiffuserIds()
            {
                // Returns the collection held by this cache, not a newly built one.
                return diffusers;
            }

            /// <summary>
            /// 開口率リストの取得
            /// </summary>
            /// <returns>開口率リストを返す</returns>
            public List<double> GetDiffuserApertureRatios()
            {
                // Returns the cached list itself, so callers that change it change the cache.
                return diffuserApertureRatios;
            }

            /// <summary>
            /// 開口サイズリストの取得
            /// </summary>
            /// <returns>開口サイズリストを返す</returns>
            public List<Tuple<double, double>> GetDiffuserSizes()
            {
                // Returns the cached list itself, in first-seen order of distinct sizes.
                return diffuserSizes;
            }

            /// <summary>
            /// 面積辞書の取得
            /// </summary>
            /// <returns></returns>
            public Dictionary<EntityKey, double> GetDiffuserAreaSizeDic()
            {
                // Only entities with both a width and a height have keys here.
                return diffuserAreaSizeDic;
            }

            /// <summary>
            /// 開口率辞書の取得
            /// </summary>
            /// <returns></returns>
            public Dictionary<EntityKey, double> GetDiffuserApertureRatioDic()
            {
                // Only entities with a readable aperture ratio parameter have keys here.
                return diffuserApertureRatioDic;
            }
        }

        /// <summary>
        /// 排煙区画設備ごとのキャッシュリストクラス
        /// </summary>
        private class CacheDiffusersByAreas
        {
            /// <summary>
            /// 区画設備辞書
            /// </summary>
            private Dictionary<uint, CacheDiffusersByArea> dictionary;

            /// <summary>
            /// 区画設備ごとのキャッシュリストコンストラクタ
            /// </summary>
            /// <param name="document">ドキュメント</param>
            /// <param name="diffusers">排煙設備</param>
            public CacheDiffusersByAreas(Document document, EntityKeys diffusers)
            {
                // Maps area ID to its cache; areas with no grouped entities never get an entry.
                dictionary = new Dictionary<uint, CacheDiffusersByArea>();

                // Entity IDs are first bucketed by area so that each area's cache is built once
                // from its complete list.
                Dictionary<uint, UInt32Collection> areaIdDiffuserIdsDic = new Dictionary<uint, UInt32Collection>();
                UInt32Collection ids = null;
                string xString = null;
                uint areaId;
                // Entities are grouped in the order the input yields them, which sets the order
                // inside each area's ID collection.
                foreach (EntityKey diffuserKey in diffusers)
                {
                    var xName = "SmokeExhaustAreaID";
                    xString = null;
                    // Entities lacking a SmokeExhaustAreaID parameter belong to no area and are
                    // left out of every cache.
                    if (!document.TryGetParameterFromEntity(diffuserKey, xName, ref xString))
                    {
                        continue;
                    }

                    // The parameter string is converted to the uint key, so entities whose strings
                    // convert to the same number share a bucket.
                    areaId = StringConvert.ToUInt32(xString);
                    ids = null;
                    // The collection for an area is created on its first entity and reused for the
                    // rest.
                    if (!areaIdDiffuserIdsDic.TryGetValue(areaId, out ids))
                    {
                        ids = new UInt32Collection();
                        areaIdDiffuserIdsDic[areaId] = ids;
                    }

                    // Only the entity ID is stored; the per-area cache rebuilds an EntityKey from
                    // it.
                    ids.Add(diffuserKey.EntityID);
                }

                foreach (var smokeExhaustAreaId in areaIdDiffuserIdsDic.Keys)
                {
                    // Each per-area cache reads the document parameters in its constructor, so all
                    // document reads happen during this constructor.
                    dictionary[smokeExhaustAreaId] = new CacheDiffusersByArea(document, smokeExhaustAreaId, areaIdDiffuserIdsDic[smokeExhaustAreaId]);
                }
            }

			/// <summary>
			/// 排煙設備種類を取得する
			/// </summary>
			/// <param name="smokeExhaustAreaId"></param>
			/// <returns></returns>
			public SmokeExhaustFixtureType GetFixtureType(uint smokeExhaustAreaId)
			{
				// Every query below follows the same pattern: look up the area's cache and return
				// a neutral value when the area is unknown.
				CacheDiffusersByArea cache = null;
				if (!dictionary.TryGetValue(smokeExhaustAreaId, out cache))
				{
					// Unknown areas report Empty, the same value a cache reports when it
					// classified no entities.
					return SmokeExhaustFixtureType.Empty;
				}

				return cache.GetFixtureType();
			}

			/// <summary>
			/// ディフューザーの設置箇所数を取得する
			/// </summary>
			/// <param name="smokeExhaustAreaId">排煙区画ID</param>
			/// <returns>ディフューザーの設置箇所数を返す</returns>
			public int GetDiffuserCount(uint smokeExhaustAreaId)
            {
                CacheDiffusersByArea cache = null;
                if (!dictionary.TryGetValue(smokeExhaustAreaId, out cache))
                {
                    // Unknown areas report zero fixtures.
                    return 0;
                }

                return cache.GetDiffuserCount();
            }

            /// <summary>
            /// ディフューザーのエンティティIDリストを取得する
            /// </summary>
            /// <param name="smokeExhaustAreaId">排煙区画ID</param>
            /// <returns>ディフューザーのエンティティIDリストを返す</returns>
            public UInt32Collection GetDiffuserIds(uint smokeExhaustAreaId)
            {
                CacheDiffusersByArea cache = null;
                if (!dictionary.TryGetValue(smokeExhaustAreaId, out cache))
                {
                    // A fresh empty collection is returned for unknown areas, never null.
                    return new UInt32Collection();
                }

                return cache.GetDiffuserIds();
            }

            /// <summary>
            /// 開口率リストを取得する
            /// </summary>
            /// <param name="smokeExhaustAreaId">排煙区画ID</param>
            /// <returns>開口率リストを返す</returns>
            public List<double> GetDiffuserApertureRatios(uint smokeExhaustAreaId)
            {
                CacheDiffusersByArea cache = null;
                if (!dictionary.TryGetValue(smokeExhaustAreaId, out cache))
                {
                    // A fresh empty list is returned for unknown areas, so callers can test Count
                    // without a null check.
                    return new List<double>();
                }

                return cache.GetDiffuserApertureRatios();
            }

            /// <summary>
            /// 開口サイズリストを取得する
            /// </summary>
            /// <param name="smokeExhaustAreaId">排煙区画ID</param>
            /// <returns>開口サイズリストを返す</returns>
            public List<Tuple<double, double>> GetDiffuserSizes(uint smokeExhaustAreaId)
            {
                CacheDiffusersByArea cache = null;
                if (!dictionary.TryGetValue(smokeExhaustAreaId, out cache))
                {
                    // A fresh empty list for unknown areas, so callers such as the multi-stage
                    // selection handler can test Count.
                    return new List<Tuple<double, double>>();
                }

                return cache.GetDiffuserSizes();
            }

            /// <summary>
            /// キーベースでの面積辞書を取得する
            /// </summary>
            /// <param name="smokeExhaustAreaId">排煙区画ID</param>
            /// <returns>面積辞書を返す</returns>
            public Dictionary<EntityKey, double> GetDiffuserAreaSizeDic(uint smokeExhaustAreaId)
            {
                CacheDiffusersByArea cache = null;
                // A new empty dictionary is returned when the area has no cache.
                if (!dictionary.TryGetValue(smokeExhaustAreaId, out cache)) { return new Dictionary<EntityKey, double>(); }

                return cache.GetDiffuserAreaSizeDic();
            }

            /// <summary>
            /// キーベースでの開口率辞書を取得する
            /// </summary>
            /// <param name="smokeExhaustAreaId">排煙区画ID</param>
            /// <returns>開口率辞書を返す</returns>
            public Dictionary<EntityKey, double> GetDiffuserApertureRatioDic(uint smokeExhaustAreaId)
            {
                CacheDiffusersByArea cache = null;
                if (!dictionary.TryGetValue(smokeExhaustAreaId, out cache))
                {
                    // A new empty dictionary is returned when the area has no cache.
                    return new Dictionary<EntityKey, double>();
                }

                return cache.GetDiffuserApertureRatioDic();
            }
        }

        /// <summary>
        /// セルが編集終了したときに呼ばれるデリゲートメソッド
        /// </summary>
        /// <param name="e"></param>
        private delegate void InvokeCellEndEdit(DataGridViewCellEventArgs e);

        /// <summary>
		/// 排煙区画設備タイプ
		/// </summary>
		private enum SmokeExhaustFixtureType : int
        {
			/// <summary>
			/// 空
			/// </summary>
			Empty = 0,

            /// <summary>
            /// ディフューザー吸込み口
            /// </summary>
            Diffuser = 1,

            /// <summary>
            /// エッジウーブンワイヤ
            /// </summary>
            EdgeWovenWire = 2,

            /// <summary>
            /// 複合
            /// </summary>
            Mixied = 3,

            /// <summary>
            /// None is an alias with the same value as Empty, so the two compare equal.
            /// </summary>
            None = Empty,
        };

		/// <summary>
		/// 排煙区画グループのコンテキストメニュー「グループ削除」メニューをクリックしたときのイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AreaGroupRemoveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Any in-progress cell edit is discarded before the group is removed.
			areaDataGridView.CancelEdit();

			// Does nothing when no group row is selected.
			DataGridViewRow groupRow = this.SelectedAreaGroupRow;
			if (null != groupRow)
			{
				// The row's Tag must be a RowGroupTag for this cast to succeed.
				uint groupId = ((RowGroupTag)groupRow.Tag).GroupID;
				// A group ID of 0 is ignored and no dialog is shown.
				if (0 == groupId) { return; }

				// Returns quietly if the document has no group with this ID.
				var smokeExhaustAreaGroup = document.SmokeExhaustAreaSetting.get_AreaGroup(groupId);
				if (null == smokeExhaustAreaGroup) { return; }

				// The confirmation text names the group on a second line.
				string message = "次の排煙エリアグループを削除します。よろしいですか？";
				message += "\r\n[" + smokeExhaustAreaGroup.Name + "]";

				// The menu item's text doubles as the dialog caption.
				if (DialogResult.Yes == Application.MessageBox.ShowInformationYesNo(
					message,
					this.areaGroupRemoveToolStripMenuItem.Text))
				{
					// Removal runs only on Yes, as a command of the form "|RemoveAreaGroup:12:"
					// for group 12.
					this.OnCommand("|RemoveAreaGroup:" + groupId.ToString() + ":");
				}
			}
		}

		/// <summary>
		/// ベース階変更右メニューをクリックしたときのイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AreaBaseFloorChangeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Any uncommitted cell edit is discarded before the dialog opens.
            areaDataGridView.CancelEdit();

            // The ref call below may fill this name, which then seeds the dialog.
            string baseFloorName = null;
            baseFloorName = string.Empty;
            // The check both decides whether the change is allowed and returns the current base
            // floor name through the ref argument.
            if (this.IsEnabledBaseFloorChangeControl(ref baseFloorName))
            {
				// The dialog is preset only when a nonempty name came back.
				var dialog = new SmokeExhaustAreaBaseFloorChangeDialog(this.document);
				if (!string.IsNullOrEmpty(baseFloorName))
				{
					dialog.BaseFloorName = baseFloorName;
				}
				// Nothing changes if the dialog is cancelled.
				if (DialogResult.OK != Application.ModalDialog.Show(dialog)) { return; }
                // Choosing the automatic value also ends here without sending a command.
                if (dialog.IsAutoValue) { return; }

                // The selected IDs are captured before the command runs and are used afterwards to
                // reselect the same areas.
                var smokeExhaustAreaIds = this.SelectedSmokeExhaustAreaIDs.Clone();

                // One subcommand per area is concatenated, e.g. areas 5 and 7 give
                // "|SetAreaBaseFloorName:5:<name>|SetAreaBaseFloorName:7:<name>".
                string cmdsetting = string.Empty;
				foreach (var areaId in smokeExhaustAreaIds)
				{
					cmdsetting += "|SetAreaBaseFloorName:" + areaId.ToString() + ":" + dialog.BaseFloorName;
				}
				// The whole batch goes through OnCommand with settingEditCommand in a single call.
				this.OnCommand(settingEditCommand, cmdsetting);

                // Restores the selection captured above.
                this.SetSelectedRows(smokeExhaustAreaIds);
            }
        }

        /// <summary>
        /// 参照空間の自動指定右メニューをクリックしたときのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReferenceSpaceSelectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Every selected area row must carry a SmokeExhaustArea in its Tag for the cast below.
            var selectedSmokeExhaustAreaRows = this.SelectedAreaRows;

            // One "|SetAutoReferenceSpaceEntityKey:<id>:" subcommand is appended per selected row.
            string commandLine = string.Empty;
            for (int n = 0; n < selectedSmokeExhaustAreaRows.Length; n++)
            {
                var smokeExhaustArea = (SmokeExhaustArea)selectedSmokeExhaustAreaRows[n].Tag;
                var areaId = smokeExhaustArea.ID;
				commandLine += "|SetAutoReferenceSpaceEntityKey:" + areaId.ToString() + ":";
            }

            // Sent as one command; with no selected rows the string stays empty.
            this.OnCommand(commandLine);
		}

		/// <summary>
		/// ○台数制御右メニューをクリックしたときのイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SimulationAddToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Any pending cell edit is cancelled before the simulation system is created.
			areaDataGridView.CancelEdit();

			string message = null;
			List<uint> areaIds = null;

			bool isSmokeAreaGroup = false;
			uint groupId;

			// Reset before the call, which may fill these through ref arguments.
			groupId = 0;
			areaIds = null;
			// The check decides whether to act and reports whether the selection is a whole group,
			// which group, and otherwise which areas.
			if (this.IsEnabledSimulationAddControl(ref isSmokeAreaGroup, ref groupId, ref areaIds))
			{
				// 側線システムを作成する
				if (isSmokeAreaGroup)
				{
					// For a group selection the command carries the group ID, e.g.
					// "...|GroupAdd|3".
					message = "Cmd.Facility.SimulationSystemAddBySmokeExhaust"+"|"+"GroupAdd"+"|"+ groupId.ToString() ;
					document.OnCommand(message);
				}
				else
				{
					// For a plain selection each area ID is appended after "SimpleAdd", e.g. areas
					// 4 and 9 give "...|SimpleAdd|4|9".
					message = "Cmd.Facility.SimulationSystemAddBySmokeExhaust" + "|" + "SimpleAdd";
					foreach (uint areaId in areaIds)
					{
						message += "|" + areaId.ToString();
					}

					// This goes to the document's command handler, not the panel's OnCommand.
					document.OnCommand(message);
				}
				// Keeps the panel reachable for the garbage collector until the command call has
				// returned.
				System.GC.KeepAlive(this);
			}
		}

        /// <summary>
        /// 隣接エリア右メニューをクリックしたときのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdjacentAreaSelectionButton_ButtonClick(object sender, EventArgs e)
        {
            // 隣接エリア右メニューをクリックと同処理
            this.AdjacentAreaSelectionToolStripMenuItem_Click(this, null);
        }

        /// <summary>
        /// プラスボタンをクリックしたときのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlusButton_ButtonClick(object sender, EventArgs e)
        {
            // Expands every group: group rows only get their flag cleared, and all other rows are
            // made visible.
            areaDataGridView.CancelEdit();
            foreach (DataGridViewRow row in areaDataGridView.Rows)
            {
                // Group rows stay visible; only their collapsed state changes.
                if (IsGroupRow(row.Index))
                {
                    RowGroupTag tag = (RowGroupTag)row.Tag;
                    tag.IsCollapsed = false;
                }
                else
                {
                    // Member rows of every group are shown regardless of their previous state.
                    row.Visible = true;
                }
            }
            // Repaints the grid so the changed collapse flags are drawn.
            areaDataGridView.Invalidate();
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// マイナスボタンをクリックしたときのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MinusButton_ButtonClick(object sender, EventArgs e)
        {
            // Collapses every group: group rows keep showing with the flag set, and all other rows
            // are hidden.
            areaDataGridView.CancelEdit();
            foreach (DataGridViewRow row in areaDataGridView.Rows)
            {
                if (IsGroupRow(row.Index))
                {
                    RowGroupTag tag = (RowGroupTag)row.Tag;
                    tag.IsCollapsed = true;
                }
                else
                {
                    // Hides every non-group row, leaving only group headers.
                    row.Visible = false;
                }
            }
            // Repaints the grid so the changed collapse flags are drawn.
            areaDataGridView.Invalidate();
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 排煙設備選定表ボタンをクリックしたときのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SmokeExhaustDiffuserSelectionTableButton_ButtonClick(object sender, EventArgs e)
        {
            // Any pending cell edit is cancelled before the selection table dialog opens.
            areaDataGridView.CancelEdit();

            // The dialog is opened with true and no further argument.
            var diffuserSelectionTableDialog = new SmokeExhaustAreaDiffuserSelectionDialog(true, null);
            var autoSelectionRangeKey = "Cmd.Facility.AutoSelectionRange";
            // The stored range defaults to 0 when the parameter has never been saved.
            diffuserSelectionTableDialog.AutoSelectionRange = Application.Parameters.GetInt32(autoSelectionRangeKey, 0);
            if (DialogResult.OK == Application.ModalDialog.Show(diffuserSelectionTableDialog))
            {
                // アプリケーションパラメータ
                autoSelectionRangeKey = "Cmd.Facility.AutoSelectionRange";
                // The range is saved only when the dialog closes with OK; on cancel the stored
                // value stays unchanged.
                Application.Parameters.set_Int32(autoSelectionRangeKey, diffuserSelectionTableDialog.AutoSelectionRange);
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// ディフューザー多段選定ボタンをクリックしたときのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DiffusersMultipleSelectionButton_ButtonClick(object sender, EventArgs e)
        {
            // Subcommands from all selected rows accumulate here and are sent once at the end.
            string commandLine = "";
            string subCommandLine;
            DataGridViewCell columnRow;

            // Any open cell edit is cancelled before the grid cells are read.
            subCommandLine = null;
            areaDataGridView.CancelEdit();

            //「吸込口多段選定」ダイアログを使用して設定する

            //風量面積キャッシュ
            var diffuserApertureAreaDic = new Dictionary<uint, Tuple<double, double, int>>();

            //通過風速初期値ロジック
            double passingAirSpeed = 0.0;
            // isFirst records that one passing air speed has been seen, and isVaried that a later
            // one differed.
            bool isFirst = false;
            bool isVaried = false;

            //有効対象である区画IDのみの辞書
            var areas = new List<SmokeExhaustArea>();

            // The first loop collects eligible areas, per-area size and count data, and a common
            // passing air speed for the dialog.
            double dblAirVolume;
            int dfuNum;
            bool isSmokeEvaluateTarget;
            SmokeExhaustFixtureType fixtureType;
            // Rows are read in grid order, so the first eligible row sets the initial passing air
            // speed.
            foreach (DataGridViewRow rowOuter in areaDataGridView.Rows)
            {
                // Group header rows carry a RowGroupTag, not an area, and are skipped.
                if (IsGroupRow(rowOuter.Index)) { continue; }

                // 区画
                var smokeExhaustArea = (SmokeExhaustArea)rowOuter.Tag;

                // 排煙設備種類判定
                fixtureType = this.cacheDiffusersByAreas.GetFixtureType(smokeExhaustArea.ID);
                // Areas classified EdgeWovenWire or Mixied are skipped, so only areas typed
                // Diffuser or Empty reach the dialog.
                switch (fixtureType)
                {
                    // ディフューザー、複合の区画のみを登録
                    case SmokeExhaustFixtureType.EdgeWovenWire:
                        continue;
                    case SmokeExhaustFixtureType.Mixied:
                        continue;
                }

                {
                    // An area is kept if the document finds a room for its reference space key or
                    // if its column-8 check cell is on.
                    bool isSuccess = false;
                    // Column 8 holds the evaluation target check used both here and for the size
                    // and count data below.
                    isSmokeEvaluateTarget = DiffuserCheckCell_GetCellDisplayValue(rowOuter.Cells[8], out isSuccess);
                    if (this.document.FindRoom(smokeExhaustArea.ReferenceSpaceEntityKey) == null && !isSmokeEvaluateTarget)
                    {
                        continue;
                    }
                    // Areas go to the dialog in grid order.
                    areas.Add(smokeExhaustArea);
                }

                // 有効な行に関して風量面積辞書を作成する
                if (isSmokeEvaluateTarget)    // 1 true / 0 false
                {
                    // 設置箇所数
                    bool isSuccess = false;
                    // The count cell's display value gives the number of installed fixtures.
                    dfuNum = DiffuserCountCell_GetCellDisplayValue(rowOuter.Cells[colIndexDiffuserCount], out isSuccess);

                    // 面積
                    isSuccess = false;
                    // Only the first size shown in the size cell is used below.
                    var valTuples = DiffuserSizeCell_GetCellDisplayValue(rowOuter.Cells[colIndexDiffuserSize], out isSuccess);

                    // Default is width 0 and height 0 with the row's count, used when the size
                    // cell shows no size.
                    var tpl = new Tuple<double, double, int>(0, 0, dfuNum);
                    if (valTuples.Count != 0)
                    {
                        // For example a first size of 600 × 300 with count 2 gives (600, 300, 2).
                        tpl = new Tuple<double, double, int>(valTuples[0].Item1, valTuples[0].Item2, dfuNum);
                    }

                    // Keyed by area ID, so each area contributes at most one entry.
                    diffuserApertureAreaDic[((SmokeExhaustArea)rowOuter.Tag).ID] = tpl;
                }

                // 通過風速
                dblAirVolume = (double)rowOuter.Cells[9].Value;
                // Cells[9] must hold a boxed double for the cast to succeed. Every area kept above
                // takes part in this comparison, not only evaluation targets.
                if (!isFirst)
                {
                    // 最初の一つは追加する
                    passingAirSpeed = dblAirVolume;
                    // The first value becomes the candidate initial speed.
                    isFirst = true;
                }
                else if (!isVaried)
                {
                    // 最初の一つ以降が違うときは０
                    if (passingAirSpeed != dblAirVolume)
                    {
                        // Once any value differs the candidate drops to 0 and isVaried stops
                        // further checks. Example: 2.0, 2.0, 3.0 ends with 0.0 and isVaried true.
                        passingAirSpeed = 0.0;
                        isVaried = true;
                    }
                }
            }

            // ダイアログ表示
            var dlg = new SmokeExhaustAreaMultipleDiffuserSelectionDialog(document.SmokeExhaustAreaSetting, areas, diffuserApertureAreaDic);
            // The speed is preset only when at least one value was read and all were equal;
            // otherwise the dialog keeps its own default.
            if (isFirst && !isVaried)
            {
                // 最初の一つのみが存在か全て同値の場合は初期値保持
                dlg.PassingAirSpeed = passingAirSpeed;
            }

            // A cancelled dialog leaves the grid and document unchanged.
            if (DialogResult.OK != Application.ModalDialog.Show(dlg)) { return; }

            // 入力された値はコマンド化する
            var selectedAreaIds = dlg.GetSelectedAreaIds();
            // Only rows whose area the user picked in the dialog are updated.
            foreach (DataGridViewRow rowInner in areaDataGridView.Rows)
            {
                if (IsGroupRow(rowInner.Index)) { continue; }

                // Rows with an area not in the dialog's selection keep their values.
                if (!selectedAreaIds.Contains(((SmokeExhaustArea)rowInner.Tag).ID)) { continue; }

                // 通過風速
                if (!dlg.IsAutoPassingAirSpeed)
                {
                    // With a manual speed the value is written into column 9 first, and
                    // AddUpdateCommandLine then turns the cell into a subcommand.
                    rowInner.Cells[9].Value = dlg.PassingAirSpeed;   // 通過風速

                    subCommandLine = "";
                    // subCommandLine is cleared before each call, and text is appended to the
                    // batch only when the call returns true.
                    if (this.AddUpdateCommandLine(rowInner.Cells[9], ref subCommandLine))
                    {
                        commandLine = commandLine + subCommandLine;
                    }
                }

                // 設置箇所数
                bool isSl = false;
                // The count is read before the row is auto-selected, so the branch below depends
                // on the original count.
                int diffuserCount = DiffuserCountCell_GetCellDisplayValue(rowInner.Cells[colIndexDiffuserCount], out isSl);
                // A row with count 0 is given a manual count of 1 so that the automatic selection
                // has a fixture to size.
                if (diffuserCount == 0)
                {
                    dfuNum = 1;
                    rowInner.Cells[colIndexDiffuserCount].Value = 1; // 設置箇所数1（手動）
                }
                // Recomputes the row's fixture cells from its current values.
                AutoSelectionDiffuserRow(rowInner);    // 設置箇所数1以上同士のとき
                                                       // 開口サイズの更新対象
                if (diffuserCount == 0)
                {
                    // 設置箇所数
                    columnRow = rowInner.Cells[colIndexDiffuserCount];
                    // Rows that started at count 0 send only the count cell.
                    subCommandLine = "";
                    if (this.AddUpdateCommandLine(columnRow, ref subCommandLine))
                    {
                        commandLine = commandLine + subCommandLine;
                    }
                }
                else
                {
                    // 開口サイズ
                    columnRow = rowInner.Cells[colIndexDiffuserSize];
                    // Rows that already had fixtures send the size cell.
                    subCommandLine = "";
                    if (this.AddUpdateCommandLine(columnRow, ref subCommandLine))
                    {
                        commandLine = commandLine + subCommandLine;
                    }

                    // 開口率
                    columnRow = rowInner.Cells[colIndexApertureRatio];
                    // The aperture ratio cell is added to the same batch when AddUpdateCommandLine
                    // returns true.
                    if (this.AddUpdateCommandLine(columnRow, ref subCommandLine))
                    {
                        commandLine = commandLine + subCommandLine;
                    }
                }
            }

            // 編集があった場合
            if (!string.IsNullOrEmpty(commandLine))
            {
                // Skipped when no cell produced a subcommand.
                this.OnCommand(commandLine);
            }

            // 選択状態を解除する
            this.isSkipEvent = true;
            // isSkipEvent is raised while the selection is rebuilt, and the selection-changed
            // handler is invoked once explicitly afterwards.
            areaDataGridView.ClearSelection();
            areaDataGridView.CurrentCell = null;
            // Selects the size cell of every updated area, in grid order.
            foreach (DataGridViewRow rowInner in areaDataGridView.Rows)
            {
                if (IsGroupRow(rowInner.Index)) { continue; }

                if (!selectedAreaIds.Contains(((SmokeExhaustArea)rowInner.Tag).ID)) { continue; }

                rowInner.Cells[colIndexDiffuserSize].Selected = true;
                // The first matching row's size cell becomes the current cell.
                if (areaDataGridView.CurrentCell == null)
                {
                    areaDataGridView.CurrentCell = rowInner.Cells[colIndexDiffuserSize];
                }
            }
            // Lowered before the explicit refresh call.
            this.isSkipEvent = false;
            // Updates dependent display once for the new selection.
            this.AreaDataGridView_SelectionChanged(this, null);
        }

        /// <summary>
        /// 表示設定スプリットボタンをクリックしたときのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisplaySettingSplitButton_ButtonClick(object sender, EventArgs e)
        {
            // Any pending cell edit is cancelled before the setting is saved.
            areaDataGridView.CancelEdit();
            // The split button's checked state is stored under this parameter key.
            string lightLightingKey =
                "SmokeExhaustAreaPanel.RoomBlinkingDisplay";
            // レンダリングパラメータ
            Application.Parameters.set_Boolean(lightLightingKey, displaySettingSplitButton.Checked);
            // Refreshes the display through the selection-changed handler so the saved flag takes
            // effect.
            this.AreaDataGridView_SelectionChanged(this, null);
        }

        /// <summary>
        /// 表示設定スプリットボタンの下向き三角ボタンをクリックしたときのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisplaySettingSplitButton_DropDownButtonClick(object sender, EventArgs e)
        {
            // Any pending cell edit is cancelled before the settings drop-down opens.
            areaDataGridView.CancelEdit();
            // A new drop-down is created on each click, with a closed handler that saves its
            // state.
            var dropDown = new SmokeExhaustAreaOtherSettingDropDown();
            dropDown.DropDownClosed += new EventHandler(OtherSettingDropDown_DropDownClosed);

            string lookAtKey = "SmokeExhaustAreaPanel.LookAt";
            // The fit check defaults to true when no value has been stored.
            dropDown.IsCheckFit = Application.Parameters.GetBoolean(lookAtKey, true);

            // The drop-down's own size is kept; only its position is computed.
            var size = dropDown.Size;
            // The button bounds are converted to screen coordinates because the drop-down is
            // positioned on screen.
            Rectangle bounds = this.RectangleToScreen(displaySettingSplitButton.Bounds);
            // Computes where a drop-down of this size goes relative to the button's screen
            // rectangle.
            var dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(bounds, size, true);
            dropDown.Bounds = dropDownBounds;
            // Shown with the panel as owner.
            dropDown.Show(this);
        }

        /// <summary>
        /// 設定ドロップダウンボタンが閉じられたときのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OtherSettingDropDown_DropDownClosed(object sender,
            EventArgs e)
        {
            // Only a SmokeExhaustAreaOtherSettingDropDown sender is handled; any other sender is
            // ignored.
            if (sender is SmokeExhaustAreaOtherSettingDropDown dropDown)
            {
                string lookAtKey = "SmokeExhaustAreaPanel.LookAt";
                // Saves the fit choice under the same key that seeds the drop-down when it next
                // opens.
                Application.Parameters.set_Boolean(lookAtKey, dropDown.IsCheckFit);
                // Keeps the panel reachable until the parameter has been saved.
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Excelに表示ボタンをクリックしたときのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExcelExportButton_ButtonClick(object sender, EventArgs e)
        {
            // Sends the export request to the document's command handler with the group and panel
            // source arguments.
            this.document.OnCommand("Cmd.Facility.StaticPressureExcelExport" + "|Group|SmokeFromAreaPanel");
            // Keeps the panel reachable until the command call returns.
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 管理する全てのリソースを解放する
        /// </summary>
        /// <param name="disposing">
        ///  マネージ コードから呼び出された場合は true、ファイナライザのコンテキスト内から呼び出された場合は false
        /// </param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // On the finalizer path only the base class is disposed and OnDisposing is not called.
            if (!disposing)
            {
                base.Dispose(false);
                return;
            }

            // OnDisposing runs before the base disposal.
            try
            {
                OnDisposing();
            }
            finally
            {
                // The finally block makes the base disposal run even if OnDisposing throws.
                base.Dispose(true);
            }
        }
    }
}
