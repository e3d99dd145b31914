/*
 * Holds one property reading (category, item name and read value) plus an IsStemLink flag; Clone
 * builds a fresh instance and fills it through Copy.
 */
namespace ValleLia.Commands.Drawing
{
    public class PropertyReadItem
    {
        #region Public Fields

        public string PropertyCategory;
        public string PropertyItem;
        public string ReadValue;
        public bool IsStemLink;

        #endregion

        public PropertyReadItem() { }


        /// <summary>
        /// Overwrites the category, item and read value with those of source; a null source throws
        /// NullReferenceException.
        /// </summary>
        public void Copy(PropertyReadItem source)
        {
            PropertyCategory = source.PropertyCategory;
            PropertyItem = source.PropertyItem;
            ReadValue = source.ReadValue;
        }

        /// <summary>
        /// Clones the instance
        /// </summary>
        public PropertyReadItem Clone()
        {
            var Clone = new PropertyReadItem();
            Clone.Copy(this);
            return Clone;
        }
    }
}
