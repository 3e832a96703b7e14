/*
 * Kinds of log entries UnityErrorTracker forwards: logged errors and thrown exceptions.
 */
namespace SydaRo
{
    public enum ERROR_TYPE
    {
        ERROR,
        EXCEPTION
    }
}
