using System;
using System.Collections.Generic;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// A numbered pipe of the Y-prefixed numbering commands: a SystematicPipe (so it sits in a YSystematic's Pipes)
    /// whose fabricate data and per-part data are YFabricateData. Add also registers the part in the base, so the
    /// base's count, nipple flag and length texts follow it.
    /// </summary>
    public class YSystematicPipe : SystematicPipe
    {
        private YFabricateData data;
        private Dictionary<uint, YFabricateData> ids;

        public YSystematicPipe()
            : base()
        {
            this.data = new YFabricateData();
            this.ids = new Dictionary<uint, YFabricateData>();
        }

        /// <summary>
        ///   製作用データを取得・設定する
        /// </summary>
        public new YFabricateData Data { get { return this.data; } set { this.data = value; } }

        /// <summary>
        ///   対象となる部品の数を取得
        /// </summary>
        public new int Count { get { return this.ids.Count; } }

        /// <summary>
        ///   対象となる配管部品IDと製作用データ
        /// </summary>
        public new Dictionary<uint, YFabricateData> IDs { get { return this.ids; } }

        /// <summary>
        ///   配管部品と対応するデータを登録する (a part already registered is refused; the data is kept by reference)
        /// </summary>
        public virtual bool Add(FacilityEntity fent, YFabricateData data)
        {
            if (this.ids.ContainsKey(fent.ID))
            {
                return false;
            }
            base.Add(fent, null);
            this.ids[fent.ID] = data;
            return true;
        }

        public new bool Contains(UInt32 id)
        {
            return this.ids.ContainsKey(id);
        }

        public new bool Remove(UInt32 id)
        {
            base.Remove(id);
            return this.ids.Remove(id);
        }

        /// <summary>
        ///   系統番号比較: by Number, with another YSystematicPipe of the same exact type only
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj.GetType() == typeof(YSystematicPipe))
            {
                return this.Number.CompareTo(((YSystematicPipe)obj).Number);
            }
            throw new ArgumentException("object is not a YSystematicPipe");
        }

        /// <summary>
        ///   このデータのコピー: the data is cloned, the per-part data shared, the lengths copied.
        ///   The base's nipple flag is set only by Add, so a copy starts without it.
        /// </summary>
        public new virtual YSystematicPipe Clone()
        {
            YSystematicPipe sPipe = new YSystematicPipe();
            sPipe.Number = this.Number;
            sPipe.data = this.data.Clone();
            foreach (uint id in this.ids.Keys)
            {
                sPipe.ids[id] = this.ids[id];
                ((SystematicPipe)sPipe).IDs[id] = null;
            }
            sPipe.Delete = this.Delete;
            sPipe.Note = this.Note;
            sPipe.UseBeforeJoint = this.UseBeforeJoint;
            sPipe.UseNextJoint = this.UseNextJoint;
            sPipe.Welds.AddRange(this.Welds);
            sPipe.Flares.AddRange(this.Flares);
            sPipe.Groovings.AddRange(this.Groovings);
            sPipe.Expansions.AddRange(this.Expansions);
            sPipe.Clinchers.AddRange(this.Clinchers);
            sPipe.Burrings.AddRange(this.Burrings);
            sPipe.Bends.AddRange(this.Bends);
            return sPipe;
        }

        /// <summary>
        ///   配管部品との比較: joint flags, data and part count, as SystematicPipe
        /// </summary>
        public override bool Equals(object obj)
        {
            YSystematicPipe sPipe = obj as YSystematicPipe;
            if (sPipe == null)
            {
                return false;
            }
            if (this.UseBeforeJoint != sPipe.UseBeforeJoint || this.UseNextJoint != sPipe.UseNextJoint)
            {
                return false;
            }
            if (!this.data.Equals(sPipe.data))
            {
                return false;
            }
            return this.ids.Count == sPipe.ids.Count;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
