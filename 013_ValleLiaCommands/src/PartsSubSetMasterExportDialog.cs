using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands
{
	/// <summary>
	/// The export dialog that writes to the shared settings folder (共有の設定) instead of a file
	/// the user picks: on OK the checked subsets of PartsSubSets, in the order PartsSubSetOrder
	/// gives them, and the different-connection settings when chosen, are saved to the shared
	/// subset file that PartsSubSetMasterImportDialog reads. The shared document settings are
	/// locked while the file is written.
	/// </summary>
	public class PartsSubSetMasterExportDialog : PartsSubsetExportDialog
	{
		/// <summary>The drawing's subsets that can be saved.</summary>
		public DbEntities PartsSubSets;

		/// <summary>The order of the drawing's subsets.</summary>
		public PartsSubSetOrder PartsSubSetOrder;

		/// <summary>The drawing's different-connection settings.</summary>
		public SettingsProvider DifferentConnections;

		public PartsSubSetMasterExportDialog()
		{
			Text = "材料サブセットの保存（共有の設定）";
		}

		/// <summary>
		/// After the checks of the export dialog, saves to the shared folder; a shared folder that
		/// cannot be reached or locked, or a failed write, keeps the dialog open.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			if (e.Cancel || DialogResult != DialogResult.OK)
			{
				return;
			}
			if (!Application.SharingSettings.EnabledSharingDocument)
			{
				Application.MessageBox.ShowError("共有の設定で指定したフォルダがみつかりません。", "共有の設定");
				e.Cancel = true;
				return;
			}
			SharingLockInfo lockInfo = Application.SharingSettings.LockDocument();
			if (!lockInfo.Success)
			{
				Application.MessageBox.ShowError(lockInfo.MsgLockInfo, "共有の設定");
				e.Cancel = true;
				return;
			}
			try
			{
				if (!CreateItem().Save(PartsSubSetMasterImportDialog.MasterFilePath))
				{
					Application.MessageBox.ShowError("ファイルの保存でエラーが発生しました。", Text);
					e.Cancel = true;
				}
			}
			finally
			{
				Application.SharingSettings.UnlockDocument();
			}
		}

		/// <summary>What is saved: the checked subsets and their order, and the connection settings if chosen.</summary>
		private PartsSubSetCreateItem CreateItem()
		{
			PartsSubSetCreateItem createItem = new PartsSubSetCreateItem();
			StringCollection uncheckedNames = GetUnCheckedSubSetNames();
			if (PartsSubsetChecked && PartsSubSets != null)
			{
				foreach (DbEntity entity in PartsSubSets)
				{
					PartsSubSet subSet = entity as PartsSubSet;
					if (subSet != null && !uncheckedNames.Contains(subSet.Name))
					{
						createItem.PartsSubSetInfos.Infos[subSet.Name] = subSet.GetPartsSubSetInfo();
					}
				}
				if (PartsSubSetOrder != null)
				{
					createItem.PartsSubSetOrder = PartsSubSetOrder.Clone();
					foreach (string name in uncheckedNames)
					{
						createItem.PartsSubSetOrder.RemoveName(name);
					}
				}
			}
			if (DifferentConnectionsChecked)
			{
				createItem.DifferentConnections = DifferentConnections;
			}
			return createItem;
		}
	}
}
