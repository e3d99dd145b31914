/*
 * Maps a distance to a tilt value through a sorted threshold table read from a SettingsProvider.
 * The table comes from the settings <key>Count, then pairs <key>KeyValue{i} and <key>Value{i},
 * then <key>MaxValue. GetValue returns the value of the first threshold not below the input, or
 * MaxValue past the last one. The two comparers order DataGridView rows by the number in their
 * first cell, with fixed label rows pushed to one end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Math;

#nullable disable

namespace ValleLia.Tools;

/// <summary>勾配の値リスト</summary>
public class TiltValueList
{
    /// <summary>キーに指示距離の最大値、値に勾配を格納</summary>
    private SortedList<double, double> doublesList;
    private double maxValue;

    /// <summary>
    /// tag starts at -1, so a provider that leaves it unchanged selects GetDefault. Repeated
    /// KeyValue entries make SortedList.Add throw ArgumentException.
    /// </summary>
    public TiltValueList(string settingsProviderKey, SettingsProvider settingsProvider)
    {
        doublesList = new SortedList<double, double>();
        var tag = -1;
        string text;
        string key2;
        string key3;
        var key4 = settingsProviderKey + "Count";
        settingsProvider.GetValue(key4, ref tag);
        if (tag < 0)
        {
            GetDefault(settingsProviderKey);
        }
        else
        {
            for (var counter = 0; counter < tag; counter++)
            {
                var KeyValue = 0.0;
                key3 = settingsProviderKey + "KeyValue" + counter;
                settingsProvider.GetValue(key3, ref KeyValue);
                var Value = 0.0;
                key2 = settingsProviderKey + "Value" + counter;
                settingsProvider.GetValue(key2, ref Value);
                doublesList.Add(KeyValue, Value);
            }
            var MaxValue = 0.0;
            text = settingsProviderKey + "MaxValue";
            settingsProvider.GetValue(text, ref MaxValue);
            maxValue = MaxValue;
        }
        GC.KeepAlive(this);
    }

    /// <summary>キーに指示距離の最大値、値に勾配</summary>
    public SortedList<double, double> List => doublesList;

    public double MaxValue => maxValue;

    /// <summary>
    /// Only the exact key "CmdPanel.Facility.TiltPanel." gets defaults. Any other key leaves the
    /// list empty and maxValue at 0, so GetValue then returns 0 for every input.
    /// </summary>
    private void GetDefault(string key)
    {
        if (key == "CmdPanel.Facility.TiltPanel.")
        {
            doublesList.Add(65.0, 50.0);
            doublesList.Add(100.0, 100.0);
            doublesList.Add(125.0, 150.0);
            maxValue = 200.0;
        }
    }

    /// <summary>
    /// Keys are walked in ascending order and the first key greater than or equal to keyValue wins,
    /// so each key is an inclusive upper bound. With the default table, 65 returns 50, 80 returns
    /// 100 (key 100), and 130 exceeds every key and returns maxValue 200.
    /// </summary>
    public double GetValue(double keyValue)
    {
        /// 指示値に対する値を抽出
        if (doublesList != null && doublesList.Count > 0)
        {
            using var enumerator = doublesList.Keys.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var current = enumerator.Current;
                if (keyValue <= current)
                {
                    var result = doublesList[current];
                    GC.KeepAlive(this);
                    return result;
                }
            }
        }
        GC.KeepAlive(this);
        return maxValue;
    }
}

/// <summary>SortedListを使用した勾配の値リストのソート</summary>
public class TiltValueListComparer : IComparer
{
    /// <summary>
    /// Compares the first cell's text after removing the suffix 以下. A row reading それより大きい sorts
    /// after the other row, so it ends up last; other rows compare by number, and equal numbers
    /// give 0.
    /// </summary>
    public virtual int Compare(object x, object y)
    {
        var dataGridViewRow = (DataGridViewRow)x;
        var dataGridViewRow2 = (DataGridViewRow)y;
        if (dataGridViewRow != null && dataGridViewRow2 != null)
        {
            var text = dataGridViewRow.Cells[0].Value.ToString();
            text = text.Replace("以下", "");
            var yText = dataGridViewRow2.Cells[0].Value.ToString();
            yText = yText.Replace("以下", "");
            if (text == "それより大きい")
            {
                return 1;
            }
            if (yText == "それより大きい")
            {
                return -1;
            }
            var value = StringConvert.ToDouble(text);
            var yValue = StringConvert.ToDouble(yText);
            if (value == yValue)
            {
                return 0;
            }
            if (value < yValue)
            {
                return -1;
            }
            return 1;
        }
        return 0;
    }
}

/// <summary>
/// Orders rows by their first cell: a row equal to strTop sorts first, a row equal to strBtm sorts
/// last, and the rest sort by number.
/// </summary>
public class UBoltValueListComparer : IComparer
{
    public string strTop;
    public string strBtm;

    public UBoltValueListComparer(string top, string btm)
    {
        strTop = top;
        strBtm = btm;
    }

    /// <summary>
    /// The checks run in order. x equal to strTop or y equal to strBtm gives -1 first; then x equal
    /// to strBtm or y equal to strTop gives 1. Only rows that match neither label reach the numeric
    /// comparison.
    /// </summary>
    public virtual int Compare(object x, object y)
    {
        var dataGridViewRow = (DataGridViewRow)x;
        var dataGridViewRow2 = (DataGridViewRow)y;
        if (dataGridViewRow != null && dataGridViewRow2 != null)
        {
            var text = dataGridViewRow.Cells[0].Value.ToString();
            var yText = dataGridViewRow2.Cells[0].Value.ToString();
            if (text != strTop && yText != strBtm)
            {
                if (text != strBtm && yText != strTop)
                {
                    var value = StringConvert.ToDouble(text);
                    var yValue = StringConvert.ToDouble(yText);
                    if (value == yValue)
                    {
                        GC.KeepAlive(this);
                        return 0;
                    }
                    if (value < yValue)
                    {
                        return -1;
                    }
                    return 1;
                }
                GC.KeepAlive(this);
                return 1;
            }
            GC.KeepAlive(this);
            return -1;
        }
        return 0;
    }
}
