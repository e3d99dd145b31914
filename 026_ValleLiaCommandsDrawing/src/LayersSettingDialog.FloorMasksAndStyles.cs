/*
 * Holds the dialog's nested helpers for grid column settings, per-floor display masks and
 * spreadsheet cell borders. TabSetting applies saved column visibility, order and width to a
 * grid's columns, and answers questions about what kind of tab it describes. The floor-mask
 * classes form a four-level tree. A viewport item reads and writes its own masks, and each level
 * above it (layout, layout-tab group, all) sends every write down to each child and merges its
 * children's states into Checked, Unchecked or Indeterminate. CellStyle keeps per-side BorderStyle
 * objects and copies them on the way in and out, so a CellStyle does not share border objects with
 * its callers; BorderStyleTarget ties one CellStyle to a row and column.
 */
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Web;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DataGridViewColumnCollection = System.Windows.Forms.DataGridViewColumnCollection;

namespace ValleLia.Commands.Drawing {
  public partial class LayersSettingDialog : Form, IMoveFocusByEnterKey {
    public partial class TabSetting {
      /// <summary>
      /// Walks the saved per-column lists by position, so ColumnDisplay, ColumnDisplayIndex and
      /// ColumnWidth are expected to line up with the grid's column order. The loop stops at
      /// whichever of ColumnDisplay.Count and columns.Count is smaller: for example, 10 saved
      /// entries against 8 columns touch only columns 0 to 7.
      /// </summary>
      public void Apply(ref DataGridViewColumnCollection columns) {
        // An empty ColumnDisplay leaves every column unchanged.
        if (0 < this.ColumnDisplay.Count) {
          for (int i = 0; i < this.ColumnDisplay.Count; ++i) {
            if (i >= columns.Count)
              break;
            // A header equal to either of the two compared texts is rewritten to the second text
            // when AllExternal is true and to the first otherwise. Any other header yields null
            // and is left alone.
            string str = columns[i].HeaderText.Equals("レイヤー名") || columns[i].HeaderText.Equals("外部参照ファイル名") ? (this.AllExternal ? "外部参照ファイル名" : "レイヤー名") : (string) null;
            if (!string.IsNullOrEmpty(str)) {
              columns[i].HeaderText = str;
              // Freezing keeps this name column in place while the grid scrolls sideways.
              columns[i].Frozen = true;
            }
            // The hide list is matched against the column's Tag text when it is non-empty, and
            // otherwise against the header text, which may have just been rewritten above.
            string key = columns[i].HeaderText;
            if (columns[i].Tag != null && !string.IsNullOrEmpty(columns[i].Tag.ToString()))
              key = columns[i].Tag.ToString();
            // A column listed in HideColumns stays hidden whatever its saved display flag says.
            columns[i].Visible = !this.HideColumns.Contains(key) ? this.ColumnDisplay[i] : false;
            int count = columns.Count;
            // Only columns already at display position 5 or later are moved, so the first five
            // positions keep their layout. For example, a column at position 7 with saved index 3
            // moves to 3, while a column at position 2 stays put. A saved index at or beyond the
            // column count is skipped rather than assigned, since DataGridView rejects
            // out-of-range display indices.
            if (columns[i].DisplayIndex >= 5 && this.ColumnDisplayIndex[i] < count)
              columns[i].DisplayIndex = this.ColumnDisplayIndex[i];
            // Saved widths are applied only to columns whose Resizable is explicitly True; columns
            // set to NotSet or False keep their current width.
            if (columns[i].Resizable == DataGridViewTriState.True)
              columns[i].Width = this.ColumnWidth[i];
          }
        }
      }

      public bool ContainsCategory(ValleLia.Drawing.Layer.LayerCategory category) {
        bool contains = this.Categories.Contains(category);
        return contains;
      }

      /// <summary>
      /// A null or empty Divisions list means no filter, so every division is accepted.
      /// </summary>
      public bool ContainsDivision(string division) {
        if (this.Divisions != null && this.Divisions.Count != 0)
          return this.Divisions.Contains(division);
        return true;
      }

