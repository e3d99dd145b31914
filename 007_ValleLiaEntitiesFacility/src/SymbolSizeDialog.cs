/*
 * Shows a fixed dialog for editing twelve symbol size lengths stored in the PurposeMarkSize of a
 * SingleLineSetting. The constructor fills every combo box from one shared value list and selects
 * its first entry. It then calls AcquireParameters, which replaces that default with the stored
 * values. Clicking OK calls UpdateParameters, which writes all twelve boxes back into the same
 * setting object the caller passed in. Cancel has no handler, so the setting keeps its earlier
 * values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime;
using System.Runtime.ExceptionServices;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// サイズ記号長さ設定ダイアログ
	/// </summary>
	public class SymbolSizeDialog : System.Windows.Forms.Form , ValleLia.Forms.IMoveFocusByEnterKey
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label label3;
		private ComboBoxWithHeadline comboBoxWithHeadline12;
		private ComboBoxWithHeadline comboBoxWithHeadline6;
		private ComboBoxWithHeadline comboBoxWithHeadline7;
		private ComboBoxWithHeadline comboBoxWithHeadline4;
		private ComboBoxWithHeadline comboBoxWithHeadline2;
		private ComboBoxWithHeadline comboBoxWithHeadline1;
		private ComboBoxWithHeadline comboBoxWithHeadline3;
		private ComboBoxWithHeadline comboBoxWithHeadline5;
		private ComboBoxWithHeadline comboBoxWithHeadline8;
		private ComboBoxWithHeadline comboBoxWithHeadline9;
		private ComboBoxWithHeadline comboBoxWithHeadline10;
		private ComboBoxWithHeadline comboBoxWithHeadline11;

		///<summary>
		/// Required designer variable.
		///</summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Held by reference and never copied, so UpdateParameters changes the caller's object
		/// directly.
		/// </summary>
		private ValleLia.Tools.SingleLineSetting setting;

		public SymbolSizeDialog(ValleLia.Tools.SingleLineSetting setting)
		{
			
			// If any step below throws, the catch disposes the partly built form and rethrows, so
			// the caller never gets a half-initialised dialog.
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				// Runs after InitializeComponent because it needs the form's controls to exist.
				Application.DpiHelper.SetupDefaultFont(this);

				// Must be assigned before AcquireParameters reads it; a null setting makes that
				// call throw, and the catch below handles it.
				this.setting = setting;

				ValueList lst;
				// When this lookup gives null, no box gets items and the selection guards below do
				// nothing.
				lst = Application.ValueLists["SymbolSizeList1"];
				if(null != lst){
					comboBoxWithHeadline1.Items.AddRange(lst.ToArray());
					comboBoxWithHeadline2.Items.AddRange(lst.ToArray());
					comboBoxWithHeadline3.Items.AddRange(lst.ToArray());
					comboBoxWithHeadline4.Items.AddRange(lst.ToArray());
					comboBoxWithHeadline5.Items.AddRange(lst.ToArray());
					comboBoxWithHeadline6.Items.AddRange(lst.ToArray());
					comboBoxWithHeadline7.Items.AddRange(lst.ToArray());
					comboBoxWithHeadline8.Items.AddRange(lst.ToArray());
					comboBoxWithHeadline9.Items.AddRange(lst.ToArray());
					comboBoxWithHeadline10.Items.AddRange(lst.ToArray());
					comboBoxWithHeadline11.Items.AddRange(lst.ToArray());
					comboBoxWithHeadline12.Items.AddRange(lst.ToArray());

				}
	
				// Selecting index 0 is only a default that AcquireParameters overwrites; the count
				// check avoids setting an index on an empty box.
				if(0 < comboBoxWithHeadline1.Items.Count){
					comboBoxWithHeadline1.SelectedIndex = 0;
				}
				if(0 < comboBoxWithHeadline2.Items.Count){
					comboBoxWithHeadline2.SelectedIndex = 0;
				}
				if(0 < comboBoxWithHeadline3.Items.Count){
					comboBoxWithHeadline3.SelectedIndex = 0;
				}
				if(0 < comboBoxWithHeadline4.Items.Count){
					comboBoxWithHeadline4.SelectedIndex = 0;
				}
				if(0 < comboBoxWithHeadline5.Items.Count){
					comboBoxWithHeadline5.SelectedIndex = 0;
				}
				if(0 < comboBoxWithHeadline6.Items.Count){
					comboBoxWithHeadline6.SelectedIndex = 0;
				}
				if(0 < comboBoxWithHeadline7.Items.Count){
					comboBoxWithHeadline7.SelectedIndex = 0;
				}
				if(0 < comboBoxWithHeadline8.Items.Count){
					comboBoxWithHeadline8.SelectedIndex = 0;
				}
				if(0 < comboBoxWithHeadline9.Items.Count){
					comboBoxWithHeadline9.SelectedIndex = 0;
				}
				if(0 < comboBoxWithHeadline10.Items.Count){
					comboBoxWithHeadline10.SelectedIndex = 0;
				}
				if(0 < comboBoxWithHeadline11.Items.Count){
					comboBoxWithHeadline11.SelectedIndex = 0;
				}
				if (0 < comboBoxWithHeadline12.Items.Count)
				{
					comboBoxWithHeadline12.SelectedIndex = 0;
				}
				// Runs last so that the stored values win over the default selections made above.
				AcquireParameters();
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
			
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void ReleaseResources()
		{
			// InitializeComponent never creates components, so this check normally finds null and
			// skips disposal.
			if (components != null)
			{
				components.Dispose();
			}
			GC.KeepAlive(this);
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(SymbolSizeDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBoxWithHeadline12 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadline6 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadline7 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadline4 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadline2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadline1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadline3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadline5 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadline8 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadline9 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadline10 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadline11 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.SuspendLayout();

			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;

			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// comboBoxWithHeadline12
			// 
			resources.ApplyResources(this.comboBoxWithHeadline12, "comboBoxWithHeadline12");
			this.comboBoxWithHeadline12.MaxLength = 23;
			this.comboBoxWithHeadline12.Name = "comboBoxWithHeadline12";
			this.comboBoxWithHeadline12.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline12.ValueType = ValleLia.Forms.Controls.ValueType.UserDefined;
			// 
			// comboBoxWithHeadline6
			// 
			resources.ApplyResources(this.comboBoxWithHeadline6, "comboBoxWithHeadline6");
			this.comboBoxWithHeadline6.MaxLength = 23;
			this.comboBoxWithHeadline6.Name = "comboBoxWithHeadline6";
			this.comboBoxWithHeadline6.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline6.ValueType = ValleLia.Forms.Controls.ValueType.UserDefined;
			// 
			// comboBoxWithHeadline7
			// 
			resources.ApplyResources(this.comboBoxWithHeadline7, "comboBoxWithHeadline7");
			this.comboBoxWithHeadline7.MaxLength = 23;
			this.comboBoxWithHeadline7.Name = "comboBoxWithHeadline7";
			this.comboBoxWithHeadline7.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline7.ValueType = ValleLia.Forms.Controls.ValueType.UserDefined;
			// 
			// comboBoxWithHeadline4
			// 
			resources.ApplyResources(this.comboBoxWithHeadline4, "comboBoxWithHeadline4");
			this.comboBoxWithHeadline4.MaxLength = 23;
			this.comboBoxWithHeadline4.Name = "comboBoxWithHeadline4";
			this.comboBoxWithHeadline4.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline4.ValueType = ValleLia.Forms.Controls.ValueType.UserDefined;
			// 
			// comboBoxWithHeadline2
			// 
			resources.ApplyResources(this.comboBoxWithHeadline2, "comboBoxWithHeadline2");
			this.comboBoxWithHeadline2.MaxLength = 23;
			this.comboBoxWithHeadline2.Name = "comboBoxWithHeadline2";
			this.comboBoxWithHeadline2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline2.ValueType = ValleLia.Forms.Controls.ValueType.UserDefined;
			// 
			// comboBoxWithHeadline1
			// 
			resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
			this.comboBoxWithHeadline1.MaxLength = 23;
			this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
			this.comboBoxWithHeadline1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline1.ValueType = ValleLia.Forms.Controls.ValueType.UserDefined;

			resources.ApplyResources(this.comboBoxWithHeadline3, "comboBoxWithHeadline3");
			this.comboBoxWithHeadline3.MaxLength = 23;
			this.comboBoxWithHeadline3.Name = "comboBoxWithHeadline3";
			this.comboBoxWithHeadline3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline3.ValueType = ValleLia.Forms.Controls.ValueType.UserDefined;
			// 
			// comboBoxWithHeadline5
			// 
			resources.ApplyResources(this.comboBoxWithHeadline5, "comboBoxWithHeadline5");
			this.comboBoxWithHeadline5.MaxLength = 23;
			this.comboBoxWithHeadline5.Name = "comboBoxWithHeadline5";
			this.comboBoxWithHeadline5.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline5.ValueType = ValleLia.Forms.Controls.ValueType.UserDefined;
			// 
			// comboBoxWithHeadline8
			// 
			resources.ApplyResources(this.comboBoxWithHeadline8, "comboBoxWithHeadline8");
			this.comboBoxWithHeadline8.MaxLength = 23;
			this.comboBoxWithHeadline8.Name = "comboBoxWithHeadline8";
			this.comboBoxWithHeadline8.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline8.ValueType = ValleLia.Forms.Controls.ValueType.UserDefined;
			// 
			// comboBoxWithHeadline9
			// 
			resources.ApplyResources(this.comboBoxWithHeadline9, "comboBoxWithHeadline9");
			this.comboBoxWithHeadline9.MaxLength = 23;
			this.comboBoxWithHeadline9.Name = "comboBoxWithHeadline9";
			this.comboBoxWithHeadline9.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline9.ValueType = ValleLia.Forms.Controls.ValueType.UserDefined;
			// 
			// comboBoxWithHeadline10
			// 
			resources.ApplyResources(this.comboBoxWithHeadline10, "comboBoxWithHeadline10");
			this.comboBoxWithHeadline10.MaxLength = 23;
			this.comboBoxWithHeadline10.Name = "comboBoxWithHeadline10";
			this.comboBoxWithHeadline10.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline10.ValueType = ValleLia.Forms.Controls.ValueType.UserDefined;
			// 
			// comboBoxWithHeadline11
			// 
			resources.ApplyResources(this.comboBoxWithHeadline11, "comboBoxWithHeadline11");
			this.comboBoxWithHeadline11.MaxLength = 23;
			this.comboBoxWithHeadline11.Name = "comboBoxWithHeadline11";
			this.comboBoxWithHeadline11.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline11.ValueType = ValleLia.Forms.Controls.ValueType.UserDefined;
			// 
			// SymbolSizeDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.comboBoxWithHeadline11);
			this.Controls.Add(this.comboBoxWithHeadline10);
			this.Controls.Add(this.comboBoxWithHeadline9);
			this.Controls.Add(this.comboBoxWithHeadline8);
			this.Controls.Add(this.comboBoxWithHeadline5);
			this.Controls.Add(this.comboBoxWithHeadline12);
			this.Controls.Add(this.comboBoxWithHeadline7);
			this.Controls.Add(this.comboBoxWithHeadline6);
			this.Controls.Add(this.comboBoxWithHeadline4);
			this.Controls.Add(this.comboBoxWithHeadline3);
			this.Controls.Add(this.comboBoxWithHeadline2);
			this.Controls.Add(this.comboBoxWithHeadline1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SymbolSizeDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Box numbers do not follow the scale fields one to one. For example, box 4 maps to
		/// Scale50, box 5 to Scale60 and box 12 to ScaleOther. UpdateParameters must keep exactly
		/// this mapping, or values will move between fields on each OK.
		/// </summary>
		public void AcquireParameters() {
			comboBoxWithHeadline1.ValueDouble = setting.PurposeMarkSize.Scale10;
			comboBoxWithHeadline2.ValueDouble = setting.PurposeMarkSize.Scale20;
            comboBoxWithHeadline3.ValueDouble = setting.PurposeMarkSize.Scale30;
			comboBoxWithHeadline4.ValueDouble = setting.PurposeMarkSize.Scale50;
			comboBoxWithHeadline5.ValueDouble = setting.PurposeMarkSize.Scale60;
			comboBoxWithHeadline6.ValueDouble = setting.PurposeMarkSize.Scale100;
			comboBoxWithHeadline7.ValueDouble = setting.PurposeMarkSize.Scale200;
			comboBoxWithHeadline8.ValueDouble = setting.PurposeMarkSize.Scale300;
			comboBoxWithHeadline9.ValueDouble = setting.PurposeMarkSize.Scale400;
			comboBoxWithHeadline10.ValueDouble = setting.PurposeMarkSize.Scale500;
			comboBoxWithHeadline11.ValueDouble = setting.PurposeMarkSize.Scale600;
			comboBoxWithHeadline12.ValueDouble = setting.PurposeMarkSize.ScaleOther;
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Reverses the mapping in AcquireParameters field by field. It does no validation and
		/// returns true in every case, so callers cannot detect a rejected value from the result.
		/// </summary>
		public Boolean UpdateParameters() {
			setting.PurposeMarkSize.Scale10 = comboBoxWithHeadline1.ValueDouble;
			setting.PurposeMarkSize.Scale20 = comboBoxWithHeadline2.ValueDouble;
			setting.PurposeMarkSize.Scale30 = comboBoxWithHeadline3.ValueDouble;
			setting.PurposeMarkSize.Scale50 = comboBoxWithHeadline4.ValueDouble;
			setting.PurposeMarkSize.Scale60 = comboBoxWithHeadline5.ValueDouble;
			setting.PurposeMarkSize.Scale100 = comboBoxWithHeadline6.ValueDouble;
			setting.PurposeMarkSize.Scale200 = comboBoxWithHeadline7.ValueDouble;
			setting.PurposeMarkSize.Scale300 = comboBoxWithHeadline8.ValueDouble;
			setting.PurposeMarkSize.Scale400 = comboBoxWithHeadline9.ValueDouble;
			setting.PurposeMarkSize.Scale500 = comboBoxWithHeadline10.ValueDouble;
			setting.PurposeMarkSize.Scale600 = comboBoxWithHeadline11.ValueDouble;
			setting.PurposeMarkSize.ScaleOther = comboBoxWithHeadline12.ValueDouble;
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Registers boxes 1 through 12 in that order, all with the same group argument 0; the OK
		/// and Cancel buttons are not added.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
			list.Add(comboBoxWithHeadline1, 0);
			list.Add(comboBoxWithHeadline2, 0);
			list.Add(comboBoxWithHeadline3, 0);
			list.Add(comboBoxWithHeadline4, 0);
			list.Add(comboBoxWithHeadline5, 0);
			list.Add(comboBoxWithHeadline6, 0);
			list.Add(comboBoxWithHeadline7, 0);
			list.Add(comboBoxWithHeadline8, 0);
			list.Add(comboBoxWithHeadline9, 0);
			list.Add(comboBoxWithHeadline10, 0);
			list.Add(comboBoxWithHeadline11, 0);
			list.Add(comboBoxWithHeadline12, 0);


			GC.KeepAlive(this);
		}


		/// <summary>
		/// Cancel has no handler, so values reach the setting only through this click, before the
		/// dialog returns its OK result.
		/// </summary>
		private void buttonOK_Click(Object sender, EventArgs   e) {
			UpdateParameters();
		}

		/// <summary>
		/// On the disposing path, the finally ensures base.Dispose(true) still runs if releasing
		/// components throws. The finalizer path only calls the base.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(Boolean disposing) {
			if (disposing) {
				try {
					ReleaseResources();
				}
				finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}
	}
}
