/*
 * Exports entity properties to a delimited text file. It runs either interactively through a start
 * panel and a setting panel or, when launched with a ToPropertyExportInfo command line, in one
 * unattended pass. Both paths gather the target entities for a range into a dictionary keyed by
 * external ID, build a CSVDocument with CreateDocument, and save it as Shift_JIS or as UTF-8 with
 * a byte order mark. CreateDocument turns each entity into one row through GetRow and hands it to
 * AddRow, which merges rows that agree on their non-sum columns. Virtual hooks let a subclass
 * change the add-in check, the panels, the title, the file filter, the default file name and the
 * directory key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The property export (プロパティの保存): writes one row per target entity holding the
	/// properties of the setting chosen on the setting panel, to a comma or tab separated file.
	/// Sum columns combine the rows whose other columns are equal. The counterpart of PropertyImport;
	/// ANDPADExport is its add-in flavour. Written from its callers and its panels.
	/// </summary>
	public class PropertyExport : Command
	{
		/// <summary>
		/// Together with CountName this marks the built-in count column. GetRow writes 1 for it and
		/// IsSumColumn always treats it as summed, so merged rows give the number of entities.
		/// </summary>
		private const string NonPropertyCategory = "プロパティ以外の項目";
		private const string CountName = "個数";

		protected PropertyExportStartPanel startPanel;
		protected PropertyExportSettingPanel settingPanel;
		/// <summary>
		/// The command offers this selection only in SelectEntities mode; it is cleared at start,
		/// after each interactive export and in OnEnd.
		/// </summary>
		private SelectEntity selectEntity;
		/// <summary>
		/// Set only on a batch run.
		/// </summary>
		private ToPropertyExportInfo batchInfo;

		public PropertyExport()
		{
		}

		/// <summary>
		/// The entity types whose properties the shared-data (RebroToGo) output carries: every type
		/// the program knows.
		/// </summary>
		public static ValleLia.Tools.StringCollection GetRebroToGoPropertyExportEntityTypeIDs()
		{
			var ids = new ValleLia.Tools.StringCollection();
			foreach (string id in Application.EntityInfos.Keys)
				ids.Add(id);
			return ids;
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Returning false from the hook stops the command before the selection or any panel is
			// touched.
			if (!this.EnableAddin())
				return false;

			this.selectEntity = selectEntity;
			selectEntity.Clear();

			// A batch run (ToPropertyExportInfo.GetCommandLineW) exports at once and ends.
			if (cmd != null && cmd.Length > 1 && cmd[1] == "ToPropertyExportInfo")
			{
				this.batchInfo = ToPropertyExportInfo.CreateInstance(cmd);
				if (this.batchInfo != null && this.batchInfo.Validate())
					this.RunBatch(this.batchInfo);
				// Returns false on every batch run, valid or not, so no panels are built and
				// nothing is shown.
				return false;
			}

			this.CreatePanel();
			this.settingPanel.Command = this;
			this.settingPanel.CustomPropertySettings = this.CustomPropertySettings;
			this.settingPanel.ZoneCategories = this.Database.GetCategoryNamesWithExternal();
			this.settingPanel.EntityTreeSettingNames = this.EntityTreePanel.Settings.GetSettingNames();
			this.settingPanel.LoadedExternalPropertyNames = ((ValleLia.Drawing.Document)this.Document).GetLoadedExternalCustomPropertyNames();
			// The panels restore their stored parameters before WithExternal is copied across, so
			// the setting panel starts in agreement with the restored start-panel checkbox.
			this.startPanel.AcquireParameters();
			this.settingPanel.AcquireParameters();
			this.settingPanel.WithExternal = this.startPanel.WithExternal;
			this.startPanel.Text = LanguageText.PropertyExport.Text02;
			this.settingPanel.Text = LanguageText.PropertyExport.Text01;
			base.AddPanel(this.startPanel, 10);
			base.AddPanel(this.settingPanel, 20);

			this.startPanel.ButtonStartClick += new EventHandler(this.StartPanel_ButtonStartClick);
			this.startPanel.WithExternalClick += new EventHandler(this.StartPanel_WithExternalClick);
			this.startPanel.AggregateType_CheckedChanged += new EventHandler(this.StartPanel_AggregateTypeChanged);
			this.settingPanel.List_IndexChanged += new EventHandler(this.SettingPanel_ListIndexChanged);
			// Start stays disabled until a setting is chosen in the list.
			this.UpdateStartEnable();
			return true;
		}

		public override void OnStart()
		{
			this.UpdateSelectItem();
		}

		public override void OnEnd()
		{
			// Stores the state of both panels so the next run restores it through
			// AcquireParameters; the null checks cover an end after a batch run, which never
			// creates panels.
			if (this.startPanel != null)
				this.startPanel.UpdateParameters();
			if (this.settingPanel != null)
				this.settingPanel.UpdateParameters();
			this.selectEntity.Clear();
		}

		protected virtual bool EnableAddin()
		{
			return true;
		}

		protected virtual void CreatePanel()
		{
			this.startPanel = new PropertyExportStartPanel();
			this.settingPanel = new PropertyExportSettingPanel();
		}

		protected virtual string GetTitle()
		{
			return LanguageText.PropertyExport.Text04;
		}

		protected virtual string GetSaveDir()
		{
			// Returns a parameter key, not a path; GetSaveFileName reads the last directory under
			// this key and stores the chosen one back.
			return "CmdPanel.Drawing.PropertyExport.DirName";
		}

		protected virtual string GetFilter()
		{
			return LanguageText.PropertyExport.Text16;
		}

		protected virtual string GetDefaultFileName()
		{
			return LanguageText.PropertyExport.Text04 + "（" + this.DocumentName + "）";
		}

		private void StartPanel_WithExternalClick(object sender, EventArgs e)
		{
			this.settingPanel.WithExternal = this.startPanel.WithExternal;
		}

		private void StartPanel_AggregateTypeChanged(object sender, EventArgs e)
		{
			this.UpdateSelectItem();
		}

		private void SettingPanel_ListIndexChanged(object sender, EventArgs e)
		{
			this.UpdateStartEnable();
		}

		private void UpdateSelectItem()
		{
			if (this.startPanel == null)
				return;
			// Only the SelectEntities range lets the user pick entities; any other range switches
			// picking off by clearing SelectItem.
			this.SelectItem = this.startPanel.AggregateType == PropertyExportStartPanel.AggregateTypes.SelectEntities ? this.selectEntity : null;
		}

		private void UpdateStartEnable()
		{
			this.startPanel.SetButtonStartEnable(this.settingPanel.SelectSetting != null);
		}

		private void StartPanel_ButtonStartClick(object sender, EventArgs e)
		{
			PropertyExportSetting setting = this.settingPanel.SelectSetting;
			if (setting == null)
				return;
			DbEntitiesDictionary entities = this.GetTargetEntities(this.startPanel.AggregateType, this.startPanel.WithExternal);
			// An empty range stops here, before the save dialog is shown.
			if (entities.EntitiesCount == 0)
			{
				Application.MessageBox.ShowError("保存する要素がありません。", this.GetTitle());
				return;
			}
			string fileName = this.GetSaveFileName(this.settingPanel.IsTab);
			if (string.IsNullOrEmpty(fileName))
				return;

			CSVDocument doc = this.CreateDocument(setting, entities);
			// UTF8Encoding(true) writes a byte order mark at the start of the file.
			Encoding encoding = this.settingPanel.IsSJis ? Encoding.GetEncoding("shift_jis") : new UTF8Encoding(true);
			if (!doc.Save(fileName, this.settingPanel.IsTab, encoding, true))
				Application.MessageBox.ShowError("ファイルを保存できませんでした。", this.GetTitle());
			// Clears the pick so the next export starts from an empty selection.
			this.selectEntity.Clear();
		}

		private void RunBatch(ToPropertyExportInfo info)
		{
			var settings = new PropertyExportSettings();
			// A file that cannot be loaded and a file with no settings are both logged. Only the
			// first setting is used, and the range is always all entities.
			if (!settings.Load(info.SettingFileName, Application.EntityInfos) || settings.Count == 0)
			{
				info.WriteToLog("プロパティの保存の設定ファイルが読み込めませんでした。" + "({0})", info.SettingFileName);
				return;
			}
			DbEntitiesDictionary entities = this.GetTargetEntities(PropertyExportStartPanel.AggregateTypes.All, info.WithExternal);
			CSVDocument doc = this.CreateDocument(settings[0], entities);
			Encoding encoding = info.IsShiftJIS ? Encoding.GetEncoding("shift_jis") : new UTF8Encoding(true);
			if (!doc.Save(info.DestinationFileName, info.IsTab, encoding, true))
				info.WriteToLog("ファイルを保存できませんでした。" + "({0})", info.DestinationFileName);
		}

		private string GetSaveFileName(bool isTab)
		{
			string dirKey = this.GetSaveDir();
			var dialog = new SaveFileDialog();
			dialog.InitialDirectory = Application.Parameters.GetDirectory(dirKey);
			dialog.Filter = this.GetFilter();
			// Each filter entry is a description and pattern pair, so more than two parts means a
			// second entry exists; for "CSV|*.csv|Text|*.txt" the split gives 4 parts and tab
			// output selects entry 2, since FilterIndex is 1-based.
			dialog.FilterIndex = (isTab && dialog.Filter.Split('|').Length > 2) ? 2 : 1;
			dialog.FileName = this.GetDefaultFileName();
			dialog.AddExtension = true;
			dialog.OverwritePrompt = true;
			if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
				return null;
			// The chosen folder is remembered only when the dialog returned OK.
			Application.Parameters.set_String(dirKey, Path.GetDirectoryName(dialog.FileName));
			return dialog.FileName;
		}

		/// <summary>
		/// The entities of the range chosen on the start panel, keyed by external ID (0: this
		/// drawing); external references are added only when asked.
		/// </summary>
		private DbEntitiesDictionary GetTargetEntities(PropertyExportStartPanel.AggregateTypes type, bool withExternal)
		{
			var result = new DbEntitiesDictionary();
			if (type == PropertyExportStartPanel.AggregateTypes.SelectEntities)
			{
				// Key 0 always holds this drawing's entities, even when that list is empty.
				result.Add(0, this.selectEntity.GetEntities());
				if (withExternal)
				{
					foreach (KeyValuePair<uint, DbEntities> pair in this.selectEntity.GetExternalEntities())
						result.Add(pair.Key, pair.Value);
				}
				return result;
			}
			if (type == PropertyExportStartPanel.AggregateTypes.CurrentView)
			{
				// Without a current viewport the result has no entries, which the start button
				// handler reports as nothing to save.
				if (this.CurrentViewport == null)
					return result;
				result.Add(0, this.FindViewportEntities(this.CurrentViewport));
				if (withExternal)
				{
					foreach (ExternalReferenceDatabases.Item item in this.ExternalReferenceDatabases)
						result.Add(item.Database.ExternalID, this.FindViewportEntities(item.Database, this.CurrentViewport));
				}
				return result;
			}
			result.Add(0, ToDbEntities(this.get_Entities(typeof(Entity))));
			if (withExternal)
			{
				foreach (ExternalReferenceDatabases.Item item in this.ExternalReferenceDatabases)
					result.Add(item.Database.ExternalID, ToDbEntities(item.Database.get_Entities(typeof(Entity))));
			}
			return result;
		}

		private static DbEntities ToDbEntities(System.Collections.IEnumerable source)
		{
			var entities = new DbEntities();
			foreach (DbEntity entity in source)
				entities.Add(entity);
			return entities;
		}

		/// <summary>
		/// Header row and one row per entity of the setting's entity types; with sum columns, the rows
		/// that agree on every other column are combined and their sum columns added up.
		/// </summary>
		public CSVDocument CreateDocument(PropertyExportSetting setting, DbEntitiesDictionary entities)
		{
			// setting.EntityNames are mapped to type IDs, and rows are built only for entities of
			// those types.
			var types = Application.EntityInfos.GetIDs(setting.EntityNames);
			var categories = new ValleLia.Tools.StringCollection();
			var header = new List<string>();
			for (int i = 0; i < setting.PropertyInfosCount; i++)
			{
				PropertyExportPropertyInfo info = setting[i];
				// categories holds each category once, in first-seen order, and limits what the
				// collector gathers.
				if (!categories.Contains(info.CategoryName))
					categories.Add(info.CategoryName);
				// The header follows setting order, and GetRow and AddRow address the cells by the
				// same index.
				header.Add(info.IsSum ? info.PropertyName + LanguageText.PropertyExport.Text17 : info.PropertyName);
			}
			var collector = new PropertyExportIDCollector();
			// The collector must run over the same entities before GetRow asks it for property
			// IDs.
			collector.Run(entities, categories);

			var rows = new List<string[]>();
			var keyIndexes = new Dictionary<string, int>();
			foreach (DbEntities dbEntities in entities.Values)
			{
				foreach (DbEntity entity in dbEntities.Values)
				{
					if (!types.Contains(entity.EntityType))
						continue;
					string[] row = this.GetRow(setting, collector, entity);
					// A row whose every cell is empty is dropped unless IsOutputNull asks to keep
					// it.
					if (!setting.IsOutputNull && Array.TrueForAll(row, string.IsNullOrEmpty))
						continue;
					AddRow(setting, rows, keyIndexes, row);
				}
			}

			var doc = new CSVDocument();
			doc.AddLine(header);
			foreach (string[] row in rows)
				doc.AddLine(row);
			return doc;
		}

		private string[] GetRow(PropertyExportSetting setting, PropertyExportIDCollector collector, DbEntity entity)
		{
			var row = new string[setting.PropertyInfosCount];
			for (int i = 0; i < row.Length; i++)
			{
				PropertyExportPropertyInfo info = setting[i];
				if (info.CategoryName == NonPropertyCategory && info.PropertyName == CountName)
				{
					// Each entity counts as 1, so merging sums this column to the number of
					// entities that share the key.
					row[i] = "1";
					continue;
				}
				System.Collections.Specialized.StringCollection ids = collector[info.CategoryName, info.PropertyName];
				// A property for which the collector found no IDs gives an empty cell.
				row[i] = ids == null ? string.Empty : entity.GetPropertyTextForCSVExport(ToToolsCollection(ids), false);
			}
			return row;
		}

		private static ValleLia.Tools.StringCollection ToToolsCollection(System.Collections.Specialized.StringCollection ids)
		{
			var result = new ValleLia.Tools.StringCollection();
			foreach (string id in ids)
				result.Add(id);
			return result;
		}

		private static void AddRow(PropertyExportSetting setting, List<string[]> rows, Dictionary<string, int> keyIndexes, string[] row)
		{
			var key = new StringBuilder();
			bool hasSum = false;
			for (int i = 0; i < row.Length; i++)
			{
				if (IsSumColumn(setting[i]))
					hasSum = true;
				else
					key.Append(row[i]).Append('\u0001');
			}
			int index;
			// Without a sum column every row is kept as is; otherwise the first row for a key is
			// stored and its index remembered.
			if (!hasSum || !keyIndexes.TryGetValue(key.ToString(), out index))
			{
				if (hasSum)
					keyIndexes[key.ToString()] = rows.Count;
				rows.Add(row);
				return;
			}
			// The stored row is changed in place. For example, an existing ["Duct","2"] plus a new
			// ["Duct","3"], where the second column sums, becomes ["Duct","5"].
			string[] target = rows[index];
			for (int i = 0; i < row.Length; i++)
			{
				if (!IsSumColumn(setting[i]))
					continue;
				double a, b;
				// Numbers are parsed and written in the current culture. When either side is not a
				// number, an empty target takes the new value and a non-empty target is kept.
				if (double.TryParse(target[i], out a) && double.TryParse(row[i], out b))
					target[i] = (a + b).ToString();
				else if (string.IsNullOrEmpty(target[i]))
					target[i] = row[i];
			}
		}

		private static bool IsSumColumn(PropertyExportPropertyInfo info)
		{
			// The count column sums even when IsSum is off, although only IsSum adds the Text17
			// suffix to its header.
			return info.IsSum || (info.CategoryName == NonPropertyCategory && info.PropertyName == CountName);
		}
	}
}
