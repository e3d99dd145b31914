/*
 * Orders strings by delegating to StringConvert.CompareDivideNumber, for use wherever an
 * IComparer<string> is expected.
 */
using System.Collections;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public class StringNameComparer : IComparer<string>
	{
		#region IComparer<string>

		public virtual int Compare(string x, string y)
        {
            return StringConvert.CompareDivideNumber(x, y);
        }

		#endregion
	}
}
