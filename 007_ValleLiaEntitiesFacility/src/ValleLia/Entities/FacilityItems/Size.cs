/*
 * Stores the cross-section size of a pipe, refrigerant pair or triple pipe, rectangular or round
 * duct, or electrical route. A size is a category string, a SizeType derived from that string, and
 * a list of SizeElement value pairs. Every named property reads and writes that list by position.
 * Typed views such as W/H, GasInside/LiquidInside and Diameter map onto numbered Value slots,
 * while Width, Height, Area and the text methods dispatch on the type. Category conversion,
 * comparison and equality go through a SizeTable passed in or taken from Application. Copy, Read
 * and Write carry the category, type and element list together, so the type stays in step with the
 * category.
 */
using System;
using System.Collections.Generic;

using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Tools;

namespace ValleLia.Entities.FacilityItems
{
    /// <summary>
    /// Slot layout used throughout. Element 0 holds Value1/Value2 (inside/outside, W/H, diameter,
    /// or gas inside/outside). Element 1 holds Value3/Value4 (liquid inside/outside, or the outer
    /// W/H of a rectangular duct). Element 2 holds Value5/Value6 (the second gas line of a triple
    /// pipe, or the explicit W/H of a pair pipe). Element 3 holds Value7/Value8 (the explicit W/H
    /// of a triple pipe). Missing elements read as zero.
    /// </summary>
    [Serializable]
    public class Size
    {
        #region sizeCategory
        /// <summary>
        /// Duct category names. They are compared by string value in the Is...Category predicates,
        /// and GetSizeType maps them to a SizeType. The rectangular and rectangular-cardboard names
        /// give RectDuct and the round name gives CircleDuct. The spiral, vinyl and
        /// polygon-cardboard names fall through to Pipe.
        /// </summary>
        public const string sizeRectDuctCategory = "矩形ダクト系";
        public const string sizeCircleDuctCategory = "円形ダクト系";
        public const string sizeSpiralDuctCategory = "スパイラルダクト系";
        public const string sizeVinylDuctCategory = "ビニル管（ダクト）系";
        public const string sizeRectCardboardDuctCategory = "矩形ダンボールダクト系";
        public const string sizePolygonCardboardDuctCategory = "多角形ダンボールダクト系";
        public const string sizeRefrigerantPipeCategory = "冷媒ペア管系";      

        /// <summary>
        /// Electrical category names. The rack, duct, raceway and busduct names map to RectDuct in
        /// GetSizeType, and the flexible-pipe and cable names map to CircleDuct. IsElCategory and
        /// IsElPipeCategory group them for the category checks below.
        /// </summary>
        public const string sizeElRackCategory = "ケーブルラック系";
        public const string sizeElDuctCategory = "ケーブルダクト系";
        public const string sizeElLacewayCategory = "レースウェイ系";
        public const string sizeElBusductCategory = "バスダクト系";
        public const string sizeElCablePipeCategory = "ケーブル系";
        public const string sizeElPipeThickCategory = "厚鋼電線管系";
        public const string sizeElPipeThinCategory = "薄鋼電線管系";
        public const string sizeElFlexiblePipeCategory = "電気可とう管系";
        public const string sizeElPipeResinThickCategory = "樹脂被覆薄鋼電線管系";
        public const string sizeElPipeResinThinCategory = "樹脂被覆厚鋼電線管系";
        public const string sizeElPipeMetalCategory = "金属製可とう電線管系";
        public const string sizeElPipeSteelCategory = "鋼管(電線管)系";
        public const string sizeElPipePolyCategory = "波付硬質ポリエチレン電線管系";

        /// <summary>
        /// Pipe category names. Apart from the triple refrigerant name, which maps to
        /// RefrigerantPipe3, each of these maps to SizeType.Pipe in GetSizeType. They also decide
        /// the drawing-rule tab grouping and the bender and bend-radius sets.
        /// </summary>
        public const string sizePolyPipeCategory = "ポリ管系";
        public const string sizeRefrigerantPipe3Category = "冷媒トリプル管系";
        public const string sizeCastIronCategory = "鋳鉄管系";
        public const string sizeSgpPipeCategory = "鋼管系";
        public const string sizeSusPipeCategory = "ステンレス鋼管系";
        public const string sizeSusthinPipeCategory = "ステンレス鋼管（薄肉）系";
        public const string sizeCupPipeCategory = "銅管系";
        public const string sizeSanitaryCategory = "ステンレス鋼サニタリー管系";
        public const string sizeCopperRefrigerantPipeCategory = "銅管（冷媒）系";

        /// <summary>
        /// The default category and type agree with GetSizeType, which returns Pipe for the
        /// steel-pipe category. The sizes list is left null until a Value setter or Read creates
        /// it.
        /// </summary>
        public Size()
        {
            this.type = SizeType.Pipe;
            this.sizeCategory = sizeSgpPipeCategory;
        }
        #endregion

        #region fields
        /// <summary>
        /// Set only through Category, Copy or Read. The Category setter recomputes type at the same
        /// time.
        /// </summary>
        private string sizeCategory;   // 口径名
        /// <summary>
        /// Drives every typed dispatch. It changes only in the constructor, the Category setter,
        /// Copy and Read, and Read takes the stored value rather than deriving it from the
        /// category.
        /// </summary>
        private SizeType type;          // 口径タイプ
        /// <summary>
        /// May be null or shorter than needed. Every Value getter checks Count first and returns 0
        /// for a missing slot, and the setters extend the list only when they are storing a nonzero
        /// value.
        /// </summary>
        protected List<SizeElement> sizes;  // 口径(複数タイプに対応・0が常に配管のサイズを記録する・幅、高さなど)
        #endregion

        /// <summary> サイズ0（配管などの内径サイズ、矩形ダクトなら幅（内側））が設定されていないとき true</summary>
        public bool IsDesignMode() { return Math.Calc.IsNearZero(this.Value1); }

