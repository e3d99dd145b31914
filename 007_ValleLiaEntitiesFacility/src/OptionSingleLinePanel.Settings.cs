/*
 * Edits the single-line drawing settings through a working copy: LoadSetting or ImportSettings
 * copies the incoming settings into singleLineSetting, splits the symbol sizes into per-purpose
 * arrays in symbolSizeDic along with the pen-width arrays, and UpdateDataToControl shows them in
 * the controls. Saving runs the reverse path: UpdateControlToData reads the controls back,
 * MultipleData spreads any size change in the 一般, 一般(竪) and 弁類 rows to their dependent purposes,
 * and the arrays are written into singleLineSetting and copied out. The three origin arrays hold
 * the sizes last loaded or last propagated, and MultipleData scales by comparing against them. For
 * that reason every path that replaces symbolSizeDic also resets them.
 */
#region 使用する名前空間
using System;
using System.Drawing.Text;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
#endregion
namespace ValleLia.Entities.Facility {
	/// <summary>
	/// 要素配管オプション設定パネル
	/// </summary>
	public partial class OptionSingleLinePanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey {

		/// <summary>
		/// 設定を読み込みます。
		/// </summary>
		/// <param name="setting">設定</param>
		public void LoadSetting(ValleLia.Tools.SingleLineSetting setting)
		{
			// The panel edits its own singleLineSetting field. The setting argument is not touched
			// again until the Copy at the end of SaveSetting.
			this.singleLineSetting.Copy(setting);

			// 記号サイズ
			foreach (string purpose in ValleLia.Tools.PurposeList.GetSymbolSubSetNames() )
            {
				// Each purpose gets a new 12-element array. The inner loop runs over that array's
				// length, so it reads 12 entries from the stored sizes.
				symbolSizeDic[purpose] = new double[12];
				for (int i = 0; i < symbolSizeDic[purpose].Length; i++)
				{
					symbolSizeDic[purpose][i] = singleLineSetting.get_PurposeSymbolSize(purpose)[i];
				}

				// Only these three purposes get a baseline. Cloning keeps later edits in
				// symbolSizeDic from changing the baseline that MultipleData divides by.
				if (purpose == "一般")
				{
					this.originSymbolSize = (double[])symbolSizeDic[purpose].Clone();
				}
				else if (purpose == "弁類")
				{
					this.originValveSymbolSize = (double[])symbolSizeDic[purpose].Clone();
				}
				else if (purpose == "一般(竪)")
				{
					this.originVerticalSymbolSize = (double[])symbolSizeDic[purpose].Clone();
				}
			}

			// 描線幅
			for (int i=0; i<higeWidths.Length; i++)
				higeWidths[i] = this.singleLineSetting.PurposeSymbolPenWidthGeneral[i];
			// The R widths and the valve widths below are loaded the same way, element by element,
			// into arrays the panel keeps separately from singleLineSetting.
			for (int i=0; i<higeRWidths.Length; i++)
				higeRWidths[i] = this.singleLineSetting.PurposeSymbolPenWidthGeneralR[i];

			// 弁類作図線幅
			this.checkBoxValveLayerLineWidth.Checked = this.singleLineSetting.UseValveWidth;
			for (int i=0; i<valveWidths.Length; i++)
				valveWidths[i] = this.singleLineSetting.PurposeSymbolPenWidthGeneralV[i];

			// Runs last because UpdateDataToControl reads symbolSizeDic by purpose name, so every
			// array must already be filled.
			this.UpdateDataToControl();
		}

		/// <summary>
		/// 設定を保存します。
		/// </summary>
		/// <param name="setting">設定</param>
		public void SaveSetting(ValleLia.Tools.SingleLineSetting setting)
		{
			// The order matters. The controls are read first, so MultipleData sees the user's
			// latest 一般, 一般(竪) and 弁類 values and can scale the dependent purposes before anything
			// is written.
			this.UpdateControlToData();
			this.MultipleData();

			// 記号サイズ
			foreach (string purpose in ValleLia.Tools.PurposeList.GetSymbolSubSetNames() )
            {
				for (int i = 0; i < symbolSizeDic[purpose].Length; i++)
				{
					// Writes each propagated size back through the array that
					// get_PurposeSymbolSize returns for that purpose.
					singleLineSetting.get_PurposeSymbolSize(purpose)[i] = symbolSizeDic[purpose][i];
				}
			}

			// 描線幅
			for (int i=0; i<higeWidths.Length; i++)
				this.singleLineSetting.PurposeSymbolPenWidthGeneral[i] = higeWidths[i];
			for (int i=0; i<higeRWidths.Length; i++)
				this.singleLineSetting.PurposeSymbolPenWidthGeneralR[i] = higeRWidths[i];

			// 弁類作図線幅
			this.singleLineSetting.UseValveWidth = this.checkBoxValveLayerLineWidth.Checked;
			for (int i=0; i<valveWidths.Length; i++)
				this.singleLineSetting.PurposeSymbolPenWidthGeneralV[i] = valveWidths[i];

			// Only now is the caller's setting changed, and it receives the fully propagated copy.
			setting.Copy( this.singleLineSetting );
			GC.KeepAlive(this);
        }

