/*
 * Keeps an ordered list of external reference entries (Item) and a list of named groups
 * (GroupItem), plus two counters, maxID and maxGroupID, from which new IDs are handed out. Items
 * are tied to groups by the GroupName string, not by a group ID, so the ID lookups translate
 * through names. The whole state can be stored as a binary block (Write, and Read with a format
 * version that decides which fields are present) or as flat key/value entries in a
 * SettingsProvider (Save and Load), with keys built from a field name and the item's list index.
 * Copy and Clone make independent copies, while MergeItemsAndGroupsById matches entries by ID and
 * shares references with the source. Sort and SortGroup reorder both lists to follow a
 * caller-given ID order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

using ValleLia.Math;

using Point = ValleLia.Math.Point;

#pragma warning disable CS1591

namespace ValleLia.Tools
{
    /// <summary>
    /// Marked serializable, and enumerable over the items only: the enumerator, the indexer and
    /// get_Item never reach groupItems, which are read through get_Group and GetGroup.
    /// </summary>
    [Serializable]
    public class ExternalReferenceSetting : System.Collections.IEnumerable
    {
        /// <summary>
        /// One external reference entry, made of public fields. Most of them are persisted by all
        /// three paths (Write/Read, Save/Load, Copy), but not every field goes through every path;
        /// the notes on each path list the gaps.
        /// </summary>
        [Serializable]
        public class Item
             {
                /// <summary>
                /// Unique handle of the entry within one setting. AddNewItem assigns it from maxID;
                /// AddItem, Read, Load and the merge keep whatever value they are given, so
                /// uniqueness there rests on the caller.
                /// </summary>
                public uint ID;
                public bool Enabled;
                public uint LastLoadVersion;
                public string Name;
                /// <summary>
                /// Link to a GroupItem by its Name. An empty string means no group, and
                /// GetExternalIDs(0) matches only the empty string, not null.
                /// </summary>
                public string GroupName;
                public string FileName;
                /// <summary>
                /// Empty or null means the file is local (IsCloudStorageFile is false). Save
                /// compares it with its service argument, ignoring case, to decide whether a
                /// relative path may be written.
                /// </summary>
                public string CloudStorageService;
                public string CloudStorageIdentifier;
                /// <summary>
                /// Asks for the file name to be stored relative to the base folder; Save honours it
                /// only when the storage service matches, and records the outcome separately under
                /// the Relative key.
                /// </summary>
                public bool RelativePath;
                public Point BasePoint;
                /// <summary>
                /// Persisted as a packed ARGB int through ToArgb and FromArgb in every path.
                /// </summary>
                public Color Color;
                public double Scale; 
                public double Rotate;
                public string ViewName;
                public bool NotLoadHideLayer;
                public bool LoadEntityTreeSetting;
                public bool LoadRoomSpecificationSetting;
                public uint ReferenceViewportID;
                public bool ReferenceViewportUseOriginalClip;
                public bool ReferenceViewportReferLayer;
                public bool ReferenceViewportReferDesign;
                public bool ReferenceViewportUsedInCG;
                public bool ReferenceViewportShowEmergencyLightRange;
                public bool Newly;
                /// <summary>
                /// Written and read by the binary format and copied by Copy and ShallowCopy, but
                /// Save and Load do not store it, so after Load it keeps the default of a new item.
                /// </summary>
                public bool Loading;
                /// <summary>
                /// Layer ID to layer name map; may be null. Null and empty both persist as a count
                /// of 0, and Read and Load leave it null when that count is 0 or less.
                /// </summary>
                public Dictionary<uint, string> LayerNames;
                public bool IsEmbed;
                /// <summary>
                /// Result text of the last load; "Success" and the empty string count as no error
                /// in IsErrorOrSkipped. Like NotSearchPoint, it is carried by the binary format but
                /// not by Save and Load.
                /// </summary>
                public string ErrorMessage;
                public bool NotSearchPoint;
                public bool IsPaintSolid;
                public Point EditOffsetPoint;
                /// <summary>
                /// String key/value settings for the entry. Read and Load replace it with a fresh
                /// provider, and Write and Save walk its Keys and indexer without a null check, so
                /// it has to stay non-null.
                /// </summary>
                public SettingsProvider IfcSetting;
                public string CacheGUID;
                /// <summary>
                /// Exposed only through the read-only FloorExchangeSetting property; Copy fills it
                /// through its own Copy method, while ShallowCopy replaces the reference with the
                /// source's object.
                /// </summary>
                private FloorExchangeSetting floorExchangeSetting;

                /// <summary>
                /// Creates both nested settings up front, because Copy, Read, Load, Write and Save
                /// call methods on them directly.
                /// </summary>
                public Item()
                {
                    this.floorExchangeSetting = new FloorExchangeSetting();
                    this.IfcSetting = new SettingsProvider();
                }

                /// <summary>
                /// True for any other text, including null: ErrorMessage null fails both
                /// comparisons and gives true, while "" or "Success" gives false.
                /// </summary>
                public bool IsErrorOrSkipped
                {
                    get
                    {
                        if (this.ErrorMessage == "Success" || this.ErrorMessage == "")
                        {
                            return false;
                        }
                        return true;
                    }
                }

                public FloorExchangeSetting FloorExchangeSetting
                {
                    get
                    {
                        return this.floorExchangeSetting;
                    }
                }

                /// <summary>
                /// Checks only the extension, ignoring case, so "plan.AREB" gives true, "plan.rebx"
                /// gives false, and a null FileName gives false.
                /// </summary>
                public bool IsRebroFile
                {
                    get
                    {
                        if (this.FileName != null &&
                            (this.FileName.EndsWith(".reb", StringComparison.OrdinalIgnoreCase) ||
                             this.FileName.EndsWith(".areb", StringComparison.OrdinalIgnoreCase)))
                        {
                            return true;
                        }

                        return false;
                    }
                }

                /// <summary>
                /// Same test for ".ifc" and ".ifczip", ignoring case; null FileName gives false.
                /// </summary>
                public bool IsIfcFile
                {
                    get
                    {
                        if (this.FileName != null &&
                            (this.FileName.EndsWith(".ifc", StringComparison.OrdinalIgnoreCase) ||
                             this.FileName.EndsWith(".ifczip", StringComparison.OrdinalIgnoreCase)))
                        {
                            return true;
                        }

                        return false;
                    }
                }

                /// <summary>
                /// Any non-empty service name counts, not only the one IsDropboxFile checks for.
                /// </summary>
                public bool IsCloudStorageFile
                {
                    get
                    {
                        return !string.IsNullOrEmpty(this.CloudStorageService);
                    }
                }

                /// <summary>
                /// Exact, case-sensitive comparison, so a service stored as "dropbox" gives false
                /// here even though Save treats names without regard to case.
                /// </summary>
                public bool IsDropboxFile
                {
                    get
                    {
                        if (string.IsNullOrEmpty(this.CloudStorageService))
                        {
                            return false;
                        }

                        return this.CloudStorageService == "Dropbox";
                    }
                }

                /// <summary>
                /// Display text: Name followed by the group in parentheses, with a fixed
                /// placeholder label when GroupName is null or empty. For example, Name "A" with
                /// GroupName "B" gives "A (B)".
                /// </summary>
                public override string ToString()
                {
                    var g = string.IsNullOrEmpty(this.GroupName) ? "グループ未設定" : this.GroupName;
                    return this.Name + " (" + g + ")";
                }

                /// <summary>
                /// Copies every field, including NotSearchPoint, which Copy leaves out.
                /// Reference-typed members (LayerNames, IfcSetting and the floor exchange setting)
                /// end up shared with the source, so a later edit through either item shows in
                /// both; use ExternalReferenceSetting.Copy for independent data.
                /// </summary>
                public void ShallowCopy(Item source)
                {
                    this.ID = source.ID;
                    this.Enabled = source.Enabled;
                    this.LastLoadVersion = source.LastLoadVersion;
                    this.Name = source.Name;
                    this.GroupName = source.GroupName;
                    this.FileName = source.FileName;
                    this.CloudStorageService = source.CloudStorageService;
                    this.CloudStorageIdentifier = source.CloudStorageIdentifier;
                    this.RelativePath = source.RelativePath;
                    this.BasePoint = source.BasePoint;
                    this.Color = source.Color;
                    this.Scale = source.Scale;
                    this.Rotate = source.Rotate;
                    this.ViewName = source.ViewName;
                    this.NotLoadHideLayer = source.NotLoadHideLayer;
                    this.LoadEntityTreeSetting = source.LoadEntityTreeSetting;
                    this.LoadRoomSpecificationSetting = source.LoadRoomSpecificationSetting;
                    this.ReferenceViewportID = source.ReferenceViewportID;
                    this.ReferenceViewportUseOriginalClip = source.ReferenceViewportUseOriginalClip;
                    this.ReferenceViewportReferLayer = source.ReferenceViewportReferLayer;
                    this.ReferenceViewportReferDesign = source.ReferenceViewportReferDesign;
                    this.ReferenceViewportUsedInCG = source.ReferenceViewportUsedInCG;
                    this.ReferenceViewportShowEmergencyLightRange = source.ReferenceViewportShowEmergencyLightRange;
                    this.Newly = source.Newly;
                    this.Loading = source.Loading;
                    this.LayerNames = source.LayerNames;
                    this.IsEmbed = source.IsEmbed;
                    this.ErrorMessage = source.ErrorMessage;
                    this.NotSearchPoint = source.NotSearchPoint;
                    this.IsPaintSolid = source.IsPaintSolid;
                    this.EditOffsetPoint = source.EditOffsetPoint;
                    this.IfcSetting = source.IfcSetting;
                    this.CacheGUID = source.CacheGUID;
                    this.floorExchangeSetting = source.floorExchangeSetting;
                }
             }
        
        /// <summary>
        /// A named group. Items point to it by Name, so renaming a group here does not move its
        /// items with it.
        /// </summary>
        [Serializable]
        public class GroupItem
        {
            public uint ID;
            public string Name;

            /// <summary>
            /// Overwrites both fields, which is how the merge updates a group that already exists.
            /// </summary>
            public void ShallowCopy(GroupItem source)
            {
                this.ID = source.ID;
                this.Name = source.Name;
            }
        }

        /// <summary>
        /// Order matters: Save numbers keys by list position, Sort rearranges it, and Remove works
        /// by index.
        /// </summary>
        private List<Item> items;
        private List<GroupItem> groupItems;
        /// <summary>
        /// Last item ID handed out, not the largest ID present. It wraps back to MinExternalID in
        /// AddNewItem, and the merge raises it when it adds larger IDs.
        /// </summary>
        private uint maxID;
        private uint maxGroupID;

        /// <summary>
        /// IDs from AddNewItem stay in 1..int.MaxValue. FrameExternalID (uint.MaxValue) lies
        /// outside that range, so AddNewItem never produces it.
        /// </summary>
        public const uint MaxExternalID = (uint)int.MaxValue;
        public const uint MinExternalID = 1u;
        public const uint FrameExternalID = (uint)uint.MaxValue;
        /// <summary>
        /// With the group maximum at uint.MaxValue, maxGroupID++ in an unchecked context wraps from
        /// uint.MaxValue to 0, and the check against MinExternalGroupID then turns that 0 into 1.
        /// </summary>
        public const uint MaxExternalGroupID = (uint)uint.MaxValue;
        public const uint MinExternalGroupID = 1u;
        
        /// <summary>
        /// Starts with empty lists and both counters at 0, so the first AddNewItem or AddGroup
        /// gives ID 1 when that ID is free.
        /// </summary>
        public ExternalReferenceSetting()
        {
            this.items = new List<Item>();
            this.groupItems = new List<GroupItem>();
        }

        public int Count
        {
            get
            {
                var count = this.items.Count;
                // GC.KeepAlive only keeps this object reachable up to the call; it changes neither
                // the result nor the lists, and the same holds for every such call below.
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for a bad index, unlike Remove, which ignores one.
        /// </summary>
        public Item get_Item(int index)
        {
            var item = this.items[index];
            GC.KeepAlive(this);
            return item;
        }

        public int GroupCount
        {
            get
            {
                var count = this.groupItems.Count;
                GC.KeepAlive(this);
                return count;
            }
        }
        
        /// <summary>
        /// Builds an empty setting and fills it with Copy, so the clone owns its own items, layer
        /// maps and nested settings.
        /// </summary>
        public ExternalReferenceSetting Clone()
        {
            var setting = new ExternalReferenceSetting();
            setting.Copy(this);
            return setting;
        }

        /// <summary>
        /// Makes a deep copy of the dictionaries and nested settings, unlike ShallowCopy.
        /// NotSearchPoint is not copied here, so it keeps the default of a new item.
        /// </summary>
        public void Copy(ExternalReferenceSetting source)
        {
            // The counters are copied as-is, so IDs handed out later by the copy continue from the
            // same point as the source.
            this.maxID = source.maxID;
            this.maxGroupID = source.maxGroupID;

            // 参照CAD情報
            this.items.Clear();
            // Each source item becomes a new Item, whose constructor supplies fresh
            // FloorExchangeSetting and IfcSetting objects for the nested copies below.
            foreach (var itemSource in source.items)
            {
                var item = new Item();
                item.ID = itemSource.ID;
                item.Enabled = itemSource.Enabled;
                item.LastLoadVersion = itemSource.LastLoadVersion;
                item.Name = itemSource.Name;
                item.FileName = itemSource.FileName;
                item.CloudStorageService = itemSource.CloudStorageService;
                item.CloudStorageIdentifier = itemSource.CloudStorageIdentifier;
                item.RelativePath = itemSource.RelativePath;
                item.BasePoint = itemSource.BasePoint;
                item.GroupName = itemSource.GroupName;
                item.Color = itemSource.Color;
                item.Scale = itemSource.Scale;
                item.Rotate = itemSource.Rotate;
                item.ViewName = itemSource.ViewName;
                item.NotLoadHideLayer = itemSource.NotLoadHideLayer;
                item.LoadEntityTreeSetting = itemSource.LoadEntityTreeSetting;
                item.LoadRoomSpecificationSetting = itemSource.LoadRoomSpecificationSetting;
                item.ReferenceViewportID = itemSource.ReferenceViewportID;
                item.ReferenceViewportUseOriginalClip = itemSource.ReferenceViewportUseOriginalClip;
                item.ReferenceViewportReferLayer = itemSource.ReferenceViewportReferLayer;
                item.ReferenceViewportReferDesign = itemSource.ReferenceViewportReferDesign;
                item.ReferenceViewportUsedInCG = itemSource.ReferenceViewportUsedInCG;
                item.ReferenceViewportShowEmergencyLightRange = itemSource.ReferenceViewportShowEmergencyLightRange;
                item.IsPaintSolid = itemSource.IsPaintSolid;
                item.EditOffsetPoint = itemSource.EditOffsetPoint;
                item.Newly = itemSource.Newly;
                item.Loading = itemSource.Loading;
                // A null map stays null; otherwise a new dictionary is filled, so later layer
                // edits on either side do not leak into the other.
                if (itemSource.LayerNames != null)
                {
                    item.LayerNames = new Dictionary<uint, string>();
                    foreach (var key in itemSource.LayerNames.Keys)
                    {
                        item.LayerNames[key] = itemSource.LayerNames[key];
                    }
                }

                item.IsEmbed = itemSource.IsEmbed;
                item.ErrorMessage = itemSource.ErrorMessage;
                // Copies into the new item's own nested objects instead of taking the source
                // references, unlike Item.ShallowCopy.
                item.FloorExchangeSetting.Copy(itemSource.FloorExchangeSetting);
                item.IfcSetting.Copy(itemSource.IfcSetting);
                item.CacheGUID = itemSource.CacheGUID;
                this.items.Add(item);
            }

            // 参照CAD情報(グループ情報)
            this.groupItems.Clear();
            // Groups are plain values, so they are rebuilt one by one, keeping the source's order.
            foreach (var itemSource in source.groupItems)
            {
                var item = new GroupItem();
                item.ID = itemSource.ID;
                item.Name = itemSource.Name;
                this.groupItems.Add(item);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Merges source into this object by ID. Matching items and groups are overwritten field by
        /// field and keep their list position, while unknown ones are appended and raise the
        /// counters. The ID sets are taken before merging, so they hold only IDs that were here but
        /// not in source. With removeExtraItems set, this ends up with exactly source's IDs.
        /// Example: this has items {1, 2} and source has {2, 3}, so the set is {1}; item 2 is
        /// overwritten, 3 is appended, 1 is removed.
        /// </summary>
        public void MergeItemsAndGroupsById(ExternalReferenceSetting source, bool removeExtraItems)
        {
            // このオブジェクトにのみ存在するIDを取得する
            var itemsAddIds = new HashSet<uint>(this.GetIDs().Except(source.GetIDs()));
            // Same difference for groups; items and groups are handled independently, so an item's
            // GroupName is not checked against the groups that remain.
            var groupsAddIds = new HashSet<uint>(this.GetExternalGroupIDs().Except(source.GetExternalGroupIDs()));

            // 参照CAD情報の合成
            foreach (var itemSource in source.items)
            {
                var set = this.Find(itemSource.ID);
                if (set != null)
                {
                    // ShallowCopy shares LayerNames, IfcSetting and the floor exchange setting
                    // with the source's item rather than copying them.
                    set.ShallowCopy(itemSource);
                }
                else
                {
                    var item = new Item();
                    item.ShallowCopy(itemSource);
                    // If source holds the same ID twice, the second occurrence finds the item just
                    // added and overwrites it.
                    this.items.Add(item);
                    var id = item.ID;
                    // maxID only grows here. A source ID above MaxExternalID makes the next
                    // AddNewItem wrap back to MinExternalID.
                    if (id > this.maxID)
                    {
                        this.maxID = id;
                    }
                }
            }
            // 参照CAD情報(グループ情報)の合成
            foreach (var itemSource in source.groupItems)
            {
                var set = this.FindGroup(itemSource.ID);
                if (set != null)
                {
                    set.ShallowCopy(itemSource);
                }
                else
                {
                    var item = new GroupItem();
                    item.ShallowCopy(itemSource);
                    this.groupItems.Add(item);
                    var id = item.ID;
                    if (id > this.maxGroupID)
                    {
                        this.maxGroupID = id;
                    }
                }
            }

            // このオブジェクトにあって指定したリストにないオブジェクトを削除する。
            if (removeExtraItems)
            {
                this.RemoveItemsByIds(itemsAddIds);
                this.RemoveGroupsByIds(groupsAddIds);
            }
        }

        /// <summary>
        /// Reads the binary layout field by field; each version comparison marks when a field
        /// joined the format, so the reads must stay in this exact order and match Write. Write
        /// always emits the full current layout, so data from Write must be read back with a
        /// version at least 0x0B010000, or the fields will shift.
        /// </summary>
        public void Read(Stream stream, uint version)
        {
            // The BinaryReader is not disposed, so the caller's stream stays open, and
            // FloorExchangeSetting.Read below continues on the same stream.
            var br = new BinaryReader(stream);

            this.maxID = br.ReadUInt32();
            // Before this version maxGroupID is not in the data and keeps its current value, which
            // the group rebuild at the end then counts up from.
            if (version >= 0x07010000u)
            {
                this.maxGroupID = br.ReadUInt32();
            }

            // A count of 0 or less reads no items, but the list is still cleared.
            var count = br.ReadInt32();
            this.items.Clear();
            for (int i = 0; i < count; i++)
            {
                var item = new Item();
                item.ID = br.ReadUInt32();
                item.Enabled = br.ReadBoolean();
                item.LastLoadVersion = br.ReadUInt32();
                // ReadString reads the length-prefixed form produced by
                // BinaryWriter.Write(string), so a string read here is never null.
                item.Name = br.ReadString();
                if (version >= 0x05020000u)
                {
                    item.GroupName = br.ReadString();
                }

                item.FileName = br.ReadString();
                if (version >= 0x09010000u)
                {
                    item.CloudStorageService = br.ReadString();
                }
                
                // The identifier appears one format step later than the service name, so data
                // between those versions has a service without an identifier.
                if (version >= 0x0A010000u)
                {
                    item.CloudStorageIdentifier = br.ReadString();
                }

                // Read after the identifier despite sharing the service's version gate; this
                // position is what Write produces.
                if (version >= 0x09010000u)
                {
                    item.LoadRoomSpecificationSetting = br.ReadBoolean();
                }

                item.RelativePath = br.ReadBoolean();
                item.BasePoint.X = br.ReadDouble();
                item.BasePoint.Y = br.ReadDouble();
                item.BasePoint.Z = br.ReadDouble();
                // The colour is one packed 32-bit ARGB value.
                item.Color = Color.FromArgb(br.ReadInt32());
                item.Scale = br.ReadDouble();
                item.Rotate = br.ReadDouble();
                item.ViewName = br.ReadString();
                item.NotLoadHideLayer = br.ReadBoolean();
                if (version >= 0x05020000u)
                {
                    item.ReferenceViewportID = br.ReadUInt32();
                }

                if (version >= 0x08010000u)
                {
                    item.LoadEntityTreeSetting = br.ReadBoolean();
                }

                // ビューポート設定更新
                if (version >= 0x07010000u)
                {
                    item.ReferenceViewportUseOriginalClip = br.ReadBoolean();
                    item.ReferenceViewportReferLayer = br.ReadBoolean();
                    item.ReferenceViewportReferDesign = br.ReadBoolean();
                    item.ReferenceViewportUsedInCG = br.ReadBoolean();
                }

                // 避難誘導灯範囲の指定可能とする。
                if (version >= 0x0B010000u)
                {
                    item.ReferenceViewportShowEmergencyLightRange = br.ReadBoolean();
                }

                // 古いEXFは塗りつぶしされていないので、特別な処理を入れておく
                if (version < 0x01060000u)
                {
                    // Formats older than this carry no paint or offset fields, so they are
                    // derived: only a ".jww" extension, in any case, turns painting off. For
                    // example "a.JwW" gives false and "a.dwg" gives true, and the offset becomes
                    // the origin. FileName is never null here because it came from ReadString.
                    string path = Path.GetExtension(item.FileName);
                    if (path.ToUpperInvariant() == ".JWW")
                    {
                        item.IsPaintSolid = false;
                    }
                    else
                    {
                        item.IsPaintSolid = true;
                    }
                    item.EditOffsetPoint.X = 0.0;
                    item.EditOffsetPoint.Y = 0.0;
                    item.EditOffsetPoint.Z = 0.0;
                }
                else
                {
                    item.IsPaintSolid = br.ReadBoolean();
                    item.EditOffsetPoint.X = br.ReadDouble();
                    item.EditOffsetPoint.Y = br.ReadDouble();
                    item.EditOffsetPoint.Z = br.ReadDouble();
                }

                // 読み込み履歴で増加したか
                item.Newly = br.ReadBoolean();
                // 読み込み中か
                item.Loading = br.ReadBoolean();

                // A count of 0 or less leaves LayerNames null; a duplicate key keeps the last name
                // read.
                var layerCoount = br.ReadInt32();
                if (layerCoount > 0)
                {
                    item.LayerNames = new Dictionary<uint, string>();
                    for (int j = 0; j < layerCoount; j++)
                    {
                        var key = br.ReadUInt32();
                        var value = br.ReadString();
                        item.LayerNames[key] = value;
                    }
                }

                // Older data leaves IsEmbed false.
                if (version >= 0x04010003u)
                {
                    item.IsEmbed = br.ReadBoolean();
                }

                // Both of these are read for every version, with no gate.
                item.ErrorMessage = br.ReadString();
                item.NotSearchPoint = br.ReadBoolean();
                if (version >= 0x05020000u)
                {
                    // The nested reader consumes its own part of the same stream, so it must read
                    // exactly what its Write wrote, or every following item is read from the wrong
                    // offset.
                    item.FloorExchangeSetting.Read(stream);
                }

                if (version >= 0x08010000u)
                {
                    // A fresh provider replaces the one from the constructor; pairs are added
                    // through SetValue in stream order.
                    var count2 = br.ReadInt32();
                    item.IfcSetting = new SettingsProvider();
                    for (int j = 0; j < count2; j++)
                    {
                        var key = br.ReadString();
                        var value = br.ReadString();
                        item.IfcSetting.SetValue(key, value);
                    }
                    item.CacheGUID = br.ReadString();
                }
                this.items.Add(item);
            }

            // Groups are always cleared. Newer data reads them as written; older data rebuilds
            // them from the items.
            this.groupItems.Clear();
            if (version >= 0x07010000u)
            {
                // グループ情報の読み込み
                var count2 = br.ReadInt32();
                for (int i = 0; i < count2; i++)
                {
                    var item = new GroupItem();
                    item.ID = br.ReadUInt32();
                    item.Name = br.ReadString();
                    this.groupItems.Add(item);
                }
            }
            else
            {
                // グループ情報がないなら、参照CAD情報から読み取って作成する
                foreach (var item in this.items)
                {
                    // Each distinct non-empty GroupName becomes a group, in order of first
                    // appearance, with IDs from AddGroup. For example, names "A", "B", "A", ""
                    // with maxGroupID 0 give group A = 1 and group B = 2.
                    if (!string.IsNullOrEmpty(item.GroupName) && !this.ContainsGroupName(item.GroupName))
                    {
                        // 新規グループ
                        this.AddGroup(item.GroupName);
                    }
                }
            }
        }

        /// <summary>
        /// Always writes the newest layout, with every versioned field present, whatever version
        /// the data was read with. Null strings are written as empty strings, so a null Name or
        /// GroupName comes back as "" after Read.
        /// </summary>
        public void Write(Stream stream)
        {
            // The writer is not disposed or flushed here, so the caller owns the stream, and the
            // nested FloorExchangeSetting.Write below goes to the same stream between the writer's
            // own writes.
            var bw = new BinaryWriter(stream);

            bw.Write(this.maxID);
            bw.Write(this.maxGroupID);
            // Written as an int to match ReadInt32 in Read.
            bw.Write(this.items.Count);
            foreach (var item in this.items)
            {
                bw.Write(item.ID);
                bw.Write(item.Enabled);
                bw.Write(item.LastLoadVersion);
                bw.Write(item.Name ?? string.Empty);
                bw.Write(item.GroupName ?? string.Empty);
                bw.Write(item.FileName ?? string.Empty);
                bw.Write(item.CloudStorageService ?? string.Empty);
                bw.Write(item.CloudStorageIdentifier ?? string.Empty);
                // Placed after the identifier, matching the read order, even though Read gates it
                // together with the service name.
                bw.Write(item.LoadRoomSpecificationSetting);
                bw.Write(item.RelativePath);
                bw.Write(item.BasePoint.X);
                bw.Write(item.BasePoint.Y);
                bw.Write(item.BasePoint.Z);
                bw.Write(item.Color.ToArgb());
                bw.Write(item.Scale);
                bw.Write(item.Rotate);
                bw.Write(item.ViewName ?? string.Empty);
                bw.Write(item.NotLoadHideLayer);
                bw.Write(item.ReferenceViewportID);
                bw.Write(item.LoadEntityTreeSetting);
                bw.Write(item.ReferenceViewportUseOriginalClip);
                bw.Write(item.ReferenceViewportReferLayer);
                bw.Write(item.ReferenceViewportReferDesign);
                bw.Write(item.ReferenceViewportUsedInCG);
                bw.Write(item.ReferenceViewportShowEmergencyLightRange);
                bw.Write(item.IsPaintSolid);
                bw.Write(item.EditOffsetPoint.X);
                bw.Write(item.EditOffsetPoint.Y);
                bw.Write(item.EditOffsetPoint.Z);
                bw.Write(item.Newly);
                bw.Write(item.Loading);
                var layerNames = item.LayerNames;
                if (layerNames != null)
                {
                    // Pairs follow the dictionary's enumeration order, which Read does not depend
                    // on.
                    bw.Write(layerNames.Count);
                    foreach (var key in item.LayerNames.Keys)
                    {
                        bw.Write(key);
                        bw.Write(item.LayerNames[key]);
                    }
                }
                else
                {
                    // A null map is written as count 0, the same as an empty one.
                    bw.Write(0);
                }
                bw.Write(item.IsEmbed);
                bw.Write(item.ErrorMessage ?? string.Empty);
                // ErrorMessage and NotSearchPoint go into this format even though Save does not
                // store them.
                bw.Write(item.NotSearchPoint);

                // Must sit exactly here, between NotSearchPoint and the IFC pairs, where Read
                // expects it.
                item.FloorExchangeSetting.Write(stream);
                // The count comes first, then key and value strings, which is the shape Read
                // rebuilds through SetValue.
                bw.Write(item.IfcSetting.Count);
                foreach (string key in item.IfcSetting.Keys)
                {
                    bw.Write(key);
                    bw.Write(item.IfcSetting[key]);
                }
                bw.Write(item.CacheGUID ?? string.Empty);
            }

            // グループ情報
            bw.Write(this.groupItems.Count);            
            // The group block comes last, after the items, and Read only reads it for versions
            // from 0x07010000.
            foreach (var item in this.groupItems)
            {
                bw.Write(item.ID);
                bw.Write(item.Name);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rebuilds everything from flat keys made of a field name and the item index, such as
        /// "ExternalReferenceSetting.Name3" for the fourth item. Each local is preset before
        /// GetValue is called with it, and that preset is what is used if GetValue does not
        /// overwrite it. Loading, ErrorMessage and NotSearchPoint are not stored by Save, so they
        /// keep the defaults of a new item.
        /// </summary>
        public void Load(SettingsProvider setting, string baseFolder, string service, string temporaryPath)
        {
            var maxId = 0u;
            // Both counters are restored first, so AddNewItem and AddGroup later continue from the
            // saved values.
            setting.GetValue("ExternalReferenceSetting.MaxID", ref maxId);
            this.maxID = maxId;
            var maxGroupId = 0u;
            setting.GetValue("ExternalReferenceSetting.MaxGroupID", ref maxGroupId);
            this.maxGroupID = maxGroupId;

            // 参照CAD情報
            var count = 0;
            // Only indices below this count are read, so keys left over for higher indices would
            // be ignored.
            setting.GetValue("ExternalReferenceSetting.Count", ref count);
            this.items.Clear();
            for (int i = 0; i < count; i++)
            {
                var item = new Item();

                string key = "";
                string value = "";
                int valint = 0;

                // These two pass the item's fields straight in by ref; the fields start at 0 and
                // false on a new item.
                setting.GetValue("ExternalReferenceSetting.ID" + i, ref item.ID);
                setting.GetValue("ExternalReferenceSetting.Enabled" + i, ref item.Enabled);

                key = "ExternalReferenceSetting.LastLoadVersion" + i;
                setting.GetValue(key, ref item.LastLoadVersion);

                key = "ExternalReferenceSetting.Name" + i;
                value = "";
                setting.GetValue(key, ref value);
                item.Name = value;

                key = "ExternalReferenceSetting.GroupName" + i;
                value = "";
                setting.GetValue(key, ref value);
                item.GroupName = value;

                key = "ExternalReferenceSetting.FileName" + i;
                value = "";
                setting.GetValue(key, ref value);
                item.FileName = value;

                key = "ExternalReferenceSetting.CloudStorageService" + i;
                value = "";
                setting.GetValue(key, ref value);
                item.CloudStorageService = value;

                key = "ExternalReferenceSetting.CloudStorageIdentifier" + i;
                value = "";
                setting.GetValue(key, ref value);
                item.CloudStorageIdentifier = value;

                key = "ExternalReferenceSetting.RelativePath" + i;
                setting.GetValue(key, ref item.RelativePath);

                // Point.Empty is the fallback base point, and pt is preset again before it is
                // reused for the edit offset.
                Point pt = Point.Empty;
                key = "ExternalReferenceSetting.BasePoint" + i;
                setting.GetValue(key, ref pt);
                item.BasePoint = pt;

                // The colour falls back to gray, and the ARGB int is turned back into a Color.
                var argb = Color.Gray.ToArgb();
                key = "ExternalReferenceSetting.Color" + i;
                setting.GetValue(key, ref argb);
                item.Color = Color.FromArgb(argb);

                var scale = 0.0;
                key = "ExternalReferenceSetting.Scale" + i;
                setting.GetValue(key, ref scale);
                item.Scale = scale;

                var rotate = 0.0;
                key = "ExternalReferenceSetting.Rotate" + i;
                setting.GetValue(key, ref rotate);
                item.Rotate = rotate;

                key = "ExternalReferenceSetting.ViewName" + i;
                value = "";
                setting.GetValue(key, ref value);
                item.ViewName = value;

                var hideLayer = false;
                key = "ExternalReferenceSetting.NotLoadHideLayer" + i;
                setting.GetValue(key, ref hideLayer);
                item.NotLoadHideLayer = hideLayer;

                // The entity tree flag defaults to true, unlike the other flags, which default to
                // false.
                var entityTree = true;
                key = "ExternalReferenceSetting.LoadEntityTreeSetting" + i;
                setting.GetValue(key, ref entityTree);
                item.LoadEntityTreeSetting = entityTree;

                var loadRoomSp = false;
                key = "ExternalReferenceSetting.LoadRoomSpecificationSetting" + i;
                setting.GetValue(key, ref loadRoomSp);
                item.LoadRoomSpecificationSetting = loadRoomSp;

                var vid = 0u;
                key = "ExternalReferenceSetting.ReferenceViewportID" + i;
                setting.GetValue(key, ref vid);
                item.ReferenceViewportID = vid;

                var useOriginalClip = false;
                key = "ExternalReferenceSetting.ReferenceViewportUseOriginalClip" + i;
                setting.GetValue(key, ref useOriginalClip);
                item.ReferenceViewportUseOriginalClip = useOriginalClip;

                var referLayer = false;
                key = "ExternalReferenceSetting.ReferenceViewportReferLayer" + i;
                setting.GetValue(key, ref referLayer);
                item.ReferenceViewportReferLayer = referLayer;

                var referDesign = false;
                key = "ExternalReferenceSetting.ReferenceViewportReferDesign" + i;
                setting.GetValue(key, ref referDesign);
                item.ReferenceViewportReferDesign = referDesign;

                var usedInCG = false;
                key = "ExternalReferenceSetting.ReferenceViewportUsedInCG" + i;
                setting.GetValue(key, ref usedInCG);
                item.ReferenceViewportUsedInCG = usedInCG;

                var emergencyLight = false;
                key = "ExternalReferenceSetting.ReferenceViewportShowEmergencyLightRange" + i;
                setting.GetValue(key, ref emergencyLight);
                item.ReferenceViewportShowEmergencyLightRange = emergencyLight;

                // The paint default is derived from the extension before the stored value is read,
                // the same rule as old binary data: "x.JWW" gives false and anything else true.
                string path = Path.GetExtension(item.FileName).ToUpperInvariant();
                var isPaintSolid = (path == ".JWW") ? false : true;
                key = "ExternalReferenceSetting.IsPaintSolid" + i;
                setting.GetValue(key, ref isPaintSolid);
                item.IsPaintSolid = isPaintSolid;

                pt = Point.Empty;
                key = "ExternalReferenceSetting.EditOffsetPoint" + i;
                setting.GetValue(key, ref pt);
                item.EditOffsetPoint = pt;

                var newly = false;
                key = "ExternalReferenceSetting.Newly" + i;
                setting.GetValue(key, ref newly);
                item.Newly = newly;

                // Layer pairs use two-level keys such as "ExternalReferenceSetting.LayerID2.0" and
                // "ExternalReferenceSetting.LayerName2.0". A layer ID of 0 is taken to mean the
                // pair is missing and is skipped, so 0 can never be a layer key after Load.
                var layer = 0;
                key = "ExternalReferenceSetting.LayerCount" + i;
                setting.GetValue(key, ref layer);
                if (layer > 0)
                {
                    item.LayerNames = new Dictionary<uint, string>();
                    for (int j = 0; j < layer; j++)
                    {
                        valint = 0;
                        key = "ExternalReferenceSetting.LayerID" + i + "." + j;
                        setting.GetValue(key, ref valint);
                        value = "";
                        key = "ExternalReferenceSetting.LayerName" + i + "." + j;
                        setting.GetValue(key, ref value);
                        if (valint != 0)
                        {
                            // Save stored the uint key cast to int, and this cast turns it back
                            // into the same bits, so keys above int.MaxValue come back unchanged.
                            item.LayerNames[(uint)valint] = value;
                        }
                    }
                }

                // 埋め込みファイル
                var embed = false;
                key = "ExternalReferenceSetting.Embed" + i;
                setting.GetValue(key, ref embed);
                item.IsEmbed = embed;
                // 埋め込む場合は、ファイル名をテンポラリパス＋ファイル名に変更する
                if (embed && !string.IsNullOrEmpty(temporaryPath))
                {
                    item.FileName = Path.Combine(temporaryPath, Path.GetFileName(item.FileName));
                }

                // "Relative" records whether Save actually wrote a relative name; when that key is
                // absent, the requested RelativePath flag is used instead. This step runs after
                // the embed step, and Save never marks an embedded file as relative.
                var relative = item.RelativePath;
                key = "ExternalReferenceSetting.Relative" + i;
                setting.GetValue(key, ref relative);
                if (relative)
                {
                    // When the path cannot be resolved and the call returns null, the stored name
                    // stays as read and the service is left unchanged. On success the item takes
                    // this document's service, since Save blanked it for relative names; the
                    // identifier is not restored.
                    var path2 = StringConvert.MakeAbsolutePath(baseFolder, item.FileName);
                    if (path2 != null)
                    {
                        item.FileName = path2;
                        item.CloudStorageService = service != null ? service : "";
                    }
                }

                // The nested setting receives the prefix "ExternalReferenceSetting.Floor{i}." and
                // builds its own keys below it.
                var key2 = ".";
                item.FloorExchangeSetting.Load(setting, "ExternalReferenceSetting.Floor" + i + key2);

                // Ifcファイルに対する設定
                var count2 = 0;
                key = "ExternalReferenceSetting.IfcSetting.Count" + i;
                setting.GetValue(key, ref count2);

                item.IfcSetting = new SettingsProvider();
                // Pairs use keys such as "ExternalReferenceSetting.IfcSetting.Key2.0"; a pair with
                // an empty key is dropped.
                for (int j = 0; j < count2; j++)
                {
                    string key3 = "";
                    string key4 = "ExternalReferenceSetting.IfcSetting.Key" + i + key2 + j;
                    setting.GetValue(key4, ref key3);

                    string value2 = "";
                    string key5 = "ExternalReferenceSetting.IfcSetting.Value" + i + key2 + j;
                    setting.GetValue(key5, ref value2);
                    if (!string.IsNullOrEmpty(key3))
                    {
                        item.IfcSetting.SetValue(key3, value2);
                    }
                }

                key = "ExternalReferenceSetting.CacheGUID" + i;
                var guid = "";
                setting.GetValue(key, ref guid);
                item.CacheGUID = guid;

                this.items.Add(item);
            }

            // グループ情報
            var count3 = 0;
            // Groups use their own index space, "Group.ID{i}" and "Group.Name{i}", separate from
            // the item indices.
            setting.GetValue("ExternalReferenceSetting.Group.Count", ref count3);
            this.groupItems.Clear();
            for (int i = 0; i < count3; i++)
            {
                var item = new GroupItem();

                string key = "";

                var iv = 0u;
                key = "ExternalReferenceSetting.Group.ID" + i;
                setting.GetValue(key, ref iv);
                item.ID = iv;

                key = "ExternalReferenceSetting.Group.Name" + i;
                var value = "";
                setting.GetValue(key, ref value);
                item.Name = value;

                this.groupItems.Add(item);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 参照CAD保存
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="baseFolder">設計図フォルダ</param>
        /// <param name="service">保存対象フォームサービス</param>
        public void Save(SettingsProvider setting, string baseFolder, string service)
        {
            // All old keys under the prefix are removed first, so entries from a longer earlier
            // list, such as Name5 after the list shrank to five items, do not remain.
            setting.RemoveStartsWith("ExternalReferenceSetting.");
            setting.SetValue("ExternalReferenceSetting.MaxID", this.maxID);
            setting.SetValue("ExternalReferenceSetting.MaxGroupID", this.maxGroupID);

            // Loading, ErrorMessage and NotSearchPoint are not written under any key, so they do
            // not survive Save and Load.
            var count = this.items.Count;
            setting.SetValue("ExternalReferenceSetting.Count", count);
            for (int i = 0; i < count; i++)
            {
                var item = this.items[i];
                string key = "";

                // Set only when a relative name is really written. Load uses it through the
                // Relative key to decide whether to rebuild an absolute path.
                bool binrelative = false;
                var filename = item.FileName;
                // Embedded entries keep only the file name, which Load joins to its temporary
                // path, and they never count as relative.
                if (item.IsEmbed)
                {
                    // 埋め込みであれば、ファイル名だけを保存する
                    filename = Path.GetFileName(filename);
                }
                else if (item.RelativePath)
                {
                    // A relative name is attempted only when both sides are local (empty or null)
                    // or both name the same service ignoring case. For example, item service
                    // "Dropbox" with service "dropbox" qualifies, while a local item saved for a
                    // cloud service keeps its full path.
                    if ((string.IsNullOrEmpty(item.CloudStorageService) 
                        && string.IsNullOrEmpty(service)) 
                        || string.Equals(item.CloudStorageService, service, StringComparison.OrdinalIgnoreCase))
                    {
                        //基準フォルダの配下であれば、相対パスで保存
                        string relativePath = StringConvert.MakeRelativePath(baseFolder, item.FileName);
                        // When MakeRelativePath returns null, the full path is written and
                        // binrelative stays false.
                        if (relativePath != null)
                        {
                            filename = relativePath;
                            binrelative = true;
                        }
                    }
                }

                key = "ExternalReferenceSetting.ID" + i;
                setting.SetValue(key, item.ID);

                key = "ExternalReferenceSetting.Enabled" + i;
                setting.SetValue(key, item.Enabled);

                key = "ExternalReferenceSetting.LastLoadVersion" + i;
                setting.SetValue(key, item.LastLoadVersion);

                key = "ExternalReferenceSetting.Name" + i;
                setting.SetValue(key, item.Name);

                key = "ExternalReferenceSetting.GroupName" + i;
                setting.SetValue(key, item.GroupName);

                key = "ExternalReferenceSetting.FileName" + i;
                setting.SetValue(key, filename);

                key = "ExternalReferenceSetting.CloudStorageService" + i;
                // For a relative name both cloud fields are blanked, and Load fills the service
                // back from its own argument.
                setting.SetValue(key, binrelative ? "" : item.CloudStorageService);

                key = "ExternalReferenceSetting.CloudStorageIdentifier" + i;
                setting.SetValue(key, binrelative ? "" : item.CloudStorageIdentifier);

                key = "ExternalReferenceSetting.RelativePath" + i;
                // The requested flag is stored separately from the Relative key, which holds what
                // was actually done.
                setting.SetValue(key, item.RelativePath);

                key = "ExternalReferenceSetting.BasePoint" + i;
                setting.SetValue(key, item.BasePoint);

                key = "ExternalReferenceSetting.Color" + i;
                setting.SetValue(key, item.Color.ToArgb());

                key = "ExternalReferenceSetting.Scale" + i;
                setting.SetValue(key, item.Scale);

                key = "ExternalReferenceSetting.Rotate" + i;
                setting.SetValue(key, item.Rotate);

                key = "ExternalReferenceSetting.ViewName" + i;
                setting.SetValue(key, item.ViewName);

                key = "ExternalReferenceSetting.NotLoadHideLayer" + i;
                setting.SetValue(key, item.NotLoadHideLayer);

                key = "ExternalReferenceSetting.LoadEntityTreeSetting" + i;
                setting.SetValue(key, item.LoadEntityTreeSetting);

                key = "ExternalReferenceSetting.LoadRoomSpecificationSetting" + i;
                setting.SetValue(key, item.LoadRoomSpecificationSetting);

                key = "ExternalReferenceSetting.ReferenceViewportID" + i;
                setting.SetValue(key, item.ReferenceViewportID);

                key = "ExternalReferenceSetting.ReferenceViewportUseOriginalClip" + i;
                setting.SetValue(key, item.ReferenceViewportUseOriginalClip);

                key = "ExternalReferenceSetting.ReferenceViewportReferLayer" + i;
                setting.SetValue(key, item.ReferenceViewportReferLayer);

                key = "ExternalReferenceSetting.ReferenceViewportReferDesign" + i;
                setting.SetValue(key, item.ReferenceViewportReferDesign);

                key = "ExternalReferenceSetting.ReferenceViewportUsedInCG" + i;
                setting.SetValue(key, item.ReferenceViewportUsedInCG);

                key = "ExternalReferenceSetting.ReferenceViewportShowEmergencyLightRange" + i;
                setting.SetValue(key, item.ReferenceViewportShowEmergencyLightRange);

                key = "ExternalReferenceSetting.IsPaintSolid" + i;
                setting.SetValue(key, item.IsPaintSolid);

                key = "ExternalReferenceSetting.EditOffsetPoint" + i;
                setting.SetValue(key, item.EditOffsetPoint);

                key = "ExternalReferenceSetting.Newly" + i;
                setting.SetValue(key, item.Newly);

                var layernames = item.LayerNames;
                if (layernames != null)
                {
                    var lc = 0;
                    // lc numbers the pairs in enumeration order, so the indices are always
                    // 0..count-1 whatever the layer IDs are; Load depends on that.
                    foreach (var layerId in item.LayerNames.Keys)
                    {
                        key = "ExternalReferenceSetting.LayerID" + i + "." + lc;
                        // The uint ID is stored as an int through an unchecked cast, which Load's
                        // (uint) cast reverses.
                        setting.SetValue(key, (int)layerId);

                        key = "ExternalReferenceSetting.LayerName" + i + "." + lc;
                        setting.SetValue(key, item.LayerNames[layerId]);

                        lc++;
                    }

                    key = "ExternalReferenceSetting.LayerCount" + i;
                    setting.SetValue(key, lc);
                }
                else
                {
                    key = "ExternalReferenceSetting.LayerCount" + i;
                    setting.SetValue(key, 0);
                }

                // 相対参照保存設定
                key = "ExternalReferenceSetting.Relative" + i;
                setting.SetValue(key, binrelative);
                // 埋め込みフラグの保存
                bool bembed = item.IsEmbed;
                key = "ExternalReferenceSetting.Embed" + i;
                setting.SetValue(key, bembed);
                var key2 = ".";
                // Uses the same prefix that Load passes to FloorExchangeSetting.Load.
                item.FloorExchangeSetting.Save(setting, "ExternalReferenceSetting.Floor" + i + key2);

                // Ifcセット参照保存処理
                var count2 = 0;
                // count2 counts the pairs written, so the stored count always matches the keys
                // saved for this item.
                foreach (string key3 in item.IfcSetting.Keys)
                {
                    string key4 = "ExternalReferenceSetting.IfcSetting.Key" + i + key2 + count2;
                    setting.SetValue(key4, key3);
                    string value2 = item.IfcSetting[key3];
                    string key5 = "ExternalReferenceSetting.IfcSetting.Value" + i + key2 + count2;
                    setting.SetValue(key5, value2);
                    count2++;
                }
                key = "ExternalReferenceSetting.IfcSetting.Count" + i;
                setting.SetValue(key, count2);

                //CachedGUID保存
                key = "ExternalReferenceSetting.CacheGUID" + i;
                setting.SetValue(key, item.CacheGUID);
            }

            // グループ情報
            setting.SetValue("ExternalReferenceSetting.Group.Count", this.groupItems.Count);
            // Groups are saved in list order with their IDs, so Load reproduces both the order and
            // the IDs.
            for (int i = 0; i < this.groupItems.Count; i++)
            {
                var item = this.groupItems[i];
                string key = "";

                key = "ExternalReferenceSetting.Group.ID" + i;
                setting.SetValue(key, item.ID);

                key = "ExternalReferenceSetting.Group.Name" + i;
                setting.SetValue(key, item.Name);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Gives item the next free ID and appends it. It counts up from maxID, wraps back to 1
        /// past int.MaxValue or on reaching 0, and skips any ID already in use. Example: maxID 5
        /// with items 6 and 7 present gives 6 (taken), 7 (taken), then 8. With maxID at
        /// int.MaxValue the next value is over the limit, so it becomes 1.
        /// </summary>
        public uint AddNewItem(Item item)
        {
            uint previousMaxID;
            var m = this.maxID;
            this.maxID = m + 1u;
            // The lower check catches uint overflow: a maxID of uint.MaxValue, reachable through
            // Read, Load or the merge, plus 1 wraps to 0.
            if (this.maxID > MaxExternalID || this.maxID < MinExternalID)
            {
                this.maxID = MinExternalID;
            }
            // ContainsID scans the whole list on every step, so each attempt costs time in
            // proportion to the item count.
            if (this.ContainsID(this.maxID))
            {
                do
                {
                    previousMaxID = this.maxID;
                    this.maxID = previousMaxID + 1u;
                    if (this.maxID > MaxExternalID || this.maxID < MinExternalID)
                    {
                        this.maxID = MinExternalID;
                    }
                }
                while (this.ContainsID(this.maxID));
            }
            // The item passed in is changed: its own ID is overwritten before it is stored.
            item.ID = this.maxID;
            this.items.Add(item);
            GC.KeepAlive(this);
            return item.ID;
        }

        /// <summary>
        /// Appends with the item's current ID, without checking for duplicates or updating maxID.
        /// </summary>
        public void AddItem(Item item)
        {
            this.items.Add(item);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// An out-of-range index is ignored silently.
        /// </summary>
        public void Remove(int index)
        {
            if (index >= 0 && index < this.items.Count)
            {
                this.items.RemoveAt(index);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Removes only the items; groups and both counters stay, so IDs given out afterwards
        /// continue from the old maxID.
        /// </summary>
        public void Clear()
        {
            this.items.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したIDを除外する。
        /// </summary>
        /// <param name="ids"></param>
        public void RemoveItemsByIds(IEnumerable<uint> ids)
        {
            // Walks backwards so that RemoveAt never shifts an entry that has not been checked
            // yet. Every item whose ID is in the set goes, including duplicates.
            var set = new HashSet<uint>(ids);
            for (int i = this.items.Count - 1; i >= 0; i--)
            {
                if (!(set.Contains(this.items[i].ID)))
                {
                    continue;
                }
                this.items.RemoveAt(i);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the ID of an existing group with exactly this name, case-sensitive, without
        /// changing anything. Otherwise it counts maxGroupID up past IDs in use and appends a new
        /// group. Example: maxGroupID 2 with group 3 present gives 3 (taken), then 4.
        /// </summary>
        public uint AddGroup(string name)
        {
            var gi = this.FindGroup(name);
            if (gi == null)
            {
                while (true)
                {
                    this.maxGroupID++;
                    // Only the lower bound can trigger, since no uint exceeds MaxExternalGroupID;
                    // it turns the 0 produced by wrapping from uint.MaxValue into 1.
                    if (this.maxGroupID < MinExternalGroupID || this.maxGroupID > MaxExternalGroupID)
                    {
                        this.maxGroupID = MinExternalGroupID;
                    }

                    // 見つからなくなるまで繰り返す
                    if (!this.ContainsGroupID(this.maxGroupID))
                    {
                        break;
                    }
                }

                // なければ新規作成
                gi = new GroupItem();
                gi.ID = this.maxGroupID;
                gi.Name = name;
                this.groupItems.Add(gi);
            }

            GC.KeepAlive(this);
            return gi.ID;
        }

        /// <summary>
        /// Out-of-range indices are ignored. Items keep their GroupName, so GetExternalGroupID
        /// returns 0 for them once no group with that name remains.
        /// </summary>
        public void RemoveGroup(int index)
        {
            if (index >= 0 && index < this.groupItems.Count)
            {
                this.groupItems.RemoveAt(index);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Items keep their GroupName and maxGroupID is kept, so new groups continue from the old
        /// counter.
        /// </summary>
        public void ClearGroup()
        {
            this.groupItems.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したIDを削除する。
        /// </summary>
        /// <param name="ids"></param>
        public void RemoveGroupsByIds(IEnumerable<uint> ids)
        {
            // Same backward removal as RemoveItemsByIds, applied to groups; items that named a
            // removed group keep their GroupName.
            var set = new HashSet<uint>(ids);
            for (int i = this.groupItems.Count - 1; i >= 0; i--)
            {
                if (!(set.Contains(this.groupItems[i].ID)))
                {
                    continue;
                }
                this.groupItems.RemoveAt(i);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Gathers item IDs in list order, skipping any already added, so duplicate IDs appear
        /// once.
        /// </summary>
        public UInt32Collection GetIDs()
        {
            var list = new UInt32Collection();
            foreach (var item in this.items)
            {
                if (!(list.Contains(item.ID)))
                {
                    list.Add(item.ID);
                }
            }
            GC.KeepAlive(this);
            return list;
        }

        public bool ContainsID(uint id)
        {
            foreach (var item in this.items)
            {
                if (item.ID == id)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares ignoring case with string.Compare, which uses the current culture; two null
        /// names count as equal.
        /// </summary>
        public bool ContainsName(string name)
        {
            foreach (var item in this.items)
            {
                if (string.Compare(item.Name, name, true) == 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        public bool ContainsGroupID(uint id)
        {
            foreach (var item in this.groupItems)
            {
                if (item.ID == id)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the item-name lookups, group names match with ordinal, case-sensitive ==, so "A"
        /// and "a" are different groups.
        /// </summary>
        public bool ContainsGroupName(string name)
        {
            foreach (var item in this.groupItems)
            {
                if (item.Name == name)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Exact ordinal match, so the same file written with different case, or as a relative
        /// instead of an absolute path, is not found.
        /// </summary>
        public bool ContainsFileName(string filename)
        {
            foreach (var item in this.items)
            {
                if (item.FileName == filename)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gives the Enabled flag of the first item whose name matches ignoring case. A missing
        /// name also gives false, so the result cannot tell "absent" from "disabled".
        /// </summary>
        public bool EnabledName(string name)
        {
            foreach (var item in this.items)
            {
                if (string.Compare(item.Name, name, true) == 0)
                {
                    GC.KeepAlive(this);
                    return item.Enabled;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first item with the ID, or null; the merge relies on the null to decide
        /// between update and append.
        /// </summary>
        public Item Find(uint id)
        {
            foreach (var item in this.items)
            {
                if (item.ID == id)
                {
                    GC.KeepAlive(this);
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// First match ignoring case under the current culture, as in ContainsName.
        /// </summary>
        public Item Find(string name)
        {
            foreach (var item in this.items)
            {
                if (string.Compare(item.Name, name, true) == 0)
                {
                    GC.KeepAlive(this);
                    return item;
                }
            }
            return null;
        }

        public GroupItem FindGroup(uint id)
        {
            foreach (var item in this.groupItems)
            {
                if (item.ID == id)
                {
                    GC.KeepAlive(this);
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Exact, case-sensitive match; AddGroup uses it to avoid creating a second group with the
        /// same name.
        /// </summary>
        public GroupItem FindGroup(string name)
        {
            foreach (var item in this.groupItems)
            {
                if (item.Name == name)
                {
                    GC.KeepAlive(this);
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Items whose IDs appear in externalIDs come first in that order, and all others follow.
        /// List.Sort is not stable, so the relative order of items missing from externalIDs may
        /// change.
        /// </summary>
        public void Sort(IList<uint> externalIDs)
        {
            this.items.Sort(new ExternalReferenceSettingItemComparer(externalIDs));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same ordering rule for groups, taken from groupIDs.
        /// </summary>
        public void SortGroup(IList<uint> groupIDs)
        {
            this.groupItems.Sort(new ExternalReferenceSettingGroupItemComparer(groupIDs));      
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Group ID 0 means ungrouped: it selects items whose GroupName is exactly "", while null
        /// names are not matched. An unknown non-zero ID gives an empty list. Matching is by the
        /// group's current name, in item list order.
        /// </summary>
        public List<uint> GetExternalIDs(uint externalGroupID)
        {
            var list = new List<uint>();
            string groupName;
            if (externalGroupID != 0)
            {
                var grouItem = this.FindGroup(externalGroupID);
                if(grouItem ==null)
                {
                    return list;
                }

                groupName = grouItem.Name;
            }
            else
            {
                groupName = "";
            }

            foreach (var item in this.items)
            {
                if (item.GroupName == groupName)
                {
                    list.Add(item.ID);
                }
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Unlike GetIDs, duplicate IDs are kept here, one entry per item.
        /// </summary>
        public List<uint> GetExternalIDs()
        {
            var list = new List<uint>();
            foreach (var item in this.items)
            {
                list.Add(item.ID);
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Resolves the item's GroupName to a group ID, returning 0 when the item or the group
        /// cannot be found. If a group is literally named "", an ungrouped item resolves to that
        /// group's ID instead of 0.
        /// </summary>
        public uint GetExternalGroupID(uint externalID)
        {
            var item = this.Find(externalID);
            if (item == null)
            {
                return 0;
            }

            var grouItem = this.FindGroup(item.GroupName);
            if (grouItem == null)
            {
                return 0;
            }

            return grouItem.ID;
        }

        /// <summary>
        /// Group IDs in list order, which MergeItemsAndGroupsById uses to find groups present only
        /// here.
        /// </summary>
        public List<uint> GetExternalGroupIDs()
        {
            var list = new List<uint>();
            foreach (var item in this.groupItems)
            {
                list.Add(item.ID);
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Hands out the list's own enumerator boxed as IEnumerator, so adding or removing items
        /// while enumerating makes the enumerator throw InvalidOperationException.
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            var enumerator = this.items.GetEnumerator();

            GC.KeepAlive(this);
            return enumerator;
        }

        /// <summary>
        /// Groups are reached through get_Group / GetGroup; the indexer gives items, as get_Item
        /// and the enumerator do.
        /// </summary>
        public GroupItem get_Group(int index)
        {
            // Throws ArgumentOutOfRangeException for a bad index, unlike RemoveGroup.
            var item = this.groupItems[index];
            GC.KeepAlive(this);
            return item;
        }

        /// <summary>指定した位置のグループ</summary>
        public GroupItem GetGroup(int index)
        {
            // Another name for get_Group with the same bounds behaviour.
            return get_Group(index);
        }

        /// <summary>指定した位置の外部参照</summary>
        [System.Runtime.CompilerServices.IndexerName("ReferenceItem")]
        public Item this[int index]
        {
            // The indexer is renamed because the default name, Item, would create a get_Item
            // accessor with the same signature as the get_Item method, which C# rejects; it only
            // forwards to that method.
            get { return get_Item(index); }
        }


        /// <summary>
        /// Orders items by the position of their ID in a caller-supplied list. IDs not in the list
        /// sort after all listed ones, and null items go last. Example: with the list [9, 4], item
        /// 9 has rank 0 and item 4 rank 1, so 1 - 0 = 1 puts 9 first.
        /// </summary>
        private sealed class ExternalReferenceSettingItemComparer : IComparer<Item>
        {
            public ExternalReferenceSettingItemComparer(IList<uint> externalIDs)
            {
                this.externalIdOrder = externalIDs;
            }

            /// <summary>
            /// Holds the caller's list itself rather than a copy, and IndexOf searches it from the
            /// start on every comparison.
            /// </summary>
            private IList<uint> externalIdOrder;

            public int Compare(Item x, Item y)
            {
                // reference comparison
                if (ReferenceEquals(x, y))
                {
                    return 0;
                }

                // nulls last
                if (x == null)
                {
                    return 1;
                }

                if (y == null)
                {
                    return -1;
                }

                var xValue = 0;
                var yValue = 0;
                xValue = this.externalIdOrder.IndexOf(x.ID);
                yValue = this.externalIdOrder.IndexOf(y.ID);

                // Two IDs both missing from the list both get rank -1, so they compare equal here
                // before the missing-last checks.
                if (xValue == yValue)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                if (xValue < 0)
                {
                    return 1;
                }
                if (yValue < 0)
                {
                    return -1;
                }
                // Both ranks are non-negative list positions at this point, so the subtraction
                // cannot overflow.
                return xValue - yValue;               
            }
        }

        /// <summary>
        /// Same ranking for groups by their position in groupIDs: unlisted groups after listed
        /// ones, and nulls last.
        /// </summary>
        private sealed class ExternalReferenceSettingGroupItemComparer : IComparer<GroupItem>
        {
            public ExternalReferenceSettingGroupItemComparer(IList<uint> groupIDs)
            {
                this.externalGroupIdOrder = groupIDs;
            }

            private IList<uint> externalGroupIdOrder;

            public int Compare(GroupItem x, GroupItem y)
            {
                // reference comparison
                if (ReferenceEquals(x, y))
                {
                    return 0;
                }

                // nulls last
                if (x == null)
                {
                    return 1;
                }

                if (y == null)
                {
                    return -1;
                }

                var xValue = 0;
                var yValue = 0;
                xValue = this.externalGroupIdOrder.IndexOf(x.ID);
                yValue = this.externalGroupIdOrder.IndexOf(y.ID);

                // As for items, two unlisted groups compare equal, so their final order is not
                // fixed.
                if (xValue == yValue)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                if (xValue < 0)
                {
                    return 1;
                }
                if (yValue < 0)
                {
                    return -1;
                }
                return xValue - yValue;
            }
        }
    }
}
