// Stand-in for the maker's device plug-in PelbeLor.Native.SpasNative (the Android native side is not available here).
using System;
using System.Globalization;

namespace PelbeLor.Native
{
    // Answers as the device would, through its events: this machine has no SIM and no mobile network,
    // its country comes from the system culture, and it is not rooted.
    public class SpasNative
    {
        public static SpasNative Instance { get; private set; }

        public event Action<string> OnNetworkContryIsoEvent;
        public event Action<string> OnSimCountryIsoEvent;
        public event Action<string> OnDeviceCountryIsoEvent;
        public event Action<bool> OnCheckRootEvent;

        public static void Init()
        {
            if (Instance == null)
            {
                Instance = new SpasNative();
            }
        }

        public void GetNetworkContryIso()
        {
            OnNetworkContryIsoEvent?.Invoke(string.Empty);
        }

        public void GetSimCountryIso()
        {
            OnSimCountryIsoEvent?.Invoke(string.Empty);
        }

        // The locale's country; empty when the culture names no country.
        public void GetDeviceCountryIso()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            string country = culture.IsNeutralCulture || culture.Name.Length == 0 ? string.Empty : new RegionInfo(culture.Name).TwoLetterISORegionName;
            OnDeviceCountryIsoEvent?.Invoke(country);
        }

        public void CheckRoot()
        {
            OnCheckRootEvent?.Invoke(false);
        }
    }
}
