/*
 * Orders uint values by their position in a supplied list rather than by numeric value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;


namespace ValleLia.Tools
{
    class OrderComparer : IComparer<uint>
    {
        IList<uint> order;
        public OrderComparer(IList<uint> order)
        {
            this.order = order;
        }

        public int Compare(uint x, uint y)
        {
            // Values absent from the list get index -1 and sort before all listed ones; with order
            // {5,3}, Compare(3,5) is 1.
            return order.IndexOf(x) - order.IndexOf(y);
        }
    }
}
