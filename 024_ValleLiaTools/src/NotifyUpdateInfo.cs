/*
 * Tracks one on/off preference for periodic update notices, stored as a single keyed line in a
 * UTF-8 text file in a given folder. It also records whether a separate marker file existed there
 * when the object was built. The flag starts false, so LoadSetting must run before
 * IsNotifyUpdateSetting means anything; when no settings file exists, LoadSetting creates the
 * folder, sets the flag to true and saves it. SetNotifyUpdateSetting changes only memory until
 * SaveSetting writes the file, and errors while reading or writing the file are ignored.
 */
using System;
using System.IO;
using System.Text;

namespace ValleLia.Tools
{
    public class NotifyUpdateInfo
    {
        public NotifyUpdateInfo(string updateInfoPath)
        {
            this.updateInfoPath = updateInfoPath;
            string notNotifyUpdateDatPath = Path.Combine(updateInfoPath, NotifyUpdateDatFileName);
            // Checked only once, here; a marker file that appears or disappears later is not
            // reflected.
            this.isExistNotNotifyUpdateDatFile = File.Exists(notNotifyUpdateDatPath);
        }

        /// <summary>
        /// Get Path of NotifyUpdateSetting.txt
        /// </summary>
        public string NotifyUpdateSettingPath
        {
            get
            {
                string path = Path.Combine(updateInfoPath, NotifyUpdateSettingFileName);
                return path;
            }
        }

        public bool IsExistNotNotifyUpdateDatFile
        {
            get { return isExistNotNotifyUpdateDatFile; }
        }

        /// <summary>
        /// 定期更新通知をするかどうか
        /// </summary>
        public bool IsNotifyUpdateSetting
        {
            get { return isNotifyUpdateSetting; }
        }

        public void SetNotifyUpdateSetting(bool isNotifyUpdateSetting)
        {
            this.isNotifyUpdateSetting = isNotifyUpdateSetting;
        }

        public void LoadSetting()
        {
            if (File.Exists(NotifyUpdateSettingPath))
            {
                try
                {
                    TextReader sr = new StreamReader(NotifyUpdateSettingPath, Encoding.UTF8);
                    string line = null;
                    // Every non-empty line that starts with the key sets the flag, so the last
                    // such line wins. The text after the key must equal "True" exactly, as
                    // bool.ToString writes it, or the flag becomes false.
                    while (sr.Peek() >= 0)
                    {
                        line = sr.ReadLine();
                        if (line == null || line == "")
                            continue;
                        if (line.StartsWith(TopKeyNotifyUpdate))
                        {
                            isNotifyUpdateSetting = (GetVal(line, TopKeyNotifyUpdate) == true.ToString()) ? true : false;
                        }
                    }
                    sr.Close();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // Directory.CreateDirectory leaves an existing folder unchanged, so this only has
                // an effect when the folder is missing.
                if (!File.Exists(updateInfoPath))
                    Directory.CreateDirectory(updateInfoPath);

                this.isNotifyUpdateSetting = true;

                SaveSetting();
            }
        }

        public void SaveSetting()
        {
            try
            {
                // Overwrites the file with one line such as <NotifyUpdate>True. A failure is
                // ignored and nothing reports it to the caller.
                TextWriter sw = new StreamWriter(NotifyUpdateSettingPath, false, Encoding.UTF8);
                sw.WriteLine(TopKeyNotifyUpdate + isNotifyUpdateSetting.ToString());
                sw.Close();
            }
            catch (Exception)
            {
            }
        }
        #region "private"

        string GetVal(string line, string key)
        {
            // Returns the text after the key, for example "True" from "<NotifyUpdate>True". The
            // caller has already checked that the line starts with the key.
            return (line.Substring(key.Length));
        }

        #endregion "private"

        #region "private 変数"
        string updateInfoPath;
        bool isExistNotNotifyUpdateDatFile;
        bool isNotifyUpdateSetting;
        const string NotifyUpdateDatFileName = @"NotNotifyUpdate.dat";
        const string NotifyUpdateSettingFileName = @"NotifyUpdateSetting.txt";
        const string TopKeyNotifyUpdate = @"<NotifyUpdate>";
        #endregion "private 変数"
    }
}
