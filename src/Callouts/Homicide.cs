/*
 * Runs a homicide callout as a state machine. At acceptance it spawns a dead victim at a random
 * scene, a caller nearby and an armed suspect held at the world origin. Process is then polled
 * each tick and moves `state` forward on player distance and key presses. The steps are: reach the
 * scene, talk to the caller to get the plate, wait for an ANPR hit, track the suspect's refreshed
 * position, close in, then start a pursuit on the traffic stop. A background fiber also writes
 * `state`, and End removes whatever the path created.
 */
using System.Drawing;
using Rage;
using Rage.Native;
using LSPD_First_Response.Mod.API;
using LSPD_First_Response.Mod.Callouts;
using UnsafeCallouts.Extensions;
using UnsafeCallouts.API;

namespace UnsafeCallouts.Callouts
{
    /// <summary>
    /// Registers the callout with LSPDFR under this display name at medium probability.
    /// </summary>
    [CalloutInfo("[Unsafe Callouts] Homicide", CalloutProbability.Medium)]
    public class Homicide : Callout
    {
        private Ped DeadVictim;
        private Ped Caller;
        private Ped Suspect;
        private Blip CalloutArea;
        private Blip CallerBlip;
        private Blip SuspectBlip;
        private Blip ANPRBlip;
        private Blip AreaBlip;
        private Vehicle SuspectVehicle;
        private string vehicleColor;
        private Vector3 Spawnpoint;
        private Vector3 ANPRPosition;
        /// <summary>
        /// Candidate scene positions; one is chosen per offer, with no retry if it fails the
        /// distance check.
        /// </summary>
        private Vector3[] spawnpointList =
        {
            new Vector3(-1106.075f, -1508.588f, 4.634084f),
            new Vector3(477.4552f, -1777.36f, 28.66867f),
            new Vector3(2615.702f, 3269.381f, 55.24496f),
            new Vector3(-1602.729f, -364.0976f, 45.63877f),
            new Vector3(1307.391f, -536.3198f, 71.23167f),
            new Vector3(41.3629f, 3662.323f, 39.58939f),
            new Vector3(-214.4974f, 6403.748f, 31.6163f),
            new Vector3(2425.716f, 4973.799f, 46.04173f),
            new Vector3(-1360.427f, 554.5764f, 129.2761f),
            new Vector3(-59f, 1959f, 190.1862f)
        };
        private LHandle Pursuit;
        /// <summary>
        /// Stages advance in declaration order; Process gates each step on the current value.
        /// </summary>
        private enum States
        {
            Accepted,
            EnRoute,
            OnScene,
            SearchingForSuspect,
            ANPR,
            Found,
            Pullover
        }
        private States state;
        /// <summary>
        /// Index of the next dialogue line with the caller; it stops advancing after the fifth
        /// line.
        /// </summary>
        private int counter;
        /// <summary>
        /// Form of address for the caller, chosen from the caller's sex at acceptance.
        /// </summary>
        private string gender;
        /// <summary>
        /// Suspect vehicle pool; repeated names such as SULTAN or F620 are drawn proportionally
        /// more often.
        /// </summary>
        private static Model[] models = new Model[]
        {
            "DUKES", "BALLER", "BALLER2", "BISON", "BISON2", "BJXL", "CAVALCADE", "CHEETAH", "COGCABRIO",
            "ASEA", "ADDER", "FELON", "FELON2", "ZENTORNO", "WARRENER", "RAPIDGT", "INTRUDER", "FELTZER2",
            "FQ2", "RANCHERXL", "REBEL", "SCHWARZER", "COQUETTE", "CARBONIZZARE", "EMPEROR", "SULTAN", "EXEMPLAR",
            "MASSACRO", "DOMINATOR", "ASTEROPE", "PRAIRIE", "NINEF", "WASHINGTON", "CHINO", "CASCO", "INFERNUS",
            "ZTYPE", "DILETTANTE", "VIRGO", "F620", "PRIMO", "SULTAN", "EXEMPLAR", "F620", "FELON2", "FELON",
            "SENTINEL", "WINDSOR", "DOMINATOR", "DUKES", "GAUNTLET", "VIRGO", "ADDER", "BUFFALO", "ZENTORNO",
            "MASSACRO"
        };
        /// <summary>
        /// Set once a pursuit handle exists, so Process only asks about `Pursuit` after it was
        /// assigned.
        /// </summary>
        private bool pursuitCreated;
        public override bool OnBeforeCalloutDisplayed()
        {
            Spawnpoint = spawnpointList[Handler.rnd.Next(spawnpointList.Length)]; // Set a spawnpoint for callout.
            // Check player's distance to callout.
            if (Game.LocalPlayer.Character.DistanceTo(Spawnpoint) >= 2000f || Game.LocalPlayer.Character.DistanceTo(Spawnpoint) <= 100f)
            {
                // Returning false stops the callout from being offered, e.g. a point 50 or 2500
                // units away; a point 1500 units away passes.
                Game.LogTrivial("[Unsafe Callouts] LOG: Too far away or too close to the callout spawnpoint. Aborting...");
                return false;
            }
            else
            {
                this.CalloutMessage = "Homicide";
                this.CalloutPosition = Spawnpoint;
                Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.Homicide), Spawnpoint);
                return base.OnBeforeCalloutDisplayed();
            }
        }
        public override bool OnCalloutAccepted()
        {
            state = States.Accepted;
            if (Handler.isCIRunning)
            {
                CalloutInterfaceFunctions.SendCalloutDetails(this, "CODE 3", "");
            }
            // Everything below spawns only on acceptance, so a rejected or ignored offer creates
            // no entities.
            Game.DisplayNotification("~b~Dispatch: ~s~Respond ~r~code 3.");
            // Health 0 spawns the victim already dead at the scene point.
            DeadVictim = new Ped(Spawnpoint)
            {
                IsPersistent = true,
                BlockPermanentEvents = true,
                Health = 0
            };
            // A negative front offset puts the caller 2.5 units behind the victim, so the caller
            // is always within 7.5 units of the scene point.
            Caller = new Ped(DeadVictim.GetOffsetPositionFront(-2.5f))
            {
                IsPersistent = true,
                BlockPermanentEvents = true
            };
            if (Caller.IsFemale)
            {
                gender = "ma'am";
            }
            else
            {
                gender = "sir";
            }
            // A 50-unit yellow area with a GPS route guides the player until arrival, when it is
            // deleted.
            CalloutArea = new Blip(Spawnpoint, 50f)
            {
                Color = Color.Yellow,
                Alpha = 0.6f,
                IsRouteEnabled = true
            };
            // The suspect waits at the world origin until the ANPR step warps it into the vehicle.
            Suspect = new Ped(Vector3.Zero)
            {
                IsPersistent = true,
                BlockPermanentEvents = true
            };
            Suspect.Inventory.GiveNewWeapon("WEAPON_PISTOL", -1, false);
            Suspect.Inventory.GiveNewWeapon("WEAPON_KNIFE", -1, false);
            // Appends the weapons just given to the suspect's searchPed metadata text.
            Suspect.Metadata.searchPed += ", ~r~a pistol, a knife~s~";
            return base.OnCalloutAccepted();
        }
        public override void Process()
        {
            base.Process();
            // State: Accepted
            if ((Game.LocalPlayer.Character.Position.DistanceTo(Spawnpoint) <= 45f) && (state == States.Accepted))
            {
                state = States.EnRoute;
                Game.DisplayNotification("~b~Dispatch: ~s~Take a statement from the caller.");
            }

            // State: EnRoute
            if ((Game.LocalPlayer.Character.Position.DistanceTo(Spawnpoint) <= 45f) && (state == States.EnRoute))
            {
                state = States.OnScene;
                // The vehicle is placed on the nearest street to a point 550 to 800 units from the
                // scene, keeping it out of sight of the player.
                SuspectVehicle = new Vehicle(models[Handler.rnd.Next(models.Length)], World.GetNextPositionOnStreet(Spawnpoint.Around(550f, 800f)))
                {
                    IsPersistent = true,
                    IsEngineOn = true,
                    PrimaryColor = Color.Black
                };
                // The color name is read back once and reused in every ANPR notification.
                vehicleColor = SuspectVehicle.GetColors().PrimaryColorName;
                CalloutArea.Delete();
                CallerBlip = Caller.AttachBlip();
                CallerBlip.Color = Color.DarkOrange;
                Caller.Face(Game.LocalPlayer.Character);
            }

            // State: OnScene
            if ((Game.LocalPlayer.Character.DistanceTo(Caller) <= 5f) && Game.IsKeyDown(Handler.InteractKey))
            {
                // Each key press shows one line; after case 4 the counter is 5 and further presses
                // do nothing.
                switch (counter)
                {
                    case 0:
                        Game.DisplaySubtitle("~b~Player: ~s~Hello " + gender + ", can you tell me what happened?");
                        counter++;
                        break;
                    case 1:
                        Game.DisplaySubtitle("~o~Caller: ~s~Officer, I was just walking home when I saw a man killing this person. Then he just drove away!");
                        counter++;
                        break;
                    case 2:
                        Game.DisplaySubtitle("~b~Player: ~s~Can you remember the license plate of the car?");
                        counter++;
                        break;
                    case 3:
                        Game.DisplaySubtitle("~o~Caller: ~s~Actually I took a picture of the car! The license plate is: ~b~" + SuspectVehicle.LicensePlate);
                        counter++;
                        break;
                    case 4:
                        Game.DisplaySubtitle("~b~Player: ~s~Dispatch please issue license plate ~b~" + SuspectVehicle.LicensePlate + " ~s~into ANPR database.");
                        counter++;
                        // The delay runs on its own fiber so Process keeps ticking; after 10
                        // seconds it sets SearchingForSuspect, which the next Process tick picks
                        // up.
                        GameFiber.StartNew(delegate
                        {
                            Game.DisplayNotification("~b~Dispatch: ~s~Issuing license plate ~b~" + SuspectVehicle.LicensePlate + " ~s~into ANPR database.\nPlease wait for ~y~ANPR hit.");
                            GameFiber.Wait(10000);
                            state = States.SearchingForSuspect;
                        });
                        break;
                }
            }

            // State: SearchingForSuspect
            if (state == States.SearchingForSuspect)
            {
                // Moving to ANPR right away keeps this setup to a single pass.
                state = States.ANPR;
                if (CallerBlip.Exists()) CallerBlip.Delete();
                Suspect.WarpIntoVehicle(SuspectVehicle, -1);
                Suspect.Tasks.CruiseWithVehicle(20f, VehicleDrivingFlags.FollowTraffic);
                ANPRPosition = Suspect.Position;
                ANPRBlip = new Blip(ANPRPosition)
                {
                    Color = Color.DarkOrange
                };
                // The 200-unit search circle is centered 20 to 32.5 units away from the suspect,
                // so its middle does not give the exact position.
                AreaBlip = new Blip(Suspect.Position.Around(20f, 32.5f), 200f)
                {
                    Color = Color.Yellow,
                    Alpha = 0.6f
                };
                Game.DisplayNotification("~b~Dispatch: ~s~We've got a possible ~y~ANPR hit ~s~on the suspect vehicle.\nVehicle model: ~b~" +
                    SuspectVehicle.Model.Name + "\n~s~License plate: ~b~" + SuspectVehicle.LicensePlate + "\n~s~Color: ~b~" + vehicleColor + "\n~s~Proceed with ~r~caution."
                    );
                Functions.PlayScannerAudioUsingPosition(Scanner.Report(Scanner.ReportType.WeHave) + " CRIME_SUSPECT_ON_THE_RUN_01 IN_OR_ON_POSITION", Suspect.Position);

            }
            // Refreshes the hit once the suspect is 190 or more units from the last reported
            // point, e.g. after driving 200 units, and resets the reference to the new position.
            if ((Suspect.Position.DistanceTo(ANPRPosition) >= 190f) && state == States.ANPR)
            {
                if (AreaBlip.Exists()) AreaBlip.Delete();
                if (ANPRBlip.Exists()) ANPRBlip.Delete();
                ANPRPosition = Suspect.Position;
                AreaBlip = new Blip(ANPRPosition.Around(10f, 15f), 200f)
                {
                    Color = Color.Yellow,
                    Alpha = 0.6f
                };
                ANPRBlip = new Blip(Suspect.Position)
                {
                    Color = Color.DarkOrange
                };
                Game.DisplayNotification("~y~ANPR Hit Information\n~s~Vehicle model: ~b~" + SuspectVehicle.Model.Name + "\n~s~License plate: ~b~" + SuspectVehicle.LicensePlate + "\n~s~Color: ~b~" + vehicleColor);
                Functions.PlayScannerAudioUsingPosition(Scanner.Report(Scanner.ReportType.WeHave) + " CRIME_SUSPECT_ON_THE_RUN_01 IN_OR_ON_POSITION", Suspect.Position);
            }
            // Within 25 units the approximate blips give way to a blip on the suspect itself.
            if ((Game.LocalPlayer.Character.Position.DistanceTo(Suspect.Position) <= 25f) && state == States.ANPR)
            {
                state = States.Found;
                ANPRBlip.Delete();
                AreaBlip.Delete();
                SuspectBlip = Suspect.AttachBlip();
                SuspectBlip.Color = Color.DarkOrange;
                Game.DisplaySubtitle("~b~Dispatch: ~s~Perform a traffic stop on the ~o~suspect.");
            }
            // State: Found The Suspect
            if (Functions.IsPlayerPerformingPullover() && state == States.Found)
            {
                // The player's pullover is ended at once, and the callout's own pursuit takes
                // over.
                Functions.ForceEndCurrentPullover();
                state = States.Pullover;
                // Next(5) yields 0 to 4: values 0 to 2 lead to a fight (3 in 5), values 3 and 4 to
                // a flight (2 in 5).
                int situations = Handler.rnd.Next(5);
                if (situations < 3)
                {
                    SituationFight();
                }
                else
                {
                    SituationFlee();
                }
            }
            // Once a pursuit was started, the callout ends as soon as LSPDFR reports it no longer
            // running.
            if (pursuitCreated && !Functions.IsPursuitStillRunning(Pursuit))
            {
                Functions.PlayScannerAudio(Scanner.Code4(Scanner.Code4Type.Code4));
                Game.DisplayNotification("~b~Dispatch: ~s~Scene is ~g~code 4.");
                this.End();
            }
            else if ((Game.IsKeyDown(Handler.EndCalloutKey) || Suspect.IsDead) || Game.LocalPlayer.Character.IsDead)
            {
                Functions.PlayScannerAudio(Scanner.Code4(Scanner.Code4Type.Code4));
                Game.DisplayNotification("~b~Dispatch: ~s~Scene is ~g~code 4.");
                this.End();
            }
        }

        /// <summary>
        /// Base cleanup runs first. Then the suspect and vehicle are dismissed instead of deleted,
        /// while the caller, victim and all blips are deleted. Each is checked with Exists, since
        /// some blips are created only on later stages.
        /// </summary>
        public override void End()
        {
            base.End();
            if (Suspect.Exists()) { Suspect.Dismiss(); }
            if (SuspectBlip.Exists()) { SuspectBlip.Delete(); }
            if (ANPRBlip.Exists()) { ANPRBlip.Delete(); }
            if (AreaBlip.Exists()) { AreaBlip.Delete(); }
            if (SuspectVehicle.Exists()) { SuspectVehicle.Dismiss(); }
            if (Caller.Exists()) { Caller.Delete(); }
            if (CallerBlip.Exists()) { CallerBlip.Delete(); }
            if (DeadVictim.Exists()) { DeadVictim.Delete(); }
            if (CalloutArea.Exists()) { CalloutArea.Delete(); }
            Game.LogTrivial("[Unsafe Callouts] Homicide callout has been cleaned up.");
        }
        /// <summary>
        /// Both situations build the same pursuit; this one also tasks the suspect to shoot at the
        /// player from the vehicle.
        /// </summary>
        private void SituationFight()
        {
            Pursuit = Functions.CreatePursuit();
            Functions.AddPedToPursuit(Pursuit, Suspect);
            Functions.SetPursuitIsActiveForPlayer(Pursuit, true);
            pursuitCreated = true;
            // The suspect's own blip is removed once it is part of the pursuit.
            SuspectBlip.Delete();
            // Issues the native vehicle-shoot task against the player character with 5 as its last
            // argument.
            NativeFunction.Natives.TASK_VEHICLE_SHOOT_AT_PED(Suspect, Game.LocalPlayer.Character, 5f);
            Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.ShotsFired_Officer), Game.LocalPlayer.Character.Position);
        }
        /// <summary>
        /// Same pursuit setup as SituationFight but without the shooting task, so the suspect only
        /// flees.
        /// </summary>
        private void SituationFlee()
        {
            SuspectBlip.Delete();
            Pursuit = Functions.CreatePursuit();
            Functions.AddPedToPursuit(Pursuit, Suspect);
            Functions.SetPursuitIsActiveForPlayer(Pursuit, true);
            pursuitCreated = true;
            // Scanner audio plays at the player's position, not the suspect's.
            Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.ResistingArrest), Game.LocalPlayer.Character.Position);
        }
    }
}
