/*
 * Carries option sets for part operations as plain public fields. ChangePartsArg holds flags that
 * choose which properties are reset when a part is changed, together with edit-check keys and
 * backed-up part parameters. GeneratePartsArg holds the inputs for generating a part: the part
 * item, a design-symbol item, two settings sets, codes, single and aggregate kinds, and the W and
 * H symbol ratios. Each class has a Copy that overwrites every field of the target from a source,
 * so an existing instance can take over another's settings without being replaced.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using SpreadsheetGear;

namespace ValleLia.Commands
{
    public class ChangePartsArg
    {
        #region メンバ変数

        public StringCollection EditCheckDataKeys;
        public SettingsProvider BackupPartsParameters;
        public bool IsClearDesignSymbol;
        public bool IsNaturalSizeForAccessory;
        public bool IsResetName;
        public bool IsResetTypeNumber;
        public bool IsResetPartsInformation;
        public bool IsResetElectricAttribute;
        public bool IsResetIllumination;
        public bool IsResetAggregate;
        public bool IsResetPartsCode;
        public bool IsResetParametric;
        public bool IsResetChainedSize;
        public bool IsResetSymbolSubScript;
        public bool IsResetSymbolRatio;
        public bool IsResetRevisionID;
        public bool IsPasteMode;
        #endregion
        #region コンストラクタ
        /// <summary>
        /// A new instance resets only parametric values, chained sizes, symbol subscripts and
        /// symbol ratios; every other flag starts false, BackupPartsParameters starts null and
        /// EditCheckDataKeys starts as an empty collection.
        /// </summary>
        public ChangePartsArg()
        {
            this.EditCheckDataKeys = new StringCollection();
            this.IsResetParametric = true;
            this.IsResetChainedSize = true;
            this.IsResetSymbolSubScript = true;
            this.IsResetSymbolRatio = true;
        }
        #endregion
        #region メソッド
        /// <summary>
        /// Copy assigns all seventeen fields one by one, including the four flags the constructor
        /// turns on, so those follow the source rather than keeping their defaults. It builds no
        /// new EditCheckDataKeys and takes whatever the source holds.
        /// </summary>
        public void Copy(ChangePartsArg source)
        {
            this.EditCheckDataKeys = source.EditCheckDataKeys;
            this.BackupPartsParameters = source.BackupPartsParameters;
            this.IsClearDesignSymbol = source.IsClearDesignSymbol;
            this.IsNaturalSizeForAccessory = source.IsNaturalSizeForAccessory;
            this.IsResetName = source.IsResetName;
            this.IsResetTypeNumber = source.IsResetTypeNumber;
            this.IsResetPartsInformation = source.IsResetPartsInformation;
            this.IsResetElectricAttribute = source.IsResetElectricAttribute;
            this.IsResetIllumination = source.IsResetIllumination;
            this.IsResetAggregate = source.IsResetAggregate;
            this.IsResetPartsCode = source.IsResetPartsCode;
            this.IsResetParametric = source.IsResetParametric;
            this.IsResetChainedSize = source.IsResetChainedSize;
            this.IsResetSymbolSubScript = source.IsResetSymbolSubScript;
            this.IsResetSymbolRatio = source.IsResetSymbolRatio;
            this.IsResetRevisionID = source.IsResetRevisionID;
            this.IsPasteMode = source.IsPasteMode;
        }
        #endregion
    }

    /// <summary>
    /// The parameterless constructor leaves PartsItem null, so a caller has to assign it; the
    /// one-argument constructor sets it directly.
    /// </summary>
    public class GeneratePartsArg
    {
        #region メンバ変数
        public PartsItem PartsItem;
        public PartsItem DesignSymbolPartsItem;
        public SettingsProvider ParametricParameters;
        public SettingsProvider ChainedItems;
        public PartsDatas PartsProperties;
        public string PartsCode;
        public string PartsSubCode;
        public Command.SingleTypes SingleType;
        public Command.AggregateTypes AggregateType;
        public SymbolRatioByViewScale SymbolRatioByViewScaleW;
        public SymbolRatioByViewScale SymbolRatioByViewScaleH;
        #endregion
        #region コンストラクタ
        /// <summary>
        /// Runs the parameterless constructor first and then sets the part item; every other field
        /// keeps its starting value.
        /// </summary>
        public GeneratePartsArg(PartsItem partsItem)
            : this()
        {
            this.PartsItem = partsItem;
        }
        public GeneratePartsArg()
        {
            // The codes start null, which is the same value the fields would have without this
            // assignment.
            this.PartsCode = null;
            this.PartsSubCode = null;
        }
        #endregion
        #region プロパティ
        /// <summary>
        /// The unsuffixed property reads and writes only SymbolRatioByViewScaleW. Code that sets a
        /// ratio through this property alone leaves SymbolRatioByViewScaleH at whatever it held
        /// before.
        /// </summary>
        public SymbolRatioByViewScale SymbolRatioByViewScale
        {
            get { return this.SymbolRatioByViewScaleW; } 
            set { this.SymbolRatioByViewScaleW = value; }
        }
        #endregion
        #region メソッド
        /// <summary>
        /// Assigns all eleven fields from source, both symbol ratios included, so afterwards the
        /// target matches the source field by field.
        /// </summary>
        public void Copy(GeneratePartsArg source)
        {
            this.PartsItem = source.PartsItem;
            this.DesignSymbolPartsItem = source.DesignSymbolPartsItem;
            this.ParametricParameters = source.ParametricParameters;
            this.ChainedItems = source.ChainedItems;
            this.PartsProperties = source.PartsProperties;
            this.PartsCode = source.PartsCode;
            this.PartsSubCode = source.PartsSubCode;
            this.SingleType = source.SingleType;
            this.AggregateType = source.AggregateType;
            this.SymbolRatioByViewScaleW = source.SymbolRatioByViewScaleW;
            this.SymbolRatioByViewScaleH = source.SymbolRatioByViewScaleH;
        }
        #endregion
    }
}
