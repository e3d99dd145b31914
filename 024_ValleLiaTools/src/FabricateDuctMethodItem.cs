/*
 * Holds one duct fabrication rule in two parts: a TargetInfo with the conditions the rule matches
 * and an OutputInfo with the settings it yields. Load and Save move every field to and from a
 * SettingsProvider under the caller's key plus a dot and the field name, and Load falls back to
 * the same values that GetDefaultItem sets. Clone builds a new item and runs Copy on it, which
 * assigns the fields one by one into the new item's own target and output objects. IsSameTarget
 * and IsSameOutput compare the two parts, comparing doubles through Calc.IsNearValue. Equals
 * requires both parts to match, while IsDefaultTarget compares only the target part against a
 * freshly built default item.
 */
using ValleLia.Math;
using IO = System.IO;

namespace ValleLia.Tools
{
    /// <summary>
    /// ダクト工作方法の設定項目
    /// </summary>
    public class FabricateDuctMethodItem
    {
        #region 定数 定義

        /// <summary>
        /// ダクト工作方法変数定数ファイル
        /// </summary>
        public enum OutputSeals : uint
        {
            /// <summary>
            /// 四隅
            /// </summary>
            FourCorners = 0,
            /// <summary>
            /// 全周
            /// </summary>
            All,
            /// <summary>
            /// 下周
            /// </summary>
            Lower,
            /// <summary>
            /// 外周
            /// </summary>
            Outer,
        }

        /// <summary>
        /// ダクト工作方法変数定数ファイル
        /// </summary>
        public enum OutputSeams : uint
        {
            /// <summary>
            /// ボタンパンチ
            /// </summary>
            ButtonPunch = 0,
            /// <summary>
            /// ピッツバーグ
            /// </summary>
            Pittsburgh,
            /// <summary>
            /// 全周溶接
            /// </summary>
            AllWelding,
            /// <summary>
            /// スポット溶接
            /// </summary>
            SpotWelding,
        }

        /// <summary>
        /// ダクト工作方法設定定数ファイル
        /// </summary>
        public enum OutputReinforcingRibs : uint
        {
            /// <summary>
            /// なし
            /// </summary>
            None = 0,
            /// <summary>
            /// リブ
            /// </summary>
            Rib,
            /// <summary>
            /// 菱形リブ
            /// </summary>
            DiamondRib,
            /// <summary>
            /// Ｚリブ
            /// </summary>
            ZRib,
            /// <summary>
            /// デッキリブ
            /// </summary>
            DeckRib,
        }

        /// <summary>
        /// ダクト工作方法設定定数ファイル
        /// </summary>
        public enum TargetPressures : uint
        {
            /// <summary>
            /// 全て
            /// </summary>
            All = 0,
            /// <summary>
            /// 低速
            /// </summary>
            Low,
            /// <summary>
            /// 高速
            /// </summary>
            High,
            // 呼び出し側が使う項目
            AllValues = 3,
        }

        /// <summary>
        /// ダクト工作方法設定定数ファイル
        /// </summary>
        public enum TargetMethods : uint
        {
            /// <summary>
            /// 全て
            /// </summary>
            All = 0,
            /// <summary>
            /// 横線
            /// </summary>
            Transverse,
            /// <summary>
            /// アングル
            /// </summary>
            Angle,
            /// <summary>
            /// 外横線
            /// </summary>
            Transverse_In,
            /// <summary>
            /// 外アングル
            /// </summary>
            Angle_In,
            // 呼び出し側が使う項目
            AllValues = 5,
        }

        /// <summary>
        /// ダクト工作方法設定定数ファイル
        /// </summary>
        public enum TargetMaterials : uint
        {
            /// <summary>
            /// 全て
            /// </summary>
            All = 0,
            /// <summary>
            /// 亜鉛引鉄板
            /// </summary>
            GalvanizedIron,
            /// <summary>
            /// ステンレス鋼板
            /// </summary>
            StainlessSteel,
            /// <summary>
            /// ガルバリウム鋼板
            /// </summary>
            GalvalumeSteel,
            /// <summary>
            /// 塩ビライニング鋼板
            /// </summary>
            PVCLiningSteel,
            // 呼び出し側が使う項目
            AllValues = 5,
        }

        /// <summary>
        /// ダクト工作方法設定定数ファイル
        /// </summary>
        public enum TargetT16s : uint
        {
            /// <summary>
            /// 全て
            /// </summary>
            All = 0,
            /// <summary>
            /// T16あり
            /// </summary>
            Yes,
            /// <summary>
            /// T16なし
            /// </summary>
            No,
            // 呼び出し側が使う項目
            AllValues = 3,
        }

