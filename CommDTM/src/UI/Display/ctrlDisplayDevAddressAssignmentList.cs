/*
 * Shows a list of HART devices with their current address, vendor, tag and a new address the user
 * can enter, and writes an entered address back through SDK variables. OnInitialised registers
 * observers whose updates reach OnObserverUpdate, are moved to the UI thread and are handled by
 * DoOnUpdate. DoOnUpdate rebuilds the list, sets column titles and the duplicate message, tracks
 * the connection and private-dialog flags, and applies the assignment state. RefreshDeviceList
 * asks for a new scan. Finishing an edit in the new-address cell checks for duplicates and writes
 * a serialized AddressAssignment. UpdateControlLock combines the flags, Locked and the current
 * state to decide whether the list can be used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using CommDTM.Helpers;
using CommDTM.Variables;
using GenericSDK.ControlBase;
using GuiControls;
using CommDTM.UI.User;
using GuiControls.Classes;
using GuiControls.Controls;
using SDKTYPELIBLib;

namespace CommDTM.UI.Display {
    public class ctrlDisplayDevAddressAssignmentList : ctrlBaseDisplayControl {
        /// <summary>
        /// Indices into each row's SubItems, matching the order in which the four columns are added
        /// in InitializeComponent.
        /// </summary>
        private const int CCOL_OLDADDRESS = 0;
        private const int CCOL_VENDOR = 1;
        private const int CCOL_TAG = 2;
        private const int CCOL_NEWADDRESS = 3;
        /// <summary>
        /// Banner texts for the Scanning and WritingDeviceAddress states; the designer starts
        /// lblBannerMessage with the same text as SCAN_TEXT.
        /// </summary>
        private static readonly string SCAN_TEXT = "DTM is searching for HART Devices. Please wait a moment.";
        private static readonly string WRITE_TEXT = "DTM is writing new HART device address. Please wait a moment.";

        /// <summary>
        /// Row backgrounds set by UpdateItemStyle: normal, a clash with another row's address, and
        /// an address that differs from the current one.
        /// </summary>
        private readonly Color CCOLOR_NORMAL = Color.White;
        private readonly Color CCOLOR_ERROR = Color.Crimson;
        private readonly Color CCOLOR_CHANGED = Color.LimeGreen;

        private IContainer components;
        private ListViewEx lsvDevices;
        private ColumnHeader DEVICE_NEW_ADDRESS;
        private ColumnHeader DEVICE_VENDOR;
        private ColumnHeader DEVICE_CURRENT_ADDRESS;
        private ColumnHeader DEVICE_TAG;
        private TextBox txbNewPath;

        /// <summary>
        /// Has the same signature as the observer callback, so BeginInvoke can post DoOnUpdate to
        /// the UI thread.
        /// </summary>
        private delegate void DoOnUpdateDelegate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue);

        /// <summary>
        /// Set through the SDKManager property and only read by ErrorMessage.
        /// </summary>
        private ISDKManager m_SDKManager;

        /// <summary>
        /// Each observer id comes from SDKComponentObserverDesc.GetNextId in OnInitialised;
        /// DoOnUpdate compares incoming ids against these fields to find the variable.
        /// </summary>
        private int m_PrivateDialogsEnabledObserverId;
        /// <summary>
        /// Stays false until the observer reports, so the list remains disabled until then.
        /// </summary>
        private bool m_PrivateDialogsEnabled;

        private int m_VarDeviceAddressAssignmentListObserverId;

        private DeviceAddressAssignmentState m_DeviceAddressAssignmentState;
        private int m_VarDeviceAddressAssignmentStateObserverId;

        private int m_ConnectedObserverId;
        /// <summary>
        /// Only gates the start of editing in lsvDevices_SubItemClicked; UpdateControlLock does not
        /// read it.
        /// </summary>
        private bool m_Connected;

        private int m_LabelDtmVendorObserverId;
        private int m_LabelDtmTagObserverId;
        private int m_LabelOldAddressObserverId;
        private int m_LabelNewAddressObserverId;

        private int m_MsgDuplAddressObserverId;
        /// <summary>
        /// Text passed to ErrorMessage when a duplicate address is entered; it is null until its
        /// label observer reports.
        /// </summary>
        private string m_MsgDuplAddressStr;

        /// <summary>
        /// Last list value received; DoOnUpdate compares against it to skip rebuilding when the
        /// value is unchanged.
        /// </summary>
        private string m_CurrentDeviceListXml = string.Empty;

        private ObserverCallbackHelper m_ObserverCallbackHelper;

        private Panel pnlHeader;
        private BaseLabel lblTitle;
        private Panel pnlData;
        private Panel popupBanner;
        private BaseLabel lblBannerMessage;

        private bool m_Locked;

        /// <summary>
        /// Setting the property reapplies UpdateControlLock at once, so the list is enabled or
        /// disabled right away.
        /// </summary>
        public bool Locked {
            get {
                return m_Locked;
            }

            set {
                m_Locked = value;
                UpdateControlLock();
            }
        }

        public ctrlDisplayDevAddressAssignmentList()
        : base("MenuAddressAssignmentList", false) {
            InitializeComponent();

            m_ObserverCallbackHelper = new ObserverCallbackHelper(OnObserverUpdate);
            // The list view takes its row height from the small image list, so a 1x21 image gives
            // rows a height of 21 pixels without visible icons.
            var imageList = new ImageList {
                ImageSize = new Size(1, 21)
            };

            this.lsvDevices.SmallImageList = imageList;
            this.lsvDevices.SubItemClicked += new SubItemEventHandler(this.lsvDevices_SubItemClicked);
            this.lsvDevices.SubItemEndEditing += new SubItemEndEditingEventHandler(this.lsvDevices_SubItemEndEditing);

            // Binds the banner label to its SDK variable by name, so the label can be driven like
            // other labels.
            this.lblBannerMessage.VariableName = OBJID.lbllblBannerMessage.ToString();
        }

        /// <summary>
        /// The helper, components and list view are disposed only when disposing is true, while the
        /// two references are cleared on both paths.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                m_ObserverCallbackHelper?.Dispose();
                components?.Dispose();
                lsvDevices?.Dispose();
            }

            m_ObserverCallbackHelper = null;
            m_SDKManager = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a header with the title, and a data panel holding the hidden banner,
        /// the hidden text box used as the cell editor, and the list with its four columns. The
        /// "#...#" column texts are placeholders that the label observers replace.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrlDisplayDevAddressAssignmentList));
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblTitle = new GuiControls.Controls.BaseLabel();
            this.pnlData = new System.Windows.Forms.Panel();
            this.popupBanner = new System.Windows.Forms.Panel();
            this.lblBannerMessage = new GuiControls.Controls.BaseLabel();
            this.txbNewPath = new System.Windows.Forms.TextBox();
            this.lsvDevices = new ListViewEx();
            this.DEVICE_VENDOR = new System.Windows.Forms.ColumnHeader();
            this.DEVICE_TAG = new System.Windows.Forms.ColumnHeader();
            this.DEVICE_CURRENT_ADDRESS = new System.Windows.Forms.ColumnHeader();
            this.DEVICE_NEW_ADDRESS = new System.Windows.Forms.ColumnHeader();
            this.pnlHeader.SuspendLayout();
            this.pnlData.SuspendLayout();
            this.popupBanner.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pnlHeader.Controls.Add(this.lblTitle);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(1348, 72);
            this.pnlHeader.TabIndex = 12;
            // 
            // lblTitle
            // 
            this.lblTitle.AccessType = SDKTYPELIBLib.enumSDKAccessType.enumSDKAccessType_WriteOnly;
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblTitle.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(1348, 72);
            this.lblTitle.Supplement = "";
            this.lblTitle.TabIndex = 10;
            this.lblTitle.Text = "#LabelAddressListTitle#";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTitle.UseValidity = true;
            this.lblTitle.VariableName = "LabelAddressListTitle";
            this.lblTitle.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.UseContainerSetting;
            // 
            // pnlData
            // 
            this.pnlData.Controls.Add(this.popupBanner);
            this.pnlData.Controls.Add(this.txbNewPath);
            this.pnlData.Controls.Add(this.lsvDevices);
            this.pnlData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlData.Location = new System.Drawing.Point(0, 72);
            this.pnlData.Name = "pnlData";
            this.pnlData.Size = new System.Drawing.Size(1348, 686);
            this.pnlData.TabIndex = 1;
            // 
            // popupBanner
            // 
            this.popupBanner.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.popupBanner.Controls.Add(this.lblBannerMessage);
            this.popupBanner.Location = new System.Drawing.Point(342, 216);
            this.popupBanner.Name = "popupBanner";
            this.popupBanner.Size = new System.Drawing.Size(652, 101);
            this.popupBanner.TabIndex = 5;
            this.popupBanner.Visible = false;
            // 
            // lblBannerMessage
            // 
            this.lblBannerMessage.AccessType = SDKTYPELIBLib.enumSDKAccessType.enumSDKAccessType_WriteOnly;
            this.lblBannerMessage.AutoSize = true;
            this.lblBannerMessage.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblBannerMessage.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblBannerMessage.Location = new System.Drawing.Point(174, 40);
            this.lblBannerMessage.Name = "lblBannerMessage";
            this.lblBannerMessage.Size = new System.Drawing.Size(392, 79);
            this.lblBannerMessage.Supplement = "";
            this.lblBannerMessage.TabIndex = 2;
            this.lblBannerMessage.Text = "DTM is searching for HART Devices. Please wait a moment.";
            this.lblBannerMessage.UseValidity = true;
            this.lblBannerMessage.VariableName = "";
            this.lblBannerMessage.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.UseContainerSetting;
            // 
            // txbNewPath
            // 
            this.txbNewPath.Location = new System.Drawing.Point(3, 25);
            this.txbNewPath.Margin = new System.Windows.Forms.Padding(0);
            this.txbNewPath.Name = "txbNewPath";
            this.txbNewPath.Size = new System.Drawing.Size(180, 31);
            this.txbNewPath.TabIndex = 3;
            this.txbNewPath.Visible = false;
            // 
            // lsvDevices
            // 
            this.lsvDevices.AllowColumnReorder = true;
            this.lsvDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.DEVICE_CURRENT_ADDRESS,
            this.DEVICE_VENDOR,
            this.DEVICE_TAG,
            this.DEVICE_NEW_ADDRESS});
            this.lsvDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lsvDevices.DoubleClickActivation = true;
            this.lsvDevices.FullRowSelect = true;
            this.lsvDevices.GridLines = true;
            this.lsvDevices.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lsvDevices.HideSelection = false;
            this.lsvDevices.Location = new System.Drawing.Point(0, 0);
            this.lsvDevices.MultiSelect = false;
            this.lsvDevices.Name = "lsvDevices";
            this.lsvDevices.Size = new System.Drawing.Size(1348, 686);
            this.lsvDevices.TabIndex = 2;
            this.lsvDevices.UseCompatibleStateImageBehavior = false;
            this.lsvDevices.View = System.Windows.Forms.View.Details;
            // 
            // DEVICE_VENDOR
            // 
            this.DEVICE_VENDOR.DisplayIndex = 0;
            this.DEVICE_VENDOR.Text = "#Device Vendor#";
            this.DEVICE_VENDOR.Width = 208;
            // 
            // DEVICE_TAG
            // 
            this.DEVICE_TAG.Text = "#Device Tag#";
            this.DEVICE_TAG.Width = 150;
            // 
            // DEVICE_CURRENT_ADDRESS
            // 
            this.DEVICE_CURRENT_ADDRESS.Text = "#Current Address#";
            this.DEVICE_CURRENT_ADDRESS.Width = 450;
            // 
            // DEVICE_NEW_ADDRESS
            // 
            this.DEVICE_NEW_ADDRESS.Text = "#New Address#";
            this.DEVICE_NEW_ADDRESS.Width = 450;
            // 
            // ctrlDisplayDevAddressAssignmentList
            // 
            this.Controls.Add(this.pnlData);
            this.Controls.Add(this.pnlHeader);
            this.Name = "ctrlDisplayDevAddressAssignmentList";
            this.Size = new System.Drawing.Size(1348, 758);
            this.pnlHeader.ResumeLayout(false);
            this.pnlData.ResumeLayout(false);
            this.pnlData.PerformLayout();
            this.popupBanner.ResumeLayout(false);
            this.popupBanner.PerformLayout();
            this.ResumeLayout(false);
        }

        public event EventHandler CloseRequested;

        /// <summary>The container's SDK manager, whose user interaction shows the error messages.</summary>
        internal ISDKManager SDKManager { set { m_SDKManager = value; } }

        /// <summary>
        /// Raises CloseRequested for whatever container subscribed to it.
        /// </summary>
        protected void OnCloseRequested(EventArgs e) {
            this.CloseRequested?.Invoke(this, e);
        }

        /// <summary>
        /// Shows the scanning banner and locks the list before the write. A new GUID is written on
        /// each call, so the refresh variable gets a value it did not have before. On success the
        /// Scanning state stays until the state observer reports another state; on an exception the
        /// view goes back to Idle.
        /// </summary>
        public void RefreshDeviceList() {
            var refreshFailed = false;
            UpdateViewState(DeviceAddressAssignmentState.Scanning);

            try {
                var refreshStr = OBJID.MenuDeviceAddressAssignmentList.ToString();
                WriteVariable(enumSDKAccessType.enumSDKAccessType_WriteOnly, refreshStr, OBJID.VarDeviceAddressAssignmentListRefresh.ToString(), Guid.NewGuid().ToString());
            } catch (Exception e) {
                Console.WriteLine(e.ToString());
                refreshFailed = true;
            }

            if (refreshFailed) {
                UpdateViewState(DeviceAddressAssignmentState.Idle);
            }
        }

        /// <summary>
        /// Sends the message through the SDK manager when it supports ISDKUserInteraction,
        /// otherwise shows a message box owned by this control.
        /// </summary>
        private void ErrorMessage(string message) {
            if (m_SDKManager is ISDKUserInteraction isdkUserInteraction) {
                isdkUserInteraction.ErrorMessage(string.Empty, message);
            } else {
                MessageBox.Show(this, message);
            }
        }

        /// <summary>
        /// Clears and rebuilds all rows, so any new addresses typed earlier are lost. index starts
        /// at 0 and rises by one, so each Insert appends. The vendor uses the X2 format, which for
        /// an integer gives two uppercase hex digits, for example 26 becomes "&lt;1A&gt;". The
        /// new-address cell starts empty.
        /// </summary>
        private void FillDeviceList(List<AddressAssignment> deviceList) {
            var index = 0;
            this.lsvDevices.SuspendLayout();
            this.lsvDevices.Items.Clear();

            foreach (var device in deviceList) {
                var item = AddItem(index++, CCOLOR_NORMAL);
                item.Tag = device;
                item.SubItems[CCOL_OLDADDRESS].Text = $"{device.DeviceAddress}";
                item.SubItems[CCOL_VENDOR].Text = $"<{device.Vendor:X2}>";
                item.SubItems[CCOL_TAG].Text = device.DeviceTag;
            }

            // Each row scans every other row, so restyling the whole list is quadratic in the row
            // count.
            this.UpdateAllItemsStyle();
            this.lsvDevices.ResumeLayout(true);
        }

        private void UpdateAllItemsStyle() {
            foreach (ListViewItem item in this.lsvDevices.Items) {
                this.UpdateItemStyle(item);
            }
        }

        /// <summary>
        /// A row turns green when its new address is set and differs from its current one. It turns
        /// red when another tagged row's effective address equals it, that is the other row's new
        /// address if set, else its current address. The matching row is painted red as well.
        /// Example: row A has current 3 and no new address; row B has current 5 and new "3".
        /// Styling B finds A's effective 3, so both turn red.
        /// </summary>
        private void UpdateItemStyle(ListViewItem item) {
            var backColor = CCOLOR_NORMAL;
            if (item.Tag != null) {
                var enteredAddress = item.SubItems[CCOL_NEWADDRESS].Text;

                // set to green on changed address
                if (!string.IsNullOrEmpty(enteredAddress) && item.SubItems[CCOL_OLDADDRESS].Text != enteredAddress) {
                    backColor = CCOLOR_CHANGED;
                }

                // set to red on duplicated address
                foreach (ListViewItem row in this.lsvDevices.Items) {
                    if (row.Index != item.Index && row.Tag != null) {
                        var actualDeviceNewAddress = row.SubItems[CCOL_NEWADDRESS].Text;
                        var actualOldAddress = row.SubItems[CCOL_OLDADDRESS].Text;
                        if ((actualDeviceNewAddress == string.Empty && actualOldAddress == enteredAddress) ||
                            (actualDeviceNewAddress != string.Empty && actualDeviceNewAddress == enteredAddress)) {
                            backColor = this.CCOLOR_ERROR;
                            row.BackColor = backColor;
                        }
                    }
                }

                // do not highlight row
                item.Selected = false;

                // set color
                item.BackColor = backColor;
            }
        }

        /// <summary>
        /// The item's own text becomes SubItems[0], and four empty subitems follow, giving five
        /// subitems. SubItems[0] holds the index text until FillDeviceList overwrites it with the
        /// current address.
        /// </summary>
        private ListViewItem AddItem(int index, Color backcolor) {
            var item = new ListViewItem(index.ToString(CultureInfo.InvariantCulture)) {
                BackColor = backcolor
            };

            const int COLUMN_COUNT = 4;
            for (int i = 0; i < COLUMN_COUNT; i++) {
                item.SubItems.Add(string.Empty);
            }

            this.lsvDevices.Items.Insert(index, item);

            return item;
        }

        /// <summary>
        /// These four setters apply translated column titles delivered by the label observers in
        /// DoOnUpdate.
        /// </summary>
        private void SetVendorColumnTitel(string label) {
            this.DEVICE_VENDOR.Text = label;
        }

        private void SetDeviceTagColumnTitel(string label) {
            this.DEVICE_TAG.Text = label;
        }

        private void SetOldAddressColumnTitel(string label) {
            this.DEVICE_CURRENT_ADDRESS.Text = label;
        }

        private void SetNewAddressColumnTitel(string label) {
            this.DEVICE_NEW_ADDRESS.Text = label;
        }

        /// <summary>
        /// Editing starts only in the new-address column, while connected and not locked. An empty
        /// cell is first filled with the current address, so the editor opens on the existing value
        /// rather than on blank text.
        /// </summary>
        private void lsvDevices_SubItemClicked(object sender, SubItemEventArgs e) {
            if (e.SubItem == CCOL_NEWADDRESS && m_Connected && !this.Locked) {
                if (string.IsNullOrEmpty(e.Item.SubItems[CCOL_NEWADDRESS].Text)) {
                    e.Item.SubItems[CCOL_NEWADDRESS].Text = e.Item.SubItems[CCOL_OLDADDRESS].Text;
                }

                this.lsvDevices.StartEditing(this.txbNewPath, e.Item, e.SubItem);
            }
        }

        /// <summary>
        /// Returns the other rows, matched by Id, whose current address text equals newAddress;
        /// other rows' pending new addresses are not compared. It reads Id from every row's tag,
        /// which FillDeviceList sets on each row. Example: if the row with Id 1 enters "5" and the
        /// row with Id 2 has current address "5", that row is returned.
        /// </summary>
        private List<ListViewItem> IsAddressDublicated(AddressAssignment item, string newAddress) {
            var duplItems = new List<ListViewItem>();
            foreach (ListViewItem iter in lsvDevices.Items) {
                var assignment = iter.Tag as AddressAssignment;
                if ((assignment.Id != item.Id) && (iter.SubItems[CCOL_OLDADDRESS].Text == newAddress)) {
                    duplItems.Add(iter);
                }
            }
            return duplItems;
        }

        /// <summary>
        /// On a duplicate, the message is shown and nothing is written, but the entered text stays
        /// in the cell.
        /// </summary>
        private void lsvDevices_SubItemEndEditing(object sender, SubItemEventArgs e) {
            var item = e.Item.Tag as AddressAssignment;
            if (item != null) {
                if (this.IsAddressDublicated(item, e.Item.SubItems[CCOL_NEWADDRESS].Text).Count > 0) {
                    this.ErrorMessage(this.m_MsgDuplAddressStr);
                    return;
                }

                string enteredAddress = e.Item.SubItems[CCOL_NEWADDRESS].Text;
                byte newAddress;

                // A write is sent only when the entered text is a number from 0 to 255 that
                // differs from the current address.
                if (enteredAddress != e.Item.SubItems[CCOL_OLDADDRESS].Text && byte.TryParse(enteredAddress, NumberStyles.Integer, CultureInfo.InvariantCulture, out newAddress)) {
                    // Copies the row's assignment with the parsed new address, serializes it and
                    // writes it to the new-address variable. This method does not change the view
                    // state; the write banner appears only when the state observer reports
                    // WritingDeviceAddress.
                    var value = new AddressAssignment(item) {
                        DeviceNewAddress = newAddress
                    };

                    var writeValue = DtmSerialization.Serialize<AddressAssignment>(value);
                    WriteVariable(enumSDKAccessType.enumSDKAccessType_WriteOnly, OBJID.MenuDeviceAddressAssignmentList.ToString(), OBJID.VarDeviceAddressAssignmentNewAddress.ToString(), writeValue);
                }
            }
        }

        /// <summary>
        /// Gives each column a quarter of the list's client width, rounded down; for example a
        /// width of 1348 gives 337 each. Column sizing is skipped while lsvDevices is still null.
        /// </summary>
        protected override void OnResize(System.EventArgs e) {
            base.OnResize(e);

            if (this.lsvDevices != null) {
                this.DEVICE_CURRENT_ADDRESS.Width = this.lsvDevices.ClientSize.Width / 4;
                this.DEVICE_VENDOR.Width = this.lsvDevices.ClientSize.Width / 4;
                this.DEVICE_TAG.Width = this.lsvDevices.ClientSize.Width / 4;
                this.DEVICE_NEW_ADDRESS.Width = this.lsvDevices.ClientSize.Width / 4;
            }
        }

        /// <summary>
        /// Registers nine observers, each under its id as the key, and all sharing one callback
        /// helper. Four watch values: private dialogs, connection, device list and assignment
        /// state. Five watch labels: the four column titles and the duplicate-address message.
        /// </summary>
        protected override void OnInitialised() {
            base.OnInitialised();

            m_PrivateDialogsEnabledObserverId = SDKComponentObserverDesc.GetNextId();
            base.ComponentManager.AddComponent(
                string.Format($"{m_PrivateDialogsEnabledObserverId}"),
                new CWSingleObserver(enumSDKAccessType.enumSDKAccessType_WriteOnly, OBJID.VarPrivateDialogsEnabled.ToString(), m_ObserverCallbackHelper, m_PrivateDialogsEnabledObserverId, new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.enumSDKStdAttributeObserver_Value }));

            m_ConnectedObserverId = SDKComponentObserverDesc.GetNextId();
            base.ComponentManager.AddComponent(
                string.Format($"{m_ConnectedObserverId}"),
                new CWSingleObserver(enumSDKAccessType.enumSDKAccessType_WriteOnly, OBJID.VarConnected.ToString(), m_ObserverCallbackHelper, m_ConnectedObserverId, new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.enumSDKStdAttributeObserver_Value }));

            m_LabelDtmVendorObserverId = SDKComponentObserverDesc.GetNextId();
            base.ComponentManager.AddComponent(
                string.Format($"{m_LabelDtmVendorObserverId}"),
                new CWSingleObserver(enumSDKAccessType.enumSDKAccessType_WriteOnly, DianavLocID.LabelDTMVendor.ToString(), m_ObserverCallbackHelper, m_LabelDtmVendorObserverId, new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.enumSDKStdAttributeObserver_Label }));

            m_LabelDtmTagObserverId = SDKComponentObserverDesc.GetNextId();
            base.ComponentManager.AddComponent(
                string.Format($"{m_LabelDtmTagObserverId}"),
                new CWSingleObserver(enumSDKAccessType.enumSDKAccessType_WriteOnly, DianavLocID.LabelDTMTag.ToString(), m_ObserverCallbackHelper, m_LabelDtmTagObserverId, new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.enumSDKStdAttributeObserver_Label }));

            m_LabelOldAddressObserverId = SDKComponentObserverDesc.GetNextId();
            base.ComponentManager.AddComponent(
                string.Format($"{m_LabelOldAddressObserverId}"),
                new CWSingleObserver(enumSDKAccessType.enumSDKAccessType_WriteOnly, DianavLocID.LabelOldAddress.ToString(), m_ObserverCallbackHelper, m_LabelOldAddressObserverId, new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.enumSDKStdAttributeObserver_Label }));

            m_LabelNewAddressObserverId = SDKComponentObserverDesc.GetNextId();
            base.ComponentManager.AddComponent(
                string.Format($"{m_LabelNewAddressObserverId}"),
                new CWSingleObserver(enumSDKAccessType.enumSDKAccessType_WriteOnly, DianavLocID.LabelNewAddress.ToString(), m_ObserverCallbackHelper, m_LabelNewAddressObserverId, new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.enumSDKStdAttributeObserver_Label }));

            m_MsgDuplAddressObserverId = SDKComponentObserverDesc.GetNextId();
            base.ComponentManager.AddComponent(
                string.Format($"{m_MsgDuplAddressObserverId}"),
                new CWSingleObserver(enumSDKAccessType.enumSDKAccessType_WriteOnly, DianavLocID.MsgDuplicatedAddress.ToString(), m_ObserverCallbackHelper, m_MsgDuplAddressObserverId, new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.enumSDKStdAttributeObserver_Label }));

            m_VarDeviceAddressAssignmentListObserverId = SDKComponentObserverDesc.GetNextId();
            base.ComponentManager.AddComponent(
                string.Format($"{m_VarDeviceAddressAssignmentListObserverId}"),
                new CWSingleObserver(enumSDKAccessType.enumSDKAccessType_WriteOnly, OBJID.VarDeviceAddressAssignmentList.ToString(), m_ObserverCallbackHelper, m_VarDeviceAddressAssignmentListObserverId, new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.enumSDKStdAttributeObserver_Value }));

            m_VarDeviceAddressAssignmentStateObserverId = SDKComponentObserverDesc.GetNextId();
            base.ComponentManager.AddComponent(
                string.Format($"{m_VarDeviceAddressAssignmentStateObserverId}"),
                new CWSingleObserver(enumSDKAccessType.enumSDKAccessType_WriteOnly, OBJID.VarDeviceAddressAssignmentState.ToString(), m_ObserverCallbackHelper, m_VarDeviceAddressAssignmentStateObserverId, new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.enumSDKStdAttributeObserver_Value }));
        }

        /// <summary>
        /// Runs on the UI thread and dispatches by observer id. The private-dialogs value is
        /// unboxed with an (int) cast, so it must arrive as a boxed int. The connected value goes
        /// through Convert.ToInt32, which also accepts other numeric types and numeric strings.
        /// </summary>
        private void DoOnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue) {
            if (iVariable == m_PrivateDialogsEnabledObserverId) {
                m_PrivateDialogsEnabled = (int)newValue != 0;
                UpdateControlLock();
            } else if (iVariable == m_VarDeviceAddressAssignmentListObserverId) {
                // Rebuilding only when the value text changes keeps new addresses typed in the
                // list when the same list is reported again.
                if (m_CurrentDeviceListXml != newValue.ToString()) {
                    m_CurrentDeviceListXml = newValue.ToString();
                    var fdtDeviceList = VarDeviceAddressAssignmentList.ToValue(newValue);
                    FillDeviceList(fdtDeviceList);
                }
            } else if (iVariable == m_ConnectedObserverId) {
                this.m_Connected = Convert.ToInt32(newValue, CultureInfo.InvariantCulture) != 0;
                this.UpdateControlLock();
            } else if (iVariable == m_LabelDtmVendorObserverId) {
                var label = newValue.ToString();
                SetVendorColumnTitel(label);
            } else if (iVariable == m_LabelDtmTagObserverId) {
                var label = newValue.ToString();
                SetDeviceTagColumnTitel(label);
            } else if (iVariable == m_LabelOldAddressObserverId) {
                var label = newValue.ToString();
                SetOldAddressColumnTitel(label);
            } else if (iVariable == m_LabelNewAddressObserverId) {
                var label = newValue.ToString();
                SetNewAddressColumnTitel(label);
            } else if (iVariable == m_MsgDuplAddressObserverId) {
                this.m_MsgDuplAddressStr = newValue.ToString();
            } else if (iVariable == m_VarDeviceAddressAssignmentStateObserverId) {
                // UpdateViewState throws ArgumentOutOfRangeException for any state other than the
                // three it handles.
                var state = VarDeviceAddressAssignmentState.ToValue(newValue);
                UpdateViewState(state);
            }
        }

        /// <summary>
        /// Centres the banner using this control's size, places it 20 pixels above centre and
        /// clamps it at 0. Example: 1348x758 with a 652x101 banner gives left 348 and top 657/2-20
        /// = 308. These coordinates are applied inside pnlData, the banner's parent.
        /// </summary>
        private void ShowBanner(string text) {
            this.lblBannerMessage.Text = text;
            var left = (this.Width - this.popupBanner.Width) / 2;
            var top = (this.Height - this.popupBanner.Height) / 2 - 20;
            this.popupBanner.Left = left < 0 ? 0 : left;
            this.popupBanner.Top = top < 0 ? 0 : top;
            this.popupBanner.Visible = true;
        }

        private void HideBanner() {
            this.popupBanner.Visible = false;
        }

        private void UpdateControlLock() {
            // The list and editor are usable only when private dialogs are enabled, the control is
            // not locked and no scan or write is running.
            var access = m_PrivateDialogsEnabled && !m_Locked && m_DeviceAddressAssignmentState == DeviceAddressAssignmentState.Idle;

            this.lsvDevices.Enabled = access;
            this.txbNewPath.Enabled = access;
        }

        private void UpdateViewState(DeviceAddressAssignmentState state) {
            this.m_DeviceAddressAssignmentState = state;
            // Each case reapplies the lock because the state is part of the access rule, and then
            // shows or hides the banner.
            switch (this.m_DeviceAddressAssignmentState) {
                case DeviceAddressAssignmentState.Idle:
                    this.UpdateControlLock();
                    this.HideBanner();
                    break;
                case DeviceAddressAssignmentState.Scanning:
                    this.UpdateControlLock();
                    this.ShowBanner(SCAN_TEXT);
                    break;
                case DeviceAddressAssignmentState.WritingDeviceAddress:
                    this.UpdateControlLock();
                    this.ShowBanner(WRITE_TEXT);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state));
            }
        }

        /// <summary>
        /// Observer callbacks may arrive off the UI thread; BeginInvoke queues them so they run in
        /// the order posted. Updates that arrive after disposal are dropped.
        /// </summary>
        private void OnObserverUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue) {
            if (!this.IsDisposed) {
                if (this.InvokeRequired) {
                    this.BeginInvoke(new DoOnUpdateDelegate(DoOnUpdate), new object[] { iVariable, enObserver, newValue });
                } else {
                    DoOnUpdate(iVariable, enObserver, newValue);
                }
            }
        }
    }
}
