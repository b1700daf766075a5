/*
 * Runs an LSPDFR callout in which a suspect and a bouncer argue at one of three fixed nightclub
 * spots. OnBeforeCalloutDisplayed picks the spot and may refuse the callout. OnCalloutAccepted
 * spawns both peds, a route blip and mutually hostile relationship groups. Process then runs every
 * tick as a small state machine driven by the player's distance: on arrival a random roll starts a
 * fight, a shooting or a talk driven by the interact key, and any of these can create a pursuit.
 * Process calls End when the suspect is cuffed or dead, the pursuit ends, the end key is pressed
 * or the player dies, and End restores the player's group and releases what was spawned.
 */
using System.Drawing;
using LSPD_First_Response.Mod.API;
using LSPD_First_Response.Mod.Callouts;
using Rage;
using UnsafeCallouts.API;

namespace UnsafeCallouts.Callouts
{
    [CalloutInfo("[Unsafe Callouts] Nightclub Disagreement", CalloutProbability.Medium)]
    public class Disagreement : Callout
    {
        /// <summary>
        /// Candidate scenes; one is drawn at random for each offer, with no second draw if it is
        /// out of range.
        /// </summary>
        Vector3[] CalloutSpawnpoints = new Vector3[]
        {
            new Vector3(-1393.078f, -586.5645f, 30.25532f),
            new Vector3(-556.0737f, 272.2332f, 83.01802f),
            new Vector3(128.19f, -1306.524f, 29.21456f),
        };
        Ped Bouncer;
        Ped Suspect;
        Blip CalloutAreaBlip;
        Vector3 Spawnpoint;
        LHandle Pursuit;
        RelationshipGroup suspect = new RelationshipGroup("SUSPECT");
        RelationshipGroup enemy = new RelationshipGroup("ENEMY");
        /// <summary>
        /// Moves only forward: Accepted to EnRoute at 50 units, then EnRoute to OnScene at 30
        /// units. Both checks run in the same tick, so a player already within 30 units passes
        /// through both in one call.
        /// </summary>
        States state;
        enum States
        {
            Accepted,
            EnRoute,
            OnScene,
        };
        /// <summary>
        /// Set wherever a pursuit is created; the end check reads Pursuit only when this is true.
        /// </summary>
        bool pursuitCreated = false;
        /// <summary>
        /// Latches so the suspect's pursuit AI is switched back on only once.
        /// </summary>
        bool bouncerDead = false;
        /// <summary>
        /// True while the talk scenario accepts key presses.
        /// </summary>
        bool waitForOfficer = false;
        /// <summary>
        /// Index of the next dialogue step, 0 to 4.
        /// </summary>
        int counter = 0;
        public override bool OnBeforeCalloutDisplayed()
        {
            Spawnpoint = CalloutSpawnpoints[Handler.rnd.Next(CalloutSpawnpoints.Length)];

            // Refuses the offer when the drawn spot is 2000 or more units away or within 100; at
            // 150 units it goes ahead, at 80 it returns false.
            if (Game.LocalPlayer.Character.DistanceTo(Spawnpoint) >= 2000f || Game.LocalPlayer.Character.DistanceTo(Spawnpoint) <= 100f)
                return false;

            ShowCalloutAreaBlipBeforeAccepting(Spawnpoint, 25f);
            CalloutMessage = "Disagreement at the nightclub.";
            CalloutPosition = Spawnpoint;
            Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.Disagreement), Spawnpoint);
            return base.OnBeforeCalloutDisplayed();
        }
        public override bool OnCalloutAccepted()
        {
            state = States.Accepted;

            if (Handler.isCIRunning)
            {
                CalloutInterfaceFunctions.SendCalloutDetails(this, "CODE 2", "");
                CalloutInterfaceFunctions.SendMessage(this, "Citizens report a disagreement at the nightclub between bouncer and a visitor of the nightclub. Find out what's the issue.");
            }

            // The player is placed in the bouncer's group, so the suspect, who hates that group,
            // treats the player as a target too. End puts him back in the player group.
            Game.LocalPlayer.Character.RelationshipGroup = "ENEMY";

            // The suspect appears within 2 units of the spot, and the bouncer is placed 1.8 units
            // in front of him, so the suspect must be created first.
            Suspect = new Ped(Spawnpoint.Around(0f, 2f))
            { 
                IsPersistent = true,
                BlockPermanentEvents = true,
                Health = 200,
            };
            Bouncer = new Ped("S_M_M_BOUNCER_01", Suspect.GetOffsetPositionFront(1.8f), -Suspect.Heading)
            {
                IsPersistent = true,
                BlockPermanentEvents = true,
                Health = 200,
            };

            // This 35-unit blip with a route replaces the 25-unit preview shown before acceptance,
            // and it is deleted on arrival at 30 units.
            CalloutAreaBlip = new Blip(Spawnpoint, 35f)
            {
                Color = Color.Yellow,
                Alpha = .6f,
                IsRouteEnabled = true,
            };
            Game.DisplayNotification("~b~Dispatch: ~s~Respond ~g~code 2.");

            Suspect.RelationshipGroup = "SUSPECT";
            Bouncer.RelationshipGroup = "ENEMY";
            // Hate is set in both directions so each ped's FightAgainstClosestHatedTarget can find
            // the other.
            Game.SetRelationshipBetweenRelationshipGroups("SUSPECT", "ENEMY", Relationship.Hate);
            Game.SetRelationshipBetweenRelationshipGroups("ENEMY", "SUSPECT", Relationship.Hate);

            return base.OnCalloutAccepted();
        }
        public override void Process()
        {
            base.Process();

            if (Game.LocalPlayer.Character.DistanceTo(Spawnpoint) <= 50f && state == States.Accepted)
            {
                state = States.EnRoute;

                Suspect.Face(Bouncer);
                Bouncer.Face(Suspect);

                // Removes bystanders within 5 units of the bouncer before the scene plays out; the
                // three callout peds are skipped.
                foreach (Ped ped in Bouncer.GetNearbyPeds(5))
                {
                    if (ped == Suspect || ped == Game.LocalPlayer.Character || ped == Bouncer)
                        continue;

                    ped.Delete();
                }
            }
            if (Game.LocalPlayer.Character.DistanceTo(Spawnpoint) <= 30f && state == States.EnRoute)
            {
                state = States.OnScene;
                CalloutAreaBlip.Delete();

                // Draws 0 to 24. Values 0–7 (8 in 25) start a fight, 8–12 (5 in 25) a shooting,
                // and 13–24 (12 in 25) the talk.
                int situation = Handler.rnd.Next(25);

                if (situation <= 7)
                {
                    // Unblocking permanent events lets both peds react to the fight instead of
                    // ignoring events around them.
                    Suspect.BlockPermanentEvents = false;
                    Bouncer.BlockPermanentEvents = false;

                    // 0 or 1 gives a fistfight and 2 a knife, so two fights in three are unarmed.
                    int fightType = Handler.rnd.Next(3);

                    if (fightType <= 1)
                    {
                        // Suspect starts a fistfight with the bouncer.
                        Pursuit = Functions.CreatePursuit();
                        Functions.AddPedToPursuit(Pursuit, Suspect);
                        Functions.SetPursuitIsActiveForPlayer(Pursuit, true);
                        pursuitCreated = true;
                        // With pursuit AI off for the suspect, the fight task given below is what
                        // drives him. It is switched back on when the bouncer dies.
                        Functions.SetPursuitDisableAIForPed(Suspect, true);

                        Suspect.Tasks.FightAgainstClosestHatedTarget(1000f);
                        Bouncer.Tasks.FightAgainstClosestHatedTarget(1000f);

                        Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.Assault), Game.LocalPlayer.Character.Position);
                    }
                    else
                    {
                        // Suspect is pulling out a knife on the bouncer, triggering a scuffle.
                        Pursuit = Functions.CreatePursuit();
                        Functions.AddPedToPursuit(Pursuit, Suspect);
                        Functions.SetPursuitIsActiveForPlayer(Pursuit, true);
                        pursuitCreated = true;
                        Functions.SetPursuitDisableAIForPed(Suspect, true);

                        Suspect.Inventory.GiveNewWeapon("WEAPON_KNIFE", -1, true);

                        // Appends the knife to the text stored in the suspect's searchPed
                        // metadata.
                        Suspect.Metadata.searchPed += ", ~r~a knife";

                        Suspect.Tasks.FightAgainstClosestHatedTarget(1000f);
                        Bouncer.Tasks.FightAgainstClosestHatedTarget(1000f);
                        Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.AssaultWithADeadlyWeapon), Game.LocalPlayer.Character.Position);
                    }
                }
                else if (situation <= 12)
                {
                    Suspect.BlockPermanentEvents = false;
                    Bouncer.BlockPermanentEvents = false;

                    // The suspect doesn't use melee weapons but guns.
                    Pursuit = Functions.CreatePursuit();
                    Functions.AddPedToPursuit(Pursuit, Suspect);
                    Functions.SetPursuitIsActiveForPlayer(Pursuit, true);
                    pursuitCreated = true;
                    Functions.SetPursuitDisableAIForPed(Suspect, true);

                    Suspect.Inventory.GiveNewWeapon("WEAPON_PISTOL", -1, true);

                    // Only the suspect fights here. The bouncer flees, and the bouncer and the
                    // player, both in ENEMY, remain the suspect's hated targets.
                    Bouncer.Tasks.ReactAndFlee(Suspect);
                    Suspect.Tasks.FightAgainstClosestHatedTarget(1000f);

                    Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.ShotsFired), Game.LocalPlayer.Character.Position);
                }
                else
                {
                    Game.DisplayNotification("~b~Dispatch: ~s~Investigate the ~y~situation.");
                    // No pursuit exists in this branch unless the dialogue's assault roll creates
                    // one, so the pursuit-ended check stays inactive.
                    waitForOfficer = true;
                }
            }
            if (waitForOfficer)
            {
                // Each press within 5 units of the suspect shows one step and advances counter;
                // presses farther away do nothing.
                if (Game.IsKeyDown(Handler.InteractKey) && Game.LocalPlayer.Character.DistanceTo(Suspect.Position) <= 5f)
                {
                    switch (counter)
                    {
                        case 0:
                            Game.DisplaySubtitle("~b~Player: ~s~Hi, what seems to be the problem here?");
                            counter++;
                            break;
                        case 1:
                            Game.DisplaySubtitle("~y~Bouncer: ~s~Hey officer, this scumbag doesn't want to leave nightclub premises although he was told to.");
                            counter++;
                            break;
                        case 2:
                            Game.DisplaySubtitle("~o~Suspect: ~s~Officer, I haven't done anything wrong! This man is throwing me out of the club for no reason whatsoever.");
                            counter++;
                            break;
                        case 3:
                            // One roll in three (value 2) turns the talk into an assault with a
                            // pursuit; otherwise the player is left to decide.
                            int randomResponse = Handler.rnd.Next(3);

                            if (randomResponse == 2)
                            {
                                // The temper of the suspect got the better of him and he is assaulting the bouncer, making the player go after him. The bouncer's reaction is to attack the suspect too.
                                Pursuit = Functions.CreatePursuit();
                                Functions.AddPedToPursuit(Pursuit, Suspect);
                                Functions.SetPursuitIsActiveForPlayer(Pursuit, true);
                                pursuitCreated = true;
                                Functions.SetPursuitDisableAIForPed(Suspect, true);

                                Suspect.Tasks.FightAgainstClosestHatedTarget(1000f);
                                Bouncer.Tasks.FightAgainst(Suspect);
                            }
                            else
                            {
                                Game.DisplayHelp("Deal with the ~y~situation ~s~as you see fit.");
                            }
                            counter++;
                            break;
                        case 4:
                            // Clearing waitForOfficer ends the dialogue. Even after an assault at
                            // step 3, one more press still lands here.
                            Game.DisplayHelp("No further speech.");
                            waitForOfficer = false;
                            break;
                    }
                }
            }

            // This is to let the suspect rightfully get more aggressive after the bouncer dies in a scuffle.
            if (Bouncer.IsDead && pursuitCreated && !bouncerDead)
            {
                bouncerDead = true;
                Functions.SetPursuitDisableAIForPed(Suspect, false);
            }
            // Only the first of these checks that holds ends the callout, so End runs once a tick.
            if (Suspect.IsCuffed)
            {
                Functions.PlayScannerAudio(Scanner.Code4(Scanner.Code4Type.SuspectArrested));
                Game.DisplayNotification("~b~Dispatch: ~s~Scene is ~g~code 4.");
                End();
            }
            else if (Suspect.IsDead)
            {
                Functions.PlayScannerAudio(Scanner.Code4(Scanner.Code4Type.SuspectWasted));
                Game.DisplayNotification("~b~Dispatch: ~s~Scene is ~g~code 4.");
                End();
            }

            else if (pursuitCreated && !Functions.IsPursuitStillRunning(Pursuit) || Game.IsKeyDown(Handler.EndCalloutKey))
            {
                Functions.PlayScannerAudio(Scanner.Code4(Scanner.Code4Type.Code4));
                Game.DisplayNotification("~b~Dispatch: ~s~Scene is ~g~code 4.");
                End();
            }
            else if (Game.LocalPlayer.Character.IsDead)
            {
                Functions.PlayScannerAudio(Scanner.Code4(Scanner.Code4Type.Code4));
                End();
            }
        }
        public override void End()
        {
            // After base.End, the player's group is set back to PLAYER, which the SUSPECT hate
            // relationship does not cover.
            base.End();
            Game.LocalPlayer.Character.RelationshipGroup = "PLAYER";
            // The Exists checks skip objects that are already gone, such as the blip deleted on
            // arrival at 30 units.
            if (Suspect.Exists())
            {
                // Dismiss rather than Delete leaves the peds in the world, so a cuffed or dead
                // suspect is not removed at once.
                Suspect.Dismiss();
            }
            if (Bouncer.Exists())
            {
                Bouncer.Dismiss();
            }
            if (CalloutAreaBlip.Exists())
            {
                CalloutAreaBlip.Delete();
            }
            Game.LogTrivial("[Unsafe Callouts] Nightclub Disagreement callout has been cleaned up.");
        }
    }
}
