using System;
namespace ValleLia.Tools
{
	/// <summary>
	/// BlobServer例外
	/// </summary>
	public class BimCloudBlobServerException : BimCloudException
	{
		#region メンバー
		private BimCloudBlobServerError errorType;
		#endregion メンバー
		//--------------------------------------------------------
		#region コンストラクタ/デストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="code"> エラーコード </param>
		/// <param name="message"> エラーメッセージ </param>
		/// <returns> なし </returns>
		public BimCloudBlobServerException(int code, string message) : base(code, message) {
			// Codes the enum does not define become Unknown, so ErrorType is always a defined
			// value; the raw code stays available through ErrorCode.
			if (Enum.IsDefined(typeof(BimCloudBlobServerError), code)) {
				errorType = (BimCloudBlobServerError)code;
			} else {
				errorType = BimCloudBlobServerError.Unknown;
			}
		}
		#endregion コンストラクタ/デストラクタ
		//--------------------------------------------------------
		#region プロパティ
		/// <summary>
		/// BlobServerエラー種別
		/// </summary>
		public BimCloudBlobServerError ErrorType {
			get { return errorType; }
		}
		#endregion プロパティ
	}
}
