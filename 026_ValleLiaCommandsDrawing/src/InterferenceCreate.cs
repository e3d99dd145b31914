/*
 * Runs a clash check between drawing entities and records each clash as an Interference entity.
 * LoadSetting first copies the application's check flags and clearance lists into fields. Each
 * candidate entity is then registered in two grid maps: a base item under its minimum range cell,
 * and a target item under every cell its range spans. Each base is paired with the targets in its
 * cells, and InterferenceProc decides per pair whether to create a record. The default mode first
 * deletes stale records, then runs this scan. The ReProc mode, chosen in OnInitialize before
 * OnStart dispatches, re-evaluates only the interferences selected in the panel.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Math;
using Layout = ValleLia.Entities.Drawing.Layout;
using Viewport = ValleLia.Entities.Drawing.Viewport;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// インタフェアレンスコマンドのクラスです。
    /// </summary>
    public partial class InterferenceCreate : InterferenceCommand
    {
        /// <summary>
        /// 図形選択クラスを設定または取得します。
        /// </summary>
        protected SelectEntity cmdSelectEntity;

        /// <summary>
        /// 配管とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkPipe;

        /// <summary>
        /// 集合管とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkCollectingPipe;

        /// <summary>
        /// ケーブルとのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkCell;

        /// <summary>
        /// ダクトとのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkDuct;

        /// <summary>
        /// フレキシブルダクトとのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkFlexibleDuct;

        /// <summary>
        /// 電気とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkElectric;

        /// <summary>
        /// 冷媒管とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkRefrigerantPipeRack;

        /// <summary>
        /// 機器とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkMachine;

        /// <summary>
        /// ユーザー部材とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkUserParts;

        /// <summary>
        /// 散気管とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkDiffuser;

        /// <summary>
        /// メンテナンススペースとのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkMaintenanceSpace;

        /// <summary>
        /// 機器基礎とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkMachineFoundation;

        /// <summary>
        /// 支持箇所とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkSupport;

        /// <summary>
        /// スプリンクラーとのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkSprinkler;

        /// <summary>
        /// 継手類とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkFitting;

        /// <summary>
        /// 鉄骨類とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkSteel;

        /// <summary>
        /// メーターボックスとのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkMeterBox;

        /// <summary>
        /// 汎用3Dとのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkGeneral3D;

        /// <summary>
        /// 建築形状とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkArchitecture;

        /// <summary>
        /// 建築形状梁とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkBeam;

        /// <summary>
        /// 建築形状床とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkFloor;

        /// <summary>
        /// 建築形状柱とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkPillar;

        /// <summary>
        /// 建築形状壁とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkWall;

        /// <summary>
        /// 建築形状基礎とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkFooting;

        /// <summary>
        /// 建築形状天井とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkCeiling;

        /// <summary>
        /// 建築形状屋根とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkRoof;

        /// <summary>
        /// 建築形状造作材とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkFixture;

        /// <summary>
        /// 建築形状軽量鉄骨とのインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkLightGaugeSteel;

        /// <summary>
        /// 機器同士のインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkEachOtherMachine;

        /// <summary>
        /// メンテナンススペース同士のインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkBoxEachOtherMaintenanceSpace;

        /// <summary>
        /// ユーザー部材同士のインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkEachOtherUserParts;

        /// <summary>
        /// 支持箇所同士のインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkEachOtherSupport;

        /// <summary>
        /// 冷媒管同士のインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkEachRootRefrigerantPipeRack;

        /// <summary>
        /// 保温を含めてインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkIncludeInsulation;

        /// <summary>
        /// 耐火被覆を含めてインタフェアレンスする場合は true を設定または取得します。
        /// </summary>
        private bool checkIncludeResistCover;

        /// <summary>
        /// 孔貫通範囲にも干渉懸念を出力する場合は true を設定または取得します。
        /// </summary>
        private bool checkBeamPenetrationArea;

        /// <summary>
        /// 配管の離隔距離を設定または取得します。
        /// </summary>
        private double[] clearancesPipe;

        /// <summary>
        /// ダクトの離隔距離を設定または取得します。
        /// </summary>
        private double[] clearancesDuct;

        /// <summary>
        /// 電気の離隔距離を設定または取得します。
        /// </summary>
        private double[] clearancesElectric;

        /// <summary>
        /// スリーブ条件を設定または取得します。
        /// </summary>
        private List<ISleeve> iSleeves;

        /// <summary>
        /// 起点となる部品のMap（Key：座標、Value：干渉条件リスト）を設定または取得します。
        /// </summary>
        private Dictionary<Point, List<InterferenceItem>> itemsDicBase;

        /// <summary>
        /// 終点となる部品のMap（Key：座標、Value：干渉条件リスト）を設定または取得します。
        /// </summary>
        private Dictionary<Point, List<InterferenceItem>> itemsDicTarget;

        /// <summary>
        /// 配置済みのIDを設定または取得します。
        /// </summary>
        private UInt32Collection2Keys itemIDs;

        /// <summary>
        /// 除外する組合せを設定または取得します。
        /// </summary>
        private UInt32Collection4Keys excludes;

        /// <summary>
        /// 起点の範囲インデックス(X最小)を設定または取得します。
        /// </summary>
        private int rangeIndexXMin;

        /// <summary>
        /// 起点の範囲インデックス(X最大)を設定または取得します。
        /// </summary>
        private int rangeIndexXMax;

        /// <summary>
        /// 起点の範囲インデックス(Y最小)を設定または取得します。
        /// </summary>
        private int rangeIndexYMin;

        /// <summary>
        /// 起点の範囲インデックス(Y最大)を設定または取得します。
        /// </summary>
        private int rangeIndexYMax;

        /// <summary>
        /// 起点の範囲インデックス(Z最小)を設定または取得します。
        /// </summary>
        private int rangeIndexZMin;

        /// <summary>
        /// 起点の範囲インデックス(Z最大)を設定または取得します。
        /// </summary>
        private int rangeIndexZMax;

        /// <summary>
        /// 起点となる部品の数を設定または取得します。
        /// </summary>
        private int baseCount;

        /// <summary>
        /// 再干渉検査モードの場合に true を設定または取得します。
        /// </summary>
        private bool isReProcCommandMode;

        /// <summary>
        /// 干渉位置レイヤ初期値キー
        /// </summary>
        private const string LayerInitialKey = @"ツール\干渉検査\干渉位置";

        /// <summary>
        /// 干渉位置レイヤ初期値キー(離隔距離)
        /// </summary>
        private const string SeparationLayerInitialKey = @"ツール\干渉検査\干渉位置(離隔距離)";

        /// <summary>
        /// インタフェアレンスコマンドのクラスを初期化します。
        /// </summary>
        public InterferenceCreate()
        {
            // Set in the constructor, so the flag is already in place when OnInitialize and
            // OnStart run. What it enables lies in the base class.
            this.EnabledSelectExternal = true;
        }

        /// <summary>
        /// インタフェアレンスコマンドのステータスを更新します。
        /// </summary>
        /// <param name="selectEntity">図形選択クラス</param>
        /// <param name="status">ステータス</param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // The command reports itself present and enabled whatever the selection. The
            // selectEntity argument is not read.
            status.Exists = true;
            status.Enabled = true;
        }

        /// <summary>
        /// 終点と起点の干渉位置をつくります。
        /// </summary>
        /// <param name="item1">終点</param>
        /// <param name="item2">起点</param>
        /// <returns>配置した場合に true が返ります。</returns>
        private bool InterferenceProc(InterferenceItem item1, InterferenceItem item2)
        {
            // Both entities are modules from the same external reference with the same ModuleID.
            // Such a pair never gets a record.
            if (item1.Entity.IsModule && item2.Entity.IsModule && item1.Entity.ExternalID == item2.Entity.ExternalID && item1.Entity.ModuleID == item2.Entity.ModuleID)
            {
                return false;
            }

            // This is an if/else-if. When LayerGroup is off, only the same-layer-group test
            // applies. The SameLayer setting is consulted only when LayerGroup is on.
            if (!Application.InterferenceSettings.LayerGroup)
            {
                if (CheckSameLayerGroup(item1.Entity, item2.Entity))
                {
                    return false;
                }
            }
            else if (!Application.InterferenceSettings.SameLayer)
            {
                if (CheckSameLayer(item1.Entity, item2.Entity))
                {
                    return false;
                }
            }

            // With ArchitectureLayer off, any pair that CheckArchitectureLayer reports is dropped
            // before any geometry is computed.
            if (!Application.InterferenceSettings.ArchitectureLayer)
            {
                if (CheckArchitectureLayer(item1.Entity, item2.Entity))
                {
                    return false;
                }
            }

            // A pair is skipped here only when both ExternalID values are non-zero. A pair with
            // one entity in the main drawing (ExternalID 0) is still checked.
            if (!Application.InterferenceSettings.ExternalEachOther)
            {
                if (item1.Entity.ExternalID != 0 && item2.Entity.ExternalID != 0)
                {
                    return false;
                }
            }

            // The support and U-bolt exclusion returns false unless checkEachOtherSupport is on,
            // so it only removes pairs when support-to-support checking is enabled.
            if (ExcludeInterferenceSupportAndUBolt(item1.Entity, item2.Entity))
            {
                return false;
            }

            // This is a per-entity skip rule called on item1 with item2 as the argument. It is not
            // repeated in the other direction.
            if (item1.Entity.IsSkipInterferenceWith(item2.Entity))
            {
                return false;
            }

            // crossPoint stays at the default Point unless one of the later branches assigns it.
            var crossPoint = new Point();
            bool isCommonPoint = false;
            // Same-type entities whose overlap base points coincide are treated as stacked
            // duplicates. They get a common point, and the geometric cross test below is skipped.
            if (item1.Entity.GetType() == item2.Entity.GetType())
            {
                PointArray pointsTarget = item1.Entity.GetBasePointForOverlapEntity();
                PointArray pointsBase = item2.Entity.GetBasePointForOverlapEntity();
                if (pointsTarget.Count == pointsBase.Count)
                {
                    // With a single base point each, the points must be near and the shapes near.
                    // The shared point then becomes the cross point.
                    if (pointsTarget.Count == 1)
                    {
                        Point pointBase = pointsBase[0];
                        Point pointTarget = pointsTarget[0];
                        if (pointTarget.IsNear(pointBase))
                        {
                            if (item1.Entity.IsNearShapeForOverlapEntity(item2.Entity))
                            {
                                crossPoint = pointsTarget[0];
                                isCommonPoint = true;
                            }
                        }
                    }
                    else if (pointsTarget[0].IsNear(pointsBase[0]) && pointsTarget[1].IsNear(pointsBase[1]) || pointsTarget[1].IsNear(pointsBase[0]) && pointsTarget[0].IsNear(pointsBase[1]))
                    {
                        if (item1.Entity.IsNearShapeForOverlapEntity(item2.Entity))
                        {
                            crossPoint = pointsTarget.Middle();
                            isCommonPoint = true;
                        }
                    }
                }
            }

            // This stays null unless the sleeve branch builds a cross line. SetCrossLines later
            // receives whichever value results.
            PointArray collingLine = null;
            var fobject1 = item1.Entity as FacilityEntity;
            var fobject2 = item2.Entity as FacilityEntity;

            InterferenceSettings.ClearanceType type1;
            InterferenceSettings.ClearanceType type2;
            // The cast value -1 marks "no clearance type". GetClearanceTypes overwrites both
            // variables with it or with a real type.
            type1 = type2 = (InterferenceSettings.ClearanceType)(-1);

            GetClearanceTypes(item1.Entity, item2.Entity, ref type1, ref type2);

            double clearanceValue;
            // clearanceValue is the clearance of item1's type against item2's type. It is 0 when
            // that direction is disabled.
            if (Application.InterferenceSettings.get_EnableClearance(type1, type2))
            {
                clearanceValue = Application.InterferenceSettings.get_Clearance(type1, type2);
            }
            else
            {
                clearanceValue = 0;
            }

            double clearanceValue2;
            // clearanceValue2 is the reverse direction, item2's type against item1's type, read
            // with swapped arguments.
            if (Application.InterferenceSettings.get_EnableClearance(type2, type1))
            {
                clearanceValue2 = Application.InterferenceSettings.get_Clearance(type2, type1);
            }
            else
            {
                clearanceValue2 = 0;
            }

            // The reverse clearance is dropped when item2 is not a facility base entity, so that
            // direction can only report a shortfall for base-capable entities.
            if (!this.IsInterferenceBase(item2.Entity))
            {
                clearanceValue2 = 0;
            }

            bool isLackOfSeparation = false;
            // Without a common point, GetCrossPoint decides whether the shapes actually cross. If
            // they do not, only a clearance shortfall can still produce a record.
            if (!isCommonPoint)
            {
                if (!InterferenceItem.GetCrossPoint(ref item1, ref item2, ref crossPoint))
                {
                    // When clearance checking is allowed, item1 against item2 is tested first,
                    // then item2 against item1. The first failing test marks lack of separation
                    // and supplies the point. If both tests pass, the pair is dropped.
                    if (!item1.Entity.IsSkipInterferenceClearanceWith(item2.Entity))
                    {
                        Point crossPointClearance = new Point();
                        if (!InterferenceItem.ValidateClearance(item1, item2, clearanceValue, ref crossPointClearance))
                        {
                            isLackOfSeparation = true;
                            crossPoint = crossPointClearance;
                        }
                        else
                        {
                            if (!InterferenceItem.ValidateClearance(item2, item1, clearanceValue2, ref crossPointClearance))
                            {
                                isLackOfSeparation = true;
                                crossPoint = crossPointClearance;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }

                    // This is reached when IsSkipInterferenceClearanceWith is true.
                    // isLackOfSeparation is then still false, so a non-crossing pair returns here.
                    if (!isLackOfSeparation)
                    {
                        return false;
                    }
                }
                else if (this.iSleeves.Count > 0 && (fobject1 == null || fobject2 == null))
                {
                    // Only the first sleeve containing the cross point triggers the line test. The
                    // break ends the scan whether or not the pair was excused.
                    foreach (ISleeve item in this.iSleeves)
                    {
                        if (item.SleeveContains(crossPoint))
                        {
                            collingLine = new PointArray();
                            // If GetCrossLine fails, collingLine remains a new empty PointArray
                            // rather than null, and the record is still created.
                            if (InterferenceItem.GetCrossLine(ref item1, ref item2, ref collingLine))
                            {
                                foreach (ISleeve sleeve in this.iSleeves)
                                {
                                    // Any sleeve that contains the whole cross line excuses the
                                    // pair, even one other than the sleeve that contained the
                                    // point.
                                    if (sleeve.SleeveContains(ref collingLine))
                                    {
                                        return false;
                                    }
                                }
                            }

                            break;
                        }
                    }
                }
            }

            // From here the pair is recorded. A linkage item is added only for an entity in the
            // main drawing (ExternalID 0), and Backup(true) is called on it before linking.
            Interference itf = (Interference)this.CreateEntity(typeof(Interference));
            if (item1.Entity.ExternalID == 0)
            {
                item1.Entity.Backup(true);
                itf.AddLinkageItem(PrmName.get_InterferenceTagets((int)item1.Entity.ID), item1.Entity, null, null);
            }

            if (item2.Entity.ExternalID == 0)
            {
                item2.Entity.Backup(true);
                itf.AddLinkageItem(PrmName.get_InterferenceTagets((int)item2.Entity.ID), item2.Entity, null, null);
            }

            itf.AmountEnable = false;
            itf.CrossPoint = crossPoint;
            itf.SetCrossLines(collingLine);
            // The panel hands out the number, so records created in one run get distinct numbers
            // from it.
            itf.InterferenceNo = this.InterferencePanel.GetNewNoInterference();
            // Target1 holds the base side. If item1 is a facility base entity it becomes Target1;
            // otherwise item2 does, even when item2 is not a base-capable entity.
            if (fobject1 != null && fobject1.IsInterferenceBase())
            {
                itf.Target1ExternalID = item1.Entity.ExternalID;
                itf.Target1EntityID = item1.Entity.ID;
                itf.Target2ExternalID = item2.Entity.ExternalID;
                itf.Target2EntityID = item2.Entity.ID;
            }
            else
            {
                itf.Target2ExternalID = item1.Entity.ExternalID;
                itf.Target2EntityID = item1.Entity.ID;
                itf.Target1ExternalID = item2.Entity.ExternalID;
                itf.Target1EntityID = item2.Entity.ID;
            }

            // This is true only when the panel target type is Layout. The Selection and Viewport
            // runs store false.
            itf.IsAllModelTarget = this.InterferencePanel.TargetType == InterferencePanel.TargetTypes.Layout ? true : false;
            itf.IsLackOfSeparation = isLackOfSeparation;
            itf.Clearance1 = clearanceValue;
            itf.Clearance2 = clearanceValue2;
            // The current insulation, fire-resist and penetration flags are stored on the record.
            // InterferenceReProc later compares them to detect a settings change.
            itf.Insulation = this.checkIncludeInsulation;
            itf.ResistCover = this.checkIncludeResistCover;
            itf.BeamPenetrationArea = this.checkBeamPenetrationArea;
            // Clearance shortfalls go on the separation layer and real crossings go on the normal
            // interference layer. Both layers are resolved through GetInterferenceLayerID.
            if (itf.IsLackOfSeparation)
            {
                itf.LayerID = this.GetInterferenceLayerID(SeparationLayerInitialKey);
            }
            else
            {
                itf.LayerID = this.GetInterferenceLayerID(LayerInitialKey);
            }

            itf.SetList(false);

            // The caller in OnStartInterference ignores this result.
            return true;
        }

        /// <summary>
        /// 終点と起点の干渉位置を再生成します。
        /// </summary>
        /// <param name="interference">干渉クラス</param>
        /// <param name="isleeves">Listスリーブ条件</param>
        /// <returns>再生成で変更があった場合に false が返ります。</returns>
        protected bool InterferenceReProc(Interference interference, List<ISleeve> isleeves)
        {
            // Clearances are recomputed from the current settings in both directions. Unlike
            // InterferenceProc, the second value is not zeroed for non-base entities.
            InterferenceSettings.ClearanceType type1;
            InterferenceSettings.ClearanceType type2;
            type1 = type2 = (InterferenceSettings.ClearanceType)(-1);

            GetClearanceTypes(interference.TargetEntity1, interference.TargetEntity2, ref type1, ref type2);

            double clearanceValue1;
            double clearanceValue2;
            if (Application.InterferenceSettings.get_EnableClearance(type1, type2))
            {
                clearanceValue1 = Application.InterferenceSettings.get_Clearance(type1, type2);
            }
            else
            {
                clearanceValue1 = 0;
            }

            if (Application.InterferenceSettings.get_EnableClearance(type2, type1))
            {
                clearanceValue2 = Application.InterferenceSettings.get_Clearance(type2, type1);
            }
            else
            {
                clearanceValue2 = 0;
            }

            // Any of these conditions forces a full recreate. Examples are a shortfall record, a
            // target from an external reference, a non-Layout run, or a flag that differs from the
            // current setting. A plain crossing between main-drawing entities with unchanged flags
            // skips the recreate.
            bool isChanged =
                interference.IsLackOfSeparation
                || (interference.Target1ExternalID == 0 ? false : true)
                || (interference.Target2ExternalID == 0 ? false : true)
                || !interference.IsAllModelTarget
                || (interference.Insulation == this.checkIncludeInsulation ? false : true)
                || (interference.ResistCover == this.checkIncludeResistCover ? false : true)
                || (interference.BeamPenetrationArea == this.checkBeamPenetrationArea ? false : true);

            // These assignments come after isChanged is computed. Swapping the order would make
            // the flag comparisons always equal.
            interference.Clearance1 = clearanceValue1;
            interference.Clearance2 = clearanceValue2;
            interference.Insulation = this.checkIncludeInsulation;
            interference.ResistCover = this.checkIncludeResistCover;
            interference.BeamPenetrationArea = this.checkBeamPenetrationArea;

            // An unchanged record is kept as is, with its new clearance values, and the method
            // reports true.
            if (!isChanged)
            {
                return true;
            }

            // After ReCreate with the current sleeves, IsStatusEnable decides the result. A false
            // result makes OnStartReProcMode delete the record.
            interference.ReCreate(true, isleeves);
            bool ret = interference.IsStatusEnable;

            return ret;
        }

        /// <summary>
        /// 図形の情報を登録します。
        /// </summary>
        /// <param name="entity">図形</param>
        private void SetInterferenceItem(Entity entity)
        {
            InterferenceItem item;

            List<InterferenceItem> cellTargets = null;
            bool categoryBase = false;
            bool categoryTarget = false;
            // A null entity, or one whose category is disabled or unrecognised, is ignored.
            if (entity != null && this.GetCheckCategory(entity, ref categoryBase, ref categoryTarget))
            {
                // itemIDs gains an entry only when the entity is registered as a target. This test
                // therefore skips entities already placed in the target grid.
                if (!this.itemIDs.Contains(entity.ExternalID, entity.ID))
                {
                    // The clearance array passed along depends on the entity's own clearance type.
                    // Types other than pipe, duct and electric pass null.
                    InterferenceSettings.ClearanceType type = GetClearanceType(entity);
                    if (type == InterferenceSettings.ClearanceType.Pipe)
                    {
                        item = entity.GetInterferenceItem(this.clearancesPipe, this.checkIncludeInsulation, this.checkIncludeResistCover);
                    }
                    else if (type == InterferenceSettings.ClearanceType.Duct)
                    {
                        item = entity.GetInterferenceItem(this.clearancesDuct, this.checkIncludeInsulation, this.checkIncludeResistCover);
                    }
                    else if (type == InterferenceSettings.ClearanceType.Electric)
                    {
                        item = entity.GetInterferenceItem(this.clearancesElectric, this.checkIncludeInsulation, this.checkIncludeResistCover);
                    }
                    else
                    {
                        item = entity.GetInterferenceItem(null, this.checkIncludeInsulation, this.checkIncludeResistCover);
                    }

                    if (item != null)
                    {
                        if (categoryBase)
                        {
                            // When baseCount is 0, every comparison is bypassed and the first base
                            // item sets all six bounds. Later bases only widen them. For example,
                            // X 2..5 followed by X 0..3 gives 0..5.
                            int n = this.baseCount;
                            if (n == 0 || this.rangeIndexXMin > item.RangeIndexXMin)
                            {
                                this.rangeIndexXMin = item.RangeIndexXMin;
                            }

                            if (n == 0 || this.rangeIndexXMax < item.RangeIndexXMax)
                            {
                                this.rangeIndexXMax = item.RangeIndexXMax;
                            }

                            if (n == 0 || this.rangeIndexYMin > item.RangeIndexYMin)
                            {
                                this.rangeIndexYMin = item.RangeIndexYMin;
                            }

                            if (n == 0 || this.rangeIndexYMax < item.RangeIndexYMax)
                            {
                                this.rangeIndexYMax = item.RangeIndexYMax;
                            }

                            if (n == 0 || this.rangeIndexZMin > item.RangeIndexZMin)
                            {
                                this.rangeIndexZMin = item.RangeIndexZMin;
                            }

                            if (n == 0 || this.rangeIndexZMax < item.RangeIndexZMax)
                            {
                                this.rangeIndexZMax = item.RangeIndexZMax;
                            }

                            this.baseCount = n + 1;

                            // A base is stored once, under its minimum cell. Bases sharing that
                            // cell share one list, and the pairing loop walks these lists.
                            List<InterferenceItem> tmp = null;
                            Point pos = new Point(item.RangeIndexXMin, item.RangeIndexYMin, item.RangeIndexZMin);
                            if (!this.itemsDicBase.TryGetValue(pos, out tmp))
                            {
                                tmp = new List<InterferenceItem>();
                                this.itemsDicBase.Add(pos, tmp);
                            }

                            tmp.Add(item);
                        }

                        // A target is stored in every cell of its index range. For example, X
                        // 1..2, Y 0..0 and Z 3..4 puts it in 2×1×2 = 4 cells, so any base
                        // overlapping one of them finds it.
                        if (categoryTarget)
                        {
                            for (int x = item.RangeIndexXMin; x <= item.RangeIndexXMax; x++)
                            {
                                for (int y = item.RangeIndexYMin; y <= item.RangeIndexYMax; y++)
                                {
                                    for (int z = item.RangeIndexZMin; z <= item.RangeIndexZMax; z++)
                                    {
                                        Point pos = new Point(x, y, z);
                                        cellTargets = null;
                                        if (!this.itemsDicTarget.TryGetValue(pos, out cellTargets))
                                        {
                                            cellTargets = new List<InterferenceItem>();
                                            this.itemsDicTarget.Add(pos, cellTargets);
                                        }

                                        cellTargets.Add(item);
                                    }
                                }
                            }

                            // The ID is recorded only after the target cells are filled. A
                            // base-only entity is therefore never marked here.
                            this.itemIDs.Add(entity.ExternalID, entity.ID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 図形の情報を登録します。
        /// </summary>
        /// <param name="dbEntities">図形Collection</param>
        /// <returns>処理した場合に true が返ります。</returns>
        private bool SetInterferenceItem(DbEntities dbEntities)
        {
            // Each entity takes one progress step. PerformStep returning true ends registration,
            // and false is returned to the caller.
            foreach (DbEntity dbEntity in dbEntities.Values)
            {
                if (Application.ProgressBar.PerformStep())
                {
                    return false;
                }

                if (dbEntity is Entity entity)
                {
                    // A SingleLine is not registered itself. Each entity listed in OnLineIDs is
                    // looked up in the line's own database and registered instead. A result that
                    // is not an Entity becomes null and is ignored.
                    if (dbEntity is SingleLine sl)
                    {
                        foreach (uint lineID in sl.OnLineIDs)
                        {
                            Entity parent = sl.Database.FindEntity(lineID) as Entity;
                            this.SetInterferenceItem(parent);
                        }
                    }
                    else
                    {
                        this.SetInterferenceItem(entity);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 図形の干渉検査チェック種別を取得します。
        /// </summary>
        /// <param name="entity">図形</param>
        /// <param name="base">起点にできる場合に true が設定されます。</param>
        /// <param name="target">終点にできる場合に true が設定されます。</param>
        /// <returns>有効な図形の場合に true が返ります。</returns>
        protected bool GetCheckCategory(Entity entity, ref bool @base, ref bool target)
        {
            // The base flag starts from IsInterferenceBase and target starts true. Some cases
            // below override one or both.
            @base = this.IsInterferenceBase(entity);
            target = true;

            InterferenceCommand.InterferenceTargetEntityType tt = GetInterferenceTargetType(entity);
            // An entity with no target type is rejected whatever the flags say, and the ref
            // outputs keep the defaults just set.
            if (tt == InterferenceCommand.InterferenceTargetEntityType.None)
            {
                return false;
            }

            switch (tt)
            {
                case InterferenceCommand.InterferenceTargetEntityType.Pipe:
                    return this.checkPipe;
                case InterferenceCommand.InterferenceTargetEntityType.Duct:
                case InterferenceCommand.InterferenceTargetEntityType.Duct_Ifc:
                case InterferenceCommand.InterferenceTargetEntityType.DuctInsulation_Ifc:
                case InterferenceCommand.InterferenceTargetEntityType.Duct_Handwork:
                case InterferenceCommand.InterferenceTargetEntityType.DuctInsulation_Handwork:
                case InterferenceCommand.InterferenceTargetEntityType.DuctAccessory_Ifc:
                case InterferenceCommand.InterferenceTargetEntityType.DuctAccessory_Handwork:
                    return this.checkDuct;
                case InterferenceCommand.InterferenceTargetEntityType.FlexibleDuct_Ifc:
                    // LoadSetting already ANDs checkFlexibleDuct with checkDuct. Repeating
                    // checkDuct here keeps the rule even if the fields are set another way.
                    return this.checkDuct && this.checkFlexibleDuct;

                case InterferenceCommand.InterferenceTargetEntityType.Electric:
                case InterferenceCommand.InterferenceTargetEntityType.ElectricCable_Ifc:
                case InterferenceCommand.InterferenceTargetEntityType.Electric_Ifc:
                case InterferenceCommand.InterferenceTargetEntityType.ElectricRack_Ifc:
                case InterferenceCommand.InterferenceTargetEntityType.ElectricCable_Handwork:
                case InterferenceCommand.InterferenceTargetEntityType.Electric_Handwork:
                case InterferenceCommand.InterferenceTargetEntityType.ElectricRack_Handwork:
                    return this.checkElectric;
                case InterferenceCommand.InterferenceTargetEntityType.RefrigerantPipeRack_Ifc:
                    {
                        // With refrigerant-to-refrigerant checking off, a refrigerant rack can
                        // still be a base but is not placed in the target grid.
                        if (!this.checkEachRootRefrigerantPipeRack)
                        {
                            target = false;
                        }

                        return this.checkRefrigerantPipeRack;
                    }

                case InterferenceCommand.InterferenceTargetEntityType.CollectingPipe_Ifc:
                    return this.checkPipe && this.checkCollectingPipe;
                case InterferenceCommand.InterferenceTargetEntityType.Cell_Ifc:
                    return this.checkPipe && this.checkCell;

                case InterferenceCommand.InterferenceTargetEntityType.Steel_Ifc:
                    return this.checkSteel;
                case InterferenceCommand.InterferenceTargetEntityType.Machine_Ifc:
                    {
                        // For machines, being a target follows the machine flag. Being a base also
                        // needs the each-other flag and replaces the IsInterferenceBase result.
                        // The same pattern is used for user parts, maintenance spaces and
                        // supports.
                        target = this.checkMachine;
                        bool val = this.checkMachine && this.checkEachOtherMachine ? true : false;
                        @base = val;
                        return this.checkMachine;
                    }

                case InterferenceCommand.InterferenceTargetEntityType.Diffuser_Ifc:
                    return this.checkDiffuser;
                case InterferenceCommand.InterferenceTargetEntityType.MachineFoundation_Ifc:
                    return this.checkMachineFoundation;
                case InterferenceCommand.InterferenceTargetEntityType.Sprinkler_Ifc:
                    return this.checkSprinkler;
                case InterferenceCommand.InterferenceTargetEntityType.Fitting_Ifc:
                    return this.checkFitting;
                case InterferenceCommand.InterferenceTargetEntityType.UserParts_Ifc:
                    {
                        target = this.checkUserParts;
                        bool val = this.checkUserParts && this.checkEachOtherUserParts ? true : false;
                        @base = val;
                        return this.checkUserParts;
                    }

                case InterferenceCommand.InterferenceTargetEntityType.MaintenanceSpace_Ifc:
                    {
                        target = this.checkMaintenanceSpace;
                        bool val = this.checkMaintenanceSpace && this.checkBoxEachOtherMaintenanceSpace ? true : false;
                        @base = val;
                        return this.checkMaintenanceSpace;
                    }

                case InterferenceCommand.InterferenceTargetEntityType.Support_Ifc:
                    {
                        target = this.checkSupport;
                        bool val = this.checkSupport && this.checkEachOtherSupport ? true : false;
                        @base = val;
                        return this.checkSupport;
                    }

                case InterferenceCommand.InterferenceTargetEntityType.MeterBox_Handwork:
                    return this.checkMeterBox;
                case InterferenceCommand.InterferenceTargetEntityType.Entity3D:
                    return this.checkGeneral3D;
                case InterferenceCommand.InterferenceTargetEntityType.ArchitectureBeam:
                    // The architecture sub-flags are already ANDed with checkArchitecture in
                    // LoadSetting. Each architecture kind therefore needs both the parent flag and
                    // its own flag.
                    return this.checkArchitecture && this.checkBeam;
                case InterferenceCommand.InterferenceTargetEntityType.ArchitecturePillar:
                    return this.checkArchitecture && this.checkPillar;
                case InterferenceCommand.InterferenceTargetEntityType.ArchitectureWall:
                    return this.checkArchitecture && this.checkWall;
                case InterferenceCommand.InterferenceTargetEntityType.ArchitectureCeiling:
                    return this.checkArchitecture && this.checkCeiling;
                case InterferenceCommand.InterferenceTargetEntityType.ArchitectureFloor:
                    return this.checkArchitecture && this.checkFloor;
                case InterferenceCommand.InterferenceTargetEntityType.ArchitectureRoof:
                    return this.checkArchitecture && this.checkRoof;
                case InterferenceCommand.InterferenceTargetEntityType.ArchitectureFixture:
                    return this.checkArchitecture && this.checkFixture;
                case InterferenceCommand.InterferenceTargetEntityType.ArchitectureFooting:
                    return this.checkArchitecture && this.checkFooting;
                case InterferenceCommand.InterferenceTargetEntityType.ArchitectureLightGaugeSteel:
                    return this.checkArchitecture && this.checkLightGaugeSteel;
            }

            // This is reached only for target types not listed in the switch, which are then
            // treated as not checked.
            return false;
        }

        /// <summary>
        /// 図形が起点にできる形状の場合は true を取得します。
        /// </summary>
        /// <param name="entity">チェックする図形</param>
        /// <returns>起点にできる形状の場合は true が返ります。</returns>
        private bool IsInterferenceBase(Entity entity)
        {
            // Only facility entities can be bases through this test. Every other entity yields
            // false.
            var fobject = entity as FacilityEntity;
            if (fobject != null)
            {
                return fobject.IsInterferenceBase();
            }

            return false;
        }

        /// <summary>
        /// 除外リストの Collection を取得します。
        /// </summary>
        /// <returns>除外リストの Collection が返ります。</returns>
        private UInt32Collection4Keys GetCollectionExclude()
        {
            // Without any module map, the panel's exclusion collection is used unchanged.
            var dic = this.Database.GetModuleMapWithExternal();
            if (dic.Count == 0)
            {
                return this.InterferencePanel.GetCollectionExclude();
            }

            var tmp = new UInt32Collection4Keys();
            // Each excluded pair is expanded through the module maps. When an entity's ID is in
            // the map for its ExternalID, the keys that GetKeys returns for its mapped value
            // replace the single ID.
            foreach (EntityKeyPair item in this.InterferencePanel.GetExcludeList())
            {
                System.Collections.IEnumerable enum1 = null, enum2 = null;

                if (dic.ContainsKey(item.First.ExternalID))
                {
                    UInt32Map map1 = dic[item.First.ExternalID];
                    if (map1.ContainsKey(item.First.EntityID))
                    {
                        enum1 = map1.GetKeys(map1[item.First.EntityID]);
                    }
                }

                if (dic.ContainsKey(item.Second.ExternalID))
                {
                    UInt32Map map2 = dic[item.Second.ExternalID];
                    if (map2.ContainsKey(item.Second.EntityID))
                    {
                        enum2 = map2.GetKeys(map2[item.Second.EntityID]);
                    }
                }

                // The four branches build the cross product. For example, 2 keys on the first side
                // and 3 on the second add 6 excluded entries; with no expansion on either side,
                // exactly 1 entry is added.
                if (enum1 == null)
                {
                    if (enum2 == null)
                    {
                        tmp.Add(item.First.ExternalID, item.First.EntityID, item.Second.ExternalID, item.Second.EntityID);
                    }
                    else
                    {
                        foreach (UInt32 b in enum2)
                        {
                            tmp.Add(item.First.ExternalID, item.First.EntityID, item.Second.ExternalID, b);
                        }
                    }
                }
                else if (enum2 == null)
                {
                    foreach (UInt32 a in enum1)
                    {
                        tmp.Add(item.First.ExternalID, a, item.Second.ExternalID, item.Second.EntityID);
                    }
                }
                else
                {
                    foreach (UInt32 a in enum1)
                    {
                        foreach (UInt32 b in enum2)
                        {
                            tmp.Add(item.First.ExternalID, a, item.Second.ExternalID, b);
                        }
                    }
                }
            }

            return tmp;
        }

        /// <summary>
        /// グループ化で作成された図形の場合に true を取得します。
        /// </summary>
        /// <param name="entity2">図形</param>
        /// <returns>グループ化で作成された図形の場合に true が返ります。</returns>
        private static bool IsGroupUnion(Entity entity2)
        {
            // The result is true only when the Group setting is on, the GroupID is non-zero and
            // the category is Union. All three must hold.
            return Application.InterferenceSettings.Group && entity2.GroupID != 0 && entity2.EntityCategoryType == EntityInfo.CategoryTypes.Union ? true : false;
        }

        /// <summary>
        /// 配管クラスの図形の場合は、2D・3Dにかかわらずに 0 を取得します。
        /// ダクトクラスの図形の場合は、2D・3Dにかかわらずに 1 を取得します。
        /// 電気クラスの図形の場合は、2D・3Dにかかわらずに 2 を取得します。
        /// </summary>
        /// <param name="entity1">取得する図形</param>
        /// <param name="entity2">取得する図形</param>
        /// <param name="type1">entity1 の種別が返ります。</param>
        /// <param name="type2">entity2 の種別が返ります。</param>
        protected static void GetClearanceTypes(Entity entity1, Entity entity2, ref InterferenceSettings.ClearanceType type1, ref InterferenceSettings.ClearanceType type2)
        {
            type1 = GetClearanceType(entity1);
            type2 = GetClearanceType(entity2);
            // Only type2 is adjusted. A floor or roof becomes its Base variant when entity1's base
            // point is strictly higher. For example, Z 3000 against a floor at 2800 gives
            // FloorBase, while equal Z keeps Floor.
            if (type2 == InterferenceSettings.ClearanceType.Floor)
            {
                Point pointSelf = entity1.BasePoint;
                Point pointTarget = entity2.BasePoint;
                if (pointSelf.Z > pointTarget.Z)
                {
                    type2 = InterferenceSettings.ClearanceType.FloorBase;
                }
            }
            else if (type2 == InterferenceSettings.ClearanceType.Roof)
            {
                Point pointSelf = entity1.BasePoint;
                Point pointTarget = entity2.BasePoint;
                if (pointSelf.Z > pointTarget.Z)
                {
                    type2 = InterferenceSettings.ClearanceType.RoofBase;
                }
            }
        }

        /// <summary>
        /// 配管クラスの図形の場合は、2D・3Dにかかわらずに 0 を取得します。
        /// ダクトクラスの図形の場合は、2D・3Dにかかわらずに 1 を取得します。
        /// 電気クラスの図形の場合は、2D・3Dにかかわらずに 2 を取得します。
        /// </summary>
        /// <param name="entity">取得する図形</param>
        /// <returns>配管クラスの場合は 0 が返ります。</returns>
        protected static InterferenceSettings.ClearanceType GetClearanceType(Entity entity)
        {
            // A null entity gets the "no clearance type" value (-1). GetClearanceTypes can
            // therefore pass entities without checking them first.
            if (entity == null)
            {
                return (InterferenceSettings.ClearanceType)(-1);
            }

            EntityInfo.CategoryTypes t = entity.EntityCategoryType;
            IfcInformation ifc = entity.GetIfcInformation();
            FacilityEntity fentity = entity as FacilityEntity;

            // Pipe-category entities count as Pipe except metal fittings, sprinklers, refrigerant
            // racks and pipe covers, which get no clearance type.
            if (t == EntityInfo.CategoryTypes.Pipe)
            {
                if (entity.EntityType == "Facility.Valve.MetalFitting")
                {
                    return (InterferenceSettings.ClearanceType)(-1);
                }
                else if (entity.EntityType == "Facility.Valve.Sprinkler")
                {
                    return (InterferenceSettings.ClearanceType)(-1);
                }
                else if (fentity != null)
                {
                    if (fentity.IsRefrigerantPipeRack() || fentity.IsPipeCover())
                    {
                        return (InterferenceSettings.ClearanceType)(-1);
                    }
                }

                return InterferenceSettings.ClearanceType.Pipe;
            }
            else if (t == EntityInfo.CategoryTypes.Duct)
            {
                return InterferenceSettings.ClearanceType.Duct;
            }
            else if (t == EntityInfo.CategoryTypes.Electric)
            {
                return InterferenceSettings.ClearanceType.Electric;
            }
            else if (t == EntityInfo.CategoryTypes.Facility)
            {
                if (fentity == null)
                {
                    return (InterferenceSettings.ClearanceType)(-1);
                }

                // The exact-type test means a subclass of UserPart takes the other branch. A
                // UserPart is first classified by its IFC class, and the first matching test wins.
                if (fentity.GetType() == typeof(UserPart))
                {
                    if (ifc != null)
                    {
                        if (ifc.IsIfcBeam())
                        {
                            return InterferenceSettings.ClearanceType.Beam;
                        }
                        else if (ifc.IsIfcColumn())
                        {
                            return InterferenceSettings.ClearanceType.Pillar;
                        }
                        else if (ifc.IsIfcCoveringCeiling())
                        {
                            return InterferenceSettings.ClearanceType.Ceiling;
                        }
                        else if (ifc.IsIfcSlab())
                        {
                            return InterferenceSettings.ClearanceType.Floor;
                        }
                        else if (ifc.IsIfcWall())
                        {
                            return InterferenceSettings.ClearanceType.Wall;
                        }
                        else if (ifc.IsIfcRoof())
                        {
                            return InterferenceSettings.ClearanceType.Roof;
                        }
                        else if (ifc.IsIfcFooting())
                        {
                            return InterferenceSettings.ClearanceType.Footing;
                        }
                        else if (ifc.EntityClassOfLatestVersion.Contains("IfcBuildingElement"))
                        {
                            return (InterferenceSettings.ClearanceType)(-1);
                        }
                    }

                    if (fentity.LayerCategory == ValleLia.Drawing.Layer.LayerCategory.Architecture)
                    {
                        return (InterferenceSettings.ClearanceType)(-1);
                    }

                    if (fentity.AggregateGroupKey == "MachineFoundation" ||
                        fentity.AggregateGroupKey == "Support" ||
                        fentity.AggregateGroupKey == "MaintenanceSpace")
                    {
                        return (InterferenceSettings.ClearanceType)(-1);
                    }
                }
                else if (((PartsEntity)fentity).EntityType == "Facility.MachineFoundation")
                {
                    return (InterferenceSettings.ClearanceType)(-1);
                }
                else if (InterferenceCommand.IsSupportEntityType(fentity))
                {
                    return (InterferenceSettings.ClearanceType)(-1);
                }
                else if (fentity.IsSanitaryBox())
                {
                    return (InterferenceSettings.ClearanceType)(-1);
                }

                return InterferenceSettings.ClearanceType.Facility;
            }
            else if (t == EntityInfo.CategoryTypes.Architecture)
            {
                // Architecture entities are matched by type name, with two accepted spellings per
                // kind. Unmatched kinds get no clearance type.
                if (entity.EntityType == "Architecture.ABeam.ABeam" ||
                    entity.EntityType == "Architecture.Beam.Beam")
                {
                    return InterferenceSettings.ClearanceType.Beam;
                }
                else if (entity.EntityType == "Architecture.APillar.APillar" ||
                    entity.EntityType == "Architecture.Pillar.Pillar")
                {
                    return InterferenceSettings.ClearanceType.Pillar;
                }
                else if (entity.EntityType == "Architecture.AFloor.AFloor" ||
                    entity.EntityType == "Architecture.Floor.Floor")
                {
                    return InterferenceSettings.ClearanceType.Floor;
                }
                else if (entity.EntityType == "Architecture.ACeiling.ACeiling" ||
                    entity.EntityType == "Architecture.Ceiling.Ceiling")
                {
                    return InterferenceSettings.ClearanceType.Ceiling;
                }
                else if (entity.EntityType == "Architecture.AWall.AWall" ||
                    entity.EntityType == "Architecture.Wall.Wall")
                {
                    return InterferenceSettings.ClearanceType.Wall;
                }
                else if (entity.EntityType == "Architecture.ARoof.ARoof" ||
                    entity.EntityType == "Architecture.Roof.Roof")
                {
                    return InterferenceSettings.ClearanceType.Roof;
                }
                else if (entity.EntityType == "Architecture.AFooting.AFooting" ||
                    entity.EntityType == "Architecture.Footing.Footing")
                {
                    return InterferenceSettings.ClearanceType.Footing;
                }

                return (InterferenceSettings.ClearanceType)(-1);
            }
            else if (t == EntityInfo.CategoryTypes.Union)
            {
                // Union entities are classified only by IFC class. A union without IFC
                // information, or of another class, gets no clearance type.
                if (ifc != null)
                {
                    if (ifc.IsIfcBeam())
                    {
                        return InterferenceSettings.ClearanceType.Beam;
                    }
                    else if (ifc.IsIfcColumn())
                    {
                        return InterferenceSettings.ClearanceType.Pillar;
                    }
                    else if (ifc.IsIfcCoveringCeiling())
                    {
                        return InterferenceSettings.ClearanceType.Ceiling;
                    }
                    else if (ifc.IsIfcSlab())
                    {
                        return InterferenceSettings.ClearanceType.Floor;
                    }
                    else if (ifc.IsIfcWall())
                    {
                        return InterferenceSettings.ClearanceType.Wall;
                    }
                    else if (ifc.IsIfcRoof())
                    {
                        return InterferenceSettings.ClearanceType.Roof;
                    }
                    else if (ifc.IsIfcFooting())
                    {
                        return InterferenceSettings.ClearanceType.Footing;
                    }
                }

                return (InterferenceSettings.ClearanceType)(-1);
            }

            return (InterferenceSettings.ClearanceType)(-1);
        }

        /// <summary>
        /// 干渉位置の配置先を表示にします。
        /// </summary>
        private void DisplayInterferenceLayer()
        {
            // Both layer IDs are resolved even when nothing is hidden.
            var id = this.GetInterferenceLayerID(LayerInitialKey);
            var idSeparation = this.GetInterferenceLayerID(SeparationLayerInitialKey);

            if (this.CurrentLayout != null)
            {
                // The layout is fetched again by ID only when either layer is hidden there. The
                // edited mask is assigned back through the LayerMask property so that the change
                // is stored on the layout.
                if (!this.CurrentLayout.LayerMask.get_Display(id) || !this.CurrentLayout.LayerMask.get_Display(idSeparation))
                {
                    var layout = this.FindEntity(this.CurrentLayout.ID) as Layout;
                    if (layout != null)
                    {
                        Mask msk = layout.LayerMask;
                        msk.set_Display(id, true);
                        msk.set_Display(idSeparation, true);
                        layout.LayerMask = msk;
                    }
                }
            }

            if (this.CurrentViewport != null)
            {
                // The same steps are applied to the current viewport. This runs independently of
                // the layout branch, so both can be updated in one call.
                if (!this.CurrentViewport.LayerMask.get_Display(id) || !this.CurrentViewport.LayerMask.get_Display(idSeparation))
                {
                    var vp = this.FindEntity(this.CurrentViewport.ID) as Viewport;
                    if (vp != null)
                    {
                        Mask msk = vp.LayerMask;
                        msk.set_Display(id, true);
                        msk.set_Display(idSeparation, true);
                        vp.LayerMask = msk;
                    }
                }
            }
        }

        /// <summary>
        /// 設定を読み込みます。
        /// </summary>
        protected void LoadSetting()
        {
            // All check flags are copied from the application settings in one place.
            // GetCheckCategory and the registration code read only these fields, so this must run
            // before them. Both start modes call it first.
            this.checkPipe = Application.InterferenceSettings.CheckPipe;
            this.checkCollectingPipe = Application.InterferenceSettings.CheckCollectingPipe;
            this.checkCell = Application.InterferenceSettings.CheckCell;
            this.checkDuct = Application.InterferenceSettings.CheckDuct;
            this.checkFlexibleDuct = this.checkDuct && Application.InterferenceSettings.CheckFlexibleDuct ? true : false;
            this.checkElectric = Application.InterferenceSettings.CheckElectric;
            this.checkRefrigerantPipeRack = Application.InterferenceSettings.CheckRefrigerantPipeRack;
            this.checkMachine = Application.InterferenceSettings.CheckMachine;
            this.checkUserParts = Application.InterferenceSettings.CheckUserParts;
            this.checkDiffuser = Application.InterferenceSettings.CheckDiffuser;
            this.checkMachineFoundation = Application.InterferenceSettings.CheckMachineFoundation;
            this.checkMaintenanceSpace = Application.InterferenceSettings.CheckMaintenanceSpace;
            this.checkSupport = Application.InterferenceSettings.CheckSupport;
            this.checkSprinkler = Application.InterferenceSettings.CheckSprinkler;
            this.checkFitting = Application.InterferenceSettings.CheckFitting;
            this.checkSteel = Application.InterferenceSettings.CheckSteel;
            this.checkMeterBox = Application.InterferenceSettings.CheckMeterBox;
            this.checkGeneral3D = Application.InterferenceSettings.CheckGeneral3D;
            this.checkArchitecture = Application.InterferenceSettings.CheckArchitecture;
            // Each architecture sub-flag is forced false when checkArchitecture is off. For
            // example, CheckBeam on with CheckArchitecture off leaves checkBeam false.
            this.checkBeam = this.checkArchitecture && Application.InterferenceSettings.CheckBeam ? true : false;
            this.checkPillar = this.checkArchitecture && Application.InterferenceSettings.CheckPillar ? true : false;
            this.checkFloor = this.checkArchitecture && Application.InterferenceSettings.CheckFloor ? true : false;
            this.checkWall = this.checkArchitecture && Application.InterferenceSettings.CheckWall ? true : false;
            this.checkFooting = this.checkArchitecture && Application.InterferenceSettings.CheckFooting ? true : false;
            this.checkCeiling = this.checkArchitecture && Application.InterferenceSettings.CheckCeiling ? true : false;
            this.checkRoof = this.checkArchitecture && Application.InterferenceSettings.CheckRoof ? true : false;
            this.checkFixture = this.checkArchitecture && Application.InterferenceSettings.CheckFixture ? true : false;
            this.checkLightGaugeSteel = this.checkArchitecture && Application.InterferenceSettings.CheckLightGaugeSteel ? true : false;
            this.checkEachOtherMachine = Application.InterferenceSettings.CheckEachOtherMachine;
            this.checkBoxEachOtherMaintenanceSpace = Application.InterferenceSettings.CheckEachOtherMaintenanceSpace;
            this.checkEachOtherUserParts = Application.InterferenceSettings.CheckEachOtherUserParts;
            this.checkEachOtherSupport = Application.InterferenceSettings.CheckEachOtherSupport;
            this.checkEachRootRefrigerantPipeRack = Application.InterferenceSettings.CheckEachRootRefrigerantPipeRack;
            this.checkIncludeInsulation = Application.InterferenceSettings.CheckIncludeInsulation;
            this.checkIncludeResistCover = Application.InterferenceSettings.CheckIncludeResistCover;
            this.checkBeamPenetrationArea = Application.InterferenceSettings.CheckBeamPenetrationArea;
            // The clearance lists are read last. They come from the per-type clearance table
            // rather than the flags above.
            this.clearancesPipe = this.LoadClearancesSetting(InterferenceSettings.ClearanceType.Pipe);
            this.clearancesDuct = this.LoadClearancesSetting(InterferenceSettings.ClearanceType.Duct);
            this.clearancesElectric = this.LoadClearancesSetting(InterferenceSettings.ClearanceType.Electric);
        }

        /// <summary>
        /// 設定を読み込みます。
        /// </summary>
        /// <param name="baseType">決定する対象</param>
        /// <returns>読み込んだクリアランス条件が返ります。</returns>
        private double[] LoadClearancesSetting(InterferenceSettings.ClearanceType baseType)
        {
            // 起点が無効な場合はクリアランスはありません
            if (!Application.InterferenceSettings.get_EnableClearanceBase(baseType))
            {
                // A disabled base type yields an empty array rather than null.
                return new double[0];
            }

            // The SortedSet keeps distinct values in ascending order. For example, enabled target
            // clearances of 50, 100, 50 and 0 give {50, 100}, because zero is skipped and the
            // duplicate 50 is merged.
            var tmp = new SortedSet<double>();
            foreach (InterferenceSettings.ClearanceType type in Enum.GetValues(typeof(InterferenceSettings.ClearanceType)))
            {
                if (!Application.InterferenceSettings.get_EnableClearanceTarget(type))
                {
                    continue;
                }

                double val = Application.InterferenceSettings.get_Clearance(baseType, type);
                if (val == 0)
                {
                    continue;
                }

                tmp.Add(val);
            }

            double[] clearances = new double[tmp.Count];
            tmp.CopyTo(clearances);
            return clearances;
        }

        /// <summary>
        /// 起点が冷媒管で終点が冷媒管を無視する条件の場合は、正規で条件を考える事が出来ませんので、取得できなくします。
        /// </summary>
        /// <param name="baseEntity">取得できる図形</param>
        /// <param name="targetEntity">取得できる図形</param>
        /// <returns>取得できる図形の場合は true が返ります。</returns>
        protected bool CheckInterferenceByBaseRoute(Entity baseEntity, Entity targetEntity)
        {
            // 冷媒管同士を対象にしない場合
            // →起点が冷媒管の場合は終点は対象外
            if (!this.checkEachRootRefrigerantPipeRack)
            {
                // This rule only applies when refrigerant-to-refrigerant checking is off and the
                // first argument is a refrigerant rack or pipe cover. In every other case the pair
                // passes.
                FacilityEntity fbase = baseEntity as FacilityEntity;
                if (fbase != null)
                {
                    if (fbase.IsRefrigerantPipeRack() || fbase.IsPipeCover())
                    {
                        bool categoryBase = false;
                        bool categoryTarget = false;
                        // With a refrigerant base, the other entity is rejected if its category is
                        // disabled or if it could itself be a base. Callers test both argument
                        // orders.
                        if (!this.GetCheckCategory(targetEntity, ref categoryBase, ref categoryTarget))
                        {
                            return false;
                        }
                        else if (categoryBase)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// "支持箇所"と"Ｕボルト"の組合せは干渉検査から除外します。
        /// </summary>
        /// <param name="entity1">図形</param>
        /// <param name="entity2">図形</param>
        /// <returns>干渉検査から除外する場合に true が返ります。</returns>
        private bool ExcludeInterferenceSupportAndUBolt(Entity entity1, Entity entity2)
        {
            // With checkEachOtherSupport off, this never excludes anything. U-bolt pairs are then
            // left to the other filters.
            if (!this.checkEachOtherSupport)
            {
                return false;
            }

            // The U-bolt is matched by exact type name, on either side of the pair.
            if (entity1.EntityType == "Facility.UBolt.UBolt" && IsSupportEntityType(entity2))
            {
                return true;
            }

            if (entity2.EntityType == "Facility.UBolt.UBolt" && IsSupportEntityType(entity1))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 対象の図形を登録し、起点と終点の組ごとに干渉位置をつくります。
        /// </summary>
        private void OnStartInterference()
        {
            // All scan state is recreated for each run. baseCount reset to 0 lets the first base
            // set the range bounds, and exclusions and sleeves reflect the panel and viewport at
            // this moment.
            this.itemsDicBase = new Dictionary<Point, List<InterferenceItem>>();
            this.itemsDicTarget = new Dictionary<Point, List<InterferenceItem>>();
            this.itemIDs = new UInt32Collection2Keys();
            this.excludes = this.GetCollectionExclude();
            this.baseCount = 0;
            this.iSleeves = this.GetSleevesOnView(this.CurrentViewport, this.checkBeamPenetrationArea);

            // 対象図形：選択なら選択図形、表示範囲ならビューポートの図形、それ以外は全図形
            var list = new List<DbEntities>();
            // Selection uses the stored selection. Viewport uses the main database plus, when
            // External is on, each external reference database. Any other target type scans all
            // entities.
            if (this.InterferencePanel.TargetType == InterferencePanel.TargetTypes.Selection)
            {
                list.Add(this.cmdSelectEntity.GetEntities());
            }
            else if (this.InterferencePanel.TargetType == InterferencePanel.TargetTypes.Viewport)
            {
                list.Add(this.FindViewportEntities(this.Database, this.CurrentViewport, true));
                if (Application.InterferenceSettings.External)
                {
                    foreach (ExternalReferenceDatabases.Item extRefDatabase in this.ExternalReferenceDatabases)
                    {
                        list.Add(this.FindViewportEntities(extRefDatabase.Database, this.CurrentViewport, true));
                    }
                }

                // With the Layer setting on, the collected lists are replaced by the result of
                // GetEntitiesForDrawLayerSearch.
                if (Application.InterferenceSettings.Layer)
                {
                    list = this.GetEntitiesForDrawLayerSearch(list);
                }
            }
            else
            {
                list.Add(this.FindEntities());
            }

            int count = 0;
            foreach (DbEntities entities in list)
            {
                count += entities.Count;
            }

            // The maximum is count*2. Registration takes one step per entity, and pairing takes
            // one step per base cell list, which is at most the number of bases.
            Application.ProgressBar.Start(true, "干渉検査", 0, count * 2, 0, count * 2, 1, 100);
            bool keepProcessStep = true;
            foreach (DbEntities entities in list)
            {
                // A cancel during registration stops the remaining lists and also skips the whole
                // pairing pass below.
                if (!this.SetInterferenceItem(entities))
                {
                    keepProcessStep = false;
                    break;
                }
            }

            // 起点ごとに、その範囲のセルにある終点と組にします（同じ組は一度だけ）
            var done = new UInt32Collection4Keys();
            if (keepProcessStep)
            {
                // Each base scans every cell in its own range and pairs with the targets stored
                // there. The same target seen in several shared cells is handled through the done
                // set.
                foreach (List<InterferenceItem> bases in this.itemsDicBase.Values)
                {
                    if (Application.ProgressBar.PerformStep())
                    {
                        keepProcessStep = false;
                        break;
                    }

                    foreach (InterferenceItem item2 in bases)
                    {
                        for (int x = item2.RangeIndexXMin; x <= item2.RangeIndexXMax; x++)
                        {
                            for (int y = item2.RangeIndexYMin; y <= item2.RangeIndexYMax; y++)
                            {
                                for (int z = item2.RangeIndexZMin; z <= item2.RangeIndexZMax; z++)
                                {
                                    List<InterferenceItem> targets;
                                    if (!this.itemsDicTarget.TryGetValue(new Point(x, y, z), out targets))
                                    {
                                        continue;
                                    }

                                    foreach (InterferenceItem item1 in targets)
                                    {
                                        Entity e1 = item1.Entity;
                                        Entity e2 = item2.Entity;
                                        // An entity is never paired with itself, even when it is
                                        // both a base and a target.
                                        if (e1.ExternalID == e2.ExternalID && e1.ID == e2.ID)
                                        {
                                            continue;
                                        }

                                        // Pairs already examined and pairs on the exclusion list
                                        // are skipped.
                                        if (done.ContainsPair(e1.ExternalID, e1.ID, e2.ExternalID, e2.ID)
                                            || this.excludes.ContainsPair(e1.ExternalID, e1.ID, e2.ExternalID, e2.ID))
                                        {
                                            continue;
                                        }

                                        // The pair is marked done before the filters run. A pair
                                        // that fails them is not retried from another cell.
                                        done.Add(e1.ExternalID, e1.ID, e2.ExternalID, e2.ID);
                                        // IsKeepInterferenceItem is tested first. The refrigerant
                                        // rule is then tested in both directions before
                                        // InterferenceProc decides on the record.
                                        if (this.IsKeepInterferenceItem(e1, e2)
                                            && this.CheckInterferenceByBaseRoute(e2, e1) && this.CheckInterferenceByBaseRoute(e1, e2))
                                        {
                                            this.InterferenceProc(item1, item2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // 反映（レイヤの表示・確定）と進捗の終了は呼び出し側で行います
        }

        /// <summary>
        /// 通常モードで開始処理を実行します。
        /// </summary>
        private void OnStartDefaultMode()
        {
            this.OperationMessage = "干渉検査をします";

            // The panel binding is released before the records are changed. It is bound again
            // after the try block on both the success and the failure path.
            this.InterferencePanel.UnsetBindingSource();

            // Both interference layer IDs are resolved here. The return values are discarded.
            this.GetInterferenceLayerID(LayerInitialKey);
            this.GetInterferenceLayerID(SeparationLayerInitialKey);

            try
            {
                // The existing Interference records are collected before the scan. Each is kept
                // only if it still fits the settings just loaded, and is otherwise removed from
                // the panel and deleted.
                DbEntities dbEntities = this.FindEntities(typeof(Interference));

                this.LoadSetting();

                foreach (DbEntity entityOld in dbEntities.Values)
                {
                    Interference itf = entityOld as Interference;
                    Entity itfBaseOld = itf.TargetEntity1;
                    Entity itfTargetOld = itf.TargetEntity2;
                    // A record stays only if both targets exist, both categories are enabled, at
                    // least one side can be a base, IsKeepInterferenceItem agrees and the
                    // refrigerant rule passes both ways.
                    bool isExists = itfBaseOld != null && itfTargetOld != null ? true : false;
                    if (isExists)
                    {
                        isExists = false;
                        bool categoryBase1 = false;
                        bool categoryTarget1 = false;
                        bool categoryBase2 = false;
                        bool categoryTarget2 = false;
                        bool cond1 = this.GetCheckCategory(itfBaseOld, ref categoryBase1, ref categoryTarget1);
                        bool cond2 = this.GetCheckCategory(itfTargetOld, ref categoryBase2, ref categoryTarget2);
                        if (cond1 && cond2)
                        {
                            if (categoryBase1 || categoryBase2)
                            {
                                if (this.IsKeepInterferenceItem(itfBaseOld, itfTargetOld))
                                {
                                    isExists = true;
                                }
                            }
                        }

                        if (isExists)
                        {
                            if (this.CheckInterferenceByBaseRoute(itfBaseOld, itfTargetOld) && this.CheckInterferenceByBaseRoute(itfTargetOld, itfBaseOld))
                            {
                                // A shortfall record also needs a positive, enabled clearance in a
                                // direction whose first entity can be a base. For example, base1
                                // true with clearance(type1,type2)=0 and base2 false gets it
                                // deleted.
                                if (itf.IsLackOfSeparation)
                                {
                                    InterferenceSettings.ClearanceType type1;
                                    InterferenceSettings.ClearanceType type2;
                                    type1 = type2 = (InterferenceSettings.ClearanceType)(-1);

                                    GetClearanceTypes(itfBaseOld, itfTargetOld, ref type1, ref type2);
                                    if (categoryBase1 && Application.InterferenceSettings.get_EnableClearance(type1, type2) && Application.InterferenceSettings.get_Clearance(type1, type2) > 0)
                                    {
                                        // OK
                                    }
                                    else if (categoryBase2 && Application.InterferenceSettings.get_EnableClearance(type2, type1) && Application.InterferenceSettings.get_Clearance(type2, type1) > 0)
                                    {
                                        // OK
                                    }
                                    else
                                    {
                                        isExists = false;
                                    }
                                }

                                if (isExists)
                                {
                                    continue;
                                }
                            }
                        }
                    }

                    this.InterferencePanel.RemoveInterference(itf.Target1ExternalID, itf.Target1EntityID, itf.Target2ExternalID, itf.Target2EntityID);
                    entityOld.Delete();
                }

                this.OnStartInterference();

                // A mark display mode of New is switched back to Default after the scan.
                if (Application.InterferenceSettings.MarkShowType == InterferenceSettings.MarkShowTypes.New)
                {
                    Application.InterferenceSettings.MarkShowType = InterferenceSettings.MarkShowTypes.Default;
                }

                this.DisplayInterferenceLayer();

                // NotifyLinkageThrow is on only around the flush, and it is reset to false after
                // the try block on every path.
                Interference.NotifyLinkageThrow = true;
                this.FlushUpdateEntities();
            }
            catch (Exception ex)
            {
                // On any exception, pending entity updates are cancelled and the message is shown
                // both in a dialog and in the message log.
                this.CancelUpdateEntities();

                Application.MessageBox.ShowError("干渉検査に失敗しました" + "\n" + ex.Message, "干渉位置");

                Application.Message.Error("※" + "干渉検査に失敗しました" + "\n" + ex.Message);
            }

            // ※干渉検査を行っていないと設定できないメソッドの為に、開始処理の終わりで実行
            string layerWork = "干渉検査処理";
            // This runs after the try block, so the binding is restored and the progress bar ended
            // even after a failure. The bar itself was started inside OnStartInterference.
            this.InterferencePanel.SetBindingSource(layerWork);

            Application.ProgressBar.End();

            Interference.NotifyLinkageThrow = false;

            // 干渉位置を選択状態で描画
            this.SetRedrawRubber();
            // Rubber redraw is requested before the command ends itself. The command takes no
            // further input after OnStart.
            this.CommandEnd();
        }

        /// <summary>
        /// 再干渉検査モードで開始処理を実行します。
        /// </summary>
        private void OnStartReProcMode()
        {
            // The selected interference IDs are read from the panel before its binding is
            // released.
            uint[] ids = this.InterferencePanel.GetSelectIDInterference();

            this.LoadSetting();

            this.InterferencePanel.UnsetBindingSource();

            var iSleeves = this.GetSleevesOnView(this.CurrentViewport, this.checkBeamPenetrationArea);

            // For example, 3 selected records give sec2 = 15 and count10 = 1500. Start therefore
            // receives 1500 and 3 as its two range arguments.
            int length = ids.Length;
            var sec2 = (int)((double)(length) * 1 * 5);
            int count10 = (int)(((double)sec2) * 100);
            Application.ProgressBar.Start(true, "再干渉検査", 0, count10, 0, length, 1, 100);

            var ids_delete = new UInt32Collection();
            // This is false until any selected ID resolves to an Interference. If none does, or
            // the user cancels, pending updates are cancelled instead of flushed.
            bool keepProcessStep = false;

            for (int i = 0; i < ids.Length; ++i)
            {
                if (Application.ProgressBar.PerformStep())
                {
                    keepProcessStep = false;
                    break;
                }

                Interference itf = this.FindEntity(ids[i]) as Interference;
                if (itf != null)
                {
                    // A record is dropped if a target is missing, if IsKeepInterferenceItem
                    // rejects the pair, or if InterferenceReProc returns false. The || order means
                    // ReProc runs only when the earlier tests pass.
                    bool isDelete = itf.TargetEntity1 == null || itf.TargetEntity2 == null ? true : false;
                    if (isDelete
                        || !this.IsKeepInterferenceItem(itf.TargetEntity1, itf.TargetEntity2)
                        || !this.InterferenceReProc(itf, iSleeves))
                    {
                        this.InterferencePanel.RemoveInterference(itf.Target1ExternalID, itf.Target1EntityID, itf.Target2ExternalID, itf.Target2EntityID);
                        ids_delete.Add(itf.ID);
                    }

                    keepProcessStep = true;
                }
            }

            // Deletion waits until the loop ends. Entities already marked deleted are skipped.
            foreach (uint id_delete in ids_delete)
            {
                Interference itf = this.FindEntity(id_delete) as Interference;
                if (itf != null && !itf.IsStatusDelete)
                {
                    itf.Delete();
                }
            }

            if (keepProcessStep)
            {
                this.FlushUpdateEntities();
            }
            else
            {
                this.CancelUpdateEntities();
            }

            // ※干渉検査を行っていないと設定できないメソッドの為に、開始処理の終わりで実行
            string layerWork = "再干渉検査処理";
            this.InterferencePanel.SetBindingSource(layerWork);

            Application.ProgressBar.End();

            this.CommandEnd();
        }

        /// <summary>
        /// 干渉位置レイヤIDを取得します。
        /// </summary>
        /// <param name="layerkey">レイヤの初期値キー</param>
        /// <returns>干渉位置レイヤIDが返ります。</returns>
        private uint GetInterferenceLayerID(string layerkey)
        {
            // The key must split on backslashes into at least three parts. Both constants in this
            // class have exactly three, and shorter keys return 0.
            string[] categories = layerkey.Split('\\');
            if (categories.Length < 3)
            {
                return 0;
            }

            LayersInitialInfoItem info;
            info = ValleLia.Application.LayersInitialInfo.FindLayerInitialItem(categories[0], categories[1], categories[2], this.Settings);

            // A layer that already exists with a non-zero ID is reused as is.
            ValleLia.Entities.Drawing.Layer layer = this.FindLayerEntity(info.Name);
            if (layer != null)
            {
                uint id = layer.ID;
                if (id != 0)
                {
                    return id;
                }
            }

            ValleLia.Drawing.Layer.LayerCategory category;
            // An empty category or "汎用" maps to General and "建築" maps to Architecture. Any other
            // category text maps to Electric.
            if (string.IsNullOrEmpty(info.Category) || info.Category == "汎用")
            {
                category = ValleLia.Drawing.Layer.LayerCategory.General;
            }
            else
            {
                category = info.Category == "建築" ? ValleLia.Drawing.Layer.LayerCategory.Architecture : ValleLia.Drawing.Layer.LayerCategory.Electric;
            }

            return this.GetLayerID(
                category,
                info.Name,
                info.GroupNames,
                info.PenColor,
                info.PenWidth,
                info.PenPattern,
                info.SinglePenWidth,
                info.SinglePenPattern,
                info.CGColor,
                string.Empty,
                info.UseNotSearchColor,
                info.NotSearchColor);
        }

        /// <summary>
        /// 入力コマンドの初期化時の処理を行います。
        /// </summary>
        /// <param name="cmd">入力された値</param>
        /// <param name="args">キーワードの入力時に入力された値</param>
        /// <param name="selectEntity">選択された図形</param>
        /// <returns>初期化に成功した場合に true が返ります。</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The selection is stored for Selection-target runs and cleared in OnEnd. ReProc mode
            // needs a fourth token equal to "ReProc"; shorter command arrays keep the default
            // mode.
            this.cmdSelectEntity = selectEntity;
            if (cmd.Length >= 4 && cmd[3] == "ReProc")
            {
                this.isReProcCommandMode = true;
            }

            return true;
        }

        /// <summary>
        /// コマンド開始処理を行います。
        /// </summary>
        public override void OnStart()
        {
            // The mode flag set in OnInitialize picks the path. Each path ends the command itself.
            if (this.isReProcCommandMode)
            {
                this.OnStartReProcMode();
            }
            else
            {
                this.OnStartDefaultMode();
            }
        }

        /// <summary>
        /// 終了後処理を行います。
        /// </summary>
        public override void OnEnd()
        {
            // This relies on OnInitialize having stored the selection.
            this.cmdSelectEntity.Clear();
        }
    }
}
