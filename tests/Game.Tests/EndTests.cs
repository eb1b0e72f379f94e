/*
 * Plays whole games through a HostSession, sending text commands such as "state", "seconds N",
 * "call path Component.Method", "show path" and "key Name", and checks the end of a game against
 * the text that comes back. The tests cover continuing with jewels or ads, the game-over panel,
 * the result page and its experience count, level-up, achievements and leaderboard reports, baby
 * experience, interstitial ads and the return to the lobby. The helpers at the end bring a session
 * from PLAY to death or to the result page and back to the lobby, so each test starts its checks
 * from a known state. Achieved and Reported turn output text into achievement indices numbered the
 * same way, so that what a record reaches can be compared with what was reported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.HostSession;

namespace Game.Tests
{
    // Issue 7: the end of a game, played from the host: continue, game over, the result page, back to the lobby.
    public class EndTests
    {
        /// <summary>
        /// Continue and Result are command prefixes that only need a method name appended. Continue
        /// + "Game_Stop" calls that method of UIAskContinue on this popup, and Result does the same
        /// for ResultManager on the result page.
        /// </summary>
        const string Ask = "UI Canvas/Pop_AskContinue";
        const string Continue = "call " + Ask + " UIAskContinue.";
        const string Result = "call UI Canvas/Page_Result ResultManager.";

        [Fact]
        public void ContinueWithJewelsCostsOneTwoThreeJewelsAndTheFourthDeathEndsTheGame()
        {
            using (var game = new HostSession(OlderVersion()))
            {
                game.ToPlay();
                Assert.Equal(100, game.Number("jewel"));
                // This is the expected jewel balance. Continue n (counted from 0) costs n + 1, so
                // 100 becomes 99, 97 and then 94, and 94 must still be the balance after the
                // fourth death.
                long jewels = 100;
                for (int n = 0; n < 3; n++)
                {
                    Assert.Equal("CONTINUE", Play(game, false));
                    string pop = game.Send("show " + Ask);
                    // Txt_Amount is the price of this continue and Txt_Ask counts the continues
                    // already used; on the second death they read 2 and (1/3).
                    Assert.Contains("Txt_Amount: " + (n + 1), pop);
                    Assert.Contains("Txt_Ask: 继续? (" + n + "/3)", pop);
                    // The pattern allows a single digit followed by the line end, so the countdown
                    // must read 1 to 5. The yes button must not be off while there are jewels
                    // enough.
                    Assert.Matches(@"Txt_TimeLeft: [1-5]\r?\n", pop);
                    Assert.DoesNotContain("Btn_Yes: (off)", pop);

                    // Paying starts the countdown popup at once and restores hp to 200. State and
                    // popup are read in the same output, so all the checks refer to the same
                    // moment.
                    string paid = game.Send(Continue + "Game_Continue true", "state", "show UI Canvas/Pop_CountWait");
                    jewels -= n + 1;
                    Assert.Equal("COUNTWAIT", Value(paid, "state"));
                    Assert.Equal(jewels.ToString(), Value(paid, "jewel"));
                    Assert.Equal("200", Value(paid, "hp"));
                    Assert.DoesNotContain("(inactive)", paid);

                    // Four seconds of game time are enough for the countdown to finish, hide its
                    // popup and return to PLAY.
                    string resumed = game.Send("seconds 4", "state", "show UI Canvas/Pop_CountWait");
                    Assert.Equal("PLAY", Value(resumed, "state"));
                    Assert.Contains("Pop_CountWait: (inactive)", resumed);
                }
                // Once three continues are used, the fourth death goes straight to GAMEOVER, the
                // popup stays hidden and the balance is unchanged.
                Assert.Equal("GAMEOVER", Play(game, false));
                Assert.Contains("(inactive)", game.Send("show " + Ask));
                Assert.Equal(jewels, game.Number("jewel"));
            }
        }

        [Fact]
        public void AdsContinueWhileFewerThanTwoContinuesAFailedAdAsksAgainThenTheCountdownEndsTheGame()
        {
            using (var game = new HostSession())
            {
                game.ToPlay();
                // asked[n] is the request expected when the ad fails on continue n: an
                // interstitial the first time, a rewarded video the second. The other request must
                // not appear in the same output.
                string[] asked = { "Ad: interstitial requested", "Ad: rewarded video requested" };
                for (int n = 0; n < 2; n++)
                {
                    Assert.Equal("CONTINUE", Play(game, false));
                    Assert.Contains("Btn_Yes: (off)", game.Send("show " + Ask));   // no jewels

                    string failed = game.Send(Continue + "Failed_WatchingAd", "state", "show UI Canvas/Pop_FailedAd");
                    Assert.Contains(asked[n], failed);
                    Assert.DoesNotContain(asked[1 - n], failed);
                    Assert.Equal("FAILEDAD", Value(failed, "popup"));
                    Assert.Contains("Txt_Failed: 加载广告失败", failed);
                    // Pop_Disappear takes effect within a second, after which no popup is open.
                    Assert.Equal("NONE", Value(game.Send("call UI Canvas/Pop_FailedAd ClosePopup.Pop_Disappear", "seconds 1", "state"), "popup"));

                    // A watched ad continues the same way jewels do, through COUNTWAIT back to
                    // PLAY after four seconds, and the jewel balance stays 0.
                    string watched = game.Send(Continue + "Watching_Ad", "state", "seconds 4", "state");
                    Assert.Equal(new[] { "COUNTWAIT", "PLAY" }, States(watched));
                    Assert.Equal("0", Value(watched, "jewel"));
                }
                Assert.Equal("CONTINUE", Play(game, false));
                Assert.Contains("Txt_Ask: 继续? (2/3)", game.Send("show " + Ask));
                // After two ad continues, watching an ad is refused. The state stays CONTINUE, no
                // ad line is logged, the countdown keeps running (1 to 3 shown after two seconds),
                // and it ends in GAMEOVER.
                string refused = game.Send(Continue + "Watching_Ad", "state", "seconds 2", "show " + Ask, "seconds 4", "state");
                Assert.Equal(new[] { "CONTINUE", "GAMEOVER" }, States(refused));
                Assert.Matches(@"Txt_TimeLeft: [1-3]\r?\n", refused);
                Assert.DoesNotContain("Ad:", refused);
            }
        }

        [Fact]
        public void QuitGameDuringPlayShowsTheGameOverPanelAndAfterFiveSecondsTheResultPage()
        {
            using (var game = new HostSession())
            {
                game.ToPlay();
                // Quit_Game after two seconds of play ends the game at once. The game-over panel
                // stays visible and the state is still GAMEOVER 4.5 seconds later.
                string over = game.Send("seconds 2", "call UI Manager UIManager.Quit_Game", "state", "show UI Canvas/Panel_GameOver", "seconds 4.5", "state");
                Assert.Equal(new[] { "GAMEOVER", "GAMEOVER" }, States(over));
                Assert.DoesNotContain("(inactive)", over);
                Assert.DoesNotContain("quit", over);
                // One more second, 5.5 in all, hides the panel and brings the result page. No
                // dinosaur was fought, so the kill count reads 0.
                string result = game.Send("seconds 1", "state", "show UI Canvas/Panel_GameOver", "show UI Canvas/Page_Result");
                Assert.Equal("RESULT", Value(result, "state"));
                Assert.Contains("Panel_GameOver: (inactive)", result);
                Assert.Contains("Page_Result/Panel_Result/Panel_Kill/Num_Kill: 0", result);
            }
        }

        [Theory]
        [InlineData("key Cancel")]
        [InlineData(Continue + "Game_Stop")]
        public void BackOrStopOnTheContinuePopupEndsTheGameAndSubmitOpensTheResultPage(string command)
        {
            using (var game = new HostSession())
            {
                game.ToPlay();
                Assert.Equal("CONTINUE", Play(game, false));
                // Either command turns CONTINUE into GAMEOVER and hides the popup within a second.
                // Submit then opens the result page at once, without the five-second wait seen
                // after Quit_Game.
                string over = game.Send(command, "state", "seconds 1", "show " + Ask);
                Assert.Equal("GAMEOVER", Value(over, "state"));
                Assert.Contains(Ask + ": (inactive)", over);
                Assert.Equal("RESULT", Value(game.Send("key Submit", "state"), "state"));
            }
        }

        [Fact]
        public void ResultPageShowsThisGamesRecordAndCountsTheExperienceIntoTheLevelBar()
        {
            using (var game = new HostSession())
            {
                game.ToPlay();
                // The player fights with the shock skill until death, so kills and coins are above
                // zero when Game_Stop ends the game.
                Assert.Equal("CONTINUE", Play(game, true));
                string over = game.Send(Continue + "Game_Stop", "state");
                double kills = Num(over, "kills"), score = Num(over, "score"), coins = Num(over, "coin");
                double time = double.Parse(Value(over, "playtime"), CultureInfo.InvariantCulture);
                Assert.True(kills > 0 && coins > 0);

                string result = game.Send("key Submit", "state", "show UI Canvas/Page_Result");
                Assert.Equal("RESULT", Value(result, "state"));
                double total = Num(result, "score");
                // The result score adds ten points per second of play, give or take one. For
                // example, a playtime of 37.4 s must add 373 to 375 to the score of the finished
                // game.
                Assert.InRange(total - score, (long)(time * 10) - 1, (long)(time * 10) + 1);
                Assert.Equal(kills, Num(result, "Num_Kill"));
                Match shown = Regex.Match(result, "Num_Time: (\\d\\d)' (\\d\\d)\"");
                // Num_Time shows minutes and whole seconds, so it must lie between time - 1 and
                // time. For example, a playtime of 65.8 s shown as 01' 05" gives 65, which passes.
                Assert.InRange(int.Parse(shown.Groups[1].Value) * 60 + int.Parse(shown.Groups[2].Value), time - 1, time);
                Assert.Equal(total, Num(result, "Panel_Score/Num_Score"));
                Assert.Equal(coins, Num(result, "Panel_Gold/Num_Gold"));
                double exp = Num(result, "Panel_Result/Panel_Exp/Num_Exp");
                Assert.True(exp > 0);
                // Next has no effect while the experience is still being counted.
                Assert.Equal("RESULT", Value(game.Send(Result + "Button_Next", "state"), "state"));   // still counting

                // Three seconds in, the saved experience is still below this game's total. 22
                // seconds more bring it to exactly that total, shown against the level-1 limit of
                // 1000.
                Assert.True(Num(game.Send("seconds 3", "state"), "experience") < exp, "a step each 0.3 s");
                string counted = game.Send("seconds 22", "state", "show UI Canvas/Page_Result");
                Assert.Equal(exp, Num(counted, "experience"));
                Assert.Contains("Panel_Level/Panel_Exp/Num_Exp: " + exp + "/1000", counted);
                Assert.DoesNotContain("Social:", game.Log);   // not signed in
            }
        }

        [Fact]
        public void ExperiencePastTheLevelLimitLevelsUpWithNewValuesAndCarriesTheRestOver()
        {
            using (var game = new HostSession())
            {
                game.ToLobby();
                string result = null;
                long before = 0;
                // The loop plays at most 8 games and stops after the first one whose result shows
                // level 2. result is null only before the first game.
                for (int g = 0; g < 8 && (result == null || Num(result, "level") == 1); g++)
                {
                    // before holds the experience from before the last game played, which the
                    // level-up check below needs.
                    before = game.Number("experience");
                    game.ToPlay();
                    Play(game, true);
                    game.Send(Continue + "Game_Stop");
                    // The wait of 25 seconds lets the count finish, so the state, the page and the
                    // level-up popup are read after it.
                    result = game.Send("key Submit", "show UI Canvas/Page_Result", "seconds 25", "state", "show UI Canvas/Page_Result", "show UI Canvas/Pop_LevelUp");
                    // While the level is still 1, Next returns to the lobby for another game.
                    // After a level-up the page is left open so the popup can be checked.
                    if (Num(result, "level") == 1) game.Send(Result + "Button_Next", "seconds 1");
                }
                Assert.Equal(2, Num(result, "level"));
                // The experience beyond the limit carries over. For example, 900 before plus 250
                // gained leaves 150 toward the level-2 limit of 2000.
                Assert.Equal(before + Num(result, "Panel_Result/Panel_Exp/Num_Exp") - 1000, Num(result, "experience"));
                Assert.Equal("LEVELUP", Value(result, "popup"));
                Assert.Contains("Pop_LevelUp/Panel_Title/Txt_Title: 等级 2", result);
                Assert.Contains("Num_Level: 2", result);
                Assert.Contains("Num_Exp: " + Num(result, "experience") + "/2000", result);
                foreach (string v in new[] { "Num_Health: 210.0", "Num_Damage: 21.0", "Num_Speed: 20.1" }) Assert.Contains(v, result);

                Assert.Equal("RESULT", Value(game.Send(Result + "Button_Next", "seconds 1", "state"), "state"));   // the popup is open
                // Next leaves the result page only once the level-up popup is closed. The lobby
                // then shows health 210, and a new game starts with 210 hp instead of 200.
                game.Send("call UI Canvas/Pop_LevelUp ClosePopup.Pop_Disappear", "seconds 1", Result + "Button_Next", "seconds 1");
                Assert.Contains("Panel_Dino/Num_Health: 210.00", game.Send("show UI Canvas/Page_Start"));
                game.ToPlay();
                Assert.Equal(210, game.Number("hp"));
            }
        }

        [Fact]
        public void SignedInAchievementsShowOneByOneWithRewardsAndTheHighScoreGoesToTheLeaderboard()
        {
            // Both sessions use this data path, so the second one reads what the first one saved.
            string data = HostSession.NewDataPath();
            using (var game = new HostSession(data))
            {
                game.ToLobby();
                game.Send("call GameManager GPG.GPGSignIn", "seconds 1");

                // one kill, then quit: the high score is reported; one kill reaches the first kill achievement
                game.ToPlay();
                // Play stops as soon as one kill is counted, so kills is exactly 1 and only the
                // first kill achievement, index 0, is reached.
                Play(game, true, s => Num(s, "kills") > 0);
                string first = EndAndSubmit(game, "call UI Manager UIManager.Quit_Game");
                Assert.Equal(1, Num(first, "kills"));
                Assert.Contains(0, Reported(first));
                Assert.Contains("Social: score " + Num(first, "score") + " reported to YOUR_LEADERBOARD_ID", first);
                // Every achievement reached was reported, in the order Achieved lists them.
                // CloseAchievements then steps through their popups back to the lobby.
                Assert.Equal(Achieved(first), Reported(first));
                CloseAchievements(game, first);

                // a lower score is not reported
                game.ToPlay();
                // Nothing is played before Quit_Game, so the score stays below the first game's.
                // No score is reported, and no achievement either, since all of them were already
                // earned.
                string low = EndAndSubmit(game, "call UI Manager UIManager.Quit_Game");
                Assert.True(Num(low, "score") < Num(first, "score"));
                Assert.DoesNotContain("Social:", low);
                CloseAchievements(game, low);

                // more kills and more than a minute: each new achievement once, in order, with its reward
                string third = PlayAMinute(game);
                int[] got = Reported(third);
                // Only the achievements not reached in the first game are reported, in Achieved's
                // order. Index 5 (more than one minute of play) must be among them, because
                // PlayAMinute plays past 61 seconds.
                Assert.Equal(Achieved(third).Except(Achieved(first)), got);
                if (Num(third, "score") > Num(first, "score")) Assert.Contains("Social: score " + Num(third, "score") + " reported", third);
                Assert.Contains(5, got);
                Assert.Equal("ACHIEVEMENT", Value(third, "popup"));
                CloseAchievements(game, third);
            }
            using (var again = new HostSession(data))
            {
                again.ToLobby();
                // Achievement 5 pays 10,000 coins (Amounts[5]). Finding them in a new session on
                // the same data path shows the reward was saved.
                Assert.True(again.Number("coin") >= 10000);   // the rewards are in the save
            }
        }

        [Fact]
        public void BabiesGainTheExperienceOfThisGamesPlayTime()
        {
            using (var game = new HostSession())
            {
                game.ToLobby();
                game.Send("call GameManager GPG.GPGSignIn", "seconds 1");
                // The minute of play earns achievement 5 and its coins before Button_BuyBaby is
                // called. Afterwards babies reads 1/0, and the number after the slash is what the
                // loop tracks.
                CloseAchievements(game, PlayAMinute(game));   // 10,000 coins
                game.Send("call UI Canvas/Page_Start/Panel_Items UIItemManager.Button_BuyBaby");
                Assert.Equal("1/0", game.State("babies"));

                long exp = 0;
                foreach (int seconds in new[] { 40, 20 })
                {
                    game.ToPlay();
                    string played = game.Send("seconds " + seconds, "state");
                    Assert.Equal("PLAY", Value(played, "state"));
                    double time = double.Parse(Value(played, "playtime"), CultureInfo.InvariantCulture);
                    CloseAchievements(game, EndAndSubmit(game, "call UI Manager UIManager.Quit_Game"));
                    long now = long.Parse(game.State("babies").Split('/')[1]);
                    // Games of 40 and then 20 seconds must each raise the number after the slash
                    // by that game's playtime, within 2. For example it goes from 0 to about 40,
                    // then to about 60.
                    Assert.InRange(now - exp, time - 2, time + 2);
                    exp = now;
                }
            }
        }

        [Fact]
        public void AnInterstitialComesAfterThreePlaysWithoutAContinue()
        {
            using (var game = new HostSession())
            {
                game.ToLobby();
                // Five games, the second one ended by quitting. Only games ended with Game_Stop
                // need a death first to reach the continue popup.
                string[] ends = { Continue + "Game_Stop", "call UI Manager UIManager.Quit_Game", Continue + "Game_Stop", Continue + "Game_Stop", Continue + "Game_Stop" };
                for (int g = 0; g < ends.Length; g++)
                {
                    game.ToPlay();
                    if (ends[g].Contains("Game_Stop")) Assert.Equal("CONTINUE", Play(game, false));
                    string result = EndAndSubmit(game, ends[g]);
                    // Exactly one interstitial is shown, in the result output of the fifth game,
                    // and none in the four before it.
                    Assert.Equal(g == 4 ? 1 : 0, Regex.Matches(result, "Ad: interstitial shown").Count);
                    game.Send(Result + "Button_Next", "seconds 1");
                }
            }
        }

        [Fact]
        public void NextGoesBackToTheLobbyReadyForAnotherGameWithThisGamesCoinsSaved()
        {
            string data = HostSession.NewDataPath();
            double coins;
            using (var game = new HostSession(data))
            {
                game.ToPlay();
                Play(game, true);
                string result = EndAndSubmit(game, Continue + "Game_Stop");
                coins = Num(result, "coin");
                Assert.True(coins > 0);

                string lobby = game.Send(Result + "Button_Next", "seconds 1", "state", "show UI Canvas/Page_Result", "show UI Canvas/Page_Start");
                Assert.Equal("READY", Value(lobby, "state"));
                // Back in the lobby, hp, kills and playtime are reset for the next game.
                Assert.Equal(new[] { "200", "0", "0.0" }, new[] { "hp", "kills", "playtime" }.Select(k => Value(lobby, k)));
                Assert.Contains("Page_Result: (inactive)", lobby);
                // The "#,#,#" format groups the thousands, so 1234 coins read "1,234".
                Assert.Contains("Panel_Currency/Txt_Coin: " + coins.ToString("#,#,#", CultureInfo.InvariantCulture), lobby);
                game.ToPlay();
                Assert.Equal("PLAY", game.State("state"));
            }
            using (var again = new HostSession(data))
            {
                again.ToLobby();
                Assert.Equal(coins, again.Number("coin"));
            }
        }

        // ---- helpers

        // Plays as a player would, walking to the nearest dinosaur (the stick points relative to the camera) and
        // fighting it (with the shock skill), until the play ends or stop holds; returns the state then.
        static string Play(HostSession game, bool shock, Func<string, bool> stop = null)
        {
            // Each round takes at least one second of game time, so 600 rounds give up after ten
            // minutes or more of play.
            for (int i = 0; i < 600; i++)
            {
                string s = game.Send("state", "dinos");
                if (Value(s, "state") != "PLAY" || (stop != null && stop(s))) return Value(s, "state");
                // Only the first dinosaur line is used. x and z are taken as the ground position
                // and dist as the distance; with no match, dist is 0 and the player does not walk.
                Match d = Regex.Match(s, @"^\S+ at \(([-\d.]+), [-\d.]+, ([-\d.]+)\) dist ([\d.]+)", RegexOptions.Multiline);
                var cmds = new List<string>();
                float dist = d.Success ? F(d.Groups[3].Value) : 0f;
                if (dist > 6f)
                {
                    game.Steer(s, F(d.Groups[1].Value), F(d.Groups[2].Value));
                    // The stick is held longer the farther the dinosaur is: (dist - 4) / 20 s,
                    // clamped to 0.1–1 s. A distance of 16 gives 0.6 s before the release.
                    cmds.Add(string.Format(CultureInfo.InvariantCulture, "seconds {0:0.00}", Math.Clamp((dist - 4f) / 20f, 0.1f, 1f)));
                    cmds.Add("release");
                }
                // The shock is used only within 12 units of a dinosaur, and only when the caller
                // asks for it.
                if (shock && d.Success && dist < 12f) cmds.Add("call Player PlayerManager.Button_Shock");
                cmds.Add("seconds 1");
                game.Send(cmds.ToArray());
            }
            throw new Xunit.Sdk.XunitException("the play did not end");
        }

        // A game of more than a minute (continued by ads when the player dies), ended by quitting: the result page.
        static string PlayAMinute(HostSession game)
        {
            game.ToPlay();
            // Play returns "PLAY" only when the stop condition holds, that is, after more than 61
            // seconds. Any other result is a death, answered by an ad continue and four seconds
            // for the countdown.
            while (Play(game, true, s => double.Parse(Value(s, "playtime"), CultureInfo.InvariantCulture) > 61) != "PLAY")
                game.Send(Continue + "Watching_Ad", "seconds 4");
            return EndAndSubmit(game, "call UI Manager UIManager.Quit_Game");
        }

        // Ends the game with the command, then Submit on the game-over panel; the result page after the count.
        static string EndAndSubmit(HostSession game, string command)
        {
            // The 25 seconds cover the experience count on the result page, so the output shows
            // the final figures.
            string output = game.Send(command, "key Submit", "seconds 25", "state", "show UI Canvas/Page_Result");
            Assert.Equal("RESULT", Value(output, "state"));
            return output;
        }

        // The achievements popup shows the reported ones one by one, each with its reward; Next waits for the last.
        static void CloseAchievements(HostSession game, string result)
        {
            int[] ids = Reported(result);
            double coins = Num(result, "coin"), jewels = Num(result, "jewel");
            for (int n = 0; n < ids.Length; n++)
            {
                int id = ids[n];
                // Kill and level achievements (indices 0–4 and 10–14) pay jewels, and minute
                // achievements (5–9) pay coins.
                bool jewel = id < 5 || id >= 10;
                // The first reward is already included in the result's coin and jewel figures.
                // Each later reward is added when its popup shows.
                if (n > 0 && jewel) jewels += Amounts[id];
                else if (n > 0) coins += Amounts[id];
                string pop = game.Send("show UI Canvas/Pop_Achievement", Result + "Button_Next", "state");
                Assert.Equal(new[] { "RESULT", "ACHIEVEMENT" }, new[] { Value(pop, "state"), Value(pop, "popup") });
                // For example, achievement 5 shows "Txt_Amount: 10,000".
                Assert.Contains("Txt_Amount: " + Amounts[id].ToString("#,#,#", CultureInfo.InvariantCulture), pop);
                Assert.Equal(new[] { coins, jewels }, new[] { Num(pop, "coin"), Num(pop, "jewel") });
                game.Send(Result + "Close_PopAchievement", "seconds 1");
            }
            // With no reported achievements the loop is skipped, and no popup may be open. Either
            // way, Next must reach the lobby.
            Assert.Equal("NONE", game.State("popup"));
            Assert.Equal("READY", Value(game.Send(Result + "Button_Next", "seconds 1", "state"), "state"));
        }

        /// <summary>
        /// The reward for each achievement index uses Achieved's numbering: 0–4 for kills, 5–9 for
        /// minutes, 10–14 for levels.
        /// </summary>
        static readonly long[] Amounts = { 1, 10, 100, 1000, 10000, 10000, 20000, 30000, 50000, 100000, 5, 10, 20, 50, 100 };

        // The achievements this game's record reaches: kills and levels of at least 1/10/100... and 5/10/20/50/100, more minutes than 1/5/10/30/60.
        static int[] Achieved(string state)
        {
            long[][] limits = { new long[] { 1, 10, 100, 1000, 10000 }, new long[] { 1, 5, 10, 30, 60 }, new long[] { 5, 10, 20, 50, 100 } };
            double[] values = { Num(state, "kills"), double.Parse(Value(state, "playtime"), CultureInfo.InvariantCulture) / 60.0, Num(state, "level") };
            // The index is tier + 5 × kind, listed tier by tier. For example, 12 kills, 65 s and
            // level 1 give [0, 5, 1]. Minutes must exceed the limit; kills and levels only need to
            // reach it.
            return Enumerable.Range(0, 5).SelectMany(i => Enumerable.Range(0, 3).Where(k => k == 1 ? values[k] > limits[k][i] : values[k] >= limits[k][i]).Select(k => i + 5 * k)).ToArray();
        }

        // The achievements reported to the Social stand-in, in order (YOUR_ACHIEVEMENT_ID_01 is 0).
        static int[] Reported(string output)
        {
            // IDs are numbered from 01, so YOUR_ACHIEVEMENT_ID_06 becomes index 5. Only the lines
            // reporting full progress count.
            return Regex.Matches(output, @"Social: progress 100 reported for YOUR_ACHIEVEMENT_ID_(\d+)").Select(m => int.Parse(m.Groups[1].Value) - 1).ToArray();
        }

        static string[] States(string output)
        {
            // Returns the value of every line that starts with "state:", in output order.
            return Regex.Matches(output, @"^state: (\w+)", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
        }

    }
}
