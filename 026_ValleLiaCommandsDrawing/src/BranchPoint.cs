/*
 * Holds one branch point as a plain data record: its entity, its coordinates and its branch type.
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

public class BranchPoint 
    {
    public DbEntity entity;//分岐点エンティティ
    public double xx,yy;//座標
    /// <summary>
    /// Starts with no entity at the origin, with Joint as the branch type.
    /// </summary>
    public BranchPoint() { entity = null; xx = 0.0; yy = 0.0; BranchType = BranchPointTypes.Joint; }
    public BranchPointTypes BranchType;
    }
}
