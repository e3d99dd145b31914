/*
 * Carries a set of selection criteria as public fields: boolean Enable flags, all false by
 * default, beside key and value fields that callers fill in. The constructor makes the three
 * string lists non-null. Clone produces a copy in which those lists, NearColors and
 * KeyCircuitNumInfo are duplicated, while arrays such as SharedViewportNames are shared with the
 * source.
 */
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    public class ExpandSelectInfo
    {
        /// <summary>
        /// Every flag starts false, and nothing in this class links a flag to its value field, so a
        /// caller that enables a criterion must also set the matching value.
        /// </summary>
        public bool EnableViewportName = false;
        public bool EnableSharedViewportNames = false;
        public bool EnableLayer = false;
        public bool EnableColor = false;
        public bool EnableCGColor = false;
        public bool EnablePattern = false;
        public bool EnableWidth = false;
        public bool EnableEntityType = false;
        public bool EnableNearColor = false;
        public bool EnableNearCGColor = false;
        public bool EnableFloor = false;
        public bool EnableHeight = false;
        /// <summary>
        /// Also false by default, and copied by Clone along with the Enable flags.
        /// </summary>
        public bool IsDistinctionByLayer = false;
        public bool EnableRoom = false;
        public bool EnableZone = false;
        public bool EnableEntityTree = false;
        public bool EnableCustomProperty = false;
        public bool EnableTextSize = false;
        public bool EnableTextSizeUp = false;
        public bool EnableTextSizeDown = false;
        public bool EnableGroup = false;
        public bool EnableItem = false;
        public bool EnableCircuitNumInfo = false;
        public bool EnableCircuitNumSubscript = false;
        public bool EnableCircuitNumSubscript2 = false;
        public bool EnableCircuitNumSubscript3 = false;
        public bool EnableBlinkPartition = false;
        public bool EnableSubscript = false;
        public bool EnableItemThickness = false;
        public bool EnableItemPurposeKind = false;
        public bool EnableItemPurposeGroupName = false;
        public bool EnableItemPurposeName = false;
        public bool EnableItemSize = false;
        public bool EnableZoneCategory = false;
        public bool EnableZoneName = false;
        public bool EnableArticleMarkMaterial = false;
        public bool EnableArticleMark = false;
        public bool EnableConstruct = false;
        public bool EnableElCableWiringMaterialGroup = false;
        public bool EnableElCableWiringMaterial = false;
        public bool EnableFireCompartmentType = false;
        public bool EnableFireCompartmentArea = false;
        public bool EnableFireProof = false;
        public bool EnableArchitectureInfoMaterialName = false;
        public bool EnableFireCompartmentPartsType = false;
        public bool EnableFireCompartmentPartsShape = false;
        public bool EnableFireCompartmentPartsCertificationNumber = false;
        public bool EnabledSelectModule = false;

        public string ViewportName;
        /// <summary>
        /// Clone shares this array with the copy, so a change to an element through one is seen by
        /// the other. Assign a new array to keep them apart.
        /// </summary>
        public string[] SharedViewportNames;
        /// <summary>
        /// Starts at 0. Clone does not copy it, so a clone always has 0 here.
        /// </summary>
        public uint ExternalID = 0;
        public uint LayerID;
        /// <summary>
        /// Color, Pattern and Width are shorts and CGColor is a uint, all copied as plain values by
        /// Clone.
        /// </summary>
        public short Color;
        public short Pattern;
        public short Width;
        public uint CGColor;
        /// <summary>
        /// The four IsByLayer flags default to false and are copied by Clone after the key fields.
        /// </summary>
        public bool IsByLayerColor;
        public bool IsByLayerPattern;
        public bool IsByLayerWidth;
        public bool IsByLayerCGColor;
        public string EntityType;
        /// <summary>
        /// Null unless a caller assigns it. Clone gives the copy its own collection with the same
        /// shorts in the same order, or leaves it null.
        /// </summary>
        public Int16Collection NearColors;
        /// <summary>
        /// The three NearBaseCGColor components are plain doubles, copied as they are.
        /// </summary>
        public double NearBaseCGColor_L;
        public double NearBaseCGColor_a;
        public double NearBaseCGColor_b;
        /// <summary>
        /// RoomNameList, ZoneValueList and EntityTreeNameList are created empty by the constructor,
        /// so they are not null unless reassigned.
        /// </summary>
        public List<string> RoomNameList;
        public string ZoneType;
        public List<string> ZoneValueList;
        public List<string> EntityTreeNameList;
        public string CustomPropertyParameter;
        public string CustomPropertyValue;
        public double KeyTextScale;
        public double KeyTextSize;
        public string KeyFloor;
        public string KeyHeight;
        public string KeyItem;
        /// <summary>
        /// Null by default. Clone builds a fresh instance and copies into it rather than sharing
        /// the reference.
        /// </summary>
        public ElectricCircuitNumberInfoEx KeyCircuitNumInfo;
        public string KeyCircuitNumSubscript;
        public string KeyCircuitNumSubscript2;
        public string KeyCircuitNumSubscript3;
        public string KeyBlinkPartition;
        public string KeySubscript;
        public double  KeyItemThickness;
        public string KeyItemPurposeKind;
        public string KeyItemPurposeGroupName;
        public string KeyItemPurposeName;
        public string KeyItemSize;
        public string ZoneCategory;
        public string ZoneName;
        public uint KeyArticleMarkMaterial;
        public ArticleMarkDetail KeyArticleMarkDetail;
        public uint KeyConstruct;
        public string KeyElCableWiringMaterialGroupName;
        public uint KeyElCableWiringMaterialID;
        public string KeyFireCompartmentPartsType;
        public string KeyFireCompartmentPartsShape;
        public string KeyFireCompartmentPartsCertificationNumber;
        public string KeyFireCompartmentType;
        public string KeyFireCompartmentArea;
        public string KeyFireProof;
        public string KeyArchitectureInfoMaterialName;

        /// <summary>
        /// Creating the three lists here lets Clone fill them with Clear and AddRange without null
        /// checks.
        /// </summary>
        public ExpandSelectInfo()
        {
            RoomNameList = new List<string>();
            ZoneValueList = new List<string>();
            EntityTreeNameList = new List<string>();
        }

        /// <summary>
        /// Copies every field except ExternalID into a new instance. Lists get fresh contents and
        /// NearColors and KeyCircuitNumInfo are duplicated; strings, arrays and
        /// KeyArticleMarkDetail are assigned as they are.
        /// </summary>
        public ExpandSelectInfo Clone()
        {
            var info = new ExpandSelectInfo();
            info.EnableViewportName = this.EnableViewportName;
            info.EnableSharedViewportNames = this.EnableSharedViewportNames;
            info.EnableLayer = this.EnableLayer;
            info.EnableColor = this.EnableColor;
            info.EnableCGColor = this.EnableCGColor;
            info.EnablePattern = this.EnablePattern;
            info.EnableWidth = this.EnableWidth;
            info.EnableEntityType = this.EnableEntityType;
            info.EnableNearColor = this.EnableNearColor; 
            info.EnableNearCGColor = this.EnableNearCGColor;
            info.EnableFloor = this.EnableFloor;
            info.EnableHeight = this.EnableHeight;
            info.IsDistinctionByLayer = this.IsDistinctionByLayer;
            info.EnableRoom = this.EnableRoom;
            info.EnableZone = this.EnableZone;
            info.EnableEntityTree = this.EnableEntityTree;
            info.EnableCustomProperty = this.EnableCustomProperty;
            info.EnableTextSize = this.EnableTextSize;
            info.EnableTextSizeUp = this.EnableTextSizeUp;
            info.EnableTextSizeDown = this.EnableTextSizeDown;
            info.EnableGroup = this.EnableGroup;
            info.EnableItem = this.EnableItem;
            info.EnableCircuitNumInfo = this.EnableCircuitNumInfo;
            info.EnableCircuitNumSubscript = this.EnableCircuitNumSubscript;
            info.EnableCircuitNumSubscript2 = this.EnableCircuitNumSubscript2;
            info.EnableCircuitNumSubscript3 = this.EnableCircuitNumSubscript3;
            info.EnableBlinkPartition = this.EnableBlinkPartition;
            info.EnableSubscript = this.EnableSubscript;
            info.EnableItemThickness = this.EnableItemThickness;
            info.EnableItemPurposeKind = this.EnableItemPurposeKind;
            info.EnableItemPurposeGroupName = this.EnableItemPurposeGroupName;
            info.EnableItemPurposeName = this.EnableItemPurposeName;
            info.EnableItemSize = this.EnableItemSize;
            info.EnableZoneCategory = this.EnableZoneCategory;
            info.EnableZoneName = this.EnableZoneName;
            info.EnableElCableWiringMaterialGroup = this.EnableElCableWiringMaterialGroup;
            info.EnableElCableWiringMaterial = this.EnableElCableWiringMaterial;
            info.EnableFireCompartmentType = this.EnableFireCompartmentType;
            info.EnableFireCompartmentArea = this.EnableFireCompartmentArea;
            info.EnableFireProof = this.EnableFireProof;
            info.EnableArchitectureInfoMaterialName = this.EnableArchitectureInfoMaterialName;
            info.EnableArticleMarkMaterial = this.EnableArticleMarkMaterial;
            info.EnableArticleMark = this.EnableArticleMark;
            info.EnableConstruct = this.EnableConstruct;
            info.EnableFireCompartmentPartsType = this.EnableFireCompartmentPartsType;
            info.EnableFireCompartmentPartsShape = this.EnableFireCompartmentPartsShape;
            info.EnableFireCompartmentPartsCertificationNumber = this.EnableFireCompartmentPartsCertificationNumber;

            info.EnabledSelectModule = this.EnabledSelectModule;

            info.ViewportName = this.ViewportName;
            info.SharedViewportNames = this.SharedViewportNames;
            info.LayerID = this.LayerID;
            info.Color = this.Color;
            info.Pattern = this.Pattern;
            info.Width = this.Width;
            info.CGColor = this.CGColor;
            info.EntityType = this.EntityType;
            // The new lists are already empty. AddRange throws ArgumentNullException if a source
            // list field was set to null.
            info.RoomNameList.Clear();
            info.RoomNameList.AddRange(this.RoomNameList);
            info.ZoneType = this.ZoneType;
            info.ZoneValueList.Clear();
            info.ZoneValueList.AddRange(this.ZoneValueList);
            info.EntityTreeNameList.Clear();
            info.EntityTreeNameList.AddRange(this.EntityTreeNameList);
            info.CustomPropertyParameter = this.CustomPropertyParameter;
            info.CustomPropertyValue = this.CustomPropertyValue;
            info.NearBaseCGColor_L = this.NearBaseCGColor_L;
            info.NearBaseCGColor_a = this.NearBaseCGColor_a;
            info.NearBaseCGColor_b = this.NearBaseCGColor_b;
            info.KeyTextScale = this.KeyTextScale;
            info.KeyTextSize = this.KeyTextSize;
            info.KeyFloor = this.KeyFloor;
            info.KeyHeight = this.KeyHeight;
            info.KeyItem = this.KeyItem;
            // A null source leaves the clone's KeyCircuitNumInfo null.
            if (this.KeyCircuitNumInfo != null)
            {
                info.KeyCircuitNumInfo = new ElectricCircuitNumberInfoEx();
                info.KeyCircuitNumInfo.Copy(KeyCircuitNumInfo);
            }
            info.KeyCircuitNumSubscript = this.KeyCircuitNumSubscript;
            info.KeyCircuitNumSubscript2 = this.KeyCircuitNumSubscript2;
            info.KeyCircuitNumSubscript3 = this.KeyCircuitNumSubscript3;
            info.KeyBlinkPartition = this.KeyBlinkPartition;
            info.KeySubscript = this.KeySubscript;
            info.KeyItemThickness = this.KeyItemThickness;
            info.KeyItemPurposeKind = this.KeyItemPurposeKind;
            info.KeyItemPurposeGroupName = this.KeyItemPurposeGroupName;
            info.KeyItemPurposeName = this.KeyItemPurposeName;
            info.KeyItemSize = this.KeyItemSize;
            info.ZoneCategory = this.ZoneCategory;
            info.ZoneName = this.ZoneName;
            info.KeyElCableWiringMaterialGroupName = this.KeyElCableWiringMaterialGroupName;
            info.KeyElCableWiringMaterialID = this.KeyElCableWiringMaterialID;
            info.KeyFireCompartmentType = this.KeyFireCompartmentType;
            info.KeyFireCompartmentArea = this.KeyFireCompartmentArea;
            info.KeyArticleMarkMaterial = this.KeyArticleMarkMaterial;
            info.KeyArticleMarkDetail = this.KeyArticleMarkDetail;
            info.KeyConstruct = this.KeyConstruct;
            info.KeyFireCompartmentPartsType = this.KeyFireCompartmentPartsType;
            info.KeyFireCompartmentPartsShape = this.KeyFireCompartmentPartsShape;
            info.KeyFireCompartmentPartsCertificationNumber = this.KeyFireCompartmentPartsCertificationNumber;
            info.KeyFireProof = this.KeyFireProof;
            info.KeyArchitectureInfoMaterialName = this.KeyArchitectureInfoMaterialName;

            info.IsByLayerColor = this.IsByLayerColor;
            info.IsByLayerPattern = this.IsByLayerPattern;
            info.IsByLayerWidth = this.IsByLayerWidth;
            info.IsByLayerCGColor = IsByLayerCGColor;

            // The copy is built element by element, so adding to or removing from either
            // collection later does not affect the other.
            if (this.NearColors != null)
            {
                info.NearColors = new Int16Collection();
                foreach (short color in this.NearColors)
                {
                    info.NearColors.Add(color);
                }
            }

            // The returned info shares no list with this one, so list edits on either side stay
            // separate.
            return info;
        }
    }
}
