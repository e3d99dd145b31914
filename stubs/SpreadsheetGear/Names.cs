// SpreadsheetGear stand-in (not the vendor's library), written for this project from the calls its parts make.
using System;
using System.Collections;
using System.Collections.Generic;

namespace SpreadsheetGear
{
    /// <summary>Defined names of a workbook ("=Sheet1!$A$1:$B$2").</summary>
    internal sealed class Names : INames
    {
        private readonly Workbook workbook;
        internal readonly List<DefinedName> List = new List<DefinedName>();

        public Names(Workbook workbook) { this.workbook = workbook; }

        public int Count { get { return List.Count; } }
        public IName this[int index] { get { return List[index]; } }
        public IName this[string name] { get { return List.Find(n => string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase)); } }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }

        /// <summary>Adds the name, or points an existing one at the new reference.</summary>
        public IName Add(string name, string refersTo)
        {
            DefinedName existing = (DefinedName)this[name];
            if (existing != null) { existing.RefersTo = refersTo; return existing; }
            DefinedName added = new DefinedName(this, name, refersTo);
            List.Add(added);
            return added;
        }

        internal Workbook Workbook { get { return workbook; } }
    }

    internal sealed class DefinedName : IName
    {
        private readonly Names owner;

        public DefinedName(Names owner, string name, string refersTo) { this.owner = owner; Name = name; RefersTo = refersTo; }

        public string Name { get; private set; }
        public string RefersTo { get; set; }

        /// <summary>The range referred to, or null when the reference is not a sheet range.</summary>
        public IRange RefersToRange
        {
            get
            {
                string reference = (RefersTo ?? string.Empty).TrimStart('=');
                int bang = reference.LastIndexOf('!');
                if (bang <= 0) return null;
                Worksheet sheet = owner.Workbook.FindSheet(reference.Substring(0, bang).Trim('\''));
                if (sheet == null) return null;
                try { return new Range(sheet, Range.ParseAddress(reference.Substring(bang + 1))); }
                catch (ArgumentException) { return null; }
            }
        }

        public void Delete() { owner.List.Remove(this); }
    }
}
