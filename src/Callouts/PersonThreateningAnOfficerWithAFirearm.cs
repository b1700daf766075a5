/*
 * Runs a callout in which an armed suspect holds an officer at gunpoint beside the officer's car,
 * all placed from the spawn point drawn at offer time. While the player is en route, a routed area
 * circle marks the scene. When the player first comes within 30 m of the suspect, the circle goes
 * and one of four reactions is drawn, once. CalloutEnding.EndAtCode4 checks for the end every
 * tick.
 */
using System.Drawing;
using Rage;
using LSPD_First_Response.Mod.API;
using LSPD_First_Response.Mod.Callouts;
using UnsafeCallouts.API;

namespace UnsafeCallouts.Callouts
{
    [CalloutInfo("[Unsafe Callouts] Person Threatening An Officer With A Firearm", CalloutProbability.Medium)]
    public class PersonThreateningAnOfficerWithAFirearm : Callout
    {
        private Ped Suspect;
        /// <summary>
        /// Set only at acceptance and dismissed only in End.
        /// </summary>
        private Ped Officer;
        private Vehicle PoliceVehicle;
        private Blip CalloutArea;
        private Vector3 Spawnpoint;
        private Vector3[] spawnpointList =
        {
            new Vector3(-617.3f, -1088.6f, 22.3f),
            new Vector3(362.4f, -583.7f, 28.8f),
            new Vector3(-1472.5f, -385.2f, 38.9f),
            new Vector3(856.1f, -2125.8f, 30.4f)
        };
        /// <summary>
        /// Set only when reaction 2 makes the suspect flee, and null otherwise.
        /// </summary>
        private LHandle Pursuit;
        private enum States
        {
            EnRoute,
            OnScene
        }
        private States state;
        public override bool OnBeforeCalloutDisplayed()
        {
            Spawnpoint = spawnpointList[Handler.rnd.Next(spawnpointList.Length)];
            if (Game.LocalPlayer.Character.DistanceTo(Spawnpoint) >= 2000f || Game.LocalPlayer.Character.DistanceTo(Spawnpoint) <= 100f)
            {
                Game.LogTrivial("[Unsafe Callouts] LOG: Too far away or too close to the callout spawnpoint. Aborting...");
                return false;
            }
            CalloutMessage = "Person threatening an officer with a firearm";
            CalloutPosition = Spawnpoint;
            Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.PersonThreateningAnOfficerWithAFirearm), Spawnpoint);
            return base.OnBeforeCalloutDisplayed();
        }
        public override bool OnCalloutAccepted()
        {
            state = States.EnRoute;
            if (Handler.isCIRunning)
            {
                CalloutInterfaceFunctions.SendCalloutDetails(this, "CODE 99", "");
            }
            Game.DisplayNotification("~b~Dispatch: ~s~Respond ~r~code 99.");
            PoliceVehicle = new Vehicle("POLICE", Spawnpoint)
            {
                IsPersistent = true
            };
            // The officer stands 3 m in front of his car and the suspect 6 m in front of him.
            Officer = new Ped("S_M_Y_COP_01", PoliceVehicle.GetOffsetPositionFront(3f), 0f)
            {
                IsPersistent = true,
                BlockPermanentEvents = true
            };
            Suspect = new Ped(Officer.GetOffsetPositionFront(6f))
            {
                IsPersistent = true,
                BlockPermanentEvents = true
            };
            Suspect.Inventory.GiveNewWeapon("WEAPON_PISTOL", -1, true);
            Suspect.Metadata.searchPed += ", ~r~a pistol~s~";
            // The two face each other before the suspect is told to aim at the officer.
            Officer.Face(Suspect);
            Suspect.Face(Officer);
            Suspect.Tasks.AimWeaponAt(Officer, -1);
            // Centred on the spawn point, where the car stands, and routed for the player.
            CalloutArea = new Blip(Spawnpoint, 50f)
            {
                Color = Color.Yellow,
                Alpha = 0.6f,
                IsRouteEnabled = true
            };
            return base.OnCalloutAccepted();
        }
        public override void Process()
        {
            base.Process();
            if ((Game.LocalPlayer.Character.DistanceTo(Suspect) <= 30f) && state == States.EnRoute)
            {
                // The state changes first, so the reaction is drawn only once however long the
                // player stays within 30 m.
                state = States.OnScene;
                CalloutArea.Delete();
                // Next(4) gives 0 to 3: 0 shoots the officer, 1 turns on the player, 2 flees and
                // 3 gives up.
                int reaction = Handler.rnd.Next(4);
                if (reaction == 0)
                {
                    // Unlike the machete callout, BlockPermanentEvents stays set here while he
                    // fights.
                    Suspect.Tasks.FightAgainst(Officer);
                    Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.AssaultOnAPoliceOfficer), Game.LocalPlayer.Character.Position);
                }
                else if (reaction == 1)
                {
                    Suspect.Tasks.FightAgainst(Game.LocalPlayer.Character);
                    Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.ShotsFired_Officer), Game.LocalPlayer.Character.Position);
                }
                else if (reaction == 2)
                {
                    // Only this branch sets Pursuit, so only here can a finished pursuit end the
                    // callout.
                    Pursuit = Functions.CreatePursuit();
                    Functions.AddPedToPursuit(Pursuit, Suspect);
                    Functions.SetPursuitIsActiveForPlayer(Pursuit, true);
                    Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.ResistingArrest), Game.LocalPlayer.Character.Position);
                }
                else
                {
                    // While his hands are up the suspect faces the player, not the officer.
                    Suspect.Tasks.PutHandsUp(-1, Game.LocalPlayer.Character);
                    Game.DisplayHelp("Deal with the ~y~situation ~s~as you see fit.");
                }
            }
            // The officer's death does not end the callout. Only the suspect's state, a finished
            // pursuit, the end key or the player's death do.
            CalloutEnding.EndAtCode4(this, Suspect, Pursuit);
        }
        /// <summary>
        /// The officer and his car are handed back to the game together with the suspect.
        /// </summary>
        public override void End()
        {
            base.End();
            // Null unless reaction 2 was drawn, hence the test.
            if (Pursuit != null && Functions.IsPursuitStillRunning(Pursuit)) { Functions.ForceEndPursuit(Pursuit); }
            if (Suspect.Exists()) { Suspect.Dismiss(); }
            if (Officer.Exists()) { Officer.Dismiss(); }
            if (PoliceVehicle.Exists()) { PoliceVehicle.Dismiss(); }
            if (CalloutArea.Exists()) { CalloutArea.Delete(); }
            Game.LogTrivial("[Unsafe Callouts] Person Threatening An Officer With A Firearm callout has been cleaned up.");
        }
    }
}
