/*
 * Holds the options for one IFC export, split between plain public fields and a group of
 * properties that forward to a private ExportSaveSet. The fields cover the file name, debug flags,
 * the selection mode and the viewport and floor lists. The ExportSaveSet is created lazily by
 * whichever forwarding property is touched first, or replaced wholesale by SetSaveSet with the
 * result of DeepCopy on its argument. A call to SetSaveSet discards every value written earlier
 * through the forwarding properties, so a stored set has to be loaded first and individual flags
 * overridden after it.
 */
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Commands.IFCdirect
{
    public class ExportSettings
    {
        /// <summary>
        /// ModelAll is the first member and so has the value 0, which means a newly constructed
        /// ExportSettings starts with SelectType equal to ModelAll.
        /// </summary>
        public enum SelectTypes
        {
            ModelAll,
            Floor,
            Viewport,
        }
        public string FileName;
        public bool SaveDWG;
        public bool DebugMode;
        public bool DebugCEQNotSave;
        public bool DebugUserClassPolyfaceSolid;
        public bool DebugOpeningPolyfaceSolid;
        public SelectTypes SelectType;
        public Viewport SelectViewport;
        public StringCollection SelectFloorNames;
        public FloorHeightSetting FloorHeightSetting;
        public List<Viewport> Viewports;
        /// <summary>
        /// Backing object for every forwarding property below; it stays null until one of those
        /// properties is read or written, or SetSaveSet is called.
        /// </summary>
        ValleLia.Tools.IFCdirect.ExportSaveSet saveSet;
        /// <summary>
        /// Only Viewports and SelectFloorNames are created here, so callers can add to them without
        /// null checks; FileName, SelectViewport and FloorHeightSetting start null and the bool
        /// fields start false.
        /// </summary>
        public ExportSettings()
        {
            Viewports = new List<Viewport>();
            SelectFloorNames = new StringCollection();
        }
        /// <summary>
        /// Every forwarding property follows this same pattern in both getter and setter: it
        /// creates a new ExportSaveSet when saveSet is null and then reads or writes the member of
        /// the same name. Even a read therefore allocates the backing object, and the value it
        /// returns is whatever a new ExportSaveSet starts with.
        /// </summary>
        public bool EnableExternal { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.EnableExternal; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.EnableExternal = value; } }
        public bool EnablePipe { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.EnablePipe; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.EnablePipe = value; } }
        public bool EnableDuct { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.EnableDuct; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.EnableDuct = value; } }
        public bool EnableDiffuser { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.EnableDiffuser; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.EnableDiffuser = value; } }
        public bool EnableElectric { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.EnableElectric; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.EnableElectric = value; } }
        public bool EnableMachine { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.EnableMachine; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.EnableMachine = value; } }
        public bool EnableSteel { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.EnableSteel; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.EnableSteel = value; } }
        public bool EnableArchitecture { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.EnableArchitecture; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.EnableArchitecture = value; } }
        public bool EnableSleeve { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.EnableSleeve; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.EnableSleeve = value; } }
        public bool Enable3DGeneral { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.Enable3DGeneral; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.Enable3DGeneral = value; } }
        public bool EnableSpace { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.EnableSpace; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.EnableSpace = value; } }
        public bool EnableFireCompartment { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.EnableFireCompartment; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.EnableFireCompartment = value; } }
        public bool EnableCGColor { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.EnableCGColor; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.EnableCGColor = value; } }
        public bool ShapeTypeSwept { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.ShapeTypeSwept; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.ShapeTypeSwept = value; } }
        public bool StringTypeSJis { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.StringTypeSJis; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.StringTypeSJis = value; } }
        /// <summary>
        /// Unlike the flags above, this and the following properties carry an int, a double and
        /// object values, but they use the same lazy creation and pass-through.
        /// </summary>
        public int DivideLevel { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.DivideLevel; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.DivideLevel = value; } }
        public double PsetVersion { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.PsetVersion; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.PsetVersion = value; } }
        public ValleLia.Tools.IFCdirect.ExportSettings_Pset PsetSettings { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.PsetSettings; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.PsetSettings = value; } }
        public ValleLia.Tools.IFCdirect.InsulationDrawings InsulationDrawing { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.InsulationDrawing; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.InsulationDrawing = value; } }
        public ValleLia.Tools.IfcSchemaVersionInfo.Versions IFCSchemaVersion { get { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } return saveSet.IFCSchemaVersion; }set { if (saveSet == null) { saveSet = new ValleLia.Tools.IFCdirect.ExportSaveSet(); } saveSet.IFCSchemaVersion = value; } }
        /// <summary>
        /// Keeps the object returned by value.DeepCopy() rather than value itself, and throws a
        /// NullReferenceException when value is null.
        /// </summary>
        public void SetSaveSet(ValleLia.Tools.IFCdirect.ExportSaveSet value)
        {
            saveSet = value.DeepCopy();
        }
    }
}
