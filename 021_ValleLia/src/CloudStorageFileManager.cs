using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using ValleLia.Web;
using ValleLia.Web.CloudStorage;

namespace ValleLia
{
	/// <summary>
	/// The program's cloud storage file manager: files are cached under the temporary folder's
	/// CloudStorageCache (Main.ClearCloudStorageCache empties it), one local cache a manager, named
	/// so that a restored document finds its own again; the clients are the services the settings name.
	/// </summary>
	public class CloudStorageFileManager : ValleLia.Web.CloudStorage.CloudStorageFileManager
	{
		private const string GlobalManagerName = "Rebro";

		private CloudStorageFileManager(string localName)
			: base(Path.Combine(Application.Directories.Temporary, "CloudStorageCache"), GlobalManagerName, localName, CloudStorageFileManagerOptions.None)
		{
		}

		/// <summary>
		/// A manager with a cache of its own.
		/// </summary>
		public static CloudStorageFileManager Create()
		{
			return new CloudStorageFileManager(Guid.NewGuid().ToString("N"));
		}

		/// <summary>
		/// The manager of a cache named before (DocumentInfo.CloudStorageManagerName); a new one
		/// when no name is given.
		/// </summary>
		public static CloudStorageFileManager Create(string localName)
		{
			return string.IsNullOrEmpty(localName) ? Create() : new CloudStorageFileManager(localName);
		}

		protected override ICloudStorageClient GetCloudStorageClient(IEntry entry)
		{
			return CloudStorageManager.GetClient(entry, Application.Settings);
		}

		protected override ICloudStorageClient GetCloudStorageClient(string cloudStorageKey)
		{
			return CloudStorageManager.GetClient(cloudStorageKey, Application.Settings);
		}

		protected override void BeginAction(CloudStorageFileManagerAction action, string cloudStorageKey, string target, bool useIdentifier)
		{
			Cursor.Current = Cursors.WaitCursor;
		}

		protected override void EndAction(CloudStorageFileManagerAction action, string cloudStorageKey, string target, bool useIdentifier)
		{
			Cursor.Current = Cursors.Default;
		}

		protected override void CancelAction(CloudStorageFileManagerAction action, string cloudStorageKey, string target, bool useIdentifier)
		{
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// The failure is shown; the user may try again.
		/// </summary>
		protected override void FailedAction(CloudStorageFileManagerAction action, string cloudStorageKey, string target, bool useIdentifier, Exception exception, out bool retry)
		{
			Cursor.Current = Cursors.Default;
			string message = string.Format("クラウドストレージの操作（{0}）に失敗しました。\n{1}\n{2}", action, target, exception.Message);
			retry = Application.MessageBox.Show(message, "クラウドストレージ", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Retry;
		}

		/// <summary>
		/// Waits for the transfer, keeping the window's messages moving.
		/// </summary>
		protected override void WaitAction(CloudStorageFileManagerAction action, string cloudStorageKey, string target, bool useIdentifier, Task task, CancellationTokenSource cancellation, HttpProgressObservable progress)
		{
			while (!task.Wait(100))
			{
				System.Windows.Forms.Application.DoEvents();
			}
		}
	}
}
