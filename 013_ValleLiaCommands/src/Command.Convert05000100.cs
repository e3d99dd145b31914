/*
 * Converts drawings saved in older formats to the current data model. Each step either scans a
 * DbEntities set passed in or looks entities up by type with FindEntities. It then edits the
 * matching entities in place, creates replacements with CreateEntity, or deletes the old ones. The
 * steps cover electric pipe parts and materials, blink-partition texts, outlet and switch type
 * names, wiring materials, old size placeholders, stem codes, pipe kinds and layers that were
 * removed, and valve lengths. The methods share no fields: all state lives in the document's
 * entities, in the document settings and in data files under the default local data folder.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands
{
	/// <summary>
	/// 図面コマンドのスーパークラスです。
	/// </summary>
	public abstract partial class Command
	{
		#region メソッド
		/// <summary>
		/// 電気の材料欄に変更が発生したパーツ名の差し替え処理を行います。
		/// </summary>
		private void ConvertElectricMaterials05010000()
		{
			// Containers are fetched once, outside the loop, so that every parts subset is checked
			// against the whole container set.
			DbEntities entities = this.FindEntities(typeof(PartsSubSet));
			DbEntities containers = this.FindEntities(typeof(Container));
			foreach (DbEntity entity in entities) {

				PartsSubSet parts = entity as PartsSubSet;
				if (parts == null) {
					continue;
				}
				// Only subsets with at least one pipe and at least one joint are candidates; a
				// null or empty list leaves the subset untouched.
				if (parts.Pipes != null && parts.Pipes.Count > 0 && parts.Joints != null && parts.Joints.Count > 0) {
					PartsID pid = new PartsID(parts.GetPipeFolderFullID());
					// A null result means this pipe folder has no replacement, so the subset is
					// left as it is.
					PartsID newPartsID = pid.GetElPipeNonUseToNewPartsID();
					if (newPartsID == null) {
						continue;
					}
					// The replacement ID is resolved again in the same language as the original,
					// so the language does not change.
					newPartsID = newPartsID.GetPartsIDByLanguage(pid.GetPartsLanguage());

					foreach (DbEntity de in containers) {
						Container cont = de as Container;
						if (cont == null) {
							continue;
						}
						// The first container that claims this subset stops the search. The subset
						// is then renamed rather than re-pointed: a name "X" becomes "X(2)".
						// Clearing newPartsID makes the check below skip the path change.
						if (cont.IsElPipeContainer(parts.ID)) {
							newPartsID = null;
							string replaceStr = "(2)";
							parts.Name = parts.Name + replaceStr;
							break;
						}
					}
					if (newPartsID == null) {
						continue;
					}

					// Only the first pipe gets the new assembly path. Its joining method is reset
					// only after the path has changed.
					parts.Pipes[0].AssemblyPath = newPartsID.FolderFullID;
					parts.Pipes[0].SetDefaultJoiningMethod();
				}
			}
			// entID and layID are passed by ref to every call below and may be overwritten each
			// time; their final values are not read in this method.
			uint entID = 0;
			uint layID = 0;
			this.GetElectricMaterial("ElThick2", ref entID, ref layID, true, false);
			this.GetElectricMaterial("ElPipe1", ref entID, ref layID, true, false);
			this.GetElectricMaterial("ElPipe2", ref entID, ref layID, true, false);
			this.GetElectricMaterial("ElPipe3", ref entID, ref layID, true, false);
			this.GetElectricMaterial("ElPipe4", ref entID, ref layID, true, false);
			this.GetElectricMaterial("ElPipe5", ref entID, ref layID, true, false);
			this.GetElectricMaterial("ElPipe6", ref entID, ref layID, true, false);
			this.GetElectricMaterial("ElPipe7", ref entID, ref layID, true, false);
			this.GetElectricMaterial("ElPipe8", ref entID, ref layID, true, false);
			this.GetElectricMaterial("ElPipe9", ref entID, ref layID, true, false);
			this.GetElectricMaterial("ElPipe10", ref entID, ref layID, true, false);
			this.GetElectricMaterial("ElPipe11", ref entID, ref layID, true, false);
			this.GetElectricMaterial("ElPipe12", ref entID, ref layID, true, false);
			this.GetElectricMaterial("ElPipe13", ref entID, ref layID, true, false);
			this.GetElectricMaterial("ElPipe14", ref entID, ref layID, true, false);
		}
		/// <summary>
		/// 視点回りをリセットする
		/// </summary>
		/// <param name="entities"></param>
		private void ConvertResetCGPointOfViewon05010000(DbEntities entities)
		{
			// A null set makes the method do nothing.
			if (entities != null) {
				foreach (DbEntity entity in entities) {
					Zone zone = entity as Zone;
					// Only zones flagged as rooms have their view point reset; other entities are
					// ignored.
					if (zone != null && zone.IsRoom == true) {
						zone.ResetCGPointOfView();
					}
				}


				// GC.KeepAlive keeps this command object reachable up to this point.
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 部品の器具記号に器具記号下付き文字列をコンバージョンする
		/// </summary>
		/// <param name="entities"></param>
		private void ConvertSymbolSubScript05010000(DbEntities entities)
		{
			// There is no null check here, so callers must pass a non-null set.
			foreach (DbEntity entity in entities) {
				FacilityEntity eBase = entity as FacilityEntity;
				if (eBase == null) {
					continue;
				}
				// Entities that do not allow a subscript are skipped; the conversion itself is
				// left to the entity.
				if (eBase.EnableSubscript() == false) {
					continue;
				}
				eBase.ConvertSymbolSubScript05010000();
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 電気の器具を他の属性のパーツに含まれるコンテナ内の点を問い合わせた状態に変換する
		/// </summary>
		/// <param name="entities"></param>
		private void ConvertElectricQuestionDispParts05010000(DbEntities entities)
		{
			if (entities != null) {
				// The entities are grouped by container ID. A key that does not resolve to a
				// Container in this document is skipped.
				Dictionary<uint, DbEntities> idmap = Container.GetContainerEntities(entities);
				foreach (uint key in idmap.Keys) {
					Container c = this.FindEntity(key) as Container;
					if (c != null) {
						c.ElectricQuestionToPointDispContainer(idmap[key]);
					}
				}

				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// BlinkPartitionTextに変換する。
		/// </summary>
		/// <param name="entities">図面情報に含まれる全エンティティを格納したエンティティ集合。</param>
		private void ConvertBlinkPartitionText05000100(DbEntities entities)
		{
			// Each route information text flagged as a blink partition is replaced: a new
			// BlinkPartitionText copies its style, pen, orientation, lead lines and offset, and
			// then the source is deleted. Other texts are left unchanged.
			foreach (DbEntity entity in entities) {
				RouteInfomationText target = entity as RouteInfomationText;
				if (target != null && target.IsBlinkPartitionText()) {
					BlinkPartitionText newEntity = (BlinkPartitionText)this.CreateEntity(typeof(BlinkPartitionText));
					// LayoutID is set to 0 rather than copied from the source.
					newEntity.LayoutID = 0;
					newEntity.ViewportName = target.ViewportName;

					newEntity.StandardScale = target.StandardScale;
					newEntity.FontName = target.FontName;
					newEntity.Bold = target.Bold;
					newEntity.Italic = target.Italic;
					newEntity.Size = target.Size;
					newEntity.FontRatio = target.FontRatio;
					newEntity.CharVacancy = target.CharVacancy;
					newEntity.LineVacancy = target.LineVacancy;
					newEntity.HorizontalMargin = target.HorizontalMargin;
					newEntity.VerticalMargin = target.VerticalMargin;
					newEntity.AutoResizeOfOffset = target.AutoResizeOfOffset;
					newEntity.Background = target.Background;
					newEntity.TextType = target.TextType;
					newEntity.OriginFormat = target.OriginFormat;

					newEntity.LayerID = target.LayerID;
					newEntity.PenColor = target.PenColor;
					newEntity.PenWidth = target.PenWidth;
					newEntity.PenPattern = target.PenPattern;
					newEntity.Tentative = target.Tentative;

					Point normalPoint = target.Normal;
					newEntity.Normal = normalPoint;

					Point vectorPoint = target.Vector;
					newEntity.Vector = vectorPoint;

					// ExternalLeadLineEntIDs is indexed in parallel with LeadLineEntIDs, so it
					// must be at least as long. Entries with a non-zero external ID are dropped.
					// Internal IDs that do not resolve to a FacilityEntity are dropped too.
					for (int i = 0; i < target.LeadLineEntIDs.Count; i++) {
						if (target.ExternalLeadLineEntIDs[i] != 0) {
							continue;
						}
						FacilityEntity ent = this.FindEntity(target.LeadLineEntIDs[i]) as FacilityEntity;
						if (ent != null) {
							Point basePoint = ent.BasePoint;
							// Each lead line is added again using the entity's current base point,
							// not a stored point.
							newEntity.AddLeadLineEntity(ent.ExternalID, ent.ID, basePoint);
						}
					}

					Point offset = target.Offset;
					newEntity.Offset = offset;
					newEntity.OffsetAngle = target.OffsetAngle;

					newEntity.BaseAlignment = target.BaseAlignment;


					// The decoration is mapped by matching names between the two enums. Any value
					// not listed here, including None, becomes None.
					switch (target.ExtendedDecorationForBlinkPartition) {
						case RouteInfomationText.ExtendedDecorationTypeForBlinkPartition.Circle:
							newEntity.ExtendedDecorationForBlinkPartition = BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition.Circle;
							break;
						case RouteInfomationText.ExtendedDecorationTypeForBlinkPartition.Square:
							newEntity.ExtendedDecorationForBlinkPartition = BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition.Square;
							break;
						case RouteInfomationText.ExtendedDecorationTypeForBlinkPartition.Triangle:
							newEntity.ExtendedDecorationForBlinkPartition = BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition.Triangle;
							break;
						case RouteInfomationText.ExtendedDecorationTypeForBlinkPartition.Diamond:
							newEntity.ExtendedDecorationForBlinkPartition = BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition.Diamond;
							break;
						case RouteInfomationText.ExtendedDecorationTypeForBlinkPartition.Hexagon:
							newEntity.ExtendedDecorationForBlinkPartition = BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition.Hexagon;
							break;
						case RouteInfomationText.ExtendedDecorationTypeForBlinkPartition.DoubleCircle:
							newEntity.ExtendedDecorationForBlinkPartition = BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition.DoubleCircle;
							break;
						case RouteInfomationText.ExtendedDecorationTypeForBlinkPartition.DoubleSquare:
							newEntity.ExtendedDecorationForBlinkPartition = BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition.DoubleSquare;
							break;
						case RouteInfomationText.ExtendedDecorationTypeForBlinkPartition.Star:
							newEntity.ExtendedDecorationForBlinkPartition = BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition.Star;
							break;
						default:
							newEntity.ExtendedDecorationForBlinkPartition = BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition.None;
							break;
					}
					newEntity.ExtendedDecorationSize = target.ExtendedDecorationSize;

					// The source is deleted only after every value has been copied from it.
					target.Delete();
				}
				else {
					continue;
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Rewrites the type names of machines whose aggregate group key is exactly Outlet or
		/// Switch. Machines with any other key, or with fewer than three name parts, keep their
		/// name. For example, "A.B.C" with the Switch key becomes "A.B.Switch".
		/// </summary>
		private void ConvertEntityNameForOutletSwitch05000100(DbEntities entities)
		{
			foreach (DbEntity de in entities) {
				Machine m = de as Machine;
				if (m == null) {
					continue;
				}
				// Only names with at least three valvavan-separated parts are rewritten. The first two
				// parts are kept and the rest is replaced by the group key, so "A.B.C.D" with
				// group Outlet becomes "A.B.Outlet".
				string[] entityTypeNames = m.EntityTypeName.Split('.');
				if (entityTypeNames.Length > 2) {
					string outletKey = "Outlet";
					if (m.AggregateGroupKey == outletKey) {
						string outletKeyDefault = "Outlet";
						string periodDefault = ".";
						string entityTypeName = entityTypeNames[1];


						m.EntityTypeName = entityTypeNames[0] + periodDefault + entityTypeName + periodDefault + outletKeyDefault;


						// The group key is written back with the same value as a read-write
						// property.
						m.SetPropertyValue("AggregateGroupKey", "Outlet", "", PartsDataTypes.ReadWrite);
					}
					else {
						string switchKey = "Switch";
						if (m.AggregateGroupKey == switchKey) {
							string switchKeyDefault = "Switch";
							string periodDefault = ".";
							string entityTypeName = entityTypeNames[1];

							m.EntityTypeName = entityTypeNames[0] + periodDefault + entityTypeName + periodDefault + switchKeyDefault; ;


							m.SetPropertyValue("AggregateGroupKey", "Switch", "", PartsDataTypes.ReadWrite);
						}
					}
				}
			}

			GC.KeepAlive(this);
		}
		/// <summary>
		/// PartsSubSetに線路の配線情報を追加する。
		/// </summary>
		private void AddWiringMaterial05010000()
		{
			ValleLia.Entities.Facility.ArticleMarkSetting articleMarkSetting = null;
			// The first ArticleMarkSetting entity found is used; if the document has none, the
			// method returns without changes.
			foreach (DbEntity entity in this.FindEntities(typeof(ValleLia.Entities.Facility.ArticleMarkSetting))) {
				articleMarkSetting = entity as ValleLia.Entities.Facility.ArticleMarkSetting;
				if (articleMarkSetting != null) {
					break;
				}
			}
			if (articleMarkSetting == null) {
				GC.KeepAlive(this);
				return;
			}

			// A null result from Get also ends the conversion with no change.
			ValleLia.Tools.ArticleMarkSetting oldArticleMarkSetting = articleMarkSetting.Get();
			if (oldArticleMarkSetting == null) {
				GC.KeepAlive(this);
				return;
			}
			ValleLia.Tools.ArticleMarkSetting baseArticleMarkSetting = new ValleLia.Tools.ArticleMarkSetting();
			string fileName = "ArticleMarkSetting.dat";
			// Base settings come from the default local data folder. If loading fails, the
			// document's settings are left unchanged.
			if (baseArticleMarkSetting.Load(Application.Directories.DefaultLocalDataFiles + fileName) == false) {
				GC.KeepAlive(this);
				return;
			}
			oldArticleMarkSetting.AddWiringMaterial05010000(baseArticleMarkSetting);
			// Set stores the merged settings back into the entity. It must come after the merge
			// for the added wiring materials to be saved with the document.
			articleMarkSetting.Set(oldArticleMarkSetting);

			GC.KeepAlive(this);
		}
		/// <summary>
		/// ルート情報記入欄に使用する置換文字列を旧書式を採用していた場合マッチしない置換文字列に変換し、ルート情報記入欄から旧書式の文字列を除外します。
		/// </summary>
		/// <param name="entities"></param>
		private void ConvertRouteInformationTextOfOldFormatedSize05000100(DbEntities entities)
		{
			foreach (DbEntity entity in entities) {
				RouteInfomationText tex = entity as RouteInfomationText;
				if (tex == null) {
					continue;
				}

				string oldFormat = "FormatedString.FormatedSize";
				//サイズ=サイズ(旧)
				if (!tex.OriginFormat.Contains(oldFormat)) {
					continue;
				}
				// The rewrite happens only when the text refers to an entity that uses the old
				// size. The placeholder is renamed first, and then the label in front of the link
				// tag gets the old marker. For example, "サイズ{#/Link#}" becomes "サイズ(旧){#/Link#}".
				if (tex.ContainsUseOldFormatedSizeEntity05000100()) {
					string newFormatString = "FormatedString.OldFormatedSize";
					string formatString = "FormatedString.FormatedSize";
					string newFormat = tex.OriginFormat.Replace(formatString, newFormatString);
					string replacementStrNew = "サイズ(旧)" + "{#/Link#}";
					string replacementStrOld = "サイズ" + "{#/Link#}";
					newFormat = newFormat.Replace(replacementStrOld, replacementStrNew);

					tex.OriginFormat = newFormat;

				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 器具のパーツ記号を変更対象かチェックし、チェックにかかったパーツの
		/// 記号をカテゴリーが２つ入っているデータをカテゴリーが１つのデータに
		/// 変換する。
		/// </summary>
		/// <param name="entities">ドキュメントに格納されている全てのエンティティ</param>
		private void ConvertStemCodeOfOldStemCode05000100(DbEntities entities)
		{
			//パーツ記号書式変更対象器具属性
			HashSet<string> deviceAttribute = new HashSet<string>();
			// The set holds 22 exact, case-sensitive type names: 11 Machine types and 11 UserPart
			// types. Any other facility entity keeps its stem code.
			deviceAttribute.Add("Facility.Machine.Generator");
			deviceAttribute.Add("Facility.Machine.GasMeter");
			deviceAttribute.Add("Facility.Machine.Luminaire");
			deviceAttribute.Add("Facility.Machine.ElectricalAppliances");
			deviceAttribute.Add("Facility.Machine.Switchboard");
			deviceAttribute.Add("Facility.Machine.Transformer");
			deviceAttribute.Add("Facility.Machine.ElectricGenerator");
			deviceAttribute.Add("Facility.Machine.FireAlarmSystem");
			deviceAttribute.Add("Facility.Machine.Speaker");
			deviceAttribute.Add("Facility.Machine.Outlet");
			deviceAttribute.Add("Facility.Machine.Switch");
			deviceAttribute.Add("Facility.UserPart.Generator");
			deviceAttribute.Add("Facility.UserPart.GasMeter");
			deviceAttribute.Add("Facility.UserPart.Luminaire");
			deviceAttribute.Add("Facility.UserPart.ElectricalAppliances");
			deviceAttribute.Add("Facility.UserPart.Switchboard");
			deviceAttribute.Add("Facility.UserPart.Transformer");
			deviceAttribute.Add("Facility.UserPart.ElectricGenerator");
			deviceAttribute.Add("Facility.UserPart.FireAlarmSystem");
			deviceAttribute.Add("Facility.UserPart.Speaker");
			deviceAttribute.Add("Facility.UserPart.Outlet");
			deviceAttribute.Add("Facility.UserPart.Switch");

			foreach (DbEntity entity in entities) {
				FacilityEntity eBase = entity as FacilityEntity;
				if (eBase == null) {
					continue;
				}
				if (deviceAttribute.Contains(eBase.EntityType) == true) {
					// The undivided stem code is looked up in the stem table, and the result is
					// stored as the PartsStemCode parameter.
					string newStemCode = Application.StemTable.GetLastCategoryNameWithCode(eBase.GetStemCodeNoDivide());
					eBase.SetParameter("PartsStemCode", newStemCode);
				}
				else {
					continue;
				}
			}

			GC.KeepAlive(this);
		}
		private void Convert05000100(SettingsProvider documentSettings)
		{

			// Each key is a pipe kind that may need to be restored. Its value is the name the
			// restored kind is inserted after in the order. Some values are themselves keys, so
			// the final order depends on the order in which kinds are restored.
			Dictionary<string, string> beforeAfterMap = new Dictionary<string, string>();
			beforeAfterMap["ステンレス管＋SUSメイト"] = "ステンレス管＋コマ・サスフィット";
			beforeAfterMap["フネンパイプ(VU)＋フネン管継手"] = "耐火音ナイン(VP)+DV継手";
			beforeAfterMap["フネンパイプ(VP)＋フネン管継手"] = "フネンパイプ(VU)＋フネン管継手";
			beforeAfterMap["塩ビ管(VP)＋透明DV継手"] = "塩ビ管(VP)＋DV継手/TS継手";

			beforeAfterMap["スパイラルダクト(低圧) 亜鉛鉄板 - 栗本鐵工所"] = "スパイラルダクト(高圧) ガルバリウム鋼板";
			beforeAfterMap["スパイラルダクト(低圧) ステンレス鋼板 - 栗本鐵工所"] = "スパイラルダクト(低圧) 亜鉛鉄板 - 栗本鐵工所";
			beforeAfterMap["スパイラルダクト(低圧) ガルバリウム鋼板 - 栗本鐵工所"] = "スパイラルダクト(低圧) ステンレス鋼板 - 栗本鐵工所";
			beforeAfterMap["スパイラルダクト(高圧) 亜鉛鉄板 - 栗本鐵工所"] = "スパイラルダクト(低圧) ガルバリウム鋼板 - 栗本鐵工所";
			beforeAfterMap["スパイラルダクト(高圧) ステンレス鋼板 - 栗本鐵工所"] = "スパイラルダクト(高圧) 亜鉛鉄板 - 栗本鐵工所";
			beforeAfterMap["スパイラルダクト(高圧) ガルバリウム鋼板 - 栗本鐵工所"] = "スパイラルダクト(高圧) ステンレス鋼板 - 栗本鐵工所";

			beforeAfterMap["スパイラルダクト(低圧) 亜鉛鉄板 - フカガワ"] = "スパイラルダクト(高圧) ガルバリウム鋼板 - 栗本鐵工所";
			beforeAfterMap["スパイラルダクト(低圧) ステンレス鋼板 - フカガワ"] = "スパイラルダクト(低圧) 亜鉛鉄板 - フカガワ";
			beforeAfterMap["スパイラルダクト(低圧) ガルバリウム鋼板 - フカガワ"] = "スパイラルダクト(低圧) ステンレス鋼板 - フカガワ";
			beforeAfterMap["スパイラルダクト(高圧) 亜鉛鉄板 - フカガワ"] = "スパイラルダクト(低圧) ガルバリウム鋼板 - フカガワ";
			beforeAfterMap["スパイラルダクト(高圧) ステンレス鋼板 - フカガワ"] = "スパイラルダクト(高圧) 亜鉛鉄板 - フカガワ";
			beforeAfterMap["スパイラルダクト(高圧) ガルバリウム鋼板 - フカガワ"] = "スパイラルダクト(高圧) ステンレス鋼板 - フカガワ";

			// This is the new-document template for the current sharing mode. Its pipe kinds and
			// layer styles decide what counts as removed.
			NewDocumentData newDocumentData = Application.LocalSettingsData.GetNewDocumentDataForDatabaseConvert(Application.SharingSettings.SharingModeDocument);

			//1.４とともに削除される管種を作成する
			StringCollection removeKeys = new StringCollection();
			// removeKeys collects which of the 16 listed names appear in the template; the
			// Contains check prevents duplicates.
			foreach (string key in newDocumentData.PartsSubSetCreateItem.PartsSubSetInfos.Infos.Keys) {
				PartsSubSetInfo info = newDocumentData.PartsSubSetCreateItem.PartsSubSetInfos.Infos[key];
				if (key == "ステンレス管＋SUSメイト" ||
					key == "フネンパイプ(VU)＋フネン管継手" ||
					key == "フネンパイプ(VP)＋フネン管継手" ||
					key == "塩ビ管(VP)＋透明DV継手" ||
					key == "スパイラルダクト(低圧) 亜鉛鉄板 - 栗本鐵工所" ||
					key == "スパイラルダクト(低圧) ステンレス鋼板 - 栗本鐵工所" ||
					key == "スパイラルダクト(低圧) ガルバリウム鋼板 - 栗本鐵工所" ||
					key == "スパイラルダクト(高圧) 亜鉛鉄板 - 栗本鐵工所" ||
					key == "スパイラルダクト(高圧) ステンレス鋼板 - 栗本鐵工所" ||
					key == "スパイラルダクト(高圧) ガルバリウム鋼板 - 栗本鐵工所" ||
					key == "スパイラルダクト(低圧) 亜鉛鉄板 - フカガワ" ||
					key == "スパイラルダクト(低圧) ステンレス鋼板 - フカガワ" ||
					key == "スパイラルダクト(低圧) ガルバリウム鋼板 - フカガワ" ||
					key == "スパイラルダクト(高圧) 亜鉛鉄板 - フカガワ" ||
					key == "スパイラルダクト(高圧) ステンレス鋼板 - フカガワ" ||
					key == "スパイラルダクト(高圧) ガルバリウム鋼板 - フカガワ") {
					if (removeKeys.Contains(key) == false) {
						removeKeys.Add(key);
					}
				}
			}
			List<string> names = new List<string>();
			List<PartsSubSet> subSets = new List<PartsSubSet>();
			// Existing subset names are collected only when some kind was found, keeping the first
			// subset for each name.
			if (removeKeys.Count > 0) {
				//2.削除される管種の取得
				foreach (DbEntity entity in this.FindEntities(typeof(PartsSubSet))) {
					PartsSubSet pipe = entity as PartsSubSet;
					if (pipe == null) {
						continue;
					}
					if (names.Contains(pipe.Name) == false) {
						names.Add(pipe.Name);
						subSets.Add(pipe);
					}
				}
			}
			//3.PartsSubSetCreateItemを作る
			PartsSubSetCreateItem newPipes = new PartsSubSetCreateItem();
			string fileName = "PartsSubSetInfos.dat";
			newPipes.Load(Application.Directories.DefaultLocalDataFiles + fileName);
			//4.作ったPartsSubSetCreateItemから削除される管種を作成する
			PartsSubSetOrder order = new PartsSubSetOrder();
			// The pipe kind order is read from the document settings, extended below, and saved
			// back to the same settings.
			order.Load(documentSettings);
			Dictionary<string, PartsSubSet> dict = new Dictionary<string, PartsSubSet>();
			foreach (string key in removeKeys) {
				// A kind is recreated only if no subset in the document already has that name and
				// PartsSubSetInfos.dat defines it.
				if (names.Contains(key) == false) {
					if (newPipes.PartsSubSetInfos.Infos.ContainsKey(key) == true) {
						PartsSubSet pipe = (PartsSubSet)this.CreateEntity(typeof(PartsSubSet));
						pipe.SetPartsSubSetInfo(newPipes.PartsSubSetInfos.Infos[key]);
						dict[key] = pipe;

						// All 16 possible keys are in beforeAfterMap, so this lookup cannot fail.
						// If the anchor is at index 3, the new name goes to index 4; a missing
						// anchor appends it at the end.
						int index = order.IndexOf(beforeAfterMap[key]);
						if (index != -1) {
							order.Insert(index + 1, pipe.Name);
						}
						else {
							order.Add(pipe.Name);
						}
					}


				}
			}

			//6.orderに追加する

			order.Save(documentSettings);


			Dictionary<string, uint> dictId = new Dictionary<string, uint>();
			DbEntities purposes = this.FindEntities(typeof(Purpose));
			foreach (DbEntity entity in purposes) {
				Purpose p = entity as Purpose;
				if (p == null) {
					continue;
				}
				// Only the first ID seen for each purpose name is kept.
				if (dictId.ContainsKey(p.Name) == false) {
					dictId[p.Name] = p.ID;
				}
			}

			LayerCreateItems layerStyles = newDocumentData.LayerCreateItems;
			// Layers are taken from the template's currently selected layer style.
			LayerInfos newLayers = layerStyles.Items[layerStyles.SelectedIndex].LayerInfos;


			StringCollection removeLayers = new StringCollection();
			foreach (string key in newLayers.Infos.Keys) {
				// Only these two layer keys are candidates for restoring.
				if (key == "\\機械基礎" || key == "\\盤の管理範囲") {
					if (removeLayers.Contains(key) == false) {
						removeLayers.Add(key);
					}
				}
			}
			if (removeLayers.Count > 0) {
				// KeyNames of the layers already in the document are collected, so a layer is
				// created only when it is missing.
				DbEntities dbLayers = this.FindEntities(typeof(Layer));
				StringCollection removeLayers2 = new StringCollection();
				foreach (DbEntity entity in dbLayers) {
					Layer targetLayer = entity as Layer;
					if (targetLayer == null) {
						continue;
					}
					if (removeLayers2.Contains(targetLayer.KeyName) == false) {
						removeLayers2.Add(targetLayer.KeyName);
					}
				}

				LayerCreateItems oldLayerStyles = new LayerCreateItems();
				string layerFileName = "LayerInfos.dat";
				oldLayerStyles.Load(Application.Directories.DefaultLocalDataFiles + layerFileName);
				// Only the first style in LayerInfos.dat is used as the source for the restored
				// layers.
				LayerInfos oldLayers = oldLayerStyles.Items[0].LayerInfos;
				foreach (string key in removeLayers) {
					if (removeLayers2.Contains(key) == false) {
						if (oldLayers.Infos.ContainsKey(key) == true) {
							LayerInfo info = oldLayers.Infos[key];
							uint viewportID = 0;
							uint layerID = 0;
							Layer newLayer = (Layer)this.CreateEntity(typeof(Layer));
							// The restored layer is given a viewport ID and a layer ID of 0
							// together with the file's layer info.
							newLayer.SetLayerInfo(viewportID, layerID, info);
						}
					}
				}
			}

			GC.KeepAlive(this);
		}
		/// <summary>
		/// 風量点検口の長さプロパティ廃止対応
		/// </summary>
		/// <param name="entities"></param>
		private void UpdateAirCutValveMark01050100(DbEntities entities)
		{
			// A null or empty set does nothing apart from the keep-alive call. Otherwise each
			// Valve in the set is converted with ConvertSingleLength(false).
			if (entities != null && entities.Count != 0) {
				foreach (DbEntity ent in entities.Values) {
					Valve fe = ent as Valve;
					if (fe != null) {
						fe.ConvertSingleLength(false);
					}
				}
				GC.KeepAlive(this);
			}
			else {
				GC.KeepAlive(this);
			}
		}


		#endregion


	}
}
