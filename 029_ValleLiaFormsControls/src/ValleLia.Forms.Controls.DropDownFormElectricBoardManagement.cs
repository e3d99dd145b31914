/*
 * Shows a borderless drop-down form that holds an ElectricBoardManagementTreeView, lets the user
 * pick a main line node, and reports that main line's ID as a string through the Selected delegate
 * when the form closes. The caller builds it with the management info, which fills the tree and
 * expands every node. It then calls SetData to preselect the current value and CalcBounds to place
 * the form below a cell, then shows it. Board nodes cannot be selected. A left click on the text
 * of any other node closes the form, and so does Return. Escape closes the form without reporting
 * anything. OnClosed unregisters the form from the form manager, stores its size, and fires the
 * delegate only when a main line node is selected.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using System.Runtime.ExceptionServices;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 盤の管理の幹線を選択するドロップダウンフォーム
	/// このフォームが作るTreeViewはかなり特殊化したTreeView。NodeのTag属性でノードの上位下位を判断している
	/// </summary>
	public class DropDownFormElectricBoardManagement : Form
	{
		// コントロールフィールド =============================================
		private ElectricBoardManagementTreeView treeView;
		private System.Windows.Forms.Label label1;
		private Container components;

		// コントロールメンバ -------------------------------------------------
		private ElectricBoardManagementInfo boardManagementInfo = null;
		/// <summary>
		/// Set only by the Escape branch of ProcessDialogKey and never reset, so once Escape is
		/// pressed OnClosed skips reporting.
		/// </summary>
		private bool escape = false;
		public uint StartSelectedID = 0;
		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DropDownFormElectricBoardManagement(ElectricBoardManagementInfo boardManagementInfo)
			: base()
		{
			try
			{
				this.InitializeComponent();

				// The style is SizableToolWindow while the default font is set up, then Sizable
				// for good, which replaces the None set by the designer code.
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
				Application.DpiHelper.SetupDefaultFont(this);
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
                
                this.boardManagementInfo = boardManagementInfo;

				// Setting a non-null info rebuilds the tree's nodes, so it must come before
				// ExpandAll; a null info leaves the tree empty.
				this.treeView.BoardManagementInfo = boardManagementInfo;
				treeView.ExpandAll();
			}
			catch
			{
				// If any step throws, the half-built form is disposed before the exception is
				// passed on to the caller.
				this.Dispose(true);
				throw;
			}
        }
        #endregion

        /// <summary> 
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
		private void DisposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// With disposing true, the finally block still disposes the base form when disposing
			// the components throws.
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}


		#region Windows フォーム デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッド
		/// </summary>
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(global::ValleLia.Forms.Controls.DropDownFormElectricBoardManagement));
            this.label1 = new System.Windows.Forms.Label();
            this.treeView = new ValleLia.Forms.Controls.ElectricBoardManagementTreeView();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // treeView
            // 
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.BoardManagementInfo = null;
            this.treeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.treeView.EnabledRowsMoveInsertByDragDrop = true;
            this.treeView.HideSelection = false;
            this.treeView.Name = "treeView";
            this.treeView.RowsDownButton = null;
            this.treeView.RowsUpButton = null;
            this.treeView.SelectedBoardID = ((uint)(0u));
            this.treeView.SelectedBoardItem = null;
            this.treeView.SelectedCircuitID = ((uint)(0u));
            this.treeView.SelectedCircuitItem = null;
            this.treeView.SelectedMainLineID = ((uint)(0u));
            this.treeView.SelectedMainLineItem = null;
            this.treeView.ShowRootLines = false;
            this.treeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeView_BeforeSelect);
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterSelect);
            this.treeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeViewEntityClass_NodeMouseClick);
            // 
            // DropDownFormElectricBoardManagement
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.treeView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DropDownFormElectricBoardManagement";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
        #endregion

        // プロパティ -------------------------------------------------
        private ValueChangedEventHandler eventHandler;
        /// <summary>
        /// Holds a single delegate, so assigning replaces any earlier one. OnClosed calls it
        /// without a null check, so it has to be assigned before the form closes with a main line
        /// selected.
        /// </summary>
        public ValueChangedEventHandler Selected
        {
            get { return this.eventHandler; }
            set { this.eventHandler = value; }
        }
        
        /// <summary>
        /// 選択した幹線IDを公開するプロパティ
        /// </summary>
        public UInt32 MainLineID
		{
			get
            {
                // The direct cast needs a selected node whose Tag is a main line item; otherwise
                // it throws. OnClosed checks both conditions before reading this property.
                ElectricBoardManagementInfoMainLineItem item = (ElectricBoardManagementInfoMainLineItem)this.treeView.SelectedNode.Tag;
				return item.ID;
			}
		}

		// 内部メソッド -------------------------------------------------
		/// <summary>
		/// 配置の計算
		/// </summary>
		/// <param name="cellBounds"></param>
		public void CalcBounds(Rectangle cellBounds)
		{
			// Size is read after this call, under the same key that OnClosed passes to
			// SetWindowSize, so any size the call applies to the form is the one used for
			// placement.
			Application.Parameters.GetWindowSize( "DropDownFormElectricBoardManagement", this );

			Size size = this.Size;
			Rectangle r = ControlPaint.GetDropDownBounds(cellBounds, size);

			this.Bounds = r;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="value"></param>
		public void SetData(string value)
		{
			//現在選択している値をシード
			treeView.SelectedMainLineID = StringConvert.ToUInt32(value);
		}

		/// <summary>
		/// 編集キー処理
		/// </summary>
		/// <param name="keyData"></param>
		/// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool ProcessDialogKey(Keys keyData)
		{
			// Return closes without setting escape, so OnClosed reports the selected main line.
			if(keyData == Keys.Return)
			{
				this.Close();
				return true;
			}

			if(keyData == Keys.Escape)
			{
				escape = true;
				this.Close();
				return true;
			}

			return base.ProcessDialogKey( keyData );
        }

        /// <summary>
        /// 表示処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            //フォームマネージャに登録
            Application.FormManager.AddDropDown(this);
        }

        /// <summary>
        /// クローズ時の処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            // Handles every kind of close, whether from Return, from a click closed through
            // BeginInvoke, or from any other cause.
            base.OnClosed(e);

            //フォームマネージャから削除
            Application.FormManager.Remove(this);

            //フォーム位置取得
            Application.Parameters.SetWindowSize( "DropDownFormElectricBoardManagement", this );

            // The escape flag is set only by the Escape key. Every other way of closing reports
            // the current main line, when a main line node is selected.
            if(escape == false && this.treeView.SelectedNode != null && this.treeView.SelectedNode.Tag is ElectricBoardManagementInfoMainLineItem)
            {
                var value = this.MainLineID;
                // The ID goes out as decimal text, for example 12 becomes "12".
                this.eventHandler(value.ToString());
            }

        }

        /// <summary>
        /// マウスクリックによる選択制御
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">TreeViewNodeMouseClickEvent</param>
        private void TreeViewEntityClass_NodeMouseClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
        {
            // 左ボタン以外でクリックされた場合は何もしない
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            //クリックして選ばれたノード
            TreeNode selectedNode = e.Node;

            if (selectedNode == null)
            {
                return;
            }

            // 正常にノードが取れたら、ノードの表示文字列の矩形を取り出し
            Rectangle textBounds = selectedNode.Bounds;

            // Clicks on the indent, the plus sign or the image fall outside the text bounds and
            // leave the form open.
            if (!textBounds.Contains(e.X, e.Y))
            {
                return;
            }

            //ノード属性で子盤の場合は何もしない
            if (e.Node.Tag is ElectricBoardManagementInfoBoardItem)
            {
                // Board nodes return here. Any other node falls through to a Close queued with
                // BeginInvoke, so the click's selection finishes first. This includes the "new
                // main line" placeholder, whose Tag is null, so OnClosed then reports nothing.
                return;
            }

            // 動作間隔を空けるためにメニューの消去をイベントキューに挿入
            this.BeginInvoke(new InvokeDelegate(Close));
        }

        /// <summary>
        /// 盤アイテムの選択を止める
        /// </summary>
        private void TreeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // The tree's own OnBeforeSelect runs before this event is raised. This handler adds a
            // rule that always blocks boards, whatever the tree's EnabledBoardSelection is set to.
            if (e.Node.Tag is ElectricBoardManagementInfoBoardItem)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 選択アイテムチェック
        /// </summary>
        private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node == null)
            {
                return;
            }
        }
    }
}
