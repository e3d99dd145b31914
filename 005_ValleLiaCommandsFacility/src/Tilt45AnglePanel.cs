/*
 * Shows an angle picker with 30, 45 and 60 as presets and exposes the chosen value as Angle. The
 * value is loaded from and saved to the shared Parameters store under a key that starts with the
 * command key given to the constructor, so each command keeps its own angle. Text edits are passed
 * on to listeners through AngleTextChanged.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Commands;
using ValleLia.Commands.Parts;
using ValleLia.Commands.Fabricate;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Facility;

using static ValleLia.Application;

namespace ValleLia.Commands.Facility {
	public class Tilt45AnglePanel : UserControl, ICommandChildPanel {
		private ComboBoxWithHeadline comboBoxWithHeadlineAngle;
		private System.ComponentModel.Container components = null;
		string commandKey;
		public Tilt45AnglePanel(string key)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "角度";
			this.comboBoxWithHeadlineAngle.Title = "角度";
			this.comboBoxWithHeadlineAngle.Items.Add(30.0);
			this.comboBoxWithHeadlineAngle.Items.Add(45.0);
			this.comboBoxWithHeadlineAngle.Items.Add(60.0);
			// The key is kept for AcquireParameters and UpdateParameters, which both build their
			// storage key from it.
			commandKey = key;
		}

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try
				{
					if(components != null)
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

		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Tilt45AnglePanel));
			this.comboBoxWithHeadlineAngle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.SuspendLayout();
			// 
			// comboBoxWithHeadlineAngle
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineAngle, "comboBoxWithHeadlineAngle");
			this.comboBoxWithHeadlineAngle.Name = "comboBoxWithHeadlineAngle";
			this.comboBoxWithHeadlineAngle.ValueType = ValleLia.Forms.Controls.ValueType.DOUBLE;
			this.comboBoxWithHeadlineAngle.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineAngle_TextChanged);
			// 
			// Tilt45AnglePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBoxWithHeadlineAngle);
			this.Name = "Tilt45AnglePanel";
			this.ResumeLayout(false);

		}
		#endregion
		public double Angle {
			get {
				return this.comboBoxWithHeadlineAngle.ValueDouble;
			}
			set {
				this.comboBoxWithHeadlineAngle.ValueDouble = value;
			}
		}
		public event EventHandler AngleTextChanged;
		#region ICommandChildPanel メンバ

		public virtual void AcquireParameters()
		{
			string key;
			key = this.commandKey + "CmdPanel.General.Tilt45AnglePanel.Angle";
			// The second argument, 45.0, is the middle preset, and the value read goes through the
			// Angle setter into the combo box.
			this.Angle = Parameters.GetDouble(key, 45.0);
		}

		public virtual void UpdateParameters()
		{
			string key;
			key = this.commandKey + "CmdPanel.General.Tilt45AnglePanel.Angle";
			Parameters.SetDouble(key, this.Angle);
		}
		#endregion

		private void comboBoxWithHeadlineAngle_TextChanged(object sender, EventArgs e)
		{
			// Re-raises the combo box's text change with this panel as sender, so listeners need
			// not reach into the child control.
			AngleTextChanged?.Invoke(this, e);
		}

	}
}
