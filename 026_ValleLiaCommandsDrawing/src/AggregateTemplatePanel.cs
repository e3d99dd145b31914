/*
 * Runs a panel that lists aggregate templates in a drop-down and lets the user add, rename, edit,
 * delete, export and import them. The list starts with two built-in system templates, followed by
 * the user templates loaded through AggregateTemplates, and positions from index 2 onward are
 * treated as user templates. Each change handler updates the list, selects an entry and then calls
 * UpdateTemplateXML, which writes the user templates back in list order. A change of selection
 * re-runs SetControlEnabled, and the selected index is kept across sessions through Parameters
 * under a single key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 拾い集計テンプレートのコマンドパネル
	/// </summary>
	public partial class AggregateTemplatePanel : UserControl, ICommandChildPanel
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AggregateTemplatePanel()
		{
			// If any setup step throws, the partly built control is disposed before the exception
			// is rethrown.
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				this.Text = "テンプレート";
				// The list must be filled before SetControlEnabled runs, because that method reads
				// CurrentTemplate from it.
				SetTemplateComboBox();
				SetControlEnabled();
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// 現在の選択テンプレートを表示
		/// </summary>
		public AggregateTemplate CurrentTemplate
		{
			get
			{
				// With no selection (index -1) this returns null. The cast expects every item to
				// be an AggregateTemplate, and this class only ever adds that type.
				if(valueBoxTemplate.SelectedIndex >= 0)
				{
					AggregateTemplate result = (AggregateTemplate)valueBoxTemplate.Items[valueBoxTemplate.SelectedIndex];
					GC.KeepAlive(this);
					return result;
				}
				GC.KeepAlive(this);
				return null;
			}
		}

		/// <summary>
		/// テンプレートのインデックスを取得、割り当て
		/// </summary>
		public int TemplateIndex
		{
			get
			{
				int _result;
				// No selection reads as 0, so the value stored by UpdateParameters always selects
				// a valid item later.
				if(valueBoxTemplate.SelectedIndex == -1)
				{
					_result = 0;
				}
				else
				{
					_result = valueBoxTemplate.SelectedIndex;
				}
				GC.KeepAlive(this);
				return _result;
			}
			set
			{
				// Out-of-range values fall back to the first system template. For example, 5 with
				// three items selects index 0.
				if(value >= 0 && value < valueBoxTemplate.Items.Count)
				{
					valueBoxTemplate.SelectedIndex = value;
				}
				else
				{
					valueBoxTemplate.SelectedIndex = 0;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		///テンプレートコンボボックスに設定
		/// </summary>
		private void SetTemplateComboBox()
		{
			valueBoxTemplate.Items.Clear();
			valueBoxTemplate.Items.Add(AggregateTemplate.GetSystemTemplate1());
			valueBoxTemplate.Items.Add(AggregateTemplate.GetSystemTemplate2());
			AggregateTemplates templates = new AggregateTemplates();
			// If loading fails, only the two system templates stay in the list.
			if(templates.Load() == false)
			{
				GC.KeepAlive(this);
				return;
			}
			foreach(AggregateTemplate aggregateTemplate in templates)
			{
				valueBoxTemplate.Items.Add(aggregateTemplate);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ボタンの有効無効を設定
		/// </summary>
		private void SetControlEnabled()
		{
			// Nothing changes when no item is selected. Add and load are never disabled here,
			// while the four buttons that modify a template are disabled for system templates.
			if(CurrentTemplate != null)
			{
				bool allow = !CurrentTemplate.SystemTemplate;
				buttonChangeName.Enabled = allow;
				buttonDelete.Enabled = allow;
				buttonEdit.Enabled = allow;
				buttonSaveFile.Enabled = allow;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ユーザテンプレートの一覧
		/// </summary>
		/// <returns></returns>
		private AggregateTemplates GetCustomTemplates()
		{
			AggregateTemplates templates = new AggregateTemplates();
			// Starts at 2 to skip the two system templates, which SetTemplateComboBox always
			// places first.
			for(int index = 2; index < valueBoxTemplate.Items.Count; ++index)
			{
				if(valueBoxTemplate.Items[index] is AggregateTemplate template)
				{
					templates.Add(template);
				}
			}
			GC.KeepAlive(this);
			return templates;
		}

		/// <summary>
		/// 現在使用されているテンプレート名
		/// </summary>
		/// <returns></returns>
		private List<string> GetUsedTemplateNames()
		{
			List<string> templateNames = new List<string>();
			// Includes the system template names, so a new or renamed user template cannot take
			// one of those names either.
			for(int index = 0; index < valueBoxTemplate.Items.Count; ++index)
			{
				templateNames.Add(valueBoxTemplate.Items[index].ToString());
			}
			GC.KeepAlive(this);
			return templateNames;
		}

		/// <summary>
		/// テンプレート情報をxmlに保存
		/// </summary>
		private void UpdateTemplateXML()
		{
			// Saves only the user templates, in their current list order, so the system templates
			// are never written out.
			GetCustomTemplates().Save();
			GC.KeepAlive(this);
		}

		#region ICommandChildPanel メンバ
		/// <summary>
		/// パレメータを反映
		/// </summary>
		public virtual void AcquireParameters()
		{
			const string paramKey = "Cmd.AggregateTemplatePanel.TemplateSelectIndex";
			// The stored index passes through the TemplateIndex setter, which clamps it to a valid
			// item.
			TemplateIndex = Parameters.GetInt32(paramKey, 0);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// パラメータを登録
		/// </summary>
		public virtual void UpdateParameters()
		{
			const string paramKey = "Cmd.AggregateTemplatePanel.TemplateSelectIndex";
			Parameters.set_Int32(paramKey, TemplateIndex);
			GC.KeepAlive(this);
		}
		#endregion

		/// <summary>
		/// 追加ボタンを押した
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonAdd_ButtonClick(object sender, System.EventArgs e)
		{
			// The dialog receives the user templates and the current selection, and from them it
			// offers the source template for the copy.
			AggregateTemplateNewFileDialog dialog = new AggregateTemplateNewFileDialog(GetCustomTemplates(), valueBoxTemplate.SelectedIndex);
			if(ModalDialog.Show(dialog, this, "Cmd.AggregateTemplatePanel.AggregateTemplateNewFileDialog.FormSise") == DialogResult.OK)
			{
				AggregateTemplate template = new AggregateTemplate();
				template.Name = dialog.NewName;
				AggregateTemplate sourceTemplate = dialog.SourceTemplate;
				// A missing source template and a failed file copy each show an error and leave
				// the list unchanged.
				if(sourceTemplate == null)
				{
					MessageBox.ShowError("基となるテンプレートを取得することができませんでした。");
					GC.KeepAlive(this);
				}
				else if(!template.CreateNewTemplateFile(sourceTemplate.FullPath))
				{
					MessageBox.ShowError("基となるテンプレートをコピーすることができませんでした。");
					GC.KeepAlive(this);
				}
				else
				{
					// The new template is appended, selected and then saved.
					valueBoxTemplate.Items.Add(template);
					int index = valueBoxTemplate.Items.Count - 1;
					valueBoxTemplate.SelectedIndex = index;
					UpdateTemplateXML();
				}
			}
		}

		/// <summary>
		/// 名称変更ボタンを押した
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonChangeName_ButtonClick(object sender, System.EventArgs e)
		{
			AggregateTemplate template = CurrentTemplate;
			if(template != null && !template.SystemTemplate)
			{
				List<string> templateNames = GetUsedTemplateNames();
				// The template's own current name is removed from the taken names, so it can keep
				// its name unchanged.
				templateNames.Remove(valueBoxTemplate.Items[valueBoxTemplate.SelectedIndex].ToString());
				AggregateTemplateEditNameDialog editNameDialog = new AggregateTemplateEditNameDialog(templateNames);
				editNameDialog.NewName = template.Name;
				if(ModalDialog.Show(editNameDialog, this) == DialogResult.OK)
				{
					template.Name = editNameDialog.NewName;
					int selectedIndex = valueBoxTemplate.SelectedIndex;
					// The item is taken out and put back at the same position, so the list holds
					// it anew under its changed name. If it was the last item, Count now equals
					// its old index and it is appended instead; for example, with four items and
					// index 3, Count becomes 3 and Add puts it back at 3.
					valueBoxTemplate.Items.RemoveAt(selectedIndex);
					if(selectedIndex >= valueBoxTemplate.Items.Count)
					{
						valueBoxTemplate.Items.Add(template);
					}
					else
					{
						valueBoxTemplate.Items.Insert(selectedIndex, template);
					}
					valueBoxTemplate.SelectedIndex = selectedIndex;
					UpdateTemplateXML();
				}
			}
		}

		/// <summary>
		/// 編集ボタンを押した
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonEdit_ButtonClick(object sender, System.EventArgs e)
		{
			AggregateTemplate template = CurrentTemplate;
			if(template != null && !template.SystemTemplate)
			{
				// Opens the template file with the program registered for it, and does nothing
				// when the file no longer exists.
				if(System.IO.File.Exists(template.FullPath))
				{
					Process.Start(template.FullPath);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 削除ボタンを押した
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonDelete_ButtonClick(object sender, System.EventArgs e)
		{
			AggregateTemplate template = CurrentTemplate;
			if(template != null && !template.SystemTemplate)
			{
                const string caption = "テンプレートの削除";
                if(MessageBox.ShowInformationYesNo(string.Format("{0}を削除します。よろしいですか", template.Name), caption) == DialogResult.Yes)
				{
					// The file is deleted before the entry is removed. The selection then returns
					// to the first system template, and the shorter list is saved.
					template.DeleteTemplateFile();
					valueBoxTemplate.Items.Remove(template);
					valueBoxTemplate.SelectedIndex = 0;
					UpdateTemplateXML();
				}
			}
		}

		/// <summary>
		/// ファイルに保存ボタンを押した
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonSaveFile_ButtonClick(object sender, System.EventArgs e)
		{
			AggregateTemplate template = CurrentTemplate;
			if(template != null && !template.SystemTemplate)
			{
                SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.InitialDirectory = Parameters.GetDirectory("StaticSettings.Drawing.AggregateTemplate.OpenFolder");
				saveFileDialog.DefaultExt = "xlsx";
                saveFileDialog.Filter = "Microsoft Excelファイル (*.xlsx)|*.xlsx";
				saveFileDialog.RestoreDirectory = true;
				saveFileDialog.FileName = template.Name;
                // The proposed name combines the template name with today's date in yyMMdd form.
                // GetUniqueFileName then adjusts it against the initial directory and the xlsx
                // extension.
                saveFileDialog.FileName = "拾い集計テンプレート" + "（" + template.Name + "）- " + DateTime.Today.ToString("yyMMdd");
				saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory,
					saveFileDialog.FileName, saveFileDialog.DefaultExt);
				saveFileDialog.Title = "ファイルに保存";
				saveFileDialog.FileOk += ValleLia.Application.Tools.CheckExcelFileName;
                if (ModalDialog.Show(saveFileDialog) != DialogResult.OK)
				{
					GC.KeepAlive(this);
					return;
				}
				// The chosen folder is remembered and becomes the starting folder for both the
				// save and load dialogs.
				Parameters.set_String("StaticSettings.Drawing.AggregateTemplate.OpenFolder", System.IO.Path.GetDirectoryName(saveFileDialog.FileName));
				try
				{
					// Any existing file at the target is overwritten. Any exception during the
					// copy is reported only by the error message.
					System.IO.File.Copy(template.FullPath, saveFileDialog.FileName, true);
				}
				catch(Exception)
				{
					MessageBox.ShowError("ファイルに保存できませんでした。");
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ファイルから読み込みボタンを押した
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonLoadFile_ButtonClick(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.InitialDirectory = Parameters.GetDirectory("StaticSettings.Drawing.AggregateTemplate.OpenFolder");
            openFileDialog.Filter = "Microsoft Excelファイル (*.xlsx)|*.xlsx";
			openFileDialog.RestoreDirectory = true;
			openFileDialog.Title = "ファイルから読み込み";
			if(ModalDialog.Show(openFileDialog) != DialogResult.OK)
			{
				return;
			}
			Parameters.set_String("StaticSettings.Drawing.AggregateTemplate.OpenFolder", System.IO.Path.GetDirectoryName(openFileDialog.FileName));
			AggregateTemplate template = new AggregateTemplate();

			AggregateTemplateEditNameDialog editNameDialog = new AggregateTemplateEditNameDialog(GetUsedTemplateNames());
			// The file name without its extension is offered as the template name. All names
			// already in the list, system names included, are passed in as taken.
			editNameDialog.NewName = System.IO.Path.GetFileNameWithoutExtension(openFileDialog.FileName);
			editNameDialog.Text = "ファイルから読み込み";
			if(ModalDialog.Show(editNameDialog, this) == DialogResult.OK)
			{
				template.Name = editNameDialog.NewName;
				// The template file is made from the chosen workbook. If that fails, nothing is
				// added to the list.
				if(template.CreateNewTemplateFile(openFileDialog.FileName) == false)
				{
                    MessageBox.ShowError("基となるテンプレートをコピーすることができませんでした。");
					GC.KeepAlive(this);
				}
				else
				{
					valueBoxTemplate.Items.Add(template);
					int index = valueBoxTemplate.Items.Count - 1;
					valueBoxTemplate.SelectedIndex = index;
					UpdateTemplateXML();
				}
			}
		}

		/// <summary>
		/// コンボボックス選択変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private	void valueBoxTemplate_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Re-evaluates the buttons each time the selection changes, including changes made in
			// code by the handlers above.
			SetControlEnabled();
		}
	}
}
