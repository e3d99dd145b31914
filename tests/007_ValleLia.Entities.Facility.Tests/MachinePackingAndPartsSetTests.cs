using ValleLia.Databases;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Entities.Facility.Tests
{
    public class MachinePackingAndPartsSetTests
    {
        /// <summary>
        /// Converting a parts set with two pipes gives each pipe its own joining method, so a
        /// change to the method of the first pipe leaves the second pipe's method as it was.
        /// </summary>
        [Fact]
        public void ConvertGivesEachPipeItsOwnJoiningMethod()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            PartsSubSet subSet = (PartsSubSet)db.CreateEntity(typeof(PartsSubSet));
            subSet.Pipes.Add(new PartsSubSetPipe(subSet));
            subSet.Pipes.Add(new PartsSubSetPipe(subSet));
            PartsSubSetPipeJoiningMethodInfo info = new PartsSubSetPipeJoiningMethodInfo();
            info.Method = "ねじ";
            info.ProcessingMethod = "ねじ切り";

            subSet.EntityConvert06000107(info);
            subSet.Pipes[0].JoiningMethods[0].ProcessingMethod = "溶接";

            Assert.Equal("ねじ切り", subSet.Pipes[1].JoiningMethods[0].ProcessingMethod);
        }

        /// <summary>
        /// A condition "size &gt; 25" reads as "greater than" and "size &lt; 25" as "smaller than".
        /// </summary>
        [Fact]
        public void JointConditionTextFollowsGreaterAndLessOperators()
        {
            PartsSubSetJointCondition condition = new PartsSubSetJointCondition();
            condition.SetMaxCondition(25);

            condition.ComparisonOperator = ">";
            Assert.Equal("サイズが25より大きい", condition.ToString());

            condition.ComparisonOperator = "<";
            Assert.Equal("サイズが25より小さい", condition.ToString());
        }
    }
}
