// Stand-in for LSPDFR's API: plugins, callout registration, scanner audio, pursuits, traffic stops
// and ped IDs. Everything it says is written as one tagged line on standard output.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LSPD_First_Response.Engine.Scripting.Entities;
using Rage;

namespace LSPD_First_Response.Mod.API
{
    public abstract class Plugin
    {
        public abstract void Initialize();

        public abstract void Finally();
    }

    public class LHandle
    {
        internal readonly List<Ped> Peds = new List<Ped>();
        internal bool IsForcedEnd;
        internal int Number;
    }

    public delegate void OnDutyStateChangedEventHandler(bool onDuty);

    public static class Functions
    {
        private static readonly Dictionary<Ped, Persona> personas = new Dictionary<Ped, Persona>();
        private static int pursuits;

        public static event OnDutyStateChangedEventHandler OnOnDutyStateChanged;

        /// <summary>
        /// The plugin assemblies the host loaded.
        /// </summary>
        public static List<Assembly> UserPlugins { get; } = new List<Assembly>();

        public static List<Type> RegisteredCallouts { get; } = new List<Type>();

        /// <summary>
        /// Set by the host while the player performs a traffic stop.
        /// </summary>
        public static bool PlayerIsPerformingPullover { get; set; }

        public static void RaiseOnDutyStateChanged(bool onDuty)
        {
            OnOnDutyStateChanged?.Invoke(onDuty);
        }

        public static Assembly[] GetAllUserPlugins()
        {
            return UserPlugins.ToArray();
        }

        public static void RegisterCallout(Type calloutType)
        {
            RegisteredCallouts.Add(calloutType);
            Write("LSPDFR", "registered callout " + calloutType.Name);
        }

        public static void PlayScannerAudio(string audio)
        {
            Write("Scanner", audio);
        }

        public static void PlayScannerAudioUsingPosition(string audio, Vector3 position)
        {
            Write("Scanner", audio + " @ " + position);
        }

        public static LHandle CreatePursuit()
        {
            LHandle pursuit = new LHandle { Number = ++pursuits };
            Write("LSPDFR", "pursuit " + pursuit.Number + " created");
            return pursuit;
        }

        public static void AddPedToPursuit(LHandle pursuit, Ped ped)
        {
            pursuit.Peds.Add(ped);
            Write("LSPDFR", "#" + ped.Handle + " added to pursuit " + pursuit.Number);
        }

        public static void AddCopToPursuit(LHandle pursuit, Ped cop)
        {
            // The cop is only written out, not stored with the pursuit; LSPDFR hands the cop to
            // the pursuit so its AI chases the suspects.
            Write("LSPDFR", "cop #" + cop.Handle + " joins pursuit " + pursuit.Number);
        }

        public static void SetPursuitIsActiveForPlayer(LHandle pursuit, bool isActive)
        {
            // Only written out here; in LSPDFR this makes the player part of the pursuit.
            Write("LSPDFR", "pursuit " + pursuit.Number + " active for player: " + isActive);
        }

        public static void SetPursuitDisableAIForPed(Ped ped, bool disabled)
        {
            // Only written out here; LSPDFR stops its pursuit AI from steering this ped.
            Write("LSPDFR", "pursuit AI of #" + ped.Handle + " disabled: " + disabled);
        }

        /// <summary>
        /// A pursuit runs until it is forced to end, or until every ped in it is cuffed, dead or
        /// deleted.
        /// </summary>
        public static bool IsPursuitStillRunning(LHandle pursuit)
        {
            return !pursuit.IsForcedEnd && pursuit.Peds.Any(ped => ped.Exists() && !ped.IsDead && !ped.IsCuffed);
        }

        public static void ForceEndPursuit(LHandle pursuit)
        {
            pursuit.IsForcedEnd = true;
            Write("LSPDFR", "pursuit " + pursuit.Number + " ended");
        }

        public static bool IsPlayerPerformingPullover()
        {
            return PlayerIsPerformingPullover;
        }

        public static void ForceEndCurrentPullover()
        {
            PlayerIsPerformingPullover = false;
            Write("LSPDFR", "traffic stop ended");
        }

        public static void SetPersonaForPed(Ped ped, Persona persona)
        {
            personas[ped] = persona;
        }

        public static void DisplayPedId(Ped ped, bool onlyIfKnown)
        {
            Persona persona = personas[ped];
            Write("Ped ID", persona.Forename + " " + persona.Surname + ", " + persona.Gender + ", born " + persona.Birthday.ToString("yyyy-MM-dd")
                + (persona.Wanted ? ", WANTED" : ", no warrants"));
        }

        internal static void Write(string tag, string text)
        {
            Console.WriteLine("[" + tag + "] " + text.Replace("\n", " "));
        }
    }
}
