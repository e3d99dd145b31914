/*
 * Shows or hides the option panels of the spot-part placement command, builds one straight duct
 * centred on the spot point, and links a diffuser to a box with a duct. The panel setters share
 * one pattern: drop the panel held in a field, then create and add a new one only when the current
 * tree, tab or command ID needs it. CreateDuctEntity and CreateSubParts both work through the
 * shared createArg and fEntity fields. CreateSubParts expects fEntity to hold the diffuser,
 * briefly lets it hold the box, and sets it back to the diffuser at the end. ConnectEntity relies
 * on GetChainNo to pick ports and on GetContainerForDiffuser to build the duct template.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValleLia.Databases;
using Line = ValleLia.Math.Line;
using Message = ValleLia.Application.Message;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 設備部品配置のクラスです。
	/// </summary>
	public partial class SpotPartsCreate : Command
	{
		/// <summary>
		/// 断熱シンボル（高さ、一般）と実線で隠線のパネルを設定します
		/// </summary>
		private void SetSymbolHiddenLinePanel(SpotPartsCreateArg createArg)
		{
			// The old panel is always removed first, so calling this again never leaves two
			// copies; the field is cleared so later null checks see that no panel is shown.
			SpotPartsCreateSymbolHiddenLinePanel fomenerPanel = symbolHiddenLinePanel;
			if (fomenerPanel != null)
			{
				this.RemovePanel(symbolHiddenLinePanel);
				this.symbolHiddenLinePanel = null;
			}

			// The saved alignment index is read from Parameters with SpotInfo.AlignmentIndex as
			// the default. For this tree name the key uses the item's FullID, so each item keeps
			// its own value; otherwise it uses FolderFullID, so items in one folder share a value.
			if (this.Arg.SelectTreeDialogName == "汎用記号[部材]")
			{
				createArg.AlignmentIndex = ValleLia.Application.Parameters.GetInt32(createArg.PartsItem.FullID + ".AlignmentIndex", createArg.SpotInfo.AlignmentIndex);
				symbolHiddenLinePanel = new SpotPartsCreateSymbolHiddenLinePanel();
				this.AddPanel(symbolHiddenLinePanel, 10);
			}
			else
				createArg.AlignmentIndex = ValleLia.Application.Parameters.GetInt32(createArg.PartsItem.FolderFullID + ".AlignmentIndex", createArg.SpotInfo.AlignmentIndex);
		}

		/// <summary>
		/// 「経路情報を追記する」チェックボックスの表示・非表示
		/// </summary>
		private void SetDesignSymbolAddMarkPanel(SpotPartsCreateArg createArg)
		{
			DesignSymbolAddMarkPanel designSymbolAddMarkPanel = this.designSymbolAddMarkPanel;
			if (designSymbolAddMarkPanel != null)
			{
				this.RemovePanel(designSymbolAddMarkPanel);
				this.designSymbolAddMarkPanel = null;
			}

			// The panel is built only when route text may be added and the design symbol tab is
			// active; otherwise the field stays null after the removal above.
			if (createArg.AddRouteInfomationText && Arg.IsDesignSymbolTab)
			{
				this.designSymbolAddMarkPanel = new DesignSymbolAddMarkPanel();
				this.designSymbolAddMarkPanel.AddMarkChecked += new EventHandler(AddMarkChecked);
				this.AddPanel(this.designSymbolAddMarkPanel, 10);
			}
		}

		/// <summary>
		/// シングルダブルのパネルを設定します
		/// </summary>
		private void SetSingleDoublePanel(SpotPartsCreateArg createArg)
		{
			SpotPartsSingleDoublePanel sdPanel = singleDoublePanel;
			if (sdPanel != null)
			{
				this.RemovePanel(sdPanel);
				this.singleDoublePanel = null;
			}

			// Same remove-then-maybe-add pattern; OnSingleDoublePanelChanged is hooked on each new
			// panel, because the old panel and its handler were dropped above.
			if (IsSingleDoubleEnabled(createArg))
			{
				singleDoublePanel = new SpotPartsSingleDoublePanel();
				singleDoublePanel.PanelChanged += this.OnSingleDoublePanelChanged;
				this.AddPanel(singleDoublePanel);
			}
		}

		/// <summary>
		/// Cmd.Parts.SpotPartsCreate.DlgSymbol用基準階パネルの表示処理
		/// </summary>
		private void SetDlgSymbolBaseFloorPanel(SpotPartsCreateArg createArg)
		{
			// The height panel is always removed and is shown again, in Figure2D mode, only for
			// the DlgSymbol command ID.
			this.RemoveHeightPanel();
			if (createArg.ID == "Cmd.Parts.SpotPartsCreate.DlgSymbol")
				this.AddHeightPanel("Figure2D");
		}

		/// <summary>
		/// ダクト生成
		/// </summary>
		private void CreateDuctEntity(bool isRect, bool isCardboard)
		{
			//PartsSubSet
			uint id = this.GetPartsSubsetID(isRect, isCardboard);
			// The subset can be null here; the size updates below are then skipped and the size
			// keeps the raw parameter values.
			PartsSubSet subset = base.FindEntity(id) as PartsSubSet;

			//コンテナ生成
			Container container = (Container)base.CreateEntity(typeof(Container));
			// A fresh common attribute is set, so the duct takes the unset-duct purpose, the
			// chosen subset, the current layer and, if a design panel exists, its pen settings;
			// paint is copied only when the panel shows paint.
			container.CommonAttribute = new FacilityCommonAttribute();
			container.CommonAttribute.PurposeID = GetPurposeID();
			container.CommonAttribute.PartsSubSetID = id;
			container.CommonAttribute.LayerID = GetLayerID();
			if (this.DesignPanel != null)
			{
				container.CommonAttribute.PenColor = this.DesignPanel.Color;
				container.CommonAttribute.PenPattern = this.DesignPanel.Pattern;
				container.CommonAttribute.PenWidth = this.DesignPanel.Width;
				if (this.DesignPanel.VisiblePaint)
					container.CommonAttribute.Paint = this.DesignPanel.Paint;
			}
			container.CommonAttribute.Single = false;
			container.CommonAttribute.InsulationThickness = 0.0;
			container.CommonAttribute.BaseFloorName = createArg.FloorName;

			//ダクトに必要な引数を設定
			CreateContainerArg arg = new CreateContainerArg();
			Size size = new Size();
			arg.Size = size;
			if (isRect)
			{
				if (isCardboard)
					arg.Size.Category = "矩形ダンボールダクト系";
				else
					arg.Size.Category = "矩形ダクト系";
				// W and H fall back to 400 when the part parameters have no Duct_W or Duct_H; for
				// a rectangular duct the subset may then adjust the outer size.
				arg.Size.W = createArg.Parameter.GetDouble("Duct_W", 400.0);
				arg.Size.H = createArg.Parameter.GetDouble("Duct_H", 400.0);

				if (subset != null)
					subset.UpdateRectDuctOutsize(arg.Size);
			}
			else if (isCardboard)
			{
				arg.Size.Category = "多角形ダンボールダクト系";
				arg.Size.Inside = createArg.Parameter.GetDouble("Duct_D", 400.0);
				if (subset != null)
					subset.FindPipeSize(arg.Size);
			}
			else
			{
				arg.Size.Category = "円形ダクト系";
				arg.Size.Diameter = createArg.Parameter.GetDouble("Duct_D", 400.0);
			}
			arg.UseSaddle = false;
			arg.TopUseSaddle = false;
			arg.AlignmentV = 0;
			arg.AlignmentH = 0;
			arg.ConnectHeight = false;
			arg.Direction = false;
			arg.AutoRemoveHeightDuct = 0.0;

			//配置位置の線の開始・終了点を設定
			double length = createArg.Parameter.GetDouble("LengthRealLines", 400.0);
			// The duct runs along the X axis turned by the spot rotation. Example: length 400 with
			// no rotation gives sub = (400,0), so p0 = spot+(200,0) and p1 = spot−(200,0), a duct
			// centred on the spot point.
			Point sub = ((Point.XVector * length) * createArg.RotateMatrix);

			PointArray points = new ValleLia.Math.PointArray();
			Point s = sub / 2.0;
			Point p0 = createArg.SpotPoint + s;
			points.Add(p0);
			s = sub / 2.0;
			Point p1 = createArg.SpotPoint - s;
			points.Add(p1);

			//ダクトを分割するフラグを確保
			string keyAutomaticDivisionDuct = "StaticSettings.Facility.AutomaticDivisionDuct";
			// The automatic duct division setting is saved, then forced off so that
			// CreateContainer builds one piece from the two points; it is set back after the move.
			bool st = base.DrawingSettings.GetBoolean(keyAutomaticDivisionDuct, true);

			//ダクトを分割しない
			keyAutomaticDivisionDuct = "StaticSettings.Facility.AutomaticDivisionDuct";
			base.DrawingSettings.set_Boolean(keyAutomaticDivisionDuct, false);

			//ダクト生成
			short no0 = 0;
			uint id0 = 0u;
			List<uint> removeIds = new List<uint>();
			// id0 starts at 0 and is passed by ref; after the call the entity it names is taken as
			// the new duct.
			container.CreateContainer(arg, points, ref id0, ref no0, 0u, 0, removeIds);

			// fEntity is set even when the lookup fails, so a failed build leaves fEntity null and
			// skips T16 and the move.
			FacilityEntity fe = base.FindEntity(id0) as FacilityEntity;
			this.fEntity = fe;
			if (fe != null)
			{
				string keyT16 = "T16";
				fEntity.SetParameter(keyT16, createArg.Parameter.GetString("T16", false.ToString()));

				//移動
				DbEntities entities = new DbEntities();
				MoveArg arg2 = new MoveArg();
				// The alignment offset is applied both to the duct and, through MoveContainer, to
				// the container data tied to it.
				Point moveVector = this.GetAlignmentPoint(this.fEntity);
				arg2.MoveVector = moveVector;
				entities.Add(this.fEntity);
				this.fEntity.Move(arg2);
				container.MoveContainer(entities, arg2.MoveVector, null);
			}

			//ダクト分割するフラグを復帰
			string key = "StaticSettings.Facility.AutomaticDivisionDuct";
			// Restores the saved value, so the user's division setting is unchanged once the duct
			// exists.
			base.DrawingSettings.set_Boolean(key, st);
		}

		/// <summary>
		/// ディフューザー種類に応じて用途IDを取得
		/// </summary>
		private uint GetPurposeID()
		{
			// Returns the ID of the first Purpose whose type is the unset-duct name; with no
			// Purpose entities or no match it returns 0.
			DbEntities pEntities = FindEntities(typeof(Purpose));
			if (pEntities != null && pEntities.Count > 0)
			{
				Purpose purpose = null;
				string sType = "未設定のダクト";
				foreach (DbEntity entity in pEntities.Values)
				{
					purpose = entity as Purpose;
					if (purpose.PurposeType == sType)
						return entity.ID;
				}
			}
			return 0;
		}

		/// <summary>
		/// PartsSubsetの生成
		/// </summary>
		/// <param name="isRect"></param>
		/// <param name="isCardboard"></param>
		/// <returns></returns>
		private uint GetPartsSubsetID(bool isRect, bool isCardboard)
		{
			// The subset order is read from the document settings so that, when several subsets
			// fit a category, the lookup follows that order.
			PartsSubSetOrder subSetOrder = new PartsSubSetOrder();
			subSetOrder.Load(this.DocumentSettings);
			PartsSubSet subSet;
			uint nSubsetID;
			DbEntities entities = FindEntities(typeof(PartsSubSet));
			
			if (isRect)
			{
				if (isCardboard)
					nSubsetID = Container.GetSubsetToSizeCategory(entities, subSetOrder, "矩形ダンボールダクト系", 0);
				else
					nSubsetID = Container.GetSubsetToSizeCategory(entities, subSetOrder, "矩形ダクト系", 0);
			}
			else if (isCardboard)
				nSubsetID = Container.GetSubsetFromFolderID(entities, subSetOrder, createArg.PartsItem.FolderFullID);
			else
				nSubsetID = Container.GetSubsetToSizeCategory(entities, subSetOrder, "円形ダクト系", 0);

			// A nonzero ID means an existing subset fits and no new entity is made. Polygonal
			// cardboard ducts are matched by the part's folder ID, and the other kinds by size
			// category.
			if (nSubsetID != 0)
				return nSubsetID;

			// With no match, a new subset is built from the part item: one pipe using the folder
			// path, the item name and default joints, named "name (material)".
			subSet = (PartsSubSet)CreateEntity(typeof(PartsSubSet));
			PartsSubSetPipe pipe = new PartsSubSetPipe(subSet);
			pipe.AssemblyPath = createArg.PartsItem.FolderFullID;
			string name = createArg.PartsItem.GetPropertyValue("名称");
			pipe.SetDefaultJoiningMethod();
			pipe.Name = name;
			subSet.Name = name + " (" + createArg.PartsItem.GetPropertyValue("材料名") + ")";
			subSet.Pipes.Add(pipe);
			subSet.SetPipesDefaultJoint();

			return subSet.ID;
		}

		/// <summary>
		/// ディフューザー情報からユニット基本姿図を作成します
		/// </summary>
		private void CreateSubParts()
		{
			// DiffuserBoxIsCreate is true only while CreateEntity runs; after it returns,
			// this.fEntity is treated as the box just made.
			createArg.DiffuserEntity = this.fEntity;
			createArg.DiffuserBoxIsCreate = true;
			this.CreateEntity();
			createArg.DiffuserBoxIsCreate = false;

			SpotPartsCreateArg subCreateArg = this.createArg;

			if (subCreateArg.DiffuserBoxChecked)
			{
				FacilityEntity diffuser = subCreateArg.DiffuserEntity;
				FacilityEntity box = this.fEntity;
				// Grouping runs only when both entities exist and ConnectEntity succeeds.
				if (diffuser != null && box != null && ConnectEntity(diffuser, box))//ダクト接続に成功したら
				{

					//ボックスのグルーピングになるダクトを
					DbEntities routes = createArg.DiffuserEntity.GetRouteAll(null);
					DbEntities ConnectDucts = new DbEntities();
					foreach (DbEntity route in routes.Values)
					{
						FacilityEntity fy = route as FacilityEntity;
						if (fy != null
							&& fy.IsRoute())
						{
							ContainerNode cn = fy.GetContainerNode();
							if (cn != null)
							{
								for (int i = 0; i < cn.SingleIDCount; ++i)
								{
									DbEntity mated = FindEntity(cn.get_SingleID(i));
									if (mated != null)
										ConnectDucts.Add(mated);
								}
							}
						}
					}
					if (ConnectDucts.Count > 0)
						routes.Add(ConnectDucts);
					routes.Add(createArg.DiffuserEntity);

					base.Grouping(routes);
				}
			}

			//配置を戻す
			subCreateArg = this.createArg;
			// fEntity is set back to the diffuser and DiffuserEntity is cleared, so later steps
			// work on the diffuser again.
			fEntity = subCreateArg.DiffuserEntity;
			subCreateArg.DiffuserEntity = null;
		}

		//ディフューザーとボックスを接続する
		private bool ConnectEntity(FacilityEntity fentity0, FacilityEntity fentity1)
		{
			short no0 = 0, no1 = 0;
			// no0 is a port on fentity0 and no1 a port on fentity1; a value of -1 means fentity1
			// is a box found by position rather than by port number.
			if (!this.GetChainNo(fentity0, fentity1, ref no0, ref no1))
			{
				Message.Stock.Error("接続可能な接続口を見つけることができませんでした");
				return false;
			}

			Container container = this.GetContainerForDiffuser(fentity0, no0);
			if (container == null)
				return false;

			ChainedItem item0 = null, item1 = null;
			// Ports are resolved only when no0 is positive and no1 is negative; in every other
			// case item0 and item1 stay null and the method returns false.
			if (no0 > 0 && no1 < 0)
			{
				item0 = fentity0.get_ChainedItem(no0);
				if (item0 != null)
				{
					Point vl = -item0.Vector;
					item1 = fentity1.GetChainedItem(item0.Point, vl);
				}
			}

			if (item0 != null && item1 != null)
			{
				PointArray points = new PointArray();
				bool addDummyPoint = false;
				// Ports at the same point can only be joined for Smoke2 diffusers. The route is
				// then the port point plus one step along the port vector, and AddDummyPoint marks
				// the extra point.
				if (item0.Point.IsNear(item1.Point))
				{
					if (fentity0.EntityType == "Facility.Diffuser.Smoke2")
					{
						if (item0.Point.IsNear(item1.Point))
						{
							points.Clear();
							points.Add(item0.Point);
							Point v2 = item0.Point + item0.Vector;
							points.Add(v2);
							addDummyPoint = true;
						}
					}
					else
					{
						Message.Stock.Error("接続可能な接続口を見つけることができませんでした");
						return false;
					}
				}
				else
				{
					points.Add(item0.Point); 
					points.Add(item1.Point);
				}

				// CreateContainer is called only when the route has exactly two points.
				if (points != null && points.Count == 2)
				{

					//コンテナをディフューザ内に生成
					uint fromId = fentity0.ID;
					short index0 = no0;
					uint toId = fentity1.ID;
					short no2 = no1;
					// The template comes from the diffuser's port, with W and H swapped when the
					// port is turned 90 degrees.
					CreateContainerArg arg = this.GetCreateContainerArg(item0);
					arg.AddDummyPoint = addDummyPoint;
					List<UInt32> removeids = new List<UInt32>();
					container.CommandName = "Cmd.Facility.Connect";

					
					// On failure, entity updates are cancelled and SelectByEnter is turned off
					// before the error is shown and false returned.
					if (!container.CreateContainer(arg, points, ref fromId, ref index0, toId, no2, removeids))
					{
						CancelUpdateEntities();
						this.cmdSelectPoint.SelectByEnter = false;
						Message.Stock.Error("ピッチに100未満の数値は指定できません。");
						return false;
					}
					return true;
				}
			}
			return false;
		}

		//ディフューザーとダクトの接続口を取得する
		private bool GetChainNo(FacilityEntity facilityEntity0, FacilityEntity facilityEntity1, ref short no0, ref short no1)
		{
			//チェインドアイテムのあるほうが fentity0
			FacilityEntity fentity0 = facilityEntity0;
			FacilityEntity fentity1 = facilityEntity1;
			bool isChange = false;

			//どちらかに、チェインドアイテムがあればfentity0に入れる
			if (this.IsBox(facilityEntity0) && this.IsBox(facilityEntity1))
			{
				// Two boxes can never be paired.
				return false;
			}
			// The entity with ports is placed in fentity0. The two are swapped when only the
			// second has ports, or when both have ports and the first is a box. isChange records
			// the swap so the port numbers can be put back in the caller's order.
			if (facilityEntity0.ChainedItems != null && facilityEntity0.ChainedItems.Count > 0)
			{
				//ディフューザーのポートをペアに
				if (facilityEntity1.ChainedItems != null && facilityEntity1.ChainedItems.Count > 0
										   && IsBox(facilityEntity0))
				{
					fentity0 = facilityEntity1;
					fentity1 = facilityEntity0;
					isChange = true;
				}
			}
			else
			{
				//ダクトのポートをペアに
				if (facilityEntity1.ChainedItems != null && facilityEntity1.ChainedItems.Count > 0)
				{
					fentity0 = facilityEntity1;
					fentity1 = facilityEntity0;
					isChange = true;
				}
				else
				{
					//両方、チェインドアイテムを持っていない
					return false;
				}
			}

			//ディフューザーのポートに接続できる全てのダクトのポートを探す
			ContainerNode cn0 = fentity0.GetContainerNode();
			ContainerNode cn1 = fentity1.GetContainerNode();
			bool isBox1 = this.IsBox(fentity1);
			// Each pair holds a port index on fentity0 and either a port index on fentity1 or -1
			// for a direct box hit.
			List<KeyValuePair<short, short>> list = new List<KeyValuePair<short, short>>();
			for (short i = 1; i <= fentity0.ChainedItems.Count; ++i)
			{
				ChainedItem item0 = fentity0.get_ChainedItem(i);
				// && binds tighter than ||, so a port passes when it is a connect end, or when
				// fentity0 has no container node at all.
				if (item0 != null && item0.ConnectEnd || cn0 == null)
				{
					if (fentity1.ChainedItems != null && fentity1.ChainedItems.Count > 0)
					{
						for (short j = 1; j <= fentity1.ChainedItems.Count; ++j)
						{
							ChainedItem item1 = fentity1.get_ChainedItem(j);
							if (item1 != null && item1.ConnectEnd || cn1 == null)
							{
								// Ports pair up when either purpose name is empty or both names
								// match.
								if (string.IsNullOrEmpty(item0.PurposeName) || string.IsNullOrEmpty(item1.PurposeName) || item0.PurposeName == item1.PurposeName)
								{
									KeyValuePair<short, short> data = new KeyValuePair<short, short>(i, j);
									list.Add(data);
								}
							}
						}
					}
					//ダクトがBOXに直結している場合
					if (isBox1)
					{
						// For a box, a pair is added when the box has a chained item at this
						// port's point facing the reverse of the port vector.
						Point vl = -item0.Vector;
						ChainedItem item11 = fentity1.GetChainedItem(item0.Point, vl);
						if (item11 != null)
						{
							KeyValuePair<short, short> data = new KeyValuePair<short, short>(i, -1);
							list.Add(data);
						}
					}
				}
			}

			//上記のリストから向かい合っていないペアを削除する
			for (int i = 0; i < list.Count; ++i)
			{
				// Pairs that do not face each other are dropped. A pair stays only when fentity1's
				// port lies ahead of fentity0's port along its vector and, seen from the other
				// end, the reverse is also true.
				ChainedItem item0 = fentity0.get_ChainedItem(list[i].Key);
				ChainedItem item1;

				if (list[i].Value < 0 && item0 != null)
				{
					Point vl = -item0.Vector;
					item1 = fentity1.GetChainedItem(item0.Point, vl);
				}
				else
				{
					item1 = fentity1.get_ChainedItem(list[i].Value);
				}
				if (item0 != null && item1 != null)
				{
					Point toItem1 = item1.Point - item0.Point;
					if (item0.Vector.ComponentsOfVector(toItem1) >= 0.0)
					{
						Point vl = -toItem1;
						if (item1.Vector.ComponentsOfVector(vl) >= 0.0)
							continue;
					}
					// After RemoveAt, --i makes the loop test the entry that moved into slot i.
					list.RemoveAt(i);
					--i; continue;
				}
				else
				{
					list.RemoveAt(i);
					--i; continue;
				}
			}

			//一つもペアを作れない場合は失敗
			if (list.Count == 0)
				return false;

			// Of the pairs left, the one whose port points are closest wins. Equal distances keep
			// the first pair found, because the test is strictly less.
			double min = double.MaxValue;
			foreach (KeyValuePair<short, short> data in list)
			{
				// 平面上の距離が最短に成る組になるポートを求める
				ChainedItem item0 = fentity0.get_ChainedItem(data.Key);
				ChainedItem item1;
				if (data.Value < 0 && item0 != null)
				{
					// Like the two earlier -1 lookups, this lookup passes the port vector negated.
					Point vl = -item0.Vector;
					item1 = fentity1.GetChainedItem(item0.Point, vl);
				}
				else
				{
					item1 = fentity1.get_ChainedItem(data.Value);
				}
				if (item0 != null && item1 != null)
				{
					double dist = item0.Point.Distance(item1.Point);
					if (dist < min)
					{
						// When the entities were swapped, the indices are swapped back, so no0
						// always belongs to facilityEntity0 as passed in.
						if (isChange)
						{
							no1 = data.Key;
							no0 = data.Value;
						}
						else
						{
							no0 = data.Key;
							no1 = data.Value;
						}
						min = dist;
					}
				}
			}
			return true;
		}

		//両者がボックスであるかを戻す。ボックスのあるダクトか。
		private bool IsBox(FacilityEntity fentity)
		{
			if (fentity == null)
				return false;
			// Exact type comparison is used, so only a Diffuser or a Chamber itself matches, not a
			// subclass. A Diffuser counts only when IsEnabledHaveBox says so.
			if (fentity.GetType() == typeof(Diffuser))
				return ((Diffuser)fentity).IsEnabledHaveBox();
			else if (fentity.GetType() == typeof(Chamber))
				return true;
			return false;
		}
		
		//ディフューザーに直結するコンテナのテンプレートを作る
		private Container GetContainerForDiffuser(FacilityEntity fentity, short no)
		{
			// The container is built only for a Diffuser that has the given port; otherwise null
			// is returned and ConnectEntity stops.
			if (fentity == null)
				return null;
			if (fentity.get_ChainedItem(no) == null)
				return null;

			if (!(fentity is Diffuser))
				return null;

			//コンテナ生成
			Container container = (Container)CreateEntity(typeof(Container));
			if (container.CommonAttribute == null)
				container.CommonAttribute = new FacilityCommonAttribute();
			container.CommonAttribute.PurposeID = GetPurposeID();
			container.CommonAttribute.PartsSubSetID = 0;
			ValleLia.Databases.DbEntities entities = FindEntities(typeof(PartsSubSet));
			// Subsets in the diffuser's parts language are searched first, and all subsets only
			// when that finds none. A rectangular port uses the rectangular duct category and any
			// other port the spiral duct category.
			ValleLia.Databases.DbEntities subEntities = Container.FindPartsSubSetEntities(fentity.PartsID.GetPartsLanguage(), entities);
			PartsSubSetOrder subSetOrder = new PartsSubSetOrder();
			subSetOrder.Load(this.DocumentSettings);
			if (fentity.get_ChainedItem(no).Size.IsRectDuctCategory())
			{
				container.CommonAttribute.PartsSubSetID = Container.GetSubsetToSizeCategory(subEntities, subSetOrder, "矩形ダクト系", 0);
				if (container.CommonAttribute.PartsSubSetID == 0)
					container.CommonAttribute.PartsSubSetID = Container.GetSubsetToSizeCategory(entities, subSetOrder, "矩形ダクト系", 0);
			}
			else
			{
				container.CommonAttribute.PartsSubSetID = Container.GetSubsetToSizeCategory(subEntities, subSetOrder, "スパイラルダクト系", 1);
				if (container.CommonAttribute.PartsSubSetID == 0)
					container.CommonAttribute.PartsSubSetID = Container.GetSubsetToSizeCategory(entities, subSetOrder, "スパイラルダクト系", 1);
			}
			// With no usable subset, null is returned and no connection is made.
			if (container.CommonAttribute.PartsSubSetID == 0)
				return null;
			container.CommonAttribute.LayerID = fentity.LayerID;
			container.CommonAttribute.PenColor = fentity.PenColor;
			container.CommonAttribute.PenPattern = fentity.PenPattern;
			container.CommonAttribute.PenWidth = fentity.PenWidth;
			container.CommonAttribute.Paint = fentity.Paint;
			// Pen, paint, single display for the current viewport, insulation and base floor are
			// copied from the diffuser. The layer's purpose replaces the unset-duct purpose when
			// it is a duct purpose.
			container.CommonAttribute.Single = fentity.IsSingle(this.CurrentViewportID);
			container.CommonAttribute.InsulationThickness = fentity.InsulationThickness;
			container.CommonAttribute.BaseFloorName = fentity.BaseFloorName;
			Purpose purpose = fentity.GetLayerPurpose();
			if (purpose != null && purpose.IsDuct())
				container.CommonAttribute.PurposeID = purpose.ID;
			return container;
		}
		
		//ダクトの１ポイントからのガイド線を求め頂点を戻す
		private PointArray GetRoutePoints(Point point0, Point vector0, double h0,
							   Point point1, Point vector1, double h1, bool flexMode)
		{

			// The route always starts at point0. When no extra path is found and flexMode is true,
			// it is just point0 and point1.
			PointArray points = new ValleLia.Math.PointArray();

			//高さが空間を持っていた時に余裕を持つか
			string key = "StaticSettings.Facility.SpacingLength";
			double len = ValleLia.Application.Settings.GetDouble(key, 50.0);

			points.Add(point0);
			Line line = new ValleLia.Math.Line();
			Point from;
			Point to;
			Point vec;
			Point p0, p1;
			to = point1 + vector1;
			from = point0 + vector0;
			// When the lines through each point along its vector meet, the route goes through the
			// meeting point (two points if line has length), then to point1 offset by the spacing
			// length, default 50, and finally to point1.
			if (Line.GetCrossPoint(point0, from, point1, to, ref line))
			{
				points.Add(line.S);
				if (!Calc.IsNearZero(line.Length()))
					points.Add(line.E);

				vec = vector1 * len;
				p1 = point1 + vec;
				points.Add(p1);

			}
			//柔軟に追従しない場合
			else if (!flexMode)
			{
				// Coincident points at the same height give point0 and one step along vector0,
				// returned early without point1.
				if (point0.IsNear(point1) && Calc.IsNearValue(h0, h1))
				{
					vec = point0 + vector0;
					points.Add(vec);
					return points;
				}
				else
				{
					//0の方×（絶対値）
					vec = point0 - point1;
					// Each end is extended by half the gap measured along vector0. Example: a
					// component of 1000 gives len0 = 500, so p0 is 500 out from point0 along
					// vector0 and p1 is 500 out from point1 along vector1.
					double len0 = System.Math.Abs(vec.ComponentsOfVector(vector0)) * 0.5;

					//0の方伸ばして　線に追加（始点の２から３の位置）
					vector0 = vector0 * len0;
					p0 = point0 + vector0;
					points.Add(p0);

					//1の方伸ばして　線に追加（終点の２から３の位置）
					vec = vector1 * len0;
					p1 = point1 + vec;

					//高さの違い分を追加
					if (Calc.IsNearZero(h0) == false && Calc.IsNearZero(h1) == false)
					{
						double z1 = p1.Z;
						if (System.Math.Abs(p0.Z - z1) > h0 + h1 && !p0.IsNearXY(p1))
						{
							Point cp = (p0 + p1) * 0.5; cp.Z = p0.Z;
							points.Add(cp);
							cp.Z = z1;
							points.Add(cp);
						}
					}
					else
					{
						// When a height is zero, any real Z difference between p0 and p1 adds the
						// same midpoint step.
						double z1 = p1.Z;
						if (!Calc.IsNearValue(p0.Z, z1) && !p0.IsNearXY(p1))
						{
							Point cp = (p0 + p1) * 0.5; cp.Z = p0.Z;
							points.Add(cp);
							cp.Z = z1;
							points.Add(cp);
						}
					}

					p0 = p1;
					points.Add(p1);
				}
			}
			points.Add(point1);
			return points;
		}
		
		/// <summary>
		/// アイテムの向きを見て90度向きが違う場合はアイテムを90度回転して戻す
		/// </summary>
		protected CreateContainerArg GetCreateContainerArg(ChainedItem item)
		{
			// Only rectangular ports whose vector fails IsNearXY are checked. If the port normal
			// is less aligned with Z than its Y vector, W and H are swapped on a copy, so
			// item.Size itself is not changed.
			if (item.Size.IsRectDuctType() && !item.Vector.IsNearXY())
			{
				Point p = Point.ZVector, vl = Point.ZVector;
				Point yv = item.YVector;
				if (System.Math.Abs(item.Normal.ComponentsOfVector(p)) < System.Math.Abs(yv.ComponentsOfVector(vl)))
				{
					Size size = new Size();
					size.Copy(item.Size);
					size.SwapWHSize();
					return GetCreateContainerArg(size);
				}
			}
			return GetCreateContainerArg(item.Size);
		}

		//ダクトを生成するためのテンプレートを作る
		protected CreateContainerArg GetCreateContainerArg(Size size)
		{
			CreateContainerArg arg = new CreateContainerArg();
			arg.Size = size;
			arg.UseSaddle = false;
			arg.TopUseSaddle = false;
			arg.AlignmentV = 0;
			// Unlike the fixed duct in CreateDuctEntity, connection ducts use horizontal alignment
			// -1 and CORNER error checking.
			arg.AlignmentH = -1;
			arg.ConnectHeight = false;
			arg.Direction = false;
			arg.AutoRemoveHeightDuct = 0.0;
			arg.Error = ErrorChakeMode.CORNER;
			return arg;
		}

		/// <summary>
		/// 部材上の整列アイテムが有効かどうか
		/// </summary>
		/// <returns></returns>
		private bool IsAlignmentItemsEnable()
		{
			// Without a placed entity there is nothing to align.
			if (fEntity == null)
				return false;

			// For the sprinkler panel in an InRange mode, a nonzero pitch check result enables
			// alignment at once, because the start point then moves.
			if (IsSprinklerAlignmentPanel)
			{
				string InRangeStartsWith = "InRange";
				if (((SpotPartsAlignmentPanel.SpotTypes)alignmentPanel.SpotType).ToString().StartsWith(InRangeStartsWith)
				&& CheckSprinklerPitchOverwise() != 0)//補正タブは始点の位置が動くので
				{
					return true;
				}
			}

			// Otherwise alignment is enabled only when there are two or more items and at least
			// one item's point differs from the first. Null, empty, single-item or all-equal
			// results give false.
			SpotCreateAlignmentItem[] items = fEntity.GetAlignmentItems(this.cmdSelectedPoint.Viewport, createArg.SpotInfo.AlignmentKey, createArg.AlignmentHeight);
			int count;
			if (items != null)
			{
				count = items.Length;
				if (count > 1)
				{
					for (int i = 1; i < items.Length; ++i)
					{
						//XYの平面状に全ての座標が同じならダメ。つまり、リニアとサーキュラーの場合
						if (!items[0].Point.IsNear(items[i].Point))
						{
							return true;
						}
					}
					return false;
				}
			}
			return false;
		}
	}
}
