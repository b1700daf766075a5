/*
 * Runs a callout that starts as a pursuit. On acceptance an armed driver is spawned at the drawn
 * spawn point and put in a new pursuit active for the player, and backup is requested when
 * Handler.isUBRunning is set. Process sets off a one-time shooting event when the player first
 * closes in, then hands every tick to CalloutEnding.EndAtCode4. Because the pursuit exists from
 * the start, the pursuit ending is enough to end the callout.
 */
using Rage;
using Rage.Native;
using LSPD_First_Response.Mod.API;
using LSPD_First_Response.Mod.Callouts;
using UnsafeCallouts.API;

namespace UnsafeCallouts.Callouts
{
    [CalloutInfo("[Unsafe Callouts] Armed Pursuit", CalloutProbability.Medium)]
    public class ArmedPursuit : Callout
    {
        private Ped Suspect;
        private Vehicle SuspectVehicle;
        private Vector3 Spawnpoint;
        private Vector3[] spawnpointList =
        {
            new Vector3(408.9f, -1004.7f, 29.3f),
            new Vector3(-520.4f, -267.1f, 35.4f),
            new Vector3(1158.2f, -330.7f, 68.9f),
            new Vector3(-1285.3f, -1154.6f, 5.4f)
        };
        private static Model[] models = new Model[] { "SULTAN", "BUFFALO", "DOMINATOR", "FELON", "ORACLE" };
        private LHandle Pursuit;
        private enum States
        {
            Pursuit,
            OpenedFire
        }
        private States state;
        public override bool OnBeforeCalloutDisplayed()
        {
            Spawnpoint = spawnpointList[Handler.rnd.Next(spawnpointList.Length)];
            // The same offer rule as the other callouts: declined when the player is 2000 m or
            // more, or 100 m or less, away.
            if (Game.LocalPlayer.Character.DistanceTo(Spawnpoint) >= 2000f || Game.LocalPlayer.Character.DistanceTo(Spawnpoint) <= 100f)
            {
                Game.LogTrivial("[Unsafe Callouts] LOG: Too far away or too close to the callout spawnpoint. Aborting...");
                return false;
            }
            CalloutMessage = "Armed pursuit";
            CalloutPosition = Spawnpoint;
            Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.ArmedPursuit), Spawnpoint);
            return base.OnBeforeCalloutDisplayed();
        }
        public override bool OnCalloutAccepted()
        {
            state = States.Pursuit;
            if (Handler.isCIRunning)
            {
                CalloutInterfaceFunctions.SendCalloutDetails(this, "CODE 99", "");
            }
            Game.DisplayNotification("~b~Dispatch: ~s~Respond ~r~code 99.");
            SuspectVehicle = new Vehicle(models[Handler.rnd.Next(models.Length)], Spawnpoint)
            {
                IsPersistent = true,
                IsEngineOn = true
            };
            Suspect = new Ped(Spawnpoint)
            {
                IsPersistent = true,
                BlockPermanentEvents = true
            };
            // Seat -1 is the driver seat.
            Suspect.WarpIntoVehicle(SuspectVehicle, -1);
            Suspect.Inventory.GiveNewWeapon("WEAPON_PISTOL", -1, true);
            Suspect.Metadata.searchPed += ", ~r~a pistol~s~";
            // The pursuit is made at acceptance, so Pursuit is set in Process and End, and End
            // tests it without a null check.
            Pursuit = Functions.CreatePursuit();
            Functions.AddPedToPursuit(Pursuit, Suspect);
            Functions.SetPursuitIsActiveForPlayer(Pursuit, true);
            if (Handler.isUBRunning)
            {
                UltimateBackupFunctions.callPursuitBackup(false, false);
            }
            return base.OnCalloutAccepted();
        }
        public override void Process()
        {
            base.Process();
            // The suspect opens fire from his car once, when the player first comes within 50 m.
            if ((Game.LocalPlayer.Character.DistanceTo(Suspect) <= 50f) && state == States.Pursuit)
            {
                // The state changes before the native is called, so the shooting task and scanner
                // line are issued once however long the player stays within 50 m.
                state = States.OpenedFire;
                // The native is reached through the dynamic Natives object, so its name and
                // arguments are bound only at run time.
                dynamic TaskShoot = NativeFunction.Natives;
                TaskShoot.TASK_VEHICLE_SHOOT_AT_PED(Suspect, Game.LocalPlayer.Character, 5f);
                Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.ShotsFired_Officer), Game.LocalPlayer.Character.Position);
            }
            // With a pursuit always present, a pursuit that is no longer running ends the callout
            // as code 4.
            CalloutEnding.EndAtCode4(this, Suspect, Pursuit);
        }
        public override void End()
        {
            base.End();
            if (Functions.IsPursuitStillRunning(Pursuit)) { Functions.ForceEndPursuit(Pursuit); }
            if (Suspect.Exists()) { Suspect.Dismiss(); }
            if (SuspectVehicle.Exists()) { SuspectVehicle.Dismiss(); }
            Game.LogTrivial("[Unsafe Callouts] Armed Pursuit callout has been cleaned up.");
        }
    }
}
