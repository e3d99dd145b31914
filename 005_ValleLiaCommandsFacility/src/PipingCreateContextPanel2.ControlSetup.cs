/*
 * Fills and lays out a piping-creation panel from several helper panels: layer, size, up/down,
 * height and condition settings are copied into the controls shown here. Rows that end up hidden
 * are removed from the layout by moving the controls beneath them up and shrinking this control's
 * height; when given, the location flag turns those moves on. The public methods switch the panel
 * to a compact layout without the tab control, widen it to fit the longest type name, set the
 * vertical-route branch shape buttons from a "shape|used" string and report the stored shape, and
 * register Enter-key focus. Most layout shifts move the same chain of controls
 * (rackCoverTypeComboBox, checkBoxT16, panel6, panel3, tabControl) by one amount, so adding a
 * control to that stack means adding it to every shift, including the reverse shift in
 * ResetLocationPartsSubSetComboBox.
 */
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Facility
{
    /// <summary> 配管図面文脈 </summary>
    public partial class PipingCreateContextPanel2 : System.Windows.Forms.UserControl, ValleLia.Forms.IMoveFocusByEnterKey
    {
        /// <summary> 高さを反対に変更できるようフォームのサイズを変更する </summary>
        public void ResizeHeightToReverse()
        {
            // reverseCheckBox leaves tabPage1 and is placed directly on this control, because
            // tabControl is hidden at the end and anything still on its pages would disappear with
            // it.
            this.tabPage1.Controls.Remove(this.reverseCheckBox);
            System.Windows.Forms.CheckBox reverseCheckBox = this.reverseCheckBox;
            this.Controls.Add(reverseCheckBox);
            // The three alignment radio buttons also leave alignmentPanel; all three are added to
            // the same parent, so they stay siblings in one container.
            this.alignmentPanel.Controls.Remove(this.rightAlignmentRadioButton);
            this.alignmentPanel.Controls.Remove(this.middleAlignmentRadioButton);
            this.alignmentPanel.Controls.Remove(this.leftAlignmentRadioButton);
            System.Windows.Forms.RadioButton rightAlignmentRadioButton = this.rightAlignmentRadioButton;
            this.Controls.Add(rightAlignmentRadioButton);
            System.Windows.Forms.RadioButton middleAlignmentRadioButton = this.middleAlignmentRadioButton;
            this.Controls.Add(middleAlignmentRadioButton);
            System.Windows.Forms.RadioButton leftAlignmentRadioButton = this.leftAlignmentRadioButton;
            this.Controls.Add(leftAlignmentRadioButton);
            // The moved controls take over tabControl's place in the tab order and the three
            // following indexes; e.g. tabControl.TabIndex 7 gives right 7, middle 8, left 9 and
            // reverseCheckBox 10.
            this.rightAlignmentRadioButton.TabIndex = this.tabControl.TabIndex;
            int middleTabIndex = this.rightAlignmentRadioButton.TabIndex + 1;
            this.middleAlignmentRadioButton.TabIndex = middleTabIndex;
            int tabIndex = this.middleAlignmentRadioButton.TabIndex + 1;
            this.leftAlignmentRadioButton.TabIndex = tabIndex;
            int reverseTabIndex = this.leftAlignmentRadioButton.TabIndex + 1;
            this.reverseCheckBox.TabIndex = reverseTabIndex;
            // rowStep is the vertical distance from noConnectCheckBox to routeBaseCheckBox and is
            // used as the height of one row; e.g. Y values 40 and 20 give 20. It is positive only
            // when routeBaseCheckBox lies below noConnectCheckBox.
            System.Drawing.Point location = this.routeBaseCheckBox.Location;
            System.Drawing.Point location2 = this.noConnectCheckBox.Location;
            int rowStep = location.Y - location2.Y;
            System.Drawing.Point location3 = this.panel3.Location;
            System.Drawing.Point location4 = this.routeBaseCheckBox.Location;
            // x adds panel3's X to routeBaseCheckBox's X, so the new left edge is expressed in
            // this control's coordinates.
            int x = location4.X + location3.X;
            System.Drawing.Point location5 = this.panel3.Location;
            int height = this.panel3.Height;
            // panelBottom is the Y just below panel3; the radio row goes there and reverseCheckBox
            // one rowStep lower.
            int panelBottom = location5.Y + height;
            System.Drawing.Point location6 = new System.Drawing.Point(x, panelBottom + rowStep);
            this.reverseCheckBox.Location = location6;
            int width = this.leftAlignmentRadioButton.Width;
            // The radio buttons are laid left to right from x: left at x, middle after left's
            // width, right after both widths; e.g. x 10 and widths 60 and 70 give 10, 70 and 140.
            System.Drawing.Point location7 = new System.Drawing.Point(this.middleAlignmentRadioButton.Width + width + x, panelBottom);
            this.rightAlignmentRadioButton.Location = location7;
            System.Drawing.Point location8 = new System.Drawing.Point(this.leftAlignmentRadioButton.Width + x, panelBottom);
            this.middleAlignmentRadioButton.Location = location8;
            System.Drawing.Point location9 = new System.Drawing.Point(x, panelBottom);
            this.leftAlignmentRadioButton.Location = location9;
            // All three buttons share one enabled state, taken from
            // conditionPanel.EnabledAlignment.
            this.leftAlignmentRadioButton.Enabled = this.conditionPanel.EnabledAlignment;
            this.middleAlignmentRadioButton.Enabled = this.conditionPanel.EnabledAlignment;
            this.rightAlignmentRadioButton.Enabled = this.conditionPanel.EnabledAlignment;
            System.Drawing.Point location10 = this.reverseCheckBox.Location;
            // The height ends one row below the check box's top plus a tenth of a row as margin,
            // using integer division; e.g. Y 150 and rowStep 20 give 150 + 2 + 20 = 172.
            this.Height = location10.Y + rowStep / 10 + rowStep;
            this.tabControl.Visible = false;
            // Keeps this instance reachable until this point of the method.
            System.GC.KeepAlive(this);
        }

        /// <summary> 文字数によって幅を変更できるよう変更する </summary>
        public void ResizeWidth()
        {
            int width = this.typeListBox.Width;
            int extraWidth = 0;
            // In plan mode the list box keeps its current width, extraWidth stays 0, and neither this
            // control nor the parent form changes width.
            if (!this.planMode)
            {
                // extraWidth is what typeListBox.GetMaxWidth reports for the current width minus
                // that width; e.g. 120 and 180 give 60. A smaller reported value gives a negative
                // amount, which narrows the list, this control and the form.
                extraWidth = this.typeListBox.GetMaxWidth(width) - width;
            }
            int listWidth = this.typeListBox.Width + extraWidth;
            this.typeListBox.Width = listWidth;
            // This control grows by the same amount as the list, so the wider list is not clipped.
            this.Width += extraWidth;
            // SetupSettingControls runs after the widths change, so it works with the new sizes.
            this.SetupSettingControls();
            // A control not yet placed on a form has no ParentForm; then only this control changes
            // width.
            if (this.ParentForm != null)
            {
                this.ParentForm.Width += extraWidth;
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 竪配管系の分岐配管にて接続形状タブの設定
        /// </summary>
        /// <param name="path">path</param>
        public void SetFlatButton(string path)
        {
            // tabPage2 is added only once; on later calls it is already present, so the page
            // selection and image keys are set on the first call only.
            if (!this.tabControl.TabPages.Contains(this.tabPage2))
            {
                this.tabControl.TabPages.Add(this.tabPage2);
                // The newly added page is the last one, so it becomes the selected tab.
                this.tabControl.SelectedIndex = this.tabControl.TabPages.Count - 1;
                this.vflatButton1.ButtonImageKey = "VerticalRouteTType";//T;
                this.vflatButton2.ButtonImageKey = "VerticalRouteDnLType";//DnL;
                this.vflatButton3.ButtonImageKey = "VerticalRouteUpLType";//UpL;
            }
            // The three vertical buttons are re-enabled first, so disabling from an earlier call
            // does not carry over.
            this.vflatButton1.Enabled = true;
            this.vflatButton2.Enabled = true;
            this.vflatButton3.Enabled = true;
            // The path is expected as "shape|used". The part before the bar is the wanted shape,
            // and the part after it lists shapes already taken, which are disabled. With no bar,
            // the whole path counts as the shape and str2 stays empty.
            string str = path;
            string str2 = "";
            char[] separator = new char[] { '|' };
            string[] values = path.Split(separator);
            if (values != null)
            {
                int valueCount = values.Length;
                if (valueCount > 0)
                {
                    str = values[0];
                    if (valueCount > 1)
                    {
                        // str2 keeps the leading bar, so str + str2 rebuilds the "shape|used"
                        // form; only the part between the first and second bar is kept, e.g.
                        // "DnL|T|X" gives "|T".
                        str2 = "|" + values[1];
                        // These are substring tests on the used part, so "T" matches any used list
                        // that contains a capital T.
                        if (str2.Contains("T"))
                        {
                            this.vflatButton1.Enabled = false;
                        }
                        // When the wanted shape is already used, its button is disabled and the
                        // choice falls back to T; e.g. "DnL|DnL" leaves str "T".
                        if (str2.Contains(("DnL")))
                        {
                            this.vflatButton2.Enabled = false;
                            if (str == ("DnL"))//DnL
                            {
                                str = "T";
                            }
                        }
                        if (str2.Contains(("UpL")))
                        {
                            this.vflatButton3.Enabled = false;
                            if (str == ("UpL"))//UpL
                            {
                                str = "T";
                            }
                        }
                    }
                }
            }
            // All three are cleared, then at most one is checked; if str is none of DnL, UpL or T,
            // none is checked and flatButton1 and flatButton2 keep their earlier enabled state.
            this.vflatButton1.Checked = false;
            this.vflatButton2.Checked = false;
            this.vflatButton3.Checked = false;
            // A DnL or UpL branch disables flatButton1 and flatButton2; the T branch enables them
            // again.
            if (str == ("DnL"))//DnL
            {
                this.flatButton1.Enabled = false;
                this.flatButton2.Enabled = false;
                this.vflatButton2.Checked = true;
            }
            else if (str == ("UpL"))//UpL
            {
                this.flatButton1.Enabled = false;
                this.flatButton2.Enabled = false;
                this.vflatButton3.Checked = true;
            }
            else if (str == ("T"))
            {
                this.flatButton1.Enabled = true;
                this.flatButton2.Enabled = true;
                this.vflatButton1.Checked = true;
            }
            // The stored value is the chosen shape plus the used part; e.g. "UpL|UpL" is stored as
            // "T|UpL" and a plain "DnL" stays "DnL".
            this.verticalRouteShapeType = str + str2;
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// 竪配管系の分岐配管にて接続形状タブの種類
        /// </summary>
        public string GetVerticalRouteShapeType()
        {
            // Returns whatever SetFlatButton last stored.
            return this.verticalRouteShapeType;
        }

        /// <summary>
        /// 配管サブセットを取得する
        /// </summary>
        public string GetTypeItemSingle()
        {
            // Zero or several items give null; a single item gives its Key, or an empty string
            // when that item is not an ItemData, so callers can tell the two cases apart.
            if (this.typeListBox.ItemCount != 1)
            {
                System.GC.KeepAlive(this);
                return null;
            }
            string key = "";
            ValleLia.Forms.Controls.FlatButtonListBox.ItemData itemData = this.typeListBox.Items[0] as ValleLia.Forms.Controls.FlatButtonListBox.ItemData;
            if (itemData != null)
            {
                key = itemData.Key;
            }
            System.GC.KeepAlive(this);
            return key;
        }

        /// <summary>Eンターキーによってフォーカスを移動するルールを設定する</summary>
        public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
        {
            // Only the two size combo boxes are registered here; the method is virtual, so a
            // derived panel can register more.
            list.Add(this.size1ComboBox, 0);
            list.Add(this.size2ComboBox, 0);
            System.GC.KeepAlive(this);
        }

        /// <summary> 竪配管系の場合の角度を設定 </summary>
        public void SetupAngleComboBox()
        {
            int currentPipeKind = this.pipekind;
            // pipekind 0 selects the pipe label, values above 3 select the route label, and any
            // other value, negatives included, selects the duct label; e.g. pipekind 4 gives
            // "竪ルートの角度".
            if (currentPipeKind != 0)
            {
                if (currentPipeKind > 3)
                {
                    this.bendComboBox.LabelText = "竪ルートの角度";//"竪ルートの角度" 
                }
                else
                {
                    this.bendComboBox.LabelText = "竪ダクトの角度";//"竪ダクトの角度"
                }
            }
            else
            {
                this.bendComboBox.LabelText = "竪管の角度";//"竪管の角度"
            }
            System.GC.KeepAlive(this);
        }

        /// <summary> 層関連のコントロールをセットアップ </summary>
        private void SetupLayerControls(bool addMsg)
        {
            // The list is cleared before the items are added, so repeated calls do not duplicate
            // them; the value is set only after the items are in place.
            this.divisionComboBox.Items.Clear();
            this.divisionComboBox.Items.AddRange(this.layerPanel.LayerDivisionItems);
            this.divisionComboBox.Value = this.layerPanel.LayerDivision;
            this.layerPanel.CopyLayerComboBoxData(this.layerComboBox);
            // Each call with addMsg true adds one more subscription of the same MaskStateChanged
            // handler.
            if (addMsg)
            {
                this.layerComboBox.MaskStateChanged += this.layerPanel.MaskStateChanged;
            }
            System.GC.KeepAlive(this);
        }

        /// <summary> 形状(圏・縁)関連のコントロールをセットアップ </summary>
        private void SetupSizeControls(bool location)
        {
            // Without a sizePanel nothing here changes, not even the controls whose visibility
            // follows sizeCheckBox.
            if (this.sizePanel != null)
            {
                // The four size controls are filled first, because the lines after derive the
                // labels' and buttons' visibility and enabled state from them.
                this.sizePanel.CopyToSizeCheckBox(this.sizeCheckBox);
                this.sizePanel.CopyToSize1ComboBox(this.size1ComboBox);
                this.sizePanel.CopyToSize2ComboBox(this.size2ComboBox);
                this.sizePanel.CopyToSizeBusductComboBox(this.sizeBusductComboBox);
                // size2Label and whChangeButton follow size2ComboBox, and whSelectButton follows
                // sizeBusductComboBox.
                this.size2Label.Visible = this.size2ComboBox.Visible;
                this.size2Label.Enabled = this.size2ComboBox.Enabled;
                this.whChangeButton.Visible = this.size2ComboBox.Visible;
                this.whChangeButton.Enabled = this.size2ComboBox.Enabled;
                this.whSelectButton.Visible = this.sizeBusductComboBox.Visible;
                this.whSelectButton.Enabled = this.sizeBusductComboBox.Enabled;
                if (this.whSelectButton.Visible)
                {
                    this.whSelectButton.ButtonImageKey = this.sizePanel.WhSelectButtonImageKey;
                }
                // size1Label is shown only while sizeCheckBox is hidden, since the check box takes
                // the label's place.
                this.size1Label.Visible = (byte)(!this.sizeCheckBox.Visible ? 1 : 0) != 0;
                // When the check box replaces the label, each control is moved right of the one
                // before it, keeping its own Y; the order matters because each step reads the
                // previous one's new location. E.g. check box X 5 and width 80 put size1ComboBox
                // at 85, width 100 puts size2Label at 185, and label width 20 puts size2ComboBox
                // at 205.
                if (!this.size1Label.Visible && location)
                {
                    System.Drawing.Point location0 = this.size1ComboBox.Location;
                    System.Drawing.Point location2 = this.sizeCheckBox.Location;
                    int width = this.sizeCheckBox.Width;
                    int x = location2.X + width;
                    System.Drawing.Point location3 = new System.Drawing.Point(x, location0.Y);
                    this.size1ComboBox.Location = location3;
                    System.Drawing.Point location4 = this.size2Label.Location;
                    System.Drawing.Point location5 = this.size1ComboBox.Location;
                    int width2 = this.size1ComboBox.Width;
                    int x2 = location5.X + width2;
                    System.Drawing.Point location6 = new System.Drawing.Point(x2, location4.Y);
                    this.size2Label.Location = location6;
                    System.Drawing.Point location7 = this.size2ComboBox.Location;
                    System.Drawing.Point location8 = this.size2Label.Location;
                    int width3 = this.size2Label.Width;
                    int x3 = location8.X + width3;
                    System.Drawing.Point location9 = new System.Drawing.Point(x3, location7.Y);
                    this.size2ComboBox.Location = location9;
                }
                this.rackCoverTypeComboBox.Visible = this.sizePanel.VisibleRackCoverType;
                // Only for pipekind 4 with the rack cover combo hidden, the controls below it move
                // up by its height and this control shrinks by the same amount; the combo itself
                // is not moved.
                if (!this.rackCoverTypeComboBox.Visible && this.pipekind == 4 && location)
                {
                    int top = this.checkBoxT16.Top - this.rackCoverTypeComboBox.Height;
                    this.checkBoxT16.Top = top;
                    int top2 = this.panel6.Top - this.rackCoverTypeComboBox.Height;
                    this.panel6.Top = top2;
                    int top3 = this.panel3.Top - this.rackCoverTypeComboBox.Height;
                    this.panel3.Top = top3;
                    int top4 = this.tabControl.Top - this.rackCoverTypeComboBox.Height;
                    this.tabControl.Top = top4;
                    this.Height -= this.rackCoverTypeComboBox.Height;
                }
                this.checkBoxT16.Visible = this.sizePanel.IsVisibleT16CheckBox();
                this.checkBoxT16.Enabled = this.sizePanel.IsEnableT16CheckBox();
                // When checkBoxT16 is hidden, panel6, panel3 and tabControl move up by its height;
                // this adds to the rack cover shift above when both are hidden.
                if (!this.checkBoxT16.Visible && location)
                {
                    int top5 = this.panel6.Top - this.checkBoxT16.Height;
                    this.panel6.Top = top5;
                    int top6 = this.panel3.Top - this.checkBoxT16.Height;
                    this.panel3.Top = top6;
                    int top7 = this.tabControl.Top - this.checkBoxT16.Height;
                    this.tabControl.Top = top7;
                    this.Height -= this.checkBoxT16.Height;
                }
                this.ductulatorButton.Enabled = this.sizePanel.IsEnabledDuctulatorButton();
                this.ductulatorButton.Visible = this.sizePanel.IsVisibleDuctulatorButton();
                this.flatButtonElCalc.Visible = this.sizePanel.IsVisibleElCalcButton();
                // The enabled state of flatButtonElCalc is only updated while it is visible.
                if (this.flatButtonElCalc.Visible)
                {
                    this.flatButtonElCalc.Enabled = this.sizePanel.IsEnableElCalcButton();
                }
                // The pitch box, up/down buttons, base floor combo and purpose mark check box are
                // shown or hidden together with sizeCheckBox; SetupUpDnControls sets the first
                // three's enabled state.
                this.textBoxWithUnitPitch.Visible = this.sizeCheckBox.Visible;
                this.flatButtonUp.Visible = this.sizeCheckBox.Visible;
                this.flatButtonDn.Visible = this.sizeCheckBox.Visible;
                this.comboBoxBaseFloorNameOnDesign.Visible = this.sizeCheckBox.Visible;
                this.checkBoxPurposeMark.Visible = this.sizeCheckBox.Visible;
                System.GC.KeepAlive(this);
            }
        }

        /// <summary> UpDown関連のコントロールをセットアップ </summary>
        private void SetupUpDnControls()
        {
            if (this.updnPanel != null)
            {
                // The pitch box and both up/down buttons share one enabled state from updnPanel.
                this.textBoxWithUnitPitch.Enabled = this.updnPanel.IsEnabledUpDnFlatButton();
                this.flatButtonUp.Enabled = this.updnPanel.IsEnabledUpDnFlatButton();
                this.flatButtonDn.Enabled = this.updnPanel.IsEnabledUpDnFlatButton();
                this.textBoxWithUnitPitch.ValueDouble = this.updnPanel.Pitch;
                this.UpDownFlag = this.updnPanel.UpDownFlag;
                // The flag is true only while CopyBaseFloorName fills the combo, so selection
                // changes raised by that copy happen while it is set; if the copy throws, the flag
                // stays true.
                this.noEventBaseFloorNameOnDesignSelectedChanged = true;
                this.updnPanel.CopyBaseFloorName(this.comboBoxBaseFloorNameOnDesign);
                this.noEventBaseFloorNameOnDesignSelectedChanged = false;
            }
        }

        /// <summary> 高さ関連のコントロールをセットアップ </summary>
        private void SetupHeightControls(bool location)
        {
            if (this.heightPanel != null)
            {
                // The angle panel is set up first, then five controls are copied from heightPanel;
                // whether heightComboBox ends up visible decides which branch below runs.
                this.SetupAngleSettingPanel();
                this.heightPanel.CopyToHeightComboBox(this.heightComboBox);
                this.heightPanel.CopyToBaseFloorComboBox(this.baseFloorComboBox);
                this.heightPanel.CopyToOffSetHeightTextBoxWithHeadline(this.offSetHeightTextBoxWithHeadline);
                this.heightPanel.CopyToOffSetHeightFlatComboBox(this.offSetHeightFlatComboBox);
                this.heightPanel.CopyToIntervalComboBox(this.intervalComboBox);
                // With the height combo hidden, panel4 and panel2 are both hidden. With location
                // true, the stack below moves up by panel2's height only, and this control shrinks
                // by that same height.
                if (!this.heightComboBox.Visible)
                {
                    this.panel4.Visible = false;
                    this.panel2.Visible = false;
                    if (location)
                    {
                        System.Drawing.Point location0 = this.rackCoverTypeComboBox.Location;
                        System.Drawing.Point location2 = this.rackCoverTypeComboBox.Location;
                        int height = this.panel2.Height;
                        int y = location0.Y - height;
                        System.Drawing.Point location3 = new System.Drawing.Point(location2.X, y);
                        this.rackCoverTypeComboBox.Location = location3;
                        System.Drawing.Point location4 = this.checkBoxT16.Location;
                        System.Drawing.Point location5 = this.checkBoxT16.Location;
                        int height2 = this.panel2.Height;
                        int y2 = location4.Y - height2;
                        System.Drawing.Point location6 = new System.Drawing.Point(location5.X, y2);
                        this.checkBoxT16.Location = location6;
                        System.Drawing.Point location7 = this.panel6.Location;
                        System.Drawing.Point location8 = this.panel6.Location;
                        int height3 = this.panel2.Height;
                        int y3 = location7.Y - height3;
                        System.Drawing.Point location9 = new System.Drawing.Point(location8.X, y3);
                        this.panel6.Location = location9;
                        System.Drawing.Point location10 = this.panel3.Location;
                        System.Drawing.Point location11 = this.panel3.Location;
                        int height4 = this.panel2.Height;
                        int y4 = location10.Y - height4;
                        System.Drawing.Point location12 = new System.Drawing.Point(location11.X, y4);
                        this.panel3.Location = location12;
                        System.Drawing.Point location13 = this.tabControl.Location;
                        System.Drawing.Point location14 = this.tabControl.Location;
                        int height5 = this.panel2.Height;
                        int y5 = location13.Y - height5;
                        System.Drawing.Point location15 = new System.Drawing.Point(location14.X, y5);
                        this.tabControl.Location = location15;
                        int height6 = this.panel2.Height;
                        this.Height -= height6;
                    }
                    // The level buttons and interval combo are hidden whatever location is, and
                    // the early return skips the level-up setup below.
                    this.flatButtonUpper.Visible = false;
                    this.flatButtonDown.Visible = false;
                    this.intervalComboBox.Visible = false;
                    System.GC.KeepAlive(this);
                    return;
                }
                // label1 and helpIcon3 share the enabled state from EnabledLevelUpControl, while
                // panel4's visibility comes from VisibleLevelUpControl.
                this.label1.Enabled = this.heightPanel.EnabledLevelUpControl;
                this.helpIcon3.Enabled = this.heightPanel.EnabledLevelUpControl;
                this.panel4.Visible = this.heightPanel.VisibleLevelUpControl;
                // label1.Visible also reads false when any parent of it is hidden. In that case
                // this control shrinks by panel4's height, panel2 takes panel4's place, and the
                // stack below moves up by the same height.
                if (!this.label1.Visible && location)
                {
                    int height7 = this.panel4.Height;
                    this.Height -= height7;
                    System.Drawing.Point location16 = this.panel4.Location;
                    System.Drawing.Point location17 = this.panel4.Location;
                    // X and Y both come from panel4, so panel2 lands exactly where panel4 was.
                    System.Drawing.Point location18 = new System.Drawing.Point(location17.X, location16.Y);
                    this.panel2.Location = location18;
                    System.Drawing.Point location19 = this.rackCoverTypeComboBox.Location;
                    System.Drawing.Point location20 = this.rackCoverTypeComboBox.Location;
                    int height8 = this.panel4.Height;
                    int y6 = location19.Y - height8;
                    System.Drawing.Point location21 = new System.Drawing.Point(location20.X, y6);
                    this.rackCoverTypeComboBox.Location = location21;
                    System.Drawing.Point location22 = this.checkBoxT16.Location;
                    System.Drawing.Point location23 = this.checkBoxT16.Location;
                    int height9 = this.panel4.Height;
                    int y7 = location22.Y - height9;
                    System.Drawing.Point location24 = new System.Drawing.Point(location23.X, y7);
                    this.checkBoxT16.Location = location24;
                    System.Drawing.Point location25 = this.panel6.Location;
                    System.Drawing.Point location26 = this.panel6.Location;
                    int height10 = this.panel4.Height;
                    int y8 = location25.Y - height10;
                    System.Drawing.Point location27 = new System.Drawing.Point(location26.X, y8);
                    this.panel6.Location = location27;
                    System.Drawing.Point location28 = this.panel3.Location;
                    System.Drawing.Point location29 = this.panel3.Location;
                    int height11 = this.panel4.Height;
                    int y9 = location28.Y - height11;
                    System.Drawing.Point location30 = new System.Drawing.Point(location29.X, y9);
                    this.panel3.Location = location30;
                    System.Drawing.Point location31 = this.tabControl.Location;
                    System.Drawing.Point location32 = this.tabControl.Location;
                    int height12 = this.panel4.Height;
                    int y10 = location31.Y - height12;
                    System.Drawing.Point location33 = new System.Drawing.Point(location32.X, y10);
                    this.tabControl.Location = location33;
                }
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Copies the same five height settings from heightPanel as SetupHeightControls, after
        /// setting up the angle panel, but changes no visibility, location or height.
        /// </summary>
        private void SetupHeightControlsNoChangeLocation()
        {
            if (this.heightPanel != null)
            {
                this.SetupAngleSettingPanel();
                this.heightPanel.CopyToHeightComboBox(this.heightComboBox);
                this.heightPanel.CopyToBaseFloorComboBox(this.baseFloorComboBox);
                this.heightPanel.CopyToOffSetHeightTextBoxWithHeadline(this.offSetHeightTextBoxWithHeadline);
                this.heightPanel.CopyToOffSetHeightFlatComboBox(this.offSetHeightFlatComboBox);
                this.heightPanel.CopyToIntervalComboBox(this.intervalComboBox);
                System.GC.KeepAlive(this);
            }
        }

        /// <summary> 配管サブセットコンボボックスのセットアップ </summary>
        private void SetupPartsSubSetComboBox()
        {
            if (this.sizePanel != null)
            {
                // Three controls are filled from sizePanel; the label above them stays only if at
                // least one of the three is visible.
                this.sizePanel.CopyToPartsSubSetComboBox(this.partsSubSetComboBox);
                this.sizePanel.CopyToPlanPartsSubSetComboBox(this.comboBoxWithHeadlinePlanSubset);
                this.sizePanel.CopyToWiringMaterialValueBox(this.wiringMaterialValueBox);
                this.partsSubSetLabel.Visible = true;
                // Unlike the other shifts, this one has no location flag: when all three are
                // hidden, this control shrinks by the label's height and seven controls from
                // panel1 down to tabControl move up by it.
                if (!this.partsSubSetComboBox.Visible && !this.comboBoxWithHeadlinePlanSubset.Visible && !this.wiringMaterialValueBox.Visible)
                {
                    this.partsSubSetLabel.Visible = false;
                    int height = this.partsSubSetLabel.Height;
                    this.Height -= height;
                    System.Drawing.Point location = this.panel1.Location;
                    System.Drawing.Point location2 = this.panel1.Location;
                    int height2 = this.partsSubSetLabel.Height;
                    int y = location.Y - height2;
                    System.Drawing.Point location3 = new System.Drawing.Point(location2.X, y);
                    this.panel1.Location = location3;
                    System.Drawing.Point location4 = this.panel4.Location;
                    System.Drawing.Point location5 = this.panel4.Location;
                    int height3 = this.partsSubSetLabel.Height;
                    int y2 = location4.Y - height3;
                    System.Drawing.Point location6 = new System.Drawing.Point(location5.X, y2);
                    this.panel4.Location = location6;
                    System.Drawing.Point location7 = this.rackCoverTypeComboBox.Location;
                    System.Drawing.Point location8 = this.rackCoverTypeComboBox.Location;
                    int height4 = this.partsSubSetLabel.Height;
                    int y3 = location7.Y - height4;
                    System.Drawing.Point location9 = new System.Drawing.Point(location8.X, y3);
                    this.rackCoverTypeComboBox.Location = location9;
                    System.Drawing.Point location10 = this.checkBoxT16.Location;
                    System.Drawing.Point location11 = this.checkBoxT16.Location;
                    int height5 = this.partsSubSetLabel.Height;
                    int y4 = location10.Y - height5;
                    System.Drawing.Point location12 = new System.Drawing.Point(location11.X, y4);
                    this.checkBoxT16.Location = location12;
                    System.Drawing.Point location13 = this.panel6.Location;
                    System.Drawing.Point location14 = this.panel6.Location;
                    int height6 = this.partsSubSetLabel.Height;
                    int y5 = location13.Y - height6;
                    System.Drawing.Point location15 = new System.Drawing.Point(location14.X, y5);
                    this.panel6.Location = location15;
                    System.Drawing.Point location16 = this.panel3.Location;
                    System.Drawing.Point location17 = this.panel3.Location;
                    int height7 = this.partsSubSetLabel.Height;
                    int y6 = location16.Y - height7;
                    System.Drawing.Point location18 = new System.Drawing.Point(location17.X, y6);
                    this.panel3.Location = location18;
                    System.Drawing.Point location19 = this.tabControl.Location;
                    System.Drawing.Point location20 = this.tabControl.Location;
                    int height8 = this.partsSubSetLabel.Height;
                    int y7 = location19.Y - height8;
                    System.Drawing.Point location21 = new System.Drawing.Point(location20.X, y7);
                    this.tabControl.Location = location21;
                }
                // The purpose mark box is checked exactly when sizePanel.PurposeMarkHide is false.
                this.checkBoxPurposeMark.Checked = (byte)(!this.sizePanel.PurposeMarkHide ? 1 : 0) != 0;
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Reverses the hide branch of SetupPartsSubSetComboBox: it shows the label, grows the
        /// height and moves the same seven controls down by the label's height. It does not check
        /// whether the label was hidden, so each call adds another label height.
        /// </summary>
        private void ResetLocationPartsSubSetComboBox()
        {
            this.partsSubSetLabel.Visible = true;
            int height = this.partsSubSetLabel.Height;
            this.Height += height;
            System.Drawing.Point location = this.panel1.Location;
            System.Drawing.Point location2 = this.panel1.Location;
            int height2 = this.partsSubSetLabel.Height;
            int y = location.Y + height2;
            System.Drawing.Point location3 = new System.Drawing.Point(location2.X, y);
            this.panel1.Location = location3;
            System.Drawing.Point location4 = this.panel4.Location;
            System.Drawing.Point location5 = this.panel4.Location;
            int height3 = this.partsSubSetLabel.Height;
            int y2 = location4.Y + height3;
            System.Drawing.Point location6 = new System.Drawing.Point(location5.X, y2);
            this.panel4.Location = location6;
            System.Drawing.Point location7 = this.rackCoverTypeComboBox.Location;
            System.Drawing.Point location8 = this.rackCoverTypeComboBox.Location;
            int height4 = this.partsSubSetLabel.Height;
            int y3 = location7.Y + height4;
            System.Drawing.Point location9 = new System.Drawing.Point(location8.X, y3);
            this.rackCoverTypeComboBox.Location = location9;
            System.Drawing.Point location10 = this.checkBoxT16.Location;
            System.Drawing.Point location11 = this.checkBoxT16.Location;
            int height5 = this.partsSubSetLabel.Height;
            int y4 = location10.Y + height5;
            System.Drawing.Point location12 = new System.Drawing.Point(location11.X, y4);
            this.checkBoxT16.Location = location12;
            System.Drawing.Point location13 = this.panel6.Location;
            System.Drawing.Point location14 = this.panel6.Location;
            int height6 = this.partsSubSetLabel.Height;
            int y5 = location13.Y + height6;
            System.Drawing.Point location15 = new System.Drawing.Point(location14.X, y5);
            this.panel6.Location = location15;
            System.Drawing.Point location16 = this.panel3.Location;
            System.Drawing.Point location17 = this.panel3.Location;
            int height7 = this.partsSubSetLabel.Height;
            int y6 = location16.Y + height7;
            System.Drawing.Point location18 = new System.Drawing.Point(location17.X, y6);
            this.panel3.Location = location18;
            System.Drawing.Point location19 = this.tabControl.Location;
            System.Drawing.Point location20 = this.tabControl.Location;
            int height8 = this.partsSubSetLabel.Height;
            int y7 = location19.Y + height8;
            System.Drawing.Point location21 = new System.Drawing.Point(location20.X, y7);
            this.tabControl.Location = location21;
            System.GC.KeepAlive(this);
        }

        /// <summary> アライメント関連のコントロールをセットアップ </summary>
        private void SetupAlignmentControls()
        {
            // The value goes through this control's Alignment property rather than to the radio
            // buttons directly.
            this.Alignment = this.conditionPanel.Alignment;
            System.GC.KeepAlive(this);
        }

        /// <summary> その他の設定の値をセットアップ </summary>
        private void SetupSettingValue()
        {
            // "30" and "15" are appended without clearing first, so each call adds them again.
            string text = "30";
            this.hopperAngleComboBox.Items.Add(text);
            string secondAngle = "15";
            this.hopperAngleComboBox.Items.Add(secondAngle);
            // Every default comes from static members of DuctJoint, SilentElbow and Canvas.
            this.scurveLengthTextBox.ValueDouble = DuctJoint.DefaultScurveLength;
            this.scurve2LengthTextBox.ValueDouble = DuctJoint.DefaultScurve2Length;
            this.hopperLengthTextBox.ValueDouble = DuctJoint.DefaultHopperLength;
            this.elbowCurvatureTextBox.ValueDouble = DuctJoint.DefaultElbowCurvature;
            this.silentElbowCurvatureTextBox.ValueDouble = SilentElbow.DefaultSilentElbowCurvature;
            this.bumpHopperLengthTextBox.ValueDouble = DuctJoint.DefaultBumpHopperLength;
            this.bumpHopperTumorTextBox.ValueDouble = DuctJoint.DefaultBumpHopperTumor;
            this.hopperAngleComboBox.ValueDouble = DuctJoint.DefaultHopperLimitAngle;
            // The two hopper mode radio buttons get opposite states: angle mode is checked exactly
            // when the default length mode is false.
            byte b = (byte)(!DuctJoint.DefaultHopperLengthMode ? 1 : 0);
            this.hopperAngleModeRadioButton.Checked = b != 0;
            this.hopperLengthModeRadioButton.Checked = DuctJoint.DefaultHopperLengthMode;
            this.offsetLengthTextBox.ValueDouble = DuctJoint.DefaultOffSetLEngth;
            this.branch2LengthYTextBox.ValueDouble = DuctJoint.DefaultBranch2LengthY;
            this.branch2LengthCYTextBox.ValueDouble = DuctJoint.DefaultBranch2LengthCY;
            this.branch2LengthCXTextBox.ValueDouble = DuctJoint.DefaultBranch2LengthCX;
            this.circleElbowCurvatureTextBox.ValueDouble = DuctJoint.DefaultCircleDuctCurvature;
            this.circleHopperLengthTextBox.ValueDouble = DuctJoint.DefaultCircleHopperLength;
            this.cardboardBoxWidthTextBox.ValueDouble = DuctJoint.DefaultCardboardBoxWidth;
            this.cardboardBoxHeightTextBox.ValueDouble = DuctJoint.DefaultCardboardBoxHeight;
            this.cardboardRectElbowCurvatureTextBox.ValueDouble = DuctJoint.DefaultCardboardRectElbowCurvature;
            this.cardboardRectHopperLengthTextBox.ValueDouble = DuctJoint.DefaultCardboardRectHopperLength;
            this.cardboardRectScurveLengthTextBox.ValueDouble = DuctJoint.DefaultCardboardRectScurveLength;
            this.cardboardRectBranchLengthTextBox.ValueDouble = DuctJoint.DefaultCardboardRectBranchLength;
            this.canvasLengthTextBoxWithHeadline.ValueDouble = Canvas.DefaultCanvasLength;
            this.canvasCheckBox.Checked = Canvas.DefaultCanvasMode;
            // The canvas length box is enabled only when the canvas check box is checked, so this
            // line must follow the Checked assignment.
            this.canvasLengthTextBoxWithHeadline.Enabled = this.canvasCheckBox.Checked;
            System.GC.KeepAlive(this);
        }
    }
}