        #endregion

        #region メンバー変数

        /// <summary>
        /// 工作方法の対象情報
        /// </summary>
        private TargetInfo target = new TargetInfo();

        /// <summary>
        /// 工作方法の出力情報
        /// </summary>
        private OutputInfo output;

        #endregion

        #region クラス 定義

        /// <summary>
        /// 工作方法の対象情報
        /// </summary>
        public class TargetInfo
        {
            /// <summary>
            /// 用途
            /// </summary>
            public string TargetPurpose;

            /// <summary>
            /// 材料種類
            /// </summary>
            public TargetMaterials TargetMaterial;

            /// <summary>
            /// 静圧区分
            /// </summary>
            public TargetPressures TargetPressure;

            /// <summary>
            /// 作成方法
            /// </summary>
            public TargetMethods TargetMethod;

            /// <summary>
            /// ＴＧアングルの有無
            /// </summary>
            public TargetT16s TargetT16;

            /// <summary>
            /// サイズ
            /// </summary>
            public double TargetSize = 0;

            /// <summary>
            /// 長さ
            /// </summary>
            public double TargetLength = 0;
        }

        /// <summary>
        /// 工作方法の出力情報
        /// </summary>
        public class OutputInfo
        {
            /// <summary>
            /// 板厚自動選定
            /// </summary>
            public bool OutputThicknessAutoMode;

            /// <summary>
            /// ダクトつなぎ目
            /// </summary>
            public OutputSeams OutputSeam = OutputSeams.ButtonPunch;

            /// <summary>
            /// ダクトリブ
            /// </summary>
            public OutputReinforcingRibs OutputReinforcingRib = OutputReinforcingRibs.None;

            /// <summary>
            /// ダクトシール
            /// </summary>
            public OutputSeals OutputSeal = OutputSeals.FourCorners;

            /// <summary>
            /// ダクト補強横桟
            /// </summary>
            public bool OutputReinforcingHorizontal = false;

            /// <summary>
            /// ダクト補強縦桟
            /// </summary>
            public bool OutputReinforcingVertical = false;

            /// <summary>
            /// 板厚
            /// </summary>
            public double OutputThickness = 0;
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// 工作方法の対象情報
        /// </summary>
        public TargetInfo Target { get { return this.target; } }

        /// <summary>
        /// 工作方法の出力情報
        /// </summary>
        public OutputInfo Output { get { return this.output; } }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FabricateDuctMethodItem()
        {
           // 用途
            this.target.TargetPurpose = "すべて";
            // The target object comes from its field initializer and the output object is created
            // here. Load, Save, Copy and both comparisons dereference them directly, so both must
            // exist before any of those methods runs.
            this.output = new OutputInfo();
        } 
        #endregion

        #region メソッド
        /// <summary>
        /// 既定の工作方法の設定を取得する
        /// </summary>
        /// <returns>既定の工作方法の設定</returns>
        public static FabricateDuctMethodItem GetDefaultItem()
        {
            // Every target and output field is assigned below, so the default does not depend on
            // field initializers or on enum zero values. The constructor's own purpose assignment
            // is simply repeated.
            FabricateDuctMethodItem item = new FabricateDuctMethodItem();

            // This match-everything target, meaning purpose "すべて", every enum at All, and size and
            // length 0, is exactly what IsDefaultTarget compares against. Changing any of these
            // values changes which item FabricateDuctMethodSet.GetDefaultTargetItem reports.
            item.target.TargetPurpose  = "すべて";
            item.target.TargetMaterial = TargetMaterials.All;
            item.target.TargetPressure = TargetPressures.All;
            item.target.TargetMethod   = TargetMethods.All;
            item.target.TargetT16      = TargetT16s.All;
            item.target.TargetSize     = 0;
            item.target.TargetLength   = 0;

            // Automatic thickness is switched on here, whereas the OutputInfo initializer leaves
            // it false. A plain new FabricateDuctMethodItem and GetDefaultItem therefore differ in
            // this one output field.
            item.output.OutputThicknessAutoMode         = true;
            item.output.OutputSeam                      = OutputSeams.ButtonPunch;
            item.output.OutputReinforcingRib            = OutputReinforcingRibs.None;
            item.output.OutputSeal                      = OutputSeals.FourCorners;
            item.output.OutputReinforcingHorizontal     = false;
            item.output.OutputReinforcingVertical       = false;
            item.output.OutputThickness                 = 0;

            return item;
        }

