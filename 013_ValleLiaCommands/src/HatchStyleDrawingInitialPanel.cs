/*
 * A settings panel for a local settings dialog that edits hatch style, hatch pitch and line width.
 * The constructor fills the style list with names from the "Hatching" value list and the pitch box
 * with values from "HatchingPitch". ImportSettings reads the three values under one key prefix,
 * with 1 as the default, and ExportSettings writes them back under the same keys. Style index 0
 * disables the pitch and width controls, both on import and whenever the selection changes.
 */
using System;

using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using static ValleLia.Application;

namespace ValleLia.Commands
{
	/// <summary>
	/// HatchStyleDrawingInitialPanelクラスの概要の説明です。
	/// </summary>
	public class HatchStyleDrawingInitialPanel : System.Windows.Forms.UserControl, ILocalSettingsPanel
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private ValleLia.Forms.Controls.ValueBox valueBoxHatchStyleType;
		private ValleLia.Forms.Controls.ValueBox valueBoxHatchPitch;
		private ValleLia.Forms.Controls.WidthComboBox widthComboBox;
		private System.Windows.Forms.Label widthLabel;

		/// <summary> 必要なデザイナ変数です。</summary>
		private System.ComponentModel.Container components;
		private ILocalSettingsDialog parentDialog = null;
  
		public HatchStyleDrawingInitialPanel()
		{
			// The flag becomes true only after every step succeeds. If any step throws, the
			// finally block disposes the control before the exception propagates.
			bool success = false;
			try {
				InitializeComponent();
			
				Application.DpiHelper.SetupDefaultFont(this);

				ValueList hatchingValuelist;
				hatchingValuelist = Application.ValueLists["Hatching"];
				// If the named value list does not exist, the style list is left empty.
				if(hatchingValuelist!=null)valueBoxHatchStyleType.Items.AddRange(hatchingValuelist.GetNameArray());

				// ハッチングピッチ
				ValueList pitchValuelist;
				pitchValuelist = Application.ValueLists["HatchingPitch"];
				if(pitchValuelist!=null)valueBoxHatchPitch.Items.AddRange(pitchValuelist.GetValueArray());
				System.GC.KeepAlive(this);
				success = true;
			}
			finally {
				if (!success) base.Dispose(true);
			}
		}

