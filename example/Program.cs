// The example: plays the host's part for the plugin on the stand-ins. RAGE Plugin Hook starts
// LSPDFR, LSPDFR loads its plugins and offers callouts, and the player acts, one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LSPD_First_Response.Mod.API;
using LSPD_First_Response.Mod.Callouts;
using Rage;

namespace UnsafeCallouts.Example
{
    public static class Program
    {
        /// <summary>
        /// Reads commands from standard input until it ends.
        /// </summary>
        public static void Main()
        {
            Host host = new Host();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                host.Execute(line);
            }
        }
    }

    /// <summary>
    /// Keeps the loaded plugins and at most one callout, offered or accepted. Each input line
    /// becomes calls on the LSPDFR and Rage types, and Execute is the only public entry once the
    /// host is built.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Kept only so that the unload command can call Finally on every initialized plugin, in
        /// load order.
        /// </summary>
        private readonly List<Plugin> plugins = new List<Plugin>();
        /// <summary>
        /// Holds the last callout that passed OnBeforeCalloutDisplayed. It stays until another one
        /// is offered or it ends during a tick.
        /// </summary>
        private Callout callout;
        /// <summary>
        /// False between offer and accept, so accept works once per offer and tick runs the callout
        /// only after it has been accepted.
        /// </summary>
        private bool accepted;

        /// <summary>
        /// The game folder is this program's own folder. Every assembly in Plugins/LSPDFR is
        /// loaded and handed out as a user plugin, and each Plugin in them is initialized.
        /// </summary>
        public Host()
        {
            // Setting the working directory makes the relative Plugins/LSPDFR path below resolve
            // against this folder however the program was started. If that folder is absent,
            // GetFiles throws and no host is built.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            foreach (string path in Directory.GetFiles("Plugins/LSPDFR", "*.dll"))
            {
                Functions.UserPlugins.Add(Assembly.LoadFrom(Path.GetFullPath(path)));
            }
            // All assemblies are added before any plugin is created, so every Initialize sees the
            // full UserPlugins list. IsSubclassOf takes direct and indirect subclasses but not
            // Plugin itself, and Activator.CreateInstance needs a public parameterless
            // constructor.
            foreach (Type type in Functions.UserPlugins.SelectMany(assembly => assembly.GetTypes()).Where(type => type.IsSubclassOf(typeof(Plugin))))
            {
                Plugin plugin = (Plugin)Activator.CreateInstance(type);
                plugins.Add(plugin);
                plugin.Initialize();
            }
        }

        public void Execute(string line)
        {
            // Words split on spaces only and runs of spaces collapse, so "tick   3" is the same as
            // "tick 3". An empty or blank line does nothing.
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            // Run reports bad input by exception. A word that fails to parse, or a Find with no
            // match, lands in the FormatException branch, and a command with too few words lands
            // in the IndexOutOfRangeException branch. Other exceptions are not caught here.
            try
            {
                Run(words);
            }
            catch (FormatException)
            {
                Say("bad number in: " + line);
            }
            catch (IndexOutOfRangeException)
            {
                Say("missing words in: " + line);
            }
        }

        private void Run(string[] words)
        {
            // Read once per command, and the world command compares each entity with this
            // reference to mark the player.
            Ped player = Game.LocalPlayer.Character;
            switch (words[0])
            {
                case "duty":
                    // A shift starts with the callouts that its plugins register.
                    Functions.RegisteredCallouts.Clear();
                    // Any second word other than exactly "on" puts the player off duty. A missing
                    // second word lands in the missing-words branch.
                    Functions.RaiseOnDutyStateChanged(words[1] == "on");
                    break;
                case "start":
                    Offer(words[1]);
                    break;
                case "accept":
                    Accept();
                    break;
                case "tick":
                    // Without a count one tick runs, "tick 3" runs three, and a count of 0 or less
                    // runs none. Each tick with no accepted callout prints a message.
                    for (int i = words.Length > 1 ? int.Parse(words[1], CultureInfo.InvariantCulture) : 1; i > 0; i--)
                    {
                        Tick();
                    }
                    break;
                case "key":
                    Keys key;
                    // Key names match the Keys enum without regard to case, and a number that fits
                    // the enum also parses.
                    if (!Enum.TryParse(words[1], true, out key))
                    {
                        Say("unknown key: " + words[1]);
                        break;
                    }
                    // The key counts as down for exactly one tick and is released before the next
                    // command, so a callout sees one press per key command.
                    Game.KeyDown = key;
                    Tick();
                    Game.KeyDown = Keys.None;
                    break;
                case "at":
                    // Needs three numbers after the command word, for example "at 10 20 30".
                    player.Position = Position(words, 1);
                    break;
                case "goto":
                    // Any handled object can be the target: a Blip gives its own position and
                    // anything else is read as an Entity. The player lands 1 unit along X, so a
                    // target at (10, 20, 30) puts him at (11, 20, 30).
                    IHandleable target = Find<IHandleable>(words[1]);
                    Vector3 beside = target is Blip ? ((Blip)target).Position : ((Entity)target).Position;
                    player.Position = new Vector3(beside.X + 1f, beside.Y, beside.Z);
                    break;
                case "move":
                    // The entity's number is the second word and the new position is the next
                    // three.
                    Find<Entity>(words[1]).Position = Position(words, 2);
                    break;
                case "world":
                    foreach (IHandleable handleable in World.Entities)
                    {
                        Say("#" + handleable.Handle + " " + handleable + (handleable == player ? " (player)" : ""));
                    }
                    break;
                case "cuff":
                    Find<Ped>(words[1]).IsCuffed = true;
                    break;
                case "kill":
                    Find<Ped>(words[1]).Health = 0;
                    break;
                case "pullover":
                    // The flag stays set until a callout ends during a tick; this command itself
                    // never clears it.
                    Functions.PlayerIsPerformingPullover = true;
                    Say("traffic stop started");
                    break;
                case "unload":
                    // Plugins stay in the list, so a second unload calls Finally on each of them
                    // again.
                    plugins.ForEach(plugin => plugin.Finally());
                    break;
                default:
                    Say("unknown command: " + words[0]);
                    break;
            }
        }

        private void Offer(string name)
        {
            // Matches the class name, not the name in CalloutInfo, and takes the first registered
            // type with that name.
            Type type = Functions.RegisteredCallouts.FirstOrDefault(registered => registered.Name == name);
            if (type == null)
            {
                Say(name + " is not registered");
                return;
            }
            // A new instance per offer, so no field values carry over from an earlier run of the
            // same callout.
            Callout offered = (Callout)Activator.CreateInstance(type);
            // When the callout declines, the callout offered or running before is kept as it was.
            if (!offered.OnBeforeCalloutDisplayed())
            {
                Say(name + " was not displayed");
                return;
            }
            // The new callout takes the place of any earlier one, and clearing accepted means it
            // must be accepted before it ticks.
            callout = offered;
            accepted = false;
            // Shows the CalloutInfo name together with the message and position that the callout
            // set in OnBeforeCalloutDisplayed.
            Say("offered " + type.GetCustomAttribute<CalloutInfoAttribute>().Name + ": " + callout.CalloutMessage + " at " + callout.CalloutPosition);
        }

        private void Accept()
        {
            // No offer and an already accepted callout give the same message, so accept takes
            // effect once per offer.
            if (callout == null || accepted)
            {
                Say("no callout is offered");
                return;
            }
            accepted = true;
            callout.OnCalloutAccepted();
            // Running fibers right after the accept lets any fiber started by OnCalloutAccepted
            // run before the next command.
            GameFiber.RunFibers();
            Say("accepted " + callout.GetType().Name);
        }

        /// <summary>
        /// LSPDFR calls Process once a tick until the callout ends; fibers started during the tick
        /// run after it.
        /// </summary>
        private void Tick()
        {
            if (callout == null || !accepted)
            {
                Say("no callout is running");
                return;
            }
            callout.Process();
            GameFiber.RunFibers();
            // HasEnded is read only after the fibers ran, so an End called by Process or by a
            // fiber in this tick is seen at once.
            if (callout.HasEnded)
            {
                Say(callout.GetType().Name + " has ended");
                // A traffic stop the player made during the callout is over with it.
                Functions.PlayerIsPerformingPullover = false;
                // With the field cleared, later ticks and accepts report that nothing is there
                // until the next offer.
                callout = null;
            }
        }

        private static Vector3 Position(string[] words, int first)
        {
            // InvariantCulture makes the dot the decimal mark on any locale, so "1.5" parses as
            // 1.5. Fewer than three words from first lands in the missing-words branch.
            return new Vector3(float.Parse(words[first], CultureInfo.InvariantCulture), float.Parse(words[first + 1], CultureInfo.InvariantCulture), float.Parse(words[first + 2], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The entity with that number, or a FormatException when there is no such one of that kind.
        /// </summary>
        private static T Find<T>(string number) where T : class, IHandleable
        {
            // A word that isn't an unsigned integer fails here with FormatException, the same
            // branch as an entity that isn't found.
            uint handle = uint.Parse(number, CultureInfo.InvariantCulture);
            // OfType keeps the kind check, so a vehicle's number given to cuff, which needs a Ped,
            // counts as not found.
            T found = World.Entities.OfType<T>().FirstOrDefault(handleable => handleable.Handle == handle);
            if (found == null)
            {
                throw new FormatException();
            }
            return found;
        }

        private static void Say(string text)
        {
            Console.WriteLine("[Host] " + text);
        }
    }
}
