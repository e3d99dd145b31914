/*
 * Copies a layout creation setting from another one, and writes its values to a SettingsProvider
 * under keys built from a base key.
 */
using System.Collections.Generic;

namespace ValleLia.Tools
{
  public partial class LayoutCreateInfo
  {
    /// <summary>全項目を複写する（枠の文字は複製）</summary>
    public void Copy(LayoutCreateInfo source)
    {
      Name = source.Name;
      LayoutName = source.LayoutName;
      Size = source.Size;
      PrintMark = source.PrintMark;
      TabColor = source.TabColor;
      TabGroup = source.TabGroup;
      Viewport = source.Viewport;
      ViewportName = source.ViewportName;
      DependOnLayout = source.DependOnLayout;
      ViewportScale = source.ViewportScale;
      Frame = source.Frame;
      FrameName = source.FrameName;
      // frameTexts gets its own dictionary so that editing the copy's frame texts leaves the
      // source alone; the other members are assigned as they are.
      frameTexts = new Dictionary<uint, string>(source.frameTexts);
      ViewportByPrint = source.ViewportByPrint;
    }

    /// <summary>Load と同じキーで書き込む</summary>
    public void Save(string baseKey, SettingsProvider settings)
    {
      // Null strings are written as empty strings.
      settings.SetValue(baseKey + ".Name", Name ?? string.Empty);
      settings.SetValue(baseKey + ".LayoutName", LayoutName ?? string.Empty);
      settings.SetValue(baseKey + ".Width", Size.Width);
      settings.SetValue(baseKey + ".Height", Size.Height);
      settings.SetValue(baseKey + ".PrintMark", PrintMark);
      settings.SetValue(baseKey + ".TabColor", TabColor);
      settings.SetValue(baseKey + ".TabGroup", TabGroup ?? string.Empty);
      settings.SetValue(baseKey + ".Viewport", Viewport);
      settings.SetValue(baseKey + ".ViewportName", ViewportName ?? string.Empty);
      settings.SetValue(baseKey + ".DependOnLayout", DependOnLayout);
      settings.SetValue(baseKey + ".ViewportScale", ViewportScale);
      settings.SetValue(baseKey + ".Frame", Frame);
      settings.SetValue(baseKey + ".FrameName", FrameName ?? string.Empty);
      // Frame texts are stored as a count plus numbered pairs. With baseKey "Layout0" and two
      // texts, the keys are Layout0.FrameTextCount = 2, Layout0.FrameTextID0, Layout0.FrameText0,
      // Layout0.FrameTextID1 and Layout0.FrameText1, numbered in the dictionary's enumeration
      // order.
      settings.SetValue(baseKey + ".FrameTextCount", frameTexts.Count);
      int index = 0;
      foreach (KeyValuePair<uint, string> pair in frameTexts)
      {
        settings.SetValue(baseKey + ".FrameTextID" + index, pair.Key);
        settings.SetValue(baseKey + ".FrameText" + index, pair.Value ?? string.Empty);
        index++;
      }
      settings.SetValue(baseKey + ".ViewportByPrint", ViewportByPrint);
    }
  }
}
