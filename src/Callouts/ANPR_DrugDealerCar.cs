/*
 * Runs a callout in which plate-reader hits track a drug dealer's car. The spawn point drawn when
 * the callout is offered is where the car and driver appear on acceptance, and Process moves a
 * state field from ANPR through Found to Pullover. In the ANPR state the map shows a search circle
 * and a hit marker that follow the car. Coming near swaps them for a blip on the driver, and a
 * traffic stop then either goes on or turns into a pursuit. CalloutEnding.EndAtCode4 runs at the
 * end of every tick, and End removes whatever the callout still holds.
 */
using System.Drawing;
using Rage;
using LSPD_First_Response.Mod.API;
using LSPD_First_Response.Mod.Callouts;
using UnsafeCallouts.Extensions;
using UnsafeCallouts.API;

namespace UnsafeCallouts.Callouts
{
    [CalloutInfo("[Unsafe Callouts] ANPR Hit Drug Dealer Car", CalloutProbability.Medium)]
    public class ANPR_DrugDealerCar : Callout
    {
        private Ped Suspect;
        private Vehicle SuspectVehicle;
        private Blip SuspectBlip;
        private Blip ANPRBlip;
        private Blip AreaBlip;
        /// <summary>
        /// Captured once at acceptance and repeated in every later hit notice, even though the
        /// car's colour is not read again.
        /// </summary>
        private string vehicleColor;
        private Vector3 Spawnpoint;
        /// <summary>
        /// The last reported hit position, from which Process measures how far the car has
        /// travelled.
        /// </summary>
        private Vector3 ANPRPosition;
        private Vector3[] spawnpointList =
        {
            new Vector3(-1034.2f, -1605.9f, 4.9f),
            new Vector3(126.5f, -1030.2f, 29.3f),
            new Vector3(-712.8f, -913.4f, 19.2f),
            new Vector3(1213.6f, -1389.7f, 35.2f)
        };
        private static Model[] models = new Model[] { "BALLER", "CAVALCADE", "PRIMO", "EMPEROR", "BUCCANEER" };
        /// <summary>
        /// Stays null unless the driver flees, and while it is null the pursuit check in EndAtCode4
        /// is skipped.
        /// </summary>
        private LHandle Pursuit;
        private enum States
        {
            ANPR,
            Found,
            Pullover
        }
        private States state;
        public override bool OnBeforeCalloutDisplayed()
        {
            // One of the four points is drawn. The offer is declined when the player is 2000 m or
            // more, or 100 m or less, away, so a player 1500 m off gets it and one 80 m off
            // doesn't.
            Spawnpoint = spawnpointList[Handler.rnd.Next(spawnpointList.Length)];
            if (Game.LocalPlayer.Character.DistanceTo(Spawnpoint) >= 2000f || Game.LocalPlayer.Character.DistanceTo(Spawnpoint) <= 100f)
            {
                Game.LogTrivial("[Unsafe Callouts] LOG: Too far away or too close to the callout spawnpoint. Aborting...");
                return false;
            }
            CalloutMessage = "ANPR hit on a drug dealer's car";
            CalloutPosition = Spawnpoint;
            Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.ANPR_DrugDealerCar), Spawnpoint);
            return base.OnBeforeCalloutDisplayed();
        }
        public override bool OnCalloutAccepted()
        {
            state = States.ANPR;
            if (Handler.isCIRunning)
            {
                CalloutInterfaceFunctions.SendCalloutDetails(this, "CODE 2", "");
            }
            Game.DisplayNotification("~b~Dispatch: ~s~Respond ~g~code 2.");
            // Car and driver both start at the spawn point, and the driver is seated before the
            // cruise task is given.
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
            Suspect.Tasks.CruiseWithVehicle(15f, VehicleDrivingFlags.FollowTraffic);
            // Both strings are appended to whatever search text the entities already carry.
            Suspect.Metadata.searchPed += ", ~r~a bag of cocaine~s~";
            SuspectVehicle.Metadata.searchVehicle += "~r~bags of cocaine and marijuana~s~";
            if (Handler.isSTPRunning)
            {
                StopThePedFunctions.setPedUnderDrugInfluence(Suspect, true);
                StopThePedFunctions.injectVehicleSearchItems(SuspectVehicle);
            }
            vehicleColor = SuspectVehicle.GetColors().PrimaryColorName;
            ANPRPosition = SuspectVehicle.Position;
            ANPRBlip = new Blip(ANPRPosition)
            {
                Color = Color.DarkOrange
            };
            // The search circle is centred away from the car, so the area contains the car without
            // marking its exact spot.
            AreaBlip = new Blip(ANPRPosition.Around(20f, 32.5f), 200f)
            {
                Color = Color.Yellow,
                Alpha = 0.6f
            };
            Game.DisplayNotification("~b~Dispatch: ~s~We've got an ~y~ANPR hit ~s~on the car of a known ~r~drug dealer.\nVehicle model: ~b~" +
                SuspectVehicle.Model.Name + "\n~s~License plate: ~b~" + SuspectVehicle.LicensePlate + "\n~s~Color: ~b~" + vehicleColor + "\n~s~Proceed with ~r~caution.");
            return base.OnCalloutAccepted();
        }
        public override void Process()
        {
            base.Process();
            // A new hit is reported each time the car is 190 m or more from the last reported
            // position, and the old blips give way to the new ones.
            if ((SuspectVehicle.Position.DistanceTo(ANPRPosition) >= 190f) && state == States.ANPR)
            {
                if (AreaBlip.Exists()) AreaBlip.Delete();
                if (ANPRBlip.Exists()) ANPRBlip.Delete();
                ANPRPosition = SuspectVehicle.Position;
                // Later hits use the offsets 10 and 15 instead of 20 and 32.5, with the same
                // radius of 200.
                AreaBlip = new Blip(ANPRPosition.Around(10f, 15f), 200f)
                {
                    Color = Color.Yellow,
                    Alpha = 0.6f
                };
                ANPRBlip = new Blip(ANPRPosition)
                {
                    Color = Color.DarkOrange
                };
                Game.DisplayNotification("~y~ANPR Hit Information\n~s~Vehicle model: ~b~" + SuspectVehicle.Model.Name + "\n~s~License plate: ~b~" + SuspectVehicle.LicensePlate + "\n~s~Color: ~b~" + vehicleColor);
            }
            // Distance is to the car, not the driver. This check runs after the re-report, so a
            // hit and the finding can fall in the same tick, and the finding then deletes the
            // fresh blips.
            if ((Game.LocalPlayer.Character.DistanceTo(SuspectVehicle) <= 25f) && state == States.ANPR)
            {
                state = States.Found;
                ANPRBlip.Delete();
                AreaBlip.Delete();
                SuspectBlip = Suspect.AttachBlip();
                SuspectBlip.Color = Color.DarkOrange;
                Game.DisplaySubtitle("~b~Dispatch: ~s~Perform a traffic stop on the ~o~suspect.");
            }
            // Moves on only once the car has been found. Any traffic stop the player is making
            // counts, not only one on this car.
            if (Functions.IsPlayerPerformingPullover() && state == States.Found)
            {
                state = States.Pullover;
                // Next(2) gives 0 or 1: on 0 the dealer stops and the traffic stop goes on as the
                // player's own, on 1 he flees.
                if (Handler.rnd.Next(2) == 1)
                {
                    // Ends the player's stop, removes the driver's blip and puts him alone in a
                    // new pursuit that is active for the player.
                    Functions.ForceEndCurrentPullover();
                    SuspectBlip.Delete();
                    Pursuit = Functions.CreatePursuit();
                    Functions.AddPedToPursuit(Pursuit, Suspect);
                    Functions.SetPursuitIsActiveForPlayer(Pursuit, true);
                    Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.ResistingArrest), Game.LocalPlayer.Character.Position);
                }
            }
            // Runs every tick in all three states, so cuffing or killing the driver, or the end
            // key, ends the callout even before he is found.
            CalloutEnding.EndAtCode4(this, Suspect, Pursuit);
        }
        public override void End()
        {
            base.End();
            // Tested for null because a pursuit exists only if the driver fled.
            if (Pursuit != null && Functions.IsPursuitStillRunning(Pursuit)) { Functions.ForceEndPursuit(Pursuit); }
            if (Suspect.Exists()) { Suspect.Dismiss(); }
            if (SuspectVehicle.Exists()) { SuspectVehicle.Dismiss(); }
            if (SuspectBlip.Exists()) { SuspectBlip.Delete(); }
            if (ANPRBlip.Exists()) { ANPRBlip.Delete(); }
            if (AreaBlip.Exists()) { AreaBlip.Delete(); }
            Game.LogTrivial("[Unsafe Callouts] ANPR Hit Drug Dealer Car callout has been cleaned up.");
        }
    }
}
