/*
 * Provides the option panel for the length command: a parallel checkbox and a trimming checkbox
 * whose changes raise RadioChanged for the owning command. InitContextPanel links a copy shown in
 * the context form to the command's panel, after which the copy pushes its checkbox changes to
 * that panel, whose own handlers raise the event. AcquireParameters and UpdateParameters load and
 * save both options. In multiple mode, however, parallel is reset to off and never saved.
 */
using ValleLia.Commands;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using static ValleLia.Application;

namespace ValleLia.Commands.Architecture
{
	/// <summary>基線長さ修正コマンドのパネル</summary>
	public class ArchiBaseLineModifyLengthPanel : UserControl, ICommandChildPanel
	{
		#region プロパティ

		/// <summary>コマンドパネル（コンテキストメニュー用）</summary>
		private ArchiBaseLineModifyLengthPanel contextRibbon = null;

		/// <summary>イベント抑止</summary>
		private bool skipEvent = false;

		/// <summary>コマンド種別</summary>
		private string cmdType;

		/// <summary>複数</summary>
		private bool multipleMode;

		#endregion

		#region デザイナで生成されたコード

		/// <summary>必要なデザイナ変数です。</summary>
		private Container components = null;

		/// <summary>トリミング有スイッチChecked</summary>
		private System.Windows.Forms.CheckBox trimmingCheckBox;
		
		/// <summary>平行スイッチChecked</summary>
		private System.Windows.Forms.CheckBox parallelCheckBox;

		/// <summary>デザイナ サポートに必要なメソッドです。</summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ArchiBaseLineModifyLengthPanel));
			this.trimmingCheckBox = new System.Windows.Forms.CheckBox();
			this.parallelCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// trimmingCheckBox
			// 
			resources.ApplyResources(this.trimmingCheckBox, "trimmingCheckBox");
			this.trimmingCheckBox.Name = "trimmingCheckBox";
			this.trimmingCheckBox.UseVisualStyleBackColor = true;
			this.trimmingCheckBox.CheckedChanged += new EventHandler(this.TrimmingCheckBox_CheckedChanged);
			// 
			// parallelCheckBox
			// 
			resources.ApplyResources(this.parallelCheckBox, "parallelCheckBox");
			this.parallelCheckBox.Name = "parallelCheckBox";
			this.parallelCheckBox.UseVisualStyleBackColor = true;
			this.parallelCheckBox.CheckedChanged += new EventHandler(this.ParallelCheckBox_CheckedChanged);
			// 
			// ArchiBaseLineModifyLengthPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.parallelCheckBox);
			this.Controls.Add(this.trimmingCheckBox);
			this.Name = "ArchiBaseLineModifyLengthPanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region イベント

		/// <summary>ラジオボタンの選択変更イベントハンドラ</summary>
		public event EventHandler RadioChanged;

		#endregion

