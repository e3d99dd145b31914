/*
 * Groups integer constants giving maximum lengths for integer, double and text values.
 */
using System;
using System.Windows.Forms;


namespace ValleLia.Forms.Controls
{
    public class ValueMaxLength
    {
        public const int Integer = 11;
        public const int Double = 23;
        public const int Text = 32766;
    }
}
