/*
 * A single checkbox, titled "処理対象", whose state is exposed as Checked and persisted in the
 * application Parameters store under a fixed key. AcquireParameters loads the stored value into
 * the box, and UpdateParameters writes the current value back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Common
	{
	/// <summary>
	/// 処理対象とする図形を指定するためのパネル。
	/// </summary>
	public class SelectStraightRoutePanel : UserControl, ICommandChildPanel
		{

		private System.Windows.Forms.CheckBox checkBox1;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Public コンストラクタ
		/// </summary>
		public SelectStraightRoutePanel()
			{
			try
				{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();

				DpiHelper.SetupDefaultFont( this );

				//
				// Panel1設定
				//
				Text = "処理対象";
				}
			catch
				{
				// Releases the partly built control before rethrowing the construction error.
				Dispose();
				throw;
				}
			}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
			{
			if( disposing )
				{
				if( components != null )
					{
					components.Dispose();
					}
				}
			base.Dispose( disposing );
			}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
			{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectStraightRoutePanel));
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBox1
			// 
			resources.ApplyResources(this.checkBox1, "checkBox1");
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.UseVisualStyleBackColor = true;
			// 
			// SelectStraightRoutePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBox1);
			this.Name = "SelectStraightRoutePanel";
			this.ResumeLayout(false);

			}

		public bool Checked
			{
			get { return checkBox1.Checked; }
			set { this.checkBox1.Checked = value; }
			}

		public virtual void AcquireParameters()
			{
			// 現在パラメータを取得する。
			String idString = "CmdPanel.Common.SelectStraightRoutePanel.Checked";
			// This key must match the one in UpdateParameters, so reads and writes use the same
			// entry.
			this.Checked = Parameters.GetBoolean( idString );
			}
		public virtual void UpdateParameters()
			{
			String idString = "CmdPanel.Common.SelectStraightRoutePanel.Checked";
			// Saves the value currently shown, so any edit the user made is stored.
			Parameters.SetBoolean( idString, this.Checked );
			}
		}
	}
