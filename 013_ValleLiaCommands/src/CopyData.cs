/*
 * Holds the data gathered for a copy so it can be serialized and pasted later. The data covers
 * entities, the layers they use, facility, viewport and marker entities, parts caches, custom
 * patterns, several facility settings, PDF documents, embedded image info and shared settings. The
 * constructor gives every field an empty instance except the refrigerant size setting, which stays
 * null until SetRefrigerantSizeSetting stores a private copy. The PDF documents are excluded from
 * serialization, so the PDFDocuments property recreates them on demand. Mode, base point, bounding
 * box, viewport ID, version and language are public fields that callers set directly.
 */
using System;
using System.Collections.Generic;

using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using System.Windows.Forms;
using RefrigerantSizeSetting = ValleLia.Entities.Facility.RefrigerantSizeSetting;
using CustomPatterns = ValleLia.Tools.CustomPatterns;
using ArticleMarkSetting = ValleLia.Entities.Facility.ArticleMarkSetting;
using ConstructDivisionSetting = ValleLia.Entities.Facility.ConstructDivisionSetting;
using ElectricBoardTypeSetting = ValleLia.Entities.Facility.ElectricBoardTypeSetting;
using ElectricBoardManagementInfo = ValleLia.Entities.Facility.ElectricBoardManagementInfo;

namespace ValleLia.Commands
{
	/// <summary>
	/// コピー実行時の一時保存データ
	/// </summary>
	[Serializable]
	public class CopyData
	{
		//--サブ定義
		public enum ModeFlags
		{
			/// <summary>
			/// Values count up from 0: Model is 1, Paper 2, Layout 3 and Viewport 4. OnLayout
			/// shares Layout's value 3 and Print is 5, so a switch cannot use both OnLayout and
			/// Layout as case labels.
			/// </summary>
			None = 0,
			Model,
			Paper,
			Layout,
			Viewport,
			/// <summary>Copied from a layout (paper space).</summary>
			OnLayout = Layout,
			/// <summary>Copied for printing.</summary>
			Print = Viewport + 1,
		}
		//--フィールド
		private DbEntities entities;
		/// <summary>
		/// 使用レイヤ
		/// </summary>
		private DbEntities layerEntities;
		private DbEntities facilityEntities;
		private DbEntities viewportEntities;
		private PartsAssembly cachePartsAssembly;	// コピー専用
		private PartsSheets cachePartsSheets;	// コピー専用
		private DbEntities markerEntities;		// コピー専用
		private List<CustomPatterns.Item> customPatternList;	// コピー専用
		private ArticleMarkSetting articleMarkSetting;			// コピー専用
		private ConstructDivisionSetting constructDivisionSetting;	// コピー専用
		private RefrigerantSizeSetting refrigerantSizeSetting;		// コピー専用
		private ZoneSetting zoneSetting;			// コピー専用
		private ElectricBoardTypeSetting electricBoardTypeSetting;	// コピー専用
		private ElectricBoardManagementInfo electricBoardManagementInfo;	// コピー専用
		/// <summary>
		/// Binary serialization skips this field, so a deserialized CopyData holds null here until
		/// the PDFDocuments property creates an empty instance.
		/// </summary>
		[NonSerialized]
		private PDFDocuments pdfDocuments;	// コピー専用
		private EmbeddedImagesInfo embeddedImagesInfo;	// コピー専用
		private SettingsProvider settings;
		public ModeFlags Mode;
		/// <summary>
		/// basePointが未設定の場合はfalse。省略可能。
		/// </summary>
		public bool EnabledBasePoint;
		/// <summary>
		/// 貼り込み時に基準となる座標。
		/// </summary>
		/// <remarks>省略可能。<see cref="EnabledBasePoint"/>参照。</remarks>
		public Point BasePoint;
		public Box OutsideBox;
		public uint CopyViewportID;
		public uint Version;
		public SpotPartsTreeLanguage Language;

		/// <summary>
		/// ヘッダ書式
		/// </summary>
		public const string FormatName = "Rebro CopyData Stream Ver3.0";
		/// <summary>
		/// 複合ファイル書式
		/// </summary>
		public const string FormatFileName = "Rebro CopyData Stream Filename Ver3.0";

