/*
 * Sends a debug message to the attached trace listeners in debug builds.
 */
namespace Meltazo
{
    static class Util
    {
        public static void PrintDebug(string szMessage)
        {
            System.Diagnostics.Debug.WriteLine(szMessage);
        }
    }
}
