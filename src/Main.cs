/*
 * Entry point for LSPDFR. On load it hooks the duty-state event and an assembly resolver, and each
 * time the player goes on duty it runs Handler.Initialize and then the update check. Finally only
 * writes cleanup lines to the log.
 */
using LSPD_First_Response.Mod.API;
using Rage;
using System;
using System.Reflection;
using System.Windows.Forms;
using UnsafeCallouts.Extensions;

namespace UnsafeCallouts
{
    public class Main : Plugin
    {
        public override void Initialize()
        {
            Functions.OnOnDutyStateChanged += OnDutyStateChangedHandler;
            Game.LogTrivial("Plugin UnsafeCallouts " + Assembly.GetExecutingAssembly().GetName().Version + " developed by Obritia with the help of Quarador has been initialized.");
            AppDomain.CurrentDomain.AssemblyResolve += LSPDFRResolveEventHandler;
        }

        public override void Finally()
        {
            Game.LogTrivial("\n");
            Game.LogTrivial("========== Unsafe Callouts ==========");
            Game.LogTrivial("[LOG]: Unsafe Callouts has been cleaned up.");
            Game.LogTrivial("========== Unsafe Callouts ==========");
            Game.LogTrivial("\n");
        }

        /// <summary>
        /// Going off duty does nothing; going on duty again repeats both calls.
        /// </summary>
        private static void OnDutyStateChangedHandler(bool onDuty)
        {
            if (onDuty)
            {
                Handler.Initialize();
                UpdateCheck.Check();
            }
        }

        private static Assembly LSPDFRResolveEventHandler(object sender, ResolveEventArgs args)
        {
            foreach (Assembly assembly in Functions.GetAllUserPlugins())
            {
                if (args.Name.ToLower().Contains(assembly.GetName().Name.ToLower()))
                    return assembly;
            }
            return null;
        }
    }
}
