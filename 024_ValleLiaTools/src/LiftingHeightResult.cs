/*
 * Holds one lifting-height result entry and the user edits layered over it: an override length, an
 * override name and a hide flag. The entry itself carries an id, type and kind codes, a name, a
 * parts ID, a length, start and end points and a bounding box. Length and DisplayName return the
 * override while its flag is set and the computed value otherwise, while DefaultLength and
 * ObjectName keep the computed one. Load and Save move every field through a SettingsProvider
 * under keys built as baseKey plus a fixed suffix. KeepUserInput, Copy and Clone carry state from
 * one instance to another.
 */
using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// 揚程計算結果を保持するクラス.
    /// </summary>
    public class LiftingHeightResult
    {
        /// <summary>
        /// オブジェクトID.
        /// </summary>
        private uint id;

        /// <summary>
        /// 結果タイプ.
        /// </summary>
        private ResultTypes objectType;

        /// <summary>
        /// オブジェクト名.
        /// </summary>
        private string objectName;

        /// <summary>
        /// 結果カテゴリ.
        /// </summary>
        private ResultKinds objectKind;

        /// <summary>
        /// 部品ID情報.
        /// </summary>
        private PartsID partsID;

        /// <summary>
        /// 長さ.
        /// </summary>
        private double length;

        /// <summary>
        /// 始点座標.
        /// </summary>
        private Math.Point startPoint;

        /// <summary>
        /// 終点座標.
        /// </summary>
        private Math.Point endPoint;

        /// <summary>
        /// オブジェクトの範囲.
        /// </summary>
        private Math.Box boundingBox;

        /// <summary>
        /// 長さ変更フラグ.
        /// </summary>
        private bool isOverwritedLength;

        /// <summary>
        /// 変更後の長さ.
        /// </summary>
        private double overwriteLength;

        /// <summary>
        /// オブジェクト名変更フラグ.
        /// </summary>
        private bool isOverwritedName;

        /// <summary>
        /// 変更後のオブジェクト名.
        /// </summary>
        private string overwriteName;

        /// <summary>
        /// 非表示フラグ.
        /// </summary>
        private bool hide;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public LiftingHeightResult()
        {
        }

        /// <summary>
        /// 結果カテゴリ.
        /// </summary>
        public enum ResultKinds
        {
            /// <summary>
            /// 未確定.
            /// </summary>
            None = 0,

            /// <summary>
            /// L90.
            /// </summary>
            L90,

            /// <summary>
            /// L45.
            /// </summary>
            L45,

            /// <summary>
            /// T90D.
            /// </summary>
            T90D,

            /// <summary>
            /// T90S.
            /// </summary>
            T90S,

            /// <summary>
            /// S.
            /// </summary>
            S,

            /// <summary>
            /// R.
            /// </summary>
            R,

            /// <summary>
            /// GV.
            /// </summary>
            GV,

            /// <summary>
            /// SV.
            /// </summary>
            SV,

            /// <summary>
            /// AV.
            /// </summary>
            AV,

            /// <summary>
            /// CVS.
            /// </summary>
            CVS,

            /// <summary>
            /// CVW.
            /// </summary>
            CVW,

            /// <summary>
            /// YS.
            /// </summary>
            YS,

            /// <summary>
            /// M2V.
            /// </summary>
            M2V,

            /// <summary>
            /// M3V.
            /// </summary>
            M3V,

            /// <summary>
            /// BAV.
            /// </summary>
            BAV,

            /// <summary>
            /// BV.
            /// </summary>
            BV,

            /// <summary>
            /// その他.
            /// </summary>
            OTHER = 97,

            /// <summary>
            /// OV.
            /// </summary>
            OV = 98,

            /// <summary>
            /// 対象外.
            /// </summary>
            Exclusion = 99,
            // 呼び出し側が使う項目
            Elbow_45 = 100,
            /// <summary>
            /// None through BV run implicitly from 0 to 16, OTHER, OV and Exclusion sit at 97 to
            /// 99, and the members from Elbow_45 upward continue at 100. Save writes the kind as
            /// its integer value, so these numbers are what end up in a file, and renumbering a
            /// member changes what a saved number maps to. OTHER (97) and Other (103) are separate
            /// values that never compare equal, and so are Exclusion (99) and Excluded (102).
            /// </summary>
            Elbow_90 = 101,
            Excluded = 102,
            Other = 103,
            SizeChangingSocket = 104,
            Socket_8 = 105,
            Tee_90_Branch = 106,
            Tee_90_Socket = 107,
            インターバル境界 = 108,
        }

        /// <summary>
        /// 結果タイプ.
        /// </summary>
        public enum ResultTypes
        {
            /// <summary>
            /// 不明.
            /// </summary>
            None = 0,

            /// <summary>
            /// 直管.
            /// </summary>
            Pipe,

            /// <summary>
            /// 管継手.
            /// </summary>
            Joint,

            /// <summary>
            /// 弁類.
            /// </summary>
            Valve,

            /// <summary>
            /// 機械.
            /// </summary>
            Machine,

            /// <summary>
            /// その他.
            /// </summary>
            Etc,
        }

        #region プロパティ

        /// <summary>
        /// オブジェクトID.
        /// </summary>
        public uint ID
        {
            // Zero is the value Load treats as no entry: Load returns false when the stored ID is
            // 0.
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// 部品ID情報.
        /// </summary>
        public PartsID CalcdPartsID
        {
            // Null when no parts ID was loaded. Save then writes no PartsID key, and Load turns a
            // missing or empty key back into null.
            get
            {
                return this.partsID;
            }

            set
            {
                this.partsID = value;
            }
        }

        /// <summary>
        /// 長さ.
        /// </summary>
        public double Length
        {
            get
            {
                double result;
                // Returns the effective length: overwriteLength while isOverwritedLength is set,
                // otherwise the computed length. Example: with length 5.00, OverwriteLength(7.50)
                // makes this return 7.50 while DefaultLength stays 5.00, and ClearOverwrite brings
                // it back to 5.00.
                if (this.isOverwritedLength)
                {
                    result = this.overwriteLength;
                }
                else
                {
                    result = this.length;
                }

                return result;
            }

            set
            {
                // Replaces only the computed length and leaves the override flag and value alone.
                // While an override is active, the getter keeps returning the override rather than
                // the value just set.
                this.length = value;
            }
        }

        /// <summary>
        /// 長さ（デフォルト.
        /// </summary>
        public double DefaultLength
        {
            get
            {
                // Always the computed length, ignoring any override. LiftingHeightResultSum uses
                // it for GetAllLengthDefault.
                return this.length;
            }
        }

        /// <summary>
        /// 結果タイプ.
        /// </summary>
        public ResultTypes ObjectType
        {
            get
            {
                // ResultTypes.None (0) until set. The Is* methods below are equality tests on this
                // field.
                return this.objectType;
            }

            set
            {
                this.objectType = value;
            }
        }

        /// <summary>
        /// 結果カテゴリ.
        /// </summary>
        public ResultKinds ObjectKind
        {
            get
            {
                // Not consulted by the Is* methods. It is saved and loaded under the Kind key and
                // appears in ToString.
                return this.objectKind;
            }

            set
            {
                this.objectKind = value;
            }
        }

        /// <summary>
        /// オブジェクト名.
        /// </summary>
        public string ObjectName
        {
            get
            {
                return this.objectName;
            }

            // Changes the base name only. An active name override keeps DisplayName pointing at
            // overwriteName, and OverwriteName compares against this value to decide whether an
            // override is recorded.
            set
            {
                this.objectName = value;
            }
        }

        /// <summary>
        /// オブジェクト名（画面表示）.
        /// </summary>
        public string DisplayName
        {
            get
            {
                string result;
                // Same pattern as Length: the override name wins only while isOverwritedName is
                // set. An override equal to the base name therefore reads the same either way.
                if (this.isOverwritedName)
                {
                    result = this.overwriteName;
                }
                else
                {
                    result = this.objectName;
                }

                return result;
            }
        }

        /// <summary>
        /// 始点座標.
        /// </summary>
        public Math.Point StartPoint
        {
            get
            {
                // When Load reads a version 1 or earlier file that has a Point key, start and end
                // are both set to that single point.
                return this.startPoint;
            }

            set
            {
                this.startPoint = value;
            }
        }

        /// <summary>
        /// 終点座標.
        /// </summary>
        public Math.Point EndPoint
        {
            get
            {
                return this.endPoint;
            }

            set
            {
                this.endPoint = value;
            }
        }

        /// <summary>
        /// 非表示フラグ.
        /// </summary>
        public bool Hide
        {
            get
            {
                return this.hide;
            }

            set
            {
                // Cleared by ClearOverwrite and carried over by KeepUserInput, so it is handled
                // together with the user edits rather than the computed data.
                this.hide = value;
            }
        }

        /// <summary>
        /// オブジェクトの範囲.
        /// </summary>
        public Math.Box BoundingBox
        {
            get
            {
                // Saved and loaded member by member (center, normal, vector, width, height, depth)
                // and copied by Copy, but it takes no part in Equals.
                return this.boundingBox;
            }

            set
            {
                this.boundingBox = value;
            }
        }
        #endregion

        #region クラスメソッド

        /// <summary>
        /// 等価比較.
        /// </summary>
        /// <param name="obj">比較する対象.</param>
        /// <returns>同じなら<c>true</c>.</returns>
        public override bool Equals(object obj)
        {
            // Anything that is not a LiftingHeightResult, including null, is unequal. The pattern
            // also binds target for the field checks that follow.
            if (!(obj is LiftingHeightResult target))
            {
                return false;
            }

            // Fields are checked in a fixed order and the first mismatch returns false. Only id,
            // partsID, the lengths, type, names, kind, points and hide take part.
            if (this.id != target.id)
            {
                return false;
            }

            if (this.partsID != target.partsID)
            {
                GC.KeepAlive(this);
                return false;
            }

            // The computed length and the effective Length must both match within
            // Math.Calc.IsNearValue. Two results with the same computed length therefore differ
            // when their overrides give different effective lengths.
            if (!Math.Calc.IsNearValue(this.length, target.length))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!Math.Calc.IsNearValue(this.Length, target.Length))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.objectType != target.objectType)
            {
                return false;
            }

            if (this.objectName != target.objectName)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Names are compared as exact strings, the base name first and then the effective
            // DisplayName, so a name override matters just like a length override.
            if (this.DisplayName != target.DisplayName)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.objectKind != target.objectKind)
            {
                return false;
            }

            // Points are compared with IsNear instead of exact equality, matching the
            // tolerance-based length checks above.
            if (!this.startPoint.IsNear(target.startPoint))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!this.endPoint.IsNear(target.endPoint))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.hide != target.hide)
            {
                GC.KeepAlive(this);
                return false;
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// IsPipe.
        /// </summary>
        /// <returns>直管なら <c>true</c>.</returns>
        public bool IsPipe()
        {
            // LiftingHeightResultSum picks its summing and display rules from this test on its
            // first entry.
            return this.objectType == ResultTypes.Pipe;
        }

        /// <summary>
        /// IsValve.
        /// </summary>
        /// <returns>弁なら <c>true</c>.</returns>
        public bool IsValve()
        {
            return this.objectType == ResultTypes.Valve;
        }

        /// <summary>
        /// IsJoint.
        /// </summary>
        /// <returns>管継手なら <c>true</c>.</returns>
        public bool IsJoint()
        {
            return this.objectType == ResultTypes.Joint;
        }

        /// <summary>
        /// IsMachine.
        /// </summary>
        /// <returns>機械なら <c>true</c>.</returns>
        public bool IsMachine()
        {
            return this.objectType == ResultTypes.Machine;
        }

        /// <summary>
        /// IsEtc.
        /// </summary>
        /// <returns>その他なら <c>true</c>.</returns>
        public bool IsEtc()
        {
            return this.objectType == ResultTypes.Etc;
        }

        /// <summary>
        /// IsNone.
        /// </summary>
        /// <returns>未確定なら <c>true</c>.</returns>
        public bool IsNone()
        {
            // True for a freshly constructed instance, since objectType starts at
            // ResultTypes.None.
            return this.objectType == ResultTypes.None;
        }

        /// <summary>
        /// IsOverwritedLength.
        /// </summary>
        /// <returns>長さを変更していれば <c>true</c>.</returns>
        public bool IsOverwritedLength()
        {
            // Reports the stored flag, not a fresh comparison. After OverwriteLength it is true
            // only when the rounded request differed from the computed length.
            return this.isOverwritedLength;
        }

        /// <summary>
        /// IsOverwritedName.
        /// </summary>
        /// <returns>オブジェクト名を変更していれば <c>true</c>.</returns>
        public bool IsOverwritedName()
        {
            return this.isOverwritedName;
        }

        /// <summary>
        /// 長さを変更.
        /// </summary>
        /// <param name="newLength">長さ.</param>
        public void OverwriteLength(double newLength)
        {
            // The request is rounded to two decimals before comparing, so the stored override is
            // the rounded value.
            double length = Math.Calc.Round(newLength, 2);
            // A rounded value within IsNearValue of the computed length clears the flag, and
            // Length falls back to the computed value. The override value is stored in both
            // branches. Example: with computed 5.00, a request of 5.00 clears the flag, while 7.50
            // sets it and Length returns 7.50.
            if (Math.Calc.IsNearValue(this.length, length))
            {
                this.isOverwritedLength = false;
                this.overwriteLength = length;
            }
            else
            {
                this.isOverwritedLength = true;
                this.overwriteLength = length;
            }
        }

        /// <summary>
        /// オブジェクト名を変更.
        /// </summary>
        /// <param name="newName">オブジェクト名.</param>
        public void OverwriteName(string newName)
        {
            // An exact string match with the base name clears the flag instead of recording an
            // override. Otherwise newName, including null or empty, becomes the displayed name.
            if (this.objectName == newName)
            {
                this.isOverwritedName = false;
                this.overwriteName = newName;
            }
            else
            {
                this.isOverwritedName = true;
                this.overwriteName = newName;
            }
        }

        /// <summary>
        /// 変更情報をクリア.
        /// </summary>
        public void ClearOverwrite()
        {
            // Resets both overrides to mirror the current base values and unhides the entry, so
            // Length and DisplayName return length and objectName afterwards.
            this.isOverwritedLength = false;
            this.overwriteLength = this.length;
            this.isOverwritedName = false;
            this.overwriteName = this.objectName;
            this.hide = false;
        }

        /// <summary>
        /// 一部のユーザー入力情報を維持.
        /// </summary>
        /// <param name="oldResult">元の値を持つオブジェクト.</param>
        public void KeepUserInput(LiftingHeightResult oldResult)
        {
            // Copies the flags and values as they are, without re-checking them against this
            // instance's length or name. A kept override therefore stays active even if it now
            // equals the computed value. oldResult must not be null, or the first field access
            // throws NullReferenceException.
            this.isOverwritedLength = oldResult.isOverwritedLength;
            this.overwriteLength = oldResult.overwriteLength;
            this.isOverwritedName = oldResult.isOverwritedName;
            this.overwriteName = oldResult.overwriteName;
            this.hide = oldResult.hide;
        }

        /// <summary>
        /// 複製.
        /// </summary>
        /// <returns>複製された別インスタンス.</returns>
        public LiftingHeightResult Clone()
        {
            // Built through Copy, so the clone gets every field, including the bounding box and
            // the overrides.
            var target = new LiftingHeightResult();
            target.Copy(this);
            return target;
        }

        /// <summary>
        /// コピー.
        /// </summary>
        /// <param name="source">コピーする対象.</param>
        public void Copy(LiftingHeightResult source)
        {
            // A null source leaves this instance unchanged.
            if (source != null)
            {
                this.id = source.id;
                this.partsID = source.partsID;
                this.length = source.length;
                this.objectType = source.objectType;
                this.objectName = source.objectName;
                this.objectKind = source.objectKind;
                this.startPoint = source.startPoint;
                this.endPoint = source.endPoint;
                this.boundingBox = source.boundingBox;
                this.isOverwritedLength = source.isOverwritedLength;
                this.overwriteLength = source.overwriteLength;
                this.isOverwritedName = source.isOverwritedName;
                this.overwriteName = source.overwriteName;
                this.hide = source.hide;
            }
        }

        /// <summary>
        /// ファイルから読み込む.
        /// </summary>
        /// <param name="baseKey">パラメータ名.</param>
        /// <param name="setting">設定ファイルプロバイダ.</param>
        /// <param name="version">ファイルバージョン.</param>
        /// <returns>成功なら<c>true</c>.</returns>
        public bool Load(string baseKey, SettingsProvider setting, int version)
        {
            // Each key is baseKey followed by a fixed suffix and must match the keys Save writes.
            // The initial value passed to each GetValue by ref is what remains if the call does
            // not assign it.
            string keyId = baseKey + "ID";
            uint id = default;
            setting.GetValue(keyId, ref id);
            this.id = id;
            // An ID of 0 marks an empty entry. The method stops here and returns false with only
            // id updated, so every other field keeps its previous value.
            if (id == 0)
            {
                return false;
            }

            string calcdPartsID = null;
            string keyCalcdPartsID = baseKey + "PartsID";
            setting.GetValue(keyCalcdPartsID, ref calcdPartsID);
            string fullPartsID = calcdPartsID;
            // A missing or empty parts ID string gives a null partsID. This matches Save, which
            // writes no PartsID key for a null partsID.
            if (!string.IsNullOrEmpty(fullPartsID))
            {
                this.partsID = new PartsID(fullPartsID);
            }
            else
            {
                this.partsID = null;
            }

            double length = default;
            string keyLength = baseKey + "Len";
            setting.GetValue(keyLength, ref length);
            this.length = length;
            // Type and Kind fall back to None when GetEnum cannot supply a value.
            this.objectType = setting.GetEnum<ResultTypes>(baseKey + "Type", ResultTypes.None);
            this.objectKind = setting.GetEnum<ResultKinds>(baseKey + "Kind", ResultKinds.None);

            string objectName = string.Empty;
            string keyName = baseKey + "Name";
            setting.GetValue(keyName, ref objectName);
            this.objectName = objectName;

            // A file of version 1 or earlier stored a single Point per entry, and when that key is
            // present it becomes both start and end. Later versions, and old files without Point,
            // read separate StartPoint and EndPoint keys, so they ignore the Point key that Save
            // still writes.
            if (setting.ContainsKey(baseKey + "Point") && version <= 1)
            {
                Math.Point point = Math.Point.Empty;
                string keyPoint = baseKey + "Point";
                setting.GetValue(keyPoint, ref point);
                var startPoint = point;
                this.startPoint = startPoint;
                this.endPoint = startPoint;
            }
            else
            {
                Math.Point startPoint = Math.Point.Empty;
                string keyStartPoint = baseKey + "StartPoint";
                setting.GetValue(keyStartPoint, ref startPoint);
                var startPointInner = startPoint;
                this.startPoint = startPointInner;

                Math.Point endPoint = Math.Point.Empty;
                string keyEndPoint = baseKey + "EndPoint";
                setting.GetValue(keyEndPoint, ref endPoint);
                var endPointInner = endPoint;
                this.endPoint = endPointInner;
            }

            // The bounding box is filled part by part under the BoundingBox.* keys, the same set
            // Save writes.
            var center = Math.Point.Empty;
            string keyBBCenter = baseKey + "BoundingBox.Center";
            setting.GetValue(keyBBCenter, ref center);
            var centerInner = center;
            this.boundingBox.Center = centerInner;

            Math.Point normal = Math.Point.Empty;
            string keyBBNormal = baseKey + "BoundingBox.Normal";
            setting.GetValue(keyBBNormal, ref normal);
            var normalInner = normal;
            this.boundingBox.Normal = normalInner;

            Math.Point vector = Math.Point.Empty;
            string keyBBVector = baseKey + "BoundingBox.Vector";
            setting.GetValue(keyBBVector, ref vector);
            var vectorInner = vector;
            this.boundingBox.Vector = vectorInner;

            double bbWidth = default;
            string keyBBWidth = baseKey + "BoundingBox.Width";
            setting.GetValue(keyBBWidth, ref bbWidth);
            this.boundingBox.Width = bbWidth;

            double bbHeight = default;
            string keyBBHeight = baseKey + "BoundingBox.Height";
            setting.GetValue(keyBBHeight, ref bbHeight);
            this.boundingBox.Height = bbHeight;

            double bbDepth = default;
            string keyBBDepth = baseKey + "BoundingBox.Depth";
            setting.GetValue(keyBBDepth, ref bbDepth);
            this.boundingBox.Depth = bbDepth;

            // The override flags and values are restored exactly as saved, without comparing them
            // to the length and name just loaded.
            bool isOverwtitedLength = default;
            string keyIsOverwtitedLength = baseKey + "IsOverwritedLength";
            setting.GetValue(keyIsOverwtitedLength, ref isOverwtitedLength);
            this.isOverwritedLength = isOverwtitedLength;

            double overwriteLength = default;
            string keyOverwriteLength = baseKey + "OverwriteLength";
            setting.GetValue(keyOverwriteLength, ref overwriteLength);
            this.overwriteLength = overwriteLength;

            bool isOverwtitedName = default;
            string keyIsOverwtitedName = baseKey + "IsOverwritedName";
            setting.GetValue(keyIsOverwtitedName, ref isOverwtitedName);
            this.isOverwritedName = isOverwtitedName;

            string overwriteName = string.Empty;
            string keyOverwriteName = baseKey + "OverwriteName";
            setting.GetValue(keyOverwriteName, ref overwriteName);
            this.overwriteName = overwriteName;

            bool hide = default;
            string keyHide = baseKey + "Hide";
            setting.GetValue(keyHide, ref hide);
            this.hide = hide;

            // Once past the ID check, the method returns true whichever of the other keys were
            // present.
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// ファイルへ書き込む.
        /// </summary>
        /// <param name="baseKey">パラメータ名.</param>
        /// <param name="setting">設定ファイルプロバイダ.</param>
        /// <returns>成功なら<c>true</c>.</returns>
        public bool Save(string baseKey, SettingsProvider setting)
        {
            // Writes the same keys Load reads, all prefixed with baseKey. The ID goes first, and
            // an ID of 0 is written too, which Load will treat as no entry.
            uint id = this.id;
            var keyId = baseKey + "ID";
            setting.SetValue(keyId, id);

            // No PartsID key is written for a null partsID, and Load turns that absence back into
            // null.
            if (this.partsID != null)
            {
                var calcdPartsID = this.partsID.FullID;
                string keyCalcdPartsID = baseKey + "PartsID";
                setting.SetValue(keyCalcdPartsID, calcdPartsID);
            }

            double length = this.length;
            string keyLen = baseKey + "Len";
            setting.SetValue(keyLen, length);

            // Enums are stored as their integer values, so the numbers in ResultTypes and
            // ResultKinds become part of the file content.
            int type = (int)this.objectType;
            string keyType = baseKey + "Type";
            setting.SetValue(keyType, type);

            int kind = (int)this.objectKind;
            string keyKind = baseKey + "Kind";
            setting.SetValue(keyKind, kind);

            string name = this.objectName;
            string keyName = baseKey + "Name";
            setting.SetValue(keyName, name);

            // Point holds the midpoint of start and end for the version 1 layout. Example: start
            // (0,0,0) and end (2,4,6) give (1,2,3). StartPoint and EndPoint follow with the exact
            // values that later versions read.
            Math.Point point = (this.startPoint + this.endPoint) / 2.0;
            var startPoint = this.startPoint;
            var endPoint = this.endPoint;
            var keyPoint = baseKey + "Point";
            setting.SetValue(keyPoint, point);

            var startPointKey = baseKey + "StartPoint";
            setting.SetValue(startPointKey, startPoint);

            var endPointKey = baseKey + "EndPoint";
            setting.SetValue(endPointKey, endPoint);

            var centerBB = this.boundingBox.Center;
            string keyBBCenter = baseKey + "BoundingBox.Center";
            setting.SetValue(keyBBCenter, centerBB);

            var normalBB = this.boundingBox.Normal;
            string keyBBNormal = baseKey + "BoundingBox.Normal";
            setting.SetValue(keyBBNormal, normalBB);

            var vectorBB = this.boundingBox.Vector;
            string keyBBVector = baseKey + "BoundingBox.Vector";
            setting.SetValue(keyBBVector, vectorBB);

            var widthBB = this.boundingBox.Width;
            string keyBBWidth = baseKey + "BoundingBox.Width";
            setting.SetValue(keyBBWidth, widthBB);

            var heightBB = this.boundingBox.Height;
            string keyBBHeight = baseKey + "BoundingBox.Height";
            setting.SetValue(keyBBHeight, heightBB);

            var depthBB = this.boundingBox.Depth;
            string keyBBDepth = baseKey + "BoundingBox.Depth";
            setting.SetValue(keyBBDepth, depthBB);

            // Both overrides are saved with their flags, even when a flag is off and its value
            // unused, so a reload restores Length and DisplayName exactly.
            var isOverwrited = this.isOverwritedLength;
            string keyIsOverwrited = baseKey + "IsOverwritedLength";
            setting.SetValue(keyIsOverwrited, isOverwrited);

            var overwriteLength = this.overwriteLength;
            string keyOverwriteLength = baseKey + "OverwriteLength";
            setting.SetValue(keyOverwriteLength, overwriteLength);

            var isOverwritedName = this.isOverwritedName;
            string keyIsOverwritedName = baseKey + "IsOverwritedName";
            setting.SetValue(keyIsOverwritedName, isOverwritedName);

            var overwriteName = this.overwriteName;
            string keyOverwriteName = baseKey + "OverwriteName";
            setting.SetValue(keyOverwriteName, overwriteName);

            var hide = this.hide;
            string keyHide = baseKey + "Hide";
            setting.SetValue(keyHide, hide);

            // Returns true unconditionally; the SetValue calls report nothing back here.
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>ToString.</summary>
        /// <returns>文字列.</returns>
        public override string ToString()
        {
            // The text is type, base name and kind with the id in parentheses. Example: type Pipe,
            // name P1, kind L90 and id 12 give "Pipe - P1 - L90(12)". It uses objectName, not
            // DisplayName.
            var s = string.Format("{0} - {1} - {2}({3})", this.objectType.ToString(), this.objectName, this.objectKind, this.id);
            GC.KeepAlive(this);
            return s;
        }
        #endregion
    }
}
