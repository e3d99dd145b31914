/*
 * Holds named layer-state snapshots of a drawing and stores them as flat dotted keys in a
 * SettingsProvider. LayerStateMask carries a snapshot's name and flags. LayerStateInfo adds the
 * snapshot's layer list and related file names. LayerStateInfos is the name-unique collection that
 * writes them under "LS.<index>" prefixes. Its file-level Load and Save also store the external
 * references current at save time, and on loading remap each layer's ExternalID to the IDs of the
 * current ExternalReferenceSetting, dropping layers whose reference can no longer be matched.
 * Saving writes only non-default mask values, so the collection removes its old keys before
 * writing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ValleLia.Math;
using System.Runtime.CompilerServices;

namespace ValleLia.Tools
{
    /// <summary>
    /// Name, registration date and on/off flags of one layer state. Every flag defaults to true,
    /// and Save stores only flags that are false, so a missing key reads back as true.
    /// </summary>
    public class LayerStateMask
    {
        public string Name;
        public string RegisterDate;
        public bool Display;
        public bool Search;
        public bool Print;
        public bool Paint;
        public bool Design;
        public bool ContainExternal;
        public bool ContainFile;


        public LayerStateMask()
        {
            this.Name = "";
            this.RegisterDate = "";
            this.Display = true;
            this.Search = true;
            this.Print = true;
            this.Paint = true;
            this.Design = true;
            this.ContainExternal = true;
            this.ContainFile = true;
            return;
        }

        /// <summary>
        /// Equality is by Name alone; the date and flags are ignored. A null argument throws when
        /// its Name is read.
        /// </summary>
        public bool IsEqual(LayerStateMask sourceMask)
        {
            bool Res = false;

            if (!Name.Equals(sourceMask.Name))
                return Res;

            Res = true;
            return Res;
        }

        public void Copy(LayerStateMask source)
        {
            Name = source.Name;
            RegisterDate = source.RegisterDate;
            Display = source.Display;
            Search = source.Search;
            Print = source.Print;
            Paint = source.Paint;
            Design = source.Design;
            ContainExternal = source.ContainExternal;
            ContainFile = source.ContainFile;
            return;
        }

        /// <summary>
        /// Builds a default mask and overwrites every field through Copy, so the result matches
        /// this mask field for field.
        /// </summary>
        public LayerStateMask Clone()
        {
            LayerStateMask newObject = new LayerStateMask();
            newObject.Copy(this);
            return newObject;
        }

        /// <summary>
        /// LayerStateMask を設定から読み込む。
        /// </summary>
        /// <param name="baseKey">設定が格納されているキーの左側</param>
        /// <param name="settings">設定</param>
        public bool Load(String baseKey, SettingsProvider settings)
        {
            // Keys are baseKey plus a short suffix. Each local starts at the default the field
            // keeps if GetValue leaves the ref argument unchanged.
            String key0 = baseKey + ".N";
            String value0 = "";
            settings.GetValue(key0, ref value0);
            Name = value0;

            String key1 = baseKey + ".RD";
            String value1 = "";
            settings.GetValue(key1, ref value1);
            RegisterDate = value1;
            
            // The four view flags share one byte under ".SF", in which a set bit means off: bit 0
            // Display, bit 1 Search, bit 2 Print, bit 3 Paint. offBits starts at 0, so with no
            // stored byte all four flags are true.
            byte offBits = 0;
            String key2 = baseKey + ".SF";
            settings.GetValue(key2, ref offBits);

            // The byte is inverted and each bit is tested. For example, offBits 0x05 gives Display
            // false, Search true, Print false and Paint true.
            Display = (~offBits & 0x01) != 0;
            Search = ((~offBits >> 1) & 0x01) != 0;
            Print = ((~offBits >> 2) & 0x01) != 0;
            Paint = ((~offBits >> 3) & 0x01) != 0;

            // Design, ContainExternal and ContainFile each have their own key, which holds false
            // when the flag is off. Their defaults are true to match Save, which writes these keys
            // only when the flag is false.
            bool value6 = true;
            String key6 = baseKey + ".D";
            settings.GetValue(key6, ref value6);
            Design = value6;

            bool value7 = true;
            String key7 = baseKey + ".CE";
            settings.GetValue(key7, ref value7);
            ContainExternal = value7;

            bool value8 = true;
            String key8 = baseKey + ".CF";
            settings.GetValue(key8, ref value8);
            ContainFile = value8;
            // Reports success in every case; absent keys simply leave the defaults.
            return true;
        }

        /// <summary>
        /// LayerStateMask を設定へ保存する。
        /// </summary>
        /// <param name="baseKey">設定が格納されているキーの左側</param>
        /// <param name="settings">設定</param>
        public void Save(String baseKey, SettingsProvider settings)
        {
            String key0 = baseKey + ".N";
            String value0 = Name;
            settings.SetValue(key0, value0);

            String key1 = baseKey + ".RD";
            String value1 = RegisterDate;
            settings.SetValue(key1, value1);
            
            // Mirrors Load: each false view flag sets its bit, so Display and Print off gives
            // 0x05. When all four are on nothing is written, so a ".SF" key from an earlier save
            // would survive unless the caller removes the prefix first, as LayerStateInfos.Save
            // does.
            byte offBits = 0;
            if (!Display) offBits |= 0x01;
            if (!Search) offBits |= 0x02;
            if (!Print) offBits |= 0x04;
            if (!Paint) offBits |= 0x08;
            if (offBits != 0)
            {
                String key2 = baseKey + ".SF";
                settings.SetValue(key2, offBits);
            }

            if (!Design)
            {
                String key6 = baseKey + ".D";
                settings.SetValue(key6, false);
            }
            if (!ContainExternal)
            {
                String key7 = baseKey + ".CE";
                settings.SetValue(key7, false);
            }
            if (!ContainFile)
            {
                String key8 = baseKey + ".CF";
                settings.SetValue(key8, false);
            }
            return;
        }
    }
    /// <summary>
    /// 図面のレイヤ状態。（名前、マスク、一覧）
    /// </summary>
    public class LayerStateInfo
    {
        /// <summary>
        /// Layers captured in this state. Save filters this list by the mask's ContainExternal and
        /// ContainFile flags.
        /// </summary>
        private List<LayerState> layerList;
        public LayerStateMask StateMask;
        public List<String> FileList;           // 関連ファイル名リスト

        /// <summary>
        /// The mask is copied into a new object, so later changes to the argument do not reach this
        /// info.
        /// </summary>
        public LayerStateInfo(LayerStateMask mask)
        {
            layerList = new List<LayerState>();

            LayerStateMask newObject = new LayerStateMask();
            newObject.Copy(mask);
            this.StateMask = newObject;

            FileList = new List<string>();
        }

        public LayerStateInfo()
        {
            layerList = new List<LayerState>();
            StateMask = new LayerStateMask();

            FileList = new List<string>();
        }

        /// <summary>
        /// 一覧を取得する。
        /// </summary>
        public List<LayerState> LayerList
        {
            get { return layerList; }
        }

        /// <summary>
        /// 名前を取得する。
        /// </summary>
        public String Name
        {
            get { return StateMask.Name; }
        }

        /// <summary>
        /// 追加する。
        /// </summary>
        public void Add(LayerState layerState)
        {
            // Recreates the list if it is null; the constructors, Copy and Load all assign one.
            if (layerList == null)
            {
                layerList = new List<LayerState>();
            }

            layerList.Add(layerState);
        }

        /// <summary>
        /// すべてのレイヤ状態を消す(マスクはそのまま)
        /// </summary>
        public void Clear()
        {
            if (layerList != null) layerList.Clear();
            if (FileList != null) FileList.Clear();
        }

        /// <summary>
        /// 指定値が一致するレイヤ状態を削除
        /// </summary>
        /// <param name="isExternal"></param>
        /// <param name="isFile"></param>
        public void RemoveParticularLayer(bool isExternal, bool isFile)
        {
            // With neither flag set nothing can match, so the method returns early. A layer counts
            // as external when ExternalID is non-zero and as file-based when FileNumber is not -1.
            // The loop runs from the end so RemoveAt does not shift entries still to be visited.
            if (!isExternal && !isFile) return;

            for (int i = layerList.Count - 1; i >= 0; --i)
            {
                if ((isExternal == true && layerList[i].ExternalID != 0) ||
                    (isFile == true && layerList[i].FileNumber != -1))
                {
                    layerList.RemoveAt(i);
                }
            }
        }


        public void Copy(LayerStateInfo source)
        {
            // A null source, or one with a null list, leaves this object untouched. Otherwise both
            // lists are emptied and refilled from the source, and the mask's fields are copied
            // into the existing StateMask, which therefore must not be null.
            if (source == null
            || source.layerList == null
            || source.FileList == null)
                return;

            if (layerList == null)  layerList = new List<LayerState>();
            else                    layerList.Clear();

            if (FileList == null)   FileList = new List<string>();    
            else                    FileList.Clear();

            StateMask.Copy(source.StateMask);
            foreach (LayerState layerState in source.layerList)
            {
                layerList.Add(layerState);
            }
            foreach (string fileName in source.FileList)
            {
                FileList.Add(fileName);
            }
            return;
        }

        /// <summary>
        /// Passes its own mask to the constructor, which copies it; Copy then fills in the layers
        /// and file names.
        /// </summary>
        public LayerStateInfo Clone()
        {
            LayerStateInfo newObject = new LayerStateInfo(StateMask);
            newObject.Copy(this);
            return newObject;
        }

        /// <summary>
        /// LayerStateInfo を設定から読み込む。
        /// </summary>
        /// <param name="baseKey">設定が格納されているキーの左側</param>
        /// <param name="settings">設定</param>
        public bool Load(String baseKey, SettingsProvider settings)
        {
            // A fresh mask replaces the old one. Keys below baseKey are ".M" for the mask,
            // ".L.Count" and ".L.<i>" for layers, and ".FL.Count" and ".FL.<i>" for file names.
            StateMask = new LayerStateMask();
            StateMask.Load(baseKey + ".M", settings);

            string value1 = null;

            if (layerList == null)
                layerList = new List<LayerState>();

            layerList.Clear();

            if (FileList == null)
                FileList = new List<string>();

            FileList.Clear();


            // count starts at 0, so a missing count key loads no layers. A layer whose Load
            // returns false is skipped, so list positions can differ from key indices.
            int count = 0;
            String key1 = baseKey + ".L.Count";
            settings.GetValue(key1, ref count);

            for (int i = 0; i < count; i++)
            {
                LayerState layerState = new LayerState();
                if (layerState.Load(baseKey + ".L." + i, settings))
                {
                    layerList.Add(layerState);
                }
            }

            int count2 = 0;
            String key2 = baseKey + ".FL.Count";
            settings.GetValue(key2, ref count2);

            // A file name repeated under different indices is kept only once.
            for (int i = 0; i < count2; i++)
            {
                value1 = "";
                String key = baseKey + ".FL." + i;
                settings.GetValue(key, ref value1);

                string value2 = value1;
                if (!FileList.Contains(value2))
                    FileList.Add(value2);
            }
            return true;
        }

        /// <summary>
        /// LayerStateInfo を設定へ保存する。
        /// </summary>
        /// <param name="baseKey">設定が格納されているキーの左側</param>
        /// <param name="settings">設定</param>
        public void Save(String baseKey, SettingsProvider settings)
        {
            // Nothing is written if the mask or the layer list is null.
            if ((StateMask != null) &&
                (layerList != null)
                )
            {
                StateMask.Save(baseKey + ".M", settings);

                int value0 = 0;

                // ExternalID is tested first, so a layer that is both external and file-based is
                // governed only by ContainExternal. value0 counts only the layers written, so the
                // ".L.<i>" keys stay contiguous and the count written after the loop matches them.
                // For example, with three layers and the middle one skipped, the others go to .L.0
                // and .L.1 and .L.Count is 2.
                foreach (LayerState layerState in layerList)
                {
                    if (layerState.ExternalID != 0)
                    {
                        if (!StateMask.ContainExternal)
                            continue;
                    }
                    else if(layerState.FileNumber != -1)
                    {
                        if (!StateMask.ContainFile)
                            continue;
                    }

                    LayerStateMask mask = StateMask;
                    layerState.Save(baseKey + ".L." + value0, settings, mask);
                    ++value0;
                }
                String key0 = baseKey + ".L.Count";
                settings.SetValue(key0, value0);

                // File names are written in list order, followed by their count, matching the
                // ".FL" keys that Load reads back.
                var tmpLayerList = this.FileList;
                if (tmpLayerList != null)
                {
                    int value1 = 0;
                    foreach (String value in tmpLayerList)
                    {
                        String key = baseKey + ".FL." + value1;
                        settings.SetValue(key, value);
                        ++value1;
                    }
                    String key1 = baseKey + ".FL.Count";
                    settings.SetValue(key1, value1);
                }
            }
            return;
        }
    }


    /// <summary>
    /// Ordered collection of LayerStateInfo kept unique by mask name through Add. Enumeration
    /// yields the entries in list order.
    /// </summary>
    public class LayerStateInfos : IEnumerable
    {
        private const int Version = 1;
        private List<LayerStateInfo> infos;

        public LayerStateInfos()
        {
            infos = new List<LayerStateInfo>();
        }

        /// <summary>
        /// The setter stores the value directly, without the name check that Add applies.
        /// </summary>
        public LayerStateInfo this[int index]
        {
            get
            {
                return infos[index];
            }
            set
            {
                infos[index] = value;
            }
        }

        /// <summary>
        /// Linear search by name; returns null when no entry has that name.
        /// </summary>
        public LayerStateInfo this[String name]
        {
            get
            {
                Int32 index = IndexOf(name);
                if (index >= 0)
                    return infos[index];
                else
                    return null;
            }
        }


        public int Count
        {
            get
            {
                return infos.Count;
            }
        }



        public bool Contains(String name)
        {
            return (IndexOf(name) >= 0);
        }

        /// <summary>
        /// Returns the first index whose mask name equals name under string ==, which is
        /// case-sensitive, or -1 if there is none.
        /// </summary>
        public Int32 IndexOf(String name)
        {
            for (int i = 0; i < infos.Count; i++)
            {
                if (infos[i].StateMask.Name == name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// An info whose name is already present is ignored, so the first one added under a name is
        /// kept.
        /// </summary>
        public void Add(LayerStateInfo info)
        {
            string name = info.StateMask.Name;

            if (IndexOf(name) < 0)
            {
                infos.Add(info);
            }
        }

        public void Remove(String name)
        {
            int index = IndexOf(name);
            if (index >= 0)
            {
                infos.RemoveAt(index);
            }
        }

        public void Clear()
        {
            infos.Clear();
        }


        /// <summary>
        /// Each source entry is rebuilt through the constructor and Copy, so the new entries have
        /// their own masks and lists.
        /// </summary>
        public void Copy(LayerStateInfos source)
        {
            infos.Clear();
            foreach (LayerStateInfo info in source.infos)
            {
                LayerStateInfo newObject = new LayerStateInfo(info.StateMask);
                newObject.Copy(info);
                infos.Add(newObject);
            }
        }

        public LayerStateInfos Clone()
        {
            LayerStateInfos newObject = new LayerStateInfos();
            newObject.Copy(this);
            return newObject;
        }

        /// <summary>
        /// Reads the whole settings file, loads the LS entries, then rebinds external references.
        /// The file's Ex.&lt;i&gt; entries give the ID each reference had when saved, keyed both by
        /// "Group\Name" and by "Group\Name\ID". Entries with ID 0 or an empty name are skipped.
        /// </summary>
        public void Load(string filename, ExternalReferenceSetting externalReferenceSetting)
        {
            using (var file = System.IO.File.OpenRead(filename))
            {
                var settings = new SettingsProvider();
                settings.Read(file);

                this.Load(settings);

                var externalNameMap = new Dictionary<string, uint>();
                int extRefCount = settings.GetInt32("Ex.Count", 0);

                for (int i=0; i<extRefCount; ++i)
                {
                    uint id = settings.GetUInt32($"Ex.ID.{i}", 0u);
                    if (id == 0)    continue;

                    string n = settings.GetString($"Ex.Name.{i}", "");
                    if (!string.IsNullOrEmpty(n))
                    {
                        externalNameMap[n]          = id;
                        externalNameMap[$"{n}\\{id}"]  = id;
                    }
                }

                // idMap takes each old ID to the ID the same reference has now. An exact
                // name-plus-ID match wins and may overwrite an earlier mapping; a name-only match
                // is used only when the old ID has no mapping yet. For example, file entry "G\A"
                // with ID 5 and a current reference G, A with ID 9: "G\A\9" is absent, "G\A" gives
                // 5, so idMap[5] = 9.
                var idMap = new Dictionary<uint, uint>();
                for (int i=0; i<externalReferenceSetting.Count; ++i)
                {
                    var newId = externalReferenceSetting.get_Item(i).ID;
                    var name = externalReferenceSetting.get_Item(i).Name;
                    var spr = @"\";
                    var d = $"{externalReferenceSetting.get_Item(i).GroupName}{spr}{name}";

                    if (externalNameMap.TryGetValue($"{d}\\{newId}", out var oldExtId))
                    {
                        idMap[oldExtId] = newId;
                    }
                    else if (externalNameMap.TryGetValue(d, out oldExtId))
                    {
                        if (!idMap.ContainsKey(oldExtId))
                        {
                            idMap[oldExtId] = newId;
                        }
                    }
                }

                // Each external layer gets its mapped ID, so 5 becomes 9 in the example above. A
                // layer whose old ID has no mapping is removed, and j-- makes the loop revisit the
                // index the next layer has shifted into.
                for (int i = 0; i < infos.Count; ++i)
                {
                    for (int j = 0; j < infos[i].LayerList.Count; ++j)
                    {
                        var externalRef = infos[i].LayerList[j].ExternalID != 0;
                        if (!externalRef)
                            continue;

                        if (idMap.TryGetValue((uint)infos[i].LayerList[j].ExternalID, out var extId))
                        {
                            infos[i].LayerList[j].ExternalID = (int)extId;
                        }
                        else
                        {
                            infos[i].LayerList.RemoveAt(j--);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// LayerStateInfos を設定から読み込む。
        /// </summary>
        /// <param name="setting">設定</param>
        public bool Load(SettingsProvider setting)
        {
            // The list is cleared before the null check, so a null setting leaves the collection
            // empty and returns false. Entries come from "LS.<index>" for each index below
            // "LS.Count". Infos whose Load fails are dropped; the rest are added directly,
            // bypassing the name check in Add.
            infos.Clear();
            if (setting == null)
                return false;

            int count = 0;
            setting.GetValue("LS.Count", ref count);

            for (int index = 0; index < count; index++)
            {
                LayerStateInfo info = new LayerStateInfo();
                if (info.Load("LS." + index, setting))
                {
                    infos.Add(info);
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the LS entries, then the Ex.Count entry and every current external reference as
        /// Ex.ID.&lt;i&gt; and Ex.Name.&lt;i&gt; in "Group\Name" form, which Load(string,
        /// ExternalReferenceSetting) matches against. The Version number is added, and everything
        /// is written to a newly created file.
        /// </summary>
        public void Save(string filename, ExternalReferenceSetting externalReferenceSetting)
        {
            using (var file = System.IO.File.Create(filename))
            {
                var settings = new SettingsProvider();
                this.Save(settings);

                settings.set_Int32("Ex.Count", externalReferenceSetting.Count);

                for (int i=0; i<externalReferenceSetting.Count; ++i)
                {
                    uint id = externalReferenceSetting.get_Item(i).ID;
                    settings.set_UInt32($"Ex.ID.{i}", id);
                    
                    string n = externalReferenceSetting.get_Item(i).Name;
                    var spr = @"\";

                    string v = $"{externalReferenceSetting.get_Item(i).GroupName}{spr}{n}";
                    string k = $"Ex.Name.{i}";
                    settings.SetValue(k, v);
                }

                settings.set_Int32("Version", Version);
                settings.Write(file);
            }
        }

        /// <summary>
        /// LayerStateInfos を設定へ保存する。
        /// </summary>
        /// <param name="setting">設定</param>
        public bool Save(SettingsProvider setting)
        {
            if (setting == null)
                return false;

            // Earlier LS keys are removed first because the per-info Save writes flag keys only
            // when a flag is false. Without this step, flag keys from a previous save would be
            // read back as off.
            setting.RemoveStartsWith("LS.");

            int count = infos.Count;
            setting.SetValue("LS.Count", count);

            for (int index = 0; index < infos.Count; index++)
            {
                String infoKey = "LS.";
                infos[index].Save(infoKey + index, setting);
            }
            return true;
        }

        /// <summary>
        /// IEnumerater を取得する。
        /// </summary>
        /// <returns>IEnumeraterのオブジェクト</returns>
        public virtual IEnumerator GetEnumerator()
        {
            return infos.GetEnumerator();
        }
    }

}
