/*
 * Builds the CEQ export record for a joint entity by filling a caller-supplied string array in
 * place. The array is filled from index 4 through 36, and the same array is returned. There are
 * separate builders for pipe joints with one to four ports, a polygon header, a portless fallback,
 * and duct joints with one to three ports. Pipe records and duct records use different field
 * layouts. Each port-based builder first gets its terminals from GetCEQExportChains and returns
 * null when a required port has no item. The file version decides several fields. The partial
 * class also supplies the duct thickness that the duct records write last, the fabrication size
 * text, and a full-circle arc drawn at a port.
 */
#region Using Directives

using System;
using System.Diagnostics.CodeAnalysis;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Shading;
using ValleLia.Databases;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using Arc = ValleLia.Primitives.Arc;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

#endregion

namespace ValleLia.Entities.Facility
{
	public partial class Joint : FacilityEntity, IDordeNoExport , IYFabricateListUpForValveJoint
	{


		#region methods

        //<summary>
        // 鋼板厚の取得
        //</summary>
        public override double GetDuctThickness()
        {
            //EntityType="Facility.Joint.PipeDuctJoint"の場合で、BE-鋼板厚が2.0又は出力条件で鋼板厚薄板対応が選択された場合
            if(T16)
            {
                // When T16 is true the thickness comes from GetDuctThicknessT16; otherwise the
                // FacilityEntity rule applies. GetCEQFormatDuct2Port and GetCEQFormatDuct3Port
                // call this override when they fill their final thickness field.
                return GetDuctThicknessT16();
            }
            return base.GetDuctThickness();
        }

		//===========================================================================
		// ダクトフッター
        // QAS.98.03.19.02-006 ダクトの調査表出力機能
        //===========================================================================
		public override string GetFabricateSizeText()
		{
			// Any joint that IsDuct rejects is passed to the base size text as a complicated pipe,
			// so pipe joints and duct joints take different base formatting.
			bool isComplicatedPipe = ! this.IsDuct();
			return base.GetFabricateSizeText( isComplicatedPipe );
		}

       
        //<summary>
        // 下面の円形円弧の取得
        //</summary>
        private Primitive GetDownArcPrimitive(ChainedItem item)
        {
            // A missing item yields no primitive, so callers must accept null.
            if(item == null)
            {
                return null;
            }

			// The circle is centred on the item's CenterPoint.
			Arc arc_to_return = new Arc();
			Point center = item.CenterPoint;
			arc_to_return.Shape.Center = center;
            //口元外径ゼロ対応   QAB.00.02.15.01-001
            if (item.Size.Outside > 0.001)
            {
                // Outside diameters of 0.001 or less count as zero, and then the inside diameter
                // is used. For example, Outside 60 gives radius 30, while Outside 0 with Inside 40
                // gives radius 20.
                arc_to_return.Shape.Radius = item.Size.Outside * 0.5;
            }
            else
            {
                arc_to_return.Shape.Radius = item.Size.Inside * 0.5;
            }
			// A start of 0 and a sweep of 360 make a closed circle rather than an arc segment.
			arc_to_return.Shape.StartAngle = 0.0;
			arc_to_return.Shape.SweepAngle = 360.0;
			// The arc's Normal takes the item's Vector and its Vector takes the item's Normal, so
			// the circle faces along the item's direction rather than lying in the item's normal
			// plane.
			arc_to_return.Shape.Normal = item.Vector;
			arc_to_return.Shape.Vector = item.Normal;
			arc_to_return.PenPattern = 29;
            //QAB.00.02.15.01-001
            arc_to_return.HL_NoneHideMeshInEntity = true;
            arc_to_return.HL_NoneCrossLineMeshInEntity = true;
            arc_to_return.HL_NotHiddenInEntity = true;
            // GC.KeepAlive keeps this instance reachable until this point, so it is not finalized
            // while its members are still being read.
            GC.KeepAlive(this);
			return arc_to_return;
        }

    #region CEQ出力

        //<summary>
        //エルボCEQ記述の取得
        //</summary>
        //<param name="format">設備データ形式</param>
        //<returns>CEQ型式のエルボ</returns>
        private String[] GetCEQFormatPipe1Port(String[] format, CEQExportFile ceqFile)
        {
            // GetCEQExportChains returns one CEQExportChain per Chains value, indexed by the
            // enum's integer. The one-port pipe record reads only the PortD slot.
            CEQExportChain[] ceqTerminals = this.GetCEQExportChains(ceqFile);
            // Without an item on port D there is nothing to describe, so the caller receives null
            // instead of a partly filled array.
            if (ceqTerminals[(int)Chains.PortD].Item == null)
            {
                return null;
            }
            //衛生B.E.コード
            string[] codes = GetCEQBeCode(ceqFile);
            // GetCEQBeCode must return at least three codes, and they fill fields 4 to 6 in order.
            // Indices 0 to 3 are never written here and are left as the caller set them.
            format[ 4] = codes[0];
            format[ 5] = codes[1];
            format[ 6] = codes[2];
            // The same format array is filled in place and returned, so it needs at least 37 slots
            // because index 36 is written.
            format[ 7] = this.GetCEQSingleCode(ceqFile.FileVersion, ceqFile.ViewportID); //単線コード
            format[ 8] = "0";		
            // Channel sizes are the port's MillimeterInside value followed by a comma. For
            // example, 50 is written as "50,".
            format[ 9] = ceqTerminals[ (int)Chains.PortD].Item.Size.MillimeterInside + ",";	//A-チャンネル(辺ｱ)
            format[10] = "0";		        //B-ワイドフランジチャンネル個数
            format[11] = "0";		        //A-ワイドフランジチャンネル寸法番号
            format[12] = "0";		        //B-ワイドフランジチャンネル寸法番号
            format[13] = "0";		        
            format[14] = "0";		        
            format[15] = "0";		        
            format[16] = "0";		        
            format[17] = "0";		        
            format[18] = "0";		        
            format[19] = "0";		        
            format[20] = "0";		        //A-溶接チャンネル個数
            format[21] = "0";		        //B-溶接チャンネル個数
            format[22] = "0";		        //A-溶接チャンネル寸法番号
            format[23] = "0";		        //B-溶接チャンネル寸法番号
            // Files older than 7.00 get "0" in the cross-section field, and 7.00 or later get an
            // empty string. Field 36 follows the same rule at the end.
            if( ceqFile.FileVersion < 7.00 )
            {
                format[24] = "0"; //断面積
            }
            else
            {
                format[24] = "";  //断面積
            }
            format[25] = "0";		//開口形状(辺A)		
            format[26] = "0";		//開口形状(辺B)		
            // The reference point lies ten times the port Vector behind the port point. A port at
            // (100,0,0) with Vector (1,0,0) gives (90,0,0).
            Point xAxis = ceqTerminals[ (int)Chains.PortD].Item.Vector * 10;
            Point basePoint = ceqTerminals[ (int)Chains.PortD].Item.Point - xAxis;
            format[27] = "" + GetCEQPoint(ceqFile, basePoint);		        
            format[28] = GetCEQFormatChains(ceqFile, ceqTerminals[ (int)Chains.PortD]);		
            format[29] = "0";		//フランジ枚数				
            format[30] = "0";		//切替フラグ						
            // The multi-connect text is built from the same BE codes already written to fields 4
            // to 6.
            format[31] = GetCEQFormatPipeMultiConnect(ceqFile, codes);		//複合継手情報番号|溶接記述１|溶接記述２|溶接記述３|溶接記述４|溶接記述５|溶接記述６|溶接記述７|溶接記述８|溶接記述９ 接続参照番号|ブロック番号						
            // The mounting field always carries four values, with -1 in each unused slot. One port
            // with Construction 3 gives "3,-1,-1,-1".
            format[32] = "" + ceqTerminals[(int)Chains.PortD].Construction + ",-1,-1,-1";	// 取付番号
            format[33] = "0";		//文字列連(コメント)接番号
            format[34] = this.GetCEQPurposeCode(ceqFile); //使用目的コード
            format[35] = this.GetCEQFlowVolume();   //単位時間当りの使用量
            if( ceqFile.FileVersion < 7.00 )
            {
                format[36] = "0";		//余りデータ		
            }
            else
            {
                format[36] = "";		//余りデータ		
            }
            GC.KeepAlive(this);
            return format;
        }


