// Stand-in for the ReflectionStudio.Core.Events library, which is not served here: the status
// events hand each message to whoever subscribed, and Tracer writes errors to standard error.
using System;

namespace ReflectionStudio.Core.Events
{
    public enum StatusEventType
    {
        StartProgress,
        RunningProgress,
        StopProgress
    }

    public class EventDispatcher
    {
        public static readonly EventDispatcher Instance = new EventDispatcher();

        public event Action<string, StatusEventType> OnStatus;

        public void RaiseStatus(string message, StatusEventType type)
        {
            OnStatus?.Invoke(message, type);
        }
    }

    public static class Tracer
    {
        public static void Error(string message, Exception exception)
        {
            Console.Error.WriteLine("ERROR " + exception.Message + Environment.NewLine + message);
        }
    }
}
