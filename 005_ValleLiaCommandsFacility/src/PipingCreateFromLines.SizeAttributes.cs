using System.Collections.Generic;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Commands.Facility
{
    // The size counterparts of the layer steps in PipingCreateFromLines.cs (labels to nodes,
    // spreading along runs, handing sizes on through the tree).
    public partial class PipingCreateFromLines : FacilityCommand
    {
        /// <summary>
        /// Gives a node the size of the first size label whose rectangle contains or touches its
        /// line, when that size fits the node's subset (IsValidSizeOfPartsSubSet). In duct mode a
        /// label of the other shape switches the node to the stored rectangular or spiral duct
        /// subset, which is marked EntityAndSubSetID.
        /// </summary>
        private void AddSizeAttributeFromTextEntity(EntityChainTree entityChainTree)
        {
            List<TextToSizeAttribute> texToSizeList = (0 == this.materialMode) ? this.texToSizePipeList : this.texToSizeDuctList;
            if (null != texToSizeList) {
                var line = entityChainTree.Attribute.Line;
                foreach (TextToSizeAttribute tAttribute in texToSizeList) {
                    var IsValid = tAttribute.Rectangle.ContainsPlane(line);
                    if (Rectangle.ContainsRes.Plane != IsValid && Rectangle.ContainsRes.On != IsValid) continue;
                    if (false == this.IsValidSizeOfPartsSubSet(entityChainTree.Attribute.PartsSubSetID, tAttribute.Size)) continue;

                    entityChainTree.Attribute.ReferenceSize = ReferenceFlag.Entity;
                    entityChainTree.Attribute.Size.Copy(tAttribute.Size);
                    if (1 == this.materialMode) {
                        var subSet = this.FindEntity(entityChainTree.Attribute.PartsSubSetID) as PartsSubSet;
                        if (null != subSet && tAttribute.Size.IsRectDuctType() != subSet.IsRectDuct()) {
                            entityChainTree.Attribute.PartsSubSetID = tAttribute.Size.IsRectDuctType() ? this.rectMetalDuctPartsSubSetID : this.spiralDuctPartsSubSetID;
                            entityChainTree.Attribute.ReferenceSize = ReferenceFlag.EntityAndSubSetID;
                        }
                    }
                    break;
                }
            }
            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                this.AddSizeAttributeFromTextEntity(entityChainTree.Children[index]);
            }
        }

        /// <summary>
        /// Returns true when any run in this subtree took over a neighbouring size, as
        /// ExtendedLayerAttributeOfAll does for layers: the parent end of a run without a size is
        /// preferred, then the first child with one of its last node. A source that carries its
        /// subset passes the subset on too.
        /// </summary>
        private bool ExtendedSizeAttributeOfAll(EntityChainTree entityChainTree)
        {
            bool IsExtended = false;
            if (ReferenceFlag.Panel == entityChainTree.Attribute.ReferenceSize) {
                var betweenBranchesTrees = new List<EntityChainTree>();
                betweenBranchesTrees.Add(entityChainTree);
                this.GetBetweenBranchesTrees(entityChainTree, betweenBranchesTrees, false);
                EntityChainTree keyTree = null;
                var first = betweenBranchesTrees[0];
                if (null != first.Parent && ReferenceFlag.Panel != first.Parent.Attribute.ReferenceSize) {
                    keyTree = first.Parent;
                }
                if (null == keyTree) {
                    var last = betweenBranchesTrees[betweenBranchesTrees.Count - 1];
                    for (int index = 0; index < last.Children.Count; index++) {
                        if (ReferenceFlag.Panel != last.Children[index].Attribute.ReferenceSize) {
                            keyTree = last.Children[index];
                            break;
                        }
                    }
                }
                if (null != keyTree) {
                    bool withSubSet = ReferenceFlag.EntityAndSubSetID == keyTree.Attribute.ReferenceSize || ReferenceFlag.ExtendedEntityAndSubSetID == keyTree.Attribute.ReferenceSize;
                    for (int index = 0; index < betweenBranchesTrees.Count; index++) {
                        var attribute = betweenBranchesTrees[index].Attribute;
                        attribute.ReferenceSize = withSubSet ? ReferenceFlag.ExtendedEntityAndSubSetID : ReferenceFlag.ExtendedEntity;
                        attribute.Size.Copy(keyTree.Attribute.Size);
                        if (withSubSet) {
                            attribute.PartsSubSetID = keyTree.Attribute.PartsSubSetID;
                        }
                    }
                    IsExtended = true;
                }
            }
            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                IsExtended = (true == this.ExtendedSizeAttributeOfAll(entityChainTree.Children[index])) ? true : IsExtended;
            }
            return IsExtended;
        }

        /// <summary>
        /// Hands a size on from the root towards the ends: a node whose size came from no label
        /// takes the size handed to it (giveSize), and a node with its own size hands that on to
        /// its children. A size the table does not hold is not handed on. On return giveSize holds
        /// the size the node ended with.
        /// </summary>
        private void SetParallelSizeAttribute(EntityChainTree entityChainTree, Size giveSize, ValleLia.Tools.SizeTable table)
        {
            var attribute = entityChainTree.Attribute;
            if (ReferenceFlag.Panel == attribute.ReferenceSize) {
                if (false == giveSize.IsEmpty()) {
                    attribute.Size.Copy(giveSize);
                    attribute.ReferenceSize = ReferenceFlag.ExtendedEntity;
                }
            } else if (false == attribute.Size.IsEmpty()) {
                giveSize.Copy(attribute.Size);
            }
            for (int index = 0; index < entityChainTree.Children.Count; index++) {
                var childSize = giveSize.Clone();
                this.SetParallelSizeAttribute(entityChainTree.Children[index], childSize, table);
            }
        }
    }
}
