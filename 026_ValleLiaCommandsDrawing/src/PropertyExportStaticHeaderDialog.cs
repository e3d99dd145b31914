/*
 * A dialog that asks for a title and a static text. Each is a drop-down prefilled from a
 * recent-values History stored in the application Parameters under its own key prefix. The OK
 * button is enabled only while the title is non-empty. InitTitleName captures the title as it
 * stood when the dialog was first shown. When the dialog closes with OK, both current values move
 * to the front of their histories and are saved.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

#endregion

namespace ValleLia.Commands.Drawing
{
	public class PropertyExportStaticHeaderDialog : Form, IMoveFocusByEnterKey
	{
		private ValueBox valueBoxTitle;
		private ValueBox valueBoxText;
		private Button buttonOK;
		private Button buttonCancel;
		private Container components;

		private string initTitleName;
		private History titleHistory = null;
		private History textHistory = null;

		public PropertyExportStaticHeaderDialog()
		{
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);

				// Both histories are loaded in the constructor, so the drop-downs are already
				// filled before the caller sets any values.
				History titleHistory = new History("Cmd.Drawing.PropertyExportStaticHeaderDialog.Titles.");
				this.titleHistory = titleHistory;
				titleHistory.Load();

				History _titleHistory = this.titleHistory;
				this.valueBoxTitle.Items.AddRange(_titleHistory.Items);

				History textHistory = new History("Cmd.Drawing.PropertyExportStaticHeaderDialog.Texts.");
				this.textHistory = textHistory;
				textHistory.Load();

				History _textHistory = this.textHistory;
				this.valueBoxText.Items.AddRange(_textHistory.Items);

				this.FormBorderStyle = FormBorderStyle.FixedDialog;
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					if( components != null ) components.Dispose();
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyExportStaticHeaderDialog));
			this.valueBoxTitle = new ValleLia.Forms.Controls.ValueBox();
			this.valueBoxText = new ValleLia.Forms.Controls.ValueBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// valueBoxTitle
			// 
			resources.ApplyResources(this.valueBoxTitle, "valueBoxTitle");
			this.valueBoxTitle.Name = "valueBoxTitle";
			this.valueBoxTitle.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.valueBoxTitle.ValueChanged += new System.EventHandler(this.ValueBoxTitle_ValueChanged);
			// 
			// valueBoxText
			// 
			resources.ApplyResources(this.valueBoxText, "valueBoxText");
			this.valueBoxText.Name = "valueBoxText";
			this.valueBoxText.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// PropertyExportStaticHeaderDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.valueBoxText);
			this.Controls.Add(this.valueBoxTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PropertyExportStaticHeaderDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}

		public string TitleName
		{
			get
			{
				return this.valueBoxTitle.Value;
			}

			set
			{
				this.valueBoxTitle.Value = value;
			}
		}

		public string StaticText
		{
			get
			{
				return this.valueBoxText.Value;
			}

			set
			{
				this.valueBoxText.Value = value;
			}
		}

		public string InitTitleName
		{
			get
			{
				return this.initTitleName;
			}
		}

		public virtual void MoveFocusByEnterKey( MoveFocusByEnterKeyGroupList list )
		{
			// Registers the title box, then the text box, for focus movement with the Enter key.
			list.Add( this.valueBoxTitle, 0 );
			list.Add( this.valueBoxText, 0 );
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			this.buttonOK.Enabled = IsOkButtonEnabled();
			// Captured after the caller has had a chance to set TitleName, so it holds the title
			// as shown.
			this.initTitleName = this.TitleName;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			if(this.DialogResult == DialogResult.OK)
			{
				// History.Add ignores a null value, so an empty box adds no entry.
				this.titleHistory.Add(this.valueBoxTitle.Value);
				this.titleHistory.Save();

				this.textHistory.Add(this.valueBoxText.Value);
				this.textHistory.Save();
			}
		}

		private bool IsOkButtonEnabled()
		{
			return string.IsNullOrEmpty(this.TitleName) ? false : true;
		}

		private void ValueBoxTitle_ValueChanged(object sender, EventArgs e)
		{
			this.buttonOK.Enabled = IsOkButtonEnabled();
		}

		/// <summary>
		/// A most-recent-first list of at most MaxItems strings, persisted as a Count key plus
		/// Item0 to ItemN-1 keys under prefixKey.
		/// </summary>
		private class History
		{
			private const int MaxItems = 10;
			private string prefixKey;
			private List<string> items;

			public History(string prefixKey)
			{
				this.prefixKey = prefixKey;
				this.items = new List<string>();
			}

			public ICollection Items
			{
				get
				{
					return this.items as ICollection;
				}
			}

			public void Add(object o)
			{
				if(o != null)
				{
					string value = o.ToString();
					// An existing value is moved to the front rather than duplicated; for example,
					// adding b to [a, b, c] gives [b, a, c]. A new value added to a full list
					// drops the last entry, at index 9, first.
					int index = this.items.IndexOf(value);
					if(index >= 0)
					{
						this.items.RemoveAt(index);
					}
					else if(this.items.Count == MaxItems)
					{
						this.items.RemoveAt(MaxItems - 1);
					}
					this.items.Insert(0, value);
				}
			}

			public void Load()
			{
				this.items.Clear();
				// Reads only Count entries, and a missing item key loads as "".
				int count = Parameters.GetInt32(this.prefixKey + "Count", 0);
				for(int i = 0; i < count; i++)
				{
					string value = Parameters.GetString(
						this.prefixKey + "Item" + i, "");
					this.items.Add(value);
				}
			}

			public void Save()
			{
				int count = 0;
				foreach(string value in this.items)
				{
					Parameters.set_String(
						this.prefixKey + "Item" + count, value);
					count++;
				}
				// Count is written after the items, so Load reads exactly the entries written by
				// this Save.
				Parameters.set_Int32(this.prefixKey + "Count", count);
			}
		}
	}
}
