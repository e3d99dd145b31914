using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Context (right-click) panel of the view resize command while a view is picked: the edit
    /// buttons of the ribbon panels (front/back, frame alignment, view alignment, scale, fit, delete,
    /// copy) and the select mode. Each button raises the matching event of this panel; the select
    /// mode is written to the ribbon's select panel before ViewportSelectModeChenged is raised, as
    /// the command reads the mode from there.
    /// </summary>
    public class ViewportResizeContextPanel : UserControl
    {
        public event EventHandler ToFrontButtonClick;
        public event EventHandler ToBackButtonClick;
        public event EventHandler FrameAlignmentButtonClick;
        public event EventHandler ViewAlignmentClick;
        public event EventHandler ViewScaleClick;
        public event EventHandler ViewFitClick;
        public event EventHandler ViewDeleteClick;
        public event EventHandler ViewCopyClick;
        public event EventHandler ViewportSelectModeChenged;

        private FlowLayoutPanel flowPanel;
        private ViewportResizeSelectPanel panelSelect;

        public ViewportResizeContextPanel()
        {
            this.SuspendLayout();
            this.flowPanel = new FlowLayoutPanel();
            this.flowPanel.Dock = DockStyle.Fill;
            this.flowPanel.FlowDirection = FlowDirection.TopDown;
            this.flowPanel.WrapContents = false;
            this.flowPanel.AutoSize = true;
            this.Controls.Add(this.flowPanel);
            this.Name = "ViewportResizeContextPanel";
            this.Text = "ビューの編集";
            this.AutoSize = true;
            this.ResumeLayout(false);
            DpiHelper.SetupDefaultFont(this);
        }

        /// <summary>
        /// Builds the buttons from the command's ribbon panels, taking over which of them can be
        /// pressed now.
        /// </summary>
        public void InitPanel(ViewportResizeDragOperationPanel dragOperation, ViewportResizeHandlePanel handle, ViewportResizeEditFramePanel editFrame, ViewportResizeEditPanel edit, ViewportResizeSelectPanel select)
        {
            this.SuspendLayout();
            this.panelSelect = select;
            this.flowPanel.Controls.Clear();

            AddButton("ビューを手前に表示", editFrame.ToFrontButtonEnabled, (s, e) => ToFrontButtonClick?.Invoke(this, e));
            AddButton("ビューを奥に表示", editFrame.ToBackButtonEnabled, (s, e) => ToBackButtonClick?.Invoke(this, e));
            AddButton("外枠を揃える", editFrame.EnabledFrameAlignment, (s, e) => FrameAlignmentButtonClick?.Invoke(this, e));
            AddButton("位置揃え", edit.EnabledViewAlignment, (s, e) => ViewAlignmentClick?.Invoke(this, e));
            AddButton("固定スケール", edit.EnabledViewScale, (s, e) => ViewScaleClick?.Invoke(this, e));
            AddButton("ビューフィット", edit.EnabledViewFit, (s, e) => ViewFitClick?.Invoke(this, e));
            AddButton("ビュー削除", true, (s, e) => ViewDeleteClick?.Invoke(this, e));
            AddButton("ビューコピー", true, (s, e) => ViewCopyClick?.Invoke(this, e));

            if (select != null)
            {
                AddSelectMode("選択", ViewportResizeSelectPanel.ViewportSelectModeType.Select);
                AddSelectMode("追加", ViewportResizeSelectPanel.ViewportSelectModeType.Append);
                AddSelectMode("解除", ViewportResizeSelectPanel.ViewportSelectModeType.Cancel);
            }
            this.ResumeLayout(true);
        }

        private void AddButton(string text, bool enabled, EventHandler click)
        {
            var button = new Button();
            button.Text = text;
            button.AutoSize = true;
            button.Enabled = enabled;
            button.Click += click;
            this.flowPanel.Controls.Add(button);
        }

        private void AddSelectMode(string text, ViewportResizeSelectPanel.ViewportSelectModeType mode)
        {
            var radio = new RadioButton();
            radio.Text = text;
            radio.AutoSize = true;
            radio.Checked = this.panelSelect.ViewportSelectMode == mode;
            radio.CheckedChanged += (s, e) =>
            {
                if (!radio.Checked) { return; }
                this.panelSelect.ViewportSelectMode = mode;
                ViewportSelectModeChenged?.Invoke(this, e);
            };
            this.flowPanel.Controls.Add(radio);
        }
    }
}
