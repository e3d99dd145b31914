using System.Windows.Forms;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// The rotate point command's own ribbon panel. The command reads no setting from it (the
	/// layer and design panels carry what the point takes), so it holds no controls.
	/// </summary>
	public class PartsRotatePointCreatePanel : UserControl, ICommandChildPanel
	{
		public PartsRotatePointCreatePanel()
		{
			this.Name = "PartsRotatePointCreatePanel";
			this.Size = new System.Drawing.Size(0, 0);
		}

		public virtual void AcquireParameters()
		{
		}

		public virtual void UpdateParameters()
		{
		}
	}
}
