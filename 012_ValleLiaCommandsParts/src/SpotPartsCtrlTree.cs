/*
 * Sets up a parts panel built from designer controls and cleans up the pieces the normal control
 * tree would miss. The constructor runs the designer setup, then docks the image areas, wraps
 * nothing in grid headers, assigns button and menu icons from the application image tables, and
 * records every page of tabControlView in removableContorl. DisposeRemovableControls later uses
 * that record to dispose pages that were taken off the tab control, together with the components
 * container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


using ValleLia.Forms;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Parts
{
	public partial class SpotPartsCtrlTree :SpotPartsControl , IMoveFocusByEnterKey
	{
		#region control

		/// <summary>
		/// Designer container for non-visual components; DisposeRemovableControls disposes it when
		/// it is not null.
		/// </summary>
		private IContainer components;

		#endregion

		#region field

		EventHandler eventHandler;

		ValleLia.Math.Matrix defaulMatrix;

		private DataGridViewCell calculateCell;
		bool sizeSet;

		PreviewKeyDownEventHandler previewKeyDownDelegate;

		string bfSelTreeFolderID;
		string bfSelFolderID;
		string bfSelPartsID;
		string bfSelItemID;
		string bfSelCommand;
		string bfSelFolderPath;
		int dragIndexItem;
		private Point dragPoint;
		private bool userChangeSizeCheck;

		private bool isReset;
		private bool onButton;

		private LightDistributionDataPanel lightPanel;

		/// <summary>
		/// Holds references to all tab pages so pages that get detached from tabControlView can
		/// still be disposed.
		/// </summary>
		private List<Control> removableContorl ;

		private SymbolRatioByViewScale symbolRatioByViewScale;
		private SymbolRatioByViewScale symbolRatioByViewScaleH;

		#endregion

		private int flatComboBoxUseElLoadCapacityW_Selected;
		private int flatComboBoxUseElLoadCapacityKVA_Selected;

		private TabPage tabPageCellParameter;

		#region constructor

		public SpotPartsCtrlTree()
		{
			// Must come first, because every control used below is created here.
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// Each image area and its mixed-selection label fill the same space; hiding the label
			// lets the image show by default.
			panelImg1.Dock = DockStyle.Fill;
			mixiedSelectionLabel1.Dock = DockStyle.Fill;
			mixiedSelectionLabel1.Visible = false;
			pictureBoxImg2.Dock = DockStyle.Fill;
			mixiedSelectionLabel2.Dock = DockStyle.Fill;
			mixiedSelectionLabel2.Visible = false;

			// Header text stays on one line instead of growing the header height.
			dataGridViewParam.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
			dataGridViewChain.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
			dataGridViewProperty.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;

			sizeSet = false;

			buttonRotateL.Image = ValleLia.Application.OtherImages["RotateZ0"];
			buttonRotateR.Image = ValleLia.Application.OtherImages["RotateZ1"];
			buttonRotateL1.Image = ValleLia.Application.OtherImages["RotateZ3"];
			buttonRotateR1.Image = ValleLia.Application.OtherImages["RotateZ2"];
			buttonAxisT.Image = ValleLia.Application.OtherImages["RotateX0"];
			buttonAxisB.Image = ValleLia.Application.OtherImages["RotateX1"];
			buttonAxisL.Image = ValleLia.Application.OtherImages["RotateY0"];
			buttonAxisR.Image = ValleLia.Application.OtherImages["RotateY1"];

			buttonFolderUp.Image = ValleLia.Application.SmallImages["ArrowUp"];
			buttonFolderDown.Image = ValleLia.Application.SmallImages["ArrowDown"];
			buttonPropertyUp.Image = ValleLia.Application.SmallImages["ArrowUp"];
			buttonPropertyDown.Image = ValleLia.Application.SmallImages["ArrowDown"];

			buttonFolderAdd.Image = ValleLia.Application.SmallImages["Cmd.Parts.UserPartsCreateItemDialog.AddDir"];
			buttonItemAdd.Image = ValleLia.Application.SmallImages["Cmd.Parts.UserPartsCreateItemDialog.AddItem"];
			toolStripMenuDirAdd.Image = ValleLia.Application.SmallImages["Cmd.Parts.UserPartsCreateItemDialog.AddDir"];
			toolStripMenuItemAdd.Image = ValleLia.Application.SmallImages["Cmd.Parts.UserPartsCreateItemDialog.AddItem"];
			toolStripMenuItemCopy.Image = ValleLia.Application.SmallImages["Cmd.Parts.UserPartsCreateItemDialog.CopyItem"];
			toolStripMenuDirShortcut.Image = ValleLia.Application.SmallImages["Cmd.Common.Copy.SaveToLibrary"];
			toolStripMenuDirShortcut2.Image = ValleLia.Application.SmallImages["Cmd.Common.Copy.SaveToLibrary"];
			toolStripMenuItemShortcut.Image = ValleLia.Application.SmallImages["Cmd.Common.Copy.SaveToLibrary"];
			toolStripMenuItemShortcut2.Image = ValleLia.Application.SmallImages["Cmd.Common.Copy.SaveToLibrary"];
			toolStripMenuItemList.Image = ValleLia.Application.SmallImages["Cmd.Common.Copy.SaveToLibrary"];

			isReset = false;

			// The list is filled while all pages are still attached, so it covers every page
			// whether or not it is later removed.
			removableContorl = new List<Control>();
			foreach (Control control in tabControlView.Controls)
			{
				removableContorl.Add(control);
			}

			// The menu text changes only when debug mode is on and that named debug flag is also
			// set.
			if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("自動配置の制限解除"))
			{
				toolStripMenuDirShortcut2.Text = "CSVから一括配置";
			}
		}

		#endregion

		private void DisposeRemovableControls()
		{
			if (removableContorl != null)
			{
				foreach (Control control in removableContorl)
				{
					// Pages still inside tabControlView are disposed along with it, so only pages
					// with no parent are disposed here.
					if (control.Parent == null && control != null)
					{
						control.Dispose();
					}
				}
			}

			// The container can be null when the designer created no components.
			if (components != null)
			{
				components.Dispose();
			}
		}
	}
}
