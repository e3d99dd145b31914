/*
 * Edits four numeric inputs, width, height, deflection and tilt angle theta, each exposed as a
 * double property that reads and writes its text box directly. AcquireParameters loads them, plus
 * ArrBasePosition, from stored parameters with defaults, and UpdateParameters saves them back
 * under the same keys. CheckParameters validates the current values and collects messages. Leaving
 * any text box raises ParamChanged with that box as sender, and entering one stores its text in
 * textBak.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// CubeBendCreatePanel の概要の説明です。
	/// </summary>
	public class CubeBendCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
	{
		ValleLia.Forms.Controls.TextBoxWithHeadline textBoxW;
		ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineTheta;
		ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineDeflection;
		System.Windows.Forms.GroupBox groupBox1;
		ValleLia.Forms.Controls.TextBoxWithHeadline textBoxH;
		System.Windows.Forms.GroupBox groupBox3;
		/// <summary> 必要なデザイナ変数です。 </summary>

		private System.ComponentModel.Container components = null;
		private string textBak;
		/// <summary>
		/// Kept only in this field, with no control showing it; it is loaded and saved with the
		/// other parameters.
		/// </summary>
		private int arrBasePosition;

		public CubeBendCreatePanel()
		{
			bool success = false;

			try
			{

				InitializeComponent();

				DpiHelper.SetupDefaultFont( this );

				// 表示テキスト
				Text = "作図方法";


				success = true;

			}
			finally
			{
				if ( ! success )
				{
					// If construction throws, the partly built control is disposed before the
					// exception propagates.
					Dispose( true );
				}
			}
		}

		/// <summary>
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]//add 20141119
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try
				{

				if(components != null)
				{
					components.Dispose();
				}
				GC.KeepAlive( this );	// フィールドからマネージドオブジェクトへの参照が消えてしまうため念のため追加

				}
				finally
				{
					// Placed in finally so the base control is disposed even if disposing
					// components throws.
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose( disposing );
			}
		}


		#region コンポーネント デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。この位置のメソッド内容を変更しないで、
		/// コード エディタで変更すると、コードが破壊されるおそれがあります。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CubeBendCreatePanel));
			this.textBoxW = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithHeadlineTheta = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithHeadlineDeflection = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.textBoxH = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxW
			// 
			resources.ApplyResources(this.textBoxW, "textBoxW");
			this.textBoxW.Name = "textBoxW";
			this.textBoxW.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxW.Leave += new System.EventHandler(this.textBoxW_Leave);
			this.textBoxW.Enter += new System.EventHandler(this.textBoxW_Enter);
			// 
			// textBoxWithHeadlineTheta
			// 
			resources.ApplyResources(this.textBoxWithHeadlineTheta, "textBoxWithHeadlineTheta");
			this.textBoxWithHeadlineTheta.Name = "textBoxWithHeadlineTheta";
			this.textBoxWithHeadlineTheta.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithHeadlineTheta.Leave += new System.EventHandler(this.textBoxWithHeadlineTheta_Leave);
			this.textBoxWithHeadlineTheta.Enter += new System.EventHandler(this.textBoxWithHeadlineTheta_Enter);
			// 
			// textBoxWithHeadlineDeflection
			// 
			resources.ApplyResources(this.textBoxWithHeadlineDeflection, "textBoxWithHeadlineDeflection");
			this.textBoxWithHeadlineDeflection.Name = "textBoxWithHeadlineDeflection";
			this.textBoxWithHeadlineDeflection.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithHeadlineDeflection.Leave += new System.EventHandler(this.textBoxWithHeadlineDeflection_Leave);
			this.textBoxWithHeadlineDeflection.Enter += new System.EventHandler(this.textBoxWithHeadlineDeflection_Enter);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.textBoxH);
			this.groupBox1.Controls.Add(this.textBoxW);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// textBoxH
			// 
			resources.ApplyResources(this.textBoxH, "textBoxH");
			this.textBoxH.Name = "textBoxH";
			this.textBoxH.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxH.Leave += new System.EventHandler(this.textBoxH_Leave);
			this.textBoxH.Enter += new System.EventHandler(this.textBoxH_Enter);
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.textBoxWithHeadlineDeflection);
			this.groupBox3.Controls.Add(this.textBoxWithHeadlineTheta);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// CubeBendCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox1);
			this.Name = "CubeBendCreatePanel";
			this.groupBox1.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		// add start 20151215
		public virtual event EventHandler RadioChanged;

		protected virtual void raise_RadioChanged( object value, EventArgs e)
		{
			// The delegate is copied to a local before the null check, so a handler removed on
			// another thread cannot turn the call into a null invocation.
			EventHandler handler = RadioChanged;

			if( handler != null)
				handler(value, e);
		}

		public virtual event EventHandler ParamChanged;

		protected virtual void raise_ParamChanged(object value, EventArgs e)
		{
			EventHandler handler = ParamChanged;

			if( handler != null)
				handler(value, e);
		}


		// add end 20151215

		#region プロパティ
		public virtual int ProcessType
		{
			// The getter always returns 0 and the setter ignores its value.
			get{ return 0; }
			set{}
		}

		public virtual int ArrBasePosition
		{
			get{ return arrBasePosition; }
			set{ arrBasePosition = value; }
		}

		public double Height
		{
			get { return textBoxH.ValueDouble; }
			set { textBoxH.ValueDouble = value; }
		}

		public double Width
		{
			get { return textBoxW.ValueDouble; }
			set { textBoxW.ValueDouble = value; }
		}

		public double Deflection
		{
			get { return textBoxWithHeadlineDeflection.ValueDouble; }
			set { textBoxWithHeadlineDeflection.ValueDouble=value; }
		}

		public double Theta
		{
			get { return textBoxWithHeadlineTheta.ValueDouble; }
			set { textBoxWithHeadlineTheta.ValueDouble = value; }
		}
		#endregion


		#region パラメータ
		/// <summary>パラメータを取得する</summary>
		public virtual void AcquireParameters()
		{
			string KeyPrefixArrBasePotition = "CmdPanel.General.Figure3DCreatePanel.CubeBend.ArrBasePosition";
			string KeyPrefixWidth = "CmdPanel.General.Figure3DCreatePanel.CubeBend.Width";
			string KeyPrefixHeight = "CmdPanel.General.Figure3DCreatePanel.CubeBend.Height";
			string KeyPrefixDeflection = "CmdPanel.General.Figure3DCreatePanel.CubeBend.Deflection";
			string KeyPrefixTheta = "CmdPanel.General.Figure3DCreatePanel.CubeBend.Theta";

			// Defaults when a key is missing are position 0, width, height and deflection 1000,
			// and theta 90; these defaults pass CheckParameters.
			ArrBasePosition = Parameters.GetInt32( KeyPrefixArrBasePotition , 0 );
			Width = Parameters.GetDouble( KeyPrefixWidth, 1000  );
			Height = Parameters.GetDouble( KeyPrefixHeight, 1000 );
			Deflection = Parameters.GetDouble( KeyPrefixDeflection, 1000 );
			Theta = Parameters.GetDouble( KeyPrefixTheta , (double)90.0);
		}

		/// <summary>パラメータを修正する</summary>
		public virtual void UpdateParameters()
		{
			string KeyPrefixArrBasePotition = "CmdPanel.General.Figure3DCreatePanel.CubeBend.ArrBasePosition";
			string KeyPrefixWidth = "CmdPanel.General.Figure3DCreatePanel.CubeBend.Width";
			string KeyPrefixHeight = "CmdPanel.General.Figure3DCreatePanel.CubeBend.Height";
			string KeyPrefixDeflection = "CmdPanel.General.Figure3DCreatePanel.CubeBend.Deflection";
			string KeyPrefixTheta = "CmdPanel.General.Figure3DCreatePanel.CubeBend.Theta";

			Parameters.set_Int32( KeyPrefixArrBasePotition, ArrBasePosition);
			Parameters.set_Double( KeyPrefixWidth, Width);
			Parameters.set_Double( KeyPrefixHeight, Height);
			Parameters.set_Double( KeyPrefixDeflection, Deflection);
			Parameters.set_Double( KeyPrefixTheta, Theta);
		}

		/// <summary>設定したパラメータをチェックする（エラーの場合はメッセージとfalse）</summary>
		public virtual bool CheckParameters( StringCollection errs )
		{
			// Every check runs even after a failure, so all problems are reported together; errs
			// may be null, in which case only the result is returned.
			bool ret = true;

			// Values below 0.01 are rejected, so a tiny positive value such as 0.005 fails as well
			// as zero and negatives.
			if( 0.01 > Width )
			{
				ret = false;
				if( errs != null )
				{
					errs.Add( "横に0以下の数値は指定できません" );
				}
			}

			if( 0.01 > Height )
			{
				ret = false;
				if( errs != null )
				{
					errs.Add( "縦に0以下の数値は指定できません" );
				}
			}

			if( 0.01 > Deflection )
			{
				ret = false;
				if( errs != null )
				{
					errs.Add( "偏差に0以下の数値は指定できません" );
				}
			}

			// Deflection must be at least half the width: with width 1000, a deflection of 499
			// fails and 500 passes.
			if( Width * 0.5 > Deflection )
			{
				ret = false;
				if( errs != null )
				{
					errs.Add( "横と偏差の関係は、偏差が横の半分以上である必要があります" );
				}
			}

			// Theta is accepted from 0 to 360 inclusive.
			if( 360 < Theta )
			{
				ret = false;
				if( errs != null )
				{
					errs.Add( "傾き角度に360より大きい数値は指定できません" );
				}
			}

			if( Theta < 0.0 )
			{
				ret = false;
				if( errs != null )
				{
					errs.Add( "傾き角度に0未満の数値は指定できません" );
				}
			}

			GC.KeepAlive( this );

			return ret;
		}


		#endregion


		#region IMoveFocusByEnterKey メンバ

		public virtual void MoveFocusByEnterKey( MoveFocusByEnterKeyGroupList list )
		{
			// Enter-key focus order covers height, width and deflection, all in group 0; theta is
			// not in the list.
			list.Add( textBoxH, 0 );
			list.Add( textBoxW, 0 );
			list.Add( textBoxWithHeadlineDeflection, 0 );
		}

		#endregion

		#region フォーカス移動
		private void textBoxH_Enter( object sender, EventArgs e )
		{
			// Each Enter handler records its box's text in textBak, overwriting the value left by
			// the previously entered box.
			textBak = textBoxH.Text;
			GC.KeepAlive( this );
		}

		private void textBoxH_Leave( object sender, EventArgs e )
		{
			// Leaving raises ParamChanged whether or not the text changed, with the text box
			// rather than the panel as sender.
			raise_ParamChanged( textBoxH, e );
		}

		private void textBoxW_Enter(object sender, System.EventArgs e)
		{
			textBak = textBoxW.Text;
			GC.KeepAlive( this );
		}

		private void textBoxW_Leave(object sender, System.EventArgs e)
		{
			raise_ParamChanged(textBoxW, e);
		}

		private void textBoxWithHeadlineDeflection_Enter(object sender, System.EventArgs e)
		{
			textBak = textBoxWithHeadlineDeflection.Text;
			GC.KeepAlive( this );
		}

		private void textBoxWithHeadlineDeflection_Leave(object sender, System.EventArgs e)
		{
			raise_ParamChanged(textBoxWithHeadlineDeflection, e);
		}

		private void textBoxWithHeadlineTheta_Enter(object sender, System.EventArgs e)
		{
			textBak = textBoxWithHeadlineTheta.Text;
			GC.KeepAlive( this );
		}

		private void textBoxWithHeadlineTheta_Leave(object sender, System.EventArgs e)
		{
			raise_ParamChanged(textBoxWithHeadlineTheta, e);
		}

		#endregion
	}
}
