/*
 * Holds the options for a text decoration (type, size, tentative and fixed-position flags, view
 * type) together with pen color, width and pattern, and copies, compares and persists them.
 * Persistence is split in two: LoadWithoutDesign and SaveWithoutDesign handle the decoration
 * fields, and LoadDesign and SaveDesign handle the pen fields. Load and Save run both halves in
 * that order, so a caller can also store or restore either part alone under the same key prefix.
 */
using System;
using System.IO.IsolatedStorage;

namespace ValleLia.Tools {
public class TextDecorationSetting {
    public string DecorationType;
    public double DecorationSize;
    public bool IsTentative;
    public bool IsFixPos;
    public short Color;
    public short Width;
    public short PenPattern;
    public string ViewType;

    /// <summary>
    /// Constructor defaults differ from the seeds the Load methods use. ViewType starts as
    /// "Private" here but is seeded "Common" when loading, and pen width and pattern start at 0
    /// here but are seeded 1.
    /// </summary>
    public TextDecorationSetting() {
        this.DecorationType = "None";
        this.DecorationSize = 10.0;
        this.IsTentative = false;
        this.IsFixPos = false;
        this.Color = 0;
        this.Width = 0;
        this.PenPattern = 0;
        this.ViewType = "Private";
    }

    public void Copy(TextDecorationSetting baseSetting) {
        this.DecorationType = baseSetting.DecorationType;
        this.DecorationSize = baseSetting.DecorationSize;
        this.IsTentative = baseSetting.IsTentative;
        this.IsFixPos = baseSetting.IsFixPos;
        this.Color = baseSetting.Color;
        this.Width = baseSetting.Width;
        this.PenPattern = baseSetting.PenPattern;
        this.ViewType = baseSetting.ViewType;
    }

    public TextDecorationSetting Clone() {
        TextDecorationSetting result = new TextDecorationSetting();
        result.Copy(this);
        return result;
    }

    /// <summary>
    /// Compares all eight fields, using exact equality for DecorationSize and ordinal equality for
    /// the strings; a null argument throws NullReferenceException.
    /// </summary>
    public bool EqualsData(TextDecorationSetting setting) {
        return this.DecorationType == setting.DecorationType && this.DecorationSize == setting.DecorationSize && this.IsTentative == setting.IsTentative && this.IsFixPos == setting.IsFixPos && this.Color == setting.Color && this.Width == setting.Width && this.PenPattern == setting.PenPattern && this.ViewType == setting.ViewType;
    }

    public void Load(string key, SettingsProvider settingsProvider) {
        this.LoadWithoutDesign(key, settingsProvider);
        this.LoadDesign(key, settingsProvider);
    }

    public void Save(string key, SettingsProvider settingsProvider) {
        this.SaveWithoutDesign(key, settingsProvider);
        this.SaveDesign(key, settingsProvider);
    }

    /// <summary>
    /// Stored key names do not all match the field names: DecorationType goes under prefix +
    /// "DecorationOfFree" and IsFixPos under prefix + "FixPos". Each ref local is seeded before
    /// GetValue and then assigned.
    /// </summary>
    public void LoadWithoutDesign(string key, SettingsProvider settingsProvider) {
        string text = "None";
        string key2 = key + "DecorationOfFree";
        settingsProvider.GetValue(key2, ref text);
        this.DecorationType = text;
        double defaultValue = 10.0;
        key2 = key + "DecorationSize";
        settingsProvider.GetValue(key2, ref defaultValue);
        this.DecorationSize = defaultValue;
        bool defaultValue2 = false;
        key2 = key + "IsTentative";
        settingsProvider.GetValue(key2, ref defaultValue2);
        this.IsTentative = defaultValue2;
        bool defaultValue3 = false;
        key2 = key + "FixPos";
        settingsProvider.GetValue(key2, ref defaultValue3);
        this.IsFixPos = defaultValue3;
        string viewType = "Common";
        key2 = key + "ViewType";
        settingsProvider.GetValue(key2, ref viewType);
        this.ViewType = viewType;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Writes the five non-pen fields under the same key suffixes that LoadWithoutDesign reads.
    /// </summary>
    public void SaveWithoutDesign(string key, SettingsProvider settingsProvider) {
        string text = this.DecorationType;
        string key2 = key + "DecorationOfFree";
        settingsProvider.SetValue(key2, text);
        double value = this.DecorationSize;
        key2 = key + "DecorationSize";
        settingsProvider.SetValue(key2, value);
        bool value2 = this.IsTentative;
        key2 = key + "IsTentative";
        settingsProvider.SetValue(key2, value2);
        bool value3 = this.IsFixPos;
        key2 = key + "FixPos";
        settingsProvider.SetValue(key2, value3);
        string value4 = this.ViewType;
        key2 = key + "ViewType";
        settingsProvider.SetValue(key2, value4);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Pen fields use the keys prefix + "PenColor", "PenWidth" and "PenPattern", seeded 0, 1 and 1.
    /// </summary>
    public void LoadDesign(string key, SettingsProvider settingsProvider) {
        short defaultValue = 0;
        string key2 = key + "PenColor";
        settingsProvider.GetValue(key2, ref defaultValue);
        this.Color = defaultValue;
        short defaultValue2 = 1;
        key2 = key + "PenWidth";
        settingsProvider.GetValue(key2, ref defaultValue2);
        this.Width = defaultValue2;
        short defaultValue3 = 1;
        key2 = key + "PenPattern";
        settingsProvider.GetValue(key2, ref defaultValue3);
        this.PenPattern = defaultValue3;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Writes the three pen keys that LoadDesign reads, so the suffixes in both methods must stay
    /// identical for a round trip.
    /// </summary>
    public void SaveDesign(string key, SettingsProvider settingsProvider) {
        short value = this.Color;
        string key2 = key + "PenColor";
        settingsProvider.SetValue(key2, value);
        short value2 = this.Width;
        key2 = key + "PenWidth";
        settingsProvider.SetValue(key2, value2);
        short value3 = this.PenPattern;
        key2 = key + "PenPattern";
        settingsProvider.SetValue(key2, value3);
        GC.KeepAlive(this);
    }
}
}
