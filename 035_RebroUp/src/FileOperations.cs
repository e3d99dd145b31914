using System;
using NotifyUpdateInfo = ValleLia.Tools.NotifyUpdateInfo;

namespace RebroUp
{
    /// <summary>
    /// The folder and the setting that the updater shares with Rebro.
    /// </summary>
    static class FileOperations
    {
        /// <summary>
        /// The update data folder, where Rebro keeps InternetInfos.txt too.
        /// </summary>
        public static string LocalDataUpdatePath {
            get {
                string result = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\TALDEVIA Systems\\Rebro UpdateData";
                return result;
            }
        }

        /// <summary>
        /// Whether Rebro notifies updates at its start: the user's setting, unless NotNotifyUpdate.dat turns it off.
        /// </summary>
        public static bool IsNotifyUpdate()
        {
            NotifyUpdateInfo info = ValleLia.Application.NotifyUpdateInfo;
            return !info.IsExistNotNotifyUpdateDatFile && info.IsNotifyUpdateSetting;
        }
    }
}
