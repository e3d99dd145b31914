/*
 * Chooses, saves and restores the settings that the piping creation command works with: the parts
 * subset, the slope, insulation, and the joint type and shape choices. GetPartsSubSetID starts
 * from a saved subset ID (LoadPartsSubSetID) and falls back to the current layer's subset. When
 * that subset does not fit the default duct kind, it swaps in the panel's subset or the result of
 * a priority-ordered database search, and a new circle duct subset is created as a last resort.
 * Settings are stored as string-keyed parameters whose keys are built from defPipeKind or
 * pipeKind, the selected layer, plan mode and material mode, so each Save method must build the
 * same key as its Load partner. The Backup and Restore pairs copy command state into info objects
 * and back, so a type change or a cancelled creation can return to earlier values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Globalization;

using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 配管作成コマンド.
    /// </summary>
    public partial class PipingCreate : FacilityCommand
    {
        #region 用途指定による情報のロードセーブ

        /// <summary>
        /// Returns the ID of a layer tied to the purpose after copying the purpose's ID, subset,
        /// pen settings and category onto it, or 0. It first looks up the layer named after the
        /// purpose type. If that layer exists but is not in create state, it tries "Type(2)",
        /// "Type(3)" and so on. The search stops at the first name with no layer, or once n reaches
        /// 1000. For purpose type X, if "X" is not in create state and "X(2)" is, then "X(2)" is
        /// set up and its ID returned.
        /// </summary>
        private uint CreateLayerFromPurposeType(Purpose purpose)
        {
            string purposeType = purpose.PurposeType;
            uint id = GetLayerID(purposeType);
            ValleLia.Entities.Drawing.Layer layer = FindLayerEntity(id);
            // Numbering starts at 2, so the first alternative name is the type followed by "(2)".
            int n = 2;
            if (layer != null)
            {
                while (! layer.IsStatusCreate)
                {
                    // Caps the suffix so the loop ends even when every numbered layer exists but
                    // none is in create state; at most 998 numbered names are tried.
                    if (n >= 1000)
                        break;
                    const string NameFormat = "({0})";
                    string name = purpose.PurposeType + string.Format(CultureInfo.CurrentCulture, NameFormat, n);
                    ++n;
                    id = GetLayerID(name);
                    layer = FindLayerEntity(id);
                    // A name with no layer ends the search, and the method then returns 0 rather
                    // than making a new layer.
                    if (layer == null)
                        break;
                }
            }
            // Only a layer found in create state is configured; a missing first layer, a missing
            // numbered layer or an exhausted search all give 0.
            if (layer != null && layer.IsStatusCreate)
            {
                layer.PurposeID = purpose.ID;
                layer.PartsSubSetID = purpose.SubSetID;
                layer.PenColor = purpose.PenColor;
                layer.PenWidth = purpose.PenWidth;
                layer.SinglePenPattern = purpose.SinglePenPattern;
                layer.SinglePenWidth = purpose.SinglePenWidth;
                layer.Category = ValleLia.Drawing.Layer.LayerCategory.PurposeType;
                return layer.ID;
            }
            return 0;
        }

        /// <summary>
        /// ダクト選択を確認する.
        /// </summary>
        /// <param name="partsSubSetID">サブセットID.</param>
        /// <returns>デフォルトのダクト種類の場合にTRUEを返す.</returns>
        private bool IsChangeDuctSubset(uint partsSubSetID)
        {
            // Returns false in only one case. The kind must be in 1..3 or 21..29, the subset must
            // have pipes and fail the three match checks below, and it must be neither spiral nor
            // flexible. Every other path gives true, including a missing subset or one without
            // pipes. Example: under kind Diameter, a subset that is neither spiral nor flexible
            // gives false, while a spiral subset under kind Width gives true.
            PartsSubSet subSet = FindEntity(partsSubSetID) as PartsSubSet;
            if (subSet != null && subSet.Pipes != null && 0 < subSet.Pipes.Count)
            {
                int n = this.defPipeKind;
                // Only kinds 1..3 and 21..29 are checked against the subset; any other kind leaves
                // the subset acceptable.
                if ((0 < n && n < 4)
                    || (n > 20 && n < 30))
                {
                    if (n == (int)PipingSpecificationType.Width && subSet.IsRectDuct())
                        return true;
                    if (this.defPipeKind == (int)PipingSpecificationType.Diameter && subSet.IsSpiraDuct())
                        return true;
                    if (this.defPipeKind == (int)PipingSpecificationType.FlexDuctShapeSaddle && subSet.IsShapeFlexible())
                        return true;

                    // ダクトはタイプ異常
                    if (!subSet.IsSpiraDuct() && ! subSet.IsShapeFlexible())
                        return false;
                    return true;
                }
            }
            return true;
        }

        #endregion

        #region サブセットをパネル設定またはデフォルトから取得

        /// <summary>
        /// パネル設定またはデフォルトのサブセットを取得する.
        /// </summary>
        /// <returns>サブセットのID 未設定ならダクトの種類に応じたサブセットを作る.</returns>
        private uint GetPartsSubSetID()
        {
            // The saved ID comes first; for several kinds LoadPartsSubSetID has already replaced a
            // missing or stale ID with a database search result.
            uint partsSubSetID = LoadPartsSubSetID();   // デフォルトの番号

            // A saved ID whose entity no longer exists counts as no ID. LoadPartsSubSetID can
            // return such a stale ID for kinds it has no fallback for, so the layer's subset is
            // used here instead.
            if (partsSubSetID == 0 || FindEntity(partsSubSetID) == null)
            {
                // 配管の現在のレイヤに設定されているサブセットを取得
                partsSubSetID = GetLayerPartsSubSetID();
            }
            // 0 here means neither the saved settings nor the layer gave a subset, and it is
            // returned unchanged.
            if (partsSubSetID != 0)
            {
                // noChangeSubset turns off all correction, so the subset found above is returned
                // even when it does not fit the default kind.
                if (!this.noChangeSubset)
                {
                    bool isChange = true;
                    // While the subset is being edited in Material mode, the chosen subset is kept
                    // as it is.
                    if (this.editSubset && this.materialMode == (int)PipingSpecificationSetting.Material)
                    {
                        // パーツ属性からのSUBSET設定 継手属性からのSUBSET設定では適用しない
                        isChange = false;
                    }
                    if (isChange)
                    {
                        // デフォルトの配管種とサブセットが合致していなければ変更する。
                        PartsSubSet subSet;
                        int n = this.defPipeKind;
                        // Same kind ranges as IsChangeDuctSubset; for other kinds, and for subsets
                        // without pipes, the ID passes through unchanged.
                        if ((0 < n && n < 4)
                            || (n > 20 && n < 30))
                        {
                            subSet = FindEntity(partsSubSetID) as PartsSubSet;
                            if (subSet != null && subSet.Pipes != null && 0 < subSet.Pipes.Count)
                            {
                                // Each branch follows the same order. If the current subset does
                                // not fit the kind, the panel's subset is tried, and if that is
                                // missing or also unfit, a priority-ordered database search runs.
                                // Example: kind Width with a spiral subset and a rectangular panel
                                // subset ends with the panel subset's ID.
                                if (n == (int)PipingSpecificationType.Width)    // 矩形ダクト
                                {
                                    if (!subSet.IsRectDuct())
                                    {
                                        partsSubSetID = panel.PartsSubSetID;
                                        PartsSubSet nsubSet = FindEntity(panel.PartsSubSetID) as PartsSubSet;
                                        if (nsubSet == null || ! nsubSet.IsRectDuct())
                                        {
                                            partsSubSetID = GetSubsetRectangleDuct();
                                        }
                                    }
                                }
                                else if (n == (int)PipingSpecificationType.Diameter)       // スパイラルダクト
                                {
                                    // Diameter rejects only rectangular and flexible subsets, so a
                                    // subset of any other type is kept.
                                    if (subSet.IsRectDuct() || subSet.IsShapeFlexible())
                                    {
                                        partsSubSetID = panel.PartsSubSetID;
                                        PartsSubSet nsubSet = FindEntity(panel.PartsSubSetID) as PartsSubSet;
                                        if (nsubSet == null || nsubSet.IsRectDuct() || nsubSet.IsShapeFlexible())
                                        {
                                            // GetSubsetSpiralDuct can end by creating a circle
                                            // duct subset when neither a spiral nor a circle
                                            // subset is found.
                                            partsSubSetID = GetSubsetSpiralDuct();
                                        }
                                    }
                                }
                                else if (n == (int)PipingSpecificationType.FlexDuctShapeSaddle)  // フレキシブルダクト
                                {
                                    if (!subSet.IsShapeFlexible())
                                    {
                                        partsSubSetID = panel.PartsSubSetID;
                                        PartsSubSet nsubSet = FindEntity(panel.PartsSubSetID) as PartsSubSet;
                                        if (nsubSet == null || !nsubSet.IsShapeFlexible())
                                        {
                                            partsSubSetID = GetSubsetFlexDuct();
                                        }
                                    }
                                }
                                else
                                {
                                    // 保温付ダクト
                                    if (subSet.IsRectDuct()) // 矩形
                                    {
                                        // For the remaining checked kinds, only a rectangular
                                        // subset is replaced. The panel subset is taken unless it
                                        // is missing or rectangular, in which case
                                        // GetSubsetFlexDuct's search result is used.
                                        partsSubSetID = panel.PartsSubSetID;
                                        PartsSubSet nsubSet = FindEntity(panel.PartsSubSetID) as PartsSubSet;
                                        if (nsubSet == null || nsubSet.IsRectDuct())
                                        {
                                            partsSubSetID = GetSubsetFlexDuct();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            System.GC.KeepAlive(this);
            return partsSubSetID;
        }

        /// <summary>
        /// 矩形ダクトのサブセットを現在のデータベースから取得する.
        /// </summary>
        /// <returns>サブセットのID.</returns>
        private uint GetSubsetRectangleDuct()
        {
            // 優先順位の取得
            PartsSubSetOrder order = new PartsSubSetOrder();
            // The priority order is read from the document settings on every call, so an order
            // saved by CreateCircleDuctSubSet is used by later lookups.
            order.Load(DocumentSettings);

            // Searches every subset in the database for this category, ranked by the loaded order;
            // whatever comes back, 0 included, is returned unchanged.
            uint partsSubSetID = Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), order, "矩形ダクト系", 0);
            System.GC.KeepAlive(this);
            return partsSubSetID;
        }

        /// <summary>
        /// スパイラルダクトのサブセットを現在のデータベースから取得する.
        /// </summary>
        /// <returns>サブセットのID.</returns>
        private uint GetSubsetSpiralDuct()
        {
            // 優先順位の取得
            PartsSubSetOrder order = new PartsSubSetOrder();
            order.Load(DocumentSettings);

            // The subset list is fetched once and shared by both searches below.
            DbEntities subSets = FindEntities(typeof(PartsSubSet));
            // スパイラルを偏重
            uint partsSubSetID = Container.GetSubsetToSizeCategory(subSets, order, "スパイラルダクト系", 1);
            // Search order is the spiral category first, then the circle category, then a newly
            // created circle subset; the first nonzero ID is returned.
            if (partsSubSetID != 0)  // スパイラル.
            {
                System.GC.KeepAlive(this);
                return partsSubSetID;
            }

            // 円形ダクトを偏重
            uint partsSubSetID2 = Container.GetSubsetToSizeCategory(subSets, order, "円形ダクト系", 0);
            if (partsSubSetID2 != 0)
            {
                System.GC.KeepAlive(this);
                return partsSubSetID2;
            }

            // Creating a subset is the last resort, and it gives 0 while the command is
            // initializing.
            return CreateCircleDuctSubSet();
        }

        /// <summary>
        /// フレキシブルダクトのサブセットを現在のデータベースから取得する.
        /// </summary>
        /// <returns>サブセットのID.</returns>
        private uint GetSubsetFlexDuct()
        {
            // 優先順位の取得
            PartsSubSetOrder order = new PartsSubSetOrder();
            order.Load(DocumentSettings);
            // スパイラルを偏重
            uint partsSubSetID = Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), order, "スパイラルダクト系", 2);
            System.GC.KeepAlive(this);
            return partsSubSetID;
        }

        /// <summary>
        /// 矩形ダンボールダクトのサブセットを現在のデータベースから取得する.
        /// </summary>
        /// <returns>サブセットのID.</returns>
        private uint GetSubsetRectCardboardDuct()
        {
            PartsSubSetOrder order = new PartsSubSetOrder();
            order.Load(DocumentSettings);
            // Same pattern as the rectangular lookup, using the rectangular cardboard category;
            // LoadPartsSubSetID uses it for kind 25.
            uint partsSubSetID = Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), order, "矩形ダンボールダクト系", 0);
            System.GC.KeepAlive(this);
            return partsSubSetID;
        }

        /// <summary>
        /// 多角形ダンボールダクトのサブセットを現在のデータベースから取得する.
        /// </summary>
        /// <returns>サブセットのID.</returns>
        private uint GetSubsetPolygonCardboardDuct()
        {
            PartsSubSetOrder order = new PartsSubSetOrder();
            order.Load(DocumentSettings);
            // Same pattern using the polygon cardboard category; LoadPartsSubSetID uses it for
            // kind 24.
            uint partsSubSetID = Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), order, "多角形ダンボールダクト系", 0);
            System.GC.KeepAlive(this);
            return partsSubSetID;
        }

        /// <summary>
        /// 円形ダクトのサブセットを現在のデータベースに作成して取得する.
        /// </summary>
        /// <returns>サブセットのID.</returns>
        private uint CreateCircleDuctSubSet()
        {
            // Nothing is created during initialization, and 0 tells callers that no subset exists.
            if (this.onInitializeFlag)
                return 0;
            // Pending entity updates are cancelled first and flushed only after the subset is
            // built and the order is saved. Selection by Enter is switched off both before and
            // after.
            CancelUpdateEntities();
            this.selectPoint.SelectByEnter = false;

            PartsSubSet subSet;

            // 優先順位の取得
            PartsSubSetOrder order = new PartsSubSetOrder();
            order.Load(DocumentSettings);
            // The existing subsets are passed to the name builder, so the new name is derived from
            // what the database already holds.
            DbEntities list = FindEntities(typeof(PartsSubSet));

            // サブセットを作る
            subSet = (PartsSubSet)CreateEntity(typeof(PartsSubSet));
            // Turns the blank entity into a circle duct subset under the built name.
            subSet.CreateCircleDuctPartsSubSet(subSet.GetCircleDuctPartsSubSetName(list));

            // 優先順の先頭につける
            order.Add(subSet.Name);
            order.Save(DocumentSettings);

            FlushUpdateEntities();
            this.selectPoint.SelectByEnter = false;

            uint partsSubSetID = subSet.ID;
            System.GC.KeepAlive(this);
            return partsSubSetID;
        }

        /// <summary>
        /// パーツ属性から円形ダクトのサブセットを現在のデータベースに作成する.
        /// </summary>
        /// <param name="size">サイズ.</param>
        /// <returns>サブセットを作ったら TRUE.</returns>
        private bool CreateCircleDuctSubSet(ValleLia.Entities.FacilityItems.Size size)
        {
            // Returns true only when no circle duct subset was found and creation was run. A null
            // size, a size outside the circle duct category, or an existing circle duct subset
            // gives false and creates nothing.
            if (size == null || ! size.IsCircleDuctCategory())
            { 
                System.GC.KeepAlive(this);
                return false;
            }

            // 優先順位の取得
            PartsSubSetOrder order = new PartsSubSetOrder();
            order.Load(DocumentSettings);

            // Uses the same circle category search as GetSubsetSpiralDuct's second step.
            uint partsSubSetID = Container.GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), order, "円形ダクト系", 0);
            if (partsSubSetID != 0)
            {
                System.GC.KeepAlive(this);
                return false;   // 円形ダクトのサブセットがある
            }
            // 円形ダクト系のサブセットを作る
            CreateCircleDuctSubSet();
            return true;
        }

        #endregion

        #region タイプを変更する機能用

        /// <summary>
        /// タイプを変更する機能用の情報をバックアップする.
        /// </summary>
        /// <param name="info">バックアップ.</param>
        private void BackupTypeChangeInfo(PipingCreateTypeChangeInfo info)
        {
            // Copies the type-change state into info. Joint data is cloned, and the chained items
            // are copied into a new ChainedItems, so the backup does not hold the command's own
            // objects for these two.
            info.Reverse = this.reverse;
            info.UseSaddle = this.useSaddle;
            info.ShapePath = this.shapePath;
            info.ShapeType = this.shapeType;
            if (this.ductJointData != null)
            {
                info.DuctJointData = this.ductJointData.Clone();
            }
            else
            {
                info.DuctJointData = null;
            }
            info.ChangeShapeType = this.changeShapeType;
            info.ChangeShapePath = this.changeShapePath;
            info.ChangeSubsetID = this.changeSubsetID;
            ChainedItems items = new ChainedItems();
            info.ChangeChainedItems = items;
            items.Copy(this.changeChainedItems);
            // Enabled marks the backup as usable; RestoreTypeChangeInfo does nothing while it is
            // false.
            info.Enabled = true;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// タイプを変更する機能用の情報をリストアする.
        /// </summary>
        /// <param name="info">バックアップ.</param>
        private void RestoreTypeChangeInfo(PipingCreateTypeChangeInfo info)
        {
            // Restoring leaves Enabled set, so the same backup can be restored more than once.
            // Joint data and chained items are cloned or copied again, so restored state and
            // backup stay separate objects.
            if (info.Enabled)
            {
                this.reverse = info.Reverse;
                this.useSaddle = info.UseSaddle;
                this.shapePath = info.ShapePath;
                this.shapeType = info.ShapeType;
                if (info.DuctJointData != null)
                {
                    this.ductJointData = info.DuctJointData.Clone();
                }
                else
                {
                    this.ductJointData = null;
                }
                this.changeShapeType = info.ChangeShapeType;
                this.changeShapePath = info.ChangeShapePath;
                this.changeSubsetID = info.ChangeSubsetID;
                ChainedItems items = new ChainedItems();
                this.changeChainedItems = items;
                items.Copy(info.ChangeChainedItems);
                System.GC.KeepAlive(this);
            }
        }

        #endregion

        #region 配管作成のキャンセル前に戻す

        /// <summary>
        /// 配管作成のキャンセル情報を保存する.
        /// </summary>
        private void BackupCancelInfo()
        {
            // Stores the state at the start of a creation: container, base point and vector,
            // connection, text and plane view. Unlike the type-change backup, nothing here is
            // cloned.
            this.backupCancelInfo.Container = container;
            this.backupCancelInfo.BasePoint = basePoint;
            this.backupCancelInfo.BaseVector = baseVector;

            this.backupCancelInfo.ConnectID = this.connectID;
            this.backupCancelInfo.ConnectNo = this.connectNo;
            this.backupCancelInfo.TextEntity = this.textEntity;
            this.backupCancelInfo.TextFlag = this.textFlag;
            this.backupCancelInfo.PlaneView = this.planeView;

            this.backupCancelInfo.Enabled = true;
        }

        /// <summary>
        /// 配管作成のキャンセル情報を復帰する.
        /// </summary>
        /// <param name="restorePlaneView">TRUE =>視点ファイルの状態を復帰する.</param>
        private void RestoreCancelInfo(bool restorePlaneView)
        {
            // Puts back the fields saved by BackupCancelInfo and then clears Enabled.
            PipingCreateCancelInfo info = this.backupCancelInfo;
            this.container = info.Container;
            this.basePoint = info.BasePoint;
            this.baseVector = info.BaseVector;

            info = this.backupCancelInfo;
            this.connectID = info.ConnectID;
            this.connectNo = info.ConnectNo;
            this.textEntity = info.TextEntity;
            this.textFlag = info.TextFlag;
            // The plane view is restored only on request; passing false restores everything else
            // and keeps the current view.
            if (restorePlaneView)
                this.planeView = info.PlaneView;
            info.Enabled = false;
        }
        /// <summary>
        /// 配管作成のキャンセル情報を復帰する.
        /// </summary>
        private void RestoreCancelInfo()
        {
            // Restores the plane view as well.
            RestoreCancelInfo(true);
        }

        #endregion
        #region 勾配設定、サブセット、配管につける保温付ダクトのサブセット保存

        /// <summary>
        /// 配管設定の勾配キーを取得する.
        /// </summary>
        private string GetKeyOfSlope()
        {
            // 配管
            uint layerID;
            // The layer part of the key is 0 for Diameter, FlexDuctShapeSaddle and kinds 21..29,
            // so those kinds share one slope setting across layers; other kinds are keyed per
            // layer. Example: kind 5 on layer 12 gives "PipingCreate.Slope.5_12", and kind 23 on
            // any layer gives "PipingCreate.Slope.23_0".
            switch (this.defPipeKind)
            {
                case (int)PipingSpecificationType.Diameter://スパイラル
                case (int)PipingSpecificationType.FlexDuctShapeSaddle:
                    layerID = 0;
                    break;
                default:
                    if (this.defPipeKind <= 20
                        || this.defPipeKind >= 30)
                        layerID = GetSelectedLayerID();
                    else
                        layerID = 0;
                    break;
            }
            string key = string.Format(CultureInfo.CurrentCulture, "PipingCreate.Slope.{0}_{1}", this.defPipeKind, layerID);
            System.GC.KeepAlive(this);
            return key;
        }

        /// <summary>
        /// レイヤ配管設定の勾配キーを取得する.
        /// </summary>
        private string GetKeyOfSlopeLayer()
        {
            // Follows the same kind rules as GetKeyOfSlope but keys by layer name. When no layer
            // applies, or the ID finds no layer, the shared "PipingCreate.Slope.Etc" key is used.
            ValleLia.Drawing.Layer layer;
            // 配管
            switch (this.defPipeKind)
            {
                case (int)PipingSpecificationType.Diameter://スパイラル
                case (int)PipingSpecificationType.FlexDuctShapeSaddle:
                    layer = null;
                    break;
                default:
                    if (this.defPipeKind <= 20
                        || this.defPipeKind >= 30)
                        layer = this.Layers.FindLayer(this.GetSelectedLayerID());
                    else
                        layer = null;
                    break;
            }
            if (layer != null)
            {
                string KeyFormat = "PipingCreate.Slope.{0}";
                string key = string.Format(CultureInfo.CurrentCulture, KeyFormat, layer.Name);
                System.GC.KeepAlive(this);
                return key;
            }
            System.GC.KeepAlive(this);
            return "PipingCreate.Slope.Etc";
        }

        /// <summary>
        /// 配管設定の勾配を保存.
        /// </summary>
        private void SaveSlope()
        {
            // The slope is saved only outside plan mode or in material mode 2 and up, and only
            // when the angle panel exists.
            if (!Application.PlanMode || this.materialMode >= 2)
            {
                if (angleSettingPanel != null)
                {
                    // The slope is written twice: once per kind and layer ID into the command
                    // parameters, and once per layer name into the application parameters. Each
                    // write has a ".Rev" partner holding the reverse flag.
                    string key = this.GetKeyOfSlope();
                    var parameters = this.Parameters;
                    PipingCreateAngleSettingPanel panel = this.angleSettingPanel;
                    parameters.set_String(key, panel.SlopeText);
                    key += ".Rev";
                    panel = this.angleSettingPanel;
                    parameters.set_Boolean(key, panel.SlopeReverse);

                    key = this.GetKeyOfSlopeLayer();
                    panel = this.angleSettingPanel;
                    Application.Parameters.set_String(key, panel.SlopeText);
                    key = key + ".Rev";
                    panel = this.angleSettingPanel;
                    Application.Parameters.set_Boolean(key, panel.SlopeReverse);
                }
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 配管設定の勾配を読込.
        /// </summary>
        private void LoadSlope()
        {
            if (!Application.PlanMode || this.materialMode >= 2)
            {
                if (angleSettingPanel != null)
                {
                    // Only the per-kind key from GetKeyOfSlope is read here. A missing key leaves
                    // the panel's current value, so the first use keeps the panel defaults.
                    string key = this.GetKeyOfSlope();
                    var parameters = this.Parameters;
                    if (parameters.ContainsKey(key))
                    { 
                        angleSettingPanel.SlopeText = parameters.get_String(key);
                    }
                    key += ".Rev";
                    if (parameters.ContainsKey(key))
                    {
                        angleSettingPanel.SlopeReverse = parameters.get_Boolean(key);
                    }
                }
                System.GC.KeepAlive(this);
            }
        }

        #endregion
        #region 配管設定の保温設定を保存

        /// <summary>
        /// 配管設定の保温キーを取得する.
        /// </summary>
        private string GetKeyOfInsulation()
        {
            // 配管
            uint layerID = GetSelectedLayerID();
            // Unlike the slope and subset keys, the insulation key always includes the selected
            // layer ID, whatever the kind. Example: kind 23 on layer 12 gives
            // "PipingCreate.Insulation.23_12".
            const string KeyFormat = "PipingCreate.Insulation.{0}_{1}";
            string key = string.Format(CultureInfo.CurrentCulture, KeyFormat, this.defPipeKind, layerID);
            System.GC.KeepAlive(this);
            return key;
        }

        /// <summary>
        /// 配管設定の保温を保存.
        /// </summary>
        private void SaveInsulation()
        {
            if (insulationAndFlowPanel != null)
            {
                string key = this.GetKeyOfInsulation();
                var parameters = this.Parameters;

                // 保温付ダクトのかかり方
                parameters.set_Boolean(key + ".Attach", insulationAndFlowPanel.InsulationAttach);
                // The four values share one base key and differ by suffix; LoadInsulation reads
                // the same suffixes.
                parameters.set_Boolean(key + ".IsAuto", insulationAndFlowPanel.IsAutoInsulation);
                parameters.set_Double(key + ".Thickness", insulationAndFlowPanel.InsulationThickness);
                parameters.set_Boolean(key + ".Display", insulationAndFlowPanel.InsulationDisplay);
                // After saving, the current panel values are also added to the panel's history.
                insulationAndFlowPanel.AddHistoryFromCurrent();
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 配管設定の保温を読込.
        /// </summary>
        private void LoadInsulation()
        {
            if (insulationAndFlowPanel != null)
            {
                string key = this.GetKeyOfInsulation();
                var parameters = this.Parameters;

                // 保温付ダクトのかかり方
                insulationAndFlowPanel.InsulationAttach = parameters.GetBoolean(key + ".Attach", false);
                insulationAndFlowPanel.IsAutoInsulation = parameters.GetBoolean(key + ".IsAuto", true);
                insulationAndFlowPanel.InsulationThickness = parameters.GetDouble(key + ".Thickness", 20d);
                insulationAndFlowPanel.InsulationDisplay = parameters.GetBoolean(key + ".Display", true);
                System.GC.KeepAlive(this);
            }
        }


        #endregion
        #region 配管設定のサブセットをセーブ

        /// <summary>
        /// 配管設定サブセットのキーを取得する.
        /// </summary>
        private string GetKeyOfPartsSubSetID()
        {
            // 配管
            uint layerID;
            // The layer part follows the same rule as GetKeyOfSlope, so Diameter,
            // FlexDuctShapeSaddle and kinds 21..29 share one subset setting across layers.
            switch (this.defPipeKind)
            {
                case (int)PipingSpecificationType.Diameter://スパイラル
                case (int)PipingSpecificationType.FlexDuctShapeSaddle:
                    layerID = 0;
                    break;
                default:
                    if (this.defPipeKind <= 20
                        || this.defPipeKind >= 30)
                        layerID = GetSelectedLayerID();
                    else
                        layerID = 0;
                    break;
            }
            // Plan mode uses its own prefix, so subsets chosen inside and outside plan mode are
            // kept apart for the same kind and layer.
            if (Application.PlanMode)
            {
                string key = string.Format(CultureInfo.CurrentCulture, "PipingCreate.PlanModePartsSubSetID.{0}_{1}", this.defPipeKind, layerID);
                System.GC.KeepAlive(this);
                return key;
            }
            string KeyFormat = "PipingCreate.PartsSubSetID.{0}_{1}";
            {
                string key = string.Format(CultureInfo.CurrentCulture, KeyFormat, this.defPipeKind, layerID);
                System.GC.KeepAlive(this);
                return key;
            }
        }

        /// <summary>
        /// 配管設定のサブセットを保存.
        /// </summary>
        private void SavePartsSubSetID()
        {
            PartsSubSet partsSubSet;

            // The panel's current subset is saved only if it exists and passes the filter for the
            // material mode; every rejected case returns without writing.
            uint partsSubSetID = this.panel.PartsSubSetID;
            partsSubSet = FindEntity(partsSubSetID) as PartsSubSet;
            if (partsSubSet != null)
            {
                // フィルター
                switch (this.materialMode)
                {
                    // In PIPE mode outside plan mode, any subset is saved. In plan mode both the
                    // layer's purpose and the subset must be refrigerant pipe.
                    case (int)PipingSpecificationSetting.PIPE:
                        if (Application.PlanMode)   // 通常配管のオプション
                        {
                            Purpose purpose = this.GetPurposeEntityOfLayer();
                            if (purpose == null || !purpose.IsRefrigerantPipe() || !partsSubSet.IsRefrigerantPipe())
                                return;
                        }
                        break;
                    case (int)PipingSpecificationSetting.Material:
                        // Material mode saves nothing in plan mode; outside it, the subset must
                        // fit the default kind.
                        if (! Application.PlanMode)   // ダクトのオプション
                        {
                            switch (this.defPipeKind)
                            {
                                case (int)PipingSpecificationType.Width:    //矩形
                                case 25: //ダンボール
                                    if (!partsSubSet.IsRectDuct()
                                        && !partsSubSet.IsRectCardboardDuct())
                                    {
                                        return;
                                    }
                                    break;
                                case (int)PipingSpecificationType.Diameter://スパイラル
                                    if (!partsSubSet.IsSpiraDuct()
                                        && ! partsSubSet.IsPipeDuct()
                                        && ! partsSubSet.IsPolygonCardboardDuct())  // パイプは矩形化できないため許容とする
                                    {
                                        return;
                                    }
                                    break;
                                case (int)PipingSpecificationType.FlexDuctShapeSaddle:          //フレキシブル
                                    if (!partsSubSet.IsShapeFlexible())  // パイプを除く
                                    {
                                        return;
                                    }
                                    break;
                                default:    //保温付
                                    // Kinds outside 21..29 that no case above matched are never
                                    // saved in Material mode.
                                    if (this.defPipeKind <= 20
                                        || this.defPipeKind >= 30)
                                    {
                                        return;
                                    }
                                    else
                                    {
                                        switch (this.defPipeKind)
                                        {
                                            // Kinds 21..29 other than 22 and 25 accept spiral,
                                            // pipe, flexible, circle or polygon cardboard subsets;
                                            // kind 22 accepts only spiral or flexible.
                                            default:// 保温付スパイラル
                                            {
                                                if (!partsSubSet.IsSpiraDuct()
                                                    && !partsSubSet.IsPipeDuct()
                                                    && !partsSubSet.IsShapeFlexible()
                                                    && !partsSubSet.IsCircleDuct()
                                                    && ! partsSubSet.IsPolygonCardboardDuct())
                                                {
                                                    return;
                                                }
                                                break;
                                            }
                                            case 22://保温付ダクト/フレキシブル.
                                                if (!partsSubSet.IsSpiraDuct()
                                                    && !partsSubSet.IsShapeFlexible())
                                                {
                                                    return;
                                                }
                                                break;
                                        }
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            return;
                        }
                        break;
                    // Modes 2, 5 and 6 save any existing subset without checks; any other mode
                    // saves nothing.
                    case 2:
                    case 5:
                    case 6:
                        break;
                    default:
                        return;
                }
                // Stored under the key from GetKeyOfPartsSubSetID, which is the key
                // LoadPartsSubSetID reads back.
                this.Parameters.set_UInt32(this.GetKeyOfPartsSubSetID(), partsSubSetID);
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管設定のサブセットを読込.
        /// </summary>
        private uint LoadPartsSubSetID()
        {
            // 0 is the default when nothing has been stored for this key.
            uint partsSubSetID = this.Parameters.GetUInt32(this.GetKeyOfPartsSubSetID(), 0);
            if (partsSubSetID == 0 || FindEntity(partsSubSetID) == null)
            {
                // A missing or stale ID is replaced by a database search for the kinds listed and
                // for 21..29. Any other kind keeps the raw value, stale IDs included, and
                // GetPartsSubSetID deals with it. Example: kind 24 with nothing stored gives
                // GetSubsetPolygonCardboardDuct's result.
                switch (this.defPipeKind)
                {
                    case (int)PipingSpecificationType.Diameter://スパイラル
                    case 22:
                        partsSubSetID = GetSubsetSpiralDuct();
                        break;
                    case (int)PipingSpecificationType.FlexDuctShapeSaddle://フレキシブルダクト
                        partsSubSetID = GetSubsetFlexDuct();
                        break;
                    case 24://ダンボール多角形
                        partsSubSetID = GetSubsetPolygonCardboardDuct();
                        break;
                    case 25://ダンボール四角
                        partsSubSetID = GetSubsetRectCardboardDuct();
                        break;
                    default:
                        if (this.defPipeKind > 20
                            && this.defPipeKind < 30)
                        {
                            // 保温付スパイラル、保温付フレキシブル
                            partsSubSetID = GetSubsetFlexDuct();
                        }
                        break;
                }
            }
            System.GC.KeepAlive(this);
            return partsSubSetID;
        }

        #endregion
        #region 配管設定のタイプと形状情報をセーブ

        /// <summary>
        /// 配管設定のタイプと形状情報キーを取得する.
        /// </summary>
        /// <param name="partsSubSetID">サブセットID.</param>
        /// <param name="keyType">キー保存用のタイプ. 7個以内のスラッシュ区切りID.</param>
        /// <param name="keyPath">キー保存用の形状パス. パス区切りをスラッシュにした文字列.</param>
        private string GetKeyOfTypePath(uint partsSubSetID, string keyType, string keyPath)
        {
            PartsID id;

            // The layer ID is part of the key only for NotSelected; every other kind shares one
            // entry across layers.
            uint layerID;
            if (this.defPipeKind == (int)PipingSpecificationType.NotSelected)//配管
                layerID = GetSelectedLayerID();
            else
                layerID = 0;
            // Material modes below 2 key by layer, subset, type and path, with a separate prefix
            // in plan mode.
            if (this.materialMode < 2)
            {
                if (Application.PlanMode)
                {
                    // 配管
                    return string.Format(CultureInfo.CurrentCulture,
                                         "PipingCreate.PlanModeTypePath.{0}_{1}_{2}_{3}",
                                         layerID, partsSubSetID, keyType, keyPath);
                }
                // ダクト
                return string.Format(CultureInfo.CurrentCulture,
                                     "PipingCreate.TypePath.{0}_{1}_{2}_{3}",
                                     layerID, partsSubSetID, keyType, keyPath);
            }
            // From mode 2 up, the path is normalized to its language-specific folder ID. The key
            // then drops the layer and subset and uses pipeKind, so one fitting maps to one key
            // whatever the subset.
            id = new PartsID(keyPath);
            if (id != null && ! id.IsEmpty())
            {
                keyPath = id.GetPartsIDByLanguage().FolderFullID;
            }
            // For pipeKind 4..7, every type starting with "L" except "L-90" shares the "L" slot.
            // Example: pipeKind 5, type "L-45" and path P give "PipingCreate.TypePath.El_5_L_P",
            // while "L-90" gives "PipingCreate.TypePath.El_5_L-90_P".
            if (this.pipeKind > 3
                && this.pipeKind < 8
                && keyType != "L-90"
                && keyType.StartsWith("L"))  // Lで始まり
            {
                string key = string.Format(CultureInfo.CurrentCulture,
                                           "PipingCreate.TypePath.El_{0}_{1}_{2}", this.pipeKind, "L", keyPath);
                System.GC.KeepAlive(this);
                return key;
            }
            // 平面配管を作成
            return string.Format(CultureInfo.CurrentCulture,
                                 "PipingCreate.TypePath.El_{0}_{1}_{2}", this.pipeKind, keyType, keyPath);
        }

        /// <summary>
        /// 配管設定のタイプと形状情報のパスを保存.
        /// </summary>
        /// <param name="partsSubSetID">サブセットID.</param>
        /// <param name="keyType">キー保存用のタイプ. 7個以内のスラッシュ区切りID.</param>
        /// <param name="keyPath">キー保存用の形状パス. パス区切りをスラッシュにした文字列.</param>
        /// <param name="shapeType">形状種類.</param>
        /// <param name="shapePath">形状のパス.</param>
        /// <param name="data">3Dのダクト継手設定.</param>
        private void SaveTypePath(uint partsSubSetID, string keyType, string keyPath, string shapeType, string shapePath, SettingsProvider data)
        {
            string savePath;

            // In plan-mode PIPE, only L types are saved, all under the one key built from subset
            // 0, type "L" and an empty path; other types are dropped without writing.
            if (Application.PlanMode)
            {
                if (this.materialMode == (int)PipingSpecificationSetting.PIPE)
                {
                    if (keyType.StartsWith("L"))
                    {
                        // 配管のエルを使う
                        savePath = this.GetKeyOfTypePath(0, "L", "");
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    savePath = this.GetKeyOfTypePath(partsSubSetID, keyType, keyPath);
                }
            }
            else
            {
                savePath = this.GetKeyOfTypePath(partsSubSetID, keyType, keyPath);
            }

            // The value is laid out as shapeType|shapePath, followed by key|value pairs from data.
            // Example: type "L-45", path "A/B" and data {CapPath: "C"} give "L-45|A/B|CapPath|C".
            // Keys and values must not contain '|', since LoadTypePath splits on it.
            string value = null;
            if (!String.IsNullOrEmpty(shapePath))
            {
                value = shapeType + "|" + shapePath;
                if (data != null && data.Count > 0)
                {
                    foreach (string key in data.Keys)
                    {
                        const string NullString = "";
                        const string Splitter = "|";
                        value += Splitter + key + Splitter
                            + data.GetString(key, NullString);
                    }
                }
            }
            // An empty shape path stores nothing and removes any earlier entry, so a later load
            // returns empty type and path.
            if (!String.IsNullOrEmpty(value))
            {
                // Mode 2 and up store in the application parameters and lower modes in the command
                // parameters; LoadTypePath reads from the same store by the same rule.
                if (this.materialMode >= 2)
                {
                    Application.Parameters.set_String(savePath, value);
                }
                else
                {
                    this.Parameters.set_String(savePath, value);
                }
            }
            else
            {
                if (this.materialMode >= 2)
                {
                    Application.Parameters.Remove(savePath);
                }
                else
                {
                    this.Parameters.Remove(savePath);
                }
            }
            if (this.materialMode >= 2)
            {
                // For mode 2 and up, L types are also passed to SetDataTypePath after the save.
                if (keyType.StartsWith("L"))
                {
                    this.SetDataTypePath(shapeType, shapePath, data);
                }
            }
        }

        /// <summary>
        /// 配管設定のタイプと形状情報のパスを読込.
        /// </summary>
        /// <param name="partsSubSetID">サブセットID.</param>
        /// <param name="keyType">キー保存用のタイプ. 7個以内のスラッシュ区切りID.</param>
        /// <param name="keyPath">キー保存用の形状パス. パス区切りをスラッシュにした文字列.</param>
        /// <param name="shapeType">形状種類.</param>
        /// <param name="shapePath">形状のパス.</param>
        /// <param name="data">3Dのダクト継手設定.</param>
        private void LoadTypePath(uint partsSubSetID, string keyType, string keyPath,
            ref string shapeType, ref string shapePath, SettingsProvider data)
        {
            string savePath;

            // Key choice mirrors SaveTypePath, plus a plan-mode Material case that reads only when
            // the layer's purpose has JointMarkSubSet "スパイラル". In that case when the purpose does
            // not match, and for non-L types in plan-mode PIPE, type and path come back empty.
            if (Application.PlanMode)
            {
                if (this.materialMode >= 2)    // PIPE、Material以外
                {
                    savePath = this.GetKeyOfTypePath(partsSubSetID, keyType, keyPath);
                }
                else if (this.materialMode == (int)PipingSpecificationSetting.PIPE)
                { 
                    if (!String.IsNullOrEmpty(keyType) && keyType.StartsWith("L"))        // パイプ
                    {
                        savePath = this.GetKeyOfTypePath(0, "L", "");
                    }
                    else
                    {
                        shapeType = "";
                        shapePath = "";
                        return;
                    }
                }
                else
                {
                    Purpose purpose = this.GetPurposeEntityOfLayer();
                    if (purpose != null && purpose.JointMarkSubSet == "スパイラル")
                    {
                        savePath = this.GetKeyOfTypePath(partsSubSetID, keyType, keyPath);
                    }
                    else
                    {
                        shapeType = "";
                        shapePath = "";
                        return;
                    }
                }
            }
            else
            {
                savePath = this.GetKeyOfTypePath(partsSubSetID, keyType, keyPath);
            }

            string value;
            if (this.materialMode >= 2)
            {
                const string nullString = "";
                value = Application.Parameters.GetString(savePath, nullString);
            }
            else
            { 
                const string nullString = "";
                value = this.Parameters.GetString(savePath, nullString);
            }

            // A value without '|' gives fewer than two fields and is handled as no setting.
            string[] values = null;
            if (!String.IsNullOrEmpty(value))
            {
                char[] splitter = { '|' };
                values = value.Split(splitter);
            }

            if (values != null && values.Length > 1)
            {
                shapeType = values[0];
                shapePath = values[1];

                if (data != null)
                {
                    // Pairs start at index 2: n=3 writes data[values[2]] = values[3], and n=5
                    // writes data[values[4]] = values[5]. An unpaired trailing key is skipped, and
                    // entries already in data but absent from the value stay.
                    for (int n = 3; n < values.Length; n += 2)
                        data[values[n - 1]] = values[n];
                }
                if (this.materialMode >= 2)
                {
                    // The stored, language-normalized path is converted back to the language of
                    // the subset's first joint; a missing subset or one without joints leaves the
                    // path as stored.
                    PartsID id = new PartsID(shapePath);
                    PartsSubSet subSet = this.FindEntity(partsSubSetID) as PartsSubSet;
                    if (subSet != null && subSet.Joints.Count > 0 && id != null && ! id.IsEmpty())
                    {
                        id = this.PartsIDToLanguage(id, subSet.Joints[0].Language);
                        shapePath = id.FolderFullID;
                    }
                }

                // In plan-mode PIPE, a stored T type is rebuilt from the current context. The type
                // becomes keyType with each L changed to T, and the path and cap come from the
                // subset's cleanout path. A stored type not starting with T is returned as loaded.
                if (Application.PlanMode && this.materialMode == (int)PipingSpecificationSetting.PIPE)
                { // 平面ビューの継手設定では縦設定のT状T02に固定する
                    if (shapeType.StartsWith("T"))
                    {
                        string sl = shapeType.Replace("T", "L");
                        if (!Application.PlanMode 
                            && ! string.IsNullOrEmpty(keyType) 
                            && sl == keyType)  // L継手との組み合わせは固定
                        {
                            // L継手と一緒なら採用する
                            System.GC.KeepAlive(this);
                            return;
                        }
                        PartsSubSet subset = this.FindEntity(partsSubSetID) as PartsSubSet;

                        string jointwithcleanoutpath;
                        // Without a subset no cleanout path can be built, so type and path are
                        // cleared.
                        if (subset == null)
                        {
                            shapeType = "";
                            shapePath = "";
                            return;
                        }
                        else
                        {
                            ChainedItems items = this.changeChainedItems;
                            // The cleanout path is built from the document's size table, the
                            // requested type, the current chained items and the subset.
                            jointwithcleanoutpath = Container.GetJointwithCleanoutPath(
                                ValleLia.Entities.FacilityItems.Size.GetSizeTable(this.DocumentSettings), keyType, items, subset, subset.Database);
                        }
                        string path;
                        string path1, path2, path3;
                        path = null;
                        path1 = null;
                        path2 = null;
                        path3 = null;
                        // SplitCapPath fills the main path and up to three parts; the main path
                        // becomes the shape path and the first part becomes the cap.
                        PartsSubSet.SplitCapPath(jointwithcleanoutpath, ref path, ref path1, ref path2, ref path3);

                        // Without a loaded shape path or a first cap part there is nothing to
                        // rebuild from, so both are cleared.
                        if (String.IsNullOrEmpty(shapePath) || String.IsNullOrEmpty(path1))
                        {
                            // Tといえんので固定で返すか、ここは継手の設定によって分岐となる。
                            shapeType = "";
                            shapePath = "";
                            return;
                        }
                        shapeType = keyType.Replace("L", "T");
                        shapePath = path;
                        if (data != null)
                        {
                            // When a second part exists, "+L-45" is appended to the cap path;
                            // otherwise the first part is used alone.
                            if (!string.IsNullOrEmpty(path2))
                            {
                                // デフォルトキャップがついている場合にはそちらもセットする
                                string key = "CapPath";
                                data[key] = path1 + "+L-45";
                            }
                            else
                            { 
                                data["CapPath"] = path1;
                            }
                        }
                        System.GC.KeepAlive(this);
                        return;
                    }
                    System.GC.KeepAlive(this);
                    return;
                }
                System.GC.KeepAlive(this);
                return;
            }
            // Reached when nothing usable is stored, so the caller's ref values are reset to empty
            // instead of being left as they came in.
            shapeType = "";
            shapePath = "";
        }

        #endregion
    }
}
