/*
 * Holds the options for a rotate command: angle, copy count, copy type, text lock, solo rotate,
 * design-symbol mode, and a rotate-by-line button. The host reads the properties and subscribes to
 * the events. InitPanel picks the copy or the single layout, and AcquireParameters and
 * UpdateParameters load and save the settings under one key prefix. InputMode records that the
 * user typed into the angle box. While it is set, the Angle setter leaves the box alone and each
 * edit raises AngleChanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;

using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Shading;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using Message = System.Windows.Forms.Message;

namespace ValleLia.Commands.Common
{
	/// <summary>
	/// 回転するのに必要な情報
	/// </summary>
	public partial class RotatePanel : System.Windows.Forms.UserControl
		,ICommandChildPanel
	{
		/// <summary>
		/// Becomes true when the angle text changes while the box has focus; only the InputMode
		/// setter clears it.
		/// </summary>
		private bool inputMode;
		/// <summary>
		/// The constructor sets this to true and InitPanel replaces it; it gates CopyCount and
		/// AngleCount.
		/// </summary>
		private bool copyMode;
		
		public event EventHandler InputModeChanged;
		public event EventHandler AngleChanged;
		public event EventHandler ValueChanged;
		public event EventHandler CopyModeChanged;
		public event EventHandler ButtonRotateByLineClickEvent;

		public RotatePanel()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			this.Text = "編集方法";

			#region Initialize combobox
			ValueList vl;
			vl = ValleLia.Application.ValueLists["SmallAngle"];
			if (vl != null)
			{
				angleComboBox.Items.AddRange(vl.GetValueArray());
			}

			// Fills the count list with "1" through "9".
			for (int i=1;i<10;i++)
			{
				int n = i;
				countComboBox.Items.Add(n.ToString());
			}
			#endregion
			copyMode = true;
			// The keys are given in the same order as the designer's ItemImageKeyArray, so item 0
			// shows the first key's image and item 1 the second.
			flatComboBox.ImageList =  ValleLia.Application.SmallImages.CreateImageList(16,16,new string[2] 
				{
					"OnDivide",
					"OnExtend"
				} );
			GC.KeepAlive(this);
		}

		protected void raise_InputModeChanged(object value0, System.EventArgs value1)
		{
			// Copies the delegate to a local first, so a handler removed between the null check
			// and the call cannot cause a null invocation.
			EventHandler ev = this.InputModeChanged;
			if(ev != null)
				ev(value0, value1);
		}		
		
		protected void raise_AngleChanged(object value0, System.EventArgs value1)
		{
			EventHandler ev = this.AngleChanged;
			if(ev != null)
				ev(value0, value1);
		}

		protected void raise_ValueChanged(object value0, System.EventArgs value1)
		{
			EventHandler ev = this.ValueChanged;
			if(ev != null)
				ev(value0, value1);
		}

		protected void raise_CopyModeChanged(object value0, System.EventArgs value1)
		{
			EventHandler ev = this.CopyModeChanged;
			if(ev != null)
				ev(value0, value1);
		}

		protected void raise_ButtonRotateByLineClickEvent(object value0, System.EventArgs value1)
		{
			EventHandler ev = this.ButtonRotateByLineClickEvent;
			if(ev != null)
				ev(value0, value1);
		}

		public bool InputMode 
		{
			get { return inputMode; }
			set 
			{ 
				// Raises InputModeChanged only on a real change; assigning the current value is
				// silent.
				if (inputMode!=value)
				{
					inputMode = value;
					raise_InputModeChanged(this,System.EventArgs.Empty);
				}				
			}
		}

		public double Angle 
		{
			get { return angleComboBox.ValueDouble; }
			set 
			{ 
				// Values pushed by the host are dropped while in input mode or while the box has
				// focus, so they cannot overwrite what the user is typing.
				if (! inputMode && ! angleComboBox.ContainsFocus)     //コンボボックスにフォーカスがあるときはコピーしない
				{
					angleComboBox.ValueDouble = value; 
					angleComboBox.Update();
				}
			}
		}

		public string AngleText
		{
			get 
			{ 
				string s;
				s = angleComboBox.Text; 
				return s;
			}
			set
			{
				angleComboBox.Text = value;
			}
		}

		public bool TextLock
		{
			get
			{
				return textLockCheckBox.Checked;
			}
			set
			{
				textLockCheckBox.Checked = value;
			}
		}

		public bool SoloRotate
		{
			get
			{
				// Returns false while the checkbox is hidden, even if it is checked; the setter is
				// likewise ignored while hidden.
				if( soloCheckBox.Visible)
				{
					if( soloCheckBox.Checked)return true;
				}
				return false;
			}
			set
			{
				if( soloCheckBox.Visible)
				{
					soloCheckBox.Checked = value;
				}
			}
		}

		/// <summary>
		/// 図面記号モードを返します、
		/// チェックボックスが非表示のときはfalseを返します
		/// </summary>
		public bool DesignSymbolMode
		{
			get
			{
				if ( !designSymbolCheckBox.Visible)
					return false;

				return designSymbolCheckBox.Checked;
			}
			set
			{
				if (designSymbolCheckBox.Visible)
				{
					designSymbolCheckBox.Checked = value;
				}
			}
		}

		/// <summary>
		/// SoloRotateのコントロールの可視設定、プロパティを返します
		/// </summary>
		public bool SoloRotateVisible
		{
			get
			{
				return soloCheckBox.Visible;
			}
			set
			{
				soloCheckBox.Visible = value;
				// Hiding the solo checkbox moves the design-symbol checkbox into its place.
				// Showing it again does not move that checkbox back.
				if ( !soloCheckBox.Visible)
				{
					designSymbolCheckBox.Location = soloCheckBox.Location;
				}
			}

		}
		/// <summary>
		/// 図面記号モードの表示状態を返します
		/// </summary>
		public bool DesignSymbolModeVisible
		{
			get
			{
				return designSymbolCheckBox.Visible;
			}
			set
			{
				designSymbolCheckBox.Visible = value;
			}

		}
		/// <summary>
		/// 任意の位置で回転コントロールの有効状態の設定が出き得ます
		/// </summary>
		public bool RotateByLineButtonEnabled
		{
			get
			{
				return RotateByLineButton.Enabled;
			}
			set
			{
				RotateByLineButton.Enabled = value;
			}
		}

		public int CopyCount
		{
			get
			{
				// Returns 1 outside copy mode whatever the box holds; the setter writes to the box
				// in either mode.
				if (copyMode)
				{
					return countComboBox.ValueInteger;
				}
				return 1;
			}
			set
			{
				this.countComboBox.ValueInteger = value;
			}
		}

		public int AngleCount
		{
			get
			{
				int n = 1;
				// Uses the copy count only in copy mode with copy type 0, clamped to at least 1.
				// For example, count 4 with type 0 gives 4, type 1 gives 1, and count 0 with type
				// 0 gives 1.
				if(copyMode && (CopyType==0))
				{
					n = CopyCount;
					if (n<1)n = 1;
				}
				return n;
			}
		}

		/// <summary>
		/// 数値でパネルからドロップダウンリストの取得
		/// </summary>
		public int CopyType
		{
			get
			{
				return flatComboBox.Selected;
			}
			set
			{
				flatComboBox.Selected = value;
			}
		}

		public bool CopyMode
		{
			get { return copyMode; }
		}

		#region Method
		/// <summary>
		/// パネル内容の表示状態を初期化
		/// </summary>
		/// <param name="mode">true:複数　false:単数</param>
		public void InitPanel(bool mode)
		{
			Point pt;
			// In copy mode, the copy-type box goes at the top left and the angle and count boxes
			// share the next row, 22 logical pixels down and 134 apart. The text-lock checkbox
			// goes at 47, and all offsets are scaled by DpiHelper.
			copyMode = mode;
			if (mode)
			{
				int dy, dy2, dx, dx2;
				dx = DpiHelper.ToDevice(3);
				dy = DpiHelper.ToDevice(47);
				dx2 = DpiHelper.ToDevice(134);
				dy2 = DpiHelper.ToDevice(22);
				pt = new Point(0, 0);
				flatComboBox.Location = pt;
				pt = new Point(0, dy2);
				angleComboBox.Location = pt;
				pt = new Point(dx2, dy2);
				countComboBox.Location = pt;
				pt = new Point(dx, dy);
				textLockCheckBox.Location = pt;

				designSymbolCheckBox.Visible = false;
			}
			else
			{
				flatComboBox.Visible = false;
				countComboBox.Visible = false;
			}

			GC.KeepAlive(this);
		}

		public virtual void AcquireParameters()
		{
			string prefix;

			// Keys are formed like "CmdPanel.Common.RotatePanel.CopyCount". The defaults are count
			// 1, type 0, text lock and solo false, and design symbol true.
			prefix = "CmdPanel.Common.RotatePanel.";
			#region CopyMode
			{
				string name = "CopyCount";
				countComboBox.ValueInteger = Parameters.GetInt32(prefix+name,1);
			}
			{
				string name = "CopyType";
				flatComboBox.Selected = Parameters.GetInt32(prefix+name,0);
			}
			#endregion
			#region TextLock
			{
				string name = "TextLock";
				textLockCheckBox.Checked = Parameters.GetBoolean(prefix+name,false);
			}
			#endregion
			#region  SoloRotate
			{
				string name = "SoloRotate";
				soloCheckBox.Checked = Parameters.GetBoolean(prefix+name,false);
			}
			#endregion
			#region  DesignSymbolMode
			{
				string name = "DesignSymbolMode";
				designSymbolCheckBox.Checked = Parameters.GetBoolean(prefix+name,true);
			}
			#endregion
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Writes the same keys as AcquireParameters, reading the controls directly, so the states
		/// of hidden checkboxes are saved too.
		/// </summary>
		public virtual void UpdateParameters()
		{
			string prefix;

			prefix = "CmdPanel.Common.RotatePanel.";
			#region CopyMode
			{
				string name = "CopyCount";
				Parameters.set_Int32(prefix+name,(int) countComboBox.ValueInteger);
			}
			{
				string name = "CopyType";
				Parameters.set_Int32(prefix+name,(int) flatComboBox.Selected);
			}
			#endregion
			#region TextLock
			{
				string name = "TextLock";
				Parameters.set_Boolean(prefix+name,textLockCheckBox.Checked);
			}
			#endregion
			#region  SoloRotate
			{
				string name = "SoloRotate";
				Parameters.set_Boolean(prefix+name,soloCheckBox.Checked);
			}
			#endregion
			#region  DesignSymbolMode
			{
				string name = "DesignSymbolMode";
				Parameters.set_Boolean(prefix+name,designSymbolCheckBox.Checked);
			}
			#endregion
			GC.KeepAlive(this);
		}
		#endregion

		#region Event handler
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Enter pressed in the angle box runs "Cmd.Operation.Enter" on the main form and
			// returns true so the key goes no further; every other key goes to the base handler.
			if (keyData == Keys.Return)
			{
				if (angleComboBox.ContainsFocus)
				{
					string commandName = "Cmd.Operation.Enter"; 
					ValleLia.Application.MainForm.OnCommand(commandName);
					return true;
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void Angle_TextChanged(object sender, System.EventArgs e)
		{
			// Only a change made while the box has focus turns on input mode, so text set through
			// the Angle setter does not.
			if (angleComboBox.ContainsFocus)
			{
				this.InputMode = true;
			}
			if (inputMode)
			{
				raise_AngleChanged(this, System.EventArgs.Empty);
			}
		}

		private void Value_Changed(object sender, System.EventArgs e)
		{
			raise_ValueChanged(this, System.EventArgs.Empty);
		}

		//コンボボックスで値入力した場合の処理
		private void countComboBox_TextChanged(object sender, System.EventArgs e)
		{
			raise_ValueChanged(this, System.EventArgs.Empty);
		}

		private void flatComboBox_SelectedChanged(object sender, System.EventArgs e)
		{
			raise_CopyModeChanged(this, System.EventArgs.Empty);
		}

		public void RotateByLineButton_ButtonClick(object sender,System.EventArgs e)
		{
			raise_ButtonRotateByLineClickEvent(this, System.EventArgs.Empty);
		}
		#endregion
	}
}
