// Stand-in for the game's entities as RAGE Plugin Hook hands them out: peds, vehicles and blips.
// Tasks take effect at once and record what the ped is doing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Dynamic;
using System.Linq;

namespace Rage
{
    public abstract class Entity : IHandleable
    {
        private Vector3 position;

        protected Entity(Model model, Vector3 position, float heading)
        {
            Model = model;
            this.position = position;
            Heading = heading;
            Handle = World.Add(this);
        }

        public uint Handle { get; }

        public Model Model { get; }

        public virtual Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public float Heading { get; set; }

        public bool IsPersistent { get; set; }

        /// <summary>
        /// A bag of named values; a name that was never set reads as null.
        /// </summary>
        public dynamic Metadata { get; } = new MetadataBag();

        public bool IsValid()
        {
            return World.Entities.Contains(this);
        }

        public float DistanceTo(Vector3 position)
        {
            return Position.DistanceTo(position);
        }

        public float DistanceTo(Entity entity)
        {
            return DistanceTo(entity.Position);
        }

        /// <summary>
        /// Heading 0 faces +Y and grows counter-clockwise.
        /// </summary>
        public Vector3 GetOffsetPositionFront(float distance)
        {
            // Uses the heading alone and keeps the height; Rage works from the entity's full
            // rotation, so pitch and roll also move the point.
            double radians = Heading * Math.PI / 180.0;
            return new Vector3(Position.X - distance * (float)Math.Sin(radians), Position.Y + distance * (float)Math.Cos(radians), Position.Z);
        }

        public Blip AttachBlip()
        {
            return new Blip(this);
        }

        public void Delete()
        {
            World.Entities.Remove(this);
        }

        /// <summary>
        /// Hands the entity back to the game, which keeps it until it is deleted.
        /// </summary>
        public void Dismiss()
        {
            IsPersistent = false;
        }

        private class MetadataBag : DynamicObject
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                values.TryGetValue(binder.Name, out result);
                return true;
            }

