/*
 * A WinForms panel for choosing the systematic name, sub code and starting number for numbering
 * spiral duct parts, proposing values from a shared YSystematics collection. Editing the name runs
 * UpdateNumber, which picks a sub code for that name and then either continues that entry's
 * numbering or opens a new sub code. Editing the sub code runs SystematicSubCodeChanged, which
 * sets the number from the matching entry or to 1. The name and three check box settings are read
 * from and written to Parameters under fixed keys. The list-up button edits a clone of the
 * collection in a dialog and raises UpdateSystematics with the result.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Drawing
{
	public class YFabricateNumberingSpiralDuctSettingPanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// Signature for the UpdateSystematics event, which carries the collection edited in the
		/// list-up dialog.
		/// </summary>
		public delegate void UpdateSystematicsEventHandler(YSystematics sms);

		private ValueBox valueBoxNumber;

		private FlatButton buttonListUp;
		private FlatButton buttonPlus;

		private CheckBox checkBoxOverWrite;

		private CheckBox checkBoxSelectDividePoint;

		private CheckBox checkBoxOverlap;
		private Label line;
		private ValueBox valueBoxSubCode;
		private ValueBox valueBoxSystematicName;
		private FlatButton buttonMinus;
		private FlatButton buttonSubCodeMinus;
		private FlatButton buttonSubCodePlus;
		private FlatButton buttonNumberMinus;
		private FlatButton buttonNumberPlus;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Backing delegate for UpdateSystematics; the Synchronized accessors lock on the instance
		/// while combining or removing handlers.
		/// </summary>
		private YFabricateNumberingSpiralDuctSettingPanel.UpdateSystematicsEventHandler updateSystematicsHandler;

		/// <summary>
		/// Assigned by the constructor and SetSystematics; SetComboBox tolerates null here, but
		/// UpdateNumber, SystematicSubCodeChanged and ButtonListUp_Click dereference it directly.
		/// </summary>
		private YSystematics systematics = null;

		/// <summary>
		/// Name and sub code pair for which SystematicSubCodeChanged last set the number; when the
		/// pair is unchanged it returns early, so a number the user has typed is kept.
		/// </summary>
		private string systematicNameBackup;
		private string systematicSubCodeBackup;

		public event YFabricateNumberingSpiralDuctSettingPanel.UpdateSystematicsEventHandler UpdateSystematics
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.updateSystematicsHandler = (YFabricateNumberingSpiralDuctSettingPanel.UpdateSystematicsEventHandler)Delegate.Combine(this.updateSystematicsHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.updateSystematicsHandler = (YFabricateNumberingSpiralDuctSettingPanel.UpdateSystematicsEventHandler)Delegate.Remove(this.updateSystematicsHandler, value);
			}
		}

		/// <summary>
		/// Copies the delegate to a local first, so a handler removed between the null check and
		/// the call cannot cause a null invocation.
		/// </summary>
		protected void raise_UpdateSystematics(YSystematics sms)
		{
			YFabricateNumberingSpiralDuctSettingPanel.UpdateSystematicsEventHandler handler = this.updateSystematicsHandler;
			if (handler != null)
			{
				handler(sms);
			}
		}

		public string SystematicName
		{
			get
			{
				string value = this.valueBoxSystematicName.Value;
				return value;
			}
			set
			{
				this.valueBoxSystematicName.Value = value;
			}
		}

		public string SystematicSubCode
		{
			get
			{
				string value = this.valueBoxSubCode.Value;
				return value;
			}
			set
			{
				this.valueBoxSubCode.Value = value;
			}
		}

		public short SystematicNumber
		{
			get
			{
				// Parses the box text with StringConvert.ToInt16; the setter writes plain decimal
				// text back.
				short result = StringConvert.ToInt16(this.valueBoxNumber.Value);
				return result;
			}
			set
			{
				this.valueBoxNumber.Value = value.ToString();
			}
		}
		public bool OverWrite
		{
			get
			{
				bool @checked = this.checkBoxOverWrite.Checked;
				return @checked;
			}
			set
			{
				this.checkBoxOverWrite.Checked = value;
			}
		}
		public bool Overlap
		{
			get
			{
				bool @checked = this.checkBoxOverlap.Checked;
				return @checked;
			}
			set
			{
				this.checkBoxOverlap.Checked = value;
			}
		}

		public bool SelectDividePoint
		{
			get
			{
				bool @checked = this.checkBoxSelectDividePoint.Checked;
				return @checked;
			}
			set
			{
				this.checkBoxSelectDividePoint.Checked = value;
			}
		}

		public bool SelectDividePointEnabled
		{
			get
			{
				bool enabled = this.checkBoxSelectDividePoint.Enabled;
				return enabled;
			}
			set
			{
				this.checkBoxSelectDividePoint.Enabled = value;
			}
		}

		public YSystematics SystematicsData
		{
			get
			{
				return this.systematics;
			}
		}

		/// <summary>
		/// If any step throws, the finally block disposes the half-built control before the
		/// exception propagates; SetComboBox fills the name list from the given collection.
		/// </summary>
		public YFabricateNumberingSpiralDuctSettingPanel(YSystematics systematics)
		{
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				base.Text = "作図設定";
				this.systematics = systematics;
				this.SetComboBox();
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Designer layout: sizes and texts come from the resource file, the number box is an
		/// integer box with a minimum of 1, and the name, sub code and number boxes are wired to
		/// the handlers below.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(YFabricateNumberingSpiralDuctSettingPanel));
			this.valueBoxNumber = new ValueBox();
			this.buttonListUp = new FlatButton();
			this.buttonPlus = new FlatButton();
			this.checkBoxOverWrite = new CheckBox();
			this.checkBoxSelectDividePoint = new CheckBox();
			this.checkBoxOverlap = new CheckBox();
			this.line = new Label();
			this.valueBoxSubCode = new ValueBox();
			this.valueBoxSystematicName = new ValueBox();
			this.buttonMinus = new FlatButton();
			this.buttonSubCodeMinus = new FlatButton();
			this.buttonSubCodePlus = new FlatButton();
			this.buttonNumberMinus = new FlatButton();
			this.buttonNumberPlus = new FlatButton();
			this.SuspendLayout();
			// 
			// valueBoxNumber
			// 
			resources.ApplyResources(this.valueBoxNumber, "valueBoxNumber");
			this.valueBoxNumber.Name = "valueBoxNumber";
			this.valueBoxNumber.UpDownMinimum = 1;
			this.valueBoxNumber.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			this.valueBoxNumber.ValueEditEnd += new EventHandler(this.ValueBoxNumber_ValueEditEnd);
			// 
			// buttonListUp
			// 
			resources.ApplyResources(this.buttonListUp, "buttonListUp");
			this.buttonListUp.FlatStyle = false;
			this.buttonListUp.Name = "buttonListUp";
			this.buttonListUp.TextHorizontalAlignment = FlatButton.TextAlignment.Right;
			this.buttonListUp.ButtonClick += new EventHandler(this.ButtonListUp_Click);
			// 
			// buttonPlus
			// 
			resources.ApplyResources(this.buttonPlus, "buttonPlus");
			this.buttonPlus.FlatStyle = false;
			this.buttonPlus.Name = "buttonPlus";
			this.buttonPlus.ButtonClick += new EventHandler(this.ButtonPlus_Click);
			// 
			// checkBoxOverWrite
			// 
			resources.ApplyResources(this.checkBoxOverWrite, "checkBoxOverWrite");
			this.checkBoxOverWrite.Name = "checkBoxOverWrite";
			// 
			// checkBoxSelectDividePoint
			// 
			resources.ApplyResources(this.checkBoxSelectDividePoint, "checkBoxSelectDividePoint");
			this.checkBoxSelectDividePoint.Name = "checkBoxSelectDividePoint";
			// 
			// checkBoxOverlap
			// 
			resources.ApplyResources(this.checkBoxOverlap, "checkBoxOverlap");
			this.checkBoxOverlap.Name = "checkBoxOverlap";
			// 
			// line
			// 
			resources.ApplyResources(this.line, "line");
			this.line.BackColor = SystemColors.ControlText;
			this.line.Name = "line";
			// 
			// valueBoxSubCode
			// 
			resources.ApplyResources(this.valueBoxSubCode, "valueBoxSubCode");
			this.valueBoxSubCode.Name = "valueBoxSubCode";
			this.valueBoxSubCode.ValueChanged += new EventHandler(this.ValueBoxSubCode_ValueChanged);
			// 
			// valueBoxSystematicName
			// 
			resources.ApplyResources(this.valueBoxSystematicName, "valueBoxSystematicName");
			this.valueBoxSystematicName.Name = "valueBoxSystematicName";
			this.valueBoxSystematicName.Style = ValueBoxStyle.DropDown;
			this.valueBoxSystematicName.ValueChanged += new EventHandler(this.ValueBoxSystematicName_ValueChanged);
			// 
			// buttonMinus
			// 
			resources.ApplyResources(this.buttonMinus, "buttonMinus");
			this.buttonMinus.FlatStyle = false;
			this.buttonMinus.Name = "buttonMinus";
			this.buttonMinus.ButtonClick += new EventHandler(this.ButtonMinus_Click);
			// 
			// buttonSubCodeMinus
			// 
			resources.ApplyResources(this.buttonSubCodeMinus, "buttonSubCodeMinus");
			this.buttonSubCodeMinus.FlatStyle = false;
			this.buttonSubCodeMinus.Name = "buttonSubCodeMinus";
			this.buttonSubCodeMinus.ButtonClick += new EventHandler(this.ButtonSubCodeMinus_Click);
			// 
			// buttonSubCodePlus
			// 
			resources.ApplyResources(this.buttonSubCodePlus, "buttonSubCodePlus");
			this.buttonSubCodePlus.FlatStyle = false;
			this.buttonSubCodePlus.Name = "buttonSubCodePlus";
			this.buttonSubCodePlus.ButtonClick += new EventHandler(this.ButtonSubCodePlus_Click);
			// 
			// buttonNumberMinus
			// 
			resources.ApplyResources(this.buttonNumberMinus, "buttonNumberMinus");
			this.buttonNumberMinus.FlatStyle = false;
			this.buttonNumberMinus.Name = "buttonNumberMinus";
			this.buttonNumberMinus.ButtonClick += new EventHandler(this.ButtonNumberMinus_Click);
			// 
			// buttonNumberPlus
			// 
			resources.ApplyResources(this.buttonNumberPlus, "buttonNumberPlus");
			this.buttonNumberPlus.FlatStyle = false;
			this.buttonNumberPlus.Name = "buttonNumberPlus";
			this.buttonNumberPlus.ButtonClick += new EventHandler(this.ButtonNumberPlus_Click);
			// 
			// YFabricateNumberingSpiralDuctSettingPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonNumberMinus);
			this.Controls.Add(this.buttonNumberPlus);
			this.Controls.Add(this.buttonSubCodeMinus);
			this.Controls.Add(this.buttonSubCodePlus);
			this.Controls.Add(this.buttonMinus);
			this.Controls.Add(this.valueBoxSystematicName);
			this.Controls.Add(this.valueBoxSubCode);
			this.Controls.Add(this.line);
			this.Controls.Add(this.checkBoxSelectDividePoint);
			this.Controls.Add(this.checkBoxOverWrite);
			this.Controls.Add(this.buttonPlus);
			this.Controls.Add(this.buttonListUp);
			this.Controls.Add(this.checkBoxOverlap);
			this.Controls.Add(this.valueBoxNumber);
			this.Name = "YFabricateNumberingSpiralDuctSettingPanel";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Loads the name (default "A") and the three check boxes (default false); the sub code and
		/// number are not stored and are derived from the collection.
		/// </summary>
		public virtual void AcquireParameters()
		{
			string text = "A";
			string key = "CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.SystematicName";
			this.SystematicName = Parameters.GetString(key, text);
			text = "CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.Overlap";
			this.Overlap = Parameters.GetBoolean(text, false);
			text = "CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.OverWrite";
			this.OverWrite = Parameters.GetBoolean(text, false);
			text = "CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.SelectDividePoint";
			this.SelectDividePoint = Parameters.GetBoolean(text, false);
		}

		/// <summary>
		/// Writes back the same four keys that AcquireParameters reads.
		/// </summary>
		public virtual void UpdateParameters()
		{
			string text = "CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.SystematicName";
			Parameters.set_String(text, this.SystematicName);
			text = "CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.Overlap";
			Parameters.set_Boolean(text, this.Overlap);
			text = "CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.OverWrite";
			Parameters.set_Boolean(text, this.OverWrite);
			text = "CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.SelectDividePoint";
			Parameters.set_Boolean(text, this.SelectDividePoint);
		}

		protected void UpdateNumber()
		{
			// Takes the sub code of the first spiral duct entry with the current name, in
			// dictionary enumeration order; if none matches, the sub code is left as it is.
			foreach (YSystematic ySystematic in this.systematics.SystematicsDic.Values)
			{
				YSystematicForSpiralDuct ySystematicForSpiralDuct = ySystematic as YSystematicForSpiralDuct;
				bool nameMatches;
				if (ySystematicForSpiralDuct != null)
				{
					nameMatches = this.SystematicName == ySystematicForSpiralDuct.Name;
				}
				else
				{
					nameMatches = false;
				}
				if (nameMatches)
				{
					this.SystematicSubCode = ySystematicForSpiralDuct.SubCode;
					break;
				}
			}
			YSystematicForSpiralDuct ySystematicForSpiralDuct2 = null;
			// Looks up the exact name and sub code entry; entries of other types count as not
			// found.
			string key = YSystematics.CreateSystematicsKey(this.SystematicName, this.SystematicSubCode);
			if (this.systematics.SystematicsDic.ContainsKey(key))
			{
				ySystematicForSpiralDuct2 = (this.systematics.SystematicsDic[key] as YSystematicForSpiralDuct);
			}
			if (ySystematicForSpiralDuct2 == null)
			{
				// No entry and no sub code: start a fresh series at sub code "1", number 1.
				if (string.IsNullOrEmpty(this.SystematicSubCode))
				{
					this.valueBoxSubCode.Value = "1";
					this.valueBoxNumber.Value = "1";
					return;
				}
				string systematicSubCode;
				// Steps the sub code down until a stored key is found, then recomputes from the
				// top, or until DecrementSubCode no longer changes the text, which ends at number
				// 1.
				do
				{
					string key2 = YSystematics.CreateSystematicsKey(this.SystematicName, this.SystematicSubCode);
					if (this.systematics.SystematicsDic.ContainsKey(key2))
					{
						this.UpdateNumber();
						return;
					}
					systematicSubCode = this.SystematicSubCode;
					this.DecrementSubCode();
				}
				while (systematicSubCode != this.SystematicSubCode);
				this.valueBoxNumber.Value = "1";
				return;
			}
			// Entry found without a sub code: continue after its highest number, e.g. MaxNo 7
			// gives 8.
			if (string.IsNullOrEmpty(this.SystematicSubCode))
			{
				int nextNo = ySystematicForSpiralDuct2.MaxNo + 1;
				this.valueBoxNumber.Value = nextNo.ToString();
				return;
			}
			// Entry found with a sub code: find the highest sub code under this name using
			// CompareDivideNumber, step past it and restart at 1. For example, with "1" and "2"
			// present the result is sub code "3", number 1.
			string maxSubCode = this.SystematicSubCode;
			foreach (YSystematic ySystematic2 in this.systematics.SystematicsDic.Values)
			{
				YSystematicForSpiralDuct ySystematicForSpiralDuct3 = ySystematic2 as YSystematicForSpiralDuct;
				if (ySystematicForSpiralDuct3 != null && ySystematicForSpiralDuct3.Name.Equals(this.SystematicName) && StringConvert.CompareDivideNumber(maxSubCode, ySystematicForSpiralDuct3.SubCode) < 0)
				{
					maxSubCode = ySystematicForSpiralDuct3.SubCode;
				}
			}
			this.valueBoxSubCode.Value = maxSubCode;
			this.IncrementSubCode();
			this.valueBoxNumber.Value = "1";
		}

		/// <summary>
		/// Counts the sub code up with GetCountupText and undoes the change if the text splits into
		/// a different number of segments. When the text ends up unchanged, "1" is appended
		/// instead.
		/// </summary>
		public void IncrementSubCode()
		{
			string value = this.valueBoxSubCode.Value;
			List<object> list = StringConvert.DivideString(value);
			this.valueBoxSubCode.Value = StringConvert.GetCountupText(this.valueBoxSubCode.Value);
			List<object> newSegments = StringConvert.DivideString(this.valueBoxSubCode.Value);
			if (list.Count != newSegments.Count)
			{
				this.valueBoxSubCode.Value = value;
			}
			if (this.valueBoxSubCode.Value == value)
			{
				string text = "1";
				this.valueBoxSubCode.Value += text;
			}
		}

		/// <summary>
		/// Counts the sub code down. A result whose numeric part is 0 or less is undone, so a
		/// trailing number does not go below 1. If the text has no number part, the box takes the
		/// text part from DivideStringNumber. A change in segment count is also undone.
		/// </summary>
		public void DecrementSubCode()
		{
			string value = this.valueBoxSubCode.Value;
			List<object> list = StringConvert.DivideString(value);
			this.valueBoxSubCode.Value = StringConvert.GetCountDownText(this.valueBoxSubCode.Value);
			string text = string.Empty;
			int subCodeNumber = 0;
			if (StringConvert.DivideStringNumber(this.valueBoxSubCode.Value, ref text, ref subCodeNumber))
			{
				if (subCodeNumber <= 0)
				{
					this.valueBoxSubCode.Value = value;
				}
			}
			else
			{
				this.valueBoxSubCode.Value = text;
			}
			List<object> newSegments = StringConvert.DivideString(this.valueBoxSubCode.Value);
			if (list.Count != newSegments.Count)
			{
				this.valueBoxSubCode.Value = value;
			}
		}

		/// <summary>
		/// Steps the number through the ValueBox up/down logic, which is bounded by UpDownMinimum.
		/// </summary>
		public void Increment()
		{
			this.valueBoxNumber.UpButton();
		}

		public void Decrement()
		{
			this.valueBoxNumber.DownButton();
		}

		/// <summary>
		/// Refreshes the name list only; SetSystematics also recomputes the number.
		/// </summary>
		public void SystematicsUpdate()
		{
			this.SetComboBox();
		}

		/// <summary>
		/// Replaces the collection, then rebuilds the name list before UpdateNumber reads it.
		/// </summary>
		public void SetSystematics(YSystematics sms)
		{
			this.systematics = sms;
			this.SetComboBox();
			this.UpdateNumber();
		}

		public void SetComboBox()
		{
			// Saves the typed name, because clearing and refilling the items would otherwise lose
			// it.
			string value = this.valueBoxSystematicName.Value;
			this.valueBoxSystematicName.Items.Clear();
			if (this.systematics != null)
			{
				ValleLia.Tools.StringCollection stringCollection = new ValleLia.Tools.StringCollection();
				// Adds each distinct name once, in dictionary order, using stringCollection to
				// skip repeats.
				foreach (YSystematic ySystematic in this.systematics.SystematicsDic.Values)
				{
					if (!stringCollection.Contains(ySystematic.Name))
					{
						((IList)this.valueBoxSystematicName.Items).Add(ySystematic.Name);
						stringCollection.Add(ySystematic.Name);
					}
				}
				// Restores the saved text and selects the matching item, if one exists.
				this.valueBoxSystematicName.Value = value;
				IList items = (IList)this.valueBoxSystematicName.Items;
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i].ToString() == this.valueBoxSystematicName.Value)
					{
						this.valueBoxSystematicName.SelectedIndex = i;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Acts only when the current name is in the list. It returns early if the pair equals the
		/// backup. If the exact entry exists, the number becomes MaxNo + 1; in every other case it
		/// falls through to 1 and records the backup.
		/// </summary>
		private void SystematicSubCodeChanged()
		{
			string key = YSystematics.CreateSystematicsKey(this.SystematicName, this.SystematicSubCode);
			IList items = (IList)this.valueBoxSystematicName.Items;
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].ToString() == this.valueBoxSystematicName.Value)
				{
					if (this.systematicNameBackup == this.valueBoxSystematicName.Value && this.systematicSubCodeBackup == this.valueBoxSubCode.Value)
					{
						return;
					}
					if (this.systematics.SystematicsDic.ContainsKey(key))
					{
						YSystematicForSpiralDuct ySystematicForSpiralDuct = this.systematics.SystematicsDic[key] as YSystematicForSpiralDuct;
						// The extra NameAndSubCode check requires the stored entry to carry the
						// same key it is filed under.
						if (ySystematicForSpiralDuct != null && ySystematicForSpiralDuct.NameAndSubCode.Equals(key))
						{
							int nextNo = ySystematicForSpiralDuct.MaxNo + 1;
							this.valueBoxNumber.Value = nextNo.ToString();
							this.systematicNameBackup = this.valueBoxSystematicName.Value;
							this.systematicSubCodeBackup = this.valueBoxSubCode.Value;
							return;
						}
					}
					break;
				}
			}
			this.valueBoxNumber.Value = "1";
			this.systematicNameBackup = this.valueBoxSystematicName.Value;
			this.systematicSubCodeBackup = this.valueBoxSubCode.Value;
		}

		private void ValueBoxSystematicName_ValueChanged(object sender, System.EventArgs e)
		{
			this.UpdateNumber();
		}

		private void ValueBoxSubCode_ValueChanged(object sender, System.EventArgs e)
		{
			this.SystematicSubCodeChanged();
		}

		/// <summary>
		/// Clamps a typed number into range. With minimum 1 and maximum 99, typing 150 gives 99 and
		/// typing 0 gives 1. The upper check runs only when minimum &lt; maximum, and the lower
		/// check only when the two differ.
		/// </summary>
		private void ValueBoxNumber_ValueEditEnd(object sender, System.EventArgs e)
		{
			int enteredNumber = StringConvert.ToInt32(this.valueBoxNumber.Value);
			if (this.valueBoxNumber.UpDownMinimum < this.valueBoxNumber.UpDownMaximum && enteredNumber > this.valueBoxNumber.UpDownMaximum)
			{
				int upDownMaximum = this.valueBoxNumber.UpDownMaximum;
				this.valueBoxNumber.Value = upDownMaximum.ToString();
				return;
			}
			if (this.valueBoxNumber.UpDownMinimum != this.valueBoxNumber.UpDownMaximum && enteredNumber < this.valueBoxNumber.UpDownMinimum)
			{
				int upDownMinimum = this.valueBoxNumber.UpDownMinimum;
				this.valueBoxNumber.Value = upDownMinimum.ToString();
			}
		}

		private void ButtonListUp_Click(object sender, System.EventArgs e)
		{
			// The dialog works on a clone, so cancelling leaves this panel's collection untouched.
			// On OK, the edited copy goes to event listeners, and this panel does not store it.
			YFabricateNumberingDialog yFabricateNumberingDialog = new YFabricateNumberingDialog(this.systematics.Clone());
			yFabricateNumberingDialog.SetName(this.valueBoxSystematicName.Value);
			if (ModalDialog.Show(yFabricateNumberingDialog, this) == DialogResult.OK)
			{
				this.raise_UpdateSystematics(yFabricateNumberingDialog.EditedSystematics);
			}
		}

		/// <summary>
		/// Counts the name up with the same rules as IncrementSubCode: a segment-count change is
		/// undone, and unchanged text gets "1" appended.
		/// </summary>
		public void ButtonPlus_Click(object sender, System.EventArgs e)
		{
			string value = this.valueBoxSystematicName.Value;
			List<object> list = StringConvert.DivideString(value);
			this.valueBoxSystematicName.Value = StringConvert.GetCountupText(this.valueBoxSystematicName.Value);
			List<object> newSegments = StringConvert.DivideString(this.valueBoxSystematicName.Value);
			if (list.Count != newSegments.Count)
			{
				this.valueBoxSystematicName.Value = value;
			}
			if (this.valueBoxSystematicName.Value == value)
			{
				string text = "1";
				this.valueBoxSystematicName.Value += text;
			}
		}

		/// <summary>
		/// Counts the name down and undoes any change in segment count; unlike DecrementSubCode,
		/// there is no lower bound on the number.
		/// </summary>
		public void ButtonMinus_Click(object sender, System.EventArgs e)
		{
			string value = this.valueBoxSystematicName.Value;
			List<object> list = StringConvert.DivideString(value);
			this.valueBoxSystematicName.Value = StringConvert.GetCountDownText(this.valueBoxSystematicName.Value);
			List<object> newSegments = StringConvert.DivideString(this.valueBoxSystematicName.Value);
			if (list.Count != newSegments.Count)
			{
				this.valueBoxSystematicName.Value = value;
			}
		}

		public void ButtonSubCodePlus_Click(object sender, System.EventArgs e)
		{
			this.IncrementSubCode();
		}

		public void ButtonSubCodeMinus_Click(object sender, System.EventArgs e)
		{
			this.DecrementSubCode();
		}

		public void ButtonNumberPlus_Click(object sender, System.EventArgs e)
		{
			this.Increment();
		}

		public void ButtonNumberMinus_Click(object sender, System.EventArgs e)
		{
			this.Decrement();
		}

		/// <summary>
		/// Base disposal runs in the finally block even if disposing the components throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && this.components != null)
				{
					this.components.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
