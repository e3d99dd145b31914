/*
 * Holds a list of FrameInfo entries with linear lookup by name, a copy made from each entry's own
 * Clone, and bulk loading from a folder's .dat files.
 */
namespace ValleLia.Tools;

#region Using Directives

using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.IO;
using ValleLia.Math;

#endregion

public class FrameInfos : List<FrameInfo>
{
    /// <summary>
    /// Returns the first entry whose Name equals name by string equality, so a null name matches an
    /// entry with a null Name; returns null if none match.
    /// </summary>
    public FrameInfo? FindByName(string? name)
    {
        var count = Count;
        for (var index = 0; index < count; ++index)
            if (this[index].Name == name)
            {
                var frameInfo = this[index];
                return frameInfo;
            }

        return null;
    }

    public bool ContainsName(string? name)
    {
        var count = Count;
        for (var index = 0; index < count; ++index)
            if (this[index].Name == name)
                return true;

        return false;
    }

    public FrameInfos Clone()
    {
        var frameInfos = new FrameInfos();
        var count = Count;
        for (var index = 0; index < count; ++index)
            frameInfos.Add(this[index].Clone());

        return frameInfos;
    }

    public void Load(string folderName)
    {
        // A missing folder leaves the list unchanged without throwing.
        if (!Directory.Exists(folderName))
            return;

        // Loaded entries are appended to any existing ones, so loading twice can repeat names.
        var files = Directory.GetFiles(folderName, "*.dat");
        foreach (var fileName in files)
        {
            var frameInfo = new FrameInfo();
            { if (frameInfo.Load(fileName)) Add(frameInfo); }
        }
    }
}
