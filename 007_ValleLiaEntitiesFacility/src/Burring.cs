/*
 * Models a burring joint placed under a parent route node. Its height is either stored or, while
 * the stored field is 0, derived from geometry. GetBurringPoint finds the start point on the
 * parent pipe, or uses the insertion depth in unit-chart mode. Height measures from that point to
 * chained item 2, and GetPrimitives draws two quarter arcs, connecting lines and a filled area
 * around the same point. GetMainRoutePipe supplies the parent pipe used in the size, name and
 * aggregate strings. The stored height moves through Copy, Read/Write and the "BurringHeight"
 * parameter, and Backup runs before each change made through Height.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 返し
	/// </summary>
	[Serializable]
	public class Burring : Joint
	{
		/// <summary>
		/// Stored height, where 0 means unset and Height then computes a value instead. Read/Write
		/// persist this raw field and Copy copies it raw, so an unset height stays unset and is
		/// recomputed from the target's own geometry.
		/// </summary>
		private double height;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Burring()
		{
		}

		/// <summary>
		/// 返し高さプロパティ
		/// </summary>
        public double Height
		{
			get
			{
				// Zero acts as the unset marker, so the height is recomputed on every read from
				// the burring point and chained item 2. It falls back to 8 when item 2 or the
				// point is missing.
				if (height == 0)
				{
					Point buffPt = default(Point);
					if ((ChainedItems.ContainsKey(2) == true) && (GetBurringPoint(ref buffPt) == true))
					{
						// The height is the component of (burring point − item 2 point) taken
						// along the reversed item 2 vector via ComponentsOfVector. The sign is
						// then dropped and the value passed to Calc.Round with 3, so only the
						// offset along that axis counts.
						Point vcB = -ChainedItems[2].Vector;
						Point vcE = buffPt - ChainedItems[2].Point;
						double cor = vcE.ComponentsOfVector(vcB);
						cor = System.Math.Abs(cor);
						double ret = Calc.Round(cor, 3);
                        GC.KeepAlive(this);
						return ret;
					}
                    GC.KeepAlive(this);
					// Fallback for a missing chained item 2 or a failed GetBurringPoint;
					// SetSettingHeight uses the same 8 as its settings default.
					return 8;
				}

				return height;
			}
			set
			{
				// Backup runs only on an actual change, and always before the field is
				// overwritten.
				if (this.height != value)
				{
					Backup();
					height = value;
				}
			}
		}

		/// <summary>
		/// 返し高さの取得
		/// </summary>
        public double SettingHeight
		{
			// Raw stored value without the geometric fallback, so 0 here means the height is being
			// computed.
			get { return height; }
		}

		/// <summary>
		/// 返しの始点を返す
		/// </summary>
		/// <param name="point">返しの始点</param>
		/// <returns>true:ポイント取得成功</returns>
        private bool GetBurringPoint(ref Point point)
		{
			double len;
			// Unit-chart mode skips the route lookup and places the point along Vector at the
			// insertion-depth parts property. For example, a depth of 15 gives BasePoint +
			// 15·Vector.
			if (IsUnitChart() == true)
			{
				len = StringConvert.ToDouble(GetPropertyValue("メイン管への差込み深さ"));
                Point wid = Vector * len; 
				Point vcRet = this.BasePoint + wid;
				point = vcRet;
                GC.KeepAlive(this);
				return true;
			}

			ContainerNode  thisNode = GetContainerNode();
			if (thisNode == null)
			{
				return false;
			}

			// Fails when there is no parent route node or its ID is 0.
			ContainerNode jointNode = thisNode.GetWedgeParentRouteNode();
			if ((jointNode != null) && (jointNode.ID != 0))
			{
				ValleLia.Math.Line ln = jointNode.Movement.GetLine();
				// A zero-length movement line is stretched by its vector so the line still has a
				// direction for the later projection.
				if (ln.S.IsNear(ln.E) == true)
				{
					Point vcTmp = jointNode.Movement.Vector;
					ln.E += vcTmp;
				}

				DbEntity parentPipe = FindEntity(jointNode.ID);
				// This is an exact type check, so an entity of a Pipe subclass fails here and the
				// method returns false, while the as-cast in GetMainRoutePipe accepts it.
				if ((parentPipe != null) && (parentPipe.GetType() == typeof(Pipe)) == true)
				{
				    // 基準点取得
					Pipe pipe = parentPipe as Pipe;
					if (pipe != null)
					{
						double wt1 = pipe.Size.Value1;
						double wt2 = pipe.Size.Value2;

						// When the pipe has both end items, its 1→2 segment replaces the movement
						// line, with the same stretch if it has zero length.
						if (pipe.ChainedItems.ContainsKey(1) && pipe.ChainedItems.ContainsKey(2))
						{
							ln.S = pipe.ChainedItems[1].Point;
							ln.E = pipe.ChainedItems[2].Point;
							if (ln.S.IsNear(ln.E) == true)
							{
								Point vcTmp = pipe.ChainedItems[2].Vector;
								ln.E += vcTmp;
							}
						}

                        // The result is BasePoint projected onto the line, then moved along Vector
                        // by half of Size.Value2. For example, a Value2 of 4 moves it 2 units.
                        Point wid = Vector * (wt2 * 0.5);
                        Point bsePt = BasePoint;
                        Point vcRet = ln.Project(bsePt) + wid;
						point = vcRet;
                        GC.KeepAlive(this);
						return true;
					}

                    GC.KeepAlive(this);
					return false;
				}
			}

			return false;
		}

		public Pipe GetMainRoutePipe()
		{
			// Returns the parent route entity cast with as, so a missing node, ID 0 or a non-Pipe
			// entity all give null, and callers then fall back to their base texts.
			ContainerNode thisNode = GetContainerNode();
			if (thisNode == null)
			{
				return null;
			}

			ContainerNode jointNode = thisNode.GetWedgeParentRouteNode();
			if ((jointNode != null) && (jointNode.ID != 0))
			{
				DbEntity parentPipe = FindEntity(jointNode.ID);
                GC.KeepAlive(this);
				return (parentPipe as Pipe);
			}

			return null;
		}

		/// <summary>
		/// 返し高さ設定値の設定
		/// </summary>
		public void SetSettingHeight()
		{
			// Does nothing without chained item 1, whose size aggregate name selects the material
			// part of the settings key.
			if (this.get_ChainedItem(1) != null)
			{
				string type;
				string strks = this.get_ChainedItem(1).Size.GetAggregateName();
				// Any name other than the three listed, including an empty one, keeps Steel.
				type = "Steel";
				if (string.IsNullOrEmpty(strks) == false)
				{
					if (strks == "ステンレス鋼管")
					{
						type = "Stainless";
					}
					else if (strks == "一般配管用ステンレス鋼管")
					{
						type = "StainlessT";
					}
					else if (strks == "サニタリー管")
					{
						type = "Sanitary";
					}
				}

				double wt;

				// wt stays 0 when no exact-Pipe parent is found, so the key then ends in ".0".
				wt = 0;
				ContainerNode thisNode = GetContainerNode();
				if (thisNode != null)
				{
					ContainerNode jointNode = thisNode.GetWedgeParentRouteNode();
					if ((jointNode != null) && (jointNode.ID != 0))
					{
						DbEntity parentPipe = FindEntity(jointNode.ID);
						if ((parentPipe != null) && (parentPipe.GetType() == typeof(Pipe)) == true)
						{
						    // 基準点取得
							Pipe pipe = parentPipe as Pipe;
							if (pipe != null)
							{
								wt = pipe.Size.Value1;
							}
						}
					}
				}

				// For example, type Stainless with a parent Value1 of 3 reads
				// "BurringHeight.Stainless.3", and a missing key yields 8. Assigning through
				// Height triggers Backup if the value changes.
				Height = Settings.GetDouble("BurringHeight." + type + "." + wt, 8);
                GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 各種帳票設定のための製作寸法文字列の取得
		/// </summary>
		/// <returns>各種帳票設定のための製作寸法文字列</returns>
		public override string GetFabricateSizeText()
		{
			// With a main pipe the result is the pipe's text, "×", then this joint's base text;
			// otherwise it is the base text alone.
			Pipe pipe = GetMainRoutePipe();
			if (pipe != null)
			{
				string marksText = "×";

                string sz = pipe.GetFabricateSizeText() + marksText + base.GetFabricateSizeText();
                GC.KeepAlive(this);
				return sz;
			}
            GC.KeepAlive(this);
			return base.GetFabricateSizeText();
		}

		public override string GetFabricatePartsName()
		{
			// Follows the same order as AggregateSize. A main pipe's Value1 of 50 with a base size
			// of "20A" gives "50×20A"; otherwise the base size is used, and if that is empty, the
			// parts item name.
			string grp = base.AggregateSize;

			Pipe mpipe = GetMainRoutePipe();
			if (mpipe != null)
			{
				string ret = string.Format("{0}×{1}", mpipe.Size.Value1, grp);
                GC.KeepAlive(this);
				return ret;
			}

			if (string.IsNullOrEmpty(grp) == false)
			{
                GC.KeepAlive(this);
				return grp;
			}

			return base.PartsItemName;
		}

		/// <summary>
		/// 描画プリミティブの取得
		/// </summary>
		/// <param name="drawingSurface">提供された描画サーフェイス</param>
		/// <param name="thisNode">提供されたエンティテイの属するコンテナノード参照変数</param>
		/// <returns>プリミティブ</returns>
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode thisNode)
		{
			// もし、投影面が一致しているのなら 
			if ((drawingSurface.Type == DrawingSurfaceType.Normal) && (canSingleDepiction(drawingSurface) == false) && (ChainedItems.Count == 2))
			{
				// Custom drawing needs a Normal surface, no single depiction and exactly two
				// chained items. The entity normal must also be parallel to the view Z axis mapped
				// back through the reverse transform; otherwise the base drawing is used.
				Matrix mtx = drawingSurface.TransformReverseMatrix;
				Point vcCk = Point.ZVector * mtx;
				var vcNlm = this.Normal;
				if (vcNlm.IsParallel(vcCk) == false)
				{	
					// 投影面と異なるのならコールベースへ
                    GC.KeepAlive(this);
					return base.GetPrimitives(drawingSurface, ref thisNode);
				}

				PartsItem pi = GetPartsItem();
				if (pi == null)
				{
					return base.GetPrimitives(drawingSurface, ref thisNode);
				}

				// 見誤り防止のパーツコードを持つ場合
				if (PartsID.IsQuestionDispPartsID())
				{
                    GC.KeepAlive(this);
					return GetQuestionPrimitives(drawingSurface);
				}

                // 部品が登録されていない場合
				if ((pi.Parts.Count == 0) && (pi.IsEmptyPropertyDatas()))
				{
					// パーツコードにプロパティ情報がない場合
                    GC.KeepAlive(this);
					return GetQuestionPrimitives(drawingSurface);
				}

				double outerDia;
								
				// Half of the outer-diameter parts property, used as a radius; for example, 60.5
				// gives 30.25.
				outerDia = StringConvert.ToDouble(pi.GetPropertyValue("外径")) * 0.5;

				Point pt = new Point();
                // If no burring point is found, control falls through to the base drawing at the
                // end of the method.
                if (GetBurringPoint(ref pt) == true)
                {
					// 長さを求める
					double len = 5;
					bool mms = false;
					double fl = pt.Distance(ChainedItems[2].Point);
					// Arc radius len is 5, reduced to the point-to-item-2 distance when that is
					// shorter. mms then suppresses the two side lines; for example, a distance of
					// 3 gives len 3 and no side lines.
					if (5 > fl)
					{
						len = fl;
						mms = true;
					}
					// プリミティブの作成
					ValleLia.Primitives.Primitives pp = new ValleLia.Primitives.Primitives();
					ValleLia.Primitives.Arc burring;
					ValleLia.Primitives.Arc burring0;
					ValleLia.Primitives.PaintArea pant;
                    if (pp != null)
					{
                        // First arc is centred at pt + YVector·(len + outer radius) + Vector·len,
                        // with radius len, sweeping from 180° through 90°. With len 5 and radius
                        // 30.25, the centre lies 35.25 to the side and 5 forward.
                        burring = new ValleLia.Primitives.Arc();
						Point wid = this.Vector * len;
						var dir = this.YVector;
						double rad = len + outerDia;
						Point dir0 = dir * rad;
						Point adjSt = pt + dir0;
						adjSt = adjSt + wid;
						burring.Shape.Center = adjSt;
						burring.Shape.Radius = len;
						burring.Shape.StartAngle = 180;
						burring.Shape.SweepAngle = 90;
						burring.Shape.Normal = this.Normal;
						burring.Shape.Vector = this.Vector;
						pp.Add("BurringArc1", burring);

                        // Mirror arc on the −YVector side with the same radius, sweeping from 90°
                        // through 90°.
                        burring0 = new ValleLia.Primitives.Arc();
						Point wid0 = this.Vector * len;
						var dir2 = this.YVector;
						Point dir3 = dir2 * rad;
						Point adjSt2 = pt - dir3;
						adjSt2 = adjSt2 + wid0;
                        burring0.Shape.Center = adjSt2;
                        burring0.Shape.Radius = len;
                        burring0.Shape.StartAngle = 90;
                        burring0.Shape.SweepAngle = 90;
                        burring0.Shape.Normal = this.Normal;
                        burring0.Shape.Vector = this.Vector;
                        pp.Add("BurringArc2", burring0);

				        // Cross line through item 2's point spanning the outer diameter, from st1
				        // on the −YVector side to st2 on the +YVector side.
				        var dir1 = this.YVector;
						Point dir4 = dir1 * outerDia;
						Point st1 = ChainedItems[2].Point - dir4;
						var dir5 = this.YVector;
						Point dir6 = dir5 * outerDia;
						Point st2 = ChainedItems[2].Point + dir6;
						ValleLia.Primitives.Line s02e02 = new ValleLia.Primitives.Line();
						s02e02.Shape.S = st1;
						s02e02.Shape.E = st2;
						pp.Add("BurringLine1", s02e02);
					
						if (mms == false)
						{
							// Drawn only when len was not reduced: these lines run from st1 and
							// st2 to points one outer radius either side of pt, advanced by
							// Vector·len.
							ValleLia.Primitives.Line s02e05 = new ValleLia.Primitives.Line();
							s02e05.Shape.S = st1;
							Point wid1 = this.Vector * len;
							var dir7 = this.YVector;
							Point dir8 = dir7 * outerDia;
							Point adjPt1 = pt - dir8;
							adjPt1 = adjPt1 + wid1;
							s02e05.Shape.E = adjPt1;
							pp.Add("BurringLine2", s02e05);

							ValleLia.Primitives.Line s01e06 = new ValleLia.Primitives.Line();
							s01e06.Shape.S = st2;
							Point wid2 = this.Vector * len;
							var dir9 = this.YVector;
							Point dir10 = dir9 * outerDia;
							Point adjPt2 = pt + dir10;
							adjPt2 = adjPt2 + wid2;
							s01e06.Shape.E = adjPt2;
							pp.Add("BurringLine3", s01e06);
						}

						// The fill outline runs through the first arc's points, then st2 and st1,
						// then the second arc's points. Arc end points are flagged false and
						// interior points true, and Points and IsSplines grow in step.
						pant = new ValleLia.Primitives.PaintArea();
						Point checkPt;

						PointArray crvPts1 = burring.Shape.Divide();
						int n;
						for (n = 0; n < crvPts1.Count; n++)
						{
							checkPt = crvPts1[n];
							pant.Points.Add(checkPt);
							if ((n == 0) || (n == crvPts1.Count - 1))
							{
								pant.IsSplines.Add(false);
							}
							else
							{
								pant.IsSplines.Add(true);
							}
						}

						pant.Points.Add(st2);
						pant.IsSplines.Add(false);
						pant.Points.Add(st1);
						pant.IsSplines.Add(false);

						PointArray crvPts02 = burring0.Shape.Divide();
						for (n = 0; n < crvPts02.Count; n++)
						{
							checkPt = crvPts02[n];
							pant.Points.Add(checkPt);
							if ((n == 0) || (n == crvPts02.Count - 1))
							{
								pant.IsSplines.Add(false);
							}
							else
							{
								pant.IsSplines.Add(true);
							}
						}

						pp.Add("area", pant);
                    }

                    if(canSingleDepiction(drawingSurface) == false)
						GetCenterLinePrimitives(pp, drawingSurface);

					return pp;
				}
			}

            GC.KeepAlive(this);
			return base.GetPrimitives(drawingSurface, ref thisNode);
		}

        /// <summary>
        /// エンティティの規格(フォーマット済み）
        /// </summary>
        public override string FormatedSize
        {
            get
            {
                string parts_code = PartsItemName;

                string spc = " ";
                string attribute = "通称";
                // Without a main pipe the text is the parts system data for the attribute, a
                // space, and the base fabricate size. With a main pipe, that pipe's FormatedSize
                // and "×" are inserted before the base size.
                string share = get_PartsSystemData(attribute) + spc + base.GetFabricateSizeText();

                Pipe m_pipe = GetMainRoutePipe();
                if (m_pipe != null)
                {
                    string attribute1 = "通称";
                    string shareTag = string.Format("{0} {1}×{2}", get_PartsSystemData(attribute1), m_pipe.FormatedSize, base.GetFabricateSizeText());
                    GC.KeepAlive(this);
                    return shareTag;
                }

                GC.KeepAlive(this);
                return share;
            }
        }

       /// <summary>
		/// ウインドキーに対応する状態を返す
		/// </summary>
		/// <param name="name">ウインドキー</param>
		public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
		{
			// Only a RemakeUnconditional flag from the base is refined: for a module route, a
			// "BurringHeight" change is narrowed to RemakeSize, and every other flag passes
			// through unchanged.
			ContainerNode.WorkFlag flg = base.GetContainerNodeWorkFlag(name);
			if (flg != ContainerNode.WorkFlag.RemakeUnconditional)
			{
				return flg;
			}

			var thisRoute = IsModuleByAroundRoute();
			if (thisRoute == true)
			{
				if (name == "BurringHeight")
				{
					// モジュール対象の場合は、サイズの場合にサイズ更新を通知する
	                GC.KeepAlive(this);
					return ContainerNode.WorkFlag.RemakeSize;
				}
			}

			return ContainerNode.WorkFlag.RemakeUnconditional;
		}


		/// <summary>
		/// 集計用のグループキー
		/// </summary>
		public override string AggregateGroupKey
		{
			get { return "Burring"; }
		}

		/// <summary>
		/// 集計用の型式
		/// </summary>
		public override string AggregateModelNumber
		{
			get
			{
				// Model number comes from chained item 1's size aggregate name, or from the parts
				// property when that item is missing.
				if (get_ChainedItem(1) != null)
				{
					string str = get_ChainedItem(1).Size.GetAggregateName();
					GC.KeepAlive(this);
					return str;
				}

                GC.KeepAlive(this);
				return GetPropertyValue("略号");
			}
		}

		

		/// <summary>
		/// 集計用のサイズ
		/// </summary>
		public override string AggregateSize
		{
			get
			{
				// Main pipe Value1, "×" and the base size; with no main pipe, an empty base size
				// falls back to the parts item name.
				string grp = base.AggregateSize;

				Pipe mpipe = GetMainRoutePipe();
				if (mpipe != null)
				{
					string ret = string.Format("{0}×{1}", mpipe.Size.Value1, grp);
                    GC.KeepAlive(this);
					return ret;
				}

				if (string.IsNullOrEmpty(grp) == false)
				{
                    GC.KeepAlive(this);
					return grp;
				}

				return base.PartsItemName;
			}
		}

		/// <summary>
		/// エンティティの複製を作成します
		/// </summary>
		/// <returns>作成した複製</returns>
		public override DbEntity Clone()
		{
			Burring cloneObject = new Burring();
			cloneObject.Copy(this);
			return cloneObject;
		}

		/// <summary>
		/// オブジェクト間の複製
		/// </summary>
		/// <param name="sourceEntity">複製のコピー元オブジェクト</param>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);

			// Height is copied only from another Burring; any other source leaves this height as
			// it was.
			Burring src = sourceEntity as Burring;
			if (src != null)
			{
				height = src.height;
			}
		}

		/// <summary>
		/// データベース（DXF）から読込みを行う
		/// </summary>
		/// <param name="reader">リーダークラス</param>
		public override void Read(DictionaryReader reader)
		{
		    // 各クラスプロパティの読込み
			base.Read(reader);
			// 高さ
			reader.ReadDouble("Height", ref height);
            GC.KeepAlive(this);
		}

		/// <summary>
		/// データベース（DXF）に書込みを行う
		/// </summary>
		/// <param name="writer">ライタークラス</param>
		public override void Write(DictionaryWriter writer)
		{
		    // 各クラスプロパティの書込み
			base.Write(writer);
			// 高さ
			writer.WriteDouble("Height", height);
            GC.KeepAlive(this);
		}

		/// <summary>
		/// パラメータの取得
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">パラメータ値</param>
		/// <returns>指定されたパラメータ名を解釈できた場合は true</returns>
		[return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
		{
			// Base parameters take priority. "BurringHeight" reports the effective Height, so an
			// unset height reports the computed value or 8.
			if (base.GetParameter(name, ref value) == true)
			{
				return true;
			}

		    // 追加分
			if (name == "BurringHeight")
			{
				double dv = this.Height;
				value = dv.ToString();
                GC.KeepAlive(this);
				return true;
			}

			return false;
		}

		/// <summary>
		/// パラメータの書込み
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">パラメータ値</param>
		/// <returns>指定されたパラメータ名を解釈できた場合は true</returns>
		[return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
		{
			// Goes through the Height setter, so Backup runs on a change, and a value of "0"
			// returns the entity to computed mode.
			if (base.SetParameter(name, value) == true)
			{
				return true;
			}

		    // 追加分
			if (name == "BurringHeight")
			{
				Height = StringConvert.ToDouble(value);
                GC.KeepAlive(this);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets IDs of property.
		/// </summary>
		/// <param name="arg">GetPropertyID Arguments</param>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// The height ID is appended after the base IDs, and external parts IDs are then merged
			// in.
			StringCollection ret = base.GetPropertyIDs(arg);

			// 自身のプロパティIDの追加
			ret.Add("Route.BurringHeight");
            GC.KeepAlive(this);
			return UnionExternalPartsPropertyIDs(ret);
		}

		/// <summary>
		/// Gets whether the given propertyID is editable or a reference, plus
		/// whether the propertyID applies to this class.
		/// </summary>
        /// <param name="propertyID">Target property ID</param>
		public override PropertyState GetPropertyState(string propertyID)
		{
			// A base None becomes ReadOnly only for "Route.BurringHeight" and is otherwise
			// returned as is; states other than None and ReadOnly are returned untouched. A
			// ReadOnly "Parts." ID is then re-evaluated against the external parts state, with
			// ReadOnly as fallback.
			var state = base.GetPropertyState(propertyID);
			if (state == PropertyState.None)
			{
				if (propertyID == "Route.BurringHeight")
				{
					state = PropertyState.ReadOnly;
				}
				else
				{
                    return state;
				}
			}
			else if (state != PropertyState.ReadOnly)
			{
				return state;
			}
			if (propertyID.StartsWith("Parts.") == true)
			{
				state = GetExternalPartsPropertyState(propertyID, PropertyState.ReadOnly);
			}
    		return state;
		}

		/// <summary>
		/// 不可視状態でのプリミティブを返す
		/// </summary>
		/// <param name="drawingSurface">提供された描画サーフェイス</param>
		/// <returns>不可視状態でのプリミティブ</returns>
        public override ValleLia.Primitives.Primitives GetPrimitivesHiddenEntity(IDrawingSurface drawingSurface)
		{
			// 描画を打ち切る面に一致しているならプリミティブの作成は行わない
			if (drawingSurface != null)
			{
				// Returns null when the entity lies in a hide area of the surface; a null surface
				// skips this test.
				bool isHide = this.ContainsHideAreas(drawingSurface);
				if (isHide == true)
				{
					return null;
				}
			}

			PartsItem pi = GetPartsItem();
			if (pi == null)
			{
				// パーツ情報がない場合はベースへ
                return base.GetPrimitivesHiddenEntity(drawingSurface);
			}
	
			// 部品のプリミティブを返す
			ValleLia.Databases.PartsAlignmentInfo pai = this.PartsAlignmentInfo;
			// Hidden drawing uses the parts item's primitives, placed by PartsAlignmentInfo and
			// ValueParameter, instead of the arcs built in GetPrimitives.
			ValleLia.Primitives.Primitives ret = pi.GetPrimitives(pai, ValueParameter, drawingSurface);
            GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 定尺設定時の追加パラメータ設定
		/// </summary>
		/// <param name="params">部品設定に関するパラメータ</param>
		/// <param name="isSetSize">定尺寸法を設定するか</param>
		public override void SetSpotPartsParameters(
			ValleLia.Tools.SettingsProvider @params, 
			[MarshalAs(UnmanagedType.U1)] bool isSetSize)
        {
			// Only for an entity with a container ID, a parameter set and a provider: a positive
			// value under the key is copied into the provider before the base runs, while 0 or
			// negative values leave the provider unchanged.
			if ((ContainerID != 0) && (ValueParameter.Parameter != null) && (@params != null))
			{
				// 定尺設定モジュール登録部品では、高さパラメータがサイズ設定では賄えない
				// 定尺部品用の「返し高さ」キーを取得する
				string key = "パラメータＸ";
				double h = ValueParameter.Parameter.GetDouble(key, 0);
				if ( h > 0 )
				{
					@params.set_Double("パラメータＸ", h);
				}
			}

			base.SetSpotPartsParameters(@params, isSetSize);
		}

		/// <summary>
		/// 返し高さを含むプロパティで、集計表示が同じかどうか
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearShape(Entity entity)
		{
			Burring chk = entity as Burring;
			if (chk == null)
			{
				return false;
			}

			// Checks run in order: Burring type, base shape, then effective heights compared
			// exactly, so 8.0005 and 8 count as different.
			if (base.IsNearShape(entity) == false)
			{
				return false;
			}
			
			if (this.Height != chk.Height)
			{	
                GC.KeepAlive(this);
				return false;
			}

			return true;
		}

        /// <summary>
        /// IFC情報を取得する
        /// </summary> 
        /// <param name="schemaVersion">出力バージョン</param>
        /// <returns>IFC 情報クラスへのリファレンス</returns>
        public override IfcEntityClass GetIfcEntityClass(string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
        {
            // Unit-chart entities are reported under OriginEntityTypeName instead of their own
            // type.
            if (IsUnitChart() == true)
            {
                return base.GetIfcEntityClass(OriginEntityTypeName, representationType, schemaVersion);
            }

            return base.GetIfcEntityClass(representationType, schemaVersion);
        }
    }
}
