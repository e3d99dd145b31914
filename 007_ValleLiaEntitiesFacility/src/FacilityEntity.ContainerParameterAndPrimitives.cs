/*
 * Lets a facility entity take purpose and parts-subset changes from string property values, and it
 * produces the entity's drawing primitives, lighting data and container rebuild flags.
 * SetContainerParameter works in two modes. If ContainerID resolves to a Container, the change
 * goes through that container. Otherwise only purpose changes are accepted, and they are stored on
 * the entity alone. GetContainerNodeWorkFlag maps the same property names to the rebuild level a
 * changed property needs. GetPrimitives draws the base shape, adds chained items, may swap in a
 * single-line symbol and finally adds emergency-lighting ellipses. The lighting methods build
 * their results from "Lp_" properties on top of file-loaded or per-entity settings.
 */
using System;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Primitives;
using ValleLia.Tools;
using Line = ValleLia.Primitives.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public abstract partial class FacilityEntity : PartsEntity
        , IMove, IRotate
        , IScale, IReverse
        , IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete
        , IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard
        , ISymbolSubscript, ISharedViewport
    {
        /// <summary>
        /// Applies one named purpose or parts-subset value and returns true only when the change is
        /// taken. A false return means the value was rejected, the name is not handled here, or
        /// nothing changed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool SetContainerParameter(string name, string value) {
            Container container;

            // The "as" cast leaves null when the ID does not resolve or resolves to another entity
            // type, and a null result selects the standalone path below.
            container = FindEntity(this.ContainerID) as Container;
            if(container == null) {
                if(name == "Purpose" || name == "PurposePipe" || name == "PurposeDuct" || name == "PurposeElRack"
                    || name == "PurposeElDuct" || name == "PurposeElLaceway" || name == "PurposeElBusduct" || name == "PurposeElCablePipe" || name == "PurposeElPipe") {
                    // The value is parsed to an unsigned ID, and zero is rejected at once.
                    uint purposeID = StringConvert.ToUInt32(value);
                    // 接続槽より外側にある時
                    if(purposeID == 0u) {
                        System.GC.KeepAlive(this);
                        return false;
                    } else {
                        // Only "PurposePipe" forces a pipe, and "Purpose" asks the referenced
                        // Purpose entity. "PurposeDuct" and every "PurposeEl…" name keep the
                        // default of duct. For example, "PurposeElPipe" with value "12" is treated
                        // as a duct here.
                        bool isDuct = true;
                        if(name == "PurposePipe") {
                            isDuct = false;
                        } else if(name == "Purpose") {
                            Purpose purpose = FindEntity(purposeID) as Purpose;
                            if(purpose == null) {
                                return false;
                            } else {
                                isDuct = purpose.IsDuct();
                            }
                        }

                        // An existing purpose of the other duct/pipe kind blocks the change, so a
                        // pipe cannot become a duct through its purpose.
                        Purpose oldPurpose = GetPurpose();
                        if(oldPurpose != null && oldPurpose.IsDuct() != isDuct) {
                            System.GC.KeepAlive(this);
                            return false;
                        }

                        // With no purpose set yet, the entity's own IsDuct result decides whether
                        // the new kind fits.
                        if(IsDuct() != isDuct && oldPurpose == null) {
                            return false;
                        }

                        // There is no container to notify in this mode, so storing the ID and
                        // recomputing the single length is the whole change.
                        this.PurposeID = purposeID;
                        SetSingleLength();
                        return true;
                    }
                }

                return false;
            }

            // Unlike the standalone path, no duct/pipe kind check is made here. The ID only has to
            // resolve to a Purpose entity.
            if(name == "Purpose" || name == "PurposePipe" || name == "PurposeDuct" || name == "PurposeElRack"
                || name == "PurposeElDuct" || name == "PurposeElLaceway" || name == "PurposeElBusduct" || name == "PurposeElCablePipe" || name == "PurposeElPipe") {
                uint purposeID = StringConvert.ToUInt32(value);
                // 接続槽より外側にある時
                if(purposeID == 0u) {
                    System.GC.KeepAlive(this);
                    return false;
                }
                if(!(FindEntity(purposeID) is Purpose)) {
                    return false;
                }

                // The entity's own ID is set first, then the single length is recomputed, then the
                // container records the purpose under this entity's ID.
                PurposeID = purposeID;
                SetSingleLength();
                container.SetPurposeID(purposeID, ID);

                // 電気の用途の槽に変わったら自動で行ったり来たりする
                // ただし、配管・ケーブル管などはこの限りではない
                if(IsElectric() && !IsElPipePurpose() && !IsElCablePipePurpose() && !IsElBusductPurpose() && !IsElRackPurpose()) {
                    // The subset is switched only when the purpose, the container and the node all
                    // exist and the node's subset differs from the purpose's SubSetID. The node is
                    // then flagged RemakeAttribute so it is rebuilt with the new attributes.
                    Purpose purpose = GetPurpose();
                    Container tmpContainer = GetContainer();
                    ContainerNode node = GetContainerNode();


                    if(purpose != null && tmpContainer != null && node != null
                        && node.PartsSubSetID != purpose.SubSetID) {
                        tmpContainer.SetPartsSubSetID(purpose.SubSetID, this);
                        node.Flag = ContainerNode.WorkFlag.RemakeAttribute;
                    }
                }

                System.GC.KeepAlive(this);
                return true;
            }

            // Electric cable pipes are refused here and take their subset through
            // "PartsSubSetElCableWiringMaterialID" instead. When there is no container node,
            // nothing changes, yet true is still returned.
            if(name == "PartsSubSet" || name == "PartsSubSetPipe" || name == "PartsSubSetDuct" || name == "PartsSubSetElPipe" || name == "PartsSubSetElBusduct" || name == "PartsSubSetElRack") {
                if(IsElCablePipe()) {
                    return false;
                }
                ContainerNode node = GetContainerNode();
                if(node != null) {
                    PartsSubSet oldSubSet, newSubSet;

                    oldSubSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
                    newSubSet = FindEntity(StringConvert.ToUInt32(value)) as PartsSubSet;
                    // The kind checks look only at the first pipe of each subset, and only when
                    // both subsets resolve and have pipes. In every other case the new subset goes
                    // straight to the container.
                    if(oldSubSet != null && oldSubSet.Pipes != null && oldSubSet.Pipes.Count > 0 && newSubSet != null && newSubSet.Pipes != null && newSubSet.Pipes.Count > 0) {
                        if(oldSubSet.Pipes[0].IsDuct() != newSubSet.Pipes[0].IsDuct()) {
                            System.GC.KeepAlive(this);
                            return false;
                        }

                        //管ではない配管槽に管を変更出来ない
                        if(oldSubSet.Pipes[0].IsElPipe() != newSubSet.Pipes[0].IsElPipe()) {
                            System.GC.KeepAlive(this);
                            return false;
                        }

                        // Insulation is left alone when the parts data "動作タイプ" equals "Junction".
                        if(!IsEqualsPartsData("動作タイプ", "Junction")) {
                            // 他ナへ
                            if(newSubSet.IsRefrigerantPipe() || newSubSet.IsNewhope() || newSubSet.IsRectCardboardDuct() || newSubSet.IsPolygonCardboardDuct()) {
                                // For refrigerant, Newhope and cardboard-duct subsets, default
                                // insulation is turned off and the thickness is set to zero.
                                this.SetDefInsulation(false);
                                this.InsulationThickness = 0d;
                            } else if(newSubSet.IsShapeFlexible()) {
                                // フレキシブルダクトの場合、フレキシブルダクトで保温出力がＹ（固定）になっている
                                // なら、保温有０を強制に切り替え
                                this.SetDefInsulation(false);
                                this.InsulationThickness = 0d;
                                this.InsulationBasicNotDisp = true;
                            } else {
                                // 冷媒配管(６年度から要求)、フレキシブルダクト、段ボールダクトから他ナへ変わって
                                // 保温なしから一時的に仕方なしに保温表示有になっている場合、厚さをクリア
                                if(oldSubSet.IsRefrigerantPipe() || oldSubSet.IsShapeFlexible() || oldSubSet.IsRectCardboardDuct() || oldSubSet.IsPolygonCardboardDuct()) {
                                    this.InsulationThickness = 0d;
                                    this.SetDefInsulation(true);
                                }
                            }
                        }
                    }
                    // The container receives the parsed subset ID whether or not the insulation
                    // branch above ran.
                    container.SetPartsSubSetID(StringConvert.ToUInt32(value), this);
                }
                return true;
            }

            if(name == "PartsSubSetElCableWiringMaterialID") {
                if(!IsElCablePipe()) {
                    return false;
                }

                ContainerNode node = GetContainerNode();
                if(node != null) {
                    // The wiring material must exist in ArticleMarkSetting.MaterialCandidate, or
                    // the change is rejected.
                    uint wiringMaterialID = StringConvert.ToUInt32(value);
                    WiringMaterialInfo wiring = ArticleMarkSetting.MaterialCandidate.FindInfo(wiringMaterialID);
                    if(wiring == null) {
                        System.GC.KeepAlive(this);
                        return false;
                    }

                    // 指定した配線用品セットがあるか？
                    PartsSubSet dummySet = null;
                    uint newID = 0;
                    // Scans every PartsSubSet entity. The first one that already contains the
                    // wiring ends the loop. Otherwise the last subset for which
                    // IsElCablePipe(true) holds is kept as dummySet, with later matches
                    // overwriting earlier ones. For example, with A (a cable pipe, no wiring)
                    // followed by B (contains the wiring), newID becomes B.ID.
                    foreach(DbEntity dbEntity in FindEntities(typeof(PartsSubSet)).Values) {
                        PartsSubSet tPartsSubSet = dbEntity as PartsSubSet;
                        if(tPartsSubSet != null) {
                            // 一致する物は発見
                            if(tPartsSubSet.ContainsPartsSubSet(wiring)) {
                                newID = tPartsSubSet.ID;
                                break;
                            } else {
                                // 配線用品設定はないが、正常な配線用品槽；この中にケーブルが入っていなければ流用
                                if(tPartsSubSet.IsElCablePipe(true)) {
                                    dummySet = tPartsSubSet;
                                }
                            }
                        }
                    }

                    // A new subset is derived from the matching cable-pipe subset. If its returned
                    // ID is zero, the check below rejects the change.
                    if(newID == 0u && dummySet != null) {
                        // 指定した配線用品セットの指定はなかったが、矛盾しない物がある場合は、
                        // その流用
                        newID = dummySet.CreateElCablePartsSubSet(wiring);
                    }

                    // Zero here means neither an existing subset nor a derived one was found.
                    if(newID == 0u) {
                        // 無かったのでエラー
                        System.GC.KeepAlive(this);
                        return false;
                    }

                    // 実際の判定はSetPartsSubSetIDで行われる
                    if(node.PartsSubSetID != newID) {
                        // The container gets the new ID together with a one-value Size of category
                        // "ケーブル系", taken from the wiring's GetZeroTo10OutSize. When the node
                        // already uses newID, false is returned, so an unchanged wiring reports no
                        // change.
                        Size size = new Size();
                        size.Category = "ケーブル系";
                        size.Set(new double[] { wiring.GetZeroTo10OutSize() });

                        container.SetPartsSubSetID(newID, this, size);
                    } else {
                        System.GC.KeepAlive(this);
                        return false;
                    }
                }

                return true;
            }

            // Names not handled by any branch return false.
            return false;
        }

        /// <summary>
        /// Builds a line primitive from s to e that carries this entity's pen color, width, pattern
        /// and CG color.
        /// </summary>
        protected Primitive GetLine(Point s, Point e) {
            Line line;

            line = new Line();
            line.PenColor = PenColor;
            line.PenWidth = PenWidth;
            line.PenPattern = PenPattern;
            line.CGColor = CGColor;
            line.Shape.S = s;
            line.Shape.E = e;

            return line;
        }

        /// <summary>
        /// Returns the union box of the primitives that take part in hidden-line processing, in the
        /// entity's own Normal and Vector orientation. A primitive is skipped if any of its three
        /// HL_None flags is set. A Text primitive is skipped unless its key starts with
        /// "NotSubScriptText". For a null or empty collection, the box keeps BasePoint as its
        /// center and is never expanded.
        /// </summary>
        protected virtual Box GetHiddenBoundingBox(ValleLia.Primitives.Primitives primitives) {
            Primitive primitive;
            int i;
            string keyString;
            bool inFirst;
            Point edge, vector, normal, center;
            Box all = new Box();

            normal = this.Normal;
            all.Normal = normal;
            vector = this.Vector;
            all.Vector = vector;
            center = this.BasePoint;
            all.Center = center;

            if(primitives != null) {
                inFirst = true;
                foreach(string key in primitives.Keys) {
                    keyString = key;
                    primitive = primitives[keyString];

                    if(!primitive.HL_NoneGapHideMesh && !primitive.HL_NoneHiddenLine && !primitive.HL_NoneHideMesh) {
                        if(!(primitive is Text) || keyString.StartsWith("NotSubScriptText")) {
                            Box box;

                            vector = this.Vector;
                            normal = this.Normal;
                            box = primitive.GetBoundingBox(normal, vector);

                            // The center comes from the first included box, so BasePoint remains
                            // the center only when no primitive qualifies.
                            if(inFirst) {
                                all.Center = box.Center;
                                inFirst = false;
                            }

                            // All eight corners of each box, indices 0 through 7, are passed to
                            // ExpandArea.
                            i = 0;
                            do {
                                edge = box.get_Edge(i);
                                all.ExpandArea(edge);
                                i = i + 1;
                            } while(i < 8);
                        }
                    }
                }
            }

            System.GC.KeepAlive(this);
            return all;
        }

        /// <summary>
        /// Returns null unless the entity is in the "Luminaire" aggregate group and has a non-empty
        /// "Lp_Key". The base data is loaded for that key from the two luminous-planner
        /// directories, then overridden property by property.
        /// </summary>
        public LightDistributionData GetLightDistributionData() {
            LightDistributionData rtn;
            UtilizationFactor fac;
            string utilFactor;
            LightDistributionData data;

            string needGroup = "Luminaire";
            if(this.AggregateGroupKey != needGroup) {
                System.GC.KeepAlive(this);
                return null;
            }

            string key = GetPropertyValue("Lp_Key");
            if(string.IsNullOrEmpty(key)) {
                System.GC.KeepAlive(this);
                return null;
            }

            data
                = this.Database.LpLightDistributionDatas.GetLightDistributionDataFromFile(Directories.Parts.ProgramLuminousPlannerStandard, Directories.Parts.CommonLuminousPlanner, key);

            if(data == null) {
                System.GC.KeepAlive(this);
                return null;
            }

            // The overrides are written to the clone, not to the object returned by the loader.
            rtn = data.Clone();

            // Each field is overridden only when its property exists, and absent properties keep
            // the loaded values. The size mapping is Sunpo_D to SizeX, Sunpo_W to SizeY and
            // Sunpo_H to SizeZ.
            if(ContainsProperty("Lp_H_Name")) rtn.H_Name = GetPropertyValue("Lp_H_Name");
            if(ContainsProperty("Lp_Name1")) rtn.Name1 = GetPropertyValue("Lp_Name1");
            if(ContainsProperty("Lp_Flux1")) rtn.All_Lmp_Flux1 = StringConvert.ToDouble(GetPropertyValue("Lp_Flux1"));
            if(ContainsProperty("Lp_N1")) rtn.All_Lmp_N1 = StringConvert.ToInt32(GetPropertyValue("Lp_N1"));
            if(ContainsProperty("Lp_Maint")) rtn.All_Maint = StringConvert.ToDouble(GetPropertyValue("Lp_Maint"));

            if(ContainsProperty("Lp_Lamp_Color")) rtn.Lamp_Color = StringConvert.ToDouble(GetPropertyValue("Lp_Lamp_Color"));
            if(ContainsProperty("Lp_Wat")) rtn.All_Wat = StringConvert.ToDouble(GetPropertyValue("Lp_Wat"));
            if(ContainsProperty("Lp_Sunpo_D")) rtn.SizeX = StringConvert.ToDouble(GetPropertyValue("Lp_Sunpo_D"));
            if(ContainsProperty("Lp_Sunpo_W")) rtn.SizeY = StringConvert.ToDouble(GetPropertyValue("Lp_Sunpo_W"));
            if(ContainsProperty("Lp_Sunpo_H")) rtn.SizeZ = StringConvert.ToDouble(GetPropertyValue("Lp_Sunpo_H"));

            // A utilization-factor property that exists but is empty or does not parse resets the
            // factor to a new default UtilizationFactor. An absent property keeps the loaded
            // factor.
            if(ContainsProperty("Lp_UtilFactor")) {
                utilFactor = GetPropertyValue("Lp_UtilFactor");
                if(!string.IsNullOrEmpty(utilFactor)) {
                    fac = UtilizationFactor.Parse(utilFactor);
                    if(fac != null) {
                        rtn.SetUtilizationFactor(fac);
                    } else {
                        rtn.SetUtilizationFactor(new UtilizationFactor());
                    }
                } else {
                    rtn.SetUtilizationFactor(new UtilizationFactor());
                }
            }

            System.GC.KeepAlive(this);
            return rtn;
        }

        /// <summary>
        /// Delegates to the per-entity emergency-lighting setting and returns null when the entity
        /// has none. The parameterless overload passes false for noOptimized.
        /// </summary>
        public EmergencyLightingItemList GetFullEmergencyLightingItemList(bool noOptimized) {
            EmergencyLightingSetting setting = this.emergencyLightingSetting;

            if(setting == null) return null;
            return setting.GetFullData(this, noOptimized);
        }

        public EmergencyLightingItemList GetFullEmergencyLightingItemList() {
            return GetFullEmergencyLightingItemList(false);
        }


        /// <summary>
        /// Builds a list from the entity's "Lp_EmergencyLighting" properties. A negative count sets
        /// abondonByUser and returns null. A non-negative count returns the list even when it is
        /// empty. With no valid count, the list is returned only if an illuminance was found, and
        /// null otherwise.
        /// </summary>
        public EmergencyLightingItemList GetDiffEmergencyLightingItemList(
            ref bool abondonByUser) {
            bool diffHas = false;
            abondonByUser = false;

            EmergencyLightingItemList rtn
                = new EmergencyLightingItemList();

            string illuminance
                = this.GetPropertyValue("Lp_EmergencyLighting.Illuminance", "");
            // The illuminance is used only when it parses as a float greater than zero. For
            // example, "2.5" with no Count property yields a list with Illuminance 2.5 and no
            // items.
            if(
                !string.IsNullOrEmpty(illuminance)
                && float.TryParse(illuminance, out float var)
                && 0.0f < var
            ) {
                rtn.Illuminance = var;
                diffHas = true;
            }

            string countString
                = this.GetPropertyValue("Lp_EmergencyLighting.Count");
            int count = 0;
            if(
                !string.IsNullOrEmpty(countString)
                && Int32.TryParse(countString, out count)) {
                if(0 > count) {
                    abondonByUser = true;
                    return null;
                }

                EmergencyLightingItem elem;
                // Items are read from "Lp_EmergencyLighting0" up to
                // "Lp_EmergencyLighting{count-1}", and entries that EmergencyLightingItem.Parse
                // returns null for are skipped. A count of 0 gives an empty but non-null list.
                for(int i = 0; i < count; ++i) {
                    string str = "Lp_EmergencyLighting" + i.ToString();
                    elem = EmergencyLightingItem.Parse(
                        this.GetPropertyValue(str, ""));
                    if(elem != null) {
                        rtn.Add(elem);
                    }
                }

                System.GC.KeepAlive(this);
                return rtn;
            }

            System.GC.KeepAlive(this);
            return diffHas? rtn : null;
        }

        /// <summary>
        /// Runs only when both entities have a setting. Backup is called before the copy, and when
        /// the condition fails neither the backup nor the copy happens.
        /// </summary>
        public void CopyEmergencyLightingSetting(FacilityEntity sourceEntity) {
            if(
                this.emergencyLightingSetting != null
                && sourceEntity != null
                && sourceEntity.emergencyLightingSetting != null
            ) {
                this.Backup();
                this.emergencyLightingSetting.Copy(
                    sourceEntity.emergencyLightingSetting);
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The base has no size. OutSize falls back to Size, and Set(Size) refuses every size at
        /// this level.
        /// </summary>
        public virtual Size Size
        {
            get { return null; }
        }

        public virtual Size OutSize
        {
            get { return Size; }
        }

        public override string PartsItemName
        {
            get
            {
                // Unit-chart entities with fabricate settings use the "UnitPartsItemName" setting,
                // with the base name as the fallback value.
                if(IsUnitChart() && FablicateSettings != null) {
                    string unitKey = "UnitPartsItemName";
                    string rtnVal = FablicateSettings.GetString(unitKey, base.PartsItemName);
                    System.GC.KeepAlive(this); return rtnVal;
                }

                System.GC.KeepAlive(this); 
                return base.PartsItemName;
            }
        }
        
        public string PartsFolderFullID
        {
            get
            {
                string rtn = PartsID.FolderFullID;
                System.GC.KeepAlive(this);
                return rtn;
            }
        }

        /// <summary>指定したポートの流れ方向を取得する</summary>
        /// <param name="portNo">対象ポートNo．１または２</param>
        /// <returns>流方向．</returns>
        public virtual ChainedItem.FlowDirection get_ChainedItemFlowDirection(int portNo) {
            // The port number is narrowed to short before lookup. A port with no chained item
            // reports FlowDirection.NONE.
            short count = (short)portNo;
            if(this.get_ChainedItem(count) == null) {
                return ChainedItem.FlowDirection.NONE;
            } else {
                return this.get_ChainedItem(count).Flow;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Set(Size size) {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsShowSingleMark(uint viewportID) {
            // Single-line hiding in the given viewport takes priority over every rule in the
            // parameterless overload.
            if(get_SingleHide(viewportID)) {
                return false;
            }
            return IsShowSingleMark();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsShowSingleMark() {
            string markName = null;

            // Design symbols always show. Other entities show only when the parts system data "記号"
            // is read successfully, is non-empty and is not "―".
            if(IsDesignSymbol()) {
                return true;
            }

            //DBに記号情報登録済かをチェックする
            markName = null;
            if(this.GetPartsSystemData("記号", ref markName) == true && !string.IsNullOrEmpty(markName) && markName != "―") {
                System.GC.KeepAlive(this);
                return true;
            }

            return false;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsRealSizeSingle(IDrawingSurface drawingSurface) {
            // At this level the drawing surface does not affect the answer, which matches the
            // parameterless overload.
            return IsRealSizeSingle() ? true : false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsRealSizeSingle() {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsSingleHideHopper(uint viewportID) {
            return false;
        }

        public virtual short GetConnectPointNo(String propertyName) {
            // Only names starting with "ConnectPoint" yield a number, taken from the first value
            // StringConvert.GetParameterParenthesis returns for index 0. Every other name,
            // including null or empty, yields 0.
            if(!String.IsNullOrEmpty(propertyName) && propertyName.StartsWith("ConnectPoint")) {
                short rtnVal = StringConvert.ToInt16(
                    StringConvert.GetParameterParenthesis(propertyName, 0));

                System.GC.KeepAlive(this);
                return rtnVal;
            }

            System.GC.KeepAlive(this);
            return 0;
        }

        public virtual short FindAndCreateChainedItem(Point point, Point vector) {
            // Returns whatever items.FindPoint gives for the point.
            short new_var = items.FindPoint(point);
            System.GC.KeepAlive(this);
            return new_var;
        }

        /// <summary>
        /// Maps a changed property name to the rebuild level its container node needs. Checks run
        /// in order, the first match wins, and unmatched names get RemakeUnconditional. For
        /// example, "Purpose" on a non-electric, non-neck entity gives RemakeSingle, while
        /// "PurposeElRack" gives RemakeAttribute.
        /// </summary>
        public virtual ContainerNode.WorkFlag GetContainerNodeWorkFlag(String name) {
            if(name == "Purpose" || name == "PurposePipe" || name == "PurposeDuct" || name == "LayerID") {
                if(IsElectric()) {
                    return ContainerNode.WorkFlag.Remake;
                } else {
                    return IsNeck() ? ContainerNode.WorkFlag.Remake : ContainerNode.WorkFlag.RemakeSingle;
                }
            }

            if(name == "PurposeElRack" || name == "PurposeElDuct" || name == "PurposeElLaceway" || name == "PurposeElBusduct" || name == "PurposeElCablePipe" || name == "PurposeElPipe") {
                return ContainerNode.WorkFlag.RemakeAttribute;
            }

            if(name == "PartsSubSet" || name == "PartsSubSetPipe" || name == "PartsSubSetDuct" || name == "PartsSubSetElPipe" || name == "PartsSubSetElBusduct" || name == "PartsSubSetElRack") {
                // A subset change gets an unconditional rebuild when the node's movement can
                // follow, and an attribute rebuild otherwise.
                ContainerNode node = ContainerNode;
                if(node != null && node.Movement.CanFollow()) {
                    return ContainerNode.WorkFlag.RemakeUnconditional;
                }

                return ContainerNode.WorkFlag.RemakeAttribute;
            }

            if(name == "Height" || name == "TopHeight" || name == "BottomHeight" ||
                name == "TopHeightWithInsulation" || name == "BottomHeightWithInsulation" ||
                name == "DoubleSingle") {
                return ContainerNode.WorkFlag.RemakePoint;
            }

            // This check comes after the height names, so "Height" and its relatives keep
            // RemakePoint even if SizeTable also lists them.
            if(name == "PipeSize" || Application.SizeTable.ContainsPropertyName(name)) {
                return ContainerNode.WorkFlag.RemakeSize;
            }

            if(name == "Joint" || name == "Valve") {
                // Notch movement forces an unconditional rebuild. Otherwise a module placed by the
                // surrounding route only needs attributes, and everything else needs its shape
                // rebuilt.
                ContainerNode thisNode = ContainerNode;
                if(thisNode != null && thisNode.Movement.IsNotch()) {
                    return ContainerNode.WorkFlag.RemakeUnconditional;
                }

                return IsModuleByAroundRoute()
                    ? ContainerNode.WorkFlag.RemakeAttribute
                    : ContainerNode.WorkFlag.RemakeShape;
            }

            if(name == "PenColor" || name == "PenWidth" || name == "PenPattern" || name == "CGColor" || name == "DoublePenWidth" ||
                name == "DoublePenPattern" || name == "SinglePenWidth" || name == "SinglePenPattern" ||
                name == "Paint" || name == "HatchStyle" || name == "HatchStyleType" || name == "HatchPitch" || name == "HatchWidth") {
                return ContainerNode.WorkFlag.RemakeSingle;
            }

            // Insulation, flow display and radius changes need no container rebuild.
            if(name == "AutoInsulation" || name == "Insulation" || name == "InsulationThickness" || name == "InsulationDisp" || name == "FlowDisp" || name == "MaxRadius" || name == "MaxRadiusSingle") {
                return ContainerNode.WorkFlag.None;
            }

            if(name == "BaseFloorName") {
                // The base floor name triggers a rebuild only for route entities.
                return IsRoute()
                    ? ContainerNode.WorkFlag.RemakeUnconditional
                    : ContainerNode.WorkFlag.None;
            }

            if(name == "面間寸法") {
                return ContainerNode.WorkFlag.RemakeMove;
            }

            if(name == "SingleScale" || name == "SingleScaleVerticalPipe" || name == "SingleScaleVerticalDuctW" || name == "SingleScaleVerticalDuctH") {
                return ContainerNode.WorkFlag.RemakeSingle;
            }

            // Flange, marks, aggregation and the ZoneProperty/CustomProperty families need no
            // rebuild. Because of the prefix checks, any name with those prefixes matches.
            if(name == "FlangeType" || name == "ShowSectionMark" ||
                name == "NonAggregate" || name == "PurposeMarkDisp" ||
                name.StartsWith("ZoneProperty") || name.StartsWith("CustomProperty") ||
                name == "Destination") {
                return ContainerNode.WorkFlag.None;
            }

            return ContainerNode.WorkFlag.RemakeUnconditional;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsBendRouteParameter(string parameter) {
            return false;
        }

        public virtual void AddHideAreaMoveTrackers(Trackers trackers, IDrawingSurface drawingSurface) {
            // Trackers are added only on Mirror surfaces, for entities that allow hide areas and
            // have at least one area in this viewport. The loop reads chained items 1 and 2
            // without null checks, so both must exist.
            if(drawingSurface.Type != DrawingSurfaceType.Mirror) {
                System.GC.KeepAlive(this);
                return;
            }

            if(this.CanHideAreas()) {
                if(this.HideAreas != null && this.HideAreas.ContainsKey(drawingSurface.ViewportID) && this.HideAreas[drawingSurface.ViewportID].Areas.Count != 0) {
                    HideAreaList areaList;

                    areaList = this.HideAreas[drawingSurface.ViewportID];
                    for(int i = 0; i < areaList.Areas.Count; ++i) {
                        // A near-flagged area whose start lies on a connected end of port 1 or
                        // port 2 is skipped entirely.
                        if(areaList.Areas[i].IsNear()) {
                            if(get_ChainedItem(1).ConnectEnd) {
                                if(get_ChainedItem(1).Point.IsNear(areaList.Areas[i].S)) {
                                    continue;
                                }
                            }
                            if(get_ChainedItem(2).ConnectEnd) {
                                if(get_ChainedItem(2).Point.IsNear(areaList.Areas[i].S)) {
                                    continue;
                                }
                            }
                        }

                        // Area ends that lie on either port point get no tracker, because there
                        // the area is bounded by the port.
                        if(!get_ChainedItem(1).Point.IsNear(areaList.Areas[i].S) &&
                            !get_ChainedItem(2).Point.IsNear(areaList.Areas[i].S)) {
                            Tracker sTracker;

                            sTracker = this.CreateHideAreaMoveTracker(drawingSurface, areaList.Areas[i].S, i, "S");
                            if(sTracker != null) {
                                trackers.Add(sTracker);
                            }
                        }

                        if(!get_ChainedItem(1).Point.IsNear(areaList.Areas[i].E) &&
                            !get_ChainedItem(2).Point.IsNear(areaList.Areas[i].E)) {
                            Tracker eTracker;

                            eTracker = this.CreateHideAreaMoveTracker(drawingSurface, areaList.Areas[i].E, i, "E");
                            if(eTracker != null) {
                                trackers.Add(eTracker);
                            }
                        }

                        // A degenerate area whose ends coincide gets one more tracker, tagged "E"
                        // when it sits on port 1's center point and "S" otherwise. This can be in
                        // addition to the S and E trackers above.
                        if(areaList.Areas[i].E.IsNear(areaList.Areas[i].S)) {
                            Tracker tracker;

                            if(get_ChainedItem(1).CenterPoint.IsNear(areaList.Areas[i].E)) {
                                tracker = this.CreateHideAreaMoveTracker(drawingSurface, areaList.Areas[i].E, i, "E");
                            } else {
                                tracker = this.CreateHideAreaMoveTracker(drawingSurface, areaList.Areas[i].E, i, "S");
                            }
                            if(tracker != null) {
                                trackers.Add(tracker);
                            }
                        }
                    }
                }

                System.GC.KeepAlive(this);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsUpdateSize() {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsConnectable(Point point, Point vector) {
            return (this.GetChainedItem(point, vector) != null) ? true : false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool CanSingleChainedItemPoint() {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool CanExtendChainedItem() {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool CanExtendChainedItem(IDrawingSurface drawingSurface) {
            return false;
        }

        /// <summary>
        /// Starts from the base primitives and falls back to the question primitives, with no
        /// further additions, when the base returns null. Chained-item primitives are added next.
        /// In single depiction, the set is replaced by either a cube cross or the symbol's
        /// primitives, and emergency-lighting ellipses are added last.
        /// </summary>
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface) {
            ValleLia.Primitives.Primitives rtnPrimitives = null;

            // 設定しているなら、それを描く
            rtnPrimitives = base.GetPrimitives(drawingSurface);

            // 設定に失敗したなら、問い合わせ実体のプリミティブを
            if(rtnPrimitives == null) {
                return GetQuestionPrimitives(drawingSurface);
            }

            GetPrimitivesChained(drawingSurface, ref rtnPrimitives);

            if(canSingleDepiction(drawingSurface)) {
                // A viewport that hides the single line gets only a "DummyPoint" at BasePoint
                // added and returns early, without emergency-lighting ellipses.
                if(get_SingleHide(drawingSurface.ViewportID)) {
                    rtnPrimitives.Add("DummyPoint", this.GetDummyPointPrimitive(BasePoint));
                    System.GC.KeepAlive(this);
                    return rtnPrimitives;
                }

                PartsItem symbol;

                symbol = GetSymbolPartsItem();

                if(symbol == null) {
                    rtnPrimitives = this.GetCubeCross(rtnPrimitives, drawingSurface);
                } else {
                    PartsAlignmentInfo alignment;

                    alignment = PartsAlignmentInfo;
                    if(SinglePaperMode) {
                        // In single paper mode the symbol scale is the mark scale divided by the
                        // surface's TransformScale. For example, a mark scale of 2 with
                        // TransformScale 0.5 gives 4.
                        alignment.Scale = GetMarkScale(drawingSurface) * (1.0 / drawingSurface.TransformScale);
                    }
                    alignment.ScaleX = this.SingleScaleX;
                    alignment.ScaleY = this.SingleScaleY;
                    alignment.ScaleZ = this.SingleScaleZ;

                    // The symbol's primitives replace the collection built so far rather than
                    // being merged into it.
                    rtnPrimitives = symbol.GetPrimitives(alignment, this.ValueParameter, drawingSurface);
                }
            }

            GetEmergencyLightingEllipsePrimitives(rtnPrimitives, drawingSurface);
            return rtnPrimitives;
        }

        public virtual ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode thisNode, [MarshalAs(UnmanagedType.U1)] bool clipCheck, ref bool clipped) {
            // At this level clipped is always reported false and the node is not used, so the call
            // ends at the surface-only overload.
            clipped = false;
            return GetPrimitives(drawingSurface, ref thisNode);
        }

        public virtual ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode thisNode) {
            return GetPrimitives(drawingSurface);
        }

		/// <summary>
		/// Returns the base class primitives directly, without chained items, symbol substitution
		/// or the question-primitive fallback.
		/// </summary>
		public virtual ValleLia.Primitives.Primitives GetReverseShapePrimitives(IDrawingSurface drawingSurface) {
			return base.GetPrimitives(drawingSurface);
		}

        public virtual void AddDummyAreasToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface, ContainerNode thisNode) {
            // do nothing
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsReflect2dPaint() {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsSinglePaint() {
            return false;
        }
    }
}