      /// <summary>
      /// True when AllExternal is set or ExternalID is nonzero; a tab with a zero ID and
      /// AllExternal false is not external.
      /// </summary>
      public bool IsExternal() {
        return !this.AllExternal && this.ExternalID == 0U ? false : true;
      }

      public bool IsGroup() {
        bool isGroup = this.FolderKey == "グループ";
        return isGroup;
      }

      /// <summary>
      /// A tab counts as normal only when it is neither external nor a group, so a group tab that
      /// also has a nonzero ExternalID is not normal.
      /// </summary>
      public bool IsNormal() {
        return !this.IsExternal() && !this.IsGroup();
      }

      public bool IsAllExternal() {
        return this.AllExternal;
      }

      /// <summary>
      /// Overwrites the first four SortKeys entries only when exactly four keys are given; null or
      /// any other count leaves SortKeys untouched. SortKeys must already hold at least four slots.
      /// </summary>
      public void CopySortKeys(List<string> sortKeys) {
        if (sortKeys != null && sortKeys.Count == 4) {
          for (int index = 0; index < 4; ++index)
            this.SortKeys[index] = sortKeys[index];
        }
      }
    }

    /// <summary>
    /// Common surface for one level of the mask tree. Getters report a floor's display flag as a
    /// CheckState, and setters write the same bool into everything the item covers.
    /// </summary>
    public abstract class FloorMaskItem {
      public abstract CheckState GetDisplayState(uint layerID, string floorName);

      public abstract CheckState GetExternalDisplayState(uint externalID, uint layerID, string floorName);

      public abstract CheckState GetExternalGroupDisplayState(uint externalGroupID, string floorName);

      public abstract void SetDisplayState(uint layerID, string floorName, bool isDisplay);

      public abstract void SetExternalDisplayState(uint externalID, uint layerID, string floorName, bool isDisplay);

      public abstract void SetExternalExternalGroupDisplayState(uint externalGroupID, string floorName, bool isDisplay);
    }

    /// <summary>
    /// Leaf of the mask tree: each call goes straight to one of its three masks. These are the
    /// layer flags, the per-external layer flags, and the external-group flags, which are keyed by
    /// group ID.
    /// </summary>
    public class ViewportFloorMaskItem : FloorMaskItem {
      private uint id;
      private FloorMask floorMask;
      private ExternalFloorMask externalFloorMask;
      private FloorMask externalGroupFloorMask;

      // Works on the viewport's own floor masks, so edits go to them.
      public ViewportFloorMaskItem(uint id, FloorMask floorMask, ExternalFloorMask externalFloorMask, FloorMask externalGroupFloorMask) {
        this.id = id;
        this.floorMask = floorMask;
        this.externalFloorMask = externalFloorMask;
        this.externalGroupFloorMask = externalGroupFloorMask;
      }

      public uint ID {
        get {
          return this.id;
        }
      }

      public FloorMask Mask {
        get {
          return this.floorMask;
        }
      }

      public ExternalFloorMask ExternalMask {
        get {
          return this.externalFloorMask;
        }
      }

      public FloorMask ExternalGroupMask {
        get {
          return this.externalGroupFloorMask;
        }
      }

      public override CheckState GetDisplayState(uint layerID, string floorName) {
        // Viewport masks are two-valued, so this level only ever yields Checked or Unchecked.
        CheckState checkState = !this.floorMask.IsDisplay(layerID, floorName) ? CheckState.Unchecked : CheckState.Checked;
        return checkState;
      }

      public override CheckState GetExternalDisplayState(uint externalID, uint layerID, string floorName) {
        // An external with no entry in the external mask counts as displayed, so an external that
        // has not been configured shows as Checked.
        if (!this.externalFloorMask.Contains(externalID))
          return CheckState.Checked;
        CheckState checkState = !this.externalFloorMask.FindMask(externalID).IsDisplay(layerID, floorName) ? CheckState.Unchecked : CheckState.Checked;
        return checkState;
      }

