/*
 * A user control that lets the user pick an end-arrow style and one of fourteen wire symbol
 * variants, and turns the two combo box indices into symbol shape, base shape, arrow shape, arrow
 * direction and label type values. The selected indices are read from and written to application
 * parameters under two fixed keys. After InitContextPanel links it to another instance, selection
 * changes are copied onto that instance and button clicks raise that instance's event instead of
 * its own. Changing the arrow style swaps the symbol images, and changing the symbol enables or
 * disables the arrow combo and raises LabelReNew then ChangePanel.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;


namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 電線記号作成コマンドパネル
	/// </summary>
	public class ElectricWireSymbolCreatePanel: UserControl, ICommandChildPanel
	{
		/// <summary>
		/// Raised with a null EventArgs by every symbol change, and by an arrow change only when no
		/// linked panel is set.
		/// </summary>
		public event EventHandler ChangePanel;					// 描画画法を変えた。
		/// <summary>
		/// Raised with a null EventArgs on every symbol selection change, before ChangePanel.
		/// </summary>
		public event EventHandler LabelReNew;						// ラベルを書き形を変えた。
		/// <summary>
		/// When a linked panel is set, that panel's event is raised with the original sender and
		/// args; otherwise this one is raised with this panel and null args.
		/// </summary>
		public event EventHandler ConfigureWiringMarkClick;		// 配線記号設定

		private FlatButton configureWiringMarkButton;
		private FlatComboBox arrowTypeComboBox;
		private Label label1;
		private FlatComboBox symbolTypeComboBox;
		private IContainer components = null;
		private Command command;
		/// <summary>
		/// Stays null until InitContextPanel; while null, the selection handlers raise this panel's
		/// own events rather than forwarding.
		/// </summary>
		private ElectricWireSymbolCreatePanel contextRibbon;	// 上位に通知するコンテキストリボンコントロール
		private bool noEvent;


		/// <summary>
		/// 電線記号作成コマンドパネルを新しく生成する。
		/// </summary>
		/// <param name="command">呼出コマンド。</param>
		public ElectricWireSymbolCreatePanel(Command command)
		{
			// On any failure the partly built control is disposed before the exception is
			// rethrown.
			try {
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				this.Text				= "Drawing method";
				this.command			= command;
				this.contextRibbon		= null;

				// The index order here is what GetArrowShapeType relies on: 0 Arrow, 1 Triangle, 2
				// Nothing.
				arrowTypeComboBox.ItemArray				= 
					new string[]{"Arrow", "Triangle", "Nothing"};
				// Indices 0-6 and 7-13 repeat the same seven captions; the Get methods tell the
				// groups apart, e.g. index 8 gives Up, Fire base and Bevel direction, while index
				// 1 gives Up, Fire and Straight.
				symbolTypeComboBox.ItemArray			= 
					 new string[]{
                                "Up", "Up\n (fire limit penetration part)", "Down", "Down\n (fire limit penetration part) ", "Penetration", "Penetration\n (fire limit penetration part) ", "Height change",
                                "Up", "Up\n (fire limit penetration part)", "Down", "Down\n (fire limit penetration part) ", "Penetration", "Penetration\n (fire limit penetration part) ", "Height change" };
                // The 140 is a logical width converted to device pixels for the current DPI.
                symbolTypeComboBox.ItemWidth			= DpiHelper.ToDevice(140);
                this.noEvent		= false;
            } catch (Exception) {
                Dispose();
                throw;
            }
		}
		/// <summary>
		/// リソースの解放
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            // The finally block makes base.Dispose run even if disposing the components throws.
            try {
                if (disposing) {
                    if (components != null) {
                        components.Dispose();
                    }
                }
            } finally {
                base.Dispose(disposing);
            }
        }
        /// <summary>
		/// Windows フォーム デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ElectricWireSymbolCreatePanel));
            this.configureWiringMarkButton = new Forms.Controls.FlatButton();
            this.arrowTypeComboBox = new Forms.Controls.FlatComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.symbolTypeComboBox = new Forms.Controls.FlatComboBox();
            this.SuspendLayout();
            // 
            // configureWiringMarkButton
            // 
            resources.ApplyResources(this.configureWiringMarkButton, "configureWiringMarkButton");
            this.configureWiringMarkButton.FlatStyle = false;
            this.configureWiringMarkButton.Name = "configureWiringMarkButton";
            this.configureWiringMarkButton.TextHorizontalAlignment = Forms.Controls.FlatButton.TextAlignment.Center;
            this.configureWiringMarkButton.ButtonClick += new System.EventHandler(this.configureWiringMarkButton_ButtonClick);
            // 
            // arrowTypeComboBox
            // 
            resources.ApplyResources(this.arrowTypeComboBox, "arrowTypeComboBox");
            this.arrowTypeComboBox.ItemImageKeyArray = new string[0];
            this.arrowTypeComboBox.ItemWidth = 60;
            this.arrowTypeComboBox.Name = "arrowTypeComboBox";
            this.arrowTypeComboBox.SelectedChanged += new System.EventHandler(this.arrowTypeComboBox_SelectedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // symbolTypeComboBox
            // 
            this.symbolTypeComboBox.ButtonBreakCount = 7;
            this.symbolTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.CanCheck | ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.CanRuleLine;
            this.symbolTypeComboBox.FlatStyle = false;
            resources.ApplyResources(this.symbolTypeComboBox, "symbolTypeComboBox");
            this.symbolTypeComboBox.ItemImageKeyArray = new string[] {
        "Cmd.Electric.ElectricWireSymbolCreate.ArrowUp",
        "Cmd.Electric.ElectricWireSymbolCreate.ArrowUp2",
        "Cmd.Electric.ElectricWireSymbolCreate.ArrowDn",
        "Cmd.Electric.ElectricWireSymbolCreate.ArrowDn2",
        "Cmd.Electric.ElectricWireSymbolCreate.ArrowUpDn",
        "Cmd.Electric.ElectricWireSymbolCreate.ArrowUpDn2",
        "Cmd.Electric.ElectricWireSymbolCreate.HeightChange1",
        "Cmd.Electric.ElectricWireSymbolCreate.ArrowUp3",
        "Cmd.Electric.ElectricWireSymbolCreate.ArrowUp4",
        "Cmd.Electric.ElectricWireSymbolCreate.ArrowDn3",
        "Cmd.Electric.ElectricWireSymbolCreate.ArrowDn4",
        "Cmd.Electric.ElectricWireSymbolCreate.ArrowUpDn3",
        "Cmd.Electric.ElectricWireSymbolCreate.ArrowUpDn4",
        "Cmd.Electric.ElectricWireSymbolCreate.HeightChange2"};
            this.symbolTypeComboBox.LargeImage = true;
            this.symbolTypeComboBox.Name = "symbolTypeComboBox";
            this.symbolTypeComboBox.ShowImage = true;
            this.symbolTypeComboBox.SelectedChanged += new System.EventHandler(this.symbolTypeComboBox_SelectedChanged);
            // 
            // ElectricWireSymbolCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.symbolTypeComboBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.arrowTypeComboBox);
            this.Controls.Add(this.configureWiringMarkButton);
            this.Name = "ElectricWireSymbolCreatePanel";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#region パラメータ取得と保存

		/// <summary>
		/// パネル表示に伴うパラメータの取得
		/// </summary>
		public virtual void AcquireParameters()
		{
			// A missing key yields 0, which selects Arrow and the first Up symbol.
			this.arrowTypeComboBox.Selected		= Application.Parameters.GetInt32("CmdPanel.Electric.ElectricWireSymbolCreatePanel.ArrowType",		0);
			this.symbolTypeComboBox.Selected    = Application.Parameters.GetInt32("CmdPanel.Electric.ElectricWireSymbolCreatePanel.SymbolType",		0);
        }
        /// <summary>
		/// パネル終了に伴うパラメータの保存
		/// </summary>
		public virtual void UpdateParameters()
		{
			// Raw indices are stored, so they must keep the item order that AcquireParameters and
			// the Get methods assume.
			Application.Parameters.set_Int32("CmdPanel.Electric.ElectricWireSymbolCreatePanel.ArrowType",	 	this.arrowTypeComboBox.Selected);
			Application.Parameters.set_Int32("CmdPanel.Electric.ElectricWireSymbolCreatePanel.SymbolType",		this.symbolTypeComboBox.Selected);
        }
        #endregion パラメータ取得と保存
        /// <summary>
        /// 上位に通知するコンテキストリボンコントロールを指定します。
        /// </summary>
        /// <param name="control"></param>
        public void InitContextPanel(ElectricWireSymbolCreatePanel control)
		{
			// The reference is stored only after both copies, so any handler these assignments
			// trigger still sees no linked panel and does not write back to the source.
			this.arrowTypeComboBox.Selected		 = control.arrowTypeComboBox.Selected;
			this.symbolTypeComboBox.Selected	 = control.symbolTypeComboBox.Selected;
			this.contextRibbon					 = control;
		}
		/// <summary>
		/// 上り記号が選択されているか？
		/// </summary>
		/// <returns></returns>
		public bool IsUpSymbol()
		{
            // Up covers the plain and fire-limit variants in both groups: 0, 1, 7, 8.
            return (symbolTypeComboBox.Selected == 0 || symbolTypeComboBox.Selected == 1 || symbolTypeComboBox.Selected == 7 ||symbolTypeComboBox.Selected == 8) ? true : false;
		}
		/// <summary>
		/// 下り記号が選択されているか？
		/// </summary>
		/// <returns></returns>
		public bool IsDnSymbol()
		{
            // Down covers 2, 3, 9 and 10.
            return (symbolTypeComboBox.Selected == 2 || symbolTypeComboBox.Selected == 3 || symbolTypeComboBox.Selected == 9 || symbolTypeComboBox.Selected == 10) ? true : false;
        }
		/// <summary>
		/// 素通し記号が選択されているか？
		/// </summary>
		/// <returns></returns>
		public bool IsUpDnSymbol()
		{
            // Penetration covers 4, 5, 11 and 12.
            return (symbolTypeComboBox.Selected == 4 || symbolTypeComboBox.Selected == 5 || symbolTypeComboBox.Selected == 11 ||symbolTypeComboBox.Selected == 12) ? true : false;
        }
		/// <summary>
		/// 高さ変更記号が選択されているか？
		/// </summary>
		/// <returns></returns>
		public bool IsHeightChangeSymbol()
		{
            // Height change is the last item of each group, 6 and 13.
            return (symbolTypeComboBox.Selected == 6 ||symbolTypeComboBox.Selected == 13) ? true : false;
        }
		/// <summary>
		/// ラベルのタイプを返す。
		/// </summary>
		/// <returns></returns>
		public int LabelType()
		{
            // Returns 0 to 3 in the order Up, Down, Penetration, Height change; an index outside
            // 0-13, such as -1 for no selection, falls through to 0, the same as Up.
            if (IsUpSymbol()) { return 0; }
            if (IsDnSymbol()) { return 1; }
            if (IsUpDnSymbol()) { return 2; }
            if (IsHeightChangeSymbol()) { return 3; }
            return 0;
        }
		/// <summary>
		/// 記号の標準形状を指定する。
		/// </summary>
		/// <returns></returns>
		public ElectricWireSymbolData.SymbolShapeType	GetSymbolShapeType()
		{
			// Height-change indices 6 and 13 match none of the checks and yield None.
			if (IsUpSymbol()) { return ElectricWireSymbolData.SymbolShapeType.Up; }
			if (IsDnSymbol()) { return ElectricWireSymbolData.SymbolShapeType.Dn; }
			return IsUpDnSymbol() ? ElectricWireSymbolData.SymbolShapeType.UpDn : ElectricWireSymbolData.SymbolShapeType.None;
        }
		/// <summary>
		/// 終端記号の形を指定する。
		/// </summary>
		/// <returns></returns>
		public ElectricWireSymbolData.ArrowShapeType			GetArrowShapeType()
		{
			// The arrow combo is disabled while a height-change symbol is selected, so those
			// symbols always get None whatever arrow index is stored.
			if (this.arrowTypeComboBox.Enabled == false) {
				return ElectricWireSymbolData.ArrowShapeType.None;
			}
			if (this.arrowTypeComboBox.Selected == 0) {
				return ElectricWireSymbolData.ArrowShapeType.Arrow;
			}
			if (this.arrowTypeComboBox.Selected == 1) {
				return ElectricWireSymbolData.ArrowShapeType.Triangle;
			}
			// Index 2, Nothing, and any other index end here.
			return ElectricWireSymbolData.ArrowShapeType.None;
		}
		/// <summary>
		/// 基本記号の形を指定する。
		/// </summary>
		/// <returns></returns>
		public ElectricWireSymbolData.BaseShapeType			GetBaseShapeType()
		{
            // Plain variants map to Line, and so do height changes 6 and 13; e.g. index 4 gives
            // Line.
            if (symbolTypeComboBox.Selected == 0 || symbolTypeComboBox.Selected == 2 || symbolTypeComboBox.Selected == 4 || symbolTypeComboBox.Selected == 6 || symbolTypeComboBox.Selected == 7 || symbolTypeComboBox.Selected == 9 || symbolTypeComboBox.Selected == 13) { return ElectricWireSymbolData.BaseShapeType.Line; }
            // Fire-limit variants of up and down in both groups, plus first-group penetration 5,
            // map to Fire.
            if (symbolTypeComboBox.Selected == 1 || symbolTypeComboBox.Selected == 3 || symbolTypeComboBox.Selected == 5 || symbolTypeComboBox.Selected == 8 || symbolTypeComboBox.Selected == 10) { return ElectricWireSymbolData.BaseShapeType.Fire; }
            // Second-group penetration gets its own base shapes: 11 maps to DownFire and 12 to
            // UpFire.
            if (symbolTypeComboBox.Selected == 11) { return ElectricWireSymbolData.BaseShapeType.DownFire; }
            if (symbolTypeComboBox.Selected == 12) { return ElectricWireSymbolData.BaseShapeType.UpFire; }
            return ElectricWireSymbolData.BaseShapeType.None;
        }
		/// <summary>
		/// 終端記号の方向を指定する。
		/// </summary>
		/// <returns></returns>
		public ElectricWireSymbolData.ArrowDirectionType		GetArrowDirType()
		{
			// Same rule as GetArrowShapeType: a disabled arrow combo means no arrow, hence no
			// direction.
			if (this.arrowTypeComboBox.Enabled == false) {
				return ElectricWireSymbolData.ArrowDirectionType.None;
			}
            // The whole first group except 6, plus second-group penetration 11 and 12, point
            // straight; e.g. index 3 gives Straight.
            if (symbolTypeComboBox.Selected <= 5 || symbolTypeComboBox.Selected == 11 ||symbolTypeComboBox.Selected == 12) { return ElectricWireSymbolData.ArrowDirectionType.Straight; }
            // Second-group up and down, 7 to 10, point at a bevel; index 13 cannot reach here
            // while the arrow combo is disabled, and any other index gives None.
            if (symbolTypeComboBox.Selected >= 7 && symbolTypeComboBox.Selected <= 10) { return ElectricWireSymbolData.ArrowDirectionType.Bevel; }
            return ElectricWireSymbolData.ArrowDirectionType.None;
        }

        private void configureWiringMarkButton_ButtonClick(object sender, EventArgs e)
		{
			// A linked panel receives the click, so listeners attached only to it still react.
			if (this.contextRibbon != null) {
				this.contextRibbon.ConfigureWiringMarkClick?.Invoke(sender, e);
			} else {
				this.ConfigureWiringMarkClick?.Invoke(this, null);
			}
		}

		/// <summary>
		/// Each branch assigns fourteen keys in the same up, down, penetration, height-change
		/// order, so the symbol indices keep their meaning when the arrow style changes; the
		/// height-change images are the same in all three sets.
		/// </summary>
		private void arrowTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			// 種別によってアイテムを作り変える。
			if (this.arrowTypeComboBox.Selected == 0) {
				// 矢印
				this.symbolTypeComboBox.ItemImageKeyArray			 = new string[]{
					"Cmd.Electric.ElectricWireSymbolCreate.ArrowUp",
					"Cmd.Electric.ElectricWireSymbolCreate.ArrowUp2",
					"Cmd.Electric.ElectricWireSymbolCreate.ArrowDn",
					"Cmd.Electric.ElectricWireSymbolCreate.ArrowDn2",
					"Cmd.Electric.ElectricWireSymbolCreate.ArrowUpDn",
					"Cmd.Electric.ElectricWireSymbolCreate.ArrowUpDn2",
					"Cmd.Electric.ElectricWireSymbolCreate.HeightChange1",
					"Cmd.Electric.ElectricWireSymbolCreate.ArrowUp3",
					"Cmd.Electric.ElectricWireSymbolCreate.ArrowUp4",
					"Cmd.Electric.ElectricWireSymbolCreate.ArrowDn3",
					"Cmd.Electric.ElectricWireSymbolCreate.ArrowDn4",
					"Cmd.Electric.ElectricWireSymbolCreate.ArrowUpDn3",
					"Cmd.Electric.ElectricWireSymbolCreate.ArrowUpDn4",
					"Cmd.Electric.ElectricWireSymbolCreate.HeightChange2" };
			} else {
				// Index 2, Nothing, and any unexpected index use the arrowless image set in the
				// else branch.
				if (this.arrowTypeComboBox.Selected == 1) {
					// 三角
					this.symbolTypeComboBox.ItemImageKeyArray			 = new string[]{
						"Cmd.Electric.ElectricWireSymbolCreate.TriangleArrowUp",
						"Cmd.Electric.ElectricWireSymbolCreate.TriangleArrowUp2",
						"Cmd.Electric.ElectricWireSymbolCreate.TriangleArrowDn",
						"Cmd.Electric.ElectricWireSymbolCreate.TriangleArrowDn2",
						"Cmd.Electric.ElectricWireSymbolCreate.TriangleArrowUpDn",
						"Cmd.Electric.ElectricWireSymbolCreate.TriangleArrowUpDn2",
						"Cmd.Electric.ElectricWireSymbolCreate.HeightChange1",
						"Cmd.Electric.ElectricWireSymbolCreate.TriangleArrowUp3",
						"Cmd.Electric.ElectricWireSymbolCreate.TriangleArrowUp4",
						"Cmd.Electric.ElectricWireSymbolCreate.TriangleArrowDn3",
						"Cmd.Electric.ElectricWireSymbolCreate.TriangleArrowDn4",
						"Cmd.Electric.ElectricWireSymbolCreate.TriangleArrowUpDn3",
						"Cmd.Electric.ElectricWireSymbolCreate.TriangleArrowUpDn4",
						"Cmd.Electric.ElectricWireSymbolCreate.HeightChange2" };
				} else {
					// 終端記号なしのアイテム構成。
					this.symbolTypeComboBox.ItemImageKeyArray			 = new string[]{
						"Cmd.Electric.ElectricWireSymbolCreate.Up",
						"Cmd.Electric.ElectricWireSymbolCreate.Up2",
						"Cmd.Electric.ElectricWireSymbolCreate.Dn",
						"Cmd.Electric.ElectricWireSymbolCreate.Dn2",
						"Cmd.Electric.ElectricWireSymbolCreate.UpDn",
						"Cmd.Electric.ElectricWireSymbolCreate.UpDn2",
						"Cmd.Electric.ElectricWireSymbolCreate.HeightChange1",
						"Cmd.Electric.ElectricWireSymbolCreate.Up",
						"Cmd.Electric.ElectricWireSymbolCreate.Up2",
						"Cmd.Electric.ElectricWireSymbolCreate.Dn",
						"Cmd.Electric.ElectricWireSymbolCreate.Dn2",
						"Cmd.Electric.ElectricWireSymbolCreate.UpDn3",
						"Cmd.Electric.ElectricWireSymbolCreate.UpDn4",
						"Cmd.Electric.ElectricWireSymbolCreate.HeightChange2" };
				}
			}
            // Forces a repaint so the new image set shows at once.
            this.symbolTypeComboBox.Invalidate();
			// 呼出側に変更伝達
			if (this.contextRibbon != null) {
				// With a link present only the linked combo is updated, and this panel's
				// ChangePanel is not raised.
				this.contextRibbon.arrowTypeComboBox.Selected				= this.arrowTypeComboBox.Selected;
			} else {
				this.ChangePanel?.Invoke(this, null);
			}
		}

		/// <summary>
		/// Mirrors the symbol to the linked panel first, then refreshes the arrow combo state and
		/// raises both events even when linked.
		/// </summary>
		private void symbolTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			if (this.contextRibbon != null) {
				this.contextRibbon.symbolTypeComboBox.Selected				= this.symbolTypeComboBox.Selected;
			}
			// Disabling the arrow combo for indices 6 and 13 is what makes both arrow getters
			// return None for height-change symbols.
			this.arrowTypeComboBox.Enabled	= IsHeightChangeSymbol() ? false : true;
			// LabelReNew runs before ChangePanel, so label handlers see the new symbol before the
			// panel change is reported.
			this.LabelReNew?.Invoke(this, null);
			this.ChangePanel?.Invoke(this, null);
		}
	}
}
