using System.Windows.Forms;

namespace ValleLia
{
	/// <summary> DLLの外部から参照を受ける文字列は、ここに配置する </summary>
	public class StringKey
	{
		/// <summary> コマンド定義 </summary>
		public class Commands
		{
			/// <summary>      配管[材料] </summary>
			public const string DifferentConnectionEditKey01 = "配管[材料]";

			/// <summary>      配管[材料] </summary>
			public const string OptionPartsSubsetJoiningMethodKey01 = "配管[材料]";
			/// <summary>      ダクト[材料] </summary>
			public const string OptionPartsSubsetJoiningMethodKey02 = "ダクト[材料]";
			/// <summary>      ダクト[材料] </summary>
			public const string OptionPartsSubsetKey01 = "ダクト[材料]";
			/// <summary>      配管[材料] </summary>
			public const string OptionPartsSubsetKey02 = "配管[材料]";
			/// <summary>      材料 </summary>
			public const string OptionPartsSubsetKey03 = "材料";
			/// <summary>      ダクト[材料] </summary>
			public const string PartsSubsetKey01 = "ダクト[材料]";
			/// <summary>      配管[材料] </summary>
			public const string PartsSubsetKey02 = "配管[材料]";
			/// <summary>      材料 </summary>
			public const string PartsSubsetKey03 = "材料";
			/// <summary>      配管[材料] </summary>
			public const string PartsSubsetJoiningMethodKey01 = "配管[材料]";
			/// <summary>      ダクト[材料] </summary>
			public const string PartsSubsetJoiningMethodKey02 = "ダクト[材料]";
			/// <summary>      ダクト[材料] </summary>
			public const string PartsSubsetSelectJointKey01 = "ダクト[材料]";
			/// <summary>      電気[材料] </summary>
			public const string PartsSubsetSelectJointKey02 = "電気[材料]";
			/// <summary>      材料 </summary>
			public const string PartsSubsetSelectJointKey03 = "材料";
			/// <summary>      配管[材料] </summary>
			public const string PartsSubsetSelectJointKey04 = "配管[材料]";

			/// <summary>      建築             </summary>
			public class Architecture
			{
				#region		//	--------------	スリーブの自動挿入	--------------	
				/// <summary>
				/// Text for the automatic sleeve-insert command, grouped under Architecture.
				/// </summary>
				public class SleeveAutoCreate
				{
					/// <summary>
					/// Starts with CR LF and has another CR LF inside, so the text spans three
					/// lines when shown. Keep these as "\r\n", not a bare "\n", to match other CR
					/// LF text. As a const, the value is compiled into every caller's assembly, so
					/// callers in other DLLs keep the old text until they are rebuilt.
					/// </summary>
					public const string Key01 = "\r\nDebug\r\nスリーブの自動挿入";
				}
				#endregion	//	--------------	スリーブの自動挿入	--------------	
			}

			/// <summary>      図面             </summary>
			public class Drawing
			{
				/// <summary>      配管[材料]       </summary>
				public const string Key01 = "配管[材料]";

				/// <summary>      図面セットの作成 </summary>
				public class DrawingSet
				{
					/// <summary>      給水             </summary>
					public const string Key01 = "給水";
					/// <summary>      名称             </summary>
					public const string Key02 = "名称";
				}

				#region		//	--------------	ポリ管加工図部品リストの作成	--------------	
				/// <summary>
				/// Key07 is Key02 with the supply-side suffix "(往)" added. A prefix test for Key02
				/// therefore also matches Key07.
				/// </summary>
				public class PolyPipeListup
				{
					/// <summary>      給水             </summary>
					public const string Key01 = "給水";
					/// <summary>      給湯             </summary>
					public const string Key02 = "給湯";
					/// <summary>      名称             </summary>
					public const string Key03 = "名称";
					/// <summary>      略号             </summary>
					public const string Key04 = "略号";
					/// <summary>      通称             </summary>
					public const string Key05 = "通称";
					/// <summary>      サイズ           </summary>
					public const string Key06 = "サイズ";
					/// <summary>      給湯(往)         </summary>
					public const string Key07 = "給湯(往)";
				}
				#endregion	//	--------------	ポリ管加工図部品リストの作成	--------------	
				#region		//	--------------	Yユニットチャートセーブ[YUnitChartSave]	--------------	
				/// <summary>
				/// Same three values as YFabricatePipe Key02, Key05 and Key03, but under different
				/// key numbers.
				/// </summary>
				public class YUnitChartSave
				{
					/// <summary>      名称             </summary>
					public const string Key01 = "名称";
					/// <summary>      通称             </summary>
					public const string Key02 = "通称";
					/// <summary>      略号             </summary>
					public const string Key03 = "略号";
				}
				#endregion	//	--------------	Yユニットチャートセーブ[YUnitChartSave]	--------------	
				#region		//	--------------	Yユニットチャートロード[YUnitChartLoad]	--------------	
				/// <summary>
				/// An XPath expression whose namespace prefix is "root". The inner double quotes
				/// are escaped so the attribute value sits in quotes. The query only matches if the
				/// document's Kind attribute equals this Japanese text exactly.
				/// </summary>
				public class YUnitChartLoad
				{
					/// <summary>      //root:Construction[attribute::Kind="配管用"] </summary>
					public const string Key01 = "//root:Construction[attribute::Kind=\"配管用\"]";
				}
				#endregion	//	--------------	Yユニットチャートロード[YUnitChartLoad]	--------------	
				#region		//	--------------	Y加工・継手[YFabricateJoint]	--------------	
				/// <summary>
				/// Key01 to Key05 and Key11 are names of fabrication processes. Key06 to Key10 are
				/// property names.
				/// </summary>
				public class YFabricateJoint
				{
					/// <summary>      管端つば出し加工 </summary>
					public const string Key01 = "管端つば出し加工";
					/// <summary>      溝加工           </summary>
					public const string Key02 = "溝加工";
					/// <summary>      拡管加工         </summary>
					public const string Key03 = "拡管加工";
					/// <summary>      ねじ切り加工     </summary>
					public const string Key04 = "ねじ切り加工";
					/// <summary>      切放し           </summary>
					public const string Key05 = "切放し";
					/// <summary>      略号             </summary>
					public const string Key06 = "略号";
					/// <summary>      加工タイプ       </summary>
					public const string Key07 = "加工タイプ";
					/// <summary>      名称             </summary>
					public const string Key08 = "名称";
					/// <summary>      重量             </summary>
					public const string Key09 = "重量";
					/// <summary>      通称             </summary>
					public const string Key10 = "通称";
					/// <summary>      突合せ溶接       </summary>
					public const string Key11 = "突合せ溶接";
					/// <summary>      Yスト            </summary>
					public const string Key12 = "Yスト";
					/// <summary>      逆止め弁         </summary>
					public const string Key13 = "逆止め弁";
				}
				#endregion	//	--------------	Y加工・継手[YFabricateJoint]	--------------	
				#region		//	--------------	Y加工・管路[YFabricatePipe]	--------------	
				/// <summary>
				/// Key01 is the unit weight and Key04 is the total weight, which are different
				/// properties.
				/// </summary>
				public class YFabricatePipe
				{
					/// <summary>      単位重量         </summary>
					public const string Key01 = "単位重量";
					/// <summary>      名称             </summary>
					public const string Key02 = "名称";
					/// <summary>      略号             </summary>
					public const string Key03 = "略号";
					/// <summary>      重量             </summary>
					public const string Key04 = "重量";
					/// <summary>      通称             </summary>
					public const string Key05 = "通称";
				}
				#endregion	//	--------------	Y加工・管路[YFabricatePipe]	--------------	
				#region		//	--------------	Y加工データ[YFabricateData]	--------------	
				/// <summary>
				/// The only fabrication-data name held here.
				/// </summary>
				public class YFabricateData
				{
					/// <summary>      開先加工         </summary>
					public const string Key01 = "開先加工";
				}
				#endregion	//	--------------	Y加工データ[YFabricateData]	--------------	
				#region		//	--------------	Y系統整理[YSystematics]	--------------	
				/// <summary>
				/// Male and female joint ends, as matched when organising systems.
				/// </summary>
				public class YSystematics
				{
					/// <summary>      オス             </summary>
					public const string Key01 = "オス";
					/// <summary>      メス             </summary>
					public const string Key02 = "メス";
				}
				#endregion	//	--------------	Y系統整理[YSystematics]	--------------	
			}

