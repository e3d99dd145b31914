/*
 * A WinForms panel that gathers the input for placing a steel bracket: support width, height and
 * length, reinforcement width and plate sizes, steel shape and size, and the reverse-axis and
 * broken-line flags. AcquireParameters loads saved values from Application.Parameters under keys
 * built from the constructor's key, fills the size list and sets which controls are enabled;
 * UpdateParameters writes the same keys back. The shape combo switches the size list between the L
 * and C lists of the shared steel size table, and a separate remembered index is kept for each
 * shape. Edits reach listeners through the ParamChanged event, with the edited control as sender.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Entities.General.Bracket;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using StringCollection = System.Collections.Specialized.StringCollection;


namespace ValleLia.Commands.General {
	/// <summary>	
	/// BracketCreatePanel 鋼製支保工の配置情報を取得するパネル
	/// </summary>	
	public partial class BracketCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey {
		private GroupBox groupBox2;
		private TextBoxWithHeadline textBoxWidth;
		private TextBoxWithHeadline textBoxHeight;
		private GroupBox groupBox1;
		private FlatButton buttonSteelSetting;
		private CheckBox checkBoxReverseAxis;
		private ComboBoxWithHeadline comboBoxSteelSize;
		private TextBoxWithHeadline textBoxLength;
		private FlatComboBox comboBoxSteelType;
		private CheckBox checkBoxHaveBrokenLine;
		private TextBoxWithHeadline textBoxPlateThickness;
		private TextBoxWithHeadline textBoxPlateWidth;
		private TextBoxWithHeadline textBoxPlateHeight;
		private TextBoxWithHeadline textBoxWidth2;
		private PictureBox pictureBoxSteelType;
		private Label labelSteelType;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private Container components;

		private bool isFirstLoad;
		/// <summary>
		/// Set from the constructor or Type; only Transfer and PipeChase make the shape combo
		/// matter, through SteelType and SetControlEnabled.
		/// </summary>
		private BracketType bracketType;
		
		/// <summary>
		/// コントロールの元の値を保持しておくための変数
		/// </summary>
		private string textBak;
		
		/// <summary>
		/// Middle segment of every parameter key,
		/// "CmdPanel.General.SupportCreatePanel.&lt;key&gt;.&lt;name&gt;", so panels made with
		/// different keys keep separate saved values.
		/// </summary>
		private string settingKey;
		/// <summary>
		/// Has no control on the panel; it is only loaded and saved with the other parameters.
		/// </summary>
		private int arrBasePosition;
		private SteelSizeTable table;
		/// <summary>
		/// Remembered list index for the L shape, used when the size list is rebuilt and the
		/// previous text is not found; C_selectedSize does the same for the C shape.
		/// </summary>
		private int L_selectedSize;
		private int C_selectedSize;
		/// <summary>
		/// Backing delegates for RadioChanged and ParamChanged; the add and remove accessors below
		/// combine into them.
		/// </summary>
		private EventHandler radioChanged;
		private EventHandler paramChanged;
	
		/// <summary>
		/// BracketCreatePanel コンストラクタです。
		/// </summary>
		public BracketCreatePanel(string key, BracketType type)
		{
			// If any setup step throws, the partly built control is disposed before the exception
			// is rethrown.
			try {
				//
				// Windows Form デザイナ サポートに必要です。
				//
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);

				// 鋼材テーブル
				this.table = Application.SteelSizeTable;

				bracketType = type;

				settingKey = key;

				this.isFirstLoad = true;

				// 種類(デザイナではアイテム１つでしかない)
				this.comboBoxSteelType.Items.Add("山形鋼");
				// Image keys are added in step with the items, so each image key sits at the same
				// index as its item.
				this.comboBoxSteelType.ItemImageKeys.Add("Cmd.General.SteelCreate.LType");
				this.comboBoxSteelType.Items.Add("溝形鋼");
				this.comboBoxSteelType.ItemImageKeys.Add("Cmd.General.SteelCreate.CType");

				// Keeps this instance reachable up to this point; the same call recurs in many
				// members below and has no other effect.
				GC.KeepAlive(this);
			}
			catch {
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Builds the child controls and applies their layout and text from the resources. All
		/// seven text boxes hold doubles and raise Enter/Leave handlers. The combos, check boxes
		/// and button are wired to handlers that rebuild the size list or raise ParamChanged.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BracketCreatePanel));
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.textBoxWidth2 = new TextBoxWithHeadline();
			this.textBoxPlateThickness = new TextBoxWithHeadline();
			this.textBoxLength = new TextBoxWithHeadline();
			this.textBoxPlateHeight = new TextBoxWithHeadline();
			this.textBoxPlateWidth = new TextBoxWithHeadline();
			this.textBoxWidth = new TextBoxWithHeadline();
			this.textBoxHeight = new TextBoxWithHeadline();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pictureBoxSteelType = new System.Windows.Forms.PictureBox();
			this.labelSteelType = new System.Windows.Forms.Label();
			this.checkBoxHaveBrokenLine = new System.Windows.Forms.CheckBox();
			this.comboBoxSteelType = new ValleLia.Forms.Controls.FlatComboBox();
			this.buttonSteelSetting = new ValleLia.Forms.Controls.FlatButton();
			this.comboBoxSteelSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.checkBoxReverseAxis = new System.Windows.Forms.CheckBox();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxSteelType)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.textBoxWidth2);
			this.groupBox2.Controls.Add(this.textBoxPlateThickness);
			this.groupBox2.Controls.Add(this.textBoxLength);
			this.groupBox2.Controls.Add(this.textBoxPlateHeight);
			this.groupBox2.Controls.Add(this.textBoxPlateWidth);
			this.groupBox2.Controls.Add(this.textBoxWidth);
			this.groupBox2.Controls.Add(this.textBoxHeight);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// textBoxWidth2
			// 
			resources.ApplyResources(this.textBoxWidth2, "textBoxWidth2");
			this.textBoxWidth2.Name = "textBoxWidth2";
			this.textBoxWidth2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWidth2.Enter += new System.EventHandler(this.textBoxWidth2_Enter);
			this.textBoxWidth2.Leave += new System.EventHandler(this.textBoxWidth2_Leave);
			// 
			// textBoxPlateThickness
			// 
			resources.ApplyResources(this.textBoxPlateThickness, "textBoxPlateThickness");
			this.textBoxPlateThickness.Name = "textBoxPlateThickness";
			this.textBoxPlateThickness.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxPlateThickness.Enter += new System.EventHandler(this.textBoxPlateThickness_Enter);
			this.textBoxPlateThickness.Leave += new System.EventHandler(this.textBoxPlateThickness_Leave);
			// 
			// textBoxLength
			// 
			resources.ApplyResources(this.textBoxLength, "textBoxLength");
			this.textBoxLength.Name = "textBoxLength";
			this.textBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxLength.Enter += new System.EventHandler(this.textBoxLength_Enter);
			this.textBoxLength.Leave += new System.EventHandler(this.textBoxLength_Leave);
			// 
			// textBoxPlateHeight
			// 
			resources.ApplyResources(this.textBoxPlateHeight, "textBoxPlateHeight");
			this.textBoxPlateHeight.Name = "textBoxPlateHeight";
			this.textBoxPlateHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxPlateHeight.Enter += new System.EventHandler(this.textBoxPlateHeight_Enter);
			this.textBoxPlateHeight.Leave += new System.EventHandler(this.textBoxPlateHeight_Leave);
			// 
			// textBoxPlateWidth
			// 
			resources.ApplyResources(this.textBoxPlateWidth, "textBoxPlateWidth");
			this.textBoxPlateWidth.Name = "textBoxPlateWidth";
			this.textBoxPlateWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxPlateWidth.Enter += new System.EventHandler(this.textBoxPlateWidth_Enter);
			this.textBoxPlateWidth.Leave += new System.EventHandler(this.textBoxPlateWidth_Leave);
			// 
			// textBoxWidth
			// 
			resources.ApplyResources(this.textBoxWidth, "textBoxWidth");
			this.textBoxWidth.Name = "textBoxWidth";
			this.textBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWidth.Enter += new System.EventHandler(this.textBoxWidth_Enter);
			this.textBoxWidth.Leave += new System.EventHandler(this.textBoxWidth_Leave);
			// 
			// textBoxHeight
			// 
			resources.ApplyResources(this.textBoxHeight, "textBoxHeight");
			this.textBoxHeight.Name = "textBoxHeight";
			this.textBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxHeight.Enter += new System.EventHandler(this.textBoxHeight_Enter);
			this.textBoxHeight.Leave += new System.EventHandler(this.textBoxHeight_Leave);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.pictureBoxSteelType);
			this.groupBox1.Controls.Add(this.labelSteelType);
			this.groupBox1.Controls.Add(this.checkBoxHaveBrokenLine);
			this.groupBox1.Controls.Add(this.comboBoxSteelType);
			this.groupBox1.Controls.Add(this.buttonSteelSetting);
			this.groupBox1.Controls.Add(this.comboBoxSteelSize);
			this.groupBox1.Controls.Add(this.checkBoxReverseAxis);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// pictureBoxSteelType
			// 
			resources.ApplyResources(this.pictureBoxSteelType, "pictureBoxSteelType");
			this.pictureBoxSteelType.Name = "pictureBoxSteelType";
			this.pictureBoxSteelType.TabStop = false;
			// 
			// labelSteelType
			// 
			resources.ApplyResources(this.labelSteelType, "labelSteelType");
			this.labelSteelType.Name = "labelSteelType";
			// 
			// checkBoxHaveBrokenLine
			// 
			resources.ApplyResources(this.checkBoxHaveBrokenLine, "checkBoxHaveBrokenLine");
			this.checkBoxHaveBrokenLine.Name = "checkBoxHaveBrokenLine";
			this.checkBoxHaveBrokenLine.UseVisualStyleBackColor = true;
			this.checkBoxHaveBrokenLine.CheckedChanged += new System.EventHandler(this.checkBoxHaveBrokenLine_CheckedChanged);
			// 
			// comboBoxSteelType
			// 
			this.comboBoxSteelType.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			resources.ApplyResources(this.comboBoxSteelType, "comboBoxSteelType");
			this.comboBoxSteelType.ItemImageKeyArray = new string[0];
			this.comboBoxSteelType.ItemWidth = 60;
			this.comboBoxSteelType.Name = "comboBoxSteelType";
			this.comboBoxSteelType.Selected = 0;
			this.comboBoxSteelType.ShowImage = true;
			this.comboBoxSteelType.SelectedChanged += new System.EventHandler(this.comboBoxSteelType_SelectedChanged);
			// 
			// buttonSteelSetting
			// 
			resources.ApplyResources(this.buttonSteelSetting, "buttonSteelSetting");
			this.buttonSteelSetting.ButtonImageKey = "Main.LocalSettings";
			this.buttonSteelSetting.FlatStyle = false;
			this.buttonSteelSetting.Name = "buttonSteelSetting";
			this.buttonSteelSetting.ShowImage = true;
			this.buttonSteelSetting.ButtonClick += new System.EventHandler(this.buttonSteelSetting_Click);
			// 
			// comboBoxSteelSize
			// 
			resources.ApplyResources(this.comboBoxSteelSize, "comboBoxSteelSize");
			this.comboBoxSteelSize.Name = "comboBoxSteelSize";
			this.comboBoxSteelSize.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxSteelSize.SelectedIndexChanged += new System.EventHandler(this.comboBoxSteelSize_SelectedIndexChanged);
			// 
			// checkBoxReverseAxis
			// 
			resources.ApplyResources(this.checkBoxReverseAxis, "checkBoxReverseAxis");
			this.checkBoxReverseAxis.Name = "checkBoxReverseAxis";
			this.checkBoxReverseAxis.UseVisualStyleBackColor = true;
			this.checkBoxReverseAxis.CheckedChanged += new System.EventHandler(this.checkBoxReverseAxis_CheckedChanged);
			// 
			// BracketCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Name = "BracketCreatePanel";
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxSteelType)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Add and remove are synchronized on the instance and combine into radioChanged.
		/// </summary>
		public virtual event System.EventHandler RadioChanged {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				this.radioChanged = (EventHandler)Delegate.Combine(this.radioChanged, value);
				GC.KeepAlive(this);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				this.radioChanged = (EventHandler)Delegate.Remove(this.radioChanged, value);
				GC.KeepAlive(this);
			}
		}

		protected virtual void raise_RadioChanged(object sender, EventArgs e)
		{
			// Copying to a local first means a handler removed between the null check and the call
			// cannot leave a null delegate to invoke.
			EventHandler handler = this.radioChanged;
			if (handler != null) {
				handler(sender, e);
			}
		}
		
		/// <summary>
		/// Raised by every input handler below, with the changed control passed as sender.
		/// </summary>
		public virtual event EventHandler ParamChanged {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				this.paramChanged = (EventHandler)Delegate.Combine(this.paramChanged, value);
				GC.KeepAlive(this);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				this.paramChanged = (EventHandler)Delegate.Remove(this.paramChanged, value);
				GC.KeepAlive(this);
			}
		}

		protected virtual void raise_ParamChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.paramChanged;
			if (handler != null) {
				handler(sender, e);
			}
		}
		
		/// <summary>
		/// Always reads 0; assigned values are discarded.
		/// </summary>
		public virtual int ProcessType {
			get {
				return 0;
			}
			set {
			}
		}

		/// <summary>
		/// Plain stored value; it is persisted under the ArrBasePosition key.
		/// </summary>
		public virtual int ArrBasePosition {
			get {
				return this.arrBasePosition;
			}
			set {
				this.arrBasePosition = value;
			}
		}
		
		public BracketType Type{
			get{
				return this.bracketType;
			}
			set{
				this.bracketType = value;
			}
		}
		/// <summary>
		/// 支保工幅（M2）
		/// </summary>
		public double Width {
			get {
				// Reads the text box's double value directly; no range check is made here or in
				// CheckParameters.
				double width = this.textBoxWidth.ValueDouble;
				GC.KeepAlive(this);
				return width;
			}
			set {
				this.textBoxWidth.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 支保工高さ（M1	）
		/// </summary>
		public double Height {
			get {
				double height = this.textBoxHeight.ValueDouble;
				GC.KeepAlive(this);
				return height;
			}
			set {
				this.textBoxHeight.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 支保工長さ（L）
		/// </summary>
		public double Length {
			get {
				double length = this.textBoxLength.ValueDouble;
				GC.KeepAlive(this);
				return length;
			}
			set {
				this.textBoxLength.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 補助鋼材幅
		/// </summary>
		public double Width2 {
			get {
				double width = this.textBoxWidth2.ValueDouble;
				GC.KeepAlive(this);
				return width;
			}
			set {
				this.textBoxWidth2.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 補プレート幅
		/// </summary>
		public double PlateWidth {
			get {
				double width = this.textBoxPlateWidth.ValueDouble;
				GC.KeepAlive(this);
				return width;
			}
			set {
				this.textBoxPlateWidth.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 補プレート高さ
		/// </summary>
		public double PlateHeight {
			get {
				double Height = this.textBoxPlateHeight.ValueDouble;
				GC.KeepAlive(this);
				return Height;
			}
			set {
				this.textBoxPlateHeight.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 補プレート厚さ
		/// </summary>
		public double PlateThickness {
			get {
				double thickness = this.textBoxPlateThickness.ValueDouble;
				GC.KeepAlive(this);
				return thickness;
			}
			set {
				this.textBoxPlateThickness.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 鋼材形状
		/// </summary>
		public string SteelType {
			get {
				// For any bracket type other than Transfer and PipeChase the shape is fixed at
				// "L", whatever the combo holds. For those two, index 0 gives "L" and any other
				// index gives "C".
				if (this.Type != BracketType.Transfer && this.Type != BracketType.PipeChase) return "L";
				if (this.comboBoxSteelType.Selected != 0){
					return "C";
				} else {
					return "L";
				}
			}
			set {
				// Only "L" and "C" are recognised; any other string leaves the combo unchanged.
				// The combo is set even when Type forces "L", so the stored choice survives.
				if (value == "L"){
					this.comboBoxSteelType.Selected = 0;
				} else if (value == "C"){
					this.comboBoxSteelType.Selected = 1;
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 反転指定
		/// </summary>
		public bool ReverseAxis {
			get {
				bool reverseAxis = this.checkBoxReverseAxis.Checked;
				GC.KeepAlive(this);
				return reverseAxis;
			}
			set {
				this.checkBoxReverseAxis.Checked = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 折れ線指定
		/// </summary>
		public bool HaveBrokenLine {
			get {
				bool haveBrokenLine = this.checkBoxHaveBrokenLine.Checked;
				GC.KeepAlive(this);
				return haveBrokenLine;
			}
			set {
				this.checkBoxHaveBrokenLine.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 選択されている鋼材アイテム
		/// </summary>
		public SteelSizeTable.Item SelectedItem {
			get {
				// No selection (-1) is clamped to 0, so the first table item of the current shape
				// is used. The index is read from the combo but applied to the table list, and
				// both are built from the same table.
				int selectedIndex = this.SelectedSize;
				selectedIndex = ((selectedIndex >= 0) ? selectedIndex : 0);
				SteelSizeTable.Item item = new SteelSizeTable.Item();
				if (SteelType == "L") {
					item = this.table.LTypeItems[selectedIndex];
				} else if (SteelType == "C"){
					item = this.table.CTypeItems[selectedIndex];
				}
				GC.KeepAlive(this);
				return item;
			}
		}
		/// <summary>
		/// ユーザが選択した鋼材の寸法指定をリスト上の添え字
		/// で返す。
		/// </summary>
		public int SelectedSize {
			get {
				int res = this.comboBoxSteelSize.SelectedIndex;
				GC.KeepAlive(this);
				return res;
			}
			set {
				int i = value;
				// Values at or above the item count fall back to 0. For example, with 5 items a
				// value of 7 selects index 0. Negative values are passed through unchanged.
				i = ((value < this.comboBoxSteelSize.Items.Count) ? i : 0);
				this.comboBoxSteelSize.SelectedIndex = i;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 鋼材形状の「H」寸法
		/// </summary>
		public double SteelHeightA {
			// Looked up again on every read from the current shape and size, so these dimension
			// properties always follow the combos.
			get {
				return SelectedItem.H;
			}
		}
		/// <summary>
		/// 鋼材形状の「B」寸法
		/// </summary>
		public double SteelHeightB {
			get {
				return SelectedItem.B;
			}
		}
		/// <summary>
		/// 鋼材形状の「T1」寸法
		/// </summary>
		public double SteelThicknessA {
			get {
				return this.SelectedItem.T1;
			}
		}
		/// <summary>
		/// 鋼材形状の「T2」寸法
		/// </summary>
		public double SteelThicknessB {
			get {
				return this.SelectedItem.T2;
			}
		}
		/// <summary>
		/// 鋼材の単位重量
		/// </summary>
		public double SteelUnitWeight {
			get {
				return SelectedItem.Kg;
			}
		}

		/// <summary>
		/// 鋼材形状と寸法リストを設定する。
		/// </summary>
		protected void SetDropDownItems()
		{
			// The displayed text is captured before clearing so the same size can be reselected
			// after the list is rebuilt, for example after the table was edited in the settings
			// dialog.
			string oldSelectedItem = this.comboBoxSteelSize.Text;
			int newIndex = 0;
			this.comboBoxSteelSize.Items.Clear();
			if (SteelType == "L") {
				foreach (SteelSizeTable.Item item in this.table.LTypeItems) {
					this.comboBoxSteelSize.Items.Add(item.ToString());
				}
				newIndex = L_selectedSize;
			} else if (SteelType == "C") {
				foreach (SteelSizeTable.Item item in this.table.CTypeItems) {
					this.comboBoxSteelSize.Items.Add(item.ToString());
				}
				newIndex = C_selectedSize;
			}
			// Choice order: same text in the new list, then the shape's remembered index if in
			// range, then 0. Example: the old text is missing, L_selectedSize is 8 and the list
			// has 6 items, so index 0 is selected.
			if (!string.IsNullOrEmpty(oldSelectedItem)) {
				int index = this.comboBoxSteelSize.Items.IndexOf(oldSelectedItem);
				if (index >= 0){
					this.comboBoxSteelSize.SelectedIndex = index;
				} else if (newIndex >= 0 && newIndex < this.comboBoxSteelSize.Items.Count) {
					this.comboBoxSteelSize.SelectedIndex = newIndex;
				} else {
					this.comboBoxSteelSize.SelectedIndex = 0;
				}
			}else if(this.comboBoxSteelSize.Items.Count > 0){
				if (newIndex >= 0 && newIndex < this.comboBoxSteelSize.Items.Count) {
					this.comboBoxSteelSize.SelectedIndex = newIndex;
				} else {
					this.comboBoxSteelSize.SelectedIndex = 0;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Loads every setting with its default. The remembered indexes and SteelType are set
		/// before SetDropDownItems, so the rebuilt list matches the saved shape and restores the
		/// saved size.
		/// </summary>
		public virtual void AcquireParameters()
		{
			// [材料]

			// Steel.LType.SelectedSize ............ InitialValue = 0
			L_selectedSize = Application.Parameters.GetInt32("CmdPanel.General.SupportCreatePanel." + settingKey + ".LType.SelectedSize", 0);

			// Steel.CType.SelectedSize ................... InitialValue = 0
			C_selectedSize = Application.Parameters.GetInt32("CmdPanel.General.SupportCreatePanel." + settingKey + ".CType.SelectedSize", 0);

			// [様式-支保工本体]
			ArrBasePosition = Application.Parameters.GetInt32("CmdPanel.General.SupportCreatePanel." + settingKey + ".ArrBasePosition", 0);
			
			// Support.Width ....................... InitialValue = 500.0
			Width = Application.Parameters.GetDouble("CmdPanel.General.SupportCreatePanel." + settingKey + ".Width", 500.0);

			// Support.Height ...................... InitialValue = 500.0
			Height = Application.Parameters.GetDouble("CmdPanel.General.SupportCreatePanel." + settingKey + ".Height", 500.0);

			// Support.Length ...................... InitialValue = 1000.0
			Length = Application.Parameters.GetDouble("CmdPanel.General.SupportCreatePanel." + settingKey + ".Length", 1000.0);

			// Support.SteelType ...................... InitialValue = "L"
			SteelType = Application.Parameters.GetString("CmdPanel.General.SupportCreatePanel." + settingKey + ".SteelType", "L");

			// [様式-補強鉄骨]
			// Support.Width2 ...................... InitialValue = 150.0
			Width2 = Application.Parameters.GetDouble("CmdPanel.General.SupportCreatePanel." + settingKey + ".Width2", 150.0);

			// Support.PlateWidth .................. InitialValue = 100.0
			PlateWidth = Application.Parameters.GetDouble("CmdPanel.General.SupportCreatePanel." + settingKey + ".PlateWidth", 100.0);

			// Support.PlateHeight ................. InitialValue = 100.0
			PlateHeight = Application.Parameters.GetDouble("CmdPanel.General.SupportCreatePanel." + settingKey + ".PlateHeight", 100.0);

			// Support.PlateThickness .............. InitialValue = 10.0
			PlateThickness = Application.Parameters.GetDouble("CmdPanel.General.SupportCreatePanel." + settingKey + ".PlateThickness", 10.0);

			// Support.ReverseAxis ................ InitialValue = false
			ReverseAxis = Application.Parameters.GetBoolean("CmdPanel.General.SupportCreatePanel." + settingKey + ".ReverseAxis", false);

			// Support.HaveBrokenLine ............. InitialValue = false
			HaveBrokenLine = Application.Parameters.GetBoolean("CmdPanel.General.SupportCreatePanel." + settingKey + ".HaveBrokenLine", false);

			// 以上のパラメータを取得した後、追加の初期化処理
			this.SetDropDownItems();

			// Runs after the values are loaded; Type is not stored under any parameter key, so
			// enabling depends only on the constructor argument or a later Type assignment.
			this.SetControlEnabled();
		}
		
		/// <summary>
		/// The shape choice counts only for transfer and pipe chase brackets (SteelType reads "L"
		/// for the others), so only they get the shape combo enabled.
		/// </summary>
		private void SetControlEnabled()
		{
			bool steelTypeSelectable = this.Type == BracketType.Transfer || this.Type == BracketType.PipeChase;
			this.comboBoxSteelType.Enabled = steelTypeSelectable;
			this.labelSteelType.Enabled = steelTypeSelectable;
		}

		/// <summary>
		/// The combo's current index is first copied into the field for the current shape, so the
		/// saved value matches what is shown; the other shape keeps its last remembered index. An
		/// unselected combo saves -1, which SetDropDownItems later treats as out of range and
		/// replaces with 0.
		/// </summary>
		public virtual void UpdateParameters()
		{
			// 現在選択アイテムの index を保存する

			// [材質]
			if (this.SteelType == "L") {
				// Steel.LType.SelectedSize
				this.L_selectedSize = this.comboBoxSteelSize.SelectedIndex;
			} else if (this.SteelType == "C") {
				// Steel.CType.SelectedSize
				this.C_selectedSize = this.comboBoxSteelSize.SelectedIndex;
			}

			// ---- パラメータを保存する ここまで

			Application.Parameters.set_Int32("CmdPanel.General.SupportCreatePanel." + settingKey + ".LType.SelectedSize", this.L_selectedSize);
			Application.Parameters.set_Int32("CmdPanel.General.SupportCreatePanel." + settingKey + ".CType.SelectedSize", this.C_selectedSize);
			Application.Parameters.set_Int32("CmdPanel.General.SupportCreatePanel." + settingKey + ".ArrBasePosition", this.ArrBasePosition);

			// [配置様式]
			// Support.Width
			Application.Parameters.set_Double("CmdPanel.General.SupportCreatePanel." + settingKey + ".Width", this.Width);

			// Support.Height
			Application.Parameters.set_Double("CmdPanel.General.SupportCreatePanel." + settingKey + ".Height", this.Height);

			// Support.Length
			Application.Parameters.set_Double("CmdPanel.General.SupportCreatePanel." + settingKey + ".Length", this.Length);

			// Support.SteelType
			Application.Parameters.set_String("CmdPanel.General.SupportCreatePanel." + settingKey + ".SteelType", this.SteelType);

			// [様式-補強鉄骨]
			// Support.Width2
			Application.Parameters.set_Double("CmdPanel.General.SupportCreatePanel." + settingKey + ".Width2", this.Width2);

			// Support.PlateWidth
			Application.Parameters.set_Double("CmdPanel.General.SupportCreatePanel." + settingKey + ".PlateWidth", this.PlateWidth);

			// Support.PlateHeight
			Application.Parameters.set_Double("CmdPanel.General.SupportCreatePanel." + settingKey + ".PlateHeight", this.PlateHeight);

			// Support.PlateThickness
			Application.Parameters.set_Double("CmdPanel.General.SupportCreatePanel." + settingKey + ".PlateThickness", this.PlateThickness);

			// Support.ReverseAxis
			Application.Parameters.set_Boolean("CmdPanel.General.SupportCreatePanel." + settingKey + ".ReverseAxis", this.ReverseAxis);

			// Support.HaveBrokenLine
			Application.Parameters.set_Boolean("CmdPanel.General.SupportCreatePanel." + settingKey + ".HaveBrokenLine", this.HaveBrokenLine);
			
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 入力値エラーのチェック
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

		public virtual bool CheckParameters(StringCollection errs)
		{
			// Always accepts; errs is not touched.
			return true;
		}

		/// <summary>
		/// Only the seven numeric text boxes join group 0, in this order; the combos and check
		/// boxes are not part of the Enter-key focus chain.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.textBoxHeight, 0);
			list.Add(this.textBoxWidth, 0);
			list.Add(this.textBoxWidth2, 0);
			list.Add(this.textBoxLength, 0);
			list.Add(this.textBoxPlateHeight, 0);
			list.Add(this.textBoxPlateWidth, 0);
			list.Add(this.textBoxPlateThickness, 0);
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 鋼材の設定アイコンを押したときの処理
		/// </summary>
		public void buttonSteelSetting_Click(object sender, System.EventArgs e)
		{
			// Opens the options page for the current shape, then rebuilds the size list so changes
			// to the table appear. The rebuild keeps the same size selected when its text still
			// exists.
			if (SteelType == "L") {
				Application.ShowOptionSettingsDialog("鋼材", "山形鋼");
			} else if (SteelType == "C") {
				Application.ShowOptionSettingsDialog("鋼材", "溝形鋼");
			}
			this.SetDropDownItems();
		}
		/// <summary>
		/// 鋼材形状コンボボックスの値が変更になったときの処理
		/// </summary>
		public void comboBoxSteelType_SelectedChanged(object sender, System.EventArgs e)
		{
			// This runs after the selection has changed, so SteelType already reports the new
			// shape while the size combo still shows the old shape's list. The index is therefore
			// saved to the other shape's field. Example: switching L to C stores the current index
			// in L_selectedSize; the rebuild then finds no L text in the C list and uses
			// C_selectedSize.
			if (SteelType == "L") {
				this.C_selectedSize = this.comboBoxSteelSize.SelectedIndex;
			} else if (SteelType == "C") {
				this.L_selectedSize = this.comboBoxSteelSize.SelectedIndex;
			}
			this.SetDropDownItems();
			// The shape combo is passed as sender, not the sender argument.
			this.raise_ParamChanged(comboBoxSteelType, e);
		}
		/// <summary>
		/// 鋼材寸法コンボボックスの値が変更になったときの処理
		/// </summary>
		public void comboBoxSteelSize_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Every size change is forwarded, including those made by SetDropDownItems while
			// rebuilding the list.
			this.raise_ParamChanged(comboBoxSteelSize, e);
		}
		/// <summary>
		/// 鋼材折れ線チェックボックスの値が変更になったときの処理
		/// </summary>
		public void checkBoxHaveBrokenLine_CheckedChanged(object sender, System.EventArgs e)
		{
			this.raise_ParamChanged(checkBoxHaveBrokenLine, e);
		}
		/// <summary>
		/// 反転指定チェックボックスの値が変更になったときの処理
		/// </summary>
		public void checkBoxReverseAxis_CheckedChanged(object sender, System.EventArgs e)
		{
			this.raise_ParamChanged(checkBoxReverseAxis, e);
		}
		/// <summary>
		/// 支保工幅（M2）の値が入力開始されたときの処理
		/// </summary>
		public void textBoxWidth_Enter(object sender, System.EventArgs e)
		{
			// textBak is shared by all text boxes, so it holds only the text of the box entered
			// last.
			textBak = textBoxWidth.Text;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 支保工幅（M2）に入力され、編集が終了したときの処理
		/// </summary>
		public void textBoxWidth_Leave(object sender, System.EventArgs e)
		{
			// Raised on every Leave, whether or not the value changed.
			this.raise_ParamChanged(textBoxWidth, e);
		}
		/// <summary>
		/// 支保工高さ（M1）の値が入力開始されたときの処理
		/// </summary>
		public void textBoxHeight_Enter(object sender, System.EventArgs e)
		{
			textBak = textBoxHeight.Text;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 支保工高さ（M1）に入力され、編集が終了したときの処理
		/// </summary>
		public void textBoxHeight_Leave(object sender, System.EventArgs e)
		{
			this.raise_ParamChanged(textBoxHeight, e);
		}
		/// <summary>
		/// 支保工長さ（L）の値が入力開始されたときの処理
		/// </summary>
		public void textBoxLength_Enter(object sender, System.EventArgs e)
		{
			textBak = textBoxLength.Text;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 支保工長さ（L）に入力され、編集が終了したときの処理
		/// </summary>
		public void textBoxLength_Leave(object sender, System.EventArgs e)
		{
			this.raise_ParamChanged(textBoxLength, e);
		}
		/// <summary>
		/// 補助鋼材幅の値が入力開始されたときの処理
		/// </summary>
		public void textBoxWidth2_Enter(object sender, System.EventArgs e)
		{
			textBak = textBoxWidth2.Text;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 補助鋼材幅に入力され、編集が終了したときの処理
		/// </summary>
		public void textBoxWidth2_Leave(object sender, System.EventArgs e)
		{
			this.raise_ParamChanged(textBoxWidth2, e);
		}
		/// <summary>
		/// 補プレート幅の値が入力開始されたときの処理
		/// </summary>
		public void textBoxPlateWidth_Enter(object sender, System.EventArgs e)
		{
			textBak = textBoxPlateWidth.Text;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 補プレート幅に入力され、編集が終了したときの処理
		/// </summary>
		public void textBoxPlateWidth_Leave(object sender, System.EventArgs e)
		{
			this.raise_ParamChanged(textBoxPlateWidth, e);
		}
		/// <summary>
		/// 補プレート高さの値が入力開始されたときの処理
		/// </summary>
		public void textBoxPlateHeight_Enter(object sender, System.EventArgs e)
		{
			textBak = textBoxPlateHeight.Text;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 補プレート高さに入力され、編集が終了したときの処理
		/// </summary>
		public void textBoxPlateHeight_Leave(object sender, System.EventArgs e)
		{
			this.raise_ParamChanged(textBoxPlateHeight, e);
		}
		/// <summary>
		/// 補プレート厚さの値が入力開始されたときの処理
		/// </summary>
		public void textBoxPlateThickness_Enter(object sender, System.EventArgs e)
		{
			textBak = textBoxPlateThickness.Text;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 補プレート厚さに入力され、編集が終了したときの処理
		/// </summary>
		public void textBoxPlateThickness_Leave(object sender, System.EventArgs e)
		{
			this.raise_ParamChanged(textBoxPlateThickness, e);
		}
		
		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing){
			// When disposing, base.Dispose(true) runs in finally even if DisposeComponents throws,
			// and the return skips the base.Dispose(false) below. Without disposing, only
			// base.Dispose(false) runs.
			if (disposing){
				try{
					this.DisposeComponents();
					return;
				}finally{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
	
		}
		
		
		/// <summary>
		/// The null check skips disposal when no designer container was assigned to components.
		/// </summary>
		private void DisposeComponents()
		{
			Container container = this.components;
			if (container != null) {
				container.Dispose();
			}
			GC.KeepAlive(this);
		}
	}
}
