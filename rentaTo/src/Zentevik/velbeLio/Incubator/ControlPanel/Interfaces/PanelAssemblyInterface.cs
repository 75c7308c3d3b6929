/*
 * Loads panels from an assembly by finding its first exported type named AssemblyInterface,
 * creating it with a parameterless constructor, reading its object-array Panels property and
 * wrapping each element in a PanelInterface.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Zentevik.velbeLio.Incubator.ControlPanel.Interfaces
{
	public class PanelAssemblyInterface : InterfaceBase
	{
		private PanelInterface[] panels;

		public static PanelAssemblyInterface Create(Assembly candidate)
		{
			foreach(Type t in candidate.GetExportedTypes())
			{
				if(t.Name == "AssemblyInterface")
				{
					return new PanelAssemblyInterface(Activator.CreateInstance(t));
				}
			}
			// With no such type, the assembly is not treated as a panel source.
			return null;
		}

		public PanelAssemblyInterface(object target) : base(target)
		{
			PropertyInfo pi = this.FindProperty("Panels", typeof(object[]));
			
			object[] targets = (object[])pi.GetValue(target,null);
		
			panels = new PanelInterface[targets.Length];

			for(int i=0; i<targets.Length; ++i)
			{
				panels[i] = new PanelInterface(targets[i]);
			}
		}

		public PanelInterface[] Panels
		{
			get
			{
				return panels;
			}
		}
	}
}
