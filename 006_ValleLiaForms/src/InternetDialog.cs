/*
 * Edits proxy settings in a modal WinForms dialog, working on the public InternetInfos object,
 * which must be assigned before the form loads or the Load handler will throw. On Load the stored
 * settings are read into the controls, then the checkbox handler is run to set which controls are
 * enabled. On OK the controls are copied back and saved. The proxy checkbox enables or disables
 * every type button and field. When it is checked, it defers to the radio handler, which enables
 * address, port, user and password only for type 1 and the URL field only for type 2.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using static ValleLia.Application;

namespace ValleLia.Forms
{
	public class InternetDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private ValleLia.Forms.Controls.ValueBox textBoxPort;
		private ValleLia.Forms.Controls.ValueBox textBoxAddress;
		private System.Windows.Forms.CheckBox checkBoxProxy;
		private System.Windows.Forms.RadioButton radioButtonType1;
		private System.Windows.Forms.Label labelMsg;
		private ValleLia.Forms.Controls.ValueBox textBoxUser;
		private ValleLia.Forms.Controls.ValueBox textBoxPswd;
		private System.Windows.Forms.RadioButton radioButtonType2;
		private ValleLia.Forms.Controls.ValueBox textBoxUrl;
		private System.Windows.Forms.RadioButton radioButtonType0;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ValleLia.Tools.InternetInfos InternetInfos;

		public InternetDialog()
		{
			// If InitializeComponent or the font setup throws, the finally block disposes the
			// half-built form before the exception propagates.
			bool constructed = false;
			try
			{
				InitializeComponent();
				// InitializeComponent ends by setting the border to None, so this must come after
				// it to take effect.
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
				DpiHelper.SetupDefaultFont(this);
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        private void DisposeComponents()
        {
            System.ComponentModel.Container container = components;
            if (container != null)
            {
                container.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InternetDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.textBoxPort = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxAddress = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxProxy = new System.Windows.Forms.CheckBox();
            this.radioButtonType1 = new System.Windows.Forms.RadioButton();
            this.labelMsg = new System.Windows.Forms.Label();
            this.textBoxUser = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxPswd = new ValleLia.Forms.Controls.ValueBox();
            this.radioButtonType2 = new System.Windows.Forms.RadioButton();
            this.textBoxUrl = new ValleLia.Forms.Controls.ValueBox();
            this.radioButtonType0 = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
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
            // 
            // textBoxPort
            // 
            resources.ApplyResources(this.textBoxPort, "textBoxPort");
            this.textBoxPort.Name = "textBoxPort";
            this.textBoxPort.PasswordChar = '\0';
            // 
            // textBoxAddress
            // 
            resources.ApplyResources(this.textBoxAddress, "textBoxAddress");
            this.textBoxAddress.Name = "textBoxAddress";
            this.textBoxAddress.PasswordChar = '\0';
            // 
            // checkBoxProxy
            // 
            resources.ApplyResources(this.checkBoxProxy, "checkBoxProxy");
            this.checkBoxProxy.Name = "checkBoxProxy";
            this.checkBoxProxy.UseVisualStyleBackColor = true;
            this.checkBoxProxy.CheckedChanged += new System.EventHandler(this.checkBoxProxy_CheckedChanged);
            // 
            // radioButtonType1
            // 
            resources.ApplyResources(this.radioButtonType1, "radioButtonType1");
            this.radioButtonType1.Name = "radioButtonType1";
            this.radioButtonType1.TabStop = true;
            this.radioButtonType1.UseVisualStyleBackColor = true;
            this.radioButtonType1.CheckedChanged += new System.EventHandler(this.radioButtonType_CheckedChanged);
            // 
            // labelMsg
            // 
            resources.ApplyResources(this.labelMsg, "labelMsg");
            this.labelMsg.Name = "labelMsg";
            // 
            // textBoxUser
            // 
            resources.ApplyResources(this.textBoxUser, "textBoxUser");
            this.textBoxUser.Name = "textBoxUser";
            this.textBoxUser.PasswordChar = '\0';
            // 
            // textBoxPswd
            // 
            resources.ApplyResources(this.textBoxPswd, "textBoxPswd");
            this.textBoxPswd.Name = "textBoxPswd";
            this.textBoxPswd.PasswordChar = '*';
            // 
            // radioButtonType2
            // 
            resources.ApplyResources(this.radioButtonType2, "radioButtonType2");
            this.radioButtonType2.Name = "radioButtonType2";
            this.radioButtonType2.TabStop = true;
            this.radioButtonType2.UseVisualStyleBackColor = true;
            this.radioButtonType2.CheckedChanged += new System.EventHandler(this.radioButtonType_CheckedChanged);
            // 
            // textBoxUrl
            // 
            resources.ApplyResources(this.textBoxUrl, "textBoxUrl");
            this.textBoxUrl.Name = "textBoxUrl";
            this.textBoxUrl.PasswordChar = '\0';
            // 
            // radioButtonType0
            // 
            resources.ApplyResources(this.radioButtonType0, "radioButtonType0");
            this.radioButtonType0.Name = "radioButtonType0";
            this.radioButtonType0.TabStop = true;
            this.radioButtonType0.UseVisualStyleBackColor = true;
            this.radioButtonType0.CheckedChanged += new System.EventHandler(this.radioButtonType_CheckedChanged);
            // 
            // InternetDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.radioButtonType2);
            this.Controls.Add(this.radioButtonType0);
            this.Controls.Add(this.radioButtonType1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.textBoxUrl);
            this.Controls.Add(this.textBoxPswd);
            this.Controls.Add(this.textBoxPort);
            this.Controls.Add(this.textBoxUser);
            this.Controls.Add(this.textBoxAddress);
            this.Controls.Add(this.labelMsg);
            this.Controls.Add(this.checkBoxProxy);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InternetDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.InternetDialog_Load);
            this.ResumeLayout(false);
        }
		#endregion

		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
            // Enter moves focus through address, port, user and password, all in group 0; the URL
            // field is not part of this chain.
            list.Add(this.textBoxAddress, 0);
            list.Add(this.textBoxPort, 0);
            list.Add(this.textBoxUser, 0);
            list.Add(this.textBoxPswd, 0);
            GC.KeepAlive(this);
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// If no type button is checked, ProxyType keeps its previous value.
			this.InternetInfos.IsProxy = this.checkBoxProxy.Checked;
			if (this.radioButtonType0.Checked)
			{
				this.InternetInfos.ProxyType = "0";
			}
			else if (this.radioButtonType1.Checked)
			{
				this.InternetInfos.ProxyType = "1";
			}
			else if (this.radioButtonType2.Checked)
			{
				this.InternetInfos.ProxyType = "2";
			}
			this.InternetInfos.ProxyAddress = this.textBoxAddress.Value;
			this.InternetInfos.ProxyPort = this.textBoxPort.Value;
			this.InternetInfos.ProxyUserName = this.textBoxUser.Value;
			this.InternetInfos.ProxyUserPswd = this.textBoxPswd.Value;
			this.InternetInfos.ProxyScript = this.textBoxUrl.Value;
			this.InternetInfos.Save();
            GC.KeepAlive(this);
		}

		private void InternetDialog_Load(object sender, System.EventArgs e)
		{
			this.InternetInfos.Load();
			this.checkBoxProxy.Checked = this.InternetInfos.IsProxy;
			// Checking type 0 first makes it the fallback: setting type 1 or 2 to true unchecks
			// it, since the buttons share one parent. So a ProxyType of "2" ends with only type 2
			// checked, while any value other than "1" or "2" leaves type 0 checked.
			this.radioButtonType0.Checked = true;
			this.radioButtonType1.Checked = (this.InternetInfos.ProxyType == "1");
			this.radioButtonType2.Checked = (this.InternetInfos.ProxyType == "2");
			this.textBoxAddress.Value = this.InternetInfos.ProxyAddress;
			this.textBoxPort.Value = this.InternetInfos.ProxyPort;
			this.textBoxUser.Value = this.InternetInfos.ProxyUserName;
			this.textBoxPswd.Value = this.InternetInfos.ProxyUserPswd;
			this.textBoxUrl.Value = this.InternetInfos.ProxyScript;
			// Called directly because assigning Checked raises no event when the value is
			// unchanged, for example when it stays false, so the enabled states would otherwise
			// stay at their designer defaults.
			this.checkBoxProxy_CheckedChanged(null, null);
		}

		private void radioButtonType_CheckedChanged(object sender, System.EventArgs e)
		{
			// If no button is checked, connectionType stays 0 and every entry field is disabled.
			int connectionType = 0;
			if (this.radioButtonType0.Checked)
			{
				connectionType = 0;
			}
			else if (this.radioButtonType1.Checked)
			{
				connectionType = 1;
			}
			else if (this.radioButtonType2.Checked)
			{
				connectionType = 2;
			}

            // Example: with type 2 checked, only the URL field is enabled; with type 0, every
            // entry field is disabled.
            this.textBoxAddress.Enabled = (connectionType == 1);
            this.textBoxPort.Enabled = (connectionType == 1);
            this.labelMsg.Enabled = (connectionType == 1);
            this.textBoxUser.Enabled = (connectionType == 1);
            this.textBoxPswd.Enabled = (connectionType == 1);
            this.textBoxUrl.Enabled = (connectionType == 2);
            GC.KeepAlive(this);
        }

		private void checkBoxProxy_CheckedChanged(object sender, System.EventArgs e)
		{
			bool isProxy = this.checkBoxProxy.Checked;
			this.radioButtonType0.Enabled = isProxy;
			this.radioButtonType1.Enabled = isProxy;
			this.textBoxAddress.Enabled = isProxy;
			this.textBoxPort.Enabled = isProxy;
			this.labelMsg.Enabled = isProxy;
			this.textBoxUser.Enabled = isProxy;
			this.textBoxPswd.Enabled = isProxy;
			this.radioButtonType2.Enabled = isProxy;
			this.textBoxUrl.Enabled = isProxy;
			if (isProxy)
			{
				// Skipped when unchecked, because the radio handler would re-enable the fields for
				// type 1 or 2.
				this.radioButtonType_CheckedChanged(null, null);
			}
		}
        

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The base disposal runs in finally, so the form is released even if disposing the
				// components throws.
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}