        #region accessors
        /// <summary>
        /// Storing zero into an empty list does nothing, so a size that was never set keeps no
        /// elements. Any other value creates element 0 when needed and overwrites Size1.
        /// </summary>
        public double Value1 { get { return this.sizes != null && 0 < this.sizes.Count ? this.sizes[0].Size1 : 0d; }
                               set {
                                    if (this.sizes == null) this.sizes = new List<SizeElement>();
                                    if (this.sizes.Count == 0 && value == 0d) return;
                                    if (this.sizes.Count == 0) this.sizes.Add(new SizeElement());
                                    this.sizes[0].Size1 = value; }
                             }
        /// <summary>
        /// Zero is ignored in every case, even when element 0 already exists, so this setter can
        /// never clear the outside value. ZeroOutSide and H2 write that slot directly instead.
        /// </summary>
        public double Value2 { get { return this.sizes != null && 0 < this.sizes.Count ? this.sizes[0].Size2 : 0d; }
                               set { if (value == 0d) return;
                                     if (this.sizes == null) this.sizes = new List<SizeElement>();
                                     if (this.sizes.Count == 0) this.sizes.Add(new SizeElement());
                                     this.sizes[0].Size2 = value; }
                             }
        /// <summary>
        /// Intermediate elements are created only when the value is nonzero. For example, setting
        /// Value3 = 12.7 on an empty list adds elements 0 and 1 and writes sizes[1].Size1, leaving
        /// sizes[0] at zero. Setting zero when element 1 is missing returns early, but when element
        /// 1 exists the zero is stored.
        /// </summary>
        protected double Value3 { get { return this.sizes != null && 1 < this.sizes.Count ? this.sizes[1].Size1 : 0d; } 
                                set {
                                    if (this.sizes == null) this.sizes = new List<SizeElement>(); 
                                    if (this.sizes.Count == 0 && value == 0d) return;
                                    if (this.sizes.Count == 0) this.sizes.Add(new SizeElement());
                                    if (this.sizes.Count == 1 && value == 0d) return;
                                    if (this.sizes.Count == 1) this.sizes.Add(new SizeElement());
                                    this.sizes[1].Size1 = value; }
                             }
        protected double Value4 { get { return this.sizes != null && 1 < this.sizes.Count ? this.sizes[1].Size2 : 0d; }
                                set {
                                    if (this.sizes == null) this.sizes = new List<SizeElement>(); 
                                    if (this.sizes.Count == 0 && value == 0d) return;
                                    if (this.sizes.Count == 0) this.sizes.Add(new SizeElement());
                                    if (this.sizes.Count == 1 && value == 0d) return;
                                    if (this.sizes.Count == 1) this.sizes.Add(new SizeElement());
                                    this.sizes[1].Size2 = value; }
                             }
        /// <summary>
        /// Same growth rule extended to element 2. Setting Value5 on a one-element list appends
        /// elements 1 and 2, and only sizes[2].Size1 gets the value.
        /// </summary>
        protected double Value5 { get { return this.sizes != null && 2 < this.sizes.Count ? this.sizes[2].Size1 : 0d; }
                                set {
                                    if (this.sizes == null) this.sizes = new List<SizeElement>(); 
                                    if (this.sizes.Count == 0 && value == 0d) return;
                                    if (this.sizes.Count == 0) this.sizes.Add(new SizeElement());
                                    if (this.sizes.Count == 1 && value == 0d) return;
                                    if (this.sizes.Count == 1) this.sizes.Add(new SizeElement());
                                    if (this.sizes.Count == 2 && value == 0d) return;
                                    if (this.sizes.Count == 2) this.sizes.Add(new SizeElement());
                                    this.sizes[2].Size1 = value; }
                             }
        protected double Value6 { get { return this.sizes != null && 2 < this.sizes.Count ? this.sizes[2].Size2 : 0d; }
                                set {
                                    if (this.sizes == null) this.sizes = new List<SizeElement>(); 
                                    if (this.sizes.Count == 0 && value == 0d) return;
                                    if (this.sizes.Count == 0) this.sizes.Add(new SizeElement());
                                    if (this.sizes.Count == 1 && value == 0d) return;
                                    if (this.sizes.Count == 1) this.sizes.Add(new SizeElement());
                                    if (this.sizes.Count == 2 && value == 0d) return;
                                    if (this.sizes.Count == 2) this.sizes.Add(new SizeElement());
                                    this.sizes[2].Size2 = value; }
                             }
        /// <summary>
        /// Same rule extended to element 3, which holds the explicit triple-pipe width. A nonzero
        /// write can grow the list from empty to four elements in one call.
        /// </summary>
        protected double Value7 { get { return this.sizes != null && 3 < this.sizes.Count ? this.sizes[3].Size1 : 0d; }
                                set {
                                    if (this.sizes == null) this.sizes = new List<SizeElement>();
                                    if (this.sizes.Count == 0 && value == 0d) return;
                                    if (this.sizes.Count == 0) this.sizes.Add(new SizeElement());
                                    if (this.sizes.Count == 1 && value == 0d) return;
                                    if (this.sizes.Count == 1) this.sizes.Add(new SizeElement());
                                    if (this.sizes.Count == 2 && value == 0d) return;
                                    if (this.sizes.Count == 2) this.sizes.Add(new SizeElement());
                                    if (this.sizes.Count == 3 && value == 0d) return;
                                    if (this.sizes.Count == 3) this.sizes.Add(new SizeElement());
                                    this.sizes[3].Size1 = value; }
                             }
        protected double Value8 { get { return this.sizes != null && 3 < this.sizes.Count ? this.sizes[3].Size2 : 0d; }
                                set {
                                    if (this.sizes == null) this.sizes = new List<SizeElement>(); 
                                    if (this.sizes.Count == 0 && value == 0d) return;
                                    if (this.sizes.Count == 0) this.sizes.Add(new SizeElement());
                                    if (this.sizes.Count == 1 && value == 0d) return;
                                    if (this.sizes.Count == 1) this.sizes.Add(new SizeElement());
                                    if (this.sizes.Count == 2 && value == 0d) return;
                                    if (this.sizes.Count == 2) this.sizes.Add(new SizeElement());
                                    if (this.sizes.Count == 3 && value == 0d) return;
                                    if (this.sizes.Count == 3) this.sizes.Add(new SizeElement());
                                    this.sizes[3].Size2 = value; }
        }
        /// <summary>
        /// The type checks in these typed accessors only report through Application.Message when
        /// Application.Debug is set. The read or write always goes ahead on the underlying Value
        /// slot, whatever the type.
        /// </summary>
        public double Inside { get { if(!this.IsPipeType()) { if (Application.Debug) { Application.Message.Error("配管ではないサイズで内径サイズを取得しようとしました"); } }
                                    return this.Value1; }
                               set { if (!this.IsPipeType()) { if (Application.Debug) { Application.Message.Error("配管ではないサイズで内径サイズを設定しようとしました"); } }
                                    this.Value1 = value; } }
        /// <summary>
        /// Converts Value1 to millimetres through the application SizeTable, using this size's own
        /// category as the unit context.
        /// </summary>
        public double MillimeterInside { get { if (!this.IsPipeType() && !IsCircleDuctType()) { if (Application.Debug) { Application.Message.Error("配管、円形ダクトではないサイズで内径サイズを取得しようとしました"); } }
                               string category = sizeCategory; return Application.SizeTable.ExchangeSizeMillimeter(this.Value1, category); } }
        public double Outside { get { if (!this.IsPipeType()) { if (Application.Debug) { Application.Message.Error("配管ではないサイズで外径サイズを取得しようとしました"); } }
                                    return this.Value2; }
                                set {if (!this.IsPipeType()) { if (Application.Debug) { Application.Message.Error("配管ではないサイズで外径サイズを設定しようとしました"); } }
                                     this.Value2 = value; } }
        /// <summary>
        /// W and H alias Value1 and Value2, so on a rectangular duct they are the inner dimensions.
        /// The H setter inherits the Value2 rule that ignores zero.
        /// </summary>
        public double W { get { if (!this.IsRectDuctType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズでダクト幅を取得しようとしました", sizeRectDuctCategory)); } }
                                return this.Value1; }
                          set {if (!this.IsRectDuctType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズでダクト幅を設定しようとしました", sizeRectDuctCategory)); } }
                               this.Value1 = value; } }
        /// <summary>
        /// Falls back to the inner W while only element 0 exists, so a duct without explicit outer
        /// sizes reports its inner sizes as outer. The setter writes Value3, which creates element
        /// 1 on the first nonzero write.
        /// </summary>
        public double WOutside { get { if (!this.IsRectDuctType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズでダクト幅を取得しようとしました", sizeRectDuctCategory)); } }
                                        return this.sizes != null && 1 < this.sizes.Count ? this.Value3 : this.Value1; }
                                 set {if (!this.IsRectDuctType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズでダクト幅を設定しようとしました", sizeRectDuctCategory)); } }
                                      this.Value3 = value; } }
        public double H { get { if (!this.IsRectDuctType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズでダクト高さを取得しようとしました", sizeRectDuctCategory)); } }
                                return this.Value2; }
                          set { if (!this.IsRectDuctType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズでダクト高さを設定しようとしました", sizeRectDuctCategory)); } }
                                this.Value2 = value; } }
        public double HOutside { get { if (!this.IsRectDuctType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズでダクト高さを取得しようとしました", sizeRectDuctCategory)); } }
                                        return this.sizes != null && 1 < this.sizes.Count ? this.Value4 : this.Value2; }
                                 set { if (!this.IsRectDuctType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズでダクト高さを設定しようとしました", sizeRectDuctCategory)); } }
                                       this.Value4 = value; } }
        /// <summary>
        /// Reads like H, but the setter writes sizes[0].Size2 directly, creating element 0 if
        /// needed. Unlike H it can therefore store zero.
        /// </summary>
        public double H2 { get { if (!this.IsRectDuctType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズでダクト高さを取得しようとしました", sizeRectDuctCategory)); } }
                                 return this.Value2; }
                           set {if (!this.IsRectDuctType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズでダクト高さを設定しようとしました", sizeRectDuctCategory)); } }
                                if (this.sizes == null) this.sizes = new List<SizeElement>();
                                if (this.sizes.Count == 0) this.sizes.Add(new SizeElement());
                                this.sizes[0].Size2 = value; } }
        public double Diameter { get { if (!this.IsCircleDuctType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで口径を取得しようとしました", sizeCircleDuctCategory)); } }
                                        return this.Value1; }
                                 set {if (!this.IsCircleDuctType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで口径を設定しようとしました", sizeCircleDuctCategory)); } }
                                      this.Value1 = value; } }
        /// <summary>
        /// For refrigerant pipes element 0 is the gas line (inside/outside) and element 1 the
        /// liquid line (Value3/Value4). Triple pipes add the second gas line in element 2.
        /// </summary>
        public double GasInside { get { if (!this.IsRefrigerantPipeType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズでガス管のサイズを取得しようとしました", sizeRefrigerantPipeCategory)); } }
                                      return this.Value1; }
                                  set {if (!this.IsRefrigerantPipeType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズでガス管のサイズを設定しようとしました", sizeRefrigerantPipeCategory)); } }
                                       this.Value1 = value; } }
        public double GasOutside { get { if (!this.IsRefrigerantPipeType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズでガス管のサイズを取得しようとしました", sizeRefrigerantPipeCategory)); } }
                                       return this.Value2; }
                                   set { if (!this.IsRefrigerantPipeType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズでガス管のサイズを設定しようとしました", sizeRefrigerantPipeCategory)); } }
                                         this.Value2 = value; } }
        public double LiquidInside { get { if (!this.IsRefrigerantPipeType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで液管のサイズを取得しようとしました", sizeRefrigerantPipeCategory)); } }
                                      return this.Value3; }
                                  set {if (!this.IsRefrigerantPipeType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで液管のサイズを設定しようとしました", sizeRefrigerantPipeCategory)); } }
                                       this.Value3 = value; } }
        public double LiquidOutside { get { if (!this.IsRefrigerantPipeType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで液管のサイズを取得しようとしました", sizeRefrigerantPipeCategory)); } }
                                       return this.Value4; }
                                    set {if (!this.IsRefrigerantPipeType()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで液管のサイズを設定しようとしました", sizeRefrigerantPipeCategory)); } }
                                         this.Value4 = value; } }
        /// <summary>
        /// Value5/Value6 serve as the second gas line only on triple pipes. On pair pipes the same
        /// slots are the explicit bundle width and height read by RefrigerantPipe2W/H.
        /// </summary>
        public double Gas2Inside { get { if (!this.IsRefrigerantPipe3Type()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで吹出ガス管のサイズを取得しようとしました", sizeRefrigerantPipeCategory)); } }
                                        return this.Value5; }
                                    set {if (!this.IsRefrigerantPipe3Type()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで吹出ガス管のサイズを設定しようとしました", sizeRefrigerantPipeCategory)); } }
                                         this.Value5 = value; } }
        public double Gas2Outside { get { if (!this.IsRefrigerantPipe3Type()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで吹出ガス管のサイズを取得しようとしました", sizeRefrigerantPipeCategory)); } }
                                         return this.Value6; }
                                     set {if (!this.IsRefrigerantPipe3Type()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで吹出ガス管のサイズを設定しようとしました", sizeRefrigerantPipeCategory)); } }
                                          this.Value6 = value; } }
        /// <summary>
        /// When Value5 is zero the width is derived as gas outside plus liquid outside. For
        /// example, 22.2 and 12.7 give 34.9. Once Value5 is stored, the stored width is returned
        /// instead.
        /// </summary>
        public double RefrigerantPipe2W { get { if (!this.IsRefrigerantPipe2Category()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで幅のサイズを取得しようとしました", sizeRefrigerantPipeCategory)); } }
                                               return this.Value5 == 0d ? this.GasOutside + this.LiquidOutside : this.Value5; }
                                        set {if (!this.IsRefrigerantPipe2Category()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで幅のサイズを設定しようとしました", sizeRefrigerantPipeCategory)); } }
                                             // The self-assignment reads the derived height and
                                             // stores it into Value6, so a user-set width also
                                             // fixes the height. The nested setter call does not
                                             // recurse back, because Value5 is already nonzero by
                                             // then.
                                             this.Value5 = value; if (this.Value6 == 0d && this.Value5 != 0d) this.RefrigerantPipe2H = RefrigerantPipe2H; } }
        /// <summary>
        /// A derived height is the larger outside diameter, so 22.2 and 12.7 give 22.2. The setter
        /// mirrors the width setter, storing the derived width into Value5 when only the height has
        /// been given.
        /// </summary>
        public double RefrigerantPipe2H { get { if (!this.IsRefrigerantPipe2Category()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで厚みのサイズを取得しようとしました", sizeRefrigerantPipeCategory)); } }
                                               return this.Value6 == 0d ? this.GasOutside > this.LiquidOutside ? this.GasOutside : this.LiquidOutside : this.Value6; }
                                        set {if (!this.IsRefrigerantPipe2Category()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで厚みのサイズを設定しようとしました", sizeRefrigerantPipeCategory)); } }
                                             this.Value6 = value; if (this.Value5 == 0d && this.Value6 != 0d) this.RefrigerantPipe2W = RefrigerantPipe2W; } }
        /// <summary>
        /// A derived width is the largest sum of any two outside diameters. With gas 22.2, second
        /// gas 19.1 and liquid 12.7 the sums are 41.3, 34.9 and 31.8, so the result is 41.3. Value7
        /// overrides this once it is nonzero.
        /// </summary>
        public double RefrigerantPipe3W { get { if (!this.IsRefrigerantPipe3Category()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで幅のサイズを取得しようとしました", sizeRefrigerantPipeCategory)); } }
                                               if (this.Value7 == 0d) {
                                                   double res = this.GasOutside + this.Gas2Outside;
                                                   if (res < this.GasOutside + this.LiquidOutside) res = this.GasOutside + this.LiquidOutside;
                                                   if (res < this.Gas2Outside + this.LiquidOutside) res = this.Gas2Outside + this.LiquidOutside;
                                                   return res; }
                                               return this.Value7; }
                                        set {if (!this.IsRefrigerantPipe3Category()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで幅のサイズを設定しようとしました", sizeRefrigerantPipeCategory)); } }
                                             this.Value7 = value; if (this.Value8 == 0d && this.Value7 != 0d) this.RefrigerantPipe3H = RefrigerantPipe3H; } }
        /// <summary>
        /// A derived height is the larger of two values: the largest outside diameter alone, or the
        /// sum of the other two. With gas 22.2, second gas 19.1 and liquid 12.7, gas is largest, so
        /// calc = 19.1 + 12.7 = 31.8, which beats 22.2.
        /// </summary>
        public double RefrigerantPipe3H { get { if (!this.IsRefrigerantPipe3Category()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで厚みのサイズを取得しようとしました", sizeRefrigerantPipeCategory)); } }
                                               if (this.Value8 == 0d) {
                                                   double calc;
                                                   // Picks the largest of the three outside diameters
                                                   // by strict comparison. Ties fall to the later
                                                   // branches, and the comments name the line taken as
                                                   // the largest.
                                                   if (this.GasOutside > this.Gas2Outside) {
                                                       if (this.GasOutside > this.LiquidOutside) { // Gas
                                                           calc = this.Gas2Outside + this.LiquidOutside;
                                                           if (calc < this.GasOutside) calc = this.GasOutside; }
                                                       else { // Liquid
                                                           calc = this.GasOutside + this.Gas2Outside;
                                                           if (calc < this.LiquidOutside) calc = this.LiquidOutside; } }
                                                   else if (this.Gas2Outside > this.LiquidOutside) { // Gas2
                                                           calc = this.GasOutside + this.LiquidOutside;
                                                           if (calc < this.Gas2Outside) calc = this.Gas2Outside; }
                                                   else { // Liquid
                                                           calc = this.GasOutside + this.Gas2Outside;
                                                           if (calc < this.LiquidOutside) calc = this.LiquidOutside; }
                                                   return calc;
                                               }
                                               return this.Value8; }
                                        set {if (!this.IsRefrigerantPipe3Category()) { if (Application.Debug) { Application.Message.Error(String.Format("{0}ではないサイズで厚みのサイズを設定しようとしました", sizeRefrigerantPipeCategory)); } }
                                             this.Value8 = value; if (this.Value7 == 0d && this.Value8 != 0d) this.RefrigerantPipe3W = RefrigerantPipe3W; } }
        /// <summary>
        /// True when the explicit W/H slots are both zero, meaning the width and height are being
        /// derived from the outside diameters. For any non-refrigerant type it returns false.
        /// </summary>
        public bool RefrigerantDefaultWH { get { if (this.IsRefrigerantPipe2Type()) { if(this.Value5 == 0d && this.Value6 == 0d) return true; }
                                                 else if (this.IsRefrigerantPipe3Type()) { if (this.Value7 == 0d && this.Value8 == 0d) return true; }
                                                 return false; }
                                           // Setting true while explicit values exist trims the
                                           // list back to two elements for pair pipes or three for
                                           // triple pipes. That drops the W/H slots so the getters
                                           // derive again. The list must be non-null on this path.
                                           set { if (value && !this.RefrigerantDefaultWH) {
                                                     if (this.IsRefrigerantPipe2Type()) {
                                                     if (2 < this.sizes.Count) {
                                                         do {
                                                             this.sizes.RemoveAt(2);
                                                         }
                                                         while (2 < this.sizes.Count);
                                                     } }
                                                     else if (this.IsRefrigerantPipe3Type()) {
                                                         if (3 < this.sizes.Count) {
                                                             do {
                                                                 this.sizes.RemoveAt(3);
                                                             }
                                                             while (3 < this.sizes.Count);
                                                         } } }
                                                 else if (this.RefrigerantDefaultWH) {
                                                     // This branch runs whenever the first branch is
                                                     // skipped and the values are still derived. It
                                                     // writes the derived width and height back through
                                                     // their setters so they become stored, fixed values.
                                                     if (this.IsRefrigerantPipe2Type()) {
                                                         this.RefrigerantPipe2W = this.RefrigerantPipe2W;
                                                         this.RefrigerantPipe2H = this.RefrigerantPipe2H; }
                                                     else if (this.IsRefrigerantPipe3Type()) {
                                                         this.RefrigerantPipe3W = this.RefrigerantPipe3W;
                                                         this.RefrigerantPipe3H = this.RefrigerantPipe3H; } } } }

        /// <summary>
        /// Compares inside sizes. For triples it returns gas if it is strictly above both others,
        /// else liquid if strictly above both, else the second gas. Rectangular ducts give the
        /// larger of W and H, and every other type gives Value1.
        /// </summary>
        public double MaxSize { get { if (this.IsRefrigerantPipe2Type()) return GasInside > LiquidInside ? GasInside : LiquidInside;
                                      else if (this.IsRefrigerantPipe3Type()) return GasInside > LiquidInside && GasInside > Gas2Inside ? GasInside : LiquidInside > GasInside && LiquidInside > Gas2Inside ?  LiquidInside : Gas2Inside;
                                      else if (this.IsRectDuctType()) return W > H ? W : H;
                                      return this.Value1;
                              } }
        /// <summary>
        /// Mirror of MaxSize with strict less-than comparisons. The triple case returns the second
        /// gas line whenever neither gas nor liquid is strictly smallest.
        /// </summary>
        public double MinSize { get { if (this.IsRefrigerantPipe2Type()) return GasInside < LiquidInside ? GasInside : LiquidInside;
                                      else if (this.IsRefrigerantPipe3Type()) return GasInside < LiquidInside && GasInside < Gas2Inside ? GasInside : LiquidInside < GasInside && LiquidInside < Gas2Inside ? LiquidInside : Gas2Inside;
                                      else if (this.IsRectDuctType()) return W < H ? W : H;
                                      return this.Value1;
                              } }
        /// <summary>
        /// Outer width by type. Pair and triple pipes give the bundle width, rectangular ducts the
        /// outer width, plain pipes the outside diameter, and the remaining type the diameter. The
        /// setter writes through the same properties, so a pair-pipe width also fixes the derived
        /// height.
        /// </summary>
        public double Width { get { if (this.IsRefrigerantPipe2Type()) return this.RefrigerantPipe2W;
                                    else if(this.IsRefrigerantPipe3Type()) return this.RefrigerantPipe3W;
                                    else if (this.IsRectDuctType()) return this.WOutside;
                                    else if (this.IsPipeType()) return this.Outside;
                                    return this.Diameter; }
                              set { if (this.IsRefrigerantPipe2Type()) this.RefrigerantPipe2W = value;
                                    else if (this.IsRefrigerantPipe3Type()) this.RefrigerantPipe3W = value;
                                    else if (this.IsRectDuctType()) this.WOutside = value;
                                    else if (this.IsPipeType()) this.Outside = value;
                                    else this.Diameter = value; } }
        /// <summary>
        /// For plain pipes and the remaining type, Height returns the same slot as Width. Swapping
        /// or comparing the two only has an effect on refrigerant pipes and rectangular ducts.
        /// </summary>
        public double Height { get { if (this.IsRefrigerantPipe2Type()) return this.RefrigerantPipe2H;
                                     else if (this.IsRefrigerantPipe3Type()) return this.RefrigerantPipe3H;
                                     else if (this.IsRectDuctType()) return this.HOutside;
                                     else if (this.IsPipeType()) return this.Outside;
                                     return this.Diameter; }
                               set { if (this.IsRefrigerantPipe2Type()) this.RefrigerantPipe2H = value;
                                     else if (this.IsRefrigerantPipe3Type()) this.RefrigerantPipe3H = value;
                                     else if (this.IsRectDuctType()) this.HOutside = value;
                                     else if (this.IsPipeType()) this.Outside = value;
                                     else this.Diameter = value; } }
        /// <summary>
        /// Assigning a category always recomputes the type with GetSizeType. For example, assigning
        /// the spiral-duct name gives Pipe, not CircleDuct, because GetSizeType does not list it.
        /// </summary>
        public string Category { get { return this.sizeCategory; }
                                 set { this.sizeCategory = value; this.type = GetSizeType(value); } }   // 口径名
        /// <summary>
        /// Read-only, so the type can only be changed through Category, Copy or Read.
        /// </summary>
        public SizeType Type { get { return this.type; } }                                              // 口径タイプ
        
        /// <summary>
        /// Inside cross-section area. A rectangular duct gives W × H. Refrigerant pipes give the
        /// sum of the circle areas of each inside diameter. Anything else gives one circle from
        /// Value1, so a diameter of 50 gives 25² × π ≈ 1963.5.
        /// </summary>
        public double Area { get { if(this.IsRectDuctType()) return this.W * this.H;
                                   if(this.IsRefrigerantPipe2Type()) {
                                       double r1 = this.GasInside * .5;
                                       double r2 = this.LiquidInside * .5;
                                   return (r2 * r2) * System.Math.PI + (r1 * r1) * System.Math.PI; }
                                  else if(this.IsRefrigerantPipe3Type()) {
                                       double r1 = this.GasInside * .5;
                                       double r2 = this.LiquidInside * .5;
                                       double r3 = this.Gas2Inside * .5;
                                       return (r2 * r2) * System.Math.PI + (r1 * r1) * System.Math.PI + (r3 * r3) * System.Math.PI; }
                                   double r = this.Value1 * .5;
                                   return (r * r) * System.Math.PI; } }
        /// <summary>
        /// For rectangular ducts, the value from CalculationTables.GetCircleDuctSize(W, H) is
        /// halved to a radius and turned into a circle area. Every other type falls back to Area.
        /// </summary>
        public double CircleArea { get{ if (this.IsRectDuctType()) {
                                             var s = Application.CalculationTables;
                                             double outDiameter = CalculationTables.GetCircleDuctSize(this.W, this.H) * .5;
                                             return (outDiameter * outDiameter) * System.Math.PI; }
                                         return Area; } }
        /// <summary> 外形サイズの最大サイズを取得する </summary>
        public double MaxOutsideSize { get { if (!this.IsRectDuctType() && !this.IsRefrigerantPipeType()) return this.Width;
                                             // Plain pipes and round ducts return Width alone,
                                             // because their Width and Height are the same slot.
                                             // Ducts and refrigerant pipes compare the two outer
                                             // dimensions.
                                             return this.Width > this.Height ? this.Width : this.Height; } }
        /// <summary> 外形サイズの最小サイズを取得する </summary>
        public double MinOutsideSize { get { if (!this.IsRectDuctType() && !this.IsRefrigerantPipeType()) return this.Width;
                                             return this.Width > this.Height ? this.Height : this.Width; } }

        /// <summary>
        /// For plain pipes and round ducts a zero Width, such as a pipe with no outside diameter
        /// stored, falls back to Value1, the inside size. Ducts and refrigerant pipes use the
        /// larger outer dimension.
        /// </summary>
        public double OutDiameter { get { if (!this.IsRectDuctType() && !this.IsRefrigerantPipeType()) {
                                            if (this.Width > 0d) return this.Width;
                                            return Value1; }
                                          return this.MaxOutsideSize; } }
        /// <summary>
        /// Scales the smaller outer dimension by 0.45. A pair bundle of 34.9 × 22.2 gives 22.2 ×
        /// 0.45 = 9.99.
        /// </summary>
        public double RefrigerantPipeRound { get { return MinOutsideSize * .45; } }
        #endregion

        /// <summary> サイズが設定されていないとき true</summary>
        public bool IsEmpty()
        {
            // Only inside sizes are checked: Value1 must be positive, and rectangular ducts need H
            // while refrigerant pipes need every other inside line. Outside sizes are not part of
            // the test, and negative values also count as empty.
            return this.Value1 <= 0d || (this.IsRectDuctType() && this.H <= 0d) || (this.IsRefrigerantPipe2Type() && this.LiquidInside <= 0d) || (this.IsRefrigerantPipe3Type() && (this.LiquidInside <= 0d || this.Gas2Inside <= 0d));
        }
        /// <summary> サイズを無効にする（空にする） </summary>
        public void Empty()
        {
            // Each setter skips zero for elements that do not exist yet, so this never adds
            // elements and never shortens the list. The Value2 setter skips zero in every case, so
            // element 0's Size2 is left as it is; ZeroOutSide writes that slot directly.
            this.Value1 = 0.0;
            this.Value2 = 0.0;
            this.Value3 = 0.0;
            this.Value4 = 0.0;
            this.Value5 = 0.0;
            this.Value6 = 0.0;
            this.Value7 = 0.0;
            this.Value8 = 0.0;
        }
        /// <summary> 配管とき true</summary>
        public static bool IsPipeType(SizeType type) { return type == SizeType.Pipe; }
        /// <summary>
        /// Each instance type check reads the type field. GC.KeepAlive keeps this instance
        /// reachable until the comparison has been made.
        /// </summary>
        public bool IsPipeType() { bool result = this.type == SizeType.Pipe; GC.KeepAlive(this); return result; }
        /// <summary> 冷媒配管とき true </summary>
        public static bool IsRefrigerantPipeType(SizeType type) { return type == SizeType.RefrigerantPipe || type == SizeType.RefrigerantPipe3; }
        /// <summary>
        /// Covers both pair and triple refrigerant types. The pair-only and triple-only checks are
        /// IsRefrigerantPipe2Type and IsRefrigerantPipe3Type.
        /// </summary>
        public bool IsRefrigerantPipeType() { bool result = (this.type == SizeType.RefrigerantPipe || this.type == SizeType.RefrigerantPipe3); GC.KeepAlive(this); return result; }
        /// <summary> 矩形ダクトのとき true </summary>
        public static bool IsRectDuctType(SizeType type) { return type == SizeType.RectDuct; }
        public bool IsRectDuctType() { bool result = this.type == SizeType.RectDuct; GC.KeepAlive(this); return result; }
        /// <summary> 円形ダクトのとき true </summary>
        public static bool IsCircleDuctType(SizeType type) { return type == SizeType.CircleDuct; }
        public bool IsCircleDuctType() { bool result = this.type == SizeType.CircleDuct; GC.KeepAlive(this); return result; }
        /// <summary> ダクトのとき true </summary>
        public static bool IsDuctType(SizeType type) { return type == SizeType.RectDuct || type == SizeType.CircleDuct; }
        /// <summary>
        /// Checks the SizeType, not the category. Electrical rack or cable categories mapped to
        /// RectDuct or CircleDuct pass here, while spiral and vinyl duct categories, which map to
        /// Pipe, do not.
        /// </summary>
        public bool IsDuctType() { bool result = this.type == SizeType.RectDuct || this.type == SizeType.CircleDuct; GC.KeepAlive(this); return result; }
        /// <summary> 冷媒配管（2本）のとき true </summary>
        public static bool IsRefrigerantPipe2Type(SizeType type) { return type == SizeType.RefrigerantPipe; }
        public bool IsRefrigerantPipe2Type() { bool result = this.type == SizeType.RefrigerantPipe; GC.KeepAlive(this); return result; }
        /// <summary> 冷媒配管（3本）のとき true </summary>
        public static bool IsRefrigerantPipe3Type(SizeType type) { return type == SizeType.RefrigerantPipe3; }
        public bool IsRefrigerantPipe3Type() { bool result = this.type == SizeType.RefrigerantPipe3; GC.KeepAlive(this); return result; }

        /// <summary> 電気配管系とき true
        public static bool IsElCategory(string category)
        {
            // An electrical category is any of the four rectangular route names, the cable name,
            // or any name accepted by IsElPipeCategory. Any other string, including null, gives
            // false.
            if (category != sizeElRackCategory && category != sizeElDuctCategory && category != sizeElLacewayCategory && category != sizeElBusductCategory && category != sizeElCablePipeCategory && !IsElPipeCategory(category)) return false;
            return true;
        }
        public bool IsElCategory() { bool result = IsElCategory(sizeCategory); GC.KeepAlive(this); return result; }
        /// <summary> 電気配管系の矩形断面とき true
        public static bool IsElRectCategory(string category)
        {
            // These four names are exactly the electrical categories that GetSizeType maps to
            // RectDuct.
            return category == sizeElRackCategory || category == sizeElDuctCategory || category == sizeElLacewayCategory || category == sizeElBusductCategory;
        }
        public bool IsElRectCategory() { bool result = IsElRectCategory(sizeCategory); GC.KeepAlive(this); return result; }
        /// <summary> 電気配管系のケーブルラックとき true
        public static bool IsElRackCategory(string category)
        {
            return category == sizeElRackCategory;
        }
        public bool IsElRackCategory() { bool result = sizeCategory == sizeElRackCategory; GC.KeepAlive(this); return result; }
        /// <summary> 電気配管系のケーブルダクトとき true
        public static bool IsElDuctCategory(string category)
        {
            return category == sizeElDuctCategory;
        }
        public bool IsElDuctCategory() { bool result = sizeCategory == sizeElDuctCategory; GC.KeepAlive(this); return result; }
        /// <summary> 電気配管系のレースウェイとき true
        public static bool IsElLacewayCategory(string category)
        {
            return category == sizeElLacewayCategory;
        }
        public bool IsElLacewayCategory() { bool result = sizeCategory == sizeElLacewayCategory; GC.KeepAlive(this); return result; }
        /// <summary> 電気配管系のバスダクトとき true
        public static bool IsElBusductCategory(string category)
        {
            return category == sizeElBusductCategory;
        }
        public bool IsElBusductCategory() { bool result = sizeCategory == sizeElBusductCategory; GC.KeepAlive(this); return result; }
        /// <summary> 電気配管系のケーブル系とき true
        public static bool IsElCablePipeCategory(string category)
        {
            return category == sizeElCablePipeCategory;
        }
        public bool IsElCablePipeCategory() { bool result = sizeCategory == sizeElCablePipeCategory; GC.KeepAlive(this); return result; }
        /// <summary> 電気配管のケーブル系以外とき true
        public static bool IsElPipeCategory(string category)
        {
            // Accepts the thick, thin and free-size flexible conduit names plus the five
            // fixed-size flexible names checked by IsElFlexibleFixSizePipeCategory. The cable name
            // is not included.
            if (category != sizeElPipeThickCategory && category != sizeElPipeThinCategory && category != sizeElFlexiblePipeCategory && !IsElFlexibleFixSizePipeCategory(category)) return false;
            return true;
        }
        public bool IsElPipeCategory() { bool result = IsElPipeCategory(sizeCategory); GC.KeepAlive(this); return result; }

        /// <summary> 電気配管系の薄鋼電線管系とき true
        public static bool IsElPipeThinCategory(string category)
        {
            return category == sizeElPipeThinCategory;
        }
        public bool IsElPipeThinCategory() { bool result = sizeCategory == sizeElPipeThinCategory; GC.KeepAlive(this); return result; }
        /// <summary> 電気配管系の厚鋼電線管系とき true
        public static bool IsElPipeThickCategory(string category)
        {
            return category == sizeElPipeThickCategory;
        }
        public bool IsElPipeThickCategory() { bool result = sizeCategory == sizeElPipeThickCategory; GC.KeepAlive(this); return result; }
        /// <summary> 電気配管系のサイズ自由可とう管系とき true
        public static bool IsElFlexibleFreeSizePipeCategory(string category)
        {
            return category == sizeElFlexiblePipeCategory;
        }
        public bool IsElFlexibleFreeSizePipeCategory() { bool result = sizeCategory == sizeElFlexiblePipeCategory; GC.KeepAlive(this); return result; }
        /// <summary> 電気配管系のサイズ固定可とう管系とき true
        public static bool IsElFlexibleFixSizePipeCategory(string category)
        {
            // These five names are not listed in GetSizeType, so they map to Pipe even though they
            // count as electrical.
            if (category != sizeElPipeResinThickCategory && category != sizeElPipeResinThinCategory && category != sizeElPipeMetalCategory && category != sizeElPipeSteelCategory && category != sizeElPipePolyCategory) return false;
            return true;
        }
        public bool IsElFlexibleFixSizePipeCategory() { bool result = IsElFlexibleFixSizePipeCategory(sizeCategory); GC.KeepAlive(this); return result; }

        
        /// <summary>ダクト系のとき true / ダンボールダクト系も含む, V3.0：スパイラルダクト系に対応・vinylダクト対応</summary>
        public static bool IsDuctCategory(string category)
        {
            // A duct category is any of the six duct names, cardboard ones included. The instance
            // version below reads the current category, and IsPipeCategory treats everything that
            // is neither duct nor electrical as pipe.
            if (category != sizeRectDuctCategory && category != sizeCircleDuctCategory && category != sizeSpiralDuctCategory && category != sizeVinylDuctCategory && category != sizeRectCardboardDuctCategory && category != sizePolygonCardboardDuctCategory) return false;
            return true;
        }
        /// <summary>ダクト系のとき true / ダンボールダクト系も含む, V3.0：スパイラルダクト系に対応・vinylダクト対応</summary>
        public bool IsDuctCategory() { bool result = IsDuctCategory(sizeCategory); GC.KeepAlive(this); return result; }
        /// <summary>矩形ダクト系のとき true</summary>
        public static bool IsRectDuctCategory(string category) { if(category != sizeRectDuctCategory && category != sizeRectCardboardDuctCategory) return false; return true; }
        /// <summary>矩形ダクト系のとき true</summary>
        public bool IsRectDuctCategory() { bool result = IsRectDuctCategory(sizeCategory); GC.KeepAlive(this); return result; }
        /// <summary>矩形ダクト系(鋼板製)のとき true</summary>
        public static bool IsRectMetalDuctCategory(string category) { return category == sizeRectDuctCategory; }
        /// <summary>矩形ダクト系(鋼板製)のとき true</summary>
        public bool IsRectMetalDuctCategory() { bool result = sizeCategory == sizeRectDuctCategory; GC.KeepAlive(this); return result; }


        /// <summary>スパイラルダクト系のとき true</summary>
        public static bool IsSpiralDuctCategory(string category) { return category == sizeSpiralDuctCategory; }
        /// <summary>スパイラルダクトのとき true</summary>
        public bool IsSpiralDuctCategory() { bool result = sizeCategory == sizeSpiralDuctCategory; GC.KeepAlive(this); return result; }
        /// <summary>円形ダクト系のとき true</summary>
        public static bool IsCircleDuctCategory(string category) { return category == sizeCircleDuctCategory; }
        /// <summary>円形ダクト系のとき true</summary>
        public bool IsCircleDuctCategory() { bool result = sizeCategory == sizeCircleDuctCategory; GC.KeepAlive(this); return result; }
        /// <summary>ビニル管系のとき true</summary>
        public static bool IsVinylDuctCategory(string category) { return category == sizeVinylDuctCategory; }
        /// <summary>ビニル管系のとき true</summary>
        public bool IsVinylDuctCategory() { bool result = sizeCategory == sizeVinylDuctCategory; GC.KeepAlive(this); return result; }
        /// <summary>矩形ダンボールダクト系のとき true</summary>
        public static bool IsRectCardboardDuctCategory(string category) { return category == sizeRectCardboardDuctCategory; }
        /// <summary>矩形ダンボールダクト系のとき true</summary>
        public bool IsRectCardboardDuctCategory() { bool result = sizeCategory == sizeRectCardboardDuctCategory; GC.KeepAlive(this); return result; }
        /// <summary>多角形ダンボールダクト系のとき true</summary>
        public static bool IsPolygonCardboardDuctCategory(string category) { return category == sizePolygonCardboardDuctCategory; }
        /// <summary>多角形ダンボールダクト系のとき true</summary>
        public bool IsPolygonCardboardDuctCategory() { bool result = sizeCategory == sizePolygonCardboardDuctCategory; GC.KeepAlive(this); return result; }

        /// <summary>配管 true（ダクト系、電気配管系以外は配管）/ </summary>
        public static bool IsPipeCategory(string category) { if(false == IsElCategory(category) && false == IsDuctCategory(category)) return true; return false; }
        /// <summary>配管 true（ダクト系、電気配管系以外は配管）/ </summary>
        public bool IsPipeCategory() { bool result = !IsElCategory(sizeCategory) && !IsDuctCategory(sizeCategory); GC.KeepAlive(this); return result; }
        /// <summary>冷媒配管系 true</summary>
        public static bool IsRefrigerantPipeCategory(string category) { if(category != sizeRefrigerantPipeCategory && category != sizeRefrigerantPipe3Category) return false; return true; }
        /// <summary>冷媒配管系 true</summary>
        public bool IsRefrigerantPipeCategory() { bool result = IsRefrigerantPipeCategory(sizeCategory); GC.KeepAlive(this); return result; }
        /// <summary>冷媒配管系(ペア管系)のとき true</summary>
        public static bool IsRefrigerantPipe2Category(string category) { return category == sizeRefrigerantPipeCategory; }
        /// <summary>冷媒配管系(ペア管系)のとき true</summary>
        public bool IsRefrigerantPipe2Category() { bool result = sizeCategory == sizeRefrigerantPipeCategory; GC.KeepAlive(this); return result; }
        /// <summary>冷媒配管系(トリプル管系) とき true</summary>
        public static bool IsRefrigerantPipe3Category(string category) { return category == sizeRefrigerantPipe3Category; }
        /// <summary>冷媒配管系(トリプル管系) とき true</summary>
        public bool IsRefrigerantPipe3Category() { bool result = sizeCategory == sizeRefrigerantPipe3Category; GC.KeepAlive(this); return result; }
        /// <summary>ポリ管系 とき true</summary>
        public static bool IsPolyPipeCategory(string category) { return category == sizePolyPipeCategory; }
        /// <summary>ポリ管系 とき true</summary>
        public bool IsPolyPipeCategory() { bool result = sizeCategory == sizePolyPipeCategory; GC.KeepAlive(this); return result; }
        /// <summary>鋳鉄管系 とき true</summary>
        public static bool IsCastIronCategory(string category) { return category == sizeCastIronCategory; }
        /// <summary>鋳鉄管系 とき true</summary>
        public bool IsCastIronCategory() { bool result = sizeCategory == sizeCastIronCategory; GC.KeepAlive(this); return result; }
        /// <summary>鋼管系 とき true</summary>
        public static bool IsSgpPipeCategory(string category) { return category == sizeSgpPipeCategory; }
        /// <summary>鋼管系 とき true</summary>
        public bool IsSgpPipeCategory() { bool result = sizeCategory == sizeSgpPipeCategory; GC.KeepAlive(this); return result; }
        /// <summary>ステンレス系 とき true</summary>
        public static bool IsSusPipeCategory(string category) { return category == sizeSusPipeCategory; }
        /// <summary>ステンレス系 とき true</summary>
        public bool IsSusPipeCategory() { bool result = sizeCategory == sizeSusPipeCategory; GC.KeepAlive(this); return result; }
        /// <summary>ステンレス(薄肉)系 とき true</summary>
        public static bool IsSusthinPipeCategory(string category) { return category == sizeSusthinPipeCategory; }
        /// <summary>ステンレス(薄肉)系 とき true</summary>
        public bool IsSusthinPipeCategory() { bool result = sizeCategory == sizeSusthinPipeCategory; GC.KeepAlive(this); return result; }
        /// <summary>銅管系 とき true</summary>
        public static bool IsCupPipeCategory(string category) { return category == sizeCupPipeCategory; }
        /// <summary>銅管系 とき true</summary>
        public bool IsCupPipeCategory() { bool result = sizeCategory == sizeCupPipeCategory; GC.KeepAlive(this); return result; }
        /// <summary>銅管の冷媒配管系 とき true</summary>
        public static bool IsCopperRefrigerantPipeCategory(string category) { return category == sizeCopperRefrigerantPipeCategory; }
        /// <summary>銅管の冷媒配管系 とき true</summary>
        public bool IsCopperRefrigerantPipeCategory() { bool result = sizeCategory == sizeCopperRefrigerantPipeCategory; GC.KeepAlive(this); return result; }
        /// <summary>ステンレス鋼サニタリー管系 とき true</summary>
        public static bool IsSanitaryCategory(string category) { return category == sizeSanitaryCategory; }
        /// <summary>ステンレス鋼サニタリー管系 とき true</summary>
        public bool IsSanitaryCategory() { bool result = sizeCategory == sizeSanitaryCategory; GC.KeepAlive(this); return result; }
        
        /// <summary>最小曲げ半径対象系 とき true</summary>
        public static bool IsBendMinRadiusPipeCategory(string category) { return category == sizePolyPipeCategory || category == sizeSgpPipeCategory
                                                                              || category == sizeSusPipeCategory || category == sizeSusthinPipeCategory
                                                                              || category == sizeSanitaryCategory; }
        /// <summary>最小曲げ半径対象系 とき true</summary>
        public bool IsBendMinRadiusPipeCategory() { bool result = IsBendMinRadiusPipeCategory(sizeCategory); GC.KeepAlive(this); return result; }

        /// <summary>ベンダー対象の配管系 とき true</summary>
        public static bool IsBenderPipeCategory(string category) { return category == sizeSgpPipeCategory || category == sizeSusPipeCategory || category == sizeSusthinPipeCategory ||
                                                                          category == sizeCupPipeCategory || category == sizeCopperRefrigerantPipeCategory || category == sizeSanitaryCategory; }
        /// <summary>ベンダー対象の配管系 とき true</summary>
        public bool IsBenderPipeCategory() { bool result = IsBenderPipeCategory(sizeCategory); GC.KeepAlive(this); return result; }
        /// <summary> いづれのサイズルールでもないとき true </summary>
        public bool IsDrawingRuleOtherPipeTab() { bool result = false == IsRefrigerantPipeCategory(this.sizeCategory) && false == this.IsCopperRefrigerantPipeCategory()
                                                                    && false == this.IsPolyPipeCategory() && false == this.IsSgpPipeCategory()
                                                                    && false == this.IsSusPipeCategory() && false == this.IsSusthinPipeCategory(); GC.KeepAlive(this); return result; }
        /// <summary>同じ用途でのサイズルールタブか true</summary>
        public bool IsSameDrawingRuleTab(Size size) {
            // Groups categories into drawing-rule tabs. The pair, triple and copper-refrigerant
            // names share one tab; poly, steel, stainless and thin stainless each have their own;
            // everything else falls into the shared other tab. For example, a cast-iron size and a
            // copper size both land in the other tab, so the result is true.
            if (IsRefrigerantPipeCategory(this.sizeCategory) || IsCopperRefrigerantPipeCategory()) {
                return IsRefrigerantPipeCategory(size.sizeCategory) || size.IsCopperRefrigerantPipeCategory(); }
            else if(this.IsPolyPipeCategory()) return size.IsPolyPipeCategory();
            else if(this.IsSgpPipeCategory()) return size.IsSgpPipeCategory();
            else if(this.IsSusPipeCategory()) return size.IsSusPipeCategory();
            else if(this.IsSusthinPipeCategory()) return size.IsSusthinPipeCategory();
            else return size.IsDrawingRuleOtherPipeTab(); }

        /// <summary>配管、ダクトのサイズを文字列から設定する。記号で分割する。</summary>
        public bool Set(string key, string text)
        {
            // The text is parsed and rounded to one decimal before use, and the result is always
            // true. For pair pipes a key containing neither of the two markers leaves the size
            // unchanged, and for triples the liquid marker is tested before the two gas markers.
            double size = StringConvert.ToDouble(text);
            size = Calc.Round(size, 1);
            if (IsRectDuctType())
            {
                // The key is matched by substring, so a key containing both W and H sets only W.
                if (key.Contains("W")) W = size;
                else if (key.Contains("H")) H = size;
            }
            else if (IsRefrigerantPipe2Type())
            {
                if (key.Contains("液")) LiquidInside = size;
                else if (key.Contains("ガス")) GasInside = size;
            }
            else if (IsRefrigerantPipe3Type())
            {
                if (key.Contains("液")) LiquidInside = size;
                else if (key.Contains("吸入ガス")) GasInside = size;
                else if (key.Contains("吹出ガス")) Gas2Inside = size;
            }else if (IsCircleDuctType())
            {
                // Round ducts ignore the key. Every other type that reaches the final else stores
                // into Inside.
                Diameter = size;
            }
            else Inside = size;
            return true;
        }

        /// <summary>配管、ダクトのサイズをセットする。</summary>
        public bool Set(SizeTable sizetable, string sizeCategory, params double[] size) {
            // A null array gives false. Each value that the table recognizes for the target
            // category is kept as is; any other value is treated as a steel-pipe size and
            // converted to the target category. This category field is not changed here.
            if(null == size) return false;
            int index;
            double[] work;
            int capa = size.Length;
            work = new double[capa];
            for(index = 0; index < capa;) {
                // GetSizeID returning 0 is taken to mean the value is not a listed size in that
                // category.
                if(0 != sizetable.GetSizeID(sizeCategory, size[index])) {
                    work[index] = size[index];
                }
                else {
                    work[index] = sizetable.ExchangeSizeCategory(size[index], sizeSgpPipeCategory, sizeCategory); }
                ++index;
            }
            return this.Set(work);
        }
        /// <summary>配管、ダクトのサイズを文字列から設定する。矩形ダクトなら「H=a」、冷媒配管なら「H=液の配管、H2=ガス管の配管」を指定する。</summary>
        public bool Set(params double[] size) {
            // Positional input. Index 0 always goes to Value1. Rectangular ducts take H from index
            // 1, or repeat index 0 as a square. Pair pipes take liquid from index 1, or repeat
            // index 0. An empty array gives false.
            if(0d == size.Length) return false;
            this.Value1 = size[0];
            this.Value2 = 0d;
            if(this.IsRectDuctType()) { // 矩形ダクト
                if(1 == size.Length) this.Value2 = size[0];
                else                 this.Value2 = size[1];
            }else if(this.IsRefrigerantPipe2Type()) {
                if(1 == size.Length) this.Value3 = size[0];
                else                 this.Value3 = size[1];
            }else if(this.IsRefrigerantPipe3Type()) {
                // Triple order is gas, second gas, liquid. One value fills all three lines. Two
                // values give the second gas and the liquid the same value from index 1. Three
                // values are used as given, for example {19.1, 15.9, 9.5}.
                int count = size.Length;
                if( count == 1 ) {
                    this.Value5 = size[0];
                    this.Value3 = size[0];
                }else if( count == 2 ) {
                    this.Value5 = size[1];
                    this.Value3 = size[1];
                }else {
                    this.Value5 = size[1];
                    this.Value3 = size[2];
                }
            }
            return true;
        }
        public bool Set(Size size) {
            // Copies another size positionally in the order Set(params double[]) expects for this
            // instance's type. Triples are passed as gas, second gas (Value5), liquid (Value3).
            // The other size's own type is not consulted.
            if(this.IsRefrigerantPipe2Type()) {
                double[] a = new double[2];
                a[0] = size.Value1;
                a[1] = size.Value3;
                return this.Set(a);
            }else if(this.IsRefrigerantPipe3Type()) {
                double[] a = new double[3];
                a[0] = size.Value1;
                a[1] = size.Value5;
                a[2] = size.Value3;
                return this.Set(a);
            }
            else {
                double[] a = new double[2];
                a[0] = size.Value1;
                a[1] = size.Value2;
                return this.Set(a);
            }
        }
        /// <summary>配管、ダクトの図面サイズを文字列から設定する。</summary>
        public void SetPlanSize(string strSize) {
            // An empty string is replaced by a default for the category, written in the same
            // "|"-separated form that the parser below expects. The copper-refrigerant category is
            // checked before the pair and triple ones, so it gets a single value.
            if(String.IsNullOrEmpty(strSize)) {
                if(this.IsRectDuctType()) {
                    if(Size.IsRectDuctCategory(this.sizeCategory)) strSize = "500|400";
                    else strSize = "500|70";
                }
                else if(this.IsCopperRefrigerantPipeCategory())
                    strSize = "19.1";
                else if(this.IsRefrigerantPipe2Category())
                    strSize = "19.1|9.5";
                else if(this.IsRefrigerantPipe3Category())
                    strSize = "19.1|15.9|9.5";
                else if(this.IsSpiralDuctCategory())
                    strSize = "150";
                else if(this.IsVinylDuctCategory())
                    strSize = "25";
                else
                    strSize = "50";
            }
            // Splits on up to three "|"-separated numbers. A separator at index 0 is not treated
            // as a split, so "|50" is parsed as one value. Anything after the third number is
            // ignored. For example, "19.1|15.9|9.5" becomes {19.1, 15.9, 9.5}.
            int findIndex = strSize.IndexOf("|");
            if(0 < findIndex) { // ２種類以上のサイズを検出したとき
                double ar = StringConvert.ToDouble(strSize.Substring(0, findIndex));
                strSize = strSize.Substring(findIndex + 1, strSize.Length - findIndex - 1);
                findIndex = strSize.IndexOf("|");
                if(0 < findIndex) { // 冷媒３本配管
                    double be = StringConvert.ToDouble(strSize.Substring(0, findIndex));
                    strSize = strSize.Substring(findIndex + 1, strSize.Length - findIndex - 1);
                    findIndex = strSize.IndexOf("|");
                    // The third number ends at a further "|" if one is present, otherwise at the
                    // end of the string.
                    double g2;
                    if(0 < findIndex) {
                        g2 = StringConvert.ToDouble(strSize.Substring(0, findIndex)); }
                    else {
                        g2 = StringConvert.ToDouble(strSize); }
                    double[] size = new double[3];
                    size[0] = ar;
                    size[1] = be;
                    size[2] = g2;
                    this.Set(size);
                }
                else { // 矩形ダクト
                    double we = StringConvert.ToDouble(strSize);
                    double[] size = new double[2];
                    size[0] = ar;
                    size[1] = we;
                    this.Set(size);
                }
            }
            else { // 1種類のサイズ
                // A single number goes through Set with a one-element array, so pair, triple and
                // rectangular types repeat it across their other slots.
                double size = StringConvert.ToDouble(strSize);
                double[] list = new double[1];
                list[0] = size;
                this.Set(list);
            }
        }

        /// <summary>ダンボールダクトの厚さから外側のサイズを設定する。</summary>
        public void SetCardboardDuctThickness(double thickness) {
            // The thickness is added once to each inner dimension, so a 500 × 400 duct with
            // thickness 10 gets outer sizes 510 × 410. Categories other than the two cardboard
            // ones are left unchanged.
            if(this.IsRectCardboardDuctCategory()) { // 矩形ダンボールダクト
                this.WOutside = this.W + thickness;
                this.HOutside = this.H + thickness;
            }
            else if(this.IsPolygonCardboardDuctCategory()) { // 多角形ダンボールダクト
                // The polygon cardboard category maps to SizeType.Pipe, so Inside and Outside here
                // are the plain-pipe slots.
                this.Outside = this.Inside + thickness;
            }
        }

        /// <summary>配管、ダクトのサイズを３つ返します。</summary>
        public bool Get(ref double size1, ref double size2, ref double size3) {
            // size2 and size3 are cleared first so unused outputs read zero, while size1 is always
            // overwritten. Triples return gas, second gas, liquid, and the method always returns
            // true.
            size2 = size3 = 0d;
            if(this.IsRectDuctType()) {
                size1 = this.W;
                size2 = this.H;
            }
            else if(this.IsRefrigerantPipe2Type()) {
                size1 = this.GasInside;
                size2 = this.LiquidInside;
            }
            else if(this.IsRefrigerantPipe3Type()) {
                size1 = this.GasInside;
                size2 = this.Gas2Inside;
                size3 = this.LiquidInside;
            }
            else if(this.IsCircleDuctType()) {
                size1 = this.Diameter;
            }
            else {
                size1 = this.Inside;
            }
            return true;
        }
        /// <summary>ルール別に配管、ダクトのDictionaryで返します。</summary>
        public SettingsProvider GetSizeParameters() {
            // The key names depend on the type. Plain pipes and round ducts share the PipeSize
            // key. Values are written with the default ToString formatting.
            var parameters = new SettingsProvider();
            if(this.IsRectDuctType()) {
                parameters["Duct_W"] = this.W.ToString();
                parameters["Duct_H"] = this.H.ToString();
            }
            else if(this.IsRefrigerantPipe2Type()) {
                parameters["Pipe_Gas"] = this.GasInside.ToString();
                parameters["Pipe_Liquid"] = this.LiquidInside.ToString();
            }
            else if(this.IsRefrigerantPipe3Type()) {
                parameters["Pipe_InGas"] = this.GasInside.ToString();
                parameters["Pipe_OutGas"] = this.Gas2Inside.ToString();
                parameters["Pipe_3Liquid"] = this.LiquidInside.ToString();
            }
            else if(this.IsCircleDuctType()) {
                parameters["PipeSize"] = this.Diameter.ToString();
            }
            else  {
                parameters["PipeSize"] = this.Inside.ToString();
            }
            return parameters;
        }

        /// <summary>オート保温断熱材用の配管、ダクトの主サイズを返します。</summary>
        public double GetPurposeAutoInsulationSize() {
            // Rectangular ducts return the larger of W and H, and refrigerant types return 0.
            // Plain pipes and round ducts return Value1, converted from inches to millimetres when
            // the table marks the category as inch-sized.
            if(this.IsRectDuctType()) return this.MaxSize;
            if(!this.IsPipeType() && !this.IsCircleDuctType()) return 0d;
            var category = this.sizeCategory;
            if(Application.SizeTable.IsInchSize(category)) return Math.Calc.InchToMillimeter(this.Value1);
            return this.Value1;
        }

        /// <summary>オート保温断熱材用の配管の両フランジの高さのサイズを返します。</summary>
        public double GetHeightSize() { return this.Value2; }

        /// <summary>
        /// Resolves the grouping name for the current category from the application SizeTable.
        /// </summary>
        public string GetAggregateName() { string v = sizeCategory; return Application.SizeTable.GetAggregateName(v); }

        /// <summary>配管のサイズ区分を変更します。</summary>
        public Size ExchangeSizeCategory(SizeTable sizetable, string toSizeCategory) {
            // Works on a deep copy, so this instance is never modified. The copy keeps this
            // instance's category and type; GetExchangeMinSize sets the target category
            // afterwards. With an unchanged category or an empty size, the unconverted copy is
            // returned.
            var result = new Size();
            result.Copy(this);
            if(this.sizeCategory != toSizeCategory && !this.IsEmpty()) {
                // This path covers any pair of non-duct categories, including the electrical
                // rectangular ones that map to RectDuct. Value1 and Value2 are always converted
                // through the table; the other slots depend on the target type.
                if(!IsDuctCategory(this.sizeCategory) && !IsDuctCategory(toSizeCategory)) {
                    result.Value1 = sizetable.ExchangeSizeCategory(this.Value1, string.Copy(this.sizeCategory), toSizeCategory);
                    result.Value2 = sizetable.ExchangeSizeCategory(this.Value2, string.Copy(this.sizeCategory), toSizeCategory);
                    // Toward a triple pipe, sources that carry a second line (rectangular or pair)
                    // convert Value3/Value4 and copy them into the second-gas slots. Single-line
                    // sources spread their one line over all three. Triple sources keep their
                    // copied slots.
                    if(Size.GetSizeType(toSizeCategory) == SizeType.RefrigerantPipe3) {
                        if(this.IsRectDuctType() || this.IsRefrigerantPipe2Type()) {
                            result.Value3 = sizetable.ExchangeSizeCategory(this.Value3, string.Copy(this.sizeCategory), toSizeCategory);
                            result.Value4 = sizetable.ExchangeSizeCategory(this.Value4, string.Copy(this.sizeCategory), toSizeCategory);
                            result.Value5 = result.Value3;
                            result.Value6 = result.Value4;
                        }
                        else if(!this.IsRefrigerantPipe3Type()) {
                            result.Value3 = result.Value1;
                            result.Value4 = result.Value2;
                            result.Value5 = result.Value1;
                            result.Value6 = result.Value2;
                        }
                        // Keeps at most three elements, dropping the explicit triple W/H so the
                        // target derives its bundle dimensions.
                        if(3 < result.sizes.Count) {
                            do {
                                result.sizes.RemoveAt(3);
                            }
                            while(3 < result.sizes.Count);
                        }
                    }
                    else if(IsRectDuctType(Size.GetSizeType(toSizeCategory))|| IsRefrigerantPipe2Type(Size.GetSizeType(toSizeCategory))) {
                        // Toward a rectangular or pair target, any rectangular or refrigerant
                        // source converts its second element. Other sources duplicate element 0,
                        // and the list is then cut to two elements.
                        if(this.IsRectDuctType() || this.IsRefrigerantPipeType()) {
                            result.Value3 = sizetable.ExchangeSizeCategory(this.Value3, string.Copy(this.sizeCategory), toSizeCategory);
                            result.Value4 = sizetable.ExchangeSizeCategory(this.Value4, string.Copy(this.sizeCategory), toSizeCategory);
                        }
                        else {
                            result.Value3 = result.Value1;
                            result.Value4 = result.Value2;
                        }
                        if(2 < result.sizes.Count) {
                            do {
                                result.sizes.RemoveAt(2);
                            }
                            while(2 < result.sizes.Count);
                        }
                    }
                }
                else if(this.IsRectDuctType() && !Size.IsRectDuctType(Size.GetSizeType(toSizeCategory))) {
                    // Rectangular to round uses 1.3 × ((W·H)^5 / (W + H)^2)^(1/8). For 500 × 400:
                    // (200000^5 / 900^2)^(1/8) ≈ 375.5, and × 1.3 gives ≈ 488.1.
                    double total = System.Math.Pow(this.Value1 * this.Value2, 5);
                    double pwd = total / System.Math.Pow(this.Value1 + this.Value2, 2);
                    pwd = System.Math.Pow(pwd, (1 / 8d)) * 1.3;
                    if(Size.IsCircleDuctType(Size.GetSizeType(toSizeCategory)))
                    {
                        // Round-duct targets are rounded up to a multiple of 25, so 488.1 becomes
                        // 500. Other non-rectangular duct targets keep the unrounded value.
                        result.Value1 = System.Math.Ceiling(pwd / 25) * 25;
                        if(result.Value1 < pwd) result.Value1 += 25;
                    }
                    else
                        result.Value1 = pwd;
                }
                else if(!this.IsRectDuctType() && Size.IsRectDuctType(Size.GetSizeType(toSizeCategory))) {
                    // Toward a rectangular duct, the diameter is divided by 1.3, scaled by 4^(1/8)
                    // ≈ 1.189, and rounded up to a multiple of 50. For a diameter of 500: 500 /
                    // 1.3 ≈ 384.6, then ≈ 457.4, then W = 500.
                    double pwd = result.Value1 / 1.3;
                    double area;
                    area = System.Math.Pow(4, (1 / 8d)) * pwd;
                    result.Value1 = System.Math.Ceiling(area / 50d) * 50d;
                    if(result.Value1 < area) result.Value1 += 50d;
                    // Evaluated left to right, this gives area the rounded W, so H is rounded from
                    // the same value. A diameter of 500 ends as 500 × 500.
                    area = result.Value1 - area + area;
                    result.Value2 = System.Math.Ceiling(area / 50d) * 50d;
                    if(result.Value2 < area) result.Value2 += 50d;
                }
                return result;
            }
            return result;
        }
        /// <summary>配管、ダクトのサイズ区分を変更します。</summary>
        public static double ExchangeSizeCategory(SizeTable sizetable, double sizeValue, string fromSizeCategory, string toSizeCategory) {
            // Sanitary targets use the table's dedicated sanitary conversion; every other target
            // uses the general one.
            if(toSizeCategory == sizeSanitaryCategory) return sizetable.ExchangeSizeCategoryForSanitary(sizeValue, fromSizeCategory, toSizeCategory);
            return sizetable.ExchangeSizeCategory(sizeValue, fromSizeCategory, toSizeCategory);
        }

        /// <summary>編集サイズより大きいサイズを返します。上限を超える場合は、指定区分に変更した編集サイズを返します。</summary>
        public Size GetExchangeMinSize(SizeTable sizetable, Size keySize) {
            // Returns the smaller of the two sizes, expressed in keySize's category. When keySize
            // exceeds this size, this size is converted to keySize's category; otherwise a clone
            // of keySize is returned. A null keySize gives null.
            if(null == keySize) return null;
            Size size;
            // The Category assignment after conversion also resets the type, because
            // ExchangeSizeCategory keeps the source category on its copy.
            if(Size.IsExceed(keySize, this, sizetable)) {
                size = this.ExchangeSizeCategory(sizetable, keySize.sizeCategory);
                size.Category = keySize.sizeCategory;
            }
            else {
                size = keySize.Clone();
            }
            return size;
        }

        /// <summary>キエ鋼管とステンレスの相当径が近似値か判定する。</summary>
        public bool IsEqualsNotchSize(SizeTable sizetable, SizeTable revSizetable, Size keySize) {
            // Sizes equal under the main table are accepted first. A second comparison with
            // revSizetable runs only when this size is thin-walled stainless and keySize is not.
            if(null == keySize) return false;
            if(this.IsEquals(keySize, sizetable)) return true;
            bool isSus80 = false;
            if(this.IsSusthinPipeCategory()) {
                if(!keySize.IsSusthinPipeCategory()) {
                    isSus80 = true;
                }
            }
            if(!keySize.IsSusthinPipeCategory() && this.IsSusthinPipeCategory() || isSus80) {
                if(this.IsEquals(keySize, revSizetable)) return true;
            }
            return false;
        }

        /// <summary>スパイラルダクトのルールで直径のサイズを返します。</summary>
        public Size GetSpiralDuctCategoryNearSize() {
            // Only the plain round-duct category qualifies, and an empty size gives null. Value1
            // is moved to the nearest spiral-duct size and mirrored into Value2, which the Value2
            // setter skips if that size is zero.
            if(this.IsCircleDuctCategory() && !this.IsEmpty()) {
                var size = new Size();
                size.Copy(this);
                size.Value1 = Application.SizeTable.ExchangeNearSize(this.Value1, sizeSpiralDuctCategory);
                size.Value2 = size.Value1;
                // Through the Category setter the copy's type becomes whatever GetSizeType gives
                // for the spiral name.
                size.Category = Size.sizeSpiralDuctCategory;
                return size;
            }
            return null;
        }

        /// <summary> ダクトのサイズを 50 で切り上げる </summary>
        public static double RoundDuctSize(double size)
        {
            // Rounds up to a multiple of 50; zero or negative input gives 50. For 420 the ratio is
            // 8.4, any rounded result below 8.4 is raised by one, and the result is 9 × 50 = 450.
            // An exact multiple such as 400 stays 400.
            if (size <= 0d) return 50.0;
            var rate = size / 50.0;
            var round = Calc.Round(rate, 0);
            if (round < rate) round += 1.0;
            return round * 50.0;
        }
        /// <summary> ダクトのサイズを 50 で切り上げる </summary>
        public void RoundDuctSize()
        {
            // Non-duct categories, including the electrical rectangular ones, are left untouched.
            // Among ducts, rectangular types round W and H, and the rest round Value1.
            if (this.IsDuctCategory())
            {
                if (this.IsRectDuctType())
                {
                    this.W = RoundDuctSize(this.W);
                    this.H = RoundDuctSize(this.H);
                }
                else this.Value1 = RoundDuctSize(this.Value1);
            }
        }
        /// <summary>図面上の図面上の標記サイズ(3種区分)を返します("Φ×Φ×Φ")</summary>
        public string GetSizeText(RefrigerantSizeSetting.SizeViewTypeFlags refrigerantSizeflag) {
            // Flag value 0 puts gas first; any other value puts liquid first. A triple of gas
            // 19.1, second gas 15.9 and liquid 9.5 gives "19.1φ×15.9φ×9.5φ" with flag 0. Types
            // other than refrigerant and rectangular return Value1 alone.
            switch (this.type) {
            case SizeType.RefrigerantPipe3:
                if(refrigerantSizeflag == 0) return string.Format("{0}φ×{1}φ×{2}φ", this.GasInside, this.Gas2Inside, this.LiquidInside);
                return string.Format("{0}φ×{1}φ×{2}φ", this.LiquidInside, this.GasInside, this.Gas2Inside);
            case SizeType.RefrigerantPipe: // 冷媒
                if(refrigerantSizeflag == 0) return string.Format("{0}φ×{1}φ", this.GasInside, this.LiquidInside);
                return string.Format("{0}φ×{1}φ", this.LiquidInside, this.GasInside);
            case SizeType.RectDuct:
                return string.Format("{0}×{1}", this.W, this.H);
            }
            return this.Value1.ToString();
        }
        /// <summary>図面上の標記サイズを返します</summary>
        public string GetSizeText() {
            // Gas is printed outside the parentheses and the other lines inside, so a pair of
            // 19.1/9.5 reads "19.1(9.5)". Rectangular ducts read "W×H".
            if(this.IsRefrigerantPipe2Type())
                return $"{this.GasInside}({this.LiquidInside})";
            else if(this.IsRefrigerantPipe3Type())
                return $"{this.GasInside}({this.LiquidInside},{this.Gas2Inside})";
            else if(this.IsRectDuctType())
                return $"{this.W}×{this.H}";
            else
                return this.Value1.ToString();
        }
        /// <summary> 表記名のサイズ文字列を取得します</summary>
        public string GetSizeTextWithUnit()
        {
            // Adds unit marks. Rectangular ducts give e.g. "500W×400H", round and spiral duct
            // categories "150φ", and everything else, plain pipes included, "50A". Refrigerant
            // text has no marks.
            if (this.IsRefrigerantPipe2Type())
                return $"{this.GasInside}({this.LiquidInside})";
            else if (this.IsRefrigerantPipe3Type())
                return $"{this.GasInside}({this.LiquidInside},{this.Gas2Inside})";
            else if (this.IsRectDuctType())
                return $"{this.W}W×{this.H}H";
            else if (this.IsSpiralDuctCategory() || this.IsCircleDuctCategory())
                return $"{this.Value1}φ";
            return $"{this.Value1}A";
        }


        /// <summary> バスダクトのサイズに変化する（大きさを取得して、近いバスダクトサイズに変化する）</summary>
        public static Size ExchangeBusductSize(List<BusductSizeInfo> ToBusductSizeInfos, Size formSize, double formKeySize) {
            // Modifies formSize in place and returns the same instance. The first entry's Width
            // becomes one side, and GetBusductHeightSize picks the other side from the list. A
            // null or empty list leaves the size unchanged.
            if(ToBusductSizeInfos != null && ToBusductSizeInfos.Count != 0) {
                // With a key, whichever side equals the key is replaced by the first entry's
                // Width. If neither W nor H equals the key, nothing changes.
                if(formKeySize != 0) { //　枠が大きい方のサイズで、相関がある場合
                    if(formSize.W == formKeySize) {
                        formSize.W = ToBusductSizeInfos[0].Width;
                        formSize.H = GetBusductHeightSize(ToBusductSizeInfos, formSize.H); }
                    else if(formSize.H == formKeySize) {
                        formSize.H = ToBusductSizeInfos[0].Width;
                        formSize.W = GetBusductHeightSize(ToBusductSizeInfos, formSize.W); }
                }
                else if(formSize.W > formSize.H) { // 枠が大きい方を横位置
                    if(ToBusductSizeInfos[0].Width == formSize.W) {
                        formSize.W = ToBusductSizeInfos[0].Width;
                        formSize.H = GetBusductHeightSize(ToBusductSizeInfos, formSize.H); }
                    else {
                        formSize.H = ToBusductSizeInfos[0].Width;
                        formSize.W = GetBusductHeightSize(ToBusductSizeInfos, formSize.W); }
                }
                else {
                    // When H is greater than or equal to W, W always takes the first entry's Width
                    // and H is mapped.
                    formSize.W = ToBusductSizeInfos[0].Width;
                    formSize.H = GetBusductHeightSize(ToBusductSizeInfos, formSize.H); }
                return formSize; }
            return formSize;
        }

        /// <summary>指定したバスダクトの大きさに近い縦幅を返す</summary>
        public static double GetBusductHeightSize(List<BusductSizeInfo> busductSizeInfos, double size) {
            // Returns the first entry whose Height is at least size, or the last entry's Height
            // when none is. With heights {100, 150, 200}, a size of 120 gives 150 and 250 gives
            // 200. An empty or null list returns size unchanged.
            if(busductSizeInfos != null && busductSizeInfos.Count != 0) {
                for(int i = 0; i < busductSizeInfos.Count; i++) {
                    if(busductSizeInfos[i].Height >= size || busductSizeInfos.Count - 1 == i) {
                        return busductSizeInfos[i].Height; }
                }
            }
            return size;
        }
        /// <summary>
        /// Clone and Copy are virtual so derived sizes can carry extra state.
        /// </summary>
        public virtual Size Clone() { var result = new Size(); result.Copy(this); return result; }
        /// <summary>
        /// Makes a deep copy: each element is duplicated, so later edits on either instance do not
        /// affect the other. A null source leaves this instance unchanged, and a null list on the
        /// source becomes null here.
        /// </summary>
        public virtual void Copy(Size size) {
            if(size != null) {
                this.sizeCategory = size.sizeCategory;
                this.type = size.type;
                if(size.sizes != null) {
                    this.sizes = new List<SizeElement>();
                    foreach(var src in size.sizes) {
                        var element = new SizeElement();
                        element.Copy(src);
                        this.sizes.Add(element); }
                }
                else {
                    this.sizes = null; }
            }
        }
        /// <summary>
        /// Keys are the given key plus a suffix, and element i reads under key + i + ".", so
        /// element 0 of key "S" reads "S0.Size1". The type is taken from storage, not recomputed
        /// from the category.
        /// </summary>
        public virtual void Read(DictionaryReader reader, string key) {
            reader.ReadString(key + "Category", ref this.sizeCategory);
            reader.ReadEnum(key + "Type", ref this.type);
            int count = 0;
            // A missing Count leaves the list null, matching Write, which emits no Count for a
            // null list.
            if(reader.ReadInt32(key + "Count", ref count)) {
                this.sizes = new List<SizeElement>();
                for(int i = 0; i < count; ++i) {
                    var element = new SizeElement();
                    element.Read(reader, key + i + ".");
                    this.sizes.Add(element); }
            }
            else {
                this.sizes = null;
            }
        }
        /// <summary>
        /// Writes the category, type and, only for a non-null list, the count and each element
        /// under the same key scheme that Read expects.
        /// </summary>
        public virtual void Write(DictionaryWriter writer, string key) {
            var category = this.sizeCategory;
            writer.WriteString(key + "Category", category);
            var type = this.type;
            writer.WriteEnum<SizeType>(key+"Type", type);
            var list = this.sizes;
            if(list != null) {
                writer.WriteInt32(key + "Count", list.Count);
                for(int i = 0; i < list.Count; ++i) {
                    list[i].Write(writer, key + i + "."); }
            }
        }

        /// <summary> 図面上の図面上の標記サイズ(断面拡大図ラベルで表記するサイズ)を返します("Φ×Φ×Φ")</summary>
        public override string ToString()
        {
            // Same layout as GetSizeText() without unit marks, and used for section-view labels.
            if (this.IsRefrigerantPipe2Type())
                return $"{this.GasInside}({this.LiquidInside})";
            else if (this.IsRefrigerantPipe3Type())
                return $"{this.GasInside}({this.LiquidInside},{this.Gas2Inside})";
            else if (this.IsRectDuctType())
                return $"{this.W}×{this.H}";
            return $"{this.Value1}";
        }

        /// <summary>
        /// Rectangular ducts swap the outer sizes first, then the inner ones. Other types swap
        /// Width and Height, which only changes refrigerant bundle dimensions.
        /// </summary>
        public void SwapWHSize()
        {
            if (IsRectDuctType())
            {
                // With only element 0 present, WOutside and HOutside fall back to W and H. The
                // outer swap then creates element 1: a 500 × 400 duct stores outer 400 × 500
                // before its inner sizes become 400 × 500.
                double subH = this.WOutside;
                this.WOutside = this.HOutside;
                this.HOutside = subH;
                subH = this.W;
                this.W = this.H;
                this.H = subH;
            }else
            {
                double subW = this.Width;
                this.Width = this.Height;
                this.Height = subW;
            }
        }

        /// <summary>配管サイズの種別が同様か true</summary>
        public bool CanConnectCategory(string category) {
            // The SizeType for both categories must match first. If both or neither are
            // rectangular-duct categories the answer is true. Otherwise, for example a rectangular
            // duct against a cable rack (both RectDuct), the later checks fail and the result is
            // false.
            if (this.type != Size.GetSizeType(category)) return false;
            if (Size.IsRectDuctCategory(this.sizeCategory) == Size.IsRectDuctCategory(category)) return true;
            if(!Size.IsDuctCategory(this.sizeCategory) && !Size.IsElRectCategory(this.sizeCategory) &&
                !Size.IsDuctCategory(category) && !Size.IsElRectCategory(category)) return true;
            return this.EqualsCircleDuctCategory(category);
        }
        /// <summary>配管サイズの種別が同様か true</summary>
        public bool EqualsCircleDuctCategory(string category) {
            // Besides identical names, the plain round-duct and spiral-duct categories are
            // accepted in either direction.
            if(this.sizeCategory == category) return true;
            if(this.IsCircleDuctCategory() && category == Size.sizeSpiralDuctCategory) return true;
            if(this.IsSpiralDuctCategory() && category == Size.sizeCircleDuctCategory) return true;
            return false;
        }
        /// <summary>同一のサイズ設定か判定する</summary>
        public bool CanChangeSize(Size size) {
            // Two duct categories only need to agree on being rectangular, so round and spiral
            // sizes pass despite different SizeTypes. Two electrical categories must be identical.
            // Every other pair must share a SizeType.
            if(Size.IsDuctCategory(this.sizeCategory) && Size.IsDuctCategory(size.sizeCategory)) {
                if(this.IsRectDuctType() != size.IsRectDuctType())
                    return false; }
            else if(Size.IsElCategory(this.sizeCategory) && Size.IsElCategory(size.sizeCategory)) {
                string sizeCategory = size.sizeCategory;
                if(this.sizeCategory != sizeCategory)
                    return false; }
            else {
                if(this.type != size.type)
                    return false; }
            return true;
        }
        /// <summary>外側のサイズが未設定のとき true</summary>
        public bool IsEmptyOutsideSize() {
            // An outside size counts as unset when it is zero or equal to the matching inside
            // size. Each refrigerant line is checked separately.
            if(this.IsPipeType()) {
                if(this.Outside == 0d || this.Outside == this.Inside)
                    return true; }
            else if(this.IsRefrigerantPipe2Type()) {
                if(this.GasOutside == 0d || this.LiquidOutside == 0d ||
                    this.GasOutside == this.GasInside || this.LiquidOutside == this.LiquidInside)
                    return true; }
            else if(this.IsRefrigerantPipe3Type()) {
                if(this.GasOutside == 0d || this.LiquidOutside == 0d || this.Gas2Outside == 0d ||
                    this.GasOutside == this.GasInside || this.LiquidOutside == this.LiquidInside || this.Gas2Outside == this.Gas2Inside)
                    return true; }
            else if(this.IsRectDuctType()) {
                // A rectangular duct with no second element is unset, because WOutside and
                // HOutside would just echo the inner sizes. Rectangular cardboard ducts also count
                // as unset when either outer side equals its inner side.
                if(this.WOutside == 0d || this.HOutside == 0d || this.sizes == null || this.sizes.Count <= 1 ||
                    this.IsRectCardboardDuctCategory() && (this.WOutside == this.W || this.HOutside == this.H))
                    return true; }
            return false;
        }

        /// <summary>サイズが同じか true</summary>
        public static bool IsEquals(Size object1, Size object2, SizeTable sizetable) {
            // A null first argument gives false. A null second argument is handled by the instance
            // method.
            if(null == object1) return false;
            return object1.IsEquals(object2, sizetable);
        }
        /// <summary>サイズが同じか true</summary>
        public bool IsEquals(Size @object, SizeTable sizetable) {
            // Types must match first. Comparisons use exact double equality with no tolerance.
            // Rectangular ducts compare inner W and H only.
            if(null == @object)
                return false;
            if(@object.type != this.type)
                return false;
            if(@object.IsRectDuctType()) {
                if(this.Value1 == @object.Value1 && this.Value2 == @object.Value2) {
                    return true; }
            }
            else if(@object.IsRefrigerantPipe2Type()) {
                if(this.GasInside == @object.GasInside && this.LiquidInside == @object.LiquidInside) {
                    // Refrigerant sizes with equal inside lines also need equal bundle W and H,
                    // but only when both Widths are nonzero. If either is zero, the inside match
                    // decides.
                    if(this.Width != 0 && @object.Width != 0) { //　外形サイズが両方設定されている場合
                        if(this.RefrigerantPipe2W == @object.RefrigerantPipe2W && this.RefrigerantPipe2H == @object.RefrigerantPipe2H) {
                            return true; }
                    }
                    else {
                        return true; } }
            }
            else if(@object.IsRefrigerantPipe3Type()) {
                if(this.GasInside == @object.GasInside && this.LiquidInside == @object.LiquidInside && this.Gas2Inside == @object.Gas2Inside) {
                    if(this.Width != 0 && @object.Width != 0) { //　外形サイズが両方設定されている場合
                        if(this.RefrigerantPipe3W == @object.RefrigerantPipe3W && this.RefrigerantPipe3H == @object.RefrigerantPipe3H) {
                            return true; }
                    }
                    else {
                        return true; } }
            }
            else {
                // Plain sizes of the same category compare Value1 directly. Across categories,
                // either direction of table conversion matching the other Value1 is enough.
                string objSizeCategory = @object.sizeCategory;
                if(this.sizeCategory == objSizeCategory) {
                    if(this.Value1 == @object.Value1)
                        return true; }
                else {
                    double value = sizetable.ExchangeSizeCategory(this.Value1, string.Copy(this.sizeCategory), string.Copy(objSizeCategory));
                    if(value == @object.Value1)
                        return true;
                    value = sizetable.ExchangeSizeCategory(@object.Value1, string.Copy(objSizeCategory), string.Copy(this.sizeCategory));
                    if(value == this.Value1)
                        return true; }
            }
            return false;
        }
        /// <summary>冷媒サイズが同じか true</summary>
        public bool IsEqualsRefrigerantPipeSize(Size @object) {
            // Unlike IsEquals, outside diameters must match too, and non-refrigerant sizes always
            // give false.
            if(null == @object)
                return false;
            if(@object.type != this.type)
                return false;
            if(false == @object.IsRefrigerantPipeType())
                return false;
            if(@object.IsRefrigerantPipe2Type()) {
                if(this.GasInside == @object.GasInside && this.LiquidInside == @object.LiquidInside
                    && this.GasOutside == @object.GasOutside && this.LiquidOutside == @object.LiquidOutside) {
                    return true; }
            }
            else if(@object.IsRefrigerantPipe3Type()) {
                if(this.GasInside == @object.GasInside && this.LiquidInside == @object.LiquidInside && this.Gas2Inside == @object.Gas2Inside
                   && this.GasOutside == @object.GasOutside && this.LiquidOutside == @object.LiquidOutside && this.Gas2Outside == @object.Gas2Outside) {
                    return true; }
            }
            return false;
        }
        /// <summary>外側サイズを0に設定する</summary>
        public void ZeroOutSide() {
            // Writes Size2 directly because the Value2 setter ignores zero. Element 0 is created
            // first if the list is null or empty.
            if(null == this.sizes) sizes = new List<SizeElement>();
            if(0 == sizes.Count) {
                sizes.Add(new SizeElement()); }
            this.sizes[0].Size2 = 0d;
        }
        /// <summary>同じサイズか見て大きいサイズか比較する　true：size1が大きい</summary>
        public static bool IsEqualsAndExceed(Size size1, Size size2, SizeTable sizetable) {
            // 同じサイズか
            if(size1.IsEquals(size2, sizetable)) {
                return true; }
            // 大きいサイズか
            return Size.IsExceed(size1, size2, sizetable);
        }
        /// <summary>小さいサイズか見て等しいか比較する　true：size1が等しいか小さい</summary>
        public static bool IsEqualsAndLess(Size size1, Size size2, SizeTable sizetable) {
            // 同じサイズか
            if(size1.IsEquals(size2, sizetable)) {
                // Equal sizes count as "equal or less". Otherwise the result is the negation of
                // IsExceed, so sizes of different types, which are neither equal nor exceeding,
                // also give true.
                return true; }
            // 大きいサイズか
            return !Size.IsExceed(size1, size2, sizetable) ? true : false;
        }
        /// <summary>大きいサイズか見て比較する　true：size1が大きい</summary>
        /// <param name="size1">Sizeクラス: サイズ1</param>
        /// <param name="size2">Sizeクラス: サイズ2</param> 
        /// <param name="sizetable">SizeTableクラス: 参照用</param> 
        /// <returns>bool</returns>
        public static bool IsExceed(Size size1, Size size2, SizeTable sizetable) {
            // Null arguments and different types give false. Refrigerant pipes compare gas, then
            // liquid, then second gas, in that order. A later line decides only when the earlier
            // ones are equal.
            if(null != size1 && null != size2) {
                if(size1.type != size2.type)
                    return false;
                if(size1.IsRefrigerantPipe2Type()) {
                    if(size1.GasInside > size2.GasInside)
                        return true;
                    else if(size1.GasInside == size2.GasInside && size1.LiquidInside > size2.LiquidInside)
                        return true;
                    else if(size1.Width != 0 && size2.Width != 0) { //　外形サイズが両方設定されている場合
                        if(size1.GasInside == size2.GasInside && size1.LiquidInside == size2.LiquidInside) {
                            // With equal inside lines and both Widths nonzero, the larger bundle
                            // width plus height wins. For example, 34.9 + 22.2 = 57.1 beats 30 +
                            // 20 = 50.
                            var size = (size1.RefrigerantPipe2H + size1.RefrigerantPipe2W);

                            if(size > (size2.RefrigerantPipe2H + size2.RefrigerantPipe2W)) {
                                return true; }
                        }
                    }
                }
                else if(size1.IsRefrigerantPipe3Type()) {
                    if(size1.GasInside > size2.GasInside)
                        return true;
                    else if(size1.GasInside == size2.GasInside && size1.LiquidInside > size2.LiquidInside)
                        return true;
                    else if(size1.GasInside == size2.GasInside && size1.LiquidInside == size2.LiquidInside && size1.Gas2Inside > size2.Gas2Inside)
                        return true;
                    else if(size1.Width != 0 && size2.Width != 0) { //　外形サイズが両方設定されている場合
                        if(size1.GasInside == size2.GasInside && size1.LiquidInside == size2.LiquidInside && size1.Gas2Inside == size2.Gas2Inside) {
                            var size = (size1.RefrigerantPipe3H + size1.RefrigerantPipe3W);

                            if(size > (size2.RefrigerantPipe3H + size2.RefrigerantPipe3W)) {
                                return true; }
                        }
                    }
                }
                else if(size1.IsDuctType()) {
                    // Ducts of the same type compare inside area, so 500 × 400 (200000) exceeds
                    // 400 × 400 (160000).
                    if(size1.Area > size2.Area)
                        return true;
                }
                else {
                    string sizeCategory1 = size1.sizeCategory;
                    string sizeCategory2 = size2.sizeCategory;
                    if(sizeCategory1 != sizeCategory2) {
                        // Across categories, each Value1 is converted into the other's category,
                        // and both comparisons must agree before size1 counts as larger.
                        double size1Sektresize = ExchangeSizeCategory(sizetable, size1.Value1, string.Copy(sizeCategory1), string.Copy(sizeCategory2));
                        double size2Sektresize = ExchangeSizeCategory(sizetable, size2.Value1, string.Copy(sizeCategory2), string.Copy(sizeCategory1));
                        if(size1Sektresize > size2.Value1 && size1.Value1 > size2Sektresize)
                            return true;
                    }
                    else {
                        if(size1.Value1 > size2.Value1)
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>小さいサイズか見て比較する　true：size1が小さい</summary>
        /// <param name="size1">Sizeクラス: サイズ1</param>
        /// <param name="size2">Sizeクラス: サイズ2</param> 
        /// <param name="sizetable">SizeTableクラス: 参照用</param> 
        /// <returns>bool</returns>
        public static bool IsLess(Size size1, Size size2, SizeTable sizetable) {
            // 同じサイズか
            if(size1.IsEquals(size2, sizetable)) {
                // Equal sizes are not less. Any other pair that does not exceed is less, including
                // sizes of different types.
                return false;
            }
            // 大きいサイズか
            return !Size.IsExceed(size1, size2, sizetable) ? true : false;
        }
        /// <summary>設計基準値から本図の口径表のテーブルを返す</summary>
        public static SizeTable GetRevSizeTable(SettingsProvider documentSettings) {

            // 設計基準値(内部設定) 
            var type = documentSettings.GetEnum("StaticSettings.Facility.SusDifferentConnectionType", DifferentConnections.DiameterType.Nominal);

            // A stored setting other than Nominal selects SizeTableM2 here. GetSizeTable returns
            // the opposite table for the same setting.
            if(type != DifferentConnections.DiameterType.Nominal)
                return Application.SizeTableM2;
            else
                return Application.SizeTable;
        }
        /// <summary>設計基準値から本図の口径表のテーブルを返す</summary>
        public static SizeTable GetSizeTable(SettingsProvider documentSettings) {

            // 設計基準値(内部設定)
            var type = documentSettings.GetEnum("StaticSettings.Facility.SusDifferentConnectionType", DifferentConnections.DiameterType.Nominal);

            // Mirrors GetRevSizeTable: a non-Nominal setting gives SizeTable, and Nominal gives
            // SizeTableM2.
            if(type != DifferentConnections.DiameterType.Nominal)
                return Application.SizeTable;
            else
                return Application.SizeTableM2;
        }
        /// <summary>最近値条件で口径テーブルはexternal(表B)か判定する。true：近い口径表B</summary>
        public static bool IsSizeTableTypeOuter(SettingsProvider documentSettings) {

            // 設計基準値(内部設定)
            var type = documentSettings.GetEnum("StaticSettings.Facility.SusDifferentConnectionType", DifferentConnections.DiameterType.Nominal);

            // Reads the same setting as the two table getters, and is true exactly when it is not
            // Nominal.
            if(type != DifferentConnections.DiameterType.Nominal)
                return true;
            return false;
        }
        /// <summary>設計基準値から本図の口径表のテーブルを返す</summary>
        public static SizeTable GetSizeTableByPartsSubSetChange(SettingsProvider documentSettings) {
            // 設計基準値(内部設定)
            var type = documentSettings.GetEnum("StaticSettings.Facility.SusPartsChangeType", DifferentConnections.DiameterType.Nominal);

            // Uses a separate setting key. Nominal gives SizeTableM, and anything else the
            // standard SizeTable.
            if(type == DifferentConnections.DiameterType.Nominal)
                return Application.SizeTableM;
            else
                return Application.SizeTable;
        }

        /// <summary>文字列からサイズタイプを返します。
        /// ダクト系、冷媒系、電気配管系のいずれにも当てはまらないときは配管を返します。</summary>
        public static SizeType GetSizeType(string category) {
            // Null or empty gives Pipe. Only the listed rectangular and round names give the duct
            // types, and only the two refrigerant names give refrigerant types. Spiral, vinyl,
            // polygon cardboard and most electrical conduit names fall to Pipe.
            if (string.IsNullOrEmpty(category))
                return SizeType.Pipe; // Pipeを返す

            else if (IsRectDuctCategory(category) || category == sizeRectCardboardDuctCategory
                || category == sizeElRackCategory || category == sizeElDuctCategory || category == sizeElLacewayCategory || category == sizeElBusductCategory)
                return SizeType.RectDuct;   /* 矩形ダクト系,矩形ダンボールダクト系,ケーブルラック系,ケーブルダクト系,レースウェイ系,バスダクト系 */

            else if (category == Size.sizeCircleDuctCategory || category == Size.sizeElFlexiblePipeCategory || category == sizeElCablePipeCategory)
                return SizeType.CircleDuct;  /* 円形ダクト系, 電気可とう管系, ケーブル系 */

            else if (category == Size.sizeRefrigerantPipeCategory)
                return SizeType.RefrigerantPipe;
            else if (category == Size.sizeRefrigerantPipe3Category)
                return SizeType.RefrigerantPipe3;

            else
                return SizeType.Pipe;
        }

        /// <summary>冷媒ペア管系のサイズを小数点以下1桁に丸める</summary>
        public void RefrigerantPipeSizeConvert() {
            // Only the pair category is rounded, and only the inside slots: gas in element 0 and
            // liquid in element 1. Outside values and triple sizes are left as they are.
            if(this.IsRefrigerantPipe2Category()) {
                if(null != this.sizes) {
                    if(this.sizes.Count > 0) this.sizes[0].Size1 = Calc.Round(this.sizes[0].Size1, 1);
                    if(this.sizes.Count > 1) this.sizes[1].Size1 = Calc.Round(this.sizes[1].Size1, 1); }
            }
        }
        /// <summary>矩形ダクトで変換が要求されているか true / ダンボールダクトは除く</summary>
        public bool IsRectDuctTypeSizeConvert() {
            // True for a non-cardboard rectangular duct that still carries outer sizes in element
            // 1.
            if(this.IsRectDuctType() && !this.IsRectCardboardDuctCategory()) {
                if(null != this.sizes && this.sizes.Count > 1) return true; }
            return false;
        }
        /// <summary>矩形ダクトの外側サイズの要素を消して変換を行う</summary>
        public void RectDuctTypeSizeConvert() {
            // Removes every element after the first, so the duct falls back to reporting its inner
            // sizes as outer. The type is not checked here.
            if(null != this.sizes && this.sizes.Count > 1) {
                do {
                    this.sizes.RemoveAt(1);
                }while(this.sizes.Count > 1);
            }
        }

        /// <summary> デバック検証を行う </summary>
        public bool IsDebugValidate(ref string errMsg)
        {
            // Each failing check overwrites errMsg, so only the last problem is reported. For
            // example, a plain pipe with both Value1 and Value2 at zero reports the Value2
            // message.
            errMsg = null;
            if (this.IsRectDuctType())
            {
                if (this.Value1 == 0.0) errMsg = "Value1が0です";
                if (this.Value2 == 0.0) errMsg = "Value2が0です";
            }
            else if (this.IsPipeType())
            {
                if (this.Value1 == 0.0) errMsg = "Value1が0です";
                if (this.Value2 == 0.0) errMsg = "Value2が0です";
            }
            else if (this.IsCircleDuctType())
            {
                if (this.Value1 == 0.0) errMsg = "Value1が0です";
            }
            else if (this.IsRefrigerantPipe2Type())
            {
                if (this.Value1 == 0.0) errMsg = "Value1が0です";
                if (this.Value2 == 0.0) errMsg = "Value2が0です";
                if (this.Value3 == 0.0) errMsg = "Value3が0です";
                if (this.Value4 == 0.0) errMsg = "Value4が0です";
            }
            else if (this.IsRefrigerantPipe3Type())
            {
                if (this.Value1 == 0.0) errMsg = "Value1が0です";
                if (this.Value2 == 0.0) errMsg = "Value2が0です";
                if (this.Value3 == 0.0) errMsg = "Value3が0です";
                if (this.Value4 == 0.0) errMsg = "Value4が0です";
                if (this.Value5 == 0.0) errMsg = "Value5が0です";
                if (this.Value6 == 0.0) errMsg = "Value6が0です";
            }
            // Returns true when a problem was found, the opposite of a pass flag.
            return string.IsNullOrEmpty(errMsg) ? false : true;
        }
        /// <summary>
        /// 作図パネルの部材モード（パネルの MaterialMode の値）。Electric より小さい値は平面で描く配管・ダクト。
        /// </summary>
        public enum MaterialMode
        {
            /// <summary>
            /// Values are explicit and not contiguous; 3 and 4 are unused.
            /// </summary>
            Duct = 1,
            Electric = 2,
            Piping = 5,
            Rack = 6,
        }
        /// <summary>
        /// One pair of values, exposed under several aliases: Inside, W and Size1 all read size1,
        /// and Outsize, H and Size2 all read size2.
        /// </summary>
        [Serializable]
        public class SizeElement {
            double size1;
            double size2;

            /// <summary>配管の内径、もしくはダクトの背（右、奥）、縦（冷媒配管の液）</summary>
            public double Inside { get { return this.size1; } set { this.size1 = value; } }
            /// <summary>配管の外径、ダクトの高さ（将来的に口径外径を返すメソッドを追加する可能性あり）</summary>
            public double Outsize { get { return this.size2; } set { this.size2 = value; } }
            /// <summary>左右、横、矩形の正面、ダクト(W)、可とう管ID(W)、冷媒系2枚配管の高さ(H)、冷媒系3配管の高さ(H)、配管外径(Value1):</summary>
            public double W { get { return this.size1; } set { this.size1 = value; } }
            /// <summary>上下、縦、断面図(H)、ダクト(H)、可とう管ID(H)、冷媒系2枚配管の厚さ(W)、冷媒系3配管の厚さ(W)、ID(Value2)</summary>
            public double H { get { return this.size2; } set { this.size2 = value; } }
            // 共通項目
            /// <summary>横,可とう管ID,D,外径,内径,冷媒ガス管</summary>
            public double Size1 { get { return size1; } set { size1 = value; } }
            /// <summary>縦,可とう管ID,H,外径,内径,冷媒液管</summary>
            public double Size2 { get { return size2; } set { size2 = value; } }

            public SizeElement() { }

            /// <summary>
            /// Copies both values from the source element, leaving it unchanged.
            /// </summary>
            public void Copy(SizeElement size) {
                size1 = size.size1;
                size2 = size.size2;
            }
            /// <summary>
            /// Reads the two values under key + "Size1" and key + "Size2", matching the keys Write
            /// uses.
            /// </summary>
            public void Read(DictionaryReader reader, string key) {
                reader.ReadDouble(key + "Size1", ref size1);
                reader.ReadDouble(key + "Size2", ref size2);
            }
            /// <summary>
            /// Writes both values under the same suffixes that Read uses, so an element written
            /// with key "S0." reads back from "S0.Size1" and "S0.Size2".
            /// </summary>
            public void Write(DictionaryWriter writer, string key) {
                var v1 = size1;
                writer.WriteDouble(key + "Size1", v1);
                var v2 = size2;
                writer.WriteDouble(key + "Size2", v2);
            }
        }
    }
}
