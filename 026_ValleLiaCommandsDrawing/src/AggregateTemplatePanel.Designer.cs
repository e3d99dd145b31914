using System;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
	public partial class AggregateTemplatePanel
	{
		#region コンポーネントデザイナ生成変数
		private FlatButton buttonAdd;
		private FlatButton buttonEdit;
		private FlatButton buttonLoadFile;
		private FlatButton buttonChangeName;
		private FlatButton buttonDelete;
		private FlatButton buttonSaveFile;
		private ValueBox valueBoxTemplate;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region クリーンアップ処理
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
				GC.KeepAlive(this);
			}
			base.Dispose(disposing);
		}
		#endregion

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AggregateTemplatePanel));
            this.buttonAdd = new ValleLia.Forms.Controls.FlatButton();
            this.buttonEdit = new ValleLia.Forms.Controls.FlatButton();
            this.buttonLoadFile = new ValleLia.Forms.Controls.FlatButton();
            this.buttonChangeName = new ValleLia.Forms.Controls.FlatButton();
            this.buttonDelete = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSaveFile = new ValleLia.Forms.Controls.FlatButton();
            this.valueBoxTemplate = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.FlatStyle = false;
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAdd.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAdd.ButtonClick += new System.EventHandler(this.buttonAdd_ButtonClick);
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.FlatStyle = false;
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonEdit.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonEdit.ButtonClick += new System.EventHandler(this.buttonEdit_ButtonClick);
            // 
            // buttonLoadFile
            // 
            resources.ApplyResources(this.buttonLoadFile, "buttonLoadFile");
            this.buttonLoadFile.FlatStyle = false;
            this.buttonLoadFile.Name = "buttonLoadFile";
            this.buttonLoadFile.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonLoadFile.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonLoadFile.ButtonClick += new System.EventHandler(this.buttonLoadFile_ButtonClick);
            // 
            // buttonChangeName
            // 
            resources.ApplyResources(this.buttonChangeName, "buttonChangeName");
            this.buttonChangeName.FlatStyle = false;
            this.buttonChangeName.Name = "buttonChangeName";
            this.buttonChangeName.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonChangeName.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonChangeName.ButtonClick += new System.EventHandler(this.buttonChangeName_ButtonClick);
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.FlatStyle = false;
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonDelete.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonDelete.ButtonClick += new System.EventHandler(this.buttonDelete_ButtonClick);
            // 
            // buttonSaveFile
            // 
            resources.ApplyResources(this.buttonSaveFile, "buttonSaveFile");
            this.buttonSaveFile.FlatStyle = false;
            this.buttonSaveFile.Name = "buttonSaveFile";
            this.buttonSaveFile.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonSaveFile.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonSaveFile.ButtonClick += new System.EventHandler(this.buttonSaveFile_ButtonClick);
            // 
            // valueBoxTemplate
            // 
            resources.ApplyResources(this.valueBoxTemplate, "valueBoxTemplate");
            this.valueBoxTemplate.Name = "valueBoxTemplate";
            this.valueBoxTemplate.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxTemplate.SelectedIndexChanged += new System.EventHandler(this.valueBoxTemplate_SelectedIndexChanged);
            // 
            // AggregateTemplatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.valueBoxTemplate);
            this.Controls.Add(this.buttonSaveFile);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonChangeName);
            this.Controls.Add(this.buttonLoadFile);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonAdd);
            this.Name = "AggregateTemplatePanel";
            this.ResumeLayout(false);
        }
		#endregion
	}
}