        //<summary>
        //２ポート設備CEQ記述の取得
        //</summary>
        //<param name="format">設備データ形式</param>
        //<returns>CEQ型式のエルボ</returns>
        private String[] GetCEQFormatPipe2Port(String[] format, CEQExportFile ceqFile)
        {
            // The shape type is read up front and is used only to choose the reference point
            // further down.
            string shapeType = this.GetPropertyValue("形状タイプ");
            CEQExportChain[] ceqTerminals = this.GetCEQExportChains(ceqFile);
            // 端末が流れ逆の場合、交換する   
            if( ceqFile.EntityInfoDict[ExternalID].Items[ this.ID ].Reverse )
            {
                // When this entity is marked Reverse in the file's entity info, G and H trade
                // places. This happens before the null check and the reorder, so every field below
                // sees the swapped order.
                CEQExportChain tempTerminal;
                tempTerminal = ceqTerminals[ (int)Chains.PortG ];
                ceqTerminals[ (int)Chains.PortG ] = ceqTerminals[ (int)Chains.PortH ];
                ceqTerminals[ (int)Chains.PortH ] = tempTerminal;
            }

            // Both ends must carry items; a missing end returns null and writes nothing at all
            // into format.
            if( ceqTerminals[ (int)Chains.PortG ].Item != null &&
                ceqTerminals[ (int)Chains.PortH ].Item != null )
            {
                // The array is passed to ReviseOrderPipeCEQExportChains before any field is read,
                // so every later PortG or PortH index sees the array as that call leaves it.
                ReviseOrderPipeCEQExportChains( ceqTerminals );
                //衛生B.E.コード
                string[] codes = GetCEQBeCode(ceqFile);
                format[4] = codes[0];
                format[5] = codes[1];
                format[6] = codes[2];
                format[7] = this.GetCEQSingleCode(ceqFile.FileVersion, ceqFile.ViewportID); //単線コード
                format[8] = "0";		                
                // G becomes channel A and H becomes channel B. Fields 28, 29 and 32 keep the same
                // G-then-H order.
                format[9] = ceqTerminals[ (int)Chains.PortG].Item.Size.MillimeterInside + ",";	//A-チャンネル(辺ｱ)		
                format[10] = ceqTerminals[ (int)Chains.PortH].Item.Size.MillimeterInside + ",";	//B-チャンネル(辺ｲ)		
                format[11] = "0";	                //A-ワイドフランジチャンネル寸法番号		
                format[12] = "0";		            //B-ワイドフランジチャンネル寸法番号		
                format[13] = "0";			        
                format[14] = "0";			        
                format[15] = "0";		            //A-溶接チャンネル個数		
                format[16] = "0";		            //B-溶接チャンネル個数		
                format[17] = "0";		            //A-溶接チャンネル寸法番号		
                format[18] = "0";		            //B-溶接チャンネル寸法番号		
                format[19] = "0";		            //余り						
                format[20] = "0";			        
                format[21] = "0";			        
                format[22] = "0";			        
                format[23] = "0";			        
                // Version 7.00 is the cutoff for writing "0" or an empty string in fields 24 and
                // 36.
                if( ceqFile.FileVersion < 7.00 )
                {
                    format[24] = "0";	            // 断面積
                }
                else
                {
                    format[24] = "";                // 断面積
                }
                format[25] = "0";	            //開口形状(辺A)		
                format[26] = "0";	            //開口形状(辺B)	
                // Fields 25 and 26 are replaced only when IFCPsetVersion is 2.1 or higher and the
                // three codes exactly match one of the two listed triples. In that case they carry
                // this entity's Vector and YVector; otherwise they stay "0".
                if( ceqFile.IFCPsetVersion >= 2.1 )
                {
                    if( ( ( codes[0] == "B06" && codes[1] == "11" && codes[2] == "33" ) ||		// チーズ・ヤ－ド・片落ち
                        ( codes[0] == "B06" && codes[1] == "12" && codes[2] == "30" ) ) )   	// 支管付きベンド
                    {
                        format[25] = this.Vector.ToCEQString();		// スレッド回転軸Ｘ(
                        format[26] = this.YVector.ToCEQString();  		// スレッド回転軸Ｙ(
                    }
                }
                // Shape types starting with "L" or "S(H)" use the entity BasePoint. Every other
                // shape uses the midpoint of the two port points, so G at (0,0,0) and H at
                // (100,0,0) give (50,0,0).
                if( !shapeType.StartsWith( "L" ) && !shapeType.StartsWith( "S(H)" ) ) //ドロップオフ形状の場合は設計資料参照
                {
                    Point basePoint = ( ceqTerminals[ (int)Chains.PortG].Item.Point +
                                        ceqTerminals[ (int)Chains.PortH].Item.Point ) /2.0 ;
                    format[27] = "" + GetCEQPoint(ceqFile, basePoint);	         	
                }
                else
                {
                    Point basePoint = BasePoint;
                    format[27] = GetCEQPoint(ceqFile, basePoint);	         	
                }
                format[28] = GetCEQFormatChains( ceqFile, ceqTerminals[ (int)Chains.PortG ] );	
                format[29] = GetCEQFormatChains( ceqFile, ceqTerminals[ (int)Chains.PortH ] );	
                format[30] = "0";		        //フランジ枚数						
                format[31] = GetCEQFormatPipeMultiConnect(ceqFile, codes);		//複合継手情報番号|溶接記述１|溶接記述２|溶接記述３|溶接記述４|溶接記述５|溶接記述６|溶接記述７|溶接記述８|溶接記述９ 接続参照番号|ブロック番号						
                // The mounting numbers follow the G, H order with two -1 fillers, for example
                // "3,5,-1,-1".
                format[32] = "" + ceqTerminals[ (int)Chains.PortG].Construction + "," + ceqTerminals[ (int)Chains.PortH].Construction + ",-1,-1";	// 取付番号
                format[33] = "0";		        //文字列連(コメント)接番号						
                format[34] = this.GetCEQPurposeCode(ceqFile); //使用目的コード
                format[35] = this.GetCEQFlowVolume();   //単位時間当りの使用量
                if( ceqFile.FileVersion < 7.00 )
                {
                    format[36] = "0";		//余りデータ		
                }
                else
                {
                    format[36] = "";		//余りデータ		
                }
                GC.KeepAlive (this);
                return format;
            }
            else
            {
                GC.KeepAlive (this);
                return null;
            }
        }

