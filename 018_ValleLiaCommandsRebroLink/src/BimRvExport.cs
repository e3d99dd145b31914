namespace ValleLia.Commands.RebroLink
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Windows.Forms;
	using Application = ValleLia.Application;

	/// <summary>
	/// Revit project export through the host's exporter: the drawing is written as a link file
	/// into the task folder of the BIM task manager (RebroLinkBimRvTaskMgr), with the task's
	/// settings beside it (BimRvExportSettings.SaveToXML), and the task manager is started on that
	/// folder; it runs the exporter (RebroLinkBimRvProjectExporter in RebroLinkRvExePath), which
	/// writes the project file.
	/// </summary>
	public class BimRvExport : RevitExport
	{
		private const string TaskManagerName = "RebroLinkBimRvTaskMgr";

		public BimRvExport()
		{
		}

		protected override RevitExportSettings CreateNewExportSettings()
		{
			return new BimRvExportSettings(this);
		}

		/// <summary>The folder of the task files: [local data]\BimRvTasks.</summary>
		public static string TaskFolder
		{
			get
			{
				string folder = Path.Combine(Application.Directories.LocalData, "BimRvTasks");
				if (!Directory.Exists(folder))
				{
					Directory.CreateDirectory(folder);
				}
				return folder;
			}
		}

		public override void OnStart()
		{
			BimRvExportSettings settings = (BimRvExportSettings)this.exportSettings;

			// The main window passes the project file chosen in its save dialog as the command's
			// file name; without one the command asks for it.
			if (string.IsNullOrEmpty(settings.FileName))
			{
				SaveFileDialog sfd = new SaveFileDialog();
				sfd.FileOk += new System.ComponentModel.CancelEventHandler(Application.Tools.CheckFileNameLength);
				sfd.InitialDirectory = Application.Parameters.GetDirectory("Doc.OtherDocumentFolder");
				sfd.DefaultExt = "rvt";
				sfd.Filter = "Revitプロジェクトファイル (*.rvt)|*.rvt";
				sfd.Title = "Revitプロジェクト出力";
				sfd.FileName = base.DocumentName + ".rvt";
				if (Application.ModalDialog.Show(sfd) != DialogResult.OK)
				{
					CommandEnd();
					return;
				}
				settings.FileName = sfd.FileName;
			}
			settings.OutputRevitProjectFileName = settings.FileName;
			// The save dialog has already asked before an existing project file is replaced.
			settings.IsSaveFileOverwrite = true;
			// The exporter stands in the program's folder unless a manual path is set for debugging.
			settings.RebroLinkRvExePath = Application.Directories.Startup;

			string taskFolder = TaskFolder;
			string taskGuid = Guid.NewGuid().ToString();
			string linkFileName = Path.Combine(taskFolder, taskGuid + ".RebroLinkToRevit");
			settings.FileName = linkFileName;

			// Writes the link file (after the settings dialog) and ends the command.
			base.OnStart();

			if (!File.Exists(linkFileName))
			{
				return;
			}
			// The task manager picks up new *.xml files, so the settings are written last, once the
			// link file stands.
			settings.SaveToXML(Path.Combine(taskFolder, taskGuid + ".xml"));
			StartTaskManager(taskFolder);
		}

		/// <summary>Starts the task manager on the task folder unless it is running already (it watches the folder).</summary>
		private static void StartTaskManager(string taskFolder)
		{
			if (Process.GetProcessesByName(TaskManagerName).Length != 0)
			{
				return;
			}
			string exePath = Path.Combine(Application.Directories.Startup, TaskManagerName + ".exe");
			if (!File.Exists(exePath))
			{
				Application.Message.Error("タスクマネージャーが見つかりません。\n" + exePath);
				return;
			}
			ProcessStartInfo startInfo = new ProcessStartInfo(exePath, "\"" + taskFolder + "\"");
			startInfo.UseShellExecute = false;
			Process.Start(startInfo);
		}
	}
}