			/// <summary>      設備             </summary>
			public class Facility
			{
				#region		//	--------------	CoverPipeEditクラスのOptionTains処理	--------------	
				/// <summary>
				/// Key02 is a data folder ([データ]), not a materials folder ([材料]).
				/// </summary>
				public class CoverPipeEdit
				{
					/// <summary>      Key01::'材料'</summary>
					public const string Key01 = "材料";
					/// <summary>      Key02::'配管[データ]'</summary>
					public const string Key02 = "配管[データ]";
				}
				#endregion	//	--------------	CoverPipeEditクラスのOptionTains処理	--------------	
				#region		//	--------------	' OptionExchangePartsSelクラスのOptionTains処理	--------------	
				/// <summary>
				/// Key01 is a parts folder ([部材]); Key03 is a data folder ([データ]).
				/// </summary>
				public class OptionExchangeNameSel
				{
					/// <summary>      Key01::'配管[部材]'</summary>
					public const string Key01 = "配管[部材]";
					/// <summary>      Key02::'材料'</summary>
					public const string Key02 = "材料";
					/// <summary>      Key03::'配管[データ]'</summary>
					public const string Key03 = "配管[データ]";
				}
				#endregion	//	--------------	' OptionExchangePartsSelクラスのOptionTains処理	--------------	
				#region		//	--------------	' OptionPartsSubSetPropertyクラスのOptionTains処理	--------------	
				/// <summary>
				/// Same values as OptionWeightSetting.
				/// </summary>
				public class OptionPartsSubSetProperty
				{
					/// <summary>      Key01::'材料'</summary>
					public const string Key01 = "材料";
					/// <summary>      Key02::'配管[部材]'</summary>
					public const string Key02 = "配管[部材]";
				}
				#endregion	//	--------------	' OptionPartsSubSetPropertyクラスのOptionTains処理	--------------	
				#region		//	--------------	' OptionWeightSettingクラスのOptionTains処理	--------------	
				/// <summary>
				/// Same values as OptionPartsSubSetProperty.
				/// </summary>
				public class OptionWeightSetting
				{
					/// <summary>      Key01::'材料'</summary>
					public const string Key01 = "材料";
					/// <summary>      Key02::'配管[部材]'</summary>
					public const string Key02 = "配管[部材]";
				}
				#endregion	//	--------------	' OptionWeightSettingクラスのOptionTains処理	--------------	
				#region		//	--------------	DropDownValveSelectEditorクラスのOptionTains処理	--------------	
				/// <summary>
				/// The double backslashes give single '\' separators in the value, a four-level
				/// parts-tree path. Unlike its siblings this member name starts with a lowercase
				/// "key01", so callers must use that exact case.
				/// </summary>
				public class DropDownValveSelectEditor
				{
					/// <summary>      key01::'ダクト[部材]\換気用配管部材\ダクトE管継手\ボリュームダンパー'</summary>
					public const string key01 = "ダクト[部材]\\換気用配管部材\\ダクトE管継手\\ボリュームダンパー";
					/// <summary>      Key02::'配管[部材]\弁類'</summary>
					public const string Key02 = "配管[部材]\\弁類";
				}
				#endregion	//	--------------	DropDownValveSelectEditorクラスのOptionTains処理	--------------	
				#region		//	--------------	SayaPipeSettingSelFolderクラスのOptionTains処理	--------------	
				/// <summary>
				/// Same values as SayaPipeSettingSelParts.
				/// </summary>
				public class SayaPipeSettingSelFolder
				{
					/// <summary>      Key01::'材料'</summary>
					public const string Key01 = "材料";
					/// <summary>      Key02::'配管[データ]'</summary>
					public const string Key02 = "配管[データ]";
				}
				#endregion	//	--------------	SayaPipeSettingSelFolderクラスのOptionTains処理	--------------	
				#region		//	--------------	SayaPipeSettingSelPartsクラスのOptionTains処理	--------------	
				/// <summary>
				/// Same values as SayaPipeSettingSelFolder.
				/// </summary>
				public class SayaPipeSettingSelParts
				{
					/// <summary>      Key01::'材料'</summary>
					public const string Key01 = "材料";
					/// <summary>      Key02::'配管[データ]'</summary>
					public const string Key02 = "配管[データ]";
				}
				#endregion	//	--------------	SayaPipeSettingSelPartsクラスのOptionTains処理	--------------	
				#region		//	--------------	' Sizingクラスのエラーメッセージ	--------------	
				/// <summary>
				/// Pieces that the Sizing error messages are built from. Key04 is a full-width
				/// colon and Key05 has a space on each side of the arrow, so joining pieces needs
				/// no extra spacing. Key09 is Key10 with a leading '.', for use as a suffix
				/// appended after another name.
				/// </summary>
				public class Sizing
				{
					/// <summary>      計算             </summary>
					public const string Key01 = "計算";
					/// <summary>      風量             </summary>
					public const string Key02 = "風量";
					/// <summary>      円形ダクトサイズ </summary>
					public const string Key03 = "円形ダクトサイズ";
					/// <summary>      ：               </summary>
					public const string Key04 = "：";
					/// <summary>      ' → '            </summary>
					public const string Key05 = " → ";
					/// <summary>      サイズ           </summary>
					public const string Key06 = "サイズ";
					/// <summary>      ×               </summary>
					public const string Key07 = "×";
					/// <summary>      流量             </summary>
					public const string Key08 = "流量";
					/// <summary>      .絶対粗度        </summary>
					public const string Key09 = ".絶対粗度";
					/// <summary>      絶対粗度         </summary>
					public const string Key10 = "絶対粗度";
				}
				#endregion	//	--------------	' Sizingクラスのエラーメッセージ	--------------	
				#region		//	--------------	ダクト継手をホッパーに置き換えるコマンド(更新後)	--------------	
				/// <summary>      ダクト継手をホッパーに置き換えるコマンド(更新後) </summary>
				public class DuctJointChange
				{
					/// <summary>      ホッパー         </summary>
					public const string Key01 = "ホッパー";
					/// <summary>      Ｓ管             </summary>
					public const string Key02 = "Ｓ管";
					/// <summary>      タイコ           </summary>
					public const string Key03 = "タイコ";
					/// <summary>      ダクト器具\消音エルボ\消音エルボ </summary>
					public const string Key04 = "ダクト器具\\消音エルボ\\消音エルボ";
					/// <summary>      エルボ           </summary>
					public const string Key05 = "エルボ";
					/// <summary>      ドン付け         </summary>
					public const string Key06 = "ドン付け";
					/// <summary>      ドン付け(ホッパー) </summary>
					public const string Key07 = "ドン付け(ホッパー)";
					/// <summary>      割込み           </summary>
					public const string Key08 = "割込み";
					/// <summary>      Ｔ字分岐         </summary>
					public const string Key09 = "Ｔ字分岐";
					/// <summary>      二方分岐(直立て) </summary>
					public const string Key10 = "二方分岐(直立て)";
					/// <summary>      二方分岐         </summary>
					public const string Key11 = "二方分岐";
					/// <summary>      二方分岐(Ｔ字)   </summary>
					public const string Key12 = "二方分岐(Ｔ字)";
					/// <summary>      ダクト局部\円形ダクト\スパイラルダクト継手\カラー\Tカラー </summary>
					public const string Key13 = "ダクト局部\\円形ダクト\\スパイラルダクト継手\\カラー\\Tカラー";
					/// <summary>      ドン付け(角丸ホッパー) </summary>
					public const string Key14 = "ドン付け(角丸ホッパー)";
					/// <summary>      チャンバー       </summary>
					public const string Key15 = "チャンバー";
					/// <summary>      羽子板           </summary>
					public const string Key16 = "羽子板";
					/// <summary>      ボックス         </summary>
					public const string Key17 = "ボックス";
					/// <summary>      自在継ぎ金具     </summary>
					public const string Key18 = "自在継ぎ金具";
					/// <summary>      ベンドラック     </summary>
					public const string Key19 = "ベンドラック";
					/// <summary>      自在接続金具     </summary>
					public const string Key20 = "自在接続金具";
					/// <summary>      特殊T形分岐ラック(高さ同じ) </summary>
					public const string Key21 = "特殊T形分岐ラック(高さ同じ)";
					/// <summary>      T形分岐ラック    </summary>
					public const string Key22 = "T形分岐ラック";
					/// <summary>      X形分岐          </summary>
					public const string Key23 = "X形分岐";
					/// <summary>      ジャンクションボックス </summary>
					public const string Key24 = "ジャンクションボックス";
					/// <summary>      セパレータ       </summary>
					public const string Key25 = "セパレータ";
					/// <summary>      チャンバー       </summary>
					public const string Key26 = "チャンバー";
					/// <summary>      スパイラルダクト継手 </summary>
					public const string Key27 = "スパイラルダクト継手";
					/// <summary>      特殊T形分岐ラック </summary>
					public const string Key28 = "特殊T形分岐ラック";
				}
				#endregion	//	--------------	ダクト継手をホッパーに置き換えるコマンド(更新後)	--------------	
				/// <summary>      RouteConnect </summary>
				public class RouteConnect
				{
					#region		//	--------------	RouteConnect	--------------	
					/// <summary>      動作タイプ       </summary>
					public const string Key01 = "動作タイプ";
					/// <summary>      未設定のダクト   </summary>
					public const string Key02 = "未設定のダクト";
					/// <summary>      未設定の配管     </summary>
					public const string Key03 = "未設定の配管";
					/// <summary>      電気             </summary>
					public const string Key04 = "電気";
					#endregion	//	--------------	RouteConnect	--------------	
				}
			}
			/// <summary>      汎用             </summary>
			public class General
			{
				#region		//	--------------	ポリゴンメッシュ作成時の名前を決める	--------------	
				/// <summary>
				/// Names for parts of a created polygon mesh. Key02 and Key04 take one format
				/// argument and Key03 takes two. For example, Key03 with 1 and 2 gives "線上点(1)(2)".
				/// </summary>
				public class PolygonMeshCreate
				{
					/// <summary>      図形             </summary>
					public const string Key01 = "図形";
					/// <summary>      端点({0})        </summary>
					public const string Key02 = "端点({0})";
					/// <summary>      線上点({0})({1}) </summary>
					public const string Key03 = "線上点({0})({1})";
					/// <summary>      面({0})          </summary>
					public const string Key04 = "面({0})";
				}
				#endregion	//	--------------	ポリゴンメッシュ作成時の名前を決める	--------------	
			}
			/// <summary>      部材             </summary>
			public class Parts
			{
				#region		//	--------------	DesignSymbolCreate	--------------	
				/// <summary>
				/// Key02 is skipped: the numbering goes from Key01 to Key03. Do not reuse Key02 for
				/// a different meaning, or it may be confused with an old value.
				/// </summary>
				public class DesignSymbolCreate
				{
					/// <summary>      単線記号[部材]   </summary>
					public const string Key01 = "単線記号[部材]";
					/// <summary>      記号縮尺         </summary>
					public const string Key03 = "記号縮尺";
					/// <summary>      用紙             </summary>
					public const string Key04 = "用紙";
					/// <summary>      実寸             </summary>
					public const string Key05 = "実寸";
					/// <summary>      単線距離①       </summary>
					public const string Key06 = "単線距離①";
					/// <summary>      単線距離②       </summary>
					public const string Key07 = "単線距離②";
				}
				#endregion	//	--------------	DesignSymbolCreate	--------------	
				#region		//	--------------	MachineCtrlHeader	--------------	
				/// <summary>      機器ヘッダの作成 </summary>
				public class MachineCtrlHeader
				{
					#region		//	--------------	機器ヘッダの作成	--------------	
					/// <summary>      名称             </summary>
					public const string Key01 = "名称";
					/// <summary>      ヘッダの幅       </summary>
					public const string Key02 = "ヘッダの幅";
					/// <summary>      ヘッダのサイズ   </summary>
					public const string Key03 = "ヘッダのサイズ";
					/// <summary>      ヘッダの高さ     </summary>
					public const string Key04 = "ヘッダの高さ";
					/// <summary>      脚のサイズ       </summary>
					public const string Key05 = "脚のサイズ";
					/// <summary>      ヘッダのフランジサイズ </summary>
					public const string Key06 = "ヘッダのフランジサイズ";
					/// <summary>      ヘッダのフランジ厚 </summary>
					public const string Key07 = "ヘッダのフランジ厚";
					/// <summary>      ベースプレートのサイズ </summary>
					public const string Key08 = "ベースプレートのサイズ";
					/// <summary>      ベースプレートの厚み </summary>
					public const string Key09 = "ベースプレートの厚み";
					/// <summary>      脚の数           </summary>
					public const string Key10 = "脚の数";
					/// <summary>      脚の位置         </summary>
					public const string Key11 = "脚の位置";
					/// <summary>      用途           </summary>
					public const string Key12 = "用途";
					/// <summary>      (上)           </summary>
					public const string Key13 = "(上)";
					/// <summary>      (下)           </summary>
					public const string Key14 = "(下)";
					/// <summary>      (前)           </summary>
					public const string Key15 = "(前)";
					/// <summary>      (後)           </summary>
					public const string Key16 = "(後)";
					/// <summary>      タッピングの数   </summary>
					public const string Key17 = "タッピングの数";
					/// <summary>      タッピングの位置 </summary>
					public const string Key18 = "タッピングの位置";
					/// <summary>      タッピングの種類 </summary>
					public const string Key19 = "タッピングの種類";
					/// <summary>      タッピングのサイズ </summary>
					public const string Key20 = "タッピングのサイズ";
					/// <summary>      タッピングの長さ </summary>
					public const string Key21 = "タッピングの長さ";
					/// <summary>      冷温水(往)       </summary>
					public const string Key22 = "冷温水(往)";
					/// <summary>      フランジ JIS10K  </summary>
					public const string Key23 = "フランジ JIS10K";
					/// <summary>      ダクト           </summary>
					public const string Key24 = "ダクト";
					/// <summary>      空調配管         </summary>
					public const string Key25 = "空調配管";
					/// <summary>      鉄ソケット       </summary>
					public const string Key26 = "鉄ソケット";
					/// <summary>      電気             </summary>
					public const string Key27 = "電気";
					/// <summary>      フランジ JIS5K   </summary>
					public const string Key28 = "フランジ JIS5K";
					/// <summary>      フランジ 薄形JIS10K </summary>
					public const string Key29 = "フランジ 薄形JIS10K";
					/// <summary>      フランジ JIS40K  </summary>
					public const string Key30 = "フランジ JIS40K";
					/// <summary>      フランジ JIS63K  </summary>
					public const string Key31 = "フランジ JIS63K";
					/// <summary>      冷温水(往)       </summary>
					public const string Key32 = "冷温水(往)";
					#endregion	//	--------------	機器ヘッダの作成	--------------	

