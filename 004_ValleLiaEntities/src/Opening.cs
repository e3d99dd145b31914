/*
 * Contract the opening shapes implement: shift, scale, clone and near-match comparison against
 * another opening.
 */
using ValleLia.Math;


namespace ValleLia.Entities
{
    public interface Opening
    {
        void ModifyOpeningPoints(double xMove, double yMove);
        Opening Clone();
        void Scale(double scale);
        bool IsNear(Opening opening);
    }
}
