/*
 * Classifies support insertion frames and support kinds; Auto is 0, the default.
 */
using System.Windows.Forms;

namespace ValleLia.Entities
{
    public enum SupportInsertFrameClass
    {
        Auto,
        Beam,
        Wall,
        Floor,
        /// <summary>
        /// キーが梁、壁、床のいずれも含まない
        /// </summary>
        Unknown,
        Hanger,
        Suspension,
        Support
    }
}
