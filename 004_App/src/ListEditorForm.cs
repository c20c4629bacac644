using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

public sealed class ListEditorForm : Form // Dialog for editing a list of strings
{
  private IContainer components = null;// Container for components
  private ListView itemsListView;// ListView control
  private Button addButton;
  private Button removeButton;
  private Button okButton;
  private Button cancelButton;
  private Label titleLabel;
  private Button moveDownButton, moveUpButton;
  private List<string> items = new List<string>();// List to store the items
  public ListEditorForm() // Constructor
  {
    InitializeComponent();// Initialize the component
  }
  public List<string> GetItems()
  {
    return items;
  }// getter of the List
  /// <summary>
  /// Keeps the caller's list, not a copy; OK clears and refills that same object, while Cancel
  /// leaves it untouched.
  /// </summary>
  public void SetItems(List<string> list) // setter of the List
  {
    items = list;
    itemsListView.Items.Clear();
    // display the items in the ListView
    foreach (string j in items)
    {
      itemsListView.Items.Add(j);
    }
  }
  void RemoveButton_Click(object sender, System.EventArgs e)
  {
    foreach (ListViewItem j in this.itemsListView.SelectedItems)
    {
      j.Remove();// remove selected items
    }
  }
  void CancelButton_Click(object sender, System.EventArgs e)
  {
    Close();// close the dialog
  }
  /// <summary>
  /// Runs before okButton's DialogResult closes the form; copies entries, including in-place
  /// renames, in ListView order.
  /// </summary>
  void OkButton_Click(object sender, System.EventArgs e)
  {
    GetItems().Clear();// clear the old list
    foreach (ListViewItem i in this.itemsListView.Items)  // get items in the ListView.
    {
      GetItems().Add(i.Text);
    }
  }

