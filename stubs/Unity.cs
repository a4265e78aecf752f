// Stands in for the Unity engine and its Addressables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Only null reads as false here, whereas Unity also treats destroyed objects as false.
    /// </summary>
    public class Object { public static implicit operator bool(Object obj) => obj != null; }

    public class Component : Object { }

    public class AnimationClip : Object { }

    public class GameObject : Object
    {
        private List<Component> components = new();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            components.Add(component);
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class RuntimeAnimatorController : Object { public List<(string name, List<string> states)> layers = new(); }

    public class Animator : Component
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public Dictionary<int, string> played = new();

        /// <summary>
        /// This hash is not Unity's own, so its values differ from the game's.
        /// </summary>
        public static int StringToHash(string name) => name.Aggregate(17, (hash, c) => hash * 31 + c);

        public int GetLayerIndex(string layerName) => runtimeAnimatorController.layers.FindIndex(layer => layer.name == layerName);

        public bool HasState(int layerIndex, int stateID) => State(layerIndex, stateID) != null;

        /// <summary>
        /// Records the state's name for each layer instead of playing it, and records null for an
        /// unknown hash.
        /// </summary>
        public void PlayInFixedTime(int stateNameHash, int layer, float fixedTime) => played[layer] = State(layer, stateNameHash);

        private string State(int layer, int hash) => runtimeAnimatorController.layers[layer].states.Find(state => StringToHash(state) == hash);
    }

    public class AssetBundle : Object
    {
        private string[] clips;

        public static AssetBundle LoadFromFile(string path) => new() { clips = File.ReadAllLines(path) };

        public T LoadAsset<T>(string name) where T : Object, new() => clips.Contains(name) ? new T() : null;
    }
}

namespace UnityEngine.AddressableAssets
{
    public class AssetReferenceT<T>(string key) { public string RuntimeKey = key; }

    public class ResourceLocation(string id, params ResourceLocation[] dependencies) { public string InternalId = id; public ResourceLocation[] Dependencies = dependencies; }

    public static class Addressables
    {
        public static Dictionary<string, object> Catalog = new();

        public static ResourceManagement.AsyncOperations.AsyncOperationHandle<ResourceLocation[]> LoadResourceLocationsAsync(string key) =>
            new([new ResourceLocation(key, new ResourceLocation(Path.GetDirectoryName(key)))]);
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    // Loads finish at once.
    public class AsyncOperationHandle<T>(T result)
    {
        public T Result = result;

        public T WaitForCompletion() => Result;

        public event Action<AsyncOperationHandle<T>> Completed { add => value(this); remove { } }
    }
}
