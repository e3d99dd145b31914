/*
 * Builds the noise calculation child panel, whose start and confirm buttons re-raise their clicks
 * as panel events; its parameter load and save hooks do nothing.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    public partial class NorleTiaCalcNoisePanel : UserControl, ICommandChildPanel
    {
        public NorleTiaCalcNoisePanel()
        {
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.Text = "騒音計算";
            }
            catch
            {
                // Releases partly built components before rethrowing a setup failure.
                this.Dispose(true);
                throw;
            }
        }

        #region ICommandChildPanel メンバ

        public virtual void AcquireParameters()
        {
        }

        public virtual void UpdateParameters()
        {
        }

        #endregion
    }
}
