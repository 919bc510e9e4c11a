using System;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.Services
{
    /// <summary>
    /// Tells the user that the session ended; with the reconnect warning, the user may reconnect
    /// at once, which raises OnTryToConnectUser.
    /// </summary>
    public class MessageBoxService
    {
        public event EventHandler OnTryToConnectUser;

        public void DisplayWarning(bool showReconnectWarning)
        {
            if (!showReconnectWarning)
            {
                MessageBox.Show("You have been signed out of Calvarix.", "Calvarix", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var answer = MessageBox.Show("Your Calvarix session has expired. Do you want to sign in again?", "Calvarix",
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (answer == DialogResult.Yes)
            {
                OnTryToConnectUser?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
