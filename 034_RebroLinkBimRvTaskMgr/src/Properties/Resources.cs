namespace RebroLinkBimRvTaskMgr.Properties
{
    /// <summary>
    /// The program's resources. The art is missing, so ProgressAnimation is a blank placeholder:
    /// a 16x16 GIF of two transparent frames, 100 ms each, so that ImageAnimator still ticks and
    /// the dialog still repaints its rows on each frame.
    /// </summary>
    internal class Resources
    {
        internal static System.Drawing.Bitmap ProgressAnimation
        {
            get
            {
                return new System.Drawing.Bitmap(new System.IO.MemoryStream(System.Convert.FromBase64String(
                    "R0lGODlhEAAQAPAAAAAAAAAAACH5BAEKAAAAIf8LTkVUU0NBUEUyLjADAQAAACwAAAAAEAAQAAACDoSPqcvtD6OctNqLsz4FACH5BAEKAAAALAAAAAAQABAAAAIOhI+py+0Po5y02ouzPgUAOw==")));
            }
        }
    }
}
