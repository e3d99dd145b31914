/*
 * Exports the viewpoint of each room zone in the current drawing and in every externally
 * referenced drawing to a UTF-8 CSV file. OnStart builds the path and calls OutputCSVtoRebroToGo.
 * That method gathers rows per database with GetDataList, then writes a two-line key/value header
 * followed by WriteCSV's column header and rows. GetDataList turns each room Zone into an OUTItems
 * of pre-rounded strings through GetDataItems. It sorts each database's rows with
 * OUTItemsComparer, using that database's floor list and room category order. Failures inside the
 * writing block are reported only by setting BatchError.
 */
namespace ValleLia.Commands.Drawing
{
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.Architecture;
    using ValleLia.Entities.General;
    using ValleLia.Math;
    using ValleLia.Tools;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using Document = ValleLia.Drawing.Document;
    using Point = ValleLia.Math.Point;
    using StringCollection = System.Collections.Specialized.StringCollection;
    using Zone = ValleLia.Entities.General.Zone;
    using ZoneCategory = ValleLia.Tools.ZoneCategory;
    using ZoneSetting = ValleLia.Tools.ZoneSetting;

    /// <summary>
    /// REBROtoGO視点情報
    /// </summary>
    public class RebroToGoViewpointInfo : Command
    {
        public RebroToGoViewpointInfo() : base()
        {
        }
        /// <summary>
        /// A null or empty fileName returns at once, writing nothing and leaving BatchError
        /// untouched.
        /// </summary>
        private void OutputCSVtoRebroToGo(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                GC.KeepAlive(this);
                return;
            }

            StreamWriter writer = null;

            // エンティティ取得
            DbEntities dbEntities = FindEntities(typeof(Zone));
            try
            {
                // CSVファイルリスト取得
                List<OUTItems> outlist = GetDataList(Database, dbEntities);

                // 参照図面データ
                foreach (ExternalReferenceDatabases.Item item in ExternalReferenceDatabases)
                {
                    // Each referenced database is queried for its own zones, so its rows are
                    // sorted against its own floor and zone settings rather than the host's.
                    dbEntities = item.Database.FindEntities(typeof(Zone));

                    // Each referenced drawing's block is appended already sorted, so the file is
                    // grouped by source drawing first (host rows, then each reference in
                    // enumeration order), not sorted across drawings.
                    outlist.AddRange(GetDataList(item.Database, dbEntities));
                }

                // 書き込みファイルオープン
                writer = new StreamWriter(fileName, false, System.Text.Encoding.UTF8);

                // ヘッダ書込み
                writer.WriteLine("\"FileType\"=\"ViewPointInfo\"");
                // These two key="value" lines come before the CSV column header that WriteCSV
                // writes.
                writer.WriteLine("\"FileVersion\"=\"1.00\"");

                // 出力
                WriteCSV(writer, outlist);

                // ファイルクローズ、終了処理
                writer.Close();
                writer = null;
            }
            catch (Exception)
            {
                // Any exception raised while collecting, opening or writing is swallowed here; the
                // only trace is error code -112.
                BatchError = -112;
                GC.KeepAlive(this);
            }


        }

        /// <summary>
        /// Returns the current viewport's entities that OnSelectingEntity accepts; with no current
        /// viewport the result is an empty collection, not null.
        /// </summary>
        DbEntities GetEntities()
        {
            DbEntities dbEntities = null;
            if (CurrentViewport != null)
            {
                dbEntities = FindViewportEntities(CurrentViewport);
            }

            DbEntities selectedEntities = new DbEntities();

            if (dbEntities != null)
            {
                foreach (var dbEntity in dbEntities.Values)
                {
                    if (OnSelectingEntity(dbEntity))
                    {
                        selectedEntities.Add(dbEntity);
                    }
                }
            }

            GC.KeepAlive(this);

            return selectedEntities;
        }

