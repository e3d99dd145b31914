/*
 * Defines a plain record of category, name, value and display-text strings, and an ArrayList that
 * raises Cleared after each Clear so subscribers learn the list is empty.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace ValleLia.Forms.Controls
{
    public class ValueBoxItemWithCategory
    {
        public string Category;
        public string Name;
        public string Value;
        public string DisplayText;

        public ValueBoxItemWithCategory(
            string category,
            string name,
            string value,
            string displayText)
        {
            Category = category;
            Name = name;
            Value = value;
            DisplayText = displayText;
        }

        /// <summary>
        /// This overload never assigns DisplayText, so it stays null.
        /// </summary>
        public ValueBoxItemWithCategory(
            string category,
            string name,
            string value)
        {
            Category = category;
            Name = name;
            Value = value;
        }
    }

    [DefaultMemberAttribute("Item")]
    public class ValueBoxItems : ArrayList
    {
        public event EventHandler Cleared;

        public override void Clear()
        {
            base.Clear();

            // base.Clear runs first, so handlers see an empty list; with no subscribers, nothing
            // is raised.
            if (Cleared != null)
            {
                Cleared(this, EventArgs.Empty);
            }
        }
    }
}
