/*
 * Gives the control panel three panels, B and A at level 1 and Z at level 0, in that order.
 * PanelID prefixes the assembly name, so built as SignedTestPanel, panel A is SignedTestPanel.A.
 */
using System.Windows.Forms;

namespace ExamplePanel
{
    /// <summary>A plug-in for the control panel tests: three panels named after the assembly.</summary>
    public class AssemblyInterface
    {
        public object[] Panels
        {
            get { return new object[] { new ExamplePanel("B", 1), new ExamplePanel("A", 1), new ExamplePanel("Z", 0) }; }
        }
    }

    public class ExamplePanel : UserControl
    {
        /// <summary>
        /// Static, so one reflection write in the tests sets CanClose for all three panels; each
        /// Panels call also builds fresh panels.
        /// </summary>
        public static bool AllowClose = true;
        private readonly string name;
        private readonly int level;

        public ExamplePanel(string name, int level)
        {
            this.name = name;
            this.level = level;
        }

        public string PanelID { get { return GetType().Assembly.GetName().Name + "." + name; } }
        public string PanelButtonText { get { return name; } }
        public string PanelDescription { get { return "Example panel " + name; } }
        public int PanelLevel { get { return level; } }
        public string CopyrightText { get { return "Copyright " + PanelID; } }
        public bool CanClose() { return AllowClose; }
    }
}
