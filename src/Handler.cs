/*
 * Runs the plugin's start-up work when called. It detects four companion plugins by assembly name,
 * reads settings from an ini file under Plugins/LSPDFR, builds the radio unit string and registers
 * each callout whose enable flag is true. Initialize fixes the order: plugin flags first, then
 * settings, then registration, so registration sees the flags read from the file. Its public
 * static fields (found-plugin flags, keys, unit string, shared Random and heading) are read by
 * other classes. Any setting the file lacks, or that is skipped after a read throws, keeps its
 * field default.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Linq;
using Rage;
using Rage.Native;
using LSPD_First_Response.Mod.API;
using UnsafeCallouts.Callouts;

namespace UnsafeCallouts
{
    internal static class Handler
    {
        /// <summary>
        /// Each flag is true only when a user plugin whose assembly simple name exactly matches the
        /// name checked in Initialize is loaded; all four stay false until Initialize runs.
        /// </summary>
        public static bool isSTPRunning;
        public static bool isUBRunning;
        public static bool isDWRunning;
        public static bool isCIRunning;
        public static Keys InteractKey = Keys.Y;
        public static Keys EndCalloutKey = Keys.End;
        private static bool ArmedPursuitEnabled = true;
        private static bool ANPRHitDrugDealerCarEnabled = true;
        private static bool HomicideEnabled = true;
        private static bool NightclubDisagreementEnabled = true;
        private static bool PersonCarryingAWeaponEnabled = true;
        private static bool PossibleViolationOfProtectiveOrderEnabled = true;
        private static bool PursuitInterventionEnabled = true;
        private static bool PersonThreateningAnOfficerWithAFirearmEnabled = true;
        /// <summary>
        /// Matches the fallbacks used in DetermineUnitBeatString, so this text is also what stays
        /// in place if reading the file fails.
        /// </summary>
        public static string unit = "DIV_01 LINCOLN BEAT_18";
        private static KeysConverter kc = new KeysConverter();
        /// <summary>
        /// Shared generator; Scanner also draws from it when building one of its phrases.
        /// </summary>
        public static Random rnd = new Random();
        /// <summary>
        /// Next(1, 361) excludes its upper bound, so this is a whole number from 1 to 360, drawn
        /// once when the class is first used and never redrawn.
        /// </summary>
        public static float heading = rnd.Next(1, 361);
        /// <summary>
        /// string.Equals makes the match exact and case-sensitive against each plugin assembly's
        /// simple name, with no version or culture part.
        /// </summary>
        private static Func<string, bool> IsLoaded = pluginName => Functions.GetAllUserPlugins().Any(assembly => assembly.GetName().Name.Equals(pluginName));
        internal static void Initialize()
        {
            isSTPRunning = IsLoaded("StopThePed");
            isUBRunning = IsLoaded("UltimateBackup");
            isDWRunning = IsLoaded("DeadlyWeapons");
            isCIRunning = IsLoaded("CalloutInterface");

            Game.LogTrivial("Unsafe Callouts, developed by Obritia, has been loaded succesfully.");

            // Has to come before RegisterCallouts, because the enable flags it reads decide which
            // callouts get registered.
            LoadInitializationFileValues();
            RegisterCallouts();

            Game.LogTrivial("\n");
            Game.LogTrivial("========== Unsafe Callouts ==========");
            Game.LogTrivial("[LOG]: Searching for StopThePed plugin...");

            // A missing plugin from the first two checks raises an on-screen warning as well as a
            // log line; the last two checks only write to the log.
            if (isSTPRunning)
            {
                Game.LogTrivial("[LOG] SUCCESS: StopThePed plugin, developed by Rivenhall, found!");
            }
            else
            {
                Game.LogTrivial("[LOG] ERROR: StopThePed not found!");
                Game.DisplayNotification("new_editor", "warningtriangle", "~b~Unsafe Callouts Warning", "~y~StopThePed plugin by Rivenhall not found!", "Please install the newest version of Rivenhall's StopThePed plugin for full functionality of Unsafe Callouts.");
            }

            Game.LogTrivial("[LOG]: Searching for UltimateBackup plugin...");

            if (isUBRunning)
            {
                Game.LogTrivial("[LOG] SUCCESS: UltimateBackup plugin, developed by Rivenhall, found!");
            }
            else
            {
                Game.LogTrivial("[LOG] ERROR: UltimateBackup not found!");
                Game.DisplayNotification("new_editor", "warningtriangle", "~b~Unsafe Callouts Warning", "~y~Ultimate Backup plugin by Rivenhall not found!", "Please install the newest version of Rivenhall's Ultimate Backup plugin for full functionality of Unsafe Callouts.");
            }

            Game.LogTrivial("[LOG]: Searching for DeadlyWeapons plugin...");

            if (isDWRunning)
            {
                Game.LogTrivial("[LOG]: SUCCESS: DeadlyWeapons plugin, developed by Marwick, found!");
            }
            else
            {
                Game.LogTrivial("[LOG]: ERROR: DeadlyWeapons not found!");
            }

            Game.LogTrivial("[LOG]: Searching for CalloutInterface plugin...");

            if (isCIRunning)
            {
                Game.LogTrivial("[LOG]: SUCCESS: CalloutInterface plugin, developed by Tolbeck, found!");
            }
            else
            {
                Game.LogTrivial("[LOG]: ERROR: CalloutInterface not found!");
            }

            Game.LogTrivial("[VERSION]: " + Assembly.GetExecutingAssembly().GetName().Version);
            Game.LogTrivial("[LOG]: Callouts and settings were loaded succesfully.");
            Game.LogTrivial("========== Unsafe Callouts ==========");
            Game.LogTrivial("\n");
        }

        /// <summary>
        /// Each call wraps the same path in a new object and calls Create before returning it, so
        /// every setting read below goes through its own instance.
        /// </summary>
        private static InitializationFile InitializeFile()
        {
            InitializationFile ini = new InitializationFile("Plugins/LSPDFR/UnsafeCallouts.ini");
            ini.Create();
            return ini;
        }

        private static void LoadInitializationFileValues()
        {
            try
            {
                // The unit string is read inside its own try block, so a bad Division, UnitType or
                // Beat entry does not stop the key and flag reads that follow.
                DetermineUnitBeatString();
                // KeysConverter turns names such as "Y" or "End" into Keys values. A name it does
                // not know throws, which skips every remaining read in this block, so
                // EndCalloutKey and all enable flags keep their defaults.
                InteractKey = (Keys)kc.ConvertFromString(InitializeFile().ReadString("Keybindings", "InteractKey", "Y"));
                EndCalloutKey = (Keys)kc.ConvertFromString(InitializeFile().ReadString("Keybindings", "EndCallout", "End"));
                // Section and key names must match the file exactly. This one uses the same word
                // for both, the others add Enabled to the key, and the last flag is read under
                // SuspectThreateningAnOfficerWithAFirearm names rather than its field's name.
                ArmedPursuitEnabled = InitializeFile().ReadBoolean("ArmedPursuit", "ArmedPursuit", true);
                ANPRHitDrugDealerCarEnabled = InitializeFile().ReadBoolean("ANPRHitDrugDealerCar", "ANPRHitDrugDealerCarEnabled", true);
                HomicideEnabled = InitializeFile().ReadBoolean("Homicide", "HomicideEnabled", true);
                NightclubDisagreementEnabled = InitializeFile().ReadBoolean("NightclubDisagreement", "NightclubDisagreementEnabled", true);
                PersonCarryingAWeaponEnabled = InitializeFile().ReadBoolean("PersonCarryingAWeapon", "PersonCarryingAWeaponEnabled", true);
                PossibleViolationOfProtectiveOrderEnabled = InitializeFile().ReadBoolean("PossibleViolationOfProtectiveOrder", "PossibleViolationOfProtectiveOrderEnabled", true);
                PursuitInterventionEnabled = InitializeFile().ReadBoolean("PursuitIntervention", "PursuitInterventionEnabled", true);
                PersonThreateningAnOfficerWithAFirearmEnabled = InitializeFile().ReadBoolean("SuspectThreateningAnOfficerWithAFirearm", "SuspectThreateningAnOfficerWithAFirearmEnabled", true);
            }
            catch (Exception ex)
            {
                Game.LogTrivial("\n");
                Game.LogTrivial("========== Unsafe Callouts ==========");
                Game.LogTrivial("[ERROR]: Error while loading UnsafeCallouts.ini file. Replace with default one.");
                Game.LogTrivial("[LOG]: " + ex.ToString());
                Game.LogTrivial("[LOG]: Default values set.");
                Game.LogTrivial("========== Unsafe Callouts ==========");
                Game.LogTrivial("\n");
            }
        }

        private static void DetermineUnitBeatString()
        {
            try
            {
                // The "D2" format pads to at least two digits, so Division 1 gives "DIV_01" and
                // Beat 7 gives "BEAT_07"; a value of 123 stays "123".
                string division = "DIV_" + InitializeFile().ReadInt32("General", "Division", 1).ToString("D2");

                string unitType = InitializeFile().ReadString("General", "UnitType", "LINCOLN").ToUpper();

                string beat = "BEAT_" + InitializeFile().ReadInt32("General", "Beat", 18).ToString("D2");

                // With the defaults 1, "lincoln" and 18 this gives "DIV_01 LINCOLN BEAT_18", the
                // same as the field default; Scanner splices this text into its dispatch phrases.
                unit = $"{division} {unitType} {beat}";
            }
            catch (Exception ex)
            {
                Game.LogTrivial("\n");
                Game.LogTrivial("========== Unsafe Callouts ==========");
                Game.LogTrivial("[ERROR]: Error while determing DivisionUnitTypeBeat string. Replace with default values.");
                Game.LogTrivial("[LOG]: " + ex.ToString());
                Game.LogTrivial("[LOG]: Default values set.");
                Game.LogTrivial("========== Unsafe Callouts ==========");
                Game.LogTrivial("\n");
            }
        }

        /// <summary>
        /// Each callout type is handed to LSPDFR only when its flag is true. Initialize, and so
        /// this method, runs again each time Main reports the player going on duty.
        /// </summary>
        private static void RegisterCallouts()
        {
            Game.LogTrivial("\n");
            Game.LogTrivial("========== Unsafe Callouts ==========");

            if (ArmedPursuitEnabled)
            {
                Functions.RegisterCallout(typeof(ArmedPursuit));
            }

            if (ANPRHitDrugDealerCarEnabled)
            {
                Functions.RegisterCallout(typeof(ANPR_DrugDealerCar));
            }

            if (HomicideEnabled)
            {
                Functions.RegisterCallout(typeof(Homicide));
            }

            if (NightclubDisagreementEnabled)
            {
                Functions.RegisterCallout(typeof(Disagreement));
            }

            if (PersonCarryingAWeaponEnabled)
            {
                Functions.RegisterCallout(typeof(PersonCarryingWeapon));
            }

            if (PossibleViolationOfProtectiveOrderEnabled)
            {
                Functions.RegisterCallout(typeof(ViolationOfProtectiveOrder));
            }

            if (PursuitInterventionEnabled)
            {
                Functions.RegisterCallout(typeof(PursuitIntervention));
            }

            if (PersonThreateningAnOfficerWithAFirearmEnabled)
            {
                Functions.RegisterCallout(typeof(PersonThreateningAnOfficerWithAFirearm));
            }

            Game.LogTrivial("[LOG]: All callouts enabled in NormalCallouts.ini were loaded succesfully.");
            Game.LogTrivial("========== Unsafe Callouts ==========");
            Game.LogTrivial("\n");
        }
    }
}
