/*
 * Declares the code values the piping panel uses for drawing mode and material, selects a parts
 * subset by display name, and provides the protected methods that fire the panel's four events.
 * SetPartsSubSet changes nothing but PartsSubSetID, leaving any further updates to that property.
 */
namespace ValleLia.Commands.Facility
{
	public partial class PipingCreatePanel
	{
		/// <summary>
		/// 作図方法（コンストラクタの drawingMode）：PipingCreate が 0、VerticalPipingCreate が 1、PipingCreateFromLines が 2 を渡します。
		/// </summary>
		private enum DrawingMode
		{
			MODE_STANDARD = 0,
			/// <summary>電気の部材も通常の作図（PipingCreatePanel.MaterialControls でラックのカバー種類を出す drawingMode == 0）です。</summary>
			MODE_EL = MODE_STANDARD,
			/// <summary>縦管の作図です。</summary>
			MODE_PLAN = 1,
			FROM_LINES = 2,
		}

		private const int MODE_STANDARD = (int)DrawingMode.MODE_STANDARD;

		/// <summary>
		/// 材料（コンストラクタの materialMode、MaterialMode プロパティ）：PipingCreate の 0 配管、1 ダクト、2 ラック、5 バスダクト、6 電線管、8 配電線。
		/// PipingCreatePanel.MaterialControls の材料ごとの配置と同じ対応です。
		/// </summary>
		private enum MaterialModes
		{
			MODE_REFRIGERANT_PIPE = 0,
			MODE_DUCT = 1,
			MODE_CABLE = 2,
			MODE_PIPING = 5,
			MODE_EL_CABLE_RACK = 6,
			MODE_EL_WIRE_HANGER = 8,
		}

		/// <summary>
		/// 名前を指定して材料（資材サブセット）を選択します。同じ名前の材料がないときは選択を変えません。
		/// </summary>
		public void SetPartsSubSet(string partsSubSetName)
		{
			if (string.IsNullOrEmpty(partsSubSetName) || this.partsSubSetComboBox.Items == null)
			{
				return;
			}
			// Visits entries in sort-path order and stops at the first exact, case-sensitive name
			// match, so among duplicate names the earliest one in that order is chosen.
			foreach (var key in this.partsSubSetComboBox.GetSortPaths())
			{
				// Entries of another type become null through as and are skipped instead of
				// throwing.
				var subSet = this.partsSubSetComboBox.Items[key] as ValleLia.Entities.Facility.PartsSubSet;
				if (subSet != null && subSet.Name == partsSubSetName)
				{
					// PartsSubSetID の設定は平面図の材料と配線材料も合わせます
					this.PartsSubSetID = subSet.ID;
					return;
				}
			}
		}

		protected void raise_SingleModeChanged(object sender, ValleLia.Forms.UserOperationEventArgs e)
		{
			// Reading the delegate into a local before the null check keeps a concurrent
			// unsubscribe from causing a NullReferenceException; the other raisers follow the same
			// pattern.
			ValleLia.Forms.UserOperationEventHandler handler = this.SingleModeChanged;
			if (handler != null) handler(sender, e);
		}

		protected void raise_PartsSubSetConfigureButtonClick(object sender, System.EventArgs e)
		{
			System.EventHandler handler = this.PartsSubSetConfigureButtonClick;
			if (handler != null) handler(sender, e);
		}

		protected void raise_RefrigerantPipeSizeConfigureButtonClick(object sender, System.EventArgs e)
		{
			System.EventHandler handler = this.RefrigerantPipeSizeConfigureButtonClick;
			if (handler != null) handler(sender, e);
		}

		protected void raise_PartsSubSetSelectedChanged(object sender, System.EventArgs e)
		{
			System.EventHandler handler = this.PartsSubSetSelectedChanged;
			if (handler != null) handler(sender, e);
		}
	}
}
