/*
 * Takes over the checked properties of a picked element into the drawing palettes, builds the step
 * prompts and the cursor tooltip, and chooses layers by purpose. SetReferenceParameter makes three
 * passes over the same parameter list. The first applies the layer; the second applies purpose,
 * subset and floor and notes which size components are checked; the third applies sizes, heights
 * and slope. Afterwards it undoes any flip in the size 1/2 order. The prompt and tooltip helpers
 * read materialMode, addMode, the connection fields and the palettes, and write only
 * OperationMessage and selectPoint.ToolTipText. Both layer helpers match purposes through
 * CheckPurposeType; one only switches to an existing layer, while the other returns a layer ID and
 * may create a layer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;
using ValleLia.Math;
using static ValleLia.Math.View;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;
using SizeType = ValleLia.Entities.FacilityItems.SizeType;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 配管作成コマンド
    /// </summary>
    public partial class PipingCreate : FacilityCommand
    {
        /// <summary>
        /// Copies the checked reference parameters of a picked element into the drawing palettes;
        /// each "Check" entry names one property to take over and sets the matching edit flag.
        /// </summary>
        private void SetReferenceParameter(List<ReferenceParameter> pList, DbEntity entity)
        {
            // A null list or a null entity returns at once, so no palette value or edit flag
            // changes.
            if (pList is null || entity is null)
            {
                return;
            }

            // Only facility elements carry route size, height and parts data, so any other entity
            // leaves the palettes as they are.
            if (!(entity is FacilityEntity fa))
            {
                return;
            }

            // When a chained item of the element has an SIZE_LRH size, a checked "Route.Height" is
            // read as a bottom height further down instead of a centre height.
            bool chainedExistSizeLRHFlag = false;
            // A null ChainedItems leaves the flag false, so a checked Route.Height is then taken
            // as a centre height.
            if (!(fa.ChainedItems is null))
            {
                // Any positive result of FindSizeType for SizeType.RectDuct sets the flag; zero or
                // a negative result leaves it false.
                if (fa.ChainedItems.FindSizeType(SizeType.RectDuct) > 0)
                {
                    chainedExistSizeLRHFlag = true;
                }
            }

            // The size type is captured before anything is applied, so later steps can tell
            // whether applying a size changed the category.
            string pType = panel.SizeType;
            // Heights are measured from this floor; it is replaced below if the element's own base
            // floor is taken over, so that pass must run before the size and height pass.
            string floorName = settingPanel.BaseFloorName;
            // Unchecked entries are skipped in all three passes, so Check alone decides what is
            // taken over.
            foreach (var item in pList)
            {
                if (item.Check)
                {
                    // The layer is taken first, in its own pass, so a purpose-based layer choice
                    // made elsewhere sees editLayerFlag already set.
                    string key = "Common" + "." + "LayerID";
                    // Keys are built as section-dot-name strings and compared exactly; an entry
                    // whose Key matches no branch is simply ignored.
                    if (item.Key == key)
                    {
                        this.SetLayerFromLayerID(entity.LayerID);
                        this.editLayerFlag = true;
                    }
                }
            }
            // These flags only record which size components the user checked; the next pass reads
            // them to decide whether a component it does not own keeps its panel value or is
            // filled from the element.
            bool isSizeLR = false;
            bool isSizeTB = false;
            bool isSizeTB1 = false;
            bool isSizeTB2 = false;
            bool isSizeTB3 = false;
            bool isSizeT2B1 = false;
            bool isSizeT2B2 = false;
            foreach (var itemChk in pList)
            {
                // Each branch of this chain ends the search for the entry, so the first matching
                // key wins. The width keys Duct_W, RackW and ElRackW set isSizeLR, and the height
                // keys Duct_H, RackH and ElRackH set isSizeTB1. Pipe_Gas sets isSizeT2B2,
                // Pipe_Liquid sets isSizeT2B1, Pipe_InGas sets isSizeTB, Pipe_OutGas sets
                // isSizeTB2 and Pipe_3Liquid sets isSizeTB3.
                if (itemChk.Check)
                {
                    // This pass applies only purpose, parts subset and base floor; width, height
                    // and refrigerant keys are merely noted in the flags above.
                    string keychk = "Purpose" + "." + "Purpose";
                    if (itemChk.Key == keychk)
                    {
                        // Only the flag is set here; this method copies no purpose value into any
                        // palette.
                        editPurposeFlag = true;
                    }
                    else
                    {
                        keychk = "PartsSubSet" + "." + "PartsSubSet";
                        if (itemChk.Key == keychk)
                        {
                            // Both parts subset keys copy the same subset ID from the container
                            // node; an element with no node leaves the panel subset unchanged.
                            ContainerNode node = fa.GetContainerNode();
                            // GetContainerNode may give no node; then editSubset is left as it was
                            // for this entry.
                            if (!(node is null))
                            {
                                panel.PartsSubSetID = node.PartsSubSetID;
                                editSubset = true;
                            }
                        }
                        else
                        {
                            keychk = "PartsSubSet" + "." + "PartsSubSetElCableWiringMaterialID";
                            if (itemChk.Key == keychk)
                            {
                                ContainerNode node = fa.GetContainerNode();
                                if (!(node is null))
                                {
                                    panel.PartsSubSetID = node.PartsSubSetID;
                                    editSubset = true;
                                }
                            }
                            else
                            {
                                keychk = "Route" + "." + "BaseFloorName";
                                if (itemChk.Key == keychk)
                                {
                                    // Key chooses the branch, while Key1 names the parameter that
                                    // GetParameter reads. Heights and slope below use the same
                                    // pairing.
                                    string valueBaseFloorName = null;
                                    // An empty or missing base floor name is ignored, so floorName
                                    // keeps the palette's floor.
                                    if (fa.GetParameter(itemChk.Key1, ref valueBaseFloorName) && !string.IsNullOrEmpty(valueBaseFloorName))
                                    {
                                        settingPanel.BaseFloorName = valueBaseFloorName;
                                        // Taking over a floor switches height from "follow
                                        // connection" to an explicit value.
                                        settingPanel.ConnectHeightMode = false;  // 高さを指定する
                                        editHeight = true;
                                        // Heights applied in the third pass add this floor's
                                        // level, so a height taken over together with the floor is
                                        // measured from the element's floor rather than the
                                        // palette's floor.
                                        floorName = valueBaseFloorName;
                                    }
                                }
                                else
                                {
                                    keychk = "Route" + "." + "Duct_W";
                                    if (itemChk.Key == keychk)
                                    {
                                        isSizeLR = true;
                                    }
                                    else
                                    {
                                        keychk = "Route" + "." + "RackW";
                                        if (itemChk.Key == keychk)
                                        {
                                            isSizeLR = true;
                                        }
                                        else
                                        {
                                            keychk = "Route" + "." + "ElRackW";
                                            if (itemChk.Key == keychk)
                                            {
                                                isSizeLR = true;
                                            }
                                            else
                                            {
                                                keychk = "Route" + "." + "Duct_H";
                                                if (itemChk.Key == keychk)
                                                {
                                                    isSizeTB1 = true;
                                                }
                                                else
                                                {
                                                    keychk = "Route" + "." + "RackH";
                                                    if (itemChk.Key == keychk)
                                                    {
                                                        isSizeTB1 = true;
                                                    }
                                                    else
                                                    {
                                                        keychk = "Route" + "." + "ElRackH";
                                                        if (itemChk.Key == keychk)
                                                        {
                                                            isSizeTB1 = true;
                                                        }
                                                        else
                                                        {
                                                            keychk = "Route" + "." + "Pipe_Gas";
                                                            if (itemChk.Key == keychk)
                                                            {
                                                                isSizeT2B2 = true;
                                                            }
                                                            else
                                                            {
                                                                keychk = "Route" + "." + "Pipe_Liquid";
                                                                if (itemChk.Key == keychk)
                                                                {
                                                                    isSizeT2B1 = true;
                                                                }
                                                                else
                                                                {
                                                                    keychk = "Route" + "." + "Pipe_InGas";
                                                                    if (itemChk.Key == keychk)
                                                                    {
                                                                        isSizeTB = true;
                                                                    }
                                                                    else
                                                                    {
                                                                        keychk = "Route" + "." + "Pipe_OutGas";
                                                                        if (itemChk.Key == keychk)
                                                                        {
                                                                            isSizeTB2 = true;
                                                                        }
                                                                        else
                                                                        {
                                                                            keychk = "Route" + "." + "Pipe_3Liquid";
                                                                            if (itemChk.Key == keychk)
                                                                            {
                                                                                isSizeTB3 = true;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            //
            bool isSwapSize2To1 = panel.IsSwapSize1ToSize2(panel.SizeType, panel.Size1, panel.Size2);
            //
            foreach (var item in pList)
            {
                // Pass three: most size keys need a non-null fa.Size, and an element without a
                // size leaves the panel as it is for that key. The height and slope keys read
                // parameters instead.
                if (item.Check)
                {
                    // Each size key is applied in this pass; the flags from the previous pass
                    // decide which components come from the element and which stay as entered.
                    string key = "Route" + "." + "PipeSize";
                    if (item.Key == key)
                    {
                        // Route.PipeSize copies the whole size, with none of the per-component
                        // keeping done for the width, height and refrigerant keys.
                        if (!(fa.Size is null))
                        {
                            // サイズがこの時点でどんな状態ならオリジナルを復元するかの判定関数
                            if (fa.UnfixedSize)
                            {
                                // Outside plan mode an unfixed size skips the entry entirely
                                // through continue, so ConnectSizeMode and editSize stay
                                // unchanged. In plan mode only the size check box is cleared, and
                                // the element's size is not copied.
                                if (!ValleLia.Application.PlanMode)
                                {
                                    continue;
                                }
                                panel.SizeCheckBoxChecked = false;
                            }
                            else
                            {
                                this.SetSize(fa.Size);
                                panel.SizeCheckBoxChecked = true;
                            }
                            // In both the fixed and the plan-mode unfixed cases,
                            // size-by-connection is turned off and the size counts as edited.
                            panel.ConnectSizeMode = false;
                            editSize = true;
                        }
                    }
                    else
                    {
                        key = "Route" + "." + "Duct_W";
                        if (item.Key == key)
                        {
                            if (!(fa.Size is null))
                            {
                                if (fa.UnfixedSize)
                                {
                                    if (!ValleLia.Application.PlanMode)
                                    {
                                        continue;
                                    }
                                    panel.SizeCheckBoxChecked = false;
                                }
                                else
                                {
                                    // Width is applied only when the current size type is a
                                    // rectangular duct; otherwise nothing is copied but the size
                                    // still counts as edited.
                                    if (Size.IsRectDuctCategory(panel.SizeType))
                                    {
                                        double size2 = panel.Size2;
                                        // SetSize overwrites both values, so the height is saved
                                        // and restored. It comes from the element only when the
                                        // type changed and the user did not also check height; for
                                        // example, with panel height 300, element 400 and height
                                        // not checked after a type change, size2 becomes 400.
                                        if (pType != panel.SizeType && !isSizeTB1)
                                        {
                                            // pType was read before any entry was applied, so this
                                            // comparison also sees type changes made by earlier
                                            // entries in this pass, for example a PipeSize entry
                                            // listed before Duct_W.
                                            size2 = fa.Size.Value2;
                                        }
                                        this.SetSize(fa.Size);
                                        panel.Size2 = size2;
                                        panel.SizeCheckBoxChecked = true;
                                    }
                                }
                                // These two lines also run when the size type is not a rectangular
                                // duct, so the size counts as edited even though nothing was
                                // copied.
                                panel.ConnectSizeMode = false;
                                editSize = true;
                            }
                        }
                        else
                        {
                            key = "Route" + "." + "Duct_H";
                            if (item.Key == key)
                            {
                                if (!(fa.Size is null))
                                {
                                    if (fa.UnfixedSize)
                                    {
                                        if (!ValleLia.Application.PlanMode)
                                        {
                                            continue;
                                        }
                                        panel.SizeCheckBoxChecked = false;
                                    }
                                    else
                                    {
                                        // Mirror of the width case: the width is kept unless the
                                        // type changed and width was not checked too.
                                        if (Size.IsRectDuctCategory(panel.SizeType))
                                        {
                                            double size1 = panel.Size1;
                                            if (pType != panel.SizeType && !isSizeLR)
                                            {
                                                // For example, with panel width 500, element width
                                                // 600, a type change and Duct_W not checked, size1
                                                // becomes 600 and is written back after SetSize.
                                                size1 = fa.Size.Value1;
                                            }
                                            this.SetSize(fa.Size);
                                            panel.Size1 = size1;
                                            panel.SizeCheckBoxChecked = true;
                                        }
                                    }
                                    panel.ConnectSizeMode = false;
                                    editSize = true;
                                }
                            }
                            else
                            {
                                // RackW and ElRackW run the same code.
                                key = "Route" + "." + "RackW";
                                string keyEl = "Route" + "." + "ElRackW";
                                if (item.Key == key || item.Key == keyEl)
                                {
                                    // Rack widths are applied only for electrical size categories,
                                    // and here the unfixed-size check is not made.
                                    if (!(fa.Size is null) && Size.IsElCategory(panel.SizeType))
                                    {
                                        // As in the duct case, the height is kept, but the size
                                        // check box is not touched here.
                                        double size2 = panel.Size2;
                                        if (pType != panel.SizeType && !isSizeTB1)
                                        {
                                            size2 = fa.Size.Value2;
                                        }
                                        // The as cast gives null when the ID does not resolve to a
                                        // PartsSubSet, and then the busduct exchange is skipped.
                                        PartsSubSet subSet = this.FindEntity(panel.PartsSubSetID) as PartsSubSet;
                                        // For an element that is not an ElRack, er is null and the
                                        // copied size is used unchanged.
                                        ElRack er = fa as ElRack;
                                        // A copy is modified so the element's own Size is not
                                        // changed by the busduct exchange.
                                        Size sizeDefault = new Size();
                                        sizeDefault.Copy(fa.Size);
                                        // For fixed-size busduct subsets the size is mapped onto
                                        // the subset's size list, taking the element's side cover
                                        // into account.
                                        if (!(er is null) && !(subSet is null) && subSet.IsElFixSizeBusduct())
                                        {
                                            // The exchanged size replaces the copy, and Size2 is
                                            // still restored from size2 afterwards.
                                            sizeDefault = Size.ExchangeBusductSize(subSet.GetBusductSizeList(), sizeDefault, er.GetBusductSideCoverSize());
                                        }
                                        this.SetSize(sizeDefault);
                                        panel.Size2 = size2;
                                        panel.ConnectSizeMode = false;
                                        // Unlike the duct keys, a failed category check here
                                        // leaves ConnectSizeMode and editSize unchanged, because
                                        // both lines sit inside the check.
                                        editSize = true;
                                    }
                                }
                                else
                                {
                                    // RackH and ElRackH share this branch and mirror the rack
                                    // width case, keeping Size1 instead of Size2.
                                    key = "Route" + "." + "RackH";
                                    keyEl = "Route" + "." + "ElRackH";
                                    if (item.Key == key || item.Key == keyEl)
                                    {
                                        if (!(fa.Size is null) && Size.IsElCategory(panel.SizeType))
                                        {
                                            double size1 = panel.Size1;
                                            if (pType != panel.SizeType && !isSizeLR)
                                            {
                                                size1 = fa.Size.Value1;
                                            }
                                            // The same subset and ElRack lookups as in the width
                                            // branch; either one being null skips the exchange.
                                            PartsSubSet subSet = this.FindEntity(panel.PartsSubSetID) as PartsSubSet;
                                            ElRack er = fa as ElRack;
                                            Size sizeDefault = new Size();
                                            sizeDefault.Copy(fa.Size);
                                            if (!(er is null) && !(subSet is null) && subSet.IsElFixSizeBusduct())
                                            {
                                                sizeDefault = Size.ExchangeBusductSize(subSet.GetBusductSizeList(), sizeDefault, er.GetBusductSideCoverSize());
                                            }
                                            this.SetSize(sizeDefault);
                                            panel.Size1 = size1;
                                            panel.ConnectSizeMode = false;
                                            editSize = true;
                                        }
                                    }
                                    else
                                    {
                                        key = "Route" + "." + "Pipe_Gas";
                                        if (item.Key == key)
                                        {
                                            if (!(fa.Size is null))
                                            {
                                                if (fa.UnfixedSize)
                                                {
                                                    if (!ValleLia.Application.PlanMode)
                                                    {
                                                        continue;
                                                    }
                                                    panel.SizeCheckBoxChecked = false;
                                                }
                                                else if (Size.IsRefrigerantPipe2Category(panel.SizeType))
                                                {
                                                    // Size2 is kept unless the type changed and
                                                    // Pipe_Liquid was not checked; in that case Size2
                                                    // takes the element's GasInside.
                                                    double size2 = panel.Size2;
                                                    if (pType != panel.SizeType && !isSizeT2B1)
                                                    {
                                                        size2 = fa.Size.GasInside;
                                                    }
                                                    this.SetSize(fa.Size);
                                                    panel.Size2 = size2;
                                                    // Recomputes the derived refrigerant sizes after the
                                                    // manual value has been restored.
                                                    panel.SetRefrigerantPipSize();
                                                    panel.SizeCheckBoxChecked = true;
                                                }
                                                panel.ConnectSizeMode = false;
                                                editSize = true;
                                            }
                                        }
                                        else
                                        {
                                            key = "Route" + "." + "Pipe_Liquid";
                                            if (item.Key == key)
                                            {
                                                if (!(fa.Size is null))
                                                {
                                                    if (fa.UnfixedSize)
                                                    {
                                                        if (!ValleLia.Application.PlanMode)
                                                        {
                                                            continue;
                                                        }
                                                        panel.SizeCheckBoxChecked = false;
                                                    }
                                                    else if (Size.IsRefrigerantPipe2Category(panel.SizeType))
                                                    {
                                                        // Size1 is kept unless the type changed and Pipe_Gas
                                                        // was not checked; in that case Size1 takes the
                                                        // element's LiquidInside.
                                                        double size1 = panel.Size1;
                                                        if (pType != panel.SizeType && !isSizeT2B2)
                                                        {
                                                            size1 = fa.Size.LiquidInside;
                                                        }
                                                        this.SetSize(fa.Size);
                                                        panel.Size1 = size1;
                                                        panel.SetRefrigerantPipSize();
                                                        panel.SizeCheckBoxChecked = true;
                                                    }
                                                    panel.ConnectSizeMode = false;
                                                    editSize = true;
                                                }
                                            }
                                            else
                                            {
                                                key = "Route" + "." + "Pipe_InGas";
                                                if (item.Key == key)
                                                {
                                                    if (!(fa.Size is null))
                                                    {
                                                        if (fa.UnfixedSize)
                                                        {
                                                            if (!ValleLia.Application.PlanMode)
                                                            {
                                                                continue;
                                                            }
                                                            panel.SizeCheckBoxChecked = false;
                                                        }
                                                        else if (Size.IsRefrigerantPipe3Category(panel.SizeType))
                                                        {
                                                            // Size1 comes from the element. Size2 is kept unless
                                                            // the type changed and Pipe_OutGas was not checked,
                                                            // and Size3 is kept unless the type changed and
                                                            // Pipe_3Liquid was not checked. Either fallback uses
                                                            // GasInside.
                                                            double size2 = panel.Size2;
                                                            double size3 = panel.Size3;
                                                            if (pType != panel.SizeType)
                                                            {
                                                                if (!isSizeTB2)
                                                                {
                                                                    size2 = fa.Size.GasInside;
                                                                }
                                                                if (!isSizeTB3)
                                                                {
                                                                    size3 = fa.Size.GasInside;
                                                                }
                                                            }
                                                            this.SetSize(fa.Size);
                                                            panel.Size2 = size2;
                                                            panel.Size3 = size3;
                                                            panel.SetRefrigerantPipSize();
                                                            panel.SizeCheckBoxChecked = true;
                                                        }
                                                        panel.ConnectSizeMode = false;
                                                        editSize = true;
                                                    }
                                                }
                                                else
                                                {
                                                    key = "Route" + "." + "Pipe_OutGas";
                                                    if (item.Key == key)
                                                    {
                                                        if (!(fa.Size is null))
                                                        {
                                                            if (fa.UnfixedSize)
                                                            {
                                                                if (!ValleLia.Application.PlanMode)
                                                                {
                                                                    continue;
                                                                }
                                                                panel.SizeCheckBoxChecked = false;
                                                            }
                                                            else if (Size.IsRefrigerantPipe3Category(panel.SizeType))
                                                            {
                                                                // Size2 comes from the element. Size1 falls back to
                                                                // Gas2Inside on a type change when Pipe_InGas is
                                                                // unchecked, and Size3 does the same when
                                                                // Pipe_3Liquid is unchecked.
                                                                double size1 = panel.Size1;
                                                                double size3 = panel.Size3;
                                                                if (pType != panel.SizeType)
                                                                {
                                                                    if (!isSizeTB)
                                                                    {
                                                                        size1 = fa.Size.Gas2Inside;
                                                                    }
                                                                    if (!isSizeTB3)
                                                                    {
                                                                        size3 = fa.Size.Gas2Inside;
                                                                    }
                                                                }
                                                                this.SetSize(fa.Size);
                                                                panel.Size1 = size1;
                                                                panel.Size3 = size3;
                                                                panel.SetRefrigerantPipSize();
                                                                panel.SizeCheckBoxChecked = true;
                                                            }
                                                            panel.ConnectSizeMode = false;
                                                            editSize = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        key = "Route" + "." + "Pipe_3Liquid";
                                                        if (item.Key == key)
                                                        {
                                                            if (!(fa.Size is null))
                                                            {
                                                                if (fa.UnfixedSize)
                                                                {
                                                                    if (!ValleLia.Application.PlanMode)
                                                                    {
                                                                        continue;
                                                                    }
                                                                    panel.SizeCheckBoxChecked = false;
                                                                }
                                                                else if (Size.IsRefrigerantPipe3Category(panel.SizeType))
                                                                {
                                                                    // Size3 comes from the element. Size1 and Size2 fall
                                                                    // back to LiquidInside on a type change, checked
                                                                    // against Pipe_InGas and Pipe_OutGas respectively.
                                                                    double size1 = panel.Size1;
                                                                    double size2 = panel.Size2;
                                                                    if (pType != panel.SizeType)
                                                                    {
                                                                        if (!isSizeTB)
                                                                        {
                                                                            size1 = fa.Size.LiquidInside;
                                                                        }
                                                                        if (!isSizeTB2)
                                                                        {
                                                                            size2 = fa.Size.LiquidInside;
                                                                        }
                                                                    }
                                                                    this.SetSize(fa.Size);
                                                                    panel.Size1 = size1;
                                                                    panel.Size2 = size2;
                                                                    panel.SetRefrigerantPipSize();
                                                                    panel.SizeCheckBoxChecked = true;
                                                                }
                                                                panel.ConnectSizeMode = false;
                                                                editSize = true;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // From here the keys are tested one after another,
                                                            // not nested. Height, TopHeight and Slope always end
                                                            // with continue, while BottomHeight does so only
                                                            // when the chain flag is set.
                                                            key = "Route" + "." + "Height";
                                                            // A plain height means the centre of the route; when
                                                            // the chain has an SIZE_LRH size, this branch is
                                                            // skipped and the key is handled below as a bottom
                                                            // height.
                                                            if (item.Key == key && !chainedExistSizeLRHFlag)
                                                            {
                                                                string valueHeightZ = null;
                                                                if (fa.GetParameter(item.Key1, ref valueHeightZ))
                                                                {
                                                                    double height = StringConvert.ToDouble(valueHeightZ);
                                                                    // Only the Z of this point is set and read.
                                                                    Point offset = new Point();
                                                                    double floorLevel = 0;

                                                                    offset.Z = height;
                                                                    // The stored value is relative to the floor, so the
                                                                    // floor level is added; for example, floor level
                                                                    // 3000 and stored 2500 give a panel height of 5500.
                                                                    this.FloorHeightSetting.GetFloorLevel(floorName, ref floorLevel);
                                                                    this.SetPanelHeight(floorLevel + offset.Z);
                                                                    settingPanel.ConnectHeightMode = false;
                                                                    editHeight = true;
                                                                    settingPanel.VerticalAlignment = 0;  //  中央側
                                                                }
                                                                // The continue happens even when the parameter read
                                                                // fails, so later height keys never see this item.
                                                                continue;
                                                            }
                                                            key = "Route" + "." + "TopHeight";
                                                            if (item.Key == key)
                                                            {
                                                                // Like Height, this adds the stored value to the
                                                                // floor level; for example, floor 3000 and stored
                                                                // 2800 give 5800. It applies whether or not the
                                                                // chain flag is set.
                                                                string valueTopHeightZ = null;
                                                                if (fa.GetParameter(item.Key1, ref valueTopHeightZ))
                                                                {
                                                                    double topHeight = StringConvert.ToDouble(valueTopHeightZ);
                                                                    Point offset = new Point();
                                                                    double floorLevel = 0;
                                                                    offset.Z = topHeight;
                                                                    this.FloorHeightSetting.GetFloorLevel(floorName, ref floorLevel);
                                                                    this.SetPanelHeight(floorLevel + offset.Z);
                                                                    // 高さ
                                                                    settingPanel.ConnectHeightMode = false;  // 高さを指定する
                                                                    editHeight = true;
                                                                    // 1 aligns to the top of the route.
                                                                    settingPanel.VerticalAlignment = 1;  // 左右中央 //  天井側
                                                                }
                                                                continue;
                                                            }
                                                            key = "Route" + "." + "BottomHeight";
                                                            // This branch also takes "Route.Height" when the
                                                            // chain has SIZE_LRH; a BottomHeight key without
                                                            // that flag falls through and changes nothing.
                                                            if (item.Key == key || (item.Key == "Route" + "." + "Height" && chainedExistSizeLRHFlag))
                                                            {
                                                                if (chainedExistSizeLRHFlag)
                                                                {
                                                                    // Here a Route.Height entry is read through its own
                                                                    // Key1 and placed as a bottom height; for example,
                                                                    // floor level 0 and stored 2400 give 2400 with
                                                                    // bottom alignment.
                                                                    string valueHeight = null;
                                                                    if (fa.GetParameter(item.Key1, ref valueHeight))
                                                                    {
                                                                        double bottomHeight = StringConvert.ToDouble(valueHeight);
                                                                        Point offset = new Point();
                                                                        double floorLevel = 0;

                                                                        offset.Z = bottomHeight;
                                                                        this.FloorHeightSetting.GetFloorLevel(floorName, ref floorLevel);
                                                                        this.SetPanelHeight(floorLevel + offset.Z);
                                                                        // 高さ
                                                                        settingPanel.ConnectHeightMode = false;  // 高さを指定する
                                                                        editHeight = true;
                                                                        // 2 aligns to the bottom of the route.
                                                                        settingPanel.VerticalAlignment = 2;  // 下側配置
                                                                    }
                                                                    continue;
                                                                }
                                                            }
                                                            key = "Route" + "." + "Slope";
                                                            if (item.Key == key)
                                                            {
                                                                // The slope is passed to the angle panel as text; no
                                                                // numeric parse happens here.
                                                                string valueSlope = null;
                                                                if (fa.GetParameter(item.Key1, ref valueSlope))
                                                                {
                                                                    // An empty slope leaves the palette's slope in
                                                                    // place; the direction is always reset to forward.
                                                                    if (!string.IsNullOrEmpty(valueSlope))
                                                                    {
                                                                        angleSettingPanel.SlopeText = valueSlope;
                                                                        angleSettingPanel.SlopeReverse = false;
                                                                        editSlope = true;
                                                                    }
                                                                }
                                                                continue;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            //
            bool isSwapSize2To1After = panel.IsSwapSize1ToSize2(panel.SizeType, panel.Size1, panel.Size2);
            // If applying sizes flipped the 1/2 order for a swap-capable size type, the sizes are
            // swapped back so their meaning stays as before.
            if (panel.IsSwapSizeCategory(panel.SizeType) && isSwapSize2To1After != isSwapSize2To1)
            {
                panel.SwapSize1ToSize2(panel.SizeType);
            }
            // GC.KeepAlive only keeps this instance reachable up to this point; it changes no
            // state and no result, here or in the other methods.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Shows the step prompt: a branch prompt while adding at the first point, a create prompt
        /// before the second point, and from the second point on the message is left as it was.
        /// </summary>
        private void SetOperationMessage(int count)
        {
            // In add mode only the first point gets the branch prompt; in add mode at count 1,
            // control falls to the create prompt below.
            if (addMode && count == 0)
            {
                switch (this.materialMode)
                {
                    case 1:  // ダクト
                        OperationMessage = "枝ダクトを取り出す位置を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";
                        break;
                    default:
                        // Modes above 1 are the electrical routes (rack, conduit and so on); a
                        // negative mode falls back to the pipe prompt.
                        if (this.materialMode > 1)
                        {
                            OperationMessage = "ケーブルラック等の枝を取り出す位置を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";
                        }
                        else
                        {
                            OperationMessage = "枝管を取り出す位置を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";
                        }
                        break;
                }
            }
            else
            {
                // Any count below 2 gets the create prompt, including 0 outside add mode and any
                // negative value. For example, materialMode 3 fills the placeholder with the cable
                // duct name from GetMaterialMessage.
                if (count < 2)
                {
                    string opeFormat = "{0}を作成する位置を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";
                    string material = this.GetMaterialMessage();
                    OperationMessage = String.Format(opeFormat, material);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Maps materialMode to the route name shown in prompts; any unlisted mode is shown as
        /// pipe.
        /// </summary>
        private string GetMaterialMessage()
        {
            // Cases 7 and 8 are out of numeric order, but each case returns on its own, so the
            // order has no effect; 0 and any unlisted value reach default.
            switch (this.materialMode)
            {
                case 1:
                    return "ダクト";
                case 2:
                    return "ケーブルラック";
                case 3:
                    return "ケーブルダクト";
                case 4:
                    return "レースウェイ";
                case 5:
                    return "バスダクト";
                case 6:
                    return "電線管";
                case 8:
                    return "ケーブル";
                case 7:
                    return "ケーブルラック等";
                default:
                    return "配管";
            }
        }

        /// <summary>
        /// Builds the cursor tooltip anew on each call: the purpose at a connect end, then
        /// position, height, flow and the no-connect reminder, in that order.
        /// </summary>
        private void UpdateToolTipText(SelectedPoint tempItem, ChainedItem chainedItem)
        {
            // tempItem and selectPoint are dereferenced without null checks, so both must be
            // non-null when this is called.
            selectPoint.ToolTipText = "";
            if (!(tempItem.SearchPointItem is null))
            {
                // A purpose line is added only for a connect-point snap whose item is a
                // SearchConnectPoint at a connect end; other snaps add nothing here.
                if (tempItem.SearchPointItem.OSnapType == OSnapType.CONNECTPOINT)
                {
                    SearchConnectPoint point = tempItem.SearchPointItem as SearchConnectPoint;
                    if (!(point is null))
                    {
                        if (point.ConnectEnd)
                        {
                            string purpose = point.Purpose;
                            string purposeText = ValleLia.Application.PurposeList.GetDisplayNameOfPurposeType(purpose);
                            // An empty display name is shown as "unset" so the line is never
                            // blank.
                            if (string.IsNullOrEmpty(purposeText))
                            {
                                purposeText = "未設定";
                            }
                            selectPoint.ToolTipText += "用途：" + purposeText + "\n";
                        }
                    }
                }
            }
            // When a chained item is given, it takes priority: position and height come from the
            // connection, not from the cursor point.
            if (!(chainedItem is null))
            {
                if (!(tempItem.Viewport is null))
                {
                    // The position text comes from the base line list chosen by the viewport's ID;
                    // no viewport means no position line.
                    selectPoint.ToolTipText += get_ArchiBaseLineList(tempItem.Viewport.ID).GetPositionText(chainedItem.Point, 2) + "\n";
                }
                // With a connection, the height shown is the connection point less the offset for
                // the current vertical alignment, so it matches the height the palette would use.
                Point offset = Container.GetOffsetVectorV(Point.Empty, chainedItem.Vector, chainedItem, settingPanel.VerticalAlignment);
                // For example, a connection Z of 3200 and an alignment offset Z of 200 give 3000,
                // which is then formatted against the palette's base floor.
                double diffHeight = chainedItem.Point.Z - offset.Z;
                // No newline follows the height; the flow and no-connect lines each start with
                // their own newline.
                selectPoint.ToolTipText += FloorHeightSetting.GetHeightText(settingPanel.BaseFloorName, diffHeight);
            }
            else
            {
                if (!(tempItem.Viewport is null))
                {
                    selectPoint.ToolTipText += get_ArchiBaseLineList(tempItem.Viewport.ID).GetPositionText(tempItem.Point, 2) + "\n";
                }
                // Height is taken from the cursor only in views whose base axis is not Z; in plan
                // views, or with no viewport, the palette height is shown.
                if (!( (tempItem.Viewport is null) || (tempItem.Viewport.BaseAxis == Axis.Z) ))
                {
                    selectPoint.ToolTipText += FloorHeightSetting.GetHeightText(settingPanel.BaseFloorName, tempItem.Point.Z);
                }
                else
                {
                    // A null settingPanel adds nothing, so the tooltip ends with the position
                    // line's newline or is still empty.
                    if (!( settingPanel is null))
                    {
                        selectPoint.ToolTipText += StringConvert.ToStringFromHeight(settingPanel.BaseFloorName, settingPanel.RouteHeight);
                    }
                }
            }
            int materialType = this.materialMode;
            // Flow is shown in l/min for pipes (mode 0) and air volume in m³/h for ducts (mode 1),
            // each only once its value has been set.
            if (materialType == 0 && this.isSetFlowVolume)
            {
                // 配管の場合の流量表示
                double volume = this.HvacMeasurePanel.FlowVolume;
                // double.ToString uses the current culture, so the decimal separator follows it;
                // for example, 12.5 gives a line ending in "12.5 l/min".
                selectPoint.ToolTipText += "\n" + volume.ToString() + " l/min";
            }
            else if (materialType == 1 && this.isSetAirVolume)
            {
                // ダクトの場合の流量表示
                double volume = this.HvacMeasurePanel.AirVolume;
                selectPoint.ToolTipText += "\n" + volume.ToString() + " m³/h";
            }
            //
            if (!(conditionPanel is null))
            {
                // A null conditionPanel, or NoConnect turned off, adds no reminder.
                if (conditionPanel.NoConnect)
                {
                    // The reminder appears only while a facility entity is under the cursor; empty
                    // space or other entity types add nothing.
                    if (tempItem.SearchEntity is FacilityEntity fa)
                    {
                        // The no-connect reminder is shown over routes, and over machines only
                        // when snapped to a connect point.
                        if (!fa.IsMachine() || tempItem.SearchOSnapType == OSnapType.CONNECTPOINT)
                        {
                            selectPoint.ToolTipText += "\n" + "「他のルートに接続しない」がオンになっています。（Shift+Spaceで切り替えます）";
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the chained item at the current connection, or null when the connected ID is not
        /// a facility element.
        /// </summary>
        private ChainedItem GetChainedItemForToolTip()
        {
            // The is test turns a missing or non-facility entity into a null result. For a
            // facility element, connectNo picks the chained item, which is returned without a
            // check.
            if (FindEntity(connectID) is FacilityEntity fa)
            {
                ChainedItem ci = fa.get_ChainedItem(connectNo);
                GC.KeepAlive(this);
                return ci;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Returns a purpose type only for a non-junction node with no purpose set, read from the
        /// junction at one end of its route; otherwise it returns null.
        /// </summary>
        private string GetNextNodesPurposeType(ContainerNode node)
        {
            string nodesPurposeType = null;
            // A null node or a junction node returns null at once.
            if ( !(node is null) && !node.IsJunction())
            {
                Purpose selectPurpose = FindEntity(node.PurposeID) as Purpose;
                // A node with a set purpose returns null; a PurposeID that resolves to no Purpose
                // counts as unset.
                if ( selectPurpose is null || selectPurpose.IsNoSetting())
                {
                    ContainerNode routeNode = null;
                    // A node that is not a route is used only if it is an edge node, through its
                    // route 0; any other non-route node gives null.
                    if (!node.IsRoute())
                    {
                        if (node.IsEdgeNode())
                        {
                            routeNode = node.GetRouteNode(0);
                        }
                    }
                    else
                    {
                        routeNode = node;
                    }
                    if ( !(routeNode is null))
                    {
                        List<ContainerNode> points = routeNode.GetNodes_BentnessNode();
                        // A null point list returns null.
                        if ( !( points is null))
                        {
                            // More than two points are needed because points[1] is used as the
                            // port neighbour of the junction.
                            if (points.Count > 2)
                            {
                                // The route is reversed so that a junction at the far end becomes
                                // index 0; a junction at the near end is used as is.
                                if (points[points.Count - 1].IsJunction())
                                {
                                    // When both ends are junctions the far end wins, because the
                                    // reversal happens first. For example, [J1, a, J2] becomes
                                    // [J2, a, J1], and J2's port toward a is used.
                                    points.Reverse();
                                }
                                if (points[0].IsJunction())
                                {
                                    if (FindEntity(points[0].ID) is FacilityEntity fa)
                                    {
                                        // GetPortNo(points[1]) picks the junction port that faces
                                        // the route's next point; the result is cast to short for
                                        // get_ChainedItem.
                                        ChainedItem ci = fa.get_ChainedItem((short)points[0].GetPortNo(points[1]));
                                        if ( !( ci is null))
                                        {
                                            // A chained item with an empty purpose name leaves the
                                            // result null.
                                            if (!string.IsNullOrEmpty(ci.PurposeName))
                                            {
                                                nodesPurposeType = GetPurposeType(ci, fa);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return nodesPurposeType;
        }

        /// <summary>
        /// Keeps the selected layer if it is visible and already matches the purpose; otherwise it
        /// switches to the first layer linked to a matching purpose and never creates a layer.
        /// </summary>
        private void SetLayerFromPurposeType(string purposeType)
        {
            // A null or empty type changes nothing.
            if (string.IsNullOrEmpty(purposeType))
            {
                GC.KeepAlive(this);
                return;
            }
            Layer layer = LayerPanel.SelectedLayer;
            if ( !(layer is null))
            {
                uint lid = layer.ID;
                // Visibility is tested against CurrentViewport, so a hidden selected layer is
                // replaced even if its purpose matches.
                if (IsLayerDisplay(lid, CurrentViewport))
                {
                    // Matching goes through CheckPurposeType, so for a conduit type any purpose of
                    // that kind keeps the layer.
                    if (FindEntity(layer.PurposeID) is Purpose p && CheckPurposeType(p, purposeType))
                    {
                        return;
                    }
                }
            }
            // Purposes are tried in the order FindEntities returns them. A matching purpose with
            // no layer is skipped and the search goes on; if none has a layer, the selected layer
            // stays as it is.
            foreach (var item in FindEntities(typeof(Purpose)).Values)
            {
                if (item as Purpose is Purpose pp && CheckPurposeType(pp, purposeType))
                {
                    Layer purposeLayer = GetLayerFromPurposeID(item.ID);
                    if ( !(purposeLayer is null))
                    {
                        SetLayerFromLayerID(purposeLayer.ID);
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The three electrical conduit types are matched by kind of purpose rather than by exact
        /// name; every other type must match the name exactly.
        /// </summary>
        private bool CheckPurposeType(Purpose purpose, string purposeType)
        {
            bool matches;
            // For these three names, a purpose whose own PurposeType differs still matches as long
            // as its kind check holds.
            if (purposeType == "厚鋼電線管")
            {
                matches = purpose.IsElPipeThick();
            }
            else if (purposeType == "薄鋼電線管")
            {
                matches = purpose.IsElPipeThin();
            }
            else if (purposeType == "電気可とう管")
            {
                matches = purpose.IsElPipe();
            }
            else
            {
                // This is ordinary string equality, an ordinal comparison, so case and every
                // character must match.
                matches = (purpose.PurposeType == purposeType);
            }
            GC.KeepAlive(this);
            return matches;
        }

        /// <summary>
        /// Unlike SetLayerFromPurposeType, this does not check visibility, and it creates a layer
        /// for the first matching purpose that has none; it returns 0 for an empty type or when no
        /// purpose matches.
        /// </summary>
        private uint GetLayerFromPurposeType( string purposeType )
        {
            if (string.IsNullOrEmpty(purposeType) )
            {
                GC.KeepAlive( this );
                return (uint)0;
            }
            Layer layer = LayerPanel.SelectedLayer;
            if (!(layer is null))
            {
                // A selected layer with no purpose, or with a non-matching one, falls through to
                // the search over all purposes.
                if (FindEntity(layer.PurposeID) is Purpose p && CheckPurposeType( p, purposeType ) )
                {
                    return layer.ID;
                }
            }
            foreach ( var item in FindEntities( typeof(Purpose)).Values )
            {
                if (item as Purpose is Purpose pp && CheckPurposeType( pp, purposeType))
                {
                    // The existing layer is tried first, so CreateLayerFromPurposeType runs only
                    // for a matching purpose that has no layer yet.
                    layer = GetLayerFromPurposeID( item.ID );
                    if ( !(layer is null))
                    {
                        GC.KeepAlive( this );
                        return layer.ID;
                    }
                    GC.KeepAlive( this );
                    // Only the first matching purpose is considered; later matches are never
                    // reached.
                    return CreateLayerFromPurposeType( pp );
                }
            }
            // This is reached only when no purpose matches, including when there are no purposes
            // at all.
            return (uint)0;
        }

        /// <summary>
        /// Only pipe (0) and duct (1) have a default unset purpose; the other modes return 0.
        /// </summary>
        private uint GetLayerFromPurposeType()
        {
            // Pipe and duct go through the string overload, so their unset-purpose layer may be
            // created if it does not exist yet.
            switch (materialMode)
            {
                case 0:  // メイン配管
                    return GetLayerFromPurposeType("未設定の配管");
                case 1:  // ダクト
                    return GetLayerFromPurposeType("未設定のダクト");
            }
            return (uint)0;
        }
    }
}
