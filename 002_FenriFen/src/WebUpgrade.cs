using System;
using System.Drawing;
using System.Windows.Forms;
using FenriFen.webupgrade.quatetor.com;

namespace FenriFen
{
    /// <summary>
    /// Checks the upgrade web service for a newer application for the connected unit and, when
    /// the user agrees, downloads it.
    /// </summary>
    public static class WebUpgrade
    {
        /// <summary>
        /// Returns the upgrade data to write to the unit, or null when there is no upgrade, the
        /// user declines it or the web service fails; the user is told which. The caller shows
        /// nothing for a null result.
        /// </summary>
        public static byte[] UpgradeProduct(string hwdPartNumber, int serialNumber, string hwdVersion, string bootloaderVersion, string appVersion, Form1 owner)
        {
            byte[] data = null;

            try
            {
                data = Check(hwdPartNumber, serialNumber, hwdVersion, bootloaderVersion, appVersion, owner);
            }
            catch (Exception exc)
            {
                MessageBox.Show(owner, "The check for an upgrade failed.\n\n" + exc.Message, "Check For Upgrade");
            }

            return data;
        }

        private static byte[] Check(string hwdPartNumber, int serialNumber, string hwdVersion, string bootloaderVersion, string appVersion, Form1 owner)
        {
            byte[] data = null;

            using (upgrade_ws ws = new upgrade_ws())
            {
                UpgradableResult check = ws.is_upgradeable(hwdPartNumber, serialNumber, hwdVersion, bootloaderVersion, appVersion);

                if (!check.upgradeable)
                {
                    MessageBox.Show(owner, check.reason, "No Upgrade Available");
                    return null;
                }

                Dialog2Button ButtDlg = new Dialog2Button();
                ButtDlg.pictureBox1.Image = SystemIcons.Question.ToBitmap();
                ButtDlg.Text = "Upgrade Available";
                ButtDlg.label1.Text = "Installed version: " + appVersion + "\n" +
                                      "Available version: " + check.available_app_version + "\n\n" +
                                      "Do you want to install the upgrade?";
                ButtDlg.button1.Text = "&INSTALL";
                ButtDlg.Button1Key = 'I';
                ButtDlg.button2.Text = "&CANCEL";
                ButtDlg.Button2Key = 'C';
                if (ButtDlg.ShowDialog(owner) == DialogResult.OK && ButtDlg.ButtonPushed == 1)
                {
                    data = ws.fetch_upgrade(hwdPartNumber, serialNumber, hwdVersion, bootloaderVersion, appVersion).data;
                }
                ButtDlg.Dispose();
            }

            return data;
        }
    }
}
