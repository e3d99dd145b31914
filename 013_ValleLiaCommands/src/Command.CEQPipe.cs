/*
 * Builds drawing layers for imported CEQ items and creates pipe-side parts (chambers and cells)
 * from them. CEQImport_SetImportLayerCallback picks a layer name, pen colour, width, scale and
 * fill colour from the item's kind (machine, architecture, diffuser or facility). It then adds a
 * group name based on the import source, finds or creates the layer, and writes the layer ID back
 * onto the item and its entity. CEQImport_CreatePipe walks the pipe items, makes a Chamber for the
 * refrigerant-header code or a Cell via CEQImport_CreatePipe_Cell, and then runs
 * CEQImport_CreatePipe_DivideCellToRoot before CEQImport_CreatePipe_ExpandRootToCell. State is
 * shared through items.File: relation-number counters, the IFC layer-name map and the
 * layer-name-to-ID map.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;

using ValleLia.Math;


using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Facility;

using Color = System.Drawing.Color;
using Layer = ValleLia.Entities.Drawing.Layer;
using LayerCategory = ValleLia.Drawing.Layer.LayerCategory;

namespace ValleLia.Commands
{
    /// <summary>
    /// コマンド
    /// </summary>
    public abstract partial class Command
    {
        #region CEQImport_SetImportLayerCallback(items,item)
        /// <summary>
        /// CEQインポート用レイヤー登録
        /// </summary>
        /// <param name="items">CEQ伝票群</param>
        /// <param name="item">CEQ伝票</param>
        protected void CEQImport_SetImportLayerCallback(CEQItems items, CEQItem item)
        {
            // Every branch below is meant to fill this. An architecture item with no IFC layer
            // name and a BECodeL outside 1–10 leaves it empty, so only the sheet-name prefix added
            // later remains.
            string layerName = "";

            CEQImportFile ceqFile = items.File;
            // These defaults survive for machine and diffuser items, which set only the layer
            // name. rgb stays 0 wherever no branch assigns a fill colour.
            short penColor = 7;
            short penWidth = 1;
            short scale = 1;
            uint rgb = 0;

            PurposeCategory purposeCategory = null;
            PurposeItem purposeItem = null;

            // The branch order decides the classification: machine, then architecture, then
            // diffuser, and everything else is treated as a facility item. Only that last branch
            // consults purpose data and relation numbers.
            if (item.IsMachineItem)
            {
                // A layer name carried in the IFC data takes precedence over the fixed names.
                if (!string.IsNullOrEmpty(item.IfcLayerName))
                {
                    layerName = item.IfcLayerName;
                }
                else
                {
                    layerName = "機器・器具";
                }
            }
            else if (item.IsArchitectureItem)
            {
                if (!string.IsNullOrEmpty(item.IfcLayerName))
                {
                    layerName = item.IfcLayerName;
                    // With an IFC name, only BECodeL 10 changes the pen settings, using the same
                    // pen colour as case 10 of the fallback switch below.
                    if (item.BECodeL == 10)
                    {
                        penColor = 30;
                        penWidth = 1;
                        scale = 1;
                    }
                }
                else
                {
                    // The fallback switch on BECodeL sets name, pen colour, width, scale and fill
                    // for each major code. BECodeS refines codes 1 and 2, and codes 9 and 10 leave
                    // rgb at 0.
                    switch (item.BECodeL)
                    {
                        case 1:
                            if (item.BECodeS == 3)
                            {
                                layerName = "鉄骨柱";
                                // ToArgb packs alpha into the high byte, so (255,121,63,28)
                                // becomes 0xFF793F1C once cast to uint.
                                rgb = (uint)Color.FromArgb(255, 121, 063, 028).ToArgb();
                            }
                            else
                            {
                                layerName = "柱";
                                rgb = (uint)Color.FromArgb(255, 231, 231, 237).ToArgb();
                            }
                            penColor = 171;
                            penWidth = 1;
                            scale = 1;
                            break;
                        case 2:
                            if (item.BECodeS == 7)
                            {
                                layerName = "鉄骨梁";
                                rgb = (uint)Color.FromArgb(255, 121, 063, 028).ToArgb();
                            }
                            else
                            {
                                layerName = "梁";
                                rgb = (uint)Color.FromArgb(255, 231, 231, 237).ToArgb();
                            }
                            penColor = 171;
                            penWidth = 1;
                            // Beams use scale 3 and grid lines (case 9) use 6. Every other case
                            // uses 1.
                            scale = 3;
                            break;
                        case 3:
                            layerName = "壁";
                            penColor = 171;
                            penWidth = 1;
                            scale = 1;
                            rgb = (uint)Color.FromArgb(255, 231, 231, 237).ToArgb();
                            break;
                        case 4:
                            layerName = "床";
                            penColor = 171;
                            penWidth = 1;
                            scale = 1;
                            rgb = (uint)Color.FromArgb(255, 192, 192, 230).ToArgb();
                            break;
                        case 5:
                            layerName = "天井";
                            penColor = 171;
                            penWidth = 1;
                            scale = 1;
                            rgb = (uint)Color.FromArgb(255, 252, 252, 248).ToArgb();
                            break;
                        case 6:
                            layerName = "屋根";
                            penColor = 171;
                            penWidth = 1;
                            scale = 1;
                            rgb = (uint)Color.FromArgb(255, 231, 231, 237).ToArgb();
                            break;
                        case 7:
                            layerName = "フーチング";
                            penColor = 171;
                            penWidth = 1;
                            scale = 1;
                            rgb = (uint)Color.FromArgb(255, 231, 231, 237).ToArgb();
                            break;
                        case 8:
                            // The FG shape value selects window (1), door (2) or inspection
                            // opening (3). Any other value falls through to the generic opening
                            // layer.
                            int fg = item.Architecture.ShapeDatas.get_Int32("FG");
                            if (fg == 1)
                            {
                                layerName = "窓";
                                rgb = (uint)Color.FromArgb(255, 252, 252, 248).ToArgb();
                            }
                            else if (fg == 2)
                            {
                                layerName = "ドア";
                                rgb = (uint)Color.FromArgb(255, 252, 252, 248).ToArgb();
                            }
                            else if (fg == 3)
                            {
                                layerName = "点検口";
                                rgb = (uint)Color.FromArgb(255, 231, 231, 237).ToArgb();
                            }
                            else
                            {
                                layerName = "開口";
                                rgb = (uint)Color.FromArgb(255, 231, 231, 237).ToArgb();
                            }
                            penColor = 171;
                            penWidth = 1;
                            scale = 1;
                            break;
                        case 9:
                            layerName = "通り芯";
                            penColor = 7;
                            penWidth = 1;
                            scale = 6;
                            break;
                        case 10:
                            // Only the direction of MajorVector separates the two sleeve layers: a
                            // sleeve parallel to the Z axis goes to the floor-sleeve layer.
                            if (Point.ZVector.IsParallel(item.Architecture.MajorVector))
                            {
                                layerName = "スリーブ(床)";
                            }
                            else
                            {
                                layerName = "スリーブ";
                            }
                            penColor = 30;
                            penWidth = 1;
                            scale = 1;
                            break;
                    }
                }
            }
            else if (item.IsDiffuserItem)
            {
                if (!string.IsNullOrEmpty(item.IfcLayerName))
                {
                    layerName = item.IfcLayerName;
                }
                else
                {
                    layerName = "制気口";
                }
            }
            else
            {
                #region 登録の必要性なし
                // A RelationNo of 0 means no number has been assigned yet. "Other" items get -1
                // and are never numbered. The rest take the next counter for their purpose code.
                // For example, the first item with code C03 finds no entry, stores 1, is assigned
                // 1 and leaves 2; the second is assigned 2 and leaves 3.
                if (item.RelationNo == 0)
                {
                    if (item.IsOther == true) item.RelationNo = -1;
                    else
                    {
                        int currentRelationNo = 1;
                        if (ceqFile.RelationNos.TryGetValue(item.Facility.PurposeCode, out currentRelationNo) == false)
                        {
                            currentRelationNo = 1;
                            ceqFile.RelationNos.Add(item.Facility.PurposeCode, 1);
                        }
                        ceqFile.SetRelationNo(item, item.Facility.PurposeCode, currentRelationNo);
                        currentRelationNo++;
                        ceqFile.RelationNos[item.Facility.PurposeCode] = currentRelationNo;
                    }
                }
                #endregion
                #region 系統情報を取得
                string relationCode = item.Facility.PurposeCode;
                // The purpose is looked up by item type and purpose code. Its PurposeType,
                // BeBridgeCode5 and LayerName drive the colour override and the layer name below.
                CEQPurpose purpose = items.File.GetCEQPurpose(item.ItemType, relationCode);
                #endregion

                purposeCategory = null;
                purposeItem = null;

                #region 目的から、色を設定
                // This call fills purposeCategory and purposeItem by reference, which is why both
                // are reset to null just before it.
                ValleLia.Entities.Facility.Container.CEQ_FindPurposeItem(item, purpose.PurposeType, ref purposeCategory, ref purposeItem);
                // The facility's own Purpose wins. Otherwise the purpose item's colour is used,
                // with 0 replaced by 7.
                if (item.Facility.Purpose != null)
                {
                    penColor = item.Facility.Purpose.PenColor;
                }
                else 
                {
                    penColor = purposeItem.PenColor == 0 ? (short)7 : purposeItem.PenColor;
                }
                #region InfiPointsからの読込は、指定のレイヤ色を設定
                // For InfiPoints loads, "other" items take the dedicated etc colour and purposes
                // whose bridge code is "A00" take the pipe colour; the rest keep the purpose
                // colour. An IFC load from InfiPoints forces the pipe colour on every facility
                // item.
                if (ceqFile.IsInfiPointsLoad)
                {
                    if (item.IsOther)
                    {
                        penColor = ceqFile.InfiPointsEtcColorNo;
                    }
                    else if (purpose.BeBridgeCode5 == "A00")
                    {
                        penColor = ceqFile.InfiPointsPipeColorNo;
                    }
                }
                else if (ceqFile.IsInfiPointsLoadForIFC)
                {
                    penColor = ceqFile.InfiPointsPipeColorNo;
                }
                #endregion
                #region 線の太さを設定
                // A width of 0 becomes 9, and facility layers always use scale 1.
                penWidth = purposeItem.PenWidth == 0 ? (short)9 : purposeItem.PenWidth;
                scale = 1;
                #endregion
                #endregion

                #region レイヤー名の生成
                string partsSubSetName = "";
                // Only electric items get their parts subset name plus " - " in front of the
                // purpose layer name.
                if (item.IsElectricItem)
                {
                    var partsSubSet = item.Facility.PartsSubSet;
                    if (partsSubSet != null)
                    {
                        partsSubSetName = partsSubSet.Name + " - ";
                    }
                }

                if (!string.IsNullOrEmpty(item.IfcLayerName))
                {
                    // For example, IFC layer "P-1", no subset and purpose layer name "給水" give
                    // "P-1 (給水)".
                    layerName = item.IfcLayerName + " (" + partsSubSetName + purpose.LayerName + ")";
                    #region レイヤー情報にIfc＋機器種別名が、同一名で長さの異なるレイヤーが作成されていない

                    // IfcLayerNameExist keeps, per IFC layer name, the one composite name seen so
                    // far. As soon as a different composite shows up, the entry becomes "".
                    // Because a composite name always contains " (", that entry can never match
                    // again and stays "".
                    if (ceqFile.IfcLayerNameExist.ContainsKey(item.IfcLayerName))
                    {
                        if (ceqFile.IfcLayerNameExist[item.IfcLayerName] != layerName)
                        {
                            //レイヤ情報にないので、レイヤ名を使用していいかどうか判断
                            ceqFile.IfcLayerNameExist[item.IfcLayerName] = "";
                        }                        
                    }
                    else
                    {
                        ceqFile.IfcLayerNameExist[item.IfcLayerName] = layerName;
                    }
                    #endregion
                }
                else
                {
                    layerName = partsSubSetName + purpose.LayerName;
                }
                // The suffix keeps purposes apart by relation number unless IsLayerPurpose is set.
                // RelationNo 12 gives " [0012]", so items of one purpose with different relation
                // numbers land on different layers.
                if (item.IsOther) 
                {
                    layerName += " [その他]";
                }
                else if(!ceqFile.IsLayerPurpose)
                {
                    layerName += " [" + item.RelationNo.ToString("0000") + "]";
                }
                #endregion
            }
            // The sheet-name prefix applies to every item kind, after all the branches above.
            layerName = item.IfcTfasSheetName + layerName;

            #region レイヤーグループ名の作成
            // extentionName goes into the group name used to find a layer. extentionNameDisplay
            // goes into the group name given to a newly created layer. The two differ for IFC
            // loads.
            string extentionName = ceqFile.IsIfcLoad ? ".ifc":".ceq";
            string extentionNameDisplay = ceqFile.IsIfcLoad ? ".ifc（設備）" : ".ceq";
            if (string.IsNullOrEmpty(item.IfcTfasSheetName) == false)
            {
                extentionNameDisplay = ".ifc";
            }
            // Revit loads take precedence over InfiPoints loads, which take precedence over
            // InfiPoints-for-IFC loads. The latter two also rewrite the layer name, and the last
            // one also forces the pen colour.
            if (ceqFile.IsRevitLoad == true) 
            {
                extentionName = ".RebroLinkFromRevit";
                extentionNameDisplay = ".RebroLinkFromRevit（設備）";                
            }
            else if (ceqFile.IsInfiPointsLoad == true) 
            {
                if (item.IsOther)
                {
                    // This replaces the whole name, dropping the sheet-name prefix added above.
                    layerName = "その他(空調)" + " [その他]";
                }
                extentionName = "";
                extentionNameDisplay = "";
            }
            else if (ceqFile.IsInfiPointsLoadForIFC == true)
            {
                // Every item in an InfiPoints-for-IFC load collapses onto one layer per sheet,
                // whatever its kind.
                layerName = item.IfcTfasSheetName + "その他(ダクト)";
                extentionName = ".RebroLinkFromInfiPoints";
                extentionNameDisplay = ".RebroLinkFromInfiPoints";

                penColor = ceqFile.InfiPointsPipeColorNo;
            }
            // IFC sleeves get the sleeve tag appended after all the name building above, so it
            // comes last.
            if (ceqFile.IsIfcLoad && item.IsArchitectureItem && item.BECodeL == 10)
            {
                layerName += "(" + "スリーブ" + ")";
            }
            bool isConvertError = false;
            string ceqLayerName;
            // Filder loads take the group name from the item's sheet info. Without that info the
            // item is marked as a conversion error: fixed name, pen colour 1, no fill, an empty
            // lookup group, and the "汎用" group if a new layer is made.
            if (ceqFile.IsFromFilderLoad)
            {
                FromFilderPsetSheetInfo sheetInfo = item.IfcFilderSheetInfo;
                if (sheetInfo != null)
                {
                    ceqLayerName = sheetInfo.CreateModelLayerGroupName();
                }
                else
                {
                    isConvertError = true;
                    layerName = "変換エラー";
                    ceqLayerName = "";
                    penColor = 1;
                    rgb = 0;
                }
            }
            else
            {
                ceqLayerName = item.IfcTfasSheetName + ceqFile.LayerGrpName + extentionName;
            }
            #endregion
            #region 存在チェック（Infipointsはループ）
            Layer entLayer; 
            // For InfiPoints sources, a layer with the same name but a different pen colour is not
            // reused. The loop tries name(2), name(3) and so on, each built from the unsuffixed
            // name, until it finds a layer with the same colour or none at all. For example, if
            // "X" exists with colour 5 and penColor is 3, the loop tries "X(2)"; if that is
            // absent, the loop ends with null and "X(2)" is created below.
            if (ceqFile.IsInfiPointsLoad || ceqFile.IsInfiPointsLoadForIFC)
            {
                int layerIndex = 2;
                string cloneLayerName = layerName;
                entLayer = FindLayerEntity(layerName, ceqLayerName);
                if (entLayer != null) 
                {
                    while (true)
                    {
                        #region 色が同一：終了
                        if (entLayer.PenColor == penColor)
                        {
                            break;//終了
                        }
                        #endregion

                        #region レイヤ名と色の不一致：新しいもの作成
                        layerName = string.Format("{0}({1})", cloneLayerName, layerIndex);
                        layerIndex++;
                        entLayer = FindLayerEntity(layerName, ceqLayerName);
                        #endregion

                        if (entLayer == null) 
                        {
                            break;
                        }
                    }
                }
            }
            else 
            {
                // Other sources reuse any layer with the same name and group, regardless of its
                // colour.
                entLayer = FindLayerEntity(layerName, ceqLayerName);
                
            }
            #endregion
            #region 存在する場合
            // An existing layer is upgraded to the Facility category, with the purpose's pen
            // pattern, width, purpose and subset IDs, only if it is not Facility yet and the item
            // has a purpose.
            if (entLayer != null)
            {
                #region 移行したCADにはIfc未定義
                if (entLayer.Category != LayerCategory.Facility)
                {
                    if (item.Facility != null && item.Facility.Purpose != null)
                    {
                        entLayer.Category = LayerCategory.Facility;
                        entLayer.SinglePenPattern = item.Facility.Purpose.SinglePenPattern;
                        entLayer.SinglePenWidth = item.Facility.Purpose.SinglePenWidth;
                        entLayer.PurposeID = item.Facility.Purpose.ID;
                        entLayer.PartsSubSetID = item.Facility.Purpose.SubSetID;
                    }
                }
                #endregion
                item.LayerID = entLayer.ID;
            }
            #endregion
            #region 存在しない場合
            else
            {
                #region （新規レイヤー名:レイヤーグループ名）の生成
                string newLayerName;
                if (ceqFile.IsFromFilderLoad)
                {
                    newLayerName = isConvertError ? "汎用" : ceqLayerName;
                }
                else
                {
                    newLayerName = item.IfcTfasSheetName + ceqFile.LayerGrpName + extentionNameDisplay;
                }
                #endregion

                #region レイヤー作成
                // GetLayerID is given the MachineInfomation category along with the computed pen,
                // scale and fill values. The category is then corrected below according to the
                // item kind, so the cast from FindEntity must yield the layer just made.
                item.LayerID = GetLayerID(LayerCategory.MachineInfomation, layerName, newLayerName, penColor, penWidth, scale, 0, 0, rgb, ceqLayerName);
                entLayer = FindEntity(item.LayerID) as Layer;

                if (item.IsMachineItem)
                {
                    entLayer.Category = LayerCategory.MachineInfomation;
                }
                else if (item.IsArchitectureItem)
                {
                    if (item.BECodeL == 10)
                    {
                        entLayer.Category = LayerCategory.MachineInfomation;
                    }
                    else
                    {
                        entLayer.Category = LayerCategory.Architecture;
                    }
                    if (item.BECodeL == 8)
                    {
                        int fg = item.Architecture.ShapeDatas.get_Int32("FG");
                        // Window and door layers get opacity 50 in the layer mask. The dictionary
                        // is read, changed and assigned back so that the mask's setter receives
                        // the change.
                        if (fg == 1 || fg == 2)//窓かドア
                        {
                            var layerMaskEnt = GetLayerMaskEntity();
                            var opacities = layerMaskEnt.Opacities;
                            opacities[entLayer.ID] = 50;
                            layerMaskEnt.Opacities = opacities;
                        }
                    }
                }
                else
                {
                    if (item.Facility != null && item.Facility.Purpose != null)
                    {
                        entLayer.Category = LayerCategory.Facility;
                        entLayer.SinglePenPattern = item.Facility.Purpose.SinglePenPattern;
                        entLayer.SinglePenWidth = item.Facility.Purpose.SinglePenWidth;
                        entLayer.PurposeID = item.Facility.Purpose.ID;
                        entLayer.PartsSubSetID = item.Facility.Purpose.SubSetID;
                    }
                    else
                    {
                        entLayer.Category = LayerCategory.MachineInfomation;
                    }
                }
                #region レイヤ情報に登録
                // Only newly created layers are recorded in LayerCEQIDs, keyed by the final name
                // including any colour suffix.
                ceqFile.LayerCEQIDs[layerName] = item.LayerID;
                #endregion
                #endregion

            }
            #endregion

            #region 各アイテムに反映
            // Boxes and cells also receive the layer's PurposeID. Diffuser and machine entities
            // receive only the layer ID. Box is tested first, so an item that is both box and cell
            // updates only the box.
            item.LayerName = layerName;
            if (item.IsBox && item.Facility.Box.Entity != null)
            {
                item.Facility.Box.Entity.LayerID = entLayer.ID;
                item.Facility.Box.Entity.PurposeID = entLayer.PurposeID;
            }
            else if (item.IsCellCode && item.Facility.Cell != null && item.Facility.Cell.Entity != null)
            {
                item.Facility.Cell.Entity.LayerID = entLayer.ID;
                item.Facility.Cell.Entity.PurposeID = entLayer.PurposeID;
            }
            else if (item.IsDiffuserItem)
            {
                item.Diffuser.Entity.LayerID = item.LayerID;
            }
            else if (item.IsMachineItem)
            {
                item.Machine.Entity.LayerID = item.LayerID;
            }
            #endregion
        }
        #endregion

        #region CEQImport_CreatePipe(items,paintFlag)
        /// <summary>
        /// 配管作成する
        /// </summary>
        /// <param name="items"></param>
        /// <param name="paintFlag"></param>
        private void CEQImport_CreatePipe(CEQItems items, PaintFlags paintFlag)
        {
            // Each pipe item is handled inside its own try. A failure adds a message with its
            // CEQNo and BECode to ExceptionMessages and the loop moves on. Cell cleanup and
            // expansion run only after every item has been tried.
            foreach (CEQItem item in items.Values)
            {
                if (item.IsPipeItem)
                {
                    try
                    {
                        #region 冷媒ヘッダは、そのまま登録
                        // This BE code becomes a refrigerant-header Chamber. Other pipe items
                        // produce an entity only when they carry a cell code.
                        if (item.BECode == "B050122")
                        {
                            double width, height, depth;

                            // Width and height come from the first two pipe parameters. A
                            // non-positive RefrigerantDepth is replaced by the smaller of the two,
                            // capped at 100. For example, 300×150 gives 150, capped to 100, while
                            // 80×60 gives 60.
                            width = StringConvert.ToDouble(item.Pipe.Parameters[0]);
                            height = StringConvert.ToDouble(item.Pipe.Parameters[1]);
                            depth = item.Pipe.RefrigerantDepth;
                            if (depth <= 0)
                            {
                                depth = System.Math.Min(width, height);

                                if (depth > 100)
                                {
                                    depth = 100;//電気ラックは４００とか存在している。 
                                }
                            }

                            var cham = CreateEntity(typeof(Chamber)) as Chamber;
                            cham.PenColor = 0;
                            cham.PenWidth = 0;
                            cham.Paint = paintFlag;

                            // The stored value has the form "CEQNo : BECode".
                            // CEQImport_CreatePipe_DivideCellToRoot later splits on " : " to
                            // recover the CEQNo.
                            string key = "CEQCodeNo";
                            cham.set_PartsSystemData(key, item.CEQNo + " : " + item.BECode);

                            string partsName = "Facility.Chamber.RefrigerantHeader";
                            cham.EntityTypeName = partsName;
                            var file = items.File;
                            cham.PartsID = PartsID.GetRefrigerantHeaderPartsID().GetPartsIDByLanguage(file.SpotPartsTreeLanguage);

                            cham.WidthSize = width;
                            cham.HeightSize = height;
                            cham.DepthSize = depth;

                            cham.IsInsulation = false;
                            cham.InsulationType = false;
                            cham.set_Data(5, 0.0);
                            var facility = item.Facility;
                            // The normal is flipped to point upward or level, and the flipped
                            // vector is written back onto the facility.
                            if (facility.NormalVector.Z < 0)
                            {
                                facility.NormalVector *= -1;
                            }
                            PartsAlignmentInfo partsInfo = new PartsAlignmentInfo();
                            partsInfo.Scale = 1;
                            partsInfo.Vector = facility.MajorVector;
                            partsInfo.Normal = facility.NormalVector;
                            // The chamber is placed half its depth back along the normal from the
                            // base point. A depth of 100 puts it 50 below BasePoint along that
                            // normal.
                            Point offset = partsInfo.Normal * depth * 0.5;
                            Point distance = facility.BasePoint - offset;

                            partsInfo.Point = distance;
                            cham.PartsAlignmentInfo = partsInfo;
                            // A fresh box item holds the chamber. The layer callback reads
                            // item.Facility.Box.Entity when the item is a box.
                            item.Facility.Box = new CEQBoxItem();
                            item.Facility.Box.Entity = cham;
                        }
                        #endregion
                        else if (item.IsCellCode)
                        {
                            CEQImport_CreatePipe_Cell(items, item, paintFlag);                            
                        }                     
                    }
                    catch (Exception ex)
                    {
                        items.ExceptionMessages.Add("作成エラー:" + item.CEQNo + "[" + item.BECode + "] " + ex.Message);
                    }
                }
            }

            //先ず、Root配管から外れたものを探す
            CEQImport_CreatePipe_DivideCellToRoot(items);
            //次にCell同等に続いているものをCellに変換する
            CEQImport_CreatePipe_ExpandRootToCell(items);
        }
        #endregion

        #region CEQImport_CreatePipe_Cell(items, item, paintFlag)
        /// <summary>
        /// 配管作成する
        /// </summary>
        /// <param name="items"></param>
        /// <param name="item"></param>
        /// <param name="paintFlag"></param>
        private void CEQImport_CreatePipe_Cell(CEQItems items, CEQItem item, PaintFlags paintFlag)
        {
            // No cell entity is made, and parm.Entity stays unset, when the item has no cell code,
            // has no cell data, or has a BECodeM outside 1–6.
            if (item.IsCellCode == false) return;

            CEQCellItem parm = item.Facility.Cell;
            if (parm != null)
            {
                var cell = CreateEntity(typeof(Cell)) as Cell;
                // The cell takes whatever LayerID the item already holds at the time this runs.
                cell.LayerID = item.LayerID;
                cell.PenColor = 0;
                cell.PenWidth = 0;
                cell.Paint = paintFlag;

                string key = "CEQCodeNo";
                cell.set_PartsSystemData(key, item.CEQNo + " : " + item.BECode);

                #region 種別内の分類名
                // BECodeM 1, 2 and 3 map to distinct parts, while 4, 5 and 6 all share the
                // smaller-cell part. Any other code returns before the entity is stored.
                switch (item.BECodeM)
                {
                    case 1:
                        {
                            string partsName = "Facility.Cell.CubeCell";
                            cell.EntityTypeName = partsName;
                            var file = items.File;
                            cell.PartsID = PartsID.GetCubeCellPartsID().GetPartsIDByLanguage(file.SpotPartsTreeLanguage); ;
                        }
                        break;
                    case 2:
                        {
                            string partsName = "Facility.Cell.CylinderCell";
                            cell.EntityTypeName = partsName;
                            var file = items.File;
                            cell.PartsID = PartsID.GetCylinderCellPartsID().GetPartsIDByLanguage(file.SpotPartsTreeLanguage); ;
                        }
                        break;
                    case 3:
                        {
                            string partsName = "Facility.Cell.BiggerCell";
                            cell.EntityTypeName = partsName;
                            var file = items.File;
                            cell.PartsID = PartsID.GetBiggerCellPartsID().GetPartsIDByLanguage(file.SpotPartsTreeLanguage);
                        }
                        break;
                    case 4:
                        {
                            //トラップ桝
                            string partsName = "Facility.Cell.SmallerCell";
                            cell.EntityTypeName = partsName;
                            var file = items.File;
                            cell.PartsID = PartsID.GetSmallerCellPartsID().GetPartsIDByLanguage(file.SpotPartsTreeLanguage);
                        }
                        break;
                    case 5:
                        {
                            //ドロップ桝
                            string partsName = "Facility.Cell.SmallerCell";
                            cell.EntityTypeName = partsName;
                            var file = items.File;
                            cell.PartsID = PartsID.GetSmallerCellPartsID().GetPartsIDByLanguage(file.SpotPartsTreeLanguage);
                        }
                        break;
                    case 6:
                        {
                            //ためます
                            string partsName = "Facility.Cell.SmallerCell";
                            cell.EntityTypeName = partsName;
                            var file = items.File;
                            cell.PartsID = PartsID.GetSmallerCellPartsID().GetPartsIDByLanguage(file.SpotPartsTreeLanguage);
                        }
                        break;
                    default: 
                        return;//作成しない
                }
                #endregion

                #region 種別
                // Purpose code C03 gives the sewage kind and C04 the rainwater kind. Every other
                // code, including empty, gives the miscellaneous drainage kind.
                if (item.Facility.PurposeCode == "C03")
                {
                    cell.CellKind = "汚水桝";
                }
                else if (item.Facility.PurposeCode == "C04")
                {
                    cell.CellKind = "雨水桝";
                }
                else
                {
                    cell.CellKind = "雑排水桝";
                }
                #endregion
                #region 名称
                // CellName simply mirrors the kind.
                cell.CellName = cell.CellKind;//電線管などで使用してしまっているので、仕方なく。。
                #endregion
                #region 仕組み
                // CellSpec is set only for BECodeM 1–3. For those, BECodeS 2, 3 and 4 pick trap,
                // drop and catch basins, and any other value gives the invert basin; codes 4–6
                // leave CellSpec untouched.
                switch (item.BECodeM)
                {
                    case 1:
                    case 2:
                    case 3:
                        {
                            switch (item.BECodeS)
                            {
                                case 2:
                                    //トラップ桝
                                    cell.CellSpec = "トラップ桝";
                                    break;
                                case 3:
                                    cell.CellSpec = "ドロップ桝";
                                    break;
                                case 4: 
                                    cell.CellSpec = "ため桝";
                                    break;
                                default:
                                    //ｲﾝﾊﾞｰﾄ
                                    cell.CellSpec = "インバート桝";
                                    break;
                            }
                        }
                        break;
                }
                #endregion
                #region 泥厚さ
                cell.CellMudThick = 0;
                #endregion
                #region 竪厚さ
                //桝の厚みは40固定
                cell.CellSideThick = 40;
                #endregion
                #region 天厚さ
                cell.CellDepthThick = 0;
                #endregion
                #region マーク
                cell.CellMark="Mark1";
                #endregion
                #region 蓋名称
                cell.CellManholeName = parm.ManholeName;
                #endregion

                #region 規模(円桝の直径//角桝の幅（中身無々の計算)
                // The inner size is the outer width minus both 40-unit walls. A width of 450 gives
                // 370.
                double depth = cell.CellSideThick * 2;
                cell.CellSize = parm.Width - depth;
                #endregion
                #region 深さ（厚み無しの深さ）
                cell.CellDepthWithThick = parm.Depth;
                #endregion
                #region 二段桝の場合
                // Two-stage cells take the manhole size and slope depth from the second-stage
                // values. Other cells use the manhole width and leave CellSlopDepth as it is.
                if (parm.IsBiggerCell == true)
                {
                    //蓋規模（二段桝の直径）
                    cell.CellManholeSize = parm.Diameter2;
                    //勾配規模（二段桝の低い方の高さ：0は無く値から）
                    cell.CellSlopDepth = parm.Height2;
                }
                else 
                {
                    //蓋規模（規模に依存（２段目は変わらない）)
                    cell.CellManholeSize = parm.ManholeWidth;
                }
                #endregion
                #region 自動モード
                cell.CellAutoMode = false;
                #endregion

                // The cell is aligned on the major vector with the minor vector as its normal. It
                // is placed at BasePoint plus Depth along the minor vector, so a depth of 600
                // moves it 600 along that vector.
                PartsAlignmentInfo partsInfo = new PartsAlignmentInfo();
                partsInfo.Scale = 1;
                partsInfo.Vector = item.Facility.MajorVector;
                partsInfo.Normal = item.Facility.MinorVector;

                Point offset = item.Facility.MinorVector * parm.Depth;
                Point distance = item.Facility.BasePoint + offset;

                partsInfo.Point = distance;
                cell.PartsAlignmentInfo = partsInfo;

                // The entity is assigned last. CEQImport_CreatePipe_DivideCellToRoot skips any
                // cell whose Entity is still null.
                parm.Entity = cell;
            }
        }
        #endregion

        #region CEQImport_CreatePipe_DivideCellToRoot(items)
        /// <summary>
        /// 桝の接続点のうち、隣に要素が存在しないものを接続情報から外し、
        /// その接続先の配管から桝への接続を解除する
        /// </summary>
        /// <param name="items">CEQ読込群</param>
        private void CEQImport_CreatePipe_DivideCellToRoot(CEQItems items)
        {
            #region 隣に要素の無い接続点を集める
            // This maps each cell entity ID to the CEQNos of the neighbours whose connections were
            // dropped from that cell.
            Dictionary<uint, StringCollection> divideCells = new Dictionary<uint, StringCollection>();
            foreach (CEQItem item in items.Values)
            {
                if (item.IsCellCode == false) continue;
                CEQCellItem cellItem = item.Facility.Cell;
                if (cellItem == null || cellItem.Entity == null) continue;

                List<CEQConnectItem> openConnectItems = new List<CEQConnectItem>();
                Cell cell = cellItem.Entity;

                foreach (CEQConnectItem pipeCellConnectItem in cellItem.ConnectItems)
                {
                    #region 桝の隣に、要素が存在しないものを探す
                    // A null result means nothing is chained at that connect point and direction.
                    // Such points are collected first, so ConnectItems is not changed while the
                    // foreach is running over it.
                    var chained = cell.GetChainedItem(pipeCellConnectItem.Point, pipeCellConnectItem.Vector);
                    if (chained == null)
                    {
                        openConnectItems.Add(pipeCellConnectItem); continue;
                    }
                    #endregion
                }
                //該当する物があった場合、接続情報から外す
                if (openConnectItems.Count > 0)
                {
                    StringCollection connectInfos = new StringCollection();
                    foreach (CEQConnectItem cellConnect in openConnectItems)
                    {
                        cellItem.ConnectItems.Remove(cellConnect);
                        connectInfos.Add(cellConnect.NextCEQNo);
                    }
                    divideCells.Add(cell.ID, connectInfos);
                }
            }
            #endregion

            #region 外した接続先の配管から、桝への接続を解除する
            foreach (uint entID in divideCells.Keys)
            {
                var pipecell = FindEntity(entID) as Cell;
                if (pipecell != null)
                {
                    string[] delimiter = new string[] { " : " };
                    // The cell's own CEQNo is recovered from the "CEQNo : BECode" text written
                    // when the cell was created.
                    string cellKey = pipecell.get_PartsSystemData("CEQCodeNo").Split(delimiter, StringSplitOptions.RemoveEmptyEntries)[0];
                    #region 合致する配管を探す
                    StringCollection connectInfos = divideCells[entID];

                    foreach (CEQItem item in items.Values)
                    {
                        // Each matched CEQNo is removed from the list, so every dropped neighbour
                        // is handled once and the scan stops as soon as the list is empty.
                        if (connectInfos.Count == 0) break;
                        if (item.Pipe != null && connectInfos.Contains(item.CEQNo))
                        {
                            #region 合致した配管は、桝への接続先をリセット
                            connectInfos.Remove(item.CEQNo);
                            CEQFacilityItem facility = item.Facility;
                            if (facility != null)
                            {
                                CEQConnectItem[] cps = facility.ConnectItems;
                                for (int i = 0; i < cps.Length; i++)
                                {
                                    CEQConnectItem cp = cps[i];
                                    if (cp != null && cp.NextCEQNo == cellKey)
                                    {
                                        // "0" replaces the link, and only links pointing back at
                                        // this cell are reset. The write goes through the array
                                        // element, so it lands on the facility's own connect item.
                                        cps[i].NextCEQNo = "0";
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                    #endregion
                }
            }
            #endregion
        }
        #endregion
    }

}
