/*
 * Groups one support parts entry: its key, name, anti-seismic support classes and named sub-groups
 * of parts folders.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts;

public class SupportPartsItem
{
    public string Key;
    public string Name;
    public List<SupportSelectionAntiseismicClass> SupportClasses;
    public Dictionary<string, PartsFolder> SubGroups;

    public SupportPartsItem()
    {
        // Both collections start empty, never null.
        SupportClasses = [];
        SubGroups = [];
    }
}
