/*
 * Small dialog for editing a diffuser aperture ratio as a number from 0 to 1. The ValueChanged
 * handler enables OK only for a value that parses and lies in that range. The FormClosing handler
 * keeps the dialog open if it is closed with OK while the text does not parse. ApertureRatio reads
 * and writes the box as a double.
 */
namespace ValleLia.Drawing
{
	using System;
	using System.ComponentModel;
	using System.Runtime.ExceptionServices;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	using ValleLia.Forms.Controls;

	/// <summary>
	/// 排煙口の編集時ダイアログです。
	/// </summary>
	public class SmokeExhaustAreaDiffuserSelectionCellEditDialog
		: Form
	{
		private ValueBox ratioValueBox;
		private Button cancelButton;
		private Button okButton;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// <see cref="SmokeExhaustAreaDiffuserSelectionCellEditDialog"/> クラスの
		/// インスタンスを初期化します。
		/// </summary>
		public SmokeExhaustAreaDiffuserSelectionCellEditDialog(  )
		{
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont( this );
				// Overrides the FormBorderStyle.None that InitializeComponent assigns.
				this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
				// Starts empty; empty text does not parse as a double, so a ratio has to be
				// entered.
				this.ratioValueBox.Value = "";
			}
			catch
			{
				Dispose( true );
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing )
		{
			if( disposing )
			{
				try
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
			{
				base.Dispose( disposing );
			}
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SmokeExhaustAreaDiffuserSelectionCellEditDialog ) );
			this.ratioValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ratioValueBox
			// 
			resources.ApplyResources( this.ratioValueBox, "ratioValueBox" );
			this.ratioValueBox.Name = "ratioValueBox";
			this.ratioValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.ratioValueBox.ValueChanged += new System.EventHandler( this.RatioValueBox_ValueChanged );
			// 
			// cancelButton
			// 
			resources.ApplyResources( this.cancelButton, "cancelButton" );
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources( this.okButton, "okButton" );
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// SmokeExhaustAreaDiffuserSelectionCellEditDialog
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.ControlBox = false;
			this.Controls.Add( this.cancelButton );
			this.Controls.Add( this.okButton );
			this.Controls.Add( this.ratioValueBox );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SmokeExhaustAreaDiffuserSelectionCellEditDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.SmokeExhaustAreaDiffuserSelectionCellEditDialog_FormClosing );
			this.ResumeLayout( false );

		}

		#endregion
		/// <summary>
		/// 排煙口の開口比を取得または設定します。
		/// </summary>
		public double ApertureRatio
		{
			get
			{
				return this.ratioValueBox.ValueDouble;
			}
			set
			{
				this.ratioValueBox.ValueDouble = value;
			}
		}

		private void SmokeExhaustAreaDiffuserSelectionCellEditDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			double ratio;
			// Only an OK close is checked; a Cancel close goes ahead whatever the text holds.
			if ( DialogResult.OK == DialogResult )
			{
				if ( !double.TryParse( this.ratioValueBox.Value, out ratio ) )
				{
					e.Cancel = true;
				}
			}
		}

		private void RatioValueBox_ValueChanged(object sender, EventArgs e)
		{
			double ratio;
			// The bounds are inclusive: 0, 0.5 and 1 enable OK, while 1.2, -0.1 or text such as
			// "abc" disable it.
			this.okButton.Enabled
				=	double.TryParse( this.ratioValueBox.Value, out ratio )
					&& ratio >= 0.0
					&&  ratio  <= 1.0;
		}
	}
}
