// Stand-in for LSPDFR's callout base class and its attribute.
using System;
using LSPD_First_Response.Mod.API;
using Rage;

namespace LSPD_First_Response.Mod.Callouts
{
    public abstract class Callout
    {
        public string CalloutMessage { get; set; }

        public Vector3 CalloutPosition { get; set; }

        /// <summary>
        /// Set once End has run; LSPDFR ticks the callout no more.
        /// </summary>
        public bool HasEnded { get; private set; }

        public virtual bool OnBeforeCalloutDisplayed()
        {
            return true;
        }

        public virtual bool OnCalloutAccepted()
        {
            return true;
        }

        public virtual void Process()
        {
        }

        public virtual void End()
        {
            HasEnded = true;
        }

        public void ShowCalloutAreaBlipBeforeAccepting(Vector3 position, float radius)
        {
            Functions.Write("LSPDFR", "callout area of " + radius + " shown at " + position);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CalloutInfoAttribute : Attribute
    {
        /// <summary>
        /// Only the name is kept here; LSPDFR's attribute also keeps the probability, which weights
        /// how often the callout is picked.
        /// </summary>
        public CalloutInfoAttribute(string name, CalloutProbability probability)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public enum CalloutProbability
    {
        Medium,
    }
}
