/*
 * Holds the display and calculation settings for one facility's emergency lighting. These are a
 * color, a width and paint flags, plus, for each of three ranges (brightest, middle, darkest), a
 * set of viewport IDs the range is shown in and a pattern number. Range distances come from one of
 * two places: in automatic mode they are computed on each call from the entity's light
 * distribution data merged with its per-entity overrides (GetFullData); after SwitchAutoToManual
 * switches to manual, they are read from a string-keyed dictionary that also holds the mounting
 * height. Area keys are A1, A'1, B1 and B'1; middle keys add "2" and darkest keys add "4", so "A1"
 * becomes "A12" and "A14". Read and Write persist every field as flat dotted keys under a
 * caller-given prefix, and ReplacedEntityID and CopyViewportInfo keep the viewport ID sets in step
 * when viewports are renumbered or copied.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 施設用の非常照明に関するプロパティクラスです
    /// </summary>
    [Serializable]
    public class EmergencyLightingSetting
    {
        /// <summary>
        /// 施設用の非常照明に関する色
        /// </summary>
        private short color;

        /// <summary>
        /// 施設用の非常照明に関する幅
        /// </summary>
        private short width;

        /// <summary>
        /// 施設用の非常照明に関するペイントフラグ
        /// </summary>
        private PaintFlags paint;

        /// <summary>
        /// 施設用の非常照明(明)の影響範囲について表示するビューポートの識別番号
        /// </summary>
        private UInt32Collection brightestShowViewIDs;

        /// <summary>
        /// 施設用の非常照明(明)の影響範囲のパターン
        /// </summary>
        private short brightestPattern;

        /// <summary>
        /// 施設用の非常照明(中)の影響範囲について表示するビューポートの識別番号
        /// </summary>
        private UInt32Collection middleShowViewIDs;

        /// <summary>
        /// 施設用の非常照明(中)の影響範囲のパターン
        /// </summary>
        private short middlePattern;

        /// <summary>
        /// 施設用の非常照明(暗)の影響範囲について表示するビューポートの識別番号
        /// </summary>
        private UInt32Collection darkestShowViewIDs;

        /// <summary>
        /// 施設用の非常照明(暗)の影響範囲のパターン
        /// </summary>
        private short darkestPattern;

        /// <summary>
        /// 施設用の非常照明がマニュアル設定かどうか
        /// </summary>
        private bool isManualed;

        /// <summary>
        /// マニュアル設定時のパラメータ
        /// </summary>
        private Dictionary<string, double> manualedParameter;

        /// <summary>
        /// 施設用の非常照明に関するプロパティクラスを初期化します
        /// </summary>
        public EmergencyLightingSetting()
        {
            // Starts in automatic mode with empty viewport sets and no manual values; color, width
            // and the three patterns keep their default of 0, and paint is the zero PaintFlags
            // value.
            brightestShowViewIDs = new UInt32Collection();
            middleShowViewIDs = new UInt32Collection();
            darkestShowViewIDs = new UInt32Collection();
            paint = 0;
            isManualed = false;
            manualedParameter = new Dictionary<string, double>();
        }

        /// <summary>
        /// 施設用の非常照明に関する色を取得、または格納します
        /// </summary>
        public short Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// 施設用の非常照明に関する幅を取得、または格納します
        /// </summary>
        public short Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// 施設用の非常照明に関するペイントフラグを取得、または格納します
        /// </summary>
        public PaintFlags Paint
        {
            get { return this.paint; }
            set { this.paint = value; }
        }

        /// <summary>
        /// 指定したビューポートの識別番号の施設用の非常照明(明)の影響範囲について表示するかどうか、を取得、または格納します
        /// </summary>
        /// <param name="viewID">ビューポートの識別番号</param>
        /// <returns>施設用の非常照明(明)の影響範囲について表示するかどうか</returns>
        public bool get_BrightestVisible(uint viewID)
        {
            // A viewport shows the brightest range exactly when its ID is in this set, so an empty
            // set shows the range in no viewport.
            return this.brightestShowViewIDs.Contains(viewID);
        }

        /// <summary>
        /// True adds the ID and false removes it; the middle and darkest pairs below work the same
        /// way on their own sets, so each range's visibility is set per viewport, independently of
        /// the other ranges.
        /// </summary>
        public void set_BrightestVisible(uint viewID, bool value)
        {
            if (value == true)
            {
                this.brightestShowViewIDs.Add(viewID);
            }
            else
            {
                this.brightestShowViewIDs.Remove(viewID);
            }
        }

        /// <summary>
        /// 施設用の非常照明(明)の影響範囲のパターンを取得、または格納します
        /// </summary>
        public short BrightestPattern
        {
            get { return brightestPattern; }
            set { brightestPattern = value; }
        }

        /// <summary>
        /// 指定したビューポートの識別番号の施設用の非常照明(中)の影響範囲について表示するかどうか、を取得、または格納します
        /// </summary>
        /// <param name="viewID">ビューポートの識別番号</param>
        /// <returns>施設用の非常照明(中)の影響範囲について表示するかどうか</returns>
        public bool get_MiddleVisible(uint viewID)
        {
            return this.middleShowViewIDs.Contains(viewID);
        }

        public void set_MiddleVisible(uint viewID, bool value)
        {
            if (value == true)
            {
                this.middleShowViewIDs.Add(viewID);
            }
            else
            {
                this.middleShowViewIDs.Remove(viewID);
            }
        }

        /// <summary>
        /// 施設用の非常照明(中)の影響範囲のパターンを取得、または格納します
        /// </summary>
        public short MiddlePattern
        {
            get { return middlePattern; }
            set { middlePattern = value; }
        }

        /// <summary>
        /// 指定したビューポートの識別番号の施設用の非常照明(暗)の影響範囲について表示するかどうか、を取得、または格納します
        /// </summary>
        /// <param name="viewID">ビューポートの識別番号</param>
        /// <returns>施設用の非常照明(暗)の影響範囲について表示するかどうか</returns>
        public bool get_DarkestVisible(uint viewID)
        {
            return this.darkestShowViewIDs.Contains(viewID);
        }

        public void set_DarkestVisible(uint viewID, bool value)
        {
            if (value == true)
            {
                this.darkestShowViewIDs.Add(viewID);
            }
            else
            {
                this.darkestShowViewIDs.Remove(viewID);
            }
        }

        /// <summary>
        /// 施設用の非常照明(暗)の影響範囲のパターンを取得、または格納します
        /// </summary>
        public short DarkestPattern
        {
            get { return darkestPattern; }
            set { darkestPattern = value; }
        }

        /// <summary>
        /// 施設用の非常照明がマニュアル設定かどうか、を取得します
        /// </summary>
        public bool IsManualed
        {
            // Read-only: the mode only changes through SwitchAutoToManual, Read or Copy.
            get { return isManualed; }
        }

        #region IsManual設定時のGet/Set

        /// <summary>
        /// 施設用の非常照明 設置高さ
        /// </summary>
        public float RecruitmentHeight
        {
            get
            {
                // The height shares the dictionary with the area distances under its own key, so
                // the Clear in SwitchAutoToManual drops it too; a missing entry reads as 0.
                if (manualedParameter.ContainsKey("RecruitmentHeight"))
                {
                    // The stored double is narrowed to float by passing through its string form
                    // with StringConvert.
                    float result = StringConvert.ToSingle(manualedParameter["RecruitmentHeight"].ToString());
                    return result;
                }
                return 0;
            }
            set
            {
                // Converted to double through the float's string text rather than by a direct
                // cast.
                manualedParameter["RecruitmentHeight"] = StringConvert.ToDouble(value.ToString());
            }
        }

        /// <summary>
        /// 施設用の非常照明 マニュアル設定時の影響範囲の値を取得、または格納します
        /// </summary>
        [IndexerName("IlluminanceArea")]
        public double this[string key]
        {
            get
            {
                // A missing key reads as 0, which GetManualedIlluminanceAreas and the Get… family
                // treat as having no value. IndexerName only changes the name the indexer is
                // exposed under (IlluminanceArea instead of Item).
                if (manualedParameter.ContainsKey(key))
                {
                    return manualedParameter[key];
                }
                return 0;
            }
            set
            {
                // Adds or overwrites the entry; any string key is accepted, including keys outside
                // the A1/A'1/B1/B'1 families.
                manualedParameter[key] = value;
            }
        }

        /// <summary>
        /// 施設用の非常照明 マニュアルと自動を変更する
        /// </summary>
        public void SwitchAutoToManual(FacilityEntity fentity, double heigh)
        {
            // Manual to automatic: discards every stored value, including the mounting height.
            if (isManualed)
            {
                manualedParameter.Clear();
                // isManualed is still true here, but GetBrightestText reads computed data, not
                // stored values. When the entity yields no brightest distances at all (no data, or
                // none of the four keys), all three viewport sets are emptied; otherwise they are
                // kept.
                if (string.IsNullOrEmpty(GetBrightestText(fentity, heigh)))
                {
                    brightestShowViewIDs.Clear();
                    middleShowViewIDs.Clear();
                    darkestShowViewIDs.Clear();
                }
                isManualed = false;
            }
            else
            {
                // Automatic to manual, and the order matters: isManualed is still false, so
                // GetRecruitmentHeight and each Get… call below compute from the light data.
                // Setting the flag first would make them return whatever the dictionary already
                // held.
                RecruitmentHeight = GetRecruitmentHeight(fentity, heigh);

                // The A1 row is always stored; the other three areas are stored only if the data
                // lists that shape type. For example, a shape list of just "A1" and "B1" leaves
                // the A'1 and B'1 keys absent, so they read as 0.
                var shapeList = ElectricLightShapeTypes(fentity);
                SetBrightestA1(GetBrightestA1(fentity, heigh));
                SetMiddleA1(GetMiddleA1(fentity, heigh));
                SetDarkestA1(GetDarkestA1(fentity, heigh));
                if (shapeList.Contains("A'1"))
                {
                    SetBrightestAd1(GetBrightestAd1(fentity, heigh));
                    SetMiddleAd1(GetMiddleAd1(fentity, heigh));
                    SetDarkestAd1(GetDarkestAd1(fentity, heigh));
                }
                if (shapeList.Contains("B1"))
                {
                    SetBrightestB1(GetBrightestB1(fentity, heigh));
                    SetMiddleB1(GetMiddleB1(fentity, heigh));
                    SetDarkestB1(GetDarkestB1(fentity, heigh));
                }
                if (shapeList.Contains("B'1"))
                {
                    SetBrightestBd1(GetBrightestBd1(fentity, heigh));
                    SetMiddleBd1(GetMiddleBd1(fentity, heigh));
                    SetDarkestBd1(GetDarkestBd1(fentity, heigh));
                }
                // Set last, after every value has been captured from the computed data.
                isManualed = true;
            }
        }

        /// <summary>
        /// 値が0の場合はブランクにして返す
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string ToStringBlankZero(double value)
        {
            // Exact comparison: only 0 (or -0.0) becomes an empty string; any other value, however
            // small, is formatted with the current culture's default format.
            if (value == 0)
            {
                return "";
            }
            else
            {
                return string.Format("{0}", value);
            }
        }

        /// <summary>
        /// 値が0の場合はブランクにして返す
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string ToStringBlankZero(float value)
        {
            // Same as the double overload; a float argument picks this one, so the value is
            // formatted as a float rather than widened first.
            if (value == 0)
            {
                return "";
            }
            else
            {
                return string.Format("{0}", value);
            }
        }

        public bool IsIlluminance1LuxMode(FacilityEntity fentity)
        {
            // With no entity or no light data this reports 1-lux mode; it returns false only when
            // the merged data's illuminance is exactly 2.0.
            if (fentity == null)
            {
                return true;
            }
            // Passing true skips Optimized, so the illuminance is read from the unpruned merged
            // data.
            var data = this.GetFullData(fentity, true);
            if (data == null)
            {
                return true;
            }
            return data.Illuminance != 2.0f;
        }

        public List<string> ElectricLightShapeTypes(FacilityEntity fentity)
        {
            if (fentity == null)
            {
                // Returns a fresh empty list rather than null, so callers such as
                // SwitchAutoToManual can call Contains directly.
                return new List<string>();
            }
            var data = this.GetFullData(fentity, true);
            if (data == null)
            {
                return new List<string>();
            }
            return data.GetElectricLightShapeTypes();
        }

        /// <summary>
        /// keysにて指定した影響範囲キー名が存在しているかどうか取得
        /// </summary>
        public bool IsIlluminanceAreaAd1(List<string> keys)
        { return keys.Contains("A'1"); }
        /// <summary>
        /// keysにて指定した影響範囲キー名が存在しているかどうか取得
        /// </summary>
        public bool IsIlluminanceAreaB1(List<string> keys)
        { return keys.Contains("B1"); }
        /// <summary>
        /// keysにて指定した影響範囲キー名が存在しているかどうか取得
        /// </summary>
        public bool IsIlluminanceAreaBd1(List<string> keys)
        { return keys.Contains("B'1"); }
        

        #endregion

        #region RecruitmentHeight 設置高さ

        /// <summary>
        /// RecruitmentHeight 設置高さ を取得
        /// </summary>
        public float GetRecruitmentHeight(FacilityEntity fentity, double height)
        {
            // Returns 0 for a null entity even in manual mode, before the stored height is
            // consulted.
            if (fentity == null)
            {
                return 0;
            }

            // In manual mode the stored height wins and the height argument is ignored.
            if (isManualed)
            {
                return this.RecruitmentHeight;
            }

            var data = GetFullData(fentity);
            if (data == null)
            {
                return 0;
            }

            // Automatic mode derives the height from the optimized merged data and the caller's
            // height.
            return data.GetRecruitmentHeight(height);
        }
        #endregion

        #region BrightestText 明

        /// <summary>
        /// BrightestText 明 を取得
        /// </summary>
        public string GetBrightestText(FacilityEntity fentity, double height, params string[] keys)
        {
            // Returns an empty string for no entity or no data, the same result as when none of
            // the keys has a distance.
            if (fentity == null)
            {
                return "";
            }

            var data = this.GetFullData(fentity);
            if (data == null)
            {
                return "";
            }

            // Each key in keys that has an entry becomes one "area=distance m" segment, in the
            // order of keys; see GetSingleText.
            var dests = data.GetBrightestSingleRangeData(height);
            return GetSingleText(height, keys, dests);
        }
        /// <summary>
        /// BrightestText 明 を取得
        /// </summary>
        public string GetBrightestText(FacilityEntity fentity, double height)
        {
            // The default keys are the four brightest area keys, so every area present in the data
            // is listed.
            return this.GetBrightestText(fentity, height, new string[] { "A1", "A'1", "B1", "B'1" });
        }

        /// <summary>
        /// BrightestA1 明
        /// </summary>
        public double GetBrightestA1(FacilityEntity fentity, double height)
        {
            // Manual mode returns the stored value (0 if never set). Automatic mode recomputes
            // from the entity data, running GetFullData again on every call.
            return this.isManualed ? this["A1"] : GetBrightest(fentity, height, "A1");
        }
        /// <summary>
        /// BrightestAd1 明
        /// </summary>
        public double GetBrightestAd1(FacilityEntity fentity, double height)
        {
            return this.isManualed ? this["A'1"] : GetBrightest(fentity, height, "A'1");
        }
        /// <summary>
        /// BrightestB1 明
        /// </summary>
        public double GetBrightestB1(FacilityEntity fentity, double height)
        {
            return this.isManualed ? this["B1"] : GetBrightest(fentity, height, "B1");
        }
        /// <summary>
        /// BrightestBd1 明
        /// </summary>
        public double GetBrightestBd1(FacilityEntity fentity, double height)
        {
            return this.isManualed ? this["B'1"] : GetBrightest(fentity, height, "B'1");
        }

        /// <summary>
        /// SetBrightestA1 明
        /// </summary>
        public void SetBrightestA1(double areasDistances)
        {
            // The Set… methods write the dictionary in either mode. In automatic mode the getters
            // ignore these values, and the next switch to manual overwrites each area it stores.
            manualedParameter["A1"] = areasDistances;
        }
        /// <summary>
        /// SetBrightestAd1 明
        /// </summary>
        public void SetBrightestAd1(double areasDistances)
        {
            manualedParameter["A'1"] = areasDistances;
        }
        /// <summary>
        /// SetBrightestB1 明
        /// </summary>
        public void SetBrightestB1(double areasDistances)
        {
            manualedParameter["B1"] = areasDistances;
        }
        /// <summary>
        /// SetBrightestBd1 明
        /// </summary>
        public void SetBrightestBd1(double areasDistances)
        {
            manualedParameter["B'1"] = areasDistances;
        }

        #endregion

        #region MiddleText 中

        /// <summary>
        /// MiddleText 中 を取得
        /// </summary>
        public string GetMiddleText(FacilityEntity fentity, double height, params string[] keys)
        {
            // Same guards and text format as GetBrightestText, but reading the middle range data.
            if (fentity == null)
            {
                return "";
            }
            var data = this.GetFullData(fentity);
            if (data == null)
            {
                return "";
            }

            var dests = data.GetMiddleSingleRangeData(height);
            return GetSingleText(height, keys, dests);
        }
        /// <summary>
        /// MiddleText 中 を取得
        /// </summary>
        public string GetMiddleText(FacilityEntity fentity, double height)
        {
            // Middle keys carry a "2" suffix; GetSingleText still labels them by their area, so
            // "A'12" prints as "A'1=…".
            return this.GetMiddleText(fentity, height, new string[] { "A12", "A'12", "B12", "B'12" });
        }

        /// <summary>
        /// MiddleA1 中
        /// </summary>
        public double GetMiddleA1(FacilityEntity fentity, double height)
        {
            // Reads key "A12" despite the A1 name; the Ad1, B1 and Bd1 variants read "A'12", "B12"
            // and "B'12".
            return this.isManualed ? this["A12"] : GetMiddle(fentity, height, "A12");
        }
        /// <summary>
        /// MiddleAd1 中
        /// </summary>
        public double GetMiddleAd1(FacilityEntity fentity, double height)
        {
            return this.isManualed ? this["A'12"] : GetMiddle(fentity, height, "A'12");
        }
        /// <summary>
        /// MiddleB1 中
        /// </summary>
        public double GetMiddleB1(FacilityEntity fentity, double height)
        {
            return this.isManualed ? this["B12"] : GetMiddle(fentity, height, "B12");
        }
        /// <summary>
        /// MiddleBd1 中
        /// </summary>
        public double GetMiddleBd1(FacilityEntity fentity, double height)
        {
            return this.isManualed ? this["B'12"] : GetMiddle(fentity, height, "B'12");
        }

        /// <summary>
        /// SetMiddleA1 中
        /// </summary>
        public void SetMiddleA1(double areasDistances)
        {
            // Stores under "A12", the key GetMiddleA1 reads in manual mode.
            manualedParameter["A12"] = areasDistances;
        }
        /// <summary>
        /// SetMiddleAd1 中
        /// </summary>
        public void SetMiddleAd1(double areasDistances)
        {
            manualedParameter["A'12"] = areasDistances;
        }
        /// <summary>
        /// SetMiddleB1 中
        /// </summary>
        public void SetMiddleB1(double areasDistances)
        {
            manualedParameter["B12"] = areasDistances;
        }
        /// <summary>
        /// SetMiddleBd1 中
        /// </summary>
        public void SetMiddleBd1(double areasDistances)
        {
            manualedParameter["B'12"] = areasDistances;
        }

        #endregion

        #region DarkestText 暗

        /// <summary>
        /// DarkestText 暗 を取得
        /// </summary>
        public string GetDarkestText(FacilityEntity fentity, double height, params string[] keys)
        {
            // Darkest counterpart of GetBrightestText, reading the darkest range data for the
            // height.
            if (fentity == null)
            {
                return "";
            }
            var data = this.GetFullData(fentity);
            if (data == null)
            {
                return "";
            }

            var dests = data.GetDarkestSingleRangeData(height);
            return GetSingleText(height, keys, dests);
        }
        /// <summary>
        /// DarkestText 暗 を取得
        /// </summary>
        public string GetDarkestText(FacilityEntity fentity, double height)
        {
            // Darkest keys carry a "4" suffix, so "B'14" prints as "B'1=…".
            return this.GetDarkestText(fentity, height, new string[] { "A14", "A'14", "B14", "B'14" });
        }

        /// <summary>
        /// DarkestA1 暗
        /// </summary>
        public double GetDarkestA1(FacilityEntity fentity, double height)
        {
            // Reads "A14". Each getter shares its key with its Set… partner, which lets the values
            // SwitchAutoToManual captures come back out in manual mode.
            return this.isManualed ? this["A14"] : GetDarkest(fentity, height, "A14");
        }
        /// <summary>
        /// DarkestAd1 暗
        /// </summary>
        public double GetDarkestAd1(FacilityEntity fentity, double height)
        {
            return this.isManualed ? this["A'14"] : GetDarkest(fentity, height, "A'14");
        }
        /// <summary>
        /// DarkestB1 暗
        /// </summary>
        public double GetDarkestB1(FacilityEntity fentity, double height)
        {
            return this.isManualed ? this["B14"] : GetDarkest(fentity, height, "B14");
        }
        /// <summary>
        /// DarkestBd1 暗
        /// </summary>
        public double GetDarkestBd1(FacilityEntity fentity, double height)
        {
            return this.isManualed ? this["B'14"] : GetDarkest(fentity, height, "B'14");
        }

        /// <summary>
        /// SetDarkestA1 暗
        /// </summary>
        public void SetDarkestA1(double areasDistances)
        {
            // Stores under "A14", matching GetDarkestA1.
            manualedParameter["A14"] = areasDistances;
        }
        /// <summary>
        /// SetDarkestAd1 暗
        /// </summary>
        public void SetDarkestAd1(double areasDistances)
        {
            manualedParameter["A'14"] = areasDistances;
        }
        /// <summary>
        /// SetDarkestB1 暗
        /// </summary>
        public void SetDarkestB1(double areasDistances)
        {
            manualedParameter["B14"] = areasDistances;
        }
        /// <summary>
        /// SetDarkestBd1 暗
        /// </summary>
        public void SetDarkestBd1(double areasDistances)
        {
            manualedParameter["B'14"] = areasDistances;
        }

        #endregion

        /// <summary>
        /// manual設定結果を取得
        /// </summary>
        public Dictionary<string, double> GetManualedIlluminanceAreas(List<string> keys, string subKey)
        {
            // Always returns a new dictionary, which stays empty in automatic mode.
            var results = new Dictionary<string, double>();
            if (isManualed)
            {
                for (int i = 0; i < keys.Count; ++i)
                {
                    // Each lookup key is the area key plus subKey; for example, keys {"A1", "B1"}
                    // with subKey "4" read "A14" and "B14".
                    var value = this[keys[i] + subKey];
                    // All or nothing: one zero or missing value empties the result. With "A14" =
                    // 3.0 and "B14" missing, the caller gets an empty dictionary rather than just
                    // A14.
                    if (value == 0)
                    {
                        results.Clear();
                        break;
                    }
                    results[keys[i] + subKey] = value;
                }
            }
            return results;
        }

        /// <summary>
        /// 施設用の非常照明に関するプロパティクラスをコピーします
        /// </summary>
        /// <param name="source">元となるプロパティクラス</param>
        public void Copy(EmergencyLightingSetting source)
        {
            // Copies field by field into this instance rather than replacing it, so existing
            // references to this object see the new values.
            this.color = source.color;
            this.width = source.width;
            this.paint = source.paint;
            // Each viewport set is taken through Clone rather than by assigning the source's
            // reference.
            this.brightestShowViewIDs = source.brightestShowViewIDs.Clone();
            this.brightestPattern = source.brightestPattern;
            this.middleShowViewIDs = source.middleShowViewIDs.Clone();
            this.middlePattern = source.middlePattern;
            this.darkestShowViewIDs = source.darkestShowViewIDs.Clone();
            this.darkestPattern = source.darkestPattern;
            this.isManualed = source.isManualed;
            // Guards against a null dictionary before filling it, although the constructor always
            // creates one.
            if( this.manualedParameter == null)
            {
                this.manualedParameter = new Dictionary<string, double>();
            }
            // This dictionary is emptied and refilled entry by entry, so it remains its own object
            // rather than the source's; the double values are copied as values.
            this.manualedParameter.Clear();
            if( source.manualedParameter != null && source.manualedParameter.Count > 0)
            {
                foreach(var key in source.manualedParameter.Keys)
                {
                    this.manualedParameter[key] = source.manualedParameter[key];
                }
            }
        }

        /// <summary>
        /// 施設用の非常照明に関するプロパティクラスを複製します
        /// </summary>
        public EmergencyLightingSetting Clone()
        {
            // Builds through the constructor and Copy, so a clone gets exactly the fields Copy
            // transfers.
            var items = new EmergencyLightingSetting();

            items.Copy(this);

            return items;
        }

        /// <summary>
        /// 施設用の非常照明に関するプロパティクラスを辞書から読み込みます
        /// </summary>
        private void Read(UInt32Collection showViewIDs, DictionaryReader reader, string key)
        {
            // Entries are read from ".ShowViewID.0" through ".ShowViewID.(count-1)", matching the
            // contiguous indices Write produces. IDs are added to whatever the collection already
            // holds; it is not cleared first.
            var count = 0;
            reader.ReadInt32(key + ".ShowViewIDCount", ref count);
            var viewID = 0u;
            for (int i = 0; i < count; i++)
            {
                reader.ReadUInt32(key + ".ShowViewID." + i, ref viewID);
                showViewIDs.Add(viewID);
            }
        }

        /// <summary>
        /// 施設用の非常照明に関するプロパティクラスを辞書から読み込みます
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            // Keys are the prefix plus a fixed suffix; for example, prefix "EL" reads "EL.Color",
            // "EL.Brightest.ShowViewIDCount" and "EL.Brightest.ShowViewID.0". This layout must
            // stay identical to Write's.
            reader.ReadInt16(key + ".Color", ref this.color);
            reader.ReadInt16(key + ".Width", ref this.width);
            reader.ReadEnum<PaintFlags>(key + ".Paint", ref this.paint);

            this.Read(this.brightestShowViewIDs, reader, key + ".Brightest");
            reader.ReadInt16(key + ".BrightestPattern", ref this.brightestPattern);

            this.Read(this.middleShowViewIDs, reader, key + ".Middle");
            reader.ReadInt16(key + ".MiddlePattern", ref this.middlePattern);

            this.Read(this.darkestShowViewIDs, reader, key + ".Darkest");
            reader.ReadInt16(key + ".DarkestPattern", ref this.darkestPattern);

            reader.ReadBoolean(key + ".IsManualed", ref this.isManualed);
            var count = 0;
            // The manual dictionary is replaced outright, so earlier values are gone even when the
            // stored count is 0.
            this.manualedParameter = new Dictionary<string, double>();
            reader.ReadInt32(key + ".ManualedParameterCount", ref count);
            if (count > 0)
            {
                string replacedKey = null;
                double value = 0;
                for (int i = 0; i < count; i++)
                {
                    // Key and value are reset on each pass, so each pass starts from null and 0
                    // rather than the previous entry's key and value.
                    replacedKey = null;
                    value = 0;
                    reader.ReadString(key + ".ManualedParameterKey." + i, ref replacedKey);
                    reader.ReadDouble(key + ".ManualedParameter." + i, ref value);
                    // Key i and value i form one pair; a later duplicate key overwrites an earlier
                    // one.
                    this.manualedParameter[replacedKey] = value;
                }
            }
        }

        /// <summary>
        /// 施設用の非常照明に関するプロパティクラスを辞書に保存します
        /// </summary>
        private void Write(UInt32Collection showViewIDs, DictionaryWriter writer, Viewports viewports, string key)
        {
            // showCount counts only the IDs actually written, so indices stay contiguous even when
            // some are skipped.
            var showCount = 0;
            foreach (var viewID in showViewIDs)
            {
                // An ID is dropped when it is nonzero, a viewport collection is given, and that
                // collection has no viewport for it. ID 0 is always kept, and null viewports keeps
                // every ID. For example, {5, 0, 9} with viewport 9 absent writes ShowViewID.0 = 5,
                // ShowViewID.1 = 0 and a count of 2.
                if (viewID != 0 && viewports != null && viewports[viewID] == null)
                {
                    continue;
                }
                writer.WriteUInt32(key + ".ShowViewID." + showCount, viewID);
                showCount++;
            }
            // The count is written after the entries because it is only known once the loop has
            // skipped what it needs to.
            writer.WriteInt32(key + ".ShowViewIDCount", showCount);
        }

        /// <summary>
        /// 施設用の非常照明に関するプロパティクラスを辞書に保存します
        /// </summary>
        public void Write(DictionaryWriter writer, Viewports viewports, string key)
        {
            writer.WriteInt16(key + ".Color", this.color);
            writer.WriteInt16(key + ".Width", this.width);
            writer.WriteEnum<PaintFlags>(key + ".Paint", this.paint);
            this.Write(this.brightestShowViewIDs, writer, viewports, key + ".Brightest");
            writer.WriteInt16(key + ".BrightestPattern", this.brightestPattern);

            this.Write(this.middleShowViewIDs, writer, viewports, key + ".Middle");
            writer.WriteInt16(key + ".MiddlePattern", this.middlePattern);

            this.Write(this.darkestShowViewIDs, writer, viewports, key + ".Darkest");
            writer.WriteInt16(key + ".DarkestPattern", this.darkestPattern);

            writer.WriteBoolean(key + ".IsManualed", this.isManualed);
            var count = 0;
            if (this.manualedParameter != null && this.manualedParameter.Count > 0)
            {
                // Each entry's key and value share index count, which Read pairs back together;
                // their order follows the dictionary's enumeration.
                foreach(var mkey in this.manualedParameter.Keys)
                {
                    writer.WriteString(key + ".ManualedParameterKey." + count, mkey);
                    writer.WriteDouble(key + ".ManualedParameter." + count, this.manualedParameter[mkey]);
                    count++;
                }
            }
            // Written even when 0, so Read finds a count for an empty or null dictionary.
            writer.WriteInt32(key + ".ManualedParameterCount", count);
        }

        /// <summary>
        /// ビューポートのUIDを置換する
        /// </summary>
        private UInt32Collection ReplacedEntityID(ReplacedInformation info, UInt32Collection showViewIDs)
        {
            // Builds a new set, which the caller then stores in place of the old field.
            var results = new UInt32Collection();
            var copyShown = false;
            foreach (var viewID in showViewIDs)
            {
                // Records whether the old set showed the copied viewport, before IDs are mapped.
                if (viewID == info.CopyViewportID)
                {
                    copyShown = true;
                }
                var replacedViewID = 0u;
                // Only IDs found in info.Dictionary survive, and a mapping to 0 or to an ID
                // already added is skipped, so this step adds no duplicates. For example, {1, 2,
                // 3} with map 1→10, 2→0 and no entry for 3 gives {10}.
                if (info.Dictionary.TryGetValue(viewID, out replacedViewID))
                {
                    if (replacedViewID != 0 && !results.Contains(replacedViewID))
                    {
                        results.Add(replacedViewID);
                    }
                }
            }
            // When a copied viewport is involved, every viewport in ViewportSameNameIDs follows
            // its old visibility: if it was shown, each nonzero one is added if absent; if not,
            // each is removed if present.
            if (info.CopyViewportID != 0)
            {
                if (copyShown)
                {
                    foreach (var same in info.ViewportSameNameIDs)
                    {
                        if (same != 0 && !results.Contains(same))
                        {
                            results.Add(same);
                        }
                    }
                }
                else
                {
                    foreach (var same in info.ViewportSameNameIDs)
                    {
                        if (same != 0 && results.Contains(same))
                        {
                            results.Remove(same);
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// ビューポートのUIDを置換する
        /// </summary>
        public void ReplacedEntityID(ReplacedInformation info)
        {
            // All three range sets are rebuilt from the same replacement info.
            this.brightestShowViewIDs = ReplacedEntityID(info, this.brightestShowViewIDs);
            this.middleShowViewIDs = ReplacedEntityID(info, this.middleShowViewIDs);
            this.darkestShowViewIDs = ReplacedEntityID(info, this.darkestShowViewIDs);
        }

        /// <summary>
        /// ビューポートの情報をコピーする
        /// </summary>
        private void CopyViewportInfo(UInt32Collection showViewIDs, uint sourceViewportID, uint copyViewportID)
        {
            // The copy's visibility becomes exactly the source's: the copy ID is removed first,
            // then added back only if the source is shown, so an earlier entry for it never
            // survives. For example, {3} with source 3 and copy 7 becomes {3, 7}, while {7} with
            // source 3 becomes empty.
            if (showViewIDs.Contains(copyViewportID))
            {
                showViewIDs.Remove(copyViewportID);
            }

            if (showViewIDs.Contains(sourceViewportID))
            {
                showViewIDs.Add(copyViewportID);
            }
        }

        /// <summary>
        /// ビューポートの情報をコピーする
        /// </summary>
        public void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
        {
            // Applied to all three ranges with the same pair of IDs.
            this.CopyViewportInfo(this.brightestShowViewIDs, sourceViewportID, copyViewportID);
            this.CopyViewportInfo(this.middleShowViewIDs, sourceViewportID, copyViewportID);
            this.CopyViewportInfo(this.darkestShowViewIDs, sourceViewportID, copyViewportID);
        }

        #region データ取得
        /// <summary>
        /// 完全セットされた照度計算用データを取得する
        /// </summary>
        public EmergencyLightingItemList GetFullData(FacilityEntity fentity, bool noOptimized)
        {
            // 光度分布データから全データを取得
            var lightDistributionData = fentity.GetLightDistributionData();
            // No light distribution data means no result, whatever overrides the entity has.
            // fentity is used without a null check; every caller in this class checks it first.
            if (lightDistributionData == null)
            {
                return null;
            }

            var lightDataResults = new EmergencyLightingItemList();
            // Fills lightDataResults from the distribution data; have1 keeps the boolean this
            // returns, which matters only when the entity has no overrides.
            var have1 = lightDistributionData.GetEmergencyLightingData(lightDataResults);

            // 個別差分を取得
            var manualFlag = false;
            // The entity's own overrides; the entity sets manualFlag through ref.
            EmergencyLightingItemList overwrite = fentity.GetDiffEmergencyLightingItemList(ref manualFlag);
            if (overwrite == null)
            {
                // With no overrides, the result is null if the entity set its manual flag or the
                // distribution call returned false; otherwise the plain distribution data is used.
                if (manualFlag || !have1)
                {
                    return null;
                }
            }
            else
            {
                // 個別差分を上書き
                foreach (var item in overwrite)
                {
                    // Each override item is merged into the base list through Overwrite.
                    lightDataResults.Overwrite(item);
                }

                // Illuminance is taken from the overrides only when it is positive; 0 or less
                // keeps the base value.
                if (overwrite.Illuminance > 0)
                {
                    lightDataResults.Illuminance = overwrite.Illuminance;
                }
            }

            // 棄却
            if (!noOptimized)
            { lightDataResults.Optimized(); }

            // The list is created fresh on every call; unless noOptimized is true, Optimized has
            // already run on it before this return.
            return lightDataResults;
        }

        /// <summary>
        /// 完全セットされた照度計算用データを取得する
        /// </summary>
        public EmergencyLightingItemList GetFullData(FacilityEntity fentity)
        {
            // The one-argument form always optimizes; only IsIlluminance1LuxMode and
            // ElectricLightShapeTypes request the unoptimized data.
            return this.GetFullData(fentity, false);
        }
        #endregion

        #region Private Function
        private double GetBrightest(FacilityEntity fentity, double height, string key)
        {
            if (fentity == null)
            {
                // Returns 0 for no entity, no data or a missing key, the same value manual mode
                // gives for an unset key; the 0f literal widens to 0.0.
                return 0f;
            }

            var data = GetFullData(fentity);
            if (data == null)
            {
                return 0f;
            }

            // Range data is looked up for the given height; GetMiddle and GetDarkest below differ
            // only in which range method they call.
            var dests = data.GetBrightestSingleRangeData(height);
            if (dests.ContainsKey(key))
            {
                return dests[key];
            }
            return 0f;
        }

        private double GetMiddle(FacilityEntity fentity, double height, string key)
        {
            if (fentity == null)
            {
                return 0f;
            }

            var data = GetFullData(fentity);
            if (data == null)
            {
                return 0f;
            }

            var dests = data.GetMiddleSingleRangeData(height);
            if (dests.ContainsKey(key))
            {
                return dests[key];
            }
            return 0f;
        }

        private double GetDarkest(FacilityEntity fentity, double height, string key)
        {
            if (fentity == null)
            {
                return 0f;
            }

            var data = GetFullData(fentity);
            if (data == null)
            {
                return 0f;
            }

            var dests = data.GetDarkestSingleRangeData(height);
            if (dests.ContainsKey(key))
            {
                return dests[key];
            }
            return 0f;
        }

        private string GetSingleText(double height, string[] keys, Dictionary<string, double> dests)
        {
            // Each key is labelled with the first area prefix it starts with. In this order "A12"
            // matches "A1" and "A'12" matches "A'1", because "A'…" does not start with "A1"; a key
            // matching none gets an empty label.
            string[] areas = new string[] { "A1", "A'1", "B1", "B'1" };
            List<string> lines = new List<string>();
            for (int i = 0; i < keys.Length; ++i)
            {
                var key = keys[i];
                // Keys missing from the data are skipped, so empty data gives an empty string.
                if (dests.ContainsKey(key))
                {
                    string area = "";
                    for (int j = 0; j < areas.Length; ++j)
                    {
                        var a = areas[j];
                        if (key.StartsWith(a))
                        {
                            area = a;
                            break;
                        }
                    }
                    // The distance is printed with one decimal; for example, key "B'14" with 2.46
                    // gives "B'1=2.5m".
                    var line = "{0}={1:0.0}m";
                    lines.Add(string.Format(line, area, dests[key]));
                }
            }

            // Segments are joined with "、", giving for example "A1=4.0m、B1=2.5m".
            return string.Join("、", lines);
        }
        #endregion
    }
}
