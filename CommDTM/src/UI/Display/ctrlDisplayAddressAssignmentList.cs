/*
 * Shows the DTM's child devices in a four-column list (name, tag, current address, new address)
 * and writes the user's changed addresses back as one XML variable. Observers registered in
 * OnInitialised feed OnObserverUpdate, which moves each notification to the UI thread. DoOnUpdate
 * then rebuilds the rows, records the connection state, or sets column titles and the duplicate
 * message. Ending a cell edit runs UpdateAllItemsStyle, which colors rows and calls SaveData when
 * any row changed. SaveData writes the changes and raises CloseRequested on success.
 */
using GenericSDK.ControlBase;
using GuiControls.Classes;
using GuiControls.Controls;
using SDKTYPELIBLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using CommDTM.UI.User;
using CommDTM.Helpers;
using System.Globalization;

namespace CommDTM.UI.Display
{
	/// <summary>
	/// Each row carries its ChildDeviceInfo in Tag; only rows with a Tag take part in coloring,
	/// duplicate checks and saving.
	/// </summary>
	public class ctrlDisplayAddressAssignmentList : ctrlBaseDisplayControl
	{
        private Panel pnlHeader;
        private BaseLabel lblTitle;
        private Panel pnlData;
        private TextBox txbNewPath;
        private IContainer components;
        private ListViewEx lsvDevices;
        private ColumnHeader DEVICE_NEW_ADDRESS;
        private ColumnHeader DEVICE_NAME;
        private ColumnHeader DEVICE_CURRENT_ADDRESS;
        private ColumnHeader DEVICE_TAG;
        /// <summary>
        /// When true, clicking a new-address cell does not open the editor.
        /// </summary>
        public bool Locked { get; set; }
        private readonly Color CCOLOR_NORMAL = Color.White;
        private readonly Color CCOLOR_ERROR = Color.Crimson;
        private readonly Color CCOLOR_CHANGED = Color.LimeGreen;
        /// <summary>
        /// Subitem indexes of the columns, in the order the designer adds them; subitem 0 is the
        /// row's own text, so writing the name replaces the index text set in AddItem.
        /// </summary>
        private const int CCOL_NAME = 0;
        private const int CCOL_TAG = 1;
        private const int CCOL_OLDPATH = 2;
        private const int CCOL_NEWPATH = 3;
        private ISDKManager m_SDKManager = null;
        private int m_ChildDeviceListObserverId;
        private int m_ConnectedObserverId;
        private bool m_Connected;
        private int m_LabelDtmNameObserverId;
        private int m_LabelDtmTagObserverId;
        private int m_LabelOldAddressObserverId;
        private int m_LabelNewAddressObserverId;
        private int m_MsgDuplAddressObserverId;
        private string m_MsgDuplAddressStr;
        private ObserverCallbackHelper m_ObserverCallbackHelper;
        /// <summary>
        /// XML of the last child list applied; DoOnUpdate compares against it so the same list sent
        /// again does not rebuild the rows and drop new addresses typed so far.
        /// </summary>
        private string m_CurrentDeviceListXml = "";
        public ctrlDisplayAddressAssignmentList() : base(string.Empty, false)
        {
            InitializeComponent();

            // The helper must exist before OnInitialised, which hands it to every observer it
            // registers.
            m_ObserverCallbackHelper = new ObserverCallbackHelper(new OnObserverUpdateDelegate(OnObserverUpdate));

            // A details view takes its row height from the small image list's image height, so
            // this 1-pixel-wide list makes every row 21 pixels tall.
            var imageList = new ImageList() { ImageSize = new Size(1, 21) };
            lsvDevices.SmallImageList = imageList;

            // Cell clicks start editing, and the end of an edit triggers restyling and possibly
            // saving.
            lsvDevices.SubItemClicked += lsvDevices_SubItemClicked;
            lsvDevices.SubItemEndEditing += lsvDevices_SubItemEndEditing;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_ObserverCallbackHelper != null)
                {
                    m_ObserverCallbackHelper.Dispose();
                }
                components?.Dispose();

                lsvDevices?.Dispose();
            }

