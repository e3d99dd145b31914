/*
 * Command that merges several linked route information texts into one text carrying all their lead
 * lines. OnCommandStatus enables it when at least two selected texts are linked routes, and
 * OnSelectingEntity lets only such texts be picked. On Enter, GetNicePosition chooses a common
 * position, and the first text enumerated becomes the surviving text and is moved there. Every
 * other text's link or lead lines are added to the survivor before that text is deleted. The
 * changes are then flushed, and the command ends if it began with a preselection.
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
    /// 経路情報を合体させるコマンド
    /// </summary>
    public class RouteInfomationCoalescence : Command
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

        #region 静的定義関数
        /// <summary>
        /// コマンド状態処理
        /// </summary>
        /// <param name="selectEntity">選択オブジェクト</param>
        /// <param name="status">状態</param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = false;

            // Counts linked route texts and enables the command as soon as a second one is found.
            int multi = 0;
            for (int i = 0; i < selectEntity.Count; i++)
            {
                RouteInfomationText text = selectEntity[i].Entity as RouteInfomationText;
                if (text != null && text.IsLinkedRoute())
                {
                    multi++;
                    if (multi > 1)
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 必要な選択オブジェクトのみの場合true
        /// </summary>
        /// <param name="cmd">コマンド文</param>
        /// <param name="args">引数文</param>
        /// <param name="selectEntity">選択オブジェクト</param>
        /// <returns>成功時true</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart marks a preselected start. OnEnter ends the command after merging, and
            // OnEnd clears the selection only when it is false.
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
            OperationMessage = "合体するサイズ記入文字を指定します。";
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
        /// 終了条件が満たされたとき（キーワードでない場合）
        /// </summary>
        public override void OnEnter()
        {
            // Merging needs at least two selected objects; with fewer, Enter does nothing.
            if (selectEntity.Count > 1)
            {
                DbEntities entities = GetEntities(selectEntity);
                this.entities = entities;

                // GetNicePosition runs before the loop and also converts each single-link text to
                // lead-line form.
                Point point = GetNicePosition(entities);

                RouteInfomationText newText = null;

                foreach (DbEntity entity in entities.Values)
                {
                    RouteInfomationText text = entity as RouteInfomationText;
                    // The first text enumerated is kept as the merged text; every later one is
                    // folded into it and deleted.
                    if (newText == null)
                    {
                        newText = text;
                        // A text with a single link is turned into a lead-line text: its link IDs
                        // move into the lead-line list, and LinkID and ExternalLinkID are set to
                        // 0.
                        if (text.LinkID > 0)
                        {
                            uint externalLinkID = text.ExternalLinkID;
                            uint linkID = text.LinkID;
                            text.ExternalLinkID = 0;
                            text.LinkID = 0;
                            text.AddLeadLineEntity(externalLinkID, linkID);// #13987
                            string format = null;
                            // A multi-link text with stored origin formats uses the first stored
                            // format; otherwise OriginFormat is reassigned its current value.
                            if (text.IsMultiLink() && text.OriginFormats != null)
                            {
                                foreach (string item in text.OriginFormats.Values) { format = item; break; }
                            }
                            if (string.IsNullOrEmpty(format)) text.OriginFormat = text.OriginFormat;
                            else text.OriginFormat = format;
                            text.HaveLine = true;
                        }
                        if (text.Polyline) text.ClearPolyline();
                        // Offset is set so that BasePoint plus Offset equals the chosen point. For
                        // example, a base of (10,0) and a point of (15,5) give an offset of (5,5).
                        Point delta = point - text.BasePoint;
                        text.Offset = delta;
                    }
                    else
                    {
                        // A single link is added as one lead line. A text already holding lead
                        // lines contributes each external and lead ID pair, read at the same index
                        // from both lists.
                        if (text.LinkID > 0)
                        {
                            newText.AddLeadLineEntity(text.ExternalLinkID, text.LinkID, point);// #13987
                        }
                        else
                        {
                            int count = text.LeadLineEntIDs.Count;
                            for (int i = 0; i < count; i++)
                            {
                                newText.AddLeadLineEntity(text.ExternalLeadLineEntIDs[i], text.LeadLineEntIDs[i], point);// #13987
                            }
                        }
                        entity.Delete();
                    }
                }

                // Commits the merged text and the deletions, clears the selection, and ends a
                // preselected command.
                FlushUpdateEntities();

                selectEntity.Clear();
                if (ObjectStart) CommandEnd();
            }
        }

        /// <summary>
        /// オブジェクト選択時入力
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>選択可能時true</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Only RouteInfomationText objects for which IsLinkedRoute is true can be picked.
            RouteInfomationText text = entity as RouteInfomationText;
            if (text == null) return false;
            if (!text.IsLinkedRoute()) return false;
            return true;
        }

        /// <summary>
        /// コンテキスト表示時処理
        /// </summary>
        /// <param name="contextForm">表示されたコンテキストフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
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
                // Requires an exact type match, so derived types are ignored.
                if (item.Entity.GetType() == typeof(RouteInfomationText))
                {
                    entities.Add(item.Entity);
                }
            }
            return entities;
        }

        /// <summary>
        /// 最適リンク配置点を取得する
        /// </summary>
        /// <param name="entities">エンティティリスト</param>
        /// <returns>リンク配置点</returns>
        public Point GetNicePosition(DbEntities entities)
        {
            // Collects each text's displayed position, BasePoint plus Offset, and takes the first
            // non-empty offset as a reference vector.
            PointArray list = new PointArray();
            bool first = true;
            Point refVector = new Point();
            foreach (DbEntity entity in entities.Values)
            {
                RouteInfomationText text = entity as RouteInfomationText;
                if (text != null)
                {
                    // Single-link texts are converted to lead-line form here with Offset reset to
                    // empty, so they contribute just their BasePoint.
                    if (text.LinkID > 0)
                    {
                        uint externalLinkID = text.ExternalLinkID;
                        uint linkID = text.LinkID;
                        text.ExternalLinkID = 0;
                        text.LinkID = 0;
                        text.AddLeadLineEntity(externalLinkID, linkID);// #13987
                        text.Offset = Point.Empty;
                        text.HaveLine = true;
                    }
                    if (first)
                    {
                        refVector = text.Offset;
                        // first stays true while offsets are empty, so the reference comes from
                        // the first text with a non-empty offset.
                        first = refVector.IsEmpty();
                    }
                    Point point = text.BasePoint + text.Offset;
                    list.Add(point);
                }
            }

            // CancelUpdateEntities is called once the positions are collected and before a
            // candidate is chosen.
            CancelUpdateEntities();

            if (list.Count == 0) return Point.Empty;
            // Picks the position with the largest ComponentsOfVector value against the reference
            // vector. Only values above 0 replace the default, so if none exceeds 0 the first
            // position is returned; an empty list has already returned Point.Empty.
            int ret = 0;
            double max = 0;
            for (int i = 0; i < list.Count; i++)
            {
                Point v2 = list[i];
                double com = v2.ComponentsOfVector(refVector);
                if (com > max)
                {
                    ret = i;
                    max = com;
                }
            }

            return list[ret];
        }
        #endregion
    }
}
