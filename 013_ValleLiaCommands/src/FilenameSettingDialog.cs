/*
 * Lets the user choose or edit a filename format made of literal text and linked items, and builds
 * base filenames from that format for a layout. The constructor clones the application's filename
 * format setting. OnLoad fills the panel's link items and format list from the database's
 * DocumentSettings, or from new-document defaults, then backs up the edited item. Closing with OK
 * validates the item, asks before stripping line breaks, and saves the chosen name and overwrite
 * flag under CommandID; any other result restores the backup. The add and overwrite buttons store
 * user items in the clone and then copy them into the application setting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using Layout = ValleLia.Drawing.Layout;
namespace ValleLia.Commands
{
	/// <summary>
	/// FilenameSettingDialog の概要の説明です。
	/// </summary>
	public class FilenameSettingDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.GroupBox groupBox;
		private ValleLia.Forms.Controls.FlatButton flatButtonOverwrite;
		private ValleLia.Forms.Controls.FlatButton flatButtonAdd;
		/// <summary>
		/// Holds the edited format item (Item), the selectable format list (FormatItems) and the
		/// insertable link items. The filename builders read the current format from Item, so its
		/// state after closing decides what they produce.
		/// </summary>
		private ValleLia.Forms.Controls.FilenameFormatItemModifiablePanel formatItemModifiablePanel;
		private ValleLia.Forms.Controls.CheckBox checkBoxOverwrite;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Optional. When null, link items come from new-document defaults, and the
		/// drawing-filename, layout and property links resolve to their link item names.
		/// </summary>
		public Database Database;
		/// <summary>
		/// Prefix of the parameter keys for the selected format name and the overwrite flag; when
		/// null or empty, nothing is read or saved.
		/// </summary>
		public string CommandID;
		/// <summary>
		/// Only true selects the layout-mode keys, caption and fallback name; null and false both
		/// act as single save.
		/// </summary>
		public bool? SaveByLayoutMode;
		/// <summary>
		/// Working copy cloned in the constructor. Dictionary updates and new user items land here
		/// first and reach the application setting only through CopyUserItems in the add and
		/// overwrite handlers.
		/// </summary>
		private FilenameFormatSetting filenameFormatSetting = null;
		/// <summary>
		/// Snapshot of the panel item taken in OnLoad and copied back when the dialog closes with
		/// any result other than OK.
		/// </summary>
		private FilenameFormatItem backupItem = null;
		public FilenameSettingDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// MinimumSize is taken from the designer size before the DPI-scaled 500x250 size is
			// applied, so that later resize does not change the minimum.
			Application.DpiHelper.SetupDefaultFont(this);
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.MinimumSize = this.Size;
			this.Size = new System.Drawing.Size(Application.DpiHelper.ToDevice(500), Application.DpiHelper.ToDevice(250));
			// Edits work on a clone, so dictionary updates made while loading do not touch the
			// application setting.
			this.filenameFormatSetting = Application.FilenameFormatSetting.Clone();
		}

		/// <summary>
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilenameSettingDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.formatItemModifiablePanel = new FilenameFormatItemModifiablePanel();
			this.flatButtonOverwrite = new FlatButton();
			this.flatButtonAdd = new FlatButton();
			this.checkBoxOverwrite = new ValleLia.Forms.Controls.CheckBox();
			this.groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// groupBox
			// 
			resources.ApplyResources(this.groupBox, "groupBox");
			this.groupBox.Controls.Add(this.formatItemModifiablePanel);
			this.groupBox.Controls.Add(this.flatButtonOverwrite);
			this.groupBox.Controls.Add(this.flatButtonAdd);
			this.groupBox.Name = "groupBox";
			this.groupBox.TabStop = false;
			// 
			// formatItemModifiablePanel
			// 
			resources.ApplyResources(this.formatItemModifiablePanel, "formatItemModifiablePanel");
			this.formatItemModifiablePanel.Name = "formatItemModifiablePanel";
			this.formatItemModifiablePanel.NameBoxStyle = ValueBoxStyle.ComboBoxList;
			this.formatItemModifiablePanel.NameEnabled = true;
			this.formatItemModifiablePanel.ButtonAddClicked += new System.EventHandler<FilenameFormatLinkClickedArgs>(this.FormatItemModifiablePanel_ButtonAddClicked);
			this.formatItemModifiablePanel.NameSelectChanged += new System.EventHandler<FilenameFormatNameSelectChangedArgs>(this.FormatItemModifiablePanel_NameSelectChanged);
			this.formatItemModifiablePanel.LinkParameterClicked += new System.EventHandler<FilenameFormatLinkClickedArgs>(this.FormatItemModifiablePanel_LinkParameterClicked);
			// 
			// flatButtonOverwrite
			// 
			resources.ApplyResources(this.flatButtonOverwrite, "flatButtonOverwrite");
			this.flatButtonOverwrite.FlatStyle = false;
			this.flatButtonOverwrite.Name = "flatButtonOverwrite";
			this.flatButtonOverwrite.TextHorizontalAlignment = FlatButton.TextAlignment.Right;
			this.flatButtonOverwrite.ButtonClick += new System.EventHandler(this.FlatButtonOverwrite_ButtonClick);
			// 
			// flatButtonAdd
			// 
			resources.ApplyResources(this.flatButtonAdd, "flatButtonAdd");
			this.flatButtonAdd.FlatStyle = false;
			this.flatButtonAdd.Name = "flatButtonAdd";
			this.flatButtonAdd.TextHorizontalAlignment = FlatButton.TextAlignment.Right;
			this.flatButtonAdd.ButtonClick += new System.EventHandler(this.FlatButtonAdd_ButtonClick);
			// 
			// checkBoxOverwrite
			// 
			resources.ApplyResources(this.checkBoxOverwrite, "checkBoxOverwrite");
			this.checkBoxOverwrite.Name = "checkBoxOverwrite";
			// 
			// FilenameSettingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.checkBoxOverwrite);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.groupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FilenameSettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.groupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// 上書きチェックボックスの表示
		/// </summary>
		public bool VisibleOverwrite
		{
			set
			{
				this.checkBoxOverwrite.Visible = value;
			}
			get
			{
				return this.checkBoxOverwrite.Visible;
			}
		}

		/// <summary>
		/// 上書きチェックボックスのチェック
		/// </summary>
		public bool IsOverwrite
		{
			set
			{
				// Set from stored parameters by AcquireParameters and read back by
				// UpdateParameters when the dialog closes with OK.
				this.checkBoxOverwrite.Checked = value;
			}
			get
			{
				return this.checkBoxOverwrite.Checked;
			}
		}
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.Initialize();
			// The backup is taken after Initialize, so it includes the first format item that is
			// copied in when the panel item starts out empty.
			this.backupItem = this.formatItemModifiablePanel.Item.Clone();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (this.DialogResult == DialogResult.OK)
			{
				// 各項目の取得
				this.formatItemModifiablePanel.Flush();

				// Flush has pushed the panel's edits into Item, so this checks what will be saved;
				// a non-empty message keeps the dialog open.
				string message = ValleLia.Forms.FilenameFormatItemDialog.Validate(this.formatItemModifiablePanel.Item, true);
				if (string.IsNullOrEmpty(message) == false)
				{
					Application.MessageBox.ShowError(message, this.Text);
					e.Cancel = true;
					return;
				}

				// 改行の有無が設定されているならば、確認ダイアログを表示
				if (this.formatItemModifiablePanel.Item.ContainsCRLF)
				{
					if (DialogResult.Yes != Application.MessageBox.ShowWarningYesNo("改行を削除しますがよろしいですか？", this.Text))
					{
						e.Cancel = true;
						return;
					}
				}
				// Reached only when there were no line breaks or the user agreed to remove them.
				this.formatItemModifiablePanel.Item.RemoveCRLF();
			}

			base.OnFormClosing(e);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			// Runs after the base handler, so the dialog is closed by the time parameters are
			// written or the item is restored.
			if (this.DialogResult == DialogResult.OK)
			{
				// 設定の保存
				this.UpdateParameters();
			}
			else
			{
				// Restoring the panel item means later CreateFileBasename calls use the format as
				// it was before the user's edits.
				if (this.backupItem != null)
				{
					// [キャンセル]ボタンを押されたときの対処
					this.formatItemModifiablePanel.Item.Copy(this.backupItem);
				}
			}
		}

		#region Initialize
		/// <summary>
		/// The overwrite button stays disabled until NameSelectChanged reports a user item.
		/// </summary>
		public void Initialize()
		{
			this.flatButtonOverwrite.Enabled = false;

			// 各名前での項目
			this.InitializeModifiablePanel();

			// 固有設定
			if (this.SaveByLayoutMode == true)
			{
				// 「レイアウト別ファイル保存」の名前設定
				this.groupBox.Text = "レイアウト別ファイル保存";
			}
			else
			{
				// 「単一保存」の名前設定
				this.groupBox.Text = "単一保存";
			}
		}
		#endregion

		#region CreateFileBasename
		/// <summary>
		/// A null name skips selection, so the panel's current item is used as is.
		/// </summary>
		public string CreateFileBasename(Layout layout, bool correct)
		{
			return this.CreateFileBasenameByName(null, layout, correct);
		}

		/// <summary>
		/// A name the panel cannot select falls back to the mode's default name. The result of that
		/// second SelectName is not checked, so if it also fails, the previous item stays selected.
		/// </summary>
		public string CreateFileBasenameByName(string formatName, Layout layout, bool correct)
		{
			// パラメータのフォーマット名の設定を試みる。
			if (string.IsNullOrEmpty(formatName) == false)
			{
				if (this.formatItemModifiablePanel.SelectName(formatName) == false)
				{
					string name;
					// 設定出来なかったとき
					if (this.SaveByLayoutMode == true)
					{
						name = "レイアウト別保存";
					}
					else
					{
						name = "単一保存";
					}
					this.formatItemModifiablePanel.SelectName(name);
				}
			}

			// 選ばれているフォーマットアイテムを使う。
			return this.CreateFileBasenameByFormat(this.formatItemModifiablePanel.Item.GetStringFormat(), layout, correct);
		}

		/// <summary>
		/// Parses the format string into components and joins them in order. A linked component
		/// uses Resolve's result, or its link item name when Resolve returns null, and a text
		/// component adds its text. For example, a LayoutName link followed by text "-rev" gives
		/// "A1-rev" for a layout named A1.
		/// </summary>
		public string CreateFileBasenameByFormat(string format, Layout layout, bool correct)
		{
			FilenameFormatItem formatItem = new FilenameFormatItem();
			formatItem.UpdateByStringFormat(format);
			string result = "";
			foreach (FilenameFormatComponent component in formatItem.Components)
			{
				if (component.Linked == true)
				{
					string str = this.Resolve(component.LinkItem.ID, layout);
					if (str != null)
					{
						result += str;
					}
					else
					{
						result += component.LinkItem.Name;
					}
				}
				else
				{
					result += component.Text;
				}
			}

			// ファイル名の修正
			if (correct)
			{
				// Applied to the whole joined string, including literal text, and only when
				// correct is true.
				result = ValleLia.Math.StringConvert.ConvertFileName(result);
			}
			return result;

		}

		public string GetSelectedName()
		{
			return this.formatItemModifiablePanel.GetSelectedName();
		}

		/// <summary>
		/// An empty name returns false without touching the panel's selection.
		/// </summary>
		public bool SelectedName(string formatName)
		{
			if (string.IsNullOrEmpty(formatName) == false)
			{
				return this.formatItemModifiablePanel.SelectName(formatName);
			}
			return false;
		}

		/// <summary>
		/// An empty format returns false without touching the panel's selection.
		/// </summary>
		public bool SelectedNameByFormat(string format)
		{
			if (string.IsNullOrEmpty(format) == false)
			{
				return this.formatItemModifiablePanel.SelectNameByFormat(format);
			}
			return false;
		}

		public string GetStringFormat()
		{
			return this.formatItemModifiablePanel.Item.GetStringFormat();
		}

		/// <summary>
		/// Can be called before the dialog is shown: the copied item survives loading, because
		/// InitializeModifiablePanel replaces only an empty item. A stored name missing from the
		/// working setting leaves the panel item unchanged.
		/// </summary>
		public void AcquireParameters()
		{
			//--------------------------------------------------------------------------
			// 設定の読み込み
			//--------------------------------------------------------------------------
			// アイテム名の取得
			if (string.IsNullOrEmpty(this.CommandID) == false)
			{
				string name;
				if (this.SaveByLayoutMode == true)
				{
					name = Application.Parameters.GetString(this.CommandID + ".FilenameSettingDialog.SaveByLayout.Name", "レイアウト別保存");
				}
				else
				{
					name = Application.Parameters.GetString(this.CommandID + ".FilenameSettingDialog.SingleSave.Name", "単一保存");
				}

				// 名前が存在するならば
				if (string.IsNullOrEmpty(name) == false)
				{
					// 検索
					FilenameFormatItem item = this.filenameFormatSetting.FindFormatItem(name);

					// 見つかった場合、その項目を設定する。
					if (item != null)
					{
						this.formatItemModifiablePanel.Item.Copy(item);
					}
				}
				// 上書きチェックボックスのチェック
				this.IsOverwrite = Application.Parameters.GetBoolean(this.CommandID + ".FilenameSettingDialog.IsOverwrite", false);
			}
		}
		#endregion
		#region InitializeModifiablePanel
		/// <summary>
		/// Link items come from the properties of the database's DocumentSettings when one exists,
		/// otherwise from new-document defaults. The panel lists are then rebuilt, and the format
		/// items are added as clones, system items first, so panel edits do not change the working
		/// setting.
		/// </summary>
		private void InitializeModifiablePanel()
		{
			// ドキュメント情報と図面情報
			DocumentSettings documentSettingsEntity = null;
			if (this.Database != null)
			{
				documentSettingsEntity = this.Database.FindEntity(typeof(DocumentSettings)) as DocumentSettings;
			}
			if (documentSettingsEntity != null)
			{
				List<string> documentInfoPropertyNames = new List<string>();
				List<string> drawingInfoPropertyNames = new List<string>();
				// Only IDs with the document-info or drawing-info property prefixes are used, and
				// an ID without a PropertyInfo is dropped.
				foreach (string id in documentSettingsEntity.GetPropertyIDs())
				{
					if (id.StartsWith("DocumentInfo.DocumentInfoProperty_"))
					{
						PropertyInfo info = Application.PropertyInfos.FindInfo(id);
						if (info != null)
						{
							documentInfoPropertyNames.Add(info.Name);
						}
					}
					else if (id.StartsWith("DrawingInfo.DrawingInfoProperty_"))
					{
						PropertyInfo info = Application.PropertyInfos.FindInfo(id);
						if (info != null)
						{
							drawingInfoPropertyNames.Add(info.Name);
						}
					}
				}
				// ドキュメント情報のリンクアイテム更新
				this.filenameFormatSetting.Dictionary.UpdateDocumentInfoLinkItems(documentInfoPropertyNames);

				// 図面情報のリンクアイテム更新
				this.filenameFormatSetting.Dictionary.UpdateDrawingInfoLinkItems(drawingInfoPropertyNames);
			}
			else
			{
				NewDocumentData newDocumentData = Application.LocalSettingsData.GetNewDocumentData(false);
				// ドキュメント情報のリンクアイテム更新
				this.filenameFormatSetting.Dictionary.UpdateDocumentInfoLinkItems(newDocumentData.DocumentInfoPropertySettings);

				// 図面情報のリンクアイテム更新
				this.filenameFormatSetting.Dictionary.UpdateDrawingInfoLinkItems(newDocumentData.DrawingInfoPropertySettings);
			}

			//--------------------------------------------------------------------------
			// リンクアイテム
			//--------------------------------------------------------------------------
			this.formatItemModifiablePanel.LinkItems.Clear();
			this.formatItemModifiablePanel.LinkItems.AddRange(this.filenameFormatSetting.Dictionary.GetLinkItems());

			//--------------------------------------------------------------------------
			// フォーマットアイテム
			//--------------------------------------------------------------------------
			this.formatItemModifiablePanel.FormatItems.Clear();

			// システム項目追加
			FilenameFormatItem[] systemItems = this.filenameFormatSetting.SystemItems;
			for (int i = 0; i < systemItems.Length; i++)
			{
				FilenameFormatItem formatItem = systemItems[i].Clone();
				this.formatItemModifiablePanel.FormatItems.Add(formatItem);
			}

			// ユーザ項目追加
			foreach (FilenameFormatItem formatItem in this.filenameFormatSetting.UserItems)
			{
				this.formatItemModifiablePanel.FormatItems.Add(formatItem.Clone());
			}

			//--------------------------------------------------------------------------
			// FormatItemが空の時
			//--------------------------------------------------------------------------
			if (this.formatItemModifiablePanel.FormatItems.Count > 0)
			{
				// An empty item takes the first entry, which is the first system item when any
				// exist.
				if (this.formatItemModifiablePanel.Item.IsEmpty)
				{
					this.formatItemModifiablePanel.Item.Copy(this.formatItemModifiablePanel.FormatItems[0]);
				}
			}
			// Called last, after LinkItems, FormatItems and Item are all filled.
			this.formatItemModifiablePanel.Initialize();
		}
		#endregion
		#region Resolve
		/// <summary>
		/// Returns null only for IDs outside the three system items and the DocumentInfo and
		/// DrawingInfo prefixes; CreateFileBasenameByFormat then uses the component's link item
		/// name. Every other unresolved case returns the dictionary's link item name.
		/// </summary>
		string Resolve(string formatID, Layout layout)
		{
			if (formatID == "FilenameFormat.NowDate")
			{
				// Local current date as eight digits, year, month, day.
				return DateTime.Now.ToString("yyyyMMdd");
			}
			if (formatID == "FilenameFormat.DrawingFilename")
			{
				// システム項目「図面ファイル名」
				string drawingFilename = "";
				if (this.Database != null && this.Database.Document != null)
				{
					if (string.IsNullOrEmpty(this.Database.Document.FileName) == false)
					{
						// The cloud storage path is used only when the document also has a
						// FileName.
						if (string.IsNullOrEmpty(this.Database.Document.CloudStoragePath) == false)
						{
							drawingFilename = Path.GetFileNameWithoutExtension(this.Database.Document.CloudStoragePath);
						}
						else
						{
							drawingFilename = Path.GetFileNameWithoutExtension(this.Database.Document.FileName);
						}
					}
				}

				if (string.IsNullOrEmpty(drawingFilename) == false)
				{
					return drawingFilename;
				}
				return this.filenameFormatSetting.Dictionary.GetLinkItemName(formatID);
			}
			if (formatID == "FilenameFormat.LayoutGroupName")
			{
				// システム項目「レイアウトグループ名」
				string layoutTabGroupName = null;
				// An explicit layout wins; without one, the database's current layout group is
				// used.
				if (layout != null)
				{
					layoutTabGroupName = layout.TabGroup;
				}
				else
				{
					if (this.Database != null)
					{
						layoutTabGroupName = this.Database.CurrentLayoutTabGroup;
					}
				}
				if (string.IsNullOrEmpty(layoutTabGroupName) == false)
				{
					return layoutTabGroupName;
				}
				return this.filenameFormatSetting.Dictionary.GetLinkItemName(formatID);
			}
			if (formatID == "FilenameFormat.LayoutName")
			{
				// システム項目「レイアウト名」
				string layoutName = null;
				// An explicit layout wins; without one, the database's current layout name is
				// used.
				if (layout != null)
				{
					layoutName = layout.Name;
				}
				else
				{
					if (this.Database != null)
					{
						layoutName = this.Database.CurrentLayoutName;
					}
				}
				if (string.IsNullOrEmpty(layoutName) == false)
				{
					return layoutName;
				}
				return this.filenameFormatSetting.Dictionary.GetLinkItemName(formatID);
			}

			// ドキュメント情報か図面情報ですか？
			if (formatID.StartsWith("DocumentInfo.") == false && formatID.StartsWith("DrawingInfo.") == false)
			{
				return null;
			}
			if (this.Database != null)
			{
				DocumentSettings documentSettingsEntity = this.Database.FindEntity(typeof(DocumentSettings)) as DocumentSettings;
				if (documentSettingsEntity != null)
				{
					// このプロパティは存在しているならば
					if (documentSettingsEntity.GetPropertyState(formatID) != DbEntity.PropertyState.UnDefined)
					{
						PropertyInfo info = Application.PropertyInfos.FindInfo(formatID);
						if (info != null)
						{
							string value;
							if (formatID.StartsWith("DocumentInfo."))
							{
								value = this.ResolveDocumentInfos(documentSettingsEntity, info);
							}
							else
							{
								value = this.ResolveDrawingInfos(documentSettingsEntity, layout, info);
							}
							// An empty resolved value falls back to the link item name, so a
							// filename never silently loses a linked part.
							if (string.IsNullOrEmpty(value) == false)
							{
								return value;
							}
						}
					}
				}
			}
			// 解決できない
			return this.filenameFormatSetting.Dictionary.GetLinkItemName(formatID);
		}
		/// <summary>
		/// Returns an empty string when the parameter cannot be read, which Resolve turns into the
		/// link item name.
		/// </summary>
		string ResolveDocumentInfos(DocumentSettings documentSettingsEntity, PropertyInfo info)
		{
			// ドキュメント情報
			string value = null;
			// プロパティから取得
			if (documentSettingsEntity.GetParameter(info.ParameterName, ref value))
			{
				return value;
			}
			return "";
		}

		string ResolveDrawingInfos(DocumentSettings documentSettingsEntity, Layout layout, PropertyInfo info)
		{
			// 図面情報
			string original = "DrawingInfoProperty_";
			// Drops the prefix length from ParameterName; "DrawingInfoProperty_X" gives "X".
			string propertyID = info.ParameterName.Substring(original.Length);
			// Without a layout, or with layout ID 0, the result is an empty string, so drawing
			// info only resolves for a concrete layout.
			if (layout != null)
			{
				uint layoutID = layout.ID;
				if (layoutID != 0)
				{
					return documentSettingsEntity.get_DrawingInfoProperty(layoutID, propertyID);
				}
			}
			return "";
		}
		#endregion

		// 設定の保存
		private void UpdateParameters()
		{
			// アイテム名の設定
			if (string.IsNullOrEmpty(this.CommandID) == false)
			{
				// Stores the item's name, not its format, so AcquireParameters finds it again by
				// name in the format setting.
				if (this.SaveByLayoutMode == true)
				{
					Application.Parameters.set_String(this.CommandID + ".FilenameSettingDialog.SaveByLayout.Name", this.formatItemModifiablePanel.Item.Name);
				}
				else
				{
					Application.Parameters.set_String(this.CommandID + ".FilenameSettingDialog.SingleSave.Name", this.formatItemModifiablePanel.Item.Name);
				}
				// 上書きチェックボックスのチェック
				Application.Parameters.set_Boolean(this.CommandID + ".FilenameSettingDialog.IsOverwrite", this.IsOverwrite);
			}
		}

		private void FormatItemModifiablePanel_LinkParameterClicked(object sender, FilenameFormatLinkClickedArgs e)
		{
			// Passes the event arguments to the component dialog unchanged; the dialog result is
			// not used here.
			Application.ModalDialog.Show(new ValleLia.Forms.FilenameFormatItemComponentDialog(e), this);
		}

		private void FormatItemModifiablePanel_ButtonAddClicked(object sender, FilenameFormatLinkClickedArgs e)
		{
			// Same handling as a link parameter click.
			Application.ModalDialog.Show(new ValleLia.Forms.FilenameFormatItemComponentDialog(e), this);
		}
		private void FormatItemModifiablePanel_NameSelectChanged(object sender, FilenameFormatNameSelectChangedArgs e)
		{
			// Overwriting is allowed only when a user item is selected; a system item or no
			// selection disables it.
			if (e.SelectItem != null)
			{
				if (e.SelectItem.AsSystem)
				{
					this.flatButtonOverwrite.Enabled = false;
				}
				else
				{
					this.flatButtonOverwrite.Enabled = true;
				}
			}
			else
			{
				this.flatButtonOverwrite.Enabled = false;
			}
		}

		private void FlatButtonAdd_ButtonClick(object sender, System.EventArgs e)
		{
			// フォーマットパネルの値を反映
			this.formatItemModifiablePanel.Flush();

			// A clone is validated and stored, so later panel edits do not change the registered
			// item.
			FilenameFormatItem item = this.formatItemModifiablePanel.Item.Clone();
			string message = ValleLia.Forms.FilenameFormatItemDialog.Validate(item, true);
			if (string.IsNullOrEmpty(message) == false)
			{
				Application.MessageBox.ShowError(message, this.flatButtonAdd.ButtonText);
				return;
			}

			FilenameSettingAddDialog dialog = new FilenameSettingAddDialog();
			foreach (FilenameFormatItem formatItem in this.formatItemModifiablePanel.FormatItems)
			{
				// Every listed name, system or user, goes into UsedNames for the add dialog.
				dialog.UsedNames.Add(formatItem.Name);
			}

			// ダイアログを表示する
			if (DialogResult.OK == Application.ModalDialog.Show(dialog))
			{
				if (DialogResult.Yes == Application.MessageBox.ShowInformationYesNo("現在の内容を設定に追加します。\nよろしいですか？", this.flatButtonAdd.ButtonText))
				{
					// 改行の有無が設定されているならば、確認ダイアログを表示
					if (item.ContainsCRLF)
					{
						if (DialogResult.Yes != Application.MessageBox.ShowWarningYesNo("改行を削除して登録しますがよろしいですか？", this.flatButtonAdd.ButtonText))
						{
							return;
						}
					}
					item.RemoveCRLF();

					// The name comes from the add dialog and is set after validation, so the clone
					// was validated under its old name.
					item.Name = dialog.Name;

					// ユーザ項目とする
					item.AsSystem = false;

					// 保存対象へ格納
					this.filenameFormatSetting.UserItems.Add(item);
					// アプリケーションの設定へ反映
					Application.FilenameFormatSetting.CopyUserItems(this.filenameFormatSetting);

					// フォーマットアイテムリストへ追加
					this.formatItemModifiablePanel.FormatItems.Add(item.Clone());

					// 選択状態を変更
					this.formatItemModifiablePanel.UpdateNameList(dialog.Name);
				}
			}
		}

		private void FlatButtonOverwrite_ButtonClick(object sender, System.EventArgs e)
		{
			// フォーマットパネルの値を反映
			this.formatItemModifiablePanel.Flush(true);

			// Flush(true) has updated Item, and its name picks the overwrite target in the working
			// setting.
			string name = this.formatItemModifiablePanel.Item.Name;

			// システム項目以外のユーザ項目ならば
			FilenameFormatItem target = this.filenameFormatSetting.FindFormatItem(name);
			// A name that is missing or belongs to a system item does nothing and shows no
			// message.
			if (target != null && target.AsSystem == false)
			{
				FilenameFormatItem item = this.formatItemModifiablePanel.Item.Clone();
				string message = ValleLia.Forms.FilenameFormatItemDialog.Validate(item, false);
				if (string.IsNullOrEmpty(message) == false)
				{
					Application.MessageBox.ShowError(message, this.flatButtonOverwrite.ButtonText);
					return;
				}

				if (DialogResult.Yes == Application.MessageBox.ShowInformationYesNo("現在の内容を設定に上書きします。\nよろしいですか？", this.flatButtonOverwrite.ButtonText))
				{
					// 改行の有無が設定されているならば、確認ダイアログを表示
					if (item.ContainsCRLF)
					{
						if (DialogResult.Yes != Application.MessageBox.ShowWarningYesNo("改行を削除して登録しますがよろしいですか？", this.flatButtonOverwrite.ButtonText))
						{
							return;
						}
					}
					item.RemoveCRLF();

					// 上書き
					target.Copy(item);

					// ユーザ項目とする
					target.AsSystem = false;

					// アプリケーションの設定へ反映
					Application.FilenameFormatSetting.CopyUserItems(this.filenameFormatSetting);
				}
			}
		}

	}
}
