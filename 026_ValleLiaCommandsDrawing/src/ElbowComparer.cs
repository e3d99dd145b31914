/*
 * Orders tuples by their third item only: ascending when built with isParent true, descending
 * otherwise; the first two items never affect the result.
 */
using System;

using System.Collections.Generic;



namespace ValleLia.Commands.Drawing

{
internal class ElbowComparer : IComparer<Tuple<uint, short, double>>

{

    private bool isParent;



    public ElbowComparer(bool isParent)

    {

        this.isParent = isParent;

    }



    public int Compare(Tuple<uint, short, double> x, Tuple<uint, short, double> y)

    {

        if (isParent)

        {

            return x.Item3.CompareTo(y.Item3);

        }

        else

        {

            return y.Item3.CompareTo(x.Item3);

        }

    }

}

}
