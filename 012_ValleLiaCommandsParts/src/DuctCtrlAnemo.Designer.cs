namespace ValleLia.Commands.Parts
{
	partial class DuctCtrlAnemo
	{
		private System.ComponentModel.IContainer components;
		
		private void DisposeComponents()
		{
			System.ComponentModel.IContainer container = this.components;
			if (container != null) {
				container.Dispose();
			}
			System.GC.KeepAlive(this);
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				try {
					this.DisposeComponents();
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}
	}
}
