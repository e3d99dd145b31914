using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility.Tests
{
    public class DuctSizeRouteAndJointTests
    {
        private static Size RectDuct(string planSize)
        {
            Size size = new Size();
            size.Category = Size.sizeRectDuctCategory;
            size.SetPlanSize(planSize);
            return size;
        }

        /// <summary>
        /// A level duct whose route node ends at a fitting joined by the fitting's port 1: a
        /// height edit on the duct gives the fitting's port 1 the new size too.
        /// </summary>
        [Fact]
        public void DuctHeightEditGivesTheJoinedFittingPortTheNewSize()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            Container container = (Container)db.CreateEntity(typeof(Container));
            PartsSubSet subset = (PartsSubSet)db.CreateEntity(typeof(PartsSubSet));
            Duct duct = (Duct)db.CreateEntity(typeof(Duct));
            duct.ChainedItems.Add(new ChainedItem { No = 1, Point = new Point(0, 0, 0), Vector = -Point.XVector, Normal = Point.ZVector, Size = RectDuct("500|400") });
            duct.ChainedItems.Add(new ChainedItem { No = 2, Point = new Point(1000, 0, 0), Vector = Point.XVector, Normal = Point.ZVector, Size = RectDuct("500|400") });
            duct.Set(RectDuct("500|400"));
            DuctJoint joint = (DuctJoint)db.CreateEntity(typeof(DuctJoint));
            joint.ChainedItems.Add(new ChainedItem { No = 1, Point = new Point(1000, 0, 0), Vector = -Point.XVector, Normal = Point.ZVector, Size = RectDuct("500|400") });

            ContainerNode route = new ContainerNode(0, 0, new MvRoute());
            route.Movement.Set(new Point(0, 0, 0), new Point(1000, 0, 0), Point.ZVector);
            route.ID = duct.ID;
            route.PartsSubSetID = subset.ID;
            ContainerNode fitting = new ContainerNode(0, 0, new MvJunction());
            fitting.ID = joint.ID;
            fitting.PortNo.Parent = 1;
            route.AddBranch(fitting);
            container.Nodes = route;
            duct.ContainerID = container.ID;

            Assert.True(duct.SetParameter("Duct_H", "300"));

            Assert.Equal(300.0, duct.Size.H, 3);
            Assert.Equal(300.0, joint.get_ChainedItem(1).Size.H, 3);
        }

        /// <summary>
        /// A flexible pipe run along X that then rises along Z: searching the straight part from
        /// the first run with Z as the reference direction takes in the rising part as well.
        /// </summary>
        [Fact]
        public void StraightSearchWithAReferenceDirectionTakesInTheRunAlongIt()
        {
            PointArray points = new PointArray();
            points.Add(new Point(0, 0, 0));
            points.Add(new Point(100, 0, 0));
            points.Add(new Point(100, 0, 100));
            points.Add(new Point(100, 0, 200));
            int start = 0;
            int end = 1;

            Assert.True(FlexiblePipe.StraightPointIndex(points, ref start, ref end, Point.ZVector));

            Assert.Equal(0, start);
            Assert.Equal(3, end);
        }

        /// <summary>
        /// Puts a symbol part that gives only the shared single length (単線距離) into the
        /// drawing's parts sheets.
        /// </summary>
        private static void AddSymbolWithSharedSingleLength(Database db, string sheetID, string folderID, string itemID, string singleLength)
        {
            PartsItem item = new PartsItem { ItemID = itemID };
            PartsFolder folder = new PartsFolder { FolderID = folderID };
            folder.Add(item);
            PartsSheet sheet = new PartsSheet { SheetID = sheetID };
            sheet.Add(folder);
            db.CachePartsSheets.Add(sheet);
            item.PropertyDatasReferrer.SetValue(FacilityEntity.SingleLength, singleLength);
        }

        /// <summary>Gives the entity ends 1 and 2, each with a single length of 10.</summary>
        private static void AddTwoEnds(FacilityEntity entity, Point secondVector)
        {
            entity.ChainedItems.Add(new ChainedItem { No = 1, Point = new Point(0, 0, 0), Vector = -Point.XVector, Normal = Point.ZVector, SingleLength = 10 });
            entity.ChainedItems.Add(new ChainedItem { No = 2, Point = new Point(0, 0, 0), Vector = secondVector, Normal = Point.ZVector, SingleLength = 10 });
        }

        /// <summary>
        /// A joint whose symbol part gives only the shared single length (単線距離), with no value
        /// for either end: both ends take the shared length.
        /// </summary>
        [Fact]
        public void JointEndsTakeTheSharedSingleLengthOfTheSymbol()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            PartsID folderID = PartsID.GetJoint0SymbolFolderPartsID();
            AddSymbolWithSharedSingleLength(db, folderID.SheetID, folderID.FolderID, "エルボ", "75");

            Joint joint = (Joint)db.CreateEntity(typeof(Joint));
            joint.SetPropertySystemValue("記号", "エルボ");
            AddTwoEnds(joint, Point.YVector);
            Assert.NotNull(joint.GetSymbolPartsItem());

            joint.SetSingleLength();

            Assert.Equal(75.0, joint.get_ChainedItem(1).SingleLength, 3);
            Assert.Equal(75.0, joint.get_ChainedItem(2).SingleLength, 3);
        }

        /// <summary>
        /// A canvas whose symbol gives only the shared single length: both ends take it.
        /// </summary>
        [Fact]
        public void CanvasEndsTakeTheSharedSingleLengthOfTheSymbol()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            PartsID symbolID = PartsID.GetCanvasSymbolPartsID();
            AddSymbolWithSharedSingleLength(db, symbolID.SheetID, symbolID.FolderID, symbolID.ItemID, "60");

            Canvas canvas = (Canvas)db.CreateEntity(typeof(Canvas));
            AddTwoEnds(canvas, Point.XVector);
            Assert.NotNull(canvas.GetSymbolPartsItem());

            canvas.SetSingleLength();

            Assert.Equal(60.0, canvas.get_ChainedItem(1).SingleLength, 3);
            Assert.Equal(60.0, canvas.get_ChainedItem(2).SingleLength, 3);
        }

        /// <summary>
        /// An air cut valve whose symbol gives only the shared single length: its ends take it.
        /// </summary>
        [Fact]
        public void AirCutValveEndsTakeTheSharedSingleLengthOfTheSymbol()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            AddSymbolWithSharedSingleLength(db, "2-07-01-03-001", "100", "エアカットバルブ", "45");

            Valve valve = (Valve)db.CreateEntity(typeof(Valve));
            valve.SetPropertySystemValue("記号", "GUID\\2-07-01-03-001\\100\\エアカットバルブ");
            AddTwoEnds(valve, Point.XVector);

            Assert.True(valve.ConvertSingleLength(false));

            Assert.Equal(45.0, valve.get_ChainedItem(1).SingleLength, 3);
            Assert.Equal(45.0, valve.get_ChainedItem(2).SingleLength, 3);
        }
    }
}
