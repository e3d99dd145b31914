/*
 * Keeps the numbering used for beam penetration viewports: a current number in one of three styles
 * (decimal, small letters or capital letters), plus a prefix and a suffix, each with a
 * most-recent-first drop-down history. AcquireParameters loads the type, prefix, suffix and their
 * histories from Parameters, and setting Type there lets TypeChanged load the number and number
 * history stored for that type. Each type keeps its own stored number and history, so TypeChanged
 * saves the old type's values before loading the new one, and UpdateParameters writes everything
 * back under the current type. Increment, Decrement and GetNumberText parse the shown number with
 * ToInt32 and treat a negative result as unusable.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using static ValleLia.Math.StringConvert;

namespace ValleLia.Commands.Drawing {
    public partial class BeamPenetrationViewportCreateNumberSettingPanel : UserControl, ICommandChildPanel {
        /// <summary>
        /// Holds the text exactly as shown in the box. It is parsed only when needed, so it may
        /// hold text that does not convert under the current type.
        /// </summary>
        public string Number {
            get {
                return this.numberValueBox.Value;
            }
            set {
                this.numberValueBox.Value = value;
            }
        }
        
        /// <summary>
        /// Maps drop-down positions 0, 1 and 2 to Number, SmallAlphabet and Alphabet, and any other
        /// index, including none selected, reads as Number. Setting it changes the selected index,
        /// which can raise TypeChanged and swap in that type's stored number and history.
        /// </summary>
        public ValleLia.Math.StringConvert.NumberType Type {
            get {
                switch( this.typeValueBox.SelectedIndex ) {
                    case 0:
                        return ValleLia.Math.StringConvert.NumberType.Number;
                    case 1:
                        return ValleLia.Math.StringConvert.NumberType.SmallAlphabet;
                    case 2:
                        return ValleLia.Math.StringConvert.NumberType.Alphabet;
                }
                return ValleLia.Math.StringConvert.NumberType.Number;
            }
            set {
                switch( value ) {
                    case ValleLia.Math.StringConvert.NumberType.Number:
                        this.typeValueBox.SelectedIndex = 0;
                        break;
                    case ValleLia.Math.StringConvert.NumberType.SmallAlphabet:
                        this.typeValueBox.SelectedIndex = 1;
                        break;
                    case ValleLia.Math.StringConvert.NumberType.Alphabet:
                        this.typeValueBox.SelectedIndex = 2;
                        break;
                    default:
                        this.typeValueBox.SelectedIndex = 0;
                        break;
                }
            }
        }
        
        /// <summary>
        /// Prefix and Suffix are placed around the formatted number by GetNumberText, and each
        /// keeps one history shared by all number types.
        /// </summary>
        public string Prefix {
            get {
                return this.prefixValueBox.Value;
            }
            set {
                this.prefixValueBox.Value = value;
            }
        }
        
        public string Suffix {
            get {
                return this.suffixValueBox.Value;
            }
            set {
                this.suffixValueBox.Value = value;
            }
        }
        
        /// <summary>
        /// Starts with Number as currentType and with empty histories, which AcquireParameters and
        /// TypeChanged fill. If anything here throws, the partly built control is disposed before
        /// the exception is rethrown.
        /// </summary>
        public BeamPenetrationViewportCreateNumberSettingPanel() {
            try {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.Text = "番号";
                this.initializing = false;
                this.currentType = ValleLia.Math.StringConvert.NumberType.Number;
                this.numberHistories = new List<string>();
                this.prefixHistories = new List<string>();
                this.suffixHistories = new List<string>();
            }
            catch {
                this.Dispose(true);
                
                throw;
            }
        }
        
        public virtual void AcquireParameters() {
            // Keeps TypeChanged from saving while stored values are still being loaded. Without
            // it, setting Type below would write the box's not-yet-loaded number and empty history
            // over the values stored for currentType.
            this.initializing = true;
            // The defaults are the Number type with "(" and ")"; with the default number 1
            // supplied in TypeChanged, the first text would be "(1)". The number and its history
            // are loaded by TypeChanged, not here.
            this.Type = Parameters.GetEnum<NumberType>("Cmd.BeamPenetrationViewportCreate.NumberType", NumberType.Number);
            this.Prefix = Parameters.GetString("Cmd.BeamPenetrationViewportCreate.NumberPrefix", "(");
            this.Suffix = Parameters.GetString("Cmd.BeamPenetrationViewportCreate.NumberSuffix", ")");
            // Each history is stored as a Count key plus one key per index. Entries are appended
            // to the lists, and a missing entry reads as an empty string.
            int historyCount = Parameters.GetInt32("Cmd.BeamPenetrationViewportCreate.NumberPrefix.History.Count", 0);
            for( int i = 0; i < historyCount; i++ ) {
                this.prefixHistories.Add(Parameters.GetString($"Cmd.BeamPenetrationViewportCreate.NumberPrefix.History.{i}", ""));
            }
            historyCount = Parameters.GetInt32("Cmd.BeamPenetrationViewportCreate.NumberSuffix.History.Count", 0);
            for( int i = 0; i < historyCount; i++ ) {
                this.suffixHistories.Add(Parameters.GetString($"Cmd.BeamPenetrationViewportCreate.NumberSuffix.History.{i}", ""));
            }
            // The drop-down items are rebuilt from the lists so the boxes offer the loaded
            // history.
            this.prefixValueBox.Items.Clear();
            this.prefixValueBox.Items.AddRange(this.prefixHistories);
            this.suffixValueBox.Items.Clear();
            this.suffixValueBox.Items.AddRange(this.suffixHistories);
            this.initializing = false;
        }
        
        public virtual void UpdateParameters() {
            // Uses currentType, the type whose number and history are loaded, and writes it as the
            // type key so the next AcquireParameters selects it again. The number and number
            // history go under keys containing the type name, the same keys TypeChanged reads.
            Parameters.set_String("Cmd.BeamPenetrationViewportCreate.NumberType", ((NumberType)this.currentType).ToString());
            Parameters.set_String($"Cmd.BeamPenetrationViewportCreate.Number.{((NumberType)this.currentType).ToString()}", this.Number);
            Parameters.set_String("Cmd.BeamPenetrationViewportCreate.NumberPrefix", this.Prefix);
            Parameters.set_String("Cmd.BeamPenetrationViewportCreate.NumberSuffix", this.Suffix);
            Parameters.set_Int32($"Cmd.BeamPenetrationViewportCreate.Number.{((NumberType)this.currentType).ToString()}.History.Count", this.numberHistories.Count);
            for( int i = 0; i < this.numberHistories.Count; i++ ) {
                Parameters.set_String($"Cmd.BeamPenetrationViewportCreate.Number.{((NumberType)this.currentType).ToString()}.History.{i}", this.numberHistories[i]);
            }
            // Prefix and suffix histories use keys without a type name, so they are shared by all
            // types.
            Parameters.set_Int32( "Cmd.BeamPenetrationViewportCreate.NumberPrefix.History.Count", this.prefixHistories.Count);
            for( int i = 0; i < this.prefixHistories.Count; i++ ) {
                Parameters.set_String($"Cmd.BeamPenetrationViewportCreate.NumberPrefix.History.{i}", this.prefixHistories[i]);
            }
            Parameters.set_Int32( "Cmd.BeamPenetrationViewportCreate.NumberSuffix.History.Count", this.suffixHistories.Count);
            for( int i = 0; i < this.suffixHistories.Count; i++ ) {
                Parameters.set_String($"Cmd.BeamPenetrationViewportCreate.NumberSuffix.History.{i}", this.suffixHistories[i]);
            }
        }
        
        /// <summary>
        /// Puts the current number, prefix and suffix at the front of their histories, most recent
        /// first. The number is recorded only if it parses to 0 or more under the current type, and
        /// the prefix and suffix only if they are not empty.
        /// </summary>
        public void AddHistory() {
            var type = this.currentType;
            if( this.ToInt32(type, this.Number) >= 0 ) {
                // An equal entry is removed first so no value appears twice, then the oldest
                // entries are trimmed to nine so the insert leaves at most ten. Example: a history
                // of 3, 2, 1 with number 2 becomes 2, 3, 1.
                this.numberHistories.Remove(this.Number);
                while( this.numberHistories.Count >= 10 ) {
                    this.numberHistories.RemoveAt(this.numberHistories.Count - 1);
                }
                this.numberHistories.Insert(0, this.Number);
                this.numberValueBox.Items.Clear();
                this.numberValueBox.Items.AddRange(this.numberHistories);
            }
            if( !String.IsNullOrEmpty(this.Prefix) ) {
                this.prefixHistories.Remove(this.Prefix);
                while( this.prefixHistories.Count >= 10 ) {
                    this.prefixHistories.RemoveAt(this.prefixHistories.Count - 1);
                }
                this.prefixHistories.Insert(0, this.Prefix);
                this.prefixValueBox.Items.Clear();
                this.prefixValueBox.Items.AddRange(this.prefixHistories);
            }
            if( !String.IsNullOrEmpty(this.Suffix) ) {
                this.suffixHistories.Remove(this.Suffix);
                while( this.suffixHistories.Count >= 10 ) {
                    this.suffixHistories.RemoveAt(this.suffixHistories.Count - 1);
                }
                this.suffixHistories.Insert(0, this.Suffix);
                this.suffixValueBox.Items.Clear();
                this.suffixValueBox.Items.AddRange(this.suffixHistories);
            }
        }
        
        /// <summary>
        /// Advances the shown number by one in the current style. A number that does not parse
        /// (negative result) is left alone, and if formatting the next value gives an empty string
        /// the box keeps its old text.
        /// </summary>
        public void Increment() {
            var type = this.currentType;
            var number = this.ToInt32(type, this.Number);
            if( number >= 0 ) {
                var numberText = this.ToString(this.currentType, number + 1);
                if( String.IsNullOrEmpty(numberText) ) {
                    return;
                }
                this.Number = numberText;
            }
        }
        
        public void Decrement() {
            var type = this.currentType;
            var number = this.ToInt32(type, this.Number);
            // Requires a value above 0, so decrementing never goes below 0; otherwise it works
            // like Increment.
            if( number > 0 ) {
                var numberText = this.ToString(this.currentType, number - 1);
                if( String.IsNullOrEmpty(numberText) ) {
                    return;
                }
                this.Number = numberText;
            }
        }
        
        /// <summary>
        /// Returns prefix + current number + suffix and, when increment is true, advances the box
        /// to the next number for the following call. The text uses the value parsed before
        /// advancing: with "(", "3", ")" in decimal it returns "(3)" and the box then shows 4. If
        /// the number does not parse, it returns an empty string and changes nothing.
        /// </summary>
        public string GetNumberText(System.Boolean increment) {
            var type = this.currentType;
            var number = this.ToInt32(type, this.Number);
            if( number < 0 ) {
                return "";
            }
            if( increment ) {
                this.Number = this.ToString(this.currentType, number + 1);
            }
            type = this.currentType;
            return this.Prefix + this.ToString(type, number) + this.Suffix;
        }
        
        /// <summary>
        /// The parameterless form always advances the number.
        /// </summary>
        public string GetNumberText() {
            return this.GetNumberText(true);
        }
        
        /// <summary>
        /// Parses text in the given style, and callers treat a negative result as invalid. Any type
        /// outside the three falls back to decimal parsing.
        /// </summary>
        private int ToInt32(ValleLia.Math.StringConvert.NumberType type, string value) {
            switch( type ) {
                case ValleLia.Math.StringConvert.NumberType.Number:
                    return ValleLia.Math.StringConvert.ToInt32(value);
                case ValleLia.Math.StringConvert.NumberType.SmallAlphabet:
                    return ValleLia.Math.StringConvert.GetHalfAlphaSToInt(value);
                case ValleLia.Math.StringConvert.NumberType.Alphabet:
                    return ValleLia.Math.StringConvert.GetHalfAlphaLToInt(value);
            }
            return ValleLia.Math.StringConvert.ToInt32(value);
        }
        
        /// <summary>
        /// Formats value in the given style, falling back to plain decimal for any other type.
        /// </summary>
        private string ToString(ValleLia.Math.StringConvert.NumberType type, int value) {
            switch( type ) {
                case ValleLia.Math.StringConvert.NumberType.Number:
                    return value.ToString();
                case ValleLia.Math.StringConvert.NumberType.SmallAlphabet:
                    return ValleLia.Math.StringConvert.GetHalfAlphaSToString(value);
                case ValleLia.Math.StringConvert.NumberType.Alphabet:
                    return ValleLia.Math.StringConvert.GetHalfAlphaLToString(value);
            }
            return value.ToString();
        }
        
        private void PlusButtonClick(System.Object sender, System.EventArgs e) {
            this.Increment();
        }
        
        private void MinusButtonClick(System.Object sender, System.EventArgs e) {
            this.Decrement();
        }
        
        /// <summary>
        /// Saves the number and history of the type being left under currentType, before
        /// currentType is switched. Reversing this order would file them under the new type. The
        /// save is skipped while AcquireParameters runs.
        /// </summary>
        private void TypeChanged(System.Object sender, System.EventArgs e) {
            if( !this.initializing ) {
                Parameters.set_String($"Cmd.BeamPenetrationViewportCreate.Number.{((NumberType)this.currentType).ToString()}", this.Number);
                Parameters.set_Int32($"Cmd.BeamPenetrationViewportCreate.Number.{((NumberType)this.currentType).ToString()}.History.Count", this.numberHistories.Count);
                for( int i = 0; i < this.numberHistories.Count; i++ ) {
                    Parameters.set_String($"Cmd.BeamPenetrationViewportCreate.Number.{((NumberType)this.currentType).ToString()}.History.{i}", this.numberHistories[i]);
                }
            }
            // Loads the new type's number, defaulting to 1 formatted in that style (for example
            // "1" for Number), and its history, which replaces the old list rather than merging
            // with it.
            this.currentType = this.Type;
            this.numberHistories.Clear();
            var type = this.currentType;
            this.Number = Parameters.GetString($"Cmd.BeamPenetrationViewportCreate.Number.{((NumberType)this.currentType).ToString()}", this.ToString(type, 1));
            var itemCount = Parameters.GetInt32($"Cmd.BeamPenetrationViewportCreate.Number.{((NumberType)this.currentType).ToString()}.History.Count", 0);
            for( var i = 0; i < itemCount; i++ ) {
                this.numberHistories.Add(Parameters.GetString($"Cmd.BeamPenetrationViewportCreate.Number.{((NumberType)this.currentType).ToString()}.History.{i}", ""));
            }
            this.numberValueBox.Items.Clear();
            this.numberValueBox.Items.AddRange(this.numberHistories);
        }
        
        /// <summary>
        /// True only while AcquireParameters runs.
        /// </summary>
        private System.Boolean initializing;
        /// <summary>
        /// The type whose number and history are loaded. It lags behind Type until TypeChanged
        /// runs, and every number key is built from it.
        /// </summary>
        private ValleLia.Math.StringConvert.NumberType currentType;
        /// <summary>
        /// Holds only the current type's entries, while the prefix and suffix lists are shared;
        /// AddHistory keeps each list at ten entries or fewer.
        /// </summary>
        private List<string> numberHistories;
        private List<string> prefixHistories;
        private List<string> suffixHistories;
    }
}
