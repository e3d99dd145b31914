/*
 * Adapts a duct part for air outlets: which connect points it exposes, how it finds its symbol,
 * what changes when it is placed into or taken out of a container, the flow direction at each
 * port, and how it writes one CEQ export row. GetConnectPointNo takes the base class answer and
 * only hides certain center-point properties when the base returns 0. GetCEQFormat starts from the
 * array returned by GetCEQFormatBase, resets the size slots, and fills them by EntityType. Several
 * of its branches read the neck size and connection data from the second export chain.
 * IsRealSizeSingle depends on whether GetSymbolPartsPath resolves a path, and the ContainerID
 * setter calls Backup before it changes any properties.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser
    {
        /// <summary>
        /// A base result of 0 means the property is not a layout-box connect point. In that case,
        /// -1 hides the matching center-point names for each outlet kind, and any other name still
        /// returns 0. A nonzero base result is always returned unchanged.
        /// </summary>
        public override short GetConnectPointNo(string propertyName)
        {
            short srtCP = base.GetConnectPointNo(propertyName); // レイアウトボックスの接続ポイントの取得

            if (srtCP == 0)
            {
                // 個別のプロパティ
                if (this.IsHood()) return -1;

                // コマンド中心線コマンドで利用する接続ポイント
                if (propertyName.StartsWith("CenterLineOf")) return -1;

                // These four kinds hide the center of every face of the box. Linear hides only the
                // left and right centers, and Gallery hides the five bar-center names listed.
                if (IsAnemo() || IsPan() || IsRegister() || IsSmoke())
                {
                    // ボックスの中心
                    if (propertyName == "CenterPointOfBoxUpper") return -1;
                    if (propertyName == "CenterPointOfBoxLower") return -1;
                    if (propertyName == "CenterPointOfBoxBack") return -1;
                    if (propertyName == "CenterPointOfBoxLeft") return -1;
                    if (propertyName == "CenterPointOfBoxFront") return -1;
                    if (propertyName == "CenterPointOfBoxRight") return -1;
                }
                if (IsLinear())
                {
                    // レイアウトボックスの中心
                    if (propertyName == "CenterPointOfBoxLeft") return -1;
                    if (propertyName == "CenterPointOfBoxRight") return -1;
                }
                if (IsGallery())
                {
                    // チャンバーの中心
                    if (propertyName == "CenterPointOfBarUpper") return -1;
                    if (propertyName == "CenterPointOfBarLower") return -1;
                    if (propertyName == "CenterPointOfBarBack") return -1;
                    if (propertyName == "CenterPointOfBarFront") return -1;
                    if (propertyName == "CenterPointOfBarRight") return -1;
                }

                // ボックスタイプの基準変更用のポート
                if (IsPan2() || IsAnemo2() || IsRegister2() || IsLinear2() || IsSmoke2()) 
                {
                    // For the "2" variants, any other property not resolved by the base is hidden
                    // while no box is connected. The port that changes the box reference therefore
                    // exists only while a box is attached.
                    if (GetConnectedBox() == null) return -1;
                }
            }
            else if (IsPan2() || IsAnemo2() || IsRegister2() || IsLinear2() || IsSmoke2())
            {
                // 平面の単線表示では接続ボックスを取得する
                if (CurrentViewport != null && IsPlaneView(CurrentViewport) && IsSingle(CurrentViewport.ViewportID))
                {
                    // The return value is not used here. The call is made only in a plane viewport
                    // shown as a single line.
                    GetConnectedBox();
                }
            }
            // Example: a base value of 3 is returned as 3 even after GetConnectedBox has been
            // called above.
            return srtCP;
        }

        /// <summary>
        /// Design symbols use the base path. Otherwise the "記号" property drives the lookup, and an
        /// empty value or "―" gives "".
        /// </summary>
        public override String GetSymbolPartsPath()
        {
            if (IsDesignSymbol())
            {
		    	return base.GetSymbolPartsPath();
            }
            PartsID partsID;
            String partsItemID = GetPropertyValue("記号");
            if (!String.IsNullOrEmpty(partsItemID) && partsItemID != "―")
            {
                // If the ID built from the property text is empty, a second lookup is made by
                // entity type name. If that also fails, the result is "".
                partsID = new PartsID(partsItemID);
                // 部品明細書が特定できない場合は取得する
                if (partsID.IsEmpty())
                {
				    partsID = PartsID.GetSymbolPartsID(EntityTypeName, partsItemID);
				    if (partsID.IsEmpty())
				    {
				        // GC.KeepAlive keeps this instance reachable until this point, so it
				        // cannot be collected while the native-backed calls above are still in
				        // use. The same pattern precedes each return in this class.
				        GC.KeepAlive(this);
				        return "";
				    }
				}
                String symbolPartsPath = GetPartsLanguageSymbolPartsPath(partsID.FullID);
			    GC.KeepAlive(this);
				return symbolPartsPath;
            }
            GC.KeepAlive(this);
            return "";
        }

        // 図面サイズモードを判別する
	    public override bool IsRealSizeSingle()
	    {
		    // Returns false only when a symbol path resolves and SinglePaperMode is on. Every
		    // other combination returns true.
		    if (!String.IsNullOrEmpty(GetSymbolPartsPath()) && SinglePaperMode)
		    {
			    return false;
            }
		    return true;
	    }

        protected override bool IsInitializeData(PartsID partsID)
        {
            // Always true, whatever partsID is passed.
            return true;
        }

        public override UInt32 ContainerID
        {
            set
            {
                // Assigning the current value does nothing. Backup runs before any property
                // change, and base.ContainerID is set last, so the checks below compare against
                // the old ID.
                if (ContainerID != value)
                {
                    Backup();
                    // Moving from no container (0) into one turns on the box display, or the
                    // chamber display for Gallery. It also gives an insulation thickness of 20
                    // when a box is enabled and the thickness is still 0.
                    if (ContainerID == 0 && value > 0)
                    {
                        // ボックスに格納時はボックスを有効にする
                        if (IsAnemo() || IsPan() || IsRegister() || IsSmoke() || IsLinear())
                        {
                            SetPropertyValue("ボックスの表示", "True");
                        }
                        else if (IsGallery())
                        {
                            SetPropertyValue("チャンバーの表示", "True");
                        }

                        // 断熱が未設定なら20mmとして設定する
                        if (IsEnabledHaveBox() && (InsulationThickness == 0))
                        {
                            InsulationThickness = 20;
                        }
                    }
                    else if (value == 0)
                    {
                        // Removing the item from a container deletes its connected items without
                        // asking, but only for box-enabled items or hoods. Gallery2 also has its
                        // PurposeID reset to 0, and only when chained items existed.
                        if (ChainedItems != null && ChainedItems.Count > 0)
                        {
                            if (IsEnabledHaveBox() || this.IsHood())
                            {
                                ChainedItems.Clear(); // 接続機器を確認なし削除
                            }
                            // ガレリアは用途に従属して要素がつく
                            if (IsGallery2()) PurposeID = 0;
                        }
                    }
                    base.ContainerID = value;
                }
            }
        }

        public override bool EnablePropertyAutoInsulation
        {
        	get
	        {
	            // Always false.
	            return false;
		    }
        }

        public override bool EnablePropertyPartsSubSet
        {
        	get
	        {
	            // Always false.
	            return false;
		    }
        }

        public override string AggregateGroupKey
        {
            get
            {
                // The order of the checks sets the priority: Smoke, then Gallery, then Hood,
                // otherwise "Diffuser". An item that answered true to both IsSmoke and IsHood
                // would be grouped as "Smoke".
                return IsSmoke() || IsSmoke2() ? "Smoke" : IsGallery() || IsGallery2() ? "Gallery" : this.IsHood() ? "Hood" : "Diffuser";
            }
        }

        // 経路での流れの方向
        public virtual ChainedItem.FlowDirection this[int portNo]
        {
            // The "給排の区別" parameter decides the direction for every port. The three suction and
            // smoke-exhaust values give OUT, and the two supply values give IN. Example: "吹出口"
            // gives IN whatever portNo is.
            get
            {
                // 給排の区別から流れの方向を決める
                String kubun = null;
                if (GetParameter("給排の区別", ref kubun))
                {
                    if (kubun == "吸込口" || kubun == "排煙口(二重線)" || kubun == "排煙口(塗潰し)")
                    {
                        GC.KeepAlive(this);
                        return ChainedItem.FlowDirection.OUT;
                    }
                    if (kubun == "吹出口" || kubun == "吹出口(外気)")
                    {
                        GC.KeepAlive(this);
                        return ChainedItem.FlowDirection.IN;
                    }
                }
                // ガレリア2
                if (IsGallery2())
                {
                    // Only Gallery2 falls back to the flow of the item chained at that port. A
                    // missing chained item, or any other kind, gives NONE.
                    if (get_ChainedItem((Int16) portNo) != null) return get_ChainedItem((Int16) portNo).Flow;
                }
                return ChainedItem.FlowDirection.NONE;
            }
        }

        // 自動断熱計算は行わない
		public override bool IsAutoInsulation
		{
        	get
	        {
	            return false;
            }
		}


        // CEQデータの出力形式
        public override string[] GetCEQFormat(CEQExportFile ceqFile)
        {
            // A row is produced only for a displayed primitive and a file version of 6.0 or
            // higher. Otherwise, or when the base row is null, the result is null.
            if (IsDisplayPrimitive() && ceqFile.FileVersion >= 6.0)
            {
                string[] v = GetCEQFormatBase(ceqFile);
                if (v == null) return null;

                String type;
                Point vector, normal;
			    String shape;
			    Double mainWidth, mainHeight, frameDepth;
				Double mainDiameter;
				Double neckSize, neckHieght, neckDiameter;
				String full = "";

				// Most branches read chains[1] as the neck connection, so those kinds need at
				// least two export chains.
				CEQExportChain[] chains = GetCEQExportChains(ceqFile);

				// Size slots 6–19 are reset to "0", so a branch that fills fewer fields leaves the
				// rest as "0". Example: Nozzle fills 6–11, and 12–19 export as "0".
				v[6] = "0";
				v[7] = "0";
				v[8] = "0";
				v[9] = "0";
				v[10] = "0";
				v[11] = "0";
				v[11] = "0";
				v[12] = "0";
				v[13] = "0";
				v[14] = "0";
				v[15] = "0";
				v[16] = "0";
				v[17] = "0";
				v[18] = "0";
				v[19] = "0";
				// If no EntityType branch matches, the vectors stay zero points. boxOffset stays
				// zero for every kind except Gallery2.
				vector = new Point();
				normal = new Point();
				Point boxOffset = new Point();

				// The outer-frame sizes are read once for all branches. Hood replaces mainWidth
				// and mainHeight with its own properties later.
				mainDiameter = StringConvert.ToDouble(GetPropertyValue("FD(外枠の直径)"));
				frameDepth = StringConvert.ToDouble(GetPropertyValue("FD(外枠の厚み)"));
				mainWidth = StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)"));
				mainHeight = StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)"));
				Double ceilingDepth = StringConvert.ToDouble(GetPropertyValue("FH(外枠の厚み)"));
				String designation;
				// HA is the outlet height plus the neck length. Example: 50 + 30 gives "HA=80".
				// The square-or-round choice comes from "種別" being "角型".
				if (EntityType == "Facility.Diffuser.Anemo2")
				{
					// アネモ2・パン2
					neckDiameter = chains[1].Item.Size.Value1;
					neckHieght = StringConvert.ToDouble(GetPropertyValue("ネックの長さ", "0"));
					neckSize = StringConvert.ToDouble(GetPropertyValue("制気口の高さ", "0")) + neckHieght;
					v[6] = "HA=" + neckSize;
					v[7] = "DA=" + neckDiameter;
					v[8] = "DN=" + neckDiameter;
					shape = "角型";
					if (GetPropertyValue("種別", "") == shape)
					{
						shape = "Facility.Diffuser.Anemo2";
						if (EntityType == "Facility.Diffuser.Anemo2")
						{
							shape = "101";
						}
						else
						{
							shape = "102";
						}
						// Inside the Anemo2 branch the code always resolves to "101".
						v[4] = shape;      // 可変の品種コードにする
						v[5] = "1";        // 角型
						// IFC loading uses the combined keys WO_DO and WB_DB. Non-IFC loading uses
						// WO and WB.
						if (ceqFile.IsIfcLoad)
						{
							v[9] = "WO_DO=" + mainWidth;
							v[10] = "WB_DB=" + mainWidth;
						}
						else
						{
							v[9] = "WO=" + mainWidth;
							v[10] = "WB=" + mainWidth;
						}
						// The square form takes its depth from "FD(外枠の厚み)". The round form below
						// uses "FH(外枠の厚み)" instead.
						v[11] = "LO=" + mainHeight;
						v[12] = "LB=" + mainHeight;
						v[13] = "HB=" + frameDepth;
				    }
					else
					{
						shape = "Facility.Diffuser.Anemo2";
						if (EntityType == "Facility.Diffuser.Anemo2")
						{
							shape = "101";
						}
						else
						{
							shape = "102";
						}
						v[4] = shape;      // 可変の品種コードにする
						v[5] = "2";        // 丸型
						if (ceqFile.IsIfcLoad)
						{
							v[9] = "WO_DO=" + mainDiameter;
						}
						else
						{
							v[9] = "DO=" + mainDiameter;
						}
						v[10] = "DB=" + mainDiameter;
						v[11] = "HB=" + ceilingDepth;
					}
					// Field 24 holds the abbreviation, then the parts item name, then two empty
					// subfields.
					v[24] = GetPropertyValue("略号") + "," + PartsItemName + ",,";
					// The placement vector is Vector, and YVector serves as the normal.
					vector = this.Vector;
					normal = this.YVector;
				}
				else if (EntityType == "Facility.Diffuser.Pan2")
				{
					// アネモ2・パン2
					neckDiameter = chains[1].Item.Size.Value1;
					// This matches the Anemo2 branch, except the EntityType test fails here, so
					// the code always resolves to "102".
					neckHieght = StringConvert.ToDouble(GetPropertyValue("ネックの長さ", "0"));
					neckSize = StringConvert.ToDouble(GetPropertyValue("制気口の高さ", "0")) + neckHieght;
					v[6] = "HA=" + neckSize;
					v[7] = "DA=" + neckDiameter;
					v[8] = "DN=" + neckDiameter;
					shape = "角型";
					if (GetPropertyValue("種別", "") == shape)
					{
						shape = "Facility.Diffuser.Pan2";
						if (EntityType == "Facility.Diffuser.Anemo2")
						{
							shape = "101";
						}
						else
						{
							shape = "102";
						}
						v[4] = shape;      // 可変の品種コードにする
						v[5] = "1";        // 角型
						if (ceqFile.IsIfcLoad)
						{
							v[9] = "WO_DO=" + mainWidth;
							v[10] = "WB_DB=" + mainWidth;
						}
						else
						{
							v[9] = "WO=" + mainWidth;
							v[10] = "WB=" + mainWidth;
						}
						v[11] = "LO=" + mainHeight;
						v[12] = "LB=" + mainHeight;
						v[13] = "HB=" + frameDepth;
				    }
					else
					{
						shape = "Facility.Diffuser.Pan2";
						if (EntityType == "Facility.Diffuser.Anemo2")
						{
							shape = "101";
						}
						else
						{
							shape = "102";
						}
						v[4] = shape;      // 可変の品種コードにする
						v[5] = "2";        // 丸型
						if (ceqFile.IsIfcLoad)
						{
							v[9] = "WO_DO=" + mainDiameter;
						}
						else
						{
							v[9] = "DO=" + mainDiameter;
						}
						v[10] = "DB=" + mainDiameter;
						v[11] = "HB=" + ceilingDepth;
					}
					v[24] = GetPropertyValue("略号") + "," + PartsItemName + ",,";
					vector = this.Vector;
					normal = this.YVector;
				}
				else if (EntityType == "Facility.Diffuser.Linear2")
				{
					// The "カームライン" type exports as 104, and any other type as 103.
					bool isCalmLine = GetPropertyValue("種別") == "カームライン";
					if (isCalmLine)
					{
						type = "104";
					}
					else
					{
						type = "103";
					}
					v[4] = type;      // 可変の品種コードにする
					v[5] = "1";
					Double slotWidth = StringConvert.ToDouble(GetPropertyValue("幅", "0"));
					Double slotLength = StringConvert.ToDouble(GetPropertyValue("長さ", "0"));
					v[6] = "WA=" + slotWidth;
					v[7] = "LA=" + slotLength;
					v[8] = "HA=" + GetPropertyValue("制気口の高さ", "0");
					v[9] = "WN=" + slotWidth;
					v[10] = "LN=" + slotLength;
					v[11] = "WO=" + slotWidth;
					v[12] = "LO=" + slotLength;
					// The box size is twice the frame size plus the slot size. Example: a frame
					// width of 25 and a slot width of 50 give "WB=100".
					v[13] = "WB=" + (mainWidth * 2.0 + slotWidth);
					v[14] = "LB=" + (mainHeight * 2.0 + slotLength);
					v[15] = "HB=" + frameDepth;
					// Only the "カームライン" type puts PartsItemID into field 24. The slot length
					// always follows it.
					if (isCalmLine)
					{
						v[24] = GetPropertyValue("略号") + "," + PartsItemID + "," + slotLength + ",";
					}
					else
					{
						v[24] = GetPropertyValue("略号") + ",," + slotLength + ",";
					}
					vector = this.Vector;
					normal = this.YVector;
				}
				else if (EntityType == "Facility.Diffuser.Nozzle")
				{
					// Nozzle is code 105, variant 1, and all its sizes come from the neck
					// diameter. It points along -YVector and uses Normal as its normal.
					v[4] = "105";
					v[5] = "1";
					neckDiameter = chains[1].Item.Size.Value1;
					v[6] = "DA=" + neckDiameter;
					v[7] = "HA=0";
					v[8] = "DN=" + neckDiameter;
					v[9] = "DO=" + neckDiameter;
					type = GetPropertyValue("制気口サイズDB", "0");
					v[10] = "DB=" + type;
					type = GetPropertyValue("制気口サイズHB", "0");
					v[11] = "HB=" + type;
					v[24] = GetPropertyValue("略号") + ",," + neckDiameter + ",";
					vector = this.YVector * -1;
					normal = this.Normal;
				}
				else if (EntityType == "Facility.Diffuser.Panker")
				{
					// Panker shares code 105 as variant 2 and adds the DC and HC sizes.
					v[4] = "105";
					v[5] = "2";
					neckDiameter = chains[1].Item.Size.Value1;
					v[6] = "DA=" + neckDiameter;
					v[7] = "HA=0";
					v[8] = "DN=" + neckDiameter;
					v[9] = "DO=" + neckDiameter;
					type = GetPropertyValue("制気口サイズDB", "0");
					v[10] = "DB=" + type;
					type = GetPropertyValue("制気口サイズHB", "0");
					v[11] = "HB=" + type;
					type = GetPropertyValue("制気口サイズDC", "0");
					v[12] = "DC=" + type;
					type = GetPropertyValue("制気口サイズHC", "0");
					v[13] = "HC=" + type;
					v[24] = GetPropertyValue("略号") + "," + PartsItemID + ",,";
					vector = this.YVector * -1;
					normal = this.Normal;
				}
				else if (EntityType == "Facility.Diffuser.Register2")
				{
					// Register2 is code 106. Its variant comes from PartsItemID: H forms give 1, V
					// forms give 2, VH forms give 4. Any other ID leaves v[5] as the base row set
					// it.
					type = "106";
					v[4] = type;      // 可変の品種コードにする
					if (PartsItemID == "Ｈ型") v[5] = "1";
					else if (PartsItemID == "Ｈ型(シャッタ付)") v[5] = "1";
					else if (PartsItemID == "Ｖ型") v[5] = "2";
					else if (PartsItemID == "Ｖ型(シャッタ付)") v[5] = "2";
					else if (PartsItemID == "ＶＨ型") v[5] = "4";
					else if (PartsItemID == "ＶＨ型(シャッタ付)") v[5] = "4";
					// Shutter variants set full to "SH". That value becomes field 20 and raises HA
					// from 70 to 100.
					if (PartsItemID == "Ｈ型(シャッタ付)" || PartsItemID == "Ｖ型(シャッタ付)" || PartsItemID == "ＶＨ型(シャッタ付)")
					{
						full = "SH";
					}
					else
					{
						full = "";
					}
					Double ventHeight = StringConvert.ToDouble(GetPropertyValue("縦サイズ", "0"));
					Double ventWidth = StringConvert.ToDouble(GetPropertyValue("横サイズ", "0"));
					// WA takes the vertical size and LA the horizontal size. WB and LB add twice
					// the frame sizes to them.
					v[6] = "WA=" + ventHeight;
					v[7] = "LA=" + ventWidth;
					if (full == "SH")
					{
						type = "100";
					}
					else
					{
						type = "70";
					}
					v[8] = "HA=" + type;
					v[9] = "WN=" + ventHeight;
					v[10] = "LN=" + ventWidth;
					v[11] = "WO=" + ventHeight;
					v[12] = "LO=" + ventWidth;
					v[13] = "WB=" + (mainWidth * 2.0 + ventHeight);
					v[14] = "LB=" + (mainHeight * 2.0 + ventWidth);
					v[15] = "HB=" + frameDepth;
					v[24] = GetPropertyValue("略号") + ",," + ventWidth + "," + ventHeight;
					vector = this.Vector;
					normal = this.YVector;
				}
				else if (EntityType == "Facility.Diffuser.Gallery2")
				{
					// Gallery2 is code 107 and always uses the square form.
					type = "107";
					v[4] = type;      // 可変の品種コードにする
					v[5] = "1";        // 角型
					Double galleryHeight = StringConvert.ToDouble(GetPropertyValue("高さ", "0"));
					Double galleryWidth = StringConvert.ToDouble(GetPropertyValue("幅", "0"));
					v[6] = "WA=" + galleryHeight;
					v[7] = "LA=" + galleryWidth;
					v[8] = "HA=0";
					v[9] = "WN=" + galleryHeight;
					v[10] = "LN=" + galleryWidth;
					v[11] = "WO=" + galleryHeight;
					v[12] = "LO=" + galleryWidth;
					v[13] = "WB=" + (mainWidth * 2.0 + galleryHeight);
					v[14] = "LB=" + (mainHeight * 2.0 + galleryWidth);
					v[15] = "HB=" + frameDepth;
					v[24] = GetPropertyValue("略号") + ",," + galleryWidth + "," + galleryHeight;
					vector = this.YVector;
					normal = this.Normal;
					// The exported base point moves half the height along Normal. Example: a
					// height of 200 shifts it by 100.
					boxOffset = this.Normal * (galleryHeight * 0.5);
				}
				else if (EntityType == "Facility.Diffuser.Bendcap")
				{
					// Bendcap is code 108. The variant from "種別" is 1 for "フードなし", 2 for "丸型フード"
					// and 3 for "深型フード".
					type = "108";
					v[4] = type;      // 可変の品種コードにする
					if (GetPropertyValue("種別", "") == "フードなし")
					{
						v[5] = "1";
					}
					else if (GetPropertyValue("種別", "") == "丸型フード")
					{
						v[5] = "2";
					}
					else if (GetPropertyValue("種別", "") == "深型フード")
					{
						v[5] = "3";
					}
					neckDiameter = chains[1].Item.Size.Value1;
					v[6] = "DA=" + neckDiameter;
					v[7] = "HA=0";
					v[8] = "DN=" + neckDiameter;
					v[9] = "DO=" + neckDiameter;
					type = GetPropertyValue("制気口サイズHB", "0");
					v[10] = "HB=" + type;
					type = GetPropertyValue("制気口サイズHC", "0");
					v[11] = "HC=" + type;
					// Variant 3 exports WB/LB and repeats those same values as WC/LC. Any other
					// v[5] value exports DB and DC.
					if (v[5] == "3")
					{
						type = GetPropertyValue("制気口サイズWB", "0");
						v[12] = "WB=" + type;
						type = GetPropertyValue("制気口サイズLB", "0");
						v[13] = "LB=" + type;
						type = GetPropertyValue("制気口サイズWB", "0");
						v[14] = "WC=" + type;
						type = GetPropertyValue("制気口サイズLB", "0");
						v[15] = "LC=" + type;
					}
					else
					{
						type = GetPropertyValue("制気口サイズDB", "0");
						v[12] = "DB=" + type;
						type = GetPropertyValue("制気口サイズDC", "0");
						v[13] = "DC=" + type;
					}
					v[24] = GetPropertyValue("略号") + ",," + neckDiameter + ",";
					vector = this.YVector * -1;
					normal = this.Normal;
				}
				else if (EntityType == "Facility.Diffuser.WeatherCover")
				{
                    // WeatherCover is code 109, and its sizes are parametric values copied as
                    // strings. The width is held in type.
                    type = "109";
					v[4] = type;      // 可変の品種コードにする
                    v[5] = "1";

                    type = GetParametricValue("W(幅)");
                    String height = GetParametricValue("H(高さ)");
                    String depth = GetParametricValue("D(厚み)");
                    String cutHeight = GetParametricValue("L(カット部の高さ)");
                    String cutWidth = GetParametricValue("W2(外枠の幅)");

                    v[6] = "WN=" + height;
				    v[7] = "LN=" + type;
                    v[8] = "WO=" + height;
                    v[9] = "LO=" + type;
                    v[10] = "WB="+ cutWidth;
                    v[11] = "LB=" + cutHeight;
				    v[12] = "HB=0";
				    v[13] = "WC=" + height;
                    v[14] = "LC=" + type;
                    v[15] = "HC=" + depth;

                    v[24] = GetPropertyValue("略号") + ",," + type + "," + height;
				    vector = this.YVector * -1;
				    normal = this.Normal;
                }
                else if (EntityType == "Facility.Diffuser.Hood")
				{
					// Hood is code 110. Its "縦" and "横" properties replace the frame sizes read
					// earlier for every size field.
					type = "110";
					v[4] = type;      // 可変の品種コードにする
					v[5] = "1";
                    mainWidth = StringConvert.ToDouble(GetPropertyValue("縦", "0"));
                    mainHeight = StringConvert.ToDouble(GetPropertyValue("横", "0"));
					v[6] = "WA=" + mainWidth;
					v[7] = "LA=" + mainHeight;
					v[8] = "HA=0";
					v[9] = "WN=0";
					v[10] = "LN=0";
					v[11] = "WO=" + mainWidth;
					v[12] = "LO=" + mainHeight;
					v[13] = "WB=" + mainWidth;
					v[14] = "LB=" + mainHeight;
					v[15] = "HB=" + GetPropertyValue("高さ");
					v[16] = "WC=" + mainWidth;
					v[17] = "LC=" + mainHeight;
					v[24] = GetPropertyValue("略号") + ",," + mainHeight + "," + mainWidth;
					vector = this.Vector;
					normal = this.YVector;
				}
				else if (EntityType == "Facility.Diffuser.Smoke2")
				{
					// Smoke2 is code 111. It uses the same box formula as Register2 but fixes HA
					// at 0.
					type = "111";
					v[4] = type;      // 可変の品種コードにする
					v[5] = "1";
					Double ventHeight = StringConvert.ToDouble(GetPropertyValue("縦サイズ"));
					Double ventWidth = StringConvert.ToDouble(GetPropertyValue("横サイズ"));
					v[6] = "WA=" + ventHeight;
					v[7] = "LA=" + ventWidth;
					v[8] = "HA=0";
					v[9] = "WN=" + ventHeight;
					v[10] = "LN=" + ventWidth;
					v[11] = "WO=" + ventHeight;
					v[12] = "LO=" + ventWidth;
					v[13] = "WB=" + (mainWidth * 2.0 + ventHeight);
					v[14] = "LB=" + (mainHeight * 2.0 + ventWidth);
					v[15] = "HB=" + frameDepth;
					v[24] = GetPropertyValue("略号") + ",," + ventWidth + "," + ventHeight;
					vector = this.Vector;
					normal = this.YVector;
				}

				// This is "SH" only for a shutter Register2. Every other kind gives "".
				v[20] = full;
                v[21] = "";
                v[22] = "";
                // Commas in the name become "、", so the name cannot add comma separators to a row
                // whose fields use commas between subvalues.
                designation = Appellation.Replace(",", "、");
                v[23] = designation;
                v[25] = "0";
				Point basePoint;
                // Only Gallery2 has a nonzero offset here.
                basePoint = BasePoint + boxOffset;
                v[26] = GetCEQPoint(ceqFile, basePoint);
                // Gallery2, Hood and WeatherCover export the unshifted BasePoint as an end point
                // followed by ",0". Every other kind exports its connection from chains[1].
                if (EntityType == "Facility.Diffuser.Gallery2" || EntityType == "Facility.Diffuser.Hood" ||
                    EntityType == "Facility.Diffuser.WeatherCover")
                {
                    // 後尾点
                    Point endPoint;
                    endPoint = BasePoint;
                    v[27] = GetCEQPoint(ceqFile, endPoint) + ",0";
                }
                else
                {
                    // 接続先の情報
                    v[27] = GetCEQFormatChains(ceqFile, chains[1]);
                }
                v[28] = "";
				v[29] = "";
				// Each branch set these two vectors above.
				v[30] = vector.ToCEQString();       // 配置ベクトルｘ,Ｙ,Ｚ
				v[31] = normal.ToCEQString();      // 法線ベクトルｘ,Ｙ,Ｚ
				// Fields 32 and 33 come from the shared purpose-code and air-volume helpers.
				v[32] = GetCEQPurposeCode(ceqFile);      // 用途
				v[33] = GetCEQAirVolume();               // 風量
				v[34] = "0,-1,-1,-1";
                v[35] = "";
                v[36] = "";
                return v;
            }
            // Reached only when the row is not produced.
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 高さを返す
        /// 
        /// 載代の高さは考慮しない
        /// </summary>
        /// <param name="heightBase">高さ基準値</param>
        /// <param name="height">高さ</param>
        /// <returns>高さ値</returns>
        override public double GetBaseHeight(int heightBase, double height)
        {
            // heightBase is ignored, and the height is returned unchanged.
            return height;
        }

        public override bool IsReflect2dPaint()
        {
            return true;
        }

        public override bool IsSinglePaint()
        {
            return true;
        }
        
        public override bool CanExtendChainedItem()
        {
            return true;
        }

        public override bool CanExtendChainedItem(IDrawingSurface drawingSurface)
        {
            // A null surface allows extension. Otherwise extension follows whether that viewport
            // shows single lines.
            if (drawingSurface != null)
            {
			    bool ret = IsSingle(drawingSurface.ViewportID);
			    GC.KeepAlive(this);
			    return ret;
		    }
		    GC.KeepAlive(this);
		    return true;
        }
        public override double GetSymbolBaseSize()
        {
            // All four base-size getters use the size given by the symbol parts item.
            return GetSymbolSizeBaseBySymbolPartsItem();
        }

        public override double GetSymbolBaseSizeX()
        {
            return GetSymbolSizeBaseBySymbolPartsItemX();
        }

        public override double GetSymbolBaseSizeY()
        {
            return GetSymbolSizeBaseBySymbolPartsItemY();
        }

        public override double GetSymbolBaseSizeZ()
        {
            return GetSymbolSizeBaseBySymbolPartsItemZ();
        }

        // 2Ｄ図面で表示するシンボルの倍率をVIEWSCALEから算出する
        public override double GetSymbolRatioByViewScale(double viewScale)
        {
		    // The ratio for this view scale comes from the instance's own symbolRatioByViewScale
		    // table.
		    double symbolRatio = symbolRatioByViewScale.GetSymbolRatio(viewScale);
		    GC.KeepAlive(this);
		    return symbolRatio;
        }

        // 2Ｄ図面X方向で表示するシンボルの倍率をVIEWSCALEから算出する
        public override double GetSymbolRatioByViewScaleW(double viewScale)
        {
            // The X direction uses the same ratio as the general scale.
            return GetSymbolRatioByViewScale(viewScale);
        }

        // 2Ｄ図面Y方向で表示するシンボルの倍率をVIEWSCALEから算出する
        public override double GetSymbolRatioByViewScaleH(double viewScale)
        {
            double symbolRatio;

            // The Y direction uses its own table when one exists, and otherwise the default ratio
            // for the view scale.
            if (symbolRatioByViewScaleH != null)
            {
			    symbolRatio = symbolRatioByViewScaleH.GetSymbolRatio(viewScale);
		    }
		    else
		    {
			    symbolRatio = SymbolRatioByViewScale.GetDefaultSymbolRatio(viewScale);
		    }
		    GC.KeepAlive(this);
		    return symbolRatio;
        }

        public override String GetSymbolScaleKey()
        {
            // Always returns "機器" as the symbol scale key.
            return "機器";
        }

        // 同時表示の対象外
        public override bool IsHiddenPurposeMachine()
        {
            // Always true.
            return true;
        }

        public override bool IsFreeChainedItemParts()
        {
            // Only hoods treat their chained items as free parts.
            return this.IsHood();
        }

        // フードは風量指定を行わない
        public override bool CanSetAirVolumeDiffuser()
        {
            // Hoods answer false, and every other kind answers true.
            return !this.IsHood();
        }
    }
}
