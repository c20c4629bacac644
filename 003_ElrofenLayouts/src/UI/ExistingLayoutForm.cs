/*
 * Dialog that lets the user pick one of the given room layouts, either to copy it under a new name
 * or to delete it, depending on the copy flag. The embedded ExistingLayoutsControl lists the rooms
 * and reports selection changes. The form answers each change by filling the name box from the
 * rooms array, so the array and the list must share indexes. The OK handler either asks for delete
 * confirmation or validates the new name, and it sets DialogResult only when the dialog may close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Elrofen.Layouts.UI
{
	/// <summary>
	/// Form to select an existing layout
	/// </summary>
	public class ExistingLayoutForm : System.Windows.Forms.Form
	{
		#region Strings

		/// <summary>
		/// Default message texts; SetLanguage overwrites them, and the OK handler reads them when
		/// the button is clicked.
		/// </summary>
		string areusureDelete = "Are you sure you want to delete this layout?";
		string nameNotEmpty = "The Layout name cannot be empty.";
		string nameInUse = "The Layout name is already in use. Please choose another name.";
		string titleElrofen = "Elrofen";
		#endregion

		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdOK;

		private Room[] rooms;

		ExistingLayoutsControl cmcLayout;

		bool copy;
		private CheckBox chkCaptionContent;
		private TextBox txtLayoutName;
		private Label lblLayoutName;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:ExistingLayoutForm"/> class.
		/// </summary>
		/// <param name="rooms">Layouts.</param>
		/// <param name="layoutGraphicsPath">Path to layout graphic files</param>
		/// <param name="copy">Copy (<c>true</c>) or delete (<c>false</c>)</param>
		/// <param name="currentID">The current ID.</param>
		public ExistingLayoutForm(Room[] rooms, string layoutGraphicsPath, bool copy, int currentID)
		{
			InitializeComponent();

			// Stored before SetRooms so that cmcLayout_changed, which indexes this array with the
			// list's selected index, has it whenever a room becomes selected.
			this.rooms = rooms;

			this.cmcLayout.SetRooms(rooms, layoutGraphicsPath, currentID);

			// The caption option and the name box matter only when copying, so the delete dialog
			// hides all three.
			chkCaptionContent.Visible = lblLayoutName.Visible = txtLayoutName.Visible = copy;
			this.copy = copy;

			Size s = this.Size;
			// Scales the height by 300/379 with integer division to drop the space left by the
			// hidden controls; for example, a height of 400 becomes 120000 / 379 = 316.
			if (!copy)
			{
				//Resize for delete form
				this.Size = new System.Drawing.Size(s.Width, (300 * s.Height) / 379);
			}
			
		}

		/// <summary>
		/// Change the language shown
		/// </summary>
		public void SetLanguage(string CopyLayout, string DeleteLayout, string OK, string Cancel, string filenotfound, string totalCams, string totalSeats, string useCaptions, string layoutName,string AreusureDelete, string NameNotEmpty, string NameInUse, string titleElrofen)
		{
			// The title depends on copy, which the constructor has already set.
			this.Text = (copy) ? CopyLayout : DeleteLayout;
			cmdOK.Text = OK;
			cmdCancel.Text = Cancel;
			lblLayoutName.Text = layoutName;
			chkCaptionContent.Text = useCaptions;
			this.cmcLayout.SetLanguage(filenotfound, totalSeats, totalCams);
			this.areusureDelete = AreusureDelete;
			this.nameInUse = NameInUse;
			this.titleElrofen = titleElrofen;
			this.nameNotEmpty = NameNotEmpty;
		}

		#region Properties


		/// <summary>
		/// Gets or sets the index of the room.
		/// </summary>
		/// <value>The index of the room.</value>
		public int RoomIndex
		{
			get
			{
				return cmcLayout.RoomIndex;
			}
			set
			{
				cmcLayout.RoomIndex = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use captions.
		/// </summary>
		/// <value><c>true</c> if use captions; otherwise, <c>false</c>.</value>
		public bool UseCaptions
		{
			get
			{
				return chkCaptionContent.Checked;
			}
			set
			{
				chkCaptionContent.Checked = value;
			}
		}

		/// <summary>
		/// Gets the name of the layout.
		/// </summary>
		/// <value>The name of the layout.</value>
		public string LayoutName
		{
			get
			{
				return this.txtLayoutName.Text;
			}
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources for the <see cref="T:ExistingLayoutForm"/>.
		/// </summary>
		/// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; 
		/// <c>false</c> to release only unmanaged resources.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdOK = new System.Windows.Forms.Button();
			this.chkCaptionContent = new System.Windows.Forms.CheckBox();
			this.txtLayoutName = new System.Windows.Forms.TextBox();
			this.lblLayoutName = new System.Windows.Forms.Label();
			this.cmcLayout = new Elrofen.Layouts.UI.ExistingLayoutsControl();
			this.SuspendLayout();
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point( 283, 304 );
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size( 101, 24 );
			this.cmdCancel.TabIndex = 6;
			this.cmdCancel.Text = "&Cancel";
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdOK.Location = new System.Drawing.Point( 183, 304 );
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size( 94, 24 );
			this.cmdOK.TabIndex = 5;
			this.cmdOK.Text = "&OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// chkCaptionContent
			// 
			this.chkCaptionContent.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.chkCaptionContent.AutoSize = true;
			this.chkCaptionContent.Checked = true;
			this.chkCaptionContent.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkCaptionContent.Location = new System.Drawing.Point( 48, 235);
			this.chkCaptionContent.Name = "chkUseCaptions";
			this.chkCaptionContent.Size = new System.Drawing.Size(116, 17);
			this.chkCaptionContent.TabIndex = 2;
			this.chkCaptionContent.Text = "Use Caption Content";
			this.chkCaptionContent.UseVisualStyleBackColor = true;
			// 
			// txtLayoutName
			// 
			this.txtLayoutName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.txtLayoutName.Location = new System.Drawing.Point( 170, 269 );
			this.txtLayoutName.MaxLength = 255;
			this.txtLayoutName.Name = "txtLayoutName";
			this.txtLayoutName.Size = new System.Drawing.Size( 214, 20 );
			this.txtLayoutName.TabIndex = 4;
			// 
			// lblLayoutName
			// 
			this.lblLayoutName.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblLayoutName.Location = new System.Drawing.Point( 17, 264 );
			this.lblLayoutName.Name = "lblLayoutName";
			this.lblLayoutName.Size = new System.Drawing.Size( 121, 30 );
			this.lblLayoutName.TabIndex = 3;
			this.lblLayoutName.Text = "New Layout Name:";
			this.lblLayoutName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmcLayout
			// 
			this.cmcLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cmcLayout.Location = new System.Drawing.Point( 12, 12 );
			this.cmcLayout.Name = "cmcLayout";
			this.cmcLayout.RoomIndex = -1;
			this.cmcLayout.Size = new System.Drawing.Size( 373, 214 );
			this.cmcLayout.TabIndex = 1;
			this.cmcLayout.SelectedRoomChanged += new System.EventHandler( this.cmcLayout_changed );
			// 
			// ExistingLayoutForm
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size( 396, 340 );
			this.Controls.Add(this.txtLayoutName);
			this.Controls.Add(this.lblLayoutName);
			this.Controls.Add(this.chkCaptionContent);
			this.Controls.Add( this.cmcLayout );
			this.Controls.Add( this.cmdCancel );
			this.Controls.Add( this.cmdOK );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExistingLayoutForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Delete Existing Layout";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Events
		void cmcLayout_changed( object sender, EventArgs e )
		{
			// Seeds the new name with the selected room's name. The index is valid because the
			// control raises the event only while an item is selected, and it adds one list item
			// per room in array order.
			this.txtLayoutName.Text = this.rooms[this.cmcLayout.RoomIndex].Name;
		}

		/// <summary>
		/// Handle OK button click event
		/// </summary>
		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			//If not a copy check for delete
			if (!copy)
			{
				// The OK button carries no DialogResult of its own. Cancel therefore leaves the
				// dialog open, Yes closes it with OK, and No closes it with Cancel.
				switch (MessageBox.Show(areusureDelete, titleElrofen, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
				{
					case DialogResult.Cancel:
						break;
					case DialogResult.Yes:
						this.DialogResult = DialogResult.OK;
						break;
					case DialogResult.No:
						this.DialogResult = DialogResult.Cancel;
						break;
				}
			}
			else if (this.LayoutName.Equals(string.Empty))
			{
				// DialogResult stays unset, so the dialog remains open for another try.
				MessageBox.Show(nameNotEmpty, titleElrofen, 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else
			{
				//check this layout name doesn't already exit
				foreach (Room room in this.rooms)
				{
					// Exact comparison against every existing name, so a copy that keeps the
					// seeded name of the selected room is rejected.
					if (room.Name.Equals(this.LayoutName))
					{
						MessageBox.Show(nameInUse, titleElrofen, 
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
				}

				// Reached only when the name is non-empty and unused.
				this.DialogResult = DialogResult.OK;
			}
		}

		#endregion




	}
}
