/*
 * Edits the settings of one spot part picked from a parts folder: its width, height and three
 * frame dimensions, its supply or exhaust kind, single or double type, a per-item abbreviation,
 * and diffuser simulation values. OnInitializeCtrl fills the item list and the choice lists.
 * AcquireParameters then restores stored values under a prefix key and keeps that prefix in
 * previousKey. After that, list selection changes swap the abbreviation through
 * subSetCodeDictionary and reload simulation values stored per item. UpdateParameters writes
 * everything back under the same keys, so AcquireParameters should run first for the per-item keys
 * to use the intended prefix.
 */
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	///	グリルスポットコントロールを表現するクラスです。
	/// </summary>
	public class DuctCtrlGallery : SpotPartsControl, IMoveFocusByEnterKey
	{
		/// <summary>
		///	コンポーネント デザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadline1;
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadline2;
		private ValleLia.Forms.Controls.ListBox listBox1;
		private System.Windows.Forms.GroupBox groupBox1;
		private ValueBox comboBoxPithType;
		private System.Windows.Forms.RadioButton radioButtonDouble;
		private System.Windows.Forms.RadioButton radioButtonSingle;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.PictureBox pictureBox1;
		private ValleLia.Forms.Controls.ValueBox textBoxPartsSubSetCode;
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadline3;
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadline5;
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadline4;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label labelSurfaceArea;
		private System.Windows.Forms.Label label;
		private ValleLia.Forms.Controls.ValueBox valueBoxApertureRatio;
		private System.Windows.Forms.CheckBox checkBoxAirVolume;
		private ValleLia.Forms.Controls.ValueBox valueBoxAirVolume;
		/// <summary>
		/// Maps a list item's ID to the abbreviation text for that item, so each item keeps its own
		/// abbreviation while the selection moves; AcquireParameters, the selection handler and
		/// UpdateParameters all write to it.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> subSetCodeDictionary;
		/// <summary>
		/// ID of the item whose abbreviation is shown in the text box; null until the first
		/// selection, so there is nothing to save back on the first change.
		/// </summary>
		private string selectItemId;
		/// <summary>
		/// Prefix last passed to AcquireParameters; PreviousKeyEachItem joins it with the selected
		/// item to build the keys for simulation values.
		/// </summary>
		private string previousKey;
		#region プロパティ...

		/// <summary>
		/// 前回の SubSetCode の Key
		/// </summary>
		private string PreviousKeyEachItem => SpotPartsCreateArg.GetParametersKeyWidthPartsItem(previousKey, GetPartsItem());

		/// <summary>
		///	DockStyle.Fill で配置するかどうかを取得します。
		/// </summary>
		public override bool IsDockStyleFill => true;

		#endregion プロパティ...

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DuctCtrlGallery()
		{
			//Windows フォーム デザイナ サポートに必要です。
			InitializeComponent();

			// Runs after InitializeComponent, once the child controls exist for the font to reach
			// them.
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// Starts empty; entries appear as items are loaded or selected.
			subSetCodeDictionary = new Dictionary<string, string>();
			selectItemId = null;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The designer container is released only when disposing is true, and finally makes
			// base.Dispose run even if TryDispose throws.
			if (disposing)
			{
				try
				{
					TryDispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// Disposes the designer container when one exists.
		/// </summary>
		private void TryDispose()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		#region Windows フォーム デザイナで生成されたコード 

		/// <summary>
		///	デザイナ サポートに必要なメソッドです。
		///	このメソッドの内容を変更する場合は、
		///	必要に応じてルーチンの使用方法を変更してください。
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlGallery));
			this.comboBoxWithHeadline1 = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxWithHeadline2 = new ValleLia.Forms.Controls.ValueBox();
			this.listBox1 = new ValleLia.Forms.Controls.ListBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioButtonDouble = new System.Windows.Forms.RadioButton();
			this.radioButtonSingle = new System.Windows.Forms.RadioButton();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.comboBoxPithType = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.comboBoxWithHeadline5 = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxWithHeadline4 = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxWithHeadline3 = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxPartsSubSetCode = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.labelSurfaceArea = new System.Windows.Forms.Label();
			this.label = new System.Windows.Forms.Label();
			this.valueBoxApertureRatio = new ValleLia.Forms.Controls.ValueBox();
			this.checkBoxAirVolume = new System.Windows.Forms.CheckBox();
			this.valueBoxAirVolume = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxWithHeadline1
			// 
			resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
			this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
			this.comboBoxWithHeadline1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline1.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.comboBoxWithHeadline1.ValueChanged += new System.EventHandler(this.ComboBoxWithHeadline1_ValueChanged);
			// 
			// comboBoxWithHeadline2
			// 
			resources.ApplyResources(this.comboBoxWithHeadline2, "comboBoxWithHeadline2");
			this.comboBoxWithHeadline2.Name = "comboBoxWithHeadline2";
			this.comboBoxWithHeadline2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.comboBoxWithHeadline2.ValueChanged += new System.EventHandler(this.ComboBoxWithHeadline2_ValueChanged);
			// 
			// listBox1
			// 
			resources.ApplyResources(this.listBox1, "listBox1");
			this.listBox1.Name = "listBox1";
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			this.listBox1.ItemDoubleClick += new System.EventHandler(this.listBox1_ItemDoubleClick);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.radioButtonDouble);
			this.groupBox1.Controls.Add(this.radioButtonSingle);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// radioButtonDouble
			// 
			resources.ApplyResources(this.radioButtonDouble, "radioButtonDouble");
			this.radioButtonDouble.Name = "radioButtonDouble";
			this.radioButtonDouble.UseVisualStyleBackColor = true;
			// 
			// radioButtonSingle
			// 
			resources.ApplyResources(this.radioButtonSingle, "radioButtonSingle");
			this.radioButtonSingle.Checked = true;
			this.radioButtonSingle.Name = "radioButtonSingle";
			this.radioButtonSingle.TabStop = true;
			this.radioButtonSingle.UseVisualStyleBackColor = true;
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// comboBoxPithType
			// 
			resources.ApplyResources(this.comboBoxPithType, "comboBoxPithType");
			this.comboBoxPithType.Name = "comboBoxPithType";
			this.comboBoxPithType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxPithType.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.comboBoxPithType.SelectedIndexChanged += new System.EventHandler(this.comboBoxPithType_SelectedIndexChanged);
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.comboBoxWithHeadline5);
			this.groupBox3.Controls.Add(this.comboBoxWithHeadline4);
			this.groupBox3.Controls.Add(this.comboBoxWithHeadline3);
			this.groupBox3.Controls.Add(this.textBoxPartsSubSetCode);
			this.groupBox3.Controls.Add(this.listBox1);
			this.groupBox3.Controls.Add(this.comboBoxWithHeadline1);
			this.groupBox3.Controls.Add(this.comboBoxWithHeadline2);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// comboBoxWithHeadline5
			// 
			resources.ApplyResources(this.comboBoxWithHeadline5, "comboBoxWithHeadline5");
			this.comboBoxWithHeadline5.Name = "comboBoxWithHeadline5";
			this.comboBoxWithHeadline5.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline5.TitleAlwaysEnabled = true;
			this.comboBoxWithHeadline5.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// comboBoxWithHeadline4
			// 
			resources.ApplyResources(this.comboBoxWithHeadline4, "comboBoxWithHeadline4");
			this.comboBoxWithHeadline4.Name = "comboBoxWithHeadline4";
			this.comboBoxWithHeadline4.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline4.TitleAlwaysEnabled = true;
			this.comboBoxWithHeadline4.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// comboBoxWithHeadline3
			// 
			resources.ApplyResources(this.comboBoxWithHeadline3, "comboBoxWithHeadline3");
			this.comboBoxWithHeadline3.Name = "comboBoxWithHeadline3";
			this.comboBoxWithHeadline3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline3.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// textBoxPartsSubSetCode
			// 
			resources.ApplyResources(this.textBoxPartsSubSetCode, "textBoxPartsSubSetCode");
			this.textBoxPartsSubSetCode.Name = "textBoxPartsSubSetCode";
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.labelSurfaceArea);
			this.groupBox4.Controls.Add(this.label);
			this.groupBox4.Controls.Add(this.valueBoxApertureRatio);
			this.groupBox4.Controls.Add(this.checkBoxAirVolume);
			this.groupBox4.Controls.Add(this.valueBoxAirVolume);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// labelSurfaceArea
			// 
			resources.ApplyResources(this.labelSurfaceArea, "labelSurfaceArea");
			this.labelSurfaceArea.Name = "labelSurfaceArea";
			// 
			// label
			// 
			resources.ApplyResources(this.label, "label");
			this.label.Name = "label";
			// 
			// valueBoxApertureRatio
			// 
			resources.ApplyResources(this.valueBoxApertureRatio, "valueBoxApertureRatio");
			this.valueBoxApertureRatio.Name = "valueBoxApertureRatio";
			this.valueBoxApertureRatio.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.valueBoxApertureRatio.ValueChanged += new System.EventHandler(this.ValueBoxApertureRatio_ValueChanged);
			// 
			// checkBoxAirVolume
			// 
			resources.ApplyResources(this.checkBoxAirVolume, "checkBoxAirVolume");
			this.checkBoxAirVolume.Name = "checkBoxAirVolume";
			this.checkBoxAirVolume.UseVisualStyleBackColor = true;
			this.checkBoxAirVolume.CheckedChanged += new System.EventHandler(this.CheckBoxAirVolume_CheckedChanged);
			// 
			// valueBoxAirVolume
			// 
			resources.ApplyResources(this.valueBoxAirVolume, "valueBoxAirVolume");
			this.valueBoxAirVolume.Name = "valueBoxAirVolume";
			this.valueBoxAirVolume.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.valueBoxAirVolume.ValueChanged += new System.EventHandler(this.ValueBoxAirVolume_ValueChanged);
			// 
			// DuctCtrlGallery
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.comboBoxPithType);
			this.Controls.Add(this.groupBox1);
			this.Name = "DuctCtrlGallery";
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.groupBox3.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion Windows フォーム デザイナで生成されたコード 

		/// <summary>
		/// オブジェクトの初期化時。
		/// @par 機能説明
		/// 初期化は、SpotDialog で Create コマンド実行時：
		///    OnInitializeCtrl()->Arg.SetPartsFolder()->AcquireParameters()→Show() によって行います。
		///    Edit コマンド実行時：
		///    OnInitializeCtrl()->Arg.SetItemID()->Arg.SetSelectedPartsItem()->
		///    Arg.SetPartsParameter( partsItem.ItemParameters )->AcquireParameters()→Show() によって行います。
		/// </summary>
		public override void OnInitializeCtrl()
		{
			// Any exception here is caught and ignored, so a failure leaves the control partly
			// filled and raises no error.
			try
			{
				// Clearing first keeps repeated calls from adding the same items twice.
				listBox1.Items.Clear();
				PartsFolder partsFolder = Arg.SelectPartsFolder;
				if (partsFolder != null)
				{
					foreach (string item in partsFolder.ItemIDs)
					{
						// Entries that are not PartsItem are skipped, so every list item can later
						// be cast to PartsItem.
						var partsItem = partsFolder.GetPartsItem(item) as PartsItem;
						if (partsItem == null) { continue; }
						listBox1.Items.Add(partsItem);
					}
					if (listBox1.Items.Count > 0)
					{
						// Selecting the first entry fires listBox1_SelectedIndexChanged, which
						// sets up that item's abbreviation and simulation values.
						listBox1.SelectedIndex = 0;
					}
				}
				// Each dimension box gets its dropdown choices through the base SetComboBoxItem,
				// under the key named here.
				SetComboBoxItem(comboBoxWithHeadline1, "Gallery.Width");
				SetComboBoxItem(comboBoxWithHeadline2, "Gallery.Height");
				SetComboBoxItem(comboBoxWithHeadline3, "Gallery.FrameWidth");
				SetComboBoxItem(comboBoxWithHeadline4, "Gallery.FrameHeight");
				SetComboBoxItem(comboBoxWithHeadline5, "Gallery.FrameDepth");

				string key = "DiffuserKind";
				// The supply or exhaust choices come from the application value list
				// "DiffuserKind"; if it is missing, the box stays empty.
				ValueList vl = ValleLia.Application.ValueLists[key];
				if (vl != null)
				{
					comboBoxPithType.Items.AddRange(vl.ToArray());
				}

				if (Arg.IsEdit)
				{
					// In edit mode the simulation group is hidden.
					groupBox4.Visible = false;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// 各コントロールのコンフィギュレーション パラメータの取得
		/// @par 機能説明
		/// @attention
		/// ・コンフィギュレーションのパラメータのキーは下記が予約されています。
		///   （下記のキーは、基本クラスSpotPartsControl.GetSpotPartsParameters()内で取得しているので、
		///     本メソッドでは取得する必要がありません）
		///   "partsid"、"rotx"、"roty"、"angz"、"putx"、"puty"、"putz"、"path"、"etype"、"od"
		/// </summary>
		/// <returns>パラメータ群</returns>
		public override SettingsProvider GetSpotPartsParameters()
		{
			// Dimensions are stored as the boxes' text, while SetSpotPartsParameters reads them
			// back with GetDouble; the supply kind is stored from Value, not Text.
			var sp = new SettingsProvider();
			string key;
			key = "略号"; sp.set_String(key, textBoxPartsSubSetCode.Text);
			key = "幅"; sp.set_String(key, comboBoxWithHeadline1.Text);
			key = "高さ"; sp.set_String(key, comboBoxWithHeadline2.Text);
			key = "FW(外枠の横)"; sp.set_String(key, comboBoxWithHeadline3.Text);
			key = "FH(外枠の縦)"; sp.set_String(key, comboBoxWithHeadline4.Text);
			key = "FD(外枠の厚み)"; sp.set_String(key, comboBoxWithHeadline5.Text);
			key = "給排の区別"; sp.set_String(key, comboBoxPithType.Value);

			return sp;
		}

		/// <summary>
		/// 各コントロールのコンフィギュレーション パラメータの設定
		/// @par 機能説明
		/// @attention
		/// ・コンフィギュレーションのパラメータのキーは下記が予約されています。
		///   （下記のキーは、基本クラスSpotPartsControl.SetSpotPartsParameters()内で設定しているので、
		///     本メソッドでは設定する必要がありません）
		///   "partsid"、"rotx"、"roty"、"angz"、"putx"、"puty"、"putz"、"path"、"etype"、"od"
		/// </summary>
		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			// Selects the list entry whose parts ID equals the default one; with no match the
			// selection stays as it was.
			PartsID id = Arg.DefaultPartsID;
			if (id != null)
			{
				for (int i = 0; i < listBox1.Items.Count; i++)
				{
					if (id.IsEqual((listBox1.Items[i] as PartsItem).PartsID))
					{
						listBox1.SelectedIndex = i;
						break;
					}
				}
			}
			string key;
			// Each read passes the control's current value as the default, so a missing key leaves
			// that control unchanged.
			key = "略号"; textBoxPartsSubSetCode.Text = @params.GetString(key, textBoxPartsSubSetCode.Text);
			key = "幅"; comboBoxWithHeadline1.ValueDouble = @params.GetDouble(key, comboBoxWithHeadline1.ValueDouble);
			key = "高さ"; comboBoxWithHeadline2.ValueDouble = @params.GetDouble(key, comboBoxWithHeadline2.ValueDouble);
			key = "FW(外枠の横)"; comboBoxWithHeadline3.ValueDouble = @params.GetDouble(key, comboBoxWithHeadline3.ValueDouble);
			key = "FH(外枠の縦)"; comboBoxWithHeadline4.ValueDouble = @params.GetDouble(key, comboBoxWithHeadline4.ValueDouble);
			key = "FD(外枠の厚み)"; comboBoxWithHeadline5.ValueDouble = @params.GetDouble(key, comboBoxWithHeadline5.ValueDouble);
			// Single or double comes from Arg, not from params; radio buttons in the same group
			// box uncheck each other automatically.
			radioButtonSingle.Checked = Arg.SingleType == SpotPartsCommandArg.SingleTypes.Single;
			key = "給排の区別"; comboBoxPithType.Value = @params.GetString(key, comboBoxPithType.Value);
		}

		/// <summary>
		/// リブロリンクスクリプト パラメータの設定
		/// </summary>
		/// <param name="paramID"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override bool SetRebroScriptParameter(string paramID, string value)
		{
			// Handles the script IDs "partsid", "sd", "w" and "h"; any other ID goes to the base
			// class.
			if (paramID == "partsid")
			{
				PartsID id = new PartsID(value);
				// An empty ID or empty item ID returns false; a valid ID returns true even when no
				// list entry matches it.
				if (!id.IsEmpty() && !id.IsEmptyItemID())
				{
					for (int i = 0; i < listBox1.Items.Count; i++)
					{
						if (id.IsEqual((listBox1.Items[i] as PartsItem).PartsID))
						{
							listBox1.SelectedIndex = i;
							break;
						}
					}
					return true;
				}
				return false;
			}
			else if (paramID == "sd")
			{
				// Only the exact strings "Double" and "Single" are accepted; anything else returns
				// false and changes nothing.
				if (value == "Double") { radioButtonDouble.Checked = true; }
				else if (value == "Single") { radioButtonSingle.Checked = true; }
				else { return false; }
				return true;
			}
			else if (paramID == "w")
			{
				// The value is rounded to zero decimal places, so a value that rounds to 0, such
				// as 0.4, or a negative one is rejected; 12.6 becomes 13.
				double w = Calc.Round(StringConvert.ToDouble(value), 0);
				if (w < 0.001)
				{
					return false;
				}
				comboBoxWithHeadline1.ValueDouble = w;
				return true;
			}
			else if (paramID == "h")
			{
				// Same rounding and rejection as width, applied to the height box.
				double h = Calc.Round(StringConvert.ToDouble(value), 0);
				if (h < 0.001)
				{
					return false;
				}
				comboBoxWithHeadline2.ValueDouble = h;
				return true;
			}

			return base.SetRebroScriptParameter(paramID, value);
		}

		#region パーツ取得メソッド...

		/// <summary>
		/// パーツ アイテムを取得します。
		/// </summary>
		/// <returns>パーツ アイテム</returns>
		public override PartsItem GetPartsItem()
		{
			// Returns the first selected item, or null when nothing is selected.
			PartsItem partsItem = null;
			if (listBox1.SelectedItems.Count > 0)
			{
				partsItem = listBox1.SelectedItems[0] as PartsItem;
			}
			return partsItem;
		}

		/// <summary>
		/// パーツ配置情報を取得します。
		/// </summary>
		/// <returns>パーツ配置情報</returns>
		public override PartsSpotInfo GetPartsSpotInfo()
		{
			PartsSpotInfo info = base.GetPartsSpotInfo();
			if (info != null)
			{
				// Z angle is forced to 180 degrees on whatever the base returns; a null result is
				// passed through unchanged.
				info.AngleZ = 180;
			}
			return info;
		}

		#endregion パーツ取得メソッド...

		/// <summary>
		/// パラメータの取得
		/// </summary>
		public override void AcquireParameters(string prmKey)
		{
			string subSetCode = null;

			// Set first because the selection handler fired below and SetSimulationDiffuser build
			// their per-item keys from it.
			previousKey = prmKey;

			// Keys are the prefix plus the control name, matching UpdateParameters; current values
			// act as defaults.
			comboBoxWithHeadline1.ValueDouble = Parameters.GetDouble(prmKey + "comboBoxWithHeadline1", comboBoxWithHeadline1.ValueDouble);
			comboBoxWithHeadline2.ValueDouble = Parameters.GetDouble(prmKey + "comboBoxWithHeadline2", comboBoxWithHeadline2.ValueDouble);
			comboBoxWithHeadline3.ValueDouble = Parameters.GetDouble(prmKey + "comboBoxWithHeadline3", comboBoxWithHeadline3.ValueDouble);
			comboBoxWithHeadline4.ValueDouble = Parameters.GetDouble(prmKey + "comboBoxWithHeadline4", comboBoxWithHeadline4.ValueDouble);
			comboBoxWithHeadline5.ValueDouble = Parameters.GetDouble(prmKey + "comboBoxWithHeadline5", comboBoxWithHeadline5.ValueDouble);
			// Setting SelectedIndex fires the selection handler, which reloads the code and
			// simulation values for that item; a stored index beyond the list length is skipped.
			int listIndex = Parameters.GetInt32(prmKey + "list", 0);
			// The lower bound of -1 lets a stored "no selection" clear the list selection.
			if (listIndex >= -1 && listIndex < listBox1.Items.Count)
			{
				listBox1.SelectedIndex = listIndex;
			}
			// With no stored key, Single is false, so Double is chosen; Double is set as the
			// explicit complement.
			radioButtonSingle.Checked = Parameters.GetBoolean(prmKey + "Single", false);
			radioButtonDouble.Checked = !radioButtonSingle.Checked;
			// Setting the index fires comboBoxPithType_SelectedIndexChanged, which swaps the
			// picture.
			comboBoxPithType.SelectedIndex = Parameters.GetInt32(prmKey + "PithType", 0);

			// 各アイテムの略号を列挙
			for (int index = 0; index < listBox1.Items.Count; index++)
			{
				var item = listBox1.Items[index] as PartsItem;
				subSetCode = null;

				var itemId = item.ItemID;
				// Only items with a stored code get an entry; for the selected item the text box
				// is overwritten, replacing what the selection handler put there.
				if (Parameters.GetValue(prmKey + "SubSetCode." + itemId, ref subSetCode))
				{
					subSetCodeDictionary[item.ItemID] = subSetCode;

					if (index == listBox1.SelectedIndex)
					{
						textBoxPartsSubSetCode.Text = subSetCode;
					}
				}
			}

			// シミュレーションディフューザへのセット
			SetSimulationDiffuser();
		}

		/// <summary>
		/// パラメータの更新
		/// @par 機能説明
		/// 下記のパラメータを更新します。
		/// 途中で抜けないように動作します。
		/// </summary>
		public override void UpdateParameters(string prmKey)
		{
            // Writes the same keys AcquireParameters reads, so the values survive a save and
            // restore cycle.
            Parameters.set_Double(prmKey + "comboBoxWithHeadline1", comboBoxWithHeadline1.ValueDouble);
            Parameters.set_Double(prmKey + "comboBoxWithHeadline2", comboBoxWithHeadline2.ValueDouble);
            Parameters.set_Double(prmKey + "comboBoxWithHeadline3", comboBoxWithHeadline3.ValueDouble);
            Parameters.set_Double(prmKey + "comboBoxWithHeadline4", comboBoxWithHeadline4.ValueDouble);
            Parameters.set_Double(prmKey + "comboBoxWithHeadline5", comboBoxWithHeadline5.ValueDouble);
            Parameters.set_Int32(prmKey + "list", listBox1.SelectedIndex);
            Parameters.set_Boolean(prmKey + "Single", radioButtonSingle.Checked);
            Parameters.set_Int32(prmKey + "PithType", comboBoxPithType.SelectedIndex);

			// The selection handler saves the text only when the selection changes, so the current
			// item's text is saved here.
			if (selectItemId != null)
			{
				subSetCodeDictionary[selectItemId] = textBoxPartsSubSetCode.Text;
			}

			// Every item that has an entry is written, including ones loaded and never changed;
			// null codes are skipped.
			foreach (var id in subSetCodeDictionary.Keys)
			{
				var item = subSetCodeDictionary[id];
				if (item != null)
				{
                    Parameters.set_String(prmKey + "SubSetCode." + id, item);
				}
			}

			// シミュレーションディフューザのパラメータ更新
            Parameters.set_Boolean(PreviousKeyEachItem + "IsAirVolume", checkBoxAirVolume.Checked);
            // Simulation values go under the per-item key; air volume is saved as a number,
            // surface area as the label's text.
            Parameters.set_Double(PreviousKeyEachItem + "AirVolume", StringConvert.ToDouble(valueBoxAirVolume.Value));
            Parameters.set_String(PreviousKeyEachItem + "SurfaceArea", labelSurfaceArea.Text);
            Parameters.set_String(PreviousKeyEachItem + "ApertureRatio", valueBoxApertureRatio.Value);
		}

		#region 一枚タイプまたはダブルタイプ取得メソッド...

		/// <summary>
		/// 一枚タイプまたはダブルタイプを取得します。
		/// </summary>
		/// <returns>一枚タイプまたはダブルタイプ</returns>
		public override SpotPartsCommandArg.SingleTypes GetSingleType()
		{
			// Single when its radio button is checked, otherwise Double.
			if (radioButtonSingle.Checked)
			{
				return SpotPartsCommandArg.SingleTypes.Single;
			}
			return SpotPartsCommandArg.SingleTypes.Double;
		}

		#endregion 一枚タイプまたはダブルタイプ取得メソッド...

		/// <summary>
		/// 役務の妥当性の検査
		/// </summary>
		/// <returns>エラーすべきテキストのリスト</returns>
		public override StringCollection IsValid()
		{
			//	役務の妥当性の検査
			var error = new StringCollection();

			// Each dimension must be non-empty and greater than 0; an empty returned list means
			// every check passed.
			if (string.IsNullOrEmpty(comboBoxWithHeadline1.Text) || comboBoxWithHeadline1.ValueDouble <= 0)
			{
				error.Add("W(幅)");
			}
			if (string.IsNullOrEmpty(comboBoxWithHeadline2.Text) || comboBoxWithHeadline2.ValueDouble <= 0)
			{
				error.Add("H(高さ)");
			}
			if (string.IsNullOrEmpty(comboBoxWithHeadline3.Text) || comboBoxWithHeadline3.ValueDouble <= 0)
			{
				error.Add("FW(外枠の横)");
			}
			if (string.IsNullOrEmpty(comboBoxWithHeadline4.Text) || comboBoxWithHeadline4.ValueDouble <= 0)
			{
				error.Add("FH(外枠の縦)");
			}
			if (string.IsNullOrEmpty(comboBoxWithHeadline5.Text) || comboBoxWithHeadline5.ValueDouble <= 0)
			{
				error.Add("FD(外枠の厚み)");
			}

			// ディフューザのシミュレーションの妥当性のチェック
			if (checkBoxAirVolume.Checked && !IsValidSimulationDiffuser(valueBoxAirVolume.Value))
			{
				// Air volume is checked only when its checkbox is on; the aperture ratio below is
				// checked in every case.
				error.Add("風量");
			}
			if (!IsValidSimulationDiffuser(valueBoxApertureRatio.Value))
			{
				error.Add("開口比");
			}
			return error;
		}

		#region IMoveFocusByEnterKey メンバ
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			//ここでリストに項目を追加していけば、移動リストが作成できます。

			//同一エリアは上から順番に並んでいるかのようにリストに登録しておくと便利です。
            // グループ、または別のグループが追加されるまでは同一グループ内となる。

			//グループ0(デフォルトのグループ登録時点)
			list.Add(textBoxPartsSubSetCode, 0);
			// All boxes go into group 0, and Enter moves focus in the order they are added here.
			list.Add(comboBoxWithHeadline1, 0);
			list.Add(comboBoxWithHeadline2, 0);
			list.Add(comboBoxWithHeadline3, 0);
			list.Add(comboBoxWithHeadline4, 0);
			list.Add(comboBoxWithHeadline5, 0);
			list.Add(valueBoxAirVolume, 0);
			list.Add(valueBoxApertureRatio, 0);
		}
		#endregion

		/// <summary>
		/// シミュレーションディフューザを設定
		/// </summary>
		public override void SetSimulationDiffuser()
		{
			// Values are read under the selected item's key; when a key is missing, the defaults
			// come from that item.
			checkBoxAirVolume.Checked = Parameters.GetBoolean(PreviousKeyEachItem + "IsAirVolume", false);
			var airVolume = Parameters.GetDouble(PreviousKeyEachItem + "AirVolume", GetDefDiffuserAirVolume(GetPartsItem()));
			// Setting the text fires ValueBoxAirVolume_ValueChanged, which writes the value
			// straight back under the same key.
			valueBoxAirVolume.Value = airVolume.ToString();

            valueBoxApertureRatio.Value = Parameters.GetString(PreviousKeyEachItem + "ApertureRatio", GetDefDiffuserApertureRatio(GetPartsItem()));

			// 面積の設定
			SetSurfaceArea();

			// 有効無効チェック
			SetSimulationEnabled();
		}

		private void SetSimulationEnabled()
		{
			// The air volume box can be edited only while its checkbox is checked.
			valueBoxAirVolume.Enabled = checkBoxAirVolume.Checked;
		}

		private void SetSurfaceArea()
		{
			// 20 is subtracted from each dimension; for example, W 300 and H 200 give 280 and 180,
			// passed as (h, w).
			const double OneSide = 20;

			var w = comboBoxWithHeadline1.ValueDouble - OneSide;
			var h = comboBoxWithHeadline2.ValueDouble - OneSide;
			labelSurfaceArea.Text = GetDiffuserSurfaceAreaText(h, w);
		}

		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
            // 以前のコントロールの略号を保存
			if (selectItemId != null)
			{
				// Saves the text typed for the item being left before the current ID changes.
				subSetCodeDictionary[selectItemId] = textBoxPartsSubSetCode.Text;
			}

			// コントロールの略号を保存するための ID を採取
			var item = GetPartsItem();
			// From here the newly selected item's ID becomes the one whose abbreviation is
			// tracked.
			var itemId = item.ItemID;
			selectItemId = itemId;

			// シートの略号があれば、追加
			if (!subSetCodeDictionary.ContainsKey(itemId))
			{
                // 略号が無いときは、サブセットコードが入っていればそれを利用
                // 無いときは付けない。
				var subSetCode = item.GetPropertyValue("略号");
				// The item's own "略号" property is used only when there is no entry yet; if it is
				// null, no entry is made.
				if (subSetCode != null)
				{
					subSetCodeDictionary[selectItemId] = subSetCode;
				}
			}

			// 略号のセット
			if (subSetCodeDictionary.ContainsKey(selectItemId)) {
                // When the item has no entry, the text box keeps whatever it showed before.
                textBoxPartsSubSetCode.Text = subSetCodeDictionary[selectItemId];
            }

			// シミュレーションディフューザへのセット
			SetSimulationDiffuser();
		}

		private void comboBoxPithType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The picture is looked up by index, for example index 1 gives "DiffuserMark1".
			pictureBox1.Image = OtherImages["DiffuserMark" + comboBoxPithType.SelectedIndex];
		}

		private void listBox1_ItemDoubleClick(object sender, EventArgs e)
		{
			// A double click closes with OK only when an item is selected; setting DialogResult on
			// a modal parent form closes it.
			if (GetPartsItem() != null)
			{
				Form form = ParentForm;
				if (form != null)
				{
					form.DialogResult = DialogResult.OK;
				}
			}
		}

		private void CheckBoxAirVolume_CheckedChanged(object sender, EventArgs e)
		{
            // Stored at once, so the choice stays with this item when the selection moves.
            Parameters.set_Boolean(PreviousKeyEachItem + "IsAirVolume", checkBoxAirVolume.Checked);
			SetSimulationEnabled();
		}

		private void ValueBoxAirVolume_ValueChanged(object sender, EventArgs e)
		{
            // Stored at once under the current item's key.
            Parameters.set_Double(PreviousKeyEachItem + "AirVolume", StringConvert.ToDouble(valueBoxAirVolume.Value));
		}

		private void ValueBoxApertureRatio_ValueChanged(object sender, EventArgs e)
		{
            // The aperture ratio is stored as raw text, not converted to a number.
            Parameters.set_String(PreviousKeyEachItem + "ApertureRatio", valueBoxApertureRatio.Value);
		}

		private void ComboBoxWithHeadline1_ValueChanged(object sender, EventArgs e)
		{
			// A width change recalculates the surface area.
			SetSurfaceArea();
		}

		private void ComboBoxWithHeadline2_ValueChanged(object sender, EventArgs e)
		{
			// A height change recalculates the surface area.
			SetSurfaceArea();
		}
	}
}
