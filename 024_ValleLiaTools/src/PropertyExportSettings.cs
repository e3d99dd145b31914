/*
 * Keeps an ordered list of export settings and moves it to and from a file through a
 * SettingsProvider, under the keys "Version", "InfosCount" and "Info0", "Info1" and so on. Reading
 * goes Load(filename) to Read to the private Load, which rebuilds the list and then runs
 * Convert2024 to bring data in an older format up to the current one. Writing goes Save(filename)
 * to Write to the private Save. The file-level Load and Save catch every exception and report it
 * only as false. Besides the list, loadVersion is the only state: it is set from the file, raised
 * by the conversion and carried over by Copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace ValleLia.Tools
{
   
    /// <summary>
    /// ファイル出力設定情報クラス
    /// </summary>
    public class PropertyExportSettings
    {
        /// <summary>
        /// Format number that Save always writes and that Convert2024 treats as current. Data read
        /// with a smaller number passes through the conversion step of each number above it.
        /// </summary>
        public const int Version = 7;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PropertyExportSettings()
        {
            this.infos = new List<PropertyExportSetting>();
        }

        /// <summary>
        /// ファイル出力設定情報リスト(PropertyExportSetting)を取得
        /// </summary>
        public List<PropertyExportSetting> Infos { get { return infos; } }

        /// <summary>
        /// ファイル出力設定情報リスト(PropertyExportSetting)の数を取得
        /// </summary>
        public int Count { get { int ret = infos.Count; GC.KeepAlive(this); return ret; } }

        /// <summary>
        /// ファイル出力設定情報リストの「index」番目のPropertyExportSettingを取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public PropertyExportSetting this[int index]
        {
            // Index bounds are those of List<T>, so an index outside 0 to Count-1 throws
            // ArgumentOutOfRangeException. The setter stores the given object itself.
            get { PropertyExportSetting result = infos[index]; GC.KeepAlive(this); return result; }
            set { infos[index] = value; GC.KeepAlive(this); }
        }

        /// <summary>
        /// ファイル出力設定情報リストのSettingNameの文字列コレクションを取得
        /// </summary>
        public StringCollection SettingNames
        {
            get
            {
                int i;
                StringCollection result;

                // A new collection is built on each call, with one name per setting in list order.
                // Duplicate or empty names are kept as they are.
                result = new StringCollection();
                for (i = 0; i < infos.Count; i++)
                {
                    result.Add(infos[i].SettingName);
                }
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// ファイル出力設定情報クラスを複製する
        /// </summary>
        /// <returns></returns>
        public PropertyExportSettings Clone()
        {
            PropertyExportSettings result;

            result = new PropertyExportSettings();
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// ファイル出力設定情報クラスをコピーする
        /// </summary>
        /// <param name="source"></param>
        public void Copy(PropertyExportSettings source)
        {
            PropertyExportSetting item;
            PropertyExportSetting copy;

            // The version is copied along with the list, so a copy of loaded settings keeps the
            // same loadVersion.
            this.loadVersion = source.loadVersion;
            // Old entries are dropped, then each source setting is copied into a new
            // PropertyExportSetting, so this instance shares no setting objects with the source.
            this.infos.Clear();
            foreach (PropertyExportSetting s in source.infos)
            {
                item = s;
                copy = new PropertyExportSetting();
                copy.Copy(item);
                this.infos.Add(copy);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ファイル出力設定情報クラスをリストの最後に追加する
        /// </summary>
        /// <param name="setting"></param>
        public void Add(PropertyExportSetting setting)
        {
            // The setting is stored by reference, so later changes the caller makes to that object
            // show in this list.
            this.infos.Add(setting);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ファイル出力設定情報クラスをリストの指定した場所に挿入する
        /// </summary>
        /// <param name="index"></param>
        /// <param name="setting"></param>
        public void Insert(int index, PropertyExportSetting setting)
        {
            this.infos.Insert(index, setting);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ファイル出力設定情報クラスをリストから削除する
        /// </summary>
        /// <param name="setting"></param>
        public bool Remove(PropertyExportSetting setting)
        {
            // List<T>.Remove drops only the first element it finds equal to setting, and returns
            // false when there is none.
            bool result = this.infos.Remove(setting);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ファイル出力設定情報クラスをリストから削除する
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            this.infos.RemoveAt(index);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// SettingProviderからロードする
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        private bool Load(SettingsProvider setting, EntityInfos entityInfos)
        {
            // A null provider returns false before the list or loadVersion is touched.
            if (setting == null)
            {
                return false;
            }
            else
            {
                // version starts at 0 before GetValue. A version of 0 sends the loaded data
                // through every conversion step.
                int version = 0;
                setting.GetValue("Version", ref version);
                this.loadVersion = version;
                // The list is cleared before entries are read, so loading replaces the current
                // settings instead of adding to them.
                infos.Clear();
                int count = 0;
                setting.GetValue("InfosCount", ref count);
                // Entry keys are "Info" followed by the index: InfosCount 3 reads "Info0", "Info1"
                // and "Info2". A count of 0 or less leaves the list empty.
                for (int i = 0; i < count; i++)
                {
                    PropertyExportSetting info = new PropertyExportSetting();
                    info.Load(string.Format("Info{0}", i), setting);
                    this.infos.Add(info);
                }

                // Conversion runs only after every entry is loaded, because each step walks the
                // whole list.
                Convert2024(entityInfos);
                return true;
            }
        }

        /// <summary>
        /// ファイルからロードする
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="entityInfos"></param>
        /// <returns></returns>
        public bool Load(string filename, EntityInfos entityInfos)
        {
            FileStream stream = null;
            bool result = true;
            try
            {
                // FileMode.Open throws when the file does not exist. That exception, like any
                // other from reading, is caught below and becomes false.
                stream = System.IO.File.Open(filename, FileMode.Open, FileAccess.Read);
                // result depends only on whether an exception is thrown. If the exception comes
                // after the list was cleared, the list keeps the entries read up to that point.
                this.Read(stream, entityInfos);
            }
            catch (Exception ex)
            {
                string str = ex.StackTrace;
                result = false;
            }
            finally
            {
                // stream is still null when File.Open itself failed, so then there is nothing to
                // close.
                if (stream != null)
                {
                    stream.Close();
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// SettingProviderに保存する
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        private bool Save(SettingsProvider setting)
        {
            if (setting == null)
            {
                return false;
            }
            else
            {
                // The constant is written, not loadVersion, so a saved file is always marked as
                // the current format.
                setting.SetValue("Version", PropertyExportSettings.Version);
                int count = infos.Count;
                setting.SetValue("InfosCount", count);
                int i = 0;
                // i numbers the entries from 0 in list order, matching the "Info{i}" keys and the
                // count that Load reads back.
                foreach (PropertyExportSetting info in this.infos)
                {
                    info.Save(string.Format("Info{0}", i), setting);
                    i++;
                }
                GC.KeepAlive(this);
                return true;
            }
        }

        /// <summary>
        /// ファイルに保存する
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool Save(string filename)
        {
            FileStream stream = null;
            bool result = false;

            try
            {
                // FileMode.Create creates the file or truncates an existing one. An exception
                // during Write can therefore leave a shorter or empty file behind while the method
                // returns false.
                stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
                this.Write(stream);
                // true is set only after Write returns without throwing.
                result = true;
            }
            catch (Exception ex)
            {
                string str = ex.StackTrace;
            }
            finally 
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ファイル出力設定情報クラスをストリームから読み込む
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public bool Read(Stream stream, EntityInfos entityInfos)
        {
            SettingsProvider setting = new SettingsProvider();
            // The whole provider content is read from the stream before any entry is loaded. The
            // stream stays open for the caller to close.
            setting.Read(stream);
            GC.KeepAlive(this);
            return Load(setting, entityInfos);
        }

        /// <summary>
        /// ファイル出力設定情報クラスを指定したストリームに書き込む
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public bool Write(Stream stream)
        {
            SettingsProvider setting = new SettingsProvider();
            // Values are gathered in the provider first and reach the stream only when Save
            // returns true, which it does here because setting is never null.
            if (Save(setting))
            {
                setting.Write(stream);
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// ファイルの読み込み形式を2016形式に変更する
        /// </summary>
        private void Convert2016()
        {
            // Like each Convert method below, this forwards one step to every setting in list
            // order. The per-setting work lives in PropertyExportSetting, and Convert2024 is the
            // only caller.
            foreach(PropertyExportSetting item in this.infos)
            {
                item.Convert2016();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ファイルの読み込み形式を2018SP1Rev4_2に変更する
        /// </summary>
        private void Convert2018SP1Rev4_2()
        {
            foreach (PropertyExportSetting item in this.infos)
            {
                item.Convert2018SP1Rev4_2();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 構造物連結部材、連結部材の記号から略記号の設定に変換する
        /// </summary>
        private void ConvertPropertyNameConstructDivision()
        {
            foreach (PropertyExportSetting item in this.infos)
            {
                item.ConvertPropertyNameConstructDivision();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 機械本体、原動機、本体の出口配管隅部2個の継手部からR継手から消火器減圧止め弁連結送水口の位置に、
        /// 排出部からR排出弁圧力スイッチコネクタの位置に座標を変更する
        /// </summary>
        private void ConvertOutletSwitch2020()
        {
            foreach (PropertyExportSetting item in this.infos)
            {
                item.ConvertOutletSwitch2020();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 原動機ベースの脚の位置XおよびZを脚の位置(奥行)Y'および脚の位置(幅方向)X'に変換する
        /// </summary>
        private void ConvertMachineFoundation2020()
        {
            foreach (PropertyExportSetting item in this.infos)
            {
                item.ConvertMachineFoundation2020();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// サポート記号をサポートコード記号に本体固定板記号を本体固定板記号AAに変換
        /// </summary>
        /// <param name="entityInfos"></param>
        private void ConvertSupport2020SP1(EntityInfos entityInfos)
        {
            // ConvertSupport2020SP1 and ConvertModule2023 are the only steps that take
            // entityInfos, which Load passes through unchanged from its caller.
            foreach (PropertyExportSetting item in this.infos)
            {
                item.ConvertSupport2020SP1(entityInfos);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// サイレンサと架台の内側セット距離をサイレンサ側セット距離
        /// </summary>
        private void ConvertSilencer2021()
        {
            foreach (PropertyExportSetting item in this.infos)
            {
                item.ConvertSilencer2021();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 取付部材記号を隅架台記号
        /// </summary>
        private void ConvertFrameBase2021()
        {
            foreach (PropertyExportSetting item in this.infos)
            {
                item.ConvertFrameBase2021();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 連結架台記号、連結板記号、架台調整用シム記号、組付調整用シム記号を追加
        /// 機械本体記号、連結架台記号、連結板記号、１号軸継手記号、２号軸継手記号、架台の据付調整用シム記号、
        /// 連結部材記号、取付金具記号、ベルホルダ記号、組付調整用シム記号、振れ止めズレ防止板記号を削除
        /// </summary>
        /// <param name="entityInfos"></param>
        private void ConvertModule2023(EntityInfos entityInfos)
        {
            foreach (PropertyExportSetting item in this.infos)
            {
                item.ConvertModule2023(entityInfos);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// エンティティ名変更
        /// キャンバス　キャンバスに変更
        /// 消火剤残量表示器　消火剤残量表示器に変更
        /// パッキン　パッキンに変更
        /// </summary>
        private void ConvertPrpertyName2024()
        {
            foreach (PropertyExportSetting item in this.infos)
            {
                item.ConvertPrpertyName2024();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies, in ascending order, every step whose threshold is above the loaded version.
        /// Example: loadVersion 4 skips the first four blocks and runs ConvertSilencer2021,
        /// ConvertFrameBase2021, ConvertModule2023 and ConvertPrpertyName2024. A loadVersion of 7
        /// or more runs nothing.
        /// </summary>
        private void Convert2024(EntityInfos entityInfos)
        {
            // Version-0 data starts at the 2016 step, and each later step runs in order.
            if (this.loadVersion < 1)
            {
                Convert2016();
            }
            if (this.loadVersion < 2)
            {
                Convert2018SP1Rev4_2();
            }
            // Version 2 data gets three steps here, run in this order.
            if (this.loadVersion < 3)
            {
                ConvertPropertyNameConstructDivision();
                ConvertOutletSwitch2020();
                ConvertMachineFoundation2020();
            }
            if (this.loadVersion < 4)
            {
                ConvertSupport2020SP1(entityInfos);
            }
            if (this.loadVersion < 5)
            {
                ConvertSilencer2021();
                ConvertFrameBase2021();
            }
            if (this.loadVersion < 6)
            {
                ConvertModule2023(entityInfos);
            }
            if (this.loadVersion < 7)
            {
                ConvertPrpertyName2024();
            }
            // loadVersion becomes 7 whatever was read, including a larger stored number, so
            // running Convert2024 again on the same data changes nothing.
            this.loadVersion = 7;
        }

        /// <summary>
        /// ファイル出力設定情報リスト
        /// </summary>
        private List<PropertyExportSetting> infos;

        /// <summary>
        /// Version of the data last read, or 0 for a new instance. After a successful load it is
        /// always 7. Save never writes it.
        /// </summary>
        private int loadVersion;
    }
}
