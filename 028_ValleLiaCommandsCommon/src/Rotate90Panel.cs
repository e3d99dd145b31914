/*
 * Six buttons each ask the owning Rotate90 command to rotate 90 degrees about one signed axis,
 * passing the checkbox state along. The checkbox value is also kept in a static field, so it
 * carries over to the next panel instance. AcquireParameters restores that value and marks the
 * panel as started, and UpdateParameters saves it back. After the panel is started, toggling the
 * box calls SetRubber on the command. Rotate90Command must be set before any button is clicked or
 * the box is toggled after start.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;

namespace ValleLia.Commands.Common
{
	/// <summary>
	/// 90度回転の回転軸を指定するためのパネル。
	/// </summary>
	public class Rotate90Panel : UserControl, ICommandChildPanel
	{
		CheckBox checkBox;
		private ValleLia.Forms.Controls.FlatButton buttonZMinus;
		private ValleLia.Forms.Controls.FlatButton buttonZPlus;
		private ValleLia.Forms.Controls.FlatButton buttonYMinus;
		private ValleLia.Forms.Controls.FlatButton buttonYPlus;
		private ValleLia.Forms.Controls.FlatButton buttonXMinus;
		private ValleLia.Forms.Controls.FlatButton buttonXPlus;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Static, so every instance shares this value and it outlives each panel; it starts as
		/// false.
		/// </summary>
		static bool checkedBackup;
		/// <summary>
		/// Stays false until AcquireParameters runs, so earlier checkbox changes never reach the
		/// command.
		/// </summary>
		bool	bStarted;

		/// <summary>
		/// 呼出し元のコマンド
		/// </summary>
		public Rotate90 Rotate90Command;

		/// <summary>
		/// Public コンストラクタ。
		/// </summary>
		public Rotate90Panel( )
		{
			try
			{
				// Windows フォーム デザイナ サポートに必要です。
				InitializeComponent( );
				DpiHelper.SetupDefaultFont( this );

				//
				// Panel1設定
				//
				Text = "回転軸";

				bStarted = false;
			}
			catch
			{
				// Releases the partly built control before rethrowing, so a failed construction
				// does not keep child controls alive.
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
				if (components != null)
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Rotate90Panel));
			this.checkBox = new System.Windows.Forms.CheckBox();
			this.buttonZMinus = new ValleLia.Forms.Controls.FlatButton();
			this.buttonZPlus = new ValleLia.Forms.Controls.FlatButton();
			this.buttonYMinus = new ValleLia.Forms.Controls.FlatButton();
			this.buttonYPlus = new ValleLia.Forms.Controls.FlatButton();
			this.buttonXMinus = new ValleLia.Forms.Controls.FlatButton();
			this.buttonXPlus = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// checkBox
			// 
			resources.ApplyResources(this.checkBox, "checkBox");
			this.checkBox.Name = "checkBox";
			this.checkBox.UseVisualStyleBackColor = true;
			this.checkBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			this.checkBox.Click += new System.EventHandler(this.checkBox_Click);
			// 
			// buttonZMinus
			// 
			resources.ApplyResources(this.buttonZMinus, "buttonZMinus");
			this.buttonZMinus.FlatStyle = false;
			this.buttonZMinus.Name = "buttonZMinus";
			this.buttonZMinus.Click += new System.EventHandler(this.buttonZMinus_Click);
			// 
			// buttonZPlus
			// 
			resources.ApplyResources(this.buttonZPlus, "buttonZPlus");
			this.buttonZPlus.FlatStyle = false;
			this.buttonZPlus.Name = "buttonZPlus";
			this.buttonZPlus.Click += new System.EventHandler(this.buttonZPlus_Click);
			// 
			// buttonYMinus
			// 
			resources.ApplyResources(this.buttonYMinus, "buttonYMinus");
			this.buttonYMinus.FlatStyle = false;
			this.buttonYMinus.Name = "buttonYMinus";
			this.buttonYMinus.Click += new System.EventHandler(this.buttonYMinus_Click);
			// 
			// buttonYPlus
			// 
			resources.ApplyResources(this.buttonYPlus, "buttonYPlus");
			this.buttonYPlus.FlatStyle = false;
			this.buttonYPlus.Name = "buttonYPlus";
			this.buttonYPlus.Click += new System.EventHandler(this.buttonYPlus_Click);
			// 
			// buttonXMinus
			// 
			resources.ApplyResources(this.buttonXMinus, "buttonXMinus");
			this.buttonXMinus.FlatStyle = false;
			this.buttonXMinus.Name = "buttonXMinus";
			this.buttonXMinus.Click += new System.EventHandler(this.buttonXMinus_Click);
			// 
			// buttonXPlus
			// 
			resources.ApplyResources(this.buttonXPlus, "buttonXPlus");
			this.buttonXPlus.FlatStyle = false;
			this.buttonXPlus.Name = "buttonXPlus";
			this.buttonXPlus.Click += new System.EventHandler(this.buttonXPlus_Click);
			// 
			// Rotate90Panel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBox);
			this.Controls.Add(this.buttonZMinus);
			this.Controls.Add(this.buttonZPlus);
			this.Controls.Add(this.buttonYMinus);
			this.Controls.Add(this.buttonYPlus);
			this.Controls.Add(this.buttonXMinus);
			this.Controls.Add(this.buttonXPlus);
			this.Name = "Rotate90Panel";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// 連続処理するかどうか
		/// </summary>
		public bool IsChecked
		{
			get	{ return checkBox.Checked; }
			set	{ checkBox.Checked = value; }
		}

		public virtual void AcquireParameters()
			{
			// The box is restored before bStarted is set, so this restore does not fire SetRubber.
			checkBox.Checked = checkedBackup;
			bStarted = true;
			}

		public virtual void UpdateParameters()
			{
			checkedBackup = ( checkBox.Checked ? true : false );
			}


		private void buttonXPlus_Click( object sender, EventArgs e )
			{
			Rotate90Command.Rotate( (int)Rotate90.Axis.XPlus, checkBox.Checked );
			}

		private void buttonXMinus_Click( object sender, EventArgs e )
			{
			Rotate90Command.Rotate( (int)Rotate90.Axis.XMinus, checkBox.Checked );
			}

		private void buttonYPlus_Click( object sender, EventArgs e )
			{
			Rotate90Command.Rotate( (int)Rotate90.Axis.YPlus, checkBox.Checked );
			}

		private void buttonYMinus_Click( object sender, EventArgs e )
			{
			Rotate90Command.Rotate( (int)Rotate90.Axis.YMinus, checkBox.Checked );
			}

		private void buttonZPlus_Click( object sender, EventArgs e )
			{
			Rotate90Command.Rotate( (int)Rotate90.Axis.ZPlus, checkBox.Checked );
			}

		private void buttonZMinus_Click( object sender, EventArgs e )
			{
			Rotate90Command.Rotate( (int)Rotate90.Axis.ZMinus, checkBox.Checked );
			}

		private void checkBox_Click( object sender, EventArgs e )
			{
			}

		private void checkBox_CheckedChanged( object sender, EventArgs e )
			{
			// Rotate90Command is used here only once the panel has started.
			if( bStarted )
				Rotate90Command.SetRubber( checkBox.Checked );
			}
	}
}
