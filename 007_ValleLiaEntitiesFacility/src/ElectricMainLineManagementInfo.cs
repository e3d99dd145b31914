/*
 * Wraps main line management info from the tools layer as a system entity and looks up main lines
 * and their branches by board ID and main line ID. Lookups go through FindMainLine and return
 * clones. The string getters return an empty string for a missing branch or a null field.
 * SetElectricMainLineManagementInfo skips equal input; otherwise it calls Backup and copies the
 * new values in, and unlike the board entities it does not copy them into the database. Clone,
 * Copy, Read and Write use the same order as the other system entities: base data first, then the
 * wrapped info.
 */
using System;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 主幹管理情報を提供するシステムエンティティです。
	/// これはレイヤ情報を管理するシステムエンティティを継承して作成されています。
	/// </summary>
	[Serializable()]
	public class ElectricMainLineManagementInfo : SystemEntity
	{
		/// <summary>
		/// Changed only in place, by the setter, Copy and Read; lookups return clones of its items.
		/// </summary>
		private ValleLia.Tools.ElectricMainLineManagementInfo electricMainLineManagementInfo;

		/// <summary>
		/// 主幹管理情報を提供するシステムエンティティの新しいインスタンスを初期化します。
		/// </summary>
		public ElectricMainLineManagementInfo()
		{
			this.electricMainLineManagementInfo = new ValleLia.Tools.ElectricMainLineManagementInfo();
		}

		/// <summary>
		/// 配管は直角にルート化できますか？
		/// </summary>
		public bool RightAngleRouting
		{
			get
			{
				// Read from the held info on each call, so it reflects the most recent set or
				// read.
				return this.electricMainLineManagementInfo.RightAngleRouting;
			}
		}
		/// <summary>
		/// 主幹管理情報の内容の複製を取得します。
		/// </summary>
		/// <returns>主幹管理情報複製。</returns>
		public ValleLia.Tools.ElectricMainLineManagementInfo GetElectricMainLineManagementInfo()
		{
			// Returns a clone so that callers cannot edit the held info.
			return this.electricMainLineManagementInfo.Clone();
		}

		/// <summary>
		/// 主幹管理情報の内容を設定します。
		/// </summary>
		/// <param name="info">主幹管理情報。</param>
		/// <returns>情報編集が許可された場合は｢真｣、編集が拒否された場合は｢偽｣。</returns>
		public bool SetElectricMainLineManagementInfo(ValleLia.Tools.ElectricMainLineManagementInfo info)
		{
			// Equal input returns false before Backup is called, so an unchanged value leaves the
			// entity untouched.
			if (this.electricMainLineManagementInfo.Equals(info))
				return false;
			//
			// このシステムエンティティを｢アクセスが可能｣から｢読み込み専用｣に変更する。
			//
			this.Backup();

			//
			// このシステムエンティティに情報を設定する。
			//
			this.electricMainLineManagementInfo.Copy(info);
			return true;
		}

		/// <summary>
		/// 主幹情報を取得する。
		/// </summary>
		/// <param name="boardID">所属先分電盤IDです。</param>
		/// <param name="mainLineID">配線管理IDです。</param>
		/// <returns>主幹情報。</returns>
		public ElectricMainLineManagementInfoMainLineItem GetMainLine(uint boardID, uint mainLineID)
		{
			// A miss gives null, which is passed back as is; a match is cloned so the caller
			// cannot change the held item.
			ElectricMainLineManagementInfoMainLineItem item = this.electricMainLineManagementInfo.FindMainLine(boardID, mainLineID);
			if (item == null)
				return null;
			return item.Clone();
		}

		/// <summary>
		/// 支線情報を取得する。
		/// </summary>
		/// <param name="boardID">所属先分電盤IDです。</param>
		/// <param name="mainLineID">配線管理IDです。</param>
		/// <param name="index">0から始まる添字。支線数のプロパティから得られる値より小さい値が指定できます。</param>
		/// <returns>支線情報。</returns>
		public ElectricMainLineManagementInfoBranchItem GetBranch(uint boardID, uint mainLineID, int index)
		{
			ElectricMainLineManagementInfoMainLineItem mainLineItem = this.electricMainLineManagementInfo.FindMainLine(boardID, mainLineID);
			if (null == mainLineItem)
				return null;
			// Checks the upper bound of the index. For example, with three branches, index 3
			// returns null instead of reading past the list.
			if (index >= mainLineItem.Branches.Count)
				return null;
			// The index counts from 0, and the chosen branch is cloned before it is returned.
			return mainLineItem.Branches[index].Clone();
		}

		/// <summary>
		/// 純正結果図－支線を取得する。
		/// </summary>
		/// <param name="boardID">所属先分電盤IDです。</param>
		/// <param name="mainLineID">配線管理IDです。</param>
		/// <param name="index">0から始まる添字。支線数のプロパティから得られる値より小さい値が指定できます。</param>
		/// <returns>支線情報。</returns>
		public string GetBranchNumber(uint boardID, uint mainLineID, int index)
		{
			// Each string getter fetches a cloned branch through GetBranch and returns an empty
			// string when the branch is missing or the field is null, so callers never receive
			// null.
			ElectricMainLineManagementInfoBranchItem item = this.GetBranch(boardID, mainLineID, index);
			if (null == item)
				return "";
			if (null == item.Number)
				return "";
			return item.Number;
		}

		/// <summary>
		/// 純正結果図－材質を取得する。
		/// </summary>
		/// <param name="boardID">所属先分電盤IDです。</param>
		/// <param name="mainLineID">配線管理IDです。</param>
		/// <param name="index">0から始まる添字。支線数のプロパティから得られる値より小さい値が指定できます。</param>
		/// <returns>支線情報。</returns>
		public string GetMaterial(uint boardID, uint mainLineID, int index)
		{
			// Same pattern as GetBranchNumber, applied to the material field.
			ElectricMainLineManagementInfoBranchItem item = this.GetBranch(boardID, mainLineID, index);
			if (null == item)
				return "";
			if (null == item.Material)
				return "";
			return item.Material;
		}

		/// <summary>
		/// 純正結果図－サイズを取得する。
		/// </summary>
		/// <param name="boardID">所属先分電盤IDです。</param>
		/// <param name="mainLineID">配線管理IDです。</param>
		/// <param name="index">0から始まる添字。支線数のプロパティから得られる値より小さい値が指定できます。</param>
		/// <returns>支線情報。</returns>
		public string GetSize(uint boardID, uint mainLineID, int index)
		{
			ElectricMainLineManagementInfoBranchItem item = this.GetBranch(boardID, mainLineID, index);
			if (null == item)
				return "";
			if (null == item.Size)
				return "";
			return item.Size;
		}

		/// <summary>
		/// 純正結果図－電線管を取得する。
		/// </summary>
		/// <param name="boardID">所属先分電盤IDです。</param>
		/// <param name="mainLineID">配線管理IDです。</param>
		/// <param name="index">0から始まる添字。支線数のプロパティから得られる値より小さい値が指定できます。</param>
		/// <returns>支線情報。</returns>
		public string GetPipe(uint boardID, uint mainLineID, int index)
		{
			ElectricMainLineManagementInfoBranchItem item = this.GetBranch(boardID, mainLineID, index);
			if (null == item)
				return "";
			if (null == item.Pipe)
				return "";
			return item.Pipe;
		}

		/// <summary>
		/// 識別子を取得します。
		/// </summary>
		public override string EntityType
		{
			get { return "Facility.ElectricMainLineManagementInfo.ElectricMainLineManagementInfo"; }
		}

		/// <summary>
		/// クローンを作成する。
		/// </summary>
		/// <returns></returns>
		public override ValleLia.Databases.DbEntity Clone()
		{
			ElectricMainLineManagementInfo e = new ElectricMainLineManagementInfo();
			// The new entity has its own wrapped info, which Copy fills with this entity's values.
			e.Copy(this);

			return e;
		}

		/// <summary>
		/// このエンティティを指定されたエンティティからコピーする。
		/// </summary>
		/// <param name="sourceEntity">コピー元エンティティ。</param>
		public override void Copy(ValleLia.Databases.DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);

			// If the source is another type, only the base part is copied.
			global::ValleLia.Entities.Facility.ElectricMainLineManagementInfo src = sourceEntity as global::ValleLia.Entities.Facility.ElectricMainLineManagementInfo;

			if (null != src)
			{
				this.electricMainLineManagementInfo.Copy(src.electricMainLineManagementInfo);
			}
		}

		/// <summary>
		/// このオブジェクトに指定したディクショナリから情報を読み込ませる。
		/// </summary>
		/// <param name="reader">ディクショナリリーダ。</param>
		public override void Read(DictionaryReader reader)
		{
			//
			// システムエンティティの情報を読み込む。
			//
			base.Read(reader);

			//
			// 主幹管理情報を読み込む。
			//
			this.electricMainLineManagementInfo.Read(reader, "");
		}

		/// <summary>
		/// このオブジェクトの情報を指定したディクショナリに書き込む。
		/// </summary>
		/// <param name="writer">ディクショナリライタ。</param>
		public override void Write(DictionaryWriter writer)
		{
			//
			// システムエンティティの情報を書き込む。
			//
			base.Write(writer);

			//
			// 主幹管理情報を書き込む。
			//
			this.electricMainLineManagementInfo.Write(writer, "");
		}
	}
}
