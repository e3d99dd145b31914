/*
 * Carries only the name of a point as an argument object.
 */
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Entities
{
    public class DeletePointArg
    {
        public string Name;
    }
}
