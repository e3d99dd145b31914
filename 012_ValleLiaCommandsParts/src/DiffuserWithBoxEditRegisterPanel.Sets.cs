/*
 * Releases the designer's component container when disposing is true, then always passes the same
 * flag on to the base disposal, even if disposing the container throws.
 */
namespace ValleLia.Commands.Parts
{
    public partial class DiffuserWithBoxEditRegisterPanel
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

    }
}
