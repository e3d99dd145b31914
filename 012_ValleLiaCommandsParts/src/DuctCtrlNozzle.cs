/*
 * Shows a panel for picking a nozzle part. radioButton0 and radioButton1 choose between the double
 * and single nozzle folders, and the choice refills listBox1. The selected item decides which
 * air-volume, aperture-ratio and surface-area values are shown. Settings are restored by
 * AcquireParameters and saved by UpdateParameters under a caller-supplied key prefix, and script
 * input arrives through SetRebroScriptParameter. previousKey, the two sub-set code slots and
 * radioButtonSelectIndex are shared between those calls and the event handlers. AcquireParameters
 * has to run first, because the per-item key is built from previousKey.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
	public class DuctCtrlNozzle : SpotPartsControl, IMoveFocusByEnterKey
	{
		private RadioButton radioButton0;
		private RadioButton radioButton1;
		private ValleLia.Forms.Controls.ListBox listBox1;

		/// <summary> 必要なデザイナ変数です。</summary>
		private System.ComponentModel.Container components = null;
		private GroupBox groupBox1;
		private RadioButton radioButtonHaiti;
		private RadioButton radioButtonHaitiUp;
		private GroupBox groupBox3;
		private GroupBox groupBox2;
		private ValleLia.Forms.Controls.ValueBox comboBoxPithType;
		private RadioButton radioButtonDouble;
		private RadioButton radioButtonSingle;
		private PictureBox pictureBox1;
		private ValleLia.Forms.Controls.ValueBox textBoxPartsSubSetCode;
		private Label label1;
		private GroupBox groupBox4;
		private CheckBox checkBoxAirVolume;
		private ValleLia.Forms.Controls.ValueBox valueBoxAirVolume;
		private ValleLia.Forms.Controls.ValueBox valueBoxApertureRatio;
		private Label label;
		private Label labelSurfaceArea;
		/// <summary>
		/// Sub-set code text for the radioButton0 side; null until read from parameters or taken
		/// from the selected item's "略号" property.
		/// </summary>
		string subSetCodeNZ;
		/// <summary>
		/// Sub-set code text for the radioButton1 side, filled the same way as subSetCodeNZ.
		/// </summary>
		string subSetCodeNZDouble;
		/// <summary>
		/// Tells which side's code is in the text box: -1 before any switch, 0 for radioButton0, 1
		/// for radioButton1, so a switch can save the text into the slot being left.
		/// </summary>
		int radioButtonSelectIndex;

		/// <summary>
		/// Prefix stored by AcquireParameters and reused for the per-item keys; it is null before
		/// that call.
		/// </summary>
		string previousKey;

		public DuctCtrlNozzle()
		{

			// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();

			Application.DpiHelper.SetupDefaultFont(this);

			// Null slots make radioButton_CheckedChanged fall back to the selected item's
			// property.
			subSetCodeNZ = null;
			subSetCodeNZDouble = null;
			radioButtonSelectIndex = -1;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlNozzle));
			this.radioButton0 = new System.Windows.Forms.RadioButton();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.listBox1 = new ValleLia.Forms.Controls.ListBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioButtonHaiti = new System.Windows.Forms.RadioButton();
			this.radioButtonHaitiUp = new System.Windows.Forms.RadioButton();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.textBoxPartsSubSetCode = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.comboBoxPithType = new ValleLia.Forms.Controls.ValueBox();
			this.radioButtonDouble = new System.Windows.Forms.RadioButton();
			this.radioButtonSingle = new System.Windows.Forms.RadioButton();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.labelSurfaceArea = new System.Windows.Forms.Label();
			this.label = new System.Windows.Forms.Label();
			this.valueBoxApertureRatio = new ValleLia.Forms.Controls.ValueBox();
			this.checkBoxAirVolume = new System.Windows.Forms.CheckBox();
			this.valueBoxAirVolume = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioButton0
			// 
			resources.ApplyResources(this.radioButton0, "radioButton0");
			this.radioButton0.Name = "radioButton0";
			this.radioButton0.TabStop = true;
			this.radioButton0.UseVisualStyleBackColor = true;
			this.radioButton0.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButton1
			// 
			resources.ApplyResources(this.radioButton1, "radioButton1");
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.TabStop = true;
			this.radioButton1.UseVisualStyleBackColor = true;
			this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// listBox1
			// 
			resources.ApplyResources(this.listBox1, "listBox1");
			this.listBox1.Name = "listBox1";
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.ListBox1_SelectedIndexChanged);
			this.listBox1.ItemDoubleClick += new System.EventHandler(this.listBox1_ItemDoubleClick);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.radioButtonHaiti);
			this.groupBox1.Controls.Add(this.radioButtonHaitiUp);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// radioButtonHaiti
			// 
			resources.ApplyResources(this.radioButtonHaiti, "radioButtonHaiti");
			this.radioButtonHaiti.Name = "radioButtonHaiti";
			this.radioButtonHaiti.UseVisualStyleBackColor = true;
			this.radioButtonHaiti.CheckedChanged += new System.EventHandler(this.radioButtonHaiti_CheckedChanged);
			// 
			// radioButtonHaitiUp
			// 
			resources.ApplyResources(this.radioButtonHaitiUp, "radioButtonHaitiUp");
			this.radioButtonHaitiUp.Name = "radioButtonHaitiUp";
			this.radioButtonHaitiUp.UseVisualStyleBackColor = true;
			this.radioButtonHaitiUp.CheckedChanged += new System.EventHandler(this.radioButtonHaiti_CheckedChanged);
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.textBoxPartsSubSetCode);
			this.groupBox3.Controls.Add(this.radioButton0);
			this.groupBox3.Controls.Add(this.radioButton1);
			this.groupBox3.Controls.Add(this.listBox1);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// textBoxPartsSubSetCode
			// 
			resources.ApplyResources(this.textBoxPartsSubSetCode, "textBoxPartsSubSetCode");
			this.textBoxPartsSubSetCode.Name = "textBoxPartsSubSetCode";
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.pictureBox1);
			this.groupBox2.Controls.Add(this.comboBoxPithType);
			this.groupBox2.Controls.Add(this.radioButtonDouble);
			this.groupBox2.Controls.Add(this.radioButtonSingle);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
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
			this.comboBoxPithType.SelectedIndexChanged += new System.EventHandler(this.comboBoxPithType_SelectedIndexChanged);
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
			this.valueBoxApertureRatio.ValueType = ValleLia.Forms.Controls.ValueType.Double;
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
			this.valueBoxAirVolume.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.valueBoxAirVolume.ValueChanged += new System.EventHandler(this.ValueBoxAirVolume_ValueChanged);
			// 
			// DuctCtrlNozzle
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Name = "DuctCtrlNozzle";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The key is recomputed on every read from previousKey and the current list selection, so
		/// the handlers below read and write whatever the selection is at that moment.
		/// </summary>
		private string PreviousKeyEachItem
		{
			get
			{
				return SpotPartsCreateArg.GetParametersKeyWidthPartsItem(previousKey, GetPartsItem());
			}
		}

		#region オーバーライド
		public override bool IsDockStyleFill => true;

		#region 初期化
		/// <summary>
		/// Fills the pith-type choices from the "DiffuserKind" value list. In edit mode it locks
		/// the placement radios and hides the air-volume group.
		/// </summary>
		public override void OnInitializeCtrl()
		{
			try
			{
				ValueList list;
				const string key = "DiffuserKind";
				list = Application.ValueLists[key];
				if (!(list is null))
				{
					comboBoxPithType.Items.AddRange(list.ToArray());
				}

				if (Arg.IsEdit)
				{
					radioButtonHaitiUp.Enabled = false;
					radioButtonHaiti.Enabled = false;

					groupBox4.Visible = false;
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Returns only the sub-set code text and the pith-type value; the other controls are saved
		/// through UpdateParameters instead.
		/// </summary>
		public override SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider parameters = new SettingsProvider();
			string dataKey;

			dataKey = "略号";
			parameters.set_String(dataKey, textBoxPartsSubSetCode.Text);
			dataKey = "給排の区別";
			parameters.set_String(dataKey, comboBoxPithType.Value);
			return parameters;
		}
		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			PartsID partsID = Arg.DefaultPartsID;
			if (partsID != null)
			{
				// Checking radioButton0 fires radioButton_CheckedChanged, which refills listBox1,
				// so the search below runs on the refilled folder.
				this.radioButton0.Checked = partsID.IsNozzleDouble();
				// Unchecking a radio button does not check its partner, so radioButton1 is set to
				// the opposite value here.
				byte oppositeChecked = (byte)(radioButton0.Checked ? 0 : 1);
				radioButton1.Checked = oppositeChecked != 0;

				// Selects the first item whose PartsID matches; with no match the selection stays
				// as it was.
				for (int i = 0; i < listBox1.Items.Count; i++)
				{
					PartsItem item = listBox1.Items[i] as PartsItem;
					if (partsID.IsEqual(item.PartsID))
					{
						listBox1.SelectedIndex = i;
						break;
					}
				}
			}

			string dataKey;
			dataKey = "略号";
			// The current text is the fallback when the key is absent.
			textBoxPartsSubSetCode.Text = @params.GetString(dataKey, textBoxPartsSubSetCode.Text);

			radioButtonSingle.Checked = (Arg.SingleType == SpotPartsCommandArg.SingleTypes.Single) ? true : false;
			radioButtonDouble.Checked = (radioButtonSingle.Checked ? false : true);

			// "吹出口" is used when no value is stored.
			comboBoxPithType.Value = @params.GetString("給排の区別", "吹出口");
		}
		#endregion

		#region Rebroスクリプト
		/// <summary>
		/// RebroScriptのパラメータを受け取る
		/// </summary>
		/// <param name="paramID">パラメータＩＤ</param>
		/// <param name="value">値</param>
		/// <returns>パラメータＩＤが存在し変更が出来る場合はtrueを返す。</returns>
		public override bool SetRebroScriptParameter(string paramID, string value)
		{
			// An empty ID or empty item ID returns false and changes nothing. A match failure
			// still returns true and leaves the refilled list's first item selected.
			if (paramID == "partsid")
			{
				PartsID partsID = new PartsID(value);
				if(!partsID.IsEmpty() && !partsID.IsEmptyItemID())
				{
					if (partsID.IsNozzleDouble())
					{
						radioButton0.Checked = true;
					}
					else
					{
						radioButton1.Checked = true;
					}

					for (int i = 0; i < listBox1.Items.Count; i++)
					{
						PartsItem item = listBox1.Items[i] as PartsItem;
						if (partsID.IsEqual(item.PartsID))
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
				// Only the exact, case-sensitive strings "Double" and "Single" are accepted.
				if (value == "Double")
				{
					radioButtonDouble.Checked = true;
				}
				else if (value == "Single")
				{
					radioButtonSingle.Checked = true;
				}
				else
				{
					return false;
				}
				return true;
			}
			else if (paramID == "se")
			{
				// An unknown value gives index -1 and is rejected.
				int index = comboBoxPithType.IndexOfValue(value);
				if (index < 0)
				{
					return false;
				}
				comboBoxPithType.SelectedIndex = index;
				return true;
			}
			// Any value returns true, but only "天井" or "壁" changes the placement radios.
			if (paramID == "mounton")
			{
				if (value == "天井")
				{
					radioButtonHaiti.Checked = true;
				}
				else if (value == "壁")
				{
					radioButtonHaitiUp.Checked = true;
				}
				return true;
			}
			return base.SetRebroScriptParameter(paramID, value);
		}
		#endregion

		public override Matrix GetDefaultMatrix()
		{
			// The part is rotated 90 degrees about Y when radioButtonHaiti is checked.
			if (radioButtonHaiti.Checked)
			{
				return Matrix.RotationY(90.0);
			}
			else
			{
				return Matrix.Identity;
			}
		}

		public override PartsItem GetPartsItem()
		{
			// Returns null when nothing is selected or the item is not a PartsItem.
			if (listBox1.SelectedItems != null && listBox1.SelectedItems.Count != 0)
			{
				return listBox1.SelectedItems[0] as PartsItem;
			}
			else
			{
				return null;
			}
		}

		#region パラメータの読み込み、書き込み
		/// <summary>
		/// キーから情報を取得する
		/// </summary>
		public override void AcquireParameters(string prmKey)
		{
			// Stored first, because SetSimulationDiffuser at the end builds its keys from
			// previousKey.
			previousKey = prmKey;
			string dataKey;

			// Each key is prmKey followed by a name. For example, prmKey "N." reads
			// "N.SubSetCode.NZ". The codes are read before radio0 so the handler fired by checking
			// a radio puts the right text in the box.
			dataKey = "SubSetCode.NZ";
			subSetCodeNZ = Application.Parameters.GetString(prmKey + dataKey, null);
			dataKey = "SubSetCode.NZDouble";
			subSetCodeNZDouble = Application.Parameters.GetString(prmKey + dataKey, null);

			dataKey = "radio0";
			// Defaults to true. Restoring this before the list index matters, because checking a
			// radio clears and refills listBox1.
			radioButton0.Checked = Application.Parameters.GetBoolean(prmKey + dataKey, true);
			byte oppositeChecked = (byte)(!radioButton0.Checked ? 1 : 0);
			radioButton1.Checked = oppositeChecked != 0;

			dataKey = "radioHaiti";
			radioButtonHaiti.Checked = Application.Parameters.GetBoolean(prmKey + dataKey, false);
			oppositeChecked = (byte)(!radioButtonHaiti.Checked ? 1 : 0);
			radioButtonHaitiUp.Checked = oppositeChecked != 0;

			dataKey = "list";
			int index = Application.Parameters.GetInt32(prmKey + dataKey, 0);
			// Out-of-range values are ignored; for example -1, saved when nothing was selected,
			// keeps the handler's first-item selection.
			if (index >= 0 && index < listBox1.Items.Count)
			{
				listBox1.SelectedIndex = index;
			}

			// Defaults to false, which leaves radioButtonDouble checked.
			dataKey = "Single";
			radioButtonSingle.Checked = Application.Parameters.GetBoolean(prmKey + dataKey, false);
			oppositeChecked = (byte)(!radioButtonSingle.Checked ? 1 : 0);
			radioButtonDouble.Checked = oppositeChecked != 0;

			dataKey = "PithType";
			index = Application.Parameters.GetInt32(prmKey + dataKey, 0);
			if (index >= 0 && index < comboBoxPithType.Items.Count)
			{
				comboBoxPithType.SelectedIndex = index;
			}
			// Called explicitly so the values are refreshed even when SelectedIndex did not change
			// and no event fired.
			SetSimulationDiffuser();
		}

		/// <summary>
		/// キーに情報を書き込む
		/// </summary>
		public override void UpdateParameters(string prmKey)
		{
			string dataKey;

			dataKey = "radio0";
			Application.Parameters.set_Boolean(prmKey + dataKey, radioButton0.Checked);
			dataKey = "radioHaiti";
			Application.Parameters.set_Boolean(prmKey + dataKey, radioButtonHaiti.Checked);

			dataKey = "list";
			Application.Parameters.set_Int32(prmKey + dataKey, listBox1.SelectedIndex);

			dataKey = "Single";
			Application.Parameters.set_Boolean(prmKey + dataKey, radioButtonSingle.Checked);
			dataKey = "PithType";
			Application.Parameters.set_Int32(prmKey + dataKey, comboBoxPithType.SelectedIndex);

			// Copies the box into the slot of the current side before writing. A null slot is
			// skipped, so a side never visited keeps its stored value.
			if (radioButton0.Checked)
			{
				subSetCodeNZ = textBoxPartsSubSetCode.Text;
			}
			else
			{
				subSetCodeNZDouble = textBoxPartsSubSetCode.Text;
			}

			if (subSetCodeNZ != null)
			{
				string value = subSetCodeNZ;
				dataKey = "SubSetCode.NZ";
				Application.Parameters.set_String(prmKey + dataKey, value);
			}

			if (subSetCodeNZDouble != null)
			{
				string value = subSetCodeNZDouble;
				dataKey = "SubSetCode.NZDouble";
				Application.Parameters.set_String(prmKey + dataKey, value);
			}

			// These four values use the per-item key built from previousKey, not prmKey.
			dataKey = "IsAirVolume";
			Application.Parameters.set_Boolean(PreviousKeyEachItem + dataKey, checkBoxAirVolume.Checked);
			dataKey = "AirVolume";
			Application.Parameters.set_Double(PreviousKeyEachItem + dataKey, StringConvert.ToDouble(valueBoxAirVolume.Value));
			dataKey = "SurfaceArea";
			Application.Parameters.set_String(PreviousKeyEachItem + dataKey, labelSurfaceArea.Text);
			dataKey = "ApertureRatio";
			Application.Parameters.set_String(PreviousKeyEachItem + dataKey, valueBoxApertureRatio.Value);
		}

		#endregion

		public override SpotPartsCommandArg.SingleTypes GetSingleType()
		{
			return radioButtonSingle.Checked ? 
				SpotPartsCommandArg.SingleTypes.Single : 
				SpotPartsCommandArg.SingleTypes.Double;
		}

		/// <summary>
		/// An empty collection means valid. Air volume is checked only while its checkbox is on,
		/// and the aperture ratio is always checked.
		/// </summary>
		public override StringCollection IsValid()
		{
			StringCollection list = new StringCollection();
			if(checkBoxAirVolume.Checked && !IsValidSimulationDiffuser(valueBoxAirVolume.Value))
			{
				list.Add("風量");
			}
			if (!IsValidSimulationDiffuser(valueBoxApertureRatio.Value))
			{
				list.Add("開口比");
			}
			return list;
		}

		public override string GetImagePath()
		{
			// For example, base "P" with Haiti unchecked and radioButton0 checked gives
			// "P.Wall.2".
			string path = base.GetImagePath();
			if (radioButtonHaiti.Checked)
			{
				path += ".Ceiling";
			}
			else
			{
				path += ".Wall";
			}
			if (this.radioButton0.Checked)
			{
				path += ".2";
			}
			return path;
		}
		#endregion

		#region IMoveFocusByEnterKey メンバ
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// All four fields go into group 0 in this order.
			list.Add(comboBoxPithType, 0);
			list.Add(textBoxPartsSubSetCode, 0);
			list.Add(valueBoxAirVolume, 0);
			list.Add(valueBoxApertureRatio, 0);
		}
		#endregion

		#region 風量と開口比に関する処理
		/// <summary>
		/// 風量と開口比に関する設定を行う
		/// </summary>
		public override void SetSimulationDiffuser()
		{
			const string dataKey1 = "IsAirVolume";
			// Setting these controls fires their change handlers, which write the same value back
			// under the same key.
			checkBoxAirVolume.Checked = Application.Parameters.GetBoolean(PreviousKeyEachItem + dataKey1, false);
			const string dataKey2 = "AirVolume";
			// When nothing is stored, the default comes from the selected item, which may be null.
			double value = Application.Parameters.GetDouble(PreviousKeyEachItem + dataKey2, GetDefDiffuserAirVolume(GetPartsItem()));
			valueBoxAirVolume.Value = value.ToString();
			const string dataKey3 = "ApertureRatio";
			valueBoxApertureRatio.Value = Application.Parameters.GetString(PreviousKeyEachItem + dataKey3, GetDefDiffuserApertureRatio(GetPartsItem()));

			// With no selection, the surface-area label keeps its previous text.
			if (GetPartsItem() != null)
			{
				List<double> list = GetPartsItem().ChainedItems[0].SizeList;
				labelSurfaceArea.Text = GetDiffuserSurfaceAreaText(list[0]);
			}

			// Runs last so the enabled state matches the restored checkbox.
			SetSimulationEnabled();
		}

		/// <summary>
		/// 風量と開口比の有効無効を設定する
		/// </summary>
		private void SetSimulationEnabled()
		{
			this.valueBoxAirVolume.Enabled = checkBoxAirVolume.Checked;
		}
		#endregion

		#region イベント	
		/// <summary>
		/// 単相、複相が選択されたとき
		/// </summary>
		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Both radios raise this, so the body runs only for the one becoming checked.
			if (sender is RadioButton ctrl && ctrl.Checked)
			{
				listBox1.Items.Clear();
				PartsID parts_id;
				if (radioButton0.Checked)
				{
					// radioButton0 loads the double-nozzle folder and radioButton1 the single one;
					// the ID is translated when a non-default language is selected.
					parts_id = PartsID.GetNozzleDoublePartsID();
				}
				else
				{
					parts_id = PartsID.GetNozzlePartsID();
				}
				SpotPartsTreeLanguage lang = Arg.SelectedLanguage;
				if (lang != Application.SpotPartsTreeDefaultLanguage)
				{
					parts_id = parts_id.GetPartsIDByLanguage(Arg.SelectedLanguage);
				}
				Arg.SelectPartsFolder = Arg.LoadPartsSheets.GetPartsFolder(parts_id);
				PartsFolder folder = Arg.SelectPartsFolder;

				if (!(folder is null))
				{
					foreach (string item_id in folder.ItemIDs)
					{
						PartsItem parts_item = folder.GetPartsItem(item_id);
						if (!(parts_item is null))
						{
							listBox1.Items.Add(parts_item);
						}
					}
					if (listBox1.Items.Count > 0)
					{
						// Selecting the first item fires ListBox1_SelectedIndexChanged, which
						// reloads the simulation values.
						listBox1.SelectedIndex = 0;
					}
				}

				PartsItem pi = GetPartsItem() as PartsItem;
				if (radioButton0.Checked)
				{
					// Saves the other side's edits before showing this side's code. For example,
					// switching from radioButton1 (index 1) stores the box in subSetCodeNZDouble,
					// then shows subSetCodeNZ.
					if (radioButtonSelectIndex == 1)
					{
						subSetCodeNZDouble = textBoxPartsSubSetCode.Text;
					}

					if (subSetCodeNZ is null && pi != null)
					{
						subSetCodeNZ = pi.GetPropertyValue("略号");
					}

					textBoxPartsSubSetCode.Text = subSetCodeNZ;
					radioButtonSelectIndex = 0;
				}
				else
				{
					if (radioButtonSelectIndex == 0)
					{
						subSetCodeNZ = textBoxPartsSubSetCode.Text;
					}

					if (subSetCodeNZDouble is null && pi != null)
					{
						subSetCodeNZDouble = pi.GetPropertyValue("略号");
					}

					textBoxPartsSubSetCode.Text = subSetCodeNZDouble;
					radioButtonSelectIndex = 1;
				}
				// The image path depends on radioButton0.
				raise_ImageChanged(this, null);
			}
		}

		/// <summary>
		/// 配管位置が選択されたとき
		/// </summary>
		private void radioButtonHaiti_CheckedChanged(object sender, EventArgs e)
		{
			// Raised for both buttons of the pair, since GetImagePath uses radioButtonHaiti.
			raise_ImageChanged(this, null);
		}

		private void comboBoxPithType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The image key is "DiffuserMark" plus the index, for example "DiffuserMark2" for
			// index 2.
			pictureBox1.Image = Application.OtherImages["DiffuserMark" + comboBoxPithType.SelectedIndex];
		}

		private void listBox1_ItemDoubleClick(object sender, EventArgs e)
		{
			if (GetPartsItem() != null)
			{
				Form form = ParentForm;
				if (form != null)
				{
					// Setting DialogResult on a modal form closes it; this is done only when an
					// item is selected.
					form.DialogResult = DialogResult.OK;
				}
			}
		}

		private void ListBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			SetSimulationDiffuser();
		}

		private void ValueBoxAirVolume_ValueChanged(object sender, EventArgs e)
		{
			// Stored as soon as the value changes, not only in UpdateParameters.
			Application.Parameters.set_Double(PreviousKeyEachItem + "AirVolume", StringConvert.ToDouble(valueBoxAirVolume.Value));
		}

		private void ValueBoxApertureRatio_ValueChanged(object sender, EventArgs e)
		{
			Application.Parameters.set_String(PreviousKeyEachItem + "ApertureRatio", valueBoxApertureRatio.Value);
		}

		private void CheckBoxAirVolume_CheckedChanged(object sender, EventArgs e)
		{
			// Stores the flag immediately, then enables or disables the air-volume box to match.
			Application.Parameters.set_Boolean(PreviousKeyEachItem + "IsAirVolume", checkBoxAirVolume.Checked);
			SetSimulationEnabled();
		}

		#endregion		
	}
}
