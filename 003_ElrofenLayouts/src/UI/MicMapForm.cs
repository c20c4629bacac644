using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Elrofen.Layout
{
    /// <summary>
    /// Table of microphone ids, one row per seat: the seat's number in the layout (from 1) and its
    /// mic id. Only the global table may gain or lose rows; a layout's table keeps one per seat.
    /// </summary>
    public class MicMapForm : Form
    {
        private DataGridView grid = new DataGridView();
        private Button okButton = new Button();
        private Button cancelButton = new Button();
        private List<int> _ids = new List<int>();
        private bool _global;

        public MicMapForm(string mappingText, string layoutID, string micIdText, bool global)
        {
            Text = mappingText;
            _global = global;
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = grid.AllowUserToDeleteRows = global;
            grid.Columns.Add("layoutID", layoutID);
            grid.Columns.Add("micID", micIdText);
            grid.Columns[0].ReadOnly = true;
            grid.Columns[1].ValueType = typeof(int);

            okButton.Text = "OK";
            okButton.Dock = DockStyle.Right;
            okButton.Click += new EventHandler(okButton_Click);
            cancelButton.Text = "Cancel";
            cancelButton.Dock = DockStyle.Right;
            cancelButton.DialogResult = DialogResult.Cancel;
            Panel buttons = new Panel();
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 30;
            buttons.Controls.Add(okButton);
            buttons.Controls.Add(cancelButton);

            Controls.Add(grid);
            Controls.Add(buttons);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// The mic ids in row order; OK reads them back from the table.
        /// </summary>
        public List<int> IDs
        {
            get { return _ids; }
            set
            {
                _ids = value;
                grid.Rows.Clear();
                for (int i = 0; i < value.Count; i++)
                {
                    grid.Rows.Add(i + 1, value[i]);
                }
            }
        }

        void okButton_Click(object sender, EventArgs e)
        {
            List<int> ids = new List<int>();
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (!row.IsNewRow && row.Cells[1].Value is int id)
                {
                    ids.Add(id);
                }
                else if (!_global)
                {
                    // A layout's row stands for its seat: an emptied cell keeps the seat's id.
                    ids.Add(_ids[row.Index]);
                }
            }
            _ids = ids;
            DialogResult = DialogResult.OK;
        }
    }
}
