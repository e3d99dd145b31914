/*
 * A small tool-window dialog holds three check boxes that mirror three debug flags in
 * Application.PartsSearchSettings. When shown, it registers itself with Application.FormManager
 * and loads each flag into its box. When closed, it unregisters and writes each box back, so
 * changes take effect only on close. Escape also closes it, and disposal releases the designer
 * container before the base form.
 */
namespace ValleLia.Drawing
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Application = ValleLia.Application;
    #endregion

    /// <summary>
    /// デバッグ用検索設定のデバッグダイアログ
    /// </summary>
    public class PartsSearchSettingsDebugDlg : Form
    {
        #region プライベートフィールドの宣言
        private CheckBox checkBoxDebugAllProperty;
        private CheckBox checkBoxDebugOpacityEntity;
        private CheckBox checkBoxDebugCompareForIfcEngine;
        private System.ComponentModel.Container components;
        #endregion

        /// <summary>
        /// PartsSearchSettingsDebugDlgクラスのコンストラクタ
        /// </summary>
        public PartsSearchSettingsDebugDlg()
        {
            // This flag stays false if InitializeComponent or SetupDefaultFont throws, so the
            // finally block disposes the partly built form before the exception reaches the
            // caller, which never gets a reference to dispose it.
            bool succeeded = false;

            try
            {
                this.InitializeComponent();

                // This runs after InitializeComponent because the font setup needs the form and
                // its controls to exist.
                Application.DpiHelper.SetupDefaultFont(this);

                succeeded = true;
            }
            finally
            {
                if (succeeded == false)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Disposeが明示的に呼ばれたとき
        /// </summary>
        private void Release()
        {
            this.components?.Dispose();

            GC.KeepAlive(this);
        }

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSearchSettingsDebugDlg));
            this.checkBoxDebugOpacityEntity = new CheckBox();
            this.checkBoxDebugAllProperty = new CheckBox();
            this.checkBoxDebugCompareForIfcEngine = new CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxDebugOpacityEntity
            // 
            resources.ApplyResources(this.checkBoxDebugOpacityEntity, "checkBoxDebugOpacityEntity");
            this.checkBoxDebugOpacityEntity.Name = "checkBoxDebugOpacityEntity";
            this.checkBoxDebugOpacityEntity.UseVisualStyleBackColor = true;
            // 
            // checkBoxDebugAllProperty
            // 
            resources.ApplyResources(this.checkBoxDebugAllProperty, "checkBoxDebugAllProperty");
            this.checkBoxDebugAllProperty.Name = "checkBoxDebugAllProperty";
            this.checkBoxDebugAllProperty.UseVisualStyleBackColor = true;
            // 
            // checkBoxDebugCompareForIfcEngine
            // 
            resources.ApplyResources(this.checkBoxDebugCompareForIfcEngine, "checkBoxDebugCompareForIfcEngine");
            this.checkBoxDebugCompareForIfcEngine.Name = "checkBoxDebugCompareForIfcEngine";
            this.checkBoxDebugCompareForIfcEngine.UseVisualStyleBackColor = true;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.checkBoxDebugCompareForIfcEngine);
            this.Controls.Add(this.checkBoxDebugAllProperty);
            this.Controls.Add(this.checkBoxDebugOpacityEntity);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartsSearchSettingsDebugDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// ダイアログ表示時の処理.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Registration happens on show and is undone in OnClosed, so the form is in the
            // manager's list only while it is open.
            Application.FormManager.AddDropDown(this);

            bool enableOpacity = Application.PartsSearchSettings.DebugOpacityEntity;
            this.checkBoxDebugOpacityEntity.Checked = enableOpacity;

            // The setting DebugAllKeyword is shown in the box named checkBoxDebugAllProperty.
            bool allProperty = Application.PartsSearchSettings.DebugAllKeyword;
            this.checkBoxDebugAllProperty.Checked = allProperty;

            bool compare = Application.PartsSearchSettings.DebugCompareForIfcEngine;
            this.checkBoxDebugCompareForIfcEngine.Checked = compare;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ダイアログを閉じた時の処理.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // 自分を常駐リストから外す.
            Application.FormManager.Remove(this);

            // The boxes are written back even if the user changed nothing, so closing always
            // overwrites all three settings with the boxes' states.
            bool enableOpacity = this.checkBoxDebugOpacityEntity.Checked;
            Application.PartsSearchSettings.DebugOpacityEntity = enableOpacity;

            bool allProperty = this.checkBoxDebugAllProperty.Checked;
            Application.PartsSearchSettings.DebugAllKeyword = allProperty;

            bool compare = this.checkBoxDebugCompareForIfcEngine.Checked;
            Application.PartsSearchSettings.DebugCompareForIfcEngine = compare;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ダイアログのプロセスキーを処理
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning true marks Escape as handled, so no other control or handler processes it.
            if (keyData == Keys.Escape)
            {
                // ESCキーが押されたので閉じる.
                this.Close();
                return true;
            }

            // Only Escape is handled here; every other key goes to the base ProcessCmdKey.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Release runs inside try so that base.Dispose(true) still runs if disposing the
                // components container throws.
                try
                {
                    this.Release();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path, Release is skipped and the managed components container
                // is not touched.
                base.Dispose(false);
            }
        }
    }
}
