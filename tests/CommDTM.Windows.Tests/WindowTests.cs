using System;
using System.Windows.Forms;
using GuiControls.Controls;
using CommDTM.Extensions;
using Jigfdt.Fdt100;
using Xunit;

namespace CommDTM.Windows.Tests
{
    /// <summary>The DTM's own windows (configuration, About, communication log) opened from the frame stand-in.</summary>
    public class WindowTests
    {
        /// <summary>
        /// Configuration (100): the combos show the business object's values and the language file's labels; choosing
        /// the multiplexer modem fills its defaults, which reach the business object and the next connect's port
        /// settings, and locks all serial settings but baud rate and RTS; Close closes the window through the frame.
        /// </summary>
        [Fact]
        public void ConfigurationShowsTheBusinessObjectsValuesAndWritesAnEditedOneBack()
        {
            using (var session = new WindowSession())
            {
                var window = session.Open("100");
                var preamble = WindowSession.Find<ComboBox>(window, "cmbPreamble");
                var modem = WindowSession.Find<ComboBox>(window, "cmbCommunucationInterface");
                // the values from the business object, the labels from the language file
                Assert.True(session.Until(() => preamble.Text == "5" && modem.Text == "HART Modem"
                    && WindowSession.Find<Label>(window, "lblPreamble").Text == "Preambles" && WindowSession.Find<Button>(window, "btApply").Text == "Apply"));

                session.Frame.Ui(() => modem.SelectedIndex = 1);

                Assert.Equal(1, session.Value(OBJID.VarCommunicationInterface));
                Assert.Equal(5, session.Value(OBJID.VarBaudRate));
                Assert.Equal(57600u, session.Bo.ToHartPortSettings().BaudRate);
                Assert.Contains("fdt:name=\"Baud Rate\"  fdt:display=\"57600\"", session.Frame.Ui(() => ((IDtmDocumentation)session.Frame.Dtm).GetDocumentation(FdtFrame.Frame.FunctionCall("100"))));
                Assert.False(session.Frame.Ui(() => WindowSession.Find<ComboBox>(window, "cmbParity").Enabled));
                Assert.True(session.Frame.Ui(() => WindowSession.Find<ComboBox>(window, "cmbBaudrate").Enabled));

                // The serial interface keeps the name of its port whichever modem is chosen.
                session.Frame.Ui(() => modem.SelectedIndex = 0);
                Assert.Equal("COM" + session.Value(OBJID.VarSerialInterface), session.Value(OBJID.VarSerialInterfaceDes));

                var close = WindowSession.Find<Button>(window, "btClose");
                Assert.True(session.Until(() => close.Enabled));
                var mark = session.Frame.Mark();
                session.Frame.Ui(() => { close.PerformClick(); return true; });
                Assert.True(session.Frame.WaitFor(mark, "OnApplicationClosed(window-100", 10000));
            }
        }

        /// <summary>About (300) shows the values the business object holds, under the language file's labels.</summary>
        [Fact]
        public void AboutShowsTheBusinessObjectsValues()
        {
            using (var session = new WindowSession())
            {
                var window = session.Open("300");
                Func<string, OBJID, bool> shows = (label, id) => WindowSession.Find<Label>(window, label).Text == (string)session.Value(id);
                Assert.True(session.Until(() => shows("lblInstallPath", OBJID.VarDtmInstallPath) && shows("lblDtmVersion", OBJID.VarDtmVersion)
                    && shows("lblManufacturer", OBJID.VarDtmManufacturer) && shows("lblDevice", OBJID.VarDtmName)));
                Assert.Equal("Install Path", session.Frame.Ui(() => WindowSession.Find<Label>(window, "lblCInstallPath").Text));
            }
        }

        /// <summary>Communication log (400): a transaction made while it is open appears as its record's text; Clean empties it.</summary>
        [Fact]
        public void CommunicationLogAppendsEachTransactionAndCleanEmptiesIt()
        {
            using (var session = new WindowSession())
            {
                var window = session.Open("400");
                var log = WindowSession.Find<RichTextBox>(window, "logBox");
                session.Run("connect 0");
                session.Run("transaction 13");
                Assert.True(session.Until(() => log.Text.Contains("command 13")));
                Assert.Contains("Result:         Success", session.Frame.Ui(() => log.Text));

                var clean = WindowSession.Find<Button>(window, "btDefault");
                Assert.True(session.Until(() => clean.Enabled));
                session.Frame.Ui(() => { clean.PerformClick(); return true; });
                Assert.Equal("", session.Frame.Ui(() => log.Text));
            }
        }
    }
}