		/// <summary> 使用されているリソースに後処理を実行します。</summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			// Child components are released only on an explicit dispose. The base dispose runs in
			// every case, and in a finally so it still runs if releasing the components throws.
			if( disposing )
			{
			try {
				if (this.components != null)
				{
    				components.Dispose();
				}
				System.GC.KeepAlive(this);
			}
			finally {
				base.Dispose( disposing );
			}
			}
			else base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
    		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HatchStyleDrawingInitialPanel));
    		this.groupBox1 = new System.Windows.Forms.GroupBox();
    		this.widthLabel = new System.Windows.Forms.Label();
    		this.valueBoxHatchPitch = new ValleLia.Forms.Controls.ValueBox();
    		this.widthComboBox = new ValleLia.Forms.Controls.WidthComboBox();
    		this.valueBoxHatchStyleType = new ValleLia.Forms.Controls.ValueBox();
    		this.groupBox1.SuspendLayout();
    		this.SuspendLayout();
    		//
    		// groupBox1
    		//
    		resources.ApplyResources(this.groupBox1, "groupBox1");
    		this.groupBox1.Controls.Add(this.widthLabel);
    		this.groupBox1.Controls.Add(this.widthComboBox);
    		this.groupBox1.Controls.Add(this.valueBoxHatchStyleType);
    		this.groupBox1.Controls.Add(this.valueBoxHatchPitch);
    		this.groupBox1.Name = "groupBox1";
    		this.groupBox1.TabStop = false;
    		//
    		// widthLabel
    		//
    		resources.ApplyResources(this.widthLabel, "widthLabel");
    		this.widthLabel.Name = "widthLabel";
    		//
    		// valueBoxHatchPitch
    		//
    		resources.ApplyResources(this.valueBoxHatchPitch, "valueBoxHatchPitch");
    		this.valueBoxHatchPitch.Name = "valueBoxHatchPitch";
    		this.valueBoxHatchPitch.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
    		//
    		// widthComboBox
    		//
    		resources.ApplyResources(this.widthComboBox, "widthComboBox");
    		this.widthComboBox.ByLayer = false;
    		this.widthComboBox.Name = "widthComboBox";
    		//
    		// valueBoxHatchStyleType
    		//
    		resources.ApplyResources(this.valueBoxHatchStyleType, "valueBoxHatchStyleType");
    		this.valueBoxHatchStyleType.Name = "valueBoxHatchStyleType";
    		this.valueBoxHatchStyleType.Style = ValleLia.Forms.Controls.ValueBoxStyle.List;
    		this.valueBoxHatchStyleType.SelectedIndexChanged += new System.EventHandler(this.ValueBoxHatchStyleType_SelectedIndexChanged);
    		//
    		// HatchStyleDrawingInitialPanel
    		//
    		resources.ApplyResources(this, "$this");
    		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
    		this.Controls.Add(this.groupBox1);
    		this.Name = "HatchStyleDrawingInitialPanel";
    		this.groupBox1.ResumeLayout(false);
    		this.ResumeLayout(false);
		}

  		#endregion

  		public Widths HatchWidths { set { widthComboBox.Widths = value;System.GC.KeepAlive(this);} }
  		public short HatchStyleType{
   			get {
				// The selected index is narrowed to short, so no selection (-1) is returned as -1.
				short v = (short)valueBoxHatchStyleType.SelectedIndex; 
				System.GC.KeepAlive(this);
				return v;
			}
   			set {
				valueBoxHatchStyleType.SelectedIndex = value;
				System.GC.KeepAlive(this);
			}
  		}
  		public float HatchPitch{
   			get {
				// The pitch is parsed from the box's current text rather than read as a stored
				// number.
				float v = StringConvert.ToSingle(valueBoxHatchPitch.Value); 
				System.GC.KeepAlive(this);
				return v;
			}
   			set {
				valueBoxHatchPitch.ValueSingle = value;
				System.GC.KeepAlive(this);
			}
  		}
  		public short HatchWidth{
   			get {
				short v = widthComboBox.WidthNo; 
				System.GC.KeepAlive(this);
				return v;
			}
   			set {
				widthComboBox.WidthNo = value;
				System.GC.KeepAlive(this);
			}
  		}

		public virtual void ImportSettings(LocalSettingsData data)
		{
			// The width list is assigned before HatchWidth so the combo box has entries for
			// WidthNo to select.
			HatchWidths = Application.Widths;
			string key;
			key = "CmdPanel.Architecture.SleeveCreate.HatchStylePanel.";
			HatchStyleType = data.DatabaseSettings.GetInt16(key + "HatchStyleType", 1);
			HatchPitch = data.DatabaseSettings.GetSingle(key + "HatchPitch", 1);
			HatchWidth = data.DatabaseSettings.GetInt16(key + "HatchWidth", 1);

			// チェック結果からグレーアウト処理
			valueBoxHatchPitch.Enabled = (HatchStyleType != 0);
			widthComboBox.Enabled = (HatchStyleType != 0);
			widthLabel.Enabled = (HatchStyleType != 0);
			System.GC.KeepAlive(this);
		}
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			string key;
			key = "CmdPanel.Architecture.SleeveCreate.HatchStylePanel.";
			// Uses the same key prefix as ImportSettings, so an exported value is read back by the
			// next import.
			data.DatabaseSettings.set_Int16(key + "HatchStyleType", HatchStyleType);
			data.DatabaseSettings.set_Single(key + "HatchPitch", HatchPitch);
			data.DatabaseSettings.set_Int16(key + "HatchWidth", HatchWidth);
			System.GC.KeepAlive(this);
		}

		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
			parentDialog = dialog;
		}
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}
		// イベント・ハンドラ [ +] ---------------------------------------------

		private void ValueBoxHatchStyleType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Selecting index 0 disables the pitch box, the width combo and its label. Any other
			// index, for example 2, enables all three.
			valueBoxHatchPitch.Enabled = (valueBoxHatchStyleType.SelectedIndex != 0);
			widthComboBox.Enabled = (valueBoxHatchStyleType.SelectedIndex != 0);
			widthLabel.Enabled = (valueBoxHatchStyleType.SelectedIndex != 0);
			System.GC.KeepAlive(this);
		}
		// イベント・ハンドラ [ -] ---------------------------------------------
	}
}
