/*
 * Handles the events of the parts search dialog and defines the models that the search runs on.
 * The event handlers open drop-down lists for the cells of the condition grid and write the picked
 * entry into the current row. They also add and delete condition rows, step through the base
 * entities, enable OK from the list selection and copy property rows to the clipboard. A search
 * tests each SearchItem against a tree of MatchingExpression nodes; each node returns whether the
 * item matches and adds the names of matching properties to two sets that the caller supplies.
 * ImageStore caches PNG images that it looks up by key across a list of directories.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using DataGridView = ValleLia.Forms.Controls.DataGridView;
using Exception = System.Exception;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Parts {
    public partial class PartsSearchDialog : Form, IMoveFocusByEnterKey {
        /// <summary>
        /// The sender is the cell that was clicked, not the grid; any other sender does nothing.
        /// The cell rectangle is in grid coordinates, and it is moved by the grid's Location turned
        /// into screen coordinates through the form, so the list opens under the cell. A new list
        /// box is made on each call, and its Selected handler writes to the grid's CurrentRow, so
        /// that row must still be the clicked one.
        /// </summary>
        private void DropDownConditionType(object sender, DataGridViewCellEventArgs e) {
            DataGridViewCustomTextCell cell = sender as DataGridViewCustomTextCell;
            if (cell != null) {
                Rectangle rect = this.conditionDataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
                Point point = this.conditionDataGridView.Location;
                Point screenPoint = this.PointToScreen(point);
                rect.Offset(screenPoint);

                var dropDownListBox = new DropDownFormListBox();
                dropDownListBox.SetDropDownItems(ConditionTypeNames);
                dropDownListBox.CalcBounds(rect);
                dropDownListBox.Selected += ConditionTypeSelected;
                dropDownListBox.Show();
            }
        }

        /// <summary>
        /// Entry 0 of the name list is the wildcard "*", and entry i (for i ≥ 1) is
        /// conditionNameHistories[i - 1]. So the list has Count + 1 entries: with 3 histories,
        /// Index 3 writes history[2] and Index 4 is ignored.
        /// </summary>
        private void ConditionNameSelected(object sender, SelectedIndexEventArgs e) {
            if (e.Index >= 0) {
                var conditionNames = this.conditionNameHistories;
                var length = conditionNames.Count;
                if (e.Index <= length) {
                    var currentRow = this.conditionDataGridView.CurrentRow;
                    var value = e.Index == 0 ? "*" : conditionNames[e.Index - 1];
                    currentRow.Cells[ConditionNameColumnIndex].Value = value;
                }
            }
        }

        /// <summary>
        /// Unlike the name list, there is no wildcard entry here: Index maps straight to
        /// conditionValueHistories, and only the range [0, Count) is accepted.
        /// </summary>
        private void ConditionValueSelected(object sender, SelectedIndexEventArgs e) {
            if (e.Index >= 0) {
                var conditionValues = this.conditionValueHistories;
                var length = conditionValues.Count;
                if (e.Index < length) {
                    var currentRow = this.conditionDataGridView.CurrentRow;
                    currentRow.Cells[ConditionValueColumnIndex].Value = conditionValues[e.Index];
                }
            }
        }

        /// <summary>
        /// The list position is cast straight to ConditionType, so ConditionTypeNames must be in
        /// the same order as the numeric values of the enum, or the wrong type is stored.
        /// </summary>
        private void ConditionTypeSelected(object sender, SelectedIndexEventArgs e)
        {
            if (e.Index >= 0) {
                var length = ConditionTypeNames.Length;
                if (e.Index < length) {
                    this.conditionDataGridView.CurrentRow.Cells[ConditionTypeColumnIndex].Value = (ConditionType)(e.Index);
                }
            }
        }

        /// <summary>
        /// Rows.Add returns the index of the new row. Making its first cell current scrolls it into
        /// view and makes it the CurrentRow, which the drop-down handlers write to.
        /// </summary>
        private void AddConditionButton_ButtonClick(object sender, EventArgs e)
        {
            var rowIndex = this.conditionDataGridView.Rows.Add();
            this.conditionDataGridView.SetFirstDisplayedScrollingRowIndex(rowIndex);
            this.conditionDataGridView.CurrentCell = this.conditionDataGridView[0, rowIndex];
        }

        /// <summary>
        /// Removes whichever row is current, so a current row must exist when the button is
        /// clicked.
        /// </summary>
        private void DeleteConditionButton_ButtonClick(object sender, EventArgs e)
        {
            var grid = this.conditionDataGridView;
            grid.Rows.Remove(grid.CurrentRow);
        }

        /// <summary>
        /// Flips the display mode; the TableMode setter does the switching of the view.
        /// </summary>
        private void DisplayModeButton_ButtonClick(object sender, EventArgs e) {
            this.TableMode = !this.TableMode;
        }

        /// <summary>
        /// Applies the chosen integer from the value box as the column count of the parts list.
        /// </summary>
        private void ColumnCountValueBox_SelectedIndexChanged(object sender, EventArgs e) {
            this.partsListView.ColumnCount = this.columnCountValueBox.ValueInteger;
        }

        /// <summary>
        /// Paging needs both the property and the image collections to be loaded, and pageIndex
        /// stops at 0. UpdateBaseEntity redraws for the new index.
        /// </summary>
        private void PrevEntityButton_ButtonClick(object sender, EventArgs e) {
            if (this.entityProperties != null && this.entityImages != null) {
                int index = this.pageIndex;
                if (index > 0) {
                    this.pageIndex = index - 1;
                    this.UpdateBaseEntity();
                }
            }
        }

        /// <summary>
        /// The upper bound comes from the property count only: with 3 entries, pageIndex stops at
        /// 2. The image collection is checked just for null.
        /// </summary>
        private void NextEntityButton_ButtonClick(object sender, EventArgs e) {
            var properties = this.entityProperties;
            var images = this.entityImages;
            if (properties != null && images != null) {
                int length = properties.Count - 1;
                int index = this.pageIndex;
                if (index < length) {
                    this.pageIndex = index + 1;
                    this.UpdateBaseEntity();
                }
            }
        }

        /// <summary>
        /// OK is enabled only while an item of the parts list is selected, so the dialog cannot
        /// return OK with nothing chosen.
        /// </summary>
        private void PartsListView_SelectedIndexChanged(object sender, EventArgs e) {
            bool enabled = this.partsListView.SelectedIndex >= 0;
            this.buttonOK.Enabled = enabled;
        }

        /// <summary>
        /// A left double-click on a selected item accepts the dialog just as OK does. Clicks with
        /// other buttons, or with no selection, are ignored.
        /// </summary>
        private void PartsListView_MouseDoubleClick(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left && this.partsListView.SelectedIndex >= 0) {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Copies the name (column 0) and value (column 1) of the current property row, joined by a
        /// space, e.g. "Width" and "100" give "Width 100". If one of the two is empty, only the
        /// other is copied, and if both are empty nothing is copied, because Clipboard.SetText
        /// rejects null or empty text. Cell values that are not strings count as empty.
        /// </summary>
        private void AllCopyContextMenuItem_Click(object sender, EventArgs e) {
            var dataGridView = this.propertyContextMenu.SourceControl as System.Windows.Forms.DataGridView;
            if (dataGridView != null) {
                var value1 = dataGridView.CurrentRow.Cells[0].Value as string;
                var value2 = dataGridView.CurrentRow.Cells[1].Value as string;
                if (string.IsNullOrEmpty(value1)) {
                    if (!string.IsNullOrEmpty(value2)) {
                        Clipboard.SetText(value2);
                    }
                }
                else if (string.IsNullOrEmpty(value2)) {
                    Clipboard.SetText(value1);
                }
                else {
                    Clipboard.SetText(value1 + " " + value2);
                }
            }
        }

        /// <summary>
        /// Copies only the name cell, and is skipped when it is empty or not a string so that
        /// SetText never gets empty text.
        /// </summary>
        private void NameCopyContextMenuItem_Click(object sender, EventArgs e) {
            var dataGridView = this.propertyContextMenu.SourceControl as System.Windows.Forms.DataGridView;
            if (dataGridView != null) {
                var value1 = dataGridView.CurrentRow.Cells[0].Value as string;
                if (!string.IsNullOrEmpty(value1)) {
                    Clipboard.SetText(value1);
                }
            }
        }

        /// <summary>
        /// Copies only the value cell, with the same guard against empty or non-string values.
        /// </summary>
        private void ValueCopyContextMenuItem_Click(object sender, EventArgs e) {
            var dataGridView = this.propertyContextMenu.SourceControl as System.Windows.Forms.DataGridView;
            if (dataGridView != null) {
                var value2 = dataGridView.CurrentRow.Cells[1].Value as string;
                if (!string.IsNullOrEmpty(value2)) {
                    Clipboard.SetText(value2);
                }
            }
        }

        /// <summary>
        /// A name/value pair of one part. The text value is turned into a number once, on first
        /// use, and then cached.
        /// </summary>
        private sealed class SearchProperty {
            private string name;
            private string value;
            private double valueDouble;
            private bool valueDoubleInitialized;

            public SearchProperty(string name, string value) {
                this.name = name;
                this.value = value;
                this.valueDouble = 0.0;
                this.valueDoubleInitialized = false;
            }

            public string Name => this.name;

            public string Value => this.value;

            /// <summary>
            /// An empty value gives NaN. Otherwise the text is parsed as is, and on failure the
            /// string returned by StringConvert.ToHalfNumber with NumberType.Real is parsed. NaN is
            /// set again when both fail, because a failed TryParse leaves 0 in the field. NaN is
            /// the mark that the numeric expressions use to skip a property.
            /// </summary>
            public double ValueDouble {
                get {
                    if (!this.valueDoubleInitialized) {
                        if (string.IsNullOrEmpty(this.value)) {
                            this.valueDouble = double.NaN;
                        }
                        else if (!double.TryParse(this.value, out this.valueDouble)) {
                            if (!double.TryParse(StringConvert.ToHalfNumber(this.value, StringConvert.NumberType.Real), out this.valueDouble)) {
                                this.valueDouble = double.NaN;
                            }
                        }
                        this.valueDoubleInitialized = true;
                    }
                    return this.valueDouble;
                }
            }
        }

        /// <summary>
        /// One candidate part with its ID, base part ID and group key. Its property list starts
        /// empty and is filled by the caller before the expressions test it.
        /// </summary>
        private sealed class SearchItem {
            private PartsID partsID;
            private PartsID basePartsID;
            private string aggregateGroupKey;
            private List<SearchProperty> properties;

            public SearchItem(PartsID partsID, PartsID basePartsID, string aggregateGroupKey) {
                this.partsID = partsID;
                this.basePartsID = basePartsID;
                this.aggregateGroupKey = aggregateGroupKey;
                this.properties = new List<SearchProperty>();
            }

            public PartsID PartsID => this.partsID;

            public PartsID BasePartsID => this.basePartsID;

            public string AggregateGroupKey => this.aggregateGroupKey;

            public List<SearchProperty> Properties => this.properties;
        }

        /// <summary>
        /// Base of the expression tree. IsMatch returns whether the item matches and, only on a
        /// match, adds property names to the two caller sets: names picked by a target name and
        /// names whose value hit. All text comparisons use the ja-JP culture and ignore case and
        /// width, so full-width and half-width forms of the same character count as equal.
        /// </summary>
        private abstract class MatchingExpression {
            /// <summary>
            /// One CompareInfo instance is shared by all expressions.
            /// </summary>
            private static readonly System.Globalization.CompareInfo CompareInfo = System.Globalization.CompareInfo.GetCompareInfo("ja-JP");

            public abstract bool IsMatch(SearchItem searchItem, HashSet<string> hitPropNamesByTarget, HashSet<string> hitPropNamesByValue);

            /// <summary>
            /// Equal when the culture comparison gives 0 under the width- and case-insensitive
            /// options.
            /// </summary>
            protected bool StringEquals(string string1, string string2) {
                bool result = CompareInfo.Compare(string1, string2, System.Globalization.CompareOptions.IgnoreWidth | System.Globalization.CompareOptions.IgnoreCase) == 0;
                return result;
            }

            /// <summary>
            /// True when value is found anywhere in source. An empty value is found at index 0, so
            /// an empty target or search text "contains" every string.
            /// </summary>
            protected bool StringContains(string source, string value) {
                bool result = CompareInfo.IndexOf(source, value, System.Globalization.CompareOptions.IgnoreWidth | System.Globalization.CompareOptions.IgnoreCase) >= 0;
                return result;
            }
        }

        /// <summary>
        /// Matches every item and adds no hit names. It serves as a condition that is always met.
        /// </summary>
        private sealed class TrueExpression : MatchingExpression {
            public override bool IsMatch(SearchItem searchItem, HashSet<string> hitPropNamesByTarget, HashSet<string> hitPropNamesByValue) {
                return true;
            }
        }

        /// <summary>
        /// With no Target, the value test runs on every property, and each hit name goes only into
        /// the by-value set. With a Target, only properties whose name equals it
        /// (ExactMatchForTarget) or contains it are tested, and hits go into both sets; properties
        /// with a null name are skipped. The loop does not stop at the first hit, so every matching
        /// property name is collected.
        /// </summary>
        private abstract class TextMatchingExpression : MatchingExpression {
            private string target;
            private string value;
            private bool exactMatchForTarget;

            public string Target { get => this.target; set => this.target = value; }
            public string Value { get => this.value; set => this.value = value; }
            public bool ExactMatchForTarget { get => this.exactMatchForTarget; set => this.exactMatchForTarget = value; }

            /// <summary>
            /// The value test that each subclass supplies; it sees only the property's text value.
            /// </summary>
            protected abstract bool IsMatch(string propertyValue);

            public override bool IsMatch(SearchItem searchItem, HashSet<string> hitPropNamesByTarget, HashSet<string> hitPropNamesByValue) {
                bool result = false;
                var target2 = this.target;
                if (target2 == null) {
                    foreach (var property in searchItem.Properties) {
                        if (this.IsMatch(property.Value)) {
                            hitPropNamesByValue.Add(property.Name);
                            result = true;
                        }
                    }
                }
                else {
                    foreach (var property in searchItem.Properties) {
                        var propertyName = property.Name;
                        if (propertyName != null) {
                            if (this.exactMatchForTarget) {
                                if (!this.StringEquals(propertyName, target2)) {
                                    continue;
                                }
                            }
                            else {
                                if (!this.StringContains(propertyName, target2)) {
                                    continue;
                                }
                            }
                            if (this.IsMatch(property.Value)) {
                                hitPropNamesByTarget.Add(propertyName);
                                hitPropNamesByValue.Add(propertyName);
                                result = true;
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// An empty search value matches only empty or null property values. A non-empty search
        /// value never matches an empty property and otherwise needs equality ignoring case and
        /// width.
        /// </summary>
        private sealed class ExactMatchExpression : TextMatchingExpression {
            protected sealed override bool IsMatch(string propertyValue) {
                if (string.IsNullOrEmpty(this.Value)) {
                    bool result = string.IsNullOrEmpty(propertyValue);
                    return result;
                }
                else {
                    if (string.IsNullOrEmpty(propertyValue)) {
                        return false;
                    }
                    else {
                        bool result = this.StringEquals(propertyValue, this.Value);
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// The exact inverse of the exact match in each case: an empty search value matches any
        /// non-empty property, and a non-empty search value matches empty properties and unequal
        /// text.
        /// </summary>
        private sealed class NotExactMatchExpression : TextMatchingExpression {
            protected sealed override bool IsMatch(string propertyValue) {
                if (string.IsNullOrEmpty(this.Value)) {
                    bool result = !string.IsNullOrEmpty(propertyValue);
                    return result;
                }
                else {
                    if (string.IsNullOrEmpty(propertyValue)) {
                        return true;
                    }
                    else {
                        bool result = !this.StringEquals(propertyValue, this.Value);
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// An empty search value matches every property, even an empty one, so with no Target each
        /// property name lands in the by-value set. An empty property never contains a non-empty
        /// search value.
        /// </summary>
        private sealed class ContainsExpression : TextMatchingExpression {
            protected sealed override bool IsMatch(string propertyValue) {
                if (string.IsNullOrEmpty(this.Value)) {
                    return true;
                }
                else {
                    if (string.IsNullOrEmpty(propertyValue)) {
                        return false;
                    }
                    else {
                        bool result = this.StringContains(propertyValue, this.Value);
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// An empty search value matches nothing, the inverse of the contains test. An empty
        /// property counts as not containing a non-empty search value.
        /// </summary>
        private sealed class NotContainsExpression : TextMatchingExpression {
            protected sealed override bool IsMatch(string propertyValue) {
                if (string.IsNullOrEmpty(this.Value)) {
                    return false;
                }
                else {
                    if (string.IsNullOrEmpty(propertyValue)) {
                        return true;
                    }
                    else {
                        bool result = !this.StringContains(propertyValue, this.Value);
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// A NaN search value makes the whole expression fail. Properties whose value is NaN (empty
        /// or not numeric) are skipped rather than compared, so NotEquals 5 does not match a
        /// property "abc". Target filtering and the recording of hit names work as in the text
        /// expressions.
        /// </summary>
        private abstract class NumericCompareExpression : MatchingExpression {
            private string target;
            private double value;
            private bool exactMatchForTarget;

            public string Target { get => this.target; set => this.target = value; }
            public double Value { get => this.value; set => this.value = value; }
            public bool ExactMatchForTarget { get => this.exactMatchForTarget; set => this.exactMatchForTarget = value; }

            protected abstract bool IsMatch(double propertyValue);

            public override bool IsMatch(SearchItem searchItem, HashSet<string> hitPropNamesByTarget, HashSet<string> hitPropNamesByValue) {
                double value = this.Value;
                if (double.IsNaN(value)) {
                    return false;
                }
                else {
                    bool result = false;
                    var target = this.target;
                    if (target == null) {
                        foreach (var property in searchItem.Properties) {
                            var propertyValue = property.ValueDouble;
                            if (!double.IsNaN(propertyValue)) {
                                if (this.IsMatch(propertyValue)) {
                                    hitPropNamesByValue.Add(property.Name);
                                    result = true;
                                }
                            }
                        }
                    }
                    else {
                        foreach (var property in searchItem.Properties) {
                            var propertyName = property.Name;
                            if (propertyName != null) {
                                if (this.exactMatchForTarget) {
                                    if (!this.StringEquals(propertyName, target)) {
                                        continue;
                                    }
                                }
                                else {
                                    if (!this.StringContains(propertyName, target)) {
                                        continue;
                                    }
                                }
                                var propertyValue = property.ValueDouble;
                                if (!double.IsNaN(propertyValue)) {
                                    if (this.IsMatch(propertyValue)) {
                                        hitPropNamesByTarget.Add(propertyName);
                                        hitPropNamesByValue.Add(propertyName);
                                        result = true;
                                    }
                                }
                            }
                        }
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Exact double equality after parsing, so "1" and "1.0" match because both parse to 1.
        /// </summary>
        private sealed class EqualsExpression : NumericCompareExpression {
            protected sealed override bool IsMatch(double propertyValue) {
                return propertyValue == this.Value;
            }
        }

        private sealed class NotEqualsExpression : NumericCompareExpression {
            protected sealed override bool IsMatch(double propertyValue) {
                return propertyValue != this.Value;
            }
        }

        /// <summary>
        /// Strict comparison, e.g. a property "12" against Value 10 matches, while "10" does not.
        /// </summary>
        private sealed class GreaterExpression : NumericCompareExpression {
            protected sealed override bool IsMatch(double propertyValue) {
                return propertyValue > this.Value;
            }
        }

        /// <summary>
        /// Includes the bound: "10" against Value 10 matches.
        /// </summary>
        private sealed class GreaterOrEqualsExpression : NumericCompareExpression {
            protected sealed override bool IsMatch(double propertyValue) {
                return propertyValue >= this.Value;
            }
        }

        /// <summary>
        /// Strict comparison, e.g. "8" against Value 10 matches, while "10" does not.
        /// </summary>
        private sealed class LessExpression : NumericCompareExpression {
            protected sealed override bool IsMatch(double propertyValue) {
                return propertyValue < this.Value;
            }
        }

        /// <summary>
        /// Includes the bound: "10" against Value 10 matches.
        /// </summary>
        private sealed class LessOrEqualsExpression : NumericCompareExpression {
            protected sealed override bool IsMatch(double propertyValue) {
                return propertyValue <= this.Value;
            }
        }

        /// <summary>
        /// A node with two operands, either of which may be null. A null operand is ignored, and
        /// when both are null the node never matches.
        /// </summary>
        private abstract class LogicalOperatorExpression : MatchingExpression {
            private MatchingExpression expression1;
            private MatchingExpression expression2;

            public MatchingExpression Expression1 { get => this.expression1; set => this.expression1 = value; }
            public MatchingExpression Expression2 { get => this.expression2; set => this.expression2 = value; }
        }

        /// <summary>
        /// Hits are gathered in local sets and merged into the caller's sets only when every
        /// non-null operand matches, so a failed AND leaves no partial hit names behind. If the
        /// first operand fails, the second is not evaluated. With one null operand, the node
        /// behaves as the other operand.
        /// </summary>
        private sealed class AndOperatorExpression : LogicalOperatorExpression {
            public sealed override bool IsMatch(SearchItem searchItem, HashSet<string> hitPropNamesByTarget, HashSet<string> hitPropNamesByValue) {
                var expression1 = this.Expression1;
                var expression2 = this.Expression2;
                if (expression1 == null && expression2 == null) {
                    return false;
                }
                else {
                    var thisHitPropNamesByTarget = new HashSet<string>();
                    var thisHitPropNamesByValue = new HashSet<string>();
                    if (expression1 != null && !expression1.IsMatch(searchItem, thisHitPropNamesByTarget, thisHitPropNamesByValue)) {
                        return false;
                    }
                    if (expression2 != null && !expression2.IsMatch(searchItem, thisHitPropNamesByTarget, thisHitPropNamesByValue)) {
                        return false;
                    }
                    hitPropNamesByTarget.UnionWith(thisHitPropNamesByTarget);
                    hitPropNamesByValue.UnionWith(thisHitPropNamesByValue);
                    return true;
                }
            }
        }

        /// <summary>
        /// Both operands are always evaluated, with no short circuit, and write straight into the
        /// caller's sets, so hit names from both sides are kept when both match. A failing leaf
        /// adds no names, so writing to the caller's sets directly does not record hits from a
        /// failed side.
        /// </summary>
        private sealed class OrOperatorExpression : LogicalOperatorExpression {
            public sealed override bool IsMatch(SearchItem searchItem, HashSet<string> hitPropNamesByTarget, HashSet<string> hitPropNamesByValue) {
                var expression1 = this.Expression1;
                var expression2 = this.Expression2;
                if (expression1 == null && expression2 == null) {
                    return false;
                }
                else {
                    bool result = false;
                    if (expression1 != null && expression1.IsMatch(searchItem, hitPropNamesByTarget, hitPropNamesByValue)) {
                        result = true;
                    }
                    if (expression2 != null && expression2.IsMatch(searchItem, hitPropNamesByTarget, hitPropNamesByValue)) {
                        result = true;
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Caches images by key. On a miss, it searches the directories in order for "key.png".
        /// Misses are cached as null, so a missing image is not searched for again until Add or
        /// ClearCache.
        /// </summary>
        private sealed class ImageStore {
            private readonly string[] paths;
            private ConcurrentDictionary<string, Image> cache;
            private readonly bool autoSave;
            private readonly Func<string, Image> loadFunc;

            public ImageStore(IEnumerable<string> paths, bool autoSave) {
                // The paths are made absolute once here, so later lookups do not depend on the
                // working directory.
                this.paths = paths.Select(Path.GetFullPath).ToArray();
                this.cache = new ConcurrentDictionary<string, Image>();
                this.autoSave = autoSave;
                // The delegate is created once and reused by each Find instead of being built from
                // the method group on every call.
                this.loadFunc = this.Load;
            }

            public ImageStore(string path, bool autoSave) {
                this.paths = new[] { Path.GetFullPath(path) };
                this.cache = new ConcurrentDictionary<string, Image>();
                this.autoSave = autoSave;
                this.loadFunc = this.Load;
            }

            public Image Find(string key) {
                // GetOrAdd runs Load only for keys not yet cached. Under concurrent calls Load may
                // run more than once for one key, and only one result is kept.
                return this.cache.GetOrAdd(key, this.loadFunc);
            }

            /// <summary>
            /// TryAdd stores a new key. TryUpdate with comparison value null replaces only an entry
            /// that holds null, such as a cached miss. An existing non-null image is never replaced
            /// and gives false. When auto-save is on, only non-null images are written to disk.
            /// </summary>
            public bool Add(string key, Image image) {
                if ((!this.cache.TryAdd(key, image)) && (!this.cache.TryUpdate(key, image, null))) {
                    return false;
                }
                if ((this.autoSave) && (image != null)) {
                    this.Save(key, image);
                }
                return true;
            }

            public void ClearCache() {
                this.cache.Clear();
            }

            /// <summary>
            /// The first directory that holds the file wins. Any exception while looking up or
            /// loading gives null, the same as no file found, and that null is then cached by Find.
            /// </summary>
            private Image Load(string key) {
                try {
                    foreach (var path in this.paths) {
                        string imagePath = Path.Combine(path, key + ".png");
                        if (File.Exists(imagePath)) {
                            return LoadImage(imagePath, false);
                        }
                    }
                }
                catch (Exception) {
                    return null;
                }
                return null;
            }

            /// <summary>
            /// Always writes to the first directory and creates it when needed. Failures are
            /// swallowed, so the image then stays only in the memory cache.
            /// </summary>
            private void Save(string key, Image image) {
                try {
                    var imagePath = Path.Combine(this.paths[0], key + ".png");
                    if (!Directory.Exists(this.paths[0])) {
                        Directory.CreateDirectory(this.paths[0]);
                    }
                    image.Save(imagePath, ImageFormat.Png);
                }
                catch (Exception) {
                }
            }
        }

        private sealed partial class SearchArgs {
            /// <summary>
            /// Flags choosing which sources of parts the search covers. These four have public
            /// accessors in this part of the class.
            /// </summary>
            private bool searchSystemParts;
            private bool searchUserParts;
            private bool searchMakerParts;
            private bool useSharingParts;
            private SpotPartsTreeLanguage language;
            /// <summary>
            /// Root of the expression tree; its IsMatch call decides for each item whether it
            /// matches and fills the hit-name sets.
            /// </summary>
            private MatchingExpression mainExpression;
            private string aggregateGroupKey;
            /// <summary>
            /// Token handed to the search so that it can be cancelled.
            /// </summary>
            private CancellationToken cancellationToken;
            private string prefixCodeList;
            private string typeSuffixCodeList;
            private string predefinedConditionString;
            private string aggregateGroupKeyPrefix;

            public bool SearchSystemParts { get => this.searchSystemParts; set => this.searchSystemParts = value; }
            public bool SearchUserParts { get => this.searchUserParts; set => this.searchUserParts = value; }
            public bool SearchMakerParts { get => this.searchMakerParts; set => this.searchMakerParts = value; }
            public bool UseSharingParts { get => this.useSharingParts; set => this.useSharingParts = value; }
        }
    }
}
