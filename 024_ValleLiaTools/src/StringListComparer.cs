/*
 * Orders strings by their position in the given collection, placing strings not in it after all
 * that are. When both strings have the same position, such as both being absent, it falls back to
 * string.CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ValleLia.Tools
{
    public class StringListComparer:IComparer<string>
    {
        StringCollection order;
        
        public StringListComparer(StringCollection order)
        {
            this.order=order;
        }
        
        public virtual Int32 Compare(string x, string y)
        {
            Int32 indexX=order.IndexOf(x);
            Int32 indexY=order.IndexOf(y);
            if(indexX==indexY)
            {
                return x.CompareTo(y);
            }
            if(indexX<0) return +1;
            if(indexY<0) return -1;
            return indexX.CompareTo(indexY);
        }
    }
}
