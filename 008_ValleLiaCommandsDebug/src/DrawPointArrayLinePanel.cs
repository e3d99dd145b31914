/*
 * Option panel for joining the points with lines: whether to connect them, show arrows, close the
 * shape, fill it, and still draw the points. Child controls that match the type check in the
 * constructor relay their changes to the PanelChanged event. The public properties combine the raw
 * control states so a dependent option reads as off when the option it depends on is off.
 * AcquireParameters and UpdateParameters load and save the raw states under one key prefix, so
 * choices made under a disabled option are kept.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Drawing;

namespace ValleLia.Commands.Debug
{
	/// <summary>
	/// DrawPointArrayLinePanel の概要の説明です。
	/// </summary>
	public class DrawPointArrayLinePanel : UserControl, ICommandChildPanel
	{
		private ValleLia.Forms.Controls.CheckBox checkBoxUseLine;
		private ValleLia.Forms.Controls.CheckBox checkArrow;
		private ValleLia.Forms.Controls.CheckBox checkBoxClosed;
		private ValleLia.Forms.Controls.ComboBox comboBoxPaint;
		private ValleLia.Forms.Controls.CheckBox checkBoxAlwaysValvavan;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		private const string PrefixParameters = "CmdPanel.Common.Debug.DrawPointArrayLinePanel.";

		/// <summary>
		/// DrawPointArrayLinePanel
		/// </summary>
		public DrawPointArrayLinePanel()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			// Runs after InitializeComponent so the controls exist; a child that is a WinForms
			// CheckBox or the ValleLia ComboBox relays its change event through ControlChanged.
			foreach(Control control in this.Controls)
			{
				if(control is System.Windows.Forms.CheckBox)
				{
					((System.Windows.Forms.CheckBox)control).CheckedChanged += new System.EventHandler(ControlChanged);
				}
				else if(control is ValleLia.Forms.Controls.ComboBox)
				{
					((ValleLia.Forms.Controls.ComboBox)control).SelectedIndexChanged += new System.EventHandler(ControlChanged);
				}
			}

			this.Text = "線";
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.checkBoxUseLine = new ValleLia.Forms.Controls.CheckBox();
			this.checkArrow = new ValleLia.Forms.Controls.CheckBox();
			this.checkBoxClosed = new ValleLia.Forms.Controls.CheckBox();
			this.comboBoxPaint = new ValleLia.Forms.Controls.ComboBox();
			this.checkBoxAlwaysValvavan = new ValleLia.Forms.Controls.CheckBox();
			this.SuspendLayout();
			// 
			// checkBoxUseLine
			// 
			this.checkBoxUseLine.Location = new System.Drawing.Point(3, 0);
			this.checkBoxUseLine.Margin = new System.Windows.Forms.Padding(0);
			this.checkBoxUseLine.Name = "checkBoxUseLine";
			this.checkBoxUseLine.Size = new System.Drawing.Size(70, 22);
			this.checkBoxUseLine.TabIndex = 0;
			this.checkBoxUseLine.Text = "線で結ぶ";
			this.checkBoxUseLine.CheckedChanged += new System.EventHandler(this.CheckBoxUseLine_CheckedChanged);
			// 
			// checkArrow
			// 
			this.checkArrow.Enabled = false;
			this.checkArrow.Location = new System.Drawing.Point(73, 0);
			this.checkArrow.Margin = new System.Windows.Forms.Padding(0);
			this.checkArrow.Name = "checkArrow";
			this.checkArrow.Size = new System.Drawing.Size(100, 22);
			this.checkArrow.TabIndex = 1;
			this.checkArrow.Text = "矢印を表示する";
			// 
			// checkBoxClosed
			// 
			this.checkBoxClosed.Enabled = false;
			this.checkBoxClosed.Location = new System.Drawing.Point(255, 0);
			this.checkBoxClosed.Margin = new System.Windows.Forms.Padding(0);
			this.checkBoxClosed.Name = "checkBoxClosed";
			this.checkBoxClosed.Size = new System.Drawing.Size(100, 22);
			this.checkBoxClosed.TabIndex = 4;
			this.checkBoxClosed.Text = "閉領域とする";
			this.checkBoxClosed.CheckedChanged += new System.EventHandler(this.CheckBoxClosed_CheckedChanged);
			this.checkBoxClosed.EnabledChanged += new System.EventHandler(this.CheckBoxClosed_EnabledChanged);
			// 
			// comboBoxPaint
			// 
			this.comboBoxPaint.BoxOnly = true;
			this.comboBoxPaint.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPaint.Enabled = false;
			this.comboBoxPaint.Items.AddRange(new object[] {
            "塗りなし",
            "半透明",
            "塗りつぶし"});
			this.comboBoxPaint.Location = new System.Drawing.Point(273, 22);
			this.comboBoxPaint.MaxLength = 32766;
			this.comboBoxPaint.Name = "comboBoxPaint";
			this.comboBoxPaint.SelectedIndex = 0;
			this.comboBoxPaint.Size = new System.Drawing.Size(99, 22);
			this.comboBoxPaint.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxPaint.TabIndex = 5;
			this.comboBoxPaint.Value = "塗りなし";
			// 
			// checkBoxAlwaysValvavan
			// 
			this.checkBoxAlwaysValvavan.Enabled = false;
			this.checkBoxAlwaysValvavan.Location = new System.Drawing.Point(73, 22);
			this.checkBoxAlwaysValvavan.Margin = new System.Windows.Forms.Padding(0);
			this.checkBoxAlwaysValvavan.Name = "checkBoxAlwaysValvavan";
			this.checkBoxAlwaysValvavan.Size = new System.Drawing.Size(173, 22);
			this.checkBoxAlwaysValvavan.TabIndex = 3;
			this.checkBoxAlwaysValvavan.Text = "線で結べる時でも点を描画する";
			// 
			// DrawPointArrayLinePanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.checkBoxAlwaysValvavan);
			this.Controls.Add(this.comboBoxPaint);
			this.Controls.Add(this.checkBoxClosed);
			this.Controls.Add(this.checkArrow);
			this.Controls.Add(this.checkBoxUseLine);
			this.Name = "DrawPointArrayLinePanel";
			this.Size = new System.Drawing.Size(376, 66);
			this.ResumeLayout(false);
		}
		#endregion

		#region サードパーティ製コンポーネント用の定義

		#region PanelChanged（イベント）

		/// <summary>
		/// PanelChanged（イベント）
		/// </summary>
		public event System.EventHandler PanelChanged;


		#endregion
		#endregion

		#region プロパティ

		#region 公開プロパティ

		/// <summary>
		/// UseLine
		/// </summary>
		public bool UseLine
		{
			get
			{
				return checkBoxUseLine.Checked;
			}
			set
			{
				checkBoxUseLine.Checked = value;
			}
		}
		/// <summary>
		/// ShowArrow
		/// </summary>
		public bool ShowArrow
		{
			get
			{
				// Arrows count only when lines are drawn; a checked but disabled arrow box reads
				// as false.
				return UseLine && ShowArrowRaw;
			}
		}
		/// <summary>
		/// Closed
		/// </summary>
		public bool Closed
		{
			get
			{
				return UseLine && ClosedRaw;
			}
		}
		/// <summary>
		/// Paint
		/// </summary>
		public PaintFlags Paint
		{
			get
			{
				// Fill applies only to a closed shape, which itself needs UseLine; otherwise None.
				return (Closed) ? PaintRaw : PaintFlags.None;
			}
		}
		/// <summary>
		/// AlwaysValvavan
		/// </summary>
		public bool AlwaysValvavan
		{
			get
			{
				// Without lines the points are the only output, so this reads true whatever the
				// checkbox holds.
				return (UseLine) ? AlwaysValvavanRaw : true;
			}
		}

		#endregion

		#region 非公開プロパティ

		/// <summary>
		/// ShowArrowRaw
		/// </summary>
		private bool ShowArrowRaw
		{
			get
			{
				return checkArrow.Checked;
			}
			set
			{
				checkArrow.Checked = value;
			}
		}
		/// <summary>
		/// ClosedRaw
		/// </summary>
		private bool ClosedRaw
		{
			get
			{
				return checkBoxClosed.Checked;
			}
			set
			{
				checkBoxClosed.Checked = value;
			}
		}
		/// <summary>
		/// PaintRaw
		/// </summary>
		private PaintFlags PaintRaw
		{
			get
			{
				int index = comboBoxPaint.SelectedIndex;

				// Index 1 maps to Transparency, 2 to Solid, and 0 or no selection (-1) to None.
				return (index == 1) ? PaintFlags.Transparency :
					(index == 2) ? PaintFlags.Solid :
					/* else       */ PaintFlags.None;
			}
			set
			{
				// Any flag other than Transparency or Solid selects index 0.
				if(value == PaintFlags.Transparency)
				{
					comboBoxPaint.SelectedIndex = 1;
				}
				else if(value == PaintFlags.Solid)
				{
					comboBoxPaint.SelectedIndex = 2;
				}
				else
				{
					comboBoxPaint.SelectedIndex = 0;
				}
			}
		}
		/// <summary>
		/// AlwaysValvavanRaw
		/// </summary>
		private bool AlwaysValvavanRaw
		{
			get
			{
				return checkBoxAlwaysValvavan.Checked;
			}
			set
			{
				checkBoxAlwaysValvavan.Checked = value;
			}
		}
		#endregion

		#endregion

		#region メソッド

		#region 公開メソッド

		/// <summary>
		/// AcquireParameters
		/// </summary>
		public virtual void AcquireParameters()
		{
			// UseLine is set first; when its value changes, CheckBoxUseLine_CheckedChanged enables
			// or disables the other controls before their values are loaded.
			UseLine = Parameters.GetBoolean(PrefixParameters + "UseLine", true);
			ShowArrowRaw = Parameters.GetBoolean(PrefixParameters + "ShowArrow", true);
			ClosedRaw = Parameters.GetBoolean(PrefixParameters + "Closed", true);
			PaintRaw = Parameters.GetEnum<PaintFlags>(PrefixParameters + "Paint", PaintFlags.Transparency);
			AlwaysValvavanRaw = Parameters.GetBoolean(PrefixParameters + "AlwaysValvavan", true);
		}
		/// <summary>
		/// UpdateParameters
		/// </summary>
		public virtual void UpdateParameters()
		{
			// Raw states are saved rather than the gated properties, so arrow, closed and fill
			// choices survive while lines are off.
			Parameters.set_Boolean(PrefixParameters + "UseLine", UseLine);
			Parameters.set_Boolean(PrefixParameters + "ShowArrow", ShowArrowRaw);
			Parameters.set_Boolean(PrefixParameters + "Closed", ClosedRaw);
			Parameters.SetValue<PaintFlags>(PrefixParameters + "Paint", PaintRaw);
			Parameters.set_Boolean(PrefixParameters + "AlwaysValvavan", AlwaysValvavanRaw);
		}

		#endregion

		#region 非公開メソッド

		/// <summary>
		/// ControlChanged
		/// </summary>
		private void ControlChanged(object sender, System.EventArgs e)
		{
			// Raised only when a handler is attached; the sender passed on is the control that
			// changed.
			if(PanelChanged != null)
			{
				PanelChanged(sender, e);
			}
		}
		/// <summary>
		/// CheckBoxUseLine_CheckedChanged
		/// </summary>
		private void CheckBoxUseLine_CheckedChanged(object sender, EventArgs e)
		{
			bool use = this.UseLine;

			foreach(Control control in this.Controls)
			{
				// The paint combo is skipped because its state depends on Closed; changing
				// checkBoxClosed.Enabled raises CheckBoxClosed_EnabledChanged, which sets it.
				if(control == checkBoxUseLine || control == comboBoxPaint)
				{
					continue;
				}
				control.Enabled = use;
			}

		}
		/// <summary>
		/// CheckBoxClosed_CheckedChanged
		/// </summary>
		private void CheckBoxClosed_CheckedChanged(object sender, EventArgs e)
		{
			// Closed includes UseLine, so the combo is enabled only when both boxes are checked.
			this.comboBoxPaint.Enabled = this.Closed;
		}
		/// <summary>
		/// CheckBoxClosed_EnabledChanged
		/// </summary>
		private void CheckBoxClosed_EnabledChanged(object sender, EventArgs e)
		{
			this.comboBoxPaint.Enabled = this.Closed;
		}

		#endregion

		#endregion
	}
}
