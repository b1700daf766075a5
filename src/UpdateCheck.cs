/*
 * Compares the running assembly's version with a version string fetched from a web endpoint, then
 * shows either an update warning or a loaded notice. Check calls MostRecentVersion first because
 * that method sets retrievedVersion, the shared field Check compares against.
 */
using Rage;
using System;
using System.Net;
using System.Reflection;

namespace UnsafeCallouts
{
    internal static class UpdateCheck
    {
        private static readonly string endpoint = "https://www.lcpdfr.com/applications/downloadsng/interface/api.php?do=checkForUpdates&fileId=38051&textOnly=1";
        private static Version currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
        private static Version retrievedVersion;

        internal static void Check()
        {
            MostRecentVersion();

            // Version compares major, minor, build and revision in order, so 1.3 is greater than
            // 1.2.9.0. If the fetch or parse failed, retrievedVersion is null; currentVersion then
            // counts as greater, and the loaded notice shows.
            if (retrievedVersion > currentVersion)
            {
                Game.DisplayNotification("new_editor", "warningtriangle", "~b~Unsafe Callouts Warning", "~y~A new update available!", $"Installed version: ~r~{currentVersion}\n~s~New version: ~g~{retrievedVersion}.0");
            }
            else
            {
                Game.DisplayNotification("web_lossantospolicedept", "web_lossantospolicedept", "~b~Unsafe Callouts", $"~y~v.{currentVersion} ~p~by Obritia", "has been loaded ~g~succesfully.");
            }
        }

        private static void MostRecentVersion()
        {
            WebClient wc = new WebClient();
            string reply = "";

            try
            {
                // On either kind of exception reply stays "", which TryParse rejects below.
                reply = wc.DownloadString(endpoint);
            }
            catch (WebException e)
            {
                Game.LogTrivial($"[Unsafe Callouts] ERROR: Unable to get most recent version from endpoint {endpoint}\nError: {e}");
            }
            catch (Exception e)
            {
                Game.LogTrivial($"[Unsafe Callouts] ERROR: A non-WebException occurred while downloading the string from endpoint {endpoint}\nError: {e}");
            }
            finally
            {
                // Runs whether or not the download succeeded, so the client is disposed on every
                // path.
                wc.Dispose();
            }

            // Only text that Version.TryParse accepts, such as "1.4.2", counts; otherwise
            // retrievedVersion is set to null, for example for "" or a string with more than four
            // parts.
            if (Version.TryParse(reply, out retrievedVersion))
            {
                Game.LogTrivial($"[Unsafe Callouts] SUCCESS: Most recent version is {retrievedVersion} (retrieved from endpoint {endpoint}).");
            }
            else
            {
                Game.LogTrivial($"[Unsafe Callouts] ERROR: Failed to parse update reply from endpoint {endpoint} as a Version.\nRetrieved string was {reply}");
            }
        }
    }
}
