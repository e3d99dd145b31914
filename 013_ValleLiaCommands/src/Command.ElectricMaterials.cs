/*
 * Builds electric parts subsets (one route pipe plus its joints) and purposes from an
 * ElectricMaterials XML library, and reuses any electric subset in the database whose first pipe's
 * AssemblyPath already equals a library route GUID. GetElectricMaterial handles one material ID
 * and returns the subset and purpose IDs through ref parameters. CreateElectricMaterials walks the
 * whole library, or a filtered part of it, then writes the names of the subsets it touched into
 * the parts-subset order kept in DocumentSettings. The language helpers find a subset's
 * counterpart in another language or create it from that language's library, falling back to the
 * application's language. Smaller helpers report subsets with no pipe parts and create groups.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// 電材ライブラリから、パーツグループとパーパスを作成する
        /// </summary>
        protected void GetElectricMaterial( string materialID, ref uint partsSubsetID, ref uint purposeID, bool reName, bool needCreatePurpose )
        {
            // Callers that give no language get the JP library, which is the base
            // ElectricMaterials.xml file.
            GetElectricMaterial( materialID, SpotPartsTreeLanguage.JP, ref partsSubsetID, ref purposeID, reName, needCreatePurpose );
        }

        /// <summary>
        /// Both ref outputs are reset to 0 first, so a materialID that is not in the library gives
        /// 0 and 0. Only the first library entry with that ID is handled, because the loop ends
        /// with a break after it.
        /// </summary>
        protected void GetElectricMaterial( string materialID, SpotPartsTreeLanguage language, ref uint partsSubsetID, ref uint purposeID, bool reName, bool needCreatePurpose )
        {
            partsSubsetID = 0;
            purposeID = 0;

            ElectricMaterials elMaterials;
            // The CN and EN libraries have their own files. Every other language, JP included,
            // falls through to the base file.
            if( language == SpotPartsTreeLanguage.CN )
            {
                string path = Application.Directories.Files + "ElectricMaterials_CN.xml";
                elMaterials = ElectricMaterials.Load( path );
            }
            else if( language == SpotPartsTreeLanguage.EN )
            {
                string path = Application.Directories.Files + "ElectricMaterials_EN.xml";
                elMaterials = ElectricMaterials.Load( path );
            }
            else
            {
                string path = Application.Directories.Files + "ElectricMaterials.xml";
                elMaterials = ElectricMaterials.Load( path );
            }

            // Entries whose ID differs by ordinal string comparison are skipped.
            foreach( ElectricMaterial elMaterial in elMaterials )
            {
                if( elMaterial.ID != materialID )
                {
                    continue;
                }
                
                // exist becomes true only when this call creates the subset. A new subset ID
                // cannot be referenced by an existing purpose, so the purpose reuse search below
                // is skipped in that case.
                bool exist = false;

                // A subset counts as the same material when its first pipe's AssemblyPath equals
                // the route GUID. Null, pipeless and non-electric subsets are ignored, and the
                // first match wins.
                DbEntities partsSubSetEntities = FindEntities( typeof( PartsSubSet ) );
                foreach( PartsSubSet partsSubset in partsSubSetEntities )
                {
                    if( partsSubset == null || partsSubset.Pipes.Count == 0 ) continue;
                    if( partsSubset.IsElectric() == false ) continue;

                    if( partsSubset.Pipes[ 0 ].AssemblyPath == elMaterial.Route.GUID )
                    {
                        partsSubsetID = partsSubset.ID;
                        break;
                    }
                }

                // partsSubsetID is still 0 here only when no existing subset matched, so a new one
                // is built.
                if( partsSubsetID == 0 )
                {
                    string name = elMaterial.Name;
                    if( reName )
                    {
                        // The name is tried as given, then with (2), (3) and so on against every
                        // subset that has pipes, electric or not. Example: if "X" and "X(2)"
                        // exist, the first pass sets "X(3)"? No: the first pass hits "X" and sets
                        // "X(2)" with i=3, the next pass hits "X(2)" and sets "X(3)" with i=4, and
                        // the last pass finds no clash. The loop stops once i reaches 10, keeping
                        // whatever candidate it holds at that point.
                        int i = 2;
                        bool again = true;
                        while( again && i < 10 )
                        {
                            again = false;
                            foreach( PartsSubSet partsSubset in partsSubSetEntities )
                            {
                                if( partsSubset == null || partsSubset.Pipes.Count == 0 ) continue;

                                if( partsSubset.Name == name )
                                {
                                    name = elMaterial.Name + "(" + i + ")";
                                    i++;
                                    again = true;
                                    break;
                                }
                            }
                        }
                    }

                    //PartsSubSet 作成
                    PartsSubSet partsSubSet = CreateEntity( typeof( PartsSubSet ) ) as PartsSubSet;
                    //名称
                    partsSubSet.Name = name;

                    //配管
                    PartsSubSetPipe parts = new PartsSubSetPipe( partsSubSet );
                    //名称
                    parts.Name = elMaterial.Route.Name;
                    //パス
                    parts.AssemblyPath = elMaterial.Route.GUID;
                    //継手接続方法
                    parts.SetDefaultJoiningMethod();
                    //登録
                    partsSubSet.Pipes.Add( parts );

                    //継手デフォルト登録
                    partsSubSet.SetPipesDefaultJoint();

                    //継手
                    foreach( ElectricParts elJoint in elMaterial.Joints )
                    {
                        // A joint whose GUID has no parts folder in the database is left out and
                        // no error is raised.
                        PartsFolder jointGroup = database.GetPartsFolder( elJoint.GUID );
                        if( jointGroup == null ) continue;
                        PartsSubSetJoint joint = new PartsSubSetJoint( partsSubSet );
                        //継手名称
                        joint.Name = elJoint.Name;
                        //継手グループ
                        joint.Path = jointGroup.JointGroupName;
                        //使用する種類(1:日本語、2:英語、3:中国語)
                        joint.Language = PartsSheet.GetLanguage( jointGroup.SheetID );
                        //ノードデフォルト
                        joint.SetNodesDefault( false );
                        //継手を配管に追加
                        partsSubSet.Joints.Add( joint );

                    }

                    // The new subset's ID goes back through the ref parameter before the purpose
                    // step uses it.
                    partsSubsetID = partsSubSet.ID;
                    exist = true;
                }

                //パーパス
                DbEntities purposeEntities = null;

                // When an existing subset was matched, an electric purpose that already points at
                // it is reused instead of creating another.
                if( exist == false )
                {
                    //流用できるパーパスがあればそこから取る
                    purposeEntities = FindEntities( typeof( Purpose ) );
                    foreach( Purpose purpose in purposeEntities )
                    {
                        // Purposes without a subset and non-electric purposes are skipped. The
                        // first purpose whose SubSetID matches wins.
                        if( purpose == null || purpose.SubSetID == 0 ) continue;
                        if( purpose.IsElectric() == false ) continue;

                        if( purpose.SubSetID == partsSubsetID )
                        {
                            purposeID = purpose.ID;
                            break;
                        }
                    }
                }

                // A purpose is created only when none was reused and either the library entry or
                // the caller asks for one. Otherwise purposeID stays 0.
                if( purposeID == 0 )
                {
                    if( elMaterial.CreatePurpose || needCreatePurpose )
                    {
                        string name = elMaterial.Name;
                        if( reName )
                        {
                            // The purpose list is loaded here only when the reuse search above did
                            // not run, which happens when the subset was just created.
                            if( purposeEntities == null )
                            {
                                purposeEntities = FindEntities( typeof( Purpose ) );
                            }

                            int i = 2;
                            bool again = true;
                            while( again && i < 10 )
                            {
                                again = false;

                                foreach( Purpose p in purposeEntities )
                                {
                                    // Name clashes are checked against all purposes, electric or
                                    // not, using the same counter scheme as the subset name.
                                    if( p == null ) continue;

                                    if( p.Name == name )
                                    {
                                        name = elMaterial.Name + "(" + i + ")";
                                        i++;
                                        again = true;
                                        break;
                                    }
                                }
                            }
                        }

                        //パーパス作成
                        Purpose purpose = (Purpose)CreateEntity( typeof( Purpose ) );
                        //パーパス名称
                        purpose.Name = name;
                        //カテゴリ
                        purpose.Category = "電気";
                        //タイプ
                        purpose.PurposeType = "電気";
                        //パーツサブセットID(R12で追加)
                        purpose.SubSetID = partsSubsetID;
                        //線色
                        purpose.PenColor = Application.PurposeList[ "電気", "電気" ].PenColor;
                        //線種
                        purpose.PenWidth = (short)9;

                        // The new purpose gets the electric category and type, the new or matched
                        // subset ID, and the pen colour of the application's 電気/電気 purpose.
                        purposeID = purpose.ID;
                    }
                }

                // Ends the search after the first entry with the requested ID.
                break;
            }
        }

        /// <summary>
        /// 電材ライブラリから、部材、継手、建物間、施設間など配置可能なパーツを作成する。
        /// </summary>
        /// <param name="createPurpose">パーパス作成</param>
        protected void CreateElectricMaterials( bool createPurpose, bool findGroupSubset, List<string> addMaterialIDList )
        {
            // This method always reads the base library, whatever the language setting.
            ElectricMaterials elMaterials = ElectricMaterials.Load( Application.Directories.Files + "ElectricMaterials.xml" );

            // Both entity lists are fetched once here and reused for every material in the loop
            // below.
            DbEntities partsSubSetEntities = database.FindEntities( typeof( PartsSubSet ) );
            // GC.KeepAlive keeps this command object reachable until after each database query.
            GC.KeepAlive(this);
            DbEntities purposeEntities = database.FindEntities( typeof( Purpose ) );
            GC.KeepAlive( this );
            // Nothing is created when any electric subset already uses a CN or EN pipe language
            // whose language pack is enabled.
            if( SkipCreateElectricMaterials( partsSubSetEntities ) )
            {
                return;
            }

            // edit becomes true only when a subset is created, and only then is the stored order
            // rewritten.
            bool edit = false;
            // Collects the names of matched subsets as well as created ones, so both are moved in
            // the order at the end. Capacity is preset to the library size.
            List<string> addedSubSetNameList = new List<string>( elMaterials.Count );
            foreach( ElectricMaterial elMaterial in elMaterials )
            {
                // A null ID list means every library entry is processed. Otherwise only the listed
                // IDs are.
                if( addMaterialIDList != null && !addMaterialIDList.Contains( elMaterial.ID ) )
                {
                    continue;
                }

                uint partsSubSetID = 0;

                uint purposeID = 0;
                bool exist = false;

                // Holds the subset IDs whose purposes may be reused for this material.
                List<uint> partsSubSetIDList = new List<uint>();
                foreach( PartsSubSet partsSubset in partsSubSetEntities )
                {
                    if( partsSubset == null || partsSubset.Pipes.Count == 0 ) continue;
                    if( partsSubset.IsElectric() == false ) continue;

                    if( partsSubset.Pipes[ 0 ].AssemblyPath == elMaterial.Route.GUID )
                    {
                        partsSubSetID = partsSubset.ID;

                        addedSubSetNameList.Add( partsSubset.Name );

                        partsSubSetIDList.Add( partsSubSetID );

                        // Without grouping, only the first matching subset is a candidate.
                        if( !findGroupSubset ) break;

                        // With grouping, a matched busduct subset adds every busduct subset as a
                        // candidate. Racks and electric pipes below do the same with their own
                        // kind.
                        if( partsSubset.IsElBusduct() )
                        {
                            foreach( PartsSubSet p in partsSubSetEntities )
                            {
                                if( p == null || p.Pipes.Count == 0 ) continue;
                                if( !p.IsElBusduct() ) continue;
                                if( partsSubSetIDList.Contains( p.ID ) ) continue;
                                partsSubSetIDList.Add( p.ID );
                            }

                            break;
                        }

                        if( partsSubset.IsElRack() )
                        {
                            foreach( PartsSubSet p in partsSubSetEntities )
                            {
                                if( p == null || p.Pipes.Count == 0 ) continue;

                                if( p.IsElRack() && !partsSubSetIDList.Contains( p.ID ) )
                                {
                                    partsSubSetIDList.Add( p.ID );
                                }
                            }
                            break;
                        }

                        // A matched subset that is not a busduct, a rack or an electric pipe is
                        // the only candidate.
                        if( !partsSubset.IsElPipe() ) break;

                        foreach( PartsSubSet p in partsSubSetEntities )
                        {
                            if( p == null || p.Pipes.Count == 0 ) continue;

                            if( p.IsElPipe() && !partsSubSetIDList.Contains( p.ID ) )
                            {
                                partsSubSetIDList.Add( p.ID );
                            }
                        }

                        break;
                    }
                }

                // No subset with this route exists, so one is created under the library name, with
                // no renaming.
                if( partsSubSetID == 0 )
                {
                    //PartsSubSet 作成
                    PartsSubSet partsSubSet = CreateEntity( typeof( PartsSubSet ) ) as PartsSubSet;
                    //名称
                    partsSubSet.Name = elMaterial.Name;

                    //配管
                    PartsSubSetPipe parts = new PartsSubSetPipe( partsSubSet );
                    //名称
                    parts.Name = elMaterial.Route.Name;
                    //パス
                    parts.AssemblyPath = elMaterial.Route.GUID;
                    //継手接続方法
                    parts.SetDefaultJoiningMethod();
                    //継手
                    partsSubSet.Pipes.Add( parts );

                    //継手デフォルト登録
                    partsSubSet.SetPipesDefaultJoint();

                    foreach( ElectricParts elJoint in elMaterial.Joints )
                    {
                        PartsFolder jointGroup = database.GetPartsFolder( elJoint.GUID );
                        if( jointGroup == null ) continue;
                        PartsSubSetJoint joint = new PartsSubSetJoint( partsSubSet );
                        //継手名称
                        joint.Name = elJoint.Name;
                        //継手グループ
                        joint.Path = jointGroup.JointGroupName;
                        //使用する種類(1:日本語、2:英語、3:中国語)
                        joint.Language = PartsSheet.GetLanguage( jointGroup.SheetID );
                        //ノードデフォルト
                        joint.SetNodesDefault( false );
                        //登録
                        partsSubSet.Joints.Add( joint );
                    }

                    partsSubSetID = partsSubSet.ID;
                    exist = true;
                    edit = true;
                    addedSubSetNameList.Add( partsSubSet.Name );
                }

                // Purpose handling runs only when both the caller and the library entry allow it.
                // A subset may already have been created for this entry when this check skips
                // ahead.
                if( !createPurpose ) continue;
                if( !elMaterial.CreatePurpose ) continue;

                // The reuse search runs only for matched subsets, because a subset created in this
                // pass has no purposes yet.
                if( !exist )
                {
                    //流用できるパーパスがあればそこから取る
                    foreach( Purpose purpose in purposeEntities )
                    {
                        if( purpose == null || purpose.SubSetID == 0 ) continue;
                        if( purpose.IsElectric() == false ) continue;

                        // With grouping, the candidate list can hold other subsets of the same
                        // kind, so a purpose must also carry the material's exact name. For
                        // example, a rack purpose named after a different rack material is passed
                        // over.
                        if( findGroupSubset && purpose.Name != elMaterial.Name ) continue;

                        if( partsSubSetIDList.Contains( purpose.SubSetID ) )
                        {
                            purposeID = purpose.ID;
                            break;
                        }
                    }
                }

                // Unlike GetElectricMaterial, the numbered renaming is always applied here.
                if( purposeID == 0 )
                {
                    string name = elMaterial.Name;
                    {

                        int i = 2;
                        bool again = true;
                        while( again && i < 10 )
                        {
                            again = false;

                            foreach( Purpose p in purposeEntities )
                            {
                                if( p == null ) continue;

                                if( p.Name == name )
                                {
                                    name = elMaterial.Name + "(" + i + ")";
                                    i++;
                                    again = true;
                                    break;
                                }
                            }
                        }
                    }

                    //パーパス作成
                    Purpose purpose = (Purpose)CreateEntity( typeof( Purpose ) );
                    //パーパス名称
                    purpose.Name = name;
                    //カテゴリ
                    purpose.Category = "電気";
                    //タイプ
                    purpose.PurposeType = "電気";
                    //パーツサブセットID(R12で追加)
                    purpose.SubSetID = partsSubSetID;
                    //線色
                    purpose.PenColor = Application.PurposeList[ "電気", "電気" ].PenColor;
                    //線種
                    purpose.PenWidth = (short)9;
                }
            }

            // The order is changed only when at least one subset was created.
            if( edit )
            {
                // The order is loaded from the document settings, the collected names are removed
                // and then added again, and the result is saved into the DocumentSettings entity.
                // That entity is created if the database has none.
                PartsSubSetOrder order = new PartsSubSetOrder();
                order.Load( database.DocumentSettings );
                order.RemoveName( addedSubSetNameList );
                order.Add( addedSubSetNameList );
                DocumentSettings doc = (DocumentSettings)database.FindEntity( typeof( DocumentSettings ) );
                if( doc == null )
                {
                    doc = (DocumentSettings)database.CreateEntity( typeof( DocumentSettings ) );
                }
                // The settings object is read, written by order.Save, and then assigned back to
                // doc.Settings.
                SettingsProvider s = doc.Settings;
                order.Save( s );
                doc.Settings = s;
            }
        }

        /// <summary>
        /// Processes every library entry and takes only the first matching subset as a purpose
        /// candidate.
        /// </summary>
        protected void CreateElectricMaterials( bool createPurpose )
        {
            CreateElectricMaterials( createPurpose, findGroupSubset: false, addMaterialIDList: null );
        }

        /// <summary>
        /// Creates purposes, groups candidates by busduct, rack or pipe kind, and processes every
        /// entry.
        /// </summary>
        protected void CreateElectricMaterials()
        {
            CreateElectricMaterials( true, findGroupSubset: true, addMaterialIDList: null );
        }

        /// <summary>
        /// 材料リストに配管部材のある既存のパーツ群があるかをチェックする
        /// </summary>
        private bool SkipCreateElectricMaterials( DbEntities subsets )
        {
            // These flags only say whether the CN and EN language packs are enabled.
            bool errorChinese = Application.SpotPartsTreeLanguagePack.IsEnableLanguagePack( SpotPartsTreeLanguage.CN );
            bool errorEnglish = Application.SpotPartsTreeLanguagePack.IsEnableLanguagePack( SpotPartsTreeLanguage.EN );
            foreach( PartsSubSet subset in subsets )
            {
                if( subset == null || !subset.IsElectric() )
                {
                    continue;
                }

                // Returns true at the first electric subset whose pipe language matches an enabled
                // pack. A CN match is checked before an EN match.
                if( errorChinese && subset.IsEqualPipeLanguage( SpotPartsTreeLanguage.CN ) )
                {
                    return true;
                }
                else if( errorEnglish && subset.IsEqualPipeLanguage( SpotPartsTreeLanguage.EN ) )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true, after adding the message to the error stock, only when the subset is
        /// missing or has no pipe parts.
        /// </summary>
        protected bool EmptyPartsSubSetStockErrorMsgOut( uint partsSubSetID )
        {
            string msg = GetEmptyPartsSubSetErrorMsg( partsSubSetID );
            if( string.IsNullOrEmpty( msg ) )
            {
                return false;
            }

            Application.Message.Stock.Error( msg );
            return true;
        }

        /// <summary>
        /// Returns null when the subset exists and has pipe parts. A missing subset gets the same
        /// message as an empty one.
        /// </summary>
        protected string GetEmptyPartsSubSetErrorMsg( uint partsSubSetID )
        {

            PartsSubSet partsSubSet = database.FindEntity( partsSubSetID ) as PartsSubSet;
            if( partsSubSet != null && !partsSubSet.IsEmptyPipeParts() )
            {
                return null;
            }
            return "部材がないため、ルートを作図できません";
        }

        /// <summary>
        /// language is written only on success. On either failure path the caller's value stays as
        /// it was and false is returned.
        /// </summary>
        protected bool GetSubSetLanguageType( uint partsSubSetID, ref SpotPartsTreeLanguage language )
        {
            PartsSubSet subSet = database.FindEntity( partsSubSetID ) as PartsSubSet;
            if( subSet == null )
            {
                return false;
            }

            if( subSet.IsEmptyPipeParts() )
            {
                return false;
            }
            // The language comes from the PartsID built from the subset's pipe folder full ID.
            PartsID id = new PartsID( subSet.GetPipeFolderFullID() );
            language = id.GetPartsLanguage();
            return true;
        }

        /// <summary>
        /// 指定言語のパーツグループを検索し、無ければ作成する。作成に失敗したら既定言語のパーツグループを作成する
        /// </summary>
        protected uint GetElectricitySubSetByLanguage( SpotPartsTreeLanguage language, uint partsSubSetID )
        {
            // There are three steps: find an existing subset, create one in the requested
            // language, then create one in the application's language if that differs. The result
            // is 0 when all of them fail.
            uint subSetID = this.FindElectricitySubSetByLanguage( language, partsSubSetID );
            if( subSetID == 0 )
            {
                subSetID = this.CreateElectricitySubSetByLanguage( language, partsSubSetID );
                if( subSetID == 0 && language != Application.SpotPartsTreeLanguage )
                {
                    subSetID = this.CreateElectricitySubSetByLanguage( Application.SpotPartsTreeLanguage, partsSubSetID );
                }
            }
            return subSetID;
        }

        /// <summary>
        /// あるパーツグループと同じものの他言語版を検索してIDを返す。
        /// </summary>
        private uint FindElectricitySubSetByLanguage( SpotPartsTreeLanguage language, uint partsSubSetID )
        {
            // Returns 0 for an unknown subset ID.
            PartsSubSet partsSubSet = database.FindEntity( partsSubSetID ) as PartsSubSet;
            if( partsSubSet == null )
            {
                return 0;
            }

            PartsID folderID = new PartsID( partsSubSet.GetPipeFolderFullID() );
            // When the subset is already in the requested language, it is its own answer, but only
            // if it has pipe parts.
            if( folderID.GetPartsLanguage() == language )
            {
                if( !partsSubSet.IsEmptyPipeParts() )
                {
                    return partsSubSetID;
                }
                return 0;
            }

            // The folder ID is translated to the target language and then looked up among all
            // subsets, with no order given. The result is accepted only if it has pipe parts.
            PartsID serchID = folderID.GetPartsIDByLanguage( language );

            uint out_id = Container.GetSubsetToRoutePartsID( database.FindEntities( typeof( PartsSubSet ) ), order: null, routePartsID: serchID );

            PartsSubSet new_partsSubSet = database.FindEntity( out_id ) as PartsSubSet;
            if( new_partsSubSet != null && !new_partsSubSet.IsEmptyPipeParts() )
            {
                return out_id;
            }
            return 0;
        }

        private uint CreateElectricitySubSetByLanguage( SpotPartsTreeLanguage language, uint partsSubSetID )
        {
            PartsSubSet partsSubSet = database.FindEntity( partsSubSetID ) as PartsSubSet;
            if( partsSubSet == null )
            {
                return 0;
            }
            // A subset whose pipe folder ID is empty cannot be translated, so 0 is returned.
            PartsID folderID = new PartsID( partsSubSet.GetPipeFolderFullID() );
            if( folderID.IsEmpty() )
            {
                return 0;
            }

            uint subSetID = 0;

            // The translated folder full ID is compared against the route GUIDs in the target
            // language's library.
            PartsID searchPartsID = folderID.GetPartsIDByLanguage( language );

            //電気部材ライブラリの確認
            ElectricMaterials elMaterials;
            if( language == SpotPartsTreeLanguage.CN )
            {
                string path = Application.Directories.Files + "ElectricMaterials_CN.xml";
                elMaterials = ElectricMaterials.Load( path );
            }
            else if( language == SpotPartsTreeLanguage.EN )
            {
                string path = Application.Directories.Files + "ElectricMaterials_EN.xml";
                elMaterials = ElectricMaterials.Load( path );
            }
            else
            {
                string path = Application.Directories.Files + "ElectricMaterials.xml";
                elMaterials = ElectricMaterials.Load( path );
            }

            // The first entry whose route matches is used to build one subset under its library
            // name. No renaming or purpose creation happens here.
            foreach( ElectricMaterial elMaterial in elMaterials )
            {
                if( elMaterial.Route.GUID != searchPartsID.FolderFullID )
                {
                    continue;
                }

                //PartsSubSet 作成
                PartsSubSet newSubSet = CreateEntity( typeof( PartsSubSet ) ) as PartsSubSet;
                //名称
                newSubSet.Name = elMaterial.Name;

                //配管
                PartsSubSetPipe parts = new PartsSubSetPipe( newSubSet );
                //名称
                parts.Name = elMaterial.Route.Name;
                //パス
                parts.AssemblyPath = elMaterial.Route.GUID;
                //継手接続方法
                parts.SetDefaultJoiningMethod();
                //継手
                newSubSet.Pipes.Add( parts );

                //継手デフォルト登録
                newSubSet.SetPipesDefaultJoint();

                foreach( ElectricParts elJoint in elMaterial.Joints )
                {
                    PartsFolder jointGroup = database.GetPartsFolder( elJoint.GUID );
                    if( jointGroup != null )
                    {
                        PartsSubSetJoint joint = new PartsSubSetJoint( newSubSet );
                        //継手名称
                        joint.Name = elJoint.Name;
                        //継手グループ
                        joint.Path = jointGroup.JointGroupName;
                        //使用する種類(1:日本語、2:英語、3:中国語)
                        joint.Language = PartsSheet.GetLanguage( jointGroup.SheetID );
                        //ノードデフォルト
                        joint.SetNodesDefault( false );
                        //継手を配管に追加
                        newSubSet.Joints.Add( joint );
                    }
                }

                uint new_subSetID = newSubSet.ID;
                GC.KeepAlive( this );
                subSetID = new_subSetID;
                break;
            }

            // subSetID stays 0 when no library route matches the translated ID.
            GC.KeepAlive( this );
            return subSetID;
        }

        /// <summary>
        /// パーツグループ検索するだけ
        /// </summary>
        protected uint FindPartsSubSetByLanguage( SpotPartsTreeLanguage language, uint partsSubSetID )
        {
            // Only subsets in the requested language are searched, using the stored order. Unlike
            // GetElectricitySubSetByLanguage, this creates nothing.
            DbEntities entities = Container.FindPartsSubSetEntities( language, database.FindEntities( typeof( PartsSubSet ) ) );
            PartsSubSetOrder order = new PartsSubSetOrder();
            order.Load( database.DocumentSettings );
            DbEntity subSet = database.FindEntity( partsSubSetID );

            return Container.FindPartsSubSetByLanguage( language, subSet, entities, order );
        }

        protected uint GetNewGroupID()
        {
            // Each call creates a new Group entity and returns its ID.
            return ( (Group)database.CreateEntity( typeof( Group ) ) ).ID;
        }
    }
}