        /// <summary>
        /// 設定の読込を行う
        /// </summary>
        /// <param name="settingsProvider">設定プロバイダ</param>
        /// <param name="key">キー</param>
        public void Load(SettingsProvider settingsProvider, string key)
        {
            // Each key is the caller's key plus a field suffix. For example, key
            // "FabricateDuctMethodSettings.Set0.Item2" reads
            // "FabricateDuctMethodSettings.Set0.Item2.TargetPurpose". The local is seeded with the
            // default and passed by ref, so the provider can overwrite it before it is stored.
            string targetPurpose = "すべて";
            string strTargetPurposeKey = key + ".TargetPurpose";
            settingsProvider.GetValue(strTargetPurposeKey, ref targetPurpose);
            this.target.TargetPurpose      = targetPurpose;
            // GetEnum receives the fallback as its second argument. Every fallback here equals the
            // value GetDefaultItem assigns, so loading an empty store gives a match-everything
            // target.
            this.target.TargetMaterial     = settingsProvider.GetEnum<TargetMaterials>(key + ".TargetMaterial", TargetMaterials.All);
            this.target.TargetPressure     = settingsProvider.GetEnum<TargetPressures>(key + ".TargetPressure", TargetPressures.All);
            this.target.TargetMethod       = settingsProvider.GetEnum<TargetMethods>(key + ".TargetMethod", TargetMethods.All);
            this.target.TargetT16          = settingsProvider.GetEnum<TargetT16s>(key + ".TargetT16", TargetT16s.All);

            // Size and length are seeded with 0, the same values the default target uses.
            double dblTargetSizeDefValue = 0;
            string strTargetSizekey = key + ".TargetSize";
            settingsProvider.GetValue(strTargetSizekey, ref dblTargetSizeDefValue);
            this.target.TargetSize = dblTargetSizeDefValue;

            double dblTargetLengthDefValue = 0;
            string strTargetLengthkey = key + ".TargetLength";
            settingsProvider.GetValue(strTargetLengthkey, ref dblTargetLengthDefValue);
            this.target.TargetLength = dblTargetLengthDefValue;

            // Seeded with true, matching GetDefaultItem rather than the OutputInfo initializer.
            bool blnOutputThicknessAutoModeDefValue = true;
            string strOutputThicknessAutoModekey = key + ".OutputThicknessAutoMode";
            settingsProvider.GetValue(strOutputThicknessAutoModekey, ref blnOutputThicknessAutoModeDefValue);
            this.output.OutputThicknessAutoMode = blnOutputThicknessAutoModeDefValue; ;
            
            // Fallbacks are ButtonPunch, None and FourCorners, the zero member of each enum and
            // the same as the default item.
            this.output.OutputSeam                      = settingsProvider.GetEnum<OutputSeams>(key + ".OutputSeam", OutputSeams.ButtonPunch);
            this.output.OutputReinforcingRib            = settingsProvider.GetEnum<OutputReinforcingRibs>(key + ".OutputReinforcingRib", OutputReinforcingRibs.None);
            this.output.OutputSeal                      = settingsProvider.GetEnum<OutputSeals>(key + ".OutputSeal", OutputSeals.FourCorners);

            // Both member flags and the thickness below are seeded with false or 0, again matching
            // GetDefaultItem.
            bool blnOutputReinforcingHorizontalDefValue = false;
            string strOutputReinforcingHorizontalkey = key + ".OutputReinforcingHorizontal";
            settingsProvider.GetValue(strOutputReinforcingHorizontalkey, ref blnOutputReinforcingHorizontalDefValue);
            this.output.OutputReinforcingHorizontal = blnOutputReinforcingHorizontalDefValue;

            bool blnOutputReinforcingVerticalDefValue = false;
            string strOutputReinforcingVerticalkey = key + ".OutputReinforcingVertical";
            settingsProvider.GetValue(strOutputReinforcingVerticalkey, ref blnOutputReinforcingVerticalDefValue);
            this.output.OutputReinforcingVertical = blnOutputReinforcingVerticalDefValue;

            double dblOutputThicknessDefValue = 0;
            string strOutputThicknesskey = key + ".OutputThickness";
            settingsProvider.GetValue(strOutputThicknesskey, ref dblOutputThicknessDefValue);
            this.output.OutputThickness = dblOutputThicknessDefValue;
        }

