namespace Zentevik.velbeLio.Incubator.ControlPanel.Panels.HomePagePanel
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A large flat button on the home page that opens a plug-in panel; it takes the width of the
    /// panel it sits in.
    /// </summary>
    public class CommandLink : Button
    {
        /// <summary>
        /// Construct a CommandLink for the given container
        /// </summary>
        /// <param name="container">The panel the link will be added to</param>
        public CommandLink(Control container)
        {
            this.TextAlign = ContentAlignment.MiddleLeft;
            this.MinimumSize = new Size(container.ClientSize.Width - container.Padding.Horizontal, 41);
        }
    }
}
