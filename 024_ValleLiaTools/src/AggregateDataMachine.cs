/*
 * Carries machine data tagged "Machine". String setters feed SetData under their own names, and
 * Value goes to the base member. An extra write-only indexer hands arbitrary key/value pairs to
 * base.set_PartsInformation.
 */
using System;
using System.Runtime.CompilerServices;

namespace ValleLia.Tools
{
    public class AggregateDataMachine : AggregateData
    {
        public AggregateDataMachine()
        {
            SetData("BunruiKey", "Machine");
        }

        public String GroupKey { get { return GetData("GroupKey"); } set { SetData("GroupKey", value); } }
        public String AssortGroup { set { SetData("AssortGroup", value); } }
        public String Layer { set { SetData("Layer", value); } }
        public String LayerCategory { set { SetData("LayerCategory", value); } }
        public String LayerGroups { set { SetData("LayerGroups", value); } }
        public String Floor { set { SetData("Floor", value); } }
        public String Group1 { set { SetData("Group1", value); } }
        public String Group2 { set { SetData("Group2", value); } }
        public String Group3 { set { SetData("Group3", value); } }
        public String MachineName { set { SetData("MachineName", value); } }
        public String ModelNumber { set { SetData("ModelNumber", value); } }
        public String PartsCode { set { SetData("PartsCode", value); } }
        public String CircuitNumber { set { SetData("CircuitNumber", value); } }
        public String BlinkPartition { set { SetData("BlinkPartition", value); } }
        /// <summary>
        /// IndexerName makes the indexer appear as PartsInformation to other .NET languages. C#
        /// callers still write record[key] = text, and each assignment is passed to
        /// base.set_PartsInformation with the same key.
        /// </summary>
        [IndexerName("PartsInformation")]
        public String this[String key] { set { base.set_PartsInformation(key, value); } }
        public double Value { set { base.Value = value; } }
        public String Unit { set { SetData("Unit", value); } }
        public String Note { set { SetData("Note", value); } }
    }
}
