using System;
using System.Reflection;
using System.Windows.Forms;

namespace Zentevik.velbeLio.Incubator.ControlPanel.Interfaces
{
	public class PanelInterface : InterfaceBase
	{
		private PropertyInfo visible;
		private PropertyInfo panelID;
		private PropertyInfo panelButtonText;
		private PropertyInfo panelDescription;
		private PropertyInfo panelLevel;
		private PropertyInfo panelControl;
		private PropertyInfo copyrightText;

		public PanelInterface(object target) : base(target)
		{
			visible				= FindProperty("Visible",typeof(bool));
			panelID				= FindProperty("PanelID",typeof(String));
			panelButtonText		= FindProperty("PanelButtonText",typeof(String));
			panelDescription	= FindProperty("PanelDescription",typeof(String));
			panelLevel			= FindProperty("PanelLevel",typeof(int));
			copyrightText		= FindPropertyIfExists("CopyrightText",typeof(String));

			try
			{
				panelControl = FindProperty("PanelControl",typeof(Control));
			}
			catch(NotImplementedException)
			{
				if(target is Control)
				{
					// It's a control itself, not an plugin with a control property
					panelControl = null;
				}
				else
				{
					// Rethrows the original exception for a non-Control target, so construction
					// fails.
					throw;
				}
			}
		}

		public bool Visible
		{
			get
			{
				return (bool)visible.GetValue(target,null);
			}
			set
			{
				// FindProperty only checked readability, so this SetValue throws if the target's
				// Visible has no setter.
				visible.SetValue(target,value,null);
			}
		}
		public String PanelID
		{
			get
			{
				return (String)panelID.GetValue(target,null);
			}
		}
		public String PanelButtonText
		{
			get
			{
				return (String)panelButtonText.GetValue(target,null);
			}
		}
		public String PanelDescription
		{
			get
			{
				return (String)panelDescription.GetValue(target,null);
			}
		}
		public String CopyrightText
		{
			get
			{
				if(copyrightText == null)
				{
					return "";
				}
				else
				{
					return (String)copyrightText.GetValue(target,null);
				}
			}
		}

		public int PanelLevel
		{
			get
			{
				return (int)panelLevel.GetValue(target,null);
			}
		}

		public Control PanelControl
		{
			get
			{
				// Falls back to the wrapped object when no PanelControl property was found.
				if(panelControl == null)
				{
					return (Control)target;
				}
				else
				{
					return (Control)panelControl.GetValue(target,null);
				}
			}
		}
	}
}
