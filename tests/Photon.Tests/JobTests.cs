/*
 * Drives whole levels the way a player would. Each test sends click, key, shift, play and quit
 * commands through Program.Run, steps frames with Frames and Until, and reads private fields
 * through Program.Get to check charges, atom states, timings, scene changes, ring animations and
 * camera shake. Every test starts by loading a scene, so it does not rely on whatever scene the
 * previous test left behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Animation;
using Photon.Main;
using UnityEngine;
using Xunit;
using static Photon.Tests.Game;

namespace Photon.Tests
{
    public class JobTests
    {
        /// <summary>
        /// Counts the entries in the Gun's AmmoHolder "bulletObjList", which stand for the charges
        /// still shown as dots.
        /// </summary>
        static int Dots() => Program.Get<List<SpriteRenderer>>(Roots("Gun").Single().GetComponent<AmmoHolder>(), "bulletObjList").Count;

        /// <summary>
        /// Reads a menu object from a field of Program.Controller by name, so tests can check its
        /// activeSelf.
        /// </summary>
        static GameObject Menu(string field) => Program.Get<GameObject>(Program.Controller, field);

        [Fact]
        public void FiringUsesAChargeOnlyOnAnActiveAtom()
        {
            Load(1);
            // A click at 0 0 spends no charge, so the single dot is still counted afterwards.
            Program.Run("click 0 0");
            Assert.Equal(1, Dots());
            // This nested child of the Gun holds the Animator of the dot that is expected to play
            // "Destroy" once its charge is spent.
            var dot = Roots("Gun").Single().transform.GetChild(1).GetChild(1).GetComponent<Animator>();

            // A click at 0 2 does spend the charge: no dots are left, the dot plays "Destroy" and
            // the gun goes inactive.
            Program.Run("click 0 2");
            Assert.Equal(0, Dots());
            Assert.Equal("Destroy", dot.playing);
            Assert.False(LevelStates.GunActive);
            var bullet = Roots("Bullet(Clone)").Single().transform;
            // Over 0.2 seconds the bullet must close at least 1 unit on A but still be at least 1
            // unit away, so it is in flight toward A.
            float before = Vector2.Distance(bullet.position, Find("A").transform.position);
            Frames(0.2f);
            Assert.InRange(Vector2.Distance(bullet.position, Find("A").transform.position), 1, before - 1);

            // In level 2, once F is depleted, clicking it again leaves the one dot in place.
            Load(2);
            Program.Run("click 4 2");
            Until(() => Find("F").State == Atom.state.depleted);
            Program.Run("click 4 2");
            Assert.Equal(1, Dots());
        }

        [Fact]
        public void AnAtomAbsorbsThenDecaysIntoAChain()
        {
            Load(1);
            Program.Run("click 0 2");
            Atom a = Find("A"), b = Find("B"), c = Find("C");
            var electron = Program.Get<Electron>(a, "m_Electron");
            // A's electron first shows "+5" and settles at radius 1.5. Then B queues while C is
            // still active, and C queues after it.
            Until(() => Program.Get<TextMesh>(electron, "lable").text == "+5");
            Until(() => Math.Abs(electron.ElectronRadius - 1.5f) < 1e-4);
            Until(() => b.State == Atom.state.qued);
            Assert.Equal(Atom.state.active, c.State);
            Until(() => c.State == Atom.state.qued);

            Until(() => !a.gameObject.activeSelf);
            var death = Roots("Death(Clone)").Single();
            float appeared = Time.time;
            GameObject escaped = null;
            // An escaped bullet is the one whose Bullet has no m_TargetAtom. The lambda stores it
            // in escaped so its timing can be measured.
            Until(() => (escaped = Roots("Bullet(Clone)").FirstOrDefault(g => Program.Get<Atom>(g.GetComponent<Bullet>(), "m_TargetAtom") == null)) != null);
            float escapedAt = Time.time;
            Assert.Equal("Escape", escaped.GetComponent<AudioSource>().clip.name);
            // Unity's overloaded == compares a destroyed object equal to null, so this waits until
            // the Death clone is gone. That should take between 1 and 1.1 seconds.
            Until(() => death == null);
            Assert.InRange(Time.time - appeared, 1, 1.1f);

            Until(() => !b.gameObject.activeSelf && !c.gameObject.activeSelf);
            Assert.All(new[] { a, b, c }, atom => Assert.Equal(Atom.state.depleted, atom.State));
            Until(() => escaped == null);
            // The escaped bullet lasts between 4 and 4.1 seconds.
            Assert.InRange(Time.time - escapedAt, 4, 4.1f);
            // After all clones are gone, the ActiveBullets counter must be back to 0.
            Until(() => Roots("Bullet(Clone)").Length == 0 && Roots("Death(Clone)").Length == 0);
            Assert.Equal(0, LevelStates.ActiveBullets);
        }

        [Fact]
        public void ALevelIsWonWhenNoAtomIsLeftAndLostWhenTheGunIsEmpty()
        {
            Load(1);
            Program.Run("click 0 2");
            Until(() => Find("C").State == Atom.state.qued);
            float queued = Time.time;
            Until(() => Menu("m_LevelFinishedMenu").activeSelf);
            // The finished menu appears 3 to 3.1 seconds after the last atom, C, queues.
            Assert.InRange(Time.time - queued, 3, 3.1f);

            Load(1);
            // A shot at -4 2 leaves one atom active. The failed menu is not shown when the bullets
            // run out, only some frames later.
            Program.Run("click -4 2");
            Until(() => LevelStates.ActiveBullets == 0);
            Assert.False(Menu("m_LevelFailedMenu").activeSelf);
            Until(() => Menu("m_LevelFailedMenu").activeSelf);
            Assert.False(LevelStates.GunActive);
            Assert.Equal(1, LevelStates.ActiveAtoms);
        }

        [Fact]
        public void TheMenusAndKeysMoveBetweenScenes()
        {
            static string Scene() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            // Each button triggers a scene load, and the 0.1 seconds of frames let that load take
            // effect before the scene name is read.
            static void Press(Action button)
            {
                button();
                Frames(0.1f);
            }

            Press(Program.Controller.LoadTitleScene);
            Program.Run("play");
            Assert.Equal("Level1", Scene());
            // Going past Level2 leads back to Title.
            Press(Program.Controller.LoadNextLevel);
            Assert.Equal("Level2", Scene());
            Press(Program.Controller.LoadNextLevel);
            Assert.Equal("Title", Scene());

            Load(1);
            Program.Run("click 0 2");
            // Reloading after a shot resets A to active, clears the bullets and reactivates the
            // gun.
            Press(Program.Controller.LoadCurrentIndexedScene);
            Assert.Equal("Level1", Scene());
            Assert.Equal(Atom.state.active, Find("A").State);
            Assert.Equal(0, LevelStates.ActiveBullets);
            Assert.True(LevelStates.GunActive);

            Program.Run("shift 2");
            Assert.Equal("Level2", Scene());
            // After indices 3 and then -1 are set, reloading the current scene still gives Level2.
            Program.Controller.SetCurrentSceneIndex(3);
            Program.Controller.SetCurrentSceneIndex(-1);
            Press(Program.Controller.LoadCurrentIndexedScene);
            Assert.Equal("Level2", Scene());

            Press(Program.Controller.LoadTitleScene);
            bool quit = false;
            Action onQuit = () => quit = true;
            Application.quitting += onQuit;
            Program.Run("quit");
            // The handler is detached so it does not outlive this test.
            Application.quitting -= onQuit;
            Assert.True(quit);
        }

        [Fact]
        public void RingsFollowTheRunningSumsAndTheKeys()
        {
            Load(2);
            var rings = Program.Rings(Find("E"));
            var lines = rings.Select(r => Program.Get<LineRenderer>(r, "line")).ToArray();
            float[] Speeds() => lines.Select(l => l.GetComponent<Animator>().GetFloat("SpeedMultiplier")).ToArray();

            // Each ring's radius is the distance of its first line point from the origin, rounded
            // to 4 places. The labels "2" and "3" are the levels.
            Assert.Equal(new[] { 1.2f, 1.5f }, lines.Select(l => (float)Math.Round(Vector2.Distance(l.GetPosition(0), default), 4)));
            Assert.Equal(new[] { "2", "3" }, rings.Select(r => Program.Get<TextMesh>(r, "levelLabel").text));
            Assert.Equal(new[] { Color.red, Color.white }, lines.Select(l => l.materials[0].color));
            Assert.Equal(new[] { 1f, -1f }, Speeds());

            // Key q turns {1, -1} into {-1, 1}, w sets both to 2 and e both to 3. A later q then
            // gives {-1, -1}.
            Program.Run("key q");
            Assert.Equal(new[] { -1f, 1f }, Speeds());
            Program.Run("key w");
            Assert.Equal(new[] { 2f, 2f }, Speeds());
            Program.Run("key e");
            Assert.Equal(new[] { 3f, 3f }, Speeds());
            Program.Run("key q");
            Assert.Equal(new[] { -1f, -1f }, Speeds());
        }

        [Fact]
        public void TheScreenShakesAndComesBackToRest()
        {
            Load(2);
            var camera = Camera.main.transform;
            var rest = camera.position;
            Program.Run("click 4 2");
            // Hitting F at 4 2 shakes the camera, and the camera then returns exactly to its rest
            // position.
            Until(() => !camera.position.Equals(rest));
            Until(() => camera.position.Equals(rest));

            var shake = ScreenShake.Instance;
            // A timed shake of 1 ends at rest within a second of frames. A shake with no argument
            // runs until StopShake, which restores the position at once.
            shake.StartCoroutine(shake.StartShake(1));
            Until(() => !camera.position.Equals(rest));
            Frames(1);
            Assert.Equal(rest, camera.position);

            shake.StartShake();
            Until(() => !camera.position.Equals(rest));
            shake.StopShake();
            Assert.Equal(rest, camera.position);

            // A camera resting away from the origin shakes in place.
            var away = new Vector3(5, 3, -10);
            camera.position = away;
            shake.StartShake();
            Frames(0.2f);
            Assert.True((camera.position - away).magnitude < 1, camera.position.ToString());

            var second = new GameObject("Second", typeof(ScreenShake));
            // Adding a second ScreenShake makes the next frame throw. Destroying it lets stepping
            // continue for the tests that follow.
            Assert.Throws<InvalidOperationException>(() => Engine.Step(Program.Frame));
            UnityEngine.Object.Destroy(second);
            Engine.Step(Program.Frame);
        }
    }
}
