/*
 * xUnit tests share one body from Host.Start in static fields, so the plugin loads once and every
 * test sees the same animator and the same patched IL. The body field is declared before the
 * animator field because static initializers run in textual order. The tests check the states
 * added to each layer, that Fire's hashes resolve, the crossfade strings, the replay on a cannon's
 * layer, and the cases where nothing plays.
 */
using EntityStates.Engi.EngiMissilePainter;
using RoR2;
using UnityEngine;
using Xunit;
using static HarpoonAnimFix.Example.Host;

namespace HarpoonAnimFix.Example
{
    public class Tests
    {
        private static readonly GameObject body = Start();
        private static readonly Animator animator = AnimatorOf(body);

        [Fact]
        public void RestoresTheHarpoonStates()
        {
            var layers = animator.runtimeAnimatorController.layers;
            Assert.Equal(["PrepHarpoonsRestored", "IdleHarpoonsRestored", "ExitHarpoonsRestored"], layers[0].states);
            Assert.Equal(["FireHarpoonRestored"], layers[1].states);
            Assert.Equal(["FireHarpoonRestored"], layers[2].states);
        }

        [Fact]
        public void FiringStateUsesTheRestoredStates()
        {
            Assert.True(animator.HasState(0, Fire.IdleHarpoonsStateHash));
            Assert.True(animator.HasState(1, Fire.FireHarpoonStateHash));
        }

        [Fact]
        public void CrossfadesGoToTheRestoredStates()
        {
            Assert.Equal("Gesture, Additive, PrepHarpoonsRestored", Strings("Paint.OnEnter"));
            Assert.Equal("Gesture, Additive, ExitHarpoonsRestored", Strings("Paint.OnExit"));
            Assert.Equal("Gesture, Additive, ExitHarpoonsRestored", Strings("Fire.OnExit"));
        }

        [Fact]
        public void ReplaysTheShotOnTheMuzzlesCannon()
        {
            Shoot(body, 0);
            // Muzzle 0 lands on layer 1 and muzzle 1 on layer 2.
            Assert.Equal("FireHarpoonRestored", animator.played[1]);
            Shoot(body, 1);
            Assert.Equal("FireHarpoonRestored", animator.played[2]);
        }

        [Fact]
        public void SkipsOtherEffectsOwnBodiesAndAnimatorsWithoutTheStates()
        {
            var other = EngiBody(animator.runtimeAnimatorController);
            // This runs before other gains a NetworkIdentity, so the only difference is the effect
            // index, 1 rather than the muzzle flash's 0.
            EffectManager.SpawnEffect((EffectIndex)1, new() { rootObject = other }, true);
            other.AddComponent<NetworkIdentity>().hasAuthority = true;
            Shoot(other, 0);
            var stock = EngiBody(EngiController());
            Shoot(stock, 0);
            Assert.Empty(AnimatorOf(other).played);
            Assert.Empty(AnimatorOf(stock).played);
        }
    }
}
