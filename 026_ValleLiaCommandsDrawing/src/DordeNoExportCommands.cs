/*
 * Reads a comma-separated file that the user picks and draws markers on the current layout at each
 * position it lists. Rows are split into sheet sections, and each row gets a cross; some sheets
 * also get a numbered badge, an arrow or label text. LoadFile drives the whole process and calls
 * the three helpers for each row. All of them use CurrentLayout and CurrentViewport, and only
 * LoadFile checks that these are non-null, so the helpers rely on being called from it. The enum
 * and data contract classes describe export kinds and the shape of JSON marker data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using static ValleLia.Primitives.Text;
using ValleLia.Tools;
using ValleLia.Web;
using Line = ValleLia.Entities.General.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
    public partial class DordeNoExport : Command
    {
        #region LoadFileメソッド

//=======================================================================================
// 
/// <summary>
/// LoadFileメソッド
/// </summary>
// 
//=======================================================================================
        private void LoadFile()
        {
            // Both are needed: the viewport turns paper points into model points, and both are
            // passed to SetCommonMode on every entity created. If either is null, no dialog
            // appears and nothing is drawn.
            if (( CurrentViewport != null )&&
                ( CurrentLayout != null )) 
            {
                var openFileDialog = new System.Windows.Forms.OpenFileDialog();

                // The dialog opens in the folder remembered under this key. Once a file is chosen,
                // that file's folder is written back under the same key, so the next run starts
                // there.
                openFileDialog.InitialDirectory = Application.Parameters.GetDirectory("Cmd.Drawing.DordeNoExport.FileName");
                openFileDialog.Filter = "SPIDER+専用レブロリンクファイル (*.RebroLinkToDordeNo)|*.RebroLinkToDordeNo";
                openFileDialog.RestoreDirectory = true;
                openFileDialog.Multiselect = false;
                openFileDialog.Title = "SPIDER+専用レブロリンクファイルの読み込み";

                // Cancelling leaves before anything is loaded or drawn.
                if( Application.ModalDialog.Show( openFileDialog ) != System.Windows.Forms.DialogResult.OK )
                {
                    GC.KeepAlive         ( this );
                    return;
                }
                Application.Parameters.set_String("Cmd.Drawing.DordeNoExport.FileName", Path.GetDirectoryName(openFileDialog.FileName));

                var csv = new CSVDocument();

                // If loading fails, the command ends silently with no entities created.
                if( !csv.Load( openFileDialog.FileName, false ) )
                {
                    GC.KeepAlive         ( this );
                    return;
                }

                // Each sheet has its own counter, so numbering starts at 1 for each sheet. If a
                // sheet's name appears again later in the file, its numbering continues. For
                // example, three AirFlowData rows are numbered 1, 2 and 3.
                var air_flow_index = 0;
                var outlet_index = 0;
                var board_index = 0;
                var fire_compartment_index = 0;
                var emergency_lighting_index = 0;
                // layoutY is the value that Y coordinates are flipped against. It stays 0.0 until
                // a LayoutY row is read, so data rows before that row simply get their Y negated.
                var layoutY = 0.0;
                // The sheet name carries over from row to row until the next seven-column header
                // row replaces it.
                string sheet = "";
                // The loop starts at 1, so the file's first line is never used as a header or as
                // data.
                for( var i = 1; i < csv.LineCount; i++ )
                {
                    var column = csv[i];
                    // Seven-column rows act as section headers. Column 2 names the sheet for the
                    // rows that follow, and when column 5 is "LayoutY", column 6 supplies the
                    // layout value. Such a row then falls through to the sheet checks below, where
                    // its count of seven fails every branch, so it is skipped.
                    if( column.Count == 7 )
                    {
                        sheet = column[2];
                        if( column[5] == "LayoutY" )
                        {
                            // The value is rounded to two decimals; for example, "297.456" becomes
                            // 297.46.
                            layoutY = Calc.Round(StringConvert.ToDouble(column[6]), 2);
                        }
                    }

                    int index;
                    double x;
                    double y;
                    uint layerID;

                    // Each branch demands the exact column count for its sheet and skips the
                    // heading row whose first cell is GUID. It then reads X and Y from that
                    // sheet's columns, picks a layer and takes the next number. Rows with another
                    // count are dropped without any message.
                    if( sheet == "AirFlowData" )
                    {
                        if( column.Count != 13 )
                        {
                            continue;
                        }
                        if( column[0] == "GUID" )
                        {
                            continue;
                        }
                        x = StringConvert.ToDouble(column[6]);
                        y = StringConvert.ToDouble(column[7]);
                        layerID = GetLayerID(column[9]);
                        index = ++air_flow_index;
                    }
                    else if( sheet == "OutletData" )
                    {
                        if( column.Count != 10 )
                        {
                            continue;
                        }
                        if( column[0] == "GUID" )
                        {
                            continue;
                        }
                        x = StringConvert.ToDouble(column[7]);
                        y = StringConvert.ToDouble(column[8]);
                        layerID = GetLayerID(column[9]);
                        index = ++outlet_index;
                    }
                    else if( sheet == "BoardData" )
                    {
                        if( column.Count != 13 )
                        {
                            continue;
                        }
                        // Board rows with a blank X or Y cell are skipped before taking a number,
                        // so the numbers stay consecutive over the rows actually drawn.
                        if( ( column[0] == "GUID" ) ||
                            string.IsNullOrEmpty(column[9]) || string.IsNullOrEmpty(column[10]) )
                        {
                            continue;
                        }
                        x = StringConvert.ToDouble(column[9]);
                        y = StringConvert.ToDouble(column[10]);
                        layerID = GetLayerID(column[11]);
                        index = ++board_index;
                    }
                    else if( sheet == "FireCompartment" )
                    {
                        if( column.Count != 10 )
                        {
                            continue;
                        }
                        if( ( column[0] == "GUID" ) ||
                            string.IsNullOrEmpty(column[6]) || string.IsNullOrEmpty(column[7]) )
                        {
                            continue;
                        }
                        x = StringConvert.ToDouble(column[6]);
                        y = StringConvert.ToDouble(column[7]);
                        // Fire compartment and emergency lighting rows always go to the layer
                        // found for this fixed name rather than one named in the row.
                        layerID = GetLayerID("図形");
                        index = ++fire_compartment_index;
                    }
                    else if( sheet == "EmergencyLighting" )
                    {
                        if( column.Count != 10 )
                        {
                            continue;
                        }
                        if( ( column[0] == "GUID" ) ||
                            string.IsNullOrEmpty(column[6]) || string.IsNullOrEmpty(column[7]) )
                        {
                            continue;
                        }
                        x = StringConvert.ToDouble(column[6]);
                        y = StringConvert.ToDouble(column[7]);
                        layerID = GetLayerID("図形");
                        index = ++emergency_lighting_index;
                    }
                    else
                    {
                        continue;
                    }

                    // Y is flipped against layoutY: with layoutY 297 and y 100, the paper point is
                    // (100, 197). The viewport then maps it to model space, and every marker for
                    // this row is placed relative to that model point.
                    var paperPoint = ( new Point2D( x, layoutY - y ) ).op_Implicit();
                    var paperPoint3d = CurrentViewport.PointToModel(paperPoint);
                    // Every drawn row from all five sheets gets a cross. FireCompartment and
                    // EmergencyLighting rows get nothing more, because the block below handles
                    // only the other three sheets.
                    DebugCreateCrossByBasePoint(paperPoint3d, layerID);

                    if( sheet == "AirFlowData" )
                    {
                        // This count check always passes, because rows with any other count were
                        // skipped above.
                        if( column.Count == 13 )
                        {
                            // Columns 11 and 12 hold a direction, and the arrow is drawn only when
                            // both cells are filled.
                            if( !string.IsNullOrEmpty(column[11]) && !string.IsNullOrEmpty(column[12]) )
                            {
                                var p = StringConvert.ToDouble(column[11]);
                                var q = StringConvert.ToDouble(column[12]);
                                // The Y part is negated to match the flipped Y used for the point.
                                var normal = new Point( p, -q, 0.0 );

                                var arrowLine = (LineArrowed)CreateEntity(typeof(LineArrowed));
                                // If creation yields null, the arrow is skipped, but the number
                                // badge below is still drawn.
                                if( arrowLine != null )
                                {
                                    arrowLine.EndPoint = paperPoint3d;
                                    // The line ends at the row's point and starts 500 times the
                                    // direction away. With p = 1 and q = 0, the start lies 500
                                    // units along +X from the point. The length is 500 only when
                                    // (p, q) has unit length.
                                    arrowLine.StartPoint = paperPoint3d + ( normal * 500.0 );

                                    arrowLine.SetCommonMode(CurrentLayout, CurrentViewport, ModelMode.Default);
                                    arrowLine.LayerID = layerID;

                                    arrowLine.PenColor = 6;
                                    arrowLine.PenWidth = 0;
                                    arrowLine.PenPattern = 0;

                                    arrowLine.ArrowTypeS = ValleLia.Drawing.EdgeMark.Type.Arrow;
                                    arrowLine.ArrowL = 1.0F;
                                    arrowLine.ArrowW = 1.0F;
                                    arrowLine.ArrowD = 1.0F;
                                }
                            }
                        }
                        // The badge sits 200 times the viewport's base plane vector behind the
                        // point. Outlet and board badges use the same offset, but each of the
                        // three sheets uses its own decoration so they can be told apart.
                        var num1Point = paperPoint3d - ( CurrentViewport.BasePlaneVectorOnPaper * 200.0 );
                        CreateDebugNumberEntity(num1Point, layerID, index, DecorationType.CircleLargeFill);
                    }
                    else if( sheet == "OutletData" )
                    {
                        if( column.Count == 10 )
                        {
                            if( !string.IsNullOrEmpty(column[1]) )
                            {
                                // The circuit number label goes 200 along the Y vector on one side
                                // of the point, and the voltage label goes 200 on the opposite
                                // side.
                                var num2Point = paperPoint3d + ( CurrentViewport.BasePlaneYVectorOnPaper * 200.0 );
                                string text = "回路番号 = ";
                                CreateDebugTextEntity( num2Point, layerID, text + column[1] );
                            }
                            if( !string.IsNullOrEmpty(column[4]) )
                            {
                                var num3Point = paperPoint3d - ( CurrentViewport.BasePlaneYVectorOnPaper * 200.0 );
                                string text = "電圧 = ";
                                CreateDebugTextEntity( num3Point, layerID, text + column[4] );
                            }
                        }
                        var num4Point = paperPoint3d - ( CurrentViewport.BasePlaneVectorOnPaper * 200.0 );
                        CreateDebugNumberEntity(num4Point, layerID, index, DecorationType.DiamondFill);
                    }
                    else if( sheet == "BoardData" )
                    {
                        if( column.Count == 13 )
                        {
                            // One multi-line label is built from the non-empty fields, each
                            // followed by a newline. For example, if only columns 1 and 5 are
                            // filled, the label has two lines and ends with a newline. If no field
                            // is filled, no label is made.
                            string text = "";
                            if( !string.IsNullOrEmpty(column[1]) )
                            {
                                text += "親の盤名称 = " + column[1] + "\n";
                            }
                            if( !string.IsNullOrEmpty(column[2]) )
                            {
                                text += "盤の幹線番号 = " + column[2] + "\n";
                            }
                            if( !string.IsNullOrEmpty(column[3]) )
                            {
                                text += "回路番号 = " + column[3] + "\n";
                            }
                            if( !string.IsNullOrEmpty(column[4]) )
                            {
                                text += "名称 = " + column[4] + "\n";
                            }
                            if( !string.IsNullOrEmpty(column[5]) )
                            {
                                text += "電圧 = " + column[5] + "\n";
                            }
                            if( !string.IsNullOrEmpty(column[6]) )
                            {
                                text += "負荷容量[kW] = " + column[6] + "\n";
                            }
                            if( !string.IsNullOrEmpty(column[12]) )
                            {
                                text += "種類 = " + column[12] + "\n";
                            }
                            if( !string.IsNullOrEmpty(text) )
                            {
                                var num5Point = paperPoint3d - ( CurrentViewport.BasePlaneYVectorOnPaper * 200.0 );
                                CreateDebugTextEntity( num5Point, layerID, text );
                            }
                        }

                        var num6Point = paperPoint3d - ( CurrentViewport.BasePlaneVectorOnPaper * 200.0 );
                        CreateDebugNumberEntity(num6Point, layerID, index, DecorationType.CircleSmallFill);
                    }
                }

                // This runs once after the loop, so every entity created from the file is flushed
                // together. The early returns skip it, but nothing has been created by that point.
                FlushUpdateEntities();
            }
        }
        #endregion

//=======================================================================================
// メソッド
//=======================================================================================
        #region DebugCreateCrossByBasePointメソッド

//=======================================================================================
// 
/// <summary>
/// DebugCreateCrossByBasePointメソッド
/// </summary>
// 
//=======================================================================================
        private void DebugCreateCrossByBasePoint( Point point, uint layerID )
        {
            // One arm of the cross follows the viewport's base plane vector, scaled to unit
            // length.
            var direct1 = CurrentViewport.BasePlaneVectorOnPaper;
            var unitVector = direct1.UnitVector();

            var cross1 = CurrentViewport.BasePlaneNormalOnPaper;

            // The cross product with the plane normal gives a direction perpendicular to both. The
            // second arm therefore lies in the plane at a right angle to the first.
            var direct2 = Point.Cross( CurrentViewport.BasePlaneVectorOnPaper, cross1 );
            var unitVector2 = direct2.UnitVector();

            var line1 = (Line)CreateEntity( typeof( Line ) );

            line1.SetCommonMode( CurrentLayout, CurrentViewport, ModelMode.Default );
            line1.LayerID = layerID;

            line1.PenColor   = 6;
            line1.PenWidth   = 0;
            line1.PenPattern = 0;

            // Each arm reaches 150 either side of the point, so each line is 300 long and is
            // centred on the point.
            line1.StartPoint = point - ( unitVector * 150.0 );
            line1.EndPoint = point + ( unitVector * 150.0 );

            var line2 = (Line)CreateEntity( typeof( Line ) );

            line2.SetCommonMode( CurrentLayout, CurrentViewport, ModelMode.Default );
            line2.LayerID = layerID;

            line2.PenColor   = 6;
            line2.PenWidth   = 0;
            line2.PenPattern = 0;

            line2.StartPoint = point - ( unitVector2 * 150.0 );
            line2.EndPoint = point + ( unitVector2 * 150.0 );

            // Both lines share a fresh group ID, which ties the two halves of the cross together.
            var groupID = GetNewGroupID();
            line1.GroupID = groupID;
            line2.GroupID = groupID;

            // This keeps the command object reachable until all the entity creation above has
            // finished.
            GC.KeepAlive( this );
        }
        #endregion

        #region CreateDebugTextEntityメソッド

//=======================================================================================
// 
/// <summary>
/// CreateDebugTextEntityメソッド
/// </summary>
// 
//=======================================================================================
        private void CreateDebugTextEntity( Point point, uint layerID, string textString )
        {
            var textFormatSetting = new TextFormatSetting();

            // The text format is first read from document settings under the text-panel prefix. If
            // that fails, it is read from application settings at the index stored under the
            // default index key, using 0 when that key is missing. For example, index 2 gives the
            // prefix "Default.TextFormatSettings.2.". The result of this fallback load is not
            // checked.
            if( textFormatSetting.Load   ( "Cmd.TextCreatePanelFormat.Text.", DocumentSettings ) == false )
            {
                var index = Settings.GetInt32              ( "Default.TextFormatSettings.Index.Text", 0 );
                textFormatSetting.Load   ( "Default.TextFormatSettings." + index + ".", Settings );
            }

            var textEntity = (Text)CreateEntity( typeof( Text ) );

            textEntity.SetCommonMode( CurrentLayout, CurrentViewport, ModelMode.Default );
            // Labels use size 1.0, while the number badges use 5.0.
            textEntity.Size              = 1.0;
            textEntity.FontRatio         = textFormatSetting.Magnification;
            textEntity.FontName          = ControlPaint.GetFontFamilyName( textFormatSetting.FamilyName );
            // Normal and Vector are fixed to the Z and X axes rather than taken from the viewport.
            textEntity.Normal            = Point.ZVector;
            textEntity.Vector            = Point.XVector;
            textEntity.BaseAlignment     = ValleLia.Drawing.Text.Alignment.Center;
            textEntity.BasePoint         = point;
            textEntity.LayerID = layerID;
            // Multi-line board text arrives here unchanged, with its newline separators.
            textEntity.StringFormat      = textString;
            textEntity.PenColor = 6;
            textEntity.PenWidth          = 0;
            textEntity.PenPattern        = 0;
            textEntity.Placement         = ValleLia.Drawing.Text.Alignment.LeftBottom;

            GC.KeepAlive( this );
        }
        #endregion

        #region CreateDebugNumberEntityメソッド

//=======================================================================================
// 
/// <summary>
/// CreateDebugNumberEntityメソッド
/// </summary>
// 
//=======================================================================================
        private void CreateDebugNumberEntity( Point point, uint layerID, int number, ValleLia.Primitives.Text.DecorationType type )
        {
            var textFormatSetting = new TextFormatSetting();

            // The format is looked up the same way as for labels, with the same fallback to
            // application settings by index.
            if( textFormatSetting.Load   ( "Cmd.TextCreatePanelFormat.Text.", DocumentSettings ) == false )
            {
                var index = Settings.GetInt32              ( "Default.TextFormatSettings.Index.Text", 0 );
                textFormatSetting.Load   ( "Default.TextFormatSettings." + index + ".", Settings );
            }

            var textEntity = (Text)CreateEntity( typeof( Text ) );

            textEntity.SetCommonMode( CurrentLayout, CurrentViewport, ModelMode.Default );
            textEntity.Size              = 5.0;
            textEntity.FontRatio         = textFormatSetting.Magnification;
            textEntity.FontName          = ControlPaint.GetFontFamilyName( textFormatSetting.FamilyName );
            textEntity.Normal            = Point.ZVector;
            textEntity.Vector            = Point.XVector;
            textEntity.BaseAlignment     = ValleLia.Drawing.Text.Alignment.Center;
            textEntity.BasePoint         = point;
            textEntity.LayerID = layerID;
            // The number becomes its decimal string by concatenation; for example, 12 becomes
            // "12".
            textEntity.StringFormat      = "" + number;
            textEntity.PenColor = 6;
            textEntity.PenWidth          = 0;
            textEntity.PenPattern        = 0;
            // The caller chooses the decoration shape, and its size is fixed at 3.0 for every
            // badge.
            textEntity.Decoration        = type;
            textEntity.DecorationSize    = 3.0;
            textEntity.Placement         = ValleLia.Drawing.Text.Alignment.LeftBottom;

            GC.KeepAlive( this );
        }
        #endregion


        /// <summary>
        /// These are the kinds of export. The last four members share underlying values with
        /// earlier ones, so parsing either spelling gives the same value, while turning such a
        /// value back into a name may produce either spelling.
        /// </summary>
        public enum DordeNoExportType
        {
            None,
            AirVolumTest,
            ConsentTest,
            TrunkLineEquipmentTest,
            FirePenetrationCheck,
            IlluminanceTest,
            SleeveCheck,
            PressureTest,
            // The names another version's files use for the same exports.
            AirVolumeTest = AirVolumTest,
            FirePenetration = FirePenetrationCheck,
            FirePenetrationTest = FirePenetrationCheck,
            SleeveTest = SleeveCheck
        }

        /// <summary>
        /// This holds one straight segment, given by its start and end coordinates. Each DataMember
        /// name is the key used in the serialized data.
        /// </summary>
        [System.Runtime.Serialization.DataContract]
        protected class RouteData
        {
            [System.Runtime.Serialization.DataMember(Name = "StartX")]
            public double StartX { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "StartY")]
            public double StartY { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "EndX")]
            public double EndX { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "EndY")]
            public double EndY { get; set; }
        }

        /// <summary>
        /// This is one marker record in the serialized data: its identity, number, position,
        /// descriptive fields and a list of route segments.
        /// </summary>
        [System.Runtime.Serialization.DataContract]
        protected class Marker
        {
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public Marker()
            {
                // A Marker built with new starts with an empty route list. Data contract
                // deserialization does not run this constructor, though, so a deserialized Marker
                // whose input lacks RouteList keeps it null.
                RouteList = new List<RouteData>();
            }

            [System.Runtime.Serialization.DataMember(Name = "GUID")]
            public string GUID { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "Number")]
            public int Number { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "PointX")]
            public double PointX { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "PointY")]
            public double PointY { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "Use")]
            public string Use { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "Material")]
            public string Material { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "ConnectionMethod")]
            public string ConnectionMethod { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "NumberOfJoint")]
            public int NumberOfJoint { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "Type")]
            public string Type { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "Title")]
            public string Title { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "Content")]
            public string Content { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "RouteList")]
            public List<RouteData> RouteList { get; set; }
        }

        /// <summary>
        /// This holds the layout details: a type string, X and Y values and the layout's name.
        /// </summary>
        [System.Runtime.Serialization.DataContract]
        protected class Meta
        {
            [System.Runtime.Serialization.DataMember(Name = "Type")]
            public string Type { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "LayoutX")]
            public double LayoutX { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "LayoutY")]
            public double LayoutY { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "LayoutName")]
            public string LayoutName { get; set; }
        }

        /// <summary>
        /// This is the base for serialized documents, carrying a version string and one Meta block.
        /// </summary>
        [System.Runtime.Serialization.DataContract]
        protected class JSONInfo
        {
            [System.Runtime.Serialization.DataMember(Name = "Version")]
            public string Version { get; set; }

            [System.Runtime.Serialization.DataMember(Name = "Meta")]
            public Meta Meta { get; set; }
        }

        /// <summary>
        /// Pressure adds the marker list to the base data. Its key in the data is "Objects", which
        /// differs from the property name Markers.
        /// </summary>
        [System.Runtime.Serialization.DataContract]
        protected class Pressure : JSONInfo
        {
            [System.Runtime.Serialization.DataMember(Name = "Objects")]
            public List<Marker> Markers { get; set; }
        }

        /// <summary>
        /// This plain holder pairs a database entity with two direction vectors, a point and a
        /// four-part tuple, and it has no behaviour of its own.
        /// </summary>
        protected class EntityPoint
        {
            public DbEntity Entity;
            public Point BaseVector;
            public Point BaseYVector;
            public Point Point;
            public Tuple<string, EntityKey, Point, EntityKey> Info;
        }
        /// <summary>
        /// This plain holder pairs a database entity with a circuit number string.
        /// </summary>
        protected class EntityCircuitNo
        {
            public DbEntity Entity;
            public string CircuitNo;
        }

    }
}
