/*
 * Passes ped and vehicle requests straight through to the StopThePed API, keeping that plugin's
 * calls behind one internal class.
 */
using Rage;

namespace UnsafeCallouts.API
{
    internal static class StopThePedFunctions
    {
        public static void setPedUnderDrugInfluence(Ped ped, bool isUnderInfluence)
        {
            StopThePed.API.Functions.setPedUnderDrugsInfluence(ped, isUnderInfluence);
        }
        
        public static void injectVehicleSearchItems(Vehicle veh)
        {
            StopThePed.API.Functions.injectVehicleSearchItems(veh);
        }
    }
}
