/*
 * Abstract base for commands that sign in, pick a building and a calculation condition, and then
 * run a calculation callback. ShowCalculateDialog runs login, then GetBuildings, then a selection
 * loop, and stores the login values in fields for subclasses to read afterwards. Helpers build a
 * per-command temporary folder path, trim names to a length, convert between the two GUID text
 * forms, and read floor heights and rooms. GetEntityChainTree builds the tree of entities
 * connected from a root. A family of predicates sorts entities by the air-conditioner type
 * parameter, the chamber kind and the maker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using Zone = ValleLia.Entities.General.Zone;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// DK-BIM（NORLETIA）連携コマンドの共通基底クラスです。
	/// ログイン情報、DK-BIMクライアントへの受け渡し用の一時フォルダ、冷媒系統の機器判定と接続ツリー、
	/// 文字列・GUIDの変換を受け持ちます。
	/// DK-BIMサーバー（物件と計算条件の一覧を返すサインイン先）はこの環境にないため、
	/// GetBuildings はサーバーとの通信エラーを返すスタンドインです。
	/// </summary>
	public abstract class NorleTiaCommand : FacilityCommand
	{
		/// <summary>
		/// 部材データで機器の種別を表すプロパティ名です（冷媒選定の「空調機器種別が設定されていない要素」）。
		/// </summary>
		protected const string AirConditionerTypeProperty = "空調機器種別";

		/// <summary>
		/// user, password and norleTiaInstallPath start empty. They change only after a login that
		/// ends with OK, and then keep the latest values.
		/// </summary>
		private string user = string.Empty;

		private string password = string.Empty;

		private string norleTiaInstallPath = string.Empty;

		/// <summary>
		/// 冷媒系統の接続ツリーの節です。室外機を根に、接続順に子を持ちます。
		/// </summary>
		public class EntityChainTree
		{
			public FacilityEntity Entity;

			/// <summary>
			/// GetEntityChainTree leaves Parent null only on the root. Children keep the order in
			/// which nodes were attached.
			/// </summary>
			public EntityChainTree Parent;

			public List<EntityChainTree> Children = new List<EntityChainTree>();

			public EntityChainTree(FacilityEntity entity, EntityChainTree parent)
			{
				this.Entity = entity;
				this.Parent = parent;
			}
		}

		/// <summary>ログインしたメールアドレスです。</summary>
		public string User { get { return this.user; } }

		/// <summary>ログインしたパスワードです。</summary>
		public string Password { get { return this.password; } }

		/// <summary>DK-BIMクライアントのインストール先フォルダです。</summary>
		public string NorleTiaInstallPath { get { return this.norleTiaInstallPath; } }

		/// <summary>
		/// ログインダイアログと物件・計算条件の選択ダイアログを順に開き、選ばれた物件名と計算条件名で calculate を呼びます。
		/// </summary>
		/// <param name="calculate">物件名、計算条件名を受け取り、成功したとき true を返す処理</param>
		/// <returns>calculate が成功したとき true</returns>
		protected bool ShowCalculateDialog(Func<string, string, bool> calculate)
		{
			using (var logInDialog = new NorleTiaLogInDialog())
			{
				if (Application.ModalDialog.Show(logInDialog, "Cmd.Facility.NorleTiaLogInDialog.Size") != DialogResult.OK)
				{
					return false;
				}
				// The login values are copied out before the using block disposes the dialog. A
				// cancelled login returns before this, leaving the earlier values in place.
				this.user = logInDialog.User;
				this.password = logInDialog.Password;
				this.norleTiaInstallPath = logInDialog.NorleTiaInstallPath;
			}

			var buildings = this.GetBuildings();
			// null and an empty map are told apart: null reports a failed fetch and empty reports
			// that nothing is registered. Both end with false. The base GetBuildings returns null,
			// so without an override the call always ends here.
			if (buildings == null)
			{
				MessageBox.ShowError("DK-BIMサーバーとの通信中にエラーが発生しました。", Name);
				return false;
			}
			if (buildings.Count == 0)
			{
				MessageBox.ShowError("DK-BIMに物件名、計算条件が登録されていません。\nDK-BIMで登録してから計算を行ってください。", Name);
				return false;
			}

			// Each pass builds a fresh dialog from the same buildings. Only a non-OK close or a
			// true result from calculate leaves the loop, so a calculate that never succeeds keeps
			// reopening the selection.
			while (true)
			{
				using (var dialog = new NorleTiaCalculateDialog())
				{
					foreach (var building in buildings)
					{
						dialog.AddBuilding(building.Key, building.Value);
					}
					if (Application.ModalDialog.Show(dialog, "Cmd.Facility.NorleTiaCalculateDialog.Size") != DialogResult.OK)
					{
						return false;
					}
					// 呼び出しに失敗したときは選択からやり直します
					if (calculate(dialog.BuildingName, dialog.CalculationConditionName))
					{
						return true;
					}
				}
			}
		}

		/// <summary>
		/// DK-BIMサーバーに登録された物件名ごとの計算条件名を取得します。
		/// スタンドイン：サーバーのインターフェースはこのツリーになく、通信できないため常に null（通信エラー）を返します。
		/// </summary>
		protected virtual Dictionary<string, List<string>> GetBuildings()
		{
			// Keys are building names and values are their condition name lists, in the form
			// ShowCalculateDialog passes to AddBuilding.
			return null;
		}

		/// <summary>
		/// DK-BIMクライアントとデータを受け渡す新しい一時フォルダのパスを返します（フォルダは作りません）。
		/// </summary>
		protected string GetTemporaryDirectoryPath()
		{
			// Joins the temp folder, a fixed subfolder chain, the concrete command's type name and
			// the local time down to milliseconds. Two calls from the same command a millisecond
			// apart therefore get different paths.
			return Path.Combine(Path.GetTempPath(), "Rebro", "NorleTia", this.GetType().Name, DateTime.Now.ToString("yyyyMMddHHmmssfff"));
		}

		/// <summary>
		/// フォルダを中身ごと削除します。削除できないときは残します。
		/// </summary>
		protected static void DeleteDirectory(string path)
		{
			// A null, empty or missing path returns at once. IO and access errors during the
			// recursive delete are swallowed, so some or all of the folder may remain and the
			// caller is not told.
			if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) return;
			try
			{
				Directory.Delete(path, true);
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
		}

		/// <summary>
		/// 文字列を最大文字数までに切り詰めます。null は空文字にします。
		/// </summary>
		protected static string TrimString(string value, int maxLength)
		{
			if (value == null) return string.Empty;
			// For example, ("ABCDEFG", 5) gives "ABCDE". When maxLength is at least the length,
			// the same string is returned.
			return (value.Length > maxLength) ? value.Substring(0, maxLength) : value;
		}

		/// <summary>
		/// 連番付きの文字列を最大文字数までに作ります。連番1は元の文字列のまま、2以降は「(連番)」を付け、その分だけ元の文字列を切り詰めます。
		/// </summary>
		protected static string TrimString(string value, int index, int maxLength)
		{
			// Worked example: value "ABCDEFGHIJ", index 3, maxLength 8. The suffix "(3)" is 3
			// characters, so the value is cut to 5 and the result is "ABCDE(3)". When the suffix
			// alone exceeds maxLength, Max cuts the value to empty and the result is just the
			// suffix.
			if (index <= 1) return TrimString(value, maxLength);
			var suffix = "(" + index + ")";
			return TrimString(value, System.Math.Max(0, maxLength - suffix.Length)) + suffix;
		}

		/// <summary>
		/// 図面のGUID（IFC形式22文字）を一般形式（xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx）にします。変換できないときはそのまま返します。
		/// </summary>
		protected static string ToGenericGUID(string guid)
		{
			var uuid = Guid.Empty;
			// GuidToUuid fills uuid by ref and reports success. "D" gives the hyphenated
			// 36-character form. On null, empty or a failed conversion the input is returned as it
			// is.
			if (string.IsNullOrEmpty(guid) || !StringConvert.GuidToUuid(guid, ref uuid)) return guid;
			return uuid.ToString("D");
		}

		/// <summary>
		/// 一般形式のGUIDを図面のGUID（IFC形式22文字）にします。変換できないときはそのまま返します。
		/// </summary>
		protected static string ToIfcGUID(string guid)
		{
			Guid uuid;
			string ifcGuid = null;
			// UuidToGuid runs only after Guid.TryParse has accepted the text. TryParse also
			// accepts the braced and other standard layouts, not just the hyphenated one.
			if (string.IsNullOrEmpty(guid) || !Guid.TryParse(guid, out uuid) || !StringConvert.UuidToGuid(uuid, ref ifcGuid)) return guid;
			return ifcGuid;
		}

		/// <summary>
		/// 階の階高（その階から上の階までの高さ）を返します。階がないか最上階のときは 0 です。
		/// </summary>
		protected double GetFloorHeight(string floorName)
		{
			double height = 0.0;
			// Any value the call left in height is dropped when it returns false, so every unknown
			// floor gives 0.
			if (!this.FloorHeightSetting.GetFloorHeight(floorName, ref height)) height = 0.0;
			return height;
		}

		/// <summary>
		/// 要素が属する室を返します。室がないときは null です。
		/// </summary>
		protected Zone GetRoom(DbEntity entity)
		{
			var item = entity as Entity;
			if (item == null) return null;
			// GetBelongRoom(true) gives the room object that FindZoneEntity then looks up in the
			// entity's own database. A non-Entity input, a missing room, or a result that is not a
			// Zone all give null.
			var zone = item.GetBelongRoom(true);
			if (zone == null) return null;
			return item.Database.FindZoneEntity(zone) as Zone;
		}

		/// <summary>
		/// 室外機を根に、冷媒配管で接続された要素のツリーを作ります。
		/// </summary>
		protected EntityChainTree GetEntityChainTree(FacilityEntity root)
		{
			var tree = new EntityChainTree(root, null);
			var container = root.GetContainer();
			// Without a container, only the root node is returned, with no children.
			if (container == null) return tree;

			// 接続の記録は親が子より先に並ぶので、親の節に子を順に付けます（親が見つからないものは根に付けます）
			var nodes = new Dictionary<uint, EntityChainTree>();
			nodes.Add(root.ID, tree);
			foreach (var info in container.GetRefrigerantSystemChainInfos(root))
			{
				// Entries with a null entity, or with an ID already placed (the root's included),
				// are skipped. Each entity therefore appears once, under the first parent recorded
				// for it.
				if (info.Entity == null || nodes.ContainsKey(info.Entity.ID)) continue;
				EntityChainTree parent;
				if (info.Parent == null || !nodes.TryGetValue(info.Parent.ID, out parent)) parent = tree;
				var node = new EntityChainTree(info.Entity, parent);
				parent.Children.Add(node);
				nodes.Add(info.Entity.ID, node);
			}
			return tree;
		}

		#region 冷媒系統の要素の判定

		/// <summary>部材データの「空調機器種別」の値です。</summary>
		protected static string GetAirConditionerType(DbEntity entity)
		{
			// A null entity gives an empty string without calling GetParameter, so the type
			// comparisons in the unit checks simply fail.
			return (entity == null) ? string.Empty : entity.GetParameter(AirConditionerTypeProperty);
		}

		/// <summary>メーカ（DORRITOR_ で始まる部材帳票）の部材かどうかです。</summary>
		protected static bool IsDorritorParts(DbEntity entity)
		{
			var parts = entity as PartsEntity;
			if (parts == null) return false;
			var item = parts.GetPartsItem();
			// A non-PartsEntity, a missing parts item or a null SheetID all count as not matching.
			return item != null && item.SheetID != null && item.SheetID.StartsWith("DORRITOR_");
		}

		private static bool IsMaker(DbEntity entity, bool dorritor, bool other)
		{
			// Picks one flag by maker. For example, dorritor true and other false accept only
			// IsDorritorParts entities. Both true accept any entity and both false accept none.
			return IsDorritorParts(entity) ? dorritor : other;
		}

		protected bool IsOutdoorUnit(DbEntity entity)
		{
			// The one-argument overloads pass true for both flags, so the maker does not matter.
			return this.IsOutdoorUnit(entity, true, true);
		}

		/// <param name="dorritor">メーカ製の機器を含める</param>
		/// <param name="other">それ以外の機器を含める</param>
		protected bool IsOutdoorUnit(DbEntity entity, bool dorritor, bool other)
		{
			// Requires a FacilityEntity whose parameter equals the exact text 室外機. The indoor
			// check below differs only in the text 室内機.
			return entity is FacilityEntity && GetAirConditionerType(entity) == "室外機" && IsMaker(entity, dorritor, other);
		}

		protected bool IsIndoorUnit(DbEntity entity)
		{
			return this.IsIndoorUnit(entity, true, true);
		}

		protected bool IsIndoorUnit(DbEntity entity, bool dorritor, bool other)
		{
			return entity is FacilityEntity && GetAirConditionerType(entity) == "室内機" && IsMaker(entity, dorritor, other);
		}

		protected bool IsBsUnitSelector(DbEntity entity)
		{
			return this.IsBsUnitSelector(entity, true, true);
		}

		/// <summary>
		/// 分岐1つのBSユニット（メーカ製：BSユニット、それ以外：マルチ冷媒切換ユニット）です。
		/// </summary>
		/// <param name="bsUnit">メーカ製（BSユニット）を含める</param>
		/// <param name="multiRefrigerantSelector">それ以外（マルチ冷媒切換ユニット）を含める</param>
		protected bool IsBsUnitSelector(DbEntity entity, bool bsUnit, bool multiRefrigerantSelector)
		{
			var chamber = entity as Chamber;
			// A BS unit chamber matches here with ConnectCount up to 1 and in IsBsUnitHeader with
			// 2 or more. With the same flags it therefore matches exactly one of the two.
			return chamber != null && chamber.IsBsUnit() && chamber.ConnectCount <= 1 && IsMaker(entity, bsUnit, multiRefrigerantSelector);
		}

		protected bool IsBsUnitHeader(DbEntity entity)
		{
			return this.IsBsUnitHeader(entity, true, true);
		}

		/// <summary>分岐が2つ以上のBSユニット（BSユニットヘッダー）です。フラグは IsBsUnitSelector と同じです。</summary>
		protected bool IsBsUnitHeader(DbEntity entity, bool bsUnit, bool multiRefrigerantSelector)
		{
			var chamber = entity as Chamber;
			return chamber != null && chamber.IsBsUnit() && chamber.ConnectCount >= 2 && IsMaker(entity, bsUnit, multiRefrigerantSelector);
		}

		/// <summary>電動膨張弁ユニット（分岐コントローラ）です。</summary>
		protected bool IsMultiRefrigerantControlUnit(DbEntity entity)
		{
			var chamber = entity as Chamber;
			// This check, like the header, pipe and separator checks, takes no maker flags.
			// IsRefrigerantSystemEntity therefore includes these entities whatever dorritor and
			// other are.
			return chamber != null && chamber.IsSplitController();
		}

		/// <summary>冷媒ヘッダーです。</summary>
		protected bool IsRefrigerantHeader(DbEntity entity)
		{
			var chamber = entity as Chamber;
			return chamber != null && chamber.IsRefrigerantHeader();
		}

		/// <summary>冷媒配管です。</summary>
		protected bool IsRefrigerantPipe(DbEntity entity)
		{
			var facility = entity as FacilityEntity;
			return facility != null && facility.IsRefrigerantPipe();
		}

		/// <summary>冷媒分岐管（部材フォルダの種類が Separator）です。</summary>
		protected bool IsRefrigerantSeparator(DbEntity entity)
		{
			var parts = entity as FacilityEntity;
			if (parts == null) return false;
			var item = parts.GetPartsItem();
			// True only when the parts item's parent folder has ClassName exactly "Separator". A
			// missing item or folder gives false.
			return item != null && item.ParentFolder != null && item.ParentFolder.ClassName == "Separator";
		}

		/// <summary>冷媒系統を作る要素（配管、分岐管、ヘッダー、BSユニット、電動膨張弁ユニット、室外機、室内機）です。</summary>
		protected bool IsRefrigerantSystemEntity(DbEntity entity)
		{
			// The default overload leaves out single lines and includes both makers.
			return this.IsRefrigerantSystemEntity(entity, false, true, true);
		}

		/// <param name="includeSingleLine">冷媒系統の単線も含める</param>
		/// <param name="dorritor">メーカ製の機器を含める</param>
		/// <param name="other">それ以外の機器を含める</param>
		protected bool IsRefrigerantSystemEntity(DbEntity entity, bool includeSingleLine, bool dorritor, bool other)
		{
			// With includeSingleLine set, a SingleLine is judged only by its double route: true
			// when that route is a refrigerant pipe. It never falls through to the checks below.
			if (includeSingleLine)
			{
				var single = entity as SingleLine;
				if (single != null)
				{
					var route = single.GetDoubleRoute();
					return route != null && this.IsRefrigerantPipe(route);
				}
			}
			// Returns true at the first check that matches. The maker flags reach only the BS
			// unit, outdoor unit and indoor unit checks.
			return this.IsRefrigerantPipe(entity) || this.IsRefrigerantSeparator(entity) || this.IsRefrigerantHeader(entity)
				|| this.IsBsUnitSelector(entity, dorritor, other) || this.IsBsUnitHeader(entity, dorritor, other) || this.IsMultiRefrigerantControlUnit(entity)
				|| this.IsOutdoorUnit(entity, dorritor, other) || this.IsIndoorUnit(entity, dorritor, other);
		}

		#endregion

		/// <summary>壁（建築の壁要素）です。</summary>
		protected bool IsWall(DbEntity entity)
		{
			// True for an instance of either AWall or Wall, and for any of their subclasses.
			return entity is AWall || entity is Wall;
		}
	}
}
