/*
 * A Windows Forms user control for choosing the packing mode (purpose, input or none) with a
 * packing length, or the gasket mode (input or none) with a gasket length. The constructor shows
 * only one of the two groups, according to the panel mode. AcquireParameters loads saved values
 * from the application parameters and then sets the started flag. Only after that call do
 * radio-button and text changes raise PanelChanged. UpdateParameters writes the same four keys
 * back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using RadioButton = System.Windows.Forms.RadioButton;
namespace ValleLia.Commands.Facility
{
public class CutlengthMPanel3 : UserControl,ICommandChildPanel
{
	public event EventHandler PanelChanged;
	private Panel panel1;
	TextBoxWithUnit textBoxWithUnitPacking;
	TextBoxWithUnit textBoxWithUnitGasket;
	RadioButton radioButtonPurpose;
	RadioButton radioButtonInput;
	RadioButton radioButtonNone;
	HelpIcon helpIcon;
	FlatButton buttonOptionSetting;
	RadioButton radioButtonGasketNone;
	RadioButton radioButtonGasketInput;
	/// <summary>
	/// Gates every PanelChanged raise; it stays false until AcquireParameters finishes, so the
	/// values it loads raise no events.
	/// </summary>
	bool started=false;
	public CutlengthMPanel3(CutlengthM.PanelMode mode)
	{
		// If any step below throws, the finally block disposes the half-built control before the
		// exception propagates.
		bool constructed=false;
		try{
		InitializeComponent();
		ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		// Duct mode hides the packing controls; every other mode hides panel1, which holds the
		// gasket controls.
		if(mode == CutlengthM.PanelMode.Duct){
			this.Text="ガスケットの設定";
			PackingVisible =false;
		}else{
			this.Text="パッキンの設定";
			GasketVisible =false;
		}
		// Halves whatever width the resources applied.
		this.Width = this.Width / 2;
		constructed=true;
		}
		finally{
			if(!constructed)base.Dispose(true);
		}
	}
	/// <summary>
	/// 使用中のリソースをすべてクリーンアップします。
	/// </summary>
	private System.ComponentModel.IContainer components = null;
	[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool disposing)
	{
		// The finally block makes base.Dispose run even if components.Dispose throws.
		try {
		if (disposing)
		{
			if (components != null)
			{
				components.Dispose();
			}
		}
		}
		finally {
		base.Dispose(disposing);
		}
	}
	#region コンポーネント デザイナで生成されたコード

	/// <summary>
	/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
	/// コード エディタで変更しないでください。
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CutlengthMPanel3));
		this.textBoxWithUnitPacking = new ValleLia.Forms.Controls.TextBoxWithUnit();
		this.radioButtonPurpose = new System.Windows.Forms.RadioButton();
		this.radioButtonInput = new System.Windows.Forms.RadioButton();
		this.radioButtonNone = new System.Windows.Forms.RadioButton();
		this.helpIcon = new ValleLia.Forms.Controls.HelpIcon();
		this.buttonOptionSetting = new ValleLia.Forms.Controls.FlatButton();
		this.radioButtonGasketNone = new System.Windows.Forms.RadioButton();
		this.radioButtonGasketInput = new System.Windows.Forms.RadioButton();
		this.textBoxWithUnitGasket = new ValleLia.Forms.Controls.TextBoxWithUnit();
		this.panel1 = new System.Windows.Forms.Panel();
		this.panel1.SuspendLayout();
		this.SuspendLayout();
		// 
		// textBoxWithUnitPacking
		// 
		resources.ApplyResources(this.textBoxWithUnitPacking, "textBoxWithUnitPacking");
		this.textBoxWithUnitPacking.BoxOnly = true;
		this.textBoxWithUnitPacking.MaxLength = 23;
		this.textBoxWithUnitPacking.Name = "textBoxWithUnitPacking";
		this.textBoxWithUnitPacking.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
		this.textBoxWithUnitPacking.TextChanged += new System.EventHandler(this.textBoxWithUnitPacking_TextChanged);
		// 
		// radioButtonPurpose
		// 
		resources.ApplyResources(this.radioButtonPurpose, "radioButtonPurpose");
		this.radioButtonPurpose.Name = "radioButtonPurpose";
		this.radioButtonPurpose.TabStop = true;
		this.radioButtonPurpose.UseVisualStyleBackColor = true;
		this.radioButtonPurpose.CheckedChanged += new System.EventHandler(this.radioButtonPurpose_CheckedChanged);
		// 
		// radioButtonInput
		// 
		resources.ApplyResources(this.radioButtonInput, "radioButtonInput");
		this.radioButtonInput.Name = "radioButtonInput";
		this.radioButtonInput.TabStop = true;
		this.radioButtonInput.UseVisualStyleBackColor = true;
		this.radioButtonInput.CheckedChanged += new System.EventHandler(this.radioButtonInput_CheckedChanged);
		// 
		// radioButtonNone
		// 
		resources.ApplyResources(this.radioButtonNone, "radioButtonNone");
		this.radioButtonNone.Name = "radioButtonNone";
		this.radioButtonNone.TabStop = true;
		this.radioButtonNone.UseVisualStyleBackColor = true;
		this.radioButtonNone.CheckedChanged += new System.EventHandler(this.radioButtonNone_CheckedChanged);
		// 
		// helpIcon
		// 
		resources.ApplyResources(this.helpIcon, "helpIcon");
		this.helpIcon.Name = "helpIcon";
		this.helpIcon.PageName = "CutLengthMPanel3";
		// 
		// buttonOptionSetting
		// 
		resources.ApplyResources(this.buttonOptionSetting, "buttonOptionSetting");
		this.buttonOptionSetting.ButtonImageKey = "Main.LocalSettings";
		this.buttonOptionSetting.FlatStyle = false;
		this.buttonOptionSetting.Name = "buttonOptionSetting";
		this.buttonOptionSetting.ShowImage = true;
		this.buttonOptionSetting.ButtonClick += new System.EventHandler(this.buttonOptionSetting_Click);
		// 
		// radioButtonGasketNone
		// 
		resources.ApplyResources(this.radioButtonGasketNone, "radioButtonGasketNone");
		this.radioButtonGasketNone.Name = "radioButtonGasketNone";
		this.radioButtonGasketNone.TabStop = true;
		this.radioButtonGasketNone.UseVisualStyleBackColor = true;
		this.radioButtonGasketNone.CheckedChanged += new System.EventHandler(this.radioButtonGasketNone_CheckedChanged);
		// 
		// radioButtonGasketInput
		// 
		resources.ApplyResources(this.radioButtonGasketInput, "radioButtonGasketInput");
		this.radioButtonGasketInput.Name = "radioButtonGasketInput";
		this.radioButtonGasketInput.TabStop = true;
		this.radioButtonGasketInput.UseVisualStyleBackColor = true;
		this.radioButtonGasketInput.CheckedChanged += new System.EventHandler(this.radioButtonGasketInput_CheckedChanged);
		// 
		// textBoxWithUnitGasket
		// 
		resources.ApplyResources(this.textBoxWithUnitGasket, "textBoxWithUnitGasket");
		this.textBoxWithUnitGasket.BoxOnly = true;
		this.textBoxWithUnitGasket.MaxLength = 23;
		this.textBoxWithUnitGasket.Name = "textBoxWithUnitGasket";
		this.textBoxWithUnitGasket.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
		this.textBoxWithUnitGasket.ValueChanged += new System.EventHandler(this.textBoxWithUnitGasket_ValueChanged);
		// 
		// panel1
		// 
		resources.ApplyResources(this.panel1, "panel1");
		this.panel1.Controls.Add(this.radioButtonGasketInput);
		this.panel1.Controls.Add(this.textBoxWithUnitGasket);
		this.panel1.Controls.Add(this.radioButtonGasketNone);
		this.panel1.Name = "panel1";
		// 
		// CutlengthMPanel3
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.Controls.Add(this.panel1);
		this.Controls.Add(this.buttonOptionSetting);
		this.Controls.Add(this.helpIcon);
		this.Controls.Add(this.radioButtonNone);
		this.Controls.Add(this.radioButtonInput);
		this.Controls.Add(this.radioButtonPurpose);
		this.Controls.Add(this.textBoxWithUnitPacking);
		this.Name = "CutlengthMPanel3";
		this.panel1.ResumeLayout(false);
		this.panel1.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();
	}
	#endregion
	#region Property
	//長さ
	public double Length{
		get{
			return this.textBoxWithUnitPacking.ValueDouble;
		}
		set{
			this.textBoxWithUnitPacking.ValueDouble = value;
		}
	}
	public double GasketLength{
		get{
			return this.textBoxWithUnitGasket.ValueDouble;
		}
		set{
			this.textBoxWithUnitGasket.ValueDouble = value;
		}
	}
	public int PackingMode{
		get{
			// Returns 0 for purpose and 1 for input; otherwise it returns 2 as long as
			// radioButtonNone exists.
			if(PackingPurpose)return 0;
			if(PackingInput)return 1;
			if(radioButtonNone != null)return 2;
			return 0;
		}
		set{
			// All three buttons are cleared first, then exactly one is checked; unknown values
			// fall to default and select purpose, so 5 maps to 0.
			radioButtonPurpose.Checked = false;
			radioButtonInput.Checked = false;
			radioButtonNone.Checked = false;
			switch(value){
			default:
			case 0:
				radioButtonPurpose.Checked = true;
				break;
			case 1:
				radioButtonInput.Checked = true;
				break;
			case 2:
				radioButtonNone.Checked = true;
				break;
			}
		}
	}
	public int GasketMode{
		get{
			// The result is only ever 1 or 2: it is 1 unless the none button is checked, which
			// includes the case where neither button is checked.
			if(GasketInput)return 1;
			if(GasketNone ==false)return 1;
			return 2;
		}
		set{
			radioButtonGasketInput.Checked = false;
			radioButtonGasketNone.Checked = false;
			// Any value other than 1 selects none, so 0 maps to 2.
			switch(value){
			case 1:
				radioButtonGasketInput.Checked = true;
				break;
			default:
			case 2:
				radioButtonGasketNone.Checked = true;
				break;
			}
		}
	}
	//パッキン目的
	public bool PackingPurpose{
		get{
			return this.radioButtonPurpose.Checked;
		}
	}
	//パッキン入力
	public bool PackingInput{
		get{
			return this.radioButtonInput.Checked;
		}
	}
	//なし
	public bool PackingNone{
		get{
			return this.radioButtonNone.Checked;
		}
	}
	public bool GasketInput{
		get{
			return this.radioButtonGasketInput.Checked;
		}
	}
	public bool GasketNone{
		get{
			return this.radioButtonGasketNone.Checked;
		}
	}
	public bool PackingEnable{
		get{
			return this.radioButtonPurpose.Enabled;
		}
		set{
			this.radioButtonPurpose.Enabled = value;
			this.radioButtonInput.Enabled = value;
			this.radioButtonNone.Enabled = value;
			// The length box is enabled only while the input button is checked and the group is
			// enabled.
			this.textBoxWithUnitPacking.Enabled = ( radioButtonInput.Checked && value)?true:false;
			this.helpIcon.Enabled = value;
		}
	}
	public bool GasketEnable{
		get{
			return this.radioButtonGasketInput.Enabled;
		}
		set{
			this.radioButtonGasketInput.Enabled = value;
			this.radioButtonGasketNone.Enabled = value;
			// Mirrors the packing rule: the gasket box is enabled only while gasket input is
			// checked and the group is enabled.
			this.textBoxWithUnitGasket.Enabled = ( radioButtonGasketInput.Checked && value)?true:false;
		}
	}
	public bool PackingVisible{
		get{
			return this.radioButtonPurpose.Visible;
		}
		set{
			this.radioButtonPurpose.Visible = value;
			this.radioButtonInput.Visible = value;
			this.radioButtonNone.Visible = value;
			this.textBoxWithUnitPacking.Visible = value;
			this.helpIcon.Visible = value;
			this.buttonOptionSetting.Visible = value;
		}
	}
	public bool GasketVisible{
		get{
			return this.panel1.Visible;
		}
		set{
			this.panel1.Visible = value;
		}
	}
	#endregion
	#region パネル値の保存/取得
	/// <summary>
	/// The defaults are packing mode 0, packing width 3, gasket mode 2 and gasket width 5.
	/// </summary>
	public virtual void AcquireParameters()
	{
		string param;
		param = "CmdPanel.General.CutlengthMPanel3.PackingMode";
		this.PackingMode = ValleLia.Application.Parameters.GetInt32(param, 0);
		param = "CmdPanel.General.CutlengthMPanel3.PackingWidth";
		this.Length = ValleLia.Application.Parameters.GetDouble(param, 3);
		// Called directly because CheckedChanged fires only when Checked actually changes. This
		// call syncs the length box's enabled state with the loaded mode; started is still false,
		// so no event is raised.
		radioButtonInput_CheckedChanged(null,null);
		param = "CmdPanel.General.CutlengthMPanel3.GasketMode";
		this.GasketMode = ValleLia.Application.Parameters.GetInt32(param, 2);
		param = "CmdPanel.General.CutlengthMPanel3.GasketWidth";
		this.GasketLength = ValleLia.Application.Parameters.GetDouble(param, 5);
		// Same sync for the gasket length box.
		radioButtonGasketInput_CheckedChanged(null,null);
		// Set last, so that only user edits made after loading raise PanelChanged.
		started = true;
	}
	/// <summary>
	/// Writes to the same keys AcquireParameters reads, so a save followed by a load restores the
	/// panel.
	/// </summary>
	public virtual void UpdateParameters()
	{
		string param;
		param = "CmdPanel.General.CutlengthMPanel3.PackingMode";
		ValleLia.Application.Parameters.set_Int32(param, this.PackingMode);
		param = "CmdPanel.General.CutlengthMPanel3.PackingWidth";
		ValleLia.Application.Parameters.set_Double(param, this.Length);
		param = "CmdPanel.General.CutlengthMPanel3.GasketMode";
		ValleLia.Application.Parameters.set_Int32(param, this.GasketMode);
		param = "CmdPanel.General.CutlengthMPanel3.GasketWidth";
		ValleLia.Application.Parameters.set_Double(param, this.GasketLength);
	}
	#endregion
	#region コントロールイベント
	//入力テキストボックスが入力
	private void radioButtonInput_CheckedChanged(object sender, System.EventArgs e)
	{
		this.textBoxWithUnitPacking.Enabled = this.radioButtonInput.Checked;
		// Within a radio group, both the unchecked and the checked button raise CheckedChanged.
		// Acting only when Checked is true gives one PanelChanged per selection.
		if(started && this.radioButtonInput.Checked)this.PanelChanged?.Invoke(this,null);
	}

	private void radioButtonPurpose_CheckedChanged(object sender, System.EventArgs e)
	{
		if(started && this.radioButtonPurpose.Checked)this.PanelChanged?.Invoke(this,null);
		
	}

	private void radioButtonNone_CheckedChanged(object sender, System.EventArgs e)
	{
		if(started && this.radioButtonNone.Checked)this.PanelChanged?.Invoke(this,null);
	}
	/// <summary>
	/// Hooked to TextChanged, so this fires on each text edit; the gasket box instead uses
	/// ValueChanged.
	/// </summary>
	private void textBoxWithUnitPacking_TextChanged(object sender, System.EventArgs e)
	{
		if(started)this.PanelChanged?.Invoke(this,null);
	}
	private void buttonOptionSetting_Click(object sender, System.EventArgs e)
	{
		// Opens the application's option settings dialog at a fixed pair of category strings.
		ValleLia.Application.ShowOptionSettingsDialog("配管加工","パッキン");
	}
	private void radioButtonGasketInput_CheckedChanged(object sender, EventArgs e)
	{
		this.textBoxWithUnitGasket.Enabled = this.radioButtonGasketInput.Checked;
		if(started && this.radioButtonGasketInput.Checked)this.PanelChanged?.Invoke(this,null);
	}
	private void radioButtonGasketNone_CheckedChanged(object sender, EventArgs e)
	{
		if(started && this.radioButtonGasketNone.Checked)this.PanelChanged?.Invoke(this,null);
	}
	private void textBoxWithUnitGasket_ValueChanged(object sender, System.EventArgs e)
	{
		if(started)this.PanelChanged?.Invoke(this,null);
	}
	#endregion
}
}
