/*
 * Keeps named lists of connection types read from XML and hands them out by category. Load stores
 * one ValueList per element ID, filled from the Name and Value attributes of its direct Item
 * children. The public getters then fetch the lists with IDs Pipe, Duct, ElRack and ElPipe, and
 * throw KeyNotFoundException if Load has not supplied that ID.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Tools
{
    public class ListConnectType
    {
        private Dictionary<string, ValueList> listConnectType;

        public ListConnectType()
        {
            this.listConnectType = new Dictionary<string, ValueList>();
        }

        /// <summary>
        /// Performs the same keyed lookup as the public getters but for any ID, and throws
        /// KeyNotFoundException for an ID that was never loaded.
        /// </summary>
        private ValueList GetList(string key)
        {
            ValueList candidate = this.listConnectType[key];
            GC.KeepAlive((object)this);
            return candidate;
        }

        public ValueList GetPipeConnectTypeList()
        {
            ValueList valueList = this.listConnectType["Pipe"];
            GC.KeepAlive((object)this);
            return valueList;
        }

        public ValueList GetDuctConnectTypeList()
        {
            ValueList valueList = this.listConnectType["Duct"];
            GC.KeepAlive((object)this);
            return valueList;
        }

        public ValueList GetElRackConnectTypeList()
        {
            ValueList valueList = this.listConnectType["ElRack"];
            GC.KeepAlive((object)this);
            return valueList;
        }

        public ValueList GetElPipeConnectTypeList()
        {
            ValueList valueList = this.listConnectType["ElPipe"];
            GC.KeepAlive((object)this);
            return valueList;
        }

        public bool Load(XmlElement xmlElement)
        {
            string attribute = xmlElement.GetAttribute("ID");
            ValueList valueList = new ValueList();
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if (childNode is XmlElement itemElement && itemElement.Name == "Item")
                {
                    string itemName = itemElement.GetAttribute("Name");
                    string itemValue = itemElement.GetAttribute("Value");
                    valueList.Add(itemName, itemValue);
                }
            }
            // Registers the list only after all its items are added. An ID loaded twice makes Add
            // throw ArgumentException.
            this.listConnectType.Add(attribute, valueList);
            GC.KeepAlive((object)this);
            return true;
        }
    }
}
