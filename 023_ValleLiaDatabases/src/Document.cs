/*
 * Declares the abstract database-backed document that concrete documents implement, plus two value
 * structs for placing part symbols. The document contract covers sleeves, fire-compartment
 * penetrations, room specifications, virtual electric wires, queued commands, cloud files and
 * worksharing. PartsAlignmentInfo maps a part's local coordinates into the model: points are
 * scaled, mirrored, rotated by a plane matrix built from Normal and Vector, then translated by
 * Point, and the ToParts methods undo those steps in reverse order. SymbolInfo pairs one
 * PartsAlignmentInfo with a parts path and a joint-mode flag. Its GetPartsDrawInfo adapts both to
 * a drawing surface's scale and view transform. Both structs are saved as dictionary entries whose
 * keys share a caller-supplied prefix.
 */
using System;
using System.Collections.Generic;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Web.CloudStorage;

namespace ValleLia.Databases
{

    /// <summary>
    /// Every method and property here except PropertyInfos is abstract, so all document behavior is
    /// supplied by subclasses; this base only fixes the signatures callers rely on.
    /// </summary>
    public abstract class Document : ValleLia.Drawing.Document
    {
        /// <summary>
        /// A public field with no initializer: it stays null until a subclass or caller assigns a
        /// dictionary, so readers must allow for null.
        /// </summary>
        public Dictionary<ValleLia.Tools.EntityKey, ValleLia.Tools.PropertyInfo> PropertyInfoPerEntityKey;

        /// <summary>The property table the document's elements are described with: the program's one.</summary>
        public ValleLia.Tools.PropertyInfos PropertyInfos
        {
            get { return ValleLia.Application.PropertyInfos; }
        }

        public abstract Database Database
        { 
            get; 
        }

        public abstract BatchOpenType BatchOpenType 
        { 
            get; 
        }
        
        public abstract bool IsWorksharing
        { 
            get; 
        }

        public abstract CloudStorageFileManager CloudStorageFileManager
        {
            get; 
        }

        public abstract DbEntity FindDocumentSettingsEntity();
   
        public abstract DbEntities GetPropertySelectedEntities();

        public abstract DbEntities GetPropertyTargetEntities();

        public abstract void UpdateAutoHiddenLines(uint viewportID, UpdateAutoHiddenLinesMode mode);

        public abstract DbEntities FindRouteEntitiesBySleeve(DbEntity entity);

        public abstract void CreateCacheSleevePurposeData(DbEntity entity);

        /// <summary>
        /// The single-entity overload takes only the entity, while this one also narrows the work
        /// to a viewport and a set of entity keys and takes a flag for external data.
        /// </summary>
        public abstract void CreateCacheSleevePurposeData(DbEntity entity, ValleLia.Drawing.Viewport targetViewport, ValleLia.Tools.EntityKeys targetEntityKeys, bool checkExternal);

        public abstract void CreateCacheSleevePurposeDatas();

        public abstract void ClearCacheSleevePurposeDatas();

        public abstract void UpdateFireCompartmentPenetrationInfo(DbEntity entity);

        public abstract void UpdateFireCompartmentPenetrationInfo();

        public abstract void ClearFireCompartmentPenetrationInfo();

        public abstract string GetEntityTreeSelectedKindName();

        public abstract List<string> GetEntityTreeFolderPathByEntityID(int externalID, int entityID);
        
        public abstract Dictionary<string, int> GetEntityTreeIndex();

        public abstract ValleLia.Tools.VirtualElectricWireLength GetVirtualElectricWireLength(uint externalID, ValleLia.Tools.IVirtualElectricWire virtualWire, bool rightAngle);

        public abstract ValleLia.Math.PointArray GetVirtualElectricWirePassPoints(uint externalID, ValleLia.Tools.IVirtualElectricWire virtualWire, bool rightAngle, bool removeNearPoint);

        public abstract ValleLia.Math.Line[] GetVirtualElectricWireRouteLines(uint externalID, ValleLia.Tools.IVirtualElectricWire virtualWire, bool revise);

        /// <summary>
        /// The Try form reports success through its result and writes the point into the ref
        /// argument; the Get form below returns the point directly.
        /// </summary>
        public abstract bool TryGetVirtualElectricWireStartPoint(uint externalID, ValleLia.Tools.IVirtualElectricWire virtualWire, ref ValleLia.Math.Point p);

