/*
 * Adds a Vehicle extension that reads the car's two paint indices through the GET_VEHICLE_COLOURS
 * native's out-parameters and returns both, cast to EPaint, in one VehicleColor.
 */
using Rage;
using Rage.Native;

namespace UnsafeCallouts.Extensions
{
    public static class VehicleExtensions
    {
        /// <summary>
        /// Reads the primary and secondary paint indices from the game.
        /// </summary>
        public static VehicleColor GetColors(this Vehicle vehicle)
        {
            // Each index stays 0 if the native writes nothing.
            int primaryColor = 0;
            int secondaryColor = 0;
            NativeFunction.Natives.GET_VEHICLE_COLOURS(vehicle, out primaryColor, out secondaryColor);
            return new VehicleColor
            {
                PrimaryColor = (EPaint)primaryColor,
                SecondaryColor = (EPaint)secondaryColor,
            };
        }
    }
}
