/*
 * Edits viewport clip settings (two heights with their floors, which targets to cut, and display
 * options) and writes each user change into up to three settings objects passed to the
 * constructor. Any of these objects may be null; its controls are then not filled from it, and its
 * handlers do not write to it. The constructor stores the objects and enables each control group,
 * then InitParam copies the stored values into the controls. The skipEvent flag keeps those
 * programmatic updates from being written back. Height edits raise HeightParamChanged once
 * committed, and changes made in the detail drop-down raise SetParamChanged.
 */
namespace ValleLia.Commands.Drawing {
    using Forms;
    using System;

    public partial class ViewportClipSetContextPanel : System.Windows.Forms.UserControl, IMoveFocusByEnterKey {
        /// <summary>
        /// True while code, not the user, is setting control values; the change handlers check it
        /// so that filling the controls does not write back into the settings objects.
        /// </summary>
        private bool skipEvent;
        private bool editMode;
        private ViewportClipSetHeightPanel heightPanel;
        private ViewportClipSetTargetPanel targetPanel;
        private ViewportClipSetDispPanel setDispPanel;
        private ViewportClipSetTargetDetailDropDown detailDropDown;
        /// <summary>
        /// Last height value loaded or reported for each box. Validated compares against it, so
        /// leaving a box unchanged raises nothing: load 3.5, retype 3.5, no event; type 4,
        /// bakHeight1 becomes 4 and the event fires once.
        /// </summary>
        private double bakHeight1;
        private double bakHeight2;
        
        /// <summary>
        /// skipEvent is raised before InitParam runs, and InitParam clears it at its end, so only
        /// later user edits reach the handlers' write-back code.
        /// </summary>
        public ViewportClipSetContextPanel(ViewportClipSetHeightPanel heightPanel, ViewportClipSetTargetPanel targetPanel, ViewportClipSetDispPanel dispPanel, bool editMode, bool enabledHeight, bool enabledTarget, bool enabledDisp) {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            
            this.skipEvent = true;
            this.targetPanel = targetPanel;
            this.setDispPanel = dispPanel;
            this.heightPanel = heightPanel;
            this.editMode = editMode;
            this.panelHeight.Enabled = enabledHeight;
            this.panelTarget.Enabled = enabledTarget;
            this.panelDisp.Enabled = enabledDisp;
            this.InitParam();
        }

        public event EventHandler HeightParamChanged;
        /// <summary>
        /// Copies the delegate to a local first, so a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected void raise_HeightParamChanged(object value0, EventArgs value1) {
            EventHandler e = this.HeightParamChanged;
            if (e != null) {
                e(value0, value1);
            }
        }
        
        public event EventHandler SetParamChanged;
        protected void raise_SetParamChanged(object value0, EventArgs value1) {
            EventHandler e = this.SetParamChanged;
            if (e != null) {
                e(value0, value1);
            }
        }
        