		/// <summary>
		/// 設定を読み込みます。
		/// </summary>
		/// <param name="filename">ファイル名</param>
		public void Import(string filename)
		{
			ValleLia.Tools.SingleLineSetting setting=new ValleLia.Tools.SingleLineSetting();
			// If Load returns false, the panel keeps its current values and controls unchanged.
			if ( setting.Load( filename ) )
			{
				this.LoadSetting( setting );
			}
		}

		/// <summary>
		/// 設定をファイルに書き込みます。
		/// </summary>
		/// <param name="filename">ファイル名</param>
		public void Export(string filename)
		{
			ValleLia.Tools.SingleLineSetting setting=new ValleLia.Tools.SingleLineSetting();
			// SaveSetting also runs MultipleData and resets the baselines, so exporting commits
			// the pending size propagation in the panel itself.
			this.SaveSetting( setting );
			setting.Save( filename );
			GC.KeepAlive(this);
		}

		#region コントロールの更新/データの更新
		/// <summary>
		/// ダイアログにデータを表示します。
		/// </summary>
		private void UpdateDataToControl()  
		{
			// 記号ファイル記入内容
			for( int i=0; i<comboBoxs.Length; i++ )
                comboBoxs[ i ].ValueDouble = this.symbolSizeDic[ "一般"][ i ];

			for( int i=0; i<comboBoxVs.Length; i++ )
                comboBoxVs[ i ].ValueDouble = this.symbolSizeDic[ "弁類"][ i ];

			for( int i=0; i<comboBoxVPs.Length; i++ )
				comboBoxVPs[ i ].ValueDouble = this.symbolSizeDic[ "一般(竪)" ][ i ];

			for( int i=0; i<comboBoxVDWs.Length; i++ )
				comboBoxVDWs[ i ].ValueDouble = this.symbolSizeDic[ "ダクトW(竪)" ][ i ];

			for( int i=0; i<comboBoxVDHs.Length; i++ )
				comboBoxVDHs[ i ].ValueDouble = this.symbolSizeDic[ "ダクトH(竪)" ][ i ];

			// 方向矢印
			double bodyScale = this.singleLineSetting.DisplayBarbScale;
			// DisplayBarbScale encodes the arrow mode. A negative value means hidden
			// (radioButton1), 0 means actual scale (radioButton3), and a positive N means 1/N
			// (radioButton2).
			if( bodyScale < 0.0 )
			{
				// 非表示
				this.radioButton1.Checked = true;
				this.radioButton2.Checked = false;
				this.radioButton3.Checked = false;
			}
			else if ( bodyScale == 0.0 )
			{
				// 現尺
				this.radioButton3.Checked = true;
				this.radioButton1.Checked = false;
				this.radioButton2.Checked = false;
			}
			else
			{
				// 1/??
				this.radioButton2.Checked = true;
				this.radioButton1.Checked = false;
				this.radioButton3.Checked = false;

				// For a stored 100.0 this builds "1/100" and selects the combo item with that
				// exact text. If no item matches, SelectedIndex stays as it was.
				string strBodyScale = "1/" + this.singleLineSetting.DisplayBarbScale.ToString();
				for( int i=0; i<this.comboBoxWithHeadlineBeard.Items.Count; i++ )
				{
					if( this.comboBoxWithHeadlineBeard.Items[ i ].ToString() == strBodyScale )
					{
						this.comboBoxWithHeadlineBeard.SelectedIndex = i;
						break;
					}
				}
			}

			// 文字設定
			this.comboBoxFont.FamilyName = this.singleLineSetting.PurposeMarkFont;
			// The text ratio, distance and minimum distance go straight to their value boxes, with
			// no conversion.
			this.comboBoxWithHeadlineRatio.ValueDouble = this.singleLineSetting.PurposeMarkRatio;
			this.textBoxWithHeadlineDistance.ValueDouble = this.singleLineSetting.PurposeMarkDistance;
			this.textBoxWithHeadlineMinimum.ValueDouble = this.singleLineSetting.PurposeMarkMinDistance;

			// レジューサーの種類記入
			this.imageComboBox1.SelectedIndex = this.singleLineSetting.ReducerSingleType;
			this.imageComboBoxHopper.SelectedIndex = this.singleLineSetting.DuctReducerSingleType;

			// 弁類:ジョイント実線表示の有無の記入
			this.checkBoxJointSolidLine.Checked = singleLineSetting.UseSolidLineJointBarb;
			this.checkBoxValveSolidLine.Checked = singleLineSetting.UseSolidLineValve;

			// 隠蔽マーク:配管
			this.imageComboBoxPipeHideMark.SelectedIndex = (int)this.singleLineSetting.PipeHideMark;

			// 隠蔽マーク:ダクト
			this.imageComboBoxDuctHideMark.SelectedIndex = (int)this.singleLineSetting.DuctHideMark;

			// ソケット表示
			this.checkBoxSocketDisplay.Checked = this.singleLineSetting.SocketDisplay;

			// フランジ表示
			this.checkBoxFlangeDisplay.Checked = this.singleLineSetting.FlangeDisplay;

			// キャンバス表示
			this.checkBoxCanvasDisplay.Checked = this.singleLineSetting.CanvasDisplay;

			// VAV CAV用紙表示
			this.checkBoxVAVCAVPaperDisplay.Checked = this.singleLineSetting.VAVCAVPaperDisplay;

			// 消音エルボ用紙表示
			this.checkBoxSilentElbowPaperDisplay.Checked = this.singleLineSetting.SilentElbowPaperDisplay;

			// フレキ上下記号表示
			this.checkBoxFlexUpDnMarkDisplay.Checked = this.singleLineSetting.FlexUpDnMarkDisplay;

			// 3.記入されたスケールに応じて方向矢印を消去する
			this.comboBoxWithHeadlineBeardScale.ValueDouble = this.singleLineSetting.DeleteBarbScale;

			// 最小窓サイズ
			this.comboBoxWithHeadlineValveScale.ValueDouble = this.singleLineSetting.MinValveScale;

			// 弁スケール判定を描く
			this.checkBoxValveScaleFlag.Checked = this.singleLineSetting.ValveMarkScaleFlag;

			// ジョイントスケール判定を描く
			this.checkBoxJointScaleFlag.Checked = this.singleLineSetting.JointMarkScaleFlag;

			// 弁類作図線幅
			this.checkBoxValveLayerLineWidth.Checked = this.singleLineSetting.UseValveWidth;

			// ダクトW竪配管時の用紙サイズ取得
			this.checkBoxRectDuctPaper.Checked = this.singleLineSetting.VertialDuctPaperSize;

			// 最小窓サイズ 記号サイズ変更入力可否
			this.comboBoxWithHeadlineValveScale.Enabled = this.checkBoxValveScaleFlag.Checked;

			// 常時切り換わるコンボボックスのページ内容をコントロールに記入する
			this.comboBoxWithHeadlineValveScale.Refresh();
			// Both scale combos are redrawn after their values are set, so the displayed page
			// shows the new value.
			this.comboBoxWithHeadlineBeardScale.Refresh();

			// ダクトW竪設定
			this.panelVerticalDuct.Enabled = this.checkBoxRectDuctPaper.Checked;

			// T=16角ダクト単線図、斜線によるスペース塗り潰し
			this.hatchingForT16DuctSingleLineCheckBox.Checked = this.singleLineSetting.HatchingForT16DuctSingleLine;
			// The hatching width is loaded regardless of the hatching checkbox state.
			this.hatchingWidthValueBox.ValueDouble = this.singleLineSetting.HatchingWidth;
  			GC.KeepAlive(this);
       }

