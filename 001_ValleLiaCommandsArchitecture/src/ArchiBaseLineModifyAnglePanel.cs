/*
 * An editing-options panel with parallel and trimming check boxes, loaded from named Parameters
 * keys by AcquireParameters and saved back by UpdateParameters. InitContextPanel binds a second
 * instance to an original: the second instance copies the original's values, and afterwards its
 * changes are pushed to the original instead of raising RadioChanged. Only an unbound panel raises
 * RadioChanged. In multiple mode the parallel option is forced off and is not saved.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 通り芯図形角度変更コマンドパネルクラス
	/// </summary>
	public partial class ArchiBaseLineModifyAnglePanel : UserControl
		, ICommandChildPanel
	{
		//================================================================================
		// 変数
		//================================================================================
		private ArchiBaseLineModifyAnglePanel	contextRibbon;
		/// <summary>
		/// Set only while InitContextPanel copies values; the parallel handler checks it so the
		/// copy is not forwarded.
		/// </summary>
		private bool			skipEvent;
		private string			cmdType;
		private bool			multipleMode;

		//================================================================================
		// イベント
		//================================================================================
		// 状態が変更されたとき
		public event EventHandler RadioChanged;

		
		//================================================================================
		// コンストラクタ
		//================================================================================
		public ArchiBaseLineModifyAnglePanel(string cmdType, bool multipleMode)
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			this.Text = "Editing method";
			this.cmdType		= cmdType;
			this.multipleMode	= multipleMode;
		}

		public bool IsParallel
		{
			get { return parallelCheckBox.Checked; }
			set { parallelCheckBox.Checked = value; }
		}

		public bool IsTrimming
		{
			// Reads false whenever the check box is hidden, even if it is checked; the setter
			// writes Checked regardless of visibility.
			get { return (trimmingCheckBox.Visible && trimmingCheckBox.Checked); }
			set { trimmingCheckBox.Checked = value; }
		}

		public void InitContextPanel(ArchiBaseLineModifyAnglePanel control)
		{
			this.skipEvent		= true;
			this.IsParallel	= control.IsParallel;
			this.IsTrimming	= control.IsTrimming;
			this.skipEvent		= false;

			// A fixed height of 44 converted through DpiHelper.ToDevice for the current DPI.
			this.Height = DpiHelper.ToDevice(44);
			// The binding is stored after the copy, so the copy itself pushes nothing back to the
			// original.
			this.contextRibbon	= control;
		}

		//================================================================================
		// パラメータ指定
		//================================================================================
		public virtual void AcquireParameters()
		{
			// 複数選択モードの場合は平行にしない
			if (this.multipleMode)
			{
				// Multiple mode ignores the stored value and forces parallel off.
				this.IsParallel = false;
			}
			else
			{
				// パラメータから値を取得
				string		key		= "CmdPanel.Architecture.ArchiBaseLineModifyAnglePanel.IsParallel";
				// false is passed as the default for the stored setting.
				this.IsParallel	= Parameters.GetBoolean(key, false);
			}
			
			string		key2	= "CmdPanel.Architecture.ArchiBaseLineModifyAnglePanel.IsTrimming";
			this.IsTrimming	= Parameters.GetBoolean(key2, false);
		}

		//================================================================================
		// パラメータ指定
		//================================================================================
		public virtual void UpdateParameters()
		{
			// パラメータに値を設定
			if (!this.multipleMode)
			{
				// Parallel is written only outside multiple mode, so the forced false is never
				// saved.
				string		key		= "CmdPanel.Architecture.ArchiBaseLineModifyAnglePanel.IsParallel";
				Parameters.set_Boolean(key, this.IsParallel);
			}

			string		key2	= "CmdPanel.Architecture.ArchiBaseLineModifyAnglePanel.IsTrimming";
			Parameters.set_Boolean(key2, this.IsTrimming);
		}

		//================================================================================
		// イベントハンドラ
		//================================================================================
		private void ParallelCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (this.skipEvent)
				return;

			if (this.contextRibbon != null)
			{
				// A bound panel mirrors its value onto the original and returns here, so
				// RadioChanged fires only from an unbound panel.
				this.contextRibbon.IsParallel = this.IsParallel;
				return;
			}

			if (RadioChanged != null)
			{
				RadioChanged(sender, e);
			}
		}

		//================================================================================
		// イベントハンドラ
		//================================================================================
		private void TrimmingCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (this.contextRibbon != null)
			{
				this.contextRibbon.IsTrimming = this.IsTrimming;
				return;
			}

			if (RadioChanged != null)
			{
				RadioChanged(sender, e);
			}
		}
	}
}