		public CopyData()
		{
			entities = new DbEntities();
			layerEntities = new DbEntities();
			facilityEntities = new DbEntities();
			viewportEntities = new DbEntities();
			cachePartsAssembly = new PartsAssembly();
			cachePartsSheets = new PartsSheets();
			markerEntities = new DbEntities();
			customPatternList = new List<CustomPatterns.Item>();
			articleMarkSetting = new ArticleMarkSetting();
			constructDivisionSetting = new ConstructDivisionSetting();
			// Unlike the other settings this one starts null, so RefrigerantSizeSetting returns
			// null until SetRefrigerantSizeSetting has been called.
			refrigerantSizeSetting = null;
			zoneSetting = new ZoneSetting();
			electricBoardTypeSetting = new ElectricBoardTypeSetting();
			electricBoardManagementInfo = new ElectricBoardManagementInfo();
			pdfDocuments = new PDFDocuments();
			embeddedImagesInfo = new EmbeddedImagesInfo();
			settings = new SettingsProvider();
		}
		//--プロパティ/図面情報
		public DbEntities Entities
		{
			get { return entities; }
		}
		/// <summary>
		/// 使用レイヤ
		/// </summary>
		public DbEntities LayerEntities
		{
			get { return layerEntities; }
		}
		public DbEntities FacilityEntities
		{
			get { return facilityEntities; }
		}
		public DbEntities ViewportEntities
		{
			get { return viewportEntities; }
		}
		public List<CustomPatterns.Item> CustomPatternList
		{
			get { return customPatternList; }
		}
		/// <summary>
		/// 使用パーツアセンブリ
		/// </summary>
		public PartsAssembly CachePartsAssembly
		{
			get { return cachePartsAssembly; }
			// The setter stores the given instance itself, so later changes the caller makes to it
			// show up in this copy data.
			set { cachePartsAssembly = value; }
		}
		/// <summary>
		/// 使用シートアセンブリ
		/// </summary>
		public PartsSheets CachePartsSheets
		{
			get { return cachePartsSheets; }
			set { cachePartsSheets = value; }
		}
		/// <summary>
		/// 使用従属図形
		/// </summary>
		public DbEntities MarkerEntities
		{
			get { return markerEntities; }
		}
		/// <summary>
		/// 他の一時データ
		/// </summary>
		public ArticleMarkSetting ArticleMarkSetting
		{
			get { return articleMarkSetting; }
		}
		public ConstructDivisionSetting ConstructDivisionSetting
		{
			get { return constructDivisionSetting; }
		}
		public RefrigerantSizeSetting RefrigerantSizeSetting
		{
			get { return refrigerantSizeSetting; }
		}
		public ZoneSetting ZoneSetting
		{
			get { return zoneSetting; }
		}
		public ElectricBoardTypeSetting ElectricBoardTypeSetting
		{
			get { return electricBoardTypeSetting; }
		}
		public ElectricBoardManagementInfo ElectricBoardManagementInfo
		{
			get { return electricBoardManagementInfo; }
		}
		public PDFDocuments PDFDocuments
		{
			get {
				// Lazily recreates the collection when the field is null, which is the case after
				// deserialization because the field is not serialized.
				if (pdfDocuments == null) pdfDocuments = new PDFDocuments();
				return pdfDocuments;
			}
		}
		public EmbeddedImagesInfo EmbeddedImagesInfo
		{
			get {
				// Creates an empty instance whenever the field is null, so callers get an object
				// back instead of null.
				if (embeddedImagesInfo == null) embeddedImagesInfo = new EmbeddedImagesInfo();
				return embeddedImagesInfo;
			}
		}
		/// <summary>
		/// 共通設定情報の外部保存クラスインスタンス
		/// </summary>
		public SettingsProvider Settings
		{
			get { return settings; }
		}
		//--メソッド/一時データ
		public void SetRefrigerantSizeSetting(RefrigerantSizeSetting setting)
		{
			// A fresh instance is stored and then filled from the argument, so this copy data
			// never shares the caller's object and later edits to the argument do not leak in.
			RefrigerantSizeSetting newSetting = new RefrigerantSizeSetting();
			refrigerantSizeSetting = newSetting;
			newSetting.Copy(setting);												// 参照が繋がらないようにコピーする
			// Keeps this instance reachable until the copy has finished.
			System.GC.KeepAlive(this);
		}
	}
}