      public override CheckState GetExternalGroupDisplayState(uint externalGroupID, string floorName) {
        CheckState checkState = !this.externalGroupFloorMask.IsDisplay(externalGroupID, floorName) ? CheckState.Unchecked : CheckState.Checked;
        return checkState;
      }

      public override void SetDisplayState(uint layerID, string floorName, bool isDisplay) {
        this.floorMask.SetDisplay(layerID, floorName, isDisplay);
      }

      public override void SetExternalDisplayState(uint externalID, uint layerID, string floorName, bool isDisplay) {
        this.externalFloorMask.GetMask(externalID).SetDisplay(layerID, floorName, isDisplay);
      }

      public override void SetExternalExternalGroupDisplayState(uint externalGroupID, string floorName, bool isDisplay) {
        this.externalGroupFloorMask.SetDisplay(externalGroupID, floorName, isDisplay);
      }
    }

    /// <summary>
    /// Groups the viewport items of one layout. Reads merge the viewports' states, and writes go to
    /// each viewport in list order.
    /// </summary>
    public class LayoutFloorMaskItem : FloorMaskItem {
      private uint id;
      /// <summary>
      /// Viewports are kept in insertion order; the first one supplies the reference state for each
      /// merge.
      /// </summary>
      private List<ViewportFloorMaskItem> items;

      public LayoutFloorMaskItem(uint id) {
        this.id = id;
        this.items = new List<ViewportFloorMaskItem>();
      }

      public uint ID {
        get {
          return this.id;
        }
      }

      /// <summary>
      /// Returns the live list, so changes made through it affect later merges and writes.
      /// </summary>
      public List<ViewportFloorMaskItem> ViewportItems {
        get {
          return this.items;
        }
      }

      public void Add(ViewportFloorMaskItem item) {
        this.items.Add(item);
      }

      /// <summary>
      /// Takes the first viewport's state as the reference and returns Indeterminate at the first
      /// viewport that differs. For viewports Checked, Checked, Unchecked, the third one ends the
      /// loop. With no viewports the result is Unchecked. No early Indeterminate test is needed
      /// here, because viewport items only return Checked or Unchecked.
      /// </summary>
      public override CheckState GetDisplayState(uint layerID, string floorName) {
        CheckState checkState = CheckState.Unchecked;
        bool isFirst = true;
        foreach (ViewportFloorMaskItem viewportFloorMaskItem in items) {
          if (isFirst) {
            checkState = viewportFloorMaskItem.GetDisplayState(layerID, floorName);
            isFirst = false;
          } else if (checkState != viewportFloorMaskItem.GetDisplayState(layerID, floorName))
            return CheckState.Indeterminate;
        }
        return checkState;
      }

      /// <summary>
      /// Same merge as GetDisplayState. A viewport with no entry for externalID takes part in the
      /// comparison as Checked.
      /// </summary>
      public override CheckState GetExternalDisplayState(uint externalID, uint layerID, string floorName) {
        CheckState checkState = CheckState.Unchecked;
        bool isFirst = true;
        foreach (ViewportFloorMaskItem viewportFloorMaskItem in items) {
          if (isFirst) {
            checkState = viewportFloorMaskItem.GetExternalDisplayState(externalID, layerID, floorName);
            isFirst = false;
          } else if (checkState != viewportFloorMaskItem.GetExternalDisplayState(externalID, layerID, floorName))
            return CheckState.Indeterminate;
        }
        return checkState;
      }

      /// <summary>
      /// Same first-as-reference merge, applied to the external-group flags.
      /// </summary>
      public override CheckState GetExternalGroupDisplayState(uint externalGroupID, string floorName) {
        CheckState checkState = CheckState.Unchecked;
        bool isFirst = true;
        foreach (ViewportFloorMaskItem viewportFloorMaskItem in items) {
          if (isFirst) {
            checkState = viewportFloorMaskItem.GetExternalGroupDisplayState(externalGroupID, floorName);
            isFirst = false;
          } else if (checkState != viewportFloorMaskItem.GetExternalGroupDisplayState(externalGroupID, floorName))
            return CheckState.Indeterminate;
        }
        return checkState;
      }

