/*
 * Rewrites a freshly exported PDF 3D file and keeps the export dialog's options in
 * ValleLia.Application.Parameters. PostProcess loads the file into memory and locates the 3D
 * stream header with IndexOfByBmMatch. It then removes that header's line breaks by copying the
 * shorter text over it, sliding the rest of the file left and writing the shorter bytes back.
 * GetSetSettings and SaveSettings use identical keys, so they must stay in step.
 */
using System;
using System.Text;
using System.IO;

namespace ValleLia.Commands.DWGdirect
{
    public class ExportPDF3D : Export3D
    {
        public ExportPDF3D()
        {
        }

        public override bool IsPDF3D
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true only after the header is found and the file rewritten; a missing header or
        /// any exception, which is shown through Message.Error, yields false.
        /// </summary>
        protected override bool PostProcess(string fileName)
        {
            byte[] b = null; FileStream fs = null;
            try
            {
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // The whole file is held in one array, so its length must fit in an int.
                b = new byte[(int)fs.Length];
                fs.Read(b, 0, b.Length);
                fs.Close(); fs = null;
                // Both texts use code page 932 and differ only by three CR LF pairs, so the
                // replacement is 6 bytes shorter.
                const string sr = "/Type /3D\r\n/Subtype /PRC\r\n/Filter /FlateDecode\r\n/VA [<<";
                byte[] bsr = Encoding.GetEncoding(932).GetBytes(sr);
                string rep = "/Type /3D/Subtype /PRC/Filter /FlateDecode/VA [<<";
                byte[] brep = Encoding.GetEncoding(932).GetBytes(rep);
                int posit = IndexOfByBmMatch(b, bsr);
                if (posit != -1)
                {
                    Array.Copy(brep, 0, b, posit, brep.Length);
                    int fromPosit = bsr.Length + posit;
                    int toPosit = brep.Length + posit;
                    // Array.Copy handles the overlap, moving the tail left; with the header at
                    // 100, bytes from 100 + bsr.Length land at 100 + brep.Length.
                    Array.Copy(b, fromPosit, b, toPosit, b.Length - fromPosit);
                    int resizeLen = bsr.Length - brep.Length;
                    // The last 6 bytes are now stale duplicates and are cut before FileMode.Create
                    // recreates the file.
                    Array.Resize<byte>(ref b, b.Length - resizeLen);
                    fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                    fs.Write(b, 0, b.Length);
                    fs.Close();
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ValleLia.Application.Message.Error(ex.Message);
                return false;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            GC.KeepAlive(this);
            return true;
        }
        protected override void GetSetSettings(Export3DSettingsDialog dialog)
        {
            string ExportSettingDialogExportPDF3DToPolyMeshKey = "Cmd.ExportSettingDialog.ExportPDF3D.ToPolyMesh";
            // True, true, 3 and false are passed as the second argument of these reads.
            dialog.ToPolyMesh = ValleLia.Application.Parameters.GetBoolean(ExportSettingDialogExportPDF3DToPolyMeshKey, true);
            string ExportSettingDialogExportPDF3DToCGColorKey = "Cmd.ExportSettingDialog.ExportPDF3D.ToCGColor";
            dialog.ToCGColor = ValleLia.Application.Parameters.GetBoolean(ExportSettingDialogExportPDF3DToCGColorKey, true);
            string ExportSettingDialogExportPDF3DDivideLevelKey = "Cmd.ExportSettingDialog.ExportPDF3D.DivideLevel";
            dialog.DivideLevel = ValleLia.Application.Parameters.GetInt32(ExportSettingDialogExportPDF3DDivideLevelKey, 3);
            string ExportSettingDialogExportPDF3DUseFilenameFormatKey = "Cmd.ExportSettingDialog.ExportPDF3D.UseFilenameFormat";
            dialog.UseFilenameFormat = ValleLia.Application.Parameters.GetBoolean(ExportSettingDialogExportPDF3DUseFilenameFormatKey, false);
            GC.KeepAlive(this);
        }
        protected override void SaveSettings(Export3DSettingsDialog dialog)
        {
            string ExportSettingDialogExportPDF3DToPolyMeshKey = "Cmd.ExportSettingDialog.ExportPDF3D.ToPolyMesh";
            ValleLia.Application.Parameters.set_Boolean(ExportSettingDialogExportPDF3DToPolyMeshKey, dialog.ToPolyMesh);
            string ExportSettingDialogExportPDF3DToCGColorKey = "Cmd.ExportSettingDialog.ExportPDF3D.ToCGColor";
            ValleLia.Application.Parameters.set_Boolean(ExportSettingDialogExportPDF3DToCGColorKey, dialog.ToCGColor);
            string ExportSettingDialogExportPDF3DDivideLevelKey = "Cmd.ExportSettingDialog.ExportPDF3D.DivideLevel";
            ValleLia.Application.Parameters.set_Int32(ExportSettingDialogExportPDF3DDivideLevelKey, dialog.DivideLevel);
            string ExportSettingDialogExportPDF3DUseFilenameFormatKey = "Cmd.ExportSettingDialog.ExportPDF3D.UseFilenameFormat";
            ValleLia.Application.Parameters.set_Boolean(ExportSettingDialogExportPDF3DUseFilenameFormatKey, dialog.UseFilenameFormat);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Horspool-style search giving the start of the first match, or -1; it compares right to
        /// left and then shifts by the larger of the skip value and the matched-suffix step.
        /// </summary>
        static private int IndexOfByBmMatch(byte[] targetByteArray, byte[] searchByteArray)
        {
            int targetLen = targetByteArray.Length;
            int searchLBound = 0;
            int searchHBound = searchByteArray.Length - 1;
            int searchLen = searchByteArray.Length;
            // Only indexes 0 to 255 are ever used, since each index is a byte.
            int[] skip = new int[65536];
            for (int i = 0; i <= 65535; i++)
            {
                skip[i] = searchLen;
            }
            // The last pattern byte is skipped and later occurrences overwrite earlier ones; for
            // "abcab" this gives a=1, b=3, c=2 and 5 otherwise.
            for (int i = 0; i < (searchHBound - searchLBound); i++)
            {
                skip[(int)searchByteArray[searchLBound + i]] = (searchHBound - searchLBound) - i;
            }

            // A target shorter than the pattern never enters the loop and returns -1.
            int targetIndex = searchHBound;
            if (targetIndex < targetLen)
            {
                for (; ; )
                {
                    int forwardIndex = searchHBound;
                    if (targetByteArray[targetIndex] == searchByteArray[forwardIndex])
                    {
                        for (; ; )
                        {
                            if (forwardIndex == searchLBound)
                                return targetIndex;
                            --forwardIndex;
                            --targetIndex;

                            if (targetByteArray[targetIndex] != searchByteArray[forwardIndex])
                            {
                                break;
                            }
                        }
                    }
                    // targetIndex stepped back while matching, so val1 alone moves the alignment
                    // exactly one byte right; after a first-byte mismatch val1 is 1.
                    int val1 = (searchHBound - searchLBound) + 1 - (forwardIndex - searchLBound);
                    int val2 = skip[(int)targetByteArray[targetIndex]];
                    int c;
                    if (val2 > val1)
                        c = val2;
                    else
                        c = val1;
                    targetIndex += c;
                    if (targetIndex >= targetLen)
                        break;
                }
            }
            return -1;
        }
    }
}
