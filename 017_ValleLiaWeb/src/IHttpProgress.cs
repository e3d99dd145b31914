/*
 * Receives progress as a current amount out of a maximum, both as long.
 */
namespace ValleLia.Web
{
    public interface IHttpProgress
    {
        void Report(long current, long max);
    }
}
