using System.Windows.Forms;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    /// <summary>
    /// Base of the bus specific NMT state diagrams (NmtControlEPL, NmtControlEtherCAT) that the
    /// NMT subtool places on its form.
    /// </summary>
    public class NmtControl : UserControl
    {
        /// <summary>
        /// Returns every state button to its neutral look before the current state is marked.
        /// </summary>
        public virtual void ResetButtons()
        {
        }
    }
}
