// Stand-in for the Fabric plug-in's Fabric.Crashlytics.Crashlytics (its crash reporting service is not available here).
// Nothing is reported.
namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void SetUserIdentifier(string identifier)
        {
        }
    }
}