		/// <summary>
		/// ダイアログから設定をコピーします。
		/// </summary>
		private void UpdateControlToData() 
		{
			// 配管の文字設定
			singleLineSetting.PurposeMarkFont = this.comboBoxFont.FamilyName;
			// These values go straight from the controls into singleLineSetting. The symbol-size
			// arrays below are only written into singleLineSetting later, by SaveSetting or
			// ExportSettings.
			singleLineSetting.PurposeMarkRatio = this.comboBoxWithHeadlineRatio.ValueDouble;
			singleLineSetting.PurposeMarkDistance = this.textBoxWithHeadlineDistance.ValueDouble;
			singleLineSetting.PurposeMarkMinDistance = this.textBoxWithHeadlineMinimum.ValueDouble;

			// レジューサーの種類記入
			singleLineSetting.ReducerSingleType = this.imageComboBox1.SelectedIndex;
			// Reads the raw SelectedIndex, which mirrors how UpdateDataToControl set it.
			singleLineSetting.DuctReducerSingleType = this.imageComboBoxHopper.SelectedIndex;

			// 弁類:ジョイント実線表示の有無の記入
			this.singleLineSetting.UseSolidLineJointBarb = this.checkBoxJointSolidLine.Checked;
			this.singleLineSetting.UseSolidLineValve = this.checkBoxValveSolidLine.Checked;

			// 記号ファイルの記入内容
			for( int i=0; i<comboBoxs.Length; i++ )
                symbolSizeDic[ "一般"][ i ] = comboBoxs[ i ].ValueDouble;

			// The combo arrays write into the arrays already held in symbolSizeDic, so those keys
			// must have been created by a load first.
			for( int i=0; i<comboBoxVs.Length; i++ )
                symbolSizeDic[ "弁類"][ i ] = comboBoxVs[ i ].ValueDouble ;

			for( int i=0; i<comboBoxVPs.Length; i++ )
				symbolSizeDic[ "一般(竪)" ][ i ] = comboBoxVPs[ i ].ValueDouble;

			for( int i=0; i<comboBoxVDWs.Length; i++ )
				symbolSizeDic[ "ダクトW(竪)" ][ i ] = comboBoxVDWs[ i ].ValueDouble;

			for( int i=0; i<comboBoxVDHs.Length; i++ )
				symbolSizeDic[ "ダクトH(竪)" ][ i ] = comboBoxVDHs[ i ].ValueDouble;

			// 方向矢印記入
			if( this.radioButton1.Checked == true )
			{
				// 表示しない
				this.singleLineSetting.DisplayBarbScale = -1.0;
			}
			else if( this.radioButton3.Checked == true )
			{
				// 現尺
				this.singleLineSetting.DisplayBarbScale = 0.0;
			}
			else
			{
				// 1/??
				double[] dbScales = new double[]{ 10.0, 20.0, 30.0, 50.0, 60.0, 100.0, 200.0, 300.0, 400.0, 500.0, 600.0 };
				// Combo index i maps to dbScales[i], so index 5 stores 100.0, which
				// UpdateDataToControl turns back into "1/100". With no selection, the value falls
				// back to 100.0.
				if( this.comboBoxWithHeadlineBeard.SelectedIndex >= 0 )
					this.singleLineSetting.DisplayBarbScale = dbScales[ this.comboBoxWithHeadlineBeard.SelectedIndex ];
				else
					this.singleLineSetting.DisplayBarbScale = 100.0;
			}

			// 隠蔽マーク:配管記入
			this.singleLineSetting.PipeHideMark = (ValleLia.Tools.SingleLineSetting.HideMarkType)this.imageComboBoxPipeHideMark.SelectedIndex;

			// 隠蔽マーク:ダクト記入
			this.singleLineSetting.DuctHideMark = (ValleLia.Tools.SingleLineSetting.HideMarkType)this.imageComboBoxDuctHideMark.SelectedIndex;

			// ソケット表示
			this.singleLineSetting.SocketDisplay = this.checkBoxSocketDisplay.Checked;
			// フランジ表示
			this.singleLineSetting.FlangeDisplay = this.checkBoxFlangeDisplay.Checked;
			// キャンバス表示
			this.singleLineSetting.CanvasDisplay = this.checkBoxCanvasDisplay.Checked;
			// VAV CAV用紙表示
			this.singleLineSetting.VAVCAVPaperDisplay = this.checkBoxVAVCAVPaperDisplay.Checked;
			// 消音エルボ用紙表示
			this.singleLineSetting.SilentElbowPaperDisplay = this.checkBoxSilentElbowPaperDisplay.Checked;
			// フレキ上下記号表示
			this.singleLineSetting.FlexUpDnMarkDisplay = this.checkBoxFlexUpDnMarkDisplay.Checked;
			// 3.記入されたスケールに応じて方向矢印を消去する
			this.singleLineSetting.DeleteBarbScale = this.comboBoxWithHeadlineBeardScale.ValueDouble;

			// 最小窓サイズ
			this.singleLineSetting.MinValveScale = this.comboBoxWithHeadlineValveScale.ValueDouble;
			// 弁スケール判定有無の記入
			this.singleLineSetting.ValveMarkScaleFlag = this.checkBoxValveScaleFlag.Checked;

			// ジョイントスケール判定有無の記入
			this.singleLineSetting.JointMarkScaleFlag = this.checkBoxJointScaleFlag.Checked;

			// 弁類作図線幅
			this.singleLineSetting.UseValveWidth = this.checkBoxValveLayerLineWidth.Checked;

			// ダクトW竪配管時の用紙サイズ取得
			this.singleLineSetting.VertialDuctPaperSize = this.checkBoxRectDuctPaper.Checked;

			// T=16角ダクト単線図、斜線によるスペース塗り潰し
			this.singleLineSetting.HatchingForT16DuctSingleLine = this.hatchingForT16DuctSingleLineCheckBox.Checked;
			// This is the last field copied. Symbol sizes and pen widths stay in the panel's
			// arrays until the caller writes them.
			this.singleLineSetting.HatchingWidth = this.hatchingWidthValueBox.ValueDouble;
			GC.KeepAlive(this);
        }
		#endregion