        //<summary>
        //３ポート設備CEQ記述の出力
        //</summary>
        //<param name="format">設備データ形式</param>
        //<returns>CEQ型式の３ポート設備</returns>
        private String[] GetCEQFormatPipe3Port(String[] format, CEQExportFile ceqFile)
        {
            CEQExportChain[] ceqTerminals = this.GetCEQExportChains(ceqFile);
            if( ceqTerminals[ (int)Chains.PortG ].Item != null &&
                ceqTerminals[ (int)Chains.PortH ].Item != null && 
                ceqTerminals[ (int)Chains.PortI ].Item != null )
            {
                // The reorder runs before any field is read, as in the two-port record.
                ReviseOrderPipeCEQExportChains( ceqTerminals );
                //衛生B.E.コード
                string[] codes = GetCEQBeCode(ceqFile);
                format[4] = codes[0];
                format[5] = codes[1];
                format[6] = codes[2];
                format[7] = this.GetCEQSingleCode(ceqFile.FileVersion, ceqFile.ViewportID); //単線コード
                format[8] = "0";		                                
                format[9] = ceqTerminals[ (int)Chains.PortG ].Item.Size.MillimeterInside + ",";	//A-チャンネル(辺A)		
                format[10] = ceqTerminals[ (int)Chains.PortI ].Item.Size.MillimeterInside + ",";//B-チャンネル(辺B)		
                format[11] = ceqTerminals[ (int)Chains.PortH ].Item.Size.MillimeterInside + ","; //C-チャンネル(辺C)		
                format[12] = "0";		            //A-ワイドフランジチャンネル寸法番号		
                format[13] = "0";			            
                format[14] = "0";			            
                format[15] = "0";			            
                format[16] = "0";		            //A-溶接チャンネル個数		
                format[17] = "0";		            //B-溶接チャンネル個数		
                format[18] = "0";		            //A-溶接チャンネル寸法番号		
                format[19] = "0";		            //B-溶接チャンネル寸法番号		
                format[20] = "0";		            //C-溶接チャンネル寸法番号		
                format[21] = "0";			            
                format[22] = "0";			            
                format[23] = "0";			            
                if( ceqFile.FileVersion < 7.00 )
                {
                    format[24] = "0";	            // 断面積
                }
                else
                {
                    format[24] = "";                // 断面積
                }
                format[25] = "0";	            //開口形状(辺A)             
                format[26] = "0";	            //開口形状(辺B)				
                // With three or more ports the reference point is always the entity's BasePoint,
                // never a midpoint.
                Point basePoint = BasePoint;
                format[27] = GetCEQPoint(ceqFile, basePoint);	         
                format[28] = this.GetCEQFormatChains( ceqFile, ceqTerminals[(int)Chains.PortG] );	   // 端末Ａ
                format[29] = this.GetCEQFormatChains( ceqFile, ceqTerminals[(int)Chains.PortI] );  	// 端末Ｂ
                format[30] = this.GetCEQFormatChains( ceqFile, ceqTerminals[(int)Chains.PortH] );   	// 端末Ｃ
                format[31] = "0";		        //フランジ枚数						
                // Three mounting numbers are followed by one -1 filler, for example "1,2,3,-1".
                format[32] = "" + ceqTerminals[(int)Chains.PortG].Construction + "," + ceqTerminals[(int)Chains.PortI].Construction + "," + 
                                    ceqTerminals[(int)Chains.PortH].Construction + ",-1";	// 取付番号
                format[33] = "0";		        //文字列連(コメント)接番号						
                format[34] = this.GetCEQPurposeCode(ceqFile); //使用目的コード
                format[35] = this.GetCEQFlowVolume();   //単位時間当りの使用量
                if( ceqFile.FileVersion < 7.00 )
                {
                    format[36] = "0";		//余りデータ		
                }
                else
                {
                    format[36] = "";		//余りデータ		
                }
                GC.KeepAlive (this);
                return format;
            }
            else
            {
                return null;
            }	
        }

