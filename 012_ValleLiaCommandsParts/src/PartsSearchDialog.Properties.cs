/*
 * Supplies the lazily built data sources and selection state that the parts search dialog reads
 * from, and turns the current selection into property data. Image stores, parts-sheet loaders, the
 * maker sharing database and the stored previous-value settings are each created on first access
 * from application paths, then cached in a field. SetEntities rebuilds three parallel per-entity
 * lists and a queue of missing images, pausing and restarting any image-creation task around the
 * rebuild. GetPropertyData and GetParametricParameters take the selected parts ID and the parts
 * item found with the last search's flags. They overlay values stored under "FullID|"-prefixed
 * keys on the item's own defaults.
 */
namespace ValleLia.Commands.Parts
{
   using System;
   using System.Collections.Concurrent;
   using System.Collections.Generic;
   using System.Data;
   using System.Drawing;
   using System.IO;
   using System.Windows.Forms;

   using ValleLia.Commands;
   using ValleLia.Databases;
   using ValleLia.Entities;
   using ValleLia.Entities.Facility;
   using ValleLia.Forms;
   using ValleLia.Forms.Controls;
   using ValleLia.Math;
   using ValleLia.Tools;

   using Application = ValleLia.Application;

   public partial class PartsSearchDialog
   {
      /// <summary>
      /// Created once, on first read, from the maker sharing sheet path. A later change to that
      /// path in SharingSettings is not picked up while this instance lives. GC.KeepAlive here only
      /// keeps the dialog reachable up to that call and does not affect the result.
      /// </summary>
      private PartsSearchDatabase PartsSearchDatabaseMakerSharing
      {
         get
         {
            if (this.partsSearchDatabaseMakerSharing == null)
            {
               this.partsSearchDatabaseMakerSharing = new PartsSearchDatabase(Application.SharingSettings.FullPathMakerPartsSearchSheet, false);
            }
            GC.KeepAlive(this);
            return this.partsSearchDatabaseMakerSharing;
         }
      }

      /// <summary>
      /// Chooses the cached system image store for a language and returns null for any value other
      /// than JP, CN or EN, so callers must handle a null store.
      /// </summary>
      private ImageStore get_ImageStoreSystem(SpotPartsTreeLanguage language)
      {
         switch (language)
         {
            case SpotPartsTreeLanguage.JP:
               return this.ImageStoreSystemJP;

            case SpotPartsTreeLanguage.CN:
               return this.ImageStoreSystemCN;

            case SpotPartsTreeLanguage.EN:
               return this.ImageStoreSystemEN;

            default:
               return null;
         }
      }

