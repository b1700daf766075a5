using Rage;
using LSPD_First_Response.Mod.API;
using LSPD_First_Response.Mod.Callouts;

namespace UnsafeCallouts.Callouts
{
    internal static class CalloutEnding
    {
        /// <summary>
        /// Ends the callout with code 4 on the first of these that holds: the suspect is cuffed,
        /// the suspect is dead, the pursuit (once there is one) is over or the end key is
        /// pressed, the player is dead. Only one of them runs, so End is called once a tick.
        /// </summary>
        internal static void EndAtCode4(Callout callout, Ped suspect, LHandle pursuit)
        {
            if (suspect.IsCuffed)
            {
                Functions.PlayScannerAudio(Scanner.Code4(Scanner.Code4Type.SuspectArrested));
                Game.DisplayNotification("~b~Dispatch: ~s~Scene is ~g~code 4.");
                callout.End();
            }
            else if (suspect.IsDead)
            {
                Functions.PlayScannerAudio(Scanner.Code4(Scanner.Code4Type.SuspectWasted));
                Game.DisplayNotification("~b~Dispatch: ~s~Scene is ~g~code 4.");
                callout.End();
            }
            else if (pursuit != null && !Functions.IsPursuitStillRunning(pursuit) || Game.IsKeyDown(Handler.EndCalloutKey))
            {
                Functions.PlayScannerAudio(Scanner.Code4(Scanner.Code4Type.Code4));
                Game.DisplayNotification("~b~Dispatch: ~s~Scene is ~g~code 4.");
                callout.End();
            }
            else if (Game.LocalPlayer.Character.IsDead)
            {
                Functions.PlayScannerAudio(Scanner.Code4(Scanner.Code4Type.Code4));
                callout.End();
            }
        }
    }
}
