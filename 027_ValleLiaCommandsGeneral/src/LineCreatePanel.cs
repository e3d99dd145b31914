/*
 * Hosts the continuous-drawing check box that LineCreate reads through Continuous. The value is
 * loaded from and saved to the parameter key "CmdPanel.General.LineCreatePanel.Continuous". A copy
 * shown in the context form is tied to the main panel by InitContextPanel, so ticking the copy's
 * box also updates the main panel.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 作図方法を設定するパネル制御クラス
	/// </summary>
	public class LineCreatePanel : UserControl,ICommandChildPanel
	{
		/// <summary>
		/// 連続作図する操作を⾏うコントロールを表すオブジェクト
		/// </summary>
		private CheckBox checkBoxContinuous;

		/// <summary>
		/// 要素の集合単位を定義するコンテナ変数宣言
		/// </summary>
		private Container components;

		/// <summary>
		/// ｺﾝﾃｷｽﾄﾌｫｰﾑのリボンに表示するパネルを表すオブジェクト
		/// </summary>
		private LineCreatePanel contextRibbon;

		/// <summary>
		/// 作図方法を設定するパネル制御クラスを初期化します
		/// </summary>
		public LineCreatePanel()
		{
			// If InitializeComponent or the font setup throws, _canReturn stays false and the
			// finally block disposes the half-built control while the exception propagates.
			bool _canReturn = false;
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				Text = "作図方法";

				_canReturn = true;

			}
			finally
			{
				if (!_canReturn)
				{
					base.Dispose(true);
				}
			}

		}


		/// <summary>
		/// 破棄処理を行います
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// The components container is disposed before the base control, and the finally block
			// makes the base disposal run even if that throws.
			if(disposing)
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


		/// <summary>
		/// オブジェクトを破棄する処理を行います
		/// </summary>
		private void DisposeComponents()
		{
			Container container = components;
			if (container != null)
			{
				container.Dispose();
			}

			GC.KeepAlive(this);
		}


		/// <summary>
		/// パネルコントロールの描画で使用する各コントロールの格納場所である
		/// components を作成し、各コントロールの初期化を行います
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LineCreatePanel));
			this.checkBoxContinuous = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			//
			// checkBoxContinuous
			//
			resources.ApplyResources(this.checkBoxContinuous, "checkBoxContinuous");
			this.checkBoxContinuous.Name = "checkBoxContinuous";
			this.checkBoxContinuous.UseVisualStyleBackColor = true;
			this.checkBoxContinuous.CheckedChanged += new System.EventHandler(this.checkBoxContinuous_CheckedChanged);
			//
			// LineCreatePanel
			//
			resources.ApplyResources(this, "$this");
			this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxContinuous);
			this.Name = "LineCreatePanel";
			this.ResumeLayout(false);
		}


		/// <summary>
		/// 連続作図するかを取得・設定します
		/// </summary>
		public bool Continuous{get{bool result = checkBoxContinuous.Checked;GC.KeepAlive(this);
return result;}set{checkBoxContinuous.Checked = value;GC.KeepAlive(this);}
}

		/// <summary>
		/// 保存されたパラメータからコントロールの値を取得する処理を行います
		/// </summary>
		public virtual void AcquireParameters()
		{
			string key = "CmdPanel.General.LineCreatePanel.Continuous";
			// If nothing has been saved, continuous drawing starts unticked.
			checkBoxContinuous.Checked = Parameters.GetBoolean(key, false);
			GC.KeepAlive(this);
		}
		
		/// <summary>
		///　コントロールのプロパティ情報を更新する処理を行います。<br />
		///　ダイアログ上のコントロールの選択値をパラメータに格納します　
		/// </summary>
		public virtual void UpdateParameters()
		{
			string key;
			CheckBox box = checkBoxContinuous;
			key = "CmdPanel.General.LineCreatePanel.Continuous";
			Parameters.set_Boolean(key, box.Checked);
			GC.KeepAlive(this);
		}       
		/// <summary>
		/// ｺﾝﾃｷｽﾄﾌｫｰﾑのリボンに表示するパネルを初期化する処理を行います
		/// </summary>
		/// <param name="control">初期化するパネルのコントロールを表すオブジェクト</param>
		public void InitContextPanel(LineCreatePanel control)
		{
			SuspendLayout();

			// Continuous is set before contextRibbon is stored, so the CheckedChanged event raised
			// by this copy does not write back to the source panel.
			Continuous = control.Continuous;
			Height = DpiHelper.ToDevice(22);

			ResumeLayout(false);
			contextRibbon = control;
		}

		/// <summary>
		/// 連続作図の操作チェックボックスの値を
		/// ｺﾝﾃｷｽﾄﾌｫｰﾑのリボンに表示するパネルのオブジェクトに格納する処理を行います
		/// </summary>
		/// <param name="sender">元になるオブジェクトです</param>
		/// <param name="e">発生したイベントです</param>
		private void checkBoxContinuous_CheckedChanged(object sender, EventArgs e)
		{
			// The copy pushes its value to the panel it was built from; on a panel without
			// InitContextPanel, contextRibbon stays null and nothing is forwarded.
			if (contextRibbon != null)
			{
				contextRibbon.Continuous = Continuous;
			}
			GC.KeepAlive(this);
		}		
	}
}