		#region 配管取り合いの全記号に対する一連の処理
	  	/// <summary>
		/// 配管取り合いの全記号に対する一連の処理(拡大縮小、図面空間への貼り付け) 
		/// </summary>
		private void MultipleData()
		{
			// 記号サイズ
			for( int i=0; i<this.originSymbolSize.Length; i++ )
			{
				// The ratio is computed per column i. For example, with a baseline of 2.0 and an
				// entered 一般 value of 3.0 the ratio is 1.5, so a dependent size of 4.0 becomes
				// Round(6.0, 2) = 6.0.
				double ratio = this.symbolSizeDic[ "一般" ][ i ] / this.originSymbolSize[ i ];
				double verticalRatio = this.symbolSizeDic[ "一般(竪)" ][ i ] / this.originVerticalSymbolSize[ i ];

				// Visits every key in symbolSizeDic, so a purpose present in the dictionary is
				// scaled whether or not it is listed in GetSymbolSubSetNames.
				foreach (string purpose in this.symbolSizeDic.Keys )
				{
					// The eleven named purposes are the scale sources and the valve-driven group.
					// They are never scaled by the 一般 or 一般(竪) ratio here, so they keep their own
					// entered values.
					if( !( ( purpose == "一般" ) || ( purpose == "一般(竪)" ) 
						|| (purpose == "弁類") || (purpose == "ダンパー類")
						|| (purpose == "キャンバス") || ( purpose == "VAV・CAV" )
						|| ( purpose == "ダクトW(竪)" ) || ( purpose == "ダクトH(竪)" ) 
						|| ( purpose == "フランジ止め・金網 (間隔)" ) || ( purpose == "フランジ止め・金網 (サイズ)" )
						|| ( purpose == "消音エルボ" )
						) )
					{

						// A key containing "(竪)" follows the vertical ratio. All other dependent
						// keys follow the 一般 ratio.
						if( purpose.Contains( "(竪)" ) )
						{
							// 配管用記号、垂直配管用記入寸法
							if( this.originVerticalSymbolSize[ i ] != this.symbolSizeDic[ "一般(竪)" ][ i ] )
							{
								// A zero baseline would make the ratio infinite or NaN. In that
								// case the dependent entry is set equal to the source value
								// instead of being scaled.
								if( this.originVerticalSymbolSize[ i ] != 0.0 )
								{
									// Scaling happens only when the source column differs from its
									// baseline, so unchanged columns keep whatever dependent
									// values the user entered.
									double result = Calc.Round( this.symbolSizeDic[ purpose ][ i ] * verticalRatio, 2 );
									this.symbolSizeDic[ purpose ][ i ] = result;
								}
								else
								{
									this.symbolSizeDic[ purpose ][ i ] = this.symbolSizeDic[ "一般(竪)" ][ i ];
								}
							}
						}
						else
						{
							// 配管用記号、ヘッダー記入寸法
							if( this.originSymbolSize[ i ] != this.symbolSizeDic[ "一般" ][ i ] )
							{
								// The same zero guard as the vertical branch: with a 0.0 baseline,
								// the 一般 value is copied over.
								if( this.originSymbolSize[ i ] != 0.0 )
								{
									double result = Calc.Round( this.symbolSizeDic[ purpose ][ i ] * ratio, 2 );
									this.symbolSizeDic[ purpose ][ i ] = result;
								}
								else
								{
									this.symbolSizeDic[ purpose ][ i ] = this.symbolSizeDic[ "一般" ][ i ];
								}
							}
						}
					}
				}
            }

			//配管用記号、ヘッダー記入寸法
			this.originSymbolSize = (double[])symbolSizeDic[ "一般" ].Clone();

			//配管用記号、垂直配管用記入寸法
			this.originVerticalSymbolSize = (double[])symbolSizeDic[ "一般(竪)" ].Clone();

			// 弁類記号寸法	
			for( int i=0; i<this.originValveSymbolSize.Length; i++ )
			{
				// The valve-driven group is scaled only for columns where 弁類 moved away from its
				// baseline.
				if( this.originValveSymbolSize[ i ] != this.symbolSizeDic[ "弁類" ][ i ] )
				{
					// For example, a baseline of 5 and a new 弁類 value of 10 give size = 2, so a
					// ダンパー類 value of 3.5 becomes 7.0. When the baseline is 0, this quotient is
					// computed but not used.
					double size = this.symbolSizeDic[ "弁類" ][ i ] / this.originValveSymbolSize[ i ];

					// 弁類記号寸法
					// ダンパー類寸法記入
					if( this.originValveSymbolSize[ i ] != 0.0 )
					{
						double result = Calc.Round( this.symbolSizeDic[ "ダンパー類" ][ i ] * size, 2 );
						// Each of the six dependent valve purposes is scaled by the same factor
						// and rounded to 2 places.
						this.symbolSizeDic[ "ダンパー類" ][ i ] = result;

	  					// VAV・CAV寸法
						result = Calc.Round( this.symbolSizeDic[ "VAV・CAV" ][ i ] * size, 2 );
						this.symbolSizeDic[ "VAV・CAV" ][ i ] = result;

						// キャンバス寸法
						result = Calc.Round( this.symbolSizeDic[ "キャンバス" ][ i ] * size, 2 );
						this.symbolSizeDic[ "キャンバス" ][ i ] = result;

						// 垂直配管スリーブ記号記入寸法(間隔)
						result = Calc.Round( this.symbolSizeDic[ "フランジ止め・金網 (間隔)" ][ i ] * size, 2 );
						this.symbolSizeDic[ "フランジ止め・金網 (間隔)" ][ i ] = result;

						// 垂直配管スリーブ記号記入寸法(サイズ)
						result = Calc.Round( this.symbolSizeDic[ "フランジ止め・金網 (サイズ)" ][ i ] * size, 2 );
						this.symbolSizeDic[ "フランジ止め・金網 (サイズ)" ][ i ] = result;

						// 消音エルボ寸法
						result = Calc.Round( this.symbolSizeDic[ "消音エルボ" ][ i ] * size, 2 );
						this.symbolSizeDic[ "消音エルボ" ][ i ] = result;
					}
					else
					{
						// With a zero baseline, every dependent valve purpose takes the 弁類 value
						// directly.
						this.symbolSizeDic[ "ダンパー類" ][ i ] = this.symbolSizeDic[ "弁類" ][ i ];

						this.symbolSizeDic[ "VAV・CAV" ][ i ] = this.symbolSizeDic[ "弁類" ][ i ];

						this.symbolSizeDic[ "キャンバス" ][ i ] = this.symbolSizeDic[ "弁類" ][ i ];

						this.symbolSizeDic[ "フランジ止め・金網 (間隔)" ][ i ] = this.symbolSizeDic[ "弁類" ][ i ];

						this.symbolSizeDic[ "フランジ止め・金網 (サイズ)" ][ i ] = this.symbolSizeDic[ "弁類" ][ i ];

						this.symbolSizeDic[ "消音エルボ" ][ i ] = this.symbolSizeDic[ "弁類" ][ i ];
					}
				}
			}

			// Resetting the valve baseline last means the next call compares against the values
			// just propagated.
			this.originValveSymbolSize = (double[])symbolSizeDic[ "弁類" ].Clone();
			GC.KeepAlive(this);
		}
		#endregion

