/*
 * Runs a resizable Windows Forms dialog for editing one named custom property. The property is
 * defined by up to 20 condition rows; each row has an enable check box, a property picker, a
 * comparison type and a value box, plus OR/AND radio buttons that join it to the row above. The
 * constructor builds row 0 from the designer and creates rows 1 to 19 in code. SetExpressions
 * fills the rows from existing expressions. OnFormClosing checks the input when the dialog is
 * closed with OK, and GetCustomExpressionsPropertySetting turns the checked rows back into
 * expressions. The property picker can close this dialog with Abort and reopen itself the next
 * time the dialog is shown.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools.MatchingExpressions;
using ValleLia.Forms;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Drawing
{
    public class CustomExpressionsPropertyEditDialog : Form
    {
        /// <summary>
        /// デザイン用の変数です。
        /// </summary>
        private ValueBox valueBoxValueName;
        private Panel panelCondition;
        private Panel panelLogical;
        private RadioButton radioButtonConditionOr1;
        private RadioButton radioButtonConditionAnd1;
        private ValueBox valueBoxConditionValue1;
        private ValueBox valueBoxConditionProperty1;
        private CheckBox checkBoxCondition1;
        private ValueBox valueBoxConditionType1;
        private Label label1;
        private Button buttonCancel;
        private Button buttonOK;

        /// <summary>
        /// Names that are already taken. Closing with OK is refused if the entered name is in this
        /// list; null skips the check.
        /// </summary>
        public ValleLia.Tools.StringCollection UsedValueList;

        /// <summary>
        /// Passed to each PropertySelectDialog this form creates.
        /// </summary>
        public LoadedExternalPropertyNames LoadedExternalPropertyNames;

        public CustomPropertySettings CustomPropertySettings;

        /// <summary>
        /// Copied onto each newly created PropertySelectDialog.
        /// </summary>
        public System.Collections.Specialized.StringCollection ZoneCategories;

        public int SelectedIndex;

        public bool SpuitEnable;

        /// <summary>
        /// Set back to false whenever the property dialog returns Abort.
        /// </summary>
        public bool SpuitMultiple;

        /// <summary>
        /// Number of condition rows. Each per-row array below has this length, and
        /// InitConditionControls stops creating rows when it reaches it.
        /// </summary>
        private const int CONDITION_COUNT = 20;

        private CheckBox[] conditionCheckBoxes;

        private ValueBox[] conditionPropertyValueBoxes;

        private ValueBox[] conditionTypeValueBoxes;

        private ValueBox[] conditionValueValueBoxes;

        private RadioButton[] conditionOrRadioButtons;

        private RadioButton[] conditionAndRadioButtons;

        /// <summary>
        /// Property box width divided by the width left over for the property and value boxes,
        /// taken once at setup. OnLayout reuses it so both boxes keep their share when the form is
        /// resized.
        /// </summary>
        private float conditionControlRatio;

        /// <summary>
        /// The property dialog that last returned Abort. ShowPropertySelectDialog reuses it, with
        /// its current state, instead of building a new one; it is cleared on a successful pick or
        /// on cancel.
        /// </summary>
        private Form abortForm;

        /// <summary>
        /// Write-only shortcut that sets the window caption.
        /// </summary>
        public string Title
        {
            set
            {
                Text = value;
            }
        }

            /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Row whose property dialog should reopen the next time this form is shown; -1 means none
        /// is pending.
        /// </summary>
        private int spuitIndex;

        /// <summary>
        /// Sets up the designer controls and the 19 extra rows. If any step throws, the finally
        /// block disposes the half-built form before the exception propagates.
        /// </summary>
        public CustomExpressionsPropertyEditDialog()
        {
            SpuitEnable = false;
            SpuitMultiple = false;
            spuitIndex = -1;
            bool initialized = false;
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                // Overrides the borderless style set in InitializeComponent so the user can resize
                // the form.
                FormBorderStyle = FormBorderStyle.Sizable;
                Size size = Size;
                // The size after designer setup becomes the minimum size, so the form can only
                // grow from its designed layout.
                base.MinimumSize = size;
                InitConditionControls();
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        private void ReleaseComponents()
        {
            // Disposes the designer container, if one was created, and whatever components it
            // holds.
            IContainer obj = components;
            if (obj != null)
            {
                obj.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resourceManager = new System.ComponentModel.ComponentResourceManager(typeof(CustomExpressionsPropertyEditDialog));
            this.valueBoxValueName = new ValleLia.Forms.Controls.ValueBox();
            this.panelCondition = new System.Windows.Forms.Panel();
            this.panelLogical = new System.Windows.Forms.Panel();
            this.radioButtonConditionOr1 = new System.Windows.Forms.RadioButton();
            this.radioButtonConditionAnd1 = new System.Windows.Forms.RadioButton();
            this.valueBoxConditionValue1 = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxConditionProperty1 = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxCondition1 = new System.Windows.Forms.CheckBox();
            this.valueBoxConditionType1 = new ValleLia.Forms.Controls.ValueBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.panelCondition.SuspendLayout();
            this.panelLogical.SuspendLayout();
            this.SuspendLayout();
            resourceManager.ApplyResources(this.valueBoxValueName, "valueBoxValueName");
            this.valueBoxValueName.Name = "valueBoxValueName";
            resourceManager.ApplyResources(this.panelCondition, "panelCondition");
            this.panelCondition.BackColor = System.Drawing.SystemColors.Window;
            this.panelCondition.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelCondition.Controls.Add(this.panelLogical);
            this.panelCondition.Controls.Add(this.valueBoxConditionValue1);
            this.panelCondition.Controls.Add(this.valueBoxConditionProperty1);
            this.panelCondition.Controls.Add(this.checkBoxCondition1);
            this.panelCondition.Controls.Add(this.valueBoxConditionType1);
            this.panelCondition.Name = "panelCondition";
            resourceManager.ApplyResources(this.panelLogical, "panelLogical");
            this.panelLogical.Controls.Add(this.radioButtonConditionOr1);
            this.panelLogical.Controls.Add(this.radioButtonConditionAnd1);
            this.panelLogical.Name = "panelLogical";
            resourceManager.ApplyResources(this.radioButtonConditionOr1, "radioButtonConditionOr1");
            this.radioButtonConditionOr1.Name = "radioButtonConditionOr1";
            this.radioButtonConditionOr1.TabStop = true;
            this.radioButtonConditionOr1.UseVisualStyleBackColor = true;
            resourceManager.ApplyResources(this.radioButtonConditionAnd1, "radioButtonConditionAnd1");
            this.radioButtonConditionAnd1.Name = "radioButtonConditionAnd1";
            this.radioButtonConditionAnd1.TabStop = true;
            this.radioButtonConditionAnd1.UseVisualStyleBackColor = true;
            resourceManager.ApplyResources(this.valueBoxConditionValue1, "valueBoxConditionValue1");
            this.valueBoxConditionValue1.Name = "valueBoxConditionValue1";
            resourceManager.ApplyResources(this.valueBoxConditionProperty1, "valueBoxConditionProperty1");
            this.valueBoxConditionProperty1.Name = "valueBoxConditionProperty1";
            this.valueBoxConditionProperty1.OwnerDropDown = true;
            this.valueBoxConditionProperty1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownNotUserModifies;
            resourceManager.ApplyResources(this.checkBoxCondition1, "checkBoxCondition1");
            this.checkBoxCondition1.Name = "checkBoxCondition1";
            this.checkBoxCondition1.UseVisualStyleBackColor = true;
            resourceManager.ApplyResources(this.valueBoxConditionType1, "valueBoxConditionType1");
            this.valueBoxConditionType1.Items.Add(resourceManager.GetString("valueBoxConditionType1.Items"));
            this.valueBoxConditionType1.Items.Add(resourceManager.GetString("valueBoxConditionType1.Items1"));
            this.valueBoxConditionType1.Items.Add(resourceManager.GetString("valueBoxConditionType1.Items2"));
            this.valueBoxConditionType1.Items.Add(resourceManager.GetString("valueBoxConditionType1.Items3"));
            this.valueBoxConditionType1.Items.Add(resourceManager.GetString("valueBoxConditionType1.Items4"));
            this.valueBoxConditionType1.Items.Add(resourceManager.GetString("valueBoxConditionType1.Items5"));
            this.valueBoxConditionType1.Items.Add(resourceManager.GetString("valueBoxConditionType1.Items6"));
            this.valueBoxConditionType1.Items.Add(resourceManager.GetString("valueBoxConditionType1.Items7"));
            this.valueBoxConditionType1.Items.Add(resourceManager.GetString("valueBoxConditionType1.Items8"));
            this.valueBoxConditionType1.Items.Add(resourceManager.GetString("valueBoxConditionType1.Items9"));
            this.valueBoxConditionType1.Items.Add(resourceManager.GetString("valueBoxConditionType1.Items10"));
            this.valueBoxConditionType1.Items.Add(resourceManager.GetString("valueBoxConditionType1.Items11"));
            this.valueBoxConditionType1.Items.Add(resourceManager.GetString("valueBoxConditionType1.Items12"));
            this.valueBoxConditionType1.Name = "valueBoxConditionType1";
            this.valueBoxConditionType1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownNotUserModifies;
            resourceManager.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resourceManager.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            resourceManager.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            resourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            base.Controls.Add(this.buttonCancel);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.panelCondition);
            base.Controls.Add(this.valueBoxValueName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomExpressionsPropertyEditDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panelCondition.ResumeLayout(false);
            this.panelLogical.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Reopens the property picker for a row that closed the form with Abort. The index is
        /// cleared before the call so a later Show does not reopen it again.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            int pendingIndex = spuitIndex;
            if (pendingIndex >= 0)
            {
                int row = pendingIndex;
                spuitIndex = -1;
                ShowPropertySelectDialog(row);
            }
        }

        /// <summary>
        /// Checks the input only when the form is closing with OK; other results such as Abort or
        /// Cancel close without any checks. Each failed check shows an error and sets e.Cancel so
        /// the form stays open.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (DialogResult == DialogResult.OK)
            {
                if (UsedValueList != null && UsedValueList.Contains(valueBoxValueName.Value))
                {
                    ValleLia.Application.MessageBox.ShowError("入力された値は既に存在します。");
                    e.Cancel = true;
                    GC.KeepAlive(this);
                    return;
                }
                // Counts rows that are checked and valid. At least one such row is required.
                int checkedCount = 0;
                for (int i = 0; i < 20; i++)
                {
                    if (!conditionCheckBoxes[i].Checked)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(conditionPropertyValueBoxes[i].Value))
                    {
                        ValleLia.Application.MessageBox.ShowError("条件が正しく設定されていません。");
                        e.Cancel = true;
                        return;
                    }
                    // A disabled value box means the type needs no value (types 8 and 12), so its
                    // text is not checked.
                    if (conditionValueValueBoxes[i].Enabled)
                    {
                        if (string.IsNullOrEmpty(conditionValueValueBoxes[i].Value))
                        {
                            ValleLia.Application.MessageBox.ShowError("条件が正しく設定されていません。");
                            e.Cancel = true;
                            return;
                        }
                        // Types 9 and up take a day count and must parse as an int. Type 12 never
                        // reaches this test, because its value box is disabled, so in practice it
                        // covers types 9 to 11.
                        if (conditionTypeValueBoxes[i].SelectedIndex >= 9 && !int.TryParse(conditionValueValueBoxes[i].Value, out var _))
                        {
                            ValleLia.Application.MessageBox.ShowError("条件が正しく設定されていません。");
                            e.Cancel = true;
                            return;
                        }
                    }
                    checkedCount++;
                }
                if (checkedCount == 0)
                {
                    ValleLia.Application.MessageBox.ShowError("条件が正しく設定されていません。");
                    e.Cancel = true;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Builds the per-row arrays. Row 0 reuses the designer controls; rows 1 to 19 are cloned
        /// from the same resources, then moved down and scaled for the screen DPI.
        /// </summary>
        private void InitConditionControls()
        {
            panelCondition.SuspendLayout();
            double deviceDpi = DpiHelper.DeviceDpi;
            // Scale factor from logical to device DPI; for example, 144 / 96 gives 1.5.
            float f = (float)(deviceDpi / (double)(float)DpiHelper.LogicalDpi);
            SizeF factor = new SizeF(f, f);
            CheckBox[] array = (conditionCheckBoxes = new CheckBox[20]);
            conditionPropertyValueBoxes = new ValueBox[20];
            conditionTypeValueBoxes = new ValueBox[20];
            conditionValueValueBoxes = new ValueBox[20];
            conditionOrRadioButtons = new RadioButton[20];
            conditionAndRadioButtons = new RadioButton[20];
            array[0] = checkBoxCondition1;
            conditionPropertyValueBoxes[0] = valueBoxConditionProperty1;
            conditionTypeValueBoxes[0] = valueBoxConditionType1;
            conditionValueValueBoxes[0] = valueBoxConditionValue1;
            conditionOrRadioButtons[0] = radioButtonConditionOr1;
            conditionAndRadioButtons[0] = radioButtonConditionAnd1;
            conditionCheckBoxes[0].CheckedChanged += ConditionCheckBoxChanged;
            // Row 0 starts checked. The handler is attached first, so it runs here and enables row
            // 0's controls.
            conditionCheckBoxes[0].Checked = true;
            conditionPropertyValueBoxes[0].DropDown += ConditionPropertyDropDown;
            // Row 0 starts at type 0; it is set before the handler is attached, so no event fires
            // for this change.
            conditionTypeValueBoxes[0].SelectedIndex = 0;
            conditionTypeValueBoxes[0].SelectedIndexChanged += ConditionTypeSelectedIndexChanged;
            // The first row always starts a new expression, so its OR/AND choice is hidden.
            conditionOrRadioButtons[0].Visible = false;
            conditionAndRadioButtons[0].Visible = false;
            panelLogical.Visible = false;
            int width = checkBoxCondition1.Width;
            // Panel width left for the property and value boxes after the check box, the type box
            // and a vertical scroll bar are taken out.
            int availableWidth = panelCondition.Width - width - valueBoxConditionType1.Width - SystemInformation.VerticalScrollBarWidth;
            // Example: the property box is 150 wide out of 363 available, giving a ratio of about
            // 0.413.
            conditionControlRatio = (float)valueBoxConditionProperty1.Width / (float)availableWidth;
            System.ComponentModel.ComponentResourceManager resourceManager = new System.ComponentModel.ComponentResourceManager(typeof(CustomExpressionsPropertyEditDialog));
            int row = 1;
            int tabIndexOffset = 6;
            // Each new row sits 44 units below the previous one, and its tab indexes are 6 higher.
            // The offset is added before Scale, so it is scaled along with the control's position.
            int topOffset = 44;
            do
            {
                conditionCheckBoxes[row] = new CheckBox();
                resourceManager.ApplyResources(conditionCheckBoxes[row], "checkBoxCondition1");
                int checkBoxTop = (conditionCheckBoxes[row].Top = conditionCheckBoxes[row].Top + topOffset);
                int checkBoxTabIndex = (conditionCheckBoxes[row].TabIndex = conditionCheckBoxes[row].TabIndex + tabIndexOffset);
                conditionCheckBoxes[row].Scale(factor);
                conditionCheckBoxes[row].CheckedChanged += ConditionCheckBoxChanged;
                panelCondition.Controls.Add(conditionCheckBoxes[row]);
                conditionPropertyValueBoxes[row] = new ValueBox();
                resourceManager.ApplyResources(conditionPropertyValueBoxes[row], "valueBoxConditionProperty1");
                conditionPropertyValueBoxes[row].Style = ValueBoxStyle.DropDownNotUserModifies;
                conditionPropertyValueBoxes[row].OwnerDropDown = true;
                int propertyBoxTop = (conditionPropertyValueBoxes[row].Top = conditionPropertyValueBoxes[row].Top + topOffset);
                int propertyBoxTabIndex = (conditionPropertyValueBoxes[row].TabIndex = conditionPropertyValueBoxes[row].TabIndex + tabIndexOffset);
                conditionPropertyValueBoxes[row].Scale(factor);
                conditionPropertyValueBoxes[row].DropDown += ConditionPropertyDropDown;
                panelCondition.Controls.Add(conditionPropertyValueBoxes[row]);
                conditionTypeValueBoxes[row] = new ValueBox();
                resourceManager.ApplyResources(conditionTypeValueBoxes[row], "valueBoxConditionType1");
                ValueBox valueBox = valueBoxConditionType1;
                // New type boxes copy the same item list as row 0, so a given index means the same
                // comparison in every row.
                conditionTypeValueBoxes[row].Items.AddRange(valueBox.Items);
                conditionTypeValueBoxes[row].SelectedIndex = 0;
                conditionTypeValueBoxes[row].Style = ValueBoxStyle.DropDownNotUserModifies;
                int typeBoxTop = (conditionTypeValueBoxes[row].Top = conditionTypeValueBoxes[row].Top + topOffset);
                int typeBoxTabIndex = (conditionTypeValueBoxes[row].TabIndex = conditionTypeValueBoxes[row].TabIndex + tabIndexOffset);
                conditionTypeValueBoxes[row].Scale(factor);
                conditionTypeValueBoxes[row].SelectedIndexChanged += ConditionTypeSelectedIndexChanged;
                panelCondition.Controls.Add(conditionTypeValueBoxes[row]);
                conditionValueValueBoxes[row] = new ValueBox();
                resourceManager.ApplyResources(conditionValueValueBoxes[row], "valueBoxConditionValue1");
                int valueBoxTop = (conditionValueValueBoxes[row].Top = conditionValueValueBoxes[row].Top + topOffset);
                int valueBoxTabIndex = (conditionValueValueBoxes[row].TabIndex = conditionValueValueBoxes[row].TabIndex + tabIndexOffset);
                conditionValueValueBoxes[row].Scale(factor);
                panelCondition.Controls.Add(conditionValueValueBoxes[row]);
                conditionOrRadioButtons[row] = new RadioButton();
                resourceManager.ApplyResources(conditionOrRadioButtons[row], "radioButtonConditionOr1");
                // New rows default to OR, so a row that is checked later starts its own expression
                // unless the user picks AND.
                conditionOrRadioButtons[row].Checked = true;
                conditionOrRadioButtons[row].TabStop = true;
                conditionOrRadioButtons[row].Scale(factor);
                conditionAndRadioButtons[row] = new RadioButton();
                resourceManager.ApplyResources(conditionAndRadioButtons[row], "radioButtonConditionAnd1");
                conditionAndRadioButtons[row].Checked = false;
                conditionAndRadioButtons[row].TabStop = true;
                conditionAndRadioButtons[row].Scale(factor);
                // Each row gets its own panel, so its two radio buttons are exclusive only with
                // each other and not with other rows.
                Panel panel = new Panel();
                resourceManager.ApplyResources(panel, "panelLogical");
                panel.Top += topOffset;
                panel.TabIndex += tabIndexOffset;
                panel.Scale(factor);
                panel.Controls.Add(conditionOrRadioButtons[row]);
                panel.Controls.Add(conditionAndRadioButtons[row]);
                panelCondition.Controls.Add(panel);
                row++;
                topOffset += 44;
                tabIndexOffset += 6;
            }
            while (topOffset < CONDITION_COUNT * 44);
            panelCondition.ResumeLayout(performLayout: true);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Opens the property picker for one row and handles its result: OK stores the chosen
        /// property ID, Abort closes this form so the pick can be resumed later, and anything else
        /// drops the saved picker.
        /// </summary>
        private void ShowPropertySelectDialog(int index)
        {
            if (index < 0)
            {
                return;
            }
            // A saved picker from an earlier Abort is shown again as it is, skipping the setup
            // below, so values set through SpuitedProperty are kept.
            PropertySelectDialog dlg = abortForm as PropertySelectDialog;
            if (dlg == null)
            {
                dlg = new PropertySelectDialog("Drawing.CustomPropertyCreate.PropertyIDs.History", "Drawing.CustomPropertyCreate.CategoryName", LoadedExternalPropertyNames, CustomPropertySettings);
                dlg.ZoneCategories = ZoneCategories;
                dlg.CustomExpressionsPropertySelectable = true;
                dlg.AcquireParameters();
                dlg.HideRadioButton();
                dlg.HideFormatNameComboBox();
                dlg.RemoveEntityTreeCategory();
                dlg.RemoveAggregateCategory();
                dlg.RemoveOtherCategory();
                if (!SpuitEnable)
                {
                    dlg.HideSpuitButton();
                }
                ValueBox valueBox = conditionPropertyValueBoxes[index];
                // Preselects the row's current property in the picker when the row's ID is known.
                PropertyInfo propertyInfo = Application.PropertyInfos[valueBox.Value];
                if (propertyInfo != null)
                {
                    dlg.CategoryName = propertyInfo.Category;
                    dlg.PropertyName = propertyInfo.Name;
                }
            }
            DialogResult dialogResult = ModalDialog.Show(dlg);
            if (dialogResult == DialogResult.OK)
            {
                dlg.UpdateParameters();
                string categoryName = dlg.CategoryName;
                string propertyName = dlg.PropertyName;
                System.Collections.Specialized.StringCollection iDs = Application.PropertyInfos.GetIDs(categoryName, propertyName);
                // If no ID matches the picked category and name, the row is left unchanged and the
                // saved picker is kept.
                if (iDs.Count != 0)
                {
                    conditionPropertyValueBoxes[index].Items.Clear();
                    conditionPropertyValueBoxes[index].Items.Add(iDs[0]);
                    // The row keeps the property ID as its only item and shows "name(category)" as
                    // its text.
                    conditionPropertyValueBoxes[index].DispleyTexts = new string[1] { $"{propertyName}({categoryName})" };
                    conditionPropertyValueBoxes[index].SelectedIndex = 0;
                    abortForm = null;
                }
            }
            else if (dialogResult == DialogResult.Abort)
            {
                // Keeps the picker and the row index so OnShown can resume it. This form then
                // closes with Abort, which OnFormClosing lets through without checks.
                abortForm = dlg;
                spuitIndex = index;
                SpuitMultiple = false;
                DialogResult = DialogResult.Abort;
                Close();
            }
            else
            {
                abortForm = null;
            }
        }

        /// <summary>
        /// Maps a row's type index to a matching expression built from the row's value text.
        /// Indexes 9 to 11 convert the text with StringConvert.ToInt32. Index 8 is a zero-day
        /// DaysLaterExpression and index 12 is an EqualsExpression with an empty string; neither
        /// reads the value box. Any other index gives null.
        /// </summary>
        private MatchingExpression GetExpression(int index)
        {
            switch (conditionTypeValueBoxes[index].SelectedIndex)
            {
                case 0:
                    {
                        GreaterOrEqualsExpression result = new GreaterOrEqualsExpression(conditionValueValueBoxes[index].Value);
                        GC.KeepAlive(this);
                        return result;
                    }
                case 1:
                    {
                        LessOrEqualsExpression result4 = new LessOrEqualsExpression(conditionValueValueBoxes[index].Value);
                        GC.KeepAlive(this);
                        return result4;
                    }
                case 2:
                    {
                        GreaterExpression result3 = new GreaterExpression(conditionValueValueBoxes[index].Value);
                        GC.KeepAlive(this);
                        return result3;
                    }
                case 3:
                    {
                        LessExpression result2 = new LessExpression(conditionValueValueBoxes[index].Value);
                        GC.KeepAlive(this);
                        return result2;
                    }
                case 4:
                    {
                        ContainsExpression result5 = new ContainsExpression(conditionValueValueBoxes[index].Value);
                        GC.KeepAlive(this);
                        return result5;
                    }
                case 5:
                    {
                        NotContainsExpression result6 = new NotContainsExpression(conditionValueValueBoxes[index].Value);
                        GC.KeepAlive(this);
                        return result6;
                    }
                case 6:
                    {
                        EqualsExpression result8 = new EqualsExpression(conditionValueValueBoxes[index].Value);
                        GC.KeepAlive(this);
                        return result8;
                    }
                case 7:
                    {
                        NotEqualsExpression result7 = new NotEqualsExpression(conditionValueValueBoxes[index].Value);
                        GC.KeepAlive(this);
                        return result7;
                    }
                case 8:
                    return new DaysLaterExpression(0);
                case 9:
                    {
                        DaysLaterExpression result12 = new DaysLaterExpression(StringConvert.ToInt32(conditionValueValueBoxes[index].Value));
                        GC.KeepAlive(this);
                        return result12;
                    }
                case 10:
                    {
                        OnOrAfterDaysExpression result10 = new OnOrAfterDaysExpression(StringConvert.ToInt32(conditionValueValueBoxes[index].Value));
                        GC.KeepAlive(this);
                        return result10;
                    }
                case 11:
                    {
                        OnOrBeforeDaysExpression result11 = new OnOrBeforeDaysExpression(StringConvert.ToInt32(conditionValueValueBoxes[index].Value));
                        GC.KeepAlive(this);
                        return result11;
                    }
                case 12:
                    return new EqualsExpression(string.Empty);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reverses GetExpression for loading. An EqualsExpression with an empty value maps to 12
        /// rather than 6, and a DaysLaterExpression with 0 days maps to 8 rather than 9. Null and
        /// unknown types fall back to 0.
        /// </summary>
        private int GetExpressionTypeIndex(MatchingExpression expression)
        {
            if (expression == null)
            {
                return 0;
            }
            if (typeof(GreaterOrEqualsExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 0;
            }
            if (typeof(LessOrEqualsExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 1;
            }
            if (typeof(GreaterExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 2;
            }
            if (typeof(LessExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 3;
            }
            if (typeof(ContainsExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 4;
            }
            if (typeof(NotContainsExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 5;
            }
            if (typeof(EqualsExpression).IsInstanceOfType(expression))
            {
                if (string.IsNullOrEmpty(((ValueMatchingExpression)(expression as EqualsExpression)).Value))
                {
                    GC.KeepAlive(this);
                    return 12;
                }
                return 6;
            }
            if (typeof(NotEqualsExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 7;
            }
            if (typeof(DaysLaterExpression).IsInstanceOfType(expression))
            {
                if (((DaysMatchingExpression)(expression as DaysLaterExpression)).Days == 0)
                {
                    GC.KeepAlive(this);
                    return 8;
                }
                return 9;
            }
            if (typeof(OnOrAfterDaysExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 10;
            }
            if (typeof(OnOrBeforeDaysExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 11;
            }
            return 0;
        }

        /// <summary>
        /// Text for a row's value box: the stored string for value expressions, or the day count
        /// for day expressions. A zero-day DaysLaterExpression gives an empty string to match type
        /// 8, whose value box is disabled. Null and other types give an empty string.
        /// </summary>
        private string GetExpressionValue(MatchingExpression expression)
        {
            if (expression == null)
            {
                return "";
            }
            if (expression is ValueMatchingExpression valueMatchingExpression)
            {
                string value = valueMatchingExpression.Value;
                GC.KeepAlive(this);
                return value;
            }
            if (expression is DaysLaterExpression daysLaterExpression)
            {
                if (daysLaterExpression.Days == 0)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                int days = daysLaterExpression.Days;
                string result = days.ToString();
                GC.KeepAlive(this);
                return result;
            }
            if (expression is DaysMatchingExpression daysMatchingExpression)
            {
                int days = daysMatchingExpression.Days;
                string result2 = days.ToString();
                GC.KeepAlive(this);
                return result2;
            }
            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// Loads existing expressions into the rows. Index 0 is read first, so the list must not be
        /// empty. Only expressions with at least one condition are used.
        /// </summary>
        public void SetExpressions(System.Collections.Generic.List<CustomPropertyExpression> expressions)
        {
            valueBoxValueName.Value = expressions[0].Value;
            int row = 0;
            for (int i = 0; i < expressions.Count; i++)
            {
                CustomPropertyExpression customPropertyExpression = expressions[i];
                if (customPropertyExpression.Count < 1)
                {
                    continue;
                }
                // The first non-empty expression sets the name; expressions with any other name
                // are skipped.
                if (row == 0)
                {
                    valueBoxValueName.Value = customPropertyExpression.Value;
                }
                if (!(customPropertyExpression.Value != valueBoxValueName.Value))
                {
                    conditionOrRadioButtons[row].Checked = true;
                    // Each condition takes a row of its own. The first condition of an expression
                    // is marked OR and the rest AND, which GetCustomExpressionsPropertySetting
                    // reads back as the same grouping.
                    for (int j = 0; j < customPropertyExpression.Count; j++)
                    {
                        conditionCheckBoxes[row].Checked = true;
                        conditionPropertyValueBoxes[row].Items.Clear();
                        conditionPropertyValueBoxes[row].Items.Add(customPropertyExpression.get_MatchingProperty(j));
                        conditionPropertyValueBoxes[row].SelectedIndex = 0;
                        conditionTypeValueBoxes[row].SelectedIndex = GetExpressionTypeIndex(customPropertyExpression[j]);
                        conditionValueValueBoxes[row].Value = GetExpressionValue(customPropertyExpression[j]);
                        PropertyInfo propertyInfo = Application.PropertyInfos[customPropertyExpression.get_MatchingProperty(j)];
                        if (propertyInfo != null)
                        {
                            conditionPropertyValueBoxes[row].DispleyTexts = new string[1] { $"{propertyInfo.Name}({propertyInfo.Category})" };
                        }
                        if (j == 0)
                        {
                            conditionOrRadioButtons[row].Checked = true;
                        }
                        else
                        {
                            conditionAndRadioButtons[row].Checked = true;
                        }
                        row++;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the setting from the checked rows, top to bottom. A checked row starts a new
        /// expression if it is the first checked row or its OR button is checked; otherwise it is
        /// added to the current one. Example: rows 0 (OR), 1 (AND) and 2 (OR) checked give two
        /// expressions, {0, 1} and {2}.
        /// </summary>
        public CustomExpressionsPropertySetting GetCustomExpressionsPropertySetting()
        {
            CustomExpressionsPropertySetting customExpressionsPropertySetting = new CustomExpressionsPropertySetting();
            CustomPropertyExpression customPropertyExpression = null;
            for (int i = 0; i < 20; i++)
            {
                if (conditionCheckBoxes[i].Checked)
                {
                    if (customPropertyExpression == null || conditionOrRadioButtons[i].Checked)
                    {
                        customPropertyExpression = new CustomPropertyExpression();
                        // Every expression gets the same name, passed through
                        // StringConvert.RemoveControl.
                        customPropertyExpression.Value = StringConvert.RemoveControl(valueBoxValueName.Value);
                        customExpressionsPropertySetting.Expressions.Add(customPropertyExpression);
                    }
                    ValueBox valueBox = conditionPropertyValueBoxes[i];
                    customPropertyExpression.Add(StringConvert.RemoveControl(valueBox.Value), GetExpression(i));
                }
            }
            GC.KeepAlive(this);
            return customExpressionsPropertySetting;
        }

        /// <summary>
        /// Sets the category and name on the saved picker, if there is one, so the values are
        /// preselected when OnShown reopens it. Without a saved picker it does nothing.
        /// </summary>
        public void SpuitedProperty(string category, string name)
        {
            PropertySelectDialog propertySelectDialog = abortForm as PropertySelectDialog;
            if (propertySelectDialog != null)
            {
                propertySelectDialog.CategoryName = category;
                propertySelectDialog.PropertyName = name;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// When the form's bounds change, resizes the property and value boxes by the saved ratio
        /// and moves the type and value boxes to follow the property box.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (e.AffectedControl != this)
            {
                return;
            }
            if (e.AffectedProperty != "Bounds")
            {
                GC.KeepAlive(this);
                return;
            }
            // Layout can run during InitializeComponent, before InitConditionControls has created
            // the arrays.
            if (conditionPropertyValueBoxes == null || conditionTypeValueBoxes == null || conditionValueValueBoxes == null)
            {
                return;
            }
            panelCondition.SuspendLayout();
            int width = checkBoxCondition1.Width;
            int availableWidth = panelCondition.Width - width - valueBoxConditionType1.Width - SystemInformation.VerticalScrollBarWidth;
            // Example: with the panel widened so 463 is available, 0.413 × 463 gives a property
            // width of 191, and with a border width of 1 the value box gets 463 − 2 − 191 = 270.
            int propertyWidth = (int)(conditionControlRatio * (float)availableWidth);
            Size borderSize = SystemInformation.BorderSize;
            int valueWidth = availableWidth - borderSize.Width * 2 - propertyWidth;
            // The shift is measured against row 0's current width, so each layout moves the boxes
            // only by the change since the last one; in the example, 191 − 150 = 41.
            int shift = propertyWidth - conditionPropertyValueBoxes[0].Width;
            for (int i = 0; i < 20; i++)
            {
                conditionPropertyValueBoxes[i].Width = propertyWidth;
                conditionValueValueBoxes[i].Width = valueWidth;
                int typeBoxLeft = (conditionTypeValueBoxes[i].Left = conditionTypeValueBoxes[i].Left + shift);
                int valueBoxLeft = (conditionValueValueBoxes[i].Left = conditionValueValueBoxes[i].Left + shift);
            }
            panelCondition.ResumeLayout(performLayout: true);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Enables or disables a row's controls to match its check box. The value box stays
        /// disabled for types 8 and 12 even when the row is checked.
        /// </summary>
        private void ConditionCheckBoxChanged(object sender, EventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                int row = Array.IndexOf(conditionCheckBoxes, checkBox);
                if (row < 0)
                {
                    GC.KeepAlive(this);
                    return;
                }
                conditionPropertyValueBoxes[row].Enabled = checkBox.Checked;
                conditionTypeValueBoxes[row].Enabled = checkBox.Checked;
                conditionValueValueBoxes[row].Enabled = checkBox.Checked && conditionTypeValueBoxes[row].SelectedIndex != 8 && conditionTypeValueBoxes[row].SelectedIndex != 12;
                conditionOrRadioButtons[row].Enabled = checkBox.Checked;
                conditionAndRadioButtons[row].Enabled = checkBox.Checked;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Opening a property box's dropdown shows the property picker for that row instead of a
        /// list.
        /// </summary>
        private void ConditionPropertyDropDown(object sender, EventArgs e)
        {
            ValueBox valueBox = sender as ValueBox;
            if (valueBox != null)
            {
                int row = Array.IndexOf(conditionPropertyValueBoxes, valueBox);
                if (row < 0)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    ShowPropertySelectDialog(row);
                }
            }
        }

        /// <summary>
        /// Keeps the value box enabled only while the row is checked and the new type needs a
        /// value, which excludes types 8 and 12.
        /// </summary>
        private void ConditionTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            ValueBox valueBox = sender as ValueBox;
            if (valueBox != null)
            {
                int row = Array.IndexOf(conditionTypeValueBoxes, valueBox);
                if (row < 0)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    conditionValueValueBoxes[row].Enabled = conditionCheckBoxes[row].Checked && valueBox.SelectedIndex != 8 && valueBox.SelectedIndex != 12;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// With disposing true, releases the designer components first; the finally block makes
        /// sure the base form is disposed even if that step throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseComponents();
                }
                finally
                {
                    base.Dispose(disposing: true);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }
    }
}
