/*
 * A WinForms panel for choosing one of seven duct fabrication properties with radio buttons and
 * then a value for it from a list box. For the opening-offset property, it also takes W, H and D
 * numbers, and each number keeps its own history of past entries. AcquireParameters loads the
 * mode, the value stored for that mode and the three histories from application Parameters.
 * UpdateParameters writes them back, keeping at most 20 history entries. InitContextPanel turns a
 * second instance into a compact copy of a base panel: the copy shares the base panel's history
 * lists and pushes its mode, value and offsets to the base through contextRibbon.
 */
namespace ValleLia.Commands.Facility
{
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using static ValleLia.Application;
	using ValleLia.Forms.Controls;
	using ValleLia.Math;
	using ValleLia.Tools;
	using Label = System.Windows.Forms.Label;
	using Point = System.Drawing.Point;
	using RadioButton = System.Windows.Forms.RadioButton;
	
	/// <summary>
	/// 加工方法変更　パネル
	/// </summary>
	public class FabricateDuctMethodChangePanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// Dispose releases this container only when it is non-null.
		/// </summary>
		private Container components = null;
		private RadioButton radioButtonSeam;
		private RadioButton radioButtonReinforcingRib;
		private RadioButton radioButtonMethod;
		private RadioButton radioButtonSeal;
		private RadioButton radioButtonReinforcingHorizontal;
		private RadioButton radioButtonReinforcingVertical;
		private RadioButton radioButtonOpeningOffset;
		private ValueBox openingOffsetWComboBox;
		private ValueBox listComboBox;
		private Label lineLabel;
		private ValueBox openingOffsetHComboBox;
		private ValueBox openingOffsetDComboBox;
		/// <summary>
		/// 加工方法選択イベント
		/// </summary>
		public event EventHandler MethodModeChanged;
		/// <summary>
		/// 加工方法設定イベント
		/// </summary>
		public event EventHandler MethodValueChanged;

		/// <summary>
		/// Get/Set 加工方法
		/// </summary>
		/// <value>加工方法</value>
		public ValleLia.Tools.FabricateDuctMethodChange.Items MethodMode
		{
			get
			{
				// Buttons are tested in a fixed order and the first checked one wins.
				if (this.radioButtonMethod.Checked)
				{
					return ValleLia.Tools.FabricateDuctMethodChange.Items.Method;
				}
				else if (this.radioButtonSeam.Checked)
				{
					return ValleLia.Tools.FabricateDuctMethodChange.Items.Seam;
				}
				else if (this.radioButtonReinforcingRib.Checked)
				{
					return ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingRib;
				}
				else if (this.radioButtonSeal.Checked)
				{
					return ValleLia.Tools.FabricateDuctMethodChange.Items.Seal;
				}
				else if (this.radioButtonReinforcingHorizontal.Checked)
				{
					return ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingHorizontal;
				}
				else if (this.radioButtonReinforcingVertical.Checked)
				{
					return ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingVertical;
				}
				else if (this.radioButtonOpeningOffset.Checked)
				{
					return ValleLia.Tools.FabricateDuctMethodChange.Items.OpeningOffset;
				}
				// Falls back to Method when no button is checked, which happens briefly while the
				// setter clears all buttons.
				return ValleLia.Tools.FabricateDuctMethodChange.Items.Method;
			}
			set
			{
				// All buttons are cleared first, so a value that matches no case leaves none
				// checked and the getter reports Method. Each real change of Checked raises
				// RadioButton_CheckedChanged, so a single set can run UpdateControls and
				// MethodModeChanged twice: once for the unchecked button and once for the checked
				// one.
				this.radioButtonMethod.Checked = false;
				this.radioButtonSeam.Checked = false;
				this.radioButtonReinforcingRib.Checked = false;
				this.radioButtonSeal.Checked = false;
				this.radioButtonReinforcingHorizontal.Checked = false;
				this.radioButtonReinforcingVertical.Checked = false;
				this.radioButtonOpeningOffset.Checked = false;
				switch (value)
				{
					case ValleLia.Tools.FabricateDuctMethodChange.Items.Method:
						this.radioButtonMethod.Checked = true;
						break;
					case ValleLia.Tools.FabricateDuctMethodChange.Items.Seam:
						this.radioButtonSeam.Checked = true;
						break;
					case ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingRib:
						this.radioButtonReinforcingRib.Checked = true;
						break;
					case ValleLia.Tools.FabricateDuctMethodChange.Items.Seal:
						this.radioButtonSeal.Checked = true;
						break;
					case ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingHorizontal:
						this.radioButtonReinforcingHorizontal.Checked = true;
						break;
					case ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingVertical:
						this.radioButtonReinforcingVertical.Checked = true;
						break;
					case ValleLia.Tools.FabricateDuctMethodChange.Items.OpeningOffset:
						this.radioButtonOpeningOffset.Checked = true;
						break;
				}
			}
		}