					/// <summary>
					/// Nested in MachineCtrlHeader to hold the folder names used for tapping data.
					/// </summary>
					public class TappingData
					{
						/// <summary>
						/// Six catalog folder names for tapping parts. Each value equals one of
						/// MachineCtrlHeader's Key23, Key26, Key28 to Key31, but the order differs.
						/// Look members up by name, not by index.
						/// </summary>
						public class PartsPath
						{
							/// <summary>
							/// Same text as MachineCtrlHeader.Key28.
							/// </summary>
							public const string Key01 = "フランジ JIS5K";
							/// <summary>
							/// Same text as MachineCtrlHeader.Key23.
							/// </summary>
							public const string Key02 = "フランジ JIS10K";
							/// <summary>
							/// Same text as MachineCtrlHeader.Key29.
							/// </summary>
							public const string Key03 = "フランジ 薄形JIS10K";
							/// <summary>
							/// Same text as MachineCtrlHeader.Key30.
							/// </summary>
							public const string Key04 = "フランジ JIS40K";
							/// <summary>
							/// Same text as MachineCtrlHeader.Key31.
							/// </summary>
							public const string Key05 = "フランジ JIS63K";
							/// <summary>
							/// Same text as MachineCtrlHeader.Key26.
							/// </summary>
							public const string Key06 = "鉄ソケット";
						}
					}
				}
				#endregion	//	--------------	MachineCtrlHeader	--------------	
				#region		//	--------------	部材整合性チェックコマンド(PartsCheckCommand.cs)	--------------	
				/// <summary>
				/// Data folders that the parts consistency check walks. Key04 uses the half-width
				/// '･'.
				/// </summary>
				public class PartsCheck
				{
					/// <summary>      配管[データ]     </summary>
					public const string Key01 = "配管[データ]";
					/// <summary>      ダクト[データ]   </summary>
					public const string Key02 = "ダクト[データ]";
					/// <summary>      電気[データ]     </summary>
					public const string Key03 = "電気[データ]";
					/// <summary>      機器･器具[データ] </summary>
					public const string Key04 = "機器･器具[データ]";
					/// <summary>      記号[部材]       </summary>
					public const string Key05 = "記号[部材]";
				}
				#endregion	//	--------------	部材整合性チェックコマンド(PartsCheckCommand.cs)	--------------	
				#region		//	--------------	コマンド名	--------------	
				/// <summary>
				/// Key05 ends with a path separator, so appending a child name directly yields a
				/// full path with no separator to add.
				/// </summary>
				public class PartsLanguageConvert
				{
					/// <summary>      記号[部材]       </summary>
					public const string Key01 = "記号[部材]";
					/// <summary>      配管[部材]\継手   </summary>
					public const string Key02 = "配管[部材]\\継手";
					/// <summary>      配管[材料]       </summary>
					public const string Key03 = "配管[材料]";
					/// <summary>      ダクト[データ]   </summary>
					public const string Key04 = "ダクト[データ]";
					/// <summary>      ダクト[材料]\亜鉛鉄板矩形ダクト\ </summary>
					public const string Key05 = "ダクト[材料]\\亜鉛鉄板矩形ダクト\\";
				}
				#endregion	//	--------------	コマンド名	--------------	
				#region		//	--------------	部材の登録処理 (PartsRegistCommand.cs)	--------------	
				/// <summary>      部材の登録処理 (PartsRegistCommand.cs) </summary>
				public class PartsRegist
				{
					/// <summary>      記号[部材] </summary>
					public const string Key01 = "記号[部材]";
					/// <summary>      機器･器具[部材] </summary>
					public const string Key02 = "機器･器具[部材]";
					/// <summary>      単線記号[部材]       </summary>
					public const string Key03 = "単線記号[部材]";
					/// <summary>      電気記号[部材]       </summary>
					public const string Key04 = "電気記号[部材]";
					/// <summary>      設計記号[部材]       </summary>
					public const string Key05 = "設計記号[部材]";
					/// <summary>      電気単線記号[部材]   </summary>
					public const string Key06 = "電気単線記号[部材]";
					/// <summary>      材料 </summary>
					public const string Key07 = "材料";
					/// <summary>      配管[部材]           </summary>
					public const string Key08 = "配管[部材]";
					/// <summary>      ダクト[部材]         </summary>
					public const string Key09 = "ダクト[部材]";
					/// <summary>      電気[部材]           </summary>
					public const string Key10 = "電気[部材]";
					/// <summary>      ダクト[データ]       </summary>
					public const string Key11 = "ダクト[データ]";
					/// <summary>      ダクト[材料]         </summary>
					public const string Key12 = "ダクト[材料]";
				}
				#endregion	//	--------------	部材の登録処理 (PartsRegistCommand.cs)	--------------	
				#region		//	--------------	SpotPartsCommandArgにある部材フォルダ名	--------------	
				/// <summary>SpotPartsCommandArgにある部材フォルダ名</summary>
				public class SpotPartsCommandArg
				{
					/// <summary>      機器･器具[部材]  </summary>
					public const string Key01 = "機器･器具[部材]";
					/// <summary>      SpotPartsCommandArg::RemoveUserFileエラー </summary>
					public const string Key02 = "SpotPartsCommandArg::RemoveUserFileエラー";

