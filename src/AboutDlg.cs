/*
 * Modal about dialog with a fixed layout of a bold title, a description label and an OK button.
 * The constructor replaces the label's placeholder text with the description string, and clicking
 * OK closes the dialog through DialogResult.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Workspaces
{
	public class AboutDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label title_lbl;
		private System.Windows.Forms.Label desc_lbl;
		private System.Windows.Forms.Button ok_btn;

		private string aboutStr = "This Google Gadget implements 4 virtual desktops to allow additional " 
			+ "space for your windows. The Gadget shows the opened (and non-minimized) windows in each " 
			+ "workspace (represented by a square icon). It is also possible to move a window from a "
			+ "workspace to another by simple drag and drop.";

		// Required designer variable.
		private System.ComponentModel.Container components = null;

		public AboutDlg()
		{
			InitializeComponent();
			// Must follow InitializeComponent, which creates desc_lbl; before that call the field
			// is null.
			desc_lbl.Text = aboutStr;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.title_lbl = new System.Windows.Forms.Label();
			this.desc_lbl = new System.Windows.Forms.Label();
			this.ok_btn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// title_lbl
			// 
			this.title_lbl.AutoSize = true;
			this.title_lbl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.title_lbl.Location = new System.Drawing.Point(12, 12);
			this.title_lbl.Name = "title_lbl";
			this.title_lbl.Size = new System.Drawing.Size(130, 14);
			this.title_lbl.TabIndex = 0;
			this.title_lbl.Text = "Workspace Manager";
			// 
			// desc_lbl
			// 
			this.desc_lbl.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.desc_lbl.Location = new System.Drawing.Point(12, 41);
			this.desc_lbl.Name = "desc_lbl";
			this.desc_lbl.Size = new System.Drawing.Size(260, 116);
			this.desc_lbl.TabIndex = 1;
			this.desc_lbl.Text = "Description text";
			// 
			// ok_btn
			// 
			this.ok_btn.BackColor = System.Drawing.SystemColors.Window;
			this.ok_btn.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.ok_btn.Location = new System.Drawing.Point(112, 173);
			this.ok_btn.Name = "ok_btn";
			this.ok_btn.Size = new System.Drawing.Size(75, 23);
			this.ok_btn.TabIndex = 2;
			this.ok_btn.Text = "OK";
			this.ok_btn.Click += new System.EventHandler(this.ok_click);
			// 
			// AboutDlg
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(292, 210);
			this.ControlBox = false;
			this.Controls.Add(this.ok_btn);
			this.Controls.Add(this.desc_lbl);
			this.Controls.Add(this.title_lbl);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Workspace Manager";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void ok_click(object sender, System.EventArgs e)
		{
			// On a form shown with ShowDialog, setting DialogResult closes it and hands OK back to
			// the caller.
			this.DialogResult = DialogResult.OK;
		}
	}
}
