// Stands in for R2API's animations module: new states join the controller at once.
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using R2API.Models;
using UnityEngine;

namespace R2API
{
    public class AnimatorModifications
    {
        public Dictionary<string, List<State>> NewStates = new();

        public AnimatorModifications(BepInPlugin plugin) { }
    }

    public static class AnimationsAPI
    {
        public const string PluginGUID = "R2API.Animations";

        public static void AddModifications(string bundleId, RuntimeAnimatorController controller, AnimatorModifications modifications)
        {
            foreach (var (layer, states) in modifications.NewStates)
            {
                // Only state names are added here, whereas R2API builds whole states from clips,
                // speeds and transitions. An unknown layer name yields a null list, and AddRange
                // throws.
                controller.layers.Find(l => l.name == layer).states.AddRange(states.Select(state => state.Name));
            }
        }

        public static void AddAnimatorController(Animator animator, RuntimeAnimatorController controller) => animator.runtimeAnimatorController = controller;
    }
}

namespace R2API.Models
{
    public class State { public string Name; public AnimationClip Clip; public float Speed; public bool WriteDefaultValues; public List<Transition> Transitions = new(); }

    public class Transition { public bool IsExit, HasExitTime, HasFixedDuration, OrderedInterruption, CanTransitionToSelf; public float ExitTime, TransitionDuration; }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel { NoNeedForSync }

    public enum VersionStrictness { DifferentModVersionsAreOk }

    public class NetworkCompatibility : System.Attribute { public NetworkCompatibility(CompatibilityLevel level, VersionStrictness strictness) { } }
}
