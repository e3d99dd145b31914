/*
 * Provides the settings panel for a weather cover part: a list of parts from the selected folder,
 * six numeric size boxes, a single/double choice and a type drop-down filled from the DiffuserKind
 * value list. Selecting a part copies that part's parametric sizes into the boxes. Command
 * parameters, script parameters and saved application parameters are all applied after that
 * selection, so their values override the copied ones. GetSpotPartsParameters writes the sizes out
 * under the same labels that IsValid reports, and UpdateParameters and AcquireParameters store and
 * restore the whole panel under one key prefix. OnInitializeCtrl has to run first, because every
 * lookup by index or by value relies on the lists it fills.
 */
using ValleLia.Commands.Parts;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Windows.Forms;
using ListBox = ValleLia.Forms.Controls.ListBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// Implements IMoveFocusByEnterKey so the host can ask this panel which of its fields to visit,
	/// and in what order, when Enter is pressed.
	/// </summary>
	public class DuctCtrlWeatherCover : SpotPartsControl, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Filled only with PartsItem objects, and the selection-driven code casts items back to
		/// PartsItem; its selection is what GetPartsItem returns and what drives the size boxes
		/// through listBox1_SelectedIndexChanged.
		/// </summary>
		private ListBox listBox1;
		private GroupBox groupBox1;
		private RadioButton radioButtonDouble;
		private RadioButton radioButtonSingle;
		private GroupBox groupBox3;
		private ComboBoxWithHeadline comboBoxDepth;
		private ComboBoxWithHeadline comboBoxLength;
		private ComboBoxWithHeadline comboBoxW2;
		private ComboBoxWithHeadline comboBoxH2;
		private ComboBoxWithHeadline comboBoxW1;
		private ComboBoxWithHeadline comboBoxH1;
		private TextBoxWithHeadline textBoxPartsSubSetCode;
		/// <summary>
		/// Uses the drop-down-list style, so only entries from the DiffuserKind list can be chosen;
		/// script and command parameters address it by value, while saved application parameters
		/// address it by index.
		/// </summary>
		private ComboBoxWithHeadline comboBoxPithType;
		private Label label1;
		private IContainer components;

		public DuctCtrlWeatherCover()
		{
			// Tracks whether construction finished; if InitializeComponent or the font setup
			// throws, the finally block disposes the half-built control before the exception
			// propagates, and on success nothing is disposed.
			bool constructed = false;
			try
			{
				this.InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlWeatherCover));
			this.listBox1 = new ValleLia.Forms.Controls.ListBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxPithType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.radioButtonDouble = new System.Windows.Forms.RadioButton();
			this.radioButtonSingle = new System.Windows.Forms.RadioButton();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.textBoxPartsSubSetCode = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.comboBoxH2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxW2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxH1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxDepth = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxW1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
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
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.comboBoxPithType);
			this.groupBox1.Controls.Add(this.radioButtonDouble);
			this.groupBox1.Controls.Add(this.radioButtonSingle);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// comboBoxPithType
			// 
			resources.ApplyResources(this.comboBoxPithType, "comboBoxPithType");
			this.comboBoxPithType.MaxLength = 32766;
			this.comboBoxPithType.Name = "comboBoxPithType";
			this.comboBoxPithType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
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
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.textBoxPartsSubSetCode);
			this.groupBox3.Controls.Add(this.comboBoxH2);
			this.groupBox3.Controls.Add(this.comboBoxW2);
			this.groupBox3.Controls.Add(this.comboBoxLength);
			this.groupBox3.Controls.Add(this.comboBoxH1);
			this.groupBox3.Controls.Add(this.comboBoxDepth);
			this.groupBox3.Controls.Add(this.comboBoxW1);
			this.groupBox3.Controls.Add(this.listBox1);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// textBoxPartsSubSetCode
			// 
			resources.ApplyResources(this.textBoxPartsSubSetCode, "textBoxPartsSubSetCode");
			this.textBoxPartsSubSetCode.MaxLength = 32766;
			this.textBoxPartsSubSetCode.Name = "textBoxPartsSubSetCode";
			// 
			// comboBoxH2
			// 
			resources.ApplyResources(this.comboBoxH2, "comboBoxH2");
			this.comboBoxH2.MaxLength = 23;
			this.comboBoxH2.Name = "comboBoxH2";
			this.comboBoxH2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxH2.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
			// 
			// comboBoxW2
			// 
			resources.ApplyResources(this.comboBoxW2, "comboBoxW2");
			this.comboBoxW2.MaxLength = 23;
			this.comboBoxW2.Name = "comboBoxW2";
			this.comboBoxW2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
			// 
			// comboBoxLength
			// 
			resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
			this.comboBoxLength.MaxLength = 23;
			this.comboBoxLength.Name = "comboBoxLength";
			this.comboBoxLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
			// 
			// comboBoxH1
			// 
			resources.ApplyResources(this.comboBoxH1, "comboBoxH1");
			this.comboBoxH1.MaxLength = 23;
			this.comboBoxH1.Name = "comboBoxH1";
			this.comboBoxH1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxH1.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
			// 
			// comboBoxDepth
			// 
			resources.ApplyResources(this.comboBoxDepth, "comboBoxDepth");
			this.comboBoxDepth.MaxLength = 23;
			this.comboBoxDepth.Name = "comboBoxDepth";
			this.comboBoxDepth.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
			// 
			// comboBoxW1
			// 
			resources.ApplyResources(this.comboBoxW1, "comboBoxW1");
			this.comboBoxW1.MaxLength = 23;
			this.comboBoxW1.Name = "comboBoxW1";
			this.comboBoxW1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxW1.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
			// 
			// DuctCtrlWeatherCover
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox1);
			this.Name = "DuctCtrlWeatherCover";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		public override bool IsDockStyleFill
		{
			get
			{
				// Fixed at true; no field or state affects it.
				return true;
			}
		}

		public override void OnInitializeCtrl()
		{
			try
			{
				// Clearing first makes the list mirror only the currently selected folder.
				this.listBox1.Items.Clear();
				PartsFolder selectPartsFolder = base.Arg.SelectPartsFolder;
				if (selectPartsFolder != null)
				{
					foreach (string current in selectPartsFolder.ItemIDs)
					{
						// IDs that the folder cannot resolve to an item are skipped, so the list
						// can be shorter than ItemIDs.
						PartsItem partsItem = selectPartsFolder.GetPartsItem(current);
						if (partsItem != null)
						{
							this.listBox1.Items.Add(partsItem);
						}
					}
					if (this.listBox1.Items.Count > 0)
					{
						// Selecting index 0 fires listBox1_SelectedIndexChanged, which fills the
						// size boxes from the first part before any other values are applied.
						this.listBox1.SelectedIndex = 0;
					}
				}
				// W1, H1, Depth, W2 and H2 all share the WeatherCover.WH choices; only Length
				// draws on its own list.
				SpotPartsControl.SetComboBoxItem(this.comboBoxW1, "WeatherCover.WH");
				SpotPartsControl.SetComboBoxItem(this.comboBoxH1, "WeatherCover.WH");
				SpotPartsControl.SetComboBoxItem(this.comboBoxDepth, "WeatherCover.WH");
				SpotPartsControl.SetComboBoxItem(this.comboBoxLength, "WeatherCover.Length");
				SpotPartsControl.SetComboBoxItem(this.comboBoxW2, "WeatherCover.WH");
				SpotPartsControl.SetComboBoxItem(this.comboBoxH2, "WeatherCover.WH");
				string diffuserKindKey = "DiffuserKind";
				ValueList valueList = Application.ValueLists[diffuserKindKey];
				if (valueList != null)
				{
					// If the DiffuserKind list is missing, the type drop-down stays empty, and the
					// index and value lookups later fail gracefully (index checks reject,
					// IndexOfValue returns below zero).
					this.comboBoxPithType.Items.AddRange(valueList.ToArray());
				}
			}
			catch (Exception)
			{
			}
			// Any exception during filling is swallowed, so whatever items were added before the
			// failure remain.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Sizes are written as the raw box text rather than parsed numbers, so an unparsed entry
		/// passes through unchanged; the type is written from Value, which is the form
		/// SetSpotPartsParameters reads back.
		/// </summary>
		public override SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider settingsProvider = new SettingsProvider();
			string keySubSetCode = "略号";
			settingsProvider.set_String(keySubSetCode, this.textBoxPartsSubSetCode.Text);
			string keyW2 = "W2(外枠の幅)";
			settingsProvider.set_String(keyW2, this.comboBoxW2.Text);
			string keyH2 = "H2(外枠の高さ)";
			settingsProvider.set_String(keyH2, this.comboBoxH2.Text);
			string keyW1 = "W(幅)";
			settingsProvider.set_String(keyW1, this.comboBoxW1.Text);
			string keyH1 = "H(高さ)";
			settingsProvider.set_String(keyH1, this.comboBoxH1.Text);
			string keyDepth = "D(厚み)";
			settingsProvider.set_String(keyDepth, this.comboBoxDepth.Text);
			string keyLength = "L(カット部の高さ)";
			settingsProvider.set_String(keyLength, this.comboBoxLength.Text);
			string keyPithType = "給排の区別";
			settingsProvider.set_String(keyPithType, this.comboBoxPithType.Value);
			GC.KeepAlive(this);
			return settingsProvider;
		}

		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			// Selecting the default part happens before the sizes are read, because the selection
			// change overwrites the boxes; each GetDouble below then falls back to those
			// part-derived values when a key is absent.
			PartsID defaultPartsID = Arg.DefaultPartsID;
			if (defaultPartsID != null)
			{
				int itemIndex = 0;
				if (0 < this.listBox1.Items.Count)
				{
					// This is a linear search by parts ID, and every list item is treated as a
					// PartsItem. If no item matches, itemIndex ends equal to Count and the current
					// selection is kept.
					while (!defaultPartsID.IsEqual((this.listBox1.Items[itemIndex] as PartsItem).PartsID))
					{
						itemIndex++;
						if (itemIndex >= this.listBox1.Items.Count)
						{
							break;
						}
					}
					if (itemIndex < this.listBox1.Items.Count)
					{
						this.listBox1.SelectedIndex = itemIndex;
					}
				}
			}
			string keySubSetCode = "略号";
			this.textBoxPartsSubSetCode.Text = @params.GetString(keySubSetCode, this.textBoxPartsSubSetCode.Text);
			string keyW2 = "W2(外枠の幅)";
			this.comboBoxW2.ValueDouble = @params.GetDouble(keyW2, this.comboBoxW2.ValueDouble);
			string keyH2 = "H2(外枠の高さ)";
			this.comboBoxH2.ValueDouble = @params.GetDouble(keyH2, this.comboBoxH2.ValueDouble);
			string keyW1 = "W(幅)";
			this.comboBoxW1.ValueDouble = @params.GetDouble(keyW1, this.comboBoxW1.ValueDouble);
			string keyH1 = "H(高さ)";
			this.comboBoxH1.ValueDouble = @params.GetDouble(keyH1, this.comboBoxH1.ValueDouble);
			string keyDepth = "D(厚み)";
			this.comboBoxDepth.ValueDouble = @params.GetDouble(keyDepth, this.comboBoxDepth.ValueDouble);
			string keyLength = "L(カット部の高さ)";
			this.comboBoxLength.ValueDouble = @params.GetDouble(keyLength, this.comboBoxLength.ValueDouble);
			// The single/double choice comes from the command argument, not from @params, and the
			// double button is always set to the opposite.
			this.radioButtonSingle.Checked = ((this.Arg.SingleType == SpotPartsCommandArg.SingleTypes.Single) ? true : false);
			this.radioButtonDouble.Checked = !this.radioButtonSingle.Checked;
			// A missing type key falls back to a fixed default value rather than to the current
			// selection.
			this.comboBoxPithType.Value = @params.GetString("給排の区別", "吹出口");
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Handles three script keys: partsid selects a part, sd sets single or double, and se
		/// picks the type by value; any other key is passed to the base class.
		/// </summary>
		public override bool SetRebroScriptParameter(string paramID, string value)
		{
			if (!(paramID == "partsid"))
			{
				if (!(paramID == "sd"))
				{
					if (!(paramID == "se"))
					{
						return base.SetRebroScriptParameter(paramID, value);
					}
					// IndexOfValue returns a negative index for a value not in the list, which is
					// reported as failure with the selection unchanged.
					int pitchTypeIndex = this.comboBoxPithType.IndexOfValue(value);
					if (pitchTypeIndex < 0)
					{
						GC.KeepAlive(this);
						return false;
					}
					this.comboBoxPithType.SelectedIndex = pitchTypeIndex;
					GC.KeepAlive(this);
					return true;
				}
				else
				{
					// Only the exact strings Double and Single are accepted; anything else returns
					// false and leaves both buttons as they were.
					if (!(value == "Double"))
					{
						if (!(value == "Single"))
						{
							GC.KeepAlive(this);
							return false;
						}
						this.radioButtonSingle.Checked = true;
					}
					else
					{
						this.radioButtonDouble.Checked = true;
					}
					return true;
				}
			}
			else
			{
				PartsID partsID = new PartsID(value);
				// An ID that is empty, or has no item part, is rejected before the search; a
				// well-formed ID that matches no list item still returns true with the selection
				// unchanged.
				if (partsID.IsEmpty() || partsID.IsEmptyItemID())
				{
					GC.KeepAlive(this);
					return false;
				}
				int itemIndex = 0;
				if (0 < this.listBox1.Items.Count)
				{
					while (!partsID.IsEqual((this.listBox1.Items[itemIndex] as PartsItem).PartsID))
					{
						itemIndex++;
						if (itemIndex >= this.listBox1.Items.Count)
						{
							break;
						}
					}
					if (itemIndex < this.listBox1.Items.Count)
					{
						this.listBox1.SelectedIndex = itemIndex;
					}
				}
				GC.KeepAlive(this);
				return true;
			}
		}
		public override PartsItem GetPartsItem()
		{
			PartsItem result = null;
			// Returns null when nothing is selected; listBox1_ItemDoubleClick relies on this to
			// ignore double-clicks that produce no part.
			if (this.listBox1.SelectedItems.Count > 0)
			{
				result = (this.listBox1.SelectedItems[0] as PartsItem);
			}
			GC.KeepAlive(this);
			return result;
		}
		public override void AcquireParameters(string prmKey)
		{
			// Refills the size boxes from the currently selected part first, so each GetDouble
			// below defaults to part-derived values when no saved value exists.
			this.listBox1_SelectedIndexChanged(null, null);
			string keyList = "list";
			int listIndex = Application.Parameters.GetInt32(prmKey + keyList, 0);
			// -1 is allowed and clears the selection; any index at or past Count, such as a saved
			// 5 with only 3 parts, is ignored and the current selection is kept.
			if (listIndex >= -1 && listIndex < this.listBox1.Items.Count)
			{
				// Changing the selection fires listBox1_SelectedIndexChanged again, which is why
				// the saved sizes are restored only after this line.
				this.listBox1.SelectedIndex = listIndex;
			}
			string defaultSubSetCode = "";
			string keySubSetCode = "SubSetCode";
			this.textBoxPartsSubSetCode.Text = Application.Parameters.GetString(prmKey + keySubSetCode, defaultSubSetCode);
			ComboBoxWithHeadline boxW2 = this.comboBoxW2;
			string keyW2 = "comboBoxW2";
			this.comboBoxW2.ValueDouble = Application.Parameters.GetDouble(prmKey + keyW2, boxW2.ValueDouble);
			ComboBoxWithHeadline boxH2 = this.comboBoxH2;
			string keyH2 = "comboBoxH2";
			this.comboBoxH2.ValueDouble = Application.Parameters.GetDouble(prmKey + keyH2, boxH2.ValueDouble);
			ComboBoxWithHeadline boxW1 = this.comboBoxW1;
			string keyW1 = "comboBoxW1";
			this.comboBoxW1.ValueDouble = Application.Parameters.GetDouble(prmKey + keyW1, boxW1.ValueDouble);
			ComboBoxWithHeadline boxH1 = this.comboBoxH1;
			string keyH1 = "comboBoxH1";
			this.comboBoxH1.ValueDouble = Application.Parameters.GetDouble(prmKey + keyH1, boxH1.ValueDouble);
			ComboBoxWithHeadline boxDepth = this.comboBoxDepth;
			string keyDepth = "comboBoxDepth";
			this.comboBoxDepth.ValueDouble = Application.Parameters.GetDouble(prmKey + keyDepth, boxDepth.ValueDouble);
			ComboBoxWithHeadline boxLength = this.comboBoxLength;
			string keyLength = "comboBoxLength";
			this.comboBoxLength.ValueDouble = Application.Parameters.GetDouble(prmKey + keyLength, boxLength.ValueDouble);
			string keySingle = "Single";
			// The default is false, so when nothing has been saved the panel restores to Double,
			// even though the designer checks Single.
			this.radioButtonSingle.Checked = Application.Parameters.GetBoolean(prmKey + keySingle, false);
			this.radioButtonDouble.Checked = !this.radioButtonSingle.Checked;
			string keyPithType = "PithType";
			int pithTypeIndex = Application.Parameters.GetInt32(prmKey + keyPithType, 0);
			// A saved index outside the type list, for example after the DiffuserKind list shrank,
			// is ignored and the current selection is kept.
			if (pithTypeIndex >= 0 && pithTypeIndex < this.comboBoxPithType.Items.Count)
			{
				this.comboBoxPithType.SelectedIndex = pithTypeIndex;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Writes the same prefixed keys that AcquireParameters reads; the part and the type are
		/// saved as positions, so they restore correctly only while the list contents and their
		/// order stay the same.
		/// </summary>
		public override void UpdateParameters(string prmKey)
		{
			string keySubSetCode = "SubSetCode";
			Application.Parameters.set_String(prmKey + keySubSetCode, this.textBoxPartsSubSetCode.Text);
			ComboBoxWithHeadline boxW2 = this.comboBoxW2;
			string keyW2 = "comboBoxW2";
			Application.Parameters.set_Double(prmKey + keyW2, boxW2.ValueDouble);
			ComboBoxWithHeadline boxH2 = this.comboBoxH2;
			string keyH2 = "comboBoxH2";
			Application.Parameters.set_Double(prmKey + keyH2, boxH2.ValueDouble);
			ComboBoxWithHeadline boxW1 = this.comboBoxW1;
			string keyW1 = "comboBoxW1";
			Application.Parameters.set_Double(prmKey + keyW1, boxW1.ValueDouble);
			ComboBoxWithHeadline boxH1 = this.comboBoxH1;
			string keyH1 = "comboBoxH1";
			Application.Parameters.set_Double(prmKey + keyH1, boxH1.ValueDouble);
			ComboBoxWithHeadline boxDepth = this.comboBoxDepth;
			string keyDepth = "comboBoxDepth";
			Application.Parameters.set_Double(prmKey + keyDepth, boxDepth.ValueDouble);
			ComboBoxWithHeadline boxLength = this.comboBoxLength;
			string keyLength = "comboBoxLength";
			Application.Parameters.set_Double(prmKey + keyLength, boxLength.ValueDouble);
			ListBox partsList = this.listBox1;
			string keyList = "list";
			Application.Parameters.set_Int32(prmKey + keyList, partsList.SelectedIndex);
			RadioButton singleButton = this.radioButtonSingle;
			string keySingle = "Single";
			Application.Parameters.set_Boolean(prmKey + keySingle, singleButton.Checked);
			ComboBoxWithHeadline boxPithType = this.comboBoxPithType;
			string keyPithType = "PithType";
			Application.Parameters.set_Int32(prmKey + keyPithType, boxPithType.SelectedIndex);
			GC.KeepAlive(this);
		}
		public override SpotPartsCommandArg.SingleTypes GetSingleType()
		{
			if (this.radioButtonSingle.Checked)
			{
				GC.KeepAlive(this);
				return SpotPartsCommandArg.SingleTypes.Single;
			}
			return SpotPartsCommandArg.SingleTypes.Double;
		}
		/// <summary>
		/// Returns the labels of invalid fields, and an empty collection means the input is valid.
		/// W, H and D must be positive; L only needs some text; W2 and H2 must be positive and no
		/// smaller than W and H. For example, W = 300 with W2 = 250 reports W2.
		/// </summary>
		public override StringCollection IsValid()
		{
			StringCollection stringCollection = new StringCollection();
			if (string.IsNullOrEmpty(this.comboBoxW1.Text) || this.comboBoxW1.ValueDouble <= 0.0)
			{
				stringCollection.Add("W(幅)");
			}
			if (string.IsNullOrEmpty(this.comboBoxH1.Text) || this.comboBoxH1.ValueDouble <= 0.0)
			{
				stringCollection.Add("H(高さ)");
			}
			if (string.IsNullOrEmpty(this.comboBoxDepth.Text) || this.comboBoxDepth.ValueDouble <= 0.0)
			{
				stringCollection.Add("D(厚み)");
			}
			if (string.IsNullOrEmpty(this.comboBoxLength.Text))
			{
				stringCollection.Add("L(カット部の高さ)");
			}
			if (string.IsNullOrEmpty(this.comboBoxW2.Text) || this.comboBoxW2.ValueDouble <= 0.0 || this.comboBoxW2.ValueDouble < this.comboBoxW1.ValueDouble)
			{
				stringCollection.Add("W2(外枠の幅)");
			}
			if (string.IsNullOrEmpty(this.comboBoxH2.Text) || this.comboBoxH2.ValueDouble <= 0.0 || this.comboBoxH2.ValueDouble < this.comboBoxH1.ValueDouble)
			{
				stringCollection.Add("H2(外枠の高さ)");
			}
			GC.KeepAlive(this);
			return stringCollection;
		}
		/// <summary>
		/// Enter moves through the sub-set code and then through the six sizes in this order, all
		/// in group 0; the part list, the radio buttons and the type drop-down are not part of the
		/// sequence.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.textBoxPartsSubSetCode, 0);
			list.Add(this.comboBoxW1, 0);
			list.Add(this.comboBoxH1, 0);
			list.Add(this.comboBoxDepth, 0);
			list.Add(this.comboBoxLength, 0);
			list.Add(this.comboBoxW2, 0);
			list.Add(this.comboBoxH2, 0);
			GC.KeepAlive(this);
		}

		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// A cleared selection, such as the -1 restored by AcquireParameters, leaves the boxes
			// untouched.
			if (this.listBox1.SelectedIndex == -1)
			{
				GC.KeepAlive(this);
				return;
			}
			string key = null;
			string text = null;
			if (this.listBox1.SelectedItems.Count > 0)
			{
				PartsDatas parametricDatas = null;
				PartsDatas parametricValues = null;
				PartsItem partsItem = this.listBox1.SelectedItems[0] as PartsItem;
				// A part without a parent folder leaves both tables null, so every lookup below
				// fails and no box changes.
				if (partsItem != null && partsItem.ParentFolder != null)
				{
					parametricValues = partsItem.ParametricValues;
					parametricDatas = partsItem.ParentFolder.ParametricDatas;
				}
				key = null;
				text = null;
				string translateKey = "PartsTranslate";
				// Parameter names are resolved through the PartsTranslate list for the argument's
				// language; without that list no size is copied.
				ValueList valueList = Application.get_ValueLists(Arg.SelectedLanguage)[translateKey];
				if(null == valueList)
				{
					GC.KeepAlive(this);
					return;
				}
				string nameWidth2 = valueList.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Width2");
				// Two-step lookup: the folder's ParametricDatas maps the translated name to a key,
				// and the item's ParametricValues maps that key to text, which is then parsed into
				// the box. Any step that fails leaves that box as it was, and key and text are
				// reused across all six lookups.
				if (null != parametricDatas && parametricDatas.TryGetValue(nameWidth2, ref key) && null != parametricValues && parametricValues.TryGetValue(key, ref text))
				{
					this.comboBoxW2.ValueDouble = StringConvert.ToDouble(text);
				}
				string nameHeight2 = valueList.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Height2");
				if (null != parametricDatas && parametricDatas.TryGetValue(nameHeight2, ref key) && null != parametricValues && parametricValues.TryGetValue(key, ref text))
				{
					this.comboBoxH2.ValueDouble = StringConvert.ToDouble(text);
				}
				string nameWidth = valueList.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Width");
				if (null != parametricDatas && parametricDatas.TryGetValue(nameWidth, ref key) && null != parametricValues && parametricValues.TryGetValue(key, ref text))
				{
					this.comboBoxW1.ValueDouble = StringConvert.ToDouble(text);
				}
				string nameHeight = valueList.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Height");
				if (null != parametricDatas && parametricDatas.TryGetValue(nameHeight, ref key) && null != parametricValues && parametricValues.TryGetValue(key, ref text))
				{
					this.comboBoxH1.ValueDouble = StringConvert.ToDouble(text);
				}
				string nameDepth = valueList.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Depth");
				if (null != parametricDatas && parametricDatas.TryGetValue(nameDepth, ref key) && null != parametricValues && parametricValues.TryGetValue(key, ref text))
				{
					this.comboBoxDepth.ValueDouble = StringConvert.ToDouble(text);
				}
				string nameLength = valueList.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Length");
				if (null != parametricDatas && parametricDatas.TryGetValue(nameLength, ref key) && null != parametricValues && parametricValues.TryGetValue(key, ref text))
				{
					this.comboBoxLength.ValueDouble = StringConvert.ToDouble(text);
				}
			}
			GC.KeepAlive(this);
		}

		private void listBox1_ItemDoubleClick(object sender, EventArgs e)
		{
			// Double-clicking when no part is selected does nothing.
			if (this.GetPartsItem() == null)
			{
				return;
			}
			Form parentForm = base.ParentForm;
			if (parentForm != null)
			{
				// Setting DialogResult on a modal parent form closes it with OK, which accepts the
				// currently selected part.
				parentForm.DialogResult = DialogResult.OK;
				GC.KeepAlive(this);
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The return inside try still runs the finally, so base.Dispose(true) follows
				// DisposeComponents even if that call throws; base.Dispose(false) is reached only
				// when disposing is false.
				try
				{
					this.DisposeComponents();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}

        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
            GC.KeepAlive(this);
        }
    }
}
