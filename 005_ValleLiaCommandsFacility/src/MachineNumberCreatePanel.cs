/*
 * A WinForms user control for choosing a mark shape from five image buttons and entering up to
 * three text lines, an attachment value and size values for each shape. The values are exposed
 * through properties. Choosing a shape shows only that shape's size boxes. Every text, shape or
 * radio change raises PanelChanged. The shape index and the sizes are loaded from and saved to the
 * settings provider passed to the constructor, while the texts, the attachment text and the attach
 * mode go through Parameters. AcquireParameters brings controls and visibility in line with the
 * stored values, and UpdateParameters writes them back under the same keys.
 */
using static ValleLia.Application;
using ValleLia.Entities.Architecture;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using System;
using System.Linq;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Summary description for MachineNumberCreatePanel.
    /// </summary>
    public class MachineNumberCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel, IMoveFocusByEnterKey, IReflectableChildPanel
    {
        /// <summary>
        /// Its selected index, 0 to 4, follows the order of ItemImageKeyArray and is turned into a
        /// MarkTypes value by MarkType.
        /// </summary>
        private FlatComboBox comboBoxMarkType;
        private ComboBoxWithHeadline comboBoxAttach;
        private TextBoxWithHeadline comboBoxText2;
        private TextBoxWithHeadline comboBoxText3;
        private TextBoxWithHeadline comboBoxText1;
        private System.Windows.Forms.RadioButton radioButtonAttachNum;
        private System.Windows.Forms.RadioButton radioButtonAttachText;
        private ComboBoxWithHeadline comboBoxDiameterCircle;
        private ComboBoxWithHeadline comboBoxHeightEllipse;
        private ComboBoxWithHeadline comboBoxWidthEllipse;
        private ComboBoxWithHeadline comboBoxHeightCapsule;
        private ComboBoxWithHeadline comboBoxWidthCapsule;
        private ComboBoxWithHeadline comboBoxWidthCube;
        private ComboBoxWithHeadline comboBoxHeightCube;
        private ComboBoxWithHeadline comboBoxDiameterHexagonal;
        private System.Windows.Forms.Label labelDiameterHexagonal;
        private System.Windows.Forms.Label labelDiameterCircle;
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Holds the shape index and the eight size values; texts and attach mode are not kept
        /// here.
        /// </summary>
        private Tools.SettingsProvider databaseSetting;

        /// <summary>
        /// Builds the controls, then fills the dropdown lists; the settings provider is stored but
        /// not read until AcquireParameters runs.
        /// </summary>
        public MachineNumberCreatePanel(Tools.SettingsProvider settings)
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            this.Text = "機器番号";

            // Each of the eight size boxes gets the same 25 integer items, 6 through 30.
            for (int i = 6; i <= 30; i++)
            {
                comboBoxDiameterCircle.Items.Add(i);
                comboBoxHeightEllipse.Items.Add(i);
                comboBoxWidthEllipse.Items.Add(i);
                comboBoxHeightCapsule.Items.Add(i);
                comboBoxWidthCapsule.Items.Add(i);
                comboBoxWidthCube.Items.Add(i);
                comboBoxHeightCube.Items.Add(i);
                comboBoxDiameterHexagonal.Items.Add(i);
            }

            // The attach box offers 1 through 10, which read as a count when the number mode
            // prefixes them with "×".
            for (int i = 1; i <= 10; i++)
            {
                comboBoxAttach.Items.Add(i);
            }

            // Not checked for null, and AcquireParameters and UpdateParameters dereference it.
            databaseSetting = settings;
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; child controls are disposed by the
            // base class through the Controls collection.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MachineNumberCreatePanel));
            comboBoxAttach = new ComboBoxWithHeadline();
            comboBoxText2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            comboBoxText3 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            comboBoxText1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            comboBoxMarkType = new FlatComboBox();
            comboBoxDiameterCircle = new ComboBoxWithHeadline();
            comboBoxWidthEllipse = new ComboBoxWithHeadline();
            comboBoxHeightEllipse = new ComboBoxWithHeadline();
            radioButtonAttachNum = new System.Windows.Forms.RadioButton();
            radioButtonAttachText = new System.Windows.Forms.RadioButton();
            comboBoxWidthCapsule = new ComboBoxWithHeadline();
            comboBoxHeightCapsule = new ComboBoxWithHeadline();
            comboBoxWidthCube = new ComboBoxWithHeadline();
            comboBoxHeightCube = new ComboBoxWithHeadline();
            comboBoxDiameterHexagonal = new ComboBoxWithHeadline();
            labelDiameterHexagonal = new System.Windows.Forms.Label();
            labelDiameterCircle = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // comboBoxAttach
            // 
            resources.ApplyResources(comboBoxAttach, "comboBoxAttach");
            comboBoxAttach.Name = "comboBoxAttach";
            comboBoxAttach.Style = ValleLia.Forms.Controls.ValueBoxStyle.Spin;
            comboBoxAttach.TextChanged += new System.EventHandler(comboBox_TextChanged);
            // 
            // comboBoxText2
            // 
            resources.ApplyResources(comboBoxText2, "comboBoxText2");
            comboBoxText2.Name = "comboBoxText2";
            comboBoxText2.TextChanged += new System.EventHandler(comboBox_TextChanged);
            // 
            // comboBoxText3
            // 
            resources.ApplyResources(comboBoxText3, "comboBoxText3");
            comboBoxText3.Name = "comboBoxText3";
            comboBoxText3.TextChanged += new System.EventHandler(comboBox_TextChanged);
            // 
            // comboBoxText1
            // 
            resources.ApplyResources(comboBoxText1, "comboBoxText1");
            comboBoxText1.Name = "comboBoxText1";
            comboBoxText1.TextChanged += new System.EventHandler(comboBox_TextChanged);
            // 
            // comboBoxMarkType
            // 
            resources.ApplyResources(comboBoxMarkType, "comboBoxMarkType");
            comboBoxMarkType.ButtonBreakCount = 5;
            comboBoxMarkType.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.ImageButton;
            comboBoxMarkType.FlatStyle = false;
            comboBoxMarkType.ItemImageKeyArray = new string[] { "Cmd.Facility.MachineNumberCreatePanel.Circle", "Cmd.Facility.MachineNumberCreatePanel.Ellipse", "Cmd.Facility.MachineNumberCreatePanel.Capsule", "Cmd.Facility.MachineNumberCreatePanel.Polygon4", "Cmd.Facility.MachineNumberCreatePanel.Polygon6" };
            comboBoxMarkType.ItemWidth = 70;
            comboBoxMarkType.Name = "comboBoxMarkType";
            comboBoxMarkType.Selected = 0;
            comboBoxMarkType.ShowImage = true;
            comboBoxMarkType.SelectedChanged += new System.EventHandler(comboBoxMarkType_SelectedChanged);
            // 
            // comboBoxDiameterCircle
            // 
            resources.ApplyResources(comboBoxDiameterCircle, "comboBoxDiameterCircle");
            comboBoxDiameterCircle.Name = "comboBoxDiameterCircle";
            comboBoxDiameterCircle.Style = ValleLia.Forms.Controls.ValueBoxStyle.Spin;
            comboBoxDiameterCircle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            comboBoxDiameterCircle.TextChanged += new System.EventHandler(comboBox_TextChanged);
            // 
            // comboBoxWidthEllipse
            // 
            resources.ApplyResources(comboBoxWidthEllipse, "comboBoxWidthEllipse");
            comboBoxWidthEllipse.Name = "comboBoxWidthEllipse";
            comboBoxWidthEllipse.Style = ValleLia.Forms.Controls.ValueBoxStyle.Spin;
            comboBoxWidthEllipse.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            comboBoxWidthEllipse.TextChanged += new System.EventHandler(comboBox_TextChanged);
            // 
            // comboBoxHeightEllipse
            // 
            resources.ApplyResources(comboBoxHeightEllipse, "comboBoxHeightEllipse");
            comboBoxHeightEllipse.Name = "comboBoxHeightEllipse";
            comboBoxHeightEllipse.Style = ValleLia.Forms.Controls.ValueBoxStyle.Spin;
            comboBoxHeightEllipse.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            comboBoxHeightEllipse.TextChanged += new System.EventHandler(comboBox_TextChanged);
            // 
            // radioButtonAttachNum
            // 
            resources.ApplyResources(radioButtonAttachNum, "radioButtonAttachNum");
            radioButtonAttachNum.Name = "radioButtonAttachNum";
            radioButtonAttachNum.TabStop = true;
            radioButtonAttachNum.UseVisualStyleBackColor = true;
            radioButtonAttachNum.CheckedChanged += new System.EventHandler(radioButtonAttach_CheckedChanged);
            // 
            // radioButtonAttachText
            // 
            resources.ApplyResources(radioButtonAttachText, "radioButtonAttachText");
            radioButtonAttachText.Name = "radioButtonAttachText";
            radioButtonAttachText.TabStop = true;
            radioButtonAttachText.UseVisualStyleBackColor = true;
            radioButtonAttachText.CheckedChanged += new System.EventHandler(radioButtonAttach_CheckedChanged);
            // 
            // comboBoxWidthCapsule
            // 
            resources.ApplyResources(comboBoxWidthCapsule, "comboBoxWidthCapsule");
            comboBoxWidthCapsule.Name = "comboBoxWidthCapsule";
            comboBoxWidthCapsule.Style = ValleLia.Forms.Controls.ValueBoxStyle.Spin;
            comboBoxWidthCapsule.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            comboBoxWidthCapsule.TextChanged += new System.EventHandler(comboBox_TextChanged);
            // 
            // comboBoxHeightCapsule
            // 
            resources.ApplyResources(comboBoxHeightCapsule, "comboBoxHeightCapsule");
            comboBoxHeightCapsule.Name = "comboBoxHeightCapsule";
            comboBoxHeightCapsule.Style = ValleLia.Forms.Controls.ValueBoxStyle.Spin;
            comboBoxHeightCapsule.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            comboBoxHeightCapsule.TextChanged += new System.EventHandler(comboBox_TextChanged);
            // 
            // comboBoxWidthCube
            // 
            resources.ApplyResources(comboBoxWidthCube, "comboBoxWidthCube");
            comboBoxWidthCube.Name = "comboBoxWidthCube";
            comboBoxWidthCube.Style = ValleLia.Forms.Controls.ValueBoxStyle.Spin;
            comboBoxWidthCube.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            comboBoxWidthCube.TextChanged += new System.EventHandler(comboBox_TextChanged);
            // 
            // comboBoxHeightCube
            // 
            resources.ApplyResources(comboBoxHeightCube, "comboBoxHeightCube");
            comboBoxHeightCube.Name = "comboBoxHeightCube";
            comboBoxHeightCube.Style = ValleLia.Forms.Controls.ValueBoxStyle.Spin;
            comboBoxHeightCube.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            comboBoxHeightCube.TextChanged += new System.EventHandler(comboBox_TextChanged);
            // 
            // comboBoxDiameterHexagonal
            // 
            resources.ApplyResources(comboBoxDiameterHexagonal, "comboBoxDiameterHexagonal");
            comboBoxDiameterHexagonal.Name = "comboBoxDiameterHexagonal";
            comboBoxDiameterHexagonal.Style = ValleLia.Forms.Controls.ValueBoxStyle.Spin;
            comboBoxDiameterHexagonal.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            comboBoxDiameterHexagonal.TextChanged += new System.EventHandler(comboBox_TextChanged);
            // 
            // labelDiameterHexagonal
            // 
            resources.ApplyResources(labelDiameterHexagonal, "labelDiameterHexagonal");
            labelDiameterHexagonal.Name = "labelDiameterHexagonal";
            // 
            // labelDiameterCircle
            // 
            resources.ApplyResources(labelDiameterCircle, "labelDiameterCircle");
            labelDiameterCircle.Name = "labelDiameterCircle";
            // 
            // MachineNumberCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(labelDiameterCircle);
            Controls.Add(labelDiameterHexagonal);
            Controls.Add(radioButtonAttachText);
            Controls.Add(radioButtonAttachNum);
            Controls.Add(comboBoxText3);
            Controls.Add(comboBoxText1);
            Controls.Add(comboBoxText2);
            Controls.Add(comboBoxAttach);
            Controls.Add(comboBoxMarkType);
            Controls.Add(comboBoxHeightCube);
            Controls.Add(comboBoxHeightCapsule);
            Controls.Add(comboBoxHeightEllipse);
            Controls.Add(comboBoxWidthCube);
            Controls.Add(comboBoxWidthCapsule);
            Controls.Add(comboBoxWidthEllipse);
            Controls.Add(comboBoxDiameterHexagonal);
            Controls.Add(comboBoxDiameterCircle);
            Name = "MachineNumberCreatePanel";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        /// <summary>
        /// The member order matches the image keys of comboBoxMarkType, so Cube sits at index 3 and
        /// Hexagonal at index 4.
        /// </summary>
        public enum MarkTypes
        {
            Circle,
            Ellipse,
            Capsule,
            Cube,
            Hexagonal
        }
        /// <summary>
        /// Indexes 1 to 4 map to their shapes; 0 and any other value, such as -1, fall to Circle.
        /// </summary>
        public MarkTypes MarkType
        {
            get
            {
                switch (comboBoxMarkType.Selected)
                {
                    case 1:
                        return MarkTypes.Ellipse;

                    case 2:
                        return MarkTypes.Capsule;

                    case 3:
                        return MarkTypes.Cube;

                    case 4:
                        return MarkTypes.Hexagonal;

                    default:
                        return MarkTypes.Circle;
                }
            }
        }
        /// <summary>
        /// The highest non-empty line decides, so Text1 and Text2 empty with Text3 "A" still gives
        /// 3. All three empty gives 1, the same as Text1 alone.
        /// </summary>
        public int LineCount
        {
            get
            {
                int lineCount = 1;
                if (!string.IsNullOrEmpty(LineText3))
                {
                    lineCount = 3;
                }
                else if (!string.IsNullOrEmpty(LineText2))
                {
                    lineCount = 2;
                }
                else if (!string.IsNullOrEmpty(LineText1))
                {
                    lineCount = 1;
                }
                return lineCount;
            }
        }
        public string LineText1
        {
            get => comboBoxText1.Text;
            set => comboBoxText1.Text = value;
        }
        public string LineText2
        {
            get => comboBoxText2.Text;
            set => comboBoxText2.Text = value;
        }
        public string LineText3
        {
            get => comboBoxText3.Text;
            set => comboBoxText3.Text = value;
        }
        /// <summary>
        /// Empty input gives "" in either mode. In text mode the entry is returned as typed. In
        /// number mode it gets a "×" prefix, so "3" becomes "×3".
        /// </summary>
        public string AttachText
        {
            get
            {
                if (string.IsNullOrEmpty(comboBoxAttach.Text))
                {
                    return "";
                }
                else
                {
                    if (IsAttachText)
                    {
                        return comboBoxAttach.Text;
                    }
                    else
                    {
                        return "×" + comboBoxAttach.Text;
                    }
                }
            }
        }
        /// <summary>
        /// The raw entry without the "×" prefix, so a caller can store and restore it unchanged.
        /// </summary>
        public string AttachTextOrigin
        {
            get => comboBoxAttach.Text;
            set => comboBoxAttach.Text = value;
        }
        /// <summary>
        /// Only Circle and Hexagonal have a diameter box; every other shape falls back to the
        /// circle box's value.
        /// </summary>
        public double MarkDiameter
        {
            get
            {
                switch (MarkType)
                {
                    case MarkTypes.Circle:
                        return comboBoxDiameterCircle.ValueDouble;
                    case MarkTypes.Hexagonal:
                        return comboBoxDiameterHexagonal.ValueDouble;
                    default:
                        return comboBoxDiameterCircle.ValueDouble;
                }
            }
        }
        /// <summary>
        /// Circle and Hexagonal have no width box, so they return the ellipse width.
        /// </summary>
        public double MarkWidth
        {
            get
            {
                switch (MarkType)
                {
                    case MarkTypes.Ellipse:
                        return comboBoxWidthEllipse.ValueDouble;
                    case MarkTypes.Capsule:
                        return comboBoxWidthCapsule.ValueDouble;
                    case MarkTypes.Cube:
                        return comboBoxWidthCube.ValueDouble;
                    default:
                        return comboBoxWidthEllipse.ValueDouble;
                }
            }
        }
        /// <summary>
        /// As with MarkWidth, Circle and Hexagonal fall back to the ellipse height.
        /// </summary>
        public double MarkHeight
        {
            get
            {
                switch (MarkType)
                {
                    case MarkTypes.Ellipse:
                        return comboBoxHeightEllipse.ValueDouble;
                    case MarkTypes.Capsule:
                        return comboBoxHeightCapsule.ValueDouble;
                    case MarkTypes.Cube:
                        return comboBoxHeightCube.ValueDouble;
                    default:
                        return comboBoxHeightEllipse.ValueDouble;
                }
            }
        }
        /// <summary>
        /// The setter sets both buttons so exactly one stays checked. Each button that changes
        /// state raises CheckedChanged and with it PanelChanged.
        /// </summary>
        public bool IsAttachText
        {
            get => radioButtonAttachText.Checked;
            set
            {
                radioButtonAttachText.Checked = value;
                radioButtonAttachNum.Checked = !value;
            }
        }
        /// <summary>
        /// The raw index stored under the MarkType key, unlike MarkType, which maps it to the enum.
        /// </summary>
        public int MarkTypeIndex
        {
            get => comboBoxMarkType.Selected;
            set => comboBoxMarkType.Selected = value;
        }
        /// <summary>
        /// This and the other per-shape accessors read and write their own box whatever shape is
        /// selected, so all sizes survive a shape switch.
        /// </summary>
        public double MarkDiameterCircle
        {
            get => comboBoxDiameterCircle.ValueDouble;
            set => comboBoxDiameterCircle.ValueDouble = value;
        }
        public double MarkDiameterHexagonal
        {
            get => comboBoxDiameterHexagonal.ValueDouble;
            set => comboBoxDiameterHexagonal.ValueDouble = value;
        }
        public double MarkWidthEllipse
        {
            get => comboBoxWidthEllipse.ValueDouble;
            set => comboBoxWidthEllipse.ValueDouble = value;
        }
        public double MarkWidthCapsule
        {
            get => comboBoxWidthCapsule.ValueDouble;
            set => comboBoxWidthCapsule.ValueDouble = value;
        }
        public double MarkWidthCube
        {
            get => comboBoxWidthCube.ValueDouble;
            set => comboBoxWidthCube.ValueDouble = value;
        }
        public double MarkHeightEllipse
        {
            get => comboBoxHeightEllipse.ValueDouble;
            set => comboBoxHeightEllipse.ValueDouble = value;
        }
        public double MarkHeightCapsule
        {
            get => comboBoxHeightCapsule.ValueDouble;
            set => comboBoxHeightCapsule.ValueDouble = value;
        }
        public double MarkHeightCube
        {
            get => comboBoxHeightCube.ValueDouble;
            set => comboBoxHeightCube.ValueDouble = value;
        }

        /// <summary>
        /// Raised with null EventArgs after any edit, shape change or attach mode change.
        /// </summary>
        public event EventHandler PanelChanged;

        /// <summary>
        /// Loads the shape index first, then the texts unless reflecting, then the sizes, with 10
        /// as the default for diameters and heights and 20 for widths, then the attach mode.
        /// </summary>
        private void AcquireParameters(bool reflectDocSetting)
        {
            comboBoxMarkType.Selected = databaseSetting.GetInt32("CmdPanel.Facility.MachineNumberCreatePanel.MarkType", 0);

            // When reflecting, what the user typed and the attach mode are kept, and only
            // provider-backed values reload.
            if (!reflectDocSetting)
            {
                comboBoxText1.Text = Parameters.GetString("CmdPanel.Facility.MachineNumberCreatePanel.Text1", "");
                comboBoxText2.Text = Parameters.GetString("CmdPanel.Facility.MachineNumberCreatePanel.Text2", "");
                comboBoxText3.Text = Parameters.GetString("CmdPanel.Facility.MachineNumberCreatePanel.Text3", "");
                comboBoxAttach.Text = Parameters.GetString("CmdPanel.Facility.MachineNumberCreatePanel.AttachText", "");
            }
            comboBoxDiameterCircle.ValueDouble = databaseSetting.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.CircleDiameter", 10);
            comboBoxDiameterHexagonal.ValueDouble = databaseSetting.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.HexagonalDiameter", 10);
            comboBoxHeightEllipse.ValueDouble = databaseSetting.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.EllipseHeight", 10);
            comboBoxHeightCapsule.ValueDouble = databaseSetting.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.CapsuleHeight", 10);
            comboBoxHeightCube.ValueDouble = databaseSetting.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.CubeHeight", 10);
            comboBoxWidthEllipse.ValueDouble = databaseSetting.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.EllipseWidth", 20);
            comboBoxWidthCapsule.ValueDouble = databaseSetting.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.CapsuleWidth", 20);
            comboBoxWidthCube.ValueDouble = databaseSetting.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.CubeWidth", 20);
            if (!reflectDocSetting)
            {
                // With nothing stored, the number mode is chosen, so AttachText adds the "×"
                // prefix.
                radioButtonAttachNum.Checked = Parameters.GetBoolean("CmdPanel.Facility.MachineNumberCreatePanel.AttachNum", true);
                radioButtonAttachText.Checked = !radioButtonAttachNum.Checked;
            }
            // Called directly at the end so that visibility follows the loaded shape, and one
            // PanelChanged is raised once every value is in place.
            comboBoxMarkType_SelectedChanged(null, null);
        }

        /// <summary>
        /// Full load, including the texts and attach mode held in Parameters.
        /// </summary>
        public virtual void AcquireParameters()
        {
            AcquireParameters(false);
        }

        /// <summary>
        /// Writes each control to the store it is read from in AcquireParameters. All eight sizes
        /// are saved whatever shape is selected.
        /// </summary>
        public virtual void UpdateParameters()
        {
            databaseSetting.set_Int32("CmdPanel.Facility.MachineNumberCreatePanel.MarkType", comboBoxMarkType.Selected);
            Parameters.set_String("CmdPanel.Facility.MachineNumberCreatePanel.Text1", comboBoxText1.Text);
            Parameters.set_String("CmdPanel.Facility.MachineNumberCreatePanel.Text2", comboBoxText2.Text);
            Parameters.set_String("CmdPanel.Facility.MachineNumberCreatePanel.Text3", comboBoxText3.Text);
            Parameters.set_String("CmdPanel.Facility.MachineNumberCreatePanel.AttachText", comboBoxAttach.Text);
            databaseSetting.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.CircleDiameter", comboBoxDiameterCircle.ValueDouble);
            databaseSetting.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.EllipseHeight", comboBoxHeightEllipse.ValueDouble);
            databaseSetting.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.EllipseWidth", comboBoxWidthEllipse.ValueDouble);
            databaseSetting.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.CapsuleHeight", comboBoxHeightCapsule.ValueDouble);
            databaseSetting.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.CapsuleWidth", comboBoxWidthCapsule.ValueDouble);
            databaseSetting.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.CubeWidth", comboBoxWidthCube.ValueDouble);
            databaseSetting.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.CubeHeight", comboBoxHeightCube.ValueDouble);
            databaseSetting.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.HexagonalDiameter", comboBoxDiameterHexagonal.ValueDouble);
            Parameters.set_Boolean("CmdPanel.Facility.MachineNumberCreatePanel.AttachNum", radioButtonAttachNum.Checked);
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(comboBoxWidthCube, 0);
            list.Add(comboBoxHeightCube, 0);
            list.Add(comboBoxWidthEllipse, 1);
            list.Add(comboBoxHeightEllipse, 1);
            list.Add(comboBoxWidthCapsule, 2);
            list.Add(comboBoxHeightCapsule, 2);
            list.Add(comboBoxText1, 3);
            list.Add(comboBoxText2, 3);
            list.Add(comboBoxText3, 3);
        }

        /// <summary>
        /// Reloads only when the given ID is in the checked set, and passes true so the texts and
        /// attach mode stay as they are.
        /// </summary>
        public virtual void ReflectParameters(Tools.StringCollection checkedIDs)
        {
            if (checkedIDs.Contains("Commands.Facility.MachineNumberLinkedCreateDrawingInitialPanel"))
            {
                AcquireParameters(true);
            }
        }

        /// <summary>
        /// Each line compares against MarkType, so only the selected shape's boxes show. Only
        /// Circle and Hexagonal have labels to toggle.
        /// </summary>
        private void comboBoxMarkType_SelectedChanged(object sender, EventArgs e)
        {
            comboBoxDiameterCircle.Visible = MarkType == MarkTypes.Circle;
            labelDiameterCircle.Visible = MarkType == MarkTypes.Circle;
            comboBoxHeightEllipse.Visible = MarkType == MarkTypes.Ellipse;
            comboBoxWidthEllipse.Visible = MarkType == MarkTypes.Ellipse;
            comboBoxHeightCapsule.Visible = MarkType == MarkTypes.Capsule;
            comboBoxWidthCapsule.Visible = MarkType == MarkTypes.Capsule;
            comboBoxWidthCube.Visible = MarkType == MarkTypes.Cube;
            comboBoxHeightCube.Visible = MarkType == MarkTypes.Cube;
            labelDiameterHexagonal.Visible = MarkType == MarkTypes.Hexagonal;
            comboBoxDiameterHexagonal.Visible = MarkType == MarkTypes.Hexagonal;

            PanelChanged?.Invoke(this, null);
        }
        /// <summary>
        /// Shared by the eight size boxes, the three text boxes and the attach box, so any typed
        /// change is reported.
        /// </summary>
        private void comboBox_TextChanged(object sender, EventArgs e)
        {
            PanelChanged?.Invoke(this, null);
        }
        /// <summary>
        /// Shared by both radio buttons; switching mode can raise PanelChanged once for the button
        /// that unchecks and once for the one that checks.
        /// </summary>
        private void radioButtonAttach_CheckedChanged(object sender, EventArgs e)
        {
            PanelChanged?.Invoke(this, null);
        }
    }
}
