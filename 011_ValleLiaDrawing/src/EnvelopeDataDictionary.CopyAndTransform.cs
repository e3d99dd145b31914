/*
 * Adds deep copying, comparison, serialization and in-place geometric transforms to a map from
 * uint IDs to EnvelopeData. The inner dictionary may be null. Copy reproduces a null, and the
 * other members skip the entries when it is null.
 */
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
    public partial class EnvelopeDataDictionary
    {
        /// <summary>
        /// 内容をコピーする（各EnvelopeDataは複製）。
        /// </summary>
        public void Copy(EnvelopeDataDictionary source)
        {
            // A source with a null dictionary makes this null too, which discards the current
            // entries.
            if (source.dictionary == null)
            {
                this.dictionary = null;
                return;
            }
            // A new dictionary is built rather than the old one cleared, so this and the source
            // never share the dictionary object.
            this.dictionary = new Dictionary<uint, EnvelopeData>();
            foreach (var item in source.dictionary)
            {
                this.dictionary[item.Key] = item.Value.Clone();
            }
        }

        /// <summary>
        /// 等しいかどうか（同じIDに等しいEnvelopeData）。
        /// </summary>
        public bool IsEqual(EnvelopeDataDictionary source)
        {
            // Once the counts match, every ID of this must be in the source with an equal value.
            // Because keys are unique and the counts are the same, this also rules out extra IDs
            // in the source.
            if (this.Count != source.Count)
            {
                return false;
            }
            if (this.dictionary == null)
            {
                return true;
            }
            foreach (var item in this.dictionary)
            {
                if (!source.dictionary.TryGetValue(item.Key, out EnvelopeData other) || !item.Value.IsEqual(other))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 書き込む（Readと同じキー: key + "Count", key + index + ".ID" と key + index + "." の下）。
        /// </summary>
        public void Write(DictionaryWriter writer, string key)
        {
            // The count is written even when the dictionary is null, so a reader always finds it.
            // Example: key "Env" gives "EnvCount", "Env0.ID", and the entry's own values under
            // "Env0.".
            writer.WriteInt32(key + "Count", this.Count);
            if (this.dictionary == null)
            {
                return;
            }
            int index = 0;
            foreach (var item in this.dictionary)
            {
                // The index follows enumeration order, not the ID, so the IDs are written
                // separately.
                string itemKey = key + index + ".";
                writer.WriteUInt32(itemKey + "ID", item.Key);
                item.Value.Write(writer, itemKey);
                index++;
            }
        }

        /// <summary>
        /// Move, Rotate, Reverse and Scale each apply the same operation to every EnvelopeData in
        /// place; a null dictionary leaves nothing to change.
        /// </summary>
        public void Move(Point vector)
        {
            if (this.dictionary != null)
            {
                foreach (var envelopeData in this.dictionary.Values)
                {
                    envelopeData.Move(vector);
                }
            }
        }

        public void Rotate(Matrix mat)
        {
            if (this.dictionary != null)
            {
                foreach (var envelopeData in this.dictionary.Values)
                {
                    envelopeData.Rotate(mat);
                }
            }
        }

        public void Reverse(bool x, bool y, bool z)
        {
            if (this.dictionary != null)
            {
                foreach (var envelopeData in this.dictionary.Values)
                {
                    envelopeData.Reverse(x, y, z);
                }
            }
        }

        public void Scale(double scale)
        {
            if (this.dictionary != null)
            {
                foreach (var envelopeData in this.dictionary.Values)
                {
                    envelopeData.Scale(scale);
                }
            }
        }
    }
}