      /// <summary>
      /// Writes the same value into every viewport, so a single change on a mixed layout replaces
      /// each viewport's own setting.
      /// </summary>
      public override void SetDisplayState(uint layerID, string floorName, bool isDisplay) {
        foreach (ViewportFloorMaskItem viewportFloorMaskItem in items)
          viewportFloorMaskItem.SetDisplayState(layerID, floorName, isDisplay);
      }

      public override void SetExternalDisplayState(uint externalID, uint layerID, string floorName, bool isDisplay) {
        foreach (ViewportFloorMaskItem viewportFloorMaskItem in items)
          viewportFloorMaskItem.SetExternalDisplayState(externalID, layerID, floorName, isDisplay);
      }

      public override void SetExternalExternalGroupDisplayState(uint externalGroupID, string floorName, bool isDisplay) {
        foreach (ViewportFloorMaskItem viewportFloorMaskItem in items)
          viewportFloorMaskItem.SetExternalExternalGroupDisplayState(externalGroupID, floorName, isDisplay);
      }
    }

    /// <summary>
    /// The level above layouts: it merges the states of its layouts and passes each write to every
    /// layout, which passes it on to that layout's viewports.
    /// </summary>
    public class LayoutTabGroupFloorMaskItem : FloorMaskItem {
      private List<LayoutFloorMaskItem> items;

      public LayoutTabGroupFloorMaskItem() {
        this.items = new List<LayoutFloorMaskItem>();
      }

      public void Add(LayoutFloorMaskItem item) {
        this.items.Add(item);
      }

      /// <summary>
      /// Unlike at the layout level, a child here can already be Indeterminate. If the first layout
      /// is, the method returns at once without asking the others. A later Indeterminate layout
      /// differs from a Checked or Unchecked reference, so it also ends in Indeterminate. An empty
      /// layout counts as Unchecked, so one empty layout beside fully checked ones makes the group
      /// Indeterminate.
      /// </summary>
      public override CheckState GetDisplayState(uint layerID, string floorName) {
        CheckState checkState = CheckState.Unchecked;
        bool isFirst = true;
        foreach (LayoutFloorMaskItem layoutFloorMaskItem in items) {
          if (isFirst) {
            checkState = layoutFloorMaskItem.GetDisplayState(layerID, floorName);
            isFirst = false;
            if (checkState == CheckState.Indeterminate)
              return CheckState.Indeterminate;
          } else if (checkState != layoutFloorMaskItem.GetDisplayState(layerID, floorName))
            return CheckState.Indeterminate;
        }
        return checkState;
      }

      /// <summary>
      /// Same merge as GetDisplayState, with the early return when the first layout is mixed.
      /// </summary>
      public override CheckState GetExternalDisplayState(uint externalID, uint layerID, string floorName) {
        CheckState checkState = CheckState.Unchecked;
        bool isFirst = true;
        foreach (LayoutFloorMaskItem layoutFloorMaskItem in items) {
          if (isFirst) {
            checkState = layoutFloorMaskItem.GetExternalDisplayState(externalID, layerID, floorName);
            isFirst = false;
            if (checkState == CheckState.Indeterminate)
              return CheckState.Indeterminate;
          } else if (checkState != layoutFloorMaskItem.GetExternalDisplayState(externalID, layerID, floorName))
            return CheckState.Indeterminate;
        }
        return checkState;
      }

      /// <summary>
      /// Same merge as GetDisplayState, applied to external-group flags.
      /// </summary>
      public override CheckState GetExternalGroupDisplayState(uint externalGroupID, string floorName) {
        CheckState checkState = CheckState.Unchecked;
        bool isFirst = true;
        foreach (LayoutFloorMaskItem layoutFloorMaskItem in items) {
          if (isFirst) {
            checkState = layoutFloorMaskItem.GetExternalGroupDisplayState(externalGroupID, floorName);
            isFirst = false;
            if (checkState == CheckState.Indeterminate)
              return CheckState.Indeterminate;
          } else if (checkState != layoutFloorMaskItem.GetExternalGroupDisplayState(externalGroupID, floorName))
            return CheckState.Indeterminate;
        }
        return checkState;
      }

