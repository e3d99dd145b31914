/*
 * Builds a context-form copy of the command's size and text controls, bound to the two panels it
 * is constructed with. The constructor fills the same preset dropdown lists the size panel uses
 * and then copies every current value from the panels. Each edit here writes straight back into
 * the owning panel, which the command reads when it builds marks, so both views stay in step. If
 * construction throws, the control is disposed in the finally block.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	public class SectionViewMarkCreateContextPanel : UserControl
	{
		/// <summary>
		/// These boxes and the button mirror the controls of the two panels held below, which own
		/// the values the command uses.
		/// </summary>
		private ValueBox markLengthValueBox;
		private ValueBox markArrowWValueBox;
		private ValueBox markArrowLValueBox;
		private TextFormatSettingButton textFormatSettingButton;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private Container components = null;
		/// <summary>
		/// 親パネル
		/// </summary>
		private SectionViewMarkCreatePanel panel;
		/// <summary>
		/// 親パネル
		/// </summary>
		private SectionViewMarkCreateTextFormatPanel formatPanel;

		public SectionViewMarkCreateContextPanel( SectionViewMarkCreatePanel panel, SectionViewMarkCreateTextFormatPanel formatPanel )
		{
			// It stays false unless every step finishes, so the finally block disposes a
			// half-built control.
			bool constructed = false;
			try
			{
				// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
				InitializeComponent();

				DpiHelper.SetupDefaultFont( this );
				// The preset choices match SectionViewMarkCreatePanel, so both editors offer the
				// same values.
				string[] lengthList = new string[]{ "6", "8", "10", "12", "14" };
				foreach ( string s in lengthList )
					markLengthValueBox.Items.Add( s );
				string[] lList = new string[]{ "2", "3", "4", "5", "6" };
				foreach ( string s in lList )
					markArrowLValueBox.Items.Add( s );
				string[] wList = new string[]{ "1", "2", "3" };
				foreach ( string s in wList )
					markArrowWValueBox.Items.Add( s );

				// The panel references are stored before values are copied in, so any change
				// handler raised by those setters finds its target set.
				this.panel = panel;
				MarkLength = panel.MarkLength;
				MarkArrowL = panel.MarkArrowL;
				MarkArrowW = panel.MarkArrowW;
				this.formatPanel = formatPanel;
				TextFormatSetting = formatPanel.TextFormatSetting;
				TextBillboard = formatPanel.TextBillboard;
				TextBackground = formatPanel.TextBackground;
				constructed = true;
			}
			finally
			{
				if ( !constructed )
					base.Dispose( true );
			}
		}

		/// <summary>
		/// The designer container is released first, then the base control.
		/// </summary>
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SectionViewMarkCreateContextPanel));
		this.markLengthValueBox = new ValleLia.Forms.Controls.ValueBox();
		this.markArrowWValueBox = new ValleLia.Forms.Controls.ValueBox();
		this.markArrowLValueBox = new ValleLia.Forms.Controls.ValueBox();
		this.textFormatSettingButton = new ValleLia.Forms.Controls.TextFormatSettingButton();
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
		// textFormatSettingButton
		// 
		resources.ApplyResources(this.textFormatSettingButton, "textFormatSettingButton");
		this.textFormatSettingButton.ArchiBalloonATypeName = null;
		this.textFormatSettingButton.ArchiBalloonTypeName = "Plane";
		this.textFormatSettingButton.ArchiBalloonXTypeName = "Plane";
		this.textFormatSettingButton.ArchiBalloonYTypeName = "Plane";
		this.textFormatSettingButton.EnabledBillboard = true;
		this.textFormatSettingButton.EnabledStandardScale = false;
		this.textFormatSettingButton.Name = "textFormatSettingButton";
		this.textFormatSettingButton.VisibleHMargin = false;
		this.textFormatSettingButton.VisibleLnVacancy = false;
		this.textFormatSettingButton.VisibleVMargin = false;
		this.textFormatSettingButton.TextFormatChanged += new System.EventHandler(this.TextFormatSettingButton_TextFormatChanged);
		// 
		// SectionViewMarkCreateContextPanel
		// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.Controls.Add(this.textFormatSettingButton);
		this.Controls.Add(this.markLengthValueBox);
		this.Controls.Add(this.markArrowWValueBox);
		this.Controls.Add(this.markArrowLValueBox);
		this.Name = "SectionViewMarkCreateContextPanel";
		this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// This property and the next two read and write their boxes' double values directly, with
		/// no range check beyond the box's nonnegative value type.
		/// </summary>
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
		/// This property and the next two pass through to the format button, matching the
		/// properties on SectionViewMarkCreateTextFormatPanel.
		/// </summary>
		public TextFormatSetting TextFormatSetting
		{
			get
			{
				return textFormatSettingButton.TextFormat;
			}
			set
			{
				textFormatSettingButton.TextFormat = value;
			}
		}

		public bool TextBillboard
		{
			get
			{
				return textFormatSettingButton.Billboard;
			}
			set
			{
				textFormatSettingButton.Billboard = value;
			}
		}

		public bool TextBackground
		{
			get
			{
				return textFormatSettingButton.Background;
			}
			set
			{
				textFormatSettingButton.Background = value;
			}
		}

		/// <summary>
		/// Each box writes only its own value back to the size panel.
		/// </summary>
		private void MarkLengthValueBox_ValueChanged( object sender, EventArgs e )
		{
			panel.MarkLength = MarkLength;
		}

		private void MarkArrowWValueBox_ValueChanged( object sender, EventArgs e )
		{
			panel.MarkArrowW = MarkArrowW;
		}

		private void MarkArrowLValueBox_ValueChanged( object sender, EventArgs e )
		{
			panel.MarkArrowL = MarkArrowL;
		}

		/// <summary>
		/// Any change in the format dialog copies all three text settings together, not only the
		/// one that changed.
		/// </summary>
		private void TextFormatSettingButton_TextFormatChanged( object sender, EventArgs e )
		{
			formatPanel.TextFormatSetting = TextFormatSetting;
			formatPanel.TextBillboard = TextBillboard;
			formatPanel.TextBackground = TextBackground;
		}
	}
}
