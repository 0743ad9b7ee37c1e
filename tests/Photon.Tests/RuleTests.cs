/*
 * Checks the absorption and targeting rules by calling Atom and AtomList directly on level 2's
 * atoms D, E and F, without firing. It also bounds NoiseGen.Shake2D's offsets and checks
 * Vector2Extension.Rotate.
 */
using System;
using System.Linq;
using Photon.Main;
using UnityEngine;
using Xunit;
using static Photon.Tests.Game;

namespace Photon.Tests
{
    public class RuleTests
    {
        [Fact]
        public void AnAtomAbsorbsOnlyARunningSumOfItsLevels()
        {
            Load(2);
            var e = Find("E");
            // E absorbs 2 at level 0 and 5 at level 1, since 5 = 2 + 3. A value of 3 is not a
            // running sum, so it reports -1, and Transmit(3) throws.
            Assert.True(e.AbsorptionTest(2, out int level));
            Assert.Equal(0, level);
            Assert.True(e.AbsorptionTest(5, out level));
            Assert.Equal(1, level);
            Assert.False(e.AbsorptionTest(3, out level));
            Assert.Equal(-1, level);
            Assert.Throws<Exception>(() => e.Transmit(3));
        }

        [Fact]
        public void AtomListPicksTheNearestActiveMatch()
        {
            Load(2);
            Atom d = Find("D"), e = Find("E");
            // From (1, 2) the nearest active match for 2 is E, and from (-3, 2) it is D.
            Assert.True(AtomList.FindTransmition(2, new Vector2(1, 2), out var found));
            Assert.Same(e, found);
            Assert.True(AtomList.FindTransmition(2, new Vector2(-3, 2), out found));
            Assert.Same(d, found);
            Assert.True(AtomList.FindTransmition(3, new Vector2(-3, 2), out found));
            Assert.Same(Find("F"), found);
            Assert.Equal(new[] { d, e }, AtomList.FindAtomsWithValidAbsorption(2).OrderBy(a => a.name));

            // Once E is queued it no longer matches, so D is found instead. No atom matches 4.
            e.QuePhoton();
            Assert.True(AtomList.FindTransmition(2, new Vector2(1, 2), out found));
            Assert.Same(d, found);
            Assert.Equal(new[] { d }, AtomList.FindAtomsWithValidAbsorption(2));
            Assert.False(AtomList.FindTransmition(4, new Vector2(1, 2), out found));
        }

        [Fact]
        public void NoiseAndRotationKeepTheirBounds()
        {
            // 10,000 samples over 500 seconds, each of which must stay within amplitude 1 on both
            // axes.
            for (float t = 0; t < 500; t += 0.05f)
            {
                var offset = NoiseGen.Shake2D(1, 0.02f, 4, 0.8f, 2.5f, 0f, 0, t);
                Assert.InRange(Math.Max(Math.Abs(offset.x), Math.Abs(offset.y)), 0, 1);
            }
            // Rotating (0, 1) by 90 degrees gives (-1, 0), checked to 5 places.
            var turned = Vector2Extension.Rotate(new Vector2(0, 1), 90);
            Assert.Equal(-1, turned.x, 5);
            Assert.Equal(0, turned.y, 5);
        }
    }
}
