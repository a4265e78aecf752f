/*
 * Restores the Engineer's harpoon painting and firing animations by adding clips from a bundled
 * asset file as new states on the Engineer's animator controller. Awake loads the bundle, then
 * chains two asynchronous loads so that RestoreHarpoonStates runs only once both the controller
 * and the body prefab exist. Awake also points the painter's Fire state hashes at the new states
 * and rewrites the "PrepHarpoons" and "ExitHarpoons" crossfade names in three state methods. A
 * hook on effect spawning replays the shot animation when the harpoon muzzle flash is spawned for
 * a body this client has no authority over.
 */
using System.Collections.Generic;
using System.IO;
using BepInEx;
using EntityStates.Engi.EngiMissilePainter;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.ContentManagement;
using RoR2BepInExPack;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace HarpoonAnimFix
{
    [BepInDependency(AnimationsAPI.PluginGUID, BepInDependency.DependencyFlags.HardDependency)]
    [NetworkCompatibility(CompatibilityLevel.NoNeedForSync, VersionStrictness.DifferentModVersionsAreOk)]
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class HarpoonAnimFixPlugin : BaseUnityPlugin
    {
        public const string PluginGUID = "BriviTo.HarpoonAnimFix";
        public const string PluginAuthor = "BriviTo";
        public const string PluginName = "HarpoonAnimFix";
        public const string PluginVersion = "1.1.0";

        /// <summary>
        /// These names must match layers on the Engineer controller; a missing layer gives index -1
        /// in SpawnEffect, which then plays nothing.
        /// </summary>
        private const string GestureLayer = "Gesture, Additive";
        private const string LeftCannonLayer = "Gesture Left Cannon, Additive";
        private const string RightCannonLayer = "Gesture Right Cannon, Additive";

        private void Awake()
        {
            // The bundle file sits in the same folder as the plugin DLL.
            var clips = AssetBundle.LoadFromFile(Path.Combine(Path.GetDirectoryName(Info.Location), "harpoonanimfix"));

            // The body load starts only inside this callback, so the modification step always
            // receives both results.
            AssetAsyncReferenceManager<RuntimeAnimatorController>.LoadAsset(new AssetReferenceT<RuntimeAnimatorController>(GameAssetPathsBetter.RoR2_Base_Engi.animEngi_controller), AsyncReferenceHandleUnloadType.Preload)
            .Completed += controller =>
            {
                AssetAsyncReferenceManager<GameObject>.LoadAsset(new AssetReferenceT<GameObject>(GameAssetPathsBetter.RoR2_Base_Engi.EngiBody_prefab), AsyncReferenceHandleUnloadType.Preload)
                .Completed += body => RestoreHarpoonStates(clips, controller.Result, body.Result);
            };

            // The Fire state's static hashes are replaced, so Fire plays the restored idle and
            // shot states instead of its own.
            Fire.IdleHarpoonsStateHash = Animator.StringToHash("IdleHarpoonsRestored");
            Fire.FireHarpoonStateHash = fireHarpoon;

            IL.EntityStates.Engi.EngiMissilePainter.Paint.OnEnter += UseRestoredCrossfades;
            IL.EntityStates.Engi.EngiMissilePainter.Paint.OnExit += UseRestoredCrossfades;
            IL.EntityStates.Engi.EngiMissilePainter.Fire.OnExit += UseRestoredCrossfades;

            On.RoR2.EffectManager.SpawnEffect_EffectIndex_EffectData_bool += SpawnEffect;

            RoR2Application.onLoad += () =>
            {
                harpoonMuzzleflash = EffectCatalog.FindEffectIndexFromPrefab(Fire.muzzleflashEffectPrefab);
            };
        }

        private void RestoreHarpoonStates(AssetBundle clips, RuntimeAnimatorController controller, GameObject body)
        {
            // Blocks until the controller's resource locations are found; its first dependency's
            // internal id becomes the identifier passed to AnimationsAPI.
            var guid = Addressables.LoadResourceLocationsAsync(GameAssetPathsBetter.RoR2_Base_Engi.animEngi_controller).WaitForCompletion()[0].Dependencies[0].InternalId;

            var mod = new AnimatorModifications(Info.Metadata);
            // The exit state plays at 0.6 speed, so a 1 s clip lasts about 1.67 s.
            mod.NewStates.Add(GestureLayer, new(3)
            {
                NewState("PrepHarpoonsRestored", clips.LoadAsset<AnimationClip>("PrepHarpoons"), 1f),
                NewState("IdleHarpoonsRestored", clips.LoadAsset<AnimationClip>("IdleHarpoons"), 1f),
                NewState("ExitHarpoonsRestored", clips.LoadAsset<AnimationClip>("ExitHarpoons"), 0.6f),
            });
            // Exit time is normalized: the left shot leaves at the clip's end (1.0) with a 0.1 s
            // blend, the right one at 53.125% with a 0.25 s blend.
            mod.NewStates.Add(LeftCannonLayer, new(1) { NewShot(clips.LoadAsset<AnimationClip>("FireHarpoonLeft"), 1f, 0.1f) });
            mod.NewStates.Add(RightCannonLayer, new(1) { NewShot(clips.LoadAsset<AnimationClip>("FireHarpoonRight"), 0.53125f, 0.25f) });
            // Modifications are registered before the controller is attached to the body's
            // animator below.
            AnimationsAPI.AddModifications(guid, controller, mod);

            AnimationsAPI.AddAnimatorController(body.GetComponent<ModelLocator>().modelTransform.GetComponent<Animator>(), controller);
        }

        /// <summary>
        /// Every added state writes default values.
        /// </summary>
        private static R2API.Models.State NewState(string name, AnimationClip clip, float speed) => new()
        {
            Name = name,
            Clip = clip,
            Speed = speed,
            WriteDefaultValues = true
        };

        /// <summary>
        /// Builds an exit-only state; self transitions are allowed, so another shot can restart it
        /// while one is still playing.
        /// </summary>
        private static R2API.Models.State NewShot(AnimationClip clip, float exitTime, float exitDuration)
        {
            var exitTransition = new R2API.Models.Transition
            {
                IsExit = true,
                HasExitTime = true,
                ExitTime = exitTime,
                HasFixedDuration = true,
                TransitionDuration = exitDuration,
                OrderedInterruption = true,
                CanTransitionToSelf = true,
            };
            var state = NewState("FireHarpoonRestored", clip, 1f);
            state.Transitions.Add(exitTransition);
            return state;
        }

        /// <summary>
        /// Maps the painter's literal state names to the restored ones used by
        /// UseRestoredCrossfades.
        /// </summary>
        private static readonly Dictionary<string, string> restoredCrossfades = new()
        {
            ["PrepHarpoons"] = "PrepHarpoonsRestored",
            ["ExitHarpoons"] = "ExitHarpoonsRestored",
        };
        private static readonly int fireHarpoon = Animator.StringToHash("FireHarpoonRestored");
        /// <summary>
        /// Stays Invalid until the game finishes loading and the onLoad callback in Awake resolves
        /// the index.
        /// </summary>
        private static EffectIndex harpoonMuzzleflash = EffectIndex.Invalid;

        private static void UseRestoredCrossfades(ILContext il)
        {
            foreach (Instruction instr in il.Instrs)
            {
                // Only string loads that match a key are rewritten; all other instructions are
                // left as they were.
                if (instr.MatchLdstr(out var value) && restoredCrossfades.TryGetValue(value, out var state))
                {
                    instr.Operand = state;
                }
            }
        }

        private static void SpawnEffect(On.RoR2.EffectManager.orig_SpawnEffect_EffectIndex_EffectData_bool orig, EffectIndex effectIndex, EffectData effectData, bool transmit)
        {
            orig(effectIndex, effectData, transmit);
            // The Invalid check prevents a match while the index is still unresolved; bodies with
            // local authority are skipped, so only other clients' bodies are animated here.
            if (effectIndex == EffectIndex.Invalid || effectIndex != harpoonMuzzleflash || !effectData.rootObject || Util.HasEffectiveAuthority(effectData.rootObject))
            {
                return;
            }
            var modelLocator = effectData.rootObject.GetComponent<ModelLocator>();
            var animator = modelLocator ? modelLocator.modelAnimator : null;
            if (!animator || !modelLocator.modelChildLocator)
            {
                return;
            }
            var childName = modelLocator.modelChildLocator.FindChildName(effectData.modelChildIndex);
            // Any child name other than "MuzzleLeft", including none, selects the right cannon
            // layer.
            var layer = animator.GetLayerIndex(childName == "MuzzleLeft" ? LeftCannonLayer : RightCannonLayer);
            if (layer >= 0 && animator.HasState(layer, fireHarpoon))
            {
                // Starting at fixed time 0 restarts the shot even if it is already playing.
                animator.PlayInFixedTime(fireHarpoon, layer, 0f);
            }
        }
    }
}
