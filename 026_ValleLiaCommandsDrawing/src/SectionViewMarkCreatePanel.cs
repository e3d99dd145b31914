/*
 * Holds the size settings for a section view mark: three nonnegative length boxes for mark length,
 * arrow width and arrow length, each with preset dropdown items. Any edit raises ParamChanged with
 * this panel as sender and null arguments, and the command uses that to rebuild its preview.
 * AcquireParameters fills the boxes from the stored parameters with defaults, and UpdateParameters
 * writes the current values back under the same keys.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	public class SectionViewMarkCreatePanel : UserControl, ICommandChildPanel
	{
		private ValueBox markLengthValueBox;
		private ValueBox markArrowWValueBox;
		private ValueBox markArrowLValueBox;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private Container components = null;

		public SectionViewMarkCreatePanel()
		{
			// It stays false unless construction completes, so the finally block disposes the
			// control after a failure.
			bool constructed = false;
			try
			{
				// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
				InitializeComponent();

				DpiHelper.SetupDefaultFont( this );
				Text = "サイズ";
				// The length presets run from 6 to 14 in steps of 2. The arrow length presets run
				// from 2 to 6, and the width presets from 1 to 3.
				string[] lengthList = new string[]{ "6", "8", "10", "12", "14" };
				foreach ( string s in lengthList )
					markLengthValueBox.Items.Add( s );
				string[] lList = new string[]{ "2", "3", "4", "5", "6" };
				foreach ( string s in lList )
					markArrowLValueBox.Items.Add( s );
				string[] wList = new string[]{ "1", "2", "3" };
				foreach ( string s in wList )
					markArrowWValueBox.Items.Add( s );
				constructed = true;
			}
			finally
			{
				if ( !constructed )
					base.Dispose( true );
			}
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SectionViewMarkCreatePanel));
		this.markLengthValueBox = new ValleLia.Forms.Controls.ValueBox();
		this.markArrowWValueBox = new ValleLia.Forms.Controls.ValueBox();
		this.markArrowLValueBox = new ValleLia.Forms.Controls.ValueBox();
		this.SuspendLayout();
		// 
		// markLengthValueBox
		// 
		resources.ApplyResources(this.markLengthValueBox, "markLengthValueBox");
		this.markLengthValueBox.Name = "markLengthValueBox";
		this.markLengthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Length;
		this.markLengthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.NonnegativeDouble;
		this.markLengthValueBox.ValueChanged += new System.EventHandler(this.MarkLengthValueBox_ValueChanged);
		// 
		// markArrowWValueBox
		// 
		resources.ApplyResources(this.markArrowWValueBox, "markArrowWValueBox");
		this.markArrowWValueBox.Name = "markArrowWValueBox";
		this.markArrowWValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Length;
		this.markArrowWValueBox.ValueType = ValleLia.Forms.Controls.ValueType.NonnegativeDouble;
		this.markArrowWValueBox.ValueChanged += new System.EventHandler(this.MarkArrowWValueBox_ValueChanged);
		// 
		// markArrowLValueBox
		// 
		resources.ApplyResources(this.markArrowLValueBox, "markArrowLValueBox");
		this.markArrowLValueBox.Name = "markArrowLValueBox";
		this.markArrowLValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Length;
		this.markArrowLValueBox.ValueType = ValleLia.Forms.Controls.ValueType.NonnegativeDouble;
		this.markArrowLValueBox.ValueChanged += new System.EventHandler(this.MarkArrowLValueBox_ValueChanged);
		// 
		// SectionViewMarkCreatePanel
		// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.Controls.Add(this.markLengthValueBox);
		this.Controls.Add(this.markArrowWValueBox);
		this.Controls.Add(this.markArrowLValueBox);
		this.Name = "SectionViewMarkCreatePanel";
		this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The command subscribes to this event and rebuilds its preview mark on each raise.
		/// </summary>
		public event EventHandler ParamChanged;

		public double MarkLength
		{
			get
			{
				return markLengthValueBox.ValueDouble;
			}
			set
			{
				markLengthValueBox.ValueDouble = value;
			}
		}

		public double MarkArrowW
		{
			get
			{
				return markArrowWValueBox.ValueDouble;
			}
			set
			{
				markArrowWValueBox.ValueDouble = value;
			}
		}

		public double MarkArrowL
		{
			get
			{
				return markArrowLValueBox.ValueDouble;
			}
			set
			{
				markArrowLValueBox.ValueDouble = value;
			}
		}

		/// <summary>
		/// Each key is the shared prefix plus the property name, for example
		/// "Cmd.Drawing.ViewportCreateOfSectionPanel.MarkLength". Absent keys give 10 for the
		/// length, 2 for the arrow width and 4 for the arrow length.
		/// </summary>
		public virtual void AcquireParameters()
		{
			string key = "Cmd.Drawing.ViewportCreateOfSectionPanel.";

			string param = "MarkLength";
			MarkLength = Parameters.GetDouble( key + param, 10 );
			param = "MarkArrowW";
			MarkArrowW = Parameters.GetDouble( key + param, 2 );
			param = "MarkArrowL";
			MarkArrowL = Parameters.GetDouble( key + param, 4 );
		}

		/// <summary>
		/// It writes under the same keys AcquireParameters reads, so the last values return the
		/// next time the parameters are acquired.
		/// </summary>
		public virtual void UpdateParameters()
		{
			string key = "Cmd.Drawing.ViewportCreateOfSectionPanel.";

			string param = "MarkLength";
			Parameters.set_Double( key + param, MarkLength );
			param = "MarkArrowW";
			Parameters.set_Double( key + param, MarkArrowW );
			param = "MarkArrowL";
			Parameters.set_Double( key + param, MarkArrowL );
		}

		/// <summary>
		/// All three box handlers raise the same event without saying which value changed.
		/// </summary>
		private void MarkLengthValueBox_ValueChanged( object sender, EventArgs e )
		{
			ParamChanged?.Invoke( this, null );
		}

		private void MarkArrowWValueBox_ValueChanged( object sender, EventArgs e )
		{
			ParamChanged?.Invoke( this, null );
		}

		private void MarkArrowLValueBox_ValueChanged( object sender, EventArgs e )
		{
			ParamChanged?.Invoke( this, null );
		}
	}
}
