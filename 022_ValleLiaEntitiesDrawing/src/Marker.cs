/*
 * Represents a drawing marker as a database entity. It stores descriptive text (classification,
 * tab, type, title, content), a condition, a list of comments, a layout ID, scene fields and keys
 * of external target entities. Setters of stored fields skip equal values and call Backup before
 * changing anything; IsVisible is the exception, as it is non-serialized and never backed up. The
 * marker mirrors itself into the marker panel through MarkerItem snapshots built by SetMarkerItem,
 * with its number looked up by Classification, Tab and ID. Linked pins learn of condition changes
 * through NotifyLinkage. Read and Write must use the same dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using Document = ValleLia.Databases.Document;

namespace ValleLia.Entities.Drawing
{
    // マーカ
    [Serializable]
    public class Marker : SystemEntity, ISystemMarker, IMarker, ILinkExternalEntity
    {
        /// <summary>
        /// Together with tab, this is the key that MarkerNo and AddMakerPanelWorkList pass to the
        /// panel, and ClassName returns it.
        /// </summary>
        private string classification = "";//分類
        private string tab = "";//タブ
        private string type = "";   //種類
        private string title = "";  //表題
        private string contentText = "";    //内容テキスト
        /// <summary>
        /// UpdateCondition normally derives this from the comments, and each change is pushed to
        /// linked pins.
        /// </summary>
        private MarkerComment.ConditionTypes condition = MarkerComment.ConditionTypes.None;//状態
        /// <summary>
        /// Owned by this marker: AddComment, EditComment, Copy and Read store newly constructed
        /// MarkerComment objects rather than the caller's instances. EditComment(MarkerCommentList)
        /// can replace the list object itself.
        /// </summary>
        private MarkerCommentList comments = new MarkerCommentList();//コメント
        private UInt32 layoutID;//配置ID
        /// <summary>
        /// Holds (ExternalID, EntityID) pairs. Read rebuilds it, UpdateMeInLinkExternal prunes it,
        /// and ReplaceExternalEntityIDs swaps it for a new collection.
        /// </summary>
        private EntityKeys externalTargetEntities = new EntityKeys();//ターゲットにできる外部図形
        private String cgSceneGUID = "";//該当する透視図シーンのGUID
        private String cgSceneTabName = "";//該当する透視図シーンに表示してあるタブ名


        #region プロパティ
        /// <summary>
        /// 分類
        /// </summary>
        public string Classification
        {
            get
            {
                return this.classification;
            }
            set
            {
                // An equal value returns before Backup, so assigning the current value records no
                // undo step.
                if (Classification == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                this.classification = value;
            }
        }

        /// <summary>
        /// タブ
        /// </summary>
        public string Tab
        {
            get
            {
                return this.tab;
            }
            set
            {
                if (Tab == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                this.tab = value;
            }
        }

        /// <summary>
        /// 種類
        /// </summary>
        public string Type
        {
            get
            {
                return this.type;
            }
            set
            {
                if (Type == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                this.type = value;
            }
        }

        /// <summary>
        /// 表題
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                if (Title == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                this.title = value;
            }
        }

        /// <summary>
        /// 内容テキスト
        /// </summary>
        public string ContentText
        {
            get
            {
                return this.contentText;
            }
            set
            {
                if (ContentText == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                this.contentText = value;
            }
        }

        /// <summary>
        /// 状態
        /// </summary>
        public MarkerComment.ConditionTypes Condition
        {
            get
            {
                return this.condition;
            }
            set
            {
                // Without this early return, the setter would record an undo step and re-notify
                // every linked pin even when nothing changed.
                if (Condition == value)
                {
                    return;
                }
                Backup();
                this.condition = value;

                // This runs after the field is updated, so pins receive the name of the new
                // condition.
                NotifyPinOfConditionChanged();
            }
        }

        /// <summary>
        /// コメント
        /// </summary>
        public virtual MarkerCommentList Comments
        {
            get
            {
                return this.comments;
            }
        }

        /// <summary>
        /// クラス名
        /// </summary>   
        public virtual string ClassName
        {
            get
            {
                return this.Classification;
            }
        }

        /// <summary>
        /// タブ名
        /// </summary>
        public virtual string TabName
        {
            get
            {
                return this.Tab;
            }
        }

        /// <summary>
        /// 配置ID
        /// <remarks>0は非表示</remarks>
        /// </summary>
        public UInt32 LayoutID
        {
            get
            {
                return layoutID;
            }
            set
            {
                // Same no-op guard as the string setters, with no KeepAlive call.
                if (LayoutID == value)
                {
                    return;
                }
                Backup();
                this.layoutID = value;
            }
        }

        /// <summary>
        /// 該当する透視図シーンのGUID
        /// </summary>
        public string CGSceneGUID
        {
            get
            {
                return this.cgSceneGUID;
            }
            set
            {
                if (CGSceneGUID == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                this.cgSceneGUID = value;
            }
        }

        /// <summary>
        /// 該当する透視図シーンに表示してあるタブ名
        /// </summary>
        public string CGSceneTabName
        {
            get
            {
                return this.cgSceneTabName;
            }
            set
            {
                if (CGSceneTabName == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                this.cgSceneTabName = value;
            }
        }

        /// <summary>
        /// マーカ図形か
        /// </summary>
        public virtual bool IsMarkerShape => false;

        // 表示
        public virtual bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                // No Backup here, so visibility changes are not undoable. The field is
                // NonSerialized, though Copy still carries it over.
                if (IsVisible == value)
                {
                    return;
                }
                this.isVisible = value;
            }
        }
        [NonSerialized]
        bool isVisible = false;
        /// <summary>
        /// マーカ番号
        /// </summary>
        public virtual int MarkerNo
        {
            // Returns -1 when there is no panel; otherwise it returns whatever the panel's
            // management info gives for this classification, tab and ID. Callers treat -1 as "do
            // not list".
            get
            {
                // マーカ番号を取得する
                if (this.MarkerPanel == null)
                {
                    return -1;
                }

                // The lookup key is built from this entity's own ID only.
                EntityKey entityKey = new EntityKey(this.ID);

                int markerNo = this.MarkerPanel.MarkerManagementInfos.GetMarkerNo(Classification, Tab, entityKey);

                GC.KeepAlive(this);

                return markerNo;
            }
        }
        #endregion

        /// <summary>
        /// マーカパネル表示リストに追加
        /// </summary>
        /// <param name="select">選択表示か</param>
        public void AddMarkerPanelList(bool select)
        {
            InsertMarkerPanelList(select, -1);
        }

        /// <summary>
        /// マーカパネル表示リストに追加（挿入）
        /// </summary>
        /// <param name="select">選択表示か</param>
        /// <param name="index">追加Index番号 -1:リスト最後</param>
        /// <remarks>addIndex 0:先頭  マーカ全体で使用して</remarks>
        /// <remarks>マーカパネル非表示でもリスト更新はしておく</remarks>
        public void InsertMarkerPanelList(bool select, int index)
        {
            // Nothing happens without a panel or when MarkerNo is -1, so the marker is never
            // listed without a number.
            if (this.MarkerPanel != null)
            {
                int markerNo = MarkerNo;

                if (markerNo != -1)
                {
                    // An index of -1 appends (AddMarkerPanelList always passes it); any other
                    // value, such as 0 for the head, goes to InsertList.
                    if (index == -1)
                    {
                        // 最後に追加
                        this.MarkerPanel.AddList(SetMarkerItem(), markerNo, select);
                    }
                    else
                    {
                        // 挿入
                        this.MarkerPanel.InsertList(SetMarkerItem(), markerNo, select, index);
                    }

                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// マーカパネル表示リストから削除
        /// </summary>
        public void RemoveMarkerPanelList()
        {
            if (this.MarkerPanel != null)
            {
                // The removal item carries only ExternalID and ID, so the panel must match entries
                // by those two fields.
                MarkerPanel.MarkerItem item = new MarkerPanel.MarkerItem();
                item.ExternalID = this.ExternalID;
                item.ID = this.ID;

                this.MarkerPanel.RemoveList(item);

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// パネル更新
        /// </summary>
        /// <param name="dispCommentIndex">表示するコメントインデックス</param>
        public void UpdatePanel(int dispCommentIndex)
        {
            // The list entry is refreshed from a fresh snapshot before the comment view is updated
            // with the given index; RestoreToDatabaseEvent passes -1.
            if (this.MarkerPanel != null)
            {
                this.MarkerPanel.UpdateList(SetMarkerItem());
                this.MarkerPanel.UpdateComment(dispCommentIndex);

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// MarkerCommentを追加
        /// </summary>
        /// <param name="addComment">追加コメント</param>
        public void AddComment(MarkerComment addComment)
        {
            // Backup is taken before the list is mutated, so undo restores the list without the
            // new comment.
            this.Backup();
            MarkerComment markerComment = new MarkerComment(addComment);
            this.comments.Add(markerComment);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// MarkerCommentを修正
        /// </summary>
        /// <param name="updateComment">修正コメント</param>
        public void EditComment(MarkerComment updateComment)
        {
            // Only the first comment with a matching Guid is considered. If none matches, the
            // method returns without a Backup or any change.
            foreach (MarkerComment comment in this.comments)
            {
                //Guidが同じか
                if (comment.Guid != updateComment.Guid)
                {
                    continue;
                }
                // An identical comment returns before Backup, so no undo step is recorded.
                if (comment.Equals(updateComment))
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                // The matching entry is updated in place, so the list keeps its order and its
                // object.
                comment.Copy(updateComment);
                GC.KeepAlive(this);
                return;
            }
        }

        /// <summary>
        /// MarkerCommentListを修正（コメントリスト入れ替え）
        /// </summary>
        /// <param name="commentList">コメントリスト</param>
        public void EditComment(MarkerCommentList commentList)
        {
            // If the lists are equal, the method returns without a Backup.
            if (this.comments.Equals(commentList))
            {
                GC.KeepAlive(this);
                return;
            }
            Backup();

            // 入れ替え
            this.comments = new MarkerCommentList();
            // Each element is re-created into a brand-new list, so later changes to the
            // commentList container do not affect this marker's list.
            foreach (MarkerComment comment in commentList)
            {
                this.comments.Add(new MarkerComment(comment));
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 状態を更新
        /// </summary>
        public void UpdateCondition()
        {
            // The scan runs from the last comment back to the first, and the first non-None
            // condition wins. For example, [Open, None, Closed, None] gives Closed from index 2.
            // An empty list, or one that is all None, gives None.
            int count = this.comments.Count;
            if (count > 0)
            {
                for (int i = (count - 1); i >= 0; --i)
                {
                    if (this.comments[i].Condition != MarkerComment.ConditionTypes.None)
                    {
                        // This assigns through the Condition setter, so Backup and pin
                        // notification happen only when the value actually changes.
                        this.Condition = this.comments[i].Condition;
                        return;
                    }
                }
            }

            this.Condition = MarkerComment.ConditionTypes.None;
        }

        /// <summary>
        /// ピンにマーカの状態が変更されたことを通知
        /// </summary>
        public void NotifyPinOfConditionChanged()
        {
            // Only entities whose "Marker" linkage points back to this marker are candidates.
            List<uint> linkedIDs = GetLinkedListOnlyShape();

            if (linkedIDs == null || linkedIDs.Count < 0)
            {
                GC.KeepAlive(this);
                return;
            }

            foreach (uint id in linkedIDs)
            {
                DbEntity entity = this.FindEntity(id);
                // Linked shapes other than pins are skipped.
                if (entity.EntityType != "General.Marker.Pin")
                {
                    continue;
                }

                int c = (int)Condition;
                
                // Pins receive the linkage name "MarkerConditionChanged", with the condition's
                // enum name as parameter1 and null as parameter2.
                entity.NotifyLinkage("MarkerConditionChanged", this, ((MarkerComment.ConditionTypes)(c)).ToString(), null);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// データリンクチャートの外部ターゲット図形ID取得
        /// </summary>
        public EntityKeys GetExternalTargetEntities()
        {
            // A separate collection is returned, so UpdateMeInLinkExternal can remove keys from
            // the field while looping over this result.
            EntityKeys exterals = new EntityKeys();

            foreach (EntityKey entityKey in this.externalTargetEntities)
            {
                exterals.Add(entityKey.ExternalID, entityKey.EntityID);
            }

            GC.KeepAlive(this);

            return exterals;
        }

        /// <summary>
        /// データリンクチャートの外部ターゲット図形ID追加
        /// </summary>
        public void AddExternalTargetEntity(EntityKey key)
        {
            // A pair that is already present is ignored and no undo step is recorded.
            if (this.externalTargetEntities.Contains(key.ExternalID, key.EntityID))
            {
                GC.KeepAlive(this);
                return;
            }

            this.Backup();

            this.externalTargetEntities.Add(key.ExternalID, key.EntityID);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// データリンクチャートの外部ターゲット図形ID削除
        /// </summary>
        public void DeleteExternalTargetEntity(EntityKey key)
        {
            // Backup is taken even when the pair is absent and Remove changes nothing.
            Backup();
            this.externalTargetEntities.Remove(key.ExternalID, key.EntityID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// データリンクチャートID取得
        /// </summary>
        public List<uint> GetLinkedListDataLinkChart()
        {
            List<uint> dataLinkChartIDs = new List<uint>();
            List<uint> ids = GetLinkedList();
            // With no links, an empty list is returned, never null.
            if (ids == null || ids.Count == 0)
            {
                GC.KeepAlive(this);
                return dataLinkChartIDs;
            }
            // The code scans every IChart in the database. It keeps those that are data-link
            // charts, are DbEntity instances and appear in this marker's linked IDs, so the result
            // follows database order rather than link order.
            foreach (IChart c in Database.get_Entities(typeof(IChart)))
            {
                if (!c.IsDataLinkChart())
                {
                    continue;
                }

                DbEntity entity = c as DbEntity;
                if (entity == null)
                {
                    continue;
                }
                if (!ids.Contains(entity.ID))
                {
                    continue;
                }
                dataLinkChartIDs.Add(entity.ID);
            }
            GC.KeepAlive(this);
            return dataLinkChartIDs;
        }

        /// <summary>
        /// データリンクチャートにリンク中
        /// </summary>
        public bool IsLinkedDataLinkChart()
        {
            // NotifyLinkage and NotifyDeletedLinkage use this to decide whether to record an undo
            // step.
            bool isLinked = (GetLinkedListDataLinkChart().Count > 0);

            GC.KeepAlive(this);

            return isLinked;
        }

        /// <summary>
        /// マーカパネル表示作業用リストに追加
        /// </summary>
        public void AddMakerPanelWorkList()
        {
            // Unlike InsertMarkerPanelList, this passes Classification and Tab so the panel can
            // file the item under them.
            if (this.MarkerPanel != null)
            {
                int markerNo = MarkerNo;
                if (markerNo != -1)
                {
                    this.MarkerPanel.AddFullList(Classification, Tab, SetMarkerItem(), markerNo);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// リンクされている図形の取得
        /// </summary>
        /// <returns>リンクされている図形ID</returns>
        public List<uint> GetLinkedListOnlyShape()
        {
            return GetLinkedListSpecifyLinkageName("Marker");
        }

        /// <summary>
        /// リンクされているターゲットエンティティの取得
        /// </summary>
        /// <returns>リンクされている図形ID</returns>
        public List<uint> GetLinkedListOnlyTargetEntity()
        {
            uint entityID = this.ID;
            // The linkage name embeds this marker's ID, so ID 42 gives "MarkerTargetEntity(42)".
            List<uint> linkeds = GetLinkedListSpecifyLinkageName("MarkerTargetEntity" + "(" + entityID.ToString() + ")");
            GC.KeepAlive(this);
            return linkeds;
        }

        /// <summary>
        /// 指定リンク名で、リンクされている図形の取得
        /// </summary>
        /// <returns>リンクされている図形ID</returns>
        private List<uint> GetLinkedListSpecifyLinkageName(string linkageName)
        {
            // An entity qualifies only when the linkage item under the given name exists and its
            // ID equals this marker's ID. Missing entities and missing items are skipped.
            List<uint> linkedIDs = new List<uint>();
            List<uint> ids = GetLinkedList();
            if (ids == null || ids.Count == 0)
            {
                GC.KeepAlive(this);
                return linkedIDs;
            }

            foreach (uint id in ids)
            {
                DbEntity entity = Database.FindEntity(id);
                if (entity == null)
                {
                    continue;
                }

                LinkageItem item = entity.GetLinkageItem(linkageName);
                if (item == null)
                {
                    continue;
                }

                if (item.ID != this.ID)
                {
                    continue;
                }

                linkedIDs.Add(entity.ID);
            }

            GC.KeepAlive(this);

            return linkedIDs;
        }

        /// <summary>
        /// 図形の種類の文字列取得
        /// </summary>
        private string GetShapeType()
        {
            // Each recognised type adds its tag once, in the order first met, and every tag ends
            // with a comma. For example, linked Text, Pin, Text gives "Text,Pin,".
            string shapeType = "";
            List<uint> linkedIDs = GetLinkedList();
            if (linkedIDs != null && linkedIDs.Count > 0)
            {
                foreach (uint id in linkedIDs)
                {
                    DbEntity entity = FindEntity(id);
                    if (entity == null)
                    {
                        continue;
                    }
                    if (entity.EntityType == "General.Marker.Pin")
                    {
                        if (!shapeType.Contains("Pin"))
                        {
                            shapeType += "Pin" + ",";
                        }
                    }
                    else if (entity.EntityType == "General.CloudMark.CloudMark")
                    {
                        if (!shapeType.Contains("Cloud"))
                        {
                            shapeType += "Cloud" + ",";
                        }
                    }
                    else if (entity.EntityType == "General.Line.LineArrowed")
                    {
                        if (!shapeType.Contains("Arrow"))
                        {
                            shapeType += "Arrow" + ",";
                        }
                    }
                    else if (entity.EntityType == "General.Text.Text")
                    {
                        if (!shapeType.Contains("Text"))
                        {
                            shapeType += "Text" + ",";
                        }
                    }
                }
            }

            string retShapType;
            // When no linked entity matches the four types, the panel gets "None" instead of an
            // empty string.
            if (String.IsNullOrEmpty(shapeType))
            {
                retShapType = "None";
            }
            else
            {
                retShapType = shapeType;
            }

            GC.KeepAlive(this);

            return retShapType;
        }

        /// <summary>
        /// MarkerItemを返す
        /// </summary>
        private MarkerPanel.MarkerItem SetMarkerItem()
        {
            // マーカの情報を設定する

            MarkerPanel.MarkerItem item = new MarkerPanel.MarkerItem();

            item.ExternalID = this.ExternalID;
            item.ID = this.ID;
            item.GUID = this.GUID;
            item.LayoutID = CurrentLayoutID;
            item.Type = Type;
            item.Title = Title;
            item.ContentText = ContentText;
            // Building a snapshot walks every linked entity through GetShapeType.
            item.ShapeType = GetShapeType();
            item.Condition = Condition;
            foreach (MarkerComment comment in this.comments)
            {
                item.Comments.Add(new MarkerComment(comment));
            }

            item.LayoutID = this.LayoutID;
            item.CGSceneGUID = this.cgSceneGUID;
            item.CGSceneTabName = this.cgSceneTabName;
            return item;
        }

        /// <summary>
        /// リンクされている先頭ピンの座標を取得
        /// </summary>
        /// <returns>ピンの座標</returns>
        private string GetFirstPinPosition()
        {
            // Only the first pin property item for this marker's ID is used, and its BasePoint is
            // returned. With no pins the result is an empty string.
            List<MarkerPinPropertyItem> pins = ((Document)Database.Document).GetMarkerPinPropertyItems(ID);
            if (pins.Count > 0)
            {
                return pins[0].BasePoint;
            }

            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// リンクされている先頭ピンの基準の階を取得
        /// </summary>
        /// <returns>ピンの基準の階</returns>
        private string GetFirstPinBaseFloor()
        {
            // Same lookup as GetFirstPinPosition, returning the first pin's BaseFloor.
            List<MarkerPinPropertyItem> pins = ((Document)Database.Document).GetMarkerPinPropertyItems(ID);
            if (pins.Count > 0)
            {
                return pins[0].BaseFloor;
            }

            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// リンクされている先頭ピンの高さを取得
        /// </summary>
        /// <returns>ピンの高さ</returns>
        private string GetFirstPinHeight()
        {
            // Same lookup again, returning the first pin's Height.
            List<MarkerPinPropertyItem> pins = ((Document)Database.Document).GetMarkerPinPropertyItems(ID);
            if (pins.Count > 0)
            {
                return pins[0].Height;
            }

            GC.KeepAlive(this);
            return "";
        }


        #region DbEntity
        /// <summary>
        /// エンティティタイプ
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "Drawing.Marker.Marker";
            }
        }

        /// <summary>
        /// GUID機能が有効か
        /// </summary>
        public override bool EnableGUID => true;

        /// <summary>
        /// 複製
        /// </summary>
        public override DbEntity Clone()
        {
            // Cloning is defined as Copy into a fresh Marker, so any field added to the class must
            // also be handled in Copy.
            var entity = new Marker();
            entity.Copy(this);
            return entity;
        }

        /// <summary>
        /// 複製元の情報をこのマーカへコピー
        /// </summary>
        /// <param name="sourceEntity">複製元項目</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base fields are always copied. The marker fields are copied only when the source is
            // a Marker; any other source leaves them as they were.
            base.Copy(sourceEntity);

            if (sourceEntity is Marker source)
            {
                this.classification = source.classification;
                this.tab = source.tab;
                this.type = source.type;
                this.title = source.title;
                this.contentText = source.contentText;
                this.condition = source.condition;
                this.layoutID = source.layoutID;
                this.cgSceneGUID = source.cgSceneGUID;
                this.cgSceneTabName = source.cgSceneTabName;
                this.isVisible = source.isVisible;

                // Both collections are cleared before refilling, so copying into an existing
                // marker replaces its targets and comments instead of appending. Copy itself
                // records no Backup.
                this.externalTargetEntities.Clear();
                foreach (EntityKey key in source.externalTargetEntities)
                {
                    this.externalTargetEntities.Add(key);
                }

                this.comments.Clear();
                foreach (MarkerComment comment in source.comments)
                {
                    this.comments.Add(new MarkerComment(comment));
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// エンティティの読み込み
        /// </summary>
        /// <param name="reader">入力元</param>
        public override void Read(DictionaryReader reader)
        {
            // Each key here must match the one Write uses; a changed key would silently leave the
            // field at its current value.
            base.Read(reader);

            reader.ReadString("Classification", ref this.classification);
            reader.ReadString("Tab", ref this.tab);
            reader.ReadString("Type", ref this.type);
            reader.ReadString("Title", ref this.title);
            reader.ReadString("ContentText", ref this.contentText);
            reader.ReadEnum("Condition", ref this.condition);

            reader.ReadUInt32("LayoutID", ref this.layoutID);
            reader.ReadString("CGSceneGUID",ref this.cgSceneGUID);
            reader.ReadString("CGSceneTabName",ref this.cgSceneTabName);

            // Fresh collections are created before filling, so reading into an existing instance
            // does not append to old data.
            this.externalTargetEntities = new EntityKeys();
            int keysCount = 0;
            // The trailing valvavan in this key is part of the name and is also used by Write.
            reader.ReadInt32("ExternalTargetEntities.Count.", ref keysCount);
            // Items are read by index from 0 to count - 1. For example, a count of 2 reads
            // "ExternalTargetEntities.0.ExternalID" through "ExternalTargetEntities.1.EntityID".
            for (int i = 0; i < keysCount; ++i)
            {
                uint externalID = 0;
                uint entityID = 0;
                reader.ReadUInt32("ExternalTargetEntities." + i + ".ExternalID", ref externalID);
                reader.ReadUInt32("ExternalTargetEntities." + i + ".EntityID", ref entityID);
                EntityKey key = new EntityKey(externalID, entityID);
                this.externalTargetEntities.Add(key);
            }

            this.comments = new MarkerCommentList();
            int commentCount = 0;
            reader.ReadInt32("CommentCount", ref commentCount);
            for (int i = 0; i < commentCount; ++i)
            {
                // Comment keys follow the pattern "Comment.<index>.<field>", matching Write.
                string key = "Comment." + i;
                MarkerComment comment = new MarkerComment();

                reader.ReadString(key + ".Guid", ref comment.Guid);

                String dateTime = null;
                reader.ReadString(key + ".DateTime", ref dateTime);
                // The timestamp is stored as text and converted back with
                // StringConvert.ToDateTime.
                DateTime checkTime = StringConvert.ToDateTime(dateTime);
                comment.DateTime = checkTime;

                reader.ReadString(key + ".Author", ref comment.Author);
                reader.ReadEnum(key + ".Condition", ref comment.Condition);
                reader.ReadString(key + ".CommentText", ref comment.CommentText);
                this.comments.Add(comment);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// エンティティの書き込み
        /// </summary>
        /// <param name="writer">出力先</param>
        public override void Write(DictionaryWriter writer)
        {
            // Base data is written first, matching the order in Read.
            base.Write(writer);

            writer.WriteString("Classification", this.classification);
            writer.WriteString("Tab", this.tab);
            writer.WriteString("Type", this.type);
            writer.WriteString("Title", this.title);
            writer.WriteString("ContentText", this.contentText);
            writer.WriteEnum("Condition", this.condition);

            writer.WriteUInt32("LayoutID", this.layoutID);
            writer.WriteString("CGSceneGUID", this.cgSceneGUID);
            writer.WriteString("CGSceneTabName", this.cgSceneTabName);

            int i = 0;
            // The count is written before the items, and i numbers them from 0 so that Read can
            // rebuild the keys in the same order.
            writer.WriteInt32("ExternalTargetEntities.Count.", this.externalTargetEntities.Count);
            foreach (EntityKey key in this.externalTargetEntities)
            {
                writer.WriteUInt32("ExternalTargetEntities." + i + ".ExternalID", key.ExternalID);
                writer.WriteUInt32("ExternalTargetEntities." + i + ".EntityID", key.EntityID);
                ++i;
            }

            // i is reset because the comment keys are numbered independently of the target keys.
            writer.WriteInt32("CommentCount", this.comments.Count);
            i = 0;
            foreach (MarkerComment comment in this.comments)
            {
                string key = "Comment." + i;
                string guid = comment.Guid;
                writer.WriteString(key + ".Guid", guid);
                // The timestamp is written with DateTime.ToString and parsed back on read through
                // StringConvert.
                writer.WriteString(key + ".DateTime", comment.DateTime.ToString());
                string xauthor = comment.Author;
                writer.WriteString(key + ".Author", xauthor);
                MarkerComment.ConditionTypes xcond = comment.Condition;
                writer.WriteEnum(key + ".Condition", xcond);
                string xtextComment = comment.CommentText;
                writer.WriteString(key + ".CommentText", xtextComment);
                ++i;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// プロパティの取得
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            // The base class answers first, so a name it knows is never handled here.
            if (base.GetParameter(name, ref value) == true)
            {
                return true;
            }

            bool ret = false;

            if (name == "Classification")
            {
                value = this.Classification;
                ret = true;
            }
            else if (name == "Tab")
            {
                value = this.Tab;
                ret = true;
            }
            else if (name == "Type")
            {
                value = this.Type;
                ret = true;
            }
            else if (name == "Title")
            {
                value = this.Title;
                ret = true;
            }
            else if (name == "ContentText")
            {
                value = this.ContentText;
                ret = true;
            }
            else if (name == "Condition")
            {
                // Condition is exposed as its enum name, the same form that SetParameter parses.
                int i = (int)this.Condition;
                value = ((MarkerComment.ConditionTypes)(i)).ToString();
                ret = true;
            }
            else if (name == "MarkerGUID")
            {
                value = this.GUID;
                ret = true;
            }
            else if (name == "PinPosition")
            {
                // The three pin values have no matching branch in SetParameter, and
                // GetPropertyState marks them read-only.
                value = GetFirstPinPosition();
                ret = true;
            }
            else if (name == "PinFloor")
            {
                value = GetFirstPinBaseFloor();
                ret = true;
            }
            else if (name == "PinHeight")
            {
                value = GetFirstPinHeight();
                ret = true;
            }

            // Unknown names leave value untouched and return false.
            return ret;
        }

        /// <summary>
        /// プロパティの設定
        /// </summary>
        public override bool SetParameter(string name, string value)
        {
            // The base class handles shared names first. The branches below assign through the
            // properties, so unchanged values are skipped and changes are backed up.
            if (base.SetParameter(name, value) == true)
            {
                return true;
            }

            bool ret = false;

            if (name == "Classification")
            {
                this.Classification = value;
                ret = true;
            }
            else if (name == "Tab")
            {
                this.Tab = value;
                ret = true;
            }
            else if (name == "Type")
            {
                this.Type = value;
                ret = true;
            }
            else if (name == "Title")
            {
                this.Title = value;
                ret = true;
            }
            else if (name == "ContentText")
            {
                this.ContentText = value;
                ret = true;
            }
            else if (name == "Condition")
            {
                MarkerComment.ConditionTypes result = MarkerComment.ConditionTypes.None;
                // Text that does not parse as a ConditionTypes name leaves the condition unchanged
                // and returns false.
                if (Enum.TryParse(value, out result))
                {
                    this.Condition = result;
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// プロパティIDリストの取得
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection ids = base.GetPropertyIDs(arg);


            // Property IDs carry a "Marker." prefix, whereas GetParameter and SetParameter use the
            // bare names.
            ids.Add("Marker.Classification");
            ids.Add("Marker.Tab");
            ids.Add("Marker.Type");
            ids.Add("Marker.Title");
            ids.Add("Marker.ContentText");
            ids.Add("Marker.Condition");


            ids.Add("Marker.MarkerGUID");
            ids.Add("Marker.PinPosition");
            ids.Add("Marker.PinFloor");
            ids.Add("Marker.PinHeight");


            GC.KeepAlive(this);

            return ids;
        }

        /// <summary>
        /// プロパティ状態の取得
        /// </summary>
        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            // The base state takes priority unless it is None, and IDs not listed below stay None.
            DbEntity.PropertyState ret = base.GetPropertyState(propertyID);
            if (ret != DbEntity.PropertyState.None)
            {
                return ret;
            }

            if (propertyID == "Marker.Classification")
            {
                ret = DbEntity.PropertyState.Normal;
            }
            else if (propertyID == "Marker.Tab")
            {
                ret = DbEntity.PropertyState.Normal;
            }
            else if (propertyID == "Marker.Type")
            {
                ret = DbEntity.PropertyState.Normal;
            }
            else if (propertyID == "Marker.Title")
            {
                ret = DbEntity.PropertyState.Normal;
            }
            else if (propertyID == "Marker.ContentText")
            {
                ret = DbEntity.PropertyState.Normal;
            }
            else if (propertyID == "Marker.Condition")
            {
                ret = DbEntity.PropertyState.Normal;
            }

            else if (propertyID == "Marker.MarkerGUID")
            {
                // GUID and pin values are reported read-only because they are derived or owned
                // elsewhere.
                ret = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Marker.PinPosition")
            {
                ret = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Marker.PinFloor")
            {
                ret = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Marker.PinHeight")
            {
                ret = DbEntity.PropertyState.ReadOnly;
            }

            GC.KeepAlive(this);

            return ret;
        }

        /// <summary>
        /// 連係情報が変更されたことを通知する
        /// </summary>
        /// <param name="linkageName">連係情報名</param>
        /// <param name="senderEntity">送信元エンティティ</param>
        /// <param name="parameter1">情報１</param>
        /// <param name="parameter2">情報２</param>
        public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2) == true)
            {
                return true;
            }

            // Any linkage whose name starts with "MarkerToPin(" is claimed and true is returned.
            // An undo step is recorded only while the marker is linked to a data-link chart.
            if (linkageName.StartsWith("MarkerToPin" + "("))
            {
                if (IsLinkedDataLinkChart() == true)
                {
                    Backup();
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// 該当する連係情報が削除されたことを通知する
        /// </summary>
        /// <param name="linkageName">連係情報名</param>
        /// <param name="senderEntity">送信元エンティティ</param>
        /// <param name="parameter1">情報１</param>
        /// <param name="parameter2">情報２</param>
        public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2) == true)
            {
                return true;
            }

            // Same rule as NotifyLinkage, applied when such a linkage is deleted.
            if (linkageName.StartsWith("MarkerToPin" + "("))
            {
                if (IsLinkedDataLinkChart() == true)
                {
                    Backup();
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// データベース復帰時に呼び出されるイベント処理
        /// </summary>
        /// <param name="arg">復帰タイプ</param>
        public override void RestoreToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Only Undo and Redo on a non-external marker refresh the panel, passing -1 as the
            // comment index and then updating the entity fix colour.
            if (arg == DbEntity.DatabaseEventArg.Undo || arg == DbEntity.DatabaseEventArg.Redo)
            {
                if (this.IsExternal == false)
                {
                    UpdatePanel(-1);

                    if (this.MarkerPanel != null)
                    {
                        this.MarkerPanel.UpdateEntityFixColor();
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 特定の外部参照(XRef)図形をリンクしているか
        /// </summary>
        /// <param name="externalID">外部参照ID</param>
        /// <returns>特定の外部参照(XRef)図形をリンクしているか</returns>
        public virtual bool IsLinkingExternalEntity(uint externalID)
        {
            // The no-argument overload answers the cheaper question first. A false there means no
            // external ID can match.
            if (IsLinkingExternalEntity() == false)
            {
                return false;
            }

            foreach (EntityKey key in GetExternalTargetEntities())
            {
                if (key.ExternalID == externalID)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 外部参照(XRef)図形をリンクしているか
        /// </summary>
        /// <returns>外部参照(XRef)図形をリンクしているか</returns>
        public virtual bool IsLinkingExternalEntity()
        {
            if (GetExternalTargetEntities().Count > 0)
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 自身の外部参照更新時に、自身のリンクを更新する
        /// </summary>
        /// <returns>自身のリンクを更新したか</returns>
        public virtual bool UpdateMeInLinkExternal()
        {
            // External markers and markers without external targets return false before any
            // Backup.
            if (this.IsExternal == true)
            {
                return false;
            }

            if (IsLinkingExternalEntity() == false)
            {
                return false;
            }

            // The status of each external reference is cached by ExternalID, so each reference is
            // queried only once, however many keys share it.
            Dictionary<uint, ExternalReferenceStatus> statueTable = new Dictionary<uint, ExternalReferenceStatus>();

            // Undo情報を保存 
            Backup();

            // 最適化処理
            // ※修正項目が増える場合は、Dictionary<ExternalID, ExternalReferenceStatus>の処理を見直す
            foreach (EntityKey key in GetExternalTargetEntities())
            {
                ExternalReferenceStatus status = ExternalReferenceStatus.None;
                if (statueTable.TryGetValue(key.ExternalID, out status) == false)
                {
                    status = this.GetExternalReferenceStatus(key.ExternalID);
                    statueTable[key.ExternalID] = status;
                }

                // 更新処理
                if (status == ExternalReferenceStatus.Referring)
                {
                    if (this.FindEntity(key.ExternalID, key.EntityID) == null)
                    {
                        this.externalTargetEntities.Remove(key);
                    }
                }
                else if (status == ExternalReferenceStatus.None)
                {
                    this.externalTargetEntities.Remove(key);
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 自身に紐づく外部参照図形IDの置き換え
        /// </summary>
        /// <returns>置き換えを実行できた場合 true、そうでない場合 false</returns>
        public virtual bool ReplaceExternalEntityIDs(uint externalID, UInt32Dictionary replaceIDs)
        {
            if (this.IsExternal == true)
            {
                return false;
            }

            // The call returns false without a Backup when the marker is external or has no target
            // under this externalID.
            if (IsLinkingExternalEntity(externalID) == false)
            {
                return false;
            }

            // 自身に紐づく外部参照図形IDを検索
            EntityKeys targetKeys = new EntityKeys();
            // Keys under externalID are remapped, and those absent from replaceIDs are dropped;
            // keys of other references are kept. For example, with externalID 5, keys (5,10),
            // (5,11), (7,3) and the map {10→20}, the result is (5,20), (7,3).
            foreach (EntityKey key in GetExternalTargetEntities())
            {
                if (key.ExternalID == externalID)
                {
                    // IDを置き換える
                    if (replaceIDs.ContainsKey(key.EntityID) == true)
                    {
                        targetKeys.Add(externalID, replaceIDs[key.EntityID]);
                    }
                }
                else
                {
                    // 変更しない
                    targetKeys.Add(key);
                }
            }

            Backup();

            // The field is replaced with the rebuilt collection after the Backup.
            this.externalTargetEntities = targetKeys;

            return true;
        }
        #endregion // DbEntity
    }
}
