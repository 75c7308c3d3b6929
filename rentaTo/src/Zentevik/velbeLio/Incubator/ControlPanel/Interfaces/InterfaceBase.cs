/*
 * Holds any object and finds its readable properties by reflection, by name and return type, for
 * subclasses that read members of types known only at run time.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Zentevik.velbeLio.Incubator.ControlPanel.Interfaces
{
	public class InterfaceBase
	{
		protected object target;

		protected InterfaceBase(object target)
		{
			this.target = target;
		}

		protected PropertyInfo FindProperty(String name, Type returnType)
		{
			PropertyInfo pi = target.GetType().GetProperty(name, returnType);

			if(pi == null)
			{
				throw new NotImplementedException(name);
			}
			else if(!pi.CanRead)
			{
				throw new NotImplementedException(name);
			}
			else
			{
				return pi;
			}
		}

		/// <summary>
		/// Catches any exception, so an absent optional property gives null instead of failing.
		/// </summary>
		protected PropertyInfo FindPropertyIfExists(String name, Type returnType)
		{
			try
			{
				return FindProperty(name, returnType);
			}
			catch
			{
				return null;
			}
		}
	}
}