            public override bool TrySetMember(SetMemberBinder binder, object value)
            {
                values[binder.Name] = value;
                return true;
            }
        }
    }

    public class Ped : Entity
    {
        private static readonly string[] randomModels = { "A_M_Y_SKATER_01", "A_F_Y_HIPSTER_01", "A_M_M_BUSINESS_01", "A_F_M_TOURIST_01", "A_M_Y_STWHI_01" };
        private Vehicle vehicle;

        /// <summary>
        /// Picks one of five fixed models here; Rage spawns a random ped model from the game.
        /// </summary>
        public Ped(Vector3 position) : this(randomModels[World.Random.Next(randomModels.Length)], position, 0f)
        {
        }

        public Ped(Model model, Vector3 position, float heading) : base(model, position, heading)
        {
            Health = 200;
            Tasks = new TaskInvoker(this);
            Inventory = new Inventory();
            Activity = "standing";
        }

        public override Vector3 Position
        {
            get { return vehicle != null ? vehicle.Position : base.Position; }
            set { vehicle = null; base.Position = value; }
        }

        public int Health { get; set; }

        public bool IsDead => Health <= 0;

        /// <summary>
        /// The host cuffs a ped by setting it.
        /// </summary>
        public bool IsCuffed { get; set; }

        /// <summary>
        /// Guessed from the model name here; Rage asks the game for the ped's gender.
        /// </summary>
        public bool IsFemale => Model.Name.ToUpperInvariant().Contains("_F_");

        public bool IsOnFoot => vehicle == null;

        public bool BlockPermanentEvents { get; set; }

        public RelationshipGroup RelationshipGroup { get; set; }

        public TaskInvoker Tasks { get; }

        public Inventory Inventory { get; }

        /// <summary>
        /// What the ped's last task has it doing.
        /// </summary>
        public string Activity { get; internal set; }

        public void Face(Entity entity)
        {
            Heading = (float)(Math.Atan2(-(entity.Position.X - Position.X), entity.Position.Y - Position.Y) * 180.0 / Math.PI);
        }

        public void WarpIntoVehicle(Vehicle vehicle, int seatIndex)
        {
            // The seat index is ignored and the ped only follows the vehicle's position; Rage
            // places it in that seat, -1 being the driver's.
            this.vehicle = vehicle;
        }

        public Ped[] GetNearbyPeds(int maxPeds)
        {
            return World.Entities.OfType<Ped>().Where(ped => ped != this).OrderBy(ped => ped.DistanceTo(Position)).Take(maxPeds).ToArray();
        }

        public override string ToString()
        {
            return "ped " + Model + " at " + Position + (IsDead ? ", dead" : "") + (IsCuffed ? ", cuffed" : "")
                + (vehicle != null ? ", in vehicle #" + vehicle.Handle : ", on foot") + ", " + Activity
                + (Inventory.Weapons.Count > 0 ? ", weapons: " + string.Join(" ", Inventory.Weapons) : "")
                + string.Concat(World.Entities.OfType<Blip>().Where(blip => blip.Entity == this).Select(blip => ", blip #" + blip.Handle));
        }

        /// <summary>
        /// Setting the position takes the ped out of its vehicle, and it stands where the vehicle is.
        /// </summary>
        internal void LeaveVehicle()
        {
            Position = vehicle != null ? vehicle.Position : Position;
        }
    }

    /// <summary>
    /// Each task here only sets Activity at once; in Rage a task hands the ped to game AI that
    /// carries it out over time.
    /// </summary>
    public class TaskInvoker
    {
        private readonly Ped ped;

        internal TaskInvoker(Ped ped)
        {
            this.ped = ped;
        }

        public void FightAgainst(Ped target)
        {
            ped.Activity = "fighting #" + target.Handle;
        }

        /// <summary>
        /// Picks the nearest live ped within the radius whose group this ped's group hates.
        /// </summary>
        public void FightAgainstClosestHatedTarget(float radius)
        {
            Ped target = World.Entities.OfType<Ped>()
                .Where(other => other != ped && !other.IsDead && other.DistanceTo(ped) <= radius && Game.Hates(ped.RelationshipGroup, other.RelationshipGroup))
                .OrderBy(other => other.DistanceTo(ped)).FirstOrDefault();
            ped.Activity = target != null ? "fighting #" + target.Handle : "looking for a hated target";
        }

        public void ReactAndFlee(Ped fleeFrom)
        {
            ped.Activity = "fleeing from #" + fleeFrom.Handle;
        }

        public void AimWeaponAt(Entity target, int duration)
        {
            // The duration is ignored here; in Rage the aim lasts that long.
            ped.Activity = "aiming at #" + target.Handle;
        }

        public void CruiseWithVehicle(float speed, VehicleDrivingFlags flags)
        {
            // Nothing moves here; in Rage the ped drives its vehicle at this speed under the given
            // flags.
            ped.Activity = "cruising at " + speed + " (" + flags + ")";
        }

        public void Wander()
        {
            ped.Activity = "wandering";
        }

        public void Clear()
        {
            ped.Activity = "standing";
        }

        public void LeaveVehicle(LeaveVehicleFlags flags)
        {
            // The ped is out at once and the flags are ignored; in Rage it climbs out over time as
            // the flags allow.
            ped.LeaveVehicle();
            ped.Activity = "standing";
        }

        public void PutHandsUp(int duration, Ped facing)
        {
            // The duration is ignored here; Rage keeps the hands up for that long.
            ped.Activity = "hands up to #" + facing.Handle;
        }
    }

    public class Inventory
    {
        public List<string> Weapons { get; } = new List<string>();

        public void GiveNewWeapon(string weaponName, short ammoCount, bool equipNow)
        {
            // The ammo count is ignored here; Rage gives the weapon that much ammunition.
            Weapons.Add(weaponName + (equipNow ? "(in hand)" : ""));
        }
    }

    public class Vehicle : Entity
    {
        public Vehicle(Model model, Vector3 position) : base(model, position, 0f)
        {
            LicensePlate = string.Concat(World.Random.Next(10, 100), (char)('A' + World.Random.Next(26)), (char)('A' + World.Random.Next(26)), (char)('A' + World.Random.Next(26)), World.Random.Next(100, 1000));
            Windows = new[] { new VehicleWindow(), new VehicleWindow(), new VehicleWindow(), new VehicleWindow() };
        }

        public bool IsEngineOn { get; set; }

        public Color PrimaryColor { get; set; }

        public string LicensePlate { get; set; }

        public VehicleWindow[] Windows { get; }

        public override string ToString()
        {
            return "vehicle " + Model + " plate " + LicensePlate + " at " + Position + (IsEngineOn ? ", engine on" : "")
                + (Windows[0].IsRolledDown ? ", window down" : "");
        }
    }

    public class VehicleWindow
    {
        public bool IsRolledDown { get; private set; }

        public void RollDown()
        {
            IsRolledDown = true;
        }

        public void RollUp()
        {
            IsRolledDown = false;
        }
    }

    public class Blip : IHandleable
    {
        private readonly Entity entity;
        private readonly Vector3 position;
        private readonly float radius;

        public Blip(Vector3 position) : this(position, 0f)
        {
        }

        public Blip(Vector3 position, float radius)
        {
            this.position = position;
            this.radius = radius;
            Handle = World.Add(this);
        }

        internal Blip(Entity entity)
        {
            this.entity = entity;
            Handle = World.Add(this);
        }

        public uint Handle { get; }

        internal Entity Entity => entity;

        public Vector3 Position => entity != null ? entity.Position : position;

        public Color Color { get; set; }

        public float Alpha { get; set; }

        public bool IsRouteEnabled { get; set; }

        public bool IsValid()
        {
            return World.Entities.Contains(this);
        }

        public void Delete()
        {
            World.Entities.Remove(this);
        }

        public override string ToString()
        {
            return "blip " + Color.Name + (entity != null ? " on #" + entity.Handle : " at " + Position + (radius > 0 ? ", radius " + radius : ""))
                + (IsRouteEnabled ? ", route" : "");
        }
    }

    public enum VehicleDrivingFlags
    {
        FollowTraffic,
    }

    public enum LeaveVehicleFlags
    {
        LeaveDoorOpen,
    }
}
