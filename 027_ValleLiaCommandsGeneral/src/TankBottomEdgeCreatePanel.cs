/*
 * Provides a WinForms panel where the user enters the shape choices and millimetre sizes of a tank
 * bottom edge. Three drop-downs pick the shape, the groove and the edge or notch type. Two radio
 * pairs pick the bottom style and whether a height or a radius drives the slope. Typed properties
 * read and write the controls directly: AcquireParameters loads stored Parameters values into the
 * controls, UpdateParameters writes them back under the same keys, and CheckParameters validates
 * the current values. Drop-down changes raise RadioChanged, and leaving a value box raises
 * ParamChanged, so the host can react to edits.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.General
{
  public class TankBottomEdgeCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
  {
    private ValleLia.Forms.Controls.ValueBox grooveTypeValueBox;
    private ValleLia.Forms.Controls.ValueBox edgeTypeValueBox;
    /// <summary>
    /// Top drop-down. Index 0 shows edgeTypeValueBox in the shared slot under it, and any other
    /// index shows notchTypeValueBox there instead.
    /// </summary>
    private ValleLia.Forms.Controls.ValueBox shapeValueBox;
    private ValleLia.Forms.Controls.Label label1;
    private System.Windows.Forms.RadioButton RBottomRadioButton;
    private System.Windows.Forms.RadioButton PlaneBottomRadioButton;
    private System.Windows.Forms.GroupBox groupBox1;
    private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineRadius;
    private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineHeight;
    private System.Windows.Forms.RadioButton RadiusRadioButton;
    private System.Windows.Forms.RadioButton HeightRadioButton;
    private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineOffset2;
    private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineOffset1;
    private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineWidth;
    private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineNotch;
    private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineSkirtHeight;
    /// <summary>
    /// After the constructor moves it, this box sits exactly where edgeTypeValueBox is, so only one
    /// of the two is kept in Controls at a time.
    /// </summary>
    private ValleLia.Forms.Controls.ValueBox notchTypeValueBox;
    private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineEdgeRadius;
    private System.ComponentModel.Container components;
    private string textBak;
    /// <summary>
    /// Backing field for ArrBasePosition. In this panel it is only round-tripped through the
    /// parameter store.
    /// </summary>
    private int arrBasePosition;

    public TankBottomEdgeCreatePanel()
    {
      InitializeComponent();
      // One layout row. With the designer sizes this is 22, so notch type moves from Y 69 to 47,
      // exactly onto edge type. Everything below rises by 22: edge radius from 91 to 69, the label
      // and bottom radios from 117 to 95, the size group from 141 to 119, and the notch count from
      // 297 to 275.
      int rowheight = notchTypeValueBox.Height;
      
      // 下部のアイテムを上に移動
      notchTypeValueBox.Location = new Point(notchTypeValueBox.Location.X, notchTypeValueBox.Location.Y - rowheight);
      textBoxWithHeadlineEdgeRadius.Location = new Point(textBoxWithHeadlineEdgeRadius.Location.X, textBoxWithHeadlineEdgeRadius.Location.Y - rowheight);
      label1.Location = new Point(label1.Location.X, label1.Location.Y - rowheight);
      RBottomRadioButton.Location = new Point(RBottomRadioButton.Location.X, RBottomRadioButton.Location.Y - rowheight);
      PlaneBottomRadioButton.Location = new Point(PlaneBottomRadioButton.Location.X, PlaneBottomRadioButton.Location.Y - rowheight);
      groupBox1.Location = new Point(groupBox1.Location.X, groupBox1.Location.Y - rowheight);
      textBoxWithHeadlineNotch.Location = new Point(textBoxWithHeadlineNotch.Location.X, textBoxWithHeadlineNotch.Location.Y - rowheight);
      
      // Both type boxes now share one position, so one of them is removed from Controls. Edge type
      // index 3 (the fourth item) disables the radius box. Any shape index other than 0, including
      // no selection yet, takes the else branch. shapeValueBox_SelectedChanged repeats this rule,
      // so keep the two in step.
      if (shapeValueBox.SelectedIndex == 0) {
        Controls.Remove(notchTypeValueBox);
        Controls.Add(edgeTypeValueBox);
        textBoxWithHeadlineEdgeRadius.Enabled = (edgeTypeValueBox.SelectedIndex == 3) ?  false :  true;
      }
      else {
        Controls.Remove(edgeTypeValueBox);
        Controls.Add(notchTypeValueBox);
        textBoxWithHeadlineEdgeRadius.Enabled = false;
      }
    }

    /// <summary>
    /// Releases the designer component container only when disposing managed resources, then lets
    /// the base control dispose its handle and child controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if( disposing )
      {
        if( components != null )
          components.Dispose();
      }
      base.Dispose( disposing );
    }    

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.grooveTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.edgeTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.shapeValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.label1 = new ValleLia.Forms.Controls.Label();
      this.RBottomRadioButton = new System.Windows.Forms.RadioButton();
      this.PlaneBottomRadioButton = new System.Windows.Forms.RadioButton();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.textBoxWithHeadlineRadius = new ValleLia.Forms.Controls.ValueBox();
      this.textBoxWithHeadlineHeight = new ValleLia.Forms.Controls.ValueBox();
      this.RadiusRadioButton = new System.Windows.Forms.RadioButton();
      this.HeightRadioButton = new System.Windows.Forms.RadioButton();
      this.textBoxWithHeadlineOffset2 = new ValleLia.Forms.Controls.ValueBox();
      this.textBoxWithHeadlineOffset1 = new ValleLia.Forms.Controls.ValueBox();
      this.textBoxWithHeadlineWidth = new ValleLia.Forms.Controls.ValueBox();
      this.textBoxWithHeadlineSkirtHeight = new ValleLia.Forms.Controls.ValueBox();
      this.textBoxWithHeadlineNotch = new ValleLia.Forms.Controls.ValueBox();
      this.notchTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.textBoxWithHeadlineEdgeRadius = new ValleLia.Forms.Controls.ValueBox();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // grooveTypeValueBox
      // 
      this.grooveTypeValueBox.DropDownMaximumHeight = 450;
      this.grooveTypeValueBox.ItemHeight = 24;
      this.grooveTypeValueBox.Items.Add("なし");
      this.grooveTypeValueBox.Items.Add("あり(V3)");
      this.grooveTypeValueBox.Items.Add("あり(W1)");
      this.grooveTypeValueBox.Location = new System.Drawing.Point(3, 25);
      this.grooveTypeValueBox.Name = "grooveTypeValueBox";
      this.grooveTypeValueBox.Size = new System.Drawing.Size(222, 22);
      this.grooveTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.grooveTypeValueBox.TabIndex = 7;
      this.grooveTypeValueBox.Title = "溝の形状";
      this.grooveTypeValueBox.TitleWidth = 80;
      this.grooveTypeValueBox.SelectedIndexChanged += new System.EventHandler(this.grooveTypeValueBox_SelectedChanged);
      // 
      // edgeTypeValueBox
      // 
      this.edgeTypeValueBox.DropDownMaximumHeight = 450;
      this.edgeTypeValueBox.ItemHeight = 24;
      this.edgeTypeValueBox.Items.Add("両R");
      this.edgeTypeValueBox.Items.Add("上角");
      this.edgeTypeValueBox.Items.Add("下角");
      this.edgeTypeValueBox.Items.Add("両角");
      this.edgeTypeValueBox.Location = new System.Drawing.Point(3, 47);
      this.edgeTypeValueBox.Name = "edgeTypeValueBox";
      this.edgeTypeValueBox.Size = new System.Drawing.Size(222, 22);
      this.edgeTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.edgeTypeValueBox.TabIndex = 8;
      this.edgeTypeValueBox.Title = "端の形状";
      this.edgeTypeValueBox.TitleWidth = 80;
      this.edgeTypeValueBox.SelectedIndexChanged += new System.EventHandler(this.edgeTypeValueBox_SelectedChanged);
      //
      // shapeValueBox
      //
      this.shapeValueBox.DropDownMaximumHeight = 450;
      this.shapeValueBox.ItemHeight = 24;
      this.shapeValueBox.Items.Add("端部用");
      this.shapeValueBox.Items.Add("仕切り用1");
      this.shapeValueBox.Items.Add("仕切り用2");
      this.shapeValueBox.Location = new System.Drawing.Point(3, 3);
      this.shapeValueBox.Name = "shapeValueBox";
      this.shapeValueBox.Size = new System.Drawing.Size(222, 22);
      this.shapeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.shapeValueBox.TabIndex = 9;
      this.shapeValueBox.Title = "形状";
      this.shapeValueBox.TitleWidth = 80;
      this.shapeValueBox.SelectedIndexChanged += new System.EventHandler(this.shapeValueBox_SelectedChanged);
      // 
      // label1
      //
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(9, 117);
      this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(29, 12);
      this.label1.TabIndex = 11;
      this.label1.Text = "形状";
      // 
      // RBottomRadioButton
      // 
      this.RBottomRadioButton.AutoSize = true;
      this.RBottomRadioButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.RBottomRadioButton.Location = new System.Drawing.Point(84, 117);
      this.RBottomRadioButton.Margin = new System.Windows.Forms.Padding(4);
      this.RBottomRadioButton.Name = "RBottomRadioButton";
      this.RBottomRadioButton.Size = new System.Drawing.Size(43, 16);
      this.RBottomRadioButton.TabIndex = 12;
      this.RBottomRadioButton.TabStop = true;
      this.RBottomRadioButton.Text = "R底";
      this.RBottomRadioButton.UseVisualStyleBackColor = true;
      // 
      // PlaneBottomRadioButton
      // 
      this.PlaneBottomRadioButton.AutoSize = true;
      this.PlaneBottomRadioButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.PlaneBottomRadioButton.Location = new System.Drawing.Point(153, 117);
      this.PlaneBottomRadioButton.Margin = new System.Windows.Forms.Padding(4);
      this.PlaneBottomRadioButton.Name = "PlaneBottomRadioButton";
      this.PlaneBottomRadioButton.Size = new System.Drawing.Size(47, 16);
      this.PlaneBottomRadioButton.TabIndex = 13;
      this.PlaneBottomRadioButton.TabStop = true;
      this.PlaneBottomRadioButton.Text = "平底";
      this.PlaneBottomRadioButton.UseVisualStyleBackColor = true;
      // 
      // groupBox1
      // 
      this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.groupBox1.Controls.Add(this.textBoxWithHeadlineRadius);
      this.groupBox1.Controls.Add(this.textBoxWithHeadlineHeight);
      this.groupBox1.Controls.Add(this.RadiusRadioButton);
      this.groupBox1.Controls.Add(this.HeightRadioButton);
      this.groupBox1.Controls.Add(this.textBoxWithHeadlineOffset2);
      this.groupBox1.Controls.Add(this.textBoxWithHeadlineOffset1);
      this.groupBox1.Controls.Add(this.textBoxWithHeadlineWidth);
      this.groupBox1.Controls.Add(this.textBoxWithHeadlineSkirtHeight);
      this.groupBox1.Location = new System.Drawing.Point(3, 141);
      this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
      this.groupBox1.Size = new System.Drawing.Size(231, 153);
      this.groupBox1.TabIndex = 14;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "サイズ";
      // 
      // textBoxWithHeadlineRadius
      // 
      this.textBoxWithHeadlineRadius.Anchor = ((System.Windows.Forms.AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.textBoxWithHeadlineRadius.DropDownMaximumHeight = 450;
      this.textBoxWithHeadlineRadius.FormatString = "{0} mm";
      this.textBoxWithHeadlineRadius.ItemHeight = 24;
      this.textBoxWithHeadlineRadius.Location = new System.Drawing.Point(121, 81);
      this.textBoxWithHeadlineRadius.Name = "textBoxWithHeadlineRadius";
      this.textBoxWithHeadlineRadius.Size = new System.Drawing.Size(100, 22);
      this.textBoxWithHeadlineRadius.TabIndex = 15;
      this.textBoxWithHeadlineRadius.TitleWidth = 0;
      this.textBoxWithHeadlineRadius.Value = "100";
      this.textBoxWithHeadlineRadius.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      this.textBoxWithHeadlineRadius.Enter += new System.EventHandler(this.textBoxWithHeadlineRadius_Enter);
      this.textBoxWithHeadlineRadius.Leave += new System.EventHandler(this.textBoxWithHeadlineRadius_Leave);
      // 
      // textBoxWithHeadlineHeight
      // 
      this.textBoxWithHeadlineHeight.Anchor = ((System.Windows.Forms.AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.textBoxWithHeadlineHeight.DropDownMaximumHeight = 450;
      this.textBoxWithHeadlineHeight.FormatString = "{0} mm";
      this.textBoxWithHeadlineHeight.ItemHeight = 24;
      this.textBoxWithHeadlineHeight.Location = new System.Drawing.Point(121, 59);
      this.textBoxWithHeadlineHeight.Name = "textBoxWithHeadlineHeight";
      this.textBoxWithHeadlineHeight.Size = new System.Drawing.Size(100, 22);
      this.textBoxWithHeadlineHeight.TabIndex = 14;
      this.textBoxWithHeadlineHeight.TitleWidth = 0;
      this.textBoxWithHeadlineHeight.Value = "100";
      this.textBoxWithHeadlineHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      this.textBoxWithHeadlineHeight.Enter += new System.EventHandler(this.textBoxWithHeadlineHeight_Enter);
      this.textBoxWithHeadlineHeight.Leave += new System.EventHandler(this.textBoxWithHeadlineHeight_Leave);
      // 
      // RadiusRadioButton
      // 
      this.RadiusRadioButton.AutoSize = true;
      this.RadiusRadioButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.RadiusRadioButton.Location = new System.Drawing.Point(7, 84);
      this.RadiusRadioButton.Margin = new System.Windows.Forms.Padding(4);
      this.RadiusRadioButton.Name = "RadiusRadioButton";
      this.RadiusRadioButton.Size = new System.Drawing.Size(57, 16);
      this.RadiusRadioButton.TabIndex = 13;
      this.RadiusRadioButton.TabStop = true;
      this.RadiusRadioButton.Text = "R:半径";
      this.RadiusRadioButton.UseVisualStyleBackColor = true;
      // 
      // HeightRadioButton
      // 
      this.HeightRadioButton.AutoSize = true;
      this.HeightRadioButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.HeightRadioButton.Location = new System.Drawing.Point(7, 62);
      this.HeightRadioButton.Margin = new System.Windows.Forms.Padding(4);
      this.HeightRadioButton.Name = "HeightRadioButton";
      this.HeightRadioButton.Size = new System.Drawing.Size(53, 16);
      this.HeightRadioButton.TabIndex = 12;
      this.HeightRadioButton.TabStop = true;
      this.HeightRadioButton.Text = "C:高さ";
      this.HeightRadioButton.UseVisualStyleBackColor = true;
      this.HeightRadioButton.CheckedChanged += new System.EventHandler(this.HeightRadioButton_CheckedChanged);
      //
      // textBoxWithHeadlineOffset2
      //
      this.textBoxWithHeadlineOffset2.Anchor = ((System.Windows.Forms.AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.textBoxWithHeadlineOffset2.DropDownMaximumHeight = 450;
      this.textBoxWithHeadlineOffset2.FormatString = "{0} mm";
      this.textBoxWithHeadlineOffset2.ItemHeight = 24;
      this.textBoxWithHeadlineOffset2.Location = new System.Drawing.Point(3, 126);
      this.textBoxWithHeadlineOffset2.Name = "textBoxWithHeadlineOffset2";
      this.textBoxWithHeadlineOffset2.Size = new System.Drawing.Size(219, 22);
      this.textBoxWithHeadlineOffset2.TabIndex = 5;
      this.textBoxWithHeadlineOffset2.Title = "E:オフセット2";
      this.textBoxWithHeadlineOffset2.TitleWidth = 120;
      this.textBoxWithHeadlineOffset2.Value = "100";
      this.textBoxWithHeadlineOffset2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      this.textBoxWithHeadlineOffset2.Enter += new System.EventHandler(this.textBoxWithHeadlineOffset2_Enter);
      this.textBoxWithHeadlineOffset2.Leave += new System.EventHandler(this.textBoxWithHeadlineOffset2_Leave);
      // 
      // textBoxWithHeadlineOffset1
      // 
      this.textBoxWithHeadlineOffset1.Anchor = ((System.Windows.Forms.AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.textBoxWithHeadlineOffset1.DropDownMaximumHeight = 450;
      this.textBoxWithHeadlineOffset1.FormatString = "{0} mm";
      this.textBoxWithHeadlineOffset1.ItemHeight = 24;
      this.textBoxWithHeadlineOffset1.Location = new System.Drawing.Point(3, 104);
      this.textBoxWithHeadlineOffset1.Name = "textBoxWithHeadlineOffset1";
      this.textBoxWithHeadlineOffset1.Size = new System.Drawing.Size(219, 22);
      this.textBoxWithHeadlineOffset1.TabIndex = 4;
      this.textBoxWithHeadlineOffset1.Title = "D:オフセット1";
      this.textBoxWithHeadlineOffset1.TitleWidth = 120;
      this.textBoxWithHeadlineOffset1.Value = "100";
      this.textBoxWithHeadlineOffset1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      this.textBoxWithHeadlineOffset1.Enter += new System.EventHandler(this.textBoxWithHeadlineOffset1_Enter);
      this.textBoxWithHeadlineOffset1.Leave += new System.EventHandler(this.textBoxWithHeadlineOffset1_Leave);
      // 
      // textBoxWithHeadlineWidth
      // 
      this.textBoxWithHeadlineWidth.Anchor = ((System.Windows.Forms.AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.textBoxWithHeadlineWidth.DropDownMaximumHeight = 450;
      this.textBoxWithHeadlineWidth.FormatString = "{0} mm";
      this.textBoxWithHeadlineWidth.ItemHeight = 24;
      this.textBoxWithHeadlineWidth.Location = new System.Drawing.Point(3, 37);
      this.textBoxWithHeadlineWidth.Name = "textBoxWithHeadlineWidth";
      this.textBoxWithHeadlineWidth.Size = new System.Drawing.Size(219, 22);
      this.textBoxWithHeadlineWidth.TabIndex = 3;
      this.textBoxWithHeadlineWidth.Title = "B:底板描画幅";
      this.textBoxWithHeadlineWidth.TitleWidth = 120;
      this.textBoxWithHeadlineWidth.Value = "100";
      this.textBoxWithHeadlineWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      this.textBoxWithHeadlineWidth.Enter += new System.EventHandler(this.textBoxWithHeadlineWidth_Enter);
      this.textBoxWithHeadlineWidth.Leave += new System.EventHandler(this.textBoxWithHeadlineWidth_Leave);
      // 
      // textBoxWithHeadlineSkirtHeight
      // 
      this.textBoxWithHeadlineSkirtHeight.Anchor = ((System.Windows.Forms.AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.textBoxWithHeadlineSkirtHeight.DropDownMaximumHeight = 450;
      this.textBoxWithHeadlineSkirtHeight.FormatString = "{0} mm";
      this.textBoxWithHeadlineSkirtHeight.ItemHeight = 24;
      this.textBoxWithHeadlineSkirtHeight.Location = new System.Drawing.Point(3, 15);
      this.textBoxWithHeadlineSkirtHeight.Name = "textBoxWithHeadlineSkirtHeight";
      this.textBoxWithHeadlineSkirtHeight.Size = new System.Drawing.Size(219, 22);
      this.textBoxWithHeadlineSkirtHeight.TabIndex = 0;
      this.textBoxWithHeadlineSkirtHeight.Title = "A:スカートの高さ(最小)";
      this.textBoxWithHeadlineSkirtHeight.TitleWidth = 120;
      this.textBoxWithHeadlineSkirtHeight.Value = "100";
      this.textBoxWithHeadlineSkirtHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      this.textBoxWithHeadlineSkirtHeight.Enter += new System.EventHandler(this.textBoxWithHeadlineSkirtHeight_Enter);
      this.textBoxWithHeadlineSkirtHeight.Leave += new System.EventHandler(this.textBoxWithHeadlineSkirtHeight_Leave);
      // 
      // textBoxWithHeadlineNotch
      // 
      this.textBoxWithHeadlineNotch.Anchor = ((System.Windows.Forms.AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.textBoxWithHeadlineNotch.DropDownMaximumHeight = 450;
      this.textBoxWithHeadlineNotch.ItemHeight = 24;
      this.textBoxWithHeadlineNotch.Location = new System.Drawing.Point(6, 297);
      this.textBoxWithHeadlineNotch.Name = "textBoxWithHeadlineNotch";
      this.textBoxWithHeadlineNotch.Size = new System.Drawing.Size(218, 22);
      this.textBoxWithHeadlineNotch.TabIndex = 2;
      this.textBoxWithHeadlineNotch.Title = "切り欠きの数";
      this.textBoxWithHeadlineNotch.TitleWidth = 120;
      this.textBoxWithHeadlineNotch.Value = "100";
      this.textBoxWithHeadlineNotch.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      this.textBoxWithHeadlineNotch.Enter += new System.EventHandler(this.textBoxWithHeadlineNotch_Enter);
      this.textBoxWithHeadlineNotch.Leave += new System.EventHandler(this.textBoxWithHeadlineNotch_Leave);
      // 
      // notchTypeValueBox
      // 
      this.notchTypeValueBox.DropDownMaximumHeight = 450;
      this.notchTypeValueBox.ItemHeight = 24;
      this.notchTypeValueBox.Items.Add("切り欠きなし");
      this.notchTypeValueBox.Items.Add("切り欠きあり(V3)");
      this.notchTypeValueBox.Items.Add("切り欠きあり(W1)");
      this.notchTypeValueBox.Location = new System.Drawing.Point(3, 69);
      this.notchTypeValueBox.Name = "notchTypeValueBox";
      this.notchTypeValueBox.Size = new System.Drawing.Size(222, 22);
      this.notchTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.notchTypeValueBox.TabIndex = 15;
      this.notchTypeValueBox.Title = "端の形状";
      this.notchTypeValueBox.TitleWidth = 80;
      this.notchTypeValueBox.SelectedIndexChanged += new System.EventHandler(this.notchTypeValueBox_SelectedChanged);
      // 
      // textBoxWithHeadlineEdgeRadius
      // 
      this.textBoxWithHeadlineEdgeRadius.Anchor = ((System.Windows.Forms.AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.textBoxWithHeadlineEdgeRadius.DropDownMaximumHeight = 450;
      this.textBoxWithHeadlineEdgeRadius.FormatString = "{0} mm";
      this.textBoxWithHeadlineEdgeRadius.ItemHeight = 24;
      this.textBoxWithHeadlineEdgeRadius.Location = new System.Drawing.Point(3, 91);
      this.textBoxWithHeadlineEdgeRadius.Name = "textBoxWithHeadlineEdgeRadius";
      this.textBoxWithHeadlineEdgeRadius.Size = new System.Drawing.Size(222, 22);
      this.textBoxWithHeadlineEdgeRadius.TabIndex = 16;
      this.textBoxWithHeadlineEdgeRadius.Title = "半径";
      this.textBoxWithHeadlineEdgeRadius.TitleWidth = 80;
      this.textBoxWithHeadlineEdgeRadius.Value = "100";
      this.textBoxWithHeadlineEdgeRadius.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      this.textBoxWithHeadlineEdgeRadius.Enter += new System.EventHandler(this.textBoxWithHeadlineEdgeRadius_Enter);
      this.textBoxWithHeadlineEdgeRadius.Leave += new System.EventHandler(this.textBoxWithHeadlineEdgeRadius_Leave);
      // 
      // TankBottomEdgeCreatePanel
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.textBoxWithHeadlineEdgeRadius);
      this.Controls.Add(this.notchTypeValueBox);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.PlaneBottomRadioButton);
      this.Controls.Add(this.RBottomRadioButton);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.shapeValueBox);
      this.Controls.Add(this.edgeTypeValueBox);
      this.Controls.Add(this.grooveTypeValueBox);
      this.Controls.Add(this.textBoxWithHeadlineNotch);
      this.Margin = new System.Windows.Forms.Padding(4);
      this.MinimumSize = new System.Drawing.Size(240, 0);
      this.Name = "TankBottomEdgeCreatePanel";
      this.Size = new System.Drawing.Size(240, 328);
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
                  
	}
    #endregion

    /// <summary>
    /// Raised after any of the four drop-downs changes selection. Every handler passes this panel
    /// as the sender.
    /// </summary>
    public virtual event EventHandler RadioChanged;
    protected virtual void raise_RadioChanged(object o, EventArgs e)
    {
      // With no subscribers the raise does nothing.
      if( RadioChanged != null )
        RadioChanged( o, e );
    }
    
    /// <summary>
    /// Raised when focus leaves a value box. The sender is a value box rather than the panel.
    /// </summary>
    public virtual event EventHandler ParamChanged;
    protected virtual void raise_ParamChanged(object o, EventArgs e)
    {
      if( ParamChanged != null )
        ParamChanged( o, e );
    }          

    /// <summary>
    /// Always reports 0, and assignments are discarded.
    /// </summary>
    public virtual int ProcessType
    {
      get{ return 0;}
      set{}
    }
    
    /// <summary>
    /// Stored only so it can be persisted. Nothing else in this panel reads it.
    /// </summary>
    public virtual int ArrBasePosition {
      set{ this.arrBasePosition = value;}
      get{ return this.arrBasePosition;}
    }


    /// <summary>
    /// Maps straight to the shape drop-down index, 0 to 2 for its three items. No range check is
    /// made here.
    /// </summary>
    public int BottomEdgeType {
      set {
        this.shapeValueBox.SelectedIndex = value;
      }
      get {
        return this.shapeValueBox.SelectedIndex;
      }
    }
    
    /// <summary>
    /// Index into the groove drop-down, which has three items. The stored default used by
    /// AcquireParameters is 2, the last item.
    /// </summary>
    public int GrooveType {
      set {
        this.grooveTypeValueBox.SelectedIndex = value;
      }
      get {
        return this.grooveTypeValueBox.SelectedIndex;
      }
    }
    
    /// <summary>
    /// Index into the edge drop-down, which has four items. Index 3 disables the edge radius input
    /// through the selection handler.
    /// </summary>
    public int EdgeType {
      set {
        this.edgeTypeValueBox.SelectedIndex = value;
      }
      get {
        return this.edgeTypeValueBox.SelectedIndex;
      }
    }

    /// <summary>
    /// Index into the notch drop-down, which is only in Controls while the shape index is not 0.
    /// </summary>
    public int NotchType {
      set {
        this.notchTypeValueBox.SelectedIndex = value;
      }
      get {
        return this.notchTypeValueBox.SelectedIndex;
      }
    }

    /// <summary>
    /// Readable even while its box is disabled. CheckParameters validates it only while the box is
    /// enabled.
    /// </summary>
    public double EdgeRadius {
      set {
        this.textBoxWithHeadlineEdgeRadius.ValueDouble = value;
      }
      get {
        return this.textBoxWithHeadlineEdgeRadius.ValueDouble;
      }
    }

    /// <summary>
    /// true checks the R-bottom radio and false checks the flat radio. The getter reads only the
    /// R-bottom radio, so it also returns false when neither is checked.
    /// </summary>
    public bool IsSelectShape {
      set {
        this.RBottomRadioButton.Checked = value;
        this.PlaneBottomRadioButton.Checked = !value;
      }
      get {
        return this.RBottomRadioButton.Checked;
      }
    }

    public double SkirtHeight {
      set {
        this.textBoxWithHeadlineSkirtHeight.ValueDouble = value;
      }
      get {
        return this.textBoxWithHeadlineSkirtHeight.ValueDouble;
      }
    }
    
    /// <summary>
    /// This hides the inherited Control.Width. Code holding the panel as a Control or UserControl
    /// gets its pixel width, not this millimetre value.
    /// </summary>
    public double Width {
      set {
        this.textBoxWithHeadlineWidth.ValueDouble = value;
      }
      get {
        return this.textBoxWithHeadlineWidth.ValueDouble;
      }
    }
         
    /// <summary>
    /// true makes the height input active and the radius input disabled. The setter updates the
    /// radios and enabled states together, matching what HeightRadioButton_CheckedChanged does for
    /// clicks.
    /// </summary>
    public bool IsSelectSlope {
      set {
        this.HeightRadioButton.Checked = value;
        this.RadiusRadioButton.Checked = !value;
        this.textBoxWithHeadlineHeight.Enabled = value;
        this.textBoxWithHeadlineRadius.Enabled = !value;
      }
      get {
        return this.HeightRadioButton.Checked;
      }
    }

    /// <summary>
    /// Like Width, this hides the inherited Control.Height, so the pixel height is seen through a
    /// base-class reference.
    /// </summary>
    public double Height {
      set {
        this.textBoxWithHeadlineHeight.ValueDouble = value;
      }
      get {
        return this.textBoxWithHeadlineHeight.ValueDouble;
      }
    }
    
    public double Radius {
      set {
        this.textBoxWithHeadlineRadius.ValueDouble = value;
      }
      get {
        return this.textBoxWithHeadlineRadius.ValueDouble;
      }
    }
    
    public double Offset1 {
      set {
        this.textBoxWithHeadlineOffset1.ValueDouble = value;
      }
      get {
        return this.textBoxWithHeadlineOffset1.ValueDouble;
      }
    }

    public double Offset2 {
      set {
        this.textBoxWithHeadlineOffset2.ValueDouble = value;
      }
      get {
        return this.textBoxWithHeadlineOffset2.ValueDouble;
      }
    }

    /// <summary>
    /// Read and written as an integer count, unlike the other numeric boxes.
    /// </summary>
    public int Notch {
      set {
        this.textBoxWithHeadlineNotch.ValueInteger = value;
      }
      get {
        return this.textBoxWithHeadlineNotch.ValueInteger;
      }
    }
        
		/// <summary>
		/// Loads each value from the application Parameters store, with the second argument as the
		/// default, and pushes it into the controls through the properties above. The key strings
		/// must stay identical to those in UpdateParameters, or values will not round-trip.
		/// </summary>
		public virtual void AcquireParameters()
		{
        const string PARAM_NAME_ARR_BASE_POSITION = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.ArrBasePosition";
        ArrBasePosition    = Parameters.GetInt32( PARAM_NAME_ARR_BASE_POSITION, 0);    
                                
        // This key uses the Figure3DCreateModePanel prefix, as do IsSelectShape and IsSelectSlope.
        // The other keys use Figure3DCreatePanel.
        const string      PARAM_NAME_BOTTOM_EDGE_TYPE = "CmdPanel.General.Figure3DCreateModePanel.TankBottomEdge.BottomEdgeType";
        BottomEdgeType    = Parameters.GetInt32( PARAM_NAME_BOTTOM_EDGE_TYPE, 0);
        
        const string      PARAM_NAME_GROOVE_TYPE = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.GrooveType";
        GrooveType        = Parameters.GetInt32( PARAM_NAME_GROOVE_TYPE, 2);
        
        const string      PARAM_NAME_EDGE_TYPE = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.EdgeType";
        EdgeType          = Parameters.GetInt32( PARAM_NAME_EDGE_TYPE, 0);        
        
        const string      PARAM_NAME_NOTCH_TYPE = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.NotchType";
        NotchType         = Parameters.GetInt32( PARAM_NAME_NOTCH_TYPE, 0);      
        
        const string      PARAM_NAME_EDGE_RADIUS = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.EdgeRadius";
        EdgeRadius        = Parameters.GetDouble( PARAM_NAME_EDGE_RADIUS, 100);       

        const string      PARAM_NAME_IS_SELECT_SHAPE = "CmdPanel.General.Figure3DCreateModePanel.TankBottomEdge.IsSelectShape";
        IsSelectShape     = Parameters.GetBoolean( PARAM_NAME_IS_SELECT_SHAPE, true);    

        // SkirtHeight, Height and Radius use the Tank prefix rather than TankBottomEdge, so any
        // code using the same key reads and writes the same stored value.
        const string      PARAM_NAME_SKIRT_HEIGHT = "CmdPanel.General.Figure3DCreatePanel.Tank.SkirtHeight";
        SkirtHeight       = Parameters.GetDouble( PARAM_NAME_SKIRT_HEIGHT, 150);
        
        const string      PARAM_NAME_WIDTH = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.Width";
        Width             = Parameters.GetDouble( PARAM_NAME_WIDTH, 1600);                    
                
        const string      PARAM_NAME_IS_SELECT_SLOPE = "CmdPanel.General.Figure3DCreateModePanel.TankBottomEdge.IsSelectSlope";
        // This setter also sets the enabled states, so afterwards exactly one of the height and
        // radius boxes is enabled.
        IsSelectSlope       = Parameters.GetBoolean( PARAM_NAME_IS_SELECT_SLOPE, true);        
        
        const string      PARAM_NAME_HEIGHT = "CmdPanel.General.Figure3DCreatePanel.Tank.Height";
        Height       = Parameters.GetDouble( PARAM_NAME_HEIGHT, 130);

        const string      PARAM_NAME_RADIUS = "CmdPanel.General.Figure3DCreatePanel.Tank.Radius";
        // The default passes the radius check together with the default width: 2526 * 2 = 5052,
        // which is at least 1600.
        Radius       = Parameters.GetDouble( PARAM_NAME_RADIUS, 2526);         
        
        const string      PARAM_NAME_OFFSET_1 = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.Offset1";
        Offset1      = Parameters.GetDouble( PARAM_NAME_OFFSET_1, 0);        
        
        const string      PARAM_NAME_OFFSET_2 = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.Offset2";
        Offset2      = Parameters.GetDouble( PARAM_NAME_OFFSET_2, 0);        
                
        const string      PARAM_NAME_NOTCH = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.Notch";
        Notch        = Parameters.GetInt32 ( PARAM_NAME_NOTCH, 5 );
        
    }
    
    /// <summary>
    /// Writes the current control values under the same keys as AcquireParameters. Nothing is
    /// validated here, so whatever the controls hold is stored.
    /// </summary>
    public virtual void UpdateParameters()
    {
        const string PARAM_NAME_ARR_BASE_POSITION = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.ArrBasePosition";
        Parameters.set_Int32(PARAM_NAME_ARR_BASE_POSITION, ArrBasePosition);
                                
        const string      PARAM_NAME_BOTTOM_EDGE_TYPE = "CmdPanel.General.Figure3DCreateModePanel.TankBottomEdge.BottomEdgeType";
        Parameters.set_Int32(PARAM_NAME_BOTTOM_EDGE_TYPE, BottomEdgeType);
        
        const string      PARAM_NAME_GROOVE_TYPE = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.GrooveType";
        Parameters.set_Int32(PARAM_NAME_GROOVE_TYPE, GrooveType);
       
        const string      PARAM_NAME_EDGE_TYPE = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.EdgeType";
        Parameters.set_Int32(PARAM_NAME_EDGE_TYPE, EdgeType);        
        
        const string      PARAM_NAME_NOTCH_TYPE = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.NotchType";
        Parameters.set_Int32(PARAM_NAME_NOTCH_TYPE, NotchType);      
        
        const string      PARAM_NAME_EDGE_RADIUS = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.EdgeRadius";
        Parameters.set_Double(PARAM_NAME_EDGE_RADIUS, EdgeRadius);       

        const string      PARAM_NAME_IS_SELECT_SHAPE = "CmdPanel.General.Figure3DCreateModePanel.TankBottomEdge.IsSelectShape";
        Parameters.set_Boolean(PARAM_NAME_IS_SELECT_SHAPE, IsSelectShape);    

        const string      PARAM_NAME_SKIRT_HEIGHT = "CmdPanel.General.Figure3DCreatePanel.Tank.SkirtHeight";
        Parameters.set_Double(PARAM_NAME_SKIRT_HEIGHT, SkirtHeight);
        
        const string      PARAM_NAME_WIDTH = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.Width";
        Parameters.set_Double(PARAM_NAME_WIDTH, Width);                    
                
        const string      PARAM_NAME_IS_SELECT_SLOPE = "CmdPanel.General.Figure3DCreateModePanel.TankBottomEdge.IsSelectSlope";
        Parameters.set_Boolean(PARAM_NAME_IS_SELECT_SLOPE, IsSelectSlope);        
        
        const string      PARAM_NAME_HEIGHT = "CmdPanel.General.Figure3DCreatePanel.Tank.Height";
        Parameters.set_Double(PARAM_NAME_HEIGHT, Height);

        const string      PARAM_NAME_RADIUS = "CmdPanel.General.Figure3DCreatePanel.Tank.Radius";
        Parameters.set_Double(PARAM_NAME_RADIUS, Radius);        
         
        const string      PARAM_NAME_OFFSET_1 = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.Offset1";
        Parameters.set_Double(PARAM_NAME_OFFSET_1, Offset1);        
        
        const string      PARAM_NAME_OFFSET_2 = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.Offset2";
        Parameters.set_Double(PARAM_NAME_OFFSET_2, Offset2);        
                
        const string      PARAM_NAME_NOTCH = "CmdPanel.General.Figure3DCreatePanel.TankBottomEdge.Notch";
        Parameters.set_Int32(PARAM_NAME_NOTCH, Notch);
    } 
    
    /// <summary>
    /// Runs every check instead of stopping at the first failure, so errs can collect several
    /// messages. When errs is null, only the returned flag reports a failure. Zero passes every
    /// check except Width, which must be at least 0.01.
    /// </summary>
    public virtual bool CheckParameters(StringCollection errs)
    {
      bool ret = true;

      if (Width < 0.01) {
        ret = false;
        if (errs != null)
          errs.Add( "縦に0以下の数値は指定できません" );
      }
      
      if (Height < 0) {
        ret = false;
        if (errs != null)
          errs.Add( "高さに0以下の数値は指定できません" );
      }
      
      // A negative value left in a disabled edge radius box does not fail validation.
      if (this.textBoxWithHeadlineEdgeRadius.Enabled && this.EdgeRadius < 0) {
        ret = false;
        if (errs != null)
          errs.Add( "直径、もしくは半径に0以下の数値は指定できません" );
      }
      
      if (SkirtHeight < 0) {
        ret = false;
        if (errs != null)
          errs.Add( "スカートの高さに０以下の数値は指定できません" );
      }
      
      if (Offset1 < 0) {
        ret = false;
        if (errs != null)
          errs.Add( "オフセット1に０以下の数値は指定できません" );
      }
      
      if (Offset2 < 0) {
        ret = false;
        if (errs != null)
          errs.Add( "オフセット2に０以下の数値は指定できません" );
      }
      
      // Radius rules apply only when the radius radio drives the slope. The diameter must be at
      // least the drawing width: a Radius of 700 gives 1400, which fails with a Width of 1600,
      // while 800 gives exactly 1600 and passes. A radius of exactly 0 skips the comparison.
      if (!this.IsSelectSlope) {      
        if (Radius < 0) {
          ret = false;
          if (errs != null)
            errs.Add( "直径、もしくは半径に0以下の数値は指定できません" );
        }
        // For a negative radius, the message above is already added, and this block does not run.
        if (Radius > 0) {
	        double rad = Radius * 2;
	        if( rad < Width ) {
	          ret = false;
	          if (errs != null)
	            errs.Add( "半径と底面描画幅の関係は、半径が底面描画幅以上である必要があります" ); 
	        }
        }           
      }     
    
      return ret;
    }    
    
    #region IMoveFocusByEnterKey 実装
    /// <summary>
    /// Registers only the two offset boxes, both in group 0, for Enter-key focus movement. No other
    /// input of this panel is added.
    /// </summary>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
      list.Add( this.textBoxWithHeadlineOffset1, 0 );
      list.Add( this.textBoxWithHeadlineOffset2, 0 );
      
    }
    #endregion

    /// <summary>
    /// Performs the same slot swap and radius-enable rule as the constructor, then notifies
    /// listeners with the panel as the sender.
    /// </summary>
    private void shapeValueBox_SelectedChanged(object sender, System.EventArgs e)
    {
      if (this.shapeValueBox.SelectedIndex == 0) {
        Controls.Remove(notchTypeValueBox);
        Controls.Add(edgeTypeValueBox);
        textBoxWithHeadlineEdgeRadius.Enabled = (edgeTypeValueBox.SelectedIndex == 3) ?  false :  true;
      }
      else {
        Controls.Remove(edgeTypeValueBox);
        Controls.Add(notchTypeValueBox);
        textBoxWithHeadlineEdgeRadius.Enabled = false;
      }

      raise_RadioChanged(this, e);
    }

    /// <summary>
    /// The groove choice does not alter the layout. It is only reported.
    /// </summary>
    private void grooveTypeValueBox_SelectedChanged(object sender, System.EventArgs e)
    {
      raise_RadioChanged(this, e);
    }

    /// <summary>
    /// Edge type index 3 disables the radius box and any other index enables it. This handler does
    /// not look at the shape selection.
    /// </summary>
    private void edgeTypeValueBox_SelectedChanged(object sender, System.EventArgs e)
    {
      textBoxWithHeadlineEdgeRadius.Enabled = (edgeTypeValueBox.SelectedIndex == 3) ?  false :  true;

      raise_RadioChanged(this, e);
    }
    
    /// <summary>
    /// The notch choice does not alter the layout. It is only reported.
    /// </summary>
    private void notchTypeValueBox_SelectedChanged(object sender, System.EventArgs e)
    {
      raise_RadioChanged(this, e);
    }

    private void textBoxWithHeadlineEdgeRadius_Enter(object sender, System.EventArgs e)
    {
      textBak = this.textBoxWithHeadlineEdgeRadius.Text;
    }

    /// <summary>
    /// ParamChanged fires on every leave, whether or not the text changed. The box itself is passed
    /// as the sender.
    /// </summary>
    private void textBoxWithHeadlineEdgeRadius_Leave(object sender, System.EventArgs e)
    {
      raise_ParamChanged(this.textBoxWithHeadlineEdgeRadius, e);
    }

    private void textBoxWithHeadlineSkirtHeight_Enter(object sender, System.EventArgs e)
    {
      textBak = this.textBoxWithHeadlineHeight.Text;
    }

    private void textBoxWithHeadlineSkirtHeight_Leave(object sender, System.EventArgs e)
    {
      raise_ParamChanged(this.textBoxWithHeadlineHeight, e);
    }

    private void textBoxWithHeadlineWidth_Enter(object sender, System.EventArgs e)
    {
      textBak = this.textBoxWithHeadlineWidth.Text;
    }

    /// <summary>
    /// The width box reports itself as the sender.
    /// </summary>
    private void textBoxWithHeadlineWidth_Leave(object sender, System.EventArgs e)
    {
      raise_ParamChanged(this.textBoxWithHeadlineWidth, e);
    }

    private void textBoxWithHeadlineHeight_Enter(object sender, System.EventArgs e)
    {
      textBak = this.textBoxWithHeadlineHeight.Text;
    }

    private void textBoxWithHeadlineHeight_Leave(object sender, System.EventArgs e)
    {
      raise_ParamChanged(this.textBoxWithHeadlineHeight, e);
    }

    private void textBoxWithHeadlineRadius_Enter(object sender, System.EventArgs e)
    {
      textBak = this.textBoxWithHeadlineRadius.Text;
    }

    /// <summary>
    /// Fires even when the box is disabled, if it had focus.
    /// </summary>
    private void textBoxWithHeadlineRadius_Leave(object sender, System.EventArgs e)
    {
      raise_ParamChanged(this.textBoxWithHeadlineRadius, e);
    }

    private void textBoxWithHeadlineOffset1_Enter(object sender, System.EventArgs e)
    {
      textBak = this.textBoxWithHeadlineOffset1.Text;
    }

    private void textBoxWithHeadlineOffset1_Leave(object sender, System.EventArgs e)
    {
      raise_ParamChanged(this.textBoxWithHeadlineOffset1, e);
    }

    private void textBoxWithHeadlineOffset2_Enter(object sender, System.EventArgs e)
    {
      textBak = this.textBoxWithHeadlineOffset2.Text;
    }

    private void textBoxWithHeadlineOffset2_Leave(object sender, System.EventArgs e)
    {
      raise_ParamChanged(this.textBoxWithHeadlineOffset2, e);
    }

    private void textBoxWithHeadlineNotch_Enter(object sender, System.EventArgs e)
    {
      textBak = this.textBoxWithHeadlineNotch.Text;
    }

    /// <summary>
    /// The notch count box reports itself as the sender, like the other value boxes.
    /// </summary>
    private void textBoxWithHeadlineNotch_Leave(object sender, System.EventArgs e)
    {
      raise_ParamChanged(this.textBoxWithHeadlineNotch, e);
    }

    /// <summary>
    /// Only the height radio is wired to this handler. Both radios sit in groupBox1, so clicking
    /// the radius radio unchecks the height radio and this handler still runs.
    /// </summary>
    private void HeightRadioButton_CheckedChanged(object sender, System.EventArgs e)
    {
      this.textBoxWithHeadlineHeight.Enabled = this.HeightRadioButton.Checked;
      this.textBoxWithHeadlineRadius.Enabled = !this.HeightRadioButton.Checked;
    }
  }
}
