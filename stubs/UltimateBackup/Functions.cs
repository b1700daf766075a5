// Stand-in for the UltimateBackup plugin's API: it notes each backup request.
using System;

namespace UltimateBackup.API
{
    public static class Functions
    {
        public static void callPursuitBackup(bool isPlayingRadioAnimation, bool isStatePatrol)
        {
            Console.WriteLine("[UltimateBackup] pursuit backup requested (radio animation: " + isPlayingRadioAnimation + ", state patrol: " + isStatePatrol + ")");
        }
    }
}
