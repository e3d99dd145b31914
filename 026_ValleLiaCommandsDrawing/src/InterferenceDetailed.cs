/*
 * Command that does all its work in OnStart: it takes the interferences selected in the
 * interference panel, calls SetAmountProc on each whose AmountEnable is false, then flushes the
 * updated entities to the view, requests a rubber-band redraw and ends itself. OnInitialize
 * accepts any arguments.
 */
using static ValleLia.Application;

using ValleLia.Entities.Drawing;

using ValleLia.Math;

using ValleLia.Shading;

using ValleLia.Tools;




namespace ValleLia.Commands.Drawing

{
    /// <summary>

    /// 干渉位置表示コマンド

    /// </summary>

    public class InterferenceDetailed : Command

    {

        /// <summary>

        /// コンストラクタ

        /// </summary>

        public InterferenceDetailed()

        {

        }



        /// <summary>

        /// 初期化

        /// </summary>

        /// <param name="cmd">コマンド</param>

        /// <param name="args">引数</param>

        /// <param name="selectEntity">選択要素</param>

        /// <returns>成否</returns>

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)

        {

            return true;

        }



        /// <summary>

        /// コマンド開始

        /// </summary>

        public override void OnStart()

        {

            this.OperationMessage = "干渉位置を表示します";



            uint[] ids = this.InterferencePanel.GetSelectIDInterference();

            for (int i = 0; i < ids.Length; i++)

            {

                uint id = ids[i];

                // IDs that no longer resolve to an Interference are skipped, so a stale panel
                // selection does not stop the loop.
                Interference interference = this.FindEntity(id) as Interference;

                if (interference == null) continue;

                // Interferences that already have AmountEnable set are left untouched, so running
                // the command again does not call SetAmountProc on them a second time.
                if (interference.AmountEnable == false)

                {

                    interference.SetAmountProc();

                }

            }



            // ビューへの反映

            base.FlushUpdateEntities();

            // ラバーバンド画面更新

            base.SetRedrawRubber();



            // コマンド終了

            base.CommandEnd();

        }



        /// <summary>

        /// コマンド終了

        /// </summary>

        public override void OnEnd()

        {

        }

    }

}
