/*
 * A dialog for entering a wiring material's group name and material name and, only when the kind
 * is wire, its outer size, conductor area, conductor outer size and unit weight. The caller
 * constructs it with a flag, a kind and a list of material info, fills the boxes through the
 * properties, shows it, and reads the same properties back. Every box's TextChanged runs one
 * handler that decides whether OK may be pressed. OnShown copies the group and material names as
 * they stand when the dialog appears.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using SW = System.Windows;
using Application = ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// WiringMaterialAddDialog の概要の説明です。
	/// </summary>
	public class WiringMaterialAddDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private ValleLia.Forms.Controls.ValueBox textBoxGroup;
		private ValleLia.Forms.Controls.ValueBox textBoxName;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private ValleLia.Forms.Controls.ValueBox conductorAreaValueBox;
		private System.Windows.Forms.Label label3;
		private ValleLia.Forms.Controls.ValueBox conductorOutSizeValueBox;
		private System.Windows.Forms.Label label4;
		private ValleLia.Forms.Controls.ValueBox outSizeValueBox;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private ValleLia.Forms.Controls.ValueBox unitWeightValueBox;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		private List<WiringMaterialInfo> wiringMaterialInfo;

		private String selectedGroupName;
		private String selectedMaterialName;

		private WiringMaterialInfo.KindFlags selectedKind;

		public WiringMaterialAddDialog(bool editType, WiringMaterialInfo.KindFlags kind, List<WiringMaterialInfo> info)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			this.InitializeComponent();
			// Set after InitializeComponent, which sets the border style to None; if this line
			// came first, that value would replace it.
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			// The flag only chooses which of the two titles the window shows.
			if (editType)
				this.Text = "材料の追加";
			else
				this.Text = "材料の編集";
			this.wiringMaterialInfo = info;
			this.selectedKind = kind;
			// A wire keeps all fields. Any other kind hides four labels and four value boxes and
			// shrinks the form by four rows of one label and one box. For example, a 12-pixel
			// label and a 20-pixel box remove (12 + 20) * 4 = 128 pixels.
			if (kind == WiringMaterialInfo.KindFlags.wire)
				return;
			int diff = (this.label3.Height + this.outSizeValueBox.Height) * 4;
			this.Height -= diff;
			this.label3.Visible = false;
			this.label4.Visible = false;
			this.label5.Visible = false;
			this.label6.Visible = false;
			this.outSizeValueBox.Visible = false;
			this.conductorAreaValueBox.Visible = false;
			this.conductorOutSizeValueBox.Visible = false;
			this.unitWeightValueBox.Visible = false;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void DisposeComponents()
		{
			if( components != null )
				components.Dispose();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The finally block makes the base form dispose even if disposing the components
				// throws.
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose( true );
				}
				return;
			}
			base.Dispose( false );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WiringMaterialAddDialog));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxGroup = new ValueBox();
			this.textBoxName = new ValueBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.conductorAreaValueBox = new ValueBox();
			this.label3 = new System.Windows.Forms.Label();
			this.conductorOutSizeValueBox = new ValueBox();
			this.label4 = new System.Windows.Forms.Label();
			this.outSizeValueBox = new ValueBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.unitWeightValueBox = new ValueBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// textBoxGroup
			// 
			resources.ApplyResources(this.textBoxGroup, "textBoxGroup");
			this.textBoxGroup.Name = "textBoxGroup";
			this.textBoxGroup.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// textBoxName
			// 
			resources.ApplyResources(this.textBoxName, "textBoxName");
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// conductorAreaValueBox
			// 
			resources.ApplyResources(this.conductorAreaValueBox, "conductorAreaValueBox");
			this.conductorAreaValueBox.Name = "conductorAreaValueBox";
			this.conductorAreaValueBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// conductorOutSizeValueBox
			// 
			resources.ApplyResources(this.conductorOutSizeValueBox, "conductorOutSizeValueBox");
			this.conductorOutSizeValueBox.Name = "conductorOutSizeValueBox";
			this.conductorOutSizeValueBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// outSizeValueBox
			// 
			resources.ApplyResources(this.outSizeValueBox, "outSizeValueBox");
			this.outSizeValueBox.Name = "outSizeValueBox";
			this.outSizeValueBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// unitWeightValueBox
			// 
			resources.ApplyResources(this.unitWeightValueBox, "unitWeightValueBox");
			this.unitWeightValueBox.Name = "unitWeightValueBox";
			this.unitWeightValueBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// WiringMaterialAddDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.outSizeValueBox);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.conductorOutSizeValueBox);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.conductorAreaValueBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.textBoxGroup);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.unitWeightValueBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WiringMaterialAddDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion
		#region グループの名前
		public string GroupName
		{
			set{ this.textBoxGroup.Text = value; }
			get{ return this.textBoxGroup.Text; }
		}
		#endregion
		#region 材料の名前
		public string MaterialName
		{
			set{ this.textBoxName.Text = value; }
			get{ return this.textBoxName.Text; }
		}
		#endregion
		#region 外径
		public double OutSize
		{
			set{ this.outSizeValueBox.Text = value.ToString(); }
			get{ return StringConvert.ToDouble( this.outSizeValueBox.Text ); }
		}
		#endregion
		#region 導体断面積
		public double ConductorArea
		{
			set{ this.conductorAreaValueBox.Text = value.ToString(); }
			get{ return StringConvert.ToDouble( this.conductorAreaValueBox.Text ); }
		}
		#endregion	
		#region 導体外径
		public double ConductorOutSize
		{
			set{ this.conductorOutSizeValueBox.Text = value.ToString(); }
			get{ return StringConvert.ToDouble( this.conductorOutSizeValueBox.Text ); }
		}
		#endregion
		#region 単位重量
		public double UnitWeight
		{
			set{ this.unitWeightValueBox.Text = value.ToString(); }
			get{ return StringConvert.ToDouble( this.unitWeightValueBox.Text ); }
		}
		#endregion

		#region IMoveFocusByEnterKey メンバ
		/// <summary>
		/// エンターキーで入力項目間を移動するための設定
		/// </summary>
		/// <param name="list">入力項目情報</param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Registers the six input boxes, all with 0, in the order they are added here.
			list.Add(textBoxGroup, 0);
			list.Add(textBoxName, 0);
			list.Add(outSizeValueBox, 0);
			list.Add(conductorAreaValueBox, 0);
			list.Add(conductorOutSizeValueBox, 0);
			list.Add(unitWeightValueBox, 0);
		}
		#endregion

		/// <summary>
		/// Only the group and name decide the result. The numeric boxes also raise this handler,
		/// but their text is never checked.
		/// </summary>
		private void TextBox_TextChanged(object sender, EventArgs e)
		{
			bool isEnabled = false;
			if (!String.IsNullOrEmpty(textBoxGroup.Text)
				&& !String.IsNullOrEmpty(textBoxName.Text))
			{
				isEnabled = true;
			}

			buttonOK.Enabled = isEnabled;
		}

		/// <summary>
		/// OnShownイベントハンドラ
		/// </summary>
		/// <param name="e"></param>
		protected override void OnShown(EventArgs e)
		{
			// Runs after the caller has filled the properties, so these fields hold the values the
			// dialog opened with.
			this.selectedGroupName		= this.GroupName;
			this.selectedMaterialName	= this.MaterialName;
		}
	}
}
