/*
 * Exposes this assembly's panels; each read of Panels builds one new SoftwareConfigurationPanel.
 */
namespace SoftwareConfigurationPanel
{
    public class AssemblyInterface
    {
        public AssemblyInterface()
        {
        }

       public object[] Panels
        {
            get
            { 
                return new object[] { new SoftwareConfigurationPanel() };
            }
        }
    }
}
