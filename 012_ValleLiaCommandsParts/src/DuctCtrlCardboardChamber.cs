/*
 * Edits a cardboard chamber's width, height and depth in three double-valued boxes grouped in one
 * frame, and carries those values to and from two stores. SetComboBoxItem fills each box from a
 * "CardboardChamber." key when OnInitializeCtrl runs. A SettingsProvider holds the values under
 * WidthSize, HeightSize and DepthSize, and the application Parameters hold them under a caller
 * prefix plus Width, Height or Depth. GetPartsItem forwards the values as an array to the base
 * class, and IsValid lists any box that is blank or under 1.
 */
using ValleLia.Databases;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Parts
{
	public class DuctCtrlCardboardChamber : SpotPartsControl, ValleLia.Forms.IMoveFocusByEnterKey
	{
		private System.Windows.Forms.GroupBox groupBoxSetSizeForChamber;

		private ValleLia.Forms.Controls.ValueBox comboBoxWidth;

		private ValleLia.Forms.Controls.ValueBox comboBoxDepth;

		private ValleLia.Forms.Controls.ValueBox comboBoxHeight;

		/// <summary>
		/// Left unassigned by InitializeComponent, so DisposeComponents guards against it being
		/// null.
		/// </summary>
		private global::System.ComponentModel.Container components;

		public DuctCtrlCardboardChamber()
		{
			bool constructed = false;
			try
			{
				this.InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				constructed = true;
			}
			finally
			{
				// constructed is set only after both setup steps finish, so false here means one of
				// them threw.
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			global::System.ComponentModel.Container container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds the three boxes inside the group box, applies resource-based layout and double
		/// input to each, then adds the group to this control. Layout stays suspended throughout.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCardboardChamber));
			this.groupBoxSetSizeForChamber = new System.Windows.Forms.GroupBox();
			this.comboBoxWidth = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxDepth = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxHeight = new ValleLia.Forms.Controls.ValueBox();
			this.groupBoxSetSizeForChamber.SuspendLayout();
			base.SuspendLayout();
			System.Windows.Forms.GroupBox groupBoxSetSizeForChamber = this.groupBoxSetSizeForChamber;
			var properties = groupBoxSetSizeForChamber.Controls;
			ValleLia.Forms.Controls.ValueBox comboBoxWidth = this.comboBoxWidth;
			properties.Add(comboBoxWidth);
			var properties2 = groupBoxSetSizeForChamber.Controls;
			ValleLia.Forms.Controls.ValueBox comboBoxDepth = this.comboBoxDepth;
			properties2.Add(comboBoxDepth);
			var properties3 = groupBoxSetSizeForChamber.Controls;
			ValleLia.Forms.Controls.ValueBox comboBoxHeight = this.comboBoxHeight;
			properties3.Add(comboBoxHeight);
			resources.ApplyResources(groupBoxSetSizeForChamber, "groupBoxSetSizeForChamber");
			this.groupBoxSetSizeForChamber.Name = "groupBoxSetSizeForChamber";
			this.groupBoxSetSizeForChamber.TabStop = false;
			resources.ApplyResources(this.comboBoxWidth, "comboBoxWidth");
			this.comboBoxWidth.Name = "comboBoxWidth";
			this.comboBoxWidth.Style = ValleLia.Forms.Controls.ValueBoxStyle.Double;
			this.comboBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.DoubleType;
			resources.ApplyResources(this.comboBoxDepth, "comboBoxDepth");
			this.comboBoxDepth.Name = "comboBoxDepth";
			this.comboBoxDepth.Style = ValleLia.Forms.Controls.ValueBoxStyle.Double;
			this.comboBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.DoubleType;
			resources.ApplyResources(this.comboBoxHeight, "comboBoxHeight");
			this.comboBoxHeight.Name = "comboBoxHeight";
			this.comboBoxHeight.Style = ValleLia.Forms.Controls.ValueBoxStyle.Double;
			this.comboBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.DoubleType;
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			groupBoxSetSizeForChamber = this.groupBoxSetSizeForChamber;
			System.Windows.Forms.Control component = groupBoxSetSizeForChamber;
			var controls = base.Controls;
			controls.Add(component);
			base.Name = "DuctCtrlCardboardChamber";
			this.groupBoxSetSizeForChamber.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Order is width, height, depth. Because the exception is swallowed, a failure stops
		/// filling the remaining boxes without breaking the control.
		/// </summary>
		public override void OnInitializeCtrl()
		{
			try
			{
				SpotPartsControl.SetComboBoxItem(this.comboBoxWidth, "CardboardChamber.Width");
				SpotPartsControl.SetComboBoxItem(this.comboBoxHeight, "CardboardChamber.Height");
				SpotPartsControl.SetComboBoxItem(this.comboBoxDepth, "CardboardChamber.Depth");
			}
			catch (System.Exception)
			{
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns a new provider on every call. The key strings must match the ones
		/// SetSpotPartsParameters reads.
		/// </summary>
		public override SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider @params = new SettingsProvider();
			string settingsKey = "WidthSize";
			@params.set_Double(settingsKey, this.comboBoxWidth.ValueDouble);
			settingsKey = "HeightSize";
			@params.set_Double(settingsKey, this.comboBoxHeight.ValueDouble);
			settingsKey = "DepthSize";
			@params.set_Double(settingsKey, this.comboBoxDepth.ValueDouble);
			GC.KeepAlive(this);
			return @params;
		}

		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			string settingsKey = "WidthSize";
			// Passing the current value as the default leaves a box unchanged when params lacks
			// its key.
			this.comboBoxWidth.ValueDouble = @params.GetDouble(settingsKey, this.comboBoxWidth.ValueDouble);
			settingsKey = "HeightSize";
			this.comboBoxHeight.ValueDouble = @params.GetDouble(settingsKey, this.comboBoxHeight.ValueDouble);
			settingsKey = "DepthSize";
			this.comboBoxDepth.ValueDouble = @params.GetDouble(settingsKey, this.comboBoxDepth.ValueDouble);
			GC.KeepAlive(this);
		}

		public override PartsItem GetPartsItem()
		{
			global::System.Collections.Generic.List<double> list = new global::System.Collections.Generic.List<double>();
			list.Add(this.comboBoxWidth.ValueDouble);
			list.Add(this.comboBoxHeight.ValueDouble);
			list.Add(this.comboBoxDepth.ValueDouble);
			// Slot order in the array is width, height, depth. For example, 500, 400 and 250
			// become [500, 400, 250].
			PartsItem partsItem = this.GetPartsItem(list.ToArray());
			GC.KeepAlive(this);
			return partsItem;
		}

		public override bool IsChangeSize()
		{
			return false;
		}

		public override void AcquireParameters(string prmKey)
		{
			string text;
			ValleLia.Forms.Controls.ValueBox valueBox;
			string heightKey;
			ValleLia.Forms.Controls.ValueBox valueBox2;
			string widthKey;
			ValleLia.Forms.Controls.ValueBox valueBox3 = this.comboBoxWidth;
			widthKey = "Width";
			// Reads prmKey plus "Width", so prefix "Ch." gives "Ch.Width". An absent key keeps the
			// box as it is.
			this.comboBoxWidth.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + widthKey, valueBox3.ValueDouble);
			valueBox2 = this.comboBoxHeight;
			heightKey = "Height";
			this.comboBoxHeight.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + heightKey, valueBox2.ValueDouble);
			valueBox = this.comboBoxDepth;
			text = "Depth";
			this.comboBoxDepth.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + text, valueBox.ValueDouble);
			GC.KeepAlive(this);
		}

		public override void UpdateParameters(string prmKey)
		{
			string text;
			ValleLia.Forms.Controls.ValueBox valueBox;
			string widthKey;
			ValleLia.Forms.Controls.ValueBox valueBox2;
			string heightKey;
			ValleLia.Forms.Controls.ValueBox valueBox3 = this.comboBoxHeight;
			heightKey = "Height";
			// Stores under the same prmKey-plus-dimension keys that AcquireParameters uses, so a
			// later AcquireParameters with the same prefix restores these values.
			ValleLia.Application.Parameters.set_Double(prmKey + heightKey, valueBox3.ValueDouble);
			valueBox2 = this.comboBoxWidth;
			widthKey = "Width";
			ValleLia.Application.Parameters.set_Double(prmKey + widthKey, valueBox2.ValueDouble);
			valueBox = this.comboBoxDepth;
			text = "Depth";
			ValleLia.Application.Parameters.set_Double(prmKey + text, valueBox.ValueDouble);
			GC.KeepAlive(this);
		}

		public override StringCollection IsValid()
		{
			StringCollection stringCollection = new StringCollection();
			// Blank text or a value below 1.0 adds that box's label, so 0.9 is rejected and 1.0 is
			// accepted. No labels means the input is valid.
			if (string.IsNullOrEmpty(this.comboBoxHeight.Text) || this.comboBoxHeight.ValueDouble < 1.0)
			{
				global::System.Collections.ObjectModel.Collection<string> collection = stringCollection;
				collection.Add("W(幅)");
			}
			if (string.IsNullOrEmpty(this.comboBoxWidth.Text) || this.comboBoxWidth.ValueDouble < 1.0)
			{
				global::System.Collections.ObjectModel.Collection<string> collection2 = stringCollection;
				collection2.Add("L(長さ)");
			}
			if (string.IsNullOrEmpty(this.comboBoxDepth.Text) || this.comboBoxDepth.ValueDouble < 1.0)
			{
				global::System.Collections.ObjectModel.Collection<string> collection3 = stringCollection;
				collection3.Add("H(厚み)");
			}
			GC.KeepAlive(this);
			return stringCollection;
		}

		/// <summary>
		/// Enter moves focus width, height, depth, and each box is registered with the same second
		/// argument, 0.
		/// </summary>
		public virtual void MoveFocusByEnterKey(global::ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.comboBoxWidth, 0);
			list.Add(this.comboBoxHeight, 0);
			list.Add(this.comboBoxDepth, 0);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The base Dispose(true) is reached through finally even if disposing components throws.
		/// The non-disposing path just calls the base.
		/// </summary>
		[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}
