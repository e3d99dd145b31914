using ValleLia.Tools;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// Brings a whole drawing saved by an older version up to date when it is opened: the
        /// conversions of each period run in order, as ConvertForCompositeDrawing runs them, each
        /// one only for the versions before it (each checks the version itself). The item lists
        /// that the steps gather come back in convertMessage (parts whose shape changed),
        /// convertMessage3 and convertMessage4. The 2017 and 2018 steps share the default local
        /// settings data they read.
        /// </summary>
        protected void ConvertForDatabaseConvert(uint version, DatabaseConvertOpenMode openMode, string language,
            ref string convertMessage, ref string convertMessage3, ref string convertMessage4)
        {
            LocalSettingsData defaultData = null;
            ConvertDrawingBefore2013ForDatabaseConvert(version, openMode, ref convertMessage);
            ConvertDrawingBefore2015ForDatabaseConvert(version);
            ConvertDrawingBefore2016ForDatabaseConvert(version, ref convertMessage);
            ConvertDrawingBefore2017ForDatabaseConvert(version, openMode, language, ref defaultData, ref convertMessage4);
            ConvertDrawingBefore2018ForDatabaseConvert(version, openMode, ref defaultData, ref convertMessage3);
            ConvertDrawingBefore2020ForDatabaseConvert(version, openMode, language, ref convertMessage4);
            ConvertDrawingBefore2021ForDatabaseConvert(version, openMode);
            ConvertDrawingBefore2022ForDatabaseConvert(version, openMode);
            ConvertDrawingBefore2023ForDatabaseConvert(version, openMode);
            ConvertDrawingBefore2024ForDatabaseConvert(version, openMode);
            ConvertDrawingForDatabaseConvert(version, openMode);
            System.GC.KeepAlive(this);
        }
    }
}
