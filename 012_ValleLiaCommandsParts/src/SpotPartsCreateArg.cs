/*
 * Carries the settings for placing a spot part, and the constructor fills in defaults such as
 * identity matrices, a scale of 2.0 and a shown speaker range of 10000.0. Copy moves one
 * argument's state into another, calling Clone on the settings, property, ID and view-scale ratio
 * objects. The predicate methods classify the part by its "AggregateGroupKey" property or by the
 * entity type name of its parent folder. The key builder turns a parameter key into one tied to
 * the design symbol part, or else to the main part.
 */
using System;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	public class SpotPartsCreateArg
	{
		/// <summary>
		/// Backing field for both SymbolRatioByViewScale and SymbolRatioByViewScaleW, so setting
		/// either one changes both.
		/// </summary>
		private SymbolRatioByViewScale symbolRatioByViewScale;

		/// <summary>
		/// Height ratio. While it is non-null, IsSymbolSizeWH is true and the width ratio is read
		/// from the shared field above.
		/// </summary>
		private SymbolRatioByViewScale symbolRatioByViewScaleH;

		public string ID;

		public PartsItem PartsItem;

		public PartsSpotInfo SpotInfo;

		public Point SpotPoint;

		public string FloorName;

		public SettingsProvider Parameter;

		public SettingsProvider ChainedItems;

		public PartsDatas Properties;

		public string PartsCode;

		public string PartsSubCode;

		public SpotCreateAlignmentHeights AlignmentHeight;

		public Matrix DefaultMatrix;

		public Matrix RotateMatrix;

		public Matrix ViewMatrix;

		public int AlignmentIndex;

		public bool IsSpotConnect;

		public Point RouteVector;

		public bool IsAutoHeight;

		public bool IsChangeSize;

		public bool IsSpot;

		public SpotPartsCommandArg.SingleTypes SingleType;

		public bool IsParametric;

		public bool IsPartsRotate;

		public bool IsXReverse;

		public bool IsScale;

		public double Scale;

		public string NonAggregate;

		public bool IsBillboard;

		public string PanelMsgText;

		public string DesignSymbolPartsID;

		/// <summary>
		/// When set, the instance GetParametersKeyWidthPartsItem builds keys from this item instead
		/// of PartsItem.
		/// </summary>
		public PartsItem DesignSymbolPartsItem;

		/// <summary>The design symbol part (the design symbol edit names it so).</summary>
		public PartsItem SymbolPartsItem { get { return DesignSymbolPartsItem; } }

		/// <summary>The full ID of the design symbol part, kept as the entity's symbol property.</summary>
		public string SymbolPartsName { get { return DesignSymbolPartsID; } }

		public bool IsPaperSymbol;

		public double SymbolSize;

		public double SymbolSizeX;

		public double SymbolSizeY;

		public double SymbolSizeZ;

		public PartsID DesignSymbolItemID;

		public LightDistributionData LightDistributionData;

		public bool ElBoard;

		public bool IsConnectMode;

		public int ConnectItemCount;

		public int ConnectAlignmentIndex;

		public bool IsReverseLeftSide;

		public bool AddRouteInfomationText;

		public FacilityEntity DiffuserEntity;

		public bool DiffuserBoxIsCreate;

		public bool DiffuserBoxChecked;

		public PartsItem DiffuserBoxPartsItem;

		public Point DiffuserBoxOffset;

		public bool ShowSprayWaterCircle;

		public int SprayWaterCircleRadius;

		public bool ShowSpeakerRange;

		public double SpeakerRangeRadius;

		public bool IsNoPrint;

		public bool IsDiffuserWithBox;

		public bool IsDiffuserMark;

		public bool IsBalloon;

		public DesignSymbolAirDirection AirDirection;

		public double MarkSize;

		public int DrawMark;

		public double Separation;

		public short LineThickness;

		public PartsItem DiffuserMarkPartsItem;

		public string UserPartsLayerName;

		public string Ifc4EntityClass;

		public SymbolRatioByViewScale SymbolRatioByViewScale
		{
			get => symbolRatioByViewScale;
            set => symbolRatioByViewScale = value;
        }

		/// <summary>
		/// Alias of SymbolRatioByViewScale: both read and write the same field.
		/// </summary>
		public SymbolRatioByViewScale SymbolRatioByViewScaleW
		{
			get => symbolRatioByViewScale;
            set => symbolRatioByViewScale = value;
        }

		public SymbolRatioByViewScale SymbolRatioByViewScaleH
		{
			get => symbolRatioByViewScaleH;
            set => symbolRatioByViewScaleH = value;
        }

		/// <summary>
		/// Becomes true only once a height ratio is set; a width ratio alone leaves it false.
		/// </summary>
		public bool IsSymbolSizeWH => symbolRatioByViewScaleH != null;

		/// <summary>
		/// ShowSpeakerRange is the only flag that starts true; unlisted flags keep false, and
		/// ViewMatrix keeps its type default.
		/// </summary>
		public SpotPartsCreateArg()
		{
			AlignmentHeight = SpotCreateAlignmentHeights.Root;
			IsAutoHeight = false;
			IsChangeSize = false;
			IsSpot = false;
			SingleType = SpotPartsCommandArg.SingleTypes.None;
			IsParametric = false;
			IsPartsRotate = false;
			IsXReverse = false;
			IsScale = false;
			Scale = 2.0;
			Matrix identity = Matrix.Identity;
			DefaultMatrix = identity;
			identity = Matrix.Identity;
			RotateMatrix = identity;
			PanelMsgText = null;
			DesignSymbolPartsID = null;
			DesignSymbolPartsItem = null;
			symbolRatioByViewScale = null;
			// Starts at 1, while AlignmentIndex keeps the int default of 0.
			ConnectAlignmentIndex = 1;
			AddRouteInfomationText = false;
			ShowSprayWaterCircle = false;
			SprayWaterCircleRadius = 0;
			ShowSpeakerRange = true;
			SpeakerRangeRadius = 10000.0;
			IsNoPrint = false;
			IsDiffuserWithBox = false;
			IsDiffuserMark = false;
			IsBalloon = false;
			AirDirection = DesignSymbolAirDirection.None;
			MarkSize = 10.0;
			Separation = 7.0;
			LineThickness = 0;
		}

		/// <summary>
		/// Overwrites this instance from arg, and a null arg leaves it unchanged. Fields not
		/// assigned below keep this instance's values, for example DesignSymbolPartsItem,
		/// LightDistributionData, DiffuserEntity, the diffuser mark and spray circle settings, and
		/// Ifc4EntityClass.
		/// </summary>
		public void Copy(SpotPartsCreateArg arg)
		{
			if (arg == null)
			{
				return;
			}
			ID = arg.ID;
			PartsItem = arg.PartsItem;
			SpotInfo = arg.SpotInfo;
			SpotPoint = arg.SpotPoint;
			FloorName = arg.FloorName;
			// The settings and property objects go through Clone, and a null source sets null
			// here.
			if (arg.Parameter != null)
			{
				Parameter = arg.Parameter.Clone();
			}
			else
			{
				Parameter = null;
			}
			if (arg.ChainedItems != null)
			{
				ChainedItems = arg.ChainedItems.Clone();
			}
			else
			{
				ChainedItems = null;
			}
			if (arg.Properties != null)
			{
				Properties = arg.Properties.Clone();
			}
			else
			{
				Properties = null;
			}
			PartsCode = arg.PartsCode;
			PartsSubCode = arg.PartsSubCode;
			AlignmentHeight = arg.AlignmentHeight;
			IsAutoHeight = arg.IsAutoHeight;
			IsChangeSize = arg.IsChangeSize;
			IsSpot = arg.IsSpot;
			SingleType = arg.SingleType;
			NonAggregate = arg.NonAggregate;
			IsParametric = arg.IsParametric;
			IsPartsRotate = arg.IsPartsRotate;
			IsXReverse = arg.IsXReverse;
			IsScale = arg.IsScale;
			Scale = arg.Scale;
			// Matrices, part items and points are assigned directly, without calling Clone.
			DefaultMatrix = arg.DefaultMatrix;
			RotateMatrix = arg.RotateMatrix;
			ViewMatrix = arg.ViewMatrix;
			AlignmentIndex = arg.AlignmentIndex;
			IsBillboard = arg.IsBillboard;
			DesignSymbolPartsID = arg.DesignSymbolPartsID;
			IsPaperSymbol = arg.IsPaperSymbol;
			SymbolSize = arg.SymbolSize;
			SymbolSizeX = arg.SymbolSizeX;
			SymbolSizeY = arg.SymbolSizeY;
			SymbolSizeZ = arg.SymbolSizeZ;
			if (arg.DesignSymbolItemID != null)
			{
				DesignSymbolItemID = arg.DesignSymbolItemID.Clone();
			}
			else
			{
				DesignSymbolItemID = null;
			}
			// The private ratio fields are copied directly, so the W alias follows the width ratio
			// with no separate step.
			if (arg.symbolRatioByViewScale != null)
			{
				symbolRatioByViewScale = arg.symbolRatioByViewScale.Clone();
			}
			else
			{
				symbolRatioByViewScale = null;
			}
			if (arg.symbolRatioByViewScaleH != null)
			{
				symbolRatioByViewScaleH = arg.symbolRatioByViewScaleH.Clone();
			}
			else
			{
				symbolRatioByViewScaleH = null;
			}
			ElBoard = arg.ElBoard;
			IsConnectMode = arg.IsConnectMode;
			ConnectItemCount = arg.ConnectItemCount;
			ConnectAlignmentIndex = arg.ConnectAlignmentIndex;
			IsReverseLeftSide = arg.IsReverseLeftSide;
			AddRouteInfomationText = arg.AddRouteInfomationText;
			DiffuserBoxChecked = arg.DiffuserBoxChecked;
			DiffuserBoxPartsItem = arg.DiffuserBoxPartsItem;
			DiffuserBoxOffset = arg.DiffuserBoxOffset;
			UserPartsLayerName = arg.UserPartsLayerName;
			ShowSpeakerRange = arg.ShowSpeakerRange;
			SpeakerRangeRadius = arg.SpeakerRangeRadius;
		}

		/// <summary>
		/// Passes the "AggregateGroupKey" value, with "" as GetValue's second argument, to
		/// AggregateInfos. A part with no Properties gives false.
		/// </summary>
		public bool IsElectricScaleParts()
		{
			PartsDatas properties = Properties;
			if (properties != null)
			{
                return AggregateInfos.IsElectricScaleGroupKey(properties.GetValue("AggregateGroupKey", ""));
            }
			return false;
		}

		/// <summary>
		/// Same lookup as IsElectricScaleParts, but tested against the general electric group keys.
		/// </summary>
		public bool IsElectricParts()
		{
			PartsDatas properties = Properties;
			if (properties != null)
			{
                return AggregateInfos.IsElectricGroupKey(properties.GetValue("AggregateGroupKey", ""));
            }
			return false;
		}

		/// <summary>
		/// Uses an exact, case-sensitive comparison with "Luminaire"; no Properties gives false.
		/// </summary>
		public bool IsLuminaire()
		{
			PartsDatas properties = Properties;
            if (properties != null)
            {
                return properties.GetValue("AggregateGroupKey", "") == "Luminaire";
            }
            return false;
		}

		/// <summary>
		/// Matches "Facility.Header" itself or any type name under "Facility.Header.", so
		/// "Facility.HeaderX" does not match. No part or no parent folder gives false.
		/// </summary>
		public bool IsFacilityHeader()
		{
			PartsFolder partsFolder = PartsItem?.ParentFolder;
			if (partsFolder != null)
			{
				string entityTypeName = partsFolder.EntityTypeName;
				if (entityTypeName.StartsWith("Facility.Header.") || entityTypeName == "Facility.Header")
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Either test is enough. The parent folder type "Facility.Machine.Speaker" is checked
		/// first, then the "Speaker" group key.
		/// </summary>
		public bool IsSpeaker()
		{
			PartsFolder partsFolder = PartsItem?.ParentFolder;
			if (partsFolder != null && partsFolder.EntityTypeName == "Facility.Machine.Speaker")
			{
				return true;
			}
			PartsDatas properties = Properties;
			if (properties != null)
			{
                if (properties.GetValue("AggregateGroupKey", "") == "Speaker")
                {
                    return true;
                }
			}
			return false;
		}

		/// <summary>
		/// Uses a prefix match, so any entity type name that begins with "Facility.Diffuser"
		/// counts.
		/// </summary>
		public bool IsDiffuser()
		{
			PartsFolder partsFolder = PartsItem?.ParentFolder;
			if (partsFolder != null)
			{
				if (partsFolder.EntityTypeName.StartsWith("Facility.Diffuser"))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A diffuser counts only when its part item has the "風量" property; any other part gives
		/// false.
		/// </summary>
		public bool IsSimulationDiffuser()
		{
			if (IsDiffuser())
			{
				PartsItem partsItem = PartsItem;
				if (partsItem == null)
				{
					return false;
				}
				return partsItem.ContainsProperty("風量");
			}
			return false;
		}

		/// <summary>
		/// Builds the key as prmKey.FolderID.ItemID. with a trailing valvavan; for example, "Size",
		/// "F1", "I2" gives "Size.F1.I2.". With no item, prmKey is returned unchanged.
		/// </summary>
		public static string GetParametersKeyWidthPartsItem(string prmKey, PartsItem PartsItem)
		{
			if (PartsItem == null)
			{
				return prmKey;
			}
			string itemID = PartsItem.ItemID;
			return prmKey + "." + PartsItem.FolderID + "." + itemID + ".";
		}

		/// <summary>
		/// Prefers the design symbol part over PartsItem, so the same prmKey maps to different keys
		/// for the two items. With neither set, prmKey comes back unchanged.
		/// </summary>
		public string GetParametersKeyWidthPartsItem(string prmKey)
		{
			if (DesignSymbolPartsItem == null)
			{
				return GetParametersKeyWidthPartsItem(prmKey, PartsItem);
			}
			return GetParametersKeyWidthPartsItem(prmKey, DesignSymbolPartsItem);
		}
	}
}
