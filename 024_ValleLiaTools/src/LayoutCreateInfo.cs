/*
 * Holds the settings for creating one layout (sheet size, print mark, tab colour and group,
 * viewport and frame options) plus a map of frame texts keyed by id, and fills them from a
 * SettingsProvider. Load reads each value from a key built as baseKey plus a dot and the field
 * name, so writers must use the same baseKey and suffixes for the values to round-trip. Clone
 * builds a fresh instance and fills it through Copy.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ValleLia.Tools
{
    public partial class LayoutCreateInfo
    {
    public string Name;
    public string LayoutName;
    public SizeF Size;
    public int PrintMark;
    public uint TabColor;
    public string TabGroup;
    public bool Viewport;
    public string ViewportName;
    public bool DependOnLayout;
    public double ViewportScale;
    public bool Frame;
    public string FrameName;
    /// <summary>
    /// Created once in the constructor and only cleared by Load, never replaced, so a reference
    /// taken from FrameTexts stays tied to this object across reloads.
    /// </summary>
    private Dictionary<uint, string> frameTexts;

    public LayoutCreateInfo()
    {
      frameTexts = new Dictionary<uint, string>();
    }

    public Dictionary<uint, string> FrameTexts
    {
      get { return frameTexts; }
    }

    public bool ViewportByPrint;

    public LayoutCreateInfo Clone()
    {
      LayoutCreateInfo dst = new LayoutCreateInfo();
      dst.Copy(this);
      return dst;
    }

    /// <summary>
    /// Each local is preset before its GetValue call, so that preset is what the field gets if
    /// GetValue leaves the variable unchanged. For example, with baseKey "Info0" the width comes
    /// from "Info0.Width" and the height from "Info0.Height".
    /// </summary>
    public void Load(string baseKey, SettingsProvider settings)
    {
      string name = null, layoutName = null, viewportName = null, tabGroup = null, frameName = null;
      string key;
      uint id;
      string text;
      int count, index;
      bool b;

      name = "";
      key = baseKey + ".Name";
      settings.GetValue(key, ref name);
      Name = name;

      layoutName = "";
      key = baseKey + ".LayoutName";
      settings.GetValue(key, ref layoutName);
      LayoutName = layoutName;

      float fv = 0;
      key = baseKey + ".Width";
      settings.GetValue(key, ref fv);
      Size.Width = fv;

      fv = 0;
      key = baseKey + ".Height";
      settings.GetValue(key, ref fv);
      Size.Height = fv;

      int iv = 0;
      key = baseKey + ".PrintMark";
      settings.GetValue(key, ref iv);
      PrintMark = iv;

      uint uiv = 0;
      key = baseKey + ".TabColor";
      settings.GetValue(key, ref uiv);
      TabColor = uiv;

      tabGroup = "";
      key = baseKey + ".TabGroup";
      settings.GetValue(key, ref tabGroup);
      TabGroup = tabGroup;

      b = false;
      key = baseKey + ".Viewport";
      settings.GetValue(key, ref b);
      Viewport = b;

      viewportName = "";
      key = baseKey + ".ViewportName";
      settings.GetValue(key, ref viewportName);
      ViewportName = viewportName;

      b = false;
      key = baseKey + ".DependOnLayout";
      settings.GetValue(key, ref b);
      DependOnLayout = b;

      // Unlike the other values, which start at zero, false or empty, the scale starts at 0.05 and
      // Frame starts at true.
      double dv = 0.05;
      key = baseKey + ".ViewportScale";
      settings.GetValue(key, ref dv);
      ViewportScale = dv;

      b = true;
      key = baseKey + ".Frame";
      settings.GetValue(key, ref b);
      Frame = b;

      frameName = "";
      key = baseKey + ".FrameName";
      settings.GetValue(key, ref frameName);
      FrameName = frameName;

      count = 0;
      key = baseKey + ".FrameTextCount";
      settings.GetValue(key, ref count);

      // Cleared first so ids from an earlier load don't linger; with a count of zero or less the
      // map ends up empty.
      frameTexts.Clear();
      if (0 < count)
      {
        index = 0;
        do
        {
          // Each index reads a pair of keys. With count 2 this reads FrameTextID0 with FrameText0,
          // then FrameTextID1 with FrameText1. The indexer overwrites, so a repeated id keeps the
          // later text.
          id = 0;
          key = baseKey + ".FrameTextID" + index;
          settings.GetValue(key, ref id);

          text = "";
          key = baseKey + ".FrameText" + index;
          settings.GetValue(key, ref text);

          frameTexts[id] = text;
          ++index;
        } while (index < count);
      }

      b = false;
      key = baseKey + ".ViewportByPrint";
      settings.GetValue(key, ref b);
      ViewportByPrint = b;
    }
  }   //  LayoutCreateInfo;
}
