using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Electric
{
	public class BlinkPartitionContext : UserControl
	{
		private ComboBoxWithHeadline comboBoxWithHeadlineSettingType;

		private CheckBox checkBoxAutoCountUp;

		private ComboBoxWithHeadline comboBoxWithHeadlineBlinkPartition;

		private CheckBox checkBoxTemporaryIndication;

		private FlatButton spuitButton;

		private FlatButton buttonPlus;

		private FlatButton buttonMinus;

		private string prevPartition;

		private int prevTypeIndex;

		private Dictionary<int, List<string>> partitionList;

		private System.ComponentModel.Container components;

		public string BlinkPartition
		{
			get
			{
				string text = comboBoxWithHeadlineBlinkPartition.Text;
				GC.KeepAlive(this);
				return text;
			}
			set
			{
				comboBoxWithHeadlineBlinkPartition.Text = value;
				GC.KeepAlive(this);
			}
		}

		public bool IsNoPrint
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result = checkBoxTemporaryIndication.Checked;
				GC.KeepAlive(this);
				return result;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				checkBoxTemporaryIndication.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool IsAutoCountUp
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result = checkBoxAutoCountUp.Checked;
				GC.KeepAlive(this);
				return result;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				checkBoxAutoCountUp.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public int PartitionTypeIndex
		{
			get
			{
				int selectedIndex = comboBoxWithHeadlineSettingType.SelectedIndex;
				GC.KeepAlive(this);
				return selectedIndex;
			}
			set
			{
				if (value >= 0 && comboBoxWithHeadlineSettingType.Items.Count > value)
				{
					comboBoxWithHeadlineSettingType.SelectedIndex = value;
					GC.KeepAlive(this);
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}

		public bool SpuitChecked
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool @checked = spuitButton.Checked;
				GC.KeepAlive(this);
				return @checked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				spuitButton.Checked = value;
				comboBoxWithHeadlineBlinkPartition.ReadOnly = value;
				comboBoxWithHeadlineSettingType.ReadOnly = value;
				byte buttonsEnabled = (byte)((!value) ? 1 : 0);
				buttonPlus.Enabled = (byte)buttonsEnabled != 0;
				buttonsEnabled = (byte)((!value) ? 1 : 0);
				buttonMinus.Enabled = (byte)buttonsEnabled != 0;
				GC.KeepAlive(this);
			}
		}

		public event EventHandler ParamChanged;

		public event EventHandler CountUpClick;

		public event EventHandler CountDownClick;

		public event EventHandler SpuitButtonClick;

		public BlinkPartitionContext(Dictionary<int, List<string>> blinkPartitionList)
		{
			bool initialized = false;
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				string value = "イロハ";
				comboBoxWithHeadlineSettingType.Items.Add(value);
				string value2 = "アイウ";
				comboBoxWithHeadlineSettingType.Items.Add(value2);
				string value3 = "いろは";
				comboBoxWithHeadlineSettingType.Items.Add(value3);
				string value4 = "あいう";
				comboBoxWithHeadlineSettingType.Items.Add(value4);
				string value5 = "ＡＢＣ";
				comboBoxWithHeadlineSettingType.Items.Add(value5);
				string value6 = "ａｂｃ";
				comboBoxWithHeadlineSettingType.Items.Add(value6);
				string value7 = "１２３";
				comboBoxWithHeadlineSettingType.Items.Add(value7);
				prevTypeIndex = -1;
				prevPartition = "";
				partitionList = blinkPartitionList;
				ValleLia.Application.ToolTip.Set(spuitButton, "BlinkPartitionPanelContext.SpuitButton", 2);
				GC.KeepAlive(this);
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		protected void raise_ParamChanged(object value0, EventArgs value1)
		{
			this.ParamChanged?.Invoke(value0, value1);
		}

		protected void raise_CountUpClick(object value0, EventArgs value1)
		{
			this.CountUpClick?.Invoke(value0, value1);
		}

		protected void raise_CountDownClick(object value0, EventArgs value1)
		{
			this.CountDownClick?.Invoke(value0, value1);
		}

		protected void raise_SpuitButtonClick(object value0, EventArgs value1)
		{
			this.SpuitButtonClick?.Invoke(value0, value1);
		}

		private void DisposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Electric.BlinkPartitionContext));
			this.comboBoxWithHeadlineSettingType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.checkBoxAutoCountUp = new System.Windows.Forms.CheckBox();
			this.comboBoxWithHeadlineBlinkPartition = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.checkBoxTemporaryIndication = new System.Windows.Forms.CheckBox();
			this.spuitButton = new ValleLia.Forms.Controls.FlatButton();
			this.buttonPlus = new ValleLia.Forms.Controls.FlatButton();
			this.buttonMinus = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// comboBoxWithHeadlineSettingType
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineSettingType, "comboBoxWithHeadlineSettingType");
			this.comboBoxWithHeadlineSettingType.Name = "comboBoxWithHeadlineSettingType";
			this.comboBoxWithHeadlineSettingType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxWithHeadlineSettingType.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithHeadlineSettingType_SelectedIndexChanged);
			// 
			// checkBoxAutoCountUp
			// 
			resources.ApplyResources(this.checkBoxAutoCountUp, "checkBoxAutoCountUp");
			this.checkBoxAutoCountUp.Name = "checkBoxAutoCountUp";
			this.checkBoxAutoCountUp.UseVisualStyleBackColor = true;
			this.checkBoxAutoCountUp.CheckedChanged += new System.EventHandler(this.CheckBoxAutoCountUp_CheckedChanged);
			// 
			// comboBoxWithHeadlineBlinkPartition
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineBlinkPartition, "comboBoxWithHeadlineBlinkPartition");
			this.comboBoxWithHeadlineBlinkPartition.Name = "comboBoxWithHeadlineBlinkPartition";
			this.comboBoxWithHeadlineBlinkPartition.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadlineBlinkPartition.TextChanged += new System.EventHandler(this.ComboBoxWithHeadlineBlinkPartition_TextChanged);
			// 
			// checkBoxTemporaryIndication
			// 
			resources.ApplyResources(this.checkBoxTemporaryIndication, "checkBoxTemporaryIndication");
			this.checkBoxTemporaryIndication.Name = "checkBoxTemporaryIndication";
			this.checkBoxTemporaryIndication.UseVisualStyleBackColor = true;
			this.checkBoxTemporaryIndication.CheckedChanged += new System.EventHandler(this.CheckBoxTemporaryIndication_CheckedChanged);
			// 
			// spuitButton
			// 
			resources.ApplyResources(this.spuitButton, "spuitButton");
			this.spuitButton.ButtonImageKey = "Dropper";
			this.spuitButton.FlatStyle = false;
			this.spuitButton.Name = "spuitButton";
			this.spuitButton.ShowImage = true;
			this.spuitButton.ButtonClick += new System.EventHandler(this.SpuitButton_ButtonClick);
			// 
			// buttonPlus
			// 
			resources.ApplyResources(this.buttonPlus, "buttonPlus");
			this.buttonPlus.FlatStyle = false;
			this.buttonPlus.Name = "buttonPlus";
			this.buttonPlus.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonPlus.ButtonClick += new System.EventHandler(this.ButtonPlus_Click);
			// 
			// buttonMinus
			// 
			resources.ApplyResources(this.buttonMinus, "buttonMinus");
			this.buttonMinus.FlatStyle = false;
			this.buttonMinus.Name = "buttonMinus";
			this.buttonMinus.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonMinus.ButtonClick += new System.EventHandler(this.ButtonMinus_Click);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonMinus);
			this.Controls.Add(this.buttonPlus);
			this.Controls.Add(this.spuitButton);
			this.Controls.Add(this.checkBoxTemporaryIndication);
			this.Controls.Add(this.comboBoxWithHeadlineSettingType);
			this.Controls.Add(this.checkBoxAutoCountUp);
			this.Controls.Add(this.comboBoxWithHeadlineBlinkPartition);
			this.Name = "BlinkPartitionContext";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public void SetComboBox()
		{
			if (partitionList.ContainsKey(PartitionTypeIndex))
			{
				List<string> list = partitionList[PartitionTypeIndex];
				comboBoxWithHeadlineBlinkPartition.Items.Clear();
				comboBoxWithHeadlineBlinkPartition.Items.AddRange(list.ToArray());
				comboBoxWithHeadlineBlinkPartition.SelectedIndex = 0;
			}
			GC.KeepAlive(this);
		}

		private void ComboBoxWithHeadlineBlinkPartition_TextChanged(object sender, EventArgs e)
		{
			string text = prevPartition;
			if (comboBoxWithHeadlineBlinkPartition.Text != text)
			{
				raise_ParamChanged(this, e);
				prevPartition = comboBoxWithHeadlineBlinkPartition.Text;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		private void ButtonPlus_Click(object sender, EventArgs e)
		{
			raise_CountUpClick(this, e);
		}

		private void ButtonMinus_Click(object sender, EventArgs e)
		{
			raise_CountDownClick(this, e);
		}

		private void CheckBoxAutoCountUp_CheckedChanged(object sender, EventArgs e)
		{
			raise_ParamChanged(this, e);
		}

		private void ComboBoxWithHeadlineSettingType_SelectedIndexChanged(object sender, EventArgs e)
		{
			int previousIndex = prevTypeIndex;
			if (comboBoxWithHeadlineSettingType.SelectedIndex != previousIndex)
			{
				SetComboBox();
				prevTypeIndex = comboBoxWithHeadlineSettingType.SelectedIndex;
				GC.KeepAlive(this);
			}
		}

		private void CheckBoxTemporaryIndication_CheckedChanged(object sender, EventArgs e)
		{
			raise_ParamChanged(this, e);
		}

		private void SpuitButton_ButtonClick(object sender, EventArgs e)
		{
			raise_SpuitButtonClick(this, e);
			base.ParentForm.Close();
			GC.KeepAlive(this);
		}
	}
}
