/*
 * Restores and saves the CheX start-panel choices, which are the aggregate type and whether
 * external items are included, under CheX-specific keys.
 */
using System.Windows.Forms;
using Forms = System.Windows.Forms;
using static ValleLia.Application;
				
namespace ValleLia.Commands.Drawing
{
	public class CheXExportStartPanel : PropertyExportStartPanel
	{

		#region ' パラメータ取得・保管

		/// <summary>起動時に呼び出し</summary>
		public override void AcquireParameters()
		{
			// 情報の取得
			this.AggregateType = Parameters.GetEnum<AggregateTypes>("CmdPanel.Drawing.PropertyExportStartPanel.CheX" + ".AggregateType", Commands.Drawing.PropertyExportStartPanel.AggregateTypes.All);
			// A missing key yields AggregateTypes.All for the aggregate type and false for
			// external items.
			this.WithExternal = Parameters.GetBoolean("CmdPanel.Drawing.PropertyExportStartPanel.CheX" + ".WithExternal", false);
		}

		/// <summary>終了時に呼び出し</summary>
		public override void UpdateParameters()
		{
			// 情報の保存
			Parameters.SetValue<AggregateTypes>("CmdPanel.Drawing.PropertyExportStartPanel.CheX" + ".AggregateType", this.AggregateType);
			// These keys must match the ones read in AcquireParameters.
			Parameters.SetBoolean("CmdPanel.Drawing.PropertyExportStartPanel.CheX" + ".WithExternal", this.WithExternal);
		}
		#endregion
	}
}
