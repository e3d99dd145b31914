/*
 * Holds a smoke-exhaust area group: its ID, display name and fan code, with Read and Write using
 * the same key-prefix layout that the areas use. Copy, Clone and IsEquals work on those three
 * values, and CreateDefaultGroup builds the placeholder group with InvalidId, the same ID an area
 * holds when it belongs to no group.
 */
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Tools {
    public class SmokeExhaustAreaGroup {
        /// <summary>
        /// このSmokeExhaustAreaGroupが無効であることを示す領域グループIDの値を表す。
        /// </summary>
        public const uint InvalidId = 0u;
        /// <summary>
        /// 領域グループIDを取得する。
        /// </summary>
        public uint ID { get { return this.id; } }
        /// <summary>
        /// このSmokeExhaustAreaグループの名前を取得する。
        /// </summary>
        public string Name { get { return name; } }
        /// <summary>
        /// 所属系統の系統記号を取得する。
        /// </summary>
        public string FanCode { get { return this.fanCode; } }

        /// <summary>
        /// The parent setting is stored but is not copied by Copy.
        /// </summary>
        public SmokeExhaustAreaGroup(SmokeExhaustAreaSetting parentSetting, uint id) {
            this.parentSetting = parentSetting;
            this.id = id;
        }
        /// <summary>
        /// Leaves the ID at 0, which equals InvalidId, and name and fan code null until they are
        /// set or read.
        /// </summary>
        public SmokeExhaustAreaGroup(SmokeExhaustAreaSetting parentSetting) {
            this.parentSetting = parentSetting;
        }

        /// <summary>
        /// このSmokeExhaustAreaグループの名前を設定する。
        /// </summary>
        /// <param name="newName">設定する名前。</param>
        public void SetName(string newName) {
            this.name = newName;
        }
        /// <summary>
        /// 所属系統の系統記号を設定する。
        /// </summary>
        /// <param name="newFanCode"></param>
        public void SetFanCode(string newFanCode) {
            this.fanCode = newFanCode;
        }

        /// <summary>
        /// Gives a copy tied to another parent setting. Its ID, name and fan code come from Copy.
        /// </summary>
        internal SmokeExhaustAreaGroup Clone(SmokeExhaustAreaSetting parentSetting) {
            SmokeExhaustAreaGroup areaGroup = new SmokeExhaustAreaGroup(parentSetting);
            areaGroup.Copy(this);
            return areaGroup;
        }

        /// <summary>
        /// Keys are the prefix plus "ID", "Name" and "FanCode", matching Write.
        /// </summary>
        public void Read(DictionaryReader reader, string key) {
            reader.ReadUInt32(key + @"ID", ref this.id);
            reader.ReadString(key + @"Name", ref this.name);
            reader.ReadString(key + @"FanCode", ref this.fanCode);
            GC.KeepAlive(this);
        }
        public void Write(DictionaryWriter writer, string key) {
            uint groupId = this.id;
            writer.WriteUInt32(key + @"ID", groupId);
            string name = this.name;
            writer.WriteString(key + @"Name", name);
            string fanCode = this.fanCode;
            writer.WriteString(key + @"FanCode", fanCode);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Copies ID, name and fan code. The parent setting of this instance is kept.
        /// </summary>
        public void Copy(SmokeExhaustAreaGroup smokeExhaustAreaGroup) {
            this.id = smokeExhaustAreaGroup.id;
            this.name = smokeExhaustAreaGroup.name;
            this.fanCode = smokeExhaustAreaGroup.fanCode;
        }

        #region Object
        public override string ToString() {
            return name;
        }
        #endregion

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEquals(SmokeExhaustAreaGroup group) {
            // Compares the ID and ordinal string equality of name and fan code. The parent setting
            // is ignored.
            if (this.id != group.id) { return false; }
            if (name != group.name) {
                GC.KeepAlive(this);
                return false;
            }
            if (this.fanCode != group.fanCode) {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        internal static SmokeExhaustAreaGroup CreateDefaultGroup(SmokeExhaustAreaSetting parentSetting) {
            // Uses InvalidId, so this group matches areas whose group ID is 0. The name is a fixed
            // placeholder.
            SmokeExhaustAreaGroup smokeExhaustAreaGroup = new SmokeExhaustAreaGroup(parentSetting, InvalidId);
            smokeExhaustAreaGroup.name = "グループ未設定";
            // The fan code is read from the parent setting at creation time. Later changes to that
            // setting do not update this group.
            smokeExhaustAreaGroup.fanCode = parentSetting.FanCodeOfDefaultGroup;
            return smokeExhaustAreaGroup;
        }

        private SmokeExhaustAreaSetting parentSetting;
        private uint id;
        private string name;
        private string fanCode;
    }
}
