using System.Windows.Forms;
using GuiControls.Controls;
using CommDTM.Extensions;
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
                Assert.True(session.Until(() => preamble.Text == "5" && modem.Text == "HART Modem"));
                Assert.Equal("Preambles", session.Frame.Ui(() => WindowSession.Find<Label>(window, "lblPreamble").Text));
                Assert.Equal("Apply", session.Frame.Ui(() => WindowSession.Find<Button>(window, "btApply").Text));

                session.Frame.Ui(() => modem.SelectedIndex = 1);

                Assert.Equal(1, session.Value(OBJID.VarCommunicationInterface));
                Assert.Equal(5, session.Value(OBJID.VarBaudRate));
                Assert.Equal(57600u, session.Bo.ToHartPortSettings().BaudRate);
                Assert.False(session.Frame.Ui(() => WindowSession.Find<ComboBox>(window, "cmbParity").Enabled));
                Assert.True(session.Frame.Ui(() => WindowSession.Find<ComboBox>(window, "cmbBaudrate").Enabled));

                var mark = session.Frame.Mark();
                session.Frame.Ui(() => { WindowSession.Find<Button>(window, "btClose").PerformClick(); return true; });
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
                var path = WindowSession.Find<Label>(window, "lblInstallPath");
                Assert.True(session.Until(() => path.Text == (string)session.Value(OBJID.VarDtmInstallPath)));
                Assert.Equal(session.Value(OBJID.VarDtmVersion), session.Frame.Ui(() => WindowSession.Find<Label>(window, "lblDtmVersion").Text));
                Assert.Equal(session.Value(OBJID.VarDtmManufacturer), session.Frame.Ui(() => WindowSession.Find<Label>(window, "lblManufacturer").Text));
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

                session.Frame.Ui(() => { WindowSession.Find<Button>(window, "btDefault").PerformClick(); return true; });
                Assert.Equal("", session.Frame.Ui(() => log.Text));
            }
        }
    }
}
