/*
 * Exports numbered duct routes into a password-protected compressed link file that holds one XML
 * document describing each exported part. The command gathers the numbered systematics, sorts them
 * by a stored order, and shows an export dialog whose check boxes decide which entities are
 * written. After the user confirms and picks a file name, each selected entity becomes a "Parts"
 * element. Each element carries system, fabrication-method, member, parameter, optional opening
 * and optional property categories. Opening positions are worked out geometrically per duct,
 * chamber or connecting duct, and entities with shapes the link file cannot hold are listed to the
 * user after export.
 */
namespace ValleLia.Commands.Drawing
{
    using ValleLia.Databases;
    using ValleLia.Entities;
    using ValleLia.Entities.Drawing;
    using ValleLia.Entities.Facility;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Math;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;

    using System.Runtime.InteropServices;


    /// <summary>
    /// Export command for the link-file format. It keeps the dialog and the sorted systematics in
    /// fields, so CreateXml must run before any XML building method reads them.
    /// </summary>
    [Serializable]
    public class FabricateDuctFPCExport : FabricateDuctCommonCommand
    {
        /// <summary>
        /// Only the unsupported-shape list is created here; the dialog and systematics fields stay
        /// null until CreateXml assigns them.
        /// </summary>
        public FabricateDuctFPCExport()
        {
            // Collects "Name-Number" labels of entities rejected as unsupported shapes while the
            // document is built, for reporting in OnStart.
            this.unSupportedEntitySystematicName = new List<string>();
        }

        /// <summary>
        /// Export mode that decides the non-duct branch of IsOutputEntity and the initial dialog
        /// mode. Here it always answers LinkFile; derived commands can override it.
        /// </summary>
        public virtual FabricateDuctCommonCommand.ExportModes ExportMode
        {
            get
            {
                return FabricateDuctCommonCommand.ExportModes.LinkFile;
            }
        }

        /// <summary>
        /// Accepts any command line and selection unconditionally, so the command always proceeds
        /// to OnStart.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }

        /// <summary>
        /// Runs the whole export synchronously, then ends the command whether the export succeeded,
        /// was cancelled or found nothing.
        /// </summary>
        public override void OnStart()
        {
            // Unsupported shapes are reported only when the export actually wrote a file. A
            // cancelled dialog returns false, so any stale names are not shown.
            if (CreateXml() && (unSupportedEntitySystematicName.Count > 0))
            {
                ValleLia.Application.Message.Error("由于不受支持的形状，无法输出以下元素。");
                foreach (string str in unSupportedEntitySystematicName)
                {
                    ValleLia.Application.Message.Error(str);
                }
            }
            // Called on every path so the command always terminates after one run.
            CommandEnd();
        }

        /// <summary>
        /// Nothing to release; all work and cleanup happen inside OnStart.
        /// </summary>
        public override void OnEnd()
        {
        }

        /// <summary>
        /// Hook for derived commands to supply chart file names per key and, through the ref
        /// argument, per-systematic name maps. Here it returns null and leaves systematicNames
        /// null, and both are passed straight to the dialog.
        /// </summary>
        protected virtual Dictionary<string, List<string>> GetFabricateDuctChartFileNames(ref Dictionary<string, Dictionary<string, string>> systematicNames)
        {
            return null;
        }

        /// <summary>
        /// Drives the interactive part of the export. It loads numbered entities, sorts them by the
        /// document's stored order, and shows the dialog. On OK it saves the new order and asks for
        /// a file name. It returns true only when a name was chosen and WriteFile was called; the
        /// result of WriteFile itself is not checked.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool CreateXml()
        {
            ValleLia.Entities.Drawing.SystematicOrder order;
            SystematicsDuct datas = new SystematicsDuct();
            SystematicsDuct systematicss = datas;
            // The field is assigned before Add so that IsOutputEntity and CreateXmlDocument later
            // read the same populated collection.
            this.datas = datas;
            // The callback of the new collection filters the search to entities that have been
            // numbered. The result is then added to that same collection.
            DbEntities source = base.FindEntities(new ValleLia.Databases.FindEntitiesCallback(systematicss.FindEntitiesCallbackNumberinged));
            this.datas.Add(source);

            // When nothing is numbered, this only shows an error and does not return. The dialog
            // still opens with an empty list.
            if (this.datas.SystematicsDic.Count == 0)
            {
                ValleLia.Application.Message.Error("不存在进行过编号的路由。请使用[编号]命令进行编号之后再实施");
            }
			

            // Starts as null and is filled, if at all, by the overridable chart-name hook through
            // its ref parameter.
            Dictionary<string, Dictionary<string, string>> systematicNames = null;
            Dictionary<string, List<string>> names = this.GetFabricateDuctChartFileNames(ref systematicNames);

            order = null;
            // The drawing may already hold a stored order entity. Only the first one found is
            // used, and further instances are ignored.
            DbEntities entitiesOf = base.FindEntities(typeof(ValleLia.Entities.Drawing.SystematicOrder));
            if ((entitiesOf != null) && (entitiesOf.Count > 0))
            {
                // The enumerator over the found entities' values is advanced once to take the
                // first stored order. An empty collection leaves order null.
                Dictionary<uint, ValleLia.Databases.DbEntity>.ValueCollection.Enumerator enumerator = entitiesOf.Values.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    order = (ValleLia.Entities.Drawing.SystematicOrder)enumerator.Current;
                }
            }
            if (order == null)
            {
                order = (ValleLia.Entities.Drawing.SystematicOrder)base.CreateEntity(typeof(ValleLia.Entities.Drawing.SystematicOrder));
            }
            // Sorts the systematics into the saved duct order before the dialog shows them, so the
            // user sees the previous arrangement.
            this.datas.Sort(order.DuctOrder);

