/*
 * Lists room layouts as large icons and shows the selected room's picture, seat count and camera
 * count. SetRooms fills an image list and the list view with one item per room in array order, so
 * a list index is also an index into the rooms array; the selection handler and RoomIndex rely on
 * this. Pictures come from the room itself or from a file under the graphics path, and a failed
 * load shows a formatted message without stopping the rest. Selecting an item raises
 * SelectedRoomChanged for the host.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Elrofen.Layouts.UI
{
	/// <summary>
	/// User Control to select a room layout from an existing list
	/// </summary>
	public class ExistingLayoutsControl : System.Windows.Forms.UserControl
	{
		#region Strings

		/// <summary>
		/// Format string whose {0} receives the room's picture name; SetLanguage replaces it.
		/// </summary>
		string filenotfound = "Picture {0} could not be found in the Layout Gallery.";

		#endregion

		#region Fields
		private Room[] rooms;

		/// <summary>
		/// The TotalCameras text box.
		/// </summary>
		public System.Windows.Forms.TextBox txtTotalCameras;

		/// <summary>
		/// The Seat Total text box.
		/// </summary>
		public System.Windows.Forms.TextBox txtPresetPostions;

		/// <summary>
		/// The Total Cameras label.
		/// </summary>
		public System.Windows.Forms.Label lTotalCameras;

		/// <summary>
		/// The Seat Total label.
		/// </summary>
		public System.Windows.Forms.Label lSeatTotal;

		/// <summary>
		/// The layout view.
		/// </summary>
		public System.Windows.Forms.PictureBox picLayout;

		private System.Windows.Forms.ListView lvRooms;

		string layoutGraphicsPath;

		private System.ComponentModel.IContainer components;

		#endregion

		/// <summary>
		/// Occurs when selected room changed.
		/// </summary>
		public event EventHandler SelectedRoomChanged;
		
		/// <summary>
		/// Sets the rooms.
		/// </summary>
		/// <param name="rooms">The rooms.</param>
		/// <param name="layoutGraphicsPath">The layout graphics path.</param>
		/// <param name="currentID">The current ID.</param>
		public void SetRooms(Room[] rooms, string layoutGraphicsPath, int currentID)
		{
			this.rooms = rooms;
			this.layoutGraphicsPath = layoutGraphicsPath;

			int i = 0;
			foreach (Room room in rooms)
			{
				// The image count before adding is the index the new image will get. For example,
				// with three rooms whose second file is missing, the items get images 0, -1 and 1.
				int image = lvRooms.LargeImageList.Images.Count;
				try
				{
					if (room.Picture != null)
					{
						lvRooms.LargeImageList.Images.Add(room.Picture);
					}
					else
					{
						// Throws when the file cannot be loaded; the catch turns this into a
						// message and a -1 image index, meaning no icon.
						lvRooms.LargeImageList.Images.Add(
						Image.FromFile(layoutGraphicsPath + System.IO.Path.DirectorySeparatorChar + room.PictureName));
					}

				}
				catch (Exception e)
				{

					Console.WriteLine(e.ToString());
					MessageBox.Show(string.Format(filenotfound, room.PictureName), "Elrofen", MessageBoxButtons.OK, MessageBoxIcon.Error);
					image = -1;

				}

				// Added even when its picture failed, so list positions keep matching the rooms
				// array.
				lvRooms.Items.Add(room.Name, image);

				//Selected the saved room
				if (currentID == room.Id)
				{
					
					// i equals the index of the item just added for this room.
					lvRooms.Items[i].Selected = true;
				}
				i++;
			}
		}

		/// <summary>
		/// Change the language shown
		/// </summary>
		public void SetLanguage(string filenotfound, string SeatTotal, string TotalCameras)
		{
			this.lSeatTotal.Text = SeatTotal;
			this.lTotalCameras.Text = TotalCameras;
			this.filenotfound = filenotfound;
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
				// With MultiSelect off there is at most one selected index; -1 means none.
				if (lvRooms.SelectedIndices.Count > 0)
					return lvRooms.SelectedIndices[0];
				else
					return -1;
			}
			set
			{
				// -1 is ignored, which lets the form's designer code set -1 before any items
				// exist; any other value must be an existing item position.
				if (value != -1)
					lvRooms.Items[value].Selected = true;
			}
		}



		#endregion

		#region Dispose

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources for the <see cref="T:ExistingLayoutsControl"/>.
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

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="T:ExistingLayoutsControl"/> class.
		/// </summary>
		public ExistingLayoutsControl()
		{
			InitializeComponent();

			// Created here because SetRooms adds to it and the designer code sets no image list;
			// added images are scaled to 64 by 64.
			lvRooms.LargeImageList = new ImageList();
			lvRooms.LargeImageList.ImageSize = new Size(64,64);
			lvRooms.View = View.LargeIcon;
		}
		#endregion

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtTotalCameras = new System.Windows.Forms.TextBox();
			this.txtPresetPostions = new System.Windows.Forms.TextBox();
			this.lTotalCameras = new System.Windows.Forms.Label();
			this.lSeatTotal = new System.Windows.Forms.Label();
			this.picLayout = new System.Windows.Forms.PictureBox();
			this.lvRooms = new System.Windows.Forms.ListView();
			((System.ComponentModel.ISupportInitialize)(this.picLayout)).BeginInit();
			this.SuspendLayout();
			// 
			// txtTotalCameras
			// 
			this.txtTotalCameras.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTotalCameras.Location = new System.Drawing.Point( 329, 35 );
			this.txtTotalCameras.Name = "txtTotalCameras";
			this.txtTotalCameras.ReadOnly = true;
			this.txtTotalCameras.Size = new System.Drawing.Size( 32, 20 );
			this.txtTotalCameras.TabIndex = 5;
			this.txtTotalCameras.TabStop = false;
			this.txtTotalCameras.Text = "3";
			// 
			// txtPresetPostions
			// 
			this.txtPresetPostions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtPresetPostions.Location = new System.Drawing.Point( 329, 3 );
			this.txtPresetPostions.Name = "txtPresetPostions";
			this.txtPresetPostions.ReadOnly = true;
			this.txtPresetPostions.Size = new System.Drawing.Size( 32, 20 );
			this.txtPresetPostions.TabIndex = 3;
			this.txtPresetPostions.TabStop = false;
			this.txtPresetPostions.Text = "8888";
			// 
			// lTotalCameras
			// 
			this.lTotalCameras.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lTotalCameras.Location = new System.Drawing.Point( 153, 35 );
			this.lTotalCameras.Name = "lTotalCameras";
			this.lTotalCameras.Size = new System.Drawing.Size( 176, 16 );
			this.lTotalCameras.TabIndex = 4;
			this.lTotalCameras.Text = "Total Cameras:";
			this.lTotalCameras.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lSeatTotal
			// 
			this.lSeatTotal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lSeatTotal.Location = new System.Drawing.Point( 153, 3 );
			this.lSeatTotal.Name = "lSeatTotal";
			this.lSeatTotal.Size = new System.Drawing.Size( 176, 16 );
			this.lSeatTotal.TabIndex = 2;
			this.lSeatTotal.Text = "Preset Positions Total:";
			this.lSeatTotal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// picLayout
			// 
			this.picLayout.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picLayout.Location = new System.Drawing.Point( 29, 0 );
			this.picLayout.Name = "picLayout";
			this.picLayout.Size = new System.Drawing.Size( 81, 83 );
			this.picLayout.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picLayout.TabIndex = 12;
			this.picLayout.TabStop = false;
			// 
			// lvRooms
			// 
			this.lvRooms.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lvRooms.Location = new System.Drawing.Point( 3, 89 );
			this.lvRooms.MultiSelect = false;
			this.lvRooms.Name = "lvRooms";
			this.lvRooms.Size = new System.Drawing.Size( 369, 106 );
			this.lvRooms.TabIndex = 13;
			this.lvRooms.UseCompatibleStateImageBehavior = false;
			this.lvRooms.SelectedIndexChanged += new System.EventHandler( this.lvRooms_SelectedIndexChanged );
			// 
			// ExistingLayoutsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.lvRooms );
			this.Controls.Add( this.txtTotalCameras );
			this.Controls.Add( this.txtPresetPostions );
			this.Controls.Add( this.lTotalCameras );
			this.Controls.Add( this.lSeatTotal );
			this.Controls.Add( this.picLayout );
			this.Name = "ExistingLayoutsControl";
			this.Size = new System.Drawing.Size( 375, 195 );
			((System.ComponentModel.ISupportInitialize)(this.picLayout)).EndInit();
			this.ResumeLayout( false );
			this.PerformLayout();

		}
		#endregion

		#region Events

		/// <summary>
		/// Handle new room selected
		/// </summary>
		private void lvRooms_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The event also fires when the selection is cleared, leaving no index to read.
			if (lvRooms.SelectedIndices.Count > 0)
			{
				// Valid because items were added one per room in array order.
				Room room = rooms[lvRooms.SelectedIndices[0]];

				try
				{
					if (room.Picture != null)
					{
						this.picLayout.Image = room.Picture;
					}
					else
					{
						// If loading fails, the picture box keeps its previous image, but the
						// counts below are still updated and the event is still raised.
						this.picLayout.Image =
							Image.FromFile(layoutGraphicsPath + System.IO.Path.DirectorySeparatorChar + room.PictureName);
					}

				}
				catch (Exception exception)
				{

					Console.WriteLine(exception.ToString());
					MessageBox.Show(string.Format(filenotfound, room.PictureName), "Elrofen", MessageBoxButtons.OK, MessageBoxIcon.Error);

				}

				this.txtPresetPostions.Text = room.NumberOfSeats.ToString();
				this.txtTotalCameras.Text = room.NumCameras.ToString();

				// Raised after the picture and counts show the new room.
				if (SelectedRoomChanged != null)
				{
					this.SelectedRoomChanged( this, new System.EventArgs());
				}
			}
		}

		#endregion
	}
}
