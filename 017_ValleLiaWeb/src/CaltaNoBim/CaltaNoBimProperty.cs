/*
 * Keeps color-coded property records keyed by a Guid string, in a list that holds at most one
 * record per Guid when items go through its own Add, AddRange, TryAdd or copy constructor. TryAdd
 * builds a record from six text fields, parsing the color with ColorTranslator.FromHtml and the
 * timestamp with DateTime.TryParse, and drops rows that fail. Lookups and duplicate checks scan
 * the list linearly, so each insert costs time in proportion to the list length.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ValleLia.Web.CaltaNoBim {
    public class CaltaNoBimProperties : List<CaltaNoBimProperty> {
        public CaltaNoBimProperties() {
        }

        /// <summary>
        /// base(properties) copies every item, duplicates included; EliminateDuplicates then keeps
        /// the first record of each Guid.
        /// </summary>
        public CaltaNoBimProperties(IEnumerable<CaltaNoBimProperty> properties) : base(properties) {
            EliminateDuplicates();
        }

        /// <summary>
        /// Returns the first record whose Guid is ordinally equal to the key, or null; Add and
        /// TryAdd treat null as a new Guid.
        /// </summary>
        public CaltaNoBimProperty this[string guid] {
            get {
                return this.FirstOrDefault(p => p.Guid == guid);
            }
        }

        /// <summary>
        /// This hides List.Add rather than overriding it. A call made through a
        /// List&lt;CaltaNoBimProperty&gt; or IList reference bypasses the null and duplicate checks.
        /// </summary>
        public new void Add(CaltaNoBimProperty item) {
            if (item == null) {
                return;
            }

            if (this[item.Guid] != null) {
                return;
            }

            base.Add(item);
        }

        public void AddRange(IEnumerable<CaltaNoBimProperty> propeties) {
            foreach (var p in propeties) {
                Add(p);
            }
        }

        /// <summary>
        /// Null strings throw, but a Guid already present is dropped silently by Add(item), so the
        /// caller gets no signal that nothing was added.
        /// </summary>
        public void Add(string guid, Color color, DateTime timestamp, string updatedBy, string legend, string legendAndColor) {
            if (guid == null) {
                throw new ArgumentNullException(nameof(guid));
            }
            if (updatedBy == null) {
                throw new ArgumentNullException(nameof(updatedBy));
            }
            if (legend == null) {
                throw new ArgumentNullException(nameof(legend));
            }
            if (legendAndColor == null) {
                throw new ArgumentNullException(nameof(legendAndColor));
            }

            var p = new CaltaNoBimProperty()
            {
                Guid = guid,
                Color = color,
                Timestamp = timestamp,
                UpdatedBy = updatedBy,
                Legend = legend,
                LegendAndColor = legendAndColor,
            };
            Add(p);
        }

        /// <summary>
        /// Returns false and leaves the list unchanged when any field is null, the Guid exists, or
        /// color or timestamp fails to parse; a row with color "#FF0000" and a date readable in the
        /// current culture is added and yields true.
        /// </summary>
        public bool TryAdd(string guid, string color, string timestamp, string updatedBy, string legend, string legendAndColor) {
            if (guid == null ||
                color == null ||
                timestamp == null ||
                updatedBy == null ||
                legend == null ||
                legendAndColor == null) {
                return false;
            }

            var p = new CaltaNoBimProperty();
            p.Guid = guid;
            if (this[p.Guid] != null) {
                return false;
            }

            if (!p.SetColor(color)) {
                return false;
            }
            if (!p.SetTimestamp(timestamp)) {
                return false;
            }
            p.UpdatedBy = updatedBy;
            p.Legend = legend;
            p.LegendAndColor = legendAndColor;
            Add(p);
            return true;
        }

        /// <summary>
        /// Distinct legends in first-seen order: legends "A", "B", "A" give ["A", "B"].
        /// </summary>
        public List<string> GetLegendList() {
            var set = new HashSet<string>();
            var list = new List<string>();

            foreach (var p in this) {
                if (set.Add(p.Legend)) {
                    list.Add(p.Legend);
                }
            }
            return list;
        }

        /// <summary>
        /// Duplicates are removed after the loop because changing a List while enumerating it
        /// throws; Remove matches by reference here, so for Guids A, B, A the third item goes.
        /// </summary>
        private void EliminateDuplicates() {
            var cache = new HashSet<string>();
            var duplicateList = new List<CaltaNoBimProperty>();

            foreach (var p in this) {
                if (cache.Contains(p.Guid)) {
                    duplicateList.Add(p);
                    continue;
                }

                cache.Add(p.Guid);
            }

            foreach (var dup in duplicateList) {
                Remove(dup);
            }
        }
    }

    public class CaltaNoBimProperty {
        /// <summary>
        /// Counts the enum's names (six), not its values, which start at 1.
        /// </summary>
        public static readonly int ColumnCount = Enum.GetNames(typeof(CsvColumn)).Length;

        public enum CsvColumn {
            Guid = 1,
            Color,
            Timestamp,
            UpdatedBy,
            Legend,
            LegendAndColor,
        }

        public string Guid { get; set; }
        public Color Color { get; set; }
        public DateTime Timestamp { get; set; }
        public string UpdatedBy { get; set; }
        public string Legend { get; set; }
        public string LegendAndColor { get; set; }

        public string ColorCode {
            get {
                return ColorTranslator.ToHtml(Color);
            }
            // An unparsable code sets Color.Empty instead of throwing; SetColor does the same but
            // reports success.
            set {
                try {
                    Color = ColorTranslator.FromHtml(value);
                } catch {
                    Color = Color.Empty;
                }
            }
        }

        public bool SetColor(string color) {
            try {
                Color = ColorTranslator.FromHtml(color);
                return true;
            } catch {
                Color = Color.Empty;
                return false;
            }
        }

        /// <summary>
        /// On failure the timestamp is reset to DateTime.MinValue rather than keeping an earlier
        /// value.
        /// </summary>
        public bool SetTimestamp(string timestamp) {
            if (DateTime.TryParse(timestamp, out var ts)) {
                Timestamp = ts;
                return true;
            }

            Timestamp = DateTime.MinValue;
            return false;
        }
    }
}
