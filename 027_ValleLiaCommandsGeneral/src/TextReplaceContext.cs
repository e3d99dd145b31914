/*
 * A user control that serves as the context-menu panel of TextReplace, with search, replace and
 * replace-all buttons. Each click is forwarded to the matching handler of the TextReplace instance
 * given to the constructor, so the context menu acts exactly like the replace panel's buttons. The
 * constructor builds the controls, applies the default DPI font and stores the command; if that
 * fails it disposes itself and rethrows.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Forms.Controls;
using SpreadsheetGear;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 文字置換処理のコンテキストを提供します。
    /// </summary>
    public class TextReplaceContext : System.Windows.Forms.UserControl
    {
        #region フィールド

        private ValleLia.Forms.Controls.FlatButton buttonSearch;
        private ValleLia.Forms.Controls.FlatButton buttonAllReplace;
        private ValleLia.Forms.Controls.FlatButton buttonReplace;
        private System.ComponentModel.Container components;
        
        // 編集する文字置換ツール。
        private TextReplace textReplace;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// クラス TextReplaceContext の新しいインスタンスを初期化します。
        /// </summary>
        public TextReplaceContext(TextReplace textReplace)
        {
            // If InitializeComponent or the font setup throws, base.Dispose(true) releases what
            // was already created before the exception is rethrown to the caller.
            try
            {
                // 定数を初期化してコントロールの着色などを行います。
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                // 文字置換を行うツールを記憶します。
                this.textReplace = textReplace;
        }
            catch
            {
                // 初期化に失敗したなら、クラスを削除して例外を返します。
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Text, size and position come from the resources keyed by each control's name, so the
        /// names set here must match those keys.
        /// </summary>
        private void InitializeComponent()
        {
            // コンポーネントを初期化します。
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextReplaceContext));
            this.buttonSearch = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAllReplace = new ValleLia.Forms.Controls.FlatButton();
            this.buttonReplace = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // buttonSearch
            // 
            resources.ApplyResources(this.buttonSearch, "buttonSearch");
            this.buttonSearch.FlatStyle = false;
            this.buttonSearch.Name = "buttonSearch";
            this.buttonSearch.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.NEAR;
            this.buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
            // 
            // buttonAllReplace
            // 
            resources.ApplyResources(this.buttonAllReplace, "buttonAllReplace");
            this.buttonAllReplace.FlatStyle = false;
            this.buttonAllReplace.Name = "buttonAllReplace";
            this.buttonAllReplace.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.NEAR;
            this.buttonAllReplace.Click += new System.EventHandler(this.buttonAllReplace_Click);
            // 
            // buttonReplace
            // 
            resources.ApplyResources(this.buttonReplace, "buttonReplace");
            this.buttonReplace.FlatStyle = false;
            this.buttonReplace.Name = "buttonReplace";
            this.buttonReplace.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.NEAR;
            this.buttonReplace.Click += new System.EventHandler(this.buttonReplace_Click);
            // 
            // TextReplaceContext
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonSearch);
            this.Controls.Add(this.buttonAllReplace);
            this.Controls.Add(this.buttonReplace);
            this.Name = "TextReplaceContext";
            this.ResumeLayout(false);
        }

        #region コンポーネント

        /// <summary>
        /// コンテナを展開して、コントロールを削除して、コンテナだけにします。
        /// </summary>
        private void DisposeComponents()
        {
            // コントロールが存在するならば削除して、コンテナだけにします。
            if (this.components != null) {
                // Disposes the component container only when one exists.
                this.components.Dispose();
            }
            GC.KeepAlive(this);
        }

        private void buttonReplace_Click(object sender, EventArgs e)
        {
            // Forwards the click unchanged, so the command's handler sees this control's button as
            // sender.
            textReplace.OnReplaceButton_Clicked(sender, e);
            GC.KeepAlive(this);
        }

        private void buttonAllReplace_Click(object sender, EventArgs e)
        {
            textReplace.OnReplaceAllButton_Clicked(sender, e);
            GC.KeepAlive(this);
        }

        private void buttonSearch_Click(object sender, EventArgs e)
        {
            textReplace.OnSearchButton_Clicked(sender, e);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// このクラスが使用している全てのリソースを開放します。
        /// </summary>
        /// <param name="disposing">リソースを開放する時は true。シャット ダウン時は false。</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The finally block makes sure base.Dispose runs even if disposing the components
            // throws.
            try
            {
                // リソースが解放されたならば、クラスを開放します。
                if (disposing) DisposeComponents();
            }
            finally
            {
                // コンテナを開放します。
                base.Dispose(disposing);
            }
        }

        #endregion
        #endregion
    }
}
