/*
 * A panel with a drop-down of six point-mark shapes; its selected index is exposed as KindsOfPoint
 * and read by the point command. The index is saved to and restored from Parameters under one key,
 * with 0 as the default. A copy made for the context form is linked back to the original through
 * contextRibbon. Changes made in the copy are pushed to the original, while changes made in the
 * original call CommandOperation.RepeatTemp.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;

namespace ValleLia.Commands.General
{
    // 図形要素作成時の構造パネル
    public class PointCreatePanel : UserControl, ICommandChildPanel
    {
        #region コンポーネント
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineKinds;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxW;
        private ValleLia.Forms.Controls.SplitContainer splitContainer1;
        private PictureBox pictureBox1;
        // 必須のデザイナ変数
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Null in the command's own panel; set only on a context-form copy by InitContextPanel,
        /// and points back to the original.
        /// </summary>
        private PointCreatePanel contextRibbon;
        #endregion

        // コンストラクタ
        public PointCreatePanel()
        {
            try
            {
                // デザイナのサポートに必要
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                // Textプロパティ設定
                Text = "作図方法";
                // These items follow the index order that PointCreate's switch maps to mark types,
                // so reordering them changes which mark is drawn.
                string name;
                name = "ドット";
                comboBoxWithHeadlineKinds.Items.Add(name);
                name = "丸";
                comboBoxWithHeadlineKinds.Items.Add(name);
                name = "矩形";
                comboBoxWithHeadlineKinds.Items.Add(name);
                name = "クロス";
                comboBoxWithHeadlineKinds.Items.Add(name);
                name = "十字";
                comboBoxWithHeadlineKinds.Items.Add(name);
                name = "丸・十字";
                this.comboBoxWithHeadlineKinds.Items.Add(name);

                // Starting at index 0 keeps KindsOfPoint within 0 to 5 from the first read.
                comboBoxWithHeadlineKinds.SelectedIndex = 0;

                GC.KeepAlive(this);
            }
            catch
            {
                // If construction fails, the partly built control is disposed before the exception
                // is rethrown.
                Dispose(true);
                throw;
            }
        }

        // 使用されているリソースに後処理を実行します。
        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }

        #region Windows フォーム デザイナで生成されたコード
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PointCreatePanel));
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
            // PointCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.comboBoxWithHeadlineKinds);
            this.Name = "PointCreatePanel";
            this.ResumeLayout(false);

        }
        #endregion

        #region パブリック プロパティ
        /// <summary>
        /// This is the combo box's selected index itself; with six items, valid values run from 0
        /// to 5.
        /// </summary>
        public int KindsOfPoint
        {
            get
            {
                int result = comboBoxWithHeadlineKinds.SelectedIndex;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                comboBoxWithHeadlineKinds.SelectedIndex = value;
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region 構造のパラメータ値を取得・設定 パブリック メソッド
        public virtual void AcquireParameters()
        {
            String key = "CmdPanel.General.PointCreatePanel.KindsOfPoint";
            // Falls back to 0, the first shape, when no value is stored.
            this.KindsOfPoint = Parameters.GetInt32(key, 0);
            GC.KeepAlive(this);
        }

        public virtual void UpdateParameters()
        {
            String key = "CmdPanel.General.PointCreatePanel.KindsOfPoint";
            Parameters.set_Int32(key, this.KindsOfPoint);
            GC.KeepAlive(this);
        }
        #endregion

        #region 編集状態バー用パネルの初期化　パブリック メソッド
        /// <summary>
        /// Called on a freshly made panel: it copies the original's value, then keeps a reference
        /// to the original so its own later changes flow back.
        /// </summary>
        public void InitContextPanel(PointCreatePanel control)
        {
            KindsOfPoint = control.KindsOfPoint;
            // パネルサイズ設定
            SuspendLayout();
            //? HACK: パネルの高さが変化しないため、ここで再設定
            this.Height = DpiHelper.ToDevice(22); //一応
            ResumeLayout(false);
            this.contextRibbon = control;
        }
        #endregion

        #region プライベート メソッド
        // 値が変更された(Selectedイベント)
        private void comboBoxWithHeadlineKinds_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The copy forwards the new value to the original instead of refreshing anything
            // itself.
            if (this.contextRibbon != null)
            {
                this.contextRibbon.KindsOfPoint = KindsOfPoint;
            }
            else
            {
                ValleLia.Application.CommandOperation.RepeatTemp();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Dispose an instance of PointCreatePanel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The finally block makes sure base disposal still runs even if disposing the
                    // components throws.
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
        #endregion
    }
}
