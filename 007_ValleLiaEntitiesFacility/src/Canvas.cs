/*
 * Models a two-ended duct fitting whose ends, chained items 1 and 2, each carry a size that is
 * rectangular or not; most methods first classify the pair as rect-rect, round-round or mixed and
 * then branch on that. The length lives in data slot 0, is seeded to 450 by InitializeData and
 * Read, and SetChainedItem places end 2 that far along the alignment vector from end 1.
 * SetParameter and GetParameter map named properties (sizes, absolute and flow-relative heights,
 * snap points) onto the two ends, with IsReverseCubeCylinder and IsSizeSwap choosing which end and
 * which dimension a name reaches. The remaining members derive drawing primitives, snap points,
 * trackers, aggregate rows and several export records from the same two ends, so they expect both
 * ends to be built before they run.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ValleLia.Entities.Facility
{
	using static ValleLia.Application;
	using ValleLia.Databases;
	using ValleLia.Drawing;
	using ValleLia.Math;
	using ValleLia.Entities.FacilityItems;
	using ValleLia.Primitives;
	using ValleLia.Tools;
	using Point = ValleLia.Math.Point;
	using Size = ValleLia.Entities.FacilityItems.Size;
	using StringCollection = System.Collections.Specialized.StringCollection;

	[Serializable]
	public partial class Canvas:DuctParts,IMeasure,IModifyOnAxis, IDordeNoExport
	{
		public Canvas()
		{
		}

		/// <summary>
		/// Acts only when the item's BECode is one of the three codes listed; for those it returns
		/// true after writing the length and end vectors, and for any other code it returns false
		/// and leaves the item untouched.
		/// </summary>
		public static bool CEQDuct_SetParameter(CEQItem item)
		{
			bool ret=false;

			if((item.BECode=="0704")||(item.BECode=="0802")||(item.BECode=="1801"))
			{
				ret=true;

				CEQFacilityItem facilityItem=item.Facility;
				
				// sp is a second point on the axis through connect point 0 along MajorVector, and
				// ep projects connect point 1 onto that axis. The measured length therefore
				// ignores any sideways offset between the ends: connect 0 at (0,0,0), MajorVector
				// (1,0,0) and connect 1 at (500,30,0) give ep=(500,0,0) and a length of 500.
				Point sp=facilityItem.ConnectItems[0].Point+facilityItem.MajorVector;
				Point ep=Point.Empty;

				// 中心線のポイントを求める
				{
					ep=ValleLia.Math.Line.Project(
						facilityItem.ConnectItems[0].Point,
						sp,
						facilityItem.ConnectItems[1].Point);
				}
				
				double dist=facilityItem.ConnectItems[0].Point.Distance(ep);

				string prmName="Length";
				// The length is stored rounded to two decimals, so 499.996 is written as 500.
				item.Duct.Parameters.set_Double(prmName,Calc.Round(dist,2));

				// かならず＋ｘ形状が始点とする

				facilityItem.NodeBasePoint=facilityItem.ConnectItems[0].Point;
			
				// End 0 is turned against MajorVector and end 1 along it, which makes both end
				// vectors point outward from the body, with end 0 as the start.
				Point vector=facilityItem.MajorVector*-1;
				facilityItem.ConnectItems[0].Vector=vector;

				facilityItem.ConnectItems[1].Vector=facilityItem.MajorVector;
			}

			return ret;
		}

		/// <summary>
		/// 箇所表用のパラメータを取得する.
		/// </summary>
		/// <returns></returns>
		public override SettingsProvider GetSpotPartsParameters()
		{
			// Builds the spot-table parameter set: the shape key 形状 becomes Rect, Circle or
			// RectCircle, followed by the sizes. Each value is copied only when the
			// FixedSizePropertyKey-prefixed read succeeds, so a failed read simply leaves that key
			// out.
			SettingsProvider ret=new SettingsProvider();
			string value="";
			
			// Without both ends no shape or size keys are written, and only Length can appear in
			// the result.
			if((this.get_ChainedItem(1)!=null)&&(this.get_ChainedItem(2)!=null))
			{
				if(this.get_ChainedItem(1).Size.IsRectDuctType()&&this.get_ChainedItem(2).Size.IsRectDuctType())
				{
					ret.set_String("形状","Rect");
					if(this.GetParameter(FixedSizePropertyKey+"Duct_W1",ref value))
						ret.set_String("Duct_W1",value);

					if(this.GetParameter(FixedSizePropertyKey+"Duct_H1",ref value))
						ret.set_String("Duct_H1",value);

					if(this.GetParameter(FixedSizePropertyKey+"Duct_W2",ref value))
						ret.set_String("Duct_W2",value);

					if(this.GetParameter(FixedSizePropertyKey+"Duct_H2",ref value))
						ret.set_String("Duct_H2",value);
				}
				else if(!this.get_ChainedItem(1).Size.IsRectDuctType()&&!this.get_ChainedItem(2).Size.IsRectDuctType())
				{
					// Diameters go out under Duct_W1 and Duct_W2 rather than under the Phi names,
					// because SetSpotPartsParameters reads them back as w1 and w2.
					ret.set_String("形状","Circle");
					if(this.GetParameter(FixedSizePropertyKey+"Duct_Phi1",ref value))
						ret.set_String("Duct_W1",value);

					if(this.GetParameter(FixedSizePropertyKey+"Duct_Phi2",ref value))
						ret.set_String("Duct_W2",value);
				}
				else if(this.get_ChainedItem(1).Size.IsRectDuctType()&&!this.get_ChainedItem(2).Size.IsRectDuctType())
				{
					// Mixed shape with the rectangle at end 1: W1/H1 hold the rectangle and
					// Duct_W2 holds the end-2 diameter.
					ret.set_String("形状","RectCircle");
					if(this.GetParameter(FixedSizePropertyKey+"Duct_W1",ref value))
						ret.set_String("Duct_W1",value);

					if(this.GetParameter(FixedSizePropertyKey+"Duct_H1",ref value))
						ret.set_String("Duct_H1",value);

					if(this.GetParameter(FixedSizePropertyKey+"Duct_Phi2",ref value))
						ret.set_String("Duct_W2",value);
				}
				else
				{
					// Mixed shape with the rectangle at end 2: its W2/H2 are written as
					// Duct_W1/Duct_H1 and Phi1 as Duct_W2. The output therefore always lists the
					// rectangular side first, whichever end it is on.
					ret.set_String("形状","RectCircle");
					if(this.GetParameter(FixedSizePropertyKey+"Duct_W2",ref value))
						ret.set_String("Duct_W1",value);

					if(this.GetParameter(FixedSizePropertyKey+"Duct_H2",ref value))
						ret.set_String("Duct_H1",value);

					if(this.GetParameter(FixedSizePropertyKey+"Duct_Phi1",ref value))
						ret.set_String("Duct_W2",value);
				}
			}

			if(this.GetParameter("Length",ref value))
				ret.set_String("Length",value);
		
			// GC.KeepAlive(this) only keeps this instance reachable up to this point and does not
			// change the returned value; the same call recurs throughout the class.
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 箇所表用のパラメータを設定.
		/// </summary>
		/// <param name="params"></param>
		/// <param name="isSetSize"></param>
		public override void SetSpotPartsParameters(SettingsProvider @params,bool isSetSize)
		{
			// Missing keys fall back to a 400×300 rectangular shape. In the Circle shape the
			// widths carry the diameters, matching what GetSpotPartsParameters writes.
			string shape=@params.GetString("形状","Rect");
			double h1=@params.GetDouble("Duct_H1",300);
			double h2=@params.GetDouble("Duct_H2",300);
			double w1=@params.GetDouble("Duct_W1",400);
			double w2=@params.GetDouble("Duct_W2",400);

			// With no ends yet, both ends are built from PartsAlignmentInfo and the parameters.
			// With ends present, only the size parameters are rewritten, and only when isSetSize
			// is true.
			if(this.ChainedItems.Count==0)
			{
				// Reverse swaps the two ends' widths and heights, so the first size given
				// describes end 2.
				bool reverse=@params.GetBoolean("Reverse",false);
				if(reverse)
				{
					double swap=0.0;
					swap=h1;
					h1=h2;
					h2=swap;

					swap=w1;
					w1=w2;
					w2=swap;
				}

				double xOffset=@params.GetDouble("ズレ幅(平面)",0);
				double yOffset=@params.GetDouble("ズレ幅(高さ)",0);

				string xAlign=@params.GetString("揃え(平面)","中心");
				// Edge alignment turns the half-difference of the widths into a lateral offset.
				// With w1=400, w2=300 and no extra offset, 左端 gives xOffset=50 and 右端 gives -50;
				// 中心 or any other value keeps the offset as given.
				if(xAlign=="左端")
				{
					xOffset=((w1-w2)*0.5)+xOffset;
				}
				else if(xAlign=="右端")
				{
					xOffset=(((w1-w2)*0.5)+xOffset)*-1;
				}
				
				string yAlign=@params.GetString("揃え(高さ)","中心");
				// Same rule for heights: h1=300, h2=200 gives yOffset=50 for 天端 and -50 for 下端.
				if(yAlign=="天端")
				{
					yOffset=((h1-h2)*0.5)+yOffset;
				}
				else if(yAlign=="下端")
				{
					yOffset=(((h1-h2)*0.5)+yOffset)*-1;
				}

				ChainedItems items=new ChainedItems();
				ChainedItem item1=new ChainedItem();
				item1.Size=new Size();
				// End 1 sits at the alignment point and faces against the alignment vector, so it
				// points outward from the start side.
				item1.Vector=-this.PartsAlignmentInfo.Vector;
				item1.Normal=this.PartsAlignmentInfo.Normal;
				item1.No=(short)1;
				item1.Point=this.PartsAlignmentInfo.Point;
				item1.ConnectEnd=true;
				item1.Size.Value1=w1;
				item1.Size.Value2=h1;
				
				ChainedItem item2=new ChainedItem();
				// End 2 starts as a copy of end 1 and then gets its own vector, number, lateral
				// offset and size. It is not moved along the axis here; the SetChainedItem
				// overload called below shifts it by Length.
				item2.Copy(item1);
				
				item2.Vector=this.PartsAlignmentInfo.Vector;
				item2.No=(short)2;
				// The height offset runs along the alignment normal and the plan offset along its
				// YVector, which moves end 2 sideways relative to end 1.
				Point offset=this.PartsAlignmentInfo.Normal*yOffset+this.PartsAlignmentInfo.YVector*xOffset;
				item2.Point+=offset;
				item2.ConnectEnd=true;
				item2.Size.Value1=w2;
				item2.Size.Value2=h2;
				
				if(shape=="Rect")
				{
					item1.Size.Category="矩形ダクト系";
					item2.Size.Category="矩形ダクト系";
				}
				else if(shape=="Circle")
				{
					item1.Size.Category="スパイラルダクト系";
					item2.Size.Category="スパイラルダクト系";
				}
				else
				{
					// For a mixed shape the rectangular category normally goes on end 1. Reverse
					// puts it on end 2, consistent with the size swap done above.
					if(reverse)
					{
						item2.Size.Category="矩形ダクト系";
						item1.Size.Category="スパイラルダクト系";
					}
					else
					{
						item1.Size.Category="矩形ダクト系";
						item2.Size.Category="スパイラルダクト系";
					}
				}
				
				items.Add(item1);
				items.Add(item2);
				// This runs before Length is updated at the end of the method, so end 2 is placed
				// using the length already held in data slot 0.
				this.SetChainedItem(items);
			}
			else
			{
				// With existing ends, the mixed-shape branch picks parameter names from end 1's
				// current kind. When end 1 is round, the rectangular values go to Duct_W2/Duct_H2
				// and w2 goes to Duct_Phi1, mirroring the rectangle-first order used for reading.
				if(isSetSize==true)
				{
					if(shape=="Rect")
					{
						this.SetParameter("Duct_W1",w1.ToString());
						this.SetParameter("Duct_H1",h1.ToString());
						this.SetParameter("Duct_W2",w2.ToString());
						this.SetParameter("Duct_H2",h2.ToString());
					}
					else if(shape=="Circle")
					{
						this.SetParameter("Duct_Phi1",w1.ToString());
						this.SetParameter("Duct_Phi2",w2.ToString());
					}
					else if(this.get_ChainedItem(1).Size.IsRectDuctType())
					{
						this.SetParameter("Duct_W1",w1.ToString());
						this.SetParameter("Duct_H1",h1.ToString());
						this.SetParameter("Duct_Phi2",w2.ToString());
					}
					else
					{
						this.SetParameter("Duct_W2",w1.ToString());
						this.SetParameter("Duct_H2",h1.ToString());
						this.SetParameter("Duct_Phi1",w2.ToString());
					}
				}
			}

			// Length is written on every call, with the string 450.0 used when the key is missing.
			this.SetParameter("Length",@params.GetString("Length","450.0"));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// サイズを文字列に整形する.
		/// </summary>
		private string SizeToString
		{
			// Returns the size text used by FormatedSize, GetParameter and the aggregate rows. An
			// unfixed size always yields the placeholder text, before the ends are even looked at.
			get
			{
				if(this.UnfixedSize)
				{
					return "[サイズ未定]";
				}

				ChainedItem item1=this.get_ChainedItem(1);
				ChainedItem item2=this.get_ChainedItem(2);
				// Both ends and both sizes must exist; otherwise the result is an empty string.
				if((item1!=null)&&(item2!=null)&&(item1.Size!=null)&&(item2.Size!=null))
				{
					// Mixed pairs list the rectangle first with the diameter in brackets: end 1 at
					// 400×300 and end 2 at 250 round give 400×300(250φ), whichever end holds the
					// rectangle.
					if(this.get_ChainedItem(1).Size.IsRectDuctType()
						&&!this.get_ChainedItem(2).Size.IsRectDuctType())
					{
						// 矩形-丸
						return this.get_DuctW(1)+"×"
							+this.get_DuctH(1)+"("
							+this.get_DuctW(2)+"φ)";
					}
					else if(this.get_ChainedItem(2).Size.IsRectDuctType()
						&&!this.get_ChainedItem(1).Size.IsRectDuctType())
					{
						// 丸-矩形
						return this.get_DuctW(2)+"×"
							+this.get_DuctH(2)+"("
							+this.get_DuctW(1)+"φ)";
					}
					
					// Only rect-rect pairs reach this branch, because mixed pairs have already
					// returned. Sizes judged equal through the document's size table print once,
					// as H×W when IsSizeSwap is true and W×H otherwise.
					if(this.get_ChainedItem(1).Size.IsRectDuctType())
					{
						Size size2=this.get_ChainedItem(2).Size;
						if(this.get_ChainedItem(1).Size.IsEquals(size2,Size.GetSizeTable(this.DocumentSettings)))
						{
							if(this.IsSizeSwap())
							{
								return this.get_DuctH(1)+"×"+this.get_DuctW(1);
							}
							else
							{
								return this.get_DuctW(1)+"×"+this.get_DuctH(1);
							}
						}

						// Unequal rectangles print the one with the larger MaxSize first and the
						// other in brackets: 500×300 against 400×200 gives 500×300(400×200). A tie
						// in MaxSize takes the else branch, so end 2 comes first.
						if(this.get_ChainedItem(1).Size.MaxSize>this.get_ChainedItem(2).Size.MaxSize)
						{
							if(this.IsSizeSwap())
							{
								return this.get_DuctH(1)+"×"+this.get_DuctW(1)+"("
									+this.get_DuctH(2)+"×"+this.get_DuctW(2)+")";
							}
							else
							{
								return this.get_DuctW(1)+"×"+this.get_DuctH(1)+"("
									+this.get_DuctW(2)+"×"+this.get_DuctH(2)+")";
							}
						}
						else
						{
							if(this.IsSizeSwap())
							{
								return this.get_DuctH(2)+"×"+this.get_DuctW(2)+"("
									+this.get_DuctH(1)+"×"+this.get_DuctW(1)+")";
							}
							else
							{
								return this.get_DuctW(2)+"×"+this.get_DuctH(2)+"("
									+this.get_DuctW(1)+"×"+this.get_DuctH(1)+")";
							}
						}
					}

					// Round pairs compare Value1 exactly. Equal diameters print once, as 250φ;
					// otherwise the larger one comes first, as 250φ×200φ.
					double d1=this.get_ChainedItem(1).Size.Value1;
					if(d1==this.get_ChainedItem(2).Size.Value1)
					{
						return this.get_DuctW(1)+"φ";
					}

					if(this.get_ChainedItem(1).Size.MaxSize>this.get_ChainedItem(2).Size.MaxSize)
					{
						return this.get_DuctW(1)+"φ×"+this.get_DuctW(2)+"φ";
					}
					else
					{
						return this.get_DuctW(2)+"φ×"+this.get_DuctW(1)+"φ";
					}
				}
				else
				{
					return "";
				}
			}
		}
		
		public string FormatedSize
		{
			get
			{
				// A design symbol shows only its symbol name; any other canvas shows the parts
				// item name, a space, and the size text.
				if(this.IsDesignSymbol())
					return this.DesignSymbolName;

				return this.PartsItemName+" "+this.SizeToString;
			}
		}

		/// <summary>
		/// The default canvas length is kept in the application-wide settings under a fixed key and
		/// reads as 200 until it is set.
		/// </summary>
		public static double DefaultCanvasLength
		{
			get
			{
				string key="StaticSettings.Facility.DuctParameter"
					+"_DefaultCanvasLength";
				return Application.Settings.GetDouble(key, 200);
			}
			set
			{
				string key="StaticSettings.Facility.DuctParameter"
					+"_DefaultCanvasLength";
				Application.Settings.set_Double(key, value);
			}
		}
		
		/// <summary>
		/// The default canvas mode is also an application-wide setting and reads as true until it
		/// is set.
		/// </summary>
		public static bool DefaultCanvasMode
		{
			get
			{
				string key="StaticSettings.Facility.DuctParameter"
					+"_DefaultCanvasMode";
				return Application.Settings.GetBoolean(key, true);
			}
			set
			{
				string key="StaticSettings.Facility.DuctParameter"
					+"_DefaultCanvasMode";
				Application.Settings.set_Boolean(key, value);
			}
		}

		/// <summary>
		/// 管中心を得る.
		/// </summary>
		public override Point MarkPoint
		{
			// Returns the midpoint of the two end points. Both ends must exist, because neither is
			// null-checked before use.
			get
			{
				Point sp=this.get_ChainedItem(1).Point;
				Point ep=this.get_ChainedItem(2).Point;
				GC.KeepAlive(this);
				return (sp+ep)*0.5;
			}
		}

		/// <summary>
		/// The data slots of a canvas.
		/// </summary>
		public static class Param
		{
			/// <summary>The canvas length.</summary>
			public const int Length = 0;
		}

		/// <summary>
		/// Reads and writes data slot 0, the slot named by Param.Length. The cast needs a boxed
		/// double in that slot, which InitializeData and Read put there by seeding 450.0.
		/// </summary>
		public double Length
		{
			get
			{
				return (double)this.get_Data(0);
			}
			set
			{
				this.set_Data(0,value);
			}
		}

		/// <summary>
		/// 部材の中心線上の位置を示すポイントを取得する.
		/// </summary>
		public override Point CenterLinePoint
		{
			// Chooses which end point represents the centre line. In a mixed pair the round end
			// wins. Otherwise an end whose container path reaches a machine wins over the other,
			// then the end with the smaller largest dimension, then the end with the smaller
			// smallest dimension, and the midpoint is used only when all of these tie.
			get
			{
				Point result;
				
				if(this.get_ChainedItem(1).Size.IsRectDuctType()!=this.get_ChainedItem(2).Size.IsRectDuctType())
				{
					if(!this.get_ChainedItem(1).Size.IsRectDuctType())
					{
						result=this.get_ChainedItem(1).Point;
					}
					else
					{
						result=this.get_ChainedItem(2).Point;
					}
				}
				else
				{
					// Each port is checked separately through the container graph. Only when
					// exactly one side ends at a machine or an open end does that side decide the
					// result.
					ContainerNode cnode=this.GetContainerNode();

					bool isEnd1=this.IsCenterLinePointEnd(
						cnode,(short)1);
					
					bool isEnd2=this.IsCenterLinePointEnd(
						cnode,(short)2);

					if(isEnd1!=isEnd2)
					{
						if(isEnd1)
						{
							result=this.get_ChainedItem(1).Point;
						}
						else
						{
							result=this.get_ChainedItem(2).Point;
						}
					}
					else
					{
						double max1=System.Math.Max(this.get_ChainedItem(1).Size.Value1,this.get_ChainedItem(1).Size.Value2);
						double max2=System.Math.Max(this.get_ChainedItem(2).Size.Value1,this.get_ChainedItem(2).Size.Value2);
						double min1=System.Math.Min(this.get_ChainedItem(1).Size.Value1,this.get_ChainedItem(1).Size.Value2);
						double min2=System.Math.Min(this.get_ChainedItem(2).Size.Value1,this.get_ChainedItem(2).Size.Value2);

						// Example: end 1 at 400×300 and end 2 at 500×200 give max1=400 < max2=500,
						// so end 1 is chosen. At 400×300 and 400×200, the max values tie and
						// min1=300 > min2=200 selects end 2.
						if(max1<max2)
						{
							result=this.get_ChainedItem(1).Point;
						}
						else if(max1>max2)
						{
							result=this.get_ChainedItem(2).Point;
						}
						else if(min1<min2)
						{
							result=this.get_ChainedItem(1).Point;
						}
						else if(min1>min2)
						{
							result=this.get_ChainedItem(2).Point;
						}
						else
						{
							result=(this.get_ChainedItem(1).Point+this.get_ChainedItem(2).Point)/2;
						}
					}
				}

				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// dxfのプリミティブ群を取得します.
		/// </summary>
		/// <returns>プリミティブ群</returns>
		public override Primitives GetPrimitives(IDrawingSurface drawingSurface)
		{
			// The order of checks matters: a kinked pair always draws the question-mark shape,
			// whether or not single-line display is in use. After that the code either builds the
			// full 3D body or the single-line symbol.
			Primitives resultPrimitives=null;

			if(this.IsKinkChainedItem(this.ChainedItems))
			{
				return this.GetQuestionPrimitives(drawingSurface);
			}

			if(this.canSingleDepiction(drawingSurface)==false)
			{
				if((this.get_ChainedItem(1)!=null)&&(this.get_ChainedItem(2)!=null))
				{
					SizeType type1=this.get_ChainedItem(1).Size.Type;
					SizeType type2=this.get_ChainedItem(2).Size.Type;
					
					// Round ends of the same type and equal table size, with the end-to-end line
					// parallel to the canvas vector, draw as a plain cylinder. Any other case
					// falls through to the shape chosen below.
					if((type1==type2)&&(!this.get_ChainedItem(1).Size.IsRectDuctType()))
					{
						Size size=this.get_ChainedItem(2).Size;
						if(this.get_ChainedItem(1).Size.IsEquals(size,Size.GetSizeTable(this.DocumentSettings)))
						{
							Point d1=this.Vector;
							Point d2=this.get_ChainedItem(2).Point-this.get_ChainedItem(1).Point;
							if(d2.IsParallel(d1))
							{
								resultPrimitives=this.GetPrimitivesCircleBase(drawingSurface);
							}
						}
					}
					
					// Fallback by shape: both round gives a leaning cylinder, mixed gives the
					// rectangle-to-round body, a RectDuct pair gives the leaning box, and anything
					// else gives the plain cylinder.
					if(resultPrimitives==null)
					{
						if(!this.get_ChainedItem(1).Size.IsRectDuctType()&&!this.get_ChainedItem(2).Size.IsRectDuctType())
						{
							resultPrimitives=this.GetPrimitivesCylinderLean(drawingSurface);
						}
						else if(this.get_ChainedItem(1).Size.IsRectDuctType()&&!this.get_ChainedItem(2).Size.IsRectDuctType()
							||this.get_ChainedItem(2).Size.IsRectDuctType()&&!this.get_ChainedItem(1).Size.IsRectDuctType())
						{
							resultPrimitives=this.GetPrimitivesCubeCylinder(drawingSurface);
						}
						else if(this.get_ChainedItem(1).Size.Type==SizeType.RectDuct)
						{
							resultPrimitives=this.GetPrimitivesBase(drawingSurface);
						}
						else
						{
							resultPrimitives=this.GetPrimitivesCircleBase(drawingSurface);
						}
					}

					if(this.canSingleDepiction(drawingSurface)==true)
					{
						resultPrimitives=this.GetCubeCross(
							resultPrimitives,drawingSurface);
					}

					// Flow arrows are added only when the surface asks for flow, is not of PDF,
					// Facility or Spot type, and FlowDisp is on. Their primitives are merged into
					// the result under their own keys.
					if(drawingSurface.IsNeedFlow 
						&&(drawingSurface.Type!=DrawingSurfaceType.PDF)
						&&(drawingSurface.Type!=DrawingSurfaceType.Facility)
						&&(drawingSurface.Type!=DrawingSurfaceType.Spot)
						&&this.FlowDisp)
					{
						Primitives primitives=this.GetFlowDispPrimitive(drawingSurface);
						if(primitives!=null)
						{
							foreach(string key in primitives.Keys)
							{
								resultPrimitives.Add(key, primitives[key]);
							}
						}
					}
				}
				else
				{
					// A missing end makes the full-shape mode fall back to the question-mark
					// shape.
					return this.GetQuestionPrimitives(drawingSurface);
				}
			}
			else
			{
				// In single-line mode with canvas display turned off, a canvas that is not a
				// design symbol draws only a dummy point at BasePoint when it has no container.
				// Inside a container it returns null and draws nothing.
				if((!this.SingleLineSetting.CanvasDisplay)&&!this.IsDesignSymbol())
				{
					if(this.ContainerID==0)
					{
						resultPrimitives=new Primitives();

						string key="point";
						resultPrimitives.Add(key,this.GetDummyPointPrimitive(this.BasePoint));
					}
					else
					{
						GC.KeepAlive(this);
						return null;
					}
				}
				else
				{
					PartsAlignmentInfo info=this.PartsAlignmentInfo;
					
					PartsItem partsItem=this.GetSymbolPartsItem();
					// A missing symbol parts item, or one with no parts and no property data,
					// draws the question-mark shape instead.
					if((partsItem==null)||(partsItem.Parts.Count==0&&partsItem.IsEmptyPropertyDatas()))
					{
						GC.KeepAlive(this);
						return this.GetQuestionPrimitives(drawingSurface);
					}

					Container container=null;
					ContainerNode node=null;
					bool isFixedPoint=false;
					// GetMarkPoint fills container, node and isFixedPoint by reference. The same
					// container and node are then passed to GetMarkInterpolater, so the scale
					// factor is derived from the same location. A fixed point keeps the factor at
					// 1.0.
					info.Point=this.GetMarkPoint(drawingSurface,ref container,ref node,ref isFixedPoint);

					double interpolater=1.0;
					if(!isFixedPoint)
					{
						interpolater=this.GetMarkInterpolater(drawingSurface,ref container,ref node);
					}

					// When the mark would be too small to show at this scale and factor, only a
					// dummy point at the mark position is returned.
					if(this.IsHideMarkScale(drawingSurface,interpolater))
					{
						Primitives dummyPrimitives=new Primitives();
						dummyPrimitives.Add("DummyPoint",this.GetDummyPointPrimitive(info.Point));
						GC.KeepAlive(this);
						return dummyPrimitives;
					}

					// The symbol scale divides by the surface's transform scale so the mark keeps
					// its size on screen. A mark scale of 1, a TransformScale of 2 and a factor of
					// 1 give info.Scale=0.5.
					double scale=1.0/drawingSurface.TransformScale;
					info.Scale=this.GetMarkScale(drawingSurface)*scale*interpolater;
					info.ScaleX=this.SingleScaleX;
					info.ScaleY=this.SingleScaleY;
					info.ScaleZ=this.SingleScaleZ;

					resultPrimitives=partsItem.GetPrimitives(info,this.ValueParameter,drawingSurface);

					if(resultPrimitives!=null)
					{
						// With the solid-line setting on, every symbol primitive is switched to
						// pen pattern 1.
						if(this.SingleLineSetting.UseSolidLineValve)
						{
							if(resultPrimitives.Count>0)
							{
								foreach(Primitive p in resultPrimitives.Values)
								{
									p.SetPenPattern((short)1);
								}
							}
						}

						// An empty symbol result gets a dummy point at BasePoint, so the returned
						// set is never empty.
						if(resultPrimitives.Count==0)
						{
							string key="point";
							resultPrimitives.Add(key,this.GetDummyPointPrimitive(this.BasePoint));
						}
					}
				}
			}

			// Any path that still holds no primitives ends with the question-mark shape instead of
			// null.
			if(resultPrimitives==null)
			{
				return this.GetQuestionPrimitives(drawingSurface);
			}
			
			return resultPrimitives;
		}
		
		/// <summary>
		/// Rebuilds both ends from an alignment and one size, after a Backup call. Both ends copy
		/// the same size; end 1 faces against info.Vector at info.Point, and end 2 faces along it,
		/// Length further on.
		/// </summary>
		public void SetChainedItem(PartsAlignmentInfo info,Size size)
		{
			this.Backup();

			this.items=new ChainedItems();

			this.PartsAlignmentInfo=info;
			
			ChainedItem item1=new ChainedItem();
			item1.Size.Copy(size);
			item1.Vector=-info.Vector;
			item1.Normal=info.Normal;
			item1.Point=info.Point;
			item1.No=(short)1;
			// MakeChainedItem returns the item to keep, which is why its result replaces item1
			// rather than being discarded.
			item1=this.MakeChainedItem((short)1,item1);
			
			// Ends in the spiral category get the insert type メス; all other ends get an empty
			// insert type.
			if(item1.Size.IsSpiralDuctCategory())
				item1.InsertTypeName="メス";
			else
				item1.InsertTypeName="";

			this.items.Add(item1);
				
			// second item
			ChainedItem item2=new ChainedItem();
			item2.Size.Copy(size);
			item2.Vector=info.Vector;
			item2.Normal=info.Normal;
			item2.Point=info.Point;
			item2.No=(short)2;
			item2=this.MakeChainedItem((short)2,item2);
			
			if(item2.Size.IsSpiralDuctCategory())
				item2.InsertTypeName="メス";
			else
				item2.InsertTypeName="";

			// Example: Length 450, info.Vector (1,0,0) and info.Point at the origin put end 2 at
			// (450,0,0) with item2.Length=450.
			double length=this.Length;
			item2.Length=length;

			Point offset=item2.Vector*length;
			item2.Point+=offset;
			
			this.items.Add(item2);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 配管アイテムを新しく作成するメソッドです.
		/// </summary>
		/// <param name="chains"></param>
		public override void SetChainedItem(ChainedItems chains)
		{
			// Rebuilds the ends from a given chain set after a Backup call. If one end cannot be
			// made, it is rebuilt from the other chain with its vector reversed. If neither can be
			// made, the method returns and leaves the item list empty.
			this.Backup();

			this.items=new ChainedItems();
				
			// first item
			ChainedItem item1=this.MakeChainedItem((short)1,chains[1]);
			ChainedItem item2=this.MakeChainedItem((short)2,chains[2]);

			if(item1==null)
			{
				Message.Debug("キャンバスのチェインアイテム設定がおかしい");
				if(item2==null)
				{
					GC.KeepAlive(this);
					return;
				}

				item1=this.MakeChainedItem((short)1,chains[2]);
				item1.Vector=-item1.Vector;
			}
			else if(item2==null)
			{
				Message.Debug("キャンバスのチェインアイテム設定がおかしい");
				item2=this.MakeChainedItem((short)2,chains[1]);
				item2.Vector=-item2.Vector;
			}

			// End 1 always has zero length; only end 2 carries the canvas length.
			item1.Length=0;
			double length;
			if(item1.Size.IsSpiralDuctCategory())
				item1.InsertTypeName="メス";
			else
				item1.InsertTypeName="";

			this.items.Add(item1);
			
			if(item2.Size.IsSpiralDuctCategory())
				item2.InsertTypeName="メス";
			else
				item2.InsertTypeName="";

			ChainedItem[] chainArray=new ChainedItem[]{item1,item2};
			// End 2 is moved Length along its own vector only when the pair is not kinked. A
			// kinked pair keeps its given positions, and GetPrimitives and IsQuestionParts then
			// treat it as the question-mark case.
			if(!this.IsKinkChainedItem(chainArray))
			{
				length=this.Length;
				item2.Length=length;
				Point offset=item2.Vector*length;
				item2.Point+=offset;
			}
			
			this.items.Add(item2);

			// The single-line lengths are refreshed after both ends are in place, because they
			// depend on the final items.
			this.UpdateChainedItem_SingleLength();
		}

		public override bool SetParameter(string name, string value)
		{
			// Unnumbered height names act on end 1, or on end 2 when end 1 exists and is not
			// RectDuct. GetParameter uses the same rule, so reads and writes of these names refer
			// to the same end.
			int index=1;
			ChainedItem firstChain=this.get_ChainedItem(1);
			if(firstChain!=null&&firstChain.Size!=null)
			{
				if(firstChain.Size.Type!=SizeType.RectDuct)
					index=2;
			}

			// For vertical parts, Height refers to the lower end, and the whole node moves by the
			// difference through NodeMoveOnlyContainer. Heights 1000 and 2500 with value 3000 pick
			// end 1 and move the node by +2000 in Z.
			if(name=="Height")
			{
				if(this.IsVerticalParts()==true)
				{
					int heightIndex=1;
					if(this.get_Height(1)>this.get_Height(2))
						heightIndex=2;

					Point vector=new Point(0.0,0.0,StringConvert.ToDouble(value)-this.get_Height((short)heightIndex));
					this.NodeMoveOnlyContainer(vector);
					return true;
				}

				// Outside the vertical case, a canvas inside a container refuses Height and
				// returns false. A free canvas moves its BasePoint by the Z difference.
				if(this.ContainerID>0)
					return false;

				Point offset=new Point(0.0,0.0,StringConvert.ToDouble(value)-this.get_Height((short)index));
				Point basePoint = this.BasePoint+offset;
				this.BasePoint=basePoint;
				GC.KeepAlive(this);
				return true;
			}

			// Height is handled before the base class so the vertical-part rule applies first.
			// Every other name goes to the base class, and this switch only runs when the base
			// does not take it.
			if(base.SetParameter(name, value))
				return true;

			bool ret=false;
			switch(name)
			{
				case "Length":
				case "Length_L":
					ret=true;
					this.Length=StringConvert.ToDouble(value);
					break;

				case "CanvasLength":
					ret=true;
					this.Length=StringConvert.ToDouble(value);
					break;

				// Both edge-length names add to the one canvas length, and values near zero are
				// ignored: Length 450 with 50 becomes 500.
				case "AddEdgeLength1":
				{
					ret=true;
					double d=StringConvert.ToDouble(value);
					if(!Calc.IsNearZero(d))
						this.Length+=d;
					break;
				}

				case "AddEdgeLength2":
				{
					ret=true;
					double d=StringConvert.ToDouble(value);
					if(!Calc.IsNearZero(d))
						this.Length+=d;
					break;
				}

				// duct parameter
				case "Duct_W":
				// Width names use end 1, or end 2 when the rectangle sits at end 2
				// (IsReverseCubeCylinder). When IsSizeSwap is true they write the height of that
				// end instead of its width.
				case "Duct_W_W1":
				case "Duct_W1":
				{
					ret=true;
					short no=(short)(this.IsReverseCubeCylinder()?2:1);
					if(this.IsSizeSwap())
					{
						this.SetDuctH(value,no);
					}
					else
					{
						this.SetDuctW(value,no);
					}
					break;
				}

				case "Duct_H":
				case "Duct_H_H1":
				case "Duct_H1":
				{
					ret=true;
					short no=(short)(this.IsReverseCubeCylinder()?2:1);
					if(this.IsSizeSwap())
					{
						this.SetDuctW(value,no);
					}
					else
					{
						this.SetDuctH(value,no);
					}
					break;
				}
					
				// Numbered end-2 names mirror the end-1 rule: the target flips to end 1 for a
				// reversed mixed pair, and width and height trade places under IsSizeSwap.
				case "Duct_W2":
				{
					ret=true;
					short no=(short)(this.IsReverseCubeCylinder()?1:2);
					if(this.IsSizeSwap())
					{
						this.SetDuctH(value,no);
					}
					else
					{
						this.SetDuctW(value,no);
					}
					break;
				}
					
				case "Duct_H2":
				{
					ret=true;
					short no=(short)(this.IsReverseCubeCylinder()?1:2);
					if(this.IsSizeSwap())
					{
						this.SetDuctW(value,no);
					}
					else
					{
						this.SetDuctH(value,no);
					}
					break;
				}

				// Unnumbered diameter names target end 1 when both types match or end 1 is not
				// rectangular, and end 2 otherwise, which is the round side of a rectangle-first
				// pair.
				case "Duct_Phi":
				case "Duct_Phi_D2":
				{
					ret=true;
					ChainedItem item1=this.get_ChainedItem(1);
					ChainedItem item2=this.get_ChainedItem(2);
					if((item1!=null)&&(item2!=null)&&(item1.Size.Type==item2.Size.Type))
					{
						this.SetDuctPhi(value,(short)1);
					}
					else if((item1!=null)&&(item1.Size.Type!=SizeType.RectDuct))
					{
						this.SetDuctPhi(value,(short)1);
					}
					else
					{
						this.SetDuctPhi(value,(short)2);
					}
					break;
				}

				case "Duct_Phi1":
				case "Duct_Phi1_D1":
				{
					ret=true;
					short no=(short)(this.IsReverseCubeCylinder()?2:1);
					this.SetDuctPhi(value,no);
					break;
				}
					
				case "Duct_Phi2":
				case "Duct_Phi2_D2":
				{
					ret=true;
					short no=(short)(this.IsReverseCubeCylinder()?1:2);
					this.SetDuctPhi(value,no);
					break;
				}

				case "TopHeight":
					ret=true;
					this.set_TopHeight((short)index,StringConvert.ToDouble(value));
					break;

				case "BottomHeight":
					ret=true;
					this.set_BottomHeight((short)index,StringConvert.ToDouble(value));
					break;

				// On a cylinder canvas, Height1 and Height2 move the whole canvas by the Z
				// difference, or return false inside a container, instead of setting one end's
				// height.
				case "Height1":
					ret=true;
					if(this.IsCylinderCanvas())
					{
						if(this.ContainerID>0)
							return false;

						Point vector=new Point(0.0,0.0,StringConvert.ToDouble(value)-this.get_Height(1));
						Point basePoint = this.BasePoint+vector;
						this.BasePoint=basePoint;
					}
					else
					{
						this.set_Height(1,StringConvert.ToDouble(value));
					}
					break;

				case "Height2":
					ret=true;
					if(this.IsCylinderCanvas())
					{
						if(this.ContainerID>0)
							return false;

						Point vector=new Point(0.0,0.0,StringConvert.ToDouble(value)-this.get_Height(2));
						Point basePoint = this.BasePoint+vector;
						this.BasePoint=basePoint;
					}
					else
					{
						this.set_Height(2,StringConvert.ToDouble(value));
					}
					break;

				// Vertical heights always move the node through NodeMoveOnlyContainer by the
				// difference from that end's current height.
				case "VerticalHeight1":
				{
					ret=true;
					Point vector=new Point(0.0,0.0,StringConvert.ToDouble(value)-this.get_Height(1));
					this.NodeMoveOnlyContainer(vector);
					break;
				}

				case "VerticalHeight2":
				{
					ret=true;
					Point vector=new Point(0.0,0.0,StringConvert.ToDouble(value)-this.get_Height(2));
					this.NodeMoveOnlyContainer(vector);
					break;
				}

				case "TopHeight1":
					ret=true;
					this.set_TopHeight(1,StringConvert.ToDouble(value));
					break;
				case "TopHeight2":
					ret=true;
					this.set_TopHeight(2,StringConvert.ToDouble(value));
					break;
				case "BottomHeight1":
					ret=true;
					this.set_BottomHeight(1,StringConvert.ToDouble(value));
					break;
				case "BottomHeight2":
					ret=true;
					this.set_BottomHeight(2,StringConvert.ToDouble(value));
					break;

				case "TopHeightWithInsulation":
					ret=true;
					this.set_TopHeightWithInsulation((short)index,StringConvert.ToDouble(value));
					break;

				case "BottomHeightWithInsulation":
					ret=true;
					this.set_BottomHeightWithInsulation((short)index,StringConvert.ToDouble(value));
					break;

				case "TopHeight1WithInsulation":
					ret=true;
					this.set_TopHeightWithInsulation(1,StringConvert.ToDouble(value));
					break;
				case "TopHeight2WithInsulation":
					ret=true;
					this.set_TopHeightWithInsulation(2,StringConvert.ToDouble(value));
					break;
				case "BottomHeight1WithInsulation":
					ret=true;
					this.set_BottomHeightWithInsulation(1,StringConvert.ToDouble(value));
					break;
				case "BottomHeight2WithInsulation":
					ret=true;
					this.set_BottomHeightWithInsulation(2,StringConvert.ToDouble(value));
					break;
				
				////////////////////////////////////////////////////////////
				case "Height1_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.SetParameter("Height1",value);
					else
						this.SetParameter("Height2",value);
					break;

				case "Height2_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.SetParameter("Height2",value);
					else
						this.SetParameter("Height1",value);
					break;

				case "VerticalHeight1_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.SetParameter("VerticalHeight1",value);
					else
						this.SetParameter("VerticalHeight2",value);
					break;

				case "VerticalHeight2_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.SetParameter("VerticalHeight2",value);
					else
						this.SetParameter("VerticalHeight1",value);
					break;

				case "TopHeight1_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.SetParameter("TopHeight1",value);
					else
						this.SetParameter("TopHeight2",value);
					break;
				case "TopHeight2_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.SetParameter("TopHeight2",value);
					else
						this.SetParameter("TopHeight1",value);
					break;
				case "BottomHeight1_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.SetParameter("BottomHeight1",value);
					else
						this.SetParameter("BottomHeight2",value);
					break;
				case "BottomHeight2_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.SetParameter("BottomHeight2",value);
					else
						this.SetParameter("BottomHeight1",value);
					break;

				case "TopHeight1WithInsulation_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.SetParameter("TopHeight1WithInsulation",value);
					else
						this.SetParameter("TopHeight2WithInsulation",value);
					break;
				case "TopHeight2WithInsulation_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.SetParameter("TopHeight2WithInsulation",value);
					else
						this.SetParameter("TopHeight1WithInsulation",value);
					break;
				case "BottomHeight1WithInsulation_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.SetParameter("BottomHeight1WithInsulation",value);
					else
						this.SetParameter("BottomHeight2WithInsulation",value);
					break;
				case "BottomHeight2WithInsulation_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.SetParameter("BottomHeight2WithInsulation",value);
					else
						this.SetParameter("BottomHeight1WithInsulation",value);
					break;
				////////////////////////////////////////////////////////////	
			}

			// Names that neither the base class nor any case here handles return false.
			return ret;
		}
		
		public override bool GetParameter(string name, ref string value)
		{
			/////////////////////////////////////////////////////
			// Parse
			string namePrm=StringConvert.GetParameterName(name);
			// GetUnfixedSizeText may rewrite name by reference, and the prefix it returns is
			// passed to every size getter below. It must therefore run before the switches.
			string FixedSizePropertyKeyName=this.GetUnfixedSizeText(ref name);
			/////////////////////////////////////////////////////
			
			switch(name)
			{
				// These size-text names are answered before the base class, so this class's own
				// size text takes precedence for them.
				case "OldFormatedSize":
					value=this.FormatedSize;
					return true;
				case "FormatedSize":
					value=this.FormatedSize;
					return true;
				case "SizeToString":
					value=this.SizeToString;
					return true;
			}

			int index=1;
			ChainedItem firstChain=this.get_ChainedItem(1);
			if(firstChain!=null&&firstChain.Size!=null)
			{
				if(firstChain.Size.Type!=SizeType.RectDuct)
					index=2;
			}
			
			switch(name)
			{
				// Height uses the same end rule as SetParameter, including the lower end for
				// vertical parts, and rounds through Calc.RoundEntity.
				case "Height":
				{
					if(this.IsVerticalParts()==true)
					{
						index=1;
						if(this.get_Height(1)>this.get_Height(2))
							 index=2;
					}

					double d=Calc.RoundEntity(this.get_Height((short)index));
					value=d.ToString();

					GC.KeepAlive(this);
					return true;
				}
				
				// The metre variant scales the rounded value by 0.001, so a height of 2500 reads
				// as 2.5.
				case "Height_Meter":
				{
					if(this.IsVerticalParts()==true)
					{
						index=1;
						if(this.get_Height(1)>this.get_Height(2))
							 index=2;
					}
					double d=Calc.RoundEntity(this.get_Height((short)index));
					d*=0.001;
					value=d.ToString();

					GC.KeepAlive(this);
					return true;
				}

				case "BaseFloorName":
					value=this.get_BaseFloorName((short)index);
					return true;
			}

			// The base class is asked only after Height, Height_Meter and BaseFloorName, so these
			// three names keep the end selection made here.
			if(base.GetParameter(name,ref value))
				return true;

			bool ret=false;
			switch(name)
			{
				case "Length":
				case "Length_L":
					ret=true;
					value=this.Length.ToString();
					break;

				// The tooltip length is rounded to a whole number: 450.4 reads as 450.
				// GetAggregateData relies on this name for its length text.
				case "ToolTipLength":
					ret=true;
					value=Calc.Round(this.Length,0).ToString();
					break;
				
				// duct parameter
				case "Duct_W":
				// The size getters repeat SetParameter's end and width/height mapping, so a value
				// written under a name reads back under the same name.
				case "Duct_W_W1":
				case "Duct_W1":
				{
					ret=true;
					short no=(short)(this.IsReverseCubeCylinder()?2:1);
					if(this.IsSizeSwap())
					{
						value=this.GetDuctH(FixedSizePropertyKeyName,no);
					}
					else
					{
						value=this.GetDuctW(FixedSizePropertyKeyName,no);
					}
					break;
				}
					
				case "Duct_H":
				case "Duct_H_H1":
				case "Duct_H1":
				{
					ret=true;
					short no=(short)(this.IsReverseCubeCylinder()?2:1);
					if(this.IsSizeSwap())
					{
						value=this.GetDuctW(FixedSizePropertyKeyName,no);
					}
					else
					{
						value=this.GetDuctH(FixedSizePropertyKeyName,no);
					}
					break;
				}
					
				case "Duct_W2":
				{
					ret=true;
					short no=(short)(this.IsReverseCubeCylinder()?1:2);
					if(this.IsSizeSwap())
					{
						value=this.GetDuctH(FixedSizePropertyKeyName,no);
					}
					else
					{
						value=this.GetDuctW(FixedSizePropertyKeyName,no);
					}
					break;
				}

				case "Duct_H2":
				{
					ret=true;
					short no=(short)(this.IsReverseCubeCylinder()?1:2);
					if(this.IsSizeSwap())
					{
						value=this.GetDuctW(FixedSizePropertyKeyName,no);
					}
					else
					{
						value=this.GetDuctH(FixedSizePropertyKeyName,no);
					}
					break;
				}

				// The diameter end choice matches SetParameter: end 1 for matching types or a
				// non-rectangular end 1, and end 2 otherwise.
				case "Duct_Phi":
				case "Duct_Phi_D2":
				{
					ChainedItem item1=this.get_ChainedItem(1);
					ChainedItem item2=this.get_ChainedItem(2);
					if((item1!=null)&&(item2!=null)&&(item1.Size.Type==item2.Size.Type))
					{
						value=this.GetDuctPhi(FixedSizePropertyKeyName,(short)1);
					}
					else if((item1!=null)&&(item1.Size.Type!=SizeType.RectDuct))
					{
						value=this.GetDuctPhi(FixedSizePropertyKeyName,(short)1);
					}
					else
					{
						value=this.GetDuctPhi(FixedSizePropertyKeyName,(short)2);
					}
					ret=true;
					break;
				}

				case "Duct_Phi1":
				case "Duct_Phi1_D1":
				{
					ret=true;
					short no=(short)(this.IsReverseCubeCylinder()?2:1);
					value=this.GetDuctPhi(FixedSizePropertyKeyName,no);
					break;
				}
				
				case "Duct_Phi2":
				case "Duct_Phi2_D2":
				{
					ret=true;
					short no=(short)(this.IsReverseCubeCylinder()?1:2);
					value=this.GetDuctPhi(FixedSizePropertyKeyName,no);
					break;
				}
					
				// end duct parameter

				case "TopHeight":
				{
					ret=true;
					double d=Calc.RoundEntity(this.get_TopHeight((short)index));
					value=d.ToString();
					break;
				}

				case "BottomHeight":
				{
					ret=true;
					double d=Calc.RoundEntity(this.get_BottomHeight((short)index));
					value=d.ToString();
					break;
				}

				case "TopHeight_Meter":
				{
					ret=true;
					double d=Calc.RoundEntity(this.get_TopHeight((short)index));
					d*=0.001;
					value=d.ToString();
					break;
				}

				case "BottomHeight_Meter":
				{
					ret=true;
					double d=Calc.RoundEntity(this.get_BottomHeight((short)index));
					d*=0.001;
					value=d.ToString();
					break;
				}

				case "Height1":
				case "VerticalHeight1":
				{
					ret=true;
					double d=Calc.RoundEntity(this.get_Height(1));
					value=d.ToString();
					break;
				}

				case "Height2":
				case "VerticalHeight2":
				{
					ret=true;
					double d=Calc.RoundEntity(this.get_Height(2));
					value=d.ToString();
					break;
				}
				
				case "TopHeight1":
				{
					ret=true;
					double d=Calc.RoundEntity(this.get_TopHeight(1));
					value=d.ToString();
					break;
				}
				case "TopHeight2":
				{
					ret=true;
					double d=Calc.RoundEntity(this.get_TopHeight(2));
					value=d.ToString();
					break;
				}
				case "BottomHeight1":
				{
					ret=true;
					double d=Calc.RoundEntity(this.get_BottomHeight(1));
					value=d.ToString();
					break;
				}
				case "BottomHeight2":
				{
					ret=true;
					double d=Calc.RoundEntity(this.get_BottomHeight(2));
					value=d.ToString();
					break;
				}
				case "TopHeightWithInsulation":
				{
					ret=true;
					double d=Calc.RoundEntity(this.get_TopHeightWithInsulation((short)index));
					value=d.ToString();
					break;
				}

				case "BottomHeightWithInsulation":
				{
					ret=true;
					double d=Calc.RoundEntity(this.get_BottomHeightWithInsulation((short)index));
					value=d.ToString();
					break;
				}
				case "TopHeight1WithInsulation":
				{
					ret=true;
					double d=Calc.RoundEntity(this.get_TopHeightWithInsulation(1));
					value=d.ToString();
					break;
				}
				case "TopHeight2WithInsulation":
				{
					ret=true;
					double d=Calc.RoundEntity(this.get_TopHeightWithInsulation(2));
					value=d.ToString();
					break;
				}
				case "BottomHeight1WithInsulation":
				{
					ret=true;
					double d=Calc.RoundEntity(this.get_BottomHeightWithInsulation(1));
					value=d.ToString();
					break;
				}
				case "BottomHeight2WithInsulation":
				{
					ret=true;
					double d=Calc.RoundEntity(this.get_BottomHeightWithInsulation(2));
					value=d.ToString();
					break;
				}

				case "BaseFloorName1":
					ret=true;
					value=this.get_BaseFloorName(1);
					break;

				case "BaseFloorName2":
					ret=true;
					value=this.get_BaseFloorName(2);
					break;
				
				////////////////////////////////////////////////////////
				case "Height1_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.GetParameter("Height1",ref value);
					else
						this.GetParameter("Height2",ref value);
					break;

				case "Height2_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.GetParameter("Height2",ref value);
					else
						this.GetParameter("Height1",ref value);
					break;
				
				case "VerticalHeight1_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.GetParameter("VerticalHeight1",ref value);
					else
						this.GetParameter("VerticalHeight2",ref value);
					break;

				case "VerticalHeight2_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.GetParameter("VerticalHeight2",ref value);
					else
						this.GetParameter("VerticalHeight1",ref value);
					break;

				case "TopHeight1_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.GetParameter("TopHeight1",ref value);
					else
						this.GetParameter("TopHeight2",ref value);
					break;
					
				case "TopHeight2_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.GetParameter("TopHeight2",ref value);
					else
						this.GetParameter("TopHeight1",ref value);
					break;

				case "BottomHeight1_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.GetParameter("BottomHeight1",ref value);
					else
						this.GetParameter("BottomHeight2",ref value);
					break;

				case "BottomHeight2_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.GetParameter("BottomHeight2",ref value);
					else
						this.GetParameter("BottomHeight1",ref value);
					break;

				case "TopHeight1WithInsulation_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.GetParameter("TopHeight1WithInsulation",ref value);
					else
						this.GetParameter("TopHeight2WithInsulation",ref value);
					break;
					
				case "TopHeight2WithInsulation_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.GetParameter("TopHeight2WithInsulation",ref value);
					else
						this.GetParameter("TopHeight1WithInsulation",ref value);
					break;

				case "BottomHeight1WithInsulation_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.GetParameter("BottomHeight1WithInsulation",ref value);
					else
						this.GetParameter("BottomHeight2WithInsulation",ref value);
					break;

				case "BottomHeight2WithInsulation_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.GetParameter("BottomHeight2WithInsulation",ref value);
					else
						this.GetParameter("BottomHeight1WithInsulation",ref value);
					break;

				case "BaseFloorName1_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.GetParameter("BaseFloorName1",ref value);
					else
						this.GetParameter("BaseFloorName2",ref value);
					break;
				
				case "BaseFloorName2_Flow":
					ret=true;
					if(this.IsReverseFlowDirection())
						this.GetParameter("BaseFloorName2",ref value);
					else
						this.GetParameter("BaseFloorName1",ref value);
					break;

				////////////////////////////////////////////////////////
				default:
				{
					// Names outside the fixed list are matched on their parsed parameter name. The
					// OnLine names take a ratio from the first bracketed argument, and OnLineRidge
					// also takes an angle from the second.
					switch(namePrm)
					{
						case "OnLineTopCenter":
						{
							ret=true;
							double ratio=StringConvert.GetParameterBracketToDouble(name,0);
							Point p=this.get_OnLineTopCenter(ratio);
							value=p.ToString();
							break;
						}

						case "OnLineBottomCenter":
						{
							ret=true;
							double ratio=StringConvert.GetParameterBracketToDouble(name,0);
							Point p=this.get_OnLineBottomCenter(ratio);
							value=p.ToString();
							break;
						}

						case "OnLineRightCenter":
						{
							ret=true;
							double ratio=StringConvert.GetParameterBracketToDouble(name,0);
							Point p=this.get_OnLineRightCenter(ratio);
							value=p.ToString();
							break;
						}

						case "OnLineLeftCenter":
						{
							ret=true;
							double ratio=StringConvert.GetParameterBracketToDouble(name,0);
							Point p=this.get_OnLineLeftCenter(ratio);
							value=p.ToString();
							break;
						}

						case "OnLine":
						{
							ret=true;
							double ratio=StringConvert.GetParameterBracketToDouble(name,0);
							Point p=this.get_OnLine(ratio);
							value=p.ToString();
							break;
						}

						case "OnLineRidge":
						{
							ret=true;
							double ratio=StringConvert.GetParameterBracketToDouble(name,0);
							double angle=StringConvert.GetParameterBracketToDouble(name,1);
							Point p=this.get_OnLineRidge(ratio,angle);
							value=p.ToString();
							break;
						}
												
						// These names and angles match the keys that CreateSearchPoints registers,
						// which lets MeasureMove turn a snapped point name back into a coordinate
						// through GetParameter. UpperPoint names read the lower circumference and
						// LowerPoint names read the upper one, in the same pairing used there.
						case "UpperPoint1":
							ret=true;
							value=this.get_OnLineCircumOfLower(0).ToString();
							break;

						case "UpperPoint2":
							ret=true;
							value=this.get_OnLineCircumOfLower(90).ToString();
							break;

						case "UpperPoint3":
							ret=true;
							value=this.get_OnLineCircumOfLower(180).ToString();
							break;

						case "UpperPoint4":
							ret=true;
							value=this.get_OnLineCircumOfLower(270).ToString();
							break;

						case "LowerPoint1":
							ret=true;
							value=this.get_OnLineCircumOfUpper(0).ToString();
							break;

						case "LowerPoint2":
							ret=true;
							value=this.get_OnLineCircumOfUpper(90).ToString();
							break;

						case "LowerPoint3":
							ret=true;
							value=this.get_OnLineCircumOfUpper(180).ToString();
							break;

						case "LowerPoint4":
							ret=true;
							value=this.get_OnLineCircumOfUpper(270).ToString();
							break;
					}
					break;
				}
			}

			GC.KeepAlive(this);
			return ret;
		}
		
		public override bool CheckParameters(StringCollection errs)
		{
			return base.CheckParameters (errs);
		}
		
		public override string EntityType
		{
			get
			{
				return EntityTypeName;
			}
		}

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// Adds the canvas length to the base property list and removes the three hatch
			// properties, then adds size and height properties that depend on the pair's shape.
			StringCollection list=base.GetPropertyIDs(arg);
			list.Add("Duct.Length_L");
			
			list.Remove("Design.HatchStyleType"); //ハッチスタイルタイプ　削除
			list.Remove("Design.HatchPitch"); //ハッチピッチ　削除
			list.Remove("Design.HatchWidth"); //ハッチ幅　削除
			
			ChainedItem item1=this.get_ChainedItem(1);
			ChainedItem item2=this.get_ChainedItem(2);

			if((item1!=null)&&(item2!=null))
			{
				// Mixed pairs show rectangle sizes plus one diameter. The rectangular end gets top
				// and bottom heights and the round end a single height; which flow end that is
				// follows from whether the flow reversal differs from the rectangle-at-end-2
				// reversal.
				if(item1.Size.IsRectDuctType()!=item2.Size.IsRectDuctType())
				{
					list.Add("Route.Duct_W");
					list.Add("Route.Duct_H");
					list.Add("Route.Duct_W_W1");
					list.Add("Route.Duct_H_H1");
					list.Add("Route.Duct_Phi_D2");

					if(this.IsReverseFlowDirection()!=this.IsReverseCubeCylinder())
					{
						list.Add("Route.TopHeight1_Flow");	//上端高さ(始点)
						list.Add("Route.BottomHeight1_Flow");	//下端高さ(始点)
						list.Add("Route.Height2_Flow");					//高さ(終点)
					}
					else
					{
						list.Add("Route.Height1_Flow");				//高さ(始点)
						list.Add("Route.TopHeight2_Flow");	//上端高さ(終点)
						list.Add("Route.BottomHeight2_Flow");	//下端高さ(終点)
					}

					// Insulated heights are offered only when the insulation thickness is not near
					// zero.
					if(!Calc.IsNearZero(this.InsulationThickness))
					{
						if(this.IsReverseFlowDirection()!=this.IsReverseCubeCylinder())
						{
							list.Add("Route.TopHeight1WithInsulation_Flow");//保温込み上端高さ(始点)
							list.Add("Route.BottomHeight1WithInsulation_Flow");//保温込み下端高さ(始点)
						}
						else
						{						
							list.Add("Route.TopHeight2WithInsulation_Flow");//保温込み上端高さ(終点)
							list.Add("Route.BottomHeight2WithInsulation_Flow");//保温込み下端高さ(終点)
						}
					}
				}
				else if(item1.Size.IsRectDuctType()&&item2.Size.IsRectDuctType())
				{
					list.Add("Route.Duct_W");
					list.Add("Route.Duct_H");
					list.Add("Route.Duct_W1");
					list.Add("Route.Duct_H1");
					list.Add("Route.Duct_W2");
					list.Add("Route.Duct_H2");
					list.Add("Route.TopHeight1_Flow");	//上端高さ(始点)
					list.Add("Route.BottomHeight1_Flow");	//下端高さ(始点)
					list.Add("Route.TopHeight2_Flow");	//上端高さ(終点)
					list.Add("Route.BottomHeight2_Flow");	//下端高さ(終点)

					if(!Calc.IsNearZero(this.InsulationThickness))
					{
						list.Add("Route.TopHeight1WithInsulation_Flow");//保温込み上端高さ(始点)
						list.Add("Route.BottomHeight1WithInsulation_Flow");//保温込み下端高さ(始点)
						list.Add("Route.TopHeight2WithInsulation_Flow");//保温込み上端高さ(終点)
						list.Add("Route.BottomHeight2WithInsulation_Flow");//保温込み下端高さ(終点)
					}
				}
				else if(!item1.Size.IsRectDuctType()&&!item2.Size.IsRectDuctType())
				{
					list.Add("Route.Duct_Phi");
					list.Add("Route.Duct_Phi1_D1");
					list.Add("Route.Duct_Phi2_D2");
					list.Add("Route.Height1_Flow");				//高さ(始点)
					list.Add("Route.Height2_Flow");				//高さ(終点)
				}

				// Vertical parts swap the plain flow heights for the vertical ones, matching the
				// names that SetParameter moves with NodeMoveOnlyContainer.
				if(this.IsVerticalParts()==true)
				{
					list.Remove("Route.Height1_Flow");
					list.Remove("Route.Height2_Flow");
					list.Add("Route.VerticalHeight1_Flow");
					list.Add("Route.VerticalHeight2_Flow");
				}
			}

			GC.KeepAlive(this);
			return base.UnionExternalPartsPropertyIDs(list);
		}

		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			// Only IDs the base class reports as None are reconsidered here. The listed size and
			// height IDs become Normal, base floor names and fabrication numbering become
			// ReadOnly, and other None IDs are returned unchanged.
			DbEntity.PropertyState state=base.GetPropertyState(propertyID);
			if(state==DbEntity.PropertyState.None)
			{
				switch(propertyID)
				{
					case "Duct.Length":
					case "Duct.Length_L":
						state=DbEntity.PropertyState.Normal;
						break;
					case "Route.Duct_W":
					case "Route.Duct_W_W1":
					case "Route.Duct_H":
					case "Route.Duct_H_H1":
					case "Route.Duct_W1":
					case "Route.Duct_H1":
					case "Route.Duct_W2":
					case "Route.Duct_H2":
					{
						state=DbEntity.PropertyState.Normal;
						break;
					}

					case "Route.Duct_Phi":
					case "Route.Duct_Phi_D2":
					case "Route.Duct_Phi1":
					case "Route.Duct_Phi1_D1":
					case "Route.Duct_Phi2":
					case "Route.Duct_Phi2_D2":
					{
						state=DbEntity.PropertyState.Normal;
						break;
					}

					case "Route.TopHeight":
					    state = DbEntity.PropertyState.Normal;
					    break;

					case "Route.BottomHeight":
                        state = DbEntity.PropertyState.Normal;
                        break;

                    case "Route.Height1_Flow": //高始
						state=DbEntity.PropertyState.Normal;
						break;

					case "Route.Height2_Flow": //高終
                        state = DbEntity.PropertyState.Normal;
                        break;

					case "Route.VerticalHeight1_Flow": //高始
						state=DbEntity.PropertyState.Normal;
						break;

					case "Route.VerticalHeight2_Flow": //高終
                        state = DbEntity.PropertyState.Normal;
                        break;

					case "Route.TopHeight1_Flow": //上始
                        state = DbEntity.PropertyState.Normal;
                        break;
					case "Route.TopHeight2_Flow": //上終
                        state = DbEntity.PropertyState.Normal;
                        break;
 
					case "Route.BottomHeight1_Flow": //下始
                        state = DbEntity.PropertyState.Normal;
                        break;
					case "Route.BottomHeight2_Flow": //下終
                        state = DbEntity.PropertyState.Normal;
                        break;

					case "Route.TopHeightWithInsulation":
                        state = DbEntity.PropertyState.Normal;
                        break;
                    case "Route.BottomHeightWithInsulation":
                        state = DbEntity.PropertyState.Normal;
                        break;

                    case "Route.TopHeight1WithInsulation_Flow": //上始
                        state = DbEntity.PropertyState.Normal;
                        break;
					case "Route.TopHeight2WithInsulation_Flow": //上終
                        state = DbEntity.PropertyState.Normal;
                        break;
 
					case "Route.BottomHeight1WithInsulation_Flow": //下始
                        state = DbEntity.PropertyState.Normal;
                        break;
					case "Route.BottomHeight2WithInsulation_Flow": //下終
                        state = DbEntity.PropertyState.Normal;
                        break;

					case "Route.BaseFloorName1_Flow":
					case "Route.BaseFloorName2_Flow":
					case "Fabricate.NumberingIndividualName":
					case "Fabricate.NumberingIndividualNumber":
					case "Fabricate.NumberingFabricateName":
					case "Fabricate.NumberingFabricateNumber":
					case "Fabricate.NumberingPrefabName":
					case "Fabricate.NumberingPrefabNumber":
						state=DbEntity.PropertyState.ReadOnly;
						return state;
					default:
						return state;
				}//switch
			}
			else if(state!=DbEntity.PropertyState.Normal)
			{
				return state;
			}

			// A Normal state for a Parts. ID is finally replaced by the external parts' own state
			// for that property.
			if(propertyID.StartsWith("Parts."))
			{
				state=this.GetExternalPartsPropertyState(propertyID,DbEntity.PropertyState.Normal);
			}

			return state;
		}
		
		public override string GetExpSelGroup()
		{
			return this.EntityType;
		}

		public override string GetExpSelItem()
		{
			// Joins the entity type, the sizes of each end and the length with backslashes, giving
			// two values for a rectangular end and one otherwise. Rect 400×300 to round 250 at
			// length 450 gives type\400\300\250\450.
			string item=this.EntityType;
			if(this.get_ChainedItem(1)!=null)
			{
				if(this.get_ChainedItem(1).Size.IsRectDuctType())
				{
					item=item+"\\"+this.get_ChainedItem(1).Size.Value1;
					item=item+"\\"+this.get_ChainedItem(1).Size.Value2;
				}
				else
				{
					item=item+"\\"+this.get_ChainedItem(1).Size.Value1;
				}
			}

			if(this.get_ChainedItem(2)!=null)
			{
				if(this.get_ChainedItem(2).Size.IsRectDuctType())
				{
					item=item+"\\"+this.get_ChainedItem(2).Size.Value1;
					item=item+"\\"+this.get_ChainedItem(2).Size.Value2;
				}
				else
				{
					item=item+"\\"+this.get_ChainedItem(2).Size.Value1;
				}
			}
			
			item=item+"\\"+this.Length;

			GC.KeepAlive(this);
			return item;
		}

		/// <summary>
		/// クリエイトサーチポイント.
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Starts from the base snap points and adds canvas-specific points by shape. chk1
			// marks a rect-rect pair and chk2 a round-round pair, so mixed pairs have both false.
			// Missing ends make it return null.
			SearchPoints points=base.CreateSearchPoints(drawingSurface);
						
			ChainedItem item1=this.items[1];
			ChainedItem item2=this.items[2];

			if((item1!=null)&&(item2!=null))
			{
				// 矩形-矩形
				bool chk1=false;
				// 丸-丸
				bool chk2=false;

				if(this.get_ChainedItem(1).Size.IsRectDuctType())
				{
					if(this.get_ChainedItem(2).Size.IsRectDuctType())
					{
						chk1=true;
					}
				}

				if(!this.get_ChainedItem(1).Size.IsRectDuctType())
				{
					if(!this.get_ChainedItem(2).Size.IsRectDuctType())
					{
						chk2=true;
					}
				}

				// The decision uses end 1's vector after the surface transform, so the same canvas
				// can offer different snap points in different views.
				Point refVec=this.get_ChainedItem(1).Vector;
				if(drawingSurface!=null)
				{
					refVec*=drawingSurface.TransformMatrix;
				}

				if(!refVec.IsNearXY())
				{
					// In single-line mode, or for a mixed pair, only the axis line from end 1 to
					// end 2 is offered.
					if(this.canSingleDepiction(drawingSurface)||(chk1==false&&chk2==false))
					{
						points.AddOnLine("OnLine",item1.Point,item2.Point,drawingSurface);
					}
					else if(chk2==true)
					{
						// For round pairs, vec is the on-screen perpendicular of the chain vector,
						// mapped back to world space. Its angle around the axis picks the two
						// silhouette ridges, ang1 and ang1+180, both rounded. ang1=350 gives
						// ang2=Revise360(530)=170.
						Point vec=item1.YVector;
						
						if(drawingSurface!=null)
						{
							Point chainVec=item1.Vector;
							chainVec*=drawingSurface.TransformMatrix;
							vec=chainVec.Vertical();
							vec*=drawingSurface.TransformReverseMatrix;
						}

						Point yVec=item1.YVector;
						double ang1=Plane.GetAngle(Point.Empty,item1.Vector,yVec,vec);
						ang1=Angle.Revise360(ang1);
						double ang2=Angle.Revise360(ang1+180);
						ang1=Calc.Round(ang1);
						ang2=Calc.Round(ang2);
						
						Point p2=this.get_OnLineCircumOfUpper(ang1);
						Point p1=this.get_OnLineCircumOfLower(ang1);
						ValleLia.Math.Line line1=new ValleLia.Math.Line(p1,p2);
						points.AddOnLine(PrmName.get_OnLineRidges(ang1), line1, drawingSurface);
						
						Point p4=this.get_OnLineCircumOfUpper(ang2);
						Point p3=this.get_OnLineCircumOfLower(ang2);
						ValleLia.Math.Line line2=new ValleLia.Math.Line(p3,p4);
						points.AddOnLine(PrmName.get_OnLineRidges(ang2), line2, drawingSurface);
						
						points.AddOnLine("OnLine",item1.Point,item2.Point,drawingSurface);
					}
					else
					{
						// Rectangular pairs get four face-centre lines only when the canvas is
						// straight and both ends are the same size; otherwise no extra lines are
						// added.
						Point line=item2.Point-item1.Point;
						if(item1.Vector.IsParallel(line)&&item1.IsEqualsSize(item2,null))
						{
							points.AddOnLine("OnLineTopCenter",this.get_OnLineTopCenter(0),this.get_OnLineTopCenter(1),drawingSurface);
							points.AddOnLine("OnLineBottomCenter",this.get_OnLineBottomCenter(0),this.get_OnLineBottomCenter(1),drawingSurface);
							points.AddOnLine("OnLineRightCenter",this.get_OnLineRightCenter(0),this.get_OnLineRightCenter(1),drawingSurface);
							points.AddOnLine("OnLineLeftCenter",this.get_OnLineLeftCenter(0),this.get_OnLineLeftCenter(1),drawingSurface);
						}
					}
				}
				else if(chk2==true)
				{
					// When the transformed vector is near the XY plane, a round pair offers the
					// four quarter points on each end circle under the UpperPoint and LowerPoint
					// names that GetParameter resolves.
					Point cp1=this.get_OnLineCircumOfLower(0);
					points.AddPoint("UpperPoint1", cp1, drawingSurface);

					Point cp2=this.get_OnLineCircumOfLower(90);
					points.AddPoint("UpperPoint2", cp2, drawingSurface);

					Point cp3=this.get_OnLineCircumOfLower(180);
					points.AddPoint("UpperPoint3", cp3, drawingSurface);

					Point cp4=this.get_OnLineCircumOfLower(270);
					points.AddPoint("UpperPoint4", cp4, drawingSurface);
											
					Point cp5=this.get_OnLineCircumOfUpper(0);
					points.AddPoint("LowerPoint1", cp5, drawingSurface);

					Point cp6=this.get_OnLineCircumOfUpper(90);
					points.AddPoint("LowerPoint2", cp6, drawingSurface);

					Point cp7=this.get_OnLineCircumOfUpper(180);
					points.AddPoint("LowerPoint3", cp7, drawingSurface);

					Point cp8=this.get_OnLineCircumOfUpper(270);
					points.AddPoint("LowerPoint4", cp8, drawingSurface);
				}

				GC.KeepAlive(this);
				return points;
			}
			
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// 配置するパーツの各高さごとの探査ポイントの配列を取得する.
		/// </summary>
		/// <param name="viewport"></param>
		/// <param name="alignmentKey"></param>
		/// <param name="alignmentHeight"></param>
		/// <returns></returns>
		public override SpotCreateAlignmentItem[] GetAlignmentItems(
			Viewport viewport,
			string alignmentKey,
			SpotCreateAlignmentHeights alignmentHeight)
		{
			// Design symbols use the base alignment points. For other canvases, both ends must
			// exist, or the method returns null.
			if(this.IsDesignSymbol())
			{
				return base.GetAlignmentItems(viewport,alignmentKey,alignmentHeight);
			}

			if((this.get_ChainedItem(1)!=null)&&(this.get_ChainedItem(2)!=null))
			{
				SpotCreateAlignmentItems items=new SpotCreateAlignmentItems();

				Point basePoint=this.get_ChainedItem(1).Point;
				Point endPoint=this.get_ChainedItem(2).Point;

				Point normal=this.get_ChainedItem(2).YVector;
				Point vector=this.get_ChainedItem(2).Vector;
				Point secondNormal=this.get_ChainedItem(2).Normal;
				Point zAxis=Point.ZVector;

				// isDetail is set unless the canvas runs along Z, or its vector's Z component
				// outweighs the Z components of both end-2 normals. In other words, a duct that is
				// mostly horizontal is aligned in detail.
				bool isDetail=false;
				if(!zAxis.IsParallel(vector))
				{
					double z=vector.Z;

					if(!(System.Math.Abs(z)>System.Math.Abs(normal.Z)
						&&System.Math.Abs(z)>System.Math.Abs(secondNormal.Z)))
					{
						isDetail=true;
					}
				}

				if(isDetail)
				{
					// The plane normal is flipped to point upward, so Upper always adds half the
					// section and Lower always subtracts it.
					Point planeNormal=this.Normal;
					Point zVec=Point.ZVector;
					if(planeNormal.ComponentsOfVector(zVec)<0)
						planeNormal.Reverse();

					if(alignmentHeight==SpotCreateAlignmentHeights.Upper)
					{
						// Half the section height is Value2 for a rectangle and Value1 for a round
						// end. A 400×300 rectangle raises the base point by 150 for Upper
						// alignment.
						if(this.get_ChainedItem(1).Size.IsRectDuctType())
						{
							Point offset=planeNormal*this.get_ChainedItem(1).Size.Value2*0.5;
							basePoint+=offset;
						}
						else
						{
							Point offset=planeNormal*this.get_ChainedItem(1).Size.Value1*0.5;
							basePoint+=offset;
						}

						if(this.get_ChainedItem(2).Size.IsRectDuctType())
						{
							Point offset=planeNormal*this.get_ChainedItem(2).Size.Value2*0.5;
							endPoint+=offset;
						}
						else
						{
							Point offset=planeNormal*this.get_ChainedItem(2).Size.Value1*0.5;
							endPoint+=offset;
						}
					}
					else if(alignmentHeight==SpotCreateAlignmentHeights.Lower)
					{
						if(this.get_ChainedItem(1).Size.IsRectDuctType())
						{
							Point offset=planeNormal*this.get_ChainedItem(1).Size.Value2*0.5;
							basePoint-=offset;
						}
						else
						{
							Point offset=planeNormal*this.get_ChainedItem(1).Size.Value1*0.5;
							basePoint-=offset;
						}

						if(this.get_ChainedItem(2).Size.IsRectDuctType())
						{
							Point offset=planeNormal*this.get_ChainedItem(2).Size.Value2*0.5;
							endPoint-=offset;
						}
						else
						{
							Point offset=planeNormal*this.get_ChainedItem(2).Size.Value1*0.5;
							endPoint-=offset;
						}
					}
					
					items.AddItem(1,basePoint);

					// only rect size
					if(this.get_ChainedItem(1).Size.IsRectDuctType())
					{
						// Rectangular ends also offer both side edges at half the width (Value1)
						// along the end's YVector.
						Point offset1=this.get_ChainedItem(1).YVector*this.get_ChainedItem(1).Size.Value1*0.5;
						Point p=basePoint+offset1;
						items.AddItem(0,p);
						Point offset2=this.get_ChainedItem(1).YVector*this.get_ChainedItem(1).Size.Value1*0.5;
						p=basePoint-offset2;
						items.AddItem(0,p);
					}

					// The midpoint of the two ends is offered only when both ends are of the same
					// kind.
					if(this.get_ChainedItem(1).Size.IsRectDuctType()
						==this.get_ChainedItem(2).Size.IsRectDuctType())
					{
						// center point
						Point p=(basePoint+endPoint)/2;
						items.AddItem(0,p);
					}
					
					items.AddItem(2,endPoint);

					// only rect size
					if(this.get_ChainedItem(2).Size.IsRectDuctType())
					{
						Point offset1=this.get_ChainedItem(2).YVector*this.get_ChainedItem(2).Size.Value1*0.5;
						Point p=endPoint+offset1;
						items.AddItem(0,p);
						Point offset2=this.get_ChainedItem(2).YVector*this.get_ChainedItem(2).Size.Value1*0.5;
						p=endPoint-offset2;
						items.AddItem(0,p);
					}
				}
				else
				{
					// For steep or vertical canvases, Upper picks the higher end and Lower the
					// lower end. The Connect key uses end 1, and any other key uses the midpoint.
					if(alignmentHeight==SpotCreateAlignmentHeights.Upper)
					{
						if(basePoint.Z>endPoint.Z)
							items.AddItem(1,basePoint);
						else
							items.AddItem(2,endPoint);
					}
					else if(alignmentHeight==SpotCreateAlignmentHeights.Lower)
					{
						if(basePoint.Z<endPoint.Z)
							items.AddItem(1,basePoint);
						else
							items.AddItem(2,endPoint);
					}
					else if(alignmentKey=="Connect")
					{
						items.AddItem(0,basePoint);
					}
					else
					{
						Point p=(basePoint+endPoint)*0.5;
						items.AddItem(0,p);
					}
				}

				GC.KeepAlive(this);
				return items.ToArray();
			}
			
			return null;
		}

		/// <summary>
		/// トラッカー配列を作成.
		/// </summary>
		/// <param name="drawingSurface">サーフェイス</param>
		/// <returns>作成したトラッカー配列</returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			// A canvas that fails its own parameter check gets no trackers at all.
			if(this.CheckParameters(null)==false)
				return null;

			Trackers trackers=base.CreateTrackers(drawingSurface);
			if(trackers==null)
				trackers=new Trackers();

			// Offset, sub-move and on-axis trackers are added only for the full shape, not in
			// single-line display.
			if(this.canSingleDepiction(drawingSurface)==false)
			{
				this.OffsetPipeCreateTracker(trackers,drawingSurface);

				Tracker subMoveTracker=this.CreateSubMoveTracker(drawingSurface);
				if(subMoveTracker!=null)
				{
					trackers.Add(subMoveTracker);
				}

				Trackers modifyPointTrackers=this.CreateModifyOnAxisTrackers(drawingSurface);
				if(modifyPointTrackers!=null)
				{
					if(modifyPointTrackers.Count>0)
					{
						foreach(Tracker modifyPointTracker in modifyPointTrackers.List)
						{
							trackers.Add(modifyPointTracker);
						}
					}
				}
			}

			GC.KeepAlive(this);
			return trackers;
		}

		/// <summary>
		/// 寸法による移動.
		/// </summary>
		/// <param name="arg">寸法の引数情報</param>
		/// <returns>移動できれば正常</returns>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			// Moves the canvas so the rectangle spanned by its length and end-1 size satisfies the
			// measured distance. Identical point names, unknown names and any axis other than X
			// return false.
			if(arg.BasePointName==arg.MovePointName)
			{
				GC.KeepAlive(this);
				return false;
			}

			// Backup runs before the names are checked, so a call that later returns false has
			// still taken a backup.
			this.Backup();

			string value=null;
			if(!this.GetParameter(arg.BasePointName,ref value))
			{
				GC.KeepAlive(this);
				return false;
			}
			// The point names are the snap-point names that GetParameter resolves, and Point.Parse
			// converts the returned text back into a coordinate.
			Point basePoint=Point.Parse(value);

			if(!this.GetParameter(arg.MovePointName,ref value))
			{
				GC.KeepAlive(this);
				return false;
			}
			Point movePoint=Point.Parse(value);

			if(arg.GetAxisType(this.Normal,this.Vector)!=MeasureArg.AxisTypes.AXIS_X)
			{
				GC.KeepAlive(this);
				return false;
			}

			ValleLia.Math.Rectangle rect=new ValleLia.Math.Rectangle();
			Point offsetNormal=this.Normal*this.get_ChainedItem(1).Size.Value1*0.5;
			Point offsetVector=this.Vector*this.Length*0.5;
			// The rectangle's centre lies half the length along Vector from BasePoint and half the
			// end-1 Value1 back along Normal. Its width is the length and its height is that
			// Value1.
			rect.Center=this.BasePoint+offsetVector-offsetNormal;
			rect.Width=this.Length;
			rect.Height=this.get_ChainedItem(1).Size.Value1;
			rect.Normal=this.Normal;
			rect.Vector=this.Vector;

			if(!arg.MeasureMoveRectangle(ref rect,basePoint,movePoint))
			{
				GC.KeepAlive(this);
				return false;
			}

			Point currentBasePoint=this.BasePoint;
			Point normalOffset=this.Normal*this.get_ChainedItem(1).Size.Value1*0.5;
			Point vectorOffset=this.Vector*rect.Width*0.5;
			// The move vector reverses the rectangle construction with the new width. If the
			// rectangle comes back unchanged, the vector is zero.
			Point moveVector=rect.Center-vectorOffset+normalOffset-currentBasePoint;

			// Only a canvas inside a container is moved and lengthened; the container is then
			// remade for this entity. Without a container nothing changes, but the method still
			// returns true.
			Container container=this.FindEntity(this.ContainerID) as Container;
			if(container!=null)
			{
				DbEntities entities=new DbEntities();
				entities.Add(this);
				container.MoveContainer(entities,moveVector);
				this.Length=rect.Width;
				container.ReplaceContainer(this.ID,ContainerNode.WorkFlag.Remake);
			}

			return true;
		}

		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			this.ModifyOnAxisPoint(arg);
		}

		#region パーツの描画

		/// <summary>
		/// ベースを作成.
		/// </summary>
		/// <param name="drawingSurface">サーフェイス</param>
		/// <returns>情報が入ったプリミティブ群</returns>
		protected Primitives GetPrimitivesBase(IDrawingSurface drawingSurface)
		{
			// Builds the rect-rect body as a leaning box between the two flanges, plus a flange at
			// each end.
			Primitives primitives=new Primitives();

			// size prm
			double depthS0=0;
			double depthS1=0;
			double depthS2=0;
			double depthE0=0;
			double depthE1=0;
			double depthE2=0;
			this.GetFlangeSize(this.get_ChainedItem(1),ref depthS0,ref depthS1,ref depthS2);
			this.GetFlangeSize(this.get_ChainedItem(2),ref depthE0,ref depthE1,ref depthE2);

			string flangeKey1="FlangeS";
			Flange.Create(primitives,flangeKey1,this,this.get_ChainedItem(1),drawingSurface);

			string flangeKey2="FlangeE";
			Flange.Create(primitives,flangeKey2,this,this.get_ChainedItem(2),drawingSurface);

			// End vectors point outward, so subtracting each end's first flange depth pulls the
			// box ends inward. With length 450 and flange depth 30 at each end, the box spans 390
			// along the axis.
			Point p1=this.get_ChainedItem(2).Vector*depthE0;
			Point p2=this.get_ChainedItem(2).Point-p1;

			// ｽﾀｰﾄ位置
			Point p3=this.get_ChainedItem(1).Vector*depthS0;
			Point start=this.get_ChainedItem(1).Point-p3;

			// 方向
			Point dir=p2-start;

			// ワイヤー1
			CubeLean primitive1=new CubeLean();
			primitive1.HideShapeOfLower=true;
			primitive1.HideShapeOfUpper=true;

			// Depth is the axis component of the start-to-end vector, and the two lateral
			// components become the box's offsets. A straight canvas therefore has zero offsets.
			primitive1.Depth=dir.ComponentsOfVector(-this.get_ChainedItem(1).Vector);

			primitive1.OffsetOfXVector=dir.ComponentsOfVector(this.get_ChainedItem(1).YVector);

			primitive1.OffsetOfYVector=dir.ComponentsOfVector(-Point.Cross(this.get_ChainedItem(1).YVector,-this.get_ChainedItem(1).Vector));
			
			primitive1.ShapeOfLower.Center=start;
			primitive1.ShapeOfLower.Normal=-this.get_ChainedItem(1).Vector;
			primitive1.ShapeOfLower.Vector=this.get_ChainedItem(1).YVector;
			primitive1.ShapeOfLower.Width=this.get_ChainedItem(1).Size.Value1;
			primitive1.ShapeOfLower.Height=this.get_ChainedItem(1).Size.Value2;

			// When end 1's YVector is parallel to end 2's normal, the end-2 section is rotated a
			// quarter turn relative to end 1, so its width and height are swapped for the upper
			// face.
			if(this.get_ChainedItem(1).YVector.IsParallel(this.get_ChainedItem(2).Normal))
			{
				primitive1.WidthOfUpper=this.get_ChainedItem(2).Size.Value2;
				primitive1.HeightOfUpper=this.get_ChainedItem(2).Size.Value1;
			}
			else
			{
				primitive1.WidthOfUpper=this.get_ChainedItem(2).Size.Value1;
				primitive1.HeightOfUpper=this.get_ChainedItem(2).Size.Value2;
			}

			primitive1.HatchStyle=(short)3;
			string str2="StaticSettings.Facility.CanvasHatchPitch";
			// Hatch pitch and width come from the drawing settings, defaulting to 1.0 and 1 when
			// unset.
			primitive1.HatchPitch=this.DrawingSettings.GetSingle(str2,(float)1.0);
			string str3="StaticSettings.Facility.CanvasHatchWidth";
			primitive1.HatchWidth=this.DrawingSettings.GetInt16(str3,(short)1);

			primitives.Add("duct",primitive1);

			GC.KeepAlive(this);
			return primitives;
		}

		/// <summary>
		/// ベースを作成.
		/// </summary>
		/// <param name="drawingSurface">サーフェイス</param>
		/// <returns>情報が入ったプリミティブ群</returns>
		protected Primitives GetPrimitivesCircleBase(IDrawingSurface drawingSurface)
		{
			Primitives primitives=new Primitives();

			Cylinder primitive1=new Cylinder();
			primitive1.HideShapeOfLower=false;
			primitive1.HideShapeOfUpper=false;
			// The plain cylinder uses end 2's stored length as its depth. SetChainedItem sets that
			// length from Length, and end 1 always has length 0.
			primitive1.Depth=this.get_ChainedItem(2).Length;
			
			primitive1.ShapeOfLower.Center=this.get_ChainedItem(1).Point;
			primitive1.ShapeOfLower.Normal=-this.get_ChainedItem(1).Vector;
			primitive1.ShapeOfLower.Vector=this.get_ChainedItem(1).YVector;
			// The radius is half of end 1's outer diameter. Both caps are drawn, no flanges are
			// added, and centre-line primitives are appended afterwards.
			primitive1.ShapeOfLower.Radius=this.get_ChainedItem(1).Size.OutDiameter*0.5;

			primitive1.HatchStyle=(short)3;
			string str1="StaticSettings.Facility.CanvasHatchPitch";
			primitive1.HatchPitch=this.DrawingSettings.GetSingle(str1,(float)1.0);
			string str2="StaticSettings.Facility.CanvasHatchWidth";
			primitive1.HatchWidth=this.DrawingSettings.GetInt16(str2,(short)1);

			primitives.Add("duct",primitive1);

			this.GetCenterLinePrimitives(primitives,drawingSurface);

			return primitives;
		}

		/// <summary>
		/// アンビバランスの円筒作成.
		/// </summary>
		/// <param name="drawingSurface">サーフェイス</param>
		/// <returns>情報が入ったプリミティブ群</returns>
		protected Primitives GetPrimitivesCubeCylinder(IDrawingSurface drawingSurface)
		{
			// Builds the rectangle-to-round body: the rectangular end is always the start of the
			// shape and the only end that gets a flange.
			Primitives primitives=new Primitives();

			//struct Size
			double depth1=0.0;
			double depth2=0.0;
			double depth3=0.0;
			if(this.get_ChainedItem(1).Size.Type==SizeType.RectDuct)
			{
				// Only the first flange depth is used, to pull the rectangular start back along
				// its end vector.
				this.GetFlangeSize(this.get_ChainedItem(1),ref depth1,ref depth3,ref depth2);
			}
			else
			{
				this.GetFlangeSize(this.get_ChainedItem(2),ref depth1,ref depth3,ref depth2);
			}

			double w=0.0;
			double h=0.0;
			double r=0.0;
			Point zVec=Point.Empty;
			Point start=Point.Empty;
			Point end=Point.Empty;
			Point yVec=Point.Empty;
			if(this.get_ChainedItem(1).Size.Type==SizeType.RectDuct)
			{
				start=this.get_ChainedItem(1).Point;
				end=this.get_ChainedItem(2).Point;
				
				w=this.get_ChainedItem(1).Size.Value1;
				h=this.get_ChainedItem(1).Size.Value2;
				// r is the round end's outer diameter; its half becomes the upper radius.
				r=this.get_ChainedItem(2).Size.OutDiameter;
				
				zVec=-this.get_ChainedItem(1).Vector;
				yVec=this.get_ChainedItem(1).YVector;

				// remake start position
				Point offsetP1=this.get_ChainedItem(1).Vector*depth1;
				start-=offsetP1;

				string flangeKey1="FlangeS";
				Flange.Create(primitives,flangeKey1,this,this.get_ChainedItem(1),drawingSurface);
			}
			else
			{
				start=this.get_ChainedItem(2).Point;
				end=this.get_ChainedItem(1).Point;

				w=this.get_ChainedItem(2).Size.Value1;
				h=this.get_ChainedItem(2).Size.Value2;
				r=this.get_ChainedItem(1).Size.OutDiameter;
			
				zVec=-this.get_ChainedItem(2).Vector;
				yVec=this.get_ChainedItem(2).YVector;

				// remake start position
				Point offsetP2=this.get_ChainedItem(2).Vector*depth1;
				start-=offsetP2;

				string flangeKey2="FlangeE";
				Flange.Create(primitives,flangeKey2,this,this.get_ChainedItem(2),drawingSurface);
			}

			Point line=end-start;

			CubeCylinder primitive1=new CubeCylinder();
			primitive1.HideShapeOfLower=true;

			primitive1.HideShapeOfUpper=false;
			// Depth and both offsets are the components of start-to-end along the rectangular
			// end's axis, YVector and their cross product.
			primitive1.Depth=line.ComponentsOfVector(zVec);
			primitive1.OffsetOfXVector=line.ComponentsOfVector(yVec);
			
			Point xVec=-Point.Cross(yVec,zVec);
			primitive1.OffsetOfYVector=line.ComponentsOfVector(xVec);
			
			primitive1.ShapeOfLower.Center=start;
			primitive1.ShapeOfLower.Normal=zVec;
			primitive1.ShapeOfLower.Vector=yVec;
			primitive1.ShapeOfLower.Width=w;
			primitive1.ShapeOfLower.Height=h;
			primitive1.RadiusOfUpper=r*0.5;

			primitive1.HatchStyle=(short)3;
			string str1="StaticSettings.Facility.CanvasHatchPitch";
			primitive1.HatchPitch=this.DrawingSettings.GetSingle(str1,(float)1.0);
			string str2="StaticSettings.Facility.CanvasHatchWidth";
			primitive1.HatchWidth=this.DrawingSettings.GetInt16(str2,(short)1);
			primitives.Add("duct",primitive1);

			GC.KeepAlive(this);
			return primitives;
		}

		/// <summary>
		/// 丸-丸のときはこっち.
		/// </summary>
		/// <param name="drawingSurface">サーフェイス</param>
		/// <returns>情報が入ったプリミティブ群</returns>
		protected Primitives GetPrimitivesCylinderLean(IDrawingSurface drawingSurface)
		{
			Primitives primitives=new Primitives();

			// Two round ends with near-equal radii and no lateral offset draw as a plain cylinder
			// whose depth is the end-to-end distance. Any other round pair draws as a leaning
			// cylinder. Radii of 125 and 125 on a straight axis give the plain cylinder.
			double r1=this.get_ChainedItem(1).Size.OutDiameter*0.5;
			double r2=this.get_ChainedItem(2).Size.OutDiameter*0.5;
			
			Point start=this.get_ChainedItem(1).Point;
			Point end=this.get_ChainedItem(2).Point;
			Point zVec=-this.get_ChainedItem(1).Vector;
			Point yVec=this.get_ChainedItem(1).YVector;
			Point line=end-start;
			double y=line.ComponentsOfVector(yVec);
			double x=line.ComponentsOfVector(-Point.Cross(yVec,zVec));

			if((Calc.IsNearValue(r1,r2))
				&&Calc.IsNearZero(y)&&Calc.IsNearZero(x))
			{
				Cylinder primitive=new Cylinder();
				primitive.HideShapeOfLower=false;
				primitive.HideShapeOfUpper=false;
				primitive.Depth=end.Distance(start);

				primitive.ShapeOfLower.Center=start;
				primitive.ShapeOfLower.Normal=zVec;
				primitive.ShapeOfLower.Vector=yVec;
				primitive.ShapeOfLower.Radius=r1;

				primitive.HatchStyle=(short)3;
				string str1="StaticSettings.Facility.CanvasHatchPitch";
				primitive.HatchPitch=this.DrawingSettings.GetSingle(str1,(float)1.0);
				string str2="StaticSettings.Facility.CanvasHatchWidth";
				primitive.HatchWidth=this.DrawingSettings.GetInt16(str2,(short)1);

				primitives.Add("duct",primitive);
			}
			else
			{
				CylinderLean primitive=new CylinderLean();
				primitive.HideShapeOfLower=false;
				primitive.HideShapeOfUpper=false;
				primitive.Depth=line.ComponentsOfVector(zVec);

				primitive.OffsetOfXVector=y;
				primitive.OffsetOfYVector=x;

				primitive.ShapeOfLower.Center=start;
				primitive.ShapeOfLower.Normal=zVec;
				primitive.ShapeOfLower.Vector=yVec;
				primitive.ShapeOfLower.Radius=r1;
				primitive.RadiusOfUpper=r2;

				primitive.HatchStyle=(short)3;
				string str1="StaticSettings.Facility.CanvasHatchPitch";
				primitive.HatchPitch=this.DrawingSettings.GetSingle(str1,(float)1.0);
				string str2="StaticSettings.Facility.CanvasHatchWidth";
				primitive.HatchWidth=this.DrawingSettings.GetInt16(str2,(short)1);

				primitives.Add("duct",primitive);
			}
			
			GC.KeepAlive(this);
			return primitives;
		}

		/// <summary>
		/// ベースを作成.
		/// </summary>
		/// <param name="drawingSurface">サーフェイス</param>
		/// <returns>情報が入ったプリミティブ群</returns>
		protected Primitives GetPrimitivesSingleBase(IDrawingSurface drawingSurface)
		{
			// Builds a box from end 1's section with end 2's length as depth. Both caps are hidden
			// and no hatch pitch or width is set.
			Primitives primitives=new Primitives();

			Cube primitive1=new Cube();
			primitive1.HideShapeOfLower=true;
			primitive1.HideShapeOfUpper=true;
			primitive1.Depth=this.get_ChainedItem(2).Length;
			
			primitive1.ShapeOfLower.Center=this.get_ChainedItem(1).Point;
			primitive1.ShapeOfLower.Normal=-this.get_ChainedItem(1).Vector;
			primitive1.ShapeOfLower.Vector=this.get_ChainedItem(1).YVector;
			primitive1.ShapeOfLower.Width=this.get_ChainedItem(1).Size.Value1;
			primitive1.ShapeOfLower.Height=this.get_ChainedItem(1).Size.Value2;
			
			primitive1.HatchStyle=(short)3;

			primitives.Add("duct",primitive1);
			GC.KeepAlive(this);
			return primitives;
		}

		/// <summary>
		/// 単線表示の作成.
		/// </summary>
		/// <param name="drawingSurface">サーフェイス</param>
		/// <returns>情報が入ったプリミティブ群</returns>
		protected Primitives GetPrimitivesSingleCubeCylinder(IDrawingSurface drawingSurface)
		{
			// Draws the single-line form. refVec is the view's Z axis in world space, and the
			// index helper returns an end facing along it and, by reference, a second index. A
			// matching end gets a V mark, and lines run from the other end up to its outline;
			// without any match a plain line joins the ends.
			Primitives primitives=new Primitives();

			Point refVec=Point.ZVector*drawingSurface.TransformReverseMatrix;

			short index2=0;
			short index1=this.GetSameDirectionChainItem(refVec,ref index2);
			if(index1>0)
			{
				if(this.items[index1].ConnectEnd==true)
				{
					// Mark keys get an S suffix here and an E suffix below, so the mark primitives
					// from either branch cannot collide with the line keys.
					String Sparamtext="S";
					Primitives Sprimitives=this.GetPrimitivesSingleVMark(this.items[index1],this[drawingSurface.BaseViewportID],drawingSurface, new double[0]);
					foreach(string key in Sprimitives.Keys)
					{
						primitives.Add( key + Sparamtext, Sprimitives[key]);
					}
				}

				for(int i=1;i<3;i++)
				{
					if(i!=index1)
					{
						Primitive p=this.GetPrimitivesConnectChainSingle(this.items[index1],this.items[(short)i],drawingSurface);
						if(p!=null)
							primitives.Add("line"+i,p);
					}
				}
			}
			else if(index2>0)
			{
				if(index1==0)
				{
					Primitives Bprimitives=this.GetPrimitivesSingleVMark(this.items[index2],this[drawingSurface.BaseViewportID],drawingSurface, new double[0]);
					String Bparamtext="E";
					foreach(string key in Bprimitives.Keys)
					{
						primitives.Add( key + Bparamtext, Bprimitives[key]);
					}
				}
			}
			else
			{
				Point s=this.items[1].Point;
				Point e=this.items[2].Point;
				primitives.Add("line",
					this.GetPrimitivesSingleLine(s,e));
			}
			
			GC.KeepAlive(this);
			return primitives;
		}

		private Primitive GetPrimitivesSingleLine(Point s,Point e)
		{
			ValleLia.Primitives.Line primitive=new ValleLia.Primitives.Line();
			primitive.Shape.S=s;
			primitive.Shape.E=e;
			return primitive;
		}

		/// <summary>
		/// Returns a line from chain2 that stops where it meets chain1's section outline on screen,
		/// or null when no forward crossing is found.
		/// </summary>
		private Primitive GetPrimitivesConnectChainSingle(ChainedItem chain1,ChainedItem chain2,IDrawingSurface drawingSurface)
		{
			Point [] points=new Point[4];
			
			Point vec=chain1.YVector;

			Point normal = chain1.Normal;
			
			// A zero width falls back to chain1's single-line length, and a zero height to
			// chain2's, so the outline still has some size.
			double width=chain1.Size.Value1*0.5;
			if(Calc.IsNearZero(width))
			{
				width=chain1.SingleLength;
			}

			double height=chain1.Size.Value2*0.5;
			if(Calc.IsNearZero(height))
			{
				height=chain2.SingleLength;
			}

			// The four corners of chain1's section are built in its YVector/Normal plane and then
			// transformed with the two end points, so the crossing test is done in screen XY.
			points[0]=chain1.Point-vec*width-normal*height;
			points[1]=chain1.Point-vec*width+normal*height;
			points[2]=chain1.Point+vec*width+normal*height;
			points[3]=chain1.Point+vec*width-normal*height;

			Point p2=chain2.Point*drawingSurface.TransformMatrix;
			
			Point p1=chain1.Point*drawingSurface.TransformMatrix;
			int index;
			for(index=0;index<4;index++)
			{
				ValleLia.Math.Matrix matrix=drawingSurface.TransformMatrix;
				points[index]=points[index]*matrix;
			}

			Point p=Point.Empty;
			double ip=double.NaN;
			double tmp=double.NaN;
			// Each edge i to i+1, wrapping 3 back to 0, is crossed with the line from p2 to p1. ip
			// is the crossing's interpolation parameter from chain2 toward chain1. The first hit
			// is always kept; later hits replace it only when smaller and within (-5, 5).
			for(int i=0;i<4;i++)
			{
				int j=0;

				if(i==3)
				{
					j=0;
				}
				else
				{
					j=i+1;
				}

				if(ValleLia.Math.Line.GetCrossPointXY(points[i],points[j],p2,p1,ref p))
				{
					tmp=ValleLia.Math.Line.GetProjectInterpolaterXY(p2,p1,p);
					if(double.IsNaN(ip)||(tmp<ip&&tmp>-5.0&&tmp<5.0))
					{
						ip=tmp;
					}
				}
			}

			if((double.IsNaN(ip)==false)&&(ip>0))
			{
				Point resultP=ValleLia.Math.Line.Lerp(chain2.Point,chain1.Point,ip);
				GC.KeepAlive(this);
				return GetPrimitivesSingleLine(chain2.Point,resultP);
			}
			
			GC.KeepAlive(this);
			return null;
		}
		#endregion

		#region 中心線
		/// <summary>
		/// Walks the container graph outward from one port. An open end counts as an end, and an
		/// already-visited node stops the walk with false to prevent cycles. Nodes with ID 0 and
		/// entities that are not displayed are passed through to their other side; the first
		/// displayed entity decides by whether it is a machine.
		/// </summary>
		private bool IsCenterLinePointEnd(ContainerNode nodeNext,ContainerNode node,List<ContainerNode> nodes)
		{
			if(nodeNext==null)
			{
				return true;
			}

			if((node==null)||nodes.Contains(nodeNext))
			{
				GC.KeepAlive(this);
				return false;
			}

			nodes.Add(nodeNext);

			if(nodeNext.ID==0)
			{
				bool ret=this.IsCenterLinePointEnd(nodeNext.GetNodeToBranchingNodeOfOtherNodeSide(node),nodeNext,nodes);
				GC.KeepAlive(this);
				return ret;
			}

			FacilityEntity entity=this.FindFacilityEntity(nodeNext.ID);
			if(entity==null)
			{
				GC.KeepAlive(this);
				return false;
			}

			if(!entity.IsDisplayPrimitive())
			{
				bool ret=this.IsCenterLinePointEnd(nodeNext.GetNodeToBranchingNodeOfOtherNodeSide(node),nodeNext,nodes);
				GC.KeepAlive(this);
				return ret;
			}

			bool isMachine=entity.IsMachine();
			GC.KeepAlive(this);
			return isMachine;
		}

		/// <summary>
		/// Each port check starts with a fresh visited list, so the two ends of the canvas are
		/// checked independently.
		/// </summary>
		private bool IsCenterLinePointEnd(ContainerNode node,short portNo)
		{
			ContainerNode portNode=this.GetPortNode((int)portNo,node);
			List<ContainerNode> nodes=new List<ContainerNode>();
			return this.IsCenterLinePointEnd(portNode,node,nodes);
		}
		#endregion

		#region 流れ方向
		/// <summary>
		/// Returns null without a container node. The end-1-to-end-2 line is swapped when the
		/// parent is attached at port 2, or, with no parent, when the first branch is at port 1.
		/// The arrow line therefore starts at the parent's port, or at the end away from the first
		/// branch.
		/// </summary>
		public Primitives GetFlowDispPrimitive(IDrawingSurface drawingSurface,bool isSingleDisp)
		{
			ContainerNode node=this.GetContainerNode();
			if(node==null)
			{
				return null;
			}

			ValleLia.Math.Line line=new ValleLia.Math.Line(this.get_ChainedItem(1).Point,this.get_ChainedItem(2).Point);
			if(node.Parent!=null)
			{
				if(node.GetPortNo(node.Parent)==2)
				{
					line.Swap();
				}
			}
			else if(node.get_Branch(0)!=null&&node.GetPortNo(node.get_Branch(0))==1)
			{
				line.Swap();
			}

			GC.KeepAlive(this);
			return this.GetFlowDispPrimitive(line,drawingSurface,isSingleDisp);
		}

		public Primitives GetFlowDispPrimitive(IDrawingSurface drawingSurface)
		{
			return this.GetFlowDispPrimitive(drawingSurface,false);
		}
		#endregion

		public override string GetSymbolScaleKey()
		{
			return "キャンバス";
		}

		/// <summary>
		/// Loads single-line lengths from the symbol parts item, after a Backup call. Each chain
		/// first tries the property named by SingleLength plus its chain-number suffix, then the
		/// plain SingleLength property; an empty result leaves the chain unchanged. Without a
		/// symbol item every chain's length is reset to 0.
		/// </summary>
		public override void SetSingleLength()
		{
			string singleLength="";
			
			PartsItem item=this.GetSymbolPartsItem();
			
			if(item!=null)
			{
				this.Backup();
				if((this.items!=null)&&this.items.Count>0)
				{
					foreach(ChainedItem chain in items.Dictionary.Values)
					{
						short i=chain.No;
						if((i>=0)&&(i<20))
						{			
							singleLength=item.GetPropertyValue(
								SingleLength + ChainNumbers[i-1]);
							
							if(string.IsNullOrEmpty(singleLength))
								singleLength=item.GetPropertyValue(SingleLength);
							
							if(!string.IsNullOrEmpty(singleLength))
								chain.SingleLength=StringConvert.ToDouble(singleLength);
						}
					}
				}
			}
			else
			{
				this.Backup();
				if((this.items!=null)&&this.items.Count>0)
				{
					foreach(ChainedItem chain in items.Dictionary.Values)
					{
						chain.SingleLength=0;
					}
				}
			}
			
			GC.KeepAlive(this);
		}
		
		public override void CreateChainedItem()
		{
			// The base class builds default ends only when none exist, so existing ends are never
			// overwritten here.
			if((this.items==null) || (this.items.Count==0))
			{
				base.CreateChainedItem();
			}
		}

		/// <summary>
		/// 集計できる部材かどうか
		/// </summary>
		public override bool EnableAggregate
		{
			get
			{
				return true;
			}
		}

		public override string DuctShapeType
		{
			get
			{
				// Returns 角 for rect-rect, 丸 for round-round and 角丸 for mixed pairs, and null when
				// either end is missing.
				if(this.get_ChainedItem(1)!=null&&this.get_ChainedItem(2)!=null)
				{
					if(this.get_ChainedItem(1).Size.IsRectDuctType()
						&&this.get_ChainedItem(2).Size.IsRectDuctType())
					{
						GC.KeepAlive(this);
						return "角";
					}
					else if(!this.get_ChainedItem(1).Size.IsRectDuctType()
						&&!this.get_ChainedItem(2).Size.IsRectDuctType())
					{
						GC.KeepAlive(this);
						return "丸";
					}
					else 
					{
						return "角丸";
					}
				}
				else
				{
					return null;
				}
			}
		}
		
		/// <summary>
		/// 集計データを取得する.
		/// </summary>
		/// <param name="arg">集計の引数情報</param>
		/// <param name="aggregateFile">集計ファイル</param>
		/// <returns>集計データ</returns>
		public override AggregateData[] GetAggregateData(
			AggregateArg arg,AggregateFile aggregateFile)
		{
			// An aggregate file that lacks the Canvas group gets no rows, while a null file is
			// aggregated anyway. Each canvas yields one row with a value of 1.0.
			if (aggregateFile != null && !aggregateFile.ContainsGroupKey("Canvas"))
			{
				GC.KeepAlive(this);
				return null;
			}

			AggregateDataPipeDuct aggregateDataPipeDuct = new AggregateDataPipeDuct();
			AggregateData[] aggregateDatas = new AggregateData[] { aggregateDataPipeDuct };

			aggregateDataPipeDuct.AssortGroup = 
				this.GetAggregateGroupName(this.AggregateBunruiKey,AggregateGroupKey);
			ValleLia.Drawing.Layer layer1 = this.FindLayer(this.LayerID); 
			
			string text = "";
			if(layer1!=null)
			{
				text = layer1.Name; 
			}
			
			aggregateDataPipeDuct.Layer = text;  
		
			aggregateDataPipeDuct.GroupKey = "Canvas"; 
			aggregateDataPipeDuct.Floor = this.BaseFloorAggregate; 

			// Without a purpose, the row gets the text 未設定 for both purpose fields, an empty
			// purpose key and an order of 0.
			Purpose purpose = this.GetPurpose();
			if (purpose==null)
			{
				aggregateDataPipeDuct.SystemPurpose = "未設定";
				aggregateDataPipeDuct.Purpose = "未設定";
				aggregateDataPipeDuct.PurposeKey = "";
				aggregateDataPipeDuct.PurposeOrder = 0;
			}
			else
			{
				aggregateDataPipeDuct.SystemPurpose = purpose.DisplayPurposeType;
				aggregateDataPipeDuct.Purpose = purpose.Name;
				aggregateDataPipeDuct.PurposeKey = purpose.Category + "|" + purpose.PurposeType;
				aggregateDataPipeDuct.PurposeOrder = Application.PurposeList.GetOrderIndex(purpose.Category, purpose.PurposeType);
			}
			  
			if (this.IsDesignSymbol())
			{
				aggregateDataPipeDuct.Item = this.DesignSymbolName;
			}
			else
			{
				aggregateDataPipeDuct.Item = this.PartsItemName;
			}

			// The length text prefers the ToolTipLength parameter and otherwise rounds Length to a
			// whole number. A mixed 400×300 to 250 canvas of length 450 gives the size
			// 400×300(250φ)×450L.
			String lengthText = null;
			if (!this.GetParameter("ToolTipLength",ref lengthText))
			{
				double roundedLength = Calc.Round(this.Length,0);
				lengthText = roundedLength.ToString();
			}

			aggregateDataPipeDuct.Size = this.SizeToString + "×" + lengthText + "L";

			base.SetAggregateCustomPropertyZoneData(arg, aggregateDataPipeDuct);
	  	
			aggregateDataPipeDuct.FullID = this.PartsID.FullID; 
			
			aggregateDataPipeDuct.Insulation = this.GetAggregateInsulation();
	  	
			aggregateDataPipeDuct.Value = 1.0;

			GC.KeepAlive(this);
			return aggregateDatas;
		}

		/// <summary>
		/// このエンティティを複製する.
		/// </summary>
		/// <returns>複製されたエンティティ</returns>
		public override DbEntity Clone()
		{
			// Cloning relies on Copy for all state, and Copy adds nothing beyond the base copy.
			Canvas result=new Canvas();
			result.Copy(this);
			return result;
		}

		/// <summary>
		/// 複製する.
		/// </summary>
		/// <param name="sourceEntity">複製するエンティティ</param>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy (sourceEntity);
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public override void InitializeData()
		{
			// Data slot 0 is seeded with the length 450.0, which the Length property's cast
			// depends on.
			this.Data=DuctParts.GetDataList(new object [] {450.0});
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 読み
		/// </summary>
		/// <param name="reader">リーダ</param>
		public override void Read(DictionaryReader reader)
		{
			base.Read (reader);
			
			// After the base read, the data list is reset to the 450 default and then overwritten
			// by a stored Length when one is present. Files without that key load with length 450.
			this.data=DuctParts.GetDataList(new object [] {450.0});
			double dummy=0;
			if(reader.ReadDouble("Length",ref dummy))
			{
				this.data[0]=dummy;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 書き
		/// </summary>
		/// <param name="writer">ライタ</param>
		public override void Write(DictionaryWriter writer)
		{
			base.Write (writer);

			// Length is written only when slot 0 exists and is not null, which is the same key
			// that Read looks for.
			if(this.data.Count>0)
			{
				if(this.data[0]!=null)
				{
					double length=(double)this.data[0];
					writer.WriteDouble("Length",length);
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図形の作成に失敗した場合はqマーク.
		/// </summary>
		public override bool IsQuestionParts()
		{
			// A missing end or a kinked pair marks the canvas as a question-mark part.
			if((this.get_ChainedItem(1)!=null)&&(this.get_ChainedItem(2)!=null))
			{
				return this.IsKinkChainedItem(this.ChainedItems);
			}
			else
			{
				return true;
			}
		}

		#region キャンバス成立の判断
		/// <summary>
		/// キャンバスが円筒形かどうか.
		/// </summary>
		/// <returns>YES</returns>
		public bool IsCylinderCanvas()
		{
			// True only for two non-rectangular ends of the same SizeType that the document's size
			// table judges equal. Missing ends give false.
			if((this.get_ChainedItem(1)!=null)&&(this.get_ChainedItem(2)!=null))
			{
				if(this.get_ChainedItem(1).Size.Type==this.get_ChainedItem(2).Size.Type
					&&this.get_ChainedItem(1).Size.IsRectDuctType()==false)
				{
					Size size=this.get_ChainedItem(2).Size;
					if(this.get_ChainedItem(1).Size.IsEquals(size,Size.GetSizeTable(this.DocumentSettings)))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				return false;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// キャンバスが立方体かどうか.
		/// </summary>
		/// <returns>YES</returns>
		public bool IsCubeCanvas()
		{
			// The rectangular counterpart: same SizeType, rectangular, and equal per the size
			// table.
			if((this.get_ChainedItem(1)!=null)&&(this.get_ChainedItem(2)!=null))
			{
				if(this.get_ChainedItem(1).Size.Type==this.get_ChainedItem(2).Size.Type
					&&this.get_ChainedItem(1).Size.IsRectDuctType()==true)
				{
					Size size=this.get_ChainedItem(2).Size;
					if(this.get_ChainedItem(1).Size.IsEquals(size,Size.GetSizeTable(this.DocumentSettings)))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				return false;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// キャンバスがアンバランスかどうか.
		/// </summary>
		/// <returns>YES</returns>
		public bool IsCubeCylinderCanvas()
		{
			// Compares SizeType, not rectangularity, so any two differing types count as the mixed
			// case.
			if((this.get_ChainedItem(1)!=null)&&(this.get_ChainedItem(2)!=null))
			{
				SizeType type1=this.get_ChainedItem(2).Size.Type;
				SizeType type2=this.get_ChainedItem(1).Size.Type;
					
				if(type2!=type1)
				{
					GC.KeepAlive(this);
					return true;
				}
				return false;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 部材の形に応じたモデル名を取得.
		/// </summary>
		/// <returns>モデル名</returns>
		public string GetEntityTypeEx()
		{
			// Picks a model name from the ends. Round pairs always map to the circle model, mixed
			// pairs to the cube-cylinder model, RectDuct pairs to the plain model and anything
			// else to the circle model. Missing ends give ?.
			if((this.get_ChainedItem(1)!=null)&&(this.get_ChainedItem(2)!=null))
			{
				SizeType type1=this.get_ChainedItem(2).Size.Type;
				SizeType type2=this.get_ChainedItem(1).Size.Type;
					
				if(type2==type1&&this.get_ChainedItem(1).Size.IsRectDuctType()==false)
				{
					Size size=this.get_ChainedItem(2).Size;
					if(this.get_ChainedItem(1).Size.IsEquals(size,Size.GetSizeTable(this.DocumentSettings)))
					{
						Point refVec=this.Vector;
						Point lineVec=this.get_ChainedItem(2).Point-this.get_ChainedItem(1).Point;
						if(lineVec.IsParallel(refVec))
						{
							GC.KeepAlive(this);
							return "Facility.Canvas.CircleCanvas";
						}
					}
				}

				if(!this.get_ChainedItem(1).Size.IsRectDuctType()
					&&!this.get_ChainedItem(2).Size.IsRectDuctType())
				{
					GC.KeepAlive(this);
					return "Facility.Canvas.CircleCanvas";
				}
				else if(this.get_ChainedItem(1).Size.IsRectDuctType()
					&&!this.get_ChainedItem(2).Size.IsRectDuctType()
					||this.get_ChainedItem(2).Size.IsRectDuctType()
					&&!this.get_ChainedItem(1).Size.IsRectDuctType())
				{
					GC.KeepAlive(this);
					return "Facility.Canvas.CubeCylinderCanvas";
				}

				if(this.get_ChainedItem(1).Size.Type==SizeType.RectDuct)
				{
					GC.KeepAlive(this);
					return "Facility.Canvas.Canvas";
				}

				return "Facility.Canvas.CircleCanvas";
			}
			else
			{
				return "?";
			}
		}
		#endregion

		#region 立方体
		public bool IsReverseCubeCylinder()
		{
			// True when the types differ and the rectangle is at end 2. Size-name lookups then
			// redirect the W and H names to end 2 and the end-1 diameter names to end 1's partner.
			if(this.IsCubeCylinderCanvas()
				&&this.get_ChainedItem(2).Size.IsRectDuctType())
			{
				GC.KeepAlive(this);
				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion
	
		#region 外部ツール展開

		public override string FabricateDuctUnitSizeText
		{
			// Reads sizes through GetParameter, so the end and width/height mapping applies. Rect
			// pairs put the larger area first: 400×300 against 500×300 gives 500W×300H 400W×300H.
			// Round pairs join the two diameters with Φ and no space, and mixed pairs list the
			// rectangle and then the diameter.
			get
			{
				string W1 = null; 
				string H1 = null; 
				string W2 = null; 
				string H2 = null; 
				String PHI1_String = null; 
				String PHI2_String = null; 
				this.GetParameter("Duct_W1",ref W1);
				this.GetParameter("Duct_H1",ref H1);
				this.GetParameter("Duct_W2",ref W2);
				this.GetParameter("Duct_H2",ref H2);
				this.GetParameter("Duct_Phi1",ref PHI1_String);
				this.GetParameter("Duct_Phi2",ref PHI2_String);
				if (this.get_ChainedItem(1).Size.IsRectDuctType()&&this.get_ChainedItem(2).Size.IsRectDuctType())
				{
					if (this.get_ChainedItem(1).Size.Area < this.get_ChainedItem(2).Size.Area )
					{
						string str = W2+"W×"+H2+"H "+W1+"W×"+H1+"H";
						GC.KeepAlive(this);
						return str;
					}
					else
					{
						String s2=W1+"W×"+H1+"H "+W2+"W×"+H2+"H";
						GC.KeepAlive(this);
						return s2;
					}
				}
				else if (!this.get_ChainedItem(1).Size.IsRectDuctType()&&!this.get_ChainedItem(2).Size.IsRectDuctType())
				{
					string str = PHI1_String+"Φ"+PHI2_String+"Φ";
					GC.KeepAlive(this);
					return str;
				}
				else if (this.get_ChainedItem(1).Size.IsRectDuctType())
				{
					string s9= W1+"W×"+H1+"H "+PHI2_String+"Φ";
					GC.KeepAlive(this);
					return s9;
				}
				else
				{
					string s6=W2+"W×"+H2+"H "+PHI1_String+"Φ";
					GC.KeepAlive(this);
					return s6;
				}
			}
		}

		public override FabricateDuctUnit GetFabricateDuctUnit()
		{
			return new FabricateDuctUnitOfCanvas(this);
		}

		public override List<Tuple<string,string,string>> GetFabricateDuctExportValues_PartsInfos()
		{
			List<Tuple<string,string,string>> stringArray3 = new List<Tuple<string,string,string>>();
			// Chooses one of three fixed ID codes by shape: matching rectangular ends, the mixed
			// case, or neither.
			String sBuhinID  = "***";
			if(this.get_ChainedItem(1)!=null&&this.get_ChainedItem(2)!=null
				&&this.get_ChainedItem(1).Size.Type==this.get_ChainedItem(2).Size.Type
				&&this.get_ChainedItem(1).Size.IsRectDuctType())
			{
				sBuhinID  = "202";
			}
			else if (this.IsCubeCylinderCanvas())
			{
				sBuhinID  = "203";
			}
			stringArray3.Add(new Tuple<string,string,string>("部材ID", sBuhinID, this.EntityName));
			stringArray3.Add(new Tuple<string,string,string>("形状", "0", "なし"));
			stringArray3.Add(new Tuple<string,string,string>("向き", "0", "なし"));
			GC.KeepAlive(this);
			return stringArray3;
		}

		public override List<Tuple<string,string,string>> GetFabricateDuctExportValues_Parameters()
		{
			List<Tuple<string,string,string>> stringArray4 = new List<Tuple<string,string,string>>();
			// Widths and heights are swapped together when the fabrication size swap applies. nrm
			// is the width direction, and vector, its cross product with end 1's axis, is the
			// height direction used for Z.
			bool isSizeSwap=this.IsFabricateDuctSizeSwap();
			Point nrm=this.GetFabricateDuctYVector(isSizeSwap);
			double W1=this.get_ChainedItem(1).Size.Value1;
			double H1=this.get_ChainedItem(1).Size.Value2;
			double W2=this.get_ChainedItem(2).Size.Value1;
			double H2=this.get_ChainedItem(2).Size.Value2;
			if(isSizeSwap)
			{
				Calc.Swap<double>(ref W1,ref H1);
				Calc.Swap<double>(ref W2,ref H2);
			}

			Point vector=Point.Cross(this.get_ChainedItem(1).Vector,nrm);

			if(this.get_ChainedItem(1)!=null&&this.get_ChainedItem(2)!=null
				&&this.get_ChainedItem(1).Size.Type==this.get_ChainedItem(2).Size.Type
				&&this.get_ChainedItem(1).Size.IsRectDuctType())
			{
				stringArray4.Add(new Tuple<string,string,string>("W1", W1.ToString(), ""));
				stringArray4.Add(new Tuple<string,string,string>("H1", H1.ToString(), ""));
				stringArray4.Add(new Tuple<string,string,string>("W2", W2.ToString(), ""));
				stringArray4.Add(new Tuple<string,string,string>("H2", H2.ToString(), ""));

				// O1 and O2 are how far end 1's side edges stand beyond end 2's, measured along
				// +nrm and -nrm. Centred ends with W1=400 and W2=300 give O1=200-150=50 and O2=50.
				Point startPoint = this.get_ChainedItem(1).CenterPoint+nrm*W1*0.5;
				Point endPoint = this.get_ChainedItem(2).CenterPoint+nrm*W2*0.5;
				double o1 = Calc.Round(Point.ComponentsOfVector(startPoint-endPoint, nrm));
				stringArray4.Add(new Tuple<string,string,string>("O1", o1.ToString(), ""));

				startPoint = this.get_ChainedItem(1).CenterPoint-nrm*W1*0.5;
				endPoint = this.get_ChainedItem(2).CenterPoint-nrm*W2*0.5;
				Point opositVec = -nrm;
				double o2 = Calc.Round(Point.ComponentsOfVector(startPoint-endPoint, opositVec));
				stringArray4.Add(new Tuple<string,string,string>("O2", o2.ToString(), ""));

				// Z is the rise from end 1's bottom edge to end 2's bottom edge along the height
				// direction.
				Point lowerPoint1 = this.get_ChainedItem(1).CenterPoint-vector*H1*0.5;
				Point lowerPoint2 = this.get_ChainedItem(2).CenterPoint-vector*H2*0.5;
				double z = Calc.Round(Point.ComponentsOfVector(lowerPoint2-lowerPoint1, vector));
				stringArray4.Add(new Tuple<string,string,string>("Z", z.ToString(), ""));
			}
			else if (this.IsCubeCylinderCanvas())
			{
				// Mixed pairs report the rectangle as W1/H1 and the round end's Value1 as D2, and
				// measure the offsets and Z from end 1 to end 2's centre.
				if(this.get_ChainedItem(1).Size.IsRectDuctType())
				{
					stringArray4.Add(new Tuple<string,string,string>("W1", W1.ToString(), ""));
					stringArray4.Add(new Tuple<string,string,string>("H1", H1.ToString(), ""));
					stringArray4.Add(new Tuple<string,string,string>("D2", this.get_ChainedItem(2).Size.Value1.ToString(), ""));
				}
				else
				{
					stringArray4.Add(new Tuple<string,string,string>("W1", W2.ToString(), ""));
					stringArray4.Add(new Tuple<string,string,string>("H1", H2.ToString(), ""));
					stringArray4.Add(new Tuple<string,string,string>("D2", this.get_ChainedItem(1).Size.Value1.ToString(), ""));
				}

				Point newPoint1 = this.get_ChainedItem(1).CenterPoint+nrm*W1*0.5;
				Point newPoint4 = this.get_ChainedItem(2).CenterPoint;
				double o1 = Calc.Round(Point.ComponentsOfVector(newPoint1-newPoint4, nrm));
				stringArray4.Add(new Tuple<string,string,string>("O1", o1.ToString(), ""));

				newPoint1 = this.get_ChainedItem(1).CenterPoint-nrm*W1*0.5;
				Point opositVec = -nrm;
				double o2 = Calc.Round(Point.ComponentsOfVector(newPoint1-newPoint4, opositVec));
				stringArray4.Add(new Tuple<string,string,string>("O2", o2.ToString(), ""));

				Point centerPoint1 = this.get_ChainedItem(1).CenterPoint;
				double z = Calc.Round(Point.ComponentsOfVector(this.get_ChainedItem(2).CenterPoint-centerPoint1, vector));
				stringArray4.Add(new Tuple<string,string,string>("Z", z.ToString(), ""));
			}

			// The canvas length L is appended for every shape, including pairs that match neither
			// branch.
			double length = this.Length;
			stringArray4.Add(new Tuple<string,string,string>("L", length.ToString(), ""));

			GC.KeepAlive(this);
			return stringArray4;
		}

		#endregion

		#region SpiderTypeParts members

		public virtual Point DordeNoBasePoint
		{
			get
			{
				Point p;

				// External canvases add the external base point offset to BasePoint.
				if (this.IsExternal)
				{
					Point offset = this.ExternalBasePoint;

					p = this.BasePoint + offset;
				}
				else
				{
					p = this.BasePoint;
				}

				return (p);
			}
		}

		/// <summary>
		/// SpiderExportで使用するデータを取得する.
		/// </summary>
		/// <param name="type">出力タイプ</param>
		/// <param name="exportCurrentLayout">出力対象となるleyout</param>
		/// <param name="exportCurrentViewport">出力対象となるviewport</param>
		/// <returns>データ</returns>
		public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport)
		{
			// Only the DordeNo export type produces data; any other type returns null.
			if (IDordeNoExport.DordeNoExportType.DordeNo != type)
			{
				return null;
			}	
			
			// Slots 0, 1, 3 and 4 are filled with the GUID, appellation, purpose name (empty
			// without a purpose) and base floor name; the remaining slots stay null.
			string[] data = new string[10];
			
			data[0] = this.GUID;
			data[1] = this.Appellation;

			Purpose purpose = this.GetPurpose();
			if (purpose != null)
			{
				data[3] = purpose.Name;
			}
			else
			{
				data[3] = "";
			}

			data[4] = this.BaseFloorName;

			return data;
		}
		#endregion

		#region 単線モードの時に記号を出すか出さないか
		public override bool IsShowSingleMark()
		{
			// The single-line mark shows when the canvas belongs to a database and canvas display
			// is on, or when it is a design symbol.
			if((this.Database!=null&&this.SingleLineSetting.CanvasDisplay)||this.IsDesignSymbol())
				return true;

			return false;
		}
		#endregion

		#region 単線モードのダクトにおいて、逆変換する場合
		public override bool IsReverseRouteEntity()
		{
			return true;
		}
		#endregion

		#region 単線モードのダクトにおいて、垂直向きに変更した場合
		/// <summary>
		/// キャンバスがディテールモードで垂直方向の場合に単線モードを行うことがあるのかどうか
		/// </summary>
		/// <returns>ディテールモードで垂直方向の場合に単線モードを行うのであれば正常</returns>
		public override bool IsVerticalSingleDisp()
		{
			return false;
		}
		#endregion

		#region 部材のwidth,heightを入れ替えることができるのか

		public override bool IsSizeSwap()
		{
			// The swap test uses the rectangular end, which is end 2 when the rectangle sits
			// there, so width/height swapping follows the rectangle in mixed pairs.
			ChainedItem chain=this.get_ChainedItem(1);
			if(this.IsReverseCubeCylinder())
				chain=this.get_ChainedItem(2);

			if(chain!=null)
			{
				bool ret=chain.IsSizeSwap(chain);
				GC.KeepAlive(this);
				return ret;
			}

			GC.KeepAlive(this);
			return false;
		}

		#endregion

		#region Item
		/// <summary>
		/// 記号の部材IDを取得する(編集モードなら編集中の記号を取得する).
		/// </summary>
		/// <returns>部材ID</returns>
		public override string GetSymbolPartsPath()
		{
			// An empty path, or a design symbol without its own symbol, falls back to the default
			// canvas symbol ID before the language-specific path is resolved.
			string pathName=base.GetSymbolPartsPath();
			if(string.IsNullOrEmpty(pathName)
				||((this.IsDesignSymbol())&&(this.IsNoSymbolDesignSymbol())))
				pathName=ValleLia.Tools.PartsID.GetCanvasSymbolPartsID().FullID;

			GC.KeepAlive(this);
			return this.GetPartsLanguageSymbolPartsPath(pathName);
		}
		#endregion

		/// <summary>
		/// 逆配管かどうか調べる.
		/// </summary>
		/// <returns>常にfalse</returns>
		protected override bool IsReviceChainedItemNormal()
		{
			return false;
		}

		public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
		{
			// Height on a vertical part always moves the node, and this check comes before the
			// base class's choice.
			if(name=="Height"&&this.IsVerticalParts())
			{
				return ContainerNode.WorkFlag.RemakeMove;
			}

			// The base flag stands unless it is RemakeUnconditional. Only then do diameter changes
			// become size remakes and length or vertical height changes become move remakes, while
			// other names stay unconditional.
			ContainerNode.WorkFlag workFlag=base.GetContainerNodeWorkFlag(name);
			if(workFlag!=ContainerNode.WorkFlag.RemakeUnconditional)
			{
				return workFlag;
			}

			switch(name)
			{
				case "Duct_Phi1":
				case "Duct_Phi2":
					workFlag=ContainerNode.WorkFlag.RemakeSize;
					break;

				case "Length":
				case "VerticalHeight1":
				case "VerticalHeight2":
				case "VerticalHeight1_Flow":
				case "VerticalHeight2_Flow":
					workFlag=ContainerNode.WorkFlag.RemakeMove;
					break;
			}

			GC.KeepAlive(this);
			return workFlag;
		}

		#region CEQ
		public override string[] GetCEQFormat(CEQExportFile ceqFile)
		{
			// Returns null when the base format is null. Otherwise the direction defaults to end
			// 2's vector and its reversed YVector, and each shape branch sets the shape and size
			// fields.
			string[] format=this.GetCEQFormatBase(ceqFile);
			if(format==null)
			{
				return null;
			}

			CEQExportChain[] chains=this.GetCEQExportChains(ceqFile);

			Point vector=chains[2].Item.Vector;
			Point yVector=chains[2].Item.YVector*-1;

			// Mixed pairs write the rectangle as WA/HA and the diameter as DB. The direction
			// becomes the reversed rectangular end vector.
			if(this.get_ChainedItem(1).Size.IsRectDuctType()&&!this.get_ChainedItem(2).Size.IsRectDuctType())
			{
				format[4]="8";
				format[5]="2";
				format[6]="WA="+this.get_DuctW(1);
				format[7]="HA="+this.get_DuctH(1);
				format[8]="DB="+this.get_DuctW(2);
				format[9]="0";
				vector=chains[1].Item.Vector*-1;
				yVector=chains[1].Item.YVector;
			}
			else if(!this.get_ChainedItem(1).Size.IsRectDuctType()&&this.get_ChainedItem(2).Size.IsRectDuctType())
			{
				format[4]="8";
				format[5]="2";
				format[6]="WA="+this.get_DuctW(2);
				format[7]="HA="+this.get_DuctH(2);
				format[8]="DB="+this.get_DuctW(1);
				format[9]="0";

				// 矩形側を先頭にする
				CEQExportChain swap=chains[1];
				chains[1]=chains[2];
				chains[2]=swap;

				vector=chains[1].Item.Vector*-1;
				yVector=chains[1].Item.YVector;
			}
			else if(this.get_ChainedItem(1).Size.IsRectDuctType()&&this.get_ChainedItem(2).Size.IsRectDuctType())
			{
				format[4]="7";
				format[5]="4";
				// When the two ends' YVectors are not parallel, end 1's width and height are
				// exchanged so both sections are written in the same orientation.
				bool isParallel=Point.IsParallel(chains[1].Item.YVector,chains[2].Item.YVector);
				double wa=isParallel?this.get_DuctW(1):this.get_DuctH(1);
				format[6]="WA="+wa;
				double ha=isParallel?this.get_DuctH(1):this.get_DuctW(1);
				format[7]="HA="+ha;
				format[8]="WB="+this.get_DuctW(2);
				format[9]="HB="+this.get_DuctH(2);
			}
			else
			{
				// File versions from 6.1 up carry both round diameters; older versions get zeros
				// in those fields.
				if(ceqFile.FileVersion>=6.1)
				{
					format[4]="18";
					format[5]="1";
					format[6]="DA="+chains[1].Item.Size.Value1;
					format[7]="DB="+chains[2].Item.Size.Value1;
				}
				else
				{
					format[4]="18";
					format[5]="0";
					format[6]="0";
					format[7]="0";
				}
				format[8]="0";
				format[9]="0";
			}

			for(int i=10;i<=21;i++)
			{
				format[i]="0";
			}

			format[22]=this.GetCEQFormatDuctIntegratedInfo(ceqFile);
			format[23]=this.GetCEQFormatDuctMaterial(ceqFile);
			format[24]="";
			format[25]=this.GetCEQSingleCode(ceqFile.FileVersion,ceqFile.ViewportID);

			// Version 2.0 files get the midpoint of the two ends as the insertion point; other
			// versions get the first written chain's point.
			if(ceqFile.FileVersion==2.0)
			{
				Point center=(chains[1].Item.Point+chains[2].Item.Point)/2;
				format[26]=this.GetCEQPoint(ceqFile,center);
			}
			else
			{
				format[26]=this.GetCEQPoint(ceqFile,chains[1].Item.Point);
			}

			format[27]=this.GetCEQFormatChains(ceqFile,chains[1]);
			format[28]=this.GetCEQFormatChains(ceqFile,chains[2]);
			format[29]="0";
			format[30]="0";
			format[31]=vector.ToCEQString();
			format[32]=yVector.ToCEQString();
			format[33]=this.GetCEQPurposeCode(ceqFile);
			format[34]=this.GetCEQAirVolume();
			format[35]=chains[1].Construction+","+chains[2].Construction+",-1,-1";
			format[36]="0,0,0";

			GC.KeepAlive(this);
			return format;
		}

		public override ContainerNode[] GetCEQNodes(ContainerNode node,bool isParent,ContainerNode nodeBefore,ref bool reverse)
		{
			// Only mixed pairs can reverse the node order. Arriving from end 1 while walking from
			// a parent, or from end 2 otherwise, sets reverse. reverse is never cleared here, so a
			// value of true passed in is kept.
			CEQExportChain[] chains=this.GetCEQNodeChains();

			if(nodeBefore!=null&&chains[1].Node!=null&&chains[2].Node!=null)
			{
				if(chains[1].Item.Size.IsRectDuctType()!=chains[2].Item.Size.IsRectDuctType())
				{
					if(chains[1].Node.ID==nodeBefore.ID)
					{
						if(isParent)
							reverse=true;
					}
					else if(chains[2].Node.ID==nodeBefore.ID&&!isParent)
					{
						reverse=true;
					}
				}
			}

			ContainerNode[] nodes=new ContainerNode[2];
			if(!reverse)
			{
				nodes[0]=chains[1].Node;
				nodes[1]=chains[2].Node;
			}
			else
			{
				nodes[0]=chains[2].Node;
				nodes[1]=chains[1].Node;
			}

			GC.KeepAlive(this);
			return nodes;
		}
		#endregion

		#region 静圧計算
		public override bool GetStaticPressureResults(ContainerNode node,ContainerNode beforeNode,ContainerNode nextNode,bool reverseFlow,StaticPressureResults results)
		{
			// Reports the canvas as one fitting. The loss-table key is SpiralCanvas for equal
			// round ends, CubeCylinderCanvas for mixed ends and Canvas otherwise, including
			// unequal round ends.
			base.GetStaticPressureResults(node,beforeNode,nextNode,reverseFlow,results);
			results.ObjectType=StaticPressureResults.ObjectTypes.Fitting;

			StaticPressureResult result=this.CreatePressureResult(node,beforeNode,nextNode,reverseFlow);
			result.ResultType=StaticPressureResult.ResultTypes.Fitting;
			result.ObjectName="キャンバス継手";

			string shapeKey;
			if(this.IsCylinderCanvas())
			{
				shapeKey="SpiralCanvas";
			}
			else if(this.IsCubeCylinderCanvas())
			{
				shapeKey="CubeCylinderCanvas";
			}
			else
			{
				shapeKey="Canvas";
			}

			double coefficient=0;
			PressureLossCoefficientTable table=Application.CalculationTables.PressureLossCoefficients.GetTableByShapeKey(shapeKey,ref coefficient);
			// A result is added only when a table exists for the key. The rubber start and end
			// points are set when at least two points come back. The method returns true either
			// way.
			if(table!=null)
			{
				result.Coefficient=table.Value;
				PointArray rubberPoints=this.GetStaticPressureResultRubberPointsForShapeTypeS(node,beforeNode,nextNode);
				if(rubberPoints.Count>=2)
				{
					result.RubberS=rubberPoints[0];
					result.RubberE=rubberPoints[1];
				}
				results.Add(result);
			}

			GC.KeepAlive(this);
			return true;
		}
		#endregion

		#region 範囲判定
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			// Only the midpoint of the two ends is tested, so a canvas that only partly crosses
			// the clip box is included or excluded by its centre.
			Point center=(this.items[1].Point+this.items[2].Point)*0.5;
			bool ret=viewport.ClipBox.Intersects(center);
			GC.KeepAlive(this);
			return ret;
		}

		public override bool IntersectsFloorRange(Viewport viewport)
		{
			// The floor-range test also uses the midpoint of the two ends.
			Point center=(this.items[1].Point+this.items[2].Point)*0.5;
			bool ret=this.IntersectsFloorRange(viewport,center);
			GC.KeepAlive(this);
			return ret;
		}
		#endregion

		#region 重複判定
		public override bool IsNearShape(Entity entity)
		{
			// Two shapes count as near only if both are canvases, the base check passes and their
			// lengths in data slot 0 are near-equal.
			Canvas canvas=entity as Canvas;
			if(canvas==null)
			{
				return false;
			}

			if(!base.IsNearShape(entity))
			{
				return false;
			}

			if(this.Data.Count>0)
			{
				double length=(double)canvas.get_Data(0);
				if(!Calc.IsNearValue((double)this.get_Data(0),length))
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			return true;
		}

		public override PointArray GetBasePointForOverlapEntity()
		{
			// The overlap base points are the two end points, moved by the external base point for
			// external canvases.
			PointArray points=new PointArray();
			points.Add(this.get_ChainedItem(1).Point);
			points.Add(this.get_ChainedItem(2).Point);
			if(this.IsExternal)
			{
				points.Move(this.ExternalBasePoint);
			}

			GC.KeepAlive(this);
			return points;
		}

		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity,IDrawingSurface drawingSurface)
		{
			// The same canvas-only, base-check and equal-length rule as IsNearShape, applied to
			// overlap detection on a given surface.
			Canvas canvas=dbEntity as Canvas;
			if(canvas==null)
			{
				return false;
			}

			if(!base.IsNearShapeForOverlapEntity(dbEntity,drawingSurface))
			{
				return false;
			}

			if(this.Data.Count>0)
			{
				double length=(double)canvas.get_Data(0);
				if(!Calc.IsNearValue((double)this.get_Data(0),length))
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			return true;
		}

		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			// Overlap checks without a surface pass null as the surface to the surface-aware
			// version.
			return this.IsNearShapeForOverlapEntity(dbEntity,null);
		}
		#endregion

		/// <summary>
		/// 整列用の範囲を取得する.
		/// </summary>
		/// <param name="drawingSurface">サーフェイス</param>
		/// <returns>範囲</returns>
		public override ValleLia.Math.Box GetAlignmentBoundingBox(IDrawingSurface drawingSurface)
		{
			// The box is oriented on the canvas's normal and vector and starts at BasePoint. It
			// grows to cover the eight corners of each body primitive's box, while flanges, centre
			// lines and texts are skipped unless the text key starts with NotSubScriptText.
			ValleLia.Math.Box box=new ValleLia.Math.Box();
			Point normal=this.Normal;
			Point vector=this.Vector;
			box.Normal=normal;
			box.Vector=vector;
			box.Center=this.BasePoint;

			Primitives primitives=this.GetPrimitives(drawingSurface);
			if(primitives!=null)
			{
				bool isFirst=true;
				foreach(string key in primitives.Keys)
				{
					Primitive primitive=primitives[key];
					if((primitive is ValleLia.Primitives.Text)&&!key.StartsWith("NotSubScriptText"))
						continue;

					if(key.StartsWith("Flange")||key.StartsWith("centerline"))
						continue;

					ValleLia.Math.Box primitiveBox=primitive.GetBoundingBox(normal,vector);
					// The first counted primitive re-centres the box before growing it. If none is
					// counted, the box stays centred at BasePoint.
					if(isFirst)
					{
						box.Center=primitiveBox.Center;
						isFirst=false;
					}

					for(int i=0;i<8;i++)
					{
						box.ExpandArea(primitiveBox.get_Edge(i));
					}
				}
			}

			GC.KeepAlive(this);
			return box;
		}
	}
}