            m_ObserverCallbackHelper = null;
            m_SDKManager = null;


            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblTitle = new GuiControls.Controls.BaseLabel();
            this.pnlData = new System.Windows.Forms.Panel();
            this.txbNewPath = new System.Windows.Forms.TextBox();
            this.lsvDevices = new CommDTM.UI.User.ListViewEx();
            this.DEVICE_NAME = new System.Windows.Forms.ColumnHeader();
            this.DEVICE_TAG = new System.Windows.Forms.ColumnHeader();
            this.DEVICE_CURRENT_ADDRESS = new System.Windows.Forms.ColumnHeader();
            this.DEVICE_NEW_ADDRESS = new System.Windows.Forms.ColumnHeader();
            this.pnlHeader.SuspendLayout();
            this.pnlData.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pnlHeader.Controls.Add(this.lblTitle);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(1325, 72);
            this.pnlHeader.TabIndex = 12;
            // 
            // lblTitle
            // 
            this.lblTitle.AccessType = SDKTYPELIBLib.enumSDKAccessType.sdk;
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.LabelType = GuiControls.Controls.EnumBaseLabelType.Label;
            this.lblTitle.LabelUsage = GuiControls.Interfaces.enumSDKLabelUsage.Text;
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(1325, 72);
            this.lblTitle.Supplement = "";
            this.lblTitle.TabIndex = 10;
            this.lblTitle.Text = "#LabelAddressListTitle#";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTitle.UseValidity = true;
            this.lblTitle.VariableName = "LabelAddressListTitle";
            this.lblTitle.WriteValueMode = GuiControls.Interfaces.enumWriteValueMode.AutoWrite;
            // 
            // pnlData
            // 
            this.pnlData.Controls.Add(this.txbNewPath);
            this.pnlData.Controls.Add(this.lsvDevices);
            this.pnlData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlData.Location = new System.Drawing.Point(0, 72);
            this.pnlData.Name = "pnlData";
            this.pnlData.Size = new System.Drawing.Size(1325, 665);
            this.pnlData.TabIndex = 1;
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
            this.DEVICE_NAME,
            this.DEVICE_TAG,
            this.DEVICE_CURRENT_ADDRESS,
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
            this.lsvDevices.Size = new System.Drawing.Size(1325, 665);
            this.lsvDevices.TabIndex = 2;
            this.lsvDevices.UseCompatibleStateImageBehavior = false;
            this.lsvDevices.View = System.Windows.Forms.View.Details;
            // 
            // DEVICE_NAME
            // 
            this.DEVICE_NAME.Text = "#Device Name#";
            this.DEVICE_NAME.Width = 150;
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
            // ctrlDisplayAddressAssignmentList
            // 
            this.Controls.Add(this.pnlData);
            this.Controls.Add(this.pnlHeader);
            this.Name = "ctrlDisplayAddressAssignmentList";
            this.Size = new System.Drawing.Size(1325, 737);
            this.pnlHeader.ResumeLayout(false);
            this.pnlData.ResumeLayout(false);
            this.pnlData.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Raised only after SaveData has written changed addresses and the write reported success.
        /// </summary>
        public event EventHandler CloseRequested;

        /// <summary>The container's SDK manager, whose user interaction shows the error messages.</summary>
        internal ISDKManager SDKManager { set { m_SDKManager = value; } }

        protected void OnCloseRequested(EventArgs e)
        {
            CloseRequested?.Invoke(this, e);
        }

        /// <summary>
        /// Uses the SDK manager's user interaction when the manager implements ISDKUserInteraction;
        /// with no manager set, or one without it, a message box owned by this control is shown.
        /// </summary>
        private void ErrorMessage(string message)
        {
            var userInteraction = m_SDKManager as ISDKUserInteraction;
            if (userInteraction != null)
            {
                userInteraction.ErrorMessage(string.Empty, message);
            }
            else
            {
                MessageBox.Show(this, message);
            }
        }

        /// <summary>
        /// Clears the list and adds one row per device with name, tag and current address, leaving
        /// every new address empty. The closing style pass then finds no changed row and does not
        /// save, but because each row is compared by its empty new address, it marks a row crimson
        /// together with any other row whose current address is empty.
        /// </summary>
        private void FillDeviceList(List<ChildDeviceInfo> childDeviceList)
        {
            int newIndex = 0;
            lsvDevices.SuspendLayout();
            lsvDevices.Items.Clear();
            foreach (var device in childDeviceList)
            {
                var item = AddItem(newIndex, CCOLOR_NORMAL);
                item.Tag = device;

                item.SubItems[CCOL_NAME].Text = device.Name;
                item.SubItems[CCOL_TAG].Text = device.Tag;
                item.SubItems[CCOL_OLDPATH].Text = device.Address;
            }

            UpdateAllItemsStyle();

            lsvDevices.ResumeLayout(true);
        }

