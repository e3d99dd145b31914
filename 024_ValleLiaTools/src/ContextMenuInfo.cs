/*
 * Holds one context-menu level: an identifier, a name, a level number and an ordered list of
 * items, which may be commands, separators or popups that hold further items. Most operations hand
 * the same call to each element of Items, so counting, enable resetting, membership checks and
 * default-command collection reach into popups. Read and Write share one binary layout: ID, Name,
 * Level, the item count, then for each item a type tag followed by that item's own data. The two
 * must change together. Clone builds a fresh instance and fills it through Copy.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Linq;

using ValleLia.Math;

namespace ValleLia.Tools
{
    public class ContextMenuInfo
    {
        public string ID;

        public string Name;

        public int Level;

        //このメニュー階層に属する項目
        public List<ContextMenuItem> Items = new List<ContextMenuItem>();


        /// <summary>
        /// Sums each item's own Count rather than using Items.Count, so the total depends on how
        /// each item type counts itself.
        /// </summary>
        public int Count {
            get {
                int n = 0;
                foreach ( ContextMenuItem item in Items ) n += item.Count;
                return n;
            }
        }
        /// <summary>
        /// Passes the given menu info down to every item; the overload below makes the same walk
        /// without it.
        /// </summary>
        public void ResetEnable(ContextMenuInfo info) {
            foreach ( ContextMenuItem item in Items ) item.ResetEnable(info);
        }
        public void ResetEnable() {
            foreach ( ContextMenuItem item in Items ) item.ResetEnable();
        }
        /// <summary>
        /// Returns at the first item that reports the command, so the answer is true if it appears
        /// anywhere below this level.
        /// </summary>
        public bool Contains(ContextMenuCommandItem commandItem) {
            foreach ( ContextMenuItem item in Items ) {
                if ( item.Contains(commandItem) ) return true;
            }
            return false;
        }
        //ルート直下の項目からキーとなるコマンド項目を検索し、コマンド項目のリストを返す
        public List<ContextMenuCommandItem> FindDefaultCommandItems() {
            // Every item appends into this one shared list in menu order; the list is empty when
            // nothing matches.
            List<ContextMenuCommandItem> commandItems = new List<ContextMenuCommandItem>();
            foreach ( ContextMenuItem item in Items ) item.FindDefaultCommandItems(commandItems);
            return commandItems;
        }
        /// <summary>
        /// Looks only at top-level commands and at the command attached directly to a top-level
        /// popup, not at deeper children. An id matches exactly or as a dot-separated prefix: for
        /// id "Edit", both "Edit" and "Edit.Copy" match but "Editor" does not. The first match in
        /// list order wins; null if none.
        /// </summary>
        public ContextMenuCommandItem FindCommandItem(string id) {
            foreach ( ContextMenuItem item in Items ) {
                ContextMenuCommandItem commandItem = item as ContextMenuCommandItem;
                if ( commandItem != null ) {
                    if ( commandItem.ID == id || commandItem.ID.StartsWith(id + ".") ) return commandItem;
                }
                else {
                    ContextMenuPopupItem pp = item as ContextMenuPopupItem;
                    if ( pp != null && pp.CommandItem != null && (pp.CommandItem.ID == id || pp.CommandItem.ID.StartsWith(id + ".")) ) return pp.CommandItem;
                }
            }
            return null;
        }

        public ContextMenuInfo Clone() {
            ContextMenuInfo info = new ContextMenuInfo();
            info.Copy(this);
            return info;
        }
        /// <summary>
        /// Appends clones without clearing Items, so on a non-empty instance the copied items
        /// follow the existing ones; Clone calls it on a fresh, empty instance.
        /// </summary>
        public void Copy(ContextMenuInfo info) {
            ID = info.ID;
            Name = info.Name;
            Level = info.Level;
            foreach ( ContextMenuItem item in info.Items ) this.Items.Add(item.Clone());
        }

        public void Read(BinaryReader reader) {
            ID = reader.ReadString();
            Name = reader.ReadString();
            Level = reader.ReadInt32();
            // Item count as written by Write; each item then starts with its type tag.
            int n = reader.ReadInt32();
            for ( int i = 0; i < n; ++i ) {
                string type = reader.ReadString();
                ContextMenuItem item;
                // Any tag other than Command or Separator is read as a popup, which matches Write
                // tagging every remaining item as Popup.
                if ( type == "Command" ) {
                    item = new ContextMenuCommandItem();
                }
                else if ( type == "Separator" ) {
                    item = new ContextMenuSeparatorItem();
                }
                else {
                    item = new ContextMenuPopupItem();
                }
                item.Read(reader);
                Items.Add(item);
            }
        }
        public void Write(BinaryWriter writer) {
            writer.Write(ID);
            writer.Write(Name);
            writer.Write(Level);
            int n = Items.Count;
            writer.Write(n);
            foreach ( ContextMenuItem item in Items ) {
                string type;
                // IsCommand is tested before IsSeparator, so an item reporting both would be
                // tagged Command.
                if ( item.IsCommand ) type = "Command";
                else if ( item.IsSeparator ) type = "Separator";
                else type = "Popup";
                writer.Write(type);
                item.Write(writer);
            };
        }
        /// <summary>
        /// Converts only the top level here; each popup carries the call on to its own children.
        /// Separators are skipped, and the bool returned by the command items is ignored.
        /// </summary>
        public void Convert2024() {
            foreach ( ContextMenuItem item in Items ) {
                if ( typeof(ContextMenuPopupItem).IsInstanceOfType(item) ) {
                    (item as ContextMenuPopupItem).Convert2024();
                }
                else if ( typeof(ContextMenuCommandItem).IsInstanceOfType(item) ) {
                    (item as ContextMenuCommandItem).Convert2024();
                }
            }
        }
        public void Convert2026() {
            foreach ( ContextMenuItem item in Items ) {
                if ( typeof(ContextMenuPopupItem).IsInstanceOfType(item) ) {
                    (item as ContextMenuPopupItem).Convert2026();
                }
                else if ( typeof(ContextMenuCommandItem).IsInstanceOfType(item) ) {
                    (item as ContextMenuCommandItem).Convert2026();
                }
            }
        }
    }
}
