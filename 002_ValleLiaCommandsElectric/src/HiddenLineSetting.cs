/*
 * Opens the wiring hidden-line settings dialog, owned by the main form, as soon as the command
 * starts. When the dialog returns OK the pending entity updates are flushed, and the command ends
 * right away in every case.
 */
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 電線隠線 設定機能提供します。
    /// </summary>
    public class HiddenLineSetting : ElectricCommand
    {
        //--- コンストラクタを行います。
        public HiddenLineSetting()
            : base()
		{
		}
		
		#region OnInitialize 初期設定を行います。
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {	
            return (true);
        }
        #endregion

		#region OnStart 開始を行います。
		public override void OnStart()
        {
            // Cancel or any result other than OK skips the flush but still reaches CommandEnd.
            if (WiringHiddenLineSettingConfigure(ValleLia.Application.MainForm) == DialogResult.OK)
            {
                this.FlushUpdateEntities();
            }

            this.CommandEnd();
		}
        #endregion

		#region OnEnd 終了を行います。
		public override void OnEnd()
		{
		}
		#endregion
	}
}