            // The two enums are bridged by name. Each ExportModes value of the command must
            // therefore have a member with the same name in the settings enum.
            FabricateDuctExportSettings.ExportModes mode = StringConvert.ToEnum<FabricateDuctExportSettings.ExportModes>(this.ExportMode.ToString());
            this.dlg = new FabricateDuctExportDialog(this.datas, names, systematicNames, mode);
            // Template changes in the dialog are routed to the overridable TemplateChanged hook.
            this.dlg.TemplateChanged += new EventHandler(this.TemplateChanged);
            // Invoked once by hand with null arguments, so that a derived command can prepare for
            // the initial template before the dialog is shown.
            this.TemplateChanged(null, null);
            // Everything after this point runs only when the dialog closes with OK. Any other
            // result returns false without writing.
            if (ValleLia.Application.ModalDialog.Show(this.dlg) == System.Windows.Forms.DialogResult.OK)
            {
                // Stores the possibly reordered sequence back into the order entity. This happens
                // even if the user then cancels the file dialog.
                order.DuctOrder = this.datas.GetOrder();
                string fileName = this.GetFileName();
                if (!string.IsNullOrEmpty(fileName))
                {
                    // Cleared just before writing, because IsUnSupportedShapeEntity appends to
                    // this list while WriteFile builds the document.
                    this.unSupportedEntitySystematicName.Clear();
                    this.WriteFile(fileName);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks for the output path with a save dialog. The start folder comes from a stored
        /// profile entry, and the suggested name is made unique in that folder. On OK the chosen
        /// folder is saved back. An empty string signals cancellation to CreateXml.
        /// </summary>
        protected virtual string GetFileName()
        {
            // Profile key under which the last used export directory is remembered between runs.
            string profile = "CmdPanel.Drawing.FabricateDuctFPCExport.DirName";
            SaveFileDialog dialog = new SaveFileDialog
            {
                InitialDirectory = ValleLia.Application.Parameters.GetDirectory(profile),
                DefaultExt = FPCLinkFileExtension,
                Filter = "Mirozo专用莱辅络链接文件(*.RebroLinkToMirozo)|*.RebroLinkToMirozo",
                RestoreDirectory = true,
                FilterIndex = 0,
                Title = "Mirozo专用莱辅络链接文件保存",
                FileName = "CAM链接(Mirozo)" + "（" + base.DocumentName + "）"
            };
            dialog.FileOk += new System.ComponentModel.CancelEventHandler(ValleLia.Application.Tools.CheckFileNameLength);
            // Turns the suggested name into one that does not yet exist in the initial directory
            // with the link extension, so the default does not overwrite an earlier export.
            dialog.FileName = ValleLia.Math.StringConvert.GetUniqueFileName(dialog.InitialDirectory, dialog.FileName, dialog.DefaultExt, true, false);
            // On OK, the directory of the chosen file is remembered under the profile key for the
            // next export.
            if (ValleLia.Application.ModalDialog.Show(dialog) == System.Windows.Forms.DialogResult.OK)
            {
                ValleLia.Application.Parameters.set_String(profile, System.IO.Path.GetDirectoryName(dialog.FileName));
                return dialog.FileName;
            }
            // Empty result means the user cancelled. CreateXml checks this with IsNullOrEmpty and
            // writes nothing.
            return "";
        }

        /// <summary>
        /// Builds the export XML. A Version element comes first, followed by one Parts element per
        /// output entity. Systematics are walked in dictionary key order, skipping those whose
        /// Output flag is off, and their ducts' entities are passed through IsOutputEntity. It
        /// returns null if the document or its root could not be created. propertyKeyList null
        /// means no property category is written.
        /// </summary>
        protected XmlDocument CreateXmlDocument(List<string> propertyKeyList)
        {
            // Every element below is created in the root element's namespace, so the root created
            // here fixes the namespace of the whole document.
            XmlDocument document = ValleLia.Tools.Xml.CreateXmlDocument(false);
            if (document == null)
            {
                return null;
            }
            XmlElement documentElement = document.DocumentElement;
            if (documentElement == null)
            {
                return null;
            }

            // The version of the running application is written once at the top, before any parts.
            XmlElement newChild = CreateXmlElement_RebroVersion(document, documentElement.NamespaceURI);
            documentElement.AppendChild(newChild);
            // The entity tree snapshot is taken once and shared by all property lookups, rather
            // than fetched per entity.
            EntityTreeNodes node = base.EntityTreePanel.GetEntityTreeNodes(true);
            // Iterates the systematics dictionary. The export order is whatever order the
            // dictionary yields its keys.
            foreach (string str in this.datas.SystematicsDic.Keys)
            {
                SystematicDuct duct = this.datas.SystematicsDic[str];
                // Systematics the user unchecked in the dialog are skipped entirely, including all
                // their entities.
                if (duct.Output)
                {
                    foreach (FabricateDuct duct2 in duct.GetList())
                    {
                        foreach (ValleLia.Entities.Facility.FacilityEntity entity in duct2.Entities)
                        {
                            // Applies the dialog filters. For unsupported shapes it also records
                            // the entity's name as a side effect.
                            if (this.IsOutputEntity(entity))
                            {
                                XmlElement element = document.CreateElement("Parts", documentElement.NamespaceURI);
                                element.AppendChild(this.CreateXmlElement_System(entity, document, documentElement.NamespaceURI));
                                element.AppendChild(this.CreateXmlElement_Method(entity, document, documentElement.NamespaceURI));
                                element.AppendChild(this.CreateXmlElement_Parts(entity, document, documentElement.NamespaceURI));
                                element.AppendChild(this.CreateXmlElement_Parameters(entity, document, documentElement.NamespaceURI));
                                // The opening category is appended only for ducts or chambers that
                                // have at least one connected wedge entity. Other parts have no
                                // "開口" child at all.
                                if (FabricateDuctFPCExport.HaveOpening(entity))
                                {
                                    element.AppendChild(this.CreateXmlElement_Openings(entity, document, documentElement.NamespaceURI));
                                }
                                // Property values are written only when a key list was supplied.
                                // The parameterless overload passes null and so omits this
                                // category.
                                if (propertyKeyList != null)
                                {
                                    element.AppendChild(this.CreateXmlElement_Properties(entity, propertyKeyList, node, document, documentElement.NamespaceURI));
                                }
                                documentElement.AppendChild(element);
                            }
                        }
                    }
                }
            }
            return document;
        }

        /// <summary>
        /// Convenience overload without a property category. WriteFile uses this one.
        /// </summary>
        protected XmlDocument CreateXmlDocument()
        {
            return this.CreateXmlDocument(null);
        }

        /// <summary>
        /// Writes the link file. The XML is saved under the inherited XML file name in a fresh
        /// temporary folder, and that folder is compressed with the inherited password into
        /// fileName. The temporary folder is then deleted and the explorer opened on the result. It
        /// returns false only when the document could not be built.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected virtual bool WriteFile(string fileName)
        {
            XmlDocument document = this.CreateXmlDocument();
            if (document == null)
            {
                return false;
            }
            // The temporary folder must be created first, because its whole content becomes the
            // compressed file.
            string str = ValleLia.Application.Temporary.CreateFolder();
            // Path joined with a backslash, so the inherited file name is expected to be a bare
            // file name without directory parts.
            document.Save(str + @"\" + FPCXmlFileName);
            // When the named debug flag is on, the uncompressed folder contents are also copied
            // next to the target file so the raw XML can be inspected.
            if (ValleLia.Application.get_Debug("角ダクト加工"))
            {
                string sourceDirName = System.IO.Directory.GetParent(fileName).ToString();
                ValleLia.Application.Directories.DirectoryCopy(str, sourceDirName, false);
            }
            // Compression happens before the temporary folder is deleted; deleting first would
            // leave nothing to pack.
            ValleLia.Application.Zip.Compress(str, fileName, FPCLinkFilePassword, "Mirozo专用莱辅络链接文件保存");
            // Removes the temporary folder whether or not the debug copy was made.
            ValleLia.Application.Temporary.DeleteFolder(str);
            ValleLia.Application.Tools.OpenExplorer(fileName);
            return true;
        }

        /// <summary>
        /// Overridable hook for template changes in the dialog. CreateXml also calls it once
        /// directly with null arguments; here it does nothing.
        /// </summary>
        protected virtual void TemplateChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Version element whose text is the running application's version string.
        /// </summary>
        private XmlElement CreateXmlElement_RebroVersion(XmlDocument doc, string namespaceURI)
        {
            XmlElement element = doc.CreateElement("Version", namespaceURI);
            element.InnerText = ValleLia.Application.Info.VersionText;
            return element;
        }

        /// <summary>
        /// Builds the "系統" category with three items: systematic name, systematic number and the
        /// entity's database ID. Each value is converted to a string, so the reader receives text
        /// only.
        /// </summary>
        private XmlElement CreateXmlElement_System(ValleLia.Entities.Facility.FacilityEntity fEntity, XmlDocument doc, string namespaceURI)
        {
            XmlElement element = doc.CreateElement("Category", namespaceURI);
            element.SetAttribute("Key", "系統");
            XmlElement element2 = doc.CreateElement("Item", namespaceURI);
            element2.SetAttribute("Key", "系統名");
            // Name and number are written separately here. The unsupported-shape list joins them
            // as "Name-Number" instead.
            element2.SetAttribute("Value", fEntity.SystematicName.ToString());
            element.AppendChild(element2);
            XmlElement element3 = doc.CreateElement("Item", namespaceURI);
            element3.SetAttribute("Key", "番号");
            short systematicNumber = fEntity.SystematicNumber;
            element3.SetAttribute("Value", systematicNumber.ToString());
            element.AppendChild(element3);
            XmlElement element4 = doc.CreateElement("Item", namespaceURI);
            element4.SetAttribute("Key", "要素ID");
            uint id = fEntity.ID;
            element4.SetAttribute("Value", id.ToString());
            element.AppendChild(element4);
            return element;
        }

        /// <summary>
        /// Builds the "加工方法" category: purpose, material, pressure, methods 1 to 4, thickness,
        /// seam, reinforcing rib, seal, optional horizontal and vertical reinforcement, and
        /// insulation. Each listed value is turned into an index into an application value list
        /// plus a Note holding the matched name. A name missing from its list is written as index 0
        /// with Note "无".
        /// </summary>
        private XmlElement CreateXmlElement_Method(ValleLia.Entities.Facility.FacilityEntity fEntity, XmlDocument doc, string namespaceURI)
        {
            XmlElement element = doc.CreateElement("Category", namespaceURI);
            element.SetAttribute("Key", "加工方法");
            ValleLia.Entities.Facility.Purpose purpose = fEntity.GetPurpose();
            // With no purpose, the display name is empty. It is then not found in the list and
            // falls to index 0 below.
            string displayName = (purpose != null) ? ValleLia.Application.PurposeList.GetPurposeItem(purpose.Kind, purpose.PurposeType).DisplayName : "";
            ValueList list = ValleLia.Application.ValueLists["FabricateDuctMethodTargetPurposes"];
            // The position in the purpose list is shifted by one, so the first listed purpose is
            // written as 1 and 0 stays free for the "无" case chosen below.
            int purposeIndex = list.get_IndexOfName(displayName) + 1;
            string name = displayName;
            // The found-in-list check decides the fallback, overriding whatever IndexOfName
            // returned for a missing name.
            if (!list.ContainsName(displayName))
            {
                purposeIndex = 0;
                name = "无";
            }
            XmlElement element2 = doc.CreateElement("Item", namespaceURI);
            element2.SetAttribute("Key", "用途");
            element2.SetAttribute("Value", purposeIndex.ToString());
            element2.SetAttribute("Note", name);
            element.AppendChild(element2);

            // Material and pressure both come from the parts subset. Without a subset they are
            // empty strings and end up as the "无" fallback.
            ValleLia.Entities.Facility.PartsSubSet subset = fEntity.GetPartsSubSet();
            string str3 = "";
            if (subset != null)
            {
                // Cube-cylinder bump hoppers read the fabrication material; all other entities
                // read the duct material.
                str3 = fEntity.IsCubeCylinderBumpHopper() ? subset.GetFabricateDuctMaterial() : subset.GetDuctMaterial();
            }
            ValueList materials = ValleLia.Application.ValueLists["FabricateDuctMethodTargetMaterials"];
            // The material index is written as the plain list position, without the +1 shift used
            // for purpose, seam and seal.
            int materialIndex = materials.get_IndexOfName(str3);
            string str4 = str3;
            if (!materials.ContainsName(str3))
            {
                materialIndex = 0;
                str4 = "无";
            }
            XmlElement element3 = doc.CreateElement("Item", namespaceURI);
            element3.SetAttribute("Key", "材料");
            element3.SetAttribute("Value", materialIndex.ToString());
            element3.SetAttribute("Note", str4);
            element.AppendChild(element3);
            // Pressure follows the same pattern as material: the plain list position, or 0 with
            // "无" when the name is not listed.
            string str5 = (subset != null) ? subset.GetDuctPressure() : "";
            ValueList pressures = ValleLia.Application.ValueLists["FabricateDuctMethodTargetPressures"];
            int pressureIndex = pressures.get_IndexOfName(str5);
            string str6 = str5;
            if (!pressures.ContainsName(str5))
            {
                pressureIndex = 0;
                str6 = "无";
            }
            XmlElement element4 = doc.CreateElement("Item", namespaceURI);
            element4.SetAttribute("Key", "仕様");
            element4.SetAttribute("Value", pressureIndex.ToString());
            element4.SetAttribute("Note", str6);
            element.AppendChild(element4);
            // The method map is keyed by port number. The two exchange calls below reorder it in
            // place before slots 1 to 4 are written, so the written slots follow the export's own
            // port numbering.
            Dictionary<short, string> methods = fEntity.GetFabricateDuctMethodValues();
            // The cube-cylinder swap must run before the port-number rotation, since both rewrite
            // the same map entries.
            this.ExchangeChainedItemForCubeCylinderEntity(fEntity, methods);
            this.ExchangeChainedItemForDifferentPortNo(fEntity, methods);
            ValueList methodModes = ValleLia.Application.ValueLists["FabricateDuctMethodOutputMethodModes"];
            // Exactly four method items are always written, keyed "工法1" to "工法4". Ports beyond 4
            // are not exported, and missing ports become index 0 with Note "无".
            for (int i = 1; i <= 4; i++)
            {
                int methodIndex = 0;
                string methodName = "无";
                short key = (short)i;
                // A method is used only when its port exists and its name is in the method-mode
                // list. For example, an unknown method name on port 2 still produces "工法2" with
                // index 0 and Note "无".
                if (methods.ContainsKey(key) && methodModes.ContainsName(methods[key]))
                {
                    methodName = methods[key];
                    methodIndex = methodModes.get_IndexOfName(methodName);
                }
                XmlElement element5 = doc.CreateElement("Item", namespaceURI);
                element5.SetAttribute("Key", "工法" + i);
                element5.SetAttribute("Value", methodIndex.ToString());
                element5.SetAttribute("Note", methodName);
                element.AppendChild(element5);
            }
            // Thickness is written as the raw string from the entity, with no list lookup and an
            // empty Note.
            string value = fEntity.GetFabricateDuctThicknessValue();
            XmlElement element6 = doc.CreateElement("Item", namespaceURI);
            element6.SetAttribute("Key", "板厚");
            element6.SetAttribute("Value", value);
            element6.SetAttribute("Note", "");
            element.AppendChild(element6);
            string seam = fEntity.GetFabricateDuctSeamValue();
            ValueList options = ValleLia.Application.ValueLists["FabricateDuctMethodOutputSeams"];
            // Seam uses the +1 shift: the first listed seam becomes 1, and an unlisted seam
            // becomes 0 with "无".
            int optionIndex = options.get_IndexOfName(seam) + 1;
            string str8 = seam;
            if (!options.ContainsName(seam))
            {
                optionIndex = 0;
                str8 = "无";
            }
            XmlElement element7 = doc.CreateElement("Item", namespaceURI);
            element7.SetAttribute("Key", "はぜ");
            element7.SetAttribute("Value", optionIndex.ToString());
            element7.SetAttribute("Note", str8);
            element.AppendChild(element7);
            string str9 = fEntity.GetFabricateDuctReinforcingRibValue();
            ValueList reinforcingRibs = ValleLia.Application.ValueLists["FabricateDuctMethodOutputReinforcingRibs"];
            // Reinforcing rib uses the plain list position, without the shift.
            int ribIndex = reinforcingRibs.get_IndexOfName(str9);
            string str10 = str9;
            if (!reinforcingRibs.ContainsName(str9))
            {
                ribIndex = 0;
                str10 = "无";
            }
            XmlElement element8 = doc.CreateElement("Item", namespaceURI);
            element8.SetAttribute("Key", "補強リブ");
            element8.SetAttribute("Value", ribIndex.ToString());
            element8.SetAttribute("Note", str10);
            element.AppendChild(element8);
            string str11 = fEntity.GetFabricateDuctSealValue();
            options = ValleLia.Application.ValueLists["FabricateDuctMethodOutputSeals"];
            // The seal reuses the seam variables. Its index is again the position plus one, with
            // the same "无" fallback.
            optionIndex = options.get_IndexOfName(str11) + 1;
            str8 = str11;
            if (!options.ContainsName(str11))
            {
                optionIndex = 0;
                str8 = "无";
            }
            XmlElement element9 = doc.CreateElement("Item", namespaceURI);
            element9.SetAttribute("Key", "シール");
            element9.SetAttribute("Value", optionIndex.ToString());
            element9.SetAttribute("Note", str8);
            element.AppendChild(element9);
            // The horizontal and vertical reinforcement items are written only for entities that
            // enable this property. Both values are looked up by name in the same yes/no style
            // list, without a "无" fallback.
            if (fEntity.EnablePropertyDuctFabricateReinforcingHV)
            {
                string str12 = fEntity.GetFabricateDuctReinforcingHorizontalValue();
                int horizontalIndex = ValleLia.Application.ValueLists["BooleanFewOrNo2"].get_IndexOfName(str12);
                XmlElement element10 = doc.CreateElement("Item", namespaceURI);
                element10.SetAttribute("Key", "横補強");
                element10.SetAttribute("Value", horizontalIndex.ToString());
                element10.SetAttribute("Note", str12);
                element.AppendChild(element10);
                string str13 = fEntity.GetFabricateDuctReinforcingVerticalValue();
                options = ValleLia.Application.ValueLists["BooleanFewOrNo2"];
                optionIndex = options.get_IndexOfName(str13);
                element9 = doc.CreateElement("Item", namespaceURI);
                element9.SetAttribute("Key", "縦補強");
                element9.SetAttribute("Value", optionIndex.ToString());
                element9.SetAttribute("Note", str13);
                element.AppendChild(element9);
            }
            string parameter = null;
            // Insulation is read as a raw parameter value. It is looked up by value rather than by
            // name, and the Note receives the list name that belongs to that value.
            fEntity.GetParameter("Insulation", ref parameter);
            ValueList insulationValues = ValleLia.Application.ValueLists["BooleanFewOrNo2"];
            int index = insulationValues.get_IndexOfValue(parameter);
            string str15 = insulationValues.get_NameOfValue(parameter);
            XmlElement element11 = doc.CreateElement("Item", namespaceURI);
            element11.SetAttribute("Key", "保温");
            element11.SetAttribute("Value", index.ToString());
            element11.SetAttribute("Note", str15);
            element.AppendChild(element11);
            return element;
        }

        /// <summary>
        /// Builds the "部材" category by copying each (key, value, note) triple from the entity
        /// unchanged. A null list yields an empty category.
        /// </summary>
        private XmlElement CreateXmlElement_Parts(ValleLia.Entities.Facility.FacilityEntity fEntity, XmlDocument doc, string namespaceURI)
        {
            XmlElement element = doc.CreateElement("Category", namespaceURI);
            element.SetAttribute("Key", "部材");
            List<Tuple<string, string, string>> list = fEntity.GetFabricateDuctExportValues_PartsInfos();
            if (list != null)
            {
                foreach (Tuple<string, string, string> tuple in list)
                {
                    XmlElement element2 = doc.CreateElement("Item", namespaceURI);
                    element2.SetAttribute("Key", tuple.Item1);
                    element2.SetAttribute("Value", tuple.Item2);
                    element2.SetAttribute("Note", tuple.Item3);
                    element.AppendChild(element2);
                }
            }
            return element;
        }

        /// <summary>
        /// Builds the "パラメータ" category from the entity's (key, value, note) triples. Numeric values
        /// are rounded to whole numbers on the way out.
        /// </summary>
        private XmlElement CreateXmlElement_Parameters(ValleLia.Entities.Facility.FacilityEntity fEntity, XmlDocument doc, string namespaceURI)
        {
            XmlElement element = doc.CreateElement("Category", namespaceURI);
            element.SetAttribute("Key", "パラメータ");
            List<Tuple<string, string, string>> list = fEntity.GetFabricateDuctExportValues_Parameters();
            if (list != null)
            {
                foreach (Tuple<string, string, string> tuple in list)
                {
                    XmlElement element2 = doc.CreateElement("Item", namespaceURI);
                    element2.SetAttribute("Key", tuple.Item1);
                    // Round leaves non-numeric text untouched. For example, "152.5" becomes a
                    // whole number, while "A" stays "A".
                    element2.SetAttribute("Value", Round(tuple.Item2));
                    element2.SetAttribute("Note", tuple.Item3);
                    element.AppendChild(element2);
                }
            }
            return element;
        }

        /// <summary>
        /// Builds the "開口" category. Openings are numbered from 1 in the order GetOpenings returns
        /// them, and the category's Value attribute carries the total count.
        /// </summary>
        private XmlElement CreateXmlElement_Openings(ValleLia.Entities.Facility.FacilityEntity fEntity, XmlDocument doc, string namespaceURI)
        {
            XmlElement element = doc.CreateElement("Category", namespaceURI);
            element.SetAttribute("Key", "開口");
            int openingCount = 0;
            List<FabricateDuctOpening> openings = GetOpenings(fEntity);
            if (openings != null)
            {
                foreach (FabricateDuctOpening opening in openings)
                {
                    // The number is passed as the count plus one before the increment, so three
                    // openings are numbered 1, 2 and 3, and Value ends as 3.
                    XmlElement newChild = CreateXmlElement_Opening(opening, openingCount + 1, doc, namespaceURI);
                    element.AppendChild(newChild);
                    openingCount++;
                }
            }
            // The count includes only openings actually returned. Pairs that GetOpenings dropped,
            // because an item was null or no opening was built, are not counted.
            element.SetAttribute("Value", openingCount.ToString());
            return element;
        }

        /// <summary>
        /// Writes one "Opening" element with its number and then items in a fixed order: face,
        /// method, shape, expansion offsets (W and H for rectangles, D otherwise), X and Y, and
        /// finally W and H or D. Face and shape enums are turned into list names by their enum
        /// text.
        /// </summary>
        private XmlElement CreateXmlElement_Opening(FabricateDuctOpening opening, int count, XmlDocument doc, string namespaceURI)
        {
            XmlElement element2;
            XmlElement element3;
            XmlElement element4;
            XmlElement element5;
            XmlElement element6;
            string name = null;
            XmlElement element = doc.CreateElement("Opening", namespaceURI);
            element.SetAttribute("Value", count.ToString());
            element.SetAttribute("Note", "開口番号");

            ValueList list = ValleLia.Application.ValueLists["FabricateDuctOutputOpeningFaces"];
            // The enum's ToString text is matched as a list value. Its name is then looked up
            // again to get the index written to the file.
            string str2 = list.get_NameOfValue(opening.Plane.ToString());
            int faceIndex = list.get_IndexOfName(str2);
            XmlElement element7 = doc.CreateElement("Item", namespaceURI);
            element7.SetAttribute("Key", "開口面");
            element7.SetAttribute("Value", faceIndex.ToString());
            element7.SetAttribute("Note", str2);
            element.AppendChild(element7);

            list = ValleLia.Application.ValueLists["FabricateDuctMethodOutputMethodModes"];
            name = opening.Method;
            int methodIndex = list.get_IndexOfName(name);
            // An unknown or null method name is written as index 0 with Note "なし".
            if (!list.ContainsName(name))
            {
                name = "なし";
                methodIndex = 0;
            }
            XmlElement element8 = doc.CreateElement("Item", namespaceURI);
            element8.SetAttribute("Key", "工法");
            element8.SetAttribute("Value", methodIndex.ToString());
            element8.SetAttribute("Note", name);
            element.AppendChild(element8);

            list = ValleLia.Application.ValueLists["FabricateDuctOutputOpeningShapes"];
            // The shape is mapped like the face: the enum text is treated as a value, and the
            // index comes from its name.
            name = list.get_NameOfValue(opening.Type.ToString());
            int index = list.get_IndexOfName(name);
            element5 = doc.CreateElement("Item", namespaceURI);
            element5.SetAttribute("Key", "開口の形状");
            element5.SetAttribute("Value", index.ToString());
            element5.SetAttribute("Note", name);
            element.AppendChild(element5);

            element6 = doc.CreateElement("Item", namespaceURI);
            // Rectangles get two expansion items, W and H. All other types, including None, get a
            // single D item using OffsetD.
            if (opening.Type == FabricateDuctOpeningTypes.Rectangle)
            {
                element6.SetAttribute("Key", "開口の拡張W");
                element6.SetAttribute("Value", opening.OffsetW.ToString());
                element6.SetAttribute("Note", "");
                element.AppendChild(element6);
                element6 = doc.CreateElement("Item", namespaceURI);
                element6.SetAttribute("Key", "開口の拡張H");
                element6.SetAttribute("Value", opening.OffsetH.ToString());
            }
            else
            {
                element6.SetAttribute("Key", "開口の拡張D");
                element6.SetAttribute("Value", opening.OffsetD.ToString());
            }
            element6.SetAttribute("Note", "");
            element.AppendChild(element6);

            // X and Y are rounded to whole numbers through Round. Expansion offsets above are
            // written without rounding.
            element3 = doc.CreateElement("Item", namespaceURI);
            element3.SetAttribute("Key", "X");
            element3.SetAttribute("Value", Round(opening.X.ToString()));
            element3.SetAttribute("Note", "");
            element.AppendChild(element3);
            element2 = doc.CreateElement("Item", namespaceURI);
            element2.SetAttribute("Key", "Y");
            element2.SetAttribute("Value", Round(opening.Y.ToString()));
            element2.SetAttribute("Note", "");
            element.AppendChild(element2);

            // Size items are written only for rectangle and circle. A None type ends after X and
            // Y.
            switch (opening.Type)
            {
                case FabricateDuctOpeningTypes.Rectangle:
                    element4 = doc.CreateElement("Item", namespaceURI);
                    element4.SetAttribute("Key", "W");
                    element4.SetAttribute("Value", Round(opening.W.ToString()));
                    element4.SetAttribute("Note", "");
                    element.AppendChild(element4);
                    element2 = doc.CreateElement("Item", namespaceURI);
                    element2.SetAttribute("Key", "H");
                    element2.SetAttribute("Value", Round(opening.H.ToString()));
                    element2.SetAttribute("Note", "");
                    element.AppendChild(element2);
                    return element;

                case FabricateDuctOpeningTypes.Circle:
                    element2 = doc.CreateElement("Item", namespaceURI);
                    element2.SetAttribute("Key", "D");
                    element2.SetAttribute("Value", Round(opening.D.ToString()));
                    element2.SetAttribute("Note", "");
                    element.AppendChild(element2);
                    return element;
            }
            return element;
        }

        /// <summary>
        /// Builds the "プロパティ" category from GetPropertyValues, writing one item per key/value pair
        /// without a Note attribute.
        /// </summary>
        private XmlElement CreateXmlElement_Properties(ValleLia.Entities.Facility.FacilityEntity fEntity, List<string> propertyKeyList, EntityTreeNodes entityTreeNodes, XmlDocument doc, string namespaceURI)
        {
            XmlElement element = doc.CreateElement("Category", namespaceURI);
            element.SetAttribute("Key", "プロパティ");
            Dictionary<string, string> values = this.GetPropertyValues(fEntity, propertyKeyList, entityTreeNodes);
            foreach (string str in values.Keys)
            {
                XmlElement element2 = doc.CreateElement("Item", namespaceURI);
                element2.SetAttribute("Key", str);
                element2.SetAttribute("Value", values[str]);
                element.AppendChild(element2);
            }
            return element;
        }

        /// <summary>
        /// For cube-cylinder hoppers, bump hoppers and canvases, the methods of ports 1 and 2 are
        /// swapped when port 1 is not a rectangular duct. Both ports must exist in the map.
        /// </summary>
        private void ExchangeChainedItemForCubeCylinderEntity(ValleLia.Entities.Facility.FacilityEntity fEntity, Dictionary<short, string> methods)
        {
            if ((fEntity.IsCubeCylinderHopper() || fEntity.IsCubeCylinderBumpHopper()) || fEntity.IsCubeCylinderCanvas())
            {
                // The swap needs both keys. With only one of them present, the map is left as it
                // is.
                if ((methods.ContainsKey(1) && methods.ContainsKey(2)) && !fEntity.get_ChainedItem(1).Size.IsRectDuctType())
                {
                    string str = methods[1];
                    methods[1] = methods[2];
                    methods[2] = str;
                }
            }
        }

        /// <summary>
        /// Remaps port numbers for separators. A plain separator swaps ports 1 and 3. The three-way
        /// variant rotates 1, 2 and 3, but only when all three ports are present.
        /// </summary>
        private void ExchangeChainedItemForDifferentPortNo(ValleLia.Entities.Facility.FacilityEntity fEntity, Dictionary<short, string> methods)
        {
            // Plain separator branch. For example, {1:a, 3:c} becomes {1:c, 3:a}, and port 2, if
            // present, is untouched.
            if (fEntity.IsSeparater())
            {
                if (methods.ContainsKey(1) && methods.ContainsKey(3))
                {
                    string str = methods[1];
                    methods[1] = methods[3];
                    methods[3] = str;
                }
            }
            else if ((fEntity.IsSeparater3() && methods.ContainsKey(1)) && (methods.ContainsKey(2) && methods.ContainsKey(3)))
            {
                // Rotation for the three-way separator. For example, {1:a, 2:b, 3:c} becomes {1:c,
                // 2:a, 3:b}.
                string str2 = methods[1];
                methods[1] = methods[3];
                methods[3] = methods[2];
                methods[2] = str2;
            }
        }

        /// <summary>
        /// Applies the dialog's output filters. Ducts are filtered by four length/opening
        /// combinations and by thickness. Other entities are filtered by export mode, supported
        /// shape, target type list and a separate thickness pair. Reads dlg, so it needs CreateXml
        /// to have created the dialog.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsOutputEntity(ValleLia.Entities.Facility.FacilityEntity fEntity)
        {
            // Ducts are recognised by exact type-name text. Every other type goes through the
            // parts branch.
            if (fEntity.EntityType == "Facility.Duct.Duct")
            {
                bool isMaxLength = FabricateDuctFPCExport.IsMaxLength(fEntity);
                bool hasOpening = FabricateDuctFPCExport.HaveOpening(fEntity);
                // The four checks below cover each length/opening combination once. A duct is
                // dropped when the dialog box for its combination is off; for example, a
                // full-length duct without openings needs the first flag.
                if ((!this.dlg.OutputDuctMaxLengthNotHaveOpening && isMaxLength) && !hasOpening)
                {
                    return false;
                }
                if ((!this.dlg.OutputDuctMaxLengthHaveOpening && isMaxLength) && hasOpening)
                {
                    return false;
                }
                if ((!this.dlg.OutputDuctNotMaxLengthNotHaveOpening && !isMaxLength) && !hasOpening)
                {
                    return false;
                }
                if ((!this.dlg.OutputDuctNotMaxLengthHaveOpening && !isMaxLength) && hasOpening)
                {
                    return false;
                }
                // Thickness filter for ducts: the normal box governs ducts without T16, and the
                // T16 box governs T16 ducts.
                if ((!this.dlg.OutputDuctThicknessNormal && !fEntity.T16) || (!this.dlg.OutputDuctT16 && fEntity.T16))
                {
                    return false;
                }
            }
            else
            {
                // In the straight-list mode, the only non-duct entities kept are short pipes, and
                // only when their box is on.
                if (this.ExportMode == FabricateDuctCommonCommand.ExportModes.StraightList)
                {
                    if ((fEntity.EntityType != "Facility.ShortPipe.ShortPipe") || !this.dlg.OutputShortPipe)
                    {
                        return false;
                    }
                }
                else
                {
                    // The shape check runs only in link-file mode. Because it records rejected
                    // entities, those are reported even if the type filter below would also have
                    // rejected them.
                    if ((this.ExportMode == FabricateDuctCommonCommand.ExportModes.LinkFile) && this.IsUnSupportedShapeEntity(fEntity))
                    {
                        return false;
                    }
                    // The entity's type must be among the types checked in the dialog.
                    if (!this.dlg.OutputPartsTargetEntities.Contains(fEntity.EntityType))
                    {
                        return false;
                    }
                }

                // Non-duct thickness filter, using the parts pair of dialog flags instead of the
                // duct pair.
                if ((!this.dlg.OutputPartsThicknessNormal && !fEntity.T16) || (!this.dlg.OutputPartsT16 && fEntity.T16))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when a duct has at least one connected wedge or wedge-route pair, or a chamber has
        /// at least one wedge-route pair. A pair counts only when both the chained item and the
        /// entity are non-null. All other entity types return false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool HaveOpening(ValleLia.Entities.Facility.FacilityEntity fEntity)
        {
            int openingCount = 0;
            ValleLia.Entities.Facility.Duct duct = fEntity as ValleLia.Entities.Facility.Duct;
            if (duct != null)
            {
                List<ChainedItem> nos = new List<ChainedItem>();
                List<ValleLia.Entities.Facility.FacilityEntity> wedgeEntities = new List<ValleLia.Entities.Facility.FacilityEntity>();
                duct.GetWedgeEntities(nos, wedgeEntities);
                // The entity list is indexed by the chained-item index, so both lists filled by
                // the call must have the same length.
                for (int i = 0; i < nos.Count; i++)
                {
                    ChainedItem item = nos[i];
                    ValleLia.Entities.Facility.FacilityEntity entity = wedgeEntities[i];
                    if ((item != null) && (entity != null))
                    {
                        openingCount++;
                    }
                }
                // For ducts, wedge-route pairs are counted in addition to the wedge pairs above.
                List<ChainedItem> items = new List<ChainedItem>();
                List<ValleLia.Entities.Facility.FacilityEntity> routeEntities = new List<ValleLia.Entities.Facility.FacilityEntity>();
                duct.GetWedgeRouteEntities(items, routeEntities);
                for (int i = 0; i < items.Count; i++)
                {
                    ChainedItem item2 = items[i];
                    ValleLia.Entities.Facility.FacilityEntity entity2 = routeEntities[i];
                    if ((item2 != null) && (entity2 != null))
                    {
                        openingCount++;
                    }
                }
            }
            else
            {
                // Chambers contribute only wedge-route pairs.
                ValleLia.Entities.Facility.Chamber chamber = fEntity as ValleLia.Entities.Facility.Chamber;
                if (chamber != null)
                {
                    List<ChainedItem> itemList = new List<ChainedItem>();
                    List<ValleLia.Entities.Facility.FacilityEntity> routeEntities = new List<ValleLia.Entities.Facility.FacilityEntity>();
                    chamber.GetWedgeRouteEntities(itemList, routeEntities);
                    for (int i = 0; i < itemList.Count; i++)
                    {
                        ChainedItem item3 = itemList[i];
                        ValleLia.Entities.Facility.FacilityEntity entity3 = routeEntities[i];
                        if ((item3 != null) && (entity3 != null))
                        {
                            openingCount++;
                        }
                    }
                }
            }
            // Only whether the count is positive matters. The count itself is not used further.
            if (openingCount > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Flags shapes the link file cannot hold: chambers with a notch, and elbow joints whose
        /// "Angle" parameter is above 90. Each rejected entity is appended to the report list as
        /// "Name-Number".
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsUnSupportedShapeEntity(ValleLia.Entities.Facility.FacilityEntity fEntity)
        {
            string parameter = null;
            ValleLia.Entities.Facility.Chamber chamber = fEntity as ValleLia.Entities.Facility.Chamber;
            // Any notched chamber is rejected regardless of its other properties.
            if ((chamber != null) && chamber.IsNotch)
            {
                this.unSupportedEntitySystematicName.Add(fEntity.SystematicName + "-" + fEntity.SystematicNumber);
                return true;
            }
            ValleLia.Entities.Facility.DuctJoint joint = fEntity as ValleLia.Entities.Facility.DuctJoint;
            if ((joint != null) && fEntity.IsElbow())
            {
                joint.GetParameter("Angle", ref parameter);
                double angle = StringConvert.ToDouble(parameter);
                // Angles within 0.01 of 90 are still accepted. For example, 90.005 passes, 90.2 is
                // rejected, and 45 is accepted.
                if ((angle > 90.0) && !Calc.IsNearValue(angle, 90.0, 0.01))
                {
                    this.unSupportedEntitySystematicName.Add(fEntity.SystematicName + "-" + fEntity.SystematicNumber);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the "Length" parameter matches the "定尺長さ" parameter within Calc.IsNearValue's
        /// default tolerance. It returns false if either parameter is missing.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected static bool IsMaxLength(ValleLia.Entities.Facility.FacilityEntity fEntity)
        {
            double standardLength;
            double length;
            string str = null;
            string str2 = null;
            // The second parameter is read only if the first succeeded, so a missing Length alone
            // yields false.
            if (fEntity.GetParameter("Length", ref str) && fEntity.GetParameter("定尺長さ", ref str2))
            {
                length = StringConvert.ToDouble(str);
                standardLength = StringConvert.ToDouble(str2);
                return Calc.IsNearValue(length, standardLength);
            }
            return false;
        }

        /// <summary>
        /// Collects opening descriptions from the same pairs that HaveOpening counts. Ducts use
        /// wedge and then wedge-route pairs. Chambers use wedge-route pairs, built as
        /// connecting-duct openings when the chamber is a connecting duct. It returns an empty list
        /// for other entity types.
        /// </summary>
        private static List<FabricateDuctOpening> GetOpenings(ValleLia.Entities.Facility.FacilityEntity fEntity)
        {
            ValleLia.Entities.Facility.Duct duct = fEntity as ValleLia.Entities.Facility.Duct;
            ValleLia.Entities.Facility.Chamber chamber = fEntity as ValleLia.Entities.Facility.Chamber;
            List<FabricateDuctOpening> list = new List<FabricateDuctOpening>();
            if (duct != null)
            {
                List<ChainedItem> nos = new List<ChainedItem>();
                List<ValleLia.Entities.Facility.FacilityEntity> wedgeEntities = new List<ValleLia.Entities.Facility.FacilityEntity>();
                duct.GetWedgeEntities(nos, wedgeEntities);
                for (int i = 0; i < nos.Count; i++)
                {
                    ChainedItem item = nos[i];
                    ValleLia.Entities.Facility.FacilityEntity entity = wedgeEntities[i];
                    if ((item != null) && (entity != null))
                    {
                        // Wedge openings come first, then route openings, which fixes the opening
                        // numbers written by CreateXmlElement_Openings.
                        FabricateDuctOpening opening = FabricateDuctFPCExport.GetOpening_Duct(duct, item, entity);
                        if (opening != null)
                        {
                            list.Add(opening);
                        }
                    }
                }
                List<ChainedItem> items = new List<ChainedItem>();
                List<ValleLia.Entities.Facility.FacilityEntity> routeEntities = new List<ValleLia.Entities.Facility.FacilityEntity>();
                duct.GetWedgeRouteEntities(items, routeEntities);
                for (int i = 0; i < items.Count; i++)
                {
                    ChainedItem item2 = items[i];
                    ValleLia.Entities.Facility.FacilityEntity entity2 = routeEntities[i];
                    if ((item2 != null) && (entity2 != null))
                    {
                        FabricateDuctOpening opening2 = FabricateDuctFPCExport.GetOpening_Duct(duct, item2, entity2);
                        if (opening2 != null)
                        {
                            list.Add(opening2);
                        }
                    }
                }
                return list;
            }
            // A chamber that is also a duct never gets here, because the duct branch returns
            // first.
            if (chamber != null)
            {
                List<ChainedItem> itemList = new List<ChainedItem>();
                List<ValleLia.Entities.Facility.FacilityEntity> routeEntities = new List<ValleLia.Entities.Facility.FacilityEntity>();
                chamber.GetWedgeRouteEntities(itemList, routeEntities);
                for (int i = 0; i < itemList.Count; i++)
                {
                    ChainedItem item3 = itemList[i];
                    ValleLia.Entities.Facility.FacilityEntity entity3 = routeEntities[i];
                    if ((item3 != null) && (entity3 != null))
                    {
                        FabricateDuctOpening opening3;
                        // Connecting ducts use their own frame, built from their first chained
                        // item, while ordinary chambers use world axes and the bounding box.
                        if (chamber.IsConnectingDuct())
                        {
                            opening3 = FabricateDuctFPCExport.GetOpening_ConnectingDuct(chamber, item3, entity3);
                        }
                        else
                        {
                            opening3 = FabricateDuctFPCExport.GetOpening_Chamber(chamber, item3, entity3);
                        }
                        if (opening3 != null)
                        {
                            list.Add(opening3);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Describes one opening on a duct face. It sets method, shape, size and offsets from the
        /// connected item, then chooses the face by comparing the item direction with the duct's
        /// "up" and side axes. X and Y are measured from a corner of that face, and Plane stays
        /// None when no face matches.
        /// </summary>
        private static FabricateDuctOpening GetOpening_Duct(ValleLia.Entities.Facility.Duct duct, ChainedItem item, ValleLia.Entities.Facility.FacilityEntity connectEntity)
        {
            FabricateDuctOpening opening = new FabricateDuctOpening();
            Dictionary<short, string> dictionary = connectEntity.GetFabricateDuctMethodValues();
            // The connected entity's method map must contain this item's number, because the
            // Dictionary indexer throws when the key is missing.
            opening.Method = dictionary[item.No];
            // Size checks run from most to least specific: rectangular duct, then pipe (inside
            // diameter), then circular duct (diameter). Anything else is typed None and gets no
            // size.
            if (item.Size.IsRectDuctType())
            {
                opening.Type = FabricateDuctOpeningTypes.Rectangle;
                opening.OffsetW = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetWValue());
                opening.OffsetH = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetHValue());
                // For a vertical connection, width and height are matched to the duct by checking
                // which of the item's Normal or YVector lies more along the duct direction. The
                // one lying more along the duct run takes the height, the other the width.
                if (item.Vector.IsParallel(ValleLia.Math.Point.ZVector))
                {
                    double normalComponent = Math.Abs(item.Normal.ComponentsOfVector(duct.Vector));
                    double yComponent = Math.Abs(item.YVector.ComponentsOfVector(duct.Vector));
                    if (normalComponent > yComponent)
                    {
                        opening.W = item.Size.Height;
                        opening.H = item.Size.Width;
                    }
                    else
                    {
                        opening.W = item.Size.Width;
                        opening.H = item.Size.Height;
                    }
                }
                else
                {
                    opening.W = item.IsSizeSwap() ? item.Size.Height : item.Size.Width;
                    opening.H = item.IsSizeSwap() ? item.Size.Width : item.Size.Height;
                }
                // When the duct itself runs vertically, W and H are swapped again after the choice
                // above.
                if (duct.get_ChainedItem(1).Vector.IsParallel(ValleLia.Math.Point.ZVector))
                {
                    Calc.Swap<double>(ref opening.W, ref opening.H);
                }
            }
            else if (item.Size.IsPipeType())
            {
                opening.Type = FabricateDuctOpeningTypes.Circle;
                opening.OffsetD = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetDValue());
                opening.D = item.Size.Inside;
            }
            else if (item.Size.IsCircleDuctType())
            {
                opening.Type = FabricateDuctOpeningTypes.Circle;
                opening.OffsetD = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetDValue());
                opening.D = item.Size.Diameter;
            }
            else
            {
                opening.Type = FabricateDuctOpeningTypes.None;
            }
            // The duct's first chained item supplies the frame: its direction is the run, and its
            // point is the origin for the face corners below.
            ChainedItem item2 = duct.ChainedItem1;
            ValleLia.Math.Point point = new ValleLia.Math.Point();
            ValleLia.Math.Point point2 = new ValleLia.Math.Point();
            double x;
            double height;
            ValleLia.Math.Point point3 = new ValleLia.Math.Point();
            // Compares how much Normal and YVector of the first item point along world Z, to
            // decide which of them serves as the duct's "up" axis.
            double normalZ = item2.Normal.ComponentsOfVector(ValleLia.Math.Point.ZVector);
            double yVectorZ = item2.YVector.ComponentsOfVector(ValleLia.Math.Point.ZVector);
            // YVector is taken as up when it has the larger Z component. Otherwise Normal is used,
            // and Value1 and Value2 swap roles.
            if (Math.Abs(normalZ) < Math.Abs(yVectorZ))
            {
                double sign;
                if (yVectorZ < 0.0)
                {
                    sign = -1.0;
                }
                else
                {
                    sign = 1.0;
                }
                // The sign makes the chosen up axis point to positive Z, so Top and Bottom below
                // match the world. A zero Z component counts as positive.
                point = item2.YVector * sign;
                // Side axis perpendicular to the run and "up". The height (height) is taken along
                // "up" and the width (x) along this axis, matching the axis chosen above.
                point2 = ValleLia.Math.Point.Cross(-item2.Vector, point);
                x = item2.Size.Value2;
                height = item2.Size.Value1;
            }
            else
            {
                double sign;
                if (normalZ < 0.0)
                {
                    sign = -1.0;
                }
                else
                {
                    sign = 1.0;
                }
                point = item2.Normal * sign;
                point2 = ValleLia.Math.Point.Cross(-item2.Vector, point);
                // In the Normal branch, width and height read Value1 and Value2 in the opposite
                // roles to the YVector branch.
                x = item2.Size.Value1;
                height = item2.Size.Value2;
            }
            // IsParallel fills this flag through ref. Each face test below requires it to be set,
            // not just parallelism.
            bool isOpposite = false;
            // Face tests run in order Top, Front, Back, Bottom, and the first match returns. An
            // item direction matching none of them leaves Plane as None.
            if (item.Vector.IsParallel(point, ref isOpposite) && isOpposite)
            {
                opening.Plane = FabricateDuctOpeningPlanes.Top;
                // Top corner: the first item's point shifted half the height along up and half the
                // width along the side axis. For example, height 400 and width 600 shift it 200
                // and 300.
                point3 = item2.Point + ((point * height) * 0.5) + ((point2 * x) * 0.5);
                // X is the distance along the reversed run direction from the corner. Y is taken
                // along a cross axis of the run and the face's negated axis, so each face has its
                // own Y direction.
                opening.X = Calc.Round((item.Point - point3).ComponentsOfVector(-item2.Vector));
                opening.Y = Calc.Round((item.Point - point3).ComponentsOfVector(ValleLia.Math.Point.Cross(-item2.Vector, -point)));
                return opening;
            }
            // Front face: item direction tested against the side axis. The corner moves down by
            // half the height instead of up.
            if (item.Vector.IsParallel(point2, ref isOpposite) && isOpposite)
            {
                opening.Plane = FabricateDuctOpeningPlanes.Front;
                point3 = (item2.Point - ((point * height) * 0.5)) + ((point2 * x) * 0.5);
                opening.X = Calc.Round((item.Point - point3).ComponentsOfVector(-item2.Vector));
                opening.Y = Calc.Round((item.Point - point3).ComponentsOfVector(ValleLia.Math.Point.Cross(-item2.Vector, -point2)));
                return opening;
            }
            // Back face: the side axis reversed, with the corner shifted up by half the height and
            // back by half the width.
            if (item.Vector.IsParallel(-point2, ref isOpposite) && isOpposite)
            {
                opening.Plane = FabricateDuctOpeningPlanes.Back;
                point3 = (item2.Point + ((point * height) * 0.5)) - ((point2 * x) * 0.5);
                opening.X = Calc.Round((item.Point - point3).ComponentsOfVector(-item2.Vector));
                opening.Y = Calc.Round((item.Point - point3).ComponentsOfVector(ValleLia.Math.Point.Cross(-item2.Vector, point2)));
                return opening;
            }
            // Bottom face: up reversed, with the corner shifted down by half the height and back
            // by half the width.
            if (item.Vector.IsParallel(-point, ref isOpposite) && isOpposite)
            {
                opening.Plane = FabricateDuctOpeningPlanes.Bottom;
                point3 = (item2.Point - ((point * height) * 0.5)) - ((point2 * x) * 0.5);
                opening.X = Calc.Round((item.Point - point3).ComponentsOfVector(-item2.Vector));
                opening.Y = Calc.Round((item.Point - point3).ComponentsOfVector(ValleLia.Math.Point.Cross(-item2.Vector, point)));
                return opening;
            }
            // No face matched. The opening keeps its type, size and method but has zero X and Y.
            opening.Plane = FabricateDuctOpeningPlanes.None;
            return opening;
        }

        /// <summary>
        /// Describes one opening on a box-shaped chamber, using world axes. Top and Bottom come
        /// from Z, Front and Back from Y, and Left and Right from X. Face size comes from the
        /// chamber's bounding box, reduced for insulation, and X and Y are measured from the face
        /// corner built from the chamber center.
        /// </summary>
        private static FabricateDuctOpening GetOpening_Chamber(ValleLia.Entities.Facility.Chamber chamber, ChainedItem item, ValleLia.Entities.Facility.FacilityEntity connectEntity)
        {
            double height = 0.0;
            double width = 0.0;
            FabricateDuctOpening opening = new FabricateDuctOpening();
            Dictionary<short, string> dictionary = connectEntity.GetFabricateDuctMethodValues();
            // Same precondition as for ducts: the method map must hold this item's number.
            opening.Method = dictionary[item.No];
            if (item.Size.IsRectDuctType())
            {
                opening.Type = FabricateDuctOpeningTypes.Rectangle;
                opening.OffsetW = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetWValue());
                opening.OffsetH = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetHValue());
                opening.W = item.IsSizeSwap() ? item.Size.Height : item.Size.Width;
                opening.H = item.IsSizeSwap() ? item.Size.Width : item.Size.Height;
                // Vertical rectangular connections get W and H swapped when the item's Normal has
                // a larger world X component than its YVector, so W follows world X.
                if (item.Vector.IsParallel(ValleLia.Math.Point.ZVector) && (!item.Vector.IsParallel(ValleLia.Math.Point.XVector) ? !item.Vector.IsParallel(ValleLia.Math.Point.YVector) : true))
                {
                    ValleLia.Math.Point point = item.YVector;
                    // Compares the X components of Normal and YVector. This keeps the opening's
                    // width along the face's point2 axis, which is world X for Top and Bottom.
                    if (Math.Abs(item.Normal.ComponentsOfVector(ValleLia.Math.Point.XVector)) > Math.Abs(point.ComponentsOfVector(ValleLia.Math.Point.XVector)))
                    {
                        Calc.Swap<double>(ref opening.W, ref opening.H);
                    }
                }
            }
            else if (item.Size.IsPipeType())
            {
                opening.Type = FabricateDuctOpeningTypes.Circle;
                opening.OffsetD = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetDValue());
                opening.D = item.Size.Inside;
            }
            else if (item.Size.IsCircleDuctType())
            {
                opening.Type = FabricateDuctOpeningTypes.Circle;
                opening.OffsetD = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetDValue());
                opening.D = item.Size.Diameter;
            }
            else
            {
                opening.Type = FabricateDuctOpeningTypes.None;
            }
            // Set by each IsParallel call. It chooses between the two faces of each axis pair.
            bool isOpposite = false;
            ValleLia.Math.Point point2 = new ValleLia.Math.Point();
            ValleLia.Math.Point point3 = new ValleLia.Math.Point();
            // Item direction along Z: the opposite flag selects Top, and otherwise Bottom. In-face
            // axes are X plus Y or minus Y.
            if (item.Vector.IsParallel(ValleLia.Math.Point.ZVector, ref isOpposite))
            {
                ValleLia.Math.Box boundingBox = chamber.GetBoundingBox();
                ValleLia.Math.Rectangle rectangle = boundingBox.GetRectangle(ValleLia.Math.Point.ZVector);
                // Decides which side of the face rectangle lies along world X. Width and height
                // are assigned so that width is always the extent along point2 and height the extent
                // along point3.
                bool isSwapped = Math.Abs(rectangle.Vector.ComponentsOfVector(ValleLia.Math.Point.XVector)) < Math.Abs(rectangle.YVector.ComponentsOfVector(ValleLia.Math.Point.XVector));
                // Top and Bottom both use X for width, and differ only in the sign of the height
                // axis.
                if (isOpposite)
                {
                    opening.Plane = FabricateDuctOpeningPlanes.Top;
                    point2 = ValleLia.Math.Point.XVector;
                    point3 = ValleLia.Math.Point.YVector;
                }
                else
                {
                    opening.Plane = FabricateDuctOpeningPlanes.Bottom;
                    point2 = ValleLia.Math.Point.XVector;
                    point3 = -ValleLia.Math.Point.YVector;
                }
                // With isSwapped set, the rectangle's Height is used as width and its Width as
                // height. Both are set from the same flag so the pair swaps together.
                if (isSwapped)
                {
                    width = rectangle.Height;
                }
                else
                {
                    width = rectangle.Width;
                }
                if (isSwapped)
                {
                    height = rectangle.Width;
                }
                else
                {
                    height = rectangle.Height;
                }
            }
            else if (item.Vector.IsParallel(-ValleLia.Math.Point.YVector, ref isOpposite))
            {
                ValleLia.Math.Box box2 = chamber.GetBoundingBox();
                ValleLia.Math.Rectangle rectangle2 = box2.GetRectangle(-ValleLia.Math.Point.YVector);
                // Front and Back faces use the bounding rectangle seen along minus Y, with width
                // along X and height along plus or minus Z.
                bool isSwapped = Math.Abs(rectangle2.Vector.ComponentsOfVector(ValleLia.Math.Point.XVector)) < Math.Abs(rectangle2.YVector.ComponentsOfVector(ValleLia.Math.Point.XVector));
                if (isOpposite)
                {
                    opening.Plane = FabricateDuctOpeningPlanes.Front;
                    point2 = ValleLia.Math.Point.XVector;
                    point3 = ValleLia.Math.Point.ZVector;
                }
                else
                {
                    opening.Plane = FabricateDuctOpeningPlanes.Back;
                    point2 = ValleLia.Math.Point.XVector;
                    point3 = -ValleLia.Math.Point.ZVector;
                }
                if (isSwapped)
                {
                    width = rectangle2.Height;
                }
                else
                {
                    width = rectangle2.Width;
                }
                if (isSwapped)
                {
                    height = rectangle2.Width;
                }
                else
                {
                    height = rectangle2.Height;
                }
            }
            else if (item.Vector.IsParallel(-ValleLia.Math.Point.XVector, ref isOpposite))
            {
                ValleLia.Math.Box box3 = chamber.GetBoundingBox();
                ValleLia.Math.Rectangle rectangle3 = box3.GetRectangle(-ValleLia.Math.Point.XVector);
                // Left and Right faces use the rectangle seen along minus X, so the swap test
                // measures alignment with world Y instead of X.
                bool isSwapped = Math.Abs(rectangle3.Vector.ComponentsOfVector(ValleLia.Math.Point.YVector)) < Math.Abs(rectangle3.YVector.ComponentsOfVector(ValleLia.Math.Point.YVector));
                if (isOpposite)
                {
                    opening.Plane = FabricateDuctOpeningPlanes.Left;
                    point2 = -ValleLia.Math.Point.YVector;
                    point3 = ValleLia.Math.Point.ZVector;
                }
                else
                {
                    opening.Plane = FabricateDuctOpeningPlanes.Right;
                    point2 = ValleLia.Math.Point.YVector;
                    point3 = ValleLia.Math.Point.ZVector;
                }
                if (isSwapped)
                {
                    width = rectangle3.Height;
                }
                else
                {
                    width = rectangle3.Width;
                }
                if (isSwapped)
                {
                    height = rectangle3.Width;
                }
                else
                {
                    height = rectangle3.Height;
                }
            }
            else
            {
                // Directions not parallel to any world axis get no face, and the position step
                // below is skipped, leaving X and Y at zero.
                opening.Plane = FabricateDuctOpeningPlanes.None;
            }
            // Position is computed only when a face was found, because point2 and point3 are zero
            // otherwise.
            if (opening.Plane != FabricateDuctOpeningPlanes.None)
            {
                // Offsets of the chamber center from the connection point along the face axes.
                // They move the reference to the face center projected onto the connection's
                // plane.
                double centerOffsetX = (chamber.GetCenterPoint() - item.Point).ComponentsOfVector(point2);
                double centerOffsetY = (chamber.GetCenterPoint() - item.Point).ComponentsOfVector(point3);
                double insulationThickness = chamber.InsulationThickness;
                // When the chamber is insulated with a positive thickness, twice that thickness
                // comes off each face dimension. For example, 25 insulation turns 1000 by 600 into
                // 950 by 550.
                if ((chamber.InsulationType && (insulationThickness > 0.0)) && (insulationThickness > 0.0))
                {
                    double insulationAllowance = insulationThickness * 2.0;
                    height -= insulationAllowance;
                    width -= insulationAllowance;
                }
                // Half-extent vector from the face center to its corner along point2 and point3.
                ValleLia.Math.Point point4 = ((point3 * height) * 0.5) + ((point2 * width) * 0.5);
                ValleLia.Math.Point point5 = point2 * centerOffsetX;
                // Corner of the face: the connection point moved to the projected chamber center,
                // then back by half the width and half the height.
                ValleLia.Math.Point point6 = ((item.Point + point5) + (point3 * centerOffsetY)) - point4;
                // Worked case: Top face 1000 by 600, center at the origin, connection at (100, 50,
                // 300). The corner is (-500, -300, 300), giving X = 600 and Y = 350.
                opening.X = Calc.Round((item.Point - point6).ComponentsOfVector(point2));
                opening.Y = Calc.Round((item.Point - point6).ComponentsOfVector(point3));
            }
            return opening;
        }

        /// <summary>
        /// Describes one opening on a connecting duct. The frame comes from its first chained item:
        /// run direction, a normal flipped to agree with the duct's normal, and their cross axis.
        /// Faces are Top and Bottom along the normal, Right and Left along the cross axis, and Back
        /// along the run. Face size comes from the duct's width, height and depth sizes.
        /// </summary>
        private static FabricateDuctOpening GetOpening_ConnectingDuct(ValleLia.Entities.Facility.Chamber connectingDuct, ChainedItem item, ValleLia.Entities.Facility.FacilityEntity connectEntity)
        {
            FabricateDuctOpening opening = new FabricateDuctOpening();
            Dictionary<short, string> dictionary = connectEntity.GetFabricateDuctMethodValues();
            opening.Method = dictionary[item.No];
            ChainedItem item2 = connectingDuct.ChainedItem1;
            ValleLia.Math.Point normal = new ValleLia.Math.Point();
            ValleLia.Math.Point point2 = new ValleLia.Math.Point();
            double height = 0.0;
            double width = 0.0;
            // Makes the first item's Normal point the same way as the connecting duct's Normal, so
            // Top and Bottom do not depend on how the item was placed.
            double normalSign = (item2.Normal.ComponentsOfVector(connectingDuct.Normal) < 0.0) ? -1.0 : 1.0;
            normal = item2.Normal * normalSign;
            // Side axis of the frame: the reversed run direction crossed with the aligned normal.
            point2 = ValleLia.Math.Point.Cross(-item2.Vector, normal);
            if (item.Size.IsRectDuctType())
            {
                opening.Type = FabricateDuctOpeningTypes.Rectangle;
                opening.OffsetW = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetWValue());
                opening.OffsetH = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetHValue());
                opening.W = item.Size.Width;
                opening.H = item.Size.Height;
                // Vertical connections keep Width by Height unless the item's YVector lies more
                // along the duct direction than its Normal, in which case they are swapped. Other
                // directions use the item's own swap flag.
                if (item.Vector.IsParallel(ValleLia.Math.Point.ZVector))
                {
                    double normalComponent = Math.Abs(item.Normal.ComponentsOfVector(connectingDuct.Vector));
                    double yComponent = Math.Abs(item.YVector.ComponentsOfVector(connectingDuct.Vector));
                    if (normalComponent < yComponent)
                    {
                        Calc.Swap<double>(ref opening.W, ref opening.H);
                    }
                }
                else
                {
                    opening.W = item.IsSizeSwap() ? item.Size.Height : item.Size.Width;
                    opening.H = item.IsSizeSwap() ? item.Size.Width : item.Size.Height;
                }
            }
            else if (item.Size.IsPipeType())
            {
                opening.Type = FabricateDuctOpeningTypes.Circle;
                opening.OffsetD = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetDValue());
                opening.D = item.Size.Inside;
            }
            else if (item.Size.IsCircleDuctType())
            {
                opening.Type = FabricateDuctOpeningTypes.Circle;
                opening.OffsetD = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetDValue());
                opening.D = item.Size.Diameter;
            }
            else
            {
                opening.Type = FabricateDuctOpeningTypes.None;
            }
            // The opposite flag from IsParallel decides the face within each axis pair.
            bool isOpposite = false;
            ValleLia.Math.Point point3 = new ValleLia.Math.Point();
            ValleLia.Math.Point point4 = new ValleLia.Math.Point();
            double baseOffset = 0.0;
            // Along the normal, width is measured along the side axis and height along the run,
            // with the run reversed for Top.
            if (item.Vector.IsParallel(normal, ref isOpposite))
            {
                point3 = point2;
                if (isOpposite)
                {
                    opening.Plane = FabricateDuctOpeningPlanes.Top;
                    point4 = -item2.Vector;
                }
                else
                {
                    opening.Plane = FabricateDuctOpeningPlanes.Bottom;
                    point4 = item2.Vector;
                }
                // For Top and Bottom, the face uses HeightSize as width and WidthSize as height.
                width = connectingDuct.HeightSize;
                height = connectingDuct.WidthSize;
            }
            else if (item.Vector.IsParallel(point2, ref isOpposite))
            {
                if (isOpposite)
                {
                    opening.Plane = FabricateDuctOpeningPlanes.Right;
                    point3 = -item2.Vector;
                    // Right face: the X axis is the reversed run, and the Y axis is the cross of
                    // that with the reversed side axis.
                    ValleLia.Math.Point point5 = -point2;
                    point4 = ValleLia.Math.Point.Cross(point3, point5);
                    // Point half of the first item's Value2 below its point along the alignment
                    // normal. BasePoint is measured from here.
                    ValleLia.Math.Point point7 = ((connectingDuct.PartsAlignmentInfo).Normal * connectingDuct.get_ChainedItem(1).Size.Value2) * 0.5;
                    ValleLia.Math.Point point8 = connectingDuct.get_ChainedItem(1).Point - point7;
                    // Only a positive distance from that point to the base point along the
                    // alignment normal is kept. It shifts the Y origin of the Right face only.
                    double baseDistance = (connectingDuct.BasePoint - point8).ComponentsOfVector((connectingDuct.PartsAlignmentInfo).Normal);
                    if (baseDistance > 0.0)
                    {
                        baseOffset = baseDistance;
                    }
                }
                else
                {
                    opening.Plane = FabricateDuctOpeningPlanes.Left;
                    point3 = item2.Vector;
                    point4 = ValleLia.Math.Point.Cross(point3, point2);
                }
                // Right and Left faces use WidthSize as width and DepthSize as height.
                width = connectingDuct.WidthSize;
                height = connectingDuct.DepthSize;
            }
            else if (item.Vector.IsParallel(item2.Vector, ref isOpposite) && !isOpposite)
            {
                // Back face only when the item points along the run without the opposite flag. The
                // reverse direction matches no face.
                opening.Plane = FabricateDuctOpeningPlanes.Back;
                point3 = point2;
                point4 = -normal;
                width = connectingDuct.HeightSize;
                height = connectingDuct.DepthSize;
            }
            else
            {
                // No face: position is skipped and X and Y stay zero.
                opening.Plane = FabricateDuctOpeningPlanes.None;
            }
            if (opening.Plane != FabricateDuctOpeningPlanes.None)
            {
                // Projects the duct center onto the face axes relative to the connection point, as
                // in the chamber case.
                double centerOffsetX = (connectingDuct.GetCenterPoint() - item.Point).ComponentsOfVector(point3);
                double centerOffsetY = (connectingDuct.GetCenterPoint() - item.Point).ComponentsOfVector(point4);
                if ((connectingDuct.InsulationType && (connectingDuct.InsulationThickness > 0.0)) && (connectingDuct.InsulationThickness > 0.0))
                {
                    double insulationAllowance = connectingDuct.InsulationThickness * 2.0;
                    width -= insulationAllowance;
                    height -= insulationAllowance;
                }
                // The Y origin moves by half the height plus the base offset. This is zero except
                // on the Right face with a positive base distance.
                ValleLia.Math.Point point9 = point4 * ((height * 0.5) + baseOffset);
                ValleLia.Math.Point point10 = point3 * width * 0.5;
                ValleLia.Math.Point point11 = point4 * centerOffsetY;
                ValleLia.Math.Point point12 = point3 * centerOffsetX;
                // Face corner: the projected center minus half the width along point3 and minus
                // half the height plus offset along point4.
                ValleLia.Math.Point point13 = ((item.Point + point12) + point11) - point10 - point9;
                // For example, width 800 with the connection on the center line gives X = 400. A
                // base offset of 50 adds 50 to Y.
                opening.X = Calc.Round((item.Point - point13).ComponentsOfVector(point3));
                opening.Y = Calc.Round((item.Point - point13).ComponentsOfVector(point4));
            }
            return opening;
        }

        /// <summary>
        /// Rounds numeric text to a whole number. Text that double.TryParse cannot read is returned
        /// unchanged.
        /// </summary>
        private static string Round(string valueString)
        {
            double parsed;
            // Parsing and the ToString below both use the current culture, so the text keeps the
            // local number format.
            if (double.TryParse(valueString, out parsed))
            {
                double rounded = Calc.Round(parsed, 0);
                valueString = rounded.ToString();
            }
            return valueString;
        }

        private List<string> unSupportedEntitySystematicName;
        /// <summary>
        /// Export dialog from the last CreateXml run. Its flags drive IsOutputEntity, so it must be
        /// set before any document is built.
        /// </summary>
        protected FabricateDuctExportDialog dlg;
        /// <summary>
        /// Numbered systematics sorted into the stored order. It is shared by the dialog, which
        /// edits order and Output flags, and by CreateXmlDocument, which reads them.
        /// </summary>
        protected SystematicsDuct datas;
    }



}