        /// <summary>
        /// Only Zone entities whose IsRoom is true become rows; every other entity is skipped.
        /// </summary>
        private List<OUTItems> GetDataList(Database database, DbEntities dbEntities)
        {
            List<OUTItems> outlist = new List<OUTItems>();

            foreach (var dbEntity in dbEntities.Values)
            {
                Zone zone = dbEntity as Zone;
                if (zone != null)
                {
                    if (zone.IsRoom)
                    {
                        outlist.Add(GetDataItems(zone));
                    }
                }
            }

            // フロアの一覧の順番で並び変える
            List<ValleLia.Tools.FloorHeightSetting.FloorData> floorDatas = new List<ValleLia.Tools.FloorHeightSetting.FloorData>();
            floorDatas.AddRange(database.FloorHeightSetting.GetList());

            // Each floor's position in the FloorHeightSetting list becomes its sort key in
            // OUTItemsComparer.
            StringCollection floorOrder = new StringCollection();
            for (int i = 0; i < floorDatas.Count; i++)
            {
                floorOrder.Add(floorDatas[i].Name);
            }

            ZoneSetting zoneSetting = new ZoneSetting();
            zoneSetting = database.ZoneSetting.Clone();

            StringCollection zoneOrder = new StringCollection();

            // Room order comes only from the category keyed "___ROOM___"; if it is missing,
            // zoneOrder stays empty, every room gets index -1, and rooms on one floor sort by name
            // alone.
            ZoneCategory zoneCategory = zoneSetting["___ROOM___"];
            if (zoneCategory != null)
            {
                for (int i = 0; i < zoneCategory.Count; i++)
                {
                    zoneOrder.Add(zoneCategory[i].Name);
                }
            }                

            // Example: with floors ["1F","2F"], a row on 2F sorts after one on 1F. A row on a
            // floor absent from the list (index -1) sorts before both.
            outlist.Sort(new OUTItemsComparer(floorOrder, zoneOrder));

            GC.KeepAlive(this);

            return outlist;
        }

        /// <summary>
        /// CSV出力項目取得
        /// </summary>
        /// <param name="zEntity"></param>
        /// <returns></returns>
        private OUTItems GetDataItems(Zone zEntity)
        {

            OUTItems newOutItems = new OUTItems();

            // 変換
            string[] xyz = new string[0];

            // The point is converted to text, split on commas and parsed back. This depends on
            // ToString giving at least three comma-separated numbers that double.Parse accepts in
            // the current culture.
            Point CgPoint = zEntity.CGPointOfView;
            string tmpxyz = CgPoint.ToString();
            xyz = tmpxyz.Split(',');

            newOutItems.BaseFloorName = zEntity.BaseFloorName;
            newOutItems.RoomName = zEntity.ZoneName;

            // Each coordinate is passed to Calc.Round with 2 digits and stored as text, so
            // WriteCSV never formats numbers itself.
            newOutItems.PointOfView_X = Calc.Round(double.Parse(xyz[0]), 2).ToString();
            newOutItems.PointOfView_Y = Calc.Round(double.Parse(xyz[1]), 2).ToString();
            newOutItems.PointOfView_Z = Calc.Round(double.Parse(xyz[2]), 2).ToString();

            float CgArg = zEntity.CGDirection;
            // The float is parsed back from its string form before rounding. Direction and
            // Elevation therefore go through the same string-to-double step as the point.
            newOutItems.Direction = Calc.Round(double.Parse(CgArg.ToString()), 2).ToString();
            float CgEl = zEntity.CGElevation;
            newOutItems.Elevation = Calc.Round(double.Parse(CgEl.ToString()), 2).ToString();

            //中心点取得
            Box box = zEntity.GetBoundingBox();
            Point cpoint = box.Center;

            newOutItems.BoundingBoxCenter_X = Calc.Round((double)cpoint.X, 2).ToString();
            newOutItems.BoundingBoxCenter_Y = Calc.Round((double)cpoint.Y, 2).ToString();
            // CZ is the box centre's Z plus half of box.Depth. For example, a centre Z of 1000
            // with Depth 3000 gives 2500.
            newOutItems.BoundingBoxCenter_Z = Calc.Round((double)(box.Depth * 0.5 + cpoint.Z), 2).ToString();

            GC.KeepAlive(this);

            return newOutItems;
        }

