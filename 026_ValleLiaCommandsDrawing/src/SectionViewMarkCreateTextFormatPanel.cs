/*
 * Holds the text format settings for a section view mark through one format button, exposing the
 * format, billboard and background values. A format change raises ParamChanged so the command
 * rebuilds its preview. AcquireParameters loads the flags and format from Parameters under the
 * shared panel prefix. When no stored format loads, it falls back to the application's default
 * format settings for section view marks. UpdateParameters saves the flags and format under the
 * same keys.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	public class SectionViewMarkCreateTextFormatPanel : UserControl, ICommandChildPanel
	{
		private TextFormatSettingButton textFormatSettingButton;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private Container components = null;

		public SectionViewMarkCreateTextFormatPanel()
		{
			// It stays false unless construction completes, so the finally block disposes the
			// control after a failure.
			bool constructed = false;
			try
			{
				// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
				InitializeComponent();

				DpiHelper.SetupDefaultFont( this );
				Text = "文字の書式";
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SectionViewMarkCreateTextFormatPanel));
		this.textFormatSettingButton = new ValleLia.Forms.Controls.TextFormatSettingButton();
		this.SuspendLayout();
		// 
		// textFormatSettingButton
		// 
		this.textFormatSettingButton.ArchiBalloonATypeName = null;
		this.textFormatSettingButton.ArchiBalloonTypeName = "Plane";
		this.textFormatSettingButton.ArchiBalloonXTypeName = "Plane";
		this.textFormatSettingButton.ArchiBalloonYTypeName = "Plane";
		this.textFormatSettingButton.EnabledBillboard = true;
		this.textFormatSettingButton.EnabledStandardScale = false;
		resources.ApplyResources(this.textFormatSettingButton, "textFormatSettingButton");
		this.textFormatSettingButton.Name = "textFormatSettingButton";
		this.textFormatSettingButton.VisibleHMargin = false;
		this.textFormatSettingButton.VisibleLnVacancy = false;
		this.textFormatSettingButton.VisibleVMargin = false;
		this.textFormatSettingButton.TextFormatChanged += new System.EventHandler(this.TextFormatSettingButton_TextFormatChanged);
		// 
		// SectionViewMarkCreateTextFormatPanel
		// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.Controls.Add(this.textFormatSettingButton);
		this.Name = "SectionViewMarkCreateTextFormatPanel";
		this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The command handles this event the same way as the size panel's event, by rebuilding its
		/// preview mark.
		/// </summary>
		public event EventHandler ParamChanged;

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
		/// If no value is stored, billboard defaults to false and background to true.
		/// </summary>
		public virtual void AcquireParameters()
		{
			string key = "Cmd.Drawing.ViewportCreateOfSectionPanel.";

			string param = "TextBillboard";
			TextBillboard = Parameters.GetBoolean( key + param, false );
			param = "TextBackground";
			TextBackground = Parameters.GetBoolean( key + param, true );
			TextFormatSetting tfs = new TextFormatSetting();
			const string TextFormatKey = "TextFormat.";
			// A false result from Load means nothing usable was stored under the TextFormat key,
			// so the defaults from Settings are loaded into the same object.
			if ( !tfs.Load( key + TextFormatKey, Parameters ) )
			{
				string prefix = "Default.TextFormatSettings.SectionViewMark.";
				tfs.Load( prefix, Settings );
			}
			TextFormatSetting = tfs;
		}

		public virtual void UpdateParameters()
		{
			string key = "Cmd.Drawing.ViewportCreateOfSectionPanel.";

			string param = "TextBillboard";
			Parameters.set_Boolean( key + param, TextBillboard );
			param = "TextBackground";
			Parameters.set_Boolean( key + param, TextBackground );
			const string TextFormatKey = "TextFormat.";
			// The format is saved under the same prefix that AcquireParameters tries first, so on
			// the next acquire it is used instead of the Settings defaults.
			TextFormatSetting.Save( key + TextFormatKey, Parameters );
		}

		private void TextFormatSettingButton_TextFormatChanged( object sender, EventArgs e )
		{
			ParamChanged?.Invoke( this, null );
		}
	}
}
