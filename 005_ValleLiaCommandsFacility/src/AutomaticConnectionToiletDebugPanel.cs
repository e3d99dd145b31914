/*
 * Holds debug settings for connecting toilets automatically: an equipment angle tolerance, a
 * metal-fitting distance and three on/off switches. Each property reads and writes its control
 * directly. AcquireParameters loads the values from the application Parameters store and
 * UpdateParameters saves them under the same key strings, so the two must stay in step. Every edit
 * in any of the five controls is forwarded as PanelChanged with this panel as sender, so a host
 * can react or save without touching the controls.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Facility
{
	public partial class AutomaticConnectionToiletDebugPanel : UserControl
	{
		public AutomaticConnectionToiletDebugPanel()
		{
			// InitializeComponent must run first, because it creates the value boxes that the
			// preset lists below are added to and it wires the change handlers.
			InitializeComponent();

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// 角度制限
			this.tolerateEquipmentAngleValueBox.Items.Add("5");
			// These are preset choices only; the default of 25 used by AcquireParameters is not
			// among them and is set through ValueDouble instead.
			this.tolerateEquipmentAngleValueBox.Items.Add("10");
			this.tolerateEquipmentAngleValueBox.Items.Add("15");
			this.tolerateEquipmentAngleValueBox.Items.Add("20");
			this.tolerateEquipmentAngleValueBox.Items.Add("30");
			this.tolerateEquipmentAngleValueBox.Items.Add("45");

			// 金物追加
			this.adjustToMetalFittingDistanceValueBox.Items.Add("50");
			this.adjustToMetalFittingDistanceValueBox.Items.Add("100");
			this.adjustToMetalFittingDistanceValueBox.Items.Add("150");
			this.adjustToMetalFittingDistanceValueBox.Items.Add("200");
			this.adjustToMetalFittingDistanceValueBox.Items.Add("300");
			this.adjustToMetalFittingDistanceValueBox.Items.Add("500");
		}

		/// <summary>
		/// 値が変更された
		/// </summary>
		public event EventHandler PanelChanged;

		/// <summary>
		/// 機器傾き
		/// </summary>
		public double TolerateEquipmentAngle
		{
			// Returns the box's value as a double, matching the ValueType.Double set on it in the
			// designer.
			get => this.tolerateEquipmentAngleValueBox.ValueDouble;
			set => this.tolerateEquipmentAngleValueBox.ValueDouble = value;
		}
		
		/// <summary>
		/// 金物追加
		/// </summary>
		public double AdjustToMetalFittingDistance
		{
			get => this.adjustToMetalFittingDistanceValueBox.ValueDouble;
			set => this.adjustToMetalFittingDistanceValueBox.ValueDouble = value;
		}

		/// <summary>
		/// 主管への接続を有効にする
		/// </summary>
		public bool EnabledConnectToTrunkRoute
		{
			get => this.connectToTrunkRouteCheckBox.Checked;
			set => this.connectToTrunkRouteCheckBox.Checked = value;
		}

		/// <summary>
		/// グルーピング矩形を作成する
		/// </summary>
		public bool IsCreateGroupingRectangle
		{
			get => this.createGroupingRectangleCheckBox.Checked;
			set => this.createGroupingRectangleCheckBox.Checked = value;
		}

		/// <summary>
		/// 機器1つに対してトラッカーを作成する
		/// </summary>
		public bool IsCreateTrackersForOnlyOneEquipment
		{
			get => this.createTrackersForOnlyOneEquipmentCheckBox.Checked;
			set => this.createTrackersForOnlyOneEquipmentCheckBox.Checked = value;
		}

		/// <summary>
		/// 設定値の読み込み
		/// </summary>
		public void AcquireParameters()
		{
			// Each read supplies a default for a missing key: angle 25, distance 0, and all three
			// switches off. Setting a check box to a different state raises CheckedChanged, so
			// loading can raise PanelChanged.
			this.TolerateEquipmentAngle = Parameters.GetDouble("CmdPanel.Facility.AutomaticConnectionToiletDebugPanel.TolerateEquipmentAngle", 25);
			this.AdjustToMetalFittingDistance = Parameters.GetDouble("CmdPanel.Facility.AutomaticConnectionToiletDebugPanel.AdjustToMetalFittingDistance", 0);
			this.EnabledConnectToTrunkRoute = Parameters.GetBoolean("CmdPanel.Facility.AutomaticConnectionToiletDebugPanel.EnabledConnectToTrunkRoute", false);
			this.IsCreateGroupingRectangle = Parameters.GetBoolean("CmdPanel.Facility.AutomaticConnectionToiletDebugPanel.IsCreateGroupingRectangle", false);
			this.IsCreateTrackersForOnlyOneEquipment = Parameters.GetBoolean("CmdPanel.Facility.AutomaticConnectionToiletDebugPanel.IsCreateTrackersForOnlyOneEquipment", false);
		}

		/// <summary>
		/// 設定値の書き込み
		/// </summary>
		public void UpdateParameters()
		{
			// Writes under the same keys AcquireParameters reads, so a key renamed here must be
			// renamed there too, or the saved value will not be found.
			Parameters.set_Double("CmdPanel.Facility.AutomaticConnectionToiletDebugPanel.TolerateEquipmentAngle", this.TolerateEquipmentAngle);
			Parameters.set_Double("CmdPanel.Facility.AutomaticConnectionToiletDebugPanel.AdjustToMetalFittingDistance", this.AdjustToMetalFittingDistance);
			Parameters.set_Boolean("CmdPanel.Facility.AutomaticConnectionToiletDebugPanel.EnabledConnectToTrunkRoute", this.EnabledConnectToTrunkRoute);
			Parameters.set_Boolean("CmdPanel.Facility.AutomaticConnectionToiletDebugPanel.IsCreateGroupingRectangle", this.IsCreateGroupingRectangle);
			Parameters.set_Boolean("CmdPanel.Facility.AutomaticConnectionToiletDebugPanel.IsCreateTrackersForOnlyOneEquipment", this.IsCreateTrackersForOnlyOneEquipment);
		}

		/// <summary>
		/// Shared by all three check boxes; the control's sender is replaced by this panel, while
		/// the event args pass through unchanged.
		/// </summary>
		private void CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			PanelChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Shared by both value boxes and forwards changes the same way as the check box handler.
		/// </summary>
		private void ValueBox_ValueChanged(object sender, EventArgs e)
		{
			PanelChanged?.Invoke(this, e);
		}
	}
}
