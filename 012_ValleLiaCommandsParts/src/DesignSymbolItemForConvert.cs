/*
 * Holds one item's settings and turns it into a standalone design symbol. The settings are
 * reference IDs, parameters, aggregation groups, electrical values, note and diffuser-mark
 * options, and Lp_ data. Read and Write move every field through a dictionary reader and writer
 * under one key prefix, and the suffix names must match between them. Copy and Clone deep-copy the
 * reference-type members so two items share no ID, parameter, image or Lp_ objects.
 * CreateConvertedSymbolPartsItem picks a sheet ID, builds the symbol, and has WriteForConvert
 * flatten the settings into the symbol's properties. The preview image is owned here and released
 * by DeleteImage, the Image setter or Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// Mutable holder of one item's settings; it implements IDisposable because it owns the preview
    /// image assigned to it or loaded by Read.
    /// </summary>
    public class DesignSymbolItemForConvert : IDisposable
    {
        #region Private Member
        /// <summary>
        /// Besides being the name, this is the value ItemID falls back to when itemID is null or
        /// empty.
        /// </summary>
        private string    itemName          = null;                 // 項目名称.
        /// <summary>
        /// Raw ID as stored and written; the ItemID property may return itemName instead, but Write
        /// always persists this raw field.
        /// </summary>
        private string    itemID            = null;                 // 項目ID.
        /// <summary>
        /// Kept as a private clone: the setter and Copy clone on the way in and the getter clones
        /// on the way out, so callers never hold this instance.
        /// </summary>
        private PartsID   refPartsID        = null;                 // 参照する部品ID.
        private PartsID   refSymbolID       = null;                 // 参照する記号ID.
        private PartsID   refParametricID   = null;                 // 参照するパラメトリックID.
        /// <summary>
        /// Owned copy of the parameter set; Read replaces it with a new SettingsProvider even when
        /// no "Param." keys exist.
        /// </summary>
        private SettingsProvider parameters = null;                 // 見積項目.
        private bool      aggregate         = true;                 // 油圧集計.
        /// <summary>
        /// Owned image; the setter disposes the previous one, Copy clones the source's, and Dispose
        /// releases it.
        /// </summary>
        private Image     image             = null;                 // プレビュー画像.
        private string    heightType        = "Floor";              // 高さ基準.
        /// <summary>
        /// Persisted as text by Write through ToString and rebuilt by Read through Matrix.Parse, so
        /// the two formats must round-trip.
        /// </summary>
        private Matrix    rotateMatrix      = Matrix.Identity;      // デフォルト回転行列.
        private string    folderFullID      = null;                 // 項目のフォルダフルID.
        /// <summary>
        /// Besides naming the group, the exact value "Luminaire" decides whether WriteForConvert
        /// emits the Lp_ fields.
        /// </summary>
        private string    aggregateGroupKey = "Etc";                // 集計分類キー.
        private string    aggregateGroup1   = "";                   // 集計分類1.
        private string    aggregateGroup2   = "";                   // 集計分類2.
        private string    aggregateGroup3   = "";                   // 集計分類3.
        private bool      isSetTypeNumber   = false;                // 型番を設定するかどうか.
        private string    typeNumber        = "";                   // 型番.
        private double    elExtraLength     = 0;                    // 電線延長.
        private double    elLoadCapacityKW    = 0;                    // 消費電力KW.
        private double    elLoadCapacityVA    = 0;                    // 消費電力KVA.
        private bool      useElLoadCapacityW  = false;                // 消費電力Wで表示するかどうか.
        private bool      useElLoadCapacityKVA= false;                // 消費電力KVAで表示するかどうか.
        private bool      moveWithWire      = false;                // 電線計算移動する.
        private bool    isAutoOffsetForElectricWire = true;         // 電線計算オートオフセット.
        /// <summary>
        /// Same value the constructor assigns as 1.0 / 100.
        /// </summary>
        private double    singleBaseScale   = 0.01;                 // シングル機器基本の縮率.
        private bool      addMark           = false;                // 風量注釈のマークの付加.
        /// <summary>
        /// With heightLocation and isNoPrint, only emitted by WriteForConvert when the referenced
        /// parts ID is a damper, VAV or CAV.
        /// </summary>
        private double    widthLocation     = 4.0;                  // 風量注釈の挿入オフセット（幅）mm.
        private double    heightLocation    = 3.2;                  // 風量注釈の挿入オフセット（高さ）.
        private bool      isNoPrint         = false;                // 風量注釈を印刷する.
        /// <summary>
        /// Only emitted by WriteForConvert when the referenced parts ID is a diffuser.
        /// </summary>
        private bool      isDiffuserWithBox = false;                // 投込み風のピットを表示する.
        private bool      isDiffuserMark    = false;                // 吹き出しの表示.
        private AirDirection airDirection   = AirDirection.None ;   // ベクトル毎の吹き出し方向.
        private double      markSize        = 10.0;                 // 目印サイズ（１辺）.
        /// <summary>
        /// Takes values 0 to 3 as set by SetDiffuserDrawMark; 0 is the default.
        /// </summary>
        private int         drawMark        = 0;                    // 目印囲み.
        private double      separation      = 7.0;                  // 間隔.
        /// <summary>
        /// Stored as int but exposed as short by LineThickness, so values outside the short range
        /// wrap on read through the property.
        /// </summary>
        private int         lineThickness   = 1;                    // 線の太さ.
        /// <summary>
        /// The Lp_ fields below are persisted by Read and Write and copied by Copy, but reach
        /// symbol properties only for the "Luminaire" group.
        /// </summary>
        private string      lp_H_Name       = null;
        private string      lp_Name1        = null;
        private double      lp_Flux1        = 0;
        private int         lp_N1           = 0;
        private double      lp_Maint        = 0;
        private double      lp_Lamp_Color   = 0;
        private double      lp_Wat          = 0;
        private double      lp_Sunpo_D      = 0;
        private double      lp_Sunpo_W      = 0;
        private double      lp_Sunpo_H      = 0;
        private string      lp_Maker        = null;
        /// <summary>
        /// Its presence is recorded in storage by the LP_UtilExists flag so Read knows whether to
        /// construct one.
        /// </summary>
        private UtilizationFactor lp_UtilFactor = null;
        private bool        lp_ProtectData  = false;
        private string      lp_Key          = null;
        private double      attachmentAngle = 0;
        /// <summary>
        /// A null list is written as an LP_EmergencyLighting.Count of -1, which Read maps back to
        /// null.
        /// </summary>
        private EmergencyLightingItemList lp_EmergencyLightingData = null;
        #endregion

        #region Public Property
        public string        ItemName  { get { return itemName;  } set { itemName = value;  } }
        /// <summary>
        /// Falls back to the name: with itemID "" and itemName "Pump" the getter returns "Pump",
        /// while Write still stores "" under the ItemID key.
        /// </summary>
        public string        ItemID    { get { return((string.IsNullOrEmpty(itemID)) ? itemName : itemID );} set { itemID = value;    } }             
		
        /// <summary>
        /// Never returns null: a null or empty stored ID yields PartsID.GetDummyPartsID(),
        /// otherwise a clone.
        /// </summary>
        public PartsID       RefPartsID
        { 
            get {
                // Returning a clone means changes made to the returned ID do not alter this item's
                // reference.
                if (refPartsID != null && !refPartsID.IsEmpty()) return refPartsID.Clone();
                return PartsID.GetDummyPartsID();
            }
            // A null value clears the reference, so the getter then falls back to the dummy ID.
            set { refPartsID = (value!=null)? value.Clone() : null ; }
        }
        public PartsID       RefSymbolID
        { 
            // Unlike RefPartsID this can return null, and CreateConvertedSymbolPartsItem chooses
            // its path by that null check.
            get { return((refSymbolID != null) ? refSymbolID.Clone() : null); }
            set { refSymbolID = (value!=null) ? value.Clone() : null; }
        }
        public PartsID       RefParametricID
        { 
            get { return((refParametricID != null) ? refParametricID.Clone() : null); }
            set { refParametricID = (value!=null) ? value.Clone() : null; }
        }
        
        /// <summary>
        /// Each get returns a fresh clone, so edits to the result must be assigned back through the
        /// setter to take effect.
        /// </summary>
        public SettingsProvider       Parameters
        { 
            get
            {
                var settings = this.parameters as SettingsProvider;
                if (settings != null ) return settings.Clone();
                return null;
            }
            set
            {
                // The value is cloned, so the caller keeps ownership of the instance it passed in.
                if(value != null) this.parameters = value.Clone();
                else this.parameters = null;
            }
        }

        public bool          Aggregate { get { return aggregate;   } set { aggregate = value; } }
        /// <summary>
        /// The getter hands out the owned instance itself, not a copy, so disposing the result also
        /// disposes this item's image.
        /// </summary>
        public Image         Image     {
            get
            {
                var img = this.image;
                if (img != null ) return img;
                return null;
            }
            set
            {
                // The current image is disposed before the new one is stored, and the assigned
                // image is kept without cloning, so this item then owns it.
                DeleteImage();
                if (value != null)
                {
                    this.image = value;
                }
                else
                {
                    this.image = null;
                }
            }
        }
        /// <summary>
        /// Persisted under "Height" by Write and "HeightType" by WriteForConvert.
        /// </summary>
        public string        HeightType      { get { return heightType;  }   set { heightType = value;   } }       // 高さ基準.
        public Matrix        RotateMatrix    { get { return rotateMatrix;}   set { rotateMatrix = value; } }       // デフォルト回転行列.

        public string        FolderFullID    { get { return folderFullID; } set { folderFullID = value; } }       // フォルダフルID.

        /// <summary>
        /// 項目のフルIDを取得する.
        /// </summary>
        public string        PartsFullID     
        { 
            // Joins the folder ID and ItemID with a backslash: folder "A\B" and ItemID "X" give
            // "A\B\X", and a null folder gives "\X".
            get {
                   string partsDirDelim = "\\";    // フォルダID間の区切り文字.
                   // Uses ItemID, not itemID, so the name fallback applies here too; the result is
                   // the lookup key into the conversion table.
                   return ( this.folderFullID + partsDirDelim + this.ItemID );
            } 
        }
        /// <summary>
        /// Constant "Machine" whatever the other group fields hold.
        /// </summary>
        public string        AggregateBunruiKey { get { return( "Machine" ); } }                                    // 集計分類キー.
        public string        AggregateGroupKey  { get { return aggregateGroupKey;}  set { aggregateGroupKey = value; } }    // 集計分類1：機械ごと.
        public string        AggregateGroup1    { get { return aggregateGroup1;}   set { aggregateGroup1 = value;   } }    // 集計分類2.
        public string        AggregateGroup2    { get { return aggregateGroup2;}   set { aggregateGroup2 = value;   } }    // 集計分類3.
        public string        AggregateGroup3    { get { return aggregateGroup3;}   set { aggregateGroup3 = value;   } }    // 集計分類4.
        public bool          IsSetTypeNumber    { get { return isSetTypeNumber;}   set {isSetTypeNumber = value;   } }    // 型番を設定するかどうか.
        public string        TypeNumber         { get { return typeNumber;     }   set {typeNumber = value;        } }    // 型番.
        public double        ElExtraLength      { get { return elExtraLength;  }   set {elExtraLength = value;     } }    // 電線延長.
        public double        ElLoadCapacityKW     { get { return elLoadCapacityKW;}   set { elLoadCapacityKW = value;   } }    // 消費電力.
        public double        ElLoadCapacityVA     { get { return elLoadCapacityVA;}   set { elLoadCapacityVA = value;   } }    // 消費電力.
        public bool          UseElLoadCapacityW   { get { return useElLoadCapacityW;} set { useElLoadCapacityW = value; } }    // 消費電力w.
        public bool          UseElLoadCapacityKVA { get { return useElLoadCapacityKVA;} set { useElLoadCapacityKVA = value; } }    // 消費電力KVAで表示するかどうか.
        public bool          MoveWithWire       { get { return moveWithWire;}   set {moveWithWire = value;         } }    // 電線計算移動する.
        // 電線計算オートオフセット.
        public bool          IsAutoOffsetForElectricWire {get {return isAutoOffsetForElectricWire;} set {isAutoOffsetForElectricWire = value;}}
        public double        SingleBaseScale     { get { return singleBaseScale; } set { singleBaseScale=value; } }    // シングル機器基本の縮率.
        public bool          AddMark             { get { return addMark; }         set { addMark = value; }         } // 風量注釈のマークの付加.
        public double        WidthLocation       { get { return widthLocation; }   set { widthLocation = value; }   } // 風量注釈の挿入オフセット（幅）mm.
        public double        HeightLocation      { get { return heightLocation; }  set { heightLocation = value; }  } // 風量注釈の挿入オフセット（高さ）.
        public bool          IsNoPrint           { get { return isNoPrint; }       set { isNoPrint = value; }       } // 印刷をするかどうか.
        public bool          IsDiffuserWithBox   { get { return isDiffuserWithBox; } set { isDiffuserWithBox = value; }} // 投込み風のピット表示.
        public bool          IsDiffuserMark      { get { return isDiffuserMark; }  set { isDiffuserMark = value; }  } // 吹き出しの吹出し口風速記号表示.
        public AirDirection  Direction{ get { return airDirection; }   set { this.airDirection = value; } }// ベクトル毎の吹き出し方向.
        public double        MarkSize { get { return markSize; }       set { this.markSize = value; }     } // 目印サイズ（１辺）.
        public double        Separation { get { return separation; } set { this.separation = value; }     } // 間隔.
        /// <summary>
        /// The cast truncates the stored int to 16 bits.
        /// </summary>
        public short         LineThickness { get { return (short)lineThickness; } set { this.lineThickness = value; } }
        public int           DrawMark { get { return drawMark; }       set { this.drawMark = value; }     } // 目印囲み.
        public string        Lp_H_Name      { get { return lp_H_Name; }      set { lp_H_Name = value; } }
        public string        Lp_Name1       { get { return lp_Name1; }       set { lp_Name1 = value; } }
        public double        Lp_Flux1       { get { return lp_Flux1; }       set { lp_Flux1 = value; } }
        public int           Lp_N1          { get { return lp_N1; }          set { lp_N1 = value; } }
        public double        Lp_Maint       { get { return lp_Maint; }       set { lp_Maint = value; } }
        public double        Lp_Lamp_Color  { get { return lp_Lamp_Color; }  set { lp_Lamp_Color = value; } }
        public double        Lp_Wat         { get { return lp_Wat; }         set { lp_Wat = value; } }
        public double        Lp_Sunpo_D     { get { return lp_Sunpo_D; }     set { lp_Sunpo_D = value; } }
        public double        Lp_Sunpo_W     { get { return lp_Sunpo_W; }     set { lp_Sunpo_W = value; } }
        public double        Lp_Sunpo_H     { get { return lp_Sunpo_H; }     set { lp_Sunpo_H = value; } }
        public string        Lp_Maker       { get { return lp_Maker; }       set { lp_Maker = value; } }
        public UtilizationFactor Lp_UtilFactor { get { return lp_UtilFactor; } set { lp_UtilFactor = value; } }
        public bool          Lp_ProtectData { get { return lp_ProtectData; } set { lp_ProtectData = value; } }
        public string        Lp_Key         { get { return lp_Key; }         set { lp_Key = value; } }
        public double        AttachmentAngle { get { return attachmentAngle; } set { attachmentAngle = value; } }
        public EmergencyLightingItemList Lp_EmergencyLightingData { get { return lp_EmergencyLightingData; } set { lp_EmergencyLightingData = value; } }
        #endregion
        #region Public Method

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public DesignSymbolItemForConvert()
        {
            // Re-assigns the same defaults as the field initializers, so both places must change
            // together to keep one default.
            this.singleBaseScale = 1.0 / 100;
            this.widthLocation   = 4.0 ;
            this.heightLocation  = 3.2;
            this.markSize        = 10.0;
            this.drawMark        = 0;//ふきだし記号表示.
            this.separation      = 7.0;
            this.lineThickness   = 1;
            // Assigned through the property, which only stores the value.
            this.IsAutoOffsetForElectricWire = true;
        }

        /// <summary>
        /// 複製.
        /// </summary>
        public DesignSymbolItemForConvert Clone()
        {
            var clonedItem = new DesignSymbolItemForConvert();
            clonedItem.Copy(this);
            return clonedItem;
        }

        /// <summary>
        /// コピー.
        /// </summary>
        /// <param name="source">コピー元.</param>
        public void Copy(DesignSymbolItemForConvert source)
        {
            itemName      = source.itemName;
            itemID        = source.itemID;
            // A null source ID stays null here, so the RefPartsID getter of the copy falls back to
            // the dummy ID just as the source's does.
            if( source.refPartsID != null )
            {
                refPartsID = source.refPartsID.Clone();
            }
            else
            {
                refPartsID = null;
            }
            if( source.refSymbolID != null )
            {
                refSymbolID = source.refSymbolID.Clone();
            }
            else
            {
                refSymbolID = null;
            }
            if( source.refParametricID != null )
            {
                refParametricID   = source.refParametricID.Clone();
            }
            else
            {
                refParametricID = null;
            }
            if (source.parameters != null )     parameters = source.parameters.Clone();
            else                                parameters = null;
            this.aggregate   = source.aggregate;
            var img = source.image;
            // Image.Clone gives the copy its own bitmap, so disposing either item leaves the
            // other's image usable.
            if( img != null ) this.image = (Image)img.Clone();
            else              this.image = null;
            this.heightType  = source.heightType;
            this.rotateMatrix    = source.rotateMatrix;
            this.folderFullID    = source.folderFullID;
            this.aggregateGroupKey = source.aggregateGroupKey;
            this.aggregateGroup1   = source.aggregateGroup1;
            this.aggregateGroup2   = source.aggregateGroup2;
            this.aggregateGroup3   = source.aggregateGroup3;
            this.isSetTypeNumber   = source.isSetTypeNumber;
            this.typeNumber  = source.typeNumber;
            this.elExtraLength = source.elExtraLength;
            this.elLoadCapacityKW = source.elLoadCapacityKW;
            this.elLoadCapacityVA = source.elLoadCapacityVA;
            // Assigned through the properties, which only store the values, so the effect is the
            // same as assigning the fields.
            this.UseElLoadCapacityW   = source.UseElLoadCapacityW ;
            this.UseElLoadCapacityKVA = source.UseElLoadCapacityKVA;
            this.moveWithWire      = source.moveWithWire;
            this.IsAutoOffsetForElectricWire = source.IsAutoOffsetForElectricWire;
            this.singleBaseScale    = source.singleBaseScale;
            this.addMark            = source.addMark;
            this.widthLocation      = source.widthLocation;
            this.heightLocation     = source.heightLocation;
            this.isNoPrint          = source.isNoPrint;
            this.isDiffuserWithBox  = source.isDiffuserWithBox;
            this.isDiffuserMark     = source.isDiffuserMark;
            this.airDirection       = source.airDirection;
            this.markSize           = source.markSize;
            this.drawMark           = source.drawMark;
            this.separation         = source.separation;
            this.lineThickness      = source.lineThickness;
            this.lp_H_Name          = source.lp_H_Name;
            this.lp_Name1           = source.lp_Name1;
            this.lp_Flux1           = source.lp_Flux1;
            this.lp_N1              = source.lp_N1;
            this.lp_Maint           = source.lp_Maint;
            this.lp_Lamp_Color      = source.lp_Lamp_Color;
            this.lp_Wat             = source.lp_Wat;
            this.lp_Sunpo_D         = source.lp_Sunpo_D;
            this.lp_Sunpo_W         = source.lp_Sunpo_W;
            this.lp_Sunpo_H         = source.lp_Sunpo_H;
            this.lp_Maker           = source.lp_Maker;
            this.lp_ProtectData     = source.lp_ProtectData;
            // Cloned so the copy's utilization factor can be changed without touching the
            // source's.
            if( source.lp_UtilFactor != null ) this.lp_UtilFactor = source.lp_UtilFactor.Clone();
            else                               this.lp_UtilFactor = null;
            this.lp_Key             = source.lp_Key;
            this.attachmentAngle    = source.attachmentAngle;
            if( source.lp_EmergencyLightingData != null ) this.lp_EmergencyLightingData = source.lp_EmergencyLightingData.Clone();
            else                                          this.lp_EmergencyLightingData = null;
        }

        /// <summary>
        /// 保管庫読み込み.
        /// </summary>
        /// <param name="reader">辞書リーダ.</param>
        /// <param name="key">対象キー.</param>
        public void Read( DictionaryReader reader, string key)
        {
            string  strValue = null;
            Object  objValue = null;

            reader.ReadString(key + "Name", ref this.itemName );
            reader.ReadString(key + "ItemID", ref this.itemID );
            reader.ReadString(key + "FolderID",ref this.folderFullID );
            // Cleared so that a leftover value cannot be parsed as the parts ID.
            strValue = null;
            // An absent key or an empty string both leave the reference null.
            if( reader.ReadString( key + "PartsID",  ref strValue ) )
            {
                if (!string.IsNullOrEmpty(strValue)) this.refPartsID = new PartsID(strValue);
                else                    this.refPartsID = null;
            }
            else
            {
                refPartsID = null;
            }
            // Same rule as the parts ID: only a non-empty stored string produces a reference.
            if( reader.ReadString( key + "SymbolID",  ref strValue ) )
            {
                if (!string.IsNullOrEmpty(strValue)) this.refSymbolID = new PartsID(strValue);
                else                    this.refSymbolID = null;
            }
            else
            {
                refSymbolID = null;
            }
            if( reader.ReadString( key + "ParametricID",  ref strValue ) )
            {
                if (!string.IsNullOrEmpty(strValue)) this.refParametricID = new PartsID(strValue);
                else                    this.refParametricID = null;
            }
            else
            {
                refParametricID = null;
            }
            // A new provider is created before reading, so after Read Parameters is never null
            // even if Write skipped a null set.
            this.parameters = new SettingsProvider();
            this.parameters.Read(reader, key + "Param." );

            reader.ReadBoolean(key + "Agg", ref this.aggregate);
            reader.ReadString(key + "Height", ref this.heightType);
            // The text read here is the matrix string Write produced with ToString.
            reader.ReadString(key + "Rotate", ref strValue);
            this.rotateMatrix = Matrix.Parse(strValue);
            // Reset so that a missing image key yields no image.
            objValue = null;
            reader.ReadObject(key + "Image", ref objValue);
            // A stored object that is not an Image leaves the image null.
            this.image = objValue as Image;
            reader.ReadString(key + "AggGroupKey", ref this.aggregateGroupKey);
            reader.ReadString(key + "Agg1", ref this.aggregateGroup1 );
            reader.ReadString(key + "Agg2", ref this.aggregateGroup2);
            reader.ReadString(key + "Agg3", ref this.aggregateGroup3 );
            reader.ReadBoolean( key + "IsSetTypeNumber", ref this.isSetTypeNumber);
            reader.ReadString(key + "TypeNumber", ref this.typeNumber);
            reader.ReadDouble(key + "ElExtraLength", ref this.elExtraLength);
            reader.ReadDouble(key + "ElLoadCapacityKW", ref this.elLoadCapacityKW);
            reader.ReadDouble(key + "ElLoadCapacityVA", ref this.elLoadCapacityVA);
            
            reader.ReadBoolean(key + "UseElLoadCapacityW", ref this.useElLoadCapacityW);
            reader.ReadBoolean(key + "UseElLoadCapacityKVA", ref this.useElLoadCapacityKVA);

            reader.ReadBoolean(key + "MoveWithWire", ref this.moveWithWire);
            reader.ReadBoolean(key + "IsAutoOffsetForElectricWire", ref this.isAutoOffsetForElectricWire);
            reader.ReadDouble(key + "SingleBaseScale", ref this.singleBaseScale);
            reader.ReadBoolean(key + "AddMark", ref this.addMark);
            reader.ReadDouble(key + "WidthLocation", ref this.widthLocation);
            reader.ReadDouble(key + "HeightLocation", ref this.heightLocation);
            reader.ReadBoolean(key + "IsNoPrint", ref this.isNoPrint);
            reader.ReadBoolean(key + "IsDiffuserWithBox", ref this.isDiffuserWithBox);
            reader.ReadBoolean(key + "IsDiffuserMark", ref this.isDiffuserMark);
            // The enum is read back in the form WriteEnum stored it.
            reader.ReadEnum(key + "AirDirection",ref this.airDirection);
            reader.ReadDouble(key + "MarkSize", ref this.markSize );
            reader.ReadInt32(key + "DrawMark", ref this.drawMark);
            reader.ReadDouble(key + "Separation", ref this.separation);
            reader.ReadInt32(key + "LineThickness", ref this.lineThickness);
            reader.ReadString(key + "LP_H_Name", ref this.lp_H_Name);
            reader.ReadString(key + "LP_Name1", ref this.lp_Name1);
            reader.ReadDouble(key + "LP_Flux1", ref this.lp_Flux1);
            reader.ReadInt32(key + "LP_N1", ref this.lp_N1);
            reader.ReadDouble(key + "LP_Maint", ref this.lp_Maint);
            reader.ReadDouble(key + "LP_Lamp_Color", ref this.lp_Lamp_Color);
            reader.ReadDouble(key + "LP_Wat", ref this.lp_Wat);
            reader.ReadDouble(key + "LP_Sunpo_D", ref this.lp_Sunpo_D);
            reader.ReadDouble(key + "LP_Sunpo_W", ref this.lp_Sunpo_W);
            reader.ReadDouble(key + "LP_Sunpo_H", ref this.lp_Sunpo_H);
            reader.ReadString(key + "LP_Maker", ref this.lp_Maker);
            reader.ReadBoolean(key + "LP_ProtectData", ref this.lp_ProtectData);
            reader.ReadString(key + "LP_Key", ref this.lp_Key);
            // Defaults to false, so a missing LP_UtilExists key means no utilization factor.
            bool utilExists = false;
            reader.ReadBoolean(key + "LP_UtilExists", ref utilExists);
            if( utilExists )
            {
                this.lp_UtilFactor = new UtilizationFactor();
                // The factor reads its own values under the "LP_" sub-prefix, matching the prefix
                // Write gives it.
                this.lp_UtilFactor.Read(reader, key + "LP_");
            }
            else
            {
                this.lp_UtilFactor = null;
            }
            reader.ReadDouble(key + "AttachmentAngle", ref this.attachmentAngle);
            // Defaults to 0, so a missing count key still builds a list and reads it; only a
            // stored -1 from Write yields null.
            int emergencyCount = 0;
            reader.ReadInt32(key + "LP_EmergencyLighting.Count", ref emergencyCount);
            // Example: a count of 2 or 0 builds the list, while the -1 Write stores for a null
            // list leaves it null.
            if( emergencyCount >= 0 )
            {
                this.lp_EmergencyLightingData = new EmergencyLightingItemList();
                // The list reads under the "LP_" sub-prefix, the same prefix WriteForConvert uses
                // on the writer side.
                this.lp_EmergencyLightingData.ReadForConvert(reader, key + "LP_");
            }
            else
            {
                this.lp_EmergencyLightingData = null;
            }
        }

        /// <summary>
        /// 保管庫書き出し.
        /// </summary>
        /// <param name="writer">辞書ライタ.</param>
        /// <param name="key">対象キー.</param>
        public void Write(DictionaryWriter writer, string key)
        {
            writer.WriteString( key + "Name", itemName );
            writer.WriteString( key + "ItemID", itemID );
            writer.WriteString(key + "FolderID",folderFullID );
            // The three IDs are written only when set; Read turns a missing key into a null
            // reference, so the round trip keeps null.
            if( refPartsID != null )     writer.WriteString( key + "PartsID", refPartsID.ToString() );
            if( refSymbolID != null )    writer.WriteString( key + "SymbolID", refSymbolID.ToString() );
            if( refParametricID != null )writer.WriteString( key + "ParametricID", refParametricID.ToString() );
            // Skipped for a null parameter set; Read still builds an empty provider in that case.
            if ( parameters != null )    parameters.Write( writer, key + "Param." );

            writer.WriteBoolean(key + "Agg", this.aggregate);
            writer.WriteString( key + "Height", this.heightType );
            // Written as text so Read can restore it through Matrix.Parse.
            writer.WriteString( key + "Rotate", this.rotateMatrix.ToString());
            // Stored as an object; Read casts it back with as Image.
            writer.WriteObject( key + "Image", this.image );
            writer.WriteString( key + "AggGroupKey", this.aggregateGroupKey);
            writer.WriteString( key + "Agg1", this.aggregateGroup1);
            writer.WriteString( key + "Agg2", this.aggregateGroup2);
            writer.WriteString( key + "Agg3", this.aggregateGroup3);
            writer.WriteBoolean( key + "IsSetTypeNumber",  this.isSetTypeNumber);
            writer.WriteString( key + "TypeNumber", this.typeNumber);
            writer.WriteDouble( key + "ElExtraLength", this.elExtraLength);
            writer.WriteDouble( key + "ElLoadCapacityKW", this.elLoadCapacityKW);
            writer.WriteDouble( key + "ElLoadCapacityVA", this.elLoadCapacityVA);
            writer.WriteBoolean(key + "UseElLoadCapacityW", this.useElLoadCapacityW);
            writer.WriteBoolean(key + "UseElLoadCapacityKVA", this.useElLoadCapacityKVA);
            writer.WriteBoolean(key + "MoveWithWire", this.moveWithWire);
            writer.WriteBoolean(key + "IsAutoOffsetForElectricWire", this.isAutoOffsetForElectricWire);
            writer.WriteDouble(key + "SingleBaseScale", this.singleBaseScale);
            writer.WriteBoolean(key + "AddMark", this.addMark);
            writer.WriteDouble(key + "WidthLocation", this.widthLocation);
            writer.WriteDouble(key + "HeightLocation", this.heightLocation);
            writer.WriteBoolean(key + "IsNoPrint", this.isNoPrint);
            writer.WriteBoolean(key + "IsDiffuserWithBox", this.isDiffuserWithBox);
            writer.WriteBoolean(key + "IsDiffuserMark", this.isDiffuserMark);
            // The local copies only pass the field values to the writer.
            var dir = this.airDirection;
            writer.WriteEnum(key + "AirDirection", dir);
            var markSize = this.markSize;
            writer.WriteDouble(key + "MarkSize", markSize);
            var type = this.drawMark;
            writer.WriteInt32(key + "DrawMark", type);
            var separation = this.separation;
            writer.WriteDouble(key + "Separation", separation);
            var lineThickness = this.lineThickness;
            writer.WriteInt32( key + "LineThickness", lineThickness );
            writer.WriteString(key + "LP_H_Name", this.lp_H_Name);
            writer.WriteString(key + "LP_Name1", this.lp_Name1);
            writer.WriteDouble(key + "LP_Flux1", this.lp_Flux1);
            writer.WriteInt32(key + "LP_N1", this.lp_N1);
            writer.WriteDouble(key + "LP_Maint", this.lp_Maint);
            writer.WriteDouble(key + "LP_Lamp_Color", this.lp_Lamp_Color);
            writer.WriteDouble(key + "LP_Wat", this.lp_Wat);
            writer.WriteDouble(key + "LP_Sunpo_D", this.lp_Sunpo_D);
            writer.WriteDouble(key + "LP_Sunpo_W", this.lp_Sunpo_W);
            writer.WriteDouble(key + "LP_Sunpo_H", this.lp_Sunpo_H);
            writer.WriteString(key + "LP_Maker", this.lp_Maker);
            writer.WriteBoolean(key + "LP_ProtectData", this.lp_ProtectData);
            writer.WriteString(key + "LP_Key", this.lp_Key);
            // The existence flag is written before the factor's own keys so Read knows whether to
            // construct one.
            if( this.lp_UtilFactor != null )
            {
                writer.WriteBoolean(key + "LP_UtilExists", true);
                this.lp_UtilFactor.Write(writer, key + "LP_");
            }
            else
            {
                writer.WriteBoolean(key + "LP_UtilExists", false);
            }
            writer.WriteDouble(key + "AttachmentAngle", this.attachmentAngle);
            if( this.lp_EmergencyLightingData != null )
            {
                this.lp_EmergencyLightingData.WriteForConvert(writer, key + "LP_");
            }
            else
            {
                // -1 marks a null list; Read treats any count of 0 or more as a list to read.
                writer.WriteInt32(key + "LP_EmergencyLighting.Count", -1);
            }
        }
        /// <summary>
        /// 指定したDictionaryに、機器設定値を保管する.
        /// </summary>
        public void WriteForConvert( SettingsProvider settings, string key )
        {
            // Written only when set, so a null parts ID produces no RefPartsID key at all.
            if( refPartsID != null )
            {
                settings.set_String( key + "RefPartsID", refPartsID.ToString() );
            }
            if( refParametricID != null )
            {
                settings.set_String( key + "RefParametricID", refParametricID.ToString() );
            }
            if( parameters != null )
            {
                // Each parameter is copied under key + "Param." + its ID, so with an empty key an
                // entry "Flow" becomes "Param.Flow".
                foreach( string id in parameters.Keys)
                {
                    settings.SetValue(key + "Param." + id,  parameters[ id ] );
                }
            }
            settings.set_Boolean( key + "Aggregate", aggregate );
            settings.set_String( key + "HeightType",  heightType );
            settings.set_String( key + "DefaultMatrix", rotateMatrix.ToString() );
            settings.set_String( key + "AggregateGroupKey", aggregateGroupKey );
            settings.set_String( key + "AggregateGroup1", aggregateGroup1 );
            settings.set_String( key + "AggregateGroup2", aggregateGroup2 );
            settings.set_String( key + "AggregateGroup3", aggregateGroup3 );
            settings.set_Boolean( key+"IsSetTypeNumber", this.isSetTypeNumber );
            settings.set_String(key + "TypeNumber", typeNumber);
            settings.set_Double(key + "ElExtraLength", elExtraLength);
            settings.set_Double(key + "ElLoadCapacityKW", elLoadCapacityKW);
            settings.set_Double(key + "ElLoadCapacityVA", elLoadCapacityVA);
            settings.set_Boolean(key + "UseElLoadCapacityW", useElLoadCapacityW);
            settings.set_Boolean(key + "UseElLoadCapacityKVA", useElLoadCapacityKVA);
            settings.set_Boolean( key + "MoveWithWire", moveWithWire );
            settings.set_Boolean( key + "IsAutoOffsetForElectricWire", this.isAutoOffsetForElectricWire);
            settings.set_Double( key + "SingleBaseScale", this.singleBaseScale );
            // With no parts ID, neither the note settings nor the diffuser box flag are written.
            if( refPartsID != null)
            {
                // The note position and print flags apply only to damper, VAV and CAV parts.
                if( refPartsID.IsDamper() || refPartsID.IsVAV() || refPartsID.IsCAV() )
                {
                    settings.set_Boolean( key + "IsAddNote", addMark );
                    settings.set_Double( key + "NotePositionX", widthLocation );
                    settings.set_Double( key + "NotePositionY", heightLocation );
                    settings.set_Boolean( key + "IsNoteNoPrint" ,isNoPrint);
                }
                // Checked separately, so a parts ID matching both tests writes both groups.
                if( refPartsID.IsDiffuser() )
                {
                    settings.set_Boolean(key + "IsDiffuserWithBox", isDiffuserWithBox);
                }
            }
            // The diffuser-mark settings are written for every item, whatever its parts ID.
            settings.set_Boolean( key + "IsDiffuserMark", isDiffuserMark );
            var sdm_dir = airDirection;
            // The enum value is stored as is through SetValue rather than as text.
            settings.SetValue( key + "DiffuserMarkAirDirection", sdm_dir );
            var sdm_size = markSize;
            settings.set_Double(key + "DiffuserMarkSize", sdm_size);
            var sdm_type = drawMark;
            settings.set_Int32(key + "DiffuserMarkType", sdm_type);
            var sdm_separation = separation;
            settings.set_Double(key + "DiffuserMarkSeparation", sdm_separation);
            var sdm_line_th = lineThickness;
            settings.set_Int32(key + "DiffuserMarkLineThickness", sdm_line_th);
            // Exact, case-sensitive comparison: "luminaire" or the default "Etc" skips the whole
            // Lp_ block.
            if( aggregateGroupKey == "Luminaire" )
            {
                settings.set_String(key + "Lp_H_Name", lp_H_Name);
                settings.set_String(key + "Lp_Name1", lp_Name1);
                settings.set_Double(key + "Lp_Flux1", lp_Flux1);
                settings.set_Int32(key + "Lp_N1", lp_N1);
                settings.set_Double(key + "Lp_Maint", lp_Maint);
                settings.set_Double(key + "Lp_Lamp_Color", lp_Lamp_Color);
                settings.set_Double(key + "Lp_Wat", lp_Wat);
                settings.set_Double(key + "Lp_Sunpo_D", lp_Sunpo_D);
                settings.set_Double(key + "Lp_Sunpo_W", lp_Sunpo_W);
                settings.set_Double(key + "Lp_Sunpo_H", lp_Sunpo_H);
                settings.set_String(key + "Lp_Maker", lp_Maker);
                settings.set_Boolean(key + "Lp_ProtectData", lp_ProtectData);
                settings.set_String(key + "Lp_Key", lp_Key);
                if( lp_UtilFactor != null )
                {
                    // The factor writes its own keys under the "Lp_" sub-prefix.
                    lp_UtilFactor.Write(settings, key + "Lp_");
                }
                settings.set_Double(key + "AttachmentAngle", attachmentAngle);
                if( lp_EmergencyLightingData != null )
                {
                    // Only the list's own writer decides which keys appear; a null list adds none
                    // here.
                    lp_EmergencyLightingData.WriteForDesignSymbol(settings, key + "Lp_");
                }
            }
        }

        /// <summary>
        /// プレビュー画像削除.
        /// </summary>
        public void DeleteImage()
        {
            var img = this.image;
            if (img != null)
            {
                img.Dispose();
                this.image = null;
            }
        }

        /// <summary>
        /// Maps the two flags onto DrawMark: balloon with mark gives 0, balloon without mark 1, no
        /// balloon with mark 2, neither 3.
        /// </summary>
        public void SetDiffuserDrawMark(  bool isBalloon,  bool isDrawMark)
        {
            //吹出し口記号を使用する場合
            if(isBalloon == true )
            {
                if( isDrawMark == true)
                {
                    this.DrawMark = 0;
                }
                else
                {
                    this.DrawMark = 1;
                }
            }
            else
            {
                if(isDrawMark==true)
                {
                    this.DrawMark = 2;
                }
                else
                {
                    this.DrawMark = 3;
                }
            }
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Prefix test on the original sheet ID against two fixed prefixes; a null sheetID throws.
        /// </summary>
        private static bool IsOldSystemDesingSymbolID( string sheetID )
        {
            if(sheetID.StartsWith( "2-07-03" )||
               sheetID.StartsWith( "2-07-05" ))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 利用可能な新規記号を作成.
        /// </summary>
        /// <param name="partsSheetsDst">変換先.</param>
        /// <param name="partsSheetsSrc">参照元.</param>
        /// <param name="isSystemSymbol">システム記号を対象とするかどうか.</param>
        /// <returns>新規記号.</returns>
        public PartsItem CreateConvertedSymbolPartsItem( PartsSheets partsSheetsDst, PartsSheets partsSheetsSrc, bool isSystemSymbol )
        {
            PartsItem   resultItem;
            DesignSymbolConvertTable.SheetItem converSheetItem=null;

            // With a symbol reference, the source symbol is copied; without one, an empty user
            // symbol is created.
            if( RefSymbolID != null )
            {
                string      convertName = null;
                var refItem = partsSheetsSrc.GetPartsItem( RefSymbolID );
                // A missing source symbol ends the conversion with no symbol created in the
                // destination.
                if( refItem == null ) return null;
                refItem.ParentSheet.SetCacheData( true );

                // システム記号の場合は、変換元に用意したIDを使用する.
                // 変更元がない場合はとりあえずコンバートIDに変換.
                if( isSystemSymbol && IsOldSystemDesingSymbolID( RefSymbolID.SheetID_Original ) )
                {
                    // The lookup uses PartsFullID, so both the folder ID and ItemID must be set
                    // for a match.
                    converSheetItem = ValleLia.Application.DesignSymbolConvertTable.GetSheetIDByItemKey( PartsFullID );

                }
                // With no table entry, the new sheet ID is the source sheet ID with "symbol_"
                // removed.
                if( converSheetItem == null )
                {
                    // ConvertFromPartsXXX の形式とする.
                    convertName = "ConvertFrom2021";
                    // Example: source sheet "symbol_ABC" gives "ABC"; Replace removes every
                    // occurrence, not just a leading one.
                    converSheetItem = new DesignSymbolConvertTable.SheetItem( refItem.SheetID.Replace( "symbol_", "" ), convertName );
                }
                // This clash check also covers a table-supplied ID, so any ID already present in
                // the destination is replaced by a new GUID.
                if( partsSheetsDst.ContainsSheet( converSheetItem.SheetID ) )
                {
                    // ConvertFromPartsXXX の形式とする.
                    convertName = "ConvertFrom2021";
                    converSheetItem = new DesignSymbolConvertTable.SheetItem( GUID.NewID, convertName );
                }
                resultItem = partsSheetsDst.CreateUserDesignSymbol( converSheetItem.SheetID, null );
                // The revision comes from the chosen SheetItem, whether it came from the table or
                // was built here.
                resultItem.ParentSheet.SheetRevisionID = converSheetItem.RevisionID;

                // The item's own settings are written as properties before the source symbol's
                // property data is applied.
                SetConvertDesignSymbolInfos( resultItem );

                resultItem.PropertyDatasReferrer.SetDatas( refItem.PropertyDatasReferrer );
                // パーツをすべて複製.
                foreach( var partID in refItem.Parts.Keys )
                {
                    // Each part is cloned so the new symbol shares no part objects with the source
                    // symbol.
                    resultItem.Parts[ partID ] = refItem.Parts[ partID ].Clone();
                }
            }
            else
            {
                // システム記号の場合は、変更元すでに使用されている場合は新規IDとする,
                // 部品ID起点の場合,変更元がない場合は新規IDのパーツ記号とする.
                converSheetItem = null;
                // Only system conversions look up the table; otherwise a new GUID is always used.
                if( isSystemSymbol)
                {
                    converSheetItem = ValleLia.Application.DesignSymbolConvertTable.GetSheetIDByItemKey( PartsFullID );
                }
                // A missing entry and an ID already present in the destination both lead to a
                // fresh GUID.
                if(converSheetItem == null ||  partsSheetsDst.ContainsSheet( converSheetItem.SheetID ) )
                {
                    // ConvertFromPartsXXX の形式とする.
                    var convertName = "ConvertFrom2021";
                    converSheetItem = new DesignSymbolConvertTable.SheetItem( GUID.NewID, convertName );
                }

                resultItem = partsSheetsDst.CreateUserDesignSymbol( converSheetItem.SheetID, null );
                resultItem.ParentSheet.SheetRevisionID = converSheetItem.RevisionID;
                SetConvertDesignSymbolInfos( resultItem );
            }

            // パーツ記号のプロパティ情報に、機器項目情報を登録する.
            if( !resultItem.ContainsProperty( "記号縮尺" ) )
            {
                resultItem.PropertyDatasReferrer.SetData( "記号縮尺", "用紙", "", PartsDataTypes.blod_Fix );
            }

            // パーツシートはパーツアイテムだけの情報としたいので、他のアイテムを削除する.
            var convertedSheet = resultItem.ParentSheet.Clone();
            convertedSheet.Clear();
            // The parent folder clone is the only folder added before the cleanup loop runs.
            convertedSheet.Add( resultItem.ParentFolder.Clone() );
            foreach( var folderID in convertedSheet.FolderIDs )
            {
                var destFolder = convertedSheet.GetPartsFolder( folderID );
                // Every folder of the cloned sheet is emptied and then given only resultItem, so
                // the returned item is the one stored.
                destFolder.Clear();
                destFolder.Add( resultItem );
            }

            // Remove before Add replaces the sheet under the same ID instead of adding a
            // duplicate.
            partsSheetsDst.Remove( convertedSheet.SheetID );
            partsSheetsDst.Add( convertedSheet );
            return( resultItem );
        }

        /// <summary>
        /// 変換された記号アイテム情報をセットする.
        /// </summary>
        /// <param name="partsItem"></param>
        private void SetConvertDesignSymbolInfos( PartsItem partsItem )
        {
            partsItem.ItemName = this.itemName;

            // 機器の属性情報を記号の属性に登録する.
            var propData = partsItem.GetPropertyDatas();
            // A symbol with no property data gets a new empty set, so the loop below always has a
            // target.
            if( propData == null ) propData = new PartsDatas();

            SettingsProvider dictionary = new SettingsProvider();
            // The empty key makes the property names bare, for example "Aggregate" or
            // "Param.Flow".
            WriteForConvert( dictionary, "" );

            foreach( var key in dictionary.Keys )
            {
                propData.SetData( key, dictionary[ key ], null, PartsDataTypes.blod_Fix );
            }
            // The filled set is assigned back, since entries added to a newly created set would
            // otherwise be lost.
            partsItem.PropertyDatasReferrer.SetDatas( propData );
        }
        #endregion

        #region IDisposable Support
        /// <summary>
        /// Disposes the image but leaves the field set, unlike DeleteImage.
        /// </summary>
        private void DisposeImage()
        {
            var img = this.image;
            if (img != null)
            {
                img.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Only the disposing path releases the image; a false argument does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeImage();
            }
        }

        /// <summary>
        /// Releases the image and skips finalization for this object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        
        #endregion
        /// <summary>
        /// Diffuser air direction, read and written through ReadEnum and WriteEnum, and passed to
        /// symbol properties as DiffuserMarkAirDirection; None is the default.
        /// </summary>
        public enum AirDirection
        {
            None,
            WholeAim,
            Top2Direction,
            Bottom2Direction,
            Right2Direction,
            Left2Direction,
            Top1Direction,
            Bottom1Direction,
            Right1Direction,
            Left1Direction
        }
    }    
}