					#region		//	--------------	IsMachineDlg	--------------	
					/// <summary>
					/// Key02 is a subfolder under piping parts, given as a full path.
					/// </summary>
					public class IsMachineDlg
					{
						/// <summary>      機器･器具[部材]  </summary>
						public const string Key01 = "機器･器具[部材]";
						/// <summary>      配管[部材]\集合管 </summary>
						public const string Key02 = "配管[部材]\\集合管";
					}
					#endregion	//	--------------	IsMachineDlg	--------------	
					#region		//	--------------	配管[部材]	--------------	
					/// <summary>
					/// Key01 is a path; Key02 to Key04 are catalog item names placed under it.
					/// </summary>
					public class IsPartsCellDlg
					{
						/// <summary>      配管[部材]\桝類  </summary>
						public const string Key01 = "配管[部材]\\桝類";
						/// <summary>      小口径塩ビ桝(アロン化成) </summary>
						public const string Key02 = "小口径塩ビ桝(アロン化成)";
						/// <summary>      雨水マス(アロン化成) </summary>
						public const string Key03 = "雨水マス(アロン化成)";
						/// <summary>      雨水浸透マス(アロン化成) </summary>
						public const string Key04 = "雨水浸透マス(アロン化成)";
					}
					#endregion	//	--------------	配管[部材]	--------------	
					#region		//	--------------	鋼材[部材]	--------------	
					/// <summary>
					/// Steel parts root folder.
					/// </summary>
					public class IsSteelDlg
					{
						/// <summary>
						/// Steel parts root folder.
						/// </summary>
						public const string Key01 = "鋼材[部材]";
					}
					#endregion	//	--------------	鋼材[部材]	--------------	
					#region		//	--------------	建築[部材]	--------------	
					/// <summary>
					/// Architecture parts root folder.
					/// </summary>
					public class IsArchitectureDlg
					{
						/// <summary>
						/// Architecture parts root folder.
						/// </summary>
						public const string Key01 = "建築[部材]";
					}
					#endregion	//	--------------	建築[部材]	--------------	
					#region		//	--------------	単線記号[部材]	--------------	
					/// <summary>
					/// The two single-line symbol roots, general and electrical.
					/// </summary>
					public class IsDesignSymbolDlg
					{
						/// <summary>      単線記号[部材]   </summary>
						public const string Key01 = "単線記号[部材]";
						/// <summary>      電気単線記号[部材] </summary>
						public const string Key02 = "電気単線記号[部材]";
					}
					#endregion	//	--------------	単線記号[部材]	--------------	
					#region		//	--------------	電気単線記号[部材]	--------------	
					/// <summary>
					/// Electrical single-line symbol root only.
					/// </summary>
					public class IsElectricDesignSymbol
					{
						/// <summary>      電気単線記号[部材] </summary>
						public const string Key01 = "電気単線記号[部材]";
					}
					#endregion	//	--------------	電気単線記号[部材]	--------------	
					#region		//	--------------	前回値取得するための処理	--------------	
					/// <summary>      前回値取得するための処理 </summary>
					public class PreviousValueCtrl
					{
						/// <summary>
						/// PreviousValueCtrl and PreviousValueItem hold the same eight folder names
						/// under the same key numbers. Renaming a folder means editing both lists.
						/// </summary>
						public const string Key01 = "配管[部材]";
						/// <summary>
						/// Duct parts folder.
						/// </summary>
						public const string Key02 = "ダクト[部材]";
						/// <summary>
						/// Equipment and fixtures parts folder. The '･' is the half-width middle
						/// valvavan U+FF65, not the full-width '・', so a typed match must use the same
						/// character.
						/// </summary>
						public const string Key03 = "機器･器具[部材]";
						/// <summary>
						/// Electrical parts folder.
						/// </summary>
						public const string Key04 = "電気[部材]";
						/// <summary>
						/// Architecture parts folder.
						/// </summary>
						public const string Key05 = "建築[部材]";
						/// <summary>
						/// General symbol parts folder.
						/// </summary>
						public const string Key06 = "汎用記号[部材]";
						/// <summary>
						/// Single-line symbol parts folder.
						/// </summary>
						public const string Key07 = "単線記号[部材]";
						/// <summary>
						/// Electrical single-line symbol parts folder. It also begins with "電気", so
						/// prefix checks against Key04's folder name can match this folder too.
						/// </summary>
						public const string Key08 = "電気単線記号[部材]";
					}
					#endregion	//	--------------	前回値取得するための処理	--------------	
					#region		//	--------------	前回値フォルダツリーのアイテム名取得に必要な処理	--------------	
					/// <summary>      前回値フォルダツリーのアイテム名取得に必要な処理 </summary>
					public class PreviousValueItem
					{
						/// <summary>
						/// Must stay equal to PreviousValueCtrl.Key01 to Key08, value for value,
						/// under the same key numbers.
						/// </summary>
						public const string Key01 = "配管[部材]";
						/// <summary>
						/// Duct parts folder.
						/// </summary>
						public const string Key02 = "ダクト[部材]";
						/// <summary>
						/// Uses the half-width '･' U+FF65, the same character as in
						/// PreviousValueCtrl.Key03.
						/// </summary>
						public const string Key03 = "機器･器具[部材]";
						/// <summary>
						/// Electrical parts folder.
						/// </summary>
						public const string Key04 = "電気[部材]";
						/// <summary>
						/// Architecture parts folder.
						/// </summary>
						public const string Key05 = "建築[部材]";
						/// <summary>
						/// General symbol parts folder.
						/// </summary>
						public const string Key06 = "汎用記号[部材]";
						/// <summary>
						/// Single-line symbol parts folder.
						/// </summary>
						public const string Key07 = "単線記号[部材]";
						/// <summary>
						/// Electrical single-line symbol parts folder.
						/// </summary>
						public const string Key08 = "電気単線記号[部材]";
					}
					#endregion	//	--------------	前回値フォルダツリーのアイテム名取得に必要な処理	--------------	
				}
				#endregion	//	--------------	SpotPartsCommandArgにある部材フォルダ名	--------------	
				#region		//	--------------	部材登録・編集・作成・変換を行う	--------------	
				/// <summary>      部材登録・編集・作成・変換を行う </summary>
				public class SpotPartsCreate
				{
					/// <summary>      機器･器具[部材]      </summary>
					public const string Key01 = "機器･器具[部材]";
					/// <summary>      単線記号[部材]       </summary>
					public const string Key02 = "単線記号[部材]";
					/// <summary>      電気単線記号[部材]   </summary>
					public const string Key03 = "電気単線記号[部材]";
					/// <summary>      配管[部材]           </summary>
					public const string Key04 = "配管[部材]";
					/// <summary>      ダクト[部材]         </summary>
					public const string Key05 = "ダクト[部材]";
					/// <summary>      電気[部材]           </summary>
					public const string Key06 = "電気[部材]";
					/// <summary>      建築[部材]           </summary>
					public const string Key07 = "建築[部材]";
					/// <summary>      汎用記号[部材]       </summary>
					public const string Key08 = "汎用記号[部材]";
					/// <summary>      鋼材[部材]           </summary>
					public const string Key09 = "鋼材[部材]";
					/// <summary>      部材             </summary>
					public const string Key10 = "部材";
					/// <summary>      建築             </summary>
					public const string Key11 = "建築";
					/// <summary>      記号             </summary>
					public const string Key12 = "記号";
					/// <summary>      電灯             </summary>
					public const string Key13 = "電灯";
					/// <summary>      形状タイプ       </summary>
					public const string Key14 = "形状タイプ";
					/// <summary>      動作タイプ       </summary>
					public const string Key15 = "動作タイプ";
					/// <summary>      名称             </summary>
					public const string Key16 = "名称";
					/// <summary>      放水範囲を埋められません。 </summary>
					public const string Key17 = "放水範囲を埋められません。";
					/// <summary>      型番             </summary>
					public const string Key18 = "型番";
					/// <summary>      サイズ           </summary>
					public const string Key19 = "サイズ";
					/// <summary>      未設定のダクト   </summary>
					public const string Key20 = "未設定のダクト";
					/// <summary>      材料名           </summary>
					public const string Key21 = "材料名";
					/// <summary>      未設定の配管     </summary>
					public const string Key22 = "未設定の配管";
					/// <summary>      電気             </summary>
					public const string Key23 = "電気";
					/// <summary>      揃え             </summary>
					public const string Key24 = "揃え";
					/// <summary>      揃え(断面)2      </summary>
					public const string Key25 = "揃え(断面)2";
					/// <summary>      揃え(断面)3      </summary>
					public const string Key26 = "揃え(断面)3";
					/// <summary>      中心             </summary>
					public const string Key27 = "中心";
					/// <summary>      天端             </summary>
					public const string Key28 = "天端";
					/// <summary>      下端             </summary>
					public const string Key29 = "下端";
					/// <summary>      Z2(ずれ)         </summary>
					public const string Key30 = "Z2(ずれ)";
					/// <summary>      Z3(ずれ)         </summary>
					public const string Key31 = "Z3(ずれ)";
					/// <summary>      タブ             </summary>
					public const string Key33 = "タブ";
					/// <summary>      リスト           </summary>
					public const string Key34 = "リスト";
					/// <summary>      フォルダ         </summary>
					public const string Key35 = "フォルダ";
					/// <summary>      汎用記号[部材]   </summary>
					public const string Key36 = "汎用記号[部材]";
					/// <summary>      冷媒管ラック     </summary>
					public const string Key37 = "冷媒管ラック";
					/// <summary>      配管化粧カバー   </summary>
					public const string Key38 = "配管化粧カバー";
				}
				#endregion	//	--------------	部材登録・編集・作成・変換を行う	--------------	
				#region		//	--------------	部材ツリーの登録を行う	--------------	
				/// <summary>
				/// Key11 to Key30 are the circled numbers ①–⑳, twenty slots in order. Key08 and
				/// Key09 are the opening and closing corner brackets that wrap a value in the
				/// search error message.
				/// </summary>
				public class SpotPartsCtrlTree
				{
					/// <summary>      画像ファイル     </summary>
					public const string Key01 = "画像ファイル";
					/// <summary>      名称             </summary>
					public const string Key02 = "名称";
					/// <summary>      型番             </summary>
					public const string Key03 = "型番";
					/// <summary>      大分類           </summary>
					public const string Key04 = "大分類";
					/// <summary>      中分類           </summary>
					public const string Key05 = "中分類";
					/// <summary>      小分類           </summary>
					public const string Key06 = "小分類";
					/// <summary>      部材コード       </summary>
					public const string Key07 = "部材コード";
					/// <summary>      部材検索でエラーが発生「 </summary>
					public const string Key08 = "部材検索でエラーが発生「";
					/// <summary>      」               </summary>
					public const string Key09 = "」";
					/// <summary>      部材配置の非表示 </summary>
					public const string Key10 = "部材配置の非表示";
					/// <summary>      ①               </summary>
					public const string Key11 = "①";
					/// <summary>      ②               </summary>
					public const string Key12 = "②";
					/// <summary>      ③               </summary>
					public const string Key13 = "③";
					/// <summary>      ④               </summary>
					public const string Key14 = "④";
					/// <summary>      ⑤               </summary>
					public const string Key15 = "⑤";
					/// <summary>      ⑥               </summary>
					public const string Key16 = "⑥";
					/// <summary>      ⑦               </summary>
					public const string Key17 = "⑦";
					/// <summary>      ⑧               </summary>
					public const string Key18 = "⑧";
					/// <summary>      ⑨               </summary>
					public const string Key19 = "⑨";
					/// <summary>      ⑩               </summary>
					public const string Key20 = "⑩";
					/// <summary>      ⑪               </summary>
					public const string Key21 = "⑪";
					/// <summary>      ⑫               </summary>
					public const string Key22 = "⑫";
					/// <summary>      ⑬               </summary>
					public const string Key23 = "⑬";
					/// <summary>      ⑭               </summary>
					public const string Key24 = "⑭";
					/// <summary>      ⑮               </summary>
					public const string Key25 = "⑮";
					/// <summary>      ⑯               </summary>
					public const string Key26 = "⑯";
					/// <summary>      ⑰               </summary>
					public const string Key27 = "⑰";
					/// <summary>      ⑱               </summary>
					public const string Key28 = "⑱";
					/// <summary>      ⑲               </summary>
					public const string Key29 = "⑲";
					/// <summary>      ⑳               </summary>
					public const string Key30 = "⑳";
					/// <summary>      機器番号         </summary>
					public const string Key31 = "機器番号";
					/// <summary>      枝番号           </summary>
					public const string Key32 = "枝番号";
					/// <summary>      種別             </summary>
					public const string Key33 = "種別";
				}
				#endregion	//	--------------	部材ツリーの登録を行う	--------------	
				#region		//	--------------	ユーザファイルを作成します	--------------	
				/// <summary>
				/// Key06 to Key25 hold the same ①–⑳ as SpotPartsCtrlTree.Key11 to Key30, shifted by
				/// five key numbers. Do not map between the two classes by key number.
				/// </summary>
				public class UserPartsCreateItem
				{
					/// <summary>      名称             </summary>
					public const string Key01 = "名称";
					/// <summary>      型番             </summary>
					public const string Key02 = "型番";
					/// <summary>      大分類           </summary>
					public const string Key03 = "大分類";
					/// <summary>      中分類           </summary>
					public const string Key04 = "中分類";
					/// <summary>      小分類           </summary>
					public const string Key05 = "小分類";
					/// <summary>      ①               </summary>
					public const string Key06 = "①";
					/// <summary>      ②               </summary>
					public const string Key07 = "②";
					/// <summary>      ③               </summary>
					public const string Key08 = "③";
					/// <summary>      ④               </summary>
					public const string Key09 = "④";
					/// <summary>      ⑤               </summary>
					public const string Key10 = "⑤";
					/// <summary>      ⑥               </summary>
					public const string Key11 = "⑥";
					/// <summary>      ⑦               </summary>
					public const string Key12 = "⑦";
					/// <summary>      ⑧               </summary>
					public const string Key13 = "⑧";
					/// <summary>      ⑨               </summary>
					public const string Key14 = "⑨";
					/// <summary>      ⑩               </summary>
					public const string Key15 = "⑩";
					/// <summary>      ⑪               </summary>
					public const string Key16 = "⑪";
					/// <summary>      ⑫               </summary>
					public const string Key17 = "⑫";
					/// <summary>      ⑬               </summary>
					public const string Key18 = "⑬";
					/// <summary>      ⑭               </summary>
					public const string Key19 = "⑭";
					/// <summary>      ⑮               </summary>
					public const string Key20 = "⑮";
					/// <summary>      ⑯               </summary>
					public const string Key21 = "⑯";
					/// <summary>      ⑰               </summary>
					public const string Key22 = "⑰";
					/// <summary>      ⑱               </summary>
					public const string Key23 = "⑱";
					/// <summary>      ⑲               </summary>
					public const string Key24 = "⑲";
					/// <summary>      ⑳               </summary>
					public const string Key25 = "⑳";
					/// <summary>      記号登録済み     </summary>
					public const string Key26 = "記号登録済み";
				}
				/// <summary>
				/// Same text as UserPartsCreateItem.Key26.
				/// </summary>
				public class UserPartsCreateSingle
				{
					/// <summary>      記号登録済み     </summary>
					public const string Key01 = "記号登録済み";
				}
				#endregion	//	--------------	ユーザファイルを作成します	--------------	
				#region		//	--------------	ユーザー部材ツリーから'.用語辞書'のインポート・エクスポートを行う	--------------	
				/// <summary>
				/// Key03 is the same manifold folder path as
				/// SpotPartsCommandArg.IsMachineDlg.Key02.
				/// </summary>
				public class UserPartsFileExport
				{
					/// <summary>      ユーザー部材     </summary>
					public const string Key01 = "ユーザー部材";
					/// <summary>      桝の差込み代     </summary>
					public const string Key02 = "桝の差込み代";
					/// <summary>      配管[部材]\集合管 </summary>
					public const string Key03 = "配管[部材]\\集合管";
					/// <summary>      桝径             </summary>
					public const string Key04 = "桝径";
					/// <summary>      メーカー提供部材 </summary>
					public const string Key05 = "メーカー提供部材";
				}
				#endregion	//	--------------	ユーザー部材ツリーから'.用語辞書'のインポート・エクスポートを行う	--------------	
				#region		//	--------------	ユーザー部材要素のインポート・エクスポートを行う処理	--------------	
				/// <summary>
				/// Begins with an underscore, so it cannot be mistaken for a plain "更新日時" name.
				/// Matching on it must keep the underscore.
				/// </summary>
				public class UserPartsFileImport
				{
					/// <summary>      _更新日時        </summary>
					public const string Key01 = "_更新日時";
				}
				#endregion	//	--------------	ユーザー部材要素のインポート・エクスポートを行う処理	--------------	
				#region		//	--------------	単線記号エディタ	--------------	
				/// <summary>
				/// Folder names for the single-line symbol editor; same values as
				/// IsDesignSymbolDlg.
				/// </summary>
				public class SpotPartsDesignSymbolEdit
				{
					/// <summary>      単線記号[部材]       </summary>
					public const string Key01 = "単線記号[部材]";
					/// <summary>      電気単線記号[部材]   </summary>
					public const string Key02 = "電気単線記号[部材]";
				}
				#endregion	//	--------------	単線記号エディタ	--------------	
				#region		//	--------------	部材に情報を付け加えるコマンドの為の処理	--------------	
				/// <summary>
				/// Root folder of equipment and fixtures parts.
				/// </summary>
				public class SpotPartsEdit
				{
					/// <summary>      機器･器具[部材]  </summary>
					public const string Key01 = "機器･器具[部材]";
				}
				#endregion	//	--------------	部材に情報を付け加えるコマンドの為の処理	--------------	
				#region		//	--------------	UserPartsCreate	--------------	
				/// <summary>
				/// Root folder of equipment and fixtures parts.
				/// </summary>
				public class UserPartsCreate
				{
					/// <summary>      機器･器具[部材]  </summary>
					public const string Key01 = "機器･器具[部材]";
				}
				#endregion	//	--------------	UserPartsCreate	--------------	
				#region		//	--------------	UserPartsFileConvert	--------------	
				/// <summary>
				/// Root folder of equipment and fixtures parts.
				/// </summary>
				public class UserPartsFileConvert
				{
					/// <summary>      機器･器具[部材]  </summary>
					public const string Key01 = "機器･器具[部材]";
				}
				#endregion	//	--------------	UserPartsFileConvert	--------------	
				#region		//	--------------	部材プロパティ設定	--------------	
				/// <summary>
				/// Property names set on design symbol parts. Key03 ends in the circled digit ①,
				/// which is part of the name.
				/// </summary>
				public class DesignSymbolProperty
				{
					/// <summary>      分岐タイプ       </summary>
					public const string Key01 = "分岐タイプ";
					/// <summary>      形状タイプ       </summary>
					public const string Key02 = "形状タイプ";
					/// <summary>      接合工法タイプ①     </summary>
					public const string Key03 = "接合工法タイプ①";
					/// <summary>      記号             </summary>
					public const string Key04 = "記号";
				}
				#endregion	//	--------------	部材プロパティ設定	--------------	
			}
			#region		//	--------------	IFCdirect	--------------	
			/// <summary>
			/// Texts for IFC import and export.
			/// </summary>
			public class IFCdirect
			{
				/// <summary>
				/// Key01 ends with an open parenthesis. The caller must add the closing ')' after
				/// the value it inserts.
				/// </summary>
				public class Export
				{
					/// <summary>      ※Formatsが不正( </summary>
					public const string Key01 = "※Formatsが不正(";
				}
				#region		//	--------------	IFCのEntity関連の処理で共通的に使われる文章	--------------	
				/// <summary>IFCのEntity関連の処理で共通的に使われる文章</summary>
				public class IfcEntity
				{
					/// <summary>
					/// A fixed error text for a trim-point failure; it has no placeholder.
					/// </summary>
					public const string Key01 = "IfcEntity::GetTrimPoint 取得エラー";
				}
				#endregion	//	--------------	IFCのEntity関連の処理で共通的に使われる文章	--------------	
			}
			#endregion	//	--------------	IFCdirect	--------------	
			#region		//	--------------	NarrowDown	--------------	
			/// <summary>
			/// Same two values as Property.Key02 and Key03, under different key numbers.
			/// </summary>
			public class NarrowDown
			{
				/// <summary>      現在の図面       </summary>
				public const string Key01 = "現在の図面";
				/// <summary>      外部参照図面     </summary>
				public const string Key02 = "外部参照図面";
			}
			#endregion	//	--------------	NarrowDown	--------------	
			#region		//	--------------	RebroLink	--------------	
			/// <summary>
			/// Folder names used for linking and Revit import mappings.
			/// </summary>
			public class RebroLink
			{
				/// <summary>
				/// The roots for equipment and fixtures, single-line symbols and electrical
				/// single-line symbols.
				/// </summary>
				public class MappingParts
				{
					/// <summary>      機器･器具[部材]      </summary>
					public const string Key01 = "機器･器具[部材]";
					/// <summary>      単線記号[部材]       </summary>
					public const string Key02 = "単線記号[部材]";
					/// <summary>      電気単線記号[部材]   </summary>
					public const string Key03 = "電気単線記号[部材]";
				}
				/// <summary>
				/// Key01 to Key05 match RevitImportSettingsFamily.Key01 to Key05. Keep the two
				/// classes in step.
				/// </summary>
				public class RevitImportSettings
				{
					/// <summary>      配管[部材]\弁類  </summary>
					public const string Key01 = "配管[部材]\\弁類";
					/// <summary>      配管[部材]\計器類 </summary>
					public const string Key02 = "配管[部材]\\計器類";
					/// <summary>      配管[部材]\給排水金具 </summary>
					public const string Key03 = "配管[部材]\\給排水金具";
					/// <summary>      ダクト[部材]\ダンパー </summary>
					public const string Key04 = "ダクト[部材]\\ダンパー";
					/// <summary>      ダクト[部材]\ボックス・チャンバー </summary>
					public const string Key05 = "ダクト[部材]\\ボックス・チャンバー";
				}
				/// <summary>
				/// Extends RevitImportSettings with Key06 to Key13. Key09 and Key10 differ by a
				/// single character (器具 and 機器), so the two must not be merged.
				/// </summary>
				public class RevitImportSettingsFamily
				{
					/// <summary>      配管[部材]\弁類  </summary>
					public const string Key01 = "配管[部材]\\弁類";
					/// <summary>      配管[部材]\計器類 </summary>
					public const string Key02 = "配管[部材]\\計器類";
					/// <summary>      配管[部材]\給排水金具 </summary>
					public const string Key03 = "配管[部材]\\給排水金具";
					/// <summary>      ダクト[部材]\ダンパー </summary>
					public const string Key04 = "ダクト[部材]\\ダンパー";
					/// <summary>      ダクト[部材]\ボックス・チャンバー </summary>
					public const string Key05 = "ダクト[部材]\\ボックス・チャンバー";
					/// <summary>      ダクト[部材]\制気口 </summary>
					public const string Key06 = "ダクト[部材]\\制気口";
					/// <summary>      機器･器具[部材]\搬送機器 </summary>
					public const string Key07 = "機器･器具[部材]\\搬送機器";
					/// <summary>      機器･器具[部材]\空調機器 </summary>
					public const string Key08 = "機器･器具[部材]\\空調機器";
					/// <summary>      機器･器具[部材]\衛生器具 </summary>
					public const string Key09 = "機器･器具[部材]\\衛生器具";
					/// <summary>      機器･器具[部材]\衛生機器 </summary>
					public const string Key10 = "機器･器具[部材]\\衛生機器";
					/// <summary>      機器･器具[部材]\消火器具 </summary>
					public const string Key11 = "機器･器具[部材]\\消火器具";
					/// <summary>      機器･器具[部材]\ガス器具 </summary>
					public const string Key12 = "機器･器具[部材]\\ガス器具";
					/// <summary>      機器･器具[部材]\電気設備 </summary>
					public const string Key13 = "機器･器具[部材]\\電気設備";
				}
			}
			#endregion	//	--------------	RebroLink	--------------	
			#region		//	--------------	Property	--------------	
			/// <summary>
			/// Key01 to Key03 overlap NarrowDown but start one key number later.
			/// </summary>
			public class Property
			{
				/// <summary>      すべて           </summary>
				public const string Key01 = "すべて";
				/// <summary>      現在の図面       </summary>
				public const string Key02 = "現在の図面";
				/// <summary>      外部参照図面     </summary>
				public const string Key03 = "外部参照図面";
				/// <summary>      カスタム         </summary>
				public const string Key04 = "カスタム";
			}
			#endregion	//	--------------	Property	--------------	
		}
		#region		//	--------------	Database	--------------	
		/// <summary>
		/// Database-related texts.
		/// </summary>
		public class Databases
		{
			/// <summary>
			/// Has no members; it only gives a place for future database keys.
			/// </summary>
			public class Database
			{
			}
			#region		//	--------------	部材フォルダを定義する。	--------------	
			/// <summary>
			/// Root parts folder for equipment and fixtures.
			/// </summary>
			public class PartsSheets
			{
				/// <summary>      機器･器具[部材]  </summary>
				public const string Key01 = "機器･器具[部材]";
			}
			#endregion	//	--------------	部材フォルダを定義する。	--------------	
		}
		#endregion	//	--------------	Database	--------------	
		#region		//	--------------	Entity	--------------	
		/// <summary>
		/// Entity-related texts.
		/// </summary>
		public class Entities
		{
			/// <summary>
			/// Has no members.
			/// </summary>
			public class Architecture
			{
			}
			/// <summary>
			/// Facility entity texts.
			/// </summary>
			public class Facility
			{
				/// <summary>
				/// Holds the same two paths as Commands.Facility.DropDownValveSelectEditor, but
				/// here the first member is Key01 in upper case. Edit both copies together if a
				/// folder is renamed.
				/// </summary>
				public class DropDownValveSelectEditor
				{
					/// <summary>      ダクト[部材]\換気用配管部材\ダクトE管継手\ボリュームダンパー </summary>
					public const string Key01 = "ダクト[部材]\\換気用配管部材\\ダクトE管継手\\ボリュームダンパー";
					/// <summary>      配管[部材]\弁類  </summary>
					public const string Key02 = "配管[部材]\\弁類";
				}
			}
			/// <summary>
			/// Texts for drawing entities; only the layer group labels are held here.
			/// </summary>
			public class Drawing
			{
				#region		//	--------------	グループ	--------------	
				/// <summary>      グループ未設定   </summary>
				public class Layer
				{
					/// <summary>
					/// Japanese text for a layer with no group. Key02 and Key03 are the same
					/// message in Chinese and English, so a check for the unassigned group must
					/// compare against all three.
					/// </summary>
					public const string Key01 = "グループ未設定";
					/// <summary>      组群未设置       </summary>
					public const string Key02 = "组群未设置";
					/// <summary>      A group is unestablished </summary>
					public const string Key03 = "A group is unestablished";
				}
				#endregion	//	--------------	グループ	--------------	
			}
		}
		#endregion	//	--------------	Entity	--------------	
		#region		//	--------------	Form	--------------	
		/// <summary>
		/// Form texts.
		/// </summary>
		public class Forms
		{
			/// <summary>
			/// Control texts.
			/// </summary>
			public class Controls
			{
				/// <summary>
				/// Tree folders: the materials root and the duct materials folder.
				/// </summary>
				public class SpotPartsTreeView
				{
					/// <summary>      材料             </summary>
					public const string Key01 = "材料";
					/// <summary>      ダクト[材料]     </summary>
					public const string Key02 = "ダクト[材料]";
				}
			}
		}
		#endregion	//	--------------	Form	--------------	
		#region		//	--------------	Tools	--------------	
		public class Tools
		{
			/// <summary>使っている文字列定義をクラス化で保存する「SpotParts」に関連する処理</summary>
			public class SpotPartsTree
			{
				#region		//	--------------	検索フォルダ	--------------	
				/// <summary>      汎用記号[部材]   </summary>
				public const string Key01 = "汎用記号[部材]";
				/// <summary>      単線記号[部材]       </summary>
				public const string Key02 = "単線記号[部材]";
				/// <summary>      電気単線記号[部材]   </summary>
				public const string Key03 = "電気単線記号[部材]";
				/// <summary>      電気[部材]           </summary>
				public const string Key04 = "電気[部材]";
				/// <summary>      機器･器具[部材]      </summary>
				public const string Key05 = "機器･器具[部材]";
				/// <summary>
				/// A single ideographic (full-width) space, U+3000, not an ASCII space. Trimming or
				/// splitting on ' ' will not match it.
				/// </summary>
				public const string Key06 = "\u3000";
				/// <summary>
				/// The full-width yen sign U+FFE5, not the ASCII backslash that separates the
				/// folder paths in this file. Code that splits on '\\' will not treat it as a
				/// separator.
				/// </summary>
				public const string Key07 = "￥";
				#endregion	//	--------------	検索フォルダ	--------------	
			}
			/// <summary>使っている文字列定義をクラス化で保存する「部材」に関連する処理</summary>
			public class SpotPartsTreeItems
			{
				#region		//	--------------	部材ツリーのフォルダ名	--------------	
				/// <summary>      材料             </summary>
				public const string Key01 = "材料";
				/// <summary>      配管[材料]       </summary>
				public const string Key02 = "配管[材料]";
				/// <summary>      ダクト[材料]     </summary>
				public const string Key03 = "ダクト[材料]";
				/// <summary>      電気[材料]       </summary>
				public const string Key04 = "電気[材料]";
				/// <summary>      配管[部材]       </summary>
				public const string Key05 = "配管[部材]";
				/// <summary>      ダクト[部材]     </summary>
				public const string Key06 = "ダクト[部材]";
				/// <summary>      機器･器具[部材]  </summary>
				public const string Key07 = "機器･器具[部材]";
				/// <summary>      ユーザー部材     </summary>
				public const string Key08 = "ユーザー部材";
				/// <summary>      電気[部材]       </summary>
				public const string Key09 = "電気[部材]";
				/// <summary>      建築[部材]       </summary>
				public const string Key10 = "建築[部材]";
				/// <summary>      汎用記号[部材]   </summary>
				public const string Key11 = "汎用記号[部材]";
				/// <summary>      鋼材[部材]       </summary>
				public const string Key12 = "鋼材[部材]";
				/// <summary>      単線記号[部材]       </summary>
				public const string Key13 = "単線記号[部材]";
				/// <summary>      電気単線記号[部材]   </summary>
				public const string Key14 = "電気単線記号[部材]";
				/// <summary>      配管[データ]     </summary>
				public const string Key15 = "配管[データ]";
				#endregion	//	--------------	部材ツリーのフォルダ名	--------------	
			}
		}
		#endregion	//	--------------	Tools	--------------	
		#region		//	--------------	Shading	--------------	
		/// <summary>
		/// Texts for the shading (CG) display.
		/// </summary>
		public class Shading
		{
			#region		//	--------------	Shadingメッセ―ジのキー	--------------	
			/// <summary>
			/// Key03 takes three format arguments in the pattern "{0}×{1} {2}". For example, 800,
			/// 600 and "px" give "800×600 px". The '×' is the multiplication sign U+00D7, not the
			/// letter x.
			/// </summary>
			public class ShadingForm
			{
				/// <summary>      CGのデバッグ     </summary>
				public const string Key01 = "CGのデバッグ";
				/// <summary>      CGのFIT 経過時間 =  </summary>
				public const string Key02 = "CGのFIT 経過時間 = ";
				/// <summary>      {0}×{1} {2}     </summary>
				public const string Key03 = "{0}×{1} {2}";
			}
			#endregion	//	--------------	Shadingメッセ―ジのキー	--------------	
		}
		#endregion	//	--------------	Shading	--------------	
		#region		//	--------------	Debug	--------------	
		/// <summary>
		/// Labels for debug options plus a few other debug texts. Some values repeat: Key33 and
		/// Key77, Key36 and Key79, Key30 and ShadingForm.Key01. Options are told apart by key, not
		/// by text. Most values are Japanese text that users may see, so changing one changes what
		/// is displayed.
		/// </summary>
		public class Debug
		{
			/// <summary>      PropertyPartsOrder </summary>
			public const string Key01 = "PropertyPartsOrder";
			/// <summary>      WriteOldDatabase </summary>
			public const string Key02 = "WriteOldDatabase";
			/// <summary>      ShowPaintArea    </summary>
			public const string Key03 = "ShowPaintArea";
			/// <summary>      BoundingBox      </summary>
			public const string Key04 = "BoundingBox";
			/// <summary>      [部材]タブの表示 </summary>
			public const string Key05 = "[部材]タブの表示";
			/// <summary>      [デバッグ]タブの表示 </summary>
			public const string Key06 = "[デバッグ]タブの表示";
			/// <summary>      ビルド番号をタイトルに表示 </summary>
			public const string Key07 = "ビルド番号をタイトルに表示";
			/// <summary>      並列処理しない   </summary>
			public const string Key08 = "並列処理しない";
			/// <summary>      描画データ作成時間 </summary>
			public const string Key09 = "描画データ作成時間";
			/// <summary>      描画データ作成時間（詳細） </summary>
			public const string Key10 = "描画データ作成時間（詳細）";
			/// <summary>      ＣＧのキャプチャ解像度を倍 </summary>
			public const string Key11 = "ＣＧのキャプチャ解像度を倍";
			/// <summary>      RedrawTime       </summary>
			public const string Key12 = "RedrawTime";
			/// <summary>      RenderTime       </summary>
			public const string Key13 = "RenderTime";
			/// <summary>      DXF/DWG/JWW保存時に背景をカットしない </summary>
			public const string Key14 = "DXF/DWG/JWW保存時に背景をカットしない";
			/// <summary>      ShortcutItemFullEdit </summary>
			public const string Key15 = "ShortcutItemFullEdit";
			/// <summary>      HelpTopic        </summary>
			public const string Key16 = "HelpTopic";
			/// <summary>      ツールチップ_情報拡張 </summary>
			public const string Key17 = "ツールチップ_情報拡張";
			/// <summary>      表示_拡張        </summary>
			public const string Key18 = "表示_拡張";
			/// <summary>      要素IDを図面に表示 </summary>
			public const string Key19 = "要素IDを図面に表示";
			/// <summary>      サーチポイント表示 </summary>
			public const string Key20 = "サーチポイント表示";
			/// <summary>      PartsAssembly    </summary>
			public const string Key21 = "PartsAssembly";
			/// <summary>      パネルのZOrder   </summary>
			public const string Key22 = "パネルのZOrder";
			/// <summary>      自動スリーブを入れる範囲 </summary>
			public const string Key23 = "自動スリーブを入れる範囲";
			/// <summary>      自動スリーブを外形で挿入 </summary>
			public const string Key24 = "自動スリーブを外形で挿入";
			/// <summary>      TextLinkBox      </summary>
			public const string Key25 = "TextLinkBox";
			/// <summary>      拾い集計のデータ </summary>
			public const string Key26 = "拾い集計のデータ";
			/// <summary>      継手検索表示     </summary>
			public const string Key27 = "継手検索表示";
			/// <summary>      ラバーOFF        </summary>
			public const string Key28 = "ラバーOFF";
			/// <summary>      結合コマンドのデバッグ </summary>
			public const string Key29 = "結合コマンドのデバッグ";
			/// <summary>      CGのデバッグ     </summary>
			public const string Key30 = "CGのデバッグ";
			/// <summary>      ElSubsetDisp     </summary>
			public const string Key31 = "ElSubsetDisp";
			/// <summary>      フレキのデバッグ </summary>
			public const string Key32 = "フレキのデバッグ";
			/// <summary>      範囲削除         </summary>
			public const string Key33 = "範囲削除";
			/// <summary>      芯々の表示       </summary>
			public const string Key34 = "芯々の表示";
			/// <summary>      Excel非表示      </summary>
			public const string Key35 = "Excel非表示";
			/// <summary>      フランジを赤表示 </summary>
			public const string Key36 = "フランジを赤表示";
			/// <summary>      計算             </summary>
			public const string Key37 = "計算";
			/// <summary>      コンバートで図面を修正しない </summary>
			public const string Key38 = "コンバートで図面を修正しない";
			/// <summary>      自動バックアップログ </summary>
			public const string Key39 = "自動バックアップログ";
			/// <summary>      Transaction      </summary>
			public const string Key40 = "Transaction";
			/// <summary>      異常データ検出   </summary>
			public const string Key41 = "異常データ検出";
			/// <summary>      接続口位置の非表示 </summary>
			public const string Key42 = "接続口位置の非表示";
			/// <summary>      DbMessage        </summary>
			public const string Key43 = "DbMessage";
			/// <summary>      禁則強制ON       </summary>
			public const string Key44 = "禁則強制ON";
			/// <summary>      SpotCreate作成作業 </summary>
			public const string Key45 = "SpotCreate作成作業";
			/// <summary>      GUIDRead         </summary>
			public const string Key46 = "GUIDRead";
			/// <summary>      すべての部材プロパティを表示 </summary>
			public const string Key47 = "すべての部材プロパティを表示";
			/// <summary>      BE-Bridge入出力でDXFを除外 </summary>
			public const string Key48 = "BE-Bridge入出力でDXFを除外";
			/// <summary>      BE-Bridge入力でDXFを残す </summary>
			public const string Key49 = "BE-Bridge入力でDXFを残す";
			/// <summary>      BE-Bridge出力で要素ＩＤ出力 </summary>
			public const string Key50 = "BE-Bridge出力で要素ＩＤ出力";
			/// <summary>      BE-Bridge入出力の件数を表示 </summary>
			public const string Key51 = "BE-Bridge入出力の件数を表示";
			/// <summary>      干渉検査の交線チェック </summary>
			public const string Key52 = "干渉検査の交線チェック";
			/// <summary>      経過時間         </summary>
			public const string Key53 = "経過時間";
			/// <summary>      Dwgデバッグ      </summary>
			public const string Key54 = "Dwgデバッグ";
			/// <summary>      Ifcデバッグ      </summary>
			public const string Key55 = "Ifcデバッグ";
			/// <summary>      Pdfデバッグ      </summary>
			public const string Key56 = "Pdfデバッグ";
			/// <summary>      開口テスト       </summary>
			public const string Key57 = "開口テスト";
			/// <summary>      アクティベーション </summary>
			public const string Key58 = "アクティベーション";
			/// <summary>      UsePartsSheets   </summary>
			public const string Key59 = "UsePartsSheets";
			/// <summary>      PartsImg         </summary>
			public const string Key60 = "PartsImg";
			/// <summary>      部材の3Dを重ねる </summary>
			public const string Key61 = "部材の3Dを重ねる";
			/// <summary>      DesignSymbolDebug </summary>
			public const string Key62 = "DesignSymbolDebug";
			/// <summary>      詳細な測定を行う </summary>
			public const string Key63 = "詳細な測定を行う";
			/// <summary>      インサート       </summary>
			public const string Key64 = "インサート";
			/// <summary>      タブ名が入力されていません。 </summary>
			public const string Key65 = "タブ名が入力されていません。";
			/// <summary>      桝用             </summary>
			public const string Key66 = "桝用";
			/// <summary>      条数記号の保存   </summary>
			public const string Key67 = "条数記号の保存";
			/// <summary>      ラバー色表示     </summary>
			public const string Key68 = "ラバー色表示";
			/// <summary>      GUIDを図面に表示 </summary>
			public const string Key69 = "GUIDを図面に表示";
			/// <summary>      フレキ変換Time   </summary>
			public const string Key70 = "フレキ変換Time";
			/// <summary>      機器の回転_前準備なし </summary>
			public const string Key71 = "機器の回転_前準備なし";
			/// <summary>      機器の回転_後補整なし </summary>
			public const string Key72 = "機器の回転_後補整なし";
			/// <summary>      電気配線_ラバー表示 </summary>
			public const string Key73 = "電気配線_ラバー表示";
			/// <summary>      勾配チェック     </summary>
			public const string Key74 = "勾配チェック";
			/// <summary>      単線リスト表示   </summary>
			public const string Key75 = "単線リスト表示";
			/// <summary>      機器の回転_向き補整なし </summary>
			public const string Key76 = "機器の回転_向き補整なし";
			/// <summary>      範囲削除         </summary>
			public const string Key77 = "範囲削除";
			/// <summary>      BE-Bridgeの確認表示 </summary>
			public const string Key78 = "BE-Bridgeの確認表示";
			/// <summary>      フランジを赤表示 </summary>
			public const string Key79 = "フランジを赤表示";
			/// <summary>      図面の言語確認をしない </summary>
			public const string Key80 = "図面の言語確認をしない";
			/// <summary>      内部バージョンをタイトルに表示 </summary>
			public const string Key81 = "内部バージョンをタイトルに表示";
			/// <summary>      山田             </summary>
			public const string KeyName01 = "山田";
			/// <summary>      佐藤             </summary>
			public const string KeyName02 = "佐藤";
		}
		#endregion	//	--------------	Debug	--------------	
		#region		//	--------------	ｺﾏﾝﾄﾞ実行ごと変わるメッセージ	--------------	
		/// <summary>
		/// Messages for debug and log output. FormatKey members carry {n} placeholders for
		/// string.Format; the others are fixed pieces that callers concatenate. Several FormatKey
		/// texts repeat each other, for example FormatKey08 and FormatKey10, and FormatKey07 and
		/// FormatKey11. Each key can still be changed on its own.
		/// </summary>
		public class DebugMsg
		{
			/// <summary>      外接点が3点以上取れました。 </summary>
			public const string Key01 = "外接点が3点以上取れました。";

