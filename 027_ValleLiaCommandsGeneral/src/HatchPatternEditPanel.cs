/*
 * Provides a Windows Forms panel for choosing a tile pattern from the application-wide pattern
 * list and setting how it is laid out: an offset position, a rotation angle, a fixed or unfixed
 * mode, and up to three numeric parameters. Picking a pattern runs SetParameter, which rebuilds
 * the offset list and shows, labels and fills the parameter boxes from values stored under keys
 * built from the pattern code. Pattern, PatternInfo, Angle and FixedPattern read the current
 * control values back. InitContextPanel links a second instance to a source panel, copying its
 * values and laying out its controls. After that, each edit in the linked instance is written into
 * the source panel's matching control, while an unlinked panel raises PanelChanged instead.
 */
namespace ValleLia.Commands.General;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;
using Point = System.Drawing.Point;

/// <summary>
/// Panel whose control values are exposed as a TilePattern, a TilePatternInfo, an angle and a fixed
/// flag, and which can be linked to another instance through contextRibbon.
/// </summary>
public class HatchPatternEditPanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
{
    /// <summary>
    /// タイルパターンの選択
    /// </summary>
    private ComboBoxWithHeadline comboBoxWithHeadline1;

    /// <summary>
    /// 図形数
    /// </summary>
    private TextBoxWithHeadline textBoxWithHeadline1;

    /// <summary>
    /// タイル間隔数
    /// </summary>
    private TextBoxWithHeadline textBoxWithHeadline2;

    /// <summary>
    /// オフセット幅
    /// </summary>
    private TextBoxWithHeadline textBoxWithHeadline3;

    /// <summary>
    /// オフセット回転角度
    /// </summary>
    private ComboBoxWithHeadline comboBoxWithHeadlineAngle;

    /// <summary>
    /// オフセットの位置
    /// </summary>
    private ComboBoxWithHeadline comboBoxWithHeadlineOffset;

    /// <summary>
    /// 区切り線
    /// </summary>
    private Label label1;

    /// <summary>
    /// タイルのパターンの固定状況
    /// </summary>
    private ComboBoxWithHeadline comboBoxFixedPattern;
    /// <summary>
    /// Help icon that InitContextPanel places just right of the fixed-pattern combo;
    /// InitializeComponent sets its PageName.
    /// </summary>
    private ValleLia.Forms.Controls.HelpIcon helpIconFixedPattern;

    /// <summary>
    /// 必要なデザイナ変数
    /// </summary>
    private System.ComponentModel.Container components;

    /// <summary>
    /// イベント抑止
    /// </summary>
    private bool suppressEvent;

    /// <summary>
    /// コンテキストパネル
    /// </summary>
    private HatchPatternEditPanel contextRibbon;

    /// <summary>
    /// Builds the designer controls, then fills the angle, fixed-mode and pattern lists; no pattern
    /// is selected yet, so the parameter boxes keep their designer state until one is.
    /// </summary>
    public HatchPatternEditPanel()
        : base()
    {
        // Stays false if any step below throws, so the finally block can release the partly built
        // control before the exception propagates.
        bool initialized = false;
        try
        {
        // この呼出しは、Windows フォーム デザイナで必要です。
        InitializeComponent();
        ValleLia.Application.DpiHelper.SetupDefaultFont(this);

        Text = "作図方法";
        suppressEvent = false;
        // The angle combo has Style None and ValueType REAL, so these preset angles are
        // suggestions and a typed number is also read through ValueDouble.
        comboBoxWithHeadlineAngle.Items.AddRange(ValleLia.Application.ValueLists["Angle"].GetValueArray());
        // The combo shows names from the "BooleanFixed" list; FixedPattern maps the chosen name
        // back through the same list. SetPatternParameters selects index 0 for fixed and 1 for
        // unfixed, so the order of this list matters.
        comboBoxFixedPattern.Items.AddRange(ValleLia.Application.ValueLists["BooleanFixed"].GetNameArray());
        SetComboBox();
        initialized = true;
        }
        finally
        {
            if (!initialized)
            {
                // Calls the base UserControl disposal directly rather than this class's override,
                // releasing the partly built control before the exception leaves the constructor.
                base.Dispose(true);
            }
        }
    }

