using System;
using ValleLia.Drawing;
using MathArc = ValleLia.Math.Arc;

namespace ValleLia.Commands.Architecture;

public partial class TerritoryDivide
{
    /// <summary>
    /// 円弧を作成します: the arc (a ValleLia.Math.Arc in viewport space) is taken back to the model as the line and
    /// polyline results are (divided by the scale, then the reverse matrix) and drawn in the design panel's pen.
    /// </summary>
    /// <param name="arcValue">結果の円弧を指定します。</param>
    /// <param name="viewport">現在ビューポートを指定します。</param>
    /// <param name="groupID">グループIDを指定。</param>
    private void CreateResultArcEntity(ValueType arcValue, Viewport viewport, UInt32 groupID)
    {
        MathArc arc = (MathArc)arcValue;
        arc.Scale(1.0 / viewport.TransformScale);
        arc.Rotate(viewport.TransformReverseMatrix);

        ValleLia.Entities.General.Arc resultArc = (ValleLia.Entities.General.Arc)this.CreateEntity(typeof(ValleLia.Entities.General.Arc));
        resultArc.SetCommonMode(this.CurrentLayout, viewport, this.DesignPanel.ModelMode);
        resultArc.LayerID = this.GetLayerID();
        resultArc.GroupID = groupID;
        resultArc.PenColor = this.DesignPanel.Color;
        resultArc.PenWidth = this.DesignPanel.Width;
        resultArc.PenPattern = this.DesignPanel.Pattern;
        resultArc.BasePoint = arc.Center;
        resultArc.Normal = arc.Normal;
        resultArc.Vector = arc.Vector;
        resultArc.Radius = arc.Radius;
        resultArc.StartAngle = arc.StartAngle;
        resultArc.SweepAngle = arc.SweepAngle;

        GC.KeepAlive(this);
    }
}
