/*
 * Shows a list of sound receiving points and, for the selected one, the outdoor units with their
 * horizontal and vertical distances to it. Callers first add points with AddSoundReceivingPoint,
 * then add units with AddOutdoorUnit using the zero-based index of a point already added. The two
 * lists are parallel and share that index. On load the first point is selected. Each selection
 * change writes that point's coordinates into the labels and binds its unit list to the grid,
 * whose first column is filled with row numbers while cells are formatted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 騒音一覧ダイアログ
    /// </summary>
    public partial class NorleTiaCalcNoiseListDialog : Form
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NorleTiaCalcNoiseListDialog()
        {
            // If any setup step throws, the half-built form is disposed and the exception is
            // rethrown.
            try
            {
                // コントロールの初期化
                InitializeComponent();

                // ダイアログの DPI 単位控除
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                // The size after font setup becomes the minimum, and the border is switched from
                // the designer's None to Sizable, so the user can enlarge the dialog but not
                // shrink it below that layout.
                Size size = this.Size;
                MinimumSize = size;
                FormBorderStyle = FormBorderStyle.Sizable;

                // DataGridView の設定
                outdoorUnitsDataGridView.AutoGenerateColumns = false;

                // 変数の初期化
                this.soundReceivingPoints = new List<Point>( );
                // Holds one inner list per receiving point, at the same index as
                // soundReceivingPoints.
                this.outdoorUnits = new List<List<OutdoorUnit>>();

            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// 受音点の追加
        /// </summary>
        /// <param name="point"></param>
        public void AddSoundReceivingPoint(Point point)
        {
            // The point list, the unit list and the dropdown each grow by one, so they stay
            // aligned by index.
            soundReceivingPoints.Add(point);
            outdoorUnits.Add(new List<OutdoorUnit>());
            // The label uses the one-based count, so the third point (index 2) is shown as "No.3".
            soundReceivingPointValueBox.Items.Add( string.Format( "No.{0}", soundReceivingPoints.Count ));
        }

        /// <summary>
        /// 室外機の追加
        /// </summary>
        /// <param name="soundReceivingPointIndex"></param>
        /// <param name="entity"></param>
        /// <param name="x1">室外機位置と他受音位置の水平距離（中心位置基準）（m）</param>
        /// <param name="x2">室外機位置と他受音位置の水平距離（水平継切位置基準）（m）</param>
        /// <param name="x3">室外機位置と他受音位置の水平距離（外殻位置基準）（m）</param>
        /// <param name="h1">室外機位置と他受音位置の垂直距離（中心位置基準）（m）</param>
        /// <param name="h2">室外機位置と他受音位置の垂直距離（水平継切位置基準）（m）</param>
        /// <param name="h3">室外機位置と他受音位置の垂直距離（外殻位置基準）（m）</param>
        public void AddOutdoorUnit( int soundReceivingPointIndex, FacilityEntity entity, double x1, double x2, double x3, double h1, double h2, double h3 )
        {
            OutdoorUnit list = new OutdoorUnit();
            list.PartsCode = entity.PartsCode;
            list.Name = entity.GetParameter( "名称" );
            list.Model = entity.GetParameter( "型番" );
            list.X1 = x1;
            list.X2 = x2;
            list.X3 = x3;
            list.H1 = h1;
            list.H2 = h2;
            list.H3 = h3;

            // The index must name an already added point, or the List indexer throws
            // ArgumentOutOfRangeException.
            outdoorUnits[soundReceivingPointIndex].Add( list );
        }

        //-----------------------------------------------------
        // 各種イベント
        //-----------------------------------------------------
        #region 各種イベント

        /// <summary>
        /// OnLoad イベント
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad( System.EventArgs e )
        {
            base.OnLoad( e );

            // Selects the first point only when nothing is selected yet and at least one point
            // exists.
            if( soundReceivingPointValueBox.SelectedIndex < 0 && soundReceivingPointValueBox.Items.Count >= 1)
                soundReceivingPointValueBox.SelectedIndex = 0;
        }

        /// <summary>
        /// 受音点変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SoundReceivingPointValueBox_SelectedIndexChanged( object sender, EventArgs e )
        {
            int index = soundReceivingPointValueBox.SelectedIndex;
            // Rejects -1 (no selection) and any dropdown item that has no matching point, and
            // clears the display in that case.
            if (index >= 0 && index < soundReceivingPoints.Count)
            {
                Point position = soundReceivingPoints[index];
                // "0.##" shows at most two decimals, so 12.345 becomes "12.35" and 3.0 becomes
                // "3".
                locationXLabel.Text = string.Format("X: {0:0.##}", position.X);
                locationYLabel.Text = string.Format("Y: {0:0.##}", position.Y);
                locationZLabel.Text = string.Format("Z: {0:0.##}", position.Z);

                // A plain List raises no change events, so units added after binding do not show
                // until the list is bound again.
                outdoorUnitsDataGridView.DataSource = outdoorUnits[index];
            }
            else
            {
                locationXLabel.Text = "";
                locationYLabel.Text = "";
                locationZLabel.Text = "";

                outdoorUnitsDataGridView.DataSource = null;
            }
        }
        
        /// <summary>
        /// CellFormatting イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OutdoorUnitsDataGridView_CellFormatting( object sender, DataGridViewCellFormattingEventArgs e )
        {
            // Column 0 has no DataPropertyName, so its value is made here from the row index: row
            // 0 shows "1".
            if (e.ColumnIndex == 0)
            {
                if( e.RowIndex >= 0 )
                {
                    int no = e.RowIndex + 1;
                    e.Value = no.ToString();
                    // Marking formatting as applied makes the grid use this value as it stands.
                    e.FormattingApplied = true;
                }
            }
        }

        #endregion

        //-----------------------------------------------------
        // 変数
        //-----------------------------------------------------
        #region 変数
        List<Point> soundReceivingPoints;
        /// <summary>
        /// The outer index equals the receiving point index.
        /// </summary>
        List<List<OutdoorUnit>> outdoorUnits;

        // 室外機情報クラス
        class OutdoorUnit
        {
            /// <summary>
            /// These must be public properties for the grid columns to bind to them by name.
            /// </summary>
            public string PartsCode { set; get; }
            public string Name { set; get; }
            public string Model { set; get; }
            public double X1 { set; get; }
            public double X2 { set; get; }
            public double X3 { set; get; }
            public double H1 { set; get; }
            public double H2 { set; get; }
            public double H3 { set; get; }
        }
        #endregion
    }
}
