/*
 * Pairs a floor name with a room name as a value-like key, with equality and hashing over both
 * strings. The pair moves to and from a SettingsProvider, or a DictionaryReader and
 * DictionaryWriter, under the caller's key prefix with "Floor" and "Room" appended.
 */
using ValleLia.Math;
using System;
using System.Windows;

namespace ValleLia.Tools
{
    public class FloorAndRoomKeyPair
    {
        public string Floor;
        public string Room;

        public FloorAndRoomKeyPair(string floor, string room)
        {
            this.Floor = floor;
            this.Room = room;
        }

        public FloorAndRoomKeyPair()
        {
        }

        /// <summary>
        /// Copies the two string references from source; a null source throws
        /// NullReferenceException.
        /// </summary>
        public void Copy(FloorAndRoomKeyPair source)
        {
            this.Floor = source.Floor;
            this.Room = source.Room;
        }

        public FloorAndRoomKeyPair Clone()
        {
            FloorAndRoomKeyPair keyPair = new FloorAndRoomKeyPair();
            keyPair.Copy(this);
            return keyPair;
        }

        /// <summary>
        /// Reads prefix + "Floor" and prefix + "Room", so key "Pos." gives "Pos.Floor" and
        /// "Pos.Room". Always returns true.
        /// </summary>
        public bool Load(string key, SettingsProvider settings)
        {
            string floor = "";
            settings.GetValue(key + "Floor", ref floor);
            this.Floor = floor;
            string room = "";
            settings.GetValue(key + "Room", ref room);
            this.Room = room;
            GC.KeepAlive(this);
            return true;
        }

        public bool Save(string key, SettingsProvider settings)
        {
            string floor = this.Floor;
            settings.SetValue(key + "Floor", floor);
            string room = this.Room;
            settings.SetValue(key + "Room", room);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Reads straight into the fields through ref, so whatever ReadString leaves there becomes
        /// the value.
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            reader.ReadString(key + "Floor", ref this.Floor);
            reader.ReadString(key + "Room", ref this.Room);
            GC.KeepAlive(this);
        }

        public void Write(DictionaryWriter writer, string key)
        {
            string floor = this.Floor;
            writer.WriteString(key + "Floor", floor);
            string room = this.Room;
            writer.WriteString(key + "Room", room);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// True only when both Floor and Room are non-empty.
        /// </summary>
        public bool IsValid()
        {
            int valid;
            if (!string.IsNullOrEmpty(this.Floor))
            {
                string room = this.Room;
                valid = !string.IsNullOrEmpty(room) ? 1 : 0;
            }
            else
                valid = 0;
            GC.KeepAlive(this);
            return valid != 0;
        }

        /// <summary>
        /// Null fields hash as the empty string, so null and "" give the same hash. Equals still
        /// tells them apart, which is allowed, since equal pairs always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            string str1;
            if (this.Floor != null)
                str1 = this.Floor;
            else
                str1 = "";
            string str2;
            if (this.Room != null)
                str2 = this.Room;
            else
                str2 = "";
            int hashCode = str2.GetHashCode();
            int hash = FloorAndRoomKeyPair.CombineHashCodes(str1.GetHashCode(), hashCode);
            GC.KeepAlive(this);
            return hash;
        }

        /// <summary>
        /// Ordinal string equality on both fields; any object that is not a FloorAndRoomKeyPair,
        /// including null, is unequal.
        /// </summary>
        public override bool Equals(object o)
        {
            FloorAndRoomKeyPair andRoomKeyPair = o as FloorAndRoomKeyPair;
            if (andRoomKeyPair == null)
                return false;
            int equal;
            if (this.Floor == andRoomKeyPair.Floor)
            {
                string room = this.Room;
                string str = andRoomKeyPair.Room;
                equal = !(room != str) ? 1 : 0;
            }
            else
                equal = 0;
            GC.KeepAlive(this);
            return equal != 0;
        }

        /// <summary>
        /// Multiplies the first hash by 33 and XORs in the second, so order matters: h1=2, h2=5
        /// gives 66 ^ 5 = 71, while h1=5, h2=2 gives 165 ^ 2 = 167. Overflow wraps silently.
        /// </summary>
        private static int CombineHashCodes(int h1, int h2)
        {
            return h1 * 33 ^ h2;
        }
    }
}
