/*
 * Runs the Python upgrade service on a free loopback port, serving the files in stubs/unit, and
 * points the application's upgrade URL setting at it. The first test installs an upgrade from the
 * menu and checks that a second check finds nothing newer. The second checks the messages
 * WebUpgrade.UpgradeProduct shows, first for a part the server has no upgrade for and then after
 * the server has been stopped.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using FenriFen.webupgrade.quatetor.com;
using Xunit;

namespace FenriFen.Tests
{
    /// <summary>The upgrade server stand-in (stubs/upgrade) on a free port, holding stubs/unit's .ehe files; the client's URL setting points at it.</summary>
    sealed class UpgradeServer : IDisposable
    {
        public const string Setting = "FenriFen_webupgrade_quatetor_com_upgrade_ws";
        /// <summary>
        /// Reached by reflection on the Settings class's Default instance; writing Setting changes
        /// the URL the client uses.
        /// </summary>
        public static readonly ApplicationSettingsBase Settings =
            (ApplicationSettingsBase)typeof(Form1).Assembly.GetType("FenriFen.Properties.Settings").GetProperty("Default").GetValue(null);
        public readonly string Url;
        readonly Process server;

        public UpgradeServer()
        {
            // Binding to port 0 lets the system choose a free port; the listener is stopped so the
            // server can bind it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Url = "http://127.0.0.1:" + port + "/upgrade_ws.asmx";
            var psi = new ProcessStartInfo("python3", Path.Combine(UnitLink.Root, "stubs/upgrade/upgrade_ws.py") + " " + port + " " + Path.Combine(UnitLink.Root, "stubs/unit"))
            { UseShellExecute = false, RedirectStandardOutput = true };
            server = Process.Start(psi);
            server.StandardOutput.ReadLine(); // it is listening once it says where
            // Set only after the server has reported where it listens.
            Settings[Setting] = Url;
        }

        public void Dispose()
        {
            // The server is stopped and waited for before its handle is released.
            server.Kill();
            server.WaitForExit();
            server.Dispose();
        }
    }

    public class WebUpgradeTests
    {
        [Fact]
        public void CheckForUpgradeInstallsTheNewerAppThenFindsNothingNewer()
        {
            using (new UnitLink())
            using (new UpgradeServer())
            {
                Ui.Run(() =>
                {
                    Form1 form = ConnectTests.StartConnected();
                    string offer = null, done = null, second = null;
                    // The upgrade offer is accepted and its text kept.
                    Ui.WhenOpen<Dialog2Button>(d => { offer = d.label1.Text; d.button1.PerformClick(); });
                    UpgradeTests.WhenMessage(t => done = t);
                    ConnectTests.Menu(form, "WebUpgradeProductMenuItem").PerformClick();
                    Assert.Contains("Installed version: 1.20\nAvailable version: 1.30", offer);
                    Assert.StartsWith("Upgrade Complete, Checksum=", done);
                    // After installing, the unit must reconnect and report application version
                    // 1.30 within 30 s.
                    Assert.True(Ui.WaitFor(() => Form1.LiveConnectState == Form1.ConnectState.Ready && UpgradeTests.AppVersion(form) == "1.30", 30000), ConnectTests.Status(form));

                    UpgradeTests.WhenMessage(t => second = t);
                    ConnectTests.Menu(form, "WebUpgradeProductMenuItem").PerformClick();
                    // The second check finds that 1.30 is already the newest.
                    Assert.Equal("Application 1.30 is the newest for part number 4471.", second);
                    UpgradeTests.DisconnectAndClose(form);
                });
            }
        }

        [Fact]
        public void ServerAnswersAreShown()
        {
            using (var server = new UpgradeServer())
            {
                Ui.Run(() =>
                {
                    string reason = null;
                    UpgradeTests.WhenMessage(t => reason = t);
                    // A part the server has no upgrade for gives null and a message saying so.
                    Assert.Null(WebUpgrade.UpgradeProduct("9999", 1, "", "", "1.0", null));
                    Assert.Equal("No upgrade is published for part number 9999.", reason);
                });
            }
            // With the server stopped, the check tells why it failed and gives nothing to install.
            Ui.Run(() =>
            {
                string message = null;
                UpgradeTests.WhenMessage(t => message = t);
                // The URL still points at the stopped server, so the check fails, returns null and
                // explains why.
                Assert.Null(WebUpgrade.UpgradeProduct("4471", 123, "", "", "1.20", null));
                Assert.StartsWith("The check for an upgrade failed.", message);
            });
        }
    }
}
