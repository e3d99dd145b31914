/*
 * Stores CEQItem objects in a dictionary keyed by each item's CEQNo, adding a numeric suffix when
 * that key is already taken. It also carries count fields and message collections. Union builds a
 * new collection by passing the values of both inputs through the same suffixing Add.
 */
namespace ValleLia.Entities.FacilityItems
{
    using System.Collections.Specialized;
    using System.Reflection;
    using Tools;
    using Facility;
    using StringCollection = System.Collections.Specialized.StringCollection;

    [DefaultMember("Item")]
    public class CEQItems : System.Collections.Generic.Dictionary<string, CEQItem>
    {
        public CEQImportFile File;

        public int DataCount;
        public int QuestionCount;
        public int NoneCount;
        public int ChangeCount;
        public int SizeCount;

        public StringCollection ExceptionMessages;
        public SettingsProvider ChangeMessages;
        public SettingsProvider NoneMessages;

        public CEQItems()
        {
            this.ExceptionMessages = new StringCollection();
            this.ChangeMessages = new SettingsProvider();
            this.NoneMessages = new SettingsProvider();
            return;
        }

        public void Add(CEQItem item)
        {
            if (item != null)
            {
                int no = 0;

                string cno = item.CEQNo;
                // Tries the keys CEQNo, CEQNo_1 and so on up to CEQNo_9999, and takes the first
                // one that is free. For example, if A and A_1 exist, the item is stored as A_2. If
                // all 10000 keys are taken, nothing is added and no error is raised.
                for (; no < 10000; no++)
                {
                    cno = item.CEQNo;
                    if (no > 0)
                    {
                        cno = cno + "_" + no;
                    }
                    if (!this.ContainsKey(cno))
                    {
                        break;
                    }
                }

                if (no < 10000)
                {
                    this.Add(cno, item);
                }
            }
            return;
        }

        /// <summary>
        /// Keys are rebuilt from CEQNo, not copied from the inputs. Because items1 is added first,
        /// an items2 entry whose CEQNo matches one from items1 gets the suffixed key.
        /// </summary>
        public static CEQItems Union(CEQItems items1, CEQItems items2)
        {
            CEQItems unionItems = new CEQItems();
            foreach (CEQItem item1 in items1.Values)
            {
                unionItems.Add(item1);
            }
            foreach (CEQItem item2 in items2.Values)
            {
                unionItems.Add(item2);
            }

            return unionItems;
        }

    }
}
