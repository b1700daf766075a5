// Stand-in for the game and RAGE Plugin Hook: Game, the local player and relationship groups.
// Everything shown or said is written as one tagged line on standard output.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Rage
{
    public static class Game
    {
        private static readonly HashSet<string> hatred = new HashSet<string>();
        private static Player localPlayer;

        /// <summary>
        /// The key that is down during this tick; the host sets it.
        /// </summary>
        public static Keys KeyDown { get; set; }

        public static Player LocalPlayer
        {
            get
            {
                return localPlayer ?? (localPlayer = new Player());
            }
        }

        public static bool IsScreenFadedOut { get; private set; }

        public static bool IsScreenFadedIn { get; private set; } = true;

        public static void LogTrivial(string text)
        {
            Write("Log", text);
        }

        public static void DisplayNotification(string text)
        {
            Write("Notification", text);
        }

        public static void DisplayNotification(string textureDictionaryName, string textureName, string title, string subtitle, string text)
        {
            // The texture names are dropped here; Rage shows that texture beside the text.
            Write("Notification", title + " | " + subtitle + " | " + text);
        }

        public static void DisplaySubtitle(string text)
        {
            Write("Subtitle", text);
        }

        public static void DisplayHelp(string text)
        {
            Write("Help", text);
        }

        public static bool IsKeyDown(Keys key)
        {
            return key != Keys.None && key == KeyDown;
        }

        public static void SetRelationshipBetweenRelationshipGroups(RelationshipGroup group, RelationshipGroup otherGroup, Relationship relationship)
        {
            if (relationship == Relationship.Hate)
            {
                // A hate is recorded and never undone here; Rage sets the relationship in the
                // game, where a later call can change it.
                hatred.Add(group.Name + ">" + otherGroup.Name);
            }
        }

        public static void FadeScreenOut(int milliseconds)
        {
            // Fades at once and ignores the milliseconds, as does FadeScreenIn; Rage fades over
            // that time.
            IsScreenFadedIn = false;
            IsScreenFadedOut = true;
            Write("Screen", "faded out");
        }

        public static void FadeScreenIn(int milliseconds)
        {
            IsScreenFadedOut = false;
            IsScreenFadedIn = true;
            Write("Screen", "faded in");
        }

        internal static bool Hates(RelationshipGroup group, RelationshipGroup otherGroup)
        {
            return group != null && otherGroup != null && hatred.Contains(group.Name + ">" + otherGroup.Name);
        }

        internal static void Write(string tag, string text)
        {
            Console.WriteLine("[" + tag + "] " + text.Replace("\n", " ").Trim());
        }
    }

    public class Player
    {
        internal Player()
        {
            Character = new Ped("S_M_Y_COP_01", Vector3.Zero, 0f) { RelationshipGroup = "PLAYER" };
        }

        public Ped Character { get; }
    }

    public class RelationshipGroup
    {
        public RelationshipGroup(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static implicit operator RelationshipGroup(string name)
        {
            return new RelationshipGroup(name);
        }
    }

    public enum Relationship
    {
        Hate,
    }
}