        //<summary>
        //４ポート設備CEQ記述の取得
        //</summary>
        //<param name="format">設備データ形式</param>
        //<returns>CEQ型式のエルボ</returns>
        private String[] GetCEQFormatPipe4Port(String[] format, CEQExportFile ceqFile)
        {
            CEQExportChain[] ceqTerminals = this.GetCEQExportChains(ceqFile);
            if( ceqTerminals[ (int)Chains.PortG ].Item != null &&
                ceqTerminals[ (int)Chains.PortH ].Item != null && 
                ceqTerminals[ (int)Chains.PortI ].Item != null && 
                ceqTerminals[ (int)Chains.PortJ ].Item != null  )
            {
                ReviseOrderPipeCEQExportChains( ceqTerminals );
                //衛生B.E.コード
                string[] codes = GetCEQBeCode(ceqFile);
                format[4] = codes[0];
                format[5] = codes[1];
                format[6] = codes[2];
                format[7] = this.GetCEQSingleCode(ceqFile.FileVersion, ceqFile.ViewportID); //単線コード
                format[8] = "0";		                
                // The order is G, I, H, J for A to D, which extends the three-port mapping with J
                // as D.
                format[9] = ceqTerminals[ (int)Chains.PortG ].Item.Size.MillimeterInside + ",";	// A-チャンネル(辺A)		
                format[10] = ceqTerminals[ (int)Chains.PortI ].Item.Size.MillimeterInside + ",";//B-チャンネル(辺B)		
                format[11] = ceqTerminals[ (int)Chains.PortH ].Item.Size.MillimeterInside + ",";//C-チャンネル(辺C)		
                format[12] = ceqTerminals[ (int)Chains.PortJ ].Item.Size.MillimeterInside + ","; // D - チャンネル(辺D)		
                format[13] = "0";		            //A-ワイドフランジチャンネル寸法番号		
		
                format[14] = "0";
                format[15] = "0";
                format[16] = "0";
                format[17] = "0";
                format[18] = "0";
                format[19] = "0";
                format[20] = "0";
                format[21] = "0";
                format[22] = "0";
                format[23] = "0";
                if( ceqFile.FileVersion < 7.00 )
                {
                    format[24] = "0";	            // 断面積
                }
                else
                {
                    format[24] = "";                // 断面積
                }
                format[25] = "0";	            //開口形状(辺A)             
                format[26] = "0";	            //開口形状(辺B)				
                Point basePoint = BasePoint;
                format[27] = GetCEQPoint(ceqFile, basePoint);	         
                format[28] = this.GetCEQFormatChains( ceqFile, ceqTerminals[(int)Chains.PortG] );	    // 端末Ａ
                format[29] = this.GetCEQFormatChains( ceqFile, ceqTerminals[(int)Chains.PortI] );   	// 端末Ｂ
                format[30] = this.GetCEQFormatChains( ceqFile, ceqTerminals[(int)Chains.PortH] ); 	    // 端末Ｃ
                format[31] = this.GetCEQFormatChains( ceqFile, ceqTerminals[(int)Chains.PortJ] );   	// 端末Ｄ
                // All four mounting slots are filled from terminals, so no -1 filler appears.
                format[32] = "" + ceqTerminals[(int)Chains.PortG].Construction + "," + ceqTerminals[(int)Chains.PortI].Construction + "," + 
                                    ceqTerminals[(int)Chains.PortH].Construction + "," + ceqTerminals[(int)Chains.PortJ].Construction;	// 取付番号
                format[33] = "0";		        //文字列連(コメント)接番号						
                format[34] = this.GetCEQPurposeCode(ceqFile); //使用目的コード
                format[35] = this.GetCEQFlowVolume();   //単位時間当りの使用量
                if( ceqFile.FileVersion < 7.00 )
                {
                    format[36] = "0";		//余りデータ		
                }
                else
                {
                    format[36] = "";		//余りデータ		
                }
                GC.KeepAlive (this);
                return format;
            }
            else
            {
                return null;
            }	
        }

        //<summary>
        //<<<ポリゴン管区ヘッダCEQ記述の取得>>>
        //</summary>
        //<param name="format">設備データ形式</param>
        //<returns>CEQ型式のエルボ</returns>
        private String[] GetCEQFormatPipePolyHeader(String[] format, CEQExportFile ceqFile)
        {
            int i;
            CEQExportChain ceqTerminal;
            int c;
            ChainedItem item;

            //部位B.E.コード
            string[] codes = GetCEQBeCode( ceqFile );
            format[ 4] = codes[0];			
            format[ 5] = codes[1];			
            format[ 6] = "13";			
            format[ 7] = this.GetCEQSingleCode(ceqFile.FileVersion, ceqFile.ViewportID); //単線コード
            format[ 8] = "0";			
            // The bounding box is stretched along its own Y axis toward the entity's BasePoint
            // before its size and centre are written.
            Box bbox = GetBoundingBox();
            Point basePoint = BasePoint;
            Point verSavedY = bbox.YVector;
            Point pointyPlus = bbox.Center + verSavedY;
            // BasePoint is projected onto the line through the box centre along YVector, which
            // gives its offset along the box's Y axis.
            Point basePointProjection = Line.Project( bbox.Center, pointyPlus, basePoint );
            double projectionLength = basePointProjection.Distance( bbox.Center ) * 2;
            // Height grows by twice the offset and the centre moves by the offset toward the
            // projection. An offset of 30 on a box 100 high gives a height of 160, with the centre
            // shifted 30 toward BasePoint.
            bbox.Height += projectionLength;
            Point direction = basePointProjection - bbox.Center;
            bbox.Center += direction;

            // Width is unchanged; only Height reflects the stretch.
            format[ 9] = bbox.Width.ToString();	        // Ａ－幅寸法									
            format[10] = bbox.Height.ToString();	        // Ｂ－高さ寸法									
            format[11] = "0";		                // Ａ－ワイドフランジチャンネル寸法番号																		
            format[12] = "0";		                // Ｂ－ワイドフランジチャンネル寸法番号									
            format[13] = "0";			            
            format[14] = "0";			            
            format[15] = "0";			            
            format[16] = "0";			            
            format[17] = "0";			            
            format[18] = "0";			            
            format[19] = "0";			            
            format[20] = "0";			            

            // c walks items from index 1, and i is the next field to write, starting at 11. Up to
            // ten terminal entries replace the zeros in fields 11 to 20.
            c = 1;
            i = 11;	//開始項
            do{
                ceqTerminal = this.GetCEQExportChain(ceqFile, items[(short)c]);
                item = ceqTerminal.Item;
                // The first port without an item ends the loop. Fields not reached keep the "0"
                // written above.
                if (item == null)
                {
                    break; 
                }
                // Ports with a zero or negative inside size advance c but not i, so they take no
                // field. A written entry looks like "chain,50,50,3", with the inside size twice
                // and then the Construction.
                if (item.Size.Inside>0)
                {
                   format[i] = this.GetCEQFormatChains( ceqFile, ceqTerminal );
                   format[i] = format[i] +"," + ceqTerminal.Item.Size.MillimeterInside;	
                   format[i] = format[i] +"," + ceqTerminal.Item.Size.MillimeterInside;
                   format[i] = format[i] +"," + ceqTerminal.Construction;
                   ++i;
                }
                ++c;        //次の項へ
            }while(i-11<10);

            format[21] = "0";						
            format[22] = "0";						
            format[23] = "0";						
            if( ceqFile.FileVersion < 7.00 )
            {
                format[24] = "0";	            // 断面積
            }
            else
            {
                format[24] = "";                // 断面積
            }
            // The axes and the centre written here are those of the stretched box, not of the
            // entity.
            format[25] = bbox.Vector.ToCEQString();             
            format[26] = bbox.YVector.ToCEQString();     
            format[27] = GetCEQPoint(ceqFile, bbox.Center);
            format[28] = "0";			            
            format[29] = "0";			            
            format[30] = "0";			            
            format[31] = "0";			            
            // The header links no terminals here, so all four mounting slots are -1.
            format[32] = "-1,-1,-1,-1";		        
            format[33] = "0";		                		
            format[34] = this.GetCEQPurposeCode(ceqFile); //使用目的コード
            format[35] = this.GetCEQFlowVolume();   //単位時間当りの使用量
            if( ceqFile.FileVersion < 7.00 )
            {
                format[36] = "0";		//余りデータ		
            }
            else
            {
                format[36] = "";		//余りデータ		
            }
            GC.KeepAlive (this);
            return format;
        }

