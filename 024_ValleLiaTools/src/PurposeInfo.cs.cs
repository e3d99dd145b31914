/*
 * Holds the drawing and attribute settings of one system and round-trips them through a
 * SettingsProvider, using keys made of a base key, a dot and a fixed suffix. Load and Save use the
 * same suffixes. The pipe and duct thickness tables are flattened into a count plus numbered key
 * and value entries. The Category string sorts each instance into duct, electric or pipe. That
 * result drives the note text code and the conversion between the numeric code and the string code
 * through CEQPurposeList. Copy and Clone give the target its own thickness dictionaries and a
 * cloned option provider.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// 系統設定情報のクラスです。
    /// </summary>
    public class PurposeInfo
    {
        #region 変数

        /// <summary>
        /// BEbridge系統種類
        /// </summary>
        uint beBridgeCode;

        /// <summary>
        /// BEbridge系統コード(5桁)
        /// </summary>
        string beBridgeCode5;

        /// <summary>
        /// Compared against fixed strings by IsDuct and IsElectric. Any other value, including null
        /// or empty, makes IsPipe return true.
        /// </summary>
        public string Category;

        /// <summary>
        /// Passed to PurposeList.GetDisplayNameOfPurposeType by GetNoteTextCode when no manual code
        /// is set.
        /// </summary>
        public string PurposeType;

        /// <summary>
        /// Returned by ToString, so converting the object to a string shows this value.
        /// </summary>
        public string Name;

        public int SectionMarkType;

        public int FlowDirection;

        public short PenColor;

        public short PenWidth;

        /// <summary>
        /// Stored under the ".Code" suffix, not ".ManualCode". A non-empty value takes precedence
        /// over the looked-up display name in GetNoteTextCode.
        /// </summary>
        public string ManualCode;

        public bool QuoteCode;

        public string CodePartsPath;

        public string SubSetName;

        public short SinglePenPattern;

        public short SinglePenWidth;

        public string JointMarkSubSet;

        /// <summary>
        /// Not created by the constructor. It stays null until Load creates a fresh provider, or
        /// until Copy clones one from a source that has one.
        /// </summary>
        public SettingsProvider Option;

        /// <summary>
        /// フォルダ
        /// </summary>
        public string LayerFolder;

        /// <summary>
        /// サイズ指定区分
        /// </summary>
        public string SizeCategory;

        /// <summary>
        /// サイズ1
        /// </summary>
        public double Size1;

        /// <summary>
        /// サイズ2
        /// </summary>
        public double Size2;

        /// <summary>
        /// サイズ3
        /// </summary>
        public double Size3;

        /// <summary>
        /// 高さ基準(0:=下端、1:=中心、2:=上端)。
        /// </summary>
        public int HeightFlag;

        /// <summary>
        /// 高さ
        /// </summary>
        public double Height;

        /// <summary>
        /// 階上げ充足する量
        /// </summary>
        public double PackingLength;

        /// <summary>
        /// Loaded and saved right after PackingLength, whose local Load sets to 3 before reading.
        /// </summary>
        public bool UsePacking;

        /// <summary>
        /// 保温材厚さを考慮するか
        /// </summary>
        public bool IsAddThermalInsulationThickness;

        /// <summary>
        /// 配管の保温材厚さリスト
        /// </summary>
        public Dictionary<double, double> PipeThermalInsulationThicknessDic;

        /// <summary>
        /// ダクトの保温材厚さリスト
        /// </summary>
        public Dictionary<double, double> DuctThermalInsulationThicknessDic;

        /// <summary>
        /// 配管特に大きい尺のときの保温材厚さ
        /// </summary>
        public double OverSizePipeThermalInsulationThickness;

        /// <summary>
        /// ダクト特に大きい尺のときの保温材厚さ
        /// </summary>
        public double OverSizeDuctThermalInsulationThickness;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Creates both thickness dictionaries so that Load can add entries and Save and Copy can
        /// enumerate them at once. Every other field keeps its type default, and Option stays null.
        /// </summary>
        public PurposeInfo()
        {
            PipeThermalInsulationThicknessDic=new Dictionary<double, double>();
            DuctThermalInsulationThicknessDic = new Dictionary<double, double>();
        }

        #endregion

        #region メソッド

        /// <summary>
        /// データベースから読み込む
        /// </summary>
        /// <param name="baseKey">キーのベース</param>
        /// <param name="settings">設定</param>
        public bool Load(string baseKey, SettingsProvider settings)
        {
            //分類
            string strTemp = "";
            // Each read passes a local by ref that was first given a starting value, and the field
            // takes whatever the local holds afterwards. So the starting value is what the field
            // gets whenever GetValue leaves the local unchanged.
            settings.GetValue(baseKey + ".Category", ref strTemp);
            this.Category = strTemp;
            //系統種類
            strTemp = "";
            settings.GetValue(baseKey + ".PurposeType", ref strTemp);
            this.PurposeType = strTemp;
            //名称
            strTemp = "";
            settings.GetValue(baseKey + ".Name", ref strTemp);
            this.Name = strTemp;
            //BEbridge系統コード
            UInt32 u32Temp = 0;
            settings.GetValue(baseKey + ".BeBridgeCode", ref u32Temp);
            this.beBridgeCode = u32Temp;
            //BEbridge系統コード(v3)
            strTemp = "";
            settings.GetValue(baseKey + ".BeBridgeCode5", ref strTemp);
            this.beBridgeCode5 = strTemp;
            //断面図記号
            int iCategory = 0;
            settings.GetValue(baseKey + ".SectionMarkType", ref iCategory);
            this.SectionMarkType = iCategory;

            //フローの方向
            int i = -1;
            // Unlike SectionMarkType, which starts at 0, the flow direction local starts at -1.
            settings.GetValue(baseKey + ".FlowDirection", ref i);
            this.FlowDirection = i;
            //ペン色
            short s = 0;
            settings.GetValue(baseKey + ".PenColor", ref s);
            this.PenColor = s;
            //ペン太さ
            s = 9;
            // The short local s is shared with PenColor, so it is reset to 9 just before this
            // read. Without the reset, PenWidth would start from whatever PenColor received.
            settings.GetValue(baseKey + ".PenWidth", ref s);
            this.PenWidth = s;
            //手動設定系統記号
            strTemp = "";
            settings.GetValue(baseKey + ".Code", ref strTemp);
            this.ManualCode = strTemp;
            //系統記号を囲む
            bool boolValue = false;
            settings.GetValue(baseKey + ".QuoteCode", ref boolValue);
            this.QuoteCode = boolValue;
            //系統記号の位置
            strTemp = "";
            settings.GetValue(baseKey + ".CodePartsPath", ref strTemp);
            this.CodePartsPath = strTemp;
            //部品図セット名
            strTemp = "";
            settings.GetValue(baseKey + ".SubSetName", ref strTemp);
            this.SubSetName = strTemp;
            //単線化のペターン
            s = 1;
            settings.GetValue(baseKey + ".SinglePenPattern", ref s);
            // s is reused again, reset to 1 for the pattern. The single-line pen width then uses
            // its own local starting at 11.
            this.SinglePenPattern = s;
            //単線化のペン太さ
            short w = 11;
            settings.GetValue(baseKey + ".SinglePenWidth", ref w);
            this.SinglePenWidth = w;
            //継手マークセット名
            strTemp = "";
            settings.GetValue(baseKey + ".JointMarkSubSet", ref strTemp);
            this.JointMarkSubSet = strTemp;
            //オプション
            this.Option = new SettingsProvider();
            // Option is always replaced by a new provider and filled from the entries under
            // baseKey + ".Option". Any option values from an earlier Load or Copy on this instance
            // are dropped.
            PartsSubSetInfos.LoadSettingsProvider(this.Option, baseKey + ".Option", settings);
            //フォルダ
            strTemp = "";
            settings.GetValue(baseKey + ".LayerFolder", ref strTemp);
            this.LayerFolder = strTemp;
            //サイズ指定区分
            strTemp = "";
            settings.GetValue(baseKey + ".SizeCategory", ref strTemp);
            this.SizeCategory = strTemp;
            //サイズ1
            double d = 0;
            settings.GetValue(baseKey + ".Size1", ref d);
            this.Size1 = d;
            //サイズ2
            d = 0;
            settings.GetValue(baseKey + ".Size2", ref d);
            this.Size2 = d;
            //サイズ3
            d = 0;
            settings.GetValue(baseKey + ".Size3", ref d);
            this.Size3 = d;
            //高さ基準
            int HeightFlag = 0;
            settings.GetValue(baseKey + ".HeightFlag", ref HeightFlag);
            // The local HeightFlag shadows the field of the same name, so the this. prefix is what
            // stores the value into the field.
            this.HeightFlag = HeightFlag;
            //高さ
            d = 0;
            settings.GetValue(baseKey + ".Height", ref d);
            this.Height = d;

            //階上げの読み込み
            d = 3;
            // A missing PackingLength entry therefore leaves 3, not 0, if GetValue does not
            // overwrite the local.
            settings.GetValue(baseKey + ".PackingLength", ref d);
            this.PackingLength = d;
            bool b = false;
            settings.GetValue(baseKey + ".UsePacking", ref b);
            this.UsePacking = b;

            //保温材厚さを考慮するか
            b = false;
            settings.GetValue(baseKey + ".IsAddThermalInsulationThickness", ref b);
            this.IsAddThermalInsulationThickness = b;
            //配管の保温材
            Int32 iCount = 0;
            // The table is read as a Count entry followed by Key{n} and Value{n} entries for n
            // from 0 to Count - 1. A count of zero or less skips the loop and leaves the
            // dictionary as it was.
            settings.GetValue(baseKey + ".PipeThermalInsulationThicknessCount", ref iCount);
            for (Int32 i2 = 0; i2 < iCount; ++i2)
            {
                Double dKey = 0;
                settings.GetValue(baseKey + ".PipeThermalInsulationThicknessKey" + i2, ref dKey);
                // Only the first occurrence of a key is kept, and the value of a later duplicate
                // index is never read. Example: Count 2 with Key0 20, Value0 25 and Key1 20 gives
                // a table of just {20: 25}. The dictionary is not cleared first, so entries
                // already present from an earlier Load on the same instance stay and win.
                if (this.PipeThermalInsulationThicknessDic.ContainsKey(dKey) == false)
                {
                    Double dValue = 0;
                    settings.GetValue(baseKey + ".PipeThermalInsulationThicknessValue" + i2, ref dValue);
                    this.PipeThermalInsulationThicknessDic[dKey] = dValue;
                }
            }
            d = 0;
            settings.GetValue(baseKey + ".OverSizePipeThermalInsulationThickness", ref d);
            this.OverSizePipeThermalInsulationThickness = d;
            //ダクトの保温材
            iCount = 0;
            // The duct table uses the same Count, Key{n} and Value{n} layout and the same
            // first-key-wins rule as the pipe table.
            settings.GetValue(baseKey + ".DuctThermalInsulationThicknessCount", ref iCount);
            for (Int32 i2 = 0; i2 < iCount; ++i2)
            {
                Double dKey = 0;
                settings.GetValue(baseKey + ".DuctThermalInsulationThicknessKey" + i2, ref dKey);
                if (this.DuctThermalInsulationThicknessDic.ContainsKey(dKey) == false)
                {
                    Double dValue = 0;
                    settings.GetValue(baseKey + ".DuctThermalInsulationThicknessValue" + i2, ref dValue);
                    this.DuctThermalInsulationThicknessDic[dKey] = dValue;
                }
            }
            d = 0;
            settings.GetValue(baseKey + ".OverSizeDuctThermalInsulationThickness", ref d);
            this.OverSizeDuctThermalInsulationThickness = d;

            // Always returns true; none of the reads report a result that is checked here.
            return true;
        }

        /// <summary>
        /// データベースに書き込む
        /// </summary>
        /// <param name="baseKey">キーのベース</param>
        /// <param name="settings">設定</param>
        public void Save(string baseKey, SettingsProvider settings)
        {
            //分類
            string strTemp = Category;
            // Every suffix written here matches one read in Load, so saving and then loading under
            // the same base key restores the fields. ManualCode is written under ".Code" to match
            // Load.
            settings.SetValue(baseKey + ".Category", strTemp);
            //系統種類
            strTemp = PurposeType;
            settings.SetValue(baseKey + ".PurposeType", strTemp);
            //名称
            strTemp = Name;
            settings.SetValue(baseKey + ".Name", strTemp);
            //BEbridge系統コード
            uint u32 = beBridgeCode;
            settings.SetValue(baseKey + ".BeBridgeCode", u32);
            //BEbridge系統コード(v3)
            strTemp = beBridgeCode5;
            settings.SetValue(baseKey + ".BeBridgeCode5", strTemp);
            //断面図記号
            int i = SectionMarkType;
            settings.SetValue(baseKey + ".SectionMarkType", i);
            //フローの方向
            i = FlowDirection;
            settings.SetValue(baseKey + ".FlowDirection", i);
            //ペン色
            short s = PenColor;
            settings.SetValue(baseKey + ".PenColor", s);
            //ペン太さ
            s = PenWidth;
            settings.SetValue(baseKey + ".PenWidth", s);
            //手動設定系統記号
            strTemp = ManualCode;
            settings.SetValue(baseKey + ".Code", strTemp);
            //系統記号を囲む
            bool boolValue = QuoteCode;
            settings.SetValue(baseKey + ".QuoteCode", boolValue);
            //系統記号の位置
            strTemp = CodePartsPath;
            settings.SetValue(baseKey + ".CodePartsPath", strTemp);
            //部品図セット名
            strTemp = SubSetName;
            settings.SetValue(baseKey + ".SubSetName", strTemp);
            //単線化のペターン
            s = SinglePenPattern;
            settings.SetValue(baseKey + ".SinglePenPattern", s);
            //単線化のペン太さ
            s = SinglePenWidth;
            settings.SetValue(baseKey + ".SinglePenWidth", s);
            //継手マークセット名
            strTemp = JointMarkSubSet;
            settings.SetValue(baseKey + ".JointMarkSubSet", strTemp);
            //オプション
            PartsSubSetInfos.SaveSettingsProvider(this.Option, baseKey + ".Option", settings);
            //フォルダ
            strTemp = LayerFolder;
            settings.SetValue(baseKey + ".LayerFolder", strTemp);
            //サイズ指定区分
            strTemp = SizeCategory;
            settings.SetValue(baseKey + ".SizeCategory", strTemp);
            //サイズ1
            double d = Size1;
            settings.SetValue(baseKey + ".Size1", d);
            //サイズ2
            d = Size2;
            settings.SetValue(baseKey + ".Size2", d);
            //サイズ3
            d = Size3;
            settings.SetValue(baseKey + ".Size3", d);
            //高さ基準
            i = HeightFlag;
            settings.SetValue(baseKey + ".HeightFlag", i);
            //高さ
            d = Height;
            settings.SetValue(baseKey + ".Height", d);

            //階上げの書き込み
            d = PackingLength;
            settings.SetValue(baseKey + ".PackingLength", d);
            bool b = UsePacking;
            settings.SetValue(baseKey + ".UsePacking", b);

            //保温材厚さを考慮するか
            b = IsAddThermalInsulationThickness;
            settings.SetValue(baseKey + ".IsAddThermalInsulationThickness", b);
            //配管の保温材
            Int32 iCount = PipeThermalInsulationThicknessDic.Count;
            // The count is written first, then the pairs numbered from 0 in the dictionary's
            // enumeration order, so Load's index loop lines up with them. Example: {20: 25, 50:
            // 40} is written as Count 2, Key0 20, Value0 25, Key1 50, Value1 40, assuming that
            // enumeration order.
            settings.SetValue(baseKey + ".PipeThermalInsulationThicknessCount", iCount);
            Int32 i2 = 0;
            foreach (Double key in PipeThermalInsulationThicknessDic.Keys)
            {
                settings.SetValue(baseKey + ".PipeThermalInsulationThicknessKey" + i2, key);
                settings.SetValue(baseKey + ".PipeThermalInsulationThicknessValue" + i2, PipeThermalInsulationThicknessDic[key]);
                i2++;
            }
            d = OverSizePipeThermalInsulationThickness;
            settings.SetValue(baseKey + ".OverSizePipeThermalInsulationThickness", d);
            //ダクトの保温材
            iCount = DuctThermalInsulationThicknessDic.Count;
            // The duct table is written in the same layout, with its index counter restarted at 0.
            settings.SetValue(baseKey + ".DuctThermalInsulationThicknessCount", iCount);
            i2 = 0;
            foreach (Double key in DuctThermalInsulationThicknessDic.Keys)
            {
                settings.SetValue(baseKey + ".DuctThermalInsulationThicknessKey" + i2, key);
                settings.SetValue(baseKey + ".DuctThermalInsulationThicknessValue" + i2, DuctThermalInsulationThicknessDic[key]);
                i2++;
            }
            d = OverSizeDuctThermalInsulationThickness;
            settings.SetValue(baseKey + ".OverSizeDuctThermalInsulationThickness", d);
        }

        /// <summary>
        /// 分類が「ダクト」に属する分類かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsDuct()
        {
            // Uses exact, case-sensitive string equality against the four duct categories. A null
            // or unlisted Category gives false.
            if (this.Category == "空調ダクト" || this.Category == "排煙ダクト" || this.Category == "煙導" || this.Category == "その他のダクト")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 分類が配管かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsPipe()
        {
            // Pipe is defined as neither duct nor electric, so any unknown, empty or null Category
            // counts as pipe.
            return (this.IsDuct() || this.IsElectric()) == false;
        }

        /// <summary>
        /// 電気かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsElectric()
        {
            return this.Category == "電気";
        }

        /// <summary>
        /// 画像ノートに出力するテキストコードを取得する
        /// </summary>
        /// <returns></returns>
        public String GetNoteTextCode(PurposeList purposeList)
        {
            // The checks run in a fixed order. An electric system returns an empty string even
            // when a manual code is set. Otherwise a non-empty manual code wins, and only then is
            // the display name looked up from PurposeType.
            if (this.IsElectric())
            {
                return "";
            }

            if (String.IsNullOrEmpty(this.ManualCode) == false)
            {
                return this.ManualCode;
            }

            return purposeList.GetDisplayNameOfPurposeType(this.PurposeType);
        }

        public void Copy(PurposeInfo source)
        {
            this.Category = source.Category;
            this.PurposeType = source.PurposeType;
            this.Name = source.Name;
            this.beBridgeCode = source.beBridgeCode;
            this.beBridgeCode5 = source.beBridgeCode5;
            this.SectionMarkType = source.SectionMarkType;
            this.FlowDirection = source.FlowDirection;
            this.PenColor = source.PenColor;
            this.PenWidth = source.PenWidth;
            this.ManualCode = source.ManualCode;
            this.QuoteCode = source.QuoteCode;
            this.CodePartsPath = source.CodePartsPath;
            this.SubSetName = source.SubSetName;
            this.SinglePenPattern = source.SinglePenPattern;
            this.SinglePenWidth = source.SinglePenWidth;
            this.JointMarkSubSet = source.JointMarkSubSet;
            // Option is cloned only when the source has one. Otherwise this instance keeps
            // whatever Option it already had.
            if (source.Option != null)
            {
                this.Option = source.Option.Clone();
            }
            this.LayerFolder = source.LayerFolder;
            this.SizeCategory = source.SizeCategory;
            this.Size1 = source.Size1;
            this.Size2 = source.Size2;
            this.Size3 = source.Size3;
            this.HeightFlag = source.HeightFlag;
            this.Height = source.Height;
            this.PackingLength = source.PackingLength;
            this.UsePacking = source.UsePacking;

            this.IsAddThermalInsulationThickness = source.IsAddThermalInsulationThickness;
            // Fresh dictionaries are built so that later edits to either instance's table do not
            // show in the other. Keys and values are doubles, so copying the entries is enough.
            this.PipeThermalInsulationThicknessDic = new Dictionary<double, double>();
            foreach (var keyValue in source.PipeThermalInsulationThicknessDic)
            {
                this.PipeThermalInsulationThicknessDic[keyValue.Key] = source.PipeThermalInsulationThicknessDic[keyValue.Key];
            }
            this.OverSizePipeThermalInsulationThickness = source.OverSizePipeThermalInsulationThickness;
            this.DuctThermalInsulationThicknessDic = new Dictionary<double, double>();
            foreach (var keyValue in source.DuctThermalInsulationThicknessDic)
            {
                this.DuctThermalInsulationThicknessDic[keyValue.Key] = source.DuctThermalInsulationThicknessDic[keyValue.Key];
            }
            this.OverSizeDuctThermalInsulationThickness = source.OverSizeDuctThermalInsulationThickness;
        }

        public PurposeInfo Clone()
        {
            // A new instance starts with a null Option, so a source without an Option yields a
            // clone whose Option is also null.
            PurposeInfo newpurpose = new PurposeInfo();
            newpurpose.Copy(this);
            return newpurpose;
        }

        /// <summary>
        /// 系統名を表示する
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// BEbridge系統コード(5桁)を取得する
        /// </summary>
        /// <returns></returns>
        public String GetBeBridgeCode5(CEQPurposeList ceqPurposeList)
        {
            // The string code is derived only when the field is null or empty, and the result is
            // stored. Later calls return the stored value even if Category has changed since.
            if(String.IsNullOrEmpty(this.beBridgeCode5) == true)
            {
                String strBeBridgeCode5 = "";
                // IsPipe is the complement of duct-or-electric, so exactly one branch matches and
                // the label is never left empty. Example: Category "電気" fails IsDuct and IsPipe,
                // then passes IsElectric, giving the electric label.
                if (IsDuct() == true)
                {
                    strBeBridgeCode5 = "ダクト"; 
                }
                else if (IsPipe() == true)
                {
                    strBeBridgeCode5 = "配管";
                }
                else if (IsElectric() == true)
                {
                    strBeBridgeCode5 = "電気"; 
                }

                // The lookup uses the category label together with the stored numeric code. If it
                // returns an empty string, the next call runs the lookup again.
                this.beBridgeCode5 = ceqPurposeList.GetBeBridgeCode5(strBeBridgeCode5,this.beBridgeCode);
            }
            return this.beBridgeCode5;
        }

        /// <summary>
        /// BEbridge系統コード(5桁)を指定したコードから4桁に変換して設定する
        /// </summary>
        /// <returns></returns>
        public void SetBeBridgeCode5(CEQPurposeList ceqPurposeList, String code)
        {
            // An unchanged code returns early, so the numeric code is not recomputed.
            if (this.beBridgeCode5 == code)
            {
                // 処理なし
                return;
            }

            this.beBridgeCode5 = code;
            String strBeBridgeCode5 = "";
            if (IsDuct() == true)
            {
                strBeBridgeCode5 = "ダクト";
            }
            else if (IsPipe() == true)
            {
                strBeBridgeCode5 = "配管";
            }
            else if (IsElectric() == true)
            {
                strBeBridgeCode5 = "電気";
            }

            // The numeric code is rebuilt from the new string through GetBeBridgeCode4, using the
            // same category label that GetBeBridgeCode5 would use. This keeps the numeric and
            // string fields paired.
            this.beBridgeCode = ceqPurposeList.GetBeBridgeCode4(strBeBridgeCode5, this.beBridgeCode5);
            return;
        }

        #endregion
    }
}
