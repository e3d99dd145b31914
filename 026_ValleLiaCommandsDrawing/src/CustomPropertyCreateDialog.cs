/*
 * Builds the dialog for defining one custom property. The property is one of four kinds, a text
 * value list, a calculation formula, a set of conditional expressions or a combination, and radio
 * buttons swap the panel for each kind. A caller fills UsedNameDic, the category list and, when
 * editing, SetSetting. It shows the form, and after OK calls GetSetting, which builds the setting
 * object for the checked kind from the panels and the entity tree. When a child dialog (property
 * selection, expression editing or combination editing) ends with Abort, this form stores it in
 * abortForm and closes with Abort; SpuitedProperty can then feed property IDs into the stored
 * child, and OnShown reopens it the next time the form is shown.
 */
using System;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    public partial class CustomPropertyCreateDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey, IHelpTopic
    {
        /// <summary>
        /// The designer builds a borderless layout. The constructor then makes the window sizable
        /// and uses the designed size as its minimum, so the user can enlarge the form but not
        /// shrink it below the layout.
        /// </summary>
        public CustomPropertyCreateDialog()
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            // Size still holds the designed size here, so MinimumSize becomes exactly the size the
            // designer laid out.
            this.MinimumSize = this.Size;
            // The designer leaves AddBrace off; it is switched on here for the live formula box,
            // matching the temporary link boxes that SetSetting creates for combination rows.
            this.formulaTextLinkBox.AddBrace = true;
            // -1 means no formula link is waiting to be replaced. ShowPropertySelectDialog tests
            // for this value to choose between replacing a link and inserting one at the caret.
            this.abortFormInsertIndex = -1;
            this.InitTreeView();
            this.InitRoundList();
            // Adds the permanent trailing row of the condition grid. The expression methods below
            // assume that row always exists and always stays last.
            this.InitConditionControls();
        }

        /// <summary>
        /// The getter returns the displayed text of the category box. The setter turns null or
        /// empty into the placeholder category text, so the box is never blank after being set.
        /// </summary>
        public string SelectedCategoryName
        {
            get
            {
                string value = this.valueBoxCategoryName.Text;
                // GC.KeepAlive keeps the form reachable up to this point. The same call recurs
                // throughout the file and never changes a returned value.
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.valueBoxCategoryName.Text = "未設定";
                }
                else
                {
                    this.valueBoxCategoryName.Text = value;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Unlike SelectedCategoryName, this reads the box's Value. When that value is the
        /// placeholder category text it returns the fixed key "UnCategorizedKey" instead, so
        /// GetSetting and the circular-reference checks never store or search the placeholder
        /// itself.
        /// </summary>
        public string CategoryKey
        {
            get
            {
                string uncategorizedString = "未設定";
                if (this.valueBoxCategoryName.Value == uncategorizedString)
                {
                    GC.KeepAlive(this);
                    return "UnCategorizedKey";
                }
                string value = this.valueBoxCategoryName.Value;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// The names already taken in each category, keyed by category name. OnFormClosing uses
        /// them to reject duplicates, and InitCategoryList uses them to fill the category choices.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, StringCollection> UsedNameDic
        {
            get
            {
                System.Collections.Generic.Dictionary<string, StringCollection> dictionary = this.usedNameDic;
                // With nothing set, the getter returns a new empty dictionary on each call.
                // Callers can test keys without a null check, but anything added to that empty
                // dictionary is not kept.
                if (dictionary == null)
                {
                    return new System.Collections.Generic.Dictionary<string, StringCollection>();
                }
                return dictionary;
            }
            set
            {
                // The setter copies each name collection into a new StringCollection and stores it
                // under the key passed through CustomPropertySetting.ConvertCategoryName. If two
                // source keys convert to the same name, the later one replaces the earlier. A null
                // value leaves an empty dictionary.
                this.usedNameDic = new System.Collections.Generic.Dictionary<string, StringCollection>();
                if (value != null) {
                    foreach (string key in value.Keys)
                    {
                        StringCollection stringCollection = new StringCollection();
                        stringCollection.AddRange(value[key]);
                        this.usedNameDic[CustomPropertySetting.ConvertCategoryName(key)] = stringCollection;
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// The formula as stored in a setting: the link box's format wrapped in the rounding call
        /// picked in roundListValueBox. Its setter does the reverse, so SetSetting followed by
        /// GetSetting returns the same form.
        /// </summary>
        private string CalculationStringFormat
        {
            get
            {
                // Group 1 holds the digits after the decimal point, and their count is the number
                // of decimal places. Group 2 holds the option text in parentheses. Each of the
                // fifteen entries built by GetValueRoundList matches this pattern.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^1,000\\.?([0-9]*) \\((.+)\\)");
                string displayedValue = this.GetValueRoundList().get_ValueOfName((string)this.roundListValueBox.SelectedItem);
                System.Text.RegularExpressions.Match match = regex.Match(displayedValue);
                if (match.Success && 3 <= match.Groups.Count)
                {
                    string option = match.Groups[2].Value;
                    // Example: the entry "1,000.01" with the round-up option gives group 1 "01",
                    // so 2 places and the result RoundUp(format,2). The plain "1,000" entries give
                    // an empty group 1 and 0 places.
                    int decimalPlaces = match.Groups[1].Value.Length;
                    if (option == "四捨五入")
                    {
                        string text = "Round(" + this.formulaTextLinkBox.StringFormat + "," + decimalPlaces + ")";
                        GC.KeepAlive(this);
                        return text;
                    }
                    if (option == "切上げ")
                    {
                        string roundUpFormula = "RoundUp(" + this.formulaTextLinkBox.StringFormat + "," + decimalPlaces + ")";
                        GC.KeepAlive(this);
                        return roundUpFormula;
                    }
                    if (option == "切捨て")
                    {
                        string roundDownFormula = "RoundDown(" + this.formulaTextLinkBox.StringFormat + "," + decimalPlaces + ")";
                        GC.KeepAlive(this);
                        return roundDownFormula;
                    }
                }
                // Reached only when the selected entry does not match the pattern or its option is
                // none of the three known ones. The formula is then returned without a rounding
                // wrapper.
                string plainFormula = this.formulaTextLinkBox.StringFormat;
                GC.KeepAlive(this);
                return plainFormula;
            }
            set
            {
                // Matches Round, RoundUp or RoundDown around an inner formula and one digit from 0
                // to 4. Singleline lets the inner formula span lines. The greedy inner group takes
                // everything up to the last comma before the digit, so "Round(MAX(a,b),2)" gives
                // the inner formula "MAX(a,b)" and the digit 2.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^(Round(?:Up|Down)?)\\((.*),([0-4])\\)$", System.Text.RegularExpressions.RegexOptions.Singleline);
                System.Text.RegularExpressions.Match match = regex.Match(value);
                if (match.Success && 4 <= match.Groups.Count)
                {
                    string roundMethodName = match.Groups[1].Value;
                    int index = StringConvert.ToInt32(match.Groups[3].Value);
                    ValueList roundList = this.GetValueRoundList();
                    // The round list is three blocks of five entries, 0 to 4 decimals each. The
                    // offset is the first index of the block for the method: 0 for Round, and the
                    // positions of the whole-number round-up and round-down entries (5 and 10) for
                    // the others.
                    int offset = 0;
                    if (roundMethodName == "RoundUp")
                    {
                        offset = roundList.get_IndexOfValue("1,000 (切上げ)");
                    }
                    else if (roundMethodName == "RoundDown")
                    {
                        offset = roundList.get_IndexOfValue("1,000 (切捨て)");
                    }
                    this.formulaTextLinkBox.StringFormat = match.Groups[2].Value;
                    // Example: "RoundDown(x,3)" gives offset 10 plus 3, so index 13, which is the
                    // three-decimal round-down entry. A value without a wrapper goes to the link
                    // box unchanged and leaves the round selection where it was.
                    this.roundListValueBox.SelectedIndex = offset + index;
                    GC.KeepAlive(this);
                    return;
                }
                this.formulaTextLinkBox.StringFormat = value;
                GC.KeepAlive(this);
            }
        }

        #region 条件別カスタムプロパティ設定サポート

        /// <summary>
        /// Shows the spuit button only when the caller enabled it, then reopens any child dialog
        /// stored by an earlier Abort. Each of the three Show methods acts only when abortForm has
        /// its own dialog type. The first one runs only in calculation mode, so only the stored
        /// child is reopened.
        /// </summary>
        protected override void OnShown(System.EventArgs e)
        {
            this.propertySpuitButton.Visible = this.SpuitEnable;
            if (this.radioButtonCalculation.Checked && this.abortForm != null)
            {
                this.ShowPropertySelectDialog();
            }
            this.ShowCustomExpressionsPropertyEditDialog();
            this.ShowCustomCombinationPropertyEditDialog();
        }

        /// <summary>
        /// Checks run only when the form closes with OK; Cancel and Abort close without them.
        /// Setting e.Cancel keeps the dialog open with the input intact. The common checks run
        /// first, in order: category, item name, forbidden category names and duplicate name. Then
        /// the check for the selected kind runs.
        /// </summary>
        protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (base.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                if (string.IsNullOrEmpty(this.SelectedCategoryName))
                {
                    MessageBox.ShowError("分類名が設定されていません。");
                    e.Cancel = true;
                    GC.KeepAlive(this);
                    return;
                }
                if (string.IsNullOrEmpty(this.valueBoxName.Value))
                {
                    MessageBox.ShowError("項目名が設定されていません。");
                    e.Cancel = true;
                    GC.KeepAlive(this);
                    return;
                }
                // CheckNGCategory receives the box's Value, while the emptiness test above and the
                // duplicate test below use the displayed text through SelectedCategoryName.
                if (CustomPropertySetting.CheckNGCategory(this.valueBoxCategoryName.Value))
                {
                    MessageBox.ShowError("入力された分類名は使用できません。\r\n「CustomProperty」「Custom.CustomProperty」は分類名にできません。\r\n「__」「UnCategorizedKey」は使用できません。\r\n末尾に「_」は使用できません。");
                    e.Cancel = true;
                    GC.KeepAlive(this);
                    return;
                }
                // Looks the name up under the displayed category text. UsedNameDic keys have been
                // through ConvertCategoryName, so a match needs the displayed text to equal the
                // converted key.
                if (this.UsedNameDic.ContainsKey(this.SelectedCategoryName))
                {
                    foreach (string str in this.UsedNameDic[this.SelectedCategoryName])
                    {
                        if (str == this.valueBoxName.Value)
                        {
                            MessageBox.ShowError(string.Format("入力された項目名は既に分類「{0}」に存在します。", this.SelectedCategoryName));
                            e.Cancel = true;
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                }
                if (this.radioButtonText.Checked)
                {
                    // The text kind needs at least one entity checked or partly checked in the
                    // tree. The tree is visible for this kind and hidden only for combination.
                    if (!this.IsTreeViewChecked(this.treeView.Nodes))
                    {
                        MessageBox.ShowError("追加する要素が設定されていません。");
                        e.Cancel = true;
                        GC.KeepAlive(this);
                        return;
                    }
                    System.Collections.Generic.List<string> lineList = new System.Collections.Generic.List<string>();
                    for (int i = 0; i < this.textBoxValue.Lines.Length; i++)
                    {
                        lineList.Add(this.textBoxValue.Lines[i]);
                    }
                    // Trims blank or whitespace-only lines from the end only. ["a", "", "  "]
                    // becomes ["a"], while blank lines between values stay. Resetting Lines raises
                    // TextChanged, which rebuilds the initial-key choices from the trimmed lines.
                    for (int index = lineList.Count - 1; 0 <= index && string.IsNullOrEmpty(lineList[index].Trim()); index--)
                    {
                        lineList.RemoveAt(index);
                    }
                    this.textBoxValue.Clear();
                    this.textBoxValue.Lines = lineList.ToArray();
                }
                else if (this.radioButtonCalculation.Checked)
                {
                    // Each ErrorCheck method shows its own message and returns true on failure,
                    // and that value is used directly as e.Cancel.
                    e.Cancel = this.ErrorCheckCalculation();
                }
                else if (this.radioButtonExpression.Checked)
                {
                    e.Cancel = this.ErrorCheckExpression();
                }
                else if (this.radioButtonCombination.Checked)
                {
                    e.Cancel = this.ErrorCheckCombination();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Implements IMoveFocusByEnterKey with an empty body, so the form adds no Enter-key focus
        /// groups to the list it receives.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
        }

        /// <summary>
        /// Validates the calculation kind and returns true after showing an error. It requires a
        /// checked target in the tree and a non-blank composed formula. The formula must parse and
        /// evaluate once its links are replaced by numbers, and no linked property may refer back
        /// to this property.
        /// </summary>
        public bool ErrorCheckCalculation()
        {
            if (!this.IsTreeViewChecked(this.treeView.Nodes))
            {
                MessageBox.ShowError("追加する要素が設定されていません。");
                GC.KeepAlive(this);
                return true;
            }
            string fmt = this.CalculationStringFormat;
            if (string.IsNullOrWhiteSpace(fmt))
            {
                MessageBox.ShowError("計算式を入力してください。", this.Text);
                GC.KeepAlive(this);
                return true;
            }
            // The expression parser works on numbers only, so every property link is swapped for a
            // distinct dummy number before the trial parse and calculation.
            fmt = this.ReplaceLinkToDummyValueFromStringFormat(fmt);
            try
            {
                ValleLia.Tools.NumericalExpressions.ExpressionNode node = new ValleLia.Tools.NumericalExpressions.ExpressionNode(fmt);
                node.ParseExpression();
                double result = 0.0;
                // CalculateExpressionTree returning false and a NumericalExpressionException give
                // the same message. Other exception types are not caught here and leave this
                // method.
                if (!node.CalculateExpressionTree(ref result))
                {
                    MessageBox.ShowError("不正な計算式です。", this.Text);
                    return true;
                }
            }
            catch (ValleLia.Tools.NumericalExpressions.NumericalExpressionException)
            {
                MessageBox.ShowError("不正な計算式です。", this.Text);
                return true;
            }
            // The circular-reference pass uses the undummied formula, because the dummy step
            // clears each link's PropertyID and leaves nothing to check.
            foreach (ValleLia.Math.StringConvert.FormatComponent component in ValleLia.Math.StringConvert.DivStringFormat(this.CalculationStringFormat))
            {
                if (component.LinkName != null)
                {
                    // IsCircularReference receives the settings, this property's category key and
                    // name, and a linked property ID. A true result rejects the link.
                    if (CustomPropertySettings.IsCircularReference(this.CustomPropertySettings, this.CategoryKey, this.valueBoxName.Value, component.PropertyID))
                    {
                        MessageBox.ShowError("このカスタムプロパティを参照するカスタムプロパティは条件に設定できません。");
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Validates the conditional kind. The trailing row is the fallback value, so RowCount of 1
        /// or less means no condition row was added. Every matching property in every expression of
        /// each condition row is checked for a reference back to this property.
        /// </summary>
        public bool ErrorCheckExpression()
        {
            if (!this.IsTreeViewChecked(this.treeView.Nodes))
            {
                MessageBox.ShowError("追加する要素が設定されていません。");
                GC.KeepAlive(this);
                return true;
            }
            if (this.dataGridViewForExpression.RowCount <= 1)
            {
                MessageBox.ShowError("条件が正しく設定されていません。");
                GC.KeepAlive(this);
                return true;
            }
            for (int i = 0; i < this.dataGridViewForExpression.RowCount - 1; ++i)
            {
                // Each condition row's Tag holds the list of expressions that share that row's
                // value, as set by SetDataGridViewForExpression. The trailing row has no Tag and
                // the loop bound skips it.
                foreach (CustomPropertyExpression expression in (this.dataGridViewForExpression.Rows[i].Tag as
                    System.Collections.Generic.List<CustomPropertyExpression>))
                {
                    for (int j = 0; j < expression.Count; ++j)
                    {
                        if (CustomPropertySettings.IsCircularReference(this.CustomPropertySettings, this.CategoryKey, this.valueBoxName.Value, expression.get_MatchingProperty(j)))
                        {
                            MessageBox.ShowError("このカスタムプロパティを参照するカスタムプロパティは条件に設定できません。");
                            return true;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Validates the combination kind. There is no tree check, because the tree is hidden in
        /// this mode and targets come from each row's second cell. Each row's stored format in
        /// Cells[0].Tag gives the property IDs it links, and each non-null ID is checked for a
        /// reference back to this property.
        /// </summary>
        public bool ErrorCheckCombination()
        {
            if (this.dataGridViewForCombination.RowCount < 1)
            {
                MessageBox.ShowError("組み合わせが設定されていません。");
                GC.KeepAlive(this);
                return true;
            }
            for (int i = 0; i < this.dataGridViewForCombination.RowCount; ++i)
            {
                System.Collections.Specialized.StringCollection propertyIDs = CustomPropertySettings.GetCustomCombinationPropertyLinkPropertyIDs(this.dataGridViewForCombination.Rows[i].Cells[0].Tag as string);
                if (propertyIDs != null)
                {
                    foreach (string propertyID in propertyIDs)
                    {
                        if (propertyID != null)
                        {
                            if (CustomPropertySettings.IsCircularReference(this.CustomPropertySettings, this.CategoryKey, this.valueBoxName.Value, propertyID))
                            {
                                MessageBox.ShowError("このカスタムプロパティを参照するカスタムプロパティは条件に設定できません。");
                                return true;
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Builds a new setting of the kind whose radio button is checked, checking calculation,
        /// expression and combination in that order and falling back to text. Category key and item
        /// name go through RemoveControl. Except for combination, targets come from the tree
        /// through GetChecked.
        /// </summary>
        public CustomPropertySetting GetSetting()
        {
            if (this.radioButtonCalculation.Checked)
            {
                CustomCalculationPropertySetting calcSetting = new CustomCalculationPropertySetting();
                calcSetting.SetPropertyName(ValleLia.Math.StringConvert.RemoveControl(this.CategoryKey), ValleLia.Math.StringConvert.RemoveControl(this.valueBoxName.Value));
                // RawValue keeps the rounding wrapper, for example Round(format,0), which the
                // CalculationStringFormat setter splits again when SetSetting loads it.
                calcSetting.RawValue = this.CalculationStringFormat;
                this.GetChecked(calcSetting);
                return calcSetting;
            }
            if (this.radioButtonExpression.Checked)
            {
                CustomExpressionsPropertySetting exprSetting = new CustomExpressionsPropertySetting();
                exprSetting.SetPropertyName(ValleLia.Math.StringConvert.RemoveControl(this.CategoryKey), ValleLia.Math.StringConvert.RemoveControl(this.valueBoxName.Value));
                // Flattens the condition rows in grid order, so the row order becomes the order of
                // Expressions.
                for (int i = 0; i < this.dataGridViewForExpression.RowCount - 1; ++i)
                {
                    foreach (CustomPropertyExpression expression in (this.dataGridViewForExpression.Rows[i].Tag as System.Collections.Generic.List<CustomPropertyExpression>))
                    {
                        exprSetting.Expressions.Add(expression);
                    }
                }
                // The fallback is added last as an expression with no conditions, carrying the
                // trailing row's value. SetSetting recognizes this entry by its Count below 1.
                CustomPropertyExpression elseExpression = new CustomPropertyExpression();
                int last = this.dataGridViewForExpression.RowCount - 1;
                elseExpression.Value = ValleLia.Math.StringConvert.RemoveControl(this.dataGridViewForExpression.Rows[last].Cells[0].Value as string);
                exprSetting.Expressions.Add(elseExpression);
                this.GetChecked(exprSetting);
                return exprSetting;
            }
            if (this.radioButtonCombination.Checked)
            {
                CustomCombinationPropertySetting combinationSetting = new CustomCombinationPropertySetting();
                combinationSetting.SetPropertyName(ValleLia.Math.StringConvert.RemoveControl(this.CategoryKey), ValleLia.Math.StringConvert.RemoveControl(this.valueBoxName.Value));
                for (int i = 0; i < this.dataGridViewForCombination.Rows.Count; ++i)
                {
                    string fmt = this.dataGridViewForCombination.Rows[i].Cells[0].Tag as string;
                    // Normalizes each row's format before grouping. Zone property links are
                    // renamed to their dependent form, and every ID that FindSameIDs reports for
                    // "PartsSubSet.PartsSubSet" becomes that single ID.
                    fmt = fmt.Replace("Zone.ZoneProperty_", "Zone.DependZoneProperty_");
                    string partsSubSettingID = "PartsSubSet.PartsSubSet";
                    foreach (string sameId in ValleLia.Application.PropertyInfos.FindSameIDs(partsSubSettingID))
                        fmt = fmt.Replace(sameId, "PartsSubSet.PartsSubSet");
                    // Rows whose normalized formats are equal share one dictionary key, and their
                    // target collections are appended under it. TargetList receives every row's
                    // targets, and the tree is not read for this kind.
                    if (combinationSetting.FormatedStringDictionary.ContainsKey(fmt))
                    {
                        combinationSetting.FormatedStringDictionary[fmt].AddRange(this.dataGridViewForCombination.Rows[i].Cells[1].Tag as StringCollection);
                    }
                    else
                    {
                        combinationSetting.FormatedStringDictionary.Add(fmt, this.dataGridViewForCombination.Rows[i].Cells[1].Tag as StringCollection);
                    }
                    combinationSetting.TargetList.AddRange(this.dataGridViewForCombination.Rows[i].Cells[1].Tag as StringCollection);
                }
                GC.KeepAlive(this);
                return combinationSetting;
            }
            // Text kind: stores the chosen initial key and one list entry per line of the value
            // box, each passed through RemoveControl.
            CustomTextPropertySetting textSetting = new CustomTextPropertySetting();
            textSetting.SetPropertyName(ValleLia.Math.StringConvert.RemoveControl(this.CategoryKey), ValleLia.Math.StringConvert.RemoveControl(this.valueBoxName.Value));
            textSetting.InitKey = ValleLia.Math.StringConvert.RemoveControl(this.valueBoxInitKey.Value);
            string[] lines = this.textBoxValue.Lines;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                textSetting.ValueList.Add(ValleLia.Math.StringConvert.RemoveControl(line));
            }
            this.GetChecked(textSetting);
            return textSetting;
        }

        /// <summary>
        /// Loads an existing setting into the controls. Checking a radio button raises
        /// CheckedChanged, which shows that kind's panel. Each branch then fills its own controls
        /// and, except for combination, checks the setting's target entities in the tree. The final
        /// branch handles the setting as a text setting. enableTypeSwitch decides whether the user
        /// may switch to another kind afterwards.
        /// </summary>
        public void SetSetting(CustomPropertySetting setting, bool enableTypeSwitch)
        {
            // Called before TargetPathList is read below, so the paths are refreshed from the
            // current EntityInfos first.
            setting.UpdateTargetPath(ValleLia.Application.EntityInfos);
            if (typeof(CustomCalculationPropertySetting).IsInstanceOfType(setting))
            {
                CustomCalculationPropertySetting calcSetting = (CustomCalculationPropertySetting)setting;
                this.radioButtonCalculation.Checked = true;
                this.valueBoxName.Value = calcSetting.PropertyName;
                this.CalculationStringFormat = calcSetting.RawValue;
                this.SetCheckedByEntityPath(setting.TargetPathList);
            }
            else if (typeof(CustomExpressionsPropertySetting).IsInstanceOfType(setting))
            {
                CustomExpressionsPropertySetting exprSetting = (CustomExpressionsPropertySetting)setting;
                this.radioButtonExpression.Checked = true;
                this.valueBoxName.Value = exprSetting.PropertyName;
                // Expressions are grouped by Value, so several expressions that yield the same
                // value end up as one grid row with the "or" separator between them.
                System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<CustomPropertyExpression>> dict
                    = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<CustomPropertyExpression>>();
                for (int i = 0; i < exprSetting.Expressions.Count; ++i)
                {
                    CustomPropertyExpression expression = exprSetting.Expressions[i];
                    // An expression with no conditions is the fallback written by GetSetting. Its
                    // value goes into the trailing row and the loop stops there, so any entries
                    // after it are not loaded.
                    if (expression.Count < 1)
                    {
                        int last = this.dataGridViewForExpression.RowCount - 1;
                        this.dataGridViewForExpression.Rows[last].Cells[0].Value = expression.Value;
                        break;
                    }
                    else
                    {
                        System.Collections.Generic.List<CustomPropertyExpression> list;
                        if (dict.ContainsKey(expression.Value))
                        {
                            list = dict[expression.Value];
                        }
                        else
                        {
                            list = new System.Collections.Generic.List<CustomPropertyExpression>();
                        }
                        list.Add(expression);
                        dict[expression.Value] = list;
                    }
                }
                foreach (System.Collections.Generic.List<CustomPropertyExpression> expressions in dict.Values)
                {
                    // Rows.Add appends below the trailing row; SortDataGridViewForExpression then
                    // swaps the new row above it. Example: [fallback] becomes [fallback, new] and
                    // then [new, fallback].
                    int rowIndex = this.dataGridViewForExpression.Rows.Add();
                    this.SetDataGridViewForExpression(expressions, rowIndex);
                    this.SortDataGridViewForExpression();
                }
                this.UpdateEnableControlsForExpression();
                this.SetCheckedByEntityPath(setting.TargetPathList);
            }
            else if (typeof(CustomCombinationPropertySetting).IsInstanceOfType(setting))
            {
                CustomCombinationPropertySetting combinationSetting = (CustomCombinationPropertySetting)setting;
                this.radioButtonCombination.Checked = true;
                // This branch writes the name box's Text, where the other kinds write Value.
                this.valueBoxName.Text = combinationSetting.PropertyName;
                foreach (string format in combinationSetting.FormatedStringDictionary.Keys)
                {
                    int index = this.dataGridViewForCombination.Rows.Add();
                    // A temporary link box with AddBrace turns the stored format into the readable
                    // text shown in the first cell. The raw format stays in the cell's Tag for
                    // GetSetting and editing.
                    ValleLia.Forms.Controls.TextLinkBox linkBox = new ValleLia.Forms.Controls.TextLinkBox();
                    linkBox.AddBrace = true;
                    linkBox.StringFormat = format;
                    this.dataGridViewForCombination.Rows[index].Cells[0].Tag = format;
                    this.dataGridViewForCombination.Rows[index].Cells[0].Value = linkBox.Text;
                    this.dataGridViewForCombination.Rows[index].Cells[1].Tag = (combinationSetting.FormatedStringDictionary[format]);
                    // The second cell's Tag keeps the raw target keys. Its displayed text lists
                    // the display names that GetTranslationTargetList finds for them.
                    StringCollection groupList = this.GetTranslationTargetList(combinationSetting.FormatedStringDictionary[format]);
                    this.dataGridViewForCombination.Rows[index].Cells[1].Value = ValleLia.Math.StringConvert.ToStringEntityList(groupList.ToArray());
                }
            }
            else
            {
                CustomTextPropertySetting textSetting = (CustomTextPropertySetting)setting;
                this.radioButtonText.Checked = true;
                this.valueBoxName.Value = textSetting.PropertyName;
                this.valueBoxInitKey.Value = textSetting.InitKey;
                this.textBoxValue.Lines = textSetting.ValueList.ToArray();
                this.SetCheckedByEntityPath(setting.TargetPathList);
            }
            this.radioButtonText.Enabled = enableTypeSwitch;
            this.radioButtonCalculation.Enabled = enableTypeSwitch;
            this.radioButtonExpression.Enabled = enableTypeSwitch;
            this.radioButtonCombination.Enabled = enableTypeSwitch;
        }

        /// <summary>
        /// Only the window title changes; validation and GetSetting behave the same for new and
        /// edited properties.
        /// </summary>
        public void SetEditMode()
        {
            this.Text = "カスタムプロパティの編集";
        }

        /// <summary>
        /// Searches only the given collection level, not deeper. The first node whose text equals
        /// the name is checked, and its children and parents are then brought in line with it.
        /// </summary>
        public void SetCheckedByEntityName(string entityName, System.Windows.Forms.TreeNodeCollection nodes)
        {
            foreach (System.Windows.Forms.TreeNode node in nodes)
            {
                if (node.Text == entityName)
                {
                    this.treeView.SetCheckBox(node, true);
                    this.treeView.UpdateCheckBoxOfChildNode(node);
                    this.treeView.UpdateCheckBoxOfParentNode(node);
                    break;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Stores the names so AddCombinationButton can preselect them in a new combination dialog.
        /// It clears the tree and checks each name among the top-level nodes. If none matched,
        /// every node is checked instead, so the tree never starts with nothing selected.
        /// </summary>
        public void SetCheckedByEntityName(string[] entityNameList)
        {
            this.entityNameList = entityNameList;
            this.treeView.UpdateCheckBoxOfAll(false);
            for (int i = 0; i < entityNameList.Length; ++i)
            {
                string name = entityNameList[i];
                this.SetCheckedByEntityName(name, this.treeView.Nodes);
            }
            if (!this.IsTreeViewChecked(this.treeView.Nodes))
            {
                this.treeView.UpdateCheckBoxOfAll(true);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Receives property IDs picked while this form was closed with Abort. Nothing is shown
        /// here; each stored child only receives the values, and OnShown reopens it. The first ID
        /// must resolve in PropertyInfos, or nothing happens at all.
        /// </summary>
        public void SpuitedProperty(System.Collections.Generic.IEnumerable<string> propertyIDs)
        {
            string first = System.Linq.Enumerable.FirstOrDefault(propertyIDs);
            if (string.IsNullOrEmpty(first))
            {
                GC.KeepAlive(this);
                return;
            }
            PropertyInfo info = ValleLia.Application.PropertyInfos[first];
            if (info == null)
            {
                GC.KeepAlive(this);
                return;
            }
            // A stored property selection dialog is preset to the first ID's category and name,
            // and ShowPropertySelectDialog then reopens it with that choice.
            ValleLia.Forms.PropertySelectDialog dlg = this.abortForm as ValleLia.Forms.PropertySelectDialog;
            if (dlg != null)
            {
                dlg.CategoryName = info.Category;
                dlg.PropertyName = info.Name;
            }
            // Calculation mode with no stored child is the path of this form's own spuit button.
            // Each ID that resolves to a category and name with at least one registered ID is
            // inserted at the caret as a formula link.
            if (this.radioButtonCalculation.Checked && this.abortForm == null)
            {
                foreach (string id in propertyIDs)
                {
                    PropertyInfo info1 = ValleLia.Application.PropertyInfos[id];
                    if (info1 == null)
                    {
                        continue;
                    }
                    string category = info1.Category;
                    string name = info1.Name;
                    if (ValleLia.Application.PropertyInfos.GetIDs(category, name).Count == 0)
                    {
                        continue;
                    }
                    string format = "";
                    // Inserts a link to id labelled with the property name, passing empty strings
                    // as the other text arguments.
                    this.formulaTextLinkBox.InsertValue(format, "{#EntityID/#}", id, format, name);
                }
                this.formulaTextLinkBox.Select();
            }
            CustomCombinationPropertyEditDialog combinationDlg = this.abortForm as CustomCombinationPropertyEditDialog;
            if (combinationDlg != null)
            {
                // The combination dialog receives all picked IDs, while the expression dialog
                // below receives only the first ID's category and name.
                combinationDlg.InsertValueStringFormat(propertyIDs);
            }
            CustomExpressionsPropertyEditDialog expressionDlg = this.abortForm as CustomExpressionsPropertyEditDialog;
            if (expressionDlg != null)
            {
                expressionDlg.SpuitedProperty(info.Category, info.Name);
            }
            GC.KeepAlive(this);
        }

        #endregion 条件別カスタムプロパティ設定サポート

        /// <summary>
        /// Returns the same help key in add and edit mode.
        /// </summary>
        public virtual string GetHelpTopic()
        {
            return "Cmd.Drawing.CustomPropertyCreate.Add";
        }

        #region private method

        /// <summary>
        /// Fills the category choices with the placeholder entry first, then each category in
        /// UsedNameDic except the placeholder. It reads UsedNameDic, so it must run after that
        /// property is set; the constructor does not call it.
        /// </summary>
        public void InitCategoryList()
        {
            string nonNameString = "未設定";
            this.valueBoxCategoryName.Items.Add(nonNameString);
            foreach (string categoryName in this.UsedNameDic.Keys)
            {
                if (categoryName != nonNameString)
                    this.valueBoxCategoryName.Items.Add(categoryName);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rebuilds the initial-key choices from the current lines of the value box, then restores
        /// the key that was chosen before. It runs on every TextChanged, so the choices follow each
        /// edit.
        /// </summary>
        private void SetInitKeyList()
        {
            string keyString = this.valueBoxInitKey.Value;
            this.valueBoxInitKey.Items.Clear();
            for (int i = 0; i < this.textBoxValue.Lines.Length; ++i)
            {
                string line = this.textBoxValue.Lines[i];
                this.valueBoxInitKey.Items.Add(line);
            }
            this.valueBoxInitKey.Value = keyString;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Fills the tree with the entity types in SortNo order, each under its display category
        /// (GetCategoryNodes). A type's node is named by its full key and holds the IDs under that
        /// key, which SetCheckedByEntityPath compares with a setting's target IDs.
        /// </summary>
        private void InitTreeView()
        {
            // The two image keys also mark node kinds: "EntityCategory" for category nodes and
            // "EntityType" for entity type nodes, and the lookups below test ImageKey to tell them
            // apart.
            this.treeView.ImageList = ValleLia.Application.SmallImages.CreateImageList(16, 16, new string[] { "EntityCategory", "EntityType" });
            System.Collections.Generic.List<EntityInfo> infos = new System.Collections.Generic.List<EntityInfo>(ValleLia.Application.EntityInfos.Values);
            infos.Sort((a, b) => a.SortNo.CompareTo(b.SortNo));
            foreach (EntityInfo info in infos)
            {
                if (info.NotUse)
                {
                    continue;
                }
                // An entity with no CategoryKey goes directly under the root. Otherwise
                // GetCategoryNodes finds or creates its category chain and returns the collection
                // to add to.
                System.Windows.Forms.TreeNodeCollection nodes = string.IsNullOrEmpty(info.CategoryKey)
                    ? this.treeView.Nodes : this.GetCategoryNodes(info.DisplayCategory ?? "", info.CategoryKey);
                System.Windows.Forms.TreeNode node = new System.Windows.Forms.TreeNode(info.Name);
                node.Name = info.FullKey;
                node.Tag = ValleLia.Application.EntityInfos.GetIDsOfKey(info.FullKey);
                node.ImageKey = "EntityType";
                node.SelectedImageKey = node.ImageKey;
                nodes.Add(node);
                // Every node starts unchecked; SetSetting or SetCheckedByEntityName set the checks
                // later.
                this.treeView.SetCheckBox(node, false);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The names are added in the same order as GetValueRoundList, which the
        /// CalculationStringFormat setter relies on when it selects by offset plus digits. Index 0
        /// is the whole-number round-half option, which a new formula gets.
        /// </summary>
        private void InitRoundList()
        {
            this.roundListValueBox.Items.AddRange(this.GetValueRoundList().GetNameArray());
            this.roundListValueBox.SelectedIndex = 0;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The trailing fallback row has an empty value cell, the fixed fallback caption and no
        /// Tag. SortDataGridViewForExpression tells condition rows from this row by whether Tag
        /// holds a list.
        /// </summary>
        private void InitConditionControls()
        {
            int index = this.dataGridViewForExpression.Rows.Add();
            string conditionText = "";
            this.dataGridViewForExpression.Rows[index].Cells[0].Value = conditionText;
            string expressionText = "それ以外";
            this.dataGridViewForExpression.Rows[index].Cells[1].Value = expressionText;
            this.UpdateEnableControlsForExpression();
        }

        /// <summary>
        /// Walks the dot-separated CategoryKey one segment at a time, labelling each level with the
        /// matching DisplayCategory segment or with the key segment when the display has fewer
        /// parts. It returns the child collection of the deepest level.
        /// </summary>
        private System.Windows.Forms.TreeNodeCollection GetCategoryNodes(string category,
      string fullPath)
        {
            System.Windows.Forms.TreeNodeCollection nodes = this.treeView.Nodes;
            bool noFoundCategory = false;
            string[] pathArray = fullPath.Split('.');
            string[] categoryArray = category.Split('.');
            noFoundCategory = false;
            string path = string.Empty;
            for (int i = 0; i < pathArray.Length; ++i)
            {
                string worksName = pathArray[i];
                string categoryName = worksName;
                if (i < categoryArray.Length)
                {
                    categoryName = categoryArray[i];
                }
                path += worksName;
                if (!noFoundCategory)
                {
                    noFoundCategory = true;
                    // An existing category node is matched by its label, not by its path. Once a
                    // level has no match, noFoundCategory stays true, so every deeper level is
                    // created without searching.
                    foreach (System.Windows.Forms.TreeNode node in nodes)
                    {
                        if (node.ImageKey == "EntityCategory" && node.Text == categoryName)
                        {
                            nodes = node.Nodes;
                            noFoundCategory = false;
                            break;
                        }
                    }
                }
                if (noFoundCategory)
                {
                    StringCollection targetNameList = ValleLia.Application.EntityInfos.GetIDsOfKey(path);
                    System.Windows.Forms.TreeNode newNode = new System.Windows.Forms.TreeNode();
                    newNode.Text = categoryName;
                    newNode.Name = path;
                    newNode.Tag = targetNameList;
                    newNode.ImageKey = "EntityCategory";
                    newNode.SelectedImageKey = newNode.ImageKey;
                    nodes.Add((newNode));
                    this.treeView.SetCheckBox(newNode, false);
                    nodes = newNode.Nodes;
                    // expanded is static and shared by all instances. A new category node is
                    // expanded only when that set lists its path, and null means none are
                    // expanded.
                    if (expanded != null && expanded.Contains(newNode.Name))
                    {
                        newNode.Expand();
                    }
                }
                path += ".";
            }
            GC.KeepAlive(this);
            return nodes;
        }


        /// <summary>
        /// Returns the first node at this one level whose text equals the given text. It returns
        /// null for a null or empty collection or when no node matches, and it does not search
        /// children.
        /// </summary>
        private System.Windows.Forms.TreeNode GetTreeNodeByText(System.Windows.Forms.TreeNodeCollection nodes,
            string text)
        {
            if (nodes != null && 0 < nodes.Count)
            {
                foreach (System.Windows.Forms.TreeNode node in nodes)
                {
                    if (node.Text == text)
                    {
                        GC.KeepAlive(this);
                        return node;
                    }
                }
                GC.KeepAlive(this);
                return null;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Here path is an entity ID. Category nodes are searched recursively. At each level, the
        /// first type node whose tagged ID list contains the ID is checked and that level's scan
        /// stops, after its parents have been updated to checked or partly checked.
        /// </summary>
        private void SetCheckedByEntityPath(string path, System.Windows.Forms.TreeNodeCollection nodes)
        {
            foreach (System.Windows.Forms.TreeNode node in nodes)
            {
                if (node.ImageKey == "EntityType")
                {
                    StringCollection strings = node.Tag as StringCollection;
                    if (!strings.Contains(path))
                    {
                        continue;
                    }
                    this.treeView.SetCheckBox(node, true);
                    this.treeView.UpdateCheckBoxOfParentNode(node);
                    break;
                }
                else
                {
                    this.SetCheckedByEntityPath(path, node.Nodes);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Clears all checks, checks the type node for each target ID, then expands the partly
        /// checked nodes so the selection is visible when the dialog opens.
        /// </summary>
        private void SetCheckedByEntityPath(StringCollection pathList)
        {
            this.treeView.UpdateCheckBoxOfAll(false);
            foreach (string path in pathList)
            {
                this.SetCheckedByEntityPath(path, this.treeView.Nodes);
            }
            this.ExpandTreeView(this.treeView.Nodes);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Collects the highest fully checked nodes. A checked node adds its Name and is not
        /// descended into, while any other node is searched further. Example: a fully checked
        /// category adds only its path, but a single checked type adds its FullKey. Targets can
        /// therefore mix category paths and type keys.
        /// </summary>
        private void GetChecked(StringCollection targetList,
            System.Windows.Forms.TreeNodeCollection nodes)
        {
            foreach (System.Windows.Forms.TreeNode node in nodes)
            {
                if (this.treeView.IsCheckBoxChecked(node))
                {
                    targetList.Add(node.Name);
                }
                else
                {
                    this.GetChecked(targetList, node.Nodes);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Replaces the setting's TargetList with the tree's checked keys; whatever it held before
        /// is discarded.
        /// </summary>
        private void GetChecked(CustomPropertySetting setting)
        {
            StringCollection targetList = new StringCollection();
            this.GetChecked(targetList, this.treeView.Nodes);
            setting.TargetList.Clear();
            foreach (string entityName in targetList)
            {
                setting.TargetList.Add(entityName);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Expands every partly checked node at any depth, leaving fully checked and unchecked
        /// nodes as they are.
        /// </summary>
        private void ExpandTreeView(System.Windows.Forms.TreeNodeCollection nodes)
        {
            foreach (System.Windows.Forms.TreeNode node in nodes)
            {
                if (this.treeView.IsCheckBoxIndeterminate(node))
                {
                    node.Expand();
                }
                this.ExpandTreeView(node.Nodes);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns true as soon as any node at any depth is checked or partly checked. An empty
        /// tree returns false.
        /// </summary>
        private bool IsTreeViewChecked(System.Windows.Forms.TreeNodeCollection nodes)
        {
            foreach (System.Windows.Forms.TreeNode node in nodes)
            {
                if (this.treeView.IsCheckBoxCheckedOrIndeterminate(node))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                if (this.IsTreeViewChecked(node.Nodes))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Builds the fifteen rounding entries: blocks of five for Round, RoundUp and RoundDown in
        /// that order, each with 0 to 4 decimals. Name and value are the same text. The list is new
        /// on each call, and CalculationStringFormat depends on this order and on the digit count
        /// after "1,000.".
        /// </summary>
        private ValueList GetValueRoundList()
        {
            ValueList list = new ValueList();
            string str1 = "1,000 (四捨五入)";
            list.Add(str1, str1);
            string str2 = "1,000.1 (四捨五入)";
            list.Add(str2, str2);
            string str3 = "1,000.01 (四捨五入)";
            list.Add(str3, str3);
            string str4 = "1,000.001 (四捨五入)";
            list.Add(str4, str4);
            string str5 = "1,000.0001 (四捨五入)";
            list.Add(str5, str5);
            string str6 = "1,000 (切上げ)";
            list.Add(str6, str6);
            string str7 = "1,000.1 (切上げ)";
            list.Add(str7, str7);
            string str8 = "1,000.01 (切上げ)";
            list.Add(str8, str8);
            string str9 = "1,000.001 (切上げ)";
            list.Add(str9, str9);
            string str10 = "1,000.0001 (切上げ)";
            list.Add(str10, str10);
            string str11 = "1,000 (切捨て)";
            list.Add(str11, str11);
            string str12 = "1,000.1 (切捨て)";
            list.Add(str12, str12);
            string str13 = "1,000.01 (切捨て)";
            list.Add(str13, str13);
            string str14 = "1,000.001 (切捨て)";
            list.Add(str14, str14);
            string str15 = "1,000.0001 (切捨て)";
            list.Add(str15, str15);
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Turns each property link in the format into a plain number, leaving all other text as it
        /// is. Values start at 1000001.12345 and rise by 1, so "{a}/{b}" becomes
        /// "1000001.12345/1000002.12345". None of them is zero, so a link used as a divisor does
        /// not make the trial calculation divide by zero.
        /// </summary>
        private string ReplaceLinkToDummyValueFromStringFormat(string format)
        {
            double dummyValue = 1000001.12345;
            System.Collections.Generic.List<ValleLia.Math.StringConvert.FormatComponent> list = ValleLia.Math.StringConvert.DivStringFormat(format);
            foreach (ValleLia.Math.StringConvert.FormatComponent component in list)
            {
                if (component.LinkName != null)
                {
                    component.LinkName = null;
                    component.EntityID = null;
                    component.PropertyID = null;
                    component.ParameterType = null;
                    component.Value = dummyValue.ToString();
                    dummyValue = dummyValue + 1;
                }
            }
            string retValue = ValleLia.Math.StringConvert.JoinStringFormat(list);
            GC.KeepAlive(this);
            return retValue;
        }

        /// <summary>
        /// Opens property selection for the formula. A stored dialog from an earlier Abort is
        /// reused with its state, while a new one is set up with history keys, hidden radio, format
        /// and spuit controls, and without the entity tree, aggregate and other categories.
        /// </summary>
        private void ShowPropertySelectDialog()
        {
            ValleLia.Forms.PropertySelectDialog dlg = this.abortForm as ValleLia.Forms.PropertySelectDialog;
            if (dlg == null)
            {
                dlg = new ValleLia.Forms.PropertySelectDialog("Drawing.CustomPropertyCreate.PropertyIDs.History",
                    "Drawing.CustomPropertyCreate.CategoryName", this.LoadedExternalPropertyNames,
                    this.CustomPropertySettings);
                dlg.ZoneCategories = this.ZoneCategories;
                dlg.CustomExpressionsPropertySelectable = true;
                dlg.AcquireParameters();
                dlg.HideRadioButton();
                dlg.HideFormatNameComboBox();
                if (!this.SpuitEnable)
                {
                    dlg.HideSpuitButton();
                }
                dlg.RemoveEntityTreeCategory();
                dlg.RemoveAggregateCategory();
                dlg.RemoveOtherCategory();
            }
            System.Windows.Forms.DialogResult result = ValleLia.Application.ModalDialog.Show(dlg);
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                dlg.UpdateParameters();
                string categoryName = dlg.CategoryName;
                string propertyName = dlg.PropertyName;
                System.Collections.Specialized.StringCollection ids = ValleLia.Application.PropertyInfos.GetIDs(categoryName, propertyName);
                // With no ID for the chosen category and name, the method returns before the reset
                // at its end, so abortForm and abortFormInsertIndex keep their values.
                if (ids.Count == 0)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // When the dialog was reopened for a clicked link, the link at the remembered
                // index is replaced. Otherwise a new link is inserted at the caret.
                if (this.abortForm != null && this.abortFormInsertIndex != -1)
                {
                    this.formulaTextLinkBox.SetAtValue(this.abortFormInsertIndex, "", "{#EntityID/#}", ids[0],
                        dlg.FormatName, propertyName);
                }
                else
                {
                    string format = "";
                    this.formulaTextLinkBox.InsertValue(format, "{#EntityID/#}", ids[0], dlg.FormatName, propertyName);
                }
                this.formulaTextLinkBox.Select();
            }
            else if (result == System.Windows.Forms.DialogResult.Abort)
            {
                // Abort stores the dialog for OnShown and SpuitedProperty. SpuitMultiple is false
                // because this dialog picks a single property, and the form then closes with Abort
                // as well.
                this.abortForm = dlg;
                this.SpuitMultiple = false;
                base.DialogResult = System.Windows.Forms.DialogResult.Abort;
                this.Close();
                return;
            }
            // OK or Cancel ends the round trip: no child is stored and no link index is pending.
            this.abortForm = null;
            this.abortFormInsertIndex = -1;
        }

        /// <summary>
        /// Runs only when the stored child is an expression dialog. On OK, a SelectedIndex below 0
        /// means a new condition, which is appended and moved above the fallback row; otherwise
        /// that row is overwritten. Abort stores the dialog again, with SpuitMultiple taken from
        /// it.
        /// </summary>
        private void ShowCustomExpressionsPropertyEditDialog()
        {
            CustomExpressionsPropertyEditDialog dlg = this.abortForm as CustomExpressionsPropertyEditDialog;
            if (dlg != null)
            {
                System.Windows.Forms.DialogResult result = ValleLia.Application.ModalDialog.Show(dlg);
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    int rowIndex = dlg.SelectedIndex;
                    if (rowIndex < 0)
                    {
                        rowIndex = this.dataGridViewForExpression.Rows.Add();
                    }
                    CustomExpressionsPropertySetting setting = dlg.GetCustomExpressionsPropertySetting();
                    this.SetDataGridViewForExpression(setting.Expressions, rowIndex);
                    this.SortDataGridViewForExpression();
                    this.UpdateEnableControlsForExpression();
                }
                else if (result == System.Windows.Forms.DialogResult.Abort)
                {
                    this.abortForm = dlg;
                    this.SpuitMultiple = dlg.SpuitMultiple;
                    base.DialogResult = System.Windows.Forms.DialogResult.Abort;
                    this.Close();
                    return;
                }
                this.abortForm = null;
            }
        }

        /// <summary>
        /// Maps an expression's class to the case number SetDataGridViewForExpression uses for its
        /// wording. Equals with an empty value becomes 12, the "not set" wording, and DaysLater
        /// with 0 days becomes 8, the "same as today" wording. Null and unrecognized expressions
        /// return 0.
        /// </summary>
        private int GetExpressionTypeIndex(ValleLia.Tools.MatchingExpressions.MatchingExpression expression)
        {
            if (expression == null)
            {
                return 0;
            }
            if (typeof(ValleLia.Tools.MatchingExpressions.GreaterOrEqualsExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 0;
            }
            if (typeof(ValleLia.Tools.MatchingExpressions.LessOrEqualsExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 1;
            }
            if (typeof(ValleLia.Tools.MatchingExpressions.GreaterExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 2;
            }
            if (typeof(ValleLia.Tools.MatchingExpressions.LessExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 3;
            }
            if (typeof(ValleLia.Tools.MatchingExpressions.ContainsExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 4;
            }
            if (typeof(ValleLia.Tools.MatchingExpressions.NotContainsExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 5;
            }
            if (typeof(ValleLia.Tools.MatchingExpressions.EqualsExpression).IsInstanceOfType(expression))
            {
                if (string.IsNullOrEmpty(((ValleLia.Tools.MatchingExpressions.ValueMatchingExpression)(expression as ValleLia.Tools.MatchingExpressions.EqualsExpression)).Value))
                {
                    GC.KeepAlive(this);
                    return 12;
                }
                else
                {
                    return 6;
                }
            }
            if (typeof(ValleLia.Tools.MatchingExpressions.NotEqualsExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 7;
            }
            if (typeof(ValleLia.Tools.MatchingExpressions.DaysLaterExpression).IsInstanceOfType(expression))
            {
                if (((ValleLia.Tools.MatchingExpressions.DaysMatchingExpression)(expression as ValleLia.Tools.MatchingExpressions.DaysLaterExpression)).Days == 0)
                {
                    GC.KeepAlive(this);
                    return 8;
                }
                else
                {
                    GC.KeepAlive(this);
                    return 9;
                }
            }
            if (typeof(ValleLia.Tools.MatchingExpressions.OnOrAfterDaysExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 10;
            }
            if (typeof(ValleLia.Tools.MatchingExpressions.OnOrBeforeDaysExpression).IsInstanceOfType(expression))
            {
                GC.KeepAlive(this);
                return 11;
            }
            return 0;
        }

        /// <summary>
        /// Returns the text shown in brackets for an expression. Value expressions give their
        /// Value, DaysLater with 0 days gives "", and other day expressions give their day count.
        /// Anything else or null gives "".
        /// </summary>
        private string GetExpressionValue(ValleLia.Tools.MatchingExpressions.MatchingExpression expression)
        {
            if (expression == null)
            {
                return "";
            }
            // Value expressions are tested before day expressions, so a class that is both shows
            // its Value.
            ValleLia.Tools.MatchingExpressions.ValueMatchingExpression valueExpression = expression as ValleLia.Tools.MatchingExpressions.ValueMatchingExpression;
            if (valueExpression != null)
            {
                string value = valueExpression.Value;
                GC.KeepAlive(this);
                return value;
            }
            ValleLia.Tools.MatchingExpressions.DaysLaterExpression laterExpression = expression as ValleLia.Tools.MatchingExpressions.DaysLaterExpression;
            if (laterExpression != null)
            {
                if (((ValleLia.Tools.MatchingExpressions.DaysMatchingExpression)(laterExpression)).Days == 0)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                int days = ((ValleLia.Tools.MatchingExpressions.DaysMatchingExpression)(laterExpression)).Days;
                string daysString = days.ToString();
                GC.KeepAlive(this);
                return daysString;
            }
            ValleLia.Tools.MatchingExpressions.DaysMatchingExpression daysExpression = expression as ValleLia.Tools.MatchingExpressions.DaysMatchingExpression;
            if (daysExpression != null)
            {
                int days = daysExpression.Days;
                string daysString = days.ToString();
                GC.KeepAlive(this);
                return daysString;
            }
            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// Stores the list in the row's Tag, shows the first expression's value in cell 0 and
        /// builds the readable condition in cell 1. Expressions are joined with the "or" separator
        /// and the conditions inside one expression with the "and" separator. Example: [p]≥5 and
        /// [q] contains x, or [p]&lt;2.
        /// </summary>
        private void SetDataGridViewForExpression(System.Collections.Generic.List<CustomPropertyExpression> expressions,
            int index)
        {
            this.dataGridViewForExpression.Rows[index].Tag = (expressions);
            this.dataGridViewForExpression.Rows[index].Cells[0].Value = expressions[0].Value;
            string conditionText = "";
            for (int i = 0; i < expressions.Count; ++i)
            {
                if (i != 0)
                {
                    conditionText += "、または";
                }
                CustomPropertyExpression expression = expressions[i];
                for (int j = 0; j < expression.Count; ++j)
                {
                    if (j != 0)
                    {
                        conditionText += "、かつ";
                    }
                    string categoryName = "";
                    // Each condition is labelled as property name with its category in
                    // parentheses. A property ID not found in PropertyInfos leaves empty brackets.
                    PropertyInfo info = ValleLia.Application.PropertyInfos[expression.get_MatchingProperty(j)];
                    if (info != null)
                    {
                        categoryName = string.Format("{0}({1})", info.Name, info.Category);
                    }
                    string value = GetExpressionValue(expression[j]);
                    switch (GetExpressionTypeIndex(expression[j]))
                    {
                        case 0:
                            conditionText += string.Format("[{0}]が[{1}]以上", categoryName, value);
                            break;
                        case 1:
                            conditionText += string.Format("[{0}]が[{1}]以下", categoryName, value);
                            break;
                        case 2:
                            conditionText += string.Format("[{0}]が[{1}]より大きい", categoryName, value);
                            break;
                        case 3:
                            conditionText += string.Format("[{0}]が[{1}]より小さい", categoryName, value);
                            break;
                        case 4:
                            conditionText += string.Format("[{0}]が[{1}]を含む", categoryName, value);
                            break;
                        case 5:
                            conditionText += string.Format("[{0}]が[{1}]を含まない", categoryName, value);
                            break;
                        case 6:
                            conditionText += string.Format("[{0}]が[{1}]と等しい", categoryName, value);
                            break;
                        case 7:
                            conditionText += string.Format("[{0}]が[{1}]と等しくない", categoryName, value);
                            break;
                        case 8:
                            conditionText += string.Format("[{0}]が今日と同じ", categoryName);
                            break;
                        case 9:
                            conditionText += string.Format("[{0}]が今日より[{1}]日後", categoryName, value);
                            break;
                        case 10:
                            conditionText += string.Format("[{0}]が今日より[{1}]日後以降", categoryName, value);
                            break;
                        case 11:
                            conditionText += string.Format("[{0}]が今日より[{1}]日後以前", categoryName, value);
                            break;
                        case 12:
                            conditionText += string.Format("[{0}]が未設定", categoryName);
                            break;
                    }
                }
            }
            this.dataGridViewForExpression.Rows[index].Cells[1].Value = conditionText;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Keeps the fallback row last after a row was appended. If the second-to-last row already
        /// holds a list Tag, it is a condition row and nothing moves. Otherwise the last two rows
        /// swap values and Tags, so [c1, fallback, new] becomes [c1, new, fallback]. The grid needs
        /// at least two rows here.
        /// </summary>
        private void SortDataGridViewForExpression()
        {
            int count = this.dataGridViewForExpression.RowCount;
            object last0 = this.dataGridViewForExpression.Rows[count - 2].Cells[0].Value;
            object last1 = this.dataGridViewForExpression.Rows[count - 2].Cells[1].Value;
            object last2 = this.dataGridViewForExpression.Rows[count - 2].Tag;
            if (last2 is System.Collections.Generic.List<CustomPropertyExpression>)
            {
                GC.KeepAlive(this);
                return;
            }
            this.dataGridViewForExpression.Rows[count - 2].Cells[0].Value
                = this.dataGridViewForExpression.Rows[count - 1].Cells[0].Value;
            this.dataGridViewForExpression.Rows[count - 2].Cells[1].Value
                = this.dataGridViewForExpression.Rows[count - 1].Cells[1].Value;
            this.dataGridViewForExpression.Rows[count - 2].Tag
                = this.dataGridViewForExpression.Rows[count - 1].Tag;
            this.dataGridViewForExpression.Rows[count - 1].Cells[0].Value = last0;
            this.dataGridViewForExpression.Rows[count - 1].Cells[1].Value = last1;
            this.dataGridViewForExpression.Rows[count - 1].Tag = last2;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Delete, up and down are disabled with no selection or with the fallback row selected.
        /// Down is also off for the row just above the fallback, and up for row 0. Example: with
        /// rows c0, c1 and fallback, selecting c1 enables delete and up only. The edit button is
        /// not changed, so the fallback stays editable.
        /// </summary>
        private void UpdateEnableControlsForExpression()
        {
            bool enable = true;
            int count = this.dataGridViewForExpression.RowCount - 1;
            if (this.dataGridViewForExpression.SelectedRowIndex == count
                || this.dataGridViewForExpression.SelectedRowIndex < 0)
            {
                enable = false;
            }
            this.flatButtonDeleteExpression.Enabled = enable;
            this.buttonMoveUp.Enabled = enable;
            this.buttonMoveDown.Enabled = enable;
            count = this.dataGridViewForExpression.RowCount - 2;
            if (this.dataGridViewForExpression.SelectedRowIndex == count)
            {
                this.buttonMoveDown.Enabled = false;
            }
            if (this.dataGridViewForExpression.SelectedRowIndex == 0)
            {
                this.buttonMoveUp.Enabled = false;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Runs only when the stored child is a combination dialog. On OK, a negative SelectedIndex
        /// appends a row, and otherwise that row is overwritten with the format, its text, the
        /// targets and their display names. Abort stores it again with SpuitMultiple set to true.
        /// </summary>
        private void ShowCustomCombinationPropertyEditDialog()
        {
            CustomCombinationPropertyEditDialog dlg = this.abortForm as CustomCombinationPropertyEditDialog;
            if (dlg != null)
            {
                System.Windows.Forms.DialogResult result = ValleLia.Application.ModalDialog.Show(dlg);
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    StringCollection targetList = dlg.GetCheckedTargetList();
                    int rowIndex = dlg.SelectedIndex;
                    if (rowIndex < 0)
                    {
                        rowIndex = this.dataGridViewForCombination.Rows.Add();
                    }
                    this.dataGridViewForCombination.Rows[rowIndex].Cells[0].Tag = dlg.StringFormat;
                    this.dataGridViewForCombination.Rows[rowIndex].Cells[0].Value = dlg.StringText;
                    this.dataGridViewForCombination.Rows[rowIndex].Cells[1].Tag = targetList;
                    StringCollection groupList = this.GetTranslationTargetList(targetList);
                    this.dataGridViewForCombination.Rows[rowIndex].Cells[1].Value = ValleLia.Math.StringConvert.ToStringEntityList(groupList.ToArray());
                }
                else if (result == System.Windows.Forms.DialogResult.Abort)
                {
                    this.abortForm = dlg;
                    this.SpuitMultiple = true;
                    base.DialogResult = System.Windows.Forms.DialogResult.Abort;
                    this.Close();
                    return;
                }
                this.abortForm = null;
            }
        }

        /// <summary>
        /// Turns target keys into display names for the combination grid. One literal key passes
        /// through unchanged. Any other key takes the first entity info whose CategoryKey (giving
        /// DisplayCategory) or FullKey (giving DisplayFullName) equals it. A key with no match is
        /// dropped, so the result can be shorter than the input.
        /// </summary>
        private StringCollection GetTranslationTargetList(StringCollection targetList)
        {
            StringCollection groupList = new StringCollection();
            foreach (string target in targetList)
            {
                if (target == "電気")
                {
                    groupList.Add("電気");
                }
                else
                {
                    foreach (ValleLia.Tools.EntityInfo info in ValleLia.Application.EntityInfos.Values)
                    {
                        if (target == info.CategoryKey)
                        {
                            groupList.Add(info.DisplayCategory);
                            break;
                        }
                        if (target == info.FullKey)
                        {
                            groupList.Add(info.DisplayFullName);
                            break;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return groupList;
        }
        #endregion // private method

        #region UI event

        /// <summary>
        /// Both the button being unchecked and the one being checked raise this event. Each call
        /// recomputes visibility from all four buttons, so the order does not matter. Combination
        /// mode hides the tree and its four buttons because its targets come from the grid rows.
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            this.panelText.Visible = this.radioButtonText.Checked;
            this.panelExpression.Visible = this.radioButtonExpression.Checked;
            this.panelCombination.Visible = this.radioButtonCombination.Checked;
            this.panelCalculation.Visible = this.radioButtonCalculation.Checked;
            this.labelTargetEntity.Visible = !this.radioButtonCombination.Checked;
            this.treeView.Visible = !this.radioButtonCombination.Checked;
            this.plusButton.Visible = !this.radioButtonCombination.Checked;
            this.minusButton.Visible = !this.radioButtonCombination.Checked;
            this.checkallButton.Visible = !this.radioButtonCombination.Checked;
            this.uncheckallButton.Visible = !this.radioButtonCombination.Checked;
            GC.KeepAlive(this);
        }

        private void TextBoxValue_TextChanged(object sender, System.EventArgs e)
        {
            this.SetInitKeyList();
        }

        /// <summary>
        /// abortForm is normally null here, so ShowPropertySelectDialog builds a new dialog and
        /// inserts the chosen property at the caret.
        /// </summary>
        private void AddItemButton_ButtonClick(object sender, System.EventArgs e)
        {
            this.ShowPropertySelectDialog();
        }

        /// <summary>
        /// Closes with Abort without storing a child. SpuitedProperty then sees calculation mode
        /// with no stored child and inserts each picked ID as a formula link.
        /// </summary>
        private void PropertySpuitButton_ButtonClick(object sender, System.EventArgs e)
        {
            this.SpuitMultiple = true;
            base.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.Close();
        }

        private void AddButton_ButtonClick(object sender, System.EventArgs e)
        {
            // Assigning SelectedText replaces the current selection, or inserts at the caret when
            // nothing is selected. The operator buttons below work the same way.
            this.formulaTextLinkBox.SelectedText = "+";
            GC.KeepAlive(this);
        }

        private void SubtractButton_ButtonClick(object sender, System.EventArgs e)
        {
            this.formulaTextLinkBox.SelectedText = "-";
            GC.KeepAlive(this);
        }

        private void MultiplyButton_ButtonClick(object sender, System.EventArgs e)
        {
            this.formulaTextLinkBox.SelectedText = "*";
            GC.KeepAlive(this);
        }

        private void DivideButton_ButtonClick(object sender, System.EventArgs e)
        {
            this.formulaTextLinkBox.SelectedText = "/";
            GC.KeepAlive(this);
        }

        private void OpenParenthesesButton_ButtonClick(object sender, System.EventArgs e)
        {
            this.formulaTextLinkBox.SelectedText = "(";
            GC.KeepAlive(this);
        }

        private void CloseParenthesesButton_ButtonClick(object sender, System.EventArgs e)
        {
            this.formulaTextLinkBox.SelectedText = ")";
            GC.KeepAlive(this);
        }

        private void MinButton_ButtonClick(object sender, System.EventArgs e)
        {
            // Wraps the current selection: selecting "a+b" gives "MIN(a+b)", and with nothing
            // selected it inserts "MIN()".
            this.formulaTextLinkBox.SelectedText = "MIN(" + this.formulaTextLinkBox.SelectedText + ")";
            GC.KeepAlive(this);
        }

        private void MaxButton_ButtonClick(object sender, System.EventArgs e)
        {
            this.formulaTextLinkBox.SelectedText = "MAX(" + this.formulaTextLinkBox.SelectedText + ")";
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Opens property selection for the link the user clicked in the formula, preset to that
        /// link's category, name and parameter type. A property ID not found in PropertyInfos ends
        /// the handler without a dialog.
        /// </summary>
        private void FormulaTextLinkBox_LinkParameterClicked(object sender, System.EventArgs e)
        {
            ValleLia.Forms.Controls.TextLinkBox box = sender as ValleLia.Forms.Controls.TextLinkBox;
            if (box != null)
            {
                string propertyID = box.onLinkPropertyID;
                PropertyInfo info = ValleLia.Application.PropertyInfos[propertyID];
                if (info == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                ValleLia.Forms.PropertySelectDialog dlg = new ValleLia.Forms.PropertySelectDialog("Drawing.CustomPropertyCreate.PropertyIDs.History",
                    "Drawing.CustomPropertyCreate.CategoryName", this.LoadedExternalPropertyNames,
                    this.CustomPropertySettings);
                dlg.ZoneCategories = this.ZoneCategories;
                dlg.CustomExpressionsPropertySelectable = true;
                dlg.HideRadioButton();
                dlg.HideFormatNameComboBox();
                if (!this.SpuitEnable)
                {
                    dlg.HideSpuitButton();
                }
                dlg.RemoveEntityTreeCategory();
                dlg.RemoveAggregateCategory();
                dlg.RemoveOtherCategory();
                dlg.CategoryName = info.Category;
                dlg.PropertyName = info.Name;
                dlg.FormatName = box.onLinkParameterType;
                System.Windows.Forms.DialogResult result = ValleLia.Application.ModalDialog.Show(dlg);
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    if (this.formulaTextLinkBox != null)
                    {
                        dlg.UpdateParameters();
                        string categoryName = dlg.CategoryName;
                        string propertyName = dlg.PropertyName;
                        System.Collections.Specialized.StringCollection ids = ValleLia.Application.PropertyInfos.GetIDs(categoryName, propertyName);
                        if (ids.Count == 0)
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                        // OK replaces the clicked link at its index in place rather than inserting
                        // a new one.
                        this.formulaTextLinkBox.SetAtValue(this.formulaTextLinkBox.onLinkIndex, "", "{#EntityID/#}",
                            ids[0], dlg.FormatName, propertyName);
                    }
                }
                else if (result == System.Windows.Forms.DialogResult.Abort)
                {
                    this.abortForm = dlg;
                    // On Abort, the clicked link's index is kept, so that when
                    // ShowPropertySelectDialog reopens this dialog it replaces the same link.
                    this.abortFormInsertIndex = this.formulaTextLinkBox.onLinkIndex;
                    this.SpuitMultiple = false;
                    base.DialogResult = System.Windows.Forms.DialogResult.Abort;
                    this.Close();
                    return;
                }
                this.abortForm = null;
                this.abortFormInsertIndex = -1;
            }
        }

        /// <summary>
        /// UsedValueList receives the value of every condition row, without the fallback, for the
        /// new-condition dialog. SelectedIndex -1 marks a new condition, which is appended on OK
        /// and then moved above the fallback row.
        /// </summary>
        private void FlatButtonNewExpression_ButtonClick(object sender, System.EventArgs e)
        {
            CustomExpressionsPropertyEditDialog dlg = new CustomExpressionsPropertyEditDialog();
            dlg.Title = "条件の追加";
            dlg.LoadedExternalPropertyNames = this.LoadedExternalPropertyNames;
            dlg.CustomPropertySettings = this.CustomPropertySettings;
            dlg.ZoneCategories = this.ZoneCategories;
            dlg.SelectedIndex = -1;
            dlg.SpuitEnable = this.SpuitEnable;
            StringCollection newItems = new StringCollection();
            for (int i = 0; i < this.dataGridViewForExpression.RowCount - 1; ++i)
            {
                newItems.Add(this.dataGridViewForExpression.Rows[i].Cells[0].Value.ToString());
            }
            dlg.UsedValueList = newItems;
            System.Windows.Forms.DialogResult result = ValleLia.Application.ModalDialog.Show(dlg);
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                int index = this.dataGridViewForExpression.Rows.Add();
                CustomExpressionsPropertySetting setting = dlg.GetCustomExpressionsPropertySetting();
                this.SetDataGridViewForExpression(setting.Expressions, index);
                this.SortDataGridViewForExpression();
                this.UpdateEnableControlsForExpression();
            }
            else if (result == System.Windows.Forms.DialogResult.Abort)
            {
                this.abortForm = dlg;
                this.SpuitMultiple = dlg.SpuitMultiple;
                base.DialogResult = System.Windows.Forms.DialogResult.Abort;
                this.Close();
                return;
            }
            this.abortForm = null;
        }

        /// <summary>
        /// Editing the fallback row only asks for a value in a simple name dialog, with return
        /// codes removed from the answer. Any other row opens the expression dialog with that row's
        /// expressions. Its own value is left out of UsedValueList so the row can keep it.
        /// </summary>
        private void FlatButtonEditExpression_ButtonClick(object sender, System.EventArgs e)
        {
            CustomExpressionsPropertyEditDialog dlg = null;
            if (this.dataGridViewForExpression.SelectedRows.Count < 1)
            {
                GC.KeepAlive(this);
                return;
            }
            if (this.dataGridViewForExpression.SelectedRowIndex == this.dataGridViewForExpression.RowCount - 1)
            {
                System.Collections.Specialized.StringCollection newItems = new System.Collections.Specialized.StringCollection();
                string nameOrValue = "";
                if (ValleLia.Forms.NameInputDialog.Show("条件の編集", "値",
                    this.dataGridViewForExpression.Rows[this.dataGridViewForExpression.SelectedRowIndex].Cells[0].Value.ToString(), newItems, ref nameOrValue, false, true) == System.Windows.Forms.DialogResult.OK)
                {
                    this.dataGridViewForExpression.Rows[this.dataGridViewForExpression.SelectedRowIndex].Cells[0].Value = ValleLia.Math.StringConvert.RemoveReturnCode(nameOrValue);
                }
            }
            else
            {
                dlg = new CustomExpressionsPropertyEditDialog();
                dlg.Title = "条件の編集";
                dlg.LoadedExternalPropertyNames = this.LoadedExternalPropertyNames;
                dlg.CustomPropertySettings = this.CustomPropertySettings;
                dlg.ZoneCategories = this.ZoneCategories;
                dlg.SelectedIndex = this.dataGridViewForExpression.SelectedRowIndex;
                dlg.SpuitEnable = this.SpuitEnable;
                StringCollection newItems = new StringCollection();
                for (int i = 0; i < this.dataGridViewForExpression.RowCount - 1; ++i)
                {
                    if (i != this.dataGridViewForExpression.SelectedRowIndex)
                    {
                        newItems.Add(this.dataGridViewForExpression.Rows[i].Cells[0].Value.ToString());
                    }
                }
                dlg.UsedValueList = newItems;
                System.Collections.Generic.List<CustomPropertyExpression> expressions
                    = (this.dataGridViewForExpression.Rows[this.dataGridViewForExpression.SelectedRowIndex].Tag as
                    System.Collections.Generic.List<CustomPropertyExpression>);
                dlg.SetExpressions(expressions);
                System.Windows.Forms.DialogResult result = ValleLia.Application.ModalDialog.Show(dlg);
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    CustomExpressionsPropertySetting setting = dlg.GetCustomExpressionsPropertySetting();
                    this.SetDataGridViewForExpression(setting.Expressions, this.dataGridViewForExpression.SelectedRowIndex);
                }
                else if (result == System.Windows.Forms.DialogResult.Abort)
                {
                    this.abortForm = dlg;
                    this.SpuitMultiple = dlg.SpuitMultiple;
                    base.DialogResult = System.Windows.Forms.DialogResult.Abort;
                    this.Close();
                    this.UpdateEnableControlsForExpression();
                    return;
                }
                this.abortForm = null;
            }
            this.UpdateEnableControlsForExpression();
        }

        /// <summary>
        /// Removes the first selected row. The button is enabled only for condition rows through
        /// UpdateEnableControlsForExpression, so the fallback row stays.
        /// </summary>
        private void FlatButtonDeleteExpression_ButtonClick(object sender, System.EventArgs e)
        {
            if (this.dataGridViewForExpression.SelectedRows.Count < 1)
            {
                GC.KeepAlive(this);
                return;
            }
            int index = this.dataGridViewForExpression.SelectedRows[0].Index;
            this.dataGridViewForExpression.Rows.RemoveAt(index);
            this.UpdateEnableControlsForExpression();
        }

        private void DataGridViewForExpression_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // Works from the grid's selected row, not the clicked cell, so it edits whatever row
            // is selected, including the fallback row.
            this.FlatButtonEditExpression_ButtonClick(null, null);
        }

        private void DataGridViewForExpression_SelectionChanged(object sender, System.EventArgs e)
        {
            this.UpdateEnableControlsForExpression();
        }

        private void DataGridViewForExpression_RowsMoveInserted(object sender,
          ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventArgs e)
        {
            this.UpdateEnableControlsForExpression();
        }

        /// <summary>
        /// Cancels a row move when the first moved row is the fallback row or lies past it, or when
        /// the target is past the last row. Example: with 4 rows, moving row 3 or targeting index 4
        /// is refused.
        /// </summary>
        private void DataGridViewForExpression_RowsMove(object sender, ValleLia.Forms.Controls.DataGridViewRowsMoveEventArgs e)
        {
            int lastIndex = this.dataGridViewForExpression.RowCount - 1;
            if (e.RowIndexes[0] >= lastIndex)
            {
                e.RowsMove = false;
            }
            if (e.TargetRowIndex >= this.dataGridViewForExpression.RowCount)
            {
                e.RowsMove = false;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Opens a new combination dialog, passing the item name and any entity names given through
        /// SetCheckedByEntityName for preselection. On OK, one row is added holding the format, its
        /// text, the checked targets and their display names.
        /// </summary>
        private void AddCombinationButton_ButtonClick(object sender, System.EventArgs e)
        {
            CustomCombinationPropertyEditDialog dlg = new CustomCombinationPropertyEditDialog();
            dlg.LoadedExternalPropertyNames = this.LoadedExternalPropertyNames;
            dlg.CustomPropertySettings = this.CustomPropertySettings;
            dlg.ZoneCategories = this.ZoneCategories;
            dlg.PropertyName = this.valueBoxName.Text;
            dlg.SelectedIndex = -1;
            if (!this.SpuitEnable)
            {
                dlg.HideSpuitButton();
            }
            if (this.entityNameList != null)
            {
                dlg.SetCheckedByEntityName(this.entityNameList);
            }
            System.Windows.Forms.DialogResult result = ValleLia.Application.ModalDialog.Show(dlg);
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                StringCollection targetList = dlg.GetCheckedTargetList();
                int rowIndex = this.dataGridViewForCombination.Rows.Add();
                this.dataGridViewForCombination.Rows[rowIndex].Cells[0].Tag = dlg.StringFormat;
                this.dataGridViewForCombination.Rows[rowIndex].Cells[0].Value = dlg.StringText;
                this.dataGridViewForCombination.Rows[rowIndex].Cells[1].Tag = targetList;
                StringCollection groupList = this.GetTranslationTargetList(targetList);
                this.dataGridViewForCombination.Rows[rowIndex].Cells[1].Value = ValleLia.Math.StringConvert.ToStringEntityList(groupList.ToArray());
            }
            else if (result == System.Windows.Forms.DialogResult.Abort)
            {
                this.abortForm = dlg;
                this.SpuitMultiple = true;
                base.DialogResult = System.Windows.Forms.DialogResult.Abort;
                this.Close();
                return;
            }
            this.abortForm = null;
        }

        private void EditCombinationButton_ButtonClick(object sender, System.EventArgs e)
        {
            if (this.dataGridViewForCombination.SelectedRows.Count < 1)
            {
                GC.KeepAlive(this);
                return;
            }
            int rowIndex = this.dataGridViewForCombination.SelectedRows[0].Index;
            CustomCombinationPropertyEditDialog dlg = new CustomCombinationPropertyEditDialog();
            dlg.LoadedExternalPropertyNames = this.LoadedExternalPropertyNames;
            dlg.CustomPropertySettings = this.CustomPropertySettings;
            dlg.ZoneCategories = this.ZoneCategories;
            dlg.PropertyName = this.valueBoxName.Text;
            dlg.StringFormat = this.dataGridViewForCombination.Rows[rowIndex].Cells[0].Tag.ToString();
            dlg.SelectedIndex = rowIndex;
            if (!this.SpuitEnable)
            {
                dlg.HideSpuitButton();
            }
            StringCollection targetList = this.dataGridViewForCombination.Rows[rowIndex].Cells[1].Tag as StringCollection;
            if (targetList != null)
            {
                // The row's target keys are expanded to entity IDs for the dialog's tree, and the
                // raw keys set its radio state.
                StringCollection pathList = ValleLia.Application.EntityInfos.GetIDsOfKey(targetList);
                dlg.SetCheckedByEntityPath((pathList));
                dlg.SetCheckedRadioButton(targetList);
            }
            System.Windows.Forms.DialogResult result = ValleLia.Application.ModalDialog.Show(dlg);
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                StringCollection newTarget = dlg.GetCheckedTargetList();
                this.dataGridViewForCombination.Rows[rowIndex].Cells[0].Tag = dlg.StringFormat;
                this.dataGridViewForCombination.Rows[rowIndex].Cells[0].Value = dlg.StringText;
                this.dataGridViewForCombination.Rows[rowIndex].Cells[1].Tag = newTarget;
                StringCollection groupList = this.GetTranslationTargetList(newTarget);
                this.dataGridViewForCombination.Rows[rowIndex].Cells[1].Value = ValleLia.Math.StringConvert.ToStringEntityList(groupList.ToArray());
            }
            else if (result == System.Windows.Forms.DialogResult.Abort)
            {
                this.abortForm = dlg;
                this.SpuitMultiple = true;
                base.DialogResult = System.Windows.Forms.DialogResult.Abort;
                this.Close();
                return;
            }
            this.abortForm = null;
        }

        private void DeleteCombinationButton_ButtonClick(object sender, System.EventArgs e)
        {
            if (this.dataGridViewForCombination.SelectedRows.Count < 1)
            {
                GC.KeepAlive(this);
                return;
            }
            int index = this.dataGridViewForCombination.SelectedRows[0].Index;
            this.dataGridViewForCombination.Rows.RemoveAt(index);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Edit and delete are enabled exactly while the grid has rows. The RowsRemoved handler
        /// below repeats this, so the buttons follow every add and remove.
        /// </summary>
        private void DataGridViewForCombination_RowsAdded(object sender,
            System.Windows.Forms.DataGridViewRowsAddedEventArgs e)
        {
            bool visible = false;
            if (0 < this.dataGridViewForCombination.Rows.Count)
            {
                visible = true;
            }
            this.editCombinationButton.Enabled = visible;
            this.deleteCombinationButton.Enabled = visible;
            GC.KeepAlive(this);
        }

        private void DataGridViewForCombination_RowsRemoved(object sender,
            System.Windows.Forms.DataGridViewRowsRemovedEventArgs e)
        {
            bool visible = false;
            if (0 < this.dataGridViewForCombination.Rows.Count)
            {
                visible = true;
            }
            this.editCombinationButton.Enabled = visible;
            this.deleteCombinationButton.Enabled = visible;
            GC.KeepAlive(this);
        }

        #endregion // UI event

        /// <summary>
        /// Set by the caller before showing. When false, this form's spuit button is hidden, and so
        /// is the one in each child dialog it opens.
        /// </summary>
        public bool SpuitEnable;

        /// <summary>
        /// Written on every Abort path: false for single property selection, true for the spuit
        /// button and the combination dialog, and copied from the expression dialog. It is public,
        /// and this form only writes it.
        /// </summary>
        public bool SpuitMultiple;

        private static StringCollection expanded;

        /// <summary>
        /// Backing store for UsedNameDic, with keys already converted by ConvertCategoryName; null
        /// until the setter runs.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, StringCollection> usedNameDic;

        /// <summary>
        /// The child dialog that last ended with Abort. OnShown reopens it and SpuitedProperty
        /// fills it, and it is reset to null once that child ends with OK or Cancel.
        /// </summary>
        private System.Windows.Forms.Form abortForm;

        /// <summary>
        /// Index of the formula link to replace when a stored property selection dialog returns OK;
        /// -1 means insert at the caret instead.
        /// </summary>
        private int abortFormInsertIndex;

        /// <summary>
        /// This and the next two fields are handed to every child dialog this form opens.
        /// </summary>
        public LoadedExternalPropertyNames LoadedExternalPropertyNames;

        public CustomPropertySettings CustomPropertySettings;

        public System.Collections.Specialized.StringCollection ZoneCategories;

        /// <summary>
        /// Set by SetCheckedByEntityName and passed on to each new combination dialog for
        /// preselection; null when that method was never called.
        /// </summary>
        private string[] entityNameList;
    }
}