        public abstract ValleLia.Math.Point GetVirtualElectricWireStartPoint(uint externalID, ValleLia.Tools.IVirtualElectricWire virtualWire);

        public abstract bool TryGetVirtualElectricWireEndPoint(uint externalID, ValleLia.Tools.IVirtualElectricWire virtualWire, ref ValleLia.Math.Point p);

        public abstract ValleLia.Math.Point GetVirtualElectricWireEndPoint(uint externalID, ValleLia.Tools.IVirtualElectricWire virtualWire);

        /// <summary>
        /// Board management, room specification and their caches take the same three ID arrays of
        /// added, removed and backup entities; the parameterless overloads work without such a
        /// change list.
        /// </summary>
        public abstract void UpdateBoardManagementInfo(uint[] addEntityIDs, uint[] removeEntityIDs, uint[] backupEntityIDs); 

        public abstract ValleLia.Tools.ElectricBoardManagementAutoSumEquipmentInfos CreateElectricBoardAutoSumEquipmentInfos();

        public abstract string[] GetRoomSpecificationPartsCodes();

        public abstract bool UpdateRoomSpecification(uint[] addEntityIDs, uint[] removeEntityIDs, uint[] backupEntityIDs);

        public abstract bool UpdateRoomSpecification();

        public abstract bool UpdateRoomSpecificationExcelReference();

        public abstract void UpdateRoomSpecificationCache(uint[] addEntityIDs, uint[] removeEntityIDs, uint[] backupEntityIDs);

        public abstract void UpdateRoomSpecificationCache();

        public abstract void ClearRoomSpecificationCache();

        public abstract void UpdateNeedSaveMarkerByViewer(DbEntities addEntities, DbEntities removeEntities, DbEntities backupEntities);

        public abstract ValleLia.Drawing.RoomSpecificationPanel.ClassificationData[] GetAllRoomSpecificationClassificationsWithExternal();
    
        public abstract ValleLia.Tools.FloorAndRoomValueList CreateRoomSpecificationValueList(uint externalId, int roomSpecificationSettingsIndex);

        public abstract ValleLia.Tools.FloorAndRoomValueList CreateRoomSpecificationValueList();

        public abstract ValleLia.Tools.Lookup<ValleLia.Tools.FloorAndRoomKeyPair, string> GetRoomSpecificationPartsCodesEachRoom();

        public abstract ValleLia.Tools.Lookup<string, ValleLia.Tools.EntityKey> GetRoomSpecificationPartsEntityKeyInSpecifiedRoom(ValleLia.Tools.FloorAndRoomKeyPair keyPair);

        /// <summary>
        /// Command members pass commands and ids as strings and extra parameters as key/object
        /// pairs that GetCommandParam or TryGetCommandParam read back by key.
        /// </summary>
        public abstract void AddIdleCommand(string command);

        public abstract void OnContinuousCommand(IEnumerable<string> ids);

        public abstract void AddContinuousCommand(string ids);

        public abstract void AddContinuousCommands(IEnumerable<string> id);

        public abstract void AddCommandParam(string key, object value);

        public abstract void StartContinuousCommand();

        public abstract void ContinuousCommandEnable();

        public abstract object GetCommandParam(string key);

        /// <summary>
        /// Unlike GetCommandParam, the lookup result comes back through the bool and the ref
        /// argument.
        /// </summary>
        public abstract bool TryGetCommandParam(string key, ref object value);

        public abstract bool UploadModifiedFileNameExists(FileExistsMode mode);

        public abstract string[] GetCloudCurrentFolderFilenames();

        public abstract void CheckWorksharing(ValleLia.Tools.UInt32Collection ids);

        public abstract void LoadTemporaryWorksharing();

        public abstract ValleLia.Tools.EntityKeys GetSleevesForInterferenceBeamPenetrationArea(List<DbEntities> dbEntitiesList);

        public abstract void UpdateFabricateNumberPanel();

        public abstract double GetDistanceUnderBeam(ValleLia.Math.Box box);

        public abstract string ModifyStringFormatToEntityavailable(DbEntity dbEntity, string format);

        public abstract bool TryGetValueByRelativeBaseFloor(DbEntity dbEntity, ValleLia.Tools.PropertyInfo info, ref string parameterType, ref string value);

    }

