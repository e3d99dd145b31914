/*
 * Holds an address, subject and message as three public strings. It stores them in a
 * SettingsProvider under keys built from a caller's prefix and copies them between instances. Load
 * and Save share one key scheme, so values saved under a prefix are read back with that same
 * prefix. Clone builds a new instance and fills it through Copy.
 */
using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// メールの送信に関して使用する。
    /// </summary>
    public class MailSenderSetting
    {
        /// <summary>
        /// アドレスを保持する。
        /// </summary>
        public string Address;

        /// <summary>
        /// タイトルを保持する。
        /// </summary>
        public string Subject;

        /// <summary>
        /// メッセージを保持する。
        /// </summary>
        public string Message;


        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public MailSenderSetting()
        {
        }

        #region SettingsProvider

        /// <summary>
        /// ロード。
        /// </summary>
        /// <param name="setting">ロード元を指定する。</param>
        /// <param name="key">キーを指定する。</param>
        public void Load(SettingsProvider setting, string key)
        {
            string message = null;
            string subject = null;
            string address = null;

            // Each local is reset to an empty string before GetValue, so it is never null going
            // in. With key "Mail", the keys read are "MailTemplate.Address",
            // "MailTemplate.Subject" and "MailTemplate.Message".
            address = "";
            setting.GetValue(key + "Template." + nameof(this.Address), ref address);
            this.Address = address;

            subject = "";
            setting.GetValue(key + "Template." + nameof(this.Subject), ref subject);
            this.Subject = subject;

            message = "";
            setting.GetValue(key + "Template." + nameof(this.Message), ref message);
            this.Message = message;
            // GC.KeepAlive(this) only keeps this instance reachable up to this point and has no
            // effect on the stored values.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// セーブ。
        /// </summary>
        /// <param name="setting">セーブ先を指定する。</param>
        /// <param name="key">キーを指定する。</param>
        public void Save(SettingsProvider setting, string key)
        {
            var address = this.Address;
            // Writes under the same three keys that Load reads, so Save followed by Load with the
            // same key and provider restores all three fields.
            setting.SetValue(key + "Template." + nameof(this.Address), address);

            var subject = this.Subject;
            setting.SetValue(key + "Template." + nameof(this.Subject), subject);

            var message = this.Message;
            setting.SetValue(key + "Template." + nameof(this.Message), message);
            GC.KeepAlive(this);
        }

        #endregion

        #region 複製

        /// <summary>
        /// コピー。
        /// </summary>
        /// <param name="baseSetting"></param>
        public void Copy(MailSenderSetting baseSetting)
        {
            // Assigns the three string references directly; baseSetting must not be null.
            this.Address = baseSetting.Address;
            this.Subject = baseSetting.Subject;
            this.Message = baseSetting.Message;
        }

        /// <summary>
        /// クローン。
        /// </summary>
        /// <returns></returns>
        public MailSenderSetting Clone()
        {
            var result = new MailSenderSetting();
            result.Copy(this);
            return result;
        }

        #endregion
    }
}
