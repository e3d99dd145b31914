using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 高さ変更のコンテキストパネル: the command panel's dropper (height from an entity) and route
	/// divide buttons, and a copy of its facility mode panel that writes its changes back to the
	/// command's own mode panel (SelectFacilityModePanel.InitContextPanel).
	/// </summary>
	public class AdjustHeightContextPanel : ContextPanel
	{
		private const string RouteDivideButtonName = "flatButtonRouteDivide";

		private readonly SelectFacilityModePanel modePanel;

		public event EventHandler SpuitButtonClick;
		public event EventHandler RouteDivide;

		public AdjustHeightContextPanel(AdjustHeightPanel panel, SelectFacilityModePanel fModePanel)
		{
			this.AddButton("要素から高さを取得", "Dropper", "spuitButton", true, panel.IsSpuitEntityHeight,
				(s, e) => this.SpuitButtonClick?.Invoke(this, e));
			this.AddButton("ルートを分割して移動", "", RouteDivideButtonName, panel.EnableFlatButtonRouteDivide, false,
				(s, e) => this.RouteDivide?.Invoke(this, e));
			if (fModePanel != null)
			{
				this.AddSeparator();
				this.modePanel = new SelectFacilityModePanel(true);
				this.modePanel.InitContextPanel(fModePanel);
				this.AddControl(this.modePanel);
			}
		}

		/// <summary>
		/// The route divide button's enabled state (as the command panel's).
		/// </summary>
		public bool EnableFlatButtonRouteDivide
		{
			get
			{
				Control[] found = this.Controls.Find(RouteDivideButtonName, false);
				return found.Length > 0 && found[0].Enabled;
			}
			set
			{
				foreach (Control control in this.Controls.Find(RouteDivideButtonName, false))
				{
					control.Enabled = value;
				}
			}
		}
	}
}
