/*
 * Holds three enums nested in an interface that declares no members of its own. Every member takes
 * an implicit value in declaration order starting at 0. Inserting or reordering a member therefore
 * renumbers every member after it, for example Type_30kN is 3.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// インサート
    /// </summary>
    public interface IInsert
    {
        public enum InsertTypes
        {
            M,
            Cross,
            Triangle,
            Type_30kN,
        }

        public enum AnchorBoltTypes
        {
            M,
            CM,
            Circle,
            InvertedTriangle,
            Rectangle,
            Type_M10,
        }

        public enum InsertSizes
        {
            M8,
            M10,
            M12,
            M16,
            M20,
            Rectangle10,
            Rectangle12,
            Rectangle16,
            Size_400x400x8,
        }
    }
}
