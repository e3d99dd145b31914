using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Docking;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia {
	/// <summary>
	/// The main window's list of documents, its idle work, the bars' events and the window's
	/// positions.
	/// </summary>
	public partial class MainForm {
		#region 文書
		/// <summary>
		/// Registers a document being opened, so key and idle handling reach it from then on.
		/// </summary>
		public void AddDocument(Document document) {
			if (!documents.Contains(document))
				documents.Add(document);
			// The first new drawing of a batch run is closed again when a file is opened instead.
			if (firstNewDocument == null && documents.Count == 1 && string.IsNullOrEmpty(document.FileName))
				firstNewDocument = document;
			UpdateTemporaryManager();
		}

		/// <summary>
		/// Takes a closed (or failed) document off the window's list.
		/// </summary>
		public void RemoveDocument(Document document) {
			documents.Remove(document);
			if ((object)firstNewDocument == (object)document)
				firstNewDocument = null;
			UpdateTemporaryManager();
			stateChanged = true;
		}

		/// <summary>
		/// The open document of a file (full path, case ignored); null when none holds it.
		/// </summary>
		public Document FindDocument(string filename) {
			if (string.IsNullOrEmpty(filename))
				return null;
			string fullPath = Path.GetFullPath(filename);
			foreach (Document document in documents) {
				if (string.IsNullOrEmpty(document.FileName) || document.IsCloudStorageFile)
					continue;
				if (string.Compare(Path.GetFullPath(document.FileName), fullPath, StringComparison.OrdinalIgnoreCase) == 0)
					return document;
			}
			return null;
		}

		/// <summary>
		/// The open document of a cloud file, by its storage key and path.
		/// </summary>
		public Document FindDocument(string cloudStorageService, string cloudStoragePath) {
			foreach (Document document in documents) {
				if (document.CloudStorageService == cloudStorageService && document.CloudStoragePath == cloudStoragePath)
					return document;
			}
			return null;
		}

		/// <summary>
		/// Activates a window of the document.
		/// </summary>
		public void SetActiveDocument(Document document) {
			if (document == null || document.ActiveChildForm == null)
				return;
			ChildForm childForm = document.ActiveChildForm;
			if (childForm.WindowState == FormWindowState.Minimized)
				childForm.WindowState = FormWindowState.Normal;
			childForm.Activate();
		}

		/// <summary>
		/// Activates a window of the document of a file; nothing happens when none holds it.
		/// </summary>
		public void SetActiveDocument(string filename) {
			SetActiveDocument(FindDocument(filename));
		}

		/// <summary>
		/// Forgets the temporary (backup) file of a document whose opening failed.
		/// </summary>
		public void DeleteTemporary(Document document) {
			document.CancelTemporary(false, false);
			UpdateTemporaryManager();
		}

		/// <summary>
		/// Writes the list of the documents' temporary files, from which a crashed session is restored.
		/// </summary>
		public void UpdateTemporaryManager() {
			if (temporaryManager == null)
				return;
			temporaryManager.Items.Clear();
			foreach (Document document in documents) {
				if (!document.IsWorksharing)
					temporaryManager.Items.Add(document.DocumentInfo);
			}
			temporaryManager.Flush();
		}
		#endregion

		#region アイドル
		/// <summary>
		/// The window's idle work: the start's last steps once, the drawings asked to open, then the
		/// active document's idle work and the ribbon's, toolbar's and status bar's state.
		/// </summary>
		private void Idle(object sender, EventArgs e) {
			if (closed || idleInitialize)
				return;
			if (SplashDialog != null) {
				idleInitialize = true;
				try {
					temporaryManager = new TemporaryManager();
					if (!temporaryManager.Start())
						temporaryManager = null;
					IdleInitialize();
				} finally {
					idleInitialize = false;
				}
				if (idleFocusToActiveDrawingPanel) {
					idleFocusToActiveDrawingPanel = false;
					FocusToActiveDrawingPanel(false);
				}
			}
			if (idleOpenDocumentInfos.Count > 0) {
				OpenDocumentInfo[] infos = idleOpenDocumentInfos.ToArray();
				idleOpenDocumentInfos.Clear();
				foreach (OpenDocumentInfo info in infos)
					OpenDocument(info);
			}
			Document document = ActiveDocument;
			if (document != null)
				document.Idle();
			if (ribbon != null)
				ribbon.UpdateState(ReceivedMouseAndKeyMessageInPreFilter, stateChanged);
			if (quickAccessToolBar != null)
				quickAccessToolBar.UpdateState();
			if (quickAccessFloatingBar != null && !quickAccessFloatingBar.IsDisposed)
				quickAccessFloatingBar.UpdateState();
			UpdateStatusBar();
			stateChanged = false;
			ReceivedMouseAndKeyMessageInPreFilter = false;
		}

		/// <summary>
		/// Shows the active drawing's state (mode, zoom, check mode, command message) on the status bar.
		/// </summary>
		public void UpdateStatusBar() {
			if (statusBar == null)
				return;
			Document document = CurrentDocument;
			ChildForm childForm = CurrentChildForm;
			if (document != null && childForm != null) {
				bool isInput = document.SelectDrawingMode == DrawingMode.Input;
				statusBar.SetMessage(document.CommandOperationMessage);
				statusBar.SetMode(document.EnableDrawingModeChange, !isInput, isInput);
				statusBar.SetZoom(true, childForm.DrawingPanel.Ratio);
				statusBar.SetCheckModeSetting(document.Database.CheckModeSetting);
			} else {
				statusBar.SetMessage(string.Empty);
				statusBar.SetMode(false, false, false);
				statusBar.SetZoom(false, 0);
				statusBar.SetCheckModeSetting(null);
			}
			statusBar.UpdateState();
			foreach (SubForm subForm in subForms)
				subForm.UpdateStatusBar();
		}

		/// <summary>
		/// The drop-down lists' and items' clicks (Document's undo and redo lists): a click runs the
		/// command the sender names.
		/// </summary>
		private void ClickEvent(object sender, EventArgs e) {
			string command = null;
			// The undo and redo lists send the zero-based index of the last step chosen.
			if (sender is StackSelectDropDown dropDown)
				command = dropDown.Name + "|" + dropDown.SelectedIndex;
			else if (sender is ToolStripItem item)
				command = item.Name;
			else if (sender is Control control)
				command = control.Name;
			if (!string.IsNullOrEmpty(command))
				OnCommand(command);
		}

		/// <summary>
		/// The floating sub-form being active (its status bar takes the messages).
		/// </summary>
		internal SubForm ActiveSubForm {
			get { return activeSubForm; }
		}
		#endregion

		#region ドッキング・バー
		private void ViewportBarShowChanged(object sender, EventArgs e) {
			stateChanged = true;
			Document document = ActiveDocument;
			if (document != null)
				document.SetRedrawLayout();
		}

		private void ViewportBarFloatingActivated(object sender, EventArgs e) {
			stateChanged = true;
		}

		private void ViewportBarParentPanelChanged(object sender, EventArgs e) {
			stateChanged = true;
		}

		private void ZoomBarShowChanged(object sender, EventArgs e) {
			stateChanged = true;
		}

		private void ZoomBarFloatingActivated(object sender, EventArgs e) {
			stateChanged = true;
		}

		private void ZoomBarParentPanelChanged(object sender, EventArgs e) {
			stateChanged = true;
		}

		/// <summary>
		/// The tree is rebuilt when it is shown (Document.Activated does the same on activation).
		/// </summary>
		private void EntityTreeBarShowChanged(object sender, EventArgs e) {
			Document document = ActiveDocument;
			if (entityTreeBar.IsShow && document != null && document.EntityTreePanel.RequireUpdate)
				document.EntityTreePanel.UpdatePanel();
			stateChanged = true;
		}

		/// <summary>
		/// The height the docking panels leave to the child windows: the client height less the
		/// ribbon, title bar and status bar.
		/// </summary>
		private int GetDockingPanelHeight() {
			int height = ClientSize.Height;
			if (titleBar != null)
				height -= titleBar.Height;
			if (ribbon != null)
				height -= ribbon.GetActiveHeight();
			if (statusBar != null)
				height -= statusBar.Height;
			return System.Math.Max(0, height);
		}

		/// <summary>
		/// Places the quick access toolbar on the title bar or under the ribbon, left or right, as
		/// its mode says.
		/// </summary>
		private void UpdateQuickAccessToolBarBounds() {
			if (quickAccessToolBar == null || titleBar == null)
				return;
			titleBar.QuickAccessToolBarToRight = quickAccessToolBar.RightMode;
			if (quickAccessToolBar.CaptionMode) {
				titleBar.QuickAccessToolBarWidth = quickAccessToolBar.Width;
				quickAccessToolBar.Location = titleBar.GetQuickAccessToolBarLocation(quickAccessToolBar.Height);
			} else {
				titleBar.QuickAccessToolBarWidth = 0;
				int top = titleBar.Bottom + (ribbon != null ? ribbon.GetActiveHeight() : 0);
				int left = quickAccessToolBar.RightMode ? ClientSize.Width - quickAccessToolBar.Width : 0;
				quickAccessToolBar.Location = new Point(left, top);
			}
			quickAccessToolBar.BringToFront();
		}
		#endregion

		#region 位置
		/// <summary>
		/// The window back in the working area of its screen, in its normal state.
		/// </summary>
		private void ResetWindowPosition() {
			WindowState = FormWindowState.Normal;
			Bounds = ValleLia.Forms.ControlPaint.BoundsInWorkingArea(Bounds);
		}

		/// <summary>
		/// The shading window back to its first place.
		/// </summary>
		public void ResetShadingFormPosition() {
			if (shadingForm != null)
				shadingForm.ResetFormPosition();
		}

		/// <summary>
		/// Shows the shading window with the document's shading.
		/// </summary>
		public void ShowShadingForm(ShadingDocument shadingDocument) {
			if (shadingForm == null || shadingForm.IsDisposed) {
				shadingForm = new ShadingForm();
				shadingForm.Owner = this;
			}
			shadingForm.ShadingDocument = shadingDocument;
			if (!shadingForm.Visible)
				shadingForm.Show(this);
		}

		/// <summary>
		/// Hides the shading window (a document without shading is active).
		/// </summary>
		public void HideShadingForm() {
			if (shadingForm != null && !shadingForm.IsDisposed) {
				shadingForm.ShadingDocument = null;
				shadingForm.Hide();
			}
		}

		/// <summary>
		/// Puts a window owned by this one in front of its owner again.
		/// </summary>
		public void UpdateZOrderToFrontOf(Form form, Form owner) {
			if (form == null || form.IsDisposed || !form.Visible)
				return;
			form.BringToFront();
			owner.AddOwnedForm(form);
		}

		/// <summary>
		/// The forms a closing sub-form owned are given to the main window, so they stay in front.
		/// </summary>
		private void UpdateSubFormOwnedFormsZOrder(SubForm subForm) {
			foreach (Form owned in subForm.OwnedForms) {
				owned.Owner = this;
				UpdateZOrderToFrontOf(owned, this);
			}
		}
		#endregion
	}
}
