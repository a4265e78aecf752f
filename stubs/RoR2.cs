// Stands in for the game and its asset paths.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace RoR2
{
    public enum EffectIndex { Invalid = -1 }

    public class EffectData { public GameObject rootObject; public short modelChildIndex; }

    public static class EffectCatalog
    {
        public static List<GameObject> prefabs = new();

        public static EffectIndex FindEffectIndexFromPrefab(GameObject prefab) => (EffectIndex)prefabs.IndexOf(prefab);
    }

    public static class EffectManager
    {
        public static void SpawnEffect(EffectIndex effectIndex, EffectData effectData, bool transmit) => On.RoR2.EffectManager.chain(effectIndex, effectData, transmit);
    }

    public static class RoR2Application { public static Action onLoad; }

    public class NetworkIdentity : Component { public bool hasAuthority; }

    public static class Util
    {
        /// <summary>
        /// Only the identity's hasAuthority counts here, whereas RoR2 also counts a server-owned
        /// object while the server is active.
        /// </summary>
        public static bool HasEffectiveAuthority(GameObject gameObject) => gameObject.GetComponent<NetworkIdentity>() is { hasAuthority: true };
    }

    public class ModelLocator : Component
    {
        public GameObject modelTransform;

        public Animator modelAnimator => modelTransform.GetComponent<Animator>();
        public ChildLocator modelChildLocator => modelTransform.GetComponent<ChildLocator>();
    }

    public class ChildLocator : Component
    {
        public string[] childNames;

        public string FindChildName(int childIndex) => childNames.ElementAtOrDefault(childIndex);
    }
}

namespace RoR2.ContentManagement
{
    public enum AsyncReferenceHandleUnloadType { Preload }

    public static class AssetAsyncReferenceManager<T>
    {
        public static AsyncOperationHandle<T> LoadAsset(AssetReferenceT<T> reference, AsyncReferenceHandleUnloadType unloadType) => new((T)Addressables.Catalog[reference.RuntimeKey]);
    }
}

namespace RoR2BepInExPack
{
    public static class GameAssetPathsBetter
    {
        public static class RoR2_Base_Engi
        {
            public const string animEngi_controller = "RoR2/Base/Engi/animEngi.controller", EngiBody_prefab = "RoR2/Base/Engi/EngiBody.prefab";
        }
    }
}

namespace EntityStates
{
    /// <summary>
    /// PlayCrossfade does nothing here, unlike the game's version, which crossfades the model
    /// animator.
    /// </summary>
    public class EntityState { protected void PlayCrossfade(string layerName, string animationStateName) { } }
}

namespace EntityStates.Engi.EngiMissilePainter
{
    public class Paint : EntityState
    {
        public void OnEnter() => PlayCrossfade("Gesture, Additive", "PrepHarpoons");

        public void OnExit() => PlayCrossfade("Gesture, Additive", "ExitHarpoons");
    }

    public class Fire : EntityState
    {
        public static int IdleHarpoonsStateHash = Animator.StringToHash("IdleHarpoons"), FireHarpoonStateHash = Animator.StringToHash("FireHarpoon");
        public static GameObject muzzleflashEffectPrefab;

        public void OnExit() => PlayCrossfade("Gesture, Additive", "ExitHarpoons");
    }
}
