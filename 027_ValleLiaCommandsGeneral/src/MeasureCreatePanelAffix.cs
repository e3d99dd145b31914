/*
 * Edits an optional prefix and suffix for measure text, each a check box that enables a
 * history-backed value box. Two instances can be linked: InitContextPanel, called on a panel
 * hosted in a context form, binds it to a ribbon panel, after which edits in the context panel are
 * pushed to the ribbon panel, ReflectContext pushes the ribbon panel's values back, and closing
 * the context form drops the ribbon panel's link. Settings and history live in application
 * parameters under keys built from PrevValueKeyPrefix, which a context panel borrows from its
 * ribbon panel; with no prefix, nothing is loaded, saved or listed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;

using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// Panel for the prefix and suffix of measure text.
	/// </summary>
	public class MeasureCreatePanelAffix : System.Windows.Forms.UserControl,ICommandChildPanel
	{
		private ValleLia.Forms.Controls.ValueBox valueBoxPrefix;
		private ValleLia.Forms.Controls.ValueBox valueBoxSuffix;
		private ValleLia.Forms.Controls.CheckBox checkBoxPrefix;
		private ValleLia.Forms.Controls.CheckBox checkBoxSuffix;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Raised after any check box or value box change handler runs, so the owner can react to
		/// edits.
		/// </summary>
		public event System.EventHandler ValueChanged;
		/// <summary>
		/// Own key prefix; ignored while contextRibbon is set.
		/// </summary>
		private string prevValueKeyPrefix = null;
		/// <summary>
		/// Ribbon panel this instance mirrors its edits into; set only on a context panel, by
		/// InitContextPanel.
		/// </summary>
		private MeasureCreatePanelAffix contextRibbon = null;
		/// <summary>
		/// Context panel attached to this ribbon panel; cleared when the context form closes.
		/// </summary>
		private MeasureCreatePanelAffix context = null;
		public MeasureCreatePanelAffix()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "接頭語・接尾語";
		}
		/// <summary> 
		/// Clean up any resources being used.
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
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureCreatePanelAffix));
			valueBoxPrefix = new ValleLia.Forms.Controls.ValueBox();
			valueBoxSuffix = new ValleLia.Forms.Controls.ValueBox();
			checkBoxPrefix = new ValleLia.Forms.Controls.CheckBox();
			checkBoxSuffix = new ValleLia.Forms.Controls.CheckBox();
			SuspendLayout();
			// 
			// valueBoxPrefix
			// 
			resources.ApplyResources(valueBoxPrefix, "valueBoxPrefix");
			valueBoxPrefix.Name = "valueBoxPrefix";
			valueBoxPrefix.OwnerDropDown = true;
			valueBoxPrefix.Style = ValleLia.Forms.Controls.ValueBoxStyle.History;
			valueBoxPrefix.DropDown += new System.EventHandler(ValueBoxPrefix_DropDown);
			valueBoxPrefix.ValueChanged += new System.EventHandler(ValueBoxPrefix_ValueChanged);
			// 
			// valueBoxSuffix
			// 
			resources.ApplyResources(valueBoxSuffix, "valueBoxSuffix");
			valueBoxSuffix.Name = "valueBoxSuffix";
			valueBoxSuffix.OwnerDropDown = true;
			valueBoxSuffix.Style = ValleLia.Forms.Controls.ValueBoxStyle.History;
			valueBoxSuffix.DropDown += new System.EventHandler(ValueBoxSuffix_DropDown);
			valueBoxSuffix.ValueChanged += new System.EventHandler(ValueBoxSuffix_ValueChanged);
			// 
			// checkBoxPrefix
			// 
			resources.ApplyResources(checkBoxPrefix, "checkBoxPrefix");
			checkBoxPrefix.Name = "checkBoxPrefix";
			checkBoxPrefix.CheckedChanged += new System.EventHandler(CheckBoxPrefix_CheckedChanged);
			// 
			// checkBoxSuffix
			// 
			resources.ApplyResources(checkBoxSuffix, "checkBoxSuffix");
			checkBoxSuffix.Name = "checkBoxSuffix";
			checkBoxSuffix.CheckedChanged += new System.EventHandler(CheckBoxSuffix_CheckedChanged);
			// 
			// MeasureCreatePanelAffix
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			Controls.Add(checkBoxSuffix);
			Controls.Add(checkBoxPrefix);
			Controls.Add(valueBoxSuffix);
			Controls.Add(valueBoxPrefix);
			Name = "MeasureCreatePanelAffix";
			ResumeLayout(false);

		}
		#endregion
		public bool PrefixChecked
		{
			get
			{
				return checkBoxPrefix.Checked;
			}
			set
			{
				this.checkBoxPrefix.Checked = value;
			}
		}
		public bool SuffixChecked
		{
			get
			{
				return checkBoxSuffix.Checked;
			}
			set
			{
				this.checkBoxSuffix.Checked = value;
			}
		}
		public string PrefixString
		{
			get
			{
				return this.valueBoxPrefix.Value;
			}
			set
			{
				this.valueBoxPrefix.Value = value;
			}
		}
		public string SuffixString
		{
			get
			{
				return this.valueBoxSuffix.Value;
			}
			set
			{
				this.valueBoxSuffix.Value = value;
			}
		}
		/// <summary>
		/// A context panel reads the prefix from its ribbon panel and silently ignores writes, so
		/// both panels share one set of parameter keys.
		/// </summary>
		public string PrevValueKeyPrefix
		{
			get
			{
				if(contextRibbon != null)
				{
					return contextRibbon.PrevValueKeyPrefix;
				}
				else
				{
					return prevValueKeyPrefix;
				}
			}
			set
			{
				if(contextRibbon == null)
				{
					prevValueKeyPrefix = value;
				}
			}
		}
		public virtual void AcquireParameters()
		{
			// With key prefix "Cmd.X." the keys read are "Cmd.X.Prefix.Enabled",
			// "Cmd.X.Suffix.Enabled", "Cmd.X.Prefix.LastValue" and "Cmd.X.Suffix.LastValue";
			// missing keys give unchecked boxes and empty text.
			string prefixKey = this.PrevValueKeyPrefix;
			if(!string.IsNullOrEmpty(prefixKey))
			{
				this.PrefixChecked = ValleLia.Application.Parameters.GetBoolean(prefixKey + "Prefix.Enabled",false);
				this.SuffixChecked = ValleLia.Application.Parameters.GetBoolean(prefixKey + "Suffix.Enabled",false);
				this.PrefixString = ValleLia.Application.Parameters.GetString(prefixKey + "Prefix.LastValue","");
				this.SuffixString = ValleLia.Application.Parameters.GetString(prefixKey + "Suffix.LastValue","");
			}
		}
		public virtual void UpdateParameters()
		{
			string prefixKey = this.PrevValueKeyPrefix;
			// Writes the same four keys AcquireParameters reads; nothing is saved when the prefix
			// is null or empty.
			if(!string.IsNullOrEmpty(prefixKey))
			{
				ValleLia.Application.Parameters.set_Boolean(prefixKey + "Prefix.Enabled",this.PrefixChecked);
				ValleLia.Application.Parameters.set_Boolean(prefixKey + "Suffix.Enabled",this.SuffixChecked);
				ValleLia.Application.Parameters.set_String(prefixKey + "Prefix.LastValue",this.PrefixString);
				ValleLia.Application.Parameters.set_String(prefixKey + "Suffix.LastValue",this.SuffixString);
			}
		}
		public void RegistToPinList()
		{
			// Adds the current strings to the drop-down history lists, but only for the affixes
			// that are checked.
			string prefixKey = this.PrevValueKeyPrefix;
			if(!string.IsNullOrEmpty(prefixKey))
			{
				if(this.PrefixChecked)
				{
					ValleLia.Forms.Controls.DropDownFormPinList.AddParameter(prefixKey + "Prefix.History",this.PrefixString);
				}
				if(this.SuffixChecked)
				{
					ValleLia.Forms.Controls.DropDownFormPinList.AddParameter(prefixKey + "Suffix.History",this.SuffixString);
				}
			}
		}
		/// <summary>
		/// Called on the context panel with the ribbon panel: copies its four values first, then
		/// adjusts layout, then links the two panels.
		/// </summary>
		public void InitContextPanel(ContextForm contextForm,MeasureCreatePanelAffix control)
		{
			this.PrefixChecked = control.PrefixChecked;
			this.SuffixChecked = control.SuffixChecked;
			this.PrefixString = control.PrefixString;
			this.SuffixString = control.SuffixString;

			SuspendLayout();
			// Moves every child down by two device-scaled units, then grows the panel to the
			// children's union height plus the same margin; e.g. shifted children at (5,10,100,20)
			// and (5,40,100,20) give a union of (0,0,105,60), so the height becomes 60 plus the
			// scaled 2.
			Offset(0,2);
			System.Drawing.Size newSize;
			Rectangle r = GetBounds();
			int height = (int)(r.Height + DpiHelper.ToDevice(2));
			newSize = new System.Drawing.Size(r.Width,height);
			this.Size = newSize;
			ResumeLayout(false);
			PerformLayout();

			// Links are set only after the values are copied, so change handlers run by those
			// copies find contextRibbon still null and push nothing back.
			this.contextRibbon = control;
			control.context = this;
			// The form-closed handler removes the ribbon panel's reference to this context panel.
			contextForm.FormClosed += new System.Windows.Forms.FormClosedEventHandler(ContextForm_FormClosed);
		}
		public void ReflectContext()
		{
			// Does nothing on a panel with no attached context panel.
			if(this.context != null)
			{
				this.context.PrefixChecked = this.PrefixChecked;
				this.context.SuffixChecked = this.SuffixChecked;
				this.context.PrefixString = this.PrefixString;
				this.context.SuffixString = this.SuffixString;
			}
		}
		private void Offset(int x,int y)
		{
			int offsetX = DpiHelper.ToDevice(x);
			int offsetY = DpiHelper.ToDevice(y);
			foreach(System.Windows.Forms.Control c in Controls)
			{
				c.Top += offsetY;
				c.Left += offsetX;
			}
		}
		private System.Drawing.Rectangle GetBounds()
		{
			// Starting from Rectangle.Empty makes the union always include the origin, so the
			// height counts from the panel's top edge.
			Rectangle ret = Rectangle.Empty;
			foreach(System.Windows.Forms.Control c in Controls)
			{
				Rectangle r = c.Bounds;
				ret = System.Drawing.Rectangle.Union(ret,r);
			}
			return ret;
		}
		private ValleLia.Forms.Controls.DropDownFormPinList CreatePinList(ValleLia.Forms.Controls.ValueBox valueBox,string prmKey)
		{
			// Without a key prefix no history list can be found, so null is returned and the
			// caller shows nothing.
			string prefix = this.PrevValueKeyPrefix;
			if(string.IsNullOrEmpty(prefix))
			{
				return null;
			}
			ValleLia.Forms.Controls.DropDownFormPinList list = new ValleLia.Forms.Controls.DropDownFormPinList(prefix + prmKey,null);
			Rectangle r = valueBox.BoxBounds;
			Rectangle sr = valueBox.RectangleToScreen(r);
			// When the history has rows, the height is zeroed before SetBounds places the list at
			// the value box's screen rectangle.
			if(list.RowCount > 0)
			{
				list.Height = 0;
			}
			list.Width = sr.Width;
			list.SetBounds(sr);
			return list;
		}
		/// <summary>
		/// Enables the value box only while its affix is checked, mirrors the state to the ribbon
		/// panel when this is a context panel, then raises ValueChanged.
		/// </summary>
		private void CheckBoxPrefix_CheckedChanged(object sender, System.EventArgs e)
		{
			bool h = this.PrefixChecked;
			this.valueBoxPrefix.Enabled = h;
			if(this.contextRibbon != null)
			{
				this.contextRibbon.PrefixChecked = h;
			}
			if(this.ValueChanged != null)
			{
				this.ValueChanged(this,System.EventArgs.Empty);
			}
		}
		private void ValueBoxPrefix_DropDown(object sender, System.EventArgs e)
		{
			ValleLia.Forms.Controls.DropDownFormPinList f = CreatePinList(this.valueBoxPrefix,"Prefix.History");
			if(f != null)
			{
				f.Closed += new ValleLia.Forms.Controls.DropDownFormPinList.TextHistoryCloseEventHandler(ValueBoxPrefix_DropDownClosed);
				f.Show(ValleLia.Application.MainForm);
			}
		}
		/// <summary>
		/// Null or empty text from the closed list leaves the current prefix unchanged.
		/// </summary>
		private void ValueBoxPrefix_DropDownClosed(string text,System.Collections.Generic.List<bool> flags)
		{
			if(!string.IsNullOrEmpty(text))
			{
				this.PrefixString = text;
			}
		}
		/// <summary>
		/// Pushes the new text to the ribbon panel when this is a context panel; a ribbon panel has
		/// no contextRibbon, so nothing is pushed back from it.
		/// </summary>
		private void ValueBoxPrefix_ValueChanged(object sender, System.EventArgs e)
		{
			if(contextRibbon != null)
			{
				contextRibbon.PrefixString = this.PrefixString;
			}
			if(this.ValueChanged != null)
			{
				this.ValueChanged(this,System.EventArgs.Empty);
			}
		}
		/// <summary>
		/// Same as the prefix handler, for the suffix.
		/// </summary>
		private void CheckBoxSuffix_CheckedChanged(object sender, System.EventArgs e)
		{
			bool h = this.SuffixChecked;
			this.valueBoxSuffix.Enabled = h;
			if(this.contextRibbon != null)
			{
				this.contextRibbon.SuffixChecked = h;
			}
			if(this.ValueChanged != null)
			{
				this.ValueChanged(this,System.EventArgs.Empty);
			}
		}
		private void ValueBoxSuffix_DropDown(object sender, System.EventArgs e)
		{
			ValleLia.Forms.Controls.DropDownFormPinList f = CreatePinList(this.valueBoxSuffix,"Suffix.History");
			if(f != null)
			{
				f.Closed += new ValleLia.Forms.Controls.DropDownFormPinList.TextHistoryCloseEventHandler(ValueBoxSuffix_DropDownClosed);
				f.Show(ValleLia.Application.MainForm);
			}
		}
		/// <summary>
		/// Null or empty text from the closed list leaves the current suffix unchanged.
		/// </summary>
		private void ValueBoxSuffix_DropDownClosed(string text,System.Collections.Generic.List<bool> flags)
		{
			if(!string.IsNullOrEmpty(text))
			{
				this.SuffixString = text;
			}
		}
		private void ValueBoxSuffix_ValueChanged(object sender, System.EventArgs e)
		{
			if(contextRibbon != null)
			{
				contextRibbon.SuffixString = this.SuffixString;
			}
			if(this.ValueChanged != null)
			{
				this.ValueChanged(this,System.EventArgs.Empty);
			}
		}
		/// <summary>
		/// Clears only the ribbon panel's back reference; this panel's own contextRibbon stays set.
		/// </summary>
		private void ContextForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			if(contextRibbon != null)
			{
				contextRibbon.context = null;
			}
		}
	}
}
