using System;
using System.IO;
using System.Windows.Forms;

using ValleLia.Shading;

namespace ValleLia
{
	/// <summary>
	/// The program's start: the hub's state the classes read, the main window, the message loop, and
	/// the settings written back when the window has closed.
	/// </summary>
	public static class Program
	{
		/// <summary>The user's information (UserInfo.Save's file) in the user's settings folder.</summary>
		public const string UserInfoFileName = "UserInfo.dat";

		/// <summary>
		/// args[0], when given, is a drawing to open once the window is up, or the switch of a batch
		/// run ("/ToPDF drawing pdf", "/ToIFC ...", "/ToDWG ...": Functions.Function18's forms), which
		/// runs its export on the drawing and ends with the export's exit code.
		/// </summary>
		[STAThread]
		public static int Main(string[] args)
		{
			System.Windows.Forms.Application.EnableVisualStyles();
			System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

			Initialize();

			MainForm mainForm = new MainForm();
			Application.MainForm = mainForm;
			object batchInfo;
			if (args.Length > 0 && args[0].StartsWith("/") && Functions.Function18(args, out batchInfo) == Functions.Result18.True)
			{
				Application.Info.RunModeIsBatch = true;
				mainForm.Initialize(0, true);
				mainForm.Show();
				int? exitCode = mainForm.RunBatch(batchInfo);
				mainForm.Close();
				DirectX.Release();
				return exitCode ?? -3;
			}
			// IdleInitialize closes the splash once the window is idle for the first time.
			mainForm.SplashDialog = new Form();
			if (args.Length > 0 && File.Exists(args[0]))
			{
				mainForm.StartOpenDocumentInfo = new OpenDocumentInfo(Path.GetFullPath(args[0]), true, null, false, false);
			}
			mainForm.Initialize(0, false);

			MessageFilter messageFilter = new MessageFilter(mainForm);
			System.Windows.Forms.Application.AddMessageFilter(messageFilter);
			try
			{
				System.Windows.Forms.Application.Run(mainForm);
			}
			finally
			{
				System.Windows.Forms.Application.RemoveMessageFilter(messageFilter);
				DirectX.Release();
			}

			// MainForm's closing code puts the window, ribbon and bar settings into the parameters;
			// they and the local settings are written to the user's local data folder here.
			SaveSettings();
			return 0;
		}

		/// <summary>
		/// The hub's state, in the order the classes need it: the database file type, the shading
		/// back end (before any shading panel asks for a device), the entity and command lists.
		/// </summary>
		public static void Initialize()
		{
			Application.ProtectedClassManager = new DatabaseProtectedClassManager();

			// The renderer chosen in the settings (Document's shading error offers the switch); the
			// other one when it does not start.
			DirectX.Version version;
			if (!Enum.TryParse(Application.Settings.GetString("Shading.DirectX.Version", DirectX.Version.DirectX12.ToString()), out version))
				version = DirectX.Version.DirectX12;
			if (!DirectX.Initialize(version))
				DirectX.Initialize(version == DirectX.Version.DirectX12 ? DirectX.Version.DirectX9 : DirectX.Version.DirectX12);

			// The shortcut keys kept in the local settings ("ShortcutKeys.<key>") are put in force.
			Application.LocalSettingsData.ToStatic();

			// The user's information Main.UserInfo saved (the display name the markers carry).
			LoadIfExists(Application.Directories.LocalDataFiles + UserInfoFileName, path => Application.UserInfo.Load(path));
			LoadIfExists(Application.Directories.Files + "EntityInfos.xml", path => Application.EntityInfos.Load(path));
			// The value lists the panels and dialogs fill their drop-downs from (Application.ValueLists[id]).
			LoadIfExists(Application.Directories.Files + "ValueLists.xml", path => Application.ValueLists.Load(path, true));
			// The 29 line patterns (Patterns.Save's form), each numbered and sorted as the design panel and the layers dialog list them.
			LoadIfExists(Application.Directories.Files + "Patterns.xml", path => Application.Patterns.Load(path));
			// The 255 pen colours (Colors.Save's form) the screen and shading draw with, on a white and on a black background.
			LoadIfExists(Application.Directories.Files + "Colors.xml", path => Application.Colors.Load(path));
			LoadIfExists(Application.Directories.Files + "BlackBackColors.xml", path => Application.BlackBackColors.Load(path));
			// The colours the drawing views paint the paper, its surround, frames, selection and rubber bands with.
			LoadIfExists(Application.Directories.Files + "SystemColors.xml", path => Application.SystemColors.Initialize(path));
			// Both command sets hold every command of the command parts; the options in force
			// disable those a command's Options attribute asks for.
			string commandInfosPath = Application.Directories.Files + "CommandInfos.xml";
			LoadIfExists(commandInfosPath, path => Application.NormalCommandInfos.Load(path, Application.Info.GetOptions()));
			LoadIfExists(commandInfosPath, path => Application.ElectricCommandInfos.Load(path, Application.Info.GetOptions()));
		}

		/// <summary>
		/// Writes the parameters and the local settings to the user's local data folder, where the
		/// hub reads them at the next start.
		/// </summary>
		public static void SaveSettings()
		{
			Directory.CreateDirectory(Application.Directories.LocalDataFiles);
			Application.Parameters.Save(Application.Directories.LocalDataFiles + "Parameters.xml");
			// The shortcut keys in force go back into the local settings before they are written.
			Application.LocalSettingsData.FromStatic();
			Application.LocalSettingsData.Save();
		}

		private static void LoadIfExists(string path, Func<string, bool> load)
		{
			if (File.Exists(path))
				load(path);
		}
	}

	/// <summary>
	/// The database's file type for the whole program: drawings are read and written as this
	/// program's files (DatabaseFile).
	/// </summary>
	public class DatabaseProtectedClassManager : ValleLia.Databases.ProtectedClassManager
	{
		public override ValleLia.Databases.DatabaseFile NewDatabaseFile()
		{
			return new DatabaseFile();
		}
	}
}
