/*
 * Queries a hardware license dongle through the Hasp API, one feature ID per call, with no state
 * shared between calls. Each check logs in to the dongle with the class's vendor code, reads what
 * it needs and calls Logout on the success path. A failed login is folded into the return value
 * (false or 0) rather than thrown. IsTooManyUsers and HasLicenseIncludeTooManyUsers treat the
 * TooManyUsers status specially. IsBorrowing reads two XML session-info documents to decide
 * whether the license is time-limited.
 */
using System;
using System.Xml;
using System.Security;
using Aladdin.HASP;

namespace RebroLauncher {
    /// <summary>
    /// All members are static, so callers use the class without creating an instance.
    /// </summary>
    class LDKUtility {

        // ベンダーコード
        private const string vendorCode = "YOUR_VENDOR_CODE_HERE";

        // ライセンス所持チェック
        public static bool HasLicense(int featureID)
        {
            // ドングル初期化
            Hasp hasp = new Aladdin.HASP.Hasp(HaspFeature.FromFeature(
                (int)featureID));

            // ドングルにログインし、フィーチャを有効にする
            HaspStatus status = hasp.Login(LDKUtility.vendorCode);

            // ログイン失敗時
            if(status != HaspStatus.StatusOk)
            {
                // No Logout is needed here because Login did not succeed; any non-OK status,
                // TooManyUsers included, counts as no license.
                return false;
            }

            //正常終了なのでログアウト
            hasp.Logout();

            // Reached only when Login returned StatusOk for the feature.
            return true;
        }

        // ライセンス所持チェック
        public static bool HasLicenseIncludeTooManyUsers(int featureID, ref string errMsg)
        {
            // ドングル初期化
            Hasp hasp = new Aladdin.HASP.Hasp(HaspFeature.FromFeature((int)featureID));

            // ドングルにログインし、フィーチャを有効にする
            HaspStatus stat = hasp.Login(LDKUtility.vendorCode);
            // errMsg is filled before the status check, so the caller gets the status name and its
            // numeric value as Name(number) on success and on failure alike.
            errMsg = string.Format("{0}({1})", stat.ToString(), (int)stat);

            // ログイン失敗時
            if (stat != HaspStatus.StatusOk)
            {
                // ライセンスはあるけど同時に使っている人が多過ぎる場合
                return (stat == HaspStatus.TooManyUsers);
            }

            //正常終了なのでログアウト
            hasp.Logout();

            // Differs from HasLicense only in the failure branch above: TooManyUsers also yields
            // true, because the license exists and only its concurrent-user limit is reached,
            // while any other failure yields false.
            return true;
        }

        // ライセンス所持チェック
        public static bool HasLicenseIncludeTooManyUsers(int featureID)
        {
            string errMsg = null;      // ドングルのエラーメッセージを返す 

            // The status text written into errMsg is discarded, so this overload returns the same
            // true/false as the ref version.
            return HasLicenseIncludeTooManyUsers(featureID, ref errMsg);
        }
        
        // 同時接続制限を超えていないかチェック
        public static bool IsTooManyUsers(int featureID)
        {
            // ドングル初期化
            Hasp hasp = new Aladdin.HASP.Hasp(HaspFeature.FromFeature(
                (int)featureID));

            // ドングルにログインし、フィーチャを有効にする
            HaspStatus status = hasp.Login(LDKUtility.vendorCode);

            // 同時接続数制限を超えていないかチェック
            if(status != HaspStatus.StatusOk)
            {
                // ドングルステータスが使用ユーザー数エラーの場合（TooManyUsers）
                return (status == HaspStatus.TooManyUsers);
            }

            //正常終了なのでログアウト
            hasp.Logout();

            // Returns true only when Login failed with TooManyUsers; a successful login means the
            // limit was not exceeded, and any other failure is also reported as false.
            return false;
        }

