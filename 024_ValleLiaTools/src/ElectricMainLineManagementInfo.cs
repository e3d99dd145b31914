/*
 * Keeps an ordered list of main-line items, each keyed by a board ID and a main-line ID, together
 * with a right-angle-routing flag, and exposes the list read-only. Every lookup goes through
 * FindMainLine, a linear scan that returns the first match or null. GetMainLine builds on it by
 * creating and appending a missing line, so most add, insert and move calls silently create their
 * target line. Branch edits are handed to the main-line item's own methods, and moves copy a
 * source branch into a destination slot before removing the source. Copy and Clone rebuild the
 * list from each item's Clone, Equals compares items in order plus the flag, and Read and Write
 * persist everything under keys built from a caller prefix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
    public sealed class ElectricMainLineManagementInfo : IReadOnlyList<ElectricMainLineManagementInfoMainLineItem>, IEquatable<ElectricMainLineManagementInfo>
    {
        /// <summary>
        /// Items in insertion order. Adding goes through GetMainLine, which appends only when no
        /// item has the same board and main-line pair.
        /// </summary>
        private List<ElectricMainLineManagementInfoMainLineItem> mainLines;
        /// <summary>
        /// Set to true by the constructor, and carried by Copy, Equals, Read and Write alongside
        /// the list.
        /// </summary>
        private bool rightAngleRouting;

        /// <summary>
        /// Position follows insertion order; an out-of-range index throws from the underlying List.
        /// </summary>
        public ElectricMainLineManagementInfoMainLineItem this[int index]
        {
            get
            {
                var item = mainLines[index];
                // GC.KeepAlive keeps this instance reachable until after the list access and does
                // not change the returned value.
                GC.KeepAlive(this);
                return item;
            }
        }

        public int Count
        { get { var count = mainLines.Count;  GC.KeepAlive(this);  return count; }}

        public bool RightAngleRouting { get => rightAngleRouting; set => rightAngleRouting = value; }

        public ElectricMainLineManagementInfo()
        {
            mainLines = new List<ElectricMainLineManagementInfoMainLineItem>();
            rightAngleRouting = true;
        }

        /// <summary>
        /// Linear scan that returns the first item matching both IDs, or null when none matches,
        /// including on an empty list.
        /// </summary>
        public ElectricMainLineManagementInfoMainLineItem FindMainLine(uint boardID, uint mainLineID)
        {
            foreach (var item in mainLines)
            {
                if (item.BoardID == boardID && item.MainLineID == mainLineID)
                {
                    GC.KeepAlive(this);
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Get-or-create: a missing line is appended at the end, so Count grows by one in that case
        /// only.
        /// </summary>
        public ElectricMainLineManagementInfoMainLineItem GetMainLine(uint boardID, uint mainLineID)
        {
            var mainLine = FindMainLine(boardID, mainLineID);
            if (mainLine == null)
            {
                mainLine = new ElectricMainLineManagementInfoMainLineItem(boardID, mainLineID);
                mainLines.Add(mainLine);
            }
            GC.KeepAlive(this);
            return mainLine;
        }

        /// <summary>
        /// Reuses an existing line but empties it first, then appends branchCount fresh branches;
        /// zero or negative leaves it empty. For example, branchCount 3 on a line holding 5
        /// branches leaves exactly 3 new ones.
        /// </summary>
        public ElectricMainLineManagementInfoMainLineItem AddMainLine(uint boardID, uint mainLineID, int branchCount)
        {
            var mainLine = GetMainLine(boardID, mainLineID);
            mainLine.ClearBranches();
            if (0 < branchCount)
            {
                for (var i = branchCount; i > 0; --i)
                {
                    mainLine.AddBranch();
                }
            }
            GC.KeepAlive(this);
            return mainLine;
        }

        /// <summary>
        /// Same as the overload above with no branches, so the returned line is always empty.
        /// </summary>
        public ElectricMainLineManagementInfoMainLineItem AddMainLine(uint boardID, uint mainLineID)
        {
            var mainLine = GetMainLine(boardID, mainLineID);
            mainLine.ClearBranches();
            GC.KeepAlive(this);
            return mainLine;
        }

        /// <summary>
        /// Unlike the add and insert methods, this never creates a line; it returns null both when
        /// the line is absent and when index falls outside 0 to Count - 1.
        /// </summary>
        public ElectricMainLineManagementInfoBranchItem FindBranch(uint boardID, uint mainLineID, int index)
        {
            var mainLine = FindMainLine(boardID, mainLineID);
            if (mainLine == null)
            {
                return null;
            }
            if (0 <= index && index < mainLine.Branches.Count)
            {
                var branch = mainLine.Branches[index];
                GC.KeepAlive(this);
                return branch;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Creates the main line first if it does not exist.
        /// </summary>
        public ElectricMainLineManagementInfoBranchItem AddBranch(uint boardID, uint mainLineID)
        {
            var branch = GetMainLine(boardID, mainLineID).AddBranch();
            GC.KeepAlive(this);
            return branch;
        }

        public ElectricMainLineManagementInfoBranchItem InsertBranch(uint boardID, uint mainLineID, int index)
        {
            var branch = GetMainLine(boardID, mainLineID).InsertBranch(index);
            GC.KeepAlive(this);
            return branch;
        }

        /// <summary>
        /// Inserts a new branch at position 0, which pushes the old first branch to position 1. If
        /// parentBoapelreBexKey is not empty and equals that branch's StartEntityKey, its start
        /// entity and external IDs move to the new branch and are zeroed on the old one. For
        /// example, [A] with A matching the key becomes [N, A], where N holds A's start IDs and A's
        /// are 0.
        /// </summary>
        public ElectricMainLineManagementInfoBranchItem InsertFirstBranchForSeparateBoardRow(uint boardID, uint mainLineID, EntityKey parentBoapelreBexKey)
        {
            var mainLine = GetMainLine(boardID, mainLineID);
            var branch = mainLine.InsertBranch(0);
            if (2 <= mainLine.Branches.Count && !parentBoapelreBexKey.IsEmpty && mainLine.Branches[1].StartEntityKey == parentBoapelreBexKey)
            {
                branch.StartEntityID = mainLine.Branches[1].StartEntityID;
                branch.StartExternalID = mainLine.Branches[1].StartExternalID;
                mainLine.Branches[1].StartEntityID = 0;
                mainLine.Branches[1].StartExternalID = 0;
            }
            GC.KeepAlive(this);
            return branch;
        }

        /// <summary>
        /// Removes only the first match and returns false when no line matches.
        /// </summary>
        public bool RemoveMainLine(uint boardID, uint mainLineID)
        {
            for (var i = 0; i < mainLines.Count; ++i)
            {
                if (mainLines[i].BoardID == boardID && mainLines[i].MainLineID == mainLineID)
                {
                    mainLines.RemoveAt(i);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        public bool RemoveMainLines(uint boardID)
        {
            var success = false;
            // Walks backwards so RemoveAt does not shift the items still to be checked.
            for (var i = mainLines.Count - 1; 0 <= i; --i)
            {
                if (mainLines[i].BoardID == boardID)
                {
                    mainLines.RemoveAt(i);
                    success = true;
                }
            }
            GC.KeepAlive(this);
            return success;
        }

        /// <summary>
        /// Returns false when the line is absent; otherwise returns whatever the item's
        /// RemoveBranch reports.
        /// </summary>
        public bool RemoveBranch(uint boardID, uint mainLineID, int index)
        {
            var mainLine = FindMainLine(boardID, mainLineID);
            if (mainLine == null)
            {
                return false;
            }
            var success = mainLine.RemoveBranch(index);
            GC.KeepAlive(this);
            return success;
        }

        public bool RemoveBranches(uint boardID, uint mainLineID, int startIndex, int count)
        {
            var mainLine = FindMainLine(boardID, mainLineID);
            if (mainLine == null)
            {
                return false;
            }
            var success = mainLine.RemoveBranches(startIndex, count);
            GC.KeepAlive(this);
            return success;
        }

        public bool RemoveBranches(uint boardID, uint mainLineID, int startIndex)
        {
            var mainLine = FindMainLine(boardID, mainLineID);
            if (mainLine == null)
            {
                return false;
            }
            var success = mainLine.RemoveBranches(startIndex);
            GC.KeepAlive(this);
            return success;
        }

        /// <summary>
        /// Returns false when the list is already empty, so true means something was removed; the
        /// routing flag is left as is.
        /// </summary>
        public bool ClearMainLines()
        {
            if (mainLines.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            mainLines.Clear();
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Returns true whenever the line exists, even if it had no branches.
        /// </summary>
        public bool ClearBranches(uint boardID, uint mainLineID)
        {
            var mainLine = FindMainLine(boardID, mainLineID);
            if (mainLine == null)
            {
                return false;
            }
            mainLine.ClearBranches();
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Keeps the main lines and only empties the branches of each line on boardID; true if at
        /// least one matched.
        /// </summary>
        public bool ClearBranches(uint boardID)
        {
            var success = false;
            for (var i = mainLines.Count - 1; i >= 0; --i)
            {
                if (mainLines[i].BoardID == boardID)
                {
                    mainLines[i].ClearBranches();
                    success = true;
                }
            }
            GC.KeepAlive(this);
            return success;
        }

        /// <summary>
        /// Moving to the same board returns true without changes. Otherwise the destination line
        /// keeps the same main-line ID, and the branches are appended after any it already has
        /// before the source line is removed.
        /// </summary>
        public bool MoveMainLine(uint boardID, uint mainLineID, uint moveToBoardID)
        {
            var srcMainLine = FindMainLine(boardID, mainLineID);
            if (srcMainLine == null)
            {
                return false;
            }
            if (moveToBoardID == boardID)
            {
                return true;
            }
            var destMainLine = GetMainLine(moveToBoardID, mainLineID);
            for (var i = 0; i < srcMainLine.Branches.Count; ++i)
            {
                destMainLine.AddBranch().Copy(srcMainLine.Branches[i]);
            }
            RemoveMainLine(boardID, mainLineID);
            return true;
        }

        /// <summary>
        /// Overwrites the destination's first branch rather than adding one, then removes the
        /// source branch. When the destination already has a non-zero StartEntityID and the source
        /// branch has none, the destination keeps its own. It returns false if the destination has
        /// no branches, though GetMainLine may already have created that empty line by then.
        /// </summary>
        public bool MoveBranchOnMainLineForCombineBoardManagementSecondaryTableRows(uint boardID, uint mainLineID, int index, uint moveToBoardID, uint moveToMainLineID)
        {
            var srcMainLine = FindMainLine(boardID, mainLineID);
            if (srcMainLine == null)
            {
                return false;
            }
            var destMainLine = GetMainLine(moveToBoardID, moveToMainLineID);
            if (destMainLine.Branches.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            var destBranch = destMainLine.Branches[0];
            if (destBranch.StartEntityID != 0 && srcMainLine.Branches[index].StartEntityID == 0)
            {
                var startEntityID = destBranch.StartEntityID;
                destBranch.Copy(srcMainLine.Branches[index]);
                destBranch.StartEntityID = startEntityID;
            }
            else
            {
                destBranch.Copy(srcMainLine.Branches[index]);
            }
            srcMainLine.RemoveBranch(index);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// On the same line, inserting at or before index shifts the original one place right, so
        /// index + 1 is removed. For example, [A,B,C] moving index 2 to insertIndex 0 gives
        /// [C',A,B,C], and removing 3 leaves [C',A,B]. Moving index 0 to 2 gives [A,B,A',C], and
        /// removing 0 leaves [B,A',C].
        /// </summary>
        public bool MoveBranch(uint boardID, uint mainLineID, int index, uint moveToBoardID, uint moveToMainLineID, int insertIndex)
        {
            var srcMainLine = FindMainLine(boardID, mainLineID);
            if (srcMainLine == null)
            {
                return false;
            }
            var destMainLine = GetMainLine(moveToBoardID, moveToMainLineID);
            var srcBranch = srcMainLine.Branches[index];
            destMainLine.InsertBranch(insertIndex).Copy(srcBranch);
            srcMainLine.RemoveBranch(srcMainLine == destMainLine && insertIndex <= index ? index + 1 : index);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Appending puts the copy past every existing branch, so on the same line the source index
        /// is unchanged and is removed as given.
        /// </summary>
        public bool MoveBranch(uint boardID, uint mainLineID, int index, uint moveToBoardID, uint moveToMainLineID)
        {
            var srcMainLine = FindMainLine(boardID, mainLineID);
            if (srcMainLine == null)
            {
                return false;
            }
            var destMainLine = GetMainLine(moveToBoardID, moveToMainLineID);
            destMainLine.AddBranch().Copy(srcMainLine.Branches[index]);
            srcMainLine.RemoveBranch(index);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// The range is snapshotted with ToList before inserting, so insertions into the same line
        /// do not change what is copied. count must fit within the source's branches, since the
        /// loop indexes the snapshot up to count. Same-line example: [A,B,C,D] with startIndex 2,
        /// count 2, insertIndex 0 gives [C',D',A,B,C,D], and removing 2 from index 4 leaves
        /// [C',D',A,B].
        /// </summary>
        public bool MoveBranches(uint boardID, uint mainLineID, int startIndex, int count, uint moveToBoardID, uint moveToMainLineID, int insertIndex)
        {
            var srcMainLine = FindMainLine(boardID, mainLineID);
            if (srcMainLine == null)
            {
                return false;
            }
            var destMainLine = GetMainLine(moveToBoardID, moveToMainLineID);
            var srcBranches = srcMainLine.Branches.Skip(startIndex).Take(count).ToList();
            for (var i = 0; i < count; ++i)
            {
                destMainLine.InsertBranch(i + insertIndex).Copy(srcBranches[i]);
            }
            srcMainLine.RemoveBranches(srcMainLine == destMainLine && insertIndex <= startIndex ? startIndex + count : startIndex, count);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Same as the overload above, with count taken as every branch from startIndex to the end.
        /// </summary>
        public bool MoveBranches(uint boardID, uint mainLineID, int startIndex, uint moveToBoardID, uint moveToMainLineID, int insertIndex)
        {
            var srcMainLine = FindMainLine(boardID, mainLineID);
            if (srcMainLine == null)
            {
                return false;
            }
            var count = srcMainLine.Branches.Count - startIndex;
            var destMainLine = GetMainLine(moveToBoardID, moveToMainLineID);
            var srcBranches = srcMainLine.Branches.Skip(startIndex).Take(count).ToList();
            for (var i = 0; i < count; ++i)
            {
                destMainLine.InsertBranch(i + insertIndex).Copy(srcBranches[i]);
            }
            srcMainLine.RemoveBranches(srcMainLine == destMainLine && insertIndex <= startIndex ? startIndex + count : startIndex, count);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Copies are appended, so on the same line they land beyond the source range and the
        /// indices read during the loop stay valid until the range is removed.
        /// </summary>
        public bool MoveBranches(uint boardID, uint mainLineID, int startIndex, int count, uint moveToBoardID, uint moveToMainLineID)
        {
            var srcMainLine = FindMainLine(boardID, mainLineID);
            if (srcMainLine == null)
            {
                return false;
            }
            var destMainLine = GetMainLine(moveToBoardID, moveToMainLineID);
            for (var i = 0; i < count; ++i)
            {
                destMainLine.AddBranch().Copy(srcMainLine.Branches[i + startIndex]);
            }
            srcMainLine.RemoveBranches(startIndex, count);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// count covers every branch from startIndex to the end; otherwise this works like the
        /// appending overload above.
        /// </summary>
        public bool MoveBranches(uint boardID, uint mainLineID, int startIndex, uint moveToBoardID, uint moveToMainLineID)
        {
            var srcMainLine = FindMainLine(boardID, mainLineID);
            if (srcMainLine == null)
            {
                return false;
            }
            var count = srcMainLine.Branches.Count - startIndex;
            var destMainLine = GetMainLine(moveToBoardID, moveToMainLineID);
            for (var i = 0; i < count; ++i)
            {
                destMainLine.AddBranch().Copy(srcMainLine.Branches[i + startIndex]);
            }
            srcMainLine.RemoveBranches(startIndex, count);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Copies every source branch to consecutive positions from insertIndex, then empties the
        /// source line instead of removing it.
        /// </summary>
        public bool MoveBranches(uint boardID, uint mainLineID, uint moveToBoardID, uint moveToMainLineID, int insertIndex)
        {
            var srcMainLine = FindMainLine(boardID, mainLineID);
            if (srcMainLine == null)
            {
                return false;
            }
            var destMainLine = GetMainLine(moveToBoardID, moveToMainLineID);
            for (var i = 0; i < srcMainLine.Branches.Count; ++i)
            {
                destMainLine.InsertBranch(i + insertIndex).Copy(srcMainLine.Branches[i]);
            }
            srcMainLine.ClearBranches();
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Appends every source branch to the destination, then empties the source line, which
        /// stays in the list.
        /// </summary>
        public bool MoveBranches(uint boardID, uint mainLineID, uint moveToBoardID, uint moveToMainLineID)
        {
            var srcMainLine = FindMainLine(boardID, mainLineID);
            if (srcMainLine == null)
            {
                return false;
            }
            var destMainLine = GetMainLine(moveToBoardID, moveToMainLineID);
            for (var i = 0; i < srcMainLine.Branches.Count; ++i)
            {
                destMainLine.AddBranch().Copy(srcMainLine.Branches[i]);
            }
            srcMainLine.ClearBranches();
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Existence check that never creates a line.
        /// </summary>
        public bool ContainsMainLine(uint boardID, uint mainLineID)
        {
            return FindMainLine(boardID, mainLineID) != null;
        }

        /// <summary>
        /// An absent main line counts as empty, so the result is true.
        /// </summary>
        public bool IsEmptyBranchForCombineBoardRow(uint boardID, uint mainLineID, int index, bool isIgnoreStartEntityID)
        {
            var mainLine = FindMainLine(boardID, mainLineID);
            if (mainLine == null)
            {
                return true;
            }
            var result = mainLine.IsEmptyBranchForCombineBoardRow(index, isIgnoreStartEntityID);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Clears this list, then adds a clone of each source item in source order; the flag is
        /// copied too.
        /// </summary>
        public void Copy(ElectricMainLineManagementInfo source)
        {
            mainLines.Clear();
            foreach (var src in source)
            {
                mainLines.Add(src.Clone());
            }
            rightAngleRouting = source.rightAngleRouting;
        }

        /// <summary>
        /// The constructor's default flag is overwritten by Copy.
        /// </summary>
        public ElectricMainLineManagementInfo Clone()
        {
            var info = new ElectricMainLineManagementInfo();
            info.Copy(this);
            return info;
        }

        /// <summary>
        /// Order-sensitive: the same items in a different order compare unequal. Null returns
        /// false, and the flag is compared only after every item matches.
        /// </summary>
        public bool Equals(ElectricMainLineManagementInfo other)
        {
            if (other == null)
            {
                return false;
            }
            if (Count != other.Count)
            {
                GC.KeepAlive(this);
                return false;
            }
            for (var i = 0; i < Count; ++i)
            {
                if (!this[i].Equals(other[i]))
                {
                    return false;
                }
            }
            if (rightAngleRouting != other.rightAngleRouting)
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Anything that is not this type becomes null through the as cast and so compares unequal.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return Equals(obj as ElectricMainLineManagementInfo);
        }
        
        /// <summary>
        /// Keys are the prefix plus "MainLine.Count", each item reads under the prefix plus
        /// "MainLine.i.", and the flag reads under the prefix plus "RightAngleRouting". For
        /// example, key "Info." gives "Info.MainLine.Count" and "Info.MainLine.0.". count starts at
        /// 0 and is passed by ref, so the value ReadInt32 leaves in it sets how many items are
        /// loaded.
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            var count = 0;
            reader.ReadInt32(key + "MainLine.Count", ref count);
            mainLines.Clear();
            for (var i = 0; i < count; ++i)
            {
                // Built with zero IDs; the item's own Read is expected to fill them from the
                // reader.
                var mainLine = new ElectricMainLineManagementInfoMainLineItem(0, 0);
                mainLine.Read(reader, key + "MainLine." + i + ".");
                mainLines.Add(mainLine);
            }
            // Read straight into the field by ref.
            reader.ReadBoolean(key + "RightAngleRouting", ref rightAngleRouting);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Uses the same key layout as Read, so output written here with a given key can be read
        /// back with the same key to rebuild the list and the flag.
        /// </summary>
        public void Write(DictionaryWriter writer, string key)
        {
            writer.WriteInt32(key + "MainLine.Count", Count);
            for (var i = 0; i < Count; ++i)
            {
                this[i].Write(writer, key + "MainLine." + i + ".");
            }
            var rightAngleRouting = this.rightAngleRouting;
            writer.WriteBoolean(key + "RightAngleRouting", rightAngleRouting);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the List's own enumerator, so changing the list during a foreach over this
        /// instance throws InvalidOperationException.
        /// </summary>
        public IEnumerator<ElectricMainLineManagementInfoMainLineItem> GetEnumerator()
        {
            var enumerator = ((IEnumerator<ElectricMainLineManagementInfoMainLineItem>)mainLines.GetEnumerator());
            GC.KeepAlive(this);
            return enumerator;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
