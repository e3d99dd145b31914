using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
	/// <summary>
	/// TestSharing
	/// </summary>
	public class TestSharing : Command
	{
		public TestSharingPanel panel;

		#region TestSharing() : 構築
		/// <summary>
		/// 構築
		/// </summary>
		public TestSharing()
		{

		}
		#endregion

		#region OnInitialize(cmd,args) : 初期化
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="cmd">コマンド文字列</param>
		/// <param name="args">文字列配列</param>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			panel = new TestSharingPanel();
			// The panel is created on every initialize and registered with 10 as the second
			// argument of AddPanel.
			this.AddPanel(panel, 10);
			return (true);
		}
		#endregion

		#region 実行サイクル

		#region OnStart() : 開始処理
		/// <summary>
		/// 開始処理
		/// </summary>
		public override void OnStart()
		{
			// Sets the normal values: messages shown and a sleep count of 1. The multi tests
			// restore these same values when they finish.
			SharingSettings.Debug_ShowMsg = true;
			SharingSettings.SleepNum = 1;
		}
		#endregion

		#region OnEnd() : 終了
		/// <summary>
		/// 終了
		/// </summary>
		public override void OnEnd()
		{
		}
		#endregion
		#endregion
	}
}