        /// <summary>
        /// 設定の保存を行う
        /// </summary>
        /// <param name="settingsProvider">設定プロバイダ</param>
        /// <param name="key">キー</param>
        public void Save(SettingsProvider settingsProvider, string key)
        {
            // Save writes exactly the key suffixes that Load reads. Renaming a suffix in only one
            // of the two methods makes later loads fall back to defaults for that field.
            string strTargetPurposeKey = key + ".TargetPurpose";
            settingsProvider.SetValue(strTargetPurposeKey, this.target.TargetPurpose);

            // Enum values are handed to SetValue as enums, and Load reads them back through
            // GetEnum.
            settingsProvider.SetValue(key + ".TargetMaterial", this.target.TargetMaterial);
            settingsProvider.SetValue(key + ".TargetPressure", this.target.TargetPressure);
            settingsProvider.SetValue(key + ".TargetMethod", this.target.TargetMethod);
            settingsProvider.SetValue(key + ".TargetT16", this.target.TargetT16);

            // These locals only copy the field before it is written; nothing is converted.
            double dblTargetSizeDefValue = this.target.TargetSize;
            string strTargetSizekey      = key + ".TargetSize";
            settingsProvider.SetValue(strTargetSizekey, dblTargetSizeDefValue);

            double dblTargetLengthDefValue = this.target.TargetLength;
            string strTargetLengthkey      = key + ".TargetLength";
            settingsProvider.SetValue(strTargetLengthkey, dblTargetLengthDefValue);

            // The output part is written in the same order Load reads it.
            bool blnOutputThicknessAutoModeDefValue = this.output.OutputThicknessAutoMode;
            string strOutputThicknessAutoModekey    = key + ".OutputThicknessAutoMode";
            settingsProvider.SetValue(strOutputThicknessAutoModekey, blnOutputThicknessAutoModeDefValue);

            settingsProvider.SetValue(key + ".OutputSeam", this.output.OutputSeam);
            settingsProvider.SetValue(key + ".OutputReinforcingRib", this.output.OutputReinforcingRib);
            settingsProvider.SetValue(key + ".OutputSeal", this.output.OutputSeal);

            bool blnOutputReinforcingHorizontalDefValue = this.output.OutputReinforcingHorizontal;
            string strOutputReinforcingHorizontalkey    = key + ".OutputReinforcingHorizontal";
            settingsProvider.SetValue(strOutputReinforcingHorizontalkey, blnOutputReinforcingHorizontalDefValue);

            bool blnOutputReinforcingVerticalDefValue = this.output.OutputReinforcingVertical;
            string strOutputReinforcingVerticalkey    = key + ".OutputReinforcingVertical";
            settingsProvider.SetValue(strOutputReinforcingVerticalkey, blnOutputReinforcingVerticalDefValue);

            double dblOutputThicknessDefValue = this.output.OutputThickness;
            string strOutputThicknesskey      = key + ".OutputThickness";
            settingsProvider.SetValue(strOutputThicknesskey, dblOutputThicknessDefValue);
        }

        /// <summary>
        /// アイテムのクローンを取得する
        /// </summary>
        /// <returns>クローン</returns>
        public FabricateDuctMethodItem Clone()
        {
            // The new item owns separate TargetInfo and OutputInfo instances, and Copy fills them.
            // Editing the clone therefore never changes the source item.
            FabricateDuctMethodItem retValue = new FabricateDuctMethodItem();
            retValue.Copy(this);
            return retValue;
        }

        /// <summary>
        /// アイテムの複写を行う
        /// </summary>
        /// <param name="source">設定</param>
        public void Copy(FabricateDuctMethodItem source)
        {
            // Values are assigned into this item's existing objects, not shared with the source. A
            // field added to TargetInfo or OutputInfo needs a line here and in Load, Save and the
            // matching comparison, or it is silently dropped.
            this.target.TargetPurpose   = source.target.TargetPurpose;
            this.target.TargetMaterial  = source.target.TargetMaterial;
            this.target.TargetPressure  = source.target.TargetPressure;
            this.target.TargetMethod    = source.target.TargetMethod;
            this.target.TargetT16       = source.target.TargetT16;
            this.target.TargetSize      = source.target.TargetSize;
            this.target.TargetLength    = source.target.TargetLength;

            // Every output field is copied, including the thickness, which is kept even when
            // automatic mode is on.
            this.output.OutputThicknessAutoMode        = source.output.OutputThicknessAutoMode;         
            this.output.OutputSeam                     = source.output.OutputSeam;                      
            this.output.OutputReinforcingRib           = source.output.OutputReinforcingRib;            
            this.output.OutputSeal                     = source.output.OutputSeal;                      
            this.output.OutputReinforcingHorizontal    = source.output.OutputReinforcingHorizontal;     
            this.output.OutputReinforcingVertical      = source.output.OutputReinforcingVertical;       
            this.output.OutputThickness                = source.output.OutputThickness;                 
        }