  void MoveDownButton_Click(object sender, System.EventArgs e)  // Move the selected item down.
  {
    if (itemsListView.SelectedIndices.Count == 0) return;
    int first = itemsListView.SelectedIndices[0];
    if (first != -1 && first + 1 < itemsListView.Items.Count)//if the SelectedItem isnt the last, and -1 index (null)
    {
      string firstStr = itemsListView.Items[first].Text,
        nextStr = itemsListView.Items[first + 1].Text; //first string, second string
      // Removal shortens the list, so inserting at first + 1 lands after the old neighbour:
      // [A,B,C] with A selected becomes [B,A,C].
      itemsListView.Items.Remove(itemsListView.Items[first]);//remove the first string
      itemsListView.Items.Insert(first + 1, firstStr); //insert the first string in the next of the index
      // The inserted item is new, so reselecting it lets repeated clicks keep moving it.
      itemsListView.Items[first + 1].Selected = true; //set the OldIndex + 1 element as selected
    }
  }
  protected override void Dispose(bool disposing) // Dispose resources
  {
    if (disposing && components != null)
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }
  void InitializeComponent()// Initialize the component
  {
    // Initialize the controls
    itemsListView = new ListView();
    addButton = new Button();
    removeButton = new Button();
    okButton = new Button();
    cancelButton = new Button();
    titleLabel = new Label();
    moveDownButton = new Button();
    moveUpButton = new Button();
    SuspendLayout();
    // Initialize the ListView
    itemsListView.FullRowSelect = true;
    itemsListView.HideSelection = false;
    itemsListView.LabelEdit = true;
    itemsListView.Location = new System.Drawing.Point(13, 37);
    itemsListView.Margin = new Padding(5);
    itemsListView.MultiSelect = false;
    itemsListView.Name = StringTable.GetString(786503710);
    itemsListView.Size = new System.Drawing.Size(305, 207);
    itemsListView.TabIndex = 0;
    itemsListView.UseCompatibleStateImageBehavior = false;
    itemsListView.View = System.Windows.Forms.View.List;
    // Initialize the buttons
    addButton.Location = new System.Drawing.Point(326, 39);
    addButton.Name = StringTable.GetString(786503689);
    addButton.Size = new System.Drawing.Size(21, 23);
    addButton.TabIndex = 1;
    addButton.Text = StringTable.GetString(786503740);
    addButton.UseVisualStyleBackColor = true;
    addButton.Click += new System.EventHandler(delegate
    {
      ListViewItem added = itemsListView.Items.Add(string.Empty);// add an empty item
      added.Selected = true;// select it
      added.BeginEdit();// and let the user type its text
    });
    removeButton.Location = new System.Drawing.Point(326, 70);
    removeButton.Name = StringTable.GetString(786503732);
    removeButton.Size = new System.Drawing.Size(21, 23);
    removeButton.TabIndex = 2;
    removeButton.Text = StringTable.GetString(786501323);
    removeButton.UseVisualStyleBackColor = true;
    removeButton.Click += new System.EventHandler(RemoveButton_Click);
    okButton.DialogResult = DialogResult.OK;
    okButton.Location = new System.Drawing.Point(191, 252);
    okButton.Name = StringTable.GetString(786503716);
    okButton.Size = new System.Drawing.Size(75, 23);
    okButton.TabIndex = 3;
    okButton.Text = StringTable.GetString(786503768);
    okButton.UseVisualStyleBackColor = true;
    okButton.Click += new System.EventHandler(OkButton_Click);
    cancelButton.DialogResult = DialogResult.Cancel;
    cancelButton.Location = new System.Drawing.Point(272, 252);
    cancelButton.Name = StringTable.GetString(786503759);
    cancelButton.Size = new System.Drawing.Size(75, 23);
    cancelButton.TabIndex = 4;
    cancelButton.Text = StringTable.GetString(786503807);
    cancelButton.UseVisualStyleBackColor = true;
    cancelButton.Click += new System.EventHandler(CancelButton_Click);
    titleLabel.AutoSize = true;
    titleLabel.Location = new System.Drawing.Point(13, 13);
    titleLabel.Name = StringTable.GetString(786499946);
    titleLabel.Size = new System.Drawing.Size(214, 13);
    titleLabel.TabIndex = 5;
    titleLabel.Text = StringTable.GetString(786504503);
    moveDownButton.Location = new System.Drawing.Point(326, 128);
    moveDownButton.Name = StringTable.GetString(786504602);
    moveDownButton.Size = new System.Drawing.Size(21, 23);
    moveDownButton.TabIndex = 8;
    moveDownButton.Text = StringTable.GetString(786504585);
    moveDownButton.UseVisualStyleBackColor = true;
    moveDownButton.Click += new System.EventHandler(MoveDownButton_Click);
    moveUpButton.Location = new System.Drawing.Point(326, 99);
    moveUpButton.Name = StringTable.GetString(786503794);
    moveUpButton.Size = new System.Drawing.Size(21, 23);
    moveUpButton.TabIndex = 7;
    moveUpButton.Text = StringTable.GetString(786503779);
    moveUpButton.UseVisualStyleBackColor = true;
    moveUpButton.Click += new System.EventHandler(delegate
    {
      if (itemsListView.SelectedIndices.Count == 0) return;
      int first = itemsListView.SelectedIndices[0];
      if (first > 0) // if the SelectedItem isnt the first, and -1 index (null)
      {
        string firstStr = itemsListView.Items[first].Text,
          nextStr = itemsListView.Items[first - 1].Text;// first string, second string
        itemsListView.Items.Remove(itemsListView.Items[first]);//remove the first string
        itemsListView.Items.Insert(first - 1, firstStr);//insert the first string in the previous of the index
        itemsListView.Items[first - 1].Selected = true;//set the OldIndex - 1 element as selected
      }
    });
    AcceptButton = addButton;
    AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
    AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    CancelButton = cancelButton;
    ClientSize = new System.Drawing.Size(359, 284);
    Controls.Add(this.moveDownButton);
    Controls.Add(this.moveUpButton);
    Controls.Add(this.titleLabel);
    Controls.Add(this.cancelButton);
    Controls.Add(this.okButton);
    Controls.Add(this.removeButton);
    Controls.Add(this.addButton);
    Controls.Add(this.itemsListView);
    FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
    MaximizeBox = false;
    MinimizeBox = false;
    Name = StringTable.GetString(786504518);
    ShowIcon = false;
    ShowInTaskbar = false;
    StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
    Text = StringTable.GetString(786504555);
    FormClosed += new System.Windows.Forms.FormClosedEventHandler(delegate { });
    ResumeLayout(false);
    PerformLayout();
  }
}
