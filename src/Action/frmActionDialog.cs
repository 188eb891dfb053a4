/*
 * Hosts any UserControl in a modal dialog with a chosen set of buttons and remembers the dialog's
 * size and position for each control type. Execute docks the control, sizes the form around it
 * plus the button panel, shows it and maps the result to ActionDialogResult. A click handler can
 * veto closing by returning false. Settings are keyed by the control's type name and saved in a
 * finally block, so they persist even when showing fails.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Configuration;

namespace Kernel.Action
{
	public partial class frmActionDialog : Form
	{
		/// <summary>
		/// If a stored value cannot be cast, the getters fall back to a zero Size or Point. Zero,
		/// like the "0;0" default, is treated as having no saved value.
		/// </summary>
		private class Settings : ApplicationSettingsBase
		{
			[UserScopedSetting()]
			[DefaultSettingValueAttribute("0;0")]
			public Size Size
			{
				get
				{
					try
					{
						return (Size)this["Size"];
					}
					catch
					{
						return Size.Empty;
					}
				}
				set
				{
					this["Size"] = value;
				}
			}

			[UserScopedSetting()]
			[DefaultSettingValueAttribute("0;0")]
			public Point Location
			{
				get
				{
					try
					{
						return (Point)this["Location"];
					}
					catch
					{
						return Point.Empty;
					}
				}
				set
				{
					this["Location"] = value;
				}
			}
		}

		public frmActionDialog()
		{
			InitializeComponent();
		}

		public event OnButtonClick onButtonClick;

		public static ActionDialogResult Execute(string aCaption, OnButtonClick aOnButtonClick, ActionDialogButton aButtons,  UserControl aControl)
		{
			frmActionDialog form = new frmActionDialog();
			Settings s = new Settings();
			s.SettingsKey = aControl.GetType().Name;
			// An empty saved location leaves the form's own start position in effect.
			if (!s.Location.IsEmpty)
			{
				form.Location = s.Location;
				form.StartPosition = FormStartPosition.Manual;
			}
			ActionDialogResult result = ActionDialogResult.None;
			try
			{
				form.BuildButtons(aButtons);
				form.Text = aCaption;
				form.onButtonClick += aOnButtonClick;
				aControl.Parent = form.pContainer;
				aControl.Dock = DockStyle.Fill;
				// Adds the control's margins and the button panel height. For example, margins of
				// 3 on every side and a 40-pixel panel give (6, 46).
				Size buttonPanel = new Size(aControl.Margin.Horizontal, form.pnlButtons.Height + aControl.Margin.Vertical);
				// An empty minimum or maximum on the control leaves the form unbounded. Maximize
				// is offered only when the control sets no maximum.
				form.MinimumSize = aControl.MinimumSize.IsEmpty ? Size.Empty : Size.Add(aControl.MinimumSize, buttonPanel);
				form.MaximumSize = aControl.MaximumSize.IsEmpty ? Size.Empty : Size.Add(aControl.MaximumSize, buttonPanel);
				form.MaximizeBox = aControl.MaximumSize.IsEmpty;
				if (!s.Size.IsEmpty)
					form.Size = s.Size;
				else
					form.ClientSize = aControl.Size + buttonPanel;
				result = DlgResToActionDlgRes(form.ShowDialog());
			}
			finally
			{
				// Size and location are saved even after Cancel. The handler is detached before
				// the form is disposed.
				s.Size = form.Size;
				s.Location = form.Location;
				s.Save();
				form.onButtonClick = null;
				form.Dispose();
			}
			return result;
		}

		internal void BuildButtons(ActionDialogButton aButtons)
		{
			switch (aButtons)
			{
				case ActionDialogButton.None:
					// With no buttons, the panel's height is given to the container and the panel
					// collapses to zero.
					pContainer.Height = pContainer.Height + pnlButtons.Height;
					pnlButtons.Height = 0;
					break;
				case ActionDialogButton.OK:
					btCancel.Visible = false;
					btYes.Visible = false;
					btNo.Visible = false;
					break;
				case ActionDialogButton.OKCancel:
					btYes.Visible = false;
					btNo.Visible = false;
					break;
				case ActionDialogButton.YesNo:
					btOk.Visible = false;
					btCancel.Visible = false;
					break;
				case ActionDialogButton.YesNoCancel:
					btOk.Visible = false;
					break;
			}
		}

		private static ActionDialogResult DlgResToActionDlgRes(DialogResult aDlgRes)
		{
			switch (aDlgRes)
			{
				case System.Windows.Forms.DialogResult.OK:
					return ActionDialogResult.OK;
				case System.Windows.Forms.DialogResult.Yes:
					return ActionDialogResult.Yes;
				case System.Windows.Forms.DialogResult.No:
					return ActionDialogResult.No;
				case System.Windows.Forms.DialogResult.Cancel:
					return ActionDialogResult.Cancel;
				default:
					return ActionDialogResult.None;
			}
		}

		/// <summary>
		/// DialogResult, which closes the modal form, is set only when there is no handler or the
		/// handler returns true. An exception from the handler is shown and the dialog stays open.
		/// </summary>
		public void OnPressButton(DialogResult aButton)
		{
			try
			{
				if (onButtonClick == null || onButtonClick(DlgResToActionDlgRes(aButton)))
					DialogResult = aButton;
			}
			catch (Exception x)
			{
				MessageBox.Show(x.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Each button's Tag holds a DialogResult member name; for example "Cancel" parses to
		/// DialogResult.Cancel.
		/// </summary>
		private void Button_Click(object sender, EventArgs e)
		{
			OnPressButton((DialogResult)Enum.Parse(typeof(DialogResult), (sender as Button).Tag.ToString()));
		}
	}
}
