/*
 * A Windows Forms user control that collects facility-placement options: several check boxes and
 * an angle combo box. It exposes their checked, enabled and visible state as properties.
 * AcquireParameters loads the options from Application.Parameters and UpdateParameters writes them
 * back, using keys of the form "CmdPanel." + saveCmd + "." + name. Each control change is
 * forwarded either to a linked panel recorded by InitContextPanel or, when there is none, raised
 * as Panel_Changed or Panel_CatPasteChanged. UseKeepSize must be called before loading, saving or
 * linking for the KeepSize option to take part.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands {

/// <summary>
/// SelectFacilityModePanel
/// </summary>
public class SelectFacilityModePanel : UserControl , ICommandChildPanel {

	private CheckBox machineSeparateCheckBox ;

	private CheckBox expandEntityCheckBox ;

	private CheckBox rootingModeCheckBox ;

	private ComboBoxWithHeadline comboBoxWithHeadlineAngle ;

	private CheckBox shapeModeCheckBox ;

	private HelpIcon helpIcon ;

	/// <summary>
	/// 清書貼用CheckBox
	/// </summary>
	/// <remarks>
	/// 2004/03/03 追加
	/// </remarks>
	private CheckBox catPasteCheckBox ;

	private CheckBox keepSizeCheckBox ;

	private Container components ;

	/// <summary>
	/// Middle segment of every parameter key, so for example the angle is stored under
	/// "CmdPanel.Common.SelectFacilityModePanel.Angle".
	/// </summary>
	private string saveCmd ;

	/// <summary>
	/// Set by SaveExpand; only while it is true does a change of expandEntityCheckBox set
	/// expandPanelChanged.
	/// </summary>
	private bool expandSave ;

	/// <summary>
	/// When true, UpdateParameters also persists ExpandEntity; otherwise that key is left
	/// untouched.
	/// </summary>
	private bool expandPanelChanged ;

	/// <summary>
	/// Panel passed to InitContextPanel; while set, every change here is copied into it instead of
	/// raising this panel's own events.
	/// </summary>
	private SelectFacilityModePanel panel ;

	/// <summary>
	/// Set by UseKeepSize; gates whether KeepSize is loaded, saved and copied from a linked panel.
	/// </summary>
	private bool useKeepSize ;

	/// <summary>
	/// SelectFacilityModePanel
	/// </summary>
	/// <param name="small"></param>
	public SelectFacilityModePanel(bool small) {
		// Stays false until construction completes, so if anything throws first, the finally block
		// disposes the half-built control before the exception propagates.
		bool isFirst = false ;
		try {
			saveCmd = "Common.SelectFacilityModePanel" ;
//JP:             //このメソッドは、Infragisticsのコードエディタを使って変更しないでください
			InitializeComponent();

			Application.DpiHelper.SetupDefaultFont(this) ;

			Text = "動作条件";

			//offset
			keepSizeCheckBox.Enabled = false ;
			keepSizeCheckBox.Visible = false ;
			int offset = keepSizeCheckBox.Height ;
			Height = Height - offset ;
			expandSave              = false ;
			expandPanelChanged      = false ;
			// Preset angles; the combo's ValueType is Double, so typed text is read back through
			// ValueDouble.
			comboBoxWithHeadlineAngle.Items.Add(90.0D);
			comboBoxWithHeadlineAngle.Items.Add(45.0D);
			// Compact layout: width is the wider of the first two check boxes plus ToDevice(10)
			// (e.g. 140 and 120 give 150 when ToDevice(10) is 10), and ShowRootingMode is skipped,
			// so the routing controls keep their designer visibility.
			if(small){
				int width = System.Math.Max(machineSeparateCheckBox.Size.Width, expandEntityCheckBox.Size.Width);
				width = width + Application.DpiHelper.ToDevice(10);
				Size size = new Size( width , Application.DpiHelper.ToDevice(66));
				Size = size ;
				isFirst = true ;
				return ;
			}
			ShowRootingMode() ;
			isFirst = true ;
		} finally {
			if (! isFirst) {
				base.Dispose(true);
			}
		}
	}

    /// <summary>
    /// コンポーネントを破棄します。
    /// </summary>
    private void DisposeComponents() {
		if(components != null) {
			((IDisposable)components).Dispose();
		}
		// The GC.KeepAlive calls throughout keep this instance reachable until its child controls
		// have been used.
		GC.KeepAlive(this);
	}

    /// <summary>
    /// 後始末
    /// </summary>
    /// <param name="isDisposing">
    /// マネージリソースを破棄する場合は true を。それ以外なら false を
    /// </param>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool isDisposing) {
		// Components are disposed first; base.Dispose runs in a finally block, so it still happens
		// if that throws.
		if(isDisposing) {
			try	{
				DisposeComponents();
			}
			finally {
				base.Dispose(isDisposing);
			}
		} else {
			base.Dispose(isDisposing);
		}
	}
    #region Infragisticsのコードエディタからアクセスしないでください
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。
    /// このメソッドの内容をコード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent() {
		ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectFacilityModePanel));
		this.machineSeparateCheckBox = new System.Windows.Forms.CheckBox();
		this.expandEntityCheckBox = new System.Windows.Forms.CheckBox();
		this.rootingModeCheckBox = new System.Windows.Forms.CheckBox();
		this.comboBoxWithHeadlineAngle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
		this.shapeModeCheckBox = new System.Windows.Forms.CheckBox();
		this.helpIcon = new ValleLia.Forms.Controls.HelpIcon();
		this.catPasteCheckBox = new System.Windows.Forms.CheckBox();
		this.keepSizeCheckBox = new System.Windows.Forms.CheckBox();
		this.SuspendLayout();
		// 
		// machineSeparateCheckBox
		// 
		resources.ApplyResources(this.machineSeparateCheckBox, "machineSeparateCheckBox");
		this.machineSeparateCheckBox.Name = "machineSeparateCheckBox";
		this.machineSeparateCheckBox.UseVisualStyleBackColor = true;
		this.machineSeparateCheckBox.CheckedChanged += new System.EventHandler(this.machineSeparateCheckBox_CheckedChanged);
		// 
		// expandEntityCheckBox
		// 
		resources.ApplyResources(this.expandEntityCheckBox, "expandEntityCheckBox");
		this.expandEntityCheckBox.Name = "expandEntityCheckBox";
		this.expandEntityCheckBox.UseVisualStyleBackColor = true;
		this.expandEntityCheckBox.CheckedChanged += new System.EventHandler(this.expandEntityCheckBox_CheckedChanged);
		// 
		// rootingModeCheckBox
		// 
		resources.ApplyResources(this.rootingModeCheckBox, "rootingModeCheckBox");
		this.rootingModeCheckBox.Name = "rootingModeCheckBox";
		this.rootingModeCheckBox.UseVisualStyleBackColor = true;
		this.rootingModeCheckBox.CheckedChanged += new System.EventHandler(this.rootingModeCheckBox_CheckedChanged);
		// 
		// comboBoxWithHeadlineAngle
		// 
		resources.ApplyResources(this.comboBoxWithHeadlineAngle, "comboBoxWithHeadlineAngle");
		this.comboBoxWithHeadlineAngle.Name = "comboBoxWithHeadlineAngle";
		this.comboBoxWithHeadlineAngle.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
		this.comboBoxWithHeadlineAngle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
		this.comboBoxWithHeadlineAngle.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineAngle_TextChanged);
		this.comboBoxWithHeadlineAngle.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineAngle_SelectedIndexChanged);
		// 
		// shapeModeCheckBox
		// 
		resources.ApplyResources(this.shapeModeCheckBox, "shapeModeCheckBox");
		this.shapeModeCheckBox.Name = "shapeModeCheckBox";
		this.shapeModeCheckBox.UseVisualStyleBackColor = true;
		this.shapeModeCheckBox.CheckedChanged += new System.EventHandler(this.shapeModeCheckBox_CheckedChanged);
		// 
		// helpIcon
		// 
		resources.ApplyResources(this.helpIcon, "helpIcon");
		this.helpIcon.Name = "helpIcon";
		this.helpIcon.PageName = "SelectFacilityModePanel";
		// 
		// catPasteCheckBox
		// 
		resources.ApplyResources(this.catPasteCheckBox, "catPasteCheckBox");
		this.catPasteCheckBox.Name = "catPasteCheckBox";
		this.catPasteCheckBox.UseVisualStyleBackColor = true;
		this.catPasteCheckBox.CheckedChanged += new System.EventHandler(this.catPasteCheckBox_CheckedChanged);
		// 
		// keepSizeCheckBox
		// 
		resources.ApplyResources(this.keepSizeCheckBox, "keepSizeCheckBox");
		this.keepSizeCheckBox.Name = "keepSizeCheckBox";
		this.keepSizeCheckBox.UseVisualStyleBackColor = true;
		this.keepSizeCheckBox.CheckedChanged += new System.EventHandler(this.KeepSizeCheckBox_CheckedChanged);
		// 
		// $this
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = AutoScaleMode.Dpi;
		this.Controls.Add(this.keepSizeCheckBox);
		this.Controls.Add(this.catPasteCheckBox);
		this.Controls.Add(this.helpIcon);
		this.Controls.Add(this.shapeModeCheckBox);
		this.Controls.Add(this.comboBoxWithHeadlineAngle);
		this.Controls.Add(this.rootingModeCheckBox);
		this.Controls.Add(this.expandEntityCheckBox);
		this.Controls.Add(this.machineSeparateCheckBox);
		this.Name = "SelectFacilityModePanel";
		this.ResumeLayout(false);

	}
    #endregion
    #region プロパティ
    /// <summary>
    /// 再配置と伸縮を分けるプロパティです。
    /// </summary>
    public bool MachineSeparate {
		get {
			bool result = this.machineSeparateCheckBox.Checked;
			GC.KeepAlive(this);
			return result ;
		}
		set {
		    // Setting Checked raises CheckedChanged when the value differs, so property setters
		    // here also trigger forwarding to the linked panel or Panel_Changed.
		    this.machineSeparateCheckBox.Checked = value;
		    GC.KeepAlive(this);
		}
	}
	
	public bool ExpandEntity {
		get	{
			bool result = this.expandEntityCheckBox.Checked;
			GC.KeepAlive(this);
			return result ;
		}
		set {
			this.expandEntityCheckBox.Checked = value;
		    GC.KeepAlive(this);
		}
	}
	
	public bool RootingMode {
		get {
			bool result = this.rootingModeCheckBox.Checked;
			GC.KeepAlive(this);
			return result ;
		}
		set {
		    this.rootingModeCheckBox.Checked = value;
		    GC.KeepAlive(this);
		}
	}
	
	public bool ShapeMode {
		get {
			bool result = this.shapeModeCheckBox.Checked;
			GC.KeepAlive(this);
			return result ;
		}
		set {
		    this.shapeModeCheckBox.Checked = value;
		    GC.KeepAlive(this);
		}
	}
	
	public bool KeepSize {
		get {
			bool result = this.keepSizeCheckBox.Checked;
			GC.KeepAlive(this);
			return result ;
		}
		set {
		    this.keepSizeCheckBox.Checked = value ;
			GC.KeepAlive(this);
		}
	}

    /// <summary>
    /// ルーティングが使えるかどうかを返します。
    /// </summary>
    public bool RootingModeEnabled {
		get {
			bool result = this.rootingModeCheckBox.Enabled ;
			GC.KeepAlive(this);
			return result;
		}
	}

    public bool ShapeModeEnabled {
		get {
			bool result = this.shapeModeCheckBox.Enabled ;
			GC.KeepAlive(this);
			return result ;
		}
	}

    /// <summary>
    /// 再配置時の角度が使えるかどうかを返します。
    /// </summary>
    public bool AngleEnabled {
		get {
			bool result = this.comboBoxWithHeadlineAngle.Enabled;
			GC.KeepAlive(this);
			return result;
		}
	}

    /// <summary>
    /// 再配置と伸縮を分けるプロパティを表示するかどうかを返します。
    /// </summary>
    public bool ShowMachineSeparate {
		get {
			bool result = this.machineSeparateCheckBox.Visible ;
			GC.KeepAlive(this);
			return result ;
		}
		set {
		    this.machineSeparateCheckBox.Visible = value;
		    GC.KeepAlive(this);
		}
	}
	
	public bool ShowExpandEntity {
		get {
			bool result = this.expandEntityCheckBox.Visible ;
			GC.KeepAlive(this);
			return result ;
		}
		set
		{
			this.expandEntityCheckBox.Visible = value;
			// Hiding the expand box moves machineSeparateCheckBox to a fixed, unscaled (5,3);
			// showing it again does not move it back.
			if( value == false){
				// machineSeparateCheckBoxを上に移動する
				Point machineSeparatePoint = new Point(5,3);
				this.machineSeparateCheckBox.Location = machineSeparatePoint;
			}
		    GC.KeepAlive(this);
		}
	}

	/// <summary>
	///  清書貼用CheckBoxを表示するかどうかを返します。
	/// </summary>
	/// <remarks>
	/// 2004/03/03 追加
	/// </remarks>
	public bool ShowCatPaste {
		get {
			bool result = this.catPasteCheckBox.Visible ;
			GC.KeepAlive(this);
			return result ;
		}
		set {
		    this.catPasteCheckBox.Visible = value;
		    GC.KeepAlive(this);
		}
	}
	
	/// <summary>
	///  清書貼用CheckBoxを設定または取得します。
	/// </summary>
	/// <remarks>
	/// 2004/03/03 追加
	/// </remarks>
	public bool EnabledCatPaste {
		get {
			bool result = this.catPasteCheckBox.Enabled;
			GC.KeepAlive(this);
			return result;
		}
		set {
			this.catPasteCheckBox.Enabled = value ;
			GC.KeepAlive(this);
		}
	}
	
	/// <summary>
	/// Both getter and setter work through shapeModeCheckBox.Enabled. Disabling cascades to the
	/// help icon, routing box and angle combo. Enabling re-derives them: routing is enabled only if
	/// shape mode is unchecked, and the angle only if routing is then enabled and checked.
	/// </summary>
	public bool EnabledRootingMode {
		get {
			bool result = this.shapeModeCheckBox.Enabled ;
			GC.KeepAlive(this);
			return result ;
		}
		set {
			this.shapeModeCheckBox.Enabled = value ;
			this.helpIcon.Enabled = value ;
			if(value == false) {
				// 無効
				this.rootingModeCheckBox.Enabled = false ;
				this.comboBoxWithHeadlineAngle.Enabled = false ;
			}
			else{
				// 有効
				this.rootingModeCheckBox.Enabled = (this.shapeModeCheckBox.Checked == false) ;
				if(this.rootingModeCheckBox.Enabled){
					// rootingModeCheckBoxが有効
					this.comboBoxWithHeadlineAngle.Enabled = this.rootingModeCheckBox.Checked ;
				}
				else{
					// rootingModeCheckBoxが無効
					this.comboBoxWithHeadlineAngle.Enabled = false ;
				}
			}
		    GC.KeepAlive(this);
		}
	}
	
	/// <summary>
	/// Plain flag with no control behind it; see SaveExpand.
	/// </summary>
	public bool ExpandSave {
		get {
			return this.expandSave;
		}
		set
		{
			this.expandSave = value ;
		}
	}
	
	public bool EnabledKeepSize {
		get {
			bool result = this.keepSizeCheckBox.Enabled ;
			GC.KeepAlive(this);
			return result ;
		}
		set {
		    this.keepSizeCheckBox.Enabled = value;
		    GC.KeepAlive(this);
		}
	}

	public bool VisibleKeepSize {
		get {
			bool result = this.keepSizeCheckBox.Visible ;
			GC.KeepAlive(this);
			return result ;
		}
		set {
			this.keepSizeCheckBox.Visible = value;
		    GC.KeepAlive(this);
		}
	}

    /// <summary>
    /// リプレース時の角度
    /// </summary>
    public double Angle {
		get {
			// Returns 180 whenever the shape box is hidden or disabled. Otherwise shape checked
			// gives 180, routing unchecked gives 0, and with routing checked it returns the
			// combo's value, e.g. 45.
			if(this.shapeModeCheckBox.Visible && this.shapeModeCheckBox.Enabled) {
				if(this.ShapeMode){
					return 180.0D ;
				}
				else if(this.RootingMode == false) {
					return 0.0D ;
				}
				else {
					double result = this.comboBoxWithHeadlineAngle.ValueDouble ;
                    GC.KeepAlive( this ) ;
                    return result;
				}
			}
			GC.KeepAlive(this);
			return 180 ;
		}
	}

    /// <summary>
    /// リプレース時の角度(文字列)
    /// </summary>
    public string TextAngle {
		get {
			string result = comboBoxWithHeadlineAngle.Text;
			GC.KeepAlive(this);
			return result ;
		}
		set {
		    comboBoxWithHeadlineAngle.Text = value;
		    GC.KeepAlive(this);
		}
	}

    /// <summary>
    /// 清書貼用かどうかを設定または取得します。
    /// </summary>
    /// <value>true:清書貼りON、false:清書貼りOFF</value>
    /// <remarks>
    /// 2004/03/03 新規追加
    /// </remarks>
    public bool IsCatPaste {
		get {
			// Reports false while the box is hidden, whatever its checked state.
			if(true == this.ShowCatPaste) {
				bool result = this.catPasteCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return false;
		}
		set {
		    this.catPasteCheckBox.Checked = value;
		    GC.KeepAlive(this);
		}
	}

    /// <summary>
    /// 伸縮するチェックボックスのテキスト
    /// </summary>
    /// <value>伸縮するチェックボックスのテキスト</value>
    /// <remarks>
    /// 2004/03/03 新規追加
    /// </remarks>
    public string ExpandEntityCheckBoxText {
		get {
			string result = this.expandEntityCheckBox.Text;
			GC.KeepAlive(this);
			return result;
		}
	}

    /// <summary>
    /// パラメータ保存するチェックボックスのテキスト
    /// </summary>
    /// <value>パラメータ保存するチェックボックスのテキスト</value>
    /// <remarks>
    /// 2004/03/03 新規追加
    /// 2004/10/04 仕様変更
    /// </remarks>
    public string KeepSizeCheckBoxText {
		get {
			string result = this.keepSizeCheckBox.Text;
			GC.KeepAlive(this);
			return result;
		}
	}
	#endregion
	
	/// <summary>
	/// Call before the user edits, so later ExpandEntity changes are persisted by UpdateParameters.
	/// </summary>
	public void SaveExpand(){
		this.ExpandSave = true ;
	}

    /// <summary>
    /// ルーティングモードを表示する
    /// </summary>
    public void ShowRootingMode() {
		this.rootingModeCheckBox.Visible = true;
		this.comboBoxWithHeadlineAngle.Visible = true;
		this.shapeModeCheckBox.Visible = true;
		this.helpIcon.Visible = true ;
		GC.KeepAlive(this);
	}

    /// <summary>
    /// パラメータ保存チェックボックスを使用可能にする
    /// </summary>
    public void UseKeepSize() {
		// Places the box directly below the expand box and widens the panel only if the box is
		// wider; the height is not changed here.
		this.keepSizeCheckBox.Top = this.expandEntityCheckBox.Bottom ;
		this.keepSizeCheckBox.Visible = true ;
		this.keepSizeCheckBox.Enabled = true ;
		int width = this.keepSizeCheckBox.Width;
		if(this.Width < width){
			this.Width = this.keepSizeCheckBox.Width ;
		}
		useKeepSize = true ;
	}

    /// <summary>
    /// パネル内容の共用
    /// </summary>
    /// <param name="control">パネルの引継ぎ元</param>
    public void InitContextPanel(SelectFacilityModePanel control){
		// On a first call this.panel is still null, so the setters below raise Panel_Changed
		// rather than writing back into control; the link is made only at the end.
		this.ExpandEntity = control.ExpandEntity ;
		this.MachineSeparate = control.MachineSeparate ;
		this.ShapeMode = control.ShapeMode ;
		this.RootingMode = control.RootingMode ;
		this.TextAngle = control.TextAngle ;
		if(this.useKeepSize){
			this.KeepSize = control.KeepSize ;
		}
		// Enabled states are copied directly rather than through EnabledRootingMode, so the
		// source's exact combination is kept without re-derivation.
		this.shapeModeCheckBox.Enabled = control.ShapeModeEnabled ;
		this.helpIcon.Enabled = this.shapeModeCheckBox.Enabled ;
		this.rootingModeCheckBox.Enabled = control.RootingModeEnabled ;
		this.comboBoxWithHeadlineAngle.Enabled = control.AngleEnabled ;
			
		// Locationを再設定する
		this.SuspendLayout() ;
		int height = this.Height ;
		int catPasteCheckBoxWidth = 0 ;
		// Layout: gap is ToDevice(22). The routing box moves down by one gap and the combo moves
		// down by one gap, offset ToDevice(100) right of the shape box.
		int gap = Application.DpiHelper.ToDevice(22);
		int x = this.shapeModeCheckBox.Location.X;
		int y = this.rootingModeCheckBox.Location.Y ;
		int y2 = this.comboBoxWithHeadlineAngle.Location.Y ;
		Point rootingModePoint  = new Point(x, y + gap);
		this.rootingModeCheckBox.Location = rootingModePoint ;
		Point comboBoxPoint = new Point(x + Application.DpiHelper.ToDevice(100), y2 + gap);
		this.comboBoxWithHeadlineAngle.Location = comboBoxPoint ;
				
		// Only a shown cat-paste box is copied; it goes two gaps below the routing box's old row
		// and adds a gap of height. With a scale of 1 and a height of 100, the result is 122, or
		// 144 with cat paste.
		if(control.ShowCatPaste){
			this.ShowCatPaste = control.ShowCatPaste ;
			this.EnabledCatPaste = control.EnabledCatPaste ;
			height = height + gap ;								
			catPasteCheckBoxWidth = gap;
			this.IsCatPaste = control.IsCatPaste ;
			Point catPastePoint = new Point (x, catPasteCheckBoxWidth * 2 + y);
			this.catPasteCheckBox.Location = catPastePoint ;
		}
		this.Height = gap + height ;
		// Width is fixed at ToDevice(205), whatever was computed earlier.
		this.Width = Application.DpiHelper.ToDevice(205);		
		this.ResumeLayout(false) ;
				
		// From here on, edits in this panel are mirrored into control.
		this.panel = control ;
	}

    /// <summary>
    /// パレメータを取得し保持します。
    /// </summary>
    public virtual void AcquireParameters() {
		// MachineSeparate and RootingMode are always reset to false rather than loaded.
		this.MachineSeparate = false ;
		this.ExpandEntity = Application.Parameters.GetBoolean("CmdPanel." + this.saveCmd + ".ExpandEntity", false);
		this.ShapeMode = Application.Parameters.GetBoolean("CmdPanel." + this.saveCmd + ".ShapeMode", false);
		this.RootingMode = false ;
		// The angle defaults to 45, and a stored 0 is shown as "45".
		this.comboBoxWithHeadlineAngle.ValueDouble = Application.Parameters.GetDouble("CmdPanel." + this.saveCmd + ".Angle", 45.0D);
		if(this.comboBoxWithHeadlineAngle.ValueDouble == 0.0D){
			this.comboBoxWithHeadlineAngle.Text = "45";
		}
		// RootingMode was just cleared, so the angle combo always ends up disabled here.
		this.comboBoxWithHeadlineAngle.Enabled = this.rootingModeCheckBox.Checked ;
		if(useKeepSize)
		{
			// KeepSize defaults to true when nothing is stored.
			this.KeepSize = Application.Parameters.GetBoolean("CmdPanel." + this.saveCmd + ".KeepSize", true);
		}
		GC.KeepAlive(this);
	}

    /// <summary>
    /// パラメータを反映します。
    /// </summary>
    public virtual void UpdateParameters() {
		// ShapeMode and Angle are always written; MachineSeparate and RootingMode are never
		// persisted.
		if(expandPanelChanged) {
			Application.Parameters.set_Boolean("CmdPanel." + saveCmd + ".ExpandEntity", ExpandEntity);
		}
		Application.Parameters.set_Boolean("CmdPanel." + saveCmd + ".ShapeMode",ShapeMode);
		ValleLia.Forms.Controls.ComboBoxWithHeadline box = comboBoxWithHeadlineAngle ;
		Application.Parameters.set_Double("CmdPanel." + this.saveCmd + ".Angle",box.ValueDouble) ;
		if(useKeepSize)
		{
			Application.Parameters.set_Boolean("CmdPanel." + this.saveCmd + ".KeepSize", KeepSize);
		}
		GC.KeepAlive(this);
	}

	#region イベント
	/// <summary>
	/// Raised for every check box except cat paste, and for angle edits, only while no linked panel
	/// is set.
	/// </summary>
	public event EventHandler Panel_Changed ;


    /// <summary>
    /// イベントを発火させるためのメソッドです。
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベントデータ</param>
    protected void raise_Panel_Changed(object sender, EventArgs e) {
		// Copying the delegate to a local avoids a null call if the last handler unsubscribes
		// between the check and the call.
		EventHandler handler = Panel_Changed ;
		if(handler != null){
			handler(sender,e);
		}
	}

	/// <summary>
	/// Raised only for the cat-paste box, kept separate from Panel_Changed.
	/// </summary>
	public event EventHandler Panel_CatPasteChanged ;

    /// <summary>
    /// イベントを発火させるためのメソッド
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">イベントデータ</param>
    protected void raise_Panel_CatPasteChanged(object sender, EventArgs e) {
		EventHandler handler = Panel_CatPasteChanged ;
		if(handler != null){
			handler(sender,e);
		}
	}

	/// <summary>
	/// 機器再配置とサイズ変更の併用のon・offを切り替える時に発生させます。
	/// </summary>
	/// <param name="sender">イベント発生元</param>
	/// <param name="e">EventArgs型の新しく具体化されたインスタンス</param>
	private void machineSeparateCheckBox_CheckedChanged(object sender, EventArgs e) {
		// 変更が起きたら、selectFacilityModePanelへ知らせる
		if(this.panel != null){
			// Setting the linked panel's property fires that panel's own handler, which raises its
			// Panel_Changed when it has no link of its own, so listeners on the source panel see
			// the change.
			this.panel.MachineSeparate = this.MachineSeparate;
		}
		else{
			raise_Panel_Changed(this, e);
		}
	}

    /// <summary>
    /// 機器再配置の時にサイズ変更を行う場合のon・offを切り替える時に発生させます。
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">EventArgs型の新しく具体化されたインスタンス</param>
    private void expandEntityCheckBox_CheckedChanged(object sender, EventArgs e) {
		// 変更が起きたら、selectFacilityModePanelへ知らせる
		if(this.panel != null){
			this.panel.ExpandEntity = this.ExpandEntity;
		}
		else{
			raise_Panel_Changed(this, e);
		}
		// Marks the option for saving only after SaveExpand, including changes made through the
		// ExpandEntity setter.
		if(this.ExpandSave){
			expandPanelChanged = true ;
		}
	}

    /// <summary>
    /// ルーティングモードのon・offを切り替える時に発生させます。
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">EventArgs型の新しく具体化されたインスタンス</param>
    private void rootingModeCheckBox_CheckedChanged(object sender, EventArgs e) {
		// 変更が起きたら、selectFacilityModePanelへ知らせる
		if(this.panel != null){
			this.panel.RootingMode = this.RootingMode;
		}
		else{
			raise_Panel_Changed(this, e);
		}
		// The angle combo is usable only while routing is checked.
		this.comboBoxWithHeadlineAngle.Enabled = this.rootingModeCheckBox.Checked ;
		GC.KeepAlive(this);
	}

    /// <summary>
    /// リプレース時の角度が変わった時に発生させます。
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">EventArgs型の新しく具体化されたインスタンス</param>
    private void comboBoxWithHeadlineAngle_SelectedIndexChanged(object sender, EventArgs e) {
		// 変更が起きたら、selectFacilityModePanelへ知らせる
		if(this.panel != null){
			// Both SelectedIndexChanged and TextChanged forward the text, so typed and picked
			// angles both reach the linked panel or listeners.
			this.panel.TextAngle = this.TextAngle;
		}
		else{
			raise_Panel_Changed(this, e);
		}
	}

    /// <summary>
    /// リプレース時の角度が変わった時に発生させます。
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">EventArgs型の新しく具体化されたインスタンス</param>
    private void comboBoxWithHeadlineAngle_TextChanged(object sender, EventArgs e) {
		// 変更が起きたら、selectFacilityModePanelへ知らせる
		if(this.panel != null) {
			this.panel.TextAngle = this.TextAngle;
		}
		else {
			raise_Panel_Changed(this, e);
		}
	}

    /// <summary>
    /// 形状のみ再配置するモードのon・offを切り替える時に発生させます。
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">EventArgs型の新しく具体化されたインスタンス</param>
    private void shapeModeCheckBox_CheckedChanged(object sender, EventArgs e) {
		// 変更が起きたら、selectFacilityModePanelへ知らせる
		if(this.panel != null) {
			this.panel.ShapeMode = this.ShapeMode;
		}
		else {
			raise_Panel_Changed(this, e);
		}
		// Checking shape mode disables routing and the angle; unchecking it re-enables routing,
		// and the angle then follows routing's checked state.
		this.rootingModeCheckBox.Enabled = (this.shapeModeCheckBox.Checked == false);
		if(this.rootingModeCheckBox.Enabled) {
			// rootingModeCheckBoxが有効
			this.comboBoxWithHeadlineAngle.Enabled = this.rootingModeCheckBox.Checked;
		}
		else {
			// rootingModeCheckBoxが無効
			this.comboBoxWithHeadlineAngle.Enabled = false ;
		}
		GC.KeepAlive(this);
	}

    /// <summary>
    /// 清書貼りのon・offを切り替える時に発生させます。
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">EventArgs型の新しく具体化されたインスタンス</param>
    private void catPasteCheckBox_CheckedChanged(object sender, EventArgs e) {
		// 変更が起きたら、selectFacilityModePanelへ知らせる
		if(this.panel != null) {
			// Passes IsCatPaste, which is false while the box is hidden.
			this.panel.IsCatPaste = this.IsCatPaste;
		}
		else {
			raise_Panel_CatPasteChanged(this, e);
		}
	}

    /// <summary>
    /// 機器の大きさ継承の時に発生させます。
    /// </summary>
    /// <param name="sender">イベント発生元</param>
    /// <param name="e">EventArgs型の新しく具体化されたインスタンス</param>
    private void KeepSizeCheckBox_CheckedChanged(object sender, EventArgs e) {
		// 変更が起きたら、selectFacilityModePanelへ知らせる
		if(this.panel != null) {
			// Forwarded like the other options, but KeepSize is persisted only when UseKeepSize
			// was called.
			this.panel.KeepSize = this.KeepSize;
		}
		else {
			raise_Panel_Changed(this, e);
		}
	}
	#endregion
}
}