    /// <summary>
    /// Being a value struct, assignments and property getters hand out copies, and mutating methods
    /// such as Reverse change only the instance they are called on.
    /// </summary>
    [Serializable]
    public struct PartsAlignmentInfo
    {
        /// <summary>
        /// A zero Scale means no uniform scaling, because every use of it is guarded by a nonzero
        /// check; a default struct therefore leaves sizes unchanged.
        /// </summary>
        public double Scale;
        public bool ReverseX;
        public bool ReverseY;
        public bool ReverseZ;
        /// <summary>
        /// Vector and Normal together fix the rotation; their cross product gives YVector, and
        /// Point is the model position the local origin moves to.
        /// </summary>
        public ValleLia.Math.Point Vector;
        public ValleLia.Math.Point Normal;
        public ValleLia.Math.Point Point;

		/// <summary>
		/// Per-axis factors where zero also means unchanged; they multiply on top of Scale, so
		/// Scale 2 with ScaleX 3 stretches local X by 6.
		/// </summary>
		public double ScaleX;
		public double ScaleY;
		public double ScaleZ;

		public Matrix RotateMatrix
        { 
            get 
            {
                // If either orientation vector is near zero, as in a default struct, no rotation
                // is applied instead of building a plane from a degenerate axis.
                if (!Normal.IsNear() && !Vector.IsNear())
                    return Matrix.FromPlane(Normal, Vector);
                else
                    return Matrix.Identity;
            }
        }

        public Matrix RotateReverseMatrix
        { 
            get 
            {
                // Built with ToPlane, the counterpart of RotateMatrix, and used only by the
                // ToParts methods to rotate model directions back into part space.
                if (!Normal.IsNear() && !Vector.IsNear())
                    return Matrix.ToPlane(Normal, Vector);
                else
                    return Matrix.Identity;
            }
        }

        public ValleLia.Math.Point TopVector
        {
            get 
            {
                // The six side vectors are the local unit axes sent through VectorToModel, so they
                // are mirrored and rotated but neither scaled nor moved.
                ValleLia.Math.Point vector = new ValleLia.Math.Point(0, 0, 1);
                return this.VectorToModel(vector);
            }
        }

        public ValleLia.Math.Point BottomVector
        {
            get
            {
                ValleLia.Math.Point vector = new ValleLia.Math.Point(0, 0, -1);
                return this.VectorToModel(vector);
            }
        }

        public ValleLia.Math.Point LeftVector
        {
            get
            {
                ValleLia.Math.Point vector = new ValleLia.Math.Point(-1, 0, 0);
                return this.VectorToModel(vector);
            }
        }

        public ValleLia.Math.Point RightVector
        {
            get
            {
                ValleLia.Math.Point vector = new ValleLia.Math.Point(1, 0, 0);
                return this.VectorToModel(vector);
            }
        }

        public ValleLia.Math.Point FrontVector
        {
            get
            {
                ValleLia.Math.Point vector = new ValleLia.Math.Point(0, -1, 0);
                return this.VectorToModel(vector);
            }
        }

        public ValleLia.Math.Point BackVector
        {
            get
            {
                ValleLia.Math.Point vector = new ValleLia.Math.Point(0, 1, 0);
                return this.VectorToModel(vector);
            }
        }

        public ValleLia.Math.Point YVector
        {
            // Not normalized: its length follows the lengths of Normal and Vector and the angle
            // between them.
            get { return ValleLia.Math.Point.Cross(this.Normal, this.Vector); }
        }

        public void MovePrimitive(Primitive prim)
        {
            // The rotation is built once here and passed down, which MovePrimitives also does so a
            // whole set reuses one matrix.
            Matrix mat = this.RotateMatrix;

            this.MovePrimitive(prim, mat);
        }

        /// <summary>
        /// Order matters: scaling and mirroring must act along the part's own axes, so they run
        /// before rotation, and translation comes last so the part ends at Point.
        /// </summary>
        private void MovePrimitive(Primitive prim, Matrix mat)
        {
            if (this.Scale != 0)
                prim.Scale(this.Scale);
			if (this.ScaleX != 0 || this.ScaleY != 0 || this.ScaleZ != 0)
			{
				// An axis left at zero falls back to 1 so that setting only ScaleX = 2 scales by
				// (2, 1, 1) instead of flattening the other axes.
				double sz = this.ScaleZ != 0 ? this.ScaleZ : 1.0;
				double sy = this.ScaleY != 0 ? this.ScaleY : 1.0;
				double sx = this.ScaleX != 0 ? this.ScaleX : 1.0;

				prim.Scale(sx, sy, sz);
			}

			if (this.ReverseX || this.ReverseY || this.ReverseZ)
                prim.Reverse(this.ReverseX, this.ReverseY, this.ReverseZ);

            prim.Rotate(mat);
            prim.Move(this.Point);
        }
        
