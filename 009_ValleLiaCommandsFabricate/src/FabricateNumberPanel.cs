/*
 * Hosts a numbering list for pipe numbering, in the individual classification, when the given
 * document is database-backed, and forwards selections from it to the document as a command
 * string. The constructor builds and docks the list and subscribes to its selection event.
 * ListPanel_SelectionChanged gathers the entity keys of the selected debug rows into one command.
 * UpdateNumberingPanel refreshes the list. If construction fails, the control is disposed before
 * the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using ValleLia.Commands.Common;
using ValleLia.Tools;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Drawing;

namespace ValleLia.Commands.Fabricate
{
	public class FabricateNumberPanel : UserControl
	{
		private System.ComponentModel.Container components = null;
		private NumberingListPanel numberingListPanel;
		private ValleLia.Drawing.Document document;

		public FabricateNumberPanel(ValleLia.Drawing.Document document)
		{
            try
            {
                // This call is required by the Windows.Forms Designer.
                InitializeComponent();

                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				this.document = document;

				// Only a database document supplies the Database the list needs; for any other
				// document the control stays empty and numberingListPanel remains null, which
				// UpdateNumberingPanel checks for.
				ValleLia.Databases.Document datebase_document = document as ValleLia.Databases.Document;
				if(datebase_document != null)
				{
					this.numberingListPanel = new NumberingListPanel(
							datebase_document.Database,
							true,
							NumberingKind.Pipe);
                    this.numberingListPanel.AcquireParameters();
                    // Classification and Kind are assigned after AcquireParameters, so whatever
                    // that call loads, the list ends up on pipe numbering with the individual
                    // classification.
                    this.numberingListPanel.Classification = NumberingClassification.Individual;
                    this.numberingListPanel.Kind = NumberingKind.Pipe;
                    this.numberingListPanel.SelectionChanged += new EventHandler(ListPanel_SelectionChanged);
					this.numberingListPanel.Dock = DockStyle.Fill;
					this.Controls.Add(this.numberingListPanel);
				}
                GC.KeepAlive(this);
            }
            catch
            {
                // The partly built control is disposed so a failed constructor leaves no live
                // child controls, then the original exception propagates.
                this.Dispose(true);
                throw;
            }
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
        /// Designer サポートに必要なメソッドです。 
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // FabricateNumberPanel
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF((float)(96f), (float)(96f));
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "FabricateNumberPanel";
            this.Size = new System.Drawing.Size(271, 326);
            this.ResumeLayout(false);
        }
		#endregion

		public void UpdateNumberingPanel()
		{
			if(this.numberingListPanel != null)
			{
				this.numberingListPanel.UpdateNumberingPanel(true);
                GC.KeepAlive(this);
            }
		}

		private void ListPanel_SelectionChanged(object sender, EventArgs e)
		{
			EntityKeySet entity_key_set = new EntityKeySet();
			foreach(NumberingListPanel.NumberingListRow item in this.numberingListPanel.SelectedItems)
			{
				// Only rows of the debug row type carry entity keys; any other selected row adds
				// nothing.
				NumberingListPanel.DebugNumberingListRow debug_item = item as NumberingListPanel.DebugNumberingListRow;
				if(debug_item != null)
				{
					entity_key_set.AddRange(debug_item.EntityKeySet);
				}
			}
			// A selection with no keys, including an empty selection, sends no command.
			if(entity_key_set.Count == 0)
			{
                GC.KeepAlive(this);
                return;
            }
			// With Kind Pipe, Classification Individual and keys (3,17) and (3,18), args becomes
			// "Cmd.Fabricate.NumberingDebugView.Pipe.Individual|3,17|3,18".
			String args = "Cmd.Fabricate.NumberingDebugView." + this.numberingListPanel.Kind.ToString() + "." + this.numberingListPanel.Classification.ToString();
			foreach(EntityKey ek in entity_key_set)
			{
				args += ("|"
							+ ek.ExternalID.ToString()
							+ ","
							+ ek.EntityID.ToString());
			}
			this.document.OnCommand(args);
            GC.KeepAlive(this);
        }
	}
}
