namespace ValleLia.Shading {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Application = ValleLia.Application;
    using Label = System.Windows.Forms.Label;

    /// <summary>
    /// The tool page of measuring in the markup: the measure itself is taken in the view (the
    /// shading document's measure items), so the page shows how to take it. It has no values to
    /// edit; ParameterChanged is there for the markup panel, which wires every page alike.
    /// </summary>
    public class ShadingMarkupSubMeasurePanel : UserControl, IMarkupSubPanel {
        private Label guideLabel;

        public ShadingMarkupSubMeasurePanel() {
            this.guideLabel = new Label {
                Location = new Point(4, 4),
                Size = new Size(220, 96),
                Text = "計測する面の点をクリックしてください。\r\n"
                    + "Space: 次の候補  BS: 戻る\r\n"
                    + "Enter: 確定  ESC: やり直し",
            };
            this.Controls.Add(this.guideLabel);
            Application.DpiHelper.SetupDefaultFont(this);
            this.Visible = false;
            this.Dock = DockStyle.Fill;
        }

        public event MarkupItemParameterChangedEventHandler ParameterChanged;

        public virtual void StartDrawingMode() {
            this.Visible = true;
        }

        public virtual void EndDrawingMode() {
            this.Visible = false;
        }

        public virtual void StartEditMode(MarkupItems markupItems) {
            this.Visible = true;
        }

        public virtual void EndEditMode() {
            this.Visible = false;
        }
    }
}
