/*
 * Keeps purpose names keyed by code, filled from an XML file and then looked up by code and flow
 * direction. Load stores the text of each Item element under its Code attribute, and
 * GetPurposeName reads those entries back, trying a direction-specific key first for R.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Tools
{
   public class StemConnectPurpose
   {
      private Dictionary<string, string> dictionary;

      public StemConnectPurpose() 
      {
         dictionary = new Dictionary<string, string>();
      }

      public int Count
      {
         get
         {
             var _result = dictionary.Count;
             GC.KeepAlive(this);
             return _result;
         }
      }

      /// <summary>
      /// Returns false when the file has no root element or any exception is thrown; entries read
      /// before a failure stay in the dictionary. A repeated Code overwrites the earlier text, so
      /// the last Item wins.
      /// </summary>
      public bool Load(string fileName)
      {
         XmlDocument doc = new XmlDocument();
         try
         {
            doc.Load(fileName);

            XmlElement root = doc.DocumentElement;
            if (root == null)
            {
                return false;
            }

            // Only direct children of the root are read, and nodes that are not elements fail the
            // cast and are skipped.
            foreach (var _current in root.ChildNodes)
            {
               var node = _current as XmlElement;
               if(node != null && node.Name == "Item")
               {
                  String attrName = "Code";

                  dictionary[node.GetAttribute(attrName)] = node.InnerText;
               }
            }
         }
         catch (Exception)
         {
             return false;
         }

         GC.KeepAlive(this);
         return true;
      }

      /// <summary>
      /// For R, the key "A1" tries "A1_R" first and falls back to "A1"; S and None use only the
      /// plain key. Returns null when neither is found.
      /// </summary>
      public string GetPurposeName(string key, PurposeFlowDirection purposeFlow)
      {
         if (purposeFlow == PurposeFlowDirection.R)
         {
            String purposeCodeLinkR = key + "_R";
            if (dictionary.ContainsKey(purposeCodeLinkR))
            {
                var _result = dictionary[purposeCodeLinkR];
                GC.KeepAlive(this);
                return _result;
            }

         }
         if (dictionary.ContainsKey(key))
         {
             var _result = dictionary[key];
             GC.KeepAlive(this);
             return _result;
         }

         GC.KeepAlive(this);
         return null;
      }

      public enum PurposeFlowDirection
      {
         None,
         S,
         R
      }
   }
}
