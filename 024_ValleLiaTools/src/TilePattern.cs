/*
 * Reads tile pattern definitions from XML and turns them into numeric drawing data.
 * TilePatterns.Load walks the root's TilePattern elements, and each TilePattern constructor sorts
 * its children into TilePart, Parameter and Offset entries. Coordinates, pitches, angles and
 * pattern lengths are kept as raw expression strings. GetTileInfo later puts the caller's
 * parameter values, or each parameter's default, into those strings and evaluates them through
 * StringConvert.Calculate. It returns a TilePatternInfo with one TilePartInfo per part, so one
 * parsed pattern can give different geometry for different parameter values.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ValleLia.Math;

#nullable disable

namespace ValleLia.Tools;

/// <summary>タイルパターン描画情報</summary>
public class TilePartInfo
{
    /// <summary>
    /// Filled from the evaluated Angle expression; GetTileInfo applies no unit conversion.
    /// </summary>
    public double Angle;
    /// <summary>原点からのオフセット</summary>
    public Point2D Offset;
    /// <summary>
    /// Evaluated PitchX and PitchY expressions, stored as they come out of the calculation.
    /// </summary>
    public Point2D Pitch;
    /// <summary>i が 1 から始まる奇数部分はライン幅、
    /// i が 0 から始まる偶数部分はスペース幅を表す</summary>
    public List<double> Patterns;

    public TilePartInfo()
    {
    }
}

/// <summary>
/// Result of TilePattern.GetTileInfo. Paramerters holds a copy of only the values the caller
/// passed, not the defaults used for missing entries.
/// </summary>
public class TilePatternInfo
{
    public string Code;
    public string Name;
    public List<TilePartInfo> Parts;
    public List<double> Paramerters;

    public TilePatternInfo()
    {
    }
}

/// <summary>タイルパターン設定の引数(ユーザ定義パラメータ)</summary>
public class TileParameter
{
    private string name;
    private string title;
    private double defaultValue;
    
    /// <summary>
    /// GetAttribute gives empty strings for missing attributes. Default is converted to a number
    /// once here, while Name is matched later as the #Name# placeholder in expressions.
    /// </summary>
    public TileParameter(XmlElement xmlElement)
    {
        name = xmlElement.GetAttribute("Name");
        title = xmlElement.GetAttribute("Title");
        defaultValue = StringConvert.ToDouble(xmlElement.GetAttribute("Default"));
        GC.KeepAlive(this);
    }

    public string Name => name;
    public string Title => title;
    public double DefaultValue => defaultValue;  
}

/// <summary>タイルパターン設定のオフセット情報</summary>
public class TileOffset
{
    private string name;
    private string offsetX;
    private string offsetY;

    /// <summary>
    /// Offsets stay unevaluated expression strings; GetTileInfo picks one by index and evaluates it
    /// with the caller's parameters.
    /// </summary>
    public TileOffset(XmlElement xmlElement)
    {
        name = xmlElement.GetAttribute("Name");
        offsetX = xmlElement.GetAttribute("OffsetX");
        offsetY = xmlElement.GetAttribute("OffsetY");

        GC.KeepAlive(this);
    }

    public string Name => name;
    public string OffsetX => offsetX;
    public string OffsetY => offsetY;   
}

/// <summary>タイルパターン設定における方向に関する情報</summary>
public class TilePart
{
    private string angle;
    /// <summary>原点からのオフセット</summary>
    private string offsetX;
    private string offsetY;
    private string pitchX;
    private string pitchY;
    /// <summary>奇数部分はライン幅、
    /// 偶数部分はスペース幅を表す</summary>
    private List<string> patterns;

    /// <summary>
    /// A null element gives an instance whose attribute strings are null and whose Patterns list is
    /// empty.
    /// </summary>
    public TilePart(XmlElement xmlElement)
    {
        patterns = new List<string>();

        if (xmlElement == null || xmlElement.ChildNodes == null)
        {
            GC.KeepAlive(this);
            return;
        }
        angle = xmlElement.GetAttribute("Angle");
        offsetX = xmlElement.GetAttribute("OffsetX");
        offsetY = xmlElement.GetAttribute("OffsetY");
        pitchX = xmlElement.GetAttribute("PitchX");
        pitchY = xmlElement.GetAttribute("PitchY");
        // Only direct child elements named Pattern are taken, in document order, and that order
        // decides which lengths are lines and which are spaces.
        foreach (var node in xmlElement.ChildNodes)
        {
            if (node is not XmlElement element) continue;
            if (element.Name != "Pattern") continue;

            patterns.Add(element.GetAttribute("Length"));
        }
        GC.KeepAlive(this);
    }

    public string Angle => angle;
    /// <summary>原点からのオフセット</summary>
    public string OffsetX => offsetX;
    public string OffsetY => offsetY;
    public string PitchX => pitchX;
    public string PitchY => pitchY;
    /// <summary>奇数部分はライン幅、
    /// 偶数部分はスペース幅を表す</summary>
    public List<string> Patterns => patterns;
}

/// <summary>タイルパターン設定</summary>
public class TilePattern
{
    private string name;
    private string code;
    /// <summary>パラメータのリスト</summary>
    private List<TileParameter> parameterList;
    /// <summary>オフセット情報のリスト</summary>
    private List<TileOffset> offsetList;
    /// <summary>ハッチパターン毎の情報のリスト</summary>
    private List<TilePart> tilePartList;

    /// <summary>
    /// Order is kept within each kind of child. Parameter order decides which index of the caller's
    /// values fills which placeholder.
    /// </summary>
    public TilePattern(XmlElement xmlElement)
    {
        parameterList = new List<TileParameter>();
        offsetList = new List<TileOffset>();
        tilePartList = new List<TilePart>();

        if (xmlElement == null || xmlElement.ChildNodes == null)
        {
            GC.KeepAlive(this);
            return;
        }

        name = xmlElement.GetAttribute("Name");
        code = xmlElement.GetAttribute("Code");

        foreach (XmlNode node in xmlElement.ChildNodes)
        {
            if (node is not XmlElement el) continue;

            if (el.Name == "TilePart") // ハッチパターンごとのタイル情報
            {
                var part = new TilePart(el);
                tilePartList.Add(part);
            }
            else if (el.Name == "Parameter") // 引数
            {
                var parameter = new TileParameter(el);
                parameterList.Add(parameter);
            }
            else if (el.Name == "Offset") // オフセット
            {
                var offset = new TileOffset(el);
                offsetList.Add(offset);
            }
        }
        GC.KeepAlive(this);
    }

    public string Name => name;
    public string Code => code;
    /// <summary>パラメータのリスト</summary>
    public List<TileParameter> ParameterList => parameterList;
    /// <summary>オフセット情報のリスト</summary>
    public List<TileOffset> OffsetList => offsetList;
    /// <summary>ハッチパターン毎の情報のリスト</summary>
    public List<TilePart> TilePartList => tilePartList;

    /// <summary>
    /// offsetNo indexes OffsetList and must be in range, or the list indexer throws. The chosen
    /// offset is evaluated once and added to every part's own offset, while pitch, angle and each
    /// pattern length are evaluated separately per part. For example, an object offset of (10,0)
    /// and a part offset of (2,3) give Part.Offset (12,3).
    /// </summary>
    public TilePatternInfo GetTileInfo(
        int offsetNo, List<double> @params)
    {
        /// オブジェクト数式からパターン毎のタイル描画情報の作成
        Point2D objectOffset = default;
        objectOffset.X = Calculate(
            offsetList[offsetNo].OffsetX,
            @params);
        objectOffset.Y = Calculate(
            offsetList[offsetNo].OffsetY,
            @params);
        TilePatternInfo patternInfo = new TilePatternInfo();
        patternInfo.Code = code;
        patternInfo.Name = name;
        patternInfo.Parts = new List<TilePartInfo>(tilePartList.Count);
        // The list is copied, so later changes to the caller's list do not reach the result.
        patternInfo.Paramerters = new List<double>(@params);
        for (var counter = 0; counter < tilePartList.Count; counter++)
        {
            /// 原点からの位置
            Point2D src = default;
            src.X = Calculate(
                tilePartList[counter].OffsetX,
                @params);
            src.Y = Calculate(
                tilePartList[counter].OffsetY,
                @params);
            /// 回数
            Point2D pitch = default;
            pitch.X = Calculate(
                tilePartList[counter].PitchX,
                @params);
            pitch.Y = Calculate(
                tilePartList[counter].PitchY,
                @params);
            var part = new TilePartInfo();
            part.Angle = Calculate(
                tilePartList[counter].Angle,
                @params);
            var offset = src + objectOffset;
            part.Offset = offset;
            part.Pitch = pitch;
            part.Patterns = new List<double>(
                tilePartList[counter].Patterns.Count);
            for (var counter2 = 0; counter2 < tilePartList[counter].Patterns.Count; counter2++)
            {
                var pattern = Calculate(
                    tilePartList[counter].Patterns[counter2],
                    @params);
                part.Patterns.Add(pattern);
            }
            patternInfo.Parts.Add(part);
        }
        GC.KeepAlive(this);
        return patternInfo;
    }

    public override string ToString()
    {
        return name;
    }

    private double Calculate(string expression, List<double> @params)
    {
        var exp = expression;
        for (var counter = 0; counter < parameterList.Count; counter++)
        {
            if (counter >= @params.Count)
            {
                exp = exp.Replace("#" + parameterList[counter].Name + "#",
                    parameterList[counter].DefaultValue.ToString());
                continue;
            }
            var value = @params[counter];
            exp = exp.Replace("#" + parameterList[counter].Name + "#", value.ToString());
        }

        var result = StringConvert.Calculate(exp);
        GC.KeepAlive(this);
        return result;
    }
}

/// <summary>標準的なタイルパターン集一式</summary>
public class TilePatterns
{
    public List<TilePattern> tilePatternList;

    public TilePatterns()
    {
        tilePatternList = new List<TilePattern>();
    }

    public List<TilePattern> TilePatternList => tilePatternList;

    /// <summary>
    /// Appends to the existing list rather than replacing it, so loading twice holds each pattern
    /// twice. Any exception, such as a missing file or malformed XML, is caught and reported as
    /// false, and patterns added before the failure stay in the list.
    /// </summary>
    public bool Load(string filename)
    {
        try
        {
            var xmlDocument = new XmlDocument();
            // With no resolver, the document does not fetch external DTDs or entities while
            // loading.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(filename);
            var xmlElement = xmlDocument.DocumentElement;
            if (xmlElement == null)
            {
                return false;
            }

            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                if (node is not XmlElement el) continue;

                if (el.Name == "TilePattern")
                {
                    var pattern = new TilePattern(el);
                    tilePatternList.Add(pattern);
                }
            }
        }
        catch (Exception)
        {
            return false;
        }
        GC.KeepAlive(this);
        return true;
    }
}
