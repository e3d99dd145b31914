/*
 * Holds a numbered, named joint with a count, and formats it as a display label.
 */
namespace ValleLia.Commands.Drawing
{
using ValleLia.Databases;

using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using O=System.Object;
using L=System.Collections.Generic.List<object>;
using B=System.Boolean;
using J=ValleLia.Databases;

public class JointNumberData 
    {
    public int Number;
    public string Name;
    public int Count;
    /// <summary>
    /// Count starts at 1, so a new entry shows no count suffix.
    /// </summary>
    public JointNumberData() { Count = 1; }
    public override string ToString() 
           {
           int sc = this.Count;
           // For example, Number 3, Name A and Count 1 give [3]A, while Count 4 gives [3]A…4個.
           if(sc == 1)
               { return "[" + this.Number.ToString() + "]" + this.Name; }
           else { return "[" + this.Number.ToString() + "]" + this.Name + "…" + sc.ToString() + "個"; }
           }
    }
}
