/*
 * Exercises DbEntities and DbEntitiesEx. Entities are given distinct IDs by a real Database, then
 * placed into standalone collections. The collections are keyed by ID, keep insertion order as
 * drawing order, and can move groups to the head or tail. DbEntitiesEx adds lookup by type.
 */
using System.Collections.Generic;
using System.Linq;
using ValleLia.Databases;
using Xunit;

namespace ValleLia.Databases.Tests
{
    /// <summary>
    /// The entity collection: keyed by ID, in drawing order (head drawn first, tail last).
    /// </summary>
    public class DbEntitiesTests
    {
        /// <summary>
        /// The entities are created through a Database only so that each gets its own ID. The
        /// collections under test are separate from that database.
        /// </summary>
        private static List<DbEntity> CreateEntities(int count)
        {
            Database db = new Database((Document)null);
            db.BeginBackup("Create");
            List<DbEntity> list = new List<DbEntity>();
            for (int i = 0; i < count; i++)
            {
                list.Add(db.CreateEntity(typeof(ValueEntity)));
            }
            db.EndBackup(false, true, false);
            return list;
        }

        [Fact]
        public void AddFindRemoveByID()
        {
            List<DbEntity> list = CreateEntities(3);
            DbEntities entities = new DbEntities();
            foreach (DbEntity entity in list)
            {
                entities.Add(entity);
            }
            // Adding the same entity again leaves Count at 3, so IDs stay unique.
            entities.Add(list[1]);

            Assert.Equal(3, entities.Count);
            Assert.Same(list[1], entities.Find(list[1].ID));
            Assert.True(entities.Contains(list[2].ID));

            entities.Remove(list[1].ID);

            Assert.Equal(2, entities.Count);
            Assert.Null(entities.Find(list[1].ID));
            Assert.False(entities.Contains(list[1]));
            // After the removal the remaining IDs keep their original order: 0 then 2.
            Assert.Equal(new[] { list[0].ID, list[2].ID }, entities.ToIDArray());
        }

        [Fact]
        public void ToTailAndToHeadMoveTheGivenEntitiesInTheDrawingOrder()
        {
            List<DbEntity> list = CreateEntities(4);
            DbEntities entities = new DbEntities();
            foreach (DbEntity entity in list)
            {
                entities.Add(entity);
            }
            DbEntities moved = new DbEntities();
            moved.Add(list[0]);
            moved.Add(list[1]);

            // The moved entities go to the tail in their own order: [0,1,2,3] becomes [2,3,0,1].
            entities.ToTail(moved);
            Assert.Equal(new[] { list[2], list[3], list[0], list[1] }, entities.Values.ToArray());

            DbEntities back = new DbEntities();
            back.Add(list[1]);
            // ToHead takes 1 from the tail to the front: [2,3,0,1] becomes [1,2,3,0]. Values and
            // ToArray both give this drawing order.
            entities.ToHead(back);
            Assert.Equal(new[] { list[1], list[2], list[3], list[0] }, entities.ToArray());
        }

        [Fact]
        public void EntitiesOfATypeAreEnumeratedThroughTheTypeIndex()
        {
            List<DbEntity> list = CreateEntities(2);
            DbEntitiesEx entities = new DbEntitiesEx();
            entities.Add(list[0]);
            entities.Add(list[1]);
            entities.Remove(list[0].ID);

            List<DbEntity> found = new List<DbEntity>();
            // Enumerating by the base type DbEntity returns the ValueEntity, and the removed
            // entity has also left the type index.
            foreach (DbEntity entity in entities.GetEnumerator(typeof(DbEntity)))
            {
                found.Add(entity);
            }
            Assert.Equal(new[] { list[1] }, found);
            // With these two type arguments the lookup returns no entities, even though list[1] is
            // a ValueEntity.
            Assert.Empty(entities.FindEntities(typeof(ValueEntity), new[] { typeof(ValueEntity) }).Values);
        }
    }
}