        // 貸し出し（期限付き）ライセンスかチェック
        public static bool IsBorrowing(int featureID)
        {
            XmlElement elem;
            // <チェック項目>
            // ドングルから取得したlicense_typeのチェック
            XmlNodeList lcSelectNodeList;           // 期限付きライセンスチェック用リスト
            // Set only by the maxlogins check below: true when the first maxlogins text is not
            // "unlimited" and parses as an int. For example "5" gives true, while "unlimited" or
            // "abc" leaves it false.
            bool hasLicense = false;            // ライセンスチェック用フラグ
            // Set true for a trial license_type with numeric time_start and total_time, or for an
            // expiration license_type with a numeric exp_date.
            bool tlSelectNodeExists = false;        // 期限ノードチェック用フラグ
            // </チェック項目>

            //  ドングルから取得したコメントドキュメント
            string vendorInfoString = null;
            string sessionInfoString = null;

            //  ライセンスクラスインスタンス
            Hasp hasp = null;

            // ドングル初期化
            hasp = new Aladdin.HASP.Hasp(HaspFeature.FromFeature((int)featureID));

            //  ドングルにログインし、フィーチャを有効にする
            HaspStatus status = hasp.Login(LDKUtility.vendorCode);

            // ログイン失敗時
            if (status != HaspStatus.StatusOk)
            {
                // A failed login is reported as not borrowing, the same result as a license
                // without a time limit.
                return false;
            }

            // チェックオブジェクト初期化
            hasLicense = false;
            tlSelectNodeExists = false;

            // 取得ドキュメント初期化
            sessionInfoString = null;

            //取得したドキュメントがnull以外の場合にドングル取得文字列読込＆復号化
            if (hasp.GetSessionInfo(Hasp.SessionInfo, ref sessionInfoString) == HaspStatus.StatusOk)
            {
                // コメントドキュメント初期化
                XmlDocument xmlWriteDoc = new XmlDocument();

                // 取得したドキュメントのロード
                xmlWriteDoc.LoadXml(sessionInfoString);

                // The result of the predefined Hasp.SessionInfo format is searched for maxlogins
                // anywhere in the tree.
                elem = xmlWriteDoc.DocumentElement;
                if (elem != null)
                {
                    // 最大同時接続数取得
                    // <hasp_info>"
                    //    <feature type="local">" 
                    //        <license_id> 1000
                    //        <license location="local">
                    //            <maxlogins>unlimited</maxlogins>
                    lcSelectNodeList = elem.GetElementsByTagName("maxlogins");
                    if (lcSelectNodeList != null && lcSelectNodeList.Count > 0)
                    {
                        // "maxlogins"の文字列がunlimitedかどうか
                        string miniString = "unlimited";
                        // Only the first maxlogins element decides; empty text fails the int parse
                        // and leaves hasLicense false.
                        if (lcSelectNodeList[0].InnerText != miniString)
                        {
                            // ドングル取得文字列から数値を抽出する
                            int lcLimitDay = 0;
                            // Only whether the parse succeeds is kept; the parsed number itself is
                            // not used.
                            hasLicense = int.TryParse(lcSelectNodeList[0].InnerText, out lcLimitDay);
                        }
                    }
                }
                // ライセンス形式の取得
                // "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>
                // <haspformat root=\"hasp_info\">
                //    <feature>
                //        <attribute name=\"id\" />
                //        <element name=\"license\" />
                //        <hasp>
                //          <attribute name=\"id\" />
                //          <attribute name=\"type\" />
                //        </hasp>
                //    </feature>
                // </haspformat>"
                string vendorLTFormat = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" +
                                   "<haspformat root=\"hasp_info\">" +
                                   "    <feature>" +
                                   "        <attribute name=\"id\" />" +
                                   "        <element name=\"license\" />" +
                                   "        <hasp>" +
                                   "          <attribute name=\"id\" />" +
                                   "          <attribute name=\"type\" />" +
                                   "        </hasp>" +
                                   "    </feature>" +
                                   "</haspformat>";
                // The custom format asks for the feature id, its license element, and the hasp id
                // and type; license_type and the time fields are looked up in that result.
                vendorInfoString = null;
                if (hasp.GetSessionInfo(vendorLTFormat, ref vendorInfoString) == HaspStatus.StatusOk)
                {
                    //コメントドキュメント初期化
                    XmlDocument xmlLTDoc = new XmlDocument();

                    //取得したドキュメントのロード
                    xmlLTDoc.LoadXml(vendorInfoString);

                    // ライセンスドキュメントのルートノード読込み
                    elem = xmlLTDoc.DocumentElement;
                    if (elem != null)
                    {
                        // license_typeノードを取得
                        lcSelectNodeList = elem.GetElementsByTagName("license_type");
                        if (lcSelectNodeList != null && lcSelectNodeList.Count > 0)
                        {
                            //----------trial版期限確認  取得文字列"<time_start>,<total_time>,<license_type>trial</license_type>"

                            // 文字列"trial"を定義
                            string miniString = "trial";
                            // Only the first license_type element is compared, and the comparison
                            // is case-sensitive.
                            if (lcSelectNodeList[0].InnerText == miniString)
                            {
                                lcSelectNodeList = elem.GetElementsByTagName("time_start");
                                if (lcSelectNodeList != null && lcSelectNodeList.Count > 0
                                     && !string.IsNullOrEmpty(lcSelectNodeList[0].InnerText))
                                {
                                    ulong stDate = 0;
                                    if (ulong.TryParse(lcSelectNodeList[0].InnerText, out stDate))
                                    {
                                        lcSelectNodeList = elem.GetElementsByTagName("total_time");
                                        if (lcSelectNodeList != null && lcSelectNodeList.Count > 0
                                             && !string.IsNullOrEmpty(lcSelectNodeList[0].InnerText))
                                        {
                                            ulong ttTime = 0;
                                            if (ulong.TryParse(lcSelectNodeList[0].InnerText, out ttTime))
                                            {
                                                // The two values must parse as unsigned 64-bit
                                                // numbers, but they are not compared with anything,
                                                // so only their presence and format matter.
                                                tlSelectNodeExists = true;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // トライアル版でないとき

                                string miniString2 = "expiration";
                                // Any license_type other than trial or expiration leaves
                                // tlSelectNodeExists false.
                                if (lcSelectNodeList[0].InnerText == miniString2)
                                {
                                    lcSelectNodeList = elem.GetElementsByTagName("exp_date");
                                    if (lcSelectNodeList != null && lcSelectNodeList.Count > 0
                                         && !string.IsNullOrEmpty(lcSelectNodeList[0].InnerText))
                                    {
                                        ulong exDate = 0;
                                        // As in the trial branch, a parsable exp_date is all that
                                        // is required; the date is not compared with the current
                                        // time.
                                        tlSelectNodeExists = ulong.TryParse(lcSelectNodeList[0].InnerText, out exDate);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //  ドングルからログアウト
            hasp.Logout();

            // 所持&期限付きライセンスならば
            return (hasLicense == true && tlSelectNodeExists == true ? true : false);
        }


        // ドングルのシリアル番号取得
        public static Int32 GetSerialNumber(int featureID)
        {
            // ドングル初期化
            Hasp hasp = new Aladdin.HASP.Hasp(HaspFeature.FromFeature(
                (int)featureID));

            //  ドングルにログインし、フィーチャを有効にする
            HaspStatus status = hasp.Login(LDKUtility.vendorCode);

            // ログイン失敗時
            if (status != HaspStatus.StatusOk)
            {
                // 0 is returned both for a failed login and for a failed read below, so callers
                // cannot tell the two apart from the value.
                return 0;
            }

            // ドングルの0xFFF5(65525)にアクセスする
            HaspFile haspFile = hasp.GetFile(Aladdin.HASP.HaspFileId.ReadOnly);
            // The position is set to the file start because the serial number is read as the Int32
            // at offset 0 of the read-only file.
            haspFile.FilePos = 0;       // ファイル先頭

            // シリアル番号取得
            Int32 sNumber = 0;
            if (haspFile.Read(ref sNumber) != HaspStatus.StatusOk)
            {
                // 読み込み失敗
                sNumber = 0;
            }

            // ドングルアクセス終了
            hasp.Logout();

            // The dongle is logged out before the value is handed back, so no session stays open.
            return sNumber;
        }
    }
}
