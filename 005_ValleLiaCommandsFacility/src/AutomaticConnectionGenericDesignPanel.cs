/*
 * A panel with one paint check box for automatic connection. Its stored value is kept separately
 * for each setting type. Keys take the form "Cmd.Facility.AutomaticConnection" plus the
 * settingType name plus "DesignPanel.IsPaintEntity". For example, a setting type whose name is X
 * uses Cmd.Facility.AutomaticConnectionXDesignPanel.IsPaintEntity. Toggling the box raises
 * PanelChanged, but only after AcquireParameters has run.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;

namespace ValleLia.Commands.Facility
{
	public class AutomaticConnectionGenericDesignPanel : UserControl, ICommandChildPanel
	{
		#region State
		private bool isInitialized;
		/// <summary>
		/// This is fixed at construction. Its ToString() name becomes part of every parameter key,
		/// so panels built with different setting types do not share a stored value.
		/// </summary>
		private Tools.AutomaticConnectionSettingType settingType;
		#endregion

		#region Controls
		private System.Windows.Forms.CheckBox paintCheckBox;
		private System.ComponentModel.Container components = null;
		#endregion

		#region Constructor
		public AutomaticConnectionGenericDesignPanel(Tools.AutomaticConnectionSettingType settingType)
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.settingType = settingType;

			this.Text = "表示";
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.paintCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// paintCheckBox
			// 
			this.paintCheckBox.Location = new System.Drawing.Point(3, 0);
			this.paintCheckBox.Name = "paintCheckBox";
			this.paintCheckBox.Size = new System.Drawing.Size(97, 22);
			this.paintCheckBox.TabIndex = 0;
			this.paintCheckBox.Text = "ペイントする";
			this.paintCheckBox.UseVisualStyleBackColor = true;
			this.paintCheckBox.CheckedChanged += new System.EventHandler(this.PaintCheckBox_CheckedChanged);
			// 
			// AutomaticConnectionGenericDesignPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.paintCheckBox);
			this.Name = "AutomaticConnectionGenericDesignPanel";
			this.Size = new System.Drawing.Size(100, 66);
			this.ResumeLayout(false);
		}
		#endregion

		#region Event
		/// <summary>
		/// パネルに変更があったとき発生します。
		/// </summary>
		[Category(@"Event")]
		public event EventHandler PanelChanged;

		/// <summary>
		/// PanelChanged イベントを発生させます。
		/// </summary>
		protected void OnPanelChanged()
		{
			// The handler is copied to a local before the null test so a concurrent unsubscribe
			// cannot cause a null call. The event args are always null.
			EventHandler handler = PanelChanged;
			if (handler != null)
				handler(this, null);
		}
		#endregion

		#region Properties
		/// <summary>
		/// ペイントするか取得・設定します。
		/// </summary>
		public bool IsPaintEntity
		{
			get { return paintCheckBox.Checked; }
			set { paintCheckBox.Checked = value; }
		}
		#endregion

		#region ICommandChildPanel メンバ
		/// <summary>
		/// 設定値を取得して、それぞれのコントロールに反映します。
		/// </summary>
		public virtual void AcquireParameters()
		{
			string rootkey;
			string key;

			// Both methods build the same prefix in the same way, so changing one requires
			// changing the other.
			rootkey = @"Cmd.Facility.AutomaticConnection";
			rootkey += this.settingType.ToString();
			rootkey += @"DesignPanel.";

			key = "IsPaintEntity";
			// An absent key gives false. Setting the property here fires CheckedChanged before
			// isInitialized becomes true, so the first load stays silent.
			this.IsPaintEntity = Parameters.GetBoolean(rootkey + key, false);

			isInitialized = true;
		}
		/// <summary>
		/// それぞれのコントロールから設定値を設定のファイルに書き出します。
		/// </summary>
		public virtual void UpdateParameters()
		{
			string rootkey;
			string key;

			rootkey = @"Cmd.Facility.AutomaticConnection";
			rootkey += this.settingType.ToString();
			rootkey += @"DesignPanel.";

			key = "IsPaintEntity";
			Parameters.set_Boolean(rootkey + key, this.IsPaintEntity);

		}
		#endregion

		private void PaintCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// This ignores changes made before the first AcquireParameters.
			if (isInitialized == false)
				return;
			OnPanelChanged();
		}
	}
}