    /// <summary>
    /// 使用されているリソースに後処理を実行します。
    /// </summary>
    private void DisposeManagedResources()
    { 
        // components stays null unless something assigns it, so the check keeps disposal from
        // failing.
        if (components != null)
        {
            components.Dispose();
        }
        // Keeps this instance reachable until the components have been disposed.
        GC.KeepAlive(this);
    }

    #region Windows フォーム デザイナで生成されたコード

    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(HatchPatternEditPanel));
        this.comboBoxWithHeadline1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.textBoxWithHeadline1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
        this.textBoxWithHeadline2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
        this.textBoxWithHeadline3 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
        this.comboBoxWithHeadlineAngle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.comboBoxWithHeadlineOffset = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.label1 = new System.Windows.Forms.Label();
        this.comboBoxFixedPattern = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.helpIconFixedPattern = new ValleLia.Forms.Controls.HelpIcon();
        this.SuspendLayout();
        // 
        // comboBoxWithHeadline1
        // 
        resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
        this.comboBoxWithHeadline1.MaxLength = 32766;
        this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
        this.comboBoxWithHeadline1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
        this.comboBoxWithHeadline1.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadline1_SelectedIndexChanged);
        // 
        // textBoxWithHeadline1
        // 
        resources.ApplyResources(this.textBoxWithHeadline1, "textBoxWithHeadline1");
        this.textBoxWithHeadline1.MaxLength = 23;
        this.textBoxWithHeadline1.Name = "textBoxWithHeadline1";
        this.textBoxWithHeadline1.ValueType = ValleLia.Forms.Controls.ValueType.REAL;
        this.textBoxWithHeadline1.TextChanged += new System.EventHandler(this.textBoxWithHeadline1_TextChanged);
        // 
        // textBoxWithHeadline2
        // 
        resources.ApplyResources(this.textBoxWithHeadline2, "textBoxWithHeadline2");
        this.textBoxWithHeadline2.MaxLength = 23;
        this.textBoxWithHeadline2.Name = "textBoxWithHeadline2";
        this.textBoxWithHeadline2.ValueType = ValleLia.Forms.Controls.ValueType.REAL;
        this.textBoxWithHeadline2.TextChanged += new System.EventHandler(this.textBoxWithHeadline2_TextChanged);
        // 
        // textBoxWithHeadline3
        // 
        resources.ApplyResources(this.textBoxWithHeadline3, "textBoxWithHeadline3");
        this.textBoxWithHeadline3.MaxLength = 23;
        this.textBoxWithHeadline3.Name = "textBoxWithHeadline3";
        this.textBoxWithHeadline3.ValueType = ValleLia.Forms.Controls.ValueType.REAL;
        this.textBoxWithHeadline3.TextChanged += new System.EventHandler(this.textBoxWithHeadline3_TextChanged);
        // 
        // comboBoxWithHeadlineAngle
        // 
        resources.ApplyResources(this.comboBoxWithHeadlineAngle, "comboBoxWithHeadlineAngle");
        this.comboBoxWithHeadlineAngle.MaxLength = 23;
        this.comboBoxWithHeadlineAngle.Name = "comboBoxWithHeadlineAngle";
        this.comboBoxWithHeadlineAngle.Style = ValleLia.Forms.Controls.ValueBoxStyle.None;
        this.comboBoxWithHeadlineAngle.ValueType = ValleLia.Forms.Controls.ValueType.REAL;
        this.comboBoxWithHeadlineAngle.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineAngle_TextChanged);
        // 
        // comboBoxWithHeadlineOffset
        // 
        resources.ApplyResources(this.comboBoxWithHeadlineOffset, "comboBoxWithHeadlineOffset");
        this.comboBoxWithHeadlineOffset.MaxLength = 32766;
        this.comboBoxWithHeadlineOffset.Name = "comboBoxWithHeadlineOffset";
        this.comboBoxWithHeadlineOffset.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
        this.comboBoxWithHeadlineOffset.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineOffset_SelectedIndexChanged);
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
        this.label1.Name = "label1";
        // 
        // comboBoxFixedPattern
        // 
        resources.ApplyResources(this.comboBoxFixedPattern, "comboBoxFixedPattern");
        this.comboBoxFixedPattern.MaxLength = 32766;
        this.comboBoxFixedPattern.Name = "comboBoxFixedPattern";
        this.comboBoxFixedPattern.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
        this.comboBoxFixedPattern.SelectedIndexChanged += new System.EventHandler(this.ComboBoxFixedPattern_SelectedIndexChanged);
        //
        // helpIconFixedPattern
        //
        resources.ApplyResources(this.helpIconFixedPattern, "helpIconFixedPattern");
        this.helpIconFixedPattern.Name = "helpIconFixedPattern";
        this.helpIconFixedPattern.PageName = "FixedPatternPosition";
        // 
        // HatchPatternEditPanel
        // 
        resources.ApplyResources(this, "$this");
        this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.Controls.Add(this.helpIconFixedPattern);
        this.Controls.Add(this.comboBoxFixedPattern);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.comboBoxWithHeadlineOffset);
        this.Controls.Add(this.comboBoxWithHeadlineAngle);
        this.Controls.Add(this.textBoxWithHeadline3);
        this.Controls.Add(this.textBoxWithHeadline2);
        this.Controls.Add(this.textBoxWithHeadline1);
        this.Controls.Add(this.comboBoxWithHeadline1);
        this.Name = "HatchPatternEditPanel";
        this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// パネルの変更を行うイベント
    /// </summary>
    public event EventHandler PanelChanged;

    /// <summary>
    /// パターンの取得
    /// </summary>
    public TilePattern Pattern
    {
        get
        {
            // The combo index matches the TilePatternList index because SetComboBox adds the items
            // in list order.
            int tileno = this.comboBoxWithHeadline1.SelectedIndex;
            // -1 means nothing is selected, which is the state straight after construction.
            if (tileno < 0)
            {
                return null;
            }
            // Guards against the shared pattern list having shrunk since the combo was filled.
            if (tileno >= ValleLia.Application.TilePatterns.TilePatternList.Count)
            {
                return null;
            }
            return ValleLia.Application.TilePatterns.TilePatternList[tileno];
        }
    }

    /// <summary>
    /// パターン情報の取得
    /// </summary>
    /// <returns>パターン情報。</returns>
    public TilePatternInfo PatternInfo
    {
        get
        {
            TilePattern tile = this.Pattern;
            if (tile == null)
            {
                return null;
            }
            // Collects one value per parameter the pattern declares, capped at three boxes. For
            // example, a pattern with two parameters yields [box1, box2], and box3 is ignored even
            // if it holds a number.
            System.Collections.Generic.List<double> paramlist = new System.Collections.Generic.List<double>();
            if (tile.ParameterList.Count >= 1)
            {
                paramlist.Add(this.textBoxWithHeadline1.ValueDouble);
            }
            if (tile.ParameterList.Count >= 2)
            {
                paramlist.Add(this.textBoxWithHeadline2.ValueDouble);
            }
            if (tile.ParameterList.Count >= 3)
            {
                paramlist.Add(this.textBoxWithHeadline3.ValueDouble);
            }
            // The offset index can be -1 when the pattern has no offsets; it is passed through
            // unchanged.
            TilePatternInfo result = tile.GetTileInfo(this.comboBoxWithHeadlineOffset.SelectedIndex, paramlist);
            return result;
        }
    }

    /// <summary>
    /// オフセット回転角度
    /// </summary>
    public double Angle
    {
        get
        {
            double result = this.comboBoxWithHeadlineAngle.ValueDouble;
            return result;
        }
        set
        {
            this.comboBoxWithHeadlineAngle.ValueDouble = value;
        }
    }

    /// <summary>
    /// 固定モード
    /// </summary>
    public bool FixedPattern
    {
        get
        {
            // Takes the displayed name, looks up its value string in the "BooleanFixed" list and
            // converts that string to a bool.
            bool mode = StringConvert.ToBoolean(ValleLia.Application.ValueLists["BooleanFixed"].
                get_ValueOfName(this.comboBoxFixedPattern.Value));
            return mode;
        }
    }

    /// <summary>
    /// コンボボックスの設定
    /// </summary>
    protected void SetComboBox()
    {
        // Clearing first keeps repeated calls, from the constructor and from InitContextPanel,
        // from duplicating entries; it also drops the current selection.
        this.comboBoxWithHeadline1.Items.Clear();
        for (int i = 0; i < ValleLia.Application.TilePatterns.TilePatternList.Count; i++)
        {
            // The items are the TilePattern objects themselves, so the selection index maps
            // straight back to the list.
            this.comboBoxWithHeadline1.Items.Add(ValleLia.Application.TilePatterns.TilePatternList[i]);
        }
    }

    /// <summary>
    /// パターンの設定
    /// </summary>
    protected void SetParameter()
    {
        // Reads the combo's current selection, so this must run after the pattern index is set.
        TilePattern tile = this.Pattern;
        if (tile != null)
        {
            // Silences this panel's handlers while the offset list and parameter boxes are
            // refilled, so each intermediate value neither raises PanelChanged nor is copied into
            // a linked panel.
            this.suppressEvent = true;
            this.comboBoxWithHeadlineOffset.Items.Clear();
            for (int i = 0; i < tile.OffsetList.Count; i++)
            {
                this.comboBoxWithHeadlineOffset.Items.Add(tile.OffsetList[i].Name);
            }
            // Hides the offset combo when the pattern defines no offsets.
            if (this.comboBoxWithHeadlineOffset.Items.Count == 0)
            {
                this.comboBoxWithHeadlineOffset.Visible = false;
            }
            else
            {
                this.comboBoxWithHeadlineOffset.Visible = true;
            }
            // The stored offset index is keyed per pattern code and defaults to 0. For example, a
            // stored 3 for a pattern with only two offsets fails the range check and falls back to
            // index 0.
            int offset = ValleLia.Application.Parameters.GetInt32("TileCreatePanel.Offset." 
                + tile.Code, 0);
            if (offset >= 0 && offset < this.comboBoxWithHeadlineOffset.Items.Count)
            {
                this.comboBoxWithHeadlineOffset.SelectedIndex = offset;
            }
            else if (this.comboBoxWithHeadlineOffset.Items.Count > 0)
            {
                this.comboBoxWithHeadlineOffset.SelectedIndex = 0;
            }
            else
            {
                // No offsets exist, so the selection is cleared to -1.
                this.comboBoxWithHeadlineOffset.SelectedIndex = -1;
            }
            // Each box is shown only if the pattern has that many parameters. Its label comes from
            // the parameter title, and its value comes from the key "TileCreatePanel.Parameter." +
            // code + index. For code "AB", the first box reads "TileCreatePanel.Parameter.AB0",
            // falling back to the parameter's DefaultValue.
            if (tile.ParameterList.Count > 0)
            {
                this.textBoxWithHeadline1.Visible = true;
                this.textBoxWithHeadline1.LabelText = tile.ParameterList[0].Title;
                this.textBoxWithHeadline1.ValueDouble = ValleLia.Application.Parameters.GetDouble(
                    "TileCreatePanel.Parameter." + tile.Code + "0", tile.ParameterList[0].DefaultValue);
            }
            else
            {
                this.textBoxWithHeadline1.Visible = false;
            }

            if (tile.ParameterList.Count > 1)
            {
                this.textBoxWithHeadline2.Visible = true;
                this.textBoxWithHeadline2.LabelText = tile.ParameterList[1].Title;
                this.textBoxWithHeadline2.ValueDouble = ValleLia.Application.Parameters.GetDouble(
                    "TileCreatePanel.Parameter." + tile.Code + "1", tile.ParameterList[1].DefaultValue);
            }
            else
            {
                this.textBoxWithHeadline2.Visible = false;
            }

            if (tile.ParameterList.Count > 2)
            {
                this.textBoxWithHeadline3.Visible = true;
                this.textBoxWithHeadline3.LabelText = tile.ParameterList[2].Title;
                this.textBoxWithHeadline3.ValueDouble = ValleLia.Application.Parameters.GetDouble(
                    "TileCreatePanel.Parameter." + tile.Code + "2", tile.ParameterList[2].DefaultValue);
            }
            else
            {
                this.textBoxWithHeadline3.Visible = false;
            }
            // The flag is raised and cleared only in the non-null branch; the null branch never
            // touches it.
            this.suppressEvent = false;
        }
        else
        {
            // With no pattern, all three boxes are hidden; the offset combo keeps its previous
            // items and visibility.
            this.textBoxWithHeadline1.Visible = false;
            this.textBoxWithHeadline2.Visible = false;
            this.textBoxWithHeadline3.Visible = false;
        }
    }

    /// <summary>
    /// デフォルト値を得る
    /// </summary>
    public virtual void AcquireParameters()
    {
    }

    /// <summary>
    /// デフォルト値を与える
    /// </summary>
    public virtual void UpdateParameters()
    {
    }

    /// <summary>
    /// パネル情報のコピー
    /// </summary>
    /// <param name="control">コピー元のコントロール。</param>
    public void InitContextPanel(HatchPatternEditPanel control)
    {
        // Fills this panel's own pattern list first, so the index copied from the source panel is
        // valid here.
        this.SetComboBox();
        // If setting the index raises SelectedIndexChanged, the handler runs SetParameter and
        // loads stored values. The following lines then overwrite those values with the source
        // panel's values. contextRibbon is still unset here, so nothing is pushed back to the
        // source.
        this.comboBoxWithHeadline1.SelectedIndex = control.comboBoxWithHeadline1.SelectedIndex;
        this.comboBoxWithHeadlineOffset.SelectedIndex = control.comboBoxWithHeadlineOffset.SelectedIndex;
        this.comboBoxWithHeadlineAngle.ValueDouble = control.comboBoxWithHeadlineAngle.ValueDouble;
        this.textBoxWithHeadline1.ValueDouble = control.textBoxWithHeadline1.ValueDouble;
        this.textBoxWithHeadline2.ValueDouble = control.textBoxWithHeadline2.ValueDouble;
        this.textBoxWithHeadline3.ValueDouble = control.textBoxWithHeadline3.ValueDouble;
        this.comboBoxFixedPattern.SelectedIndex = control.comboBoxFixedPattern.SelectedIndex;
        int fixedPatternWidth = control.comboBoxFixedPattern.Width;
        // Narrows this panel by the width of the source's fixed-pattern combo.
        this.Width = control.Width - fixedPatternWidth;
        int helpIconHeight = control.comboBoxFixedPattern.Height;
        // Grows this panel by the separator's designer width plus the source fixed combo's height,
        // making room for the separator and the fixed row.
        int helpHeight = this.label1.Width + helpIconHeight;
        this.Height = control.Height + helpHeight;
        this.comboBoxWithHeadline1.TitleWidth = this.comboBoxFixedPattern.TitleWidth;
        this.comboBoxWithHeadlineOffset.TitleWidth = this.comboBoxFixedPattern.TitleWidth;
        this.comboBoxWithHeadlineAngle.TitleWidth = this.comboBoxFixedPattern.TitleWidth;
        // Height is taken from the separator's old width before the width is stretched to the
        // panel width; swapping these two lines would give a tall label.
        this.label1.Height = this.label1.Width;
        this.label1.Width = this.Width;
        // Places the separator three pattern-combo heights from the top.
        System.Drawing.Point helpLabelLocation = new Point(0, this.comboBoxWithHeadline1.Height * 3);
        this.label1.Location = helpLabelLocation;
        this.comboBoxFixedPattern.Width = this.comboBoxWithHeadline1.Width;
        System.Drawing.Point comboBoxFixedPatternLocation = this.comboBoxWithHeadline1.Location;
        int comboBoxFixedPatternHelpUpperHeight = this.comboBoxWithHeadline1.Height * 3;
        int comboBoxFixedPatternUpperHeight = this.label1.Height + comboBoxFixedPatternHelpUpperHeight;
        // Puts the fixed combo below the separator, aligned with the pattern combo's X. For
        // example, a combo height of 24 and a separator height of 2 give a separator at y=72 and
        // the fixed combo at y=74.
        System.Drawing.Point comboBoxFixedPatternLocFixed = new Point(comboBoxFixedPatternLocation.X, comboBoxFixedPatternUpperHeight);
        this.comboBoxFixedPattern.Location = comboBoxFixedPatternLocFixed;
        System.Drawing.Point comboBoxFixedPatternPos = this.comboBoxFixedPattern.Location;
        int helpRightX = this.comboBoxFixedPattern.Location.X;
        int iconHeight = this.helpIconFixedPattern.Height;
        // Centres the icon vertically against the combo; a combo height of 24 and an icon height
        // of 16 give an offset of 4.
        int iconOffset = (this.comboBoxFixedPattern.Height - iconHeight) / 2;
        int iconYPos = comboBoxFixedPatternPos.Y + iconOffset;
        int includeRightX = this.comboBoxFixedPattern.Width;
        // The icon's X is the fixed combo's right edge, its X plus its width.
        System.Drawing.Point helpLocation = new Point(helpRightX + includeRightX, iconYPos);
        this.helpIconFixedPattern.Location = helpLocation;
        // Linked last, so the value copies above do not trigger copies back into the source panel.
        this.contextRibbon = control;
    }

    /// <summary>
    /// エンターキーでのフォーカス移動
    /// </summary>
    /// <param name="list">Enterキーによるフォーカス移動を行うコントロールリスト。</param>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
        // Only the three parameter boxes join Enter-key focus movement, all in group 0.
        list.Add(textBoxWithHeadline1, 0);
        list.Add(textBoxWithHeadline2, 0);
        list.Add(textBoxWithHeadline3, 0);
    }

    /// <summary>
    /// パターンの設定
    /// </summary>
    /// <param name="code">パターンコード。</param>
    /// <param name="angle">角度。</param>
    /// <param name="params">パラメータリスト。</param>
    /// <param name="isFixed">固定状態。</param>
    public void SetPatternParameters(string code,
        double angle, System.Collections.Generic.List<double> @params, bool isFixed)
    {
        // Becomes true when some pattern's Code equals code. The loop does not stop at a match, so
        // with duplicate codes the last matching index is selected.
        bool notFound = false;
        for (int i = 0; i < ValleLia.Application.TilePatterns.TilePatternList.Count; i++)
        {
            if (ValleLia.Application.TilePatterns.TilePatternList[i].Code == code)
            {
                // If this raises SelectedIndexChanged, SetParameter runs and sets the box
                // visibility that the checks below rely on.
                this.comboBoxWithHeadline1.SelectedIndex = i;
                notFound = true;
            }
        }
        // The angle is applied whether or not the code matched.
        this.comboBoxWithHeadlineAngle.ValueDouble = angle;
        if (notFound && (@params != null))
        {
            // Values go only into visible boxes, that is, parameters the selected pattern uses;
            // surplus list entries are ignored.
            if ((this.textBoxWithHeadline1.Visible) && (@params.Count >= 1))
            {
                this.textBoxWithHeadline1.ValueDouble = @params[0];
            }
            if ((this.textBoxWithHeadline2.Visible) && (@params.Count >= 2))
            {
                this.textBoxWithHeadline2.ValueDouble = @params[1];
            }
            if ((this.textBoxWithHeadline3.Visible) && (@params.Count >= 3))
            {
                this.textBoxWithHeadline3.ValueDouble = @params[2];
            }
            // The fixed mode is set only when the code matched and params is not null.
            if (isFixed)
            {
                this.comboBoxFixedPattern.SelectedIndex = 0;
            }
            else
            {
                this.comboBoxFixedPattern.SelectedIndex = 1;
            }
        }
        else
        {
            // Also reached when the code matched but params is null, which replaces the matched
            // selection with the first pattern.
            this.comboBoxWithHeadline1.SelectedIndex = 0;
        }
    }
    
    /// <summary>
    /// タイルパターン選択の変更
    /// </summary>
    /// <param name="sender">イベントを送信した object。</param>
    /// <param name="e">イベントを格納する EventArgs。</param>
    private void comboBoxWithHeadline1_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // Rebuilds the dependent controls for the new pattern. A linked panel then forwards the
        // index to its source panel; an unlinked panel notifies PanelChanged listeners instead.
        if (!this.suppressEvent)
        {
            this.SetParameter();
            if (contextRibbon != null)
            {
                // Writing into the source panel's combo lets that panel's own handler, if it
                // fires, rebuild its controls and notify.
                this.contextRibbon.comboBoxWithHeadline1.SelectedIndex = this.comboBoxWithHeadline1.SelectedIndex;
            }
            else
            {
                this.PanelChanged?.Invoke(this, null);
            }
        }
    }

    /// <summary>
    /// オフセット位置選択の変更
    /// </summary>
    /// <param name="sender">イベントを送信した object。</param>
    /// <param name="e">イベントを格納する EventArgs。</param>
    private void comboBoxWithHeadlineOffset_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // Only forwards or notifies; the selected offset is not written back to the stored
        // parameters here.
        if (!this.suppressEvent)
        {
            if (contextRibbon != null)
            {
                this.contextRibbon.comboBoxWithHeadlineOffset.SelectedIndex = this.comboBoxWithHeadlineOffset.SelectedIndex;
            }
            else
            {
                this.PanelChanged?.Invoke(this, null);
            }
        }
    }

    /// <summary>
    /// 回転角度の変更
    /// </summary>
    /// <param name="sender">イベントを送信した object。</param>
    /// <param name="e">イベントを格納する EventArgs。</param>
    private void comboBoxWithHeadlineAngle_TextChanged(object sender, System.EventArgs e)
    {
        // TextChanged fires on each edit of the text, so a linked source panel is updated as the
        // user types.
        if (!this.suppressEvent)
        {
            if (contextRibbon != null)
            {
                this.contextRibbon.comboBoxWithHeadlineAngle.ValueDouble = this.comboBoxWithHeadlineAngle.ValueDouble;
            }
            else
            {
                this.PanelChanged?.Invoke(this, null);
            }
        }
    }

    /// <summary>
    /// 設定変更（パラメータ１）
    /// </summary>
    /// <param name="sender">イベントを送信した object。</param>
    /// <param name="e">イベントを格納する EventArgs。</param>
    private void textBoxWithHeadline1_TextChanged(object sender, System.EventArgs e)
    {
        // Same forward-or-notify rule for the first parameter box; the value is read as a double
        // via ValueDouble.
        if (!this.suppressEvent)
        {
            if (contextRibbon != null)
            {
                this.contextRibbon.textBoxWithHeadline1.ValueDouble = this.textBoxWithHeadline1.ValueDouble;
            }
            else
            {
                this.PanelChanged?.Invoke(this, null);
            }
        }
    }

    /// <summary>
    /// 設定変更（パラメータ２）
    /// </summary>
    /// <param name="sender">イベントを送信した object。</param>
    /// <param name="e">イベントを格納する EventArgs。</param>
    private void textBoxWithHeadline2_TextChanged(object sender, System.EventArgs e)
    {
        // Same forward-or-notify rule for the second parameter box.
        if (!this.suppressEvent)
        {
            if (contextRibbon != null)
            {
                this.contextRibbon.textBoxWithHeadline2.ValueDouble = this.textBoxWithHeadline2.ValueDouble;
            }
            else
            {
                this.PanelChanged?.Invoke(this, null);
            }
        }
    }

    /// <summary>
    /// 設定変更（パラメータ３）
    /// </summary>
    /// <param name="sender">イベントを送信した object。</param>
    /// <param name="e">イベントを格納する EventArgs。</param>
    private void textBoxWithHeadline3_TextChanged(object sender, System.EventArgs e)
    {
        // Same forward-or-notify rule for the third parameter box.
        if (!this.suppressEvent)
        {
            if (contextRibbon != null)
            {
                this.contextRibbon.textBoxWithHeadline3.ValueDouble = this.textBoxWithHeadline3.ValueDouble;
            }
            else
            {
                this.PanelChanged?.Invoke(this, null);
            }
        }
    }

    /// <summary>
    /// 固定モードの変更
    /// </summary>
    /// <param name="sender">イベントを送信した object。</param>
    /// <param name="e">イベントを格納する EventArgs。</param>
    private void ComboBoxFixedPattern_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Forwards the fixed-mode index or notifies; FixedPattern turns the index's name into a
        // bool when read.
        if (!this.suppressEvent)
        {
            if (contextRibbon != null)
            {
                this.contextRibbon.comboBoxFixedPattern.SelectedIndex = this.comboBoxFixedPattern.SelectedIndex;
            }
            else
            {
                this.PanelChanged?.Invoke(this, null);
            }
        }
    }

    /// <summary>
    /// このインスタンスによって使用されているリソースを解放します。
    /// </summary>
    /// <param name="disposing">マネージ リソースが破棄される場合は true を、破棄されない場合は false を指定します。</param>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
        // Disposes this class's components first; the finally block makes sure base disposal runs
        // even if that step throws.
        if (disposing)
        {
            try
            {
                this.DisposeManagedResources();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        else
        {
            // When not disposing managed resources, only the base class cleans up.
            base.Dispose(disposing);
        }
    }
}
