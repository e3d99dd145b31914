/*
 * A tree combo box whose IsBusduct property is another name for the inherited AddUpperName flag,
 * which starts out false.
 */
using System.Windows.Forms;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Facility
{
    public class PartsSubsetTreeComboBox : ObjectTreeComboBox
    {
        public PartsSubsetTreeComboBox()
        {
            AddUpperName = false;
        }

        public bool IsBusduct
        {
            get => AddUpperName;
            set => AddUpperName = value;
        }
    }
}
