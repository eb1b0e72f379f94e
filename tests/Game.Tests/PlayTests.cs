using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // Issue 6: the in-game jobs, played from the host as a player would.
    public class PlayTests
    {
        const string InGame = "UI Canvas/Page_InGame";
        const string Quest = InGame + "/Panel_Quest";
        const string Baby0Bar = InGame + "/Panel_Health/Panel_Baby_0/Img_Health";

        sealed class Dino { public string Name, Marks; public float X, Z, Dist, Hp; public string Species => Name.Split('_')[0]; }
        sealed class Vec { public float X, Y, Z; }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static Vec V(string s)
        {
            string[] p = s.Trim('(', ')').Split(", ");
            return new Vec { X = F(p[0]), Y = F(p[1]), Z = p.Length > 2 ? F(p[2]) : 0f };
        }

        static float Dist(Vec a, Vec b) { return (float)Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Z - b.Z) * (a.Z - b.Z)); }

        static List<Dino> Dinos(string output)
        {
            return Regex.Matches(output, @"^(\S+) at \(([-\d.]+), [-\d.]+, ([-\d.]+)\) dist ([\d.]+) hp ([-\d.]+)(.*)$", RegexOptions.Multiline)
                .Select(m => new Dino { Name = m.Groups[1].Value, X = F(m.Groups[2].Value), Z = F(m.Groups[3].Value), Dist = F(m.Groups[4].Value), Hp = F(m.Groups[5].Value), Marks = m.Groups[6].Value.Trim() })
                .ToList();
        }

        static string Look(HostSession g, string path, string key) { return HostSession.Value(g.Send("look " + path), key); }

        static float Fill(HostSession g, string path) { return F(Look(g, path, "fill")); }

        static float[] Color(HostSession g, string path)
        {
            return Look(g, path, "color").Trim('(', ')').Split(", ").Select(F).ToArray();
        }

        // Plays until the state is reached, a few frames at a time; true if it was.
        static bool Until(HostSession g, Func<string, bool> state, string step = "frames 3", int tries = 200)
        {
            for (int i = 0; i < tries; i++)
            {
                if (state(g.Send("state"))) return true;
                g.Send(step);
            }
            return false;
        }

        static bool Is(string output, string key, string value) { return HostSession.Value(output, key) == value; }

        static HostSession Play(int seed = 1, string data = null)
        {
            var g = new HostSession(data, seed);
            g.ToLobby();
            g.Send("call UI Canvas/Page_Start StartManager.Button_Start");
            Assert.True(Until(g, s => Is(s, "state", "PLAY")));
            return g;
        }

        // The stick is relative to the camera: up is where the camera looks (yaw 360 - camera angle).
        static void Steer(HostSession g, string state, float x, float z)
        {
            Vec p = V(HostSession.Value(state, "position"));
            double yaw = Math.Atan2(x - p.X, z - p.Z) * 180 / Math.PI;
            double a = (yaw + F(HostSession.Value(state, "camera")) - 360) * Math.PI / 180;
            g.Send(string.Format(CultureInfo.InvariantCulture, "stick {0:0.0} {1:0.0}", 60 * Math.Sin(a), 60 * Math.Cos(a)));
        }

        // Chases the nearest wanted live dinosaur and stands to bite it; stops when done says so or the game leaves play.
        static string Hunt(HostSession g, Func<Dino, bool> want, Func<string, bool> done, int steps = 3000, float near = 3f)
        {
            string state = "";
            for (int i = 0; i < steps; i++)
            {
                string o = g.Send("state", "dinos");
                state = o;
                if (done(o) || !Is(o, "state", "PLAY") || !Is(o, "popup", "NONE")) break;
                Dino d = Dinos(o).FirstOrDefault(x => x.Hp > 0 && want(x));
                if (d == null) g.Send("release", "seconds 1");
                else if (d.Dist < near) g.Send("release", "frames 5");
                else { Steer(g, o, d.X, d.Z); g.Send("frames 5"); }
            }
            g.Send("release");
            return state;
        }

        static void GoTo(HostSession g, float x, float z, Func<string, bool> done)
        {
            for (int i = 0; i < 400; i++)
            {
                string o = g.Send("state");
                if (done(o)) break;
                Steer(g, o, x, z);
                g.Send("frames 2");
            }
            g.Send("release");
        }

        static readonly string[] QuestGroup = { "MAIASAURA", "PARASAUROLOPHUS", "EDMONTONIA" };
        static readonly string[] Fighters = { "TYRANNOSAURUS", "ANKYLOSAURUS", "VELOCIRAPTOR", "EDMONTONIA", "OVIRAPTOR", "CARNOTAURUS" };

        static void TakeQuestReward(HostSession g)
        {
            g.Send("call " + Quest + " QuestManager.Proceed_Quest", "call UI Canvas/Pop_QuestComplete ClosePopup.Pop_Disappear", "seconds 1");
        }

        // A save with one baby, bought honestly: two quests (a jewel, then 10,000 coins) in one game, the result page, the lobby's buy button.
        sealed class BabySave { public string Path, Gold, Coin, NextQuest; }
        static readonly Lazy<BabySave> babySave = new Lazy<BabySave>(() =>
        {
            var r = new BabySave();
            using (var g = Play())
            {
                for (int q = 0; q < 2; q++)
                {
                    Hunt(g, d => QuestGroup.Contains(d.Species), s => false);
                    Assert.Equal("QUESTCOMPLETE", g.State("popup"));
                    TakeQuestReward(g);
                }
                g.Send("key Cancel", "call UI Manager UIManager.Quit_Game", "call UI Canvas/Pop_AskQuit ClosePopup.Pop_Disappear", "seconds 1", "key Submit");
                Assert.True(Until(g, s => Is(s, "state", "RESULT"), "seconds 1", 10));
                g.Send("seconds 3");
                r.Gold = HostSession.Value(g.Send("show UI Canvas/Page_Result/Panel_Result/Panel_Gold"), "UI Canvas/Page_Result/Panel_Result/Panel_Gold/Num_Gold");
                r.Coin = g.State("coin");
                g.Send("call UI Canvas/Page_Result ResultManager.Button_Next");
                Assert.True(Until(g, s => Is(s, "state", "READY"), "seconds 1", 10));
                g.Send("call UI Canvas/Page_Start/Panel_Items UIItemManager.Button_BuyBaby", "frames 2");
                r.NextQuest = HostSession.Value(g.Send("show " + Quest), Quest + "/Txt_Quest");
                r.Path = g.DataPath;
            }
            return r;
        });

        static string CopyOfBabySave()
        {
            string to = HostSession.NewDataPath();
            foreach (string f in Directory.GetFiles(babySave.Value.Path)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            return to;
        }

        // Job 1
        [Fact]
        public void StartButtonOpensTheCameraMoveThenPlayWithTheInGameUi()
        {
            using (var g = new HostSession())
            {
                g.ToLobby();
                Assert.Equal("False", Look(g, InGame, "active"));
                Vec player = V(g.State("position")), cam0 = V(Look(g, "Main Camera", "position"));

                g.Send("call UI Canvas/Page_Start StartManager.Button_Start");
                Assert.Equal("START", g.State("state"));
                Assert.Equal("False", Look(g, "UI Canvas/Page_Start", "active"));
                g.Send("seconds 1");
                Assert.True(Dist(V(Look(g, "Main Camera", "position")), player) < Dist(cam0, player) - 2, "the camera's opening move");

                Assert.True(Until(g, s => Is(s, "state", "PLAY")));
                Assert.True(V(Look(g, Quest, "anchored")).X > 230, "the quest window starts outside");
                g.Send("seconds 2");
                Assert.Equal("True", Look(g, InGame, "active"));
                foreach (string panel in new[] { "Panel_Buttons", "Panel_GameInfo", "Panel_DinoSensor", "Panel_Health" })
                    Assert.Equal("(0.0, 0.0)", Look(g, InGame + "/" + panel, "anchored"));
                Assert.Equal("(230.0, 0.0)", Look(g, Quest, "anchored"));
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
                string s0 = g.Send("state");
                Vec p0 = V(HostSession.Value(s0, "position")), c0 = V(Look(g, "Main Camera", "position"));
                Assert.Equal("135.0", HostSession.Value(s0, "camera"));
                g.Send("stick 0 60", "seconds 1");
                Vec p1 = V(g.State("position")), c1 = V(Look(g, "Main Camera", "position"));
                // up = the camera's facing, yaw 225: towards -x, -z
                Assert.True(p1.X < p0.X - 8 && p1.Z < p0.Z - 3, "moved where the camera looks");
                Assert.Equal(0f, p1.Y);
                Assert.True(Dist(c1, p1) < Dist(c0, p1) - 8, "the camera follows");
                g.Send("stick 60 0", "seconds 1");
                Vec p2 = V(g.State("position"));
                Assert.True(p2.Z > p1.Z + 5, "turned right and walked on");

                g.Send("release", "drag 200", "frames 2");
                Assert.Equal("115.0", g.State("camera"));
                g.Send("drag -100", "frames 2");
                Assert.Equal("125.0", g.State("camera"));

                // West past the tile's edge (x < -8): the grid moves along, the far row wraps to the west.
                Assert.Equal("True", Look(g, "Terrains/Terrain_71", "active"));
                GoTo(g, -300f, p2.Z, s => V(HostSession.Value(s, "position")).X < -150);
                g.Send("seconds 1");
                Assert.Equal("False", Look(g, "Terrains/Terrain_71", "active"));
                Assert.Equal("True", Look(g, "Terrains/Terrain_38", "active"));
                Assert.Equal(-768f, V(Look(g, "Terrains/Terrain_115", "position")).X);
                Vec p3 = V(g.State("position"));
                g.Send("seconds 3");
                Assert.All(Dinos(g.Send("dinos")), d => Assert.True(d.Dist < 400, d.Name + " stayed around"));
                foreach (Match m in Regex.Matches(g.Send("items"), @"at \(([-\d.]+), [-\d.]+, ([-\d.]+)\)"))
                    Assert.True(Math.Abs(F(m.Groups[1].Value) - p3.X) < 300 && Math.Abs(F(m.Groups[2].Value) - p3.Z) < 300, "items lie on the tiles shown");

                // The follow camera turns with the player; without it the stick leaves the camera alone.
                g.Send("stick 60 0", "seconds 1", "release");
                Assert.Equal("125.0", g.State("camera"));
                g.Send("call UI Canvas/Pop_Options UIOptions.Open_Popup", "call UI Canvas/Pop_Options UIOptions.Button_FollowCam 1", "key Cancel", "seconds 1");
                string before = g.State("camera");
                g.Send("stick 60 0", "seconds 1", "release");
                Assert.NotEqual(before, g.State("camera"));
            }
        }
    }
}
