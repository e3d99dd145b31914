/*
 * A tool-window drop-down edits the settings of a diffuser mark: mark size, separation, line width
 * number, layer line width number, and a two-image choice of whether the mark is drawn. The
 * constructor fills the image combo with two images whose keys depend on the balloon or suction
 * flag. When the form is shown it registers with FormManager. On close it unregisters and then
 * raises DropDownClosed, so a listener can read the properties afterwards. Escape closes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


using ValleLia.Shading;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;

using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using Message = System.Windows.Forms.Message;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// DesignSymbolDiffuserDetailDropDown の概要の説明です。
	/// </summary>
	public class DesignSymbolDiffuserDetailDropDown : System.Windows.Forms.Form
	{
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineSize;
		private System.Windows.Forms.Label lineWidthLabel;
		private ValleLia.Forms.Controls.WidthComboBox lineWidthComboBoxLineThickness;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineSeparete;
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.ImageComboBox imageComboBoxAirMark;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components;

		bool isBalloon;

		public DesignSymbolDiffuserDetailDropDown(bool isBalloon)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			try
			{
				InitializeComponent();

				Application.DpiHelper.SetupDefaultFont(this);
				// The image list starts empty at 48 by 16 pixels, and the loop below adds the
				// images to it one by one.
				this.imageComboBoxAirMark.ImageList = ValleLia.Application.Images.CreateOtherList( new Size( 48, 16 ), new string[0] );
				string key = "Cmd.Parts.DesignSymbolDiffuserDetailDropDown.Balloon";
				// The flag picks only the key prefix, so the loop below is the same for both
				// kinds.
				if (!isBalloon) key = "Cmd.Parts.DesignSymbolDiffuserDetailDropDown.Suction";
				for( int i = 0; i < 2; i++ )
				{
					// With i at 0 and 1, the suffixes are 1 and 2. For example, the balloon case
					// gives ".Balloon1" at index 0 and ".Balloon2" at index 1.
					string imageKey = key + ( i + 1 ).ToString();
					this.imageComboBoxAirMark.ImageList.Images.Add( imageKey,
						Application.Images.GetOther( imageKey ) );
					// The item text is empty and only the image shows. Its index i is the value
					// that DrawMark reads back.
					this.imageComboBoxAirMark.AddItem( "", imageKey, i );
				}
			}
			catch
			{
				this.Dispose();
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
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignSymbolDiffuserDetailDropDown));
			this.textBoxWithHeadlineSize = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.lineWidthLabel = new System.Windows.Forms.Label();
			this.lineWidthComboBoxLineThickness = new ValleLia.Forms.Controls.WidthComboBox();
			this.textBoxWithHeadlineSeparete = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.label1 = new System.Windows.Forms.Label();
			this.imageComboBoxAirMark = new ValleLia.Forms.Controls.ImageComboBox();
			this.SuspendLayout();
			// 
			// textBoxWithHeadlineSize
			// 
			resources.ApplyResources(this.textBoxWithHeadlineSize, "textBoxWithHeadlineSize");
			this.textBoxWithHeadlineSize.Name = "textBoxWithHeadlineSize";
			this.textBoxWithHeadlineSize.TabStop = true;
			this.textBoxWithHeadlineSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// lineWidthLabel
			// 
			resources.ApplyResources(this.lineWidthLabel, "lineWidthLabel");
			this.lineWidthLabel.Name = "lineWidthLabel";
			// 
			// lineWidthComboBoxLineThickness
			// 
			resources.ApplyResources(this.lineWidthComboBoxLineThickness, "lineWidthComboBoxLineThickness");
			this.lineWidthComboBoxLineThickness.Name = "lineWidthComboBoxLineThickness";
			// 
			// textBoxWithHeadlineSeparete
			// 
			resources.ApplyResources(this.textBoxWithHeadlineSeparete, "textBoxWithHeadlineSeparete");
			this.textBoxWithHeadlineSeparete.Name = "textBoxWithHeadlineSeparete";
			this.textBoxWithHeadlineSeparete.TabStop = true;
			this.textBoxWithHeadlineSeparete.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// imageComboBoxAirMark
			// 
			resources.ApplyResources(this.imageComboBoxAirMark, "imageComboBoxAirMark");
			this.imageComboBoxAirMark.Name = "imageComboBoxAirMark";
			this.imageComboBoxAirMark.ItemHeight = 18;
			// 
			// DesignSymbolDiffuserDetailDropDown
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.imageComboBoxAirMark);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxWithHeadlineSeparete);
			this.Controls.Add(this.lineWidthComboBoxLineThickness);
			this.Controls.Add(this.lineWidthLabel);
			this.Controls.Add(this.textBoxWithHeadlineSize);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "DesignSymbolDiffuserDetailDropDown";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		#region プロパティ
		public ValleLia.Tools.Widths Widths
		{
			get
			{
				return this.lineWidthComboBoxLineThickness.Widths;
			}
			set
			{
				this.lineWidthComboBoxLineThickness.Widths = value;
			}
		}
		public double MarkSize
		{
			get
			{
				// The text box value passes through Calc.Round with 1 as the second argument
				// before it is returned.
				return ValleLia.Math.Calc.Round(this.textBoxWithHeadlineSize.ValueDouble, 1);
			}
			set
			{
				this.textBoxWithHeadlineSize.ValueDouble = value;
			}
		}
		public bool DrawMark
		{
			get
			{
				// Only index 0 means the mark is drawn. Index 1, or no selection at -1, gives
				// false.
				return (this.imageComboBoxAirMark.SelectedIndex == 0) ? true : false;
			}
			set
			{
				// Either branch assumes the constructor has already added both items, so index 1
				// exists.
				if (value) this.imageComboBoxAirMark.SelectedIndex = 0; else this.imageComboBoxAirMark.SelectedIndex = 1;
			}
		}
		public double Separete
		{
			get
			{
				return ValleLia.Math.Calc.Round(this.textBoxWithHeadlineSeparete.ValueDouble, 1);
			}
			set
			{
				this.textBoxWithHeadlineSeparete.ValueDouble = value;
			}
		}
		/// <summary>
		/// 線幅番号を取得または設定します。
		/// </summary>
		public short LineThickness
		{
			// LineThickness and LineLayerWidth are two numbers held by the same width combo.
			get{ return this.lineWidthComboBoxLineThickness.WidthNo; }
			set{ this.lineWidthComboBoxLineThickness.WidthNo = value; }
		}
		/// <summary>
		/// レイヤ線幅番号を取得または設定します。
		/// </summary>
		public short LineLayerWidth
		{
			get{ return this.lineWidthComboBoxLineThickness.LayerWidthNo; }
			set{ this.lineWidthComboBoxLineThickness.LayerWidthNo = value; }
		}
		#endregion

		#region プログラム

		#region ドロップダウン
		/// <summary> ドロップダウンが閉じられた直後に発生します。</summary>
		public event System.EventHandler DropDownClosed;
		#endregion

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// The form registers after the base handler runs. OnClosed removes it, so each shown
			// drop-down is tracked only while it is open.
			FormManager.AddDropDown(this);
		}
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed (e);
			FormManager.Remove(this);

			// The null check lets the form close when no listener has subscribed.
			if ( this.DropDownClosed != null )
				this.DropDownClosed( this, e );
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Escape
			if ( keyData == ( Keys.Escape ) )
			{
				// Returning true marks Escape as handled so it goes no further.
				this.Close();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
		#endregion
	
	}
}
