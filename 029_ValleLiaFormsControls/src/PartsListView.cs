/*
 * Shows a scrollable set of parts as a grid of reusable PartsListViewItem slot controls. Parts are
 * kept in partsDataCollection, and each slot is rebound to the part at FirstDisplayedIndex plus
 * its slot number whenever the data, scroll position or size changes. In strip mode there is one
 * row of columnCount slots and the horizontal bar scrolls one part per step. In table mode there
 * are rows of fixed height and the vertical bar scrolls one row per step. Layout changes must run
 * UpdateRowCount, UpdateChildControls and UpdateChildControlSize, then the scroll bars and values,
 * in that order, because each step reads what the one before it computed. The selection is held as
 * a collection index and mapped to a slot by UpdateSelected.
 */
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace ValleLia.Forms.Controls
{
  public class PartsListView : UserControl
  {
    private HScrollBar hScrollBar = (HScrollBar) null;
    private VScrollBar vScrollBar = (VScrollBar) null;
    private Container components = (Container) null;
    private System.Windows.Forms.ContextMenuStrip propertyContextMenuStrip = (System.Windows.Forms.ContextMenuStrip) null;
    /// <summary>
    /// Slot controls in display order: slot i shows part FirstDisplayedIndex + i. Each slot is also
    /// in Controls.
    /// </summary>
    private List<PartsListViewItem> childControls = (List<PartsListViewItem>) null;
    private PartsDataCollection partsDataCollection;
    private HashSet<string> propertyFilter;
    private Image defaultImage;
    private bool tableMode;
    private int columnCount;
    /// <summary>
    /// Number of whole rows that fit in the client height. It is fixed at 1 in strip mode.
    /// </summary>
    private int rowCount;
    /// <summary>
    /// True when the leftover height shows part of one more row, which then gets its own row of
    /// slots.
    /// </summary>
    private bool displayedPartialRow;
    /// <summary>
    /// Index into partsDataCollection, not into the slots; -1 means nothing is selected.
    /// </summary>
    private int selectedIndex;
    private int remainderDelta;
    private float defaultPropertyNameFillWeight;
    /// <summary>
    /// -1 until a slot reports a fill weight change; the getter treats any negative value as "use
    /// the default".
    /// </summary>
    private float lastUpdatePropertyNameFillWeight;

    public event EventHandler SelectedIndexChanged;

    public PartsListView()
    {
      // If any setup step throws, the finally block disposes the partly built control before the
      // exception propagates.
      bool constructed = false;
      try
      {
        this.childControls = new List<PartsListViewItem>();
        this.partsDataCollection = new PartsDataCollection();
        this.tableMode = false;
        this.columnCount = 3;
        this.selectedIndex = -1;
        this.defaultPropertyNameFillWeight = 50f;
        this.lastUpdatePropertyNameFillWeight = -1f;
        this.InitializeComponent();
        // Scroll bar thickness is taken from system metrics, so UpdateChildControlSize subtracts
        // the real bar size.
        this.hScrollBar.Height = SystemInformation.HorizontalScrollBarHeight;
        this.vScrollBar.Width = SystemInformation.VerticalScrollBarWidth;
        Application.DpiHelper.SetupDefaultFont((ContainerControl) this);
        // Builds the initial slots for the default strip mode with 3 columns. The collection is
        // still empty, so every slot ends up hidden.
        this.UpdateRowCount();
        this.UpdateChildControls();
        this.UpdateChildControlSize();
        this.UpdateValues();
        constructed = true;
      }
      finally
      {
        if (!constructed)
          base.Dispose(true);
      }
    }

    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof (PartsListView));
      this.hScrollBar = new HScrollBar();
      this.vScrollBar = new VScrollBar();
      this.SuspendLayout();
      resources.ApplyResources((object) this.hScrollBar, "hScrollBar");
      this.hScrollBar.LargeChange = 1;
      this.hScrollBar.Maximum = 0;
      this.hScrollBar.Name = "hScrollBar";
      this.hScrollBar.ValueChanged += new EventHandler(this.ScrollBar_ValueChanged);
      resources.ApplyResources((object) this.vScrollBar, "vScrollBar");
      this.vScrollBar.LargeChange = 1;
      this.vScrollBar.Maximum = 0;
      this.vScrollBar.Name = "vScrollBar";
      this.vScrollBar.ValueChanged += new EventHandler(this.ScrollBar_ValueChanged);
      resources.ApplyResources((object) this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.BorderStyle = BorderStyle.FixedSingle;
      this.Controls.Add((Control) this.vScrollBar);
      this.Controls.Add((Control) this.hScrollBar);
      this.Name = "PartsListView";
      this.ResumeLayout(false);
    }

    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing && this.components != null)
          this.components.Dispose();
        // Keeps the control reachable until the disposal of its components has finished.
        GC.KeepAlive((object) this);
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    public System.Windows.Forms.ContextMenuStrip PropertyContextMenuStrip
    {
      get
      {
        return this.propertyContextMenuStrip;
      }
      set
      {
        if (value == this.propertyContextMenuStrip)
          return;
        this.propertyContextMenuStrip = value;
        // Pushes the new menu to every existing slot. Slots created later get it in
        // UpdateChildControls.
        int index = 0;
        int count = this.childControls.Count;
        if (0 < count)
        {
          do
          {
            this.childControls[index].PropertyContextMenuStrip = value;
            ++index;
          }
          while (index < count);
        }
        GC.KeepAlive((object) this);
      }
    }

    public Image DefaultImage
    {
      get
      {
        return this.defaultImage;
      }
      set
      {
        if (value == this.defaultImage)
          return;
        this.defaultImage = value;
        // Rebinds every slot, because SetPartsData receives the default image alongside each part.
        this.UpdateValues();
      }
    }

    [DefaultValue(false)]
    public bool TableMode
    {
      get
      {
        return this.tableMode;
      }
      [param: MarshalAs(UnmanagedType.U1)] set
      {
        if (value == this.tableMode)
          return;
        // Read before the switch, because FirstDisplayedIndex is computed differently in each
        // mode. In strip mode hScrollBar.Value 7 gives index 7. After switching to table mode with
        // 3 columns, UpdateScrollBarValue sets row 7/3 = 2, so display starts at part 6 and the
        // same part stays on screen.
        int firstDisplayedIndex = this.FirstDisplayedIndex;
        this.tableMode = value;
        this.SuspendLayout();
        this.UpdateRowCount();
        this.UpdateChildControls();
        this.UpdateChildControlSize();
        this.UpdateScrollBar();
        this.UpdateScrollBarValue(firstDisplayedIndex);
        this.UpdateValues();
        this.ResumeLayout();
      }
    }

    [DefaultValue(3)]
    public int ColumnCount
    {
      get
      {
        return this.columnCount;
      }
      set
      {
        // Zero or negative columns are rejected because the layout divides by columnCount.
        if (value <= 0)
          throw new ArgumentOutOfRangeException();
        if (value == this.columnCount)
          return;
        int firstDisplayedIndex = this.FirstDisplayedIndex;
        this.columnCount = value;
        this.SuspendLayout();
        // UpdateRowCount is skipped because the row count depends only on the height and the mode.
        this.UpdateChildControls();
        this.UpdateChildControlSize();
        this.UpdateScrollBar();
        this.UpdateScrollBarValue(firstDisplayedIndex);
        this.UpdateValues();
        this.ResumeLayout();
      }
    }

    public int ItemCount
    {
      get
      {
        int count = this.partsDataCollection.Count;
        GC.KeepAlive((object) this);
        return count;
      }
    }

    public int FirstDisplayedIndex
    {
      get
      {
        if (this.tableMode)
        {
          // In table mode the scroll value counts rows. For example, value 4 with 3 columns starts
          // the display at part 12.
          int columnCount = this.columnCount;
          return this.vScrollBar.Value * columnCount;
        }
        int scrollValue = this.hScrollBar.Value;
        GC.KeepAlive((object) this);
        return scrollValue;
      }
    }

    [DefaultValue(-1)]
    public int SelectedIndex
    {
      get
      {
        return this.selectedIndex;
      }
      set
      {
        // -1 clears the selection; any other value must index an existing part.
        if (value < -1 || value >= this.partsDataCollection.Count)
          throw new ArgumentOutOfRangeException();
        if (value == this.selectedIndex)
          return;
        this.selectedIndex = value;
        // Slot highlights are updated before listeners are told of the change.
        this.UpdateSelected();
        this.OnSelectedIndexChanged(EventArgs.Empty);
      }
    }

    public PartsID SelectedPartsID
    {
      get
      {
        int selectedIndex = this.selectedIndex;
        // Returns null when nothing is selected.
        if (selectedIndex < 0)
          return (PartsID) null;
        PartsID partsId = ((Collection<PartsData>) this.partsDataCollection)[selectedIndex].PartsID;
        GC.KeepAlive((object) this);
        return partsId;
      }
    }

    public PartsID SelectedBasePartsID
    {
      get
      {
        int selectedIndex = this.selectedIndex;
        // Returns null when nothing is selected. For parts added without a base ID, this equals
        // SelectedPartsID.
        if (selectedIndex < 0)
          return (PartsID) null;
        PartsID basePartsId = ((Collection<PartsData>) this.partsDataCollection)[selectedIndex].BasePartsID;
        GC.KeepAlive((object) this);
        return basePartsId;
      }
    }

    [DefaultValue(50f)]
    public float DefaultPropertyNameFillWeight
    {
      get
      {
        return this.defaultPropertyNameFillWeight;
      }
      set
      {
        // Accepted range is 0 to 100 inclusive. The value is copied into each part when it is
        // added, so a change affects only parts added afterwards.
        if ((double) value < 0.0 || (double) value > 100.0)
          throw new ArgumentOutOfRangeException();
        this.defaultPropertyNameFillWeight = value;
      }
    }

    public float LastUpdatePropertyNameFillWeight
    {
      get
      {
        float nameFillWeight = this.lastUpdatePropertyNameFillWeight;
        // The negative sentinel means no slot has reported a change yet.
        if ((double) nameFillWeight < 0.0)
          return this.defaultPropertyNameFillWeight;
        return nameFillWeight;
      }
    }

    /// <summary>
    /// Every Add overload funnels into AddPartsData. Overloads without a base ID pass partsID as
    /// its own base, those without highlight sets pass null so nothing is highlighted, and those
    /// without an image pass null.
    /// </summary>
    public void Add(PartsID partsID, PartsID basePartsID, IDictionary<string, string> properties, Image image, HashSet<string> highlightNames, HashSet<string> highlightValues)
    {
      this.AddPartsData(partsID, basePartsID, this.GetProperties(properties, highlightNames, highlightValues), image);
    }

    public void Add(PartsID partsID, IDictionary<string, string> properties, Image image, HashSet<string> highlightNames, HashSet<string> highlightValues)
    {
      this.AddPartsData(partsID, partsID, this.GetProperties(properties, highlightNames, highlightValues), image);
    }

    public void Add(PartsID partsID, PartsID basePartsID, IDictionary<string, string> properties, HashSet<string> highlightNames, HashSet<string> highlightValues)
    {
      this.AddPartsData(partsID, basePartsID, this.GetProperties(properties, highlightNames, highlightValues), (Image) null);
    }

    public void Add(PartsID partsID, IDictionary<string, string> properties, HashSet<string> highlightNames, HashSet<string> highlightValues)
    {
      this.AddPartsData(partsID, partsID, this.GetProperties(properties, highlightNames, highlightValues), (Image) null);
    }

    public void Add(PartsID partsID, PartsID basePartsID, IDictionary<string, string> properties, Image image)
    {
      this.AddPartsData(partsID, basePartsID, this.GetProperties(properties, (HashSet<string>) null, (HashSet<string>) null), image);
    }

    public void Add(PartsID partsID, IDictionary<string, string> properties, Image image)
    {
      this.AddPartsData(partsID, partsID, this.GetProperties(properties, (HashSet<string>) null, (HashSet<string>) null), image);
    }

    public void Add(PartsID partsID, PartsID basePartsID, IDictionary<string, string> properties)
    {
      this.AddPartsData(partsID, basePartsID, this.GetProperties(properties, (HashSet<string>) null, (HashSet<string>) null), (Image) null);
    }

    public void Add(PartsID partsID, IDictionary<string, string> properties)
    {
      this.AddPartsData(partsID, partsID, this.GetProperties(properties, (HashSet<string>) null, (HashSet<string>) null), (Image) null);
    }

    /// <summary>
    /// List overloads keep the properties in the caller's order, whereas dictionary overloads
    /// follow the dictionary's enumeration order.
    /// </summary>
    public void Add(PartsID partsID, PartsID basePartsID, IList<KeyValuePair<string, string>> properties, Image image, HashSet<string> highlightNames, HashSet<string> highlightValues)
    {
      this.AddPartsData(partsID, basePartsID, this.GetProperties(properties, highlightNames, highlightValues), image);
    }

    public void Add(PartsID partsID, IList<KeyValuePair<string, string>> properties, Image image, HashSet<string> highlightNames, HashSet<string> highlightValues)
    {
      this.AddPartsData(partsID, partsID, this.GetProperties(properties, highlightNames, highlightValues), image);
    }

    public void Add(PartsID partsID, PartsID basePartsID, IList<KeyValuePair<string, string>> properties, HashSet<string> highlightNames, HashSet<string> highlightValues)
    {
      this.AddPartsData(partsID, basePartsID, this.GetProperties(properties, highlightNames, highlightValues), (Image) null);
    }

    public void Add(PartsID partsID, IList<KeyValuePair<string, string>> properties, HashSet<string> highlightNames, HashSet<string> highlightValues)
    {
      this.AddPartsData(partsID, partsID, this.GetProperties(properties, highlightNames, highlightValues), (Image) null);
    }

    public void Add(PartsID partsID, PartsID basePartsID, IList<KeyValuePair<string, string>> properties, Image image)
    {
      this.AddPartsData(partsID, basePartsID, this.GetProperties(properties, (HashSet<string>) null, (HashSet<string>) null), image);
    }

    public void Add(PartsID partsID, IList<KeyValuePair<string, string>> properties, Image image)
    {
      this.AddPartsData(partsID, partsID, this.GetProperties(properties, (HashSet<string>) null, (HashSet<string>) null), image);
    }

    public void Add(PartsID partsID, PartsID basePartsID, IList<KeyValuePair<string, string>> properties)
    {
      this.AddPartsData(partsID, basePartsID, this.GetProperties(properties, (HashSet<string>) null, (HashSet<string>) null), (Image) null);
    }

    public void Add(PartsID partsID, IList<KeyValuePair<string, string>> properties)
    {
      this.AddPartsData(partsID, partsID, this.GetProperties(properties, (HashSet<string>) null, (HashSet<string>) null), (Image) null);
    }

    public void Remove(PartsID partsID)
    {
      if (partsID == (PartsID) null)
        throw new ArgumentNullException();
      // The selected index is shifted after a removal so it keeps pointing to the same part, or
      // cleared if that part was removed.
      PartsData removedData = this.partsDataCollection.Contains(partsID.FullID) ? this.partsDataCollection[partsID.FullID] : (PartsData) null;
      // The position must be looked up before removal, because afterwards the part is gone.
      int removedIndex = removedData == null ? -1 : ((Collection<PartsData>) this.partsDataCollection).IndexOf(removedData);
      this.partsDataCollection.Remove(partsID.FullID);
      // The selection changes only for removals at or before it. With selection 5: removing index
      // 2 gives 4, removing 5 gives -1, and removing 7 leaves it at 5. The event is raised even
      // when the same part remains selected at a shifted index.
      if (removedIndex >= 0 && removedIndex <= this.selectedIndex)
      {
        this.selectedIndex = removedIndex == this.selectedIndex ? -1 : this.selectedIndex - 1;
        this.OnSelectedIndexChanged(EventArgs.Empty);
      }
      this.UpdateScrollBar();
      this.UpdateValues();
      this.UpdateSelected();
    }

    public void Clear()
    {
      this.partsDataCollection.Clear();
      // The collection is already empty, so -1 passes the setter's range check. The event fires
      // only if a part had been selected.
      this.SelectedIndex = -1;
      this.UpdateScrollBar();
      this.UpdateValues();
      this.UpdateSelected();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Contains(PartsID partsID)
    {
      bool found = this.partsDataCollection.Contains(partsID.FullID);
      GC.KeepAlive((object) this);
      return found;
    }

    public void SetImage(PartsID partsID, Image image)
    {
      if (partsID == (PartsID) null)
        throw new ArgumentNullException();
      // Parts are looked up by FullID; a null result is rejected as an unknown part.
      PartsData partsData = this.partsDataCollection[partsID.FullID];
      if (partsData == null)
        throw new ArgumentException();
      partsData.Image = image;
      // Only the slot currently showing this part is redrawn. If the first displayed index is 4
      // and the part is at index 6, slot 2 is refreshed. A part off screen is just updated in the
      // data and picked up on the next full rebind.
      int firstDisplayedIndex = this.FirstDisplayedIndex;
      int slotIndex = 0;
      int count = this.childControls.Count;
      if (0 >= count)
        return;
      int partIndex = firstDisplayedIndex;
      do
      {
        if (this.partsDataCollection.Count <= partIndex)
          break;
        if (((Collection<PartsData>) this.partsDataCollection)[partIndex] == partsData)
        {
          this.UpdateValues(slotIndex);
          break;
        }
        ++slotIndex;
        ++partIndex;
      }
      while (slotIndex < count);
    }

    private void UpdateRowCount()
    {
      if (this.tableMode)
      {
        Size clientSize = this.ClientSize;
        int tableModeHeight = PartsListViewItem.TableModeHeight;
        // For example, height 250 with a row height of 60 gives 4 whole rows and a remainder of
        // 10, so a partial fifth row is shown.
        this.rowCount = clientSize.Height / tableModeHeight;
        this.displayedPartialRow = (clientSize.Height % tableModeHeight < 1 ? 0 : 1) != 0;
      }
      else
      {
        this.rowCount = 1;
        this.displayedPartialRow = false;
      }
    }

    private void UpdateChildControls()
    {
      int count1 = this.columnCount;
      int slotCount = count1;
      if (this.tableMode)
      {
        // Table mode needs one row of slots per visible row, plus one row for the partial row.
        // With 3 columns, 4 rows and a partial row, that is 15 slots.
        slotCount *= this.rowCount;
        if (this.displayedPartialRow)
          slotCount += count1;
      }
      if (this.childControls.Count != slotCount)
      {
        int count2 = this.childControls.Count;
        if (count2 < slotCount)
        {
          // New slots are appended and wired to this control's click and fill-weight handlers, so
          // their events are routed back here.
          for (int index = slotCount - count2; index > 0; --index)
          {
            PartsListViewItem partsListViewItem1 = new PartsListViewItem();
            partsListViewItem1.PropertyContextMenuStrip = this.propertyContextMenuStrip;
            partsListViewItem1.MouseClick += new MouseEventHandler(this.ClickHandler);
            partsListViewItem1.MouseDoubleClick += new MouseEventHandler(this.DoubleClickHandler);
            partsListViewItem1.PropertyNameFillWeightChanged += new EventHandler(this.PropertyNameFillWeightChangedHandler);
            PartsListViewItem partsListViewItem2 = partsListViewItem1;
            this.Controls.Add((Control) partsListViewItem2);
            this.childControls.Add(partsListViewItem2);
          }
        }
        // Surplus slots are taken from the end so the remaining slots keep their indices. Each is
        // removed from Controls before it is disposed.
        for (int index = this.childControls.Count - 1; index >= slotCount; --index)
        {
          PartsListViewItem childControl = this.childControls[index];
          this.childControls.RemoveAt(index);
          this.Controls.Remove((Control) childControl);
          childControl?.Dispose();
        }
      }
      // The mode is pushed to every slot even when the count did not change, because a mode switch
      // reuses the existing slots.
      for (int index = 0; index < slotCount; ++index)
      {
        bool tableMode = this.tableMode;
        this.childControls[index].TableMode = tableMode;
      }
      GC.KeepAlive((object) this);
    }

    private void UpdateChildControlSize()
    {
      Size clientSize = this.ClientSize;
      int itemWidth;
      int extraPixels;
      int tableModeHeight;
      if (this.tableMode)
      {
        // Table mode reserves the vertical bar's width and uses the fixed row height. Strip mode
        // uses the full width and the height above the horizontal bar.
        itemWidth = (clientSize.Width - this.vScrollBar.Width) / this.columnCount;
        extraPixels = (clientSize.Width - this.vScrollBar.Width) % this.columnCount;
        tableModeHeight = PartsListViewItem.TableModeHeight;
      }
      else
      {
        itemWidth = clientSize.Width / this.columnCount;
        extraPixels = clientSize.Width % this.columnCount;
        tableModeHeight = clientSize.Height - this.hScrollBar.Height;
      }
      // Includes the partial row, matching the number of slots created in UpdateChildControls.
      int shownRows = this.rowCount;
      int columnCount = this.columnCount;
      if (this.displayedPartialRow)
        ++shownRows;
      int index1 = 0;
      if (0 >= shownRows)
        return;
      int y = 0;
      do
      {
        int index2 = 0;
        if (0 < columnCount)
        {
          int x = 0;
          do
          {
            int slotWidth = itemWidth;
            int slotX;
            // Leftover pixels are spread one each over the first columns. Width 302 with 3 columns
            // gives itemWidth 100 and extraPixels 2, so the slots are at x 0 (width 101), 101
            // (width 101) and 202 (width 100), which fill all 302 pixels.
            if (index2 < extraPixels)
            {
              slotX = x + index2;
              slotWidth = itemWidth + 1;
            }
            else
              slotX = x + extraPixels;
            // Slots are laid out row by row, so row r, column c is slot columnCount * r + c.
            PartsListViewItem childControl = this.childControls[this.columnCount * index1 + index2];
            childControl.SuspendLayout();
            Point point = new Point(slotX, y);
            childControl.Location = point;
            Size size = new Size(slotWidth, tableModeHeight);
            childControl.Size = size;
            // Lets the slot lay out its own content for the new size while its layout is
            // suspended.
            childControl.UpdateChildControlSize();
            childControl.ResumeLayout();
            ++index2;
            x += itemWidth;
          }
          while (index2 < columnCount);
        }
        ++index1;
        y += tableModeHeight;
      }
      while (index1 < shownRows);
    }

    private void UpdateScrollBar()
    {
      if (this.tableMode)
      {
        this.hScrollBar.Visible = false;
        this.vScrollBar.Visible = true;
        this.vScrollBar.Minimum = 0;
        double partCount = (double) this.partsDataCollection.Count;
        // Maximum is the last row index. With 10 parts and 3 columns, Ceiling(3.33) - 1 = 3. The
        // Max with 0 keeps an empty list valid.
        int val1 = (int) System.Math.Ceiling(partCount / (double) this.columnCount) - 1;
        this.vScrollBar.Maximum = System.Math.Max(val1, 0);
        this.vScrollBar.SmallChange = 1;
        // One page is the number of whole rows. The bar is enabled only when there is more than
        // one row.
        this.vScrollBar.LargeChange = this.rowCount;
        this.vScrollBar.Enabled = (this.vScrollBar.Maximum < 1 ? 0 : 1) != 0;
      }
      else
      {
        this.vScrollBar.Visible = false;
        this.hScrollBar.Visible = true;
        this.hScrollBar.Minimum = 0;
        // In strip mode each scroll step is one part, so Maximum is the last part index and a page
        // is one row of columns. With 10 parts and 3 columns, the furthest reachable value is 9 -
        // 3 + 1 = 7, which shows parts 7 to 9.
        int val1 = this.partsDataCollection.Count - 1;
        this.hScrollBar.Maximum = System.Math.Max(val1, 0);
        this.hScrollBar.SmallChange = 1;
        this.hScrollBar.LargeChange = this.columnCount;
        this.hScrollBar.Enabled = (this.hScrollBar.Maximum < 1 ? 0 : 1) != 0;
      }
      GC.KeepAlive((object) this);
    }

    private void UpdateScrollBarValue(int index)
    {
      if (this.tableMode)
      {
        int scrollRow = index / this.columnCount;
        // Converts a part index to the row that contains it, clamped to Maximum because a
        // ScrollBar rejects values above it. A changed value raises ValueChanged, which rebinds
        // the slots.
        this.vScrollBar.Value = System.Math.Min(scrollRow, this.vScrollBar.Maximum);
      }
      else
        this.hScrollBar.Value = System.Math.Min(index, this.hScrollBar.Maximum);
      GC.KeepAlive((object) this);
    }

    private void UpdateValues(int controlIndex)
    {
      if (controlIndex < 0 || controlIndex > this.childControls.Count)
      {
        GC.KeepAlive((object) this);
      }
      else
      {
        PartsListViewItem childControl = this.childControls[controlIndex];
        // Maps the slot to its part. A slot past the end of the data is hidden and unbound.
        int index = this.FirstDisplayedIndex + controlIndex;
        if (index < this.partsDataCollection.Count)
        {
          Image defaultImage = this.defaultImage;
          childControl.SetPartsData(((Collection<PartsData>) this.partsDataCollection)[index], defaultImage);
          childControl.Visible = true;
        }
        else
        {
          childControl.Visible = false;
          childControl.SetPartsData((PartsData) null, this.defaultImage);
        }
        childControl.Invalidate();
        GC.KeepAlive((object) this);
      }
    }

    private void UpdateValues()
    {
      int firstDisplayedIndex = this.FirstDisplayedIndex;
      int index1 = 0;
      int count = this.childControls.Count;
      if (0 < count)
      {
        do
        {
          PartsListViewItem childControl = this.childControls[index1];
          // Same binding as the single-slot overload, applied to every slot in order.
          int index2 = index1 + firstDisplayedIndex;
          if (index2 < this.partsDataCollection.Count)
          {
            Image defaultImage = this.defaultImage;
            childControl.SetPartsData(((Collection<PartsData>) this.partsDataCollection)[index2], defaultImage);
            childControl.Visible = true;
          }
          else
          {
            childControl.Visible = false;
            childControl.SetPartsData((PartsData) null, this.defaultImage);
          }
          childControl.Invalidate();
          ++index1;
        }
        while (index1 < count);
      }
      GC.KeepAlive((object) this);
    }

    private void UpdateSelected()
    {
      // Converts the selection into a slot offset. When nothing is selected or the selection is
      // off screen, the offset matches no slot and every slot is cleared.
      int selectedSlot = this.selectedIndex - this.FirstDisplayedIndex;
      int index = 0;
      int count = this.childControls.Count;
      if (0 < count)
      {
        do
        {
          byte isSelected = (byte) (index == selectedSlot ? 1 : 0);
          this.childControls[index].Selected = isSelected != (byte) 0;
          ++index;
        }
        while (index < count);
      }
      GC.KeepAlive((object) this);
    }

    private void AddPartsData(PartsID partsID, PartsID basePartsID, List<PropertyData> properties, Image image)
    {
      // A null base ID is not rejected here.
      if (partsID == (PartsID) null || properties == null)
        throw new ArgumentNullException();
      PartsData partsData = new PartsData();
      partsData.PartsID = partsID;
      partsData.BasePartsID = basePartsID;
      partsData.Properties = properties;
      // The table-mode property subset is computed once, when the part is added.
      partsData.PropertiesForTableMode = this.GetPropertiesForTableMode(properties);
      partsData.Image = image;
      // Each part takes its own copy of the current default weight.
      partsData.PropertyNameFillWeight = this.defaultPropertyNameFillWeight;
      // New parts go at the end, so the existing indices and the selection stay valid.
      this.partsDataCollection.Add(partsData);
      this.UpdateScrollBar();
      this.UpdateValues();
    }

    private List<PropertyData> GetProperties(IDictionary<string, string> properties, HashSet<string> highlightNames, HashSet<string> highlightValues)
    {
      // Each entry becomes a PropertyData, in the dictionary's enumeration order.
      List<PropertyData> propertyDataList = new List<PropertyData>(properties.Count);
      IEnumerator<KeyValuePair<string, string>> enumerator = properties.GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          KeyValuePair<string, string> current = enumerator.Current;
          PropertyData propertyData = new PropertyData();
          propertyData.Name = current.Key;
          propertyData.Value = current.Value;
          byte nameHighlighted = highlightNames != null ? (byte) (highlightNames.Contains(current.Key) ? 1 : 0) : (byte) 0;
          // The double negation yields true exactly when the set exists and contains the key. A
          // null set leaves every flag false.
          propertyData.HighlightName = ((nameHighlighted != (byte) 0 ? 0 : 1) == 0);
          byte valueHighlighted = highlightValues != null ? (byte) (highlightValues.Contains(current.Key) ? 1 : 0) : (byte) 0;
          propertyData.HighlightValue = ((valueHighlighted != (byte) 0 ? 0 : 1) == 0);
          propertyDataList.Add(propertyData);
        }
      }
      finally
      {
        // Disposed in finally, so an exception partway through still releases the enumerator.
        enumerator?.Dispose();
      }
      GC.KeepAlive((object) this);
      return propertyDataList;
    }

    private List<PropertyData> GetProperties(IList<KeyValuePair<string, string>> properties, HashSet<string> highlightNames, HashSet<string> highlightValues)
    {
      // Same conversion as the dictionary overload, but indexed, so the caller's order is kept.
      List<PropertyData> propertyDataList = new List<PropertyData>(properties.Count);
      int index = 0;
      int count = properties.Count;
      if (0 < count)
      {
        do
        {
          KeyValuePair<string, string> keyValuePair = properties[index];
          PropertyData propertyData = new PropertyData();
          propertyData.Name = keyValuePair.Key;
          propertyData.Value = keyValuePair.Value;
          byte nameHighlighted = highlightNames != null ? (byte) (highlightNames.Contains(keyValuePair.Key) ? 1 : 0) : (byte) 0;
          propertyData.HighlightName = ((nameHighlighted != (byte) 0 ? 0 : 1) == 0);
          byte valueHighlighted = highlightValues != null ? (byte) (highlightValues.Contains(keyValuePair.Key) ? 1 : 0) : (byte) 0;
          propertyData.HighlightValue = ((valueHighlighted != (byte) 0 ? 0 : 1) == 0);
          propertyDataList.Add(propertyData);
          ++index;
        }
        while (index < count);
      }
      GC.KeepAlive((object) this);
      return propertyDataList;
    }

    private List<PropertyData> GetPropertiesForTableMode(List<PropertyData> properties)
    {
      List<PropertyData> propertyDataList = new List<PropertyData>(3);
      // Keeps at most the first 3 properties, the capacity of the new list. With 5 properties, the
      // first 3 are kept; with 2, both are.
      int shownCount = System.Math.Min(properties.Count, propertyDataList.Capacity);
      int index = 0;
      if (0 < shownCount)
      {
        do
        {
          propertyDataList.Add(properties[index]);
          ++index;
        }
        while (index < shownCount);
      }
      GC.KeepAlive((object) this);
      return propertyDataList;
    }

    protected virtual void OnSelectedIndexChanged(EventArgs e)
    {
      // The handler is copied to a local before the null check and the call.
      EventHandler selectedIndexChanged = this.SelectedIndexChanged;
      if (selectedIndexChanged == null)
        return;
      selectedIndexChanged((object) this, e);
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      this.SuspendLayout();
      // Runs the full layout chain, because a new size can change the row count, the slot count
      // and the slot sizes.
      this.UpdateRowCount();
      this.UpdateChildControls();
      this.UpdateChildControlSize();
      this.UpdateScrollBar();
      this.UpdateValues();
      this.ResumeLayout();
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      ScrollBar scrollBar;
      if (this.tableMode)
        scrollBar = (ScrollBar) this.vScrollBar;
      else
        scrollBar = (ScrollBar) this.hScrollBar;
      // Converts the wheel delta into notches, so a delta of 240 with a standard 120 per notch is
      // 2 notches. Scrolling the wheel forward lowers the value.
      int val1 = (int) System.Math.Round((double) e.Delta / (double) SystemInformation.MouseWheelScrollDelta);
      int newValue = scrollBar.Value - scrollBar.SmallChange * val1;
      int atLeastMin = System.Math.Max(newValue, scrollBar.Minimum);
      int maxOffset = 1 - scrollBar.LargeChange;
      // The upper clamp is Maximum - LargeChange + 1, the same limit the user can reach by
      // dragging, so the wheel cannot scroll past the last full page.
      int clampedValue = System.Math.Min(atLeastMin, scrollBar.Maximum + maxOffset);
      scrollBar.Value = clampedValue;
      HandledMouseEventArgs mouseEventArgs = e as HandledMouseEventArgs;
      // Marks the wheel event as handled so it is not also processed elsewhere.
      if (mouseEventArgs != null)
        mouseEventArgs.Handled = true;
      base.OnMouseWheel(e);
    }

    private void ClickHandler(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        PartsListViewItem partsListViewItem = sender as PartsListViewItem;
        if (partsListViewItem == null)
          return;
        // A left click selects the part shown in the clicked slot, found from the slot's position
        // plus the first displayed index.
        int slotIndex = this.childControls.IndexOf(partsListViewItem);
        this.SelectedIndex = this.FirstDisplayedIndex + slotIndex;
      }
      // Clicks from any button are re-raised as this control's own MouseClick.
      this.OnMouseClick(e);
    }

    private void DoubleClickHandler(object sender, MouseEventArgs e)
    {
      // Re-raises a slot's double click as this control's own event.
      this.OnMouseDoubleClick(e);
    }

    private void PropertyNameFillWeightChangedHandler(object sender, EventArgs e)
    {
      PartsListViewItem partsListViewItem = sender as PartsListViewItem;
      if (partsListViewItem == null)
        return;
      int slotIndex = this.childControls.IndexOf(partsListViewItem);
      int index = this.FirstDisplayedIndex + slotIndex;
      // Records the weight now stored in the part shown by that slot, which
      // LastUpdatePropertyNameFillWeight then reports.
      this.lastUpdatePropertyNameFillWeight = ((Collection<PartsData>) this.partsDataCollection)[index].PropertyNameFillWeight;
      GC.KeepAlive((object) this);
    }

    private void ScrollBar_ValueChanged(object sender, EventArgs e)
    {
      // Scrolling moves parts between slots, so the data is rebound first and the selection
      // highlight is recomputed for the new offset.
      this.UpdateValues();
      this.UpdateSelected();
    }
  }
}
