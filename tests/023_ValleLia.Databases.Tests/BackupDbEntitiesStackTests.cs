/*
 * Checks the undo stack. Pushed steps are listed newest first. A step flagged Attach folds into
 * the step before it in the name list, but it still counts in Count.
 */
using ValleLia.Databases;
using Xunit;

namespace ValleLia.Databases.Tests
{
    /// <summary>
    /// The undo history: steps attached to the step before them count as one step.
    /// </summary>
    public class BackupDbEntitiesStackTests
    {
        /// <summary>
        /// Builds a bare step with only the two fields the stack looks at in these tests.
        /// </summary>
        private static BackupDbEntities Step(string name, bool attach)
        {
            BackupDbEntities step = new BackupDbEntities();
            step.Name = name;
            step.Attach = attach;
            return step;
        }

        [Fact]
        public void AttachedStepsShowUnderTheirStepsName()
        {
            BackupDbEntitiesStack stack = new BackupDbEntitiesStack();
            stack.Push(Step("Move", false));
            stack.Push(Step("Copy", false));
            stack.Push(Step("Copy", true));

            // Three pushes give two names. The attached "Copy" joins the earlier "Copy", and the
            // list runs newest first, so "Copy" comes before "Move".
            Assert.Equal(new[] { "Copy", "Move" }, stack.GetNameArray());
            // Count counts every pushed step, attached ones included: 3, not 2.
            Assert.Equal(3, stack.Count);
        }

        [Fact]
        public void PopGivesTheHeadAndNullWhenEmpty()
        {
            BackupDbEntitiesStack stack = new BackupDbEntitiesStack();
            BackupDbEntities first = Step("A", false);
            stack.Push(first);

            Assert.Same(first, stack.Pop());
            // Popping an empty stack returns null rather than throwing, and leaves Head null.
            Assert.Null(stack.Pop());
            Assert.Null(stack.Head);
        }
    }
}
