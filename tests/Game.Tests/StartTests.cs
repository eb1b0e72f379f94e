/*
 * Runs a seeded host session from start through the loading screen into the lobby, checking the UI
 * and state at each stage, the save file and the log.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartLoadingGoesThroughTheLoadingScreenToTheLobby()
        {
            // seed 13 places an item touching the player while loading: its trigger must find its Start done
            using (var game = new HostSession(seed: 13))
            {
                // Sampled after one second, while still loading, the panel must show a numeric
                // loading value and a tip.
                string loading = game.Send("seconds 1", "show UI Canvas/Panel_Loading");
                Assert.Matches(@"Txt_Loading: \d+", loading);
                Assert.Contains("Txt_Tip: ", loading);

                game.ToLobby();
                string state = game.Send("state");
                Assert.Equal("READY", HostSession.Value(state, "state"));
                Assert.Contains("Page_Start/Panel_Dino/Num_Level: 1", game.Send("show UI Canvas/Page_Start"));
                // In the lobby the loading panel must be gone, so asking for it yields an error.
                Assert.Contains("error: no object", game.Send("show UI Canvas/Panel_Loading"));
                Assert.True(File.Exists(Path.Combine(game.DataPath, "savedGame.gd")));
                // Any exception logged during start, such as from the item trigger above, fails
                // the test.
                Assert.DoesNotContain("Exception", game.Log);
            }
        }
    }
}
