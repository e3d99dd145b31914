/*
 * Defines a named text format (font family, style flags, size, magnification, spacing and margins)
 * and an ordered, name-keyed collection of them. Each TextFormatSetting persists its fields under
 * a key prefix. The collection numbers those prefixes as "TextFormatSettings.0.",
 * "TextFormatSettings.1." and so on, next to a count key. Loading routes every named entry through
 * SetSetting, which also merges edited or renamed settings into the list, so entries read with the
 * same FormatName end up as a single item. GetNewName and CreateSetting produce names that do not
 * clash with existing ones.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO.IsolatedStorage;

namespace ValleLia.Tools {
/// <summary>
/// Custom is neither loaded, saved nor compared by EqualsData; it only changes ToString.
/// </summary>
public class TextFormatSetting {
    public bool Custom;
    public string FormatName;
    public string FamilyName;
    public bool Bold;
    public bool Italic;
    public bool Scaling;
    public double TextSize;
    public double Magnification;
    public double Space;
    public double LineSpace;
    public double LeftRightMargin;
    public double TopBottomMargin;

    /// <summary>
    /// FamilyName defaults to a fixed font family literal. FormatName defaults to empty, which
    /// GetNewName treats as having no base name.
    /// </summary>
    public TextFormatSetting() {
        this.Custom = false;
        this.FormatName = "";
        this.FamilyName = "ＭＳ Ｐゴシック";
        this.Bold = false;
        this.Italic = false;
        this.Scaling = true;
        this.TextSize = 4.0;
        this.Magnification = 1.0;
        this.Space = 0.5;
        this.LineSpace = 0.5;
        this.LeftRightMargin = 1.0;
        this.TopBottomMargin = 1.0;
    }

    /// <summary>
    /// A null argument leaves this object unchanged instead of throwing.
    /// </summary>
    public void Copy(TextFormatSetting baseSetting) {
        if (baseSetting != null) {
            this.Custom = baseSetting.Custom;
            this.FormatName = baseSetting.FormatName;
            this.FamilyName = baseSetting.FamilyName;
            this.Bold = baseSetting.Bold;
            this.Italic = baseSetting.Italic;
            this.Scaling = baseSetting.Scaling;
            this.TextSize = baseSetting.TextSize;
            this.Magnification = baseSetting.Magnification;
            this.Space = baseSetting.Space;
            this.LineSpace = baseSetting.LineSpace;
            this.LeftRightMargin = baseSetting.LeftRightMargin;
            this.TopBottomMargin = baseSetting.TopBottomMargin;
        }
    }

    public TextFormatSetting Clone() {
        TextFormatSetting result = new TextFormatSetting();
        result.Copy(this);
        return result;
    }

    /// <summary>
    /// Custom settings show a fixed label prefixed with an asterisk instead of their FormatName.
    /// </summary>
    public override string ToString() {
        if (this.Custom) {
            string result = "*" + "カスタムサイズ";
            GC.KeepAlive(this);
            return result;
        }
        GC.KeepAlive(this);
        return this.FormatName;
    }

    /// <summary>
    /// Compares every field except Custom, with exact equality for the doubles, so two settings
    /// that differ only in Custom count as equal.
    /// </summary>
    public bool EqualsData(TextFormatSetting setting) {
        return !(this.FormatName != setting.FormatName) && this.FamilyName == setting.FamilyName && this.Bold == setting.Bold && this.Italic == setting.Italic && this.Scaling == setting.Scaling && this.TextSize == setting.TextSize && this.Magnification == setting.Magnification && this.Space == setting.Space && this.LineSpace == setting.LineSpace && this.LeftRightMargin == setting.LeftRightMargin && this.TopBottomMargin == setting.TopBottomMargin;
    }

    /// <summary>
    /// FormatName is seeded with an empty string, while every other field is seeded with its
    /// current value before GetValue. The return value only reports whether the provider holds
    /// prefix + "FormatName"; the other fields are assigned either way.
    /// </summary>
    public bool Load(string key, SettingsProvider settingsProvider) {
        string defaultValue = "";
        string key2 = key + "FormatName";
        settingsProvider.GetValue(key2, ref defaultValue);
        this.FormatName = defaultValue;
        string defaultValue2 = this.FamilyName;
        key2 = key + "FamilyName";
        settingsProvider.GetValue(key2, ref defaultValue2);
        this.FamilyName = defaultValue2;
        bool defaultValue3 = this.Bold;
        key2 = key + "Bold";
        settingsProvider.GetValue(key2, ref defaultValue3);
        this.Bold = defaultValue3;
        bool defaultValue4 = this.Italic;
        key2 = key + "Italic";
        settingsProvider.GetValue(key2, ref defaultValue4);
        this.Italic = defaultValue4;
        bool defaultValue5 = this.Scaling;
        key2 = key + "Scaling";
        settingsProvider.GetValue(key2, ref defaultValue5);
        this.Scaling = defaultValue5;
        double defaultValue6 = this.TextSize;
        key2 = key + "TextSize";
        settingsProvider.GetValue(key2, ref defaultValue6);
        this.TextSize = defaultValue6;
        double defaultValue7 = this.Magnification;
        key2 = key + "Magnification";
        settingsProvider.GetValue(key2, ref defaultValue7);
        this.Magnification = defaultValue7;
        double defaultValue8 = this.Space;
        key2 = key + "Space";
        settingsProvider.GetValue(key2, ref defaultValue8);
        this.Space = defaultValue8;
        double defaultValue9 = this.LineSpace;
        key2 = key + "LineSpace";
        settingsProvider.GetValue(key2, ref defaultValue9);
        this.LineSpace = defaultValue9;
        double defaultValue10 = this.LeftRightMargin;
        key2 = key + "LeftRightMargin";
        settingsProvider.GetValue(key2, ref defaultValue10);
        this.LeftRightMargin = defaultValue10;
        double defaultValue11 = this.TopBottomMargin;
        key2 = key + "TopBottomMargin";
        settingsProvider.GetValue(key2, ref defaultValue11);
        this.TopBottomMargin = defaultValue11;
        bool result = settingsProvider.ContainsKey(key + "FormatName");
        GC.KeepAlive(this);
        return result;
    }

    public void Save(string key, SettingsProvider settingsProvider) {
        string value = this.FormatName;
        string key2 = key + "FormatName";
        settingsProvider.SetValue(key2, value);
        string value2 = this.FamilyName;
        key2 = key + "FamilyName";
        settingsProvider.SetValue(key2, value2);
        bool value3 = this.Bold;
        key2 = key + "Bold";
        settingsProvider.SetValue(key2, value3);
        bool value4 = this.Italic;
        key2 = key + "Italic";
        settingsProvider.SetValue(key2, value4);
        bool value5 = this.Scaling;
        key2 = key + "Scaling";
        settingsProvider.SetValue(key2, value5);
        double value6 = this.TextSize;
        key2 = key + "TextSize";
        settingsProvider.SetValue(key2, value6);
        double value7 = this.Magnification;
        key2 = key + "Magnification";
        settingsProvider.SetValue(key2, value7);
        double value8 = this.Space;
        key2 = key + "Space";
        settingsProvider.SetValue(key2, value8);
        double value9 = this.LineSpace;
        key2 = key + "LineSpace";
        settingsProvider.SetValue(key2, value9);
        double value10 = this.LeftRightMargin;
        key2 = key + "LeftRightMargin";
        settingsProvider.SetValue(key2, value10);
        double value11 = this.TopBottomMargin;
        key2 = key + "TopBottomMargin";
        settingsProvider.SetValue(key2, value11);
        GC.KeepAlive(this);
    }
}

public class TextFormatSettings {
    private List<TextFormatSetting> list;

    public TextFormatSettings() {
        this.list = new List<TextFormatSetting>();
    }

    public int Count {
        get {
            int result = this.list.Count;
            GC.KeepAlive(this);
            return result;
        }
    }

    /// <summary>
    /// Linear search returning the first entry whose FormatName equals name, or null when none
    /// does.
    /// </summary>
    public TextFormatSetting this[string name] {
        get {
            int i = 0;
            while (i < this.Count) {
                GC.KeepAlive(this);
                if (this.list[i].FormatName == name) {
                    TextFormatSetting result = this.list[i];
                    GC.KeepAlive(this);
                    return result;
                }
                i++;
            }
            return null;
        }
    }

    public TextFormatSetting this[int index] {
        get {
            TextFormatSetting result = this.list[index];
            GC.KeepAlive(this);
            return result;
        }
    }

    /// <summary>
    /// With no base name, the first prefix literal is used and the base becomes empty; otherwise
    /// the second prefix literal goes before the base name. A growing counter is tried until the
    /// candidate is not among the current names. For base "A4" and prefix P, the candidates are P +
    /// "A4", P + "(1)A4", P + "(2)A4", and so on.
    /// </summary>
    public string GetNewName(string baseName) {
        string text;
        if (string.IsNullOrEmpty(baseName)) {
            baseName = "";
            text = "新規サイズ";
        }
        else {
            text = "コピー";
        }
        StringCollection names = this.GetNames();
        int suffix = 0;
        string str;
        string str2;
        do {
            str = text;
            if (0 < suffix) {
                str2 = ")";
                str = text + ("(" + suffix) + str2;
            }
            str += baseName;
            suffix++;
        }
        while (names.Contains(str));
        GC.KeepAlive(this);
        return str;
    }

    public StringCollection GetNames() {
        StringCollection stringCollection = new StringCollection();
        List<TextFormatSetting>.Enumerator enumerator = this.list.GetEnumerator();
        if (enumerator.MoveNext()) {
            do {
                TextFormatSetting current = enumerator.Current;
                stringCollection.Add(current.FormatName);
            }
            while (enumerator.MoveNext());
        }
        GC.KeepAlive(this);
        return stringCollection;
    }

    /// <summary>
    /// Returns either a default setting or a field copy of copy, renamed by GetNewName from its own
    /// FormatName; the result is not added to the list.
    /// </summary>
    public TextFormatSetting CreateSetting(TextFormatSetting copy) {
        TextFormatSetting textFormatSetting;
        if (copy == null) {
            textFormatSetting = new TextFormatSetting();
        }
        else {
            TextFormatSetting textFormatSetting2 = new TextFormatSetting();
            textFormatSetting2.Copy(copy);
            textFormatSetting = textFormatSetting2;
        }
        textFormatSetting.FormatName = this.GetNewName(textFormatSetting.FormatName);
        return textFormatSetting;
    }

    /// <summary>
    /// Negative indices are ignored; an index at or past Count still throws
    /// ArgumentOutOfRangeException from the list.
    /// </summary>
    public void RemoveAt(int index) {
        if (index >= 0) {
            this.list.RemoveAt(index);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Moves the entry one place earlier by removing and reinserting it; index 0 is ignored.
    /// </summary>
    public void SetIndexUp(int index) {
        if (index > 0) {
            TextFormatSetting item = this.list[index];
            this.list.RemoveAt(index);
            this.list.Insert(index - 1, item);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Moves the entry one place later; the last index is ignored because index + 1 is then not
    /// below Count.
    /// </summary>
    public void SetIndexDown(int index) {
        int count = index + 1;
        if (count < this.Count) {
            TextFormatSetting item = this.list[index];
            this.list.RemoveAt(index);
            this.list.Insert(count, item);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Ordinal comparison over all entries, returning true at the first match.
    /// </summary>
    public bool ContainsName(string name) {
        foreach (TextFormatSetting current in this.list) {
            if (name == current.FormatName) {
                GC.KeepAlive(this);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Merges setSetting by name and by reference identity. sameNameIndex ends on the last entry
    /// with the same FormatName that is a different object, or, if there is none, on setSetting
    /// itself. With no entry of that name, the object is appended. If the only match is the object
    /// itself, nothing changes. If another object holds the name and setSetting is not in the list,
    /// that entry takes setSetting's values and setSetting is not stored. If setSetting is already
    /// in the list, for example after a rename to a taken name, the other same-name entry is
    /// removed.
    /// </summary>
    public void SetSetting(TextFormatSetting setSetting) {
        int sameNameIndex = -1;
        int selfIndex = -1;
        int i = 0;
        while (i < this.list.Count) {
            TextFormatSetting textFormatSetting = this.list[i];
            if (setSetting.FormatName == textFormatSetting.FormatName) {
                // The first match is always recorded. Later matches replace it only when they are
                // different objects, so setSetting itself never overrides a same-name entry found
                // before it.
                if (sameNameIndex == -1 || setSetting != textFormatSetting) {
                    sameNameIndex = i;
                }
            }
            // Reference comparison, since TextFormatSetting does not overload ==.
            if (setSetting == textFormatSetting) {
                selfIndex = i;
            }
            i++;
        }
        if (sameNameIndex == -1) {
            if (selfIndex == -1) {
                this.list.Add(setSetting);
            }
        }
        else if (sameNameIndex != selfIndex) {
            if (selfIndex == -1) {
                this.list[sameNameIndex].Copy(setSetting);
            }
            else {
                this.list.RemoveAt(sameNameIndex);
            }
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Clears the list and reads the count from "TextFormatSettings.Count", seeded with -1. A
    /// negative result switches to the "Default.TextFormatSettings" prefix, with its count seeded
    /// 0. Entry i is read under prefix + "." + i + ".", e.g. "TextFormatSettings.2.FormatName".
    /// Entries with an empty or null FormatName are skipped, and repeated names merge through
    /// SetSetting. Reading "A", "B", "A" leaves two entries, the first holding the values of the
    /// second "A".
    /// </summary>
    public void Load(SettingsProvider settingsProvider) {
        this.list.Clear();
        string text = "TextFormatSettings";
        int defaultValue = -1;
        string key = text + ".Count";
        settingsProvider.GetValue(key, ref defaultValue);
        int count = defaultValue;
        if (defaultValue < 0) {
            text = "Default.TextFormatSettings";
            int defaultValue2 = 0;
            key = text + ".Count";
            settingsProvider.GetValue(key, ref defaultValue2);
            count = defaultValue2;
        }
        int i = 0;
        if (0 < count) {
            do {
                TextFormatSetting textFormatSetting = new TextFormatSetting();
                textFormatSetting.Load(string.Concat(new object[] {
                    text,
                    ".",
                    i,
                    "."
                }), settingsProvider);
                if (!string.IsNullOrEmpty(textFormatSetting.FormatName)) {
                    this.SetSetting(textFormatSetting);
                }
                i++;
            }
            while (i < count);
        }
    }

    /// <summary>
    /// Always writes under the "TextFormatSettings" prefix, never the "Default." one. The count is
    /// written first, then the entries, numbered from 0 in list order, matching what Load reads
    /// first.
    /// </summary>
    public void Save(SettingsProvider settingsProvider) {
        int count = this.Count;
        settingsProvider.SetValue("TextFormatSettings.Count", count);
        int i = 0;
        if (0 < count) {
            do {
                TextFormatSetting textFormatSetting = this.list[i];
                GC.KeepAlive(this);
                textFormatSetting.Save(string.Concat(new object[] {
                    "TextFormatSettings.",
                    i,
                    "."
                }), settingsProvider);
                i++;
            }
            while (i < count);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Fills this list with the source's entries by reference, so both collections share the same
    /// TextFormatSetting objects and an edit to one entry shows in both.
    /// </summary>
    public void Copy(TextFormatSettings sourceSettings) {
        this.list.Clear();
        List<TextFormatSetting>.Enumerator enumerator = sourceSettings.list.GetEnumerator();
        if (enumerator.MoveNext()) {
            do {
                TextFormatSetting current = enumerator.Current;
                this.list.Add(current);
            }
            while (enumerator.MoveNext());
        }
        GC.KeepAlive(this);
    }
}
}
