/*
 * Edits the list of areas adjacent to one smoke exhaust area through a drop-down panel, optionally
 * filling an entry by clicking a diffuser (smoke outlet) in the drawing. OnInitialize reads the
 * area id, a diffuser entity key and the drop-down bounds from args. OnStart loads the stored
 * setting entity's data and opens the drop-down. Closing the drop-down stores any change; it then
 * either ends the command or, on an Abort result, starts a pick whose result or cancellation
 * reopens the drop-down. The drop-down and the pick can therefore alternate until the drop-down
 * closes with no pick in progress.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Facility
{
    // 排煙区画/排煙区画の隣接区画の設定
    public class SmokeExhaustAreaAdjacentSetting : Command
    {
        // 対象オブジェクトの選択
        private SelectEntity cmdSelectEntity;
        // 編集対象の排煙区画ID
        private uint cmdSelectedAreaId;
        // 編集対象のｴﾝﾄﾘｰｷー
        private EntityKey cmdSelectDiffuserEntityKey;
        // ﾄﾞﾛｯﾌﾟﾀﾞｳﾝﾒﾆｭｰの描画範囲
        private Rectangle cmdDropDownBounds;
        // 排煙区画設定
        private ValleLia.Tools.SmokeExhaustAreaSetting smokeExhaustAreaSetting;
        // 編集対象の隣接区画のｲﾝﾃﾞｯｸｽ
        private int selectedAdjacentAreaIndexForSpuit;


        // コンストラクタ
        public SmokeExhaustAreaAdjacentSetting()
        {
        }

        // コマンド開始時処理
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // 0         1            2                         3
            // { "d", "排煙区画", "選択区画ID", "区画追加ﾃｰﾌﾞﾙのエントリーキー", "選択されたIDのドロップダウンの描画範囲" }
            if (args.Length >= 2)
            {
                // Each argument is read only if present; a missing one leaves its field unset.
                cmdSelectedAreaId = StringConvert.ToUInt32(args[1]);
            }
            if (args.Length >= 3)
            {
                // The key is two comma-separated unsigned integers, and only the first two values
                // are used; for example "3,7" gives EntityKey(3, 7).
                uint[] id = StringConvert.SplitToUInt32(args[2], ',');
                EntityKey key = new EntityKey(id[0], id[1]);
                cmdSelectDiffuserEntityKey = key;
            }
            if (args.Length >= 4)
            {
                // Bounds are X, Y, Width and Height in that order; "10,20,200,150" gives a 200 by
                // 150 rectangle at (10,20).
                int[] rectangle = StringConvert.SplitToInt32(args[3], ',');

                cmdDropDownBounds.X = rectangle[0];
                cmdDropDownBounds.Y = rectangle[1];
                cmdDropDownBounds.Width = rectangle[2];
                cmdDropDownBounds.Height = rectangle[3];
            }

            // Initialization never fails, even with no arguments.
            return true;
        }

        // コマンド開始
        public override void OnStart()
        {
            // 排煙区画設定を取得する
            ValleLia.Entities.Facility.SmokeExhaustAreaSetting setting = FindEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
            // If no setting entity exists yet, one is created so there is an entity to read from
            // and later write back to.
            if (setting == null)
            {
                setting = CreateEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
            }
            // The command works on the object returned by Get and compares it with the stored data
            // when the drop-down closes; if there is no data the command ends.
            ValleLia.Tools.SmokeExhaustAreaSetting smokeExhaustAreaSetting = setting.Get();
            if (smokeExhaustAreaSetting == null)
            {
                CommandEnd();
                return;
            }
            this.smokeExhaustAreaSetting = smokeExhaustAreaSetting;

            // Zero means no adjacent area is preselected in the drop-down.
            AdjacentAreaEdit(0);
        }

        // コマンド終了
        public override void OnEnd()
        {
        }

        // Spuit時に呼出される
        // Spuit要求時に呼びおこされる
        // keyは区別可能なもので戻り値をbool値のみで返却する場合に使用する
        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            Diffuser diffuser = entity as Diffuser;
            // 排煙口？
            if (diffuser == null)
            {
                // A diffuser qualifies only if it is on the same base floor as the edited area,
                // already belongs to an area other than the edited one, and that area is not yet
                // listed as adjacent. Example: editing area 4 with adjacent {5}, diffusers of area
                // 0, 4 or 5 are rejected, while one of area 6 on the same floor is accepted.
                return false;
            }
            // 排煙口は排出先の基準階の名称を持っているので、排煙区画と基準階で判断する
            if (diffuser.BaseFloor != this.smokeExhaustAreaSetting.get_Area(this.cmdSelectedAreaId).BaseFloorName)
            {
                return false;
            }
            // 排煙区画が未設定か？
            if (diffuser.SmokeExhaustAreaID == 0)
            {
                return false;
            }
            // 対象ダクトと排出区画IDが一致している？
            if (diffuser.SmokeExhaustAreaID == this.cmdSelectedAreaId)
            {
                return false;
            }
            // 隣接区画に登録している？
            if (this.smokeExhaustAreaSetting.get_Area(this.cmdSelectedAreaId).AdjacentAreaIDs.Contains(diffuser.SmokeExhaustAreaID))
            {
                return false;
            }
            return true;
        }

        // spuit終了場に呼出される
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            // 選択された排煙口
            Diffuser diffuser = (ValleLia.Entities.Facility.Diffuser)entity;

            // 隣接区画ＩＤ追加
            SmokeExhaustArea area = this.smokeExhaustAreaSetting.get_Area(this.cmdSelectedAreaId);
            // A new list is built and handed to the area through SetAdjacentAreas, and the stored
            // index chooses between replacing an entry and appending. Example: adjacent [5, 8]
            // with index 1 and a diffuser in area 12 gives [5, 12]; index 2 gives [5, 8, 12].
            List<uint> allowAreas = new List<uint>();
            allowAreas.AddRange(area.AdjacentAreaIDs);
            if (this.selectedAdjacentAreaIndexForSpuit < allowAreas.Count)
            {
                allowAreas[this.selectedAdjacentAreaIndexForSpuit] = diffuser.SmokeExhaustAreaID;
            }
            else
            {
                allowAreas.Add(diffuser.SmokeExhaustAreaID);
            }
            area.SetAdjacentAreas(allowAreas);

            // Reopens the drop-down with the picked area selected so the edit continues.
            AdjacentAreaEdit(diffuser.SmokeExhaustAreaID);
        }

        // spuit中止時に呼出される
        public override void OnCancelSpuitEntity(string key)
        {
            SmokeExhaustArea area = this.smokeExhaustAreaSetting.get_Area(this.cmdSelectedAreaId);
            List<uint> allowAreas = area.AdjacentAreaIDs;

            // On cancel the drop-down reopens on the entry the pick would have replaced, or with
            // nothing selected if the pick was for a new entry.
            int index = this.selectedAdjacentAreaIndexForSpuit;
            if (index < allowAreas.Count)
            {
                AdjacentAreaEdit(allowAreas[index]);
            }
            else
            {
                AdjacentAreaEdit(0);
            }
        }

        // 隣接区画Viewの編集開始
        private bool AdjacentAreaEdit(uint selectedAdjacentAreaId)
        {
            // ﾄﾞﾛｯﾌﾟﾀﾞｳﾝﾒﾆｭｰ生成
            SmokeExhaustAreaAdjacentSettingDropDown adjacentAreaViewDropDown = new SmokeExhaustAreaAdjacentSettingDropDown(
                SimulationPanel,
                this.smokeExhaustAreaSetting,
                this.cmdSelectDiffuserEntityKey,
                this.cmdSelectedAreaId,
                selectedAdjacentAreaId);
            // The drop-down places itself using the bounds passed in the arguments.
            adjacentAreaViewDropDown.CalcBounds(this.cmdDropDownBounds);

            // ﾄﾞﾛｯﾌﾟﾀﾞｳﾝﾒﾆｭｰ終了ｲﾍﾞﾝﾄ
            adjacentAreaViewDropDown.DropDownClosed += new EventHandler(AdjacentAreaEdit_DropDownClosed);

            // ﾄﾞﾛｯﾌﾟﾀﾞｳﾝﾒﾆｭｰ編集開始
            adjacentAreaViewDropDown.Show(SimulationPanel);

            return true;
        }

        // 隣接区画のドロップダウンを閉じるときに呼出されるイベント
        private void AdjacentAreaEdit_DropDownClosed(object sender, EventArgs e)
        {
            SmokeExhaustAreaAdjacentSettingDropDown roomAreaViewDropDown = sender as SmokeExhaustAreaAdjacentSettingDropDown;
            if (roomAreaViewDropDown == null)
            {
                return;
            }
            // Zero means there is no adjacent area to select in the panel afterwards.
            uint selectedAdjacentAreaId = 0;

            // 変更された排煙区画設定を取得
            this.smokeExhaustAreaSetting = roomAreaViewDropDown.GetUpdateSmokeExhaustAreaSetting();

            // adjacentAreaViewDropDown側から追加指示
            if (roomAreaViewDropDown.DialogResult == DialogResult.Retry)
            {
                // Retry asks for the chosen adjacent area to be selected in the panel once the
                // command ends.
                selectedAdjacentAreaId = roomAreaViewDropDown.SelectedAdjacentAreaID;
            }
            // adjacentAreaViewDropDown側からspuit指示
            else if (roomAreaViewDropDown.DialogResult == DialogResult.Abort)
            {
                // Abort requests a pick; the index records which adjacent entry the picked
                // diffuser's area will fill.
                this.selectedAdjacentAreaIndexForSpuit = roomAreaViewDropDown.SelectedAdjacentAreaIndex;

                string simulationPropertyName = "Dropper";
                StartSpuit(
                    simulationPropertyName,
                    "Select the smoke outlet to get the area.",
                    simulationPropertyName,
                    true);
            }

            // 排煙区画設定更新
            ValleLia.Entities.Facility.SmokeExhaustAreaSetting commandSetting = FindEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
            if (commandSetting == null)
            {
                commandSetting = CreateEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
            }
            // If the settings are unchanged, the pending updates are dropped. Otherwise the new
            // setting is stored, volume data is recomputed for every container that has nodes, the
            // updates are flushed and static pressure is recalculated.
            if (this.smokeExhaustAreaSetting.IsEquals(commandSetting.Get()))
            {
                CancelUpdateEntities();
            }
            else
            {
                commandSetting.Set(this.smokeExhaustAreaSetting);

                //  静圧計算  容積演算　を行なう
                foreach (Container container in get_Entities(typeof(Container)))
                {
                    if (container.Nodes != null)
                    {
                        Calc_UpdateVolumeData(1, container);
                    }
                }

                FlushUpdateEntities();

                Calc_UpdateStaticPressure();
            }

            // If a pick was just started, the command stays alive with the diffuser selected in
            // the panel, and the pick callbacks reopen the drop-down later.
            if (this.IsSpuiting())
            {
                // Spuit中は対象の排煙口を選択
                SimulationPanel.SimulationSetSelectedDiffuserEntityKey(this.cmdSelectDiffuserEntityKey, false);
            }
            else
            {
                // Spuitが終了したときに呼出される場合
                if (selectedAdjacentAreaId != 0)
                {
                    // Otherwise the command ends, selecting the adjacent area supplied by Retry if
                    // there is one and the original diffuser in every other case.
                    SimulationPanel.SimulationSetSelectedSmokeExhaustAreaID(selectedAdjacentAreaId, true);
                }
                else
                {
                    SimulationPanel.SimulationSetSelectedDiffuserEntityKey(this.cmdSelectDiffuserEntityKey, false);
                }

                CommandEnd();
            }
        }
    }
}
