namespace ValleLia.Drawing
{
    public class HvacMeasurePanel : System.Windows.Forms.UserControl
    {
        public virtual bool IsShowFlowMeasureTab
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public virtual string PartsSubsetPathPipe
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public virtual string PartsSubsetPathDuct
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public virtual double FlowVolume
        {
            get
            {
                return 0d;
            }
            set
            {
            }
        }

        public virtual double AirVolume
        {
            get
            {
                return 0d;
            }
            set
            {
            }
        }

        public virtual void SetCommandPipeSize(double size)
        {
        }

        public virtual void SetCommandDuctSize(double size1, double size2)
        {
        }

        public virtual void SetCommandDuctSize(double size)
        {
        }

        public virtual void ClearCommandSize()
        {
        }

        public virtual bool IsSameSelectedFlowVolumeSize(double size)
        {
            return false;
        }

        public virtual bool IsSameSelectedAirVolumeSize(double size)
        {
            return false;
        }

        public virtual bool IsSameSelectedAirVolumeSize(double w, double h)
        {
            return false;
        }

        public HvacMeasurePanel()
        {
        }
    }
}
