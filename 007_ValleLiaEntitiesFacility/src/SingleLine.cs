/*
 * Represents a single-line diagram element that owns little geometry of its own and takes most of
 * its data from the entities listed in OnLineIDs. It stores a small amount of its own state: the
 * symbol code and its mode, the vector, the conversion-length mode, per-view mark offsets and the
 * mark-hide flag. Most overridden attribute getters scan OnLineIDs through FindEntity: the first
 * entity whose IsRoute() is true decides the value, otherwise the last non-route entity found
 * does. Most setters push the value to every listed entity. StartPoint and EndPoint come from the
 * chained items' center points, and BasePoint, Length, Height and the floor names are derived from
 * them or from the route entities' named parameters.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    /// <summary>単線図要素クラスです。</summary>
    [Serializable]
    public partial class SingleLine : FacilityEntity, IRoute
    {
        /// <summary>配管開始から終了の移動量</summary>
        private Math.Point vector;
        /// <summary>本体を構成するルート軸線ID</summary>
        private List<uint> onLineIDs;
        /// <summary>記号部品表記モード</summary>
        private bool codePartsPathMode;
        /// <summary>記号部品パス</summary>
        private string code;
        /// <summary>換算長モードを取得するか値</summary>
        private bool centerLineMode;
        /// <summary>単線図記号オフセット(ビュー, オフセット)</summary>
        private Dictionary<uint, Math.Point> singleMarkOffsets;
        /// <summary>マーク非表示</summary>
        private bool markHide;
        /// <summary>マーク非表示ビューリスト</summary>
        private List<uint> markHideViewIDs;

        /// <summary>インスタンスを初期化します。</summary>
        public SingleLine()
            : base()
        {
        }

        /// <summary>記号部品表記モードを取得します。</summary>
        public bool CodePartsPathMode
        {
            get { return this.codePartsPathMode; }
            set
            {
                // Backup runs only when the value really differs, so assigning the current value
                // again leaves the field and the Backup call untouched; the other simple setters
                // in this class follow the same rule.
                if (this.codePartsPathMode != value)
                {
                    this.Backup();
                    this.codePartsPathMode = value;
                }
            }
        }

        /// <summary>単線図記号オフセットを取得または設定します。</summary>
        public Dictionary<uint, Math.Point> SingleMarkOffsets { get { return this.singleMarkOffsets; } set { if (this.singleMarkOffsets != value) { this.Backup(); this.singleMarkOffsets = value; } } }

        /// <summary>単線図記号オフセットを取得します。</summary>
        /// <param name="viewID">図面要素ビューID</param>
        public Math.Point get_SingleMarkOffset(uint viewID)
        {
            // A missing dictionary and a missing view entry both give Math.Point.Empty, so a
            // caller cannot tell an offset stored as Empty from no entry at all.
            if (this.singleMarkOffsets != null && this.singleMarkOffsets.ContainsKey(viewID))
            {
                return this.singleMarkOffsets[viewID];
            }
            return Math.Point.Empty;
        }

        /// <summary>単線図記号オフセットを設定します。</summary>
        /// <param name="viewID">図面要素ビューID</param>
        /// <param name="offset">オフセット(mm)</param>
        public void set_SingleMarkOffset(uint viewID, Math.Point offset)
        {
            // Returns before Backup when this view already holds an offset equal to the new one
            // under the == operator, so a repeated set is a no-op.
            if (this.singleMarkOffsets != null && this.singleMarkOffsets.ContainsKey(viewID) && this.singleMarkOffsets[viewID] == offset)
            {
                return;
            }
            // Backup is taken before the dictionary is created on demand, so even the first offset
            // stored on an entity goes through Backup.
            this.Backup();
            if (singleMarkOffsets == null) singleMarkOffsets = new Dictionary<uint, Math.Point>();
            // The indexer adds a new entry for an unseen view or overwrites the existing one.
            this.singleMarkOffsets[viewID] = offset;
        }

        /// <summary>換算長モードを取得または設定します。</summary>
        public bool CenterLineMode
        {
            get { return this.centerLineMode; }
            set
            {
                // Only a real change does anything; setting the mode to its current value does not
                // reapply the pen settings below.
                if (this.centerLineMode != value)
                {
                    this.Backup();
                    this.centerLineMode = value;
                    // Turning the mode on copies width, pattern and color from the database's
                    // PipeCenterLine settings. PenWidth and PenPattern are overridden below and
                    // forward to every on-line entity. Turning the mode off leaves the current pen
                    // values as they are.
                    if (value == true)
                    {
                        this.PenWidth = this.Database.PipeCenterLine.PenWidth;
                        this.PenPattern = this.Database.PipeCenterLine.PenPattern;
                        this.PenColor = this.Database.PipeCenterLine.PenColor;
                    }
                }
            }
        }

        /// <summary>記号部品パスを取得または設定します。</summary>
        public string Code { get { return this.code; } set { if (this.code != value) { this.Backup(); this.code = value; } } }

        /// <summary>配管開始点から終了点への移動量を取得または設定します。</summary>
        public Math.Point Vector { get { return this.vector; } set { if (this.vector != value) { this.Backup(); this.vector = value; } } }

        /// <summary>代表点を取得します。</summary>
        public override Math.Point BasePoint
        {
            get
            {
                // The OnLineIDs getter creates an empty list when none is stored, so the count
                // test is what decides here. For example, start (0,0,0) and end (1000,0,200) give
                // (500,0,100). With no IDs the result is Empty even if chained items exist.
                if (this.OnLineIDs != null && this.OnLineIDs.Count > 0)
                {
                    return (this.StartPoint + this.EndPoint) * 0.5;
                }
                return Math.Point.Empty;
            }
        }

        /// <summary>本体を構成するルート軸線IDリストを取得または設定します。</summary>
        public List<uint> OnLineIDs { get { if (onLineIDs == null) onLineIDs = new List<uint>(); return this.onLineIDs; } set { if (this.onLineIDs != value) { this.Backup(); this.onLineIDs = value; } } }

        /// <summary>配管用途IDを取得または設定します。</summary>
        public override uint PurposeID
        {
            set
            {
                // Only a changed ID is processed. There is no getter override, so reads use the
                // base implementation, which works with the purposeID field assigned here.
                if (this.purposeID != value)
                {
                    this.Backup();
                    this.purposeID = value;

                    // GetPurpose is called after the new ID is stored. When it returns null, Code
                    // and CodePartsPathMode keep their previous values.
                    Purpose purpose = GetPurpose();
                    if (purpose != null)
                    {
                        // A quoting purpose stores note text as Code with path mode off; any other
                        // purpose stores its parts path with path mode on. GetSymbolPartsPath
                        // builds a path only in the second case. Each property setter here takes
                        // its own Backup if its value changes.
                        if (purpose.QuoteCode == true)
                        {
                            this.CodePartsPathMode = false;
                            this.Code = purpose.GetNoteTextCode();
                        }
                        else
                        {
                            this.CodePartsPathMode = true;
                            this.Code = purpose.CodePartsPath;
                        }
                    }

                    // The new ID is copied to every listed entity that resolves to a
                    // FacilityEntity. IDs that FindEntity cannot resolve, or that are not
                    // FacilityEntity, are skipped silently.
                    if (this.OnLineIDs != null)
                    {
                        for (int i = 0; i < this.OnLineIDs.Count; i++)
                        {
                            FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                            if (fe != null)
                            {
                                fe.PurposeID = value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>配管開始点を取得します。</summary>
        /// <returns>配管開始点</returns>
        public virtual Math.Point StartPoint
        {
            get
            {
                // Both endpoints are Empty when the chained item is absent, which also feeds
                // BasePoint.
                ValleLia.Entities.FacilityItems.ChainedItem chainedItem1 = this.GetChainedItem1();
                if (chainedItem1 != null)
                {
                    return chainedItem1.CenterPoint;
                }
                return Math.Point.Empty;
            }
        }

        /// <summary>配管終了点を取得します。</summary>
        /// <returns>配管終了点</returns>
        public virtual Math.Point EndPoint
        {
            get
            {
                ValleLia.Entities.FacilityItems.ChainedItem chainedItem2 = this.GetChainedItem2();
                if (chainedItem2 != null)
                {
                    return chainedItem2.CenterPoint;
                }
                return Math.Point.Empty;
            }
        }

        /// <summary>断熱付加情報を取得または設定します。</summary>
        /// <remarks>
        /// 断熱付加情報とは、断熱付加情報を表わすフラグです。
        /// true　は付加を表わし、false　は非付加を表わします。
        /// </remarks>
        public override bool InsulationFlag
        {
            get
            {
                // A route entity short-circuits the scan. Otherwise the value of the last
                // non-route entity found is kept. For example, [fitting true, route false] gives
                // false regardless of order, [fitting true, fitting false] gives false, and an
                // empty list gives false.
                if (this.OnLineIDs != null)
                {
                    bool insulationFlag = false;
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            if (fe.IsRoute() == true)
                            {
                                return fe.InsulationFlag;
                            }
                            insulationFlag = fe.InsulationFlag;
                        }
                    }
                    return insulationFlag;
                }
                return false;
            }
            set
            {
                // Writes every resolvable entity without a change test and without a Backup on
                // this object.
                if (this.OnLineIDs != null)
                {
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            fe.InsulationFlag = value;
                        }
                    }
                }
            }
        }

        /// <summary>自動断熱付加情報を取得または設定します。</summary>
        /// <remarks>
        /// 自動断熱付加情報とは、自動断熱付加情報を表わすフラグです。
        /// true　は付加を表わし、false　は非付加を表わします。
        /// </remarks>
        public override bool IsAutoInsulation
        {
            get
            {
                // Same scan as InsulationFlag: the first route entity wins, then the last
                // non-route entity, and false when nothing resolves.
                if (this.OnLineIDs != null)
                {
                    bool isAutoInsulation = false;
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            if (fe.IsRoute() == true)
                            {
                                return fe.IsAutoInsulation;
                            }
                            isAutoInsulation = fe.IsAutoInsulation;
                        }
                    }
                    return isAutoInsulation;
                }
                return false;
            }
            set
            {
                // The value is written to every resolvable listed entity, with no change test on
                // this object.
                if (this.OnLineIDs != null)
                {
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            fe.IsAutoInsulation = value;
                        }
                    }
                }
            }
        }

        /// <summary>断熱図示なしを取得または設定します。</summary>
        /// <remarks>
        /// 断熱図示なしとは、断熱図示なしを表わすフラグです。
        /// true　は付加を表わし、false　は非付加を表わします。
        /// </remarks>
        public override bool InsulationBasicNotDisp
        {
            get
            {
                // Same first-route, else last-non-route scan, defaulting to false.
                if (this.OnLineIDs != null)
                {
                    bool insulationBasicNotDisp = false;
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            if (fe.IsRoute() == true)
                            {
                                return fe.InsulationBasicNotDisp;
                            }
                            insulationBasicNotDisp = fe.InsulationBasicNotDisp;
                        }
                    }
                    return insulationBasicNotDisp;
                }
                return false;
            }
            set
            {
                // Pushed to each listed entity; nothing is stored on this object.
                if (this.OnLineIDs != null)
                {
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            fe.InsulationBasicNotDisp = value;
                        }
                    }
                }
            }
        }

        /// <summary>保温厚を取得または設定します</summary>
        public override double InsulationThickness
        {
            get
            {
                if (this.OnLineIDs != null)
                {
                    // For example, two non-route entities with 25 and 40 and no route give 40;
                    // adding a route with 50 anywhere in the list gives 50.
                    double insulationThickness = 0.0;
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            if (fe.IsRoute() == true)
                            {
                                return fe.InsulationThickness;
                            }
                            insulationThickness = fe.InsulationThickness;
                        }
                    }
                    return insulationThickness;
                }
                return 0.0;
            }
            set
            {
                // Every resolvable entity receives the same thickness, including non-route
                // entities.
                if (this.OnLineIDs != null)
                {
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            fe.InsulationThickness = value;
                        }
                    }
                }
            }
        }

        /// <summary>単線図用線幅を取得または設定します。</summary>
        public override short SinglePenWidth
        {
            get
            {
                // The getter ignores this object's own singlePenWidth field and reports the
                // on-line entities' value, or 0 when none resolves.
                if (this.OnLineIDs != null)
                {
                    short singlePenWidth = 0;
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            if (fe.IsRoute() == true)
                            {
                                return fe.SinglePenWidth;
                            }
                            singlePenWidth = fe.SinglePenWidth;
                        }
                    }
                    return singlePenWidth;
                }
                return 0;
            }
            set
            {
                // Unlike the insulation setters, this setter also stores the value in this
                // object's field with a Backup, and then pushes it to each listed entity even when
                // the field was already equal.
                if (this.singlePenWidth != value)
                {
                    this.Backup();
                    this.singlePenWidth = value;
                }
                if (this.OnLineIDs != null)
                {
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            fe.SinglePenWidth = value;
                        }
                    }
                }
            }
        }

        /// <summary>単線図用線種を取得または設定します。</summary>
        public override short SinglePenPattern
        {
            get
            {
                // Same scan as SinglePenWidth, defaulting to 0.
                if (this.OnLineIDs != null)
                {
                    short singlePenPattern = 0;
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            if (fe.IsRoute() == true)
                            {
                                return fe.SinglePenPattern;
                            }
                            singlePenPattern = fe.SinglePenPattern;
                        }
                    }
                    return singlePenPattern;
                }
                return 0;
            }
            set
            {
                // The value is stored locally when it changes, then forwarded to every listed
                // entity unconditionally.
                if (this.singlePenPattern != value)
                {
                    this.Backup();
                    this.singlePenPattern = value;
                }
                if (this.OnLineIDs != null)
                {
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            fe.SinglePenPattern = value;
                        }
                    }
                }
            }
        }

        /// <summary>配管軸線・記号用線幅を取得または設定します。</summary>
        public override short PenWidth
        {
            get
            {
                // Reports the representative on-line entity's width rather than a value held by
                // this object.
                if (this.OnLineIDs != null)
                {
                    short penWidth = 0;
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            if (fe.IsRoute() == true)
                            {
                                return fe.PenWidth;
                            }
                            penWidth = fe.PenWidth;
                        }
                    }
                    return penWidth;
                }
                return 0;
            }
            set
            {
                // The change test uses the aggregated getter. If the route entity already has the
                // new width, nothing is forwarded, even when other entities differ. For example,
                // route 3 and fitting 5, set to 3: the fitting stays 5. CenterLineMode relies on
                // this setter.
                if (this.OnLineIDs != null && this.PenWidth != value)
                {
                    this.Backup();
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            fe.PenWidth = value;
                        }
                    }
                }
            }
        }

        /// <summary>配管軸線・記号用線種を取得または設定します。</summary>
        public override short PenPattern
        {
            get
            {
                // Same scan as PenWidth, defaulting to 0.
                if (this.OnLineIDs != null)
                {
                    short penPattern = 0;
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            if (fe.IsRoute() == true)
                            {
                                return fe.PenPattern;
                            }
                            penPattern = fe.PenPattern;
                        }
                    }
                    return penPattern;
                }
                return 0;
            }
            set
            {
                // As with PenWidth, the comparison is against the representative value only, so a
                // match with the route entity skips the whole propagation.
                if (this.OnLineIDs != null && this.PenPattern != value)
                {
                    this.Backup();
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            fe.PenPattern = value;
                        }
                    }
                }
            }
        }

        /// <summary>行先を取得または設定します。</summary>
        public override string Destination
        {
            get
            {
                if (this.OnLineIDs != null)
                {
                    // An empty string, not null, is returned when no entity resolves or the list
                    // is empty.
                    string destination = "";
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            if (fe.IsRoute() == true)
                            {
                                return fe.Destination;
                            }
                            destination = fe.Destination;
                        }
                    }
                    return destination;
                }
                return "";
            }
            set
            {
                // Compared against the aggregated Destination, so assigning the value the route
                // already reports changes no entity.
                if (this.OnLineIDs != null && this.Destination != value)
                {
                    this.Backup();
                    for (int i = 0; i < this.OnLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                        if (fe != null)
                        {
                            fe.Destination = value;
                        }
                    }
                }
            }
        }

        /// <summary>呼び方を取得します。</summary>
        public override string Appellation
        {
            get
            {
                // The double-route entity, when GetDoubleRoute finds one, takes precedence over
                // this object's own base value; the two name properties below follow the same
                // rule.
                ValleLia.Entities.Facility.FacilityEntity fe = this.GetDoubleRoute();
                if (fe != null)
                {
                    return fe.Appellation;
                }
                return base.Appellation;
            }
        }

        /// <summary>部品表検索用名称1を取得します。</summary>
        public override string PartsSearchName1
        {
            get
            {
                // The double route is looked up again on each read, so the result follows the
                // current link.
                ValleLia.Entities.Facility.FacilityEntity fe = this.GetDoubleRoute();
                if (fe != null)
                {
                    return fe.PartsSearchName1;
                }
                return base.PartsSearchName1;
            }
        }

        /// <summary>部品表検索用名称2を取得します。</summary>
        public override string PartsSearchName2
        {
            get
            {
                // Falls back to the base value when no double route is found.
                ValleLia.Entities.Facility.FacilityEntity fe = this.GetDoubleRoute();
                if (fe != null)
                {
                    return fe.PartsSearchName2;
                }
                return base.PartsSearchName2;
            }
        }

        /// <summary>マーク非表示を取得または設定します。</summary>
        public bool MarkHide { get { return this.markHide; } set { if (this.markHide != value) { this.Backup(); this.markHide = value; } } }

        /// <summary>勾配を取得します。</summary>
        public string Slope
        {
            get
            {
                // Reads the field directly, so a null list gives null without creating one. Only
                // route entities are consulted, and a route lacking the Slope parameter is skipped
                // in favour of the next one.
                if (this.onLineIDs != null)
                {
                    for (int i = 0; i < this.onLineIDs.Count; i++)
                    {
                        FacilityEntity fe = this.FindEntity(this.onLineIDs[i]) as FacilityEntity;
                        if (fe != null && fe.IsRoute() == true)
                        {
                            string slope = null;
                            if (fe.GetParameter("Slope", ref slope) == true)
                            {
                                return slope;
                            }
                        }
                    }
                }
                // Null, not an empty string, signals that no route supplied a slope.
                return null;
            }
        }


        /// <summary>
        /// 記号部品パスを取得します。
        /// </summary>
        /// <returns>記号部品パス</returns>
        public override string GetSymbolPartsPath()
        {
            // A path is produced only when Code is non-empty and in parts-path mode; a quoted
            // note-text code yields "".
            string code = "";
            if (string.IsNullOrEmpty(this.Code) == false)
            {
                if (this.CodePartsPathMode == true)
                {
                    // Code is turned into a purpose symbol parts ID. When a double route exists,
                    // its GetPartsLanguageSymbolPartsPath then rewrites that ID before it is
                    // returned.
                    code = PartsID.GetPurposeSymbolPartsID(this.Code).FullID;
                    FacilityEntity fe = this.GetDoubleRoute();
                    if (fe != null)
                    {
                        code = fe.GetPartsLanguageSymbolPartsPath(code);
                    }
                    return code;
                }
            }
            return "";
        }

        /// <summary>サイズを取得します。</summary>
        public string FormatedSize
        {
            get
            {
                // Reads the field directly, so a null list returns null while an empty list
                // returns "".
                string formatedSize = "";
                if (this.onLineIDs == null)
                    return null;
                foreach (uint id in this.onLineIDs)
                {
                    FacilityEntity fe = this.FindEntity(id) as FacilityEntity;
                    if (fe != null)
                    {
                        // A route entity that supplies the parameter ends the scan with its value.
                        // Lookups on non-route entities may overwrite the running value, so
                        // without such a route the result comes from the later entities.
                        if (fe.IsRoute() == true)
                        {
                            if (fe.GetParameter("FormatedSize", ref formatedSize) == true)
                            {
                                break;
                            }
                        }
                        else
                        {
                            fe.GetParameter("FormatedSize", ref formatedSize);
                        }
                    }
                }
                return formatedSize;
            }
        }

        /// <summary>配管長を取得します。</summary>
        public double Length
        {
            get
            {
                // Straight routes are summed, but the first pipe-bend route that supplies
                // LengthRealLines returns its value alone and discards the sum so far. For
                // example, straight 1200 and 800 give 2000; if a bend with 1500 follows, the
                // result is 1500.
                double length = 0.0;
                string lengthString = null;
                for (int i = 0; i < this.OnLineIDs.Count; i++)
                {
                    FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                    // This debug-only check only reports IDs that do not resolve, or routes
                    // missing either chained item; it does not skip them. Since && binds tighter
                    // than ||, it reads as "null, or a route lacking an end". The filtering
                    // happens in the test below.
                    if (Application.Debug == true)
                    {
                        if (fe == null || fe.IsRoute() == true && (fe.get_ChainedItem(2) == null || fe.get_ChainedItem(1) == null))
                        {
                            Application.Message.Debug("SingleLine", "OnLineIDsに不正なIDが設定されています。f(ID =" + this.OnLineIDs[i].ToString() + ")");
                        }
                    }
                    if (fe != null && fe.IsRoute() == true)
                    {
                        if (fe.IsPipeBendRoute() == true)
                        {
                            if (fe.GetParameter("LengthRealLines", ref lengthString) == true)
                            {
                                return StringConvert.ToDouble(lengthString);
                            }
                        }
                        else
                        {
                            if (fe.GetParameter("LengthRealLines", ref lengthString) == true)
                            {
                                // Routes without the parameter add nothing, and non-route entities
                                // are never counted.
                                length += StringConvert.ToDouble(lengthString);
                            }
                        }
                    }
                }
                return length;
            }
        }

        /// <summary>換算長を取得します。</summary>
        public double LengthCenterLines
        {
            get
            {
                // Same rule as Length but on the LengthCenterLines parameter: straight routes are
                // summed, and a bend route with the parameter replaces the total.
                double length = 0.0;
                string lengthString = null;
                for (int i = 0; i < this.OnLineIDs.Count; i++)
                {
                    FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                    if (fe != null && fe.IsRoute() == true)
                    {
                        if (fe.IsPipeBendRoute() == true)
                        {
                            if (fe.GetParameter("LengthCenterLines", ref lengthString) == true)
                            {
                                return StringConvert.ToDouble(lengthString);
                            }
                        }
                        else
                        {
                            if (fe.GetParameter("LengthCenterLines", ref lengthString) == true)
                            {
                                length += StringConvert.ToDouble(lengthString);
                            }
                        }
                    }
                }
                return length;
            }
        }

        /// <summary>高さを取得します。</summary>
        public double Height
        {
            get
            {
                // Only the first route entity is consulted; a route entity with no Height
                // parameter still ends the scan.
                string height = null;
                for (int i = 0; i < this.OnLineIDs.Count; i++)
                {
                    FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                    if (Application.Debug == true)
                    {
                        if (fe == null || fe.IsRoute() == true && (fe.get_ChainedItem(2) == null || fe.get_ChainedItem(1) == null))
                        {
                            Application.Message.Debug("SingleLine", "OnLineIDsに不正なIDが設定されています。f(ID =" + this.OnLineIDs[i].ToString() + ")");
                        }
                    }
                    if (fe != null && fe.IsRoute() == true)
                    {
                        height = null;
                        fe.GetParameter("Height", ref height);
                        return StringConvert.ToDouble(height);
                    }
                }
                // 0.0 when no listed entity is a route.
                return 0.0;
            }
        }


        /// <summary>高さ1を取得または設定します。</summary>
        public double Height1 { get { return this.GetHeight("Height1", this.IsReverseFlowDirection() == false); } set { this.SetHeight("Height1", value.ToString(), this.IsReverseFlowDirection() == false); } }

        /// <summary>高さ2を取得または設定します。</summary>
        public double Height2 { get { return this.GetHeight("Height2", this.IsReverseFlowDirection()); } set { this.SetHeight("Height2", value.ToString(), this.IsReverseFlowDirection()); } }

        /// <summary>高さ上端1を取得または設定します。</summary>
        public double TopHeight1 { get { return this.GetHeight("TopHeight1", this.IsReverseFlowDirection() == false); } set { this.SetHeight("TopHeight1", value.ToString(), this.IsReverseFlowDirection() == false); } }

        /// <summary>高さ上端2を取得または設定します。</summary>
        public double TopHeight2 { get { return this.GetHeight("TopHeight2", this.IsReverseFlowDirection()); } set { this.SetHeight("TopHeight2", value.ToString(), this.IsReverseFlowDirection()); } }

        /// <summary>高さ下端1を取得または設定します。</summary>
        public double BottomHeight1 { get { return this.GetHeight("BottomHeight1", this.IsReverseFlowDirection() == false); } set { this.SetHeight("BottomHeight1", value.ToString(), this.IsReverseFlowDirection() == false); } }

        /// <summary>高さ下端2を取得または設定します。</summary>
        public double BottomHeight2 { get { return this.GetHeight("BottomHeight2", this.IsReverseFlowDirection()); } set { this.SetHeight("BottomHeight2", value.ToString(), this.IsReverseFlowDirection()); } }


        /// <summary>基準階名を取得します。</summary>
        public override string BaseFloorName
        {
            get
            {
                // The first route's floor name wins. Otherwise the last non-route entity's name is
                // kept, even when it is empty.
                string baseFloorName = null;
                for (int i = 0; i < this.OnLineIDs.Count; i++)
                {
                    FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                    if (Application.Debug == true)
                    {
                        if (fe == null || fe.IsRoute() == true && (fe.get_ChainedItem(2) == null || fe.get_ChainedItem(1) == null))
                        {
                            Application.Message.Debug("SingleLine", "OnLineIDsに不正なIDが設定されています。i(ID =" + this.OnLineIDs[i].ToString() + ")");
                        }
                    }
                    if (fe != null)
                    {
                        baseFloorName = fe.BaseFloorName;
                        if (fe.IsRoute() == true)
                        {
                            return baseFloorName;
                        }
                    }
                }

                // Without a name from the entities, the name is looked up from the Z of BasePoint
                // through FloorHeightSetting. BasePoint is Empty when the list is empty.
                if (string.IsNullOrEmpty(baseFloorName) == true)
                {
                    double baseFloorHeight = 0.0;
                    Math.Point basePoint = this.BasePoint;
                    //基準階高さから基準階名を取得
                    this.FloorHeightSetting.GetReviceHeight(basePoint.Z, ref baseFloorName, ref baseFloorHeight);
                }
                // Final fallback: the current floor name from FloorHeightSetting.
                if (string.IsNullOrEmpty(baseFloorName) == true)
                {
                    baseFloorName = this.FloorHeightSetting.CurrentFloorName;
                }
                return baseFloorName;
            }
        }

        /// <summary>基準階名１を取得または設定します。</summary>
        /// <remarks>
        /// 往復の基準階名1を取得。
        /// </remarks>
        public string BaseFloorName1
        {
            get
            {
                // Only a route entity with both chained items counts; its BaseFloorName1_Flow
                // parameter is returned as text, and null when no such route exists.
                for (int i = 0; i < this.OnLineIDs.Count; i++)
                {
                    FacilityEntity fe = this.FindEntity(this.OnLineIDs[i]) as FacilityEntity;
                    if (Application.Debug == true)
                    {
                        if (fe == null || fe.IsRoute() == true && (fe.get_ChainedItem(2) == null || fe.get_ChainedItem(1) == null))
                        {
                            Application.Message.Debug("SingleLine", "OnLineIDsに不正なIDが設定されています。j(ID =" + this.OnLineIDs[i].ToString() + ")");
                        }
                    }
                    if (fe != null && fe.IsRoute() == true && fe.get_ChainedItem(2) != null && fe.get_ChainedItem(1) != null)
                    {
                        string baseFloorName1 = null;
                        fe.GetParameter("BaseFloorName1_Flow", ref baseFloorName1);
                        return baseFloorName1;
                    }
                }
                return null;
            }
            set
            {
                // The work flag is taken for the BaseFloorName key, and the value is written under
                // that key rather than BaseFloorName1.
                ContainerNode.WorkFlag type = this.GetContainerNodeWorkFlag("BaseFloorName");
                List<FacilityEntity> routeList = this.GetOnLineRouteToRouteList();
                // An empty or null route list makes the assignment do nothing.
                if (routeList != null && routeList.Count > 0)
                {
                    string key = "BaseFloorName";
                    routeList[0].SetParameter(key, value);
                    // The first route is always updated. The remaining routes are updated only
                    // when its container resolves, and only the first route is marked for remake
                    // through SetRemakeFlagContainer.
                    Container container = this.FindEntity(routeList[0].ContainerID) as Container;
                    if (container != null)
                    {
                        container.SetRemakeFlagContainer(routeList[0].ID, type);
                        // Indexing starts at 1 because the first route was already written above.
                        for (int i = 1; i < routeList.Count; ++i)
                        {
                            string key1 = "BaseFloorName";
                            routeList[i].SetParameter(key1, value);
                        }
                    }
                }
            }
        }
    }
}
