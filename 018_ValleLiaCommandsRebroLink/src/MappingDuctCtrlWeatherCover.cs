/*
 * Implements a Windows Forms panel for picking a weather-cover part from a parts folder and
 * editing its seven fields: a subset code and the W, H, D, L, W2 and H2 dimensions.
 * OnInitializeCtrl fills the list box and seeds the combo-box choices. Each change of list
 * selection runs PartsListBox_SelectedIndexChanged, which copies the chosen part's parametric
 * values into the combo boxes. Get/SetSpotPartsParameters exchange the fields through a
 * SettingsProvider under "Parametric." keys. AcquireParameters and UpdateParameters read and write
 * them in Application.Parameters under a caller-given prefix, and IsValid reports the headings of
 * fields that fail its checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ListBox = System.Windows.Forms.ListBox;

namespace ValleLia.Commands.RebroLink
{
	public class MappingDuctCtrlWeatherCover : MappingPartsControl
	{
		private GroupBox groupBox3;
		private TextBoxWithHeadline partsSubSetCodeTextBox;
		private ComboBoxWithHeadline h2ComboBox;
		private ComboBoxWithHeadline w2ComboBox;
		private ComboBoxWithHeadline lengthComboBox;
		private ComboBoxWithHeadline h1ComboBox;
		private ComboBoxWithHeadline depthComboBox;
		private ComboBoxWithHeadline w1ComboBox;
		private ListBox partsListBox;
		/// <summary>
		/// Starts null; dr disposes it only when it is non-null.
		/// </summary>
		private Container components = null;

		/// <summary>
		/// If InitializeComponent or the font setup throws, the base control is disposed before the
		/// exception is rethrown, so child controls already created are released.
		/// </summary>
		public MappingDuctCtrlWeatherCover()
		{
			try
			{
				this.InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Releases the component container, then keeps this object alive until the call ends;
		/// Dispose(true) calls it.
		/// </summary>
		private void dr()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds the group box and its children, marking every combo box as a Length value, with
		/// layout suspended while resources are applied. It wires the list's SelectedIndexChanged
		/// handler, so later selection changes drive the combo values.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(MappingDuctCtrlWeatherCover));
			this.groupBox3 = new GroupBox();
			this.partsSubSetCodeTextBox = new TextBoxWithHeadline();
			this.h2ComboBox = new ComboBoxWithHeadline();
			this.w2ComboBox = new ComboBoxWithHeadline();
			this.lengthComboBox = new ComboBoxWithHeadline();
			this.h1ComboBox = new ComboBoxWithHeadline();
			this.depthComboBox = new ComboBoxWithHeadline();
			this.w1ComboBox = new ComboBoxWithHeadline();
			this.partsListBox = new ListBox();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			componentResourceManager.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.partsSubSetCodeTextBox);
			this.groupBox3.Controls.Add(this.h2ComboBox);
			this.groupBox3.Controls.Add(this.w2ComboBox);
			this.groupBox3.Controls.Add(this.lengthComboBox);
			this.groupBox3.Controls.Add(this.h1ComboBox);
			this.groupBox3.Controls.Add(this.depthComboBox);
			this.groupBox3.Controls.Add(this.w1ComboBox);
			this.groupBox3.Controls.Add(this.partsListBox);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			componentResourceManager.ApplyResources(this.partsSubSetCodeTextBox, "partsSubSetCodeTextBox");
			this.partsSubSetCodeTextBox.Name = "partsSubSetCodeTextBox";
			componentResourceManager.ApplyResources(this.h2ComboBox, "h2ComboBox");
			this.h2ComboBox.Name = "h2ComboBox";
			this.h2ComboBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Length;
			componentResourceManager.ApplyResources(this.w2ComboBox, "w2ComboBox");
			this.w2ComboBox.Name = "w2ComboBox";
			this.w2ComboBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Length;
			componentResourceManager.ApplyResources(this.lengthComboBox, "lengthComboBox");
			this.lengthComboBox.Name = "lengthComboBox";
			this.lengthComboBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Length;
			componentResourceManager.ApplyResources(this.h1ComboBox, "h1ComboBox");
			this.h1ComboBox.Name = "h1ComboBox";
			this.h1ComboBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Length;
			componentResourceManager.ApplyResources(this.depthComboBox, "depthComboBox");
			this.depthComboBox.Name = "depthComboBox";
			this.depthComboBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Length;
			componentResourceManager.ApplyResources(this.w1ComboBox, "w1ComboBox");
			this.w1ComboBox.Name = "w1ComboBox";
			this.w1ComboBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Length;
			componentResourceManager.ApplyResources(this.partsListBox, "partsListBox");
			this.partsListBox.FormattingEnabled = true;
			this.partsListBox.Name = "partsListBox";
			this.partsListBox.SelectedIndexChanged += this.PartsListBox_SelectedIndexChanged;
			
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox3);
			this.Name = "MappingDuctCtrlWeatherCover";
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Clearing first stops repeated calls from duplicating entries, and IDs whose item lookup
		/// returns null are skipped. Selecting index 0 fires the selection handler, which loads the
		/// first part's dimensions. Any exception is swallowed, so a failure can leave the list
		/// partly filled and the combo seeding skipped.
		/// </summary>
		public override void OnInitializeCtrl()
		{
			try
			{
				this.partsListBox.Items.Clear();
				PartsFolder partsFolder = this.GetPartsFolder();
				if (null != partsFolder)
				{
					List<string>.Enumerator enumerator = partsFolder.ItemIDs.GetEnumerator();
					
					while (enumerator.MoveNext())
					{
						string current = enumerator.Current;
						PartsItem partsItem = partsFolder.GetPartsItem(current);
						if (null != partsItem)
						{
							this.partsListBox.Items.Add(partsItem);
						}
					}
					if (this.partsListBox.Items.Count > 0)
					{
						this.partsListBox.SelectedIndex = 0;
					}
				}
				// W1, H1, D, W2 and H2 share the "WeatherCover.WH" choice list, while only L uses
				// "WeatherCover.Length".
				this.SetComboBoxItem(this.w1ComboBox, "WeatherCover.WH");
				this.SetComboBoxItem(this.h1ComboBox, "WeatherCover.WH");
				this.SetComboBoxItem(this.depthComboBox, "WeatherCover.WH");
				this.SetComboBoxItem(this.lengthComboBox, "WeatherCover.Length");
				this.SetComboBoxItem(this.w2ComboBox, "WeatherCover.WH");
				this.SetComboBoxItem(this.h2ComboBox, "WeatherCover.WH");
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Stores the raw Text of each box rather than the parsed ValueDouble, so text is passed on
		/// exactly as typed.
		/// </summary>
		public override SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider settingsProvider = new SettingsProvider();
			string @string = "Parametric.略号";
			settingsProvider.set_String(@string, this.partsSubSetCodeTextBox.Text);
			@string = "Parametric.W(幅)";
			settingsProvider.set_String(@string, this.w1ComboBox.Text);
			@string = "Parametric.H(高さ)";
			settingsProvider.set_String(@string, this.h1ComboBox.Text);
			@string = "Parametric.D(厚み)";
			settingsProvider.set_String(@string, this.depthComboBox.Text);
			@string = "Parametric.L(カット部の高さ)";
			settingsProvider.set_String(@string, this.lengthComboBox.Text);
			@string = "Parametric.W2(外枠の幅)";
			settingsProvider.set_String(@string, this.w2ComboBox.Text);
			@string = "Parametric.H2(外枠の高さ)";
			settingsProvider.set_String(@string, this.h2ComboBox.Text);
			GC.KeepAlive(this);
			return settingsProvider;
		}

		/// <summary>
		/// Each read passes the box's current value as the fallback, so a key absent from params
		/// leaves that field as it was. Dimensions go in through ValueDouble, unlike
		/// GetSpotPartsParameters, which reads Text.
		/// </summary>
		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			string @string = "Parametric.略号";
			this.partsSubSetCodeTextBox.Text = @params.GetString(@string, this.partsSubSetCodeTextBox.Text);
			@string = "Parametric.W(幅)";
			this.w1ComboBox.ValueDouble = @params.GetDouble(@string, this.w1ComboBox.ValueDouble);
			@string = "Parametric.H(高さ)";
			this.h1ComboBox.ValueDouble = @params.GetDouble(@string, this.h1ComboBox.ValueDouble);
			@string = "Parametric.D(厚み)";
			this.depthComboBox.ValueDouble = @params.GetDouble(@string, this.depthComboBox.ValueDouble);
			@string = "Parametric.L(カット部の高さ)";
			this.lengthComboBox.ValueDouble = @params.GetDouble(@string, this.lengthComboBox.ValueDouble);
			@string = "Parametric.W2(外枠の幅)";
			this.w2ComboBox.ValueDouble = @params.GetDouble(@string, this.w2ComboBox.ValueDouble);
			@string = "Parametric.H2(外枠の高さ)";
			this.h2ComboBox.ValueDouble = @params.GetDouble(@string, this.h2ComboBox.ValueDouble);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the first selected entry, or null when nothing is selected or the entry is not a
		/// PartsItem.
		/// </summary>
		public override PartsItem GetPartsItem()
		{
			PartsItem result = null;
			if (this.partsListBox.SelectedItems.Count > 0)
			{
				result = (this.partsListBox.SelectedItems[0] as PartsItem);
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// partsItem itself must not be null, because it is dereferenced at once. Returns false
		/// when its PartsID is null or no list entry matches by IsEqual. Setting SelectedIndex on a
		/// match fires the selection handler, which refreshes the combo boxes.
		/// </summary>
		public override bool SetPartsItem(PartsItem partsItem)
		{
			PartsID partsID = partsItem.PartsID;
			if (partsID != null)
			{
				for (int index = 0; index < this.partsListBox.Items.Count; index++)
				{
					// The cast relies on every list entry being a PartsItem, which holds while the
					// list is only filled by OnInitializeCtrl.
					if (partsID.IsEqual((this.partsListBox.Items[index] as PartsItem).PartsID))
					{
						this.partsListBox.SelectedIndex = index;
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Order matters: restoring the list index first fires the selection handler, which loads
		/// the part's own dimensions, and the stored values read afterwards then override them.
		/// Keys are prefix plus suffix, so prefix "P." reads "P.list" and "P.ComboBoxW2".
		/// </summary>
		public override void AcquireParameters(string prmKey)
		{
			int index = Application.Parameters.GetInt32(prmKey + "list", 0);
			// A stored index out of range, such as -1 or 5 with three entries, leaves the current
			// selection unchanged.
			if (0 <= index && index < this.partsListBox.Items.Count)
			{
				this.partsListBox.SelectedIndex = index;
			}
			PartsItem partsItem = this.GetPartsItem();
			// With no stored code, the default comes from the selected part's own property, or
			// the box keeps its current text when no part is selected.
			this.partsSubSetCodeTextBox.Text = Application.Parameters.GetString(prmKey + "SubSetCode", (null != partsItem) ? partsItem.GetPropertyValue("略号") : this.partsSubSetCodeTextBox.Text);
			this.w2ComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "ComboBoxW2", this.w2ComboBox.ValueDouble);
			this.h2ComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "ComboBoxH2", this.h2ComboBox.ValueDouble);
			this.w1ComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "ComboBoxW1", this.w1ComboBox.ValueDouble);
			this.h1ComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "ComboBoxH1", this.h1ComboBox.ValueDouble);
			this.depthComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "ComboBoxDepth", this.depthComboBox.ValueDouble);
			this.lengthComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "ComboBoxLength", this.lengthComboBox.ValueDouble);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes the same keys AcquireParameters reads. With nothing selected, -1 is stored, which
		/// the range check in AcquireParameters then ignores.
		/// </summary>
		public override void UpdateParameters(string prmKey)
		{
			Application.Parameters.set_Int32(prmKey + "list", this.partsListBox.SelectedIndex);
			Application.Parameters.set_String(prmKey + "SubSetCode", this.partsSubSetCodeTextBox.Text);
			Application.Parameters.set_Double(prmKey + "ComboBoxW2", this.w2ComboBox.ValueDouble);
			Application.Parameters.set_Double(prmKey + "ComboBoxH2", this.h2ComboBox.ValueDouble);
			Application.Parameters.set_Double(prmKey + "ComboBoxW1", this.w1ComboBox.ValueDouble);
			Application.Parameters.set_Double(prmKey + "ComboBoxH1", this.h1ComboBox.ValueDouble);
			Application.Parameters.set_Double(prmKey + "ComboBoxDepth", this.depthComboBox.ValueDouble);
			Application.Parameters.set_Double(prmKey + "ComboBoxLength", this.lengthComboBox.ValueDouble);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// An empty collection means every field passed. W1, H1 and D must be non-empty and
		/// positive.
		/// </summary>
		public override StringCollection IsValid()
		{
			StringCollection stringCollection = new StringCollection();
			if (string.IsNullOrEmpty(this.w1ComboBox.Text) || this.w1ComboBox.ValueDouble <= 0.0)
			{
				stringCollection.Add("W(幅)");
			}
			if (string.IsNullOrEmpty(this.h1ComboBox.Text) || this.h1ComboBox.ValueDouble <= 0.0)
			{
				stringCollection.Add("H(高さ)");
			}
			if (string.IsNullOrEmpty(this.depthComboBox.Text) || this.depthComboBox.ValueDouble <= 0.0)
			{
				stringCollection.Add("D(厚み)");
			}
			// L only has to be non-empty; zero or negative values pass.
			if (string.IsNullOrEmpty(this.lengthComboBox.Text))
			{
				stringCollection.Add("L(カット部の高さ)");
			}
			// The outer width may not be smaller than the inner one: W1 = 300 with W2 = 250 is
			// flagged, while W2 = 300 passes. H2 against H1 follows the same rule.
			if ((string.IsNullOrEmpty(this.w2ComboBox.Text) || this.w2ComboBox.ValueDouble <= 0.0 || this.w2ComboBox.ValueDouble < this.w1ComboBox.ValueDouble))
			{
				stringCollection.Add("W2(外枠の幅)");
			}
			if ((string.IsNullOrEmpty(this.h2ComboBox.Text) || this.h2ComboBox.ValueDouble <= 0.0 || this.h2ComboBox.ValueDouble < this.h1ComboBox.ValueDouble))
			{
				stringCollection.Add("H2(外枠の高さ)");
			}
			GC.KeepAlive(this);
			return stringCollection;
		}

		/// <summary>
		/// Registers the Enter-key focus order as subset code, W, H, D, L, W2, H2, all in group 0.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.partsSubSetCodeTextBox, 0);
			list.Add(this.w1ComboBox, 0);
			list.Add(this.h1ComboBox, 0);
			list.Add(this.depthComboBox, 0);
			list.Add(this.lengthComboBox, 0);
			list.Add(this.w2ComboBox, 0);
			list.Add(this.h2ComboBox, 0);
			GC.KeepAlive(this);
		}

		private void PartsListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index -1, for example after the list is cleared, leaves every box untouched.
			if (this.partsListBox.SelectedIndex == -1)
			{
				GC.KeepAlive(this);
				return;
			}
			if (this.partsListBox.SelectedItems.Count > 0)
			{
				PartsDatas partsDatas = null;
				PartsDatas parameterValues = null;
				PartsItem partsItem = this.partsListBox.SelectedItems[0] as PartsItem;
				if (null != partsItem && null != partsItem.ParentFolder)
				{
					parameterValues = partsItem.ParametricValues;
					partsDatas = partsItem.ParentFolder.ParametricDatas;
				}
				string @string = null;
				string value = null;
				string text = "PartsTranslate";
				// The "PartsTranslate" list for the selected language turns fixed parameter names
				// into keys. If it is missing, no box is changed.
				ValueList valueList = Application.get_ValueLists(this.SelectedLanguage)[text];
				if (valueList == null)
				{
					GC.KeepAlive(this);
				}
				else
				{
					string width2Key = valueList.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Width2");
					if (null != partsDatas && partsDatas.TryGetValue(width2Key, ref @string) && null != parameterValues && parameterValues.TryGetValue(@string, ref value))
					{
						this.w2ComboBox.ValueDouble = StringConvert.ToDouble(value);
					}
					string height2Key = valueList.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Height2");
					if (null != partsDatas && partsDatas.TryGetValue(height2Key, ref @string) && null != parameterValues && parameterValues.TryGetValue(@string, ref value))
					{
						this.h2ComboBox.ValueDouble = StringConvert.ToDouble(value);
					}
					string widthKey = valueList.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Width");
					if (null != partsDatas && partsDatas.TryGetValue(widthKey, ref @string) && null != parameterValues && parameterValues.TryGetValue(@string, ref value))
					{
						this.w1ComboBox.ValueDouble = StringConvert.ToDouble(value);
					}
					string heightKey = valueList.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Height");
					if (null != partsDatas && partsDatas.TryGetValue(heightKey, ref @string) && null != parameterValues && parameterValues.TryGetValue(@string, ref value))
					{
						this.h1ComboBox.ValueDouble = StringConvert.ToDouble(value);
					}
					string depthKey = valueList.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Depth");
					if (null != partsDatas && partsDatas.TryGetValue(depthKey, ref @string) && null != parameterValues && parameterValues.TryGetValue(@string, ref value))
					{
						this.depthComboBox.ValueDouble = StringConvert.ToDouble(value);
					}
					string lengthKey = valueList.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Length");
					if (null != partsDatas && partsDatas.TryGetValue(lengthKey, ref @string) && null != parameterValues && parameterValues.TryGetValue(@string, ref value))
					{
						this.lengthComboBox.ValueDouble = StringConvert.ToDouble(value);
					}
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// With disposing true, dr runs inside try so that base.Dispose(true) in finally still runs
		/// if dr throws. The false path, as from a finalizer, skips the component container.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.dr();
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
	}
}
