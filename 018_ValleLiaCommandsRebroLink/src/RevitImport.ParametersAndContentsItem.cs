/*
 * Copies values from a Revit MEP part instance onto a facility entity during Revit import. It also
 * holds the per-contents state and the bounding-box types the import uses.
 * SetParametersToFacilityEntity first resolves a family mapping for the instance and stops if
 * there is none. It then fills the parts code from a named instance parameter and branches on the
 * entity's runtime type. Dampers, air-volume parts and silent elbows read mapped parameters
 * through ReplacementMappingMachine_GetMappingValue, and diffusers read the first connector's
 * flow. For air-volume parts it can swap the parts item and hands the new one back through the ref
 * argument. ContentsItem keeps empty, caller-filled collections for one Revit contents, and the
 * two bounding-info classes move, rotate and clone their boxes together.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;
using Drawing = ValleLia.Drawing;


namespace ValleLia.Commands.RebroLink
{
    /// <summary>
    ///     Revit MEP ファイルをインポートするコマンドクラス
    /// </summary>
    public partial class RevitImport : FacilityCommand
    {
        /// <summary>
        ///     Revit機械部品要素から設備エンティティにパラメータをセットする
        /// </summary>
        /// <param name="contentsItem"></param>
        /// <param name="mepPartsInstance"></param>
        /// <param name="fEntity"></param>
        /// <param name="boundingInfo"></param>
        /// <param name="partsFolder"></param>
        /// <param name="partsItem"></param>
        public void SetParametersToFacilityEntity(ContentsItem contentsItem, RevitMEPPartsInstance mepPartsInstance,
            FacilityEntity fEntity, TagRevitPartsBoundingInfo boundingInfo, PartsFolder partsFolder,
            ref PartsItem partsItem)
        {
            // mapping stays null unless the lookup fills it, and every branch below dereferences
            // it. The early return on a failed lookup therefore leaves the entity untouched,
            // including its parts code.
            RevitMEPFamilyMapping mapping = null;

            if (!mepMappings.TryGetFamilyMappingInfo(contentsItem.Contents, mepPartsInstance, ref mapping))
            {
                return;
            }

            //部品情報のパラメータから部品コードを取得
            if (fEntity.EnablePartsCode)
            {
                // The mapped parts code names an instance parameter, optionally wrapped in braces.
                // Text up to the first '{' and from the next '}' on is dropped, so "X{Code}Y"
                // becomes "Code", and a plain "Code" is used as is.
                string partsCode = mapping.PartsCode;
                int index = partsCode.IndexOf('{');
                if (index != -1)
                {
                    partsCode = partsCode.Substring(index + 1);
                }

                index = partsCode.IndexOf('}');
                if (index != -1)
                {
                    partsCode = partsCode.Substring(0, index);
                }

                // The first parameter whose name matches exactly wins; if none matches, PartsCode
                // keeps its previous value.
                foreach (var param in mepPartsInstance.Parameters)
                {
                    if (param.Name == partsCode)
                    {
                        fEntity.PartsCode = param.Value;
                        break;
                    }
                }
            }

            // Only one branch runs. IsInstanceOfType also matches subclasses, so the order of
            // these checks decides which branch a derived type takes.
            if (typeof(Damper).IsInstanceOfType(fEntity))
            {
                var damper = (Damper)fEntity;
                // Each ref variable starts at a default that stays in place if the mapping call
                // leaves the argument unchanged.
                string typeOfDamper = "";

                ReplacementMappingMachine_GetMappingValue(contentsItem, fEntity, mepPartsInstance, partsFolder,
                    partsItem, mapping.Parameters["Parametric.ダンパーの種類"], ref typeOfDamper);

                // The mapped damper type is a name; the DamperType value list turns it into the
                // code stored as both Code and DisplayType.
                string damperCode = Application.ValueLists_JP["DamperType"].get_ValueOfName(typeOfDamper);
                damper.Code = damperCode;
                damper.DisplayType = damperCode;

                string name = "";

                ReplacementMappingMachine_GetMappingValue(contentsItem, fEntity, mepPartsInstance, partsFolder,
                    partsItem, mapping.Parameters["Parametric.名称"], ref name);

                // The mapped name goes to UsersCode as read, with no value-list conversion.
                damper.UsersCode = name;

                string lineDispType = "";

                ReplacementMappingMachine_GetMappingValue(contentsItem, fEntity, mepPartsInstance, partsFolder,
                    partsItem, mapping.Parameters["Parametric.羽の表示"], ref lineDispType);

                // The mapped blade display value is stored unchanged as Lines.
                damper.Lines = lineDispType;
            }
            else if (typeof(AirVolume).IsInstanceOfType(fEntity))
            {
                var airVolume = (AirVolume)fEntity;
                // Sizes default to the instance's bounding box: depth for the thickness variable
                // and height for the width variable, each passed through Calc.Round with 2.
                double thickness = Calc.Round(boundingInfo.BoundingBox.Depth, 2);
                double width = Calc.Round(boundingInfo.BoundingBox.Height, 2);

                // When the mapped automatic-size flag is false, the mapped BW and BH values
                // replace the bounding-box sizes. Each is 10 if its call does not set it.
                bool automaticAcquisitionOfSize = false;

                ReplacementMappingMachine_GetMappingValue(contentsItem, fEntity, mepPartsInstance, partsFolder,
                    partsItem, mapping.Parameters["Parametric.サイズの自動取得"], ref automaticAcquisitionOfSize);

                if (!automaticAcquisitionOfSize)
                {
                    double parameterThickness = 10;
                    double parameterWidth = 10;

                    ReplacementMappingMachine_GetMappingValue(contentsItem, fEntity, mepPartsInstance, partsFolder,
                        partsItem, mapping.Parameters["Parametric.BW(幅)"], ref parameterWidth);
                    ReplacementMappingMachine_GetMappingValue(contentsItem, fEntity, mepPartsInstance, partsFolder,
                        partsItem, mapping.Parameters["Parametric.BH(厚み)"], ref parameterThickness);

                    thickness = parameterThickness;
                    width = parameterWidth;
                }

                airVolume.Width = thickness;
                airVolume.Thickness = width;

                // The entity's own parts folder is searched with the new sizes, Width first and
                // then Thickness. A null folder or no match keeps the current parts item.
                var partsFolderForAirVolume = fEntity.GetPartsFolder();
                if (partsFolderForAirVolume != null)
                {
                    double[] parameters = { airVolume.Width, airVolume.Thickness };
                    var newPartsItem = MappingPartsControl.GetPartsItem(partsFolderForAirVolume, parameters);
                    // Only a different parts ID re-points the entity, together with its sheet
                    // revision. The ref partsItem is then updated so the caller continues with the
                    // matching item.
                    if (newPartsItem != null && partsItem.PartsID != newPartsItem.PartsID)
                    {
                        fEntity.SetPartsID(newPartsItem.PartsID, newPartsItem.SheetRevisionID);
                        partsItem = newPartsItem;
                    }
                }
            }
            else if (typeof(SilentElbow).IsInstanceOfType(fEntity))
            {
                // The numeric defaults of 10 are what get written to the entity whenever the
                // mapping calls leave them unchanged.
                string typeOfSilentElbow = "";
                double radius = 10.0;
                double offset = 10.0;
                double insulationThickness = 10.0;

                ReplacementMappingMachine_GetMappingValue(contentsItem, fEntity, mepPartsInstance, partsFolder,
                    partsItem, mapping.Parameters["Parametric.曲がり形状"], ref typeOfSilentElbow);

                ReplacementMappingMachine_GetMappingValue(contentsItem, fEntity, mepPartsInstance, partsFolder,
                    partsItem, mapping.Parameters["Parametric.RI(内半径)"], ref radius);

                ReplacementMappingMachine_GetMappingValue(contentsItem, fEntity, mepPartsInstance, partsFolder,
                    partsItem, mapping.Parameters["Parametric.L(長さ)"], ref offset);

                ReplacementMappingMachine_GetMappingValue(contentsItem, fEntity, mepPartsInstance, partsFolder,
                    partsItem, mapping.Parameters["Parametric.保温厚"], ref insulationThickness);

                string typeOfSilentElbowCode = Application.ValueLists_JP["SilentElbowType"]
                    .get_ValueOfName(typeOfSilentElbow);

                // The elbow type is set only when the SilentElbowType list yields a non-empty
                // code, so an unknown name leaves the existing type. The three sizes below are
                // always written, as strings.
                if (!string.IsNullOrEmpty(typeOfSilentElbowCode))
                {
                    fEntity.SetParameter(nameof(SilentElbow.SilentElbowType), typeOfSilentElbowCode);
                }

                fEntity.SetParameter(nameof(SilentElbow.CurveRadiusOfInside), radius.ToString());
                fEntity.SetParameter(nameof(SilentElbow.SilentElbowOffset), offset.ToString());
                fEntity.SetParameter(nameof(SilentElbow.InsulationThickness), insulationThickness.ToString());
            }

            else if (typeof(Diffuser).IsInstanceOfType(fEntity))
            {
                var diffuser = (Diffuser)fEntity;
                // Only the first connector is read, because the loop exits after one pass. With no
                // connectors, AirVolumeInput is left as it was. The flow is multiplied by a fixed
                // factor before it is stored.
                foreach (var connector in mepPartsInstance.Connectors)
                {
                    //系統が吹き出し口の場合は、制気口の連結する風量配管から取得
                    diffuser.AirVolumeInput = connector.Flow * 101.9406477312;
                    break;
                }
            }
        }



        /// <summary>
        /// Holds the lookup tables and element lists gathered for one RevitContents during import.
        /// The constructor creates every collection empty, and the private fields are never
        /// reassigned. Each property therefore returns the same non-null instance, which callers
        /// fill and read directly.
        /// </summary>
        public class ContentsItem
        {
            private RevitContents contents;

            private Dictionary<int, uint> replaceGeneralLayerIDs;
            private Dictionary<int, uint> replaceArchitectureLayerIDs;
            private Dictionary<int, uint> replaceFacilityLayerIDs;
            private Dictionary<int, uint> replaceSleeveLayerIDs;
            private Dictionary<int, uint> replaceElectricalLayerIDs;
            private Dictionary<string, uint> replaceTransparentLayerIDs;

            private Dictionary<uint, int> entityOfTransparents;
            private Dictionary<int, string> levelNames;
            private Dictionary<int, double> levelHeights;
            private Dictionary<int, DbEntities> importedEntities;
            private Dictionary<int, PartsItem> importedPartsItems;
            private CEQImportFile ceqFile;

            private List<RevitElement> architectureElements;
            private List<RevitMEPWire> wireElements;
            private Dictionary<string, CEQConnectItem> connectItemDictionary;
            private Dictionary<int, CEQItem> ceqItemOfElements;
            private Dictionary<string, RevitElement> elementsOfCEQNo;

            private Dictionary<int, bool> reverseConnectorElements;


            /// <summary>
            /// contents is not checked. Because ContentsID reads through it, a null argument fails
            /// only when ContentsID is read.
            /// </summary>
            public ContentsItem(RevitContents contents)
            {
                this.contents = contents;
                replaceGeneralLayerIDs = new Dictionary<int, uint>();
                replaceArchitectureLayerIDs = new Dictionary<int, uint>();
                replaceFacilityLayerIDs = new Dictionary<int, uint>();
                replaceSleeveLayerIDs = new Dictionary<int, uint>();
                replaceElectricalLayerIDs = new Dictionary<int, uint>();
                replaceTransparentLayerIDs = new Dictionary<string, uint>();
                entityOfTransparents = new Dictionary<uint, int>();
                levelNames = new Dictionary<int, string>();
                levelHeights = new Dictionary<int, double>();
                importedEntities = new Dictionary<int, DbEntities>();
                importedPartsItems = new Dictionary<int, PartsItem>();
                ceqFile = new CEQImportFile();
                architectureElements = new List<RevitElement>();
                wireElements = new List<RevitMEPWire>();
                connectItemDictionary = new Dictionary<string, CEQConnectItem>();
                ceqItemOfElements = new Dictionary<int, CEQItem>();
                elementsOfCEQNo = new Dictionary<string, RevitElement>();
                reverseConnectorElements = new Dictionary<int, bool>();
            }

            public RevitContents Contents => contents;

            public int ContentsID => contents.ContentsID;

            /// <summary>
            ///     general-layer
            /// </summary>
            public Dictionary<int, uint> ReplaceGeneralLayerIDs => replaceGeneralLayerIDs;

            /// <summary>
            ///     architecture-layers
            /// </summary>
            public Dictionary<int, uint> ReplaceArchitectureLayerIDs => replaceArchitectureLayerIDs;

            /// <summary>
            ///     Facility layers
            /// </summary>
            public Dictionary<int, uint> ReplaceFacilityLayerIDs => replaceFacilityLayerIDs;


            /// <summary>
            ///     Sleeve layers
            /// </summary>
            public Dictionary<int, uint> ReplaceSleeveLayerIDs => replaceSleeveLayerIDs;

            public Dictionary<int, uint> ReplaceElectricalLayerIDs => replaceElectricalLayerIDs;

            public Dictionary<string, uint> ReplaceTransparentLayerIDs => replaceTransparentLayerIDs;



            public Dictionary<uint, int> EntityOfTransparents => entityOfTransparents;

            public Dictionary<int, string> LevelNames => levelNames;

            public Dictionary<int, double> LevelHeights => levelHeights;

            public Dictionary<int, DbEntities> ImportedEntities => importedEntities;

            public Dictionary<int, PartsItem> ImportedPartsItems => importedPartsItems;

            public CEQImportFile CEQFile => ceqFile;

            public List<RevitElement> ArchitectureElements => architectureElements;

            public List<RevitMEPWire> WireElements => wireElements;

            public Dictionary<string, CEQConnectItem> ConnectItemDictionary => connectItemDictionary;

            public Dictionary<int, CEQItem> CeqItemOfElements => ceqItemOfElements;

            public Dictionary<string, RevitElement> ElementsOfCEQNo => elementsOfCEQNo;
            public Dictionary<int, bool> ReverseConnectorElements => reverseConnectorElements;
        }

        /// <summary>
        /// Revit設備タグ部品の境界情報
        /// </summary>
        public class TagRevitPartsBoundingInfo
        {
            /// <summary>
            /// BoundingBox supplies the default air-volume sizes in SetParametersToFacilityEntity,
            /// from its depth and height.
            /// </summary>
            public ValleLia.Math.Box BoundingBox;
            public ValleLia.Math.Box ChamberBoundingBox;
            public ValleLia.Math.Box DiffuserBoundingBox;
            public ValleLia.Drawing.Text.Alignment XAlignment;
            public ValleLia.Drawing.Text.Alignment YAlignment;
            public ValleLia.Drawing.Text.Alignment ZAlignment;

            /// <summary>
            /// クローンを返す
            /// </summary>
            public TagRevitPartsBoundingInfo Clone()
            {
                // Copies all six fields into a new instance by plain assignment.
                var info = new TagRevitPartsBoundingInfo();
                info.BoundingBox = this.BoundingBox;
                info.ChamberBoundingBox = this.ChamberBoundingBox;
                info.DiffuserBoundingBox = this.DiffuserBoundingBox;
                info.XAlignment = this.XAlignment;
                info.YAlignment = this.YAlignment;
                info.ZAlignment = this.ZAlignment;

                return info;
            }

            /// <summary>
            /// Applies the same translation to all three boxes so they stay placed relative to one
            /// another. The alignments are left as they are.
            /// </summary>
            public void Move(ValleLia.Math.Point vector)
            {
                this.BoundingBox += vector;
                this.ChamberBoundingBox += vector;
                this.DiffuserBoundingBox += vector;
            }
            /// <summary>
            /// Transforms all three boxes by the same matrix. The matrix applies to the boxes as
            /// they stand, so calling Move before or after Rotate can give different boxes.
            /// </summary>
            public void Rotate(ValleLia.Math.Matrix matrix)
            {
                this.BoundingBox *= matrix;
                this.ChamberBoundingBox *= matrix;
                this.DiffuserBoundingBox *= matrix;
            }
        }
        /// <summary>
        /// Rebro設備タグ部品の境界情報
        /// </summary>
        public class TagRebroPartsBoundingInfo
        {
            public ValleLia.Math.Box BoundingBox;
            public ValleLia.Drawing.Text.Alignment XAlignment;
            public ValleLia.Drawing.Text.Alignment YAlignment;
            public ValleLia.Drawing.Text.Alignment ZAlignment;

            /// <summary>
            /// クローンを返す
            /// </summary>
            public TagRebroPartsBoundingInfo Clone()
            {
                // Copies the box and the three alignments into a new instance by plain assignment.
                var info = new TagRebroPartsBoundingInfo();
                info.BoundingBox = this.BoundingBox;
                info.XAlignment = this.XAlignment;
                info.YAlignment = this.YAlignment;
                info.ZAlignment = this.ZAlignment;

                return info;
            }

            /// <summary>
            /// Only BoundingBox moves here and in Rotate; the alignments stay fixed.
            /// </summary>
            public void Move(ValleLia.Math.Point vector)
            {
                this.BoundingBox += vector;
            }
            public void Rotate(ValleLia.Math.Matrix matrix)
            {
                this.BoundingBox *= matrix;
            }
        }
    }
}
