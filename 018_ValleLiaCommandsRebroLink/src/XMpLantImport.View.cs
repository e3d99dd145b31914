namespace ValleLia.Commands.RebroLink
{
    public partial class XMpLantImport
    {
        /// <summary>Fits the current drawing panel's view to the drawing (the panel's "Fit" zoom).</summary>
        private void SetViewFit()
        {
            ValleLia.Drawing.DrawingPanel panel = this.CurrentDrawingPanel;
            if (panel != null)
            {
                panel.ZoomCommand("Fit");
            }
        }
    }
}
