/*
 * Declares an internal class whose only member is an empty constructor.
 */
namespace Cynotor.Ng.LogTrace.Private
{
    class LogFileViewer
    {
        public LogFileViewer()
        {

        }
    }
    
}