      /// <summary>
      /// Built once per dialog. The program's own Search image folder comes first, followed by an
      /// "Images\Search\" folder under each JP language-pack path, in GetPathList order. Only the
      /// JP store includes the program folder.
      /// </summary>
      private ImageStore ImageStoreSystemJP
      {
         get
         {
            if (this.imageStoreSystemJP == null)
            {
               // Each language-pack path is joined by plain concatenation, so it must already end
               // with a separator. For example, a path "D:\Pack\" gives "D:\Pack\Images\Search\".
               List<string> folder = new List<string>();

               folder.Add(string.Concat(Application.Directories.Parts.ProgramImages, @"Search\"));
               foreach (string oldFolder in Application.SpotPartsTreeLanguagePack.GetPathList(SpotPartsTreeLanguage.JP))
               {
                  folder.Add(string.Concat(oldFolder, @"Images\Search\"));
               }

               this.imageStoreSystemJP = new ImageStore(folder, false);
            }
            return this.imageStoreSystemJP;
         }
      }

      /// <summary>
      /// Unlike the JP store, this list holds only CN language-pack folders. If GetPathList returns
      /// nothing, the store is built with an empty folder list.
      /// </summary>
      private ImageStore ImageStoreSystemCN
      {
         get
         {
            if (this.imageStoreSystemCN == null)
            {
               List<string> folder = new List<string>();

               foreach (string oldFolder in Application.SpotPartsTreeLanguagePack.GetPathList(SpotPartsTreeLanguage.CN))
               {
                  folder.Add(string.Concat(oldFolder, @"Images\Search\"));
               }

               this.imageStoreSystemCN = new ImageStore(folder, false);
            }
            return this.imageStoreSystemCN;
         }
      }

      /// <summary>
      /// Same construction as the CN store, using the EN language-pack paths. All three system
      /// stores pass false as the second ImageStore argument, while the user and maker stores below
      /// pass true.
      /// </summary>
      private ImageStore ImageStoreSystemEN
      {
         get
         {
            if (this.imageStoreSystemEN == null)
            {
               List<string> folder = new List<string>();

               foreach (string oldFolder in Application.SpotPartsTreeLanguagePack.GetPathList(SpotPartsTreeLanguage.EN))
               {
                  folder.Add(string.Concat(oldFolder, @"Images\Search\"));
               }

               this.imageStoreSystemEN = new ImageStore(folder, false);
            }
            return this.imageStoreSystemEN;
         }
      }

      /// <summary>
      /// The local user, local maker, user sharing and maker sharing image stores each wrap a
      /// single folder from the application paths. They are cached after the first read, so a path
      /// change made after that is not seen.
      /// </summary>
      private ImageStore ImageStoreUserLocal
      {
         get
         {
            if (this.imageStoreUserLocal == null)
            {
               this.imageStoreUserLocal = new ImageStore(Application.Directories.Parts.CommonUserSearchImages, true);
            }
            GC.KeepAlive(this);
            return this.imageStoreUserLocal;
         }
      }

      private ImageStore ImageStoreMakerLocal
      {
         get
         {
            if (this.imageStoreMakerLocal == null)
            {
               this.imageStoreMakerLocal = new ImageStore(Application.Directories.Parts.CommonMakerSearchImages, true);
            }
            GC.KeepAlive(this);
            return this.imageStoreMakerLocal;
         }
      }

      /// <summary>
      /// Uses the sharing settings path read at first access. Toggling UseSharing does not rebuild
      /// or clear this store.
      /// </summary>
      private ImageStore ImageStoreUserSharing
      {
         get
         {
            if (this.imageStoreUserSharing == null)
            {
               this.imageStoreUserSharing = new ImageStore(Application.SharingSettings.FullPathPartsSearchImage, true);
            }
            GC.KeepAlive(this);
            return this.imageStoreUserSharing;
         }
      }

      private ImageStore ImageStoreMakerSharing
      {
         get
         {
            if (this.imageStoreMakerSharing == null)
            {
               this.imageStoreMakerSharing = new ImageStore(Application.SharingSettings.FullPathMakerPartsSearchImage, true);
            }
            GC.KeepAlive(this);
            return this.imageStoreMakerSharing;
         }
      }

      /// <summary>
      /// The system loader only sets FileType. It gets no SheetFilePath, unlike the four user and
      /// maker loaders below, which each pair a file type with a local or sharing sheet path.
      /// </summary>
      private PartsSheets LoadPartsSheetsSystem
      {
         get
         {
            if (this.loadPartsSheetsSystem == null)
            {
               this.loadPartsSheetsSystem = new PartsSheets();
               this.loadPartsSheetsSystem.FileType = PartsSheetFileTypes.PartsSheetSystemData;
            }
            GC.KeepAlive(this);
            return this.loadPartsSheetsSystem;
         }
      }

      /// <summary>
      /// Pairs the common user parts data type with the local common user parts path. The instance
      /// is reused on every later read.
      /// </summary>
      private PartsSheets LoadPartsSheetsUserLocal
      {
         get
         {
            if (this.loadPartsSheetsUserLocal == null)
            {
               this.loadPartsSheetsUserLocal = new PartsSheets();
               this.loadPartsSheetsUserLocal.FileType = PartsSheetFileTypes.CommonUserPartsData;
               this.loadPartsSheetsUserLocal.SheetFilePath = Application.Directories.Parts.CommonUserParts;
            }
            GC.KeepAlive(this);
            return this.loadPartsSheetsUserLocal;
         }
      }

      private PartsSheets LoadPartsSheetsMakerLocal
      {
         get
         {
            if (this.loadPartsSheetsMakerLocal == null)
            {
               this.loadPartsSheetsMakerLocal = new PartsSheets();
               this.loadPartsSheetsMakerLocal.FileType = PartsSheetFileTypes.CommonMakerPartsData;
               this.loadPartsSheetsMakerLocal.SheetFilePath = Application.Directories.Parts.CommonMakerParts;
            }
            GC.KeepAlive(this);
            return this.loadPartsSheetsMakerLocal;
         }
      }

      /// <summary>
      /// The sharing loaders take their sheet paths from SharingSettings at first access. A later
      /// settings change therefore needs a new dialog instance to take effect.
      /// </summary>
      private PartsSheets LoadPartsSheetsUserSharing
      {
         get
         {
            if (this.loadPartsSheetsUserSharing == null)
            {
               this.loadPartsSheetsUserSharing = new PartsSheets();
               this.loadPartsSheetsUserSharing.FileType = PartsSheetFileTypes.SharingUserPartsData;
               this.loadPartsSheetsUserSharing.SheetFilePath = Application.SharingSettings.FullPathPartsSheet;
            }
            GC.KeepAlive(this);
            return this.loadPartsSheetsUserSharing;
         }
      }

      private PartsSheets LoadPartsSheetsMakerSharing
      {
         get
         {
            if (this.loadPartsSheetsMakerSharing == null)
            {
               this.loadPartsSheetsMakerSharing = new PartsSheets();
               this.loadPartsSheetsMakerSharing.FileType = PartsSheetFileTypes.SharingMakerPartsData;
               this.loadPartsSheetsMakerSharing.SheetFilePath = Application.SharingSettings.FullPathMakerPartsSheet;
            }
            GC.KeepAlive(this);
            return this.loadPartsSheetsMakerSharing;
         }
      }

      /// <summary>
      /// Maps a parts language to its machine previous-value store. Any value other than JP, CN or
      /// EN yields null, and GetPropertyData and GetParametricParameters dereference the result
      /// without a null check.
      /// </summary>
      public SettingsProvider get_PreviousValuesMachine(SpotPartsTreeLanguage language)
      {
         switch (language)
         {
            case SpotPartsTreeLanguage.JP:
               return this.PreviousValuesMachineJP;

            case SpotPartsTreeLanguage.CN:
               return this.PreviousValuesMachineCN;

            case SpotPartsTreeLanguage.EN:
               return this.PreviousValuesMachineEN;

            default:
               return null;
         }
      }

      /// <summary>
      /// Loaded on first read from "PreviousValue[Machine].dat" in the local previous-values
      /// folder. The JP file has no prefix, while CN and EN use "CN-" and "EN-" prefixes.
      /// </summary>
      public SettingsProvider PreviousValuesMachineJP
      {
         get
         {
            if (this.previousValuesMachineJP == null)
            {
               // The field is assigned before reading, so if Read throws, the exception propagates
               // but the next get returns this provider as it stands instead of retrying the file.
               this.previousValuesMachineJP = new SettingsProvider();
               Stream stream = null;
               try
               {
                  string pathN = string.Concat(Application.Directories.Parts.LocalPrevious, "PreviousValue[Machine].dat");
                  // A missing file leaves an empty provider, so every lookup falls back to the
                  // default that the caller passes.
                  if (File.Exists(pathN))
                  {
                     stream = new FileStream(pathN, FileMode.Open, FileAccess.Read);
                     this.previousValuesMachineJP.Read(stream);
                  }
               }
               finally
               {
                  // The finally block disposes the stream whether or not Read succeeds. No stream
                  // is opened when the file is absent.
                  if (stream != null)
                  {
                     stream.Dispose();
                  }
               }
            }
            GC.KeepAlive(this);
            return this.previousValuesMachineJP;
         }
         // Assigning null makes the next get create a fresh provider and read the file again.
         // Assigning a provider replaces the cached one without touching the file.
         set
         {
            this.previousValuesMachineJP = value;
         }
      }

      /// <summary>
      /// Same lazy load as the JP store, from "CN-PreviousValue[Machine].dat". It shares the local
      /// previous-values folder with the other stores.
      /// </summary>
      public SettingsProvider PreviousValuesMachineCN
      {
         get
         {
            if (this.previousValuesMachineCN == null)
            {
               this.previousValuesMachineCN = new SettingsProvider();
               Stream stream = null;
               try
               {
                  string pathN = string.Concat(Application.Directories.Parts.LocalPrevious, "CN-PreviousValue[Machine].dat");
                  if (File.Exists(pathN))
                  {
                     stream = new FileStream(pathN, FileMode.Open, FileAccess.Read);
                     this.previousValuesMachineCN.Read(stream);
                  }
               }
               finally
               {
                  if (stream != null)
                  {
                     stream.Dispose();
                  }
               }
            }
            GC.KeepAlive(this);
            return this.previousValuesMachineCN;
         }
         set
         {
            this.previousValuesMachineCN = value;
         }
      }

      /// <summary>
      /// Same lazy load as the JP store, from "EN-PreviousValue[Machine].dat".
      /// </summary>
      public SettingsProvider PreviousValuesMachineEN
      {
         get
         {
            if (this.previousValuesMachineEN == null)
            {
               this.previousValuesMachineEN = new SettingsProvider();
               Stream stream = null;
               try
               {
                  string pathN = string.Concat(Application.Directories.Parts.LocalPrevious, "EN-PreviousValue[Machine].dat");
                  if (File.Exists(pathN))
                  {
                     stream = new FileStream(pathN, FileMode.Open, FileAccess.Read);
                     this.previousValuesMachineEN.Read(stream);
                  }
               }
               finally
               {
                  if (stream != null)
                  {
                     stream.Dispose();
                  }
               }
            }
            GC.KeepAlive(this);
            return this.previousValuesMachineEN;
         }
         set
         {
            this.previousValuesMachineEN = value;
         }
      }

      /// <summary>
      /// A single store with no language variant, loaded from "PreviousValue[UserParts].dat".
      /// GetPropertyData uses it instead of a machine store whenever the selected item reports
      /// IsUserParts.
      /// </summary>
      public SettingsProvider PreviousValuesUserParts
      {
         get
         {
            if (this.previousValuesUserParts == null)
            {
               this.previousValuesUserParts = new SettingsProvider();
               Stream stream = null;
               try
               {
                  string pathN = string.Concat(Application.Directories.Parts.LocalPrevious, "PreviousValue[UserParts].dat");
                  if (File.Exists(pathN))
                  {
                     stream = new FileStream(pathN, FileMode.Open, FileAccess.Read);
                     this.previousValuesUserParts.Read(stream);
                  }
               }
               finally
               {
                  if (stream != null)
                  {
                     stream.Dispose();
                  }
               }
            }
            GC.KeepAlive(this);
            return this.previousValuesUserParts;
         }
         set
         {
            this.previousValuesUserParts = value;
         }
      }

      /// <summary>
      /// IndexerName gives the indexer the metadata name PreviousValuesParametric instead of the
      /// default Item. Indexing with anything other than JP, CN or EN returns null.
      /// </summary>
      [System.Runtime.CompilerServices.IndexerName("PreviousValuesParametric")]
      public SettingsProvider this[SpotPartsTreeLanguage language]
      {
         get
         {
            switch (language)
            {
               case SpotPartsTreeLanguage.JP:
                  return this.PreviousValuesParametricJP;

               case SpotPartsTreeLanguage.CN:
                  return this.PreviousValuesParametricCN;

               case SpotPartsTreeLanguage.EN:
                  return this.PreviousValuesParametricEN;

               default:
                  return null;
            }
         }
      }

      /// <summary>
      /// Loaded lazily from "PreviousValue[Parametric].dat". It follows the machine stores' naming
      /// pattern: no prefix for JP, and "CN-" or "EN-" for the others.
      /// </summary>
      public SettingsProvider PreviousValuesParametricJP
      {
         get
         {
            if (this.previousValuesParametricJP == null)
            {
               // As with the machine stores, the provider is cached before the file is read. It
               // stays empty if the file is absent.
               this.previousValuesParametricJP = new SettingsProvider();
               Stream stream = null;
               try
               {
                  string pathN = string.Concat(Application.Directories.Parts.LocalPrevious, "PreviousValue[Parametric].dat");
                  if (File.Exists(pathN))
                  {
                     stream = new FileStream(pathN, FileMode.Open, FileAccess.Read);
                     this.previousValuesParametricJP.Read(stream);
                  }
               }
               finally
               {
                  if (stream != null)
                  {
                     stream.Dispose();
                  }
               }
            }
            GC.KeepAlive(this);
            return this.previousValuesParametricJP;
         }
         set
         {
            this.previousValuesParametricJP = value;
         }
      }

      /// <summary>
      /// Lazily reads "CN-PreviousValue[Parametric].dat". The setter replaces the cached provider,
      /// and null forces a reload on the next get.
      /// </summary>
      public SettingsProvider PreviousValuesParametricCN
      {
         get
         {
            if (this.previousValuesParametricCN == null)
            {
               this.previousValuesParametricCN = new SettingsProvider();
               Stream stream = null;
               try
               {
                  string pathN = string.Concat(Application.Directories.Parts.LocalPrevious, "CN-PreviousValue[Parametric].dat");
                  if (File.Exists(pathN))
                  {
                     stream = new FileStream(pathN, FileMode.Open, FileAccess.Read);
                     this.previousValuesParametricCN.Read(stream);
                  }
               }
               finally
               {
                  if (stream != null)
                  {
                     stream.Dispose();
                  }
               }
            }
            GC.KeepAlive(this);
            return this.previousValuesParametricCN;
         }
         set
         {
            this.previousValuesParametricCN = value;
         }
      }

      /// <summary>
      /// Lazily reads "EN-PreviousValue[Parametric].dat".
      /// </summary>
      public SettingsProvider PreviousValuesParametricEN
      {
         get
         {
            if (this.previousValuesParametricEN == null)
            {
               this.previousValuesParametricEN = new SettingsProvider();
               Stream stream = null;
               try
               {
                  string pathN = string.Concat(Application.Directories.Parts.LocalPrevious, "EN-PreviousValue[Parametric].dat");
                  if (File.Exists(pathN))
                  {
                     stream = new FileStream(pathN, FileMode.Open, FileAccess.Read);
                     this.previousValuesParametricEN.Read(stream);
                  }
               }
               finally
               {
                  if (stream != null)
                  {
                     stream.Dispose();
                  }
               }
            }
            GC.KeepAlive(this);
            return this.previousValuesParametricEN;
         }
         set
         {
            this.previousValuesParametricEN = value;
         }
      }

      public SpotPartsTreeLanguage Language { get => this.ei; set => this.ei = value; }

      public bool UseSharing { get => this.ej; set => this.ej = value; }

      /// <summary>
      /// Read live from the list view on each access, so it reflects the current selection and is
      /// not cached.
      /// </summary>
      public PartsID SelectedPartsID
      {
         get
         {
            PartsID result = this.partsListView.SelectedPartsID;
            GC.KeepAlive(this);
            return result;
         }
      }

      public PartsID SelectedBasePartsID
      {
         get
         {
            PartsID result = this.partsListView.SelectedBasePartsID;
            GC.KeepAlive(this);
            return result;
         }
      }

      /// <summary>
      /// Returns null until a search has run and set currentSearchArgs. After that it looks up the
      /// base ID with the system, user, maker and sharing flags of the last search, not the current
      /// UseSharing value.
      /// </summary>
      public PartsItem SelectedPartsItem
      {
         get
         {
            if (this.currentSearchArgs == null)
            {
               return null;
            }
            PartsItem result = this.GetPartsItem(this.SelectedBasePartsID, this.currentSearchArgs.SearchSystemParts, this.currentSearchArgs.SearchUserParts, this.currentSearchArgs.SearchMakerParts, this.currentSearchArgs.UseSharingParts);
            GC.KeepAlive(this);
            return result;
         }
      }

      /// <summary>
      /// The getter reports only the group box's Enabled state. The setter changes Enabled and
      /// Visible together, and only when the value differs.
      /// </summary>
      public bool EnableSamePartsReplace
      {
         get
         {
            bool result = this.samePartsReplaceGroupBox.Enabled;
            GC.KeepAlive(this);
            return result;
         }
         set
         {
            if (value != this.EnableSamePartsReplace)
            {
               this.samePartsReplaceGroupBox.Enabled = value;
               this.samePartsReplaceGroupBox.Visible = value;
               GC.KeepAlive(this);
            }
         }
      }

      /// <summary>
      /// Returns false whenever the group box is disabled, even if the radio button is still
      /// checked.
      /// </summary>
      public bool IsSamePartsReplace
      {
         get
         {
            if (!this.EnableSamePartsReplace)
            {
               return false;
            }

            bool result = this.samePartsReplaceRadioButton.Checked;
            GC.KeepAlive(this);
            return result;
         }
      }

      /// <summary>
      /// Adds the keyword box to the Enter-key focus list with -1 as its second argument.
      /// Overriders can add more controls.
      /// </summary>
      public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
      {
         list.Add(this.keywordValueBox, -1);
         GC.KeepAlive(this);
      }

      /// <summary>
      /// Rebuilds the per-entity cache. entityProperties, entityAggregateGroupKeys and entityImages
      /// stay parallel, so index i in each describes the same entity.
      /// </summary>
      public void SetEntities(DbEntities entities)
      {
         bool isCreatingImage = false;
         // A running image-creation task is stopped before its queue is disposed. The flag records
         // that it ran, so it is restarted only when it was running before.
         if (this.imageCreateTask != null)
         {
            isCreatingImage = true;
            this.StopImageCreate();
         }

         this.entityImageCreateQueue?.Dispose();

         // The lists get a capacity of entities.Count, which is an upper bound because duplicates
         // are skipped.
         this.entityProperties = new List<List<KeyValuePair<string, string>>>(entities.Count);
         this.entityAggregateGroupKeys = new List<string>(entities.Count);
         this.entityImages = new List<Image>(entities.Count);
         this.entityImageCreateQueue = new BlockingCollection<ImageCreateArgs>();

         // Only the first entity for each GetEntityKey value is kept. For example, with entities
         // A, B and C where B has the same key as A, A goes to index 0, B is skipped, and C goes
         // to index 1.
         var foundKeys = new HashSet<string>();

         foreach (DbEntity entity in entities)
         {
            var e = entity as FacilityEntity;
            string key = GetEntityKey(e);
            if (foundKeys.Contains(key))
            {
               continue;
            }

            var list = this.GetProperties(e);
            string aggregateGroupKey = e.AggregateGroupKey;
            // GetImage receives the index the entity is about to take, which is the current
            // entityImages count before the Add calls below.
            Image image = this.GetImage(e, this.entityImages.Count);
            // A missing image gets a queued request whose Key is that index as a string. In the
            // example above, C without an image is queued with Key "1" and a null slot is stored
            // for now.
            if (image == null)
            {
               ImageCreateArgs args = new ImageCreateArgs();
               args.ImageStore = null;
               args.Key = this.entityImages.Count.ToString();
               args.ImageKey = null;
               args.PartsItem = e.GetPartsItem();
               this.entityImageCreateQueue.Add(args);
            }
            this.entityProperties.Add(list);
            this.entityAggregateGroupKeys.Add(aggregateGroupKey);
            this.entityImages.Add(image);
            foundKeys.Add(key);
         }
         // CompleteAdding marks the queue finished, so a consumer stops after draining these
         // requests instead of waiting for more.
         this.entityImageCreateQueue.CompleteAdding();

         // pageIndex is 0 when at least one unique entity remains. It is -1 for an empty input or
         // when nothing was added.
         if (this.entityProperties.Count >= 1)
         {
            this.pageIndex = 0;
         }
         else
         {
            this.pageIndex = -1;
         }

         if (isCreatingImage)
         {
            this.StartImageCreate();
         }

         // The base entity and the controls are updated only after the lists, the queue and the
         // page index are all set, because they rely on that state.
         this.UpdateBaseEntity();

         this.AdjustControls();
      }

      /// <summary>
      /// Clears the searchItems collection, so the next search builds its results again.
      /// </summary>
      public void ClearSearchCache()
      {
         this.searchItems.Clear();
         GC.KeepAlive(this);
      }

      /// <summary>
      /// Returns an empty PartsDatas when there is no non-empty selected ID, no non-empty base ID,
      /// or no item for the last search. Otherwise it fills stem, aggregate and string properties,
      /// preferring stored previous values over item defaults.
      /// </summary>
      public PartsDatas GetPropertyData()
      {
         PartsDatas data;
         data = new PartsDatas();

         if (this.SelectedPartsID != null && !this.SelectedPartsID.IsEmpty())
         {
            if (this.SelectedBasePartsID != null && !this.SelectedBasePartsID.IsEmpty())
            {
               PartsItem partsItem = this.SelectedPartsItem;
               if (partsItem == null)
               {
                  return data;
               }

               // User parts read overrides from the user-parts store. All other parts read from
               // the machine store that matches the language of the selected ID.
               SettingsProvider previousValuesPart;
               if (partsItem.IsUserParts())
               {
                  previousValuesPart = this.PreviousValuesUserParts;
               }
               else
               {
                  previousValuesPart = this.get_PreviousValuesMachine(this.SelectedPartsID.GetPartsLanguage());
               }
               SettingsProvider previousValues = previousValuesPart;

               string key;
               // Every stored value is keyed as FullID + "|" + name. For example, an ID "X1" looks
               // up "X1|AggregateMachineName".
               key = string.Concat(this.SelectedPartsID.FullID, "|");

               FacilityEntity entity;
               // The aggregate and stem entries are written only when the dummy entity is a
               // FacilityEntity. Otherwise only the parametric ID and the string properties below
               // are added.
               entity = this.command.CreateDummyPartsEntity(partsItem) as FacilityEntity;
               if (entity != null)
               {
                  string partsStemCode;
                  // The stem code is always taken from the entity through the stem table, with no
                  // stored override, unlike the aggregate fields below.
                  partsStemCode = Application.StemTable.GetLastCategoryNameWithCode(entity.GetStemCodeNoDivide());
                  data.SetData("PartsStemCode", partsStemCode, "", PartsDataTypes.File);

                  string aggregateMachineName;
                  // Each aggregate field is written under its stored override when one exists for
                  // this key, and otherwise from the dummy entity's value.
                  aggregateMachineName = previousValues.GetString(string.Concat(key, "AggregateMachineName"), entity.AggregateMachineName);
                  data.SetData("名称", aggregateMachineName, "", PartsDataTypes.String);

                  string aggregateModelNumber;
                  aggregateModelNumber = previousValues.GetString(string.Concat(key, "AggregateModelNumber"), entity.AggregateModelNumber);
                  data.SetData("型番", aggregateModelNumber, "", PartsDataTypes.String);

                  string aggregateGroupKey;
                  aggregateGroupKey = previousValues.GetString(string.Concat(key, "AggregateGroupKey"), entity.AggregateGroupKey);
                  data.SetData("AggregateGroupKey", aggregateGroupKey, "", PartsDataTypes.Aggregate);

                  string aggregateGroup1;
                  aggregateGroup1 = previousValues.GetString(string.Concat(key, "AggregateGroup1"), entity.AggregateGroup1);
                  data.SetData("AggregateGroup1", aggregateGroup1, "", PartsDataTypes.Aggregate);

                  string aggregateGroup2;
                  aggregateGroup2 = previousValues.GetString(string.Concat(key, "AggregateGroup2"), entity.AggregateGroup2);
                  data.SetData("AggregateGroup2", aggregateGroup2, "", PartsDataTypes.Aggregate);

                  string aggregateGroup3;
                  aggregateGroup3 = previousValues.GetString(string.Concat(key, "AggregateGroup3"), entity.AggregateGroup3);
                  data.SetData("AggregateGroup3", aggregateGroup3, "", PartsDataTypes.Aggregate);

                  // Light distribution data is added only when the resolved group key, which may
                  // be the stored override, is exactly "Luminaire".
                  if (aggregateGroupKey == "Luminaire")
                  {
                     this.SetLightDistributionData(previousValues, key, entity, data);
                  }
               }

               // The full selected ID is recorded only for a parametric item, and only when the
               // selected and base IDs compare unequal with !=.
               if (partsItem.IsParametric && this.SelectedPartsID != this.SelectedBasePartsID)
               {
                  string unit;
                  unit = "";
                  string value;
                  value = this.SelectedPartsID.FullID;
                  data.SetData("PartsIDParametric", value, unit, PartsDataTypes.Aggregate);
               }

               // list and orderList run in parallel and are sorted by order ascending. Entries
               // with a negative order go to the end in the order they arrive.
               List<string> list;
               list = new List<string>();

               List<int> orderList;
               orderList = new List<int>();

               // The two keys written from AggregateMachineName and AggregateModelNumber, the
               // three parts codes and any non-String property are left out. Properties whose
               // stored hide flag converts to true are dropped too.
               foreach (string propertyKey in partsItem.GetPropertyKeys())
               {
                  if (propertyKey == "名称")
                  {
                     continue;
                  }

                  if (propertyKey == "型番")
                  {
                     continue;
                  }

                  if (propertyKey == "PartsCode")
                  {
                     continue;
                  }

                  if (propertyKey == "PartsSubCode")
                  {
                     continue;
                  }

                  if (propertyKey == "PartsStemCode")
                  {
                     continue;
                  }

                  if (partsItem.GetPropertyType(propertyKey) != PartsDataTypes.String)
                  {
                     continue;
                  }

                  string hide;
                  hide = "";
                  if (StringConvert.ToBoolean(previousValues.GetString(string.Concat(key, "Pro.Hide.", propertyKey), hide)))
                  {
                     continue;
                  }

                  // Non-user parts take their default order from the application-wide order table.
                  // User parts default to -1, and a stored "Pro.Sort.Order." value overrides
                  // either one.
                  int order;
                  if (partsItem.IsUserParts())
                  {
                     order = -1;
                  }
                  else
                  {
                     order = ValleLia.Application.PropertyPartsOrder[propertyKey];
                  }

                  string sortOrderValue;
                  sortOrderValue = "";
                  string sortOrderString;
                  sortOrderString = previousValues.GetString(string.Concat(key, "Pro.Sort.Order.", propertyKey), sortOrderValue);
                  if (!string.IsNullOrEmpty(sortOrderString))
                  {
                     order = StringConvert.ToInt32(sortOrderString);
                  }

                  // The entry is inserted before the first order that is strictly greater, so
                  // equal orders keep their arrival order. With orders [2, 5], order 3 goes to
                  // index 1, giving [2, 3, 5]. With [2, 5, -1], order 7 finds nothing greater and
                  // is appended after the -1.
                  if (order >= 0)
                  {
                     int index = orderList.Count;
                     for (int i = 0; i < orderList.Count; i++)
                     {
                        if (order < orderList[i])
                        {
                           index = i;
                           break;
                        }
                     }
                     list.Insert(index, propertyKey);
                     orderList.Insert(index, order);
                  }
                  else
                  {
                     list.Add(propertyKey);
                     orderList.Add(order);
                  }
               }

               string countDefault;
               countDefault = "";
               int addKeyCount;
               // The stored "Pro.Add.Count" gives how many extra property keys were added for this
               // ID. For example, a count of 2 reads "X1|Pro.Add.Key.0" and "X1|Pro.Add.Key.1". A
               // count of 0 or less skips the loop.
               addKeyCount = StringConvert.ToInt32(previousValues.GetString(string.Concat(key, "Pro.Add.Count"), countDefault));
               int k;
               k = 0;
               if (0 < addKeyCount)
               {
                  do
                  {
                     string keyDefault;
                     keyDefault = "";
                     string propertyKey2;
                     propertyKey2 = previousValues.GetString(string.Concat(string.Concat(key, "Pro.Add.Key."), k), keyDefault);
                     // Empty added keys are skipped. Non-empty ones pass the same hide check and
                     // ordering as the item's own properties, but without the type filter.
                     if (!string.IsNullOrEmpty(propertyKey2))
                     {
                        string hideDefault;
                        hideDefault = "";
                        if (!StringConvert.ToBoolean(previousValues.GetString(string.Concat(key, "Pro.Hide.", propertyKey2), hideDefault)))
                        {
                           int order;
                           if (partsItem.IsUserParts())
                           {
                              order = -1;
                           }
                           else
                           {
                              order = ValleLia.Application.PropertyPartsOrder[propertyKey2];
                           }

                           string value;
                           value = "";
                           string sortOrderString;
                           sortOrderString = previousValues.GetString(string.Concat(key, "Pro.Sort.Order.", propertyKey2), value);
                           if (!string.IsNullOrEmpty(sortOrderString))
                           {
                              order = StringConvert.ToInt32(sortOrderString);
                           }

                           if (order >= 0)
                           {
                              int index = orderList.Count;
                              for (int i = 0; i < orderList.Count; i++)
                              {
                                 if (order < orderList[i])
                                 {
                                    index = i;
                                    break;
                                 }
                              }
                              list.Insert(index, propertyKey2);
                              orderList.Insert(index, order);
                           }
                           else
                           {
                              list.Add(propertyKey2);
                              orderList.Add(order);
                           }
                        }
                     }
                     k++;
                  } while (k < addKeyCount);
               }

               // Writes each kept key in sorted order. The value comes from the stored
               // "Pro."-prefixed entry, falling back to the item's value, while unit, stem info
               // code and the stem-link flag always come from the item.
               int j;
               j = 0;
               if (0 < list.Count)
               {
                  do
                  {
                     string propertyKey;
                     propertyKey = list[j];
                     string value;
                     value = previousValues.GetString(string.Concat(key, "Pro.", propertyKey), partsItem.GetPropertyValue(propertyKey));

                     string unit;
                     unit = partsItem.GetPropertyUnit(propertyKey);

                     string stemInfoCode;
                     stemInfoCode = partsItem.GetPropertyStemInfoCode(propertyKey);

                     bool isStemLinkPropertise;
                     isStemLinkPropertise = partsItem.GetPropertyIsStemLinkProperties(propertyKey);

                     data.SetData(propertyKey, value, unit, PartsDataTypes.String, stemInfoCode, isStemLinkPropertise);
                     j++;
                  }
                  while (j < list.Count);
               }
               GC.KeepAlive(this);
               return data;

            }
            else
            {
               GC.KeepAlive(this);
               return data;
            }
         }
         else
         {
            GC.KeepAlive(this);
            return data;
         }
      }

      /// <summary>
      /// Returns an empty provider for no selection, no item or a non-parametric item. Otherwise it
      /// holds one entry per parametric value name of the item.
      /// </summary>
      public SettingsProvider GetParametricParameters()
      {
         SettingsProvider data;
         data = new SettingsProvider();

         PartsID partsID;
         partsID = this.SelectedPartsID;
         if (partsID == null)
         {
            GC.KeepAlive(this);
            return data;
         }

         PartsItem partsItem;
         partsItem = this.SelectedPartsItem;
         if (partsItem == null)
         {
            return data;
         }

         if (!partsItem.IsParametric)
         {
            GC.KeepAlive(this);
            return data;
         }

         SettingsProvider previousValues;
         // Parametric overrides are read from the machine store for the ID's language, even for
         // user parts.
         previousValues = this.get_PreviousValuesMachine(partsID.GetPartsLanguage());

         string key1;
         key1 = string.Concat(partsID.FullID, "|");

         // Each value is stored as FullID + "|Prm." + name, falling back to the item's own
         // parametric value. For example, ID "X1" and name "L" read "X1|Prm.L".
         foreach (string key2 in partsItem.ParametricValues.Keys)
         {
            string value;
            value = previousValues.GetString(string.Concat(string.Concat(key1, "Prm."), key2), partsItem.ParametricValues.GetValue(key2));
            data[key2] = value;
         }

         GC.KeepAlive(this);
         return data;
      }
   }
}
