/*
 * Dialog for editing a pipe module's name format, number format and aggregate choice.
 * SetModuleData fills the two link text boxes and the radio buttons from stored data.
 * GetPipeModuleData builds new PipeModuleData from them, dropping links to entities outside the
 * module. The link, change-base, add and remove buttons close the dialog with OK and set a public
 * flag, so the caller can tell these requests apart from a plain OK. After a link button,
 * textLinkBoxName remembers which box it belongs to, and InsertLink later writes into that box.
 * Clicking an existing link opens a TextLinkDialog and rewrites that link in place.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Common
{
	public class ModuleSettingDialog:System.Windows.Forms.Form,IMoveFocusByEnterKey
	{
		#region private readonly
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.TextLinkBox nameTextLinkBox;
		private System.Windows.Forms.Label nameLabel;
		private ValleLia.Forms.Controls.FlatButton nameLinkButton;
		private ValleLia.Forms.Controls.FlatButton numberLinkButton;
		private System.Windows.Forms.Label numberLabel;
		private ValleLia.Forms.Controls.TextLinkBox numberTextLinkBox;
		private System.Windows.Forms.Label aggregateLabel;
		private System.Windows.Forms.RadioButton aggregateRadioButton;
		private System.Windows.Forms.RadioButton nonAggregateRadioButton;
		private FlatButton changeBaseButton;
		private FlatButton addButton;
		private FlatButton removeButton;
		private Container components;

		/// <summary>
		/// Used only to resolve the entity ID behind a clicked link.
		/// </summary>
		private readonly Database database;
		#endregion

		/// <summary>
		/// Name of the box whose link button was last clicked; while it is null, InsertLink changes
		/// nothing.
		/// </summary>
		private string textLinkBoxName;
		/// <summary>
		/// These four flags are set to true by their buttons, which also close the dialog with OK.
		/// </summary>
		public bool LinkButtonClicked;
		public bool ChangeBaseClicked;
		public bool AddClicked;
		public bool RemoveClicked;

		#region constructor and destructor

		public ModuleSettingDialog(Database database)
		{
			// If any setup step throws, the partly built form is disposed before the exception is
			// rethrown.
			try
			{
				// このクラスはWindows フォーム デザイナでのみ必要です。
				InitializeComponent();

				// Replaces the designer's borderless style. The designed size becomes the minimum
				// and the height is also the maximum, so only the width can grow, up to 1280
				// converted for DPI.
				FormBorderStyle=System.Windows.Forms.FormBorderStyle.Sizable;
				MinimumSize=Size;
				MaximumSize=new System.Drawing.Size(ValleLia.Application.DpiHelper.ToDevice(1280),Height);

				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				ValleLia.Application.ToolTip.Set(nameLinkButton,"TextCreatePanelTextBox.buttonLink",0);
				ValleLia.Application.ToolTip.Set(numberLinkButton,"TextCreatePanelTextBox.buttonLink",0);

				this.database=database;
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		#endregion

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources=new System.ComponentModel.ComponentResourceManager(typeof(ModuleSettingDialog));
			this.cancelButton=new System.Windows.Forms.Button();
			this.okButton=new System.Windows.Forms.Button();
			this.nameTextLinkBox=new ValleLia.Forms.Controls.TextLinkBox();
			this.nameLabel=new System.Windows.Forms.Label();
			this.nameLinkButton=new ValleLia.Forms.Controls.FlatButton();
			this.numberLinkButton=new ValleLia.Forms.Controls.FlatButton();
			this.numberLabel=new System.Windows.Forms.Label();
			this.numberTextLinkBox=new ValleLia.Forms.Controls.TextLinkBox();
			this.aggregateLabel=new System.Windows.Forms.Label();
			this.aggregateRadioButton=new System.Windows.Forms.RadioButton();
			this.nonAggregateRadioButton=new System.Windows.Forms.RadioButton();
			this.changeBaseButton = new FlatButton();
			this.addButton = new FlatButton();
			this.removeButton = new FlatButton();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult=System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name="cancelButton";
			this.cancelButton.UseVisualStyleBackColor=true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult=System.Windows.Forms.DialogResult.OK;
			this.okButton.Name="okButton";
			this.okButton.UseVisualStyleBackColor=true;
			// 
			// nameTextLinkBox
			// 
			resources.ApplyResources(this.nameTextLinkBox, "nameTextLinkBox");
			this.nameTextLinkBox.AddBrace=false;
			this.nameTextLinkBox.DetectUrls=false;
			this.nameTextLinkBox.Name="nameTextLinkBox";
			this.nameTextLinkBox.NonAltEnter=true;
			this.nameTextLinkBox.NotLink=false;
			this.nameTextLinkBox.StringFormat="";
			this.nameTextLinkBox.LinkParameterClicked+=new System.EventHandler(this.NameTextLinkBox_LinkParameterClicked);
			// 
			// nameLabel
			// 
			resources.ApplyResources(this.nameLabel, "nameLabel");
			this.nameLabel.Name="nameLabel";
			// 
			// nameLinkButton
			// 
			resources.ApplyResources(this.nameLinkButton, "nameLinkButton");
			this.nameLinkButton.ButtonImageKey="InsertTextLink";
			this.nameLinkButton.FlatStyle=false;
			this.nameLinkButton.Name="nameLinkButton";
			this.nameLinkButton.ShowImage=true;
			this.nameLinkButton.ShowText=false;
			this.nameLinkButton.ButtonClick+=new System.EventHandler(this.NameLinkButton_ButtonClick);
			// 
			// numberLinkButton
			// 
			resources.ApplyResources(this.numberLinkButton, "numberLinkButton");
			this.numberLinkButton.ButtonImageKey="InsertTextLink";
			this.numberLinkButton.FlatStyle=false;
			this.numberLinkButton.Name="numberLinkButton";
			this.numberLinkButton.ShowImage=true;
			this.numberLinkButton.ShowText=false;
			this.numberLinkButton.ButtonClick+=new System.EventHandler(this.NumberLinkButton_ButtonClick);
			// 
			// numberLabel
			// 
			resources.ApplyResources(this.numberLabel, "numberLabel");
			this.numberLabel.Name="numberLabel";
			// 
			// numberTextLinkBox
			// 
			resources.ApplyResources(this.numberTextLinkBox, "numberTextLinkBox");
			this.numberTextLinkBox.AddBrace=false;
			this.numberTextLinkBox.DetectUrls=false;
			this.numberTextLinkBox.Name="numberTextLinkBox";
			this.numberTextLinkBox.NonAltEnter=true;
			this.numberTextLinkBox.NotLink=false;
			this.numberTextLinkBox.StringFormat="";
			this.numberTextLinkBox.LinkParameterClicked+=new System.EventHandler(this.NumberTextLinkBox_LinkParameterClicked);
			// 
			// aggregateLabel
			// 
			resources.ApplyResources(this.aggregateLabel, "aggregateLabel");
			this.aggregateLabel.Name="aggregateLabel";
			// 
			// aggregateRadioButton
			// 
			resources.ApplyResources(this.aggregateRadioButton, "aggregateRadioButton");
			this.aggregateRadioButton.Checked=true;
			this.aggregateRadioButton.Name="aggregateRadioButton";
			this.aggregateRadioButton.TabStop=true;
			this.aggregateRadioButton.UseVisualStyleBackColor=true;
			// 
			// nonAggregateRadioButton
			// 
			resources.ApplyResources(this.nonAggregateRadioButton, "nonAggregateRadioButton");
			this.nonAggregateRadioButton.Name="nonAggregateRadioButton";
			this.nonAggregateRadioButton.TabStop=true;
			this.nonAggregateRadioButton.UseVisualStyleBackColor=true;
            // 
            // changeBaseButton
            // 
            resources.ApplyResources(this.changeBaseButton, "changeBaseButton");
            this.changeBaseButton.FlatStyle = false;
            this.changeBaseButton.Name = "changeBaseButton";
            this.changeBaseButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.changeBaseButton.ButtonClick += new System.EventHandler(this.ChangeBaseButton_ButtonClick);
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.FlatStyle = false;
            this.addButton.Name = "addButton";
            this.addButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.addButton.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
            // 
            // removeButton
            // 
            resources.ApplyResources(this.removeButton, "removeButton");
            this.removeButton.FlatStyle = false;
            this.removeButton.Name = "removeButton";
            this.removeButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.removeButton.ButtonClick += new System.EventHandler(this.RemoveButton_ButtonClick);
            // 
            // ModuleSettingDialog
            // 
            resources.ApplyResources(this, "$this");
			this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton=this.cancelButton;
			this.Controls.Add(this.nonAggregateRadioButton);
			this.Controls.Add(this.aggregateRadioButton);
			this.Controls.Add(this.removeButton);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.changeBaseButton);
			this.Controls.Add(this.numberLinkButton);
			this.Controls.Add(this.aggregateLabel);
			this.Controls.Add(this.numberLabel);
			this.Controls.Add(this.numberTextLinkBox);
			this.Controls.Add(this.nameLinkButton);
			this.Controls.Add(this.nameLabel);
			this.Controls.Add(this.nameTextLinkBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle=System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox=false;
			this.MinimizeBox=false;
			this.Name="ModuleSettingDialog";
			this.ShowIcon=false;
			this.ShowInTaskbar=false;
			this.ResumeLayout(false);

		}


		#region public readonly

		/// <summary>
		/// Reads and writes the box's StringFormat directly; the dialog keeps no copy of its own.
		/// </summary>
		public string NameFormat
		{
			get
			{
				string result=this.nameTextLinkBox.StringFormat;
				return result;
			}
			set
			{
				this.nameTextLinkBox.StringFormat=value;
			}
		}

		public string NumberFormat
		{
			get
			{
				string result=this.numberTextLinkBox.StringFormat;
				return result;
			}
			set
			{
				this.numberTextLinkBox.StringFormat=value;
			}
		}

		public bool NonAggregate
		{
			get
			{
				bool result=this.nonAggregateRadioButton.Checked;
				return result;
			}
			set
			{
				// Both radio buttons are set explicitly, so exactly one of them ends up checked.
				this.nonAggregateRadioButton.Checked=value;
				this.aggregateRadioButton.Checked=!value;
			}
		}

		public void SetModuleData(ModuleData moduleData)
		{
			// Both boxes are cleared first. Null or non-pipe data therefore leaves them empty,
			// with the radio buttons unchanged.
			this.nameTextLinkBox.ClearText();
			this.numberTextLinkBox.ClearText();

			if (moduleData==null)
			{
				return;
			}

			if (moduleData.DataType==ModuleData.DataTypes.Pipe)
			{
				PipeModuleData pipeModuleData=(PipeModuleData)moduleData;

				// The stored format is preferred; the plain Name is used when the format is null
				// or empty.
				if (!string.IsNullOrEmpty(pipeModuleData.NameFormat))
				{
					NameFormat=pipeModuleData.NameFormat;
				}
				else
				{
					NameFormat=pipeModuleData.Name;
				}

				if (!string.IsNullOrEmpty(pipeModuleData.NumberFormat))
				{
					NumberFormat=pipeModuleData.NumberFormat;
				}
				else
				{
					NumberFormat=pipeModuleData.Number;
				}

				NonAggregate=pipeModuleData.NonAggregate;
			}
		}

		/// <summary>配管モジュールデータを取得</summary>
		/// <param name="moduleEntities">モジュールに属するエンティティ</param>
		/// <returns>配管モジュールデータ</returns>
		public PipeModuleData GetPipeModuleData(DbEntities moduleEntities)
		{
			PipeModuleData result=new PipeModuleData();

			UInt32Collection ids=moduleEntities.GetIDs();

			// Links that point to entity IDs outside the module are removed. The display names are
			// then taken from the cleaned formats.
			string nameFormat=StringConvert.RemoveInvalidLinksFromStringFormat(NameFormat,ids);
			result.NameFormat=nameFormat;
			result.Name=StringConvert.GetDisplayNameOfStringFormat(nameFormat);
			string numberFormat=StringConvert.RemoveInvalidLinksFromStringFormat(NumberFormat,ids);
			result.NumberFormat=numberFormat;
			result.Number=StringConvert.GetDisplayNameOfStringFormat(numberFormat);
			result.NonAggregate=NonAggregate;

			// リンクがなければNameFormat/NumberFormatに消して中身は使わない方針にした。
			// Nameなどの中身も見てたのだがフォルダが入っていたりしてPCを特定できずに困ることになりそうだから。

			if (result.NameFormat.IndexOf("{#Link#}")<0)
			{
				// A format is kept only if it still contains a link marker. For plain text with no
				// links, NameFormat becomes null and only Name holds the text.
				result.NameFormat=null;
			}

			if (result.NumberFormat.IndexOf("{#Link#}")<0)
			{
				result.NumberFormat=null;
			}

			return result;
		}

		/// <summary>リンクを挿入する</summary>
		/// <param name="linkName">リンク名</param>
		/// <param name="entityID">エンティティID</param>
		/// <param name="propertyID">属性ID</param>
		/// <param name="parameterType">パラメーター型</param>
		/// <param name="value">値</param>
		public void InsertLink(string linkName,uint entityID,string propertyID,string parameterType,string value)
		{
			// Chooses the target by comparing the stored name with each box's Name; when neither
			// matches, nothing is inserted.
			if (textLinkBoxName==nameTextLinkBox.Name)
			{
				nameTextLinkBox.InsertValue(linkName,entityID,propertyID,parameterType,value);
			}
			else if (textLinkBoxName==numberTextLinkBox.Name)
			{
				numberTextLinkBox.InsertValue(linkName,entityID,propertyID,parameterType,value);
			}
		}
		#endregion

		#region IMoveFocusByEnterKey メンバ

		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Both text boxes join focus group 0 for Enter-key focus movement.
			list.Add(nameTextLinkBox,0);
			list.Add(numberTextLinkBox,0);
		}

		#endregion

		#region メッセージ ハンドラ
        private void LinkParameterClicked(TextLinkBox textLinkBox)
		{
			// The clicked link's index is captured before the dialog opens, so the link can be
			// replaced in place afterwards.
			int index=textLinkBox.onLinkIndex;

			DbEntity dbEntity=database.FindEntity(textLinkBox.onLinkEntityID);
			// If the link's entity is no longer in the database, the click is ignored.
			if (dbEntity == null)
			{
				return;
			}

			TextLinkDialog textLinkDialog=new TextLinkDialog();
			textLinkDialog.dbEntity=dbEntity;
			textLinkDialog.IsModule=true;
			textLinkDialog.propertyID=textLinkBox.onLinkPropertyID;
			textLinkDialog.parameterType=textLinkBox.onLinkParameterType;

			if (textLinkDialog.dbEntity!=null)
			{
				// The result counts as accepted when the modal call returns OK or when the
				// dialog's own dialogResultIsOK flag is set.
				if (ValleLia.Application.ModalDialog.Show(textLinkDialog)==System.Windows.Forms.DialogResult.OK||
					textLinkDialog.dialogResultIsOK)
				{
					string selectParameter=textLinkDialog.selectParameter;
					PropertyInfo propertyInfo=ValleLia.Application.PropertyInfos[selectParameter];

					// An unknown parameter name leaves the link unchanged.
					if (propertyInfo!=null)
					{
						string parameterType=textLinkDialog.selectParameterType;
						string linkParameterType=textLinkDialog.selectParameterType;
						string parameter=textLinkDialog.selectParameter;
						string linkName="";

						string value=dbEntity.GetPropertyText(propertyInfo,parameterType);

						// Replaces the link at the captured index with an empty link name, the
						// entity ID, the chosen parameter and type, and the property's current
						// text, then returns focus to the box.
						textLinkBox.SetAtValue(index,linkName,dbEntity.ID,parameter,linkParameterType,value);

						textLinkBox.Focus();
					}
				}
			}
		}

		private void NameLinkButton_ButtonClick(object sender, System.EventArgs e)
		{
            LinkButtonClicked = true;

            textLinkBoxName =nameTextLinkBox.Name;

            // Closes with OK so that InsertLink can later target the name box.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void NumberLinkButton_ButtonClick(object sender, System.EventArgs e)
        {
            LinkButtonClicked = true;

            textLinkBoxName =numberTextLinkBox.Name;

            // Same as the name button, but InsertLink will target the number box.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

		private void NameTextLinkBox_LinkParameterClicked(object sender, EventArgs e)
		{
			LinkParameterClicked(nameTextLinkBox);
		}

		private void NumberTextLinkBox_LinkParameterClicked(object sender,EventArgs e)
		{
			LinkParameterClicked(numberTextLinkBox);
		}

        private void ChangeBaseButton_ButtonClick(object sender, EventArgs e)
        {
            ChangeBaseClicked = true;
            // Each of these three buttons closes with OK after setting its own flag; the flag is
            // what tells the caller which action was asked for.
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void AddButton_ButtonClick(object sender, EventArgs e)
        {
            AddClicked = true;
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void RemoveButton_ButtonClick(object sender, EventArgs e)
		{
			RemoveClicked=true;
			DialogResult=System.Windows.Forms.DialogResult.OK;
        }
		#endregion

		#region IDisposable メンバ

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (components!=null)
					{
						components.Dispose();
					}
				}
				finally
				{
					// The finally block makes sure base disposal runs even if disposing the
					// components throws.
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
		#endregion

	}
}
