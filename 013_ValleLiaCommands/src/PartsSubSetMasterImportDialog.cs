using StringCollection = System.Collections.Specialized.StringCollection;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// The import dialog for the subsets kept in the shared settings folder (共有の設定): Initialize
	/// reads the shared subset file, and the dialog then offers its subsets and different-connection
	/// settings as PartsSubSetImportDialog does for a file the user picks.
	/// </summary>
	public class PartsSubSetMasterImportDialog : PartsSubSetImportDialog
	{
		/// <summary>The name of the shared subset file in the shared document folder.</summary>
		public const string MasterFileName = "PartsSubset.RebroPartsSubset";

		private readonly Database database;

		/// <summary>The subsets read from the shared file.</summary>
		public PartsSubSetInfos PartsSubSetInfos;

		/// <summary>The order of the subsets read from the shared file.</summary>
		public PartsSubSetOrder PartsSubSetOrder;

		/// <summary>The different-connection settings read from the shared file; null when it has none.</summary>
		public SettingsProvider DifferentConnections;

		protected override string SettingsKey
		{
			get { return "PartsSubSetMasterImportDialog"; }
		}

		public PartsSubSetMasterImportDialog(Database database)
		{
			this.database = database;
			Text = "材料サブセットの読み込み（共有の設定）";
		}

		/// <summary>The shared subset file's full path.</summary>
		public static string MasterFilePath
		{
			get { return System.IO.Path.Combine(Application.SharingSettings.FullPathDocument, MasterFileName); }
		}

		/// <summary>
		/// Reads the shared subset file and fills the dialog. False, after telling the user, when
		/// the shared folder cannot be reached or holds nothing to read.
		/// </summary>
		public bool Initialize()
		{
			if (!Application.SharingSettings.EnabledSharingDocument)
			{
				Application.MessageBox.ShowError("共有の設定で指定したフォルダがみつかりません。", "共有の設定");
				return false;
			}
			string path = MasterFilePath;
			PartsSubSetCreateItem createItem = new PartsSubSetCreateItem();
			if (!System.IO.File.Exists(path) || !createItem.Load(path))
			{
				Application.MessageBox.ShowError("読み込む材料サブセットがありません。", "共有の設定");
				return false;
			}
			bool hasSubsets = createItem.PartsSubSetInfos != null && createItem.PartsSubSetInfos.Infos.Count > 0;
			if (!hasSubsets && createItem.DifferentConnections == null)
			{
				Application.MessageBox.ShowError("読み込む材料サブセットがありません。", "共有の設定");
				return false;
			}
			this.PartsSubSetInfos = createItem.PartsSubSetInfos;
			this.PartsSubSetOrder = createItem.PartsSubSetOrder;
			this.DifferentConnections = createItem.DifferentConnections;

			StringCollection pipeNames = new StringCollection();
			StringCollection ductNames = new StringCollection();
			StringCollection keys = hasSubsets ? GetSubSetKeys(this.PartsSubSetInfos, pipeNames, ductNames) : new StringCollection();
			if (this.PartsSubSetOrder != null)
			{
				SetSubSets(keys, new PartsSubSet.TreeComboBoxSorter(this.PartsSubSetOrder));
			}
			else
			{
				SetSubSets(keys, null);
			}
			SetPartsSubsetExist(hasSubsets);
			SetDifferentConnectionsExist(this.DifferentConnections != null);
			PipeNames = pipeNames;
			DuctNames = ductNames;
			return true;
		}

		/// <summary>
		/// The tree keys ("group\kind\name") of the subsets, sorting each into the pipe or duct
		/// names by the parts folder of its first pipe, as the subset dialog does; electric
		/// subsets are left out, and a subset whose folder is not found counts as a pipe subset.
		/// </summary>
		private StringCollection GetSubSetKeys(PartsSubSetInfos infos, StringCollection pipeNames, StringCollection ductNames)
		{
			StringCollection set = new StringCollection();
			ValueList vl = Application.ValueLists["PartsSubSetOrder.GroupName"];
			foreach (PartsSubSetInfo info in infos.Infos.Values)
			{
				var pipes = info.Pipes;
				if (pipes == null || pipes.Count == 0)
				{
					continue;
				}
				string group, kind;
				if (!string.IsNullOrEmpty(pipes[0].PipeDefaultFolder))
				{
					string[] parts = pipes[0].PipeDefaultFolder.Split('\\');
					if (parts.Length <= 2 || parts[1] == "電気材料")
					{
						continue;
					}
					group = parts[1];
					kind = parts[2];
				}
				else
				{
					PartsFolder partsFolder = this.database.CachePartsSheets.GetPartsFolder(pipes[0].SheetID, pipes[0].FolderID);
					if (partsFolder == null)
					{
						partsFolder = this.database.CachePartsSheets.GetPartsFolder(PartsID.GetSheetIDByLanguage(pipes[0].SheetID), pipes[0].FolderID);
					}
					if (partsFolder != null && partsFolder.DefaultFolderKey != null && partsFolder.DefaultFolderKey.Count > 3)
					{
						if (partsFolder.DefaultFolderKey[1] == "電気材料")
						{
							continue;
						}
						group = partsFolder.DefaultFolderKey[1];
						kind = partsFolder.DefaultFolderKey[2];
					}
					else
					{
						group = "配管材料";
						kind = "鋳鉄管";
					}
				}
				if (group == "配管材料")
				{
					pipeNames.Add(info.Name);
				}
				else
				{
					ductNames.Add(info.Name);
				}
				set.Add(vl.get_NameOfValue(group) + @"\" + vl.get_NameOfValue(kind) + @"\" + info.Name);
			}
			return set;
		}
	}
}
