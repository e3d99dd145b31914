/*
 * Carries the outcome of a shared-settings lock attempt, together with the lock holder's machine,
 * user and time as strings, and turns them into a Japanese message explaining why editing cannot
 * start.
 */
namespace ValleLia.Tools
{
    public class SharingLockInfo
    {
        public bool Success = false;
        public bool ReadOnly = false;
        public string GUID;
        public string MachineName;
        public string UserName;
        public string Datetime;
        public string MsgLockInfo
        {
            get
            {
                string result = "";
                // When ReadOnly is set, the message names missing folder access and leaves out
                // MachineName, UserName and Datetime. Otherwise it lists the lock holder, with
                // Datetime inserted as given.
                if (ReadOnly)
                {
                    result += "共有設定のフォルダにアクセス権限がないため、" + "\n";
                    result += "編集を開始することができません。";
                }
                else
                {
                    result += "共有設定が他のユーザーにより編集中のため、" + "\n";
                    result += "編集を開始することができません。" + "\n\n";
                    result += "<編集中のユーザー>" + "\n";
                    result += "　PC名　　　　" + MachineName + "\n";
                    result += "　アカウント　" + UserName + "\n";
                    result += "　" + Datetime;
                }
                return result;
            }
        }
    }
}
