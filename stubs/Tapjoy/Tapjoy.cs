// Stand-in for the Tapjoy analytics service, which is not rebuilt here: Connect marks it connected
// and TrackEvent prints the event.
using System;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static bool IsConnected { get; private set; }

        public static void Connect()
        {
            IsConnected = true;
            Console.WriteLine("[analytics] connected");
        }

        public static void TrackEvent(string category, string name, long value)
        {
            Console.WriteLine("[analytics] " + category + ": " + name + " (" + value + ")");
        }
    }
}
