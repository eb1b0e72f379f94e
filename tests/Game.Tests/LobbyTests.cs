/*
 * Lobby tests, each driving the host program as a player through the shared session helper. Every
 * run is its own host process: commands go in through `Send`, and the asserts read back the `key:
 * value` lines of `state` and the UI text dumped by `show`. Tests of persistence pass one data
 * folder to runs that follow one another, and each earlier run is disposed before the next starts,
 * so its save and PlayerPrefs are written before they are read. Most tests reach the lobby first;
 * several start from `RichLobby`, which holds the 100 jewels of an update notice.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;
using static Game.Tests.HostSession;

namespace Game.Tests
{
    // The lobby's jobs played through the host: first run, save, options, coins, item shop and babies, dino panel,
    // quit, Google Play and the decorations.
    public class LobbyTests
    {
        /// <summary>
        /// UI object paths that the commands below address; each `call` line names an object, then
        /// a component method, then an optional integer argument.
        /// </summary>
        const string Options = "UI Canvas/Pop_Options", BuyCoin = "UI Canvas/Pop_BuyCoin", Items = "UI Canvas/Page_Start/Panel_Items";
        /// <summary>
        /// The options popup is opened and closed through its own methods; tests that change
        /// settings send both so the popup is closed again afterwards.
        /// </summary>
        const string OpenOptions = "call " + Options + " UIOptions.Open_Popup", CloseOptions = "call " + Options + " ClosePopup.Pop_Disappear";
        /// <summary>
        /// The same quit command has two results: during play it leads to the result page, and in
        /// the lobby the host prints "quit".
        /// </summary>
        const string QuitGame = "call UI Manager UIManager.Quit_Game";
        const string Leaderboard = "call GameManager GPG.ShowScoreLeaderboard", Achievements = "call GameManager GPG.ShowAchievments";

        // Plays the data folder's next run to the lobby; its state and the update notice as shown.
        static string Notice(HostSession game, string popup, string jewels)
        {
            // The lobby must be reached before reading the popup, because the notice is decided
            // during loading.
            game.ToLobby();
            // One `Send` returns both the state lines and the notice's UI dump, so both asserts
            // below read the same moment.
            string output = game.Send("state", "show UI Canvas/Pop_Event");
            Assert.Equal(popup, Value(output, "popup"));
            Assert.Equal(jewels, Value(output, "jewel"));
            // The output is returned so callers can check the notice's UI text, for example
            // whether the object exists at all.
            return output;
        }

        // The lobby after an update: the notice's 100 jewels taken and the notice closed.
        static HostSession RichLobby()
        {
            // `OlderVersion` makes a first run and then lowers the saved version, so this second
            // run shows the update notice and credits 100 jewels.
            var game = new HostSession(OlderVersion());
            game.ToLobby();
            // Closing the notice and waiting one second leaves a lobby with 100 jewels and 0 coins
            // and no popup.
            game.Send("call GameManager GameManager.Close_PopEvent", "seconds 1");
            return game;
        }

        /// <summary>
        /// Opens the buy-coin popup, picks the pack by index and confirms it, then returns the
        /// state after one second; index 0 trades 1 jewel for 1,000 coins and index 4 trades 100
        /// jewels for 130,000.
        /// </summary>
        static string BuyCoins(HostSession game, int index)
        {
            return game.Send("call UI Manager UIManager.Open_PopBuyCoin", "call " + BuyCoin + " UIBuyCoin.Open_BuyConfirm " + index,
                "call " + BuyCoin + " UIBuyCoin.Confirm_BuyCoin", "seconds 1", "state");
        }

        // ---- 1. first run and update notice

        [Fact]
        public void AFirstRunShowsNoNoticeANewVersionGivesTheJewelsOnce()
        {
            // One data folder is shared by three runs in turn: the first run, the run after an
            // update, and a plain restart.
            string data = HostSession.NewDataPath();
            // On a first run the notice object is absent, so `show` prints "error: no object" and
            // no jewels are given.
            using (var first = new HostSession(data)) Assert.Contains("error: no object", Notice(first, "NONE", "0"));
            // The first run saved version "0.1.0"; lowering it to "0.0.9" makes the next run see
            // an update.
            Assert.Equal("0.1.0", SetVersion(data, "0.0.9"));

            using (var updated = new HostSession(data))
            {
                // The notice is shown and the state already counts 100 jewels, while the lobby's
                // currency text still reads 0 until the notice is closed.
                Assert.DoesNotContain("inactive", Notice(updated, "EVENT", "100"));
                Assert.Contains("Txt_Jewel: 0", updated.Send("show UI Canvas/Page_Start/Panel_Currency"));

                // Closing the notice redraws the currency text and deactivates the notice object.
                updated.Send("call GameManager GameManager.Close_PopEvent");
                Assert.Equal("NONE", updated.State("popup"));
                Assert.Contains("Txt_Jewel: 100", updated.Send("show UI Canvas/Page_Start/Panel_Currency"));
                Assert.Contains("(inactive)", updated.Send("show UI Canvas/Pop_Event"));
            }
            // The third run sees the current version, so there is no notice, and the 100 jewels
            // were kept in the save.
            using (var again = new HostSession(data)) Assert.Contains("error: no object", Notice(again, "NONE", "100"));
        }

        // ---- 1 and 6. the loading tip and the lobby's dino panel in the system language of a first run

        [Theory]
        [InlineData("korean", @"\p{IsHangulSyllables}", "레벨:", "공격력:")]
        [InlineData("english", @"\p{IsCJKUnifiedIdeographs}", "等级:", "攻击:")]
        public void TheLoadingTipAndTheDinoPanelSpeakTheLanguageOfAFirstRun(string lang, string script, string level, string damage)
        {
            // A null data path gives a fresh folder, so this is a first run and `--lang` picks its
            // language.
            using (var game = new HostSession(null, 1, "--lang", lang))
            {
                // One second into loading, the percentage must already be a positive number
                // without a leading zero.
                string loading = game.Send("seconds 1", "show UI Canvas/Panel_Loading");
                Assert.Matches(@"Txt_Loading: [1-9]\d*", loading);
                // The tip must contain at least one character of the expected script; for
                // "english" that script is CJK ideographs.
                Assert.Matches("Txt_Tip: .*" + script, loading);

                game.ToLobby();
                string panel = game.Send("show UI Canvas/Page_Start/Panel_Dino");
                Assert.Contains("Txt_Level: " + level, panel);
                // The level number on the panel must equal the state's level, whatever it is.
                Assert.Contains("Num_Level: " + game.State("level"), panel);
                Assert.Contains("Txt_Damage: " + damage, panel);
                // A fresh dinosaur's health, damage and speed are printed with two decimals.
                Assert.Contains("Num_Health: 200.00", panel);
                Assert.Contains("Num_Damage: 20.00", panel);
                Assert.Contains("Num_Speed: 20.00", panel);
            }
        }

        // ---- 2. save and load

        [Fact]
        public void ProgressAndSettingsSurviveARestart()
        {
            // The data path outlives the first `using` block so that the second run reopens the
            // same save.
            string data;
            using (var game = RichLobby())
            {
                data = game.DataPath;
                // Music off, camera 1, follow camera 1, quality 1 and language 1 are set, and the
                // options are closed so they are saved.
                game.Send(OpenOptions, "call " + Options + " UIOptions.Button_Music 0", "call " + Options + " UIOptions.Button_Camera 1",
                    "call " + Options + " UIOptions.Button_FollowCam 1", "call " + Options + " UIOptions.Button_Quality 1",
                    "call " + Options + " UIOptions.Button_Language 1", CloseOptions, "seconds 1");
                // Pack 0 turns one of the 100 jewels into 1,000 coins, which explains the 99
                // jewels expected after the restart.
                string bought = BuyCoins(game, 0);
                Assert.Equal("1000", Value(bought, "coin"));
            }
            using (var game = new HostSession(data))
            {
                game.ToLobby();
                // Three seconds give the camera time to settle at its saved distance before it is
                // measured.
                string state = game.Send("seconds 3", "state");
                Assert.Equal("NONE", Value(state, "popup"));
                Assert.Equal("1000", Value(state, "coin"));
                Assert.Equal("99", Value(state, "jewel"));
                Assert.Equal("off", Value(state, "music"));
                // Follow camera index 1 reads back as turn speed 1, and quality index 1 reads back
                // as quality 3.
                Assert.Equal("1", Value(state, "turn speed"));
                Assert.Equal("3", Value(state, "quality"));
                // Camera index 1 puts the distance between 20 and 25, while the default lies
                // between 13 and 17.
                Assert.InRange(Num(state, "camera distance"), 20, 25);
                string lobby = game.Send("show UI Canvas/Page_Start");
                // Language index 1 (Korean) was saved and is applied to the lobby texts on load.
                Assert.Contains("Txt_Level: 레벨:", lobby);
                // The lobby shows coins with a thousands separator: 1000 is shown as "1,000".
                Assert.Contains("Txt_Coin: 1,000", lobby);
            }
        }

        // A save file of a type the game does not know, though it has the same fields as the game's own.
        [Serializable]
        public class GameData { public int Level = 99; public long Coin = 999999, Jewel = 999999; }

        /// <summary>
        /// The test's own `GameData` class has the same fields as the game's save, yet a different
        /// full type name, which the host must refuse.
        /// </summary>
        [Fact]
        public void ASaveFileOfAForeignTypeIsRefusedAndNotLoaded()
        {
            string data = HostSession.NewDataPath(), save = Path.Combine(data, "savedGame.gd");
            using (var first = new HostSession(data)) first.ToLobby();
            // Overwrites the save that the first run made with a serialized object of the foreign
            // type.
            using (FileStream file = File.Create(save)) new BinaryFormatter().Serialize(file, new GameData());
            // The bytes are kept so the end of the test can check that the run left the file
            // unchanged.
            byte[] bytes = File.ReadAllBytes(save);

            using (var game = new HostSession(data))
            {
                // The loading output and the state are joined so that a single string holds both
                // the exception text and the state lines.
                string output = game.ToLobby() + game.Send("state");
                Assert.Contains("SerializationException: Unexpected type in save file: Game.Tests.LobbyTests+GameData", output);
                // the game starts anew past the refused file
                Assert.Equal("READY", Value(output, "state"));
                // Level 1, 0 coins and 0 jewels show that none of the foreign file's 99 and 999999
                // values were taken.
                Assert.Equal("1", Value(output, "level"));
                Assert.Equal("0", Value(output, "coin"));
                Assert.Equal("0", Value(output, "jewel"));
                Assert.DoesNotContain("(inactive)", game.Send("show UI Canvas/Page_Start"));
            }
            // Reaching the lobby after the refusal must not rewrite the refused save file.
            Assert.Equal(bytes, File.ReadAllBytes(save));
        }

        // ---- 3. options

        [Fact]
        public void OptionsSetMusicCameraFollowCamQualityAndLanguageInTheLobby()
        {
            // A default run without `--lang`, whose texts are the Chinese ones asserted below.
            using (var game = new HostSession())
            {
                game.ToLobby();
                string state = game.Send(OpenOptions, "state");
                Assert.Equal("OPTIONS", Value(state, "popup"));
                Assert.Contains("Txt_Title: 选项", game.Send("show " + Options));

                // off while the lobby's tune is still fading in: it stays off
                Assert.Equal("off", Value(game.Send("call " + Options + " UIOptions.Button_Music 0", "state"), "music"));
                // Three seconds later the lobby tune has had time to finish fading in, and the
                // music must still be off.
                Assert.Equal("off", Value(game.Send("seconds 3", "state"), "music"));
                state = game.Send("call " + Options + " UIOptions.Button_Music 1", "state");
                Assert.Equal("BGM_DRUM", Value(state, "music"));
                // Turning music on again plays the lobby tune, and the camera is still at its
                // default distance of 13 to 17.
                Assert.InRange(Num(state, "camera distance"), 13, 17);
                // Camera index 2 moves the camera out to 28 to 32 after three seconds of travel.
                Assert.InRange(Num(game.Send("call " + Options + " UIOptions.Button_Camera 2", "seconds 3", "state"), "camera distance"), 28, 32);
                Assert.Equal("1", Value(game.Send("call " + Options + " UIOptions.Button_FollowCam 1", "state"), "turn speed"));
                Assert.Equal("2", Value(game.Send("call " + Options + " UIOptions.Button_FollowCam 0", "state"), "turn speed"));
                // Quality index 0 reads back as quality 2, one below the quality 3 that index 1
                // gives.
                Assert.Equal("2", Value(game.Send("call " + Options + " UIOptions.Button_Quality 0", "state"), "quality"));

                // Switching the language re-texts both the open popup and the lobby behind it
                // right away, without a restart.
                game.Send("call " + Options + " UIOptions.Button_Language 1");
                Assert.Contains("Txt_Title: 설정", game.Send("show " + Options));
                string lobby = game.Send("show UI Canvas/Page_Start");
                Assert.Contains("Txt_Level: 레벨:", lobby);
                Assert.Contains("Txt_BuyBaby: 새끼 공룡", lobby);

                // Closing the options hides the popup object and clears the popup state.
                state = game.Send(CloseOptions, "seconds 1", "state");
                Assert.Equal("NONE", Value(state, "popup"));
                Assert.Contains("(inactive)", game.Send("show " + Options));
            }
        }

        // In game the options pause the play and re-text the quest window; on the result page they re-text it.
        [Fact]
        public void OptionsPauseTheGameAndReTextTheQuestWindowAndTheResultPage()
        {
            using (var game = new HostSession())
            {
                // `ToPlay` asserts the PLAY state itself, so the quest text read next belongs to a
                // running game.
                game.ToPlay();
                Assert.Contains("Txt_Quest: 狩猎", game.Send("show UI Canvas/Page_InGame/Panel_Quest"));

                string paused = game.Send(OpenOptions, "state");
                // Equal playtime before and after two seconds shows that the open options pause
                // the game.
                Assert.Equal(Value(paused, "playtime"), Value(game.Send("seconds 2", "state"), "playtime"));
                // The language is switched while the options are open in game, and the quest panel
                // is read without closing them.
                string quest = game.Send("call " + Options + " UIOptions.Button_Language 1", "show UI Canvas/Page_InGame/Panel_Quest");
                Assert.Contains("Txt_Quest: 마이아사우라 10마리를 사냥하세요.", quest);
                Assert.Contains("Txt_Title: 목표", quest);

                // quitting during play ends the game instead of the program
                string over = game.Send(CloseOptions, "seconds 1", QuitGame, "seconds 7", "state");
                // The output must not contain "quit", because in play the program keeps running.
                Assert.DoesNotContain("quit", over);
                // Seven seconds give the game over its time to reach the result page.
                Assert.Equal("RESULT", Value(over, "state"));
                Assert.Contains("Txt_Title: 생존 기록", game.Send("show UI Canvas/Page_Result/Panel_Title"));
                // The options open over the result page, and language index 0 turns its title back
                // to Chinese.
                game.Send(OpenOptions, "call " + Options + " UIOptions.Button_Language 0");
                Assert.Contains("Txt_Title: 您的生存记录", game.Send("show UI Canvas/Page_Result/Panel_Title"));
            }
        }

        // ---- 4. buy coins with jewels

        [Fact]
        public void BuyingCoinsSpendsJewelsRedrawsTheLobbyAndSaves()
        {
            using (var game = RichLobby())
            {
                // The save is read before buying so the purchase can be shown to rewrite it.
                string save = Path.Combine(game.DataPath, "savedGame.gd");
                byte[] before = File.ReadAllBytes(save);
                // Pack 3 costs 50 jewels for 60,000 coins; the confirm popup shows the pack and
                // the price but has not bought yet.
                string confirm = game.Send("call UI Manager UIManager.Open_PopBuyCoin", "call " + BuyCoin + " UIBuyCoin.Open_BuyConfirm 3",
                    "show " + BuyCoin, "state");
                Assert.Equal("BUYCOIN", Value(confirm, "popup"));
                Assert.Contains("Btn_Buy_3/Txt_Amount: x60,000", confirm);
                Assert.Contains("50钻石购买60,000金币", confirm);
                // The confirm is reopened in Korean to check its question, then the language goes
                // back to index 0 so later checks read Chinese.
                string korean = game.Send("call " + Options + " UIOptions.Button_Language 1", "call " + BuyCoin + " UIBuyCoin.Open_BuyConfirm 3",
                    "show " + BuyCoin + "/Pop_BuyCoinConfirm", "call " + Options + " UIOptions.Button_Language 0");
                Assert.Contains("Txt_Ask: 50개의 보석으로", korean);
                Assert.Contains("60,000 골드를 구매할까요?", korean);

                string bought = game.Send("call " + BuyCoin + " UIBuyCoin.Confirm_BuyCoin", "seconds 1", "state", "show UI Canvas/Page_Start/Panel_Currency");
                // The state has 60,000 coins and 50 jewels, and the lobby text shows the coins
                // with a separator.
                Assert.Equal("60000", Value(bought, "coin"));
                Assert.Equal("50", Value(bought, "jewel"));
                Assert.Contains("Txt_Coin: 60,000", bought);
                Assert.Contains("Txt_Jewel: 50", bought);
                // The purchase itself rewrote the save, with no restart or quit.
                Assert.NotEqual(before, File.ReadAllBytes(save));

                // 100 jewels for 130,000 coins: not enough, the buy-jewel popup opens instead
                string poor = game.Send("call " + BuyCoin + " UIBuyCoin.Open_BuyConfirm 4", "show " + BuyCoin + "/Pop_BuyCoinConfirm");
                Assert.Contains("没有足够的宝石", poor);
                // Confirming without enough jewels opens the BUYJEWEL popup and changes neither
                // coins nor jewels.
                poor = game.Send("call " + BuyCoin + " UIBuyCoin.Confirm_BuyCoin", "seconds 1", "state", "show " + BuyCoin);
                Assert.Equal("BUYJEWEL", Value(poor, "popup"));
                Assert.Equal("60000", Value(poor, "coin"));
                Assert.Equal("50", Value(poor, "jewel"));
                Assert.Contains("(inactive)", poor);
            }
        }

        // ---- 5. item shop and babies

        [Fact]
        public void TheItemShopOpensAndClosesAndABoughtBabyFollowsInTheNextGame()
        {
            using (var game = RichLobby())
            {
                // Pack 4 turns all 100 jewels into 130,000 coins.
                BuyCoins(game, 4);
                game.Send("call " + BuyCoin + " UIBuyCoin.Close_Popup", "seconds 1");
                // The `shop` state reads 490 while the item shop is closed and 0 once it is
                // opened.
                Assert.Equal("490", game.State("shop"));

                // Opening the item shop also hides the tips panel.
                string open = game.Send("call " + Items + " UIItemShopCtrl.Pop_ItemShop", "seconds 1", "state", "show UI Canvas/Page_Start/Panel_Tips");
                Assert.Equal("0", Value(open, "shop"));
                Assert.Contains("(inactive)", open);

                // The first baby costs 10,000 (130,000 − 10,000 = 120,000), and the shown price
                // rises to 20,000 for the next one.
                string bought = game.Send("call " + Items + " UIItemManager.Button_BuyBaby", "seconds 1", "state", "show " + Items);
                Assert.Equal("120000", Value(bought, "coin"));
                Assert.NotNull(Value(bought, "Baby_Tyranno_0"));
                Assert.Contains("Txt_Price: x20,000", bought);
                // Calling the same method again closes the shop, and `shop` returns to 490.
                Assert.Equal("490", Value(game.Send("call " + Items + " UIItemShopCtrl.Pop_ItemShop", "seconds 1", "state"), "shop"));

                game.ToPlay();
                // The stick is held forward for four seconds, then released, and two more seconds
                // let the baby catch up.
                game.Send("stick 0 60", "seconds 4", "release", "seconds 2");
                string play = game.Send("state");
                Assert.Equal("PLAY", Value(play, "state"));
                string player = Value(play, "position"), baby = Value(play, "Baby_Tyranno_0");
                // On the ground the player must be more than 30 units from (64, 0, 64), and the
                // baby must be within 12 units of the player.
                Assert.True(Dist(V(player), V("(64.0, 0.0, 64.0)")) > 30, player);
                Assert.True(Dist(V(player), V(baby)) < 12, player + " / " + baby);
            }
        }

        // A baby costs 10,000 coins more than the last; without the coins the buy-coin popup opens; four at most.
        [Fact]
        public void BabiesCostCoinsAndStopAtFour()
        {
            using (var game = RichLobby())
            {
                // `RichLobby` has 0 coins, so buying a baby opens the buy-coin popup and buys
                // nothing.
                string poor = game.Send("call " + Items + " UIItemManager.Button_BuyBaby", "seconds 1", "state");
                Assert.Equal("BUYCOIN", Value(poor, "popup"));
                Assert.Null(Value(poor, "Baby_Tyranno_0"));
                Assert.DoesNotContain("inactive", game.Send("show " + BuyCoin));

                BuyCoins(game, 4);
                // With the buy-coin popup still open, a baby buy leaves the 130,000 coins
                // untouched.
                Assert.Equal("130000", Value(game.Send("call " + Items + " UIItemManager.Button_BuyBaby", "state"), "coin"));
                game.Send("call " + BuyCoin + " UIBuyCoin.Close_Popup", "seconds 1");
                // Four buys cost 10,000 + 20,000 + 30,000 + 40,000 = 100,000, which leaves 30,000
                // coins.
                for (int i = 0; i < 4; i++) game.Send("call " + Items + " UIItemManager.Button_BuyBaby");
                // The fifth buy finds the limit of four: coins stay at 30,000, the price reads the
                // maximum text, and no buy-coin popup opens.
                string four = game.Send("call " + Items + " UIItemManager.Button_BuyBaby", "seconds 1", "state", "show " + Items);
                Assert.Equal("30000", Value(four, "coin"));
                Assert.NotNull(Value(four, "Baby_Tyranno_3"));
                Assert.Contains("Txt_Price: 最大", four);
                Assert.Equal("NONE", Value(four, "popup"));
            }
        }

        // ---- 7. quit

        [Fact]
        public void BackAsksToQuitNoAndBackCloseItYesQuits()
        {
            using (var game = new HostSession())
            {
                game.ToLobby();
                // In the lobby the Cancel key opens the quit question.
                string ask = game.Send("key Cancel", "state", "show UI Canvas/Pop_AskQuit");
                Assert.Equal("ASKQUIT", Value(ask, "popup"));
                Assert.Contains("Txt_AskQuit: 你想退出吗?", ask);
                // no other popup over it
                Assert.Contains("(inactive)", game.Send(OpenOptions, "show " + Options));

                // A second Cancel closes the question, and one more second hides its object.
                Assert.Equal("NONE", Value(game.Send("key Cancel", "seconds 1", "state"), "popup"));
                Assert.Contains("(inactive)", game.Send("show UI Canvas/Pop_AskQuit"));
                game.Send("key Cancel");
                // The question's own close method also clears the popup state.
                Assert.Equal("NONE", Value(game.Send("call UI Canvas/Pop_AskQuit ClosePopup.Pop_Disappear", "seconds 1", "state"), "popup"));

                // With the options open, Cancel closes the options instead of asking to quit.
                string options = game.Send(OpenOptions, "seconds 1", "key Cancel", "seconds 1", "state", "show " + Options);
                Assert.Equal("NONE", Value(options, "popup"));
                Assert.Contains("(inactive)", options);

                Assert.Equal("ASKQUIT", Value(game.Send("key Cancel", "state"), "popup"));
                // A quit from the lobby makes the host print "quit".
                Assert.Contains("quit", game.Send(QuitGame));
            }
        }

        // ---- 8. Google Play

        [Fact]
        public void GooglePlayAsksToSignInThenShowsTheRecordedHighScore()
        {
            using (var game = new HostSession())
            {
                game.ToLobby();
                // Before any sign-in, asking for the leaderboard opens the sign-in question.
                string ask = game.Send(Leaderboard, "state", "show UI Canvas/Pop_AskSignIn");
                Assert.Equal("ASKSIGNINGPG", Value(ask, "popup"));
                Assert.Contains("Txt_Ask: 登录后", ask);

                // The sign-in succeeds, clears the popup and hides the question.
                string signed = game.Send("call GameManager GPG.GPGSignIn", "seconds 1", "state", "show UI Canvas/Pop_AskSignIn");
                Assert.Contains("Successfully logged in.", signed);
                Assert.Equal("NONE", Value(signed, "popup"));
                Assert.Contains("(inactive)", signed);
                Assert.Contains("Achievements:", game.Send(Achievements));

                game.ToPlay();
                // Quitting a game in play ends on the result page with a score that must not be 0.
                string result = game.Send("seconds 1", QuitGame, "seconds 7", "state");
                Assert.Equal("RESULT", Value(result, "state"));
                string score = Value(result, "score");
                Assert.NotEqual("0", score);
                // The whitespace on each side keeps a partial match out: a score of 12 could not
                // match a recorded 123.
                Assert.Matches(@"Leaderboard YOUR_LEADERBOARD_ID:\s+" + score + @"\s", game.Send(Leaderboard));
                Assert.Contains("Social: signed out", game.Send("call GameManager GPG.GPGSignOut"));
            }
        }

        // The sign-in is saved: the next run signs in without asking, until the player says he does not want to.
        [Fact]
        public void TheSignInIsSavedUntilThePlayerDeclinesIt()
        {
            // Three runs share one data folder, so the saved sign-in choice carries from run to
            // run.
            string data;
            using (var game = new HostSession())
            {
                data = game.DataPath;
                game.ToLobby();
                Assert.Equal("ASKSIGNINGPG", Value(game.Send(Achievements, "state"), "popup"));
                // Signing in during the first run is saved for the next run.
                game.Send("call GameManager GPG.GPGSignIn", "seconds 1");
            }
            using (var game = new HostSession(data))
            {
                game.ToLobby();
                // The second run signs in on request without opening the question.
                string again = game.Send(Leaderboard, "seconds 1", "state");
                Assert.Contains("Successfully logged in.", again);
                Assert.Equal("NONE", Value(again, "popup"));
                // Declining is saved, so the third run asks again.
                game.Send("call GameManager GameManager.Button_DontWantToSignIn");
            }
            using (var game = new HostSession(data))
            {
                game.ToLobby();
                string asked = game.Send(Leaderboard, "state");
                Assert.DoesNotContain("logged in", asked);
                Assert.Equal("ASKSIGNINGPG", Value(asked, "popup"));
            }
        }

        [Fact]
        public void OfflineGooglePlayOpensTheFailedConnectPopup()
        {
            // `--offline` makes every connection fail.
            using (var game = new HostSession(null, 1, "--offline"))
            {
                game.ToLobby();
                string failed = game.Send(Leaderboard, "state", "show UI Canvas/Pop_FailedConnect");
                Assert.Equal("FAILEDCONNECT", Value(failed, "popup"));
                Assert.Contains("Txt_Failed: 无法连接到", failed);
                // Cancel closes the failed-connect popup, and the next request opens it again.
                Assert.Equal("NONE", Value(game.Send("key Cancel", "seconds 1", "state"), "popup"));
                Assert.Equal("FAILEDCONNECT", Value(game.Send(Achievements, "state"), "popup"));
                Assert.Contains("Log in failed...", game.Send("call GameManager GPG.GPGSignIn"));
            }
        }

        // ---- 9. decorations

        [Fact]
        public void TheFrameCounterTheSpinningDinosaurAndTheOpeningEffect()
        {
            // The time is taken before the host starts, so the minute window covers the whole run.
            DateTime started = DateTime.Now;
            using (var game = new HostSession())
            {
                string early = game.Send("frames 15", "state", "show Eff_Opening");
                Assert.DoesNotContain("error", early);
                // The lobby dinosaur's angle after 15 frames, the base for the next check.
                double angle = Num(early, "lobby dino");
                string later = game.Send("frames 30", "state", "show UI Canvas/Txt_FrameCount");
                // Thirty frames later the angle must be 30 degrees further on, modulo 360 and to
                // one decimal: 350 would give 20.
                Assert.Equal((angle + 30) % 360, Num(later, "lobby dino"), 1);
                Assert.Contains("Txt_FrameCount: 30", later);
                // Three seconds later the opening effect object no longer exists.
                Assert.Contains("error: no object", game.Send("seconds 3", "show Eff_Opening"));
                // the sky and the light blend in 10 s to the slot of the clock (minute % 24): 5 dawn, 6-10 morning, 11-20 day, 21 evening, else night
                string sky = game.Send("seconds 8", "look Main Camera", "look Directional Light");
                // The slot is the number at the end of the skybox material's name.
                int slot = int.Parse(Value(sky, "sky").Replace("mat_Skybox_", ""));
                // Either the start minute or the current minute may apply: minute 29 gives 29 % 24
                // = 5, slot 0; minute 45 gives 21, slot 3.
                Assert.Contains(slot, new[] { started, DateTime.Now }.Select(t => t.Minute % 24).Select(m => m == 5 ? 0 : m >= 6 && m <= 10 ? 1 : m >= 11 && m <= 20 ? 2 : m == 21 ? 3 : 4));
                // The expected light colour and intensity of each slot, in slot order from 0 to 4.
                Assert.Equal(new[] { "(0.98, 0.92, 0.64) intensity 1.00", "(0.79, 0.78, 0.65) intensity 1.30", "(0.80, 0.78, 0.76) intensity 1.65",
                    "(0.73, 0.45, 0.24) intensity 2.00", "(0.67, 0.73, 0.73) intensity 1.30" }[slot], Value(sky, "light"));
            }
        }
    }
}
