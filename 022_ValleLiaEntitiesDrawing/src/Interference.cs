/*
 * Keeps one clash mark between two members, each stored as an external-drawing ID plus an entity
 * ID, where an external ID of 0 means the member is in this drawing. ReCreate runs ReCreateProc,
 * which rebuilds the geometry through InterferenceItem, sets CrossPoint, the cross-line Polylines
 * and the separation flag, and says whether the clash still exists. The result then either updates
 * the row in InterferencePanel through SetList, or removes that row, zeroes both target IDs and
 * deletes the mark. The same cross point and number drive the 2D pin, the shaded billboard and the
 * exported triangle. Read and Write store every persisted field in a dictionary. Linkage
 * callbacks, keyed on names built from the target IDs, trigger ReCreate or deletion when a target
 * changes or goes away.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;
using Mesh = ValleLia.Math.Mesh;
using Circle = ValleLia.Math.Circle;
using Ellipse = ValleLia.Math.Ellipse;

namespace ValleLia.Entities.Drawing
{
    /// <summary>
    /// 干渉。
    /// </summary>
    [Serializable()]
    public class Interference : CommonEntity, IDeleteRange, ILinkExternalEntity
    {
        // 干渉No.
        private int interferenceNo;
        // 部材1の外部図面のエンティティID
        private uint target1ExternalID = 0;
        // 部材1のエンティティID
        private uint target1EntityID = 0;
        // 部材2の外部図面のエンティティID
        private uint target2ExternalID = 0;
        // 部材2のエンティティID
        private uint target2EntityID = 0;
        // true:全体モデルから作成した干渉
        private bool isAllModelTarget;
        // clearance1 : 離隔量1
        // 部材1の離隔距離
        private double clearance1;
        // clearance2 : 離隔量2
        // 部材2の離隔距離
        private double clearance2;
        // 断熱材の有無
        private bool insulation;
        // 耐火被覆の有無
        private bool resistCover;
        // isLackOfSeparation : 離隔不足
        private bool isLackOfSeparation;
        // true:梁貫通可能領域に含む
        private bool beamPenetrationArea;
        // 交点
        private Point crossPoint;
        // 交線描画用のポリライン集合
        private List<PointArray> polylines = null;

        // 干渉量入力
        private bool amountEnable;
        /// <summary>
        /// Upward and downward clash amounts, filled by SetAmountProc and shown in the tooltip,
        /// property list and panel only while amountEnable is true. ReCreateProc clears
        /// amountEnable, so amounts from old geometry stop showing after a rebuild.
        /// </summary>
        private int amountPlus;
        private int amountMinus;

        // ペン色
        private short penColor;
        // ペン幅
        private short penWidth;
        // ペンパターン
        private short penPattern;
        // CG色
        private uint cgColor;

        // pinを非表示にするフラグ
        [NonSerialized]
        private bool pinHide;

        #region プロパティ

        /// <summary>
        /// 種別名。
        /// </summary>
        public override string EntityType { get { return "Drawing.Interference.Interference"; } }
        /// <summary>
        /// ツールヒント表示文字列。
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                // Starts empty, so with amount input off and extended tooltips off the tooltip is
                // an empty string.
                string message = "";
                if (AmountEnable)
                {
                    // 干渉量 上:13 下:23」の文字列
                    string y = " 下:";
                    message = "  干渉量 上:" + this.AmountPlus + y + this.AmountMinus;
                }
                // The clearance block is appended after any amount text. The three flag words
                // follow the clearance numbers directly, with no separator between them.
                if (Application.PartsOptionSettings.ExtendedInfoToolTip)
                {
                    // 離隔距離 = 200 , 150
                    string t = " 離隔距離 =";
                    string x = " , ";
                    // Doubles are joined by their default ToString, so clearances 200 and 150 give
                    // " 離隔距離 =200 , 150".
                    message = message + t + this.Clearance1 + x + this.Clearance2;
                    if (this.ResistCover)
                    {
                        message = message + "耐火被覆含む";
                    }
                    if (this.Insulation)
                    {
                        message = message + "保温含む";
                    }
                    if (this.BeamPenetrationArea)
                    {
                        message = message + "梁貫通可能領域内";
                    }
                }
                return message;
            }
        }
        /// <summary>
        /// 表示名。
        /// </summary>
        public override string Appellation
        {
            get
            {
                // The display name comes from the registered entity info for
                // "Drawing.Interference.Interference", plus the mark number. Number 1 with info
                // name X gives "X ( No.1 )". If nothing is registered, the result is empty.
                EntityInfo info = Application.EntityInfos[this.EntityType];
                if (info == null)
                    return "";
                else
                {
                    // 干渉 ( No.1 )
                    string s = " ( No.";
                    string r = " )";
                    return info.Name + s + this.InterferenceNo + r;
                }
            }
        }
        /// <summary>
        /// ビューポートの影解析を実行するとき解析対象としない。
        /// </summary>
        public override bool NotSearchForShadingOfViewportBar
        {
            // Always true, so viewport shadow analysis never takes this mark as an occluder.
            get { return true; }
        }
        /// <summary>
        /// 2D出力に出力するときの並び順。
        /// 座標で並び替えた後、この並び順で並び替える。
        /// </summary>
        public override int SortNoForExport2D { get { return 7; } }

        /// <summary>
        /// 干渉Ｎｏ。
        /// </summary>
        /// <value>干渉No.</value>
        public int InterferenceNo
        {
            get { return this.interferenceNo; }
            set
            {
                // Each setter in this class follows the same pattern. Backup is taken before the
                // field is overwritten, and only when the value actually differs, so assigning the
                // current value records nothing.
                if (this.InterferenceNo != value)
                {
                    this.Backup();
                    this.interferenceNo = value;
                }
            }
        }
        /// <summary>
        /// ピンを非表示にするならば真。
        /// </summary>
        /// <value>true:ピンを非表示にする</value>
        public bool PinHide
        {
            get { return this.pinHide; }
            set
            {
                // pinHide is NonSerialized, is not written by Write and is not copied by Copy, so
                // every new or loaded mark starts visible. While it is true, IsDraw and IsShading
                // both return false.
                if (this.PinHide != value)
                {
                    this.Backup();
                    this.pinHide = value;
                }
            }
        }
        /// <summary>
        /// 部材1のエンティティID。
        /// </summary>
        public uint Target1EntityID
        {
            get { return this.target1EntityID; }
            set
            {
                if (this.Target1EntityID != value)
                {
                    this.Backup();
                    this.target1EntityID = value;
                }
            }
        }
        /// <summary>
        /// 部材1の外部図面のエンティティID。
        /// </summary>
        public uint Target1ExternalID
        {
            get { return this.target1ExternalID; }
            set
            {
                if (this.Target1ExternalID != value)
                {
                    this.Backup();
                    this.target1ExternalID = value;
                }
            }
        }
        /// <summary>
        /// 部材1の対象名。。
        /// </summary>
        public string Target1Name
        {
            get
            {
                // Resolved on each call through TargetEntity1, so the name is empty whenever the
                // target is missing or is not an Entity.
                Entity entity = this.TargetEntity1;
                if (entity == null)
                    return "";
                else
                {
                    string result = entity.GetInterferenceName();
                    return result;
                }
            }
        }
        /// <summary>
        /// 部材1レイヤ区分。。
        /// </summary>
        public string Target1LayerDivision
        {
            get
            {
                string result = "";
                Entity entity = this.TargetEntity1;
                if (entity != null)
                {
                    // The layer is looked up in the target's own external drawing
                    // (entity.ExternalID), not in this mark's drawing, because the target's
                    // LayerID belongs to the same numbering.
                    result = this.GetLayerDivision(entity.ExternalID, entity.LayerID);
                }
                return result;
            }
        }
        /// <summary>
        /// 部材1レイヤ名。。
        /// </summary>
        public string Target1Layer
        {
            get
            {
                string result = "";
                Entity entity = this.TargetEntity1;
                if (entity != null)
                {
                    // Same lookup as Target1LayerDivision, but returns the layer name. The result
                    // is empty when the target or its layer cannot be found.
                    result = this.GetLayerName(entity.ExternalID, entity.LayerID);
                }
                return result;
            }
        }
        /// <summary>
        /// 部材2のエンティティID。
        /// </summary>
        public uint Target2EntityID
        {
            get { return this.target2EntityID; }
            set
            {
                if (this.Target2EntityID != value)
                {
                    this.Backup();
                    this.target2EntityID = value;
                }
            }
        }
        /// <summary>
        /// 部材2の外部図面のエンティティID。
        /// </summary>
        public uint Target2ExternalID
        {
            get { return this.target2ExternalID; }
            set
            {
                if (this.Target2ExternalID != value)
                {
                    this.Backup();
                    this.target2ExternalID = value;
                }
            }
        }
        /// <summary>
        /// 部材2の対象名。。
        /// </summary>
        public string Target2Name
        {
            get
            {
                // Same lookup as for target 1, by Target2ExternalID and Target2EntityID.
                Entity entity = this.TargetEntity2;
                if (entity == null)
                    return "";
                else
                {
                    string result = entity.GetInterferenceName();
                    return result;
                }
            }
        }
        /// <summary>
        /// 部材2レイヤ区分。。
        /// </summary>
        public string Target2LayerDivision
        {
            get
            {
                string result = "";
                Entity entity = this.TargetEntity2;
                if (entity != null)
                {
                    // SetList compares this with Target1LayerDivision. When both targets are
                    // missing, both sides are empty and count as equal.
                    result = this.GetLayerDivision(entity.ExternalID, entity.LayerID);
                }
                return result;
            }
        }
        /// <summary>
        /// 部材2レイヤ名。
        /// </summary>
        public string Target2Layer
        {
            get
            {
                string result = "";
                Entity entity = this.TargetEntity2;
                if (entity != null)
                {
                    result = this.GetLayerName(entity.ExternalID, entity.LayerID);
                }
                return result;
            }
        }
        /// <summary>
        /// 離隔不足ならば真。
        /// </summary>
        /// <value>true:離隔不足</value>
        public bool IsLackOfSeparation
        {
            get { return this.isLackOfSeparation; }
            set
            {
                // ReCreateProc sets this flag when the members do not touch but a clearance check
                // fails. When the flag changes, ReCreateProc also moves the mark to the matching
                // layer.
                if (this.isLackOfSeparation != value)
                {
                    this.Backup();
                    this.isLackOfSeparation = value;
                }
            }
        }
        /// <summary>
        /// 部材1の離隔距離。
        /// </summary>
        public double Clearance1
        {
            get { return this.clearance1; }
            set
            {
                // Clearance1 is passed to target 1's GetInterferenceItem and used in
                // ValidateClearance(item1, item2, ...). Changing it has no effect until ReCreate
                // runs again.
                if (clearance1 != value)
                {
                    Backup();
                    this.clearance1 = value;
                }
            }
        }
        /// <summary>
        /// 部材2の離隔距離。
        /// </summary>
        public double Clearance2
        {
            get { return this.clearance2; }
            set
            {
                // Clearance2 plays the same role for target 2, checked only after target 1's
                // clearance check passes.
                if (this.clearance2 != value)
                {
                    this.Backup();
                    this.clearance2 = value;
                }
            }
        }
        /// <summary>
        /// 全体モデルから作成した干渉のとき真。
        /// </summary>
        public bool IsAllModelTarget
        {
            get { return this.isAllModelTarget; }
            set
            {
                // Read sets this to true when the key is missing from stored data.
                if (this.isAllModelTarget != value)
                {
                    this.Backup();
                    this.isAllModelTarget = value;
                }
            }
        }
        /// <summary>
        /// 断熱材の有無。
        /// </summary>
        public bool Insulation
        {
            get { return this.insulation; }
            set
            {
                // Passed with resistCover to every GetInterferenceItem call in this class, so it
                // changes the geometry used for crossing, clearance and amount searches.
                if (this.insulation != value)
                {
                    this.Backup();
                    this.insulation = value;
                }
            }
        }
        /// <summary>
        /// 耐火被覆の有無
        /// </summary>
        public bool ResistCover
        {
            get { return this.resistCover; }
            set
            {
                if (this.resistCover != value)
                {
                    this.Backup();
                    this.resistCover = value;
                }
            }
        }
        /// <summary>
        /// 梁貫通可能領域に、スリーブ外形が掛かっているならば真。
        /// </summary>
        /// <value>true:梁貫通可能領域に含む</value>
        public bool BeamPenetrationArea
        {
            get { return this.beamPenetrationArea; }
            set
            {
                // When true, ReCreateProc gathers sleeves from this drawing and every external
                // reference database through the document's beam-penetration query, instead of
                // using a plain sleeve search.
                if (this.beamPenetrationArea != value)
                {
                    this.Backup();
                    this.beamPenetrationArea = value;
                }
            }
        }
        /// <summary>
        /// 交点。
        /// </summary>
        public Point CrossPoint
        {
            get { return this.crossPoint; }
            set
            {
                // Point equality decides whether a Backup is taken. BasePoint writes the same
                // crossPoint field, so both properties move the mark.
                if (this.CrossPoint == value)
                    return;

                this.Backup();
                this.crossPoint = value;
            }
        }
        /// <summary>
        /// ポリライン配列。
        /// </summary>
        public List<PointArray> Polylines
        {
            get { return this.polylines; }
            set
            {
                // List<PointArray> compares by reference, so assigning a different list with
                // identical contents still takes a Backup. SetCrossLines always hands over a new
                // list or null.
                if (this.Polylines == value)
                    return;
                this.Backup();
                this.polylines = value;
            }
        }
        /// <summary>
        /// 干渉量入力を行うならば真。
        /// </summary>
        /// <value>干渉量入力を行うならば真</value>
        public bool AmountEnable
        {
            get { return this.amountEnable; }
            set
            {
                if (this.AmountEnable != value)
                {
                    // The property list shows the amount entries only while this is true, through
                    // GetPropertyIDs.
                    this.Backup();
                    this.amountEnable = value;
                }
            }
        }
        /// <summary>
        /// 干渉量プラス。
        /// </summary>
        public int AmountPlus
        {
            get { return this.amountPlus; }
            set
            {
                if (this.AmountPlus != value)
                {
                    this.Backup();
                    this.amountPlus = value;
                }
            }
        }
        /// <summary>
        /// 干渉量マイナス。
        /// </summary>
        public int AmountMinus
        {
            get { return this.amountMinus; }
            set
            {
                if (this.AmountMinus != value)
                {
                    this.Backup();
                    this.amountMinus = value;
                }
            }
        }
        /// <summary>
        /// 部材1。
        /// </summary>
        public Entity TargetEntity1
        {
            get
            {
                // Not cached: every access searches the database, so a deleted or replaced target
                // returns null from then on.
                return this.FindEntity(this.Target1ExternalID, this.Target1EntityID);
            }
        }
        /// <summary>
        /// 部材2。
        /// </summary>
        public Entity TargetEntity2
        {
            get
            {
                return this.FindEntity(this.Target2ExternalID, this.Target2EntityID);
            }
        }
        /// <summary>
        /// Ｘ通芯位置テキスト。
        /// </summary>
        public string XPoint
        {
            get
            {
                Point position = this.CrossPoint;
                // X and Y grid text both come from the first base line list (index 0), measured at
                // CrossPoint.
                ArchiBaseLineList baseLine = this.get_ArchiBaseLineList(0);
                string text = baseLine.GetXPositionText(position);
                return text;
            }
        }
        /// <summary>
        /// Ｙ通芯位置テキスト。
        /// </summary>
        public string YPoint
        {
            get
            {
                Point position = this.CrossPoint;
                ArchiBaseLineList baseLine = this.get_ArchiBaseLineList(0);
                string text = baseLine.GetYPositionText(position);
                return text;
            }
        }
        /// <summary>
        /// ＦＬ位置テキスト。
        /// </summary>
        public string ZPoint
        {
            get
            {
                Point position = this.CrossPoint;
                // The floor-level text is derived from the document's floor height setting at
                // CrossPoint's height.
                FloorHeightSetting floorHeight = this.FloorHeightSetting;
                string text = floorHeight.GetZPositionText(position);
                return text;
            }
        }
        /// <summary>
        /// ペン色。
        /// </summary>
        public override short PenColor
        {
            get { return this.penColor; }
            set
            {
                if (this.penColor != value)
                {
                    this.Backup();
                    this.penColor = value;
                }
            }
        }
        /// <summary>
        /// ペン幅。
        /// </summary>
        public override short PenWidth
        {
            get { return this.penWidth; }
            set
            {
                if (this.penWidth != value)
                {
                    this.Backup();
                    this.penWidth = value;
                }
            }
        }
        /// <summary>
        /// ペン種類。
        /// </summary>
        public override short PenPattern
        {
            get { return this.penPattern; }
            set
            {
                if (this.penPattern != value)
                {
                    this.Backup();
                    this.penPattern = value;
                }
            }
        }
        /// <summary>
        /// CGの色。
        /// </summary>
        public override uint CGColor
        {
            get { return this.cgColor; }
            set
            {
                if (this.cgColor != value)
                {
                    this.Backup();
                    this.cgColor = value;
                }
            }
        }
        /// <summary>
        /// 基点。
        /// 位置を保持している変数を直接ゲットセットせずＰｒｏｐｅｒｔｙのゲットセット
        /// にすることで、同じ値ならば変更しないようにできる。
        /// またゲットセットを介すことで自動的にアンドゥリドゥを行うようにできる。
        /// </summary>
        public override Point BasePoint
        {
            get
            {
                // BasePoint and CrossPoint share one field, so moving the base point moves the
                // pin, the shaded billboard and the export triangle together.
                return this.crossPoint;
            }
            set
            {
                if (this.CrossPoint == value)
                    return;
                this.Backup();

                this.crossPoint = value;
            }
        }
        /// <summary>
        /// 検索対象としなければ真。
        /// </summary>
        /// <value><c>true</c> if not search; otherwise, <c>false</c>.</value>
        public override bool NotSearch
        {
            get
            {
                // True only in the Interference mark display mode, which removes the mark from
                // searches while that mode is on.
                bool result = Application.InterferenceSettings.MarkShowType == InterferenceSettings.MarkShowTypes.Interference;
                return result;
            }
        }
        #endregion プロパティ



        /// <summary>
        /// 既定のコンストラクタ。
        /// </summary>
        public Interference()
            : base()
        {
            // Starts with no cross lines. ReCreateProc or Read must fill Polylines before GetRange
            // can be used.
            this.pinHide = false;
            this.polylines = null;
        }
        /// <summary>
        /// レイヤ区分を返す。
        /// </summary>
        /// <param name="externalID">外部図面のエンティティID。</param>
        /// <param name="layerID">レイヤID。</param>
        /// <returns>レイヤ区分。</returns>
        private string GetLayerDivision(uint externalID, uint layerID)
        {
            // The "as Layer" cast returns null for a missing ID or for an entity that is not a
            // layer, and both cases give an empty string.
            Layer layer = this.Database.FindEntity(externalID, layerID) as Layer;
            if (layer == null)
                return "";
            return layer.DivisionKey;
        }
        /// <summary>
        /// レイヤ名を返す。
        /// </summary>
        /// <param name="externalID">外部図面のエンティティID。</param>
        /// <param name="layerID">レイヤID。</param>
        /// <returns>レイヤ名。</returns>
        private string GetLayerName(uint externalID, uint layerID)
        {
            Layer layer = this.Database.FindEntity(externalID, layerID) as Layer;
            if (layer == null)
                return "";
            return layer.Name;
        }
        /// <summary>
        /// エンティティを探す。
        /// </summary>
        /// <param name="externalID">外部図面のエンティティID。</param>
        /// <param name="entityID">エンティティID。</param>
        /// <returns>見つかったエンティティ。</returns>
        private Entity FindEntity(uint externalID, uint entityID)
        {
            // Every target access goes through this lookup. A result that is not an Entity becomes
            // null.
            Entity entity = this.Database.FindEntity(externalID, entityID) as Entity;
            return entity;
        }
        /// <summary>
        /// エンティティIDを再設定。
        /// </summary>
        /// <param name="info"></param>
        public override void ReplacedEntityID(ReplacedInformation info)
        {
            base.ReplacedEntityID(info);

            // 交差する部材
            uint target1 = this.Target1EntityID;
            uint target2 = this.Target2EntityID;
            // Only targets in this drawing (external ID 0) are mapped through info.GetNewID.
            // Targets in an external drawing keep the IDs they were stored with.
            if (this.target1ExternalID == 0)
                target1 = info.GetNewID(this.Target1EntityID);
            if (this.target2ExternalID == 0)
                target2 = info.GetNewID(this.Target2EntityID);

            bool isUpdate = false;
            if (target1 != this.Target1EntityID)
            {
                this.Target1EntityID = target1;
                // The linkage item is registered under a name built from the new ID, so
                // NotifyLinkage, which builds names from the current target IDs, matches it later.
                this.AddLinkageItem(PrmName.get_InterferenceTagets((int)target1), this.TargetEntity1, null, null);
                isUpdate = true;
            }
            // For target 2 the linkage is added when its ID changed. If neither ID changed, the
            // method returns before rebuilding: for example, an unchanged 12 and 34 skip ReCreate,
            // while 12 becoming 56 rebuilds.
            if (target2 != this.Target2EntityID)
            {
                this.Target2EntityID = target2;
                this.AddLinkageItem(PrmName.get_InterferenceTagets((int)target2), this.TargetEntity2, null, null);
            }
            else
            {
                if (isUpdate == false) return;
            }
            // ReCreate may delete this mark if the remapped targets no longer clash.
            this.ReCreate(true);
        }

        /// <summary>
        /// 連携例外スロー。
        /// </summary>
        [NonSerialized]
        public static bool NotifyLinkageThrow = false;
        /// <summary>
        /// 連携データを受け取り、対象部材の連携ならば再作成する。
        /// </summary>
        /// <param name="linkageName">連携の種類。</param>
        /// <param name="senderEntity">連携エンティティ。</param>
        /// <param name="parameter1">パラメータ１。</param>
        /// <param name="parameter2">パラメータ２。</param>
        /// <returns>処理したならば真。</returns>
        public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            // While the static NotifyLinkageThrow flag is set, every mark ignores linkage
            // notifications, including the base class handling.
            if (NotifyLinkageThrow)
                return false;
            if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2))
                return true;

            // A notification counts as ours when its name equals the name built from either target
            // ID, such as the one built from 42 when Target1EntityID is 42. The mark then rebuilds
            // and may delete itself.
            if (linkageName == PrmName.get_InterferenceTagets((int)this.Target1EntityID)
                || linkageName == PrmName.get_InterferenceTagets((int)this.Target2EntityID))
            {
                this.ReCreate(true);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 連携エンティティが削除されるときのイベント。
        /// </summary>
        /// <param name="linkageName">連携の種類。</param>
        /// <param name="senderEntity">連携エンティティ。</param>
        /// <param name="parameter1">パラメータ１。</param>
        /// <param name="parameter2">パラメータ２。</param>
        /// <returns></returns>
        public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2))
                return true;

            // Any name with this prefix deletes the mark, whichever target it came from, because a
            // clash needs both members.
            if (linkageName.StartsWith("InterferenceTaget"))
            {
                this.Delete();//自分も消す
                return true;
            }

            return false;
        }
        /// <summary>
        /// 表示中ならば真。
        /// </summary>
        /// <param name="drawingSurface">描画サーフェス。</param>
        /// <returns>表示するならば真。</returns>
        public override bool IsDraw(IDrawingSurface drawingSurface)
        {
            if (!base.IsDraw(drawingSurface))
                return false;

            // A mark is drawn only with both targets set. ReCreate zeroes both IDs before it
            // deletes a mark, so such a mark stops drawing.
            if (this.Target1EntityID != 0
                && this.Target2EntityID != 0)
            {
                if (this.IsExternal)
                    return false;

                if (this.PinHide)
                    return false;

                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// 描画範囲を返す。
        /// </summary>
        /// <returns>
        /// 描画範囲。
        /// </returns>
        /// <param name="drawingSurface">
        /// 描画サーフェス。
        /// </param>
        public override RectangleF GetDrawRange(IDrawingSurface drawingSurface)
        {
            Point cross = this.CrossPoint;
            if (drawingSurface != null)
            {
                // The cross point goes through the surface matrix, then the scale, then the
                // offset.
                cross *= drawingSurface.TransformMatrix;
                cross *= drawingSurface.TransformScale;
                cross += drawingSurface.TransformOffset;
            }

            // The range is a zero-size rectangle at the pin tip, so range tests treat the mark as
            // a single point.
            RectangleF range = new RectangleF((float)cross.X, (float)cross.Y, 0, 0);
            return range;
        }
        /// <summary>
        /// 描画データを返す。
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // 基本
            DrawEntity drawEntity = this.CreateBasicDrawEntity(drawingSurface);
            // When the base class gives no draw entity, nothing of this mark is drawn.
            if (drawEntity == null)
                return null;
            // In occlusion-culling mode, the None balloon setting suppresses the whole mark.
            if (drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.OcclusionCulling)
            {
                // バルーンを表示しない場合
                if (Application.InterferenceSettings.MarkBalloonType == InterferenceSettings.MarkBalloonTypes.None)
                    return null;
            }
            if (Application.Debug)
            {
                if (Application.get_Debug("干渉検査の交線チェック"))
                {
                    if (this.Polylines != null)
                    {
                        // 交線
                        Polyline line = new Polyline();
                        line.Closed = false;
                        line.SetPenColor(this.PenColor);
                        line.SetPenWidth(this.PenWidth);
                        line.SetPenPattern(this.PenPattern);
                        int n = this.Polylines.Count;
                        for (int i = 0; i < n; i++)
                        {
                            // One Polyline object is reused: each stored point array replaces its
                            // points before its draw items are added.
                            line.Points.Clear();
                            line.Points.Add(this.Polylines[i]);
                            line.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                        }
                    }
                }
            }
            // pin
            Point cross = this.CrossPoint;
            if (drawingSurface != null)
            {
                cross *= drawingSurface.TransformMatrix;
                cross *= drawingSurface.TransformScale;
            }
            InterferenceMarkItem drawItem = new InterferenceMarkItem();
            // Surface matrix and scale are applied to the cross point before it is narrowed to a
            // float PointF for the mark item.
            PointF point = (PointF)cross;
            int pin = this.interferenceNo;
            // The mark item gets the number, the pen colour and the separation flag together with
            // the position.
            drawItem.Set(point, pin, this.PenColor, this.IsLackOfSeparation);
            drawEntity.AddMarkItem(drawItem);

            {// 干渉チェック交点描画
                GdiPointItem drawItem2 = new GdiPointItem();
                // The cross marker is added at the same point but hidden.
                drawItem2.Hide = true;
                PointF cross2 = (PointF)cross;
                drawItem2.Point = cross2;
                drawItem2.Type = PointMark.Type.Cross;
                drawEntity.AddGdiItem(drawItem2);
            }

            if (Application.Debug)
            {
                if (Application.get_Debug("干渉検査の離隔チェック"))
                {
                    Entity targetEntity = this.TargetEntity1;
                    Entity targetEntity2 = this.TargetEntity2;
                    if (targetEntity != null && targetEntity2 != null)
                    {
                        InterferenceItem item1 = targetEntity.GetInterferenceItem(new double[] { this.Clearance1 }, this.insulation, this.resistCover);
                        InterferenceItem item2 = targetEntity2.GetInterferenceItem(new double[] { this.Clearance2 }, this.insulation, this.resistCover);
                        if (item1 != null && item2 != null)
                        {
                            // The debug clearance boxes follow the same skip rule as ReCreateProc.
                            // When the pair is skipped, the draw entity is returned without boxes.
                            if (targetEntity.IsSkipInterferenceWith(targetEntity2))
                                return drawEntity;

                            Point crossPoint = Point.Empty;
                            // Boxes are shown only when the members do not cross, which is the
                            // case where ReCreateProc runs the clearance checks.
                            if (!InterferenceItem.GetCrossPoint(ref item1, ref item2, ref crossPoint))
                            {
                                Box clearance1Box = new Box();
                                Box target2MaxBox = new Box();

                                Point allowance1 = Point.Empty;
                                // Target 1's clearance is checked first. On failure, its clearance
                                // box and target 2's maximum box are drawn. Target 2's clearance
                                // is checked only when target 1 passes, with the roles swapped.
                                // When both pass, both boxes stay empty and nothing is drawn.
                                if (!InterferenceItem.ValidateClearance(item1, item2, this.Clearance1, ref allowance1))
                                {
                                    clearance1Box = InterferenceItem.GetClearanceBox(item1, this.Clearance1);
                                    target2MaxBox = InterferenceItem.GetTargetMaxBox(item2);
                                }
                                else
                                {
                                    Point allowance2 = Point.Empty;
                                    if (!InterferenceItem.ValidateClearance(item2, item1, this.Clearance2, ref allowance2))
                                    {
                                        clearance1Box = InterferenceItem.GetClearanceBox(item2, this.Clearance2);
                                        target2MaxBox = InterferenceItem.GetTargetMaxBox(item1);
                                    }
                                }
                                // Each Box becomes a Cube whose lower face takes the box's axes,
                                // centre, width and height, with the box depth as its depth.
                                if (!clearance1Box.IsEmpty())
                                {
                                    Cube drawData = new Cube();
                                    drawData.ShapeOfLower.Vector = clearance1Box.Vector;
                                    drawData.ShapeOfLower.Normal = clearance1Box.Normal;
                                    drawData.ShapeOfLower.Center = clearance1Box.Center;
                                    drawData.ShapeOfLower.Width = clearance1Box.Width;
                                    drawData.ShapeOfLower.Height = clearance1Box.Height;
                                    drawData.Depth = clearance1Box.Depth;
                                    drawData.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                                }

                                if (!target2MaxBox.IsEmpty())
                                {
                                    Cube drawData = new Cube();
                                    drawData.ShapeOfLower.Vector = target2MaxBox.Vector;
                                    drawData.ShapeOfLower.Normal = target2MaxBox.Normal;
                                    drawData.ShapeOfLower.Center = target2MaxBox.Center;
                                    drawData.ShapeOfLower.Width = target2MaxBox.Width;
                                    drawData.ShapeOfLower.Height = target2MaxBox.Height;
                                    drawData.Depth = target2MaxBox.Depth;
                                    drawData.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                                }
                            }
                        }
                    }
                }
            }
            return drawEntity;
        }
        /// <summary>
        /// 陰影を作成するならば真。
        /// </summary>
        /// <param name="viewport">ビューポート。</param>
        /// <returns>陰影を作成するならば真。</returns>
        public override bool IsShading(ValleLia.Drawing.Viewport viewport)
        {
            // Shading uses the same conditions as IsDraw (both targets set, not external, pin
            // shown) before deferring to the base class.
            if (this.Target1EntityID != 0
                && this.Target2EntityID != 0)
            {
                if (this.IsExternal)
                    return false;

                if (this.PinHide)
                    return false;

                return base.IsShading(viewport);
            }
            return false;
        }
        /// <summary>
        /// 陰影を解析するためのデータを返す。
        /// </summary>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            //陰影部材は作成しない
            //陰影干渉マークは作成
            ShadingEntity shadingEntity = this.CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null)
                return null;

            if (Application.Debug)
            {
                if (Application.get_Debug("干渉検査の交線チェック"))
                {
                    if (this.Polylines != null)
                    {
                        // 交線
                        Polyline line = new Polyline();
                        line.Closed = false;
                        line.SetPenColor(this.PenColor);
                        line.SetPenWidth(this.PenWidth);
                        line.SetPenPattern(this.PenPattern);
                        int n = this.Polylines.Count;
                        for (int i = 0; i < n; i++)
                        {
                            line.Points.Clear();
                            line.Points.Add(this.Polylines[i]);
                            line.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
                        }
                    }
                }
            }

            // W, H and L size the billboard. For example, W=10, H=5 and L=20 put a 10 by 5
            // elliptical disc centred 25 above the cross point.
            double size = Application.ShadingSettings.InterferenceSizeW;
            double h = Application.ShadingSettings.InterferenceSizeH;
            double l = Application.ShadingSettings.InterferenceSizeL;

            Ellipse shapeOfLower = new Ellipse();
            {// 円柱
                shapeOfLower.Vector = Point.XVector;
                shapeOfLower.Normal = Point.ZVector;
                // height is fixed here, before h is scaled below, so the outer ring later shares
                // this centre.
                double height = l + h;
                shapeOfLower.Center = new Point(0, height, 0);
                shapeOfLower.XRadius = size;
                shapeOfLower.YRadius = h;
                ShadingFaceItem face = new ShadingFaceItem();
                face.Color = 0x01ffffff;
                // Vertices 0 to 19 lie on the ellipse and vertex 20 is its centre.
                // AddTriangleCircle(20, 0, 20) is given 20 as both the centre index and the
                // segment count.
                face.AddVertex(shapeOfLower.Divide(20));
                face.AddVertex(new Point(0, height, 0));
                face.AddTriangleCircle(20, 0, 20);
                shadingEntity.AddBillboard(face, this.CrossPoint);
            }
            {// 円柱の外周
                // With h=5 and W=10, the outer ring becomes 11 by 5.5 around the same centre.
                h *= 1.1;
                ShadingFaceItem face = new ShadingFaceItem();
                face.Color = this.CGColor;
                // Inner ring vertices are 0 to 19 and outer ring vertices are 20 to 39; vertex 40
                // is the origin, which is the billboard anchor at CrossPoint.
                face.AddVertex(shapeOfLower.Divide(20));
                shapeOfLower.XRadius = size * 1.1;
                shapeOfLower.YRadius = h;
                face.AddVertex(shapeOfLower.Divide(20));
                face.AddVertex(new Point(0, 0, 0));
                // AddTriangleLoop(0, 20, 20) is given the inner ring's start index 0, the outer
                // ring's start index 20 and a count of 20, to fill the band between the two rings.
                face.AddTriangleLoop(0, 20, 20);
                // AddTriangleFan(40, 34, 3) starts from the origin vertex 40 and covers three
                // outer-ring vertices starting at index 34.
                face.AddTriangleFan(40, 34, 3);
                shadingEntity.AddBillboard(face, this.CrossPoint);
            }
            {// 文字
                Setting setting = new Setting();
                setting.FamilyName = "ＭＳ Ｐゴシック";
                setting.Scaling = true;
                // h is already scaled by 1.1 here, so the number's height matches the outer ring's
                // half-height, for example 5.5.
                setting.Size = h;
                setting.Magnification = 1;
                setting.Position = Alignment.Center;
                setting.String = this.interferenceNo.ToString();
                ShadingTextItem shadingTextItem = new ShadingTextItem();
                shadingTextItem.Color = 0xff000000;
                shadingTextItem.DrawingData = setting.CreateDrawingData();
                // With L=20 and scaled h=5.5, the text sits at y = 25.5 × 0.95 = 24.225 and z =
                // 0.11, just in front of the disc.
                shadingTextItem.Point = new Point(0, (l + h) * 0.95, h * 0.02);
                shadingTextItem.XVector = Point.XVector;
                shadingTextItem.YVector = Point.YVector;
                shadingTextItem.Scale = 1;
                shadingTextItem.Vertical = false;
                shadingEntity.AddBillboard(shadingTextItem, this.CrossPoint);
            }

            return shadingEntity;
        }
        /// <summary>
        /// バウンディングボックスを返す。
        /// </summary>
        /// <returns>バウンディングボックス。</returns>
        public override Box GetBoundingBox()
        {
            // The box is a fixed 1 by 1 by 1, axis aligned and centred on the cross point; it does
            // not depend on the members' extents.
            Box box = new Box();
            box.Width = 1;
            box.Height = 1;
            box.Depth = 1;
            box.Center = this.crossPoint;
            box.Normal = Point.ZVector;
            box.Vector = Point.XVector;
            return box;
        }
        /// <summary>
        /// このエンティティをデータベースに追加するときのイベント。
        /// </summary>
        /// <param name="arg"></param>
        public override void AddToDatabaseEvent(DatabaseEventArg arg)
        {
            // The list panel is filled only when the entity is created (copied) or restored, and never for
            // external entities.
            if (arg == DatabaseEventArg.Create || arg == DatabaseEventArg.Restore)
            {
                // Here either nonzero target ID is enough. ReCreate zeroes both IDs before
                // deleting, so a mark it removes does not get a panel row again.
                if (this.IsExternal == false)
                {
                    //外部参照は残りの処理をしない
                    if (this.Target1EntityID != 0
                        || this.Target2EntityID != 0)
                        this.SetList(false);
                }
            }
        }
        /// <summary>
        /// このエンティティをデータベースから削除するときのイベント。
        /// </summary>
        /// <param name="arg"></param>
        public override void RemoveToDatabaseEvent(DatabaseEventArg arg)
        {
            // Closing the file skips the panel removal, because the whole list is being reset.
            if (arg != DatabaseEventArg.CloseFile)
            {
                // The panel row is found by the four target IDs. ReCreate clears the IDs after
                // removing the row, and with both IDs at zero this call is skipped.
                if (this.IsExternal == false)
                {
                    //外部参照も残りの処理をしない
                    if (this.Target1EntityID != 0
                        || this.Target2EntityID != 0)
                        this.InterferencePanel.RemoveInterference(this.Target1ExternalID, this.Target1EntityID, this.Target2ExternalID, this.Target2EntityID);
                }
            }
        }
        /// <summary>
        /// このエンティティをデータベースから復帰させるときのイベント。
        /// </summary>
        /// <param name="arg"></param>
        public override void RestoreToDatabaseEvent(DatabaseEventArg arg)
        {
            // Only a Restore event refills the list, here with redraw on, through SetList(true).
            if (arg == DatabaseEventArg.Restore)
            {
                if (this.IsExternal == false)
                {
                    //外部参照も残りの処理をしない
                    if (this.Target1EntityID != 0
                        || this.Target2EntityID != 0)
                        this.SetList(true);
                }
            }
        }
        #region 連携
        /// <summary>
        /// この連携エンティティが、指定された外部図面使用の
        /// エンティティに連携しているならば、真。
        /// </summary>
        /// <param name="externalID"></param>
        /// <returns></returns>
        public virtual bool IsLinkingExternalEntity(uint externalID)
        {
            // For example, with target 1 in external drawing 3 and target 2 local, asking for 3
            // gives true and asking for 7 gives false.
            if (!this.IsLinkingExternalEntity())
                return false;
            if (this.Target1ExternalID != externalID && this.Target2ExternalID != externalID)
                return false;
            return true;
        }
        /// <summary>
        /// この連携エンティティが、外部図面使用のエンティティに連携しているならば、真。
        /// </summary>
        /// <returns></returns>
        public virtual bool IsLinkingExternalEntity()
        {
            // True when at least one target lives in an external drawing.
            if (this.Target1ExternalID == 0 && this.Target2ExternalID == 0)
                return false;

            return true;
        }
        /// <summary>
        /// この連携エンティティが、エンティティ一覧また
        /// はエンティティ種別一覧のどちらか片方に含んでいるか
        /// を調べて再作成または削除を確認する。
        /// 含んでいるならば真
        /// </summary>
        /// <returns></returns>
        public virtual bool UpdateMeInLinkExternal()
        {
            // Always false for this type.
            return false;
        }
        /// <summary>
        /// externalIDはこのインスタンスが連携しているもの。
        /// 連携している部材のIDが置き換えられるならば、このエンティティを削除する。
        /// </summary>
        /// <param name="externalID"></param>
        /// <param name="replaceIDs"></param>
        /// <returns></returns>
        public virtual bool ReplaceExternalEntityIDs(uint externalID, UInt32Dictionary replaceIDs)
        {
            //externalID はこのインスタンスが連携しているもの
            if (this.IsExternal == true)
                return false;
            // The early returns skip marks that are themselves external and marks with no target
            // in this external drawing.
            if (this.IsLinkingExternalEntity(externalID) == false)
                return false;

            if (this.Target1ExternalID == externalID)
            {
                // A target survives only if the map sends its ID to the same ID. With replaceIDs
                // {10→10} the mark stays; with {10→11} or no entry for 10 it is deleted.
                if (replaceIDs.ContainsKey(this.Target1EntityID) == false
                    || this.Target1EntityID != replaceIDs[this.Target1EntityID])
                {
                    this.Delete();
                }
            }
            if (this.Target2ExternalID == externalID)
            {
                if (replaceIDs.ContainsKey(this.Target2EntityID) == false
                    || this.Target2EntityID != replaceIDs[this.Target2EntityID])
                {
                    this.Delete();
                }
            }

            // Returns true whenever a target is linked to this external drawing, whether or not
            // the mark was deleted.
            return true;
        }
        #endregion//連携

        #region ディクショナリ
        /// <summary>
        /// ディクショナリからデータを入力する。
        /// </summary>
        /// <param name="reader">ディクショナリの入力サポーター</param>
        public override void Read(DictionaryReader reader)
        {
            // Keys are read after the base class fields; Write writes them in the same order and
            // with the same names.
            base.Read(reader);

            reader.ReadInt32("InterferenceNo", ref this.interferenceNo);
            reader.ReadID("Target1ExternalID", ref this.target1ExternalID);
            reader.ReadID("Target1EntityID", ref this.target1EntityID);
            reader.ReadID("Target2ExternalID", ref this.target2ExternalID);
            reader.ReadID("Target2EntityID", ref this.target2EntityID);

            reader.ReadBoolean("IsLackOfSeparation", ref this.isLackOfSeparation);
            // When "Clearance1" is missing, the value is read from "SeparationDistance1" instead;
            // the same fallback holds for clearance 2.
            if (!reader.ReadDouble("Clearance1", ref this.clearance1))
                reader.ReadDouble("SeparationDistance1", ref this.clearance1);
            if (!reader.ReadDouble("Clearance2", ref this.clearance2))
                reader.ReadDouble("SeparationDistance2", ref this.clearance2);
            // When the keys are missing, IsAllModelTarget, Insulation and ResistCover default to
            // true rather than to the field's false.
            bool isAllModelTarget = false;
            if (reader.ReadBoolean("IsAllModelTarget", ref isAllModelTarget))
                this.isAllModelTarget = isAllModelTarget;
            else
                this.isAllModelTarget = true;
            bool insulation = false;
            if (reader.ReadBoolean("Insulation", ref insulation))
                this.insulation = insulation;
            else
                this.insulation = true;
            bool resistCover = false;
            if (reader.ReadBoolean("ResistCover", ref resistCover))
                this.resistCover = resistCover;
            else
                this.resistCover = true;

            reader.ReadBoolean("BeamPenetrationArea", ref this.beamPenetrationArea);
            reader.ReadPoint("CrossPoint", ref this.crossPoint);
            bool isPolylines = false;
            // A false or missing "Polys" leaves polylines null. Then ReCreateProc and the amount
            // methods place CrossPoint directly instead of through GetRange.
            reader.ReadBoolean("Polys", ref isPolylines);
            if (!isPolylines)
            {
                this.polylines = null;
            }
            else
            {
                this.polylines = new List<PointArray>();
                int count1 = 0;
                reader.ReadInt32("Polys.Count", ref count1);
                for (int i = 0; i < count1; i++)
                {
                    PointArray pointArray = new PointArray();
                    // Keys nest as "Polys.{i}.Count" and "Polys.{i}.{j}". For example, the fourth
                    // point of the first array is "Polys.0.3".
                    string text = string.Format("Polys.{0}.", i);
                    int count2 = 0;
                    reader.ReadInt32(text + "Count", ref count2);
                    for (int j = 0; j < count2; j++)
                    {
                        Point point = new Point();
                        reader.ReadPoint(text + j, ref point);
                        pointArray.Add(point);
                    }
                    this.polylines.Add(pointArray);
                }
            }

            reader.ReadBoolean("AmountEnable", ref this.amountEnable);
            reader.ReadInt32("AmountPlus", ref this.amountPlus);
            reader.ReadInt32("AmountMinus", ref this.amountMinus);

            {
                reader.ReadInt16("PenColor", ref this.penColor);
                reader.ReadInt16("PenWidth", ref this.penWidth);
                reader.ReadInt16("PenPattern", ref this.penPattern);

                // When "CGColor" is missing, the shading colour is derived from the pen colour
                // index through the application colour table. An index the table rejects gives 0.
                if (!reader.ReadUInt32("CGColor", ref this.cgColor))
                {
                    int penColor = this.penColor;
                    // The index is checked first because Application.Colors is indexed by it
                    // directly.
                    if (Application.Colors.IsEnableIndex(penColor))
                    {
                        int colorIndex = this.penColor;
                        Colors.ColorItem color = Application.Colors[colorIndex];
                        this.cgColor = (uint)color.Color.ToArgb();
                    }
                    else
                        this.cgColor = 0;
                }
            }
        }
        /// <summary>
        /// ディクショナリに書き出す。
        /// </summary>
        /// <param name="writer">ディクショナリの出力サポーター</param>
        public override void Write(DictionaryWriter writer)
        {
            // Polylines are written as a presence flag, a count, and per array a count plus one
            // point key per point, matching the layout Read expects.
            base.Write(writer);

            writer.WriteInt32("InterferenceNo", this.interferenceNo);
            writer.WriteID("Target1ExternalID", this.target1ExternalID);
            writer.WriteID("Target1EntityID", this.target1EntityID);
            writer.WriteID("Target2ExternalID", this.target2ExternalID);
            writer.WriteID("Target2EntityID", this.target2EntityID);

            writer.WriteBoolean("IsLackOfSeparation", this.isLackOfSeparation);
            writer.WriteDouble("Clearance1", this.clearance1);
            writer.WriteDouble("Clearance2", this.clearance2);
            writer.WriteBoolean("IsAllModelTarget", this.isAllModelTarget);
            writer.WriteBoolean("Insulation", this.insulation);
            writer.WriteBoolean("ResistCover", this.resistCover);

            writer.WriteBoolean("BeamPenetrationArea", this.beamPenetrationArea);

            writer.WritePoint("CrossPoint", this.crossPoint);
            {
                // The flag is false for a null list. An empty list is written as true with
                // "Polys.Count" 0 and reads back as an empty list.
                writer.WriteBoolean("Polys", this.polylines != null);
                if (this.polylines != null)
                {
                    {
                        string text = "Polys.Count";
                        writer.WriteInt32(text, this.polylines.Count);
                    }
                    for (int i = 0; i < this.polylines.Count; i++)
                    {
                        string text = string.Format("Polys.{0}.", i);
                        writer.WriteInt32(text + "Count", this.polylines[i].Count);
                        for (int j = 0; j < this.polylines[i].Count; j++)
                        {
                            Point p = this.polylines[i][j];
                            writer.WritePoint(text + j, p);
                        }
                    }
                }
            }
            writer.WriteBoolean("AmountEnable", this.amountEnable);
            writer.WriteInt32("AmountPlus", this.amountPlus);
            writer.WriteInt32("AmountMinus", this.amountMinus);
            {
                writer.WriteInt16("PenColor", this.penColor);
                writer.WriteInt16("PenWidth", this.penWidth);
                writer.WriteInt16("PenPattern", this.penPattern);
                // CGColor is written as a 32-bit value. On reading, the stored value replaces the
                // colour derived from the pen.
                writer.WriteUInt32("CGColor", this.cgColor);
            }
        }
        #endregion//ディクショナリ

        #region 出力
        /// <summary>
        /// プリミティブを返す。
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
        {
            // Only the AutoCAD balloon type in plan display mode exports anything; any other
            // setting returns null.
            if (Application.InterferenceSettings.MarkBalloonType != InterferenceSettings.MarkBalloonTypes.AutoCAD)
                return null;
            if (Application.InterferenceSettings.MarkShowType != InterferenceSettings.MarkShowTypes.Plan)
                return null;

            // 基本
            ExportPrimitives primitives = this.CreateBasicExportPrimitives(drawingSurface);
            if (primitives == null)
                return null;

            double scaling = 1.0;
            // In a viewport, sizes given in paper units are divided by the base viewport
            // scale so the exported mark keeps its printed size.
            if (drawingSurface.Type == DrawingSurfaceType.Viewport)
            {
                if (drawingSurface.BaseViewport != null)
                    scaling = scaling / drawingSurface.BaseViewport.Scale;
            }

            Point p0 = new Point();
            // Settings are in paper units. Dividing by TransformScale gives model units: width 4,
            // height 6 and scale 0.01 give corners (200, 600) and (-200, 600) before rotation.
            p0.X = Application.InterferenceSettings.MarkArrowWidth / drawingSurface.TransformScale * scaling * 0.5;
            p0.Y = Application.InterferenceSettings.MarkArrowHeight / drawingSurface.TransformScale * scaling;
            // TransformReverseMatrix turns the offsets back into model orientation, so the
            // triangle stands upright on the output sheet.
            p0 *= drawingSurface.TransformReverseMatrix;

            Point p1 = new Point();
            p1.X = Application.InterferenceSettings.MarkArrowWidth / drawingSurface.TransformScale * scaling * -0.5;
            p1.Y = Application.InterferenceSettings.MarkArrowHeight / drawingSurface.TransformScale * scaling;
            p1 *= drawingSurface.TransformReverseMatrix;

            // The closed triangle has its apex at the cross point and its base corners at
            // CrossPoint plus p0 and p1.
            Polyline polyline = new Polyline();
            Point a = this.CrossPoint;
            polyline.Points.Add(a);
            Point b = this.CrossPoint + p0;
            polyline.Points.Add(b);
            Point c = this.CrossPoint + p1;
            polyline.Points.Add(c);
            polyline.Closed = true;
            primitives.Add(polyline);

            Setting setting = new Setting();
            setting.FamilyName = "Arial";
            setting.Scaling = false;
            // Text size uses the same paper-to-model conversion as the triangle, so both keep
            // their proportions at any drawing scale.
            setting.Size = (double)Application.InterferenceSettings.MarkTextSize / drawingSurface.TransformScale * scaling;
            setting.Magnification = 1;
            setting.Position = Alignment.Top;
            setting.String = this.interferenceNo.ToString();
            Text text = new Text();
            text.Setting = setting;
            text.Vector = Point.XVector;
            text.Normal = Point.ZVector;
            Matrix matrix = drawingSurface.TransformReverseMatrix;
            // Rotating by the reverse matrix aligns the text with the triangle's rotated base.
            text.Rotate(matrix);
            Point d = polyline.Points[1];
            Point t = polyline.Points[2];
            // The number is centred on the triangle's top edge and hangs down from it through
            // Top alignment.
            Point p = (d + t) * 0.5;
            text.Point = p;
            primitives.Add(text);
            return primitives;
        }
        #endregion//出力

        #region パラメータ
        /// <summary>
        /// パラメータを返す。
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="value">名前で示す値</param>
        /// <returns>正しくパラメータを返したならば真</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // Base class parameters take precedence; only names the base class does not handle
            // reach the list below.
            if (base.GetParameter(name, ref value))
                return true;

            // The name is normalised through StringConvert.GetParameterName before matching, while
            // SetParameter matches the name as given.
            string parameterName = StringConvert.GetParameterName(name);
            if (parameterName == "PenColor")
            {
                value = this.PenColor.ToString();
            }
            else if (parameterName == "PenWidth")
            {
                value = this.PenWidth.ToString();
            }
            else if (parameterName == "PenPattern")
            {
                value = this.PenPattern.ToString();
            }
            else if (parameterName == "CGColor")
            {
                value = this.CGColor.ToString();
            }
            else if (parameterName == "InterferenceNo")
            {
                value = this.InterferenceNo.ToString();
            }
            else if (parameterName == "InterferenceAmountPlus")
            {
                value = this.AmountPlus.ToString();
            }
            else if (parameterName == "InterferenceAmountMinus")
            {
                value = this.AmountMinus.ToString();
            }
            else if (parameterName == "InterferenceTarget1Name")
            {
                value = this.Target1Name;
            }
            else if (parameterName == "InterferenceTarget1Layer")
            {
                value = this.Target1Layer;
            }
            else if (parameterName == "InterferenceTarget2Name")
            {
                value = this.Target2Name;
            }
            else if (parameterName == "InterferenceTarget2Layer")
            {
                value = this.Target2Layer;
            }
            else if (parameterName == "InterferenceXPoint")
            {
                value = this.XPoint;
            }
            else if (parameterName == "InterferenceYPoint")
            {
                value = this.YPoint;
            }
            else if (parameterName == "InterferenceZPoint")
            {
                value = this.ZPoint;
            }
            else if (parameterName == "InterferenceTarget1Clearance")
            {
                value = this.Clearance1.ToString();
            }
            else if (parameterName == "InterferenceTarget2Clearance")
            {
                value = this.Clearance2.ToString();
            }
            else if (parameterName == "InterferenceContainsInsulation")
            {
                // Booleans come back as .NET's "True" or "False", and doubles through default
                // ToString formatting.
                value = this.Insulation.ToString();
            }
            else if (parameterName == "InterferenceContainsResistCover")
            {
                value = this.ResistCover.ToString();
            }
            else if (parameterName == "InterferenceEnabledSleeve")
            {
                value = this.BeamPenetrationArea.ToString();
            }
            else if (parameterName == "BasePoint")
            {
                // BasePoint returns the cross point, so the text is Point.ToString of CrossPoint.
                Point point = this.BasePoint;
                value = point.ToString();
            }
            else
                return false;

            return true;
        }
        /// <summary>
        /// パラメータを設定。
        /// 不正な値でも設定できるので必要に応じて再取得して使う。
        /// </summary>
        /// <param name="name">名前。</param>
        /// <param name="value">名前で示す正しい値であること。</param>
        /// <returns>正しく設定できたならば真。</returns>
        public override bool SetParameter(string name, string value)
        {
            // Only the pen and CG colour fields are settable. Every interference value is derived
            // by ReCreate, and all of those are read-only in GetPropertyState.
            if (base.SetParameter(name, value))
                return true;

            // No range check is made here, so, as the summary says, callers should read the value
            // back if it matters.
            if (name == "PenColor")
            {
                this.PenColor = StringConvert.ToInt16(value);
            }
            else if (name == "PenWidth")
            {
                this.PenWidth = StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern")
            {
                this.PenPattern = StringConvert.ToInt16(value);
            }
            else if (name == "CGColor")
            {
                this.CGColor = StringConvert.ToUInt32(value);
            }
            else
                return false;
            return true;
        }
        /// <summary>
        /// プロパティIDのコレクションを返す。
        /// </summary>
        /// <param name="arg">引数。</param>
        /// <returns>プロパティのコレクション。</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Entries are appended after the base IDs in a fixed order, which sets the order they
            // are listed in.
            StringCollection collection = base.GetPropertyIDs(arg);

            // Design
            collection.Add("Design.PenColor");
            collection.Add("Design.PenWidth");
            collection.Add("Design.PenPattern");
            collection.Add("Design.CGColor");

            // Interference
            collection.Add("Interference.InterferenceNo");
            collection.Add("Interference.InterferenceTarget1Layer");
            collection.Add("Interference.InterferenceTarget1Name");
            collection.Add("Interference.InterferenceTarget2Layer");
            collection.Add("Interference.InterferenceTarget2Name");
            collection.Add("Interference.InterferenceXPoint");
            collection.Add("Interference.InterferenceYPoint");
            collection.Add("Interference.InterferenceZPoint");

            // The amount rows are listed only after SetAmountProc has enabled amounts, matching
            // the tooltip.
            if (this.AmountEnable)
            {
                collection.Add("Interference.InterferenceAmountPlus");
                collection.Add("Interference.InterferenceAmountMinus");
            }

            // InterferenceSettings
            collection.Add("InterferenceSettings.InterferenceTarget1Clearance");
            collection.Add("InterferenceSettings.InterferenceTarget2Clearance");
            collection.Add("InterferenceSettings.InterferenceContainsInsulation");
            collection.Add("InterferenceSettings.InterferenceContainsResistCover");
            collection.Add("InterferenceSettings.InterferenceEnabledSleeve");

            return collection;
        }
        /// <summary>
        /// プロパティIDに対して文字列プロパティか数値プロパティか
        /// 選択リストを返す。
        /// </summary>
        /// <param name="propertyID">プロパティID。</param>
        /// <returns>プロパティの状態。</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            // Only IDs the base class reports as None are classified here: pen and CG entries
            // become editable, and the interference and settings entries become read-only.
            PropertyState propertyState = base.GetPropertyState(propertyID);
            if (propertyState == PropertyState.None)
            {
                // designParts
                if (propertyID == "Design.PenColor")
                    propertyState = PropertyState.Normal;
                else if (propertyID == "Design.PenWidth")
                    propertyState = PropertyState.Normal;
                else if (propertyID == "Design.PenPattern")
                    propertyState = PropertyState.Normal;
                else if (propertyID == "Design.CGColor")
                    propertyState = PropertyState.Normal;

                // interference
                else if (propertyID == "Interference.InterferenceNo")
                    propertyState = PropertyState.ReadOnly;
                else if (propertyID == "Interference.InterferenceTarget1Layer")
                    propertyState = PropertyState.ReadOnly;
                else if (propertyID == "Interference.InterferenceTarget1Name")
                    propertyState = PropertyState.ReadOnly;
                else if (propertyID == "Interference.InterferenceTarget2Layer")
                    propertyState = PropertyState.ReadOnly;
                else if (propertyID == "Interference.InterferenceTarget2Name")
                    propertyState = PropertyState.ReadOnly;
                else if (propertyID == "Interference.InterferenceXPoint")
                    propertyState = PropertyState.ReadOnly;
                else if (propertyID == "Interference.InterferenceYPoint")
                    propertyState = PropertyState.ReadOnly;
                else if (propertyID == "Interference.InterferenceZPoint")
                    propertyState = PropertyState.ReadOnly;
                else if (propertyID == "Interference.InterferenceAmountPlus")
                    propertyState = PropertyState.ReadOnly;
                else if (propertyID == "Interference.InterferenceAmountMinus")
                    propertyState = PropertyState.ReadOnly;

                // interferenceSettings
                else if (propertyID == "InterferenceSettings.InterferenceTarget1Clearance")
                    propertyState = PropertyState.ReadOnly;
                else if (propertyID == "InterferenceSettings.InterferenceTarget2Clearance")
                    propertyState = PropertyState.ReadOnly;
                else if (propertyID == "InterferenceSettings.InterferenceContainsInsulation")
                    propertyState = PropertyState.ReadOnly;
                else if (propertyID == "InterferenceSettings.InterferenceContainsResistCover")
                    propertyState = PropertyState.ReadOnly;
                else if (propertyID == "InterferenceSettings.InterferenceEnabledSleeve")
                    propertyState = PropertyState.ReadOnly;
            }
            return propertyState;
        }
        #endregion//パラメータ



        /// <summary>
        /// 干渉を再作成する。干渉が残るならば真を返す。
        /// </summary>
        /// <param name="sleeves">スリーブのリスト、nullならば今まで通り探す。</param>
        private bool ReCreateProc(List<ISleeve> sleeves)
        {
            // pts2 stays null unless the sleeve test computes a cross line, so SetCrossLines below
            // clears Polylines in every other case.
            PointArray pts2 = null;

            InterferenceItem item1 = null;
            InterferenceItem item2 = null;

            // 交差する部材
            Entity targetEntity = this.TargetEntity1;
            Entity targetEntity2 = this.TargetEntity2;
            // A missing target, an entity that gives no interference item, or a skip rule all
            // return false, and ReCreate then deletes the mark.
            if (targetEntity != null && targetEntity2 != null)
            {
                item1 = targetEntity.GetInterferenceItem(new double[] { this.Clearance1 }, this.insulation, this.resistCover);
                item2 = targetEntity2.GetInterferenceItem(new double[] { this.Clearance2 }, this.insulation, this.resistCover);

                if (item1 != null && item2 != null)
                {
                    // When target 1 declares the pair skippable, there is no clash.
                    if (targetEntity.IsSkipInterferenceWith(targetEntity2))
                        return false;

                    Point crossPoint = new Point();
                    bool crossLines = false;

                    // Members of the same type are first tested as overlapping duplicates:
                    // matching base points plus a near shape place the mark on them without a
                    // geometric crossing test.
                    if (item1.Entity.GetType() == item2.Entity.GetType())
                    {
                        PointArray basePoints1 = item1.Entity.GetBasePointForOverlapEntity();
                        PointArray basePoints2 = item2.Entity.GetBasePointForOverlapEntity();
                        if (basePoints1.Count == basePoints2.Count)
                        {
                            // A single base point must match. With more points, the first two must
                            // match in either order; for example, A-B against B-A counts, and the
                            // mark goes to the middle of target 1's points.
                            if (basePoints1.Count == 1)
                            {
                                if (basePoints1[0].IsNear(basePoints2[0])
                                    && item1.Entity.IsNearShapeForOverlapEntity(item2.Entity))
                                {
                                    crossPoint = basePoints1[0];
                                    crossLines = true;
                                }
                            }
                            else
                            {
                                bool sameEnds = (basePoints1[0].IsNear(basePoints2[0]) && basePoints1[1].IsNear(basePoints2[1]))
                                    || (basePoints1[1].IsNear(basePoints2[0]) && basePoints1[0].IsNear(basePoints2[1]));
                                if (sameEnds && item1.Entity.IsNearShapeForOverlapEntity(item2.Entity))
                                {
                                    crossPoint = basePoints1.Middle();
                                    crossLines = true;
                                }
                            }
                        }
                    }

                    // allCross marks a crossing wholly inside a sleeve; lackOfSeparation marks a
                    // clearance failure without any crossing.
                    bool allCross = false;
                    bool lackOfSeparation = false;
                    if (crossLines == false)
                    {
                        // When GetCrossPoint finds no crossing, the pair is tested for clearance.
                        // Target 1's clearance failure wins; otherwise target 2's is tried; if
                        // both pass, there is no clash.
                        if (!InterferenceItem.GetCrossPoint(ref item1, ref item2, ref crossPoint))
                        {
                            if (targetEntity.IsSkipInterferenceClearanceWith(targetEntity2))
                                return false;

                            Point allowance1 = new Point();
                            Point allowance2 = new Point();
                            // The failing check's allowance point becomes the mark position,
                            // because no crossing point exists.
                            if (InterferenceItem.ValidateClearance(item1, item2, this.Clearance1, ref allowance1) == false)
                            {
                                lackOfSeparation = true;
                                crossPoint = allowance1;
                            }
                            else if (InterferenceItem.ValidateClearance(item2, item1, this.Clearance2, ref allowance2) == false)
                            {
                                lackOfSeparation = true;
                                crossPoint = allowance2;
                            }
                            else
                                return false;
                        }
                        else if (item1.Entity.EntityType.StartsWith("Facility.") == false
                            || item2.Entity.EntityType.StartsWith("Facility.") == false)
                        {
                            // The sleeve test runs unless both entity types start with
                            // "Facility.", so two facility members always stay a clash.
                            List<ISleeve> sleeves2;
                            // A caller-supplied list is used as given; otherwise sleeves are
                            // searched for each rebuild.
                            if (sleeves != null)
                                sleeves2 = sleeves;
                            else if (this.BeamPenetrationArea)
                            {
                                sleeves2 = new List<ISleeve>();
                                List<DbEntities> list = new List<DbEntities>();
                                // The list holds this drawing's entities followed by each external
                                // reference database's entities, and the document picks sleeves
                                // from them. Keys that do not resolve to an ISleeve are dropped.
                                list.Add(this.FindEntities());

                                foreach (ValleLia.Databases.ExternalReferenceDatabases.Item item in this.Database.ExternalReferenceDatabases)
                                {
                                    DbEntities entities = item.Database.FindEntities();
                                    list.Add(entities);
                                }

                                foreach (EntityKey key in this.Database.Document.GetSleevesForInterferenceBeamPenetrationArea(list))
                                {
                                    ISleeve sleeve = this.FindEntity(key.ExternalID, key.EntityID) as ISleeve;
                                    if (sleeve != null)
                                        sleeves2.Add(sleeve);
                                }
                            }
                            else
                            {
                                sleeves2 = new List<ISleeve>();
                                // Without beam-penetration mode, every entity matched by
                                // FindEntitiesBySleeve is taken as a sleeve.
                                foreach (DbEntity entity in this.FindEntities(new FindEntitiesBySleeve()).Values)
                                {
                                    sleeves2.Add(entity as ISleeve);
                                }
                            }

                            // The cheap point test runs first. The full cross line is computed
                            // only when some sleeve contains the cross point.
                            bool inSleeve = false;
                            foreach (ISleeve sleeve2 in sleeves2)
                            {
                                if (sleeve2.SleeveContains(crossPoint))
                                {
                                    inSleeve = true;
                                    break;
                                }
                            }
                            if (inSleeve)
                            {
                                pts2 = new PointArray();
                                // allCross needs one sleeve that contains the whole cross line. A
                                // line split across two sleeves still counts as a clash.
                                if (InterferenceItem.GetCrossLine(ref item1, ref item2, ref pts2))
                                {
                                    foreach (ISleeve sleeve3 in sleeves2)
                                    {
                                        if (sleeve3.SleeveContains(ref pts2))
                                        {
                                            allCross = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The layer follows the separation flag: "干渉位置(離隔距離)" for clearance failures
                    // and "干渉位置" otherwise. When the layer is not found, LayerID stays as it was.
                    if (this.IsLackOfSeparation != lackOfSeparation)
                    {
                        this.IsLackOfSeparation = lackOfSeparation;
                        ValleLia.Drawing.Layer layer;
                        if (this.IsLackOfSeparation)
                        {
                            string separationLayerName = "干渉位置(離隔距離)";
                            layer = this.Database.Layers.FindLayer(separationLayerName);
                        }
                        else
                        {
                            string layerName = "干渉位置";
                            layer = this.Database.Layers.FindLayer(layerName);
                        }
                        if (layer != null)
                        {
                            this.LayerID = layer.ID;
                        }
                    }
                    // Any geometry rebuild invalidates previous amount input until SetAmountProc
                    // runs again.
                    this.AmountEnable = false;
                    this.SetCrossLines(pts2);
                    // With cross lines present, the mark moves to the middle of the longest
                    // segment (GetRange); otherwise it goes to the point found above.
                    if (this.Polylines == null)
                    {
                        this.CrossPoint = crossPoint;
                    }
                    else
                    {
                        Circle range = this.GetRange();
                        this.CrossPoint = range.Center;
                    }
                    // Only a crossing fully inside a sleeve is dropped; every other path that
                    // reaches this line keeps the mark.
                    return (allCross && !lackOfSeparation) ? false : true;
                }
                return false;
            }
            else
                return false;
        }
        /// <summary>
        /// 干渉量取得。
        /// </summary>
        /// <param name="item1">対象1。</param>
        /// <param name="item2">対象2。</param>
        /// <param name="min">最小。</param>
        /// <param name="max">最大。</param>
        private float GetAmount(InterferenceItem item1, InterferenceItem item2, float min, float max)
        {
            // Bisection stops once the interval is at most 1 wide and returns max, the end that
            // was not proven to cross. Depth grows with log2 of the starting range.
            if (System.Math.Abs(min - max) <= 1)
                return max;

            // With max 21 and item1 clearing item2 once raised about 6.2, the tested offsets go
            // 10.5 (clear), 5.25 (cross), 7.875 (clear), 6.5625 (clear), 5.90625 (cross), and
            // 6.5625 is returned.
            float z = (float)((min + max) * 0.5);
            Point basis = new Point(0, 0, (double)z);
            // When item1's entity sits in an external drawing and has a database, its
            // ExternalBasePoint is subtracted from the offset.
            if (item1.Entity.Database != null)
            {
                if (item1.Entity.ExternalID != 0)
                {
                    Point basis2 = item1.Entity.ExternalBasePoint;
                    basis -= basis2;
                }
            }

            foreach (Primitive primitive in item1.Primitives)
            {
                // Each primitive is cloned before moving, so item1 itself is not shifted by the
                // search.
                Primitive primitive2 = primitive.Clone();
                primitive2.Move(basis);
                InterferenceItem item = new InterferenceItem(item1.Entity, primitive2);
                // Still crossing at offset z means the clear point lies further along, so the
                // search continues between z and max; otherwise it continues between min and z.
                // With a negative max, the same code searches downward.
                if (InterferenceItem.IsCross(ref item, ref item2))
                {
                    return GetAmount(item1, item2, z, max);
                }
            }
            return GetAmount(item1, item2, min, z);
        }
        /// <summary>
        /// 高さ取得。
        /// </summary>
        /// <param name="meshs">メッシュ配列。</param>
        /// <returns>高さ。</returns>
        private float GetHeight(Mesh[] meshs)
        {
            // Returns the Z spread over all vertices of every non-null mesh. Null or empty input,
            // or only null meshes, gives 0.
            if (meshs != null && 0 < meshs.Length)
            {
                float max = 0;
                float min = 0;
                bool seeded = false;
                for (int i = 0; i < meshs.Length; i++)
                {
                    Mesh mesh = meshs[i];
                    if (mesh != null)
                    {
                        // min and max are seeded from the first non-null mesh's first vertex, so Z
                        // values above or below 0 are measured correctly.
                        if (seeded == false)
                        {
                            seeded = true;
                            max = (float)mesh.Vertexs[0].Point.Z;
                            min = (float)mesh.Vertexs[0].Point.Z;
                        }
                        int count = mesh.Vertexs.Count;
                        for (int j = 0; j < count; j++)
                        {
                            float z = (float)mesh.Vertexs[j].Point.Z;
                            if (max < z)
                                max = z;
                            if (min > z)
                                min = z;
                        }
                    }
                }
                // For example, vertex Z values 100, 180 and 250 give 150.
                return max - min;
            }
            return 0;
        }
        /// <summary>
        /// 交線セット。
        /// </summary>
        /// <param name="crossLines">交線がないときはnull。</param>
        public void SetCrossLines(PointArray crossLines)
        {
            // Null input clears Polylines, which makes ReCreateProc place the mark at the found
            // point instead of through GetRange.
            List<PointArray> list = null;
            if (crossLines != null)
            {
                list = new List<PointArray>();

                PointArray array = new PointArray();
                // Points are taken in pairs as segment ends, so a trailing odd point is dropped: 5
                // points keep pairs (0,1) and (2,3).
                for (int i = 1; i < crossLines.Count; i += 2)
                {
                    Point p1 = crossLines[i - 1];
                    Point p2 = crossLines[i];
                    array.Add(p1);
                    array.Add(p2);
                }
                // All segments go into one array, so the list holds exactly one array, which may
                // be empty.
                list.Add(array);
            }
            this.Polylines = list;
        }
        /// <summary>
        /// リストを更新する。
        /// </summary>
        /// <param name="update">リスト再描画を行うかどうか。</param>
        /// <returns>正常に更新できれば真</returns>
        public bool SetList(bool update)
        {
            Entity entity1 = this.TargetEntity1;
            Entity entity2 = this.TargetEntity2;
            // Without a panel nothing is listed and the method reports success, so ReCreate keeps
            // the mark.
            if (this.InterferencePanel != null)
            {
                string target1 = "";
                InterferenceFilterCategory category1 = InterferenceFilterCategory.Otherwise;
                if (entity1 != null)
                {
                    target1 = entity1.GetInterferenceName();
                    category1 = entity1.InterferenceFilterCategory;
                }

                string target2 = "";
                InterferenceFilterCategory category2 = InterferenceFilterCategory.Otherwise;
                if (entity2 != null)
                {
                    target2 = entity2.GetInterferenceName();
                    category2 = entity2.InterferenceFilterCategory;
                }
                // The last argument tells the panel whether both targets share a layer division.
                // The panel's result becomes ReCreate's result, and false leads to deletion.
                bool result = this.InterferencePanel.SetListInterference(update, this.ID, this.InterferenceNo, this.target1ExternalID, this.target1EntityID, this.Target1Layer, target1, this.target2ExternalID, this.target2EntityID, this.Target2Layer, target2, category1, category2, this.IsLackOfSeparation, this.CrossPoint, this.AmountEnable, this.AmountPlus, this.AmountMinus, this.Target1LayerDivision == this.Target2LayerDivision);
                return result;
            }
            return true;
        }
        /// <summary>
        /// 交線の最も長い線分で作成する円を返す。
        /// </summary>
        /// <returns>最も長い線分を直径とする円を返す。</returns>
        public Circle GetRange()
        {
            // Needs a non-null Polylines. With no segment at all, the circle has radius 0 and is
            // centred at the origin.
            double distance = 0.0;
            Point s = new Point();
            Point e = new Point();
            for (int i = 0; i < this.polylines.Count; i++)
            {
                for (int j = 1; j < this.polylines[i].Count; j += 2)
                {
                    Point ep1 = this.polylines[i][j - 1];
                    Point ep2 = this.polylines[i][j];
                    // Segments are the same endpoint pairs SetCrossLines stores. Segments
                    // (0,0,0)-(100,0,0) and (0,0,0)-(0,300,0) give centre (0,150,0) and radius
                    // 150.
                    double d = ep1.Distance(ep2);
                    if (distance < d)
                    {
                        s = ep1;
                        e = ep2;
                        distance = d;
                    }
                }
            }
            Circle range = new Circle();
            range.Vector = Point.XVector;
            range.Normal = Point.ZVector;
            range.Radius = distance * 0.5;
            Point center = (s + e) / 2.0;
            range.Center = center;
            return range;
        }
        /// <summary>
        /// 再作成を行う。
        /// </summary>
        /// <param name="update">リスト再描画を行うかどうか。</param>
        /// <param name="sleeves">スリーブのリスト、nullならば今まで通り探す。</param>
        /// <returns>正しく再作成できたならば真</returns>
        public bool ReCreate(bool update, List<ISleeve> sleeves)
        {
            bool result = false;
            // SetList runs only while the clash remains. Its failure is handled like a vanished
            // clash.
            if (this.ReCreateProc(sleeves))
            {
                result = this.SetList(update);
            }
            if (result == false)
            {
                if (this.InterferencePanel != null)
                {
                    this.InterferencePanel.RemoveInterference(this.Target1ExternalID, this.Target1EntityID, this.Target2ExternalID, this.Target2EntityID);
                }
                // Clearing both IDs first makes IsDraw return false and makes
                // RemoveToDatabaseEvent skip a second panel removal for the row removed just
                // above.
                this.Target1EntityID = 0;
                this.Target2EntityID = 0;
                this.Delete();
            }
            return result;
        }
        /// <summary>
        /// 再作成を行う。
        /// </summary>
        /// <param name="update">リスト再描画を行うかどうか。</param>
        public void ReCreate(bool update)
        {
            // Passing null makes ReCreateProc search sleeves itself.
            this.ReCreate(update, null);
        }
        /// <summary>
        /// 干渉量取得。
        /// </summary>
        public void SetAmountProc()
        {
            InterferenceItem item1 = null;
            InterferenceItem item2 = null;

            // 交差する部材
            Entity targetEntity = this.TargetEntity1;
            Entity targetEntity2 = this.TargetEntity2;
            if (targetEntity != null && targetEntity2 != null)
            {
                // Null clearances mean the amount search works on the bare member shapes, without
                // clearance offsets.
                item1 = targetEntity.GetInterferenceItem(null, this.insulation, this.resistCover);
                item2 = targetEntity2.GetInterferenceItem(null, this.insulation, this.resistCover);
                if (item1 != null && item2 != null)
                {
                    // A clearance failure has no crossing to measure, so both amounts are recorded
                    // as 0 but still shown.
                    if (this.IsLackOfSeparation)
                    {
                        this.AmountPlus = 0;
                        this.AmountMinus = 0;
                        this.AmountEnable = true;
                        this.SetList(true);
                    }
                    else
                    {
                        // Without stored cross lines, they are computed now and the mark moves to
                        // the middle of the longest segment.
                        if (this.Polylines == null)
                        {
                            PointArray pts = new PointArray();
                            InterferenceItem.GetCrossLine(ref item1, ref item2, ref pts);
                            this.SetCrossLines(pts);
                            Circle range = this.GetRange();
                            this.CrossPoint = range.Center;
                        }

                        // The search ranges across both members' full heights plus 1. For example,
                        // heights 10 and 10 give a range of 21.
                        float height1 = this.GetHeight(item1.Meshs);
                        float height2 = this.GetHeight(item2.Meshs);
                        if (height1 > 0 && height2 > 0)
                        {
                            float max = (float)(height2 + height1 + 1);
                            // Truncating toward zero and then adding 1 rounds upward: a bound of
                            // 6.5625 gives AmountPlus 7.
                            this.AmountPlus = (int)this.GetAmount(item1, item2, 0, max) + 1;
                            // The downward bound is negative: -6.5625 truncates to -6, so
                            // AmountMinus becomes 1 - (-6) = 7.
                            this.AmountMinus = 1 - (int)(this.GetAmount(item1, item2, 0, -max));
                            this.AmountEnable = true;
                            this.SetList(true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 避けるべき干渉量（マイナス）を取得します。
        /// </summary>
        /// <returns>干渉量</returns>
        public int GetAvoidingInterferenceAmountMinus()
        {
            InterferenceItem item1 = null;
            InterferenceItem item2 = null;
            // 交差する部材
            Entity targetEntity = this.TargetEntity1;
            Entity targetEntity2 = this.TargetEntity2;
            if (targetEntity != null && targetEntity2 != null)
            {
                item1 = targetEntity.GetInterferenceItem(null, this.insulation, this.resistCover);
                item2 = targetEntity2.GetInterferenceItem(null, this.insulation, this.resistCover);
                if (item1 != null && item2 != null)
                {
                    if (this.Polylines == null)
                    {
                        PointArray pts = new PointArray();
                        InterferenceItem.GetCrossLine(ref item1, ref item2, ref pts);
                        this.SetCrossLines(pts);
                        Circle range = this.GetRange();
                        this.CrossPoint = range.Center;
                    }

                    float height1 = this.GetHeight(item1.Meshs);
                    float height2 = this.GetHeight(item2.Meshs);
                    if (height1 > 0 && height2 > 0)
                    {
                        // Only the downward search is run here, over the same height-based range
                        // as SetAmountProc but with the sign reversed.
                        float min = -(float)(height2 + height1 + 1);
                        if (this.IsLackOfSeparation)
                        {
                            // In the clearance-failure case, item1's primitives are moved up by
                            // Clearance1 in place before the search, and (int)Clearance1 is
                            // subtracted from the result.
                            foreach (Primitive primitive in item1.Primitives)
                            {
                                Point basis = new Point(0, 0, this.Clearance1);
                                primitive.Move(basis);
                            }
                            // For example, heights 100 and 50 give min -151. A bound of -80.4
                            // gives 1 - (-80) = 81, and a clearance of 25 then gives 56.
                            return 1 - (int)this.GetAmount(item1, item2, 0, min) - (int)this.Clearance1;
                        }
                        else
                        {
                            return 1 - (int)this.GetAmount(item1, item2, 0, min);
                        }
                    }
                }
            }
            // Missing targets or items, or a zero height, give 0.
            return 0;
        }
        /// <summary>
        /// クローン。
        /// </summary>
        /// <returns></returns>
        public override DbEntity Clone()
        {
            Interference entity = new Interference();
            // Copy fills the clone's fields directly, so no Backup is taken for it.
            entity.Copy(this);
            return entity;
        }
        /// <summary>
        /// コピー。
        /// </summary>
        /// <param name="sourceEntity">コピーしたいエンティティ。</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Fields are assigned directly, bypassing the setters, so copying records no undo
            // steps. pinHide is not copied and stays false from the constructor.
            base.Copy(sourceEntity);
            Interference entity = sourceEntity as Interference;
            if (entity != null)
            {
                this.target1ExternalID = entity.target1ExternalID;
                this.target1EntityID = entity.target1EntityID;
                this.target2ExternalID = entity.target2ExternalID;
                this.target2EntityID = entity.target2EntityID;
                this.isLackOfSeparation = entity.isLackOfSeparation;
                this.clearance1 = entity.clearance1;
                this.clearance2 = entity.clearance2;
                this.crossPoint = entity.crossPoint;
                this.interferenceNo = entity.interferenceNo;
                this.isAllModelTarget = entity.isAllModelTarget;
                this.insulation = entity.insulation;
                this.resistCover = entity.resistCover;
                this.beamPenetrationArea = entity.beamPenetrationArea;
                this.amountEnable = entity.amountEnable;
                this.amountPlus = entity.amountPlus;
                this.amountMinus = entity.amountMinus;
                // A new list is built, so adding or removing arrays on the copy leaves the
                // source's list as it was.
                this.polylines = null;
                if (entity.polylines != null)
                {
                    this.polylines = new List<PointArray>();
                    for (int i = 0; i < entity.polylines.Count; i++)
                    {
                        this.polylines.Add(entity.polylines[i]);
                    }
                }
                // Colours are copied as stored, so the copy does not derive CGColor from the pen
                // as Read does.
                this.cgColor = entity.cgColor;
                this.penColor = entity.penColor;
                this.penWidth = entity.penWidth;
                this.penPattern = entity.penPattern;
            }
        }
        #region IDeleteRange メンバー
        void IDeleteRange.DeleteRange(DeleteRangeArg arg)
        {
            // Marks without both targets are never reported to range deletion.
            if (this.Target1EntityID != 0 && this.Target2EntityID != 0)
            {
                // A mark is never cut in pieces. Erasing a range that reaches it removes the whole
                // mark (the command deletes the entities reported as Target); moving or copying
                // a range leaves it.
                if (arg.Mode == DeleteRangeArg.MovementMode.Erase)
                {
                    arg.Target = true;
                }
            }
        }
        #endregion//IDeleteRange メンバー
    }
}
