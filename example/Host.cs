/*
 * Builds a minimal Engi body and animator controller, stores them in Addressables.Catalog under
 * the game's Engi asset paths, and enters Fire.muzzleflashEffectPrefab in EffectCatalog, all
 * before adding HarpoonAnimFixPlugin and invoking RoR2Application.onLoad. Shoot relies on Start
 * having registered that prefab. Main fires once from each muzzle, then prints each layer's
 * recorded state and each patched method's string operands.
 */
using System;
using System.Linq;
using EntityStates.Engi.EngiMissilePainter;
using MonoMod.Cil;
using RoR2;
using static RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Engi;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace HarpoonAnimFix.Example
{
    public static class Host
    {
        /// <summary>
        /// Layers get indices 0, 1 and 2 in this order, each with no states, and each call builds a
        /// new controller.
        /// </summary>
        public static RuntimeAnimatorController EngiController() =>
            new() { layers = { ("Gesture, Additive", new()), ("Gesture Left Cannon, Additive", new()), ("Gesture Right Cannon, Additive", new()) } };

        public static GameObject EngiBody(RuntimeAnimatorController controller = null)
        {
            var body = new GameObject();
            var model = body.AddComponent<ModelLocator>().modelTransform = new();
            model.AddComponent<Animator>().runtimeAnimatorController = controller;
            model.AddComponent<ChildLocator>().childNames = ["MuzzleLeft", "MuzzleRight"];
            return body;
        }

        public static Animator AnimatorOf(GameObject body) => body.GetComponent<ModelLocator>().modelAnimator;

        public static GameObject Start()
        {
            var body = EngiBody();
            Addressables.Catalog[animEngi_controller] = EngiController();
            Addressables.Catalog[EngiBody_prefab] = body;
            // In a fresh process the prefab is the first entry, so its effect index is 0.
            EffectCatalog.prefabs.Add(Fire.muzzleflashEffectPrefab = new());
            new GameObject().AddComponent<HarpoonAnimFixPlugin>();
            RoR2Application.onLoad();
            return body;
        }

        public static void Shoot(GameObject body, short muzzle) =>
            EffectManager.SpawnEffect(EffectCatalog.FindEffectIndexFromPrefab(Fire.muzzleflashEffectPrefab), new() { rootObject = body, modelChildIndex = muzzle }, true);

        /// <summary>
        /// A layer name that holds a comma, such as "Gesture, Additive", shows up as two parts of
        /// the joined list.
        /// </summary>
        public static string Strings(string method) => string.Join(", ", ILContext.Patched[method].Instrs.Select(instr => instr.Operand).OfType<string>());

        public static void Main()
        {
            var body = Start();
            Shoot(body, 0);
            Shoot(body, 1);
            foreach (var (layer, state) in AnimatorOf(body).played)
            {
                Console.WriteLine($"{EngiController().layers[layer].name} played {state}");
            }
            foreach (var method in ILContext.Patched.Keys)
            {
                Console.WriteLine($"{method}: {Strings(method)}");
            }
        }
    }
}
