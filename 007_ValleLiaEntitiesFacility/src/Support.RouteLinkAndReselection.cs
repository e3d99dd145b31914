/*
 * Links a support to route entities, sizes the support to fit the routes it carries, and swaps its
 * part when the material or size selection changes. Linking filters candidate routes, optionally
 * rotates the support to match the main route, records one named linkage item per route with its
 * projected position and offset, then optionally moves and resizes the support. Sizing reads the
 * linked routes back, adjusts BasePoint, and writes selection-table or part parameters through
 * SetSupportSelectionParameter. Selection parameters are stored as "選定表[key]" properties whose
 * values may be +/- expressions of part parameter names, resolved by GetSupportSelectionParameter.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.FacilityItems;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    public partial class Support : SteelParts, IModifyOnAxis, IModifyOnPlane, IModifyRectangleEdge, IMeasure, ISupport
    {
        #region AddSupportRouteEntityLink
        /// <summary>
        /// Core link routine that the public overloads funnel into. It returns the IDs of every
        /// entity CanLinkRouteEntities accepted, even those skipped below for lacking a support
        /// point or IRoute, so a caller's count can exceed the linkage items actually written.
        /// </summary>
        private UInt32Collection AddSupportRouteEntityLink(DbEntities entities, UInt32 mainRouteID, 
            double allowDistance, bool isFit, Dictionary<UInt32, bool> fitInslationFlagsForUrethane)
        {
            Tuple<double, double> offset = null;
            Dictionary<UInt32, Tuple<double, double>> offsets = null;

            XYZAxisAndSize supportXYZ = GetSupportRoutePrimitive();
            // Without a support primitive there are no axes to project onto, so nothing is
            // rotated, linked or resized.
            if (supportXYZ == null)
                return new UInt32Collection();
            DbEntities routeEntities = FilterRouteEntities(entities, mainRouteID);

            DbEntities canLinkRouteEntities = routeEntities;
            Point linkRouteOfsset;
            Matrix setMatrix = new Matrix();
            RotateArg arg;
            // When fitting, the support is rotated by the matrix GetEntitiesOfSameVector fills in,
            // and this happens before CanLinkRouteEntities runs, so the linkable set and offsets
            // are computed against the rotated orientation.
            if(isFit)
            {
                canLinkRouteEntities = GetEntitiesOfSameVector(routeEntities, mainRouteID, ref setMatrix);
                arg = new RotateArg();
                arg.BasePoint = BasePoint;
                arg.RotateMatrix = setMatrix;
                Rotate(arg);
            }

            linkRouteOfsset = new Point();
            offsets = null;
            DbEntities linkedRouteEntities = CanLinkRouteEntities(canLinkRouteEntities, mainRouteID, 
                allowDistance, isFit, fitInslationFlagsForUrethane, out offsets, out linkRouteOfsset,
                out double dummySize, out double dummyHeight);

            foreach (DbEntity entity in linkedRouteEntities)
            {
                // One item per route, e.g. route 42 gives SupportRouteEntityLinkageName + "(42)";
                // deleting an existing item first makes re-linking replace rather than duplicate
                // it, and DeleteSupportRouteEntityLink later removes them by the shared prefix.
                string linkageName = SupportRouteEntityLinkageName + "(" + entity.ID + ")";
                if (ContainsLinkageItem(linkageName))
                    DeleteLinkageItem(linkageName);

                offset = null;

                // A route with no offset entry is stored with offset (0,0), written below as
                // "0,0".
                if (!offsets.TryGetValue(entity.ID, out offset))
                    offset = new Tuple<double, double>(0, 0);

                Point supportRoutePoint = new Point();
                if (!TryGetSupportRoutePoint(entity, isFit, ref supportRoutePoint))
                    continue;
                IRoute routeEntity = entity as IRoute;
                if (routeEntity == null)
                    continue;
                // Start, end and support point are all moved into the support's plane (Z and X
                // axes) so the interpolation parameter is measured in that plane's XY; the
                // parameter is kept as text inside "OnLine[...]".
                Matrix matrix = Matrix.ToPlane(supportXYZ.ZVector, supportXYZ.XVector);
                Point target = supportRoutePoint * matrix;
                Point pE = routeEntity.EndPoint * matrix;
                double proj = Line.GetProjectInterpolaterXY(routeEntity.StartPoint * matrix, pE, target);
                AddLinkageItem(linkageName, entity, "OnLine[" + proj + "]", offset.Item1 + "," + offset.Item2);
            }

            // Fitting happens after all links are recorded: BasePoint is shifted by the offset
            // CanLinkRouteEntities reported, then the size is refit with zero extra length and no
            // pitch.
            if(isFit)
            {
                FitSupportRouteBasePoint(linkRouteOfsset);
                FitSupportRouteSize();
            }

            UInt32Collection result = new UInt32Collection();
            foreach (DbEntity link in linkedRouteEntities)
                result.Add(link.ID);

            return result;
        }

        /// <summary>
        /// Uses the ID of the last entity enumerated as the main route; an empty collection leaves
        /// it at 0.
        /// </summary>
        private UInt32Collection AddSupportRouteEntityLink(DbEntities entities,
            double allowDistance, bool isFit, Dictionary<UInt32, bool> fitInslationFlagsForUrethane)
        {
            UInt32 mainRouteID = 0;
            foreach (DbEntity item in entities)
                mainRouteID = item.ID;
            return AddSupportRouteEntityLink(entities, mainRouteID, allowDistance, isFit, fitInslationFlagsForUrethane);
        }

        /// <summary>
        /// Each ID is resolved with FindEntity in order and passed on with the explicit main route.
        /// </summary>
        public UInt32Collection AddSupportRouteEntityLink(UInt32Collection routeIDs, UInt32 mainRouteID,
            double allowDistance, bool isFit, Dictionary<UInt32, bool> fitInslationFlagsForUrethane)
        {
            DbEntities entities = new DbEntities();
            
            foreach (UInt32 routeID in routeIDs)
            {
                DbEntity entity = FindEntity(routeID);
                entities.Add(entity);
            }
            return AddSupportRouteEntityLink(entities, mainRouteID, allowDistance, isFit, fitInslationFlagsForUrethane);
        }

        /// <summary>
        /// Same lookup as above, but the main route becomes the last ID's entity via the private
        /// overload.
        /// </summary>
        public UInt32Collection AddSupportRouteEntityLink(UInt32Collection routeIDs,
            double allowDistance, bool isFit, Dictionary<UInt32, bool> fitInslationFlagsForUrethane)
        {
            DbEntities entities = new DbEntities();

            foreach (UInt32 routeID in routeIDs)
            {
                DbEntity entity = FindEntity(routeID);
                entities.Add(entity);
            }
            return AddSupportRouteEntityLink(entities, allowDistance, isFit, fitInslationFlagsForUrethane);
        }

        /// <summary>
        /// Only a FacilityEntity that reports IsRoute is linked, with allowDistance 0 and no
        /// urethane flags; true means at least one route was accepted.
        /// </summary>
        public bool AddSupportRouteEntityLink(UInt32 routeID, bool isFit)
        {
            FacilityEntity entity = FindEntity(routeID) as FacilityEntity;
            if (entity != null && entity.IsRoute())
            {
                DbEntities entities = new DbEntities();
                entities.Add(entity);
                return (AddSupportRouteEntityLink(entities, 0, isFit, null).Count > 0);
            }
            else
                return false;
        }

        public bool AddSupportRouteEntityLink(UInt32 routeID)
        {
            return AddSupportRouteEntityLink(routeID, false);
        }

        /// <summary>
        /// Removes every linkage item whose name starts with the route-link prefix, leaving other
        /// linkage items untouched.
        /// </summary>
        public void DeleteSupportRouteEntityLink() {
            List<LinkageItem> items = GetLinkageItems();
            LinkageItem item;
            foreach(LinkageItem currItem in items)
            {
                item = currItem;
                if(item.Name.StartsWith(SupportRouteEntityLinkageName)) {
                    DeleteLinkageItem(item.Name);
                }
            }
        }

        public bool SetConnectFrameEntityLink(UInt32 frameID)
        {
            return true;
        }


        #endregion

        #region FitSupportRouteSize
        /// <summary>
        /// fitPlaneOffset is in the support's plane coordinates; Matrix.FromPlane with the same Z
        /// and X axes used by ToPlane during linking converts it back before adding it to
        /// BasePoint. alignType is passed by reference but its result is not used here.
        /// </summary>
        private bool FitSupportRouteBasePoint(Point fitPlaneOffset) {
            XYZAxisAndSize supportXYZ;

            Support.SupportAlignmentType alignType = Support.SupportAlignmentType.Center;
            supportXYZ = GetSupportRoutePrimitive(ref alignType);
            if(supportXYZ == null)
                return false;

            Matrix setMatrix = Matrix.FromPlane(supportXYZ.ZVector, supportXYZ.XVector);
            Point setOfsset = fitPlaneOffset * setMatrix;

            Point fitBasePoint = BasePoint + setOfsset;
            BasePoint = fitBasePoint;
            return true;
        }

        /// <summary>
        /// Recomputes the fit offset from the routes currently linked, using the given insulation
        /// flags, and applies it to BasePoint without changing links or size.
        /// </summary>
        public bool FitSupportRouteBasePoint(Dictionary<UInt32, bool> fitInslationFlagsForUrethane)
        {
            DbEntities linkedRouteEntities = GetLinkedRouteEntities();
            Point linkRouteOfsset = new Point();
            CanLinkRouteEntities(linkedRouteEntities, true, fitInslationFlagsForUrethane,
                out linkRouteOfsset, out double dummySize, out double dummyHeight);

            return FitSupportRouteBasePoint(linkRouteOfsset);
        }

        /// <summary>
        /// Sizes the support from the linked routes' largest size and height; returns false when no
        /// linked route is accepted.
        /// </summary>
        public bool FitSupportRouteSize(double extraLength, double pitch, bool pitchBySupportSelectionTable, double weight)
        {
            DbEntities routeEntities = GetLinkedRouteEntities();
            Point linkRouteOfsset = new Point();
            DbEntities linkedRouteEntities = CanLinkRouteEntities(routeEntities, true, null,
                out linkRouteOfsset, out double maxRouteSize, out double maxRouteHeight);
             
            if (linkedRouteEntities.Count == 0)
                return false;

            // Multi-route supports get steel lengths; others are handled as suspended band hangers
            // sized from a pipe.
            if (IsEnabledSupportMultiRoute())
            {
                /* サポートの長さ */
                double fitSizeLength = maxRouteSize + extraLength;
                // For types other than the four listed steel bracket kinds the extra length is
                // added a second time, e.g. maxRouteSize 200 and extraLength 25 give 250, whereas
                // bracket kinds stay at 225.
                if (!IsSupportSteelBracket && !IsSupportSteelVerticalBracketForDuct && !IsSupportSteelOneVerticalMember && !IsSupportSteelOneVerticalMemberToBeam)
                {
                    fitSizeLength += extraLength;
                }
                else
                {
                    /* 鋼材台の場合、基準点位置が鋼材の中心に比べルートが1辺しかないため、
                     *  基準位置をずらしてルートへの位置が中心に来るようにする。 */
                    XYZAxisAndSize supportXYZ = GetSupportRoutePrimitive();
                    if(supportXYZ != null)
                    {
                        Point dir;
                        // Vertical-route supports shift along +Y, others along -Y, matching the
                        // direction used in the later width adjustment.
                        if (IsSupportForVerticalRoute)
                            dir = supportXYZ.YVector;
                        else
                            dir = -supportXYZ.YVector;
                        Point localOfs = supportXYZ.YVector * linkRouteOfsset.Y;
                        Point ofsToRoute = supportXYZ.BasePoint + localOfs;
                        Point basePoint = BasePoint;
                        // distanceToRoute is what Point.Valvavan returns for the vector from
                        // BasePoint to the route offset point against dir; subtracting half of
                        // maxRouteSize, e.g. 300 - 200 * 0.5 = 200, moves BasePoint 200 along dir.
                        double distanceToRoute = Point.Valvavan(ofsToRoute - basePoint, dir);
                        double distance = distanceToRoute - maxRouteSize * 0.5;
                        Point ofs = dir * distance;
                        Point newBasePoint = BasePoint + ofs;
                        BasePoint = newBasePoint;
                    }
                }

                double fitWidth = fitSizeLength;
                // Width comes from the selection table by weight, or is raised to a pitch
                // multiple; with neither, it stays fitSizeLength.
                if (pitchBySupportSelectionTable)
                {
                    fitWidth = GetSupportSelectionSupportWidth(weight, fitSizeLength);
                }
                else if (pitch > 0)
                {
                    // For example, length 250 and pitch 100 give 2.5; if RoundUp returns 3 the
                    // width becomes 300, while 300 gives exactly 3 and stays unchanged.
                    double rem = fitSizeLength / pitch;
                    double roundup = Calc.RoundUp(rem, 0);
                    if (System.Math.Abs(roundup - rem) != 0)
                        fitWidth = roundup * pitch;
                }

                /* 鋼材台の場合、鋼材はルート(基準線)の中心からはみだすため、その分基準位置をずらす */
                if (IsSupportSteelBracket || IsSupportSteelVerticalBracketForDuct || IsSupportSteelOneVerticalMember || IsSupportSteelOneVerticalMemberToBeam)
                {
                    XYZAxisAndSize supportXYZ = GetSupportRoutePrimitive();
                    if (supportXYZ != null)
                    {
                        Point dir;
                        if (IsSupportForVerticalRoute)
                            dir = supportXYZ.YVector;
                        else
                            dir = -supportXYZ.YVector;
                        // Any width added by the table or pitch, e.g. 300 - 250 = 50, is taken off
                        // BasePoint along dir so the extra material extends away from the route
                        // side.
                        Point localOfs = dir * (fitWidth - fitSizeLength);
                        Point newBasePoint = BasePoint - localOfs;
                        BasePoint = newBasePoint;
                    }
                }

                // Height is written first; the width call's return value is the method's result
                // and it also refreshes linked routes.
                FitSupportRouteSizeSteelL(maxRouteHeight);
                return FitSupportRouteSizeSteelW(fitWidth);
            }
            else
            {
                /* 懸垂式吊り金物の場合、配管から寸法を取得する */
                Pipe routePipe = null;
                // Stops at the first FacilityEntity; if that entity is not a Pipe, routePipe stays
                // null and the method returns false without looking further.
                foreach (DbEntity item in linkedRouteEntities)
                {
                    if (typeof(FacilityEntity).IsInstanceOfType(item))
                    {
                        routePipe = item as Pipe;
                        break;
                    }
                }
                double key = 0; bool isVpType = false;
                if (routePipe != null && routePipe.GetKeySizeAndVpType(ref key, ref isVpType))
                {
                    return FitSupportRouteSizeBand(key, isVpType);
                }
            }

            return false;
        }

        public bool FitSupportRouteSize(double extraLength, double pitch)
        {
            return FitSupportRouteSize(extraLength, pitch, false, 0);
        }

        public bool FitSupportRouteSize()
        {
            return FitSupportRouteSize(0, 0, false, 0);
        }

        /// <summary>
        /// The target key depends on the support kind: vertical duct types use Length_d,
        /// one-vertical-member types Length_h, all others Length_w. Linked routes are refreshed
        /// after writing.
        /// </summary>
        public bool FitSupportRouteSizeSteelW(double fittedWidth)
        {
            if (IsSupportSteelVerticalBracketForDuct || IsSupportSteelVerticalSteelForDuctToSlab)
                SetSupportSelectionParameter("Length_d", fittedWidth);
            else if (!IsSupportSteelOneVerticalMember && !IsSupportSteelOneVerticalMemberToBeam)
                SetSupportSelectionParameter("Length_w", fittedWidth);
            else
                SetSupportSelectionParameter("Length_h", fittedWidth);

            // Steel brackets also get the same value in Length_h, in addition to the key chosen
            // above.
            if (IsSteelBracket) {
                double temp = GetSupportSelectionParameterDouble("Length_h");
                SetSupportSelectionParameter("Length_h", fittedWidth);
            }

            UpdateLinkRouteEntities();
            return true;
        }

        public bool FitSupportRouteSizeSteelL(double fittedHeight)
        {
            // Vertical duct types take the height as Length_w; the listed hanging bracket types
            // take it as a part parameter instead; other types are left unchanged, and true is
            // returned in every case.
            if (!IsSupportSteelVerticalBracketForDuct && !IsSupportSteelVerticalSteelForDuctToSlab) {
                if(IsSupportSteelHangingBracket_Duct1 || IsSupportSteelHangingBracket1 ||
                    IsSupportSteelHangingBracket_Duct2 || IsSupportSteelHangingBracket2 ||
                    IsSupportSteelHangingBracketToBeam_Duct1 || IsSupportSteelHangingBracketToBeam1 ||
                    IsSupportSteelHangingBracketToBeam_Duct2 || IsSupportSteelHangingBracketToBeam2) {
                    /* 鋼材支持(吊り金具708,708D,708J,709,709D,709J)の場合 */
                    SetParameter("パラメータ①", fittedHeight.ToString());
                }
            } else {
                SetSupportSelectionParameter("Length_w", fittedHeight);
            }

            return true;
        }

        /// <summary>
        /// Picks the U-bolt size row for this part, diameter and VP or standard type, and switches
        /// the part to that row's part in the current part language.
        /// </summary>
        private bool FitSupportRouteSizeBand(double diameter, bool isVpType)
        {
            UBoltSizeItem item;
            if (isVpType)
                item = Application.UBoltSizeTable.Find(PartsID.FullID_Original, diameter, UBoltSizeType.VpType);
            else
                item = Application.UBoltSizeTable.Find(PartsID.FullID_Original, diameter, UBoltSizeType.SekisyoType);
            if (item == null)
                return false;

            double fittedWidth = 0;
            // A standing band keeps its Length_d across the part swap: it is read before
            // SetPartsID and written back after the value parameters are applied.
            bool isStandingBand = PartsID.IsStandingBand();
            if (isStandingBand)
                fittedWidth = GetSupportSelectionParameterDouble("Length_d");

            PartsID drawParts = item.PartsID.GetPartsIDByLanguage(PartsID.GetPartsLanguage());
            string partsItemID = "";
            SetPartsID(drawParts, partsItemID);

            // Value parameters are read here after SetPartsID, so they reflect the new part.
            SettingsProvider values = GetSupportValueParameters();
            SetParameters(values);

            if (isStandingBand)
                SetSupportSelectionParameter("Length_d", fittedWidth);

            return true;
        }


        #endregion

        #region Reselection
        /// <summary>
        /// Returns true with reselectionPartsID null when no part change is needed (same folder, or
        /// no hanger folder); false when the material is unknown or the target folder has no
        /// readable item.
        /// </summary>
        private bool GetReselectionMaterialPartsID(string materialKey, string materialName, out PartsID reselectionPartsID) {
            string folderID = null;
            string newFolderID = PartsID.FolderID;
            reselectionPartsID = null;

            if (IsHanger || IsHangerWithSteadyRest)
            {
                folderID = null;
                if (!GetReselectionMaterialFolderIDForHanger(materialKey, materialName, ref folderID))
                    return false;
                if (folderID == null)
                    return true;
                newFolderID = folderID;
            }
            else if (IsSupportSteel)
            {
                // Steel supports map each supported material name to a fixed folder ID; any other
                // name fails.
                if (materialName == "SteelOfLType")
                    folderID = "100";
                else if (materialName == "SteelOfCType")
                    folderID = "101";
                else if (materialName == "SteelOfLipType")
                    folderID = "102";
                else if (materialName == "SteelOfHType")
                    folderID = "103";
                else
                    return false;

                if (folderID == newFolderID)
                    return true;
                newFolderID = folderID;
            }


            // Kinds that are neither hanger nor support steel keep their current folder, so the
            // first item of that folder is chosen.
            PartsFolder folder = GetPartsFolder(PartsID.SheetID, newFolderID);
            if (folder == null) {
                return false;
            }

            // The first item that resolves wins; items that GetPartsItem cannot load are skipped.
            foreach(string itemID in folder.ItemIDs) {
                PartsItem item = folder.GetPartsItem(itemID);
                if(item == null)
                    continue;
                string itemIDInSheet = item.ItemID;
                string folderIDInSheet = folder.FolderID;
                reselectionPartsID = new PartsID(folder.SheetID, folderIDInSheet, itemIDInSheet);
                return true;
            }
            


            return false;
        }

        /// <summary>
        /// Only the Material_a key can change the hanger folder; other keys, or a material the
        /// hanger already uses, return true with folderID left as given, which the caller treats as
        /// no change. The folder also depends on whether the part is a hanger with steady rest or a
        /// C- or L-type W hanger.
        /// </summary>
        private bool GetReselectionMaterialFolderIDForHanger(string materialKey, string materialName, ref string folderID) {
            if (materialKey != "Material_a")
                return true;

            if(materialName == "SteelOfLType") {
                if (IsSteelOfLType)
                    return true;

                if (PartsID.IsHangerWithSteadyRest()) {
                    folderID = "100";
                } else if(PartsID.IsHangerCTypeW()) {
                    folderID = "107";
                } else {
                    folderID = "100";
                }
            } else if(materialName == "SteelOfCType") {
                if (IsSteelOfCType)
                    return true;

                if (PartsID.IsHangerWithSteadyRest()) {
                    folderID = "107";
                } else if (PartsID.IsHangerLTypeW()) {
                    folderID = "118";
                } else {
                    folderID = "114";
                }
            } else if (materialName == "SteelOfLipType") {
                if (IsSteelOfLipType)
                    return true;

                if (PartsID.IsHangerWithSteadyRest()) {
                    folderID = "123";
                } else {
                    folderID = "139";
                }
            } else if (materialName == "SteelOfDactorType") {
                if (IsSteelOfDactorType)
                    return true;

                if (PartsID.IsHangerWithSteadyRest()) {
                    folderID = "128";
                } else {
                    folderID = "143";
                }
            } else {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies back only parameters under materialKey, or every "Material_" key when none is
        /// given; ":Type" entries are never copied.
        /// </summary>
        private void SetReselectionSupportMaterialParameters(string materialKey, List<SupportSelectionParameter> reselectionParameters) {
            foreach(SupportSelectionParameter parameter in reselectionParameters) {
                if(!string.IsNullOrEmpty(materialKey)) {
                    if(!parameter.Key.StartsWith(materialKey))
                        continue;
                } else {
                    if(!parameter.Key.StartsWith("Material_"))
                        continue;
                }
                if(!parameter.Key.EndsWith(":Type"))
                    SetSupportSelectionParameter(parameter);
            }
        }

        private void SetReselectionSupportMaterialParameters(List<SupportSelectionParameter> reselectionParameters) {
            SetReselectionSupportMaterialParameters(null, reselectionParameters);
        }

        private void SetReselectionSupportLengthParameters(List<SupportSelectionParameter> reselectionParameters) {
            foreach(SupportSelectionParameter parameter in reselectionParameters) {
                if(!parameter.Key.StartsWith("Length_"))
                    continue;
                SetSupportSelectionParameter(parameter);
            }
        }

        /// <summary>
        /// Like the material variant, but the default filter accepts both "Insert_" and "Anchor_"
        /// keys.
        /// </summary>
        private void SetReselectionSupportInsertParameters(string insertKey, List<SupportSelectionParameter> reselectionParameters) {
            foreach(SupportSelectionParameter parameter in reselectionParameters) {
                if(!string.IsNullOrEmpty(insertKey)) {
                    if(!parameter.Key.StartsWith(insertKey))
                        continue;
                } else {
                    if(!(parameter.Key.StartsWith("Insert_") ||
                        parameter.Key.StartsWith("Anchor_")))
                        continue;
                }
                if(!parameter.Key.EndsWith(":Type"))
                    SetSupportSelectionParameter(parameter);
            }
        }

        private void SetReselectionSupportInsertParameters(List<SupportSelectionParameter> reselectionParameters) {
            SetReselectionSupportInsertParameters(null, reselectionParameters);
        }

        /// <summary>
        /// Selection parameters and value parameters are captured before the part is swapped,
        /// because SetPartsID replaces them; afterwards the values are restored and only the
        /// Length_ selection parameters are reapplied.
        /// </summary>
        private void ReselectionParts(PartsID partsID) {
            List<SupportSelectionParameter> parameters = GetSupportSelectionParametersNoWeight();
            SettingsProvider values = GetSupportValueParameters();

            SetPartsID(partsID, "");
            SetParameters(values);

            SetReselectionSupportLengthParameters(parameters);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Collects the four fixed value keys listed below from the current part.
        /// </summary>
        public SettingsProvider GetSupportValueParameters() {
            StringCollection valueKeys = new StringCollection();
            valueKeys.Add("パラメータ⑮");
            valueKeys.Add("パラメータ⑯");
            valueKeys.Add("パラメータ⑰");
            valueKeys.Add("パラメータ⑱");
            return GetValueParameters(valueKeys);
        }

        public List<SupportSelectionParameter> GetSupportSelectionParametersNoWeight()
        {
            return GetSupportSelectionParameters(null);
        }

        /// <summary>
        /// Builds the parameter list used to choose a support: optional weight, optional distance
        /// and height, then every stored selection parameter with a non-empty resolved value.
        /// </summary>
        public List<SupportSelectionParameter> GetSupportSelectionParameters(SupportNeighborSleeveEntitiesByRoute sleeveEntitiesByRoute)
        {
            List<SupportSelectionParameter> result = new List<SupportSelectionParameter>();

            if (sleeveEntitiesByRoute != null)
            {
                var supportNeighborInfo = GetSupportNeighborInfoForSupportingRouteWeight(sleeveEntitiesByRoute);
                if (supportNeighborInfo != null) {
                    // Weight is added only when a sleeve set is given and neighbor info is found;
                    // the WeightN value is divided by MaxPaperMarkSize.
                    double weight = supportNeighborInfo.WeightN / MaxPaperMarkSize;
                    result.Add(new SupportSelectionParameter("Weight", weight));
                }
            }
            // Both maxima start at 0, so routes lying behind or above BasePoint along Z or -Y
            // never produce a negative distance or height.
            if (IsSupportSteelOneVerticalMember || IsSupportSteelOneVerticalMemberToBeam) {
                /* "壁から配管までの水平距離"、"配管の上端までの高さ"
                */
                double maxDistance = 0, maxHeight = 0;
                XYZAxisAndSize supportXYZAxis = GetSupportRoutePrimitive();
                foreach(DbEntity item in GetLinkedRouteEntities()) {
                    FacilityEntity routeEntity = item as FacilityEntity;
                    if(routeEntity == null)
                        continue;
                    double currDistance = Point.Valvavan(routeEntity.BasePoint - BasePoint, supportXYZAxis.ZVector);
                    Point dir = -supportXYZAxis.YVector;
                    double currHeight = Point.Valvavan(routeEntity.BasePoint - BasePoint, dir);
                    if(currDistance > maxDistance)
                        maxDistance = currDistance;
                    if(currHeight > maxHeight)
                        maxHeight = currHeight;
                }
                result.Add(new SupportSelectionParameter("Distance", maxDistance));
                result.Add(new SupportSelectionParameter("Height", maxHeight));
            }

            foreach (string propertyKey in GetPropertyKeys())
            {
                if (!propertyKey.StartsWith("選定表["))
                    continue;
                // Extracts the text between the first '[' and the last ']', e.g. "選定表[Length_w]"
                // gives "Length_w".
                int index = propertyKey.IndexOf('[');
                if (index < 0)
                    continue;
                string key = propertyKey.Substring(index + 1);
                index = key.LastIndexOf(']');
                if (index < 0)
                    continue;
                key = key.Substring(0, index);
                string valueText = GetSupportSelectionParameter(key);
                if (string.IsNullOrEmpty(valueText))
                    continue;
                result.Add(new SupportSelectionParameter(key, valueText));
            }

            return result;
        }


        public bool ContainsSupportSelectionParameter(string key)
        {
            return ContainsProperty("選定表[" + key + "]");
        }

        /// <summary>
        /// ":Type" keys return the stored text as-is. Otherwise the stored value is read as part
        /// parameter names joined by '+' or '-', each replaced by its value or "0" when empty; e.g.
        /// "A + B" with A=100 and B empty becomes "100+0" and is calculated to "100". A missing
        /// stored value returns "0".
        /// </summary>
        public string GetSupportSelectionParameter(string key)
        {
            string value = GetPropertyValue("選定表[" + key + "]");
            if (key.EndsWith(":Type"))
                return value;
            if (!string.IsNullOrEmpty(value))
            {
                string calcParameter = "";
                string parameterKey = calcParameter;
                string currName = calcParameter;

                for (int i = 0; i < value.Length; i++)
                {
                    switch (value[i])
                    {
                        case '+':
                        case '-':
                            currName = currName.Trim();
                            string currValue = GetParameter(currName);
                            if (string.IsNullOrEmpty(currValue))
                                currValue = "0";
                            parameterKey += currValue;
                            parameterKey += value[i];
                            currName = "";
                            break;
                        default:
                            currName += value[i];
                            break;
                    }
                }
                currName = currName.Trim();
                string partsValue = GetParameter(currName);
                if (string.IsNullOrEmpty(partsValue))
                    partsValue = "0";
                parameterKey += partsValue;

                if (string.IsNullOrEmpty(parameterKey))
                    return "";
                else if (!parameterKey.Contains("+") && !parameterKey.Contains("-")) {
                    return parameterKey;
                }

                bool calcError = false;
                // The calcError flag is not consulted; the calculated number is returned as text.
                double calcValue = StringConvert.Calculate(parameterKey, out calcError);
                return calcValue.ToString();
            }

            return "0";
        }

        public double GetSupportSelectionParameterDouble(string key)
        {
            return StringConvert.ToDouble(GetSupportSelectionParameter(key));
        }

        public void SetSupportSelectionParameter(SupportSelectionParameter parameter)
        {
            SetSupportSelectionParameter(parameter.Key, parameter.Value);
        }

        /// <summary>
        /// The number is stored as text via double.ToString, which formats with the current
        /// culture.
        /// </summary>
        public void SetSupportSelectionParameter(string key, double value)
        {
            SetSupportSelectionParameter(key, value.ToString());
        }
        #endregion

    }
}
