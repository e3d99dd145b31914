/*
 * A panel offers six point styles in a drop-down, and KindsOfPoint exposes the selected index (0 =
 * ドット through 5 = 丸・十字). That index is saved to and restored from Parameters under one key. A
 * second instance can act as a compact context panel. InitContextPanel copies the main panel's
 * value and keeps a reference to it, so changes made there are forwarded to the main panel.
 * Changes made on the main panel call CommandOperation.RepeatTemp.
 */
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Container = System.ComponentModel.Container;

namespace ValleLia.Commands.Parts
{

    /// <summary>
    /// 部品「探索点作成」作図方式選択用のユーザーコントロール 
    /// </summary>
    public class PartsSearchPointCreatePanel: UserControl, ICommandChildPanel
    {
        #region フィールド

        /// <summary>
        /// 種類コンボボックス
        /// </summary>
        private ComboBoxWithHeadline comboBoxWithHeadlineKinds;
	    private TextBoxWithHeadline textBoxW;
	    private ValleLia.Forms.Controls.SplitContainer splitContainer1;
	    private PictureBox pictureBox1;

	    /// <summary>
		/// デザインの情報を格納するコンテナ
		/// </summary>
		private Container components;
        /// <summary>
        /// Null on the main panel; on a context copy it refers to the main panel that copy mirrors.
        /// </summary>
        private PartsSearchPointCreatePanel contextRibbon = null;
	    #endregion

		#region コンストラクタ・デストラクタ処理
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PartsSearchPointCreatePanel()
		{
            //デザイナ サポートに必要です。
            InitializeComponent();

            Application.DpiHelper.SetupDefaultFont(this);

            this.Text="作図方法";

            //部品探索点コンボボックスにアイテム登録
            comboBoxWithHeadlineKinds.Items.Add("ドット");
            // The order of these adds defines the index values that are stored and restored (for
            // example 矩形 is 2), so reordering changes what saved values mean.
            comboBoxWithHeadlineKinds.Items.Add("丸");
            comboBoxWithHeadlineKinds.Items.Add("矩形");
            comboBoxWithHeadlineKinds.Items.Add("クロス");
            comboBoxWithHeadlineKinds.Items.Add("十字");
            comboBoxWithHeadlineKinds.Items.Add("丸・十字");
            // Starts at the first style, so KindsOfPoint is 0 rather than -1 before any saved
            // value is loaded.
            comboBoxWithHeadlineKinds.SelectedIndex = 0;         
			GC.KeepAlive(this);
        }

        /// <summary>
        /// オブジェクトの破棄
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // The designer components are released only when disposing is true; the finally block
            // still disposes the base control if that release throws.
            if (disposing)
            {
                try
                {
                    if(components != null)
                    {
                        components.Dispose();
                    }
                    GC.KeepAlive(this);
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }
		#endregion

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです
		/// コード エディタで、このメソッドの内容を変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Parts.PartsSearchPointCreatePanel));
			this.comboBoxWithHeadlineKinds = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.SuspendLayout();
			// 
			// comboBoxWithHeadlineKinds
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineKinds, "comboBoxWithHeadlineKinds");
            this.comboBoxWithHeadlineKinds.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithHeadlineKinds.Name = "comboBoxWithHeadlineKinds";
			this.comboBoxWithHeadlineKinds.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineKinds_SelectedIndexChanged);
			// 
			// PartsSearchPointCreatePanel
			// 			
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBoxWithHeadlineKinds);
			this.Name = "PartsSearchPointCreatePanel";
			this.ResumeLayout(false);
		}
        #endregion

        #region プロパティ
        /// <summary>
        /// 種類
        /// </summary>
        public int KindsOfPoint
        {
            get
            {
                // A plain ComboBox SelectedIndex, which is -1 when nothing is selected.
                int ret = this.comboBoxWithHeadlineKinds.SelectedIndex;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                // ComboBox rejects values other than -1 and 0–5 with ArgumentOutOfRangeException;
                // a changed index raises SelectedIndexChanged.
                this.comboBoxWithHeadlineKinds.SelectedIndex = value;
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region 履歴処理、初期化処理、アンドゥ処理、コンテキストパネル処理
        /// <summary>
        /// 最期にコマンドが開始したときのユーザー操作情報を取得します。
        /// </summary>
        public virtual void AcquireParameters()
        {
            string key;
            key = "CmdPanel.General.PartsSearchPointCreatePanel.KindsOfPoint";
            // Falls back to 0 (ドット) when nothing has been saved.
            this.KindsOfPoint = Parameters.GetInt32(key, 0);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コマンドが終了した時の操作情報を保存します。
        /// </summary>
        public virtual void UpdateParameters()
        {
            string key;
            key = "CmdPanel.General.PartsSearchPointCreatePanel.KindsOfPoint";
            // Uses the same key as AcquireParameters, so the next command restores this choice.
            Parameters.set_Int32(key, this.KindsOfPoint);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 短縮パレットの初期化処理(コンテキスト)
        /// </summary>
        /// <param name="control"></param>
        public void InitContextPanel(PartsSearchPointCreatePanel control)
        {
            this.SuspendLayout();
            this.KindsOfPoint = control.KindsOfPoint;
            // 22 logical pixels are converted to device pixels, so the compact panel keeps its
            // size at any DPI.
            this.Height = ValleLia.Application.DpiHelper.ToDevice(22);
            this.ResumeLayout(false);
            // Assigned after the value copy, so if that copy changes the index, the handler takes
            // the RepeatTemp branch rather than writing back to the main panel.
            this.contextRibbon = control;
        }

        /// <summary>
        /// 種類変更イベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxWithHeadlineKinds_SelectedIndexChanged(object sender, EventArgs e)
        {
            // On a context copy the value is pushed to the main panel; that change fires the main
            // panel's handler, whose contextRibbon is null, so RepeatTemp runs once from there.
            if (this.contextRibbon != null)
            {
                this.contextRibbon.KindsOfPoint = this.KindsOfPoint;
            }
            else
            {
                CommandOperation.RepeatTemp();
            }
            GC.KeepAlive(this);
        }
        #endregion
	}
}