		/// <summary>
		/// 設定に依存する場合　true
		/// </summary>
		public bool IsAuto
		{
			get
			{
				// UpdateControls always puts this entry first in the list, and AcquireParameters
				// and UpdateControls use it as the default when no value is stored.
				string automatic = "設定に依存";
				return this.MethodValue == automatic;
			}
		}
		/// <summary>
		/// Get/Set 加工方法値
		/// </summary>
		/// <value>加工方法値</value>
		public string MethodValue
		{
			// Reads and writes the list box's current value, so setting a string that is not in
			// the list depends on how ValueBox handles it.
			get { return this.listComboBox.Value; }
			set	{ this.listComboBox.Value = value; }
		}
		/// <summary>
		/// Get/Set 開口拡張　W
		/// </summary>
		/// <value>開口拡張　W</value>
		public double OpeningOffsetW
		{
			get { return this.openingOffsetWComboBox.ValueDouble; }
			set { this.openingOffsetWComboBox.ValueDouble = value; }
		}
		/// <summary>
		/// Get/Set 開口拡張　H
		/// </summary>
		/// <value>開口拡張　H</value>
		public double OpeningOffsetH
		{
			get { return this.openingOffsetHComboBox.ValueDouble; }
			set
			{
				this.openingOffsetHComboBox.ValueDouble = value;
			}
		}
		/// <summary>
		/// Get/Set 開口拡張　D
		/// </summary>
		/// <value>開口拡張　D</value>
		public double OpeningOffsetD
		{
			get { return this.openingOffsetDComboBox.ValueDouble; }
			set { this.openingOffsetDComboBox.ValueDouble = value; }
		}
		/// <summary>
		/// Get/Set 開口拡張　W H 入力可能
		/// </summary>
		/// <value>開口拡張　W H 入力可能</value>
		public bool OpeningOffsetWHEnabled
		{
			// Reports only W's state, although the setter changes both W and H.
			get { return this.openingOffsetWComboBox.Enabled; }
			set
			{
				this.openingOffsetWComboBox.Enabled = value;
				this.openingOffsetHComboBox.Enabled = value;
			}
		}
		/// <summary>
		/// Get/Set 開口拡張　D 入力可能
		/// </summary>
		/// <value>開口拡張　D 入力可能</value>
		public bool OpeningOffsetDEnabled
		{
			get { return this.openingOffsetDComboBox.Enabled; }
			set { this.openingOffsetDComboBox.Enabled = value; }
		}
		/// <summary>
		/// Three lists indexed 0 = W, 1 = H, 2 = D, the same order as the offsetParameter arrays
		/// and the combo-box array. SetOffsetHistories keeps the most recent value at index 0.
		/// </summary>
		private List<double>[] offsetHistories;
		/// <summary>
		/// 開口拡張 入力履歴
		/// </summary>
		/// <value>開口拡張 入力履歴</value>
		public List<double>[] OffsetHistories
		{
			// Returns the array itself, so InitContextPanel makes the copy work on the same lists
			// as the base panel.
			get { return this.offsetHistories; }

		}
		/// <summary>
		/// Set only by InitContextPanel to the base panel this copy mirrors to. While it is null,
		/// the handlers skip mirroring.
		/// </summary>
		private FabricateDuctMethodChangePanel contextRibbon = null;
		/// <summary>
		/// フォームを初期化します。
		/// </summary>
		public FabricateDuctMethodChangePanel()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "加工方法";
			// Allocated here so AcquireParameters, SetOffsetHistories and
			// UpdateOpeningOffsetComboBox can index all three lists without null checks.
			this.offsetHistories = new List<double>[3];
			this.offsetHistories[0] = new List<double>();
			this.offsetHistories[1] = new List<double>();
			this.offsetHistories[2] = new List<double>();
		}
		/// <summary>
		/// 使用されているリソースをクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
			GC.KeepAlive(this);
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FabricateDuctMethodChangePanel));
			this.radioButtonSeam = new System.Windows.Forms.RadioButton();
			this.radioButtonReinforcingRib = new System.Windows.Forms.RadioButton();
			this.radioButtonMethod = new System.Windows.Forms.RadioButton();
			this.radioButtonSeal = new System.Windows.Forms.RadioButton();
			this.radioButtonReinforcingHorizontal = new System.Windows.Forms.RadioButton();
			this.radioButtonReinforcingVertical = new System.Windows.Forms.RadioButton();
			this.radioButtonOpeningOffset = new System.Windows.Forms.RadioButton();
			this.openingOffsetWComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.listComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.lineLabel = new System.Windows.Forms.Label();
			this.openingOffsetHComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.openingOffsetDComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// radioButtonSeam
			// 
			resources.ApplyResources(this.radioButtonSeam, "radioButtonSeam");
			this.radioButtonSeam.Name = "radioButtonSeam";
			this.radioButtonSeam.UseVisualStyleBackColor = true;
			this.radioButtonSeam.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// radioButtonReinforcingRib
			// 
			resources.ApplyResources(this.radioButtonReinforcingRib, "radioButtonReinforcingRib");
			this.radioButtonReinforcingRib.Name = "radioButtonReinforcingRib";
			this.radioButtonReinforcingRib.UseVisualStyleBackColor = true;
			this.radioButtonReinforcingRib.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// radioButtonMethod
			// 
			resources.ApplyResources(this.radioButtonMethod, "radioButtonMethod");
			this.radioButtonMethod.Checked = true;
			this.radioButtonMethod.Name = "radioButtonMethod";
			this.radioButtonMethod.TabStop = true;
			this.radioButtonMethod.UseVisualStyleBackColor = true;
			this.radioButtonMethod.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// radioButtonSeal
			// 
			resources.ApplyResources(this.radioButtonSeal, "radioButtonSeal");
			this.radioButtonSeal.Name = "radioButtonSeal";
			this.radioButtonSeal.UseVisualStyleBackColor = true;
			this.radioButtonSeal.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// radioButtonReinforcingHorizontal
			// 
			resources.ApplyResources(this.radioButtonReinforcingHorizontal, "radioButtonReinforcingHorizontal");
			this.radioButtonReinforcingHorizontal.Name = "radioButtonReinforcingHorizontal";
			this.radioButtonReinforcingHorizontal.UseVisualStyleBackColor = true;
			this.radioButtonReinforcingHorizontal.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// radioButtonReinforcingVertical
			// 
			resources.ApplyResources(this.radioButtonReinforcingVertical, "radioButtonReinforcingVertical");
			this.radioButtonReinforcingVertical.Name = "radioButtonReinforcingVertical";
			this.radioButtonReinforcingVertical.UseVisualStyleBackColor = true;
			this.radioButtonReinforcingVertical.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// radioButtonOpeningOffset
			// 
			resources.ApplyResources(this.radioButtonOpeningOffset, "radioButtonOpeningOffset");
			this.radioButtonOpeningOffset.Name = "radioButtonOpeningOffset";
			this.radioButtonOpeningOffset.UseVisualStyleBackColor = true;
			this.radioButtonOpeningOffset.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// openingOffsetWComboBox
			// 
			resources.ApplyResources(this.openingOffsetWComboBox, "openingOffsetWComboBox");
			this.openingOffsetWComboBox.Name = "openingOffsetWComboBox";
			this.openingOffsetWComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumericList;
			this.openingOffsetWComboBox.TitleAlwaysEnabled = true;
			this.openingOffsetWComboBox.ValueChanged += new System.EventHandler(this.OpeningOffsetComboBox_ValueChanged);
			// 
			// listComboBox
			// 
			resources.ApplyResources(this.listComboBox, "listComboBox");
			this.listComboBox.Name = "listComboBox";
			this.listComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.List;
			this.listComboBox.TitleAlwaysEnabled = true;
			this.listComboBox.SelectedIndexChanged += new System.EventHandler(this.ListComboBox_SelectedIndexChanged);
			// 
			// lineLabel
			// 
			this.lineLabel.BackColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.lineLabel, "lineLabel");
			this.lineLabel.Name = "lineLabel";
			// 
			// openingOffsetHComboBox
			// 
			resources.ApplyResources(this.openingOffsetHComboBox, "openingOffsetHComboBox");
			this.openingOffsetHComboBox.Name = "openingOffsetHComboBox";
			this.openingOffsetHComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumericList;
			this.openingOffsetHComboBox.TitleAlwaysEnabled = true;
			this.openingOffsetHComboBox.ValueChanged += new System.EventHandler(this.OpeningOffsetComboBox_ValueChanged);
			// 
			// openingOffsetDComboBox
			// 
			resources.ApplyResources(this.openingOffsetDComboBox, "openingOffsetDComboBox");
			this.openingOffsetDComboBox.Name = "openingOffsetDComboBox";
			this.openingOffsetDComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumericList;
			this.openingOffsetDComboBox.TitleAlwaysEnabled = true;
			this.openingOffsetDComboBox.ValueChanged += new System.EventHandler(this.OpeningOffsetComboBox_ValueChanged);
			// 
			// FabricateDuctMethodChangePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.openingOffsetDComboBox);
			this.Controls.Add(this.openingOffsetHComboBox);
			this.Controls.Add(this.lineLabel);
			this.Controls.Add(this.openingOffsetWComboBox);
			this.Controls.Add(this.listComboBox);
			this.Controls.Add(this.radioButtonOpeningOffset);
			this.Controls.Add(this.radioButtonReinforcingVertical);
			this.Controls.Add(this.radioButtonReinforcingHorizontal);
			this.Controls.Add(this.radioButtonSeal);
			this.Controls.Add(this.radioButtonSeam);
			this.Controls.Add(this.radioButtonReinforcingRib);
			this.Controls.Add(this.radioButtonMethod);
			this.Name = "FabricateDuctMethodChangePanel";
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// パラメータ取得
		/// </summary>
		public virtual void AcquireParameters()
		{
			// Setting MethodMode fires RadioButton_CheckedChanged, and that already runs
			// UpdateControls, which reloads the list and the stored value. The read at 371 then
			// sets the same value again.
			this.MethodMode = StringConvert.ToEnum<ValleLia.Tools.FabricateDuctMethodChange.Items>(Parameters.get_Item("CmdPanel.Facility.FabricateDuctMethodChangePanel.MethodMode"));
			int mode = (int)this.MethodMode;
			// The key is the enum name, e.g. Seam gives
			// "CmdPanel.Facility.FabricateDuctMethodChangePanel.Seam", so each mode keeps its own
			// stored value.
			string parameterName = "CmdPanel.Facility.FabricateDuctMethodChangePanel." + ((ValleLia.Tools.FabricateDuctMethodChange.Items)mode).ToString();
			string automatic = "設定に依存";
			this.MethodValue = Parameters.GetString(parameterName, automatic);
			string[] offsetParameter = { "W", "H", "D" };
			for (int p = 0; p < offsetParameter.Length; p++)
			{
				this.offsetHistories[p].Clear();
				string parameter = "CmdPanel.Facility.FabricateDuctMethodChangePanel.OpeningOffset" + offsetParameter[p];
				// With "...OpeningOffsetW.Count" = 2, the loop reads "...OpeningOffsetW.0" and
				// "...OpeningOffsetW.1". A missing count gives an empty history, and a missing
				// entry gives 0.0.
				int count = Parameters.GetInt32(parameter + ".Count", 0);
				for (int i = 0; i < count; i++)
				{
					double offset = Parameters.GetDouble(parameter + "." + i.ToString(), 0.0);
					this.offsetHistories[p].Add(offset);
				}
			}
			this.UpdateOpeningOffsetComboBox();
		}
		/// <summary>
		/// パラメータ更新
		/// </summary>
		public virtual void UpdateParameters()
		{
			int mode = (int)this.MethodMode;
			// The mode is saved as its enum name, which AcquireParameters parses back with
			// StringConvert.ToEnum.
			Parameters.set_Item("CmdPanel.Facility.FabricateDuctMethodChangePanel.MethodMode", ((ValleLia.Tools.FabricateDuctMethodChange.Items)mode).ToString());
			mode = (int)this.MethodMode;
			string parameterName = "CmdPanel.Facility.FabricateDuctMethodChangePanel." + ((ValleLia.Tools.FabricateDuctMethodChange.Items)mode).ToString();
			// Only the current mode's value is written. Values for the other modes keep whatever
			// was stored before.
			Parameters.set_String(parameterName, this.MethodValue);
			string[] offsetParameter = { "W", "H", "D" };
			for (int p = 0; p < offsetParameter.Length; p++)
			{
				int count = this.offsetHistories[p].Count;
				// With 25 entries, only the first 20 (the most recent) are written, but the list
				// in memory keeps all 25.
				count = (count <= 20) ? count : 20;
				string parameter = "CmdPanel.Facility.FabricateDuctMethodChangePanel.OpeningOffset" + offsetParameter[p];
				Parameters.set_Int32(parameter + ".Count", count);
				for (int i = 0; i < count; i++)
				{
					List<double> listd = this.offsetHistories[p];
					Parameters.set_Double(parameter + "." + i.ToString(), listd[i]);
				}
			}
			this.UpdateOpeningOffsetComboBox();
		}
		/// <summary>
		/// Refills each of the W, H and D boxes with up to the first 20 entries of its history and
		/// selects index 0, the most recent value. An empty history leaves its box empty with no
		/// selection.
		/// </summary>
		private void UpdateOpeningOffsetComboBox()
		{
			ValueBox[] openingOffsetNumberCombobox = new ValueBox[3];
			openingOffsetNumberCombobox[0] = this.openingOffsetWComboBox;
			openingOffsetNumberCombobox[1] = this.openingOffsetHComboBox;
			openingOffsetNumberCombobox[2] = this.openingOffsetDComboBox;
			for (int k = 0; k < 3; k++)
			{
				openingOffsetNumberCombobox[k].Items.Clear();
				for (int i = 0; i < this.offsetHistories[k].Count && i < 20; i++)
				{
					List<double> listd = this.offsetHistories[k];
					openingOffsetNumberCombobox[k].Items.Add(listd[i]);
					if (i >= this.offsetHistories[k].Count - 1)
					{
						break;
					}
				}
				if (openingOffsetNumberCombobox[k].Items.Count > 0)
				{
					openingOffsetNumberCombobox[k].SelectedIndex = 0;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Shared by all seven radio buttons. It mirrors the mode to the base panel before
		/// UpdateControls, so the base rebuilds its list for the new mode. MethodModeChanged
		/// receives the radio button as sender.
		/// </summary>
		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (this.contextRibbon != null)
			{
				this.contextRibbon.MethodMode = this.MethodMode;
			}
			this.UpdateControls();
			if (this.MethodModeChanged != null)
			{
				this.MethodModeChanged(sender, e);
			}
		}

		private void ListComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.contextRibbon != null)
			{
				this.contextRibbon.MethodValue = this.MethodValue;
			}

			// The offset boxes can be edited only in opening-offset mode with a value other than
			// "設定に依存", which leaves "手入力" as the only such list item.
			bool enableNumber = this.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.OpeningOffset
				&& !this.IsAuto;
			this.openingOffsetWComboBox.Enabled = enableNumber;
			this.openingOffsetHComboBox.Enabled = enableNumber;
			this.openingOffsetDComboBox.Enabled = enableNumber;
			if (this.MethodValueChanged != null)
			{
				this.MethodValueChanged(sender, e);
			}
		}
		/// <summary>
		/// Wired to all three offset boxes, so a change to any one of them pushes all three values
		/// to the base panel.
		/// </summary>
		private void OpeningOffsetComboBox_ValueChanged(object sender, EventArgs e)
		{
			if (this.contextRibbon != null)
			{
				this.contextRibbon.OpeningOffsetW = this.OpeningOffsetW;
				this.contextRibbon.OpeningOffsetH = this.OpeningOffsetH;
				this.contextRibbon.OpeningOffsetD = this.OpeningOffsetD;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// コンテキストのContextPanelを初期化する。
		/// </summary>
		/// <param name="control">ベースのContextPanel</param>
		public void InitContextPanel(FabricateDuctMethodChangePanel control)
		{
			this.SuspendLayout();
			// The arrays are shared by reference, so SetOffsetHistories on either panel changes
			// both panels' histories.
			this.offsetHistories = control.OffsetHistories;
			this.UpdateOpeningOffsetComboBox();
			// These assignments fire this panel's handlers while contextRibbon is still null (it
			// is set at 493), so copying values from the base does not push them back to it.
			this.MethodMode = control.MethodMode;
			this.MethodValue = control.MethodValue;
			this.OpeningOffsetW = control.OpeningOffsetW;
			this.OpeningOffsetH = control.OpeningOffsetH;
			this.OpeningOffsetD = control.OpeningOffsetD;
			this.OpeningOffsetWHEnabled = control.OpeningOffsetWHEnabled;
			this.OpeningOffsetDEnabled = control.OpeningOffsetDEnabled;
			this.contextRibbon = control;

			this.lineLabel.Visible = false;

			Point location = this.radioButtonOpeningOffset.Location;
			// The list box moves below the panel's current content (y = current Height), aligned
			// with the opening-offset radio button's x.
			this.listComboBox.Location = new Point(location.X, this.Height);
			// Keeps the designer's horizontal gap between W and H after both are moved into the
			// new row.
			int hDeltaPos = this.openingOffsetHComboBox.Location.X - this.openingOffsetWComboBox.Location.X;
			this.openingOffsetWComboBox.Location = new Point(this.listComboBox.Location.X, this.listComboBox.Location.Y +this.listComboBox.Height);
			this.openingOffsetHComboBox.Location = new Point(this.openingOffsetWComboBox.Location.X + hDeltaPos, this.openingOffsetWComboBox.Location.Y);
			this.openingOffsetDComboBox.Location = new Point(this.openingOffsetWComboBox.Location.X, this.openingOffsetWComboBox.Location.Y +this.openingOffsetWComboBox.Height);

			// The height grows by three rows (list, W/H, D) and the width shrinks by the list
			// box's width. For example, Height 100 with three 20-pixel boxes gives 160.
			int heightRadioButtons = this.openingOffsetDComboBox.Height
				+ this.openingOffsetWComboBox.Height
				+ this.listComboBox.Height;
			int contextHeight = this.Height + heightRadioButtons;
			int widthRadioButtons = this.listComboBox.Width;
			this.Size = new Size(this.Width - widthRadioButtons, contextHeight);

			this.ResumeLayout(false);
		}
		/// <summary>
		/// 開口拡張値を過去のリストに保存
		/// </summary>
		public void SetOffsetHistories()
		{
			// Moves each current value to the front of its history. For example, [5, 10, 15] with
			// value 10 becomes [10, 5, 15], and a new value 7 gives [7, 5, 10, 15].
			double[] values = { this.OpeningOffsetW, this.OpeningOffsetH, this.OpeningOffsetD };
			for (int i = 0; i < values.Length; i++)
			{
				double value = values[i];
				List<double> histories = offsetHistories[i];
				// Remove deletes only the first equal entry, so duplicates loaded from Parameters
				// can remain further down.
				if (histories.Contains(value))
				{
					histories.Remove(value);
				}
				// Both branches put the value at index 0. Lists are not trimmed here; the 20-entry
				// limit applies only when writing and displaying.
				if (histories.Count > 0)
				{
					histories.Insert(0, value);
				}
				else
				{
					histories.Add(value);
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 表示の更新
		/// </summary>
		public void UpdateControls()
		{
			// The W, H and D boxes are shown only in opening-offset mode. Whether they can be
			// edited is decided separately in ListComboBox_SelectedIndexChanged.
			bool visibleNumber = this.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.OpeningOffset;
			this.openingOffsetWComboBox.Visible = visibleNumber;
			this.openingOffsetHComboBox.Visible = visibleNumber;
			this.openingOffsetDComboBox.Visible = visibleNumber;

			ValueList list = null;
			if (this.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.Method)
			{
				this.listComboBox.Title = "工法";
				list = ValleLia.Application.ValueLists["FabricateDuctMethodChangeMethodItems"];
			}
			else if (this.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.Seam)
			{
				this.listComboBox.Title = "はぜ";
				list = ValleLia.Application.ValueLists["FabricateDuctMethodOutputSeams"];
			}
			else if (this.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingRib)
			{
				this.listComboBox.Title = "補強リブ";
				list = ValleLia.Application.ValueLists["FabricateDuctMethodOutputReinforcingRibs"];
			}
			else if (this.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.Seal)
			{
				this.listComboBox.Title = "シール";
				list = ValleLia.Application.ValueLists["FabricateDuctMethodOutputSeals"];
			}
			else if (this.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingHorizontal)
			{
				this.listComboBox.Title = "横補強";
				// Horizontal and vertical reinforcing use the same list.
				list = ValleLia.Application.ValueLists["BooleanFewOrNo2"];
			}
			else if (this.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingVertical)
			{
				this.listComboBox.Title = "縦補強";
				list = ValleLia.Application.ValueLists["BooleanFewOrNo2"];
			}
			else if (this.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.OpeningOffset)
			{
				this.listComboBox.Title = "開口の拡張";
				// Opening offset has no shared list, only a single locally built "手入力" entry that
				// enables manual W/H/D input.
				list = new ValueList();
				string manual = "手入力";
				list.Add(new ValueListItem(manual, manual));
			}
			// "設定に依存" is always item 0, followed by the mode's own list when one was chosen.
			this.listComboBox.Items.Clear();
			ValueListItem item = new ValueListItem("設定に依存", "設定に依存");
			this.listComboBox.Items.Add(item);
			if (list != null)
			{
				this.listComboBox.Items.AddRange(list);
			}
			int mode = (int)this.MethodMode;
			string parameterName = "CmdPanel.Facility.FabricateDuctMethodChangePanel." + ((ValleLia.Tools.FabricateDuctMethodChange.Items)mode).ToString();
			string automatic = "設定に依存";
			// The value shown comes from Parameters for the new mode, not from the previous
			// selection. An unsaved choice for another mode is therefore not restored.
			this.MethodValue = Parameters.GetString(parameterName, automatic);
			// On a copy, this also rebuilds the base panel, so its list matches the mode mirrored
			// in RadioButton_CheckedChanged.
			FabricateDuctMethodChangePanel panel = this.contextRibbon;
			if (panel != null)
			{
				panel.UpdateControls();
			}
			GC.KeepAlive(this);
		}
		
		
		
		/// <summary>
		/// 加工方法ラジオボタンの有効・無効を設定する。
		/// </summary>
		/// <param name="item">加工方法項目</param>
		/// <param name="enabled">true:有効 false:無効</param>
		public void SetMethodModeRadioButtonEnabled(ValleLia.Tools.FabricateDuctMethodChange.Items item, bool enabled)
		{
			// An item that matches no branch leaves every button unchanged.
			if (item == ValleLia.Tools.FabricateDuctMethodChange.Items.Method)
			{
				this.radioButtonMethod.Enabled = enabled;
			}
			else if (item == ValleLia.Tools.FabricateDuctMethodChange.Items.Seam)
			{
				this.radioButtonSeam.Enabled = enabled;
			}
			else if (item == ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingRib)
			{
				this.radioButtonReinforcingRib.Enabled = enabled;
			}
			else if (item == ValleLia.Tools.FabricateDuctMethodChange.Items.Seal)
			{
				this.radioButtonSeal.Enabled = enabled;
			}
			else if (item == ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingHorizontal)
			{
				this.radioButtonReinforcingHorizontal.Enabled = enabled;
			}
			else if (item == ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingVertical)
			{
				this.radioButtonReinforcingVertical.Enabled = enabled;
			}
			else if (item == ValleLia.Tools.FabricateDuctMethodChange.Items.OpeningOffset)
			{
				this.radioButtonOpeningOffset.Enabled = enabled;
			}
			GC.KeepAlive(this);
		}
	}
}
