/*
 * Offers three mutually exclusive measurement modes as radio buttons and exposes the choice as an
 * index from 0 to 2 through RadioNo, plus two boolean shortcuts. AcquireParameters and
 * UpdateParameters copy that index from and to a shared parameter under one key. Each radio change
 * is forwarded as this panel's CheckedChanged, raised only for the button that became checked.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;

using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Shading;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Summary description for MeasurePanel.
	/// </summary>
	public class MeasurePanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		private System.Windows.Forms.RadioButton radioButton1;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.RadioButton radioButtonLine;

		private System.ComponentModel.Container components = null;

		[ HandleProcessCorruptedStateExceptions ]
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try
				{
					if( components != null )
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasurePanel));
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButtonLine = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // radioButton1
            // 
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabStop = true;
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton2
            // 
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.TabStop = true;
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonLine
            // 
            resources.ApplyResources(this.radioButtonLine, "radioButtonLine");
            this.radioButtonLine.Name = "radioButtonLine";
            this.radioButtonLine.TabStop = true;
            this.radioButtonLine.UseVisualStyleBackColor = true;
            this.radioButtonLine.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // MeasurePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonLine);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.Name = "MeasurePanel";
            this.ResumeLayout(false);

        }
		#endregion

		#region Public Property
		/// <summary>
		/// ２点間のラジオ
		/// </summary>
		public bool IsTwoPoint
		{
			get
			{
				return this.radioButton1.Checked;
			}
			// Assigning false unchecks all three buttons, after which RadioNo reads 0 because of
			// its fallback; the same holds for IsTwoLine.
			set
			{
				this.radioButton1.Checked = value;
				this.radioButton2.Checked = !value;
				this.radioButtonLine.Checked = !value;
			}
		}

		/// <summary>
		/// ２線間のラジオ
		/// </summary>
		public bool IsTwoLine
		{
			get
			{
				return this.radioButtonLine.Checked;
			}
			set
			{
				this.radioButtonLine.Checked = value;
				this.radioButton2.Checked = !value;
				this.radioButton1.Checked = !value;
			}
		}

		/// <summary>
		/// 選択モード （0:２点間,1:２面間,2:２線間）
		/// </summary>
		public int RadioNo
		{
			get
			{
				if( this.radioButton1.Checked )
					return 0;

				if( this.radioButton2.Checked )
					return 1;

				if( this.radioButtonLine.Checked )
					return 2;

				// Reached when no button is checked, so an unset panel reports the two-point mode.
				return 0;
			}

			set
			{
				// A value outside 0 to 2, such as 5, unchecks every button, and the getter then
				// returns 0.
				this.radioButton1.Checked = ( value == 0 );
				this.radioButton2.Checked = ( value == 1 );
				this.radioButtonLine.Checked = ( value == 2 );
			}
		}
		#endregion

		public MeasurePanel()
		{
			try
			{
				// This call is required by the designer.
				InitializeComponent();
				DpiHelper.SetupDefaultFont( this );

				// Add any initialization after the InitializeComponent() call

				this.Text = "測定方法";
			}
			catch
			{
				this.Dispose( true );
				throw;
			}
		}

		#region ICommandPanel ﾒﾝﾊﾞ

		/// <summary>
		/// 共通パラメータからパネルの状態を更新します 
		/// </summary>
		public virtual void AcquireParameters()
		{
			// Setting RadioNo here changes the buttons, so loading a stored mode that differs from
			// the current one raises CheckedChanged.
			this.RadioNo = Parameters.GetInt32( "CmdPanel.General.MeasurePanel.RadioNo", 0 );
		}

		/// <summary>
		/// パネルの状態から共通パラメータを更新します 
		/// </summary>
		public virtual void UpdateParameters()
		{
			Parameters.set_Int32( "CmdPanel.General.MeasurePanel.RadioNo", this.RadioNo );
		}

		#endregion

		#region EventHandler
		public event EventHandler CheckedChanged;

		protected void raise_CheckedChanged( Object value0, EventArgs value1 )
		{
			if( CheckedChanged != null )
				CheckedChanged( value0, value1 );
		}
		#endregion

		#region ControlEvents
		private void radioButton_CheckedChanged( object sender, EventArgs e )
		{
            // CheckedChanged fires both for the button losing the check and for the one gaining
            // it. Filtering on Checked raises the panel event once per switch: moving from index 1
            // to 2 fires twice but raises once.
            RadioButton radioButton = sender as RadioButton;
            if( radioButton != null && radioButton.Checked )
                raise_CheckedChanged( this, e );
		}
		#endregion
	}
}
