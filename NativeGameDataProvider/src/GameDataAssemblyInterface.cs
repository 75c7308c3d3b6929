/*
 * Wraps a provider object found in a loaded assembly and calls it only through reflection. Create
 * scans the assembly's exported types for one named "GameDataProvider" and instantiates it, and
 * the constructor looks up five methods by name and parameter types through FindMethod, caching
 * each MethodInfo. Each public method then invokes its cached MethodInfo on target. Object results
 * are wrapped in GameDataInterface, and null results are either skipped or passed back as null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NativeGameDataProvider
{
    public class GameDataAssemblyInterface : InterfaceBase
    {
        /// <summary>
        /// The first exported type with that exact name wins, and Activator.CreateInstance needs a
        /// public parameterless constructor. Returns null when no type matches.
        /// </summary>
        public static GameDataAssemblyInterface Create(Assembly candidate)
        {
            foreach (Type t in candidate.GetExportedTypes())
            {
                if (t.Name == "GameDataProvider")
                    return new GameDataAssemblyInterface(Activator.CreateInstance(t));
            }
            return null;
        }

        MethodInfo enumerate;
        MethodInfo startMonitoring;
        MethodInfo stopMonitoring;
        MethodInfo getGameById;
        MethodInfo isAvailable;

        public GameDataAssemblyInterface(object target)
            : base(target)
        {
            enumerate = FindMethod("Enumerate", Type.EmptyTypes);
            startMonitoring = FindMethod("StartMonitoring", new Type[] { typeof(EventHandler) });
            stopMonitoring = FindMethod("StopMonitoring", Type.EmptyTypes);
            getGameById = FindMethod("GetGameById", new Type[] { typeof(string) });
            isAvailable = FindMethod("IsAvailable", new Type[] { typeof(string) });
        }

        public bool IsAvailable(string key)
        {
            // The unboxing cast throws InvalidCastException if the target method returns anything
            // other than a bool.
            return (bool)isAvailable.Invoke(target, new object[] { key });
        }

        public IEnumerable<GameDataInterface> Enumerate()
        {
            // The target's Enumerate must return something castable to IEnumerable<object>; its
            // null items (a game not installed or already patched) are left out.
            foreach (object dat in (IEnumerable<object>)enumerate.Invoke(target, null))
            {
                if (dat != null)
                    yield return new GameDataInterface(dat);
            }
        }

        public void StartMonitoring(EventHandler gameDataChangedHandler)
        {
            startMonitoring.Invoke(target, new object[] { gameDataChangedHandler });
        }
        public void StopMonitoring()
        {
            stopMonitoring.Invoke(target, null);
        }

        /// <summary>
        /// A null from the target is passed back as null rather than being wrapped.
        /// </summary>
        public GameDataInterface GetGameById(string id)
        {
            object result = getGameById.Invoke(target, new object[] { id });
            if (result != null)
                return new GameDataInterface(result);
            return null;
        }
    }
}
