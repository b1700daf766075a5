/*
 * Runs a callout with a wandering suspect carrying a machete, placed on acceptance at the spawn
 * point drawn at offer time, with a routed area circle there. Process moves from EnRoute to
 * OnScene when the player nears the suspect, swapping the circle for a blip on him. It then steps
 * a talk forward one line per interact-key press through counter. The fourth step draws one of
 * three endings: fight, flight or surrender. CalloutEnding.EndAtCode4 runs every tick, and End
 * releases what is left.
 */
using System.Drawing;
using Rage;
using LSPD_First_Response.Mod.API;
using LSPD_First_Response.Mod.Callouts;
using UnsafeCallouts.API;

namespace UnsafeCallouts.Callouts
{
    [CalloutInfo("[Unsafe Callouts] Person Carrying A Weapon", CalloutProbability.Medium)]
    public class PersonCarryingWeapon : Callout
    {
        private Ped Suspect;
        private Blip CalloutArea;
        private Blip SuspectBlip;
        private Vector3 Spawnpoint;
        private Vector3[] spawnpointList =
        {
            new Vector3(-1211.4f, -1559.8f, 4.6f),
            new Vector3(192.7f, -933.5f, 30.7f),
            new Vector3(-1183.6f, -1773.9f, 3.9f),
            new Vector3(1961.3f, 3740.2f, 32.3f)
        };
        /// <summary>
        /// Set only when the suspect runs at the end of the talk, so it stays null otherwise.
        /// </summary>
        private LHandle Pursuit;
        private enum States
        {
            EnRoute,
            OnScene
        }
        private States state;
        /// <summary>
        /// Starts at 0 and grows by one for each press that reaches a case.
        /// </summary>
        private int counter;
        public override bool OnBeforeCalloutDisplayed()
        {
            Spawnpoint = spawnpointList[Handler.rnd.Next(spawnpointList.Length)];
            if (Game.LocalPlayer.Character.DistanceTo(Spawnpoint) >= 2000f || Game.LocalPlayer.Character.DistanceTo(Spawnpoint) <= 100f)
            {
                Game.LogTrivial("[Unsafe Callouts] LOG: Too far away or too close to the callout spawnpoint. Aborting...");
                return false;
            }
            CalloutMessage = "Person carrying a weapon";
            CalloutPosition = Spawnpoint;
            Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.PersonCarryingAWeapon), Spawnpoint);
            return base.OnBeforeCalloutDisplayed();
        }
        public override bool OnCalloutAccepted()
        {
            state = States.EnRoute;
            if (Handler.isCIRunning)
            {
                CalloutInterfaceFunctions.SendCalloutDetails(this, "CODE 3", "");
            }
            Game.DisplayNotification("~b~Dispatch: ~s~Respond ~r~code 3.");
            Suspect = new Ped(Spawnpoint)
            {
                IsPersistent = true,
                BlockPermanentEvents = true
            };
            Suspect.Inventory.GiveNewWeapon("WEAPON_MACHETE", -1, true);
            Suspect.Metadata.searchPed += ", ~r~a machete~s~";
            // He wanders off, so the 30 m check in Process measures to him, not to the spawn
            // point. The circle stays until the player reaches him wherever he went.
            Suspect.Tasks.Wander();
            if (Handler.isSTPRunning)
            {
                StopThePedFunctions.setPedUnderDrugInfluence(Suspect, true);
            }
            // Radius 50 around where he spawned, with a route the player can follow.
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
                state = States.OnScene;
                CalloutArea.Delete();
                SuspectBlip = Suspect.AttachBlip();
                SuspectBlip.Color = Color.DarkOrange;
                Game.DisplayNotification("~b~Dispatch: ~s~Talk to the ~o~suspect.");
            }
            // Each press of the interact key within 5 m of the suspect moves the talk on by one
            // line. After case 4 the counter is 5, so later presses do nothing.
            if (state == States.OnScene && Game.IsKeyDown(Handler.InteractKey) && Game.LocalPlayer.Character.DistanceTo(Suspect) <= 5f)
            {
                // All three conditions must hold in the same tick: OnScene, the key down, and 5 m
                // or less. A press from farther away does not advance the talk.
                switch (counter)
                {
                    case 0:
                        // Clearing his tasks stops the wander, so he stays put while facing the
                        // player.
                        Suspect.Tasks.Clear();
                        Suspect.Face(Game.LocalPlayer.Character);
                        Game.DisplaySubtitle("~b~Player: ~s~Sir, put the machete down, right now!");
                        counter++;
                        break;
                    case 1:
                        Game.DisplaySubtitle("~o~Suspect: ~s~Why? They are all after me, I need it!");
                        counter++;
                        break;
                    case 2:
                        Game.DisplaySubtitle("~b~Player: ~s~Nobody is after you. Drop it and we can talk.");
                        counter++;
                        break;
                    case 3:
                        // Next(3) gives 0, 1 or 2: 0 attacks the player, 1 runs and 2 gives up.
                        int reaction = Handler.rnd.Next(3);
                        if (reaction == 0)
                        {
                            // Lets the game's own reactions drive him again before he is told to
                            // fight the player.
                            Suspect.BlockPermanentEvents = false;
                            Suspect.Tasks.FightAgainst(Game.LocalPlayer.Character);
                            Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.AssaultWithADeadlyWeapon), Game.LocalPlayer.Character.Position);
                        }
                        else if (reaction == 1)
                        {
                            // His blip goes and a new pursuit takes over. The Pursuit set here is
                            // what EndAtCode4 later checks.
                            SuspectBlip.Delete();
                            Pursuit = Functions.CreatePursuit();
                            Functions.AddPedToPursuit(Pursuit, Suspect);
                            Functions.SetPursuitIsActiveForPlayer(Pursuit, true);
                            Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.ResistingArrest), Game.LocalPlayer.Character.Position);
                        }
                        else
                        {
                            // He keeps his hands up facing the player, and the callout then ends
                            // only through EndAtCode4, for example by cuffing him.
                            Suspect.Tasks.PutHandsUp(-1, Game.LocalPlayer.Character);
                            Game.DisplayHelp("Deal with the ~y~situation ~s~as you see fit.");
                        }
                        counter++;
                        break;
                    case 4:
                        Game.DisplayHelp("No further speech.");
                        counter++;
                        break;
                }
            }
            // Runs every tick from acceptance, so the suspect can be cuffed or killed before any
            // talk.
            CalloutEnding.EndAtCode4(this, Suspect, Pursuit);
        }
        public override void End()
        {
            base.End();
            // Null unless he fled, hence the test.
            if (Pursuit != null && Functions.IsPursuitStillRunning(Pursuit)) { Functions.ForceEndPursuit(Pursuit); }
            if (Suspect.Exists()) { Suspect.Dismiss(); }
            if (SuspectBlip.Exists()) { SuspectBlip.Delete(); }
            if (CalloutArea.Exists()) { CalloutArea.Delete(); }
            Game.LogTrivial("[Unsafe Callouts] Person Carrying A Weapon callout has been cleaned up.");
        }
    }
}
