using System.Threading.Tasks;

namespace ValleLia.Web
{
    /// <summary>
    /// Blocking waits that throw the task's own exception rather than an AggregateException.
    /// </summary>
    public static class TaskExtension
    {
        public static void WaitAndUnwrapException(this Task task)
            => task.GetAwaiter().GetResult();

        public static T WaitAndUnwrapException<T>(this Task<T> task)
            => task.GetAwaiter().GetResult();
    }
}