		/// <summary>
		/// 文字列で寸法比を取得する
		/// </summary>
		/// <param name="size">記入された寸法</param>
		/// <param name="baseSize">もとの寸法</param>
		/// <returns>文字列で寸法比</returns>
		private string GetRatioString( double size, double baseSize )
		{
			// 現状の配管記号寸法にするための比率を求める
			string add; //倍 
			// For example, a size of 3 and a baseSize of 2 give 1.5, which is formatted as
			// "1.50倍".
			double ratio = Calc.Round( size / baseSize, 2 );
			add = "倍";
			string str = ratio.ToString( "F2" ) + add;
			GC.KeepAlive(this);
			return str;
		}

		#region ILocalSettingsPanel メンバ
		/// <summary>
		/// ローカル専用設定データをダイアログに読み込みます。
		/// </summary>
		/// <param name="data">設定データ。</param>
		public virtual void ImportSettings( LocalSettingsData data )
		{
			// Follows the same loading steps as LoadSetting, but the source is the shared
			// LocalSettingsData.
			this.singleLineSetting.Copy( data.SingleLineSetting );

			// 記号サイズ
			foreach (string purpose in ValleLia.Tools.PurposeList.GetSymbolSubSetNames() )
            {
				this.symbolSizeDic[ purpose ] = new double[ 12 ];
				for (int i = 0; i < this.symbolSizeDic[ purpose ].Length; i++)
				{
                    // Each purpose array is again rebuilt with 12 entries, and the baselines are
                    // reset from the newly loaded values.
                    this.symbolSizeDic[ purpose ][ i ] = this.singleLineSetting.get_PurposeSymbolSize(purpose)[i];
				}

				if ( purpose == "一般" )
				{
					this.originSymbolSize = (double[])symbolSizeDic[ purpose ].Clone();
				}
				else if( purpose == "弁類" )
				{
					this.originValveSymbolSize = (double[])symbolSizeDic[ purpose ].Clone();
				}
				else if ( purpose == "一般(竪)" )
				{
					this.originVerticalSymbolSize = (double[])symbolSizeDic[ purpose ].Clone();
				}
			}

			// 描線幅
			for (int i=0; i<this.higeWidths.Length; i++)
				this.higeWidths[ i ] = this.singleLineSetting.PurposeSymbolPenWidthGeneral[ i ];
			for (int i=0; i<this.higeRWidths.Length; i++)
				this.higeRWidths[ i ] = this.singleLineSetting.PurposeSymbolPenWidthGeneralR[ i ];

			// 弁類作図線幅
			this.checkBoxValveLayerLineWidth.Checked = this.singleLineSetting.UseValveWidth;
			// The valve widths are only loaded here. The panel offers no width dialog for them,
			// unlike higeWidths.
			for (int i=0; i<this.valveWidths.Length; i++)
				this.valveWidths[ i ] = this.singleLineSetting.PurposeSymbolPenWidthGeneralV[ i ];

			this.UpdateDataToControl();
		}