        //<summary>
        //<<<その他のCEQ記述の取得>>>
        //</summary>
        //<param name="format">設備データ形式</param>
        //<returns>CEQ型式のエルボ</returns>
        private String[] GetCEQFormatPipeOther(String[] format, CEQExportFile ceqFile)
        {
            //部位B.E.コード
            string[] codes = GetCEQBeCode( ceqFile );
            // No terminals are read here. Every size field is "0", and only the entity's own axes,
            // BasePoint and codes carry data.
            format[ 4] = codes[0];			
            format[ 5] = codes[1];			
            format[ 6] = codes[2];			
            format[ 7] = this.GetCEQSingleCode(ceqFile.FileVersion, ceqFile.ViewportID); //単線コード
            format[ 8] = "0";			
            format[ 9] = "0";	        // Ａ－幅寸法									
            format[10] = "0";	        // Ｂ－高さ寸法									
            format[11] = "0";		    // Ａ－ワイドフランジチャンネル寸法番号																		
            format[12] = "0";		    // Ｂ－ワイドフランジチャンネル寸法番号									
            format[13] = "0";			
            format[14] = "0";			
            format[15] = "0";			
            format[16] = "0";			
            format[17] = "0";			
            format[18] = "0";			
            format[19] = "0";			
            format[20] = "0";			

            format[21] = "0";						
            format[22] = "0";						
            format[23] = "0";						
            if( ceqFile.FileVersion < 7.00 )
            {
                format[24] = "0";	            // 断面積
            }
            else
            {
                format[24] = "";                // 断面積
            }
            format[25] = this.Vector.ToCEQString(); 
            format[26] = this.YVector.ToCEQString();     
            format[27] = GetCEQPoint(ceqFile, BasePoint);
            format[28] = "0";			            
            format[29] = "0";			            
            format[30] = "0";			            
            format[31] = "0";			            
            format[32] = "-1,-1,-1,-1";		        
            format[33] = "0";		                		
            format[34] = this.GetCEQPurposeCode(ceqFile); //使用目的コード
            format[35] = this.GetCEQFlowVolume();   //単位時間当りの使用量
            if( ceqFile.FileVersion < 7.00 )
            {
                format[36] = "0";		//余りデータ		
            }
            else
            {
                format[36] = "";		//余りデータ		
            }
            GC.KeepAlive (this);
            return format;
        }

        //<summary>
        //１ポートダクト設備CEQ記述の取得
        //</summary>
        //<param name="format">設備データ形式</param>
        //<returns>CEQ型式のエルボ</returns>
        private String[] GetCEQFormatDuct1Port(String[] format, CEQExportFile ceqFile)
        {
			// Only SpiralDuctJoint entities produce a one-port duct record; every other entity
			// type returns null.
			string spiralDuctJointID = "Facility.Joint.SpiralDuctJoint";
            if( EntityType != spiralDuctJointID )
            {
                GC.KeepAlive (this);
                return null;
            }

            string shapeType = this.GetPropertyValue("形状タイプ");
            CEQExportChain[] ceqTerminals = this.GetCEQExportChains(ceqFile);
            // Port D must carry an item, since fields 6, 26, 27 and 31 to 35 are read from it.
            if( ceqTerminals[ (int)Chains.PortD ].Item == null )
            {
                return null;
            }
            //ダクト接続部設備の工場情報追加に対応
            //アドレスブロック名『1行目項目１,自由テキスト』... 先頭のアドレスブロック名が1行目項目１であれば、
            //                                                   部位による先頭アドレスブロック名の切り分けを行い
            //                                                   部位記述コード部位B.E.シフト位置のアドレスブロックを
            //                                                   出力する。
            //部位B.E.コード
            if( ceqFile.FileVersion >= 6.1 )
            {
                // From file version 6.1 the record carries the fixed codes and the port's inside
                // size, such as "DA=200"; older versions get "13", "0", "0".
                format[ 4] = "18";			
                format[ 5] = "4";			
                format[ 6] = "DA=" + ceqTerminals[ (int)Chains.PortD ].Item.Size.Inside;			
            }
            else
            {
                format[ 4] = "13";			
                format[ 5] = "0";			
                format[ 6] = "0";			
            }
            // Duct records use a different layout from pipe records. The single-line code is at
            // 25, the point at 26, the chain at 27, the direction vectors at 31 and 32, the air
            // volume at 34 and the mounting numbers at 35.
            format[ 7] = "0";			
            format[ 8] = "0";			
            format[ 9] = "0";			
            format[10] = "0";			
            format[11] = "0";			
            format[12] = "0";			
            format[13] = "0";			
            format[14] = "0";			
            format[15] = "0";			
            format[16] = "0";			
            format[17] = "0";			
            format[18] = "0";			
            format[19] = "0";			
            format[20] = "0";			
            format[21] = "0";			
            format[22] = this.GetCEQFormatDuctIntegratedInfo(ceqFile);			
            format[23] = this.GetCEQFormatDuctMaterial(ceqFile);			
            format[24] = "";			
            format[25] = this.GetCEQSingleCode(ceqFile.FileVersion, ceqFile.ViewportID); //単線コード
            // The reference point is port D's own point, not the entity's BasePoint.
            format[26] = this.GetCEQPoint(ceqFile, ceqTerminals[(int)Chains.PortD].Item.Point);              
            format[27] = this.GetCEQFormatChains( ceqFile, ceqTerminals[(int)Chains.PortD] );           //端末連結項						
            format[28] = "0";		        
            format[29] = "0";		        
            format[30] = "0";		        //接続参照番号|ブロック番号										
            // QAS.MOD.00.02.12.01-035 CEQ出力仕様で、管継手では不要な設定となっていたものを寸法反映の為に設定に変更
            format[31] = (ceqTerminals[(int)Chains.PortD].Item.Vector * -1).ToCEQString(); //端末取付方向(x,y,z)用
            // Field 31 holds port D's Vector reversed, and field 32 holds Normal crossed with that
            // Vector. Normal (0,0,1) and Vector (1,0,0) give (-1,0,0) and (0,1,0).
            format[32] = (Point.Cross(this.Normal, ceqTerminals[(int)Chains.PortD].Item.Vector)).ToCEQString(); // 端末取付方向(x,y,z)用
            format[33] = this.GetCEQPurposeCode( ceqFile ); //使用目的コード
            format[34] = this.GetCEQAirVolume();           //風量
            format[35] = ceqTerminals[ (int)Chains.PortD].Construction + ",-1,-1,-1";	// 取付番号
            // A one-port duct writes no thickness, so all three values are zero.
            format[36] = "0,0,0";	            
                GC.KeepAlive (this);
            return format;
        }

