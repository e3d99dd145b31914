/*
 * Command that splits a route information text with several lead lines into separate texts, one
 * per lead line. OnCommandStatus enables it when a selected text has more than one lead line, and
 * OnSelectingEntity lets only RouteInfomationText be picked. OnSelectChangedEntity performs the
 * whole split as soon as the selection is non-empty. For each qualifying text it creates one copy
 * per lead line, links the copy to that line, sets its layer and offset, and then deletes the
 * original. Pending changes are then flushed, and the command ends if it started from a
 * preselection.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 経路情報を分解するコマンド
    /// </summary>
    public class RouteInfomationBreak : Command
    {
        #region プロパティ・フィールド
        /// <summary>
        /// 選択オブジェクトリスト
        /// </summary>
        SelectEntity selectEntity;

        /// <summary>
        /// 対象リスト リンク情報抜き
        /// </summary>
        DbEntities entities;
        #endregion

        /// <summary>
        /// コマンド状態処理
        /// </summary>
        /// <param name="selectEntity">選択オブジェクト</param>
        /// <param name="status">状態</param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // The command is always listed but enabled only when at least one selected text has
            // two or more lead lines.
            status.Exists = true;
            status.Enabled = false;

            for (int i = 0; i < selectEntity.Count; i++)
            {
                RouteInfomationText text = selectEntity[i].Entity as RouteInfomationText;
                if (text != null && text.LeadLineEntIDs != null && text.LeadLineEntIDs.Count > 1)
                {
                    status.Enabled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// 必要な選択オブジェクトのみの場合true
        /// </summary>
        /// <param name="cmd">コマンド文</param>
        /// <param name="args">引数文</param>
        /// <param name="selectEntity">選択オブジェクト</param>
        /// <returns>成功時true</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart records that objects were preselected. OnSelectChangedEntity uses it to
            // end the command after one split, and OnEnd clears the selection only when it is
            // false.
            ObjectStart = selectEntity.Count > 0;

            if (!ObjectStart) return false;
            this.selectEntity = selectEntity;
            return true;
        }

        /// <summary>
        /// オペレーション開始(複数使用可能)
        /// </summary>
        public override void OnStart()
        {
            OperationMessage = "分解するサイズ記入文字を指定します。";
            SelectItem = selectEntity;
        }

        /// <summary>
        /// オペレーション終了時
        /// </summary>
        public override void OnEnd()
        {
            if (!ObjectStart) selectEntity.Clear();
        }

        /// <summary>
        /// ユーザーより入力待ち時
        /// </summary>
        public override void OnModeChanged()
        {
        }

        /// <summary>
        /// オブジェクト選択時入力
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>選択可能時true</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Restricts picking to RouteInfomationText; any other entity is rejected.
            if (entity as RouteInfomationText != null) return true;
            return false;
        }

        /// <summary>
        /// オブジェクト選択が変更されたとき
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            if (selectEntity.Count > 0)
            {
                // GetEntities keeps only entities whose exact type is RouteInfomationText, so
                // derived types are not split.
                DbEntities entities = GetEntities(selectEntity);
                this.entities = entities;

                foreach (DbEntity entity in entities.Values)
                {
                    RouteInfomationText text = entity as RouteInfomationText;
                    if (text == null) continue;

                    // Texts with a nonzero LinkID or fewer than two lead lines are left untouched.
                    if (text.LinkID == 0 && text.LeadLineEntIDs != null && text.LeadLineEntIDs.Count > 1)
                    {
                        // The original is backed up before the loop below trims its lead-line
                        // lists.
                        text.Backup();

                        if (text.LeadLineEntIDs.Count > 0)
                        {
                            // Works backwards from the last lead line: each pass makes a copy for
                            // the last external and lead ID pair and then removes that pair. A
                            // text with 3 lead lines therefore yields 3 new texts, created in
                            // reverse order. Both lists are read and trimmed at their last index,
                            // so they are expected to have the same length.
                            do
                            {
                                RouteInfomationText newText = CreateEntity(text) as RouteInfomationText;

                                int lastIndex = text.LeadLineEntIDs.Count - 1;
                                // The copy takes the origin format stored for this lead line
                                // before its own link lists are cleared below.
                                newText.OriginFormat = newText.get_OriginFormat(text.LeadLineEntIDs[lastIndex]);

                                // リンク関係 クリア
                                newText.ExternalLeadLineEntIDs.Clear();
                                newText.LeadLineEntIDs.Clear();
                                if (newText.OriginFormats != null)
                                    newText.OriginFormats.Clear();
                                newText.HaveLine = false;

                                // #13706 分解前に表示されていたリンクポイントへリンクさせる
                                int mlLastIndex = text.LeadLineEntIDs.Count - 1;
                                int extMlLastIndex = text.ExternalLeadLineEntIDs.Count - 1;
                                // The copy is then linked to this single external and lead ID pair
                                // only.
                                newText.SetRouteLink(text.ExternalLeadLineEntIDs[extMlLastIndex], text.LeadLineEntIDs[mlLastIndex]);

                                // 文字位置を矢示線始点に再設定 #13725
                                newText.UpdateAlignment();
                                newText.AutoAdjustment = true;

                                // 所属レイヤ
                                int extLastIndex = text.ExternalLeadLineEntIDs.Count - 1;
                                // An external ID of 0 makes the text recompute its own layer.
                                // Otherwise the layer is derived from the external entity, and a
                                // result of 0 keeps the layer copied from the original.
                                if (text.ExternalLeadLineEntIDs[extLastIndex] == 0)
                                {
                                    // 矢示線分解（文字部分のみ残ったライン）
                                    newText.UpdateLayer();
                                }
                                else
                                {
                                    int lastIndex2 = text.LeadLineEntIDs.Count - 1;
                                    int extLastIndex2 = text.ExternalLeadLineEntIDs.Count - 1;

                                    // #13915
                                    uint layerID = GetLayerIDBasedExternalEntityLayer(text.ExternalLeadLineEntIDs[extLastIndex2], text.LeadLineEntIDs[lastIndex2]);

                                    if (layerID != 0)
                                        newText.LayerID = layerID;
                                }

                                // 見える位置調整 #13706
                                Point zero = Point.Empty;
                                // Offsets are reset so the copy sits at its newly linked position.
                                newText.Offset = zero;
                                newText.ResetLeadLineOffset();

                                // 終了処理
                                int extLastIndex1 = text.ExternalLeadLineEntIDs.Count - 1;
                                text.ExternalLeadLineEntIDs.RemoveAt(extLastIndex1);
                                int lastIndex1 = text.LeadLineEntIDs.Count - 1;
                                text.LeadLineEntIDs.RemoveAt(lastIndex1);
                            }
                            while (text.LeadLineEntIDs.Count > 0);
                        }

                        // The original is deleted once all its lead lines have been handed to
                        // copies.
                        text.Delete();
                    }
                }

                // Commits the created, edited and deleted entities, then clears the selection; a
                // preselected start ends the command here.
                FlushUpdateEntities();

                selectEntity.Clear();
                if (ObjectStart) CommandEnd();
            }
        }

        #region メソッド

        /// <summary>
        /// エンティティリスト取得
        /// </summary>
        /// <param name="selectEntity">選択オブジェクト</param>
        /// <returns>エンティティリスト</returns>
        public DbEntities GetEntities(SelectEntity selectEntity)
        {
            DbEntities entities = new DbEntities();
            foreach (SelectedEntity item in selectEntity.Items)
            {
                if (item.Entity.GetType() == typeof(RouteInfomationText))
                {
                    entities.Add(item.Entity);
                }
            }
            return entities;
        }
        #endregion
    }
}
