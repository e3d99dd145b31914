/*
 * Serializes, deserializes and copies the full state of a RouteInfomationText entity, one partial
 * piece of a class that also handles moving, rotating, scaling and linking. Copy takes fields from
 * another instance of the same type, and Read and Write move the same fields through a keyed
 * DictionaryReader and DictionaryWriter. Each method first delegates to the CommonEntity base and
 * then to the embedded primitive under the "Primitive." prefix, and only then handles this class's
 * own fields. Read and Write must use the same key strings, including the indexed keys built for
 * lists and dictionaries, or the data will not round-trip.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class RouteInfomationText : CommonEntity,
                                       IMove,
                                       IRotate,
                                       IScale,
                                       IReverse,
                                       ICreatePrimitiveList,
                                       IModifyOnAxis,
                                       IModifyPoint,
                                       IModifyAngle,
                                       IDeleteRange,
                                       ICopyToClipboard,
                                       IBaseFloorName,
                                       ILinkExternalEntity,
                                       IAddPoint,
                                       IDeletePoint
    {
        /// <summary>
        /// Copies every field of this class from sourceEntity after the base state is copied. Lists
        /// and dictionaries get new containers, so later edits to the copy do not change the
        /// source's collections.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            // The base copy runs first so that the fields set below are not overwritten by
            // base-level state.
            base.Copy(sourceEntity);

            // If sourceEntity is null or of another type, the cast gives null and only the base
            // state is copied.
            RouteInfomationText source = sourceEntity as RouteInfomationText;

            if (source != null)
            {
                // The primitive is copied into this entity's existing primitive object rather than
                // replaced by a reference to the source's.
                this.primitive.Copy(source.primitive);
                this.stringFormat = source.stringFormat;
                this.externalLinkID = source.externalLinkID;
                this.linkID = source.linkID;
                this.pipeRadius = source.pipeRadius;
                this.originFormat = source.originFormat;
                // A null list stays null, and a non-null list is copied into a new List so the two
                // entities never share one instance.
                this.externalLeadLineEntIDs = source.externalLeadLineEntIDs == null ? null : new List<uint>(source.externalLeadLineEntIDs);
                // leadLineEntIDs is paired by index with externalLeadLineEntIDs, because Write
                // emits "ExtLeadID.i" and "LeadID.i" together for each i. Both lists are therefore
                // copied with the same null handling.
                if (source.leadLineEntIDs == null)
                {
                    this.leadLineEntIDs = null;
                }
                else
                {
                    this.leadLineEntIDs = new List<uint>();
                    this.leadLineEntIDs.AddRange(source.leadLineEntIDs);
                }
                this.arrowLength = source.arrowLength;
                this.positionLink = source.positionLink;
                this.baseAngleMode = source.baseAngleMode;
                this.ductLead = source.ductLead;
                this.alignment = source.alignment;
                this.alignmentManualed = source.alignmentManualed;
                // IsModified is carried over from the source as well, so a copy of a modified
                // entity is also marked as modified.
                this.IsModified = source.IsModified;
                this.isHide = source.isHide;
                this.tentative = source.tentative;

                // The dictionary is rebuilt key by key, so a null source stays null and an empty
                // source yields an empty dictionary rather than null.
                if (source.originFormats != null)
                {
                    this.originFormats = new Dictionary<uint, string>();
                    foreach (uint formatID in source.originFormats.Keys)
                    {
                        this.originFormats[formatID] = source.originFormats[formatID];
                    }
                }
                else
                {
                    this.originFormats = null;
                }
                this.reversePosition = source.reversePosition;
                this.entityTypeName = source.entityTypeName;
                this.leadLineOffset = source.leadLineOffset;
                if (source.leadLinePoints != null)
                {
                    // leadLinePoints is given its own PointArray through Clone instead of sharing
                    // the source's array.
                    this.leadLinePoints = source.leadLinePoints.Clone();
                }
                else
                {
                    this.leadLinePoints = null;
                }
                this.offsetAngle = source.offsetAngle;
                this.textPositionLocked = source.textPositionLocked;
                this.movedLeadLineVector = source.movedLeadLineVector;
                this.useConnectCenter = source.useConnectCenter;

                this.autoAdjustment = source.autoAdjustment;

                // Each LinkageItem is rebuilt with the LinkageItem copy constructor, and each
                // per-entity list is recreated. Neither the dictionary, its lists nor the items
                // are shared with the source.
                if (source.externalLinkageItemDict != null)
                {
                    externalLinkageItemDict = new Dictionary<uint, List<LinkageItem>>();
                    foreach (uint entityID in source.externalLinkageItemDict.Keys)
                    {
                        List<LinkageItem> itemList = new List<LinkageItem>();
                        foreach (LinkageItem item in source.externalLinkageItemDict[entityID])
                        {
                            itemList.Add(new LinkageItem(item));
                        }
                        externalLinkageItemDict[entityID] = itemList;
                    }
                }
                else
                {
                    externalLinkageItemDict = null;
                }
                this.isAutoExtendedDecoration = source.isAutoExtendedDecoration;
                this.extendedDecoration = source.extendedDecoration;
                extendedDecorationSizeW = source.extendedDecorationSizeW;
                extendedDecorationSizeH = source.extendedDecorationSizeH;
                extendedDecorationSpace = source.extendedDecorationSpace;

                this.subStringSize = source.subStringSize;
                this.subStringOffsetX = source.subStringOffsetX;
                this.subStringOffsetY = source.subStringOffsetY;
                this.subStringFormat = source.subStringFormat;
                this.subStringOffsetAllView = source.subStringOffsetAllView;
                // The three sub-string offset tables (subStringOffsets, subString2Offsets and
                // subString3Offsets) follow the same pattern. Null stays null; otherwise a new
                // dictionary is filled with the source's entity-ID/Point pairs, and Add cannot hit
                // a duplicate because the source keys are unique.
                if (source.subStringOffsets == null)
                {
                    this.subStringOffsets = null;
                }
                else
                {
                    this.subStringOffsets = new Dictionary<uint, Point>();
                    foreach (uint entityID in source.subStringOffsets.Keys)
                    {
                        Point point = source.subStringOffsets[entityID];
                        this.subStringOffsets.Add(entityID, point);
                    }
                }

                this.subString2Size = source.subString2Size;
                this.subString2OffsetX = source.subString2OffsetX;
                this.subString2OffsetY = source.subString2OffsetY;
                this.subString2Format = source.subString2Format;
                this.subString2OffsetAllView = source.subString2OffsetAllView;
                if (source.subString2Offsets == null)
                {
                    this.subString2Offsets = null;
                }
                else
                {
                    this.subString2Offsets = new Dictionary<uint, Point>();
                    foreach (uint entityID in source.subString2Offsets.Keys)
                    {
                        Point point = source.subString2Offsets[entityID];
                        this.subString2Offsets.Add(entityID, point);
                    }
                }

                this.subString3Size = source.subString3Size;
                this.subString3OffsetX = source.subString3OffsetX;
                this.subString3OffsetY = source.subString3OffsetY;
                this.subString3Format = source.subString3Format;
                this.subString3OffsetAllView = source.subString3OffsetAllView;
                if (source.subString3Offsets == null)
                {
                    this.subString3Offsets = null;
                }
                else
                {
                    this.subString3Offsets = new Dictionary<uint, Point>();
                    foreach (uint entityID in source.subString3Offsets.Keys)
                    {
                        Point point = source.subString3Offsets[entityID];
                        this.subString3Offsets.Add(entityID, point);
                    }
                }
                this.baseFloorName = source.baseFloorName;
                this.noSortOrder = source.noSortOrder;
                this.isNotLinkedFloorViewState = source.isNotLinkedFloorViewState;
                this.extendedDecorationForBlinkPartition = source.extendedDecorationForBlinkPartition;
            }
        }

        /// <summary>
        /// Restores the entity from a keyed reader in the same order Write emits the fields.
        /// Several fields have fallbacks or defaults for keys that the data may not contain, and
        /// the Read* calls return whether the key was read.
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            string prefixSubStringOffset;
            string postfixSubStringOffset;
            string prefixSubString2Offset;
            string postfixSubString2Offset;
            string prefixSubString3Offset;
            string postfixSubString3Offset;
            // The "Primitive." prefix must match the one used in Write, or the primitive's keys
            // are not found.
            base.Read(reader);
            primitive.Read(reader, "Primitive.");
            reader.ReadString("StringFormat", ref this.stringFormat);
            reader.ReadEnum("Alignment", ref this.alignment);
            reader.ReadBoolean("AlignmentManualed", ref this.alignmentManualed);
            reader.ReadBoolean("IsModified", ref this.IsModified);
            reader.ReadBoolean("IsHide", ref this.isHide);
            reader.ReadBoolean("Tentative", ref this.tentative);

            reader.ReadID("ExternalLinkID", ref this.externalLinkID);
            reader.ReadID("LinkID", ref this.linkID);

            reader.ReadDouble("PipeRadius", ref this.pipeRadius);
            reader.ReadString("OriginFormat", ref this.originFormat);

            // The "LeadIDs" flag decides whether the two lead-line ID lists exist at all. When it
            // is false, both lists are set to null instead of being left empty.
            bool hasLeadLineEntIDs = false;
            reader.ReadBoolean("LeadIDs", ref hasLeadLineEntIDs);
            if (hasLeadLineEntIDs)
            {

                this.externalLeadLineEntIDs = new List<uint>();
                this.leadLineEntIDs = new List<uint>();
                int count1 = 0;
                // One "Count" drives both lists. For example, Count = 2 reads ExtLeadID.0,
                // LeadID.0, ExtLeadID.1 and LeadID.1, and yields two lists of two entries each,
                // aligned by index.
                reader.ReadInt32("Count", ref count1);
                for (int i = 0; i < count1; i++)
                {
                    // The local starts at 0 so that an absent ExtLeadID key adds 0 instead of an
                    // undefined value.
                    uint leadLineEntID = 0;
                    reader.ReadID("ExtLeadID." + i, ref leadLineEntID);
                    externalLeadLineEntIDs.Add(leadLineEntID);
                    // The variable is reset before the second read, so a missing "LeadID.i" key
                    // adds 0 rather than repeating the external ID just read.
                    leadLineEntID = 0;
                    reader.ReadID("LeadID." + i, ref leadLineEntID);
                    leadLineEntIDs.Add(leadLineEntID);
                }
            }
            else
            {
                this.externalLeadLineEntIDs = null;
                this.leadLineEntIDs = null;
            }

            reader.ReadDouble("ArrowLength", ref this.arrowLength);

            reader.ReadBoolean("PositionLink", ref this.positionLink);

            // When "BaseAngleMode" cannot be read, the mode is derived from the boolean
            // "HorizontalMode" instead: true gives Horizon, and false or a missing key gives
            // Parallel.
            if(!reader.ReadEnum("BaseAngleMode", ref this.baseAngleMode))
            {
                // 以前の矢印方向の方法を継承する
                bool isAnker = false;
                reader.ReadBoolean("HorizontalMode", ref isAnker);
                if(isAnker)
                {
                    this.baseAngleMode = BaseAngleModeType.Horizon;
                }
                else
                {
                    this.baseAngleMode = BaseAngleModeType.Parallel;
                }
            }
            reader.ReadEnum("DuctLead", ref this.ductLead);


            // originFormats is replaced only when the count key is present and positive. With a
            // missing or zero count, the field keeps whatever value it held before Read.
            int originFormatCount = 0;
            if (reader.ReadInt32("originFormatCount", ref originFormatCount))
            {
                if (originFormatCount > 0)
                {
                    string format;
                    this.originFormats = new Dictionary<uint, string>();
                    uint entityID = 0;
                    for (int i = 0; i < originFormatCount; i++)
                    {
                        format = null;
                        reader.ReadID("orgFormatID." + i, ref entityID);
                        reader.ReadString("orgFormat." + i, ref format);
                        // Dictionary.Add throws if the same entity ID appears twice among the
                        // indexed entries, so the stored IDs are expected to be distinct.
                        originFormats.Add(entityID, format);
                    }
                }
            }
            reader.ReadBoolean("ReversePosition", ref reversePosition);
            reader.ReadString("EntityTypeName", ref entityTypeName);
            reader.ReadPoint("LeadLineOffset", ref leadLineOffset);

            // The lead-line points are rebuilt only when the enable flag is true. With the flag
            // false or missing, leadLinePoints ends up null, and an enabled flag with count 0
            // yields an empty PointArray.
            bool leadLinePointsEnable = false;
            reader.ReadBoolean("LeadLinePointsEnable", ref leadLinePointsEnable);
            if (leadLinePointsEnable)
            {
                this.leadLinePoints = new PointArray();
                int count = 0;
                reader.ReadInt32("LeadLinePointsCount", ref count);
                for (int i = 0; i < count; i++)
                {
                    // Each point starts as Point.Empty, so a missing "LeadLinePointsN" key still
                    // adds an entry and keeps the count.
                    Point point = Point.Empty;
                    reader.ReadPoint("LeadLinePoints" + i, ref point);
                    leadLinePoints.Add(point);
                }
            }
            else
            {
                this.leadLinePoints = null;
            }

            reader.ReadDouble("OffsetAngle", ref offsetAngle);
            reader.ReadBoolean("TextPositionLocked", ref textPositionLocked);
            reader.ReadPoint("MovedLeadLineVector", ref movedLeadLineVector);
            // When the key is missing, UseConnectCenter is explicitly forced to false, so the
            // result does not depend on the value the field held before Read; AutoAdjustment below
            // is handled the same way.
            if (!reader.ReadBoolean("UseConnectCenter", ref useConnectCenter))
            {
                useConnectCenter = false;
            }

            if (!reader.ReadBoolean("AutoAdjustment", ref autoAdjustment))
            {
                autoAdjustment = false;
            }

            // The external linkage table is stored as "extLinkItemN" holding an entity ID,
            // "extLinkItemN.Count", and per-item keys "extLinkItemN.M.Name", ".ID", ".P1" and
            // ".P2". The dictionary is created only when extLinkItemCount is positive.
            int extLinkItemCount = 0;
            if (reader.ReadInt32("extLinkItemCount", ref extLinkItemCount))
            {
                if (extLinkItemCount > 0)
                {
                    externalLinkageItemDict = new Dictionary<uint, List<LinkageItem>>();
                    for (int i = 0; i < extLinkItemCount; i++)
                    {
                        string prefix = "extLinkItem" + i.ToString();
                        uint entityID = 0;
                        reader.ReadID(prefix, ref entityID);
                        // Entries whose entity ID reads as 0 are skipped entirely, together with
                        // their items.
                        if (entityID > 0)
                        {
                            int count = 0;
                            if (reader.ReadInt32(prefix + ".Count", ref count))
                            {
                                if (count > 0)
                                {
                                    List<LinkageItem> linkageItemList = new List<LinkageItem>();
                                    for (int j = 0; j < count; j++)
                                    {
                                        string prefixItem = prefix + "." + j.ToString();
                                        LinkageItem item = new LinkageItem();
                                        reader.ReadString(prefixItem + ".Name", ref item.Name);
                                        reader.ReadID(prefixItem + ".ID", ref item.ID);
                                        reader.ReadString(prefixItem + ".P1", ref item.Parameter1);
                                        reader.ReadString(prefixItem + ".P2", ref item.Parameter2);
                                        linkageItemList.Add(item);
                                    }
                                    // An entity is added only when its item count is present and
                                    // positive, so an ID with zero items leaves no empty list in
                                    // the dictionary.
                                    externalLinkageItemDict[entityID] = linkageItemList;
                                }
                            }
                        }
                    }
                }
            }

            reader.ReadBoolean("IsAutoExtendedDecoration", ref isAutoExtendedDecoration);
            reader.ReadEnum("ExtendedDecoration", ref extendedDecoration);
            reader.ReadDouble("ExtendedDecorationSizeW", ref extendedDecorationSizeW);
            reader.ReadDouble("ExtendedDecorationSizeH", ref extendedDecorationSizeH);
            reader.ReadDouble("ExtendedDecorationSpace", ref extendedDecorationSpace);
            reader.ReadDouble("SubStringSize", ref subStringSize);
            reader.ReadDouble("SubStringOffsetX", ref subStringOffsetX);
            reader.ReadDouble("SubStringOffsetY", ref subStringOffsetY);
            reader.ReadString("SubStringFormat", ref subStringFormat);
            reader.ReadPoint("SubStringOffsetAllView", ref subStringOffsetAllView);
            // count4 is reused for all three offset tables, and each block runs only when its
            // ReadInt32 call succeeds. A missing or zero count leaves that table as it was before
            // Read.
            int count4 = 0;
            // These key names start with a valvavan, unlike the fields around them. They must match
            // Write character for character, or the offsets are silently lost.
            if (reader.ReadInt32(".SubStringOffsetsCount", ref count4))
            {
                if (count4 > 0)
                {
                    subStringOffsets = new Dictionary<uint, Point>();
                    for (int i = 0; i < count4; i++)
                    {
                        uint subStringId = 0;
                        Point value3 = Point.Empty;
                        postfixSubStringOffset = ".ID";
                        reader.ReadID(".SubStringOffsets" + i + postfixSubStringOffset, ref subStringId);
                        prefixSubStringOffset = ".Offset";
                        reader.ReadPoint(".SubStringOffsets" + i + prefixSubStringOffset, ref value3);
                        // The indexer is used here rather than Add, so if an ID repeats, the later
                        // offset overwrites the earlier one instead of throwing.
                        subStringOffsets[subStringId] = value3;
                    }
                }
            }

            // The second sub-string block mirrors the first: size, X/Y offsets, format and the
            // all-view offset, followed by the per-entity offset table under ".SubString2Offsets"
            // keys.
            reader.ReadDouble("SubString2Size", ref subString2Size);
            reader.ReadDouble("SubString2OffsetX", ref subString2OffsetX);
            reader.ReadDouble("SubString2OffsetY", ref subString2OffsetY);
            reader.ReadString("SubString2Format", ref subString2Format);
            reader.ReadPoint("SubString2OffsetAllView", ref subString2OffsetAllView);
            if (reader.ReadInt32(".SubString2OffsetsCount", ref count4))
            {
                if (count4 > 0)
                {
                    subString2Offsets = new Dictionary<uint, Point>();
                    for (int i = 0; i < count4; i++)
                    {
                        uint subString2Id = 0;
                        Point value3 = Point.Empty;
                        postfixSubString2Offset = ".ID";
                        reader.ReadID(".SubString2Offsets" + i + postfixSubString2Offset, ref subString2Id);
                        prefixSubString2Offset = ".Offset";
                        reader.ReadPoint(".SubString2Offsets" + i + prefixSubString2Offset, ref value3);
                        subString2Offsets[subString2Id] = value3;
                    }
                }
            }

            // The third sub-string block has the same layout, with keys that use "SubString3" and
            // ".SubString3Offsets".
            reader.ReadDouble("SubString3Size", ref subString3Size);
            reader.ReadDouble("SubString3OffsetX", ref subString3OffsetX);
            reader.ReadDouble("SubString3OffsetY", ref subString3OffsetY);
            reader.ReadString("SubString3Format", ref subString3Format);
            reader.ReadPoint("SubString3OffsetAllView", ref subString3OffsetAllView);
            if (reader.ReadInt32(".SubString3OffsetsCount", ref count4))
            {
                if (count4 > 0)
                {
                    subString3Offsets = new Dictionary<uint, Point>();
                    for (int i = 0; i < count4; i++)
                    {
                        uint subString3Id = 0;
                        Point value3 = Point.Empty;
                        postfixSubString3Offset = ".ID";
                        reader.ReadID(".SubString3Offsets" + i + postfixSubString3Offset, ref subString3Id);
                        prefixSubString3Offset = ".Offset";
                        reader.ReadPoint(".SubString3Offsets" + i + prefixSubString3Offset, ref value3);
                        subString3Offsets[subString3Id] = value3;
                    }
                }
            }

            reader.ReadString("BaseFloorName", ref baseFloorName);
            reader.ReadBoolean("NoSortOrder", ref noSortOrder);
            // 新規追加した値は、デフォルトで階別表示状態としておく
            this.isNotLinkedFloorViewState = true;
            // The field is preset to true before this read, so if the reader leaves the ref
            // unchanged for an absent key, the field comes out true.
            reader.ReadBoolean("IsNotLinkedFloorViewState", ref isNotLinkedFloorViewState);
            reader.ReadEnum("ExtendedDecorationForBlinkPartition", ref extendedDecorationForBlinkPartition);

            // GC.KeepAlive keeps this instance reachable until the end of the method.
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Writes every field under the keys that Read expects. For lists and dictionaries it emits
        /// the indexed entries first and the count or flag after them, and Read looks these up by
        /// key regardless of that order.
        /// </summary>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            primitive.Write(writer, "Primitive.");
            writer.WriteString("StringFormat", this.stringFormat);
            writer.WriteEnum("Alignment", this.alignment);
            writer.WriteBoolean("AlignmentManualed", this.alignmentManualed);
            writer.WriteBoolean("IsModified", this.IsModified);
            writer.WriteBoolean("IsHide", this.isHide);
            writer.WriteBoolean("Tentative", this.tentative);
            writer.WriteID("ExternalLinkID", this.externalLinkID);
            writer.WriteID("LinkID", this.linkID);
            writer.WriteDouble("PipeRadius", this.pipeRadius);
            writer.WriteString("OriginFormat", this.originFormat);

            // The flag and the count both come from leadLineEntIDs alone, and the loop indexes
            // externalLeadLineEntIDs with the same i. The two lists must therefore have at least
            // the same length whenever leadLineEntIDs is non-null.
            bool leadIDsEnabled = this.leadLineEntIDs != null;
            writer.WriteBoolean("LeadIDs", leadIDsEnabled);
            if (leadIDsEnabled)
            {
                writer.WriteInt32("Count", this.leadLineEntIDs.Count);
                for (int i = 0; i < this.leadLineEntIDs.Count; i++)
                {
                    writer.WriteID("ExtLeadID." + i, this.externalLeadLineEntIDs[i]);
                    writer.WriteID("LeadID." + i, this.leadLineEntIDs[i]);
                }
            }
            writer.WriteDouble("ArrowLength", this.arrowLength);
            writer.WriteBoolean("PositionLink", this.positionLink);
            writer.WriteEnum("BaseAngleMode", this.baseAngleMode);
            writer.WriteEnum("DuctLead", this.ductLead);

            // Entries are numbered by enumeration order rather than by entity ID. For example,
            // keys {7, 3} are written as orgFormatID.0 = 7 and orgFormatID.1 = 3, followed by
            // originFormatCount = 2. A null or empty dictionary writes only originFormatCount = 0.
            int originFormatCount = 0;
            if (this.originFormats != null && this.originFormats.Count > 0)
            {
                foreach (uint entityID in this.originFormats.Keys)
                {
                    writer.WriteID("orgFormatID." + originFormatCount, entityID);
                    writer.WriteString("orgFormat." + originFormatCount, this.originFormats[entityID]);
                    originFormatCount++;
                }
            }
            writer.WriteInt32("originFormatCount", originFormatCount);
            writer.WriteBoolean("ReversePosition", this.reversePosition);
            writer.WriteString("EntityTypeName", this.entityTypeName);
            writer.WritePoint("LeadLineOffset", this.leadLineOffset);

            // A null leadLinePoints writes only LeadLinePointsEnable = false. Read then sets the
            // field to null, which keeps null distinct from an empty array.
            if(this.leadLinePoints != null)
            {
                int count = this.leadLinePoints.Count;
                for (int i = 0; i < count; i++)
                {
                    Point point = this.leadLinePoints[i];
                    writer.WritePoint("LeadLinePoints" + i, point);
                }
                writer.WriteInt32("LeadLinePointsCount", count);
                writer.WriteBoolean("LeadLinePointsEnable", true);
            }
            else
            {
                writer.WriteBoolean("LeadLinePointsEnable", false);
            }
            writer.WriteDouble("OffsetAngle", offsetAngle);
            writer.WriteBoolean("TextPositionLocked", textPositionLocked);
            writer.WritePoint("MovedLeadLineVector", movedLeadLineVector);
            writer.WriteBoolean("UseConnectCenter", useConnectCenter);
            writer.WriteBoolean("AutoAdjustment", autoAdjustment);
            // For example, {5: [a, b]} writes extLinkItem0 = 5, the four keys each for
            // extLinkItem0.0 and extLinkItem0.1, extLinkItem0.Count = 2, and finally
            // extLinkItemCount = 1.
            if (externalLinkageItemDict != null)
            {
                int number = 0;
                foreach (uint entityID in externalLinkageItemDict.Keys)
                {
                    string prefix = "extLinkItem" + number;
                    writer.WriteID(prefix, entityID);
                    int itemCount = 0;
                    foreach (LinkageItem item in externalLinkageItemDict[entityID])
                    {
                        string prefixItem = prefix + "." + itemCount;
                        writer.WriteString(prefixItem + ".Name", item.Name);
                        writer.WriteID(prefixItem + ".ID", item.ID);
                        writer.WriteString(prefixItem + ".P1", item.Parameter1);
                        writer.WriteString(prefixItem + ".P2", item.Parameter2);
                        itemCount++;
                    }
                    writer.WriteInt32(prefix + ".Count", itemCount);
                    number++;
                }
                writer.WriteInt32("extLinkItemCount", number);
            }
            else
            {
                // A null table is written as a zero count, which Read treats as no table and
                // leaves externalLinkageItemDict unchanged.
                writer.WriteInt32("extLinkItemCount", 0);
            }
            writer.WriteBoolean("IsAutoExtendedDecoration", isAutoExtendedDecoration);
            writer.WriteEnum("ExtendedDecoration", extendedDecoration);
            writer.WriteDouble("ExtendedDecorationSizeW", extendedDecorationSizeW);
            writer.WriteDouble("ExtendedDecorationSizeH", extendedDecorationSizeH);
            writer.WriteDouble("ExtendedDecorationSpace", extendedDecorationSpace);
            writer.WriteDouble("SubStringSize", subStringSize);
            writer.WriteDouble("SubStringOffsetX", subStringOffsetX);
            writer.WriteDouble("SubStringOffsetY", subStringOffsetY);
            writer.WriteString("SubStringFormat", subStringFormat);
            writer.WritePoint("SubStringOffsetAllView", subStringOffsetAllView);
            // When subStringOffsets is null, no ".SubStringOffsetsCount" key is written at all.
            // Read then finds no count and does not touch the field.
            if (subStringOffsets != null)
            {
                int count = 0;
                string postfix;
                string prefix;
                foreach (uint entityID in subStringOffsets.Keys)
                {
                    postfix = ".ID";
                    writer.WriteID(".SubStringOffsets" + count + postfix, entityID);
                    Point point = subStringOffsets[entityID];
                    prefix = ".Offset";
                    writer.WritePoint(".SubStringOffsets" + count + prefix, point);
                    count++;
                }
                writer.WriteInt32(".SubStringOffsetsCount", count);
            }

            writer.WriteDouble("SubString2Size", subString2Size);
            writer.WriteDouble("SubString2OffsetX", subString2OffsetX);
            writer.WriteDouble("SubString2OffsetY", subString2OffsetY);
            writer.WriteString("SubString2Format", subString2Format);
            writer.WritePoint("SubString2OffsetAllView", subString2OffsetAllView);
            // Same layout as the first table, under ".SubString2Offsets" + index +
            // ".ID"/".Offset", with the count written last.
            if (subString2Offsets != null)
            {
                int count2 = 0;
                string stringprepostfix2;
                string stringpreprefix2;
                foreach (uint entityID in subString2Offsets.Keys)
                {
                    stringprepostfix2 = ".ID";
                    writer.WriteID(".SubString2Offsets" + count2 + stringprepostfix2, entityID);
                    Point point = subString2Offsets[entityID];
                    stringpreprefix2 = ".Offset";
                    writer.WritePoint(".SubString2Offsets" + count2 + stringpreprefix2, point);
                    count2++;
                }
                writer.WriteInt32(".SubString2OffsetsCount", count2);
            }

            writer.WriteDouble("SubString3Size", subString3Size);
            writer.WriteDouble("SubString3OffsetX", subString3OffsetX);
            writer.WriteDouble("SubString3OffsetY", subString3OffsetY);
            writer.WriteString("SubString3Format", subString3Format);
            writer.WritePoint("SubString3OffsetAllView", subString3OffsetAllView);
            // Same layout again, for the third table under ".SubString3Offsets" keys.
            if (subString3Offsets != null)
            {
                int count3 = 0;
                string prepostfix;
                string prepreprefix;
                foreach (uint entityID in subString3Offsets.Keys)
                {
                    prepostfix = ".ID";
                    writer.WriteID(".SubString3Offsets" + count3 + prepostfix, entityID);
                    Point point = subString3Offsets[entityID];
                    prepreprefix = ".Offset";
                    writer.WritePoint(".SubString3Offsets" + count3 + prepreprefix, point);
                    count3++;
                }
                writer.WriteInt32(".SubString3OffsetsCount", count3);
            }
            writer.WriteString("BaseFloorName", baseFloorName);
            writer.WriteBoolean("NoSortOrder", noSortOrder);
            // This value is always written, so the true default that Read applies only matters for
            // data that lacks the key.
            writer.WriteBoolean("IsNotLinkedFloorViewState", isNotLinkedFloorViewState);
            writer.WriteEnum("ExtendedDecorationForBlinkPartition", extendedDecorationForBlinkPartition);

            // As in Read, this keeps the instance reachable until all fields have been written.
            GC.KeepAlive(this);
        }
    }
}
