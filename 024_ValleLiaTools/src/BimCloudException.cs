namespace ValleLia.Tools
{
	/// <summary>
	/// BIMCLOUD例外
	/// </summary>
	public class BimCloudException : System.Exception
	{
		#region メンバー
		private int errorCode;
		#endregion メンバー
		//--------------------------------------------------------
		#region コンストラクタ/デストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="code"> エラーコード </param>
		/// <param name="message"> エラーメッセージ </param>
		/// <returns> なし </returns>
		public BimCloudException(int code, string message) : base(message) {
			// The raw code is kept even when a subclass cannot map it to a known error type.
			errorCode = code;
		}
		#endregion コンストラクタ/デストラクタ
		//--------------------------------------------------------
		#region プロパティ
		/// <summary>
		/// エラーコード
		/// </summary>
		public int ErrorCode {
			get { return errorCode; }
		}
		#endregion プロパティ
	}
}
