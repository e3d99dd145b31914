/*
 * Supplies FacilityEntity's sizing rules, connection-point resets, symbol checks and display
 * settings. Duct thickness comes from a manual fabrication setting if one is set, then from the
 * parts item, then from the parts subset. Flange and reinforcement sizes come from fixed tables
 * keyed on the largest duct dimension. Emergency-lighting and speaker-circle settings live in
 * lazily created objects. Their getters fall back to defaults when no object exists, and their
 * setters act only on a real change, calling Backup before they mutate anything. Export members
 * build the connection-info string and look up destination data, using the container's node chain
 * when one exists.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Shading;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;

using Boolean = System.Boolean;
using String = System.String;
using Size = ValleLia.Entities.FacilityItems.Size;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 設備パーツエンティティの抽象クラスです。
    /// ※ 抽象クラスのため、作成できない
    /// </summary>
    public abstract partial class FacilityEntity : ValleLia.Entities.PartsEntity,
        IMove, IRotate, IScale, IReverse, IDeleteRange,
        IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete,
        IContainerMove,
        IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        /// <summary>
        /// Returns true only when the entity allows extending chained items and the item stored
        /// under no exists and reports IsExtend(); otherwise false.
        /// </summary>
        public bool IsExtendChainedItemNo(short no) {
            bool ret = false;
            if (CanExtendChainedItem()) {
                ChainedItem originalChainedItem;
                originalChainedItem = ChainedItems[no];
                if (originalChainedItem != null && originalChainedItem.IsExtend()) {
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// ダクト板厚(mm)
        /// </summary>
        /// <returns></returns>
        public virtual double GetDuctThickness()
        {
            PartsSubSet s;
            double thickness = 0;
            // A size that is not yet fixed always yields 0, so none of the lookups below run for
            // unfixed entities.
            if (UnfixedSize == false)
            {
                var fdi = this.GetFabricateDuctMethodItem();
                if (fdi != null)
                {
                    // A manual thickness set on the fabrication method wins over every other
                    // source and returns at once; automatic mode falls through to the parts data.
                    if (fdi.Output.OutputThicknessAutoMode == false)
                    {
                        return fdi.Output.OutputThickness;
                    }
                }

                var i = this.GetPartsItem();
                if (i != null)
                {
                    thickness = i.GetPropertyValue("板厚").ToDouble();
                }
                if (this.ChainedItems != null)
                {
                    s = this.GetPartsSubSetForDuctThickness();
                    // When the parts subset has at least one pipe, its thickness for the largest
                    // duct size replaces the property value; a subset with no pipes leaves the
                    // property value in place.
                    if (s !=null && s.Pipes.Count > 0)
                    {
                        thickness = s.GetDuctThickness(this.GetMaxDuctSizeForDuctThickness(), 0);
                    }
                }
            }
            return thickness;
        }

        /// <summary>
        /// ダクト板厚(mm)を求める部材情報を得ます。
        /// </summary>
        /// <returns></returns>
        public virtual PartsSubSet GetPartsSubSetForDuctThickness()
        {
            // Hook used by GetDuctThickness; derived types can override it to take thickness from
            // a different subset.
            return this.GetPartsSubSet();
        }

        /// <summary>
        /// ダクト板厚(mm)を求める部材のサイズを得ます。
        /// </summary>
        /// <returns></returns>
        public virtual ValleLia.Entities.FacilityItems.Size GetMaxDuctSizeForDuctThickness()
        {
            // No chained items means no size, and GetDuctThickness then passes null on to the
            // subset lookup.
            if (this.ChainedItems == null) return null;
            return this.ChainedItems.GetMaxDuctSize();
        }

        /// <summary>
        /// ダクト板厚(mm)を求めます。
        /// </summary>
        /// <returns></returns>
        public double GetDuctThicknessT16()
        {
            // Same manual-override check as GetDuctThickness, but this variant ignores UnfixedSize
            // and never reads the parts item property.
            var fdi = this.GetFabricateDuctMethodItem();
            if (fdi != null)
            {
                if (fdi.Output.OutputThicknessAutoMode == false)
                {
                    return fdi.Output.OutputThickness;
                }
            }

            var s = this.GetPartsSubSet();
            if (s != null)
            {
                var designMaterialName = "ステンレス鋼板";
                // Only the material name held in designMaterialName gives 1.5; any other material,
                // or a missing subset, gives 1.6.
                if (s.GetFabricateDuctMaterial() == designMaterialName)
                {
                    return 1.5;
                }
            }
            return 1.6;
        }

        /// <summary>
        /// 接続口の主管板厚(mm)
        /// </summary>
        /// <returns></returns>
        public virtual double GetPipeThickness()
        {
            // Base value is 0; types that have a main pipe at their connection override it.
            return 0;
        }

        /// <summary>
        /// フランジサイズを取得する
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public void GetFlangeSize(ValleLia.Entities.FacilityItems.ChainedItem item, ref double flange_w, ref double flange_h, ref double flange_t)
        {
            // A null item or a neck part gets all three outputs reset to 0 in the else branch
            // below.
            if (item != null && !this.IsNeck())
            {
                // The item's largest dimension is rounded with RoundUp(0) and then cast to int, so
                // the tables below compare whole millimetres.
                int maxValue = (int)(item.Size.MaxSize).RoundUp(0);
                // Rectangular ducts use the 750/1500 table; round ducts and round-duct parts use
                // the 710/1000 table in the else branch. For example, 1200 gives 30 x 30 on a
                // rectangular duct but 40 x 40 on a round one.
                if(this.IsCircleDuct() == false && this.IsCircleDuctParts() == false)
                {
                    FacilityEntity.GetFlangeSizeByRectDuct(maxValue, ref flange_w, ref flange_h, ref flange_t);
                    var fdmValues = this.GetFabricateDuctMethodValues();
                    // Only connection points that have their own fabrication-method entry are
                    // checked for a transverse flange method.
                    if (fdmValues.ContainsKey(item.No))
                    {
                        var vl = ValleLia.Application.ValueLists["FabricateDuctMethodOutputMethodModes"];
                        // Both transverse modes are matched by the names the value list returns,
                        // not by raw values.
                        if (fdmValues[item.No] == vl.get_NameOfValue("Transverse")
                            || fdmValues[item.No] == vl.get_NameOfValue("Transverse_In"))
                        {
                            // For transverse methods only the flange height is replaced, by the
                            // drawing setting or 35.0 if unset; the width and the zero thickness
                            // from the table are kept.
                            var flangeHeightOfTransverseFormedFlangeMethodDuct = this.DrawingSettings.GetDouble("StaticSettings.Facility.FlangeHeightOfTransverseFormedFlangeMethodDuct", 35.0);
                            flange_h = flangeHeightOfTransverseFormedFlangeMethodDuct;
                        }
                    }
                }
                else
                {
                    // Round-duct table: up to 710 gives 25, up to 1000 gives 30, anything larger
                    // gives 40, with thickness always 0.
                    if (maxValue <= 710)
                    {
                        flange_w = 25;
                        flange_h = 25;
                    }
                    else if (maxValue <= 1000)
                    {
                        flange_w = 30;
                        flange_h = 30;
                    }
                    else
                    {
                        flange_w = 40;
                        flange_h = 40;
                    }
                    flange_t = 0;
                }
            }
            else
            {
                flange_w = 0;
                flange_h = 0;
                flange_t = 0;
            }
        }

        /// <summary>
        /// フランジサイズを先端寸法から取得する
        /// </summary>
        /// <param name="maxValue"></param>
        /// <param name="flange_w"></param>
        /// <param name="flange_h"></param>
        /// <param name="flange_t"></param>
        public static void GetFlangeSizeByRectDuct(double maxValue, ref double flange_w, ref double flange_h, ref double flange_t)
        {
            // Thresholds are inclusive, so 750 gives 25 x 25 and 751 gives 30 x 30. Thickness is
            // always written as 0.
            if (maxValue <= 750)
            {
                flange_w = 25;
                flange_h = 25;
            }
            else if (maxValue <= 1500)
            {
                flange_w = 30;
                flange_h = 30;
            }
            else
            {
                flange_w = 40;
                flange_h = 40;
            }
            flange_t = 0;
        }

        /// <summary>
        /// フランジサイズを先端寸法から取得する
        /// </summary>
        /// <param name="maxValue"></param>
        /// <param name="flange_w"></param>
        /// <param name="flange_h"></param>
        /// <param name="flange_t"></param>
        public static void GetFlangeSizeByRectDuct2(double maxValue, ref double flange_w, ref double flange_h, ref double flange_t)
        {
            // Same width and height steps as GetFlangeSizeByRectDuct, plus an extra tier above
            // 2200. Thickness is 3 up to 2200 and 5 above it, and above 2200 the width and height
            // stay at 40.
            if (maxValue <= 750)
            {
                flange_w = 25;
                flange_h = 25;
                flange_t = 3;
            }
            else if (maxValue <= 1500)
            {
                flange_w = 30;
                flange_h = 30;
                flange_t = 3;
            }
            else if (maxValue <= 2200)
            {
                flange_w = 40;
                flange_h = 40;
                flange_t = 3;
            }
            else
            {
                flange_w = 40;
                flange_h = 40;
                flange_t = 5;
            }
        }

        /// <summary>
        /// 横補強材サイズを先端寸法から取得する
        /// </summary>
        public static void GetReinforcingHorizontalByRectDuct(bool lowPressure, double maxValue, ref double w, ref double h, ref double t, ref int count)
        {
            // The 25 x 25 tier applies only when lowPressure is false. With lowPressure true, a
            // value of 500 falls to the next branch and yields 30 x 30 x 3. Count is 1 in every
            // branch.
            if (lowPressure == false && maxValue <= 750)
            {
                w = 25;
                h = 25;
                t = 3;
                count = 1;
            }
            else if (maxValue <= 1500)
            {
                w = 30;
                h = 30;
                t = 3;
                count = 1;
            }
            else if (maxValue <= 2200)
            {
                w = 40;
                h = 40;
                t = 3;
                count = 1;
            }
            else
            {
                w = 40;
                h = 40;
                t = 5;
                count = 1;
            }
        }

        /// <summary>
        /// 縦補強材サイズを先端寸法から取得する
        /// </summary>
        /// <param name="maxValue"></param>
        /// <param name="w"></param>
        /// <param name="h"></param>
        /// <param name="t"></param>
        /// <param name="count"></param>
        public static void GetReinforcingVerticalByRectDuct(double maxValue, ref double w, ref double h, ref double t, ref int count)
        {
            // Up to 2200 gives one 40 x 40 x 3 member; above that gives two members of 40 x 40 x
            // 5.
            if (maxValue <= 2200)
            {
                w = 40;
                h = 40;
                t = 3;
                count = 1;
            }
            else
            {
                w = 40;
                h = 40;
                t = 5;
                count = 2;
            }
        }

        /// <summary>
        /// サイズ未定の表示文字列を取得します。
        /// キーからサイズ確定用の接頭辞を取り除きます。
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetUnfixedSizeText(ref string key)
        {
            // Length is taken before the replace so the code can tell whether the prefix was
            // present.
            int length = key.Length;
            // Every occurrence of the prefix is removed, and the caller sees the stripped key
            // through the ref parameter.
            key = key.Replace(FixedSizePropertyKey, "");
            // The unfixed text is returned only for an unfixed entity whose key had no prefix. A
            // key that carried the prefix returns an empty string even when the size is unfixed.
            if (UnfixedSize && length == key.Length)
            {
                return UnfixedSizeText;
            }
            return "";
        }

        /// <summary>
        /// パーツのエンティティ分割時に呼ばれます。
        /// </summary>
        public void EntityConvert2()
        {
            // Backup runs before the chained items are converted, so the split can be undone.
            this.Backup();

            if (this.ChainedItems != null)
            {
                // Skipped when there are no chained items; the backup above is still taken.
                this.ChainedItems.SingleLengthZeroConvert();
            }
        }

        /// <summary>
        /// パーツの設定情報に基づき、接続点ごとのコネクトタイプ名を設定値に差し戻します。
        /// </summary>
        public void UpdateChainedItem_ConnectTypeName()
        {
            var partsItem = this.GetPartsItem();
            if (partsItem != null)
            {
                // Backup is taken whenever a parts item exists, even if no connection point ends
                // up matching.
                this.Backup();
                for (int i = 0; i < partsItem.ChainedItems.Count; ++i)
                {
                    // Template numbers are cast to short to match the keys of items; template
                    // points with no matching key are skipped without error.
                    var key = (short)partsItem.ChainedItems[i].No;
                    if (items.ContainsKey(key))
                    {
                        items[(short)partsItem.ChainedItems[i].No].ConnectTypeName = partsItem.ChainedItems[i].ConnectTypeName;
                    }
                }
            }
        }

        /// <summary>
        /// パーツの設定情報に基づき、接続点ごとのベクトルを設定値に差し戻します。
        /// </summary>
        public void UpdateChainedItem_Vector()
        {
            var partsItem = this.GetPartsItem();
            if (partsItem != null)
            {
                this.Backup();
                // The matrix built from the entity's Normal and Vector turns template directions
                // into the entity's current orientation.
                var m = Matrix.FromPlane(this.Normal, this.Vector);
                for (int i = 0; i < partsItem.ChainedItems.Count; ++i)
                {
                    var key = (short)partsItem.ChainedItems[i].No;
                    if (items.ContainsKey(key))
                    {
                        // Both the vector and the normal go through the same matrix, so the two
                        // stay consistent with each other.
                        Point v = partsItem.ChainedItems[i].Vector * m;
                        items[(short)partsItem.ChainedItems[i].No].Vector = v;
                        Point n = partsItem.ChainedItems[i].Normal * m;
                        items[(short)partsItem.ChainedItems[i].No].Normal = n;
                    }
                }
            }
        }

        /// <summary>
        /// パーツの設定情報に基づき、接続点ごとの位置を設定値に差し戻します。
        /// </summary>
        public void UpdateChainedItem_Point()
        {
            var partsItem = this.GetPartsItem();
            if (partsItem != null)
            {
                this.Backup();
                var m = Matrix.FromPlane(this.Normal, this.Vector);
                for (int i = 0; i < partsItem.ChainedItems.Count; ++i)
                {
                    var key = (short)partsItem.ChainedItems[i].No;
                    if (items.ContainsKey(key))
                    {
                        // The template offset is rotated into the entity's orientation and then
                        // added to BasePoint, giving an absolute position for the connection
                        // point.
                        var pv = partsItem.ChainedItems[i].Point * m;
                        var pi = this.BasePoint + pv;
                        items[(short)partsItem.ChainedItems[i].No].Point = pi;
                    }
                }
            }
        }

        #region 2Dシンボル
        /// <summary>
        /// シンボル表示オン／オフの状態を返す
        /// </summary>
        /// <returns>true:オン, false:オフ</returns>
        public virtual bool IsDesignSymbol()
        {
            // Symbol display counts as on whenever a symbol parts ID is set; a null or empty ID
            // means off.
            bool ret = !string.IsNullOrEmpty(this.DesignSymbolPartsID);
            return ret;
        }

        public bool IsCompatibleDesignSymbol()
        {
            // Needs symbol display on and a symbol parts item that can be resolved; the final
            // answer is then left to that parts item.
            if (this.IsDesignSymbol() == false) return false;

            var partsItem = this.GetSymbolPartsItem(true);
            if (partsItem == null) return false;

            return partsItem.IsCompatibleDesignSymbol();
        }

        /// <summary>
        /// シンボル無しのシンボル表示オン／オフの状態を返す
        /// </summary>
        /// <returns>true:オン, false:オフ</returns>
        public bool IsNoSymbolDesignSymbol()
        {
            bool ret = IsNoSymbolDesignSymbolAtRefPartsItem(GetPartsItem());
            return ret;
        }

        /// <summary>
        /// partsItemからシンボル無しのシンボル表示オン／オフの状態を返す
        /// </summary>
        /// <param name="refPartsItem">パーツアイテム</param>
        /// <returns>true:オン, false:オフ</returns>
        public static bool IsNoSymbolDesignSymbolAtRefPartsItem(PartsItem refPartsItem)
        {
            //製品パーツでパーツIDがnullの場合は比較でエラーが発生するのでパーツIDが取れたか確認する
            if (refPartsItem == null) return false;

            // True for parts whose parent folder class is Joint or Canvas, or for DuctJoint parts
            // whose entity name is EdgeFlange. The null check above matters because ParentFolder
            // is read right after it.
            bool isNoSymbol = (refPartsItem.ParentFolder.ClassName == "Joint"
                   || refPartsItem.ParentFolder.ClassName == "Canvas"
                   || (refPartsItem.ParentFolder.ClassName == "DuctJoint" && refPartsItem.ParentFolder.EntityName == "EdgeFlange"));
            return isNoSymbol;
        }

        #region 2DCAD電設
        /// <summary>
        /// 電設系の機器か
        /// </summary>
        /// <returns></returns>
        public virtual bool IsElectricDesignSymbol()
        {
            // An electric symbol must have symbol display on and also be a machine.
            if (this.IsDesignSymbol() == false) return false;
            if (this.IsMachine()) return true;
            return false;
        }
        #endregion

        #region 表示灯
        #region 表記
        public void set_EmergencyLightingBrightestVisible(uint viewID, [MarshalAs(UnmanagedType.U1)] bool value)
        {
            // Unchanged values cause no backup and no allocation; the settings object is created
            // only on the first real change.
            if (this.get_EmergencyLightingBrightestVisible(viewID) != value)
            {
                this.Backup();
                if (this.emergencyLightingSetting == null)
                {
                    this.emergencyLightingSetting = new EmergencyLightingSetting();
                }
                this.emergencyLightingSetting.set_BrightestVisible(viewID, value);
            }
        }

        public short EmergencyLightingBrightestPattern
        {
            get
            {
                // With no stored settings, a fresh default instance supplies the value, so reading
                // a pattern never attaches an object to the entity.
                var els = this.emergencyLightingSetting != null ? this.emergencyLightingSetting : new EmergencyLightingSetting();
                short ret = els.BrightestPattern;
                return ret;
            }
            set
            {
                // Same rule as the other setters: compare with the current value, back up, create
                // the settings object if needed, then write.
                if (this.EmergencyLightingBrightestPattern != value)
                {
                    this.Backup();
                    if (this.emergencyLightingSetting == null)
                    {
                        this.emergencyLightingSetting = new EmergencyLightingSetting();
                    }
                    this.emergencyLightingSetting.BrightestPattern = value;
                }
            }
        }
        #endregion

        #region 中間文字
        public string get_EmergencyLightingMiddleText(int dataType)
        {
            // A default instance is used only for reading here; it is never stored by this getter.
            var els = this.emergencyLightingSetting != null ? this.emergencyLightingSetting : new EmergencyLightingSetting();

            //図面上の高さから床の表示高を差し引いた数値(-1m < x < 1m の場合)、床面の表示高さからの数値(1m <= x の場合)
            double h = this.FloorHeightSetting.GetReviceHeightFromFloor(this.BasePoint.Z, this.BaseFloorName);
            // Types 1 to 4 return a single number formatted by ToStringBlankZero; any other value
            // returns the combined middle text.
            if (dataType == 1)
            {
                string ret = els.ToStringBlankZero(els.GetMiddleA1(this, h));
                return ret;
            }
            else if (dataType == 2)
            {
                string ret = els.ToStringBlankZero(els.GetMiddleAd1(this, h));
                return ret;
            }
            else if (dataType == 3)
            {
                string ret = els.ToStringBlankZero(els.GetMiddleB1(this, h));
                return ret;
            }
            else if (dataType == 4)
            {
                string ret = els.ToStringBlankZero(els.GetMiddleBd1(this, h));
                return ret;
            }
            return els.GetMiddleText(this, h);
        }

        public void set_EmergencyLightingMiddleText(int dataType, string value)
        {

            // els may be a temporary default object; it is stored on the entity below only when a
            // value is actually written, so its changes are kept.
            var els = this.emergencyLightingSetting != null ? this.emergencyLightingSetting : new EmergencyLightingSetting();
            // Setting the string that the getter already returns does nothing, so an unchanged
            // edit creates no undo step.
            if (this.get_EmergencyLightingMiddleText(dataType) != value)
            {
                //実は空白文字列、非数はストリングコンバートの戻り値が同じ
                var v = value.ToDouble();
                // A value that converts to 0 is dropped, so a middle value cannot be set to zero
                // or cleared through this setter.
                if (v != 0)
                {
                    this.Backup();
                    // Backup runs before els is attached, so undo returns the entity to having no
                    // settings object. For a type other than 1 to 4 the object is attached but no
                    // field is written.
                    if (this.emergencyLightingSetting == null) this.emergencyLightingSetting = els;
                    if (dataType == 1)
                    {
                        els.SetMiddleA1(v);
                    }
                    else if (dataType == 2)
                    {
                        els.SetMiddleAd1(v);
                    }
                    // Types 1/2 and 3/4 never overlap, so this independent if picks the same
                    // single setter an else-if would.
                    if (dataType == 3)
                    {
                        els.SetMiddleB1(v);
                    }
                    else if (dataType == 4)
                    {
                        els.SetMiddleBd1(v);
                    }
                }
            }
        }

        public bool get_EmergencyLightingMiddleVisible(uint viewID)
        {
            // Visibility defaults to whatever a new settings object reports when none is stored.
            var els = this.emergencyLightingSetting != null ? this.emergencyLightingSetting : new EmergencyLightingSetting();
            bool ret = els.get_MiddleVisible(viewID);
            return ret;
        }

        public void set_EmergencyLightingMiddleVisible(uint viewID, [MarshalAs(UnmanagedType.U1)] bool value)
        {
            if (this.get_EmergencyLightingMiddleVisible(viewID) != value)
            {
                this.Backup();
                if (this.emergencyLightingSetting == null)
                {
                    this.emergencyLightingSetting = new EmergencyLightingSetting();
                }
                this.emergencyLightingSetting.set_MiddleVisible(viewID, value);
            }
        }

        public short EmergencyLightingMiddlePattern
        {
            get
            {
                var els = this.emergencyLightingSetting != null ? this.emergencyLightingSetting : new EmergencyLightingSetting();
                short ret = els.MiddlePattern;
                return ret;
            }
            set
            {
                if (this.EmergencyLightingMiddlePattern != value)
                {
                    this.Backup();
                    if (this.emergencyLightingSetting == null)
                    {
                        this.emergencyLightingSetting = new EmergencyLightingSetting();
                    }
                    this.emergencyLightingSetting.MiddlePattern = value;
                }
            }
        }
        #endregion

        #region 暗部表示
        public string get_EmergencyLightingDarkestText(int dataType)
        {
            // Same flow as the middle getter: height is measured from the floor, types 1 to 4 give
            // one formatted number, and any other type gives the combined darkest text.
            var els = this.emergencyLightingSetting != null ? this.emergencyLightingSetting : new EmergencyLightingSetting();
            //図面上の高さから床の表示高を差し引いた数値(-1m < x < 1m の場合)、床面の表示高さから数値(1m <= x の場合)
            double h = this.FloorHeightSetting.GetReviceHeightFromFloor(this.BasePoint.Z, this.BaseFloorName);
            if (dataType == 1)
            {
                string ret = els.ToStringBlankZero(els.GetDarkestA1(this, h));
                return ret;
            }
            else if (dataType == 2)
            {
                string ret = els.ToStringBlankZero(els.GetDarkestAd1(this, h));
                return ret;
            }
            else if (dataType == 3)
            {
                string ret = els.ToStringBlankZero(els.GetDarkestB1(this, h));
                return ret;
            }
            else if (dataType == 4)
            {
                string ret = els.ToStringBlankZero(els.GetDarkestBd1(this, h));
                return ret;
            }
            return els.GetDarkestText(this, h);
        }

        public void set_EmergencyLightingDarkestText(int dataType, string value)
        {

            // Mirrors the middle setter: unchanged or zero-valued input is ignored, and the
            // default object is stored only when a value is written.
            var els = this.emergencyLightingSetting != null ? this.emergencyLightingSetting : new EmergencyLightingSetting();
            if (this.get_EmergencyLightingDarkestText(dataType) != value)
            {
                //実は空白文字列、非数はストリングコンバートの戻り値が同じ
                var v = value.ToDouble();
                if (v != 0)
                {
                    this.Backup();
                    if (this.emergencyLightingSetting == null) this.emergencyLightingSetting = els;
                    if (dataType == 1)
                    {
                        els.SetDarkestA1(v);
                    }
                    else if (dataType == 2)
                    {
                        els.SetDarkestAd1(v);
                    }
                    if (dataType == 3)
                    {
                        els.SetDarkestB1(v);
                    }
                    else if (dataType == 4)
                    {
                        els.SetDarkestBd1(v);
                    }
                }
            }
        }

        public bool get_EmergencyLightingDarkestVisible(uint viewID)
        {
            var els = this.emergencyLightingSetting != null ? this.emergencyLightingSetting : new EmergencyLightingSetting();
            bool ret = els.get_DarkestVisible(viewID);
            return ret;
        }

        public void set_EmergencyLightingDarkestVisible(uint viewID, [MarshalAs(UnmanagedType.U1)] bool value)
        {
            if (this.get_EmergencyLightingDarkestVisible(viewID) != value)
            {
                this.Backup();
                if (this.emergencyLightingSetting == null)
                {
                    this.emergencyLightingSetting = new EmergencyLightingSetting();
                }
                this.emergencyLightingSetting.set_DarkestVisible(viewID, value);
            }
        }

        public short EmergencyLightingDarkestPattern
        {
            get
            {
                var els = this.emergencyLightingSetting != null ? this.emergencyLightingSetting : new EmergencyLightingSetting();
                short ret = els.DarkestPattern;
                return ret;
            }
            set
            {
                if (this.EmergencyLightingDarkestPattern != value)
                {
                    this.Backup();
                    if (this.emergencyLightingSetting == null)
                    {
                        this.emergencyLightingSetting = new EmergencyLightingSetting();
                    }
                    this.emergencyLightingSetting.DarkestPattern = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// 避難口誘導灯オブジェクトの「注意を要するデータ使用有無」取得
        /// </summary>
        /// <returns>true:オン, false:オフ</returns>
        public bool IsEmergencyLightingUseRiskyData
        {
            get
            {
                // Anything that is not emergency lighting, or that has no item list, reports
                // false.
                if (this.IsEmergencyLighting == false) return false;
                var il = this.GetFullEmergencyLightingItemList();
                if (il == null) return false;

                bool ret;
                // Risk is judged from the height above the entity's base floor, not from the raw Z
                // coordinate.
                double h = this.FloorHeightSetting.GetReviceHeightFromFloor(this.BasePoint.Z, this.BaseFloorName);
                ret = il.IsUseRiskyData(h);
                return ret;
            }
        }
        #endregion

        #region 避難誘導器具
        public double SpeakerRangeCircleRadius
        {
            get
            {
                // Without speaker settings the radius reads as 10000.
                return this.speakerSetting != null ? this.speakerSetting.Radius : 10000;
            }
            set
            {
                // Negative values and values IsNearValue treats as equal to the current radius are
                // ignored, with no backup.
                if (!(value < 0) && this.SpeakerRangeCircleRadius.IsNearValue(value) == false)
                {
                    this.Backup();
                    if (this.speakerSetting == null)
                    {
                        this.speakerSetting = new SpeakerSetting();
                    }
                    this.speakerSetting.Radius = value;
                }
            }
        }

        public bool get_ShowSpeakerRangeCircle(uint viewID)
        {
            // The circle is hidden in every view until speaker settings exist.
            bool ret = this.speakerSetting != null ? this.speakerSetting[viewID] : false;
            return ret;
        }

        public void set_ShowSpeakerRangeCircle(uint viewID, [MarshalAs(UnmanagedType.U1)] bool value)
        {
            if (this.get_ShowSpeakerRangeCircle(viewID) != value)
            {
                this.Backup();
                if (this.speakerSetting == null)
                {
                    this.speakerSetting = new SpeakerSetting();
                }
                this.speakerSetting[viewID] = value;
            }
        }

        public short SpeakerRangeCircleColor
        {
            get
            {
                // Defaults without settings are color 0, width 1, pattern 0 and paint 0; setters
                // compare against these defaults, so writing a default value creates nothing.
                return this.speakerSetting != null ? this.speakerSetting.Color : (short)0;
            }
            set
            {
                if (this.SpeakerRangeCircleColor != value)
                {
                    this.Backup();
                    if (this.speakerSetting == null)
                    {
                        this.speakerSetting = new SpeakerSetting();
                    }
                    this.speakerSetting.Color = value;
                }
            }
        }

        public short SpeakerRangeCircleWidth
        {
            get
            {
                return this.speakerSetting != null ? this.speakerSetting.Width : (short)1;
            }
            set
            {
                if (this.SpeakerRangeCircleWidth != value)
                {
                    this.Backup();
                    if (this.speakerSetting == null)
                    {
                        this.speakerSetting = new SpeakerSetting();
                    }
                    this.speakerSetting.Width = value;
                }
            }
        }

        public short SpeakerRangeCirclePattern
        {
            get
            {
                return this.speakerSetting != null ? this.speakerSetting.Pattern : (short)0;
            }
            set
            {
                if (this.SpeakerRangeCirclePattern != value)
                {
                    this.Backup();
                    if (this.speakerSetting == null)
                    {
                        this.speakerSetting = new SpeakerSetting();
                    }
                    this.speakerSetting.Pattern = value;
                }
            }
        }

        public PaintFlags SpeakerRangeCirclePaint
        {
            get
            {
                return this.speakerSetting != null ? this.speakerSetting.Paint : 0;
            }
            set
            {
                if (this.SpeakerRangeCirclePaint != value)
                {
                    this.Backup();
                    if (this.speakerSetting == null)
                    {
                        this.speakerSetting = new SpeakerSetting();
                    }
                    this.speakerSetting.Paint = value;
                }
            }
        }

        /// <summary>
        /// 避難誘導器具設定のコピー
        /// </summary>
        /// <param name="sourceEntity"></param>
        public void CopySpeakerSetting(FacilityEntity sourceEntity)
        {
            // Values are copied into this entity's own settings object, so the two entities do not
            // share one instance afterwards.
            if (sourceEntity != null && sourceEntity.speakerSetting != null)
            {
                this.Backup();
                if (this.speakerSetting == null)
                {
                    this.speakerSetting = new SpeakerSetting();
                }
                this.speakerSetting.Copy(sourceEntity.speakerSetting);
            }
            else
            {
                // A null source, or a source with no speaker settings, clears this entity's
                // settings instead, making the two match.
                this.ClearSpeakerSetting();
            }
        }


        /// <summary>
        /// 避難誘導器具設定のクリア
        /// </summary>
        public void ClearSpeakerSetting()
        {
            // Backup is taken only when there is something to remove.
            if (this.speakerSetting != null)
            {
                this.Backup();
                this.speakerSetting = null;
            }
        }
        #endregion
        #endregion

        #region プロパティ出力先情報
        /// <summary>
        /// 製図設備であるか
        /// </summary>
        /// <returns></returns>
        public bool IsElectricScaleParts()
        {
            // Routes are never treated as electric-scale parts, whatever their aggregate group
            // key.
            if (this.IsRoute() == true) return false;
            //電設尺
            var ret = ValleLia.Tools.AggregateInfos.IsElectricScaleGroupKey(this.AggregateGroupKey);
            return ret;
        }

        /// <summary>
        /// 接続点の出力情報（ブロック番号、ベクトル、Y方向ベクトル）を取得します
        /// </summary>
        /// <param name="ceqFile"></param>
        /// <param name="chain"></param>
        /// <returns></returns>
        public string GetConnectInfo(CEQExportFile ceqFile, CEQExportChain chain)
        {
            // Result has the form "block,vector,yvector". info starts as null, and concatenating
            // onto null behaves like an empty string.
            string info = null;
            var node = chain.Node;
            if (node != null)
            {
                // A chain without a node writes block number 0.
                info += ceqFile.GetItemBlockNo(this.ExternalID, node.ID) + ",";
            }
            else
            {
                info += "0,";
            }
            info += chain.Item.Vector.ToCEQString() + ",";
            // Only rectangular duct sizes export a Y direction; other shapes write Point.Empty in
            // its place.
            if (chain.Item.Size.IsRectDuctType())
            {
                Point yVector = chain.Item.YVector;
                info += yVector.ToCEQString();
            }
            else
            {
                Point empty = Point.Empty;
                info += empty.ToCEQString();
            }
            return info;
        }

        /// <summary>
        /// 入力規則情報（プロパティ出力先情報の入力規則キー）を取得します
        /// </summary>
        /// <returns></returns>
        public DestinationData GetDestinationData()
        {
            string prop = null;

            Container container = null;
            // Null is returned when destinations are disabled, when the entity has no "行き先"
            // property, or when no current destination setting is named or found.
            if (!this.EnablePropertyDestination) return null;
            if (!this.TryGetPropertyValue("行き先", ref prop)) return null;

            string key = ValleLia.Application.Parameters.GetString("DestinationSettings.CurrentSetting", "");
            if (String.IsNullOrEmpty(key)) return null;
            DestinationSettingList setting = ValleLia.Application.DestinationSettings[key];
            if (setting == null) return null;
            container = null;
            // A container is looked up only for a positive ContainerID; without one the lookup
            // goes straight to the property-only Find.
            if(this.ContainerID > 0)
                container = FindEntity(this.ContainerID) as Container;
            if (container != null)
            {
                uint supplySideID = 0;
                uint returnSideID = 0;

                // The container's node chain decides which entities stand at the supply and return
                // ends.
                var nodes = GetContainerNode(ref container).GetNodes_BentnessNode();
                if (nodes != null)
                {
                    // With two or more nodes, the first node is the supply end and the last is the
                    // return end.
                    if (nodes.Count > 1)
                    {//主体となる親系統がパーツ間に設定されている場合
                        supplySideID = nodes[0].ID;
                        returnSideID = nodes[nodes.Count - 1].ID;
                    }
                    else if (nodes.Count == 1)
                    {//携帯系統の場合
                        var node = nodes[0];
                        // A single node on a route takes both ends from its main branch-side and
                        // parent-side nodes, ignoring any with ID 0. A single node on a non-route
                        // uses this entity as the supply end and leaves the return ID at 0.
                        if (this.IsRoute())
                        {
                            if (node.GetMainNodeOfBranchSide() != null && node.GetMainNodeOfBranchSide().ID != 0)
                            {
                                supplySideID = node.GetMainNodeOfBranchSide().ID;
                            }
                            if (node.GetMainNodeOfParentSide() != null && node.GetMainNodeOfParentSide().ID != 0)
                            {
                                returnSideID = node.GetMainNodeOfParentSide().ID;
                            }
                        }
                        else
                        {
                            supplySideID = this.ID;
                        }
                    }
                    var nstr = "";
                    // An ID that resolves to no FacilityEntity contributes an empty string rather
                    // than a parts ID.
                    var nent = FindEntity(supplySideID) as FacilityEntity;
                    if (nent != null)
                    {
                        nstr = nent.PartsID.FullID;
                    }
                    var estr = "";
                    var eent = FindEntity(returnSideID) as FacilityEntity;
                    if (eent != null)
                    {
                        estr = eent.PartsID.FullID;
                    }
                    // Duplicates are skipped, so equal supply and return IDs, or two empty
                    // strings, give a list with one entry.
                    StringCollection ids = new StringCollection();
                    if (!ids.Contains(nstr))
                    {
                        ids.Add(nstr);
                    }
                    if (!ids.Contains(estr))
                    {
                        ids.Add(estr);
                    }
                    // Whenever the node list is non-null the search is narrowed by the collected
                    // parts IDs, even if those IDs are empty.
                    return setting.Find(prop, ids);
                }
            }
            // Reached when there is no container or the container has no node list; the search
            // then matches on the property value alone.
            return setting.Find(prop);
        }

        /// <summary>
        /// 行先オプションのメニューを開いているのか
        /// </summary>
        /// <returns></returns>
        public virtual bool IsDestinationOptionsEnable()
        {
            // Base entities report the destination options menu as disabled; derived types
            // override this.
            return false;
        }
        #endregion
        }
    }