        //<summary>
        //２ポートダクト設備CEQ記述の取得
        //</summary>
        //<param name="format">設備データ形式</param>
        //<returns>CEQ型式のエルボ</returns>
        private String[] GetCEQFormatDuct2Port(String[] format, CEQExportFile ceqFile)
        {
			// These identifiers are compared with EntityType to choose the spiral duct codes and
			// to decide whether the thickness is written.
			string pipeDuctJointID = "Facility.Joint.PipeDuctJoint";
			string spiralDuctJointID = "Facility.Joint.SpiralDuctJoint";

            string shapeType = this.GetPropertyValue("形状タイプ");
            CEQExportChain[] ceqTerminals = this.GetCEQExportChains(ceqFile);
            //Ｈ端末が流れ逆の場合、交換する
            if( ceqFile.EntityInfoDict[ExternalID].Items[ this.ID ].Reverse )
            {
                // The Reverse flag swaps G and H before anything is read. The same flag is checked
                // again at field 32.
                CEQExportChain tempTerminal;
                tempTerminal = ceqTerminals[ (int)Chains.PortG ];
                ceqTerminals[ (int)Chains.PortG ] = ceqTerminals[ (int)Chains.PortH ];
                ceqTerminals[ (int)Chains.PortH ] = tempTerminal;
            }
            if( ceqTerminals[ (int)Chains.PortG ].Item != null &&
                ceqTerminals[ (int)Chains.PortH ].Item != null )
            {
                // Fields 6 to 10 start at "0". The shape branches below overwrite some of them,
                // and shapes matched by no branch keep these zeros.
                format[ 6] = "0";		//Ｃ－ハトメ径									
                format[ 7] = "0";		//Ｃ－ハトメ高さ									
                format[ 8] = "0";		//Ａ－ｽﾊﾟｲﾗﾙﾀﾞｸﾄ径(ｽﾊﾟﾝ表面内径)(ｽﾊﾟﾝ寸法)									
                format[ 9] = "0";		//Ｂ－ｽﾊﾟｲﾗﾙﾀﾞｸﾄ径(ｽﾊﾟﾝ裏面内径)(ｽﾊﾟﾝ寸法)									
                format[10] = "0";		//Ａ－ｽﾊﾟｲﾗﾙﾀﾞｸﾄ附属品									
                format[11] = "0";										
                format[12] = "0";										
                format[13] = "0";										
                format[14] = "0";										
                format[15] = "0";										
                format[16] = "0";										
                format[17] = "0";										
                format[18] = "0";										
                format[19] = "0";										

                format[20] = "0";		//ｽﾊﾟﾝ寸法径									
                format[21] = "0";		//Ａ－幅寸法									
                format[22] = this.GetCEQFormatDuctIntegratedInfo( ceqFile );					
                format[23] = this.GetCEQFormatDuctMaterial( ceqFile );					
                //Ａ－フランジ⇔ハトメピッチ寸法|Ｂ－フランジ⇔ハトメピッチ寸法
                //ハトメ接続方向|ダクト(ﾄﾞﾚﾝ部)ﾚﾍﾞﾙ補正値|ﾊﾄﾒﾋﾟｯﾁ
// Revit連携2015 C ADD START
                Point basePoint = new Point();
// Revit連携2015 C ADD END
                if( shapeType.StartsWith( "L" ) )
                {
                    // L shapes get codes 11 and 1. LA and LB are the distances from BasePoint to
                    // each port, and the reference point becomes BasePoint.
                    format[ 4] = "11";
                    format[ 5] = "1";
                    format[ 6] = "DA=" + ceqTerminals[ (int)Chains.PortG ].Item.Size.Inside;	
                    format[ 7] = "DB=" + ceqTerminals[ (int)Chains.PortH ].Item.Size.Inside;
                    format[ 8] = "LA=" + BasePoint.Distance(ceqTerminals[ (int)Chains.PortG ].Item.Point);
                    format[ 9] = "LB=" + BasePoint.Distance(ceqTerminals[ (int)Chains.PortH ].Item.Point);
                    // RA is the angle between G's reversed Vector and H's Vector, read from items
                    // rather than from the terminals. G Vector (1,0,0) and H Vector (0,1,0) give
                    // perpendicular vectors.
                    format[10] = "RA=" + Point.Angle(items[ (short)Chains.PortG ].Vector * -1, items[ (short)Chains.PortH ].Vector);
                    basePoint = BasePoint;
                }
                else if( shapeType == "S" || shapeType.StartsWith("B"))  
                {
                    //「CEQ出力設定追加」 START
                    // 参考資料バージョン６．１以降はスパイラルダクトの情報出力設定を可能とする
                    if((ceqFile.FileVersion >= 6.1) &&
                       (EntityType == spiralDuctJointID) &&
                       (IsNipple() || (shapeType == "B-90")) )
                    {
                        // This branch is reached only for 6.1-or-later spiral joints that are
                        // nipples or B-90, so one of the two code pairs is always set. A nipple
                        // takes precedence.
                        if( IsNipple() )
                        {
                            format[ 4] = "18";
                            format[ 5] = "2";
                        }
                        else if( shapeType == "B-90" )
                        {
                            format[ 4] = "18";
                            format[ 5] = "3";
                        }
                        // Only G's diameter is written, and basePoint is not set in this branch.
                        format[ 6] = "DA=" + ceqTerminals[ (int)Chains.PortG ].Item.Size.Inside;						
                        format[ 7] = "0";		      // ダクト(ドレン部)レベル補正値									
                        format[ 8] = "0";		//ハトメピッチ									
                        format[ 9] = "0";		//ハトメ接続方向									
                    }
                    else
                    {
                        //ハトメ寸法が出力される様式で、大福径が異径の時のみ、ハトメ寸法を出力する
                        if( !Calc.IsNearValue( ceqTerminals[ (int)Chains.PortG ].Item.Size.Inside, ceqTerminals[ (int)Chains.PortH ].Item.Size.Inside ) )
                        {
                            // Only when G and H differ beyond Calc.IsNearValue's tolerance. With
                            // equal sizes, fields 4 and 5 keep what the caller passed and fields 6
                            // to 9 stay "0".
                            format[ 4] = "13";
                            format[ 5] = "2";
                            format[ 6] = "DA=" + ceqTerminals[ (int)Chains.PortG ].Item.Size.Inside;
                            format[ 7] = "DB=" + ceqTerminals[ (int)Chains.PortH ].Item.Size.Inside;
                            format[ 8] = "NA=0";			// 出力条件により変動するため可変値とする。		
                            format[ 9] = "NB=0";			// 出力条件により変動するため可変値とする。		
                        }
                        // The midpoint is taken whether or not the diameters differ.
                        basePoint = ( ceqTerminals[ (int)Chains.PortG ].Item.Point + ceqTerminals[ (int)Chains.PortH ].Item.Point ) / 2.0 ;
                    }
                    //「CEQ出力設定追加」 END
                }
                else if( shapeType == "S(H)" )
                {
                    // S(H) gets codes 12 and 1. RA is the angle between G's Vector and the unit
                    // direction from H to G. For example, G at (0,100,0) and H at the origin give
                    // direction (0,1,0).
                    format[ 4] = "12";
                    format[ 5] = "1";
                    format[ 6] = "DA=" + ceqTerminals[ (int)Chains.PortG ].Item.Size.Inside;	
                    format[ 7] = "DB=" + ceqTerminals[ (int)Chains.PortH ].Item.Size.Inside;
                    format[ 8] = "LA=0";		// ゼロで固定
                    format[ 9] = "LB=0";		// ゼロで固定
                    Point direction = ( items[ (short)Chains.PortG ].Point - items[ (short)Chains.PortH ].Point ).UnitVector();
                    format[10] = "RA=" + Point.Angle( items[ (short)Chains.PortG ].Vector, direction ) ;
                    basePoint = ( ceqTerminals[ (int)Chains.PortG ].Item.Point + ceqTerminals[ (int)Chains.PortH ].Item.Point ) / 2.0 ;
                }
                // Any shape matched by no branch keeps the caller's fields 4 and 5 and a default
                // basePoint, which matters only for version 2.00.
                format[24] = "";			//切断面形状
                format[25] = this.GetCEQSingleCode(ceqFile.FileVersion, ceqFile.ViewportID); //単線コード
                // Only a file version of exactly 2.00 uses the computed basePoint; every other
                // version uses port G's point.
                if( ceqFile.FileVersion == 2.00 )
                {
                    format[26] = this.GetCEQPoint(ceqFile, basePoint);              
                }
                else
                {
                    format[26] = this.GetCEQPoint(ceqFile, ceqTerminals[(int)Chains.PortG].Item.Point);              
                }
                //スパイラルダクト仕様変更 START
                //スパイラルダクト継手はドレン継手出力とする
                if( format[4] == "18" && format[5] == "3" )
                {
                    // For the 18/3 record, terminal G must be the one at BasePoint, so the ends
                    // swap otherwise. The swap also changes fields 28, 31, 32 and 35, because they
                    // are read after it.
                    if( !BasePoint.IsNear( ceqTerminals[ (int)Chains.PortG ].Item.Point ) )
                    {
                        CEQExportChain tmpChain = ceqTerminals[ (int)Chains.PortG ];
                        ceqTerminals[ (int)Chains.PortG ] = ceqTerminals[ (int)Chains.PortH ];
                        ceqTerminals[ (int)Chains.PortH ] = tmpChain;
                    }

                    CEQExportChain drainTerminal = ceqTerminals[ (int)Chains.PortG ];
                    // With a node, the block number from the file follows the point. Without one,
                    // ",0" is written.
                    if( drainTerminal.Node != null )
                    {                
                        format[27] = this.GetCEQPoint(ceqFile, drainTerminal.Item.Point) + "," + ceqFile.GetItemBlockNo(this.ExternalID, drainTerminal.Node.ID);	
                    }
                    else
                    {
                        format[27] = this.GetCEQPoint(ceqFile, drainTerminal.Item.Point) + ",0";	
                    }
                }
                else
                {
                    format[27] = this.GetCEQFormatChains( ceqFile, ceqTerminals[ (int)Chains.PortG ] );	            
                }
                //スパイラルダクト仕様変更 END
                format[28] = this.GetCEQFormatChains( ceqFile, ceqTerminals[ (int)Chains.PortH ] );	        
                format[29] = "0";				
                format[30] = "0";			//接続参照番号|ブロック番号									
                // QAS.MOD.00.02.12.01-035 CEQ出力仕様で、管継手では不要な設定となっていたものを寸法反映の為に設定に変更
                format[31] = (ceqTerminals[ (int)Chains.PortG ].Item.Vector * -1.0).ToCEQString(); //端末取付方向(x,y,z)用
                // 位置修正「基準点」で左右反転処理を見直し START
                if( ceqFile.EntityInfoDict[ExternalID].Items[ this.ID ].Reverse )
                {
                    // A reversed entity flips Normal, which flips the cross product's sign. G
                    // Vector (1,0,0) with Normal (0,0,1) gives (0,-1,0), or (0,1,0) when reversed.
                    format[32] = (Point.Cross(ceqTerminals[ (int)Chains.PortG ].Item.Vector, Normal * -1.0)).ToCEQString(); // 端末取付方向(x,y,z)用
                }
                else
                {
                    format[32] = (Point.Cross(ceqTerminals[ (int)Chains.PortG ].Item.Vector, Normal)).ToCEQString(); // 端末取付方向(x,y,z)用
                }
                // 位置修正「基準点」で左右反転処理を見直し END
                format[33] = this.GetCEQPurposeCode( ceqFile ); //使用目的コード
                format[34] = this.GetCEQAirVolume();           //風量
                format[35] = ceqTerminals[ (int)Chains.PortG].Construction + "," + ceqTerminals[ (int)Chains.PortH].Construction + ",-1,-1";	// 取付番号

                // 程当長さ=0のダクトに鋼板厚が入力されていたらCEQに鋼板厚さを出力する。
                double	sheetThick = 0.0;
                // Every type other than PipeDuctJoint writes the thickness from the
                // GetDuctThickness override first, so 0.8 gives "0.8,0,0". PipeDuctJoint writes
                // "0,0,0".
                if(this.EntityType != pipeDuctJointID) // 管ダクト継手		//流用元にない
                {
                    sheetThick = GetDuctThickness();
                    format[36] = sheetThick + ",0,0";
                }
                else
                {
                    format[36] = "0,0,0";
                }
                GC.KeepAlive (this);
                return format;
            }
            else
            {
                GC.KeepAlive (this);
                return null;
            }	
        }

