/*
 * Provides three large radio buttons for choosing create, edit or delete, and exposes the choice
 * as EditType. Any checked-state change on a button raises PanelChanged for the owning command.
 * The choice is loaded from and saved to Parameters under one key, defaulting to Create when
 * nothing is stored.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	public class ViewportPolygoniseEditPanel : UserControl, ICommandChildPanel
	{
		public ViewportPolygoniseEditPanel.Type EditType
		{
			get
			{
				// Edit is tested first and Delete second, so with no button checked the result is
				// Create.
				bool isEdit = this.radioButtonEdit.Checked;
				ViewportPolygoniseEditPanel.Type result;
				if (isEdit)
				{
					GC.KeepAlive(this);
					result = ViewportPolygoniseEditPanel.Type.Edit;
				}
				else
				{
					bool isDelete = this.radioButtonDelete.Checked;
					if (isDelete)
					{
						GC.KeepAlive(this);
						result = ViewportPolygoniseEditPanel.Type.Delete;
					}
					else
					{
						result = ViewportPolygoniseEditPanel.Type.Create;
					}
				}
				return result;
			}
			set
			{
				// Only the matching button is set checked; Create is checked for Create and for
				// any value other than Edit or Delete.
				bool isEdit = value == ViewportPolygoniseEditPanel.Type.Edit;
				if (isEdit)
				{
					this.radioButtonEdit.Checked = true;
				}
				else
				{
					bool isDelete = value == ViewportPolygoniseEditPanel.Type.Delete;
					if (isDelete)
					{
						this.radioButtonDelete.Checked = true;
					}
					else
					{
						this.radioButtonCreate.Checked = true;
					}
				}
				GC.KeepAlive(this);
			}
		}

		public event EventHandler PanelChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.panelChanged = (EventHandler)Delegate.Combine(this.panelChanged, value);
                GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.panelChanged = (EventHandler)Delegate.Remove(this.panelChanged, value);
                GC.KeepAlive(this);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_PanelChanged(object value0, EventArgs value1)
        {
            var handler = this.panelChanged;
            if (null != handler) handler(value0, value1);
        }

        public virtual void AcquireParameters()
		{
			// Restores the saved choice through the setter, which also checks the matching radio
			// button.
			this.EditType = Parameters.GetEnum<ViewportPolygoniseEditPanel.Type>("CmdPanel.Drawing.ViewportPolygoniseEditPanel.Type", ViewportPolygoniseEditPanel.Type.Create);
			GC.KeepAlive(this);
		}

		public virtual void UpdateParameters()
		{
			Parameters.SetValue<ViewportPolygoniseEditPanel.Type>("CmdPanel.Drawing.ViewportPolygoniseEditPanel.Type", this.EditType);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// All three handlers forward the event args with the panel as sender, so a listener sees
		/// the panel rather than the button and reads EditType to learn the choice.
		/// </summary>
		private void RadioButtonCreate_CheckedChanged(object sender, EventArgs e)
		{
			this.raise_PanelChanged(this, e);
		}

		private void RadioButtonEdit_CheckedChanged(object sender, EventArgs e)
		{
			this.raise_PanelChanged(this, e);
		}

		private void RadioButtonDelete_CheckedChanged(object sender, EventArgs e)
		{
			this.raise_PanelChanged(this, e);
		}

		public ViewportPolygoniseEditPanel()
		{
			// If initialization throws, the panel disposes itself before the exception leaves the
			// constructor.
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				this.Text = "編集方法";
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

		private void DisposeComponents()
		{
			System.ComponentModel.Container container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// Designer components are released first; base disposal still runs in finally
					// if that throws.
					this.DisposeComponents();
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

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportPolygoniseEditPanel));
			this.radioButtonCreate = new FlatRadioButton();
			this.radioButtonEdit = new FlatRadioButton();
			this.radioButtonDelete = new FlatRadioButton();
			base.SuspendLayout();
			resources.ApplyResources(this.radioButtonCreate, "radioButtonCreate");
			this.radioButtonCreate.ButtonImageKey = "Cmd.Drawing.ViewportPolygonise";
			this.radioButtonCreate.LargeImage = true;
			this.radioButtonCreate.Name = "radioButtonCreate";
			this.radioButtonCreate.ShowImage = true;
			this.radioButtonCreate.TabStop = true;
			((FlatButton)this.radioButtonCreate).Vertical = true;
			this.radioButtonCreate.CheckedChanged+=new System.EventHandler(RadioButtonCreate_CheckedChanged);
			resources.ApplyResources(this.radioButtonEdit, "radioButtonEdit");
			this.radioButtonEdit.ButtonImageKey = "Cmd.Drawing.ViewPolygon.Edit";
			this.radioButtonEdit.LargeImage = true;
			this.radioButtonEdit.Name = "radioButtonEdit";
			this.radioButtonEdit.ShowImage = true;
			this.radioButtonEdit.TabStop = true;
			((FlatButton)this.radioButtonEdit).Vertical = true;
			this.radioButtonEdit.CheckedChanged+=new System.EventHandler(RadioButtonEdit_CheckedChanged);
			resources.ApplyResources(this.radioButtonDelete, "radioButtonDelete");
			this.radioButtonDelete.ButtonImageKey = "Cmd.Drawing.ViewPolygon.Remove";
			this.radioButtonDelete.LargeImage = true;
			this.radioButtonDelete.Name = "radioButtonDelete";
			this.radioButtonDelete.ShowImage = true;
			this.radioButtonDelete.TabStop = true;
			((FlatButton)this.radioButtonDelete).Vertical = true;
			this.radioButtonDelete.CheckedChanged+=new System.EventHandler(RadioButtonDelete_CheckedChanged);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = (AutoScaleMode.Dpi);
			ValleLia.Forms.Controls.FlatRadioButton deleteButton = this.radioButtonDelete;
			base.Controls.Add(deleteButton);
			
			ValleLia.Forms.Controls.FlatRadioButton editButton = this.radioButtonEdit;
			base.Controls.Add(editButton);
			
			ValleLia.Forms.Controls.FlatRadioButton createButton = this.radioButtonCreate;
			base.Controls.Add(createButton);
			this.Name = "ViewportPolygoniseEditPanel";
			base.ResumeLayout(false);
		}

		private FlatRadioButton radioButtonCreate;

		private FlatRadioButton radioButtonEdit;

		private FlatRadioButton radioButtonDelete;

		private System.ComponentModel.Container components;

		private EventHandler panelChanged;

		public enum Type
		{
			Create,
			Edit,
			Delete
		}
	}
}
