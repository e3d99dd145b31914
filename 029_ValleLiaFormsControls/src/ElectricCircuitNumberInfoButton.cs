/*
 * Builds a three-row input panel for a circuit number record: row one holds the board-name box and
 * a drop-down button, row two the circuit-type list and the circuit-number box, and row three
 * three subscript boxes with their labels. The constructor creates every child at fixed positions,
 * and OnLayout then places them in three equal rows, with the label column set by headlineWidth
 * and scaled by the factor that ScaleControl records. CircuitNumberInfo reads and writes all six
 * boxes as one ElectricCircuitNumberInfoEx, and the type list must first be filled through
 * CircuitTypeSetting, because types are matched by each item's Value string. Each box's change
 * handler stores which box changed in ChangedControl before it raises CircuitNumberInfoChanged,
 * and the button raises LoadDropDownButtonClicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;

using ValleLia.Math;
using ValleLia.Tools;
using Point = System.Drawing.Point;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 分電盤回路番号情報情報を表示する入力コントロールです。
    /// </summary>
    [Designer(typeof(ElectricCircuitNumberInfoButtonDesigner))]
    public class ElectricCircuitNumberInfoButton : Panel, IHelpTopic
    {
        /// <summary>
        /// 変更されたコントロールタイプを表現します。
        /// </summary>
        public enum ChangedControlType
        {
            /// <summary>
            /// Default value of the enum, so ChangedControl reads None until the first change
            /// handler runs.
            /// </summary>
            None,

            /// <summary>
            /// 盤名称　が変更された。
            /// </summary>
            ParentBoardName,

            /// <summary>
            /// 回路種類　が変更された。
            /// </summary>
            CircuitType,

            /// <summary>
            /// 回路番号　が変更された。
            /// </summary>
            CircuitNumberName,

            /// <summary>
            /// 添字　が変更された。
            /// </summary>
            CircuitNumberSubScript,

            /// <summary>
            /// 添字2　が変更された。
            /// </summary>
            CircuitNumberSubScript2,

            /// <summary>
            /// 添字3　が変更された。
            /// </summary>
            CircuitNumberSubScript3,
        }

        /// <summary>
        /// 設定を変更したときに発生するイベント
        /// </summary>
        [Description("設定を変更したときに発生するイベント")]
        [Category("ElectricCircuitNumberInfoButton")]
        public event EventHandler CircuitNumberInfoChanged;

        /// <summary>
        /// Raised by LoadDropDownButton_ButtonClick with the inner FlatButton as sender, not this
        /// panel.
        /// </summary>
        [Description("設定をロードするドロップダウンを押したときに発生するイベント")]
        [Category("ElectricCircuitNumberInfoButton")]
        public event EventHandler LoadDropDownButtonClicked;

        protected bool skipEvent;

        /// <summary>
        /// 最後に変更されたコントロール
        /// </summary>
        public ChangedControlType ChangedControl;

        /// <summary>
        /// 盤名称ラベル
        /// </summary>
        Label parentBoardNameLabel;

        /// <summary>
        /// 盤名称のコンボボックスです。
        /// </summary>
        [Browsable(true)]
        [Description("盤名称のコンボボックスです。")]
        [Category("コントロール")]
        public ValueBox ParentBoardNameValueBox
        {
            // Only a getter is offered: the box is created once in the constructor and cannot be
            // replaced, but callers and the designer can still change its properties and items.
            get { return parentBoardNameValueBox; }
        }
        ValueBox parentBoardNameValueBox;


        /// <summary>
        /// 回路番号ラベル
        /// </summary>
        Label circuitNumberLabel;

        /// <summary>
        /// 回路種類のコンボボックスです。
        /// </summary>
        [Browsable(true)]
        [Description("回路種類のコンボボックスです。")]
        [Category("コントロール")]
        public ValueBox CircuitTypeValueBox
        {
            // Filled by the CircuitTypeSetting setter with one item per ElectricCircuitType value.
            get { return circuitTypeValueBox; }
        }
        ValueBox circuitTypeValueBox;

        /// <summary>
        /// 回路番号のコンボボックスです。
        /// </summary>
        [Browsable(true)]
        [Description("回路番号のコンボボックスです。")]
        [Category("コントロール")]
        public ValueBox CircuitNumberNameValueBox
        {
            // Its items also serve as the history list kept by AddCircuitNumberNameHistory.
            get { return circuitNumberNameValueBox; }
        }
        ValueBox circuitNumberNameValueBox;

        /// <summary>
        /// 回路番号添字ラベル
        /// </summary>
        Label circuitNumberSubScriptLabel;

        /// <summary>
        /// 回路番号添字のコンボボックスです。
        /// </summary>
        [Browsable(true)]
        [Description("回路番号添字のコンボボックスです。")]
        [Category("コントロール")]
        public ValueBox CircuitNumberSubScriptValueBox
        {
            get { return circuitNumberSubScriptValueBox; }
        }
        ValueBox circuitNumberSubScriptValueBox;

        /// <summary>
        /// 回路番号添字2ラベル
        /// </summary>
        Label circuitNumberSubScript2Label;

        /// <summary>
        /// 回路番号添字2のコンボボックスです。
        /// </summary>
        [Browsable(true)]
        [Description("回路番号添字2のコンボボックスです。")]
        [Category("コントロール")]
        public ValueBox CircuitNumberSubScript2ValueBox
        {
            get { return circuitNumberSubScript2ValueBox; }
        }
        ValueBox circuitNumberSubScript2ValueBox;

        /// <summary>
        /// 回路番号添字3ラベル
        /// </summary>
        Label circuitNumberSubScript3Label;

        /// <summary>
        /// 回路番号添字3のコンボボックスです。
        /// </summary>
        [Browsable(true)]
        [Description("回路番号添字3のコンボボックスです。")]
        [Category("コントロール")]
        public ValueBox CircuitNumberSubScript3ValueBox
        {
            get { return circuitNumberSubScript3ValueBox; }
        }
        ValueBox circuitNumberSubScript3ValueBox;

        /// <summary>
        /// Spans rows one and two; OnLayout stretches it down to the bottom of circuitNumberLabel.
        /// </summary>
        FlatButton loadDropDownButton;

        /// <summary>
        /// ボタンです。
        /// </summary>
        [Browsable(true)]
        [Description("ボタンです。")]
        [Category("コントロール")]
        public FlatButton LoadDropDownButton
        {
            get { return loadDropDownButton; }
        }

        /// <summary>
        /// Starts empty to match the DefaultValue("") on HelpTopic, so the designer does not
        /// serialize an unchanged topic.
        /// </summary>
        string helpTopic = "";

        /// <summary>
        /// ヘルプのトピック
        /// </summary>
        [Browsable(true)]
        [Description("ヘルプのトピック")]
        [Category("ElectricCircuitNumberInfoButton")]
        [DefaultValue("")]
        public string HelpTopic
        {
            get { return helpTopic; }
            set { helpTopic = value; }
        }

        /// <summary>
        /// May stay null; the CircuitTypeSetting setter then takes item names from the shared value
        /// list instead.
        /// </summary>
        ElectricCircuitTypeSetting circuitTypeSetting;

        /// <summary>
        /// ラベル部分の幅を設定します
        /// </summary>
        [Browsable(true)]
        [Description("ラベル部分の幅を設定します")]
        [Category("ElectricCircuitNumberInfoButton")]
        [Localizable(true)]
        [DefaultValue(60)]
        public int HeadlineWidth
        {
            // The getter and the setter both use the unscaled width. OnLayout applies the DPI
            // factor, so reading and writing back the same number keeps the stored width.
            get => this.headlineWidth;
            // Stores the value and forces a layout pass at once, so the labels and boxes move
            // without waiting for a resize; the value is not range-checked.
            set
            {
                headlineWidth = value;
                PerformLayout();
            }
        }
        /// <summary>
        /// ラベル部分の幅
        /// </summary>
        protected int headlineWidth = 60;

        /// <summary>
        /// Combines the six boxes into one record; the getter builds a new object on each read, so
        /// changing the returned object does not change the control.
        /// </summary>
        public ElectricCircuitNumberInfoEx CircuitNumberInfo
        {
            get
            {
                var ret = new ElectricCircuitNumberInfoEx();
                ret.ParentBoardName = this.parentBoardNameValueBox.Value;
                ret.CircuitNumberName = this.circuitNumberNameValueBox.Value;
                ret.CircuitNumberSubScript = this.circuitNumberSubScriptValueBox.Value;
                ret.CircuitNumberSubScript2 = this.circuitNumberSubScript2ValueBox.Value;
                ret.CircuitNumberSubScript3 = this.circuitNumberSubScript3ValueBox.Value;
                // With no item selected the type stays None; otherwise the selected item's Value
                // string is turned back into the enum, which works because the CircuitTypeSetting
                // setter stores each enum name as the item Value.
                ElectricCircuitType type = ElectricCircuitType.None;
                var item = this.circuitTypeValueBox.SelectedItem as ValueListItem;
                if (item != null)
                {
                    type = ValleLia.Math.StringConvert.ToEnum<ElectricCircuitType>(item.Value);
                }
                ret.CircuitType = type;
                return ret;
            }
            set
            {
                // A non-null record copies its five text fields into the boxes and then looks for
                // the type item whose Value equals the enum name.
                if (value != null)
                {
                    parentBoardNameValueBox.Value = value.ParentBoardName;
                    circuitNumberNameValueBox.Value = value.CircuitNumberName;
                    circuitNumberSubScriptValueBox.Value = value.CircuitNumberSubScript;
                    circuitNumberSubScript2ValueBox.Value = value.CircuitNumberSubScript2;
                    circuitNumberSubScript3ValueBox.Value = value.CircuitNumberSubScript3;
                    // Stays -1 when no item matches, for example when the type list was never
                    // filled, so the type box ends with no selection.
                    int index = -1;
                    for (int i = 0; i < circuitTypeValueBox.Items.Count; i++)
                    {
                        var item = this.circuitTypeValueBox.Items[i] as ValueListItem;
                        if (item != null)
                        {
                            if (item.Value == value.CircuitType.ToString())
                            {
                                index = i;
                                break;
                            }
                        }
                    }
                    circuitTypeValueBox.SelectedIndex = index;
                }
                else
                {
                    // A null record empties the five text boxes and selects the first type item.
                    parentBoardNameValueBox.Value = "";
                    circuitNumberNameValueBox.Value = "";
                    circuitNumberSubScriptValueBox.Value = "";
                    circuitNumberSubScript2ValueBox.Value = "";
                    circuitNumberSubScript3ValueBox.Value = "";
                    circuitTypeValueBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Rebuilds the type list: one item per ElectricCircuitType value, in the order
        /// Enum.GetValues returns them.
        /// </summary>
        public ElectricCircuitTypeSetting CircuitTypeSetting
        {
            get
            {
                return this.circuitTypeSetting;
            }
            set
            {
                this.circuitTypeSetting = value;
                this.circuitTypeValueBox.Items.Clear();
                var valueList = Application.ValueLists["ExtendedDecoration"];
                // Without the shared value list the new setting is still stored, but the type box
                // is left empty and its images are not replaced.
                if (valueList == null) return;

                var imageNameArray = new List<string>();
                foreach (ElectricCircuitType extDecoration in Enum.GetValues(typeof(ElectricCircuitType)))
                {
                    var item = new ValueListItem();

                    // Name lookup order: the setting's own name first, then a single space for
                    // None, then the shared value list, and finally the enum name itself.
                    string name = "";
                    if (this.circuitTypeSetting != null)
                    {
                        name = this.circuitTypeSetting.get_Name(extDecoration);
                    }
                    if (string.IsNullOrEmpty(name))
                    {
                        if (extDecoration == ElectricCircuitType.None)
                        {
                            // A single space is not empty, so the check below keeps it and None
                            // appears as a blank entry instead of falling back to the text "None".
                            name = " ";
                        }
                        else
                        {
                            name = valueList.get_NameOfValue(extDecoration.ToString());
                        }
                    }

                    if (!string.IsNullOrEmpty(name))
                    {
                        item.Name = name;
                    }
                    else
                    {
                        item.Name = extDecoration.ToString();
                    }
                    // Value always holds the enum name, whatever the display name is; the
                    // CircuitNumberInfo getter and setter both depend on this.
                    item.Value = extDecoration.ToString();
                    this.circuitTypeValueBox.Items.Add(item);

                    // Image names are added in the same order as the items, so image i belongs to
                    // item i; a member X gets the image "Text.ExtendedDecoration.X".
                    var imageName = "Text.ExtendedDecoration." + extDecoration.ToString();
                    imageNameArray.Add(imageName);
                }
                this.circuitTypeValueBox.Images = Application.Images.GetOthers(imageNameArray.ToArray());

                // 最初の値を選択しておきます
                if (this.circuitTypeValueBox.Items.Count != 0)
                {
                    this.circuitTypeValueBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// The getter returns a new list of the box's string items with null and empty entries left
        /// out; changing that list does not change the box.
        /// </summary>
        public List<string> ParentBoardNameList
        {
            get
            {
                var resultList = new List<string>();
                foreach (var text in this.parentBoardNameValueBox.Items)
                {
                    var t = text as string;
                    if (!string.IsNullOrEmpty(t))
                    {
                        resultList.Add(t);
                    }
                }
                return resultList;
            }
            // Expects a non-null list; it replaces every item and adds the strings as given, empty
            // ones included.
            set
            {
                this.parentBoardNameValueBox.Items.Clear();
                foreach (var text in value)
                {
                    this.parentBoardNameValueBox.Items.Add(text);
                }
            }
        }

        /// <summary>
        /// Same as ParentBoardNameList, but for the circuit-number box; for example, setting ["A",
        /// "", "B"] and reading it back gives ["A", "B"].
        /// </summary>
        public List<string> CircuitNumberNameList
        {
            get
            {
                var resultList = new List<string>();
                foreach (var text in this.circuitNumberNameValueBox.Items)
                {
                    var t = text as string;
                    if (!string.IsNullOrEmpty(t))
                    {
                        resultList.Add(t);
                    }
                }
                return resultList;
            }
            set
            {
                this.circuitNumberNameValueBox.Items.Clear();
                foreach (var text in value)
                {
                    this.circuitNumberNameValueBox.Items.Add(text);
                }
            }
        }

        /// <summary>
        /// 回路番号添字リスト
        /// </summary>
        public List<string> CircuitNumberSubScriptList
        {
            // Skips non-string, null and empty items, so what is read back may be shorter than
            // what was set.
            get
            {
                List<string> resultList = new List<string>();
                foreach (var text in this.circuitNumberSubScriptValueBox.Items)
                {
                    var t = text as string;
                    if (!string.IsNullOrEmpty(t))
                    {
                        resultList.Add(t);
                    }
                }
                return resultList;
            }
            // Clears the box first, so the box holds exactly the given strings afterwards.
            set
            {
                this.circuitNumberSubScriptValueBox.Items.Clear();
                foreach (var text in value)
                {
                    this.circuitNumberSubScriptValueBox.Items.Add(text);
                }
            }
        }

        /// <summary>
        /// 回路番号添字リスト
        /// </summary>
        public List<string> CircuitNumberSubScript2List
        {
            // Same read and write rules as CircuitNumberSubScriptList, applied to the second
            // subscript box.
            get
            {
                var resultList = new List<string>();
                foreach (var text in this.circuitNumberSubScript2ValueBox.Items)
                {
                    var t = text as string;
                    if (!string.IsNullOrEmpty(t))
                    {
                        resultList.Add(t);
                    }
                }
                return resultList;
            }
            set
            {
                this.circuitNumberSubScript2ValueBox.Items.Clear();
                foreach (var text in value)
                {
                    this.circuitNumberSubScript2ValueBox.Items.Add(text);
                }
            }
        }

        /// <summary>
        /// 回路番号添字リスト
        /// </summary>
        public List<string> CircuitNumberSubScript3List
        {
            // Same read and write rules as CircuitNumberSubScriptList, applied to the third
            // subscript box.
            get
            {
                var resultList = new List<string>();
                foreach (var text in this.circuitNumberSubScript3ValueBox.Items)
                {
                    var t = text as string;
                    if (!string.IsNullOrEmpty(t))
                    {
                        resultList.Add(t);
                    }
                }
                return resultList;
            }
            set
            {
                this.circuitNumberSubScript3ValueBox.Items.Clear();
                foreach (var text in value)
                {
                    this.circuitNumberSubScript3ValueBox.Items.Add(text);
                }
            }
        }

        /// <summary>
        /// Starts at 1:1, so OnLayout uses unscaled pixels until ScaleControl records a factor.
        /// </summary>
        protected SizeF scaleFactor = new SizeF(1, 1);

        /// <summary>
        /// 66 pixels give three 22-pixel rows, matching the heights and positions the constructor
        /// uses.
        /// </summary>
        protected override Size DefaultSize => new Size(260, 66);

        protected override Padding DefaultMargin => new Padding(0);

        /// <summary>
        /// Splits the height into three equal rows and keeps the fraction; at the default height of
        /// 66 each row is 22.
        /// </summary>
        protected virtual float LineHeight => this.Height / 3f;

        /// <summary>
        /// Positions set here fit the default 260 by 66 size; OnLayout overwrites them on every
        /// layout pass.
        /// </summary>
        public ElectricCircuitNumberInfoButton()
        {
            // Layout is held back while the children are added, and ResumeLayout(false) does not
            // force a layout when it ends.
            this.SuspendLayout();
            this.parentBoardNameLabel = new Label();
            this.parentBoardNameLabel.Name = "NameLabel";
            this.parentBoardNameLabel.Location = new Point(4, 0);
            this.parentBoardNameLabel.Size = new Size(46, 22);
            this.parentBoardNameLabel.Text = "盤名称";
            this.parentBoardNameLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.parentBoardNameLabel.AutoEllipsis = true;
            this.Controls.Add(this.parentBoardNameLabel);
            this.parentBoardNameValueBox = new ValueBox();
            this.parentBoardNameValueBox.Name = "ParentBoardNameValueBox";
            this.parentBoardNameValueBox.Location = new Point(50, 0);
            this.parentBoardNameValueBox.Size = new Size(188, 22);
            this.parentBoardNameValueBox.Style = ValueBoxStyle.ComboBox;
            this.parentBoardNameValueBox.TextChanged += this.ParentBoardNameValueBox_TextChanged;
            this.Controls.Add(this.parentBoardNameValueBox);

            this.circuitNumberLabel = new Label();
            this.circuitNumberLabel.Name = "CircuitNumberLabel";
            this.circuitNumberLabel.Location = new Point(4, 22);
            this.circuitNumberLabel.Size = new Size(46, 22);
            this.circuitNumberLabel.Text = "回路番号";
            this.circuitNumberLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.circuitNumberLabel.AutoEllipsis = true;
            this.Controls.Add(this.circuitNumberLabel);
            this.circuitTypeValueBox = new ValueBox();
            this.circuitTypeValueBox.Name = "CircuitTypeValueBox";
            this.circuitTypeValueBox.Location = new Point(50, 22);
            this.circuitTypeValueBox.Size = new Size(90, 22);
            // The type box uses the list style and reports SelectedIndexChanged, while the
            // free-text boxes use the combo style and report TextChanged.
            this.circuitTypeValueBox.Style = ValueBoxStyle.ListComboBox;
            this.circuitTypeValueBox.SelectedIndexChanged += this.CircuitTypeValueBox_SelectIndexChanged;
            this.Controls.Add(this.circuitTypeValueBox);
            this.circuitNumberNameValueBox = new ValueBox();
            this.circuitNumberNameValueBox.Name = "CircuitNumberNameValueBox";
            this.circuitNumberNameValueBox.Location = new Point(112, 22);
            this.circuitNumberNameValueBox.Size = new Size(96, 22);
            this.circuitNumberNameValueBox.Style = ValueBoxStyle.ComboBox;
            this.circuitNumberNameValueBox.TextChanged += this.CircuitNumberNameValueBox_TextChanged;
            this.Controls.Add(this.circuitNumberNameValueBox);

            this.circuitNumberSubScriptLabel = new Label();
            this.circuitNumberSubScriptLabel.Name = "CircuitNumberSubScriptLabel";
            this.circuitNumberSubScriptLabel.Location = new Point(4, 44);
            this.circuitNumberSubScriptLabel.Size = new Size(46, 22);
            this.circuitNumberSubScriptLabel.Text = "添字";
            this.circuitNumberSubScriptLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.circuitNumberSubScriptLabel.AutoEllipsis = true;
            this.Controls.Add(this.circuitNumberSubScriptLabel);
            this.circuitNumberSubScriptValueBox = new ValueBox();
            this.circuitNumberSubScriptValueBox.Name = "CircuitNumberSubScriptValueBox";
            this.circuitNumberSubScriptValueBox.Location = new Point(50, 44);
            this.circuitNumberSubScriptValueBox.Size = new Size(30, 22);
            this.circuitNumberSubScriptValueBox.Style = ValueBoxStyle.ComboBox;
            this.circuitNumberSubScriptValueBox.TextChanged += this.CircuitNumberSubScriptValueBox_TextChanged;
            this.Controls.Add(this.circuitNumberSubScriptValueBox);

            this.circuitNumberSubScript2Label = new Label();
            this.circuitNumberSubScript2Label.Name = "CircuitNumberSubScript2Label";
            this.circuitNumberSubScript2Label.Location = new Point(80, 44);
            this.circuitNumberSubScript2Label.Size = new Size(24, 22);
            this.circuitNumberSubScript2Label.Text = "(2)";
            this.circuitNumberSubScript2Label.TextAlign = ContentAlignment.MiddleLeft;
            this.circuitNumberSubScript2Label.AutoEllipsis = true;
            this.Controls.Add(this.circuitNumberSubScript2Label);
            this.circuitNumberSubScript2ValueBox = new ValueBox();
            this.circuitNumberSubScript2ValueBox.Name = "CircuitNumberSubScript2ValueBox";
            this.circuitNumberSubScript2ValueBox.Location = new Point(104, 44);
            this.circuitNumberSubScript2ValueBox.Size = new Size(30, 22);
            this.circuitNumberSubScript2ValueBox.Style = ValueBoxStyle.ComboBox;
            this.circuitNumberSubScript2ValueBox.TextChanged += this.CircuitNumberSubScript2ValueBox_TextChanged;
            this.Controls.Add(this.circuitNumberSubScript2ValueBox);

            this.circuitNumberSubScript3Label = new Label();
            this.circuitNumberSubScript3Label.Name = "CircuitNumberSubScript3Label";
            this.circuitNumberSubScript3Label.Location = new Point(134, 44);
            this.circuitNumberSubScript3Label.Size = new Size(24, 22);
            this.circuitNumberSubScript3Label.Text = "(3)";
            this.circuitNumberSubScript3Label.TextAlign = ContentAlignment.MiddleLeft;
            this.circuitNumberSubScript3Label.AutoEllipsis = true;
            this.Controls.Add(this.circuitNumberSubScript3Label);
            this.circuitNumberSubScript3ValueBox = new ValueBox();
            this.circuitNumberSubScript3ValueBox.Name = "CircuitNumberSubScript3ValueBox";
            this.circuitNumberSubScript3ValueBox.Location = new Point(158, 44);
            this.circuitNumberSubScript3ValueBox.Size = new Size(30, 22);
            this.circuitNumberSubScript3ValueBox.Style = ValueBoxStyle.ComboBox;
            this.circuitNumberSubScript3ValueBox.TextChanged += this.CircuitNumberSubScript3ValueBox_TextChanged;
            this.Controls.Add(this.circuitNumberSubScript3ValueBox);

            this.loadDropDownButton = new FlatButton();
            this.loadDropDownButton.Name = "DetailButton";
            // Shown as a drop-down arrow with no text; the name DetailButton differs from the
            // field name and is what Controls lookups by name would use.
            this.loadDropDownButton.DropDownButton = true;
            this.loadDropDownButton.FlatStyle = false;
            this.loadDropDownButton.ShowText = false;
            this.loadDropDownButton.Location = new Point(238, 0);
            // Two rows high, covering the board-name row and the circuit-number row.
            this.loadDropDownButton.Size = new Size(22, 44);
            this.loadDropDownButton.ButtonClick += this.LoadDropDownButton_ButtonClick;
            this.Controls.Add(this.loadDropDownButton);

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Returns the same value as HelpTopic; being virtual, a derived control can supply a
        /// different topic.
        /// </summary>
        public virtual string GetHelpTopic()
        {
            return helpTopic;
        }

        /// <summary>
        /// 回路番号名称の履歴を追加します。
        /// </summary>
        public void AddCircuitNumberNameHistory(string name)
        {
            // Moves name to the front of the circuit-number list, so it never appears twice,
            // selects it and keeps at most 20 entries; null or empty names are ignored.
            if (string.IsNullOrEmpty(name)) return;
            if (this.circuitNumberNameValueBox.Items.Contains(name))
            {
                this.circuitNumberNameValueBox.Items.Remove(name);
            }
            this.circuitNumberNameValueBox.Items.Insert(0, name);
            // Example: with items [A, B, C], adding B gives [B, A, C] with B selected.
            this.circuitNumberNameValueBox.SelectedIndex = 0;
            var count = this.circuitNumberNameValueBox.Items.Count;
            // Removes entries from the end until 20 remain; adding one to a full list of 20 drops
            // only the oldest, last item.
            while (count > 20)
            {
                var i = count - 1;
                this.circuitNumberNameValueBox.Items.RemoveAt(i);
                count = i;
            }
        }
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // The base call scales the bounds, and the factor is then kept for OnLayout; each call
            // replaces the stored factor rather than multiplying it.
            base.ScaleControl(factor, specified);
            this.scaleFactor = factor;
        }
        protected override void OnLayout(LayoutEventArgs eventargs)
        {
            base.OnLayout(eventargs);

            // Places the children in order, because later steps read the Left, Right, Top and
            // Width of boxes that earlier steps have just set.
            float lineHeight = this.LineHeight;
            int yGap;
            //
            //  LoadDropDownButton
            //
            int locY = (int)ValleLia.Math.Calc.Round((lineHeight - this.parentBoardNameLabel.Height) * .5);
            int width = this.loadDropDownButton.Width;
            // Right-aligned: at width 260 with a 22-pixel button it sits at x = 238.
            this.loadDropDownButton.Location = new Point(this.Width - width, locY);
            float lineHeight1;
            int height;
            // Reads circuitNumberLabel.Bottom before that label is moved later in this method, so
            // the button height comes from the label's position left by the constructor or the
            // previous layout pass.
            lineHeight1 = this.circuitNumberLabel.Bottom;
            height = (int)ValleLia.Math.Calc.Round(lineHeight1 - this.loadDropDownButton.Top);
            this.loadDropDownButton.Height = height;

            //
            //  ParentBoardNameLabel
            //
            locY = (int)ValleLia.Math.Calc.Round((lineHeight - this.parentBoardNameLabel.Height) * 0.5);
            // The left inset of 4 pixels and the label width of headlineWidth minus 4 are both
            // scaled; at 1:1 with the default width 60 the label is 56 wide.
            this.parentBoardNameLabel.Location = new Point((int)ValleLia.Math.Calc.Round(this.scaleFactor.Width * 4d), locY);
            int width1;
            width1 = (int)ValleLia.Math.Calc.Round((this.headlineWidth - 4) * (double)this.scaleFactor.Width);
            this.parentBoardNameLabel.Width = width1;

            //
            //  ParentBoardNameValueBox
            //
            locY = (int)ValleLia.Math.Calc.Round((lineHeight - this.parentBoardNameValueBox.Height) * 0.5);
            // Boxes begin at the scaled headline width, 60 at 1:1, and the board-name box fills
            // the space up to the button: 260 - 22 - 60 = 178.
            this.parentBoardNameValueBox.Location = new Point((int)ValleLia.Math.Calc.Round(this.headlineWidth * (double)this.scaleFactor.Width), locY);
            int width2;
            width2 = this.loadDropDownButton.Width;
            width = this.Width - width2 - this.parentBoardNameValueBox.Left;
            this.parentBoardNameValueBox.Width = width;

            //
            //  CircuitNumberLabel
            //
            yGap = (int)ValleLia.Math.Calc.Round((lineHeight - this.circuitNumberLabel.Height) * 0.5 + lineHeight);
            this.circuitNumberLabel.Location = new Point((int)ValleLia.Math.Calc.Round(this.scaleFactor.Width * 4d), yGap);
            int width3;
            width3 = (int)ValleLia.Math.Calc.Round((this.headlineWidth - 4) * (double)this.scaleFactor.Width);
            this.circuitNumberLabel.Width = width3;

            //
            //  CircuitTypeValueBox
            //
            yGap = (int)ValleLia.Math.Calc.Round((lineHeight - this.circuitTypeValueBox.Height) * 0.5 + lineHeight);
            this.circuitTypeValueBox.Location = new Point((int)ValleLia.Math.Calc.Round(this.headlineWidth * (double)this.scaleFactor.Width), yGap);
            // The type box gets 63 percent of the board-name box width, truncated: 178 * 0.63 =
            // 112.14 gives 112.
            var width4 = (int)(this.parentBoardNameValueBox.Width * 0.63);
            this.circuitTypeValueBox.Width = width4;

            //
            //  CircuitNumberNameValueBox
            //
            int gap = (int)ValleLia.Math.Calc.Round(this.scaleFactor.Width * 2d);
            ValueBox previousCtrl = this.circuitTypeValueBox;
            // The number box follows the type box, 60 + 112 + 2 = 174, and extends to the
            // board-name box's right edge: 238 - 174 = 64.
            this.circuitNumberNameValueBox.Location = new Point(previousCtrl.Right + gap, previousCtrl.Top);
            int width5;
            width5 = this.circuitNumberNameValueBox.Left;
            width = this.parentBoardNameValueBox.Right - width5;
            this.circuitNumberNameValueBox.Width = width;

            //
            //  CircuitNumberSubScriptLabel
            //
            float lineHeight2;
            double num;
            lineHeight2 = lineHeight;
            // Row three is moved down by two row heights, 44 at the default size.
            num = lineHeight2 + lineHeight2;
            yGap = (int)ValleLia.Math.Calc.Round((lineHeight - this.circuitNumberSubScriptLabel.Height) * 0.5 + num);
            this.circuitNumberSubScriptLabel.Location = new Point((int)ValleLia.Math.Calc.Round(this.scaleFactor.Width * 4d), yGap);
            int width6;
            width6 = (int)ValleLia.Math.Calc.Round((this.headlineWidth - 4) * (double)this.scaleFactor.Width);
            this.circuitNumberSubScriptLabel.Width = width6;

            //
            //  CircuitNumberSubScriptValueBox
            //
            yGap = (int)ValleLia.Math.Calc.Round((lineHeight - this.circuitNumberSubScriptValueBox.Height) * 0.5 + num);
            this.circuitNumberSubScriptValueBox.Location = new Point((int)ValleLia.Math.Calc.Round(this.headlineWidth * (double)this.scaleFactor.Width), yGap);
            // Each of the first two subscript boxes gets a quarter of the board-name box width,
            // truncated: 178 * 0.25 = 44.5 gives 44.
            var width7 = (int)(this.parentBoardNameValueBox.Width * .25);
            this.circuitNumberSubScriptValueBox.Width = width7;

            //  CircuitNumberSubScript2Label
            //
            this.circuitNumberSubScript2Label.Location =
                new Point(this.circuitNumberSubScriptValueBox.Right + gap,
                          this.circuitNumberSubScriptValueBox.Top);
            // Rounding an integer width returns the same value, so the label keeps its current
            // width, 24 from the constructor unless it was scaled.
            int width8;
            width8 = (int)ValleLia.Math.Calc.Round((double)this.circuitNumberSubScript2Label.Width);
            this.circuitNumberSubScript2Label.Width = width8;

            //
            //  CircuitNumberSubScript2ValueBox
            //
            this.circuitNumberSubScript2ValueBox.Location =
                new Point(this.circuitNumberSubScript2Label.Right + gap,
                          this.circuitNumberSubScript2Label.Top);
            var width9 = (int)(this.parentBoardNameValueBox.Width * .25);
            this.circuitNumberSubScript2ValueBox.Width = width9;

            //
            //  CircuitNumberSubScript3Label
            //
            this.circuitNumberSubScript3Label.Location =
                new Point(this.circuitNumberSubScript2ValueBox.Right + gap,
                          this.circuitNumberSubScript2ValueBox.Top);
            int width10;
            width10 = (int)ValleLia.Math.Calc.Round((double)this.circuitNumberSubScript3Label.Width);
            this.circuitNumberSubScript3Label.Width = width10;

            //
            //  CircuitNumberSubScript3ValueBox
            //
            this.circuitNumberSubScript3ValueBox.Location =
                new Point(this.circuitNumberSubScript3Label.Right + gap,
                          this.circuitNumberSubScript3Label.Top);
            // The last box takes whatever remains up to the board-name box's right edge, 238 - 204
            // = 34 at the default size, so all three rows end at the same x.
            int width11;
            width11 = this.circuitNumberSubScript3ValueBox.Left;
            this.circuitNumberSubScript3ValueBox.Width = this.parentBoardNameValueBox.Right - width11;
        }

        /// <summary>
        /// Sets ChangedControl before raising the event, so handlers can read which box changed;
        /// the sender passed on is the inner box, not this panel.
        /// </summary>
        private void ParentBoardNameValueBox_TextChanged(object sender, EventArgs e)
        {
            ChangedControl = ChangedControlType.ParentBoardName;
            CircuitNumberInfoChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// The type box reports selection changes instead of text changes, and it is the only box
        /// marked as CircuitType.
        /// </summary>
        private void CircuitTypeValueBox_SelectIndexChanged(object sender, EventArgs e)
        {
            ChangedControl = ChangedControlType.CircuitType;
            CircuitNumberInfoChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Fires for every text change in the number box, so typing a name raises
        /// CircuitNumberInfoChanged once per change.
        /// </summary>
        private void CircuitNumberNameValueBox_TextChanged(object sender, EventArgs e)
        {
            ChangedControl = ChangedControlType.CircuitNumberName;
            CircuitNumberInfoChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Marks the first subscript box as changed, then forwards the event with its original
        /// sender and arguments.
        /// </summary>
        private void CircuitNumberSubScriptValueBox_TextChanged(object sender, EventArgs e)
        {
            ChangedControl = ChangedControlType.CircuitNumberSubScript;
            CircuitNumberInfoChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Marks the second subscript box as changed, then forwards the event with its original
        /// sender and arguments.
        /// </summary>
        private void CircuitNumberSubScript2ValueBox_TextChanged(object sender, EventArgs e)
        {
            ChangedControl = ChangedControlType.CircuitNumberSubScript2;
            CircuitNumberInfoChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Marks the third subscript box as changed, then forwards the event with its original
        /// sender and arguments.
        /// </summary>
        private void CircuitNumberSubScript3ValueBox_TextChanged(object sender, EventArgs e)
        {
            ChangedControl = ChangedControlType.CircuitNumberSubScript3;
            CircuitNumberInfoChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Only forwards the click; ChangedControl is left as it was, since the button does not
        /// edit any value.
        /// </summary>
        private void LoadDropDownButton_ButtonClick(object sender, EventArgs e)
        {
            LoadDropDownButtonClicked?.Invoke(sender, e);
        }
    }
}
