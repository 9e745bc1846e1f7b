/*
 * Checks three rules without running the game: a button raises Clicked only when both press and
 * release fall inside it, popping the screen stack succeeds only for its top entry, and the
 * particle cache doubles its array when it runs out and frees every instance on FreeAll.
 */
using Microsoft.Xna.Framework;
using ParticleSystem;
using Xunit;

namespace Aurora.Tests
{
    public class RuleTests
    {
        [Fact]
        public void AButtonClicksOnlyWhenPressedAndReleasedInside()
        {
            MenuButton2D button = new MenuButton2D(0.1f, 0.1f, 0, null);
            int clicks = 0;
            button.Clicked += (sender, e) => clicks++;
            Vector3 inside = new Vector3(0.05f, 0.05f, 0);
            Vector3 outside = new Vector3(0.5f, 0.5f, 0);

            // Press inside then release outside, and press outside then release inside, must both
            // give no click.
            button.OnMousePressed(inside);
            button.OnMouseReleased(outside);
            button.OnMousePressed(outside);
            button.OnMouseReleased(inside);
            Assert.Equal(0, clicks);

            button.OnMousePressed(inside);
            button.OnMouseReleased(inside);
            Assert.Equal(1, clicks);
            button.Dispose();
        }

        [Fact]
        public void OnlyTheTopScreenIsPopped()
        {
            // InputSimplifier keeps its screen stack in static state shared by all tests, so this
            // test is bracketed by TestGame.Forget calls.
            TestGame.Forget();
            object lower = new object();
            object top = new object();
            InputSimplifier.PushScreenStack(lower);
            InputSimplifier.PushScreenStack(top);

            // Popping an entry that is not on top returns false and leaves the stack and its
            // active screen as they were.
            Assert.False(InputSimplifier.PopScreenStack(lower));
            Assert.Same(top, InputSimplifier.ActiveScreen);
            Assert.True(InputSimplifier.PopScreenStack(top));
            Assert.Same(top, InputSimplifier.LastPopped);
            Assert.Same(lower, InputSimplifier.ActiveScreen);
            TestGame.Forget();
        }

        [Fact]
        public void TheCacheDoublesWhenEmptyAndFreeAllFreesEveryInstance()
        {
            CachedInstanceManager<Particle> cache = new CachedInstanceManager<Particle>(2);
            // Capacity 2 runs out on the third Get: the array doubles to 4, leaving one instance
            // free.
            Particle[] taken = { cache.Get(), cache.Get(), cache.Get() };
            Assert.Equal(3, cache.ActiveCount);
            Assert.Equal(4, cache.InstanceArray.Length);
            Assert.Equal(1, cache.FreeInstances);

            cache.FreeAll();
            Assert.Equal(0, cache.ActiveCount);
            Assert.Equal(4, cache.FreeInstances);
            Assert.All(taken, particle => Assert.False(particle.Active));
        }
    }
}
