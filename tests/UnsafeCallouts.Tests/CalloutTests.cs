/*
 * Plays each callout from its offer to code 4 through the one shared Play host and checks the
 * console output it captures. Most tests call Play.StartAndAccept, which goes on duty, scripts
 * Handler.rnd so the spawnpoint roll is 0 and the later rolls come from its arguments, then offers
 * and accepts the callout with the player 500 units along Y from the spawn. The tests find what
 * spawned through Newest, the handle of the last matching entity in World.Entities. They drive the
 * scene with host commands such as goto, key, tick, cuff and kill. Play.InOrder then requires the
 * expected fragments in that order, with any other text allowed between them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Rage;
using UnsafeCallouts.Callouts;
using Xunit;
using static System.FormattableString;

namespace UnsafeCallouts.Tests
{
    /// <summary>
    /// Each callout from offer to code 4, played through the host as the player plays it.
    /// </summary>
    public class CalloutTests
    {
        /// <summary>
        /// Enumerable.Last throws when nothing matches, so a ped or vehicle that never spawned
        /// fails the test here rather than later in a command with a wrong number.
        /// </summary>
        private static uint Newest<T>(System.Func<T, bool> match = null)
        {
            return Play.Numbers(match).Last();
        }

        [Fact]
        public void DisagreementIsOfferedOnlyBetween100And2000Away()
        {
            Play.OnDuty();
            // Only two rolls are scripted, and ScriptedRandom fails the test on any further draw,
            // or on a scripted value outside the range that is asked for.
            Handler.rnd = new ScriptedRandom(new[] { 0, 0 });
            // The first spot is about 50.6 units south of the spawnpoint at -1393.078, -586.5645
            // used below, and the second about 2086.6 units north of it, so both fall outside the
            // range in the test's name.
            string output = Play.Run("at -1393 -536 30", "start Disagreement", "at -1393 1500 30", "start Disagreement");

            Play.InOrder(output, "[Host] Disagreement was not displayed", "[Host] Disagreement was not displayed");
            // A callout that was not displayed must play no scanner audio.
            Assert.DoesNotContain("[Scanner]", output);
        }

        [Fact]
        public void DisagreementTalkRunsToCode4()
        {
            // After the spawnpoint's 0, the rolls 20 and 0 go to the callout in the order it draws
            // them.
            string output = Play.StartAndAccept("Disagreement", -1393.078f, -586.5645f, 30.25532f, 20, 0);
            // The suspect is picked out by its relationship group name rather than by position or
            // model.
            uint suspect = Newest<Ped>(ped => ped.RelationshipGroup?.Name == "SUSPECT");
            // Six Y presses walk through the talk, and the final tick processes the callout after
            // the arrest.
            output += Play.Run("goto " + suspect, "tick", "key Y", "key Y", "key Y", "key Y", "key Y", "key Y", "cuff " + suspect, "tick");

            Play.InOrder(output, "CRIME_DISTURBING_THE_PEACE_01", "[CalloutInterface] Disagreement at the nightclub.: priority CODE 2", "Respond ~g~code 2.",
                "Investigate the ~y~situation.", "Hi, what seems to be the problem here?", "this scumbag doesn't want to leave", "I haven't done anything wrong!",
                "[Help] Deal with the ~y~situation", "[Help] No further speech.", "SUSPECT_", "Scene is ~g~code 4.", "Nightclub Disagreement callout has been cleaned up.",
                "[Host] Disagreement has ended");
            // Further presses after the talk's last line must not repeat the help text.
            Assert.Equal(1, output.Split('\n').Count(line => line.Contains("No further speech.")));
            // The player's group must be PLAYER again once the callout is over.
            Assert.Equal("PLAYER", Game.LocalPlayer.Character.RelationshipGroup.Name);
        }

        [Fact]
        public void HomicideFromTheCallerToTheFight()
        {
            string output = Play.StartAndAccept("Homicide", -1106.075f, -1508.588f, 4.634084f, 0, 0);
            // The caller is the newest living ped within 3 units of the spawnpoint, so any dead
            // ped near the spot is passed over.
            uint caller = Newest<Ped>(ped => !ped.IsDead && ped.Position.DistanceTo(new Vector3(-1106.075f, -1508.588f, 4.634084f)) < 3f);
            output += Play.Run("goto " + caller, "tick", "key Y", "key Y", "key Y", "key Y", "key Y", "tick");
            uint car = Newest<Vehicle>();
            // The car is moved 200 units along X from where it spawned before the player drives to
            // it and pulls it over.
            Vector3 at = World.Entities.OfType<Vehicle>().Last().Position;
            output += Play.Run(Invariant($"move {car} {at.X + 200f} {at.Y} {at.Z}"), "tick", "goto " + car, "tick", "pullover", "tick");
            // The driver is the newest ped not on foot; cuffing it and a tick end the callout.
            output += Play.Run("cuff " + Newest<Ped>(ped => !ped.IsOnFoot), "tick");

            Play.InOrder(output, "HOMICIDE", "Respond ~r~code 3.", "Take a statement from the caller.", "can you tell me what happened?", "The license plate is:",
                "Issuing license plate", "possible ~y~ANPR hit", "Color: ~b~METALLIC BLACK", "CRIME_SUSPECT_ON_THE_RUN_01", "ANPR Hit Information",
                "Perform a traffic stop", "traffic stop ended", "TASK_VEHICLE_SHOOT_AT_PED", "CRIME_SHOTS_FIRED_AT_AN_OFFICER", "Scene is ~g~code 4.",
                "Homicide callout has been cleaned up.");
        }

        [Fact]
        public void ViolationOfProtectiveOrderOnFootCanFleeAtTheFirstWord()
        {
            // After the spawnpoint's 0 come the rolls 0, 0, 0, 0 and 2, which this test expects to
            // give the suspect met on foot.
            string output = Play.StartAndAccept("ViolationOfProtectiveOrder", -13.35544f, -1442.585f, 31.09977f, 0, 0, 0, 0, 2);
            // The caller is the newest female ped; six Y presses cover her statement, the fade and
            // the credentials step.
            output += Play.Run("goto " + Newest<Ped>(ped => ped.IsFemale), "key Y", "key Y", "key Y", "key Y", "key Y", "key Y");
            uint suspect = Newest<Ped>(ped => ped.Model.Name == "a_m_y_epsilon_02");
            // One Y press before the kill is enough, since the expected output has the pursuit
            // before the officer's greeting.
            output += Play.Run("goto " + suspect, "tick", "key Y", "kill " + suspect, "tick");

            Play.InOrder(output, "year old woman", "what seems to be the issue?", "Thank you ma'am", "faded out", "faded in", "to receive ~o~suspect's~s~ credentials",
                "[Ped ID]", "Search the ~y~area", "pursuit", "CRIME_RESIST_ARREST", "Hello sir, what are you doing here?", "Scene is ~g~code 4.",
                "Possible Violation Of Protective Order callout has been cleaned up.");
        }

        [Fact]
        public void ViolationOfProtectiveOrderCallerFadesOnceWhenPressedAgainDuringTheFade()
        {
            // LSPDFR ticks the callout while the fade's fiber waits, so a second press comes
            // before the fiber has run.
            Play.OnDuty();
            // Four zero rolls, the first for the spawnpoint as in StartAndAccept.
            Handler.rnd = new ScriptedRandom(new[] { 0, 0, 0, 0 });
            Vector3 caller = new Vector3(-13.35544f, -1442.585f, 31.09977f);
            // The player starts 500 units along Y from the caller, as StartAndAccept places him,
            // so the callout can be offered.
            Game.LocalPlayer.Character.Position = new Vector3(caller.X, caller.Y + 500f, caller.Z);
            var callout = new ViolationOfProtectiveOrder();
            var output = new StringWriter();
            Console.SetOut(output);
            // Calling the callout's methods directly, not through host commands, keeps every fiber
            // waiting until the RunFibers call below.
            callout.OnBeforeCalloutDisplayed();
            callout.OnCalloutAccepted();
            // One unit from the caller, the player is near enough to talk.
            Game.LocalPlayer.Character.Position = new Vector3(caller.X + 1f, caller.Y, caller.Z);
            // The key stays down through all six Process calls, which count as six presses with no
            // fiber run between them.
            Game.KeyDown = Handler.InteractKey;
            for (int press = 0; press < 6; press++)
            {
                callout.Process();
            }
            // The key is released before the fibers run, so no further press lands while the fade
            // completes.
            Game.KeyDown = Keys.None;
            GameFiber.RunFibers();
            callout.End();
            Console.SetOut(new StringWriter());

            // Six presses during one fade must start only one fade.
            Assert.Equal(1, output.ToString().Split('\n').Count(line => line.Contains("faded out")));
        }

        [Fact]
        public void ViolationOfProtectiveOrderInACarCanFleeOnceOut()
        {
            // This longer roll list puts the suspect in a car; each value must lie in the range
            // the callout asks for.
            string output = Play.StartAndAccept("ViolationOfProtectiveOrder", -13.35544f, -1442.585f, 31.09977f, 0, 0, 1, 9, 0, 0, 0, 0, 0, 0, 0, 9, 3);
            output += Play.Run("goto " + Newest<Ped>(ped => ped.IsFemale), "key Y", "key Y", "key Y", "key Y", "key Y", "key Y");
            output += Play.Run("goto " + Newest<Vehicle>(), "tick");
            uint suspect = Newest<Ped>(ped => ped.Model.Name == "a_m_y_epsilon_02");
            // Six Y presses run the warrant talk, and cuffing then ends the pursuit.
            output += Play.Run("key Y", "key Y", "key Y", "key Y", "key Y", "key Y", "cuff " + suspect, "tick");

            Play.InOrder(output, "WANTED", "Just sitting in a car", "You have an active ~r~warrant", "Okay sir, I don't want any troubles..", "pursuit",
                "Scene is ~g~code 4.", "Possible Violation Of Protective Order callout has been cleaned up.");
            // The suspect must have left the car by the end.
            Assert.True(World.Entities.OfType<Ped>().Last(ped => ped.Model.Name == "a_m_y_epsilon_02").IsOnFoot);
        }

        [Fact]
        public void ArmedPursuitOpensFireWithin50()
        {
            string output = Play.StartAndAccept("ArmedPursuit", 408.9f, -1004.7f, 29.3f, 0);
            uint suspect = Newest<Ped>(ped => !ped.IsOnFoot);
            // The two ticks near the suspect must start the shooting task in only one of them.
            output += Play.Run("goto " + suspect, "tick", "tick", "kill " + suspect, "tick");

            Play.InOrder(output, "CRIME_GUNFIRE_0", "priority CODE 99", "Respond ~r~code 99.", "added to pursuit", "[UltimateBackup] pursuit backup requested",
                "TASK_VEHICLE_SHOOT_AT_PED", "CRIME_SHOTS_FIRED_AT_AN_OFFICER", "SUSPECT_WASTED", "Armed Pursuit callout has been cleaned up.");
            Assert.Equal(1, output.Split('\n').Count(line => line.Contains("TASK_VEHICLE_SHOOT_AT_PED")));
            // The cast makes the metadata value a string, so Assert.Contains looks for a
            // substring.
            Assert.Contains("a pistol", (string)World.Entities.OfType<Ped>().Last(ped => !ped.IsOnFoot).Metadata.searchPed);
        }

        [Fact]
        public void ANPRDrugDealerCarFleesTheTrafficStop()
        {
            string output = Play.StartAndAccept("ANPR_DrugDealerCar", -1034.2f, -1605.9f, 4.9f, 0, 1);
            uint car = Newest<Vehicle>();
            // Moving the car from y -1605.9 to -1405 brings it from 500 to 299.1 units from the
            // player, who stands at y -1105.9.
            output += Play.Run(Invariant($"move {car} -1034.2 -1405 4.9"), "tick", "goto " + car, "tick", "pullover", "tick");
            output += Play.Run("cuff " + Newest<Ped>(ped => !ped.IsOnFoot), "tick");

            Play.InOrder(output, "CRIME_PERSON_TRANSPORTING_NARCOTICS_01", "priority CODE 2", "under drugs influence: True", "search items of", "cocaine",
                "ANPR hit ~s~on the car of a known ~r~drug dealer", "Vehicle model: ~b~BALLER", "Color: ~b~METALLIC BLACK", "ANPR Hit Information",
                "Perform a traffic stop", "traffic stop ended", "CRIME_RESIST_ARREST", "SUSPECT_", "ANPR Hit Drug Dealer Car callout has been cleaned up.");
        }

        [Fact]
        public void PersonCarryingWeaponAttacksAfterTheTalk()
        {
            string output = Play.StartAndAccept("PersonCarryingWeapon", -1211.4f, -1559.8f, 4.6f, 0);
            // The suspect is the newest ped holding a weapon whose name starts with
            // WEAPON_MACHETE.
            uint suspect = Newest<Ped>(ped => ped.Inventory.Weapons.Any(weapon => weapon.StartsWith("WEAPON_MACHETE")));
            output += Play.Run("goto " + suspect, "tick", "key Y", "key Y", "key Y", "key Y", "key Y", "key Y");
            // The activity is read after the talk and before the kill, when the suspect should be
            // fighting the player.
            string activity = World.Entities.OfType<Ped>().Last().Activity;
            output += Play.Run("kill " + suspect, "tick");

            Play.InOrder(output, "CRIME_SUSPECT_ARMED_AND_DANGEROUS", "priority CODE 3", "under drugs influence: True", "Talk to the ~o~suspect.",
                "put the machete down", "CRIME_ASSAULT_WITH_A_DEADLY_WEAPON", "[Help] No further speech.", "SUSPECT_WASTED", "Person Carrying A Weapon callout has been cleaned up.");
            Assert.Equal("fighting #" + Game.LocalPlayer.Character.Handle, activity);
            Assert.Equal(1, output.Split('\n').Count(line => line.Contains("No further speech.")));
        }

        [Fact]
        public void PursuitInterventionEndsWithTheArrest()
        {
            string output = Play.StartAndAccept("PursuitIntervention", 240.1f, -862.5f, 29.7f, 0);
            // The newest ped not of the cop model is the one fleeing, and cuffing it ends the
            // callout.
            output += Play.Run("cuff " + Newest<Ped>(ped => ped.Model.Name != "S_M_Y_COP_01"), "tick");

            Play.InOrder(output, "DOING_OVER_100MPH", "priority CODE 3", "A unit needs help with its ~r~pursuit.", "added to pursuit", "joins pursuit",
                "[UltimateBackup]", "SUSPECT_", "Pursuit Intervention callout has been cleaned up.");
            // After cleanup exactly two vehicles within 11 units of the spawnpoint must no longer
            // be persistent.
            Assert.Equal(2, World.Entities.OfType<Vehicle>().Count(vehicle => vehicle.DistanceTo(new Vector3(240.1f, -862.5f, 29.7f)) < 11f && !vehicle.IsPersistent));
        }

        [Fact]
        public void PersonThreateningAnOfficerShootsHimWithin30()
        {
            string output = Play.StartAndAccept("PersonThreateningAnOfficerWithAFirearm", -617.3f, -1088.6f, 22.3f, 0);
            uint officer = Newest<Ped>(ped => ped.Model.Name == "S_M_Y_COP_01");
            // The newest ped is the suspect, and its activity is read before the player moves.
            uint suspect = Newest<Ped>();
            string aiming = World.Entities.OfType<Ped>().Last().Activity;
            // End is the shipped end-callout key, pressed once the player has reached the suspect.
            output += Play.Run("goto " + suspect, "tick", "key End");

            Assert.Equal("aiming at #" + officer, aiming);
            // After the key the suspect turns from aiming at the officer to fighting him.
            Assert.Equal("fighting #" + officer, World.Entities.OfType<Ped>().Last().Activity);
            Play.InOrder(output, "CRIME_SUSPECT_THREATENING_AN_OFFICER_WITH_A_FIREARM", "priority CODE 99", "CRIME_ASSAULT_PEACE_OFFICER", "WE_ARE_CODE_4",
                "Person Threatening An Officer With A Firearm callout has been cleaned up.");
        }
    }
}
