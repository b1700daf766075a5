// Stand-in for the StopThePed plugin's API: it notes what the plugin is told.
using System;
using Rage;

namespace StopThePed.API
{
    public static class Functions
    {
        public static void setPedUnderDrugsInfluence(Ped ped, bool isUnderInfluence)
        {
            Console.WriteLine("[StopThePed] #" + ped.Handle + " under drugs influence: " + isUnderInfluence);
        }

        public static void injectVehicleSearchItems(Vehicle vehicle)
        {
            Console.WriteLine("[StopThePed] search items of #" + vehicle.Handle + ": " + vehicle.Metadata.searchVehicle);
        }
    }
}
