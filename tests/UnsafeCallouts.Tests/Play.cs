using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Rage;
using UnsafeCallouts.Example;
using Xunit;

namespace UnsafeCallouts.Tests
{
    /// <summary>
    /// One host for the whole run, as a game session loads its plugins once. Each call plays
    /// commands through it and returns what was written.
    /// </summary>
    internal static class Play
    {
        internal const string IniPath = "Plugins/LSPDFR/UnsafeCallouts.ini";
        internal static readonly string ShippedIni;
        private static readonly Host host;

        static Play()
        {
            Console.SetOut(new StringWriter());
            host = new Host();
            ShippedIni = File.ReadAllText(IniPath);
            // Port 1 on this machine refuses, so the update check never leaves it.
            Endpoint = "http://127.0.0.1:1/";
            // Scanner draws once from Handler.rnd when it first loads; that is done here, so
            // the scripted rolls go to the callouts alone.
            RuntimeHelpers.RunClassConstructor(typeof(Scanner).TypeHandle);
        }

        internal static string Endpoint
        {
            set { typeof(UpdateCheck).GetField("endpoint", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value); }
        }

        internal static string Run(params string[] lines)
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            foreach (string line in lines)
            {
                host.Execute(line);
            }
            Console.SetOut(new StringWriter());
            return output.ToString();
        }

        /// <summary>
        /// Goes on duty with the given settings file, or the shipped one.
        /// </summary>
        internal static string OnDuty(string ini = null)
        {
            File.WriteAllText(IniPath, ini ?? ShippedIni);
            return Run("duty on");
        }

        /// <summary>
        /// Offers the callout at the first of its spawnpoints, with the player 500 m north of
        /// it, and accepts it. The rolls after the spawnpoint's come in order from the list.
        /// </summary>
        internal static string StartAndAccept(string callout, float x, float y, float z, params int[] rolls)
        {
            OnDuty();
            Handler.rnd = new ScriptedRandom(new[] { 0 }.Concat(rolls));
            return Run(FormattableString.Invariant($"at {x} {y + 500f} {z}"), "start " + callout, "accept");
        }

        /// <summary>
        /// The numbers of the peds, vehicles or blips of a kind, newest last.
        /// </summary>
        internal static uint[] Numbers<T>(Func<T, bool> match = null)
        {
            return World.Entities.OfType<T>().Where(match ?? (entity => true)).Select(entity => ((IHandleable)entity).Handle).ToArray();
        }

        internal static void InOrder(string output, params string[] parts)
        {
            int at = 0;
            foreach (string part in parts)
            {
                int found = output.IndexOf(part, at, StringComparison.Ordinal);
                Assert.True(found >= 0, "missing, in order: " + part + "\n" + output);
                at = found + part.Length;
            }
        }
    }

    /// <summary>
    /// Gives the listed rolls in order, and fails the test on a roll it was not given.
    /// </summary>
    internal class ScriptedRandom : Random
    {
        private readonly Queue<int> rolls;

        internal ScriptedRandom(IEnumerable<int> rolls)
        {
            this.rolls = new Queue<int>(rolls);
        }

        public override int Next(int maxValue)
        {
            return Roll(0, maxValue);
        }

        public override int Next(int minValue, int maxValue)
        {
            return Roll(minValue, maxValue);
        }

        private int Roll(int minValue, int maxValue)
        {
            Assert.True(rolls.Count > 0, "an unscripted roll below " + maxValue);
            int roll = rolls.Dequeue();
            Assert.InRange(roll, minValue, maxValue - 1);
            return roll;
        }
    }
}
