using System;
using ValleLia.Tools;

namespace ValleLia.Commands
{
    public partial class DataLinkDefineImageSettingDialog
    {
        /// <summary>Shows the setting in the dialog; sizes of zero (none given) leave the boxes as they are.</summary>
        public void SetParameter(DataLinkImageSetting setting)
        {
            ImageSizeType = setting.ImageSizeType;
            CellRatio = setting.CellRatio;
            if (setting.ImageHeight > 0.0)
            {
                ImageHeight = setting.ImageHeight;
            }
            if (setting.ImageWidth > 0.0)
            {
                ImageWidth = setting.ImageWidth;
            }
            Dpi = setting.Dpi;
            Color = setting.Color;
            GC.KeepAlive((object)this);
        }

        /// <summary>The setting as the dialog shows it.</summary>
        public DataLinkImageSetting GetParameter()
        {
            DataLinkImageSetting setting = new DataLinkImageSetting();
            setting.ImageSizeType = ImageSizeType;
            setting.CellRatio = CellRatio;
            setting.ImageHeight = ImageHeight;
            setting.ImageWidth = ImageWidth;
            setting.Dpi = Dpi;
            setting.Color = Color;
            GC.KeepAlive((object)this);
            return setting;
        }
    }
}