		/// <summary>
		/// ローカル専用設定をダイアログからデータにコピーします。
		/// </summary>
		/// <param name="data">設定データ</param>
		/// <param name="status">インポート/エクスポート ステータス</param>
		public virtual void ExportSettings( LocalSettingsData data , LocalSettingsStatus status )
		{
			// Follows the same order as SaveSetting: read the controls, propagate the sizes, then
			// write the arrays into singleLineSetting.
			this.UpdateControlToData();
			this.MultipleData();

			// 配管取合記号記入寸法
			foreach (string purpose in ValleLia.Tools.PurposeList.GetSymbolSubSetNames() )
            {
				for (int i = 0; i < this.symbolSizeDic[ purpose ].Length; i++)
				{
                    this.singleLineSetting.get_PurposeSymbolSize(purpose)[i] = this.symbolSizeDic[ purpose ][ i ];
				}
			}

			// 描線幅
			for (int i=0; i<this.higeWidths.Length; i++)
				this.singleLineSetting.PurposeSymbolPenWidthGeneral[ i ] = this.higeWidths[ i ];
			for (int i=0; i<this.higeRWidths.Length; i++)
				this.singleLineSetting.PurposeSymbolPenWidthGeneralR[ i ] = this.higeRWidths[ i ];

			// 弁類作図線幅
			this.singleLineSetting.UseValveWidth = this.checkBoxValveLayerLineWidth.Checked;
			for (int i=0; i<this.valveWidths.Length; i++)
				this.singleLineSetting.PurposeSymbolPenWidthGeneralV[ i ] = this.valveWidths[ i ];

			// The shared data is updated, and the status flag records that the single-line
			// settings were exported.
			data.SingleLineSetting.Copy( this.singleLineSetting );
			status.ExportSingleLineSetting = true;
            GC.KeepAlive(this);
  		}

