/*
 * Serves as the base user control for a parts-placement command's parameter panel. Nearly every
 * virtual member forwards to the protected control field, another SpotPartsControl, when that
 * field is set. Otherwise the member returns a fixed fallback or reads and writes the shared Arg
 * command argument, so a subclass can either override members or hand the work to a nested
 * controller. Without a delegate, rotation, spot alignment and image lookup are worked out from
 * Arg's selected tree, dialog and parts folder. Rotation is loaded from temporary parameters under
 * a key chosen from the active dialog or tab. Static helpers fill numeric combo boxes from the
 * application's min, max and pitch table, and a recursive pass forces layout of nested panels.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using System.Collections.Generic;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using System.Windows.Forms.DataVisualization.Charting;
using ValleLia.Forms;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using System.Data;
using ValleLia.Commands.Parts;
using Point = ValleLia.Math.Point;
using Image = System.Drawing.Image;

namespace ValleLia.Commands.Parts {
	public class SpotPartsControl : UserControl {

		//- enums

		public enum ButtonArrangeHorizon {

			/// <summary>水平方向中心寄せ</summary>
			Center,

			/// <summary>水平方向左寄せ</summary>
			Left,

			/// <summary>水平方向右寄せ</summary>
			Right
		}

		public enum ButtonArrangeVertical {

			/// <summary>垂直方向中心寄せ</summary>
			Center,

			/// <summary>垂直方向左寄せ</summary>
			Left,

			/// <summary>垂直方向右寄せ</summary>
			Right
		}

		public enum ButtonArrangePlane {

			/// <summary>平面図モード時の垂直方向中心寄せ</summary>
			Center,

			/// <summary>平面図モード時の垂直方向左寄せ</summary>
			Left,

			/// <summary>平面図モード時の垂直方向右寄せ</summary>
			Right
		}

		/// <summary>
		/// Unlike the other three enums, the section-view choice names its edges Lower and Upper
		/// rather than Left and Right.
		/// </summary>
		public enum ButtonArrangeSection {

			/// <summary>断面図モード時の垂直方向中心寄せ</summary>
			Center,

			/// <summary>断面図モード時の垂直方向下寄せ</summary>
			Lower,

			/// <summary>断面図モード時の垂直方向上寄せ</summary>
			Upper,
		}

		//-  fields

		/// <summary>パラメータコントローラー</summary>
		protected SpotPartsControl control;

		/// <summary>
		/// Command argument shared with the owning command. The fallback paths below read the
		/// selected tree tab, tree list, dialog, parts folder and rotation from it, so it must be
		/// assigned before those members run without a delegate.
		/// </summary>
		public SpotPartsCommandArg Arg;

		public string BackupSelectTreeDialogName;

		public PartsSheetFileTypes BackupDlgFileType;

		/// <summary>
		/// Carries a subclass's handle points together with the index of the selected one; the base
		/// GetHandlePointInfo returns null instead of an instance.
		/// </summary>
		public class HandlePointInfo {

			public System.Drawing.Point[] PointList;

			public int SelectedIndex;
		}

		//- events

		public event EventHandler ImageChanged;

		/// <summary>画像が変化したら呼び出されるイベント。値は使いません。</summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void raise_ImageChanged(object sender, EventArgs e) {
			// The null-conditional call makes raising the event a no-op when no handler is
			// attached; the same holds for the search-button event below.
			ImageChanged?.Invoke(sender, e);
		}

		/// <summary>The tree's search button was pressed (the owner opens the parts search).</summary>
		public event EventHandler PartsSearchButtonClicked;

		protected void raise_PartsSearchButtonClicked(object sender, EventArgs e) {
			PartsSearchButtonClicked?.Invoke(sender, e);
		}

		//- properties

		/// <summary>
		/// パラメータコントローラーの種類を返します。
		/// </summary>
		public virtual string CtrlType => "";

		public virtual bool IsDockStyleFill => false;

		//- methods

		/// <summary>
		/// 初期化処理を行います
		/// </summary>
		public virtual void OnInitializeCtrl() { }

		/// <summary>
		/// 終了処理を記述します
		/// </summary>
		public virtual void OnClosingCtrl() {
		}

		/// <summary>
		/// コマンド再開時の処理を記述します
		/// </summary>
		public virtual void OnReShowCtrl() { }

		/// <summary>
		/// コントローラーのパラメータを返します。
		/// </summary>
		public virtual SettingsProvider GetSpotPartsParameters() {
			// Returns null when no delegate is set, and GetPartsSpotInfo then treats the
			// CircleType flag as false.
			return control?.GetSpotPartsParameters();
		}

		/// <summary>
		/// コントローラーにパラメータを設定します。
		/// </summary>
		public virtual void SetSpotPartsParameters(SettingsProvider @params) {
			control?.SetSpotPartsParameters(@params);
		}

		/// <summary>
		/// コントローラーから連結部材を取得します。
		/// </summary>
		public virtual SettingsProvider GetChainedItems() {
			return control?.GetChainedItems();
		}

		/// <summary>
		/// プロパティデータを返します
		/// </summary>
		/// <returns></returns>
		public virtual PartsDatas GetProperties() {
			return control?.GetProperties();
		}

		/// <summary>
		/// 部材分類（ＪＩＳ、ＪＳ, MTA）を返します
		/// </summary>
		/// <returns></returns>
		public virtual string GetPartsCode() {
			// Null is returned only when there is no delegate; a null code from the delegate
			// becomes an empty string, so callers can tell a missing controller from a missing
			// code. GetPartsSubCode follows the same rule.
			if (control == null) return null;
			string s = control.GetPartsCode();
			if (s == null) s = "";
			return s;
		}

		/// <summary>
		/// 部材分類細（ＪＩＳ、ＪＳ, MTA）を返します
		/// </summary>
		/// <returns></returns>
		public virtual string GetPartsSubCode() {
			if (control == null) return null;
			string s = control.GetPartsSubCode();
			if (s == null) s = "";
			return s;
		}

		/// <summary>
		/// 部材分類（ＪＩＳ、ＪＳ, MTA）を設定します
		/// </summary>
		/// <returns></returns>
		public virtual void SetPartsCode(String value) {
			control?.SetPartsCode(value);
		}

		/// <summary>
		/// 部材分類細（ＪＩＳ、ＪＳ, MTA）を設定します
		/// </summary>
		/// <returns></returns>
		public virtual void SetPartsSubCode(String value) {
			control?.SetPartsSubCode(value);
		}

		/// <summary>
		/// 給排気口の［設定処理］アクティブ設定
		/// </summary>
		public virtual void SetSimulationDiffuser() {
			control?.SetSimulationDiffuser();
		}

		/// <summary>
		/// 編集時の［設定処理］アクティブ設定
		/// </summary>
		public virtual void SetEditData() {
			control?.SetEditData();
		}

		/// <summary>
		/// Rebroスクリプト連携で使用するパラメーター[OFM]を設定
		/// </summary>
		public virtual bool SetRebroScriptParameter(string paramID, string value) {
			// With no delegate the null-coalescing operator yields false.
			return control?.SetRebroScriptParameter(paramID, value) ?? false;
		}

		/// <summary>
		/// 回転の回転マトリックスをセットする。
		/// </summary>
		public virtual void SetRotateMatrix(Matrix matrix) {
			// Without a delegate the matrix is stored straight into Arg.RotateMatrix, the same
			// slot that ResetMatrix overwrites with the identity.
			if (control != null) {
				control.SetRotateMatrix(matrix);
			}
			else {
				Arg.RotateMatrix = matrix;
			}
		}

		/// <summary>
		/// 回転の初期値を取得する。
		/// これを使うと、[回転][↺][↻]ボタンを押し、[90度回転]を押した時に、
		/// あらかじめ決められた回転(ラジオボタンがONになっている)が実行される。
		/// </summary>
		public virtual Matrix GetDefaultMatrix() {

			// A delegate answers directly; otherwise the default comes from the spot info built by
			// GetPartsSpotInfo, including its tree-based adjustments.
			if (this.control != null) return this.control.GetDefaultMatrix();
			Matrix matrix = GetPartsSpotInfo().GetDefaultMatrix();

			return matrix;
		}

		/// <summary>
		/// 部材項目をロードする
		/// </summary>
		/// <returns></returns>
		public static PartsItem GetPartsItem(PartsFolder partsFolder, double[] sizeValues) {

			// Matches an item within the given folder by its size values.
			PartsItem partsItem = partsFolder.FindPartsItem(sizeValues);

			return partsItem;
		}

		/// <summary>
		/// 部材項目をロードする
		/// </summary>
		/// <returns></returns>
		protected PartsItem GetPartsItem(double[] sizeValues) {

			// Instance overload that searches Arg.SelectPartsFolder, the folder currently selected
			// in the command argument.
			PartsItem partsItem = GetPartsItem(Arg.SelectPartsFolder, sizeValues); ;

			return partsItem;
		}

		/// <summary>
		/// 部材項目をロードする
		/// </summary>
		/// <returns></returns>
		public virtual PartsItem GetPartsItem() {
			// Returns null with no delegate; GetPartsFolder, GetImage and the spot-info fallback
			// all start from this item.
			PartsItem partsItem = this.control?.GetPartsItem();

			return partsItem;
		}

		/// <summary>
		/// 部材Folderを返します
		/// </summary>
		/// <returns></returns>
		public virtual PartsFolder GetPartsFolder() {
			PartsItem partsItem = GetPartsItem();
			// No item means no folder; otherwise the folder is the item's own parent.
			if (partsItem == null) return null;
			return partsItem.ParentFolder;
		}

		/// <summary>
		/// 部材スポットデータを返します
		/// </summary>
		/// <returns></returns>
		public virtual PartsSpotInfo GetPartsSpotInfo() {
			// Fallback order is the delegate's spot info, then the current folder's SpotInfo, then
			// PartsSpotInfo.DefaultInfo. In this class with no delegate, GetPartsItem returns
			// null, so DefaultInfo is reached unless a subclass overrides GetPartsItem or
			// GetPartsFolder.
			if (control != null) return control.GetPartsSpotInfo();
			PartsFolder partsFolder = GetPartsFolder();
			PartsSpotInfo spotInfo = partsFolder?.SpotInfo;
			if (spotInfo == null) spotInfo = PartsSpotInfo.DefaultInfo;

			// PanelType特別期待値
			var isCircle = false;
			// CircleType is read only from the parameter set; a null set or an absent key leaves
			// isCircle false.
			var param = GetSpotPartsParameters();
			if (param != null && param.ContainsKey("CircleType")) {
				isCircle = param.GetBoolean("CircleType", false);
			}
			var arg = Arg;
			// The adjustments below assign into the spot-info object obtained above, and they run
			// only when a tree list is selected.
			if (arg.SelectTreeList != null) {
				// The circle-duct tab sets PanelTypeHeight to 3 unless the list is CircleVAV or
				// CircleCAV, which the later block decides. The second circle tab and
				// PolygonCardboardDuct also set 3, while ConnectingDuct changes AlignmentIndex to
				// 9 and leaves the height alone.
				if (arg.SelectTreeTab.CmdID == "TabCircleDuct" && Arg.SelectTreeList.CmdID != "CircleVAV" && Arg.SelectTreeList.CmdID != "CircleCAV") {
					spotInfo.PanelTypeHeight = 3;
				} else if (Arg.SelectTreeTab.CmdID == "TabCircleDuct2") {
					spotInfo.PanelTypeHeight = 3;
				} else if (Arg.SelectTreeList.CmdID == "PolygonCardboardDuct") {
					spotInfo.PanelTypeHeight = 3;
				} else if (Arg.SelectTreeList.CmdID == "ConnectingDuct") {
					//チャンバーはスポット時に天端基準でない事
					spotInfo.AlignmentIndex = 9;
				}
				// This block runs after the chain above, so for CircleVAV or CircleCAV the
				// CircleType flag decides the height: true gives 3 and false gives 1. For example,
				// with tab TabCircleDuct, list CircleVAV and CircleType absent, the first branch
				// is skipped, no other branch matches, and this block sets 1.
				if (Arg.SelectTreeList.CmdID == "CircleVAV" || Arg.SelectTreeList.CmdID == "CircleCAV") {
					if (isCircle) {
						spotInfo.PanelTypeHeight = 3;
					} else {
						spotInfo.PanelTypeHeight = 1;
					}
				}
			}
			return spotInfo;
		}

		/// <summary>
		/// [寸法]が変更可能かどうかを返す。
		/// </summary>
		/// <returns></returns>
		public virtual bool IsChangeSize() {
			// Fallbacks differ per member: size change defaults to true, while the parametric and
			// rotation queries below default to false.
			return this.control?.IsChangeSize() ?? true;
		}

		/// <summary>
		/// [寸法]が変更可能かどうかを返す。
		/// </summary>
		/// <returns></returns>
		public virtual bool IsParametric() {
			return this.control?.IsParametric() ?? false;
		}

		/// <summary>
		/// [回転]が変更可能かどうかを返す。
		/// </summary>
		/// <returns></returns>
		public virtual bool IsPartsRotate() {
			return this.control?.IsPartsRotate() ?? false;
		}

		/// <summary>
		/// なし（ノンアグリゲート）項目名を返す。
		/// 通常のダンパー等に対し、アタッチメントケースでは「なし」の記号は抑制記号とする必要がある
		/// ことから、本クラス以下でこのメソッドをオーバーライドしている。
		/// </summary>
		/// <returns></returns>
		public virtual string GetNonAggregate() {
			return this.control != null ? this.control.GetNonAggregate() : "";
		}

		/// <summary>
		/// 標準パラメーターの値をデータベースからロードします。
		/// [共通]、[取り付け方向]、[位置]、[フランジ]、[部材の回転]、[給排気口]
		/// </summary>
		public virtual void AcquireParameters(string prmKey) {
			this.control?.AcquireParameters(prmKey);
		}

		/// <summary>
		/// パラメータを一時保存のためテンポラリファイルに更新します。
		/// </summary>
		public virtual void UpdateParameters(string prmKey) {
			// Saving is skipped when validation reports any error item, so this call writes no
			// invalid values to the temporary parameter store.
			if (this.IsValid().Count > 0) {
				return;
			}
			this.control?.UpdateParameters(prmKey);
		}

		/// <summary>
		/// 単線の配管要素を作成するコマンドかどうかを返します。
		/// </summary>
		/// <returns></returns>
		public virtual SpotPartsCommandArg.SingleTypes GetSingleType() {
			return this.control?.GetSingleType() ?? SpotPartsCommandArg.SingleTypes.None;
		}

		/// <summary>
		/// パラメータの値が正しいかどうかをチェックし、
		/// エラーの場合、エラーの項目名の一覧を返します。
		/// </summary>
		/// <returns></returns>
		public virtual StringCollection IsValid() {
			// An empty collection means valid, so with no delegate the base reports no errors.
			return this.control != null ? this.control.IsValid() : new StringCollection();
		}

		/// <summary>
		/// 画像の相当path（使用する場合はオーバーライドしてください）
		/// </summary>
		/// <returns></returns>
		public virtual string GetImagePath() {
			// Builds a key such as "\Ctrl\Foo.Bar" from a tree CtrlClass Foo and CmdID Bar; with
			// no tree list selected the key stays empty. GetImage then joins the folder, this key
			// and ".png".
			string s = "";
			var tree = Arg.SelectTreeList;
			if (tree != null) {
				var cmdID = tree.CmdID;
				s = "\\Ctrl\\" + tree.CtrlClass + "." + cmdID;
			}
			return s;
		}

		/// <summary>
		/// 編集モードの時に、編集モードが変更になった。変更(例：何かのボタンをクリック）
		/// これは、部材の編集モードを[コントロール]に反映させるために処理をする。
		/// </summary>
		public virtual void PartsEditModeChanged() {
			this.control?.PartsEditModeChanged();
		}

		/// <summary>
		/// トップ画像を返す。（私有。使用不可）
		/// </summary>
		/// <returns></returns>
		public virtual Image GetPreviewImage(int w, int h) {
			this.control?.GetPreviewImage(w, h);
			return null;
		}

		/// <summary>
		/// 部材ファイル(*.xml)を格納するフォルダフルパスを返します。
		/// </summary>
		/// <returns></returns>
		public virtual string GetTreeFolderFullPath() {
			return this.control != null ? this.control.GetTreeFolderFullPath() : "";
		}

		/// <summary>
		/// デフォルト値をArgにセットして、コンボボックス・バリューボックス
		/// などの設定に使う
		/// </summary>
		/// <returns></returns>
		public virtual void SetArgDefault() {
		}

		/// <summary>
		/// SetArgDefaultへデフォルト値を設定する前に必要な処理を行います。
		/// 地域対応で使います。
		/// </summary>
		/// <returns></returns>
		public virtual void ClearBeforeSelect() {
			this.control?.ClearBeforeSelect();
		}

		/// <summary>
		/// ダクト段ボール箱がチェックされているかを返す。
		/// </summary>
		/// <returns></returns>
		public virtual bool GetDiffuserBoxChecked() {
			return this.control?.GetDiffuserBoxChecked() ?? false;
		}

		/// <summary>
		/// ダクト段ボール箱種類を返す。
		/// </summary>
		/// <returns></returns>
		protected PartsItem GetDiffuserBoxPartsItem(bool isCardboard, double[] sizeValues) {

			// Chooses the cardboard or regular box folder ID for the selected language, resolves
			// it through Arg.LoadPartsSheets, and then matches sizes in that folder.
			var partsItem = GetPartsItem(Arg.LoadPartsSheets.GetPartsFolder(GetDiffuserBoxPartsID(isCardboard, Arg.SelectedLanguage)), sizeValues);

			return partsItem;
		}

		/// <summary>
		/// ダクト段ボール箱種類を返す。
		/// </summary>
		/// <returns></returns>
		public virtual PartsItem GetDiffuserBoxPartsItem() {
			return this.control?.GetDiffuserBoxPartsItem();
		}

		/// <summary>
		/// ダクト段ボール箱のオフセット値を返す
		/// </summary>
		public virtual Point GetDiffuserBoxOffset() {
			return this.control != null ? this.control.GetDiffuserBoxOffset() : Point.Empty;
		}

		/// <summary>
		/// 接続モードであるかを返します。
		/// </summary>
		/// <returns></returns>
		public virtual bool IsConnectMode() {
			return this.control?.IsConnectMode() ?? false;
		}

		/// <summary>
		/// 接続点の数を返します。
		/// </summary>
		/// <returns></returns>
		public virtual int GetConnectItemCount() {
			// With no delegate, two connection points are assumed, and the alignment index below
			// defaults to 1.
			return this.control?.GetConnectItemCount() ?? 2;
		}

		/// <summary>
		/// 接続方法を返します。
		/// </summary>
		/// <returns></returns>
		public virtual int GetConnectAlignmentIndex() {
			return this.control?.GetConnectAlignmentIndex() ?? 1;
		}

		/// <summary>
		/// 左側面チェックオンの場合、左側面とすることに対する反転代があるかを示す
		/// </summary>
		/// <returns></returns>
		public virtual bool IsReverseLeftSide() {
			return this.control?.IsReverseLeftSide() ?? false;
		}

		/// <summary>
		/// 選択した点をセットする
		/// </summary>
		/// <param name="points"></param>
		/// <param name="baseVector"></param>
		/// <param name="ductParam"></param>
		public virtual void SelectedConnectPoints(List<Point> points, Point baseVector, SettingsProvider ductParam) {
			this.control?.SelectedConnectPoints(points, baseVector, ductParam);
		}

		/// <summary>
		/// 選択を変更した時
		/// </summary>
		/// <param name="item">設定した連結部品</param>
		/// <param name="no">連結部品の連結要素部品番号</param>
		/// <param name="baseVector"></param>
		/// <param name="normal"></param>
		/// <param name="ductParam"></param>
		public virtual bool SelectedEntity(ChainedItem item, int no, Point baseVector, Point normal, SettingsProvider ductParam) {
			// Without a delegate the selection is reported as true.
			return this.control?.SelectedEntity(item, no, baseVector, normal, ductParam) ?? true;
		}

		/// <summary>
		/// 接続点を新規に作成する時の方向ベクトルを返します。
		/// </summary>
		/// <returns></returns>
		public virtual Point GetConnectDefaultVector() {
			// With no delegate the default direction is the X unit vector.
			return this.control != null ? this.control.GetConnectDefaultVector() : Point.XVector;
		}

		/// <summary>
		/// XY寸法の4本が表示されているか
		/// </summary>
		public virtual bool UseConnectAnglePitchXY() {
			return this.control?.UseConnectAnglePitchXY() ?? true;
		}

		/// <summary>
		/// 経路情報作成時のデータ取得前に実行する処理
		/// </summary>
		/// <returns></returns>
		public virtual bool GetRouteInfomationTextCreateData(Viewport viewport, DbEntity entity, RouteInfomationTextCreateArg arg) {
			// Without a delegate this returns false.
			return this.control?.GetRouteInfomationTextCreateData(viewport, entity, arg) ?? false;
		}

		/// <summary>
		/// 余剰パートの「検索対象」、「検索リスト」をセットする。
		/// </summary>
		public virtual void SetLibraryMsg() {
			this.control?.SetLibraryMsg();
		}

		//*****************************************************************
		public virtual void GetSpotPartsCreateArg(SpotPartsCreateArg arg) {
			// Lets the delegate fill the creation argument; without a delegate, arg is left as
			// passed.
			this.control?.GetSpotPartsCreateArg(arg);
		}

		/// <summary>
		/// 寸法交換処理の結果を
		/// </summary>
		public virtual bool IsDuctSwapWH() {
			// Only edit mode can report a swap. The edited entity must be a DuctJoint whose
			// IsSizeSwap is true; any other entity type gives false.
			if (!Arg.IsEdit) return false;
			var edit = Arg.EditSelectEntityBase as DuctJoint;
			if (edit != null) {
				if (edit.IsSizeSwap()) return true;
			}
			return false;
		}

		/// <summary>
		/// パーツのプレビュー図を返す
		/// </summary>
		public virtual Image GetButtonImage() {
			return null;
		}

		public virtual void OnShownCtrl() {
		}

		/// <summary>
		/// 給排気口の場合は「部材分類」「部材分類細」のTextBoxを非活性にする
		/// </summary>
		public virtual void SetPartsCodeAndPartsSubCodeDisabledForAirVolume(bool isDisnabled) {
			this.control?.SetPartsCodeAndPartsSubCodeDisabledForAirVolume(isDisnabled);
		}

		public virtual HandlePointInfo GetHandlePointInfo() {
			return null;
		}

		public virtual string GetIfc4EntityClass() {
			return null;
		}

		public virtual Dictionary<string, StemLinkProperties.PropertyLinkStemCode> GetStemLinkProperties() {
			// Returns null when no delegate is set.
			return this.control?.GetStemLinkProperties();
		}

		//- helpers

		/// <summary>
		/// ロードされている部材項目から標準値のダクトの場合は標準気量を、丸形又は全高さしか指定が無い場合は全高さを返す
		/// </summary>
		/// <param name="partsItem"></param>
		/// <returns></returns>
		protected double GetDefDiffuserAirVolume(PartsItem partsItem) {
			// The diffuser helpers here only forward, either to Arg or to SpotPartsCommandArg's
			// static formatters, with one overload for a diameter and one for width and height.
			return Arg.GetDefDiffuserAirVolume(partsItem);
		}

		protected string GetDiffuserSurfaceAreaText(double d) {
			return SpotPartsCommandArg.GetDiffuserSurfaceAreaTextD(d);
		}

		protected string GetDiffuserSurfaceAreaText(double w, double h) {
			return SpotPartsCommandArg.GetDiffuserSurfaceAreaTextWH(w, h);
		}

		protected string GetDiffuserSurfaceAreaText(PartsItem partsItem) {
			return Arg.GetDiffuserSurfaceAreaText(partsItem);
		}

		protected string GetDefDiffuserApertureRatio(PartsItem partsItem) {
			return Arg.GetDefDiffuserApertureRatio(partsItem);
		}

		/// <summary>
		/// simTxtに正しい値が入っているかどうか
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		protected bool IsValidSimulationDiffuser(string value) {
			// Empty input is accepted, so the field may be left blank.
			if (value == "") return true;

			double v = StringConvert.ToDouble(value);
			if (v < 0) return false;

			// Rejects text that does not round-trip through double.ToString. "1.5" passes, but
			// "1.0" parses to 1 and prints as "1", so it is refused instead of being stored as a
			// value that looks different.
			if (v.ToString() != value) {
				// 少数以下の文字が入力されていない場合に、valueの値が無視されて、見た目と異なるデータで登録されてしまうため
				return false;
			}

			return true;
		}

		/// <summary>
		/// IDを返す
		/// </summary>
		/// <param name="isCardboard"></param>
		/// <param name="language"></param>
		public static PartsID GetDiffuserBoxPartsID(bool isCardboard, SpotPartsTreeLanguage language) {

			// The flag chooses between the cardboard box folder ID and the regular box folder ID
			// for the given language.
			if (isCardboard) {
				return PartsID.GetDuctCardboardBoxFolderPartsID(language);
			}
			else {
				return PartsID.GetDuctBoxFolderPartsID(language);
			}
		}

		/// <summary>
		/// 画像一枚を作成する
		/// </summary>
		/// <param name="folder">'\'まで含む</param>
		/// <param name="key"></param>
		/// <returns></returns>
		protected Image CreatePartsParameterImage(string folder, string key) {
			// The path is joined by plain concatenation, so the folder must end with a backslash.
			// A missing file or any exception while loading gives null.
			Image img = null;
			try {
				var path = folder + key + ".png";
				if (System.IO.File.Exists(path)) {
					img = DpiHelper.ToDevice(Image.FromFile(path));
				}
			}
			catch (Exception) {
				img = null;
			}
			return img;
		}

		/// <summary>
		/// 部材パラメータファイル用のImageが存在するかどうか
		/// </summary>
		/// <param name="folder"></param>
		/// <param name="key">PartsItem.ID</param>
		/// <returns></returns>
		protected bool ExistPartsParameterImage(string folder, string key) {
			// Uses the same path rule as CreatePartsParameterImage but only checks existence; any
			// exception counts as absent.
			try {
				var path = folder + key + ".png";
				if (System.IO.File.Exists(path)) {
					return true;
				}
			}
			catch (Exception) {
			}
			return false;
		}

		/// <summary>
		/// データベースから画像を読み込む
		/// </summary>
		/// <returns></returns>
		public Image GetImage() {
			// 基本パスを取得
			string key = GetImagePath();
			// フォルダパスを作成
			string folder = Directories.Parts.ProgramImages;
			// 部材項目の場合はプラグイン内パーツフォルダの"Images"
			var partsItem = GetPartsItem();
			// A loaded parts item redirects the lookup to an Images subfolder of that item's
			// program path; otherwise the shared program images directory is used.
			if (partsItem != null) {
				folder = partsItem.GetPartsProgramPath() + "Images" + "\\";
			}

			// 画像を作成
			var image = CreatePartsParameterImage(folder, key);

			return image;
		}

		/// <summary>
		/// 回転をリセットする
		/// </summary>
		public void ResetMatrix() {
			// Writes Arg directly even when a delegate exists, unlike SetRotateMatrix.
			var matrix = Matrix.Identity;
			Arg.RotateMatrix = matrix;
		}

		/// <summary>
		/// 保存された回転マトリックスを返す。
		/// </summary>
		/// <returns></returns>
		public bool LoadRotateMatrix(PartsID partsID, ref Matrix matrix) {
			// Without a parts ID there is no key to build, so false is returned before any lookup.
			if (partsID == null) return false;

			//************************************************
			// （同期修正）単線記号を作成する場合、「受け口・長さ計算設定」での回転が有効となるよう修正 
			//************************************************
			var keyName = "単線記号[部材]";
			// Both single-line symbol dialog names, and the generic symbol dialog below, share one
			// key made from Arg.ParametersKeyList plus ".Rotate" instead of a per-folder key. The
			// result is TryParse's return value.
			if ((Arg.SelectTreeDialog.Name == keyName) ||
				(Arg.SelectTreeDialog.Name == "電気単線記号[部材]")) {
				return Matrix.TryParse(
					TemporaryParameters.GetString(Arg.ParametersKeyList + ".Rotate", ""), ref matrix);
			}
			// 汎用記号[部材]も回転の引き渡しが必要
			else if (Arg.SelectTreeDialogName == "汎用記号[部材]") {
				return Matrix.TryParse(
					TemporaryParameters.GetString(Arg.ParametersKeyList + ".Rotate", ""), ref matrix);
			}
			else if (Arg.IsUserPartsTab) {
				//------------------------------------------------
				// 自社部材の時はユーザ部材の回転保存キーを引く
				//------------------------------------------------
				SpotPartsTreeItem treeItem = null;
				// User-parts tabs look up the tree item in the registry that matches the dialog
				// file type; a file type not listed here leaves treeItem null.
				switch (Arg.DlgFileType) {
					case PartsSheetFileTypes.System:
						treeItem = SpotPartsTreeItemsSystem.FindParts(partsID.FolderFullID);
						break;

					case PartsSheetFileTypes.UserLocal:
						treeItem = SpotPartsTreeItemsUserLocal.FindParts(partsID.FolderFullID);
						break;

					case PartsSheetFileTypes.UserSharing:
						treeItem = SpotPartsTreeItemsUserSharing.FindParts(partsID.FolderFullID);
						break;

					case PartsSheetFileTypes.Maker:
						treeItem = SpotPartsTreeItemsMakerLocal.FindParts(partsID.FolderFullID);
						break;

					case PartsSheetFileTypes.MakerSharing:
						treeItem = SpotPartsTreeItemsMakerSharing.FindParts(partsID.FolderFullID);
						break;
				}

				SpotPartsTree tree;
				// When the tree item and its parent tree are both found, the key is the tree's
				// FullPath plus ".Rotate"; otherwise the folder-ID key below is used.
				if (treeItem != null) {
					tree = treeItem.Parent;
					if (tree != null) {
						return Matrix.TryParse(
							TemporaryParameters.GetString(
							tree.FullPath + ".Rotate", ""), ref matrix);
					}
				}
				return Matrix.TryParse(
					TemporaryParameters.GetString(
					partsID.FolderFullID + ".Rotate", "")
				, ref matrix);
			}

			// Every other case uses the parts folder's full ID plus ".Rotate".
			return Matrix.TryParse(
				TemporaryParameters.GetString(partsID.FolderFullID + ".Rotate", "")
			, ref matrix);
		}

		/// <summary>
		/// ValueBoxのアイテムをセットする
		/// </summary>
		/// <param name="valueBox"></param>
		public static void SetComboBoxItem(ValueBox valueBox, string key, double defaultValue) {

			// パラメータから初期設定値を取得
			var item = ValleLia.Application.SpotPartsComboBoxValue[key];

			// Combo値を作成
			for (double d = item.Min; d <= item.Max; d += item.Pitch) {
				// Adds Min, Min+Pitch and so on while the value is not above Max: Min 0, Max 1,
				// Pitch 0.25 adds 0, 0.25, 0.5, 0.75 and 1. Pitch must be positive for the loop to
				// end. Repeated addition can drift, so Max may be skipped with steps such as 0.1.
				// Items are appended to any already present.
				valueBox.Items.Add(d);
			}

			// 初期値を取る
			valueBox.ValueDouble = defaultValue;
		}

		/// <summary>
		/// ValueBoxのアイテムをセットする
		/// </summary>
		/// <param name="valueBox"></param>
		public static void SetComboBoxItem(ValueBox valueBox, string key) {

			// パラメータから初期設定値を取得
			var item = ValleLia.Application.SpotPartsComboBoxValue[key];

			// Combo値を作成
			for (double d = item.Min; d <= item.Max; d += item.Pitch) {
				// Uses the same range rule as above; the key-only overloads then select the
				// table's Default instead of a caller value.
				valueBox.Items.Add(d);
			}

			// 初期値を取る
			valueBox.ValueDouble = item.Default;
		}

		/// <summary>
		/// ComboBoxWithUnitのアイテムをセットする
		/// </summary>
		/// <param name="comboBox"></param>
		public static void SetComboBoxItem(ComboBoxWithUnit comboBox, string key, double defaultValue) {

			// パラメータから初期設定値を取得
			var item = ValleLia.Application.SpotPartsComboBoxValue[key];

			// Combo値を作成
			for (double d = item.Min; d <= item.Max; d += item.Pitch) {
				// Uses the same loop and default rule, applied to ComboBoxWithUnit.
				comboBox.Items.Add(d);
			}

			// 初期値を取る
			comboBox.ValueDouble = defaultValue;
		}

		/// <summary>
		/// ComboBoxWithUnitのアイテムをセットする
		/// </summary>
		/// <param name="comboBox"></param>
		public static void SetComboBoxItem(ComboBoxWithUnit comboBox, string key) {

			// パラメータから初期設定値を取得
			var item = ValleLia.Application.SpotPartsComboBoxValue[key];

			// Combo値を作成
			for (double d = item.Min; d <= item.Max; d += item.Pitch) {
				comboBox.Items.Add(d);
			}

			// 初期値を取る
			comboBox.ValueDouble = item.Default;
		}

		/// <summary>
		/// ComboBoxWithHeadlineのアイテムをセットする
		/// </summary>
		/// <param name="comboBox"></param>
		public static void SetComboBoxItem(ComboBoxWithHeadline comboBox, string key, double defaultValue) {

			// パラメータから初期設定値を取得
			var item = ValleLia.Application.SpotPartsComboBoxValue[key];

			// Combo値を作成
			for (double d = item.Min; d <= item.Max; d += item.Pitch) {
				// Uses the same loop and default rule, applied to ComboBoxWithHeadline.
				comboBox.Items.Add(d);
			}

			// 初期値を取る
			comboBox.ValueDouble = defaultValue;
		}

		/// <summary>
		/// ComboBoxWithHeadlineのアイテムをセットする
		/// </summary>
		/// <param name="comboBox"></param>
		public static void SetComboBoxItem(ComboBoxWithHeadline comboBox, string key) {

			// パラメータから初期設定値を取得
			var item = ValleLia.Application.SpotPartsComboBoxValue[key];

			// Combo値を作成
			for (double d = item.Min; d <= item.Max; d += item.Pitch) {
				comboBox.Items.Add(d);
			}

			// 初期値を取る
			comboBox.ValueDouble = item.Default;
		}

		/// <summary>
		/// すべてのコントロールを強制レイアウトします
		/// </summary>
		/// <param name="controls"></param>
		public void PerformLayoutOfControls(Control.ControlCollection controls) {
			// Only GroupBox and Panel are handled, and every other control is skipped. Group boxes
			// are descended into without their own PerformLayout, while panels are laid out first
			// and then descended into. Inside the loop, the variable named control hides the field
			// of the same name.
			if (controls == null) return;
			foreach (Control control in controls) {
				GroupBox groupBox = control as GroupBox;
				if (groupBox != null) {
					PerformLayoutOfControls(groupBox.Controls);
					continue;
				}
				Panel panel = control as Panel;
				if (panel != null) {
					panel.PerformLayout();
					PerformLayoutOfControls(panel.Controls);
					continue;
				}
			}
		}

		/// <summary>
		/// Controlsを強制レイアウトします
		/// </summary>
		public void PerformLayoutOfControls() {
			// Starts the recursion from this control's own direct children.
			PerformLayoutOfControls(Controls);
		}
		
		/// <summary>
		/// アンマネージリソースの解放
		/// </summary>
		/// <param name="disposing"></param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing) {
			// base.Dispose runs on both paths; the finally keeps it running even if work placed in
			// the managed-disposal try block throws.
			if (disposing) {
				try {
				}
				finally {
					base.Dispose(disposing);
				}
			}
			else {
				base.Dispose(disposing);
			}
		}
	}
}
