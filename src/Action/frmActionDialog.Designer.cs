namespace Kernel.Action
{
	partial class frmActionDialog
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmActionDialog));
			this.btCancel = new System.Windows.Forms.Button();
			this.btYes = new System.Windows.Forms.Button();
			this.pContainer = new System.Windows.Forms.Panel();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.btOk = new System.Windows.Forms.Button();
			this.btNo = new System.Windows.Forms.Button();
			this.pnlButtons.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btCancel
			// 
			this.btCancel.AccessibleDescription = null;
			this.btCancel.AccessibleName = null;
			resources.ApplyResources(this.btCancel, "btCancel");
			this.btCancel.BackgroundImage = null;
			this.btCancel.Font = null;
			this.btCancel.Name = "btCancel";
			this.btCancel.Tag = "Cancel";
			this.btCancel.UseVisualStyleBackColor = true;
			this.btCancel.Click += new System.EventHandler(this.Button_Click);
			// 
			// btYes
			// 
			this.btYes.AccessibleDescription = null;
			this.btYes.AccessibleName = null;
			resources.ApplyResources(this.btYes, "btYes");
			this.btYes.BackgroundImage = null;
			this.btYes.Font = null;
			this.btYes.Name = "btYes";
			this.btYes.Tag = "Yes";
			this.btYes.UseVisualStyleBackColor = true;
			this.btYes.Click += new System.EventHandler(this.Button_Click);
			// 
			// pContainer
			// 
			this.pContainer.AccessibleDescription = null;
			this.pContainer.AccessibleName = null;
			resources.ApplyResources(this.pContainer, "pContainer");
			this.pContainer.BackColor = System.Drawing.SystemColors.Control;
			this.pContainer.BackgroundImage = null;
			this.pContainer.Font = null;
			this.pContainer.MinimumSize = new System.Drawing.Size(250, 100);
			this.pContainer.Name = "pContainer";
			// 
			// pnlButtons
			// 
			this.pnlButtons.AccessibleDescription = null;
			this.pnlButtons.AccessibleName = null;
			resources.ApplyResources(this.pnlButtons, "pnlButtons");
			this.pnlButtons.BackgroundImage = null;
			this.pnlButtons.Controls.Add(this.tableLayoutPanel1);
			this.pnlButtons.Font = null;
			this.pnlButtons.Name = "pnlButtons";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AccessibleDescription = null;
			this.tableLayoutPanel1.AccessibleName = null;
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.BackgroundImage = null;
			this.tableLayoutPanel1.Controls.Add(this.btYes, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.btCancel, 3, 0);
			this.tableLayoutPanel1.Controls.Add(this.btOk, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.btNo, 2, 0);
			this.tableLayoutPanel1.Font = null;
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// btOk
			// 
			this.btOk.AccessibleDescription = null;
			this.btOk.AccessibleName = null;
			resources.ApplyResources(this.btOk, "btOk");
			this.btOk.BackgroundImage = null;
			this.btOk.Font = null;
			this.btOk.Name = "btOk";
			this.btOk.Tag = "OK";
			this.btOk.UseVisualStyleBackColor = true;
			this.btOk.Click += new System.EventHandler(this.Button_Click);
			// 
			// btNo
			// 
			this.btNo.AccessibleDescription = null;
			this.btNo.AccessibleName = null;
			resources.ApplyResources(this.btNo, "btNo");
			this.btNo.BackgroundImage = null;
			this.btNo.Font = null;
			this.btNo.Name = "btNo";
			this.btNo.Tag = "No";
			this.btNo.UseVisualStyleBackColor = true;
			this.btNo.Click += new System.EventHandler(this.Button_Click);
			// 
			// frmActionDialog
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = null;
			this.Controls.Add(this.pnlButtons);
			this.Controls.Add(this.pContainer);
			this.Icon = null;
			this.MinimizeBox = false;
			this.Name = "frmActionDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.pnlButtons.ResumeLayout(false);
			this.pnlButtons.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btYes;
		private System.Windows.Forms.Panel pContainer;
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Button btOk;
		private System.Windows.Forms.Button btNo;
	}
}