        public ValleLia.Math.Point VectorToModel(ValleLia.Math.Point vector)
        {
            // Directions get the mirror and rotation only; scale and translation are left out
            // because they would change a direction's length or shift it.
            vector.Reverse(this.ReverseX, this.ReverseY, this.ReverseZ);

            Matrix mat = this.RotateMatrix;

            vector *= mat;

            return vector;
        }

        /// <summary>
        /// Follows the same steps as MovePrimitive for one point. With Scale 2, no per-axis scale,
        /// no mirroring, identity rotation and Point (10, 0, 0), the point (1, 1, 1) becomes (2, 2,
        /// 2) and then (12, 2, 2).
        /// </summary>
        public ValleLia.Math.Point PointToModel(ValleLia.Math.Point point)
        {
            if (this.Scale != 0)
                point *= (this.Scale);
			if (this.ScaleX != 0)
				point.X = point.X * this.ScaleX;
			if (this.ScaleY != 0)
				point.Y = point.Y * this.ScaleY;
			if (this.ScaleZ != 0)
				point.Z = point.Z * this.ScaleZ;
			point.Reverse(this.ReverseX, this.ReverseY, this.ReverseZ);

            Matrix mat = this.RotateMatrix;

            point *= mat;
			point += this.Point;

			return point;
        }

        /// <summary>
        /// Inverse of VectorToModel: rotate back first, then undo the mirrors, since a mirror
        /// reverses itself.
        /// </summary>
        public ValleLia.Math.Point VectorToParts(ValleLia.Math.Point vector)
        {
            Matrix mat = this.RotateReverseMatrix;

            vector *= mat;

            if (this.ReverseZ)
                vector.Reverse(false, false, true);
            if (this.ReverseY)
                vector.Reverse(false, true, false);
            if (this.ReverseX)
                vector.Reverse(true, false, false);
            
            return vector;
        }

        /// <summary>
        /// Undoes PointToModel in reverse order. Tracing the earlier example, (12, 2, 2) minus
        /// Point gives (2, 2, 2), the identity rotation and no mirrors leave it, and dividing by
        /// Scale 2 returns (1, 1, 1).
        /// </summary>
        public ValleLia.Math.Point PointToParts(ValleLia.Math.Point point)
        {
            point -= this.Point;

			Matrix mat = this.RotateReverseMatrix;

            point *= mat;

            if (this.ReverseZ)
                point.Reverse(false, false, true);
            if (this.ReverseY)
                point.Reverse(false, true, false);
            if (this.ReverseX)
                point.Reverse(true, false, false);

            if (this.Scale != 0)
                point /= (this.Scale);
			if (this.ScaleX != 0)
				point.X = point.X / this.ScaleX;
			if (this.ScaleY != 0)
				point.Y = point.Y / this.ScaleY;
			if (this.ScaleZ != 0)
				point.Z = point.Z / this.ScaleZ;
			return point;
        }

