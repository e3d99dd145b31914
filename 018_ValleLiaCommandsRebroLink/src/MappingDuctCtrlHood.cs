/*
 * A WinForms panel for entering a duct control hood part: it lists the parts in a folder and holds
 * size, taper and alignment inputs. It moves those inputs in and out of a SettingsProvider under
 * "Parametric." keys, and in and out of the shared Parameters store under a caller-given prefix.
 * Picking a part in the list copies that part's size properties into the size boxes. UpdateEnabled
 * is called after each load and from the check and radio handlers. It keeps the size boxes, the
 * taper group and the offset boxes enabled only when their governing option allows it.
 */
using System;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.RebroLink
{
	/// <summary>
	/// ダクトコントロールフードコマンドパラメータマッピングクラス
	/// </summary>
	public class MappingDuctCtrlHood : MappingPartsControl, Forms.IMoveFocusByEnterKey
	{
		private GroupBox groupBox3;
		private Forms.Controls.TextBoxWithHeadline partsSubSetCodeTextBox;
		private Forms.Controls.ComboBoxWithHeadline widthComboBox;
		private Forms.Controls.ComboBoxWithHeadline depthComboBox;
		private Forms.Controls.ComboBoxWithHeadline heightComboBox;
		private GroupBox groupBoxTaper;
		private Panel panelArrangeVertical;
		private Forms.Controls.ComboBoxWithHeadline offsetYComboBox;
		private RadioButton arrangeVerticalLeftRadioButton;
		private RadioButton arrangeVerticalCenterRadioButton;
		private Label arrangeHeightLabel;
		private RadioButton arrangeVerticalRightRadioButton;
		private Panel panelArrangeHorizon;
		private Forms.Controls.ComboBoxWithHeadline offsetXComboBox;
		private Label labelArrangeWidth;
		private RadioButton arrangeHorizonRightRadioButton;
		private RadioButton arrangeHorizonCenterRadioButton;
		private RadioButton arrangeHorizonLeftRadioButton;
		private Forms.Controls.ComboBoxWithHeadline w2ComboBox;
		private Forms.Controls.ComboBoxWithHeadline l2ComboBox;
		private Forms.Controls.ComboBoxWithHeadline l1ComboBox;
		private Forms.Controls.ComboBoxWithHeadline h2ComboBox;
		private ListBox partsListBox;
		private CheckBox taperCheckBox;
		private GroupBox groupBox1;
		private CheckBox sizeCheckBox;
		private System.ComponentModel.Container components;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MappingDuctCtrlHood()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// Runs after InitializeComponent, so the whole control tree already exists when the
			// font is applied.
			DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// disposing is false on the finalizer path, and there only the base class cleans up;
			// the designer components container is released only on an explicit Dispose.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コードエディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingDuctCtrlHood));
			groupBox3 = new GroupBox();
			groupBox1 = new GroupBox();
			sizeCheckBox = new CheckBox();
			widthComboBox = new Forms.Controls.ComboBoxWithHeadline();
			depthComboBox = new Forms.Controls.ComboBoxWithHeadline();
			heightComboBox = new Forms.Controls.ComboBoxWithHeadline();
			partsSubSetCodeTextBox = new Forms.Controls.TextBoxWithHeadline();
			groupBoxTaper = new GroupBox();
			panelArrangeVertical = new Panel();
			offsetYComboBox = new Forms.Controls.ComboBoxWithHeadline();
			arrangeVerticalLeftRadioButton = new RadioButton();
			arrangeVerticalCenterRadioButton = new RadioButton();
			arrangeHeightLabel = new Label();
			arrangeVerticalRightRadioButton = new RadioButton();
			panelArrangeHorizon = new Panel();
			offsetXComboBox = new Forms.Controls.ComboBoxWithHeadline();
			labelArrangeWidth = new Label();
			arrangeHorizonRightRadioButton = new RadioButton();
			arrangeHorizonCenterRadioButton = new RadioButton();
			arrangeHorizonLeftRadioButton = new RadioButton();
			w2ComboBox = new Forms.Controls.ComboBoxWithHeadline();
			l2ComboBox = new Forms.Controls.ComboBoxWithHeadline();
			l1ComboBox = new Forms.Controls.ComboBoxWithHeadline();
			h2ComboBox = new Forms.Controls.ComboBoxWithHeadline();
			taperCheckBox = new CheckBox();
			partsListBox = new ListBox();
			groupBox3.SuspendLayout();
			groupBox1.SuspendLayout();
			groupBoxTaper.SuspendLayout();
			panelArrangeVertical.SuspendLayout();
			panelArrangeHorizon.SuspendLayout();
			SuspendLayout();
			// 
			// groupBox3
			// 
			resources.ApplyResources(groupBox3, "groupBox3");
			groupBox3.Controls.Add(groupBox1);
			groupBox3.Controls.Add(partsSubSetCodeTextBox);
			groupBox3.Name = "groupBox3";
			groupBox3.TabStop = false;
			// 
			// groupBox1
			// 
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Controls.Add(sizeCheckBox);
			groupBox1.Controls.Add(widthComboBox);
			groupBox1.Controls.Add(depthComboBox);
			groupBox1.Controls.Add(heightComboBox);
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			// 
			// sizeCheckBox
			// 
			resources.ApplyResources(sizeCheckBox, "sizeCheckBox");
			sizeCheckBox.Name = "sizeCheckBox";
			sizeCheckBox.UseVisualStyleBackColor = true;
			sizeCheckBox.CheckedChanged += SizeCheckBox_CheckedChanged;
			// 
			// widthComboBox
			// 
			resources.ApplyResources(widthComboBox, "widthComboBox");
			widthComboBox.Name = "widthComboBox";
			widthComboBox.ValueType = Forms.Controls.ValueType.Length;
			// 
			// depthComboBox
			// 
			resources.ApplyResources(depthComboBox, "depthComboBox");
			depthComboBox.Name = "depthComboBox";
			depthComboBox.ValueType = Forms.Controls.ValueType.Length;
			// 
			// heightComboBox
			// 
			resources.ApplyResources(heightComboBox, "heightComboBox");
			heightComboBox.Name = "heightComboBox";
			heightComboBox.ValueType = Forms.Controls.ValueType.Length;
			// 
			// partsSubSetCodeTextBox
			// 
			resources.ApplyResources(partsSubSetCodeTextBox, "partsSubSetCodeTextBox");
			partsSubSetCodeTextBox.Name = "partsSubSetCodeTextBox";
			// 
			// groupBoxTaper
			// 
			resources.ApplyResources(groupBoxTaper, "groupBoxTaper");
			groupBoxTaper.Controls.Add(panelArrangeVertical);
			groupBoxTaper.Controls.Add(panelArrangeHorizon);
			groupBoxTaper.Controls.Add(w2ComboBox);
			groupBoxTaper.Controls.Add(l2ComboBox);
			groupBoxTaper.Controls.Add(l1ComboBox);
			groupBoxTaper.Controls.Add(h2ComboBox);
			groupBoxTaper.Name = "groupBoxTaper";
			groupBoxTaper.TabStop = false;
			// 
			// panelArrangeVertical
			// 
			resources.ApplyResources(panelArrangeVertical, "panelArrangeVertical");
			panelArrangeVertical.Controls.Add(offsetYComboBox);
			panelArrangeVertical.Controls.Add(arrangeVerticalLeftRadioButton);
			panelArrangeVertical.Controls.Add(arrangeVerticalCenterRadioButton);
			panelArrangeVertical.Controls.Add(arrangeHeightLabel);
			panelArrangeVertical.Controls.Add(arrangeVerticalRightRadioButton);
			panelArrangeVertical.Name = "panelArrangeVertical";
			// 
			// offsetYComboBox
			// 
			resources.ApplyResources(offsetYComboBox, "offsetYComboBox");
			offsetYComboBox.Name = "offsetYComboBox";
			offsetYComboBox.ValueType = Forms.Controls.ValueType.Length;
			// 
			// arrangeVerticalLeftRadioButton
			// 
			resources.ApplyResources(arrangeVerticalLeftRadioButton, "arrangeVerticalLeftRadioButton");
			arrangeVerticalLeftRadioButton.Name = "arrangeVerticalLeftRadioButton";
			arrangeVerticalLeftRadioButton.UseVisualStyleBackColor = true;
			arrangeVerticalLeftRadioButton.CheckedChanged += ArrangeRadioButton_CheckedChanged;
			// 
			// arrangeVerticalCenterRadioButton
			// 
			resources.ApplyResources(arrangeVerticalCenterRadioButton, "arrangeVerticalCenterRadioButton");
			arrangeVerticalCenterRadioButton.Checked = true;
			arrangeVerticalCenterRadioButton.Name = "arrangeVerticalCenterRadioButton";
			arrangeVerticalCenterRadioButton.TabStop = true;
			arrangeVerticalCenterRadioButton.UseVisualStyleBackColor = true;
			arrangeVerticalCenterRadioButton.CheckedChanged += ArrangeRadioButton_CheckedChanged;
			// 
			// arrangeHeightLabel
			// 
			resources.ApplyResources(arrangeHeightLabel, "arrangeHeightLabel");
			arrangeHeightLabel.Name = "arrangeHeightLabel";
			// 
			// arrangeVerticalRightRadioButton
			// 
			resources.ApplyResources(arrangeVerticalRightRadioButton, "arrangeVerticalRightRadioButton");
			arrangeVerticalRightRadioButton.Name = "arrangeVerticalRightRadioButton";
			arrangeVerticalRightRadioButton.UseVisualStyleBackColor = true;
			arrangeVerticalRightRadioButton.CheckedChanged += ArrangeRadioButton_CheckedChanged;
			// 
			// panelArrangeHorizon
			// 
			resources.ApplyResources(panelArrangeHorizon, "panelArrangeHorizon");
			panelArrangeHorizon.Controls.Add(offsetXComboBox);
			panelArrangeHorizon.Controls.Add(labelArrangeWidth);
			panelArrangeHorizon.Controls.Add(arrangeHorizonRightRadioButton);
			panelArrangeHorizon.Controls.Add(arrangeHorizonCenterRadioButton);
			panelArrangeHorizon.Controls.Add(arrangeHorizonLeftRadioButton);
			panelArrangeHorizon.Name = "panelArrangeHorizon";
			// 
			// offsetXComboBox
			// 
			resources.ApplyResources(offsetXComboBox, "offsetXComboBox");
			offsetXComboBox.Name = "offsetXComboBox";
			offsetXComboBox.ValueType = Forms.Controls.ValueType.Length;
			// 
			// labelArrangeWidth
			// 
			resources.ApplyResources(labelArrangeWidth, "labelArrangeWidth");
			labelArrangeWidth.Name = "labelArrangeWidth";
			// 
			// arrangeHorizonRightRadioButton
			// 
			resources.ApplyResources(arrangeHorizonRightRadioButton, "arrangeHorizonRightRadioButton");
			arrangeHorizonRightRadioButton.Name = "arrangeHorizonRightRadioButton";
			arrangeHorizonRightRadioButton.UseVisualStyleBackColor = true;
			arrangeHorizonRightRadioButton.CheckedChanged += ArrangeRadioButton_CheckedChanged;
			// 
			// arrangeHorizonCenterRadioButton
			// 
			resources.ApplyResources(arrangeHorizonCenterRadioButton, "arrangeHorizonCenterRadioButton");
			arrangeHorizonCenterRadioButton.Checked = true;
			arrangeHorizonCenterRadioButton.Name = "arrangeHorizonCenterRadioButton";
			arrangeHorizonCenterRadioButton.TabStop = true;
			arrangeHorizonCenterRadioButton.UseVisualStyleBackColor = true;
			arrangeHorizonCenterRadioButton.CheckedChanged += ArrangeRadioButton_CheckedChanged;
			// 
			// arrangeHorizonLeftRadioButton
			// 
			resources.ApplyResources(arrangeHorizonLeftRadioButton, "arrangeHorizonLeftRadioButton");
			arrangeHorizonLeftRadioButton.Name = "arrangeHorizonLeftRadioButton";
			arrangeHorizonLeftRadioButton.UseVisualStyleBackColor = true;
			arrangeHorizonLeftRadioButton.CheckedChanged += ArrangeRadioButton_CheckedChanged;
			// 
			// w2ComboBox
			// 
			resources.ApplyResources(w2ComboBox, "w2ComboBox");
			w2ComboBox.Name = "w2ComboBox";
			w2ComboBox.ValueType = Forms.Controls.ValueType.Length;
			// 
			// l2ComboBox
			// 
			resources.ApplyResources(l2ComboBox, "l2ComboBox");
			l2ComboBox.Name = "l2ComboBox";
			l2ComboBox.ValueType = Forms.Controls.ValueType.Length;
			// 
			// l1ComboBox
			// 
			resources.ApplyResources(l1ComboBox, "l1ComboBox");
			l1ComboBox.Name = "l1ComboBox";
			l1ComboBox.ValueType = Forms.Controls.ValueType.Length;
			// 
			// h2ComboBox
			// 
			resources.ApplyResources(h2ComboBox, "h2ComboBox");
			h2ComboBox.Name = "h2ComboBox";
			h2ComboBox.ValueType = Forms.Controls.ValueType.Length;
			// 
			// taperCheckBox
			// 
			resources.ApplyResources(taperCheckBox, "taperCheckBox");
			taperCheckBox.Name = "taperCheckBox";
			taperCheckBox.UseVisualStyleBackColor = true;
			taperCheckBox.CheckedChanged += TaperCheckBox_CheckedChanged;
			// 
			// partsListBox
			// 
			resources.ApplyResources(partsListBox, "partsListBox");
			partsListBox.FormattingEnabled = true;
			partsListBox.Name = "partsListBox";
			partsListBox.SelectedIndexChanged += PartsListBox_SelectedIndexChanged;
			// 
			// MappingDuctCtrlHood
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(taperCheckBox);
			Controls.Add(partsListBox);
			Controls.Add(groupBox3);
			Controls.Add(groupBoxTaper);
			Name = "MappingDuctCtrlHood";
			groupBox3.ResumeLayout(false);
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			groupBoxTaper.ResumeLayout(false);
			panelArrangeVertical.ResumeLayout(false);
			panelArrangeVertical.PerformLayout();
			panelArrangeHorizon.ResumeLayout(false);
			panelArrangeHorizon.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

		/// <summary>
		/// コントロールを初期化するときに呼び出す
		/// </summary>
		public override void OnInitializeCtrl()
		{
			// An exception at any step is swallowed silently, and every later step is skipped; for
			// example, the radio button icons would not be set.
			try
			{
				//デフォルトサイズを設定
				partsListBox.Items.Clear();
				var partsFolder = GetPartsFolder();

				//プロパティをセットする
				if (partsFolder != null)
				{
					foreach (string itemID in partsFolder.ItemIDs)
					{
						var item = partsFolder.GetPartsItem(itemID);
						if (item == null)
							continue;

						partsListBox.Items.Add(item);
					}

					// Selecting the first part raises SelectedIndexChanged, which loads that
					// part's sizes before the SetComboBoxItem calls below run.
					if (partsListBox.Items.Count > 0) partsListBox.SelectedIndex = 0;
				}

				SetComboBoxItem(widthComboBox, "Hood.Width", 1500);
				SetComboBoxItem(heightComboBox, "Hood.Height", 800);
				SetComboBoxItem(depthComboBox, "Hood.Depth");
				// w2 and h2 share the Hood.Width and Hood.Height keys with the main size boxes but
				// pass half their defaults (750 of 1500, 400 of 800).
				SetComboBoxItem(w2ComboBox, "Hood.Width", 750);
				SetComboBoxItem(h2ComboBox, "Hood.Height", 400);
				SetComboBoxItem(l1ComboBox, "Hood.L", 200);
				SetComboBoxItem(l2ComboBox, "Hood.L", 50);
				SetComboBoxItem(offsetXComboBox, "Hood.Offset");
				SetComboBoxItem(offsetYComboBox, "Hood.Offset");

				// Icon keys are this prefix plus a suffix, e.g.
				// "Cmd.Parts.DuctCtrlHood.ArrangeHorizonLeft".
				string icoHead = "Cmd.Parts.DuctCtrlHood.";

				arrangeHorizonLeftRadioButton.Image = Application.SmallImages[icoHead + "ArrangeHorizonLeft"];
				arrangeHorizonCenterRadioButton.Image = Application.SmallImages[icoHead + "ArrangeHorizonCenter"];
				arrangeHorizonRightRadioButton.Image = Application.SmallImages[icoHead + "ArrangeHorizonRight"];

				arrangeVerticalLeftRadioButton.Image = Application.SmallImages[icoHead + "ArrangeVerticalLeft"];
				arrangeVerticalCenterRadioButton.Image = Application.SmallImages[icoHead + "ArrangeVerticalCenter"];
				arrangeVerticalRightRadioButton.Image = Application.SmallImages[icoHead + "ArrangeVerticalRight"];
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// 部品パラメータをとる
		/// </summary>
		/// <returns></returns>
		public override SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider @params = new SettingsProvider();
			@params.set_String("Parametric.略号", partsSubSetCodeTextBox.Text);
			// The stored flag is the inverse of the checkbox: checking sizeCheckBox means manual
			// size, so it writes false for automatic sizing.
			@params.set_Boolean("Parametric.サイズの自動取得", !sizeCheckBox.Checked);
			@params.set_Double("Parametric.W(横)", widthComboBox.ValueDouble);
			@params.set_Double("Parametric.H(縦)", heightComboBox.ValueDouble);
			@params.set_Double("Parametric.D(厚み)", depthComboBox.ValueDouble);

			@params.set_Boolean("Parametric.テーパ型", taperCheckBox.Checked);
			// Taper keys are written only when taper is on; a reader of a non-taper set finds none
			// of W2, H2, L1, L2 or the alignment keys.
			if (taperCheckBox.Checked)
			{
				@params.set_Double("Parametric.W2(横)", w2ComboBox.ValueDouble);
				@params.set_Double("Parametric.H2(縦)", h2ComboBox.ValueDouble);
				@params.set_Double("Parametric.L1(長さ)", l1ComboBox.ValueDouble);
				@params.set_Double("Parametric.L2(長さ)", l2ComboBox.ValueDouble);

				// An offset is written only for left or right alignment; centre writes just the
				// alignment string and no X key.
				if (arrangeHorizonLeftRadioButton.Checked)
				{
					@params.set_String("Parametric.揃え(横)", "左端");
					@params.set_Double("Parametric.X(振り幅)", offsetXComboBox.ValueDouble);
				}
				else if (arrangeHorizonRightRadioButton.Checked)
				{
					@params.set_String("Parametric.揃え(横)", "右端");
					@params.set_Double("Parametric.X(振り幅)", offsetXComboBox.ValueDouble);
				}
				else
				{
					@params.set_String("Parametric.揃え(横)", "中心");
				}

				if (arrangeVerticalLeftRadioButton.Checked)
				{
					@params.set_String("Parametric.揃え(縦)", "左端");
					@params.set_Double("Parametric.Y(振り幅)", offsetYComboBox.ValueDouble);
				}
				else if (arrangeVerticalRightRadioButton.Checked)
				{
					@params.set_String("Parametric.揃え(縦)", "右端");
					@params.set_Double("Parametric.Y(振り幅)", offsetYComboBox.ValueDouble);
				}
				else
				{
					@params.set_String("Parametric.揃え(縦)", "中心");
				}
			}

			return @params;
		}

		/// <summary>
		/// パラメータから部品をセットする
		/// </summary>
		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			partsSubSetCodeTextBox.Text = @params.GetString("Parametric.略号", partsSubSetCodeTextBox.Text);
			// Mirrors the inversion on write: a stored true (automatic) leaves the box unchecked,
			// and when the key is missing the current state is kept, because the fallback is
			// inverted twice.
			sizeCheckBox.Checked = !@params.GetBoolean("Parametric.サイズの自動取得", !sizeCheckBox.Checked);
			widthComboBox.ValueDouble = @params.GetDouble("Parametric.W(横)", widthComboBox.ValueDouble);
			heightComboBox.ValueDouble = @params.GetDouble("Parametric.H(縦)", heightComboBox.ValueDouble);
			depthComboBox.ValueDouble = @params.GetDouble("Parametric.D(厚み)", depthComboBox.ValueDouble);

			// Setting Checked to a new value raises TaperCheckBox_CheckedChanged, so the enabled
			// state already updates here.
			taperCheckBox.Checked = @params.GetBoolean("Parametric.テーパ型", taperCheckBox.Checked);
			if (taperCheckBox.Checked)
			{
				w2ComboBox.ValueDouble = @params.GetDouble("Parametric.W2(横)", w2ComboBox.ValueDouble);
				h2ComboBox.ValueDouble = @params.GetDouble("Parametric.H2(縦)", h2ComboBox.ValueDouble);
				l1ComboBox.ValueDouble = @params.GetDouble("Parametric.L1(長さ)", l1ComboBox.ValueDouble);
				l2ComboBox.ValueDouble = @params.GetDouble("Parametric.L2(長さ)", l2ComboBox.ValueDouble);

				// A missing alignment key falls back to "中心", which selects the centre button.
				string arrangeHorizon = @params.GetString("Parametric.揃え(横)", "中心");
				SetRadioButtonArrangeHorizon(arrangeHorizon);

				string arrangeVertical = @params.GetString("Parametric.揃え(縦)", "中心");
				SetRadioButtonArrangeVertical(arrangeVertical);

				// Runs after the radio buttons are set; for centre no offset key was written, so
				// the box keeps its current value.
				offsetXComboBox.ValueDouble = @params.GetDouble("Parametric.X(振り幅)", offsetXComboBox.ValueDouble);
				offsetYComboBox.ValueDouble = @params.GetDouble("Parametric.Y(振り幅)", offsetYComboBox.ValueDouble);
			}

			// Called explicitly because assigning a Checked value that is unchanged raises no
			// event, so the handlers would not refresh the enabled state.
			UpdateEnabled();
		}

		/// <summary>
		/// 部品アイテムを得ます
		/// </summary>
		/// <returns></returns>
		public override PartsItem GetPartsItem()
		{
			PartsItem item = null;
			// Returns null when nothing is selected, or when the selected entry is not a
			// PartsItem.
			if (partsListBox.SelectedItems.Count > 0)
			{
				item = partsListBox.SelectedItems[0] as PartsItem;
			}
			return item;
		}

		/// <summary>
		/// 部品アイテムをセットします
		/// </summary>
		/// <param name="partsItem"></param>
		/// <returns></returns>
		public override bool SetPartsItem(PartsItem partsItem)
		{
			// partsItem must not be null, because its PartsID is read before any check; a null ID
			// returns false without changing the selection.
			PartsID id = partsItem.PartsID;
			if (id == null) return false;

			// Linear scan that selects the first entry whose PartsID matches; this raises
			// SelectedIndexChanged and reloads the size boxes from that part.
			for (int i = 0; i < partsListBox.Items.Count; i++)
			{
				if (id.IsEqual((partsListBox.Items[i] as PartsItem).PartsID))
				{
					partsListBox.SelectedIndex = i;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 前回入力パラメータから入力を初期化
		/// </summary>
		/// <param name="prmKey"></param>
		public override void AcquireParameters(string prmKey)
		{
			// Read first so that, when no SubSetCode was saved, the box falls back to the selected
			// part's "略号" property, or else keeps its own text.
			PartsItem spotPartsItem = GetPartsItem();

			//入力ボックスのデフォルト値を設定
			partsSubSetCodeTextBox.Text = Parameters.GetString(prmKey + "SubSetCode", spotPartsItem != null ? spotPartsItem.GetPropertyValue("略号") : partsSubSetCodeTextBox.Text);
			// With no saved value this is false, so the width, height and depth boxes start
			// disabled (automatic size).
			sizeCheckBox.Checked = Parameters.GetBoolean(prmKey + "SizeManual", false);
			widthComboBox.ValueDouble = Parameters.GetDouble(prmKey + "Width", widthComboBox.ValueDouble);
			heightComboBox.ValueDouble = Parameters.GetDouble(prmKey + "Height", heightComboBox.ValueDouble);
			depthComboBox.ValueDouble = Parameters.GetDouble(prmKey + "Depth", depthComboBox.ValueDouble);
			
			taperCheckBox.Checked = Parameters.GetBoolean(prmKey + "Taper", taperCheckBox.Checked);
			if (taperCheckBox.Checked)
			{
				w2ComboBox.ValueDouble = Parameters.GetDouble(prmKey + "W2", w2ComboBox.ValueDouble);
				h2ComboBox.ValueDouble = Parameters.GetDouble(prmKey + "H2", h2ComboBox.ValueDouble);
				l1ComboBox.ValueDouble = Parameters.GetDouble(prmKey + "L1", l1ComboBox.ValueDouble);
				l2ComboBox.ValueDouble = Parameters.GetDouble(prmKey + "L2", l2ComboBox.ValueDouble);
				SetRadioButtonArrangeHorizon(Parameters.GetString(prmKey + "ArrangeHorizon", "中心"));
				SetRadioButtonArrangeVertical(Parameters.GetString(prmKey + "ArrangeVertical", "中心"));

				offsetXComboBox.ValueDouble = Parameters.GetDouble(prmKey + "OffX", offsetXComboBox.ValueDouble);
				offsetYComboBox.ValueDouble = Parameters.GetDouble(prmKey + "OffY", offsetYComboBox.ValueDouble);
			}
			// Refreshes the enabled state even when no CheckedChanged event fired during loading.
			UpdateEnabled();
		}

		/// <summary>
		/// 文字入力の結果を前回入力パラメータに記録
		/// </summary>
		/// <param name="prmKey"></param>
		public override void UpdateParameters(string prmKey)
		{
			//入力値を記録
			Parameters.set_Boolean(prmKey + "SizeManual", sizeCheckBox.Checked);
			// These prefix keys match those read in AcquireParameters; SizeManual stores Checked
			// directly, unlike the inverted Parametric key.
			Parameters.set_String(prmKey + "SubSetCode", partsSubSetCodeTextBox.Text);
			Parameters.set_Double(prmKey + "Width", widthComboBox.ValueDouble);
			Parameters.set_Double(prmKey + "Height", heightComboBox.ValueDouble);
			Parameters.set_Double(prmKey + "Depth", depthComboBox.ValueDouble);

			Parameters.set_Boolean(prmKey + "Taper", taperCheckBox.Checked);
			if (taperCheckBox.Checked)
			{
				Parameters.set_Double(prmKey + "W2", w2ComboBox.ValueDouble);
				Parameters.set_Double(prmKey + "H2", h2ComboBox.ValueDouble);
				Parameters.set_Double(prmKey + "L1", l1ComboBox.ValueDouble);
				Parameters.set_Double(prmKey + "L2", l2ComboBox.ValueDouble);

				string askey;
				if (arrangeHorizonLeftRadioButton.Checked) askey = "左端";
				else if (arrangeHorizonRightRadioButton.Checked) askey = "右端";
				else askey = "中心";
				// Stores the same strings that SetRadioButtonArrangeHorizon and
				// SetRadioButtonArrangeVertical accept, so a saved value round-trips to the same
				// button.
				Parameters.SetValue(prmKey + "ArrangeHorizon", askey);

				string avkey;
				if (arrangeVerticalLeftRadioButton.Checked) avkey = "左端";
				else if (arrangeVerticalRightRadioButton.Checked) avkey = "右端";
				else avkey = "中心";
				Parameters.SetValue(prmKey + "ArrangeVertical", avkey);

				// Unlike GetSpotPartsParameters, both offsets are saved even for centre alignment,
				// as long as taper is on.
				Parameters.set_Double(prmKey + "OffX", offsetXComboBox.ValueDouble);
				Parameters.set_Double(prmKey + "OffY", offsetYComboBox.ValueDouble);
			}
		}

		/// <summary>
		/// パラメータが正しいかどうか？
		/// </summary>
		/// <returns></returns>
		public override StringCollection IsValid()
		{
			// No checks are added, so the collection is always empty.
			StringCollection messages = new StringCollection();

			return messages;
		}

		#region ValleLia.Forms.IMoveFocusByEnterKey の実装

		/// <summary>
		/// Registers the boxes in the order Enter moves through them, all with group index 0; the
		/// radio buttons and checkboxes are not included.
		/// </summary>
		public virtual void MoveFocusByEnterKey(Forms.MoveFocusByEnterKeyGroupList list)
		{
			list.Add(partsSubSetCodeTextBox, 0);
			list.Add(widthComboBox, 0);
			list.Add(heightComboBox, 0);
			list.Add(depthComboBox, 0);
			list.Add(w2ComboBox, 0);
			list.Add(h2ComboBox, 0);
			list.Add(l1ComboBox, 0);
			list.Add(l2ComboBox, 0);
			list.Add(offsetXComboBox, 0);
			list.Add(offsetYComboBox, 0);
		}

		#endregion

		#region 制御メソッド群

		/// <summary>
		/// 入力状態を適正化
		/// </summary>
		void UpdateEnabled()
		{
			// Each input's enabled state follows its option: size boxes only for manual size, the
			// taper group only for taper, and an offset box only when its alignment is not centre.
			groupBoxTaper.Enabled = taperCheckBox.Checked;
			widthComboBox.Enabled = sizeCheckBox.Checked;
			heightComboBox.Enabled = sizeCheckBox.Checked;
			depthComboBox.Enabled = sizeCheckBox.Checked;

			offsetXComboBox.Enabled = !arrangeHorizonCenterRadioButton.Checked;
			offsetYComboBox.Enabled = !arrangeVerticalCenterRadioButton.Checked;
		}

		/// <summary>
		/// Any string other than the two edge keys, null included, selects centre; checking one
		/// button in the panel clears the others.
		/// </summary>
		void SetRadioButtonArrangeHorizon(string selectKey)
		{
			if (selectKey == "左端")
				arrangeHorizonLeftRadioButton.Checked = true;
			else if (selectKey == "右端")
				arrangeHorizonRightRadioButton.Checked = true;
			else
				arrangeHorizonCenterRadioButton.Checked = true;
		}

		void SetRadioButtonArrangeVertical(string selectKey)
		{
			if (selectKey == "左端")
				arrangeVerticalLeftRadioButton.Checked = true;
			else if (selectKey == "右端")
				arrangeVerticalRightRadioButton.Checked = true;
			else
				arrangeVerticalCenterRadioButton.Checked = true;
		}

		#endregion

		#region イベントハンドラ群
		/// <summary>
		/// SelectedIndex is -1 after Items.Clear or when the selection is removed, and
		/// SelectedItems[0] would fail then.
		/// </summary>
		private void PartsListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (partsListBox.SelectedIndex == -1) return ;

			PartsItem item = partsListBox.SelectedItems[0] as PartsItem;
			if (item != null)
			{
				// Each property lookup falls back to the box's current text, so a missing property
				// leaves the value unchanged; "縦" feeds depth, not height.
				widthComboBox.ValueDouble = StringConvert.ToDouble(item.GetPropertyValue("横", widthComboBox.Text));
				heightComboBox.ValueDouble = StringConvert.ToDouble(item.GetPropertyValue("高さ", heightComboBox.Text));
				depthComboBox.ValueDouble = StringConvert.ToDouble(item.GetPropertyValue("縦", depthComboBox.Text));
			}
		}

		/// <summary>
		/// All six alignment radio buttons share this handler.
		/// </summary>
		void ArrangeRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			UpdateEnabled();
		}

		void SizeCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			UpdateEnabled();
		}

		void TaperCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			UpdateEnabled();
		}

		#endregion
		
	}
}
