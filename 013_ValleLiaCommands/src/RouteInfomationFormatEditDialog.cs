#region using

using System;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

#endregion

namespace ValleLia.Commands
{
    #region RouteInfomationFormatEditDialog

    public  class RouteInfomationFormatEditDialog: System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private ValleLia.Forms.Controls.FlatButton buttonAdd;
        private ValleLia.Forms.Controls.TextLinkBox richTextBoxString;
        private System.Windows.Forms.Button buttonRegisterSetting;
        private System.Windows.Forms.Button buttonSaveOverlapSetting;
        private IContainer components;

        public bool ForStandPipe;

        public ValleLia.Drawing.Document Document;

        #region コンストラクタ

        public RouteInfomationFormatEditDialog(String formatType, bool commandMode, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customPropertyNames)
            : base()
        {
            try
            {
                //
                // Windows フォーム デザイナ サポートに必要です。
                //
                this.InitializeComponent();
                //
#region DPI
                Application.DpiHelper.SetupDefaultFont(this);
#endregion

                this.formatType = formatType;
                this.commandMode = commandMode;

                this.customPropertyNames = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
                foreach (var key in customPropertyNames.Keys)
                {
                    this.customPropertyNames[key] = new System.Collections.Generic.List<string>();
                    this.customPropertyNames[key].AddRange(customPropertyNames[key]);
                }

                //
                this.richTextBoxString.AddBrace = true;
                //
                this.buttonRegisterSetting.Visible = commandMode;
                this.buttonSaveOverlapSetting.Visible = commandMode;
                //
                if (formatType == "WiringLength")
                {
                    this.Text = "長さ記入の設定";
                }
                //
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
				
        }

        #endregion

        #region リソースのクリーンアップ

		#region Dispose(bool disposing)

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

        #endregion

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RouteInfomationFormatEditDialog));
            this.label2 = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonAdd = new ValleLia.Forms.Controls.FlatButton();
            this.richTextBoxString = new ValleLia.Forms.Controls.TextLinkBox();
            this.buttonRegisterSetting = new System.Windows.Forms.Button();
            this.buttonSaveOverlapSetting = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.FlatStyle = false;
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAdd.ButtonClick += new System.EventHandler(this.ButtonAdd_Click);
            // 
            // richTextBoxString
            // 
            resources.ApplyResources(this.richTextBoxString, "richTextBoxString");
            this.richTextBoxString.AddBrace = false;
            this.richTextBoxString.DetectUrls = false;
            this.richTextBoxString.Name = "richTextBoxString";
            this.richTextBoxString.NonAltEnter = false;
            this.richTextBoxString.NotLink = false;
            this.richTextBoxString.StringFormat = "";
            this.richTextBoxString.LinkParameterClicked += new System.EventHandler(this.RichTextBoxString_LinkParameterClicked);
            // 
            // buttonRegisterSetting
            // 
            resources.ApplyResources(this.buttonRegisterSetting, "buttonRegisterSetting");
            this.buttonRegisterSetting.Name = "buttonRegisterSetting";
            this.buttonRegisterSetting.UseVisualStyleBackColor = true;
            this.buttonRegisterSetting.Click += new System.EventHandler(this.ButtonRegisterSetting_Click);
            // 
            // buttonSaveOverlapSetting
            // 
            resources.ApplyResources(this.buttonSaveOverlapSetting, "buttonSaveOverlapSetting");
            this.buttonSaveOverlapSetting.Name = "buttonSaveOverlapSetting";
            this.buttonSaveOverlapSetting.UseVisualStyleBackColor = true;
            this.buttonSaveOverlapSetting.Click += new System.EventHandler(this.ButtonSaveOverlapSetting_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi; // ダイアログサイズ自動調整
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonSaveOverlapSetting);
            this.Controls.Add(this.buttonRegisterSetting);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.richTextBoxString);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RouteInfomationFormatEditDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.RouteInfomationFormatEditDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
		
		#region プロパティ

        public String Format
        {
            get
            {
                return this.richTextBoxString.StringFormat;
            }
            set
            {
                this.richTextBoxString.StringFormat = value;
            }
        }

        public bool SettingRegistered
        {
            get { return this.settingRegistered; }
        }

        public System.Collections.Specialized.StringCollection UsedFormats
        {
            set { this.usedFormats = value; }
        }

        #endregion

        #region イベント

        /// <summary>
        /// <para>フォームが初めて表示される直前に発生します。</para>
        /// </summary>
        /// <param name="e">イベント データを格納している EventArgs</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // ペイント時前景描画が失敗する場合がある。
            this.richTextBoxString.Invalidate();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            //
            if (this.okClick && String.IsNullOrEmpty(this.Format))
            {
                ValleLia.Application.MessageBox.ShowError("内容が入力されていません。", this.Text);
                e.Cancel = true;
                return;
            }
            //
            if (!this.commandMode)
            {
                if (this.okClick && this.usedFormats.Contains(this.Format))
                {
                    ValleLia.Application.MessageBox.ShowError("既に同じ内容が登録されています。", this.Text);
                    e.Cancel = true;
                    return;
                }
            }
            //
        }

        protected string GetLinkText(string propertyID, string formatCode)
        {
            string link = "{#/Link#}";
            string colon = ":";

            return "{#Link#}" + ":{#EntityID/#}:" + propertyID + colon + formatCode + colon + this.GetPropertyName(propertyID) + link;
        }

        protected string GetPropertyName(string propertyID)
        {
            if (propertyID == "FormatedString.FormatedSizeNoUnit") propertyID = "FormatedString.FormatedSize";

            if (propertyID.StartsWith("Custom.CustomProperty_"))
            {
                return ValleLia.Tools.CustomPropertySetting.ToPropertyTitle(propertyID);
            }
            else if(propertyID.StartsWith("ExternalProperty"))
            {
                return ValleLia.Tools.ExternalProperties.ToTitle(
                    ValleLia.Tools.ExternalProperties.ToParameterFromPropertyID(propertyID));
            }
            else
            {
                //
                ValleLia.Tools.RouteInfomationLink link = ValleLia.Application.RouteInfomationFormats[this.formatType][propertyID];
                if (link != null && !String.IsNullOrEmpty(link.Name))
                {
                    return link.Name;
                }
                //
                return ValleLia.Application.PropertyInfos[propertyID].Name;
            }
        }

        protected bool IsExistFormatInLocalSettings(string formatType, string format)
        {
            if (ValleLia.Application.RouteInformationSettings.Contains(formatType))
            {
                return ValleLia.Application.RouteInformationSettings[formatType].Items.Contains(format);
            }
            return false;
        }

        #endregion

		#region イベント処理

		private void RouteInfomationFormatEditDialog_Load(object sender, System.EventArgs e)
		{
            if (this.commandMode)
            {
                string formatType = this.formatType;
                this.buttonSaveOverlapSetting.Enabled = this.IsExistFormatInLocalSettings(formatType, this.Format);
                //
                this.firstFormat = this.Format;
                //
            }
		}

        private void ButtonOK_Click(object sender, System.EventArgs e)
        {
            this.okClick = true;
        }

        private void ButtonCancel_Click(object sender, System.EventArgs e)
        {
            this.okClick = false;
        }

        private void ButtonAdd_Click(object sender, System.EventArgs e)
        {
            //
            var linkIDs = ValleLia.Application.RouteInfomationFormats.GetLinkIDs(this.formatType);
            //
#if DEBUG
            linkIDs.AddRange(ValleLia.Application.RouteInfomationFormats.GetLinkIDs("Debug"));
#else
            if (ValleLia.Application.Debug)
            {
                linkIDs.AddRange(ValleLia.Application.RouteInfomationFormats.GetLinkIDs("Debug"));
            }
#endif
            if (this.loadedExternalPropertyNames == null && this.Document != null)
            {
                this.loadedExternalPropertyNames = this.Document.GetLoadedExternalCustomPropertyNames();
            }
            //
            RouteInfomationSelectLinkDialog dialog = new RouteInfomationSelectLinkDialog(
                this.formatType,
                linkIDs,
                true,
                this.customPropertyNames,
                this.loadedExternalPropertyNames);
            //
            dialog.ForStandPipe = this.ForStandPipe;
            dialog.Document = this.Document;
            //
            dialog.Width = ValleLia.Application.Parameters.GetInt32(@"Cmd.Facility.RouteInfomationSelectLinkDialog.Width", dialog.Width);
            //
            if (ValleLia.Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
            {
                this.richTextBoxString.InsertValue("", "{#EntityID/#}", dialog.PropertyID, dialog.FormatName, GetPropertyName(dialog.PropertyID));
                richTextBoxString.Select();
            }
            //
            ValleLia.Application.Parameters.set_Int32(@"Cmd.Facility.RouteInfomationSelectLinkDialog.Width", dialog.Width);
            //
        }

        private void RichTextBoxString_LinkParameterClicked(object sender, System.EventArgs e)
        {
			ValleLia.Forms.Controls.TextLinkBox textLinkBox = (ValleLia.Forms.Controls.TextLinkBox)sender;
			//
            var linkIDs = ValleLia.Application.RouteInfomationFormats.GetLinkIDs(this.formatType);
            //
#if DEBUG
            linkIDs.AddRange(ValleLia.Application.RouteInfomationFormats.GetLinkIDs("Debug"));
#else
            if (ValleLia.Application.Debug)
            {
                linkIDs.AddRange(ValleLia.Application.RouteInfomationFormats.GetLinkIDs("Debug"));
            }
#endif
            if (this.loadedExternalPropertyNames == null && this.Document != null)
            {
                this.loadedExternalPropertyNames = this.Document.GetLoadedExternalCustomPropertyNames();
            }
            RouteInfomationSelectLinkDialog dialog = new RouteInfomationSelectLinkDialog(
                this.formatType,
                linkIDs,
                true,
                this.customPropertyNames,
                this.loadedExternalPropertyNames);
            //
            dialog.ForStandPipe = this.ForStandPipe;
            dialog.Document = this.Document;
            //
            dialog.Width = ValleLia.Application.Parameters.GetInt32(@"Cmd.Facility.RouteInfomationSelectLinkDialog.Width", dialog.Width);
            //
            dialog.PropertyID = textLinkBox.onLinkPropertyID;
            dialog.FormatName = textLinkBox.onLinkParameterType;
            //
            if (ValleLia.Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
            {
                if (textLinkBox != null)
                {
					// リンク部分を変更
                    textLinkBox.SetAtValue(textLinkBox.onLinkIndex, "", "{#EntityID/#}", dialog.PropertyID, dialog.FormatName, GetPropertyName(dialog.PropertyID));
                }
            }
            //
            ValleLia.Application.Parameters.set_Int32(@"Cmd.Facility.RouteInfomationSelectLinkDialog.Width", dialog.Width);
            //
        }


        /// <summary>
        /// 選択項目に表示名の概述追加OK
        /// </summary>
        public class ComboMember
        {
            public ComboMember(string name, string data)
            {
                this.Name = name;
                this.Data = data;
            }

            public override string ToString()
            {
                return this.Name;
            }

            public string Name;
            public string Data;
            public string Explanation;
        }

        private void ButtonRegisterSetting_Click(object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(this.Format))
            {
                ValleLia.Application.MessageBox.ShowError("内容が入力されていません。", "設定を追加");
                return;
            }

            // 文字列内のテキストオブジェクト識別IDをチェックして古いサイズの識別IDが含まれている場合には登録できないようにする
            if ( this.richTextBoxString.ContainsTextPropertyID( "FormatedString.OldFormatedSize" ) )
            {
                ValleLia.Application.MessageBox.ShowError( string.Format( "{0}を含む内容は追加できません。", "サイズ(旧)" ), "設定を追加" );
                return;
            }

            if (this.IsExistFormatInLocalSettings(this.formatType, this.Format))
            {
                ValleLia.Application.MessageBox.ShowError("既に同じ内容が登録されています。", "設定を追加");
                return;
            }

            string formatTypeName = null;
            if (this.formatType == "Pipe") { formatTypeName = "配管"; }
            else if (this.formatType == "Duct") { formatTypeName = "ダクト"; }
            else if (this.formatType == "Electric") { formatTypeName = "電気(3D)"; }
            else if (this.formatType == "Machine") { formatTypeName = "機器器具"; }
            else if (this.formatType == "Sleeve") { formatTypeName = "スリーブ"; }
            else if (this.formatType == "Architecture") { formatTypeName = "建築"; }
            else if (this.formatType == "SpaceAttribute") { formatTypeName = "スペース"; }
            else if (this.formatType == "WiringLength") { formatTypeName = "電気配線(2D)"; }

            var ret = ValleLia.Application.MessageBox.ShowInformationYesNo(
                string.Format("現在の内容を設定の[サイズ・名称記入]-[記入内容]-[{0}]に追加しますがよろしいですか？", formatTypeName), "設定を追加");

            if (ret == DialogResult.Yes)
            {
                if (!ValleLia.Application.RouteInformationSettings.Contains(this.formatType))
                {
                    ValleLia.Application.RouteInformationSettings.AddType(this.formatType);
                }

                ValleLia.Application.RouteInformationSettings[this.formatType].Items.Add(this.Format);

                this.settingRegistered = true;
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
        }

        private void ButtonSaveOverlapSetting_Click(object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(this.Format))
            {
                ValleLia.Application.MessageBox.ShowError("内容が入力されていません。", "設定を上書き");
                return;
            }

            if (this.IsExistFormatInLocalSettings(this.formatType, this.Format) && this.firstFormat != this.Format)
            {
                ValleLia.Application.MessageBox.ShowError("既に同じ内容が登録されています。", "設定を上書き");
                return;
            }
            //
            var ret = ValleLia.Application.MessageBox.ShowInformationYesNo("現在の内容で設定を上書きしますがよろしいですか？", "設定を上書き");

            if (ret == DialogResult.Yes)
            {
                ValleLia.Application.RouteInformationSettings[this.formatType].Items.Replace(this.firstFormat, this.Format);

                this.settingRegistered = true;
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
        }

        #endregion

        #region データ

        private string formatType;
        private string firstFormat; // 設定から表示された時の設定文字列

        private bool commandMode;
        private bool settingRegistered;

        private StringCollection usedFormats;
        private bool okClick;

        //
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customPropertyNames;
        //
        private ValleLia.Tools.LoadedExternalPropertyNames loadedExternalPropertyNames;

        #endregion

    }

    #endregion
}
