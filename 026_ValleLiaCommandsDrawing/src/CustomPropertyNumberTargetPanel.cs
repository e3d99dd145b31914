/*
 * Chooses which custom property receives sequential numbers, which entity types are numbered, and
 * an optional filter on those entities. The property list comes from the command's
 * CustomPropertySettings. The chosen key is stored in the drawing settings, and each time it
 * changes, ResetTarget rebuilds the target types from that property's target paths, as checked by
 * CustomPropertyNumberTargetEntityDialog, and clears the filter. The two buttons open modal
 * dialogs that replace the target list or the filter and raise TargetEntityOrFilterChanged. A
 * context copy shares the source's list and filter objects, disables its buttons, and sends
 * property selection back to the source.
 */
using System;
using System.Windows.Forms;
using ValleLia.Tools;
using StringCollection = ValleLia.Tools.StringCollection;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// カスタムプロパティの連番の対象パネル: 番号を付けるカスタムプロパティ (CategoryKey__PropertyName)、
	/// 対象の要素の種類 (そのプロパティの対象から選ぶ) と絞り込み。選んだプロパティは図面の設定に、
	/// 外した要素の種類は CustomPropertyNumberTargetEntityDialog が残す。
	/// </summary>
	public class CustomPropertyNumberTargetPanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// A complete key, stored in the drawing's SettingsProvider rather than in the application
		/// Parameters.
		/// </summary>
		private const string KEY = "Cmd.Drawing.CustomPropertyNumber.TargetPropertyName";

		private System.Windows.Forms.ComboBox comboBoxProperty;
		private System.Windows.Forms.Button buttonEntity;
		private System.Windows.Forms.Button buttonFilter;
		private System.ComponentModel.Container components = null;
		private Command command;
		private SettingsProvider settings;
		/// <summary>
		/// ResetTarget and buttonEntity_Click replace this collection instead of editing it, so a
		/// copy made by InitContextPanel holds the object that existed at the moment it was copied.
		/// </summary>
		private StringCollection targetPathList = new StringCollection();
		private CustomPropertyNumber.FilterInformation filterInformation = new CustomPropertyNumber.FilterInformation();
		/// <summary>
		/// Parallel to the combo items: item i displays the setting whose key is uniqueKeys[i].
		/// </summary>
		private string[] uniqueKeys = new string[0];

		/// <summary>
		/// 設定されているとき (コンテキストの写し)、選んだプロパティはこのパネルに書き戻される
		/// </summary>
		private CustomPropertyNumberTargetPanel contextRibbon;

		/// <summary>番号を付けるカスタムプロパティが変わった</summary>
		public event EventHandler TargetCustomPropertyChanged;
		/// <summary>対象の要素の種類または絞り込みが変わった</summary>
		public event EventHandler TargetEntityOrFilterChanged;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="command">このパネルを使うコマンド (図面のカスタムプロパティ設定を読む)</param>
		/// <param name="settings">図面の設定</param>
		public CustomPropertyNumberTargetPanel(Command command, SettingsProvider settings)
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.Text = "対象";
			this.command = command;
			this.settings = settings;

			var keys = new System.Collections.Generic.List<string>();
			// Keys and display texts are added in the same loop, which keeps their indices
			// aligned.
			foreach (CustomPropertySetting setting in command.CustomPropertySettings)
			{
				keys.Add(setting.UniqueKey);
				this.comboBoxProperty.Items.Add(setting.CategoryName + " : " + setting.PropertyName);
			}
			uniqueKeys = keys.ToArray();
			// A stored key that is not found selects the first property; with no settings at all,
			// the index stays −1, TargetPropertyName is empty, and ResetTarget disables both
			// buttons.
			int index = Array.IndexOf(uniqueKeys, settings.GetString(KEY, ""));
			if (index < 0 && uniqueKeys.Length > 0)
			{
				index = 0;
			}
			this.comboBoxProperty.SelectedIndex = index;
			// Runs before the SelectedIndexChanged handler is attached, so the initial selection
			// neither rewrites the setting nor raises an event.
			ResetTarget();
			this.comboBoxProperty.SelectedIndexChanged += new EventHandler(this.comboBoxProperty_SelectedIndexChanged);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.comboBoxProperty = new System.Windows.Forms.ComboBox();
			this.buttonEntity = new System.Windows.Forms.Button();
			this.buttonFilter = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.comboBoxProperty.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxProperty.Location = new System.Drawing.Point(6, 6);
			this.comboBoxProperty.Name = "comboBoxProperty";
			this.comboBoxProperty.Size = new System.Drawing.Size(206, 21);
			this.buttonEntity.Location = new System.Drawing.Point(6, 34);
			this.buttonEntity.Name = "buttonEntity";
			this.buttonEntity.Size = new System.Drawing.Size(100, 24);
			this.buttonEntity.Text = "対象の要素...";
			this.buttonEntity.UseVisualStyleBackColor = true;
			this.buttonEntity.Click += new EventHandler(this.buttonEntity_Click);
			this.buttonFilter.Location = new System.Drawing.Point(112, 34);
			this.buttonFilter.Name = "buttonFilter";
			this.buttonFilter.Size = new System.Drawing.Size(100, 24);
			this.buttonFilter.Text = "絞り込み...";
			this.buttonFilter.UseVisualStyleBackColor = true;
			this.buttonFilter.Click += new EventHandler(this.buttonFilter_Click);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBoxProperty);
			this.Controls.Add(this.buttonEntity);
			this.Controls.Add(this.buttonFilter);
			this.Name = "CustomPropertyNumberTargetPanel";
			this.Size = new System.Drawing.Size(220, 64);
			this.ResumeLayout(false);
		}

		/// <summary>番号を付けるカスタムプロパティ (CategoryKey__PropertyName)。なければ空</summary>
		public string TargetPropertyName
		{
			get
			{
				int index = this.comboBoxProperty.SelectedIndex;
				// An index of −1, or one with no matching key, gives an empty string, which
				// callers treat as "no property".
				return (index >= 0 && index < uniqueKeys.Length) ? uniqueKeys[index] : string.Empty;
			}
		}

		/// <summary>番号を付ける要素の種類 (EntityType)</summary>
		public StringCollection TargetPathList { get { return targetPathList; } }

		/// <summary>要素のプロパティによる絞り込み</summary>
		public CustomPropertyNumber.FilterInformation FilterInformation { get { return filterInformation; } }

		public virtual void AcquireParameters() { }

		public virtual void UpdateParameters() { }

		/// <summary>
		/// コンテキストの写しを作る: 同じ対象を示し、プロパティの選択は control に書き戻す
		/// </summary>
		public void InitContextPanel(CustomPropertyNumberTargetPanel control)
		{
			// contextRibbon is still null here, so if the index changes, the copy's own handler
			// runs its standalone path. The list and filter are assigned afterwards, so the
			// source's objects are the ones kept.
			this.comboBoxProperty.SelectedIndex = control.comboBoxProperty.SelectedIndex;
			this.targetPathList = control.targetPathList;
			this.filterInformation = control.filterInformation;
			// Targets and filter can only be edited on the source panel.
			this.buttonEntity.Enabled = false;
			this.buttonFilter.Enabled = false;
			this.contextRibbon = control;
		}

		/// <summary>
		/// 選んだプロパティの対象の要素の種類から、外した種類を除いて対象にし、絞り込みを解く
		/// </summary>
		private void ResetTarget()
		{
			// Cleared first, so an empty property name leaves an empty target list and a fresh
			// filter.
			targetPathList = new StringCollection();
			filterInformation = new CustomPropertyNumber.FilterInformation();
			string name = TargetPropertyName;
			this.buttonEntity.Enabled = this.buttonFilter.Enabled = !string.IsNullOrEmpty(name);
			if (string.IsNullOrEmpty(name))
			{
				return;
			}
			StringCollection all = new StringCollection();
			// Collects the union of target paths from every setting with this key, without
			// duplicates; settings whose list is null are skipped.
			foreach (CustomPropertySetting setting in command.CustomPropertySettings)
			{
				if (setting.UniqueKey == name && setting.TargetPathList != null)
				{
					foreach (string path in setting.TargetPathList)
					{
						if (!all.Contains(path))
						{
							all.Add(path);
						}
					}
				}
			}
			// The dialog is never shown here; it only loads its stored state and reports which of
			// these paths are checked.
			using (CustomPropertyNumberTargetEntityDialog dialog = new CustomPropertyNumberTargetEntityDialog(settings, name, all))
			{
				dialog.AcquireParameters();
				targetPathList = dialog.GetCheckOnNodes(all);
			}
		}

		private void comboBoxProperty_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				// Setting the source's index fires the source's handler, which saves the key,
				// resets the targets and raises the source's event.
				contextRibbon.comboBoxProperty.SelectedIndex = this.comboBoxProperty.SelectedIndex;
				return;
			}
			// The key is saved before the targets are rebuilt; ResetTarget reads the name from the
			// combo, not from the settings.
			settings.set_String(KEY, TargetPropertyName);
			ResetTarget();
			TargetCustomPropertyChanged?.Invoke(this, e);
		}

		/// <summary>
		/// [対象の要素]: プロパティの対象の種類から、番号を付ける種類を選ぶ
		/// </summary>
		private void buttonEntity_Click(object sender, EventArgs e)
		{
			string name = TargetPropertyName;
			// Gathers the full set of paths the same way as ResetTarget, so the dialog always
			// lists every candidate type.
			StringCollection all = new StringCollection();
			foreach (CustomPropertySetting setting in command.CustomPropertySettings)
			{
				if (setting.UniqueKey == name && setting.TargetPathList != null)
				{
					foreach (string path in setting.TargetPathList)
					{
						if (!all.Contains(path))
						{
							all.Add(path);
						}
					}
				}
			}
			using (CustomPropertyNumberTargetEntityDialog dialog = new CustomPropertyNumberTargetEntityDialog(settings, name, all))
			{
				dialog.AcquireParameters();
				// After loading its stored state, the dialog is checked with the panel's current
				// target list.
				dialog.SetChecked(targetPathList);
				if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.OK)
				{
					dialog.UpdateParameters();
					targetPathList = dialog.GetChecked();
					// A new entity selection discards any filter that was set earlier.
					filterInformation = new CustomPropertyNumber.FilterInformation();
					TargetEntityOrFilterChanged?.Invoke(this, e);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [絞り込み]: 対象の要素のプロパティの値で絞り込む
		/// </summary>
		private void buttonFilter_Click(object sender, EventArgs e)
		{
			// The filter dialog receives the current property and target list, so the target
			// entities should be chosen before filtering.
			using (CustomPropertyNumberTargetFilterDialog dialog = new CustomPropertyNumberTargetFilterDialog(command, TargetPropertyName, targetPathList))
			{
				dialog.AcquireParameters();
				if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.OK)
				{
					dialog.UpdateParameters();
					filterInformation = dialog.GetFilterInformation();
					TargetEntityOrFilterChanged?.Invoke(this, e);
				}
			}
			GC.KeepAlive(this);
		}
	}
}
