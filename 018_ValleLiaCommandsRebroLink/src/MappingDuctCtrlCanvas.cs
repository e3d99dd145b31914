
/*
 * Provides the duct canvas part panel, which shows only a label whose text and layout come from
 * resources. It takes part in Enter-key focus handling but registers no targets, and it overrides
 * none of the parameter methods.
 */
namespace ValleLia.Commands.RebroLink
{
	/// <summary>
	/// ダクト キャンバス部品コントロール
	/// </summary>
	public class MappingDuctCtrlCanvas : MappingPartsControl, ValleLia.Forms.IMoveFocusByEnterKey
	{
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.Container components	= null;
		
		//--------------------------------------------------------------------------------
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MappingDuctCtrlCanvas()
		{
			// If setup throws, the partly built control is disposed before the exception
			// propagates.
			var successful = false;
			try
			{
				InitializeComponent();

				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				successful = true;
			}
			finally
			{
				if (!successful)
				{
					Dispose();
				}
			}
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// コンポーネントを初期化する
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingDuctCtrlCanvas));
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// MappingDuctCtrlCanvas
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label1);
			this.Name = "MappingDuctCtrlCanvas";
			this.ResumeLayout(false);
		}
		/// <summary>
		/// リソースの後始末をする
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components starts as null and is never assigned here, so the check keeps explicit
			// disposal from failing.
			if (disposing)
			{
				if (this.components != null) 
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		#region IMoveFocusByEnterKey メンバ
		/// <summary>
		/// EnterKeyによるフォーカスの移動をハンドリング
		/// </summary>
		/// <param name="list">フォーカス移動リクエストリスト</param>
		public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
		}
		#endregion
	}
	
}
