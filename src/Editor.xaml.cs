/*
 * Shows an abbreviation entry's fields in text boxes and writes them back into CurrentEntry only
 * when Save is clicked. It then closes with DialogResult true, which callers check before reading
 * CurrentEntry. When an existing entry is passed in, edits go straight into that caller-owned
 * object, so cancelling leaves it unchanged.
 */
using RosevineNote.Models;
using System.Windows;

namespace RosevineNote
{
    public partial class Editor : Window
    {
        public AbbreviationEntry CurrentEntry { get; set; }

        public Editor(AbbreviationEntry entry = null)
        {
            InitializeComponent();
            if (entry != null)
            {
                CurrentEntry = entry;
                txtAbbreviation.Text = entry.Abbreviation;
                txtFullName.Text = entry.FullName;
                txtDescription.Text = entry.Description;
                // The passed entry's Tags must hold at least five items, or indexing throws here.
                txtTag1.Text = entry.Tags[0];
                txtTag2.Text = entry.Tags[1];
                txtTag3.Text = entry.Tags[2];
                txtTag4.Text = entry.Tags[3];
                txtTag5.Text = entry.Tags[4];
            }
            else
            {
                // Index stays 0 here; the caller assigns it after the dialog returns.
                CurrentEntry = new AbbreviationEntry { Tags = new string[5] };
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            CurrentEntry.Abbreviation = txtAbbreviation.Text;
            CurrentEntry.FullName = txtFullName.Text;
            CurrentEntry.Description = txtDescription.Text;
            CurrentEntry.Tags[0] = txtTag1.Text;
            CurrentEntry.Tags[1] = txtTag2.Text;
            CurrentEntry.Tags[2] = txtTag3.Text;
            CurrentEntry.Tags[3] = txtTag4.Text;
            CurrentEntry.Tags[4] = txtTag5.Text;
            DialogResult = true;
            Close();
        }
    }
}