        /// <summary>
        /// 指定のアイテムと"対象"の設定が等しいか判定する
        /// </summary>
        /// <param name="item"></param>
        /// <returns>指定のアイテムと"対象"の設定が等しい場合はtrue、等しくない場合はfalse</returns>
        public bool IsSameTarget(FabricateDuctMethodItem item)
        {
            // The names are crossed: `target` is the other item's TargetInfo and `source` is this
            // item's TargetInfo.
            TargetInfo source;
            TargetInfo target;
            target = item.target;
            source = this.target;

            // Purpose uses string inequality, which is ordinal and case-sensitive. Two null
            // purposes count as equal.
            if (this.target.TargetPurpose  != target.TargetPurpose) return false;
            if (source.TargetMaterial != target.TargetMaterial) return false;
            if (source.TargetPressure != target.TargetPressure) return false;
            if (source.TargetMethod   != target.TargetMethod  ) return false;
            if (source.TargetT16      != target.TargetT16     ) return false;
            // Size and length use Calc.IsNearValue instead of ==. Values that differ only within
            // that method's tolerance still count as the same target.
            if (!Calc.IsNearValue(source.TargetSize  , target.TargetSize))   return false;
            if (!Calc.IsNearValue(this.target.TargetLength, item.target.TargetLength)) return false;

            return true;
        }

        /// <summary>
        /// 指定のアイテムと"出力"の設定が等しいか判定する
        /// </summary>
        /// <param name="item"></param>
        /// <returns>指定のアイテムと"出力"の設定が等しい場合はtrue、等しくない場合はfalse</returns>
        public bool IsSameOutput(FabricateDuctMethodItem item)
        {
            // These are references to the two OutputInfo objects, not copies.
            OutputInfo constItem = item.output;
            OutputInfo constThis = this.output;

            // Checks run in order, and the first differing field returns false.
            if (constThis.OutputThicknessAutoMode    != constItem.OutputThicknessAutoMode   ) return false;
            if (constThis.OutputSeam                 != constItem.OutputSeam                ) return false;
            if (constThis.OutputReinforcingRib       != constItem.OutputReinforcingRib      ) return false;
            if (constThis.OutputSeal                 != constItem.OutputSeal                ) return false;
            if (constThis.OutputReinforcingHorizontal != constItem.OutputReinforcingHorizontal) return false;
            if (constThis.OutputReinforcingVertical   != constItem.OutputReinforcingVertical  ) return false;
            // Thickness is compared with Calc.IsNearValue even when automatic mode is on, so two
            // automatic items with different stored thickness are unequal.
            if (!Calc.IsNearValue(constThis.OutputThickness, constItem.OutputThickness) ) return false;

            return true;
        }

        /// <summary>
        /// 指定のオブジェクトと値が等しいか判定する
        /// </summary>
        /// <param name="obj">比較対象のオブジェクト</param>
        /// <returns>指定のオブジェクトと値が等しい場合はtrue、等しくない場合はfalse</returns>
        public override bool Equals(object obj)
        {
            // Null and objects of any other type give false. Otherwise the result is true only
            // when both the target part and the output part match.
            if (obj == null) return false;
            FabricateDuctMethodItem item = obj as FabricateDuctMethodItem;
            if (item == null) return false;

            if (!IsSameTarget(item)) return false;
            if (!IsSameOutput(item)) return false;
            
            return true;
        }

        /// <summary>
        /// アイテムが既定値かどうかを判定する
        /// </summary>
        /// <returns>アイテムが既定値の場合はtrue、既定値でない場合はfalse</returns>
        public bool IsDefaultTarget()
        {
            // A new default item is built on every call, and only the target part is compared. An
            // item with any output at all still counts as default when its target matches
            // everything.
            FabricateDuctMethodItem defualtItem = GetDefaultItem();
            return this.IsSameTarget(defualtItem);
        }

        #endregion
    }
}
