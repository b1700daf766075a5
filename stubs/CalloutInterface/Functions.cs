// Stand-in for the CalloutInterface plugin's API: it notes what is sent to the interface.
using System;
using LSPD_First_Response.Mod.Callouts;

namespace CalloutInterface.API
{
    public static class Functions
    {
        public static void SendCalloutDetails(Callout callout, string priority, string agency)
        {
            Console.WriteLine("[CalloutInterface] " + callout.CalloutMessage + ": priority " + priority + ", agency " + agency);
        }

        public static void SendMessage(Callout callout, string message)
        {
            Console.WriteLine("[CalloutInterface] " + callout.CalloutMessage + ": " + message);
        }
    }
}
