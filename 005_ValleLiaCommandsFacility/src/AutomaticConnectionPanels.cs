/*
 * Declares the two panel contracts used for automatic connection: one only receives an
 * AutomaticConnectionSetting, the other also returns it and validates its input.
 */
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 自動接続処理パネル。
	/// </summary>
	public interface IAutomaticConnectionProcessPanel
	{
		void SetSetting(AutomaticConnectionSetting setting);
	}

	/// <summary>
	/// 自動接続設定パネル。
	/// </summary>
	public interface IAutomaticConnectionSettingPanel
	{
		void SetSetting(AutomaticConnectionSetting setting);
		AutomaticConnectionSetting GetSetting();
		/// <summary>
		/// Returns whether the entered values are valid; invalid cases can be reported back to the
		/// caller through the ref array.
		/// </summary>
		bool IsValidParameters(ref string[] invalidMessages);
	}
}
