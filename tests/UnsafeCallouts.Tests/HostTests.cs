/*
 * Checks going on duty, unloading and the update check by rewriting the shipped settings file
 * through Play.OnDuty, then reading Handler's fields, the registered callouts and the captured
 * output. Every test shares the one host, so a test that changes shared state either goes on duty
 * with the shipped file first or puts things back in a finally block.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using LSPD_First_Response.Mod.API;
using UnsafeCallouts.Callouts;
using Xunit;

namespace UnsafeCallouts.Tests
{
    public class HostTests
    {
        [Fact]
        public void GoingOnDutyFollowsTheSettings()
        {
            // Each Replace needs its exact default text in the shipped file; if the text differs,
            // that setting keeps its default and the asserts below fail.
            string ini = Play.ShippedIni.Replace("Division=1", "Division=3").Replace("UnitType=LINCOLN", "UnitType=adam").Replace("Beat=18", "Beat=7")
                .Replace("InteractKey=Y", "InteractKey=E").Replace("EndCallout=End", "EndCallout=Delete").Replace("HomicideEnabled=true", "HomicideEnabled=false");
            string output = Play.OnDuty(ini);

            // Division 3, unit type adam and beat 7 become DIV_03 ADAM BEAT_07, with the numbers
            // padded to two digits and the type upper-cased.
            Assert.Equal("DIV_03 ADAM BEAT_07", Handler.unit);
            Assert.Equal(Keys.E, Handler.InteractKey);
            Assert.Equal(Keys.Delete, Handler.EndCalloutKey);
            // Turning Homicide off leaves seven registered callouts.
            Assert.Equal(7, Functions.RegisteredCallouts.Count);
            Assert.DoesNotContain(typeof(Homicide), Functions.RegisteredCallouts);
            Play.InOrder(output, "[Log] Unsafe Callouts, developed by Obritia, has been loaded succesfully.", "[LSPDFR] registered callout ArmedPursuit",
                "[LOG] SUCCESS: StopThePed plugin", "[LOG] SUCCESS: UltimateBackup plugin", "[LOG]: SUCCESS: CalloutInterface plugin", "Callouts and settings were loaded succesfully.");
            Assert.Contains("[Host] Homicide is not registered", Play.Run("start Homicide"));
        }

        [Fact]
        public void GoingOnDutyWithoutCompanionsWarnsOnScreenForTwo()
        {
            // The host loads the plugins first, so the companions are there to take out.
            Play.Run("duty off");
            // Every plugin other than UnsafeCallouts counts as a companion here.
            var companions = Functions.UserPlugins.Where(plugin => plugin.GetName().Name != "UnsafeCallouts").ToList();
            Functions.UserPlugins.RemoveAll(companions.Contains);
            string output;
            try
            {
                output = Play.OnDuty();
            }
            finally
            {
                // Put back in finally, so later tests still find the companions even if going on
                // duty throws.
                Functions.UserPlugins.AddRange(companions);
            }

            Play.InOrder(output, "[LOG] ERROR: StopThePed not found!", "[Notification] ~b~Unsafe Callouts Warning | ~y~StopThePed plugin by Rivenhall not found!",
                "[LOG] ERROR: UltimateBackup not found!", "[Notification] ~b~Unsafe Callouts Warning | ~y~Ultimate Backup plugin by Rivenhall not found!",
                "[LOG]: ERROR: CalloutInterface not found!");
            // Only StopThePed and UltimateBackup raise an on-screen warning; the missing
            // CalloutInterface is only logged.
            Assert.Equal(2, output.Split('\n').Count(line => line.Contains("Unsafe Callouts Warning")));
            Assert.False(Handler.isSTPRunning || Handler.isUBRunning || Handler.isCIRunning);
        }

        [Fact]
        public void AKeyNameThatCannotBeReadStopsTheLaterSettings()
        {
            // Going on duty with the shipped file first resets the settings, so the values below
            // come from this file alone.
            Play.OnDuty();
            string ini = Play.ShippedIni.Replace("Division=1", "Division=5").Replace("InteractKey=Y", "InteractKey=NotAKey").Replace("HomicideEnabled=true", "HomicideEnabled=false");
            string output = Play.OnDuty(ini);

            Assert.Contains("[ERROR]: Error while loading UnsafeCallouts.ini file.", output);
            // Division 5 comes before the bad key and is kept, the key stays Y, and
            // HomicideEnabled after it is never read, so Homicide stays registered.
            Assert.Equal("DIV_05 LINCOLN BEAT_18", Handler.unit);
            Assert.Equal(Keys.Y, Handler.InteractKey);
            Assert.Contains(typeof(Homicide), Functions.RegisteredCallouts);
        }

        [Fact]
        public void TheUpdateCheckWarnsOnlyOfAHigherVersion()
        {
            // With the endpoint refusing, going on duty still shows the loaded notice with the
            // installed version.
            Assert.Contains("[Notification] ~b~Unsafe Callouts | ~y~v.1.0.0.0 ~p~by Obritia | has been loaded ~g~succesfully.", Play.OnDuty());

            // Port 0 lets the system pick a free port, which is read back below to build the
            // endpoint.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            Task answer = Task.Run(() =>
            {
                using (TcpClient client = server.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    // A single read takes the request, whose content is ignored.
                    stream.Read(new byte[4096], 0, 4096);
                    // The body is the five bytes 2.1.0, matching Content-Length, and the
                    // connection closes after it.
                    byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 5\r\nConnection: close\r\n\r\n2.1.0");
                    stream.Write(reply, 0, reply.Length);
                }
            });
            Play.Endpoint = "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/";
            string output;
            try
            {
                output = Play.OnDuty();
                // Waits at most five seconds for the reply task to finish.
                answer.Wait(5000);
            }
            finally
            {
                // Resetting to the refusing port keeps the later tests off the network.
                Play.Endpoint = "http://127.0.0.1:1/";
                server.Stop();
            }

            Play.InOrder(output, "SUCCESS: Most recent version is 2.1.0", "[Notification] ~b~Unsafe Callouts Warning | ~y~A new update available! | Installed version: ~r~1.0.0.0 ~s~New version: ~g~2.1.0.0");
        }

        [Fact]
        public void UnloadingCleansUp()
        {
            Assert.Contains("[Log] [LOG]: Unsafe Callouts has been cleaned up.", Play.Run("unload"));
        }
    }
}