        /// <summary>
        /// The call comes before || so every row is restyled even after a change has been found.
        /// Any changed row leads to SaveData, so ending one edit saves all pending changes.
        /// </summary>
        private void UpdateAllItemsStyle()
        {
            bool addressesChanged = false;
            foreach (ListViewItem i in lsvDevices.Items)
            {
                addressesChanged = UpdateItemStyle(i) || addressesChanged;
            }
            if (addressesChanged)
            {
                SaveData();
            }
        }

        /// <summary>
        /// Returns true and colors green when the row has a non-empty new address that differs from
        /// its current one. The row's new-address text is then compared with each other tagged
        /// row's effective address (its new address if set, else its current one); on a match both
        /// rows turn crimson. Example: A has current 5, B has current 7 and new 5; for B, the text
        /// 5 matches A's effective address 5, so A and B turn crimson while B still returns true.
        /// </summary>
        private bool UpdateItemStyle(ListViewItem item)
        {
            bool addressChanged = false;
            Color color = CCOLOR_NORMAL;

            if (item.Tag != null)
            {
                var newAddress = item.SubItems[CCOL_NEWPATH].Text;
                if (newAddress != string.Empty && item.SubItems[CCOL_OLDPATH].Text != newAddress)
                {
                    color = CCOLOR_CHANGED;
                    addressChanged = true;
                }

                foreach (ListViewItem i in lsvDevices.Items)
                {
                    if (i.Index != item.Index && i.Tag != null)
                    {
                        string iNewAddress = i.SubItems[CCOL_NEWPATH].Text;
                        string iOldAddress = i.SubItems[CCOL_OLDPATH].Text;
                        if (((iNewAddress == string.Empty) && (iOldAddress == newAddress)) || ((iNewAddress != string.Empty) && (iNewAddress == newAddress)))
                        {
                            color =  CCOLOR_ERROR;
                            i.BackColor = color;
                        }
                    }
                }

                item.Selected = false;
                item.BackColor = color;
            }
            return addressChanged;
        }

        /// <summary>
        /// Creates a row whose own text is the index, adds four empty subitems and inserts it at
        /// that position; callers then fill the cells by the CCOL indexes.
        /// </summary>
        private ListViewItem AddItem(int index, Color backcolor)
        {
            ListViewItem item = new ListViewItem(index.ToString(CultureInfo.InvariantCulture))
            {
                BackColor = backcolor
            };
            int subItemCount = 4;
            for (int i = 0; i < subItemCount; i++)
            {
                item.SubItems.Add(string.Empty);
            }

            lsvDevices.Items.Insert(index, item);

            return item;
        }

        /// <summary>
        /// Signature used to queue observer updates onto the UI thread through BeginInvoke.
        /// </summary>
        private delegate void DoOnUpdateDelegate(int iVariable, enumSDKStdAttributeObserver enObserver, Object newValue);
      

        /// <summary>
        /// These four setters receive the localized column titles delivered by the label observers.
        /// </summary>
        private void SetDeviceNameColumnTitel(string label)
        {
            DEVICE_NAME.Text = label;
        }

        private void SetDeviceTagColumnTitel(string label)
        {
            DEVICE_TAG.Text = label;
        }

        private void SetOldAddressColumnTitel(string label)
        {
            DEVICE_CURRENT_ADDRESS.Text = label;
        }

        private void SetNewAddressColumnTitel(string label)
        {
            DEVICE_NEW_ADDRESS.Text = label;
        }
  
        /// <summary>
        /// Uses the same effective-address rule as UpdateItemStyle and returns the given row
        /// followed by each row it clashes with, each listed once; the list is empty when there is
        /// no clash.
        /// </summary>
        private List<ListViewItem> IsAddressDublicated(ListViewItem item, string newAddress)
        {
            List<ListViewItem> dublicates = new List<ListViewItem>();
            foreach (ListViewItem i in lsvDevices.Items)
            {
                if (i.Index != item.Index && i.Tag != null)
                {
                    string iNewAddress = i.SubItems[CCOL_NEWPATH].Text;
                    string iOldAddress = i.SubItems[CCOL_OLDPATH].Text;
                    if (((iNewAddress == string.Empty) && (iOldAddress == newAddress)) || ((iNewAddress != string.Empty) && (iNewAddress == newAddress)))
                    {
                        if (!dublicates.Contains(item))
                        {
                            dublicates.Add(item);
                        }

                        if (!dublicates.Contains(i))
                        {
                            dublicates.Add(i);
                        }
                    }
                }
            }
            return dublicates;
        }

