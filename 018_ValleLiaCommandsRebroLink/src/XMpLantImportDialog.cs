/*
 * Import options dialog that stores its settings in the application's Parameters store. The
 * constructor fills the angle list, the three color boxes and the language list. On Shown, saved
 * values, or defaults, overwrite what the designer set. Settings are saved again on FormClosed.
 * FormClosing blocks an OK with an angle outside 0 to 15, and FormClosed skips saving for such an
 * angle. The language selection is written to the application-wide setting as soon as it changes,
 * not when the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.RebroLink
{
	/// <summary> XMpLantImportDialog を表します。 </summary>
	public partial class XMpLantImportDialog : System.Windows.Forms.Form
	{
		public XMpLantImportDialog(bool isNewFile, Colors colors) : base()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			

			ValleLia.Application.DpiHelper.SetupDefaultFont( this );
			this.FormClosing += new FormClosingEventHandler( XMpLantImportDialog_FormClosing );
			// Replaces the borderless style set in InitializeComponent, so it must follow that
			// call.
			FormBorderStyle = FormBorderStyle.FixedDialog;			// ピクチャボックスから画像をドロップがうまくいかないため

			ValueList valueListTemp;
			valueListTemp = ValleLia.Application.ValueLists["EpsAngle"];
			// Without the "EpsAngle" list the angle box gets no preset items.
			if( valueListTemp != null )
				comboBoxWithHeadlineAngle.Items.AddRange(valueListTemp.GetValueArray());

			colorComboBox1.Colors = colors;
			colorComboBox2.Colors = colors;
			colorComboBox3.Colors = colors;

			SetLanguageComboBox();

			// In a new file the origin button, whose dialog result is Retry, is hidden.
			if(isNewFile)
			{
				buttonOrigin.Visible = false;
			}
		}

		/// <summary> 使用されているリソースに後処理を実行します。 </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if( components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}


		#region プロパティ
		/// <summary>
		/// When true, Shown does not load the saved base point, so a point the caller set on
		/// BasePoint before showing the dialog stays.
		/// </summary>
		public bool Restore = false;
		/// <summary>Rebroで配管を取り込むので使用しないがプロパティは残しておく</summary>
		public bool UseTilt
		{
			// Always false; values assigned through the setter are ignored.
			get
			{
				return false;
			}
			set
			{
			}
		}

		/// <summary>UseMaxSize</summary>
		public bool UseMaxSize
		{
			get
			{
				bool result = this.checkBoxSize.Checked;
				
				GC.KeepAlive(this);
				
				return result;
			}
			set
			{
				this.checkBoxSize.Checked = value;
				
				GC.KeepAlive(this);
			}
		}
		/// <summary>UseInsulationThickness</summary>
		public bool UseInsulationThickness
		{
			get
			{
				bool result = this.checkBoxUseInsulationThickness.Checked;
				
				GC.KeepAlive(this);
				
				return result;
			}
			set
			{
				this.checkBoxUseInsulationThickness.Checked = value;
				
				GC.KeepAlive(this);
			}
		}
		/// <summary>FitView</summary>
		public bool FitView
		{
			get
			{
				bool result = this.checkBoxFit.Checked;
				
				GC.KeepAlive(this);
				
				return result;
			}
			set
			{
				this.checkBoxFit.Checked = value;
				
				GC.KeepAlive(this);
			}
		}
		/// <summary>PaintPipe</summary>
		public bool PaintPipe
		{
			get
			{
				bool result = this.checkBoxPaint.Checked;
				
				GC.KeepAlive(this);
				
				return result;
			}
			set
			{
				this.checkBoxPaint.Checked = value;
				
				GC.KeepAlive(this);
			}
		}
		/// <summary>EpsAngle</summary>
		public double EpsAngle
		{
			get
			{
				double result = this.comboBoxWithHeadlineAngle.ValueDouble;
				
				GC.KeepAlive(this);
				
				return result;
			}
			set
			{
				this.comboBoxWithHeadlineAngle.ValueDouble = value;
				
				GC.KeepAlive(this);
			}
		}
		
		/// <summary>PipeColorNo</summary>
		public short PipeColorNo
		{
			get
			{
				short result = this.colorComboBox1.ColorNo;
				
				GC.KeepAlive(this);
				
				return result;
			}
			set
			{
				this.colorComboBox1.ColorNo = value;
				
				GC.KeepAlive(this);
			}
		}
		/// <summary>EtcColorNo</summary>
		public short EtcColorNo
		{
			get
			{
				short result = this.colorComboBox2.ColorNo;
				
				GC.KeepAlive(this);
				
				return result;
			}
			set
			{
				this.colorComboBox2.ColorNo = value;
				
				GC.KeepAlive(this);
			}
		}
		/// <summary>DwgColorNo</summary>
		public short DwgColorNo
		{
			get
			{
				short result = this.colorComboBox3.ColorNo;
				
				GC.KeepAlive(this);
				
				return result;
			}
			set
			{
				this.colorComboBox3.ColorNo = value;
				
				GC.KeepAlive(this);
			}
		}
		
		public SpotPartsTreeLanguage LanguageType
		{
			get
			{
				// When the language pack is disabled, the application default is returned whatever
				// the combo box shows.
				if( ! Application.SpotPartsTreeLanguagePack.Enabled )
				{
					SpotPartsTreeLanguage result_ = Application.SpotPartsTreeDefaultLanguage;
					
					GC.KeepAlive(this);
					
					return result_;
				}
				
				SpotPartsTreeLanguage result = default( SpotPartsTreeLanguage );
				
				int index = this.languageComboBox.SelectedIndex;
				// No selection falls back to the first item.
				if( index < 0 )
				{
					index = 0;
				}
				
				ValueListItem item = this.languageComboBox.Items[ index ] as ValueListItem;
				if( item != null )
				{
					// An item that is not a ValueListItem leaves the enum's default value.
					result = StringConvert.ToEnum< SpotPartsTreeLanguage >( item.Value );
				}
				
				GC.KeepAlive(this);
				
				return result;
			}
			set
			{
				int index = 0;
				
				// Linear search comparing each item's Value with the enum name; if nothing
				// matches, index ends equal to Count and the first item is selected.
				for( index = 0;
				     index < this.languageComboBox.Items.Count;
				     ++ index )
				{
					ValueListItem item = this.languageComboBox.Items[ index ] as ValueListItem;
					if( item != null )
					{
						if( item.Value == ( ( SpotPartsTreeLanguage ) value ).ToString() )
						{
							break;
						}
					}
				}
				
				this.languageComboBox.SelectedIndex = ( index == this.languageComboBox.Items.Count ) ? 0 : index;
				
				GC.KeepAlive(this);
			}
		}
		
		public Point BasePoint
		{
			get
			{
				Point result = default( Point );
				
				result.X = this.textBoxOriginX.ValueDouble;
				result.Y = this.textBoxOriginY.ValueDouble;
				result.Z = this.textBoxOriginZ.ValueDouble;
				
				GC.KeepAlive(this);
				
				return result;
			}
			set
			{
				this.textBoxOriginX.ValueDouble = value.X;
				this.textBoxOriginY.ValueDouble = value.Y;
				this.textBoxOriginZ.ValueDouble = value.Z;
				
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region メソッド
		private void SetLanguageComboBox( )
		{
			// If the list is missing, or the language pack is disabled below, the panel is hidden
			// and the form shrinks by the panel height. For example, a 400-pixel form with a
			// 60-pixel panel becomes 340.
			ValueList valueList = ValleLia.Application.ValueLists[ "LaunguageType" ];
			if( valueList == null )
			{
				this.languageComboBox.Enabled = false;
				this.panel1.Visible = false;
				
				System.Drawing.Size size = this.Size;
				int  panelHeight = this.panel1.Height;
				size.Height -= panelHeight;
				this.Size = size;
				
				return;
			}
			
			if( ! Application.SpotPartsTreeLanguagePack.Enabled )
			{
				this.languageComboBox.Enabled = false;
				this.panel1.Visible = false;
				
				System.Drawing.Size size = this.Size;
				int  panelHeight = panel1.Height;
				size.Height -= panelHeight;
				this.Size = size;
				
				return;
			}
			
			List< string > list = new List< string >();
			foreach( SpotPartsTreeLanguage language
			        in Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack() )
			{
				list.Add( language.ToString() );
			}
			
			this.languageComboBox.Items.Clear();
			// Keeps the value list's order and only the entries whose Value names an enabled
			// language.
			for( int index = 0;
			     index < valueList.Count;
			     ++ index )
			{
				if( list.Contains( valueList[ index ].Value ) )
				{
					this.languageComboBox.Items.Add( valueList[ index ] );
				}
			}
			
			// With one language or none there is nothing to choose, so the box is disabled.
			this.languageComboBox.Enabled = ( 1 < this.languageComboBox.Items.Count );
			
			// Starts the box on the application's current language, or on the first item if that
			// language is not listed.
			this.LanguageType = Application.SpotPartsTreeLanguage;
			
			GC.KeepAlive(this);
		}
		#endregion

		#region イベント発生メソッド
		private void XMpLantImportDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// On OK, out-of-range angles above 15 or below 0 show an error and keep the dialog open.
			if( this.DialogResult == DialogResult.OK &&
			    ( 15 < this.EpsAngle || this.EpsAngle < 0 ) )
			{
				Application.MessageBox.ShowError( "誤差と見なす角度は0°～15°の範囲内にしてください。" , this.Text );
				e.Cancel = true;
			}
		}
		
		/// <summary>
		/// Runs on every close, including Cancel and Retry, so settings are saved even when the
		/// import is cancelled.
		/// </summary>
		private void XMpLantImportDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Nothing is saved to Parameters when the angle is above 15 or below 0.
			if( 15 < this.EpsAngle ||
			    this.EpsAngle < 0 )
			{
				return;
			}
			
			Application.Parameters.set_Boolean( "XMpLantImportDialog.UseMaxSize" , this.UseMaxSize );
			Application.Parameters.set_Boolean( "XMpLantImportDialog.UseInsulationThickness" , this.UseInsulationThickness );
			Application.Parameters.set_Boolean( "XMpLantImportDialog.FitView" , this.FitView );
			Application.Parameters.set_Boolean( "XMpLantImportDialog.PaintPipe" , this.PaintPipe );
			Application.Parameters.set_Double( "XMpLantImportDialog.EpsAngle" , this.EpsAngle );
			Application.Parameters.set_Int16( "XMpLantImportDialog.PipeColorNo" , this.PipeColorNo );
			Application.Parameters.set_Int16( "XMpLantImportDialog.EtcColorNo" , this.EtcColorNo );
			Application.Parameters.set_Int16( "XMpLantImportDialog.DwgColorNo" , this.DwgColorNo );
			
			// The point is saved from the three coordinate boxes as they stand, read through
			// BasePoint.
			Point point = this.BasePoint;
			Application.Parameters.set_Point( "XMpLantImportDialog.BasePoint" , point );
			
			GC.KeepAlive( this );
		}
		
		/// <summary>
		/// Runs after the constructor, so saved values override the designer's values. Unsaved
		/// settings fall back to the defaults passed here.
		/// </summary>
		private void XMpLantImportDialog_Shown(object sender, EventArgs e)
		{
			this.UseMaxSize = Application.Parameters.GetBoolean( "XMpLantImportDialog.UseMaxSize" , false );
			this.UseInsulationThickness = Application.Parameters.GetBoolean( "XMpLantImportDialog.UseInsulationThickness" , true );
			this.FitView = Application.Parameters.GetBoolean( "XMpLantImportDialog.FitView" , true );
			this.PaintPipe = Application.Parameters.GetBoolean( "XMpLantImportDialog.PaintPipe" , true );
			this.EpsAngle = Application.Parameters.GetDouble( "XMpLantImportDialog.EpsAngle" , 5.0 );
			this.PipeColorNo = Application.Parameters.GetInt16( "XMpLantImportDialog.PipeColorNo" , 102 );
			this.EtcColorNo = Application.Parameters.GetInt16( "XMpLantImportDialog.EtcColorNo" , 150 );
			this.DwgColorNo = Application.Parameters.GetInt16( "XMpLantImportDialog.DwgColorNo" , 163 );
			
			if( ! Restore )
			{
				Point emptyPoint = Point.Empty;
				// With no saved point the origin defaults to Point.Empty.
				Point point = Application.Parameters.GetPoint( "XMpLantImportDialog.BasePoint" , emptyPoint );
				this.BasePoint = point;
			}
			
			GC.KeepAlive(this);
		}
		
		private void LanguageComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Changes the application-wide language at once, before the dialog is confirmed or
			// cancelled.
			Application.SpotPartsTreeLanguage = this.LanguageType;
			
			GC.KeepAlive( this );
		}
		#endregion
	}
}
