/*
 * Groups a selected point with its drawing panel, layout, viewport and entity in one public-field
 * object.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Commands
{
    public class TrackerParam
    {
        public Point SelectPoint;
        public DrawingPanel DrawingPanel;
        public Layout Layout;
        public Viewport Viewport;
        public DbEntity Entity;
    }
}
