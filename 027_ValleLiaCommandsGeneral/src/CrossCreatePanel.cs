/*
 * Holds the cross length in an editable combo box whose drop-down lists earlier lengths, kept in
 * histories by last use and shown largest first. The command reads Length and calls AddHistory
 * after a successful placement, while AcquireParameters and UpdateParameters load and save the
 * length and up to ten history entries. A second instance made for the context form is linked to
 * the command's panel through InitContextPanel, so edits there are copied back; edits in the
 * command's own panel call CommandOperation.RepeatTemp instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// CrossCreatePanel の概要の説明です。
	/// </summary>
	public class CrossCreatePanel : System.Windows.Forms.UserControl , ICommandChildPanel
	{
		ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineLength;
		/// <summary> 必要なデザイナ変数です。 </summary>
		private System.ComponentModel.Container components;
		private List<double> histories;
		/// <summary>
		/// Set only on a context-form instance; points at the command's panel it mirrors.
		/// </summary>
		CrossCreatePanel contextRibbon;

		public CrossCreatePanel()
		{
			bool success = false;

			try
			{

				InitializeComponent();

				DpiHelper.SetupDefaultFont( this );

				// 表示テキスト
				Text = "作図方法";

				histories = new System.Collections.Generic.List<double>();


				success = true;

			}
			finally
			{
				// If construction throws, the partly built control is disposed before the
				// exception propagates.
				if ( ! success )
				{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CrossCreatePanel));
			this.comboBoxWithHeadlineLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.SuspendLayout();
			// 
			// comboBoxWithHeadlineLength
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineLength, "comboBoxWithHeadlineLength");
			this.comboBoxWithHeadlineLength.Name = "comboBoxWithHeadlineLength";
			this.comboBoxWithHeadlineLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxWithHeadlineLength.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineLength_TextChanged);
			// 
			// CrossCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBoxWithHeadlineLength);
			this.Name = "CrossCreatePanel";
			this.ResumeLayout(false);

		}
		#endregion



		public double Length
		{
			get { return comboBoxWithHeadlineLength.ValueDouble; }
			set
			{
				// Setting the length also records it in the history.
				AddHistory( value );
				comboBoxWithHeadlineLength.ValueDouble = value;
				GC.KeepAlive( this );// デストラクタスレッドとの排他制御のため追加
			}
		}

		public void AddHistory( double height )
		{
			// Removing and re-adding moves an existing value to the end, so histories has no
			// duplicates and is ordered by last use; for example, [100, 200, 400] plus 200 becomes
			// [100, 400, 200], shown as 400, 200, 100.
			if( histories.Contains( height ) )
			{
				histories.Remove( height );
			}
			histories.Add( height );

			// The current value is saved here and restored after the item list is rebuilt.
			double currentValue = comboBoxWithHeadlineLength.ValueDouble;

			comboBoxWithHeadlineLength.Items.Clear();
			List<double> list = new System.Collections.Generic.List<double>();
			list.AddRange( histories );
			list.Sort();
			list.Reverse();
			foreach( double value in list )
			{
				comboBoxWithHeadlineLength.Items.Add( value );
			}

			comboBoxWithHeadlineLength.ValueDouble = currentValue;

			GC.KeepAlive( this );// デストラクタスレッドとの排他制御のため追加
		}

		#region パラメータ
		/// <summary>パラメータを取得する</summary>
		public virtual void AcquireParameters()
		{
			string KeyPrefixLength = "CmdPanel.General.CrossCreatePanel.Length";

			// The main key, default 300, goes through the Length setter and so into the history as
			// well.
			Length = Parameters.GetDouble( KeyPrefixLength, 300 );
			int i = 0;
			// History keys are the main key with a suffix from 0 to 9; missing ones are skipped.
			do
			{
				string key = KeyPrefixLength;
				if( Parameters.ContainsKey( key + i ) )
				{
					string key2 = KeyPrefixLength;
					AddHistory( Parameters.GetDouble( key2 + i, 0.0 ) );
				}
				++i;
			} while( i < 10 );

			// オートコンプリート マスタを作成
			if( comboBoxWithHeadlineLength.Items.Count == 0 )
			{
				int[] arr = new int[]
				{
					100,
					200,
					400,
				};
				foreach( int k in arr )
				{
					AddHistory( k );
				}
			}
		}

		/// <summary>パラメータを修正する</summary>
		public virtual void UpdateParameters()
		{

			string KeyPrefixLength = "CmdPanel.General.CrossCreatePanel.Length";

			Parameters.set_Double( KeyPrefixLength, Length );
			double[] doubles = histories.ToArray();
			int i = 0;
			// With more than ten entries, only the last ten (the most recently used) are saved:
			// for 12 entries count is 2, and doubles[2..11] go to suffixes 0..9.
			int count = doubles.Length - 10;     // 11 - 10 = 1
			if(10 < doubles.Length )
			{

				foreach(double v in doubles)
				{
					string key = KeyPrefixLength;
					Parameters.set_Double( key + i , doubles[ count + i ]);
					i++;
					if ( 10 <= i)
						break;
				}
			}
			else
			{
				foreach(double v in doubles)
				{
					string key = KeyPrefixLength;
					Parameters.set_Double( key + i , doubles[i]);
					i++;
					if ( 10 <= i)
						break;
				}
			}
			GC.KeepAlive( this );
		}


		#endregion


		#region コンテキストパネル
		public void InitContextPanel( CrossCreatePanel control )
		{
			foreach( double v in control.histories )
			{
				AddHistory( v );
			}
			Length = control.comboBoxWithHeadlineLength.ValueDouble;
			SuspendLayout();
			Height = DpiHelper.ToDevice( 22 );
			ResumeLayout( false );

			contextRibbon = control;
		}

		private void comboBoxWithHeadlineLength_TextChanged( object sender, EventArgs e )
		{
			if( contextRibbon != null )
			{
				contextRibbon.comboBoxWithHeadlineLength.ValueDouble =
					comboBoxWithHeadlineLength.ValueDouble;
			}
			else
			{
				// リボン型コマンドパネルの項目を変更したとき、クリップ一時コマンドがあれば再展開
				CommandOperation.RepeatTemp();
			}
			GC.KeepAlive( this );
		}

		#endregion
	}
}
