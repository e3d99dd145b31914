/*
 * Holds a rotation state for a Windows Forms panel as two matrices, exposes their product, and
 * offers four events that derived panels raise through protected helpers. The constructor sets
 * both matrices to identity, so PlaneMatrix stays identity until MultipleMatrix or an overriding
 * SetMatrix changes them. MultipleMatrix changes only planeMatrix, and fromPlane stays the left
 * factor of PlaneMatrix. Virtual members here return fixed defaults or do nothing.
 */
using ValleLia.Math;
using System;
using System.Windows.Forms;

namespace ValleLia.Commands
{
    public class SpotPartsRotateControl : UserControl
    {
        /// <summary>
        /// Running product built up by MultipleMatrix. It is the right-hand factor of PlaneMatrix.
        /// </summary>
        protected Matrix planeMatrix;

        /// <summary>
        /// Left-hand factor of PlaneMatrix, also returned as-is by FromMatrix. In this class only
        /// the constructor assigns it.
        /// </summary>
        protected Matrix fromPlane;

        protected bool isSpotX;

        protected bool isSpotY;

        protected bool isSpotZ;

        protected bool isXReverse;

        protected bool isScale;

        protected double scale;

        public string ParameterSubKey;

        public double PitchDefault;

        public bool ExistResetEvent;

        public event EventHandler ButtonClickEvent;

        public event EventHandler ButtonResetClickEvent;

        public event EventHandler textLockCheckedChangedEvent;

        public event EventHandler ButtonRotateByLineClickEvent;

        /// <summary>
        /// The base class returns 0 here and false for TextLock. Derived panels override these to
        /// report their own values.
        /// </summary>
        public virtual int PanelType
        {
            get
            {
                return 0;
            }
        }

        public virtual bool TextLock
        {
            get
            {
                return false;
            }
        }

        public Matrix PlaneMatrix
        {
            get
            {
                // Operand order matters for matrices: swapping fromPlane and planeMatrix would
                // generally give a different product.
                Matrix matrix = this.fromPlane * this.planeMatrix;
                GC.KeepAlive(this);
                return matrix;
            }
        }

        public Matrix FromMatrix
        {
            get
            {
                return this.fromPlane;
            }
        }

        public bool IsXReverse
        {
            get
            {
                return this.isXReverse;
            }
            set
            {
                this.isXReverse = value;
            }
        }

        public bool IsScale
        {
            get
            {
                return this.isScale;
            }
        }

        public double Scale
        {
            get
            {
                return this.scale;
            }
        }

        public SpotPartsRotateControl()
        {
            // This flag is set only after every assignment succeeds. If one throws, the finally
            // block sees false and disposes the half-built control while the exception propagates.
            bool initialized = false;
            try
            {
                Matrix matrix1;
                Matrix identity = Matrix.Identity;
                this.fromPlane = identity;
                matrix1 = Matrix.Identity;
                this.planeMatrix = matrix1;
                this.ParameterSubKey = "Angle";
                this.PitchDefault = 90;
                this.ExistResetEvent = false;
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    this.Dispose(true);
                }
            }
        }

        /// <summary>
        /// None of the four SetMatrix overloads does anything in this class, so a call has an
        /// effect only through an override.
        /// </summary>
        public virtual void SetMatrix(Point vector, Point normal, Matrix defaultMatrix, Matrix matrix, bool isXRev)
        {
        }

        public virtual void SetMatrix(Point vector, Point normal, Matrix matrix, bool isXRev, bool isScl, double scl)
        {
        }

        public virtual void SetMatrix(Point vector, Point normal, Matrix matrix, bool spotX, bool spotY, bool spotZ)
        {
        }

        public virtual void SetMatrix(Point vector, Point normal, Matrix matrix)
        {
        }

        public virtual void MultipleMatrix(Matrix matrix)
        {
            // The new matrix goes on the left of the running product. Calling with A and then B
            // leaves planeMatrix as B * A * Identity.
            this.planeMatrix = matrix * this.planeMatrix;
            GC.KeepAlive(this);
        }

        protected void raise_ButtonClickEvent(object sender, EventArgs e)
        {
            // The handler is copied to a local before the null check. A handler removed between
            // the check and the call then cannot cause a null dereference. The other raise methods
            // use the same pattern.
            EventHandler buttonClickEvent = this.ButtonClickEvent;
            if (buttonClickEvent != null)
            {
                buttonClickEvent(sender, e);
            }
        }

        /// <summary>
        /// These parameterless wrappers pass this control as sender and EventArgs.Empty as the
        /// event data.
        /// </summary>
        protected void RaiseButtonClickEvent()
        {
            raise_ButtonClickEvent(this, EventArgs.Empty);
        }

        protected void RaiseButtonResetClickEvent()
        {
            raise_ButtonResetClickEvent(this, EventArgs.Empty);
        }

        protected void RaiseTextLockCheckedChangedEvent()
        {
            raise_textLockCheckedChangedEvent(this, EventArgs.Empty);
        }

        protected void RaiseButtonRotateByLineClickEvent()
        {
            raise_ButtonRotateByLineClickEvent(this, EventArgs.Empty);
        }

        protected void raise_ButtonResetClickEvent(object sender, EventArgs e)
        {
            EventHandler buttonResetClickEvent = this.ButtonResetClickEvent;
            if (buttonResetClickEvent != null)
            {
                buttonResetClickEvent(sender, e);
            }
        }

        protected void raise_textLockCheckedChangedEvent(object sender, EventArgs e)
        {
            EventHandler textLockCheckedChanged = this.textLockCheckedChangedEvent;
            if (textLockCheckedChanged != null)
            {
                textLockCheckedChanged(sender, e);
            }
        }

        protected void raise_ButtonRotateByLineClickEvent(object sender, EventArgs e)
        {
            EventHandler buttonRotateByLineClickEvent = this.ButtonRotateByLineClickEvent;
            if (buttonRotateByLineClickEvent != null)
            {
                buttonRotateByLineClickEvent(sender, e);
            }
        }
    }
}
