/*
 * Tests the SDK-bound Windows Forms controls by placing them in an FDTGuiControlContainer on a
 * Form and initializing the container through ISDKModule with a FakeSdk. From the fake, tests push
 * observer values and label-module texts and check what the controls show. They also trigger user
 * actions and check the writes and menu calls the fake records. Every test calls Open before
 * pushing anything. Protected event methods such as OnLeave and OnKeyPress are invoked by
 * reflection to stand for user input. xUnit creates a new instance for each test, so each test
 * gets a new fake and form, and the form is disposed afterwards.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GenericSDK.ControlBase;
using GuiControls.Containers;
using GuiControls.Controls;
using GuiControls.Interfaces;
using SDKTYPELIBLib;
using Xunit;

namespace GuiControls.Tests
{
    /// <summary>
    /// The controls of part 003 inside an FDTGuiControlContainer, joined as the program joins them:
    /// ISDKModule.Initialize, CWComponentManager, the observers of part 008 and the SDK manager's
    /// observers (a test double), with the window shown under Xvfb.
    /// </summary>
    public class ControlTests : IDisposable
    {
        /// <summary>
        /// Records writes as "Variable=value" strings and menu calls in Calls, keeps a list of
        /// unresolvable menus in Unknown, and counts live observations.
        /// </summary>
        private readonly FakeSdk m_Sdk = new FakeSdk();
        private readonly Form m_Form = new Form();
        /// <summary>
        /// A test sets this to false before Open to keep the form hidden.
        /// </summary>
        private bool m_Show = true;

        public void Dispose() => m_Form.Dispose();

        /// <summary>
        /// useLabelModule becomes the container's second constructor argument; only the tests that
        /// need captions or enum lists pass true.
        /// </summary>
        private FDTGuiControlContainer Open(bool useLabelModule, params Control[] children)
        {
            var container = new FDTGuiControlContainer(true, useLabelModule) { Dock = DockStyle.Fill };
            container.Controls.AddRange(children);
            m_Form.Controls.Add(container);
            if (m_Show)
                m_Form.Show();
            ((ISDKModule)container).Initialize("Test", 1, "", m_Sdk);
            Application.DoEvents();  // the label module's answer is posted to the window's thread
            return container;
        }

        // user actions reach the controls through their protected event methods
        private static void Raise(Control control, string method, EventArgs e) =>
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
                .Invoke(control, new object[] { e });

        /// <summary>
        /// Both go through Raise, which looks up the non-public instance method whose single
        /// parameter has the exact runtime type of e; a KeyPressEventArgs finds
        /// OnKeyPress(KeyPressEventArgs). If nothing matches, GetMethod returns null and Invoke
        /// throws NullReferenceException.
        /// </summary>
        private static void Leave(Control c) => Raise(c, "OnLeave", EventArgs.Empty);
        private static void Key(Control c, char key) => Raise(c, "OnKeyPress", new KeyPressEventArgs(key));

        [Fact]
        public void LabelShowsTheObservedValueAndHidesWhenInvalid()
        {
            // A Value label shows the observed value followed by Supplement, so 21 becomes "21
            // bar".
            var label = new BaseLabel { LabelType = EnumBaseLabelType.Value, VariableName = "Temp", Supplement = " bar" };
            // The label sits inside a nested panel, so the container has to reach controls below
            // its direct children.
            Open(false, new Panel { Controls = { label } });

            m_Sdk.Push("Temp", enumSDKStdAttributeObserver.Value, 21);
            Assert.Equal("21 bar", label.Text);

            // Validity false hides the label, and true shows it again.
            m_Sdk.Push("Temp", enumSDKStdAttributeObserver.Validity, false);
            Assert.False(label.Visible);
            m_Sdk.Push("Temp", enumSDKStdAttributeObserver.Validity, true);
            Assert.True(label.Visible);
        }

        [Fact]
        public void CaptionsItemListsAndEnumTextsComeFromTheLabelModule()
        {
            var caption = new BaseLabel { LabelType = EnumBaseLabelType.Label, VariableName = "Baud" };
            var enumText = new BaseLabel { LabelType = EnumBaseLabelType.ValueEnum, VariableName = "Parity" };
            var combo = new BaseComboBox { VariableName = "Parity", ShowEnumItems = enumSDKShowEnumItems.AllItems };
            var check = new BaseCheckBox { VariableName = "Burst" };
            var group = new BaseGroupBox { LabelType = EnumBaseLabelType.ValueEnum, VariableName = "Parity", OnlyLabelObserver = true };
            // Opened with the label module, which supplies the captions of the label, check box
            // and group box and the enum item lists.
            Open(true, caption, enumText, combo, check, group);

            m_Sdk.PushLabel("Baud", enumLabelModuleObserverType.Label, "Baud rate");
            m_Sdk.PushLabel("Burst", enumLabelModuleObserverType.Label, "Burst mode");
            m_Sdk.PushLabel("Parity", enumLabelModuleObserverType.Label, "Parity");
            Assert.Equal("Baud rate", caption.Text);
            Assert.Equal("Burst mode", check.Text);
            Assert.Equal("Parity", group.Text);

            // a value that arrives before its list is shown raw, then as the list's text
            m_Sdk.Push("Parity", enumSDKStdAttributeObserver.Value, 1L);
            Assert.Equal("1", enumText.Text);
            // The list holds pipe-separated value=text pairs. Because 1 already arrived, the label
            // turns from "1" to "Odd", and the combo box gets all three texts and selects Odd.
            m_Sdk.PushLabel("Parity", enumLabelModuleObserverType.EnumItemList, "0=None|1=Odd|2=Even");
            Assert.Equal("Odd", enumText.Text);
            Assert.Equal(new[] { "None", "Odd", "Even" }, combo.Items.Cast<string>());
            Assert.Equal("Odd", combo.Text);
        }

        [Fact]
        public void ComboBoxMapsItemDataAndWritesTheUsersChoiceThroughTheContainerMenu()
        {
            // UseItemVariable takes the items from ModeItems, whose pairs map 10 to Low and 20 to
            // High.
            var combo = new BaseComboBox { VariableName = "Mode", ItemVariable = "ModeItems", ShowEnumItems = enumSDKShowEnumItems.UseItemVariable };
            var container = Open(false, combo);
            container.SetWriteMenu("Menu");

            m_Sdk.Push("ModeItems", enumSDKStdAttributeObserver.Value, "10=Low|20=High");
            m_Sdk.Push("Mode", enumSDKStdAttributeObserver.Value, 20L);
            Assert.Equal("High", combo.Text);
            // Showing a pushed value calls nothing on the SDK.
            Assert.Empty(m_Sdk.Calls);

            // Choosing index 0 writes its item data 10, not the index, wrapped in the write menu
            // as StartMenu, Enter, Execute, Exit and ExitMenu.
            combo.SelectedIndex = 0;
            Assert.Equal(new[] { "StartMenu Menu", "Enter Menu/Mode", "Execute Menu/Mode=10", "Exit Menu/Mode", "ExitMenu Menu" }, m_Sdk.Calls);

            // read-only handling undoes a choice; a pending write shows in blue
            m_Sdk.Push("Mode", enumSDKStdAttributeObserver.EditHandling, 1);
            // Only the earlier write remains, so the undone choice sent nothing.
            combo.SelectedIndex = 1;
            Assert.Equal(0, combo.SelectedIndex);
            Assert.Single(m_Sdk.Writes);
            m_Sdk.Push("Mode", enumSDKStdAttributeObserver.ObserverStatus, enumSDKObserverStatusType.ToBeWritten);
            Assert.Equal(Color.Blue, combo.ForeColor);
        }

        [Fact]
        public void TextBoxWritesAnEditWhenLeftButNotAValueItWasSent()
        {
            var text = new BaseTextBox { VariableName = "Tag" };
            Open(false, text);

            m_Sdk.Push("Tag", enumSDKStdAttributeObserver.Value, "PT-100");
            Assert.Equal("PT-100", text.Text);
            // Leaving with the text still equal to the last pushed value writes nothing.
            Leave(text);
            Assert.Empty(m_Sdk.Writes);

            text.Text = "PT-200";
            Leave(text);
            Assert.Equal(new[] { "Tag=PT-200" }, m_Sdk.Writes);
            // without a write menu the value is executed outside any menu
            Assert.Equal(new[] { "Execute null/Tag=PT-200" }, m_Sdk.Calls);
        }

        [Fact]
        public void EnterKeyModeWritesOnEnterAndDiscardsOnLeaveOrEscape()
        {
            var text = new BaseTextBox { VariableName = "Tag" };
            var container = Open(false, text);
            // With EnterKeyTrigger, leaving or Escape (27) restores the last pushed "A", and only
            // Enter (13) writes.
            container.DefaultWriteValueMode = enumWriteValueMode.EnterKeyTrigger;
            m_Sdk.Push("Tag", enumSDKStdAttributeObserver.Value, "A");

            text.Text = "B";
            Leave(text);
            Assert.Equal("A", text.Text);
            text.Text = "C";
            Key(text, (char)27);
            Assert.Equal("A", text.Text);
            Assert.Empty(m_Sdk.Writes);

            text.Text = "D";
            Key(text, (char)13);
            Assert.Equal(new[] { "Tag=D" }, m_Sdk.Writes);
        }

        [Fact]
        public void TextBoxAsksTheValidationVariableAndTakesItsCorrectedValue()
        {
            var text = new BaseTextBox { VariableName = "Span", ValidationVariableName = "Check" };
            Open(false, text);

            text.Text = "150";
            Leave(text);
            // Leaving with "150" first writes the validation request into Check, then writes the
            // value itself.
            Assert.Equal(new[] { "Check=VALIDATE:Span=150", "Span=150" }, m_Sdk.Writes);

            // An UPDATE reply that names this control's variable replaces the text with the
            // corrected value and writes it again.
            m_Sdk.Push("Check", enumSDKStdAttributeObserver.Value, "UPDATE:Span=100");
            Assert.Equal("100", text.Text);
            Assert.Equal("Span=100", m_Sdk.Writes.Last());
            // a reply for another variable is ignored
            m_Sdk.Push("Check", enumSDKStdAttributeObserver.Value, "UPDATE:Zero=0");
            Assert.Equal("100", text.Text);
        }

        [Fact]
        public void CheckBoxRadioButtonAndButtonShowTheValueAndWriteTheUsersAction()
        {
            var check = new BaseCheckBox { VariableName = "Damping" };
            var radio1 = new BaseRadioButton { VariableName = "Unit", CheckValue = 1 };
            var radio2 = new BaseRadioButton { VariableName = "Unit", CheckValue = 2 };
            var button = new BaseButton { VariableName = "Reset" };
            // The radio buttons share one variable in their own panel; each is checked when the
            // value equals its CheckValue.
            Open(false, check, new Panel { Controls = { radio1, radio2 } }, button);

            m_Sdk.Push("Damping", enumSDKStdAttributeObserver.Value, 1);
            m_Sdk.Push("Unit", enumSDKStdAttributeObserver.Value, 1);
            Assert.True(check.Checked);
            Assert.True(radio1.Checked);
            Assert.False(radio2.Checked);
            Assert.Empty(m_Sdk.Writes);

            // Setting Checked in code counts as a user action: unchecking writes 0, checking
            // radio2 writes its CheckValue 2, and a button click writes 1.
            check.Checked = false;
            radio2.Checked = true;
            Raise(button, "OnClick", EventArgs.Empty);
            Assert.Equal(new[] { "Damping=0", "Unit=2", "Reset=1" }, m_Sdk.Writes);

            // Read-only handling disables the button.
            m_Sdk.Push("Reset", enumSDKStdAttributeObserver.EditHandling, (int)enumSDKHandlingType.SDK_HANDLING_READONLY);
            Assert.False(button.Enabled);
        }

        [Fact]
        public void UserLevelAndDataSetLockLockAndUnlockTheControls()
        {
            var text = new BaseTextBox { VariableName = "Tag" };
            var button = new BaseButton { VariableName = "Reset" };
            Open(false, new Panel { Controls = { text, button } });
            // Two reserved variable names the controls observe for the user level and the data set
            // lock.
            const string level = "__DDC__FDTUserLevel", dataSet = "__DDC__DATASETLOCKSTATE";

            // At the minimum level text boxes become read-only and buttons are disabled; level 2
            // unlocks both.
            m_Sdk.Push(level, enumSDKStdAttributeObserver.enumSTDATTR_LONGCURR, (int)CWBaseSDKControl.enUserLevel.LEVELMIN);
            Assert.True(text.ReadOnly);
            Assert.False(button.Enabled);

            m_Sdk.Push(level, enumSDKStdAttributeObserver.enumSTDATTR_LONGCURR, 2);
            Assert.False(text.ReadOnly);
            Assert.True(button.Enabled);

            // while a data set loads, a new user level does not unlock
            m_Sdk.Push(dataSet, enumSDKStdAttributeObserver.enumSTDATTR_LONGCURR, 1);
            m_Sdk.Push(level, enumSDKStdAttributeObserver.enumSTDATTR_LONGCURR, 3);
            Assert.True(text.ReadOnly);
            // Clearing the lock makes the text box editable again under the current level.
            m_Sdk.Push(dataSet, enumSDKStdAttributeObserver.enumSTDATTR_LONGCURR, 0);
            Assert.False(text.ReadOnly);
        }

        [Fact]
        public void ContainerWriteFailsOnAMenuThatDoesNotResolve()
        {
            var container = Open(false);
            // NoMenu is marked unresolvable in the fake, so its write fails without any menu call,
            // while Menu resolves and the value is written once.
            m_Sdk.Unknown.Add("NoMenu");

            Assert.False(container.WriteVariable(enumSDKAccessType.enumACCESS_ONLINE, "NoMenu", "Var", 5));
            Assert.Empty(m_Sdk.Calls);
            Assert.True(container.WriteVariable(enumSDKAccessType.enumACCESS_ONLINE, "Menu", "Var", 5));
            Assert.Equal("Var=5", m_Sdk.Writes.Single());
        }

        [Fact]
        public void StateInfoShowsThePendingIconOfItsImageListWhileAValueWaitsToBeWritten()
        {
            var state = new BaseStateInfo { VariableName = "Tag" };
            var text = new BaseTextBox { VariableName = "Tag" };
            m_Show = false;  // shown, BaseControl paints its border with user32's GetWindowDC, which mono lacks
            Open(false, state, text);
            // BaseStateInfo must hold exactly one PictureBox; Single throws on none or several.
            var picture = state.Controls.OfType<PictureBox>().Single();

            // TOBEWRITTEN sets an image, and UNKNOWN clears it.
            m_Sdk.Push("Tag", enumSDKStdAttributeObserver.ObserverStatus, enumSDKObserverStatusType.enObserverStatus_TOBEWRITTEN);
            Assert.NotNull(picture.Image);
            m_Sdk.Push("Tag", enumSDKStdAttributeObserver.ObserverStatus, enumSDKObserverStatusType.enObserverStatus_UNKNOWN);
            Assert.Null(picture.Image);

            // a partner's pending edit shows the icon until it is written
            state.AddChangeBaseObject(text);
            // Changing the partner's text, without leaving it, is enough to show the icon.
            text.Text = "new";
            Assert.NotNull(picture.Image);
        }

        [Fact]
        public void LogListAppendsAMessageEachTimeItsMarkerToggles()
        {
            var log = new BaseLogListBox { VariableName = "Log" };
            Open(false, log);

            // The first character is a marker and the rest is the message. The first value only
            // sets the marker, a changed marker appends its message, and a repeated marker adds
            // nothing. A carriage return is shown as <CR>.
            foreach (var value in new[] { "Aconnected", "Bstart", "Bstart", "Aline1\r" })
                m_Sdk.Push("Log", enumSDKStdAttributeObserver.Value, value);
            Assert.Equal(new[] { "start", "line1<CR>" }, log.Items.Cast<string>());
        }

        [Fact]
        public void ADisposedControlAndAReleasedContainerLeaveNoObservation()
        {
            var label = new BaseLabel { LabelType = EnumBaseLabelType.Value, VariableName = "Temp" };
            var text = new BaseTextBox { VariableName = "Tag" };
            var container = Open(true, label, text);
            // Counted with both controls observing; disposing the label removes exactly two
            // observations.
            int withControls = m_Sdk.ObservationCount;

            label.Dispose();
            Assert.Equal(withControls - 2, m_Sdk.ObservationCount);   // its value and validity

            // QueryDisconnect answers SDK_QUERY_OK and leaves no observation at all.
            Assert.Equal(enumSDKQueryDisconnectResult.SDK_QUERY_OK, ((ISDKModule)container).QueryDisconnect());
            Assert.Equal(0, m_Sdk.ObservationCount);
        }

        [Fact]
        public void ObserverIdsLeaveZeroFreeAsTheNoObserverValue()
        {
            // a fresh domain starts the id counter anew
            var domain = AppDomain.CreateDomain("ids", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var probe = (IdProbe)domain.CreateInstanceAndUnwrap(typeof(IdProbe).Assembly.FullName, typeof(IdProbe).FullName);
                Assert.NotEqual(0, probe.FirstId());
            }
            finally
            {
                // Unloading drops the domain together with its static state.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Public and derived from MarshalByRefObject, so CreateInstanceAndUnwrap can create it in
        /// the other domain and hand back a proxy whose calls run there.
        /// </summary>
        public class IdProbe : MarshalByRefObject
        {
            public int FirstId() => SDKComponentObserverDesc.GetNextId();
        }
    }
}