		/// <summary>
		/// ローカル設定ダイアログをアクティブにした際に、パネルの表示内容を調整します。
		/// </summary>
		/// <param name="dialog">設定ダイアログ</param>
		public virtual void UpdatePanel( ILocalSettingsDialog dialog ) { }

		/// <summary>
		/// アクションメッセージを受け取る。
		/// </summary>
		/// <param name="args">メッセージ引数</param>
		public virtual void OnActionMessage( LocalSettingsPanelActionMessageArgs args ) { }
		#endregion

		#region IMoveFocusByEnterKey メンバ
		/// <summary>
		/// Enterキーでフォーカスを移動させるコントロールの設定
		/// </summary>
		/// <param name="list">コントロールの設定リスト。</param>
		public virtual void MoveFocusByEnterKey( MoveFocusByEnterKeyGroupList list )
		{
			// The second argument groups the controls for Enter-key focus movement: the text
			// distances are group 0, the general sizes group 1, the vertical sizes group 2, and
			// the duct sizes group 4.
			list.Add( this.textBoxWithHeadlineDistance, 0 );
			list.Add( this.textBoxWithHeadlineMinimum, 0 );
			list.Add( this.comboBoxWithUnitSize10, 1 );
			list.Add( this.comboBoxWithUnitSize20, 1 );
			list.Add( this.comboBoxWithUnitSize30, 1 );
			list.Add( this.comboBoxWithUnitSize50, 1 );
			list.Add( this.comboBoxWithUnitSize60, 1 );
			list.Add( this.comboBoxWithUnitSize100, 1 );
			list.Add( this.comboBoxWithUnitSize200, 1 );
			list.Add( this.comboBoxWithUnitSize300, 1 );
			list.Add( this.comboBoxWithUnitSize400, 1 );
			list.Add( this.comboBoxWithUnitSize500, 1 );
			list.Add( this.comboBoxWithUnitSize600, 1 );
			list.Add( this.comboBoxWithUnitSize601, 1 );
			list.Add( this.comboBoxWithUnitSizeV10, 2 );
			list.Add( this.comboBoxWithUnitSizeV20, 2 );
			list.Add( this.comboBoxWithUnitSizeV30, 2 );
			list.Add( this.comboBoxWithUnitSizeV50, 2 );
			list.Add( this.comboBoxWithUnitSizeV60, 2 );
			list.Add( this.comboBoxWithUnitSizeV100, 2 );
			list.Add( this.comboBoxWithUnitSizeV200, 2 );
			list.Add( this.comboBoxWithUnitSizeV300, 2 );
			list.Add( this.comboBoxWithUnitSizeV400, 2 );
			list.Add( this.comboBoxWithUnitSizeV500, 2 );
			list.Add( this.comboBoxWithUnitSizeV600, 2 );
			list.Add( this.comboBoxWithUnitSizeV601, 2 );

			// The loop is bounded by comboBoxVDWs.Length and indexes comboBoxVDHs with the same i,
			// so the H array must be at least as long as the W array. W and H boxes are added
			// alternately.
			for (int i=0; i<comboBoxVDWs.Length; i++)
			{
				list.Add( comboBoxVDWs[ i ], 4 );
				list.Add( comboBoxVDHs[ i ], 4 );
            }
            GC.KeepAlive(this);
		}
		#endregion

