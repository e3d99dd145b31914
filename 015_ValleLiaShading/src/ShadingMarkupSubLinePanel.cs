/*
 * Hosts the pen colour, back colour, width and angle-revision settings for shading markup, in one
 * of two modes. StartDrawingMode loads the values from Application.Parameters and EndDrawingMode
 * writes them back. StartEditMode fills the controls from the chosen markup items, and while edit
 * mode is on each control change raises ParameterChanged. Each Start call shows the panel and its
 * matching End call hides it again.
 */
using System;
using ValleLia.Forms.Controls;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;
using ToolTip = System.Windows.Forms.ToolTip;

namespace ValleLia.Shading 
{
public class ShadingMarkupSubLinePanel : UserControl, IMarkupSubPanel 
    {
    private ValueBox penWidthComboBox;
    private RGBColorButton penBackColorButton;
    private RGBColorButton penColorButton;
    private ToolTip toolTip;
    private CheckBox reviseCheckBox;
    private ValueBox reviseAngleComboBox;
    private FlatComboBox reviseModeComboBox;
    private HelpIcon helpIcon1;
    private GroupBox reviseGroupBox;
    private System.ComponentModel.IContainer components;

    public ShadingMarkupSubLinePanel()
        {
		InitializeComponent();
		// Runs after InitializeComponent because the font setup needs the child controls to exist.
		Application.DpiHelper.SetupDefaultFont(this);

		string itemID;
		
		itemID = "ReviseAngle";
		ValleLia.Tools.ValueList list1 = Application.ValueLists[itemID];
		// If the value list is absent, the dropdown stays empty but typed values are still
		// accepted.
		if(list1 != null)
			{
            object[] itemArray = list1.GetValueArray();
            reviseAngleComboBox.Items.AddRange(itemArray);
			}
		
		
		// 線の太さ一覧
		itemID = "PenWidthShadingMarkup";
		ValleLia.Tools.ValueList list = Application.ValueLists[itemID];
		if(list != null)
			{
			object[] itemArray = list.GetValueArray();
			this.penWidthComboBox.Items.AddRange(itemArray);
			}
		
		// The panel stays hidden until a Start method shows it.
		Visible = false;
		Dock = System.Windows.Forms.DockStyle.Fill;
	    }

	protected override void Dispose(bool disposing)
		{
		if(disposing && components != null)
			components.Dispose();
		base.Dispose(disposing);
		}
    