        /// <summary>
        /// Mirrors copies of the given Y and Z axes with the flags and collects in total_mat a
        /// rotation about one or two axes meant to turn the original axes toward the mirrored ones.
        /// The case depends on which axis IsParallel reports as parallel with its ref flag false.
        /// </summary>
        public Matrix GetReverseMatrix(ValleLia.Math.Point yVector, ValleLia.Math.Point zVector, bool x, bool y, bool z)
        {
			ValleLia.Math.Point yv = yVector;
            ValleLia.Math.Point zv = zVector;

            yv.Reverse(x, y, z);
            zv.Reverse(x, y, z);

            Matrix total_mat;
            total_mat = Matrix.Identity;

            bool parallel = false;
            // First case, where the Z axis passes the parallel test: only a turn about zVector by
            // the angle between the Y axes is needed.
            if (zv.IsParallel(zVector, ref parallel) && !parallel)
            {
                // A trial rotation of yVector checks the turn's direction; when the result fails
                // the parallel test against yv, the angle's sign is flipped before the real
                // rotation is built.
                double angle = yv.Angle(yVector);
                Matrix temp = Matrix.RotationV(zVector, angle);
                yVector *= temp;

                if (yv.IsParallel(yVector, ref parallel) == false || parallel == true)
                    angle = -angle;

                Matrix temp2 = Matrix.RotationV(zVector, angle);
                total_mat *= temp2;
            }
            else if (yv.IsParallel(yVector, ref parallel) && !parallel)
            {
                // Second case, with the roles swapped: Y passes the test, so the rotation is about
                // yVector by the angle between the Z axes, with the same trial-based sign check.
                double angle = zv.Angle(zVector);
                Matrix temp = Matrix.RotationV(yVector, angle);
                zVector *= temp;

                if (zv.IsParallel(zVector, ref parallel) == false || parallel == true)
                    angle = -angle;

                Matrix temp2 = Matrix.RotationV(yVector, angle);
                total_mat *= temp2;
            }
            else
            {
                // Neither axis passes on its own: compare the normals of the planes spanned by the
                // original and the mirrored axes.
                ValleLia.Math.Point z1 = ValleLia.Math.Point.Cross(yVector, zVector).UnitVector();
                ValleLia.Math.Point z2 = ValleLia.Math.Point.Cross(yv, zv).UnitVector();
                if (!z1.IsParallel(z2))
                {
                    // Differing plane normals are aligned by one rotation about their common
                    // perpendicular, again signed by a trial rotation of yVector.
                    ValleLia.Math.Point rotAxis = ValleLia.Math.Point.Cross(z1, z2).UnitVector();

                    double angle = z1.Angle(z2);
                    Matrix mat = Matrix.RotationV(rotAxis, angle);

                    ValleLia.Math.Point after_yv = yVector * mat;

                    if (yv.IsParallel(after_yv, ref parallel) == false || parallel == true)
                        angle = -angle;

                    Matrix temp = Matrix.RotationV(rotAxis, angle);
                    total_mat *= temp;
                }
                else
                {
                    // Parallel plane normals need two turns: first about z1 to bring Y into line,
                    // then about the mirrored Y to bring Z into line, each signed by a trial
                    // rotation.
                    double angle = yVector.Angle(yv);
                    Matrix temp = Matrix.RotationV(z1, angle);
					ValleLia.Math.Point after_yv = yVector * temp;

                    if (yv.IsParallel(after_yv, ref parallel) == false || parallel == true)
                        angle = -angle;

                    Matrix temp2 = Matrix.RotationV(z1, angle);
                    total_mat *= temp2;
                    // zVector is carried through the first turn so the second angle is measured
                    // from where Z already lies.
                    zVector *= total_mat;

                    angle = zv.Angle(zVector);
                    Matrix temp3 = Matrix.RotationV(yv, angle);
                    zVector *= temp3; 

                    if (zv.IsParallel(zVector, ref parallel) == false || parallel == true)
                        angle = -angle;

                    Matrix temp4 = Matrix.RotationV(yv, angle);
                    total_mat *= temp4;
                }
            }
            return total_mat;
        }

        /// <summary>
        /// Mirrors the insertion point and both orientation vectors in place with the same flags.
        /// </summary>
        public void Reverse(bool x, bool y, bool z)
        {
            this.Point.Reverse(x, y, z);
            this.Vector.Reverse(x, y, z);
            this.Normal.Reverse(x, y, z);
        }

        /// <summary>
        /// The Y axis is read before Vector changes, because YVector is derived from the current
        /// Normal and Vector. Normal is then rebuilt from the mirrored X and Y instead of being
        /// mirrored itself.
        /// </summary>
        public void ReverseByXY(bool x, bool y, bool z)
        {
            this.Point.Reverse(x, y, z);
            ValleLia.Math.Point yv = this.YVector;
            yv.Reverse(x, y, z);
            this.Vector.Reverse(x, y, z);
            this.Normal = ValleLia.Math.Point.Cross(this.Vector, yv);
        }

        /// <summary>
        /// Same approach with the roles of X and Z swapped: Normal is mirrored, and Vector is
        /// rebuilt as the cross product of the mirrored Y and Normal.
        /// </summary>
        public void ReverseByYZ(bool x, bool y, bool z)
        {
            this.Point.Reverse(x, y, z);
            ValleLia.Math.Point yv = this.YVector;
            yv.Reverse(x, y, z);
            this.Normal.Reverse(x, y, z);
            this.Vector = ValleLia.Math.Point.Cross(yv, this.Normal);
        }

