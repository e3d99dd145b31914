/*
 * Builds a fixed-size WinForms dialog in code and exposes each control's state as a property, so
 * the calling command fills in the file facts and defaults, shows the dialog, then reads the
 * choices back. The file facts are kept in fields and merged into two labels by ShowInfo whenever
 * any of them is set. Three radio buttons pick the destination, and the view-name box and scale
 * box are enabled only while their choice applies. Picking the origin is left to the caller
 * through the OriginClick event, and the Origin setter refreshes its label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using LayerComparer = ValleLia.Drawing.LayerComparer;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.JWWdirect
{
    /// <summary>
    /// The settings of a JWW import: the file's facts (name, size, paper, scale, version, layers),
    /// where the drawing goes (the paper of the layout, a new layout, or a view by name), the scale
    /// and origin, and how colours, solids and polylines are taken.
    /// </summary>
    public class ImportSettingsDialog : Form
    {
        /// <summary>
        /// All controls are created here and placed by absolute bounds in the constructor; the
        /// check boxes join Controls in AddCheck, the rest in one AddRange call.
        /// </summary>
        private readonly Label labelFile = new Label();
        private readonly Label labelInfo = new Label();
        private readonly Label labelLayerFolder = new Label();
        private readonly ListBox listLayers = new ListBox();
        private readonly RadioButton radioSurface = new RadioButton();
        private readonly RadioButton radioPlane = new RadioButton();
        private readonly RadioButton radioAll = new RadioButton();
        private readonly ComboBox comboViewName = new ComboBox();
        private readonly CheckBox checkScale = new CheckBox();
        private readonly ComboBox comboScale = new ComboBox();
        private readonly Label labelOrigin = new Label();
        private readonly Button buttonOrigin = new Button();
        private readonly CheckBox checkCreateNewLayout = new CheckBox();
        private readonly CheckBox checkLayerOn = new CheckBox();
        private readonly CheckBox checkViewFit = new CheckBox();
        private readonly CheckBox checkColorByLayer = new CheckBox();
        private readonly CheckBox checkColorByPrint = new CheckBox();
        private readonly CheckBox checkPaintSolid = new CheckBox();
        private readonly CheckBox checkUsePolyline = new CheckBox();
        private readonly CheckBox checkSimplifyPolyline = new CheckBox();
        private readonly CheckBox checkComposition = new CheckBox();
        /// <summary>
        /// Kept in a field because no control holds it; only the Origin setter updates the label.
        /// </summary>
        private Point origin;
        /// <summary>
        /// Never null once set through ImportLayers, which swaps a null for an empty dictionary.
        /// </summary>
        private Dictionary<string, string> importLayers = new Dictionary<string, string>();
        /// <summary>
        /// Raw facts kept so ShowInfo can rebuild both labels when any one changes; paperSize
        /// already holds the formatted text.
        /// </summary>
        private string fileName, fileSize, paperSize, jwwScale, fileVersion;

        public string FileLastName;
        public Colors Colors;
        public LayerComparer Comparer;

        /// <summary>Raised by the origin button; the command hides the dialog and lets the user pick.</summary>
        public event EventHandler OriginClick;

        public ImportSettingsDialog()
        {
            Text = "JWW読み込み";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // The client area is fixed at 460×600, and every bound below is in absolute pixels
            // inside it.
            ClientSize = new Size(460, 600);

            labelFile.SetBounds(12, 12, 436, 20);
            labelInfo.SetBounds(12, 34, 436, 20);
            labelLayerFolder.SetBounds(12, 56, 436, 20);
            listLayers.SetBounds(12, 80, 436, 120);

            radioSurface.Text = "用紙に読み込む";
            radioSurface.SetBounds(12, 208, 140, 22);
            radioPlane.Text = "ビューに読み込む";
            radioPlane.SetBounds(156, 208, 140, 22);
            radioAll.Text = "すべてのビュー";
            radioAll.SetBounds(300, 208, 140, 22);
            // The three radio buttons share the form as container, so WinForms keeps only one
            // checked; this handler also fires when the paper button is unchecked by choosing
            // another, which enables the view-name box.
            radioSurface.CheckedChanged += delegate { SetViewNameBox(radioSurface.Checked); };
            // DropDownList limits the choice to the names given in SetViewNames.
            comboViewName.DropDownStyle = ComboBoxStyle.DropDownList;
            comboViewName.SetBounds(156, 234, 200, 20);

            checkScale.Text = "縮尺を指定 1/";
            checkScale.SetBounds(12, 262, 140, 22);
            // The scale box is enabled only while the scale check is on.
            checkScale.CheckedChanged += delegate { SetScaleComBox(checkScale.Checked); };
            comboScale.SetBounds(156, 262, 100, 20);
            // Preset denominators; the box keeps the default DropDown style, so other numbers can
            // be typed and Scale parses them.
            foreach (string s in new[] { "1", "2", "5", "10", "20", "30", "50", "100", "200", "500" })
                comboScale.Items.Add(s);

            labelOrigin.SetBounds(12, 292, 300, 20);
            buttonOrigin.Text = "基準点…";
            buttonOrigin.SetBounds(340, 288, 108, 24);
            // Nothing happens if no handler is attached.
            buttonOrigin.Click += delegate { if (OriginClick != null) OriginClick(this, EventArgs.Empty); };

            AddCheck(checkCreateNewLayout, "新しいレイアウトを作る", 320);
            AddCheck(checkLayerOn, "読み込んだレイヤを表示する", 344);
            AddCheck(checkViewFit, "読み込み後に全体表示", 368);
            AddCheck(checkColorByLayer, "色をレイヤの色にする", 392);
            AddCheck(checkColorByPrint, "印刷色で読み込む", 416);
            AddCheck(checkPaintSolid, "ソリッドを塗りつぶしで読み込む", 440);
            AddCheck(checkUsePolyline, "つながった線をポリラインにする", 464);
            AddCheck(checkSimplifyPolyline, "ポリラインの頂点を減らす", 488);
            AddCheck(checkComposition, "読み込んだ図形をグループにする", 512);

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(292, 564, 75, 24);
            Button cancel = new Button();
            cancel.Text = "キャンセル";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(373, 564, 75, 24);
            // Enter and Esc press OK and Cancel, and their DialogResult closes the dialog when it
            // is shown modally.
            AcceptButton = ok;
            CancelButton = cancel;

            Controls.AddRange(new Control[] { labelFile, labelInfo, labelLayerFolder, listLayers, radioSurface, radioPlane, radioAll,
                comboViewName, checkScale, comboScale, labelOrigin, buttonOrigin, ok, cancel });
            // Setting the defaults through the properties also brings the view-name box and origin
            // label in line with them.
            SurfaceView = true;
            Scale = 1;
            Origin = Point.Empty;
        }

        private void AddCheck(CheckBox check, string text, int top)
        {
            check.Text = text;
            check.SetBounds(12, top, 400, 22);
            Controls.Add(check);
        }

        private void ShowInfo()
        {
            labelFile.Text = fileName;
            // Facts not yet set format as empty, e.g. with only PaperSize 3 set the line reads "
            // 用紙 A3  縮尺   ".
            labelInfo.Text = String.Format("{0}  用紙 {1}  縮尺 {2}  {3}", fileSize, paperSize, jwwScale, fileVersion);
        }

        /// <summary>
        /// These properties are write-only; each setter stores its part and rewrites the labels.
        /// </summary>
        public string FileName
        {
            set { fileName = value; ShowInfo(); }
        }

        public string FileSize
        {
            set { fileSize = value; ShowInfo(); }
        }

        /// <summary>The JWW paper size number (0 to 4 for A0 to A4).</summary>
        public int PaperSize
        {
            // Any other number, e.g. -1 or 7, is shown as the bare number.
            set { paperSize = value >= 0 && value <= 4 ? "A" + value : value.ToString(); ShowInfo(); }
        }

        public string JwwScale
        {
            set { jwwScale = value; ShowInfo(); }
        }

        public string FileVersion
        {
            set { fileVersion = value; ShowInfo(); }
        }

        public string LayerFolder
        {
            set { labelLayerFolder.Text = value; }
        }

        /// <summary>The file's layers: JWW name, and the name they are read under.</summary>
        public Dictionary<string, string> ImportLayers
        {
            // Returns the stored dictionary itself, not a copy.
            get { return importLayers; }
            set
            {
                importLayers = value ?? new Dictionary<string, string>();
                // The list is rebuilt from scratch, one "JWW name  →  import name" line per pair
                // in the dictionary's order.
                listLayers.Items.Clear();
                foreach (KeyValuePair<string, string> pair in importLayers)
                    listLayers.Items.Add(pair.Key + "  →  " + pair.Value);
            }
        }

        /// <summary>Into the layout's paper.</summary>
        public bool SurfaceView
        {
            get { return radioSurface.Checked; }
            // Setting false only unchecks the paper button and enables the view box; no other
            // button gets checked.
            set { radioSurface.Checked = value; SetViewNameBox(value); }
        }

        /// <summary>Into the view ViewportName.</summary>
        public bool PlaneView
        {
            get { return radioPlane.Checked; }
            // Checking this unchecks the other two through the radio grouping, and radioSurface's
            // handler then enables the view box.
            set { radioPlane.Checked = value; }
        }

        public bool AllView
        {
            get { return radioAll.Checked; }
            set { radioAll.Checked = value; }
        }

        /// <summary>The view chosen for PlaneView.</summary>
        public string ViewportName
        {
            // Null when nothing is selected.
            get { return comboViewName.SelectedItem as string; }
        }

        public void SetViewNames(System.Collections.Specialized.StringCollection names, string defaultName)
        {
            comboViewName.Items.Clear();
            foreach (string name in names)
                comboViewName.Items.Add(name);
            // Selects defaultName if listed, else the first name, else nothing; e.g. names {A, B}
            // with default "C" selects A.
            int index = defaultName == null ? -1 : comboViewName.Items.IndexOf(defaultName);
            comboViewName.SelectedIndex = index >= 0 ? index : (comboViewName.Items.Count > 0 ? 0 : -1);
        }

        /// <summary>The view name box is for a view only, so it is off while the paper is chosen.</summary>
        public void SetViewNameBox(bool surfaceView)
        {
            comboViewName.Enabled = !surfaceView;
        }

        public void SetScaleComBox(bool checkScale)
        {
            comboScale.Enabled = checkScale;
        }

        public bool CheckScale
        {
            get { return checkScale.Checked; }
            set { checkScale.Checked = value; SetScaleComBox(value); }
        }

        /// <summary>The scale denominator given (1/Scale); an entry that is no positive number reads as 1.</summary>
        public double Scale
        {
            // Parses the text with the current culture; empty, non-numeric, zero or negative text
            // reads as 1, e.g. "0" or "abc" gives 1, while "1.5" gives 1.5 where the dot is the
            // decimal separator.
            get
            {
                double d;
                if (Double.TryParse(comboScale.Text, out d) && d > 0)
                    return d;
                return 1;
            }
            // Written with the current culture, so the getter parses it back the same way.
            set { comboScale.Text = value.ToString(); }
        }

        public Point Origin
        {
            get { return origin; }
            set
            {
                origin = value;
                // The label always shows the last value set here.
                labelOrigin.Text = String.Format("基準点 X={0} Y={1}", value.X, value.Y);
            }
        }

        public bool CreateNewLayout
        {
            get { return checkCreateNewLayout.Checked; }
            set { checkCreateNewLayout.Checked = value; }
        }

        public bool LayerOn
        {
            get { return checkLayerOn.Checked; }
            set { checkLayerOn.Checked = value; }
        }

        public bool ViewFit
        {
            get { return checkViewFit.Checked; }
            set { checkViewFit.Checked = value; }
        }

        public bool ColorByLayer
        {
            get { return checkColorByLayer.Checked; }
            set { checkColorByLayer.Checked = value; }
        }

        public bool ColorByPrint
        {
            get { return checkColorByPrint.Checked; }
            set { checkColorByPrint.Checked = value; }
        }

        public bool IsPaintSolid
        {
            get { return checkPaintSolid.Checked; }
            set { checkPaintSolid.Checked = value; }
        }

        public bool UsePolyline
        {
            get { return checkUsePolyline.Checked; }
            set { checkUsePolyline.Checked = value; }
        }

        public bool SimplifyPolyline
        {
            get { return checkSimplifyPolyline.Checked; }
            set { checkSimplifyPolyline.Checked = value; }
        }

        public bool Composition
        {
            get { return checkComposition.Checked; }
            set { checkComposition.Checked = value; }
        }
    }
}
