namespace ValleLia.Commands.Common;

using System.Collections.Generic;
using System.Linq;
using ValleLia.Drawing;

public partial class ChangeLayerDialog {
    /// <summary>
    /// Target list in division (区分) mode: the layers, created ones included, whose division
    /// (as the comparer reads it from category and purpose) is the chosen one, or every layer
    /// for "すべて"; sorted by the comparer and listed under their file names as in group mode.
    /// </summary>
    void SetLayersByKubun() {
        listBox.Items.Clear();
        if (layers == null) {
            return;
        }
        Comparer.Division = Division;
        layerList = new List<Layer>();
        var candidates = new List<Layer>(layers.LayerCollection.ToArray());
        if (newLayerList != null) {
            candidates.AddRange(newLayerList);
        }
        foreach (var layer in candidates) {
            if (Division == "すべて" || Comparer.GetDivision(layer.Category, layer.PurposeID) == Division) {
                layerList.Add(layer);
            }
        }
        layerList.Sort(Comparer);

        var names = new List<string>();
        var d = new Dictionary<string, List<Layer>>();
        foreach (var layer in layerList) {
            var f = layer.Filename ?? "";
            if (d.ContainsKey(f) == false) {
                d[f] = new List<Layer>();
                names.Add(f);
            }
            d[f].Add(layer);
        }
        names.Sort();
        foreach (var name in names) {
            if (string.IsNullOrEmpty(name) == false) {
                listBox.Items.Add(name);
            }
            listBox.Items.AddRange(d[name].ToArray());
        }
    }
}