	#region Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShadingMarkupSubLinePanel));
            this.penWidthComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.penBackColorButton = new ValleLia.Forms.Controls.RGBColorButton();
            this.penColorButton = new ValleLia.Forms.Controls.RGBColorButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.reviseCheckBox = new System.Windows.Forms.CheckBox();
            this.reviseAngleComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.reviseModeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.reviseGroupBox = new System.Windows.Forms.GroupBox();
            this.reviseGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // penWidthComboBox
            // 
            resources.ApplyResources(this.penWidthComboBox, "penWidthComboBox");
            this.penWidthComboBox.Name = "penWidthComboBox";
            this.penWidthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumericTextEdit;
            this.penWidthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Single;
            this.penWidthComboBox.TextChanged += new System.EventHandler(this.PenWidthComboBox_TextChanged);
            // 
            // penBackColorButton
            // 
            resources.ApplyResources(this.penBackColorButton, "penBackColorButton");
            this.penBackColorButton.Name = "penBackColorButton";
            this.penBackColorButton.RecentKey = "ShadingMarkup";
            this.penBackColorButton.SelectedColor = ((uint)(0u));
            this.toolTip.SetToolTip(this.penBackColorButton, resources.GetString("penBackColorButton.ToolTip"));
            this.penBackColorButton.SelectedColorChanged += new System.EventHandler(this.PenBackColorButton_SelectedColorChanged);
            // 
            // penColorButton
            // 
            this.penColorButton.EnabledZeroColor = false;
            resources.ApplyResources(this.penColorButton, "penColorButton");
            this.penColorButton.Name = "penColorButton";
            this.penColorButton.RecentKey = "ShadingMarkup";
            this.penColorButton.SelectedColor = ((uint)(0u));
            this.toolTip.SetToolTip(this.penColorButton, resources.GetString("penColorButton.ToolTip"));
            this.penColorButton.SelectedColorChanged += new System.EventHandler(this.PenColorButton_SelectedColorChanged);
            // 
            // reviseCheckBox
            // 
            resources.ApplyResources(this.reviseCheckBox, "reviseCheckBox");
            this.reviseCheckBox.Checked = true;
            this.reviseCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.reviseCheckBox.Name = "reviseCheckBox";
            this.reviseCheckBox.UseVisualStyleBackColor = true;
            this.reviseCheckBox.CheckedChanged += new System.EventHandler(this.ReviseCheckBox_CheckedChanged);
            // 
            // reviseAngleComboBox
            // 
            resources.ApplyResources(this.reviseAngleComboBox, "reviseAngleComboBox");
            this.reviseAngleComboBox.Name = "reviseAngleComboBox";
            this.reviseAngleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumericTextEdit;
            this.reviseAngleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Single;
            // 
            // reviseModeComboBox
            // 
            resources.ApplyResources(this.reviseModeComboBox, "reviseModeComboBox");
            this.reviseModeComboBox.ItemImageKeyArray = new string[0];
            this.reviseModeComboBox.ItemWidth = 60;
            this.reviseModeComboBox.Name = "reviseModeComboBox";
            this.reviseModeComboBox.Selected = 0;
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "ShadingMarkupPanel1";
            // 
            // reviseGroupBox
            // 
            this.reviseGroupBox.Controls.Add(this.helpIcon1);
            this.reviseGroupBox.Controls.Add(this.reviseAngleComboBox);
            this.reviseGroupBox.Controls.Add(this.reviseModeComboBox);
            resources.ApplyResources(this.reviseGroupBox, "reviseGroupBox");
            this.reviseGroupBox.Name = "reviseGroupBox";
            this.reviseGroupBox.TabStop = false;
            // 
            // ShadingMarkupSubLinePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.reviseCheckBox);
            this.Controls.Add(this.penWidthComboBox);
            this.Controls.Add(this.penBackColorButton);
            this.Controls.Add(this.penColorButton);
            this.Controls.Add(this.reviseGroupBox);
            this.Name = "ShadingMarkupSubLinePanel";
            this.reviseGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
	#endregion

	// IMarkupSubPanel メンバ
    public event MarkupItemParameterChangedEventHandler ParameterChanged = delegate { };


    /// <summary>
    /// Gates ParameterChanged. Setting it through EditMode changes neither visibility nor the
    /// revise controls.
    /// </summary>
    private bool editMode;
	public bool EditMode
		{
		get {return this.editMode;}
		set {this.editMode = value;}
		}
	

	public uint PenColor
		{
		get {return this.penColorButton.SelectedColor;}
		set {this.penColorButton.SelectedColor = value;}
		}

	public uint PenBackColor
		{
		get {return this.penBackColorButton.SelectedColor;}
		set {this.penBackColorButton.SelectedColor = value;}
		}

	public float PenWidth
		{
		get {return this.penWidthComboBox.ValueSingle;}
		set {this.penWidthComboBox.ValueSingle = value;}
		}

	public bool Revise
		{
		get {return this.reviseCheckBox.Checked;}
		set {this.reviseCheckBox.Checked = value;}
		}

	public float ReviseAngle
		{
		get {return this.reviseAngleComboBox.ValueSingle;}
		set {this.reviseAngleComboBox.ValueSingle = value;}
		}

	public int ReviseMode
		{
		get {return this.reviseModeComboBox.Selected;}
		set {this.reviseModeComboBox.Selected = value;}
		}

