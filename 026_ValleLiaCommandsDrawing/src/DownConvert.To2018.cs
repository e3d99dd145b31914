/*
 * Brings a drawing's entities back into a form an older file version can hold, working on the
 * objects that `FindEntities` returns. Most steps either change matching entities in place or
 * collect them into one `DbEntities` list and remove that list with a single `DeleteEntities` call
 * after the loop. `ChangeNotSubScriptKey` rebuilds a parts item for each symbol entity so that its
 * subscripts become plain text parts. It registers new user design symbols or cloned sheets in the
 * database's parts-sheet cache, then points the entity at the new item. The other steps rename
 * entity types, trim hot-water purpose codes, and delete entities and format tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using ElectricBoardManagementInfo = ValleLia.Entities.Facility.ElectricBoardManagementInfo;
using ElectricBoardTypeSetting = ValleLia.Entities.Facility.ElectricBoardTypeSetting;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 従来バージョンへのダウン変換コマンドクラス
    /// </summary>
    public partial class DownConvert : Command
    {
        #region メソッド

        #region ChangeNotSubScriptKey
        /// <summary>
        /// Turns each qualifying facility entity's subscripts into ordinary text parts of a new or
        /// cloned parts item, then points the entity at that item. The source is the entity's
        /// symbol parts item, or its ordinary parts item when there is no symbol item. The new item
        /// gets the entity's subscript texts first, then copies of the source's own parts, all with
        /// one view mask. When nothing is copied from the source, a placeholder shape is made
        /// instead.
        /// </summary>
        private void ChangeNotSubScriptKey()
        {
            // Parts IDs (as strings) already known to hold a Text primitive, so later entities
            // that share a parts item skip the scan and go straight to conversion.
            HashSet<string> convertedremoveds = new HashSet<string>();
            // Parts IDs already scanned and found without text; entities using them are converted
            // only when they carry subscripts of their own.
            HashSet<string> convertednotremoveds = new HashSet<string>();

            foreach (DbEntity ent in this.FindEntities())
            {
                #region entity
                FacilityEntity entity = ent as FacilityEntity;
                if (entity == null)
                    continue;

                if (!entity.EnableSubscript())
                {
                    // An entity without subscript support is still handled only when it is both an
                    // electric box and an electric design symbol; failing either test skips it.
                    if ((!entity.IsElBox()) || (!entity.IsElectricDesignSymbol()))
                        continue;
                }

                PartsItem src_partsitem = entity.GetSymbolPartsItem();
                bool is_removeded = true;
                bool isuse_userparts = true;
                // No symbol item: use the ordinary parts item, and mark `is_removeded` false so
                // only Symbol-view parts count in the text scan. `isuse_userparts` becomes true
                // only when this fallback item is not a user part; when a symbol item exists it
                // stays true.
                if (src_partsitem == null)
                {
                    src_partsitem = entity.GetPartsItem();
                    is_removeded = false;
                    if (src_partsitem == null)
                        continue;
                    isuse_userparts = !src_partsitem.IsUserParts();
                }

                // Run the text scan at most once per parts ID. A hit stores the ID in
                // `convertedremoveds`, a miss stores it in `convertednotremoveds`, and later
                // entities reuse the stored result.
                if (!convertedremoveds.Contains(src_partsitem.PartsID.ToString()))
                {
                    bool isadd = false;
                    if (!convertednotremoveds.Contains(src_partsitem.PartsID.ToString()))
                    {
                        foreach (Part part in src_partsitem.Parts.Values)
                        {
                            // With a fallback item, parts outside the Symbol view are ignored.
                            // With a symbol item, every part is scanned whatever its mask.
                            if ((!is_removeded) && (!part.ViewMask.HasFlag(Part.ViewMaskFlags.Symbol)))
                                continue;

                            if (part.Primitive is ValleLia.Primitives.Text)
                            {
                                convertedremoveds.Add(src_partsitem.PartsID.ToString());
                                isadd = true;
                                break;
                            }
                        }

                        if (!isadd)
                            convertednotremoveds.Add(src_partsitem.PartsID.ToString());
                    }

                    // Skipped only when the item has no text and the entity has no subscripts,
                    // because there is then nothing to convert.
                    if ((!isadd) && (entity.SymbolSubScriptCount == 0))
                        continue;
                }

                PartsItem dest_partsitem = null;
                // Three ways to get the target item. With a symbol source, make a new user design
                // symbol under a new GUID and copy the folder's and the item's property data into
                // it. With a non-user fallback source, make a bare new design symbol. Otherwise
                // clone the whole source sheet and edit the copy.
                if (is_removeded)
                {
                    dest_partsitem = this.Database.CachePartsSheets.CreateUserDesignSymbol(ValleLia.Math.GUID.NewID, null);
                    PartsFolder src_folder = src_partsitem.ParentFolder;
                    dest_partsitem.ParentFolder.PropertyDatasReferrer.SetDatas(src_folder.PropertyDatasReferrer);
                    dest_partsitem.PropertyDatasReferrer.SetDatas(src_partsitem.PropertyDatasReferrer);
                }
                else if (isuse_userparts)
                {
                    dest_partsitem = this.Database.CachePartsSheets.CreateUserDesignSymbol(ValleLia.Math.GUID.NewID, null);
                }
                else
                {
                    // The clone gets a fresh sheet ID so it does not collide with the source
                    // sheet. The target item is then looked up inside the clone by the source's
                    // folder and item IDs, and the clone is added to the cache.
                    PartsSheet dest_sheet = src_partsitem.ParentSheet.Clone();
                    dest_sheet.SheetID = ValleLia.Math.GUID.NewID;
                    string item_id = src_partsitem.ItemID;
                    dest_partsitem = dest_sheet.GetPartsItem(src_partsitem.FolderID, item_id);
                    this.CachePartsSheets.Add(dest_sheet, true);

                    // The existing ViewType flags are kept and Symbol is added. For example, Front
                    // becomes Front|Symbol. The "記号登録済み" and IsPlaneViewInSingle properties are
                    // then written as TRUE and False.
                    Part.ViewMaskFlags view = StringConvert.ToEnum<Part.ViewMaskFlags>(src_partsitem.GetPropertyValue("ViewType", ""));
                    view |= Part.ViewMaskFlags.Symbol;
                    string source = "";
                    uint val_view = (uint)view;
                    string type_view = "ViewType";
                    dest_partsitem.PropertyDatasReferrer.SetData(type_view, ((Part.ViewMaskFlags)val_view).ToString(), source, PartsDataTypes.CommonProperty);

                    string source2 = "";
                    string val2 = "TRUE";
                    string type2 = "記号登録済み";
                    dest_partsitem.PropertyDatasReferrer.SetData(type2, val2, source2, PartsDataTypes.CommonProperty);

                    string source3 = "";
                    string val3 = "False";
                    string type3 = "IsPlaneViewInSingle";
                    dest_partsitem.PropertyDatasReferrer.SetData(type3, val3, source3, PartsDataTypes.CommonProperty);
                }

                // Built from scratch and assigned to the target item as a whole near the end, so
                // none of the target's earlier parts are kept.
                Dictionary<string, Databases.Part> dest_parts = new Dictionary<string, Part>();

                // Taken from the source before any changes, so the target copies the source's
                // single-view scale and paper mode unless the placeholder path below resets them.
                double old_base_scale = src_partsitem.SingleBaseScale;
                bool old_paper_mode = src_partsitem.SinglePaperMode;

                int count = 0;
                // Mask given to every generated part: Design when `isuse_userparts` is true,
                // otherwise Symbol.
                Databases.Part.ViewMaskFlags view_hidden = Part.ViewMaskFlags.Symbol;
                if (isuse_userparts)
                    view_hidden = Part.ViewMaskFlags.Design;

                // Entity subscripts get the first generated names. With two subscripts the keys
                // are DownConvert0(Text) and DownConvert1(Text), and count ends at 2. Source texts
                // then continue from there.
                for (int i = 0; i < entity.SymbolSubScriptCount; ++i)
                {
                    Part part = new Part();
                    part.Primitive = entity.get_SymbolSubScriptPrimitive(i);
                    part.ViewMask = view_hidden;
                    dest_parts.Add("DownConvert" + count + "(Text)", part);

                    ++count;
                }

                // Stays true only if no source part gets copied into the new mask. In that case a
                // placeholder shape is made below.
                bool isremoveonly = true;
                if (isuse_userparts)
                {
                    // With a symbol source, parts in any view are copied. With a fallback source,
                    // only parts whose mask shares the Symbol flag are copied.
                    Part.ViewMaskFlags removeview = Part.ViewMaskFlags.All;
                    if (!is_removeded)
                        removeview = Part.ViewMaskFlags.Symbol;

                    foreach (KeyValuePair<string, Part> pair in src_partsitem.Parts)
                    {
                        if ((pair.Value.ViewMask & removeview) == 0)
                            continue;

                        string name = pair.Key;

                        if (pair.Value.Primitive is ValleLia.Primitives.Text)
                        {
                            // Source texts under subscript keys are dropped, because the entity's
                            // own subscripts added above take their place. Other texts are renamed
                            // with the running counter.
                            if (PartsItem.IsSymbolSubScriptKey(name))
                                continue;

                            name = "DownConvert" + count + "(Text)";
                            ++count;
                        }

                        Part part = (Part)pair.Value.Clone();
                        part.ViewMask = view_hidden;
                        dest_parts.Add(name, part);

                        isremoveonly = false;
                    }
                }
                else
                {
                    // For single-view items the copied view is picked from ViewType, preferring
                    // Front, then Side, then Plane. Otherwise only parts whose mask is exactly
                    // Symbol are copied.
                    bool isview_single = src_partsitem.IsPlaneViewInSingle;
                    Part.ViewMaskFlags viewtype = Part.ViewMaskFlags.Symbol;
                    if (isview_single)
                    {
                        Databases.Part.ViewMaskFlags view = StringConvert.ToEnum<Part.ViewMaskFlags>(src_partsitem.GetPropertyValue("ViewType", ""));
                        if (view.HasFlag(Part.ViewMaskFlags.Front))
                            viewtype = Part.ViewMaskFlags.Front;
                        else if (view.HasFlag(Part.ViewMaskFlags.Side))
                            viewtype = Part.ViewMaskFlags.Side;
                        else
                            viewtype = Part.ViewMaskFlags.Plane;
                    }

                    foreach (KeyValuePair<string, Part> pair in src_partsitem.Parts)
                    {
                        // Every part whose mask is not exactly Symbol is kept unchanged under its
                        // own key. The matching view is then added a second time under the target
                        // mask.
                        if (pair.Value.ViewMask != Part.ViewMaskFlags.Symbol)
                            dest_parts.Add(pair.Key, pair.Value.Clone());

                        // Only parts whose mask exactly equals the chosen view get a re-masked
                        // copy. A combined mask such as Front|Side does not match Front.
                        if (pair.Value.ViewMask != viewtype)
                            continue;

                        string name = pair.Key;

                        // Renaming keeps the second copy from clashing with the unchanged copy
                        // added above. A non-text Front part named A is stored as both A and
                        // DownConvertSingleA. Texts get the DownConvertN names instead.
                        if (pair.Value.Primitive is ValleLia.Primitives.Text)
                        {
                            if (PartsItem.IsSymbolSubScriptKey(name))
                                continue;

                            name = "DownConvert" + count + "(Text)";
                            ++count;
                        }
                        else if (isview_single)
                            name = "DownConvertSingle" + name;

                        Part part = (Part)pair.Value.Clone();
                        part.ViewMask = view_hidden;
                        dest_parts.Add(name, part);

                        isremoveonly = false;
                    }
                }

                if (isremoveonly)
                {
                    Part.ViewMaskFlags view_only = Part.ViewMaskFlags.Front;
                    if (src_partsitem.IsUserParts())
                    {
                        Part.ViewMaskFlags view = StringConvert.ToEnum<Part.ViewMaskFlags>(src_partsitem.GetPropertyValue("ViewType", ""));
                        if (!view.HasFlag(Part.ViewMaskFlags.Front))
                        {
                            if (view.HasFlag(Part.ViewMaskFlags.Side))
                                view_only = Part.ViewMaskFlags.Side;
                            else
                                view_only = Part.ViewMaskFlags.Plane;
                        }
                    }

                    // The box starts at the origin, lying in the XY plane with its X axis along X.
                    // It is widened by all eight corners of each primitive's bounding box.
                    Box boundingbox = new Box();
                    boundingbox.Center = ValleLia.Math.Point.Empty;
                    boundingbox.Normal = ValleLia.Math.Point.ZVector;
                    boundingbox.Vector = ValleLia.Math.Point.XVector;
                    foreach (ValleLia.Primitives.Primitive pri in src_partsitem.GetPrimitives(view_only).Values)
                    {
                        Box box = pri.GetBoundingBox();
                        for (int i = 0; i < 8; ++i)
                            boundingbox.ExpandArea(box.get_Edge(i));
                    }

                    // A box with both width and height non-zero becomes a rectangle with two
                    // crossing diagonals. If either side is near zero, a single point at the
                    // origin is used instead.
                    if ((!Calc.IsNearZero(boundingbox.Width)) && (!Calc.IsNearZero(boundingbox.Height)))
                    {
                        ValleLia.Math.Rectangle area = boundingbox.get_Plane(0);
                        area.Center = new ValleLia.Math.Point(area.Center.X, area.Center.Y, 0.0);

                        ValleLia.Primitives.Rectangle shape = new ValleLia.Primitives.Rectangle();
                        shape.Shape = area;

                        // Corners 0→2 and 1→3 are opposite corners, so these two lines form an X
                        // across the rectangle.
                        ValleLia.Primitives.Line v = new ValleLia.Primitives.Line();
                        v.Shape.S = area.get_Edge(0);
                        v.Shape.E = area.get_Edge(2);

                        ValleLia.Primitives.Line h = new ValleLia.Primitives.Line();
                        h.Shape.S = area.get_Edge(1);
                        h.Shape.E = area.get_Edge(3);

                        Part pt = new Part();
                        pt.Primitive = shape;
                        pt.ViewMask = view_hidden;
                        dest_parts.Add("DownConvertSingleRect", pt);

                        Part h_pt = new Part();
                        h_pt.Primitive = v;
                        h_pt.ViewMask = view_hidden;
                        dest_parts.Add("DownConvertSingleLine1", h_pt);

                        Part v_pt = new Part();
                        v_pt.Primitive = h;
                        v_pt.ViewMask = view_hidden;
                        dest_parts.Add("DownConvertSingleLine2", v_pt);
                    }
                    else
                    {
                        ValleLia.Primitives.Point shape = new ValleLia.Primitives.Point();
                        shape.Location = ValleLia.Math.Point.Empty;
                        shape.Type = ValleLia.Drawing.PointMark.Type.Default;

                        Part pt = new Part();
                        pt.Primitive = shape;
                        pt.ViewMask = view_hidden;
                        dest_parts.Add("DownConvertSinglePoint", pt);
                    }

                    old_base_scale = 1.0;
                    old_paper_mode = false;
                }

                dest_partsitem.Parts = dest_parts;
                dest_partsitem.SingleBaseScale = old_base_scale;
                dest_partsitem.SinglePaperMode = old_paper_mode;

                // A design symbol target may need a size property, gets a display name, and is
                // stored in the entity's "記号" property by FullID. Otherwise the entity is pointed
                // at the cloned sheet's item by parts ID and sheet revision.
                if (isuse_userparts)
                {
                    #region Sybol
                    // The size is only filled in when neither "記号サイズ" nor "SymbolSizeX" already
                    // exists, so a size copied from the source is kept.
                    if ((!dest_partsitem.ContainsProperty("記号サイズ")) && (!dest_partsitem.ContainsProperty("SymbolSizeX")))
                    {
                        Box boundingbox = new Box();
                        boundingbox.Center = ValleLia.Math.Point.Empty;
                        boundingbox.Normal = ValleLia.Math.Point.ZVector;
                        boundingbox.Vector = ValleLia.Math.Point.XVector;

                        foreach (KeyValuePair<string, Databases.Part> pair in dest_partsitem.Parts)
                        {
                            if (pair.Value.Primitive is ValleLia.Primitives.Text)
                                continue;

                            Box box = pair.Value.Primitive.GetBoundingBox();
                            for (int i = 0; i < 8; ++i)
                                boundingbox.ExpandArea(box.get_Edge(i));
                        }

                        // Text parts are left out of the size. Non-text parts spanning 20 wide and
                        // 10 high give "20". An empty or flat box gives 1.0.
                        double scale = System.Math.Max(boundingbox.Width, boundingbox.Height);
                        if (Calc.IsNearZero(scale))
                            scale = 1.0;

                        double size = scale;

                        string type = "記号サイズ";
                        dest_partsitem.PropertyDatasReferrer.SetValue(type, size.ToString());
                    }
                    #endregion

                    // The name comes from the entity's "名称" property, or from the source item's
                    // name when that property is null or empty.
                    string symbol_name = entity.GetPropertyValue("名称");
                    if (string.IsNullOrEmpty(symbol_name))
                        symbol_name = src_partsitem.ItemName;
                    entity.SetPropertyValue("DesignSymbolName", symbol_name, "", PartsDataTypes.CommonProperty);

                    string source = "";
                    string key = "記号";
                    entity.SetPropertyValue(key, dest_partsitem.FullID, source, PartsDataTypes.CommonProperty);
                }
                else
                    entity.SetPartsID(dest_partsitem.PartsID, dest_partsitem.SheetRevisionID);
                #endregion
            }

            // Keeps the command object reachable until the conversion loop has finished.
            GC.KeepAlive(this);
        }
        #endregion

        #region ChangeEntityTypeNameTo2018
        /// <summary>
        /// Moves Outlet and Switch entity types in the Machine, UserPart and Stem groups to the
        /// matching ElectricalAppliances type, so both older kinds end up as one type per group.
        /// </summary>
        private void ChangeEntityTypeNameTo2018()
        {
            this.ChangeEntityType("Facility.Machine.Outlet", "Facility.Machine.ElectricalAppliances", true, true);	// 電気：ｺﾝｾﾝﾄ前方互換文字
            this.ChangeEntityType("Facility.UserPart.Outlet", "Facility.UserPart.ElectricalAppliances", false, true);	// 電気：ｺﾝｾﾝﾄ・ﾕｰｻﾞ前方互換文字
            this.ChangeEntityType("Facility.Stem.Outlet", "Facility.Stem.ElectricalAppliances", false, true);		// 電気：ｺﾝｾﾝﾄ・幹線方向前方互換文字
            this.ChangeEntityType("Facility.Machine.Switch", "Facility.Machine.ElectricalAppliances", true, true);	// 電気：ｽｲｯﾁ類前方互換文字
            this.ChangeEntityType("Facility.UserPart.Switch", "Facility.UserPart.ElectricalAppliances", false, true);	// 電気：ｽｲｯﾁ類・ﾕｰｻﾞ前方互換文字
            this.ChangeEntityType("Facility.Stem.Switch", "Facility.Stem.ElectricalAppliances", false, true);		// 電気：ｽｲｯﾁ類・幹線方向前方互換文字

            // Runs after the type renames above.
            this.ChangeDummyEntAggregateGroupKey2018();
        }
        #endregion

        #region DeleteBlinkPartitionText2020
        /// <summary>
        /// Only entities whose type string exactly matches are collected. They are deleted together
        /// after the loop.
        /// </summary>
        private void DeleteBlinkPartitionText2020()
        {
            DbEntities delents = new DbEntities();
            foreach (DbEntity ent in this.FindEntities(typeof(BlinkPartitionText)))
            {
                string type = "Facility.BlinkPartitionText.BlinkPartitionText";
                if (ent.EntityType == type)
                    delents.Add(ent);
            }

            this.DeleteEntities(delents);
        }
        #endregion
        
        #region ConvertHotWaterSupplyUseMark
        /// <summary>
        /// Shortens hot-water supply and return codes to their base names. SingleLine entities and
        /// linked stand-pipe lances with the "(小)" codes are collected and passed on for purpose
        /// replacement instead.
        /// </summary>
        private void ConvertHotWaterSupplyUseMark()
        {
            DbEntities purposes = this.FindEntities(typeof(Purpose));
            foreach (Purpose purpose in purposes)
            {
                if (purpose != null)
                {
                    // Any path that starts with a base name is cut back to that base name. For
                    // example, "給湯送り管(小)" becomes "給湯送り管". An empty path is left as it is.
                    if (!string.IsNullOrEmpty(purpose.CodePartsPath))
                    {
                        string HW_S = "給湯送り管";
                        string HW_R = "給湯還り管";

                        if (purpose.CodePartsPath.StartsWith(HW_S))
                            purpose.CodePartsPath = "給湯送り管";
                        else if (purpose.CodePartsPath.StartsWith(HW_R))
                            purpose.CodePartsPath = "給湯還り管";
                    }
                }
            }

            DbEntities entities = new DbEntities();
            // Only lines in code-parts-path mode whose code exactly equals one of the two "(小)"
            // codes are collected. They are not edited here.
            foreach (SingleLine single in this.FindEntities(typeof(SingleLine)))
            {
                if (single.CodePartsPathMode)
                {
                    string KU_S_S = "給湯送り管(小)";
                    string KU_R_S = "給湯還り管(小)";
                    if ((single.Code == KU_S_S) || (single.Code == KU_R_S))
                        entities.Add(single);
                }
            }

			foreach (StandPipeLance lance in this.FindEntities(typeof(StandPipeLance)))
			{
				if (lance.CodePartsPathMode)
				{
                    string KU_S_S = "給湯送り管(小)";
                    string KU_R_S = "給湯還り管(小)";
					if ((lance.Code == KU_S_S) || (lance.Code == KU_R_S))
					{
						// A lance without a stand-pipe linkage has its code trimmed in place. A
						// linked lance is collected like the lines, so it is handled together with
						// its linked entity.
						if (lance.GetLinkageItem("LinkageStandPipeEntity") == null)
						{
                            string HWSN_S = "給湯送り管";
                            string HWSN_R = "給湯還り管";
							if (lance.Code.StartsWith(HWSN_S))
								lance.Code = "給湯送り管";
							else if (lance.Code.StartsWith(HWSN_R))
								lance.Code = "給湯還り管";
						}
						else
							entities.Add(lance);
					}
				}
			}

            // Runs only when at least one line or lance was collected. It receives the purposes
            // already trimmed above.
            if (entities.Count > 0)
                Container.ReplacePurposeMake(purposes, entities, null);

            GC.KeepAlive(this);
        }
        #endregion
        
        #region DeleteLinkTextToNewDrawingProperties
        /// <summary>
        /// Deletes text entities whose format string refers to the current date-time or the
        /// last-file-write date-time fields.
        /// </summary>
        private void DeleteLinkTextToNewDrawingProperties()
        {
            DbEntities delents = new DbEntities();
            foreach (DbEntity ent in this.FindEntities(typeof(ValleLia.Entities.General.Text)))
            {
                ValleLia.Entities.General.Text text = (ValleLia.Entities.General.Text)ent;
                if ((text.StringFormat.Contains("DocumentSystemInfo.CurrentDateTime")) ||
                    (text.StringFormat.Contains("DocumentSystemInfo.LastFileWriteDateTime")))
                    delents.Add(ent);
            }

            this.DeleteEntities(delents);
        }
        #endregion

        #region DeleteElBoardDataLinkChart

        /// <summary>
        /// Deletes charts whose data link has an Excel setting with an electric-board link. The
        /// null-conditional chain skips charts that have no data link setting or no Excel setting.
        /// </summary>
        private void DeleteElBoardDataLinkChart()
        {
            DbEntities delents = new DbEntities();
            foreach (DbEntity ent in this.FindEntities(typeof(Chart)))
            {
                DataLinkSetting setting = ((Chart)ent).ChartForm.DataLinkSetting;
                if (setting?.ExcelSetting?.ElBoardLink != null)
                    delents.Add(ent);
            }
            this.DeleteEntities(delents);
        }

        #endregion

        #region DeleteElectricBoardManagementInfo
        /// <summary>
        /// Both entity kinds go into one list, so a single delete call removes them together.
        /// </summary>
        private void DeleteElectricBoardManagementInfo()
        {
            DbEntities delents = new DbEntities();
            foreach (DbEntity ent in this.FindEntities(typeof(ElectricBoardManagementInfo)))
            {
                if (ent is ElectricBoardManagementInfo)
                    delents.Add(ent);
            }

            foreach (DbEntity ent in this.FindEntities(typeof(ElectricBoardTypeSetting)))
            {
                if (ent is ElectricBoardTypeSetting)
                    delents.Add(ent);
            }

            this.DeleteEntities(delents);
        }
        #endregion

        #region DeleteMachineFoundation
        /// <summary>
        /// Only entities whose type string exactly equals "Facility.MachineFoundation" are deleted.
        /// </summary>
        private void DeleteMachineFoundation()
        {
            DbEntities delents = new DbEntities();
            foreach (DbEntity ent in this.FindEntities(typeof(MachineFoundation)))
            {
                string type = "Facility.MachineFoundation";
                if (ent.EntityType == type)
                    delents.Add(ent);
            }

            this.DeleteEntities(delents);
        }
        #endregion
        
        #region DeleteSectionViewMark
        /// <summary>
        /// Deletes every section view mark entity that is found.
        /// </summary>
        private void DeleteSectionViewMark()
        {
            DbEntities delents = new DbEntities();
            foreach (DbEntity ent in this.FindEntities(typeof(ValleLia.Entities.Drawing.SectionViewMark)))
            {
                if (ent is ValleLia.Entities.Drawing.SectionViewMark)
                    delents.Add(ent);
            }

            this.DeleteEntities(delents);
        }
        #endregion
        
        #region DeleteSlopeSymbol
        /// <summary>
        /// Changes each route-information text's format, then deletes texts whose result is empty.
        /// </summary>
        private void DeleteSlopeSymbol()
        {
            DbEntities delents = new DbEntities();
            foreach (RouteInfomationText text in this.FindEntities(typeof(RouteInfomationText)).OfType<RouteInfomationText>())
            {
                if (text == null)
                    continue;

                // Slope-with-symbol fields are replaced by the plain slope fields, so the value
                // stays and the symbol goes.
                Dictionary<string, string> replaceStrings = new Dictionary<string, string>();
                replaceStrings["Route.SlopeWithSymbol"] = "Route.Slope";
                replaceStrings["FormatedString.FormatedSlopeWithSymbol"] = "FormatedString.FormatedSlope";
                text.OriginFormat = text.ReplaceStringFormatForRouteInfomation(text.OriginFormat, replaceStrings);

                // The separate slope-symbol field is removed from the format completely.
                StringCollection deleteStrings = new StringCollection();
                deleteStrings.Add("FormatedString.FormatedSlopeSymbol");
                text.OriginFormat = text.DeleteStringFormatForRouteInfomation(text.OriginFormat, deleteStrings);

                // A text that held only the symbol field now has an empty string and is deleted.
                if (string.IsNullOrEmpty(text.String))
                    delents.Add(text);
            }

            DeleteEntities(delents);
        }
        #endregion

        #region DeleteAnnotationEntitiesLinkedExternal
        /// <summary>
        /// Deletes entities that support external linking and are linked right now. Unlinked ones
        /// and entities without the interface are kept.
        /// </summary>
        private void DeleteAnnotationEntitiesLinkedExternal()
        {
            DbEntities delents = new DbEntities();
            foreach (DbEntity ent in this.FindEntities())
            {
                if (ent is ILinkExternalEntity ee)
                {
                    if (!ee.IsLinkingExternalEntity())
                        continue;

                    delents.Add(ent);
                }
            }

            this.DeleteEntities(delents);
        }
        #endregion //DeleteAnnotationEntitiesLinkedExternal

        #region DeleteRouteInfomationTextLinkedDiffuser
        /// <summary>
        /// Looks only at route-information texts whose format uses a size field (current or old).
        /// Each of these is deleted unless `ContainsUseOldFormatedSizeEntity05000100` returns true.
        /// </summary>
        private void DeleteRouteInfomationTextLinkedDiffuser()
        {
            DbEntities delents = new DbEntities();

            foreach (DbEntity dbent in this.FindEntities())
            {
                RouteInfomationText ent = dbent as RouteInfomationText;
                if (ent == null)
                    continue;

                if ((!ent.OriginFormat.Contains("FormatedString.FormatedSize")) && (!ent.OriginFormat.Contains("FormatedString.OldFormatedSize"))) 
                    continue;

                if (!ent.ContainsUseOldFormatedSizeEntity05000100())
                    delents.Add(ent);
            }

            this.DeleteEntities(delents);
        }
        #endregion //DeleteRouteInfomationTextLinkedDiffuser


        #region UpdateAirCutValveMarkTo2018

        /// <summary>
        /// エアーカット弁マークのバージョン互換変換
        /// </summary>
        private void UpdateAirCutValveMarkTo2018()
        {
            // Each valve found is converted with `ConvertSingleLength(true)`, and null entries are
            // skipped.
            foreach (Valve val in this.FindEntities(typeof(Valve)))
            {
                if (val == null)
                    continue;

                val.ConvertSingleLength(true);
            }
            GC.KeepAlive(this);
        }
        #endregion //UpdateAirCutValveMarkTo2018

        #region DeleteDataLinkChart

        /// <summary>
        /// データリンク図面部品を削除
        /// </summary>
        private void DeleteDataLinkChart()
        {
            // Matches on the exact entity type string, so charts of other kinds are left alone.
            DbEntities delents = new DbEntities();

            foreach (DbEntity ent in this.FindEntities(typeof(Chart)))
            {
                if (ent.EntityType == "General.Chart.DataLink")
                    delents.Add(ent);
            }

            this.DeleteEntities(delents);
        }

        #endregion //DeleteDataLinkChart

        #endregion
    }
}