        public void MovePrimitives(ValleLia.Primitives.Primitives prims)
        {
            Matrix mat = this.RotateMatrix;

            foreach (Primitive prim in prims.Values)
                this.MovePrimitive(prim, mat);
        }

        /// <summary>
        /// Compares all ten fields exactly with no tolerance; IsNearEqual is the tolerant
        /// counterpart.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool op_Equality(PartsAlignmentInfo info)
        {
            return this.Scale == info.Scale &&
                this.ReverseX == info.ReverseX &&
                this.ReverseY == info.ReverseY &&
                this.ReverseZ == info.ReverseZ &&
                this.Vector == info.Vector &&
                this.Normal == info.Normal &&
                this.Point == info.Point &&
				this.ScaleX == info.ScaleX &&
                this.ScaleY == info.ScaleY &&
                this.ScaleZ == info.ScaleZ;
        }

        /// <summary>
        /// The mirror flags must match exactly, while the scales and the three vectors only need to
        /// agree within epsilon; the first mismatch ends the check.
        /// </summary>
        public bool IsNearEqual(PartsAlignmentInfo info, double epsilon)
        {
            if (!ValleLia.Math.Calc.IsNearValue(this.Scale, info.Scale, epsilon))
                return false;

            if (this.ReverseX != info.ReverseX)
                return false;

            if (this.ReverseY != info.ReverseY)
                return false;

            if (this.ReverseZ != info.ReverseZ)
                return false;

            if (!this.Vector.IsNear(info.Vector, epsilon))
                return false;

            if (!this.Normal.IsNear(info.Normal, epsilon))
                return false;

            if (!this.Point.IsNear(info.Point, epsilon))
                return false;

			if (!ValleLia.Math.Calc.IsNearValue(this.ScaleX, info.ScaleX, epsilon))
				return false;

			if (!ValleLia.Math.Calc.IsNearValue(this.ScaleY, info.ScaleY, epsilon))
				return false;

			if (!ValleLia.Math.Calc.IsNearValue(this.ScaleZ, info.ScaleZ, epsilon))
				return false;

			return true;

        }

        public bool IsNearEqual(PartsAlignmentInfo info)
        {
            // Uses a fixed tolerance of 0.001 for every field.
            return this.IsNearEqual(info, 0.001);
        }


        /// <summary>
        /// Each field is read into this struct by ref under the prefix plus its own suffix, and
        /// Write emits the same ten suffixes, so a written prefix can be read back.
        /// </summary>
        public void Read(ValleLia.Tools.DictionaryReader reader, string key)
        {
            reader.ReadDouble(key + ".S", ref this.Scale);
            reader.ReadBoolean(key + ".X", ref this.ReverseX);
            reader.ReadBoolean(key + ".Y", ref this.ReverseY);
            reader.ReadBoolean(key + ".Z", ref this.ReverseZ);
            reader.ReadVector(key + ".V", ref this.Vector);
            reader.ReadVector(key + ".N", ref this.Normal);
            reader.ReadPoint(key + ".P", ref this.Point);
			reader.ReadDouble(key + ".SX", ref this.ScaleX);
			reader.ReadDouble(key + ".SY", ref this.ScaleY);
			reader.ReadDouble(key + ".SZ", ref this.ScaleZ);
		}

        public void Write(ValleLia.Tools.DictionaryWriter writer, string key)
        {
            // Writes the same ten keys in the same order that Read consumes.
            double scale = this.Scale;
            writer.WriteDouble(key + ".S", scale);
            bool rx = this.ReverseX;
            writer.WriteBoolean(key + ".X", rx);
            bool ry = this.ReverseY;
            writer.WriteBoolean(key + ".Y", ry);
            bool rz = this.ReverseZ;
            writer.WriteBoolean(key + ".Z", rz);
            writer.WriteVector(key + ".V", this.Vector);
            writer.WriteVector(key + ".N", this.Normal);
            writer.WritePoint(key + ".P", this.Point);
            double sx = this.ScaleX;
            writer.WriteDouble(key + ".SX", sx);
            double sy = this.ScaleY;
            writer.WriteDouble(key + ".SY", sy);
            double sz = this.ScaleZ;
            writer.WriteDouble(key + ".SZ", sz);
        }
    }

