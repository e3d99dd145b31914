/*
 * Creates a four-cornered Face from picked points and shows a live preview. Each pick becomes the
 * base point for the next. Pointer moves call SetEntity with the pointer position, which fills the
 * corners not yet picked. On the fourth pick, SetEntity(null) builds the face from the picks
 * alone; the face is then validated and flushed or cancelled, and picks and base point are reset
 * for the next face. The entity field is shared between preview and commit.
 */
namespace ValleLia.Commands.General;

using Commands;
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using Application = ValleLia.Application;
using Point = ValleLia.Math.Point;

public class FaceCreate : Command
{
    //--------------------------------------------------
    private SelectPoint selectPoint;
    /// <summary>
    /// Preview face; null means the next SetEntity call creates a new one.
    /// </summary>
    private Face entity;
    public FaceCreate()
    {
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
        selectEntity.Clear();
        this.AddLayerPanel(LayerPanelValueType.Normal, "図形");
        this.AddDesignPanel(DesignPanelValueType.Color);
        var selectPoint1 = new SelectPoint();
        this.selectPoint = selectPoint1;
        // Picking mode for the four corner points.
        selectPoint1.SelectMode = SelectPoint.SelectModeFlags.NoVectorAndFirstPoint;
        GC.KeepAlive(this);
        return true;
    }
    public override void OnStart()
    {
        base.OperationMessage = "四角形の頂点を４ヶ所､指定します";
        base.SelectItem = this.selectPoint;
    }
    public override void OnEnd()
    {
        this.selectPoint.Clear();
        GC.KeepAlive(this);
    }
    public override void OnModeChanged()
    {
        this.selectPoint.Clear();
        this.selectPoint.SetBasePoint();
        if ((object)this.entity != null)
        {
            this.CancelUpdateEntities();
            this.entity = null;
            this.Invalidate();
        }
    }
    public override void OnMovePoint(SelectedPoint tempItem)
    {
        this.SetEntity(tempItem);
        this.Invalidate();
    }
    public override void OnLeavePoint()
    {
        if ((object)this.entity != null)
        {
            this.CancelUpdateEntities();
            this.entity = null;
            this.Invalidate();
        }
    }
    public override void OnSelectChangedPoint()
    {
        // Reaching four picks commits the face. Afterwards entity is cleared and the base point is
        // reset, so picking starts over for a new face.
        if (this.selectPoint.Count >= 4)
        {
            this.SetEntity(null);
            StringCollection stringCollection1 = new StringCollection();
            if (this.entity.CheckParameters(stringCollection1))
                this.FlushUpdateEntities();
            else
            {
                Application.Message.Error(stringCollection1);
                this.CancelUpdateEntities();
            }
            this.entity = null;
            this.selectPoint.SetBasePoint();
            this.selectPoint.Clear();
        }
        else
        {
            if (this.selectPoint.Count > 0)
            {
                // With one to three picks, the latest pick becomes the base point for the next.
                var lastIndex = this.selectPoint.Count - 1;
                var point1 = this.selectPoint[lastIndex].Point;
                this.selectPoint.SetBasePoint(point1);
            }
            else
            {
                // With no picks left, any preview is cancelled and the base point is reset.
                if ((object)this.entity != null)
                {
                    this.CancelUpdateEntities();
                    this.entity = null;
                    this.Invalidate();
                }
                this.selectPoint.SetBasePoint();
            }
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Building needs at least one pick when previewing and at least two when committing. It takes
    /// up to four picks and pads to four corners: a preview pads with the pointer point, so picks A
    /// and B with pointer P give A, B, P, P; a commit pads with the last pick.
    /// </summary>
    private void SetEntity(SelectedPoint tempPoint)
    {
        if (tempPoint is not null)
        {
            if (this.selectPoint.Count < 1)
            {
                GC.KeepAlive(this);
                return;
            }
        }
        else
        {
            if (this.selectPoint.Count < 2)
            {
                GC.KeepAlive(this);
                return;
            }
        }
        PointArray points = new PointArray();
        var index = 0;
        if (0 < this.selectPoint.Count)
        {
            do
            {
                var point = this.selectPoint[index].Point;
                points.Add(point);
                index = index + 1;
                if (index >= this.selectPoint.Count)
                    break;
            }
            while (index < 4);
        }
        if (tempPoint is not null)
        {
            if (points.Count < 4)
            {
                do
                {
                    points.Add(tempPoint.Point);
                }
                while (points.Count < 4);
            }
        }
        else if (points.Count < 4)
        {
            do
            {
                var lastIndex = this.selectPoint.Count - 1;
                var point1 = this.selectPoint[lastIndex].Point;
                points.Add(point1);
            }
            while (points.Count < 4);
        }
        if ((object)this.entity == null)
            this.entity = (Face)CreateEntity(typeof(Face));
        // Mode comes from the first pick's viewport. Layer, color, width, pattern and paint are
        // reread from the panels on every call, so panel changes show in the preview.
        var viewport = this.selectPoint[0].Viewport;
        var layout = this.selectPoint[0].Layout;
        this.entity.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode);
        this.entity.LayerID = base.GetLayerID("");
        this.entity.PenColor = base.DesignPanel.Color;
        this.entity.PenWidth = base.DesignPanel.Width;
        this.entity.PenPattern = base.DesignPanel.Pattern;
        this.entity.Paint = base.DesignPanel.Paint;
        var point4 = points[3];
        var point3 = points[2];
        var point2 = points[1];
        var firstPoint = points[0];
        this.entity.SetPoint(firstPoint, point2, point3, point4);
        GC.KeepAlive(this);
    }
}
