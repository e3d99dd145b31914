/*
 * Sets up the connection ends and dimension parameters for several rectangular duct fittings on a
 * DuctJoint: a two-outlet divider, a four-end splitter, a hopper and two S-curve variants. Each
 * populated method reads widths and heights from a SettingsProvider, using defaults when keys are
 * missing. If the joint has no chained items yet, it places each end relative to the
 * PartsAlignmentInfo point: offsets are applied along its Normal and YVector, and, for the
 * splitter, along its Vector or rotated directions. It then passes the ends to SetChainedItem.
 * When ends already exist, geometry is left alone and, if isSetSize is true, only size parameters
 * are written back through SetParameter; the remaining dimension parameters are copied afterwards
 * in both cases.
 */
using System.Text;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	public partial class DuctJoint
	{
		/// <summary>
		/// Builds three ends: the inlet (No 1) at the alignment point facing -Vector, and two
		/// outlets (No 2 and No 3) facing +Vector. The outlets are shifted along Normal for height
		/// alignment and along YVector in opposite directions for width alignment. The list is
		/// filled as outlet, outlet, inlet, so list order differs from the No values.
		/// </summary>
		void SetSpotPartsParametersSeparater4(SettingsProvider @params,bool isSetSize)
		{
			var partsAlignmentInfo
				=PartsAlignmentInfo;

			double length1;

			// Every width and height falls back to 300 when the key is absent.
			double DUCT_H1=@params.GetDouble("Duct_H1",300.0);
			double DUCT_H2=@params.GetDouble("Duct_H2",300.0);
			double DUCT_H3=@params.GetDouble("Duct_H3",300.0);

			double DUCT_W1=@params.GetDouble("Duct_W1",300.0);
			double DUCT_W2=@params.GetDouble("Duct_W2",300.0);
			double DUCT_W3=@params.GetDouble("Duct_W3",300.0);

			//計算要領
			if(ChainedItems.Count==0)
			{
				Point translate2=new Point();
				Point translate3=new Point();

				//DUCT_H2(OUT1側)の原点位置
				string flowItemAlign2=@params.GetString("揃え(断面)2","下端");
				length1=@params.GetDouble("Z2(ずれ)",0.0);
				double offsetW2=@params.GetDouble("LengthY1",0.0);

				//始点の原点位置
				if(flowItemAlign2=="下端")
				{
					// Bottom alignment, e.g. H1=400, H2=300, Z2=0: length1 = -50, so OUT1's centre
					// moves -50 along Normal and its edge on the negative Normal side sits at
					// -200, level with the inlet's. A nonzero Z2 adds to this.
					length1-=(DUCT_H1 - DUCT_H2)*0.5;
				}
				else if(flowItemAlign2=="天端")
				{
					// Top alignment negates the entered offset: H1=400, H2=300, Z2=10 gives 50-10
					// = 40. Any other alignment value leaves Z2 as the raw Normal offset.
					length1=((DUCT_H1 - DUCT_H2)*0.5)+(-length1);
				}

				translate2+=partsAlignmentInfo.Normal * length1;
				// OUT1 moves toward -YVector by half the width difference plus LengthY1, e.g.
				// W1=600, W2=300, LengthY1=0 gives 150, so both ends share the edge at -300.
				translate2-=partsAlignmentInfo.YVector * ((DUCT_W1 - DUCT_W2)*0.5+offsetW2);

				//DUCT_H3(OUT2側)の原点位置
				string flowItemAlign3=@params.GetString("揃え(断面)3","下端");
				length1=@params.GetDouble("Z3(ずれ)",0.0);
				double offsetW3=@params.GetDouble("LengthY2",0.0);

				if(flowItemAlign3=="下端")
				{
					length1-=(DUCT_H1- DUCT_H3)*0.5;
				}
				else if(flowItemAlign3=="天端")
				{
					length1=((DUCT_H1- DUCT_H3)*0.5)+(-length1);
				}

				translate3+=partsAlignmentInfo.Normal * length1;
				// OUT2 moves the opposite way, toward +YVector, by (W1-W3)/2 + LengthY2.
				translate3+=partsAlignmentInfo.YVector * ((DUCT_W1 - DUCT_W3)*0.5+offsetW3);

				ChainedItems chainedItems=new ChainedItems();

				//始点】
				ChainedItem chainedItem0=new ChainedItem();
				chainedItem0.Size=new Size();
				chainedItem0.Size.Category=GetPartsSystemData("接続口種類");//矩形ダクト系
				chainedItem0.Size.Value1=DUCT_W1;
				chainedItem0.Size.Value2=DUCT_H1;
				chainedItem0.Normal=partsAlignmentInfo.Normal;
				chainedItem0.Vector=-partsAlignmentInfo.Vector;
				chainedItem0.No=1;
				chainedItem0.Point=partsAlignmentInfo.Point;
				chainedItem0.ConnectEnd=true;

				//OUT1】
				ChainedItem chainedItem1=new ChainedItem();
				// Copying the inlet gives the outlet the same Category and Normal; only size,
				// direction, number and point are then overwritten.
				chainedItem1.Copy(chainedItem0);	//端点1と同じ物を作成
				chainedItem1.Size.Value1=DUCT_W2;
				chainedItem1.Size.Value2=DUCT_H2;
				chainedItem1.Vector=partsAlignmentInfo.Vector;
				chainedItem1.No=2;
				chainedItem1.Point=partsAlignmentInfo.Point + translate2;
				chainedItem1.ConnectEnd=true;

				//OUT2】
				ChainedItem chainedItem2=new ChainedItem();
				chainedItem2.Copy(chainedItem0);	//始点と同じ物を作成
				chainedItem2.Size.Value1=DUCT_W3;
				chainedItem2.Size.Value2=DUCT_H3;
				chainedItem2.Vector=partsAlignmentInfo.Vector;
				chainedItem2.No=3;
				chainedItem2.Point=partsAlignmentInfo.Point + translate3;
				chainedItem2.ConnectEnd=true;

				chainedItems.Add(chainedItem1);
				chainedItems.Add(chainedItem2);
				chainedItems.Add(chainedItem0);

				//生成
				this.SetChainedItem(chainedItems);
			}
			else
			{
				// Existing ends keep their positions; sizes are rewritten only when isSetSize is
				// true.
				if(isSetSize)
				{
					SetParameter("Duct_W1",DUCT_W1.ToString());
					SetParameter("Duct_H1",DUCT_H1.ToString());
					SetParameter("Duct_W2",DUCT_W2.ToString());
					SetParameter("Duct_H2",DUCT_H2.ToString());
					SetParameter("Duct_W3",DUCT_W3.ToString());
					SetParameter("Duct_H3",DUCT_H3.ToString());
				}
			}

			SetParameter("Length1",@params.GetString("Length1","0"));
			SetParameter("Length2",@params.GetString("Length2","0"));
			// The default here is the string form of false.
			SetParameter("WidthDistribution",@params.GetString("WidthDistribution",false.ToString()));//"真幅分割",「分割」とする
			SetParameter("Distribution",@params.GetString("Distribution","0"));		//"DISTRIBUTE1",「分割数」とする

			// Default split size is half the inlet width, e.g. W1=300 gives "150".
			double halfDistributeSize=DUCT_W1*0.5;											//「分割サイズ」
			SetParameter("DistributeSize",@params.GetString("DistributeSize",halfDistributeSize.ToString()));
		}

		/// <summary>
		/// Builds four ends. The inlet (No 1) faces -Vector and OUT1 (No 2) continues along
		/// +Vector. OUT2 (No 3) and OUT3 (No 4) point along Vector rotated about Normal by Angle3
		/// and by -Angle4, which turns them in opposite senses. Height offsets are applied along
		/// the negated Normal.
		/// </summary>
		void SetSpotPartsParametersSplitter(SettingsProvider @params,bool isSetSize)
		{
			var partsAlignmentInfo
				=PartsAlignmentInfo;
			double length1;
			double length2;

			double DUCT_H1=@params.GetDouble("Duct_H1",300.0);
			double DUCT_H2=@params.GetDouble("Duct_H2",300.0);
			double DUCT_H3=@params.GetDouble("Duct_H3",300.0);
			double DUCT_H4=@params.GetDouble("Duct_H4",300.0);

			double DUCT_W1=@params.GetDouble("Duct_W1",300.0);
			double DUCT_W2=@params.GetDouble("Duct_W2",300.0);
			double DUCT_W3=@params.GetDouble("Duct_W3",300.0);
			double DUCT_W4=@params.GetDouble("Duct_W4",300.0);

			// Set only when existing ends get their sizes rewritten; it later triggers the
			// SetSpotPartsAdjust reset.
			bool displaceIsChanged=false;

			//計算要領
			if(ChainedItems.Count==0)
			{
				double @Angle3=@params.GetDouble("Angle3",90.0);
				double @Angle4=@params.GetDouble("Angle4",90.0);

				// Angle3 and Angle4 both default to 90, with opposite signs passed to the
				// rotation.
				Point newV3Matrix=partsAlignmentInfo.Vector * Matrix.RotationV(partsAlignmentInfo.Normal,Angle3);
				Point newV4Matrix=partsAlignmentInfo.Vector * Matrix.RotationV(partsAlignmentInfo.Normal,-Angle4);
				// Because offsets use -Normal here, a bottom-alignment result of -50 moves the end
				// +50 along Normal, the reverse of the divider above.
				Point newN3Matrix=-partsAlignmentInfo.Normal;//Normalを180度回転
				Point newY3Matrix=partsAlignmentInfo.YVector;

				Point translateAxis=new Point();//①軸ずれコンポーネント
				Point translate3=new Point();
				Point translate4=new Point();

				//ズレ幅計算
							   //「揃え(平面)2」　入力形式：プルダウン　表示名：「左端」／「中心」／「右端」　初期値：「中心」
							   //「Y2(ずれ)」　入力形式：単位[mm]のみ入力欄　初期値：「0.0」※マイナスを含まない数値で規制
				string parallelAlign2=@params.GetString("揃え(平面)2","中心");
				double offset2 =@params.GetDouble("Y2(ずれ)",0.0);
				// Left alignment shifts OUT1 toward -YVector by (W1-W2)/2+Y2 and right alignment
				// toward +YVector, e.g. W1=600, W2=400, Y2=20 gives 120. Any other value,
				// including the default centre, shifts by Y2 alone toward -YVector.
				if(parallelAlign2=="左端")
				{
					translateAxis-=(newY3Matrix * ((DUCT_W1 - DUCT_W2) *0.5+offset2));
				}
				else if(parallelAlign2=="右端")
				{
					translateAxis+=(newY3Matrix * ((DUCT_W1 - DUCT_W2) *0.5+offset2));
				}
				else
				{
					translateAxis-=(newY3Matrix * offset2);
				}

				//H2∼4、「Z2∼4(ずれ)」　入力形式：単位[mm]　初期値：「0.0」※マイナスを含まない数値で規制
				string flowItemAlign2=@params.GetString("揃え(断面)2","下端");
				length1=@params.GetDouble("Z2(ずれ)",0.0);
				if(flowItemAlign2=="下端")
				{
					length1-=(DUCT_H1- DUCT_H2)*0.5;
				}
				else if(flowItemAlign2=="天端")
				{
					// In this method top alignment adds Zn to (H1-Hn)/2 rather than subtracting
					// it.
					length1=((DUCT_H1- DUCT_H2)*0.5)+length1;
				}
				translateAxis+=(newN3Matrix * length1);

				//OUTを向く側
				string flowItemAlign3=@params.GetString("揃え(断面)3","下端");
				length1=@params.GetDouble("Z3(ずれ)",0.0);
				if(flowItemAlign3=="下端")
				{
					length1-=(DUCT_H1- DUCT_H3)*0.5;
				}
				else if(flowItemAlign3=="天端")
				{
					length1=((DUCT_H1- DUCT_H3)*0.5)+length1;
				}
				translate3+=(newN3Matrix * length1);

				//OUTを向く側
				string flowItemAlign4=@params.GetString("揃え(断面)4","下端");
				length1=@params.GetDouble("Z4(ずれ)",0.0);
				if(flowItemAlign4=="下端")
				{
					length1-=(DUCT_H1- DUCT_H4)*0.5;
				}
				else if(flowItemAlign4=="天端")
				{
					length1=((DUCT_H1- DUCT_H4)*0.5)+length1;
				}
				translate4+=(newN3Matrix * length1);

				length1=DUCT_W3 *0.5;
				// LengthX1 defaults to W3/2, so halfW2 defaults to W3. Likewise halfW3 defaults to
				// W4.
				double halfW2=@params.GetDouble("LengthX1",length1)+length1;
				length1=DUCT_W4 *0.5;
				double halfW3=@params.GetDouble("LengthX2",length1)+length1;

				// Only OUT3 moves along Vector. With defaults, W3=300 and W4=200 give halfW2=300
				// and halfW3=200, so OUT3 shifts -100 along Vector while OUT2 stays at the axis
				// point plus its height offset.
				translate4-=(partsAlignmentInfo.Vector*(halfW2-halfW3));

				ChainedItems chainedItems=new ChainedItems();

				//始点】
				ChainedItem chainedItem1=new ChainedItem();
				chainedItem1.Size=new Size();
				chainedItem1.Size.Category=GetPartsSystemData("接続口種類");//矩形ダクト系
				chainedItem1.Size.Value1=DUCT_W1;
				chainedItem1.Size.Value2=DUCT_H1;
				chainedItem1.Normal=partsAlignmentInfo.Normal;
				chainedItem1.Vector=-partsAlignmentInfo.Vector;
				chainedItem1.No=1;
				chainedItem1.Point=partsAlignmentInfo.Point;
				chainedItem1.ConnectEnd=true;

				//OUT1】
				ChainedItem chainedItem2=new ChainedItem();
				chainedItem2.Copy(chainedItem1);	//端点1と同じ物を作成
				chainedItem2.Size.Value1=DUCT_W2;
				chainedItem2.Size.Value2=DUCT_H2;
				chainedItem2.Vector=partsAlignmentInfo.Vector;
				chainedItem2.No=2;
				chainedItem2.Point=partsAlignmentInfo.Point;
				// OUT1 has no shift along Vector; its position differs from the inlet only by
				// translateAxis.
				chainedItem2.Point+=translateAxis;
				chainedItem2.ConnectEnd=true;

				//OUT2】
				ChainedItem chainedItem3=new ChainedItem();
				chainedItem3.Copy(chainedItem1);	//始点と同じ物を作成
				chainedItem3.Size.Value1=DUCT_W3;
				chainedItem3.Size.Value2=DUCT_H3;
				chainedItem3.Vector=newV3Matrix;
				chainedItem3.No=3;
				chainedItem3.Point=partsAlignmentInfo.Point;
				chainedItem3.Point+=translate3;
				chainedItem3.ConnectEnd=true;

				//OUT3】
				ChainedItem chainedItem4=new ChainedItem();
				chainedItem4.Copy(chainedItem1);	//始点と同じ物を作成
				chainedItem4.Size.Value1=DUCT_W4;
				chainedItem4.Size.Value2=DUCT_H4;
				chainedItem4.Vector=newV4Matrix;
				chainedItem4.No=4;
				chainedItem4.Point=partsAlignmentInfo.Point;
				chainedItem4.Point+=translate4;
				chainedItem4.ConnectEnd=true;

				chainedItems.Add(chainedItem1);
				chainedItems.Add(chainedItem2);
				chainedItems.Add(chainedItem3);
				chainedItems.Add(chainedItem4);

				//生成
				this.SetChainedItem(chainedItems);
			}
			else
			{
				if(isSetSize)
				{
					// Marks that sizes were rewritten on existing ends, the only path that leads
					// to the reset below.
					displaceIsChanged=true;
					SetParameter("Duct_W1",DUCT_W1.ToString());
					SetParameter("Duct_H1",DUCT_H1.ToString());
					SetParameter("Duct_W2",DUCT_W2.ToString());
					SetParameter("Duct_H2",DUCT_H2.ToString());
					SetParameter("Duct_W3",DUCT_W3.ToString());
					SetParameter("Duct_H3",DUCT_H3.ToString());
					SetParameter("Duct_W4",DUCT_W4.ToString());
					SetParameter("Duct_H4",DUCT_H4.ToString());
				}
			}

			//「INSIDE1」　入力形式：単位[mm]　初期値：「0.0」
			if(@params.GetDouble("CurveRadiusOfInside1",0.0) > 0.0)
			{
				// Inside radii are written only when the value is above zero. Missing, zero or
				// negative input leaves the joint's current parameter unchanged.
				SetParameter("CurveRadiusOfInside1",
					@params.GetString("CurveRadiusOfInside1","0.0"));
			}

			//「INSIDE2」　入力形式：単位[mm]　初期値：「0.0」
			if(@params.GetDouble("CurveRadiusOfInside2",0.0) > 0.0)
			{
				SetParameter("CurveRadiusOfInside2",
					@params.GetString("CurveRadiusOfInside2","0.0"));
			}

			//「長さ」　入力形式：単位[mm]　初期値：「900.0」に変更
			SetParameter("Length",@params.GetString("Length","900.0"));

			// LengthX1 and LengthY1 both default to half of W3, matching the default used for
			// halfW2 above.
			length1=DUCT_W3 *0.5;
			SetParameter("LengthX1",@params.GetString("LengthX1",length1.ToString()));
			SetParameter("LengthY1",@params.GetString("LengthY1",length1.ToString()));

			length1=DUCT_W4 *0.5;
			SetParameter("LengthX2",@params.GetString("LengthX2",length1.ToString()));
			SetParameter("LengthY2",@params.GetString("LengthY2",length1.ToString()));
			SetParameter("Distribution",@params.GetString("Distribution","0"));
			// Both split sizes default to a third of the inlet width, e.g. W1=900 gives "300".
			length2=DUCT_W1 /3.0;
			SetParameter("DistributeSize1",@params.GetString("DistributeSize1",length2.ToString()));
			SetParameter("DistributeSize2",@params.GetString("DistributeSize2",length2.ToString()));

			//【2①】ずれ0時の部材消え対策
			if(displaceIsChanged)
			{
				SetParameter("SetSpotPartsAdjust","0");
			}
		}

		void SetSpotPartsParametersSplitter2(SettingsProvider @params,bool isSetSize)
		{
		}

		/// <summary>
		/// Builds an inlet and one outlet whose point is offset by xAX2 along Normal and yAX2 along
		/// YVector. The two offsets are read from one of two key sets chosen by "fromControl".
		/// </summary>
		private void SetSpotPartsParametersHopper(
			SettingsProvider @params,bool isSetSize)
		{
			double DUCT_H1=@params.GetDouble("Duct_H1",300.0);
			double DUCT_H2=@params.GetDouble("Duct_H2",300.0);

			// Widths default to 400 here, heights to 300.
			double DUCT_W1=@params.GetDouble("Duct_W1",400.0);
			double DUCT_W2=@params.GetDouble("Duct_W2",400.0);

			//計算要領
			if(ChainedItems.Count==0)
			{
				double xAX2,yAX2;

				// Control input defaults to right and bottom alignment. With W1=400, W2=300 and a
				// zero offset, right gives yAX2 = -50 and left gives +50. Any other value keeps
				// the raw offset.
				if(@params.GetBoolean("fromControl",false))
				{
					yAX2=@params.GetDouble("ズレ幅(平面)(Ctrl)",0.0);
					xAX2=@params.GetDouble("ズレ幅(高さ)(Ctrl)",0.0);

					string parallelAlign2=@params.GetString("揃え(平面)(Ctrl)","右端");
					if(parallelAlign2=="右端")
					{
						yAX2=(DUCT_W2- DUCT_W1) *0.5+yAX2;
					}
					else if(parallelAlign2=="左端")
					{
						yAX2=-yAX2-(DUCT_W2- DUCT_W1) *0.5;
					}
					string flowItemAlign2=@params.GetString("揃え(高さ)(Ctrl)","下端");
					if(flowItemAlign2=="下端")
					{
						// Control bottom alignment: (H2-H1)/2 plus the offset. Top alignment
						// negates both terms.
						xAX2=(DUCT_H2- DUCT_H1)*0.5+xAX2;
					}
					else if(flowItemAlign2=="天端")
					{
						xAX2=-xAX2-(DUCT_H2 - DUCT_H1)*0.5;
					}
				}
				else
				{
					// Normal input defaults to centre for both axes, which uses the entered
					// offsets unchanged.
					yAX2	=@params.GetDouble("ズレ幅(平面)",	0.0);
					xAX2	=@params.GetDouble("ズレ幅(高さ)",	0.0);

					string parallelAlign2=@params.GetString("揃え(平面)","中心");
					if(parallelAlign2=="左端")
					{
						// Left gives (W1-W2)/2 + offset and right negates the whole sum. With
						// W1=400, W2=300 and zero offset this yields +50 and -50, matching control
						// mode at zero offset.
						yAX2=((DUCT_W1 - DUCT_W2) *0.5+yAX2);
					}
					if(parallelAlign2=="右端")
					{
						yAX2=-((DUCT_W1 - DUCT_W2) *0.5+yAX2);
					}

					string flowItemAlign2=@params.GetString("揃え(高さ)","中心");
					if(flowItemAlign2=="天端")
					{
						xAX2=((DUCT_H1 - DUCT_H2) *0.5+xAX2);
					}
					if(flowItemAlign2=="下端")
					{
						// Bottom alignment negates the sum, so the entered height offset takes the
						// opposite sign from control-mode bottom alignment.
						xAX2=-((DUCT_H1 - DUCT_H2) *0.5+xAX2);
					}
				}

				var partsAlignmentInfo
					=PartsAlignmentInfo;

				ChainedItems chainedItems=new ChainedItems();

				//始点】
				ChainedItem chainedItem0=new ChainedItem();
				Size size0=new Size();
				chainedItem0.Size=size0;
				// The category is set to a fixed value here, whereas the other methods look it up
				// with GetPartsSystemData.
				size0.Category="矩形ダクト系";
				chainedItem0.Size.Value1=DUCT_W1;
				chainedItem0.Size.Value2=DUCT_H1;
				chainedItem0.Vector=-partsAlignmentInfo.Vector;
				chainedItem0.Normal=partsAlignmentInfo.Normal;
				chainedItem0.No=1;
				chainedItem0.Point=partsAlignmentInfo.Point;
				chainedItem0.ConnectEnd=true;

				//OUT1】
				ChainedItem chainedItem2=new ChainedItem();
				chainedItem2.Copy(chainedItem0);	//OUT0】と同じ物を作成。
				chainedItem2.Size.Value1=DUCT_W2;
				chainedItem2.Size.Value2=DUCT_H2;
				chainedItem2.Vector=partsAlignmentInfo.Vector;
				chainedItem2.No=2;
				chainedItem2.Point=partsAlignmentInfo.Point
					+ partsAlignmentInfo.Normal * xAX2
					+ partsAlignmentInfo.YVector*yAX2;
				chainedItem2.ConnectEnd=true;

				chainedItems.Add(chainedItem0);
				chainedItems.Add(chainedItem2);

				//生成
				this.SetChainedItem(chainedItems);
			}
			else
			{
				if(isSetSize)
				{
					SetParameter("Duct_W1",DUCT_W1.ToString());
					SetParameter("Duct_H1",DUCT_H1.ToString());
					SetParameter("Duct_W2",DUCT_W2.ToString());
					SetParameter("Duct_H2",DUCT_H2.ToString());
				}
			}

			SetParameter("Length",@params.GetString("Length","0.0"));
			SetParameter("Length0",@params.GetString("Length0","400.0"));

			double sLength1=@params.GetDouble("StraightLength1",0.0);
			double sLength2=@params.GetDouble("StraightLength2",0.0);
			// Straight lengths are written only when non-negative. A missing key reads as 0, which
			// is written.
			if(sLength1 >= 0.0)
			{
				SetParameter("StraightLength1",sLength1.ToString());
			}
			if(sLength2 >= 0.0)
			{
				SetParameter("StraightLength2",sLength2.ToString());
			}

			//【データ取込み設定項目】
			if(@params.ContainsKey("DisplayMark"))
			{
				// These display settings are passed through as raw strings and only when present;
				// absent keys leave existing values alone.
				SetParameter("DisplayMark",@params["DisplayMark"]);
			}
			if(@params.ContainsKey("MarkTextSize"))
			{
				SetParameter("MarkTextSize",@params["MarkTextSize"]);
			}
			if(@params.ContainsKey("MarkTextColor"))
			{
				SetParameter("MarkTextColor",@params["MarkTextColor"]);
			}
		}

		/// <summary>
		/// Builds an inlet and one outlet, choosing offset keys by "fromControl". In control mode
		/// the Y offset is combined with the height difference and moves along Normal, while the Z
		/// offset is combined with the width difference and moves along -YVector.
		/// </summary>
		void SetSpotPartsParametersScurve(SettingsProvider @params,bool isSetSize)
		{
			double DUCT_H1=@params.GetDouble("Duct_H1",300.0);
			double DUCT_H2=@params.GetDouble("Duct_H2",300.0);

			double DUCT_W1=@params.GetDouble("Duct_W1",400.0);
			double DUCT_W2=@params.GetDouble("Duct_W2",400.0);

			//計算要領
			if(ChainedItems.Count==0)
			{
				bool fromControl=@params.GetBoolean("fromControl",false);

				Point translate2=new Point();

				var partsAlignmentInfo
					=PartsAlignmentInfo;

				if(fromControl)
				{
					double offsetY=@params.GetDouble("OffsetY_Ctrl",0.0);
					double offsetZ=@params.GetDouble("OffsetZ_Ctrl",0.0);

					string docking1=@params.GetString("揃え(平面)(Ctrl)","右端");
					if(docking1=="右端")
					{
						// Right alignment with H1=400, H2=300 and zero offset gives offsetY = -50.
						// Left gives +50 minus the entered offset.
						offsetY-=(DUCT_H1- DUCT_H2)*0.5;
					}
					else if(docking1=="左端")
					{
						offsetY=((DUCT_H1- DUCT_H2)*0.5)+(-offsetY);
					}

					string docking2=@params.GetString("揃え(断面)(Ctrl)","下端");
					if(docking2=="下端")
					{
						offsetZ-=(DUCT_W1 - DUCT_W2)*0.5;
					}
					else if(docking2=="天端")
					{
						offsetZ=((DUCT_W1 - DUCT_W2)*0.5)+(-offsetZ);
					}

					translate2+=(-partsAlignmentInfo.YVector * offsetZ);
					translate2+=(partsAlignmentInfo.Normal * offsetY);
				}
				else
				{
					// In normal mode the YVector shift (W1-W2)/2 + OffsetZ always applies, even
					// for centre alignment; e.g. W1=400, W2=300, OffsetZ=0 gives +50.
					double length2=@params.GetDouble("OffsetY",0.0);
					double length3=@params.GetDouble("OffsetZ",0.0);
					//「軸ずれ(端点側)」で「中心に対して下端方向」を指定した場合は、
					//軸ずれ(上端２)軸ずれ(下端２)の符号変える
					if(@params.GetString("揃え(断面)","中心")=="下端")
					{
						length3=-length3;
					}

					translate2+=partsAlignmentInfo.YVector * ((DUCT_W1-DUCT_W2)*0.5+length3);

					if(@params.GetString("揃え(平面)","右端")=="左端")
					{
						// The Normal shift applies only for left (+) or right (-) alignment. Any
						// other alignment value leaves the outlet on the inlet's Normal level.
						translate2+=partsAlignmentInfo.Normal * ((DUCT_H1- DUCT_H2)*0.5+length2);
					}
					else if(@params.GetString("揃え(平面)","右端")=="右端")
					{
						translate2-=partsAlignmentInfo.Normal * ((DUCT_H1- DUCT_H2)*0.5+length2);
					}
				}

				ChainedItems chainedItems=new ChainedItems();
				//始点】
				ChainedItem chainedItem0=new ChainedItem();
				chainedItem0.Size=new Size();
				chainedItem0.Size.Category=GetPartsSystemData("接続口種類");//矩形ダクト系
				chainedItem0.Size.Value1=DUCT_W1;
				chainedItem0.Size.Value2=DUCT_H1;
				chainedItem0.Vector=-partsAlignmentInfo.Vector;
				chainedItem0.Normal=partsAlignmentInfo.Normal;
				chainedItem0.No=1;
				chainedItem0.Point=partsAlignmentInfo.Point;
				chainedItem0.ConnectEnd=true;

				//OUT1】
				ChainedItem chainedItem1=new ChainedItem();
				chainedItem1.Copy(chainedItem0);	//端点1と同じ物を作成
				chainedItem1.Size.Value1=DUCT_W2;
				chainedItem1.Size.Value2=DUCT_H2;
				chainedItem1.Vector=partsAlignmentInfo.Vector;
				chainedItem1.No=2;
				chainedItem1.Point=partsAlignmentInfo.Point + translate2;
				chainedItem1.ConnectEnd=true;

				chainedItems.Add(chainedItem0);
				chainedItems.Add(chainedItem1);

				//生成
				this.SetChainedItem(chainedItems);
			}
			else
			{
				if(isSetSize)
				{
					SetParameter("Duct_W1",DUCT_H1.ToString());
					SetParameter("Duct_H1",DUCT_W1.ToString());
					SetParameter("Duct_W2",DUCT_H2.ToString());
					SetParameter("Duct_H2",DUCT_W2.ToString());
				}
			}

			SetParameter("Length",@params.GetString("Length","400.0"));

			double sLength1=@params.GetDouble("StraightLength1",0.0);
			double sLength2=@params.GetDouble("StraightLength2",0.0);
			if(sLength1 >= 0.0)
			{
				SetParameter("StraightLength1",sLength1.ToString());
			}
			if(sLength2 >= 0.0)
			{
				SetParameter("StraightLength2",sLength2.ToString());
			}

			//【データ取込み設定項目】
			if(@params.ContainsKey("DisplayMark"))
			{
				SetParameter("DisplayMark",@params["DisplayMark"]);
			}
			if(@params.ContainsKey("MarkTextSize"))
			{
				SetParameter("MarkTextSize",@params["MarkTextSize"]);
			}
			if(@params.ContainsKey("MarkTextColor"))
			{
				SetParameter("MarkTextColor",@params["MarkTextColor"]);
			}
			if(@params.ContainsKey("StraightNormalOnPlane"))
			{
				// When the key is absent, the world Y vector is transformed by the alignment
				// rotation and stored as its string form. PartsAlignmentInfo is read again because
				// the earlier local is scoped to the creation branch.
				SetParameter("StraightNormalOnPlane",@params["StraightNormalOnPlane"]);
			}
			else
			{
				var partsAlignmentInfo=PartsAlignmentInfo;

				Matrix d=partsAlignmentInfo.RotateMatrix;
				Point vector=Point.YVector*d;
				SetParameter("StraightNormalOnPlane",vector.ToString());
			}
		}

		/// <summary>
		/// Same two-end layout as the previous S-curve, but the axes are paired the other way.
		/// Width difference and Y offset move along YVector; height difference and Z offset move
		/// along -Normal.
		/// </summary>
		void SetSpotPartsParametersScurve2(SettingsProvider @params,bool isSetSize)
		{
			var partsAlignmentInfo
				=PartsAlignmentInfo;

			double DUCT_H1=@params.GetDouble("Duct_H1",300.0);
			double DUCT_H2=@params.GetDouble("Duct_H2",300.0);

			double DUCT_W1=@params.GetDouble("Duct_W1",400.0);
			double DUCT_W2=@params.GetDouble("Duct_W2",400.0);

			//計算要領
			if(ChainedItems.Count==0)
			{
				bool fromControl=@params.GetBoolean("fromControl",false);
				Point translate2=new Point();

				if(fromControl)
				{
					double offsetY=@params.GetDouble("OffsetY_Ctrl",0.0);
					double offsetZ=@params.GetDouble("OffsetZ_Ctrl",0.0);
					string docking1=@params.GetString("揃え(平面)(Ctrl)","右端");
					if(docking1=="右端")
					{
						// Right alignment with W1=400, W2=300 and zero offset gives offsetY = 50.
						// Left gives -50 plus the entered offset.
						offsetY=((DUCT_W1- DUCT_W2)*0.5)+(-offsetY);
					}
					else if(docking1=="左端")
					{
						offsetY-=(DUCT_W1- DUCT_W2)*0.5;
					}

					string docking2=@params.GetString("揃え(断面)(Ctrl)","下端");
					if(docking2=="下端")
					{
						offsetZ-=(DUCT_H1 - DUCT_H2)*0.5;
					}
					else if(docking2=="天端")
					{
						offsetZ=((DUCT_H1 - DUCT_H2)*0.5)+(-offsetZ);
					}

					translate2+=(-partsAlignmentInfo.Normal * offsetZ);
					translate2+=(partsAlignmentInfo.YVector * offsetY);
				}
				else
				{
					double length2=@params.GetDouble("OffsetY",0.0);
					double length3=@params.GetDouble("OffsetZ",0.0);

					//「軸ずれ(端点側)」で「中心に対して天端方向」を指定した場合は、
					//軸ずれ(上端2)軸ずれ(下端2)の符号を変える
					if(@params.GetString("揃え(断面)","中心")=="天端")
					{
						length3=-length3;
					}

					// The Normal shift always applies. H1=400, H2=300 and OffsetZ=0 give -(-50),
					// i.e. +50 along Normal. Top alignment negates OffsetZ first.
					translate2+=-(partsAlignmentInfo.Normal * ((DUCT_H2-DUCT_H1)*0.5+length3));

					if(@params.GetString("揃え(平面)","右端")=="左端")
					{
						// Left adds (W1-W2)/2 + OffsetY along YVector and right subtracts it.
						// Other values add no YVector shift.
						translate2+=partsAlignmentInfo.YVector * ((DUCT_W1- DUCT_W2)*0.5+length2);
					}
					else if(@params.GetString("揃え(平面)","右端")=="右端")
					{
						translate2-=partsAlignmentInfo.YVector * ((DUCT_W1- DUCT_W2)*0.5+length2);
					}
				}

				ChainedItems chainedItems=new ChainedItems();

				//始点】
				ChainedItem chainedItem0=new ChainedItem();
				chainedItem0.Size=new Size();
				chainedItem0.Size.Category=GetPartsSystemData("接続口種類");//矩形ダクト系
				chainedItem0.Size.Value1=DUCT_W1;
				chainedItem0.Size.Value2=DUCT_H1;
				chainedItem0.Vector=-partsAlignmentInfo.Vector;
				chainedItem0.Normal=partsAlignmentInfo.Normal;
				chainedItem0.No=1;
				chainedItem0.Point=partsAlignmentInfo.Point;
				chainedItem0.ConnectEnd=true;

				//OUT1】
				ChainedItem chainedItem1=new ChainedItem();
				chainedItem1.Copy(chainedItem0);	//端点1と同じ物を作成
				chainedItem1.Size.Value1=DUCT_W2;
				chainedItem1.Size.Value2=DUCT_H2;
				chainedItem1.Vector=partsAlignmentInfo.Vector;
				chainedItem1.No=2;
				chainedItem1.Point=partsAlignmentInfo.Point + translate2;
				chainedItem1.ConnectEnd=true;

				chainedItems.Add(chainedItem0);
				chainedItems.Add(chainedItem1);

				//生成
				this.SetChainedItem(chainedItems);
			}
			else
			{
				if(isSetSize)
				{
					SetParameter("Duct_W1",DUCT_W1.ToString());
					SetParameter("Duct_H1",DUCT_H1.ToString());
					SetParameter("Duct_W2",DUCT_W2.ToString());
					SetParameter("Duct_H2",DUCT_H2.ToString());
				}
			}

			SetParameter("Length",@params.GetString("Length","900.0"));
			// Straight lengths come from the Length1 and Length2 keys as raw strings, with no sign
			// check.
			SetParameter("StraightLength1",@params.GetString("Length1","0.0"));
			SetParameter("StraightLength2",@params.GetString("Length2","0.0"));
		}
	}
}
