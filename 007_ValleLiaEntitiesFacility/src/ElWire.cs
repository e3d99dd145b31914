/*
 * Models an abstract electrical wire drawing entity that carries two sets of per-wire annotations.
 * Article marks are placed by a parameter along the whole wire. Hidden-line marks record where one
 * segment of this wire crosses a segment of another wire in one viewport. The segment geometry
 * comes from virtual members (Lerp, GetLine, GetLineCount, GetProjectInterpolater, Normal) that
 * return empty values here. Marks are addressed by short IDs through get_/set_ pairs, and each
 * setter calls Backup only when the stored value really changes. Hidden-line marks stay sorted by
 * segment and then by position, and are tied to the crossing wire by linkage items named
 * "HiddenLineMark(id)"; UpdateHiddenLineMark recomputes each crossing and either refreshes the
 * mark or removes it. The same state is saved and loaded through dictionary keys, exposed as
 * string parameters and property IDs, and remapped when entities or viewports are copied.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Calc = ValleLia.Math.Calc;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// The class is marked Serializable, so both item lists travel with it, except for
    /// HiddenLineMarkItem.PrevPoint, which is marked NonSerialized.
    /// </summary>
    [Serializable]
    public abstract class ElWire : CommonEntity, IDeleteRange
    {
        //----------------------------------------------------------------------
        // メンバ
        //----------------------------------------------------------------------
        private uint articleMarkInfoID;                                 // 記号情報ID
        /// <summary>
        /// Article marks are kept in the order they were added. AddArticleMark keeps IDs distinct
        /// by taking the smallest unused positive ID, and GetArticleMarkItem finds a mark by
        /// scanning this list linearly.
        /// </summary>
        private List<ElWire.ArticleMarkItem> articleMarkItems;          // 記号項目リスト
        /// <summary>
        /// Hidden-line marks are kept ordered by Comparer (segment number, then position on the
        /// segment). AddHiddenLineMark and the segment and position setters re-sort after each
        /// change. Read and Copy append items in the order they are given.
        /// </summary>
        private List<ElWire.HiddenLineMarkItem> hiddenLineMarkItems;    // 隠れ線リスト
        private uint constructDivisionID;                               // 配線系統ID

        #region "コンストラクタ"
        // デフォルトコンストラクタ
        public ElWire()
        {
            //
            // 記号情報 初期化
            //
            this.articleMarkItems = new List<ElWire.ArticleMarkItem>();

            //
            // 隠れ線リスト 初期化
            //
            this.hiddenLineMarkItems = new List<ElWire.HiddenLineMarkItem>();
        }
        #endregion

        //--------------------------------------------------------------------
        // プロパティ
        //--------------------------------------------------------------------
        #region "記号関連プロパティ"

        /// <summary>
        /// 記号情報ID
        /// </summary>
        public uint ArticleMarkInfoID
        {
            get
            {
                return this.articleMarkInfoID;
            }


            set
            {
                // Backup is called only when the ID really differs, and before the field is
                // overwritten, so assigning the current ID changes nothing and records nothing.
                if ((this.articleMarkInfoID != value))
                {
                    // バックアップ保存
                    this.Backup();
                    this.articleMarkInfoID = value;
                }
            }
        }

        /// <summary>
        /// 記号位置
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public double get_ArticleMarkPosition(short id)
        {
            // Reads the mark's Position, which is its parameter along the whole wire. An unknown
            // ID returns 0, so a caller cannot tell a missing mark from one stored at position 0.
            ElWire.ArticleMarkItem item = this.GetArticleMarkItem(id);
            if ((item == null))
            {
                return 0;
            }

            return item.Position;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void set_ArticleMarkPosition(short id, double value)
        {
            // All article-mark setters follow one pattern: an unknown ID is ignored without error,
            // and Backup runs only when the new value differs from the stored one, immediately
            // before the write.
            ElWire.ArticleMarkItem item = this.GetArticleMarkItem(id);
            if (((item == null)
                        == false))
            {
                if ((item.Position != value))
                {
                    // バックアップ保存
                    this.Backup();
                    item.Position = value;
                }
            }
        }

        /// <summary>
        /// 記号文字列揃え
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Alignment get_ArticleMarkSubscriptAlignment(short id)
        {
            ElWire.ArticleMarkItem item = this.GetArticleMarkItem(id);
            if ((item == null))
            {
                // A missing mark reports Center, which need not match the SubscriptAlignment value
                // that a newly constructed ArticleMarkItem holds.
                return ValleLia.Drawing.Text.Alignment.Center;
            }

            return item.SubscriptAlignment;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void set_ArticleMarkSubscriptAlignment(short id, Alignment value)
        {
            ElWire.ArticleMarkItem item = this.GetArticleMarkItem(id);
            if (((item == null)
                        == false))
            {
                if ((item.SubscriptAlignment != value))
                {
                    // バックアップ保存
                    this.Backup();
                    item.SubscriptAlignment = value;
                }
            }
        }

        /// <summary>
        /// 記号反転フラグ
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool get_ArticleMarkReverse(short id)
        {
            ElWire.ArticleMarkItem item = this.GetArticleMarkItem(id);
            if ((item == null))
            {
                // A missing mark reads as not reversed. GetPrimitives negates the drawn direction
                // only when this returns true.
                return false;
            }

            return item.Reverse;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void set_ArticleMarkReverse(short id, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value)
        {
            ElWire.ArticleMarkItem item = this.GetArticleMarkItem(id);
            if (((item == null)
                        == false))
            {
                if ((item.Reverse != value))
                {
                    // バックアップ保存
                    this.Backup();
                    item.Reverse = value;
                }
            }
        }

        #endregion

        #region "隠れ線プロパティ"

        /// <summary>
        /// 隠れ線位置(対象線分)
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public double get_HiddenLineMarkPositionOfLine(short id)
        {
            // PositionOfLine is the parameter along the single segment MyLineNo, not along the
            // whole wire as for article marks. A missing mark reads as 0.
            ElWire.HiddenLineMarkItem item = this.GetHiddenLineMarkItem(id);
            if ((item == null))
            {
                return 0;
            }

            return item.PositionOfLine;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void set_HiddenLineMarkPositionOfLine(short id, double value)
        {
            ElWire.HiddenLineMarkItem item = this.GetHiddenLineMarkItem(id);
            if ((item == null) == false)
            {
                // Values that Calc.IsNearValue treats as equal return early with no Backup, no
                // PrevPoint refresh and no re-sort. This keeps repeated recomputation in
                // UpdateHiddenLineMarks from recording changes caused by floating-point noise.
                if (Calc.IsNearValue(item.PositionOfLine, value))
                {
                    // 近似値
                    System.GC.KeepAlive(this);
                    return;
                }

                // バックアップ保存
                this.Backup();

                // PositionOfLine is the secondary sort key, which is why the list is re-sorted
                // after this write and after PrevPoint is refreshed.
                item.PositionOfLine = value;

                // 座標を更新する
                int lineNo = item.MyLineNo;
                // PrevPoint is recomputed in the mark's own viewport, not in a caller's surface.
                // It is recomputed only when that viewport is found and MyLineNo is below
                // GetLineCount(). For example, with 3 segments and MyLineNo 3 the position changes
                // but PrevPoint keeps its old value.
                Viewport viewport = this.FindViewport(item.ViewportID);
                if ((viewport == null) == false)
                {
                    if ((lineNo < this.GetLineCount()))
                    {
                        Line line = this.GetLine(viewport, lineNo);
                        Point rpt = line.Lerp(item.PositionOfLine);
                        item.PrevPoint = rpt;
                    }
                }

                // ソート
                this.hiddenLineMarkItems.Sort(new ElWire.Comparer());
                // GC.KeepAlive(this) keeps this instance reachable up to this call. It does not
                // change any value the method reads, writes or returns.
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 隠れ線(線分番号)
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int get_HiddenLineMarkLineNo(short id)
        {
            ElWire.HiddenLineMarkItem item = this.GetHiddenLineMarkItem(id);
            if ((item == null))
            {
                return 0;
            }

            return item.MyLineNo;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void set_HiddenLineMarkLineNo(short id, int value)
        {
            ElWire.HiddenLineMarkItem item = this.GetHiddenLineMarkItem(id);
            if (((item == null)
                        == false))
            {
                // Exact comparison is used here. MyLineNo is the primary sort key, so after Backup
                // and the PrevPoint refresh the list is re-sorted. For example, moving a mark from
                // segment 2 to segment 0 puts it ahead of every mark on segment 1.
                if ((item.MyLineNo != value))
                {
                    // バックアップ保存
                    this.Backup();
                    item.MyLineNo = value;

                    // 座標を更新する
                    int lineNo1 = item.MyLineNo;
                    Viewport viewport1 = this.FindViewport(item.ViewportID);
                    if ((viewport1 == null) == false)
                    {
                        if ((lineNo1 < this.GetLineCount()))
                        {
                            Line line = this.GetLine(viewport1, lineNo1);
                            Point rpt = line.Lerp(item.PositionOfLine);
                            item.PrevPoint = rpt;
                        }
                    }

                    // ソート
                    this.hiddenLineMarkItems.Sort(new ElWire.Comparer());
                    System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 隠れ線の向きベクトル
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Point get_HiddenLineMarkVector(short id)
        {
            ElWire.HiddenLineMarkItem item = this.GetHiddenLineMarkItem(id);
            if ((item == null))
            {
                // A missing mark yields Point.Empty.
                Point rpt1 = Point.Empty;
                System.GC.KeepAlive(this);
                return rpt1;
            }

            System.GC.KeepAlive(this);
            return item.Vector;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void set_HiddenLineMarkVector(short id, Point value)
        {
            ElWire.HiddenLineMarkItem item = this.GetHiddenLineMarkItem(id);
            if ((item == null) == false)
            {
                // A vector that IsNear treats as equal is skipped without Backup. Vector is not a
                // sort key, so no re-sort or PrevPoint refresh follows.
                if (item.Vector.IsNear(value))
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                // バックアップ保存
                this.Backup();
                item.Vector = value;
            }
        }

        /// <summary>
        /// 隠れ線長さ
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public double get_HiddenLineMarkDistance(short id)
        {
            ElWire.HiddenLineMarkItem item = this.GetHiddenLineMarkItem(id);
            if ((item == null))
            {
                return 0;
            }

            return item.Distance;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void set_HiddenLineMarkDistance(short id, double value)
        {
            ElWire.HiddenLineMarkItem item = this.GetHiddenLineMarkItem(id);
            if (((item == null)
                        == false))
            {
                // Distance uses exact inequality, unlike the position setters, so even a tiny
                // difference triggers Backup.
                if ((item.Distance != value))
                {
                    // バックアップ保存
                    this.Backup();
                    item.Distance = value;
                }
            }
        }

        /// <summary>
        /// 隠れ線サイズ
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public double get_HiddenLineMarkSize(short id)
        {
            ElWire.HiddenLineMarkItem item = this.GetHiddenLineMarkItem(id);
            if ((item == null))
            {
                return 0;
            }

            return item.Size;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void set_HiddenLineMarkSize(short id, double value)
        {
            ElWire.HiddenLineMarkItem item = this.GetHiddenLineMarkItem(id);
            if (((item == null)
                        == false))
            {
                // Size is compared exactly in the same way as Distance.
                if ((item.Size != value))
                {
                    // バックアップ保存
                    this.Backup();
                    item.Size = value;
                }
            }
        }

        #endregion

        #region "配線系統プロパティ"

        /// <summary>
        /// 配線系統ID
        /// </summary>
        public uint ConstructDivisionID
        {
            get
            {
                return this.constructDivisionID;
            }


            set
            {
                // Only a real change of the division ID calls Backup before the write.
                if ((this.constructDivisionID != value))
                {
                    // バックアップ保存
                    this.Backup();
                    this.constructDivisionID = value;
                }
            }
        }

        #endregion

        #region "その他プロパティ"

        public override string ToolTipMessage
        {
            get
            {
                // Returns null when no mark info is assigned (ID 0) or when the setting has no
                // entry for the ID. Otherwise it returns that entry's Name.
                string rc = null;
                if ((this.ArticleMarkInfoID != 0))
                {
                    if ((base.ArticleMarkSetting.Infos[this.ArticleMarkInfoID] == null) == false)
                    {
                        rc = base.ArticleMarkSetting.Infos[this.ArticleMarkInfoID].Name;
                    }
                }

                System.GC.KeepAlive(this);
                return rc;
            }
        }
        /// <summary>
        /// 隠れ線位置(同士線分)
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("HiddenLineMarkPositionOfOtherLine")]
        private double this[short id]
        {
            get
            {
                // The IndexerName gives this private indexer the name
                // HiddenLineMarkPositionOfOtherLine. Inside the class it is used as this[id] and
                // reads the mark's parameter along the other wire's segment OtherLineNo; a missing
                // mark reads as 0.
                ElWire.HiddenLineMarkItem item = this.GetHiddenLineMarkItem(id);
                if ((item == null))
                {
                    return 0;
                }

                return item.PositionOfOtherLine;
            }


            set
            {
                ElWire.HiddenLineMarkItem item = this.GetHiddenLineMarkItem(id);
                if ((item == null) == false)
                {
                    // Near-equal values return without Backup. No PrevPoint refresh or sort
                    // follows, because neither depends on the other wire's position.
                    if (Calc.IsNearValue(item.PositionOfOtherLine, value))
                    {
                        // 近似値
                        System.GC.KeepAlive(this);
                        return;
                    }

                    // バックアップ保存
                    this.Backup();
                    item.PositionOfOtherLine = value;
                }
            }
        }

        public virtual Point Normal
        {
            get
            {
                // The base normal is Point.Empty and assignments are discarded.
                // GetArticleMarkPoint reads this property as the mark's normal before orienting
                // it.
                Point rpt = Point.Empty;
                System.GC.KeepAlive(this);
                return rpt;
            }

            set
            {
            }
        }

        public string ArticleMarkTypeName
        {
            get
            {
                // Unlike ToolTipMessage, this returns an empty string rather than null when no
                // entry exists, and it looks up the setting even when ArticleMarkInfoID is 0.
                string rv = "";
                if ((base.ArticleMarkSetting.Infos[this.ArticleMarkInfoID] == null) == false)
                {
                    rv = base.ArticleMarkSetting.Infos[this.ArticleMarkInfoID].Name;
                }

                System.GC.KeepAlive(this);
                return rv;
            }
        }

        public string ConstructDivisionTypeName
        {
            get
            {
                // Same lookup as ArticleMarkTypeName, against the construct-division setting keyed
                // by ConstructDivisionID. It returns an empty string when no entry exists.
                string rv = "";
                if ((base.ConstructDivisionSetting.Infos[this.ConstructDivisionID] == null) == false)
                {
                    rv = base.ConstructDivisionSetting.Infos[this.ConstructDivisionID].Name;
                }

                System.GC.KeepAlive(this);
                return rv;
            }
        }
        #endregion

        //--------------------------------------------------------------------
        // メソッド
        //--------------------------------------------------------------------
        #region "記号関連"

        /// <summary>
        /// 記号IDを記号項目リストに含むかどうかを判定します
        /// </summary>
        /// <param name='id'>記号ID</param>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        protected bool ContainsArticleMarkID(short id)
        {
            // True exactly when GetArticleMarkItem finds a mark with this ID. AddArticleMark uses
            // it to probe for the first free ID.
            short rc = 0;
            if ((this.GetArticleMarkItem(id) == null) == false)
            {
                rc = 1;
            }

            return (rc != 0);
        }

        /// <summary>
        /// 記号モディファイポイントを作成します
        /// </summary>
        /// <param name='drawingSurface'>図面(入力点座標系)</param>
        /// <param name='markID'>記号ID</param>
        /// <param name='point'>位置</param>
        protected Tracker CreateArticleMarkModifyPointTracker(IDrawingSurface drawingSurface, short markID, Point point)
        {
            Tracker rc;
            // Builds the tracker parameter text as "TrackerInfo|markID|point". For markID 2 the
            // string starts "TrackerInfo|2|" followed by the point's ToString text. It is passed
            // to CreateBasicTracker with the article-mark modify-point command name.
            string parameters = string.Format("TrackerInfo|{0}|{1}", markID, point);
            rc = this.CreateBasicTracker(drawingSurface, point, "Cmd.Electric.ArticleMarkModifyPoint", parameters);
            if ((rc == null))
            {
                return null;
            }

            // When CreateBasicTracker yields nothing, the method returns null. Otherwise the
            // tracker is set up as an output point tracker with the Tracker1 colour and the
            // ModifyPoint cursor.
            rc.Type = TrackerType.Output;
            rc.ClientColorNo = Tools.SystemColorNo.Tracker1;
            rc.CursorName = "ModifyPoint";
            rc.Mode = TrackerMode.Point;
            return rc;
        }
        #endregion

        #region "隠れ線関連"

        /// <summary>
        /// 隠れ線IDを隠れ線項目リストに含むかどうかを判定します
        /// </summary>
        /// <param name='id'>隠れ線ID</param>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        protected bool ContainsHiddenLineMarkID(short id)
        {
            // True exactly when GetHiddenLineMarkItem finds the ID. AddHiddenLineMark and
            // CopyViewportInfo use it to find the first free ID.
            short rc = 0;
            if ((this.GetHiddenLineMarkItem(id) == null) == false)
            {
                rc = 1;
            }

            return (rc != 0);
        }

        /// <summary>
        /// 隠れ線を更新する
        /// </summary>
        /// <param name='id'>隠れ線ID</param>
        /// <param name='newPosition'>新しい隠れ線位置</param>
        /// <param name='newVector'>新しい隠れ線の向きベクトル</param>
        /// <param name='newOtherPosition'>新しい隠れ線位置(対象線分上)</param>
        /// <param name='remove'>削除フラグ。重複しなくなった場合は真。</param>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        protected bool UpdateHiddenLineMark(short id, ref double newPosition, ref Point newVector, ref double newOtherPosition, ref bool remove)
        {
            Viewport viewport;
            double position, otherPosition;
            ElWire otherEntity;
            Point point, point2;
            
            // Return contract: false means leave the mark as it is. True with remove set means
            // delete the mark. True with remove untouched means apply newPosition, newVector and
            // newOtherPosition. Callers pass remove as false beforehand, and an unknown ID returns
            // false.
            ElWire.HiddenLineMarkItem item = this.GetHiddenLineMarkItem(id);
            if ((item == null))
            {
                return false;
            }

            // If the crossing wire no longer exists, or is not an ElWire, the mark is reported for
            // removal.
            otherEntity = (this.FindEntity(item.EntityID) as ElWire);
            if ((otherEntity == null))
            {
                remove = true;
                return true;
            }

            int lineNo = item.MyLineNo;
            int lineNo2 = item.OtherLineNo;
            // A missing viewport returns false, so the mark is kept unchanged rather than removed.
            viewport = this.FindViewport(item.ViewportID);
            if ((viewport == null))
            {
                return false;
            }

            // Both segment numbers must be valid on their own wires. For example, MyLineNo 3 on a
            // wire whose GetLineCount is 3 falls to the else branch and the mark is removed.
            if (lineNo < this.GetLineCount() && lineNo2 < otherEntity.GetLineCount())
            {
                Point point3 = item.PrevPoint;
                Line line = this.GetLine(viewport, lineNo);
                Line line2 = otherEntity.GetLine(viewport, lineNo2);
                // Copies of both segments have their end points multiplied by the viewport
                // TransformMatrix, so the crossing is tested in viewport coordinates. The
                // untransformed line2 is still used for the returned vector.
                Line line4 = line;
                Line line5 = line2;
                point3 *= viewport.TransformMatrix;
                line4.S *= viewport.TransformMatrix;
                line4.E *= viewport.TransformMatrix;
                line5.S *= viewport.TransformMatrix;
                line5.E *= viewport.TransformMatrix;

                point = default(Point);
                // When GetCrossPointXY reports no crossing point, the segments no longer cross in
                // XY and the mark is flagged for removal.
                if (Line.GetCrossPointXY(line4.S, line4.E, line5.S, line5.E, ref point))
                {
                    // The crossing must lie strictly inside both segments and must not be near
                    // either end. For example, 0.5 and 0.3 keep the mark, 1.2 removes it, and
                    // 0.9999999 removes it if Calc.IsNearValue treats it as 1.
                    position = line4.GetProjectInterpolaterXY(point);
                    otherPosition = line5.GetProjectInterpolaterXY(point);
                    if (position > 0 && position < 1 && otherPosition > 0 && otherPosition < 1
                        && !Calc.IsNearZero(position) && !Calc.IsNearValue(position, 1)
                        && !Calc.IsNearZero(otherPosition) && !Calc.IsNearValue(otherPosition, 1))
                    {
                        newPosition = position;
                        // The new direction is the Vector of the other wire's segment as GetLine
                        // returned it, before the viewport transform.
                        point2 = line2.Vector;
                        newVector = point2;
                        newOtherPosition = otherPosition;
                        
                        // When all three new values are near the stored ones, false is returned,
                        // so callers skip Backup and the setters for marks that did not move.
                        if (Calc.IsNearValue(newPosition, this.get_HiddenLineMarkPositionOfLine(id)) && Calc.IsNearValue(newOtherPosition, this[id]) && newVector.IsNear(this.get_HiddenLineMarkVector(id)))
                        {
                            System.GC.KeepAlive(this);
                            return false;
                        }
                    }
                    else
                    {
                        remove = true;
                    }
                }
                else
                {
                    remove = true;
                }
                // Reached both for a changed crossing and for one flagged for removal. The caller
                // tells the two apart by the remove flag.
                return true;
            }
            else
            {
                remove = true;
                System.GC.KeepAlive(this);
                return true;
            }
        }

        /// <summary>
        /// 要素に追加した時に関連する隠れ線更新
        /// </summary>
        /// <param name='addIndex'>追加頂点位置</param>
        /// <param name='interpolater'>補間記述</param>
        protected void UpdateHiddenLineMarksByAddPoint(int addIndex, double interpolater)
        {
            ElWire.HiddenLineMarkItem item;
            int index;

            // Iterates over a snapshot of IDs. For a vertex inserted at addIndex with parameter
            // interpolater, every mark on a later segment moves up one segment, and so does a mark
            // on segment addIndex at or after interpolater.
            short[] ids = this.GetHiddenLineMarkIDs();
            for (index = 0; (index < ids.Length); index = (index + 1))
            {
                short id = ids[index];
                item = this.GetHiddenLineMarkItem(id);
                int lineNo = item.MyLineNo;
                // Example with addIndex 2 and interpolater 0.4: a mark on segment 2 at 0.6 moves
                // to segment 3, one on segment 2 at 0.3 stays, and one on segment 4 moves to 5.
                // PositionOfLine is not rescaled here; UpdateHiddenLineMarks recomputes it from
                // the crossing.
                if ((lineNo > addIndex || (lineNo == addIndex && item.PositionOfLine >= interpolater)))
                {
                    item.MyLineNo = (lineNo + 1);
                }
            }

            // 自線分上の隠れ線を更新する
            this.UpdateHiddenLineMarks();

            // 他線分上の隠れ線を更新する
            List<uint> linkIDs = base.GetLinkedList();
            // After this wire's own marks are refreshed, marks held by linked wires that cross
            // this one have OtherLineNo shifted by the same rule. Only the segment number changes;
            // the position along the other segment is left as stored.
            if ((linkIDs == null) == false)
            {
                foreach (uint linkID in linkIDs)
                {
                    ElWire linkEntity = (this.FindEntity(linkID) as ElWire);
                    if ((linkEntity == null) == false)
                    {
                        short[] ids2 = linkEntity.GetHiddenLineMarkIDs();
                        for (index = 0; (index < ids2.Length); index = (index + 1))
                        {
                            short id2 = ids2[index];
                            item = linkEntity.GetHiddenLineMarkItem(id2);
                            // Only marks whose EntityID is this wire are touched. Marks on the
                            // linked wire that cross other wires stay as they are.
                            if ((item.EntityID == this.ID))
                            {
                                int lineNo2 = item.OtherLineNo;
                                if ((lineNo2 > addIndex || (lineNo2 == addIndex && item.PositionOfOtherLine >= interpolater)))
                                {
                                    // The linked wire's Backup is called before each shifted mark
                                    // is written, so a wire with several affected marks calls it
                                    // once per mark.
                                    linkEntity.Backup();
                                    item.OtherLineNo = (item.OtherLineNo + 1);
                                }
                            }
                        }
                    }
                }
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 要素から削除した時に関連する隠れ線更新
        /// </summary>
        /// <param name='deleteIndex'>削除頂点位置</param>
        protected void UpdateHiddenLineMarksByDeletePoint(int deleteIndex)
        {
            ElWire.HiddenLineMarkItem item;
            int markIndex;
            // For a vertex deleted at deleteIndex, every mark on segment deleteIndex or later
            // moves down one. For example, with deleteIndex 2, segment 3 becomes 2, segment 2
            // becomes 1, and segments 0 and 1 keep their number.
            short[] ids = this.GetHiddenLineMarkIDs();
            for (markIndex = 0; (markIndex < ids.Length); markIndex = (markIndex + 1))
            {
                short id = ids[markIndex];
                item = this.GetHiddenLineMarkItem(id);
                int lineNo = item.MyLineNo;
                // The lineNo > 0 test keeps a mark on segment 0 from getting segment -1. The
                // non-short-circuit & evaluates both comparisons, which has no side effect here.
                if ((lineNo >= deleteIndex & lineNo > 0))
                {
                    item.MyLineNo = (lineNo - 1);
                }
            }

            // 自線分上の隠れ線を更新する
            this.UpdateHiddenLineMarks();

            // 他線分上の隠れ線を更新する
            List<uint> linkIDs = base.GetLinkedList();
            if ((linkIDs == null) == false)
            {
                foreach (uint linkID in linkIDs)
                {
                    ElWire linkEntity = (this.FindEntity(linkID) as ElWire);
                    if ((linkEntity == null) == false)
                    {
                        short[] ids2 = linkEntity.GetHiddenLineMarkIDs();
                        for (markIndex = 0; (markIndex < ids2.Length); markIndex = (markIndex + 1))
                        {
                            short id2 = ids2[markIndex];
                            item = linkEntity.GetHiddenLineMarkItem(id2);
                            if ((item.EntityID == this.ID))
                            {
                                int lineNo2 = item.OtherLineNo;
                                // The same shift is applied to OtherLineNo of linked wires' marks
                                // that point at this wire, with a Backup on the linked wire before
                                // each write.
                                if ((lineNo2 >= deleteIndex & lineNo2 > 0))
                                {
                                    linkEntity.Backup();
                                    item.OtherLineNo = (item.OtherLineNo - 1);
                                }
                            }
                        }
                    }
                }
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 隠れ線を削除します。
        /// </summary>
        /// <param name='id'>隠れ線ID</param>
        public void RemoveHiddenLineMark(short id)
        {
            // The public entry point always backs up before removing.
            this.RemoveHiddenLineMark(id, true);
        }

        /// <summary>
        /// 隠れ線を削除します。
        /// </summary>
        /// <param name='id'>隠れ線ID</param>
        /// <param name='backup'>バックアップ作成フラグ</param>
        protected void RemoveHiddenLineMark(short id, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool backup)
        {
            ElWire.HiddenLineMarkItem item = this.GetHiddenLineMarkItem(id);
            if ((item == null)
                        == false)
            {
                // Callers that have already called Backup, such as UpdateHiddenLineMarks and
                // NotifyLinkage, pass false here so the removal does not record a second backup.
                if (backup)
                {
                    // バックアップ保存
                    this.Backup();
                }

                this.hiddenLineMarkItems.Remove(item);

                // 関連リストを更新する
                string suffix;
                suffix = ")";
                // The linkage name is built as "HiddenLineMark(" + id + ")", for example
                // "HiddenLineMark(7)". It must match the name AddHiddenLineMark registers and the
                // form that GetParameterParenthesisToInt parses in NotifyLinkage,
                // NotifyDeletedLinkage and ClearHiddenLineMark.
                base.DeleteLinkageItem(((("HiddenLineMark(" + id) + suffix)));
                System.GC.KeepAlive(this);
            }
        }
        #endregion

        #region "記号関連メソッド"

        /// <summary>
        /// 記号項目を取得します
        /// </summary>
        /// <param name='id'>記号項目ID</param>
        internal ElWire.ArticleMarkItem GetArticleMarkItem(short id)
        {
            // Linear scan that returns the first mark with the ID, or null when none matches.
            foreach (ElWire.ArticleMarkItem foundItem in this.articleMarkItems)
            {
                if ((foundItem.ID == id))
                {
                    System.GC.KeepAlive(this);
                    return foundItem;
                }
            }

            return null;
        }
        #endregion

        #region "隠れ線関連メソッド"

        /// <summary>
        /// 隠れ線項目を取得します
        /// </summary>
        /// <param name='id'>隠れ線項目ID</param>
        internal ElWire.HiddenLineMarkItem GetHiddenLineMarkItem(short id)
        {
            // Linear scan over the sorted hidden-line list that returns the first mark with the
            // ID, or null. Many getters and setters call this once per access.
            foreach (ElWire.HiddenLineMarkItem foundItem in this.hiddenLineMarkItems)
            {
                if ((foundItem.ID == id))
                {
                    System.GC.KeepAlive(this);
                    return foundItem;
                }
            }

            return null;
        }
        #endregion

        #region "付加属性"

        /// <summary>
        /// 記号個数を取得する
        /// </summary>
        public int GetArticleMarkCount()
        {
            int rc = this.articleMarkItems.Count;
            System.GC.KeepAlive(this);
            return rc;
        }

        /// <summary>
        /// 記号IDの一覧を取得
        /// </summary>
        public short[] GetArticleMarkIDs()
        {
            int index;
            // Returns IDs in list order as a new array. Callers such as the parameter setters can
            // therefore loop over it while marks change underneath.
            short[] lst = new short[this.articleMarkItems.Count];
            index = 0;
            foreach (ElWire.ArticleMarkItem item in this.articleMarkItems)
            {
                lst[index] = item.ID;
                index = (index + 1);
            }

            System.GC.KeepAlive(this);
            return lst;
        }

        /// <summary>
        /// 記号位置の座標と接線ベクトル、法線ベクトルを取得する。
        /// </summary>
        /// <param name='drawingSurface'>表示図面</param>
        /// <param name='id'>記号ID</param>
        /// <param name='vector'>接線ベクトル</param>
        /// <param name='normal'>法線ベクトル</param>
        public Point GetArticleMarkPoint(IDrawingSurface drawingSurface, short id, ref Point vector, ref Point normal)
        {
            int lineNo = 0;
            double angle;
            Viewport viewport;
            Matrix m, m2;
            // Returns the mark's point on the wire and orients the tangent and normal for drawing.
            // A missing mark returns Point.Empty and leaves vector and normal as passed.
            ElWire.ArticleMarkItem item = this.GetArticleMarkItem(id);
            if ((item == null))
            {
                Point rpt1 = Point.Empty;
                System.GC.KeepAlive(this);
                return rpt1;
            }

            // Lerp turns the whole-wire parameter into a point and a tangent. The segment number
            // it reports is not used, and the returned point is not passed through m or m2.
            Point rpt = this.Lerp(drawingSurface, item.Position, ref vector, ref lineNo);

            // ビューポート座標系に変換
            m = Matrix.Identity;
            m2 = Matrix.Identity;
            // For a Viewport, m maps into its base plane and m2 maps back. For another surface,
            // its transform and reverse transform are used. With a null surface both stay
            // identity.
            if (!(drawingSurface == null))
            {
                viewport = (drawingSurface as Viewport);
                if (!(viewport == null)) {
                    m = Matrix.ToPlane(viewport.BasePlaneNormal, viewport.BasePlaneVector);
                    m2 = Matrix.FromPlane(viewport.BasePlaneNormal, viewport.BasePlaneVector);
                }
                else
                {
                    m = drawingSurface.TransformMatrix;
                    m2 = drawingSurface.TransformReverseMatrix;
                }
            }

            // The normal comes from the virtual Normal property. The tangent is moved into plane
            // coordinates and flattened by setting Z to 0, then flipped when Point.Valvavan with
            // the X vector is not positive. The normal is flipped the same way against the Z
            // vector.
            normal = this.Normal;
            vector *= m;
            vector.Z = 0;
            if ((Point.Valvavan(Point.XVector, vector) <= 0))
            {
                vector = -vector;
            }
            if ((Point.Valvavan(Point.ZVector, normal) <= 0))
            {
                normal = -normal;
            }

            // The XY angle against the X axis is folded by Angle.Revise360. Near-vertical tangents
            // are oriented against the Y vector instead of the X vector. The band is 90 to 105
            // degrees when Valvavan(vector, Y) is positive and 75 to 90 otherwise; an angle of 100
            // with a positive Valvavan result takes the Y branch.
            angle = vector.AngleXY(Point.XVector);
            angle = Angle.Revise360(angle);
            if ((Point.Valvavan(vector, Point.YVector) > 0 &&
                 (angle >= 90 && angle <= 105)) ||
                (Point.Valvavan(vector, Point.YVector) <= 0 &&
                 (angle >= 75 && angle <= 90)))
            {
                if ((Point.Valvavan(Point.YVector, vector) <= 0))
                {
                    vector = -vector;
                }
            }
            else if ((Point.Valvavan(Point.XVector, vector) <= 0))
            {
                vector = -vector;
            }

            // The oriented tangent is made unit length before m2 maps it back from plane
            // coordinates.
            vector = (vector.UnitVector() * m2);

            System.GC.KeepAlive(this);
            return rpt;
        }

        /// <summary>
        /// 記号位置の座標を取得する。
        /// </summary>
        /// <param name='drawingSurface'>表示図面</param>
        /// <param name='id'>記号ID</param>
        public Point GetArticleMarkPoint(IDrawingSurface drawingSurface, short id)
        {
            Point normal;
            Point vector;
            vector = default(Point);
            normal = default(Point);
            // Convenience overload for callers that need only the position; the tangent and normal
            // are discarded.
            return this.GetArticleMarkPoint(drawingSurface, id, ref vector, ref normal);
        }

        public void SetArticleMarkPoint(IDrawingSurface drawingSurface, short id, Point point)
        {
            // The point is projected onto the wire to get a whole-wire parameter. When projection
            // fails, which the base GetProjectInterpolater always reports, nothing changes.
            double interpolater = 0; if (this.GetProjectInterpolater(drawingSurface, point, ref interpolater))
            {
                this.set_ArticleMarkPosition(id, interpolater);
            }
        }

        /// <summary>
        /// 記号を追加します
        /// </summary>
        public short AddArticleMark()
        {
            // バックアップ保存
            this.Backup();

            // Takes the smallest unused ID starting at 1. For example, with IDs {1, 2, 4} the loop
            // stops at 3.
            short id = 1;
            if (this.ContainsArticleMarkID(1))
            {
                do
                {
                    id = ((short)((id + 1)));
                } while (this.ContainsArticleMarkID(id));
            }

            ElWire.ArticleMarkItem newItem = new ElWire.ArticleMarkItem();
            newItem.ID = id;
            // A new mark starts at parameter 0.5 with default reverse and alignment. Backup has
            // already been called before the list changes.
            newItem.Position = 0.5;
            this.articleMarkItems.Add(newItem);
            System.GC.KeepAlive(this);
            return id;
        }

        /// <summary>
        /// 記号を削除します
        /// </summary>
        /// <param name='id'>記号ID</param>
        public void RemoveArticleMark(short id)
        {
            // An unknown ID is ignored and no Backup is made. Otherwise Backup runs before the
            // removal.
            ElWire.ArticleMarkItem item = this.GetArticleMarkItem(id);
            if ((item == null) == false)
            {
                // バックアップ保存
                this.Backup();
                this.articleMarkItems.Remove(item);
                System.GC.KeepAlive(this);
            }
        }

        #endregion

        #region "隠れ線関連プロパティ"

        /// <summary>
        /// 隠れ線個数を取得する
        /// </summary>
        public int GetHiddenLineMarkCount(uint viewportID)
        {
            // Counts only the marks recorded in the given viewport, by scanning the whole list.
            int index,
                rc = 0;
            for (index = 0; (index < this.hiddenLineMarkItems.Count); index = (index + 1))
            {
                if ((this.hiddenLineMarkItems[index].ViewportID == viewportID))
                {
                    rc = (rc + 1);
                }
            }

            System.GC.KeepAlive(this);
            return rc;
        }

        /// <summary>
        /// 隠れ線個数を取得する
        /// </summary>
        public int GetHiddenLineMarkCount()
        {
            int rc;
            rc = this.hiddenLineMarkItems.Count;
            System.GC.KeepAlive(this);
            return rc;
        }
        #endregion

        #region "その他プロパティ"

        public short[] GetHiddenLineMarkIDs(uint viewportID)
        {
            int index;
            // Collects IDs of marks in one viewport, in sorted list order.
            List<short> lst = new List<short>();
            for (index = 0; (index < this.hiddenLineMarkItems.Count); index = (index + 1))
            {
                if ((this.hiddenLineMarkItems[index].ViewportID == viewportID))
                {
                    lst.Add(this.hiddenLineMarkItems[index].ID);
                }
            }

            short[] rv = lst.ToArray();
            System.GC.KeepAlive(this);
            return rv;
        }

        public short[] GetHiddenLineMarkIDs()
        {
            int index;
            // Copies every mark ID in sorted list order into a fixed array.
            short[] rv = new short[this.hiddenLineMarkItems.Count];
            for (index = 0; (index < this.hiddenLineMarkItems.Count); index = (index + 1))
            {
                short id = this.hiddenLineMarkItems[index].ID;
                rv[index] = id;
            }

            System.GC.KeepAlive(this);
            return rv;
        }

        public Point GetHiddenLineMarkPoint(IDrawingSurface drawingSurface, short id)
        {
            // Returns Point.Empty for an unknown ID.
            ElWire.HiddenLineMarkItem item = this.GetHiddenLineMarkItem(id);
            if ((item == null))
            {
                Point rpt1 = Point.Empty;
                System.GC.KeepAlive(this);
                return rpt1;
            }

            // A segment number beyond GetLineCount also yields Point.Empty rather than an
            // exception.
            int lineNo = item.MyLineNo;
            if ((lineNo >= this.GetLineCount()))
            {
                Point rpt = Point.Empty;
                System.GC.KeepAlive(this);
                return rpt;
            }

            // Unlike the setters, which use the mark's own viewport, this resolves the segment in
            // the caller's drawingSurface, so the same mark can give different points on different
            // surfaces.
            Line line = this.GetLine(drawingSurface, lineNo);
            Point rpt2 = line.Lerp(item.PositionOfLine);
            System.GC.KeepAlive(this);
            return rpt2;
        }

        public void SetHiddenLineMarkPoint(IDrawingSurface drawingSurface, short id, Point point)
        {
            double interpolater = 0;
            int lineNo = 0;
            // Nothing changes when projection fails. Otherwise the stored PositionOfLine is the XY
            // projection of the Lerp point onto its segment, so it is relative to that segment,
            // not to the whole wire.
            if (this.GetProjectInterpolater(drawingSurface, point, ref interpolater)) {
                Point normal;
                
                normal = default(Point);
                // Lerp finds which segment the parameter falls on and the point on it. The segment is
                // set before the position so that PrevPoint uses the new segment.
                Point lerpPoint = this.Lerp(drawingSurface, interpolater, ref normal, ref lineNo);
                Line line = this.GetLine(drawingSurface, lineNo);
                this.set_HiddenLineMarkLineNo(id, lineNo);
                this.set_HiddenLineMarkPositionOfLine(id, line.GetProjectInterpolaterXY(lerpPoint));
            }
        }

        #endregion
        #region "隠れ線関連メソッド"

        /// <summary>
        /// 隠れ線を追加します
        /// </summary>
        /// <param name='drawingSurface'>交差対象図面(入力点座標系)</param>
        /// <param name='myLineNo'>自線分の線分番号</param>
        /// <param name='positionOfLine'>自線分上の隠れ線座標(補間記述)</param>
        /// <param name='distance'>隠れ線までの距離</param>
        /// <param name='vector'>隠れ線の向きベクトル</param>
        /// <param name='size'>隠れ線サイズ</param>
        /// <param name='overlapEntityID'>重複相手エンティティID</param>
        /// <param name='overlapLineNo'>重複相手の線分番号</param>
        /// <param name='overlapPositionOfLine'>重複相手線分上の隠れ線位置(補間記述)</param>
        public short AddHiddenLineMark(IDrawingSurface drawingSurface, int myLineNo, double positionOfLine, double distance, Point vector, double size, uint overlapEntityID, int overlapLineNo, double overlapPositionOfLine)
        {
            // バックアップ保存
            this.Backup();

            ElWire.HiddenLineMarkItem newItem;
            // Takes the smallest unused hidden-line ID starting at 1, the same way AddArticleMark
            // does.
            short id = 1;
            if (this.ContainsHiddenLineMarkID(1))
            {
                do
                {
                    id = ((short)((id + 1)));
                } while (this.ContainsHiddenLineMarkID(id));
            }

            // 隠れ線追加
            newItem = new ElWire.HiddenLineMarkItem();
            newItem.ID = id;
            // The mark belongs to the drawingSurface's viewport. That ViewportID is the one later
            // used by setters, GetHiddenLineMarkCount and UpdateHiddenLineMark.
            newItem.ViewportID = drawingSurface.ViewportID;
            newItem.EntityID = overlapEntityID;
            newItem.MyLineNo = myLineNo;
            newItem.OtherLineNo = overlapLineNo;
            newItem.PositionOfLine = positionOfLine;
            newItem.PositionOfOtherLine = overlapPositionOfLine;
            newItem.Vector = vector;
            newItem.Distance = distance;
            newItem.Size = size;

            // 座標を設定する
            int lineNo = newItem.MyLineNo;
            // PrevPoint is set only when myLineNo is a valid segment; otherwise it keeps its
            // default value.
            if ((lineNo < this.GetLineCount()))
            {
                Line line = this.GetLine(drawingSurface, lineNo);
                Point rpt = line.Lerp(newItem.PositionOfLine);
                newItem.PrevPoint = rpt;
            }
            // The item is appended first and then sorted into place by segment and position.
            this.hiddenLineMarkItems.Add(newItem);

            // ソート
            this.hiddenLineMarkItems.Sort(new ElWire.Comparer());

            // 相手エンティティに隠れ線IDを入れた関連リストを追加　
            DbEntity otherEntity = this.FindEntity(overlapEntityID);
            // A linkage item is registered only when the overlapped entity exists. Without it, the
            // next UpdateHiddenLineMark finds no entity and removes the mark.
            if ((otherEntity == null) == false)
            {
                string suffix;
                suffix = ")";
                this.AddLinkageItem(("HiddenLineMark(" + id) + suffix, otherEntity, null, null);
            }

            System.GC.KeepAlive(this);
            return id;
        }

        /// <summary>
        /// 隠れ線を削除します。
        /// </summary>
        /// <param name='overlapEntityID'>重複相手エンティティID</param>
        public void RemoveHiddenLineMarks(uint overlapEntityID)
        {
            // バックアップ保存
            this.Backup();

            int index;
            // Backup is called once up front, and each public RemoveHiddenLineMark call below
            // makes its own Backup as well.
            short[] ids = this.GetHiddenLineMarkIDs();
            for (index = 0; (index < ids.Length); index = (index + 1))
            {
                short id = ids[index];
                ElWire.HiddenLineMarkItem item = this.GetHiddenLineMarkItem(id);
                if ((item == null))
                {
                    // The loop stops at the first snapshot ID that no longer resolves to a mark.
                    break;
                }

                // Only marks crossing the given entity are removed. Each removal also deletes the
                // matching "HiddenLineMark(id)" linkage item.
                if ((item.EntityID == overlapEntityID))
                {
                    this.RemoveHiddenLineMark(id);
                }
            }
        }

        /// <summary>
        /// 隠れ線を全て削除します。
        /// </summary>
        public void ClearHiddenLineMark()
        {
            int index;
            ValleLia.Databases.LinkageItem item;
            bool found;
            ElWire otherEntity;
            // First removes every mark this wire holds, each through the public overload, which
            // backs up.
            short[] ids = this.GetHiddenLineMarkIDs();
            for (index = 0; (index < ids.Length); index = (index + 1))
            {
                short id = ids[index];
                if ((this.GetHiddenLineMarkItem(id) == null))
                {
                    return;
                }

                this.RemoveHiddenLineMark(id);
            }

            // リンクリストを検索する
            List<uint> linkedIDs = base.GetLinkedList();
            if ((linkedIDs == null) == false)
            {
                foreach (uint linkedID in linkedIDs)
                {
                    // Then, for each linked wire, removes the marks that wire holds against this
                    // one, found through linkage items that carry this wire's ID.
                    otherEntity = (this.FindEntity(linkedID) as ElWire);
                    if ((otherEntity == null) == false)
                    {
                        // 削除すると関連リストが変わるため、見つかる度に先頭から検索し直す
                        while (true)
                        {
                            found = false;
                            item = default(ValleLia.Databases.LinkageItem);
                            foreach (ValleLia.Databases.LinkageItem item2 in otherEntity.GetLinkageItems())
                            {
                                // A linkage item matches when its ID equals this wire's ID and its
                                // name starts with "HiddenLineMark".
                                if ((item2.ID == this.ID) && item2.Name.StartsWith("HiddenLineMark"))
                                {
                                    item = item2;
                                    found = true;
                                    break;
                                }
                            }

                            if ((found == false))
                            {
                                break;
                            }

                            // Parses the ID from a name such as "HiddenLineMark(4)". The loop ends
                            // only because the removal deletes the linkage item of the same name,
                            // so the next scan finds a different item or none.
                            short id2 = ((short)(StringConvert.GetParameterParenthesisToInt(item.Name, 0)));
                            otherEntity.RemoveHiddenLineMark(id2);
                        }
                    }
                }
                System.GC.KeepAlive(this);
            }
        }
        #endregion

        /// <summary>
        /// 指定した位置に対応する座標を取得する。
        /// </summary>
        /// <param name='drawingSurface'>図面(入力点座標系)</param>
        /// <param name='interpolater'>補間記述</param>
        /// <param name='vector'>接線ベクトル</param>
        /// <param name='lineNo'>線分番号</param>
        public virtual Point Lerp(IDrawingSurface drawingSurface, double interpolater, ref Point vector, ref int lineNo)
        {
            // Base version: returns Point.Empty and leaves vector and lineNo as passed.
            Point rpt = Point.Empty;
            System.GC.KeepAlive(this);
            return rpt;
        }

        /// <summary>
        /// 指定した位置に対応する座標を取得する。
        /// </summary>
        /// <param name="drawingSurface">ビューポート</param>
        /// <param name="interpolater">補間記述</param>
        public virtual Point Lerp(IDrawingSurface drawingSurface, double interpolater)
        {
            int lineNo = 0;
            Point vector;
            vector = default(Point);
            // Convenience overload that drops the tangent and segment number.
            return this.Lerp(drawingSurface, interpolater, ref vector, ref lineNo);
        }

        /// <summary>
        /// 実体からの距離に最も近い位置パラメータを取得する
        /// </summary>
        /// <param name='drawingSurface'>図面(入力点座標系)</param>
        /// <param name='point'>座標</param>
        /// <param name='interpolater'>補間記述</param>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool GetProjectInterpolater(IDrawingSurface drawingSurface, Point point, ref double interpolater)
        {
            // Base version reports that no projection was possible, so SetArticleMarkPoint and
            // SetHiddenLineMarkPoint do nothing unless this is overridden.
            return false;
        }

        /// <summary>
        /// 指定した線分を取得する。
        /// </summary>
        /// <param name='drawingSurface'>入力点座標系</param>
        /// <param name='lineNo'>線分番号</param>
        public virtual Line GetLine(IDrawingSurface drawingSurface, int lineNo)
        {
            // Base version returns a zero-length line at Point.Empty for any segment number.
            Line rpt1;
            rpt1 = new Line(Point.Empty, Point.Empty);
            Line rpt = rpt1;
            System.GC.KeepAlive(this);
            return rpt;
        }

        public virtual int GetLineCount()
        {
            // With 0 segments, every "lineNo < GetLineCount()" check in this class is false for
            // non-negative numbers, so no segment geometry is used unless this is overridden.
            return 0;
        }

        /// <summary>
        /// 図形プリミティブリストを取得します。
        /// </summary>
        /// <param name='drawingSurface'>図面(入力点座標系)</param>
        /// <param name='scale'>スケール（縮小率）</param>
        public virtual PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, double scale)
        {
            double t;
            int index;
            Point normal;
            short id;
            short[] ids;
            PrimitiveList lst = new PrimitiveList();

            // 表示スケールを計算
            if ((drawingSurface == null) == false)
            {
                // t is the reciprocal of the display scale, for example a TransformScale of 2
                // gives t = 0.5. Preview surfaces take the scale of their base viewport, and a
                // null surface uses the scale argument.
                if (drawingSurface.Type == DrawingSurfaceType.Preview)
                {
                    t = (1 / drawingSurface.BaseViewport.TransformScale);
                }
                else
                {
                    t = (1 / drawingSurface.TransformScale);
                }
            }
            else
            {	// 定寸
                t = (1 / scale);
            }

            // 記号プリミティブ
            if ((this.ArticleMarkSetting.Infos[this.ArticleMarkInfoID] == null) == false)
            {
                ids = this.GetArticleMarkIDs();
                for (index = 0; (index < ids.Length); index = (index + 1))
                {
                    id = ids[index];

                    // Mark settings are read again for every mark, scaled by t where the getter
                    // takes it.
                    string subscriptFontName = this.WiringMarkSetting.GetArticleMarkSubscriptFontName();
                    double subscriptFontSize = this.WiringMarkSetting.GetArticleMarkSubscriptFontSize(t);
                    // The magnification is multiplied by 100, so a setting of 1.2 is passed on as
                    // 120.
                    double subscriptFontMagnification = (this.WiringMarkSetting.GetArticleMarkSubscriptFontMagnification() * 100);
                    double angle = this.WiringMarkSetting.GetArticleMarkAngle();
                    float length = this.WiringMarkSetting.GetArticleMarkLength(t);
                    float pitch1 = this.WiringMarkSetting.GetArticleMarkPitch1(t);
                    float pitch2 = this.WiringMarkSetting.GetArticleMarkPitch2(t);
                    float pitch3 = this.WiringMarkSetting.GetArticleMarkPitch3(t);

                    normal = new Point();
                    Point vector = new Point();
                    Point point = this.GetArticleMarkPoint(drawingSurface, id, ref vector, ref normal);
                    // Reverse is applied after GetArticleMarkPoint has oriented the tangent, so it
                    // flips the already normalised direction.
                    if (this.get_ArticleMarkReverse(id))
                    {
                        vector = -vector;
                    }
                    Point2D subscriptMargin = new Point2D();
                    subscriptMargin.X = this.WiringMarkSetting.GetArticleMarkSubscriptMarginX(t);
                    subscriptMargin.Y = this.WiringMarkSetting.GetArticleMarkSubscriptMarginY(t);
                    double subscriptSpace = this.WiringMarkSetting.GetArticleMarkSubscriptSpace(t);
                    double subscriptLineSpace = this.WiringMarkSetting.GetArticleMarkSubscriptLineSpace(t);
                    bool subscriptBold = this.WiringMarkSetting.IsArticleMarkSubscriptBold();
                    bool subscriptItalic = this.WiringMarkSetting.IsArticleMarkSubscriptItalic();

                    // All per-mark values, plus the entity's pen colour, pen width and CGColor,
                    // are handed to Connector.GetArticleMarkPrimitives, and its primitives are
                    // appended to the list.
                    lst.AddRange(Connector.GetArticleMarkPrimitives(true, t, this.ArticleMarkSetting.Infos[this.ArticleMarkInfoID], point, vector, normal, length, angle, pitch1, pitch2, pitch3, subscriptFontName, subscriptFontSize, subscriptFontMagnification, this.get_ArticleMarkSubscriptAlignment(id), subscriptMargin, subscriptSpace, subscriptLineSpace, subscriptBold, subscriptItalic, this.PenColor, this.PenWidth, 1, this.CGColor));
                }
            }

            System.GC.KeepAlive(this);
            return lst;
        }

        #region "保存メソッド"

        /// <summary>
        /// 隠れ線の位置とベクトルを更新する
        /// </summary>
        public virtual void UpdateHiddenLineMarks()
        {
            short id;
            int num;
            // Takes a snapshot of IDs so marks can be removed during the loop, and calls Backup
            // once before any of them change.
            short[] ids = this.GetHiddenLineMarkIDs();
            this.Backup();
            for (num = 0; (num < ids.Length); num = (num + 1))
            {
                id = ids[num];
                Point vector;
                double newPosition, newOtherPosition;
                bool remove;
                vector = default(Point);
                newPosition = 0;
                newOtherPosition = 0;
                remove = false;
                if (this.UpdateHiddenLineMark(id, ref newPosition, ref vector, ref newOtherPosition, ref remove))
                {
                    if (remove)
                    {
                        // Removal skips a second Backup, because one was made above.
                        this.RemoveHiddenLineMark(id, false);
                    }
                    else
                    {
                        // The new values go through the setters. The position setter refreshes
                        // PrevPoint and re-sorts, and near-equal values are skipped.
                        this.set_HiddenLineMarkPositionOfLine(id, newPosition);
                        this.set_HiddenLineMarkVector(id, vector);
                        this[id] = newOtherPosition;
                    }
                }
            }
        }

        public virtual ElWire Divide(double interpolater)
        {
            // Base version does not split the wire and returns null.
            return null;
        }

        public override bool EnableGUID {
            // This entity type always reports that GUIDs are enabled.
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { return true; }
        }

        public override void Copy(DbEntity sourceEntity)
        {
            // The base fields are copied first. The wire-specific state is copied only when the
            // source is also an ElWire.
            base.Copy(sourceEntity);
            ElWire wire = (sourceEntity as ElWire);
            if ((wire == null) == false)
            {
                this.constructDivisionID = wire.constructDivisionID;

                this.articleMarkInfoID = wire.articleMarkInfoID;
                // Existing items are cleared and replaced by clones, so the two wires never share
                // mark objects. Clone also copies PrevPoint.
                this.articleMarkItems.Clear();
                foreach (ElWire.ArticleMarkItem item in wire.articleMarkItems)
                {
                    articleMarkItems.Add(item.Clone());
                }

                this.hiddenLineMarkItems.Clear();
                foreach (ElWire.HiddenLineMarkItem item in wire.hiddenLineMarkItems)
                {
                    hiddenLineMarkItems.Add(item.Clone());
                }

            }
            GC.KeepAlive(this);
        }

        public override void Read(DictionaryReader reader)
        {
            // Fields are read in the same key order Write uses: division ID, mark info ID, article
            // marks, then hidden-line marks.
            base.Read(reader);

            reader.ReadUInt32("ConstructDivisionID", ref this.constructDivisionID);

            reader.ReadUInt32("ArticleMarkInfoID", ref this.articleMarkInfoID);

            int hiddenIndex;
            ElWire.HiddenLineMarkItem item;
            int count = 0;
            ElWire.ArticleMarkItem item2;
            int articleIndex,
                count2 = 0;
            // Article mark keys are indexed by list position, for example "ArticleMark0.Position",
            // with 0 to count2-1 as indexes.
            reader.ReadInt32("ArticleMarkCount", ref count2);
            for (articleIndex = 0; (articleIndex < count2); articleIndex = (articleIndex + 1))
            {
                item2 = new ElWire.ArticleMarkItem();
                reader.ReadInt16(("ArticleMark" + articleIndex) + ".ID", ref item2.ID);
                reader.ReadDouble(("ArticleMark" + articleIndex) + ".Position", ref item2.Position);
                reader.ReadBoolean(("ArticleMark" + articleIndex) + ".Reverse", ref item2.Reverse);
                reader.ReadEnum<ValleLia.Drawing.Text.Alignment>(("ArticleMark" + articleIndex) + ".SubscriptAlignment", ref item2.SubscriptAlignment);

                articleMarkItems.Add(item2);
            }

            // Hidden-line marks are read with keys such as "HiddenLineMark1.Size". PrevPoint has
            // no key and stays at its default after loading.
            reader.ReadInt32("HiddenLineMarkCount", ref count);
            for (hiddenIndex = 0; (hiddenIndex < count); hiddenIndex = (hiddenIndex + 1))
            {
                item = new ElWire.HiddenLineMarkItem();
                reader.ReadInt16(("HiddenLineMark" + hiddenIndex) + ".ID", ref item.ID);
                reader.ReadUInt32(("HiddenLineMark" + hiddenIndex) + ".ViewportID", ref item.ViewportID);
                reader.ReadUInt32(("HiddenLineMark" + hiddenIndex) + ".EntityID", ref item.EntityID);
                reader.ReadInt32(("HiddenLineMark" + hiddenIndex) + ".MyLineNo", ref item.MyLineNo);
                reader.ReadInt32(("HiddenLineMark" + hiddenIndex) + ".OtherLineNo", ref item.OtherLineNo);
                reader.ReadDouble(("HiddenLineMark" + hiddenIndex) + ".PositionOfLine", ref item.PositionOfLine);
                reader.ReadVector(("HiddenLineMark" + hiddenIndex) + ".Vector", ref item.Vector);
                reader.ReadDouble(("HiddenLineMark" + hiddenIndex) + ".Distance", ref item.Distance);
                reader.ReadDouble(("HiddenLineMark" + hiddenIndex) + ".Size", ref item.Size);
                reader.ReadDouble(("HiddenLineMark" + hiddenIndex) + ".PositionOfOtherLine", ref item.PositionOfOtherLine);
                // Items are appended to the lists as read; neither list is cleared or sorted here.
                this.hiddenLineMarkItems.Add(item);
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 辞書情報を書込みます
        /// </summary>
        /// <param name='writer'>DictionaryWriter</param>
        public override void Write(DictionaryWriter writer)
        {
            // Writes base data first, then the keys that Read expects, in matching order.
            base.Write(writer);

            writer.WriteUInt32("ConstructDivisionID", this.constructDivisionID);

            writer.WriteUInt32("ArticleMarkInfoID", this.articleMarkInfoID);

            int hiddenIndex;
            ElWire.HiddenLineMarkItem item;
            int articleIndex;
            ElWire.ArticleMarkItem item2;
            // The count key is written before the items so Read knows how many indexed keys to
            // expect.
            int articleCount = this.articleMarkItems.Count;
            writer.WriteInt32("ArticleMarkCount", articleCount);
            for (articleIndex = 0; (articleIndex < articleCount); articleIndex = (articleIndex + 1))
            {
                item2 = this.articleMarkItems[articleIndex];
                writer.WriteInt16(("ArticleMark" + articleIndex) + ".ID", item2.ID);
                writer.WriteDouble(("ArticleMark" + articleIndex) + ".Position", item2.Position);
                writer.WriteBoolean(("ArticleMark" + articleIndex) + ".Reverse", item2.Reverse);
                writer.WriteEnum<ValleLia.Drawing.Text.Alignment>(("ArticleMark" + articleIndex) + ".SubscriptAlignment", item2.SubscriptAlignment);
            }

            // Hidden-line marks are written in their current list order, and the write index
            // becomes part of each key name.
            int hiddenCount = this.hiddenLineMarkItems.Count;
            writer.WriteInt32("HiddenLineMarkCount", hiddenCount);
            for (hiddenIndex = 0; (hiddenIndex < hiddenCount); hiddenIndex = (hiddenIndex + 1))
            {
                item = this.hiddenLineMarkItems[hiddenIndex];
                writer.WriteInt16(("HiddenLineMark" + hiddenIndex) + ".ID", item.ID);
                writer.WriteUInt32(("HiddenLineMark" + hiddenIndex) + ".ViewportID", item.ViewportID);
                writer.WriteUInt32(("HiddenLineMark" + hiddenIndex) + ".EntityID", item.EntityID);
                writer.WriteInt32(("HiddenLineMark" + hiddenIndex) + ".MyLineNo", item.MyLineNo);
                writer.WriteInt32(("HiddenLineMark" + hiddenIndex) + ".OtherLineNo", item.OtherLineNo);
                writer.WriteDouble(("HiddenLineMark" + hiddenIndex) + ".PositionOfLine", item.PositionOfLine);
                writer.WriteVector(("HiddenLineMark" + hiddenIndex) + ".Vector", item.Vector);
                writer.WriteDouble(("HiddenLineMark" + hiddenIndex) + ".Distance", item.Distance);
                writer.WriteDouble(("HiddenLineMark" + hiddenIndex) + ".Size", item.Size);
                writer.WriteDouble(("HiddenLineMark" + hiddenIndex) + ".PositionOfOtherLine", item.PositionOfOtherLine);
            }
            System.GC.KeepAlive(this);
        }
        #endregion
        #region "共通プロパティのパラメータ化メソッド"

        /// <summary>
        /// パラメータ項目値を取得する
        /// </summary>
        /// <param name='name'>パラメータ項目名</param>
        /// <param name='value'>パラメータ項目値</param>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            bool v = false;
            double dx = 0,
                ax = 0;
            // The base class handles its own names first; only names it rejects fall through to
            // the wire parameters.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }

            // The name is reduced by StringConvert.GetParameterName before being compared with the
            // wire parameter names.
            string parameterName = StringConvert.GetParameterName(name);
            if ((parameterName == "ConstructDivisionID"))
            {
                value = (((uint)(this.ConstructDivisionID)))
                            .ToString();
            }
            else
            {
                int alignmentIndex;
                short[] ids;
                Alignment alignment;
                short[] ids2,
                    ids4;
                short id;
                int distanceIndex;
                short[] ids3;
                int sizeIndex;
                short id2;
                int reverseIndex;
                bool distanceSet,
                    sizeSet,
                    alignmentSet,
                    reverseSet;
                short id3;
                if ((parameterName == "HiddenLineMarkDistance"))
                {
                    // With no marks, the distance reads as an empty string.
                    if ((this.GetHiddenLineMarkCount() == 0))
                    {
                        value = "";
                        return true;
                    }

                    // A value is reported only when every mark has the same distance. For example,
                    // distances 2, 2, 3 give "", while 2, 2, 2 give "2".
                    distanceSet = false;
                    ids2 = this.GetHiddenLineMarkIDs();
                    for (distanceIndex = 0; (distanceIndex < ids2.Length); distanceIndex = (distanceIndex + 1))
                    {
                        id = ids2[distanceIndex];
                        if ((distanceSet == false))
                        {
                            dx = this.get_HiddenLineMarkDistance(id);
                            distanceSet = true;
                        }
                        else if ((this.get_HiddenLineMarkDistance(id) != dx))
                        {
                            value = "";
                            return true;
                        }
                    }

                    value = dx.ToString();
                }
                else if ((parameterName == "HiddenLineMarkSize"))
                {
                    if ((this.GetHiddenLineMarkCount() == 0))
                    {
                        value = "";
                        return true;
                    }

                    // Size follows the same rule: one shared value is reported as text, and any
                    // mismatch gives "".
                    sizeSet = false;
                    ids4 = this.GetHiddenLineMarkIDs();
                    for (sizeIndex = 0; (sizeIndex < ids4.Length); sizeIndex = (sizeIndex + 1))
                    {
                        id2 = ids4[sizeIndex];
                        if ((sizeSet == false))
                        {
                            ax = this.get_HiddenLineMarkSize(id2);
                            sizeSet = true;
                        }
                        else if ((this.get_HiddenLineMarkSize(id2) != ax))
                        {
                            value = "";
                            return true;
                        }
                    }

                    value = ax.ToString();
                }
                else if ((parameterName == "ArticleMarkInfoID"))
                {
                    value = this.ArticleMarkInfoID.ToString();
                }
                else if ((parameterName == "ArticleMarkSubscriptAlignment"))
                {
                    if ((this.GetArticleMarkCount() == 0))
                    {
                        value = false
                        .ToString();
                        return true;
                    }

                    // Alignment reports the shared value as its enum name, or "" when marks
                    // differ.
                    alignmentSet = false;
                    alignment = Alignment.LeftTop;
                    ids = this.GetArticleMarkIDs();
                    for (alignmentIndex = 0; (alignmentIndex < ids.Length); alignmentIndex = (alignmentIndex + 1))
                    {
                        id3 = ids[alignmentIndex];
                        if ((alignmentSet == false))
                        {
                            alignment = this.get_ArticleMarkSubscriptAlignment(id3);
                            alignmentSet = true;
                        }
                        else if ((this.get_ArticleMarkSubscriptAlignment(id3) != alignment))
                        {
                            value = "";
                            return true;
                        }
                    }

                    value = alignment
                            .ToString();
                }
                else if ((parameterName == "ArticleMarkReverse"))
                {
                    if ((this.GetArticleMarkCount() == 0))
                    {
                        value = false
                        .ToString();
                        return true;
                    }

                    // Reverse reports "True" or "False" when all marks agree, and "" when they
                    // differ.
                    reverseSet = false;
                    ids3 = this.GetArticleMarkIDs();
                    for (reverseIndex = 0; (reverseIndex < ids3.Length); reverseIndex = (reverseIndex + 1))
                    {
                        id = ids3[reverseIndex];
                        if ((reverseSet == false))
                        {
                            v = this.get_ArticleMarkReverse(id);
                            reverseSet = true;
                        }
                        else if ((this.get_ArticleMarkReverse(id) != v))
                        {
                            value = "";
                            return true;
                        }
                    }

                    value = v
                            .ToString();
                }
                else if ((name == "ArticleMarkTypeName"))
                {
                    value = this.ArticleMarkTypeName;
                }
                else if ((name == "ConstructDivisionTypeName"))
                {
                    value = this.ConstructDivisionTypeName;
                }
                else
                {
                    // Unknown names return false so a caller can try another handler.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// パラメータ項目値を取込む
        /// </summary>
        /// <param name='name'>パラメータ項目名</param>
        /// <param name='value'>パラメータ項目値</param>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            // Base names are handled first; only unrecognised names reach the wire parameters.
            if (base.SetParameter(name, value))
            {
                return true;
            }

            if ((name == "ConstructDivisionID"))
            {
                this.ConstructDivisionID = StringConvert.ToUInt32(value);
            }
            else
            {
                int distanceIndex;
                int reverseIndex,
                    sizeIndex,
                    alignmentIndex;
                short[] ids;
                short[] ids2;
                short[] ids3;
                short[] ids4;
                double size,
                    distance;
                if ((name == "HiddenLineMarkDistance"))
                {
                    // The parsed distance is applied to every hidden-line mark. Each setter calls
                    // Backup only for marks whose value changes.
                    ids3 = this.GetHiddenLineMarkIDs();
                    distance = StringConvert.ToDouble(value);
                    for (distanceIndex = 0; (distanceIndex < ids3.Length); distanceIndex = (distanceIndex + 1))
                    {
                        this.set_HiddenLineMarkDistance(ids3[distanceIndex], distance);
                    }
                }
                else if ((name == "HiddenLineMarkSize"))
                {
                    ids2 = this.GetHiddenLineMarkIDs();
                    size = StringConvert.ToDouble(value);
                    for (sizeIndex = 0; (sizeIndex < ids2.Length); sizeIndex = (sizeIndex + 1))
                    {
                        this.set_HiddenLineMarkSize(ids2[sizeIndex], size);
                    }
                }
                else if ((name == "ArticleMarkInfoID"))
                {
                    this.ArticleMarkInfoID = StringConvert.ToUInt32(value);
                }
                else if ((name == "ArticleMarkReverse"))
                {
                    // The text is converted once per mark inside the loop, and the same flag is
                    // applied to every article mark.
                    ids = this.GetArticleMarkIDs();
                    for (reverseIndex = 0; (reverseIndex < ids.Length); reverseIndex = (reverseIndex + 1))
                    {
                        this.set_ArticleMarkReverse(ids[reverseIndex], StringConvert.ToBoolean(value));
                    }
                }
                else if ((name == "ArticleMarkSubscriptAlignment"))
                {
                    ids4 = this.GetArticleMarkIDs();
                    for (alignmentIndex = 0; (alignmentIndex < ids4.Length); alignmentIndex = (alignmentIndex + 1))
                    {
                        // Each mark gets the alignment parsed from the text by
                        // StringConvert.ToEnum.
                        this.set_ArticleMarkSubscriptAlignment(ids4[alignmentIndex], StringConvert.ToEnum<ValleLia.Drawing.Text.Alignment>(value));
                    }
                }
                else
                {
                    System.GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // Lists the linkable parameters. Division ID and mark info ID are always included;
            // distance and size only when hidden-line marks exist; reverse and alignment only when
            // article marks exist.
            StringCollection rcc = base.GetParameterNamesOfParameterLink();
            rcc.Add("ElWire.ConstructDivisionID");
            if (this.GetHiddenLineMarkCount() > 0)
            {
                rcc.Add("ElWire.HiddenLineMarkDistance");
                rcc.Add("ElWire.HiddenLineMarkSize");
            }
            rcc.Add("ElArticle.ArticleMarkInfoID");
            if (this.GetArticleMarkCount() > 0)
            {
                rcc.Add("ElArticle.ArticleMarkReverse");
                rcc.Add("ElArticle.ArticleMarkSubscriptAlignment");
            }
            System.GC.KeepAlive(this);
            return rcc;
        }

        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Produces the same property IDs, under the same conditions, as
            // GetParameterNamesOfParameterLink.
            StringCollection rcc = base.GetPropertyIDs(arg);
            rcc.Add("ElWire.ConstructDivisionID");
            if (this.GetHiddenLineMarkCount() > 0)
            {
                rcc.Add("ElWire.HiddenLineMarkDistance");
                rcc.Add("ElWire.HiddenLineMarkSize");
            }
            rcc.Add("ElArticle.ArticleMarkInfoID");
            if (this.GetArticleMarkCount() > 0)
            {
                rcc.Add("ElArticle.ArticleMarkReverse");
                rcc.Add("ElArticle.ArticleMarkSubscriptAlignment");
            }
            System.GC.KeepAlive(this);
            return rcc;
        }

        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            // Only when the base reports None are the six wire property IDs marked Normal. Any
            // other ID keeps the base state.
            DbEntity.PropertyState rce = base.GetPropertyState(propertyID);
            if ((rce == DbEntity.PropertyState.None))
            {
                if ((propertyID == "ElWire.ConstructDivisionID"))
                {
                    rce = DbEntity.PropertyState.Normal;
                }
                else if ((propertyID == "ElWire.HiddenLineMarkDistance"))
                {
                    rce = DbEntity.PropertyState.Normal;
                }
                else if ((propertyID == "ElWire.HiddenLineMarkSize"))
                {
                    rce = DbEntity.PropertyState.Normal;
                }
                else if ((propertyID == "ElArticle.ArticleMarkInfoID"))
                {
                    rce = DbEntity.PropertyState.Normal;
                }
                else if ((propertyID == "ElArticle.ArticleMarkReverse"))
                {
                    rce = DbEntity.PropertyState.Normal;
                }
                else if ((propertyID == "ElArticle.ArticleMarkSubscriptAlignment"))
                {
                    rce = DbEntity.PropertyState.Normal;
                }
            }
            System.GC.KeepAlive(this);
            return rce;
        }
        #endregion

        #region "エンティティコトメソッド"

        /// <summary>
        /// 格納しているエンティティのID置換を行う
        /// </summary>
        /// <param name='info'>置換情報</param>
        public override void ReplacedEntityID(ReplacedInformation info)
        {
            // Rewrites hidden-line marks after an entity-ID replacement. A mark survives only when
            // both its EntityID and its ViewportID appear in info.Dictionary; all others go to
            // removeList.
            base.ReplacedEntityID(info);

            // 隠れ線項目のコピーを作成する

            // 古い隠れ線を削除リストへ入れる
            Tools.Int16Collection removeList = new Tools.Int16Collection();
            List<ElWire.HiddenLineMarkItem> viewportItems = new List<ElWire.HiddenLineMarkItem>();
            {
                var _list = this.hiddenLineMarkItems;
                int _length = _list.Count;
                for (int _index = 0; _index < _length; _index++)
                {
                    ElWire.HiddenLineMarkItem item = this.hiddenLineMarkItems[_index];

                    // Marks on the copied viewport are cloned before any remapping, so the clones
                    // still hold the old EntityID, which is mapped later through GetNewID.
                    if (item.ViewportID == info.CopyViewportID)
                    {
                        // コピー配列へ格納
                        viewportItems.Add(item.Clone());
                    }

                    uint newID = 0;
                    if ((info.Dictionary.TryGetValue(item.EntityID, out newID)))
                    {
                        // エンティティIDを置き換える
                        item.EntityID = newID;

                        uint newVieportID = 0;
                        if (info.Dictionary.TryGetValue(item.ViewportID, out newVieportID))
                        {
                            // マージ許可の為処理しない。
                            item.ViewportID = newVieportID;
                            // Both IDs are remapped, so the mark is kept and the removal check is
                            // skipped.
                            continue;
                        }
                    }

                    // The Contains check keeps an ID from being added to removeList twice.
                    if ((removeList.Contains(item.ID) == false))
                    {
                        // 削除エンティティに含まれていない図形は削除リストへ入れる
                        removeList.Add(item.ID);
                    }
                }
            }

            // When a copy viewport is given, marks already on the same-name viewports are also
            // scheduled for removal, to be replaced by the copies below. This is checked against
            // the already remapped ViewportIDs.
            if ((info.CopyViewportID != 0))
            {
                // 複製ビューポートの同名リンクリストに格納されている図面のIDを検索する
                foreach (uint id in info.ViewportSameNameIDs)
                {
                    foreach (ElWire.HiddenLineMarkItem item in this.hiddenLineMarkItems)
                    {
                        if ((item.ViewportID == id)
                                    && removeList.Contains(item.ID) == false)
                        {
                            // 削除配列へ格納
                            removeList.Add(item.ID);
                        }
                    }
                }
            }

            // 削除配列の隠れ線を削除
            foreach (short id in removeList)
            {
                // Removal goes through the public overload, so each mark is backed up and its
                // linkage item deleted.
                this.RemoveHiddenLineMark(id);
            }
            // クリア
            removeList.Clear();




            // ID割当
            short maxID = 0;
            {
                // Finds the highest ID still in use so that the copies get IDs above it.
                int _length = this.hiddenLineMarkItems.Count;
                for (int _index = 0; _index < _length; _index++)
                {
                    if ((maxID < this.hiddenLineMarkItems[_index].ID))
                    {
                        maxID = this.hiddenLineMarkItems[_index].ID;
                    }
                }
            }

            if ((info.CopyViewportID != 0))
            {
                // Every clone is duplicated once per same-name viewport, with consecutive IDs. For
                // example, with remaining IDs {1, 4}, two clones and two viewports, the new IDs
                // are 5, 6, 7 and 8.
                maxID = ((short)((maxID + 1)));
                // 隠れ線作成
                int copyIndex;
                for (copyIndex = 0; (copyIndex < viewportItems.Count); copyIndex = (copyIndex + 1))
                {
                    // 同名ビューポートに対して複製する
                    foreach (uint targetViewportID in info.ViewportSameNameIDs)
                    {
                        ElWire.HiddenLineMarkItem newItem;
                        newItem = viewportItems[copyIndex].Clone();
                        newItem.ID = maxID;
                        newItem.EntityID = info.GetNewID(newItem.EntityID);
                        newItem.ViewportID = targetViewportID;
                        this.hiddenLineMarkItems.Add(newItem);
                        maxID = ((short)((maxID + 1)));
                    }
                }
            }
            System.GC.KeepAlive(this);
        }
        #endregion

        #region "エンティティ関連メソッド"

        /// <summary>
        /// 関連エンティティのそれ自身に対する処理通知をします
        /// </summary>
        /// <param name='linkageName'>リンク名</param>
        /// <param name='senderEntity'>通知した変更元のエンティティ</param>
        /// <param name='parameter1'>パラメータ１</param>
        /// <param name='parameter2'>パラメータ２</param>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            short id;
            bool backup;
            double positionOfLine, positionOfOtherLine;
            Point vector;
            // The base class is notified first, and its result is returned unchanged.
            bool rc = base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2);
            if (linkageName.StartsWith("HiddenLineMark"))
            {
                // The mark ID is parsed from a name such as "HiddenLineMark(3)", and that crossing
                // is recomputed.
                id = ((short)(StringConvert.GetParameterParenthesisToInt(linkageName, 0)));
                vector = default(Point);
                positionOfLine = 0;
                positionOfOtherLine = 0;
                backup = false;
                if (this.UpdateHiddenLineMark(id, ref positionOfLine, ref vector, ref positionOfOtherLine, ref backup))
                {
                    // バックアップ保存
                    this.Backup();
                    // The flag named backup holds UpdateHiddenLineMark's remove result. Backup has
                    // already been called, so the removal passes false.
                    if (backup)
                    {
                        this.RemoveHiddenLineMark(id, false);
                    }
                    else
                    {
                        this.set_HiddenLineMarkPositionOfLine(id, positionOfLine);
                        this.set_HiddenLineMarkVector(id, vector);
                        this[id] = positionOfOtherLine;
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// 削除対象とした関連エンティティに自エンティティへの参照情報がある場合のデリートエンティティ通知時処理を通知します
        /// </summary>
        /// <param name='linkageName'>リンク名</param>
        /// <param name='senderEntity'>通知した変更元のエンティティ</param>
        /// <param name='parameter1'>パラメータ１</param>
        /// <param name='parameter2'>パラメータ２</param>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            short id;
            bool rc = base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2);
            if (linkageName.StartsWith("HiddenLineMark"))
            {
                // When the linked entity is deleted, the mark that referenced it is removed after
                // one Backup.
                id = ((short)(StringConvert.GetParameterParenthesisToInt(linkageName, 0)));
                // バックアップ保存
                this.Backup();
                this.RemoveHiddenLineMark(id, false);
            }
            return rc;
        }
        #endregion

        #region "図面登録概要メソッド"

        public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
        {
            System.Drawing.Color color;
            // Returns null when the basic export container cannot be created.
            ExportPrimitives rce = this.CreateBasicExportPrimitives(drawingSurface);
            if ((rce == null))
            {
                return null;
            }

            // The surface is non-null here, so GetPrimitives derives its scale from the surface
            // and the TransformScale argument has no effect.
            rce.AddRange(this.GetPrimitives(drawingSurface, drawingSurface.TransformScale));
            // In check mode every exported primitive, including those from the base container, is
            // recoloured with the check colour.
            if (this.CheckMode)
            {
                color = this.GetDisplayCheckColor();
                foreach (Primitive prm in rce)
                {
                    prm.SetPenColor(color);
                }
            }
            System.GC.KeepAlive(this);
            return rce;
        }
        #endregion

        #region "複製メソッド"

        public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
        {
            base.CopyViewportInfo(sourceViewportID, copyViewportID);
            // Backup is made in the All hidden-line mode before the list changes.
            this.Backup(ValleLia.Databases.BackupHiddenLinesMode.All);
            List<ElWire.HiddenLineMarkItem> viewportItems = new List<ElWire.HiddenLineMarkItem>();
            int markIndex = (this.hiddenLineMarkItems.Count - 1);
            if ((markIndex >= 0))
            {
                // Walks backwards so removing an item does not shift indexes not yet visited.
                // Marks already on the copy target are dropped, and marks on the source are
                // cloned.
                do
                {
                    // 複製対象は削除
                    if ((this.hiddenLineMarkItems[markIndex].ViewportID == copyViewportID))
                    {
                        this.hiddenLineMarkItems.Remove(this.hiddenLineMarkItems[markIndex]);
                    }
                    else if ((this.hiddenLineMarkItems[markIndex].ViewportID == sourceViewportID))
                    {
                        // コピーし配列へ入れる
                        viewportItems.Add(this.hiddenLineMarkItems[markIndex].Clone());
                    }
                    markIndex = (markIndex + -1);
                } while ((markIndex >= 0));
            }

            // 最大ID値取得
            short id = 1;
            // Finds the first free ID after the old target marks have been removed.
            if (this.ContainsHiddenLineMarkID(1))
            {
                do
                {
                    id = ((short)((id + 1)));
                } while (this.ContainsHiddenLineMarkID(id));
            }

            int copyIndex;
            copyIndex = (viewportItems.Count - 1);
            if ((copyIndex >= 0))
            {
                do
                {
                    // 追加
                    viewportItems[copyIndex].ID = id;
                    // Clones are assigned from the end of viewportItems, which was filled in
                    // reverse, so they get consecutive IDs in their original list order. For
                    // example, source marks A and B with remaining IDs {1, 2} become IDs 3 and 4.
                    viewportItems[copyIndex].ViewportID = copyViewportID;
                    this.hiddenLineMarkItems.Add(viewportItems[copyIndex]);
                    id = ((short)((id + 1)));
                    copyIndex = (copyIndex + -1);
                } while ((copyIndex >= 0));
            }
            System.GC.KeepAlive(this);
        }

        #endregion

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool IsNearShape(Entity entity)
        {

            // Only another ElWire can match.
            ElWire wire = (entity as ElWire);
            if ((wire == null))
            {
                return false;
            }

            Point point;
            // Base points are compared after adding the external base point for any entity marked
            // external.
            Point point2 = this.BasePoint;
            if (this.IsExternal)
            {
                point = this.ExternalBasePoint;
                point2 += point;
            }
            Point point3 = wire.BasePoint;
            if (wire.IsExternal)
            {
                point = wire.ExternalBasePoint;
                point3 += point;
            }
            if ((point2
                        .IsNear(point3) == false))
            {
                System.GC.KeepAlive(this);
                return false;
            }

            // The shapes also need the same mark info ID and the same division ID. Marks, hidden
            // lines and segment geometry are not compared.
            if ((this.ArticleMarkInfoID
                        != wire.ArticleMarkInfoID))
            {
                System.GC.KeepAlive(this);
                return false;
            }

            if ((this.ConstructDivisionID
                        != wire.ConstructDivisionID))
            {
                System.GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        //----------------------------------------------------------------------
        // ユーティリティクラス
        //----------------------------------------------------------------------

        /// <summary>
        /// 記号項目クラス
        /// </summary>
        [Serializable]
        public class ArticleMarkItem
        {
            #region "メンバ"

            /// <summary>
            /// The ID is unique within its wire and is the key used by every get_/set_ accessor.
            /// </summary>
            public short ID = 0;

            /// <summary>
            /// 記号位置
            /// </summary>
            public double Position = 0;

            /// <summary>
            /// 記号反転フラグ
            /// </summary>
            public bool Reverse = false;

            /// <summary>
            /// 記号文字列揃え
            /// </summary>
            public ValleLia.Drawing.Text.Alignment SubscriptAlignment;
            #endregion

            #region "メソッド"

            /// <summary>
            /// コピーします
            /// </summary>
            public void Copy(ElWire.ArticleMarkItem source)
            {
                // Copies all four fields.
                this.ID = source.ID;
                this.Position = source.Position;
                this.Reverse = source.Reverse;
                this.SubscriptAlignment = source.SubscriptAlignment;
            }
            /// <summary>
            /// 自身のクローンを返します
            /// </summary>
            public ElWire.ArticleMarkItem Clone()
            {
                // Clone returns a new item filled by Copy, so changes to the clone do not reach
                // the source.
                ElWire.ArticleMarkItem rc = new ElWire.ArticleMarkItem();
                rc.Copy(this);
                return rc;
            }
            #endregion
        }

        /// <summary>
        /// 隠れ線項目クラス
        /// </summary>
        [Serializable]
        public class HiddenLineMarkItem
        {
            #region "メンバ"

            /// <summary>
            /// The ID is unique within the owning wire and appears in the linkage name
            /// "HiddenLineMark(ID)" that ties the mark to the crossing entity.
            /// </summary>
            public short ID = 0;

            /// <summary>
            /// 重複図面ビューポートID
            /// </summary>
            public uint ViewportID = 0;

            /// <summary>
            /// 重複相手エンティティID
            /// </summary>
            public uint EntityID = 0;

            /// <summary>
            /// 自線分の線分番号
            /// </summary>
            public int MyLineNo = 0;

            /// <summary>
            /// 対象線分の線分番号
            /// </summary>
            public int OtherLineNo = 0;

            /// <summary>
            /// 隠れ線位置
            /// </summary>
            public double PositionOfLine = 0;

            /// <summary>
            /// 隠れ線の向きベクトル
            /// </summary>
            public Point Vector;

            /// <summary>
            /// 隠れ線までの距離
            /// </summary>
            public double Distance = 0;

            /// <summary>
            /// 隠れ線サイズ
            /// </summary>
            public double Size = 0;

            /// <summary>
            /// 対象線分上の隠れ線位置(ロード時に更新)
            /// </summary>
            public double PositionOfOtherLine = 0;

            /// <summary>
            /// 前回の座標
            /// </summary>
            [System.NonSerialized]
            public Point PrevPoint;
            #endregion

            #region "メソッド"

            /// <summary>
            /// コピーします
            /// </summary>
            public void Copy(ElWire.HiddenLineMarkItem source)
            {
                // Copies every field, including PrevPoint, which is otherwise excluded from
                // serialisation.
                this.ID = source.ID;
                this.ViewportID = source.ViewportID;
                this.EntityID = source.EntityID;
                this.MyLineNo = source.MyLineNo;
                this.OtherLineNo = source.OtherLineNo;
                this.PositionOfLine = source.PositionOfLine;
                this.Vector = source.Vector;
                this.Distance = source.Distance;
                this.Size = source.Size;
                this.PositionOfOtherLine = source.PositionOfOtherLine;
                this.PrevPoint = source.PrevPoint;
            }

            /// <summary>
            /// 自身のクローンを返します
            /// </summary>
            public ElWire.HiddenLineMarkItem Clone()
            {
                // Gives an independent item used by Copy, ReplacedEntityID and CopyViewportInfo.
                ElWire.HiddenLineMarkItem rc = new ElWire.HiddenLineMarkItem();
                rc.Copy(this);
                return rc;
            }
            #endregion
        }

        /// <summary>
        /// 比較クラス
        /// </summary>
        private class Comparer : System.Collections.Generic.IComparer<ElWire.HiddenLineMarkItem>
        {
            #region "メソッド"

            /// <summary>
            /// Orders marks by MyLineNo, then by PositionOfLine within a segment. For example, (1,
            /// 0.7), (0, 0.9), (1, 0.2) sort to (0, 0.9), (1, 0.2), (1, 0.7).
            /// </summary>
            public virtual int Compare(ElWire.HiddenLineMarkItem a, ElWire.HiddenLineMarkItem b)
            {
                int bLineNo = b.MyLineNo;
                int aLineNo = a.MyLineNo;
                if ((aLineNo < bLineNo))
                {
                    return -1;
                }
                else if ((aLineNo > bLineNo))
                {
                    return 1;
                }
                else if ((a.PositionOfLine < b.PositionOfLine))
                {
                    return -1;
                }
                return 1;
            }
            #endregion
        }
    }
}
