/*
 * Holds the floor-height setting of a drawing as a database entity; a null setting means no floors
 * are defined. GetSetting hands out clones and SetSetting stores a clone, so no outside object
 * shares the stored instance. Every change, add, remove and restore pushes the state into
 * Database.FloorHeightSetting, by Copy or by ClearFloor. It then asks Database to update the
 * external floor heights and the drawn entities, except that add skips this during Undo and remove
 * skips it during Redo. Persistence uses keys under the prefix Item.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Entities.Drawing
{
    //============================================================================
    /// <summary>
    /// 階高の設定をもっているオブジェクトです。
    /// </summary>
    [Serializable]
    public class FloorHeight : SystemEntity
    {
        /// <summary>
        /// Null when no floors are set; SetSetting and Read never keep a setting whose FloorCount
        /// is zero.
        /// </summary>
        private FloorHeightSetting setting;


        public FloorHeight()
        {
        }

        /// <summary>
        /// 階高の設定を取り出します。
        /// </summary>
        public FloorHeightSetting GetSetting()
        {
            FloorHeightSetting result = this.setting;
            if (result == null)
            {
                // With no stored setting a new default object is returned, never null.
                return new FloorHeightSetting();
            }
            result = result.Clone();

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 階高設定を格納します。
        /// </summary>
        /// <param name="setting">格納する階高の設定です。</param>
        public void SetSetting(FloorHeightSetting setting)
        {
            Boolean isEmpty = false;
            // A null setting and a FloorCount of 0 both mean clearing the setting.
            if ((setting == null))
                isEmpty = true;
            else
            if (setting.FloorCount == 0)
                isEmpty = true;

            if (isEmpty)
            {
                // Clearing an already empty entity does nothing, so no Backup or refresh happens.
                if (this.setting != null)
                {
                    this.Backup();
                    this.setting = null;
                    this.SetupToDatabase();
                }
            }
            else
            {
                FloorHeightSetting current = this.setting;
                // An equal setting leaves everything unchanged; only a real change is backed up
                // and pushed to Database.
                if ((current != null) && current.IsEqual(setting))
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    this.Backup();
                    // Stored as a clone, so later edits to the caller's object do not reach this
                    // entity.
                    this.setting = setting.Clone();
                    this.SetupToDatabase();
                }
            }
        }
        /// <summary>
        /// Shared by both SetSetting branches: it mirrors the current field into Database and then
        /// requests the external update and the redraw.
        /// </summary>
        protected void SetupToDatabase()
        {
            if ((this.setting != null))
            {
                this.Database.FloorHeightSetting.Copy(this.setting);
            }
            else
            {
                this.Database.FloorHeightSetting.ClearFloor();
            }
            this.Database.UpdateExternalFloorHeightSetting();
            this.Database.SetUpdateDrawEntity();

            GC.KeepAlive(this);
        }

        #region DbEntity の仮想関数

        /// <summary>
        /// 固有のタイプをデーターベース内で出力します。
        /// </summary>
        public override String EntityType
        {
            get
            {
                return "Drawing.FloorHeight.FloorHeight";
            }
        }

        /// <summary>
        /// 生成するためのメソッドです。
        /// </summary>
        public override DbEntity Clone()
        {
            FloorHeight clone = new FloorHeight();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// コピーするメソッドです。
        /// </summary>
        /// <param name="sourceEntity">コピー元のデーターベースのオブジェクトです。</param>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            // Only a FloorHeight source transfers its setting, cloned or null; other sources copy
            // base state only.
            if (sourceEntity is FloorHeight from)
            {
                FloorHeightSetting s = from.setting;
                if (s == null)
                {
                    this.setting = null;
                }
                else
                {
                    this.setting = s.Clone();
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// データーベースから読み込みます。
        /// </summary>
        /// <param name="reader">読み込むリーダーオブジェクトです。</param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            // An existing setting is reused as the target of the read; a FloorCount of zero or
            // less afterwards turns it back into null.
            if (this.setting == null)
            {
                this.setting = new FloorHeightSetting();
            }
            this.setting.Read(reader, "Item.");
            if (this.setting.FloorCount <= 0)
            {
                this.setting = null;
            }
        }

        /// <summary>
        /// データーベースに書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライターオブジェクトです。</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            FloorHeightSetting s = this.setting;
            // With no setting nothing is written under Item., so an empty entity is stored as its
            // base data alone.
            if (s != null)
                s.Write(writer, "Item.");

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 文字列から数値を取り出すオブジェクトを返すメソッドです。
        /// </summary>
        /// <param name="name">數値を取り出す文字列です。</param>
        /// <param name="value">取りだした数値です。</param>
        /// <returns>成功すれば true を返します。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean GetParameter(String name, ref String value)
        {
            // No parameter names of its own; true only when the base handles the name.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 文字列から数値を取り出すメソッドです。
        /// </summary>
        /// <param name="name">文字列から数値を取り出すメソッドです。</param>
        /// <param name="value">取りだした数値です。</param>
        /// <returns>成功すれば true を返します。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean SetParameter(String name, String value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// データーベースに書き込まれた時に通知されるでメソッドです。
        /// </summary>
        /// <param name="arg">通知される事由です。</param>
        public override void AddToDatabaseEvent(DatabaseEventArg arg)
        {
            if (this.setting != null)
            {
                this.Database.FloorHeightSetting.Copy(this.setting);
            }
            else
            {
                this.Database.FloorHeightSetting.ClearFloor();
            }
            // During Undo only Database.FloorHeightSetting is updated, and the external update and
            // redraw requests are skipped.
            if (arg != DatabaseEventArg.Undo)
            {
                this.Database.UpdateExternalFloorHeightSetting();
                this.Database.SetUpdateDrawEntity();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// データーベースから削除される時に通知されるメソッドです。
        /// </summary>
        /// <param name="arg">通知される事由です。</param>
        public override void RemoveToDatabaseEvent(DatabaseEventArg arg)
        {
            this.Database.FloorHeightSetting.ClearFloor();
            // Removal always clears the floors in Database, but skips the refresh requests during
            // Redo.
            if (arg != DatabaseEventArg.Redo)
            {
                this.Database.UpdateExternalFloorHeightSetting();
                this.Database.SetUpdateDrawEntity();
            }
            
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 変更が取消されて復帰する時に通知されるメソッドです。
        /// </summary>
        /// <param name="arg">通知される事由です。</param>
        public override void RestoreToDatabaseEvent(DatabaseEventArg arg)
        {
            // Restore always pushes the state and refreshes, whatever the reason.
            if (this.setting != null)
            {
                this.Database.FloorHeightSetting.Copy(this.setting);
            }
            else
            {
                this.Database.FloorHeightSetting.ClearFloor();
            }
            this.Database.UpdateExternalFloorHeightSetting();
            this.Database.SetUpdateDrawEntity();
            
            GC.KeepAlive(this);
        }
        #endregion // #region DbEntity の仮想関数
    }
}
