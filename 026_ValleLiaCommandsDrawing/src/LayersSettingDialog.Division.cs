/*
 * Gives each of the 32 division buttons its own click handler, and every handler calls
 * ToggleDivision with a row from 1 to 8 and one of four mask flags. ToggleDivision gathers the
 * layer items of that division that have a grid row and decides one new value from the masks
 * selected in the tree. It applies that value through ChangeDisplayState, ChangeSearchState,
 * ChangePrintState or ChangePaintState for each item. It then refreshes the row images for that
 * flag only, the buttons above the grid, and the grid itself.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    // The eight rows of buttons beside the mask tree (groupBox3) and the layer state store.
    public partial class LayersSettingDialog
    {
        /// <summary>
        /// Display is the default branch in every switch below, so it also serves any other value.
        /// </summary>
        enum DivisionState { Display, Search, Print, Paint }

        // Row N of the buttons works on the division whose Layer.GetDivisionNo is N - 1, the order
        // of the division menu of the grid (汎用, 建築, ... 電気).
        static readonly string[] divisionNames = { "汎用", "建築", "空調－配管", "空調－ダクト", "衛生－給排水", "衛生－消火", "衛生－ガス", "電気" };

        /// <summary>
        /// Maps the flag kind to the matching mask getter.
        /// </summary>
        static bool GetMaskState(ValleLia.Drawing.Mask mask, uint id, DivisionState kind)
        {
            switch (kind)
            {
                case DivisionState.Search: return mask.get_Search(id);
                case DivisionState.Print: return mask.get_Print(id);
                case DivisionState.Paint: return mask.get_Paint(id);
                default: return mask.get_Display(id);
            }
        }

        // Turns the flag on for every shown layer of the division when one of them is off in a
        // selected mask, else turns it off for all of them.
        void ToggleDivision(int number, DivisionState kind)
        {
            // With no layer items, or no mask selected to read the current state from, the click
            // does nothing.
            if (layerItems == null || selectedMasks == null || selectedMasks.Count == 0)
            {
                return;
            }
            // number runs from 1 to 8 and picks divisionNames[number - 1]; for example, 3 picks
            // 空調－配管, and any number outside that range throws.
            string division = divisionNames[number - 1];
            List<LayerItem> items = new List<LayerItem>();
            foreach (LayerItem layerItem in layerItems)
            {
                // Items without a grid row are not shown and are left unchanged.
                if (layerItem.Division == division && layerItem.DataGridRow != null)
                {
                    items.Add(layerItem);
                }
            }
            if (items.Count == 0)
            {
                return;
            }
            // state becomes true as soon as any item is off in any selected mask. For example, two
            // layers and two masks with one flag off gives true, so all are turned on; with every
            // flag on it stays false, and all are turned off.
            bool state = false;
            foreach (LayerItem layerItem in items)
            {
                foreach (MaskItem maskItem in selectedMasks)
                {
                    // Each item is looked up in the mask that the selected mask item gives for its
                    // ExternalID, so layers of an external reference are read from that
                    // reference's mask.
                    if (!GetMaskState(maskItem.GetMask(layerItem.ExternalID), layerItem.ID, kind))
                    {
                        state = true;
                        // One flag that is off settles the result, so both loops stop early.
                        break;
                    }
                }
                if (state)
                {
                    break;
                }
            }
            shownInformation = false;
            // The same value goes to every item, whatever each item held before.
            foreach (LayerItem layerItem in items)
            {
                switch (kind)
                {
                    case DivisionState.Search: ChangeSearchState(layerItem, state); break;
                    case DivisionState.Print: ChangePrintState(layerItem, state); break;
                    case DivisionState.Paint: ChangePaintState(layerItem, state); break;
                    default: ChangeDisplayState(layerItem, state); break;
                }
            }
            // Refreshes only the row images of the flag that changed; the grid is then invalidated
            // so its cells repaint with the new mask states.
            switch (kind)
            {
                case DivisionState.Search: UpdateDivisionSearchImage(); break;
                case DivisionState.Print: UpdateDivisionPrintImage(); break;
                case DivisionState.Paint: UpdateDivisionPaintImage(); break;
                default: UpdateDivisionDisplayImage(); break;
            }
            UpdateDataGridUpperButtons();
            dataGridView.Invalidate();
        }

        /// <summary>
        /// Display row handlers: button N toggles the display flag of division N, from 汎用 for 1
        /// through to 電気 for 8.
        /// </summary>
        void flatButtonDisp1_Click(object sender, EventArgs e)
        {
            ToggleDivision(1, DivisionState.Display);
        }

        void flatButtonDisp2_Click(object sender, EventArgs e)
        {
            ToggleDivision(2, DivisionState.Display);
        }

        void flatButtonDisp3_Click(object sender, EventArgs e)
        {
            ToggleDivision(3, DivisionState.Display);
        }

        void flatButtonDisp4_Click(object sender, EventArgs e)
        {
            ToggleDivision(4, DivisionState.Display);
        }

        void flatButtonDisp5_Click(object sender, EventArgs e)
        {
            ToggleDivision(5, DivisionState.Display);
        }

        void flatButtonDisp6_Click(object sender, EventArgs e)
        {
            ToggleDivision(6, DivisionState.Display);
        }

        void flatButtonDisp7_Click(object sender, EventArgs e)
        {
            ToggleDivision(7, DivisionState.Display);
        }

        void flatButtonDisp8_Click(object sender, EventArgs e)
        {
            ToggleDivision(8, DivisionState.Display);
        }

        /// <summary>
        /// Search row handlers, using the same numbering as the display row.
        /// </summary>
        void flatButtonSearch1_Click(object sender, EventArgs e)
        {
            ToggleDivision(1, DivisionState.Search);
        }

        void flatButtonSearch2_Click(object sender, EventArgs e)
        {
            ToggleDivision(2, DivisionState.Search);
        }

        void flatButtonSearch3_Click(object sender, EventArgs e)
        {
            ToggleDivision(3, DivisionState.Search);
        }

        void flatButtonSearch4_Click(object sender, EventArgs e)
        {
            ToggleDivision(4, DivisionState.Search);
        }

        void flatButtonSearch5_Click(object sender, EventArgs e)
        {
            ToggleDivision(5, DivisionState.Search);
        }

        void flatButtonSearch6_Click(object sender, EventArgs e)
        {
            ToggleDivision(6, DivisionState.Search);
        }

        void flatButtonSearch7_Click(object sender, EventArgs e)
        {
            ToggleDivision(7, DivisionState.Search);
        }

        void flatButtonSearch8_Click(object sender, EventArgs e)
        {
            ToggleDivision(8, DivisionState.Search);
        }

        /// <summary>
        /// Print row handlers, using the same numbering.
        /// </summary>
        void flatButtonPrint1_Click(object sender, EventArgs e)
        {
            ToggleDivision(1, DivisionState.Print);
        }

        void flatButtonPrint2_Click(object sender, EventArgs e)
        {
            ToggleDivision(2, DivisionState.Print);
        }

        void flatButtonPrint3_Click(object sender, EventArgs e)
        {
            ToggleDivision(3, DivisionState.Print);
        }

        void flatButtonPrint4_Click(object sender, EventArgs e)
        {
            ToggleDivision(4, DivisionState.Print);
        }

        void flatButtonPrint5_Click(object sender, EventArgs e)
        {
            ToggleDivision(5, DivisionState.Print);
        }

        void flatButtonPrint6_Click(object sender, EventArgs e)
        {
            ToggleDivision(6, DivisionState.Print);
        }

        void flatButtonPrint7_Click(object sender, EventArgs e)
        {
            ToggleDivision(7, DivisionState.Print);
        }

        void flatButtonPrint8_Click(object sender, EventArgs e)
        {
            ToggleDivision(8, DivisionState.Print);
        }

        /// <summary>
        /// Paint row handlers, using the same numbering; 8 is the last valid row.
        /// </summary>
        void flatButtonPaint1_Click(object sender, EventArgs e)
        {
            ToggleDivision(1, DivisionState.Paint);
        }

        void flatButtonPaint2_Click(object sender, EventArgs e)
        {
            ToggleDivision(2, DivisionState.Paint);
        }

        void flatButtonPaint3_Click(object sender, EventArgs e)
        {
            ToggleDivision(3, DivisionState.Paint);
        }

        void flatButtonPaint4_Click(object sender, EventArgs e)
        {
            ToggleDivision(4, DivisionState.Paint);
        }

        void flatButtonPaint5_Click(object sender, EventArgs e)
        {
            ToggleDivision(5, DivisionState.Paint);
        }

        void flatButtonPaint6_Click(object sender, EventArgs e)
        {
            ToggleDivision(6, DivisionState.Paint);
        }

        void flatButtonPaint7_Click(object sender, EventArgs e)
        {
            ToggleDivision(7, DivisionState.Paint);
        }

        void flatButtonPaint8_Click(object sender, EventArgs e)
        {
            ToggleDivision(8, DivisionState.Paint);
        }
    }
}
