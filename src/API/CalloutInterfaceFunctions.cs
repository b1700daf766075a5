using LSPD_First_Response.Mod.Callouts;

namespace UnsafeCallouts.API
{
    /// <summary>
    /// Wraps the CalloutInterface API so this project calls that plugin only from here.
    /// </summary>
    internal static class CalloutInterfaceFunctions
    {
        public static void SendCalloutDetails(Callout callout, string priority, string agency)
        {
            CalloutInterface.API.Functions.SendCalloutDetails(callout, priority, agency);
        }

        public static void SendMessage(Callout callout, string message)
        {
            CalloutInterface.API.Functions.SendMessage(callout, message);
        }
    }
}
