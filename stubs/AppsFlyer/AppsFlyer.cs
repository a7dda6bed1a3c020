// Stand-in for the AppsFlyer plug-in's AppsFlyer and AFInAppEvents (its tracking service is not available here).
// Tracking calls record nothing.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static void init(string devKey, string callbackObject)
    {
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
    }
}

public static class AFInAppEvents
{
    public const string PURCHASE = "af_purchase";
    public const string CONTENT_ID = "af_content_id";
    public const string CONTENT_TYPE = "af_content_type";
    public const string REVENUE = "af_revenue";
    public const string CURRENCY = "af_currency";
}
