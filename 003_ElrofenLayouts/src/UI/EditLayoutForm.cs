/*
 * Runs a modal dialog for creating or editing a room layout. The constructor checks that the
 * graphics folder exists, hides rows according to the mode and flags, and fills the microphone
 * system list. SetLanguage then swaps in the captions. The Room setter loads a RoomExt into the
 * controls, and the getter writes the control values back into that same object. Saving checks the
 * name and closes with OK, browsing copies a chosen picture into the graphics folder, and the
 * mapping link edits microphone IDs either in a file or on the room's seats through MicMapForm.
 * Both the getter and the local mapping path use the object last passed to the setter.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Elrofen.Layout;


namespace Elrofen.Layouts.UI
{
	public class EditLayoutForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// These captions are passed to MicMapForm when the mapping table is opened, and
		/// SetLanguage overwrites them.
		/// </summary>
		public string _layoutID = "Layout ID";
		public string _mappingText = "Enläggningstabell";
		public string MicIdText = "Mik ID";

        /// <summary>
        /// Pictures are loaded from this folder and copied into it, and the constructor throws if
        /// it does not exist.
        /// </summary>
        string _graphicsFolder;
        /// <summary>
        /// Holds only a file name, resolved against _graphicsFolder. It is set by the Room setter
        /// or by browsing and read by the getter.
        /// </summary>
        string _pictureName;
        /// <summary>
        /// The getter changes and returns this very instance, and the local mapping path reads and
        /// writes its SeatArray.
        /// </summary>
        RoomExt _room;
        EditLayoutMode _mode;
        Room[] _rooms;
        string _micMappingFile;
        string[] _micSystemList;
        string _cameraText;
        string _nameNotEmptyText;
        string _nameInUseText;
        string _title;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.NumericUpDown _numericMaxPresetValue;
        private System.Windows.Forms.PictureBox pictureBoxGraphic;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label lblTotalCameras;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.Label lblPicture;
        private System.Windows.Forms.Label lblTotalPresets;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.NumericUpDown numericUpDown2;
        private System.Windows.Forms.Label labelChair;
        private System.Windows.Forms.NumericUpDown numericUpDownWide;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.CheckBox checkBoxWide;
        private System.Windows.Forms.CheckBox checkBox_mappingTable;
        private System.Windows.Forms.LinkLabel linkTable;
        private System.Windows.Forms.CheckBox chkBoxShowCaptions;
        private System.Windows.Forms.NumericUpDown _numericSeatWidth;
        private System.Windows.Forms.NumericUpDown _numericSeatHeight;
        private System.Windows.Forms.Label lblDefaultPresetSize;
        private System.Windows.Forms.Label labelSeatSizeSeparator;
        private System.Windows.Forms.RadioButton _radioButtonGlobalMappingTable;
        private System.Windows.Forms.RadioButton _radioButtonLocalMappingTable;
        private System.Windows.Forms.GroupBox groupBoxMappingTable;
        private System.Windows.Forms.CheckBox chkShowDropShadow;
        private System.Windows.Forms.Label lblMicSys;
        private System.Windows.Forms.ComboBox cbMicSys;

        /// <summary>
        /// maxCameras replaces the camera spinner's designer maximum of 20, so with the default of
        /// 8 no more than 8 cameras can be chosen.
        /// </summary>
        public EditLayoutForm(string graphicsFolder, bool showWideshot, bool showChairman,
            EditLayoutMode mode, Room[] rooms, string micmappingfile, string titleElrofen, string[] micSystemList, int maxCameras = 8)
		{
            this.InitializeComponent();

            _cameraText = "Kamera";
            _nameNotEmptyText = "Du måste ange ett namn för layouten!";
            _nameInUseText = "Det finns redan layout med namnet!";
            _title = titleElrofen;

            _graphicsFolder = graphicsFolder;
           _mode = mode;

            if (!Directory.Exists(_graphicsFolder))
            {
                throw (new Exception("The Graphics folder does not exist: " + _graphicsFolder));
            }

            openFileDialog1.InitialDirectory = _graphicsFolder;

            // New mode, or no wideshot support, hides the wideshot, mapping table and chairman
            // rows together.
            if ((!showWideshot) || (_mode == EditLayoutMode.New))
            {
                this.checkBoxWide.Visible =
                    this.numericUpDownWide.Visible =
                    this.groupBoxMappingTable.Visible =
					this.checkBox_mappingTable.Visible = false;
                labelChair.Visible = false;
                numericUpDown2.Visible = false;
                // The height is multiplied before dividing so integer division keeps the ratio.
                // For example, a height of 500 gives 150000 / 468 = 320, whereas 300 / 468 alone
                // would be 0.
                this.Size = new Size(this.Size.Width, 300 * this.Size.Height / 468);
            }
           else if (!showChairman)
            {
                labelChair.Visible = false;
                numericUpDown2.Visible = false;
                this.Size = new Size(this.Size.Width, 439 * this.Size.Height / 468);
            }

            _rooms = rooms;
            _micMappingFile = micmappingfile;
            _numericMaxPresetValue.Maximum = maxCameras;
            // Index 0 is a placeholder meaning no change. Real systems start at index 1, which is
            // why the getter subtracts one and the setter adds one.
            cbMicSys.Items.Add("oförändrad");
            cbMicSys.SelectedIndex = 0;
            // The list is offered only when editing a layout, in the place of the hidden seat
            // count, and only when there is a real choice of two or more systems.
            if (_mode == EditLayoutMode.Edit && micSystemList != null && micSystemList.Length > 1)
            {
                cbMicSys.Visible = lblMicSys.Visible = true;
                _micSystemList = micSystemList;

                foreach (string micSystem in _micSystemList)
                {
                    cbMicSys.Items.Add(micSystem);
                }
            }
		}

		/// <summary>
		/// The combobox's first item already exists, having been added by the constructor, so
		/// Items[0] can be replaced here. In Edit mode the total presets row is hidden, and the
		/// microphone system row sits in its place at nearly the same height.
		/// </summary>
		public void SetLanguage(
			string EditLayout, string copyLayout, string NewLayout, 
			string layoutName, string totalPresets, string totalCameras, string layoutBackground, string browse, 
			string wideshotpreset, string chairmanPreset, string openImage, string graphicFiles, string fileNotFound, 
			string ok, string cancel, 
			string NameNotEmpty, string NameInUse,
			string layoutID, string mappingText, string MicID, string editMappingtable,
			string showcaptions, string defaultpresetsize,
			string micMapGlobal, string micMapLayout, string dropshadowperf,  string noChange, string microphoneAutomattion)
		{
			switch (_mode)
			{
				case EditLayoutMode.Edit:
					this.lblTotalPresets.Visible = this.numericUpDown1.Visible = false;
					this.Text = EditLayout; break;
				case EditLayoutMode.New:
					this.Text = NewLayout; break;
			}
			
			this.button2.Text = cancel;
			this.button1.Text = ok;
			this.labelName.Text = layoutName;
			this.lblTotalPresets.Text = totalPresets;
			this.lblTotalCameras.Text = totalCameras;
			this.lblPicture.Text = layoutBackground;
			this.btnBrowse.Text = browse + "...";
			this.checkBoxWide.Text = wideshotpreset;
			this.labelChair.Text = chairmanPreset;
			this.openFileDialog1.Title = openImage;
			this._nameNotEmptyText = NameNotEmpty;
			this._nameInUseText = NameInUse;
			this._layoutID = layoutID;
			this._mappingText = mappingText;
			this.MicIdText = MicID;
			this.linkTable.Text = editMappingtable;
			this.checkBox_mappingTable.Text = mappingText;
			// The part before the bar is the text shown to the user, and the part after it is the
			// pattern list that actually filters the files.
			this.openFileDialog1.Filter = graphicFiles + " (*.jpg, *.bmp)|*.jpg;*.bmp";
			this.chkBoxShowCaptions.Text = showcaptions;
			this.lblDefaultPresetSize.Text = defaultpresetsize;
			this._radioButtonGlobalMappingTable.Text = micMapGlobal;
			this._radioButtonLocalMappingTable.Text = micMapLayout;
			this.chkShowDropShadow.Text = dropshadowperf;
			this.cbMicSys.Items[0] = noChange;
            this.lblMicSys.Text = microphoneAutomattion;
		}

        /// <summary>
        /// Copies values between the controls and a RoomExt in both directions.
        /// </summary>
        public RoomExt Room
		{
			get
			{
				_room.Name = this.textBoxName.Text;
				_room.Chairman = (int) this.numericUpDown2.Value;
				_room.NumberOfSeats = (int)this.numericUpDown1.Value;
				_room.NumCameras = (int)this._numericMaxPresetValue.Value;
				_room.PictureName = _pictureName;
				_room.Wideshot = (int) this.numericUpDownWide.Value;
				_room.WideshotOn = this.checkBoxWide.Checked;
				_room.MicMapping = this.checkBox_mappingTable.Checked;
				_room.ShowCaption = this.chkBoxShowCaptions.Checked;
				_room.SeatsWidth = (int)_numericSeatWidth.Value;
				_room.SeatsHeight = (int)_numericSeatHeight.Value;
				_room.MicMappingGlobal = _radioButtonGlobalMappingTable.Checked;
                _room.DropShadow = chkShowDropShadow.Checked;
                // The placeholder at index 0 yields -1, and index 2 yields 1, which is the second
                // system in the list.
                _room.MicSystemIndex = cbMicSys.SelectedIndex - 1;

                return _room;
			}

			set
			{
				textBoxName.Text = value.Name;
				
				// Assigning a NumericUpDown.Value outside its range throws. The exception is
				// caught and logged, and the rest of this block is skipped. The seat count is set
				// first so that the wideshot maximum is raised before the wideshot value is
				// assigned.
				try
				{
					numericUpDown1.Value = value.NumberOfSeats;
					// An unchanged seat count raises no ValueChanged, so the maxima are set here too.
					numericUpDown1_ValueChanged(this, EventArgs.Empty);
					_numericMaxPresetValue.Value = value.NumCameras;
					numericUpDownWide.Value = value.Wideshot;
				}
				catch (Exception e)
				{
					Console.WriteLine(e.ToString());
				}
				
				checkBoxWide.Checked = value.WideshotOn;
				numericUpDown2.Value = value.Chairman;
                checkBox_mappingTable.Checked = value.MicMapping;
                // The two radio buttons share a group box, so checking the local one clears the
                // global one and the other way round.
                _radioButtonLocalMappingTable.Checked = !value.MicMappingGlobal;
				chkBoxShowCaptions.Checked = value.ShowCaption;
				_numericSeatWidth.Value = value.SeatsWidth;
				_numericSeatHeight.Value = value.SeatsHeight;
                chkShowDropShadow.Checked = value.DropShadow;
                _pictureName = value.PictureName;
				
                try
                {
                    // A missing or unreadable picture keeps whatever image was shown before and
                    // warns the user, but _pictureName still takes the new name.
                    this.pictureBoxGraphic.Image = Image.FromFile(_graphicsFolder + Path.DirectorySeparatorChar + value.PictureName);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Showing Exception - image = " +  value.PictureName + 
						" layoutId = " + value.Id.ToString() + " exception = " + e.Message);
                    MessageBox.Show(_cameraText + " " + 
                        value.PictureName +
                        " hittades inte och kunde inte läggas till i elrofenn.", _title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // With three systems Items.Count is 4, so a stored index of 3 would need item 4.
                // That fails the test, and the placeholder stays selected; a stored -1 selects the
                // placeholder.
                if (value.MicSystemIndex + 1 < cbMicSys.Items.Count)
                    cbMicSys.SelectedIndex = value.MicSystemIndex + 1;

                // Stored last so that the getter and the mapping link work on this instance.
                _room = value;
            }
		}
        /// <summary>
        /// The wideshot spinner starts disabled in the designer and is editable only while this box
        /// is checked.
        /// </summary>
        void checkBoxWide_CheckedChanged(object sender, 
			EventArgs e)
		{
			numericUpDownWide.Enabled = checkBoxWide.Checked;
		}
        /// <summary>
        /// The OK button has no DialogResult of its own, so a failed check leaves the dialog open.
        /// The name comparison is case-sensitive and runs only in New mode, so when editing, the
        /// layout's own name never collides with itself.
        /// </summary>
        void btnSave_Click(object sender, EventArgs e)
        {
            if (textBoxName.Text.Equals(string.Empty))
            {
                MessageBox.Show(_nameNotEmptyText, _title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                foreach (Room room in _rooms)
                {
                    if (_mode == EditLayoutMode.New && room.Name.Equals(textBoxName.Text))
                    {
                        MessageBox.Show(_nameInUseText, _title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }

                DialogResult = DialogResult.OK;
            }
        }

        void btnBrowse_Click(object sender, EventArgs e)
        {
            if (DialogResult.OK == openFileDialog1.ShowDialog())
            {
                FileInfo file = new FileInfo(openFileDialog1.FileName);
                // DirectoryName carries no trailing separator, so the folder path is trimmed to
                // match it before the comparison.
                DirectoryInfo folder = new DirectoryInfo(_graphicsFolder.TrimEnd(Path.DirectorySeparatorChar));

                try
                {
                    // A file picked from inside the graphics folder is used where it is, and any
                    // other file is copied in first.
                    if (!file.DirectoryName.Equals(folder.FullName, StringComparison.OrdinalIgnoreCase))
                    {
                        // overwrite is false, so a file of the same name already in the graphics
                        // folder makes CopyTo throw and the previous picture stays.
                        file = file.CopyTo(folder.FullName + Path.DirectorySeparatorChar + file.Name, false);
                    }

                    pictureBoxGraphic.Image = Image.FromFile(file.FullName);
                    // Only the bare name is kept, which works because the picture now lies in the
                    // graphics folder.
                    _pictureName = file.Name;
                }
                catch (Exception ex)
                {
                    // Failures are only logged. _pictureName is assigned last, so it keeps its
                    // previous value.
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Keeps the wideshot and chairman maxima equal to the seat count. With 120 seats, both can
        /// go up to 120, and NumericUpDown lowers a current value that is above the new maximum.
        /// </summary>
        void numericUpDown1_ValueChanged(object sender, EventArgs e)
        {
            numericUpDownWide.Maximum = numericUpDown2.Maximum = numericUpDown1.Value;
        }

        /// <summary>
        /// In global mode the IDs come from _micMappingFile, one integer per non-blank line. A
        /// missing file gives an empty list, and a line that is not an integer makes int.Parse
        /// throw out of the handler.
        /// </summary>
        void linkTable_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            List<int> ids = new List<int>();

            if (_radioButtonGlobalMappingTable.Checked)
            {
                if (File.Exists(_micMappingFile))
                {
                    using (StreamReader reader = new StreamReader(_micMappingFile))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (!line.Trim().Equals(string.Empty))
                            {
                                ids.Add(int.Parse(line.Trim()));
                            }
                        }
                    }
                }
            }
            else
            {
                // Seat order defines the list order, so entry i belongs to seat i.
                foreach (Seat seat in _room.SeatArray)
                {
                    ids.Add(seat.MappingId);
                }
            }

            // The last argument tells MicMapForm whether it is editing the global table.
            MicMapForm micMapForm = new MicMapForm(_mappingText, _layoutID, MicIdText, _radioButtonGlobalMappingTable.Checked);
            micMapForm.IDs = ids;

            if (micMapForm.ShowDialog() == DialogResult.OK)
            {
                if (_radioButtonGlobalMappingTable.Checked)
                {
                    // Overwrites the whole file in the same one-ID-per-line format that is read
                    // above.
                    using (StreamWriter writer = new StreamWriter(_micMappingFile))
                    {
                        foreach (int id in micMapForm.IDs)
                        {
                            writer.WriteLine(id.ToString());
                        }
                    }
                    return;
                }

                // Writes the IDs back by position in the same seat order they were read in, so the
                // returned list needs at least one entry per seat.
                int index = 0;
                foreach (Seat seat in _room.SeatArray)
                {
                    seat.MappingId = micMapForm.IDs[index];
                    index++;
                }
            }
        }

        /// <summary>
        /// Releases the component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control and sets its default values: 120 seats, 4 cameras, a seat size of
        /// 40 by 40 and global mapping checked. The Cancel button returns DialogResult.Cancel, and
        /// the OK button is the AcceptButton.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditLayoutForm));
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this._numericMaxPresetValue = new System.Windows.Forms.NumericUpDown();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.lblTotalCameras = new System.Windows.Forms.Label();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.lblPicture = new System.Windows.Forms.Label();
            this.lblTotalPresets = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.numericUpDown2 = new System.Windows.Forms.NumericUpDown();
            this.labelChair = new System.Windows.Forms.Label();
            this.numericUpDownWide = new System.Windows.Forms.NumericUpDown();
            this.pictureBoxGraphic = new System.Windows.Forms.PictureBox();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.checkBoxWide = new System.Windows.Forms.CheckBox();
            this.checkBox_mappingTable = new System.Windows.Forms.CheckBox();
            this.linkTable = new System.Windows.Forms.LinkLabel();
            this.chkBoxShowCaptions = new System.Windows.Forms.CheckBox();
            this._numericSeatWidth = new System.Windows.Forms.NumericUpDown();
            this._numericSeatHeight = new System.Windows.Forms.NumericUpDown();
            this.lblDefaultPresetSize = new System.Windows.Forms.Label();
            this.labelSeatSizeSeparator = new System.Windows.Forms.Label();
            this._radioButtonGlobalMappingTable = new System.Windows.Forms.RadioButton();
            this._radioButtonLocalMappingTable = new System.Windows.Forms.RadioButton();
            this.groupBoxMappingTable = new System.Windows.Forms.GroupBox();
            this.chkShowDropShadow = new System.Windows.Forms.CheckBox();
            this.lblMicSys = new System.Windows.Forms.Label();
            this.cbMicSys = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this._numericMaxPresetValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWide)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGraphic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numericSeatWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numericSeatHeight)).BeginInit();
            this.groupBoxMappingTable.SuspendLayout();
            this.SuspendLayout();
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(403, 484);
            this.button2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.button2.Name = StringLookup.cs(679777659);
            this.button2.Size = new System.Drawing.Size(149, 30);
            this.button2.TabIndex = 9;
            this.button2.Text = StringLookup.cs(679777611);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(245, 484);
            this.button1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.button1.Name = StringLookup.cs(679777624);
            this.button1.Size = new System.Drawing.Size(149, 30);
            this.button1.TabIndex = 8;
            this.button1.Text = StringLookup.cs(679777620);
            this.button1.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // _numericMaxPresetValue
            // 
            this._numericMaxPresetValue.Font = new System.Drawing.Font(StringLookup.cs(679777581), 9.75F, System.Drawing.FontStyle.Bold);
            this._numericMaxPresetValue.Location = new System.Drawing.Point(287, 121);
            this._numericMaxPresetValue.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._numericMaxPresetValue.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this._numericMaxPresetValue.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this._numericMaxPresetValue.Name = StringLookup.cs(679777544);
            this._numericMaxPresetValue.Size = new System.Drawing.Size(64, 26);
            this._numericMaxPresetValue.TabIndex = 3;
            this._numericMaxPresetValue.Value = new decimal(new int[] { 4, 0, 0, 0 });
            // 
            // btnBrowse
            // 
            this.btnBrowse.Font = new System.Drawing.Font(StringLookup.cs(679777581), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBrowse.Location = new System.Drawing.Point(244, 241);
            this.btnBrowse.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnBrowse.Name = StringLookup.cs(679777552);
            this.btnBrowse.Size = new System.Drawing.Size(149, 30);
            this.btnBrowse.TabIndex = 4;
            this.btnBrowse.Text = StringLookup.cs(679777789);
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // lblTotalCameras
            // 
            this.lblTotalCameras.Location = new System.Drawing.Point(16, 123);
            this.lblTotalCameras.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTotalCameras.Name = StringLookup.cs(679777741);
            this.lblTotalCameras.Size = new System.Drawing.Size(235, 20);
            this.lblTotalCameras.TabIndex = 14;
            this.lblTotalCameras.Text = StringLookup.cs(679777745);
            this.lblTotalCameras.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Font = new System.Drawing.Font(StringLookup.cs(679777581), 9.75F, System.Drawing.FontStyle.Bold);
            this.numericUpDown1.Location = new System.Drawing.Point(287, 82);
            this.numericUpDown1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.numericUpDown1.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numericUpDown1.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown1.Name = StringLookup.cs(679777701);
            this.numericUpDown1.Size = new System.Drawing.Size(64, 26);
            this.numericUpDown1.TabIndex = 2;
            this.numericUpDown1.Value = new decimal(new int[] { 120, 0, 0, 0 });
            this.numericUpDown1.ValueChanged += new System.EventHandler(this.numericUpDown1_ValueChanged);
            // 
            // lblPicture
            // 
            this.lblPicture.Location = new System.Drawing.Point(48, 231);
            this.lblPicture.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPicture.Name = StringLookup.cs(679777676);
            this.lblPicture.Size = new System.Drawing.Size(181, 49);
            this.lblPicture.TabIndex = 17;
            this.lblPicture.Text = StringLookup.cs(679777684);
            this.lblPicture.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTotalPresets
            // 
            this.lblTotalPresets.Location = new System.Drawing.Point(16, 85);
            this.lblTotalPresets.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTotalPresets.Name = StringLookup.cs(679778941);
            this.lblTotalPresets.Size = new System.Drawing.Size(235, 20);
            this.lblTotalPresets.TabIndex = 12;
            this.lblTotalPresets.Text = StringLookup.cs(679778894);
            this.lblTotalPresets.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(244, 25);
            this.textBoxName.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.textBoxName.MaxLength = 255;
            this.textBoxName.Name = StringLookup.cs(679778859);
            this.textBoxName.Size = new System.Drawing.Size(307, 22);
            this.textBoxName.TabIndex = 1;
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(16, 11);
            this.labelName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelName.Name = StringLookup.cs(679778864);
            this.labelName.Size = new System.Drawing.Size(220, 50);
            this.labelName.TabIndex = 11;
            this.labelName.Text = StringLookup.cs(679778818);
            this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericUpDown2
            // 
            this.numericUpDown2.Font = new System.Drawing.Font(StringLookup.cs(679777581), 9.75F, System.Drawing.FontStyle.Bold);
            this.numericUpDown2.Location = new System.Drawing.Point(287, 443);
            this.numericUpDown2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.numericUpDown2.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
            this.numericUpDown2.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown2.Name = StringLookup.cs(679778836);
            this.numericUpDown2.Size = new System.Drawing.Size(64, 26);
            this.numericUpDown2.TabIndex = 7;
            this.numericUpDown2.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // labelChair
            // 
            this.labelChair.Location = new System.Drawing.Point(16, 446);
            this.labelChair.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelChair.Name = StringLookup.cs(679779065);
            this.labelChair.Size = new System.Drawing.Size(235, 20);
            this.labelChair.TabIndex = 23;
            this.labelChair.Text = StringLookup.cs(679779018);
            this.labelChair.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericUpDownWide
            // 
            this.numericUpDownWide.Enabled = false;
            this.numericUpDownWide.Font = new System.Drawing.Font(StringLookup.cs(679777581), 9.75F, System.Drawing.FontStyle.Bold);
            this.numericUpDownWide.Location = new System.Drawing.Point(287, 405);
            this.numericUpDownWide.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.numericUpDownWide.Maximum = new decimal(new int[] { 400, 0, 0, 0 });
            this.numericUpDownWide.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownWide.Name = StringLookup.cs(679779024);
            this.numericUpDownWide.Size = new System.Drawing.Size(64, 26);
            this.numericUpDownWide.TabIndex = 6;
            this.numericUpDownWide.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // pictureBoxGraphic
            // 
            this.pictureBoxGraphic.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBoxGraphic.Image = ((System.Drawing.Image)(resources.GetObject(StringLookup.cs(679779000))));
            this.pictureBoxGraphic.Location = new System.Drawing.Point(401, 129);
            this.pictureBoxGraphic.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pictureBoxGraphic.Name = StringLookup.cs(679778951);
            this.pictureBoxGraphic.Size = new System.Drawing.Size(148, 141);
            this.pictureBoxGraphic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxGraphic.TabIndex = 18;
            this.pictureBoxGraphic.TabStop = false;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.RestoreDirectory = true;
            // 
            // checkBoxWide
            // 
            this.checkBoxWide.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxWide.Location = new System.Drawing.Point(16, 407);
            this.checkBoxWide.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxWide.Name = StringLookup.cs(679779168);
            this.checkBoxWide.Size = new System.Drawing.Size(263, 23);
            this.checkBoxWide.TabIndex = 5;
            this.checkBoxWide.Text = StringLookup.cs(679779189);
            this.checkBoxWide.UseVisualStyleBackColor = true;
            this.checkBoxWide.CheckedChanged += new System.EventHandler(this.checkBoxWide_CheckedChanged);
            // 
            // checkBox_mappingTable
            // 
            this.checkBox_mappingTable.AutoSize = true;
            this.checkBox_mappingTable.Location = new System.Drawing.Point(24, 287);
            this.checkBox_mappingTable.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBox_mappingTable.Name = StringLookup.cs(679779163);
            this.checkBox_mappingTable.Size = new System.Drawing.Size(146, 20);
            this.checkBox_mappingTable.TabIndex = 25;
            this.checkBox_mappingTable.Text = StringLookup.cs(679779104);
            this.checkBox_mappingTable.UseVisualStyleBackColor = true;
            // 
            // linkTable
            // 
            this.linkTable.AutoSize = true;
            this.linkTable.Location = new System.Drawing.Point(24, 68);
            this.linkTable.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.linkTable.Name = StringLookup.cs(679779081);
            this.linkTable.Size = new System.Drawing.Size(140, 16);
            this.linkTable.TabIndex = 26;
            this.linkTable.TabStop = true;
            this.linkTable.Text = StringLookup.cs(679779089);
            this.linkTable.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkTable_LinkClicked);
            // 
            // chkBoxShowCaptions
            // 
            this.chkBoxShowCaptions.AutoSize = true;
            this.chkBoxShowCaptions.Location = new System.Drawing.Point(20, 161);
            this.chkBoxShowCaptions.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.chkBoxShowCaptions.Name = StringLookup.cs(679779326);
            this.chkBoxShowCaptions.Size = new System.Drawing.Size(116, 20);
            this.chkBoxShowCaptions.TabIndex = 27;
            this.chkBoxShowCaptions.Text = StringLookup.cs(679779288);
            this.chkBoxShowCaptions.UseVisualStyleBackColor = true;
            // 
            // _numericSeatWidth
            // 
            this._numericSeatWidth.Location = new System.Drawing.Point(264, 201);
            this._numericSeatWidth.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._numericSeatWidth.Minimum = new decimal(new int[] { 5, 0, 0, 0 });
            this._numericSeatWidth.Name = StringLookup.cs(679779244);
            this._numericSeatWidth.Size = new System.Drawing.Size(51, 22);
            this._numericSeatWidth.TabIndex = 28;
            this._numericSeatWidth.Value = new decimal(new int[] { 40, 0, 0, 0 });
            // 
            // _numericSeatHeight
            // 
            this._numericSeatHeight.Location = new System.Drawing.Point(341, 201);
            this._numericSeatHeight.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._numericSeatHeight.Name = StringLookup.cs(679779253);
            this._numericSeatHeight.Size = new System.Drawing.Size(51, 22);
            this._numericSeatHeight.TabIndex = 29;
            this._numericSeatHeight.Value = new decimal(new int[] { 40, 0, 0, 0 });
            // 
            // lblDefaultPresetSize
            // 
            this.lblDefaultPresetSize.Location = new System.Drawing.Point(16, 197);
            this.lblDefaultPresetSize.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblDefaultPresetSize.Name = StringLookup.cs(679779231);
            this.lblDefaultPresetSize.Size = new System.Drawing.Size(239, 28);
            this.lblDefaultPresetSize.TabIndex = 30;
            this.lblDefaultPresetSize.Text = StringLookup.cs(679778400);
            this.lblDefaultPresetSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelSeatSizeSeparator
            // 
            this.labelSeatSizeSeparator.AutoSize = true;
            this.labelSeatSizeSeparator.Location = new System.Drawing.Point(320, 204);
            this.labelSeatSizeSeparator.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelSeatSizeSeparator.Name = StringLookup.cs(679778378);
            this.labelSeatSizeSeparator.Size = new System.Drawing.Size(13, 16);
            this.labelSeatSizeSeparator.TabIndex = 31;
            this.labelSeatSizeSeparator.Text = StringLookup.cs(679778375);
            // 
            // _radioButtonGlobalMappingTable
            // 
            this._radioButtonGlobalMappingTable.AutoSize = true;
            this._radioButtonGlobalMappingTable.Checked = true;
            this._radioButtonGlobalMappingTable.Location = new System.Drawing.Point(28, 33);
            this._radioButtonGlobalMappingTable.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._radioButtonGlobalMappingTable.Name = StringLookup.cs(679778399);
            this._radioButtonGlobalMappingTable.Size = new System.Drawing.Size(98, 20);
            this._radioButtonGlobalMappingTable.TabIndex = 32;
            this._radioButtonGlobalMappingTable.TabStop = true;
            this._radioButtonGlobalMappingTable.Text = StringLookup.cs(679778343);
            this._radioButtonGlobalMappingTable.UseVisualStyleBackColor = true;
            // 
            // _radioButtonLocalMappingTable
            // 
            this._radioButtonLocalMappingTable.AutoSize = true;
            this._radioButtonLocalMappingTable.Location = new System.Drawing.Point(248, 33);
            this._radioButtonLocalMappingTable.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._radioButtonLocalMappingTable.Name = StringLookup.cs(679778312);
            this._radioButtonLocalMappingTable.Size = new System.Drawing.Size(98, 20);
            this._radioButtonLocalMappingTable.TabIndex = 33;
            this._radioButtonLocalMappingTable.Text = StringLookup.cs(679778320);
            this._radioButtonLocalMappingTable.UseVisualStyleBackColor = true;
            // 
            // groupBoxMappingTable
            // 
            this.groupBoxMappingTable.Controls.Add(this._radioButtonGlobalMappingTable);
            this.groupBoxMappingTable.Controls.Add(this._radioButtonLocalMappingTable);
            this.groupBoxMappingTable.Controls.Add(this.linkTable);
            this.groupBoxMappingTable.Location = new System.Drawing.Point(16, 290);
            this.groupBoxMappingTable.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxMappingTable.Name = StringLookup.cs(679778529);
            this.groupBoxMappingTable.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxMappingTable.Size = new System.Drawing.Size(535, 95);
            this.groupBoxMappingTable.TabIndex = 34;
            this.groupBoxMappingTable.TabStop = false;
            // 
            // chkShowDropShadow
            // 
            this.chkShowDropShadow.AutoSize = true;
            this.chkShowDropShadow.Location = new System.Drawing.Point(187, 161);
            this.chkShowDropShadow.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.chkShowDropShadow.Name = StringLookup.cs(679778550);
            this.chkShowDropShadow.Size = new System.Drawing.Size(195, 20);
            this.chkShowDropShadow.TabIndex = 35;
            this.chkShowDropShadow.Text = StringLookup.cs(679778527);
            this.chkShowDropShadow.UseVisualStyleBackColor = true;
            // 
            // lblMicSys
            // 
            this.lblMicSys.Location = new System.Drawing.Point(16, 90);
            this.lblMicSys.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblMicSys.Name = StringLookup.cs(679778494);
            this.lblMicSys.Size = new System.Drawing.Size(235, 20);
            this.lblMicSys.TabIndex = 36;
            this.lblMicSys.Text = StringLookup.cs(679778435);
            this.lblMicSys.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblMicSys.Visible = false;
            // 
            // cbMicSys
            // 
            this.cbMicSys.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMicSys.FormattingEnabled = true;
            this.cbMicSys.Location = new System.Drawing.Point(287, 84);
            this.cbMicSys.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cbMicSys.Name = StringLookup.cs(679778667);
            this.cbMicSys.Size = new System.Drawing.Size(263, 24);
            this.cbMicSys.TabIndex = 37;
            this.cbMicSys.Visible = false;
            // 
            // EditLayoutForm
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(567, 528);
            this.Controls.Add(this.checkBox_mappingTable);
            this.Controls.Add(this.groupBoxMappingTable);
            this.Controls.Add(this.labelSeatSizeSeparator);
            this.Controls.Add(this.lblDefaultPresetSize);
            this.Controls.Add(this._numericSeatHeight);
            this.Controls.Add(this._numericSeatWidth);
            this.Controls.Add(this.chkBoxShowCaptions);
            this.Controls.Add(this.checkBoxWide);
            this.Controls.Add(this.numericUpDown2);
            this.Controls.Add(this.labelChair);
            this.Controls.Add(this.numericUpDownWide);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this._numericMaxPresetValue);
            this.Controls.Add(this.pictureBoxGraphic);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.lblTotalCameras);
            this.Controls.Add(this.numericUpDown1);
            this.Controls.Add(this.lblPicture);
            this.Controls.Add(this.lblTotalPresets);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.chkShowDropShadow);
            this.Controls.Add(this.lblMicSys);
            this.Controls.Add(this.cbMicSys);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringLookup.cs(679778676);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = StringLookup.cs(679778649);
            ((System.ComponentModel.ISupportInitialize)(this._numericMaxPresetValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWide)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGraphic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numericSeatWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numericSeatHeight)).EndInit();
            this.groupBoxMappingTable.ResumeLayout(false);
            this.groupBoxMappingTable.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