    public virtual void StartDrawingMode()
		{		
		// The second argument is the value used when the key has never been stored, so a first run
		// shows a width of 1.5 and an angle of 15.
		PenColor		= Application.Parameters.GetUInt32( "ShadingMarkup.PenColor", 0xffff0000);
		PenBackColor	= Application.Parameters.GetUInt32( "ShadingMarkup.PenBackColor", 0xffffffff);
		PenWidth		= Application.Parameters.GetSingle( "ShadingMarkup.PenWidth", 1.5f);

		Revise			= Application.Parameters.GetBoolean( "ShadingMarkup.Revise", true);
		ReviseAngle		= Application.Parameters.GetSingle( "ShadingMarkup.ReviseAngle", 15f);
		ReviseMode		= Application.Parameters.GetInt32( "ShadingMarkup.ReviseMode", 0);

		this.Visible = true;
		}  

    public virtual void EndDrawingMode()
		{
		// Saving here is what lets the next StartDrawingMode restore the user's last drawing
		// settings.
		Application.Parameters.set_UInt32("ShadingMarkup.PenColor", PenColor);
		Application.Parameters.set_UInt32("ShadingMarkup.PenBackColor", PenBackColor);
		Application.Parameters.set_Single("ShadingMarkup.PenWidth", PenWidth);
		
		Application.Parameters.set_Boolean("ShadingMarkup.Revise", Revise);
		Application.Parameters.set_Single("ShadingMarkup.ReviseAngle", ReviseAngle);
		Application.Parameters.set_Int32("ShadingMarkup.ReviseMode", ReviseMode);

		this.Visible = false;
		}	


	public virtual void StartEditMode(MarkupItems markupItems)
		{
		string value;
		
		value = markupItems.GetParameter("Color");
		// A null parameter empties the control rather than leaving the previous value showing.
		if(value == null)
		    penColorButton.SelectedEmpty = true;
		else
			penColorButton.SelectedColor = ValleLia.Math.StringConvert.ToUInt32(value);

		value = markupItems.GetParameter("BackColor");
		if(value == null)
		    penBackColorButton.SelectedEmpty = true;
		else
			penBackColorButton.SelectedColor = ValleLia.Math.StringConvert.ToUInt32(value);

		value = markupItems.GetParameter("PenWidth");
		if(value == null)
			penWidthComboBox.Text = string.Empty;
		else
			penWidthComboBox.ValueSingle = ValleLia.Math.StringConvert.ToSingle(value);


		// The revise options are not editable for existing items. EndEditMode shows them again.
		reviseGroupBox.Visible = false;
		reviseCheckBox.Visible = false;


		// editMode is set only after the controls are loaded. Any change events from those loads
		// therefore raise no ParameterChanged, as long as edit mode was not already on.
		editMode = true;
		this.Visible = true;
		}

    public virtual  void EndEditMode()
		{
		reviseGroupBox.Visible = true;
		reviseCheckBox.Visible = true;
		
		editMode = false;
		this.Visible = false;
		}



	private void PenColorButton_SelectedColorChanged(object sender, System.EventArgs e)
		{
		// The event field starts as an empty delegate, so it can be invoked without a null check.
		// Colours are sent as decimal strings through ToString.
		if(editMode)
			ParameterChanged("Color", penColorButton.SelectedColor.ToString());
		}

	private void PenBackColorButton_SelectedColorChanged(object sender, System.EventArgs e)
		{
		if(editMode)
			ParameterChanged("BackColor", penBackColorButton.SelectedColor.ToString());
		}

	private void PenWidthComboBox_TextChanged(object sender, System.EventArgs e)
		{
		// TextChanged fires on each edit, so every keystroke sends the current parsed width.
		if(editMode)
			ParameterChanged("PenWidth", penWidthComboBox.ValueSingle.ToString());
		}

	
	private void ReviseCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
		// The angle and mode controls can only be changed while revision is checked. The designer
		// starts it checked.
		this.reviseAngleComboBox.Enabled = reviseCheckBox.Checked;
		this.reviseModeComboBox.Enabled = reviseCheckBox.Checked;
		}
    }//class
}
