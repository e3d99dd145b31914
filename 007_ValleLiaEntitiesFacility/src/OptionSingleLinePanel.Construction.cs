/*
 * Sets up the single-line settings page before any values are shown. The constructor calls
 * InitializeComponent first, because every later step uses the controls it creates. It then loads
 * the symbol images and groups the twelve-step size combo boxes into arrays. Next it fills those
 * combo boxes from named application value lists, builds the image lists for the reducer, hopper
 * and hide-mark pickers, and adds the fixed scale and percent choices. It also creates empty
 * working buffers for settings data. DisposeComponents releases the designer component container.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Forms;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 単線の表現ページ。
	/// </summary>
	public partial class OptionSingleLinePanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
	{
		public OptionSingleLinePanel()
		{
			// Must run before anything below, since the picture boxes, combo boxes and image
			// combos referenced afterwards are only created here.
			this.InitializeComponent();
			// フォント
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.Text = "単線の表現";
			// Starts with a fresh settings object, so the page holds its own instance rather than
			// sharing one.
			this.singleLineSetting = new ValleLia.Tools.SingleLineSetting();
			// 図形パネル作成
			string sCaption;
			// 小マーク
			const string sImagePath = "Facility.PurposeSymbol.Joint";
			// The joint and valve pictures go through get_LanguageImage, while the four machine
			// pictures below use the plain OtherImages indexer; the two lookups are kept as they
			// are.
			pictureBoxJoint.Image = ValleLia.Application.OtherImages.get_LanguageImage(sImagePath);
			// 弁マーク
			const string sImagePathV = "Facility.PurposeSymbol.Valve";
			pictureBoxValve.Image = ValleLia.Application.OtherImages.get_LanguageImage(sImagePathV);
			// 機器マーク
			const string sImagePath0 = "Facility.PurposeSymbol3.General";
			pictureBoxM0.Image = ValleLia.Application.OtherImages[sImagePath0];
			const string sImagePath1 = "Facility.PurposeSymbol3.Drainage";
			pictureBoxM1.Image = ValleLia.Application.OtherImages[sImagePath1];
			const string sImagePath2 = "Facility.PurposeSymbol3.Drainage2";
			pictureBoxM2.Image = ValleLia.Application.OtherImages[sImagePath2];
			const string sImagePath3 = "Facility.PurposeSymbol3.Drainage3";
			pictureBoxM3.Image = ValleLia.Application.OtherImages[sImagePath3];

			// Working buffers start empty. The four arrays have length 12, the same as each
			// combo-box group built below.
			this.symbolSizeDic = new Dictionary<string, double[]>();
			this.higeWidths = new short[12];
			this.higeRWidths = new short[12];
			this.valveWidths = new short[12];
			this.machineSymbolScales = new double[12];
			// 倍率
			const string sValueListName = "Percent";
			ValueList valueList = ValleLia.Application.ValueLists[sValueListName];
			// A missing value list is skipped instead of throwing, so the percent combo simply
			// stays empty.
			if (valueList != null)
			{
				comboBoxWithHeadlineRatio.Items.AddRange(valueList.GetValueArray());
			}
			// Each group lists its twelve combo boxes in the same suffix order (10 through 601),
			// so a given index points to the same size step in every group.
			this.comboBoxs = new ComboBoxWithUnit[12]
			{
				this.comboBoxWithUnitSize10, 
				this.comboBoxWithUnitSize20, 
				this.comboBoxWithUnitSize30, 
				this.comboBoxWithUnitSize50, 
				this.comboBoxWithUnitSize60, 
				this.comboBoxWithUnitSize100, 
				this.comboBoxWithUnitSize200, 
				this.comboBoxWithUnitSize300, 
				this.comboBoxWithUnitSize400, 
				this.comboBoxWithUnitSize500, 
				this.comboBoxWithUnitSize600, 
				this.comboBoxWithUnitSize601
			};
			this.comboBoxVs = new ComboBoxWithUnit[12]
			{
				this.comboBoxWithUnitSizeV10, 
				this.comboBoxWithUnitSizeV20, 
				this.comboBoxWithUnitSizeV30, 
				this.comboBoxWithUnitSizeV50, 
				this.comboBoxWithUnitSizeV60, 
				this.comboBoxWithUnitSizeV100, 
				this.comboBoxWithUnitSizeV200, 
				this.comboBoxWithUnitSizeV300, 
				this.comboBoxWithUnitSizeV400, 
				this.comboBoxWithUnitSizeV500, 
				this.comboBoxWithUnitSizeV600, 
				this.comboBoxWithUnitSizeV601
			};
			this.comboBoxVPs = new ComboBoxWithUnit[12]
			{
				this.comboBoxWithUnitSizeVP10, 
				this.comboBoxWithUnitSizeVP20, 
				this.comboBoxWithUnitSizeVP30, 
				this.comboBoxWithUnitSizeVP50, 
				this.comboBoxWithUnitSizeVP60, 
				this.comboBoxWithUnitSizeVP100, 
				this.comboBoxWithUnitSizeVP200, 
				this.comboBoxWithUnitSizeVP300, 
				this.comboBoxWithUnitSizeVP400, 
				this.comboBoxWithUnitSizeVP500, 
				this.comboBoxWithUnitSizeVP600, 
				this.comboBoxWithUnitSizeVP601
			};
			this.comboBoxVDWs = new ComboBoxWithUnit[12]
			{
				this.comboBoxWithUnitSizeVDW10, 
				this.comboBoxWithUnitSizeVDW20, 
				this.comboBoxWithUnitSizeVDW30, 
				this.comboBoxWithUnitSizeVDW50, 
				this.comboBoxWithUnitSizeVDW60, 
				this.comboBoxWithUnitSizeVDW100, 
				this.comboBoxWithUnitSizeVDW200, 
				this.comboBoxWithUnitSizeVDW300, 
				this.comboBoxWithUnitSizeVDW400, 
				this.comboBoxWithUnitSizeVDW500, 
				this.comboBoxWithUnitSizeVDW600, 
				this.comboBoxWithUnitSizeVDW601
			};
			this.comboBoxVDHs = new ComboBoxWithUnit[12]
			{
				this.comboBoxWithUnitSizeVDH10, 
				this.comboBoxWithUnitSizeVDH20, 
				this.comboBoxWithUnitSizeVDH30, 
				this.comboBoxWithUnitSizeVDH50, 
				this.comboBoxWithUnitSizeVDH60, 
				this.comboBoxWithUnitSizeVDH100, 
				this.comboBoxWithUnitSizeVDH200, 
				this.comboBoxWithUnitSizeVDH300, 
				this.comboBoxWithUnitSizeVDH400, 
				this.comboBoxWithUnitSizeVDH500, 
				this.comboBoxWithUnitSizeVDH600, 
				this.comboBoxWithUnitSizeVDH601
			};
			// サイズリスト
			const string sValueListName2 = "SymbolSizeList2";
			ValueList valueList2 = ValleLia.Application.ValueLists[sValueListName2];
			// When the list is absent, every combo in the group stays empty. The same guard is
			// repeated for each list below.
			if (valueList2 != null)
			{
				ComboBoxWithUnit[] array = this.comboBoxs;
				for (int i = 0; i < array.Length; i++)
				{
					// ToArray is called again for each combo box, so each one receives the full
					// item set.
					array[i].Items.AddRange(valueList2.ToArray());
				}
			}
			// 機器サイズリスト
			const string sValueListName3 = "SymbolSizeList3";
			ValueList valueList3 = ValleLia.Application.ValueLists[sValueListName3];
			if (valueList3 != null)
			{
				ComboBoxWithUnit[] array = this.comboBoxVs;
				for (int i = 0; i < array.Length; i++)
				{
					array[i].Items.AddRange(valueList3.ToArray());
				}
			}
			// 小マークサイズリスト
			const string sValueListNameV = "SymbolSizeListV";
			ValueList valueListV = ValleLia.Application.ValueLists[sValueListNameV];
			if (valueListV != null)
			{
				ComboBoxWithUnit[] array = this.comboBoxVPs;
				for (int i = 0; i < array.Length; i++)
				{
					array[i].Items.AddRange(valueListV.ToArray());
				}
			}
			//ダクト専用
			const string sValueListNameVD = "SymbolSizeListDuctV";
			ValueList valueListVD = ValleLia.Application.ValueLists[sValueListNameVD];
			if (valueListVD != null)
			{
				// The duct list fills two groups, the width combos and the height combos, so both
				// offer the same choices.
				ComboBoxWithUnit[] array = this.comboBoxVDWs;
				for (int i = 0; i < array.Length; i++)
				{
					array[i].Items.AddRange(valueListVD.ToArray());
				}
				array = this.comboBoxVDHs;
				for (int i = 0; i < array.Length; i++)
				{
					array[i].Items.AddRange(valueListVD.ToArray());
				}
			}
			// The image list starts with no captions; the loop then adds each image under its key.
			string[] sCaptions = new string[]
			{};
			// 画像リスト
			System.Drawing.Size iconSize = new System.Drawing.Size(32, 16);
			this.imageComboBox1.ImageList = ValleLia.Application.Images.CreateOtherList(iconSize, sCaptions);
			// 図形パネル作成
			for (int i = 1; i < 6; i++)
			{
				const string sImagePathReducer = "Facility.PurposeSymbol.Reducer";
				// Builds keys Reducer1 through Reducer5 (i runs 1..5), and each image is stored
				// under its own key.
				sCaption = sImagePathReducer + i;
				this.imageComboBox1.ImageList.Images.Add(sCaption, ValleLia.Application.Images.GetOther(sCaption));
				// The visible caption is cleared so the item shows only its image. The image key
				// and the 1-based value i are passed separately, so selecting the third entry
				// yields 3.
				sCaption = "";
				this.imageComboBox1.AddItem(sCaption, sImagePathReducer + i, i);
			}
			// 画像リスト
			sCaptions = new string[0] { };
			iconSize = new System.Drawing.Size(32, 16);
			this.imageComboBoxHopper.ImageList = ValleLia.Application.Images.CreateOtherList(iconSize, sCaptions);
			// 図形パネル作成
			for (int i = 1; i < 3; i++)
			{
				const string sImagePathReducer = "Facility.PurposeSymbol.Hopper";
				sCaption = sImagePathReducer + i;
				this.imageComboBoxHopper.ImageList.Images.Add(sCaption, ValleLia.Application.Images.GetOther(sCaption));
				sCaption = "";
				// The same pattern as the reducer gives keys Hopper1 and Hopper2 with values 1 and
				// 2.
				this.imageComboBoxHopper.AddItem(sCaption, sImagePathReducer + i, i);
			}
			// 画像リスト
			this.imageComboBoxPipeHideMark.ImageList = ValleLia.Application.Images.CreateOtherList(iconSize, sCaptions);
			sCaptions = new string[0] { };
			iconSize = new System.Drawing.Size(32, 16);
			this.imageComboBoxDuctHideMark.ImageList = ValleLia.Application.Images.CreateOtherList(iconSize, sCaptions);
			// 図形パネル作成
			for (int i = 0; i < 3; i++)
			{
				// The key numbers run from 1 to 3, but the item values stay 0-based: HideMark1 is
				// stored with value 0, unlike the reducer and hopper values.
				int markNo = i + 1;
				sCaption = "Facility.PurposeSymbol.HideMark" + markNo;
				this.imageComboBoxPipeHideMark.ImageList.Images.Add(sCaption, ValleLia.Application.Images.GetOther(sCaption));
				this.imageComboBoxPipeHideMark.AddItem("", sCaption, i);
				// Only the first duct entry gets a D suffix. The duct list therefore uses
				// HideMark1D, HideMark2 and HideMark3, while the pipe list uses HideMark1 to
				// HideMark3.
				if (i == 0)
				{
					sCaption += "D";
				}
				this.imageComboBoxDuctHideMark.ImageList.Images.Add(sCaption, ValleLia.Application.Images.GetOther(sCaption));
				this.imageComboBoxDuctHideMark.AddItem("", sCaption,i);
			}
			// ビヤ樽スケール
			sCaption = "1/10";
			// Eleven fixed scale captions are added in ascending order, from 1/10 to 1/600.
			this.comboBoxWithHeadlineBeard.Items.Add(sCaption);
			sCaption = "1/20";
			this.comboBoxWithHeadlineBeard.Items.Add(sCaption);
			sCaption = "1/30";
			this.comboBoxWithHeadlineBeard.Items.Add(sCaption);
			sCaption = "1/50";
			this.comboBoxWithHeadlineBeard.Items.Add(sCaption);
			sCaption = "1/60";
			this.comboBoxWithHeadlineBeard.Items.Add(sCaption);
			sCaption = "1/100";
			this.comboBoxWithHeadlineBeard.Items.Add(sCaption);
			sCaption = "1/200";
			this.comboBoxWithHeadlineBeard.Items.Add(sCaption);
			sCaption = "1/300";
			this.comboBoxWithHeadlineBeard.Items.Add(sCaption);
			sCaption = "1/400";
			this.comboBoxWithHeadlineBeard.Items.Add(sCaption);
			sCaption = "1/500";
			this.comboBoxWithHeadlineBeard.Items.Add(sCaption);
			sCaption = "1/600";
			this.comboBoxWithHeadlineBeard.Items.Add(sCaption);
			int defaultScaleIndex = 4;
			// Index 4 counts from zero through 1/10, 1/20, 1/30 and 1/50, so the default selection
			// is 1/60.
			this.comboBoxWithHeadlineBeard.SelectedIndex = defaultScaleIndex;
			// ビヤ樽ハンドル％スケール
			sCaption = "90";
			// Nine fixed percent steps are added in descending order, from 90 to 10. No default
			// selection is set here.
			this.comboBoxWithHeadlineBeardScale.Items.Add(sCaption);
			sCaption = "80";
			this.comboBoxWithHeadlineBeardScale.Items.Add(sCaption);
			sCaption = "70";
			this.comboBoxWithHeadlineBeardScale.Items.Add(sCaption);
			sCaption = "60";
			this.comboBoxWithHeadlineBeardScale.Items.Add(sCaption);
			sCaption = "50";
			this.comboBoxWithHeadlineBeardScale.Items.Add(sCaption);
			sCaption = "40";
			this.comboBoxWithHeadlineBeardScale.Items.Add(sCaption);
			sCaption = "30";
			this.comboBoxWithHeadlineBeardScale.Items.Add(sCaption);
			sCaption = "20";
			this.comboBoxWithHeadlineBeardScale.Items.Add(sCaption);
			sCaption = "10";
			this.comboBoxWithHeadlineBeardScale.Items.Add(sCaption);
			// 弁マークスケール
			sCaption = "90";
			// The valve scale combo gets the same nine steps, 90 down to 10, as the handle scale
			// above.
			this.comboBoxWithHeadlineValveScale.Items.Add(sCaption);
			sCaption = "80";
			this.comboBoxWithHeadlineValveScale.Items.Add(sCaption);
			sCaption = "70";
			this.comboBoxWithHeadlineValveScale.Items.Add(sCaption);
			sCaption = "60";
			this.comboBoxWithHeadlineValveScale.Items.Add(sCaption);
			sCaption = "50";
			this.comboBoxWithHeadlineValveScale.Items.Add(sCaption);
			sCaption = "40";
			this.comboBoxWithHeadlineValveScale.Items.Add(sCaption);
			sCaption = "30";
			this.comboBoxWithHeadlineValveScale.Items.Add(sCaption);
			sCaption = "20";
			this.comboBoxWithHeadlineValveScale.Items.Add(sCaption);
			sCaption = "10";
			this.comboBoxWithHeadlineValveScale.Items.Add(sCaption);
			GC.KeepAlive(this);
		}
		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		private void DisposeComponents()
		{
			// The components container can be null when the designer created nothing that needs
			// disposal, so it is checked before calling Dispose.
			if (this.components != null)
			{
				this.components.Dispose();
			}
			GC.KeepAlive(this);
		}
	}
}
