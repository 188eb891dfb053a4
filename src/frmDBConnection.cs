/*
 * Hosts the provider's own connection-options control in a modal dialog, fills it from the
 * provider, and on OK writes the settings back and sets Connected. The dialog closes with OK only
 * when connecting succeeds; each failure shows the error, and the third failure cancels the
 * dialog.
 */
using System;
using System.Windows.Forms;

using Kernel.Data;

namespace Kernel
{
	public partial class frmDBConnection : Form
	{
		private CustomProvider fProvider;
		private int fTrys;
		private static UserControl fOptions;

		public frmDBConnection(CustomProvider aProvider)
		{
			InitializeComponent();

			fProvider = aProvider;
			fTrys = 0;
		}

		public static bool Execute(CustomProvider aProvider)
		{
			frmDBConnection lFrm = new frmDBConnection(aProvider);

			// ConnectionOptions returns the options control's type, which must be a UserControl
			// implementing IConnectionOptions, since the casts here and in the handlers assume
			// both.
			fOptions = Activator.CreateInstance(aProvider.ConnectionOptions()) as UserControl;
			fOptions.Parent = lFrm.pContainer;
			fOptions.Dock = DockStyle.Fill;

			(fOptions as IConnectionOptions).GetData(aProvider);

			try
			{
				if (lFrm.ShowDialog() != DialogResult.OK) return false;
				return true;
			}
			finally
			{
				lFrm.Dispose();
			}
		}

		private void CancButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			(pContainer.Controls[0] as IConnectionOptions).SetData(fProvider);

			try
			{
				fProvider.Connected = true;
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// fTrys counts earlier failures: the first and second failures raise it to 1 and
				// 2, and the third sees 2 and cancels.
				if (fTrys == 2) DialogResult = DialogResult.Cancel;
				else                    fTrys++;
			}
		}

		private void frmDBConnection_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter) OkButton_Click(sender, null);
		}

    private void frmDBConnection_Activated(object sender, EventArgs e)
    {
      (fOptions as IConnectionOptions).SetFocus();
    }
  }
}