		#region コンストラクタ・デストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ArchiBaseLineModifyLengthPanel(string cmdType, bool multipleMode)
		{
			// If building the controls throws, the finally block disposes the partly built control
			// before the exception leaves the constructor.
			bool success = false;
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				//起動後に「編集方法」文字を表示させる
				this.Text = "Editing method";

				this.cmdType = cmdType;
				this.multipleMode = multipleMode;

				success = true;
			}
			finally
			{
				if (!success)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// クリーンアップ処理
		/// </summary>
		private void DisposeComponent()
		{
			if(components != null) components.Dispose();
		}
		#endregion

		#region パブリックプロパティ

		/// <summary>平行有無</summary>
		public bool IsParallel
		{
			get
			{
				bool result = this.parallelCheckBox.Checked;
				return result;
			}
			set
			{
				this.parallelCheckBox.Checked = value;
			}
		}

		/// <summary>トリミング有無</summary>
		public bool IsTrimming
		{
			get
			{
				// Trimming counts only while its checkbox is visible, so a hidden checkbox reports
				// false whatever its checked state.
				bool result = (this.trimmingCheckBox.Visible && this.trimmingCheckBox.Checked);
				return result;
			}
			set
			{
				this.trimmingCheckBox.Checked = value;
			}
		}

		#endregion

		#region パブリックメソッド

		/// <summary>コンテキストフォーム表示イベント用の設定メソッドを喚起する</summary>
		/// <param name="control">コマンドパネル</param>
		public void InitContextPanel(ArchiBaseLineModifyLengthPanel control)
		{
			// skipEvent keeps ParallelCheckBox_CheckedChanged silent while the copied value is
			// set. contextRibbon is still null at this point, so without skipEvent the copy would
			// raise its own RadioChanged.
			this.skipEvent = true;
			this.IsParallel = control.IsParallel;
			this.IsTrimming = control.IsTrimming;
			this.skipEvent = false;
			this.Height = DpiHelper.ToDevice(44);
			// Linking comes last. From here on, checkbox changes in this copy are forwarded to the
			// command's panel instead of raising RadioChanged here.
			this.contextRibbon = control;
		}

		#endregion

		#region プロテクトメソッド

		/// <summary>パラメータ取得</summary>
		public virtual void AcquireParameters()
		{
			//平行有無
			if (this.multipleMode)
			{
				//非アクティブに初期化
				this.IsParallel = false;				
			}
			else
			{
				// Only in single mode is the stored parallel value loaded, with false passed as
				// the default.
				string name = "CmdPanel.Architecture.ArchiBaseLineModifyLengthPanel.IsParallel";
				this.IsParallel = Parameters.GetBoolean(name, false);
			}
			string name2 = "CmdPanel.Architecture.ArchiBaseLineModifyLengthPanel.IsTrimming";
			this.IsTrimming = Parameters.GetBoolean(name2, false);
		}

		/// <summary>パラメータ更新</summary>
		public virtual void UpdateParameters()
		{
			//平行有無
			if (!this.multipleMode)
			{
				// Parallel is saved only in single mode, so a multiple-mode session never
				// overwrites the stored choice.
				string name = "CmdPanel.Architecture.ArchiBaseLineModifyLengthPanel.IsParallel";
				Parameters.set_Boolean(name, this.IsParallel);
			}
			string name2 = "CmdPanel.Architecture.ArchiBaseLineModifyLengthPanel.IsTrimming";
			// This saves IsTrimming, which reads false while the checkbox is hidden.
			Parameters.set_Boolean(name2, this.IsTrimming);
		}

		#endregion
		#region イベントメソッド

		/// <summary>
		/// トリミング有無チェックボックスの状態変更時のハンドラメソッド
		/// </summary>
		/// <param name="sender">イベントソース オブジェクト</param>
		/// <param name="e">イベントデータ</param>
		private void TrimmingCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// A context copy sets the command panel's checkbox. That fires the command panel's own
			// handler, which raises RadioChanged there.
			if (this.contextRibbon != null)
			{
				this.contextRibbon.IsTrimming = this.IsTrimming;
			}
			else
			{
				if(RadioChanged != null) RadioChanged(sender, e);
			}
		}
		/// <summary>
		/// 平行当否状態変更時のハンドラメソッド
		/// </summary>
		/// <param name="sender">イベントソース オブジェクト</param>
		/// <param name="e">イベントデータ</param>
		private void ParallelCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Changes made by InitContextPanel while copying state are ignored here.
			if (!this.skipEvent)
			{
				if (this.contextRibbon != null)
				{
					this.contextRibbon.IsParallel = this.IsParallel;
				}
				else
				{
					if(RadioChanged != null) RadioChanged(sender, e);
				}
			}
		}
		/// <summary>リソース使用後の削除処理の呼び出し</summary>
		/// <param name="value">マネージデータ有無</param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool value)
		{
			// With true, the designer components are disposed first, and the base disposal still
			// runs if that throws.
			if (value)
			{
				try
				{
					this.DisposeComponent();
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
