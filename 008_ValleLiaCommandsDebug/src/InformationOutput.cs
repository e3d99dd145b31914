/*
 * Writes a debug CSV report that compares size-category conversions across three size tables.
 * OnInitialize reads an operation name from the fourth command token. OnStart builds the report
 * only for the two size-table operations, then ends the command in every case. For every pair of
 * categories in one value list, each size value of the source category is converted through
 * SizeTable, SizeTableM and SizeTableM2, and marks show whether the results agree.
 */
using System;
using System.IO;
using System.Text;

namespace ValleLia.Commands.Debug
{
    public class InformationOutput : Command
    {
        /// <summary>
        /// Empty unless the command has a fourth token; only "SizeTable" and "SizeTableToSize"
        /// produce output.
        /// </summary>
        private string operationType;

        public InformationOutput()
            : base()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.operationType = "";
            // With three tokens or fewer the operation stays empty, so OnStart only ends the
            // command.
            if (3 < cmd.Length) {
                this.operationType = cmd[3];
            }
            return true;
        }

        public override void OnStart()
        {
            if (this.operationType == "SizeTable" || this.operationType == "SizeTableToSize") {
                this.SizeTableInfoOut();
            }
            // Reached whether or not a report was written, so every operation name completes the
            // command.
            base.CommandEnd();
        }

        public override void OnEnd()
        {
        }

        private void SizeTableInfoOut()
        {
            try {
                string line = null;
                string desktopfolder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                string foldername = @"\情報出力結果";
                // The output folder sits on the user's desktop and is created on first use.
                string filename = desktopfolder + foldername;

                if (!Directory.Exists(filename)) {
                    Directory.CreateDirectory(filename);
                }

                filename = filename + @"\サイズ変換結果.csv";
                // Opened without append, so each run overwrites the previous report.
                StreamWriter sw = new StreamWriter(filename, false, Encoding.UTF8);

                string key = "UnusedSizeCategory";
                ValleLia.Tools.ValueList dummyValueList = ValleLia.Application.ValueLists[key];

                // Each category becomes a source block with two header rows, then one row per size
                // value, with six columns per target category.
                foreach (ValleLia.Tools.ValueListItem outValueListItem in dummyValueList) {
                    string headerText = null;
                    string headerText1 = null;
                    foreach (ValleLia.Tools.ValueListItem inValueListItem in dummyValueList) {
                        headerText1 = headerText1 + (outValueListItem.Value + ", → " + inValueListItem.Value + ",,,,,");
                        headerText = headerText + ",外径,呼径M,呼径M2,,,";
                    }
                    // Headers are written before the size-list check, so a source category without
                    // a size list still leaves its two header rows and no data.
                    sw.Write(headerText1 + "\r\n");
                    sw.Write(headerText + "\r\n");

                    ValleLia.Tools.SizeList sizelist = ValleLia.Application.SizeTable.get_SizeLists(outValueListItem.Value);
                    if (sizelist == null) {
                        continue;
                    }

                    ValleLia.Tools.ValueList valueList = ValleLia.Application.ValueLists[sizelist.PropertyName1];
                    // When no value list matches the property name itself, the name with "In"
                    // appended is tried; if neither exists, the category is skipped.
                    if (null == valueList) {
                        string suffix = "In";
                        valueList = ValleLia.Application.ValueLists[sizelist.PropertyName1 + suffix];
                        if (null == valueList) {
                            continue;
                        }
                    }

                    foreach (ValleLia.Tools.ValueListItem value1 in valueList) {
                        double basevalue = ValleLia.Math.StringConvert.ToDouble(value1.Value);
                        if ("SizeTableToSize" == this.operationType) {
                            // SizeTableToSize keeps only base values from 10 to 20 inclusive; 9.5
                            // and 20.5 are dropped, while 10 and 20 are kept.
                            if (basevalue < 10) {
                                continue;
                            }
                            if (20 < basevalue) {
                                continue;
                            }
                        }
                        line = null;
                        foreach (ValleLia.Tools.ValueListItem value2 in dummyValueList) {
                            line = line + basevalue + ",";
                            if (ValleLia.Application.SizeTable.get_SizeLists(value2.Value) == null) {
                                // A target without a size list still gets the base value plus five
                                // empty fields, which keeps the six-column layout aligned with the
                                // header.
                                line = line + ",,,,,";
                                continue;
                            }
                            double result = ValleLia.Application.SizeTable.ExchangeSizeCategory(ValleLia.Math.StringConvert.ToDouble(value1.Value), outValueListItem.Value, value2.Value);
                            double resultM = ValleLia.Application.SizeTableM.ExchangeSizeCategory(ValleLia.Math.StringConvert.ToDouble(value1.Value), outValueListItem.Value, value2.Value);
                            double resultM2 = ValleLia.Application.SizeTableM2.ExchangeSizeCategory(ValleLia.Math.StringConvert.ToDouble(value1.Value), outValueListItem.Value, value2.Value);

                            line = line + result + ",";
                            line = line + resultM + ",";
                            line = line + resultM2 + ",";

                            // The first mark needs all three tables to agree, and the second
                            // compares only the M and M2 tables; results 12, 13 and 13 give a
                            // mismatch and then a match.
                            if (result == resultM && result == resultM2) {
                                line = line + "〇,";
                            }
                            else {
                                line = line + "×,";
                            }

                            if (resultM == resultM2) {
                                line = line + "〇,";
                            }
                            else {
                                line = line + "×,";
                            }
                        }
                        sw.Write(line + "\r\n");
                    }
                }
                sw.Close();
            }
            catch (IOException ex) {
                // Only I/O failures are caught and shown as an error message; other exceptions
                // propagate.
                ValleLia.Application.Message.Error(ex.ToString());
            }
            GC.KeepAlive(this);
        }
    }
}
