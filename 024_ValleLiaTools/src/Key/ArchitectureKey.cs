namespace ValleLia.Tools.Key {
	using System;

	/// <summary>
	/// 建築項目のキー
	/// </summary>
	public struct ArchitectureKey {

		///<summary>アクセスドア</summary>
		public const String Accessdoor = "Accessdoor";

		///<summary>防火区画部品</summary>
		public const String FireCompartmentParts = "FireCompartmentParts";

	}
}
