/*
 * Shows and edits three support-width parameters of a SupportCommandArg: spare width, the pitch
 * flag and the pitch. AcquireParameters loads the values into the controls, using defaults of 50,
 * true and 50. UpdateParameters writes them back. Any user change raises ParamChanged.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 複数ルートを受ける支持の幅の設定：ルートの外側の余裕（SpareWidth）と、ルート間の
	/// ピッチを揃えるかどうか（IsPitch）とそのピッチ（Pitch）。支持の作成はこれらの値で支持を
	/// ルートに合わせます（FitSupportRouteSize）。部材選択ダイアログでは縦に並べ、コマンドバー
	/// では横に並べます。値を変えると ParamChanged を送ります。
	/// </summary>
	public class SupportCreateWidthPanel : UserControl
	{
		private readonly SupportCommandArg arg;
		private readonly ValueBox spareWidthValueBox = new ValueBox();
		private readonly CheckBox pitchCheckBox = new CheckBox();
		private readonly ValueBox pitchValueBox = new ValueBox();
		/// <summary>
		/// Set while AcquireParameters fills the controls, so loading values does not raise
		/// ParamChanged.
		/// </summary>
		private bool acquiring;

		public event EventHandler ParamChanged;

		public SupportCreateWidthPanel(SupportCommandArg arg, bool isDialog)
		{
			this.arg = arg;
			FlowLayoutPanel layout = new FlowLayoutPanel();
			layout.Dock = DockStyle.Fill;
			layout.FlowDirection = isDialog ? FlowDirection.TopDown : FlowDirection.LeftToRight;
			layout.WrapContents = false;
			layout.AutoSize = true;

			Label spareLabel = new Label();
			spareLabel.Text = "余裕幅";
			spareLabel.AutoSize = true;
			spareWidthValueBox.Width = 80;
			pitchCheckBox.Text = "ピッチ";
			pitchCheckBox.AutoSize = true;
			pitchValueBox.Width = 80;
			layout.Controls.Add(spareLabel);
			layout.Controls.Add(spareWidthValueBox);
			layout.Controls.Add(pitchCheckBox);
			layout.Controls.Add(pitchValueBox);
			this.Controls.Add(layout);
			this.AutoSize = true;
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			spareWidthValueBox.ValueChanged += new EventHandler(OnValueChanged);
			pitchValueBox.ValueChanged += new EventHandler(OnValueChanged);
			pitchCheckBox.CheckedChanged += new EventHandler(OnValueChanged);
		}

		/// <summary>
		/// パラメータを取得して表示に反映します（支持の作成が読む既定値と同じ既定値）。
		/// </summary>
		public void AcquireParameters()
		{
			acquiring = true;
			spareWidthValueBox.ValueDouble = arg.GetPartsParametersDouble("SpareWidth", 50);
			pitchCheckBox.Checked = arg.GetPartsParametersBoolean("IsPitch", true);
			pitchValueBox.ValueDouble = arg.GetPartsParametersDouble("Pitch", 50);
			// Set here as well, because CheckedChanged does not fire when the loaded value equals
			// the current one.
			pitchValueBox.Enabled = pitchCheckBox.Checked;
			acquiring = false;
		}

		/// <summary>
		/// 表示の値をパラメータに反映します。
		/// </summary>
		public void UpdateParameters()
		{
			// Writing back raises no ParamChanged; the caller decides when to call this.
			arg.SetPartsParameters("SpareWidth", spareWidthValueBox.ValueDouble);
			arg.SetPartsParameters("IsPitch", pitchCheckBox.Checked);
			arg.SetPartsParameters("Pitch", pitchValueBox.ValueDouble);
		}

		private void OnValueChanged(object sender, EventArgs e)
		{
			// The pitch box is enabled only while the check box is ticked, and this is updated on
			// every change, including during loading.
			pitchValueBox.Enabled = pitchCheckBox.Checked;
			if (!acquiring && ParamChanged != null)
				ParamChanged(this, EventArgs.Empty);
		}
	}
}