			#region		//	--------------	'値を渡して使う文章'	--------------	
			/// <summary>      {0}強制終了タイマー開始  前回メッセージ＝{1} </summary>
			public const string FormatKey01 = "{0}強制終了タイマー開始  前回メッセージ＝{1}";
			/// <summary>      分経過 </summary>
			public const string FormatKey02 = "{0}分経過";
			/// <summary>      不正な系統管理要素が {0} 件できた為、削除しました。 </summary>
			public const string FormatKey03 = "不正な系統管理要素が {0} 件できた為、削除しました。";
			/// <summary>      静圧計算情報取得失敗(ID={0})({1}) </summary>
			public const string FormatKey04 = "静圧計算情報取得失敗(ID={0})({1})";
			/// <summary>      primitiveClass : {0} , 隠線処理 : {1} </summary>
			public const string FormatKey05 = "primitiveClass : {0} , 隠線処理 : {1}";
			/// <summary>      PartsEntity::ConvertGUID 変換エラー [{0}:{1}] </summary>
			public const string FormatKey06 = "PartsEntity::ConvertGUID 変換エラー [{0}:{1}]";
			/// <summary>      範囲が正常に求められないため、フィットできません。 EntityID = {0} </summary>
			public const string FormatKey07 = "範囲が正常に求められないため、フィットできません。 EntityID = {0}";
			/// <summary>      CubeVarious::CreateMeshSideFaceでエラー!{0} </summary>
			public const string FormatKey08 = "CubeVarious::CreateMeshSideFaceでエラー!{0}";
			/// <summary>      CylinderVarious::CreateMeshSideFaceでエラー!{0} </summary>
			public const string FormatKey09 = "CylinderVarious::CreateMeshSideFaceでエラー!{0}";
			/// <summary>      CubeVarious::CreateMeshSideFaceでエラー!{0} </summary>
			public const string FormatKey10 = "CubeVarious::CreateMeshSideFaceでエラー!{0}";
			/// <summary>      範囲が正常に求められないため、フィットできません。 EntityID = {0} </summary>
			public const string FormatKey11 = "範囲が正常に求められないため、フィットできません。 EntityID = {0}";
			/// <summary>      パラメトリック値が不正です。 {0} : {1} </summary>
			public const string FormatKey12 = "パラメトリック値が不正です。 {0} : {1}";
			/// <summary>      パラメトリック値が不正です。 LoopCount {0} </summary>
			public const string FormatKey13 = "パラメトリック値が不正です。 LoopCount {0}";
			/// <summary>      レイヤー情報が不正な要素({0} )を削除しました。 </summary>
			public const string FormatKey14 = "レイヤー情報が不正な要素({0} )を削除しました。";
			/// <summary>      系統管理（{0}）にFacilityEntityではない要素({1})が関連付けされていました。 </summary>
			public const string FormatKey15 = "系統管理（{0}）にFacilityEntityではない要素({1})が関連付けされていました。";
			/// <summary>      系統管理（{0}）と要素({1})のContainerIDが一致していません。 </summary>
			public const string FormatKey16 = "系統管理（{0}）と要素({1})のContainerIDが一致していません。";
			/// <summary>      不要な系統情報（{0}）を削除しました。 </summary>
			public const string FormatKey17 = "不要な系統情報（{0}）を削除しました。";
			/// <summary>      単線（{0}）に不正な要素が設定されていました。({1}) </summary>
			public const string FormatKey18 = "単線（{0}）に不正な要素が設定されていました。({1})";
			/// <summary>      不要な単線（{0}）を削除しました。 </summary>
			public const string FormatKey19 = "不要な単線（{0}）を削除しました。";
			/// <summary>      FacilityEntity({0})のContainerID({1})でコンテナを取得できませんでした。 </summary>
			public const string FormatKey20 = "FacilityEntity({0})のContainerID({1})でコンテナを取得できませんでした。";
			/// <summary>      FacilityEntity({0})のコンテナ({1})に対応するノードがありませんでした。 </summary>
			public const string FormatKey21 = "FacilityEntity({0})のコンテナ({1})に対応するノードがありませんでした。";
			/// <summary>      FacilityEntity({0} )の単線({1} )が取得できませんでした。 </summary>
			public const string FormatKey22 = "FacilityEntity({0} )の単線({1} )が取得できませんでした。";
			/// <summary>      FacilityEntity({0})の単線({1})に自分のIDが含まれていません。 {0} {1} </summary>
			public const string FormatKey23 = "FacilityEntity({0})の単線({1})に自分のIDが含まれていません。";
			/// <summary>      レイヤー情報が不正な要素({0})を削除しました。 {0} </summary>
			public const string FormatKey24 = "レイヤー情報が不正な要素({0})を削除しました。";
			/// <summary>      系統管理に設定された不正な要素を{0}件修正しました。 {0} </summary>
			public const string FormatKey25 = "系統管理に設定された不正な要素を{0}件修正しました。";
			/// <summary>      空の系統管理を{0}件削除しました。 {0} </summary>
			public const string FormatKey26 = "空の系統管理を{0}件削除しました。";
			/// <summary>      長さ0で系統管理が不正な配管を{0}件削除しました。 {0} </summary>
			public const string FormatKey27 = "長さ0で系統管理が不正な配管を{0}件削除しました。";
			/// <summary>      単線に設定された不正な要素を{0}件修正しました。 {0} </summary>
			public const string FormatKey28 = "単線に設定された不正な要素を{0}件修正しました。";
			/// <summary>      空の単線を{0}件削除しました。 {0} </summary>
			public const string FormatKey29 = "空の単線を{0}件削除しました。";
			/// <summary>      レイヤー情報が不正な要素を{0}件削除しました。 {0} </summary>
			public const string FormatKey30 = "レイヤー情報が不正な要素を{0}件削除しました。";
			/// <summary>      系統管理（{0}）にFacilityEntityではない要素({1})が関連付けされていました。 {0} {1} </summary>
			public const string FormatKey31 = "系統管理（{0}）にFacilityEntityではない要素({1})が関連付けされていました。";
			/// <summary>      系統管理（{0}）と要素({1})のContainerIDが一致していません。 {0} {1} </summary>
			public const string FormatKey32 = "系統管理（{0}）と要素({1})のContainerIDが一致していません。";
			/// <summary>      不要な系統情報（{0}）を削除しました。 {0} </summary>
			public const string FormatKey33 = "不要な系統情報（{0}）を削除しました。";
			/// <summary>      単線（{0}）に不正な要素が設定されていました。({1}) {0} {1} </summary>
			public const string FormatKey34 = "単線（{0}）に不正な要素が設定されていました。({1})";
			/// <summary>      単線（{0}）に設定された要素が、その単線のIDを持っていません。({1}) {0} {1} </summary>
			public const string FormatKey35 = "単線（{0}）に設定された要素が、その単線のIDを持っていません。({1})";
			/// <summary>      不要な単線（{0}）を削除しました。 {0} </summary>
			public const string FormatKey36 = "不要な単線（{0}）を削除しました。";
			/// <summary>      系統管理({0})が存在しない、長さ0の{1}({2})を削除しました。 {0} {1} {2} </summary>
			public const string FormatKey37 = "系統管理({0})が存在しない、長さ0の{1}({2})を削除しました。";
			/// <summary>      系統管理({0})に含まれず、長さ0の{1}({2})を削除しました。 {0} {1} {2} </summary>
			public const string FormatKey38 = "系統管理({0})に含まれず、長さ0の{1}({2})を削除しました。";
			/// <summary>      フレキ変換 : {0}ms({1}) {0} {1} </summary>
			public const string FormatKey39 = "フレキ変換 : {0}ms({1})";
			/// <summary>      \n\n&lt;検索&gt;\n「{0}」 </summary>
			public const string FormatKey40 = "\n\n<検索>\n「{0}」";
			/// <summary>      {0}が保存できませんでした。この型のデータには、まだ対応していません {0} </summary>
			public const string FormatKey41 = "{0}が保存できませんでした。この型のデータには、まだ対応していません";
			/// <summary>      異常データ検出::不正なOnLineIDsを持つ、SingleLine(ID ={0})が存在します {0} </summary>
			public const string FormatKey42 = "異常データ検出::不正なOnLineIDsを持つ、SingleLine(ID ={0})が存在します";
			/// <summary>      異常データ検出::自身のContainerIDからNodeが求められない、FacilityEntity(ID ={0})が存在します {0} </summary>
			public const string FormatKey43 = "異常データ検出::自身のContainerIDからNodeが求められない、FacilityEntity(ID ={0})が存在します";
			/// <summary>      異常データ検出::存在しないContainerIDを持つ、FacilityEntity(ID ={0})が存在します {0} </summary>
			public const string FormatKey44 = "異常データ検出::存在しないContainerIDを持つ、FacilityEntity(ID ={0})が存在します";
			/// <summary>      異常データ検出::複数のContainerからリンクされている、SingleLine(ID ={0})が存在します {0} </summary>
			public const string FormatKey45 = "異常データ検出::複数のContainerからリンクされている、SingleLine(ID ={0})が存在します";
			/// <summary>      \t・{0}から検索します </summary>
			public const string FormatKey46 = "\t・{0}から検索します";

