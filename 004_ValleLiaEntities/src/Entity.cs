/*
 * Defines the abstract base for entities kept in a drawing database, as one part of a partial
 * class built on DbEntity. The layer, group, attribute and aggregate fields are written only
 * through setters that call Backup before a real change. Pen, width and pattern values resolve in
 * a fixed order: the entity's own value first, then the layer, then print-design overrides that
 * produce the notes shown to the user. Custom, calculated, expression, combination, zone and
 * external properties are read and written through get_/set_ pairs, each getter checking
 * definitions held by the database or Application. Heights are converted between absolute Z and
 * floor-relative values through FloorHeightSetting.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Tools.NumericalExpressions;
using Point = ValleLia.Math.Point;
using StringCollection = ValleLia.Tools.StringCollection;
using Document = ValleLia.Databases.Document;

namespace ValleLia.Entities
{
	[ Serializable ]
	public abstract partial class Entity : DbEntity
	{
		//-------- メンバ変数 --------
		private uint layerID;
		private uint groupID;
		private uint moduleID;

		private ModuleData moduleData;
		private bool editingModule;

		/// <summary>
		/// Bit flags for the entity. Only bit 1 (frontDraw) is used in this part, and it is read
		/// and written through FrontDraw.
		/// </summary>
		private byte attribute;
		private const byte frontDraw = 1;  // 最前面に描画する

		private bool nonAggregate;

		private IfcInformation ifcInformation;
		private HyperLinks hyperLinks = null;
		private ImageProperties imageProperties = null;
		private CustomProperties customProperties = null;
		private ExternalProperties externalProperties = null;

		/// <summary>
		/// Zone values keyed by category. set_ZoneProperty sets this back to null when the last
		/// entry is removed, so null and empty both mean no zones.
		/// </summary>
		private ZoneProperties zoneProperties = null;
		private SearchPanelConditionInfo searchPanelConditionInfo = null;

		private ImportFileTypes importFileType;

        protected string baseFloor;

		/// <summary>
		/// Derived types own the stored position. The height properties below read it, change Z and
		/// assign the whole point back through this setter.
		/// </summary>
		public abstract Point BasePoint { get; set; }

		//-------- コンストラクタ --------
    /// <summary>
		/// Entity クラスの新しいインスタンスを初期化します。
		/// </summary>
		public Entity()
		{
		}

		#region properties
		/// <summary>
		/// Backup runs only when the value really changes, and before the field is written, so it
		/// still sees the old layer. Assigning the current value again does nothing.
		/// </summary>
		public override uint LayerID {
			set {
				if ( layerID!=value ) {
					Backup();
					layerID = value;
				}
			}
			get { return layerID; } 
		}

		//------ groupID ------
		public uint GroupID {
			set {
				if ( groupID!=value ) {
					Backup();
					groupID = value;
				}
			}
			get { return groupID; } 
		}
		//------ Attribute ------
		public byte Attribute {
			set {
				if ( attribute != value ) {
					Backup();
					attribute = value;
				}
			}
			get { 
				return attribute; 
			}
		}
		//------ FrontDraw ------
		public bool FrontDraw {
			set {
				if ( value ) {
					// Goes through the Attribute setter rather than the field, so Backup runs only
					// if the bit actually flips. For example, 0x06 becomes 0x07 when set to true,
					// and is left alone when set to false.
					Attribute |= frontDraw;
				} else {
					// ~frontDraw is the int constant -2. It needs an unchecked cast to become the
					// byte 0xFE mask, or the constant conversion would not compile.
					Attribute &= unchecked((byte) ~frontDraw);
				}
			}
			get { 
				return (( Attribute & frontDraw )!=0);
			}
		}
		//------ NonAggregate ------
		public virtual bool NonAggregate {
			set {
				if ( nonAggregate != value ) {
					Backup();
					nonAggregate = value;
				}
			}
			get { 
				return nonAggregate; 
			}
		}
		//------ NonAggregateOption ------
		public virtual bool NonAggregateOption {
			// The base class ignores writes and always reports false. Because the member is
			// virtual, derived types can give it real storage.
			set {
			}
			get { 
				return false; 
			}
		}
		//------ EnableAggregate ------
		public virtual bool EnableAggregate {
			get { 
				return false; 
			}
		}
		//------ UsedBaseFloor ------
		public virtual bool UsedBaseFloor {
			get { 
				return false;
			}
		}
		//------ HeightFromBaseFloor ------
		public virtual double HeightFromBaseFloor{
			get { 
				double revice;
				Point basePoint = BasePoint;

				// Converts the absolute Z of BasePoint into a height measured from BaseFloor,
				// using the floor height table.
				revice = this.FloorHeightSetting.GetReviceHeightFromFloor(basePoint.Z, this.BaseFloor);

				GC.KeepAlive(this);
				return revice;
			}
			set {
				// If the base floor is not found, the new value is used as an absolute Z. When
				// GetFloorLevel finds the floor (result other than -1), it fills baseHeight and
				// the value is added on top. For example, a floor at 3000 and a value of 500 give
				// Z = 3500.
				double baseHeight = 0; // 設定階の高さ
				// Compares against the floor-relative getter, so a no-op write never reaches the
				// BasePoint setter.
				if ( HeightFromBaseFloor != value ) {
					Point basePoint = BasePoint;
					basePoint.Z = value;

					if( this.FloorHeightSetting.GetFloorLevel( this.BaseFloor, ref baseHeight) != -1 ) {
						basePoint.Z = baseHeight + value;
					}
					// The edited local point is handed back through the BasePoint setter, which is
					// where the derived type stores position.
					BasePoint = basePoint;
				}
			}
		}
		//------ HeightFromZero ------
		public virtual double HeightFromZero{
			get { 
				Point basePoint = BasePoint;
				return basePoint.Z;
			}
			set {
				// Same pattern as HeightFromBaseFloor, but Z is taken as absolute with no floor
				// offset.
				if ( HeightFromZero != value ) {
					Point basePoint = BasePoint;
					basePoint.Z = value;
					BasePoint = basePoint;
				}
			}
		}
		//------ CheckFloorRange ------
		public virtual bool CheckFloorRange {
			get { 
				return false;
			}
		}
		//------ PenColor ------
		public virtual short PenColor {
			// Zero from these base defaults means "not set". EntityPenColor, EntityPenWidth and
			// EntityPenPattern treat 0 as a signal to fall back to the layer value.
			set { }
			get { 
				return 0;
			}
		}
		//------ PenWidth ------
		public virtual short PenWidth {
			set { }
			get { 
				return 0;
			}
		}
		//------ PenPattern ------
		public virtual short PenPattern {
			set { }
			get { 
				return 0;
			}
		}
		//------ HatchStyle ------
		public virtual short HatchStyle {
			set { }
			get { 
				return 0; 
			}
		}
		//------ HatchStyleType ------
		public virtual short HatchStyleType {
			set { }
			get { 
				return 0; 
			}
		}
		//------ HatchPitch ------
		public virtual float HatchPitch {
			set { }
			get { 
				return 0.0f;
			}
		}
		//------ HatchWidth ------
		public virtual short HatchWidth {
			set { }
			get { 
				return 0;
			}
		}
		//------ Paint ------
		public virtual PaintFlags Paint {
			set { }
			get { return 0; }
		}
		//------ AlwaysPaint ------
		public virtual bool AlwaysPaint {
			set { }
			get { 
				return false;
			}
		}
		//------ CGColor ------
		public virtual uint CGColor {
			set { }
			get { return 0; }
		}
		//-- UseOneByLayer --
		public virtual bool UseSingleByLayer {
			get {
				return false;
			}
		}
		//------ LayerDivision ------
		public string LayerDivision {
			get { 
				string groupName;

				// An entity of this drawing looks up its layer division with index 0 in its own
				// document. An external entity asks the parent database's document, keyed by its
				// ExternalID. A null group name becomes an empty string.
				if( IsExternal == false) {
					groupName = ((Document)this.Database.Document).GetLayerDivisionGroupName(0, layerID);
				} else{
					groupName = ((Document)this.Database.ParentDatabase.Document).GetLayerDivisionGroupName(this.ExternalID, layerID);
				}

				if( groupName == null ) {
					GC.KeepAlive(this);
					return string.Empty;
				}

				return groupName; 
			}
		}
		//------ LayerPenColor ------
		public short LayerPenColor {
			get {
				Layer layer;

				// Every Layer* pen property returns 0 when layerID matches no layer, the same
				// value that means "not set" elsewhere.
				layer = FindLayer(layerID);
				if ( layer == null )
					return 0;

				return layer.PenColor; 
			}
		}
		//------ LayerPenWidth ------
		public short LayerPenWidth {
			get {
				Layer layer;
				short s;

				layer = FindLayer(layerID);
				if ( layer == null )
					return 0;

				// Only entities with UseSingleByLayer set prefer the layer's single pen width, and
				// only when it is positive. For example, SinglePenWidth 0 with PenWidth 3 gives 3.
				if ( this.UseSingleByLayer == true ) {
					s = layer.SinglePenWidth;
					if ( s > 0 )
						return s;
				}
				return layer.PenWidth; 
			}
		}
		//------ LayerPenPattern ------
		public short LayerPenPattern {
			get {
				Layer layer;
				short s;

				layer = FindLayer(layerID);
				if ( layer == null )
					return 0;

				// Same fallback as LayerPenWidth: a positive single pattern wins only when
				// UseSingleByLayer is set.
				if ( this.UseSingleByLayer == true ) {
					s = layer.SinglePenPattern;
					if ( s > 0 )
						return s;
				}
				return layer.PenPattern; 
			}
		}

		//------ LayerSinglePenWidth ------
		public short LayerSinglePenWidth {
			get {
				Layer layer;
				short s;

				layer = FindLayer(layerID);
				if ( layer == null )
					return 0;

				// Unlike LayerPenWidth, this prefers the single width whatever UseSingleByLayer
				// says, and falls back to PenWidth when the single width is 0 or negative.
				s = layer.SinglePenWidth;
				if ( s > 0 )
					return s;
				return layer.PenWidth; 
			}
		}
		//------ LayerSinglePenPattern ------
		public short LayerSinglePenPattern {
			get {
				Layer layer;
				short s;

				layer = FindLayer(layerID);
				if ( layer == null )
					return 0;

				s = layer.SinglePenPattern;
				if ( s > 0 )
					return s;
				return layer.PenPattern; 
			}
		}

		//------ LayerCGColor ------
		public uint LayerCGColor {
			get {
				Layer layer;
				uint layerCGColor;
				uint cgcolor;
				int penColorIndex;

				layer = FindLayer(layerID);
				if ( layer == null )
					return 0;

				cgcolor = layer.CGColor;
				// A layer CGColor of 0 means the layer has none of its own. The color is then
				// taken from the shading palette at the layer's pen color index. If that index is
				// not valid, palette entry 1 is used.
				if( cgcolor == 0 ) {
						
					penColorIndex = layer.PenColor;

					if( Application.ColorSettings.ShadingColors.IsEnableIndex(penColorIndex) == true ) {
						penColorIndex = layer.PenColor;
						// ToArgb returns an int. Casting it to uint keeps the same bits, so an
						// opaque color has 0xFF in the top byte.
						layerCGColor =  (uint)Application.ColorSettings.ShadingColors[ penColorIndex ].Color.ToArgb();
					}else{
						layerCGColor = (uint)Application.ColorSettings.ShadingColors[ 1 ].Color.ToArgb();	// デフォルトの色
					}		
				}else{
					layerCGColor = cgcolor; 
				}

				GC.KeepAlive(this);
				return layerCGColor; 
			}
		}
		//------ LayerOpacity ------
		public short LayerOpacity {
			get { 
				short opacity;

				// The local shadows the field. Opacity comes straight from the database by layer
				// ID, not through FindLayer, so there is no fallback for a missing layer here.
				uint layerID = this.layerID;
				opacity = this.Database.GetLayerOpacity(layerID);

				GC.KeepAlive(this);

				return opacity;
			}
		}
		//------ LayerGroupOpacity ------
		public short LayerGroupOpacity {
			get { 
				Layer layer;
				short opacity;

				layer = FindLayer(layerID);
				// Returns -2 when the entity's layer cannot be found. Otherwise the opacity of the
				// layer's group is looked up by group name.
				if ( layer == null )
					return -2;

				opacity = GetLayerGroupOpacity(layer.GroupName);

				GC.KeepAlive(this);

				return opacity;
			}
		}
		//------ EntityPenColor ------
		public virtual short EntityPenColor {
			get { 
				short penColor;

				// An entity-level value of 0 defers to the layer, so a color set on the entity
				// always wins over the layer's color.
				penColor = this.PenColor;

				if ( penColor == 0 )
					penColor = this.LayerPenColor;

				return penColor; 
			}
		}
		//------ EntityPenWidth ------
		public virtual short EntityPenWidth {
			get { 
				short penWidth;

				penWidth = this.PenWidth;

				if ( penWidth == 0 )
					penWidth = this.LayerPenWidth;

				return penWidth; 
			}
		}
		//------ EntityPenPattern ------
		public virtual short EntityPenPattern {
			get { 
				short penPattern;

				penPattern = this.PenPattern;

				if ( penPattern == 0 )
					penPattern = this.LayerPenPattern;

				return penPattern; 
			}
		}
		//------ PrintDesignMsgOfOverridePenColor ------
		public string PrintDesignMsgOfOverridePenColor {
			get { 
				string msg = string.Empty;
				PrintDesignEx printdesignEx;
				IDrawingSurface surface;

				// Every print-design note needs the current drawing surface. Without one the note
				// is empty.
				surface = GetCurrentDrawingSurface();
				if ( surface == null )
					return msg;

				printdesignEx = new PrintDesignEx();

				// GetPrintDesign fills printdesignEx with the print design that applies to this
				// layer on this surface.
				this.Database.GetPrintDesign(this.LayerID, surface, printdesignEx);
				// A positive override value produces a note. The matching ...OfViewport flag picks
				// between the text saying the view design overrides it and the text saying the
				// layout design does. A value of 0 or less leaves the message empty.
				if( printdesignEx.OverridePenColor > 0){
					if( printdesignEx.OverridePenColorOfViewport == true){
						msg = "※ビュー用デザインで上書きされています";
					}else{
						msg = "※レイアウト用デザインで上書きされています";
					}
				}

				GC.KeepAlive(this);
				return msg; 
			}
		}
		//------ PrintDesignMsgOfOverridePenWidth ------
		public string PrintDesignMsgOfOverridePenWidth {
			get { 
				string msg = string.Empty;
				PrintDesignEx printdesignEx;
				IDrawingSurface surface;

				surface = GetCurrentDrawingSurface();
				if ( surface == null )
					return msg;

				printdesignEx = new PrintDesignEx();

				this.Database.GetPrintDesign(this.LayerID, surface, printdesignEx);
				if( printdesignEx.OverridePenWidth > 0){
					if( printdesignEx.OverridePenWidthOfViewport == true){
						msg = "※ビュー用デザインで上書きされています";
					}else{
						msg = "※レイアウト用デザインで上書きされています";
					}
				}

				GC.KeepAlive(this);
				return msg; 
			}
		}
		//------ PrintDesignMsgOfOverridePenPattern ------
		public string PrintDesignMsgOfOverridePenPattern {
			get { 
				string msg = string.Empty;
				PrintDesignEx printdesignEx;
				IDrawingSurface surface;

				surface = GetCurrentDrawingSurface();
				if ( surface == null )
					return msg;

				printdesignEx = new PrintDesignEx();

				this.Database.GetPrintDesign(this.LayerID, surface, printdesignEx);
				if( printdesignEx.OverridePenPattern > 0){
					if( printdesignEx.OverridePenPatternOfViewport == true){
						msg = "※ビュー用デザインで上書きされています";
					}else{
						msg = "※レイアウト用デザインで上書きされています";
					}
				}

				GC.KeepAlive(this);
				return msg; 
			}
		}
		//------ PrintDesignMsgOfOverrideSinglePenWidth ------
		public string PrintDesignMsgOfOverrideSinglePenWidth {
			get { 
				string msg = string.Empty;
				PrintDesignEx printdesignEx;
				IDrawingSurface surface;

				surface = GetCurrentDrawingSurface();
				if ( surface == null )
					return msg;

				printdesignEx = new PrintDesignEx();

				this.Database.GetPrintDesign(this.LayerID, surface, printdesignEx);
				if( printdesignEx.OverrideSinglePenWidth > 0){
					if( printdesignEx.OverrideSinglePenWidthOfViewport == true){
						msg = "※ビュー用デザインで上書きされています";
					}else{
						msg = "※レイアウト用デザインで上書きされています";
					}
				}

				GC.KeepAlive(this);
				return msg; 
			}
		}
		//------ PrintDesignMsgOfOverrideSinglePenPattern ------
		public string PrintDesignMsgOfOverrideSinglePenPattern {
			get { 
				string msg = string.Empty;
				PrintDesignEx printdesignEx;
				IDrawingSurface surface;

				surface = GetCurrentDrawingSurface();
				if ( surface == null )
					return msg;

				printdesignEx = new PrintDesignEx();

				this.Database.GetPrintDesign(this.LayerID, surface, printdesignEx);
				if( printdesignEx.OverrideSinglePenPattern > 0){
					if( printdesignEx.OverrideSinglePenPatternOfViewport == true){
						msg = "※ビュー用デザインで上書きされています";
					}else{
						msg = "※レイアウト用デザインで上書きされています";
					}
				}

				GC.KeepAlive(this);
				return msg; 
			}
		}
		//------ PrintDesignMsgOfLayerPenColor ------
		public string PrintDesignMsgOfLayerPenColor {
			get { 
				string msg = string.Empty;
				PrintDesignEx printdesignEx;
				IDrawingSurface surface;

				surface = GetCurrentDrawingSurface();
				if ( surface == null )
					return msg;

				printdesignEx = new PrintDesignEx();

				this.Database.GetPrintDesign(this.LayerID, surface, printdesignEx);
				// The cast reads PenColor as declared on PrintDesign, the layer-level value, as
				// opposed to the Override* members used by the notes above.
				if( ((PrintDesign)printdesignEx).PenColor > 0){
					if( printdesignEx.PenColorOfViewport == true){
						msg = "※ビュー用デザインで上書きされています";
					}else{
						msg = "※レイアウト用デザインで上書きされています";
					}
				}

				GC.KeepAlive(this);
				return msg; 
			}
		}
		//------ PrintDesignMsgOfLayerPenWidth ------
		public string PrintDesignMsgOfLayerPenWidth {
			get { 
				string msg = string.Empty;
				PrintDesignEx printdesignEx;
				IDrawingSurface surface;

				surface = GetCurrentDrawingSurface();
				if ( surface == null )
					return msg;

				printdesignEx = new PrintDesignEx();

				this.Database.GetPrintDesign(this.LayerID, surface, printdesignEx);
				if( ((PrintDesign)printdesignEx).PenWidth > 0){
					if( printdesignEx.PenWidthOfViewport == true){
						msg = "※ビュー用デザインで上書きされています";
					}else{
						msg = "※レイアウト用デザインで上書きされています";
					}
				}

				GC.KeepAlive(this);
				return msg; 
			}
		}
		//------ PrintDesignMsgOfLayerPenPattern ------
		public string PrintDesignMsgOfLayerPenPattern {
			get { 
				string msg = string.Empty;
				PrintDesignEx printdesignEx;
				IDrawingSurface surface;

				surface = GetCurrentDrawingSurface();
				if ( surface == null )
					return msg;

				printdesignEx = new PrintDesignEx();

				this.Database.GetPrintDesign(this.LayerID, surface, printdesignEx);
				if( ((PrintDesign)printdesignEx).PenPattern > 0){
					if( printdesignEx.PenPatternOfViewport == true){
						msg = "※ビュー用デザインで上書きされています";
					}else{
						msg = "※レイアウト用デザインで上書きされています";
					}
				}

				GC.KeepAlive(this);
				return msg; 
			}
		}
		//------ PrintDesignMsgOfLayerSinglePenWidth ------
		public string PrintDesignMsgOfLayerSinglePenWidth {
			get { 
				string msg = string.Empty;
				PrintDesignEx printdesignEx;
				IDrawingSurface surface;

				surface = GetCurrentDrawingSurface();
				if ( surface == null )
					return msg;

				printdesignEx = new PrintDesignEx();

				this.Database.GetPrintDesign(this.LayerID, surface, printdesignEx);
				if( ((PrintDesign)printdesignEx).SinglePenWidth > 0){
					if( printdesignEx.SinglePenWidthOfViewport == true){
						msg = "※ビュー用デザインで上書きされています";
					}else{
						msg = "※レイアウト用デザインで上書きされています";
					}
				}

				GC.KeepAlive(this);
				return msg; 
			}
		}
		//------ PrintDesignMsgOfLayerSinglePenPattern ------
		public string PrintDesignMsgOfLayerSinglePenPattern {
			get { 
				string msg = string.Empty;
				PrintDesignEx printdesignEx;
				IDrawingSurface surface;

				surface = GetCurrentDrawingSurface();
				if ( surface == null )
					return msg;

				printdesignEx = new PrintDesignEx();

				this.Database.GetPrintDesign(this.LayerID, surface, printdesignEx);
				if( ((PrintDesign)printdesignEx).SinglePenPattern > 0){
					if( printdesignEx.SinglePenPatternOfViewport == true){
						msg = "※ビュー用デザインで上書きされています";
					}else{
						msg = "※レイアウト用デザインで上書きされています";
					}
				}

				GC.KeepAlive(this);
				return msg; 
			}
		}

		//------ PrintDesignMsgOfEntityPenColor ------
		public virtual string PrintDesignMsgOfEntityPenColor {
			get { 
				// A pen color of exactly 999 gives no note. Any other nonzero value means the
				// entity sets its own color, so the override note applies. A value of 0 means the
				// layer's note applies.
				if( this.PenColor == 999)
					return string.Empty;

				if ( this.PenColor != 0 )
					return this.PrintDesignMsgOfOverridePenColor;

				return this.PrintDesignMsgOfLayerPenColor;
			}
		}
		//------ PrintDesignMsgOfEntityPenWidth ------
		public virtual string PrintDesignMsgOfEntityPenWidth {
			get { 
				// Same choice as PrintDesignMsgOfEntityPenColor, without the 999 case.
				if ( this.PenWidth != 0 )
					return this.PrintDesignMsgOfOverridePenWidth;

				return this.PrintDesignMsgOfLayerPenWidth;
			}
		}
		//------ PrintDesignMsgOfEntityPenPattern ------
		public virtual string PrintDesignMsgOfEntityPenPattern {
			get { 
				if ( this.PenPattern != 0 )
					return this.PrintDesignMsgOfOverridePenPattern;

				return this.PrintDesignMsgOfLayerPenPattern;
			}
		}
		//------ EnableCustomProperty ------
		public virtual bool EnableCustomProperty {
			get {
				return true;
			}
		}
		//------ EnableZoneProperty ------
		public virtual bool EnableZoneProperty {
			get {
				return false;
			}
		}
		//------ EnableEntityTreeProperty ------
		public virtual bool EnableEntityTreeProperty {
			get {
				EntityInfo info;

				// Whether the entity tree property is offered comes from the entity type's
				// registered info. An unregistered type gives false.
				info = Application.EntityInfos[this.EntityType];
				if( info == null ) {
					GC.KeepAlive(this);
					return false;
				}

				return info.CovepelreBexTree;
			}
		}
		//------ EnableEntityFireCompartment ------
		public virtual bool EnableEntityFireCompartment {
			get{
				IfcInformation ifcInformation;

				// Wall and floor entity types qualify by name alone. Other types qualify only if
				// their IFC class, in its latest version, is a wall, standard-case wall or slab.
				if( "Architecture.AWall.AWall" == this.EntityType ||
					"Architecture.AFloor.AFloor" == this.EntityType ) {
						GC.KeepAlive(this);	
					return true;
				}

				ifcInformation = this.GetIfcInformation();
				if( ifcInformation == null ) 
					return false;

				if( ifcInformation.EntityClassIDOfLatestVersion == "IfcWallStandardCase" || 
					ifcInformation.EntityClassIDOfLatestVersion == "IfcWall"  ||
					ifcInformation.EntityClassIDOfLatestVersion == "IfcSlab") {
						GC.KeepAlive(this);
						return true;
				}

				return false;
			}
		}

		/// <summary>
		/// PropertyInfos の ID の集まりを GetPropertyTextForCSVExport の受け取る形にする
		/// </summary>
		private static System.Collections.Specialized.StringCollection ToStringCollection(IEnumerable<string> ids) {
			// Copies the IDs into the BCL StringCollection that GetPropertyTextForCSVExport
			// expects. The StringCollection alias at the top of the file refers to a different
			// type.
			var result = new System.Collections.Specialized.StringCollection();
			foreach (string id in ids) {
				result.Add(id);
			}
			return result;
		}

		//------ ElParentBoard ------
		/// <summary>
		/// 組み込み先の分電盤の回路番号情報。持たないエンティティは null
		/// </summary>
		public virtual ElectricCircuitNumberInfoEx GetElParentBoardInfo() {
			return null;
		}

		//------ DeleteRange ------
		/// <summary>
		/// 範囲の辺と交差するときに呼ばれる (IDeleteRange)。エンティティを切らない図形はそのまま残すので
		/// arg.Target は偽のまま
		/// </summary>
		public virtual void DeleteRange(DeleteRangeArg arg) {
		}

		//------ CaltaNoBimProperty ------
		public virtual CaltaNoBimProperty get_CaltaNoBimProperty( string guid ) {
			// Returns null when there is no property table or no guid.
			if ( this.CaltaNoBimProperties == null || guid == null ) {
				GC.KeepAlive(this);
				return null;
			}

			// Checks for the key before indexing, so an unknown guid returns null instead of
			// reaching the indexer.
			if ( this.CaltaNoBimProperties.ContainsKey( guid ) == false ) {
				GC.KeepAlive(this);
				return null;
			}
			CaltaNoBimProperty caltaNoBimProperty=this.CaltaNoBimProperties[guid];
			GC.KeepAlive(this);
			return caltaNoBimProperty;
		}

		//------ CustomProperty ------
		public virtual string get_CustomProperty( string categoryName, string propertyName ) {
			string value = null;
			int i, j;
			bool isFlag;
			bool isLED;
			CustomExpressionsPropertySetting expressionSetting;
			string t;
			CustomPropertySetting setting;
			bool isMatch;
			CustomCombinationPropertySetting combinationSetting;
			PropertyInfo info;
			EntityInfo entityInfo;
			IEnumerator<string>  id;
			string id2;
			StringCollection ids;
			CustomTextPropertySetting td;
			string rawValue;
			CustomCalculationPropertySetting cc;
			string propertyID;
			string propertyValue;
			double answer;
			ExpressionNode exnode;
			string propertyValueHalfNumber;
			string e="";
			string shapcode = null;
			CustomProperties sCustomProperties;
			PropertyInfo n;

			// 拡張プロパティが定義されていない
			if ( this.CustomPropertySettings == null )
				return value;

			setting = this.CustomPropertySettings.Find(categoryName, propertyName);
			if ( setting == null ) {
				GC.KeepAlive(this);
				return null;
			}

			// エンティティタイプが当てはまらない
			if ( setting.ContainsEntityType(this.EntityType) == false ) {
				GC.KeepAlive(this);
				return null;
			}

			// A text property returns the value stored on the entity if there is one, otherwise
			// the definition's InitKey, otherwise an empty string.
			td = setting as CustomTextPropertySetting;
			if(td != null) {
				sCustomProperties = customProperties;
				if ( sCustomProperties != null && sCustomProperties.Contains( categoryName, propertyName ) ) {
					value = customProperties.GetValue( categoryName, propertyName );
                    GC.KeepAlive(this);
					return value;
				}else if(td.InitKey != null) {
                    GC.KeepAlive(this);
					return td.InitKey;
				}else{
					return "";
				}
			}

			// A calculated property builds an arithmetic string from the pieces of RawValue.
			// Literal pieces are appended as they are, and each linked property is replaced by its
			// current value in parentheses. For example, a link whose value is "1,500" followed by
			// "*2" gives "(1500)*2", which evaluates to 3000.
			cc = setting as CustomCalculationPropertySetting;
			if( cc != null )
			{
				t="";
				foreach (StringConvert.FormatComponent aa in StringConvert.DivStringFormat(cc.RawValue)){
                    if (aa.LinkName == null)
                    {
                        t = t + aa.Value;
                    }
                    else
                    {
                        e = "";
                        // A link whose PropertyID is not registered adds nothing to the expression
                        // and is skipped.
                        propertyID = aa.PropertyID;
                        n = Application.PropertyInfos.FindInfo(propertyID);
                        if (n != null)
                        {
                            // The parameters are reused as scratch variables here. The original
                            // arguments are not needed once the setting has been found.
                            propertyName = n.Name;
                            categoryName = n.Category;
                            ids = Application.PropertyInfos.GetIDs(categoryName, propertyName);
                            foreach (string id3 in ids)
                            {
                                // The first ID in the group that has a state triggers one
                                // CSV-style read of the whole ID group. Later IDs are not
                                // examined.
                                if (this.GetPropertyState(id3) != PropertyState.None)
                                {
                                    // CSVの数値フィールドのように小数点をつける
                                    rawValue = this.GetPropertyTextForCSVExport(ToStringCollection(ids), false);
                                    if (string.IsNullOrEmpty(rawValue))
                                    {
                                        GC.KeepAlive(this);
                                        return "";
                                    }
                                    // Removes half-width and full-width commas and turns a
                                    // full-width period into '.', so "1,234．5" becomes "1234.5"
                                    // before parsing.
                                    e = rawValue.Replace(",", "");
                                    e = e.Replace("，", "");
                                    e = e.Replace("．", ".");
                                    break;
                                }
                            }

                            // If any linked property has no value, the whole calculation yields an
                            // empty string instead of a partial expression.
                            if (string.IsNullOrEmpty(e))
                            {
                                GC.KeepAlive(this);
                                return "";
                            }

                            if (StringConvert.GetStringNumberType(e) == StringConvert.NumberType.HalfWidthNumber)
                            {
                                propertyValueHalfNumber = e;
                            }
                            else
                            {
                                // Full-width digits are turned into half-width digits so the
                                // expression parser can read them.
                                propertyValueHalfNumber = StringConvert.ToHalfNumber(e, StringConvert.NumberType.FullWidthNumber);
                            }

                            t = t + "(" + propertyValueHalfNumber + ")";
                        }
                    }
                }				
				if(string.IsNullOrEmpty(t)){
					GC.KeepAlive(this);
					return "";
				}

                try
                {
                    exnode = new ExpressionNode(t);
                    exnode.ParseExpression();
                    answer = 0;
                    // Only a successful evaluation returns here. If CalculateExpressionTree
                    // reports failure, control drops through to the checks below. A parse or
                    // evaluation exception returns an empty string.
                    if (exnode.CalculateExpressionTree(ref answer))
                    {
                        GC.KeepAlive(this);
                        return answer.ToString();
                    }
                }
                catch (NumericalExpressionException)
                {
                    return "";
                }
			}
			// Expression properties check each expression in order and return the Value of the
			// first one whose conditions all match. If none match, the result is an empty string.
			expressionSetting = setting as CustomExpressionsPropertySetting;
			if ( expressionSetting != null ) {
				// 各表現を比較し、マッチするかどうかを調べる
				for ( j = 0; j < expressionSetting.Expressions.Count; j++ ) {
					// isFlag starts true for each expression, so an expression with no conditions
					// matches at once.
					isFlag = true;
					for ( i = 0; i < expressionSetting.Expressions[j].Count; i++ ) {
						info = Application.PropertyInfos.FindInfo( expressionSetting.Expressions[j].get_MatchingProperty(i) );
						// A condition naming an unregistered property is skipped, not counted as a
						// failure.
						if ( info == null )
							continue;

						propertyName = info.Name;
						categoryName = info.Category;

	                    ids = Application.PropertyInfos.GetIDs(categoryName, propertyName);
	                    isLED = false;
	                    id = ids.GetEnumerator();
	                    while (id.MoveNext())
	                    {
	                        id2 = (string)id.Current;

	                        if (this.GetPropertyState(id2) != PropertyState.None)
	                        {
								// CSVの数値フィールドのように小数点をつける
								propertyValue	= this.GetPropertyTextForCSVExport(ToStringCollection(ids), false);

								isMatch = expressionSetting.Expressions[j][i].IsMatch( propertyValue );

								if( isMatch == true ) {
									isFlag = true;
								}
								else {
									isFlag = false;
								}
								isLED = true;
	                            break;
	                        }
	                    }
	                    // If no ID for the property has a state, the property has no value, so the
	                    // condition fails and the expression is abandoned.
	                    if (isLED == false)
	                    {
	                        isFlag = false;
	                        break;
	                    }

						if( isFlag == false )
							break;
					}

					if( isFlag == true ) {
						t = expressionSetting.Expressions[j].Value;
						GC.KeepAlive(this);
						return t;
					}
				}
				GC.KeepAlive(this);
				return "";
			}

			// A combination property picks a format string using the entity type's FullKey and its
			// DuctShapeType parameter, then fills it through GetPropertyTextByFormat. Without a
			// format dictionary the result is an empty string.
			combinationSetting = setting as CustomCombinationPropertySetting;
			if ( combinationSetting != null ) 
			{
				// バインド情報取得
				entityInfo = Application.EntityInfos[this.EntityType];

				// ダクト形状
				if ( combinationSetting.FormatedStringDictionary != null ) {
					shapcode = "";
					
					this.GetParameter("DuctShapeType",ref shapcode);
					string s;
					s =  combinationSetting.GetFormatedString( entityInfo.FullKey, shapcode );
					value = GetPropertyTextByFormat(s, true);

					GC.KeepAlive(this);
					return value;
				}
				GC.KeepAlive(this);
				return "";

			}
			// Reached when the setting is none of the four handled kinds, or when a calculation
			// returned no result.
			return null;
		}
		public virtual void set_CustomProperty( string categoryName, string propertyName, string value ) {
			// Compares against the effective value, not the stored one. For example, writing a
			// text property's InitKey to an entity with no stored value returns early and stores
			// nothing.
			if ( this.get_CustomProperty( categoryName, propertyName )==value ) {
				GC.KeepAlive(this);
				return;
			}

			// Backup runs before customProperties is created or changed, so it sees the state
			// before the edit.
			Backup(BackupHiddenLinesMode.Shared);

			// エンティティタイプが当てはまる
			if ( this.CustomPropertySettings.ContainsEntityType( categoryName, propertyName, this.EntityType ) == true ) {
				if ( customProperties==null ) {
					customProperties = new CustomProperties();
				}

				// Updates an existing entry in place and adds one only when it is missing, so no
				// entry is ever duplicated.
				if( this.customProperties.Contains(categoryName, propertyName ) ){
					customProperties.SetValue(categoryName, propertyName, value);
				}else{
					customProperties.Add(categoryName, propertyName, value);
				}
			}
			GC.KeepAlive(this);
		}
		//------ ExternalProperty ------
		public virtual string get_ExternalProperty( string category, string name ) {
			string parameter;
			string externalProperty = null;

			// This overload builds the lookup key from category and name with ToParameter. The
			// overload below takes an already-built key.
			parameter = ExternalProperties.ToParameter( category, name );

			if ( externalProperties != null && externalProperties.Contains( parameter ) )
				externalProperty = externalProperties[ parameter ];

			GC.KeepAlive(this);
			return externalProperty;
		}
		//------ ExternalProperty ------
		public virtual string get_ExternalProperty( string propertyName ) {
			string externalProperty = null;

			if ( externalProperties != null && externalProperties.Contains( propertyName ) )
				externalProperty = externalProperties[ propertyName ];

			GC.KeepAlive(this);
			return externalProperty;
		}
		//------ ZoneProperty ------
		public virtual string get_ZoneProperty( string category ) {
			// A stored zone is returned only while the database's zone settings, including
			// external ones, still list that category and zone. Otherwise the result is an empty
			// string.
			if( zoneProperties != null && category != null && zoneProperties.ContainsKey(category) == true ) {
				string zone;
				zone = zoneProperties[category] ;
				if ( this.Database.ZoneSettingWithExternal.Contains(category, zone) == true ) {
					GC.KeepAlive(this);
					return zone;
				}
				return string.Empty;
			}

			GC.KeepAlive(this);
			return string.Empty;
		}
		public virtual void set_ZoneProperty( string category, string value ) {
			// Compares against the validated value, so rewriting a zone that no longer appears in
			// the settings still proceeds to storage.
			if ( this.get_ZoneProperty(category) == value ) {
				GC.KeepAlive(this);
				return;
			}

			Backup(BackupHiddenLinesMode.Shared);

			if ( zoneProperties == null ) {
				zoneProperties = new ZoneProperties();
			}

			// A null or empty value removes the category instead of storing an empty string.
			if( string.IsNullOrEmpty(value) == false ) {
				zoneProperties[category] = value;
			}else if ( zoneProperties.ContainsKey(category) == true ){
				zoneProperties.Remove(category);
			}
				
			// Drops the dictionary once it is empty, so the null check in get_ZoneProperty covers
			// the "no zones" case.
			if ( zoneProperties.Count == 0 ) {
				zoneProperties = null;
			}
		}

		//------ CheckModePoint ------
		public virtual Point CheckModePoint {
			// By default the check-mode point is the base point. Derived types can override it.
			get {
				return this.BasePoint;
			}
		}

		//------ InterferenceFilterCategory ------
		public virtual InterferenceFilterCategory InterferenceFilterCategory{
			get {
				EntityInfo info;
				IfcInformation ifcInf;

				// A category key starting with piping, duct or electric marks the entity as
				// facility equipment. That test runs before the IFC checks, so it takes
				// precedence. An entity type with no registered info gives Otherwise.
				info = Application.EntityInfos[this.EntityType];
				if( info != null) {
					if ( string.IsNullOrEmpty( info.CategoryKey ) == false ){
						if( info.CategoryKey.StartsWith("配管") == true || 
							info.CategoryKey.StartsWith("ダクト") == true ||
							info.CategoryKey.StartsWith("電気") == true  ) {
							GC.KeepAlive(this);
							return InterferenceFilterCategory.Facility;
						}
					}

					// Beams and columns count as vertical and ceiling coverings as ceiling. Other
					// IFC classes, or none, give Otherwise.
					ifcInf = this.GetIfcInformation();
					if( ifcInf != null ) {
						if( ifcInf.IsIfcBeam() == true ||
							ifcInf.IsIfcColumn() == true ) {
							GC.KeepAlive(this);
							return InterferenceFilterCategory.StructureFrame;
						}else if(ifcInf.IsIfcCoveringCeiling() == true){
							GC.KeepAlive(this);
							return InterferenceFilterCategory.Ceiling;
						}
					}
				}
				return InterferenceFilterCategory.Otherwise;
			}
		}
		#endregion
	}
}
