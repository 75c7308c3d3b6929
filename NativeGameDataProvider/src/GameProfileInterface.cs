/*
 * Wraps a profile object of any type and reads its Name and calls SupportsEffect through
 * reflection, looked up once in the constructor.
 */
using System;
using System.Reflection;

namespace NativeGameDataProvider
{
	public class GameProfileInterface : InterfaceBase
	{
		PropertyInfo	name;
		MethodInfo		supportsEffect;

		public GameProfileInterface(Object target) : base(target)
        {
            this.name = FindProperty("Name", typeof(string));
            this.supportsEffect = FindMethod("SupportsEffect", new Type[] { typeof(string) });
		}

		public string Name
		{
			get {return (string)name.GetValue(target, null);}
		}

		/// <summary>
		/// The target's return value is unboxed to bool.
		/// </summary>
		public bool SupportsEffect(string effectName)
		{
			return (bool)supportsEffect.Invoke(target, new object[] {effectName});
		}
	}
}