        /// <summary>
        /// Collects every tagged row whose non-empty new address differs from its device's Address
        /// and writes them together as one serialized list. Duplicates are gathered across all
        /// rows, but the message appears at most once, and only when the focused row is among them.
        /// A prefilled but unchanged cell equals the current address and so writes nothing.
        /// </summary>
        private void SaveData()
        {
            List<ChildDeviceInfo> modifiedAddresses = new List<ChildDeviceInfo>();
            List<ListViewItem> addressDublicates = new List<ListViewItem>();
            var addressInFocus = lsvDevices.FocusedItem;
            foreach (ListViewItem item in lsvDevices.Items)
            {
                string address = item.SubItems[CCOL_NEWPATH].Text;
                if (item.Tag != null && !string.IsNullOrEmpty(address))
                {
                    var dublicates = IsAddressDublicated(item, address);
                    addressDublicates.AddRange(dublicates);

                    var deviceInfo = item.Tag as ChildDeviceInfo;
                    if (deviceInfo.Address != address)
                    {
                        modifiedAddresses.Add(new ChildDeviceInfo(deviceInfo) { Address = address });
                    }
                }
            }

            // With no focused row, FocusedItem is null, the list cannot contain it, and no message
            // is shown.
            if (addressDublicates.Count != 0 && addressDublicates.Contains(addressInFocus))
            {
                ErrorMessage(m_MsgDuplAddressStr);
            }

            if (modifiedAddresses.Count > 0)
            {
                string xml = DtmChildCollection.Serialize(modifiedAddresses);
                string objId = OBJID.MenuDeviceAddressAssignmentList.ToString();
                // Once the new addresses are written, the work of the window is done.
                if (base.WriteVariable(enumSDKAccessType.dtm, objId, OBJID.VarChildrenAddresses.ToString(), xml))
                {
                    OnCloseRequested(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// An empty new-address cell is first filled with the current address so editing starts
        /// from it; if the user keeps that text, the row counts as unchanged and is not saved.
        /// </summary>
        private void lsvDevices_SubItemClicked(object sender, SubItemEventArgs e)
        {
            if (e.SubItem == CCOL_NEWPATH && !Locked)
            {
                if (string.IsNullOrEmpty(e.Item.SubItems[CCOL_NEWPATH].Text))
                {
                    e.Item.SubItems[CCOL_NEWPATH].Text = e.Item.SubItems[CCOL_OLDPATH].Text;
                }
                lsvDevices.StartEditing(txbNewPath, e.Item, e.SubItem);
            }
        }

        /// <summary>
        /// Every finished edit restyles all rows, which saves when any row holds a changed address.
        /// </summary>
        private void lsvDevices_SubItemEndEditing(object sender, SubItemEventArgs e)
        {
            UpdateAllItemsStyle();
        }

        #region Overrides
        /// <summary>
        /// Name and tag get one sixth of the client width each and the two address columns share
        /// the rest equally; e.g. 1200 pixels gives 200, 200, 400 and 400, with integer division
        /// dropping remainders.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (lsvDevices != null)
            {
                DEVICE_NAME.Width = lsvDevices.ClientSize.Width / 6;
                DEVICE_TAG.Width = DEVICE_NAME.Width;
                DEVICE_CURRENT_ADDRESS.Width = (lsvDevices.ClientSize.Width - DEVICE_NAME.Width * 2) / 2;
                DEVICE_NEW_ADDRESS.Width = DEVICE_CURRENT_ADDRESS.Width;
            }
        }

        /// <summary>
        /// Registers seven observers, each under a fresh ID used both as the component key and to
        /// route notifications in DoOnUpdate. The child list and connection state are watched for
        /// value changes; the four column titles and the duplicate message are watched for label
        /// changes.
        /// </summary>
        protected override void OnInitialised()
        {
            base.OnInitialised();

            m_ChildDeviceListObserverId = SDKComponentObserverDesc.GetNextId();
            base.ComponentManager.AddComponent(string.Format("{0}", m_ChildDeviceListObserverId), 
                new CWSingleObserver(enumSDKAccessType.dtm, OBJID.VarChildrenList.ToString(), m_ObserverCallbackHelper, m_ChildDeviceListObserverId,
                new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.valueChanged }));
            m_ConnectedObserverId = SDKComponentObserverDesc.GetNextId();
            base.ComponentManager.AddComponent(string.Format("{0}", m_ConnectedObserverId), 
                new CWSingleObserver(enumSDKAccessType.dtm, OBJID.VarConnected.ToString(), m_ObserverCallbackHelper, m_ConnectedObserverId,
                new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.valueChanged }));

            m_LabelDtmNameObserverId = SDKComponentObserverDesc.GetNextId();
            base.ComponentManager.AddComponent(string.Format("{0}", m_LabelDtmNameObserverId),
                new CWSingleObserver(enumSDKAccessType.dtm, DianavLocID.LabelDTMName.ToString(), m_ObserverCallbackHelper, m_LabelDtmNameObserverId,
                new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.label }));
            m_LabelDtmTagObserverId = SDKComponentObserverDesc.GetNextId();
            base.ComponentManager.AddComponent(string.Format("{0}", m_LabelDtmTagObserverId),
                new CWSingleObserver(enumSDKAccessType.dtm, DianavLocID.LabelDTMTag.ToString(), m_ObserverCallbackHelper, m_LabelDtmTagObserverId,
                new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.label }));
            m_LabelOldAddressObserverId = SDKComponentObserverDesc.GetNextId();
            base.ComponentManager.AddComponent(string.Format("{0}", m_LabelOldAddressObserverId),
                new CWSingleObserver(enumSDKAccessType.dtm, DianavLocID.LabelOldAddress.ToString(), m_ObserverCallbackHelper, m_LabelOldAddressObserverId,
                new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.label }));
            m_LabelNewAddressObserverId = SDKComponentObserverDesc.GetNextId();
            base.ComponentManager.AddComponent(string.Format("{0}", m_LabelNewAddressObserverId),
                new CWSingleObserver(enumSDKAccessType.dtm, DianavLocID.LabelNewAddress.ToString(), m_ObserverCallbackHelper, m_LabelNewAddressObserverId,
                new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.label }));
            m_MsgDuplAddressObserverId = SDKComponentObserverDesc.GetNextId();
            base.ComponentManager.AddComponent(string.Format("{0}", m_MsgDuplAddressObserverId),
                new CWSingleObserver(enumSDKAccessType.dtm, DianavLocID.MsgDuplicatedAddress.ToString(), m_ObserverCallbackHelper, m_MsgDuplAddressObserverId,
                new enumSDKStdAttributeObserver[] { enumSDKStdAttributeObserver.label }));
        }
        #endregion

        #region OnObserverUpdate interface

        /// <summary>
        /// Runs on the UI thread and routes a notification by observer ID; IDs matching none of the
        /// fields are ignored.
        /// </summary>
        private void DoOnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, Object newValue)
        {
            if (iVariable == m_ChildDeviceListObserverId)
            {
                // Only a different XML string rebuilds the rows, since rebuilding discards new
                // addresses typed so far.
                if (m_CurrentDeviceListXml != newValue.ToString())
                {
                    m_CurrentDeviceListXml = newValue.ToString();
                    List<ChildDeviceInfo> childList = DtmChildCollection.Deserialize(newValue.ToString());
                    FillDeviceList(childList);
                }
            }
            else if (iVariable == m_ConnectedObserverId)
            {
                // Any non-zero value counts as connected.
                int status = Convert.ToInt32(newValue, CultureInfo.InvariantCulture);
                m_Connected = (status != 0);
            }
            else if (iVariable == m_LabelDtmNameObserverId)
            {
                string label = newValue.ToString();
                SetDeviceNameColumnTitel(label);
            }
            else if (iVariable == m_LabelDtmTagObserverId)
            {
                string label = newValue.ToString();
                SetDeviceTagColumnTitel(label);
            }
            else if (iVariable == m_LabelOldAddressObserverId)
            {
                string label = newValue.ToString();
                SetOldAddressColumnTitel(label);
            }
            else if (iVariable == m_LabelNewAddressObserverId)
            {
                string label = newValue.ToString();
                SetNewAddressColumnTitel(label);
            }
            else if(iVariable == m_MsgDuplAddressObserverId)
            {
                // Used by SaveData for the duplicate warning; the field stays null until this
                // label arrives.
                m_MsgDuplAddressStr = newValue.ToString();
            }
        }

        /// <summary>
        /// Called by the observer helper, possibly off the UI thread; the update is queued with
        /// BeginInvoke so rows and columns change on the control's thread, and nothing happens once
        /// the control is disposed.
        /// </summary>
        private void OnObserverUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, Object newValue)
        {
            //Dispatch to UI-thread
            if (!IsDisposed)
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new DoOnUpdateDelegate(DoOnUpdate), new Object[] { iVariable, enObserver, newValue });
                }
                else
                {
                    DoOnUpdate(iVariable, enObserver, newValue);
                }
            }
        }

        #endregion
    }
}
