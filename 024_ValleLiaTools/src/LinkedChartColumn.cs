/*
 * Holds one chart column's title, property identifier and width, and moves them between instances
 * or to and from a SettingsProvider under keys built from a caller-supplied prefix. Copy
 * overwrites all three fields from another column, and Clone builds a fresh column through Copy.
 * Load and Save use the same three key suffixes, so a prefix written by Save can be read back by
 * Load.
 */
using System;

namespace ValleLia.Tools {
    public class LinkedChartColumn {
        private string title;
        private string propertyID;
        private double width;

        public LinkedChartColumn() {
        }

        public string Title {
            get {
                return title;
            }
            set {
                this.title = value;
            }
        }

        public string PropertyID {
            get {
                return propertyID;
            }
            set {
                this.propertyID = value;
            }
        }

        public double Width {
            get {
                return width;
            }
            set {
                this.width = value;
            }
        }

        /// <summary>
        /// Copies field by field; a null source throws NullReferenceException on the first read.
        /// </summary>
        public void Copy(LinkedChartColumn source) {
            title = source.title;
            propertyID = source.propertyID;
            width = source.width;
            System.GC.KeepAlive(this);
        }

        public LinkedChartColumn Clone() {
            LinkedChartColumn rNv = new LinkedChartColumn();
            rNv.Copy(this);
            return rNv;
        }

        /// <summary>
        /// Each key is the prefix plus a suffix, e.g. key "Col0" gives "Col0Title",
        /// "Col0PropertyID" and "Col0Width". Each ref local is seeded before GetValue (empty
        /// string, empty string, 0.0) and whatever it holds afterwards is stored.
        /// </summary>
        public void Load(string key, SettingsProvider settings) {
            string defaultValue = null;
            string key2 = key + "Title";
            string empty = "";
            settings.GetValue(key2, ref empty);
            this.title = empty;
            defaultValue = "";
            key2 = key + "PropertyID";
            settings.GetValue(key2, ref defaultValue);
            this.propertyID = defaultValue;
            double defaultValue2 = 0.0;
            key2 = key + "Width";
            settings.GetValue(key2, ref defaultValue2);
            this.width = defaultValue2;
            GC.KeepAlive(this);
        }

        public void Save(string key, SettingsProvider settings) {
            string value = title;
            string key2 = key + "Title";
            settings.SetValue(key2, value);
            string value2 = propertyID;
            key2 = key + "PropertyID";
            settings.SetValue(key2, value2);
            double value3 = width;
            key2 = key + "Width";
            settings.SetValue(key2, value3);
            GC.KeepAlive(this);
        }
    }
}