        /// <summary>
        /// Puts both height boxes in group 0, in this order, so Enter moves from the first height
        /// to the second.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
            list.Add(this.textBoxWithUnitHeight1, 0);
            list.Add(this.textBoxWithUnitHeight2, 0);
        }

        /// <summary>
        /// Values go through Calc.Round with 2 before display. The backups are read back from the
        /// boxes after that, so a later Validated compares against what the box actually shows. The
        /// height panel is not written here.
        /// </summary>
        public void SetHeight(double height1, double height2) {
            this.skipEvent = true;
            this.textBoxWithUnitHeight1.ValueDouble = ValleLia.Math.Calc.Round(height1, 2);
            this.textBoxWithUnitHeight2.ValueDouble = ValleLia.Math.Calc.Round(height2, 2);
            this.bakHeight1 = this.textBoxWithUnitHeight1.ValueDouble;
            this.bakHeight2 = this.textBoxWithUnitHeight2.ValueDouble;
            this.skipEvent = false;
        }

        /// <summary>
        /// Runs on every change inside the open drop-down. It copies the three cut flags into
        /// targetPanel and raises SetParamChanged; with no target panel nothing happens.
        /// </summary>
        private void DropDownDetailChanged(object sender, EventArgs e) {
            if (this.targetPanel != null) {
                this.targetPanel.RouteCut = detailDropDown.RouteCut;
                this.targetPanel.SteelCut = detailDropDown.SteelCut;
                this.targetPanel.FrameCut = detailDropDown.FrameCut;
                this.raise_SetParamChanged(this, null);
            }
        }

        /// <summary>
        /// Copies the flags once more on close without raising an event, then drops the reference;
        /// each button click builds a fresh drop-down.
        /// </summary>
        private void DropDownClosed(object sender, EventArgs e) {
            if (this.targetPanel != null) {
                this.targetPanel.RouteCut = detailDropDown.RouteCut;
                this.targetPanel.SteelCut = detailDropDown.SteelCut;
                this.targetPanel.FrameCut = detailDropDown.FrameCut;
                detailDropDown = null;
            }
        }

        /// <summary>
        /// Both combo boxes get the same floor-name list. The selected indexes are applied only
        /// after the items are added, so that the indexes refer to existing entries.
        /// </summary>
        private void InitParam() {
            if (this.heightPanel != null) {
                this.textBoxWithUnitHeight1.ValueDouble = this.heightPanel.HeightValue1;
                this.textBoxWithUnitHeight2.ValueDouble = this.heightPanel.HeightValue2;
                this.bakHeight1 = this.textBoxWithUnitHeight1.ValueDouble;
                this.bakHeight2 = this.textBoxWithUnitHeight2.ValueDouble;

                this.flatComboBox1.Items.AddRange(this.heightPanel.FloorSetting.GetNamesArray());
                this.flatComboBox2.Items.AddRange(this.heightPanel.FloorSetting.GetNamesArray());

                this.flatComboBox1.Selected = this.heightPanel.SelectedFloor1;
                this.flatComboBox2.Selected = this.heightPanel.SelectedFloor2;
            }

            if (this.targetPanel != null) {
                this.targetCheckBox.Checked = this.targetPanel.TargetAll;
                this.targetExternalCheckBox.Checked = this.targetPanel.TargetExternal;
            }

            if (this.setDispPanel != null) {
                this.includeTopCheckBox.Checked = this.setDispPanel.ExcludeTop;
                this.includeBottomCheckBox.Checked = this.setDispPanel.ExcludeBottom;
                this.showHideAreaMarkCheckBox.Checked = this.setDispPanel.ShowHideAreaMark;
            }
            this.skipEvent = false;
        }

        /// <summary>
        /// An index outside the item range, such as -1 for no selection, stores an empty floor
        /// name. Afterwards the second combo's text is reset from heightPanel.FloorName2. With no
        /// height panel attached, the change is only reported through HeightParamChanged.
        /// </summary>
        private void FlatComboBox1_SelectedChanged(object sender, EventArgs e) {
            if (!this.skipEvent) {
                if (this.heightPanel != null) {
                    if ((this.flatComboBox1.Selected >= 0) && (this.flatComboBox1.Selected < this.flatComboBox1.Items.Count)) {
                        this.heightPanel.FloorName1 = this.flatComboBox1.Items[this.flatComboBox1.Selected].ToString();
                    } else {
                        this.heightPanel.FloorName1 = "";
                    }
                    this.flatComboBox2.SelectedText = this.heightPanel.FloorName2;
                } else {
                    raise_HeightParamChanged(this, null);
                }
            }
        }

        private void FlatComboBox2_SelectedChanged(object sender, EventArgs e) {
            if (!this.skipEvent) {
                if (this.heightPanel != null) {
                    if ((this.flatComboBox2.Selected >= 0) && (this.flatComboBox2.Selected < this.flatComboBox2.Items.Count)) {
                        this.heightPanel.FloorName2 = this.flatComboBox2.Items[this.flatComboBox2.Selected].ToString();
                    } else {
                        this.heightPanel.FloorName2 = "";
                    }
                } else {
                    raise_HeightParamChanged(this, null);
                }
            }
        }
        
        /// <summary>
        /// Writes the parsed value into the height panel on every text change, but does not raise
        /// an event; reporting waits for Validated.
        /// </summary>
        private void TextBoxWithUnitHeight1_TextChanged(object sender, EventArgs e) {
            if (!this.skipEvent && (this.heightPanel != null)) {
                this.heightPanel.HeightValue1 = this.textBoxWithUnitHeight1.ValueDouble;
            }
        }

        private void TextBoxWithUnitHeight2_TextChanged(object sender, EventArgs e) {
            if (!this.skipEvent && (this.heightPanel != null)) {
                this.heightPanel.HeightValue2 = this.textBoxWithUnitHeight2.ValueDouble;
            }
        }

        /// <summary>
        /// Raises HeightParamChanged only when the committed value differs from bakHeight1, then
        /// updates the backup so that the same value is not reported twice.
        /// </summary>
        private void TextBoxWithUnitHeight1_Validated(object sender, EventArgs e) {
            if (!this.skipEvent) {
                if (this.textBoxWithUnitHeight1.ValueDouble != this.bakHeight1) {
                    this.bakHeight1 = this.textBoxWithUnitHeight1.ValueDouble;
                    raise_HeightParamChanged(this, null);
                }
            }
        }

        private void TextBoxWithUnitHeight2_Validated(object sender, EventArgs e) {
            if (!this.skipEvent) {
                if (this.textBoxWithUnitHeight2.ValueDouble != this.bakHeight2) {
                    this.bakHeight2 = this.textBoxWithUnitHeight2.ValueDouble;
                    raise_HeightParamChanged(this, null);
                }
            }
        }

        /// <summary>
        /// The check-box handlers write straight into their settings object and raise no event.
        /// </summary>
        private void TargetExternalCheckBox_CheckedChanged(object sender, EventArgs e) {
            if (!this.skipEvent && (this.targetPanel != null)) {
                this.targetPanel.TargetExternal = this.targetExternalCheckBox.Checked;
            }
        }

        private void ShowHideAreaMarkCheckBox_CheckedChanged(object sender, EventArgs e) {
            if (!this.skipEvent && (this.setDispPanel != null)) {
                this.setDispPanel.ShowHideAreaMark = this.showHideAreaMarkCheckBox.Checked;
            }
        }

        /// <summary>
        /// Wires both handlers before Show so that no change or close is missed.
        /// </summary>
        private void DetailButton_ButtonClick(object sender, EventArgs e) {
            this.detailDropDown = new ViewportClipSetTargetDetailDropDown();
            this.detailDropDown.DropDownClosed += new EventHandler(DropDownClosed);
            this.detailDropDown.ParamChanged += new EventHandler(DropDownDetailChanged);

            //リストボックスの位置などを設定する
            var size = this.detailDropDown.Size;
            // detailButton.Bounds is relative to panelTarget, so it is converted to screen
            // coordinates through that panel before the drop-down is placed.
            var dd = this.detailButton.Bounds;
            this.detailDropDown.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.panelTarget.RectangleToScreen(dd), size, true);
            // Seeds the drop-down with the current cut flags; without a target panel it opens with
            // its own defaults.
            if (this.targetPanel != null) {
                this.detailDropDown.SetDetail(this.targetPanel.RouteCut, this.targetPanel.SteelCut, this.targetPanel.FrameCut);
            }
            this.detailDropDown.Show(this);
        }

        private void TargetCheckBox_CheckedChanged(object sender, EventArgs e) {
            if (!this.skipEvent && (this.targetPanel != null)) {
                this.targetPanel.TargetAll = this.targetCheckBox.Checked;
            }
        }

        private void IncludeTopCheckBox_CheckedChanged(object sender, EventArgs e) {
            if (!this.skipEvent && (this.setDispPanel != null)) {
                this.setDispPanel.ExcludeTop = this.includeTopCheckBox.Checked;
            }
        }

        private void IncludeBottomCheckBox_CheckedChanged(object sender, EventArgs e) {
            if (!this.skipEvent && (this.setDispPanel != null)) {
                this.setDispPanel.ExcludeBottom = this.includeBottomCheckBox.Checked;
            }
        }
        
    }
}
