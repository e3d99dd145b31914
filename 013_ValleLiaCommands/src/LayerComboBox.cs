/*
 * A combo-box value control that shows one selected drawing layer and, when dropped down, passes
 * its layer list and layer masks to a DropDownLayerComboBox popup. The masks are one all-mask, one
 * item per layout and one per viewport linked to its layout through Parent. Callers fill them with
 * SetAllMask, AddLayoutMask and SetCurrentLayoutMask, then keep them current with UpdateMask or
 * SetNewLayerMask. Popup events flow back into the control: a picked item becomes SelectedLayer,
 * which rebuilds the list and raises SelectedChanged. Mask events set the active mask or raise the
 * UpdateDrawEntity flags. The closed box paints the selected layer's display and search state for
 * the current layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands
{
    /// <summary>
    /// Design-time designer that hides the listed properties from the property grid, because the
    /// constructor or runtime code sets them rather than the designer.
    /// </summary>
    public class LayerComboBoxDesigner : ValueBoxDesigner
    {
        protected override void PostFilterProperties(System.Collections.IDictionary properties)
        {
            base.PostFilterProperties(properties);

            properties.Remove("Style");
            properties.Remove("OwnerDropDown");
            properties.Remove("OwnerDrawItem");
            properties.Remove("Layers");
            properties.Remove("SelectedLayer");
            properties.Remove("ActiveMask");
            properties.Remove("Layer");
        }
    }

    [Designer(typeof(LayerComboBoxDesigner))]
    public class LayerComboBox : ValueBox
    {
        /// <summary>
        /// Stays null until Layers is assigned, so AddLayer needs Layers set first or the Add call
        /// has no list to add to.
        /// </summary>
        private List<Layer> layers = null;

        /// <summary>
        /// Order-preserving copy of layers with duplicates dropped; the indexer, keyboard
        /// navigation, name lookup and drop-down index mapping all work on this list, not on
        /// layers.
        /// </summary>
        private List<Layer> list = new List<Layer>();
        private Layer selectedLayer = null;
        public Colors Colors = null;
        public string ValueType;
        public Command Command = null;
        public bool ReverseFolder = false;

        private DropDownLayerComboBox.MaskItem allMask = new DropDownLayerComboBox.MaskItem();
        private List<DropDownLayerComboBox.MaskItem> allLayoutMasks = new List<DropDownLayerComboBox.MaskItem>();
        private List<DropDownLayerComboBox.MaskItem> allViewMasks = new List<DropDownLayerComboBox.MaskItem>();
        /// <summary>
        /// The constructor, SetCurrentLayoutMask and SetActiveMask each fall back to a non-null
        /// item, so Display, Search, OnDrawItem and OnDropDown dereference these without checks.
        /// </summary>
        private DropDownLayerComboBox.MaskItem currentLayoutMask = null;
        private DropDownLayerComboBox.MaskItem activeMask = null;

        /// <summary>
        /// Set by popup events and reset by its MaskChangedFlagClear event; callers read them
        /// through the UpdateDrawEntity properties.
        /// </summary>
        private bool updateDrawEntityAll = false;
        private bool updateDrawEntityCurrentLayout = false;


        public event LayerComboBoxMaskStateChangedEventHandler MaskStateChanged = null;
        public DropDownLayerComboBox.MaskItem AllMask { get { return allMask; } }
        public List<DropDownLayerComboBox.MaskItem> AllLayoutMasks { get { return allLayoutMasks; } }
        public List<DropDownLayerComboBox.MaskItem> AllViewMasks { get { return allViewMasks; } }
        public bool UpdateDrawEntityAll { get { return updateDrawEntityAll; } }
        public bool UpdateDrawEntityCurrentLayout { get { return updateDrawEntityCurrentLayout; } }

        [Description("選択されているレイヤーが変更された場合に発生します。")]
        [Category("LayerComboBox")]
        [Browsable(true)]
#pragma warning disable S6664 // イベントを発生させる処理はメソッドに分けてください
        public event EventHandler SelectedChanged = null;
#pragma warning restore S6664 // イベントを発生させる処理はメソッドに分けてください

        /// <summary>
        /// Switches the base control into combo style with an owner drop-down and owner-drawn item,
        /// the modes whose hooks OnDropDown and OnDrawItem override. One empty mask item serves as
        /// both current and active mask until real masks are loaded.
        /// </summary>
        public LayerComboBox() : base()
        {
            Style = ValueBoxStyle.Combo;
            OwnerDropDown = true;
            OwnerDrawItem = true;
            DropDownLayerComboBox.MaskItem mask = new DropDownLayerComboBox.MaskItem();
            currentLayoutMask = mask;
            activeMask = mask;
        }

        // レイヤー追加
        public void AddLayer(Layer layer)
        {
            layers.Add(layer);
            // Rebuilds the deduplicated list; unlike the Layers setter this does not repaint.
            UpdateList();
        }

        public void SetAllMask(uint id, string name, Mask mask)
        {
            allMask.ID = id;
            allMask.Name = name;
            allMask.BackColor = Application.SystemColors.LayerMaskAll;
            // Fills the existing allMask.Mask object through CopyTo rather than replacing it, so
            // controls sharing this item through Copy see the new values.
            mask.CopyTo(allMask.Mask);
        }

        /// <summary>
        /// Adds one item for the layout and one per viewport, with Parent pointing at the layout
        /// item. Nothing checks for duplicates, so adding the same layout twice lists it twice;
        /// call ClearMask before reloading. Example name: layout "A" gives "レイアウト（ A ）".
        /// </summary>
        public void AddLayoutMask(Layout layout)
        {
            DropDownLayerComboBox.MaskItem mask = new DropDownLayerComboBox.MaskItem();
            mask.ID = layout.ID;
            mask.Name = "レイアウト" + "（ " + layout.Name + " ）";
            mask.BackColor = Application.SystemColors.LayerMaskLayout;
            layout.LayerMask.CopyTo(mask.Mask);
            allLayoutMasks.Add(mask);

            foreach (Viewport viewport in layout.ViewportList.List)
            {
                DropDownLayerComboBox.MaskItem m = new DropDownLayerComboBox.MaskItem();
                m.ID = viewport.ID;
                m.Name = "ビュー" + "（ " + viewport.Title + " ）";
                m.BackColor = Application.SystemColors.LayerMaskViewport;
                viewport.LayerMask.CopyTo(m.Mask);
                m.Parent = mask;
                allViewMasks.Add(m);
            }
        }

        /// <summary>
        /// Picks the first layout item whose ID matches; when none matches, a fresh empty item is
        /// used, so currentLayoutMask is never null. The active mask is always reset to this
        /// layout, so call this after AddLayoutMask.
        /// </summary>
        public void SetCurrentLayoutMask(uint id)
        {
            currentLayoutMask = null;
            if (allLayoutMasks != null)
            {
                for (int i = 0; i < allLayoutMasks.Count; i++)
                {
                    if (allLayoutMasks[i].ID == id)
                    {
                        currentLayoutMask = allLayoutMasks[i];
                        break;
                    }
                }
            }
            if (currentLayoutMask == null)
            {
                currentLayoutMask = new DropDownLayerComboBox.MaskItem();
            }
            activeMask = currentLayoutMask;
        }

        /// <summary>
        /// Leaves allMask, currentLayoutMask and activeMask untouched, so they may still point at
        /// removed items until SetCurrentLayoutMask runs again.
        /// </summary>
        public void ClearMask()
        {
            allLayoutMasks.Clear();
            allViewMasks.Clear();
        }

        /// <summary>
        /// Checks the all-mask, then the current layout, then every view item of any layout. The
        /// loop does not break, so the last view with a matching ID wins. An unknown ID falls back
        /// to the current layout, e.g. SetActiveMask(999) with no such item makes activeMask equal
        /// currentLayoutMask.
        /// </summary>
        public void SetActiveMask(uint id)
        {
            activeMask = null;
            if (id == allMask.ID)
            {
                activeMask = allMask;
            }
            else
            {
                if (id == currentLayoutMask.ID)
                {
                    activeMask = currentLayoutMask;
                }
                else
                {
                    for (int i = 0; i < allViewMasks.Count; i++)
                    {
                        if (id == allViewMasks[i].ID)
                        {
                            activeMask = allViewMasks[i];
                        }
                    }
                }
            }
            if (activeMask == null)
            {
                activeMask = currentLayoutMask;
            }
        }

        /// <summary>
        /// Copies only one layer's display, search, print and paint flags from mask into the item
        /// whose ID is maskID. View items count only when they belong to the current layout; if no
        /// item matches, nothing changes.
        /// </summary>
        public void SetNewLayerMask(uint layerID, uint maskID, Mask mask)
        {
            if (allMask.ID == maskID)
            {
                allMask.Mask.set_Display(layerID, mask.get_Display(layerID));
                allMask.Mask.set_Search(layerID, mask.get_Search(layerID));
                allMask.Mask.set_Print(layerID, mask.get_Print(layerID));
                allMask.Mask.set_Paint(layerID, mask.get_Paint(layerID));
            }
            else
            {
                if (currentLayoutMask.ID == maskID)
                {
                    currentLayoutMask.Mask.set_Display(layerID, mask.get_Display(layerID));
                    currentLayoutMask.Mask.set_Search(layerID, mask.get_Search(layerID));
                    currentLayoutMask.Mask.set_Print(layerID, mask.get_Print(layerID));
                    currentLayoutMask.Mask.set_Paint(layerID, mask.get_Paint(layerID));
                }
                else
                {
                    // Parent is always set for view items by AddLayoutMask, so m.Parent can be
                    // read directly.
                    if (allViewMasks != null)
                    {
                        foreach (DropDownLayerComboBox.MaskItem m in allViewMasks)
                        {
                            if (m.Parent.ID == currentLayoutMask.ID && m.ID == maskID)
                            {
                                m.Mask.set_Display(layerID, mask.get_Display(layerID));
                                m.Mask.set_Search(layerID, mask.get_Search(layerID));
                                m.Mask.set_Print(layerID, mask.get_Print(layerID));
                                m.Mask.set_Paint(layerID, mask.get_Paint(layerID));
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The parameter shadows the field, hence this.allMask below. Items are refreshed in place
        /// by ID; a layout or viewport the lookup returns null for keeps its old mask values.
        /// </summary>
        public void UpdateMask(Mask allMask, Layouts layouts, Viewports viewports)
        {
            allMask.CopyTo(this.allMask.Mask);

            foreach (DropDownLayerComboBox.MaskItem mask in allLayoutMasks)
            {
                Layout layout = layouts[mask.ID];
                if (layout != null)
                {
                    layout.LayerMask.CopyTo(mask.Mask);
                }
            }

            foreach (DropDownLayerComboBox.MaskItem mask in allViewMasks)
            {
                Viewport viewport = viewports[mask.ID];
                if (viewport != null)
                {
                    viewport.LayerMask.CopyTo(mask.Mask);
                }
            }

            // Repaints so the display and search icons reflect the new masks.
            Invalidate();
        }

        /// <summary>
        /// Shares references instead of cloning: both controls then use the same list, mask items
        /// and selection. UpdateList clears and refills the shared list from whichever control
        /// calls it. SelectedChanged is not raised and event subscribers are not copied.
        /// </summary>
        public void Copy(LayerComboBox sourceComboBox)
        {
            Colors = sourceComboBox.Colors;
            ValueType = sourceComboBox.ValueType;
            Command = sourceComboBox.Command;
            ReverseFolder = sourceComboBox.ReverseFolder;

            layers = sourceComboBox.layers;
            list = sourceComboBox.list;
            allMask = sourceComboBox.allMask;
            allLayoutMasks = sourceComboBox.allLayoutMasks;
            allViewMasks = sourceComboBox.allViewMasks;
            currentLayoutMask = sourceComboBox.currentLayoutMask;
            activeMask = sourceComboBox.activeMask;
            updateDrawEntityAll = sourceComboBox.updateDrawEntityAll;
            updateDrawEntityCurrentLayout = sourceComboBox.updateDrawEntityCurrentLayout;

            selectedLayer = sourceComboBox.selectedLayer;
            Invalidate();
        }

        [Browsable(false)]
        public List<Layer> Layers
        {
            get
            {
                return layers;
            }
            // Rebuilds the list and repaints; the current selection is kept even if it is no
            // longer in the new layers.
            set
            {
                layers = value;
                UpdateList();
                Refresh();
            }
        }

        [Browsable(false)]
        public Layer SelectedLayer
        {
            get
            {
                return selectedLayer;
            }
            set
            {
                // Compares references, so assigning the same layer again does no rebuild, repaint
                // or event.
                if ((selectedLayer != value))
                {
                    selectedLayer = value;
                    UpdateList();
                    Refresh();
                    OnSelectedChanged(EventArgs.Empty);
                }
            }
        }

        [Browsable(false)]
        public DropDownLayerComboBox.MaskItem ActiveMask { get { return activeMask; } }

        [DefaultValue("")]
        [Category("LayerComboBox")]
        [Browsable(true)]
        [Description("選択されたレイヤーを設定します。")]
        public string SelectedLayerName
        {
            get
            {
                // Empty string stands for no selection.
                string result = (SelectedLayer != null) ? (SelectedLayer.Name) : ("");

                return result;
            }
            set
            {
                // プロパティから設定されたとき無限ループにならないよう、最初に判定
                if (SelectedLayerName != value)
                {
                    // The first layer with the name wins. A name no layer has selects list[0]
                    // instead of clearing the selection; with an empty list nothing changes.
                    foreach (Layer layer in list)
                    {
                        if (layer.Name == value)
                        {
                            SelectedLayer = layer;
                            return;
                        }
                    }
                    if (list.Count > 0)
                    {
                        SelectedLayer = list[0];
                    }
                }
            }
        }

        /// <summary>
        /// Exposes the indexer under the member name "Layer", which the designer also hides.
        /// Out-of-range indexes return null rather than throwing.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Layer")]
        [Browsable(false)]
        public Layer this[int index]
        {
            get
            {
                Layer a;

                if ((index >= 0) && (index < list.Count))
                {
                    a = list[index];
                }
                else
                {
                    a = null;
                }

                return a;
            }
        }

        /// <summary>
        /// Tries an exact name and file match, then the first layer with the name from any file,
        /// then falls back to list[0]. Example: "A" exists in f1 and f2; SetLayer("f2","A") picks
        /// f2's, while SetLayer("f3","A") picks the first "A" and still returns true. Only the
        /// fallback returns false.
        /// </summary>
        public bool SetLayer(string filename, string layerName)
        {
            foreach (Layer a in list)
            {
                if (a.Name == layerName && a.Filename == filename)
                {
                    SelectedLayer = a;
                    return true;
                }
            }
            foreach (Layer a in list)
            {
                if (a.Name == layerName)
                {
                    SelectedLayer = a;
                    return true;
                }
            }
            if (list.Count > 0)
            {
                SelectedLayer = list[0];
            }
            return false;
        }
        /// <summary>
        /// Builds a new popup on every drop-down and subscribes to its events each time. Command
        /// and Colors must be set, since both are used here without checks.
        /// </summary>
        protected override void OnDropDown(EventArgs e)
        {
            // コンボボックスのドロップダウンリスト
            DropDownLayerComboBox dd = new DropDownLayerComboBox(ValueType);

            // A separate list so appending the selected layer does not change list.
            List<Layer> newList = new List<Layer>();

            newList.AddRange(list);
            Layer selected = selectedLayer;
            if (selected != null)         // 現在のレイヤーがリストの中にない場合、リストの末尾に追加
            {
                // A selected layer with ID 0 is never appended. An appended entry sits past
                // list.Count, so DropDownLayer_Selected ignores picks of it.
                if ((selected.ID != 0) && (!list.Contains(selected)))
                {
                    newList.Add(selectedLayer);
                }
            }
            dd.Colors = Colors;
            dd.ReverseFolder = ReverseFolder;
            dd.LayerIDsInVisibleEntity = Command.GetLayerIDsInVisibleEntity(currentLayoutMask.ID);
            dd.SetDropDownItems(newList);
            // IndexOf gives -1 when nothing is selected.
            dd.SelectedIndex = newList.IndexOf(selectedLayer);
            dd.SetMask(allMask, allLayoutMasks, allViewMasks, currentLayoutMask);
            dd.Mask = activeMask;

            dd.CalcBounds(RectangleToScreen(ClientRectangle));
            dd.Selected += DropDownLayer_Selected;
            dd.MaskStateChanged += OnMaskStateChanged;
            dd.MaskChangedFlagClear += OnMaskChangedFlagClear;
            dd.MaskAllChanged += OnMaskAllChanged;
            dd.MaskCurrentLayoutChanged += OnMaskCurrentLayoutChanged;
            dd.MaskChanged += OnMaskChanged;
            dd.GroupMaskChanged += OnGroupMaskChanged;
            dd.Show(this);
        }

        /// <summary>
        /// The index refers to the popup's list; only indexes that also fall inside list change the
        /// selection.
        /// </summary>
        private void DropDownLayer_Selected(int index)
        {
            if ((list != null) && (index >= 0) && (index < list.Count))
            {
                SelectedLayer = list[index];
            }
        }

        /// <summary>
        /// A selection missing from list (IndexOf -1) moves to the first item. At the end there is
        /// no wrap: with three items, index 2 becomes 3 and the selection stays.
        /// </summary>
        protected override void OnNextItem(EventArgs e)
        {
            int i = list.IndexOf(selectedLayer);
            if ((i >= 0) && (i < list.Count))
            {
                i++;
            }
            else
            {
                i = 0;
            }

            if ((i >= 0) && (i < list.Count))
            {
                SelectedLayer = list[i];
            }
        }

        /// <summary>
        /// Does nothing when the selection is not in list; at index 0 it becomes -1 and the
        /// selection stays.
        /// </summary>
        protected override void OnPrevItem(EventArgs e)
        {
            int i = list.IndexOf(selectedLayer);
            if (i >= 0)
            {
                if (i < list.Count)
                {
                    i--;
                }
                if ((i >= 0) && (i < list.Count))
                {
                    SelectedLayer = list[i];
                }
            }
        }

        /// <summary>
        /// Nothing is drawn without a selection. A left panel two icons plus a margin wide holds
        /// the display and search icons, and the layer name follows. Example: if ToDevice gives 16
        /// and 2 and the item is 22 high, the panel is 34 wide and the icons start 3 pixels down.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (selectedLayer != null)
            {
                int iconSize = Application.DpiHelper.ToDevice(16);
                int iconMargin = Application.DpiHelper.ToDevice(2);
                int itemTop = (e.Bounds.Height - iconSize) / 2;
                // The panel takes the current layout's color, or the system control color when
                // disabled.
                Color panelColor = Enabled ? currentLayoutMask.BackColor : SystemColors.Control;
                Rectangle panelRect = new Rectangle(e.Bounds.X, e.Bounds.Y, (iconSize * 2) + iconMargin, e.Bounds.Height);
                ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, panelRect, panelColor);

                int display = Display(selectedLayer.ID);
                Image displayImage;
                // Display returns 2 for shown, 1 for shown but hidden in some viewport, 0 for
                // hidden.
                if (display == 2)
                {
                    displayImage = Application.Images.GetSmallIcon("DisplayOn");
                }
                else if (display == 1)
                {
                    displayImage = Application.Images.GetSmallIcon("DisplayOn_Question");
                }
                else
                {
                    displayImage = Application.Images.GetSmallIcon("DisplayOff");
                }
                // A layer with ID 0 gets its icons drawn greyed out.
                if (selectedLayer.ID > 0)
                {
                    e.Graphics.DrawImage(displayImage, e.Bounds.X + iconMargin, e.Bounds.Y + itemTop);
                }
                else
                {
                    System.Windows.Forms.ControlPaint.DrawImageDisabled(e.Graphics, displayImage, e.Bounds.X + iconMargin, e.Bounds.Y + itemTop, panelColor);
                }

                int search = Search(selectedLayer.ID);
                Image searchImage;
                if (search == 2)
                {
                    searchImage = Application.Images.GetSmallIcon("Search2");
                }
                else if (search == 1)
                {
                    searchImage = Application.Images.GetSmallIcon("Search2_Question");
                }
                else
                {
                    searchImage = Application.Images.GetSmallIcon("Search0");
                }
                if (selectedLayer.ID > 0)
                {
                    e.Graphics.DrawImage(searchImage, e.Bounds.X + iconMargin + iconSize, e.Bounds.Y + itemTop);
                }
                else
                {
                    System.Windows.Forms.ControlPaint.DrawImageDisabled(e.Graphics, searchImage, e.Bounds.X + iconMargin + iconSize, e.Bounds.Y + itemTop, panelColor);
                }

                Rectangle layerRect = new Rectangle();
                layerRect.X = e.Bounds.X + (iconSize * 2) + iconMargin;
                layerRect.Y = e.Bounds.Y;
                layerRect.Width = e.Bounds.Width - layerRect.X;
                layerRect.Height = e.Bounds.Height;

                Color penColor = Color.Empty;
                // An invalid pen color index falls back to the fixed entry 7 of Colors.
                if (Colors.IsEnableIndex((int)selectedLayer.PenColor))
                {
                    penColor = Colors[(int)selectedLayer.PenColor].Color;
                }
                else
                {
                    penColor = Colors[7].Color;
                }
                ValleLia.Forms.ControlPaint.DrawColorItem(e.Graphics, penColor, selectedLayer.LayerNameWithFileName, false, e.Font, layerRect, e.ForeColor, e.BackColor);

                // The focus rectangle covers only the text area, not the icon panel.
                if (e.State.HasFlag(DrawItemState.Focus) && !e.State.HasFlag(DrawItemState.NoFocusRect))
                {
                    Rectangle rect = new Rectangle();
                    rect.X = e.Bounds.X + (iconSize * 2) + iconMargin;
                    rect.Y = e.Bounds.Y;
                    rect.Width = e.Bounds.Width - (iconSize * 2) - iconMargin;
                    rect.Height = e.Bounds.Height;
                    System.Windows.Forms.ControlPaint.DrawFocusRectangle(e.Graphics, rect, e.ForeColor, e.BackColor);
                }
            }
        }

        protected virtual void OnSelectedChanged(EventArgs e)
        {
            SelectedChanged?.Invoke(this, e);     // イベント発生
        }

        /// <summary>
        /// Passes the layer whose mask state the popup changed on to MaskStateChanged subscribers.
        /// </summary>
        protected virtual void OnMaskStateChanged(Layer layer)
        {
            MaskStateChanged?.Invoke(this, layer);
        }

        /// <summary>
        /// The mask the popup switched to becomes the active mask, with the usual fallback to the
        /// current layout.
        /// </summary>
        protected virtual void OnMaskChanged(uint maskID)
        {
            SetActiveMask(maskID);
        }

        /// <summary>
        /// Fills only an empty selection; an existing one is kept.
        /// </summary>
        protected virtual void OnGroupMaskChanged(Layer topLayer)
        {
            if ((SelectedLayer == null) && (topLayer != null))
            {
                SelectedLayer = topLayer;
            }
        }

        /// <summary>
        /// Contains uses Equals, so repeated entries are dropped while order is kept, e.g. [A, B,
        /// A] gives [A, B].
        /// </summary>
        private void UpdateList()
        {
            list.Clear();
            if (layers != null)
            {
                foreach (Layer layer in layers)
                {
                    if (!list.Contains(layer))
                    {
                        list.Add(layer);
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 if the current layout or the all-mask hides the layer. It returns 1 if both
        /// show it but a viewport of the current layout hides it, and 2 otherwise. Example: layout
        /// and all-mask on, one of its viewports off, gives 1. Parent is compared by reference with
        /// currentLayoutMask.
        /// </summary>
        private int Display(uint layerID)
        {
            if (currentLayoutMask.Mask.get_Display(layerID))
            {
                if (!allMask.Mask.get_Display(layerID))
                {
                    return 0;
                }

                foreach (DropDownLayerComboBox.MaskItem mask in allViewMasks)
                {
                    if (mask.Parent == currentLayoutMask && !mask.Mask.get_Display(layerID))
                    {
                        return 1;
                    }
                }
                return 2;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Same three-way rule as Display, applied to the search flag.
        /// </summary>
        private int Search(uint layerID)
        {
            if (currentLayoutMask.Mask.get_Search(layerID))
            {
                if (!allMask.Mask.get_Search(layerID))
                {
                    return 0;
                }

                foreach (DropDownLayerComboBox.MaskItem mask in allViewMasks)
                {
                    if (mask.Parent == currentLayoutMask && !mask.Mask.get_Search(layerID))
                    {
                        return 1;
                    }
                }
                return 2;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Resets both flags when the popup raises MaskChangedFlagClear.
        /// </summary>
        private void OnMaskChangedFlagClear()
        {
            updateDrawEntityAll = false;
            updateDrawEntityCurrentLayout = false;
        }

        /// <summary>
        /// Marks that the all-mask was changed from the popup.
        /// </summary>
        private void OnMaskAllChanged()
        {
            updateDrawEntityAll = true;
        }

        /// <summary>
        /// Marks that the current layout's mask was changed from the popup.
        /// </summary>
        private void OnMaskCurrentLayoutChanged()
        {
            updateDrawEntityCurrentLayout = true;
        }
    }
}