      /// <summary>
      /// Writes cascade from group to layout to viewport, touching every viewport mask under this
      /// group.
      /// </summary>
      public override void SetDisplayState(uint layerID, string floorName, bool isDisplay) {
        foreach (LayoutFloorMaskItem layoutFloorMaskItem in items)
          layoutFloorMaskItem.SetDisplayState(layerID, floorName, isDisplay);
      }

      public override void SetExternalDisplayState(uint externalID, uint layerID, string floorName, bool isDisplay) {
        foreach (LayoutFloorMaskItem layoutFloorMaskItem in items)
          layoutFloorMaskItem.SetExternalDisplayState(externalID, layerID, floorName, isDisplay);
      }

      public override void SetExternalExternalGroupDisplayState(uint externalGroupID, string floorName, bool isDisplay) {
        foreach (LayoutFloorMaskItem layoutFloorMaskItem in items)
          layoutFloorMaskItem.SetExternalExternalGroupDisplayState(externalGroupID, floorName, isDisplay);
      }
    }

    /// <summary>
    /// Root of the tree: it merges its layout-tab groups the same way and sends each write to every
    /// viewport reachable below it.
    /// </summary>
    public class AllFloorMaskItem : FloorMaskItem {
      private List<LayoutTabGroupFloorMaskItem> items;

      public AllFloorMaskItem() {
        this.items = new List<LayoutTabGroupFloorMaskItem>();
      }

      public void Add(LayoutTabGroupFloorMaskItem item) {
        this.items.Add(item);
      }

      /// <summary>
      /// For example, groups reporting Checked and then Indeterminate give Indeterminate at the
      /// second group. Groups that are all Unchecked, or no groups at all, give Unchecked.
      /// </summary>
      public override CheckState GetDisplayState(uint layerID, string floorName) {
        CheckState checkState = CheckState.Unchecked;
        bool isFirst = true;
        foreach (LayoutTabGroupFloorMaskItem layoutTabGroupFloorMaskItem in items) {
          if (isFirst) {
            checkState = layoutTabGroupFloorMaskItem.GetDisplayState(layerID, floorName);
            isFirst = false;
            if (checkState == CheckState.Indeterminate)
              return CheckState.Indeterminate;
          } else if (checkState != layoutTabGroupFloorMaskItem.GetDisplayState(layerID, floorName))
            return CheckState.Indeterminate;
        }
        return checkState;
      }

      public override CheckState GetExternalDisplayState(uint externalID, uint layerID, string floorName) {
        CheckState checkState = CheckState.Unchecked;
        bool isFirst = true;
        foreach (LayoutTabGroupFloorMaskItem layoutTabGroupFloorMaskItem in items) {
          if (isFirst) {
            checkState = layoutTabGroupFloorMaskItem.GetExternalDisplayState(externalID, layerID, floorName);
            isFirst = false;
            if (checkState == CheckState.Indeterminate)
              return CheckState.Indeterminate;
          } else if (checkState != layoutTabGroupFloorMaskItem.GetExternalDisplayState(externalID, layerID, floorName))
            return CheckState.Indeterminate;
        }
        return checkState;
      }

      public override CheckState GetExternalGroupDisplayState(uint externalGroupID, string floorName) {
        CheckState checkState = CheckState.Unchecked;
        bool isFirst = true;
        foreach (LayoutTabGroupFloorMaskItem layoutTabGroupFloorMaskItem in items) {
          if (isFirst) {
            checkState = layoutTabGroupFloorMaskItem.GetExternalGroupDisplayState(externalGroupID, floorName);
            isFirst = false;
            if (checkState == CheckState.Indeterminate)
              return CheckState.Indeterminate;
          } else if (checkState != layoutTabGroupFloorMaskItem.GetExternalGroupDisplayState(externalGroupID, floorName))
            return CheckState.Indeterminate;
        }
        return checkState;
      }

