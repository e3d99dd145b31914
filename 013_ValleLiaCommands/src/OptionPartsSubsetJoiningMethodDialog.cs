using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands
{
    /// <summary>
    /// Checks shared by the joining-method dialogs of parts subsets.
    /// </summary>
    public static class OptionPartsSubsetJoiningMethodDialog
    {
        /// <summary>
        /// True when putting the fitting folderFullID in slot index of the joints would leave the
        /// joining method with more than one flange. A fitting is a flange when the connection of
        /// its first port is of a flange type; slots that are empty or whose folder is not found
        /// count as none.
        /// </summary>
        public static bool TwoOrMoreFlange(IList<string> joints, int index, string folderFullID, PartsSheets sheets)
        {
            int count = 0;
            for (int i = 0; i < joints.Count || i == index; i++)
            {
                string joint = i == index ? folderFullID : joints[i];
                if (IsFlange(joint, sheets))
                {
                    count++;
                }
            }
            return count >= 2;
        }

        private static bool IsFlange(string folderFullID, PartsSheets sheets)
        {
            if (string.IsNullOrEmpty(folderFullID) || sheets == null)
            {
                return false;
            }
            PartsFolder folder = sheets.GetPartsFolder(folderFullID);
            return folder != null && ChainedItem.IsFlangeConnectType(folder.GetPropertyValue("接続口1"));
        }
    }
}
