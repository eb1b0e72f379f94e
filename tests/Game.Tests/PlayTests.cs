/*
 * Drives the game through a HostSession text exchange, checking in-game behaviour the way a player
 * would meet it. Each test starts a session, sends commands such as state, dinos, items, look,
 * show, stick, call and frames, and asserts on the text replies. Small parsers turn replies into
 * values: Dinos gives Dino records, and Look, Fill and Color give single fields. Loop helpers
 * (Until, Hunt, GoTo) alternate a query with a few played frames until a condition holds or a step
 * budget runs out. Tests that need an owned baby share one save built lazily on first use, and
 * each plays on its own copy of its files.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.HostSession;

namespace Game.Tests
{
    // Issue 6: the in-game jobs, played from the host as a player would.
    public class PlayTests
    {
        /// <summary>
        /// Scene paths the tests read. Quest and Baby0Bar are built on InGame, so a change to
        /// InGame moves all three.
        /// </summary>
        const string InGame = "UI Canvas/Page_InGame";
        const string Quest = InGame + "/Panel_Quest";
        const string Baby0Bar = InGame + "/Panel_Health/Panel_Baby_0/Img_Health";

        /// <summary>
        /// One parsed line of a dinos reply. Species is the part of Name before the first
        /// underscore, so TYRANNOSAURUS_0 gives TYRANNOSAURUS, and a name with no underscore gives
        /// the whole name. QuestGroup and Fighters are compared against Species.
        /// </summary>
        sealed class Dino { public string Name, Marks; public float X, Y, Z, Dist, Hp; public string Species => Name.Split('_')[0]; }

        /// <summary>
        /// Parses every line that matches, in the order they appear, and ignores all other lines. A
        /// reply holding both state and dinos text can therefore be passed in whole.
        /// </summary>
        static List<Dino> Dinos(string output)
        {
            // Groups are name, x, y, z, distance, hp, then any trailing text as Marks. The line
            // 'TYRANNOSAURUS_1 at (3.0, 0.0, -4.5) dist 5.4 hp 30 Panic' gives X 3, Y 0, Z -4.5,
            // Dist 5.4, Hp 30 and Marks Panic. Hp may carry a minus sign, but dist may not.
            return Regex.Matches(output, @"^(\S+) at \(([-\d.]+), ([-\d.]+), ([-\d.]+)\) dist ([\d.]+) hp ([-\d.]+)(.*)$", RegexOptions.Multiline)
                .Select(m => new Dino { Name = m.Groups[1].Value, X = F(m.Groups[2].Value), Y = F(m.Groups[3].Value), Z = F(m.Groups[4].Value), Dist = F(m.Groups[5].Value), Hp = F(m.Groups[6].Value), Marks = m.Groups[7].Value.Trim() })
                .ToList();
        }

        /// <summary>
        /// Sends a look command for the path and reads one key out of its reply with Value.
        /// </summary>
        static string Look(HostSession g, string path, string key) { return Value(g.Send("look " + path), key); }

        /// <summary>
        /// The fill key of a look reply as a float. In these tests a full health bar reads 1.
        /// </summary>
        static float Fill(HostSession g, string path) { return F(Look(g, path, "fill")); }

        static float[] Color(HostSession g, string path)
        {
            // A color reply such as (1.0, 0.0, 1.0, 0.5) has its parentheses trimmed and is split
            // on comma-space, giving four floats. The tests read index 3 as the strength of a
            // screen flash.
            return Look(g, path, "color").Trim('(', ')').Split(", ").Select(F).ToArray();
        }

        // Plays until the state is reached, a few frames at a time; true if it was.
        static bool Until(HostSession g, Func<string, bool> state, string step = "frames 3", int tries = 200)
        {
            // Each try checks the state first and only then steps, so a state that is already
            // reached returns true without playing. After the last failed check, one more step is
            // sent before the method gives up. With the defaults that is 200 checks, spaced three
            // frames apart.
            for (int i = 0; i < tries; i++)
            {
                if (state(g.Send("state"))) return true;
                g.Send(step);
            }
            return false;
        }

        /// <summary>
        /// An exact string comparison of one key's value, for example state PLAY or popup NONE.
        /// </summary>
        static bool Is(string output, string key, string value) { return Value(output, key) == value; }

        /// <summary>
        /// Seed 3 unless a test passes another. Data, when given, is a save directory such as one
        /// from CopyOfBabySave. The caller owns the session and disposes of it with using.
        /// </summary>
        static HostSession Play(int seed = 3, string data = null)
        {
            var g = new HostSession(data, seed);
            // Brings the session into play before returning, so every test built on Play starts
            // mid-game.
            g.ToPlay();
            return g;
        }

        // Chases the nearest wanted live dinosaur and stands to bite it; stops when done says so or the game leaves play.
        static string Hunt(HostSession g, Func<Dino, bool> want, Func<string, bool> done, int steps = 3000, float near = 3f, Func<List<Dino>, Dino> pick = null, int frames = 5)
        {
            // Holds the latest reply, which is what Hunt returns. After a break it is the reply
            // that caused the break; after the steps run out it is the last reply looked at.
            string state = "";
            for (int i = 0; i < steps; i++)
            {
                // State and dinos come in one reply, so done, the stop checks and the dinosaur
                // list all see the same moment.
                string o = g.Send("state", "dinos");
                state = o;
                // Besides done, any state other than PLAY or any popup other than NONE ends the
                // hunt. A continue prompt or a quest popup thus hands control back, and callers
                // then check the state or popup themselves.
                if (done(o) || !Is(o, "state", "PLAY") || !Is(o, "popup", "NONE")) break;
                // Only dinosaurs with hp above zero count, so dead ones that are still listed are
                // passed over.
                List<Dino> live = Dinos(o).Where(x => x.Hp > 0 && want(x)).ToList();
                // Without pick, the first listed live match is chased. Pick runs only on a
                // non-empty list, so it may rely on live[0] existing.
                Dino d = pick != null && live.Count > 0 ? pick(live) : live.FirstOrDefault();
                // With no target, the stick is let go and a second passes. Within near, the player
                // stands still for the given frames; otherwise it steers at the target's x and z.
                // Dist cannot be negative, so with near 0 the player keeps steering and never
                // stands.
                if (d == null) g.Send("release", "seconds 1");
                else if (d.Dist < near) g.Send("release", "frames " + frames);
                else { g.Steer(o, d.X, d.Z); g.Send("frames " + frames); }
            }
            // Lets go of the stick, so the caller's next commands start with the player at rest.
            g.Send("release");
            return state;
        }

        /// <summary>
        /// Steers towards (x, z) two frames at a time until done accepts a state reply or the steps
        /// run out. It never checks that the point was reached, so callers assert on the outcome
        /// themselves.
        /// </summary>
        static void GoTo(HostSession g, float x, float z, Func<string, bool> done, int steps = 400)
        {
            for (int i = 0; i < steps; i++)
            {
                string o = g.Send("state");
                if (done(o)) break;
                g.Steer(o, x, z);
                g.Send("frames 2");
            }
            g.Send("release");
        }

        /// <summary>
        /// Compared with Species by the quest hunts in the save builder and in the quest test.
        /// </summary>
        static readonly string[] QuestGroup = { "MAIASAURA", "PARASAUROLOPHUS", "EDMONTONIA" };
        /// <summary>
        /// Compared with Species wherever a test needs a dinosaur that bites back or can be caught.
        /// </summary>
        static readonly string[] Fighters = { "TYRANNOSAURUS", "ANKYLOSAURUS", "VELOCIRAPTOR", "EDMONTONIA", "OVIRAPTOR", "CARNOTAURUS" };
        /// <summary>
        /// Compared with the full Name, in LeapOverALoneFighter only.
        /// </summary>
        static readonly string[] Lone = { "TYRANNOSAURUS", "ANKYLOSAURUS", "EDMONTONIA", "CARNOTAURUS" };

        // The same dinosaur in a later `dinos` output: the one of its name nearest to where it was.
        static Dino Same(string output, Dino d)
        {
            // The squared x–z distance from the old position chooses among entries that share a
            // name, so a repeated name still maps to one entry. First throws if the name is gone
            // from the reply, which fails the calling test.
            return Dinos(output).Where(x => x.Name == d.Name).OrderBy(x => (x.X - d.X) * (x.X - d.X) + (x.Z - d.Z) * (x.Z - d.Z)).First();
        }

        // With the baby at hand, roars at the nearest lone fighter (it stands in panic) and leaps over it: the player lands
        // about 15 beyond, the fighter touched in the air (the baby's target now, not bitten) and hit by the landing's shockwave.
        static Dino LeapOverALoneFighter(HostSession g)
        {
            // The first live dinosaur in a reply whose name is in Lone, or null when there is
            // none. The ?? 999 below turns that null into 'keep hunting'.
            Func<string, Dino> foe = o => Dinos(o).FirstOrDefault(d => d.Hp > 0 && Lone.Contains(d.Name));
            // Approaches with near 20, so the player stops about 20 short. The hunt ends once that
            // foe is within 20 and Baby_Tyranno_0 is within 8 of the player, within 600 steps of 3
            // frames.
            string s = Hunt(g, d => Lone.Contains(d.Name), o => (foe(o)?.Dist ?? 999f) < 20f && Dist(V(Value(o, "position")), V(Value(o, "Baby_Tyranno_0"))) < 8f, 600, 20f, null, 3);
            // The fighter as seen in the stopping reply. Its name and position seed the Same
            // lookups that follow.
            Dino target = foe(s);
            // Roars, then lets 10 frames pass before the run-up.
            g.Send("call Player PlayerManager.Button_Cry", "frames 10");
            // Closes in with near 0, steering every frame, until the same fighter is within 6. The
            // leap starts from this short range.
            s = Hunt(g, d => d.Name == target.Name, o => Same(o, target).Dist < 6f, 300, 0f, null, 1);
            // Aims the stick at the fighter's last seen spot just before the leap.
            g.Steer(s, target.X, target.Z);
            // Shock starts the leap. Thirty frames cover flight and landing, then the stick is let
            // go.
            g.Send("call Player PlayerManager.Button_Shock", "frames 30", "release");
            return target;
        }

        static Vec EatMushroom(HostSession g)
        {
            // Nearest takes the first matching line of the items reply.
            Vec mushroom = Nearest(g, "Item_Mushroom");
            // Walks until the invincibility panel turns active. The mushroom's position is
            // returned so a test can check that it left the items list.
            GoTo(g, mushroom.X, mushroom.Z, o => g.Send("look " + InGame + "/Panel_Invincible").Contains("active: True"));
            return mushroom;
        }

        static void TakeQuestReward(HostSession g)
        {
            // Takes the reward and moves on to the next quest, closes the popup, and waits a
            // second before play is checked again.
            g.Send("call " + Quest + " QuestManager.Proceed_Quest", "call UI Canvas/Pop_QuestComplete ClosePopup.Pop_Disappear", "seconds 1");
        }

        // A save with one baby, bought honestly: two quests (a jewel, then 10,000 coins) in one game (a death continued by an ad),
        // the result page, the lobby's buy button.
        sealed class BabySave { public string Path, Gold, Coin; }
        /// <summary>
        /// Built once, on the first read of babySave.Value, and shared by every test that reads it.
        /// Lazy in its default mode also caches a thrown exception, so a failed build fails each of
        /// those tests. Tests play only on copies of this directory.
        /// </summary>
        static readonly Lazy<BabySave> babySave = new Lazy<BabySave>(() =>
        {
            var r = new BabySave();
            using (var g = Play())
            {
                // Each pass hunts quest species until Hunt stops. An ASKCONTINUE popup is answered
                // with the ad and the hunt resumes; any other stop must be the quest popup.
                for (int q = 0; q < 2; q++)
                {
                    // Done returns false every time, so each hunt ends only through Hunt's own
                    // leaving-play or popup checks.
                    while (Is(Hunt(g, d => QuestGroup.Contains(d.Species), s => false), "popup", "ASKCONTINUE"))
                        g.Send("call UI Canvas/Pop_AskContinue UIAskContinue.Watching_Ad", "seconds 4");
                    Assert.Equal("QUESTCOMPLETE", g.State("popup"));
                    TakeQuestReward(g);
                }
                // Leaves play through Cancel, Quit_Game, closing the ask-quit popup, a second's
                // wait, then Submit. The next line allows up to ten one-second tries for the
                // result page.
                g.Send("key Cancel", "call UI Manager UIManager.Quit_Game", "call UI Canvas/Pop_AskQuit ClosePopup.Pop_Disappear", "seconds 1", "key Submit");
                Assert.True(Until(g, s => Is(s, "state", "RESULT"), "seconds 1", 10));
                // Num_Gold is read 25 seconds after the result page appears. It keeps the page's
                // thousands separators, which the carry-over test strips before comparing it with
                // Coin.
                g.Send("seconds 25");
                r.Gold = Value(g.Send("show UI Canvas/Page_Result/Panel_Result/Panel_Gold"), "UI Canvas/Page_Result/Panel_Result/Panel_Gold/Num_Gold");
                // The coin total from the state reply. It is compared with Gold in
                // QuestRewardCoinsCountOnceAndTheQuestCarriesOver.
                r.Coin = g.State("coin");
                g.Send("call UI Canvas/Page_Result ResultManager.Button_Next");
                Assert.True(Until(g, s => Is(s, "state", "READY"), "seconds 1", 10));
                // Back in the lobby, buys one baby and lets two frames pass before the data path
                // is kept.
                g.Send("call UI Canvas/Page_Start/Panel_Items UIItemManager.Button_BuyBaby", "frames 2");
                // Only the path outlives the session, which is disposed when the using block ends.
                r.Path = g.DataPath;
            }
            return r;
        });

        static string CopyOfBabySave()
        {
            // A fresh directory for each test, so the shared save is left unchanged.
            string to = HostSession.NewDataPath();
            // Copies top-level files only. GetFiles does not recurse, so subdirectories of the
            // save are not carried over.
            foreach (string f in Directory.GetFiles(babySave.Value.Path)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            return to;
        }

        // Job 1
        [Fact]
        public void StartButtonOpensTheCameraMoveThenPlayWithTheInGameUi()
        {
            // A bare session stopped at the lobby, unlike Play, so the test presses start itself.
            using (var g = new HostSession())
            {
                g.ToLobby();
                // Before start, the in-game page is hidden.
                Assert.Equal("False", Look(g, InGame, "active"));
                Vec player = V(g.State("position")), cam0 = V(Look(g, "Main Camera", "position"));

                // Start moves straight to START and hides the start page. A second later the
                // camera is more than 2 closer to the player than it was in the lobby.
                g.Send("call UI Canvas/Page_Start StartManager.Button_Start");
                Assert.Equal("START", g.State("state"));
                Assert.Equal("False", Look(g, "UI Canvas/Page_Start", "active"));
                g.Send("seconds 1");
                Assert.True(Dist(V(Look(g, "Main Camera", "position")), player) < Dist(cam0, player) - 2, "the camera's opening move");

                // PLAY follows the camera move. The quest window first sits right of x 230 and
                // settles at 230 within two seconds, while the other panels settle at 0.
                Assert.True(Until(g, s => Is(s, "state", "PLAY")));
                Assert.True(V(Look(g, Quest, "anchored")).X > 230, "the quest window starts outside");
                g.Send("seconds 2");
                Assert.Equal("True", Look(g, InGame, "active"));
                foreach (string panel in new[] { "Panel_Buttons", "Panel_GameInfo", "Panel_DinoSensor", "Panel_Health" })
                    Assert.Equal("(0.0, 0.0)", Look(g, InGame + "/" + panel, "anchored"));
                Assert.Equal("(230.0, 0.0)", Look(g, Quest, "anchored"));
                // A fresh game shows a score of 0, quest progress 0 of 10 and a full health bar.
                // Without a bought baby, the baby health panel stays hidden.
                string ui = g.Send("show " + InGame);
                Assert.Contains("Num_Score: 0", ui);
                Assert.Contains("Num_Quest: (0/10)", ui);
                Assert.Equal(1f, Fill(g, InGame + "/Panel_GameInfo/Img_HealthBar"));
                Assert.Equal("False", Look(g, InGame + "/Panel_Health/Panel_Baby_0", "active"));
            }
        }

        // Job 2
        [Fact]
        public void StickMovesTheTRexDragTurnsTheCameraAndTheTerrainFollows()
        {
            using (var g = Play())
            {
                // The camera yaw at the start of play is 135.
                string s0 = g.Send("state");
                Vec p0 = V(Value(s0, "position")), c0 = V(Look(g, "Main Camera", "position"));
                Assert.Equal("135.0", Value(s0, "camera"));
                // Holding the stick straight up for a second moves the player more than 8 towards
                // -x and 3 towards -z, keeps y at 0, and brings the camera more than 8 closer.
                g.Send("stick 0 60", "seconds 1");
                Vec p1 = V(g.State("position")), c1 = V(Look(g, "Main Camera", "position"));
                // up = the camera's facing, yaw 225: towards -x, -z
                Assert.True(p1.X < p0.X - 8 && p1.Z < p0.Z - 3, "moved where the camera looks");
                Assert.Equal(0f, p1.Y);
                Assert.True(Dist(c1, p1) < Dist(c0, p1) - 8, "the camera follows");
                // Stick right for a second then bends the walk so that z grows by more than 5.
                g.Send("stick 60 0", "seconds 1");
                Vec p2 = V(g.State("position"));
                Assert.True(p2.Z > p1.Z + 5, "turned right and walked on");

                // A drag turns the camera by a tenth of the dragged amount, opposite in sign: 200
                // takes 135 to 115, then -100 takes 115 to 125.
                g.Send("release", "drag 200", "frames 2");
                Assert.Equal("115.0", g.State("camera"));
                g.Send("drag -100", "frames 2");
                Assert.Equal("125.0", g.State("camera"));

                // West past the tile's edge (x < -8): the grid moves along, the far row wraps to the west.
                Assert.Equal("True", Look(g, "Terrains/Terrain_71", "active"));
                // Aims at x -300 but stops once x is below -150, then checks which tiles are
                // active.
                GoTo(g, -300f, p2.Z, s => V(Value(s, "position")).X < -150);
                g.Send("seconds 1");
                Assert.Equal("False", Look(g, "Terrains/Terrain_71", "active"));
                Assert.Equal("True", Look(g, "Terrains/Terrain_38", "active"));
                // -768 is -6 × 128, a whole number of the 128-wide steps used by the column math
                // below.
                Assert.Equal(-768f, V(Look(g, "Terrains/Terrain_115", "position")).X);
                Vec p3 = V(g.State("position"));
                g.Send("seconds 3");
                // Three seconds later, every dinosaur listed is under 400 away, and every item
                // lies within 300 of the player on both x and z.
                Assert.All(Dinos(g.Send("dinos")), d => Assert.True(d.Dist < 400, d.Name + " stayed around"));
                // Captures x and z of each item position and skips y.
                foreach (Match m in Regex.Matches(g.Send("items"), @"at \(([-\d.]+), [-\d.]+, ([-\d.]+)\)"))
                    Assert.True(Math.Abs(F(m.Groups[1].Value) - p3.X) < 300 && Math.Abs(F(m.Groups[2].Value) - p3.Z) < 300, "items lie on the tiles shown");

                // The follow camera turns with the player; without it the stick leaves the camera alone.
                g.Send("stick 60 0", "seconds 1", "release");
                // With the default camera, a second of stick right leaves the yaw at 125. After
                // Button_FollowCam 1 in the options popup, the same move changes it.
                Assert.Equal("125.0", g.State("camera"));
                g.Send("call UI Canvas/Pop_Options UIOptions.Open_Popup", "call UI Canvas/Pop_Options UIOptions.Button_FollowCam 1", "key Cancel", "seconds 1");
                string before = g.State("camera");
                g.Send("stick 60 0", "seconds 1", "release");
                Assert.NotEqual(before, g.State("camera"));

                // South past the column that wraps, a few east of a row's edge (the row stays): the grid stays on the player's row.
                float edge = (float)Math.Floor(V(g.State("position")).X / 128) * 128;
                // Edge is the x of the 128-wide column the player stands in, rounded down: x -200
                // gives floor(-1.5625) = -2, so edge is -256. The three legs go to the column's
                // middle at z -100, west to just inside the edge, then far south while keeping x 2
                // inside it.
                GoTo(g, edge + 64, -100, s => Dist(V(Value(s, "position")), new Vec { X = edge + 64, Z = -100 }) < 2);
                GoTo(g, edge + 16, -100, s => V(Value(s, "position")).X < edge + 17);
                GoTo(g, edge + 2, -760, s => V(Value(s, "position")).Z < -660, 1000);
                g.Send("seconds 1");
                Vec south = V(g.State("position"));
                // The player ends within 8 of the edge, with z between -776 and -660.
                Assert.InRange(south.X, edge - 8, edge + 8);
                Assert.InRange(south.Z, -776, -660);
                // Row maps the column to 0..10; the +5 and +11 keep it non-negative for columns
                // down to -16. For edge -256, (-2 + 16) % 11 = 3, and the tile checked is (3 + 1)
                // % 11 * 11 + 10 = Terrain_54.
                int row = ((int)(edge / 128) + 5 + 11) % 11;
                Assert.Equal("True", Look(g, "Terrains/Terrain_" + ((row + 1) % 11 * 11 + 10), "active"));
            }
        }

        // Job 3: bite, fight back, kill and its rewards, a new dinosaur.
        [Fact]
        public void BitingAFighterKillsItForScoreCoinsAndExperienceAndNewOnesCome()
        {
            using (var g = Play())
            {
                // Digits and hurt are set inside the done callback, which runs on every look of
                // the hunt.
                bool digits = false, hurt = false;
                string end = Hunt(g, d => d.Species == "TYRANNOSAURUS", o =>
                {
                    // Any look that shows a negative damage number over a TYRANNOSAURUS sets
                    // digits, and it stays set.
                    digits |= Regex.IsMatch(g.Send("show TYRANNOSAURUS"), @"DamageDigits: -\d+");
                    float hp = F(Value(o, "hp"));
                    // Only the first look with hp below 200 checks the bar: fill must equal hp /
                    // 200 to two decimals, so 180 gives 0.9.
                    if (hp < 200 && !hurt)
                    {
                        hurt = true;
                        Assert.Equal(hp / 200f, Fill(g, InGame + "/Panel_GameInfo/Img_HealthBar"), 2);
                    }
                    // The hunt ends once no live TYRANNOSAURUS is listed.
                    return !Dinos(o).Any(d => d.Species == "TYRANNOSAURUS" && d.Hp > 0);
                });
                Assert.True(digits, "damage digits over the bitten dinosaur");
                Assert.True(hurt, "it fought back");
                Assert.Equal("True", Look(g, "Eff_BloodSplash/Blood_Splash02_0", "active"));
                // Kills is read from the final reply, which by then must show two.
                Assert.Equal("2", Value(end, "kills"));
                // Three seconds later, score, coins and experience have all risen, and a
                // CARNOTAURUS is listed.
                g.Send("seconds 3");
                Assert.True(int.Parse(g.State("score")) > 0);
                Assert.Matches(@"Txt_CoinCurrent: [1-9]", g.Send("show " + InGame + "/Panel_GameInfo"));
                Assert.True(Fill(g, InGame + "/Panel_GameInfo/Img_ExpBar") > 0f);
                Assert.Contains(Dinos(g.Send("dinos")), d => d.Species == "CARNOTAURUS");
            }
        }

        // Job 3: the quest species, a pack wiped out, the completed quest's popup and reward.
        [Fact]
        public void HuntingTheQuestSpeciesCompletesTheQuestWithItsPopupAndReward()
        {
            using (var g = Play(7))
            {
                bool extinct = false;
                var seen = new HashSet<string>();
                // Done returns false every time, so the hunt runs until Hunt stops on the quest
                // popup. Along the way it records each species seen and whether the extinction
                // bonus text ever appeared.
                Hunt(g, d => QuestGroup.Contains(d.Species), o =>
                {
                    foreach (Dino d in Dinos(o)) seen.Add(d.Species);
                    extinct |= g.Send("show " + InGame + "/Eff_Extinction").Contains("Txt_Bonus: ");
                    return false;
                });
                Assert.True(extinct, "wiping out a pack shows the extinction effect");
                Assert.Contains("EDMONTONIA", seen);
                Assert.Contains("MAIASAURA", seen);
                // Kept before the wait. Its playtime must equal the one two seconds later, which
                // shows the popup holds play still.
                string s = g.Send("state");
                Assert.Equal("QUESTCOMPLETE", Value(s, "popup"));
                Assert.Contains("Num_Quest: (10/10)", g.Send("show " + Quest));
                string pop = g.Send("show UI Canvas/Pop_QuestComplete");
                Assert.Contains("Txt_Title: 任务完成 !!", pop);
                Assert.Contains("Txt_Quantity: 1", pop);
                g.Send("seconds 2");
                Assert.Equal(Value(s, "playtime"), g.State("playtime"));

                // The jewel count before the reward. Taking the reward adds exactly one and closes
                // the popup.
                long jewels = long.Parse(Value(s, "jewel"));
                TakeQuestReward(g);
                s = g.Send("state");
                Assert.Equal("NONE", Value(s, "popup"));
                Assert.Equal(jewels + 1, long.Parse(Value(s, "jewel")));
                string q = g.Send("show " + Quest);
                // The next quest starts at 0 of 10, with its window slid fully in at (0, 0).
                Assert.Contains("Txt_Quest: 狩猎 10 副栉龙.", q);
                Assert.Contains("Num_Quest: (0/10)", q);
                Assert.Equal("(0.0, 0.0)", Look(g, Quest, "anchored"));
            }
        }

        /// <summary>
        /// The position of the first items line whose name starts with item, in the order the reply
        /// lists them.
        /// </summary>
        static Vec Nearest(HostSession g, string item)
        {
            Match m = Regex.Match(g.Send("items"), "^" + item + @"\S* at (\([^)]*\))", RegexOptions.Multiline);
            return V(m.Groups[1].Value);
        }

        /// <summary>
        /// True when the state reply's position is closer than d to p.
        /// </summary>
        static bool Near(string state, Vec p, float d) { return Dist(V(Value(state, "position")), p) < d; }

        // Job 4
        [Fact]
        public void ItemsHealMakeInvincibleAndAddAJewelThenComeBackElsewhere()
        {
            using (var g = Play())
            {
                // Walks to the first listed jewel until the jewel count reads 1. The taken jewel
                // is then listed at y -10.
                Vec jewel = Nearest(g, "Jewel");
                GoTo(g, jewel.X, jewel.Z, o => Value(o, "jewel") == "1");
                Assert.Equal("1", g.State("jewel"));
                Assert.Contains("Txt_JewelCurrent: 1", g.Send("show " + InGame + "/Panel_GameInfo"));
                Assert.Equal(-10f, Nearest(g, "Jewel").Y);

                Vec mushroom = EatMushroom(g);
                Assert.Contains("Txt_Effect: 无敌了 !!!", g.Send("show " + InGame + "/Eff_TextEffect"));
                g.Send("seconds 1");
                // A second in, the in-game page is tinted (1, 0, 1) with a strength above 0, and
                // the timer bar has started to drop.
                float[] purple = Color(g, InGame);
                Assert.True(purple[0] == 1f && purple[1] == 0f && purple[2] == 1f && purple[3] > 0f, "the purple flash");
                Assert.True(Fill(g, InGame + "/Panel_Invincible/Img_Timer") < 1f);
                // The eaten mushroom's spot, written as the items reply writes it (one decimal, y
                // 0.0), is gone from the list. InvariantCulture keeps the decimal point whatever
                // the machine's culture.
                Assert.DoesNotContain(g.Send("items"), "(" + mushroom.X.ToString("0.0", CultureInfo.InvariantCulture) + ", 0.0, " + mushroom.Z.ToString("0.0", CultureInfo.InvariantCulture) + ")");
                // Up to 12 one-second tries for the invincibility panel to close, after which the
                // tint's strength is 0.
                Assert.True(Until(g, o => g.Send("look " + InGame + "/Panel_Invincible").Contains("active: False"), "seconds 1", 12));
                Assert.Equal(0f, Color(g, InGame)[3]);

                // Bitten by a fighter, then an egg.
                Hunt(g, d => Fighters.Contains(d.Species), o => F(Value(o, "hp")) < 170);
                // Hp after a fighter's bites took it below 170 is the baseline for the egg.
                float hp = F(g.State("hp"));
                Vec egg = Nearest(g, "Item_Eggs");
                // Walks to the egg until hp changes. The expected value is hp + 40 capped at 200,
                // so 150 becomes 190 and 165 becomes 200.
                GoTo(g, egg.X, egg.Z, o => F(Value(o, "hp")) != hp);
                Assert.Equal(Math.Min(200f, hp + 40f), F(g.State("hp")), 1);
                Assert.Contains("Txt_Effect: 好吃  !!!", g.Send("show " + InGame + "/Eff_TextEffect"));
                // Forty-five frames after eating, some item shows an alpha between 0 and 1. Three
                // seconds later, the egg is listed more than 1 away from where it was.
                g.Send("frames 45");
                Assert.Matches(@"alpha 0\.[0-9]", g.Send("items"));
                g.Send("seconds 3");
                // For the bound on the next line: the player stands in the middle tile, and with
                // 128-wide tiles a point of the 3 × 3 block can be 256 away on both axes. That is
                // about 362 in a straight line, hence 363.
                Assert.True(Dist(Nearest(g, "Item_Eggs"), egg) > 1f, "the egg came back elsewhere");
                // an item that came back hangs on the tile under it: those shown lie on the 3 x 3 tiles around the player
                Assert.All(Regex.Matches(g.Send("items"), @" dist ([\d.]+)").Select(m => F(m.Groups[1].Value)), d => Assert.True(d < 363f, "an item shown at " + d));
                // the jewel comes back after 300 s (the options popup pauses play meanwhile), to be walked to and taken again
                g.Send("call UI Canvas/Pop_Options UIOptions.Open_Popup", "seconds 301", "key Cancel", "seconds 1");
                // The returned jewel is found by its scene name Jewel(Clone), with up to 1000
                // steps allowed to reach it.
                Vec back = V(Look(g, "Jewel(Clone)", "position"));
                GoTo(g, back.X, back.Z, o => Value(o, "jewel") == "2", 1000);
                Assert.Equal("2", g.State("jewel"));
            }
        }

        // Job 5
        [Fact]
        public void RoarPanicsShockwaveHitsAndAWeakDinosaurIsCaughtAndAwardedOnce()
        {
            using (var g = Play())
            {
                // pteranodons go about their actions (walk, take off, glide, land) and keep within reach of the ground
                List<Dino> pteros = Dinos(g.Send("dinos")).Where(d => d.Species == "PTERANODON").ToList();
                // Thirty seconds later, each pteranodon is matched by name and nearest position.
                // Each must have moved in x and stay below y 100.
                g.Send("seconds 30");
                string later = g.Send("dinos");
                Assert.All(pteros, d => { Dino now = Same(later, d); Assert.True(now.X != d.X && now.Y < 100f, "a pteranodon at " + now.X + ", " + now.Y); });

                // With near 0 the player keeps steering until the first listed dinosaur is within
                // 15.
                Hunt(g, d => true, o => Dinos(o)[0].Dist < 15, near: 0f);
                // 0.7 s after the roar the explosion effect is on. Every dinosaur within 25 is
                // marked Panic and none beyond 35 is; the band between is not checked.
                g.Send("call Player PlayerManager.Button_Cry", "seconds 0.7");
                Assert.Equal("True", Look(g, "Player/Model/Effect16_Explosion", "active"));
                List<Dino> dinos = Dinos(g.Send("dinos"));
                Assert.All(dinos.Where(d => d.Dist < 25), d => Assert.Contains("Panic", d.Marks));
                Assert.All(dinos.Where(d => d.Dist > 35), d => Assert.DoesNotContain("Panic", d.Marks));
                // a walking dinosaur's panic outlasts the 3 s of its hit action
                List<Dino> walkers = dinos.Where(d => d.Dist < 25 && !new[] { "PTERANODON", "ICHTHYOSTEGA", "OVIRAPTOR" }.Contains(d.Species)).ToList();
                Assert.NotEmpty(walkers);
                // Walkers are the panicked dinosaurs not of the three species excluded above. 3.8
                // s later, past their 3 s hit action, each is still marked Panic.
                string panicking = g.Send("seconds 3.8", "dinos");
                Assert.All(walkers, d => Assert.Contains("Panic", Same(panicking, d).Marks));

                // After 1.2 s more, the first listed dinosaur's hp becomes the baseline for the
                // shockwave.
                g.Send("seconds 1.2");
                float hp = Dinos(g.Send("dinos"))[0].Hp;
                // Ten frames into the leap the player is above y 1. Sixteen frames later it is
                // back at y 0, and the camera's height differs from its mid-leap value.
                g.Send("call Player PlayerManager.Button_Shock", "frames 10");
                Assert.True(V(g.State("position")).Y > 1f, "the jump");
                Vec cam = V(Look(g, "Main Camera", "position"));
                g.Send("frames 16");
                Assert.Equal(0f, V(g.State("position")).Y);
                Assert.NotEqual(cam.Y, V(Look(g, "Main Camera", "position")).Y);
                g.Send("seconds 1");
                List<Dino> after = Dinos(g.Send("dinos"));
                // A second after landing, the first listed dinosaur has lost hp, while each one
                // beyond 35 still reports hp 105.
                Assert.True(after[0].Hp < hp, "the shockwave hit the dinosaur within 30");
                Assert.All(after.Where(d => d.Dist > 35), d => Assert.Equal(105f, d.Hp));

                long kills = 0;
                // Hunts fighters until a reply contains ' caught'. The kills value in that reply
                // is the count before the award.
                string end = Hunt(g, d => Fighters.Contains(d.Species), o => o.Contains(" caught"));
                Assert.Contains(" caught", end);
                kills = long.Parse(Value(end, "kills"));
                // After 2.2 s, kills has risen by exactly one and the jaw holds no child. Two more
                // seconds leave kills unchanged, so the catch pays only once.
                g.Send("seconds 2.2");
                Assert.Equal(kills + 1, long.Parse(g.State("kills")));
                Assert.Equal("0 shown of 0", Look(g, "Player/Model/Jaw", "children"));
                g.Send("seconds 2");
                Assert.Equal(kills + 1, long.Parse(g.State("kills")));
            }
        }

        // Job 6
        [Fact]
        public void OwnedBabyFollowsFightsTakesDamageAndDies()
        {
            // Seed 7 on a copy of the shared save, so the baby is owned from the start.
            using (var g = Play(7, CopyOfBabySave()))
            {
                Vec p = V(g.State("position"));
                // The baby starts within 6 of the player, and only the first baby health panel
                // shows, full.
                Assert.True(Dist(V(Look(g, "Baby_Tyranno_0", "position")), p) < 6, "the baby beside the player");
                Assert.Equal("True", Look(g, InGame + "/Panel_Health/Panel_Baby_0", "active"));
                Assert.Equal("False", Look(g, InGame + "/Panel_Health/Panel_Baby_1", "active"));
                Assert.Equal(1f, Fill(g, Baby0Bar));

                // The baby bites down the fighter the player leapt over, while the player keeps more than 10 away (its own
                // bite reaches 9.3 from its body, and only after touching).
                Dino foe = LeapOverALoneFighter(g);
                // Half a second after the leap, kills and the foe's hp become the baselines. The
                // foe is looked up again through Same so its name and spot follow it.
                string seen = g.Send("seconds 0.5", "state", "dinos");
                long kills = long.Parse(Value(seen, "kills"));
                float hp = (foe = Same(seen, foe)).Hp;
                // Up to 100 rounds of three frames while the foe lives. Closer than 12, the player
                // steers at 2·me − foe, the point directly away from the foe: with me at (0, 0)
                // and the foe at (5, 0) it heads for (−5, 0). Farther off it stands still. Every
                // round must keep the foe beyond 10.
                for (int i = 0; i < 100 && foe.Hp > 0; i++)
                {
                    Vec me = V(Value(seen, "position"));
                    if (foe.Dist < 12f) g.Steer(seen, 2 * me.X - foe.X, 2 * me.Z - foe.Z);
                    else g.Send("release");
                    seen = g.Send("frames 3", "state", "dinos");
                    foe = Same(seen, foe);
                    Assert.True(foe.Dist > 10f, "the player keeps away");
                }
                // The foe had more than 45 hp after the leap and ends at or below 0, with one kill
                // added.
                Assert.True(hp > 45f && foe.Hp <= 0f, "the baby's bites took " + hp);
                Assert.Equal(kills + 1, long.Parse(Value(seen, "kills")));

                // Stand beside a raptor pack; the player may die meanwhile and continue (the ad's two free continues).
                float low = 1f;
                bool followed = false;
                // Up to three rounds. Each ends when the baby's bar reaches 0, when play is left,
                // or after 1500 steps with near 12.
                for (int round = 0; round < 3 && low > 0f; round++)
                {
                    Hunt(g, d => d.Species == "VELOCIRAPTOR" || d.Species == "OVIRAPTOR" || d.Species == "COMPSOGNATHUS", o =>
                    {
                        Vec at = V(Value(o, "position"));
                        // Followed is set once the player is more than 20 from the test's starting
                        // spot while the baby is within 10 of the player.
                        followed |= Dist(at, p) > 20 && Dist(V(Look(g, "Baby_Tyranno_0", "position")), at) < 10;
                        low = Math.Min(low, Fill(g, Baby0Bar));
                        // Low keeps the lowest baby bar seen, and the hunt stops as soon as it is
                        // 0.
                        return low == 0f;
                    }, 1500, 12f);
                    // A CONTINUE state after a death is answered with the ad, so the next round
                    // plays on.
                    if (g.State("state") == "CONTINUE") g.Send("seconds 1", "call UI Canvas/Pop_AskContinue UIAskContinue.Watching_Ad", "seconds 4");
                }
                Assert.True(followed, "the baby followed the player");
                Assert.Equal(0f, low);
                // With the baby dead, two seconds of walking leave its x unchanged.
                Vec dead = V(Look(g, "Baby_Tyranno_0", "position"));
                g.Send("stick 0 60", "seconds 2", "release");
                Assert.Equal(dead.X, V(Look(g, "Baby_Tyranno_0", "position")).X);
            }
        }

        // Job 7
        [Fact]
        public void InfoQuestAndSensorPanelsToggleAndTheSensorTurnsWithTheCamera()
        {
            using (var g = Play())
            {
                // Set_Disable slides the info panel to (0, 60) and shows Btn_Info; Set_Enable
                // undoes both.
                string info = InGame + "/Panel_GameInfo", sensor = InGame + "/Panel_DinoSensor";
                g.Send("seconds 1", "call " + info + " UIInfoCtrl.Set_Disable", "seconds 1");
                Assert.Equal("(0.0, 60.0)", Look(g, info, "anchored"));
                Assert.Equal("True", Look(g, InGame + "/Btn_Info", "active"));
                g.Send("call " + info + " UIInfoCtrl.Set_Enable", "seconds 1");
                Assert.Equal("(0.0, 0.0)", Look(g, info, "anchored"));
                Assert.Equal("False", Look(g, InGame + "/Btn_Info", "active"));

                // Open_Quest toggles: the first call slides the quest window in to (0, 0), the
                // second out to (230, 0).
                g.Send("call " + Quest + " QuestManager.Open_Quest", "seconds 1");
                Assert.Equal("(0.0, 0.0)", Look(g, Quest, "anchored"));
                g.Send("call " + Quest + " QuestManager.Open_Quest", "seconds 1");
                Assert.Equal("(230.0, 0.0)", Look(g, Quest, "anchored"));

                // Compares dinosaurs within 90 with the sensor's icons, taken as the leading
                // number of its children text less one. There must be at least one icon per near
                // dinosaur, and fewer than 26 in all.
                int near = Dinos(g.Send("dinos")).Count(d => d.Dist < 90);
                int icons = int.Parse(Regex.Match(Look(g, sensor, "children"), @"^\d+").Value) - 1;
                Assert.True(near > 0 && icons >= near && icons < 26, icons + " icons for " + near + " near dinosaurs");
                // The sensor's z rotation is 225 while the camera yaw is 135. A drag of 300 turns
                // the sensor by +30 to 255, while at the stick test's rate the camera turns by
                // -30.
                Assert.Equal(225f, V(Look(g, sensor, "rotation")).Z, 1);
                g.Send("drag 300", "seconds 1");
                Assert.Equal(255f, V(Look(g, sensor, "rotation")).Z, 1);
                // Button_Sensor toggles the sensor between (-90, 90) and (0, 0).
                g.Send("call " + sensor + " UIDinoSensor.Button_Sensor", "seconds 1");
                Assert.Equal("(-90.0, 90.0)", Look(g, sensor, "anchored"));
                g.Send("call " + sensor + " UIDinoSensor.Button_Sensor", "seconds 1");
                Assert.Equal("(0.0, 0.0)", Look(g, sensor, "anchored"));
            }
        }

        // Job 8
        [Fact]
        public void OptionsAndAskQuitPopupsPauseTheGame()
        {
            using (var g = Play())
            {
                // After twenty seconds of play, the popup opens, and state and dinos are read in
                // that same reply.
                g.Send("seconds 20");
                string s = g.Send("call UI Canvas/Pop_Options UIOptions.Open_Popup", "state", "dinos");
                Assert.Equal("OPTIONS", Value(s, "popup"));
                // Three seconds later, playtime is unchanged and each dinosaur's x + z, in listed
                // order, matches the earlier value.
                string d = g.Send("seconds 3", "dinos");
                Assert.Equal(Value(s, "playtime"), g.State("playtime"));
                Assert.Equal(Dinos(s).Select(x => x.X + x.Z), Dinos(d).Select(x => x.X + x.Z));
                // Cancel closes the options popup, after which one second of play adds more than
                // 0.9 to playtime.
                g.Send("key Cancel", "seconds 1");
                Assert.Equal("NONE", g.State("popup"));
                float t = F(g.State("playtime"));
                g.Send("seconds 1");
                Assert.True(F(g.State("playtime")) > t + 0.9f);

                // Cancel with no popup open brings up ASKQUIT, which also holds playtime still
                // until it is closed.
                s = g.Send("key Cancel", "state");
                Assert.Equal("ASKQUIT", Value(s, "popup"));
                g.Send("seconds 2");
                Assert.Equal(Value(s, "playtime"), g.State("playtime"));
                g.Send("call UI Canvas/Pop_AskQuit ClosePopup.Pop_Disappear", "seconds 1");
                t = F(g.State("playtime"));
                g.Send("seconds 1");
                Assert.True(F(g.State("playtime")) > t + 0.9f);
            }
        }

        /// <summary>
        /// Bands holds [low, high] pairs, each widened by 0.05 on both sides, so 14.03 fits 9–14
        /// through 14.05. The count must be even, or the last pair reads past the end.
        /// </summary>
        static bool InBands(float drop, params float[] bands)
        {
            for (int i = 0; i < bands.Length; i += 2) if (drop >= bands[i] - 0.05f && drop <= bands[i + 1] + 0.05f) return true;
            return false;
        }

        // Falloff, 20% criticals and misses, both ways: the player's bites (attack 20) and the dinosaurs' (10.5 at level 1);
        // the health bar, and the red flash below 25.
        [Fact]
        public void BitesFollowTheFalloffAndCriticalBandsAndLowHealthFlashesRed()
        {
            using (var g = Play())
            {
                // DinoHp maps name plus whole x to the hp from the previous look. Ours collects
                // drops in dinosaur hp, and theirs collects drops in the player's hp.
                var dinoHp = new Dictionary<string, float>();
                var ours = new List<float>();
                var theirs = new List<float>();
                float hp = 200f;
                bool red = false;
                // Up to three lives, stopping early once the red flash has been seen.
                for (int life = 0; life < 3 && !red; life++)
                {
                    hp = 200f;
                    // Hunts the four listed species for up to 4000 steps, standing within 2.5 and
                    // playing two frames per step.
                    Hunt(g, d => d.Species == "TYRANNOSAURUS" || d.Species == "ANKYLOSAURUS" || d.Species == "CARNOTAURUS" || d.Species == "TRICERATOPS", o =>
                {
                    // against the last look only: a key from long ago may name another place of the same dinosaur
                    var last = dinoHp;
                    // Each look rebuilds the map, so a drop is always measured against the look
                    // just before it.
                    dinoHp = new Dictionary<string, float>();
                    foreach (Dino d in Dinos(o).Where(d => d.Dist < 12))
                    {
                        // The key joins the name and the truncated x: TYRANNOSAURUS_0 at x 12.7
                        // gives TYRANNOSAURUS_012. If a dinosaur crosses a whole x between looks,
                        // its key changes and that drop goes uncounted.
                        string key = d.Name + (int)d.X;
                        // A drop counts only while the dinosaur is still alive and not caught, so
                        // a killing or catching bite is left out.
                        if (last.TryGetValue(key, out float was) && d.Hp < was && d.Hp > 0 && !d.Marks.Contains("caught")) ours.Add(was - d.Hp);
                        dinoHp[key] = d.Hp;
                    }
                    float now = F(Value(o, "hp"));
                    // The player's drops count only while the player is alive, so the bite that
                    // kills is left out.
                    if (now < hp && now > 0) theirs.Add(hp - now);
                    hp = now;
                    // Below 25 and alive, the bar must read now / 200 (20 gives 0.1), and a tint
                    // of (1, 0, 0) with a strength above 0 sets red.
                    if (now < 25 && now > 0)
                    {
                        Assert.Equal(now / 200f, Fill(g, InGame + "/Panel_GameInfo/Img_HealthBar"), 2);
                        float[] c = Color(g, InGame);
                        red |= c[0] == 1f && c[1] == 0f && c[2] == 0f && c[3] > 0f;
                    }
                    // Death ends the hunt. The line below then answers the CONTINUE state with the
                    // ad for the next life.
                    return now <= 0;
                }, 4000, 2.5f, null, 2);
                    if (g.State("state") == "CONTINUE") g.Send("seconds 1", "call UI Canvas/Pop_AskContinue UIAskContinue.Watching_Ad", "seconds 4");
                }
                Assert.True(red, "the red flash below 25");
                // Each side needs more than five recorded drops.
                Assert.True(ours.Count > 5 && theirs.Count > 5);
                // ours: far 10-14, mid 15-19, near 27.6-34, critical 40-44 (a dino heals 1 point now and then)
                Assert.All(ours, d => Assert.True(InBands(d, 9f, 14f, 14f, 19f, 26.6f, 34f, 39f, 44f), "our bite " + d));
                // At least one of our bites must reach 39 or more, and at least one must stay
                // below 35.
                Assert.Contains(ours, d => d >= 39f);
                Assert.Contains(ours, d => d < 35f);
                // theirs: far 5.25-7.35, mid 7.9-9.95, near 14.5-17.85, critical 21-23.1
                Assert.All(theirs.Where(d => d < 24f), d => Assert.True(InBands(d, 5.2f, 7.4f, 7.8f, 10f, 14.4f, 17.9f, 21f, 23.2f), "their bite " + d));
                // Only their drops under 24 are checked against the bands, and at least one must
                // be 21 or more.
                Assert.Contains(theirs, d => d >= 21f);
            }
        }

        // The mushroom's 10 seconds run in play time only; meanwhile no bite hurts, a fighter that comes near runs away
        // and the player's bite kills.
        [Fact]
        public void InvincibilityLastsTenSecondsOfPlayAndBlocksBites()
        {
            using (var g = Play())
            {
                EatMushroom(g);
                float hp = F(g.State("hp"));
                // Five seconds pass inside the options popup before play resumes. The panel is
                // still active after the kill further down.
                g.Send("call UI Canvas/Pop_Options UIOptions.Open_Popup", "seconds 5", "key Cancel", "seconds 1");
                // Steers at fighters, two frames a step, until a live fighter is within 7.5. One
                // second later that fighter must be more than 15 away.
                string s = Hunt(g, d => Fighters.Contains(d.Species), o => Dinos(o).Any(d => d.Hp > 0 && d.Dist < 7.5f && Fighters.Contains(d.Species)), 300, 0f, null, 2);
                Dino fighter = Dinos(s).First(d => d.Hp > 0 && d.Dist < 7.5f && Fighters.Contains(d.Species));
                Assert.True(Same(g.Send("seconds 1", "dinos"), fighter).Dist > 15f, fighter.Name + " ran away");
                // Then hunts until kills is no longer 0. Hp must still equal its value right after
                // eating.
                Hunt(g, d => Fighters.Contains(d.Species), o => Value(o, "kills") != "0", 200);
                Assert.Equal(hp, F(g.State("hp")));
                Assert.True(long.Parse(g.State("kills")) > 0, "an invincible bite kills");
                // The panel is still up here, then closes within 100 tries of three frames. Four
                // frames later the tint is gone.
                Assert.Equal("True", Look(g, InGame + "/Panel_Invincible", "active"));
                Assert.True(Until(g, o => g.Send("look " + InGame + "/Panel_Invincible").Contains("active: False"), "frames 3", 100));
                g.Send("frames 4");
                Assert.Equal(0f, Color(g, InGame)[3]);
                // Once invincibility ends, a fighter's bite lowers hp again.
                Hunt(g, d => Fighters.Contains(d.Species), o => F(Value(o, "hp")) < hp, 400);
                Assert.True(F(g.State("hp")) < hp, "bites hurt again");
            }
        }

        // While the player is invincible the baby's bite kills too: one bite takes all a dinosaur has left (hp + 1),
        // far more than a baby's best bite (23.1), while the player stands 15 away.
        [Fact]
        public void WhileThePlayerIsInvincibleOneBiteOfTheBabyKills()
        {
            using (var g = Play(3, CopyOfBabySave()))
            {
                // Invincible first, then the leap. The loop watches the foe three frames at a
                // time, up to 30 times, keeping the hp seen just before it died.
                EatMushroom(g);
                Dino foe = LeapOverALoneFighter(g);
                float hp = 0f;
                for (int i = 0; i < 30 && foe.Hp > 0f; i++)
                {
                    hp = foe.Hp;
                    foe = Same(g.Send("frames 3", "dinos"), foe);
                }
                // That last hp is above 24, yet the foe ends at exactly -1 while the player stands
                // more than 10 away.
                Assert.True(hp > 24f, "hp " + hp);
                Assert.Equal(-1f, foe.Hp);
                Assert.True(foe.Dist > 10f, "the player stood away");
                Assert.Equal("True", Look(g, InGame + "/Panel_Invincible", "active"));
            }
        }

        // When a pack's leader (member 0) falls first, the next member leads: the pack still ends, with its bonus, and a new one comes.
        [Fact]
        public void APackWhoseLeaderFallsFirstStillEndsWithItsExtinctionBonus()
        {
            using (var g = Play())
            {
                bool extinct = false;
                // Done stores the latest look's extinction check in extinct, so the hunt stops on
                // the first look that shows the bonus text. Pick prefers the member whose name
                // ends in _0 when it is within 150, and otherwise takes the first listed.
                Hunt(g, d => d.Species == "PARASAUROLOPHUS", o =>
                    extinct = g.Send("show " + InGame + "/Eff_Extinction").Contains("Txt_Bonus: "),
                    pick: live => live.FirstOrDefault(d => d.Name.EndsWith("_0") && d.Dist < 150) ?? live[0]);
                Assert.True(extinct);
                // The bonus shown has at least two digits and does not start with 0.
                Assert.Matches(@"Txt_Bonus: [1-9]\d+", g.Send("show " + InGame + "/Eff_Extinction"));
            }
        }

        // A quest's coin reward comes once (with the game's coins), and the quest index and progress carry to the next game.
        [Fact]
        public void QuestRewardCoinsCountOnceAndTheQuestCarriesOver()
        {
            // Reading Value builds the shared save if no earlier test has done so.
            BabySave save = babySave.Value;
            // Num_Gold with its commas removed must equal the coin state and exceed 10,000.
            Assert.Equal(save.Gold.Replace(",", ""), save.Coin);
            Assert.True(long.Parse(save.Coin) > 10000);
            // A new game on a copy of that save shows the quest that follows the two completed
            // ones, at 0 of 3.
            using (var g = Play(3, CopyOfBabySave()))
            {
                string q = g.Send("show " + Quest);
                Assert.Contains("Txt_Quest: 狩猎 3 鱼龙 .", q);
                Assert.Contains("Num_Quest: (0/3)", q);
            }
        }

        // Outside play the stick, the skills and the items do nothing, and the start button works only from the lobby.
        [Fact]
        public void StickSkillsAndStartDoNothingOutsideTheirState()
        {
            using (var g = new HostSession())
            {
                // In the lobby, stick and skill calls leave the player at (64, 0, 64) with both
                // skill effects off.
                g.ToLobby();
                g.Send("stick 0 60", "seconds 1", "release", "call Player PlayerManager.Button_Cry", "call Player PlayerManager.Button_Shock", "seconds 1");
                Assert.Equal("(64.0, 0.0, 64.0)", g.State("position"));
                Assert.Equal("False", Look(g, "Player/Model/Effect16_Explosion", "active"));
                Assert.Equal("False", Look(g, "Player/Model/Effect14", "active"));
                // Start from the lobby reaches PLAY. Pressing it again during play leaves both the
                // state and the hidden start page unchanged.
                g.Send("call UI Canvas/Page_Start StartManager.Button_Start");
                Assert.True(Until(g, o => Is(o, "state", "PLAY")));
                g.Send("call UI Canvas/Page_Start StartManager.Button_Start");
                Assert.Equal("PLAY", g.State("state"));
                Assert.Equal("False", Look(g, "UI Canvas/Page_Start", "active"));
            }
        }
    }
}