      /// <summary>
      /// A single write here reaches every viewport mask held by any layout in any group.
      /// </summary>
      public override void SetDisplayState(uint layerID, string floorName, bool isDisplay) {
        foreach (LayoutTabGroupFloorMaskItem groupFloorMaskItem in items)
          groupFloorMaskItem.SetDisplayState(layerID, floorName, isDisplay);
      }

      public override void SetExternalDisplayState(uint externalID, uint layerID, string floorName, bool isDisplay) {
        foreach (LayoutTabGroupFloorMaskItem groupFloorMaskItem in items)
          groupFloorMaskItem.SetExternalDisplayState(externalID, layerID, floorName, isDisplay);
      }

      public override void SetExternalExternalGroupDisplayState(uint externalGroupID, string floorName, bool isDisplay) {
        foreach (LayoutTabGroupFloorMaskItem groupFloorMaskItem in items)
          groupFloorMaskItem.SetExternalExternalGroupDisplayState(externalGroupID, floorName, isDisplay);
      }
    }

    /// <summary>
    /// Per-node payload holding a mask item, a floor-mask item and a checked flag.
    /// </summary>
    public class TreeNodeTag {
      public LayersSettingDialog.MaskItem Mask;
      public LayersSettingDialog.FloorMaskItem FloorMask;
      public bool Checked;
    }

    public class FloorCellCheckBoxPos {
      public string FloorName;
      public int Start;
      public int End;
    }

    public class MixDesignTag {
      public bool PenColor;
      public bool PenWidth;
      public bool PenPattern;
      public bool SinglePenWidth;
      public bool SinglePenPattern;
      public bool OverrideOfColor;
      public bool OverrideOfWidth;
      public bool OverrideOfPattern;
      public bool OverrideOfSingleWidth;
      public bool OverrideOfSinglePattern;
    }

    /// <summary>
    /// One side's border settings, held as SpreadsheetGear line style, weight and colour.
    /// </summary>
    private class BorderStyle {
      public SpreadsheetGear.LineStyle LineStyle;
      public BorderWeight BorderWeight;
      public SpreadsheetGear.Color BorderColor;

      public BorderStyle(SpreadsheetGear.LineStyle lineStyle, BorderWeight borderWeight, SpreadsheetGear.Color borderColor) {
        this.LineStyle = lineStyle;
        this.BorderWeight = borderWeight;
        this.BorderColor = borderColor;
      }

      /// <summary>
      /// Returns a new BorderStyle with the same three values, so assigning to the copy's fields
      /// does not change this instance.
      /// </summary>
      public LayersSettingDialog.BorderStyle Clone() {
        if (this == null)
          return null;
        return new LayersSettingDialog.BorderStyle(this.LineStyle, this.BorderWeight, this.BorderColor);
      }
    }

    /// <summary>
    /// Border settings for the four sides of a cell; any side may be null.
    /// </summary>
    private class CellStyle {
      private LayersSettingDialog.BorderStyle top;
      private LayersSettingDialog.BorderStyle bottom;
      private LayersSettingDialog.BorderStyle left;
      private LayersSettingDialog.BorderStyle right;

      /// <summary>
      /// Builds a separate BorderStyle for each requested side from the same three values; sides
      /// whose flag is false stay null.
      /// </summary>
      public CellStyle(bool applyTop, bool applyBottom, bool applyLeft, bool applyRight, SpreadsheetGear.LineStyle lineStyle, BorderWeight borderWeight, SpreadsheetGear.Color borderColor) {
        if (applyTop)
          this.top = new LayersSettingDialog.BorderStyle(lineStyle, borderWeight, borderColor);
        else
          this.top = null;
        if (applyBottom)
          this.bottom = new LayersSettingDialog.BorderStyle(lineStyle, borderWeight, borderColor);
        else
          this.bottom = null;
        if (applyLeft)
          this.left = new LayersSettingDialog.BorderStyle(lineStyle, borderWeight, borderColor);
        else
          this.left = null;
        if (applyRight)
          this.right = new LayersSettingDialog.BorderStyle(lineStyle, borderWeight, borderColor);
        else
          this.right = null;
      }