        /// <summary>
        /// CSV出力
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="list"></param>
        private void WriteCSV(StreamWriter writer, List<OUTItems> list)
        {
            string w;

            // The ten slots match the OUTItems fields in declaration order. The header labels and
            // the row values must stay aligned by index.
            string[] text = new string[10];

            // ヘッダ書込み
            text[0] = "基準フロア";
            text[1] = "部屋名";
            text[2] = "X";
            text[3] = "Y";
            text[4] = "Z";
            text[5] = "AZ";
            text[6] = "EL";
            text[7] = "CX";
            text[8] = "CY";
            text[9] = "CZ";
            // GetCsvString turns the array into a single CSV line, used for both the header and
            // the data rows.
            w = StringConvert.GetCsvString(text);
            writer.WriteLine(w);

            foreach (OUTItems item in list)
            {
                // A fresh array is built for each row, so no value from the previous item carries
                // over.
                text = new string[10];
                text[0] = item.BaseFloorName;
                text[1] = item.RoomName;
                text[2] = item.PointOfView_X;
                text[3] = item.PointOfView_Y;
                text[4] = item.PointOfView_Z;
                text[5] = item.Direction;
                text[6] = item.Elevation;
                text[7] = item.BoundingBoxCenter_X;
                text[8] = item.BoundingBoxCenter_Y;
                text[9] = item.BoundingBoxCenter_Z;

                w = StringConvert.GetCsvString(text);
                writer.WriteLine(w);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 項目クラス
        /// </summary>
        public class OUTItems
        {
            /// <summary>
            /// All fields hold text already rounded by GetDataItems and are copied to the CSV
            /// unchanged.
            /// </summary>
            public string BaseFloorName;
            public string RoomName;
            public string PointOfView_X;
            public string PointOfView_Y;
            public string PointOfView_Z;
            public string Direction;
            public string Elevation;
            public string BoundingBoxCenter_X;
            public string BoundingBoxCenter_Y;
            public string BoundingBoxCenter_Z;
        }

        #region Command members

        /// <summary>
        /// コマンドを初期化する
        /// </summary>
        /// <param name="cmd">コマンドライン</param>
        /// <param name="args">コマンド引数</param>
        /// <param name="selectEntity">エンティティ選択</param>
        /// <returns>初期化に成功したら、true。</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // コマンドを継続する
            return true;
        }

        /// <summary>
        /// コマンドを開始する
        /// </summary>
        public override void OnStart()
        {
            // The fixed name is written with append set to false, so each run replaces the
            // previous file.
            string fileName = "視点情報.csv";
            // ViewpointInfoDir is joined by plain concatenation. It must end with a path
            // separator, or the name is fused onto the last folder name.
            OutputCSVtoRebroToGo(((Document)Document).ToRebroToGoInfo.ViewpointInfoDir + fileName);

            // コマンドを終了する
            CommandEnd();
        }

        /// <summary>
        /// コマンドを終了する
        /// </summary>
        public override void OnEnd()
        {

        }
        #endregion
    }

    /// <summary>
    /// Orders rows by floor index, then room-category index, then room name. Any name not found in
    /// its list gets IndexOf -1 and so sorts ahead of every listed one.
    /// </summary>
    public class OUTItemsComparer : IComparer<RebroToGoViewpointInfo.OUTItems>
    {
        #region Contractors
        /// <summary>
        /// Constructor
        /// </summary>
        public OUTItemsComparer(StringCollection floorDatas, StringCollection zoneDatas)
        {
            // Holds the caller's collections by reference. They must not change while a sort is
            // running, or the order becomes inconsistent.
            floorOrder = floorDatas;
            zoneOrder = zoneDatas;
        }
        #endregion

        #region Implementation of IComparer

        /// <summary>
        /// Compares two objects and returns a value indicating whether one is
        /// less than, equal to, or greater than the other.
        /// </summary>
        /// <param name="first_NO">First object to compare.</param>
        /// <param name="second_NO">Second object to compare.</param>
        /// <returns>
        /// A negative number if first sorts ahead of second, zero if they are equal;
        /// otherwise, a positive number.
        /// </returns>
        public virtual int Compare(RebroToGoViewpointInfo.OUTItems first_NO, RebroToGoViewpointInfo.OUTItems second_NO)
        {
            // フロア比較
            int floorIndex = floorOrder.IndexOf(first_NO.BaseFloorName);
            int floorIndex2 = floorOrder.IndexOf(second_NO.BaseFloorName);

            if (floorIndex == floorIndex2)
            {
                // フロアが同じ場合は室の並び順→室名称で比較
                int zoneIndex = zoneOrder.IndexOf(first_NO.RoomName);
                int zoneIndex2 = zoneOrder.IndexOf(second_NO.RoomName);

                if (zoneIndex == zoneIndex2)
                {
                    // When both rooms share a category index (including both -1), a
                    // culture-sensitive string comparison of the names decides the order.
                    int dno = first_NO.RoomName.CompareTo(second_NO.RoomName);
                    return dno;

                }
                else
                {
                    int zoneIndex3 = zoneIndex;
                    // Category indices are compared numerically, so the earlier position in the
                    // ROOM category wins.
                    int ddd = zoneIndex3.CompareTo(zoneIndex2);
                    return ddd;
                }

            }
            else
            {
                int floorIndex3 = floorIndex;
                // Floor indices are compared numerically, so the room category is consulted only
                // when two rows share a floor index.
                int ddd = floorIndex3.CompareTo(floorIndex2);
                return ddd;
            }
        }
        #endregion

        #region General members
        /// <summary>
        /// フロアの並び順序
        /// </summary>
        private StringCollection floorOrder;

        /// <summary>
        /// 室名称の並び順序
        /// </summary>
        private StringCollection zoneOrder;
        #endregion
    }
}