    /// <summary>
    /// A parts path, one alignment and a joint-mode flag, where the path setter used decides the
    /// mode.
    /// </summary>
    [Serializable]
    public struct SymbolInfo
    {
        /// <summary>
        /// One backing string serves AssemblyName, PartsName and PartsPath, so all three getters
        /// always return the same value.
        /// </summary>
        private string partsPath;
        private PartsAlignmentInfo partsAlignmentInfo;
        private bool jointMode;

        public string AssemblyName
        {
            get { return this.partsPath; }
            set 
            {
                // Setting the path through AssemblyName turns joint mode on; PartsName turns it
                // off, and PartsPath leaves the mode as it was.
                this.partsPath = value;
                this.jointMode = true;
            }
        }

        public string PartsName 
        {
            get { return this.partsPath; }
            set 
            {
                this.partsPath = value;
                this.jointMode = false;
            }
        }

        public double Scale
        {
            // The pass-through setters write into the stored alignment field directly, so they
            // change this struct's own alignment and not a copy.
            get { return this.partsAlignmentInfo.Scale; }
            set { this.partsAlignmentInfo.Scale = value; }
        }

        public bool ReverseX
        {
            get { return this.partsAlignmentInfo.ReverseX; }
            set { this.partsAlignmentInfo.ReverseX = value; }
        }

        public bool ReverseY
        {
            get { return this.partsAlignmentInfo.ReverseY; }
            set { this.partsAlignmentInfo.ReverseY = value; }
        }

        public bool ReverseZ
        {
            get { return this.partsAlignmentInfo.ReverseZ; }
            set { this.partsAlignmentInfo.ReverseZ = value; }
        }

        public ValleLia.Math.Point Vector
        {
            get { return this.partsAlignmentInfo.Vector; }
            set { this.partsAlignmentInfo.Vector = value; }
        }

        public ValleLia.Math.Point Normal
        {
            get { return this.partsAlignmentInfo.Normal; }
            set { this.partsAlignmentInfo.Normal = value; }
        }

        public ValleLia.Math.Point Point
        {
            get { return this.partsAlignmentInfo.Point; }
            set { this.partsAlignmentInfo.Point = value; }
        }

        public ValleLia.Math.Point YVector
        {
            get { return this.partsAlignmentInfo.YVector; }
        }

        public PartsAlignmentInfo PartsAlignmentInfo
        {
            // Returns a copy: calling Reverse or setting fields on the result leaves this
            // SymbolInfo unchanged unless the copy is assigned back through the setter.
            get { return this.partsAlignmentInfo; }
            set { this.partsAlignmentInfo = value; }
        }

        public string PartsPath
        {
            get { return this.partsPath; }
            set { this.partsPath = value; }
        }

        public bool JointMode
        {
            get { return this.jointMode; }
            set { this.jointMode = value; }
        }

        /// <summary>
        /// Copies all three fields, the same effect as assigning the whole struct.
        /// </summary>
        public void Copy(SymbolInfo source)
        {
            this.partsPath = source.partsPath;
            this.partsAlignmentInfo = source.partsAlignmentInfo;
            this.jointMode = source.jointMode;
        }

