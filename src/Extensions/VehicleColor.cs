/*
 * Holds a vehicle's primary and secondary paint as EPaint values. Each name property turns its
 * paint into display text by taking the enum member's name and replacing every underscore with a
 * space.
 */
using LSPD_First_Response.Mod.API;
using System;

namespace UnsafeCallouts.Extensions
{
    public struct VehicleColor
    {
        public EPaint PrimaryColor { get; set; }
        public EPaint SecondaryColor { get; set; }

        public string PrimaryColorName
        {
            get
            {
                return GetColorName(PrimaryColor);
            }
        }

        public string SecondaryColorName
        {
            get
            {
                return GetColorName(SecondaryColor);
            }
        }

        public string GetColorName(EPaint paint)
        {
            String colorName = Enum.GetName(typeof(EPaint), paint);
            return colorName.Replace("_", " ");
        }
    }
}
