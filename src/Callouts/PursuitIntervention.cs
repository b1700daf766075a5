/*
 * Sets up a chase the player is sent to join: a random driver in one of five car models, followed
 * by one patrol car, at one of four fixed points. OnBeforeCalloutDisplayed draws the point and
 * withholds the callout when the player is too near or too far. OnCalloutAccepted spawns the four
 * entities and builds an LSPDFR pursuit holding both peds, with the player in it. The fields carry
 * these entities and the pursuit handle on to Process, which passes the suspect and pursuit to
 * CalloutEnding.EndAtCode4, and to End, which stops the pursuit and dismisses them.
 */
using Rage;
using LSPD_First_Response.Mod.API;
using LSPD_First_Response.Mod.Callouts;
using UnsafeCallouts.API;

namespace UnsafeCallouts.Callouts
{
    [CalloutInfo("[Unsafe Callouts] Pursuit Intervention", CalloutProbability.Medium)]
    public class PursuitIntervention : Callout
    {
        private Ped Suspect;
        private Ped Officer;
        private Vehicle SuspectVehicle;
        private Vehicle PoliceVehicle;
        private Vector3 Spawnpoint;
        private Vector3[] spawnpointList =
        {
            new Vector3(240.1f, -862.5f, 29.7f),
            new Vector3(-44.9f, -1757.3f, 29.4f),
            new Vector3(1696.8f, 3595.1f, 35.4f),
            new Vector3(-276.5f, 6062.9f, 31.5f)
        };
        private static Model[] models = new Model[] { "GAUNTLET", "BANSHEE", "JESTER", "COMET2", "SCHAFTER2" };
        private LHandle Pursuit;
        public override bool OnBeforeCalloutDisplayed()
        {
            Spawnpoint = spawnpointList[Handler.rnd.Next(spawnpointList.Length)];
            // A point 150 units away lets the callout through, while one 50 or 2500 units away
            // returns false, and LSPDFR then does not offer it.
            if (Game.LocalPlayer.Character.DistanceTo(Spawnpoint) >= 2000f || Game.LocalPlayer.Character.DistanceTo(Spawnpoint) <= 100f)
            {
                Game.LogTrivial("[Unsafe Callouts] LOG: Too far away or too close to the callout spawnpoint. Aborting...");
                return false;
            }
            CalloutMessage = "Pursuit intervention";
            CalloutPosition = Spawnpoint;
            Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.PursuitIntervention), Spawnpoint);
            return base.OnBeforeCalloutDisplayed();
        }
        public override bool OnCalloutAccepted()
        {
            if (Handler.isCIRunning)
            {
                CalloutInterfaceFunctions.SendCalloutDetails(this, "CODE 3", "");
            }
            Game.DisplayNotification("~b~Dispatch: ~s~Respond ~r~code 3.~s~ A unit needs help with its ~r~pursuit.");
            // Persistence keeps the game from removing the car, driver, patrol car and officer
            // while the callout runs; End dismisses each of them again.
            SuspectVehicle = new Vehicle(models[Handler.rnd.Next(models.Length)], Spawnpoint)
            {
                IsPersistent = true,
                IsEngineOn = true
            };
            // This keeps the suspect from reacting to world events by itself; the officer gets no
            // such block.
            Suspect = new Ped(Spawnpoint)
            {
                IsPersistent = true,
                BlockPermanentEvents = true
            };
            // Seat -1 is the driver's seat.
            Suspect.WarpIntoVehicle(SuspectVehicle, -1);
            // The unit in pursuit follows 10 m behind the suspect's car.
            PoliceVehicle = new Vehicle("POLICE", SuspectVehicle.GetOffsetPositionFront(-10f))
            {
                IsPersistent = true,
                IsEngineOn = true
            };
            Officer = new Ped("S_M_Y_COP_01", PoliceVehicle.Position, 0f)
            {
                IsPersistent = true
            };
            Officer.WarpIntoVehicle(PoliceVehicle, -1);
            // The suspect joins as the pursued ped and the officer as a chasing cop before the
            // pursuit is opened to the player; the handle is kept for Process and End.
            Pursuit = Functions.CreatePursuit();
            Functions.AddPedToPursuit(Pursuit, Suspect);
            Functions.AddCopToPursuit(Pursuit, Officer);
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
            CalloutEnding.EndAtCode4(this, Suspect, Pursuit);
        }
        /// <summary>
        /// The police unit is handed back to the game together with the suspect.
        /// </summary>
        public override void End()
        {
            base.End();
            // The pursuit is forced to end only while it still runs, and each entity is dismissed
            // only if it still exists, since a ped or car may already be gone.
            if (Functions.IsPursuitStillRunning(Pursuit)) { Functions.ForceEndPursuit(Pursuit); }
            if (Suspect.Exists()) { Suspect.Dismiss(); }
            if (SuspectVehicle.Exists()) { SuspectVehicle.Dismiss(); }
            if (Officer.Exists()) { Officer.Dismiss(); }
            if (PoliceVehicle.Exists()) { PoliceVehicle.Dismiss(); }
            Game.LogTrivial("[Unsafe Callouts] Pursuit Intervention callout has been cleaned up.");
        }
    }
}
