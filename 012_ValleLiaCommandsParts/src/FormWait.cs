using System;
using System.Threading.Tasks;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// (Declared here in the controls' namespace, as UserPartsReset names it Controls.FormWait;
	/// it stands on 006's TaskWaitDialog, so it cannot live in 029.)
	/// The wait form that runs a piece of work (e.g. reloading the shared parts) on a worker
	/// thread and closes when it is done: ShowDialog returns OK, or Abort when the work threw.
	/// </summary>
	public class FormWait : ValleLia.Forms.TaskWaitDialog
	{
		public FormWait(Action action)
		{
			this.Task = new Task(action);
		}

		protected override void OnShown(EventArgs e)
		{
			if (this.Task.Status == TaskStatus.Created)
			{
				this.Task.Start();
			}
			base.OnShown(e);
		}
	}
}
