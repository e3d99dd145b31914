/*
 * Groups Scene objects into lists keyed by each scene's TabName, keeping insertion order within a
 * tab. Lists are created on demand by AddByTab and also by GetScenes, so even a read for an
 * unknown tab adds an empty entry. Copy and Clone duplicate the lists but share the Scene objects.
 * Map swaps each stored scene for the scene at the same position in another Scenes collection.
 */
using System.Collections.Generic;

using ValleLia.Tools;

namespace
  ValleLia.Shading
{
public class
  FilteredScenesCollection
{
    /// <summary>
    /// Maps a tab name to its scenes; the same scene may be added twice, since nothing checks for
    /// duplicates.
    /// </summary>
    Dictionary<string, List<Scene>> dict;

    public
      FilteredScenesCollection()
    {
      dict = new Dictionary<string, List<Scene>>();
    }

public void
  AddByTab(Scene scene)
    {
      if (!dict.ContainsKey(scene.TabName))
      {
        dict[scene.TabName] = new List<Scene>();
      }

      dict[scene.TabName].Add(scene);
    }

    public void
      AddRangeByTab(IEnumerable<Scene> scenes)
    {
      foreach(Scene scene in scenes)
      {
        AddByTab(scene);
      }
    }

    public void
      Remove(Scene scene)
    {
      // The list searched is the one for the scene's current TabName, so removal works only while
      // that matches the tab the scene was added under.
      if (dict.ContainsKey
        (scene.TabName)
      )
      {
        // List.Remove drops only the first occurrence of a duplicated scene.
        dict[scene.TabName].Remove(scene);
      }
    }

public void
  RemoveScenes()
    {
      foreach
      (string key in
        dict.Keys
        )
      {
        // Tabs survive with empty lists, unlike RemoveTab, which deletes the key itself.
        dict[key].Clear();
      }
    }

public void
  RemoveTab(string tabName)
    {
      dict.Remove(tabName);
    }

public bool
  RenameTab(string oldTabName, string newTabName)
    {
      // Returns false when the old tab is absent or the new name already exists, so no existing
      // tab is overwritten; renaming a tab to its own name also returns false.
      if (dict.ContainsKey(oldTabName) && !dict.ContainsKey(newTabName))
      {
        //			変更元タブのデータを待避
        var list = dict[oldTabName];

        //			変更元タブのデータを消去
        dict.Remove(oldTabName);

        //			変更先タブのデータを変更元タブのデータに置き換える
        dict[newTabName] = list;
        return true;
      }

      return false;
    }

    public List<Scene> GetScenes(
        string tabName)
    {
      // This side effect makes an unknown tab appear in the keys afterwards, including after a
      // call through GetScenesCount.
      if (!dict.ContainsKey(tabName))
      {
        dict[tabName] = new List<Scene>();
      }

      return dict[tabName];
    }

public int
  GetScenesCount(string tabName)
    {
      return GetScenes(tabName).Count;
    }

public bool
  IsEqualOrder(IEnumerable<Scene> scenes,
    string tabName)
    {
      // Both the position of each scene and the total length must match. With stored [A,B], input
      // [A] ends with i=1≠2, and input [A,B,C] stops when i=2 reaches Count; both return false.
      if (!dict.ContainsKey(tabName))
      {
        return false;
      }

      int
        i = 0;

      List<Scene>
        storedScenes = dict[tabName];
      foreach(Scene scene in scenes)
      {
        if (i >= storedScenes.Count)
        {
          return false;
        }

        if (storedScenes[i] !=
          scene)
        {
          return false;
        }

        ++i;
      }

      return i ==
          storedScenes.Count;
    }

public bool
  Contains(Scene scene)
    {
      // Searches every tab, not only the scene's own TabName.
      foreach
      (List<Scene> scenes in
        dict.Values
        )
      {
        if (scenes.Contains
          (scene)
        )
        {
          return true;
        }
      }

      return false;
    }

    //		copy assignment operator
public void
  Copy(
      FilteredScenesCollection
        source)
    {
      // Each tab gets a new List, so later adds and removes on either collection stay separate,
      // while the Scene objects themselves are shared.
      dict.Clear();
      foreach
      (string tabName in
        source.dict.Keys
        )
      {
        dict[tabName] =
            new List<Scene>
            (source.dict[
              tabName]);
      }
    }

    public
      FilteredScenesCollection
      Clone()
    {
      FilteredScenesCollection
        clone =
        new
          FilteredScenesCollection()
        ;
      clone.Copy(this);
      return
          clone;
    }

public void
  Map(Scenes oldScenes,
    Scenes newScenes)
    {
      foreach
      (string tabName in
        new
          List<string>
          (dict.Keys)
        )
      {
        int
          len =
            dict[tabName].Count
          ;
        for(int i = 0; i < len; ++i)
        {
          // Mapping is positional. With oldScenes [A,B,C] and newScenes [A',B',C'], a tab holding
          // [C,A] becomes [C',A']. Every stored scene must be present in oldScenes, and newScenes
          // must have an entry at that index.
          int
            index =
              oldScenes
                .IndexOf(dict[
                  tabName][
                  i]);
          dict[tabName][i] =
              newScenes[index]
            ;
        }
      }
    }
  }
}
