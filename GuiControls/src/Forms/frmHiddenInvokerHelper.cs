/*
 * Invisible form whose constructor creates its window handle so Invoke and BeginInvoke can target
 * it without showing it.
 */
using System;
using System.Windows.Forms;

namespace GuiControls.Forms
{
    public class frmHiddenInvokerHelper : Form
    {
		public frmHiddenInvokerHelper()
		{
			ShowInTaskbar = false;
			FormBorderStyle = FormBorderStyle.None;
			Opacity = 0.0;
			Load += (s, e) => { Hide(); };
			IntPtr handle = Handle;    // do create the window handle!
		}
    }
}
