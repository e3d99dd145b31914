/*
 * A drawing-method panel for creating interim lines. It lets the user pick one of seven styles, a
 * limitless flag, a length with a recent-values dropdown, and a count used only by the parallel
 * and center styles. AcquireParameters loads this state from the application's Parameters store
 * and UpdateParameters writes it back. The limitless flag is stored under a separate key for the
 * cross style. A second instance set up with InitContextPanel hides the style selector and mirrors
 * its edits into the panel it was copied from, instead of raising its own ValueChanged.
 */
using ValleLia.Forms.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities.General;
using ValleLia.Forms;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 補助線作成方法コントロール
    /// </summary>
    public class InterimLineCreatePanel : UserControl, ICommandChildPanel
    {
        /// <summary>
        /// <see cref="StyleFlag"/>に使う値。
        /// </summary>
        const int ObliqueStyle = 0,
            HorizonStyle = 1,
            VerticalStyle = 2,
            CrossStyle = 3,
            ParallelStyle = 4,
            DirectStyle = 5,
            CenterStyle = 6;
        /// <summary>
        /// While true, the style combo's change handler returns at once, so setting the style
        /// during construction neither raises StyleChanged nor touches Parameters.
        /// </summary>
        bool initialize = false;
        /// <summary>
        /// Style that was active before the current combo change; the handler compares it with the
        /// new style to decide what state to save and restore.
        /// </summary>
        int lastStyleFlag = 0;
        /// <summary>
        /// Panel this instance was copied from by InitContextPanel; null for a primary panel. When
        /// set, edits are written into it instead of raising ValueChanged.
        /// </summary>
        InterimLineCreatePanel contextPanel = null;
        /// <summary>
        /// Marks "no style chosen": StyleFlag then reports -1 even though the combo itself holds
        /// index 0.
        /// </summary>
        bool isStyleNull = false;
        private CheckBox checkBoxLimitless;
        private FlatComboBox styleFlatComboBox;
        private ValueBox valueBoxLength;
        private ValueBox valueBoxNum;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Counts are kept per style, so the shared number box can show the center count or the
        /// parallel count depending on the style.
        /// </summary>
        int centerNum = 1;
        int parallelNum = 1;
        /// <summary>
        /// 長さ入力履歴。
        /// </summary>
        List<double> histories = null;
        /// <summary>
        /// An empty styleName leaves the style unset (StyleFlag -1), and AcquireParameters later
        /// loads the stored style name; in that case lastStyleFlag also starts at -1.
        /// </summary>
        public InterimLineCreatePanel(string styleName)
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            Text = "作図方法";
            histories = new List<double>();
            valueBoxNum.MaxLength = 5;
            for (int x = 1; x <= 20; x++)
                valueBoxNum.Items.Add(x);
            // StyleFlag treats the combo's Selected value as one of the style constants, so these
            // items are added in constant order, Oblique (0) through Center (6).
            styleFlatComboBox.AddButtonItem(
                0,
                0,
                "２点指定",
                "Cmd.General.InterimLineCreate.Oblique");
            styleFlatComboBox.AddButtonItem(
                1,
                0,
                "水平",
                "Cmd.General.InterimLineCreate.Horizon");
            styleFlatComboBox.AddButtonItem(
                1,
                1,
                "垂直",
                "Cmd.General.InterimLineCreate.Vertical");
            styleFlatComboBox.AddButtonItem(
                1,
                2,
                "十字",
                "Cmd.General.InterimLineCreate.Cross");
            styleFlatComboBox.AddButtonItem(
                2,
                0,
                "平行",
                "Cmd.General.InterimLineCreate.Parallel");
            styleFlatComboBox.AddButtonItem(
                2,
                1,
                "直交",
                "Cmd.General.InterimLineCreate.Direct");
            styleFlatComboBox.AddButtonItem(
                2,
                2,
                "等分線",
                "Cmd.General.InterimLineCreate.Center");
            // The initialize guard wraps only the style assignment, so the combo handler skips it;
            // lastStyleFlag then records the starting style.
            initialize = true;
            StyleName = styleName;
            lastStyleFlag = StyleFlag;
            initialize = false;
        }

        /// <summary>
        /// 作図方法のスタイル名。<see cref="StyleFlag"/>を設定する。
        /// </summary>
        public string StyleName
        {
            get
            {
                // Any flag outside 0..6, including -1 for an unset style, maps to an empty name.
                if (StyleFlag == ObliqueStyle) return "Oblique";
                if (StyleFlag == HorizonStyle) return "Horizon";
                if (StyleFlag == VerticalStyle) return "Vertical";
                if (StyleFlag == CrossStyle) return "Cross";
                if (StyleFlag == ParallelStyle) return "Parallel";
                if (StyleFlag == DirectStyle) return "Direct";
                if (StyleFlag == CenterStyle) return "Center";
                return "";
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // A non-empty name that matches none of these leaves the current selection
                    // unchanged but still clears the unset marker.
                    if (value == "Oblique")
                        StyleFlag = ObliqueStyle;
                    else if (value == "Horizon")
                        StyleFlag = HorizonStyle;
                    else if (value == "Vertical")
                        StyleFlag = VerticalStyle;
                    else if (value == "Cross")
                        StyleFlag = CrossStyle;
                    else if (value == "Parallel")
                        StyleFlag = ParallelStyle;
                    else if (value == "Direct")
                        StyleFlag = DirectStyle;
                    else if (value == "Center")
                        StyleFlag = CenterStyle;
                    isStyleNull = false;
                }
                else
                {
                    StyleFlag = -1;
                    isStyleNull = true;
                }
            }
        }

        /// <summary>
        /// コントロールに設定されている作図方法スタイルにより、<see cref="StyleFlag"/>の値を取得する。
        /// </summary>
        public int StyleFlag
        {
            get
            {
                // The unset marker takes precedence over the combo's actual index.
                if (isStyleNull) return -1;
                var returnValue = styleFlatComboBox.Selected;
                GC.KeepAlive(this);
                return returnValue;
            }
            set
            {
                // A negative value marks the style as unset and parks the combo on index 0, so the
                // control always shows a valid item.
                if (value < 0)
                {
                    isStyleNull = true;
                    styleFlatComboBox.Selected = 0;
                }
                else
                {
                    isStyleNull = false;
                    styleFlatComboBox.Selected = value;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 斜線が選択されているか、選択値を取得する。
        /// </summary>
        public bool IsOblique => StyleFlag == ObliqueStyle;

        /// <summary>
        /// 水平線が選択されているか、選択値を取得する。
        /// </summary>
        public bool IsHorizon => StyleFlag == HorizonStyle;

        /// <summary>
        /// 垂直線が選択されているか、選択値を取得する。
        /// </summary>
        public bool IsVertical => StyleFlag == VerticalStyle;

        /// <summary>
        /// 十字線が選択されているか、選択値を取得する。
        /// </summary>
        public bool IsCross => StyleFlag == CrossStyle;

        /// <summary>
        /// 平行線が選択されているか、選択値を取得する。
        /// </summary>
        public bool IsParallel => StyleFlag == ParallelStyle;

        /// <summary>
        /// 直交線が選択されているか、選択値を取得する。
        /// </summary>
        public bool IsDirect => StyleFlag == DirectStyle;

        /// <summary>
        /// 等分線が選択されているか、選択値を取得する。
        /// </summary>
        public bool IsCenter => StyleFlag == CenterStyle;

        /// <summary>
        /// Whether the line has no length limit; SetComboEnable uses it to disable the length box.
        /// </summary>
        public bool IsLimitless
        {
            get
            {
                var returnValue = checkBoxLimitless.Checked;
                GC.KeepAlive(this);
                return returnValue;
            }
            set
            {
                checkBoxLimitless.Checked = value;
                GC.KeepAlive(this);
            }
        }

        public double Length
        {
            get
            {
                var returnValue = valueBoxLength.ValueDouble;
                GC.KeepAlive(this);
                return returnValue;
            }
            set
            {
                // AddHistory restores the box's previous value when it finishes, so the new value
                // must be assigned after it.
                AddHistory(value);
                valueBoxLength.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Raw integer from the number box, not clamped; ParallelNum below is the clamped form.
        /// </summary>
        public int Num
        {
            get
            {
                var returnValue = valueBoxNum.ValueInteger;
                GC.KeepAlive(this);
                return returnValue;
            }
        }

        /// <summary>
        /// Clamped to at least 1, so a box value of 0 reads as 1.
        /// </summary>
        public int ParallelNum { get { var returnValue = System.Math.Max(valueBoxNum.ValueInteger, 1); GC.KeepAlive(this); return returnValue; } }

        /// <summary>
        /// 入力履歴を追加する。
        /// </summary>
        public void AddHistory(double height)
        {
            // A repeated value is moved to the end, so the list stays ordered from oldest to most
            // recently used without duplicates.
            if (histories.Contains(height)) histories.Remove(height);
            histories.Add(height);
            // Refilling the dropdown items may disturb the displayed value, so it is saved here
            // and put back at the end.
            double value = valueBoxLength.ValueDouble;
            valueBoxLength.Items.Clear();
            var items = new List<double>();
            items.AddRange(histories);
            // The dropdown shows values largest first, e.g. a history of 300, 1500, 900 is listed
            // as 1500, 900, 300.
            items.Sort();
            items.Reverse();
            foreach (var item in items) valueBoxLength.Items.Add(item);
            valueBoxLength.ValueDouble = value;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Two-point lines take their length from the points, so the length box is always disabled
        /// for that style; other styles disable it only when limitless is checked.
        /// </summary>
        public void SetComboEnable()
        {
            if (IsOblique)
            {
                valueBoxLength.Enabled = false;
            }
            else
            {
                valueBoxLength.Enabled = !checkBoxLimitless.Checked;
            }
            valueBoxNum.Visible = IsCenter || IsParallel;
            GC.KeepAlive(this);
        }

        #region ICommandChildPanel メンバ

        public event EventHandler StyleChanged;
        public event EventHandler ValueChanged;

        public virtual void AcquireParameters()
        {
            // Assigning Length also adds the stored length to the history; 1500 is used when no
            // value is stored.
            Length = Parameters.GetDouble("CmdPanel.General.InterimLineCreatePanel.Length", 1500.0);
            centerNum = Parameters.GetInt32("CmdPanel.General.InterimLineCreatePanel.Num", 1);
            parallelNum = Parameters.GetInt32("CmdPanel.General.InterimLineCreatePanel.ParallelNum", 1);
            // Up to ten history entries are read from keys Length0 to Length9 in that order, which
            // rebuilds the oldest-to-newest order that UpdateParameters saved.
            for (int i = 0; i < 10; i++)
            {
                if (Parameters.ContainsKey("CmdPanel.General.InterimLineCreatePanel.Length" + i))
                    AddHistory(Parameters.GetDouble(
                        "CmdPanel.General.InterimLineCreatePanel.Length" + i, 0.0));
            }
            // While the style is still unset, StyleFlag is -1, so IsCross is false and the
            // non-cross key is read here.
            if (IsCross)
            {
                IsLimitless = Parameters.GetBoolean(
                    "CmdPanel.General.InterimLineCreatePanel.IsLimitlessCross", true);
            }
            else
            {
                IsLimitless = Parameters.GetBoolean(
                    "CmdPanel.General.InterimLineCreatePanel.IsLimitless", true);
            }
            if (isStyleNull)
            {
                StyleName = Parameters.GetString("CmdPanel.General.InterimLineCreatePanel.StyleName", "Oblique");
            }
            // The count box is refreshed only after the style is known, because the style decides
            // which stored count it shows.
            ReflectNumToControl();
            SetComboEnable();
        }

        public virtual void UpdateParameters()
        {
            // Copies the count currently shown into the field for the active style, so the value
            // being edited is the one saved.
            FlushCurrentNum();

            Parameters.set_Double("CmdPanel.General.InterimLineCreatePanel.Length", Length);
            Parameters.set_Int32("CmdPanel.General.InterimLineCreatePanel.Num", centerNum);
            Parameters.set_Int32("CmdPanel.General.InterimLineCreatePanel.ParallelNum", parallelNum);

            // Only the last ten history entries are saved. With 13 entries, j is 3 and
            // histories[3] to histories[12] go to Length0 to Length9. With 10 or fewer, all
            // entries are saved from index 0.
            int itemCount = histories.ToArray().Length;
            for (int i = 0, j = (itemCount - 10); i < itemCount; i++)
            {
                if (itemCount > 10)
                {
                    List<double> historiesList = histories;
                    Parameters.set_Double(
                        "CmdPanel.General.InterimLineCreatePanel.Length" + i,
                        historiesList[j + i]);
                }
                else
                {
                    List<double> historiesList = histories;
                    Parameters.set_Double(
                        "CmdPanel.General.InterimLineCreatePanel.Length" + i,
                        historiesList[i]);
                }
                // Caps the writes at ten keys, whatever the history size.
                if (i + 1 >= 10)
                    break;
            }
            // The limitless flag is saved under the key of the current style group, cross or
            // non-cross.
            if (IsCross)
            {
                Parameters.set_Boolean(
                    "CmdPanel.General.InterimLineCreatePanel.IsLimitlessCross",
                    IsLimitless);
            }
            else
            {
                Parameters.set_Boolean(
                    "CmdPanel.General.InterimLineCreatePanel.IsLimitless",
                    IsLimitless);
            }
            Parameters.set_String(
                "CmdPanel.General.InterimLineCreatePanel.StyleName",
                StyleName);
            GC.KeepAlive(this);
        }
        #endregion

        /// <summary>
        /// Turns this panel into a compact copy of control. It hides the style combo, shifts the
        /// other controls left by the combo's width, and copies control's style, flags, counts,
        /// length and dropdown items. Its own history list is not filled.
        /// </summary>
        public void InitContextPanel(InterimLineCreatePanel control)
        {
            styleFlatComboBox.Visible = false;
            checkBoxLimitless.Left -= styleFlatComboBox.Width;
            valueBoxLength.Left -= styleFlatComboBox.Width;
            valueBoxNum.Left -= styleFlatComboBox.Width;
            Width -= styleFlatComboBox.Width;

            // The source's shown count is flushed first so the copied centerNum and parallelNum
            // include any value the user has not yet committed.
            control.FlushCurrentNum();
            // The combo was hidden above, so the change handler's visibility check skips its
            // save-and-notify logic for this assignment.
            styleFlatComboBox.Selected = control.styleFlatComboBox.Selected;
            IsLimitless = control.IsLimitless;
            centerNum = control.centerNum;
            parallelNum = control.parallelNum;
            valueBoxLength.ValueDouble = control.valueBoxLength.ValueDouble;
            for (int i = 0; i < control.valueBoxLength.Items.Count; i++)
            {
                var length = control.valueBoxLength;
                valueBoxLength.Items.Add(length.Items[i]);
            }
            valueBoxNum.ValueDouble = control.valueBoxNum.ValueDouble;
            // Overrides the copied box value with the stored count when the style is center or
            // parallel.
            ReflectNumToControl();
            SetComboEnable();
            // Linked last, so value changes made while copying raise this panel's events instead
            // of being written back into the source.
            contextPanel = control;
        }
        /// <summary>
        /// 等分線の個数、または等間隔線の間隔の値を保持する。
        /// </summary>
        public void FlushCurrentNum()
        {
            // ParallelNum is used here so a saved parallel count is never below 1; the center
            // count is stored as entered.
            if (IsParallel)
            {
                parallelNum = ParallelNum;
            }
            else if (IsCenter)
            {
                centerNum = Num;
            }
        }

        /// <summary>
        /// 等分線の個数、または等間隔線の間隔の値を、画面のコントロール上に設定する。
        /// </summary>
        public void ReflectNumToControl()
        {
            // Other styles leave the box untouched; SetComboEnable hides it for them.
            if (IsCenter)
            {
                valueBoxNum.ValueInteger = centerNum;
            }
            else if (IsParallel)
            {
                valueBoxNum.ValueInteger = parallelNum;
            }
            GC.KeepAlive(this);
        }

        private void checkBoxLimitless_CheckedChanged(object sender, EventArgs e)
        {
            SetComboEnable();
            // A context copy pushes the new state into the source panel. Setting the source's
            // checkbox runs the source's own handler, which raises its ValueChanged.
            if (contextPanel == null)
                ValueChanged?.Invoke(this, e);
            else
                contextPanel.IsLimitless = IsLimitless;
            GC.KeepAlive(this);
        }

        private void valueBoxLength_ValueChanged(object sender, EventArgs e)
        {
            if (contextPanel == null)
                ValueChanged?.Invoke(this, e);
            else
                contextPanel.valueBoxLength.ValueDouble = valueBoxLength.ValueDouble;
            GC.KeepAlive(this);
        }

        private void valueBoxNum_ValueChanged(object sender, EventArgs e)
        {
            if (contextPanel == null)
                ValueChanged?.Invoke(this, e);
            else
                contextPanel.valueBoxNum.ValueDouble = valueBoxNum.ValueDouble;
            GC.KeepAlive(this);
        }

        private void styleFlatComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // 通知発信はコンストラクタ完了後まで遅延させる
            if (initialize)
            {
                return;
            }
            // Runs only for a primary panel whose selector is shown; context copies and a hidden
            // combo skip all of this.
            if (contextPanel == null && styleFlatComboBox.Visible)
            {
                // Entering or leaving cross swaps limitless flags. For example, from Horizon to
                // Cross the current flag is stored under IsLimitless, and IsLimitlessCross is then
                // loaded, defaulting to true.
                if ((lastStyleFlag == CrossStyle && !IsCross)
                    || (lastStyleFlag != CrossStyle && IsCross))
                {
                    if (lastStyleFlag == CrossStyle)
                    {
                        Parameters.set_Boolean(
                            "CmdPanel.General.InterimLineCreatePanel.IsLimitlessCross",
                            IsLimitless);
                    }
                    else
                    {
                        Parameters.set_Boolean(
                            "CmdPanel.General.InterimLineCreatePanel.IsLimitless",
                            IsLimitless);
                    }
                    if (IsCross)
                    {
                        IsLimitless = Parameters.GetBoolean(
                            "CmdPanel.General.InterimLineCreatePanel.IsLimitlessCross", true);
                    }
                    else
                    {
                        IsLimitless = Parameters.GetBoolean(
                            "CmdPanel.General.InterimLineCreatePanel.IsLimitless", true);
                    }
                }
                // The number box still shows the old style's count at this point, so it is saved
                // before ReflectNumToControl replaces it with the new style's count.
                if (lastStyleFlag == ParallelStyle && !IsParallel)
                {
                    parallelNum = ParallelNum;
                }
                else if (lastStyleFlag == CenterStyle && !IsCenter)
                {
                    centerNum = Num;
                }
                ReflectNumToControl();
                SetComboEnable();
                StyleChanged?.Invoke(this, e);
                // Updated after StyleChanged subscribers run, so the next change compares against
                // this style.
                lastStyleFlag = StyleFlag;
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container is only disposed on an explicit Dispose call and when it
            // was created.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary> 
        /// デザイナのサポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InterimLineCreatePanel));
            checkBoxLimitless = new CheckBox();
            styleFlatComboBox = new FlatComboBox();
            valueBoxLength = new ValueBox();
            valueBoxNum = new ValueBox();
            SuspendLayout();
            // 
            // checkBoxLimitless
            // 
            resources.ApplyResources(checkBoxLimitless, "checkBoxLimitless");
            checkBoxLimitless.Name = "checkBoxLimitless";
            checkBoxLimitless.UseVisualStyleBackColor = true;
            checkBoxLimitless.CheckedChanged += new EventHandler(checkBoxLimitless_CheckedChanged);
            // 
            // styleFlatComboBox
            // 
            resources.ApplyResources(styleFlatComboBox, "styleFlatComboBox");
            styleFlatComboBox.DropDownStyle = FlatComboBox.DropDownStyleFlags.Full;
            styleFlatComboBox.FlatStyle = false;
            styleFlatComboBox.ItemImageKeyArray = new string[0];
            styleFlatComboBox.ItemWidth = 85;
            styleFlatComboBox.LargeImage = true;
            styleFlatComboBox.Name = "styleFlatComboBox";
            styleFlatComboBox.Selected = 0;
            styleFlatComboBox.ShowImage = true;
            styleFlatComboBox.Vertical = true;
            styleFlatComboBox.SelectedChanged += new EventHandler(styleFlatComboBox_SelectedChanged);
            // 
            // valueBoxLength
            // 
            resources.ApplyResources(valueBoxLength, "valueBoxLength");
            valueBoxLength.Name = "valueBoxLength";
            valueBoxLength.Style = ValueBoxStyle.DropDown;
            valueBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Size;
            valueBoxLength.ValueChanged += new EventHandler(valueBoxLength_ValueChanged);
            // 
            // valueBoxNum
            // 
            resources.ApplyResources(valueBoxNum, "valueBoxNum");
            valueBoxNum.Name = "valueBoxNum";
            valueBoxNum.Style = ValueBoxStyle.DropDown;
            valueBoxNum.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            valueBoxNum.ValueChanged += new EventHandler(valueBoxNum_ValueChanged);
            // 
            // InterimLineCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Controls.Add(valueBoxNum);
            Controls.Add(valueBoxLength);
            Controls.Add(styleFlatComboBox);
            Controls.Add(checkBoxLimitless);
            Name = "InterimLineCreatePanel";
            ResumeLayout(false);
        }

        #endregion
    }
}
