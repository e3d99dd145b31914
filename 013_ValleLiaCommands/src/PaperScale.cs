namespace ValleLia.Commands
{
    /// <summary>
    /// How a layout's drawing fits a new paper size (Command.GetPaperScale): the scale from the old
    /// paper to the new one, and the offsets that centre the drawing on the new paper.
    /// </summary>
    public class PaperScale
    {
        public double Scale;
        public double OffsetX;
        public double OffsetY;
    }
}
