/*
 * Builds the modal dialog in which the user picks a 3D solid from five tabbed icon lists, edits
 * its parameters on a panel that is created on first use, and sees a guide image with clickable
 * base points beside two rendered previews. The constructor fills one list of MenuItemInfo records
 * per tab. Each record holds the figure's id, title, icon, lazily created parameter panel,
 * per-figure rotation matrix, preview-enable flags and guide-point table. Selecting an icon swaps
 * the parameter panel into ctrlPanel and hooks its ParamChanged and RadioChanged events, which
 * redraw the guide and previews through the owning Figure3DCreate command. Rotation buttons
 * multiply into the selected record's matrix before each redraw. The selected tab and icon are
 * kept in static fields so the next instance of the dialog can restore them, and the preview
 * settings are written to Application.Parameters when the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
	/// <summary>
	///  3D図形の作成ダイアログボックスのクラス。
	/// </summary>
	public class Figure3DCreateDialog : Form
	{
		// [フィールド]
		#region Private_Fields

		// 親コマンドの情報
		private Command cmdObj = null;										// このダイアログを表示したコマンドのオブジェクト

		// タブ別メニュー情報配列
		private List<MenuItemInfo>[] listItems;

		// 共通操作部分としてのプレビューパネル
		private TabPage[] previewPages;

		// ガイド画像描画用の図形コンポーネント
		private Graphics guideGraphics;

		// 製図コマンドのパネルからのアーギュメント変更イベント登録用
		private EventHandler paramEventHandler; 

		// 製図コマンドのパネルからのアーギュメント変更イベント登録用
		private EventHandler radioEventHandler; 

		// アクティブなコマンドパネル
		private MenuItemInfo activeMenuItem;

		// アイコン選択状態の情報
		private static int TabSelectedIndex = 0;
		/// <summary>
		/// One remembered list index per main tab, five in all to match listItems. Both
		/// TabSelectedIndex and this array are static, so they outlive the form and are shared by
		/// every instance; the CommandID setter and ListBoxFigures_SelectedIndexChanged write them,
		/// and OnShown and TabControlMain_SelectedIndexChanged read them back.
		/// </summary>
		private static int[] ListSelectedIndexes = new int[] { 0, 0, 0, 0 ,0};

		#endregion

		/// <summary>
		/// 「3D図形の作成」ダイアログの初期化を行います。
		/// </summary>
		/// <param name="cmd">呼び出したコマンドのオブジェクト</param>
		public Figure3DCreateDialog( Command cmd )
		{
			
			// 処理が例外で中断されてもFormのDisposedが呼ばれるように、
			// フラグで制御する。
			bool success = false;
			// The success flag is set only as the last statement of the try, so any exception
			// thrown during setup leaves it false and the finally block disposes the half-built
			// form.
			try
			{

				// 必須
				InitializeComponent();

				// リサイズ可とする
				FormBorderStyle = FormBorderStyle.Sizable;

				// ダイアログボックスに現在のDpiを適用
				DpiHelper.SetupDefaultFont(this);

				// コマンドオブジェクト
				this.cmdObj = cmd;

				// アーギュメント変更イベント
				this.paramEventHandler = new EventHandler(ParamChangedEvent);
				// These delegates are created once and kept in fields so the same instances can be
				// both added to and removed from each panel's events; a fresh delegate would not
				// match on removal.
				this.radioEventHandler = new EventHandler(RadioChangedEvent);

				// タブの数だけ配列を確保
				previewPages = new TabPage[tabControlPreview.TabPages.Count];
				// パネルの情報を記録
				for ( int i = 0; i < tabControlPreview.TabPages.Count; ++i )
				{
					// Page 0 is the preview page and page 1 is the guide page. Keeping them here
					// lets the preview page be removed and re-inserted later without rebuilding
					// it.
					previewPages[i] = tabControlPreview.TabPages[i];
				}
				// 初期状態ではパネルを消す。
				tabControlPreview.TabPages.Clear();
				// ガイドページのみ表示
				tabControlPreview.TabPages.Add( previewPages[1] );

				// アイコン表示
				buttonRotateL.Image = Application.OtherImages["RotateZ0"];
				// The L1 and R1 buttons get their own icons but are wired to the same handlers as
				// RotateL and RotateR, so both pairs rotate about Z.
				buttonRotateR.Image = Application.OtherImages["RotateZ1"];
				buttonRotateL1.Image = Application.OtherImages["RotateZ3"];
				buttonRotateR1.Image = Application.OtherImages["RotateZ2"];
				buttonAxisT.Image = Application.OtherImages["RotateX0"];
				buttonAxisB.Image = Application.OtherImages["RotateX1"];
				buttonAxisL.Image = Application.OtherImages["RotateY0"];
				buttonAxisR.Image = Application.OtherImages["RotateY1"];

				// 回転角設定
				comboBoxWithHeadlinePith.Items.Add("5.0");
				// Preset rotation steps in degrees; the rotation handlers read the box's current
				// ValueDouble, so the user may also type another value.
				comboBoxWithHeadlinePith.Items.Add("10.0");
				comboBoxWithHeadlinePith.Items.Add("22.5");
				comboBoxWithHeadlinePith.Items.Add("45.0");
				comboBoxWithHeadlinePith.Items.Add("90.0");
				comboBoxWithHeadlinePith.Items.Add("180.0");

				// 表示方法
				ValueList vl = Application.ValueLists["View"] ;
				// The names fill the direction combo in list order, and PreviewDirection is used
				// as an index into the same "View" list in DrawPreviewImage, so the two must stay
				// in the same order.
				if ( vl != null ) {
					comboBoxView.Items.AddRange( vl.GetNameArray() ) ;
				}
			
				// 定義ファイルが無く、デバッグ時でもない場合は、タンク定義のタブを表示しない
				if( !File.Exists( Application.Directories.LocalData + "nyktank.dat" ) && !Application.Debug ){
					// Removing the fifth tab, which is the last one, leaves tab indices 0–3 still
					// aligned with listItems[0..3]; listItems[4] is still filled but is
					// unreachable from the tab control.
					tabControlMain.Controls.Remove( tabPage5 ) ;
				}

				// タブ別メニュー情報配列
				listItems = new List<MenuItemInfo>[5];
				// Five lists, one per tab designed into tabControlMain. The tab control's
				// SelectedIndex is used directly as an index into this array everywhere.
				for( int i = 0; i < listItems.Length; ++i ){
					listItems[i] = new List<MenuItemInfo>();
				}

				// 有効なオブジェクトのメニュー情報を追加				
				PrmName prmName = new PrmName();
				// 基準点名称を一時的な定義として仮設定
				List<MenuItemInfo> panelMenu = listItems[0];
				// 直方体座標点番号
				panelMenu.Add( new MenuItemInfo( "Cube", "直方体", "CubeCreatePanel", null, 0, new bool[]{false,false,true,false}, new string[]{"CenterPointOfLower", "CenterPointOfUpper", "CenterPoint",
                    "LeftTopPointOfLower", "RightTopPointOfLower", "LeftBottomPointOfLower", "RightBottomPointOfLower",
                    "LeftTopPointOfUpper", "RightTopPointOfUpper", "LeftBottomPointOfUpper", "RightBottomPointOfUpper"}, new GuidePointInfo[]{
                new GuidePointInfo(){point_t = new Point( 147, 103 ), point_b = new Point(149, 334 )},  new GuidePointInfo(){point_t = new Point( 147, 103 ), point_b = new Point(149, 261 )},  new GuidePointInfo(){point_t = new Point( 147, 103 ), point_b = new Point(149, 297 )}, 
                new GuidePointInfo(){point_t = new Point( 78, 46 ), point_b = new Point(76, 329 )},  new GuidePointInfo(){point_t = new Point( 217, 46 ), point_b = new Point(174, 310 )},  new GuidePointInfo(){point_t = new Point( 78, 160 ), point_b = new Point(123, 358 )},  new GuidePointInfo(){point_t = new Point( 217, 160 ), point_b = new Point(221, 339 )},
                new GuidePointInfo(){point_t = new Point( 78, 46 ), point_b = new Point(76, 257 )},  new GuidePointInfo(){point_t = new Point( 217, 46 ), point_b = new Point(174, 238 )},  new GuidePointInfo(){point_t = new Point( 78, 160 ), point_b = new Point(123, 285 )},  new GuidePointInfo(){point_t = new Point( 217, 160 ), point_b = new Point(221, 266 )}} ) );

				// [ 8角(面取)柱面 ] 
				panelMenu.Add( new MenuItemInfo( "OctagonPrism", "面取り角柱", "OctagonPrismCreatePanel", null, 0, new bool[]{false,false,true}, new string[]{"CenterPointOfLower", "CenterPointOfUpper", "CenterPoint",
                    "LeftTopPointOfLower", "RightTopPointOfLower", "LeftBottomPointOfLower", "RightBottomPointOfLower",
                    "LeftTopPointOfUpper", "RightTopPointOfUpper", "LeftBottomPointOfUpper", "RightBottomPointOfUpper"}, new GuidePointInfo[]{
                new GuidePointInfo(){point_t = new Point( 147, 103 ), point_b = new Point(149, 334 )},  new GuidePointInfo(){point_t = new Point( 147, 103 ), point_b = new Point(149, 261 )},  new GuidePointInfo(){point_t = new Point( 147, 103 ), point_b = new Point(149, 297 )}, 
                new GuidePointInfo(){point_t = new Point( 78, 46 ), point_b = new Point(76, 329 )},  new GuidePointInfo(){point_t = new Point( 217, 46 ), point_b = new Point(174, 310 )},  new GuidePointInfo(){point_t = new Point( 78, 160 ), point_b = new Point(123, 358 )},  new GuidePointInfo(){point_t = new Point( 217, 160 ), point_b = new Point(221, 339 )},
                new GuidePointInfo(){point_t = new Point( 78, 46 ), point_b = new Point(76, 257 )},  new GuidePointInfo(){point_t = new Point( 217, 46 ), point_b = new Point(174, 238 )},  new GuidePointInfo(){point_t = new Point( 78, 160 ), point_b = new Point(123, 285 )},  new GuidePointInfo(){point_t = new Point( 217, 160 ), point_b = new Point(221, 266 )}} ) );

                // 台形直方体
                panelMenu.Add( new MenuItemInfo("CubeLean", "台形体", "CubeLeanCreatePanel", null, 0, null,
                    new string[]{"CenterPointOfLower", "CenterPointOfUpper", "CenterPoint", 
					"LeftTopPointOfLower", "RightTopPointOfLower", "LeftBottomPointOfLower", "RightBottomPointOfLower", 
					"LeftTopPointOfUpper", "RightTopPointOfUpper", "LeftBottomPointOfUpper", "RightBottomPointOfUpper"} , new GuidePointInfo[]{
                    new GuidePointInfo(){point_t = new Point( 144,103 ), point_b = new Point(201, 342 ) }, new GuidePointInfo(){point_t = new Point( 144, 103 ), point_b = new Point(197, 256 ) }, new GuidePointInfo(){point_t = new Point( 144, 103 ), point_b = new Point(201, 304 ) },
					new GuidePointInfo(){point_t = new Point( 99 ,66), point_b = new Point(141, 337 ) }, new GuidePointInfo(){point_t = new Point( 188, 66 ), point_b = new Point(221, 326 ) }, new GuidePointInfo(){point_t = new Point( 99, 140 ), point_b = new Point(168, 360 ) }, new GuidePointInfo(){point_t = new Point( 188, 140 ), point_b = new Point(251, 349 ) },
                    new GuidePointInfo(){point_t = new Point( 114, 81 ), point_b = new Point(160, 254 ) }, new GuidePointInfo(){point_t = new Point( 173, 81 ), point_b = new Point(215, 246 ) }, new GuidePointInfo(){point_t = new Point( 114, 125 ), point_b = new Point(176, 268 ) }, new GuidePointInfo(){point_t = new Point( 173, 125 ), point_b = new Point(231, 261 ) },
				}));

				// 曲折
				panelMenu.Add( new MenuItemInfo("CubeBend", "曲折体", "CubeBendCreatePanel", null, 0, null, new string[]{"CenterPointOfLower", "CenterPointOfUpper", "FocusPoint"} , 
                    new GuidePointInfo[]{ new GuidePointInfo(){ point_t = new Point( 172,163 ), point_b = new Point(161, 356 ) }, new GuidePointInfo(){ point_t = new Point( 88,79 ), point_b = new Point(110, 300 ) }, new GuidePointInfo(){ point_t = new Point( 88, 163 ), point_b = new Point(110, 373 ) }, }) );

				// 任意曲折直方体
				panelMenu.Add( new MenuItemInfo( "CubeVariousCC", "任意曲折体\n[内側]角 [外側]角", "CubeVariousCreatePanel", "CubeVariousCC", 0, null, new string[]{
                    "CenterPointOfLower", "CenterPointOfUpper"}, new GuidePointInfo[]{ new GuidePointInfo(){ point_t = new Point( 178, 163 ), point_b = new Point(171, 352 )}, new GuidePointInfo(){ point_t = new Point( 88, 68 ), point_b = new Point(113, 301 )}} ) );
				// The CubeVarious entries share one panel class and differ only in the string and
				// the int passed to its constructor (0 to 6), so a single panel type is created
				// seven ways. The guide coordinates are pixel positions in the guide image;
				// point_t and point_b are hit-tested and drawn after scaling in
				// PictureBoxGuide_MouseDown and PictureBoxGuide_Paint.
				panelMenu.Add( new MenuItemInfo( "CubeVariousRR", "任意曲折体\n[内側]Ｒ [外側]Ｒ", "CubeVariousCreatePanel", "CubeVariousRR", 1, null, new string[]{
                    "CenterPointOfLower", "CenterPointOfUpper"}, new GuidePointInfo[]{ new GuidePointInfo(){ point_t = new Point( 178, 163 ), point_b = new Point(171, 352 )}, new GuidePointInfo(){ point_t = new Point( 88, 68 ), point_b = new Point(113, 301 )}} ) );
				panelMenu.Add( new MenuItemInfo( "CubeVariousSS", "任意曲折体\n[内側]直 [外側]直", "CubeVariousCreatePanel", "CubeVariousSS", 2, null, new string[]{
                    "CenterPointOfLower", "CenterPointOfUpper"}, new GuidePointInfo[]{ new GuidePointInfo(){ point_t = new Point( 178, 163 ), point_b = new Point(171, 352 )}, new GuidePointInfo(){ point_t = new Point( 88, 68 ), point_b = new Point(113, 301 )}} ) );
				panelMenu.Add( new MenuItemInfo( "CubeVariousSC", "任意曲折体\n[内側]直 [外側]角", "CubeVariousCreatePanel", "CubeVariousSC", 3, null, new string[]{
                    "CenterPointOfLower", "CenterPointOfUpper"}, new GuidePointInfo[]{ new GuidePointInfo(){ point_t = new Point( 178, 163 ), point_b = new Point(171, 352 )}, new GuidePointInfo(){ point_t = new Point( 88, 68 ), point_b = new Point(113, 301 )}} ) );
				panelMenu.Add( new MenuItemInfo( "CubeVariousSR", "任意曲折体\n[内側]直 [外側]Ｒ", "CubeVariousCreatePanel", "CubeVariousSR", 4, null, new string[]{
                    "CenterPointOfLower", "CenterPointOfUpper"}, new GuidePointInfo[]{ new GuidePointInfo(){ point_t = new Point( 178, 163 ), point_b = new Point(171, 352 )}, new GuidePointInfo(){ point_t = new Point( 88, 68 ), point_b = new Point(113, 301 )}} ) );
				panelMenu.Add( new MenuItemInfo( "CubeVariousCR", "任意曲折体\n[内側]角 [外側]Ｒ", "CubeVariousCreatePanel", "CubeVariousCR", 5, null, new string[]{
                    "CenterPointOfLower", "CenterPointOfUpper"}, new GuidePointInfo[]{ new GuidePointInfo(){ point_t = new Point( 178, 163 ), point_b = new Point(171, 352 )}, new GuidePointInfo(){ point_t = new Point( 88, 68 ), point_b = new Point(113, 301 )}} ) );
				panelMenu.Add( new MenuItemInfo( "CubeVariousRC", "任意曲折体\n[内側]Ｒ [外側]角", "CubeVariousCreatePanel", "CubeVariousRC", 6, null, new string[]{
                    "CenterPointOfLower", "CenterPointOfUpper"}, new GuidePointInfo[]{ new GuidePointInfo(){ point_t = new Point( 178, 163 ), point_b = new Point(171, 352 )}, new GuidePointInfo(){ point_t = new Point( 88, 68 ), point_b = new Point(113, 301 )}} ) );


				// タブ別メニュー情報配列
				panelMenu = listItems[1];
				// 三角柱
				panelMenu.Add( new MenuItemInfo( "TrianglePrism", "三角柱", "TrianglePrismCreatePanel", null, 0, new bool[]{false,true}, new string[]{ "CenterPointOfLower", "CenterPointOfUpper", "CenterPoint", 
                    PrmName.get_PassPointsOfLower( 0 ), PrmName.get_PassPointsOfLower( 1 ), PrmName.get_PassPointsOfLower( 2 ), PrmName.get_PassPointsOfUpper( 0 ), PrmName.get_PassPointsOfUpper( 1 ), PrmName.get_PassPointsOfUpper( 2 )}, new GuidePointInfo[]{
                    new GuidePointInfo(){point_t = new Point( 133,122 ), point_b = new Point(131, 340 )}, new GuidePointInfo(){point_t = new Point( 133,122 ), point_b = new Point(131, 266 )}, new GuidePointInfo(){point_t = new Point( 133,122 ), point_b = new Point(131, 303 )}, 
                    new GuidePointInfo(){point_t = new Point( 78, 160 ), point_b = new Point(106, 358 )}, new GuidePointInfo(){point_t = new Point( 110, 46 ), point_b = new Point(85, 322 )}, new GuidePointInfo(){point_t = new Point( 217, 160 ), point_b = new Point(204, 339 )},
                    new GuidePointInfo(){point_t = new Point( 78, 160 ), point_b = new Point(106, 285 )}, new GuidePointInfo(){point_t = new Point( 110, 46 ), point_b = new Point(85, 249 )}, new GuidePointInfo(){point_t = new Point( 217, 160 ), point_b = new Point(204, 266 )} }) );

				// ３角柱
				panelMenu.Add( new MenuItemInfo( "TrianglepPrism", "正三角柱", "RegularPrismCreatePanel", "TrianglepPrism", 3, new bool[]{false,true}, new string[]{ "CenterPointOfLower", "CenterPointOfUpper", "CenterPoint"}, new GuidePointInfo[]{
                    new GuidePointInfo(){point_t = new Point( 148,109 ), point_b = new Point(151, 343 )}, new GuidePointInfo(){point_t = new Point( 148,109 ), point_b = new Point(151, 251 )}, new GuidePointInfo(){point_t = new Point( 148,109 ), point_b = new Point(151, 297 )}, }) );

				//６角柱
				panelMenu.Add( new MenuItemInfo( "HexagonpPrism", "正六角柱", "RegularPrismCreatePanel", "HexagonpPrism", 6, new bool[]{false,true}, new string[]{ "CenterPointOfLower", "CenterPointOfUpper", "CenterPoint"}, new GuidePointInfo[]{ 
                    new GuidePointInfo(){point_t = new Point( 148,109 ), point_b = new Point(147, 344 )}, new GuidePointInfo(){point_t = new Point( 148,109 ), point_b = new Point(147, 252 )}, new GuidePointInfo(){point_t = new Point( 148,109 ), point_b = new Point(147, 298 )}}) );

				// 任意多角形の直方体
				panelMenu.Add( new MenuItemInfo( "RegularPrism", "正多角形柱", "RegularPrismCreatePanel", "RegularPrism", 0, new bool[]{false,true}, new string[]{ "CenterPointOfLower", "CenterPointOfUpper", "CenterPoint"}, new GuidePointInfo[]{
                    new GuidePointInfo(){point_t = new Point( 148,109 ), point_b = new Point(147, 344 )}, new GuidePointInfo(){point_t = new Point( 148,109 ), point_b = new Point(147, 252 )}, new GuidePointInfo(){point_t = new Point( 148,109 ), point_b = new Point(147, 298 )}}) );

				// 任意多角形の直方体
				panelMenu.Add( new MenuItemInfo( "PolyfaceSolid", "多角形柱", "PolyfaceSolidCreatePanel", null, 0, new bool[]{false,}, new string[]{ "CenterPointOfLower"}, new GuidePointInfo[]{ 
                    new GuidePointInfo(){point_t = new Point( 148,109 ), point_b = new Point(147, 344 )}}) );

				// ２面の直方体
				panelMenu = listItems[2];
				// A null previewEnables argument becomes {true} in MenuItemInfo, so figures like
				// this one always allow the preview tab and base-point clicking whatever their
				// ProcessType.
				panelMenu.Add( new MenuItemInfo( "CubeCylinder", "角丸体", "CubeCylinderCreatePanel", null, 0, null, new string[]{ "CenterPointOfLower", "CenterPointOfUpper", "CenterPoint"}, new GuidePointInfo[]{ 
                    new GuidePointInfo(){point_t = new Point( 147,103 ), point_b = new Point(149, 333 )}, new GuidePointInfo(){point_t = new Point( 147,103 ), point_b = new Point(149, 253 )}, new GuidePointInfo(){point_t = new Point( 147,103 ), point_b = new Point(149, 293 )}}) );

				// 円柱
				panelMenu.Add( new MenuItemInfo( "Cylinder", "円柱", "CylinderCreatePanel", null, 0, new bool[]{false,true,false,false,false}, new string[]{ "CenterPointOfLower", "CenterPointOfUpper", "CenterPoint"}, new GuidePointInfo[]{  
                    new GuidePointInfo(){point_t = new Point( 148,103 ), point_b = new Point(149, 345 )},
                    new GuidePointInfo(){point_t = new Point( 148,103 ), point_b = new Point(149, 258 )}, new GuidePointInfo(){point_t = new Point( 148,103 ), point_b = new Point(149, 301 )}} ) );

				// 台形直方体
				panelMenu.Add( new MenuItemInfo("CylinderLean", "台形円柱", "CylinderLeanCreatePanel", null, 0, null, new string[]{ "CenterPointOfLower", "CenterPointOfUpper", "CenterPoint"}, new GuidePointInfo[]{ 
                    new GuidePointInfo(){point_t = new Point( 150,91), point_b = new Point(194,326 )}, new GuidePointInfo(){point_t = new Point( 150,91), point_b = new Point(194,247 )}, new GuidePointInfo(){point_t = new Point( 150,91), point_b = new Point(194, 287) }} ) );

				// 樽形
				panelMenu.Add( new MenuItemInfo("CylinderBarrel", "樽形円柱", "CylinderBarrelCreatePanel", null, 0, null, new string[]{ "CenterPointOfLower", "CenterPointOfUpper", "CenterPoint"}, new GuidePointInfo[]{
                    new GuidePointInfo(){point_t = new Point( 148,103 ), point_b = new Point(149, 345 )}, new GuidePointInfo(){point_t = new Point( 148,103 ), point_b = new Point(149, 258 )}, new GuidePointInfo(){point_t = new Point( 148,103 ), point_b = new Point(149, 301 )}}) );

				// 膨形
				panelMenu.Add( new MenuItemInfo("CylinderSwell", "膨形円柱", "CylinderSwellCreatePanel", null, 0, null, new string[]{ "CenterPointOfLower", "CenterPointOfUpper", "CenterPoint"}, new GuidePointInfo[]{
                    new GuidePointInfo(){point_t = new Point( 148,103 ), point_b = new Point(149, 345 )}, new GuidePointInfo(){point_t = new Point( 148,103 ), point_b = new Point(149, 258 )}, new GuidePointInfo(){point_t = new Point( 148,103 ), point_b = new Point(149, 301 )}}) );

				// ペン先円柱
				panelMenu.Add( new MenuItemInfo("CylinderPenne", "ペン先円柱", "CylinderPenneCreatePanel", null, 0, null, new string[]{ "CenterPointOfLower", "CenterPointOfUpper", "CenterPoint"}, new GuidePointInfo[]{
                    new GuidePointInfo(){point_t = new Point( 148,103 ), point_b = new Point(149, 355 )}, new GuidePointInfo(){point_t = new Point( 148,103 ), point_b = new Point(149, 245 )}, new GuidePointInfo(){point_t = new Point( 148,103 ), point_b = new Point(149, 300 )}}) );

				// 楕円柱
				panelMenu.Add( new MenuItemInfo("EllipticCylinder", "楕円柱", "EllipticCylinderCreatePanel", null, 0, new bool[]{false,true,false,false},new string[]{ "CenterPointOfLower", "CenterPointOfUpper", "CenterPoint"},
                    new GuidePointInfo[]{ new GuidePointInfo(){point_t =  new Point(148, 103 ), point_b = new Point(149, 345 )}, new GuidePointInfo(){point_t =  new Point(148, 103 ), point_b = new Point(149, 258 )}, new GuidePointInfo(){point_t =  new Point(148, 103 ), point_b = new Point(149, 301 )}}) );

				// 半円柱
				panelMenu.Add( new MenuItemInfo("CylinderHalf", "半円柱", "CylinderHalfCreatePanel", null, 0, new bool[]{false,true}, new string[]{ "CenterPointOfLower", "CenterPointOfUpper", "CenterPoint"},
                    new GuidePointInfo[]{new GuidePointInfo(){point_t =  new Point(148, 103 ), point_b = new Point(149, 345 )}, new GuidePointInfo(){point_t =  new Point(148, 103 ), point_b = new Point(149, 258 )}, new GuidePointInfo(){point_t =  new Point(148, 103 ), point_b = new Point(149, 301 )}}) );

				// 曲折
				panelMenu.Add( new MenuItemInfo("CylinderBend", "曲折円柱", "CylinderBendCreatePanel", null, 0, null, new string[]{"CenterPointOfLower", "CenterPointOfUpper", "CenterPoint"}, 
                    new GuidePointInfo[]{ new GuidePointInfo(){ point_t = new Point( 172,163 ), point_b = new Point(158, 355 ) }, new GuidePointInfo(){ point_t = new Point( 88,79 ), point_b = new Point(112, 286 ) }, new GuidePointInfo(){ point_t = new Point( 88,163 ), point_b = new Point(112, 380 ) }}) );

				// 任意曲折直方体
				panelMenu.Add( new MenuItemInfo( "CylinderVariousCC", "任意曲折円柱\n[内側]角 [外側]角", "CylinderVariousCreatePanel", "CylinderVariousCC", 0, null, new string[]{
                    "CenterPointOfLower", "CenterPointOfUpper"}, new GuidePointInfo[]{ new GuidePointInfo(){ point_t = new Point( 178, 163 ), point_b = new Point(160, 354 ) }, new GuidePointInfo(){ point_t = new Point( 88, 68 ), point_b = new Point(113, 280 ) }} ) );
				panelMenu.Add( new MenuItemInfo( "CylinderVariousRR", "任意曲折円柱\n[内側]Ｒ [外側]Ｒ", "CylinderVariousCreatePanel", "CylinderVariousRR", 1, null, new string[]{
                    "CenterPointOfLower", "CenterPointOfUpper"}, new GuidePointInfo[]{ new GuidePointInfo(){ point_t = new Point( 178, 163 ), point_b = new Point(160, 354 ) }, new GuidePointInfo(){ point_t = new Point( 88, 68 ), point_b = new Point(113, 280 ) }} ) );
				panelMenu.Add( new MenuItemInfo( "CylinderVariousSS", "任意曲折円柱\n[内側]直 [外側]直", "CylinderVariousCreatePanel", "CylinderVariousSS", 2, null, new string[]{
                    "CenterPointOfLower", "CenterPointOfUpper"}, new GuidePointInfo[]{ new GuidePointInfo(){ point_t = new Point( 178, 163 ), point_b = new Point(160, 354 ) }, new GuidePointInfo(){ point_t = new Point( 88, 68 ), point_b = new Point(113, 280 ) }} ) );
				panelMenu.Add( new MenuItemInfo( "CylinderVariousSC", "任意曲折円柱\n[内側]直 [外側]角", "CylinderVariousCreatePanel", "CylinderVariousSC", 3, null, new string[]{
                    "CenterPointOfLower", "CenterPointOfUpper"}, new GuidePointInfo[]{ new GuidePointInfo(){ point_t = new Point( 178, 163 ), point_b = new Point(160, 354 ) }, new GuidePointInfo(){ point_t = new Point( 88, 68 ), point_b = new Point(113, 280 ) }} ) );
				panelMenu.Add( new MenuItemInfo( "CylinderVariousSR", "任意曲折円柱\n[内側]直 [外側]Ｒ", "CylinderVariousCreatePanel", "CylinderVariousSR", 4, null, new string[]{
                    "CenterPointOfLower", "CenterPointOfUpper"}, new GuidePointInfo[]{ new GuidePointInfo(){ point_t = new Point( 178, 163 ), point_b = new Point(160, 354 ) }, new GuidePointInfo(){ point_t = new Point( 88, 68 ), point_b = new Point(113, 280 ) }} ) );
				panelMenu.Add( new MenuItemInfo( "CylinderVariousCR", "任意曲折円柱\n[内側]角 [外側]Ｒ", "CylinderVariousCreatePanel", "CylinderVariousCR", 5, null, new string[]{
                    "CenterPointOfLower", "CenterPointOfUpper"}, new GuidePointInfo[]{ new GuidePointInfo(){ point_t = new Point( 178, 163 ), point_b = new Point(160, 354 ) }, new GuidePointInfo(){ point_t = new Point( 88, 68 ), point_b = new Point(113, 280 ) }} ) );
				panelMenu.Add( new MenuItemInfo( "CylinderVariousRC", "任意曲折円柱\n[内側]Ｒ [外側]角", "CylinderVariousCreatePanel", "CylinderVariousRC", 6, null, new string[]{
                    "CenterPointOfLower", "CenterPointOfUpper"}, new GuidePointInfo[]{ new GuidePointInfo(){ point_t = new Point( 178, 163 ), point_b = new Point(160, 354 ) }, new GuidePointInfo(){ point_t = new Point( 88, 68 ), point_b = new Point(113, 280 ) }} ) );

				// 球
				panelMenu = listItems[3];
				// A single-entry guide table means the click loop can only ever select base
				// position 0 for this figure.
				panelMenu.Add( new MenuItemInfo("Sphere", "球", "SphereCreatePanel", null, 0, new bool[]{false,true,false,false,}, new string[]{ "CenterPoint"}, new GuidePointInfo[]{ new GuidePointInfo(){point_t =  new Point(148, 103 ), point_b = new Point(148, 307 )}}) );

				// レンズ
				panelMenu.Add( new MenuItemInfo("Lens", "レンズ", "LensCreatePanel", null, 0, null, new string[]{ "CenterPoint"}, new GuidePointInfo[]{ new GuidePointInfo(){point_t =  new Point(148, 103 ), point_b = new Point(148, 307 )}}) );

				// 半楕円体
				panelMenu.Add( new MenuItemInfo("EllipsoidHalf", "半楕円体", "EllipsoidHalfCreatePanel", null, 0, null, new string[]{ "CenterPoint"}, new GuidePointInfo[]{ new GuidePointInfo(){point_t =  new Point(148, 103 ), point_b = new Point(148, 307 )}}) );

				// タンク天面
				panelMenu = listItems[4];
				// Tank figures have more base-point names than guide points. Only guide index 0
				// exists, so clicking on the guide never changes their base position.
				panelMenu.Add( new MenuItemInfo("TankTopside", "タンク天面", "TankTopsideCreatePanel", null, 0, null, new string[]{ "CenterPoint", "TopPoint", "BottomPoint", "LeftPoint", "RightPoint",
                    "LeftBottomPoint", "LeftTopPoint", "RightBottomPoint", "RightTopPoint"}, new GuidePointInfo[]{ new GuidePointInfo(){point_t =  new Point(175, 145 ), point_b = new Point(176, 325 )}}) );

				// タンク側面
				panelMenu.Add( new MenuItemInfo("TankSide", "タンク側面", "TankSideCreatePanel", null, 0, null, new string[]{ "BasePoint", "TopPoint", "CenterPoint", "LeftPoint", "RightPoint",
                    "LeftBottomPoint", "LeftTopPoint", "RightBottomPoint", "RightTopPoint", "OffsetTopPoint"}, new GuidePointInfo[]{ new GuidePointInfo(){point_t =  new Point(158, 59 ), point_b = new Point(158, 346 )}}) );

				// タンク底面
				panelMenu.Add( new MenuItemInfo("TankBottom", "タンク底面", "TankBottomCreatePanel", null, 0, null, new string[]{ "CenterPoint", "TopPoint", "BottomPoint",
                    "LeftBottomPoint", "LeftTopPoint", "RightBottomPoint", "RightTopPoint"}, new GuidePointInfo[]{ new GuidePointInfo(){point_t =  new Point(87, 264 ), point_b = new Point(87, 344 )}}) );

				// タンク底面(端部)
				panelMenu.Add( new MenuItemInfo("TankBottomEdge", "タンク底面(端部)", "TankBottomEdgeCreatePanel", null, 0, null, new string[]{ "CenterPoint",
                    "LeftBottomPoint", "LeftTopPoint", "RightBottomPoint", "RightTopPoint", "LeftCenterPointOfCenter"}, new GuidePointInfo[]{ new GuidePointInfo(){point_t =  new Point(196, 292 ), point_b = new Point(196, 292 )}}) );

				// タンク底リブ
				panelMenu.Add( new MenuItemInfo("TankBottomRib", "タンク底リブ", "TankBottomRibCreatePanel", null, 0, null, new string[]{ "CenterPoint",
                    "RightTopPointOfUpper", "RightTopPointOfLower", "LeftTopPointOfUpper", "LeftTopPointOfLower",
                    "RightBottomPointOfUpper", "RightBottomPointOfLower", "LeftBottomPointOfUpper", "LeftBottomPointOfLower"}, new GuidePointInfo[]{ new GuidePointInfo(){point_t =  new Point(145, 190 ), point_b = new Point(145, 190 )}}) );

				// デバッグ時のみ追加する図形
				if ( Application.Debug )
				{
					// Debug-only entries are appended to the first tab after the regular ones, so
					// the indices of the regular entries do not shift between debug and normal
					// runs.
					panelMenu = listItems[0];
					// These entries pass null base-point names and a null guide table;
					// GetBasePointNames then returns null for them, and the guide paint and click
					// code skip the marker loop.
					panelMenu.Add( new MenuItemInfo("RoundedRectangleSolid", "冷媒管(直部)形状", "RoundedRectangleSolidCreatePanel", null, 0, null, null, null) );
					panelMenu.Add( new MenuItemInfo("RoundedRectangleSolidBend", "冷媒管(局部)形状", "RoundedRectangleSolidBendCreatePanel", "CubeVariousCC", 0, null, null, null) );
					panelMenu.Add( new MenuItemInfo("SteelBracket", "ブラケット", "SteelBracketCreatePanel", "SteelBracket", 0, null, null, null) );
				}

                // Only tab 0 is loaded here because the main tab control starts at index 0. Later
                // tab switches rebuild the list in TabControlMain_SelectedIndexChanged.
                List<MenuItemInfo> list = listItems[0];
                for (int i = 0; i < list.Count; ++i)
                {
                    MenuItemInfo menuItem = list[i];
                    // Icons are added in list order, so a list-box index equals the index into
                    // listItems[tab]; every lookup by SelectedIndex depends on this.
                    listBoxFigures.AddItem(menuItem.cmdImage, menuItem.cmdTitle);
                }

				// No panel is active until the first list selection, which OnShown triggers.
				// Handlers that check activeMenuItem for null do nothing before then.
				activeMenuItem = null;

				// Apllication.Parametersで指定のあるパラメータを設定する
				PreviewDirection = Application.Parameters.GetInt32( "Cmd.General.Figure3DCreate.PreviewDirection", 1 );
				// Both settings fall back to direction index 1 and hidden-line drawing on. They
				// are written back under the same keys in OnFormClosed.
				PreviewHidden = Application.Parameters.GetBoolean( "Cmd.General.Figure3DCreate.PreviewHidden", true );

				// Keeps the form reachable until this point. The same call ends most members
				// below.
				GC.KeepAlive(this);

				// 処理完了
				success = true;

			}
			finally
			{
				// 上記処理が例外による中断を行った場合、
				// 破損したFormを直ちに開放します。
				if ( success == false )
					base.Dispose(true);
			}
		}
		// [プロパティ]
		#region 「オブジェクト作成方法」の取得プロパティ
		/// <summary>
		/// 「オブジェクト作成方法」の取得プロパティ(Id)
		/// </summary>
		public string CommandID
		{ 
			// Returns the id of the figure under the current tab and list selection, or null when
			// either index is -1, for example while the list is being rebuilt.
			get
			{
				if( tabControlMain.SelectedIndex >= 0 && listBoxFigures.SelectedIndex >= 0 ){
					string id = listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex].cmdID;
					GC.KeepAlive(this);
					return id;
				} else {
					GC.KeepAlive(this);
					return null;
				}
			}
			// The match is only recorded in the static indices and does not change the controls
			// directly; OnShown applies it when the dialog is next shown.
			set
			{
				if ( value != null )
				{
					for( int i = 0; i < listItems.Length; ++i ){
						for( int j = 0; j < listItems[i].Count; ++j ){
							// On a match the inner loop stops, but the outer loop goes on over the
							// remaining tabs, so the last tab holding that id determines
							// TabSelectedIndex.
							if( listItems[i][j].cmdID == value ){
								TabSelectedIndex = i;
								ListSelectedIndexes[TabSelectedIndex] =  j;
								break;
							}
						}
					}
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// タイトルの取得プロパティ
		/// </summary>
		public string CommandTitle
		{ 
			get
			{
				// Same index guard as CommandID, returning the display title, which may contain a
				// line break.
				if( tabControlMain.SelectedIndex >= 0 && listBoxFigures.SelectedIndex >= 0 ){
					string title = listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex].cmdTitle;
					GC.KeepAlive(this);
					return title;
				} else {
					GC.KeepAlive(this);
					return null;
				}
			}
		}
		#endregion

		#region コマンドパネルの取得Indexer
		/// <summary>
		/// コマンドパネルの取得プロパティ
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CommandPanel")]
		public ICommandChildPanel this[string cmdID]
		{ 
			// Searches every tab, not just the visible one, and reads CmdPanel. That creates the
			// panel if it has not been created yet, so asking for a figure never shown still
			// instantiates its panel.
			get
			{
				foreach ( List<MenuItemInfo> list in listItems )
				{
					foreach ( MenuItemInfo menu in list )
					{
						// The first record whose id matches wins. No matching id, or a panel that
						// failed to construct, both return null.
						if ( menu.cmdID == cmdID ){
							ICommandChildPanel panel = menu.CmdPanel;
							GC.KeepAlive(this);
							return panel;
						}
					}
				}
				GC.KeepAlive(this);
				return null;
			}
		}
		#endregion

		#region 処理種別の取得プロパティ
		/// <summary>
		/// 処理種別の取得プロパティ
		/// </summary>
		public int ProcessType
		{
			// Reads the type from the active figure's panel only when that panel also implements
			// ICommandFigurePanel; otherwise, or with no active figure, it answers 0.
			get
			{
				ICommandFigurePanel figurePanel;
				MenuItemInfo menuItem = this.activeMenuItem;
				if ( menuItem != null )
				{
					// ICommandChildPanel is all MenuItemInfo guarantees; the ProcessType and
					// ArrBasePosition features require the richer ICommandFigurePanel.
					figurePanel = menuItem.CmdPanel as ICommandFigurePanel;
					if ( figurePanel != null )
					{
						int type = figurePanel.ProcessType;
						GC.KeepAlive(this);
						return type;
					}
				}
				GC.KeepAlive(this);
				return 0;	// 標準
			}
		}
		#endregion

		#region ねじり変更ができるかどうかの取得プロパティ
		/// <summary>
		/// ねじり変更ができるかどうかの取得プロパティ
		/// </summary>
		public bool EnableRotate
		{
			// ProcessType picks a slot in the figure's previewEnables array. For Cylinder,
			// {false,true,false,false,false}, only ProcessType 1 yields true.
			get
			{
				if( tabControlMain.SelectedIndex >= 0 && listBoxFigures.SelectedIndex >= 0 ){
					GC.KeepAlive(this);
					// This is the gate DrawPreviewImage checks first, so a false slot means no
					// preview is rendered for the figure.
					return listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex].previewEnables[this.ProcessType];
				} else {
					// With no tab or list selection, previews are reported as disabled.
					return false;
				}
			}
		}	
		#endregion

		#region 非表示のプレビューを表示するかどうかの取得プロパティ
		/// <summary>
		/// 非表示のプレビューを表示するかどうかの取得プロパティ
		/// </summary>
		public bool PreviewHidden
		{
			// Backed directly by the checkbox, so setting it from the constructor raises
			// CheckedChanged and the redraw handler.
			get
			{
				bool useLine = checkBoxHidden.Checked;
				GC.KeepAlive(this);
				return useLine;
			}
			set
			{
				checkBoxHidden.Checked = value;
				GC.KeepAlive(this);
			}
		}
        #endregion

        #region プレビューの表示方向の取得プロパティ
        /// <summary>
        /// プレビューの表示方向の取得プロパティ
        /// </summary>
        public int PreviewDirection {
			get {
				// The combo index is returned as-is; -1 means nothing is selected.
				int direction = comboBoxView.SelectedIndex;
				GC.KeepAlive(this);
				return direction;
			}
			set {
				// Setting this raises the combo's SelectedIndexChanged, which triggers a preview
				// redraw.
				comboBoxView.SelectedIndex = value;
				GC.KeepAlive(this);
			}
		}
        #endregion

        #region ねじりマトリックスの取得プロパティ
        /// <summary>
        /// ねじりマトリックスの取得プロパティ
        /// </summary>
        public Matrix RotateMatrix
		{
			// The matrix belongs to the selected menu record, so each figure keeps its own
			// rotation while the dialog is open.
			get
			{
				if( tabControlMain.SelectedIndex >= 0 && listBoxFigures.SelectedIndex >= 0 ){
					Matrix mat = listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex].rotateMatrix;
					GC.KeepAlive(this);
					return mat;
				} else {
					// Identity is the fallback when nothing is selected, matching the value every
					// MenuItemInfo starts with.
					Matrix mat = Matrix.Identity;
					GC.KeepAlive(this);
					return mat;
				}
			}
			// The rotation buttons use this setter to store the accumulated matrix on the selected
			// record. With nothing selected the value is discarded.
			set
			{
				// Same -1 guard as the getter, so indexing listItems is skipped while a list is
				// empty.
				if( tabControlMain.SelectedIndex >= 0 && listBoxFigures.SelectedIndex >= 0 ){
					listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex].rotateMatrix = value;
				}
				GC.KeepAlive(this);
			}
		}
		#endregion

		// [イベント・ハンドラ]
		#region ラジオボタンを予期せずに変更したときの非同期イベント処理
		/// <summary>
		/// ラジオボタンを予期せずに変更したときの非同期イベント処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void RadioChangedEvent(object sender, EventArgs e)
		{
			// ラベル表示
			MenuItemInfo menuItem = this.activeMenuItem;
			// Fired by the active panel's RadioChanged. It re-evaluates whether the current
			// ProcessType enables the preview and shows or hides the preview page to match.
			if ( menuItem != null )
			{
				ICommandFigurePanel figurePanel = menuItem.CmdPanel as ICommandFigurePanel;
				bool enable;
				if ( figurePanel != null )
				{
					// The panel's ProcessType is used as an array index, so each panel type must
					// keep its values within that figure's previewEnables length.
					enable = menuItem.previewEnables[figurePanel.ProcessType];
				}
				else
				{
					// Panels without ICommandFigurePanel always use slot 0.
					enable = menuItem.previewEnables[0];
				}
				if ( enable )
				{
					// Enabled figures get a note that the circle markers can be clicked; the
					// disabled branch drops that sentence because clicks are ignored then.
					textBox1.Text = "画面上にある水色の四角点は図形の配置基準点です。画面上の円点をクリックする事で配置基準点を変更できます。";
					// Fewer than two pages means only the guide page is present. The check stops
					// the preview page from being inserted twice.
					if ( tabControlPreview.TabPages.Count < 2 )
						tabControlPreview.TabPages.Insert( 0, previewPages[0] );
					// Redraws both previews right away so the reinserted page does not show a
					// stale image.
					DrawPreviewImage(true, true);
				}
				else
				{
					textBox1.Text = "画面上にある水色の四角点は図形の配置基準点です。";
					if ( tabControlPreview.TabPages.Count >= 2 )
						tabControlPreview.TabPages.Remove( previewPages[0] );
				}
				// Forces PictureBoxGuide_Paint to run so the markers switch between clickable
				// circles and the single fixed square.
				pictureBoxGuide.Invalidate();
			}
			
			GC.KeepAlive(this);
		}
		#endregion

		#region アーギュメントを予期せずに変更したときの非同期イベント処理
		/// <summary>
		/// アーギュメントを予期せずに変更したときの非同期イベント処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void ParamChangedEvent( object sender, EventArgs e)
		{
			// Fired by the active panel's ParamChanged. It does nothing until a figure is active
			// and the owning command is a Figure3DCreate.
			if ( this.activeMenuItem != null )
			{
				// The owning command must be a Figure3DCreate to rebuild the figure; any other
				// command type leaves the event ignored.
				Figure3DCreate figureCmd = cmdObj as Figure3DCreate;
				if ( figureCmd != null )
				{
					// ガイド図の更新
					ChangeGuideImage();

					// ねじり反映
					SelectedPoint spNow = new SelectedPoint();
					// A fixed pick at the origin with normal +Z and direction +X, the same as in
					// DrawPreviewImage, so the entity is built in a standard placement.
					spNow.Normal = new ValleLia.Math.Point(0,0,1);
					spNow.Vector = new ValleLia.Math.Point(1,0,0);
					spNow.Point = new ValleLia.Math.Point(0,0,0);

					// マウス移動前の状態再現
					figureCmd.RotateMatrix= this.RotateMatrix;
					// The rotation is pushed to the command before the figure is selected, so the
					// entity produced by OnMovePoint already includes it.
					figureCmd.SelectCommand(this.CommandID,null);
					Matrix zt = this.RotateMatrix;
					Matrix transform = Matrix.Identity * zt;
					// OnMovePoint makes the command build its Entity from the current parameters.
					// A null Entity means nothing could be built, so the redraw is skipped.
					figureCmd.OnMovePoint(spNow);
					if ( figureCmd.Entity == null )
					{
						GC.KeepAlive(this);
						return;
					}
					// Pairs with the OnMovePoint above, as DrawPreviewImage does, before the
					// previews are redrawn.
					figureCmd.OnLeavePoint();

					// 図面表示
					bool enable;
					// The same enable rule as RadioChangedEvent: slot ProcessType for figure
					// panels, slot 0 otherwise.
					ICommandFigurePanel pnl = this.activeMenuItem.CmdPanel as ICommandFigurePanel;
					if ( pnl != null )
						enable = this.activeMenuItem.previewEnables[pnl.ProcessType];
					else
						enable = this.activeMenuItem.previewEnables[0];

					// The guide image was already refreshed above whatever this flag says; only
					// the preview rendering depends on it.
					if (enable)
					{
						DrawPreviewImage(true, true);
					}
				}
			}
		}
		#endregion

        #region 「プレビュー画像」の描画メソッド
        /// <summary>
        /// 「プレビュー画像」の描画メソッド
        /// </summary>
        /// <param name="top_image">上側のプレビューを描画するかどうか</param>
        /// <param name="bottom_image">下側のプレビューを描画するかどうか</param>
        public void DrawPreviewImage(bool top_image, bool bottom_image)
		{
			// Nothing is drawn when the selected figure's current ProcessType disables previews;
			// the existing images are left untouched.
			if ( EnableRotate == false )
			{
                return;
			}

			// Rendering goes through the command's OnMovePoint and Entity, so without a
			// Figure3DCreate owner there is nothing to draw.
			Figure3DCreate figureCmd = cmdObj as Figure3DCreate;
			if ( figureCmd == null )
			{
				GC.KeepAlive( this );
				return;
			}

            // ヒット判定のための簡易選択情報
            SelectedPoint eh = new SelectedPoint() ;
            // Each picture box gets its entity from a fresh OnMovePoint call using this same fixed
            // origin pick, followed by OnLeavePoint.
            eh.Normal  = new ValleLia.Math.Point( 0, 0, 1 ) ;
            eh.Vector  = new ValleLia.Math.Point( 1, 0, 0 ) ;
            eh.Point   = new ValleLia.Math.Point( 0, 0, 0 ) ;

            // マウス移動前の状態再現
            figureCmd.RotateMatrix = this.RotateMatrix;
            // The command must know which figure is selected and its rotation before OnMovePoint
            // can build the matching entity.
            figureCmd.SelectCommand( this.CommandID, null );

            // pnl stays null for panels that lack ICommandFigurePanel; the parameter checks below
            // are then skipped and rendering goes ahead.
            ICommandFigurePanel pnl = null;
            MenuItemInfo menuItem = this.activeMenuItem;
			if ( menuItem != null )
			{
				pnl = menuItem.CmdPanel as ICommandFigurePanel;
			}
			
            // ねじり描画 
            Matrix zt = this.RotateMatrix;
            Matrix transform = Matrix.Identity * zt;

            // 上側のプレビューを描画する場合
            if ( top_image )
			{
				// The error list is filled but not shown here; only OnFormClosing reports errors
				// to the user.
				StringCollection errors = new StringCollection();
				// Invalid panel parameters blank only the top image; the bottom image is still
				// tried afterwards and does its own check.
				if( pnl != null && pnl.CheckParameters( errors ) == false ){
					pictureBoxImg1.Image = null;
				}
				else
				{
	                // A null entity or failed entity check returns from the whole method, so the
	                // bottom preview is not drawn on that call either.
	                figureCmd.OnMovePoint( eh );
	                Entity entity = figureCmd.Entity;
	                if( entity == null ){
	                    GC.KeepAlive(this);
	                    return;
	                }
	                StringCollection errors2 = new StringCollection();
	                // OnLeavePoint is called before returning so the command does not stay in its
	                // moved state after a rejected entity.
	                if ( entity.CheckParameters( errors2 ) == false )
	                {
	                    figureCmd.OnLeavePoint();
	                    GC.KeepAlive(this);
	                    return;
	                }

					// The top view always uses direction and elevation 0, unlike the bottom view,
					// which follows the combo selection.
					ValleLia.Math.View v1 = new ValleLia.Math.View( 0.0, 0.0, 0.0 );
	                PreviewBitmapArg pba1 = new PreviewBitmapArg();
	                pba1.View = v1;
	                // ViewScale 0 is passed to the command's CreatePreviewBitmap unchanged, and
	                // the bitmap is sized to the picture box's current size.
	                pba1.ViewScale = 0;
	                pba1.BitmapSize = new Size(pictureBoxImg1.Width, pictureBoxImg1.Height);
	                pba1.BackColor = pictureBoxImg1.BackColor;
	                // Hidden-line drawing follows the checkbox, so toggling it redraws both
	                // previews through CheckBoxHidden_CheckedChanged.
	                pba1.Hidden = this.PreviewHidden; //図面に直接に書かれる描画
	                pba1.ShowBasepoint = false;

	                PreviewBitmapEntityArg pbea1 = new PreviewBitmapEntityArg();
	                pbea1.Paint = true;
	                // Assigning the new bitmap replaces the picture box image.
	                Bitmap bmp1 = cmdObj.CreatePreviewBitmap(entity, pba1, pbea1);
	                pictureBoxImg1.Image = bmp1;

	                // Every successful OnMovePoint is matched by this OnLeavePoint so the command
	                // is left as it was before the preview.
	                figureCmd.OnLeavePoint();
				}
			}
            // 下側のプレビューを描画する場合
            if ( bottom_image )
			{
				// Unlike the top branch, invalid panel parameters here clear the image and leave
				// the method.
				StringCollection errors = new StringCollection();
				// Each branch checks the parameters itself because either may run alone: the size
				// handlers pass only one flag.
				if( pnl != null && pnl.CheckParameters( errors ) == false ){
					pictureBoxImg2.Image = null;
					GC.KeepAlive(this);
					return;
				}

				// The entity is rebuilt here instead of reused from the top branch, because the
				// top branch already called OnLeavePoint.
				figureCmd.OnMovePoint( eh );
				Entity entity = figureCmd.Entity;
				if( entity == null ){
					GC.KeepAlive(this);
					return;
				}
				StringCollection errors2 = new StringCollection();
				if ( entity.CheckParameters( errors2 ) == false )
				{
					figureCmd.OnLeavePoint();
					GC.KeepAlive(this);
					return;
				}

                // The bottom view takes the "View" entry at PreviewDirection. Its Value is split
                // on commas, so a value such as "45,30" gives Direction 45 and Elevation 30.
                ValueList vl = Application.ValueLists["View"];
                ValleLia.Math.View v2 = new ValleLia.Math.View( 0.0, 0.0, 0.0 );
				if ( vl != null )
				{
					// PreviewDirection is used unchecked as an index into the list, so it has to
					// be a valid index into the "View" list when this runs.
					double[] view = StringConvert.SplitToDouble( vl[this.PreviewDirection].Value, ','); 
					// Values with fewer than two numbers, or that do not parse, leave the view at
					// 0/0, the same as the top preview.
					if ( view != null && view.Length >= 2 )
					{
						v2.Direction = view[0];
						v2.Elevation = view[1];
					}
				}

				PreviewBitmapArg pba2 = new PreviewBitmapArg();
                pba2.View = v2;
                pba2.ViewScale = 0;
                pba2.BitmapSize = new Size(pictureBoxImg2.Width, pictureBoxImg2.Height);
                pba2.BackColor = pictureBoxImg2.BackColor;
                pba2.Hidden = this.PreviewHidden; //図面に直接に書かれる描画
                pba2.ShowBasepoint = false;

                PreviewBitmapEntityArg pbea2 = new PreviewBitmapEntityArg();
                pbea2.Paint = true;
                // Same rendering call as the top image; only the view, size and background differ.
                Bitmap bmp2 = cmdObj.CreatePreviewBitmap(entity, pba2, pbea2);
                pictureBoxImg2.Image = bmp2;

                // Restores the command state after the bottom preview, as for the top one.
                figureCmd.OnLeavePoint();
            }
            GC.KeepAlive(this);
		}
		#endregion

		#region ガイド図変更
		/// <summary>
		/// ガイド図を変更
		/// </summary>
		public void ChangeGuideImage()
		{
			// Only OctagonPrism changes its guide image with a panel setting. Other figures keep
			// the cached image set in ListBoxFigures_SelectedIndexChanged.
			if( this.activeMenuItem.cmdID == "OctagonPrism" ){
				// The cast assumes the OctagonPrism entry's panel is an OctagonPrismCreatePanel,
				// which its MenuItemInfo constructor arguments name.
				if ( ((OctagonPrismCreatePanel)this.activeMenuItem.CmdPanel).TrimRadiusType == true ){
					pictureBoxGuide.Image = Application.CreateFigure3DImage(this.activeMenuItem.cmdID + "Radius");
				} else {
					pictureBoxGuide.Image = Application.CreateFigure3DImage(this.activeMenuItem.cmdID);
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region プレビュー画像ページとガイド画像ページの表示
		/// <summary>
		/// プレビューページを表示状態にする
		/// </summary>
		public void SetPreviewPage()
		{
			// Index 0 is the preview page only while it is inserted; with the guide page alone,
			// this selects the guide page instead.
			tabControlPreview.SelectedIndex = 0;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ガイドページを表示状態にする
		/// </summary>
		public void SetGuidePage()
		{
			// The guide page is always the last page, whether the preview page is present or not,
			// so the last index always selects it.
			int Index = tabControlPreview.TabPages.Count - 1;
			tabControlPreview.SelectedIndex = Index;
			GC.KeepAlive(this);
		}
		#endregion


		// [メソッド]

		#region 「基準点名」の取得メソッド
		/// <summary>
		/// 「基準点名」の取得メソッド
		/// </summary>
		/// <returns>基準点名の配列</returns>
		public string[] GetBasePointNames()
		{
			// Returns the selected record's array itself, not a copy; it is null for entries
			// created without base-point names.
			if( tabControlMain.SelectedIndex >= 0 && listBoxFigures.SelectedIndex >= 0 ){
				string[] arrBasePointNames = listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex].basePointNames;
				GC.KeepAlive(this);
				return arrBasePointNames;
			} else {
				GC.KeepAlive(this);
				return null;
			}
		}
		#endregion

		#region 「ダイアログボックスを閉じようとした際の処理」に対処するメソッド
		/// <summary>
		/// 「ダイアログボックスを閉じようとした際の処理」に対処するメソッド
		/// </summary>
		/// <param name="e">イベントデータ</param>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The base call runs first, so any FormClosing handlers run before this validation
			// decides whether to cancel.
			base.OnFormClosing(e);

			// Only OK is validated. Cancel and the Retry result set by ButtonMeasur close without
			// checking parameters.
			if ( this.DialogResult == DialogResult.OK )
			{
				if ( this.activeMenuItem != null )
				{
					ICommandFigurePanel pnl = this.activeMenuItem.CmdPanel as ICommandFigurePanel;
					if ( pnl != null )
					{
						StringCollection errors = new StringCollection();
						// CheckParameters fills errors with messages. With two errors A and B the
						// warning reads the header, then "\r\n・A" and "\r\n・B" on their own lines.
						if ( pnl.CheckParameters( errors ) == false )
						{
							string message = "不正な入力値が存在します。";
							foreach( string error in errors )
							{
								// Each message starts on a new line with a bullet.
								message += "\r\n・" + error ;
							}
							Application.MessageBox.ShowWarning( message );
							// Cancelling keeps the dialog open so the user can fix the values.
							e.Cancel = true;
						}
					}
				}
			}

			GC.KeepAlive(this);
		}
		#endregion

		#region 「ダイアログボックスを閉じた際の処理」に対処するメソッド
		/// <summary>
		/// 「ダイアログボックスを閉じた際の処理」に対処するメソッド
		/// </summary>
		/// <param name="e">イベントデータ</param>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Runs after closing with any result, including Cancel, so the active panel's values
			// are saved back in every case.
			base.OnFormClosed(e);

			MenuItemInfo menuItem = this.activeMenuItem;
			if ( menuItem != null )
			{
				// UpdateParameters writes the panel's edits back, as is done for the outgoing
				// panel when the selection changes.
				menuItem.CmdPanel.UpdateParameters();
			}

			// Only the tab is saved here; the list index per tab was already recorded on each
			// selection change.
			TabSelectedIndex = tabControlMain.SelectedIndex;
            string key = "Cmd.General.Figure3DCreate.PreviewDirection";
            // Persists the direction and hidden-line settings under the keys the constructor
            // reads, so the next dialog opens with them.
            Application.Parameters.set_Int32( key, this.PreviewDirection );
			key = "Cmd.General.Figure3DCreate.PreviewHidden";
			Application.Parameters.set_Boolean( key, this.PreviewHidden );
			GC.KeepAlive(this);
		}
		#endregion

		#region 「ダイアログボックスを表示した際の処理」に対処するメソッド
		/// <summary>
		/// 「ダイアログボックスを表示した際の処理」に対処するメソッド
		/// </summary>
		/// <param name="e">イベントデータ</param>
		protected override void OnShown(EventArgs e)
		{
			// 表示の前にアイコンの選択状態に戻す
			tabControlMain.SelectedIndex = TabSelectedIndex;
			// Setting the tab index first rebuilds the list when the tab actually changes. Setting
			// the list index then creates and shows that figure's panel through
			// ListBoxFigures_SelectedIndexChanged, so activeMenuItem is set before the preview
			// draws.
			listBoxFigures.SelectedIndex = ListSelectedIndexes[tabControlMain.SelectedIndex];

			// プレビュー表示
			DrawPreviewImage( true, true );
		}
		#endregion


		// [イベント・ハンドラ]

		#region 「メニュー切替え」に対処するイベント・ハンドラ
		/// <summary>
		/// 「図形選択」に対処するイベント・ハンドラ
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータ</param>
		private void TabControlMain_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Clearing the list first means the old tab's icons never mix with the new ones.
			listBoxFigures.Items.Clear();
            // One splitContainer1 is shared by all tabs; adding it to the newly selected page
            // moves it from the previous page, because a control has only one parent.
            tabControlMain.TabPages[tabControlMain.SelectedIndex].Controls.Add(splitContainer1);

			// The tab index selects the matching menu list, so tabControlMain's page order must
			// match listItems.
			List<MenuItemInfo> items = listItems[tabControlMain.SelectedIndex];
			
            foreach (MenuItemInfo menuItem in items)
            {
                listBoxFigures.AddItem(menuItem.cmdImage, menuItem.cmdTitle);
            }

			// Restores the icon last chosen on this tab. Setting SelectedIndex raises the list
			// handler, which swaps in that figure's panel.
			int index = ListSelectedIndexes[tabControlMain.SelectedIndex];
			listBoxFigures.SelectedIndex = index;
            GC.KeepAlive(this); 
		}
		#endregion

		#region 「図形選択」に対処するイベント・ハンドラ
		/// <summary>
		/// 「図形選択」に対処するイベント・ハンドラ
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータ</param>
		private void ListBoxFigures_SelectedIndexChanged(object sender, EventArgs e)
		{
            // Records the choice per tab so returning to this tab, or reopening the dialog,
            // selects the same figure again.
            ListSelectedIndexes[tabControlMain.SelectedIndex] = listBoxFigures.SelectedIndex ;

            MenuItemInfo oldMenuItem = this.activeMenuItem;
            List<MenuItemInfo> items = listItems[tabControlMain.SelectedIndex];
            // The list index is used unchecked, so this handler assumes it is only raised with a
            // valid selection.
            this.activeMenuItem = items[listBoxFigures.SelectedIndex];

			ICommandChildPanel oldPanel = null;
			UserControl oldControl = null;
							
			// The outgoing panel is remembered so its edits can be saved and its controls and
			// events detached before the new one goes in.
			if ( oldMenuItem != null )
            {
                oldPanel = oldMenuItem.CmdPanel;
            }

            // 値を反映させるためにUpdateParameterを実行
            if (oldPanel != null) {
                // Saving the outgoing panel's values first means they are not lost when the panel
                // is detached; the panel object itself stays cached in its MenuItemInfo.
                oldPanel.UpdateParameters();
                oldControl = oldPanel as UserControl;
            }

            ICommandChildPanel panel = this.activeMenuItem.CmdPanel;
            if (panel != null)
			{
                // Panels are also expected to be UserControls, because they are docked and hosted
                // inside ctrlPanel.
                UserControl newPanel = panel as UserControl;
				newPanel.Dock = DockStyle.Fill;
				if ( oldControl != null )
				{
	                // The old panel is removed before the new one is added, so ctrlPanel holds one
	                // panel at a time.
	                this.ctrlPanel.Controls.Remove( oldControl );
	                                
	                ICommandFigurePanel cfp = oldControl as ICommandFigurePanel;
	                if( cfp != null && this.paramEventHandler != null )
	                {
	                    // Detaching both handlers stops a hidden panel from triggering redraws for
	                    // a figure that is no longer selected.
	                    cfp.ParamChanged -= this.paramEventHandler;
	                    cfp.RadioChanged -= this.radioEventHandler;
	                }
				}
                // The new panel is shown first, then AcquireParameters loads its values.
                this.ctrlPanel.Controls.Add(newPanel);
                panel.AcquireParameters();
				// ガイド図設定
				if( this.activeMenuItem.cmdGuide == null ){
					// Guide images are created once per record and cached in cmdGuide for later
					// selections.
					this.activeMenuItem.cmdGuide = Application.CreateFigure3DImage(this.activeMenuItem.cmdID);
				}
				pictureBoxGuide.Image = this.activeMenuItem.cmdGuide;
				// Applied after the cached image, so OctagonPrism's variant image replaces the
				// cached one when needed.
				ChangeGuideImage();
				if( pictureBoxGuide.Image != null ){
					// An image that fits in the box is shown at natural size and centred; a larger
					// one is zoomed. The paint and click code use the same rule to place markers.
					if( pictureBoxGuide.Width >= pictureBoxGuide.Image.Width && pictureBoxGuide.Height >= pictureBoxGuide.Image.Height ){
						pictureBoxGuide.SizeMode = PictureBoxSizeMode.CenterImage;
					} else {
						pictureBoxGuide.SizeMode = PictureBoxSizeMode.Zoom;
					}
				}

				bool enable;

                // ペインが設定されている場合
                ICommandFigurePanel pnl = panel as ICommandFigurePanel;
                if( pnl != null )
                {
                    // Subscribing here, paired with the removal above, keeps exactly one
                    // subscription on the active panel.
                    pnl.ParamChanged += this.paramEventHandler;
					pnl.RadioChanged += this.radioEventHandler;
					// The same previewEnables lookup as in the event handlers decides whether the
					// preview page and clickable markers appear.
					enable = this.activeMenuItem.previewEnables[pnl.ProcessType];

                }
				else
				{
					enable = this.activeMenuItem.previewEnables[0];
				}

				if ( enable )
				{
					textBox1.Text = "画面上にある水色の四角点は図形の配置基準点です。画面上の円点をクリックする事で配置基準点を変更できます。";
					// The Count check stops a second insert when consecutive figures both enable
					// the preview.
					if ( tabControlPreview.TabPages.Count < 2 )
						tabControlPreview.TabPages.Insert( 0, previewPages[0] );
				}
				else
				{
					textBox1.Text = "画面上にある水色の四角点は図形の配置基準点です。";
					if ( tabControlPreview.TabPages.Count >= 2 )
						tabControlPreview.TabPages.Remove( previewPages[0] );
				}

                // Both previews are refreshed for the new figure. DrawPreviewImage returns at once
                // when the figure disables previews.
                DrawPreviewImage(true, true);
				pictureBoxGuide.Invalidate();
			}

			GC.KeepAlive(this);
		}
		#endregion

		#region 「表示モード」に対処するイベント・ハンドラ
		/// <summary>
		/// 「表示モード」に対処するイベント・ハンドラ
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータ</param>
		private void ComboBoxView_SelectedIndexChanged(object sender, EventArgs e)
		{
			// A new direction only changes the bottom view, but both images are redrawn.
			DrawPreviewImage( true, true );
		}
		#endregion

		#region 「プレビューサイズ変更」に対処するイベント・ハンドラ
		/// <summary>
		/// 「プレビューサイズ変更」に対処するイベント・ハンドラ
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータ</param>
		private void PictureBoxImg1_SizeChanged(object sender, EventArgs e)
		{
			// Redraws only the top image, at the new size, since only that box changed.
			DrawPreviewImage( true, false );
		}
		#endregion

		#region 「下側プレビューサイズ変更」に対処するイベント・ハンドラ
		/// <summary>
		/// 「プレビューサイズ変更」に対処するイベント・ハンドラ
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータ</param>
		private void PictureBoxImg2_SizeChanged(object sender, EventArgs e)
		{
			// Redraws only the bottom image, at the new size, since only that box changed.
			DrawPreviewImage( false, true );
		}
		#endregion

		#region 「プレビューの隠線有無」に対処するイベント・ハンドラ
		/// <summary>
		/// 「プレビューの隠線有無」に対処するイベント・ハンドラ
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータ</param>
		private void CheckBoxHidden_CheckedChanged(object sender, EventArgs e)
		{
			// The checkbox feeds PreviewHidden, which both preview bitmaps use.
			DrawPreviewImage( true, true );
		}
		#endregion

		#region 「ガイド画像用ボックスのマウスイベント」に対処するイベント・ハンドラ
		/// <summary>
		/// 「ガイド画像用ボックスのマウスイベント」に対処するイベント・ハンドラ
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータ</param>
		private void PictureBoxGuide_MouseDown(object sender, MouseEventArgs e)
		{
			// Clicking a guide marker picks that base position on the active figure panel, but
			// only when previews are enabled for its ProcessType.
			MenuItemInfo menuItem = this.activeMenuItem;
			if ( menuItem != null )
			{
				ICommandFigurePanel pnl = menuItem.CmdPanel as ICommandFigurePanel;
				bool prcEnable;
				if ( pnl != null )
					prcEnable = menuItem.previewEnables[pnl.ProcessType];
				else
					prcEnable = menuItem.previewEnables[0];

				// Disabled figures and missing guide images ignore clicks, matching the single
				// fixed marker drawn in that case.
				if ( prcEnable && pictureBoxGuide.Image != null)
				{
					// Scale 1.0 is kept on an axis where the box is wider or taller than the
					// image. This mirrors CenterImage mode, where the image is shown at natural
					// size.
					double scaleW = 1.0;
					double scaleH = 1.0;

					Size cs = pictureBoxGuide.ClientSize;
					Size s = pictureBoxGuide.Image.Size;

					// The control's outer Width is compared, but the scale uses the client size,
					// which leaves out the border.
					if ( pictureBoxGuide.Width <= pictureBoxGuide.Image.Width )
					{
						scaleW = (double)cs.Width / (double)s.Width;
					}
					if ( pictureBoxGuide.Height <= pictureBoxGuide.Image.Height )
					{
						scaleH = (double)cs.Height / (double)s.Height;
					}

					// 出力サイズを計算
					if ( scaleW > scaleH )
					{
						scaleW = scaleH;
					}
					else
					{
						scaleH = scaleW;
					}

					// Both factors now hold the smaller value, keeping the aspect ratio as Zoom
					// does. Example: a 300×400 image in a 200×500 client area (outer size 202×502)
					// gives scaleW 0.667 and scaleH 1.0, so both become 0.667 and the image is
					// drawn at 200×266.
					s.Width = (int)(s.Width * scaleW);
					s.Height = (int)(s.Height * scaleH);

					// The leftover space is split evenly to centre the image. In the example above
					// x is 0 and y is (500−266)/2 = 117.
					int x = (cs.Width - s.Width) / 2;
					int y = (cs.Height - s.Height) / 2;

					// Guide entries are indexed in the same order as basePointNames, so the index
					// of the clicked entry is the base position given to the panel.
					GuidePointInfo[] points = menuItem.guidePointTable;
					if ( points != null )
					{
						int count = points.Length;
						for ( int i = 0; i < count; i++ )
						{
							int x0 = (int)(menuItem.guidePointTable[i].point_t.X * scaleW);
							int y0 = (int)(menuItem.guidePointTable[i].point_t.Y * scaleH);
							int x1 = (int)(menuItem.guidePointTable[i].point_b.X * scaleW);
							int y1 = (int)(menuItem.guidePointTable[i].point_b.Y * scaleH);
							// A 9×9 hit box centred on each scaled point: in the example, point
							// (147,103) scales to (98,68), giving the box (94,64), before DPI
							// conversion and the centring offset.
							Rectangle r0 = new Rectangle( x0 - 4, y0 - 4, 9, 9 );
							Rectangle r1 = new Rectangle( x1 - 4, y1 - 4, 9, 9 );
							// The DPI conversion comes before the offset, so x and y are added in
							// device pixels.
							r0 = DpiHelper.ToDevice(r0);
							r1 = DpiHelper.ToDevice(r1);
							// The offset is added last so the hit box lands where the centred
							// image is drawn.
							r0.Offset( x, y );
							r1.Offset( x, y );

							// Either the top or the bottom marker of an entry selects it. Entries
							// are tested in order, so where markers overlap the lower index wins.
							if ( r0.Contains( e.Location ) || r1.Contains( e.Location ) )
							{
								// ArrBasePosition is set only on figure panels. The repaint below
								// then shows the chosen marker as a filled square.
								if ( pnl != null )
									pnl.ArrBasePosition = i;
								pictureBoxGuide.Invalidate();
								break;
							}

						}
					}
				}
			}


			GC.KeepAlive(this);
		}
		#endregion

		#region 「ガイド画像を描画する処理」に対処するイベント・ハンドラ
		/// <summary>
		/// 「ガイド画像を描画する処理」に対処するイベント・ハンドラ
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータ</param>
		private void PictureBoxGuide_Paint(object sender, PaintEventArgs e)
		{
			MenuItemInfo menuItem = this.activeMenuItem;
			if ( menuItem != null )
			{
				ICommandFigurePanel pnl = menuItem.CmdPanel as ICommandFigurePanel;
				bool prvEnable;
				if ( pnl != null )
					prvEnable = menuItem.previewEnables[pnl.ProcessType];
				else
					prvEnable = menuItem.previewEnables[0];

				// The markers are drawn over the guide image with the same scale and centring as
				// the click handler, so they line up with the hit boxes there.
				if ( pictureBoxGuide.Image != null )
				{
					double scaleW = 1.0;
					double scaleH = 1.0;

					Size cs = pictureBoxGuide.ClientSize;
					Size s = pictureBoxGuide.Image.Size;

					// Same Width test and client-size scaling as in PictureBoxGuide_MouseDown.
					if ( pictureBoxGuide.Width <= pictureBoxGuide.Image.Width )
					{
						scaleW = (double)cs.Width / (double)s.Width;
					}
					if ( pictureBoxGuide.Height <= pictureBoxGuide.Image.Height )
					{
						scaleH = (double)cs.Height / (double)s.Height;
					}

					// 出力サイズを計算
					if ( scaleW > scaleH )
					{
						scaleW = scaleH;
					}
					else
					{
						scaleH = scaleW;
					}

					s.Width = (int)(s.Width * scaleW);
					s.Height = (int)(s.Height * scaleH);

					int x = (cs.Width - s.Width) / 2;
					int y = (cs.Height - s.Height) / 2;

					if ( activeMenuItem.guidePointTable != null )
					{
						// The pen width goes through DpiHelper.ToDevice, and the pen is disposed
						// at the end of the block.
						Pen pen = new Pen( Color.Black, DpiHelper.ToDevice(1) );
						// Enabled figures show every guide point, with the selected one filled;
						// disabled figures show entry 0 only, as a fixed square.
						if ( prvEnable )
						{
							// tp and bp hold the scaled points of the selected entry once it is
							// drawn. Later entries at the same spot are not outlined again over
							// the filled square.
							Point tp = new Point(0,0);
							Point bp = new Point(0,0);


							int count = activeMenuItem.guidePointTable.Length;
							for ( int i = 0; i < count; i++ )
							{
								int x0 = (int)(activeMenuItem.guidePointTable[i].point_t.X * scaleW);
								int y0 = (int)(activeMenuItem.guidePointTable[i].point_t.Y * scaleH);
								int x1 = (int)(activeMenuItem.guidePointTable[i].point_b.X * scaleW);
								int y1 = (int)(activeMenuItem.guidePointTable[i].point_b.Y * scaleH);
								// Each entry at the selected base position is drawn as a filled
								// sky-blue square.
								if ( pnl.ArrBasePosition == i )
								{
									Rectangle rect0 = new Rectangle( x0 - 4, y0 - 4, 9, 9 );
									Rectangle rect1 = new Rectangle( x1 - 4, y1 - 4, 9, 9 );
									rect0 = DpiHelper.ToDevice(rect0);
									rect1 = DpiHelper.ToDevice(rect1);
									rect0.Offset( x, y );
									rect1.Offset( x, y );
									e.Graphics.FillRectangle( Brushes.LightSkyBlue, rect0 );
									e.Graphics.DrawRectangle( pen, rect0 );
									tp.X = x0; tp.Y = y0;
									e.Graphics.FillRectangle( Brushes.LightSkyBlue, rect1 );
									e.Graphics.DrawRectangle( pen, rect1 );
									bp.X = x1; bp.Y = y1;
								}
								else
								{
									// Other entries are drawn as 7×7 outlined circles, smaller
									// than the 9×9 selected squares.
									Rectangle rect0 = new Rectangle( x0 - 3, y0 - 3, 7, 7 );
									Rectangle rect1 = new Rectangle( x1 - 3, y1 - 3, 7, 7 );
									rect0 = DpiHelper.ToDevice(rect0);
									rect1 = DpiHelper.ToDevice(rect1);
									rect0.Offset( x, y );
									rect1.Offset( x, y );
									// Circles are skipped where they match the selected point. For
									// Cube with position 0 selected, entries 1 and 2 share the top
									// point (147,103), so no circles are drawn over that square;
									// entries before the selected one compare against (0,0).
									if ( tp.X != x0 || tp.Y != y0 )
										e.Graphics.DrawEllipse( pen, rect0 );
									if ( bp.X != x1 || bp.Y != y1 )
										e.Graphics.DrawEllipse( pen, rect1 );
								}
							}
						}
						else
						{
							// With previews disabled, entry 0 is always shown as the placement
							// point, whatever the panel's ArrBasePosition.
							int x0 = (int)(activeMenuItem.guidePointTable[0].point_t.X * scaleW);
							int y0 = (int)(activeMenuItem.guidePointTable[0].point_t.Y * scaleH);
							int x1 = (int)(activeMenuItem.guidePointTable[0].point_b.X * scaleW);
							int y1 = (int)(activeMenuItem.guidePointTable[0].point_b.Y * scaleH);
							Rectangle r0 = new Rectangle( x0 - 4, y0 - 4, 9, 9 );
							Rectangle r1 = new Rectangle( x1 - 4, y1 - 4, 9, 9 );
							r0 = DpiHelper.ToDevice(r0);
							r1 = DpiHelper.ToDevice(r1);
							r0.Offset( x, y );
							r1.Offset( x, y );
							e.Graphics.FillRectangle( Brushes.LightSkyBlue, r0 );
							e.Graphics.DrawRectangle( pen, r0 );
							e.Graphics.FillRectangle( Brushes.LightSkyBlue, r1 );
							e.Graphics.DrawRectangle( pen, r1 );
						}
						// The pen is released once all markers are drawn.
						if ( pen != null)
							pen.Dispose();
					}
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

        // 回転ボタンのイベント処理(状態)

        #region 上へ回転ボタンを押したときの処理
        /// <summary>
        /// 上へ回転ボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonAxisT_ButtonClick(object sender, EventArgs e)
        {
            // Select(true, true) is the Control overload with directed and forward arguments,
            // called before the rotation is applied.
            this.Select( true, true );

            // The step is whatever the pitch box holds, one of the presets or a typed value.
            double deg = comboBoxWithHeadlinePith.ValueDouble;
            Matrix m = this.RotateMatrix;
            // The new rotation is multiplied on the left of the stored matrix, so each press adds
            // to the earlier rotations. Up and down differ only in the sign of the angle.
            Matrix m_rot = Matrix.RotationX( - deg ) * m;
            this.RotateMatrix = m_rot;

            DrawPreviewImage(true, true);
        }
        #endregion

        #region 下へ回転ボタンを押したときの処理
        /// <summary>
        /// 下へ回転ボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonAxisB_ButtonClick(object sender, EventArgs e)
        {
            this.Select( true, true );
            double deg = comboBoxWithHeadlinePith.ValueDouble;
            Matrix m = this.RotateMatrix;
            // Opposite sign to ButtonAxisT, so one press of each returns to the previous
            // orientation.
            Matrix m_rot = Matrix.RotationX( deg ) * m;
            this.RotateMatrix = m_rot;
            DrawPreviewImage(true, true);
        }
        #endregion

        #region 左へ回転ボタンを押したときの処理
        /// <summary>
        /// 左へ回転ボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonAxisL_ButtonClick(object sender, EventArgs e)
        {
            this.Select(true,true);

			double deg = comboBoxWithHeadlinePith.ValueDouble;
            Matrix m = this.RotateMatrix;
            // The Y-axis pair works like the X-axis pair, with left taking the negative angle.
            Matrix m_rot = Matrix.RotationY( - deg ) * m;
            this.RotateMatrix = m_rot;

			DrawPreviewImage(true, true);
        }
        #endregion

        #region 右へ回転ボタンを押したときの処理
        /// <summary>
        /// 右へ回転ボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonAxisR_ButtonClick(object sender, EventArgs e)
        {
            this.Select(true,true);
            double deg = comboBoxWithHeadlinePith.ValueDouble;
            Matrix m = this.RotateMatrix;
            // Positive Y rotation, the inverse of ButtonAxisL for the same step.
            Matrix m_rot = Matrix.RotationY( deg ) * m;
            this.RotateMatrix = m_rot;
			DrawPreviewImage(true, true);
        }
        #endregion


        #region 左回転ボタンを押したときの処理
        /// <summary>
        /// 左回転ボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonRotateL_ButtonClick(object sender, EventArgs e)
        {
			this.Select( true, true );
            double deg = comboBoxWithHeadlinePith.ValueDouble;
            Matrix m = this.RotateMatrix;
            // Both the RotateL and RotateL1 buttons land here, rotating about Z by the negative
            // step.
            Matrix m_rot = Matrix.RotationZ( - deg ) * m;
            this.RotateMatrix = m_rot;

           
			DrawPreviewImage(true, true);
        }
        #endregion

        #region 右回転ボタンを押したときの処理
        /// <summary>
        /// 右回転ボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonRotateR_ButtonClick(object sender, EventArgs e)
        {
			this.Select( true, true );
            double deg = comboBoxWithHeadlinePith.ValueDouble;
            Matrix m = this.RotateMatrix;
            // Both the RotateR and RotateR1 buttons land here, rotating about Z by the positive
            // step.
            Matrix m_rot = Matrix.RotationZ( deg ) * m;
            this.RotateMatrix = m_rot;
			DrawPreviewImage(true, true);
        }
        #endregion

        #region 回転リセットボタンを押したときの処理
        /// <summary>
        /// 回転リセットボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonRotateReset_ButtonClick(object sender, EventArgs e)
        {
			this.Select( true, true );
            // Only the selected figure's matrix goes back to identity; other figures keep their
            // rotations.
            Matrix zt = Matrix.Identity;
			this.RotateMatrix = zt;
			DrawPreviewImage(true, true);
        }
        #endregion


		/// <summary>
		/// Closes with Retry instead of OK or Cancel. OnFormClosing skips validation for this
		/// result, and OnFormClosed still saves the panel's values.
		/// </summary>
		private void ButtonMeasur_ButtonClick(object sender, EventArgs e)
		{
			// The caller sees Retry as the dialog result.
			this.DialogResult = DialogResult.Retry;
			this.Close();
		}
		// [フィールド等の片付け]

		#region リソースを解放
		/// <summary>
		/// リソースを解放
		/// </summary>
		/// <param name="disposing"></param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions] 
		protected override void Dispose( bool disposing )
		{
			// When disposing, np() disposes the designer components, and the finally block runs
			// base.Dispose(true) even though the try returns first.
			if( disposing )
			{

				try
				{
					// The return skips the base.Dispose(disposing) call below, so the base class
					// is disposed only once, from the finally block.
					this.np();
					return;

				}
				finally
				{
					// 破損したFormはすぐに開放します。
					base.Dispose( true );
				}

			}
			// Reached only when disposing is false.
			base.Dispose( disposing );
		}
		#endregion


		/// <summary>
		/// 必要なデザイナ変数。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The main tab control: its SelectedIndex selects both the list in listItems and the entry
		/// in ListSelectedIndexes.
		/// </summary>
		private System.Windows.Forms.TabControl tabControlMain;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private ValleLia.Forms.Controls.SplitContainer splitContainer1;
		/// <summary>
		/// The figure icon list. It is rebuilt on every tab change, and its indices match the
		/// current tab's MenuItemInfo list.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButtonListBox listBoxFigures;
		private ValleLia.Forms.Controls.SplitContainer splitContainer1_2;
		/// <summary>
		/// It holds at most two pages taken from previewPages: the optional preview page first and
		/// the guide page last.
		/// </summary>
		private System.Windows.Forms.TabControl tabControlPreview;
		private System.Windows.Forms.TabPage tabPagePreview;
		private System.Windows.Forms.TabPage tabPageParameter;
		/// <summary>
		/// Shows the guide image and takes clicks on its base-point markers.
		/// </summary>
		private System.Windows.Forms.PictureBox pictureBoxGuide;
		private ValleLia.Forms.Controls.SplitContainer splitContainer2;
		/// <summary>
		/// Wired to the same click handler as buttonRotateR.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton buttonRotateR1;
		private ValleLia.Forms.Controls.FlatButton buttonRotateR;
		/// <summary>
		/// Wired to the same click handler as buttonRotateL.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton buttonRotateL1;
		private ValleLia.Forms.Controls.FlatButton buttonRotateL;
		private ValleLia.Forms.Controls.FlatButton buttonAxisB;
		private ValleLia.Forms.Controls.FlatButton buttonAxisT;
		private ValleLia.Forms.Controls.FlatButton buttonAxisR;
		private ValleLia.Forms.Controls.FlatButton buttonAxisL;
		private ValleLia.Forms.Controls.FlatButton buttonRotateReset;
		private System.Windows.Forms.CheckBox checkBoxHidden;
		private System.Windows.Forms.PictureBox pictureBoxImg1;
		/// <summary>
		/// The rotation step box, read as a double value by every rotation button.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlinePith;
		/// <summary>
		/// The read-only direction list. Its index selects an entry of the "View" value list for
		/// the bottom preview.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox comboBoxView;
		private System.Windows.Forms.PictureBox pictureBoxImg2;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.TextBox textBox1;
		private ValleLia.Forms.Controls.FlatButton buttonMeasur;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// Hosts the active figure's parameter panel, filled with Dock.Fill. It holds one panel at
		/// a time.
		/// </summary>
		private System.Windows.Forms.Panel ctrlPanel;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Panel panel3;
		/// <summary>
		/// The fifth main tab, removed in the constructor when the data file is absent and the
		/// application is not in debug mode.
		/// </summary>
		private System.Windows.Forms.TabPage tabPage5;

		/// <summary>
		/// Called only from Dispose(true). It disposes the designer component container when one
		/// exists.
		/// </summary>
		private void np()
		{
			// components is never set in the code here, so this branch runs only if it has been
			// set elsewhere.
			if(components != null)
			{
				components.Dispose();
		
			}

			GC.KeepAlive(this);
		}	

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Figure3DCreateDialog));
			this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
			this.listBoxFigures = new ValleLia.Forms.Controls.FlatButtonListBox();
			this.splitContainer1_2 = new ValleLia.Forms.Controls.SplitContainer();
			this.ctrlPanel = new System.Windows.Forms.Panel();
			this.tabControlPreview = new System.Windows.Forms.TabControl();
			this.tabPagePreview = new System.Windows.Forms.TabPage();
			this.splitContainer2 = new ValleLia.Forms.Controls.SplitContainer();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.buttonRotateR1 = new ValleLia.Forms.Controls.FlatButton();
			this.comboBoxWithHeadlinePith = new ValleLia.Forms.Controls.ValueBox();
			this.buttonRotateL1 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAxisL = new ValleLia.Forms.Controls.FlatButton();
			this.buttonRotateL = new ValleLia.Forms.Controls.FlatButton();
			this.pictureBoxImg1 = new System.Windows.Forms.PictureBox();
			this.buttonRotateR = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAxisR = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAxisB = new ValleLia.Forms.Controls.FlatButton();
			this.buttonRotateReset = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAxisT = new ValleLia.Forms.Controls.FlatButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.comboBoxView = new ValleLia.Forms.Controls.ValueBox();
			this.pictureBoxImg2 = new System.Windows.Forms.PictureBox();
			this.checkBoxHidden = new System.Windows.Forms.CheckBox();
			this.tabPageParameter = new System.Windows.Forms.TabPage();
			this.pictureBoxGuide = new System.Windows.Forms.PictureBox();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.tabControlMain = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonMeasur = new ValleLia.Forms.Controls.FlatButton();
			this.tabPage5 = new System.Windows.Forms.TabPage();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1_2)).BeginInit();
			this.splitContainer1_2.Panel1.SuspendLayout();
			this.splitContainer1_2.Panel2.SuspendLayout();
			this.splitContainer1_2.SuspendLayout();
			this.tabControlPreview.SuspendLayout();
			this.tabPagePreview.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxImg1)).BeginInit();
			this.panel1.SuspendLayout();
			this.panel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxImg2)).BeginInit();
			this.tabPageParameter.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxGuide)).BeginInit();
			this.tabControlMain.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.listBoxFigures);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.splitContainer1_2);
			// 
			// listBoxFigures
			// 
			resources.ApplyResources(this.listBoxFigures, "listBoxFigures");
			this.listBoxFigures.Name = "listBoxFigures";
			this.listBoxFigures.SelectedIndexChanged += new System.EventHandler(this.ListBoxFigures_SelectedIndexChanged);
			// 
			// splitContainer1_2
			// 
			resources.ApplyResources(this.splitContainer1_2, "splitContainer1_2");
			this.splitContainer1_2.Name = "splitContainer1_2";
			// 
			// splitContainer1_2.Panel1
			// 
			this.splitContainer1_2.Panel1.Controls.Add(this.ctrlPanel);
			// 
			// splitContainer1_2.Panel2
			// 
			this.splitContainer1_2.Panel2.Controls.Add(this.tabControlPreview);
			// 
			// ctrlPanel
			// 
			this.ctrlPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.ctrlPanel, "ctrlPanel");
			this.ctrlPanel.Name = "ctrlPanel";
			// 
			// tabControlPreview
			// 
			this.tabControlPreview.Controls.Add(this.tabPagePreview);
			this.tabControlPreview.Controls.Add(this.tabPageParameter);
			resources.ApplyResources(this.tabControlPreview, "tabControlPreview");
			this.tabControlPreview.Name = "tabControlPreview";
			this.tabControlPreview.SelectedIndex = 0;
			// 
			// tabPagePreview
			// 
			this.tabPagePreview.Controls.Add(this.splitContainer2);
			this.tabPagePreview.Controls.Add(this.checkBoxHidden);
			resources.ApplyResources(this.tabPagePreview, "tabPagePreview");
			this.tabPagePreview.Name = "tabPagePreview";
			this.tabPagePreview.UseVisualStyleBackColor = true;
			// 
			// splitContainer2
			// 
			resources.ApplyResources(this.splitContainer2, "splitContainer2");
			this.splitContainer2.Name = "splitContainer2";
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.panel2);
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.Controls.Add(this.panel1);
			// 
			// panel2
			// 
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.panel4);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.buttonRotateR1);
			this.panel4.Controls.Add(this.comboBoxWithHeadlinePith);
			this.panel4.Controls.Add(this.buttonRotateL1);
			this.panel4.Controls.Add(this.buttonAxisL);
			this.panel4.Controls.Add(this.buttonRotateL);
			this.panel4.Controls.Add(this.pictureBoxImg1);
			this.panel4.Controls.Add(this.buttonRotateR);
			this.panel4.Controls.Add(this.buttonAxisR);
			this.panel4.Controls.Add(this.buttonAxisB);
			this.panel4.Controls.Add(this.buttonRotateReset);
			this.panel4.Controls.Add(this.buttonAxisT);
			resources.ApplyResources(this.panel4, "panel4");
			this.panel4.Name = "panel4";
			// 
			// buttonRotateR1
			// 
			this.buttonRotateR1.FlatStyle = false;
			resources.ApplyResources(this.buttonRotateR1, "buttonRotateR1");
			this.buttonRotateR1.Name = "buttonRotateR1";
			this.buttonRotateR1.ShowImage = true;
			this.buttonRotateR1.ShowText = false;
			this.buttonRotateR1.ButtonClick += new System.EventHandler(this.ButtonRotateR_ButtonClick);
			// 
			// comboBoxWithHeadlinePith
			// 
			resources.ApplyResources(this.comboBoxWithHeadlinePith, "comboBoxWithHeadlinePith");
			this.comboBoxWithHeadlinePith.Name = "comboBoxWithHeadlinePith";
			this.comboBoxWithHeadlinePith.Style = ValleLia.Forms.Controls.ValueBoxStyle.ReadWrite;
			this.comboBoxWithHeadlinePith.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// buttonRotateL1
			// 
			resources.ApplyResources(this.buttonRotateL1, "buttonRotateL1");
			this.buttonRotateL1.FlatStyle = false;
			this.buttonRotateL1.Name = "buttonRotateL1";
			this.buttonRotateL1.ShowImage = true;
			this.buttonRotateL1.ShowText = false;
			this.buttonRotateL1.ButtonClick += new System.EventHandler(this.ButtonRotateL_ButtonClick);
			// 
			// buttonAxisL
			// 
			resources.ApplyResources(this.buttonAxisL, "buttonAxisL");
			this.buttonAxisL.FlatStyle = false;
			this.buttonAxisL.Name = "buttonAxisL";
			this.buttonAxisL.ShowImage = true;
			this.buttonAxisL.ShowText = false;
			this.buttonAxisL.ButtonClick += new System.EventHandler(this.ButtonAxisL_ButtonClick);
			// 
			// buttonRotateL
			// 
			resources.ApplyResources(this.buttonRotateL, "buttonRotateL");
			this.buttonRotateL.FlatStyle = false;
			this.buttonRotateL.Name = "buttonRotateL";
			this.buttonRotateL.ShowImage = true;
			this.buttonRotateL.ShowText = false;
			this.buttonRotateL.ButtonClick += new System.EventHandler(this.ButtonRotateL_ButtonClick);
			// 
			// pictureBoxImg1
			// 
			resources.ApplyResources(this.pictureBoxImg1, "pictureBoxImg1");
			this.pictureBoxImg1.BackColor = System.Drawing.Color.White;
			this.pictureBoxImg1.Name = "pictureBoxImg1";
			this.pictureBoxImg1.TabStop = false;
			this.pictureBoxImg1.SizeChanged += new System.EventHandler(this.PictureBoxImg1_SizeChanged);
			// 
			// buttonRotateR
			// 
			resources.ApplyResources(this.buttonRotateR, "buttonRotateR");
			this.buttonRotateR.FlatStyle = false;
			this.buttonRotateR.Name = "buttonRotateR";
			this.buttonRotateR.ShowImage = true;
			this.buttonRotateR.ShowText = false;
			this.buttonRotateR.ButtonClick += new System.EventHandler(this.ButtonRotateR_ButtonClick);
			// 
			// buttonAxisR
			// 
			resources.ApplyResources(this.buttonAxisR, "buttonAxisR");
			this.buttonAxisR.FlatStyle = false;
			this.buttonAxisR.Name = "buttonAxisR";
			this.buttonAxisR.ShowImage = true;
			this.buttonAxisR.ShowText = false;
			this.buttonAxisR.ButtonClick += new System.EventHandler(this.ButtonAxisR_ButtonClick);
			// 
			// buttonAxisB
			// 
			resources.ApplyResources(this.buttonAxisB, "buttonAxisB");
			this.buttonAxisB.FlatStyle = false;
			this.buttonAxisB.Name = "buttonAxisB";
			this.buttonAxisB.ShowImage = true;
			this.buttonAxisB.ShowText = false;
			this.buttonAxisB.ButtonClick += new System.EventHandler(this.ButtonAxisB_ButtonClick);
			// 
			// buttonRotateReset
			// 
			resources.ApplyResources(this.buttonRotateReset, "buttonRotateReset");
			this.buttonRotateReset.FlatStyle = false;
			this.buttonRotateReset.Name = "buttonRotateReset";
			this.buttonRotateReset.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
			this.buttonRotateReset.ButtonClick += new System.EventHandler(this.ButtonRotateReset_ButtonClick);
			// 
			// buttonAxisT
			// 
			resources.ApplyResources(this.buttonAxisT, "buttonAxisT");
			this.buttonAxisT.FlatStyle = false;
			this.buttonAxisT.Name = "buttonAxisT";
			this.buttonAxisT.ShowImage = true;
			this.buttonAxisT.ShowText = false;
			this.buttonAxisT.ButtonClick += new System.EventHandler(this.ButtonAxisT_ButtonClick);
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.panel3);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.comboBoxView);
			this.panel3.Controls.Add(this.pictureBoxImg2);
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Name = "panel3";
			// 
			// comboBoxView
			// 
			resources.ApplyResources(this.comboBoxView, "comboBoxView");
			this.comboBoxView.Name = "comboBoxView";
			this.comboBoxView.Style = ValleLia.Forms.Controls.ValueBoxStyle.ReadOnly;
			this.comboBoxView.SelectedIndexChanged += new System.EventHandler(this.ComboBoxView_SelectedIndexChanged);
			// 
			// pictureBoxImg2
			// 
			resources.ApplyResources(this.pictureBoxImg2, "pictureBoxImg2");
			this.pictureBoxImg2.BackColor = System.Drawing.Color.White;
			this.pictureBoxImg2.Name = "pictureBoxImg2";
			this.pictureBoxImg2.TabStop = false;
			this.pictureBoxImg2.SizeChanged += new System.EventHandler(this.PictureBoxImg2_SizeChanged);
			// 
			// checkBoxHidden
			// 
			this.checkBoxHidden.Checked = true;
			this.checkBoxHidden.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxHidden, "checkBoxHidden");
			this.checkBoxHidden.Name = "checkBoxHidden";
			this.checkBoxHidden.UseVisualStyleBackColor = true;
			this.checkBoxHidden.CheckedChanged += new System.EventHandler(this.CheckBoxHidden_CheckedChanged);
			// 
			// tabPageParameter
			// 
			this.tabPageParameter.Controls.Add(this.pictureBoxGuide);
			this.tabPageParameter.Controls.Add(this.textBox1);
			resources.ApplyResources(this.tabPageParameter, "tabPageParameter");
			this.tabPageParameter.Name = "tabPageParameter";
			this.tabPageParameter.UseVisualStyleBackColor = true;
			// 
			// pictureBoxGuide
			// 
			resources.ApplyResources(this.pictureBoxGuide, "pictureBoxGuide");
			this.pictureBoxGuide.BackColor = System.Drawing.Color.White;
			this.pictureBoxGuide.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBoxGuide.Name = "pictureBoxGuide";
			this.pictureBoxGuide.TabStop = false;
			this.pictureBoxGuide.Paint += new System.Windows.Forms.PaintEventHandler(this.PictureBoxGuide_Paint);
			this.pictureBoxGuide.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PictureBoxGuide_MouseDown);
			// 
			// textBox1
			// 
			resources.ApplyResources(this.textBox1, "textBox1");
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.TabStop = false;
			// 
			// tabControlMain
			// 
			resources.ApplyResources(this.tabControlMain, "tabControlMain");
			this.tabControlMain.Controls.Add(this.tabPage1);
			this.tabControlMain.Controls.Add(this.tabPage2);
			this.tabControlMain.Controls.Add(this.tabPage3);
			this.tabControlMain.Controls.Add(this.tabPage4);
			this.tabControlMain.Controls.Add(this.tabPage5);
			this.tabControlMain.Name = "tabControlMain";
			this.tabControlMain.SelectedIndex = 0;
			this.tabControlMain.SelectedIndexChanged += new System.EventHandler(this.TabControlMain_SelectedIndexChanged);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.splitContainer1);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// tabPage2
			// 
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// tabPage3
			// 
			resources.ApplyResources(this.tabPage3, "tabPage3");
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// tabPage4
			// 
			resources.ApplyResources(this.tabPage4, "tabPage4");
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonMeasur
			// 
			resources.ApplyResources(this.buttonMeasur, "buttonMeasur");
			this.buttonMeasur.ButtonImageKey = "Cmd.Drawing.Measure";
			this.buttonMeasur.FlatStyle = false;
			this.buttonMeasur.Name = "buttonMeasur";
			this.buttonMeasur.ShowImage = true;
			this.buttonMeasur.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
			this.buttonMeasur.ButtonClick += new System.EventHandler(this.ButtonMeasur_ButtonClick);
			// 
			// tabPage5
			// 
			resources.ApplyResources(this.tabPage5, "tabPage5");
			this.tabPage5.Name = "tabPage5";
			this.tabPage5.UseVisualStyleBackColor = true;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonMeasur);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.tabControlMain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Figure3DCreateDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer1_2.Panel1.ResumeLayout(false);
			this.splitContainer1_2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1_2)).EndInit();
			this.splitContainer1_2.ResumeLayout(false);
			this.tabControlPreview.ResumeLayout(false);
			this.tabPagePreview.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
			this.splitContainer2.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxImg1)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxImg2)).EndInit();
			this.tabPageParameter.ResumeLayout(false);
			this.tabPageParameter.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxGuide)).EndInit();
			this.tabControlMain.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// 図形メニュー項目の情報
		/// </summary>
		public class MenuItemInfo
		{
			/// <summary>
			/// The key used to match figures in CommandID, the indexer and the paint and click
			/// handlers, and the suffix for the icon and guide image names.
			/// </summary>
			public string cmdID;
			/// <summary>
			/// The list-box caption, which can contain a line break.
			/// </summary>
			public string cmdTitle;
			/// <summary>
			/// Looked up once in the constructor from LargeImages.
			/// </summary>
			public Image cmdImage;
			/// <summary>
			/// Null until the figure is first selected. Then it caches the image from
			/// CreateFigure3DImage.
			/// </summary>
			public Image cmdGuide;
			/// <summary>
			/// The figure's own accumulated rotation, starting at identity and changed through the
			/// dialog's RotateMatrix property.
			/// </summary>
			public Matrix rotateMatrix;
			/// <summary>
			/// Indexed by the panel's ProcessType. Each true slot enables the preview page and
			/// clickable markers for that type.
			/// </summary>
			public bool[] previewEnables;
			/// <summary>
			/// Pixel positions in the guide image before scaling. The array index is the base
			/// position given to the panel.
			/// </summary>
			public GuidePointInfo[] guidePointTable;
			/// <summary>
			/// Returned by GetBasePointNames. It is null for the debug-only entries.
			/// </summary>
			public string[] basePointNames;

			// 遅延生成するコマンドパネル
			private ICommandChildPanel cmdPanel;
			/// <summary>
			/// A simple type name, joined to the assembly name when the panel is created.
			/// </summary>
			private string cmdPanelClassName;
			/// <summary>
			/// A non-empty value makes the panel be built with the two-argument constructor, using
			/// this string and cmdPanelCtorArg2.
			/// </summary>
			private string cmdPanelCtorArg1;
			/// <summary>
			/// Used only together with cmdPanelCtorArg1, for example 0 to 6 for the CubeVarious
			/// variants.
			/// </summary>
			private int cmdPanelCtorArg2;

			/// <summary>
			/// メニュー項目の情報を初期化します。
			/// </summary>
			public MenuItemInfo( string cmdID, string cmdTitle, string cmdPanelClassName, string cmdPanelCtorArg1, int cmdPanelCtorArg2, bool[] previewEnables, string[] basePointNames, GuidePointInfo[] guidePointTable )
			{
				// Every figure starts unrotated; ButtonRotateReset returns the selected one to
				// this state.
				this.rotateMatrix = Matrix.Identity;
				this.cmdID = cmdID;
				this.cmdTitle = cmdTitle;
				// The icon key is built from a fixed prefix plus the figure id.
				this.cmdImage = Application.LargeImages["Cmd.General.Figure3DCreate." + cmdID];
				this.cmdGuide = null;
				this.cmdPanelClassName = cmdPanelClassName;
				this.cmdPanelCtorArg1 = cmdPanelCtorArg1;
				this.cmdPanelCtorArg2 = cmdPanelCtorArg2;
				// A null argument becomes {true}, so index 0 is always valid, and such figures are
				// enabled for ProcessType 0.
				if ( previewEnables != null )
				{
					this.previewEnables = previewEnables;
				}
				else
				{
					// A one-element array lets the common slot-0 lookup succeed for figures that
					// pass no flags.
					this.previewEnables = new bool[]{ true };
				}
				this.basePointNames = basePointNames;
				this.guidePointTable = guidePointTable;
			}

			/// <summary>
			/// コマンドパネルの取得プロパティ(初回アクセス時に生成)
			/// </summary>
			public ICommandChildPanel CmdPanel
			{
				get
				{
					// The panel is created on first access and cached, so later selections reuse
					// the same instance and the values it holds.
					if ( cmdPanel == null )
					{
						// The assembly name also serves as the namespace prefix, so panel classes
						// must sit in that namespace inside that assembly.
						string assemblyName = "ValleLia.Commands.General";
						string typeName = assemblyName + "." + cmdPanelClassName;
						try
						{
							object obj = null;
							// The choice of constructor follows cmdPanelCtorArg1 only;
							// cmdPanelCtorArg2 is passed just when that string is non-empty.
							if ( !string.IsNullOrEmpty( cmdPanelCtorArg1 ) )
							{
								object[] args = new object[]{ cmdPanelCtorArg1, cmdPanelCtorArg2 };
								// The type is looked up by name in the ValleLia.Commands.General
								// assembly, so the class name must match a type in that namespace.
								obj = AppDomain.CurrentDomain.CreateInstanceAndUnwrap( assemblyName, typeName, false, System.Reflection.BindingFlags.CreateInstance, null, args, null, null );
							}
							else
							{
								// No string argument means the panel's parameterless constructor
								// is used.
								obj = AppDomain.CurrentDomain.CreateInstanceAndUnwrap( assemblyName, typeName );
							}
							// An object that is not an ICommandChildPanel leaves the field null,
							// so creation is tried again on the next access.
							cmdPanel = obj as ICommandChildPanel;
						}
						catch ( Exception )
						{
							// Any failure in lookup or construction is swallowed and yields null,
							// so callers that take CmdPanel must handle a missing panel.
							cmdPanel = null;
						}
					}
					return cmdPanel;
				}
			}
		}

		/// <summary>
		/// ガイド図上の基準点位置(上側・下側)
		/// </summary>
		public struct GuidePointInfo
		{
			/// <summary>
			/// point_t and point_b are two markers for the same base point. Either one selects the
			/// entry when clicked, and both are drawn with the same style.
			/// </summary>
			public Point point_t;
			public Point point_b;
		}
	}
}
