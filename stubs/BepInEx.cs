// Stands in for the BepInEx loader.
using System;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    /// <summary>
    /// Arguments are dropped here, whereas BepInEx's attribute keeps them.
    /// </summary>
    public class BepInPlugin : Attribute { public BepInPlugin(string GUID, string Name, string Version) { } }

    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags) { }
    }

    public class BaseUnityPlugin : Component
    {
        public (BepInPlugin Metadata, string Location) Info => (GetType().GetCustomAttribute<BepInPlugin>(), GetType().Assembly.Location);
    }
}
