/*
 * Runs one of three smoke exhaust area operations chosen by the fourth command word: the full
 * setting dialog, adding an area for one outlet, or renaming an area. OnInitialize parses the
 * mode, area ID, outlet key and dropdown bounds from the command strings. OnStart loads the
 * drawing's area setting into a field and lets the chosen mode edit it. It stores the setting,
 * with a container volume recalculation, only when the mode reports a change and the result
 * differs from the stored setting. Afterwards the simulation panel is pointed at the area picked
 * in the dialog, or otherwise back at the outlet key.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Forms;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Cad[排煙区画設定] (SmokeExhaustAreaSetting) Smoke extraction area setting
    /// </summary>
    public class SmokeExhaustAreaSetting : FacilityCommand
    {
        #region コマンド

        /// <summary>
        /// コマンドのモード
        /// </summary>
        private enum CommandMode
        {
            /// <summary>
            /// Unknown, or any value matching no case in OnStart, leaves isUpdated false, so the
            /// command cancels updates and ends.
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// 面積の設定
            /// </summary>
            AreaSetting = 1,

            /// <summary>
            /// 面積の新規作成
            /// </summary>
            AreaAdd = 2,

            /// <summary>
            /// 面積の編集
            /// </summary>
            AreaEdit = 3,
        }
        #endregion コマンド

        #region コマンド初期化

        SelectEntity cmdSelectEntity = null;
        CommandMode commandMode = CommandMode.Unknown;
        /// <summary>
        /// Area ID from args[1], 0 when absent; AreaEdit requires it, AreaAdd takes its floor and
        /// name from it, and OnStart compares it with the dialog's choice.
        /// </summary>
        uint cmdSelectedAreaId = 0;
        /// <summary>
        /// Outlet key from args[2]; AreaAdd assigns the new area to it and OnStart reselects it in
        /// the simulation panel.
        /// </summary>
        EntityKey cmdSelectDiffuserEntityKey = EntityKey.Empty;
        /// <summary>
        /// Rectangle from args[3] used to place the add and rename dialogs.
        /// </summary>
        System.Drawing.Rectangle cmdDropDownBounds = new System.Drawing.Rectangle();
        ValleLia.Tools.SmokeExhaustAreaSetting smokeExhaustAreaSetting = null;
        /// <summary>
        /// Area picked in the full setting dialog; only AreaSetting sets it, so the other modes
        /// leave it 0.
        /// </summary>
        uint outSelectionSmokeExhaustId = 0;

        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SmokeExhaustAreaSetting()
            : base()
        {
        }

        /// <summary>
        /// コマンド初期化(入力形式）
        /// </summary>
        /// <param name="cmd">コマンドラインから入力された文字列</param>
        /// <param name="args">同上</param>
        /// <returns>true/false=初期化成功/失敗</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // cmd[3] holds the mode, so fewer than four command words fail initialization.
            if (cmd.Length <= 3)
            {
                return false;
            }

            commandMode = StringConvert.ToEnum<CommandMode>(cmd[3]);


            // 編集対象の ID
            if (args.Length >= 2)
            {
                cmdSelectedAreaId = StringConvert.ToUInt32(args[1]);
            }
            

            // チェックボタンの ID
            if (args.Length >= 3)
            {
                // args[2] must hold at least two comma-separated numbers, taken as the two parts
                // of the outlet's EntityKey.
                uint[] ids = StringConvert.SplitToUInt32(args[2], ',');
                EntityKey key = new EntityKey(ids[0], ids[1]);
                cmdSelectDiffuserEntityKey = key;

            }

            // ドロップダウンリストの座標
            if (args.Length >= 4)
            {
                // args[3] holds X, Y, width and height in that order; for "10,20,200,24" the
                // rectangle starts at (10, 20) and is 200 by 24.
                int[] bounds = StringConvert.SplitToInt32(args[3], ',');
                cmdDropDownBounds.X = bounds[0];
                cmdDropDownBounds.Y = bounds[1];
                cmdDropDownBounds.Width = bounds[2];
                cmdDropDownBounds.Height = bounds[3];
            }

            return true;
        }

        /// <summary>
        /// コマンドの開始
        /// </summary>
        public override void OnStart()
        {
            // The setting entity is created when missing, so setting is non-null; the value from
            // Get goes into the field that the mode handlers edit and AreaSetting replaces.
            ValleLia.Entities.Facility.SmokeExhaustAreaSetting setting = FindEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
            if (setting == null)
            {
                setting = CreateEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
            }

            ValleLia.Tools.SmokeExhaustAreaSetting smokeExhaustAreaSetting = setting.Get();
            this.smokeExhaustAreaSetting = smokeExhaustAreaSetting;
            if (smokeExhaustAreaSetting == null)
            {
                CommandEnd();
                return;
            }

            bool isUpdated = false;
            switch (commandMode)
            {
                case CommandMode.AreaSetting:
                    isUpdated = AreaSetting();
                    break;

                case CommandMode.AreaAdd:
                    isUpdated = AreaAdd();
                    break;

                case CommandMode.AreaEdit:
                    isUpdated = AreaEdit();
                    break;
            }

            if (isUpdated)
            {
                // The setting entity is looked up again and compared with the edited object: an
                // identical setting cancels the pending updates, and only a different one is
                // stored, followed by volume recalculation of containers that have nodes and then
                // the flush.
                setting = FindEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
                if (setting == null)
                {
                    setting = CreateEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
                }

                if (this.smokeExhaustAreaSetting.IsEquals(setting.Get()))
                {
                    CancelUpdateEntities();
                }
                else
                {
                    // 更新する
                    setting.Set(this.smokeExhaustAreaSetting);

                    // 再計算する
                    foreach (ValleLia.Entities.Facility.Container container in get_Entities(typeof(ValleLia.Entities.Facility.Container)))
                    {
                        if (container.Nodes != null)
                        {
                            Calc_UpdateVolumeData(1, container);
                        }
                    }

                    FlushUpdateEntities();
                }
            }
            else
            {
                CancelUpdateEntities();
            }

            // A dialog choice that differs from the area passed in is selected in the simulation
            // panel; otherwise, including when no choice was made, the outlet from args[2] is
            // selected again.
            uint id = outSelectionSmokeExhaustId;
            if (id != 0 && id != cmdSelectedAreaId)
            {
                SimulationPanel.SimulationSetSelectedSmokeExhaustAreaID(id, false);
            }
            else
            {
                SimulationPanel.SimulationSetSelectedDiffuserEntityKey(cmdSelectDiffuserEntityKey, false);
            }

            
            CommandEnd();
        }


        /// <summary>
        /// コマンドの終了
        /// </summary>
        public override void OnEnd()
        {
        }      
        #endregion コマンド初期化

        #region Area Setting

        /// <summary>
        /// 面積の設定
        /// </summary>
        /// <returns></returns>
        private bool AreaSetting()
        {
            // 排煙系名（面積）で吹出口を何個持ってるか
            Dictionary<string, int> severalDiffusersOfBase = null;

            // 排煙系毎の吹出口を何個持ってるか連想配列
            Dictionary<uint, Dictionary<string, int>> diffuserCounter = new Dictionary<uint, Dictionary<string, int>>();
            // Counts outlets by area ID and then by Appellation: two outlets named A and one named
            // B in area 3 give {3: {A: 2, B: 1}}, and outlets with no area are counted under ID 0.
            // Keys that resolve to no ISmokeExhaustDiffuser are skipped.
            ValleLia.Tools.EntityKeys entityKeys = Document.GetSmokeExhaustEdgeEntityKeys(false);
            foreach (ValleLia.Tools.EntityKey key in entityKeys)
            {
                DbEntity dbEntity = FindEntity(key) as DbEntity;
                if (dbEntity == null) { continue; }

                ISmokeExhaustDiffuser diffuser = dbEntity as ISmokeExhaustDiffuser;
                if (diffuser == null) { continue; }

                uint id = diffuser.SmokeExhaustAreaID;

                severalDiffusersOfBase = null;
                if (diffuserCounter.TryGetValue(id, out severalDiffusersOfBase) == false)
                {
                    severalDiffusersOfBase = new Dictionary<string, int>();
                    diffuserCounter[id] = severalDiffusersOfBase;
                }


                int count = -1;
                if (severalDiffusersOfBase.TryGetValue(dbEntity.Appellation, out count) == false)
                {
                    count = 0;
                }

                ++count;
                severalDiffusersOfBase[dbEntity.Appellation] = count;

            }

            uint editAreaId = cmdSelectedAreaId;
            // The dialog gets the working setting, the floor heights, the area to open with and
            // the counts.
            SmokeExhaustAreaSettingDialog dialog = new SmokeExhaustAreaSettingDialog(smokeExhaustAreaSetting, FloorHeightSetting, editAreaId, diffuserCounter);
            if (ModalDialog.Show(dialog, "Cmd.Drawing.SmokeExhaustAreaSettingDialog") != DialogResult.OK)
            {
                return false;
            }


            // ダイアログでのキャンセルに備えて、ダイアログで変更で変更した内容を反映させる
            foreach (ValleLia.Tools.EntityKey key in entityKeys)
            {
                // After OK, an outlet whose area is missing from the edited setting has its area
                // ID reset to 0, so none of these outlets keeps the ID of a removed area.
                ISmokeExhaustDiffuser diffuser = FindEntity(key) as ISmokeExhaustDiffuser;
                if (diffuser == null) { continue; }

                if (diffuser.SmokeExhaustAreaID != 0)
                {
                    if (dialog.EdittedSmokeExhaustAreaSetting.ContainsArea(diffuser.SmokeExhaustAreaID) == false)
                    {
                        diffuser.SmokeExhaustAreaID = 0;
                    }
                }
            }

            // The edited setting replaces the working one, and OnStart compares it with the stored
            // setting.
            smokeExhaustAreaSetting = dialog.EdittedSmokeExhaustAreaSetting;
            outSelectionSmokeExhaustId = dialog.SelectedSmokeExhaustAreaID;

            return true;
        }
        #endregion Area Setting

        #region Area Add

        /// <summary>
        /// 面積の新規登録
        /// </summary>
        /// <returns>true/false=作る/作らない</returns>
        private bool AreaAdd()
        {
            // 'Area add'
            SmokeExhaustAreaSettingAreaAddDialog dialog = new SmokeExhaustAreaSettingAreaAddDialog(smokeExhaustAreaSetting, FloorHeightSetting, true);
            // The dialog is placed from the dropdown bounds passed in args[3].
            dialog.CalcBounds(cmdDropDownBounds);

            // The outlet's floor is the default, but an existing area passed in args[1] overrides
            // it and supplies a proposed name from GetEnabledNewAreaName based on that area's
            // name.
            ValleLia.Entities.Entity entity = FindEntity(cmdSelectDiffuserEntityKey) as ValleLia.Entities.Entity;
            if (entity != null)
            {
                dialog.SelectedBaseFloorName = entity.BaseFloor;
            }


            ValleLia.Tools.SmokeExhaustArea area = smokeExhaustAreaSetting.get_Area(cmdSelectedAreaId);
            if (area != null)
            {
                dialog.SelectedBaseFloorName = area.BaseFloorName;

                ValleLia.Tools.SmokeExhaustAreaSetting setting = smokeExhaustAreaSetting;
                dialog.AreaName = setting.GetEnabledNewAreaName(area.BaseFloorName, area.Name);
            }


            if (ModalDialog.Show(dialog) != DialogResult.OK)
            {
                return false;
            }

            // The new area is added to the working setting, and the outlet, if its key resolves to
            // a Diffuser, is moved to it.
            ValleLia.Tools.SmokeExhaustArea newArea = smokeExhaustAreaSetting.AddArea(dialog.SelectedBaseFloorName, dialog.AreaName);

            ValleLia.Entities.Facility.Diffuser diffuser = FindEntity(cmdSelectDiffuserEntityKey) as ValleLia.Entities.Facility.Diffuser;
            if (diffuser != null)
            {
                diffuser.SmokeExhaustAreaID = newArea.ID;
            }

            return true;
        }
        #endregion Area Add

        #region Area Edit

        /// <summary>
        /// 面積の編集
        /// </summary>
        /// <returns>true/false=編集する場合/しない場合</returns>
        private bool AreaEdit()
        {
            string resultName = null;

            // Editing needs a nonzero area ID that exists in the working setting; otherwise
            // nothing changes.
            uint areaId = cmdSelectedAreaId;
            if (areaId == 0)
            {
                return false;
            }

            ValleLia.Tools.SmokeExhaustArea area = smokeExhaustAreaSetting.get_Area(areaId);
            if (area == null)
            {
                return false;
            }

            // Names of the other areas on the same floor are passed to the name dialog as existing
            // names; the edited area itself is left out.
            List<string> originalNames = new List<string>();
            foreach (ValleLia.Tools.SmokeExhaustArea curArea in smokeExhaustAreaSetting.GetAreasByBaseFloorName(area.BaseFloorName))
            {
                if (area.ID != curArea.ID)
                {
                    originalNames.Add(curArea.Name);
                }
            }

            resultName = null;
            string desc = "Area name";
            if (NameInputDialog.Show("Edit area", desc, area.Name, originalNames.ToArray(), cmdDropDownBounds, ref resultName) == DialogResult.OK)
            {
                // On OK only the name changes, and returning true makes OnStart compare and store
                // the setting.
                area.SetName(resultName);
                return true;
            }
            return false;
        }
        #endregion Area Edit
    }
}
