/*
 * Passes a pursuit backup request, with both flags unchanged, straight through to the
 * UltimateBackup API.
 */
using Rage;

namespace UnsafeCallouts.API
{
    internal static class UltimateBackupFunctions
    {
        public static void callPursuitBackup(bool isPlayingRadioAnimation, bool isStatePatrol)
        {
           UltimateBackup.API.Functions.callPursuitBackup(isPlayingRadioAnimation, isStatePatrol);
        }
    }
}
