/*
 * Drives the layout dialogs through reflection: private controls are fetched by field name,
 * private click handlers are invoked directly, and Windows Forms timers fill nested dialogs and
 * answer message boxes from within the dialog's own message loop. Each test builds rooms in a
 * fresh temporary graphics folder, shows a dialog with Show so that the scripted steps run once it
 * appears, and then checks the room, the layout index or the mapping file the dialog left behind.
 * A timer must be started before the modal call that opens the dialog it serves, since that call
 * does not return until the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Elrofen.Layout;
using Elrofen.Layouts;
using Elrofen.Layouts.UI;
using NUnit.Framework;

namespace Elrofen.Tests
{
    /// <summary>
    /// Opens the layout dialogs (Windows Forms, under xvfb), fills their fields once shown, presses
    /// their buttons and reads back what they return. Message boxes, which block under Mono, are
    /// answered by a timer that the test starts; every dialog is closed after 5 s at the latest.
    /// </summary>
    [TestFixture]
    public class LayoutFormTests
    {
        /// <summary>
        /// Made anew for each test, so files one test writes, such as the mapping file, never reach
        /// another.
        /// </summary>
        string graphics;
        /// <summary>
        /// Only a path: Init does not create the file, and the per-seat mapping test relies on that
        /// to show nothing was written.
        /// </summary>
        string mapFile;

        [SetUp]
        public void Init()
        {
            // The Guid gives every test its own folder, even when runs overlap.
            graphics = Path.Combine(Path.GetTempPath(), "layoutforms" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(graphics);
            // An 8x8 room.bmp gives the PictureName that NewRoom sets a real file in the graphics
            // folder.
            using (Bitmap picture = new Bitmap(8, 8))
            {
                picture.Save(Path.Combine(graphics, "room.bmp"), ImageFormat.Bmp);
            }
            mapFile = Path.Combine(graphics, "micmap.txt");
        }

        [TearDown]
        public void Cleanup()
        {
            // Deleted recursively, so the subfolder and extra pictures that the browse test adds
            // go too.
            Directory.Delete(graphics, true);
        }

        /// <summary>
        /// Reads a private instance field, usually a designer control. If no field has that name,
        /// GetField returns null and the call throws NullReferenceException, so a renamed control
        /// fails here.
        /// </summary>
        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        static void Click(Form form, string button)
        {
            // PerformClick raises the Click event synchronously, so validation and any message box
            // happen before this returns.
            Field<Button>(form, button).PerformClick();
        }

        /// <summary>
        /// Shows the dialog, runs whenShown inside its message loop, and closes it after 5 s.
        /// </summary>
        static DialogResult Show(Form form, Action whenShown)
        {
            // After 5 s every open form, message boxes included, is closed. This ends ShowDialog,
            // so a stuck test fails instead of hanging.
            Timer limit = new Timer { Interval = 5000 };
            limit.Tick += (s, e) => { limit.Stop(); foreach (Form open in Application.OpenForms.Cast<Form>().ToArray()) open.Close(); };
            // Shown fires once the modal loop is running, so whenShown can click buttons whose
            // message boxes or nested dialogs need that loop.
            form.Shown += (s, e) => whenShown();
            limit.Start();
            // Returns the DialogResult that a clicked button set, or Cancel when the form is
            // closed without one, as the limit timer does.
            try { return form.ShowDialog(); }
            finally { limit.Stop(); limit.Dispose(); }
        }

        /// <summary>
        /// Answers each message box that opens while the returned timer runs, and lists their texts.
        /// </summary>
        static Timer AnswerMessageBoxes(DialogResult answer, List<string> shown)
        {
            // A Windows Forms timer ticks on the UI thread, every 50 ms, and only while a message
            // loop pumps, such as a dialog's or a message box's own.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                {
                    // Matched by type name. The DialogResult check records each box once, even if
                    // it is still open on the next tick.
                    if (open.GetType().Name.Contains("MessageBox") && open.DialogResult == DialogResult.None)
                    {
                        shown.Add(open.Text);
                        // Setting DialogResult on a modal form closes it, and its Show call
                        // returns this answer.
                        open.DialogResult = answer;
                    }
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// The seats are empty Seat objects, and the picture name points at the file made in Init.
        /// </summary>
        RoomExt NewRoom(string name, int seats)
        {
            RoomExt room = new RoomExt();
            room.Name = name;
            room.PictureName = "room.bmp";
            for (int i = 0; i < seats; i++)
            {
                room.AddSeat(new Seat());
            }
            return room;
        }

        EditLayoutForm EditForm(EditLayoutMode mode, Room[] rooms, string[] micSystems)
        {
            // Supplies the shared constructor arguments: the temp graphics folder, the mapping
            // file path and the string "Elrofen", with both flags passed as true.
            return new EditLayoutForm(graphics, true, true, mode, rooms, mapFile, "Elrofen", micSystems);
        }

        [Test]
        public void EditLayoutFormWritesItsFieldsIntoTheRoom()
        {
            RoomExt room = NewRoom("Hall", 120);
            room.Chairman = 10;
            EditLayoutForm form = EditForm(EditLayoutMode.Edit, new Room[] { room }, new[] { "Bosch", "Shure" });
            form.Room = room;

            DialogResult result = Show(form, () =>
            {
                Field<TextBox>(form, "textBoxName").Text = "Council";
                Field<NumericUpDown>(form, "_numericMaxPresetValue").Value = 3;
                Field<CheckBox>(form, "checkBoxWide").Checked = true;
                Field<NumericUpDown>(form, "numericUpDownWide").Value = 7;
                // Per the assertions below, this field sets Chairman, moving it from 10 to 40.
                Field<NumericUpDown>(form, "numericUpDown2").Value = 40;
                // Index 2 of a two-system list; the test expects MicSystemIndex 1, so the combo's
                // index runs one above it.
                Field<ComboBox>(form, "cbMicSys").SelectedIndex = 2;
                Field<CheckBox>(form, "checkBox_mappingTable").Checked = true;
                // With the local table chosen, MicMapping must come out true and MicMappingGlobal
                // false.
                Field<RadioButton>(form, "_radioButtonLocalMappingTable").Checked = true;
                Field<CheckBox>(form, "chkBoxShowCaptions").Checked = true;
                Field<NumericUpDown>(form, "_numericSeatWidth").Value = 60;
                Field<NumericUpDown>(form, "_numericSeatHeight").Value = 30;
                Field<CheckBox>(form, "chkShowDropShadow").Checked = true;
                // button1 is the OK button; with valid fields the dialog closes with OK.
                Click(form, "button1");
            });

            Assert.AreEqual(DialogResult.OK, result);
            RoomExt edited = form.Room;
            // The form edits the room it was given in place, so no copy comes back.
            Assert.AreSame(room, edited);
            Assert.AreEqual("Council", edited.Name);
            Assert.AreEqual(120, edited.NumberOfSeats);
            Assert.AreEqual(3, edited.NumCameras);
            Assert.AreEqual("room.bmp", edited.PictureName);
            Assert.IsTrue(edited.WideshotOn);
            Assert.AreEqual(7, edited.Wideshot);
            Assert.AreEqual(40, edited.Chairman);
            Assert.IsTrue(edited.MicMapping);
            Assert.IsFalse(edited.MicMappingGlobal);
            Assert.IsTrue(edited.ShowCaption);
            Assert.AreEqual(60, edited.SeatsWidth);
            Assert.AreEqual(30, edited.SeatsHeight);
            Assert.IsTrue(edited.DropShadow);
            Assert.AreEqual(1, edited.MicSystemIndex);
        }

        [Test]
        public void NewLayoutNeedsAFreeNameAndTakesSeatsButNoMicSystem()
        {
            Room[] rooms = { NewRoom("Hall", 1) };
            EditLayoutForm form = EditForm(EditLayoutMode.New, rooms, new[] { "Bosch", "Shure" });
            form.Room = new RoomExt { PictureName = "room.bmp" };
            List<string> messages = new List<string>();
            // Started before Show so that it answers the message boxes that the first two clicks
            // raise.
            Timer answer = AnswerMessageBoxes(DialogResult.OK, messages);
            bool stayedOpen = false;
            int micSystems = 0;

            DialogResult result = Show(form, () =>
            {
                TextBox name = Field<TextBox>(form, "textBoxName");
                name.Text = "";
                // An empty name is refused with a message box.
                Click(form, "button1");
                name.Text = "Hall";
                // Hall is already a name in rooms, so this is refused too and the dialog stays
                // open.
                Click(form, "button1");
                stayedOpen = form.DialogResult == DialogResult.None;
                name.Text = "Court";
                Field<NumericUpDown>(form, "numericUpDown1").Value = 25;
                // In New mode the test expects a single entry here and MicSystemIndex -1, although
                // two systems were passed.
                micSystems = Field<ComboBox>(form, "cbMicSys").Items.Count;
                Click(form, "button1");
            });
            answer.Dispose();

            Assert.AreEqual(DialogResult.OK, result);
            Assert.IsTrue(stayedOpen);
            Assert.AreEqual(2, messages.Count);
            Assert.AreEqual("Court", form.Room.Name);
            Assert.AreEqual(25, form.Room.NumberOfSeats);
            Assert.AreEqual(1, micSystems);
            Assert.AreEqual(-1, form.Room.MicSystemIndex);
        }

        /// <summary>
        /// Picks a file with the form's browse button, pressing its file dialog's open button. Mono's
        /// dialog hangs when closed while it still draws the pictures' thumbnails, hence the wait.
        /// </summary>
        void Browse(EditLayoutForm form, string file)
        {
            // The file dialog opens on this name, so pressing its accept button picks the file.
            Field<OpenFileDialog>(form, "openFileDialog1").FileName = file;
            Timer pick = new Timer { Interval = 500 };
            pick.Tick += (s, e) =>
            {
                // Any open form other than the layout form is taken to be the file dialog.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open != form);
                if (dialog == null) return;
                // Stopped first, so the click is not repeated on a later tick.
                pick.Stop();
                ((Button)dialog.AcceptButton).PerformClick();
            };
            pick.Start();
            // The browse handler is private. Invoking it runs the modal file dialog, which blocks
            // until the timer presses its accept button.
            MethodInfo browse = typeof(EditLayoutForm).GetMethod("btnBrowse_Click", BindingFlags.NonPublic | BindingFlags.Instance);
            browse.Invoke(form, new object[] { null, null });
            pick.Dispose();
        }

        [Test]
        public void BrowsedPictureFromTheGraphicsFolderIsTakenAndOneOfATakenNameLeftOut()
        {
            string other = Path.Combine(graphics, "other");
            Directory.CreateDirectory(other);
            using (Bitmap picture = new Bitmap(8, 8))
            {
                picture.Save(Path.Combine(other, "room.bmp"), ImageFormat.Bmp);
                picture.Save(Path.Combine(graphics, "blue.bmp"), ImageFormat.Bmp);
            }
            RoomExt room = NewRoom("Hall", 3);
            // Built directly, with the folder path ending in a separator and no mic systems,
            // unlike EditForm.
            EditLayoutForm form = new EditLayoutForm(graphics + Path.DirectorySeparatorChar, true, true, EditLayoutMode.Edit, new Room[] { room }, mapFile, "Elrofen", null);
            form.Room = room;

            // First a subfolder file with the same name as the graphics folder's room.bmp, then a
            // file directly in that folder, which the assertion expects as the new picture name.
            Browse(form, Path.Combine(other, "room.bmp"));
            Browse(form, Path.Combine(graphics, "blue.bmp"));

            Assert.AreEqual("blue.bmp", form.Room.PictureName);
            form.Dispose();
        }

        /// <summary>
        /// Opens the mic mapping table from the form's link, types ids into it (null empties a
        /// cell) and presses OK.
        /// </summary>
        void EditMicMapping(EditLayoutForm form, bool global, int?[] typed)
        {
            Field<RadioButton>(form, global ? "_radioButtonGlobalMappingTable" : "_radioButtonLocalMappingTable").Checked = true;
            Timer fill = new Timer { Interval = 50 };
            fill.Tick += (s, e) =>
            {
                // Polls until the modal MicMapForm that the link opens is showing, then fills it
                // from within its loop.
                MicMapForm map = Application.OpenForms.OfType<MicMapForm>().FirstOrDefault();
                if (map == null) return;
                fill.Stop();
                DataGridView grid = Field<DataGridView>(map, "grid");
                for (int i = 0; i < typed.Length; i++)
                {
                    // Column 1 holds the ids, one row per seat in order; a null value empties the
                    // cell.
                    grid.Rows[i].Cells[1].Value = typed[i];
                }
                Click(map, "okButton");
            };
            fill.Start();
            // The handler returns only after okButton has closed the mapping dialog.
            MethodInfo link = typeof(EditLayoutForm).GetMethod("linkTable_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance);
            link.Invoke(form, new object[] { null, null });
            fill.Dispose();
        }

        [Test]
        public void MicMappingPerSeatGoesToTheSeatsAndAnEmptiedCellKeepsItsId()
        {
            RoomExt room = NewRoom("Hall", 3);
            // getSeat counts from 1 here: seat 2 is the second row, as the expected 11, 202, 13
            // shows.
            room.getSeat(2).MappingId = 202;
            EditLayoutForm form = EditForm(EditLayoutMode.Edit, new Room[] { room }, null);
            form.Room = room;

            // The layout form is closed without OK; the table's own OK has already applied the
            // mapping.
            Show(form, () => { EditMicMapping(form, false, new int?[] { 11, null, 13 }); form.Close(); });

            Assert.AreEqual(new[] { 11, 202, 13 }, room.SeatArray.Cast<Seat>().Select(seat => seat.MappingId).ToArray());
            // Local mapping writes only to the seats, never to the map file.
            Assert.IsFalse(File.Exists(mapFile));
        }

        [Test]
        public void MicMappingGlobalGoesToTheFile()
        {
            // Initial file contents that the typed ids must replace.
            File.WriteAllLines(mapFile, new[] { "5", "", "6" });
            RoomExt room = NewRoom("Hall", 3);
            EditLayoutForm form = EditForm(EditLayoutMode.Edit, new Room[] { room }, null);
            form.Room = room;

            Show(form, () => { EditMicMapping(form, true, new int?[] { 7, 8 }); form.Close(); });

            // Only the two typed ids remain in the file.
            Assert.AreEqual(new[] { "7", "8" }, File.ReadAllLines(mapFile));
            // When the table is global, the seats keep their default id of -1.
            Assert.AreEqual(-1, room.getSeat(1).MappingId);
        }

        Room[] ListedRooms()
        {
            // Court has Id 4 but list index 1, so a test can tell an Id from an index.
            Room[] rooms = { new Room { Id = 1, Name = "Hall" }, new Room { Id = 4, Name = "Court", NumberOfSeats = 12 } };
            foreach (Room room in rooms)
            {
                room.Picture = new Bitmap(4, 4);
            }
            return rooms;
        }

        [Test]
        public void CopyLayoutNeedsANewNonEmptyName()
        {
            // With 4, Court's Id, the test expects Court preselected: its name prefilled and
            // RoomIndex 1.
            ExistingLayoutForm form = new ExistingLayoutForm(ListedRooms(), graphics, true, 4);
            List<string> messages = new List<string>();
            Timer answer = AnswerMessageBoxes(DialogResult.OK, messages);
            string prefilled = null;
            bool stayedOpen = false;

            DialogResult result = Show(form, () =>
            {
                TextBox name = Field<TextBox>(form, "txtLayoutName");
                prefilled = name.Text;
                // The prefilled name is Court's own and is refused, as is the empty name next,
                // which makes two message boxes.
                Click(form, "cmdOK");
                name.Text = "";
                Click(form, "cmdOK");
                stayedOpen = form.DialogResult == DialogResult.None;
                name.Text = "Court 2";
                Click(form, "cmdOK");
            });
            answer.Dispose();

            Assert.AreEqual(DialogResult.OK, result);
            Assert.AreEqual("Court", prefilled);
            Assert.IsTrue(stayedOpen);
            Assert.AreEqual(2, messages.Count);
            Assert.AreEqual(1, form.RoomIndex);
            Assert.AreEqual("Court 2", form.LayoutName);
        }

        [Test]
        public void LayoutIconsStayWithTheirRoomsAfterAMissingPicture()
        {
            // The middle room names a picture that is not in the graphics folder and has no
            // bitmap.
            Room[] rooms = { new Room { Id = 1, Name = "Hall" }, new Room { Id = 2, Name = "Court", PictureName = "missing.bmp" }, new Room { Id = 3, Name = "Annex" } };
            rooms[0].Picture = new Bitmap(4, 4);
            Bitmap blue = new Bitmap(4, 4);
            using (Graphics g = Graphics.FromImage(blue)) g.Clear(Color.Blue);
            rooms[2].Picture = blue;
            List<string> messages = new List<string>();
            // Started before the constructor, which shows the message box about the missing
            // picture while it builds the list.
            Timer answer = AnswerMessageBoxes(DialogResult.OK, messages);

            ExistingLayoutForm form = new ExistingLayoutForm(rooms, graphics, false, 1);
            answer.Dispose();

            ListView list = Field<ListView>(Field<ExistingLayoutsControl>(form, "cmcLayout"), "lvRooms");
            Assert.AreEqual(1, messages.Count);
            // The room whose picture is missing gets no icon.
            Assert.AreEqual(-1, list.Items[1].ImageIndex);
            // The third room's icon must come from its blue picture; a shifted index would show
            // another room's icon.
            Bitmap third = (Bitmap)list.LargeImageList.Images[list.Items[2].ImageIndex];
            Assert.AreEqual(Color.Blue.ToArgb(), third.GetPixel(32, 32).ToArgb());
            form.Dispose();
        }

        [TestCase(DialogResult.Yes, DialogResult.OK)]
        [TestCase(DialogResult.No, DialogResult.Cancel)]
        public void DeleteLayoutAsksFirst(DialogResult answer, DialogResult expected)
        {
            // Built with false, as in the delete case, before RoomIndex is set to 1 inside the
            // dialog.
            ExistingLayoutForm form = new ExistingLayoutForm(ListedRooms(), graphics, false, 1);
            List<string> messages = new List<string>();
            // Gives the single confirmation box its answer: Yes must close the form with OK, and
            // No with Cancel.
            Timer answering = AnswerMessageBoxes(answer, messages);

            DialogResult result = Show(form, () =>
            {
                form.RoomIndex = 1;
                Click(form, "cmdOK");
            });
            answering.Dispose();

            Assert.AreEqual(expected, result);
            Assert.AreEqual(1, messages.Count);
            // The chosen index stays the same whichever answer was given.
            Assert.AreEqual(1, form.RoomIndex);
        }
    }
}
