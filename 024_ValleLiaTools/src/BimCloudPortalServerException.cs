using System;
namespace ValleLia.Tools
{
	/// <summary>
	/// ポータルサーバー例外
	/// </summary>
	public class BimCloudPortalServerException : BimCloudException
	{
		#region メンバー
		private BimCloudPortalServerError errorType;
		#endregion メンバー
		//--------------------------------------------------------
		#region コンストラクタ/デストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="code"> エラーコード </param>
		/// <param name="message"> エラーメッセージ </param>
		/// <returns> なし </returns>
		public BimCloudPortalServerException(int code, string message) : base(code, message) {
			// Codes the enum does not define become Unknown, so ErrorType is always a defined
			// value; the raw code stays available through ErrorCode.
			if (Enum.IsDefined(typeof(BimCloudPortalServerError), code)) {
				errorType = (BimCloudPortalServerError)code;
			} else {
				errorType = BimCloudPortalServerError.Unknown;
			}
		}
		#endregion コンストラクタ/デストラクタ
		//--------------------------------------------------------
		#region プロパティ
		/// <summary>
		/// ポータルサーバーエラー種別
		/// </summary>
		public BimCloudPortalServerError ErrorType {
			get { return errorType; }
		}
		#endregion プロパティ
	}
}
