/*
 * Keeps a wiring hidden-line setting as a database entity and mirrors it into the database's own
 * WiringHiddenLineSetting. Each mirror also flags draw entities for update, and it happens when
 * the setting is set, when the entity is added and when it is restored. Copy, Read and Write carry
 * the setting along with the base state, and Get hands out the result of Clone rather than the
 * held object.
 */
using ValleLia.Databases;
using ValleLia.Tools;
using System;
using static ValleLia.Databases.DbEntity;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 配線隠線設定 の概要の説明です。
	/// </summary>
	[Serializable()]
	public class WiringHiddenLineSetting : SystemEntity
	{
		/// <summary>
		/// Created in the constructor; Set, Copy and Read change it in place, and the reference is
		/// never replaced.
		/// </summary>
		private Tools.WiringHiddenLineSetting wiringHiddenLineSetting;

		#region constructor

		public WiringHiddenLineSetting()
		{
			this.wiringHiddenLineSetting = new Tools.WiringHiddenLineSetting();
		}

		#endregion
		#region method

		public Tools.WiringHiddenLineSetting Get()
		{
			var setting = this.wiringHiddenLineSetting.Clone();
			return setting;
		}

		/// <summary>
		/// A null argument is ignored. Backup runs before the change, and the new value is then
		/// pushed to the database and a redraw flagged.
		/// </summary>
		public void Set( WiringHiddenLineSetting setting )
		{
			if (setting == null) 
				return;

			this.Backup();

			this.wiringHiddenLineSetting.Copy( setting.wiringHiddenLineSetting );
			Tools.WiringHiddenLineSetting widingHiddenLineSetting = this.wiringHiddenLineSetting;
			this.Database.WiringHiddenLineSetting.Copy(widingHiddenLineSetting);
			this.Database.SetUpdateDrawEntity();
		}
		public void Set(Tools.WiringHiddenLineSetting wiringHiddenLineSetting)
		{
			// Same as the overload above, but without a null check on the argument.
			this.Backup();

			this.wiringHiddenLineSetting.Copy(wiringHiddenLineSetting);
			Tools.WiringHiddenLineSetting widingLineDisplaySetting = this.wiringHiddenLineSetting;
			this.Database.WiringHiddenLineSetting.Copy(widingLineDisplaySetting);
			this.Database.SetUpdateDrawEntity();
		}

		#endregion

		#region EntityType

		public override string EntityType
		{
			get { return "Facility.WiringHiddenLineSetting.WiringHiddenLineSetting"; }
		}

		#endregion

		#region clone, copy

		/// <summary>
		/// このオブジェクトの複製を作る
		/// </summary>
		public override DbEntity Clone()
		{
			var newEntity = new WiringHiddenLineSetting();
			newEntity.Copy(this);
			return newEntity;
		}

		/// <summary>
		/// 持っている情報を元に、複写する。
		/// </summary>
		public override void Copy( DbEntity sourceEntity )
		{
			base.Copy(sourceEntity);

			WiringHiddenLineSetting sourceItem = sourceEntity as WiringHiddenLineSetting;
			if (sourceItem != null)
			{
				this.wiringHiddenLineSetting.Copy( sourceItem.wiringHiddenLineSetting );
			}
		}

		#endregion

		#region	Dictionary読込、Dictionary書込

		/// <summary>
		/// Ｄｉｃｔｉｏｎａｒｙ処理
		/// </summary>
		public override void Read( DictionaryReader reader )
		{
			base.Read(reader);
			// The setting is read and written after the base state with an empty prefix; Read and
			// Write must keep this same order.
			this.wiringHiddenLineSetting.Read(reader, "");
		}

		/// <summary>
		/// Ｄｉｃｔｉｏｎａｒｙ処理
		/// </summary>
		public override void Write( DictionaryWriter writer )
		{
			base.Write(writer);
			this.wiringHiddenLineSetting.Write(writer, "");
		}

		#endregion

		#region parameter

		public override bool GetParameter(string name, ref string value)
		{
			return base.GetParameter(name, ref value);
		}

		public override bool SetParameter(string name, string value)
		{
			return base.SetParameter(name, value);
		}
		#endregion

		#region notify


		public override void AddToDatabaseEvent(DatabaseEventArg arg)
		{
			// Adding or restoring the entity pushes its setting into the database, so the database
			// copy follows whichever entity state is current.
			Tools.WiringHiddenLineSetting widingLineDisplaySetting = this.wiringHiddenLineSetting;
			this.Database.WiringHiddenLineSetting.Copy(widingLineDisplaySetting);
			this.Database.SetUpdateDrawEntity();
		}

		public override void RestoreToDatabaseEvent(DatabaseEventArg arg)
		{
			Tools.WiringHiddenLineSetting widingLineDisplaySetting = this.wiringHiddenLineSetting;
			this.Database.WiringHiddenLineSetting.Copy(widingLineDisplaySetting);
			this.Database.SetUpdateDrawEntity();
		}
		#endregion
	}
}
