/*
 * Holds the state of one drag action on a docking layout: its kind, its start and floating points,
 * and the split sizes and tab widths recorded before dragging. Assigning a kind resets both
 * indices and clears both lists.
 */
namespace ValleLia.Forms.Docking
{
    using System.Collections.Generic;
    using System.Drawing;


    public class ActionInfo
    {   
        public ActionInfo()
        {
            // The lists must exist before Type is assigned below, because its setter clears them.
            SplitSize = new List<int>();
            TabWidth = new List<int>();
            this.Type = ActionInfo.Types.None;
        }

        ActionInfo.Types type;
        public enum Types
        {
            None,
            Normal = None,
            Size,
            SplitSize,        
            SplitTitle,
            Tab,
            Floating
        }

        public Types Type
        {
            get { return type; }

            set
            {
                type = value;
                this.SplitIndex = -1;
                this.TabIndex = -1;
                SplitSize.Clear();
                TabWidth.Clear();

            }
        }

        //before dragging
        public Point StartPoint;
        public Point FloatingPoint;
        public List<int> SplitSize;
        public List<int> TabWidth;
        public int SplitIndex;
        public int TabIndex;
    }
}