      /// <summary>
      /// Clones each non-null argument, so passing one BorderStyle for several sides still yields
      /// separate objects that can be changed independently.
      /// </summary>
      public CellStyle(
        LayersSettingDialog.BorderStyle top,
        LayersSettingDialog.BorderStyle bottom,
        LayersSettingDialog.BorderStyle left,
        LayersSettingDialog.BorderStyle right) {
        this.top = top == null ? null : top.Clone();
        this.bottom = bottom == null ? null : bottom.Clone();
        this.left = left == null ? null : left.Clone();
        this.right = right == null ? null : right.Clone();
      }

      /// <summary>
      /// Copy constructor behind Clone. It reads the other instance's private fields directly and
      /// clones each non-null side.
      /// </summary>
      public CellStyle(LayersSettingDialog.CellStyle cellStyle) {
        this.top = cellStyle.top == null ? null : cellStyle.top.Clone();
        this.bottom = cellStyle.bottom == null ? null : cellStyle.bottom.Clone();
        this.left = cellStyle.left == null ? null : cellStyle.left.Clone();
        this.right = cellStyle.right == null ? null : cellStyle.right.Clone();
      }

      /// <summary>
      /// The getter and setter both clone, so editing a returned BorderStyle does not change this
      /// cell style. Assign the edited object back through the setter to apply the change.
      /// </summary>
      public LayersSettingDialog.BorderStyle Top {
        get {
          return this.top == null ? null : this.top.Clone();
        }
        set {
          this.top = value == null ? null : value.Clone();
        }
      }

      public LayersSettingDialog.BorderStyle Bottom {
        get {
          return this.bottom == null ? null : this.bottom.Clone();
        }
        set {
          this.bottom = value == null ? null : value.Clone();
        }
      }

      public LayersSettingDialog.BorderStyle Left {
        get {
          return this.left == null ? null : this.left.Clone();
        }
        set {
          this.left = value == null ? null : value.Clone();
        }
      }

      public LayersSettingDialog.BorderStyle Right {
        get {
          return this.right == null ? null : this.right.Clone();
        }
        set {
          this.right = value == null ? null : value.Clone();
        }
      }

      public LayersSettingDialog.CellStyle Clone() {
        return new LayersSettingDialog.CellStyle(this);
      }

      /// <summary>
      /// Gives all four sides the same settings; the constructor clones the style once per side.
      /// </summary>
      public static LayersSettingDialog.CellStyle Create(LayersSettingDialog.BorderStyle style) {
        return new LayersSettingDialog.CellStyle(style, style, style, style);
      }

      public static LayersSettingDialog.CellStyle Create(
        LayersSettingDialog.BorderStyle topStyle,
        LayersSettingDialog.BorderStyle bottomStyle,
        LayersSettingDialog.BorderStyle leftStyle,
        LayersSettingDialog.BorderStyle rightStyle) {
        return new LayersSettingDialog.CellStyle(topStyle, bottomStyle, leftStyle, rightStyle);
      }
    }

    private partial class BorderStyleTarget {
      /// <summary>
      /// Grid position of the cell that Style is meant for.
      /// </summary>
      public int RowIndex;
      public int ColumnIndex;
      public LayersSettingDialog.CellStyle Style;

      /// <summary>
      /// Builds the CellStyle from per-side flags and one shared line style, weight and colour,
      /// exactly as the flag-based CellStyle constructor does.
      /// </summary>
      public BorderStyleTarget(int rowIndex, int columnIndex, bool applyTop, bool applyBottom, bool applyLeft, bool applyRight, SpreadsheetGear.LineStyle lineStyle, BorderWeight borderWeight, SpreadsheetGear.Color borderColor) {
        this.RowIndex = rowIndex;
        this.ColumnIndex = columnIndex;
        this.Style = new LayersSettingDialog.CellStyle(applyTop, applyBottom, applyLeft, applyRight, lineStyle, borderWeight, borderColor);
      }
    }
  }
}
