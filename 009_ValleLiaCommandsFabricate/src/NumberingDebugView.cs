/*
 * OnInitialize reads the numbering kind and classification from the command words and collects
 * target entity keys from the arguments. For each target, OnStart builds a numbering block and
 * turns it into display state: blinking IDs, pen and fixed colours, text-mark rubber items and a
 * parts-search list. That state is held by the document and by the command's rubber list, and
 * OnEnd takes down the document side. One AddRubber overload wraps a single TextMark in a coloured
 * rubber item. The other centres the view on a numbering item and labels its parent and branch
 * connections.
 */
namespace ValleLia.Commands.Fabricate
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using ValleLia.Commands;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.Facility;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Tools;
    using Point = ValleLia.Math.Point;
    using StringConvert = ValleLia.Math.StringConvert;

    /// <summary>
    /// Diagnostic command for a numbering run. For each target it highlights the numbering block's
    /// first item, its last and sub-first connections, and the item that holds the target, and
    /// labels the connection points. It also lists the target item's facility entities in the parts
    /// search panel.
    /// </summary>
    public class NumberingDebugView : Command
    {
        /// <summary>
        /// Filled only in OnInitialize, which returns false when it ends up empty.
        /// </summary>
        private EntityKeySet targetEntityKeySet;
        private NumberingKind numberingKind;
        /// <summary>
        /// Parsed from cmd[4]. OnStart passes it to CreateNumberingBlock for every target.
        /// </summary>
        private NumberingClassification numberingClassification;

        public NumberingDebugView()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // cmd[3] and cmd[4] are read below, so at least five entries are required.
            if (cmd.Length < 5)
            {
                return false;
            }

            // The command words are positional: cmd[3] holds the kind and cmd[4] the
            // classification.
            this.numberingKind = StringConvert.ToEnum<NumberingKind>(cmd[3]);
            this.numberingClassification = StringConvert.ToEnum<NumberingClassification>(cmd[4]);

            // 初期状態セット, selectEntityは無視
            this.targetEntityKeySet = new EntityKeySet();
            // args[0] is skipped. Each later argument must parse to at least two numbers, which
            // form one EntityKey; arguments with fewer numbers are dropped silently.
            for (int i = 1; i < args.Length; i++)
            {
                // For example, an argument that parses to {3, 1205, 7} becomes EntityKey(3, 1205),
                // and the 7 is dropped.
                var uints = StringConvert.ToUInt32Array(args[i]);
                if (uints.Length >= 2)
                {
                    var entityKey = new EntityKey(uints[0], uints[1]);
                    this.targetEntityKeySet.Add(entityKey);
                }
            }

            // With no parsed target the command does not start.
            return this.targetEntityKeySet.Count == 0 ? false : true;
        }

        /// <summary>
        /// Display state for all targets is built in one pass. Blinking and the search panel are
        /// then applied once, after the loop.
        /// </summary>
        public override void OnStart()
        {
            // Rubber items left from an earlier run are cleared before new ones are added.
            this.ClearRubberItem();

            // Gathers entity IDs under their external IDs for a single SetBlinkEntities call after
            // the loop.
            UInt32CollectionDictionary blinkIdsDictionary = new UInt32CollectionDictionary();
            // Gets one entry per facility entity of each target's current item. Its count decides
            // whether the search panel and the final LookAt are applied.
            var searchItems = new List<PartsSearchPanel.SearchItem>();
            // Base points of every target, including targets that yield no numbering block, are
            // averaged into the final look-at point.
            var lookedPointArray = new PointArray();

            // Shared by both connection loops and reset to null before each
            // TryGetNumberingItemAtEntityKey call, so a failed lookup never reuses an earlier
            // item.
            NumberingItem subFirstNumberingItem = null;

            // Declared outside the loop, but overwritten for each facility entity before it is
            // read.
            string targetName = null;
            // Targets are handled in set order. Where blocks overlap, a later target's colours
            // overwrite an earlier one's.
            foreach (var targetEntityKey in this.targetEntityKeySet)
            {
                Point basePoint = ((ValleLia.Entities.Entity)this.FindEntity(targetEntityKey)).BasePoint;
                lookedPointArray.Add(basePoint);

                var numberingClassification = this.numberingClassification;
                // Built anew for each target, so two targets in the same block build it twice and
                // colour its entities twice.
                var numberingBlock = NumberingUtility.CreateNumberingBlock(this.Database, targetEntityKey, numberingClassification, true);

                // The target's base point has already been recorded, so a skipped target still
                // shifts the final view centre.
                if (numberingBlock == null)
                {
                    continue;
                }

                // Every entity of the block blinks and gets FlowDisp set to "True", the text of
                // true.ToString().
                foreach (var entityKey in numberingBlock.EntityKeySet)
                {
                    // Keys are grouped by ExternalID, so keys with the same EntityID but different
                    // ExternalID stay apart.
                    blinkIdsDictionary.Add(entityKey.ExternalID, entityKey.EntityID);

                    // Only facility entities get the parameter; other entities just blink.
                    var facilityEntity = this.FindEntity(entityKey) as FacilityEntity;
                    if (facilityEntity != null)
                    {
                        facilityEntity.SetParameter("FlowDisp", true.ToString());
                    }
                }

                {
                    // Every entity of the first item is recoloured, but sequenceNo limits the
                    // label to the first entity. All labels share the block's single
                    // FirstConnectInfo point.
                    var sequenceNo = 0;
                    foreach (var entityKey in numberingBlock.FirstItem.EntityKeySet)
                    {
                        // The same value on every pass, and only the first pass uses it.
                        var connectInfo = numberingBlock.FirstConnectInfo;
                        {
                            // The pen colour and blink flag are set on the entity objects. The
                            // fixed colour below goes through the document instead.
                            var entity = (ValleLia.Entities.Entity)this.FindEntity(entityKey);
                            // Pen colour 97 marks first and sub-first items; last-connection items
                            // use 5 to tell them apart.
                            entity.PenColor = 97;
                            entity.Paint = PaintFlags.Blink;

                            if (sequenceNo == 0)
                            {
                                var textMark = new TextMark();
                                {
                                    {
                                        {
                                            {
                                                // The label is anchored at the connection point, not
                                                // at the entity's base point.
                                                var connectPoint = connectInfo.ConnectPoint;
                                                {
                                                    textMark.BasePoint = connectPoint;
                                                }
                                            }
                                            {
                                                {
                                                    // The orientation comes from the viewport that is
                                                    // current while OnStart runs.
                                                    var viewport = this.CurrentViewport;
                                                    {
                                                        var normal = viewport.Normal;
                                                        {
                                                            textMark.Normal = normal;
                                                        }
                                                    }
                                                }
                                                {
                                                    {
                                                        var viewport = this.CurrentViewport;
                                                        {
                                                            var vector = viewport.Vector;
                                                            {
                                                                textMark.Vector = vector;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        {
                                            // (1, 1) normalised to about (0.707, 0.707) gives a
                                            // 45° lead line, the same for every label in this
                                            // command.
                                            var leadLineVector = Point.XVector + Point.YVector;
                                            {
                                                {
                                                    var unitVector = leadLineVector.UnitVector();
                                                    {
                                                        textMark.LeadLineVector = unitVector;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Length 120 is shared by the FirstConnectInfo,
                                    // LastConnectInfo and SubFirstConnectInfo labels.
                                    textMark.Length = 120d;

                                    {
                                        var text = "FirstConnectInfo";
                                        {
                                            textMark.Text = text;
                                        }
                                    }
                                }

                                {
                                    // The first connection and the sub-first labels are green,
                                    // last connections are blue, and item connections are
                                    // orange-red.
                                    var color = Color.Green;
                                    {
                                        // The TextMark overload adds one visible rubber item for
                                        // each label.
                                        this.AddRubber(textMark, color);
                                    }
                                }
                            }

                            sequenceNo++;
                        }
                    }
                }

                {
                    // One blue label per last connection, indexed by sequenceNo. A connection
                    // whose owner is not in this block gets no colour and no label.
                    for (var sequenceNo = 0; sequenceNo < numberingBlock.LastConnectInfoCount; sequenceNo++)
                    {
                        // Indexes run from 0 to LastConnectInfoCount - 1. For example, a count of
                        // 3 gives labels LastConnectInfo[0] to LastConnectInfo[2], minus any whose
                        // owner lookup fails.
                        var connectInfo = numberingBlock.get_LastConnectInfo(sequenceNo);
                        subFirstNumberingItem = null;
                        var targetEntityKey2 = connectInfo.OwnerEntityKey;
                        // The connection is matched to an item by its owner key, so the colour
                        // goes on the item that owns the connection point.
                        if (numberingBlock.TryGetNumberingItemAtEntityKey(targetEntityKey2, ref subFirstNumberingItem))
                        {
                            // Every entity of this item is coloured, but the label is added once
                            // per connection, not once per entity.
                            foreach (var entityKey in subFirstNumberingItem.EntityKeySet)
                            {
                                var entity = (ValleLia.Entities.Entity)this.FindEntity(entityKey);
                                entity.PenColor = 5;
                                entity.Paint = PaintFlags.Blink;
                            }

                            {
                                var textMark = new TextMark();
                                {
                                    {
                                        {
                                            {
                                                var connectPoint = connectInfo.ConnectPoint;
                                                {
                                                    textMark.BasePoint = connectPoint;
                                                }
                                            }
                                            {
                                                {
                                                    var viewport = this.CurrentViewport;
                                                    {
                                                        var normal = viewport.Normal;
                                                        {
                                                            textMark.Normal = normal;
                                                        }
                                                    }
                                                }
                                                {
                                                    {
                                                        var viewport = this.CurrentViewport;
                                                        {
                                                            var vector = viewport.Vector;
                                                            {
                                                                textMark.Vector = vector;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        {
                                            var leadLineVector = Point.XVector + Point.YVector;
                                            {
                                                {
                                                    var unitVector = leadLineVector.UnitVector();
                                                    {
                                                        textMark.LeadLineVector = unitVector;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    textMark.Length = 120d;

                                    {
                                        // The index is the loop position, so LastConnectInfo[1]
                                        // still names the second connection when the first one was
                                        // skipped.
                                        var text = $"LastConnectInfo[{sequenceNo}]";
                                        {
                                            textMark.Text = text;
                                        }
                                    }
                                }

                                {
                                    // Blue sets last connections apart from the green first and
                                    // sub-first labels.
                                    var color = Color.Blue;
                                    {
                                        this.AddRubber(textMark, color);
                                    }
                                }
                            }
                        }
                    }
                }

                {
                    // Sub-first items are coloured like the first item. Each gets one green label,
                    // placed on its first entity only.
                    for (var sequenceNo = 0; sequenceNo < numberingBlock.SubFirstConnectInfoCount; sequenceNo++)
                    {
                        // Same lookup as in the last-connection loop, reusing the shared item
                        // variable.
                        var connectInfo = numberingBlock.get_SubFirstConnectInfo(sequenceNo);
                        subFirstNumberingItem = null;
                        var targetEntityKey2 = connectInfo.OwnerEntityKey;
                        if (numberingBlock.TryGetNumberingItemAtEntityKey(targetEntityKey2, ref subFirstNumberingItem))
                        {
                            {
                                // Counts entities within this item only; the outer sequenceNo
                                // names the connection in the label.
                                var sequenceNo2 = 0;
                                foreach (var entityKey in subFirstNumberingItem.EntityKeySet)
                                {
                                    var entity = (ValleLia.Entities.Entity)this.FindEntity(entityKey);
                                    // This loop runs after the last-connection loop, so an entity
                                    // that got 5 there ends up with 97 if it also belongs to a
                                    // sub-first item.
                                    entity.PenColor = 97;
                                    entity.Paint = PaintFlags.Blink;

                                    if (sequenceNo2 == 0)
                                    {
                                        var textMark = new TextMark();
                                        {
                                            {
                                                {
                                                    {
                                                        var connectPoint = connectInfo.ConnectPoint;
                                                        {
                                                            textMark.BasePoint = connectPoint;
                                                        }
                                                    }
                                                    {
                                                        {
                                                            var viewport = this.CurrentViewport;
                                                            {
                                                                var normal = viewport.Normal;
                                                                {
                                                                    textMark.Normal = normal;
                                                                }
                                                            }
                                                        }
                                                        {
                                                            {
                                                                var viewport = this.CurrentViewport;
                                                                {
                                                                    var vector = viewport.Vector;
                                                                    {
                                                                        textMark.Vector = vector;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                {
                                                    var leadLineVector = Point.XVector + Point.YVector;
                                                    {
                                                        {
                                                            var unitVector = leadLineVector.UnitVector();
                                                            {
                                                                textMark.LeadLineVector = unitVector;
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            textMark.Length = 120d;

                                            {
                                                // For example, the third sub-first connection is
                                                // labelled SubFirstConnectInfo[2].
                                                var text = $"SubFirstConnectInfo[{sequenceNo}]";
                                                {
                                                    textMark.Text = text;
                                                }
                                            }
                                        }

                                        {
                                            var color = Color.Green;
                                            {
                                                this.AddRubber(textMark, color);
                                            }
                                        }
                                    }

                                    sequenceNo2++;
                                }
                            }
                        }
                    }
                }
                {
                    // The item holding the target is drawn last. Fix colour 10 and the search list
                    // apply to its entities only.
                    var currentItem = numberingBlock[targetEntityKey];
                    // A null item skips the fixed colour, the search entries and the item labels
                    // for this target.
                    if (currentItem != null)
                    {
                        {
                            var name = string.Empty;
                            {
                                // The listed name always comes from the Fabricate classification,
                                // whatever classification was requested. It stays empty when no
                                // key is found.
                                var numberingKeyFabricate = NumberingUtility.GetNumberingKey(this.Database, targetEntityKey, NumberingClassification.Fabricate);
                                if (numberingKeyFabricate != null)
                                {
                                    {
                                        name = numberingKeyFabricate.NameAndNumber;
                                    }
                                }
                            }
                            // Every entity of the current item gets fixed colour 10 through the
                            // document, which OnEnd clears with ReSetEntityFixColor.
                            foreach (var blinkEntityKey in currentItem.EntityKeySet)
                            {
                                ((ValleLia.Drawing.Document)this.Document).SetEntityFixColor(blinkEntityKey.ExternalID, blinkEntityKey.EntityID, (short)10);

                                var facilityEntity = this.FindEntity(blinkEntityKey) as FacilityEntity;
                                // Non-facility entities keep the fixed colour but get no search
                                // entry.
                                if (facilityEntity != null)
                                {
                                    {
                                        // Starts as the type name; GetParameter receives it by ref
                                        // and may replace it with the "略号" value.
                                        targetName = facilityEntity.EntityTypeName;
                                        facilityEntity.GetParameter("略号", ref targetName);
                                    }

                                    {
                                        var item = new PartsSearchPanel.SearchItem();
                                        {
                                            item.BasePoint = facilityEntity.BasePoint;
                                            item.Box = facilityEntity.GetBoundingBox();
                                            item.ID = facilityEntity.ID;
                                            item.LayoutID = 0;
                                            item.Name1 = name;
                                            // Name1 is the Fabricate name and number, shared by
                                            // every entity of the item. Name2 is the entity's own
                                            // mark in brackets; for example, a 略号 of P1 gives
                                            // [P1].
                                            item.Name2 = $"[{targetName}]";
                                        }

                                        searchItems.Add(item);
                                    }
                                }
                            }

                            // This also moves the view to the item; with several targets, the last
                            // one wins until the final LookAt below.
                            this.AddRubber(currentItem);
                        }
                    }
                }
            }

            ((ValleLia.Drawing.Document)this.Document).SetBlinkEntities(blinkIdsDictionary, false);
            this.NonEntityTreeBlinkOFF = true;

            // The search panel and the centred view are set only when at least one facility entity
            // was listed. Otherwise the view stays where AddRubber(currentItem) left it.
            if (searchItems.Count >= 1)
            {
                var id = "SearchRubber";

                // The array keeps the order in which entries were added: by target, then by entity
                // within the current item.
                var partsSearchRubberItem = new RubberOfPartsSearch(searchItems.ToArray(), id);
                ((ValleLia.Drawing.Document)this.Document).SetPartsSearchRubberItem(partsSearchRubberItem);
                ((ValleLia.Drawing.Document)this.Document).HideRubberOfPartsSearch(false);

                // This is the centre of all target base points, not of the listed entities.
                var lookPoint = lookedPointArray.CenterPoint;
                ((ValleLia.Drawing.Document)this.Document).LookAt(lookPoint, true, true);
            }
        }

        /// <summary>
        /// Undoes the display state set in OnStart: search rubber, blinking, fixed colours, then a
        /// redraw.
        /// </summary>
        public override void OnEnd()
        {
            ((ValleLia.Drawing.Document)this.Document).HideRubberOfPartsSearch(true);
            ((ValleLia.Drawing.Document)this.Document).ClearBlinkEntities();
            {
                ((ValleLia.Drawing.Document)this.Document).ReSetEntityFixColor();
                ((ValleLia.Drawing.Document)this.Document).SetRedrawLayout();
            }
        }

        /// <summary>
        /// Enter ends the command; nothing is committed.
        /// </summary>
        public override void OnEnter()
        {
            {
                this.CommandEnd();
            }
        }

        /// <summary>
        /// Wraps one text mark in a visible rubber item drawn in a fixed colour.
        /// </summary>
        private void AddRubber(TextMark textMark, Color color)
        {
            // Each label gets its own rubber item, so each keeps its own fixed colour.
            RubberOfPrimitive rubberItem = new RubberOfPrimitive();
            {
                rubberItem.Visible = true;
                rubberItem.SetFixColor(color);
                rubberItem.Add(textMark);
            }
            {
                // Added to the command's rubber list, which ClearRubberItem empties at the start
                // of the next OnStart.
                this.AddRubberItem(rubberItem);
            }
        }

        /// <summary>
        /// Moves the view to the item's key entity, then labels its parent connection first and
        /// each branch after it.
        /// </summary>
        private void AddRubber(NumberingItem numberingItem)
        {
            {
                // The item's key entity stands for the whole item when the view is centred.
                var entityKey = numberingItem.ItemKey;
                // The result is used without a check, so the item key must resolve to an entity.
                var boundingPoint = this.FindEntity(entityKey).GetBasePoint();
                ((ValleLia.Drawing.Document)this.Document).LookAt(boundingPoint, true, true);
            }
            {
                {
                    // Pairs a prefix with its connect info, so parent and branch labels share one
                    // drawing loop.
                    List<Tuple<String, NumberingConnectInfo>> connectInfoItem;
                    {
                        // All labels are collected before any is drawn, so the parent label is
                        // always added before any branch label.
                        connectInfoItem = new List<Tuple<string, NumberingConnectInfo>>();
                        NumberingConnectInfo value = null;
                        // The parent is optional; an item without one gets only branch labels.
                        if (numberingItem.TryGetParentConnectInfo(ref value))
                        {
                            connectInfoItem.Add(new Tuple<String, NumberingConnectInfo>("Parent", value));
                        }
                    }

                    // Branch indices whose lookup fails are skipped, so the labels can be fewer
                    // than BranchConnectCount.
                    for (int i = 0; i < numberingItem.BranchConnectCount; i++)
                    {
                        NumberingConnectInfo value = null;
                        // value is a new null on each pass, so a failed lookup cannot add the
                        // previous branch again.
                        if (numberingItem.TryGetBranchConnectInfo(i, ref value))
                        {
                            // All branches share the Branch prefix and differ only in the ID on
                            // the first line.
                            connectInfoItem.Add(new Tuple<String, NumberingConnectInfo>("Branch", value));
                        }
                    }

                    // For example, an item with a parent and two found branches gives three
                    // labels: Parent, Branch, Branch.
                    foreach (var item1 in connectInfoItem)
                    {
                        var textMark = new TextMark();
                        {
                            {
                                {
                                    // Item2 is the connect info; Item1 is the Parent or Branch
                                    // prefix.
                                    var connectPoint = item1.Item2.ConnectPoint;
                                    {
                                        textMark.BasePoint = connectPoint;
                                    }
                                }
                                {
                                    {
                                        var viewport = this.CurrentViewport;
                                        {
                                            {
                                                var normal = viewport.Normal;
                                                {
                                                    textMark.Normal = normal;
                                                }
                                            }
                                        }
                                    }
                                    {
                                        {
                                            var viewport = this.CurrentViewport;
                                            {
                                                var vector = viewport.Vector;
                                                {
                                                    textMark.Vector = vector;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            {
                                {
                                    var point = Point.XVector + Point.YVector;
                                    {
                                        {
                                            var unitVector = point.UnitVector();
                                            {
                                                textMark.LeadLineVector = unitVector;
                                            }
                                        }
                                    }
                                }
                            }

                            // Shorter than the 120 used for block-level labels.
                            textMark.Length = 40d;

                            {
                                // Only the EntityID of NextEntityKey is printed, so keys that
                                // differ only in ExternalID give the same text.
                                var entityKey = item1.Item2.NextEntityKey;
                                {
                                    // This gives two lines, for example "Parent.ID = #42" then the
                                    // connect method.
                                    textMark.Text = $"{item1.Item1}.ID = #{entityKey.EntityID}\r\n{item1.Item2.ConnectMethod}";
                                }
                            }
                        }

                        // Orange-red sets item connections apart from the blue and green
                        // block-level labels.
                        var color = Color.OrangeRed;
                        {
                            this.AddRubber(textMark, color);
                        }
                    }
                }
            }
        }
    }
}
