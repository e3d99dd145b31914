/*
 * The main window's ribbon: a strip of tab headers on top and, below it, the panel of the selected
 * tab, with the control's own height set to fit. Selection drives everything: the Selected setter
 * swaps panels, remembers the tab's name and recomputes the height, which lays out the parent
 * again. Load must be called before tabs are added, because Insert selects a tab as soon as it
 * arrives if its name matches the remembered one. AddCustom then adds groups and tabs from the
 * local settings, and tracks them so that DeleteCustom and GetTabInfos can tell them apart from
 * the built-in ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using MainForm = ValleLia.Tools.MainForm;

namespace ValleLia.Forms {
	/// <summary>
	/// メインウィンドウのリボン。タブ (RibbonPage) を上の帯に並べ、選ばれたタブのパネル (RibbonPagePanel) を
	/// その下に示します。最小化中は帯だけになり、タブを選んだ時だけパネルが出ます。
	/// </summary>
	public class Ribbon : Control {

		/// <summary>
		/// Prefix for the keys in Parameters, e.g. "Ribbon.Minimize".
		/// </summary>
		private const string ParameterKey = "Ribbon.";

		private readonly MainForm mainForm;
		private readonly Panel tabPanel;
		private readonly Panel ribbonPanel;
		private readonly List<RibbonPage> pages = new List<RibbonPage>();
		/// <summary>
		/// Tabs created by AddCustom; they also appear in pages.
		/// </summary>
		private readonly List<RibbonPage> customPages = new List<RibbonPage>();
		/// <summary>
		/// Each group AddCustom placed, paired with the tab that holds it, so DeleteCustom can take
		/// it out again.
		/// </summary>
		private readonly List<KeyValuePair<RibbonPage, Control>> customGroups = new List<KeyValuePair<RibbonPage, Control>>();
		private RibbonPage selected;
		private bool minimize;
		// The tab to select once it is added (the one saved by Save, or the one last shown).
		private string lastSelectedName;

		public Ribbon(MainForm mainForm) {

			this.mainForm = mainForm;
			this.SuspendLayout();
			this.Dock = DockStyle.Top;

			this.ribbonPanel = new Panel();
			this.ribbonPanel.Dock = DockStyle.Fill;
			this.ribbonPanel.TabStop = true;
			// Added before tabPanel on purpose: docking starts from the last added control. The
			// tab strip therefore takes the top edge first, and the Fill panel gets the rest.
			this.Controls.Add(this.ribbonPanel);

			this.tabPanel = new Panel();
			this.tabPanel.Dock = DockStyle.Top;
			this.tabPanel.Height = DpiHelper.ToDevice(24);
			this.Controls.Add(this.tabPanel);

			this.ResumeLayout(false);
			// With nothing selected yet, this sets the height to the tab strip alone and hides
			// ribbonPanel.
			this.UpdateHeight();
		}

		#region Properties
		/// <summary>選ばれているタブ（無ければ null）。</summary>
		public RibbonPage Selected {
			get {
				return selected;
			}

			set {
				// Tabs not added through Insert are ignored, as is selecting the current tab
				// again.
				if (value != null && !pages.Contains(value)) {
					return;
				}
				if (value == selected) {
					return;
				}
				this.ribbonPanel.SuspendLayout();
				if (selected != null) {
					selected.Actived = false;
					this.ribbonPanel.Controls.Remove(selected.Panel);
				}
				selected = value;
				if (selected != null) {
					selected.Actived = true;
					this.ribbonPanel.Controls.Add(selected.Panel);
					// The name is kept when the selection is later cleared, so Minimize and Save
					// still know the last tab.
					this.lastSelectedName = selected.Name;
				}
				this.ribbonPanel.ResumeLayout(true);
				this.UpdateHeight();
			}
		}

		public string SelectedName {
			get {
				return selected != null ? selected.Name : null;
			}

			set {
				this.Selected = this.Find(value);
			}
		}

		public int SelectedIndex {
			get {
				return selected != null ? pages.IndexOf(selected) : -1;
			}

			set {
				this.Selected = (value >= 0 && value < pages.Count) ? pages[value] : null;
			}
		}

		/// <summary>最小化の設定。最小化するとタブの選択が外れ、帯だけになります。</summary>
		public bool Minimize {
			get {
				return minimize;
			}

			set {
				minimize = value;
				if (minimize) {
					// Clearing the selection hides the panel. Selecting a tab later, for example
					// by a click, shows the panel again while minimize stays true.
					this.Selected = null;
				}
				else if (selected == null) {
					// Restores the remembered tab, or the first tab if that one is gone. With no
					// tabs, nothing is selected.
					this.Selected = this.Find(lastSelectedName) ?? (pages.Count > 0 ? pages[0] : null);
				}
				this.UpdateHeight();
			}
		}

		/// <summary>今、帯だけになっているか（最小化中でタブが選ばれていない）。</summary>
		public bool IsMinimum {
			get {
				return minimize && selected == null;
			}
		}

		/// <summary>タブの下の、選ばれたタブのパネルを載せる領域。</summary>
		public Control RibbonPanel {
			get {
				return ribbonPanel;
			}
		}
		#endregion

		#region Pages
		public void Add(RibbonPage page) {

			this.Insert(pages.Count, page);
		}

		public void Insert(int index, RibbonPage page) {

			if (page == null || pages.Contains(page)) {
				return;
			}
			// Out-of-range positions are clamped: -3 becomes 0, and 99 becomes pages.Count.
			index = System.Math.Max(0, System.Math.Min(index, pages.Count));
			pages.Insert(index, page);
			page.MouseDown += this.Page_MouseDown;
			page.UpdateWidth();
			page.Height = this.tabPanel.Height;
			page.Parent = this.tabPanel;
			this.LayoutTabs();
			// This is how a name read by Load takes effect: the matching tab is selected as soon
			// as it is inserted.
			if (selected == null && !minimize && page.Name == lastSelectedName) {
				this.Selected = page;
			}
		}

		/// <summary>名前のタブを外します（破棄はしません。コマンドのタブは次にまた載ります）。</summary>
		public void Remove(string name) {

			RibbonPage page = this.Find(name);
			if (page == null) {
				return;
			}
			// Clears the selection first so that the tab's panel leaves ribbonPanel.
			// lastSelectedName keeps the name, so adding the tab again selects it again.
			if (page == selected) {
				this.Selected = null;
			}
			pages.Remove(page);
			page.MouseDown -= this.Page_MouseDown;
			page.Parent = null;
			this.LayoutTabs();
		}

		public int IndexOf(string name) {

			for (int i = 0; i < pages.Count; i++) {
				if (pages[i].Name == name) {
					return i;
				}
			}
			return -1;
		}

		public RibbonPage Find(string name) {

			int index = this.IndexOf(name);
			return index >= 0 ? pages[index] : null;
		}

		/// <summary>コマンドを載せているタブの名前（無ければ null）。</summary>
		public string FindPageByCommand(string commandId) {

			foreach (RibbonPage page in pages) {
				if (page.ContainsCommand(commandId)) {
					return page.Name;
				}
			}
			return null;
		}
		#endregion

		#region Settings
		/// <summary>最小化と選んでいたタブを Parameters から読みます（タブを載せる前に呼びます）。</summary>
		public void Load() {

			// Sets the fields directly rather than through Minimize, so nothing is selected or
			// deselected here.
			this.minimize = Parameters.get_Boolean(ParameterKey + "Minimize");
			string name = Parameters.get_String(ParameterKey + "SelectedName");
			this.lastSelectedName = string.IsNullOrEmpty(name) ? null : name;
			this.UpdateHeight();
		}

		public void Save() {

			Parameters.set_Boolean(ParameterKey + "Minimize", minimize);
			// Null is stored as "" and read back by Load as null.
			Parameters.set_String(ParameterKey + "SelectedName", lastSelectedName ?? "");
		}
		#endregion

		#region Custom
		/// <summary>
		/// ローカル設定の拡張リボンのうち今のモードのものを載せます。既存のタブにはグループを、
		/// 無いタブは "Custom." を付けた名前の新しいタブとして、保存された位置に入れます。
		/// </summary>
		public void AddCustom() {

			RibbonInfo.Mode mode = LocalSettingsData.CurrentCustomRibbonInfo.Modes[ModeIndex];
			foreach (RibbonInfo.Tab tab in mode.Tabs) {
				// A new tab is made only when no tab has this name, and it is named with a
				// "Custom." prefix.
				RibbonPage page = this.Find(tab.Name);
				if (page == null) {
					page = new RibbonPage();
					page.Name = "Custom." + tab.Name;
					page.Text = tab.Text;
					this.Insert(tab.Index, page);
					customPages.Add(page);
				}
				foreach (RibbonInfo.Group group in tab.Groups) {
					RibbonCustomPanel panel = new RibbonCustomPanel(group);
					panel.ButtonClick += this.CustomPanel_ButtonClick;
					int leftCount = page.Panel.GetControls(true).Length;
					// group.Index is capped at the count returned by GetControls(true), so a
					// stored position past the end appends the group.
					page.InsertToLeft(System.Math.Min(group.Index, leftCount), panel);
					customGroups.Add(new KeyValuePair<RibbonPage, Control>(page, panel));
				}
			}
			// Insert may already have selected a tab above. This covers the case where the
			// remembered tab is absent, falling back to the first tab.
			if (selected == null && !minimize && pages.Count > 0) {
				this.Selected = this.Find(lastSelectedName) ?? pages[0];
			}
		}

		/// <summary>AddCustom で載せたグループとタブを外して破棄します。</summary>
		public void DeleteCustom() {

			// Groups are removed first, including those on custom tabs. Then the custom tabs
			// themselves are removed and disposed.
			foreach (KeyValuePair<RibbonPage, Control> pair in customGroups) {
				pair.Key.Remove(pair.Value);
				pair.Value.Dispose();
			}
			customGroups.Clear();
			foreach (RibbonPage page in customPages) {
				this.Remove(page.Name);
				page.Dispose();
			}
			customPages.Clear();
		}

		/// <summary>今のタブの情報（拡張リボンの設定画面が既存のタブとグループの一覧に使います）。拡張分は含みません。</summary>
		public IEnumerable<RibbonInfo.Tab> GetTabInfos() {

			List<RibbonInfo.Tab> tabs = new List<RibbonInfo.Tab>();
			foreach (RibbonPage page in pages) {
				if (customPages.Contains(page)) {
					continue;
				}
				RibbonInfo.Tab tab = new RibbonInfo.Tab();
				// Indexes count built-in tabs only, so they are positions with the custom tabs
				// skipped.
				tab.Index = tabs.Count;
				tab.Name = page.Name;
				tab.Text = page.Text;
				foreach (RibbonItem item in page.GetVisibleItemList(true)) {
					if (this.IsCustomGroup(item.Panel)) {
						continue;
					}
					RibbonInfo.Group group = new RibbonInfo.Group();
					group.Index = tab.Groups.Count;
					group.Name = item.Name;
					group.Text = item.Panel.Text;
					tab.Groups.Add(group);
				}
				tabs.Add(tab);
			}
			return tabs;
		}

		private bool IsCustomGroup(Control panel) {

			foreach (KeyValuePair<RibbonPage, Control> pair in customGroups) {
				if (pair.Value == panel) {
					return true;
				}
			}
			return false;
		}

		private void CustomPanel_ButtonClick(object sender, RibbonCustomPanel.ButtonClickEventArgs e) {

			// A menu entry's ID takes precedence over the button's. With neither ID, nothing runs.
			string command = e.Menu != null ? e.Menu.ID : (e.Button != null ? e.Button.ID : null);
			if (!string.IsNullOrEmpty(command)) {
				mainForm.OnCommand(command);
			}
		}
		#endregion

		#region State
		/// <summary>
		/// 各タブの項目の表示を更新し、ローカル設定で隠すとされたグループ
		/// （"RibbonItem.Hide.Enabled" と "RibbonItem.Hide.{モード}.{タブ}.{グループ}"）を隠します。
		/// </summary>
		public void UpdateVisibleOfItem() {

			bool hideEnabled = Settings.get_Boolean("RibbonItem.Hide.Enabled");
			foreach (RibbonPage page in pages) {
				page.UpdateVisibleOfItem();
				// When hiding is switched off, each tab is only refreshed by its own
				// UpdateVisibleOfItem.
				if (!hideEnabled) {
					continue;
				}
				bool hidden = false;
				foreach (RibbonItem item in page.GetVisibleItemList(false)) {
					// Example: mode 0, tab "Home" and group "Edit" give
					// "RibbonItem.Hide.0.Home.Edit".
					string key = string.Format("RibbonItem.Hide.{0}.{1}.{2}", ModeIndex, page.Name, item.Name);
					if (Settings.get_Boolean(key)) {
						item.Visible = false;
						hidden = true;
					}
				}
				// The panel is laid out again only when something was hidden here.
				if (hidden) {
					page.Panel.PerformLayout();
				}
			}
		}

		/// <summary>選ばれたタブの項目の状態を更新します（隠れているタブは次に選ばれた時に更新されます）。</summary>
		public void UpdateState(bool receivedMouseAndKeyMessage, bool stateChanged) {

			if (selected != null) {
				selected.UpdateState(receivedMouseAndKeyMessage, stateChanged);
			}
		}

		/// <summary>リボンが上で占める高さ（帯と、タブが選ばれていればそのパネル）。</summary>
		public int GetActiveHeight() {

			// Zero when the ribbon is hidden, so callers can subtract it without checking Visible.
			return this.Visible ? this.Height : 0;
		}

		/// <summary>要素選択の段階に入ったコマンドのため、選ばれたタブのパネルを先頭（選択の設定を置く側）まで戻して見せます。</summary>
		public void ShowSelectEntityPanel() {

			this.ShowPanelStart();
		}

		/// <summary>点入力の段階に入ったコマンドのため、選ばれたタブのパネルを先頭まで戻して見せます。</summary>
		public void ShowSelectPointPanel() {

			this.ShowPanelStart();
		}

		private void ShowPanelStart() {

			if (selected != null) {
				selected.Panel.Slide(0);
			}
		}
		#endregion

		#region Layout
		private void LayoutTabs() {

			// Tabs sit left to right with no gap: widths 60 and 80 put them at x 0 and x 60.
			int x = 0;
			foreach (RibbonPage page in pages) {
				page.Location = new Point(x, 0);
				x += page.Width;
			}
		}

		private void UpdateHeight() {

			int height = this.tabPanel.Height;
			if (selected != null) {
				// The height is the strip plus ToDevice(92) while a panel is shown. Where ToDevice
				// returns its input, this gives 24, or 116 with a panel.
				height += DpiHelper.ToDevice(92);
			}
			this.ribbonPanel.Visible = selected != null;
			// The parent is laid out again only when the height actually changes.
			if (this.Height != height) {
				this.Height = height;
				if (this.Parent != null) {
					this.Parent.PerformLayout();
				}
			}
		}

		private void Page_MouseDown(object sender, MouseEventArgs e) {

			RibbonPage page = sender as RibbonPage;
			if (page == null || e.Button != MouseButtons.Left) {
				return;
			}
			// While minimized a second click on the shown tab folds the panel away again.
			if (minimize && page == selected) {
				this.Selected = null;
			}
			else {
				this.Selected = page;
			}
		}
		#endregion
	}
}
