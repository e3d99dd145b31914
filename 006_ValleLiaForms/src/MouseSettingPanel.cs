/*
 * Shows mouse and wheel preferences as four check boxes and two drop-down lists, and moves them to
 * and from the local settings store. The constructor builds the controls from resources and fills
 * the lists with fixed choices. ImportSettings copies six stored values into the controls, and
 * ExportSettings writes the same six keys back, so the key names in the two methods must stay in
 * step for values to round-trip.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Forms;

public class MouseSettingPanel : UserControl, ILocalSettingsPanel
{
    private CheckBox zoomCheckBox;

    private Label label1;

    private Label label2;

    private CheckBox wheelCheckBox;

    private CheckBox crossCursorCheckBox;

    private CheckBox contextCheckBox;

    private GroupBox groupBox1;

    private GroupBox groupBox2;

    private ComboBoxWithHeadline zoomComboBox;

    private ComboBoxWithHeadline scrollComboBox;

    private Label label3;

    private Container components;

    /// <summary>
    /// If any setup step throws, constructed stays false and the finally block disposes the
    /// half-built control before the exception leaves the constructor.
    /// </summary>
    public MouseSettingPanel()
    {
        var constructed = false;
        try
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.Text = "マウス・キー";
            // Both lists use the DropDownList style, so only these strings can be chosen: scroll
            // choices are whole numbers from 1 to 5, and zoom choices run from 1.1 to 5.
            this.scrollComboBox.Items.Add("1");
            this.scrollComboBox.Items.Add("2");
            this.scrollComboBox.Items.Add("3");
            this.scrollComboBox.Items.Add("4");
            this.scrollComboBox.Items.Add("5");
            this.zoomComboBox.Items.Add("1.1");
            this.zoomComboBox.Items.Add("1.2");
            this.zoomComboBox.Items.Add("1.3");
            this.zoomComboBox.Items.Add("1.4");
            this.zoomComboBox.Items.Add("1.5");
            this.zoomComboBox.Items.Add("2");
            this.zoomComboBox.Items.Add("3");
            this.zoomComboBox.Items.Add("4");
            this.zoomComboBox.Items.Add("5");
            GC.KeepAlive(this);
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                base.Dispose(true);
            }
        }
    }

    /// <summary>
    /// Layout and text come from the class resources. The zoom list is typed Double and the scroll
    /// list Integer, which decides whether ValueDouble or ValueInteger carries each list's value.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(MouseSettingPanel));
        this.zoomCheckBox = new CheckBox();
        this.label1 = new Label();
        this.label2 = new Label();
        this.wheelCheckBox = new CheckBox();
        this.crossCursorCheckBox = new CheckBox();
        this.contextCheckBox = new CheckBox();
        this.groupBox1 = new GroupBox();
        this.groupBox2 = new GroupBox();
        this.label3 = new Label();
        this.zoomComboBox = new ComboBoxWithHeadline();
        this.scrollComboBox = new ComboBoxWithHeadline();
        this.groupBox1.SuspendLayout();
        this.groupBox2.SuspendLayout();
        this.SuspendLayout();
        resources.ApplyResources(this.zoomCheckBox, "zoomCheckBox");
        this.zoomCheckBox.Name = "zoomCheckBox";
        this.zoomCheckBox.UseVisualStyleBackColor = true;
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        resources.ApplyResources(this.wheelCheckBox, "wheelCheckBox");
        this.wheelCheckBox.Name = "wheelCheckBox";
        this.wheelCheckBox.UseVisualStyleBackColor = true;
        resources.ApplyResources(this.crossCursorCheckBox, "crossCursorCheckBox");
        this.crossCursorCheckBox.Name = "crossCursorCheckBox";
        this.crossCursorCheckBox.UseVisualStyleBackColor = true;
        resources.ApplyResources(this.contextCheckBox, "contextCheckBox");
        this.contextCheckBox.Name = "contextCheckBox";
        this.contextCheckBox.UseVisualStyleBackColor = true;
        resources.ApplyResources(this.groupBox1, "groupBox1");
        this.groupBox1.Controls.Add(this.crossCursorCheckBox);
        this.groupBox1.Controls.Add(this.contextCheckBox);
        this.groupBox1.Controls.Add(this.zoomCheckBox);
        this.groupBox1.Controls.Add(this.label1);
        this.groupBox1.Controls.Add(this.wheelCheckBox);
        this.groupBox1.Controls.Add(this.label2);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.TabStop = false;
        resources.ApplyResources(this.groupBox2, "groupBox2");
        this.groupBox2.Controls.Add(this.label3);
        this.groupBox2.Controls.Add(this.zoomComboBox);
        this.groupBox2.Controls.Add(this.scrollComboBox);
        this.groupBox2.Name = "groupBox2";
        this.groupBox2.TabStop = false;
        resources.ApplyResources(this.label3, "label3");
        this.label3.Name = "label3";
        resources.ApplyResources(this.zoomComboBox, "zoomComboBox");
        this.zoomComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.zoomComboBox.Name = "zoomComboBox";
        this.zoomComboBox.ValueType = Forms.Controls.ValueType.Double;
        resources.ApplyResources(this.scrollComboBox, "scrollComboBox");
        this.scrollComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.scrollComboBox.Name = "scrollComboBox";
        this.scrollComboBox.ValueType = Forms.Controls.ValueType.Integer;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.Controls.Add(this.groupBox2);
        this.Controls.Add(this.groupBox1);
        this.Name = "MouseSettingPanel";
        this.groupBox1.ResumeLayout(false);
        this.groupBox1.PerformLayout();
        this.groupBox2.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.components?.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Keys that are missing fall back to defaults: the cross cursor is off, the other three
    /// options are on, the scroll ratio is 5 and the zoom ratio is 1.5.
    /// </summary>
    public virtual void ImportSettings(ValleLia.Application.LocalSettingsData data)
    {
        this.crossCursorCheckBox.Checked =
            data.LocalSettings.GetBoolean("StaticSettings.ShowCrossCursor", false);
        this.zoomCheckBox.Checked =
            data.LocalSettings.GetBoolean("StaticSettings.PerformZoomByScroll", true);
        this.wheelCheckBox.Checked =
            data.LocalSettings.GetBoolean("StaticSettings.TakeWheelMessage", true);
        this.contextCheckBox.Checked =
            data.LocalSettings.GetBoolean("StaticSettings.MoveMouseCursorOnContextForm", true);
        this.scrollComboBox.ValueInteger =
            data.LocalSettings.GetInt32("StaticSettings.ScrollRatio", 5);
        // The zoom ratio is stored as a float and widened to double for the list, so the default
        // 1.5f arrives as exactly 1.5.
        var single = data.LocalSettings.GetSingle("StaticSettings.ZoomRatio", 1.5f);
        this.zoomComboBox.ValueDouble = single;
        GC.KeepAlive(this);
    }

    public virtual void ExportSettings(ValleLia.Application.LocalSettingsData data, LocalSettingsStatus status)
    {
        var @checked = this.crossCursorCheckBox.Checked;
        data.LocalSettings.set_Boolean("StaticSettings.ShowCrossCursor", @checked);
        var checked2 = this.zoomCheckBox.Checked;
        data.LocalSettings.set_Boolean("StaticSettings.PerformZoomByScroll", checked2);
        var checked3 = this.wheelCheckBox.Checked;
        data.LocalSettings.set_Boolean("StaticSettings.TakeWheelMessage", checked3);
        var checked4 = this.contextCheckBox.Checked;
        data.LocalSettings.set_Boolean("StaticSettings.MoveMouseCursorOnContextForm", checked4);
        var valueInteger = this.scrollComboBox.ValueInteger;
        data.LocalSettings.set_Int32("StaticSettings.ScrollRatio", valueInteger);
        // The value is narrowed back to float because this key is read and written as a
        // single-precision value.
        var zoomRatio = (float)this.zoomComboBox.ValueDouble;
        data.LocalSettings.set_Single("StaticSettings.ZoomRatio", zoomRatio);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The body is empty, so dialog updates leave this panel unchanged.
    /// </summary>
    public virtual void UpdatePanel(ILocalSettingsDialog dialog)
    {
    }

    public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
    {
    }
}
