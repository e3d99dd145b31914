/*
 * Holds three simulation documents that are created on first use and persisted together through a
 * SettingsProvider. Read fills a provider from a stream and then calls Load, which replaces all
 * three documents with new ones loaded under fixed key prefixes. Write calls the unversioned Save
 * and writes the provider to the stream only if Save succeeds. Both Read and Write catch every
 * exception and return false.
 */
using System;
using System.IO;

namespace ValleLia.Tools
{
    public class Calculations
    {
        private SimulationDocumentLiftingHeight liftingHeight;

        private SimulationDocumentStaticPressure staticPressure;

        private SimulationDocumentSmokeExhaust smokeExhaust;
        public Calculations()
        {
        }
        /// <summary>
        /// Lazily creates the document, so reading the property never returns null.
        /// </summary>
        public SimulationDocumentLiftingHeight LiftingHeight
        {
            get
            {
                if (liftingHeight == null)
                {
                    liftingHeight = new SimulationDocumentLiftingHeight();
                }
                return liftingHeight;
            }
        }

        public SimulationDocumentStaticPressure StaticPressure
        {
            get
            {
                if (staticPressure == null)
                {
                    staticPressure = new SimulationDocumentStaticPressure();
                }
                return staticPressure;
            }
        }

        public SimulationDocumentSmokeExhaust SmokeExhaust
        {
            get
            {
                if (smokeExhaust == null)
                {
                    smokeExhaust = new SimulationDocumentSmokeExhaust();
                }
                return smokeExhaust;
            }
        }

        /// <summary>
        /// Goes through the properties, so any document not yet created is created before being
        /// cleared.
        /// </summary>
        public void Clear()
        {
            LiftingHeight.Clear();
            StaticPressure.Clear();
            SmokeExhaust.Clear();
        }

        public bool Read(Stream stream)
        {
            bool result = false;
            SettingsProvider settingsProvider = new SettingsProvider();
            try
            {
                settingsProvider.Read(stream);
                if (!Load(settingsProvider))
                {
                    // Load always returns true as written, so Read returns false only when an
                    // exception is caught.
                    return result;
                }
                return true;
            }
            catch (Exception)
            {
            }
            return result;
        }

        public bool Write(Stream stream)
        {
            bool result = false;
            try
            {
                SettingsProvider setting = new SettingsProvider();
                if (Save(setting))
                {
                    setting.Write(stream);
                    result = true;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Each document is a new instance assigned to its field before loading, so state held
        /// before the call is dropped. Load's key prefixes must match those in both Save overloads
        /// for a written stream to read back.
        /// </summary>
        public bool Load(SettingsProvider setting)
        {
            SimulationDocumentLiftingHeight simulationDocumentLiftingHeight = new SimulationDocumentLiftingHeight();
            liftingHeight = simulationDocumentLiftingHeight;
            string baseKey = "Calc.LiftingHeight.";
            SettingsProvider settingsProvider = setting;
            simulationDocumentLiftingHeight.Load(baseKey, settingsProvider);
            SimulationDocumentStaticPressure simulationDocumentStaticPressure = new SimulationDocumentStaticPressure();
            staticPressure = simulationDocumentStaticPressure;
            baseKey = "Calc.StaticPressure.";
            settingsProvider = setting;
            simulationDocumentStaticPressure.Load(baseKey, settingsProvider);
            SimulationDocumentSmokeExhaust simulationDocumentSmokeExhaust = new SimulationDocumentSmokeExhaust();
            smokeExhaust = simulationDocumentSmokeExhaust;
            baseKey = "Calc.SmokeExhaust.";
            settingsProvider = setting;
            simulationDocumentSmokeExhaust.Load(baseKey, settingsProvider);
            return true;
        }

        /// <summary>
        /// Documents never created or loaded are skipped, so their keys are absent from the
        /// provider. The version reaches the lifting-height and static-pressure documents, while
        /// smoke exhaust uses its unversioned Save.
        /// </summary>
        public bool Save(SettingsProvider setting, uint databaseVersion)
        {
            SimulationDocumentLiftingHeight simulationDocumentLiftingHeight = liftingHeight;
            if (simulationDocumentLiftingHeight != null)
            {
                string baseKey = "Calc.LiftingHeight.";
                SettingsProvider setting2 = setting;
                uint databaseVersion2 = databaseVersion;
                simulationDocumentLiftingHeight.Save(baseKey, setting2, databaseVersion2);
            }
            SimulationDocumentStaticPressure simulationDocumentStaticPressure = staticPressure;
            if (simulationDocumentStaticPressure != null)
            {
                string baseKey2 = "Calc.StaticPressure.";
                SettingsProvider setting3 = setting;
                uint databaseVersion3 = databaseVersion;
                simulationDocumentStaticPressure.Save(baseKey2, setting3, databaseVersion3);
            }
            SimulationDocumentSmokeExhaust simulationDocumentSmokeExhaust = smokeExhaust;
            if (simulationDocumentSmokeExhaust != null)
            {
                simulationDocumentSmokeExhaust.Save("Calc.SmokeExhaust.", setting);
            }
            return true;
        }

        /// <summary>
        /// Write uses this overload. It stores the same three prefixes without a version and always
        /// returns true.
        /// </summary>
        public bool Save(SettingsProvider setting)
        {
            SimulationDocumentLiftingHeight simulationDocumentLiftingHeight = liftingHeight;
            if (simulationDocumentLiftingHeight != null)
            {
                simulationDocumentLiftingHeight.Save("Calc.LiftingHeight.", setting);
            }
            SimulationDocumentStaticPressure simulationDocumentStaticPressure = staticPressure;
            if (simulationDocumentStaticPressure != null)
            {
                string baseKey = "Calc.StaticPressure.";
                SettingsProvider setting2 = setting;
                simulationDocumentStaticPressure.Save(baseKey, setting2);
            }
            SimulationDocumentSmokeExhaust simulationDocumentSmokeExhaust = smokeExhaust;
            if (simulationDocumentSmokeExhaust != null)
            {
                simulationDocumentSmokeExhaust.Save("Calc.SmokeExhaust.", setting);
            }
            return true;
        }

    }
}
