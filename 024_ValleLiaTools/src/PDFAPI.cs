/*
 * Declares an empty class that holds no state and does no work.
 */
using ValleLia.Math;
using System.Windows.Forms;

namespace ValleLia.Tools
{
    public class PDFAPI
    {
        public PDFAPI()
        {
        }
    }
}
