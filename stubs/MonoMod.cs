// Stands in for MonoMod's hooks and the game's hook events; patched IL is kept, not swapped in at run time.
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using RoR2;

namespace MonoMod.Cil
{
    public class ILContext
    {
        public delegate void Manipulator(ILContext il);

        public static Dictionary<string, ILContext> Patched = new();
        public IList<Instruction> Instrs;

        internal static void Hook(Type hooks, string method, Manipulator manipulator)
        {
            var type = ModuleDefinition.ReadModule(hooks.Assembly.Location).GetType(hooks.FullName.Substring("IL.".Length));
            manipulator(Patched[$"{type.Name}.{method}"] = new() { Instrs = type.Methods.First(m => m.Name == method).Body.Instructions });
        }
    }

    public static class ILPatternMatchingExt
    {
        public static bool MatchLdstr(this Instruction instr, out string value) => (value = instr.Operand as string) != null && instr.OpCode == OpCodes.Ldstr;
    }
}

namespace IL.EntityStates.Engi.EngiMissilePainter
{
    public static class Paint
    {
        /// <summary>
        /// Removing any of these hooks does nothing here, unlike MonoMod's events, where removal
        /// takes the hook back off.
        /// </summary>
        public static event ILContext.Manipulator OnEnter { add => ILContext.Hook(typeof(Paint), nameof(OnEnter), value); remove { } }
        public static event ILContext.Manipulator OnExit { add => ILContext.Hook(typeof(Paint), nameof(OnExit), value); remove { } }
    }

    public static class Fire
    {
        public static event ILContext.Manipulator OnExit { add => ILContext.Hook(typeof(Fire), nameof(OnExit), value); remove { } }
    }
}

namespace On.RoR2
{
    public static class EffectManager
    {
        public delegate void orig_SpawnEffect_EffectIndex_EffectData_bool(EffectIndex effectIndex, EffectData effectData, bool transmit);

        // The original spawn (nothing here) inside each hook added.
        internal static orig_SpawnEffect_EffectIndex_EffectData_bool chain = (_, _, _) => { };

        public static event Action<orig_SpawnEffect_EffectIndex_EffectData_bool, EffectIndex, EffectData, bool> SpawnEffect_EffectIndex_EffectData_bool
        {
            add { var inner = chain; chain = (index, data, transmit) => value(inner, index, data, transmit); }
            remove { }
        }
    }
}
