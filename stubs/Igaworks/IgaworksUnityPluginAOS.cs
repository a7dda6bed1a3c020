// Stand-in for the IGAWorks Android plug-in's IgaworksUnityAOS.IgaworksUnityPluginAOS (its tracking service is not available here).
// Tracking and server push calls record nothing; no LiveOps popup resource and no deeplink intent arrive here.
using System;

namespace IgaworksUnityAOS
{
    public static class IgaworksUnityPluginAOS
    {
        public static event Action<string> OnReceiveDeeplinkData;

        public static class Adbrix
        {
            public enum Currency
            {
                KR_KRW,
            }

            public static void firstTimeExperience(string userActivity)
            {
            }

            public static void purchase(string orderId, string productId, string productName, double price, int quantity, Currency currency, string category)
            {
            }
        }

        public static class LiveOps
        {
            public static void requestPopupResource()
            {
            }

            // A popup is shown only from downloaded resources; none arrive here.
            public static void showPopUp(string spaceKey)
            {
            }

            public static void setNormalClientPushEvent(long deliveryTime, string bodyText, int eventId, bool alwaysIsShown)
            {
            }

            public static void cancelClientPushEvent(int eventId)
            {
            }
        }
    }
}
