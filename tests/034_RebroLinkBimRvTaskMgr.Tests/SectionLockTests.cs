using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace RebroLinkBimRvTaskMgr.Tests
{
	/// <summary>
	/// Task repairs: a section line from the exporter that does not parse.
	/// </summary>
	public class SectionLockTests
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		/// <summary>
		/// A section line whose ratio is not a number ends the read as an error and leaves the
		/// task's lock free, so the window's paint on another thread can still take it.
		/// </summary>
		[Fact]
		public void ASectionLineThatDoesNotParseLeavesTheLockFree()
		{
			var grid = new DataGridView();
			grid.Columns.Add("main", "main");
			grid.Rows.Add();
			grid.Handle.ToString();
			var task = new RebroLinkBimRvTask(grid, grid.Rows[0].Cells[0]);
			var type = typeof(RebroLinkBimRvTask);
			type.GetField("processReader", Private).SetValue(task, new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("RegisterSectionInfos|1\nRead||3x|True|True\n"))));
			type.GetField("processWriter", Private).SetValue(task, new StreamWriter(new MemoryStream()));

			Assert.Equal("Error", type.GetMethod("ServerMain", Private).Invoke(task, null).ToString());

			object criticalSection = type.GetField("CriticalSection", Private).GetValue(task);
			bool taken = false;
			var paint = new Thread(() =>
			{
				taken = Monitor.TryEnter(criticalSection, 1000);
				if (taken)
				{
					Monitor.Exit(criticalSection);
				}
			});
			paint.Start();
			paint.Join();
			Assert.True(taken);
		}
	}
}
