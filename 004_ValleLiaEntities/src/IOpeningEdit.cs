/*
 * Declares the operations for editing the openings an entity holds, each addressed by an integer
 * index and kept either as a point array or as a circle. Callers add openings on a drawing
 * surface, read or replace them by index, remove them, count them, and check whether one is a
 * circle. PointsDetail goes with SetOpeningEditPoints to report what kind of edit was made and
 * which point indices it touched.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using System.Collections.Generic;

namespace ValleLia.Entities {
    public interface IOpeningEdit {

        public enum EditType {
            Move,
            AllMove,
            Remove,
            Insert,
            Rotate,
            VertexMove,
            BorderMove
        }

        /// <summary>
        /// Pairs one EditType, fixed at construction, with an index list that starts empty and that
        /// callers fill through the exposed list after creating the object.
        /// </summary>
        public class PointsDetail {
            private List<int> indexList;
            private EditType type;
            public PointsDetail(EditType type) {
                indexList = new List<int>();
                this.type = type;
            }
            public EditType Type {
                get {
                    return type;
                }
            }
            public List<int> IndexList {
                get {
                    return indexList;
                }
            }
        }

        Point OpeningEditBasePoint {
            get;
        }

        Point GetOpeningEditVector(IDrawingSurface drawingSurface);
        Point GetOpeningEditNormal(IDrawingSurface drawingSurface);
        bool CanOpeningSurface(IDrawingSurface drawingSurface);
        Plane[] GetOpeningEditSurface();
        PointArray GetOpeningEditPoints(int index);
        Circle GetOpeningEditCircle(int index);
        /// <summary>
        /// The detail argument carries the kind of edit and the affected point indices alongside
        /// the replacement points.
        /// </summary>
        void SetOpeningEditPoints(IDrawingSurface drawingSurface, int index, PointArray points, PointsDetail detail);
        void SetOpeningEditCircle(IDrawingSurface drawingSurface, int index, Point center, double radius);
        void AddOpeningEdit(IDrawingSurface drawingSurface, Point center, double radius);
        void AddOpeningEdit(IDrawingSurface drawingSurface, PointArray points);
        bool IsOpeningEditError();
        void RemoveOpeningEditAt(int index);
        int GetOpeningEditCount();
        bool IsOpeningEditCircle(int index);

        void OpeningCircleToRect();

    }
}
