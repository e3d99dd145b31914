/*
 * Holds the ordered list of markup items for a drawing, where list order is drawing order, so
 * later items are on top. It handles selection, reordering, removal and grouped edits, with an
 * undo and redo stack of MarkupHistory records. Edits follow a fixed sequence: BackupSelected
 * swaps selected items for linked clones, then SetParameter, Move, Rotate, Modify or Restore act
 * only on those clones. FlushBackup then commits them as one undo step, or CancelBackup drops
 * them. Selection is two-stage: hit tests set the transient selecting flag, and
 * SelectingToSelected turns it into the selected flag. Read and Write store the items as flat
 * keyed entries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ValleLia.Tools;

namespace ValleLia.Shading {
   [Serializable]
   public class MarkupItems {
      /// <summary>
      /// The only serialized state; undo, redo and backup below are NonSerialized, so after
      /// deserialization they are null, which is why every member checks them for null before use.
      /// </summary>
      private List<MarkupItem> items;

      [NonSerialized]
      private List<MarkupHistory> undo;

      [NonSerialized]
      private List<MarkupHistory> redo;

      [NonSerialized]
      private List<MarkupItem> backupItems;

      /// <summary>
      /// Counts items with the selected flag; the counts below follow the same single-pass pattern
      /// with a different flag test.
      /// </summary>
      public int SelectedCount {
         get {
            int count = 0;
            foreach (var item in items) {
               if (item.selected) {
                  count++;
               }
            }
            return count;
         }
      }

      public int SelectingCount {
         get {
            int count = 0;
            foreach (var item in items) {
               if (item.selecting) {
                  count++;
               }
            }
            return count;
         }
      }

      public int RotatableSelectedCount {
         get {
            int count = 0;
            foreach (var item in items) {
               if (item.selected && item.Rotatable) {
                  count++;
               }
            }
            return count;
         }
      }

      /// <summary>
      /// Reports 0 rather than throwing while the stack is still null after construction or
      /// deserialization.
      /// </summary>
      public int UndoCount {
         get {
            if(undo == null) {
               return 0;
            }
            return undo.Count;
         }
      }

      public int RedoCount {
         get {
            if (redo == null) {
               return 0;
            }
            return redo.Count;
         }
      }

      public bool HasBackup {
         get {
            return backupItems != null;
         }
      }

      /// <summary>
      /// True only when exactly one item is selected and it is a MarkupTextItem whose StartPoint
      /// equals EndPoint; a second selected item returns false at once, and no selection falls
      /// through to count == 1 being false.
      /// </summary>
      public bool SingleSelectedTextItem {
         get {
            int count = 0;
            foreach (var item in items) {
               if (item.selected) {
                  ++count;
                  if (count == 1) {
                     var textItem = item as MarkupTextItem;
                     if (textItem == null) {
                        return false;
                     }
                     if (textItem.StartPoint != textItem.EndPoint) {
                        return false;
                     }
                  }
                  else {
                     return false;
                  }
               }
            }
            return count == 1;
         }
      }

      /// <summary>
      /// Same test as SingleSelectedTextItem but requires StartPoint and EndPoint to differ, so any
      /// one selected text item satisfies at most one of the two properties.
      /// </summary>
      public bool SingleSelectedLineTextItem {
         get {
            int count = 0;
            foreach (var item in items) {
               if (item.selected) {
                  ++count;
                  if (count == 1) {
                     var textItem = item as MarkupTextItem;
                     if (textItem == null) {
                        return false;
                     }
                     if (textItem.StartPoint == textItem.EndPoint) {
                        return false;
                     }
                  }
                  else {
                     return false;
                  }
               }
            }
            return count == 1;
         }
      }

      public MarkupItems() {
         items = new List<MarkupItem>();
      }

      /// <summary>
      /// The history gets its own list so later changes to the caller's itemList do not alter what
      /// Undo removes; like every recorded action, it clears redo because a new action invalidates
      /// the redo branch.
      /// </summary>
      public void Add(List<MarkupItem> itemList) {
         foreach (var item in itemList) {
            items.Add(item);
         }
         var history = new MarkupHistory();
         history.Command = MarkupHistory.CommandType.Add;
         history.Items = new List<MarkupItem>();
         foreach (var item in itemList) {
            history.Items.Add(item);
         }
         if (undo == null) {
            undo = new List<MarkupHistory>();
         }
         undo.Add(history);
         if (redo != null) {
            redo.Clear();
         }
      }

      public void Add(MarkupItem item) {
         items.Add(item);
         var history = new MarkupHistory();
         history.Command = MarkupHistory.CommandType.Add;
         history.Items = new List<MarkupItem> {
            item
         };
         if (undo == null) {
            undo = new List<MarkupHistory>();
         }
         undo.Add(history);
         if (redo != null) {
            redo.Clear();
         }
      }

      /// <summary>
      /// Stores the current list itself as the history snapshot and builds a fresh list, so the old
      /// list stays intact and Undo can swap it back in whole.
      /// </summary>
      public void RemoveSelected() {
         var history = new MarkupHistory();
         history.Command = MarkupHistory.CommandType.Remove;
         history.Items = items;
         var newItems = new List<MarkupItem>();
         foreach (var item in items) {
            if (!item.selected) {
               newItems.Add(item);
            }
            else {
               // Clearing selected on removed items means they come back unselected when the
               // removal is undone.
               item.selected = false;
            }
         }
         items = newItems;
         if (undo == null) {
            undo = new List<MarkupHistory>();
         }
         undo.Add(history);
         if (redo != null) {
            redo.Clear();
         }
      }

      /// <summary>
      /// Keeps relative order within each group. For [A, B*, C, D*] with B and D selected, front
      /// true gives [A, C, B, D] and puts the selection on top, while front false gives [B, D, A,
      /// C] and puts it at the bottom. The old list is kept as a Sort snapshot, and every selected
      /// flag is cleared afterwards.
      /// </summary>
      public void SortSelected(bool front) {
         var history = new MarkupHistory();
         history.Command = MarkupHistory.CommandType.Sort;
         history.Items = items;
         var newItems = new List<MarkupItem>();
         foreach (var item in items) {
            if (item.selected != front) {
               newItems.Add(item);
            }
         }
         foreach (var item in items) {
            if (item.selected == front) {
               newItems.Add(item);
            }
         }
         foreach (var item in items) {
            if (item.selected) {
               item.selected = false;
            }
         }
         items = newItems;
         if (undo == null) {
            undo = new List<MarkupHistory>();
         }
         undo.Add(history);
         if (redo != null) {
            redo.Clear();
         }
      }

      /// <summary>
      /// Starts a grouped edit. The current list becomes backupItems unchanged, and a new list
      /// replaces each selected item with a selected clone whose backup field points at the
      /// original. No undo entry is pushed until FlushBackup.
      /// </summary>
      public void BackupSelected() {
         backupItems = items;
         var newItems = new List<MarkupItem>();
         foreach (var item in items) {
            if (!item.selected) {
               newItems.Add(item);
            }
            else {
               var newItem = item.Clone();
               newItem.backup = item;
               newItem.selected = true;
               newItems.Add(newItem);
            }
         }
         items = newItems;
         if (redo != null) {
            redo.Clear();
         }
      }

      /// <summary>
      /// Commits the edit as one Edit history step that holds the pre-edit list. Each clone is
      /// unlinked from its original, and the original's selected and selecting flags are cleared so
      /// it shows unselected if the step is undone. A clone whose CheckParameters returns false is
      /// dropped from the new list. When no backup is active, the call does nothing.
      /// </summary>
      public void FlushBackup() {
         if (backupItems != null) {
            var history = new MarkupHistory();
            history.Command = MarkupHistory.CommandType.Edit;
            history.Items = backupItems;
            backupItems = null;
            var newItems = new List<MarkupItem>();
            foreach (var item in items) {
               var old = item.backup;
               if (old != null) {
                  old.selected = false;
                  item.backup.selecting = false;
                  item.backup = null;
                  if (item.CheckParameters()) {
                     newItems.Add(item);
                  }
               }
               else {
                  newItems.Add(item);
               }
            }
            items = newItems;
            if (undo == null) {
               undo = new List<MarkupHistory>();
            }
            undo.Add(history);
            if (redo != null) {
               redo.Clear();
            }
         }
      }

      /// <summary>
      /// Discards the clones by putting the pre-edit list back; no history is recorded.
      /// </summary>
      public void CancelBackup() {
         if (backupItems != null) {
            items = backupItems;
            backupItems = null;
         }
      }

      /// <summary>
      /// Returns the value shared by every selected item that reports the parameter. Selected items
      /// whose GetParameter returns false are ignored. The result is null when no item reports it
      /// or when any two values differ; for example, "2" and "2" give "2", while "2" and "3" give
      /// null.
      /// </summary>
      public string GetParameter(string name) {
         string value = null;
         foreach (var item in items) {
            if (item.selected) {
               string val = null;
               if (item.GetParameter(name, ref val)) {
                  if (value == null) {
                     value = val;
                  }
                  else {
                     if (value != val) {
                        value = null;
                        break;
                     }
                  }
               }
            }
         }
         return value;
      }

      /// <summary>
      /// Like Move, Rotate and Modify below, acts only on items with a backup link, the clones made
      /// by BackupSelected, so the originals held in backupItems stay untouched.
      /// </summary>
      public void SetParameter(string name, string value) {
         foreach (var item in items) {
            if (item.backup != null) {
               item.SetParameter(name, value);
            }
         }
      }

      public void Move(SizeF vector) {
         foreach (var item in items) {
            if (item.backup != null) {
               item.Move(vector);
            }
         }
      }

      public void Rotate(MarkupRotateInfo info) {
         foreach (var item in items) {
            if (item.backup != null) {
               item.Rotate(info);
            }
         }
      }

      public void Modify(MarkupModifyInfo info) {
         foreach (var item in items) {
            if (item.backup != null) {
               item.Modify(info);
            }
         }
      }

      /// <summary>
      /// Copies each original's state back into its clone, resetting the edit without ending it, so
      /// the clones remain linked for further changes.
      /// </summary>
      public void Restore() {
         foreach (var item in items) {
            var backup = item.backup;
            if (backup != null) {
               item.Copy(backup);
            }
         }
      }

      /// <summary>
      /// Add entries are reversed by removing those item references from the list. Remove, Edit and
      /// Sort entries swap the whole snapshot with the current list, and the entry then holds the
      /// list that Redo needs to swap back. The entry moves to the redo stack either way.
      /// </summary>
      public void Undo() {
         if (undo != null) {
            if (undo.Count <= 0) {
               return;
            }
            var history = undo[undo.Count - 1];
            undo.RemoveAt(undo.Count - 1);
            switch (history.Command) {
               case MarkupHistory.CommandType.Add: {
                     foreach (var item in history.Items) {
                        items.Remove(item);
                     }
                  }
                  break;
               case MarkupHistory.CommandType.Remove:
               case MarkupHistory.CommandType.Edit:
               case MarkupHistory.CommandType.Sort: {
                     var old = history.Items;
                     history.Items = items;
                     items = old;
                  }
                  break;
            }
            if (redo == null) {
               redo = new List<MarkupHistory>();
            }
            redo.Add(history);
         }
      }

      /// <summary>
      /// Mirrors Undo. A redone Add appends its items to the end of the list, and snapshot commands
      /// swap lists again before the entry returns to the undo stack.
      /// </summary>
      public void Redo() {
         if (redo != null) {
            if (redo.Count <= 0) {
               return;
            }
            var history = redo[redo.Count - 1];
            redo.RemoveAt(redo.Count - 1);
            switch (history.Command) {
               case MarkupHistory.CommandType.Add: {
                     foreach (var item in history.Items) {
                        items.Add(item);
                     }
                  }
                  break;
               case MarkupHistory.CommandType.Remove:
               case MarkupHistory.CommandType.Edit:
               case MarkupHistory.CommandType.Sort: {
                     var old = history.Items;
                     history.Items = items;
                     items = old;
                  }
                  break;
            }
            if (undo == null) {
               undo = new List<MarkupHistory>();
            }
            undo.Add(history);
         }
      }

      /// <summary>
      /// Empties both history stacks but leaves any active backup in place.
      /// </summary>
      public void Purge() {
         if (redo != null) {
            redo.Clear();
         }
         if (undo != null) {
            undo.Clear();
         }
      }

      /// <summary>
      /// Marks as selecting every item whose selected flag equals the given value and that
      /// intersects the range, and clears selecting on all others. Calling with false picks
      /// unselected items for SelectingToSelected to select; calling with true picks selected ones
      /// to deselect. Returns whether any flag changed.
      /// </summary>
      public bool SetMultiSelecting(RectangleF range, bool selected) {
         bool changed = false;
         foreach (var item in items) {
            if (item.selected == selected) {
               if (item.Intersects(range)) {
                  if (!item.selecting) {
                     item.selecting = true;
                     changed = true;
                  }
               }
               else {
                  if (item.selecting) {
                     item.selecting = false;
                     changed = true;
                  }
               }
            }
            else {
               if (item.selecting) {
                  item.selecting = false;
                  changed = true;
               }
            }
         }
         return changed;
      }

      /// <summary>
      /// Scans from the end of the list, the topmost drawn item, so only the first matching item
      /// that intersects the range becomes selecting; first stays true after that, and every later
      /// item is cleared.
      /// </summary>
      public bool SetSelecting(RectangleF range, bool selected) {
         bool changed = false;
         bool first = false;
         for (int i = items.Count - 1; i >= 0; i--) {
            var item = items[i];
            if (item.selected == selected && !first) {
               if (item.Intersects(range)) {
                  first = true;
                  if (!item.selecting) {
                     item.selecting = true;
                     changed = true;
                  }
               }
               else {
                  if (item.selecting) {
                     item.selecting = false;
                     changed = true;
                  }
               }
            }
            else {
               if (item.selecting) {
                  item.selecting = false;
                  changed = true;
               }
            }
         }
         return changed;
      }

      /// <summary>
      /// Cycles a hit downward through overlapping items. For [A, B, C, D] with C currently
      /// selecting, the scan finds C, then marks B if it matches and intersects, and otherwise
      /// tries A. If neither hits, at index 0 the scan wraps to the end and tries D, stopping on
      /// reaching C again. A new hit clears C's flag; with no hit, C stays selecting. With nothing
      /// selecting, next stays null and nothing changes.
      /// </summary>
      public bool SetSelectingNext(RectangleF range, bool selected) {
         bool changed = false;
         bool first = false;
         MarkupItem next = null;
         for (int i = items.Count - 1; i >= 0; i--) {
            var item = items[i];
            if (next == null) {
               if (item.selecting) {
                  next = item;
               }
            }
            else {
               if (item == next) {
                  break;
               }
               if (item.selected == selected && !first) {
                  if (item.Intersects(range)) {
                     first = true;
                     if (!item.selecting) {
                        item.selecting = true;
                        changed = true;
                     }
                  }
                  else {
                     if (item.selecting) {
                        item.selecting = false;
                        changed = true;
                     }
                  }
               }
               else {
                  if (item.selecting) {
                     item.selecting = false;
                     changed = true;
                  }
               }
            }
            // Setting i to Count makes the loop's decrement resume at the last index, which gives
            // a single wrap that the item == next check ends.
            if (i == 0 && !first && next != null) {
               i = items.Count;
            }
         }
         if (first && next != null) {
            next.selecting = false;
            changed = true;
         }
         return changed;
      }

      public bool ResetSelecting() {
         bool changed = false;
         foreach (var item in items) {
            if (item.selecting) {
               item.selecting = false;
               changed = true;
            }
         }
         return changed;
      }

      public bool ResetSelected() {
         bool changed = false;
         foreach (var item in items) {
            if (item.selected) {
               item.selected = false;
               changed = true;
            }
         }
         return changed;
      }

      /// <summary>
      /// Toggles selected rather than setting it, so a selecting item that was already selected
      /// becomes unselected.
      /// </summary>
      public bool SelectingToSelected() {
         bool changed = false;
         foreach (var item in items) {
            if (item.selecting) {
               item.selecting = false;
               item.selected = !item.selected;
               changed = true;
            }
         }
         return changed;
      }

      /// <summary>
      /// Returns null when nothing is selected and the shared ItemName when all selected items
      /// agree. A mix of "Text" and "LineText" gives "Text" in either order: "LineText" followed by
      /// "Text" rewrites name to "Text", and "Text" followed by "LineText" keeps it. Any other mix
      /// gives "Base" and stops the scan.
      /// </summary>
      public string GetSelectedItemName() {
         string name = null;
         foreach (var item in items) {
            if (item.selected) {
               if (name != null) {
                  if (name != item.ItemName) {
                     if (name == "Text") {
                        if (item.ItemName != "LineText") {
                           name = "Base";
                           break;
                        }
                     }
                     else if (name == "LineText") {
                        if (item.ItemName != "Text") {
                           name = "Base";
                           break;
                        }
                        name = "Text";
                     }
                     else {
                        name = "Base";
                        break;
                     }
                  }
               }
               else {
                  name = item.ItemName;
               }
            }
         }
         return name;
      }

      public void Draw(MarkupGraphics markupGraphics) {
         // In capture mode every item is drawn plainly in list order, with no selection styling or
         // trackers.
         if (markupGraphics.IsCaptureBitmap) {
            foreach (var item in items) {
               item.Draw(markupGraphics);
            }
         }
         else {
            int count = 0;
            MarkupItem lastSelectedItem = null;
            // Draws in three passes so highlighted items end up above plain ones: first items that
            // are neither selecting nor selected, then selected ones, then selecting ones. The
            // count also includes items that are both selected and selecting, and trackers use it.
            foreach (var item in items) {
               if (!item.selecting && !item.selected) {
                  item.Draw(markupGraphics);
               }
               else if (item.selected) {
                  ++count;
                  lastSelectedItem = item;
               }
            }
            // The transform is cloned before any offsets, and each offset draw restores it, so the
            // translations never add up across draws or items.
            var m = markupGraphics.Graphics.Transform.Clone();
            foreach (var item in items) {
               if (!item.selecting && item.selected) {
                  // Each selected item is drawn twice with FixColor set, offset by (1,1) and
                  // (0,1), then once at the original position with FixColor reset to 0.
                  markupGraphics.FixColor = 0xff3f3f3f;
                  markupGraphics.Graphics.TranslateTransform(1, 1);
                  item.Draw(markupGraphics);
                  markupGraphics.Graphics.Transform = m;
                  markupGraphics.Graphics.TranslateTransform(0, 1);
                  item.Draw(markupGraphics);
                  markupGraphics.Graphics.Transform = m;
                  markupGraphics.FixColor = 0;
                  item.Draw(markupGraphics);
               }
            }
            foreach (var item in items) {
               if (item.selecting) {
                  // Selecting items get three offset draws at two pixels down in one fixed color,
                  // two at one pixel down in another, and then the normal draw.
                  markupGraphics.FixColor = 0xff7f7f7f;
                  markupGraphics.Graphics.TranslateTransform(2, 2);
                  item.Draw(markupGraphics);
                  markupGraphics.Graphics.Transform = m;
                  markupGraphics.Graphics.TranslateTransform(1, 2);
                  item.Draw(markupGraphics);
                  markupGraphics.Graphics.Transform = m;
                  markupGraphics.Graphics.TranslateTransform(0, 2);
                  item.Draw(markupGraphics);

                  markupGraphics.Graphics.Transform = m;
                  markupGraphics.FixColor = 0xff3f3f3f;
                  markupGraphics.Graphics.TranslateTransform(1, 1);
                  item.Draw(markupGraphics);
                  markupGraphics.Graphics.Transform = m;
                  markupGraphics.Graphics.TranslateTransform(0, 1);
                  item.Draw(markupGraphics);
               
                  markupGraphics.Graphics.Transform = m;
                  markupGraphics.FixColor = 0;
                  item.Draw(markupGraphics);
               }
            }
            if (markupGraphics.ShowTrackers) {
               // Trackers appear only when exactly one item is selected, so lastSelectedItem is
               // that item and cannot be null here.
               if (count == 1) {
                  lastSelectedItem.DrawTrackers(markupGraphics);
               }
            }
         }
      }

      /// <summary>
      /// Tracker hit testing works only with exactly one selected item; with none or several, it
      /// returns null.
      /// </summary>
      public string FindTracker(Point p, Size size, bool largeRange) {
         int count = 0;
         MarkupItem item = null;
         foreach (var each in items) {
            if (each.selected) {
               count++;
               item = each;
            }
         }
         if (count == 1) {
            return item.FindTracker(p, size, largeRange);
         }
         return null;
      }

      /// <summary>
      /// Clones the items, both history stacks and any backup list separately, keeping null for any
      /// list that is not yet created.
      /// </summary>
      public MarkupItems Clone() {
         var markupItems = new MarkupItems();
         foreach (var item in items) {
            markupItems.items.Add(item.Clone());
         }
         if (undo != null) {
            markupItems.undo = new List<MarkupHistory>();
            foreach (var item in undo) {
               markupItems.undo.Add(item.Clone());
            }
         }
         else {
            markupItems.undo = null;
         }
         if (redo != null) {
            markupItems.redo = new List<MarkupHistory>();
            foreach (var item in redo) {
               markupItems.redo.Add(item.Clone());
            }
         }
         else {
            markupItems.redo = null;
         }
         if (backupItems != null) {
            markupItems.backupItems = new List<MarkupItem>();
            foreach (var item in backupItems) {
               markupItems.backupItems.Add(item.Clone());
            }
         }
         else {
            markupItems.backupItems = null;
         }
         return markupItems;
      }

      /// <summary>
      /// Compares items in order by each item's Equals, so the same items in a different order are
      /// not equal; the argument must not be null, since its list is read directly.
      /// </summary>
      public bool Equals(MarkupItems items) {
         int count = items.items.Count;
         if (this.items.Count != count) {
            return false;
         }
         for (int i = 0; i < this.items.Count; i++) {
            if (!this.items[i].Equals(items.items[i])) {
               return false;
            }
         }
         return true;
      }

      /// <summary>
      /// Reads the layout that Write produces. With key "P.", the count is at "P.ItemCount" and
      /// item 0 uses the prefix "P.MarkupItem.0." with its type in "P.MarkupItem.0.ItemName".
      /// Entries with an empty or unrecognised name are skipped, so the list can end up shorter
      /// than the stored count. The existing items are cleared first, while the undo and redo
      /// stacks are left unchanged.
      /// </summary>
      public void Read(DictionaryReader reader, string key) {
         items.Clear();
         string name = null;
         int count = 0;
         reader.ReadInt32(key + "ItemCount", ref count);
         for (int i = 0; i < count; i++) {
            name = "";
            reader.ReadString(key + "MarkupItem." + i + ".ItemName", ref name);
            if (!string.IsNullOrEmpty(name)) {
               MarkupItem item = null;
               switch (name) {
                  case "Line": {
                        item = new MarkupLineItem();
                        item.Read(reader, key + "MarkupItem." + i + ".");
                     }
                     break;
                  case "Ellipse": {
                        item = new MarkupEllipseItem();
                        item.Read(reader, key + "MarkupItem." + i + ".");
                     }
                     break;
                  case "Rectangle": {
                        item = new MarkupRectangleItem();
                        item.Read(reader, key + "MarkupItem." + i + ".");
                     }
                     break;
                  case "RoundedRectangle": {
                        item = new MarkupRoundedRectangleItem();
                        item.Read(reader, key + "MarkupItem." + i + ".");
                     }
                     break;
                  case "Arrow": {
                        item = new MarkupArrowItem();
                        item.Read(reader, key + "MarkupItem." + i + ".");
                     }
                     break;
                  case "LargeArrow": {
                        item = new MarkupLargeArrowItem();
                        item.Read(reader, key + "MarkupItem." + i + ".");
                     }
                     break;
                  case "Cloud": {
                        item = new MarkupCloudItem();
                        item.Read(reader, key + "MarkupItem." + i + ".");
                     }
                     break;
                  // Both names map to MarkupTextItem, whose own Read distinguishes the two forms.
                  case "Text":
                  case "LineText": {
                        item = new MarkupTextItem();
                        item.Read(reader, key + "MarkupItem." + i + ".");
                     }
                     break;
               }
               if (item != null) {
                  items.Add(item);
               }
            }
         }
      }

      /// <summary>
      /// Writes the count, then each item's ItemName before its own fields, under the index prefix
      /// that Read expects.
      /// </summary>
      public void Write(DictionaryWriter writer, string key) {
         writer.WriteInt32(key + "ItemCount", items.Count);
         for (int i = 0; i < items.Count; i++) {
            var item = items[i];
            writer.WriteString(key + "MarkupItem." + i + ".ItemName", item.ItemName);
            item.Write(writer, key + "MarkupItem." + i + ".");
         }
      }
   }
}