        public bool GetPartsDrawInfo(IDrawingSurface drawingSurface, ref string partsName, ref PartsAlignmentInfo info)
        {
            // Without a path nothing is drawn: the method returns false and leaves both ref
            // outputs untouched.
            if (string.IsNullOrEmpty(this.partsPath))
				return false;

			// The output starts as a copy of the stored alignment and is adjusted below; the
			// stored alignment itself is never modified.
			info = this.partsAlignmentInfo;

			#region scale

			if (drawingSurface != null)
            {
				// A zero TransformScale skips the scale adjustment entirely, avoiding a division
				// by zero.
				if (drawingSurface.TransformScale != 0)
				{
					// The size is divided by the surface's scale and then nudged by scale band. A
					// TransformScale of 0.02 is above the upper bound, so Scale 1 becomes 50 and
					// then 62.5. Below the lower bound it is multiplied by 0.8, and between the
					// bounds it stays as divided.
					info.Scale = info.Scale / drawingSurface.TransformScale;

					if (drawingSurface.TransformScale > 50.0 / 3750.0)
					{
						info.Scale *= 1.25;
					}
					else if (drawingSurface.TransformScale < 25.0 / 3750.0)
					{
						info.Scale *= 0.8;
					}
				}
			}
			#endregion
			// Parts that are not in joint mode, or any part with no surface, keep the plain path;
			// only the scale step above may have changed info.
			if (this.jointMode == false || drawingSurface == null)
			{
				partsName = this.partsPath;
				return true;
			}

			partsName = this.partsPath;

			// The stored orientation is mapped into view coordinates, so the Z components below
			// measure how far each axis points along the viewing direction.
			ValleLia.Math.Point norm = this.partsAlignmentInfo.Normal * drawingSurface.TransformMatrix;
			ValleLia.Math.Point vec = this.partsAlignmentInfo.Vector * drawingSurface.TransformMatrix;
			ValleLia.Math.Point yVec = this.partsAlignmentInfo.YVector * drawingSurface.TransformMatrix;

			info.Vector = vec;

			double absZ = System.Math.Abs(norm.Z);

			// The normal lies nearly flat against the view plane. The outer branch picks which of
			// the part's other axes faces the viewer by comparing their Z components.
			if (absZ < 0.01745240643728351)
			{
				if (absZ > 0.8660254037844386) //0.866025403784439 is 30 degree
					partsName = partsName + @"\平面";
				else
				{
					double absVZ = System.Math.Abs(vec.Z);
					double absYZ = System.Math.Abs(yVec.Z);

					// The Vector axis dominates: a side suffix is chosen by its Z sign and the
					// draw direction becomes the view-space normal, negated for one side and
					// flipped again when the normal's Z is negative.
					if (absVZ > absYZ)
					{
						if (vec.Z > 0)
						{
							partsName = partsName + @"\右側面";

							info.Vector = norm * -1;
						}
						else
						{
							partsName = partsName + @"\左側面";

							info.Vector = norm;
						}

						if (norm.Z < 0)
							info.Vector *= -1;
					}
					else
					{
						// The Y axis dominates, so one of two face suffixes is chosen by the sign
						// of its Z component.
						if (yVec.Z < 0)
							partsName = partsName + @"\正面";
						else
							partsName = partsName + @"\背面";
					}
				}
			}
			else
			{
				// The normal has a clear Z component. When Vector is nearly flat, the suffix is
				// the plane name for a steep normal or one of two slope names chosen by the Y
				// axis's Z sign.
				if (System.Math.Abs(vec.Z) < 0.01745240643728351)
				{
					absZ = System.Math.Abs(norm.Z);

					if (absZ > 0.8660254037844386) //0.866025403784439 is 30 degree
						partsName = partsName + @"\平面";
					else
					{
						if (yVec.Z < 0)
							partsName = partsName + @"\前斜面";
						else
							partsName = partsName + @"\後斜面";
					}
				}
				else if (System.Math.Abs(yVec.Z) < 0.01745240643728351)
				{
					// Same pattern when the Y axis is the nearly flat one, with the slope suffix
					// chosen by the Z sign of Vector.
					absZ = System.Math.Abs(norm.Z);

					if (absZ > 0.8660254037844386) //0.866025403784439 is 30 degree
						partsName = partsName + @"\平面";
					else
					{
						if (vec.Z > 0)
							partsName = partsName + @"\右斜面";
						else
							partsName = partsName + @"\左斜面";
					}
				}
				else // 기울어짐, 보를 기본평면으로 대체
				{
					// No axis is nearly flat, so the plane suffix is used and the stored model
					// Vector is returned as is. This skips the flattening below and leaves Normal
					// as stored.
					partsName = partsName + @"\平面";
					ValleLia.Math.Point vector = this.partsAlignmentInfo.Vector;
					info.Vector = vector;
					return true;
				}
			}

			// The draw direction is flattened into the view's XY plane and normalized.
			info.Vector.Z = 0;

			info.Vector = info.Vector.UnitVector();

			// When normalization yields Point.Empty, the X axis is used so a valid direction is
			// always returned.
			if (info.Vector == ValleLia.Math.Point.Empty)
				info.Vector = ValleLia.Math.Point.XVector;

			// The flattened direction goes back to model coordinates. Normal becomes the view's Z
			// axis in model space, flipped when the view-space normal points away so it stays on
			// the part's side.
			info.Vector *= drawingSurface.TransformReverseMatrix;
			info.Normal = ValleLia.Math.Point.ZVector * drawingSurface.TransformReverseMatrix;
			if (norm.Z < 0)
				info.Normal *= -1;

			return true;
		}

    }

}
