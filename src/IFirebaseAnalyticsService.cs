/*
 * Declares logging of a named event, either alone or with one named parameter value.
 */
namespace Universal_QR_Code
{
    public interface IFirebaseAnalyticsService
    {
        void LogEvent(string eventId);
        void LogEvent(string eventId, string paramName, string value);
    }
}