		/// <summary>
		/// 記号寸法(一覧)ダイアログを開く
		/// </summary>
		/// <param name="sender">送り側オブジェクト</param>
		/// <param name="e">イベント発行</param>
		private void button1_Click(object sender, EventArgs e)
		{
			// 記号寸法(一覧)ダイアログを開く
            ModalDialog.Show( new SymbolSizeDialog( this.singleLineSetting ) );
            GC.KeepAlive(this);
		}

		/// <summary>
		/// 記号寸法(個別)ダイアログを開く
		/// </summary>
		/// <param name="sender">呼び出し元オブジェクト</param>
		/// <param name="e">発行イベント</param>
		private void buttonSetting_Click( object sender, EventArgs e )
		{
			// 配管用記号の種類、ヘッダー記入寸法
			this.UpdateControlToData();

			// 記号単体でなく、他記号との関係を保持して記号寸法を変更する
			this.MultipleData();

			// スタートする個別ダイアログを区別する(取り合い)
			OptionSingleLineSizeDialog.Modes startMode = OptionSingleLineSizeDialog.Modes.Joint;
			// Any sender other than these two buttons opens the dialog in Joint mode.
			if( sender == this.buttonSetting2 )
			{
				// 弁類
				startMode = OptionSingleLineSizeDialog.Modes.Valve;
			}
			else if( sender == this.buttonSettingVertical )
			{
				// 垂直用
				startMode = OptionSingleLineSizeDialog.Modes.Vertical;
			}

			// 記号寸法設定ダイアログへ渡す
			OptionSingleLineSizeDialog dlgSize = new OptionSingleLineSizeDialog( this.symbolSizeDic, startMode  );
			// On OK, the dialog's dictionary replaces the panel's own, and the baselines are reset
			// to it. That way the dialog's per-purpose values are not rescaled by a later
			// MultipleData. On cancel, the propagation done just before the dialog opened remains
			// in symbolSizeDic.
			if( Application.ModalDialog.Show( dlgSize, this ) == DialogResult.OK )
            {
				// ダイアログで増値後の記号寸法を受け取る
				this.symbolSizeDic = dlgSize.SymbolSizeDic;

				// 配管取合記号記入寸法
				this.originSymbolSize = (double[])this.symbolSizeDic[ "一般" ].Clone();

				// 弁類配管記号記入寸法
				this.originValveSymbolSize = (double[])this.symbolSizeDic[ "弁類" ].Clone();

				// 垂直配管取合記号記入寸法
				this.originVerticalSymbolSize = (double[])this.symbolSizeDic[ "一般(竪)" ].Clone();

				// 記入された各値をダイアログに表示する
				this.UpdateDataToControl();
			}
		}

		/// <summary>
		/// 描線幅ダイアログを開く
		/// </summary>
		/// <param name="sender">送り側オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void buttonWidth_Click(object sender, EventArgs e)
		{
			// The dialog receives a clone, so a cancelled dialog leaves higeWidths untouched.
			OptionSingleLineWidthDialog dlg = new OptionSingleLineWidthDialog();
			this.UpdateControlToData();
			dlg.HigeWidths = (short[])this.higeWidths.Clone();
			if( Application.ModalDialog.Show( dlg, this ) == DialogResult.OK )
			{
				// On OK the panel adopts the dialog's array. It reaches singleLineSetting only
				// when SaveSetting or ExportSettings runs.
				this.higeWidths = dlg.HigeWidths;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 方向矢印 寸法　選択時のイベント
		/// </summary>
		/// <param name="sender">送り側オブジェクト</param>
		/// <param name="e">イベント発行</param>
		private void comboBoxWithHeadlineBeard_DropDown(
			object sender,
			System.EventArgs e)
		{
			// ラジオボタン「１／」を自動的にONにする
			this.radioButton2.Checked = true;
			// Opening the scale list switches to the 1/N radio button, so UpdateControlToData will
			// read the combo's selected index.
			this.radioButton1.Checked = false;
			this.radioButton3.Checked = false;
  			GC.KeepAlive(this);
		}
	}
}
