/*
 * Builds the CEQ export data for a facility entity and adds route-walking helpers used by the
 * export and by drawing. GetCEQExportDataType picks the record type. GetCEQExportChain turns one
 * port into a chain record with a joint construction code. When the neighbour is an aggregatable
 * part (packing, gasket, hidden pipe and the like), it steps past that part and records the merge
 * in ceqFile.EntityInfoDict. GetCEQFormatBase and GetCEQFormatMachine fill the 37-field machine
 * record and return null when this entity is not registered in that dictionary. The remaining
 * methods walk ContainerNode chains, detect route ends and clip routes against shafts and hidden
 * lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 設備エンティティクラス
	/// </summary>
	public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove,  IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
	{
		/// <summary>
		/// [CEQ]CEQ出力タイプ取得
		/// </summary>
		/// <param name="fileVersion">Float</param>
		/// <returns>CEQDataTypeFlags</returns>
		public CEQDataTypeFlag GetCEQExportDataType(double fileVersion)
		{
			// Order matters: a duct that is not a diffuser is classified as Duct before the
			// diffuser test, so only diffusers reach AirConditioner.
			if (this.IsDuctNotDiffuser())
			{
				return CEQDataTypeFlag.Duct;
			}

			if (this.IsDiffuser())
			{
				return CEQDataTypeFlag.AirConditioner;
			}

			// Pipes always fall through to Pipe. A non-pipe also becomes Pipe only when
			// fileVersion is 7 or more and its PartsID is a gasoline trap, grease trap, meter box,
			// valve box or watering plug box. For example, a grease trap gives Pipe at 7 but is
			// treated as electric, machine or none at 6.1.
			if (!IsPipe())
			{
				if (!(fileVersion >= 7) || this.PartsID == null || !this.PartsID.IsGasolineTrap() && !this.PartsID.IsGreaseTrap() && !this.PartsID.IsMeterBox() && !this.PartsID.IsValveBox() && !this.PartsID.IsWateringPlugBox())
				{
					if (this.IsElectric())
					{
						return CEQDataTypeFlag.Electric;
					}
					
					// Neither electric nor machine yields flag value 0, meaning no CEQ type bit is
					// set.
					int machine;
					if (this.IsMachine())
					{
						machine = (int)CEQDataTypeFlag.Machine;
					}
					else
					{
						machine = 0;
					}

					return (CEQDataTypeFlag)machine;
				}
			}

			// GC.KeepAlive keeps this entity reachable until this point; the same call closes most
			// methods below.
			GC.KeepAlive(this);
			return CEQDataTypeFlag.Pipe;
		}

		/// <summary>
		/// [CEQ]CEQ出力チェインアイテム情報の取得
		/// </summary>
		/// <param name="ceqFile">CEQExportFile</param>
		/// <param name="chainitem">Chinaitem</param>
		/// <returns>CEQExportChain</returns>
		protected CEQExportChain GetCEQExportChain(CEQExportFile ceqFile, ChainedItem chainitem)
		{
			// The chain record starts with the caller's item; it is replaced by a copy right away
			// when the item is not null.
			var ceqchain = new CEQExportChain();
			ceqchain.Item = chainitem;

			if (chainitem != null)
			{
				// The record keeps its own ChainedItem filled by Copy, so later replacement of
				// ceqchain.Item does not touch the entity's stored item.
				var chainedItem = new ChainedItem();
				ceqchain.Item = chainedItem;
				chainedItem.Copy(chainitem);

				// Extended items get no neighbour node; only regular ports look one up by port
				// number.
				if (!chainitem.IsExtend())
				{
					ceqchain.Node = GetCEQPortNode((int)chainitem.No);
				}
			}

			// "0" stays as the construction code whenever no mapping below supplies a non-empty
			// one.
			ceqchain.Construction = "0";//「継手なし」コードで初期化

			if (ceqFile != null)
			{
				//配管の端部取り合いかどうか
				var cntrnode1 = ceqchain.Node;
				// Precondition: this.ExternalID must be a key of EntityInfoDict. A neighbour that
				// is not among the exported items is dropped, so the port is written as
				// unconnected.
				if (cntrnode1 != null && !ceqFile.EntityInfoDict[this.ExternalID].Items.ContainsKey(cntrnode1.ID))
				{
					ceqchain.Node = null;
				}

				if (ceqchain.Item != null)
				{
					//CEQ上の継手分類取得
					var construnctionItemType = "0";
					if (this.IsPipe())
					{
						construnctionItemType = "P:" + ceqchain.Item.ConnectTypeName;
					}
					else if (this.IsDuct())
					{
						construnctionItemType = "D:" + ceqchain.Item.ConnectTypeName;
						if (ceqFile.FileVersion >= 6.1)
						{//CEQ2016対応
							// From 6.1 on, a circular insert duct key gets "|" and the insert type
							// name appended. Any other connect type on a
							// "Facility.Pipe.SpiralDuct" entity is forced to the female circular
							// insert key.
							if (chainitem.ConnectTypeName == "差込み(円形)")
							{//丸ダクト差込み(円形)タイプ
								construnctionItemType += "|" + ceqchain.Item.InsertTypeName;
							}
							else
							{
								var ffftype = "Facility.Pipe.SpiralDuct";
								if (this.EntityType == ffftype)
								{//フレキダクトは常にメス
									construnctionItemType = "D:差込み(円形)|メス";
								}
							}
						}
					}

					// Only a present, non-empty mapping overrides the "0" default.
					if (ceqFile.Constructions.ContainsKey(construnctionItemType) && !string.IsNullOrEmpty(ceqFile.Constructions[construnctionItemType]))
					{
						ceqchain.Construction = ceqFile.Constructions[construnctionItemType];
					}
				}

				if (ceqchain.Node != null)
				{
					//CEQ2016.01対応 フレキダクトエルボだけはまとめる処理から除外
					if (ceqFile.FileVersion >= 6.1)
					{
						var ffftype = "Facility.Pipe.SpiralDuct";
						if (this.EntityType == ffftype)
						{
							var flexductEntity = this.FindEntity(ceqchain.Node.ID) as FacilityEntity;
							if (flexductEntity.PartsShapeType == "S" || flexductEntity.PartsShapeType == "B-90")
							{
								return ceqchain;
							}
						}
						else
						{
							var fffType = "Facility.Pipe.FlexibleDuct";
							if (this.EntityType == fffType)
							{
								var flexductEntity = this.FindEntity(ceqchain.Node.ID) as FacilityEntity;
								if (flexductEntity.PartsShapeType == "S" || flexductEntity.PartsShapeType == "B-90")
								{
									return ceqchain;
								}
							}
						}
					}

					//まとめる処理
					var unionNode = GetCEQUnionNode(ceqchain.Node, ceqFile);
					// A non-null union node means the neighbour is an aggregatable part, and the
					// chain is redirected to the first real node beyond it.
					if (unionNode != null)
					{
						//このポートには集約部品がつながっている
						ceqchain.UnionChip = true;

						//情報を集約部品側に登録
						var cntrnode2 = ceqchain.Node;
						// The merge is registered only when the neighbour is exported. The
						// neighbour's UnionID is set to this.ID, and this entity's UnionChildIDs
						// gets the neighbour's ID, which requires this.ID to be in Items.
						// Machine-joint packing owned by another main node skips this step, so its
						// bolted face is still written.
						if (ceqFile.EntityInfoDict[this.ExternalID].Items.ContainsKey(cntrnode2.ID))
						{//合成チップのIDを見て物によって処理を変える→機器継合部のみ下記の処理を通過させず面付けボルトを出力させる
							var facitem = this.FindEntity(ceqchain.Node.ID) as FacilityEntity;
							var isMdJoint = facitem != null && facitem.PartsID.IsMdJointPacking() && ceqchain.Node.GetMainNode() != null && ceqchain.Node.GetMainNode().ID != this.ID;

							if (!isMdJoint)
							{
								//機器継合部以外
								var cntrnode3 = ceqchain.Node;
								ceqFile.EntityInfoDict[this.ExternalID].Items[cntrnode3.ID].UnionID = this.ID;

								// ボルトアイテム
								ceqchain.Item = GetCEQUnionChainedItem(ceqchain.Node, ceqchain.Item);

								var cntrnode4 = ceqchain.Node;
								ceqFile.EntityInfoDict[this.ExternalID].Items[this.ID].UnionChildIDs.Add(cntrnode4.ID);
							}
						}
						// Even when registration was skipped, the chain now points past the
						// aggregated part.
						ceqchain.Node = unionNode;
					}
				}
			}

			GC.KeepAlive(this);
			return ceqchain;
		}

		/// <summary>
		/// [CEQ]CEQ基本情報の取得
		/// </summary>
		/// <param name="ceqFile">CEQExportFile</param>
		/// <returns>string[]</returns>
		protected string[] GetCEQFormatBase(CEQExportFile ceqFile)
		{
			// Returns null when this entity has no export item; callers treat null as "write no
			// record".
			string[] formatArray = null;
			if (ceqFile.EntityInfoDict[this.ExternalID].Items.ContainsKey(this.ID))
			{
				// The record always has 37 fields. Only the first four are set here; later fields
				// stay null until the caller fills them.
				formatArray = new string[37];

				//ブロック番号＋個数
				var cntrItem = ceqFile.EntityInfoDict[this.ExternalID].Items[this.ID];
				formatArray[0] = cntrItem.BlockNoFull;

				//ブリッジコード
				int bridgeLayerID = (int)LayerID;
				var purpose = GetPurpose();
				if (this.IsDuct() || this.IsPipe())
				{
					uint codeBe = (uint)((purpose != null) ? purpose.BeBridgeCode4 : 0);
					bridgeLayerID = (int)codeBe;
					if (this.IsDuct())
						bridgeLayerID = (int)codeBe + 100;
					else if (this.IsPipe())
						bridgeLayerID = (int)codeBe + 200;
				}
				else if (this.IsElectric())
				{
					bridgeLayerID = 400;
				}
				formatArray[1] = bridgeLayerID.ToString();

				//仕様書NO
				var specNo = "";
				// Fields 2 and 3 are left empty here; GetCEQFormatMachine overwrites them with
				// name and part code.
				formatArray[2] = specNo;

				//略図情報枝番
				var ryakuzuInfoEdaban = "";
				formatArray[3] = ryakuzuInfoEdaban;
			}

			GC.KeepAlive(this);
			return formatArray;
		}

		/// <summary>
		/// [CEQ]機器のCEQ情報の取得
		/// </summary>
		/// <param name="ceqFile">CEQExportFile</param>
		/// <returns>string[]</returns>
		protected string[] GetCEQFormatMachine(CEQExportFile ceqFile)
		{
			//パイプは除く //PSD-536 フレキパイプは出力する
			if (!IsDisplayPrimitive())
			{
				// Entities that do not display a primitive produce no machine record.
				return null;
			}
			//2013CEQが指定かつ2017CEQでの出力ではない場合
			//2016CEQから、機器の出力を追加
			if (!ceqFile.IsIfcLoad && ceqFile.FileVersion < 6.1)// 6.0 => 6.1がCEQ2016
			{
				// A machine record is written only for an IFC load or a file version of 6.1 or
				// later; for example, 6.0 without IFC gives null.
				GC.KeepAlive(this);
				return null;
			}

			//基本情報
			var formatArray = this.GetCEQFormatBase(ceqFile);
			if (formatArray == null)
			{
				return null;
			}
			// These overwrite the base record's spec number and branch number fields.
			formatArray[2] = this.AggregateMachineName;		//品名
			formatArray[3] = this.PartsCode;				//部品コード
			formatArray[4] = this.PartsSubCode;				//副部品コード

			//本体自動生成（強制）機能
			formatArray[5] = "";//空白で初期化

			//基点
			formatArray[6] = GetCEQPoint(ceqFile, this.BasePoint);

			// Field 7 collects duct ports and field 8 pipe ports, each as a comma-joined list of
			// port entries; fields 9 and 10 stay blank.
			formatArray[7] = "";								//ダクト接続部
			formatArray[8] = "";								//配管接続部
			formatArray[9] = "";
			formatArray[10] = "";

			//配管・ダクト情報
			CEQExportChain[] chainArray = this.GetCEQExportMachineChains(ceqFile);
			if (chainArray != null)
			{
				// The do-while guarded by 0 < length visits each chain once, in the same way as a
				// for loop; null chains and chains without an item are skipped.
				int i = 0;
				var length = chainArray.Length;
				if (0 < length)
				{
					do
					{
						CEQExportChain ceqchain = chainArray[i];
						if (ceqchain != null)
						{
							var chainitem = ceqchain.Item;
							if (chainitem != null)
							{
								// Each port entry is the point, three size values, then a purpose
								// bridge code. A rectangular 1800x900 duct adds ",1800,900,0,"; a
								// round R150 adds ",150,0,0,". An unknown purpose writes "0" for
								// ducts and "A00" for pipes.
								var point = GetCEQPoint(ceqFile, chainitem.Point);

								if (ceqchain.Item.Size.IsDuctCategory())
								{
									if (ceqchain.Item.Size.IsRectDuctCategory())
									{
										//1800✖900
										point += "," + ceqchain.Item.Size.Value1 + "," + ceqchain.Item.Size.Value2 + ",0";
									}
									else
									{
										//R150
										point += "," + ceqchain.Item.Size.Value1 + ",0" + ",0";
									}
									point += ",";

									//用途名取得
									var purposeName = chainitem.PurposeName;
									var division = "ダクト";
									var purposeItem = Application.PurposeList.GetPurposeItem(division, purposeName);
									if (purposeItem != null)
									{
										point += purposeItem.BeBridgeCode;
									}
									else
									{
										point += "0";
									}

									if (!string.IsNullOrEmpty(formatArray[7]))
										formatArray[7] += ",";
									formatArray[7] += point;

									// From 6.1 on, the port's connection method follows each entry
									// as one more comma-separated value.
									if (ceqFile.FileVersion >= 6.1)
									{//CEQ2016対応　例　,メスフランジ	//チップの接続方法
										formatArray[7] += "," + GetConnectInfo(ceqFile, ceqchain);
									}
								}
								else if (ceqchain.Item.Size.IsPipeCategory())
								{
									//配管接続カテゴリが冷媒（２管）の場合、液分、ガス分
									if (ceqchain.Item.Size.IsRefrigerantPipe2Category())
									{
										point += ","
											+ ceqchain.Item.Size.LiquidInside + ","
											+ ceqchain.Item.Size.GasInside + ",0";
									}
									else if (ceqchain.Item.Size.IsRefrigerantPipe3Category())
									{
										point += ","
											+ ceqchain.Item.Size.LiquidInside + ","
											+ ceqchain.Item.Size.GasInside + ","
											+ ceqchain.Item.Size.Gas2Inside;
									}
									else
									{
										//D50
										point += "," + ceqchain.Item.Size.MillimeterInside + ",0" + ",0";
									}
									point += ",";

									//用途名取得
									var purposeName = chainitem.PurposeName;
									var division = "配管";
									var purposeItem = Application.PurposeList.GetPurposeItem(division, purposeName);
									if (purposeItem != null)
									{
										point += purposeItem.BeBridgeCode;
									}
									else
									{
										point += "A00";
									}

									if (!string.IsNullOrEmpty(formatArray[8]))
										formatArray[8] += ",";
									formatArray[8] += point;

									if (ceqFile.FileVersion >= 6.1)
									{//CEQ2016対応　例　,メスフランジ	//チップの接続方法
										formatArray[8] += "," + GetConnectInfo(ceqFile, ceqchain);
									}
								}
							}
						}
						i++;
					}
					while (i < length);
				}
			}

			//ローカル情報
			var localx = this.Vector.ToCEQString();
			// Local X comes from Vector and local Y from the negated YVector, both in CEQ string
			// form.
			formatArray[11] = localx;

			var localy = (-this.YVector).ToCEQString();
			formatArray[12] = localy;



			/*--------------------------------
			補助情報の出力
			--------------------------------*/
			//仕様書バージョンコードは「固定」

			// 機器分類コードは出力されないと出力側で困るので、出力されていなかった場合、解析レベルコードの左側の数字を出力する。
			// 型式名称は出力されないと出力側で困るので、出力されていなかった場合、集約機材名を出力する。
			// メーカー型番は出力されないと出力側で困るので、出力されていなかった場合、集約型番を出力する。

			formatArray[13] = "SPVER,10,仕様書バージョンコード,,";
			// Fields 13 and 14 both begin with the fixed spec-version entry; every attribute below
			// is appended to field 14 only.
			formatArray[14] = "SPVER,10,仕様書バージョンコード,,";

			// These flags record whether a property already supplied CGRYCODE, NAME2 or NAME1, so
			// each fallback below is added only when missing. A stem code found on two keys is
			// appended twice.
			var outflgCGRYCODE = false;
			var outflgNAME2 = false;
			var outflgNAME1 = false;

			foreach (var key in this.GetPropertyKeys())
			{//物性を1つずつ出力している
				var stemCode = this.GetPropertyStemInfoCode(key);
				if (string.IsNullOrEmpty(stemCode))
				{
					continue;
				}
				//機器分類コード
				if (stemCode == "CGRYCODE")
				{
					string addstr = ",機器分類コード,,";
					string divisionstr = ",CGRYCODE,";
					// Entries take the form ",CODE,value,label,,". ASCII commas in the value
					// become full-width commas so the record's field separator is not broken, and
					// a null value is written as empty.
					formatArray[14] += divisionstr + (this.GetPropertyValue(key) ?? "").Replace(",", "，") + addstr;
					outflgCGRYCODE = true;
				}
				//型式名称
				if (stemCode == "NAME2")
				{
					string addstr = ",型式名称,,";
					string divisionstr = ",NAME2,";
					formatArray[14] += divisionstr + (this.GetPropertyValue(key) ?? "").Replace(",", "，") + addstr;
					outflgNAME2 = true;
				}

				//メーカー型番
				if (stemCode == "NAME1")
				{
					string addstr = ",メーカー型番,,";
					string divisionstr = ",NAME1,";
					formatArray[14] += divisionstr + (this.GetPropertyValue(key) ?? "").Replace(",", "，") + addstr;
					outflgNAME1 = true;
				}
			}

			// The category code falls back to StemCategoryCode, or to GetStemCodeNoDivide when
			// that is empty.
			if (!outflgCGRYCODE)
			{
				if (!string.IsNullOrEmpty(StemCategoryCode))
				{
					string addstr = ",機器分類コード,,";
					string divisionstr = ",CGRYCODE,";
					formatArray[14] += divisionstr + this.StemCategoryCode + addstr;
				}
				else
				{
					string addstr = ",機器分類コード,,";
					string divisionstr = ",CGRYCODE,";
					formatArray[14] += divisionstr + this.GetStemCodeNoDivide() + addstr;
				}
			}

			if (!outflgNAME2)
			{
				string addstr = ",型式名称,,";
				string divisionstr = ",NAME2,";
				string comma = ",";
				string convertComma = "，";
				// The fallback name and model number need AggregateMachineName and
				// AggregateModelNumber to be non-null for Replace.
				formatArray[14] += divisionstr + this.AggregateMachineName.Replace(comma, convertComma) + addstr;
			}

			if (!outflgNAME1)
			{
				string addstr = ",メーカー型番,,";
				string divisionstr = ",NAME1,";
				string comma = ",";
				string convertComma = "，";
				formatArray[14] += divisionstr + this.AggregateModelNumber.Replace(comma, convertComma) + addstr;
			}

			// The second pass writes every other stem-coded property, skipping the three handled
			// above. Properties whose stem code has no info name in StemTable are left out.
			foreach (var key in this.GetPropertyKeys())
			{//物性を1つずつ出力している
				var stemCodeData = this.GetPropertyStemInfoCode(key);
				if (string.IsNullOrEmpty(stemCodeData) || stemCodeData == "CGRYCODE"
				  || stemCodeData == "NAME1" || stemCodeData == "NAME2")
				{
					continue;
				}

				var infoname = Application.StemTable.GetInfoName(stemCodeData);

				var infocon = this.GetPropertyValue(key);
				if (!string.IsNullOrEmpty(infocon))
				{
					infocon = infocon.Replace(",", "，");
				}
				else
				{
					infocon = "";
				}

				if (!string.IsNullOrEmpty(infoname))
				{
					formatArray[14] += string.Format(",{0},{1},{2},,", stemCodeData, infocon, infoname.Replace(",", "，"));
				}
			}




			//アイテム情報／「!!」＋5桁数字＿5桁数字又は「 」＋11桁数字
			formatArray[15] = CEQExportFile.GetMachineItemBlockNo(this.ExternalID, this.ID);

			//セット部品
			formatArray[16] = "1.0,1.0,1.0";

			//結合タイプ
			formatArray[17] = "";

			//以下は使用しない
			formatArray[18] = "";
			// Fields 18 to 36 are filled with empty strings so the record has no null entries.
			formatArray[19] = "";
			formatArray[20] = "";
			formatArray[21] = "";
			formatArray[22] = "";
			formatArray[23] = "";
			formatArray[24] = "";
			formatArray[25] = "";
			formatArray[26] = "";
			formatArray[27] = "";
			formatArray[28] = "";
			formatArray[29] = "";
			formatArray[30] = "";
			formatArray[31] = "";
			formatArray[32] = "";
			formatArray[33] = "";
			formatArray[34] = "";
			formatArray[35] = "";
			formatArray[36] = "";

			GC.KeepAlive(this);
			return formatArray;
		}

		/// <summary>
		/// [CEQ]ダクト一体化情報の取得
		/// </summary>
		/// <param name="ceqFile">CEQExportFile</param>
		/// <returns>which is String</returns>
		protected string GetCEQFormatDuctIntegratedInfo(CEQExportFile ceqFile)
		{
			string str;
			// The duct integrated info is empty from version 7 on and "0" before that.
			if (ceqFile.FileVersion >= 7)
			{
				str = "";
			}
			else
			{
				str = "0";
			}

			GC.KeepAlive(this);
			return str;
		}

		/// <summary>
		/// [CEQ]ダクトの材質コードの取得
		/// </summary>
		/// <param name="ceqFile">CEQExportFile</param>
		/// <returns>which is String</returns>
		protected string GetCEQFormatDuctMaterial(CEQExportFile ceqFile)
		{
			string str;
			// From version 7 on, the result is "MATERIAL=m,WINDVELOCITY=p,FGK=0", with the
			// pressure code in the WINDVELOCITY slot. Stainless steel with 高圧 gives
			// "MATERIAL=4,WINDVELOCITY=2,FGK=0". Unlisted materials map to 1 and unlisted
			// pressures to 1, and the same 1,1 is used when there is no parts sub set.
			if (ceqFile.FileVersion >= 7)
			{
				string fmt = "MATERIAL={0},WINDVELOCITY={1},FGK=0";
				var partsSubSet = this.GetPartsSubSet();
				if (partsSubSet != null)
				{
					int materialNo;
					var material = partsSubSet.GetCEQDuctMaterial();
					if (material == "ステンレス鋼板")
					{
						materialNo = 4;
					}
					else if (material == "ガルバリウム鋼板")
					{
						materialNo = 9;
					}
					else if (material == "塩ビライニング鋼板")
					{
						materialNo = 6;
					}
					else if (material == "その他")
					{
						materialNo = 0;
					}
					else
					{
						materialNo = 1;
					}

					int pressureNo;
					var pressure = partsSubSet.GetCEQDuctPressure();
					if (pressure == "高圧")
					{
						pressureNo = 2;
					}
					else if (pressure == "その他")
					{
						pressureNo = 0;
					}
					else
					{
						pressureNo = 1;
					}

					str = string.Format(fmt, materialNo, pressureNo);
				}
				else
				{
					str = string.Format(fmt, 1, 1);
				}
			}
			else
			{
				// Before version 7, the fixed code "0" is written.
				str = "0";
			}

			GC.KeepAlive(this);
			return str;
		}

		/// <summary>
		/// [CEQ]ポート番号のあるノードの取得
		/// </summary>
		/// <param name="portno">Int32</param>
		/// <param name="checkPortNoPositive">allow default inputs</param>
		/// <returns>ContainerNode</returns>
		protected ContainerNode GetCEQPortNode(int portno, bool checkPortNoPositive)
		{
			// A port node with ID 0 is a non-entity branching node. The loop walks on, away from
			// the previous node, until it reaches a node with a non-zero ID or the chain ends, in
			// which case the result is null.
			var portNode = this.GetPortNode(portno, checkPortNoPositive);
			if (portNode != null && portNode.ID == 0)
			{
				ContainerNode nextNode;
				UInt32Collection uint32s = new UInt32Collection();

				var nb_cntnr = this.GetContainerNode();
				do
				{
					if (portNode.ID != 0)
						break;
					nextNode = portNode.GetNodeToBranchingNodeOfOtherNodeSide(nb_cntnr);
					nb_cntnr = portNode;
					portNode = nextNode;
				}
				while (nextNode != null);

				if (portNode != null)
				{
					if (uint32s.Contains(portNode.ID))
					{
						portNode = null;
					}
					else
					{
						uint32s.Add(portNode.ID);
					}
				}
			}

			GC.KeepAlive(this);
			return portNode;
		}

		/// <summary>
		/// [CEQ]ポート番号のあるノードの取得
		/// </summary>
		/// <param name="portno">Int32</param>
		/// <returns>ContainerNode</returns>
		protected ContainerNode GetCEQPortNode(int portno)
		{
			// The default overload passes true for checkPortNoPositive.
			return GetCEQPortNode(portno, true);
		}

		/// <summary>
		/// [CEQ]空気量（風量）の取得
		/// </summary>
		/// <returns>which is String</returns>
		protected string GetCEQAirVolume()
		{
			// double.ToString() formats with the current culture's defaults, so the decimal
			// separator follows that culture.
			double airVolume = this.AirVolume;
			var str = airVolume.ToString();

			GC.KeepAlive(this);
			return str;
		}

		/// <summary>
		/// [CEQ]流量の取得
		/// </summary>
		/// <returns>which is String</returns>
		protected string GetCEQFlowVolume()
		{
			double flow = this.FlowVolume;
			var str = flow.ToString();

			GC.KeepAlive(this);
			return str;
		}

		/// <summary>
		/// [CEQ]集約可能なコンテナを返す
		/// </summary>
		/// <param name="node">ContainerNode</param>
		/// <param name="ceqFile">CEQExportFile</param>
		/// <returns>ContainerNode</returns>
		private ContainerNode GetCEQUnionNode(ContainerNode node, CEQExportFile ceqFile)
		{
			// A null node, or a node that is not a FacilityEntity, yields null, which tells
			// GetCEQExportChain that no aggregation applies.
			if (node != null)
			{
				var facEntity = this.FindEntity(node.ID) as FacilityEntity;
				if (facEntity != null)
				{
					var facEntityType = facEntity.EntityType;
					var isDuctJoint = facEntity.IsDuct() && facEntity.GetType() == typeof(ValleLia.Entities.Facility.Joint);
					// A neighbour is aggregatable if it is packing, weld or gasket, or a pipe part
					// flagged by UnOutPutCEQParts. It also qualifies if it is a duct Joint with
					// shape "S" or starting with "B" whose two ports have near-equal inside sizes.
					// Finally, a non-joint that is a cut-length rack or duct part, or a Pipe,
					// Duct, FlexiblePipe or ElRack not displaying a primitive, qualifies.
					var typeUnion = facEntityType == "Facility.Packing.Packing"
						|| facEntityType == "Facility.Packing.Weld"
						|| facEntityType == "Facility.Gasket.Gasket"
						|| (facEntity.IsPipe() && facEntity.UnOutPutCEQParts(ceqFile))
						// ダクトの継手は、形状タイプが "S" または "B" で始まり、両ポートのサイズが近い場合のみ
						|| (isDuctJoint
							&& (facEntity.get_PartsSystemData("形状タイプ") == "S" || facEntity.get_PartsSystemData("形状タイプ").StartsWith("B"))
							&& facEntity.items[1] != null && facEntity.items[2] != null
							&& Math.Calc.IsNearValue(facEntity.items[1].Size.Inside, facEntity.items[2].Size.Inside))
						// 現長部品、またはプリミティブを表示していない管・ダクト・ケーブルラックそのもの
						|| (!isDuctJoint
							&& (Container.IsElRackCutLengthParts(this.Database, node) || Container.IsElDuctCutLengthParts(this.Database, node)
								|| ((facEntity.GetType() == typeof(Pipe) || facEntity.GetType() == typeof(Duct) || facEntity.GetType() == typeof(FlexiblePipe) || facEntity.GetType() == typeof(ElRack))
									&& !facEntity.IsDisplayPrimitive())));
					if (typeUnion)
					{
						// The walk steps through the aggregated node and any zero-ID nodes, always
						// away from where it came from. For example, pipe → gasket → flange
						// returns the flange's node. If the chain ends first, null is returned.
						var existNode = this.GetContainerNode();
						ContainerNode searchNode;
						do
						{
							searchNode = node.GetNodeToBranchingNodeOfOtherNodeSide(existNode);
							existNode = node;
							node = searchNode;
						}
						while (searchNode != null && searchNode.ID == 0);
						if (searchNode != null)
						{
							GC.KeepAlive(this);
							return searchNode;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// [CEQ]集約ボルトの取得
		/// </summary>
		/// <param name="node">ContainerNode</param>
		/// <param name="item">ChainedItem</param>
		/// <returns>ChainedItem</returns>
		private ChainedItem GetCEQUnionChainedItem(ContainerNode node, ChainedItem item)
		{

			// Returns null when the node does not resolve to a FacilityEntity; otherwise it
			// returns a copy of the item, moved only for the pipe and duct entity types listed
			// below.
			var facEntity = (this.FindEntity(node.ID) as FacilityEntity);
			if (facEntity != null)
			{
				var itemNew = new ChainedItem();
				itemNew.Copy

					(item);

				//集約側のエンティティの両ポートItem取得
				if (this.EntityType == "Facility.Pipe.Pipe"
					|| this.EntityType == "Facility.Pipe.FlexiblePipe"
					|| this.EntityType == "Facility.Pipe.RefrigerantPipe"
					|| this.EntityType == "Facility.Pipe.PipeDuct"
					|| this.EntityType == "Facility.Pipe.SpiralDuct"
					|| this.EntityType == "Facility.Pipe.FlexibleDuct"
					|| this.EntityType == "Facility.FlexiblePipe.FlexiblePipe"
					|| this.EntityType == "Facility.PipeBend.FlexibleDuctBend"
					|| this.EntityType == "Facility.Duct.Duct")
				{
					var itemA = facEntity.items[1];
					var itemB = facEntity.items[2];

					var nodeA = facEntity.GetPortNode(1, node);
					var nodeB = facEntity.GetPortNode(2, node);
					ChainedItem candidateItem = null;
					if (itemA != null && itemB != null && nodeA != null & nodeB != null)
					{
						ChainedItem matchItem;
						// The aggregated part's port nearer to this item's point is chosen; on a
						// tie, port 1 is used.
						if (item.Point.Distance(itemA.Point) > item.Point.Distance(itemB.Point))
						{
							matchItem = itemB;
						}
						else
						{
							matchItem = itemA;
						}

						// When both of the aggregated part's port nodes are routes, there is no
						// candidate, and the point is moved toward the part's base point instead.
						if (nodeA.Movement.IsRoute() && nodeB.Movement.IsRoute())
						{
							candidateItem = null;
						}
						else
						{
							candidateItem = matchItem;
						}
					}

					// The new point is projected onto the port axis through item.Point along
					// item.Vector. The target is the aggregated part's base point, except for
					// burrings, which keep the original point, or the matched port point when
					// there is a candidate.
					if (candidateItem == null)
					{
						if (facEntity.EntityType != "Facility.Burring.Burring")
						{
							//ダクト・配管の場合、片方の取合い部品の場合は、取合い部品の垂直線の方向に基本点を向ける処理をいれる
							var basePoint = facEntity.BasePoint;
							var dammypoint = item.Point + item.Vector;
							var projectPoint = Line.Project(item.Point, dammypoint, basePoint);
							itemNew.Point = projectPoint;
						}
					}
					else
					{
						var dammypoint = item.Point + item.Vector;
						var projectPoint = Line.Project(item.Point, dammypoint, candidateItem.Point);
						itemNew.Point = projectPoint;
					}
				}

				GC.KeepAlive(this);
				return itemNew;
			}
			return null;
		}

		/// <summary>
		/// 指定のポートが、配管ルートの終端(安全弁距離が考慮されているポート）である場合trueを返す。
		/// </summary>
		/// <param name="portno"></param>
		/// <returns></returns>
		public bool IsConnectEnd(int portno)
		{
			// True is returned at once when there is no container node, no item at the port, or
			// the item is already marked ConnectEnd.
			if (GetContainerNode() != null && get_ChainedItem((short)portno) != null && !get_ChainedItem((short)portno).ConnectEnd)// PSD-1932 Pipe.Endのat側
			{
				var cn_passed = new UInt32Collection();
				var cn_currtn = this.GetContainerNode();
				var cn_ported = this.GetPortNode(portno);
				// The walk passes over zero-ID nodes. A non-zero node that is not a route, was
				// already visited (a cycle) or displays a primitive stops the walk with false.
				// Running out of nodes means the route ends here, so the result is true.
				do
				{
					if (cn_ported != null)
					{
						if (cn_ported.ID != 0)
						{
							if (!cn_ported.Movement.IsRoute())
							{
								// ルート以外の部品
								return false;
							}

							if (cn_passed.Contains(cn_ported.ID))
							{
								// （循環中の配管ルート）
								return false;
							}

							cn_passed.Add(cn_ported.ID);

							if ((this.FindEntity(cn_ported.ID) as FacilityEntity).IsDisplayPrimitive())
							{
								// 部品を置いた場所
								return false;
							}
						}

						var cn_currnext = cn_ported;
						cn_ported = cn_ported.GetNodeToBranchingNodeOfOtherNodeSide(cn_currtn);
						cn_currtn = cn_currnext;
					}
					else
					{
						// （配管ルートの終端） or （循環ルートかつターミネートされたヘッド）
						return true;
					}
				}
				while (true);
			}

			return true;
		}

		public bool IsConnectEndExist()
		{
			// True as soon as any port reports a connect end; false for an entity without items.
			if (this.items != null && this.items.Dictionary != null)
			{
				foreach (var key in items.Keys)
				{
					if (this.IsConnectEnd(key))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 該当する側のポートがバルブや継ぎ手の先端に接続しているのかどうかを判定
		/// </summary>
		/// <param name="item"></param>
		/// <param name="drawingSurface"></param>
		/// <param name="thisNode"></param>
		/// <returns></returns>
		public bool IsSingleEdgeSymbol(ChainedItem item, IDrawingSurface drawingSurface, ref ContainerNode thisNode)
		{
			var ductFlag = false;
			// A ConnectEnd item is a route end, so it counts as a single-edge symbol without
			// further search.
			if (item.ConnectEnd)
			{
				// （配管ルートの終端） or （循環ルートかつターミネートされたヘッド）
				return true;
			}

			//呼出元の親ルーチンだと、無駄に配管の探索回数が増えるんで、ここで取得を試行して、ダメならそのまま
			//ノードが呼び出し元と違うなら置き換える
			if (thisNode == null || thisNode.ID != this.ID)
			{
				thisNode = this.GetContainerNode();
			}
			// Only for a non-route main node: the last node on the port side, needing more than
			// one, is checked as Pipe or else Duct, and that entity's own test decides. The duct
			// flag it sets is not used here.
			if (thisNode != null && !thisNode.Movement.IsRoute() && thisNode.IsMainNode())
			{//とは言え、開始点がValveが単独で居ている場面が多いので、場合を限定して配管の存在しているポートの取得を、試行
				var interAccessorNodes = thisNode.GetNodesOfPortNoSide(item.No);
				if (interAccessorNodes != null && interAccessorNodes.Count > 1)
				{
					var oppositeiNode = interAccessorNodes[interAccessorNodes.Count - 1];
					var pipePointer = this.FindEntity(oppositeiNode.ID) as Pipe;//バルブEntityのポートの向こう側にPipeEntityがある→2.5Dの配管でバルブを使うと反応してしうので、名前でもフィルタリング
					if (pipePointer != null)
					{
						if (pipePointer.IsSingleEdgeSymbol(null, oppositeiNode, drawingSurface))
						{
							GC.KeepAlive(this);
							return true;
						}
					}
					else
					{
						var DuctPointer = this.FindEntity(oppositeiNode.ID) as Duct;//バルブEntityのポートの向こう側にDuctEntityがある→2.5Dのダクトでバルブを使うと反応してしうので、名前でもフィルタリング
						if (DuctPointer != null)
						{
							if (DuctPointer.IsSingleEdgeSymbol(null, oppositeiNode, drawingSurface, ref ductFlag))
							{
								GC.KeepAlive(this);
								return true;
							}
						}
					}
				}
			}
			return false;
		}


		/// <summary>
		/// ルートポリゴンかどうかを判定してSecondaryルート表示状態の切り替えを行う(物件号 NDF-1479)
		/// </summary>
		/// <param name="viewport"></param>
		/// <param name="point"></param>
		/// <returns></returns>
		public bool IsIntersectsShaftClip(Viewport viewport, Point point)
		{
			// For routes, the line runs from start to end point. A null clip result means the
			// whole route is outside the view, which counts as true; otherwise true only if the
			// point lies on one of the clipped segments.
			if ((this as IRoute) != null)
			{
				// ルートの場合

				var route = this as IRoute;
				Point pt1 = route.EndPoint, pt2 = route.StartPoint;
				var line = new Line(pt2, pt1);
				var intPt = this.GetShaftClipLine(viewport, line);
				if (intPt == null)// ルート全域が表示範囲外の時
				{
					GC.KeepAlive(this);
					return true;
				}
				else
				{
					foreach (var _line in intPt)
					{
						var lineline = _line.Line;
						if (lineline.IsOnLine(point))
						{
							GC.KeepAlive(this);
							return true;
						}
					}
				}
			}
			else
			{
				// ルート以外
				return this.IntersectsFloorRange(viewport);
			}

			return false;
		}

		/// <summary>
		/// ルートの中心線プリミティブの隠線情報を、
		/// 各ビューポートの隠線に追加する。
		/// </summary>
		public void ConvertHiddenLineOfRouteCenterLine()
		{
			HiddenEntity hiddenEntity;
			bool isBackedUp = false;

			// Viewport bars and viewports without hidden lines are skipped. For each other
			// viewport, only primitives flagged as route center lines add their hidden items.
			foreach (Viewport viewport in base.Database.Viewports.Values)
			{
				if (!viewport.IsViewportBar)
				{
					HiddenLines hiddenLines = base.FindHiddenLines(viewport);
					if (hiddenLines == null)
					{
						continue;
					}

					hiddenEntity = new HiddenEntity();

					hiddenEntity.ExternalID = this.ExternalID;
					hiddenEntity.ID = ID;

					ContainerNode node = null;
					bool flag = false;
					foreach (var primitive in GetPrimitives(viewport, ref node, true, ref flag).Values)
					{
						if (primitive.HL_RouteCenterLine)
						{
							primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, viewport);
						}
					}

					hiddenEntity.Setup();
					if (!hiddenEntity.HiddenLines.Empty)
					{
						// Backup runs at most once, before the first viewport's hidden lines are
						// changed, and only if some viewport has non-empty hidden lines to add.
						if (!isBackedUp)
						{
							base.Backup(true);
							isBackedUp = true;
						}
						hiddenLines.Add(hiddenEntity.HiddenLines);
					}
				}
			}

			GC.KeepAlive(this);
		}
	}
}
