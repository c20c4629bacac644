using System;
using System.Windows;
using System.Windows.Controls;

namespace Elrofen.Layouts.UI
{
	/// <summary>
	/// User control to choose room layouts
	/// </summary>
	public partial class ExistingLayoutControlWPF : UserControl
	{
		string filenotfound = "Picture {0} could not be found in the Layout Gallery.";
		string layoutGraphicsPath;
		Room currentRoom;

		/// <summary>
		/// Occurs when selected room changed.
		/// </summary>
		public event EventHandler SelectedRoomChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="ExistingLayoutControlWPF"/> class.
		/// </summary>
		public ExistingLayoutControlWPF()
		{
			InitializeComponent();
			// Scrolling waits for Loaded, since before that the list has not laid out its items.
			roomList.Loaded += new RoutedEventHandler(ExistingLayoutControlWPF_Loaded);
		}

		/// <summary>
		/// Sets the rooms.
		/// </summary>
		/// <param name="rooms">The rooms.</param>
		/// <param name="layoutGraphicsPath">The layout graphics path.</param>
		/// <param name="currentID">The current ID.</param>
		public void SetRooms(Room[] rooms, string layoutGraphicsPath, int currentID)
		{
			this.layoutGraphicsPath = layoutGraphicsPath;
			this.roomList.ItemsSource = rooms;

			//Find selected item
			int i = 0;
			// The loop variable hides the field, so the field is written through this. With
			// duplicate Ids the last match wins.
			foreach (Room currentRoom in rooms)
			{
				if (currentID == currentRoom.Id)
				{
					roomList.SelectedIndex = i;
					this.currentRoom = currentRoom;
				}

				i++;
			}
		}
		/// <summary>
		/// Handles the Loaded event of the ExistingLayoutControlWPF control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		void ExistingLayoutControlWPF_Loaded(object sender, RoutedEventArgs e)
		{
			// BeginInvoke defers the scroll until the pending layout pass has run, so the selected
			// room has a position to scroll to.
			roomList.Dispatcher.BeginInvoke(new Action(() =>
				{roomList.ScrollIntoView(currentRoom); }));
		}

		/// <summary>
		/// Raises the selected room changed event when the selection in the room list changes.
		/// </summary>
		void roomList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (SelectedRoomChanged != null)
			{
				SelectedRoomChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Gets the room id.
		/// </summary>
		/// <value>The room id.</value>
		public int RoomId
		{
			get
			{
				// Requires a selection: with none, SelectedItem is null and reading Id throws.
				return ((Room)roomList.SelectedItem).Id;
			}
		}

		/// <summary>
		/// Gets or sets the index of the room.
		/// </summary>
		/// <value>The index of the room.</value>
		public int RoomIndex
		{
			get
			{
				return roomList.SelectedIndex;
			}
			set
			{
				roomList.SelectedIndex = value;
			}
		}
	}
}
