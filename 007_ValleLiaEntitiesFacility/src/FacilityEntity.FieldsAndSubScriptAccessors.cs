/*
 * Stores a facility entity's pen, insulation, flow, viewport and subscript state, and gives
 * indexed access to its list of symbol subscript items, which are text annotations carried by the
 * symbol. Every getter checks the index against the list and returns a fixed default when it is
 * out of range. Every setter ignores a bad index without error. Most setters compare with the
 * stored value first and call Backup only when something changes. Subscript sizes and spacings can
 * be converted between paper and model units: SymbolSubscriptPaperMode and
 * SymbolSubscriptStandardScale multiply or divide them by the current viewport's TransformScale.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Calc = ValleLia.Math.Calc;
using Point = ValleLia.Math.Point;


namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 施設機器クラスのベースクラス
	/// </summary>
	abstract public partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
	{
		/// <summary>
		/// シンボルツリーのシンボルが並んでいる配管位置の最大誤差
		/// </summary>
		public const double CenterLineMaxMisalignment = 0.5;

		/// <summary>
		/// 帳票記号・帳票図番のサイズが1000mmを超えるとき、equipmentListNotScale=falseの場合、選択状態が発生する場合があるため、上限を設ける
		/// </summary>
		public const double MaxPaperMarkSize = 1000.0;

		/// <summary>
		/// 接続口位置のキー文字列
		/// </summary>
		public const string PointName = "接続口座標";
		/// <summary>
		/// 接続方向のキー文字列
		/// </summary>
		public const string VectorName = "接続口ベクトル";
		/// <summary>
		/// 接続口複軸ベクトルのキー文字列
		/// </summary>
		public const string NormalName = "接続口複軸ベクトル";
		/// <summary>
		/// 接合工法タイプのキー文字列
		/// </summary>
		public const string ConnectName1 = "接合工法タイプ";
		/// <summary>
		/// 接合凹凸タイプのキー文字列
		/// </summary>
		public const string ConnectName2 = "接合凹凸タイプ";
		/// <summary>
		/// 接合材料タイプのキー文字列
		/// </summary>
		public const string ConnectName3 = "接合材料タイプ";
		/// <summary>
		/// 接合用途タイプのキー文字列
		/// </summary>
		public const string PurposeName = "接合用途タイプ";
		/// <summary>
		/// 流れ方向のキー文字列
		/// </summary>
		public const string ConnectNameFlow = "流れ方向";
		/// <summary>
		/// 単線距離のキー文字列
		/// </summary>
		public const string SingleLength = "単線距離";

		/// <summary>
		/// 保温不可コネクタプロパティの値
		/// </summary>
		public const string Insulation = "保温不可";	// 「接続点タイプ」の値

		/// <summary>
		/// 変形最大値のキー文字列
		/// </summary>
		public const string MutationMax = "変形最大値";
		/// <summary>
		/// 変形最小値のキー文字列
		/// </summary>
		public const string MutationMin = "変形最小値";

		/// <summary>
		/// ♯いか型の表示
		/// </summary>
		public const string ChainNumbers = "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";
		/// <summary>
		/// ♯単線表示未対応
		/// </summary>
		public const string NoneCrossLineMeshInEntity = "交線";
		/// <summary>
		/// ♯サイズ未定表示未対応
		/// </summary>
		public const string UnfixedSizeText = "サイズ未定";
		/// <summary>
		/// ♯機器サイズ固定フラグのキー文字列
		/// </summary>
		public const string FixedSizePropertyKey = "FixedSize_";
		/// <summary>
		/// ♯保全更新スペースのリンクタイプの固定文字列
		/// </summary>
		public const string MaintenanceSpaceLinkageName = "MaintenanceSpace";
		
		protected short singlePenWidth;
		protected short singlePenPattern;
		protected uint purposeID;
		protected ChainedItems items = new ChainedItems();

		private const int maxSubScriptCount = 6;
		private short penColor;
		private short penWidth;
		private short penPattern;
		private uint cgColor;
		private uint containerID;
		private bool single;
		private List<uint> viewportIDs;
		private List<uint> hideViewportIDs;
		private bool insulationFlag;
		private bool isAutoInsulation;
		private double insulationThickness;
		private bool insulationBasicNotDisp;
		private List<uint> insulationDispViewportIDs;

		private string baseFloorName;

		/// <summary>
		/// Each int index used by the accessors below is a position in this list.
		/// AddSymbolSubScript appends to its end, and the list is created at construction.
		/// </summary>
		private List<SymbolSubScriptItem> symbolSubScriptItems = new List<SymbolSubScriptItem>();
		/// <summary>
		/// Zero marks paper mode. The paper-mode setter otherwise stores the reciprocal of the
		/// viewport scale it used, or 1.0 when no usable viewport existed.
		/// SymbolSubscriptStandardScale can also assign it directly.
		/// </summary>
		private double symbolSubscriptStandardScale;

		/// <summary>
		/// This field is excluded from serialization, so a deserialized instance starts with it
		/// false. When true, SymbolSubScriptCount reads the parts definition instead of the list.
		/// </summary>
		[NonSerialized] private bool isSymbolSubScriptOldCompatibleMode;
		// ↓ビュー登録時視点方向で変化
		private bool flowDisp;
		private bool unfixedSize;
		private bool singleUnContinuumDisp;
		private Dictionary<uint, double> singleScales;
		private Dictionary<uint, bool> singleHides;
		private Dictionary<uint, FlangeTypeFlag> flangeTypes;
		private Dictionary<uint, DisplayLevelFlag> displayLevels;
		private double singleScale;
		private double singleScaleVerticalPipe;
		private double singleScaleVerticalDuctW;
		private double singleScaleVerticalDuctH;
		private Dictionary<string, YFabricateData> yFabricateDatas;
		private MethodDB methodDB;

		private double flowVolume;
		private double airVolume;
		private double flowVolumeInput;
		private double airVolumeInput;
		private double flowVolumeDistribution;
		private bool autoDistributeCalcVolume;
		private bool reverseFlowDirectionDisplay;
		private string viewportName;
		private string[] sharedViewportNames;
		private double singleScaleX;
		private double singleScaleY;
		private double singleScaleZ;
		private string designSymbolPartsID;
		private string designSymbolPartsRevID;
		private ElectricCircuitNumberInfoEx elCircuitNumberInfo;
		private ElectricBoardManagementInfo_Old elBoardManagementInfo_Old;
		private byte floorDisplayCheckType; // 階表示のチェック種別 0:全て指定フラグなし 1:全て指定フロアを表示 2:選択階のみ表示

		private EmergencyLightingSetting emergencyLightingSetting;
		private SpeakerSetting speakerSetting;
		private System.Collections.Generic.Dictionary<string, string> overWriteMethodDic;
		private string targetRooms;

		/// <summary>
		/// The part's "ViewType" property string is parsed into ViewMaskFlags on every read, and
		/// nothing is cached.
		/// </summary>
		public ValleLia.Databases.Part.ViewMaskFlags ViewMaskFlag
		{
			get
			{
				ValleLia.Databases.Part.ViewMaskFlags right = StringConvert.ToEnum<ValleLia.Databases.Part.ViewMaskFlags>(base.GetPropertyValue("ViewType"));
				GC.KeepAlive(this);
				return right;
			}
		}

		public int SymbolSubScriptCount
		{
			get
			{
				// In the old compatible mode the count comes from the parts definition. The symbol
				// parts item is preferred, and the entity's own parts item is the fallback. If
				// neither exists, control falls through to the list count below.
				if (this.isSymbolSubScriptOldCompatibleMode)
				{
					PartsItem partsItem = this.GetSymbolPartsItem();
					if (partsItem == null)
					{
						partsItem = base.GetPartsItem();
					}
					if (partsItem != null)
					{
						foreach (string text in partsItem.Parts.Keys)
						{
							Primitive primitive = partsItem.Parts[text].Primitive;
							// A part counts only if both conditions hold: its key is a subscript
							// key and its primitive is Text. Finding one match gives 1, and no
							// match gives 0, so this mode never reports more than one subscript.
							if (typeof(ValleLia.Primitives.Text).IsInstanceOfType(primitive) && PartsItem.IsSymbolSubScriptKey(text))
							{
								// GC.KeepAlive(this) keeps this entity reachable up to this point.
								// The same call comes before the returns of the accessors below.
								GC.KeepAlive(this);
								return 1;
							}
						}
						return 0;
					}
				}
				// In normal mode the count is the list size, which is 0 for an entity with no
				// subscripts.
				int count = this.symbolSubScriptItems.Count;
				GC.KeepAlive(this);
				return count;
			}
		}

        /// <summary>
        /// Returns the item's Text primitive, or null when index is negative or not less than the
        /// item count.
        /// </summary>
        public Text get_SymbolSubScriptPrimitive(int index)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				Text primitive = this.symbolSubScriptItems[index].Primitive;
				GC.KeepAlive(this);
				return primitive;
			}
			GC.KeepAlive(this);
			return null;
		}

		public string get_SymbolSubScriptText(int index)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				string text = this.symbolSubScriptItems[index].Text;
				GC.KeepAlive(this);
				return text;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// A negative or too-large index returns without storing anything and without calling
		/// Backup. Callers get no signal that the assignment was dropped.
		/// </summary>
		public void set_SymbolSubScriptText(int index, string value)
		{
			if (index >= 0)
			{
				if (index < this.symbolSubScriptItems.Count)
				{
					if (this.symbolSubScriptItems[index].Text != value)
					{
						this.Backup();
						this.symbolSubScriptItems[index].Text = value;
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Offsets are kept per viewport inside the item. An out-of-range index yields Point.Empty
		/// instead of an exception.
		/// </summary>
		public Point get_SymbolSubScriptOffset(int index, uint viewportID)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				Point result = this.symbolSubScriptItems[index].get_Offset(viewportID);
				GC.KeepAlive(this);
				return result;
			}
            Point point = Point.Empty;
			GC.KeepAlive(this);
			return point;
		}

		/// <summary>
		/// This follows the same compare-then-Backup pattern as set_SymbolSubScriptText, but the
		/// value is also keyed by viewportID. The change check uses Point's != operator.
		/// </summary>
		public void set_SymbolSubScriptOffset(int index, uint viewportID, Point value)
		{
			if (index >= 0)
			{
				if (index < this.symbolSubScriptItems.Count)
				{
					if (this.symbolSubScriptItems[index].get_Offset(viewportID) != value)
					{
						this.Backup();
						this.symbolSubScriptItems[index].set_Offset(viewportID, value);
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Normals are also stored per viewport. Point.Empty is returned for an out-of-range index.
		/// </summary>
		public Point get_SymbolSubScriptNormal(int index, uint viewportID)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				Point result = this.symbolSubScriptItems[index].get_Normal(viewportID);
				GC.KeepAlive(this);
				return result;
			}
            Point point = Point.Empty;
			GC.KeepAlive(this);
			return point;
		}

		public void set_SymbolSubScriptNormal(int index, uint viewportID, Point value)
		{
			if (index >= 0)
			{
				if (index < this.symbolSubScriptItems.Count)
				{
					if (this.symbolSubScriptItems[index].get_Normal(viewportID) != value)
					{
						this.Backup();
						this.symbolSubScriptItems[index].set_Normal(viewportID, value);
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

        /// <summary>
        /// Returns the raw stored direction vector for this viewport. get_SymbolSubScriptAngle
        /// derives its angle from this value.
        /// </summary>
        public Point get_SymbolSubScriptVector(int index, uint viewportID)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				Point result = this.symbolSubScriptItems[index].get_Vector(viewportID);
				GC.KeepAlive(this);
				return result;
			}
            Point point = Point.Empty;
			GC.KeepAlive(this);
			return point;
		}

		public void set_SymbolSubScriptVector(int index, uint viewportID, Point value)
		{
			if (index >= 0)
			{
				if (index < this.symbolSubScriptItems.Count)
				{
					if (this.symbolSubScriptItems[index].get_Vector(viewportID) != value)
					{
						this.Backup();
						this.symbolSubScriptItems[index].set_Vector(viewportID, value);
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Derives a rotation angle from the item's stored vector for the given viewport. An
		/// out-of-range index gives 0.0.
		/// </summary>
		public double get_SymbolSubScriptAngle(int index, uint viewportID)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				Point point = this.symbolSubScriptItems[index].get_Vector(viewportID);
				Viewport viewport = base.FindViewport(viewportID);
				Text text = this.symbolSubScriptItems[index].Primitive;
				// Only billboard text is re-expressed in the viewport's base plane. Matrix.ToPlane
				// builds a transform from the plane normal and the in-plane vector, and the local
				// vector is multiplied by it. For normal text, or when the viewport or primitive
				// is missing, the stored vector is used unchanged.
				if (viewport != null && text != null && text.TypeOfText == Text.DrawingType.BILLBOARD)
				{
					Point basePlaneVector = viewport.BasePlaneVector;
					Matrix plane = Matrix.ToPlane(viewport.BasePlaneNormal, basePlaneVector);
					point.op_MultiplicationAssignment(plane);
				}
				// AngleXY takes the vector's direction in the XY plane, and Calc.RoundEntity
				// rounds the result before it is returned.
				double result = Calc.RoundEntity(point.AngleXY());
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return 0.0;
		}
        public string get_SymbolSubScriptFamilyName(int index)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				string familyName = this.symbolSubScriptItems[index].FamilyName;
				GC.KeepAlive(this);
				return familyName;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// An unchanged family name neither calls Backup nor touches the item.
		/// </summary>
		public void set_SymbolSubScriptFamilyName(int index, string value)
		{
			if (index >= 0)
			{
				if (index < this.symbolSubScriptItems.Count)
				{
					if (this.symbolSubScriptItems[index].FamilyName != value)
					{
						this.Backup();
						this.symbolSubScriptItems[index].FamilyName = value;
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

        /// <summary>
        /// Sizes are per viewport. The paper-mode switch reads this value for the current viewport
        /// before rescaling.
        /// </summary>
        public double get_SymbolSubScriptSize(int index, uint viewportID)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				double result = this.symbolSubScriptItems[index].get_Size(viewportID);
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return 0.0;
		}

		public void set_SymbolSubScriptSize(int index, uint viewportID, double value)
		{
			if (index >= 0)
			{
				if (index < this.symbolSubScriptItems.Count)
				{
					if (this.symbolSubScriptItems[index].get_Size(viewportID) != value)
					{
						this.Backup();
						this.symbolSubScriptItems[index].set_Size(viewportID, value);
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Magnification is read through the item's indexer keyed by viewportID. It is a separate
		/// value from get_Size.
		/// </summary>
		public double get_SymbolSubScriptMagnification(int index, uint viewportID)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				double result = this.symbolSubScriptItems[index][viewportID];
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return 0.0;
		}

		/// <summary>
		/// The item's indexer is written only after a change check, so assigning the current
		/// magnification calls no Backup.
		/// </summary>
		public void set_SymbolSubScriptMagnification(int index, uint viewportID, double value)
		{
			if (index >= 0)
			{
				if (index < this.symbolSubScriptItems.Count)
				{
					if (this.symbolSubScriptItems[index][viewportID] != value)
					{
						this.Backup();
						this.symbolSubScriptItems[index][viewportID] = value;
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

        /// <summary>
        /// MarshalAs U1 makes the bool cross an interop boundary as a single byte. The same
        /// attribute appears on the other bool accessors.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
		public bool get_SymbolSubScriptBold(int index)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				bool bold = this.symbolSubScriptItems[index].Bold;
				GC.KeepAlive(this);
				return bold;
			}
			GC.KeepAlive(this);
			return false;
		}

		public void set_SymbolSubScriptBold(int index, [MarshalAs(UnmanagedType.U1)] bool value)
		{
			if (index >= 0)
			{
				if (index < this.symbolSubScriptItems.Count)
				{
					if (this.symbolSubScriptItems[index].Bold != value)
					{
						this.Backup();
						this.symbolSubScriptItems[index].Bold = value;
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

        [return: MarshalAs(UnmanagedType.U1)]
		public bool get_SymbolSubScriptItalic(int index)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				bool italic = this.symbolSubScriptItems[index].Italic;
				GC.KeepAlive(this);
				return italic;
			}
			GC.KeepAlive(this);
			return false;
		}

		public void set_SymbolSubScriptItalic(int index, [MarshalAs(UnmanagedType.U1)] bool value)
		{
			if (index >= 0)
			{
				if (index < this.symbolSubScriptItems.Count)
				{
					if (this.symbolSubScriptItems[index].Italic != value)
					{
						this.Backup();
						this.symbolSubScriptItems[index].Italic = value;
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Space, line space and both margins take no viewport ID. The paper-mode switch multiplies
		/// or divides these four values together with the size.
		/// </summary>
		public double get_SymbolSubScriptSpace(int index)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				double space = this.symbolSubScriptItems[index].Space;
				GC.KeepAlive(this);
				return space;
			}
			GC.KeepAlive(this);
			return 0.0;
		}

		public void set_SymbolSubScriptSpace(int index, double value)
		{
			if (index >= 0)
			{
				if (index < this.symbolSubScriptItems.Count)
				{
					if (this.symbolSubScriptItems[index].Space != value)
					{
						this.Backup();
						this.symbolSubScriptItems[index].Space = value;
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

		public double get_SymbolSubScriptLineSpace(int index)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				double lineSpace = this.symbolSubScriptItems[index].LineSpace;
				GC.KeepAlive(this);
				return lineSpace;
			}
			GC.KeepAlive(this);
			return 0.0;
		}

		public void set_SymbolSubScriptLineSpace(int index, double value)
		{
			if (index >= 0)
			{
				if (index < this.symbolSubScriptItems.Count)
				{
					if (this.symbolSubScriptItems[index].LineSpace != value)
					{
						this.Backup();
						this.symbolSubScriptItems[index].LineSpace = value;
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

		public double get_SymbolSubScriptLeftRightMargin(int index)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				double leftRightMargin = this.symbolSubScriptItems[index].LeftRightMargin;
				GC.KeepAlive(this);
				return leftRightMargin;
			}
			GC.KeepAlive(this);
			return 0.0;
		}

		public void set_SymbolSubScriptLeftRightMargin(int index, double value)
		{
			if (index >= 0)
			{
				if (index < this.symbolSubScriptItems.Count)
				{
					if (this.symbolSubScriptItems[index].LeftRightMargin != value)
					{
						this.Backup();
						this.symbolSubScriptItems[index].LeftRightMargin = value;
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

		public double get_SymbolSubScriptTopBottomMargin(int index)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				double topBottomMargin = this.symbolSubScriptItems[index].TopBottomMargin;
				GC.KeepAlive(this);
				return topBottomMargin;
			}
			GC.KeepAlive(this);
			return 0.0;
		}

		public void set_SymbolSubScriptTopBottomMargin(int index, double value)
		{
			if (index >= 0)
			{
				if (index < this.symbolSubScriptItems.Count)
				{
					if (this.symbolSubScriptItems[index].TopBottomMargin != value)
					{
						this.Backup();
						this.symbolSubScriptItems[index].TopBottomMargin = value;
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

        [return: MarshalAs(UnmanagedType.U1)]
		public bool get_SymbolSubScriptBackground(int index)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				bool background = this.symbolSubScriptItems[index].Background;
				GC.KeepAlive(this);
				return background;
			}
			GC.KeepAlive(this);
			return false;
		}

		public void set_SymbolSubScriptBackground(int index, [MarshalAs(UnmanagedType.U1)] bool value)
		{
			if (index >= 0)
			{
				if (index < this.symbolSubScriptItems.Count)
				{
					if (this.symbolSubScriptItems[index].Background != value)
					{
						this.Backup();
						this.symbolSubScriptItems[index].Background = value;
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// An out-of-range index yields Alignment.Center, which is indistinguishable from an item
		/// that really is centred.
		/// </summary>
		public Alignment get_SymbolSubScriptBaseAlignment(int index)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				Alignment baseAlignment = this.symbolSubScriptItems[index].BaseAlignment;
				GC.KeepAlive(this);
				return baseAlignment;
			}
			GC.KeepAlive(this);
			return Alignment.Center;
		}

		public void set_SymbolSubScriptBaseAlignment(int index, Alignment value)
		{
			if (index >= 0)
			{
				if (index < this.symbolSubScriptItems.Count)
				{
					if (this.symbolSubScriptItems[index].BaseAlignment != value)
					{
						this.Backup();
						this.symbolSubScriptItems[index].BaseAlignment = value;
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// An out-of-range index yields NORMAL. A BILLBOARD value on the primitive changes how
		/// get_SymbolSubScriptAngle computes its result.
		/// </summary>
		public Text.DrawingType get_SymbolSubScriptBillboard(int index)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				Text.DrawingType billboard = this.symbolSubScriptItems[index].Billboard;
				GC.KeepAlive(this);
				return billboard;
			}
			GC.KeepAlive(this);
			return Text.DrawingType.NORMAL;
		}

		public void set_SymbolSubScriptBillboard(int index, Text.DrawingType value)
		{
			if (index >= 0)
			{
				if (index < this.symbolSubScriptItems.Count)
				{
					if (this.symbolSubScriptItems[index].Billboard != value)
					{
						this.Backup();
						this.symbolSubScriptItems[index].Billboard = value;
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Paper mode is true exactly when the standard scale is 0.0. No separate flag is kept.
		/// </summary>
		public bool SymbolSubscriptPaperMode
		{
            [return: MarshalAs(UnmanagedType.U1)]
            get
			{
				return this.SymbolSubscriptStandardScale == 0.0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				// If the mode already matches, nothing happens and Backup is not called.
				if (this.SymbolSubscriptPaperMode != value)
				{
					this.Backup();
					if (value)
					{
						// When entering paper mode with a current viewport whose TransformScale is
						// nonzero, every size and spacing is multiplied by that scale.
						if (this.CurrentViewport != null && this.CurrentViewport.TransformScale != 0.0)
						{
							int i = 0;
							// The if plus do-while pair is a loop over indexes 0 to
							// SymbolSubScriptCount−1, and the count is re-read on each pass. Each
							// per-item setter does its own change check and Backup.
							if (i < this.SymbolSubScriptCount)
							{
								do
								{
									// The size is read for the current viewport, then written
									// through SetSymbolSubScriptCommonSize with reset true instead
									// of the per-viewport setter. For example, TransformScale 100
									// and size 2.5 store 250.
									this.SetSymbolSubScriptCommonSize(i, this.get_SymbolSubScriptSize(i, this.CurrentViewport.ViewportID) * this.CurrentViewport.TransformScale);
									this.set_SymbolSubScriptSpace(i, this.CurrentViewport.TransformScale * this.get_SymbolSubScriptSpace(i));
									this.set_SymbolSubScriptLineSpace(i, this.CurrentViewport.TransformScale * this.get_SymbolSubScriptLineSpace(i));
									this.set_SymbolSubScriptLeftRightMargin(i, this.CurrentViewport.TransformScale * this.get_SymbolSubScriptLeftRightMargin(i));
									this.set_SymbolSubScriptTopBottomMargin(i, this.CurrentViewport.TransformScale * this.get_SymbolSubScriptTopBottomMargin(i));
									i++;
								}
								while (i < this.SymbolSubScriptCount);
							}
						}
						// Zero is stored even when no usable viewport existed. In that case the
						// sizes and spacings keep their old numbers.
						this.symbolSubscriptStandardScale = 0.0;
					}
					else
					{
						// Leaving paper mode reverses the conversion by division. For example, 250
						// with TransformScale 100 gives back 2.5, and a spacing of 300 becomes 3.
						if (this.CurrentViewport != null && this.CurrentViewport.TransformScale != 0.0)
						{
							int i = 0;
							if (i < this.SymbolSubScriptCount)
							{
								do
								{
									this.SetSymbolSubScriptCommonSize(i, this.get_SymbolSubScriptSize(i, this.CurrentViewport.ViewportID) / this.CurrentViewport.TransformScale);
									this.set_SymbolSubScriptSpace(i, this.get_SymbolSubScriptSpace(i) / this.CurrentViewport.TransformScale);
									this.set_SymbolSubScriptLineSpace(i, this.get_SymbolSubScriptLineSpace(i) / this.CurrentViewport.TransformScale);
									this.set_SymbolSubScriptLeftRightMargin(i, this.get_SymbolSubScriptLeftRightMargin(i) / this.CurrentViewport.TransformScale);
									this.set_SymbolSubScriptTopBottomMargin(i, this.get_SymbolSubScriptTopBottomMargin(i) / this.CurrentViewport.TransformScale);
									i++;
								}
								while (i < this.SymbolSubScriptCount);
							}
						}
						// The reciprocal of the scale used is recorded, so 100 gives 0.01. Without
						// a viewport, or with a zero scale, it falls back to 1.0 and no values
						// were converted.
						if (this.CurrentViewport != null && this.CurrentViewport.TransformScale != 0.0)
						{
							this.symbolSubscriptStandardScale = 1.0 / this.CurrentViewport.TransformScale;
						}
						else
						{
							this.symbolSubscriptStandardScale = 1.0;
						}
					}
				}
			}
		}

		/// <summary>
		/// シンボル記号の標準縮尺
		/// </summary>
		public double SymbolSubscriptStandardScale
		{
			get
			{
				return this.symbolSubscriptStandardScale;
			}
			// Crossing between zero and nonzero goes through SymbolSubscriptPaperMode so that
			// sizes and spacings are rescaled. That setter also writes the field, but the final
			// assignment overwrites it, so the stored scale always equals value. Moving between
			// two nonzero scales rescales nothing. For example, from paper mode, assigning 0.02 at
			// viewport scale 100 divides the sizes by 100, stores 0.01, then stores 0.02.
			set
			{
				if (this.symbolSubscriptStandardScale != value)
				{
					this.Backup();
					if (!this.SymbolSubscriptPaperMode && value == 0.0)
					{
						this.SymbolSubscriptPaperMode = true;
					}
					else
					{
						if (this.SymbolSubscriptPaperMode && value != 0.0)
						{
							this.SymbolSubscriptPaperMode = false;
						}
					}
					this.symbolSubscriptStandardScale = value;
				}
			}
		}

		/// <summary>
		/// Gives read access to the non-serialized compatibility flag. No setter is exposed here.
		/// </summary>
		internal bool IsSymbolSubScriptOldCompatibleMode
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.isSymbolSubScriptOldCompatibleMode;
			}
		}

		/// <summary>
		/// Unlike the per-property setters, the common setters call Backup whenever the index is
		/// valid. They do not compare with the current value first.
		/// </summary>
		public void SetSymbolSubScriptCommonOffset(int index, Point offset)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				this.Backup();
				this.symbolSubScriptItems[index].SetCommonOffset(offset);
				GC.KeepAlive(this);
				return;
			}
			GC.KeepAlive(this);
		}

		public void SetSymbolSubScriptCommonSize(int index, double size, [MarshalAs(UnmanagedType.U1)] bool reset)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				this.Backup();
				this.symbolSubScriptItems[index].SetCommonSize(size, reset);
				GC.KeepAlive(this);
				return;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// This overload passes reset as true. The paper-mode conversion uses it for every item it
		/// rescales.
		/// </summary>
		public void SetSymbolSubScriptCommonSize(int index, double size)
		{
			this.SetSymbolSubScriptCommonSize(index, size, true);
		}

		/// <summary>
		/// Applies one magnification through the item's SetCommonMagnification, with no viewport ID
		/// involved. An invalid index is ignored and calls no Backup.
		/// </summary>
		public void SetSymbolSubScriptCommonMagnification(int index, double magnification)
		{
			if (index >= 0 && index < this.symbolSubScriptItems.Count)
			{
				this.Backup();
				this.symbolSubScriptItems[index].SetCommonMagnification(magnification);
				GC.KeepAlive(this);
				return;
			}
			GC.KeepAlive(this);
		}

        /// <summary>
        /// Delegates to the entity's own parts item and returns false when there is none. The
        /// symbol parts item that SymbolSubScriptCount prefers is not consulted here.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
		public bool EnableSubscript()
		{
			PartsItem partsItem = base.GetPartsItem();
			if (partsItem != null)
			{
				bool result = partsItem.EnableSubscript();
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Backup runs before the list changes. The new item gets this entity as its constructor
		/// argument and the given primitive through SetPrimitive, then is appended. The returned
		/// index is therefore Count−1: the first subscript added to an empty list gets 0, and the
		/// next gets 1.
		/// </summary>
		public int AddSymbolSubScript(Text primitive)
		{
			this.Backup();
			SymbolSubScriptItem symbolSubScriptItem = new SymbolSubScriptItem(this);
			symbolSubScriptItem.SetPrimitive(primitive);
			this.symbolSubScriptItems.Add(symbolSubScriptItem);
			int result = this.symbolSubScriptItems.Count - 1;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// The new string is set on a clone, not on the primitive passed in. A null primitive fails
		/// at the Clone call.
		/// </summary>
		public int AddSymbolSubScript(string text, Text primitive)
		{
			Text text2 = (Text)primitive.Clone();
			// Setting is read, changed and assigned back as a whole, so the new string reaches the
			// clone through the Setting property setter before the clone is added.
			ValleLia.Drawing.Text.Setting setting = text2.Setting;
			setting.String = text;
			text2.Setting = setting;
			GC.KeepAlive(this);
			return this.AddSymbolSubScript(text2);
		}
	}
}
