using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Docking;
using ValleLia.Tools;
using ValleLia.Web;
using ValleLia.Web.BIMXD;
using ValleLia.Web.CatendaHub;
using ValleLia.Web.CloudStorage;
using ValleLia.Web.OAuth;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia {
	/// <summary>
	/// The main commands that OnMainCommand dispatches: the docking bars (shown and selected, or
	/// hidden), the windows, the display switches and the dialogs, each with its state for the ribbon.
	/// </summary>
	public partial class MainForm {
		#region ドッキング・バー
		/// <summary>
		/// Shows and selects a bar that is hidden or behind another tab, hides one that is shown.
		/// </summary>
		private void ToggleBar(DockingControl bar) {
			if (bar == null)
				return;
			if (bar.IsShowSelected)
				bar.HidePanel();
			else
				bar.IsShowSelected = true;
			stateChanged = true;
		}

		/// <summary>
		/// A bar's state: checked while shown and selected; a bar of the document's panels needs a
		/// document.
		/// </summary>
		private void BarStatus(DockingControl bar, bool needsDocument, CommandStatus status) {
			status.Enabled = bar != null && (!needsDocument || ActiveDocument != null);
			status.Checked = bar != null && bar.IsShowSelected;
		}

		private void OnShortcutBar(string[] cmd, string[] args) { ToggleBar(shortcutBar); }
		private void OnShortcutBarStatus(string[] cmd, string[] args, CommandStatus status) { BarStatus(shortcutBar, false, status); }
		private void OnMessageBar(string[] cmd, string[] args) { ToggleBar(messageBar); }
		private void OnMessageBarStatus(string[] cmd, string[] args, CommandStatus status) { BarStatus(messageBar, false, status); }
		private void OnPropertyBar(string[] cmd, string[] args) { ToggleBar(propertyBar); }
		private void OnPropertyBarStatus(string[] cmd, string[] args, CommandStatus status) { BarStatus(propertyBar, false, status); }
		private void OnLayerBar(string[] cmd, string[] args) { ToggleBar(layerBar); }
		private void OnLayerBarStatus(string[] cmd, string[] args, CommandStatus status) { BarStatus(layerBar, true, status); }
		private void OnInterferenceBar(string[] cmd, string[] args) { ToggleBar(interferenceBar); }
		private void OnInterferenceBarStatus(string[] cmd, string[] args, CommandStatus status) { BarStatus(interferenceBar, true, status); }
		private void OnSimulationBar(string[] cmd, string[] args) { ToggleBar(simulationBar); }
		private void OnSimulationBarStatus(string[] cmd, string[] args, CommandStatus status) { BarStatus(simulationBar, true, status); }
		private void OnPartsSearchBar(string[] cmd, string[] args) { ToggleBar(partsSearchBar); }
		private void OnPartsSearchBarStatus(string[] cmd, string[] args, CommandStatus status) { BarStatus(partsSearchBar, true, status); }
		private void OnZoomBar(string[] cmd, string[] args) { ToggleBar(zoomBar); }
		private void OnZoomBarStatus(string[] cmd, string[] args, CommandStatus status) { BarStatus(zoomBar, true, status); }
		private void OnEntityTreeBar(string[] cmd, string[] args) { ToggleBar(entityTreeBar); }
		private void OnEntityTreeBarStatus(string[] cmd, string[] args, CommandStatus status) { BarStatus(entityTreeBar, true, status); }
		private void OnProgressManagementBar(string[] cmd, string[] args) { ToggleBar(progressManagementBar); }
		private void OnProgressManagementBarStatus(string[] cmd, string[] args, CommandStatus status) { BarStatus(progressManagementBar, true, status); }
		// The academic edition has no room specification bar (Initialize makes none).
		private void OnRoomSpecificationBar(string[] cmd, string[] args) { ToggleBar(roomSpecificationBar); }
		private void OnRoomSpecificationBarStatus(string[] cmd, string[] args, CommandStatus status) { BarStatus(roomSpecificationBar, true, status); }
		private void OnSmokeExhaustAreaBar(string[] cmd, string[] args) { ToggleBar(smokeExhaustAreaBar); }
		private void OnSmokeExhaustAreaBarStatus(string[] cmd, string[] args, CommandStatus status) { BarStatus(smokeExhaustAreaBar, true, status); }

		/// <summary>
		/// Shows the smoke exhaust area bar (never hides it, unlike SmokeExhaustAreaBar).
		/// </summary>
		private void OnShowSmokeExhaustAreaBar(string[] cmd, string[] args) {
			if (smokeExhaustAreaBar != null && !smokeExhaustAreaBar.IsShowSelected)
				smokeExhaustAreaBar.IsShowSelected = true;
		}

		/// <summary>
		/// "Main.MarkerBar|True" shows the bar; without an argument the bar is toggled.
		/// </summary>
		private void OnMarkerBar(string[] cmd, string[] args) {
			if (args.Length >= 2 && args[1] == "True") {
				if (markerBar != null && !markerBar.IsShowSelected)
					markerBar.IsShowSelected = true;
			} else {
				ToggleBar(markerBar);
			}
		}
		private void OnMarkerBarStatus(string[] cmd, string[] args, CommandStatus status) { BarStatus(markerBar, true, status); }

		/// <summary>
		/// "Main.HvacMeasureBar|Show[|page]" shows the bar; without an argument the bar is toggled.
		/// </summary>
		private void OnHvacMeasureBar(string[] cmd, string[] args) {
			if (args.Length >= 2 && args[1] == "Show") {
				if (hvacMeasureBar != null && !hvacMeasureBar.IsShowSelected)
					hvacMeasureBar.IsShowSelected = true;
			} else {
				ToggleBar(hvacMeasureBar);
			}
		}
		private void OnHvacMeasureBarStatus(string[] cmd, string[] args, CommandStatus status) { BarStatus(hvacMeasureBar, true, status); }

		/// <summary>
		/// "Main.ViewportBar|n" toggles the n-th around view bar (0 when no number is given).
		/// </summary>
		private void OnViewportBar(string[] cmd, string[] args) {
			int index = GetViewportBarIndex(args);
			if (index < 0)
				return;
			ToggleBar(viewportBars[index]);
			Document document = ActiveDocument;
			if (document != null)
				document.SetRedrawLayout();
		}
		private void OnViewportBarStatus(string[] cmd, string[] args, CommandStatus status) {
			int index = GetViewportBarIndex(args);
			if (index < 0) {
				status.Enabled = false;
				return;
			}
			BarStatus(viewportBars[index], true, status);
		}
		private int GetViewportBarIndex(string[] args) {
			int index = 0;
			if (args.Length >= 2 && !string.IsNullOrEmpty(args[1]) && !int.TryParse(args[1], out index))
				return -1;
			return (viewportBars != null && 0 <= index && index < viewportBars.Length) ? index : -1;
		}

		/// <summary>
		/// The bar of a debug panel: "Main.DebugBar|name".
		/// </summary>
		private void OnDebugBar(string[] cmd, string[] args) {
			DockingControl bar;
			if (args.Length >= 2 && debugBars.TryGetValue(args[1], out bar))
				ToggleBar(bar);
		}
		private void OnDebugBarStatus(string[] cmd, string[] args, CommandStatus status) {
			DockingControl bar = null;
			if (args.Length >= 2)
				debugBars.TryGetValue(args[1], out bar);
			BarStatus(bar, false, status);
		}

		/// <summary>
		/// The property bar with the drawing's own information: the bar is shown and selected (with
		/// nothing selected the property command shows the drawing's settings entity).
		/// </summary>
		private void OnDocInfoPropertyBar(string[] cmd, string[] args) {
			if (propertyBar != null && !propertyBar.IsShowSelected)
				propertyBar.IsShowSelected = true;
		}
		private void OnDocInfoPropertyBarStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = ActiveDocument != null;
		}
		#endregion

		#region ウインドウ
		/// <summary>
		/// "Main.LayoutMdi.Cascade|TileHorizontal|TileVertical|ArrangeIcons" arranges the child windows.
		/// </summary>
		private void OnLayoutMdi(string[] cmd, string[] args) {
			MdiLayout layout = MdiLayout.Cascade;
			if (cmd.Length >= 3 && !Enum.TryParse(cmd[2], out layout))
				return;
			LayoutMdi(layout);
		}
		private void OnLayoutMdiStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = MdiChildren.Length > 0;
		}

		/// <summary>
		/// "Main.FloatingMdi.New" moves the active child window into a new floating window.
		/// </summary>
		private void OnFloatingMdi(string[] cmd, string[] args) {
			ChildForm childForm = ActiveChildForm;
			if (childForm == null)
				return;
			SubForm subForm = new SubForm(this);
			AddSubForm(subForm);
			childForm.MdiParent = subForm;
			subForm.Show(this);
			childForm.WindowState = FormWindowState.Maximized;
		}
		/// <summary>
		/// A floating window joins the window's list: its activation, closing and closed events come
		/// here (OnSubFormActivated, ...).
		/// </summary>
		private void AddSubForm(SubForm subForm) {
			subForms.Add(subForm);
			subForm.Activated += OnSubFormActivated;
			subForm.FormClosing += OnSubFormClosing;
			subForm.FormClosed += OnSubFormClosed;
		}
		private void OnFloatingMdiStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = ActiveChildForm != null;
		}

		/// <summary>
		/// Shows the shading window of the active drawing ("|NoActivate" keeps the focus where it is),
		/// or closes it when it is shown.
		/// </summary>
		private void OnShadingForm(string[] cmd, string[] args) {
			Document document = ActiveDocument;
			if (shadingForm != null && !shadingForm.IsDisposed && shadingForm.Visible && !(args.Length >= 2 && args[1] == "NoActivate")) {
				shadingForm.Close();
				shadingForm = null;
				if (document != null)
					document.Database.RemoveShadingDocument();
				return;
			}
			if (document == null)
				return;
			Form focused = ActiveChildForm;
			if (shadingForm == null || shadingForm.IsDisposed) {
				shadingForm = new ValleLia.Shading.ShadingForm();
				shadingForm.Owner = this;
			}
			// The whole drawing (viewport 0) is shaded.
			ShowShadingForm(document.Database.GetShadingDocument(shadingForm.ShadingPanel, 0));
			if (args.Length >= 2 && args[1] == "NoActivate" && focused != null)
				focused.Activate();
		}
		private void OnShadingFormStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = ActiveDocument != null;
			status.Checked = shadingForm != null && !shadingForm.IsDisposed && shadingForm.Visible;
		}

		/// <summary>
		/// Shows or hides the ribbon's pages (minimized ribbon).
		/// </summary>
		private void OnRibbon(string[] cmd, string[] args) {
			ribbon.Minimize = !ribbon.Minimize;
			UpdateQuickAccessToolBarBounds();
			dockingManager.CompensateForDockingPanel(GetDockingPanelHeight());
		}
		private void OnRibbonStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = true;
			status.Checked = !ribbon.Minimize;
		}

		/// <summary>
		/// "Main.QuickAccessToolBar.LeftTop|LeftBottom|RightTop|RightBottom" places the toolbar on the
		/// title bar (top) or under the ribbon (bottom), at the left or the right.
		/// </summary>
		private void OnQuickAccessToolBar(string[] cmd, string[] args) {
			if (cmd.Length < 3)
				return;
			quickAccessToolBar.CaptionMode = cmd[2].EndsWith("Top");
			quickAccessToolBar.RightMode = cmd[2].StartsWith("Right");
			UpdateQuickAccessToolBarBounds();
			stateChanged = true;
		}
		private void OnQuickAccessToolBarStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = true;
			if (cmd.Length >= 3)
				status.Checked = quickAccessToolBar.CaptionMode == cmd[2].EndsWith("Top") && quickAccessToolBar.RightMode == cmd[2].StartsWith("Right");
		}

		/// <summary>
		/// The floating copy of the quick access toolbar beside floating windows.
		/// </summary>
		private void OnFloatingQuickAccessToolBar(string[] cmd, string[] args) {
			if (quickAccessFloatingBar == null || quickAccessFloatingBar.IsDisposed) {
				quickAccessFloatingBar = new QuickAccessFloatingBar(this);
				quickAccessFloatingBar.Show(this);
			} else {
				quickAccessFloatingBar.Close();
				quickAccessFloatingBar = null;
			}
		}
		private void OnFloatingQuickAccessToolBarStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = true;
			status.Checked = quickAccessFloatingBar != null && !quickAccessFloatingBar.IsDisposed;
		}

		/// <summary>
		/// The floating quick access toolbar back beside the main window.
		/// </summary>
		private void ResetQuickAccessFloatingBar() {
			if (quickAccessFloatingBar != null && !quickAccessFloatingBar.IsDisposed)
				quickAccessFloatingBar.Location = new Point(Left + 16, Top + 16);
		}
		#endregion

		#region 表示の切り替え
		private void OnShowShadingPosition(string[] cmd, string[] args) {
			Application.StaticSettings.ShowShadingPosition = !Application.StaticSettings.ShowShadingPosition;
			RedrawDocuments();
		}
		private void OnShowShadingPositionStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = ActiveDocument != null;
			status.Checked = Application.StaticSettings.ShowShadingPosition;
		}

		private void OnShowClipHideEntity(string[] cmd, string[] args) {
			Application.StaticSettings.ShowClipHideEntity = !Application.StaticSettings.ShowClipHideEntity;
			RedrawDocuments();
		}
		private void OnShowClipHideEntityStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = ActiveDocument != null;
			status.Checked = Application.StaticSettings.ShowClipHideEntity;
		}

		private void OnMeasureRubber(string[] cmd, string[] args) {
			Application.StaticSettings.MeasureRubber = !Application.StaticSettings.MeasureRubber;
			RedrawDocuments();
		}
		private void OnMeasureRubberStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = true;
			status.Checked = Application.StaticSettings.MeasureRubber;
		}

		/// <summary>
		/// The drawing's base point mark, a setting of the drawing.
		/// </summary>
		private void OnBasepointDisplay(string[] cmd, string[] args) {
			Document document = ActiveDocument;
			if (document == null)
				return;
			const string key = "Display.Basepoint";
			document.Database.Settings.SetBoolean(key, !document.Database.Settings.GetBoolean(key, false));
			document.SetRedrawLayout();
		}
		private void OnBasepointDisplayStatus(string[] cmd, string[] args, CommandStatus status) {
			Document document = ActiveDocument;
			status.Enabled = document != null;
			status.Checked = document != null && document.Database.Settings.GetBoolean("Display.Basepoint", false);
		}

		/// <summary>
		/// Lines drawn with their pen widths or all thin, a setting of the drawing.
		/// </summary>
		private void OnDrawWidth(string[] cmd, string[] args) {
			Document document = ActiveDocument;
			if (document == null)
				return;
			const string key = "Display.DrawWidth";
			document.Database.Settings.SetBoolean(key, !document.Database.Settings.GetBoolean(key, true));
			document.SetRedrawLayout();
		}
		private void OnDrawWidthStatus(string[] cmd, string[] args, CommandStatus status) {
			Document document = ActiveDocument;
			status.Enabled = document != null;
			status.Checked = document != null && document.Database.Settings.GetBoolean("Display.DrawWidth", true);
		}
		private void OnDrawWidthDropDown(string[] cmd, string[] args, Rectangle bounds, Form owner) {
			OnDrawWidth(cmd, args);
		}

		/// <summary>
		/// Plan (single line) mode on or off: the ribbon is rebuilt for the mode.
		/// </summary>
		private void OnPlanMode(string[] cmd, string[] args) {
			int oldIndex = Application.ModeIndex;
			Application.PlanMode = !Application.PlanMode;
			RibbonChangeByApplicationMode(oldIndex, Application.ModeIndex);
			RedrawDocuments();
		}
		private void OnPlanModeStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = !Application.ElectricMode && !Application.Info.ElectricOption;
			status.Checked = Application.PlanMode;
		}

		/// <summary>
		/// The ribbon's fixed pages for the mode, after a change of Application.PlanMode or ElectricMode.
		/// </summary>
		private void RibbonChangeByApplicationMode(int oldModeIndex, int newModeIndex) {
			if (oldModeIndex == newModeIndex && ribbon.Find("Home") != null)
				return;
			string selectedName = ribbon.SelectedName;
			ribbon.DeleteCustom();
			InitializeRibbon();
			ribbon.AddCustom();
			ribbon.UpdateVisibleOfItem();
			if (selectedName != null && ribbon.Find(selectedName) != null)
				ribbon.SelectedName = selectedName;
			stateChanged = true;
		}

		private void RedrawDocuments() {
			foreach (Document document in documents)
				document.SetRedrawLayout();
			stateChanged = true;
		}

		/// <summary>
		/// "Main.ViewportBarSettings.X": the around view bars' display switches kept in the settings.
		/// </summary>
		private void OnViewportBarSettings(string[] cmd, string[] args) {
			if (cmd.Length < 3)
				return;
			switch (cmd[2]) {
			case "OrbitMode":
				Application.StaticSettings.OrbitModeOfViewportBar = !Application.StaticSettings.OrbitModeOfViewportBar;
				break;
			case "Arch":
				Application.StaticSettings.ShowViewportBarArchiBaseLine = !Application.StaticSettings.ShowViewportBarArchiBaseLine;
				break;
			case "DoubleSingle":
				Application.StaticSettings.DoubleSingleFlags flags;
				if (cmd.Length >= 4 && Enum.TryParse(cmd[3], out flags))
					Application.StaticSettings.DoubleSingleOfViewportBar = flags;
				break;
			default:
				return;
			}
			RedrawDocuments();
		}
		private void OnViewportBarSettingsStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = false;
			if (cmd.Length < 3)
				return;
			switch (cmd[2]) {
			case "OrbitMode":
				status.Enabled = true;
				status.Checked = Application.StaticSettings.OrbitModeOfViewportBar;
				break;
			case "Arch":
				status.Enabled = true;
				status.Checked = Application.StaticSettings.ShowViewportBarArchiBaseLine;
				break;
			case "DoubleSingle":
				status.Enabled = true;
				status.Checked = cmd.Length >= 4 && Application.StaticSettings.DoubleSingleOfViewportBar.ToString() == cmd[3];
				break;
			}
		}
		#endregion

		#region ダイアログ
		private void OnLocalSettings(string[] cmd, string[] args) {
			LocalSettingsDialog dialog = new LocalSettingsDialog();
			dialog.ActiveDocument = ActiveDocument;
			// "Main.LocalSettings|category|page|page's arguments..." opens that page (the quick access toolbar's menu).
			if (!dialog.Initialize(args.Length > 1 ? args[1] : null, args.Length > 2 ? args[2] : null, args.Skip(3).ToArray(), documents.Count))
				return;
			Application.ModalDialog.Show(dialog);
			RedrawDocuments();
		}
		private void OnLocalSettingsStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = true;
		}

		private void OnVersion(string[] cmd, string[] args) {
			using (VersionDialog dialog = new VersionDialog()) {
				dialog.VersionText = Application.Info.VersionText;
				dialog.BuildText = Application.Info.Build;
				Application.ModalDialog.Show(dialog);
			}
		}
		private void OnVersionStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = true;
		}

		private void OnHelp(string[] cmd, string[] args) {
			ShowHelp();
		}
		private void OnHelpStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = true;
		}

		/// <summary>
		/// The help topic of what has the focus: the active document's (its command's), else none.
		/// </summary>
		private string GetHelpTopic() {
			IHelpTopic helpTopic = helpTopicControl as IHelpTopic;
			if (helpTopic != null)
				return helpTopic.GetHelpTopic();
			Document document = ActiveDocument;
			return document != null ? document.GetHelpTopic() : null;
		}

		/// <summary>
		/// Opens a help page (Helps\topic.html#anchor) in the browser; one help process at a time.
		/// </summary>
		private void ShowHelp(string topic, string anchor) {
			string page = Path.Combine(Application.Directories.Helps, (string.IsNullOrEmpty(topic) ? "index" : topic) + ".html");
			if (!File.Exists(page)) {
				Application.Message.Error(string.Format("ヘルプ（{0}）が見つかりません。", topic));
				return;
			}
			try {
				if (helpProcess != null && !helpProcess.HasExited)
					helpProcess.Kill();
				helpProcess = Process.Start(new Uri(page).AbsoluteUri + anchor);
			} catch (Exception exception) {
				Application.Message.Error(exception.Message);
			}
		}

		/// <summary>
		/// Throws, to see the program's handling of an unexpected error (debug switch).
		/// </summary>
		private void OnException(string[] cmd, string[] args) {
			throw new InvalidOperationException("Main.Exception");
		}
		private void OnExceptionStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = Application.Debug;
		}

		private void OnClearCloudStorageCache(string[] cmd, string[] args) {
			string folder = Path.Combine(Application.Directories.Temporary, "CloudStorageCache");
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}
		private void OnClearCloudStorageCacheStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = documents.Count == 0;
		}
		#endregion

		#region 外部サービス
		// The add-ins, the Catenda Hub bar and the open commands of BIMcloud and Catenda Hub need
		// servers and a licence these machines lack, and nothing in the tree names Qrespo's page: their
		// commands stay disabled and do nothing. The sign-in commands go as far as the services' sign-in
		// (024's BimCloudClient stand-in refuses; the web services' sign-in pages open in the browser).
		private void OnAddinSetting(string[] cmd, string[] args) { }
		private void OnAddinSettingStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = false; }
		/// <summary>
		/// The user's information (the display name the markers carry): OK saves it to the user's
		/// settings folder, where the start reads it again.
		/// </summary>
		private void OnUserInfo(string[] cmd, string[] args) {
			using (UserInfoDialog dialog = new UserInfoDialog(Application.UserInfo)) {
				if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
					return;
				dialog.GetData(Application.UserInfo);
				Directory.CreateDirectory(Application.Directories.LocalDataFiles);
				Application.UserInfo.Save(Application.Directories.LocalDataFiles + Program.UserInfoFileName);
			}
		}
		private void OnUserInfoStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = true; }
		/// <summary>
		/// The BIMcloud sign-in settings (the server, account and password BIMcloudFolderDialog signs in
		/// with), then a sign-in with them; once in, the command that asked (args[1]) runs again.
		/// </summary>
		private void OnBIMcloudLogin(string[] cmd, string[] args) {
			using (BIMcloudLoginDialog dialog = new BIMcloudLoginDialog()) {
				dialog.Server = Application.Parameters.GetString("BIMcloud.Server", "");
				dialog.Account = Application.Parameters.GetString("BIMcloud.Account", "");
				string password = Application.Parameters.GetString("BIMcloud.Password", "");
				dialog.RememberPassword = !string.IsNullOrEmpty(password);
				dialog.Password = dialog.RememberPassword ? ValleLia.Math.StringConvert.Unprotect(password) : "";
				if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
					return;
				Application.Parameters.set_String("BIMcloud.Server", dialog.Server);
				Application.Parameters.set_String("BIMcloud.Account", dialog.Account);
				// The password is kept for this run; in the saved settings only when asked.
				password = string.IsNullOrEmpty(dialog.Password) ? "" : ValleLia.Math.StringConvert.Protect(dialog.Password);
				Application.TemporaryParameters.set_String("BIMcloud.Password", password);
				Application.Parameters.set_String("BIMcloud.Password", dialog.RememberPassword ? password : "");
			}
			BimCloudClient client = null;
			if (new BIMcloudFolderDialog().BimCloudClientLogin(ref client) && args.Length >= 2)
				OnCommand(args[1]);
		}
		private void OnBIMcloudLoginStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = true; }
		/// <summary>
		/// The BIMcloud server of the sign-in settings, in the browser.
		/// </summary>
		private void OnBIMcloudDisplayBrowser(string[] cmd, string[] args) {
			Uri server;
			if (!Uri.TryCreate(Application.Parameters.GetString("BIMcloud.Server", ""), UriKind.Absolute, out server) || (server.Scheme != "http" && server.Scheme != "https")) {
				Application.MessageBox.ShowError(ValleLia.Forms.LanguageText.BIMcloud.Error08);
				return;
			}
			LaunchBrowser(server);
		}
		private void OnBIMcloudDisplayBrowserStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = true; }
		private void OnBIMcloudOpenIFC(string[] cmd, string[] args) { }
		private void OnBIMcloudOpenIFCStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = false; }
		private void OnBimXdLogin(string[] cmd, string[] args) { Login(ServiceManager.GetService<BimXdClient>(Application.Parameters), false); }
		private void OnBimXdLoginStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = true; }
		private void OnBimXdLogout(string[] cmd, string[] args) { Logout(ServiceManager.GetService<BimXdClient>(Application.Parameters)); }
		private void OnBimXdLogoutStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = true; }
		private void OnCatendaHubBar(string[] cmd, string[] args) { }
		private void OnCatendaHubBarStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = false; }
		private void OnCatendaHubOpenIFC(string[] cmd, string[] args) { }
		private void OnCatendaHubOpenIFCStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = false; }
		private void OnCatendaHubWeb(string[] cmd, string[] args) { LaunchBrowser(new Uri("https://hub.catenda.com/")); }
		private void OnCatendaHubWebStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = true; }
		/// <summary>
		/// Signs in to Catenda Hub (Main.CatendaHubLogin.AutoLaunch, the hub panel's button, opens the
		/// browser at once); the hub panel shows the change.
		/// </summary>
		private void OnCatendaHubLogin(string[] cmd, string[] args) {
			if (Login(ServiceManager.GetService<CatendaHubClient>(Application.Parameters), cmd.Length >= 3 && cmd[2] == "AutoLaunch"))
				UpdateCatendaHubPanel();
		}
		private void OnCatendaHubLoginStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = true; }
		private void OnCatendaHubLogout(string[] cmd, string[] args) {
			Logout(ServiceManager.GetService<CatendaHubClient>(Application.Parameters));
			UpdateCatendaHubPanel();
		}
		private void OnCatendaHubLogoutStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = true; }
		/// <summary>
		/// Signs in to the cloud storage the id names (Main.CloudStorageLogin.Box), else the one chosen.
		/// </summary>
		private void OnCloudStorageLogin(string[] cmd, string[] args) {
			IOAuth2Client client = GetCloudStorageService(cmd) as IOAuth2Client;
			if (client != null)
				Login(client, false);
		}
		private void OnCloudStorageLoginStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = true; }
		private void OnCloudStorageLogout(string[] cmd, string[] args) {
			IOAuth2Client client = GetCloudStorageService(cmd) as IOAuth2Client;
			if (client != null)
				Logout(client);
		}
		private void OnCloudStorageLogoutStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = true; }

		private static ICloudStorageService GetCloudStorageService(string[] cmd) {
			string serviceId = cmd.Length >= 3 ? cmd[2] : CloudStorageSelectDialog.ShowDialog("クラウドの選択");
			return string.IsNullOrEmpty(serviceId) ? null : CloudStorageManager.GetService(serviceId, Application.Parameters);
		}

		/// <summary>
		/// The sign-in dialog of a web service, unless its saved sign-in holds; true when it signed in now.
		/// </summary>
		private static bool Login(IOAuth2Client client, bool autoLaunch) {
			bool authorize = false;
			OAuth2Dialog.ShowDialogIfNeedLogin(client, autoLaunch, true, ref authorize);
			return authorize;
		}

		/// <summary>
		/// Gives up the service's sign-in and the saved one (a service not signed in has nothing to give up).
		/// </summary>
		private static void Logout(IOAuth2Client client) {
			client.RevokeTokenAsync(System.Threading.CancellationToken.None).Wait();
			client.ClearToken(Application.Parameters);
		}

		/// <summary>
		/// A web page in the browser; what stops it is said.
		/// </summary>
		private static void LaunchBrowser(Uri url) {
			try {
				ValleLia.Web.HttpUtility.LaunchBrowser(url);
			} catch (Exception exception) {
				Application.MessageBox.ShowError(exception.Message);
			}
		}
		private void OnQrespoBrowse(string[] cmd, string[] args) { }
		private void OnQrespoBrowseStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = false; }
		#endregion

		#region 一括処理
		/// <summary>
		/// Prints drawings one after another (the multiple processing dialog).
		/// </summary>
		private void OnPrintMultipleProcessing(string[] cmd, string[] args) {
			using (PrintMultipleProcessingDialog dialog = new PrintMultipleProcessingDialog(this))
				Application.ModalDialog.Show(dialog);
		}
		private void OnPrintMultipleProcessingStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = true;
		}

		private void OnExportDXFMultipleProcessing(string[] cmd, string[] args) { ExportMultipleProcessing("DXF"); }
		private void OnExportDXFMultipleProcessingStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = true; }
		private void OnExportDWGMultipleProcessing(string[] cmd, string[] args) { ExportMultipleProcessing("DWG"); }
		private void OnExportDWGMultipleProcessingStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = true; }
		private void OnExportJWWMultipleProcessing(string[] cmd, string[] args) { ExportMultipleProcessing("JWW"); }
		private void OnExportJWWMultipleProcessingStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = true; }
		private void OnExportPDFMultipleProcessing(string[] cmd, string[] args) { ExportMultipleProcessing("PDF"); }
		private void OnExportPDFMultipleProcessingStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = true; }

		/// <summary>
		/// Exports the chosen drawings in a format one after another: each is opened, its part's
		/// export command run and closed again.
		/// </summary>
		private void ExportMultipleProcessing(string format) {
			string[] files;
			using (OpenFileDialog dialog = new OpenFileDialog()) {
				dialog.Filter = "図面 (*.reb)|*.reb";
				dialog.Multiselect = true;
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				files = dialog.FileNames;
			}
			// The DWG part writes DXF or DWG as the output's extension says (as Document's export to
			// cloud storage runs it); PDF goes as RunToPDF sends it.
			string command;
			switch (format) {
			case "DXF":
			case "DWG": command = "Cmd.DWGdirect.Export"; break;
			case "JWW": command = "Cmd.JWWdirect.Export"; break;
			default: command = "Cmd.Drawing.ExportPDF"; break;
			}
			foreach (string file in files) {
				if (!OpenDocument(new OpenDocumentInfo(file, false, null, false, false)))
					continue;
				Document document = FindDocument(file);
				if (document == null)
					continue;
				string output = Path.ChangeExtension(file, "." + format.ToLowerInvariant());
				document.OnBatchCommand(command + "|" + output);
				// Closed as its window is closed: the last child window's close closes the document.
				document.ActiveChildForm.Close();
			}
		}
		#endregion

		#region デバッグ
		private void OnDebugSettings(string[] cmd, string[] args) {
			// Each "Main.Debug.FlagSet|name" switches one debug flag.
			if (args.Length >= 2 && !string.IsNullOrEmpty(args[1]))
				Application.DebugFlags[args[1]] = !Application.DebugFlags[args[1]];
		}
		private void OnDebugSettingsStatus(string[] cmd, string[] args, CommandStatus status) {
			status.Enabled = Application.Debug && args.Length >= 2 && !string.IsNullOrEmpty(args[1]);
			status.Checked = status.Enabled && Application.DebugFlags[args[1]];
		}

		/// <summary>
		/// Runs a command typed in by id.
		/// </summary>
		private void OnDebugCommand(string[] cmd, string[] args) {
			CommandInfo info = CommandSearchDialog.Show(Application.CommandInfos, CommandSearchMode.Command);
			if (info != null)
				OnCommand(info.ID);
		}
		private void OnDebugCommandStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = Application.Debug; }

		private void OnDebugMemoryInfo(string[] cmd, string[] args) {
			Process process = Process.GetCurrentProcess();
			Application.Message.Normal("メモリ：{0:#,##0}KB（GC {1:#,##0}KB）", process.WorkingSet64 / 1024, GC.GetTotalMemory(false) / 1024);
		}
		private void OnDebugMemoryInfoStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = Application.Debug; }

		private void OnDebugIFCFileEdit(string[] cmd, string[] args) { }
		private void OnDebugIFCFileEditStatus(string[] cmd, string[] args, CommandStatus status) { status.Enabled = false; }
		#endregion
	}
}
