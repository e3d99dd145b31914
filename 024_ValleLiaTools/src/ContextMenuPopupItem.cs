/*
 * Represents a popup entry that groups child items under a name and may carry one command of its
 * own. Each walk handles the attached command first and then each child, so the popup joins the
 * same tree passes as the menu root. Its binary form is the name, a flag saying whether a command
 * follows, that command's data if present, then the child count and type-tagged children in the
 * root's layout. Read and Write must stay in step with each other and with the root's reader.
 * Count covers children only.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Linq;

using ValleLia.Math;

namespace ValleLia.Tools
{
    public class ContextMenuPopupItem : ContextMenuItem
    {
        //グループ名
        public string Name;

        /// <summary>
        /// Optional command belonging to the popup itself; null means the popup only groups items,
        /// and every method checks for null before using it.
        /// </summary>
        public ContextMenuCommandItem CommandItem = null;

        //このポップアップ項目に属する項目
        public List<ContextMenuItem> Items = new List<ContextMenuItem>();
        public override bool IsPopup { get { return true; } }
        
        public override void ResetEnable(ContextMenuInfo info) {
            if ( CommandItem != null ) CommandItem.ResetEnable(info);
            foreach ( ContextMenuItem item in Items ) item.ResetEnable(info);
        }
        public override void ResetEnable() {
            if ( CommandItem != null ) CommandItem.ResetEnable();
            foreach ( ContextMenuItem item in Items ) item.ResetEnable();
        }
        /// <summary>
        /// Checks the attached command before the children and returns at the first hit.
        /// </summary>
        public override bool Contains(ContextMenuCommandItem commandItem) {
            if ( CommandItem != null && CommandItem.Contains(commandItem) ) return true;
            foreach ( ContextMenuItem item in Items ) {
                if ( item.Contains(commandItem) ) return true;
            }
            return false;
        }

        /// <summary>
        /// Matches from the attached command are added before those of the children, so they come
        /// first in the shared list.
        /// </summary>
        public override void FindDefaultCommandItems(List<ContextMenuCommandItem> commandItems) {
            if ( CommandItem != null ) CommandItem.FindDefaultCommandItems(commandItems);
            foreach ( ContextMenuItem item in Items ) item.FindDefaultCommandItems(commandItems);
        }

        /// <summary>
        /// Deep copy: the attached command and every child are cloned, so changing the copy leaves
        /// the original untouched.
        /// </summary>
        public override ContextMenuItem Clone() {
            ContextMenuPopupItem item = new ContextMenuPopupItem();
            item.Name = Name;
            if ( CommandItem != null ) item.CommandItem = CommandItem.Clone() as ContextMenuCommandItem;
            foreach ( ContextMenuItem obj in Items ) item.Items.Add(obj.Clone());
            return item;
        }


        public override void Read(BinaryReader reader) {
            Name = reader.ReadString();
            // Reads the flag that Write stores as CommandItem != null. When it is false, any
            // earlier command is dropped. Items is not cleared, so children read below are
            // appended to any already present.
            if ( reader.ReadBoolean() ) {
                CommandItem = new ContextMenuCommandItem();
                CommandItem.Read(reader);
            }
            else {
                CommandItem = null;
            }

            int n = reader.ReadInt32();
            for ( int i = 0; i < n; ++i ) {
                string type = reader.ReadString();
                ContextMenuItem item;
                // An unknown tag falls through to the popup branch, the same as in the root
                // reader.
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
            };
        }
        public override void Write(BinaryWriter writer) {
            writer.Write(Name);
            // The presence flag comes before the command data so that Read knows whether to parse
            // a command.
            writer.Write(CommandItem != null);
            if ( CommandItem != null ) CommandItem.Write(writer);
            int n = Items.Count;
            writer.Write(n);
            foreach ( ContextMenuItem item in Items ) {
                string type;
                if ( item.IsCommand ) type = "Command";
                else if ( item.IsSeparator ) type = "Separator";
                else type = "Popup";
                writer.Write(type);
                item.Write(writer);
            };
        }
        /// <summary>
        /// Sums the children's counts only. The attached command and the popup itself add nothing,
        /// so a popup with no children counts 0.
        /// </summary>
        public override int Count {
            get {
                int n = 0;
                foreach ( ContextMenuItem item in Items ) n += item.Count;
                return n;
            }
        }

        public void Convert2024() {
            // The && skips the conversion when there is no command. When the command's conversion
            // returns true, the popup takes the command's name; when it returns false, the
            // existing name is kept.
            if ( CommandItem != null && CommandItem.Convert2024() ) {
                Name = CommandItem.Name;
            }
            foreach ( ContextMenuItem item in Items ) {
                if ( typeof(ContextMenuPopupItem).IsInstanceOfType(item) ) {
                    (item as ContextMenuPopupItem).Convert2024();
                }
                else if ( typeof(ContextMenuCommandItem).IsInstanceOfType(item) ) {
                    (item as ContextMenuCommandItem).Convert2024();
                }
            }
        }
        /// <summary>
        /// Same steps as Convert2024 but using Convert2026; the name is copied only when that call
        /// returns true.
        /// </summary>
        public void Convert2026() {
            if ( CommandItem != null && CommandItem.Convert2026() ) {
                Name = CommandItem.Name;
            }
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
