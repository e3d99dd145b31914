/*
 * A modal dialog for adding or editing an installation method: a name, a pattern, an optional
 * mark-line width, and a height that is either entered directly or taken as a floor height, chosen
 * with two radio buttons. Callers set the properties before showing the dialog and read them back
 * after it closes. The properties read and write the controls directly. Every text or check change
 * re-runs ChengedEnableOKButton, which works out the OK button's state from scratch. OnShown
 * records the starting name, and OnFormClosing compares against it to block an OK close when a
 * changed name is already in the used-names list.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// ConstructDivisionSettingEditDialog の概要の説明です。
	/// </summary>
	public class ConstructDivisionSettingEditDialog : System.Windows.Forms.Form,ValleLia.Forms.IMoveFocusByEnterKey
	{
		#region Filed

		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label patternLabel;
		private ValleLia.Forms.Controls.PatternComboBox patternComboBox;

		///<summary>
		///Required designer variable.
		///</summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// May be null, in which case OnFormClosing skips the duplicate-name check.
		/// </summary>
		private StringCollection usingNames = null;
		private bool constructDivisionEditType;
		/// <summary>
		/// Captured in OnShown, so a name the caller set before showing counts as the baseline, and
		/// keeping it unchanged is never reported as a duplicate.
		/// </summary>
		private string			beforeName;

		private ValleLia.Forms.Controls.TextBoxWithHeadline nameTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline1;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline2;
		private System.Windows.Forms.CheckBox checkBoxMarkLines;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelHeight;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline3;
		private System.Windows.Forms.RadioButton radioButtonFloor;
		private System.Windows.Forms.RadioButton radioButtonRoom;
		private System.Windows.Forms.Label labelFloorHeight;

		#endregion

		#region Contract

		public ConstructDivisionSettingEditDialog(
			PatternsEx patterns,
			StringCollection usingNames,
			bool editType)
		{
			//
			// windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			this.patternComboBox.Patterns	= patterns;

			this.usingNames				= usingNames;
			this.constructDivisionEditType	= editType;
			// True gives the "Addition" title and false gives the "Editing" title; the flag
			// affects nothing else in the dialog's behaviour.
			if ( editType )
			{
				this.Text = "Addition of installation method";
			}
			else
			{
				this.Text = "Editing of installation method";
			}
		}

		#endregion

		#region Others

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				try
				{
					if (components != null) 
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
			{
				base.Dispose( disposing );
			}
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConstructDivisionSettingEditDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.patternComboBox = new ValleLia.Forms.Controls.PatternComboBox();
			this.patternLabel = new System.Windows.Forms.Label();
			this.nameTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithHeadline1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithHeadline2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.checkBoxMarkLines = new System.Windows.Forms.CheckBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.labelFloorHeight = new System.Windows.Forms.Label();
			this.labelHeight = new System.Windows.Forms.Label();
			this.textBoxWithHeadline3 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.radioButtonFloor = new System.Windows.Forms.RadioButton();
			this.radioButtonRoom = new System.Windows.Forms.RadioButton();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// patternComboBox
			// 
			resources.ApplyResources(this.patternComboBox, "patternComboBox");
			this.patternComboBox.ByLayer = false;
			this.patternComboBox.Name = "patternComboBox";
			// 
			// patternLabel
			// 
			resources.ApplyResources(this.patternLabel, "patternLabel");
			this.patternLabel.Name = "patternLabel";
			// 
			// nameTextBox
			// 
			resources.ApplyResources(this.nameTextBox, "nameTextBox");
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.TextChanged += new System.EventHandler(this.NameTextBox_TextChanged);
			// 
			// textBoxWithHeadline1
			// 
			resources.ApplyResources(this.textBoxWithHeadline1, "textBoxWithHeadline1");
			this.textBoxWithHeadline1.Name = "textBoxWithHeadline1";
			this.textBoxWithHeadline1.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.textBoxWithHeadline1.TextChanged += new System.EventHandler(this.TextBoxWithHeadline1_TextChanged);
			// 
			// textBoxWithHeadline2
			// 
			resources.ApplyResources(this.textBoxWithHeadline2, "textBoxWithHeadline2");
			this.textBoxWithHeadline2.Name = "textBoxWithHeadline2";
			this.textBoxWithHeadline2.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.textBoxWithHeadline2.TextChanged += new System.EventHandler(this.TextBoxWithHeadline2_TextChanged);
			// 
			// checkBoxMarkLines
			// 
			resources.ApplyResources(this.checkBoxMarkLines, "checkBoxMarkLines");
			this.checkBoxMarkLines.Name = "checkBoxMarkLines";
			this.checkBoxMarkLines.UseVisualStyleBackColor = true;
			this.checkBoxMarkLines.CheckedChanged += new System.EventHandler(this.CheckBoxMarkLines_CheckedChanged);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.labelFloorHeight);
			this.panel1.Controls.Add(this.labelHeight);
			this.panel1.Controls.Add(this.textBoxWithHeadline3);
			this.panel1.Controls.Add(this.radioButtonFloor);
			this.panel1.Controls.Add(this.radioButtonRoom);
			this.panel1.Controls.Add(this.textBoxWithHeadline1);
			this.panel1.Name = "panel1";
			// 
			// labelFloorHeight
			// 
			resources.ApplyResources(this.labelFloorHeight, "labelFloorHeight");
			this.labelFloorHeight.Name = "labelFloorHeight";
			// 
			// labelHeight
			// 
			resources.ApplyResources(this.labelHeight, "labelHeight");
			this.labelHeight.Name = "labelHeight";
			// 
			// textBoxWithHeadline3
			// 
			resources.ApplyResources(this.textBoxWithHeadline3, "textBoxWithHeadline3");
			this.textBoxWithHeadline3.Name = "textBoxWithHeadline3";
			this.textBoxWithHeadline3.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			// 
			// radioButtonFloor
			// 
			resources.ApplyResources(this.radioButtonFloor, "radioButtonFloor");
			this.radioButtonFloor.Name = "radioButtonFloor";
			this.radioButtonFloor.UseVisualStyleBackColor = true;
			this.radioButtonFloor.CheckedChanged += new System.EventHandler(this.RadioButtonHeight_CheckedChanged);
			// 
			// radioButtonRoom
			// 
			resources.ApplyResources(this.radioButtonRoom, "radioButtonRoom");
			this.radioButtonRoom.Name = "radioButtonRoom";
			this.radioButtonRoom.UseVisualStyleBackColor = true;
			this.radioButtonRoom.CheckedChanged += new System.EventHandler(this.RadioButtonHeight_CheckedChanged);
			// 
			// ConstructDivisionSettingEditDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.checkBoxMarkLines);
			this.Controls.Add(this.textBoxWithHeadline2);
			this.Controls.Add(this.nameTextBox);
			this.Controls.Add(this.patternComboBox);
			this.Controls.Add(this.patternLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConstructDivisionSettingEditDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		#region Property

		/// <summary>
		/// Maps to the name text box rather than the form's control name; code that holds a
		/// Form-typed reference gets the inherited Name instead.
		/// </summary>
		public string Name
		{
			get
			{
				return this.nameTextBox.Text;
			}
			set
			{
				this.nameTextBox.Text = value;
			}
		}

		public System.Int16 PatternID
		{
			get
			{
				return this.patternComboBox.PatternNo;
			}
			set
			{
				this.patternComboBox.PatternNo = value;
			}
		}

		public bool LinesFlag
		{
			get
			{
				return this.checkBoxMarkLines.Checked;	
			}
			set
			{
				checkBoxMarkLines.Checked = value;
			}
		}

		public double Width
		{
			get
			{
				double ret = 0.0;

				// Empty text returns 0.0 without parsing, and OnFormClosing treats 0.0 as "no mark
				// lines".
				if ( string.IsNullOrEmpty(textBoxWithHeadline2.Text) == false )
				{
					ret = StringConvert.ToDouble(this.textBoxWithHeadline2.Text);
				}
				return ret;
			}
			set
			{
				double p		= value;
				textBoxWithHeadline2.Text = p.ToString();
			}
		}

		public double Height
		{
			get
			{
				return Calc.Round(this.textBoxWithHeadline1.ValueDouble);
			}
			set
			{
				this.textBoxWithHeadline1.ValueDouble = value;
			}
		}

		public ConstructDivisionInfo.HeightType HeightType
		{
			get
			{
				// Any state in which Floor is not checked, including neither button being checked,
				// reports Room.
				if ( this.radioButtonFloor.Checked )
				{
					return ConstructDivisionInfo.HeightType.Floor;
				}
                return ConstructDivisionInfo.HeightType.Room;
			}
			set
			{
				if ( value == ConstructDivisionInfo.HeightType.Floor )
				{
					this.radioButtonFloor.Checked = true;
				}
				else
				{
					this.radioButtonRoom.Checked = true;
				}
			}
		}

		public double FloorHeight
		{
			get
			{
				return Calc.Round(this.textBoxWithHeadline3.ValueDouble);
			}
			set
			{
				this.textBoxWithHeadline3.ValueDouble = value;
			}
		}

		#endregion プロパティ		

		#region Others

		private void ChengedEnableOKButton()
		{
			// The button starts enabled and each failed check disables it. For example, with name
			// "A", mark lines checked and the width empty, it ends up disabled; unchecking mark
			// lines enables it again if the height text is not empty. The height box is checked
			// even when Floor mode disables it, and the floor-height box is never checked.
			okButton.Enabled = true;
			if (this.nameTextBox.Text == "")
			{
				okButton.Enabled = false;
			}
			if (this.checkBoxMarkLines.Checked)
			{
				if (this.textBoxWithHeadline2.Text == "")
				{
					okButton.Enabled = false;
				}
			}
			if (this.textBoxWithHeadline1.Text == "")
			{
				okButton.Enabled = false;
			}
		}

		#endregion

		#region IMoveFocusByEnterKey メンバ

		// フォーカス順設定

		/// <param name="list"></param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Enter moves through name, pattern, width, height and floor height, all in group 0;
			// the check box and the radio buttons are left out.
			list.Add(this.nameTextBox, 0);

			list.Add(this.patternComboBox, 0);

			list.Add(this.textBoxWithHeadline2, 0);

			list.Add(this.textBoxWithHeadline1, 0);

			list.Add(this.textBoxWithHeadline3, 0);
		}
        
		#endregion		

		#region Event

		/// <param name="e"></param>
		protected override void OnShown(System.EventArgs e)
		{
			// This runs at show time, so it picks up the Name value the caller assigned after
			// construction.
			this.beforeName = this.Name;

			if (this.checkBoxMarkLines.Checked)
			{
				this.textBoxWithHeadline2.Enabled = true;
			}
			else
			{
				this.textBoxWithHeadline2.Enabled = false;
			}

			string	text = "0";
			// A width of "0", such as Width = 0 written through ToString, forces mark lines off
			// even if the caller set LinesFlag to true.
			if (this.textBoxWithHeadline2.Text == text)
			{
				this.checkBoxMarkLines.Checked = false;
				this.textBoxWithHeadline2.Enabled = false;
			}

			this.ChengedEnableOKButton();
		}

		protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
		{
			// Only OK closes are checked; Cancel or the window's close box skip the duplicate
			// test.
			if ( DialogResult == DialogResult.OK )
			{
				if ( this.beforeName != this.Name )
				{
					if ( this.usingNames != null )
					{
						if ( this.usingNames.Contains ( this.Name ) == true )
						{
							ValleLia.Application.MessageBox.ShowError(
									"\"" + this.Name + "\" has been already used.",	this.Text);
							// Cancelling the close keeps the dialog open so the user can change
							// the name.
							e.Cancel = true;
						}
					}
				}
			}
			// This runs on every close, including Cancel and a close that was just cancelled
			// because of a duplicate name. As a result, LinesFlag reads false afterwards whenever
			// the width is empty or zero.
			if (this.Width == 0.0)
			{
				checkBoxMarkLines.Checked = false;
			}
		}

		private void CheckBoxMarkLines_CheckedChanged(object sender, System.EventArgs e)
		{
			if ( this.checkBoxMarkLines.Checked )
			{
				this.textBoxWithHeadline2.Enabled = true;
			}
			else
			{
				this.textBoxWithHeadline2.Enabled = false;
			}

			this.ChengedEnableOKButton();
		}


		private void NameTextBox_TextChanged(object sender, System.EventArgs e)
		{
			this.ChengedEnableOKButton();
		}

		private void TextBoxWithHeadline1_TextChanged(object sender, System.EventArgs e)
		{
			this.ChengedEnableOKButton();
		}

		private void TextBoxWithHeadline2_TextChanged(object sender, System.EventArgs e)
		{
			this.ChengedEnableOKButton();
		}

		private void RadioButtonHeight_CheckedChanged(object sender, System.EventArgs e)
		{
			// Floor mode uses the floor-height box and disables the direct height; Room mode does
			// the reverse.
			if ( this.radioButtonFloor.Checked )
			{
				this.textBoxWithHeadline1.Enabled = false;
				this.textBoxWithHeadline3.Enabled = true;
				this.labelFloorHeight.Enabled = true;
			}
			else 
			{
				this.textBoxWithHeadline1.Enabled = true;
				this.textBoxWithHeadline3.Enabled = false;
				this.labelFloorHeight.Enabled = false;
			}
		}

		#endregion イベント
	}
}