			/// <summary>      BitmapSize {0}×{1} </summary>
			public const string FormatKey47 = "BitmapSize {0}×{1}";
			/// <summary>      {0}に置き換え後､正しく周辺のルートが接続できませんでした。 </summary>
			public const string FormatKey48 = "{0}に置き換え後､正しく周辺のルートが接続できませんでした。";
			#endregion	//	--------------	'値を渡して使う文章'	--------------	

			#region		//	--------------	経過時間 = 	--------------	
			/// <summary>      GetCircleDuctSizeでループの上限に到達。 </summary>
			public const string Key02 = "GetCircleDuctSizeでループの上限に到達。";
			/// <summary>      GetPipeSizeでループの上限に到達。 </summary>
			public const string Key03 = "GetPipeSizeでループの上限に到達。";
			/// <summary>      GetAirVolumeBySizeでループの上限に到達。 </summary>
			public const string Key04 = "GetAirVolumeBySizeでループの上限に到達。";
			/// <summary>      GetAirVolumeByVelocityでループの上限に到達。 </summary>
			public const string Key05 = "GetAirVolumeByVelocityでループの上限に到達。";
			/// <summary>      GetFlowVolumeBySizeでループの上限に到達。 </summary>
			public const string Key06 = "GetFlowVolumeBySizeでループの上限に到達。";
			/// <summary>      GetFlowVolumeByVelocityでループの上限に到達。 </summary>
			public const string Key07 = "GetFlowVolumeByVelocityでループの上限に到達。";
			/// <summary>      自動バックアップ保存をキャンセル (EnabledAutoBackup) </summary>
			public const string Key08 = "自動バックアップ保存をキャンセル (EnabledAutoBackup)";
			/// <summary>      自動バックアップ保存をキャンセル (ContainsModal) </summary>
			public const string Key09 = "自動バックアップ保存をキャンセル (ContainsModal)";
			/// <summary>      自動バックアップ保存をキャンセル (ProgressBar) </summary>
			public const string Key10 = "自動バックアップ保存をキャンセル (ProgressBar)";
			/// <summary>      自動バックアップ保存をキャンセル (WorkingAction) </summary>
			public const string Key11 = "自動バックアップ保存をキャンセル (WorkingAction)";
			/// <summary>      自動バックアップ保存をしました。 </summary>
			public const string Key12 = "自動バックアップ保存をしました。";
			/// <summary>      系統管理に設定された不正な要素を修正しました。 </summary>
			public const string Key13 = "系統管理に設定された不正な要素を修正しました。";
			/// <summary>      単線に設定された不正な要素を修正しました。 </summary>
			public const string Key14 = "単線に設定された不正な要素を修正しました。";
			/// <summary>      隠線データの取得 </summary>
			public const string Key15 = "隠線データの取得";
			/// <summary>      経過時間 =  </summary>
			public const string Key16 = "経過時間 = ";
			/// <summary>      × </summary>
			public const string Key17 = "×";
			/// <summary>      \u3000\u3000\u3000ＯＲ </summary>
			public const string Key18 = "\u3000\u3000\u3000ＯＲ";
			/// <summary>       ｛   </summary>
			public const string Key19 = " ｛  ";
			/// <summary>      クリップが更新されました。 </summary>
			public const string Key20 = "クリップが更新されました。";
			/// <summary>      MultiReproduce selPoint = </summary>
			public const string Key21 = "MultiReproduce\u3000selPoint =\u3000";
			/// <summary>      MultiReproduce basePointEntity = </summary>
			public const string Key22 = "MultiReproduce\u3000basePointEntity =\u3000";
			/// <summary>      MultiReproduce pasteVector = </summary>
			public const string Key23 = "MultiReproduce\u3000pasteVector =\u3000";
			/// <summary>      MultiReproduce rotateBase = </summary>
			public const string Key24 = "MultiReproduce\u3000rotateBase =\u3000";
			/// <summary>      ○ </summary>
			public const string Key25 = "○";
			/// <summary>      選択= </summary>
			public const string Key26 = "選択=";
			/// <summary>      VAV・CAVのチェインアイテム設定がおかしい  </summary>
			public const string Key27 = "VAV・CAVのチェインアイテム設定がおかしい";
			/// <summary>      キャンバスのチェインアイテム設定がおかしい  </summary>
			public const string Key28 = "キャンバスのチェインアイテム設定がおかしい";
			/// <summary>異常な図面要素の検出</summary>
			public const string Key29 = "ノードの存在しないコンテナが読み込まれました。";
			/// <summary>異常な図面要素の検出</summary>
			public const string Key30 = "ノードの存在しないコンテナが保存されました。";
			/// <summary>      ポリ管ヘッダー </summary>
			public const string Key31 = "ポリ管ヘッダー\u3000";
			/// <summary>      反転フラグを設定ID =  </summary>
			public const string Key32 = "反転フラグを設定ID = ";
			/// <summary>      ?部材に変更ID =  </summary>
			public const string Key33 = "?部材に変更ID = ";
			/// <summary>      ダンパーのチェインアイテム設定がおかしい </summary>
			public const string Key34 = "ダンパーのチェインアイテム設定がおかしい";
			/// <summary>      梁巻きのチェインアイテム設定がおかしい </summary>
			public const string Key35 = "梁巻きのチェインアイテム設定がおかしい";
			/// <summary>      エルボのチェインアイテム設定がおかしい </summary>
			public const string Key36 = "エルボのチェインアイテム設定がおかしい";
			/// <summary>      ホッパーのチェインアイテム設定がおかしい </summary>
			public const string Key37 = "ホッパーのチェインアイテム設定がおかしい";
			/// <summary>      ドン付けのチェインアイテム設定がおかしい </summary>
			public const string Key38 = "ドン付けのチェインアイテム設定がおかしい";
			/// <summary>      割り込みのチェインアイテム設定がおかしい </summary>
			public const string Key39 = "割り込みのチェインアイテム設定がおかしい";
			/// <summary>      Ｔ字分岐のチェインアイテム設定がおかしい </summary>
			public const string Key40 = "Ｔ字分岐のチェインアイテム設定がおかしい";
			/// <summary>      二方分岐(直立て)のチェインアイテム設定がおかしい </summary>
			public const string Key41 = "二方分岐(直立て)のチェインアイテム設定がおかしい";
			/// <summary>      S管のチェインアイテム設定がおかしい </summary>
			public const string Key42 = "S管のチェインアイテム設定がおかしい";
			/// <summary>      タイコのチェインアイテム設定がおかしい </summary>
			public const string Key43 = "タイコのチェインアイテム設定がおかしい";
			/// <summary>      二方分岐のチェインアイテム設定がおかしい </summary>
			public const string Key44 = "二方分岐のチェインアイテム設定がおかしい";
			/// <summary>      二方分岐(エルボ片立て)のチェインアイテム設定がおかしい </summary>
			public const string Key45 = "二方分岐(エルボ片立て)のチェインアイテム設定がおかしい";
			/// <summary>      二方分岐(Ｔ字)のチェインアイテム設定がおかしい </summary>
			public const string Key46 = "二方分岐(Ｔ字)のチェインアイテム設定がおかしい";
			/// <summary>      二方分岐(フタマタ)のチェインアイテム設定がおかしい </summary>
			public const string Key47 = "二方分岐(フタマタ)のチェインアイテム設定がおかしい";
			/// <summary>      三方分岐のチェインアイテム設定がおかしい </summary>
			public const string Key48 = "三方分岐のチェインアイテム設定がおかしい";
			/// <summary>      フランジ止めのチェインアイテム設定がおかしい </summary>
			public const string Key49 = "フランジ止めのチェインアイテム設定がおかしい";
			/// <summary>      金網のチェインアイテム設定がおかしい </summary>
			public const string Key50 = "金網のチェインアイテム設定がおかしい";
			/// <summary>      三方分岐(立上り)のチェインアイテム設定がおかしい </summary>
			public const string Key51 = "三方分岐(立上り)のチェインアイテム設定がおかしい";
			/// <summary>      角丸ホッパーのチェインアイテム設定がおかしい </summary>
			public const string Key52 = "角丸ホッパーのチェインアイテム設定がおかしい";
			/// <summary>      エルボのチェインアイテム設定がおかしい </summary>
			public const string Key53 = "エルボのチェインアイテム設定がおかしい";
			/// <summary>      チーズのチェインアイテム設定がおかしい </summary>
			public const string Key54 = "チーズのチェインアイテム設定がおかしい";
			/// <summary>      レデューサのチェインアイテム設定がおかしい </summary>
			public const string Key55 = "レデューサのチェインアイテム設定がおかしい";
			/// <summary>      ElPipeBendのチェインアイテム設定がおかしい </summary>
			public const string Key56 = "ElPipeBendのチェインアイテム設定がおかしい";
			/// <summary>      ElRackBendのチェインアイテム設定がおかしい </summary>
			public const string Key57 = "ElRackBendのチェインアイテム設定がおかしい";
			/// <summary>      ElRackBranchのチェインアイテム設定がおかしい </summary>
			public const string Key58 = "ElRackBranchのチェインアイテム設定がおかしい";
			/// <summary>      ElRackSpBranchのチェインアイテム設定がおかしい </summary>
			public const string Key59 = "ElRackSpBranchのチェインアイテム設定がおかしい";
			/// <summary>      ElRackSplitterのチェインアイテム設定がおかしい </summary>
			public const string Key60 = "ElRackSplitterのチェインアイテム設定がおかしい";
			/// <summary>      ElRackStraightのチェインアイテム設定がおかしい </summary>
			public const string Key61 = "ElRackStraightのチェインアイテム設定がおかしい";
			/// <summary>      FreeJointのチェインアイテム設定がおかしい </summary>
			public const string Key62 = "FreeJointのチェインアイテム設定がおかしい";
			/// <summary>      ガスケットのチェインアイテム設定がおかしい </summary>
			public const string Key63 = "ガスケットのチェインアイテム設定がおかしい";
			/// <summary>      パッキンのチェインアイテム設定がおかしい </summary>
			public const string Key64 = "パッキンのチェインアイテム設定がおかしい";
			/// <summary>      \t\t×接合工法タイプ 不一致: </summary>
			public const string Key65 = "\t\t×接合工法タイプ 不一致:";
			/// <summary>      継手の接続口( </summary>
			public const string Key66 = "継手の接続口(";
			/// <summary>      \"\t 管材=\" </summary>
			public const string Key67 = "\"\t 管材=\"";
			/// <summary>      \t\t×接合凹凸タイプ 不一致: </summary>
			public const string Key68 = "\t\t×接合凹凸タイプ 不一致:";
			/// <summary>      \t\t×接合材料タイプ 不一致: </summary>
			public const string Key69 = "\t\t×接合材料タイプ 不一致:";
			/// <summary>      ・ </summary>
			public const string Key70 = "・";
			/// <summary>      \t接続口 </summary>
			public const string Key71 = "\t接続口";
			/// <summary>      \t\t○完全に一致した継手を取得(工法部分一致): </summary>
			public const string Key72 = "\t\t○完全に一致した継手を取得(工法部分一致):";
			/// <summary>      \t\t△サイズアップした継手を取得(工法部分一致): </summary>
			public const string Key73 = "\t\t△サイズアップした継手を取得(工法部分一致):";
			/// <summary>      \t\t×継手を取得できなかった </summary>
			public const string Key74 = "\t\t×継手を取得できなかった";
			/// <summary>      \t\t×主管位置が一致しない(工法部分一致) </summary>
			public const string Key75 = "\t\t×主管位置が一致しない(工法部分一致)";
			/// <summary>      \t\t○完全に一致した継手を取得: </summary>
			public const string Key76 = "\t\t○完全に一致した継手を取得:";
			/// <summary>      \t\t△サイズアップした継手を取得: </summary>
			public const string Key77 = "\t\t△サイズアップした継手を取得:";
			/// <summary>      \t\t×主管位置が一致しない </summary>
			public const string Key78 = "\t\t×主管位置が一致しない";
			/// <summary>      \t条件を緩和 </summary>
			public const string Key79 = "\t条件を緩和";
			/// <summary>      \t口の材料や凹凸タイプを反転して検索 </summary>
			public const string Key80 = "\t口の材料や凹凸タイプを反転して検索";
			/// <summary>      冷媒の全サイズ取得に失敗しました。（ PartsSubSet.cpp:PartsSubSetPipe::GetSizeAllRefrigerantPipe() ） </summary>
			public const string Key81 = "冷媒の全サイズ取得に失敗しました。（ PartsSubSet.cpp:PartsSubSetPipe::GetSizeAllRefrigerantPipe() ）";
			/// <summary>      冷媒の全サイズ取得に失敗しました。（ PartsSubSet.cpp:PartsSubSetPipe::GetSizeAllRefrigerantPipe() ） </summary>
			public const string Key82 = "冷媒の全サイズ取得に失敗しました。（ PartsSubSet.cpp:PartsSubSetPipe::GetSizeAllRefrigerantPipe() ）";
			/// <summary>      \u3000 </summary>
			public const string Key83 = "\u3000";
			/// <summary>      継手の検索を開始します(材料= </summary>
			public const string Key84 = "継手の検索を開始します(材料=";
			/// <summary>      、形状= </summary>
			public const string Key85 = "、形状=";
			/// <summary>      \t接続口[ </summary>
			public const string Key86 = "\t接続口[";
			/// <summary>      検索結果= </summary>
			public const string Key87 = "検索結果=";
			/// <summary>        反転 =  </summary>
			public const string Key88 = "  反転 = ";
			/// <summary>       :  </summary>
			public const string Key89 = " : ";
			/// <summary>      管材のない材料サブセットが読み込まれました </summary>
			public const string Key90 = "管材のない材料サブセットが読み込まれました";
			/// <summary>      継手のない材料サブセットが読み込まれました </summary>
			public const string Key91 = "継手のない材料サブセットが読み込まれました";
			/// <summary>      継手の検索を開始します </summary>
			public const string Key92 = "継手の検索を開始します";
			/// <summary>      短管のチェインアイテム設定がおかしい </summary>
			public const string Key93 = "短管のチェインアイテム設定がおかしい";
			/// <summary>      消音エルボのチェインアイテム設定がおかしい </summary>
			public const string Key94 = "消音エルボのチェインアイテム設定がおかしい";
			/// <summary>      t1.6のチェインアイテム設定がおかしい </summary>
			public const string Key95 = "t1.6のチェインアイテム設定がおかしい";
			/// <summary>      □開口(床)\t </summary>
			public const string Key96 = "□開口(床)\t";
			/// <summary>      点 </summary>
			public const string Key97 = "点";
			/// <summary>       開始) ① </summary>
			public const string Key98 = " 開始) ①";
			/// <summary>       ② </summary>
			public const string Key99 = " ②";
			/// <summary>       ③ </summary>
			public const string Key100 = " ③";
			/// <summary>       近い) ① </summary>
			public const string Key101 = " 近い) ①";
			/// <summary>       周り) ① </summary>
			public const string Key102 = " 周り) ①";
			/// <summary>      \n↓繋がり  </summary>
			public const string Key103 = "\n↓繋がり ";
			/// <summary>      ① </summary>
			public const string Key104 = "①";
			/// <summary>       ○ </summary>
			public const string Key105 = " ○";
			/// <summary>         × </summary>
			public const string Key106 = "   ×";
			/// <summary>      ② </summary>
			public const string Key107 = "②";
			/// <summary>      ↑繋がり\n </summary>
			public const string Key108 = "↑繋がり\n";
			/// <summary>      経過時間\t\t </summary>
			public const string Key109 = "経過時間\t\t";
			/// <summary>      □建築部材\t </summary>
			public const string Key110 = "□建築部材\t";
			/// <summary>      柱\t </summary>
			public const string Key111 = "\u3000柱\t";
			/// <summary>      梁\t </summary>
			public const string Key112 = "\u3000梁\t";
			/// <summary>      壁\t </summary>
			public const string Key113 = "\u3000壁\t";
			/// <summary>      床\t </summary>
			public const string Key114 = "\u3000床\t";
			/// <summary>      天井\t </summary>
			public const string Key115 = "\u3000天井\t";
			/// <summary>      屋根\t </summary>
			public const string Key116 = "\u3000屋根\t";
			/// <summary>      フーチング\t </summary>
			public const string Key117 = "\u3000フーチング\t";
			/// <summary>      通り芯\t </summary>
			public const string Key118 = "\u3000通り芯\t";
			/// <summary>      スリーブ\t </summary>
			public const string Key119 = "\u3000スリーブ\t";
			/// <summary>      開口\t </summary>
			public const string Key120 = "\u3000開口\t";
			/// <summary>      開口(立方体)\t </summary>
			public const string Key121 = "\u3000開口(立方体)\t";
			/// <summary>      予期せぬエラー </summary>
			public const string Key122 = "予期せぬエラー";
			/// <summary>      経過時間 IFC解析\t\t </summary>
			public const string Key123 = "経過時間 IFC解析\t\t";
			/// <summary>      ユーザー部材化 [ </summary>
			public const string Key124 = "ユーザー部材化 [";
			/// <summary>      種類 /  </summary>
			public const string Key125 = " 種類 / ";
			/// <summary>      点 ] </summary>
			public const string Key126 = " 点 ]";
			/// <summary>      経過時間 IFC読み込み</summary>
			public const string Key127 = "経過時間 IFC読み込み\t\t";
			/// <summary>      経過時間 IFC解析 </summary>
			public const string Key128 = "経過時間 IFC解析\t\t";
			/// <summary>      ↓ </summary>
			public const string Key129 = "↓";
			/// <summary>      交線処理 </summary>
			public const string Key130 = "交線処理";
			/// <summary>      消音器のチェインアイテム設定がおかしい </summary>
			public const string Key131 = "消音器のチェインアイテム設定がおかしい";
			#endregion	//	--------------	経過時間 = 	--------------	
		}
		#endregion	//	--------------	ｺﾏﾝﾄﾞ実行ごと変わるメッセージ	--------------	
	}
}
