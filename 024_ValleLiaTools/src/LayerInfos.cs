/*
 * Holds a set of layer records keyed by name and moves them to and from SettingsProvider key/value
 * stores, streams and files. It also provides helpers that bring layers, purposes and parts
 * subsets from a newer catalog into an older one. Files and streams go through Read/Write, which
 * build a SettingsProvider and call Load/Save; those write a count key plus one key prefix per
 * layer, optionally namespaced by an item index. The Add*, *LayersConvert and
 * AddNewVersionLayers_* methods share the Infos dictionary and change the caller's
 * PurposeCreateItem and PartsSubSetCreateItem objects in place. Both Load overloads end by running
 * ConvertElSubsetName once a non-null settings object has been read.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ValleLia.Tools
{
    public class LayerInfos
    {
        /// <summary>
        /// Format number written under the "Version" key by Save(SettingsProvider) only; neither
        /// Load overload reads it back, and the indexed Save does not write it.
        /// </summary>
        public const int Version = 1;

        /// <summary>
        /// Layer records keyed by layer name; the convert helpers look keys up as a backslash
        /// followed by the name. The field is public and can be reassigned (Copy replaces it with a
        /// new dictionary); the Load, Read and Save methods tolerate null, but the Add* and
        /// *Convert methods index it directly.
        /// </summary>
        public Dictionary<string, LayerInfo> Infos;

        /// <summary>
        /// Starts with an empty dictionary so the Add and Convert methods can be called before any
        /// load.
        /// </summary>
        public LayerInfos()
        {
            Infos = new Dictionary<string, LayerInfo>();
        }

        /// <summary>
        /// Reads layers from a settings object: index 0 uses top-level keys and any other index
        /// uses keys prefixed "Item&lt;index&gt;.". Example: index 3 reads the count from
        /// "Item3.LayerCount" and layer 0 from the prefix "Item3.Layer0". Existing entries are
        /// discarded first, even when the call then returns false for a null setting. Returns true
        /// whenever setting is non-null, even if some layers fail to load.
        /// </summary>
        public bool Load(SettingsProvider setting, int index)
        {
            // Reset happens before the null check, so a call with a null setting leaves an empty
            // collection rather than the previous layers.
            if (Infos != null)
            {
                Infos.Clear();
            }
            else
            {
                Infos = new Dictionary<string, LayerInfo>();
            }

            if (setting == null)
            {
                return false;
            }

            // Starts at 0, so if GetValue does not set it the loop below reads no layers.
            int layerCount = 0;
            if (index == 0)
            {
                setting.GetValue("LayerCount", ref layerCount);
            }
            else
            {
                setting.GetValue("Item" + index + ".LayerCount", ref layerCount);
            }

            // Only indices 0..layerCount-1 are read; layer keys beyond the stored count are
            // ignored.
            for (int i = 0; i < layerCount; i++)
            {
                var info = new LayerInfo();
                bool ret;

                if (index == 0)
                {
                    ret = info.Load("Layer" + i, setting);
                }
                else
                {
                    ret = info.Load("Item" + index + ".Layer" + i, setting);
                }

                // A layer whose Load fails is skipped without shifting later indices. Entries are
                // keyed by KeyName, so a later layer with the same KeyName replaces an earlier one
                // and the next Save writes a smaller count.
                if (ret)
                {
                    Infos[info.KeyName] = info;
                }
            }

            // 電気の部品分類名変更
            ConvertElSubsetName();

            return true;
        }

        /// <summary>
        /// Same top-level key layout as Load(setting, 0), but entries are keyed by Name rather than
        /// KeyName, so the two overloads can build different dictionaries from the same data.
        /// </summary>
        public bool Load(SettingsProvider setting)
        {
            if (Infos != null)
            {
                Infos.Clear();
            }
            else
            {
                Infos = new Dictionary<string, LayerInfo>();
            }

            if (setting == null)
            {
                return false;
            }

            int layerCount = 0;
            setting.GetValue("LayerCount", ref layerCount);
            for (int i = 0; i < layerCount; i++)
            {
                var info = new LayerInfo();
                // A later layer with the same Name overwrites the earlier entry.
                if (info.Load("Layer" + i, setting))
                {
                    Infos[info.Name] = info;
                }
            }

            // 電気の部品分類名変更
            ConvertElSubsetName();

            return true;
        }

        /// <summary>
        /// Opens an existing file read-only and hands it to Read(stream), which parses top-level
        /// keys. Any exception, including a missing file, is caught and gives false; otherwise the
        /// result is Read's return value.
        /// </summary>
        public bool Load(string filename)
        {
            bool ret = false;
            try
            {
                var stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                ret = Read(stream);
                stream.Close();
            }
            catch (Exception)
            {
            }

            // Keeps this instance reachable until after the read; it has no effect on the returned
            // value.
            GC.KeepAlive(this);

            return ret;
        }

        /// <summary>
        /// Writes the layers under top-level keys for index 0 or under "Item&lt;index&gt;." keys
        /// otherwise. Layers are numbered 0..Count-1 in dictionary enumeration order, not by any
        /// stored position. An empty or null Infos still writes a count of 0, so a later Load finds
        /// no layers. The Version key is not written here.
        /// </summary>
        public bool Save(SettingsProvider setting, int index)
        {
            if (setting == null)
            {
                return false;
            }

            if (Infos != null && Infos.Count > 0)
            {
                int Count = Infos.Count;
                if (index == 0)
                {
                    setting.SetValue("LayerCount", Count);
                }
                else
                {
                    setting.SetValue("Item" + index + ".LayerCount", Count);
                }

                // Sequential counter, so the written prefixes Layer0..Layer(Count-1) match exactly
                // the range Load iterates.
                int layerIndex = 0;
                foreach (LayerInfo info in Infos.Values)
                {
                    if (index == 0)
                    {
                        info.Save("Layer" + layerIndex, setting);
                    }
                    else
                    {
                        info.Save("Item" + index + ".Layer" + layerIndex, setting);
                    }

                    layerIndex++;
                }
            }
            else
            {
                // Writing an explicit 0 replaces any count already in the settings object, so old
                // layer keys there are no longer counted.
                if (index == 0)
                {
                    setting.SetValue("LayerCount", 0);
                }
                else
                {
                    setting.SetValue("Item" + index + ".LayerCount", 0);
                }
            }
            GC.KeepAlive(this);

            return true;
        }

        /// <summary>
        /// Top-level variant that also stamps the Version key before the layers; otherwise it
        /// writes the same LayerCount and Layer&lt;i&gt; keys as Save(setting, 0).
        /// </summary>
        public bool Save(SettingsProvider setting)
        {
            if (setting == null)
            {
                return false;
            }

            setting.SetValue("Version", Version);

            if (Infos != null && Infos.Count > 0)
            {
                int Count = Infos.Count;
                setting.SetValue("LayerCount", Count);
                int layerIndex = 0;
                foreach (LayerInfo info in Infos.Values)
                {
                    info.Save("Layer" + layerIndex, setting);
                    layerIndex++;
                }
            }
            else
            {
                setting.SetValue("LayerCount", 0);
            }
            GC.KeepAlive(this);

            return true;
        }

        /// <summary>
        /// FileMode.Create replaces any existing contents. Exceptions are caught and reported as
        /// false; otherwise the result is Write's return value.
        /// </summary>
        public bool Save(string filename)
        {
            bool ret = false;
            try
            {
                var stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
                ret = Write(stream);
                stream.Close();
            }
            catch (Exception)
            {
            }

            GC.KeepAlive(this);

            return ret;
        }

        /// <summary>
        /// Parses the stream into a fresh SettingsProvider and then loads the layers for the given
        /// item index. Infos is emptied before parsing, so if setting.Read throws, the collection
        /// stays empty and the method returns false. Load's own return value is not consulted:
        /// reaching the end of the try block is what makes the result true.
        /// </summary>
        public bool Read(Stream stream, int index)
        {
            if (Infos != null)
            {
                Infos.Clear();
            }
            else
            {
                Infos = new Dictionary<string, LayerInfo>();
            }

            bool ret = false;
            // 設定保存用クラスのロード
            var setting = new SettingsProvider();
            try
            {
                setting.Read(stream);
                Load(setting, index);
                ret = true;
            }
            catch (Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// Reads the top-level layout, the same keys Save(setting, 0) writes.
        /// </summary>
        public bool Read(Stream stream)
        {
            return Read(stream, 0);
        }

        /// <summary>
        /// Builds the settings content in memory through Save and only then serializes it to the
        /// stream, so a throw from Save happens before anything reaches the stream. Exceptions are
        /// caught and give false.
        /// </summary>
        public bool Write(Stream stream, int index)
        {
            bool ret = false;
            try
            {
                var setting = new SettingsProvider();

                Save(setting, index);
                setting.Write(stream);
                ret = true;
            }
            catch (Exception)
            {
            }

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Writes the top-level layout, which Read(stream) reads back.
        /// </summary>
        public bool Write(Stream stream)
        {
            return Write(stream, 0);
        }

        /// <summary>
        /// Replaces Infos with a fresh dictionary holding a new LayerInfo per source entry, filled
        /// by LayerInfo.Copy and stored under the source's key. A null or empty source leaves this
        /// collection empty. The old dictionary object is dropped rather than cleared, so other
        /// references to it keep their contents.
        /// </summary>
        public void Copy(LayerInfos source)
        {
            // 一旦消去
            Infos = new Dictionary<string, LayerInfo>();

            if (source != null)
            {
                if (source.Infos != null && source.Infos.Count > 0)
                {
                    foreach (var key in source.Infos.Keys)
                    {
                        var info = source.Infos[key];
                        // Each entry is a new LayerInfo instance, so assigning its properties
                        // later does not affect source's objects.
                        var info2 = new LayerInfo();
                        info2.Copy(info);

                        Infos[key] = info2;
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds each listed layer that this collection lacks but source has, copying it and then
        /// importing its purpose and parts subset from the newer catalogs into the older ones.
        /// checkOrder is false, so new purposes and subsets are appended to the end of the old
        /// order lists. Layers already present are left untouched and no suffixed copy is made.
        /// </summary>
        public void Add2015Layers(LayerInfos source,
                                   PurposeCreateItem purInfos2013,
                                   PurposeCreateItem purInfos2015,
                                   PartsSubSetCreateItem subInfos2013,
                                   PartsSubSetCreateItem subInfos2015)
        {
            // Fixed layer keys, each starting with a backslash to match the key form used in
            // Infos.
            List<string> names = new List<string>();
            names.Add(@"\施工区分");
            names.Add(@"\換気(往)");
            names.Add(@"\換気(還)");
            names.Add(@"\電灯(ケーブルラック)");
            names.Add(@"\電話・情報(ケーブルラック)");
            names.Add(@"\幹線(ケーブルダクト)");
            names.Add(@"\受変電(ケーブルダクト)");
            names.Add(@"\電力引込(ケーブルダクト)");
            names.Add(@"\動力(ケーブルダクト)");
            names.Add(@"\電灯(レースウェイ)");
            names.Add(@"\幹線(バスダクト)");
            names.Add(@"\動力(バスダクト)");
            names.Add(@"\電灯(電線管)");
            names.Add(@"\幹線(電線管)");
            names.Add(@"\コンセント(配線)");
            names.Add(@"\幹線(配線)");
            names.Add(@"\自動火災報知(配線)");
            names.Add(@"\受変電(配線)");
            names.Add(@"\電灯(配線)");
            names.Add(@"\電力引込(配線)");
            names.Add(@"\電話・情報(配線)");
            names.Add(@"\動力(配線)");
            names.Add(@"\非常照明・誘導灯(配線)");
            names.Add(@"\コンセント");
            names.Add(@"\幹線");
            names.Add(@"\自動火災報知");
            names.Add(@"\受変電");
            names.Add(@"\電灯");
            names.Add(@"\電力引込");
            names.Add(@"\電話・情報");
            names.Add(@"\動力");
            names.Add(@"\非常照明・誘導灯");

            foreach (var name in names)
            {
                // Existing keys are never overwritten, and the source check keeps the indexer
                // below from throwing KeyNotFoundException.
                if (!Infos.ContainsKey(name) && source.Infos.ContainsKey(name))
                {
                    var info1 = source.Infos[name];
                    var info2 = new LayerInfo();
                    info2.Copy(info1);

                    Infos[name] = info2;

                    // 用途・部品分類の追加
                    AddNewVersionLayers_AddPartsSubSetAndPurpose(info2, purInfos2013, purInfos2015, subInfos2013, subInfos2015, false, false);
                }
            }
        }

        // 2015から2015SP3への変換で用途などを追加してはいけない
        public void Add2015Layers(string subSetName0, string subSetName1)
        {
            // Renames parts subset names across all layers by exact match: the first literal
            // becomes subSetName0 and the second becomes subSetName1, each only when the
            // replacement is non-empty. Only a property of a value changes, not a key, so
            // enumerating Keys meanwhile is allowed. If subSetName0 equals the second literal, a
            // layer renamed by the first check is renamed again by the second.
            foreach (var name in Infos.Keys)
            {
                if (Infos[name].PartsSubSetName == "配線" && !string.IsNullOrEmpty(subSetName0))
                {
                    Infos[name].PartsSubSetName = subSetName0;
                }

                if (Infos[name].PartsSubSetName == "器具" && !string.IsNullOrEmpty(subSetName1))
                {
                    Infos[name].PartsSubSetName = subSetName1;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// For each listed layer, copies it from source even when a layer with that key already
        /// exists here. In that case the copy goes under the first free key of the form key(2),
        /// key(3) and so on up to key(999), and its Name gets the same suffix. Example: if "\X" and
        /// "\X(2)" exist, i=2 is taken and i=3 is free, so the copy is stored as "\X(3)". If every
        /// suffix is taken, the layer is skipped. Purposes and subsets are imported without order
        /// placement.
        /// </summary>
        public void Add2016Layers(LayerInfos source,
                                   PurposeCreateItem purInfos2015,
                                   PurposeCreateItem purInfos2016,
                                   PartsSubSetCreateItem subInfos2015,
                                   PartsSubSetCreateItem subInfos2016)
        {
            List<string> names = new List<string>();
            names.Add(@"\冷媒(液)");
            names.Add(@"\冷媒(ガス)");

            foreach (var name in names)
            {
                // newName starts as the plain key and holds the last tried suffix after the loop.
                var newName = name;
                int index = 0;

                var chars = ""; // 括弧

                if (Infos.ContainsKey(name))
                {
                    // Maxで1000
                    for (int i = 2; i < 1000; i++)
                    {
                        newName = name + "(" + i + ")";
                        if (!Infos.ContainsKey(newName))
                        {
                            // 名前が一致してない
                            index = i;
                            chars = "(" + index + ")";

                            break;
                        }
                    }

                    // chars stays empty only when the key existed and all suffixes 2..999 were
                    // taken; continue then skips the layer, so the existing entry is not
                    // overwritten.
                    if (string.IsNullOrEmpty(chars))
                    {
                        continue;
                    }
                }

                // The suffix is worked out before this check, but nothing is added unless source
                // actually has the plain key.
                if (source.Infos.ContainsKey(name))
                {
                    var info1 = source.Infos[name];
                    var info2 = new LayerInfo();
                    info2.Copy(info1);

                    // Name is suffixed only for renamed copies; a layer added under its own key
                    // keeps the source Name.
                    if (!string.IsNullOrEmpty(chars))
                    {
                        info2.Name = info2.Name + chars;
                    }

                    Infos[newName] = info2;

                    // 用途・部品分類の追加
                    AddNewVersionLayers_AddPartsSubSetAndPurpose(info2, purInfos2015, purInfos2016, subInfos2015, subInfos2016, true, false);
                }
            }
        }

        /// <summary>
        /// Same suffixing procedure as Add2016Layers over a different list of layer keys, importing
        /// purposes and subsets without order placement.
        /// </summary>
        public void Add2017Layers(LayerInfos source,
                                   PurposeCreateItem purInfos2016,
                                   PurposeCreateItem purInfos2017,
                                   PartsSubSetCreateItem subInfos2016,
                                   PartsSubSetCreateItem subInfos2017)
        {
            List<string> names = new List<string>();
            names.Add(@"\梁貫通可能領域");
            names.Add(@"\電力引込(電線管)");
            names.Add(@"\配管化粧カバー");
            names.Add(@"\冷媒管ラック");
            names.Add(@"\電気(盤･受変電設備)");

            foreach (var name in names)
            {
                var newName = name;
                int index = 0;

                var chars = ""; // 括弧

                if (Infos.ContainsKey(name))
                {
                    // Maxで1000
                    for (int i = 2; i < 1000; i++)
                    {
                        newName = name + "(" + i + ")";
                        if (!Infos.ContainsKey(newName))
                        {
                            // 名前が一致してない
                            index = i;
                            chars = "(" + index + ")";

                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(chars))
                    {
                        continue;
                    }
                }

                if (source.Infos.ContainsKey(name))
                {
                    var info1 = source.Infos[name];
                    var info2 = new LayerInfo();
                    info2.Copy(info1);

                    if (!string.IsNullOrEmpty(chars))
                    {
                        info2.Name = info2.Name + chars;
                    }

                    Infos[newName] = info2;

                    // 用途・部品分類の追加
                    AddNewVersionLayers_AddPartsSubSetAndPurpose(info2, purInfos2016, purInfos2017, subInfos2016, subInfos2017, true, false);
                }
            }
        }

        /// <summary>
        /// Same suffixing procedure as Add2016Layers over another fixed list, again appending
        /// imported purposes and subsets to the end of the old order lists.
        /// </summary>
        public void Add2018Layers(LayerInfos source,
                                   PurposeCreateItem purInfos2017,
                                   PurposeCreateItem purInfos2018,
                                   PartsSubSetCreateItem subInfos2017,
                                   PartsSubSetCreateItem subInfos2018)
        {
            List<string> names = new List<string>();
            names.Add(@"\部屋");
            names.Add(@"\バイパス");
            names.Add(@"\水位制御機器");
            names.Add(@"\軽量鉄骨(壁)");
            names.Add(@"\軽量鉄骨(天井)");

            foreach (var name in names)
            {
                var newName = name;
                int index = 0;

                var chars = ""; // 括弧

                if (Infos.ContainsKey(name))
                {
                    // Maxで1000
                    for (int i = 2; i < 1000; i++)
                    {
                        newName = name + "(" + i + ")";
                        if (!Infos.ContainsKey(newName))
                        {
                            // 名前が一致してない
                            index = i;
                            chars = "(" + index + ")";

                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(chars))
                    {
                        continue;
                    }
                }

                if (source.Infos.ContainsKey(name))
                {
                    var info1 = source.Infos[name];
                    var info2 = new LayerInfo();
                    info2.Copy(info1);

                    if (!string.IsNullOrEmpty(chars))
                    {
                        info2.Name = info2.Name + chars;
                    }

                    Infos[newName] = info2;

                    // 用途・部品分類の追加
                    AddNewVersionLayers_AddPartsSubSetAndPurpose(info2, purInfos2017, purInfos2018, subInfos2017, subInfos2018, true, false);
                }
            }
        }

        /// <summary>
        /// Same suffixing procedure as Add2016Layers for a single layer key, but checkOrder is
        /// true. Each imported purpose and subset is inserted right after its predecessor from the
        /// new catalog's order when that predecessor exists in the old order.
        /// </summary>
        public void Add2020Layers(LayerInfos source,
                                   PurposeCreateItem purInfos2018,
                                   PurposeCreateItem purInfos2020,
                                   PartsSubSetCreateItem subInfos2018,
                                   PartsSubSetCreateItem subInfos2020)
        {
            List<string> names = new List<string>();
            names.Add(@"\幹線(ケーブル)");

            foreach (var name in names)
            {
                var newName = name;
                int index = 0;

                var chars = ""; // 括弧

                if (Infos.ContainsKey(name))
                {
                    // Maxで1000
                    for (int i = 2; i < 1000; i++)
                    {
                        newName = name + "(" + i + ")";
                        if (!Infos.ContainsKey(newName))
                        {
                            // 名前が一致してない
                            index = i;
                            chars = "(" + index + ")";

                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(chars))
                    {
                        continue;
                    }
                }

                if (source.Infos.ContainsKey(name))
                {
                    var info1 = source.Infos[name];
                    var info2 = new LayerInfo();
                    info2.Copy(info1);

                    if (!string.IsNullOrEmpty(chars))
                    {
                        info2.Name = info2.Name + chars;
                    }

                    Infos[newName] = info2;

                    // 用途・部品分類の追加
                    AddNewVersionLayers_AddPartsSubSetAndPurpose(info2, purInfos2018, purInfos2020, subInfos2018, subInfos2020, true, true);
                }
            }
        }

        /// <summary>
        /// Adds the listed layers with the same key(2)..key(999) suffixing as Add2016Layers, but
        /// copies only the layer records; the purpose and subset catalogs passed in are not
        /// touched.
        /// </summary>
        public void Add2020SP1Layers(LayerInfos source,
                                  PurposeCreateItem purInfos2020,
                                  PurposeCreateItem purInfos2020SP1,
                                  PartsSubSetCreateItem subInfos2020,
                                  PartsSubSetCreateItem subInfos2020SP1)
        {
            List<string> names = new List<string>();
            names.Add(@"\支持鋼材");
            names.Add(@"\アンカーボルト");

            foreach (var name in names)
            {
                var newName = name;
                int index = 0;

                var chars = ""; // 括弧

                if (Infos.ContainsKey(name))
                {
                    // Maxで1000
                    for (int i = 2; i < 1000; i++)
                    {
                        newName = name + "(" + i + ")";
                        if (!Infos.ContainsKey(newName))
                        {
                            // 名前が一致してない
                            index = i;
                            chars = "(" + index + ")";

                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(chars))
                    {
                        continue;
                    }
                }

                if (source.Infos.ContainsKey(name))
                {
                    var info1 = source.Infos[name];
                    var info2 = new LayerInfo();
                    info2.Copy(info1);

                    if (!string.IsNullOrEmpty(chars))
                    {
                        info2.Name = info2.Name + chars;
                    }

                    Infos[newName] = info2;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds each listed layer only when it is missing here and present in source. Existing
        /// layers are kept, no suffixed copies are made, and the purpose and subset catalogs are
        /// not touched.
        /// </summary>
        public void Add2021Layers(LayerInfos source,
                                   PurposeCreateItem purInfos2020,
                                   PurposeCreateItem purInfos2021,
                                   PartsSubSetCreateItem subInfos2020,
                                   PartsSubSetCreateItem subInfos2021)
        {
            List<string> names = new List<string>();
            names.Add(@"\部分図");
            names.Add(@"\防火区画（面積）");
            names.Add(@"\防火区画（114条）");
            names.Add(@"\防火区画（竪穴）");
            names.Add(@"\防火区画（延焼エリア）");
            names.Add(@"\防火区画（異種用途）");
            names.Add(@"\防火区画（その他）");
            names.Add(@"\防火区画貫通");
            names.Add(@"\干渉位置");
            names.Add(@"\干渉位置(離隔距離)");

            foreach (var name in names)
            {
                if (!Infos.ContainsKey(name) && source.Infos.ContainsKey(name))
                {
                    var info1 = source.Infos[name];
                    var info2 = new LayerInfo();
                    info2.Copy(info1);

                    Infos[name] = info2;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same add-if-missing rule as Add2021Layers for a different fixed list, also leaving the
        /// catalogs untouched.
        /// </summary>
        public void Add2022Layers(LayerInfos source,
                                  PurposeCreateItem purInfos2021,
                                  PurposeCreateItem purInfos2022,
                                  PartsSubSetCreateItem subInfos2021,
                                  PartsSubSetCreateItem subInfos2022)
        {
            List<string> names = new List<string>();
            names.Add(@"\図面マーカー(ピン)");
            names.Add(@"\図面マーカー(雲)");
            names.Add(@"\図面マーカー(文字)");
            names.Add(@"\図面マーカー(矢印)");
            names.Add(@"\梁貫通断面図");
            names.Add(@"\メンテナンススペース");

            foreach (var name in names)
            {
                if (!Infos.ContainsKey(name) && source.Infos.ContainsKey(name))
                {
                    var info1 = source.Infos[name];
                    var info2 = new LayerInfo();
                    info2.Copy(info1);

                    Infos[name] = info2;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Data-driven form of the add-if-missing rule: each caller-supplied name gets a leading
        /// backslash to form the key, so "Foo" is looked up as "\Foo". Only layers whose Category
        /// is Facility have their purpose and subset imported. The NotAddSamename variant is used,
        /// so an existing catalog entry of the same name is reused instead of duplicated.
        /// </summary>
        public void AddLayersConvert(LayerInfos source,
                                  PurposeCreateItem purInfosOld,
                                  PurposeCreateItem purInfosNew,
                                  PartsSubSetCreateItem subInfosOld,
                                  PartsSubSetCreateItem subInfosNew,
                                  List<string> addLayerNames)
        {
            foreach (var name in addLayerNames)
            {
                var name2 = @"\" + name;

                // なければ、追加
                if (!Infos.ContainsKey(name2) && source.Infos.ContainsKey(name2))
                {
                    var info1 = source.Infos[name2];
                    var info2 = new LayerInfo();
                    info2.Copy(info1);

                    Infos[name2] = info2;

                    // 用途・部品分類の追加
                    if (info2.Category == LayerInfo.LayerCategory.Facility)
                    {
                        AddNewVersionLayers_AddPartsSubSetAndPurpose_NotAddSamename(info2, purInfosOld, purInfosNew, subInfosOld, subInfosNew, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Performs the same steps as AddLayersConvert: adds each backslash-prefixed name that is
        /// missing here but present in source, and imports purpose and subset for Facility layers
        /// without creating suffixed names. Existing layers are neither renamed nor replaced.
        /// </summary>
        public void RenameLayersConvert(LayerInfos source,
                          PurposeCreateItem purInfosOld,
                          PurposeCreateItem purInfosNew,
                          PartsSubSetCreateItem subInfosOld,
                          PartsSubSetCreateItem subInfosNew,
                          List<string> addLayerNames)
        {
            foreach (var name in addLayerNames)
            {
                var name2 = @"\" + name;

                // なければ、追加
                if (!Infos.ContainsKey(name2) && source.Infos.ContainsKey(name2))
                {
                    var info1 = source.Infos[name2];
                    var info2 = new LayerInfo();
                    info2.Copy(info1);

                    Infos[name2] = info2;

                    // 用途・部品分類の追加
                    if (info2.Category == LayerInfo.LayerCategory.Facility)
                    {
                        AddNewVersionLayers_AddPartsSubSetAndPurpose_NotAddSamename(info2, purInfosOld, purInfosNew, subInfosOld, subInfosNew, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the add variants, replaces any existing layer of the same key with a fresh copy
        /// from source. For Facility layers it also overwrites the matching purpose and subset
        /// entries in the old catalogs with clones from the new ones. Names missing from source
        /// leave this collection unchanged.
        /// </summary>
        public void UpdateLayersConvert(LayerInfos source, 
                                  PurposeCreateItem purInfosOld,
                                  PurposeCreateItem purInfosNew,
                                  PartsSubSetCreateItem subInfosOld,
                                  PartsSubSetCreateItem subInfosNew,
                                  List<string> addLayerNames)
        {
            foreach (var name in addLayerNames)
            {
                var name2 = @"\" + name;

                if (source.Infos.ContainsKey(name2))
                {
                    var info1 = source.Infos[name2];
                    var info2 = new LayerInfo();
                    info2.Copy(info1);
                    // 上書き
                    Infos[name2] = info2;

                    // 用途・部品分類を更新
                    if (info2.Category == LayerInfo.LayerCategory.Facility)
                    {
                        AddNewVersionLayers_UpdatePartsSubSetAndPurpose(info2, purInfosOld, purInfosNew, subInfosOld, subInfosNew);
                    }
                }
            }
        }

        /// <summary>
        /// Same procedure as Add2020Layers for a separate list: an existing key gets a
        /// key(i)-suffixed copy, and purposes and subsets are imported with order placement.
        /// </summary>
        public void Add2020LayersForCheckedLayerCopy(LayerInfos source,
                                   PurposeCreateItem purInfos2018,
                                   PurposeCreateItem purInfos2020,
                                   PartsSubSetCreateItem subInfos2018,
                                   PartsSubSetCreateItem subInfos2020)
        {
            List<string> names = new List<string>();
            names.Add(@"\機械基礎");
            names.Add(@"\盤の管理範囲");

            foreach (var name in names)
            {
                var newName = name;
                var chars = ""; // 括弧

                if (Infos.ContainsKey(name))
                {
                    // Maxで1000
                    for (int i = 2; i < 1000; i++)
                    {
                        newName = name + "(" + i + ")";
                        if (!Infos.ContainsKey(newName))
                        {
                            // 名前が一致してない
                            chars = "(" + i + ")";

                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(chars))
                    {
                        continue;
                    }
                }

                if (source.Infos.ContainsKey(name))
                {
                    var info1 = source.Infos[name];
                    var info2 = new LayerInfo();
                    info2.Copy(info1);

                    if (!string.IsNullOrEmpty(chars))
                    {
                        info2.Name = info2.Name + chars;
                    }

                    Infos[newName] = info2;

                    // 用途・部品分類の追加
                    AddNewVersionLayers_AddPartsSubSetAndPurpose(info2, purInfos2018, purInfos2020, subInfos2018, subInfos2020, true, true);
                }
            }
        }

        /// <summary>
        /// Copies the layer's purpose from the new catalog into the old one and points the layer at
        /// it. If the old catalog already has that name, the clone is registered under the first
        /// free name(i), for i from 2, so an existing purpose is never replaced. The purpose's
        /// subset is then carried over the same way. Both the purpose clone and the layer take the
        /// subset's final name. If the purpose is not in the new catalog, nothing changes.
        /// </summary>
        public void AddNewVersionLayers_AddPartsSubSetAndPurpose(LayerInfo info,
                                   PurposeCreateItem purInfosOld,
                                   PurposeCreateItem purInfosNew,
                                   PartsSubSetCreateItem subInfosOld,
                                   PartsSubSetCreateItem subInfosNew,
                                   bool checkPartsID,
                                   bool checkOrder)
        {
            var name = info.PurposeName;

            // 存在チェック
            if (purInfosNew.PurposeInfos.Infos.ContainsKey(name))
            {
                int order2;
                int mm;

                var purInfo = purInfosNew.PurposeInfos.Infos[name].Clone();
                // 前の同名を見つけて、名前を付ける
                var newName = name;

                if (purInfosOld.PurposeInfos.Infos.ContainsKey(name))
                {
                    // Maxで1000
                    for (int i = 2; i < 1000; i++)
                    {
                        // Example: with "P" and "P(2)" in the old catalog, i=2 collides and i=3 is
                        // free, so the clone becomes "P(3)".
                        newName = name + "(" + i + ")";
                        if (!purInfosOld.PurposeInfos.Infos.ContainsKey(newName))
                        {
                            // 名前が一致してない
                            break;
                        }
                    }
                }

                purInfo.Name = newName;
                purInfosOld.PurposeInfos.Infos.Add(newName, purInfo);

                // Finds the purpose just before this one in the new order and inserts right after
                // that entry in the old order. Example: with new order [A, B, C], name C and B at
                // position 4 in the old order, the new name goes to position 5. It is appended
                // instead when checkOrder is false, when the name is first or absent in the new
                // order (IndexOf -1 gives -2), or when the predecessor is missing from the old
                // order.
                int order = purInfosNew.PurposeOrder.IndexOf(name);
                if (checkOrder && order - 1 >= 0)
                {
                    var name2 = purInfosNew.PurposeOrder[order - 1];
                    order2 = purInfosOld.PurposeOrder.IndexOf(name2);
                    if (order2 >= 0)
                    {
                        purInfosOld.PurposeOrder.Insert(order2 + 1, newName);
                    }
                    else
                    {
                        purInfosOld.PurposeOrder.Add(newName);
                    }
                }
                else
                {
                    purInfosOld.PurposeOrder.Add(newName);
                }

                // The layer follows the possibly suffixed name, so it refers to the clone just
                // added rather than to an older entry with the original name.
                info.PurposeName = newName;

                // サブセットも引き継がないと、開いたときに空白になるので
                if (subInfosNew.PartsSubSetInfos.Infos.ContainsKey(purInfo.SubSetName))
                {
                    // 前の同名を見つけて、名前を付ける
                    var newSubName = purInfo.SubSetName;
                    // Subset names are suffixed with the same first-free name(i) search, run
                    // against the old subset catalog.
                    if (subInfosOld.PartsSubSetInfos.Infos.ContainsKey(purInfo.SubSetName))
                    {
                        // Maxで1000
                        for (int i = 2; i < 1000; i++)
                        {
                            newSubName = purInfo.SubSetName + "(" + i + ")";
                            if (!subInfosOld.PartsSubSetInfos.Infos.ContainsKey(newSubName))
                            {
                                // 名前が一致してない
                                break;
                            }
                        }
                    }

                    // The clone is looked up under the original subset name in the new catalog and
                    // registered under the possibly suffixed one.
                    var partsSubSet = subInfosNew.PartsSubSetInfos.Infos[purInfo.SubSetName].Clone();
                    partsSubSet.Name = newSubName;
                    subInfosOld.PartsSubSetInfos.Infos.Add(newSubName, partsSubSet);

                    // Same predecessor-based placement as the purpose order, governed by the same
                    // checkOrder flag.
                    int order4 = subInfosNew.PartsSubSetOrder.IndexOf(purInfo.SubSetName);
                    if (checkOrder && order4 - 1 >= 0)
                    {
                        var order3 = subInfosNew.PartsSubSetOrder[order4 - 1];
                        mm = subInfosOld.PartsSubSetOrder.IndexOf(order3);
                        if (mm >= 0)
                        {
                            subInfosOld.PartsSubSetOrder.Insert(mm + 1, newSubName);
                        }
                        else
                        {
                            subInfosOld.PartsSubSetOrder.Add(newSubName);
                        }
                    }
                    else
                    {
                        subInfosOld.PartsSubSetOrder.Add(newSubName);
                    }

                    // Reached only when the subset exists in the new catalog; otherwise the
                    // purpose clone keeps its original subset name and the layer's subset name is
                    // not touched.
                    purInfo.SubSetName = newSubName;
                    info.PartsSubSetName = newSubName;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Variant that never creates suffixed names: the purpose is added to the old catalog only
        /// if its name is absent there, and the subset only if its name is absent there. Each is
        /// placed in order as in AddNewVersionLayers_AddPartsSubSetAndPurpose. The layer's own
        /// purpose and subset names are left unchanged, because any entry added here uses exactly
        /// those names.
        /// </summary>
        public void AddNewVersionLayers_AddPartsSubSetAndPurpose_NotAddSamename(LayerInfo info,
                                   PurposeCreateItem purInfosOld,
                                   PurposeCreateItem purInfosNew,
                                   PartsSubSetCreateItem subInfosOld,
                                   PartsSubSetCreateItem subInfosNew,
                                   bool checkPartsID,
                                   bool checkOrder)
        {
            string name = info.PurposeName;
            // 存在チェック
            if (purInfosNew.PurposeInfos.Infos.ContainsKey(name))
            {
                var purInfo = purInfosNew.PurposeInfos.Infos[name].Clone();
                int order, order2, order3;

                if (!purInfosOld.PurposeInfos.Infos.ContainsKey(name))
                {
                    // 古い方になければ、追加する 
                    purInfosOld.PurposeInfos.Infos.Add(name, purInfo);

                    order = purInfosNew.PurposeOrder.IndexOf(name);
                    if (checkOrder && order - 1 >= 0)
                    {
                        var name2 = purInfosNew.PurposeOrder[order - 1];
                        order2 = purInfosOld.PurposeOrder.IndexOf(name2);
                        if (order2 >= 0)
                        {
                            purInfosOld.PurposeOrder.Insert(order2 + 1, name);
                        }
                        else
                        {
                            purInfosOld.PurposeOrder.Add(name);
                        }
                    }
                    else
                    {
                        purInfosOld.PurposeOrder.Add(name);
                    }
                }

                // サブセットも引き継がないと、開いたときに空白になるので
                string subName = purInfo.SubSetName;
                // The subset name comes from the new catalog's purpose even when the old catalog
                // kept its own purpose of that name, so the subset checked here may differ from
                // the one the old purpose names.
                if (subInfosNew.PartsSubSetInfos.Infos.ContainsKey(subName) && !subInfosOld.PartsSubSetInfos.Infos.ContainsKey(subName))
                {
                    var partsSubSet = subInfosNew.PartsSubSetInfos.Infos[subName].Clone();

                    subInfosOld.PartsSubSetInfos.Infos.Add(subName, partsSubSet);

                    int order4 = subInfosNew.PartsSubSetOrder.IndexOf(subName);
                    if (checkOrder && order4 - 1 >= 0)
                    {
                        var order5 = subInfosNew.PartsSubSetOrder[order4 - 1];
                        order3 = subInfosOld.PartsSubSetOrder.IndexOf(order5);
                        if (order3 >= 0)
                        {
                            subInfosOld.PartsSubSetOrder.Insert(order3 + 1, subName);
                        }
                        else
                        {
                            subInfosOld.PartsSubSetOrder.Add(subName);
                        }
                    }
                    else
                    {
                        subInfosOld.PartsSubSetOrder.Add(subName);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Overwriting variant used by UpdateLayersConvert. A purpose or subset with the same name
        /// in the old catalog is replaced by a clone from the new catalog and keeps its existing
        /// position in the order list. A missing one is added and placed after its predecessor from
        /// the new order. There is no checkOrder flag, so placement is always attempted. The
        /// layer's names are not changed.
        /// </summary>
        public void AddNewVersionLayers_UpdatePartsSubSetAndPurpose(LayerInfo info,
                           PurposeCreateItem purInfosOld,
                           PurposeCreateItem purInfosNew,
                           PartsSubSetCreateItem subInfosOld,
                           PartsSubSetCreateItem subInfosNew)
        {
            string name = info.PurposeName;

            // 存在チェック
            if (purInfosNew.PurposeInfos.Infos.ContainsKey(name))
            {
                var purInfo = purInfosNew.PurposeInfos.Infos[name].Clone();
                int order, order2;

                if (!purInfosOld.PurposeInfos.Infos.ContainsKey(name))
                {
                    // 古い方になければ、追加する 
                    purInfosOld.PurposeInfos.Infos.Add(name, purInfo);

                    order = purInfosNew.PurposeOrder.IndexOf(name);
                    if (order - 1 >= 0)
                    {
                        var name2 = purInfosNew.PurposeOrder[order - 1];
                        order2 = purInfosOld.PurposeOrder.IndexOf(name2);
                        if (order2 >= 0)
                        {
                            purInfosOld.PurposeOrder.Insert(order2 + 1, name);
                        }
                        else
                        {
                            purInfosOld.PurposeOrder.Add(name);
                        }
                    }
                    else
                    {
                        purInfosOld.PurposeOrder.Add(name);
                    }
                }
                else
                {
                    // Replacing through the indexer leaves PurposeOrder untouched, so the entry
                    // keeps its position.
                    purInfosOld.PurposeInfos.Infos[name] = purInfo;
                }

                // サブセットも引き継がないと、開いたときに空白になるので
                string subName = purInfo.SubSetName;
                if (subInfosNew.PartsSubSetInfos.Infos.ContainsKey(subName))
                {
                    var partsSubSet = subInfosNew.PartsSubSetInfos.Infos[subName].Clone();
                    if (!subInfosOld.PartsSubSetInfos.Infos.ContainsKey(subName))
                    {
                        subInfosOld.PartsSubSetInfos.Infos.Add(subName, partsSubSet);

                        // IndexOf returns -1 when the subset is not in the new order, which gives
                        // -2 here and falls through to append.
                        int order3 = subInfosNew.PartsSubSetOrder.IndexOf(subName) - 1;
                        if (order3 >= 0)
                        {
                            var order4 = subInfosNew.PartsSubSetOrder[order3];
                            order2 = subInfosOld.PartsSubSetOrder.IndexOf(order4);
                            if (order2 >= 0)
                            {
                                subInfosOld.PartsSubSetOrder.Insert(order2 + 1, subName);
                            }
                            else
                            {
                                subInfosOld.PartsSubSetOrder.Add(subName);
                            }
                        }
                        else
                        {
                            subInfosOld.PartsSubSetOrder.Add(subName);
                        }
                    }
                    else
                    {
                        // As with the purpose, an existing subset is replaced in place and its
                        // order position is kept.
                        subInfosOld.PartsSubSetInfos.Infos[subName] = partsSubSet;
                    }
                }
            }

            GC.KeepAlive(this);
        }

        // Debug用
        public void DebugSubSetConvertPlusToWideChar()
        {
            // Replaces each " + " sequence with a full-width plus in every layer's subset name;
            // keys and other fields are unchanged.
            foreach (var key in Infos.Keys)
            {
                var info = Infos[key];
                info.PartsSubSetName = info.PartsSubSetName.Replace(" + ", "＋");
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies one non-search colour setting to every layer, overwriting the per-layer values.
        /// </summary>
        public void ConvertNonSearchColor2016(bool isUseNonSearchColor, Int16 nonSearchColor)
        {
            foreach (var key in Infos.Keys)
            {
                var info = Infos[key];
                info.UseNotSearchColor = isUseNonSearchColor;
                info.NotSearchColor = nonSearchColor;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Renames parts subsets in the 電気 division in two steps, but only when at least one such
        /// layer still uses the first literal. In that case, for each layer of that division, the
        /// second literal becomes the third and the first becomes the second. The else-if means
        /// each layer is renamed at most once, so a layer moved to the second name is not pushed on
        /// to the third. After a run no 電気 layer keeps the first literal, so the trigger fails and
        /// a repeat call, as each Load makes, changes nothing.
        /// </summary>
        public void ConvertElSubsetName()
        {
            LayerInfo layerinfo = null;
            // The first pass only detects the trigger, and the break stops at the first match.
            foreach (var item in Infos.Values)
            {
                if (item.Division == "電気" && item.PartsSubSetName == "电缆槽")
                {
                    layerinfo = item;
                    break;
                }
            }

            if (layerinfo != null)
            {
                // The second pass covers every layer of that division, not just the one that
                // triggered it.
                foreach (var item in Infos.Values)
                {
                    if (item.Division != "電気")
                    {
                        continue;
                    }

                    if (item.PartsSubSetName == "电缆桥架")
                    {
                        item.PartsSubSetName = "电缆梯架";
                    }
                    else if (item.PartsSubSetName == "电缆槽")
                    {
                        item.PartsSubSetName = "电缆桥架";
                    }

                }
            }

            GC.KeepAlive(this);
        }

    }
}
