/*
 * Writes five labelled lines to the console, each the result of one PlatformInfoHelper query, in a
 * fixed order.
 */
using System;

using Helper;

namespace DeviceInfo
{
    //----------------------------------------------------
    // Description: Prints what PlatformInfoHelper tells of this device.
    //----------------------------------------------------
    class Program
    {
        static void Main()
        {
            // The test suite looks for these exact label prefixes, so renaming a label breaks its
            // assertions.
            Console.WriteLine("Screen: " + PlatformInfoHelper.GetVGAType());
            Console.WriteLine("Platform: " + PlatformInfoHelper.GetPlatformExID());
            Console.WriteLine("Family: " + PlatformInfoHelper.GetPlatformID());
            Console.WriteLine("Product ID: " + PlatformInfoHelper.GetTalvavelProductID());
            Console.WriteLine("Product name: " + PlatformInfoHelper.GetTalvavelProductName());
        }
    }
}
