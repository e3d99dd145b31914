/*
 * A docking-bar user control that pairs one DrawingPanel with a strip of toolbar buttons for a
 * single numbered viewport bar. The constructor builds and positions the buttons. Initialize must
 * then run once: it creates the Layout, Viewport and DrawingPanel, and tags the command buttons
 * with the bar number. Most buttons act by sending command strings, either to Document.OnCommand
 * or to Application.MainForm.OnCommand, with the bar number or viewport ID in the argument.
 * Dropdown handlers write static settings or send settings commands, and UpdateState later
 * refreshes the button states and the opacity image.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Forms.DockingBar;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;
using SystemColors = System.Drawing.SystemColors;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Drawing
{
    public class ViewportPanel : UserControl, IDockingBarViewportChild
    {
        /// <summary>
        /// Holds the toolbar buttons. EnabledDrawingPanel enables and disables it together with the
        /// drawing panel.
        /// </summary>
        private Panel panel;

        /// <summary>
        /// Set only by Initialize and null before that. The print, view and angle handlers send
        /// their command strings to it.
        /// </summary>
        private Document document;

        /// <summary>
        /// Created by Initialize, which names it after the bar number and adds the viewport to its
        /// ViewportList.
        /// </summary>
        private Layout layout;

        /// <summary>
        /// The single viewport shown by this bar. Its ViewportBarNo is the number that the handlers
        /// put into command strings.
        /// </summary>
        private Viewport viewport;

        /// <summary>
        /// Set true when the view dropdown is opened and false when its Closed event fires.
        /// </summary>
        private bool isDroppedDown;

        /// <summary>
        /// The alpha mode the opacity button image was last drawn for. UpdateState compares it with
        /// the current mode so the image is reloaded only after a change.
        /// </summary>
        private ValleLia.Tools.ShadingSettings.AlphaModes beforeAlphaMode;

        public ValleLia.Math.Point Origin;

        public ValleLia.Math.Point OrbitOrigin;

        public bool OrbitStart;

        public ValleLia.Math.Point OrbitRotatePoint;

        public System.Drawing.Point OrbitStartPoint;

        public ValleLia.Math.View OrbitStartView;

        public System.Drawing.Point OrbitStartOrigin;

        /// <summary>
        /// A separator-style label inside the strip, coloured ControlDark. Its position and size
        /// come from the resource file.
        /// </summary>
        private Label label1;

        /// <summary>
        /// A check-on-click command button whose Argument becomes the bar number in Initialize.
        /// </summary>
        private CommandButton orbitButton;

        private FlatButton captureButton;

        private FlatButton lockButton;

        /// <summary>
        /// Hidden in the constructor, which shifts five other buttons left by its width to close
        /// the gap. Its Argument is the viewport ID, not the bar number.
        /// </summary>
        private CommandSplitButton createViewportButton;

        private FlatButton printButton;

        private CommandButton autoHiddenLineButton;

        private CommandButton cgButton;

        private CommandButton copyButton;

        private FlatButton showEntitiesButton;

        /// <summary>
        /// Has no image key in InitializeComponent; UpdateAlphaImage sets its image directly from
        /// the current alpha mode.
        /// </summary>
        private FlatButton opacityButton;

        /// <summary>
        /// Moved out of the strip and onto this control by Initialize through
        /// RemoveControlFromBottomPanel.
        /// </summary>
        private CommandButton entityAddShowButton;

        private CommandButton entityRemoveButton;

        /// <summary>
        /// Disposed by ReleaseResources. InitializeComponent does not assign it, so the null check
        /// there is what allows disposal while it is empty.
        /// </summary>
        private global::System.ComponentModel.IContainer components;

        /// <summary>
        /// Created in Initialize rather than InitializeComponent, so it is null until then.
        /// ReleaseResources sets it back to null, and the members that use it check for null first.
        /// </summary>
        private DrawingPanel drawingPanel;

        /// <summary>
        /// Builds the controls, applies the default font and tooltips, then hides the
        /// create-viewport button and closes the gap it leaves.
        /// </summary>
        public ViewportPanel()
        {
            try
            {
                this.InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                // Each tooltip is looked up by a resource key, so the text shown depends on those
                // resources rather than on this code.
                Application.ToolTip.Set(this.cgButton, "ViewportBar.Shading", 1);
                Application.ToolTip.Set(this.showEntitiesButton, "ViewportBar.ShowEntities", 1);
                Application.ToolTip.Set(this.orbitButton, "ViewportBar.Orbit", 1);
                Application.ToolTip.Set(this.autoHiddenLineButton, "ViewportBar.AutoHiddenLine", 1);
                Application.ToolTip.Set(this.createViewportButton, "ViewportBar.CreateViewport", 1);
                Application.ToolTip.Set(this.printButton, "ViewportBar.Print", 1);
                Application.ToolTip.Set(this.captureButton, "ViewportBar.Capture", 1);
                Application.ToolTip.Set(this.copyButton, "ViewportBar.Copy", 1);
                Application.ToolTip.Set(this.opacityButton, "ViewportBar.Opacity", 1);
                Application.ToolTip.Set(this.entityAddShowButton, "ViewportBar.EntityAddShow", 1);
                Application.ToolTip.Set(this.entityRemoveButton, "ViewportBar.EntityRemove", 1);
                Application.ToolTip.Set(this.lockButton, "ViewportBar.Lock", 1);
                // Hiding the button leaves a hole in the strip, so the buttons below are pulled
                // left by its width. For example, with a width of 24, a printButton at Left 100
                // moves to 76.
                this.createViewportButton.Visible = false;
                int width = this.createViewportButton.Width;
                this.printButton.Left = this.printButton.Left - width;
                this.captureButton.Left = this.captureButton.Left - width;
                this.entityAddShowButton.Left = this.entityAddShowButton.Left - width;
                this.entityRemoveButton.Left = this.entityRemoveButton.Left - width;
                this.copyButton.Left = this.copyButton.Left - width;
                // Keeps this instance reachable until the whole setup above has finished.
                GC.KeepAlive(this);
            }
            catch
            {
                // Calls the base Dispose(bool) directly, so this class's override and
                // ReleaseResources are not run. The throw then rethrows the original exception
                // unchanged.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Disposes the component container and the drawing panel. Nulling drawingPanel makes
        /// EnabledDrawingPanel treat the panel as absent, and a second call will not dispose it
        /// again.
        /// </summary>
        private void ReleaseResources()
        {
            global::System.ComponentModel.IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
            DrawingPanel drawingPanel = this.drawingPanel;
            if (drawingPanel != null)
            {
                drawingPanel.Dispose();
                this.drawingPanel = null;
            }
        }

        /// <summary>
        /// Creates every button and adds it to the strip, applies the position, size and text
        /// stored in resources, sets the image keys and command strings, and wires the click and
        /// checked handlers. SuspendLayout and ResumeLayout(false) batch the layout work so it is
        /// not recalculated after each property set.
        /// </summary>
        private void InitializeComponent()
        {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(ViewportPanel));
            this.panel = new Panel();
            this.entityAddShowButton = new CommandButton();
            this.entityRemoveButton = new CommandButton();
            this.opacityButton = new FlatButton();
            this.showEntitiesButton = new FlatButton();
            this.cgButton = new CommandButton();
            this.lockButton = new FlatButton();
            this.copyButton = new CommandButton();
            this.captureButton = new FlatButton();
            this.printButton = new FlatButton();
            this.createViewportButton = new CommandSplitButton();
            this.autoHiddenLineButton = new CommandButton();
            this.orbitButton = new CommandButton();
            this.label1 = new Label();
            this.panel.SuspendLayout();
            base.SuspendLayout();
            this.panel.Controls.Add(this.entityAddShowButton);
            this.panel.Controls.Add(this.entityRemoveButton);
            this.panel.Controls.Add(this.opacityButton);
            this.panel.Controls.Add(this.showEntitiesButton);
            this.panel.Controls.Add(this.cgButton);
            this.panel.Controls.Add(this.lockButton);
            this.panel.Controls.Add(this.copyButton);
            this.panel.Controls.Add(this.captureButton);
            this.panel.Controls.Add(this.printButton);
            this.panel.Controls.Add(this.createViewportButton);
            this.panel.Controls.Add(this.autoHiddenLineButton);
            this.panel.Controls.Add(this.orbitButton);
            this.panel.Controls.Add(this.label1);
            resources.ApplyResources(this.panel, "panel");
            this.panel.Name = "panel";
            this.entityAddShowButton.ButtonImageKey = "Doc.ViewportBar.EntityAddShow";
            this.entityAddShowButton.CheckOnClick = true;
            this.entityAddShowButton.Command = "Cmd.Drawing.ViewportBarShow.Add";
            resources.ApplyResources(this.entityAddShowButton, "entityAddShowButton");
            this.entityAddShowButton.Name = "entityAddShowButton";
            this.entityAddShowButton.ShowImage = true;
            this.entityAddShowButton.ShowText = false;
            this.entityRemoveButton.ButtonImageKey = "Doc.ViewportBar.EntityRemove";
            this.entityRemoveButton.CheckOnClick = true;
            this.entityRemoveButton.Command = "Cmd.Drawing.ViewportBarShow.Remove";
            resources.ApplyResources(this.entityRemoveButton, "entityRemoveButton");
            this.entityRemoveButton.Name = "entityRemoveButton";
            this.entityRemoveButton.ShowImage = true;
            this.entityRemoveButton.ShowText = false;
            this.opacityButton.FlatStyle = false;
            resources.ApplyResources(this.opacityButton, "opacityButton");
            this.opacityButton.Name = "opacityButton";
            this.opacityButton.ShowImage = true;
            this.opacityButton.ShowText = false;
            this.opacityButton.Click += this.OpacityButton_ButtonClick;
            this.showEntitiesButton.ButtonImageKey = "Doc.ViewportBar.ShowEntities";
            this.showEntitiesButton.DropDownButton = true;
            this.showEntitiesButton.FlatStyle = false;
            resources.ApplyResources(this.showEntitiesButton, "showEntitiesButton");
            this.showEntitiesButton.Name = "showEntitiesButton";
            this.showEntitiesButton.ShowImage = true;
            this.showEntitiesButton.ShowText = false;
            this.showEntitiesButton.Click += this.ShowEntitiesButton_Click;
            this.cgButton.ButtonImageKey = "Main.Shading";
            this.cgButton.CheckOnClick = true;
            this.cgButton.Command = "Doc.ViewportBar.Shading";
            resources.ApplyResources(this.cgButton, "cgButton");
            this.cgButton.Name = "cgButton";
            this.cgButton.ShowImage = true;
            this.cgButton.ShowText = false;
            resources.ApplyResources(this.lockButton, "lockButton");
            this.lockButton.ButtonImageKey = "PinOFF";
            this.lockButton.CheckOnClick = true;
            this.lockButton.Name = "lockButton";
            this.lockButton.ShowImage = true;
            this.lockButton.ShowText = false;
            this.lockButton.CheckedChange += this.LockButton_CheckedChange;
            this.copyButton.ButtonImageKey = "Doc.ViewportBar.Copy";
            this.copyButton.CheckOnClick = true;
            this.copyButton.Command = "Doc.ViewportBar.Copy";
            resources.ApplyResources(this.copyButton, "copyButton");
            this.copyButton.Name = "copyButton";
            this.copyButton.ShowImage = true;
            this.copyButton.ShowText = false;
            this.captureButton.ButtonImageKey = "Doc.ViewportBar.Capture";
            this.captureButton.DropDownButton = true;
            resources.ApplyResources(this.captureButton, "captureButton");
            this.captureButton.Name = "captureButton";
            this.captureButton.ShowImage = true;
            this.captureButton.ShowText = false;
            this.captureButton.ButtonClick += this.CaptureButton_ButtonClick;
            this.printButton.ButtonImageKey = "Cmd.Drawing.PrintProcessing";
            resources.ApplyResources(this.printButton, "printButton");
            this.printButton.Name = "printButton";
            this.printButton.ShowImage = true;
            this.printButton.ShowText = false;
            this.printButton.ButtonClick += this.PrintButton_ButtonClick;
            this.createViewportButton.ButtonImageKey = "Cmd.Drawing.ViewportCreate";
            this.createViewportButton.Command = "Cmd.Drawing.ViewportCreate.ViewportBar";
            this.createViewportButton.DropUp = true;
            this.createViewportButton.HelpTopic = null;
            resources.ApplyResources(this.createViewportButton, "createViewportButton");
            this.createViewportButton.Name = "createViewportButton";
            this.createViewportButton.ShowImage = true;
            this.createViewportButton.ShowText = false;
            this.autoHiddenLineButton.ButtonImageKey = "Cmd.Drawing.AutoHiddenLine.ViewMenu";
            this.autoHiddenLineButton.CheckOnClick = true;
            this.autoHiddenLineButton.Command = "Doc.ViewportBar.AutoHiddenLine";
            resources.ApplyResources(this.autoHiddenLineButton, "autoHiddenLineButton");
            this.autoHiddenLineButton.Name = "autoHiddenLineButton";
            this.autoHiddenLineButton.ShowImage = true;
            this.autoHiddenLineButton.ShowText = false;
            this.orbitButton.ButtonImageKey = "Doc.ViewportBar.Orbit";
            this.orbitButton.CheckOnClick = true;
            this.orbitButton.Command = "Main.ViewportBarSettings.OrbitMode";
            resources.ApplyResources(this.orbitButton, "orbitButton");
            this.orbitButton.Name = "orbitButton";
            this.orbitButton.ShowImage = true;
            this.orbitButton.ShowText = false;
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = SystemColors.ControlDark;
            this.label1.Name = "label1";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.panel);
            this.Name = "ViewportPanel";
            this.panel.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Null until Initialize runs and again after disposal.
        /// </summary>
        public DrawingPanel DrawingPanel => this.drawingPanel;

        /// <summary>
        /// Returns the document passed to Initialize, or null before that call.
        /// </summary>
        public Document Document => this.document;

        /// <summary>
        /// Returns the layout created by Initialize, or null before that call.
        /// </summary>
        public Layout Layout => this.layout;

        /// <summary>
        /// Returns the viewport created by Initialize, or null before that call.
        /// </summary>
        public Viewport Viewport => this.viewport;

        /// <summary>
        /// The lock state is not stored separately; it lives only in lockButton.Checked, and this
        /// property reads and writes that value.
        /// </summary>
        public bool Lock
        {
            // Marshals the bool as one byte when crossing an interop boundary.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool @checked = this.lockButton.Checked;
                GC.KeepAlive(this);
                return @checked;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.lockButton.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Reads true only when the drawing panel exists and both it and the button strip are
        /// enabled. Setting the property does nothing while drawingPanel is null, so it has no
        /// effect before Initialize.
        /// </summary>
        public bool EnabledDrawingPanel
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                DrawingPanel drawingPanel = this.drawingPanel;
                // A byte flag holds the result and is turned back into a bool on return.
                byte b;
                if (drawingPanel != null && drawingPanel.Enabled && this.panel.Enabled)
                {
                    b = 1;
                }
                else
                {
                    b = 0;
                }
                GC.KeepAlive(this);
                return b != 0;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                DrawingPanel drawingPanel = this.drawingPanel;
                if (drawingPanel != null)
                {
                    drawingPanel.Enabled = value;
                    this.panel.Enabled = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Must run once after construction. The no parameter is the bar number, used for naming,
        /// for command arguments and to hide the lock button on bar 9.
        /// </summary>
        public void Initialize(Document document, int no)
        {
            this.document = document;
            this.layout = new Layout();
            this.layout.ViewportBarNo = no;
            // Bar 0 uses the base name as it is. Any other bar appends a one-based suffix, so bar
            // 2 gets the base name followed by "(3)".
            if (no == 0)
            {
                this.layout.Name = "アラウンドビュー";
            }
            else
            {
                this.layout.Name = "アラウンドビュー" + string.Format("({0})", no + 1);
            }
            this.viewport = new Viewport();
            this.viewport.ViewportBarNo = no;
            this.viewport.Layout = this.layout;
            string text = "ViewportBar.EnabledFloorHeightLine";
            // Display options come from persisted parameters with these defaults: floor height
            // line on, plan base point off, grid off and grid pitch 100. ShowEntitiesButton_Click
            // reads the same keys with the same defaults.
            this.viewport.EnabledFloorHeightLine = Application.Parameters.GetBoolean(text, true);
            string basePointKey = "ViewportBar.EnabledPlanBasePoint";
            this.viewport.EnabledPlanBasePoint = Application.Parameters.GetBoolean(basePointKey, false);
            string gridKey = "ViewportBar.EnabledGrid";
            this.viewport.EnabledGrid = Application.Parameters.GetBoolean(gridKey, false);
            string gridPitchKey = "ViewportBar.GridPitch";
            double @double = Application.Parameters.GetDouble(gridPitchKey, 100.0);
            this.viewport.GridPitch = @double;
            // Starts from the fixed view (0, 90, 0), with hidden-line removal turned on.
            this.viewport.View = new ValleLia.Math.View(0.0, 90.0, 0.0);
            this.viewport.AutoHiddenLine = true;
            Viewport viewport = this.viewport;
            // The viewport is added to the layout's list, and the drawing panel below finds this
            // layout through its LayoutID.
            this.layout.ViewportList.Add(viewport);
            this.drawingPanel = new DrawingPanel(DrawingPanel.PanelType.ViewportBar);
            this.drawingPanel.Dock = DockStyle.Fill;
            this.drawingPanel.Document = document;
            this.drawingPanel.LayoutID = this.layout.ID;
            this.drawingPanel.TabIndex = 0;
            base.Controls.Add(this.drawingPanel);
            // Child index 0 puts the drawing panel at the top of the z-order. Docking is applied
            // in reverse z-order, so it is docked last and Fill takes whatever space the other
            // docked children leave.
            base.Controls.SetChildIndex(this.drawingPanel, 0);
            if (no == 9)
            {
                this.lockButton.Visible = false;
            }
            uint iD = this.viewport.ID;
            // The create button and its dropdown entry carry the viewport ID. Every other button
            // below carries the bar number instead.
            this.createViewportButton.Argument = iD.ToString();
            uint iD2 = this.viewport.ID;
            this.createViewportButton.Add("Cmd.Drawing.ViewportCreateToShape", iD2.ToString(), "ビューの作成(汎用図形に変換)", "Cmd.Drawing.ViewportCreate");
            this.cgButton.Argument = no.ToString();
            this.orbitButton.Argument = no.ToString();
            this.autoHiddenLineButton.Argument = no.ToString();
            this.copyButton.Argument = no.ToString();
            this.entityAddShowButton.Argument = no.ToString();
            this.entityRemoveButton.Argument = no.ToString();
            // The drawing panel and the button strip both start disabled until something sets
            // EnabledDrawingPanel to true.
            this.EnabledDrawingPanel = false;
            this.RemoveControlFromBottomPanel(this.entityAddShowButton);
            // Sets the first opacity image and records beforeAlphaMode, so UpdateState has a value
            // to compare against.
            this.UpdateAlphaImage();
        }

        /// <summary>
        /// Refreshes the command buttons from their commands, and the opacity image when the
        /// alpha mode changed since it was drawn (IDockingBarViewportChild).
        /// </summary>
        public void UpdateState()
        {
            this.orbitButton.UpdateState();
            this.autoHiddenLineButton.UpdateState();
            this.cgButton.UpdateState();
            this.copyButton.UpdateState();
            this.entityAddShowButton.UpdateState();
            this.entityRemoveButton.UpdateState();
            this.createViewportButton.UpdateState();
            // Reloads the image only when the mode differs from the one last drawn, so repeated
            // UpdateState calls do not fetch the image again.
            if (this.beforeAlphaMode != Application.StaticSettings.AlphaModeOfViewportBar)
            {
                this.UpdateAlphaImage();
            }
        }

        /// <summary>
        /// Chooses the opacity button image from the current alpha mode. AlphaMode1 and AlphaMode2
        /// have their own images, and any other value falls through to the Alpha3 image.
        /// </summary>
        private void UpdateAlphaImage()
        {
            if (Application.StaticSettings.AlphaModeOfViewportBar == ValleLia.Tools.ShadingSettings.AlphaModes.AlphaMode1)
            {
                string key = "Main.ViewportBarSettings.EntityTypeAlpha.Alpha1";
                this.opacityButton.Image = Application.SmallImages.get_LanguageImage(key);
            }
            else if (Application.StaticSettings.AlphaModeOfViewportBar == ValleLia.Tools.ShadingSettings.AlphaModes.AlphaMode2)
            {
                string key2 = "Main.ViewportBarSettings.EntityTypeAlpha.Alpha2";
                this.opacityButton.Image = Application.SmallImages.get_LanguageImage(key2);
            }
            else
            {
                string key3 = "Main.ViewportBarSettings.EntityTypeAlpha.Alpha3";
                this.opacityButton.Image = Application.SmallImages.get_LanguageImage(key3);
            }
            // Records the mode just drawn so UpdateState can detect the next change.
            this.beforeAlphaMode = Application.StaticSettings.AlphaModeOfViewportBar;
        }

        /// <summary>
        /// Moves a control from the button strip onto this control while keeping its on-screen
        /// position. A control that is not in the strip is left untouched.
        /// </summary>
        private void RemoveControlFromBottomPanel(Control control)
        {
            if (!this.panel.Contains(control))
            {
                GC.KeepAlive(this);
                return;
            }
            System.Drawing.Point location = control.Location;
            // Converts the strip-relative position to this control's coordinates by adding the
            // strip's location. For example, a button at (40, 4) in a strip at (0, 300) ends up at
            // (40, 304).
            int controlY = this.panel.Location.Y + location.Y;
            System.Drawing.Point point = new System.Drawing.Point(this.panel.Location.X + control.Location.X, controlY);
            this.panel.Controls.Remove(control);
            base.Controls.Add(control);
            // Brought to the front so it is drawn above the drawing panel that fills this control.
            // The bottom-left anchor keeps it at the same distance from the bottom edge when the
            // control is resized.
            control.BringToFront();
            control.Location = point;
            control.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds a new capture menu on every click. The file, clipboard and mail items all use the
        /// capture command, with the bar number and a target in the argument, so bar 2 saving to a
        /// file uses "2|File".
        /// </summary>
        private void CaptureButton_ButtonClick(object sender, EventArgs e)
        {
            ValleLia.Forms.Controls.ContextMenuStrip contextMenuStrip = new ValleLia.Forms.Controls.ContextMenuStrip();
            int viewportBarNo = this.viewport.ViewportBarNo;
            string text = viewportBarNo.ToString();
            ToolStripMenuItem toolStripMenuItem = Application.MainForm.CreateCommandMenuItem("Doc.ViewportBar.Capture", text + "|File", "ファイルに保存");
            // Any item that CreateCommandMenuItem returns as null is left out instead of being
            // added.
            if (toolStripMenuItem != null)
            {
                contextMenuStrip.Items.Add(toolStripMenuItem);
            }
            ToolStripMenuItem toolStripMenuItem2 = Application.MainForm.CreateCommandMenuItem("Doc.ViewportBar.Capture", text + "|Clipboard", "クリップボードに保存");
            if (toolStripMenuItem2 != null)
            {
                contextMenuStrip.Items.Add(toolStripMenuItem2);
            }
            ToolStripMenuItem toolStripMenuItem3 = Application.MainForm.CreateCommandMenuItem("Doc.ViewportBar.Capture", text + "|Mail", "メールで送信", true);
            if (toolStripMenuItem3 != null)
            {
                // The mail-recipient settings item is created only when the mail item exists, and
                // it becomes a submenu entry of the mail item.
                ToolStripMenuItem toolStripMenuItem4 = Application.MainForm.CreateCommandMenuItem("Main.ViewportBarSettings.CaptureMail", "", "メール送信先の設定");
                if (toolStripMenuItem4 != null)
                {
                    toolStripMenuItem3.DropDownItems.Add(toolStripMenuItem4);
                }
                contextMenuStrip.Items.Add(toolStripMenuItem3);
            }
            ToolStripMenuItem toolStripMenuItem5 = Application.MainForm.CreateCommandMenuItem("Main.ViewportBarSettings.Resolution", "", "解像度の設定");
            if (toolStripMenuItem5 != null)
            {
                contextMenuStrip.Items.Add(toolStripMenuItem5);
            }
            System.Drawing.Point point = new System.Drawing.Point(0, 0);
            // The menu opens at the button's origin and drops toward the upper right.
            Application.ContextMenu.Show(contextMenuStrip, this.captureButton, point, ToolStripDropDownDirection.AboveRight);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Swaps the pin image to match the new checked state: PinON when checked and PinOFF when
        /// unchecked.
        /// </summary>
        private void LockButton_CheckedChange(object sender, EventArgs e)
        {
            this.lockButton.ButtonImageKey = ((!this.lockButton.Checked) ? "PinOFF" : "PinON");
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sends the print command with the bar number after a pipe; for example, bar 3 sends
        /// "Cmd.Drawing.PrintProcessing.ViewportBar|3".
        /// </summary>
        private void PrintButton_ButtonClick(object sender, EventArgs e)
        {
            int viewportBarNo = this.viewport.ViewportBarNo;
            this.document.OnCommand("Cmd.Drawing.PrintProcessing.ViewportBar|" + viewportBarNo.ToString());
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds a new show-entities dropdown on every click and fills its checkboxes from the
        /// static settings and from the same parameter keys and defaults that Initialize uses.
        /// </summary>
        private void ShowEntitiesButton_Click(object sender, EventArgs e)
        {
            ViewportPanelShowEntitiesDropDown viewportPanelShowEntitiesDropDown = new ViewportPanelShowEntitiesDropDown();
            viewportPanelShowEntitiesDropDown.CheckedPrivate = Application.StaticSettings.ShowPrivateEntitiesInViewportBar;
            viewportPanelShowEntitiesDropDown.CheckedCommonTopPlane = Application.StaticSettings.ShowCommonTopPlaneEntitiesInViewportBar;
            string text = "ViewportBar.EnabledGrid";
            viewportPanelShowEntitiesDropDown.CheckedGrid = Application.Parameters.GetBoolean(text, false);
            viewportPanelShowEntitiesDropDown.CheckedArch = Application.StaticSettings.ShowViewportBarArchiBaseLine;
            string floorLineKey = "ViewportBar.EnabledFloorHeightLine";
            viewportPanelShowEntitiesDropDown.CheckedFloor = Application.Parameters.GetBoolean(floorLineKey, true);
            string basePointKey = "ViewportBar.EnabledPlanBasePoint";
            viewportPanelShowEntitiesDropDown.CheckedPlaneBasePoint = Application.Parameters.GetBoolean(basePointKey, false);
            // Exactly one radio button is set: Double or Single when the static setting matches,
            // and Base for any other value.
            if (Application.StaticSettings.DoubleSingleOfViewportBar == Application.StaticSettings.DoubleSingleFlags.Double)
            {
                viewportPanelShowEntitiesDropDown.CheckedRadioButtonDouble = true;
            }
            else if (Application.StaticSettings.DoubleSingleOfViewportBar == Application.StaticSettings.DoubleSingleFlags.Single)
            {
                viewportPanelShowEntitiesDropDown.CheckedRadioButtonSingle = true;
            }
            else
            {
                viewportPanelShowEntitiesDropDown.CheckedRadioButtonBase = true;
            }
            viewportPanelShowEntitiesDropDown.SetBounds(this.showEntitiesButton);
            // Each checkbox and radio button change is routed to its own handler below before the
            // dropdown is shown.
            viewportPanelShowEntitiesDropDown.CheckBoxPrivate_CheckChanged += this.ViewportPanelShowEntitiesDropDown_Private_CheckChanged;
            viewportPanelShowEntitiesDropDown.CheckBoxCommonTopPlane_CheckChanged += this.ViewportPanelShowEntitiesDropDown_CommonTopPlane_CheckChanged;
            viewportPanelShowEntitiesDropDown.CheckBoxGrid_CheckChanged += this.ViewportPanelShowEntitiesDropDown_Grid_CheckChanged;
            viewportPanelShowEntitiesDropDown.CheckBoxArch_CheckChanged += this.ViewportPanelShowEntitiesDropDown_Arch_CheckChanged;
            viewportPanelShowEntitiesDropDown.CheckBoxFloor_CheckChanged += this.ViewportPanelShowEntitiesDropDown_Floor_CheckChanged;
            viewportPanelShowEntitiesDropDown.CheckBoxPlaneBasePoint_CheckChanged += this.ViewportPanelShowEntitiesDropDown_PlaneBasePoint_CheckChanged;
            viewportPanelShowEntitiesDropDown.RadioButtonDouble_CheckChanged += this.ViewportPanelShowEntitiesDropDown_Double_CheckChanged;
            viewportPanelShowEntitiesDropDown.RadioButtonSingle_CheckChanged += this.ViewportPanelShowEntitiesDropDown_Single_CheckChanged;
            viewportPanelShowEntitiesDropDown.RadioButtonBase_CheckChanged += this.ViewportPanelShowEntitiesDropDown_Base_CheckChanged;
            viewportPanelShowEntitiesDropDown.Show(this);
        }

        /// <summary>
        /// Only sends the alpha-mode command. The button image is refreshed later by UpdateState,
        /// when the mode differs from beforeAlphaMode.
        /// </summary>
        private void OpacityButton_ButtonClick(object sender, EventArgs e)
        {
            string commandID = "Main.ViewportBarSettings.EntityTypeAlpha";
            Application.MainForm.OnCommand(commandID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Only a change raised by a show-entities dropdown is handled; any other sender is
        /// ignored. The static setting is written before the redraw command is sent, so the redraw
        /// sees the new value.
        /// </summary>
        private void ViewportPanelShowEntitiesDropDown_Private_CheckChanged(object sender, EventArgs e)
        {
            ViewportPanelShowEntitiesDropDown viewportPanelShowEntitiesDropDown = sender as ViewportPanelShowEntitiesDropDown;
            if (viewportPanelShowEntitiesDropDown != null)
            {
                Application.StaticSettings.ShowPrivateEntitiesInViewportBar = viewportPanelShowEntitiesDropDown.CheckedPrivate;
                string commandID = "Main.ViewportBarSettings.UpdateDrawEntity";
                Application.MainForm.OnCommand(commandID);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same sequence as the private-entity handler: write the common-top-plane setting, then
        /// request a redraw.
        /// </summary>
        private void ViewportPanelShowEntitiesDropDown_CommonTopPlane_CheckChanged(object sender, EventArgs e)
        {
            ViewportPanelShowEntitiesDropDown viewportPanelShowEntitiesDropDown = sender as ViewportPanelShowEntitiesDropDown;
            if (viewportPanelShowEntitiesDropDown != null)
            {
                Application.StaticSettings.ShowCommonTopPlaneEntitiesInViewportBar = viewportPanelShowEntitiesDropDown.CheckedCommonTopPlane;
                string commandID = "Main.ViewportBarSettings.UpdateDrawEntity";
                Application.MainForm.OnCommand(commandID);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Unlike the private and common-top-plane handlers, this one does not read the dropdown
        /// state; it only sends the grid command.
        /// </summary>
        private void ViewportPanelShowEntitiesDropDown_Grid_CheckChanged(object sender, EventArgs e)
        {
            string commandID = "Main.ViewportBarSettings.Grid";
            Application.MainForm.OnCommand(commandID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sends the command for the architectural base-line option without reading the dropdown
        /// state.
        /// </summary>
        private void ViewportPanelShowEntitiesDropDown_Arch_CheckChanged(object sender, EventArgs e)
        {
            string commandID = "Main.ViewportBarSettings.Arch";
            Application.MainForm.OnCommand(commandID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sends the command for the floor height line option without reading the dropdown state.
        /// </summary>
        private void ViewportPanelShowEntitiesDropDown_Floor_CheckChanged(object sender, EventArgs e)
        {
            string commandID = "Main.ViewportBarSettings.Floor";
            Application.MainForm.OnCommand(commandID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sends the command for the plan base point option without reading the dropdown state.
        /// </summary>
        private void ViewportPanelShowEntitiesDropDown_PlaneBasePoint_CheckChanged(object sender, EventArgs e)
        {
            string commandID = "Main.ViewportBarSettings.PlaneBasePoint";
            Application.MainForm.OnCommand(commandID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The three radio handlers each send a fixed DoubleSingle command for their own option.
        /// </summary>
        private void ViewportPanelShowEntitiesDropDown_Double_CheckChanged(object sender, EventArgs e)
        {
            string commandID = "Main.ViewportBarSettings.DoubleSingle.Double";
            Application.MainForm.OnCommand(commandID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sends the DoubleSingle command for the Single option.
        /// </summary>
        private void ViewportPanelShowEntitiesDropDown_Single_CheckChanged(object sender, EventArgs e)
        {
            string commandID = "Main.ViewportBarSettings.DoubleSingle.Single";
            Application.MainForm.OnCommand(commandID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sends the DoubleSingle command for the Base option.
        /// </summary>
        private void ViewportPanelShowEntitiesDropDown_Base_CheckChanged(object sender, EventArgs e)
        {
            string commandID = "Main.ViewportBarSettings.DoubleSingle.Base";
            Application.MainForm.OnCommand(commandID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Finds the clicked view name in the "View" value list by the dropdown's index. It returns
        /// early when that list does not exist and sends nothing when TryGetViewInfo does not find
        /// the view.
        /// </summary>
        private void ViewportPanelViewDropDown_ButtonView_Clicked(object sender, EventArgs e)
        {
            string text = "View";
            ValueList valueList = Application.ValueLists[text];
            if (valueList == null)
            {
                GC.KeepAlive(this);
                return;
            }
            string viewName = valueList.get_NameOfIndex(((ViewportPanelViewDropDown)sender).ValueListsIndex);
            double viewDirection = 0.0;
            double viewElevation = 0.0;
            if (Application.ViewSettings.TryGetViewInfo(viewName, Application.StaticSettings.IsLookupInViewportBar, ref viewDirection, ref viewElevation))
            {
                // When the base angle is on, it is added to the direction. For example, a base
                // angle of 30 and a view direction of 90 give 120.
                if (this.viewport.EnabledViewportBarBaseAngle)
                {
                    viewDirection = this.viewport.ViewportBarBaseAngle + viewDirection;
                }
                int viewportBarNo = this.viewport.ViewportBarNo;
                string format = "Doc.ViewportBar.UpdateViewport|{0}|{1}|{2}";
                // The command string carries the bar number, direction and elevation; for example,
                // bar 1 sends "Doc.ViewportBar.UpdateViewport|1|120|30". The doubles are formatted
                // with the current culture.
                this.document.OnCommand(string.Format(format, viewportBarNo.ToString(), viewDirection, viewElevation));
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Opens the angle dialog under the viewport's position button and fills it from the saved
        /// direction and elevation parameters.
        /// </summary>
        private void ViewportPanelViewDropDown_ButtonAngle_Click(object sender, EventArgs e)
        {
            ViewportAngleDialog viewportAngleDialog = new ViewportAngleDialog();
            string text = "ViewportBar.Direction";
            viewportAngleDialog.Direction = Application.Parameters.GetDouble(text, 0.0);
            string elevationKey = "ViewportBar.Elevation";
            viewportAngleDialog.Elevation = Application.Parameters.GetDouble(elevationKey, 0.0);
            viewportAngleDialog.StartPosition = FormStartPosition.Manual;
            Rectangle viewportBarPositionButtonBounds = this.viewport.GetViewportBarPositionButtonBounds(this.drawingPanel);
            // The button bounds are relative to the drawing panel, so they are converted to screen
            // coordinates before the dropdown bounds are computed.
            Rectangle rectangle = this.drawingPanel.RectangleToScreen(viewportBarPositionButtonBounds);
            Size size = viewportAngleDialog.Size;
            Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(rectangle, size);
            viewportAngleDialog.Bounds = dropDownBounds;
            // Only OK applies anything. Cancel leaves the saved parameters and the view unchanged.
            if (Application.ModalDialog.Show(viewportAngleDialog, this) == DialogResult.OK)
            {
                string directionKey2 = "ViewportBar.Direction";
                // The raw dialog values are saved before the base angle is added, so the dialog
                // shows the same numbers the next time it opens.
                Application.Parameters.set_Double(directionKey2, viewportAngleDialog.Direction);
                string elevationKey2 = "ViewportBar.Elevation";
                Application.Parameters.set_Double(elevationKey2, viewportAngleDialog.Elevation);
                double viewDirection = viewportAngleDialog.Direction;
                double viewElevation = viewportAngleDialog.Elevation;
                // Applies the base angle in the same way as the view-list handler, then sends the
                // same update command.
                if (this.viewport.EnabledViewportBarBaseAngle)
                {
                    viewDirection = this.viewport.ViewportBarBaseAngle + viewDirection;
                }
                int viewportBarNo = this.viewport.ViewportBarNo;
                string format = "Doc.ViewportBar.UpdateViewport|{0}|{1}|{2}";
                this.document.OnCommand(string.Format(format, viewportBarNo.ToString(), viewDirection, viewElevation));
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Clears the dropped-down flag and copies the dropdown's base-angle switch and value into
        /// the viewport's point-revise fields. It then invalidates the drawing panel so the next
        /// paint uses them.
        /// </summary>
        private void ViewportPanelViewDropDown_Closed(object sender, EventArgs e)
        {
            this.isDroppedDown = false;
            ViewportPanelViewDropDown viewportPanelViewDropDown = sender as ViewportPanelViewDropDown;
            if (viewportPanelViewDropDown != null)
            {
                bool enabledBaseAngle = viewportPanelViewDropDown.EnabledBaseAngle;
                this.viewport.EnabledPointReviseBaseAngle = enabledBaseAngle;
                double baseAngle = viewportPanelViewDropDown.BaseAngle;
                this.viewport.PointReviseBaseAngle = baseAngle;
                DrawingPanel drawingPanel = this.drawingPanel;
                if (drawingPanel != null)
                {
                    drawingPanel.Invalidate();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Public entry that opens the view dropdown under the viewport's position button. It needs
        /// Initialize to have run, since it reads the viewport and the drawing panel.
        /// </summary>
        public void ViewportBarPositionPanel_Open()
        {
            ViewportPanelViewDropDown viewportPanelViewDropDown = new ViewportPanelViewDropDown(true);
            viewportPanelViewDropDown.Button1Text = "角度指定";
            // The dropdown starts from the viewport's bar base angle. On close, its values are
            // written to the point-revise fields instead.
            viewportPanelViewDropDown.EnabledBaseAngle = this.viewport.EnabledViewportBarBaseAngle;
            viewportPanelViewDropDown.BaseAngle = this.viewport.ViewportBarBaseAngle;
            Rectangle viewportBarPositionButtonBounds = this.viewport.GetViewportBarPositionButtonBounds(this.drawingPanel);
            Rectangle rectangle = this.drawingPanel.RectangleToScreen(viewportBarPositionButtonBounds);
            Size size = viewportPanelViewDropDown.Size;
            Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(rectangle, size);
            viewportPanelViewDropDown.Bounds = dropDownBounds;
            viewportPanelViewDropDown.ButtonView_Clicked += this.ViewportPanelViewDropDown_ButtonView_Clicked;
            viewportPanelViewDropDown.Button1_Clicked += this.ViewportPanelViewDropDown_ButtonAngle_Click;
            viewportPanelViewDropDown.Closed += this.ViewportPanelViewDropDown_Closed;
            viewportPanelViewDropDown.Show(this);
            // Set only after Show returns. The Closed handler resets it.
            this.isDroppedDown = true;
        }

        /// <summary>
        /// Lets the runtime deliver corrupted-state exceptions raised during disposal to this
        /// method.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // When disposing, ReleaseResources runs first. The finally block makes sure the base
            // cleanup still runs if it throws, and the return skips the base.Dispose(false) call
            // below. The finalizer path only calls the base.
            if (disposing)
            {
                try
                {
                    this.ReleaseResources();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }
    }
}
