/*
 * Models a short straight duct piece as two chained items: item 1 at the start and item 2 at the
 * end, placed Length apart along the start's axis. Length and InnerFlange live in data slots 0 and
 * 1, which InitializeData and Read fill with the defaults 450.0 and true. The chained items are
 * built either from alignment info and a size, or from an incoming chain set, and Length must
 * already be set, because it places the end point. Every drawing, snap-point, property, parameter,
 * export (CEQ, DORDENO, aggregate, wizard) and static-pressure member reads those two items. A
 * missing start item usually leads to the question-mark primitives, Point.Empty or null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using static ValleLia.Application;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;


namespace ValleLia.Entities.Facility {
    /// <summary>
    /// 短管クラス
    /// </summary>
    [Serializable]
    public class ShortPipe : DuctParts, IMeasure, IMeasureWHNotation, IModifyOnAxis, IDordeNoExport
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ShortPipe()
        {
        }

        #region "■[プロパティ]"

        /// <summary>
        /// SizeをStringに変換した結果（サイズが未定の時は未定を示す文字列を返す）
        /// </summary>
        private string SizeToString
        {
            // Builds the size label. Unfixed size wins first. Round or unfixed-type sections
            // (IsShowCenterLine) show the start width with "φ". Rectangular sections show
            // width×height, or height×width when IsSizeSwap. Example: W 400, H 300 gives
            // "400×300", or "300×400" when swapped; a round 400 gives "400φ".
            get {
                if (UnfixedSize) {
                    return "[サイズ未定]";
                }
                else {
                    if (IsShowCenterLine()) {
                        return this.get_DuctW(1) + "φ";
                    }
                    else {
                        if (IsSizeSwap()) {
                            return this.get_DuctH(1) + "×" + this.get_DuctW(1);
                        }
                        else {
                            return this.get_DuctW(1) + "×" + this.get_DuctH(1); ;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// マーク文字をどこに表示するか？
        /// (線路長の中間点を返す)
        /// </summary>
        public override Point MarkPoint
        {
            get {
                // Both ends must already exist. The mark sits halfway between the start and end
                // points, for example (225,0,0) for ends at (0,0,0) and (450,0,0).
                Point basePoint0 = this.get_ChainedItem(1).Point;
                Point basePoint1 = this.get_ChainedItem(2).Point;
                return ((basePoint0 + basePoint1) * 0.5);
            }
        }

        #region "データ配列参照プロパティ（長さ）"

        /// <summary>
        /// 短管の長さ
        /// </summary>
        public double Length {
            // Slot 0 holds a boxed double, so anything that writes another type there makes this
            // cast throw; InitializeData and Read both seed it with 450.0.
            get { return (double)this.get_Data(0); }
            set { this.set_Data(0, value); }
        }

        /// <summary>
        /// 内フランジかどうか
        /// </summary>
        public bool InnerFlange {
            // Slot 1 holds a boxed bool; the default seeded by InitializeData and Read is true.
            get { return (bool)this.get_Data(1); }
            set { this.set_Data(1, value); }
        }

        #endregion

        /// <summary>
        /// 板厚表記を含めたサイズ文字列
        /// </summary>
        public string FormatedSize
        {
            get
            {
                // The plate-thickness suffix is added only when T16 is set, giving the size label
                // followed by "(t" + thickness + ")"; otherwise the plain size label is returned.
                string s = "";

                if (T16) s = "(t" + GetDuctThicknessT16() + ")";

                return SizeToString + s;
            }
        }

        /// <summary>
        /// 部材のアペレーション表示名を返す。
        /// BEコードの3000番台対応
        /// </summary>
        public override string Appellation
        {
            get
            {
                // The display name starts from the translated part name, is prefixed with "t" +
                // thickness when T16 is set, and ends with the size label and the length rounded
                // to whole units plus "L". For example, a length of 450.4 yields "450L".
                string s = base.GetPartsIDLanguageTranslateText("Facility.ShortPipe.ShortPipe");

                if (T16) s = "t" + GetDuctThicknessT16() + s;

                return (s + " " + SizeToString + " " + Calc.Round(Length, 0) + "L");
            }
        }

        #endregion


        #region "[ゲッター]"

        #region "ランタイム専用のチェインアイテムプロパティ"

        #region "フランジを含めた寸法"
        /// <summary>
        /// 一次エッジ線分上の位置（上部中心）取得 ※フランジ付き
        /// </summary>
        public Point get_OnLineTopCenterInnerFlange(double u)
        {
            // The u = 0 end of the edge is the start item and the u = 1 end is the end item;
            // Line.Lerp blends linearly between them.
            double f = 0.0;
            Point vOut;
            Point basePoint0;
            double depth = 0.0;
            double thicknessT16 = 0.0;
            ChainedItem chainedItem0;
            ChainedItem chainedItem1;

            // The ids 1 and 2 are the start and end items; if either is null the method returns
            // Point.Empty instead of a point.
            chainedItem0 = this.items[1];
            chainedItem1 = this.items[2];

            Point rt;

            if (chainedItem0 != null && chainedItem1 != null) {
                // Without an inner flange, the plain top-edge point of the base class is returned,
                // so no flange offset is added.
                if (this.InnerFlange) {

                    //フランジのサイズを取得する
                    GetFlangeSize(chainedItem0, ref thicknessT16, ref f, ref depth);

                    // Both points are pushed along the start item's Normal by half of each end's
                    // own Value2 plus the flange offset f. Example: ends (0,0,0) and (450,0,0),
                    // Normal +Z, Value2 300 and f 30 give z = 180 at both ends, and u = 0.5 gives
                    // (225,0,180).
                    basePoint0 = chainedItem1.Point + (chainedItem0.Normal * (chainedItem1.Size.Value2 * 0.5 + f));
                    vOut = chainedItem0.Point + (chainedItem0.Normal * (chainedItem0.Size.Value2 * 0.5 + f));
                    rt = Line.Lerp(vOut, basePoint0, u);
                    GC.KeepAlive(this);
                    return rt;
                }
                else {
                    rt = this.get_OnLineTopCenter(u);
                    GC.KeepAlive(this);
                    return rt;
                }
            }
            else {
                rt = Point.Empty;
                GC.KeepAlive(this);
                return rt;
            }
        }

        /// <summary>
        /// 一次エッジ線分上の位置（下部中心）取得 ※フランジ付き
        /// </summary>
        public Point get_OnLineBottomCenterInnerFlange(double u)
        {
            double f = 0.0;
            Point vOut;
            Point basePoint0;
            double depth = 0.0;
            double thicknessT16 = 0.0;
            ChainedItem chainedItem0;
            ChainedItem chainedItem1;

            chainedItem0 = this.items[1];
            chainedItem1 = this.items[2];

            Point rt;

            if (chainedItem0 != null && chainedItem1 != null) {
                if (this.InnerFlange) {

                    //フランジのサイズを取得する
                    GetFlangeSize(chainedItem0, ref thicknessT16, ref f, ref depth);

                    // Mirror of the top-edge method: the same offset of half Value2 plus f is
                    // subtracted along the start Normal, so the point lies on the bottom face line
                    // pushed outward by the flange.
                    basePoint0 = chainedItem1.Point - (chainedItem0.Normal * (chainedItem1.Size.Value2 * 0.5 + f));
                    vOut = chainedItem0.Point - (chainedItem0.Normal * (chainedItem0.Size.Value2 * 0.5 + f));
                    rt = Line.Lerp(vOut, basePoint0, u);
                    GC.KeepAlive(this);
                    return rt;
                }
                else {
                    rt = this.get_OnLineBottomCenter(u);
                    GC.KeepAlive(this);
                    return rt;
                }
            }
            else {
                rt = Point.Empty;
                GC.KeepAlive(this);
                return rt;
            }
        }

        /// <summary>
        /// 一次エッジ線分上の位置（右部中心）取得 ※フランジ付き
        /// </summary>
        public Point get_OnLineRightCenterInnerFlange(double u)
        {
            double f = 0.0;
            Point vOut;
            Point basePoint0;
            double depth = 0.0;
            double thicknessT16 = 0.0;
            ChainedItem chainedItem0;
            ChainedItem chainedItem1;

            chainedItem0 = this.items[1];
            chainedItem1 = this.items[2];

            Point rt;

            if (chainedItem0 != null && chainedItem1 != null) {
                if (this.InnerFlange) {

                    //フランジのサイズを取得する
                    GetFlangeSize(chainedItem0, ref thicknessT16, ref f, ref depth);

                    // Side edges use the start item's YVector and each end's Value1 (the width
                    // side) instead of Normal and Value2; the right edge adds the offset.
                    basePoint0 = chainedItem1.Point + (chainedItem0.YVector * (chainedItem1.Size.Value1 * 0.5 + f));
                    vOut = chainedItem0.Point + (chainedItem0.YVector * (chainedItem0.Size.Value1 * 0.5 + f));
                    rt = Line.Lerp(vOut, basePoint0, u);
                    GC.KeepAlive(this);
                    return rt;
                }
                else {
                    rt = this.get_OnLineRightCenter(u);
                    GC.KeepAlive(this);
                    return rt;
                }
            }
            else {
                rt = Point.Empty;
                GC.KeepAlive(this);
                return rt;
            }
        }

        /// <summary>
        /// 一次エッジ線分上の位置（左部中心）取得 ※フランジ付き
        /// </summary>
        public Point get_OnLineLeftCenterInnerFlange(double u)
        {
            double f = 0.0;
            Point vOut;
            Point basePoint0;
            double depth = 0.0;
            double thicknessT16 = 0.0;
            ChainedItem chainedItem0;
            ChainedItem chainedItem1;

            chainedItem0 = this.items[1];
            chainedItem1 = this.items[2];

            Point rt;

            if (chainedItem0 != null && chainedItem1 != null) {
                if (this.InnerFlange) {

                    //フランジのサイズを取得する
                    GetFlangeSize(chainedItem0, ref thicknessT16, ref f, ref depth);

                    // The left edge subtracts half Value1 plus f along the start YVector,
                    // mirroring the right-edge method.
                    basePoint0 = chainedItem1.Point - (chainedItem0.YVector * (chainedItem1.Size.Value1 * 0.5 + f));
                    vOut = chainedItem0.Point - (chainedItem0.YVector * (chainedItem0.Size.Value1 * 0.5 + f));
                    rt = Line.Lerp(vOut, basePoint0, u);
                    GC.KeepAlive(this);
                    return rt;
                }
                else {
                    rt = this.get_OnLineLeftCenter(u);
                    GC.KeepAlive(this);
                    return rt;
                }
            }
            else {
                rt = Point.Empty;
                GC.KeepAlive(this);
                return rt;
            }
        }

        /// <summary>
        /// 一次エッジ線分上の円周上位置[下]取得  ※フランジ付き
        /// </summary>
        /// <param name="angle">角度</param>
        public Point get_OnLineCircumOfLowerInnerFlange(double angle)
        {
            double f = 0.0;
            double size;
            Point vOut;
            ChainedItem chainedItem0;
            ChainedItem chainedItem1;
            Matrix matrix;
            double depth = 0.0;
            double thicknessT16 = 0.0;

            // "Lower" here means the circle at the start item; the matching "Upper" method uses
            // the end item.
            chainedItem0 = this.items[1];
            chainedItem1 = this.items[2];

            Point rt;

            if (chainedItem0 != null && chainedItem1 != null) {
                if (this.InnerFlange) {

                    //フランジのサイズを取得する
                    GetFlangeSize(chainedItem0, ref thicknessT16, ref f, ref depth);

                    // Value2 is the radius source unless it is near zero, in which case Value1 is
                    // used, so a section that stores only one dimension still yields a circle.
                    if (!Calc.IsNearZero(chainedItem0.Size.Value2)) {
                        size = chainedItem0.Size.Value2;
                    }
                    else {
                        size = chainedItem0.Size.Value1;
                    }
                    // The start YVector is rotated about the start axis by the given angle and
                    // scaled to the radius plus flange offset. The callers in this class pass 0,
                    // 90, 180 and 270 for the four quarter points.
                    matrix = Matrix.RotationV(chainedItem0.Vector, angle);
                    vOut = chainedItem0.YVector * matrix * (size * 0.5 + f); //フランジ分のオフセット有り
                    rt = (chainedItem0.Point + vOut);
                    GC.KeepAlive(this);
                    return rt;
                }
                else {
                    rt = this.get_OnLineCircumOfLower(angle);
                    GC.KeepAlive(this);
                    return rt;
                }
            }
            else {
                rt = Point.Empty;
                GC.KeepAlive(this);
                return rt;
            }
        }

        /// <summary>
        /// 一次エッジ線分上の円周上位置[上]取得  ※フランジ付き
        /// </summary>
        /// <param name="angle">角度</param>
        public Point get_OnLineCircumOfUpperInnerFlange(double angle)
        {
            double f = 0.0;
            double size;
            Point vOut;
            ChainedItem chainedItem0;
            ChainedItem chainedItem1;
            Matrix matrix;
            double depth = 0.0;
            double thicknessT16 = 0.0;

            chainedItem0 = this.items[1];
            chainedItem1 = this.items[2];

            Point rt;

            if (chainedItem0 != null && chainedItem1 != null) {
                if (this.InnerFlange) {

                    //フランジのサイズを取得する
                    GetFlangeSize(chainedItem0, ref thicknessT16, ref f, ref depth);

                    // Unlike the lower variant, the size comes from the end item and the circle is
                    // centred on the end point, but the rotation axis and reference YVector still
                    // come from the start item.
                    if (!Calc.IsNearZero(chainedItem1.Size.Value2)) {
                        size = chainedItem1.Size.Value2;
                    }
                    else {
                        size = chainedItem1.Size.Value1;
                    }
                    matrix = Matrix.RotationV(chainedItem0.Vector, angle);
                    vOut = chainedItem0.YVector * matrix * (size * 0.5 + f); //フランジ分のオフセット有り
                    rt = (chainedItem1.Point + vOut);
                    GC.KeepAlive(this);
                    return rt;
                }
                else {
                    rt = this.get_OnLineCircumOfUpper(angle);
                    GC.KeepAlive(this);
                    return rt;
                }
            }
            else {
                rt = Point.Empty;
                GC.KeepAlive(this);
                return rt;
            }
        }

        /// <summary>
        /// 一次エッジ線分上のエルボ稜線上位置取得 ※フランジ付き
        /// </summary>
        /// <param name="normalAngle">稜線１の角度</param>
        /// <param name="ridgeU">稜線１からの座標変位値</param>
        [System.Runtime.CompilerServices.IndexerName("OnLineRidgeInnerFlange")]
        public Point this[double normalAngle, double ridgeU]
        {
            // Exposed under the indexer name OnLineRidgeInnerFlange, which GetParameter uses for
            // that point name. It returns a point on the straight ridge between the two flange
            // circles at the same angle, with ridgeU 0 at the start circle and 1 at the end
            // circle.
            get {
                Point vOut;

                vOut = this.get_OnLineCircumOfLowerInnerFlange(normalAngle);
                Point basePoint0 = this.get_OnLineCircumOfUpperInnerFlange(normalAngle);
                Point rt = Line.Lerp(vOut, basePoint0, ridgeU);
                GC.KeepAlive(this);
                return rt;
            }
        }
        #endregion

        /// <summary>
        /// 部材の中心線位置を返す。
        /// </summary>
        public override Point CenterLinePoint
        {
            get {
                // Same midpoint as MarkPoint, computed by dividing the sum by 2.0 instead of
                // multiplying by 0.5.
                Point basePoint0 = this.get_ChainedItem(1).Point;
                Point vOut = this.get_ChainedItem(2).Point;
                Point rt = (basePoint0 + vOut) / 2.0;
                GC.KeepAlive(this);
                return rt;
            }
        }

        #endregion

        #endregion


        #region "[パブリックメソッド]"

        /// <summary>
        /// ランタイム用に保持させたチェインアイテムを生成しなおす
        /// （手動作図時、ダクト矩形か円ダクトかが決まるまでチェインアイテムは生成しない）
        /// </summary>
        public override void CreateChainedItem()
        {
            ChainedItems items;

            // Existing items are kept; the base rebuild runs only when the collection is null or
            // empty, so manual drawing can delay item creation until the section shape is known.
            items = this.items;
            if ((items == null) || (items.Count == 0)) {
                base.CreateChainedItem();
            }
        }

        /// <summary>
        /// グラフィックス用プリミティブを取得する。
        /// </summary>
        public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // Checks run in order: a kinked chain draws the question mark; single depiction inside
            // a container draws nothing (null); a missing start item draws the question mark.
            // Otherwise the start size picks a cube (rectangular) or a cylinder, a cross is added
            // for single depiction, and a null result falls back to the question mark.
            Primitives.Primitives rt = null;

            if (IsKinkChainedItem(this.ChainedItems))
                return GetQuestionPrimitives(drawingSurface);

            if(canSingleDepiction(drawingSurface) && this.ContainerID != 0) return rt;

            if(this.get_ChainedItem(1) == null ) return GetQuestionPrimitives(drawingSurface);

            // Only the start item's size type is checked, so the end item's shape does not affect
            // which primitive set is built.
            if (this.get_ChainedItem(1).Size.Type == SizeType.RectDuct)
                rt = GetPrimitivesBase(drawingSurface);
            else
                rt = GetPrimitivesCircleBase(drawingSurface);

            if (canSingleDepiction(drawingSurface))
                rt = GetCubeCross(rt, drawingSurface);

            if(rt == null) return GetQuestionPrimitives(drawingSurface);
            return rt;
        }

        #region "形状定義メソッド"

        /// <summary>
        /// 配置情報とサイズからチェインアイテムを作る
        /// </summary>
        /// <param name="info"></param>
        /// <param name="size"></param>
        public void SetChainedItem(PartsAlignmentInfo info, Size size)
        {
            // Backup runs before the items are replaced, and the start item is built and added
            // before the end item. Callers must set Length first, because the end point is derived
            // from it further down.
            this.Backup();
            this.items = new ChainedItems();
            this.PartsAlignmentInfo = info;

            ChainedItem item = new ChainedItem();
            item.Size.Copy(size);
            // The start item faces away from the pipe (opposite to the alignment vector) while the
            // end item faces along it, so each connector points outward.
            item.Vector = -info.Vector;
            item.Normal = info.Normal;
            item.Point = info.Point;
            item.No = 1;
            // MakeChainedItem may return a different instance, so the returned item is the one
            // configured and stored.
            item = this.MakeChainedItem(1, item);

            //スパイラルダクト系なら「メス」ダクトを差し込んで下さい。
            if(size.IsSpiralDuctCategory()){
                item.InsertTypeName="メス";
            }
            else{
                item.InsertTypeName="";
            }

            this.items.Add(item);

            item = new ChainedItem();
            item.Size.Copy(size);
            item.Vector = info.Vector;
            item.Normal = info.Normal;
            item.Point = info.Point;
            item.No = 2;
            item = this.MakeChainedItem(2, item);

            // The end point is the alignment point moved by Length along the alignment vector.
            // Example: point (0,0,0), vector (1,0,0) and Length 450 give the end (450,0,0), with
            // the start vector (-1,0,0).
            double length = this.Length;
            item.Length = length;
            Point p = item.Vector * length;
            item.Point += p;

            //スパイラルダクト系なら「メス」ダクトを差し込んで下さい。
            if(size.IsSpiralDuctCategory()){
                item.InsertTypeName="メス";
            }
            else{
                item.InsertTypeName="";
            }

            this.items.Add(item);
        }

        /// <summary>
        /// 新規作成専用のチェインアイテムを作る
        /// </summary>
        public override void SetChainedItem(ChainedItems chains)
        {
            // Chain entries 1 and 2 are passed through MakeChainedItem. When one result is null,
            // the other entry is reused with its vector reversed so the pipe still gets two
            // opposing ends. When both are null, the method returns and leaves the item collection
            // empty.
            this.Backup();
            this.items = new ChainedItems();

            ChainedItem item1 = MakeChainedItem(1, chains[1]);
            ChainedItem item2 = MakeChainedItem(2, chains[2]);

            if (item1 == null) {
                //短管、スパイラルで発生するケース
                Message.Debug("短管のチェインアイテム設定がおかしい");
                if (item2 != null) {
                    item1 = MakeChainedItem(1, chains[2]);
                    item1.Vector = -item1.Vector;
                }
                else {
                    GC.KeepAlive(this);
                    return;
                }

            }
            else if (item2 == null) {
                Message.Debug("短管のチェインアイテム設定がおかしい");
                //短管、スパイラルで発生するケース
                item2 = MakeChainedItem(2, chains[1]);
                item2.Vector = -item2.Vector;
            }
            // Any circle/rectangle mismatch between the two ends is resolved first, then the end
            // takes the start's normal so both ends share one section orientation.
            CircleToRectChainedItem(item1, item2, null, null);

            item2.SetRectDuctNormal(item1.Normal);

            // The start's length is zeroed and the end's length is set to Length, so a later read
            // of item 2's Length gives the full pipe length used by the primitives.
            item1.Length = 0.0;
            //スパイラルダクト系なら「メス」ダクトを差し込んで下さい。
            if(item1.Size.IsSpiralDuctCategory()){
                item1.InsertTypeName="メス";
            }
            else{
                item1.InsertTypeName="";
            }
            this.items.Add(item1);

            //スパイラルダクト系なら「メス」ダクトを差し込んで下さい。
            if(item2.Size.IsSpiralDuctCategory()){
                item2.InsertTypeName="メス";
            }
            else{
                item2.InsertTypeName="";
            }
            ChainedItem[] chainedItems = new ChainedItem[] { item1, item2 };
            //kink対応
            if (!IsKinkChainedItem(chainedItems)) {
                double length = this.Length;
                item2.Length = length;
                Point temp1 = item2.Vector * length;
                Point temp0 = item1.Point;
                temp0.op_AdditionAssignment(temp1);
                item2.Point = temp0;
                item2.Size.Value1 = item1.Size.Value1;
                item2.Size.Value2 = item1.Size.Value2;
                if(item1.Size.IsRectDuctType()){
                    item2.Size.WOutside = item1.Size.WOutside;
                    item2.Size.HOutside = item1.Size.HOutside;
                }
            }
            this.items.Add(item2);
            GC.KeepAlive(this);
        }
        #endregion

        /// <summary>
        /// 部材のセンターラインを描画するかどうか？
        /// </summary>
        public override bool IsShowCenterLine()
        {
            // The check uses only item 1: true for circle-duct or unfixed size types; false when
            // item 1 is absent or rectangular.
            if (this.items.ContainsKey(1)) {
                if (this.get_ChainedItem(1).Size.Type == SizeType.CircleDuct || this.get_ChainedItem(1).Size.Type == SizeType.Unfixed) {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        #region "プリミティブ生成メソッド"
        /// <summary>
        /// 基本形状プリミティブ -矩形-
        /// </summary>
        protected Primitives.Primitives GetPrimitivesBase( IDrawingSurface drawingSurface )
        {
            double width0 = 0.0;
            double width3 = 0.0;
            double flanTh = 0.0;
            Cube shapeDef;
            Primitives.Primitives flange0;
            Primitives.Primitives flange1;
            Primitives.Primitives rt = new Primitives.Primitives();
            Primitive item;
            Primitive item2;
            bool t16;

            // GetFlangeSize fills three values: the first is the cube's pull-back from each end
            // (width3), the second the outward growth of the section (width0), and the third
            // flanTh. With an inner flange, flanTh replaces the pull-back; otherwise it replaces
            // the outward growth.
            GetFlangeSize(this.get_ChainedItem(1), ref width3, ref width0, ref flanTh);

            if (this.InnerFlange) {
                width3 = flanTh;
            }
            else {
                width0 = flanTh;
            }

            t16 = false;

            // With T16 set, the screen Z axis is mapped back into model space. If any chained
            // item's axis is parallel to it, the pipe is seen end-on, t16 becomes true, and all
            // T16 hatching below is skipped.
            if (this.T16) {
                Point matrix = Point.ZVector;
                Matrix reverseMatrix = drawingSurface.TransformReverseMatrix;
                matrix.op_MultiplicationAssignment(reverseMatrix);
                matrix = matrix.UnitVector();

                foreach (ChainedItem chainedItem in this.items.Dictionary.Values) {
                    if (!chainedItem.Vector.IsParallel(matrix)) {
                        continue;
                    }
                    t16 = true;
                    break;
                }
            }

            // Start and end flange primitives get "_S" and "_E" suffixes so their keys stay
            // distinct inside one collection; they are added before the body, which is keyed
            // "duct".
            flange1 = Flange.Create(this, this.get_ChainedItem(1), drawingSurface);
            if (!(flange1 == null) && (flange1.Count > 0)) {
                foreach (string p in flange1.Keys) {
                    item2 = flange1[p];
                    if (this.T16 && !t16) {
                        this.SetT16Hatch(item2);
                    }

                    rt.Add(p + "_S", item2);
                }
            }

            flange0 = Flange.Create(this, this.get_ChainedItem(2), drawingSurface);
            if (!(flange0 == null) && (flange0.Count > 0)) {
                foreach (string p1 in flange0.Keys) {
                    item = flange0[p1];
                    if (this.T16 && !t16) {
                        this.SetT16Hatch(item);
                    }

                    rt.Add(p1 + "_E", item);
                }
            }

            shapeDef = new Cube();
            shapeDef.HideShapeOfLower = true;
            shapeDef.HideShapeOfUpper = true;
            // The cube's depth is the end item's length minus the pull-back at both ends. Example:
            // length 450 and width3 20 give depth 410.
            double length = this.get_ChainedItem(2).Length;
            shapeDef.Depth = length - width3 * 2.0;
            Point a = this.get_ChainedItem(1).Vector * width3;
            // The start Vector points outward, so subtracting it moves the lower face inward by
            // width3. For example, start (0,0,0) with vector (-1,0,0) and width3 20 puts the face
            // centre at (20,0,0), and the face normal -Vector points toward the end.
            Point point0 = this.get_ChainedItem(1).Point - a;
            shapeDef.ShapeOfLower.Center = point0;
            Point b = -this.get_ChainedItem(1).Vector;
            shapeDef.ShapeOfLower.Normal = b;
            Point point1 = this.get_ChainedItem(1).YVector;
            shapeDef.ShapeOfLower.Vector = point1;
            double size = this.get_ChainedItem(1).Size.Value1;
            // The section grows by width0 on each side. For example, Value1 400 and width0 10 give
            // a face width of 420; the height grows the same way from Value2.
            shapeDef.ShapeOfLower.Width = width0 * 2.0 + size;
            double sizeHeight = this.get_ChainedItem(1).Size.Value2;
            shapeDef.ShapeOfLower.Height = width0 * 2.0 + sizeHeight;
            if (this.T16 && !t16) {
                this.SetT16Hatch(shapeDef);
            }
            rt.Add("duct", shapeDef);
            GC.KeepAlive(this);
            return rt;
        }

        /// <summary>
        /// 基本形状プリミティブ -円-
        /// </summary>
        protected Primitives.Primitives GetPrimitivesCircleBase( IDrawingSurface drawingSurface )
        {
            double width0 = 0.0;
            double width = 0.0;
            double flanTh = 0.0;
            Cylinder shapeDef;
            double cylinderRadius;
            Primitives.Primitives rt = new Primitives.Primitives();
            bool t16;

            // A round pipe draws one cylinder and no separate flange primitives; only the second
            // GetFlangeSize value (width0) is used, and only when InnerFlange is set.
            GetFlangeSize(this.get_ChainedItem(1), ref width, ref width0, ref flanTh);
            // The radius is half of Value1 for circle-duct sizes and half of Value2 for other
            // types, plus width0 for an inner flange. Example: Value1 400 and width0 25 give a
            // radius of 225.
            if (this.get_ChainedItem(1).Size.IsCircleDuctType()) {
                if (this.InnerFlange) {
                    cylinderRadius = this.get_ChainedItem(1).Size.Value1 * 0.5 + width0;
                }
                else {
                    cylinderRadius = this.get_ChainedItem(1).Size.Value1 * 0.5;
                }
            }
            else if (this.InnerFlange) {
                cylinderRadius = this.get_ChainedItem(1).Size.Value2 * 0.5 + width0;
            }
            else {
                cylinderRadius = this.get_ChainedItem(1).Size.Value2 * 0.5;
            }

            t16 = false;

            // Same end-on test as the rectangular builder: T16 hatching is applied only when no
            // chained item's axis is parallel to the screen Z axis mapped into model space.
            if (this.T16) {
                Point matrix = Point.ZVector;
                Matrix reverseMatrix = drawingSurface.TransformReverseMatrix;
                matrix.op_MultiplicationAssignment(reverseMatrix);
                matrix = matrix.UnitVector();

                foreach (ChainedItem chainedItem in this.items.Dictionary.Values) {
                    if (!chainedItem.Vector.IsParallel(matrix)) {
                        continue;
                    }
                    t16 = true;
                    break;
                }
            }

            shapeDef = new Cylinder();
            shapeDef.HideShapeOfLower = false;
            shapeDef.HideShapeOfUpper = false;
            // Unlike the cube, the cylinder starts exactly at the start point, spans the full
            // end-item length without pull-back, and shows both end faces.
            shapeDef.Depth = this.get_ChainedItem(2).Length;

            shapeDef.ShapeOfLower.Center = this.get_ChainedItem(1).Point;
            Point vector = -this.get_ChainedItem(1).Vector;
            shapeDef.ShapeOfLower.Normal = vector;
            Point point1 = this.get_ChainedItem(1).YVector;
            shapeDef.ShapeOfLower.Vector = point1;
            shapeDef.ShapeOfLower.Radius = cylinderRadius;
            if (this.T16 && !t16) {
                this.SetT16Hatch(shapeDef);
            }
            rt.Add("duct", shapeDef);
            // The centre-line primitives are added to the same collection after the cylinder, so
            // round pipes also carry their axis line.
            GetCenterLinePrimitives(rt, drawingSurface);
            return rt;
        }

        /// <summary>
        /// Builds a bare cube with the nominal section and full length, with no flanges and no
        /// end-on test; the hatch style is the plain flag 1 when T16 is set and 0 otherwise.
        /// </summary>
        protected Primitives.Primitives GetPrimitivesBaseSingle(IDrawingSurface drawingSurface)
        {
            Cube shapeDef;
            Primitives.Primitives rtn = new Primitives.Primitives();

            shapeDef = new Cube();
            shapeDef.HideShapeOfLower = true;
            shapeDef.HideShapeOfUpper = true;
            shapeDef.Depth = this.get_ChainedItem(2).Length;

            // Both locals are ref aliases: assigning point1 writes the start point straight into
            // the cube's lower-face centre.
            ref Point point0 = ref this.get_ChainedItem(1).Point;
            ref Point point1 = ref shapeDef.ShapeOfLower.Center;
            point1 = point0;
            Point vector = -this.get_ChainedItem(1).Vector;
            shapeDef.ShapeOfLower.Normal = vector;
            Point point2 = this.get_ChainedItem(1).YVector;
            shapeDef.ShapeOfLower.Vector = point2;
            double width = this.get_ChainedItem(1).Size.Value1;
            shapeDef.ShapeOfLower.Width = width;
            double height = this.get_ChainedItem(1).Size.Value2;
            shapeDef.ShapeOfLower.Height = height;
            int hatchStyle;
            if (this.T16) {
                hatchStyle = 1;
            }
            else {
                hatchStyle = 0;
            }
            short hatchStyleCode = (short)hatchStyle;
            shapeDef.HatchStyle = hatchStyleCode;
            rtn.Add("duct", shapeDef);
            GC.KeepAlive(this);
            return rtn;
        }
        #endregion
        #endregion

        #region "[DORDENO出力関連]"

        public virtual Point DordeNoBasePoint
        {
            // The DORDENO base point is BasePoint, shifted by ExternalBasePoint when the entity is
            // external, so exported coordinates follow the external folder's offset.
            get {
                //孫フォルダ出力に対応しているか？
                if (this.IsExternal) {
                    Point externalBasePoint = this.ExternalBasePoint;
                    Point rt = this.BasePoint + externalBasePoint;
                    return rt;
                }

                return (this.BasePoint);
            }
        }

        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type,
            Layout exportCurrentLayout, Viewport exportCurrentViewport)
        {
            // Only the Duct export type gets data: a 10-slot array with GUID, display name,
            // purpose name (empty when there is no purpose) and floor name. Slots 2 and 5 to 9
            // stay null. Any other type gets null.
            if (type == IDordeNoExport.DordeNoExportType.Duct) {
                string[] data = new string[10];
                data[0] = this.GUID;
                data[1] = this.Appellation;
                Purpose purpose = this.GetPurpose();
                if (purpose != null) {
                    data[3] = purpose.Name;
                }
                else {
                    data[3] = "";
                }
                data[4] = this.BaseFloorName;

                return data;
            }

            return null;
        }

        /// <summary>
        /// BECODEが0304か1303であればダクト矩形のパラメータを設定する
        /// </summary>
        public static bool CEQDuct_SetParameter(CEQItem item)
        {
            // Returns true only for the BE codes "0304" and "1303". The two branches are identical
            // except for the connection-kind string, rectangular or spiral. Any other code leaves
            // the item untouched and returns false.
            bool rt = false;
            if (item.BECode == "0304") {
                rt = true;
                //短管
                CEQFacilityItem Facility = item.Facility;
                //始点0の座標
                Facility.NodeBasePoint = Facility.ConnectItems[0].Point;
                //２つの座標が同じだと、ベクトルを計算できないので、その時は部材記述のベクトルから設定する。
                if (item.Facility.ConnectItems[1].Point != item.Facility.ConnectItems[0].Point) {
                    item.Facility.MajorVector = (item.Facility.ConnectItems[1].Point - item.Facility.ConnectItems[0].Point).UnitVector();
                }
                //接続点0はMajorVector×-1
                item.Facility.ConnectItems[0].Vector = (item.Facility.MajorVector * -1.0);
                //接続点1はMajorVector
                item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;

                item.Duct.Parameters["接続口種類"] = "矩形ダクト系";
                item.Duct.Parameters.set_Double("Length", item.Facility.ConnectItems[0].Point.Distance(item.Facility.ConnectItems[1].Point));
                // Shape data "FG" equal to "0", or absent (the default "0" is read), yields
                // InnerFlange false; any other text yields true. T16 is always forced to "true".
                if (item.Duct.ShapeDatas.GetString("FG", "0") == "0") {
                    item.Duct.Parameters["InnerFlange"] = "false";
                }
                else {
                    item.Duct.Parameters["InnerFlange"] = "true";
                }
                //180219拡張対応 
                item.Duct.Parameters["T16"] = "true";
            }
            else if (item.BECode == "1303") {
                rt = true;
                //短管
                CEQFacilityItem Facility = item.Facility;
                //始点0の座標
                Facility.NodeBasePoint = Facility.ConnectItems[0].Point;
                //２つの座標が同じだと、ベクトルを計算できないので、その時は部材記述のベクトルから設定する。
                if (item.Facility.ConnectItems[1].Point != item.Facility.ConnectItems[0].Point) {
                    item.Facility.MajorVector = (item.Facility.ConnectItems[1].Point - item.Facility.ConnectItems[0].Point).UnitVector();
                }
                //接続点0はMajorVector×-1
                item.Facility.ConnectItems[0].Vector = (item.Facility.MajorVector * -1.0);
                //接続点1はMajorVector
                item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;

                item.Duct.Parameters["接続口種類"] = "スパイラルダクト系";
                item.Duct.Parameters.set_Double("Length", item.Facility.ConnectItems[0].Point.Distance(item.Facility.ConnectItems[1].Point));
                if (item.Duct.ShapeDatas.GetString("FG", "0") == "0") {
                    item.Duct.Parameters["InnerFlange"] = "false";
                }
                else {
                    item.Duct.Parameters["InnerFlange"] = "true";
                }
                //180219拡張対応 
                item.Duct.Parameters["T16"] = "true";
            }

            return rt;
        }

        #endregion

        #region "[プロパティ]"

        /// <summary>
        /// マーク文字の表示対象かどうか？
        /// </summary>
        public override bool IsShowSingleMark()
        {
            // Short pipes never display the single mark.
            return false;
        }

        /// <summary>
        /// 短管、スパイラルはCEQ上で線路表示方向が反対と見なす。
        /// (それ以外はオーバーライドして解除する、尚、ダクト、配管、付属物は全てfalseを返す)
        /// </summary>
        public override bool IsReverseRouteEntity()
        {
            // Always true: CEQ treats a short pipe's route direction as reversed, and GetCEQFormat
            // swaps the chains when the export file records the entity as reversed.
            return true;
        }

        /// <summary>
        /// 部材が画面垂直方向に正面表示なら true を返す
        /// short には該当しないので常に false を返す
        /// </summary>
        public override bool IsVerticalSingleDisp()
        {
            // Always false, so a short pipe is never shown as a vertical front view.
            return false;
        }

        /// <summary>
        /// 寸法値を部材の水平・垂直方向に合せて入れ替える必要があるかどうか
        /// </summary>
        public override bool IsSizeSwap()
        {
            //始端のチェインアイテムを取得する
            ChainedItem chainedItem = this.get_ChainedItem(1);
            // Delegates the swap decision to the start item; with no start item there is no swap.
            if (chainedItem != null) {
                bool rt = chainedItem.IsSizeSwap(chainedItem);
                GC.KeepAlive(this);
                return rt;
            }
            else {
                GC.KeepAlive(this);
                return false;
            }
        }
        #endregion

        #region "[作図ウィザード関係]"

        /// <summary>
        /// 作図ウィザードで作成された部材の配置を変更した時に生成される
        /// (元々配置されていた部材の)寸法文字列を返す 
        /// 例)D250L、　400つば付き　W450×H400　等 
        /// 規定の表示形式に合致していない場合は空文字を返す
        /// </summary>
        public override string FabricateDuctUnitSizeText
        {
            // Both Duct_W and Duct_H must resolve; the result is "<W>W×<H>H" (for example
            // "450W×400H"), otherwise an empty string.
            get {
                string v2;
                string v1;
                string defaultValue = null;
                v1 = null;
                if(this.GetParameter("Duct_W", ref defaultValue) && this.GetParameter("Duct_H", ref v1)) {
                    v2 = "H";
                    string rt = defaultValue + "W×" + v1 + v2;
                    GC.KeepAlive(this);
                    return rt;
                }
                GC.KeepAlive(this);
                return "";
            }
        }

        #endregion

        #region "具材関連"
        public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
        {
            // On a vertical part, a Height change returns RemakeMove at once, without asking the
            // base class.
            if (name == "Height") {
                if (this.IsVerticalParts()) {
                    return (ContainerNode.WorkFlag.RemakeMove);
                }
            }

            // Any base flag other than RemakeUnconditional is returned as is. Only when the base
            // asks for an unconditional remake do Length and the vertical-height names get
            // downgraded to RemakeMove.
            ContainerNode.WorkFlag workFlag = base.GetContainerNodeWorkFlag(name);
            if (workFlag != ContainerNode.WorkFlag.RemakeUnconditional) {
                GC.KeepAlive(this);
                return (workFlag);
            }
            if (name == "Length" || name == "VerticalHeight1" || name == "VerticalHeight2" || name == "VerticalHeight1_Flow" || name == "VerticalHeight2_Flow") {
                workFlag = ContainerNode.WorkFlag.RemakeMove;
            }
            GC.KeepAlive(this);
            return (workFlag);
        }

        #endregion
        #region "【スポット部材帳表示時のパラメータ管理メソッド】"
        /// <summary>
        /// スポット部材帳のペインに取得した部材のパラメータを
        /// パラメータ管理オブジェクトに格納する。
        ///
        /// スポット部材帳からパラメータを書き換えると再度これを呼び出し
        /// 書き換え文字列の査定を行わせてから GetSpotPartsParameters
        /// メソッドを呼ぶ。
        ///
        /// 下記注意点を充分考慮して作る。
        /// 格納する文字列は簡易な形式で、すなわち
        /// 分かりにくい形式で入れない。
        /// たとえば、部材の長さの格納形は "5000"のみとし
        /// "L5000.0" などは避け、TrimEnd等の整理をしない。
        /// </summary>
        public override SettingsProvider GetSpotPartsParameters()
        {
            SettingsProvider spotPartsParameters;
            string defaultValue = null;
            spotPartsParameters = new SettingsProvider();

            defaultValue = null;
            // The shape key is written only when both ends exist. Both ends rectangular gives
            // "Rect" with W and H; any other combination gives "Circle" with Phi. Sizes are read
            // through the fixed-size key prefix.
            if ( this.get_ChainedItem(1) != null && this.get_ChainedItem(2) != null) {
                if (this.get_ChainedItem(1).Size.IsRectDuctType() && this.get_ChainedItem(2).Size.IsRectDuctType()) {
                    spotPartsParameters.set_String("形状", "Rect");
                    if (this.GetParameter(FixedSizePropertyKey + "Duct_W", ref defaultValue)) {
                        spotPartsParameters.set_String("Duct_W", defaultValue);
                    }
                    if (this.GetParameter(FixedSizePropertyKey + "Duct_H", ref defaultValue)) {
                        spotPartsParameters.set_String("Duct_H", defaultValue);
                    }
                }
                else {
                    spotPartsParameters.set_String("形状", "Circle");
                    if (this.GetParameter(FixedSizePropertyKey + "Duct_Phi", ref defaultValue)) {
                        spotPartsParameters.set_String("Duct_Phi", defaultValue);
                    }
                }

            }

            // Length, InnerFlange and T16 are added whenever GetParameter resolves them, even when
            // no shape key was written.
            if (this.GetParameter("Length", ref defaultValue)) {
                spotPartsParameters.set_String("Length", defaultValue);
            }

            if (this.GetParameter("InnerFlange", ref defaultValue)) {
                spotPartsParameters.set_String("InnerFlange", defaultValue);
            }

            if (this.GetParameter("T16", ref defaultValue)) {
                spotPartsParameters.set_String("T16", defaultValue);
            }
            GC.KeepAlive(this);
            return (spotPartsParameters);
        }
        #endregion


        #region "【スポット部材帳で変更したパラメータを部材オブジェクトに書き戻すメソッド】"
        /// <summary>
        /// GetSpotPartsParametersで取得したオブジェクトを引数にとって
        /// このオブジェクト内の値を部材に設定する。
        /// 部材がまだ作図されていない場合は@paramsの内容で
        /// 部材座標系に配置、部材全体に寸法を設定することにより
        /// AddProcessメソッドを呼ぶだけでジオメトリ作成が完了するように
        /// (作図ウィザードはパラメータからコマンドシーケンスを生成しているので
        /// 双方の整合性を保つ為呼出し順等には注意する事。
        /// 基本的には作図ウィザードと同様の手順でジオメトリを作成可能)
        /// するが
        /// この配置・寸法決定アルゴリズムは部材により差異が出るので
        /// 徹底的に作りこむ必要がある。
        /// </summary>
        public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
        {
            ChainedItems items;
            ChainedItem item0;
            ChainedItem item;
            double diameter;
            double w;
            // The defaults here are H 300, W 300, Phi 400 and Length 450, used for any key missing
            // from the settings.
            string s = @params.GetString("形状", "Rect");
            double defaultValue = @params.GetDouble("Duct_H", 300.0);
            w = @params.GetDouble("Duct_W", 300.0);
            diameter = @params.GetDouble("Duct_Phi", 400.0);
            // An undrawn pipe (no chained items) gets two items built at the alignment point: the
            // start faces against the alignment vector, and the end copies the start, faces
            // forward and carries Length. SetChainedItem(items) then places the end at Length
            // along its vector.
            if (this.ChainedItems.Count == 0) {
                this.Length = @params.GetDouble("Length", 450.0);
                items = new ChainedItems();
                item0 = new ChainedItem();
                item0.Size = new Size();
                // Any shape other than "Rect" creates a spiral-duct category section with the
                // diameter stored in both Value1 and Value2.
                if (s == "Rect") {
                    item0.Size.Category = "矩形ダクト系";
                    item0.Size.Value1 = w;
                    item0.Size.Value2 = defaultValue;
                }
                else {
                    item0.Size.Category = "スパイラルダクト系";
                    item0.Size.Value1 = diameter;
                    item0.Size.Value2 = diameter;
                }
                PartsAlignmentInfo info0 = this.PartsAlignmentInfo;
                item0.Vector = -info0.Vector;
                PartsAlignmentInfo info1 = this.PartsAlignmentInfo;
                item0.Normal = info1.Normal;
                item0.No = 1;
                PartsAlignmentInfo info2 = this.PartsAlignmentInfo;
                item0.Point = info2.Point;
                item0.ConnectEnd = true;
                item = new ChainedItem();
                item.Copy(item0);
                PartsAlignmentInfo info3 = this.PartsAlignmentInfo;
                item.Vector = info3.Vector;
                item.No = 2;
                item.Length = this.Length;
                item.ConnectEnd = true;
                items.Add(item0);
                items.Add(item);
                this.SetChainedItem(items);
            }
            else if (isSetSize) {
                if (s == "Rect") {
                    double widthValue = w;
                    string str1 = "Duct_W";
                    this.SetParameter(str1, widthValue.ToString());
                    double heightValue = defaultValue;
                    string str2 = "Duct_H";
                    this.SetParameter(str2, heightValue.ToString());
                }
                else if (s == "Circle") {
                    double diameterValue = diameter;
                    string str3 = "Duct_Phi";
                    this.SetParameter(str3, diameterValue.ToString());
                }
            }

            // Length, InnerFlange and T16 are written on every path. When not present in the
            // settings, InnerFlange and T16 default to true.
            this.Length = @params.GetDouble("Length", 450.0);
            this.InnerFlange = StringConvert.ToBoolean(@params.GetString("InnerFlange", "true"));
            this.T16 = StringConvert.ToBoolean(@params.GetString("T16", "true"));
            GC.KeepAlive(this);
        }
        #endregion
        #region "【CEQ形式出力】"

        /// <summary>
        /// CEQ形式で文字列を返す（1つの部材で2行以上 書き込み対象がある場合はオーバーライドで処理）
        /// </summary>
        /// <param name="ceqFile">出力先CEQファイル</param>
        /// <returns>成功の場合はCEQ形式の文字列、失敗の場合はnull</returns>
        public override string[] GetCEQFormat(CEQExportFile ceqFile)
        {
            // A null base format aborts the export with null; otherwise the base array is filled
            // in place from slot 4 on.
            string[] items = GetCEQFormatBase(ceqFile);
            if (items == null) return null;

            CEQExportChain[] chains = GetCEQExportChains(ceqFile);

            //線路が逆に登録されている場合、座標を入れ替える
            if (ceqFile.EntityInfoDict[this.ExternalID].Items[this.ID].Reverse) {
                CEQExportChain work = chains[1];
                chains[1] = chains[2];
                chains[2] = work;
            }

            //矩形ダクト形状なら各LEVELの矩形ダクトの固有の項目(03)を設定する
            if (chains[1].Item.Size.Type == SizeType.RectDuct) {

                //items[4]	接続口部材区分(3=矩形ダクト系部材)
                // items[5]	部材区分(1= 矩形ダクト(フランジなし)、	4 = 矩形ダクト(フランジあり))
                if (!this.T16 && !this.InnerFlange) {
                    items[4] = "3";
                    items[5] = "1";
                    items[6] = "WA=" + chains[1].Item.Size.W;
                    items[7] = "HA=" + chains[1].Item.Size.H;
                    items[8] = "0";
                }
                else {
                    items[4] = "3";
                    items[5] = "4";
                    items[6] = "WA=" + chains[1].Item.Size.W;
                    items[7] = "HA=" + chains[1].Item.Size.H;
                    // FG reports InnerFlange alone ("1" or "0"), so a T16-only rectangular pipe is
                    // written as flanged with FG=0.
                    items[8] = "FG=" + (this.InnerFlange ? "1" : "0");
                }
            }
            // 接続口形状が円形系なら各LEVELの円形ダクトの固有の項目(13)を設定する
            else if (chains[1].Item.Size.Type == SizeType.CircleDuct || chains[1].Item.Size.Type == SizeType.Unfixed) {
                //items[4]	接続口部材区分(13=円形ダクト系部材)
                // items[5]	部材区分(1=円形ダクト全般(フランジなし)、	3=円形ダクト全般(フランジあり))
                if (!this.T16 && !this.InnerFlange) {
                    items[4] = "13";
                    items[5] = "1";
                    items[6] = "DA=" + chains[1].Item.Size.Value1;
                    items[7] = "0";
                    items[8] = "0";
                }
                else {
                    items[4] = "13";
                    items[5] = "3";
                    items[6] = "DA=" + chains[1].Item.Size.Value1;
                    items[7] = "0";
                    items[8] = "0";
                }
            }

            items[9] = "0";
            items[10] = "0";

            items[11] = "0";

            items[11] = "0";

            items[12] = "0";

            items[13] = "0";

            items[14] = "0";

            items[15] = "0";
            items[16] = "0";
            items[17] = "0";
            items[18] = "0";
            items[19] = "0";
            items[20] = "0";
            items[21] = "0";
            items[22] = GetCEQFormatDuctIntegratedInfo(ceqFile);

            items[23] = GetCEQFormatDuctMaterial(ceqFile);

            //具材一体空調チャンバの形式記号（BECODE=0755 のみ出力）
            items[24] = "";

            uint gid = ceqFile.ViewportID;
            string singleCode = GetCEQSingleCode(ceqFile.FileVersion, gid);

            //item25	始点座標用単線路フラグ (0または1)
            items[25] = singleCode;

            // For file version 2.0 the reference point is the midpoint of the two ends, for
            // example (225,0,0) for (0,0,0) and (450,0,0); other versions use the start point.
            if(ceqFile.FileVersion == 2.0){
                Point temp1 = chains[1].Item.Point;
                Point temp2 = chains[2].Item.Point;
                Point tempp = temp1 + temp2;
                tempp = tempp/   2.0;
                items[26] = GetCEQPoint( ceqFile, tempp );
            }
            else{
                items[26] = GetCEQPoint(ceqFile, chains[1].Item.Point);
            }

            items[27] = GetCEQFormatChains(ceqFile, chains[1]);

            items[28] = GetCEQFormatChains(ceqFile, chains[2]);

            items[29] = "0";

            items[30] = "0";

            // The direction slots use the end item: its axis vector, then its YVector negated.
            items[31] = (chains[2].Item.Vector.ToCEQString());

            Point point1 = chains[2].Item.YVector * -1.0;
            items[32] = (point1.ToCEQString());

            items[33] = GetCEQPurposeCode(ceqFile);

            items[34] = GetCEQAirVolume();

            items[35] = (GetCEQConnectedMethodFormat(chains[1], chains[2], null, null));

            double dab = GetDuctThickness();
            // The thickness slot is the duct thickness followed by two literal zero fields.
            items[36] = (dab.ToString() + ",0,0");

            GC.KeepAlive(this);
            return items;
        }

        /// <summary>
        /// CEQ形式 節点情報出力（1つの部材で2節点以上を占める場合はオーバーライドで処理）
        /// </summary>
        public override ContainerNode[] GetCEQNodes(
            ContainerNode node,
            bool isParent,
            ContainerNode nodeBefore,
            ref bool reverse)
        {
            //理想的な処理順内であれば基本のGetCEQFormat動作で行けるが、おかしなケースが多いので、CEQ線路と部材の処理順がおかしい時と終端に部材が繋がった時は、GetCEQFormatをオーバーライドして処理を変更する。
            CEQExportChain[] chains = GetCEQNodeChains();

            //チェック用に比較し方向を戻す
            if (nodeBefore != null) {
                //終端に部材が繋がった時は、部材の方向を逆にする。部材は終端を見ないため。
                var Node0 = chains[1].Node;
                if (Node0 != null && Node0.ID == nodeBefore.ID) {
                    if (isParent) {
                        reverse = true;
                    }
                }
                else {
                    var Node1 = chains[2].Node;
                    if (Node1 != null && Node1.ID == nodeBefore.ID) {
                        if (!isParent) {
                            reverse = true;
                        }
                    }
                }
            }

            // The two returned nodes are in chain order, or in swapped order when reverse is true.
            ContainerNode[] rt = new ContainerNode[2];
            if (!reverse) {
                rt[0] = chains[1].Node;
                rt[1] = chains[2].Node;
            }
            else {
                rt[0] = chains[2].Node;
                rt[1] = chains[1].Node;
            }

            GC.KeepAlive(this);
            return rt;
        }

        /// <summary>
        /// 現在の設定が未定の装置か（クエスチョンマークで出力対象か）
        /// </summary>
        public override bool IsQuestionParts()
        {
            // A missing start item, or a kinked pair of items, marks the part as a question-mark
            // part.
            if (this.get_ChainedItem(1) == null) {
                GC.KeepAlive(this);
                return true;
            }
            // kink対応
            return IsKinkChainedItem(this.ChainedItems);

        }
        #endregion

        #region "静圧計算用"

        /// <summary>
        /// 静圧計算用の、部材の特性抵抗のデータを取得する
        /// </summary>
        public override bool GetStaticPressureResults(
            ContainerNode node,
            ContainerNode beforeNode,
            ContainerNode nextNode,
            bool reverseFlow,
            StaticPressureResults results)
        {
            // Base results are gathered first. When Size is null, the method returns true after
            // setting the object type, without adding a loss item.
            base.GetStaticPressureResults(node, beforeNode, nextNode, reverseFlow, results);

            results.ObjectType = StaticPressureResults.ObjectTypes.Parts;

            if (this.Size == null) {
                return true;
            }

            StaticPressureResult item = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);


            // Rubber-band points are copied only when at least two come back; otherwise RubberS
            // and RubberE keep their initial values.
            PointArray rubberPoints = GetStaticPressureResultRubberPointsForShapeTypeS(node, beforeNode, nextNode);
            if (rubberPoints.Count >= 2) {
                Point point0 = rubberPoints[0];
                item.RubberS = point0;
                Point point1 = rubberPoints[1];
                item.RubberE = point1;
            }

            item.ResultType = StaticPressureResult.ResultTypes.PressureLossResult;
            item.ObjectName = "ダクト";

            item.Coefficient = 0.0;

            // The pressure-loss unit is borrowed from a neighbouring route entity: the previous
            // node when it is a route, otherwise the next one. It is copied when that entity is a
            // Duct or a Pipe and left unset otherwise.
            uint v = 0;
            if ((beforeNode != null) && beforeNode.Movement.IsRoute()) {
                v = (uint)beforeNode.ID;
            }
            else if ((nextNode != null) && nextNode.Movement.IsRoute()) {
                v = (uint)nextNode.ID;
            }

            DbEntity item2 = this.FindEntity(v);
            if (item2 as Duct != null) {
                item.PressureLossUnit = ((Duct)item2).PressureLossUnit;
            }
            else {
                Pipe pipe = item2 as Pipe;
                if (pipe != null) {
                    item.PressureLossUnit = pipe.PressureLossUnit;
                }
            }
            // Lengths are converted from millimetres to metres (450 becomes 0.45).
            item.Length = (this.Length * 0.001);
            double roundSize;
            // Rectangular sections fill W and H and use an equivalent round diameter from the
            // calculation tables; round sections use Value1 as both the diameter and D.
            if (this.Size.IsRectDuctCategory()) {
                item.W = this.Size.W;
                item.H = this.Size.H;
                var tb = Application.CalculationTables;
                roundSize = ValleLia.Tools.CalculationTables.GetCircleDuctSize(this.Size.Value1, this.Size.Value2);
            }
            else {
                roundSize = this.Size.Value1;
                item.D = roundSize;
            }
            string path = "StaticSettings.Facility.Calculation.UseCircleSize";
            double sectionArea;
            // With the UseCircleSize setting on (the default), the area is π·d²/4 in m². Example:
            // d 400 mm gives 0.1257 m². With it off, the area is W·H in m²: 400×300 gives 0.12.
            if (Settings.GetBoolean(path, true)) {
                roundSize = roundSize * 0.001;
                sectionArea = ((roundSize * roundSize) * 0.25) * 3.1415926535897931;
            }
            else {
                double widthM = this.Size.W * 0.001;
                sectionArea = ((this.Size.H * widthM) * 0.001);
            }
            // Velocity is AirVolume divided by 3600 and by the area. Example: AirVolume 3600 with
            // area 0.1257 gives about 7.96. A zero area leaves Velocity unset.
            if (sectionArea > 0.0) {
                item.Velocity = (((this.AirVolume / 3600.0) / sectionArea));
            }
            results.Add(item);
            GC.KeepAlive(this);
            return true;
        }
        #endregion

        #region "【作図ウィザード部材編集関係】"

        /// <summary>
        /// このクラス専用の部材編集用クラスを取得する。
        /// これを実装しないと、単体のコピー時にエラーが発生する。
        /// </summary>
        public override FabricateDuctUnit GetFabricateDuctUnit()
        {
            // Returns a new editor bound to this pipe each time; per the summary, single-entity
            // copy fails without this override.
            return new FabricateDuctUnitOfShortPipe(this);
        }

        /// <summary>
        /// 部材、パラメータの配列をタブ区切りで取得する。
        /// 作図ウィザードの部材編集の機能で[S350]部材の各パラメータ文字列を
        /// 取得するために使用する
        ///
        /// 各データは Formula Engine CompareSheet から使用される事が想定される為
        /// Index 0 : 部材ID、 1 : 形状、 2 : 向き
        /// を入れたタプルのリストを返すので注意すること
        ///
        ///  Index 0 : 名称 -> id
        ///      1 : 値
        ///      2 : enum文字列型名称
        /// </summary>
        public override List<System.Tuple<string, string, string>> GetFabricateDuctExportValues_PartsInfos()
        {
            // Always three tuples: the part id "201" with the entity name, the shape (IF or OF
            // from InnerFlange), and a fixed orientation "0"/"なし".
            List<System.Tuple<string, string, string>> rtnlist =
                new List<System.Tuple<string, string, string>>();
            string item = "201";
            string defaultValue = "部材ID";
            rtnlist.Add(new System.Tuple<string, string, string>(defaultValue, item, base.EntityName));
            if (this.InnerFlange) {
                item = "内フランジ";
                defaultValue = "IF";
                rtnlist.Add(new System.Tuple<string, string, string>("形状", defaultValue, item));
            }
            else {
                item = "外フランジ";
                defaultValue = "OF";
                rtnlist.Add(new System.Tuple<string, string, string>("形状", defaultValue, item));
            }
            item = "0";
            defaultValue = "なし";
            rtnlist.Add(new System.Tuple<string, string, string>("向き", item, defaultValue));
            GC.KeepAlive(this);
            return (rtnlist);
        }

        /// <summary>
        /// 部材、パラメータの配列をタブ区切りで取得する。
        /// 作図ウィザードの部材編集の機能で[S400]パラメータの各文字列を
        /// 取得するために使用する
        ///
        /// 各データは Formula Engine CompareSheet から使用される事が想定される為
        /// Index 0 : W、 1 : H、 2 : L
        /// を入れたタプルのリストを返すので注意すること
        ///
        ///  Index 0 : 名称
        ///      1 : 値
        ///      2 : enum文字列型名称
        /// </summary>
        public override List<System.Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters()
        {
            bool rev;
            List<System.Tuple<string, string, string>> rtnlist =
                new List<System.Tuple<string, string, string>>();
            string defaultValue = "";
            string str2 = "";
            string str3 = "";
            string str4 = "";
            string str6 = "";
            double h;
            double w;
            // W and H come from the start section and are exchanged when IsFabricateDuctSizeSwap
            // is true. Example: Value1 400 and Value2 300, swapped, give W "300" and H "400". L is
            // the stored Length.
            rev = this.IsFabricateDuctSizeSwap();
            w = this.get_ChainedItem(1).Size.Value1;
            h = this.get_ChainedItem(1).Size.Value2;
            if (rev) {
                ValleLia.Math.Calc.Swap<double>(ref w, ref h); //向きを入れ替える。
            }
            str2 = "W";
            str6 = "";
            double widthValue = w;
            str4 = widthValue.ToString();
            rtnlist.Add(new System.Tuple<string, string, string>(str2, str4, str6));
            str2 = "H";
            str6 = "";
            double heightValue = h;
            str4 = heightValue.ToString();
            rtnlist.Add(new System.Tuple<string, string, string>(str2, str4, str6));
            str2 = "L";
            double length = this.Length;
            defaultValue = "";
            str3 = length.ToString();
            rtnlist.Add(new System.Tuple<string, string, string>(str2, str3, defaultValue));
            GC.KeepAlive(this);
            return (rtnlist);
        }
        #endregion



        #region "内部からもグローバルからも扱われるプロパティ応答メソッド"

        /// <summary>
        /// このオブジェクト自身の Runtime 上の型名称を返すプロパティ。
        /// 内部処理で使用されている
        /// BuildData01 : ContainerSetFlowDirectionSeriesProcess.cs
        ///         02 : CheckValidNodePathNoProcess.cs
        ///         03 : CheckValidNodePathProcess.cs
        ///         04 : CheckFlowDirectionRouteProcess.cs
        ///         05 : CheckIsolatedSectionOfBranchesNodeProcess.cs
        ///         06 : CheckSingleProcess.cs
        /// </summary>
        public override string EntityType
        {
            get {
                // Returns EntityTypeName rather than a literal, so the type checks in the
                // processes listed above compare against that shared name.
                return (EntityTypeName);
            }
        }
        #endregion

        #region "非保存系プロパティ"
        /// <summary>
        /// 集約機能の対応可否の応答
        /// </summary>
        public override bool EnableAggregate
        {
            get {
                // Always true, so short pipes take part in aggregation.
                return true;
            }
        }

        public override string AggregateGroupKey
        {
            get {
                // The fixed key "t16" groups every short pipe; GetAggregateData compares the
                // aggregate file's group keys against it.
                return "t16";
            }
        }

        /// <summary>
        /// 集約値変換機能の有効無効を返す。
        /// </summary>
        public virtual bool IsEnableWHNotation
        {
            get {
                // Always true: WH notation conversion is enabled for short pipes.
                return (true);
            }
        }

        public override string DuctShapeType
        {
            get {
                // Needs both ends: both rectangular gives "角", neither rectangular gives "丸", a
                // mix gives "角丸", and a missing end gives null.
                if ( this.get_ChainedItem(1) != null && this.get_ChainedItem(2) != null) {
                    if (this.get_ChainedItem(1).Size.IsRectDuctType() && this.get_ChainedItem(2).Size.IsRectDuctType()) {
                        GC.KeepAlive(this);
                        return ("角");
                    }
					if (!this.get_ChainedItem(1).Size.IsRectDuctType() && !this.get_ChainedItem(2).Size.IsRectDuctType()) {
                        GC.KeepAlive(this);
                        return ("丸");
                    }
                    return ("角丸");

                }
                return null;
            }
        }
        #endregion




        #region "集約関係"
        /// <summary>
        /// 集約機能で直管を集めた結果の、行レベルの集計対象データ(部材・パラメータ)を取得する
        /// </summary>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // A null aggregate file skips the group-key filter; a file that lacks the "t16" group
            // gets null, so the pipe is left out.
            if(aggregateFile != null && !aggregateFile.ContainsGroupKey(this.AggregateGroupKey)) {
                GC.KeepAlive(this);
                return null;
            }
            AggregateData[] aggregateData0;
            AggregateDataPipeDuct aggregateDataPipeDuct0;

            //短管＆T16の部材一行
            aggregateData0 = new AggregateData[1];

            aggregateDataPipeDuct0 = new AggregateDataPipeDuct();
            aggregateData0[0] = aggregateDataPipeDuct0;

            aggregateDataPipeDuct0.GroupKey = this.AggregateGroupKey;
            aggregateDataPipeDuct0.AssortGroup = this.GetAggregateGroupName(this.AggregateBunruiKey, this.AggregateGroupKey);

            //レイヤ
            Layer layer0 = base.FindLayer(this.LayerID);
            // A missing layer leaves the layer name empty instead of failing.
            string layerName = "";
            if (layer0 != null) {
                layerName = layer0.Name;
            }
            aggregateDataPipeDuct0.Layer = layerName;

            string floor = BaseFloorAggregate;
            aggregateDataPipeDuct0.Floor = floor;

            //系統、用途
            string systemPurpose;

            // Without a purpose, both the system purpose and the purpose name become "未設定", the
            // key becomes empty and the order index becomes 0. With a purpose, the key is
            // "Category|PurposeType".
            Purpose purpose0 = GetPurpose();
            if (purpose0 == null)
                systemPurpose = "未設定";
            else
                systemPurpose = purpose0.DisplayPurposeType;

            aggregateDataPipeDuct0.SystemPurpose = systemPurpose;

            string purposeName;
            if (purpose0 == null)
                purposeName = "未設定";
            else
                purposeName = purpose0.Name;

            aggregateDataPipeDuct0.Purpose = purposeName;

            string purposeKey;
            if (purpose0 == null)
                purposeKey = "";
            else
                purposeKey = purpose0.Category + "|" + purpose0.PurposeType;

            aggregateDataPipeDuct0.PurposeKey = purposeKey;

            int purposeOrder;
            if (purpose0 == null)
                purposeOrder = 0;
            else
                purposeOrder = Application.PurposeList.GetOrderIndex(purpose0.Category, purpose0.PurposeType);

            aggregateDataPipeDuct0.PurposeOrder = purposeOrder;

            //アイテム
            string item = GetPartsIDLanguageTranslateText("Facility.ShortPipe.ShortPipe");

            // The item label appends "(内フランジ・t<thickness>)", "(内フランジ)" or "(t<thickness>)"
            // depending on InnerFlange and T16, and appends nothing when both are off.
            if (this.InnerFlange) {
                if (this.T16) {
                    double thicknessT16 = GetDuctThicknessT16();
                    item = item + string.Format("({0}" + "・t" + thicknessT16.ToString() + ")", 
                        "内フランジ");
                }
                else {
                    item = item + string.Format("({0})", "内フランジ");
                }
            }
            else if (this.T16) {
                double thicknessT16 = GetDuctThicknessT16();
                item = item + "(t" + thicknessT16.ToString() + ")";
            }

            aggregateDataPipeDuct0.Item = item;

            //長さを集約用の寸法に設定
            string lengthText = null;
            // The length text comes from the ToolTipLength parameter (rounded); only when that
            // parameter does not resolve is Length rounded here. The size cell becomes, for
            // example, "400×300 450L".
            if (!GetParameter("ToolTipLength", ref lengthText)) {
                double roundedLength = Calc.Round(Length, 0);
                lengthText = roundedLength.ToString();
            }

            aggregateDataPipeDuct0.Size = SizeToString + " " + lengthText + "L";

            //用途コード取得
            SetAggregateCustomPropertyZoneData(arg, aggregateDataPipeDuct0);

            //フルID取得
            aggregateDataPipeDuct0.FullID = this.PartsID.FullID;

            //保温状態を取得
            aggregateDataPipeDuct0.Insulation = GetAggregateInsulation();

            //集計
            aggregateDataPipeDuct0.Value = 1.0;
            GC.KeepAlive(this);
            return aggregateData0;
        }

        #endregion



        /// <summary>
        /// コピー用クローンを作る。
        /// </summary>
        public override DbEntity Clone()
        {
            // Clone builds a fresh ShortPipe and fills it through Copy, which only delegates to
            // the base copy.
            ShortPipe clone = new ShortPipe();

            clone.Copy(this);

            return clone;
        }

        /// <summary>
        /// 部材の内容をコピーする。
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
        }

        #region "[オブジェクト情報取得、設定]"

        /// <summary>
        /// 保存データから部材のデータを読み込む
        /// </summary>
        /// <param name="reader">dictionaryReader</param>
        public override void Read(DictionaryReader reader)
        {
            // After the base read, the data list is reset to the defaults 450.0 and true, so a
            // saved file lacking either key keeps that default rather than a stale value.
            base.Read(reader);
            object[] parameters = new object[] { 450.0, true };

            this.data = GetDataList(parameters);
            bool innerFlange;
            double length = 0.0;
            innerFlange = false;
            if (reader.ReadDouble("Length", ref length)) {
                this.data[0] = length;
            }

            // The local starts as false, but it is stored only when the key is read, so an absent
            // key leaves the default true in slot 1.
            if (reader.ReadBoolean("InnerFlange", ref innerFlange)) {
                this.data[1] = innerFlange;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 部材のデータを保存データへ書き込む
        /// </summary>
        /// <param name="writer">dictionaryWriter</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            
            // Each slot is written only when it exists and is non-null, using the same keys Read
            // expects ("Length", "InnerFlange").
            if (this.data.Count > 0) {
                if (this.data[0] != null) {
                    double len = (double)this.data[0];
                    writer.WriteDouble("Length", len);
                }
            }

            if (this.data.Count > 1) {
                if (this.data[1] != null) {
                    bool innerFlange = (bool)this.data[1];
                    writer.WriteBoolean("InnerFlange", innerFlange);
                }
            }

            GC.KeepAlive(this);
        }
        #endregion

        #region "[パラメータ入出力]"

        /// <summary>
        /// Formula Engine 用のパラメーターを返す
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            Point point;
            double numericValue;
            bool rt = false;

            // The base point name is taken before GetUnfixedSizeText, which receives name by ref
            // and may alter it; the point-name checks at the end use linkedPointName, while the
            // other checks use the possibly altered name.
            string linkedPointName = StringConvert.GetParameterName(name);

            string unfixedSizeText = GetUnfixedSizeText(ref name); //サイズ未定時に付与する文字列

            // Height, OldFormatedSize and FormatedSize are resolved here before the base class.
            // Every other name goes to the base first, and a base hit returns immediately, so base
            // definitions win over the names handled below.
            if (name == "Height") {
                rt = true;
                // A vertical part whose start is higher reads the end instead. For example,
                // heights 3000 and 2500 give 2500, so Height is the lower end's height.
                int itemNo = 1;
                //135167 SGL縦ダクトの高さ寸法値は終端で取得する
                if (IsVerticalParts() && get_Height(1) > get_Height(2))
                    itemNo = 2;
                double temp = get_Height((short)itemNo);
                numericValue = Calc.RoundEntity(temp);
                value = numericValue.ToString();
            }
            else if (name == "OldFormatedSize") {
                value = this.FormatedSize;
                return true;
            }
            //矩形ダクトはサイズの表記が複雑
            else if (name == "FormatedSize") {
                value = this.FormatedSize;
                return true;
            }
            else if (base.GetParameter(name, ref value)) {
                return true;
            }

            // Each branch below sets rt to true when it recognises the name; an unknown name
            // returns false and leaves value unchanged.
            if (name == "Length" || name == "Length_L") {
                rt = true;
                numericValue = this.Length;
                value = numericValue.ToString();
            }
            else if (name == "ToolTipLength") {
                rt = true;

                // Rounded to zero decimals, so 450.4 reports "450".
                numericValue = Calc.Round(this.Length, 0);	//Calcクラス の Round は引数が小数点何桁か（以下）

                value = numericValue.ToString();
            }
            else if (name == "InnerFlange") {
                rt = true;
                bool innerFlange = this.InnerFlange;
                value = innerFlange.ToString();
            }
            else if (name == "T16") {
                rt = true;
                bool isT16 = this.T16;
                value = isT16.ToString();
            }

            else if (name == "TopHeight") {
                rt = true;
                numericValue = Calc.RoundEntity(get_TopHeight(1));  //始端のトップ高さを取得する
                value = numericValue.ToString();
            }
            else if (name == "BottomHeight") {
                rt = true;
                numericValue = Calc.RoundEntity(get_BottomHeight(1));  //始端のボトム高さを取得する
                value = numericValue.ToString();
            }
            else if (name == "Height1") {
                rt = true;
                numericValue = Calc.RoundEntity(get_Height(1));  //始端のチャンバーの中心高さを取得する
                value = numericValue.ToString();
            }
            else if (name == "Height2") {
                rt = true;
                numericValue = Calc.RoundEntity(get_Height(2));  //終端のチャンバーの中心高さを取得する
                value = numericValue.ToString();
            }
            else if (name == "VerticalHeight1") {
                rt = true;
                numericValue = Calc.RoundEntity(get_Height(1));  //始端のチャンバーの中心高さを取得する
                value = numericValue.ToString();
            }
            else if (name == "VerticalHeight2") {
                rt = true;
                numericValue = Calc.RoundEntity(get_Height(2));  //終端のチャンバーの中心高さを取得する
                value = numericValue.ToString();
            }
            else if (name == "TopHeight1") {
                rt = true;
                numericValue = Calc.RoundEntity(get_TopHeight(1));  //始端のトップ高さを取得する
                value = numericValue.ToString();
            }
            else if (name == "TopHeight2") {
                rt = true;
                numericValue = Calc.RoundEntity(get_TopHeight(2));  //終端のトップ高さを取得する
                value = numericValue.ToString();
            }
            else if (name == "BottomHeight1") {
                rt = true;
                numericValue = Calc.RoundEntity(get_BottomHeight(1));  //始端のボトム高さを取得する
                value = numericValue.ToString();
            }
            else if (name == "BottomHeight2") {
                rt = true;
                numericValue = Calc.RoundEntity(get_BottomHeight(2));  //終端のボトム高さを取得する
                value = numericValue.ToString();
            }
            else if (name == "Duct_W") {
                rt = true;
                // On a swapped section, the W and H names exchange their source values, and only
                // the start item is read, along with any unfixed-size marker text.
                if (this.IsSizeSwap()) {
                    value = GetDuctH(unfixedSizeText, new short[] { 1 }); //始端のDuctH + 未設定用文字列を返す
                }
                else {
                    value = GetDuctW(unfixedSizeText, new short[] { 1 }); //始端のDuctW + 未設定用文字列を返す
                }
            }
            else if (name == "Duct_H") {
                rt = true;
                if (this.IsSizeSwap()) {
                    value = GetDuctW(unfixedSizeText, new short[] { 1 }); //始端のDuctW + 未設定用文字列を返す
                }
                else {
                    value = GetDuctH(unfixedSizeText, new short[] { 1 }); //始端のDuctH + 未設定用文字列を返す
                }
            } 
            else if (name == "Duct_Phi") {
                rt = true;
                value = GetDuctPhi(unfixedSizeText, new short[] { 1 }); //始端のDuctPhi + 未設定用文字列を返す
            }
            else if (name == "TopHeightWithInsulation") {
                rt = true;
                numericValue = Calc.RoundEntity(get_TopHeightWithInsulation(1));  //始端のトップ保温を含む高さ
                value = numericValue.ToString();
            }
            else if (name == "BottomHeightWithInsulation") {
                rt = true;
                numericValue = Calc.RoundEntity(get_BottomHeightWithInsulation(1));  //始端のボトム保温を含む高さ
                value = numericValue.ToString();
            }
            else if (name == "TopHeight1WithInsulation") {
                rt = true;
                numericValue = Calc.RoundEntity(get_TopHeightWithInsulation(1));  //始端のトップ保温を含む高さ
                value = numericValue.ToString();
            }
            else if (name == "TopHeight2WithInsulation") {
                rt = true;
                numericValue = Calc.RoundEntity(get_TopHeightWithInsulation(2));  //終端のトップ保温を含む高さ
                value = numericValue.ToString();
            }
            else if (name == "BottomHeight1WithInsulation") {
                rt = true;
                numericValue = Calc.RoundEntity(get_BottomHeightWithInsulation(1));  //始端のボトム保温を含む高さ
                value = numericValue.ToString();
            }
            else if (name == "BottomHeight2WithInsulation") {
                rt = true;
                numericValue = Calc.RoundEntity(get_BottomHeightWithInsulation(2));  //終端のボトム保温を含む高さ
                value = numericValue.ToString();
            }

            else if (name == "BaseFloorName1") {
                rt = true;
                value = get_BaseFloorName(1);  //始端の階名
            }
            else if (name == "BaseFloorName2") {
                rt = true;
                value = get_BaseFloorName(2);  //終端の階名
            }

            //線路進行方向を考慮したパラメータを返す
            else if (name == "Height1_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    GetParameter("Height1", ref value);
                }
                else {
                    GetParameter("Height2", ref value);
                }
            }
            else if (name == "Height2_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    GetParameter("Height2", ref value);
                }
                else {
                    GetParameter("Height1", ref value);
                }
            }
            else if (name == "VerticalHeight1_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    GetParameter("VerticalHeight1", ref value);
                }
                else {
                    GetParameter("VerticalHeight2", ref value);
                }
            }
            else if (name == "VerticalHeight2_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    GetParameter("VerticalHeight2", ref value);
                }
                else {
                    GetParameter("VerticalHeight1", ref value);
                }
            }
            else if (name == "TopHeight1_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    GetParameter("TopHeight1", ref value);
                }
                else {
                    GetParameter("TopHeight2", ref value);
                }
            }
            else if (name == "TopHeight2_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    GetParameter("TopHeight2", ref value);
                }
                else {
                    GetParameter("TopHeight1", ref value);
                }
            }
            else if (name == "BottomHeight1_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    GetParameter("BottomHeight1", ref value);
                }
                else {
                    GetParameter("BottomHeight2", ref value);
                }
            }
            else if (name == "BottomHeight2_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    GetParameter("BottomHeight2", ref value);
                }
                else {
                    GetParameter("BottomHeight1", ref value);
                }
            }
            else if (name == "TopHeight1WithInsulation_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    GetParameter("TopHeight1WithInsulation", ref value);
                }
                else {
                    GetParameter("TopHeight2WithInsulation", ref value);
                }
            }
            else if (name == "TopHeight2WithInsulation_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    GetParameter("TopHeight2WithInsulation", ref value);
                }
                else {
                    GetParameter("TopHeight1WithInsulation", ref value);
                }
            }
            else if (name == "BottomHeight1WithInsulation_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    GetParameter("BottomHeight1WithInsulation", ref value);
                }
                else {
                    GetParameter("BottomHeight2WithInsulation", ref value);
                }
            }
            else if (name == "BottomHeight2WithInsulation_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    GetParameter("BottomHeight2WithInsulation", ref value);
                }
                else {
                    GetParameter("BottomHeight1WithInsulation", ref value);
                }
            }
            else if (name == "BaseFloorName1_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    GetParameter("BaseFloorName1", ref value);
                }
                else {
                    GetParameter("BaseFloorName2", ref value);
                }
            }
            else if (name == "BaseFloorName2_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    GetParameter("BaseFloorName2", ref value);
                }
                else {
                    GetParameter("BaseFloorName1", ref value);
                }
            }

            else if (linkedPointName == "OnLineTopCenter") {
                rt = true;
                double architecturalFraction = StringConvert.GetParameterBracketToDouble(name, 0);

                point = get_OnLineTopCenter(architecturalFraction);
                value = point.ToString();
            }
            else if (linkedPointName == "OnLineBottomCenter") {
                rt = true;
                double fraction = StringConvert.GetParameterBracketToDouble(name, 0);

                point = get_OnLineBottomCenter(fraction);
                value = point.ToString();
            }
            else if (linkedPointName == "OnLineRightCenter") {
                rt = true;
                double fraction = StringConvert.GetParameterBracketToDouble(name, 0);

                point = get_OnLineRightCenter(fraction);
                value = point.ToString();
            }
            else if (linkedPointName == "OnLineLeftCenter") {
                rt = true;
                double fraction = StringConvert.GetParameterBracketToDouble(name, 0);

                point = get_OnLineLeftCenter(fraction);
                value = point.ToString();
            }
            else if (linkedPointName == "OnLineTopCenterInnerFlange") {
                rt = true;
                double fraction = StringConvert.GetParameterBracketToDouble(name, 0);

                point = get_OnLineTopCenterInnerFlange(fraction);
                value = point.ToString();
            }
            else if (linkedPointName == "OnLineBottomCenterInnerFlange") {
                rt = true;
                double fraction = StringConvert.GetParameterBracketToDouble(name, 0);

                point = get_OnLineBottomCenterInnerFlange(fraction);
                value = point.ToString();
            }
            else if (linkedPointName == "OnLineRightCenterInnerFlange") {
                rt = true;
                double fraction = StringConvert.GetParameterBracketToDouble(name, 0);

                point = get_OnLineRightCenterInnerFlange(fraction);
                value = point.ToString();
            }
            else if (linkedPointName == "OnLineLeftCenterInnerFlange") {
                rt = true;
                double fraction = StringConvert.GetParameterBracketToDouble(name, 0);

                point = get_OnLineLeftCenterInnerFlange(fraction);
                value = point.ToString();
            }
            else if (linkedPointName == "OnLine") {
                rt = true;
                double fraction = StringConvert.GetParameterBracketToDouble(name, 0);

                point = get_OnLine(fraction);
                value = point.ToString();
            }
            else if (linkedPointName == "OnLineRidge") {
                // Ridge names take two bracket arguments: index 0 is the angle and index 1 the
                // position along the ridge.
                rt = true;
                double fraction = StringConvert.GetParameterBracketToDouble(name, 0);
                numericValue = StringConvert.GetParameterBracketToDouble(name, 1);

                point = get_OnLineRidge(fraction, numericValue);
                value = point.ToString();
            }
            else if (linkedPointName == "OnLineRidgeInnerFlange") {
                rt = true;
                double fraction = StringConvert.GetParameterBracketToDouble(name, 0);
                numericValue = StringConvert.GetParameterBracketToDouble(name, 1);

                // Uses the OnLineRidgeInnerFlange indexer defined above, with the angle and the
                // along-ridge position.
                point = this[fraction, numericValue];
                value = point.ToString();
            }
            else if (linkedPointName == "UpperPoint1") {
                rt = true;
                point = get_OnLineCircumOfLower(0.0);
                value = point.ToString();
            }
            else if (linkedPointName == "UpperPoint2") {
                rt = true;
                point = get_OnLineCircumOfLower(90.0);
                value = point.ToString();
            }
            else if (linkedPointName == "UpperPoint3") {
                rt = true;
                point = get_OnLineCircumOfLower(180.0);
                value = point.ToString();
            }
            else if (linkedPointName == "UpperPoint4") {
                rt = true;
                point = get_OnLineCircumOfLower(270.0);
                value = point.ToString();
            }
            else if (linkedPointName == "LowerPoint1") {
                rt = true;
                point = get_OnLineCircumOfUpper(0.0);
                value = point.ToString();
            }
            else if (linkedPointName == "LowerPoint2") {
                rt = true;
                point = get_OnLineCircumOfUpper(90.0);
                value = point.ToString();
            }
            else if (linkedPointName == "LowerPoint3") {
                rt = true;
                point = get_OnLineCircumOfUpper(180.0);
                value = point.ToString();
            }
            else if (linkedPointName == "LowerPoint4") {
                rt = true;
                point = get_OnLineCircumOfUpper(270.0);
                value = point.ToString();
            }
            else if (linkedPointName == "UpperPointInnerFlange1") {
                rt = true;
                point = get_OnLineCircumOfLowerInnerFlange(0.0);
                value = point.ToString();
            }
            else if (linkedPointName == "UpperPointInnerFlange2") {
                rt = true;
                point = get_OnLineCircumOfLowerInnerFlange(90.0);
                value = point.ToString();
            }
            else if (linkedPointName == "UpperPointInnerFlange3") {
                rt = true;
                point = get_OnLineCircumOfLowerInnerFlange(180.0);
                value = point.ToString();
            }
            else if (linkedPointName == "UpperPointInnerFlange4") {
                rt = true;
                point = get_OnLineCircumOfLowerInnerFlange(270.0);
                value = point.ToString();
            }
            else if (linkedPointName == "LowerPointInnerFlange1") {
                rt = true;
                point = get_OnLineCircumOfUpperInnerFlange(0.0);
                value = point.ToString();
            }
            else if (linkedPointName == "LowerPointInnerFlange2") {
                rt = true;
                point = get_OnLineCircumOfUpperInnerFlange(90.0);
                value = point.ToString();
            }
            else if (linkedPointName == "LowerPointInnerFlange3") {
                rt = true;
                point = get_OnLineCircumOfUpperInnerFlange(180.0);
                value = point.ToString();
            }
            else if (linkedPointName == "LowerPointInnerFlange4") {
                rt = true;
                point = get_OnLineCircumOfUpperInnerFlange(270.0);
                value = point.ToString();
            }
            GC.KeepAlive(this);
            return rt;
        }

        /// <summary>
        /// Formula Engine からセットされるパラメーターの処理
        /// </summary>
        public override bool SetParameter(string name, string value)
        {
            bool rt = false;
            Point empty;

            // A vertical part moves only its container node, by the target minus the lower end's
            // height; a horizontal part shifts BasePoint by the target minus the start height.
            // Example: start height 2500 and value "2800" shift +300 in Z.
            if (name == "Height") {
                rt = true;
                int itemNo = 1;
                if (this.IsVerticalParts()) {
                    if (this.get_Height(1) > this.get_Height(2))
                        itemNo = 2;
                    empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_Height((short)itemNo));
                    base.NodeMoveOnlyContainer(empty);
                }
                else {
                    double temp = this.get_Height(1);
                    empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - temp);
                    this.BasePoint = (this.BasePoint + empty);
                }
            }
            //拡張動作
            else if (base.SetParameter(name, value)) {
                return true;
            }

            if (name == "Length" || name == "Length_L") {
                rt = true;
                this.Length = StringConvert.ToDouble(value);
            }
            else if (name == "AddEdgeLength1") {
                rt = true;
                double startAddition = StringConvert.ToDouble(value);
                if (!Calc.IsNearZero(startAddition)) {
                    this.Length = (this.Length + startAddition);
                }
            }
            else if (name == "AddEdgeLength2") {
                rt = true;
                double endAddition = StringConvert.ToDouble(value);
                if (!Calc.IsNearZero(endAddition)) {
                    this.Length = (this.Length + endAddition);
                }
            }

            else if (name == "InnerFlange") {
                rt = true;
                this.InnerFlange = StringConvert.ToBoolean(value);
            }
            else if (name == "T16") {
                rt = true;
                this.T16 = StringConvert.ToBoolean(value);
            }

            else if (name == "TopHeight") {
                rt = true;
                // Plain height names shift the whole BasePoint in Z by the difference between the
                // target and the current height at the named end.
                empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_TopHeight(1));
                this.BasePoint = (this.BasePoint + empty);
            }
            else if (name == "BottomHeight") {
                rt = true;
                empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_BottomHeight(1));
                this.BasePoint = (this.BasePoint + empty);
            }
            else if (name == "Height1") {
                rt = true;
                empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_Height(1));
                this.BasePoint = (this.BasePoint + empty);
            }
            else if (name == "Height2") {
                rt = true;
                empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_Height(2));
                this.BasePoint = (this.BasePoint + empty);
            }
            else if (name == "VerticalHeight1") {
                // VerticalHeight names move only the container node by the Z difference instead of
                // shifting BasePoint.
                rt = true;
                empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_Height(1));
                this.NodeMoveOnlyContainer(empty);
            }
            else if (name == "VerticalHeight2") {
                rt = true;
                empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_Height(2));
                this.NodeMoveOnlyContainer(empty);
            }
            else if (name == "TopHeight1") {
                rt = true;
                empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_TopHeight(1));
                this.BasePoint = (this.BasePoint + empty);
            }
            else if (name == "TopHeight2") {
                rt = true;
                empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_TopHeight(2));
                this.BasePoint = (this.BasePoint + empty);
            }
            else if (name == "BottomHeight1") {
                rt = true;
                empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_BottomHeight(1));
                this.BasePoint = (this.BasePoint + empty);
            }
            else if (name == "BottomHeight2") {
                rt = true;
                empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_BottomHeight(2));
                this.BasePoint = (this.BasePoint + empty);
            }

            else if (name == "Duct_W") {
                rt = true;
                // Size writes always update both ends (items 1 and 2), so the two sections stay
                // equal; W and H exchange targets on a swapped section.
                if (this.IsSizeSwap()) {
                    SetDuctH(value, new short[] { 1, 2 });
                }
                else {
                    SetDuctW(value, new short[] { 1, 2 });
                }
            }
            else if (name == "Duct_H") {
                rt = true;
                if (this.IsSizeSwap()) {
                    SetDuctW(value, new short[] { 1, 2 });
                }
                else {
                    SetDuctH(value, new short[] { 1, 2 });
                }
            }
            else if (name == "Duct_Phi") {
                rt = true;
                SetDuctPhi(value, new short[] { 1, 2 });
            }

            else if (name == "TopHeightWithInsulation") {
                rt = true;
                empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_TopHeightWithInsulation(1));
                this.BasePoint = (this.BasePoint + empty);
            }
            else if (name == "BottomHeightWithInsulation") {
                rt = true;
                empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_BottomHeightWithInsulation(1));
                this.BasePoint = (this.BasePoint + empty);
            }
            else if (name == "TopHeight1WithInsulation") {
                rt = true;
                empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_TopHeightWithInsulation(1));
                this.BasePoint = (this.BasePoint + empty);
            }
            else if (name == "TopHeight2WithInsulation") {
                rt = true;
                empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_TopHeightWithInsulation(2));
                this.BasePoint = (this.BasePoint + empty);
            }
            else if (name == "BottomHeight1WithInsulation") {
                rt = true;
                empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_BottomHeightWithInsulation(1));
                this.BasePoint = (this.BasePoint + empty);
            }
            else if (name == "BottomHeight2WithInsulation") {
                rt = true;
                empty = new Point(0.0, 0.0, StringConvert.ToDouble(value) - this.get_BottomHeightWithInsulation(2));
                this.BasePoint = (this.BasePoint + empty);
            }

            else if (name == "Height1_Flow") {
                // Flow-aware writes redirect exactly like the reads in GetParameter, by calling
                // SetParameter again with the plain name chosen by IsReverseFlowDirection.
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    SetParameter("Height1", value);
                }
                else {
                    SetParameter("Height2", value);
                }
            }
            else if (name == "Height2_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    SetParameter("Height2", value);
                }
                else {
                    SetParameter("Height1", value);
                }
            }
            else if (name == "VerticalHeight1_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    SetParameter("VerticalHeight1", value);
                }
                else {
                    SetParameter("VerticalHeight2", value);
                }
            }
            else if (name == "VerticalHeight2_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    SetParameter("VerticalHeight2", value);
                }
                else {
                    SetParameter("VerticalHeight1", value);
                }
            }
            else if (name == "TopHeight1_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    SetParameter("TopHeight1", value);
                }
                else {
                    SetParameter("TopHeight2", value);
                }
            }
            else if (name == "TopHeight2_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    SetParameter("TopHeight2", value);
                }
                else {
                    SetParameter("TopHeight1", value);
                }
            }
            else if (name == "BottomHeight1_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    SetParameter("BottomHeight1", value);
                }
                else {
                    SetParameter("BottomHeight2", value);
                }
            }
            else if (name == "BottomHeight2_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    SetParameter("BottomHeight2", value);
                }
                else {
                    SetParameter("BottomHeight1", value);
                }
            }
            else if (name == "TopHeight1WithInsulation_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    SetParameter("TopHeight1WithInsulation", value);
                }
                else {
                    SetParameter("TopHeight2WithInsulation", value);
                }
            }
            else if (name == "TopHeight2WithInsulation_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    SetParameter("TopHeight2WithInsulation", value);
                }
                else {
                    SetParameter("TopHeight1WithInsulation", value);
                }
            }
            else if (name == "BottomHeight1WithInsulation_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    SetParameter("BottomHeight1WithInsulation", value);
                }
                else {
                    SetParameter("BottomHeight2WithInsulation", value);
                }
            }
            else if (name == "BottomHeight2WithInsulation_Flow") {
                rt = true;
                if (this.IsReverseFlowDirection()) {
                    SetParameter("BottomHeight2WithInsulation", value);
                }
                else {
                    SetParameter("BottomHeight1WithInsulation", value);
                }
            }
            GC.KeepAlive(this);
            return rt;
        }

        #endregion


        #region "[プロパティ情報取得、状態取得]"

        /// <summary>
        /// エラーチェックを行う。
        /// エラー無い場合falseを返す
        /// </summary>
        public override bool CheckParameters(StringCollection errs)
        {
            // Adds no checks of its own; the base result is returned unchanged, false meaning no
            // error.
            return (base.CheckParameters(errs));
        }

        /// <summary>
        /// プロパティ名称リストの取得
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            ChainedItem chainedItem;
            bool isSameHeight = false;
            //部材場所用
            StringCollection item = base.GetPropertyIDs(arg);

            // Length_L and InnerFlange are always listed. The size properties are exchanged so
            // that round pipes list Phi and rectangular pipes list W and H, never both.
            item.Add("Duct.Length_L"); //物理部材長さプロパティは位置明細で使用

            item.Add("Duct.InnerFlange");

            if (this.IsShowCenterLine()) {
                item.Remove("Route.Duct_W");
                item.Remove("Route.Duct_H");
                item.Add("Route.Duct_Phi");
            }
            else {
                item.Remove("Route.Duct_Phi");
                item.Add("Route.Duct_W");
                item.Add("Route.Duct_H");
            }

            //ダクト基準端の高さが同じであれば
            if (Calc.IsNearValue(this.get_ChainedItem(1).Point.Z, this.get_ChainedItem(2).Point.Z)) {
                //2端のダクトの幅、高さが同じであれば
                chainedItem = this.get_ChainedItem(2);
                if (this.get_ChainedItem(1).Size.IsEquals(chainedItem.Size, Size.GetSizeTable(base.DocumentSettings))) {
                    item.Add("Route.TopHeight");
                    item.Add("Route.BottomHeight");
                    //トップ保温を含む高さプロパティは保温がある場合のみ出力する
                    if (!Calc.IsNearZero(this.InsulationThickness)) {
                        item.Add("Route.TopHeightWithInsulation");
                        item.Add("Route.BottomHeightWithInsulation");
                    }
                    isSameHeight = true;
                }
            }

            // Otherwise, per-end floor names are listed. Vertical parts get only the vertical
            // heights, and other parts get the flow-aware height, top and bottom pairs (with
            // insulation pairs when insulated).
            if (!isSameHeight) {
                item.Add("Route.BaseFloorName1_Flow");
                item.Add("Route.BaseFloorName2_Flow");
                if (this.IsVerticalParts()) {
                    item.Add("Route.VerticalHeight1_Flow");
                    item.Add("Route.VerticalHeight2_Flow");
                }
                else {
                    item.Add("Route.Height1_Flow");
                    item.Add("Route.Height2_Flow");
                    item.Add("Route.TopHeight1_Flow");
                    item.Add("Route.TopHeight2_Flow");
                    item.Add("Route.BottomHeight1_Flow");
                    item.Add("Route.BottomHeight2_Flow");
                    //トップ保温を含む高さプロパティは保温がある場合のみ出力する
                    if (!Calc.IsNearZero(this.InsulationThickness)) {
                        item.Add("Route.TopHeight1WithInsulation_Flow");
                        item.Add("Route.TopHeight2WithInsulation_Flow");
                        item.Add("Route.BottomHeight1WithInsulation_Flow");
                        item.Add("Route.BottomHeight2WithInsulation_Flow");
                    }
                }
            }

            //設計出図のT16プロパティはUI表示プロパティ検索文字列の対象から除外
            item.Remove("Parts." + "板厚t1.6");
            item.Remove("Design.HatchStyleType");
            item.Remove("Design.HatchPitch");
            item.Remove("Design.HatchWidth");

            GC.KeepAlive(this);
            return base.UnionExternalPartsPropertyIDs(item);
        }


        /// <summary>
        /// プロパティの特性値を取得する
        /// </summary>
        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            // A non-Normal base state is returned as is. Among Normal states, the listed length,
            // flange, size and height IDs stay Normal; the two floor names and the six numbering
            // IDs become read-only; all other IDs keep the base state.
            DbEntity.PropertyState rt = base.GetPropertyState(propertyID);
            if (rt == DbEntity.PropertyState.Normal) {
                if (propertyID == "Duct.Length" || propertyID == "Duct.Length_L") {
                    rt = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Duct.InnerFlange" ||
                    propertyID == "Route.Duct_W" ||
                    propertyID == "Route.Duct_H" ||
                    propertyID == "Route.Duct_Phi" ||
                    propertyID == "Route.Duct_W1" ||
                    propertyID == "Route.Duct_H1" ||
                    propertyID == "Route.Duct_W2" ||
                    propertyID == "Route.Duct_H2" ||
                    propertyID == "Route.TopHeight" ||
                    propertyID == "Route.BottomHeight" ||
                    propertyID == "Route.TopHeightWithInsulation" ||
                    propertyID == "Route.BottomHeightWithInsulation" ||
                    propertyID == "Route.Height1_Flow" ||
                    propertyID == "Route.Height2_Flow" ||
                    propertyID == "Route.VerticalHeight1_Flow" ||
                    propertyID == "Route.VerticalHeight2_Flow" ||
                    propertyID == "Route.TopHeight1_Flow" ||
                    propertyID == "Route.TopHeight2_Flow" ||
                    propertyID == "Route.BottomHeight1_Flow" ||
                    propertyID == "Route.BottomHeight2_Flow" ||
                    propertyID == "Route.TopHeight1WithInsulation_Flow" ||
                    propertyID == "Route.TopHeight2WithInsulation_Flow" ||
                    propertyID == "Route.BottomHeight1WithInsulation_Flow" ||
                    propertyID == "Route.BottomHeight2WithInsulation_Flow") {
                    rt = DbEntity.PropertyState.Normal;
                }
                else {
                    if (propertyID == "Route.BaseFloorName1_Flow" ||
                        propertyID == "Route.BaseFloorName2_Flow" ||
                        propertyID == "Fabricate.NumberingIndividualName" ||
                        propertyID == "Fabricate.NumberingIndividualNumber" ||
                        propertyID == "Fabricate.NumberingFabricateName" ||
                        propertyID == "Fabricate.NumberingFabricateNumber" ||
                        propertyID == "Fabricate.NumberingPrefabName" ||
                        propertyID == "Fabricate.NumberingPrefabNumber") {
                        rt = DbEntity.PropertyState.ReadOnly;
                    }
                    GC.KeepAlive(this);
                    return rt;
                }
            }
            else if (rt != DbEntity.PropertyState.Normal) {
                //変更できない
                GC.KeepAlive(this);
                return rt;
            }

            if (propertyID.StartsWith("Parts.")) {
                rt = GetExternalPartsPropertyState(propertyID, DbEntity.PropertyState.Normal);
            }
            GC.KeepAlive(this);
            return rt;
        }
        #endregion


        #region "[検査]"

        /// <summary>
        /// 部材エクスプローラで表示するグループ化キー
        /// </summary>
        public override string GetExpSelGroup()
        {
            // The explorer group key is the folder ID plus the T16 flag text, for example
            // "…\True".
            return this.PartsID.FolderFullID + "\\" + this.T16;
        }

        /// <summary>
        /// 部材エクスプローラで表示する部材化キー
        /// </summary>
        public override string GetExpSelItem()
        {
            //パイプとダクは系統や用途も部材化キー
            string rt = this.PartsID.FullID + "\\" + this.T16 + "\\" + this.Length;
            if(this.get_ChainedItem(1) != null) {
                if (this.get_ChainedItem(1).Size.IsRectDuctType()) {
                    rt = rt + "\\" + this.get_ChainedItem(1).Size.Value1;
                    rt = rt + "\\" + this.get_ChainedItem(1).Size.Value2;
                }
                else {
                    rt = rt + "\\" + this.get_ChainedItem(1).Size.Value1;
                }
            }
            GC.KeepAlive(this);
            return rt;
        }
        #endregion

        #region "[部材グラフィックス用]"
        /// <summary>
        /// カーソル近接判定用の点郡情報を作る
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            ChainedItem item;
            double oppositeAngle;
            double ridgeAngle;
            double f = 0.0;
            double depth = 0.0;
            double thickness = 0.0;
            Point point4;
            Point point5;

            // Snap targets are added to the base set only when both ends exist; with either end
            // missing the method returns null, discarding the base points.
            SearchPoints rt = base.CreateSearchPoints(drawingSurface);
            item = this.items[1];
            ChainedItem item2 = this.items[2];

            if (item != null && item2 != null) {
                // The start axis is transformed into view space when a surface is given, and
                // IsNearXY on it chooses between line-type targets and the sixteen circumference
                // points further below.
                Point item0Vector = this.get_ChainedItem(1).Vector;
                if (drawingSurface != null) {
                    Matrix transformMatrix = drawingSurface.TransformMatrix;
                    item0Vector.op_MultiplicationAssignment(transformMatrix);
                }
                if (!item0Vector.IsNearXY()) {
                    // Single depiction adds only the centre line between the two ends.
                    if (this.canSingleDepiction(drawingSurface)) {
                        rt.AddOnLine("OnLine", item.Point, item2.Point, drawingSurface);
                    }
                    else if (this.IsShowCenterLine()) {
                        Point yVector3 = item.YVector;
                        //フラットオートメーションの強制的プラン表示対応
                        if (drawingSurface != null) {
                            Point temp0 = item.Vector;
                            temp0.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
                            yVector3 = temp0.Vertical();
                            yVector3.op_MultiplicationAssignment(drawingSurface.TransformReverseMatrix);
                        }
                        Point yVector4 = item.YVector;
                        ridgeAngle = Plane.GetAngle(Point.Empty, item.Vector, yVector4, yVector3);
                        ridgeAngle = Angle.Revise360(ridgeAngle);
                        oppositeAngle = Angle.Revise360(ridgeAngle + 180.0);
                        ridgeAngle = Calc.Round(ridgeAngle);
                        oppositeAngle = Calc.Round(oppositeAngle);
                        Point onLineCircumOfUpper = this.get_OnLineCircumOfUpper(ridgeAngle);
                        Point onLineCircumOfLower = this.get_OnLineCircumOfLower(ridgeAngle);
                        Line line0 = new Line(onLineCircumOfLower, onLineCircumOfUpper);
                        rt.AddOnLine(PrmName.get_OnLineRidges(ridgeAngle), line0, drawingSurface);
                        Point point = this.get_OnLineCircumOfUpper(oppositeAngle);
                        Point point2 = this.get_OnLineCircumOfLower(oppositeAngle);
                        Line line = new Line(point2, point);
                        rt.AddOnLine(PrmName.get_OnLineRidges(oppositeAngle), line, drawingSurface);
                        point4 = this.get_OnLineCircumOfUpperInnerFlange(ridgeAngle);
                        point5 = this.get_OnLineCircumOfLowerInnerFlange(ridgeAngle);
                        Line line2 = new Line(point5, point4);
                        string closeBracket = "]";
                        // Inner-flange ridge targets are named "OnLineRidgeInnerFlange[angle]",
                        // matching the bracket form that GetParameter parses.
                        rt.AddOnLine(string.Concat("OnLineRidgeInnerFlange[", ridgeAngle) + closeBracket, line2, drawingSurface);
                        Point point6 = this.get_OnLineCircumOfUpperInnerFlange(oppositeAngle);
                        Point point7 = this.get_OnLineCircumOfLowerInnerFlange(oppositeAngle);
                        Line line3 = new Line(point7, point6);
                        string closeBracket2 = "]";
                        rt.AddOnLine(string.Concat("OnLineRidgeInnerFlange[", oppositeAngle) + closeBracket2, line3, drawingSurface);
                        rt.AddOnLine("OnLine", item.Point, item2.Point, drawingSurface);
                    }
                    else {
                        // Rectangular sections add flange-offset edges only when InnerFlange is
                        // set, then always the four plain edges; all of them use the start item's
                        // size at both ends.
                        if (this.InnerFlange) {
                            this.GetFlangeSize(item, ref depth, ref f, ref thickness);
                            Point vector16 = item.Normal * ((item.Size.Value2 * 0.5) + f);
                            Point point12 = item2.Point + vector16;
                            Point vector17 = item.Normal * ((item.Size.Value2 * 0.5) + f);
                            Point point3 = item.Point + vector17;
                            rt.AddOnLine("OnLineTopCenterInnerFlange", point3, point12, drawingSurface);
                            Point vector18 = item.Normal * ((item.Size.Value2 * 0.5) + f);
                            Point point13 = item2.Point - vector18;
                            Point vector19 = item.Normal * ((item.Size.Value2 * 0.5) + f);
                            Point point14 = item.Point - vector19;
                            rt.AddOnLine("OnLineBottomCenterInnerFlange", point14, point13, drawingSurface);
                            Point vector20 = item.YVector * ((item.Size.Value1 * 0.5) + f);
                            Point point32 = item2.Point + vector20;
                            Point vector21 = item.YVector * ((item.Size.Value1 * 0.5) + f);
                            Point point33 = item.Point + vector21;
                            rt.AddOnLine("OnLineRightCenterInnerFlange", point33, point32, drawingSurface);
                            Point vector22 = item.YVector * ((item.Size.Value1 * 0.5) + f);
                            Point point34 = item2.Point - vector22;
                            Point vector23 = item.YVector * ((item.Size.Value1 * 0.5) + f);
                            Point point35 = item.Point - vector23;
                            rt.AddOnLine("OnLineLeftCenterInnerFlange", point35, point34, drawingSurface);
                        }
                        Point vector24 = item.Normal * item.Size.Value2 * 0.5;
                        Point point36 = item2.Point + vector24;
                        Point vector25 = item.Normal * item.Size.Value2 * 0.5;
                        Point point37 = item.Point + vector25;
                        rt.AddOnLine("OnLineTopCenter", point37, point36, drawingSurface);
                        Point vector26 = item.Normal * item.Size.Value2 * 0.5;
                        Point point38 = item2.Point - vector26;
                        Point vector27 = item.Normal * item.Size.Value2 * 0.5;
                        Point point39 = item.Point - vector27;
                        rt.AddOnLine("OnLineBottomCenter", point39, point38, drawingSurface);
                        Point vector28 = item.YVector * item.Size.Value1 * 0.5;
                        Point point40 = item2.Point + vector28;
                        Point vector29 = item.YVector * item.Size.Value1 * 0.5;
                        Point point41 = item.Point + vector29;
                        rt.AddOnLine("OnLineRightCenter", point41, point40, drawingSurface);
                        Point vector30 = item.YVector * item.Size.Value1 * 0.5;
                        Point point87 = item2.Point - vector30;
                        Point vector31 = item.YVector * item.Size.Value1 * 0.5;
                        Point point88 = item.Point - vector31;
                        rt.AddOnLine("OnLineLeftCenter", point88, point87, drawingSurface);
                    }
                }
                //フラットオートメーションの強制的プラン表示対応
                else if (this.IsShowCenterLine()) {
                    Point onLineCircumOfLower90 = this.get_OnLineCircumOfLowerInnerFlange(0.0);
                    rt.AddPoint("UpperPointInnerFlange1", onLineCircumOfLower90, drawingSurface);
                    onLineCircumOfLower90 = this.get_OnLineCircumOfLowerInnerFlange(90.0);
                    rt.AddPoint("UpperPointInnerFlange2", onLineCircumOfLower90, drawingSurface);
                    onLineCircumOfLower90 = this.get_OnLineCircumOfLowerInnerFlange(180.0);
                    rt.AddPoint("UpperPointInnerFlange3", onLineCircumOfLower90, drawingSurface);
                    onLineCircumOfLower90 = this.get_OnLineCircumOfLowerInnerFlange(270.0);
                    rt.AddPoint("UpperPointInnerFlange4", onLineCircumOfLower90, drawingSurface);
                    Point onLineCircumOfUpper90 = this.get_OnLineCircumOfUpperInnerFlange(0.0);
                    rt.AddPoint("LowerPointInnerFlange1", onLineCircumOfUpper90, drawingSurface);
                    onLineCircumOfUpper90 = this.get_OnLineCircumOfUpperInnerFlange(90.0);
                    rt.AddPoint("LowerPointInnerFlange2", onLineCircumOfUpper90, drawingSurface);
                    onLineCircumOfUpper90 = this.get_OnLineCircumOfUpperInnerFlange(180.0);
                    rt.AddPoint("LowerPointInnerFlange3", onLineCircumOfUpper90, drawingSurface);
                    onLineCircumOfUpper90 = this.get_OnLineCircumOfUpperInnerFlange(270.0);
                    rt.AddPoint("LowerPointInnerFlange4", onLineCircumOfUpper90, drawingSurface);
                    Point onLineCircumOfLower17 = this.get_OnLineCircumOfLower(0.0);
                    rt.AddPoint("UpperPoint1", onLineCircumOfLower17, drawingSurface);
                    onLineCircumOfLower17 = this.get_OnLineCircumOfLower(90.0);
                    rt.AddPoint("UpperPoint2", onLineCircumOfLower17, drawingSurface);
                    onLineCircumOfLower17 = this.get_OnLineCircumOfLower(180.0);
                    rt.AddPoint("UpperPoint3", onLineCircumOfLower17, drawingSurface);
                    onLineCircumOfLower17 = this.get_OnLineCircumOfLower(270.0);
                    rt.AddPoint("UpperPoint4", onLineCircumOfLower17, drawingSurface);
                    Point onLineCircumOfUpper17 = this.get_OnLineCircumOfUpper(0.0);
                    rt.AddPoint("LowerPoint1", onLineCircumOfUpper17, drawingSurface);
                    onLineCircumOfUpper17 = this.get_OnLineCircumOfUpper(90.0);
                    rt.AddPoint("LowerPoint2", onLineCircumOfUpper17, drawingSurface);
                    onLineCircumOfUpper17 = this.get_OnLineCircumOfUpper(180.0);
                    rt.AddPoint("LowerPoint3", onLineCircumOfUpper17, drawingSurface);
                    onLineCircumOfUpper17 = this.get_OnLineCircumOfUpper(270.0);
                    rt.AddPoint("LowerPoint4", onLineCircumOfUpper17, drawingSurface);
                }
                GC.KeepAlive(this);
                return rt;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 同アライメントグループで部材の高さをどの位置に合わせるかの候補を取得する。
        /// </summary>
        public override SpotCreateAlignmentItem[] GetAlignmentItems(Viewport viewport, string alignmentKey, SpotCreateAlignmentHeights alignmentHeight)
        {
            // Returns null unless both ends exist. Candidates are gathered from the two end
            // points, possibly shifted to the top or bottom face.
            if (this.get_ChainedItem(1) != null && this.get_ChainedItem(2) != null) {
                SpotCreateAlignmentItems rt = new SpotCreateAlignmentItems();

                Point point1 = this.get_ChainedItem(1).Point;
                Point point2 = this.get_ChainedItem(2).Point;
                //Normalで垂直かチェックする
                Point tempP = this.get_ChainedItem(2).YVector;
                double distanceZ = this.get_ChainedItem(2).Vector.Z;
                // Treated as a horizontal run when the axis is not parallel to Z and its Z
                // component does not exceed both the YVector's and the Normal's Z components;
                // otherwise the vertical handling further down applies.
                if (!Point.ZVector.IsParallel(this.get_ChainedItem(2).Vector) &&
                    (!(System.Math.Abs(distanceZ) > System.Math.Abs(tempP.Z)) || !(System.Math.Abs(distanceZ) > System.Math.Abs(this.get_ChainedItem(2).Normal.Z))))
                {
                    Point normal = Normal;
                    // The entity Normal is reversed when it points downward, so Top always moves
                    // up and Bottom always moves down.
                    if (normal.ComponentsOfVector(Point.ZVector) < 0.0)
                        normal.Reverse();

                    if (alignmentHeight == SpotCreateAlignmentHeights.Top) {
                        Point halfNormal;
                        // The shift is half of Value2 for a rectangular end and half of Value1 for
                        // a round one. Example: Value2 300 gives 150 up for Top or 150 down for
                        // Bottom, applied to each end with its own size.
                        if (this.get_ChainedItem(1).Size.IsRectDuctType())
                            halfNormal = normal * (this.get_ChainedItem(1).Size.Value2 * 0.5);
                        else
                            halfNormal = normal * (this.get_ChainedItem(1).Size.Value1 * 0.5);
                        point1.op_AdditionAssignment(halfNormal);

                        if (this.get_ChainedItem(2).Size.IsRectDuctType())
                            halfNormal = normal * (this.get_ChainedItem(2).Size.Value2 * 0.5);
                        else
                            halfNormal = normal * (this.get_ChainedItem(2).Size.Value1 * 0.5);
                        point2.op_AdditionAssignment(halfNormal);
                    }
                    else if (alignmentHeight == SpotCreateAlignmentHeights.Bottom) {
                        Point halfNormal;
                        if (this.get_ChainedItem(1).Size.IsRectDuctType())
                            halfNormal = normal * (this.get_ChainedItem(1).Size.Value2 * 0.5);
                        else
                            halfNormal = normal * (this.get_ChainedItem(1).Size.Value1 * 0.5);
                        point1.op_SubtractionAssignment(halfNormal);

                        if (this.get_ChainedItem(2).Size.IsRectDuctType())
                            halfNormal = normal * (this.get_ChainedItem(2).Size.Value2 * 0.5);
                        else
                            halfNormal = normal * (this.get_ChainedItem(2).Size.Value1 * 0.5);
                        point2.op_SubtractionAssignment(halfNormal);
                    }

                    // The start point is tagged 1 and the end point 2. Rectangular ends add both
                    // side points tagged 0, and the midpoint (tag 0) is added only when both ends
                    // have the same shape type.
                    rt.AddItem(1, point1);

                    if (this.get_ChainedItem(1).Size.IsRectDuctType()) {
                        Point point11 = this.get_ChainedItem(1).YVector * (this.get_ChainedItem(1).Size.Value1 * 0.5);
                        Point item6 = point1 + point11;
                        rt.AddItem(0, item6);
                        Point vector = this.get_ChainedItem(1).YVector * (this.get_ChainedItem(1).Size.Value1 * 0.5);
                        Point item7 = point1 - vector;
                        rt.AddItem(0, item7);
                    }

                    if (this.get_ChainedItem(1).Size.IsRectDuctType() ==
                        this.get_ChainedItem(2).Size.IsRectDuctType()) {
                        Point item8 = (point1 + point2) / 2.0;
                        rt.AddItem(0, item8);
                    }

                    rt.AddItem(2, point2);

                    if (this.get_ChainedItem(2).Size.IsRectDuctType()) {
                        Point point21 = this.get_ChainedItem(2).YVector * (this.get_ChainedItem(2).Size.Value1 * 0.5);
                        Point item9 = point2 + point21;
                        rt.AddItem(0, item9);
                        Point point3 = this.get_ChainedItem(2).YVector * (this.get_ChainedItem(2).Size.Value1 * 0.5);
                        Point item10 = point2 - point3;
                        rt.AddItem(0, item10);
                    }

                    return rt.ToArray();
                }
                
                // For a vertical run, Top picks the higher end and Bottom the lower one; otherwise
                // the key "Connect" gives the start point and anything else gives the midpoint.
                if (alignmentHeight == SpotCreateAlignmentHeights.Top) {
                    if (point1.Z > point2.Z)
                        rt.AddItem(1, point1);
                    else
                        rt.AddItem(2, point2);
                }
                else if (alignmentHeight == SpotCreateAlignmentHeights.Bottom) {
                    if (point1.Z < point2.Z)
                        rt.AddItem(1, point1);
                    else
                        rt.AddItem(2, point2);
                }
                else if (alignmentKey == "Connect") {
                    rt.AddItem(0, point1);
                }
                else {
                    Point item2 = (point1 + point2) * 0.5;
                    rt.AddItem(0, item2);
                }


                return rt.ToArray();
            }

            return null;
        }

        /// <summary>
        /// グリップやTriModeが示すトラッカーを返す。
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Tracker tracker;

            // A null base result is replaced by an empty set, so callers always receive a
            // collection.
            Trackers rt = base.CreateTrackers(drawingSurface);
            if (rt == null) {
                rt = new Trackers();
            }
            // Offset, sub-move and move-on-axis trackers are added only when the pipe is not in
            // single depiction or belongs to no container; a single-depiction pipe inside a
            // container keeps only the base trackers.
            if (!this.canSingleDepiction(drawingSurface) || this.ContainerID == 0) {
                this.OffsetPipeCreateTracker(rt, drawingSurface);

                #region "TriModeを追加する"
                Trackers items = null;
                Tracker tracker2 = this.CreateSubMoveTracker(drawingSurface);
                if (tracker2 != null) {
                    rt.Add(tracker2);
                }
                items = this.CreateModifyOnAxisTrackers(drawingSurface);
                if ((items != null) && (items.Count > 0)) {
                    IEnumerator<Tracker> enumerator = items.List.GetEnumerator();
                    if (enumerator.MoveNext()) {
                        do {
                            tracker = enumerator.Current;
                            rt.Add(tracker);
                        }
                        while (enumerator.MoveNext());
                    }
                }
                #endregion
            }
            GC.KeepAlive(this);
            return rt;
        }
        #endregion

        #region "[インターフェイス情報取得]"
        /// <summary>
        /// IMeasureのMoveメソッド
        /// </summary>
        /// <returns></returns>
        public virtual bool MeasureMove(MeasureArg arg) {
            // Identical point names cannot define a move and give false; Backup then runs before
            // the two named points are parsed.
            if (arg.BasePointName == arg.MovePointName) {
                GC.KeepAlive(this);
                return false;
            }
            base.Backup();
            string pointText = null;
            if (!GetParameter(arg.BasePointName, ref pointText)) {
                GC.KeepAlive(this);
                return false;
            }
            Point point0 = Point.Parse(pointText);

            if (!GetParameter(arg.MovePointName, ref pointText)) {
                GC.KeepAlive(this);
                return false;
            }
            Point movePoint = Point.Parse(pointText);

            Point vector = base.Vector;
            Point normal = base.Normal;
            // Only full 3D axis measurements are handled; anything else returns false.
            if (arg.GetAxisType(normal, vector) != MeasureArg.AxisTypes.AXIS_3D) {
                GC.KeepAlive(this);
                return false;
            }

            Rectangle rectangle1 = default(Rectangle);

            // The measured rectangle spans the pipe's length and its start Value1 in the
            // Normal/Vector plane, centred at BasePoint plus half Length along Vector minus half
            // Value1 along Normal. Example: base (0,0,0), X axis, Normal Z, Length 450 and Value1
            // 400 give (225,0,-200).
            Point vOut = base.Normal * this.get_ChainedItem(1).Size.Value1 * 0.5;
            Point temp0 = (base.Vector * this.Length);
            Point temp1 = temp0 * 0.5;
            Point offsetPoint = this.BasePoint + temp1 - vOut;
            rectangle1.Center = offsetPoint;

            rectangle1.Width = this.Length;
            rectangle1.Height = this.get_ChainedItem(1).Size.Value1;
            rectangle1.Normal = base.Normal;
            rectangle1.Vector = base.Vector;

            if (arg.MeasureMoveRectangle( ref rectangle1, point0, movePoint))
            {
                // The displacement is the new left edge centre, raised back by half Value1, minus
                // BasePoint. Example: width 500 centred at (250,0,-200) gives zero displacement
                // and a Length of 500.
                Point example1 = this.BasePoint;
                Point example2 = base.Normal * this.get_ChainedItem(1).Size.Value1 * 0.5;
                Point example3 = rectangle1.Center - base.Vector * rectangle1.Width * 0.5 + example2 - example1;

                Container container;

                container = this.FindEntity(this.ContainerID) as Container;

                // The container moves the pipe, Length takes the new width, then the container
                // rebuilds this entity by ID. Without a container nothing moves, yet true is still
                // returned.
                if (container != null)
                {
                    DbEntities entities;
                    entities = new DbEntities();
                    entities.Add(this);
                    container.MoveContainer(entities, example3);

                    this.Length = rectangle1.Width;

                    container.ReplaceContainer(this.ID, ContainerNode.WorkFlag.RemakeById);
                }
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// IMeasureWHLength用
        /// </summary>
        /// <returns></returns>
        public virtual bool GetWHLength(
            string linkedPointName0,
            string linkedPointName1,
            Point vector,
            ref double wLength,
            ref double hLength)
        {
            double w1 = 0.0;
            double h1 = 0.0;
            double annotation;
            double otherSize;
            double size;
            Point point0;
            Point point1;
            string pointText = null;

            // Round pipes never report W/H lengths.
            if (this.IsShowCenterLine()) {
                return false;
            }

            Plane plane = new Plane();
            Plane plane2 = new Plane();
            Plane plane3 = new Plane();
            Plane plane4 = new Plane();

            double temp = 0.0;
            double f = 0.0;
            double thickness = 0.0;
            // The flange offset f is read only for an inner flange; otherwise it stays 0.
            if (this.InnerFlange)
                this.GetFlangeSize(this.items[1], ref temp, ref f, ref thickness);

            // The measure direction picks the axis. YVector measures Value1 against Value2; Normal
            // measures Value2 against Value1. Two planes sit at ± half the measured size, and any
            // other direction returns false.
            if (vector.IsParallel(base.YVector))
            {
                annotation = this.items[1].Size.Value1;
                otherSize = this.items[1].Size.Value2;
                size = annotation * 0.5;
                plane.Normal = base.YVector;
                plane.Point = this.items[1].Point + plane.Normal * size;
                plane2.Normal = -base.YVector;
                plane2.Point = this.items[1].Point + plane2.Normal * size;

                //ダクトのサイズがダクト基準線に交差しない場合を想定して
                //内側寸法と外側寸法で交差判定を行う
                if (this.InnerFlange)
                {
                    w1 = f * 2.0 + annotation;
                    h1 = f * 2.0 + otherSize;
                    plane3 = plane;
                    plane3.Move(plane.Normal * f);
                    plane4 = plane2;
                    plane4.Move(plane2.Normal * f);
                }
            }
            else if (vector.IsParallel(base.Normal))
            {
                annotation = this.items[1].Size.Value2;
                otherSize = this.items[1].Size.Value1;
                size = annotation * 0.5;
                plane.Normal = base.Normal;
                plane.Point = this.items[1].Point + plane.Normal * size;
                plane2.Normal = -base.Normal;
                plane2.Point = this.items[1].Point + plane2.Normal * size;

                //ダクトのサイズがダクト基準線に交差しない場合を想定して
                //内側寸法と外側寸法で交差判定を行う
                if (this.InnerFlange)
                {
                    w1 = f * 2.0 + annotation;
                    h1 = f * 2.0 + otherSize;
                    plane3 = plane;
                    plane3.Move(plane.Normal * f);
                    plane4 = plane2;
                    plane4.Move(plane2.Normal * f);
                }
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!this.GetParameter(linkedPointName0, ref pointText))
            {
                return false;
            }
            point0 = Point.Parse(pointText);

            if (!this.GetParameter(linkedPointName1, ref pointText))
            {
                return false;
            }
            point1 = Point.Parse(pointText);

            // Points on opposite nominal faces report the nominal sizes; otherwise, for an inner
            // flange, points on opposite flange faces report the enlarged sizes, and anything else
            // gives false.
            if (plane.Contains(point0) && plane2.Contains(point1) || plane.Contains(point1) && plane2.Contains(point0))
            {
                wLength = annotation;
                hLength = otherSize;
                GC.KeepAlive(this);
                return true;
            }

            if (this.InnerFlange && 
                (plane3.Contains(point0) && plane4.Contains(point1) || 
                plane3.Contains(point1) && plane4.Contains(point0)) ){
                wLength = w1;
                hLength = h1;
                GC.KeepAlive(this);
                return (true);

            }

            return false;
        }

        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            // Delegates the axis-constrained edit to ModifyOnAxisPoint.
            this.ModifyOnAxisPoint(arg);
        }
        #endregion


        #region "[動的オブジェクト関係]"
        /// <summary>
        /// 自分自身またはそれに付随するエレメント群がビュー直線上に含まれるかどうか？
        /// (フィルター処理用) [IntersectsViewport経由で使用]
        /// </summary>
        public override bool IntersectsViewportClipBox(Viewport viewport)
        {
            Point vOut;
            Point point0;
            ChainedItem item0;
            bool rt;

            // Only the midpoint of the two ends is tested against the clip box, so a pipe whose
            // midpoint lies outside is filtered out even if an end lies inside.
            item0 = this.items[1];

            point0 = this.items[2].Point;
            vOut = (item0.Point + point0) * 0.5;
            rt = viewport.ClipBox.Intersects(vOut);
            GC.KeepAlive(this);
            return (rt);
        }

        /// <summary>
        /// 平行で見たビューに対して、自分自身のEntityが指定階高内に含まれるかどうか？
        /// </summary>
        public override bool IntersectsFloorRange(Viewport viewport)
        {
            Point origin;
            ChainedItem item0;
            bool rt;

            // The floor-range test likewise uses only the midpoint of the two ends.
            item0 = this.items[1];

            origin = this.items[2].Point;
            origin = (item0.Point + origin) * 0.5;
            rt = this.IntersectsFloorRange(viewport, origin);
            GC.KeepAlive(this);
            return rt;
        }

        /// <summary>
        /// 重複線路として扱うかどうかの判定基準点を返す
        /// </summary>
        public override PointArray GetBasePointForOverlapEntity()
        {
            // The overlap test uses both end points, shifted by the external base point for
            // external entities.
            PointArray pointArray0 = new PointArray();
            pointArray0.Add(this.get_ChainedItem(1).Point);
            pointArray0.Add(this.get_ChainedItem(2).Point);

            //孫フォルダ出力に対応しているか？ 
            if (IsExternal) {
                Point externalBasePoint = base.ExternalBasePoint;
                pointArray0.Move(externalBasePoint);
            }

            GC.KeepAlive(this);
            return (pointArray0);

        }
        #endregion


        #region "[チェック]"
        /// <summary>
        /// 部材の視認性チェック対象色を取得する
        /// </summary>
        public override bool GetCheckModeFireCompartmentColor(ref System.Drawing.Color color)
        {
            // The colour starts as Empty and is changed only for ducts whose segment between the
            // two ends crosses fire-compartment lines; then entry 10 of the configured colours is
            // returned with true.
            color = System.Drawing.Color.Empty;
            if (IsDuct()) {
                Point vOut = get_ChainedItem(2).Point;
                Point point0 = get_ChainedItem(1).Point;
                if (GetFireCompartmentCrossLines(point0, vOut, true)) {
                    System.Drawing.Color[] colors;
                    colors = this.CheckModeSetting.CheckFireCompartmentColors;
                    color = colors[10];
                    return (true);
                }
            }
            return (false);
        }
        #endregion


        #region "[外郭用座標計算メソッド]"

        /// <summary>
        /// 部材の高さ幅を加味した外郭用の直方体を返す
        /// </summary>
        public override Box GetAlignmentBoundingBox(IDrawingSurface drawingSurface)
        {
            // The box takes the entity's Normal and Vector as axes and starts centred at
            // BasePoint; when GetPrimitives returns null it is returned in that state.
            Box rt = new Box();

            Point normal = base.Normal;
            Point vector = base.Vector;
            rt.Normal = normal;
            rt.Vector = vector;

            rt.Center = base.BasePoint;

            bool first = true;

            Primitives.Primitives primitives = this.GetPrimitives(drawingSurface);
            if (primitives != null) {
                first = true;
                Primitive item;
                Point point0;
                foreach(string FaceName in primitives.Keys) {
                    item = primitives[FaceName];
                    // Primitives whose keys start with "Rectangle" or "centerline" are skipped.
                    // The first remaining one sets the centre, and all eight corners of each
                    // remaining primitive's box expand the area.
                    if (!FaceName.StartsWith("Rectangle") &&
                        !FaceName.StartsWith("centerline")) {
                        Box box0 = item.GetBoundingBox(normal, vector);
                        if (first) {
                            rt.Center = box0.Center;
                            first = false;
                        }
                        int cornerIndex = 0;
                        do {
                            point0 = box0.get_Edge(cornerIndex);
                            rt.ExpandArea(point0);
                            cornerIndex = cornerIndex + 1;
                        }
                        while (cornerIndex < 8);
                    }
                }
            }
            GC.KeepAlive(this);
            return rt;
        }
        #endregion

        #region "初期化"
        /// <summary>
        /// 部材が参照するプロパティ値を初期化する
        /// </summary>
        public override void InitializeData()
        {
            //数値、フラグ(真不偽)
            this.Data = GetDataList(new object[] { 450.0, true });
            GC.KeepAlive(this);
        }
        #endregion

    }
}
