/*
 * Binds shortcut keys to command IDs in one case-insensitive dictionary keyed by key text. The
 * string indexer reads and writes bindings, and writing an empty command removes the key. The Keys
 * indexer turns a pressed key into text with KeyToString and looks that text up, so stored keys
 * must match its form. The settings panel reads bindings as items with GetShortCutKeyItems and
 * writes them back with SetShortCutKeyItems, which rebuilds the whole table. Copy replaces this
 * table with another's, and Convert2024_GetYFabricateCommandId rewrites old command IDs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Tools
{
    /// <summary>
    /// The shortcut keys bound to commands: a key as text ("Ctrl+Shift+S") to a command ID. Each
    /// key is bound to at most one command.
    /// </summary>
    public class ShortcutKeys
    {
        /// <summary>One binding, as the settings panel edits it.</summary>
        public class ShortCutKeyItem
        {
            public string ShortCutKey { get; set; }
            public string CommandID { get; set; }

            public ShortCutKeyItem(string shortCutKey, string commandID)
            {
                ShortCutKey = shortCutKey;
                CommandID = commandID;
            }
        }

        // Keys Windows keeps for itself.
        private static readonly string[] systemKeys = { "Alt+F4", "Alt+Tab", "Alt+Esc", "Ctrl+Esc", "Alt+Space", "F1" };

        /// <summary>
        /// Ignoring case lets "ctrl+s" stored from settings match the "Ctrl+S" that KeyToString
        /// builds.
        /// </summary>
        private readonly Dictionary<string, string> bindings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, string>.KeyCollection Keys { get { return bindings.Keys; } }

        /// <summary>The command bound to the key, null when none is.</summary>
        public string this[string shortcutKey]
        {
            get
            {
                string commandID;
                // A null key gives null here instead of reaching TryGetValue, which would throw on
                // a null key.
                return shortcutKey != null && bindings.TryGetValue(shortcutKey, out commandID) ? commandID : null;
            }
            set
            {
                // An empty or null command unbinds the key, so SetShortCutKeyItems drops items
                // that have no command.
                if (string.IsNullOrEmpty(value))
                {
                    bindings.Remove(shortcutKey);
                }
                else
                {
                    bindings[shortcutKey] = value;
                }
            }
        }

        /// <summary>The command bound to a key pressed with its modifiers.</summary>
        public string this[System.Windows.Forms.Keys keyData]
        {
            get
            {
                // Masking with KeyCode strips the modifier bits: Keys.S | Control | Shift gives
                // keyCode S and the text "Ctrl+Shift+S".
                System.Windows.Forms.Keys keyCode = keyData & System.Windows.Forms.Keys.KeyCode;
                return this[KeyToString((keyData & System.Windows.Forms.Keys.Control) != 0, (keyData & System.Windows.Forms.Keys.Shift) != 0, (keyData & System.Windows.Forms.Keys.Alt) != 0, keyCode)];
            }
        }

        /// <summary>A key with its modifiers as text; a modifier alone leaves the text ending with "+".</summary>
        public static string KeyToString(bool control, bool shift, bool alt, System.Windows.Forms.Keys keyCode)
        {
            // The modifiers always come in the order Ctrl, Shift, Alt, so a stored "Alt+Ctrl+F5"
            // never matches the "Ctrl+Alt+F5" built here.
            string text = (control ? "Ctrl+" : string.Empty) + (shift ? "Shift+" : string.Empty) + (alt ? "Alt+" : string.Empty);
            switch (keyCode)
            {
                // These are the modifier keys pressed on their own (Menu is Alt), so pressing only
                // Ctrl with control set gives "Ctrl+".
                case System.Windows.Forms.Keys.ControlKey:
                case System.Windows.Forms.Keys.ShiftKey:
                case System.Windows.Forms.Keys.Menu:
                    return text;
                default:
                    return text + keyCode.ToString();
            }
        }

        /// <summary>Keys that cannot be part of a shortcut.</summary>
        public bool IsDisableKey(System.Windows.Forms.Keys keyCode)
        {
            switch (keyCode)
            {
                case System.Windows.Forms.Keys.None:
                case System.Windows.Forms.Keys.LWin:
                case System.Windows.Forms.Keys.RWin:
                case System.Windows.Forms.Keys.Apps:
                case System.Windows.Forms.Keys.Capital:
                case System.Windows.Forms.Keys.NumLock:
                case System.Windows.Forms.Keys.Scroll:
                case System.Windows.Forms.Keys.ProcessKey:
                case System.Windows.Forms.Keys.KanjiMode:
                case System.Windows.Forms.Keys.IMEConvert:
                case System.Windows.Forms.Keys.IMENonconvert:
                    return true;
                default:
                    return false;
            }
        }

        public bool IsSystemShortcutKey(string shortcutKey)
        {
            // The whole text is compared without case, so the parts must also be in the same order
            // to match.
            return Array.Exists(systemKeys, k => string.Equals(k, shortcutKey, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The key bound to the command, for menus to show; empty when none is.</summary>
        public string GetDisplayString(string commandID)
        {
            // This is a linear scan; if several keys are bound to the command, the first one the
            // enumeration reaches is returned.
            foreach (KeyValuePair<string, string> binding in bindings)
            {
                if (binding.Value == commandID)
                {
                    return binding.Key;
                }
            }
            return string.Empty;
        }

        public void Remove(string shortcutKey)
        {
            bindings.Remove(shortcutKey);
        }

        public void Copy(ShortcutKeys source)
        {
            // Copying from itself would clear the source before reading it and leave no bindings.
            if (ReferenceEquals(source, this))
            {
                return;
            }
            bindings.Clear();
            foreach (KeyValuePair<string, string> binding in source.bindings)
            {
                // The entries go into this instance's own dictionary, which keeps its
                // case-insensitive comparer.
                bindings[binding.Key] = binding.Value;
            }
        }

        public List<ShortCutKeyItem> GetShortCutKeyItems()
        {
            List<ShortCutKeyItem> items = new List<ShortCutKeyItem>();
            foreach (KeyValuePair<string, string> binding in bindings)
            {
                items.Add(new ShortCutKeyItem(binding.Key, binding.Value));
            }
            return items;
        }

        public void SetShortCutKeyItems(List<ShortCutKeyItem> items)
        {
            // Clearing first drops any key missing from items; if items repeat a key, the last
            // item wins through the indexer.
            bindings.Clear();
            foreach (ShortCutKeyItem item in items)
            {
                this[item.ShortCutKey] = item.CommandID;
            }
        }

        /// <summary>
        /// 2024年版の変換：加工・ユニット図のコマンドは Drawing から Fabricate の部品へ移ったので、
        /// "Cmd.Drawing." で始まるIDを "Cmd.Fabricate." で始まるIDにする（他はそのまま）。
        /// </summary>
        public static string Convert2024_GetYFabricateCommandId(string cmdId)
        {
            const string oldPrefix = "Cmd.Drawing.";
            // An empty ID, or one without the old prefix, is returned unchanged.
            if (string.IsNullOrEmpty(cmdId) || !cmdId.StartsWith(oldPrefix)) return cmdId;
            // The part after the 12-character prefix is kept, so "Cmd.Drawing.Unit" becomes
            // "Cmd.Fabricate.Unit".
            return "Cmd.Fabricate." + cmdId.Substring(oldPrefix.Length);
        }
    }
}
