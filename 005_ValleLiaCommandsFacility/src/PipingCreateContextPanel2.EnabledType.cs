using System;

namespace ValleLia.Commands.Facility
{
	// Members of PipingCreateContextPanel2 that the pipe context panel (PipingCreateContextPanel1)
	// builds on.
	public partial class PipingCreateContextPanel2
	{
		/// <summary>
		/// 形状リストだけの使用可否を設定します（EnabledType と違い、反転のチェックボックスはそのままです）。
		/// </summary>
		public void SetEnabledType(bool value)
		{
			this.typeListBox.Enabled = value;
			this.noPartsLabel.Enabled = value;
			GC.KeepAlive(this);
		}
	}
}