        //<summary>
        //３ポートダクト設備CEQ記述の取得
        //</summary>
        //<param name="format">設備データ形式</param>
        //<returns>CEQ型式のエルボ</returns>
        private String[] GetCEQFormatDuct3Port(String[] format, CEQExportFile ceqFile)
        {
			string pipeDuctJointID = "Facility.Joint.PipeDuctJoint";

            string shapeType = this.GetPropertyValue("形状タイプ");
            CEQExportChain[] ceqTerminals = this.GetCEQExportChains(ceqFile);
            if( ceqTerminals[ (int)Chains.PortG ].Item != null &&
                ceqTerminals[ (int)Chains.PortH ].Item != null && 
                ceqTerminals[ (int)Chains.PortI ].Item != null )
            {
                bool hasBridge = false; // ブリッジは無しになる。
                // T-90 and T-90(U) use code 15, with 1 for equal G and H sizes and 2 otherwise.
                // T-45 uses 4 or 5. Other shapes keep the caller's fields 4 and 5 and never set a
                // bridge.
                if( ( shapeType == "T-90" ) || ( shapeType == "T-90(U)" ) )
                {
                    format[ 4] = "15";
                    // The sizes are compared with exact equality, so any difference at all picks
                    // the unequal code and the bridge fields.
                    if( ceqTerminals[ (int)Chains.PortG ].Item.Size.Inside == ceqTerminals[ (int)Chains.PortH ].Item.Size.Inside )
                    {
                        format[ 5] = "1";
                    }
                    else
                    {
                        format[ 5] = "2";
                        hasBridge = true;
                    }
                }
                else if(shapeType == "T-45")
                {
                    format[ 4] = "15";
                    if( ceqTerminals[ (int)Chains.PortG ].Item.Size.Inside == ceqTerminals[ (int)Chains.PortH ].Item.Size.Inside )
                    {
                        format[ 5] = "4";
                    }
                    else
                    {
                        format[ 5] = "5";
                        hasBridge = true;
                    }
                }
                // The diameters follow the G, I, H order for A, B, C, which is also used for the
                // chains and mounting numbers.
                format[ 6] = "DA=" + ceqTerminals[ (int)Chains.PortG ].Item.Size.Inside;			
                format[ 7] = "DB=" + ceqTerminals[ (int)Chains.PortI ].Item.Size.Inside;			
                format[ 8] = "DC=" + ceqTerminals[ (int)Chains.PortH ].Item.Size.Inside;			
                if( hasBridge )
                {
                    // The bridge sizes come from entity properties with "0" passed as the
                    // fallback, giving for example "NC=0".
                    format[ 9] = "NC=" + this.GetPropertyValue("BE-BridgeサイズNC", "0");			
                    format[10] = "LC=" + this.GetPropertyValue("BE-BridgeサイズLC", "0");						
                }
                else
                {
                    format[ 9] = "0";			
                    format[10] = "0";			
                }
                format[11] = "0";			
                format[12] = "0";			
                format[13] = "0";			
                format[14] = "0";			
                format[15] = "0";			
                format[16] = "0";			
                format[17] = "0";			
                format[18] = "0";			
                format[19] = "0";			
                format[20] = "0";			
                format[21] = "0";			
                format[22] = this.GetCEQFormatDuctIntegratedInfo( ceqFile );					
                format[23] = this.GetCEQFormatDuctMaterial( ceqFile );					
                //Ａ－フランジ⇔ハトメピッチ寸法|Ｂ－フランジ⇔ハトメピッチ寸法
                //ハトメ接続方向|ダクト(ﾄﾞﾚﾝ部)ﾚﾍﾞﾙ補正値|ﾊﾄﾒﾋﾟｯﾁ
                format[24] = "";			//切断面形状
                format[25] = this.GetCEQSingleCode(ceqFile.FileVersion, ceqFile.ViewportID); //単線コード
                // For version 2.00 each port point is projected onto the line through BasePoint
                // along Normal, and the centre of the three projections becomes the reference
                // point.
                if( ceqFile.FileVersion == 2.00 )
                {
                    PointArray points = new PointArray();
                    Point tmpNormal = Normal;
                    Point tmpPoint = BasePoint + tmpNormal;
                    // With BasePoint at the origin and Normal (0,0,1), a port at (50,0,20)
                    // projects to (0,0,20).
                    Point linePoint = Line.Project( BasePoint, tmpPoint, ceqTerminals[ (int)Chains.PortG ].Item.Point );
                    points.Add( linePoint );
                    tmpNormal = Normal;
                    tmpPoint = BasePoint + tmpNormal;
                    linePoint = Line.Project( BasePoint, tmpPoint, ceqTerminals[ (int)Chains.PortH ].Item.Point );
                    points.Add( linePoint );
                    tmpNormal = Normal;
                    tmpPoint = BasePoint + tmpNormal;
                    linePoint = Line.Project( BasePoint, tmpPoint, ceqTerminals[ (int)Chains.PortI ].Item.Point );
                    points.Add( linePoint );
                    Point centerPoint = points.CenterPoint;
                    format[26] = this.GetCEQPoint(ceqFile, centerPoint);              
                }
                else
                {
                    format[26] = this.GetCEQPoint(ceqFile, ceqTerminals[ (int)Chains.PortG].Item.Point);              
                }
                format[27] = this.GetCEQFormatChains( ceqFile, ceqTerminals[ (int)Chains.PortG ] );					            
                // QAS.MOD.00.02.12.01-035 CEQ出力仕様で、管継手では不要な設定となっていたものを寸法反映の為に設定に変更
                // 3BRの設備情報を参照資料の形に合わせて変更		
                format[28] = this.GetCEQFormatChains( ceqFile, ceqTerminals[ (int)Chains.PortI ] ); //端末B
                format[29] = this.GetCEQFormatChains( ceqFile, ceqTerminals[ (int)Chains.PortH ] ); //端末C      
                format[30] = "0";				
                // The direction fields carry the entity's own axes rather than values derived from
                // a port.
                format[31] = this.Vector.ToCEQString(); //端末取付方向(x,y,z)用
                format[32] = this.YVector.ToCEQString(); // 端末取付方向(x,y,z)用
                format[33] = this.GetCEQPurposeCode( ceqFile ); //使用目的コード
                format[34] = this.GetCEQAirVolume();           //風量
                format[35] = ceqTerminals[ (int)Chains.PortG].Construction + "," + ceqTerminals[ (int)Chains.PortI].Construction + "," + 
                                    ceqTerminals[ (int)Chains.PortH].Construction + ",-1";	// 取付番号																										
                // 程当長さ=0のダクトに鋼板厚が入力されていたらCEQに鋼板厚さを出力する。
                double	sheetThick = 0.0;
                // Every type other than PipeDuctJoint writes the thickness twice, so 0.8 gives
                // "0.8,0.8,0". PipeDuctJoint writes "0,0,0".
                if(this.EntityType != pipeDuctJointID) // 管ダクト継手		//流用元にない
                {
                    sheetThick = GetDuctThickness();
                    format[36] = sheetThick + "," + sheetThick + ",0";
                }
                else
                {
                    format[36] = "0,0,0";
                }
                GC.KeepAlive (this);
                return format;
            }
            else
            {
                return null;
            }	
        }
    #endregion

        #endregion
    }
}
