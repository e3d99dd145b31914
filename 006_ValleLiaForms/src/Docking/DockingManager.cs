/*
 * Places docking bars in four edge panels of the main window and in floating tool windows, and
 * saves and restores their arrangement as XML in the local data folder. Bars are registered once
 * with AddControl, which drops each into the first section of the right panel. Load then clears
 * every panel and rebuilds the sections from the file, matching saved entries to registered bars
 * by ID; Save walks the same panels and windows to write them back. The registered list, the panel
 * dictionary and the floating window list are shared by all methods, so bars must be registered
 * before Load, or they fall back to the default place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ValleLia.Forms.Docking
{
    /// <summary>
    /// ドッキング管理クラス
    /// メイン・ウィンドウの上下左右のドッキングパネルとフローティング・ウィンドウに、ドッキング・バー（DockingControl）を
    /// 配置し、その配置（パネル、区画、タブ、表示、選択、大きさ）をローカルデータの DockingLayout.xml に保存・復元する。
    /// </summary>
    public class DockingManager
    {
        /// <summary>
        /// 配置ファイル名
        /// </summary>
        private const string FileName = "DockingLayout.xml";

        /// <summary>
        /// パネルの既定の幅（高さ）
        /// </summary>
        private const int PanelSizeBase = 250;

        /// <summary>
        /// 既定の配置先
        /// </summary>
        private const DockStyle DefaultDockStyle = DockStyle.Right;

        /// <summary>
        /// Fixed order of the edge panels: the constructor creates them and Save writes them in
        /// this order, while Load looks each one up by its Dock attribute rather than by position.
        /// </summary>
        private static readonly DockStyle[] DockStyles = { DockStyle.Left, DockStyle.Right, DockStyle.Top, DockStyle.Bottom };

        /// <summary>
        /// Owner of the edge panels and of the floating windows. It may be null, in which case
        /// panels are created but never put on a form.
        /// </summary>
        private readonly Form mainForm;
        /// <summary>
        /// When set, panels stay off the main form and floating windows are never shown, though the
        /// layout is still built and saved.
        /// </summary>
        private readonly bool batchRun;
        /// <summary>
        /// Every registered bar, in registration order; Find matches saved IDs against it, and
        /// Reset and Load use it to place bars.
        /// </summary>
        private readonly List<DockingControl> controls = new List<DockingControl>();
        /// <summary>
        /// One panel per entry in DockStyles, created once and reused; Clear empties them rather
        /// than replacing them.
        /// </summary>
        private readonly Dictionary<DockStyle, DockingPanel> panels = new Dictionary<DockStyle, DockingPanel>();
        /// <summary>
        /// Floating windows made by Load; Save reads their panels, and Clear closes and disposes
        /// them and empties the list.
        /// </summary>
        private readonly List<FloatingForm> floatingForms = new List<FloatingForm>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="mainForm">メイン・ウィンドウ</param>
        /// <param name="batchRun">バッチ実行（画面を出さない）かどうか</param>
        public DockingManager(Form mainForm, bool batchRun)
        {
            this.mainForm = mainForm;
            this.batchRun = batchRun;
            foreach (DockStyle style in DockStyles)
            {
                DockingPanel panel = new DockingPanel(style);
                panel.Dock = style;
                panel.Visible = false;
                // The base size is scaled to device pixels, so at higher DPI it becomes more than
                // 250 pixels. It sets the width of left and right panels and the height of top and
                // bottom ones.
                SetPanelSize(panel, Application.DpiHelper.ToDevice(PanelSizeBase));
                panels[style] = panel;
                // Panels are docked to the form only when there is a form and the run is
                // interactive. They start hidden, and OnChildChanged shows them once a section has
                // something to show.
                if (mainForm != null && !batchRun)
                    mainForm.Controls.Add(panel);
            }
        }

        /// <summary>
        /// 配置ファイルのパス
        /// </summary>
        private static string LayoutFileName
        {
            // Recomputed on each use from the application's local data folder.
            get { return Path.Combine(Application.Directories.LocalDataFiles, FileName); }
        }

        /// <summary>
        /// ホバーモードのパネルが開いているかどうか
        /// </summary>
        public bool IsHoverShow
        {
            get
            {
                // True as soon as any edge panel in hover mode is visible; floating windows are
                // not checked.
                foreach (DockingPanel panel in panels.Values)
                {
                    if (panel.IsHoverMode && panel.Visible)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// ドッキング・バーを登録し、既定の位置に置く
        /// </summary>
        /// <param name="id">ID（配置ファイルのキー）</param>
        /// <param name="title">タブに出すタイトル</param>
        /// <param name="control">ドッキング・バー</param>
        public void AddControl(string id, string title, DockingControl control)
        {
            // Save writes this ID and Find compares it on Load, so if two bars share an ID only
            // the first is matched.
            control.ID = id;
            control.Title = title;
            controls.Add(control);
            PlaceDefault(control);
        }

        /// <summary>
        /// 既定の配置に戻す（すべてのバーを右のパネルに 1 区画のタブとして並べる）
        /// </summary>
        public void Reset()
        {
            // Clear also turns off hover mode and closes floating windows, so after Reset every
            // bar is shown, unselected and in the right panel's first section.
            Clear();
            foreach (DockingControl control in controls)
            {
                control.IsShow = true;
                control.IsSelected = false;
                PlaceDefault(control);
            }
        }

        /// <summary>
        /// 配置を保存する
        /// </summary>
        public void Save()
        {
            // The output has one Panel element per edge, each holding Split elements with Control
            // children, followed by one Floating element per panel found in a floating window.
            XElement root = new XElement("DockingLayout");
            foreach (DockStyle style in DockStyles)
            {
                DockingPanel panel = panels[style];
                XElement element = WritePanel(panel);
                element.SetAttributeValue("Dock", style.ToString());
                // Size is the width for left and right panels and the height for top and bottom
                // ones. It is written in invariant culture so Load parses it the same way on any
                // locale.
                element.SetAttributeValue("Size", GetPanelSize(panel).ToString(CultureInfo.InvariantCulture));
                element.SetAttributeValue("Hover", panel.IsHoverMode);
                root.Add(element);
            }
            // Each DockingPanel inside a floating window becomes its own Floating element carrying
            // that window's bounds; other child controls are skipped.
            foreach (FloatingForm form in floatingForms)
            {
                foreach (Control child in form.Controls)
                {
                    DockingPanel panel = child as DockingPanel;
                    if (panel == null)
                        continue;
                    XElement element = WritePanel(panel);
                    element.Name = "Floating";
                    Rectangle bounds = form.Bounds;
                    // Bounds are written as four comma-separated integers, x,y,width,height, the
                    // format TryParseBounds reads back.
                    element.SetAttributeValue("Bounds", string.Join(",", bounds.X, bounds.Y, bounds.Width, bounds.Height));
                    root.Add(element);
                }
            }
            string fileName = LayoutFileName;
            // Creates the local data folder if it is missing and does nothing when it already
            // exists.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            new XDocument(root).Save(fileName);
        }

        /// <summary>
        /// 保存した配置に戻す。ファイルが無い、読めない時は既定の配置。ファイルに無いバーは既定の位置に置く。
        /// </summary>
        public void Load()
        {
            XElement root = null;
            string fileName = LayoutFileName;
            if (File.Exists(fileName))
            {
                try
                {
                    // Only XML parse errors are caught here; a file that is not well-formed XML
                    // falls through to Reset below.
                    root = XDocument.Load(fileName).Root;
                }
                catch (System.Xml.XmlException)
                {
                    root = null;
                }
            }
            if (root == null)
            {
                Reset();
                return;
            }
            // Every bar is removed from its panel before the file is replayed. placed tracks the
            // bars the file has already put somewhere, so a bar listed twice goes only where it
            // first appears.
            Clear();
            HashSet<DockingControl> placed = new HashSet<DockingControl>();
            foreach (XElement element in root.Elements("Panel"))
            {
                DockStyle style;
                // Elements with a missing or unknown Dock value are skipped, so that panel gets no
                // sections from the file.
                if (!Enum.TryParse((string)element.Attribute("Dock"), out style) || !panels.ContainsKey(style))
                    continue;
                DockingPanel panel = panels[style];
                // A missing Hover attribute means the panel is not in hover mode.
                panel.IsHoverMode = (bool?)element.Attribute("Hover") ?? false;
                int size;
                // A missing, unparsable, zero or negative size leaves the panel at its current
                // size.
                if (int.TryParse((string)element.Attribute("Size"), NumberStyles.Integer, CultureInfo.InvariantCulture, out size) && 0 < size)
                    SetPanelSize(panel, size);
                ReadPanel(panel, element, placed);
            }
            foreach (XElement element in root.Elements("Floating"))
            {
                // Each Floating element gets a new fill panel, which becomes the only child of a
                // new tool window.
                DockingPanel panel = new DockingPanel(DockStyle.Fill);
                panel.Dock = DockStyle.Fill;
                ReadPanel(panel, element, placed);
                // If none of the saved IDs matched a registered bar that was not yet placed, the
                // panel is disposed and no window is made.
                if (panel.Split.Count == 0)
                {
                    panel.Dispose();
                    continue;
                }
                FloatingForm form = new FloatingForm();
                form.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.Manual;
                Rectangle bounds;
                // With missing or malformed bounds, the window keeps the bounds it was created
                // with.
                if (TryParseBounds((string)element.Attribute("Bounds"), out bounds))
                    form.Bounds = bounds;
                form.Controls.Add(panel);
                // The handler is static, so the new delegate made in Clear compares equal to this
                // one and removes it.
                form.Activated += new EventHandler(FloatingForm_Activated);
                floatingForms.Add(form);
                // The window is shown, owned by the main form, only when its sections have
                // something to show. Hidden windows stay in the list and are still saved.
                if (mainForm != null && !batchRun && panel.Split.IsShow)
                    form.Show(mainForm);
            }
            // Bars the file did not place go to the default spot. For example, if the file names A
            // and B and the registered bars are A, B and C, then C joins the right panel's first
            // section, alongside whatever the file put there.
            foreach (DockingControl control in controls)
            {
                if (!placed.Contains(control))
                    PlaceDefault(control);
            }
        }

        /// <summary>
        /// 左右のパネルの区画を、ドッキング領域の高さに合わせ直す
        /// </summary>
        /// <param name="height">ドッキング領域の高さ</param>
        public void CompensateForDockingPanel(int height)
        {
            // Only left and right panels are resized, and a zero or negative height is ignored.
            // Sections are laid out in a rectangle of the panel's width and the given height.
            foreach (DockingPanel panel in panels.Values)
            {
                if (panel.IsVertical && 0 < height)
                {
                    panel.Split.SplitSizeChange(new Rectangle(0, 0, panel.Width, height));
                    panel.InvalidatePanel();
                }
            }
        }

        /// <summary>
        /// 表示中のフローティング・ウィンドウと、開いているホバーモードのパネルの画面上の領域
        /// </summary>
        public List<Rectangle> GetBoundsListOfFloatingAndHover()
        {
            List<Rectangle> result = new List<Rectangle>();
            // A floating window's bounds are already in screen coordinates; hidden windows are
            // left out.
            foreach (FloatingForm form in floatingForms)
            {
                if (form.Visible)
                    result.Add(form.Bounds);
            }
            foreach (DockingPanel panel in panels.Values)
            {
                // Open hover panels are converted from their parent's client coordinates to the
                // screen, so all rectangles in the list share one coordinate space.
                if (panel.IsHoverMode && panel.Visible && panel.Parent != null)
                    result.Add(panel.Parent.RectangleToScreen(panel.Bounds));
            }
            return result;
        }

        /// <summary>
        /// バーを既定のパネルの最初の区画にタブとして加える
        /// </summary>
        private void PlaceDefault(DockingControl control)
        {
            // The default panel is always the right one. When it has no section yet, one is
            // created; otherwise the bar joins the tab of the first section.
            DockingPanel panel = panels[DefaultDockStyle];
            DockingTab tab;
            if (panel.Split.Count == 0)
            {
                tab = new DockingTab(panel);
                panel.Split.Add(tab);
            }
            else
            {
                tab = panel.Split[0];
            }
            tab.Add(control);
            // Relayout makes the panel visible once the section has something to show.
            panel.OnChildChanged();
        }

        /// <summary>
        /// すべてのパネルとフローティング・ウィンドウからバーを外す
        /// </summary>
        private void Clear()
        {
            foreach (DockingPanel panel in panels.Values)
            {
                // Sections are removed from the end so the remaining indexes stay valid during
                // removal.
                for (int i = panel.Split.Count - 1; 0 <= i; i--)
                    panel.Split.RemoveAt(i);
                // Hover mode is turned off here; Load sets it again from the file, while Reset
                // leaves it off.
                panel.IsHoverMode = false;
            }
            foreach (FloatingForm form in floatingForms)
            {
                foreach (Control child in form.Controls)
                {
                    DockingPanel panel = child as DockingPanel;
                    if (panel == null)
                        continue;
                    // Floating panels are emptied the same way before their window is unhooked,
                    // closed and disposed.
                    for (int i = panel.Split.Count - 1; 0 <= i; i--)
                        panel.Split.RemoveAt(i);
                }
                form.Activated -= new EventHandler(FloatingForm_Activated);
                form.Close();
                form.Dispose();
            }
            floatingForms.Clear();
        }

        /// <summary>
        /// Writes one Split element per section with its width, and one Control element per bar in
        /// that section's tab with its ID and its shown and selected flags. The split's byte
        /// indexer gives a section's width and its int indexer gives the tab.
        /// </summary>
        private static XElement WritePanel(DockingPanel panel)
        {
            XElement element = new XElement("Panel");
            DockingSplit split = panel.Split;
            for (int i = 0; i < split.Count; i++)
            {
                XElement splitElement = new XElement("Split", new XAttribute("Width", split[(byte)i]));
                DockingTab tab = split[i];
                for (int j = 0; j < tab.Count; j++)
                {
                    // Empty slots in a tab are skipped, and a bar without an ID is written with an
                    // empty ID.
                    DockingControl control = tab.get_Item(j);
                    if (control == null)
                        continue;
                    splitElement.Add(new XElement("Control",
                        new XAttribute("ID", control.ID ?? string.Empty),
                        new XAttribute("Show", control.IsShow),
                        new XAttribute("Selected", control.IsSelected)));
                }
                element.Add(splitElement);
            }
            return element;
        }

        /// <summary>
        /// Rebuilds the panel's sections from Split elements, putting each matched bar into a new
        /// tab and recording it in placed. Sections whose bars were all unknown or already placed
        /// are dropped.
        /// </summary>
        private void ReadPanel(DockingPanel panel, XElement element, HashSet<DockingControl> placed)
        {
            foreach (XElement splitElement in element.Elements("Split"))
            {
                DockingTab tab = new DockingTab(panel);
                foreach (XElement controlElement in splitElement.Elements("Control"))
                {
                    // A missing ID attribute gives null, which matches only a bar registered with
                    // a null ID.
                    DockingControl control = Find((string)controlElement.Attribute("ID"));
                    if (control == null || placed.Contains(control))
                        continue;
                    // Missing flags default to shown and not selected.
                    control.IsShow = (bool?)controlElement.Attribute("Show") ?? true;
                    control.IsSelected = (bool?)controlElement.Attribute("Selected") ?? false;
                    tab.Add(control);
                    placed.Add(control);
                }
                if (tab.Count == 0)
                    continue;
                panel.Split.Add(tab);
                int width;
                // The saved width goes to the section just added, the last one; a missing or
                // unparsable width leaves that section's width unchanged.
                if (int.TryParse((string)splitElement.Attribute("Width"), NumberStyles.Integer, CultureInfo.InvariantCulture, out width))
                    panel.Split[(byte)(panel.Split.Count - 1)] = width;
            }
            // Relayout runs even when nothing was read, so a panel not in hover mode is hidden
            // when it ends up empty.
            panel.OnChildChanged();
        }

        /// <summary>
        /// Linear search with ordinal string equality: the first registered bar with the ID wins,
        /// and null is returned when none matches.
        /// </summary>
        private DockingControl Find(string id)
        {
            foreach (DockingControl control in controls)
            {
                if (control.ID == id)
                    return control;
            }
            return null;
        }

        private static int GetPanelSize(DockingPanel panel)
        {
            // Left and right panels are measured by width, top and bottom ones by height, matching
            // SetPanelSize.
            return panel.IsVertical ? panel.Width : panel.Height;
        }

        private static void SetPanelSize(DockingPanel panel, int size)
        {
            if (panel.IsVertical)
                panel.Width = size;
            else
                panel.Height = size;
        }

        /// <summary>
        /// Accepts exactly four comma-separated integers in invariant culture. For example,
        /// "10,20,300,400" gives a rectangle at 10,20 of 300 by 400, while three values or any
        /// non-number returns false with an empty rectangle.
        /// </summary>
        private static bool TryParseBounds(string text, out Rectangle bounds)
        {
            bounds = Rectangle.Empty;
            if (string.IsNullOrEmpty(text))
                return false;
            string[] values = text.Split(',');
            int x, y, width, height;
            if (values.Length != 4
                || !int.TryParse(values[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out x)
                || !int.TryParse(values[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out y)
                || !int.TryParse(values[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out width)
                || !int.TryParse(values[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out height))
                return false;
            bounds = new Rectangle(x, y, width, height);
            return true;
        }

        /// <summary>
        /// フローティング・ウィンドウがアクティブになったら、そこで表示中のバーに知らせる
        /// </summary>
        private static void FloatingForm_Activated(object sender, EventArgs e)
        {
            // Only the selected bar of each tab is told; tabs with no selection are skipped.
            foreach (Control child in ((Form)sender).Controls)
            {
                DockingPanel panel = child as DockingPanel;
                if (panel == null)
                    continue;
                foreach (DockingTab tab in panel.Split.DockingTabs)
                {
                    DockingControl control = tab.SelectedControl;
                    if (control != null)
                        control.OnFloatingActivated(e);
                }
            }
        }
    }
}
