/*
 * Tests the translation between the program's MFF-2 request and reply lines and the older MFF-1
 * dialect, both directly on cMffOne and in full sessions. The sessions use a unit that speaks that
 * dialect and a unit that reports a module. MffTwoToMffOne turns a request into the unit's command
 * line, and MffReply turns the unit's answer back into a message. cMffOne keeps state between
 * calls, so the order of calls in each test matters: description lines are counted from GId, and
 * the next monitor answer ends a transfer.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FenriFen.Tests
{
    /// <summary>Units that speak the older MFF-1 dialect, and units that report modules.</summary>
    public class Mff1Tests
    {
        /// <summary>
        /// Unit file served by the UnitLink, which is started with UNIT_MFF1=1 in the session test.
        /// </summary>
        static readonly string Mff1 = Path.Combine(UnitLink.Root, "stubs/unit/unit1.mff");

        [Fact]
        public void Mff1UnitConnectsShowsItsScreensAndMonitorsAndTakesASetting()
        {
            using (var unit = new UnitLink(Mff1, "UNIT_MFF1=1"))
            {
                Ui.Run(() =>
                {
                    Form1 form = ConnectTests.StartConnected(unit.Port);
                    try
                    {
                        // MffOneActive shows that the program switched to the older dialect for
                        // this unit.
                        Assert.True(Form1.MffOneActive);
                        Assert.Contains("Connected 2351 Fuel Booster Sn517", ConnectTests.Status(form));
                        var tabs = Mff3Tests.All(form).OfType<TabPage>().Select(p => p.Text).ToList();
                        Assert.Contains("SETTINGS", tabs);
                        Assert.Contains("FUEL BOOST", tabs);
                        string first = Form1.GetMonTextValue(1);
                        // Monitor 1 must change from its first value, proving that monitor polling
                        // runs over the dialect.
                        Assert.True(Ui.WaitFor(() => Form1.GetMonTextValue(1) != first), "monitor values do not change");

                        // Pressing row 0 of the reset setting marks it edited, so Send To
                        // transfers it as the l000001 command.
                        TransferTests.Press(Mff3Tests.Settings(form, "Press to Reset MAX TEMP"), 0);
                        Mff3Tests.Click(form, "SendToMenuItem");
                        Assert.True(Ui.WaitFor(() => TransferTests.Received(unit).Contains("l000001")), "the setting did not reach the unit");
                        // The plot trace the unit sent at connect goes back with it.
                        Assert.Contains("p000000040A9614A01EAA28B4", TransferTests.Received(unit));
                    }
                    finally
                    {
                        // Cleared even when an assertion fails, so closing never prompts to save.
                        Form1.EditDirty = false;
                        form.Close();
                    }
                });
            }
        }

        [Fact]
        public void UnitWithAModuleListsBothAndEachConnects()
        {
            // The module was the unit last used, so the dialog waits for a choice.
            Mff3Tests.LastUnit("5520", "456");
            using (var unit = new UnitLink(null, "UNIT_MODULES=" + Mff3Tests.Mff3))
            {
                Ui.Run(() =>
                {
                    // Starts connected, choosing the Pump Controller entry of the listed units.
                    Form1 form = ConnectTests.StartConnected(unit.Port, "Pump Controller");
                    try
                    {
                        // The unit and its module are both offered, in this order.
                        Assert.Equal(new[] { "Engine Monitor", "Pump Controller" }, ConnectTests.Listed);
                        Assert.Contains("Connected 5520 Pump Controller", ConnectTests.Status(form));
                        // The module answers in version 3; after reconnecting, the main unit
                        // answers in version 2.
                        Assert.Equal(3, Form1.MffVersion);

                        ConnectTests.Menu(form, "DisconnectMenuItem").PerformClick();
                        ConnectTests.ChooseUnit(unit.Port, "Engine Monitor");
                        Mff3Tests.Click(form, "ConnectMenuItem");
                        // Reconnecting may be slow, hence the 60 s limit; on timeout the status
                        // text is reported.
                        Assert.True(Ui.WaitFor(() => Form1.LiveConnectState == Form1.ConnectState.Ready, 60000), ConnectTests.Status(form));
                        Assert.Contains("Connected 4471 Engine Monitor", ConnectTests.Status(form));
                        Assert.Equal(2, Form1.MffVersion);
                    }
                    finally
                    {
                        form.Close();
                    }
                });
            }
        }

        [Fact]
        public void MffReplyTurnsTheUnitsAnswersIntoMessages()
        {
            var one = new cMffOne();
            // Id and GId answers both give what ReadMffOne(0) holds, and the first description
            // line after GId matches ReadMffOne(1).
            Assert.Equal(one.ReadMffOne(0), one.MffReply("Id=2351,0.1"));
            Assert.Equal("HF92B0202;0;2351, ,000517,,,;00\n", one.MffReply("Sn=000517,1.0"));
            // The description is counted line by line from "GId".
            Assert.Equal(one.ReadMffOne(0), one.MffReply("GId=2351,Fuel Booster"));
            Assert.Equal(one.ReadMffOne(1), one.MffReply("G0103;M1;BATTERY,U1"));
            Assert.Equal("HF92B0205;01;0041001D;00", one.MffReply("M000041001D"));
            // A settings or plot line ends the transfer at the next monitor answer.
            Assert.Equal("HF92B0203;1;S,1,1;01;00", one.MffReply("L000001"));
            Assert.Equal("HF92B0203;2;P,1,1;128C24B4;00", one.MffReply("P00000002128C24B4"));
            // The same M line that gave a monitor message above now gives the transfer end,
            // because the two transfer lines came before it.
            Assert.Equal("HF92B0204;00", one.MffReply("M000041001D"));
            Assert.Equal("HF92B0204;0;", one.MffReply("DataEnd"));
            Assert.Equal("HF92B0109;1,12 Low fuel;00", one.MffReply("YFault 12 Low fuel"));
            // Lines with nothing to report, including an empty one, yield an empty string.
            Assert.Equal("", one.MffReply("T#"));
            Assert.Equal("", one.MffReply(""));
            // After the bootloader's identity request: 8 part number bytes, then 8 serial number bytes.
            Assert.Equal("T#" + new string('0', 50) + "\n", one.MffTwoToMffOne("HF92B0301;0;03;00"));
            Assert.Equal("HF92B0303;0;SN51,,2351,,", one.MffReply("3030303032333531534E353120202020"));
        }

        [Fact]
        public void MffTwoToMffOneTurnsRequestsIntoTheUnitsDialect()
        {
            var one = new cMffOne();
            // Each request maps to a short command with any argument, ended by a newline; a
            // trailing carriage return is dropped.
            Assert.Equal("I\n", one.MffTwoToMffOne("HF92B0101;0;01;"));
            Assert.Equal("G00\n", one.MffTwoToMffOne("HF92B0101;0;02;"));
            Assert.Equal("X00\n", one.MffTwoToMffOne("HF92B0201;0;03;00"));
            Assert.Equal("M00\n", one.MffTwoToMffOne("HF92B0201;0;01;"));
            Assert.Equal("T$\n", one.MffTwoToMffOne("HF92B0301;0;01;"));
            Assert.Equal("l000001\n", one.MffTwoToMffOne("HF92B0203;1;S,1,1;01;00\r"));
            Assert.Equal("p000000020A9614A0\n", one.MffTwoToMffOne("HF92B0203;2;P,1,1;0A9614A0;00\r"));
            // The dialect has no module list, no hardware id and only the first plot line.
            Assert.Equal("", one.MffTwoToMffOne("HF92B0101;0;04;"));
            Assert.Equal("", one.MffTwoToMffOne("HF92B0201;0;02;00"));
            Assert.Equal("", one.MffTwoToMffOne("HF92B0203;2;P,5,1;32BE;00\r"));
            // Factory defaults: a fixed plot, which the PC then loads back.
            Assert.Equal("p00000002128C24B4\n", one.MffTwoToMffOne("HF92B0201;0;04;"));
            // The defaults request also sets the static XferToPc flag, so the test clears it for
            // the tests that follow.
            Assert.True(Form1.XferToPc);
            Form1.XferToPc = false;
        }
    }
}
