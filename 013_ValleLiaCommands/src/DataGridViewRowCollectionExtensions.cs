using System.Collections;
using System.Windows.Forms;

namespace ValleLia.Commands
{
    /// <summary>
    /// The row collection of a grid implements its enumerator explicitly on .NET Framework; the
    /// dialogs call it by name.
    /// </summary>
    public static class DataGridViewRowCollectionExtensions
    {
        public static IEnumerator GetEnumerator(this DataGridViewRowCollection rows)
        {
            return ((IEnumerable)rows).GetEnumerator();
        }
    }
}
