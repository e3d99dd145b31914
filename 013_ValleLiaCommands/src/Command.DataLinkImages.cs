/*
 * Places pictures and floor/room names into an Excel workbook through SpreadsheetGear for the
 * data-link feature. DataLinkCreateImageInstance chooses an image source by property ID or file
 * extension: a workflow command that writes a temporary PNG (LuminousPlanner figures and DXF/DWG
 * files), an off-screen render of a dummy entity (viewpoint and expression properties), the first
 * page of a PDF, or a plain image load. DataLinkPasteImageShapeToWorkSheet puts the picture onto
 * the sheet, fits and centres it in the merged cell, and records the shape in the shape manager.
 * CollectHorizontalLocationInWorkBook later reads those records to realign the shapes
 * horizontally. Most steps swallow exceptions and report failure as null, false or an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

using SpreadsheetGear;
using SpreadsheetGear.Shapes;

using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Image = System.Drawing.Image;
using Color = System.Drawing.Color;

namespace ValleLia.Commands
{
	public abstract partial class Command
	{
		#region Excelデータリンク機能
		
		/// <summary>
		/// For every sheet, each recorded shape is found by ID among the visible shapes. Its left
		/// and right edges snap to the merged cell's edges when they are within 0.5 mm. Otherwise
		/// its offset from the cell's left edge is stretched by 1.08.
		/// </summary>
		protected void CollectHorizontalLocationInWorkBook( IWorkbook workBook, DataLinkShapeManager shapeManager )
		{
			foreach (IWorksheet sheet in workBook.Worksheets) {
				// The worksheet name is the key into the shape manager, so the records are kept
				// per sheet.
				foreach ( var info in shapeManager[sheet.Name].Values ) {
					IShape shape = null ;
					foreach ( IShape sp in sheet.Shapes) {
						// Hidden shapes are skipped, so a record whose ID matches only a hidden
						// shape leaves shape null and is not adjusted.
						if ( ! sp.Visible ) continue ;
						int shapeID = info.ShapeID ;
						if ( sp.ID == shapeID ) {
							shape = sp ;
							break ;
						}
					}
					if ( shape != null ) {
						DataLinkCellAddress addr = info.Address ;
						int column = addr.Column ;
						int row = addr.Row ;
						// MergeArea spans the whole merged block, so range.Width covers every
						// merged column; for an unmerged cell it is the cell itself.
						var range = sheet.Cells[row,column].MergeArea ;
						
						// 0.5 mm in points: 0.5 × 72 / 25.4 ≈ 1.417 pt, the snapping tolerance.
						const double eps = 0.5 * 72.0 / 25.4 ; // 0.5mm
						double sheetLeft = sheet.WindowInfo.ColumnToPoints(addr.Column) ; 
						double sheetRight = range.Width + sheetLeft ;
						
						bool isNearSheetLeft = ValleLia.Math.Calc.IsNearValue(sheetLeft,shape.Left,eps) ;
						bool isNearSheetRight = ValleLia.Math.Calc.IsNearValue(shape.Left+shape.Width,sheetRight,eps) ;
						
						// Near both edges the shape is made to span the cell exactly. Near the
						// left edge only, it moves there and keeps its width. Near the right edge
						// only, the width changes so the right edge meets sheetRight while Left
						// stays put.
						if ( isNearSheetLeft ) {
							shape.Left = sheetLeft ;
							if ( isNearSheetRight ) {
								shape.Width = range.Width ;
							}
						} else if ( isNearSheetRight ) {
							shape.Width = sheetRight - shape.Left ;
						} else {
							// The two adjustments net to Left = sheetLeft + dleft × 1.08; e.g. a
							// shape 10 pt right of the cell edge ends up 10.8 pt right of it.
							double dleft = shape.Left - sheetLeft ;
							shape.Left -= dleft ;
							shape.Left += dleft * 1.08 ;
						}
					}
				}
			}
			// GC.KeepAlive(this), repeated throughout this file, keeps the command instance
			// reachable until that point.
			GC.KeepAlive(this) ;
		}
		
		/// <summary>
		/// Writes floor and room names into the active sheet at the addresses computed for range.
		/// Every target cell is cleared first, so slots left over after the names run out end up
		/// blank. Addresses are consumed in order, one per room across all floors, and the floor
		/// name appears only beside a floor's first room. Example: floors A (r1, r2) and B (r3)
		/// with two addresses give (A, r1) and ("", r2); B is not written.
		/// </summary>
		private void DataLinkWriteFloorRoomName( IWorkbook workBook,
		                                        DataLinkExcelSetting excelSetting,
		                                        DataLinkFloorRooms floorRooms,
		                                        DataLinkCellRange range )
		{
			string[] nextFloors = floorRooms.GetNextFloors() ;
			Dictionary<string,string[]> nextFloorRooms = floorRooms.GetNextFloorRooms() ;
			
			DataLinkWriteEmptyFloorRoomName(workBook,excelSetting,floorRooms,range) ;
			
			IWorksheet sheet = workBook.ActiveWorksheet ;
			DataLinkFloorRoomCellAddress[] addrs = floorRooms.GetFloorRoomCellAddresses( excelSetting, range ) ;
			int addrIdx = 0 ;
			int addrCount = addrs.Length ;
			foreach (string floor in nextFloors) {
				if ( addrIdx >= addrCount ) break ;
				bool isFirstFloor = true ;
				// Each floor returned by GetNextFloors must be a key of nextFloorRooms, otherwise
				// the dictionary indexer throws.
				string[] rooms = nextFloorRooms[floor] ;
				foreach (var room in rooms) {
					if ( addrIdx >= addrCount ) break ;
					DataLinkFloorRoomCellAddress addr = addrs[addrIdx]; ++addrIdx ;
					// The floor cell is optional per address, but the room cell is always written.
					// Each cell write ignores its own exception, so one bad address does not stop
					// the rest.
					if ( addr.Floor != null ) {
						try {
							DataLinkCellAddress addrOfFloor = addr.Floor ;
							int colOfFloor = addrOfFloor.Column;
							int rowOfFloor = addrOfFloor.Row ;
							sheet.Cells[rowOfFloor,colOfFloor].Value = isFirstFloor ? floor : "" ;
						} catch ( Exception ) {
						}
					}
					try {
						DataLinkCellAddress addrOfRoom = addr.Room ;
						int colOfRoom = addrOfRoom.Column ;
						int rowOfRoom = addrOfRoom.Row ;
						sheet.Cells[rowOfRoom,colOfRoom].Value = room ;
					} catch ( Exception ) {
					}
					isFirstFloor = false ;
				}
			}
			GC.KeepAlive(this) ;
			return ;
		}
		
		/// <summary>
		/// Blanks every floor and room cell for the same setting and range that
		/// DataLinkWriteFloorRoomName will fill, clearing values left from an earlier write.
		/// </summary>
		private void DataLinkWriteEmptyFloorRoomName(
			IWorkbook workBook,
			DataLinkExcelSetting excelSetting,
			DataLinkFloorRooms floorRooms,
			DataLinkCellRange range )
		{
			IWorksheet sheet = workBook.ActiveWorksheet ;
			DataLinkFloorRoomCellAddress[] addrs = floorRooms.GetFloorRoomCellAddresses( excelSetting, range ) ;
			for ( int addrIdx = 0 ; addrIdx < addrs.Length ; ++addrIdx ) {
				DataLinkFloorRoomCellAddress addr = addrs[addrIdx] ;
				if ( addr.Floor != null ) {
					try {
						DataLinkCellAddress addrOfFloor = addr.Floor ;
						int colOfFloor = addrOfFloor.Column;
						int rowOfFloor = addrOfFloor.Row ;
						sheet.Cells[rowOfFloor,colOfFloor].Value = "" ;
					} catch ( Exception ) {
					}
				}
				try {
					DataLinkCellAddress addrOfRoom = addr.Room ;
					int colOfRoom = addrOfRoom.Column ;
					int rowOfRoom = addrOfRoom.Row ;
					sheet.Cells[rowOfRoom,colOfRoom].Value = "" ;
				} catch ( Exception ) {
				}
			}
			GC.KeepAlive(this) ;
		}
		
		/// <summary>
		/// Only IDs with the ImageProperty prefix are handled: they are mapped to the path property
		/// ID, whose PropertyInfo gives the entity parameter to read. Other IDs, or an empty
		/// parameter value, yield an empty string.
		/// </summary>
		protected string GetImagePropertyPicturePath( string propertyID, DbEntity ent )
		{
			string image = "ImageProperty.ImageProperty-" ;
			if ( propertyID.StartsWith(image) ) {
				string imagePath = this.GetImageFullPathPropertyID(propertyID) ;
				PropertyInfo propInfo = Application.PropertyInfos[imagePath] ;
				string value = ent.GetParameter(propInfo.ParameterName) ;
				if ( ! string.IsNullOrEmpty(value) ) {
					GC.KeepAlive(this) ;
					return value ;
				}
			}
			return "" ;
		}
		
		/// <summary>
		/// Replaces the prefix and keeps the suffix; e.g. "ImageProperty.ImageProperty-Photo"
		/// becomes "ImageProperty.ImagePropertyPath-Photo". Any other ID is returned unchanged.
		/// </summary>
		protected string GetImageFullPathPropertyID( string propertyID )
		{
			string imageID = "ImageProperty.ImageProperty-" ;
			if ( propertyID.StartsWith(imageID) ) {
				string image = propertyID.Substring(imageID.Length) ;
				propertyID = "ImageProperty.ImagePropertyPath-" + image ;
			}
			GC.KeepAlive(this) ;
			return propertyID ;
		}
		
		/// <summary>
		/// Property-ID prefixes are tested before the file extension, so value is treated as a file
		/// path only for other IDs. The extension is lower-cased, so ".DWG" also goes to the DXF
		/// path. Anything else is loaded as a bitmap, and a load exception gives null.
		/// </summary>
		protected Image DataLinkCreateImageInstance( IRange cell, DbEntity ent, string propertyID, string value, DataLinkImageSetting imageSetting )
		{
			if ( propertyID.StartsWith("ImageProperty.FigureLuminousPlanner") ) {
				GC.KeepAlive(this) ;
				return DataLinkCreateImageFromLuminousPlanner(ent,propertyID,value,imageSetting) ;
			}
			if ( propertyID.StartsWith("DataLink.Viewpoint") ||
				propertyID.StartsWith("DataLink.Expression") ) {
				GC.KeepAlive(this) ;
				return DataLinkCreateEntityImage(cell,ent,propertyID,imageSetting) ;
			}
			
			string filename = Path.GetFileName(value) ;
			string ext = Path.GetExtension(filename) ;
			if ( ! string.IsNullOrEmpty(ext) ) ext = ext.ToLower() ;
			if ( ext == ".dxf" || ext == ".dwg" ) {
				GC.KeepAlive(this) ;
				return DataLinkCreateImageFromDXFFile(filename,value,imageSetting) ;
			}
			if ( ext == ".pdf" ) {
				GC.KeepAlive(this) ;
				return DataLinkCreatePDFImage(cell,value,imageSetting) ;
			}
			
			try {
				Bitmap bmp = Application.Tools.CreateImage(value) ;
				GC.KeepAlive(this) ;
				return bmp ;
			} catch ( Exception ) {
			}
			GC.KeepAlive(this) ;
			return null ;
		}
		
		/// <summary>
		/// Returns true only when a picture shape was added and registered. An existing data-link
		/// picture at the address is deleted first, and its PictEntityID is carried into the new
		/// record. The picture is placed at the cell's top-left, resized to fit, and centred. Any
		/// exception deletes a partly added shape and returns false.
		/// </summary>
		protected bool DataLinkPasteImageShapeToWorkSheet(
			IWorksheet sheet, DataLinkCellAddress addr, DbEntity entity,
			string propertyID, string path, DataLinkPicture pict,
			DataLinkImageSetting imageSetting, DataLinkShapeManager shapeManager )
		{
			double width = 0 ;
			double height = 0 ;
			pict.GetImageSizeInPoint(ref width,ref height) ;
			
			byte[] pictBytes = pict.GetBytes() ;
			// Without picture bytes nothing is deleted or added.
			if ( pictBytes == null ) {
				GC.KeepAlive(this) ;
				return false ;
			}
			
			IShape shape = null ;
			try {
				DataLinkShapeInfo delInfo = Chart.DeleteDataLinkPicrureShape(sheet,addr,shapeManager) ;
				
				uint pictEntityID = 0 ;
				if ( delInfo != null ) pictEntityID = delInfo.PictEntityID ;
				
				int row = addr.Row ;
				int column = addr.Column ;
				IWorksheetWindowInfo windowInfo = sheet.WindowInfo ;
				double left = windowInfo.ColumnToPoints(column);
				double top = windowInfo.RowToPoints(row) ;
				
				shape = sheet.Shapes.AddPicture( pictBytes, left, top, width, height ) ;
				if ( shape != null ) {
					shape.Placement = Placement.MoveAndSize ;
					// With the aspect ratio locked, setting only the width or only the height
					// below also scales the other dimension.
					shape.LockAspectRatio = true ;
					
					IRange range = sheet.Cells[row,column].MergeArea ;
					// GetSizeInPoint decides which single dimension to set from the merged-cell
					// size and the picture's current size.
					DataLinkImageSize imageSize = imageSetting.GetSizeInPoint(range.Width,range.Height,shape.Width,shape.Height) ;
					if ( imageSize.UpdateWidth ) {
						shape.Width = imageSize.Width ;
					} else {
						shape.Height = imageSize.Height ;
					}
					
					// Centres within the merged cell; e.g. a 100 pt wide cell and a 60 pt shape
					// move it 20 pt right.
					shape.IncrementLeft( (range.Width - shape.Width) * 0.5 ) ;
					shape.IncrementTop( (range.Height - shape.Height) * 0.5 ) ;
					
					DataLinkShapeInfo info = new DataLinkShapeInfo() ;
					info.ShapeID = shape.ID ;
					info.EntityID = entity.ID ;
					info.PictEntityID = pictEntityID ;
					info.Address = addr ;
					shapeManager[sheet.Name].Add(info) ;
					return true ;
				}
			} catch ( Exception ) {
			}
			// Only reached on failure; shape is non-null here only if an exception followed
			// AddPicture.
			if ( shape != null ) {
				shape.Delete() ;
			}
			GC.KeepAlive(this) ;
			return false ;
		}
		
		/// <summary>
		/// Builds a pipe-separated workflow command (handler, action, arguments) and runs it
		/// through document.OnInterruptCommand. It then loads the output file from the temporary
		/// directory if it exists. Figure and drawing IDs append ".png" and pass dpi and colour;
		/// other LuminousPlanner IDs use value as the file name directly.
		/// </summary>
		private Image DataLinkCreateImageFromLuminousPlanner( DbEntity ent, string propertyID, string value, DataLinkImageSetting imageSetting )
		{
			string outputFilename ;
			string workflowItemID ;
			if ( propertyID == "ImageProperty.FigureLuminousPlanner" ||
				 propertyID == "ImageProperty.FigureLuminousPlannerDrawing" ) {
				bool isDrawing = ( propertyID == "ImageProperty.FigureLuminousPlannerDrawing" ) ;
				outputFilename = Path.Combine(Application.Directories.Temporary, value) + ".png" ;
				workflowItemID = string.Format("Cmd.Drawing.ConvertDXFToImage|SaveLpDXFAsImage|{0}|{1}|{2}|{3}|{4}|{5}",
					ent.ExternalID,ent.ID,outputFilename,isDrawing,imageSetting.Dpi,imageSetting.Color) ;
			} else {
				outputFilename = Path.Combine(Application.Directories.Temporary, value) ;
				workflowItemID = string.Format("Cmd.Drawing.ConvertDXFToImage|SaveLpPhoto|{0}|{1}|{2}",
					ent.ExternalID,ent.ID,outputFilename) ;
			}
			document.OnInterruptCommand( workflowItemID ) ;
			CancelUpdateEntities() ;
			
			Image image = null ;
			if ( ! string.IsNullOrEmpty(outputFilename) &&
				File.Exists(outputFilename) ) {
				try {
					image = Application.Tools.CreateImage(outputFilename) ;
					// The temporary file is deleted only after a successful load; if CreateImage
					// throws, the file stays and null is returned.
					File.Delete(outputFilename) ;
				} catch ( Exception ) {
				}
			}
			GC.KeepAlive(this) ;
			return image ;
		}
		
		/// <summary>
		/// Renders a dummy copy of the entity off-screen. The steps are: choose the
		/// single/double-line mode and view, reset its alignment, measure its draw range, fit that
		/// range to the cell, and capture a bitmap at the configured dpi.
		/// </summary>
		private Image DataLinkCreateEntityImage( IRange cell, DbEntity ent, string propertyID, DataLinkImageSetting imageSetting )
		{
			FacilityEntity dummy = database.CreateDummyEntity(ent) as FacilityEntity ;
			if ( dummy == null ) {
				GC.KeepAlive(this) ;
				return null ;
			}
			
			// View指定(ペイント方向の設定)
			View view = new View(0,0,0) ;
			// Viewpoint IDs take their view from the "View" list and force double-line drawing.
			// Expression IDs use single-line drawing only for ExpressionSingleLine.
			if ( propertyID.StartsWith("DataLink.Viewpoint") ) {
				view = this.DataLinkGetDoubleEntityView(propertyID) ;
				dummy.SetParameter("DoubleSingle","false") ;
			} else if ( propertyID.StartsWith("DataLink.Expression") ) {
				if ( propertyID == "DataLink.ExpressionSingleLine" ) {
					dummy.SetParameter("DoubleSingle","true") ;
				} else {
					dummy.SetParameter("DoubleSingle","false") ;
				}
			}
			dummy.Paint = PaintFlags.ApplyParameter ;
			
			// Entity回転(ペイント方向の設定に合わせて)
			Color color = Color.FromArgb( (int)imageSetting.Color ) ;
			dummy.PenColor = Application.CustomColors.GetPenColor(color) ;
			
			// mtxExcept is the symbol's default design matrix for single-line, or the parts
			// folder's default matrix otherwise. It stays identity when neither is available.
			Matrix mtxExcept = ValleLia.Math.Matrix.Identity ;
			if ( propertyID == "DataLink.ExpressionSingleLine" ) {
				PartsItem partsItem = dummy.GetSymbolPartsItem() ;
				if ( partsItem != null ) {
					mtxExcept = partsItem.GetDesignSymbolDefaultMatrix() ;
				}
			} else {
				PartsItem partsItem = dummy.GetPartsItem() ;
				if ( partsItem != null ) {
					PartsFolder folder = partsItem.ParentFolder ;
					if ( folder != null ) {
						mtxExcept = folder.SpotInfo.GetDefaultMatrix() ;
					}
				}
			}
			// Applies RotateReverseMatrix to the vector and normal, resets scale to 1 and the
			// three reverse flags, then applies mtxExcept. The modified copy is assigned back to
			// the dummy.
			var alignInfo = dummy.PartsAlignmentInfo ;
			var mtx = alignInfo.RotateReverseMatrix ;
			alignInfo.Scale = 1.0 ;
			alignInfo.Vector *= mtx ;
			alignInfo.Normal *= mtx ;
			alignInfo.ReverseX = false ;
			alignInfo.ReverseY = false ;
			alignInfo.ReverseZ = false ;
			alignInfo.Vector *= mtxExcept ;
			alignInfo.Normal *= mtxExcept ;
			dummy.PartsAlignmentInfo = alignInfo ;
			
			// The single-line view is searched after the reorientation, because
			// DataLinkGetSingleEntityView measures the already modified dummy.
			if ( propertyID == "DataLink.ExpressionSingleLine" ) {
				view = this.DataLinkGetSingleEntityView(dummy) ;
			}
			
			// Entity描画位置・キャプチャアングルの設定
			Viewport dummyVp = new Viewport() ;
			dummyVp.ID = 0x80000003 ;
			Layout dummyLayout = new Layout() ;
			dummyVp.Layout = dummyLayout ;
			dummyLayout.ID = 0x80000004 ;
			dummyVp.Scale = 1.0 ;
			dummyVp.View = view ;
			dummyVp.CreateDrawEntityMode = CreateDrawEntityMode.GetRange ;
			// The viewport is built with GetRange mode only to measure the dummy's draw range for
			// the chosen view.
			RectangleF drawRange = dummy.GetDrawRange(dummyVp) ;
			ValleLia.Math.Rectangle rect = new ValleLia.Math.Rectangle(drawRange) ;
			
			// 描画サイズの設定
			double scale = Application.ShadingSettings.Scale ;
			// Draw-range units are converted with 72/25.4 into points before fitting; e.g. 50
			// becomes ≈141.7 pt.
			DataLinkImageSize size = imageSetting.GetSizeInPoint(cell.Width,cell.Height,rect.Width * 72.0 / 25.4,rect.Height * 72.0 / 25.4) ;
			int dpi = imageSetting.Dpi ;
			double zoom = (double)dpi ;
			// Points to pixels is pt × dpi / 72; e.g. 144 pt at 150 dpi gives 300 px. A zero
			// dimension is raised to 1.
			Size bmpSize = new SizeF( (float)(size.Width * zoom / 72.0), (float)(size.Height * zoom / 72.0) ).ToSize() ;
			if ( bmpSize.Width == 0 ) bmpSize.Width = 1 ;
			if ( bmpSize.Height == 0 ) bmpSize.Height = 1 ;
			
			// 細かい分割を行うが元に戻す
			int maxDivideByPoints = Calc.DefaultDivideSetting.Maximum ;
			Calc.DefaultDivideSetting.Maximum = 24 ;
			
			// キャプチャ作成
			CreateBitmapArg arg = new CreateBitmapArg() ;
			arg.View = view ;
			arg.ViewScale = scale ;
			arg.MinSize = 0 ;
			arg.BitmapSize = bmpSize ;
			arg.BackColor = Color.White ;
			arg.Hidden = true ;
			arg.ShowChainNo = false ;
			arg.ShowBasepoint = false ;
			Bitmap bmp = database.CreateBitmap( dummy, arg ) ;
			
			// 分割数を戻す
			Calc.DefaultDivideSetting.Maximum = maxDivideByPoints ;
			
			if ( bmp != null ) {
				// 解像度を DPI値に設定
				this.DataLinkSetImageResolution( bmp, dpi, bmpSize ) ;
			}
			return bmp ;
		}
		
		/// <summary>
		/// Maps the ID's suffix to an index in the "View" value list, whose entries are
		/// "direction,elevation". Compound suffixes are tested first because "RightFront" also ends
		/// with "Front". No match uses index 0. An ID containing "Up" turns elevation e into 180 −
		/// e; e.g. 30 becomes 150, and without a list it gives 180.
		/// </summary>
		private View DataLinkGetDoubleEntityView( string propertyID )
		{
			View view = new View(0,0,0) ;
			string valueListName = "View" ;
			var valueList = Application.ValueLists[valueListName] ;
			if ( valueList != null ) {
				int idx = 0 ;
				if ( propertyID.EndsWith("RightFront") ) {
					idx = !propertyID.Contains("Isometric") ? 6 : 10 ; // 右正面上 : 右正面等
				} else if ( propertyID.EndsWith("LeftFront") ) {
					idx = !propertyID.Contains("Isometric") ? 7 : 11 ; // 左正面上 : 左正面等
				} else if ( propertyID.EndsWith("RightBack") ) {
					idx = !propertyID.Contains("Isometric") ? 8 : 12 ; // 右背面上 : 右背面等
				} else if ( propertyID.EndsWith("LeftBack") ) {
					idx = !propertyID.Contains("Isometric") ? 9 : 13 ; // 左背面上 : 左背面等
				} else if ( propertyID.EndsWith("Front") ) {
					idx = 1 ; //前面
				} else if ( propertyID.EndsWith("Right") ) {
					idx = 2 ; // 右側面
				} else if ( propertyID.EndsWith("Left") ) {
					idx = 3 ; // 左側面
				} else if ( propertyID.EndsWith("Back") ) {
					idx = 4 ; //背面
				} else if ( propertyID.EndsWith("Bottom") ) {
					idx = 5 ; //底面
				}
				string val = valueList.get_ValueOfIndex(idx) ;
				if ( val != null ) {
					char[] seps = {',' } ;
					string[] paras = val.Split(seps) ;
					view.Direction = StringConvert.ToDouble(paras[0]) ;
					view.Elevation = StringConvert.ToDouble(paras[1]) ;
				}
			}
			if ( propertyID.Contains("Up") ) { // Upの場合は上からの図
				view.Elevation = 180 - view.Elevation ;
			}
			GC.KeepAlive(this) ;
			return view ;
		}
		
		/// <summary>
		/// Tries only the first six "View" entries in order. It returns the first whose draw range
		/// for the entity exceeds 1 in both width and height, or a 0,0,0 view when none does.
		/// </summary>
		private View DataLinkGetSingleEntityView( DbEntity entity )
		{
			string valueListName = "View" ;
			var valueList = Application.ValueLists[valueListName] ;
			if ( valueList != null ) {
				var views = new List<string>(valueList.GetValueArray()) ;
				if ( views.Count > 6 ) {
					views.RemoveRange(6,views.Count - 6) ;
				}
				// 座標範囲をとれるアングルを採用
				Viewport dummyVp = new Viewport() ;
				dummyVp.ID = 0x80000003 ;
				Layout dummyLayout = new Layout() ;
				dummyVp.Layout = dummyLayout ;
				dummyLayout.ID = 0x80000004 ;
				dummyVp.Scale = 1.0 ;
				dummyVp.CreateDrawEntityMode = CreateDrawEntityMode.GetRange ;
				foreach ( var val in views ) {
					char[] seps = { ',' } ;
					string[] paras = val.Split(seps) ;
					View view = new View(0,0,0) ;
					view.Direction = StringConvert.ToDouble(paras[0]) ;
					view.Elevation = StringConvert.ToDouble(paras[1]) ;
					dummyVp.View = view ;
					var drawRange = entity.GetDrawRange(dummyVp) ;
					if ( drawRange.Width > 1 && drawRange.Height > 1 ) {
						GC.KeepAlive(this) ;
						return view ;
					}
				}
			}
			GC.KeepAlive(this) ;
			return new View(0,0,0) ;
		}
		
		/// <summary>
		/// Starts both resolutions at dpi. When the bitmap size differs from the requested size,
		/// the resolution is scaled by the ratio with integer arithmetic; e.g. 300 px requested at
		/// 150 dpi with a 600 px result gives 300. A near-zero result keeps the bitmap's own
		/// resolution.
		/// </summary>
		private void DataLinkSetImageResolution( Bitmap bmp, int dpi, Size orgSize )
		{
			float verticalResolution = dpi ;
			float horizontalResolution = dpi ;
			
			if ( orgSize.Width != bmp.Width ) {
				horizontalResolution = bmp.Width * dpi / orgSize.Width ;
				if ( Calc.IsNearZero(horizontalResolution) ) horizontalResolution = bmp.HorizontalResolution ;
			}
			if ( orgSize.Height != bmp.Height ) {
				verticalResolution = bmp.Height * dpi / orgSize.Height ;
				if ( Calc.IsNearZero(verticalResolution) ) verticalResolution = bmp.VerticalResolution ;
			}
			bmp.SetResolution(horizontalResolution,verticalResolution) ;
			GC.KeepAlive(this) ;
		}
		
		/// <summary>
		/// Uses the same workflow-and-read-back scheme as the LuminousPlanner path with the
		/// SaveDXFAsImage action and a fixed scale of 1.0. The temporary PNG is named after the
		/// source file.
		/// </summary>
		private Image DataLinkCreateImageFromDXFFile( string filename, string dxfFilePath, DataLinkImageSetting imageSetting )
		{
			// 図面画像を作る
			string outputFilename = Path.Combine(Application.Directories.Temporary, filename) + ".png" ;
			string workflowItemID = string.Format("Cmd.Drawing.ConvertDXFToImage|SaveDXFAsImage|{0}|{1}|{2}|{3}|{4}",
					dxfFilePath,outputFilename,imageSetting.Dpi,1.0,imageSetting.Color) ;
			document.OnInterruptCommand( workflowItemID ) ;
			CancelUpdateEntities() ;
			
			Image image = null ;
			if ( ! string.IsNullOrEmpty(outputFilename) &&
				File.Exists(outputFilename) ) {
				try {
					image = Application.Tools.CreateImage(outputFilename) ;
					File.Delete(outputFilename) ;
				} catch ( Exception ) {
				}
			}
			GC.KeepAlive(this) ;
			return image ;
		}
		
		/// <summary>
		/// Renders only page 0. Its size is converted with 72/25.4 into points, fitted to the cell,
		/// then converted to pixels at the configured dpi. A failed open, an empty document or an
		/// exception gives null.
		/// </summary>
		private Image DataLinkCreatePDFImage( IRange cell, string path, DataLinkImageSetting imageSetting )
		{
			PDFDocument pdfDoc = new PDFDocument() ;
			Bitmap bmp ;
			Size pdfSize ;
			double zoom ;
			int dpi ;
			if ( pdfDoc.Open(path,"") == PDFDocument.OpenResult.Success && pdfDoc.PageCount > 0 ) {
				try {
					var pageSize = pdfDoc.GetPageSize(0) ;
					double height = pageSize.Height * 72.0 / 25.4 ;
					double width = pageSize.Width * 72.0 / 25.4 ;
					var size = imageSetting.GetSizeInPoint(cell.Width,cell.Height,width,height) ;
					dpi = imageSetting.Dpi ;
					zoom = (double)dpi ;
					pdfSize = new SizeF( (float)(size.Width * zoom / 72.0), (float)(size.Height * zoom / 72.0) ).ToSize() ;
					bmp = pdfDoc.CreateImage( 0, pdfSize ) ;
					if ( bmp != null ) {
						// 解像度を DPI値に設定
						this.DataLinkSetImageResolution( bmp, dpi, pdfSize ) ;
					}
					GC.KeepAlive(this) ;
					return bmp ;
				} catch ( Exception ) {
				}
			}
			return null ;
		}
		
		/// <summary>
		/// Builds "PartsID.symbol[.rev].suffix" from a facility entity. Example: PartsID 12, design
		/// symbol "S1", revision "2" and ID "DataLink.ViewpointFront" give "12.S1.2.Front". Without
		/// a design symbol PartsID is repeated ("12.12.Front"). Non-facility entities and other
		/// prefixes give null.
		/// </summary>
		private string GetViewSingleLinePropertyValue( string propertyID, DbEntity ent )
		{
			FacilityEntity facility = ent as FacilityEntity;
			if( facility != null ) {
				string viewpointHeader = "DataLink.Viewpoint" ;
				string expr = "DataLink.Expression" ;
				string partsViewID ;
				if ( propertyID.StartsWith(viewpointHeader) ) { // ビューポイント
					partsViewID = propertyID.Substring(viewpointHeader.Length) ;
				} else if ( propertyID.StartsWith(expr) ) { // 略式外観
					partsViewID = propertyID.Substring(expr.Length) ;
				} else {
					GC.KeepAlive(this) ;
					return null ;
				}
				
				string partsID = facility.DesignSymbolPartsID ;
				if ( ! string.IsNullOrEmpty(partsID) ) {
					string partsRevID = facility.DesignSymbolPartsRevID ;
					if ( ! string.IsNullOrEmpty(partsRevID) ) {
						partsID = partsID + "." + partsRevID ;
					}
				} else {
					partsID = facility.PartsID.ToString() ;
				}
				
				string val = facility.PartsID.ToString() + "." + partsID + "." + partsViewID ;
				GC.KeepAlive(this) ;
				return val ;
			}
			GC.KeepAlive(this) ;
			return null ;
		}
		
		/// <summary>
		/// Selects the first sheet named by the target ranges. Returns false when there is no name
		/// or selection throws.
		/// </summary>
		private bool SelectFirstSheet( IWorkbook workBook, DataLinkTargetCellRange dataLinkRanges )
		{
			string name = dataLinkRanges.GetSheetNames().FirstOrDefault() ;
			if ( ! string.IsNullOrEmpty(name) ) {
				try {
					workBook.Worksheets[name].Select() ;
					GC.KeepAlive(this) ;
					return true ;
				} catch ( Exception ) {
				}
			}
			return false ;
		}
	    #endregion
	}
}
