using System;
using System.Linq;
using Photon.Main;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game's state is static, so the tests run one at a time, each loading its own scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Photon.Tests
{
    /// <summary>Boots the game once through play/ and drives it frame by frame.</summary>
    static class Game
    {
        static Game() => Program.Boot();

        /// <summary>Shift and the level's digit, as a player would jump to it, then a few frames.</summary>
        public static void Load(int level)
        {
            Program.Run("shift " + level);
            Frames(0.1f);
        }

        public static void Frames(float seconds)
        {
            for (float t = 0; t < seconds; t += Program.Frame) Engine.Step(Program.Frame);
        }

        /// <summary>Runs frames until the condition holds, at most 20 seconds of them.</summary>
        public static void Until(Func<bool> condition)
        {
            for (float end = Time.time + 20; !condition(); Engine.Step(Program.Frame))
                Assert.True(Time.time < end, "the game never got there");
        }

        public static GameObject[] Roots(string name) =>
            SceneManager.GetActiveScene().GetRootGameObjects().Where(g => g.name == name).ToArray();

        public static Atom Find(string name) => Roots(name).Single().GetComponent<Atom>();
    }
}
