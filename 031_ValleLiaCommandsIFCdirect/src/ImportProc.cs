/*
 * Builds the drawing side of an IFC import: base-line entities, plus layouts and viewports that
 * show one floor each. GetArchitectureBaseLine has the IFC file fill a list of ArchiBaseLine
 * records. It turns each record into a straight or arc base-line entity, reuses an entity when a
 * record matches one already made, renames duplicate names, and returns the records linked to
 * their entities through Entity. CreateLayout then takes those records and makes one layout per
 * selected floor. It aligns viewport scale and center to the first floor's, sets floor masks so
 * each viewport shows its own floor, and calls SetArchiBaseLineShow to limit the base lines each
 * viewport displays. CopyLayerMaskSetting copies one layer's visibility to another across the
 * global mask, every layout and every viewport; the methods share importSettings, layerGrpName and
 * the isInfiPoints and isFromFilder flags.
 */
using System;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;
using Ent = ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Tools;
using System.Collections.Generic;
using static ValleLia.Tools.FloorHeightSetting;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.IFCdirect
{
    public partial class Import : Commands.DWGdirect.Import
    {
		/// <summary>
		/// Expects records whose Entity was set by GetArchitectureBaseLine, because per-viewport
		/// base-line visibility is applied through those entities. With FlagCreateLayout off, it
		/// makes at most one plain layout, and only when FlagCreateNewLayout is set.
		/// </summary>
		private void CreateLayout(ArchiBaseLines lines)
		{
			// Viewport names passed to every created layout. The list stays empty unless the open
			// mode is OpenFile. In that mode it holds "<group>.ifc" plus "<sheet><group>.ifc" for
			// each TFAS sheet name, skipping repeats; e.g. sheets "A", "A", "B" with group "G"
			// give "G.ifc", "AG.ifc", "BG.ifc".
			StringCollection viewportNames = new StringCollection() ;

			//オブジェクト用ビューポートの作成
			if (this.importSettings.OpenMode == ImportSettings.OpenModes.OpenFile)
			{
				viewportNames.Add( this.layerGrpName+ ".ifc") ;
				foreach (string TFAName in this.importSettings.TfasSheetName.Values)
				{
					string name = TFAName + this.layerGrpName + ".ifc" ;
					if (!viewportNames.Contains(name) ) viewportNames.Add( name) ;
				}
			}

			ImportSettings ss = this.importSettings ;
			string groupName = ss.LayoutGroupName ;
			// When the loaded layout group name is not to be used, layouts are created with an
			// empty group name.
			if (!ss.UsedLoadLayoutGroupName) groupName = "" ;
			if (ss.FlagCreateLayout)
			{
				UInt32Collection LayerIDs = this.Layers.GetLayerIDs() ;

				// isTop is passed to the layout creators and is cleared once a plan layout exists.
				// isFirstTop and isFirstFirst record whether the scale and center of viewport 0
				// and viewport 1 have been captured, so later floors reuse the first floor's
				// framing.
				bool isTop = true ;
				bool isFirstTop = false ;
				double scaleTop = 1.0 ;
				Point centerTop = Point.Empty ;
				bool isFirstFirst = false ;
				double scaleFirst = 1.0 ;
				Point centerFirst = Point.Empty ;
				if (this.importSettings.FlagCreateNewLayout)
				{
					// 新規レイアウトを作成
					string layoutName = "平面" ;
					this.CreateImportLayout( groupName, this.layerGrpName+ ".ifc", layoutName, true, true, viewportNames) ;
					// The general plan layout has taken the top position, so no floor layout made
					// below is marked as top.
					isTop = false ;
				}

				//新規レイアウトの作成
				foreach (FloorData floorData in this.importSettings.FloorHeightNew)
				{
					SortItems item = null;
					// Looks for the SortFloor entry with this floor's name. A match whose
					// SelectCount is zero or less leaves item null, as does no match, so that
					// floor gets no layout; e.g. "2F" with SelectCount 0 is skipped.
					using (Dictionary<string, SortItems>.ValueCollection.Enumerator SIEnum = this.importSettings.SortFloor.Values.GetEnumerator())
					{
						while (SIEnum.MoveNext())
						{
							SortItems tempItem = (SortItems)SIEnum.Current;
							if (floorData.Name == tempItem.Name)
							{
								if (tempItem.SelectCount <= 0)
								{
									break;
								}
								item = tempItem;
								break;
							}
						}
					}
					if (item == null) continue ;
					uint layoutID = 0 ;
					// Creates either a plan-only layout or a plan-plus-front layout. !isFirstTop
					// is true only for the first floor layout made in this loop.
					if (this.importSettings.FlugCreatePlaneTopOnly)
					{
						layoutID = CreateImportLayout( groupName, floorData.Name, floorData.Name + "-平面", isTop, !isFirstTop, viewportNames) ;
					}
					else
					{
						layoutID = CreateImportLayoutTopAndFront( groupName, floorData.Name, floorData.Name + "-平面", floorData.Name + "-正面", isTop, !isFirstTop, viewportNames) ;
					}

					List<Viewport> viewportList = Layouts[ layoutID].ViewportList.List ;
					// Viewports are processed in list order. Indexes 0 and 1 are aligned across
					// floors, and the last index is the one given the floor name for base-line
					// display.
					for (int vpLoop = 0 ; vpLoop < viewportList.Count ; ++ vpLoop)
					{
						Viewport viewport = viewportList[ vpLoop] ;
						Ent.Drawing.Viewport VPE = (this.FindEntity( viewport.ID) as Ent.Drawing.Viewport) ;
						if (VPE != null)
						{
							VPE.EnabledPlanBasePoint = true ;
							if (vpLoop == 0)
							{
								// Example: if the first floor's viewport 0 ends up with scale 0.01
								// and center (5,5), those values are stored here. Every later
								// floor's viewport 0 is then forced to 0.01 and (5,5).
								if (!isFirstTop)
								{
									isFirstTop = true ;
									isTop = false ;
									scaleTop = VPE.Scale ;
									centerTop = VPE.Center ;
								}
								else
								{
									VPE.Scale = scaleTop ;
									VPE.Center = centerTop ;
								}
							}
							else if (vpLoop == 1)
							{
								// Same capture-then-copy rule for the second viewport, kept
								// separately because its scale and center differ from viewport 0.
								if (!isFirstFirst)
								{
									isFirstFirst = true ;
									scaleFirst = VPE.Scale ;
									centerFirst = VPE.Center ;
								}
								else
								{
									VPE.Scale = scaleFirst ;
									VPE.Center = centerFirst ;
								}
							}
							string dispName;
							// Only the last viewport receives the floor name; the others receive
							// "". SetArchiBaseLineShow matches on FloorName, so those other
							// viewports show only base lines whose FloorName is empty. A
							// one-viewport layout has index 0 as its last.
							if (vpLoop == viewportList.Count-1)
							{
								dispName = floorData.Name ;
							}
							else
							{
								dispName = "" ;
							}
							SetArchiBaseLineShow( VPE, dispName, lines) ;
							FloorMask mask = VPE.FloorMask ;
							// Every floor in FloorHeightNew is set, and only the floor matching
							// this layout is displayed. The mask is written back to the viewport
							// only after the loop.
							foreach (FloorData FDI1 in this.importSettings.FloorHeightNew)
							{
								mask.SetDisplay( LayerIDs, FDI1.Name, FDI1.Name == floorData.Name) ;
							}
							VPE.FloorMask = mask ;
						}
					}
				}
			}
			else if (importSettings.FlagCreateNewLayout)
			{
				// Import from a folder: a single work-space layout with no viewport name list.
				if (isFromFilder)
				{
				    string layoutName = "作業空間";
	                this.CreateImportLayout(groupName, layoutName, layoutName, true, true, null);
				}
				else
				{
					string layoutName = "平面" ;
					this.CreateImportLayout( groupName, this.layerGrpName+ ".ifc", layoutName, true, true, viewportNames) ;
				}
			}

		    // GC.KeepAlive keeps this instance reachable until this point; the other methods end
		    // the same way.
		    GC.KeepAlive( this) ;
	    }

        /// <summary>
        /// Gives destLayerID the same visibility as sourceLayerID in three places: the global
        /// layer-mask entity, the layer mask of each layout entity, and the layer and floor masks
        /// of each viewport entity. Each mask is read, changed, then assigned back through the
        /// property so the entity takes the new value. Layouts or viewports whose entity is not
        /// found are skipped.
        /// </summary>
        private void CopyLayerMaskSetting(uint destLayerID, uint sourceLayerID)
        {
            Ent.Drawing.LayerMask LME = this.GetLayerMaskEntity();
            Mask mask = LME.Mask;
            mask[destLayerID] = mask[sourceLayerID];
            LME.Mask = mask;

            using (Dictionary<uint, Layout>.ValueCollection.Enumerator LEnum = this.Layouts.Values.GetEnumerator())
            {
                while (LEnum.MoveNext())
                {
                    Layout layout = (Layout)LEnum.Current;
                    // Layout entities are looked up by the layout's ViewportID.
                    Ent.Drawing.Layout LE = (this.FindEntity(layout.ViewportID) as Ent.Drawing.Layout);
                    if (LE != null)
                    {
                        Mask layerMask = LE.LayerMask;
                        layerMask[destLayerID] = layerMask[sourceLayerID];
                        LE.LayerMask = layerMask;
                    }
                }
            }

            using (Dictionary<uint, Viewport>.ValueCollection.Enumerator VEnum = this.Viewports.Values.GetEnumerator())
            {
                while (VEnum.MoveNext())
                {
                    ValleLia.Drawing.Viewport viewport = (ValleLia.Drawing.Viewport)VEnum.Current;
                    Ent.Drawing.Viewport VPE = (this.FindEntity(viewport.ViewportID) as Ent.Drawing.Viewport);
                    if (VPE != null)
                    {
                        Mask layerMask = VPE.LayerMask;
                        layerMask[destLayerID] = layerMask[sourceLayerID];
                        VPE.LayerMask = layerMask;

                        FloorMask floorMask = VPE.FloorMask;
                        floorMask[destLayerID] = floorMask[sourceLayerID];
                        VPE.FloorMask = floorMask;
                    }
                }
            }
            GC.KeepAlive( this) ;
        }

        /// <summary>
        /// Returns an empty list when base lines are not to be loaded or the open mode is OpenNone.
        /// Otherwise it returns the records filled by ifcFile, each linked to a created or reused
        /// entity, with clashing entity names suffixed.
        /// </summary>
        private ArchiBaseLines GetArchitectureBaseLine()
        {
            ArchiBaseLines selectedItems = new ArchiBaseLines() ;
            ImportSettings importSettings = this.importSettings ;

            if (!importSettings.FlagLoadBaseLine || importSettings.OpenMode == ImportSettings.OpenModes.OpenNone)
			{
                GC.KeepAlive( this) ;
                return selectedItems ;
            }

            this.ifcFile.SetArchitectureBaseLineSetting( selectedItems) ;

            // Holds only entities created during this call. ContainsArchiBaseLine searches it, so
            // records that describe the same line share one entity.
            DbEntities buildingDbEntities = new DbEntities();

            // Every distinct name that appears in the input. The renaming pass below uses it to
            // keep a generated suffix name from matching a name already present in the input.
            StringCollection nameCollection = new StringCollection();
            foreach (ArchiBaseLine baseLine in selectedItems)
            {
                if (!nameCollection.Contains(baseLine.Name))
                {
                    nameCollection.Add(baseLine.Name);
                }
                // A record matching an earlier entity is linked to that entity and creates nothing
                // new.
                if (this.ContainsArchiBaseLine(buildingDbEntities, baseLine))
                {
                    continue;
                }

                // A record with a zero vector, or an arc with zero radius, gets no entity, so its
                // Entity is not set here.
                if (baseLine.IsLine)
                {
                    this.CreateArchiBaseLine(buildingDbEntities, baseLine);
                }
                else
                {
                    this.CreateArchiBaseLineArc(buildingDbEntities, baseLine);
                }
            }

		    StringCollection checkNameCollection = new StringCollection();
			// Renaming pass over the created entities. Example: two entities both named "A" and no
			// input name "A(1)": the first keeps "A" and the second becomes "A(1)". If "A(1)" is
			// itself an input name, the second becomes "A(2)".
			foreach (DbEntity entity in buildingDbEntities.Values)
			{
				Ent.Architecture.ArchiBaseLine ABLine = (entity as Ent.Architecture.ArchiBaseLine) ;
				Ent.Architecture.ArchiBaseLineArc ABArc = (entity as Ent.Architecture.ArchiBaseLineArc) ;
				string oldName = "" ;
				if (ABLine != null) oldName = ABLine.BaseLineName ;
				if (ABArc != null) oldName = ABArc.BaseLineName ;
				string name = oldName;
				// Tries oldName, then oldName(1) up to oldName(99). Suffixed candidates must be
				// unused so far and must not appear as any input name. If every candidate fails,
				// name is left as oldName(99).
				for (int i = 0 ; i < 100 ; ++ i)
				{
				    name = oldName;
				    if (i > 0) name = oldName + "(" + i + ")";
				    if (!checkNameCollection.Contains( name) && (i == 0 || !nameCollection.Contains( name))) break ;
				}
				if (!checkNameCollection.Contains( name)) checkNameCollection.Add( name) ;
				if (oldName != name)
				{
					if (ABLine != null) ABLine.BaseLineName = name ;
					if (ABArc != null) ABArc.BaseLineName = name ;
					// Each rename is logged as "old ⇒ new" in ErrMsgGrid. Only the entity's
					// BaseLineName changes; the record keeps its original Name.
					importSettings.ErrMsgGrid.Add( oldName + " ⇒ " + name) ;
				}
			}

            GC.KeepAlive( this) ;

            return selectedItems ;
        }
	
        /// <summary>
        /// Finds an already-created entity equal to baseLine; on a hit it stores that entity in
        /// baseLine.Entity and returns true. Lines match on the same name, parallel vectors, and a
        /// stored base point within IsNearXY of the point projected from Point.Empty onto the new
        /// line, so two segments of one line match. Arcs match on the same name, an identical
        /// radius and a center near the stored base point.
        /// </summary>
        private bool ContainsArchiBaseLine(DbEntities dbEntities, ArchiBaseLine baseLine)
        {
            using (Dictionary<uint, DbEntity>.ValueCollection.Enumerator bLineEnum = dbEntities.Values.GetEnumerator())
            {
                while (bLineEnum.MoveNext())
                {
                    DbEntity entity = bLineEnum.Current;
                    if (baseLine.IsLine)
                    {
                        Ent.Architecture.ArchiBaseLine aBLine = entity as Ent.Architecture.ArchiBaseLine;
                        if (aBLine != null)
                        {
                            string name = baseLine.Name;
                            if (aBLine.BaseLineName == name)
                            {
                                if (aBLine.Vector.IsParallel(baseLine.Line.Vector))
                                {
                                    // Because CreateArchiBaseLine stores this same kind of
                                    // projection as BasePoint, the match does not depend on where
                                    // the segment's endpoints lie.
                                    Point basePoint = baseLine.Line.Project(Point.Empty);
                                    if (aBLine.BasePoint.IsNearXY(basePoint))
                                    {
                                        baseLine.Entity = aBLine;
                                        GC.KeepAlive( this) ;

                                        return true ;
                                    }
                                }
                            }
                        }
                    }
                    else 
                    {
                        Ent.Architecture.ArchiBaseLineArc aBArc = entity as Ent.Architecture.ArchiBaseLineArc;
                        if (aBArc != null)
                        {
                            string name = baseLine.Name;
                            if (aBArc.BaseLineName == name)
                            {
                                double radius = baseLine.Arc.Radius;
                                // Radii are compared with exact double equality, with no
                                // tolerance.
                                if ((double)aBArc.Radius == radius)
                                {
                                    Point basePoint = aBArc.BasePoint;
                                    if (basePoint.IsNearXY(baseLine.Arc.Center))
                                    {
                                        baseLine.Entity = aBArc;
                                        GC.KeepAlive( this) ;

                                        return true ;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false ;
        }

        /// <summary>
        /// Creates one straight base-line entity from baseLine, adds it to dbEntities and stores it
        /// in baseLine.Entity. A zero-length vector returns with nothing created.
        /// </summary>
        private void CreateArchiBaseLine(DbEntities dbEntities, ArchiBaseLine baseLine)
        {
            Point v = baseLine.Line.Vector ;
            if (v.IsEmpty())
            {
                GC.KeepAlive( this) ;

                return ;
            }

            Ent.Architecture.ArchiBaseLine item = (Ent.Architecture.ArchiBaseLine)this.CreateEntity(typeof(Ent.Architecture.ArchiBaseLine));
            item.BaseLineName = baseLine.Name;
            item.Vector = baseLine.Line.Vector;
            Point temp = Point.Empty;
            // The base point is the projection of Point.Empty onto the line, not an endpoint.
            // SetArchiBaseLineShow later measures the start and end lengths from this point.
            item.BasePoint = baseLine.Line.ProjectXY(temp);
            item.PenColor = 0;
            item.PenWidth = 0;
            item.PenPattern = 0;
            // Layer choice: an InfiPoints import uses a "structure" layer in the
            // "<group>.RebroLinkFromInfiPoints" group. A folder import uses an empty layer group
            // name. Any other import uses the "<group>.ifc" group.
            if (this.isInfiPoints)
            {
                string layerName = "structure";
                string layerGroupName = this.layerGrpName + ".RebroLinkFromInfiPoints";
                Ent.Drawing.Layer layerEnt = this.FindLayerEntity(layerName, layerGroupName);
                // Walks "structure", "structure(2)", "structure(3)", and so on. It stops at the
                // first name with no layer, or the first layer whose PenColor equals
                // infiPointsIFCColorNo. Example: "structure" exists with another color and
                // "structure(2)" does not, so "structure(2)" is the name passed to GetLayerID.
                int layerNo = 2;
                while (layerEnt != null)
                {
                    short item2 = this.infiPointsIFCColorNo;
                    if (layerEnt.PenColor == item2)
                    {
                        break;
                    }
                    layerName = string.Format("{0}({1})", "structure", layerNo);
                    layerNo++;
                    layerEnt = this.FindLayerEntity(layerName, layerGroupName);
                }
                item.LayerID = this.GetLayerID(Drawing.Layer.LayerCategory.Line, layerName, this.layerGrpName + ".RebroLinkFromInfiPoints", this.infiPointsIFCColorNo, 1, 1, 0, 0, (uint)ValleLia.Application.Colors[this.infiPointsIFCColorNo].Color.ToArgb(), this.layerGrpName + ".RebroLinkFromInfiPoints");
            }
            else if (this.isFromFilder)
            {
                string layerName = "";
                item.LayerID = this.GetLayerID(Drawing.Layer.LayerCategory.Line, "通り芯", layerName, 7, 1, 6, 0, 0, importSettings.CGColorOther, layerName);
            }
            else
            {
                item.LayerID = this.GetLayerID(Drawing.Layer.LayerCategory.Line, "通り芯", this.layerGrpName + ".ifc", 7, 1, 6, 0, 0, importSettings.CGColorOther, this.layerGrpName + ".ifc");
            }
            Ent.Drawing.Layer layerEntity = this.FindLayerEntity(item.LayerID);
            // Point search is turned on for the layer only when its category is Line.
            if (layerEntity.Category == Drawing.Layer.LayerCategory.Line)
            {
                layerEntity.SearchPoint = true;
            }
            TextFormatSetting textFormatSetting = new TextFormatSetting();
            // Uses the balloon text format saved for the text panel. If that load fails, it falls
            // back to the application default format named by the key
            // "Default.TextFormatSettings.StringKey.ArchiBaseLineBalloon" (default "0").
            if (!textFormatSetting.Load("Cmd.TextCreatePanelFormat.ArchiBaseLineBalloon.", base.Settings))
            {
                string  text = ValleLia.Application.Settings.GetString("Default.TextFormatSettings.StringKey.ArchiBaseLineBalloon","0") + ".";
                textFormatSetting.Load("Default.TextFormatSettings."+text, ValleLia.Application.Settings);
            }
            item.TextFamilyName = ValleLia.Forms.ControlPaint.GetFontFamilyName(textFormatSetting.FamilyName);
            item.TextBold = textFormatSetting.Bold;
            item.TextItalic = textFormatSetting.Italic;
            item.DefaultTextSize = textFormatSetting.TextSize;
            item.DefaultTextMagnification = textFormatSetting.Magnification;
            item.DefaultTextSpace = textFormatSetting.Space;
            // The setting holds a diameter, so it is halved: the default 10 gives a radius of 5.
            // Start and end offsets both read the same setting.
            item.DefaultBalloonRadius = base.Settings.GetDouble("CmdPanel.Architecture.ArchiBaseLineCreate.BalloonDiameter", 10.0) * 0.5;
            item.DefaultBalloonOffsetS = base.Settings.GetDouble("CmdPanel.Architecture.ArchiBaseLineCreate.BalloonOffset", 0.0);
            item.DefaultBalloonOffsetE = base.Settings.GetDouble("CmdPanel.Architecture.ArchiBaseLineCreate.BalloonOffset", 0.0);
            item.DefaultTextType = Ent.Architecture.ArchiBaseLine.TextTypes.Normal;
            v = item.Vector ;
            // Chooses which end shows a balloon. For a line that passes IsArchiBaseLineXType, a
            // positive Y gives start the B flag and end the T flag. Otherwise a positive X gives
            // start L and end R. A vector pointing the other way swaps each pair.
            if (v.IsArchiBaseLineXType())
            {
                Point uv = item.Vector;
                if (uv.Y > 0.0)
                {
                    item.DefaultShowBalloonS = importSettings.FlagLoadBaseLineBalloonB;
                    item.DefaultShowBalloonE = importSettings.FlagLoadBaseLineBalloonT;
                }
                else
                {
                    item.DefaultShowBalloonS = importSettings.FlagLoadBaseLineBalloonT;
                    item.DefaultShowBalloonE = importSettings.FlagLoadBaseLineBalloonB;
                }
            }
            else
            {
                Point uv2 = item.Vector;
                if (uv2.X > 0.0)
                {
                    item.DefaultShowBalloonS = importSettings.FlagLoadBaseLineBalloonL;
                    item.DefaultShowBalloonE = importSettings.FlagLoadBaseLineBalloonR;
                }
                else
                {
                    item.DefaultShowBalloonS = importSettings.FlagLoadBaseLineBalloonR;
                    item.DefaultShowBalloonE = importSettings.FlagLoadBaseLineBalloonL;
                }
            }
            item.DefaultShowFloating = this.importSettings.FlagLoadBaseLineShow;
            item.DefaultShowShape = true;
            dbEntities.Add(item);
            baseLine.Entity = item;
            GC.KeepAlive( this) ;
        }

        /// <summary>
        /// Arc version of CreateArchiBaseLine. It creates nothing when the radius is 0 or the
        /// vector is empty. The center becomes the base point, and the start and sweep angles
        /// become the default angles.
        /// </summary>
        private void CreateArchiBaseLineArc(DbEntities dbEntities, ArchiBaseLine baseLine)
        {
            double radius = baseLine.Arc.Radius ;
            Point v = baseLine.Arc.Vector ;
            if (radius != 0 && !v.IsEmpty())
            {
                Ent.Architecture.ArchiBaseLineArc item = (Ent.Architecture.ArchiBaseLineArc)this.CreateEntity(typeof(Ent.Architecture.ArchiBaseLineArc));
                item.BaseLineName = baseLine.Name;
                item.Vector = baseLine.Arc.Vector;
                item.BasePoint = baseLine.Arc.Center;
                item.Radius = baseLine.Arc.Radius;
                item.DefaultStartAngle = baseLine.Arc.StartAngle;
                item.DefaultSweepAngle = baseLine.Arc.SweepAngle;
                item.PenColor = 0;
                item.PenWidth = 0;
                item.PenPattern = 0;
                if (this.isInfiPoints)
                {
                    string layerName = "structure";
                    string layerGroupName = this.layerGrpName + ".RebroLinkFromInfiPoints";
                    // Same layer search as in CreateArchiBaseLine: the first missing
                    // "structure(n)" name, or the first one whose pen color matches, is used.
                    Ent.Drawing.Layer layerEnt = this.FindLayerEntity(layerName, layerGroupName);
                    int layerNo = 2;
                    while (layerEnt != null)
                    {
                        short item2 = this.infiPointsIFCColorNo;
                        if (layerEnt.PenColor == item2)
                        {
                            break;
                        }
                        layerName = string.Format("{0}({1})", "structure", layerNo);
                        layerNo++;
                        layerEnt = this.FindLayerEntity(layerName, layerGroupName);
                    }
                    item.LayerID = this.GetLayerID(Drawing.Layer.LayerCategory.Line, layerName, this.layerGrpName + ".RebroLinkFromInfiPoints", this.infiPointsIFCColorNo, 1, 1, 0, 0, (uint)ValleLia.Application.Colors[this.infiPointsIFCColorNo].Color.ToArgb(), this.layerGrpName + ".RebroLinkFromInfiPoints");
                }
                else if (this.isFromFilder)
                {
                    string layerName = "";
                    item.LayerID = this.GetLayerID(Drawing.Layer.LayerCategory.Line, "通り芯", layerName, 7, 1, 6, 0, 0, importSettings.CGColorOther, layerName);
                }
                else
                {
                    item.LayerID = this.GetLayerID(Drawing.Layer.LayerCategory.Line, "通り芯", this.layerGrpName + ".ifc", 7, 1, 6, 0, 0, importSettings.CGColorOther, this.layerGrpName + ".ifc");
                }
                Ent.Drawing.Layer layerEntity = this.FindLayerEntity(item.LayerID);
                if (layerEntity.Category == Drawing.Layer.LayerCategory.Line)
                {
                    layerEntity.SearchPoint = true;
                }
                TextFormatSetting textFormatSetting = new TextFormatSetting();
                if (!textFormatSetting.Load("Cmd.TextCreatePanelFormat.ArchiBaseLineBalloon.", base.Settings))
                {
                    string  text = ValleLia.Application.Settings.GetString("Default.TextFormatSettings.StringKey.ArchiBaseLineBalloon","0") + ".";
                    textFormatSetting.Load("Default.TextFormatSettings."+text, ValleLia.Application.Settings);
                }
                item.TextFamilyName = ValleLia.Forms.ControlPaint.GetFontFamilyName(textFormatSetting.FamilyName);
                item.TextBold = textFormatSetting.Bold;
                item.TextItalic = textFormatSetting.Italic;
                item.DefaultTextSize = textFormatSetting.TextSize;
                item.DefaultTextMagnification = textFormatSetting.Magnification;
                item.DefaultTextSpace = textFormatSetting.Space;
                item.DefaultBalloonRadius = base.Settings.GetDouble("CmdPanel.Architecture.ArchiBaseLineCreate.BalloonDiameter", 10.0) * 0.5;
                item.DefaultBalloonOffsetS = base.Settings.GetDouble("CmdPanel.Architecture.ArchiBaseLineCreate.BalloonOffset", 0.0);
                item.DefaultBalloonOffsetE = base.Settings.GetDouble("CmdPanel.Architecture.ArchiBaseLineCreate.BalloonOffset", 0.0);
                item.DefaultTextType = Ent.Architecture.ArchiBaseLineArc.TextTypes.Normal;
                item.DefaultShowFloating = this.importSettings.FlagLoadBaseLineShow;
                item.DefaultShowShape = true;
                // Balloon ends are chosen from the unit direction of start minus end, S − E, using
                // the same X-type and sign rules as straight lines.
                Point a = baseLine.Arc.S - baseLine.Arc.E;
                Point p = a.UnitVector();
                if (p.IsArchiBaseLineXType())
                {
                    if (p.Y > 0.0)
                    {
                        item.DefaultShowBalloonS = importSettings.FlagLoadBaseLineBalloonB;
                        item.DefaultShowBalloonE = importSettings.FlagLoadBaseLineBalloonT;
                    }
                    else
                    {
                        item.DefaultShowBalloonS = importSettings.FlagLoadBaseLineBalloonT;
                        item.DefaultShowBalloonE = importSettings.FlagLoadBaseLineBalloonB;
                    }
                }
                else if (p.X > 0.0)
                {
                    item.DefaultShowBalloonS = importSettings.FlagLoadBaseLineBalloonL;
                    item.DefaultShowBalloonE = importSettings.FlagLoadBaseLineBalloonR;
                }
                else
                {
                    item.DefaultShowBalloonS = importSettings.FlagLoadBaseLineBalloonR;
                    item.DefaultShowBalloonE = importSettings.FlagLoadBaseLineBalloonL;
                }
                dbEntities.Add(item);
                baseLine.Entity = item;

                GC.KeepAlive( this) ;
            }
            else
            {
                GC.KeepAlive( this) ;
            }
        }

        /// <summary>
        /// Sets which base lines this viewport draws. It first hides every linked entity, then
        /// shows those whose FloorName equals floorName, so lines from other floors stay hidden.
        /// Records without an entity are skipped.
        /// </summary>
        private void SetArchiBaseLineShow(Ent.Drawing.Viewport viewport, String floorName, ArchiBaseLines lines)
        {
			using (List<ArchiBaseLine>.Enumerator ABEnum = lines.GetEnumerator())
			{
				while (ABEnum.MoveNext())
				{
					ArchiBaseLine line = ABEnum.Current;
					if (line.IsLine)
					{
						Ent.Architecture.ArchiBaseLine aBLine = line.Entity as Ent.Architecture.ArchiBaseLine;
						if (aBLine != null)
						{
							aBLine.set_ShowShape(viewport.ID, false) ;
						}
					}
					else 
					{
						Ent.Architecture.ArchiBaseLineArc aBArc = line.Entity as Ent.Architecture.ArchiBaseLineArc;
						if (aBArc != null)
						{
							aBArc.set_ShowShape(viewport.ID, false);
						}
					}
				}
			}

			using (List<ArchiBaseLine>.Enumerator ABEnum1 = lines.GetEnumerator())
			{
				while (ABEnum1.MoveNext())
				{
					ArchiBaseLine line = ABEnum1.Current;
					if (line.FloorName == floorName)
					{
						if (line.IsLine)
						{
							Ent.Architecture.ArchiBaseLine aBLine = line.Entity as Ent.Architecture.ArchiBaseLine;
							if (aBLine != null)
							{
								aBLine.set_ShowShape(viewport.ID, true);
								// Per-viewport extents are measured from the entity's base point
								// to the segment's S and E. lengthS is negated when Point.Valvavan
								// of the direction toward S and the entity vector is positive.
								// lengthE is negated when that value for E is negative. Example: S
								// at distance 4 from the base point with a positive value gives
								// lengthS = −4.
								double lengthS = (aBLine.BasePoint - line.Line.S).Length();
								if (0.0 < (Point.Valvavan((line.Line.S - aBLine.BasePoint).UnitVector(), aBLine.Vector)))
								{
									lengthS *= -1.0 ;
								}
								double lengthE = (aBLine.BasePoint - line.Line.E).Length();
								if (0.0 > (Point.Valvavan((line.Line.E - aBLine.BasePoint).UnitVector(), aBLine.Vector)))
								{
									lengthE *= -1.0 ;
								}
								aBLine.set_LengthS(viewport.ID, lengthS);
								aBLine.set_LengthE(viewport.ID, lengthE);
							}
						}
						else 
						{
							Ent.Architecture.ArchiBaseLineArc aBArc = line.Entity as Ent.Architecture.ArchiBaseLineArc;
							if (aBArc != null)
							{
								// For arcs, only visibility is set in the viewport; no start or
								// end lengths are applied.
								aBArc.set_ShowShape(viewport.ID, true);
							}
						}
					}
				}
			}

			GC.KeepAlive( this) ;
        }
    }
}
