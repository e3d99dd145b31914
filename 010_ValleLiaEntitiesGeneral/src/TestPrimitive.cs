using System;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// Class TestPrimitive.
    /// Implements the <see cref="ValleLia.Entities.General.CommonEntity" />
    /// Implements the <see cref="ValleLia.Entities.General.ICreatePrimitiveList" />
    /// Implements the <see cref="ValleLia.Entities.General.IMove" />
    /// Implements the <see cref="ValleLia.Entities.General.IRotate" />
    /// Implements the <see cref="ValleLia.Entities.General.IScale" />
    /// Implements the <see cref="ValleLia.Entities.General.IReverse" />
    /// </summary>
    /// <seealso cref="ValleLia.Entities.General.CommonEntity" />
    /// <seealso cref="ValleLia.Entities.General.ICreatePrimitiveList" />
    /// <seealso cref="ValleLia.Entities.General.IMove" />
    /// <seealso cref="ValleLia.Entities.General.IRotate" />
    /// <seealso cref="ValleLia.Entities.General.IScale" />
    /// <seealso cref="ValleLia.Entities.General.IReverse" />
    [Serializable()]
    public class TestPrimitive : CommonEntity, ICreatePrimitiveList, IMove, IRotate, IScale, IReverse 
    {
        /// <summary>
        /// The item
        /// </summary>
        public Primitive Item;

        #region Properties

        /// <summary>
        /// Gets the type of the vallelia entity.
        /// </summary>
        /// <value>The type of the entity.</value>
        public override string EntityType => "General.TestPrimitive";

        /// <summary>
        /// Gets or sets the base point.
        /// </summary>
        /// <value>The base point.</value>
        public override Math.Point BasePoint
        {
            get
            {
                // The getter always reports Point.Empty, and the setter discards any value
                // assigned.
                var returnValue = Math.Point.Empty;

                // Keeps this entity reachable until the value has been produced.
                GC.KeepAlive(this);
                return returnValue;
            }
            set
            {
                
            }
        }

        #endregion
        
        #region Clone

        /// <summary>
        /// A clone of this entity.
        /// </summary>
        /// <returns>ValleLia.Databases.DbEntity.</returns>
        public override DbEntity Clone()
        {
            TestPrimitive entity = new TestPrimitive();
            entity.Copy(this);
            return entity;
        }

        /// <summary>
        /// Copy the specified SourceEntity
        /// </summary>
        /// <param name="sourceEntity">The source entity.</param>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            // Only the common fields are copied when the source is not a TestPrimitive. Item then
            // keeps its current value.
            if (sourceEntity is TestPrimitive entity)
            {
                Primitive basePrimitive = entity.Item;

                if (basePrimitive != null)
                {
                    // Clone the shape so the copy gets its own instance instead of the source's
                    // reference. Later Move, Rotate, Scale or Reverse calls on one entity then act
                    // on a separate object.
                    Item = basePrimitive.Clone();
                }
                else
                {
                    // A source with no shape yields a copy with no shape.
                    Item = null;
                }
            }
        }

        #endregion

        #region Draw Routines

        /// <summary>
        /// Creates a draw entity
        /// </summary>
        /// <param name="drawingSurface">The drawing surface.</param>
        /// <returns>ValleLia.Drawing.DrawEntity.</returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            var tl = CreateBasicDrawEntity(drawingSurface);
            // No base draw entity means nothing is drawn, and null is passed back to the caller.
            if (tl == null)
            {
                return null;
            }

            Item?.AddDrawItemsToDrawEntity(tl,drawingSurface);

            GC.KeepAlive(this);
            return tl;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the bounding box.
        /// </summary>
        /// <returns>Box.</returns>
        public override Box GetBoundingBox()
        {
            var returnValue  = Item != null ? Item.GetBoundingBox() : default(Box);
            GC.KeepAlive(this);
            return returnValue;
        }

        /// <summary>
        /// Determines whether [intersects viewport clip box] [the specified clip box].
        /// </summary>
        /// <param name="clipBox">The clip box.</param>
        /// <returns><c>true</c> if [intersects viewport clip box] [the specified clip box]; otherwise, <c>false</c>.</returns>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            var returnValue = false;
            // Entity declares BasePoint abstract, so the value is this class's own (Point.Empty).
            var tp2 = this.BasePoint;
            returnValue = clipBox.Intersects(tp2);
            GC.KeepAlive(this);
            return returnValue;
        }
        #endregion
        #region Modifiers

        /// <summary>
        /// Moves the specified argument.
        /// </summary>
        /// <param name="arg">The argument.</param>
        public virtual void Move(MoveArg arg)
        {
            var tl = Item;
            // With no shape, Move does nothing, and so do the other modifiers.
            if (tl != null)
            {
                tl.Move(arg.MoveVector);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Rotates the specified argument.
        /// </summary>
        /// <param name="arg">The argument.</param>
        public virtual void Rotate(RotateArg arg)
        {
            if (Item != null)
            {
                // Rotation is about the origin, so shift the base point to the origin, rotate,
                // then shift back. This order matters. Example: point (3,0), base (1,0), quarter
                // turn: shifted to (2,0), rotated to (0,2), returned to (1,2).
                var tp = -arg.BasePoint;
                Item.Move(tp);
                Item.Rotate(arg.RotateMatrix);
                Item.Move(arg.BasePoint);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Scales the specified argument.
        /// </summary>
        /// <param name="arg">The argument.</param>
        public virtual void Scale(ScaleArg arg)
        {
            if (Item is Primitive primitive)
            {
                // Same shift, transform and shift-back pattern as Rotate, so scaling is about the
                // base point. Example: point (3,0), base (1,0), factor 2: (2,0), then (4,0), then
                // (5,0). The base point itself stays fixed.
                var tp = -arg.BasePoint;
                primitive.Move(tp);
                primitive.Scale(arg.Scale);
                primitive.Move(arg.BasePoint);
                GC.KeepAlive(this);
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Reverses the specified argument.
        /// </summary>
        /// <param name="arg">The argument.</param>
        public virtual void Reverse(ReverseArg arg)
        {
            if (Item is Primitive primitive)
            {
                // Mirroring is done about the base point by the same shift, transform and
                // shift-back pattern. Example: mirroring X with point (3,0) and base (1,0) gives
                // (-2,0) after the shift and (-1,0) after the shift back.
                var tp = -arg.BasePoint;
                primitive.Move(tp);
                primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                primitive.Move(arg.BasePoint);
                GC.KeepAlive(this);
            }
        }

        #endregion

        #region ICreatePrimitiveList Membership

        /// <summary>
        /// Creates the primitive list.
        /// </summary>
        /// <returns>PrimitiveList.</returns>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            // The list holds a clone, so callers can change it without touching this entity's
            // shape.
            var returnValue = new PrimitiveList();
            if (Item != null)
            {
                returnValue.Add(Item.Clone());
            }
            GC.KeepAlive(this);
            return returnValue;
        }

        #endregion
    }
}
