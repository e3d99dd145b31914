/*
 * Merges loose lines, points and faces into composite entities. OnButtonStartClick takes the
 * entities either from the whole drawing or from the selection command, and hands them to
 * EntityComposition. EntityComposition first buckets the entities by a text key built from their
 * attributes. It then builds one composite per bucket, copies each member's primitives into it and
 * deletes the member. Last, it reports the counts to the message log, and also in a message box
 * when the panel's IsAll is set. After the composition the selection is cleared, pending entity
 * updates are flushed and the rubber band is redrawn.
 */
namespace ValleLia.Commands.Common
{
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Entities;
    using ValleLia.Entities.General;
    using System;
    using System.Collections.Generic;
    using Point = ValleLia.Entities.General.Point;
    using Line = ValleLia.Entities.General.Line;
    using Face = ValleLia.Entities.General.Face;
    using Lines = ValleLia.Entities.General.Lines;
    using Points = ValleLia.Entities.General.Points;
    using Faces = ValleLia.Entities.General.Faces;

    public partial class Composition
    {
        /// <summary>
        /// Converts the lines, points and faces (exact types) of the selection, or of the whole
        /// drawing, into composite lines, points and faces: the inverse of CompositionDivide.
        /// Entities are joined only when they share kind, group, view, layer, layout and drawing
        /// attributes (and point type), so the composite looks as they did; the originals are
        /// deleted.
        /// </summary>
        public void OnButtonStartClick(object sender, EventArgs e)
        {
            DbEntities dbEntities = this.panel.IsAll ? FindEntities() : this.cmdSelectEntity.GetEntities();
            EntityComposition(dbEntities);
            this.cmdSelectEntity.Clear();
            FlushUpdateEntities();
            SetRedrawRubber();
            // In selection mode without ObjectStart the command stays open, so the user can select
            // and compose again.
            if (ObjectStart || this.panel.IsAll)
            {
                CommandEnd();
            }
        }

        private void EntityComposition(DbEntities dbEntities)
        {
            string message = "複合図形の作成";
            // The progress range is the number of candidate entities, and each entity takes one
            // step.
            ProgressBar.Start(true, message, 0, dbEntities.Count, 1, 100);

            // Each key maps to one future composite. The keys list keeps the order in which keys
            // were first seen, so composites are created in drawing order rather than in
            // dictionary order.
            var groups = new Dictionary<string, List<CommonEntity>>();
            var keys = new List<string>();
            foreach (DbEntity dbEntity in dbEntities.Values)
            {
                // When PerformStep returns true, collection stops early, but the groups gathered
                // so far are still composed below.
                if (ProgressBar.PerformStep())
                {
                    break;
                }
                var entity = dbEntity as CommonEntity;
                if (entity == null || dbEntity.IsStatusDelete)
                {
                    continue;
                }
                Type type = dbEntity.GetType();
                // The type test compares exact types with GetType, so subclasses of Line, Point or
                // Face are skipped.
                if (type != typeof(Line) && type != typeof(Point) && type != typeof(Face))
                {
                    continue;
                }
                // Two entities share a bucket only if every listed attribute formats to the same
                // text. For example, two lines on the same layer, group and pen but with different
                // PenWidth give different keys and so become two composite lines. Point.Type is
                // part of the key because a composite point carries a single type.
                string key = string.Join("|", type.Name, entity.GroupID, entity.ViewportName, entity.LayerID, entity.LayoutID,
                    entity.PenColor, entity.PenWidth, entity.PenPattern, entity.HatchStyle, entity.HatchPitch, entity.HatchWidth,
                    entity.Paint, entity.CGColor, entity.BaseFloor, (entity is Point point) ? point.Type.ToString() : "");
                if (!groups.ContainsKey(key))
                {
                    groups[key] = new List<CommonEntity>();
                    keys.Add(key);
                }
                groups[key].Add(entity);
            }

            int lineCount = 0, pointCount = 0, faceCount = 0;
            int compositionLineCount = 0, compositionPointCount = 0, compositionFaceCount = 0;
            foreach (string key in keys)
            {
                List<CommonEntity> members = groups[key];
                // Every bucket has at least one member, since a key is only added together with
                // its first entity. This first member supplies the attributes for the whole
                // composite.
                CommonEntity first = members[0];
                CommonEntity composite;
                if (first is Line)
                {
                    composite = CreateEntity(typeof(Lines)) as CommonEntity;
                    lineCount += members.Count;
                    compositionLineCount++;
                }
                else if (first is Point)
                {
                    composite = CreateEntity(typeof(Points)) as CommonEntity;
                    if (composite is Points points)
                    {
                        // The composite takes its point type from the first member, and the key
                        // guarantees that all members share that type.
                        points.Type = ((Point)first).Type;
                    }
                    pointCount += members.Count;
                    compositionPointCount++;
                }
                else
                {
                    composite = CreateEntity(typeof(Faces)) as CommonEntity;
                    faceCount += members.Count;
                    compositionFaceCount++;
                }
                if (composite == null)
                {
                    continue;
                }
                composite.GroupID = first.GroupID;
                composite.ViewportName = first.ViewportName;
                composite.LayerID = first.LayerID;
                composite.LayoutID = first.LayoutID;
                composite.PenColor = first.PenColor;
                composite.PenWidth = first.PenWidth;
                composite.PenPattern = first.PenPattern;
                composite.HatchStyle = first.HatchStyle;
                composite.HatchPitch = first.HatchPitch;
                composite.HatchWidth = first.HatchWidth;
                composite.Paint = first.Paint;
                composite.CGColor = first.CGColor;
                composite.BaseFloor = first.BaseFloor;
                // Each member's primitive list is added to the composite before the member is
                // deleted, so the geometry is kept while the original entity goes away.
                foreach (CommonEntity member in members)
                {
                    var list = ((ICreatePrimitiveList)member).CreatePrimitiveList();
                    if (composite is Lines lines)
                    {
                        lines.AddPrimitive(list);
                    }
                    else if (composite is Points points)
                    {
                        points.AddPrimitive(list);
                    }
                    else if (composite is Faces faces)
                    {
                        faces.AddPrimitive(list);
                    }
                    member.Delete();
                }
            }

            string str = "";
            bool isWarning = false;
            // The warning path is taken only when no composite of any kind was made, for example
            // an empty selection or one holding only other entity types.
            if (compositionLineCount == 0 && compositionPointCount == 0 && compositionFaceCount == 0)
            {
                isWarning = true;
                str += "複合図形の作成ができませんでした\n";
                str += "線・点・面がみつかりませんでした。";
            }
            else
            {
                str += "複合図形を作成しました\n";
                str += $"・線( {lineCount:#,0}個 ) -> 複合線( {compositionLineCount:#,0}個 )\n";
                str += $"・点( {pointCount:#,0}個 ) -> 複合点( {compositionPointCount:#,0}個 )\n";
                str += $"・面( {faceCount:#,0}個 ) -> 複合面( {compositionFaceCount:#,0}個 )\n";
            }
            Message.Information("\n ");
            Message.Information(str);
            Message.Information("\n ");
            // In selection mode the summary goes only to the message log. A message box is shown
            // only when the whole drawing was processed.
            if (this.panel.IsAll)
            {
                if (isWarning)
                {
                    MessageBox.ShowWarning(str, message);
                }
                else
                {
                    MessageBox.ShowInformation(str, message);
                }
            }
            ProgressBar.End();
        }
    }
}
