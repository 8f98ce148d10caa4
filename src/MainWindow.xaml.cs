/*
 * Runs the main window: an observable list of entries shown in a list view through its default
 * collection view, narrowed by four search boxes, alongside a WebView2 intro page and a one-shot
 * timer that toggles between the two views after four seconds. Adding, editing and deleting go
 * through the Editor dialog and mark the title as modified. Saving and loading go through FileIO.
 * After each success, LoadLastUsedFile reads the path back from lastFilePath.dat and reloads the
 * entries from that file, which is how fileStatus learns the current path. Ctrl+S and Ctrl+N reach
 * the save and add handlers through routed commands.
 */
using Microsoft.Web.WebView2.Core;
using RosevineNote.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace RosevineNote
{
    /// <summary>
    /// Bound in Init_MainWindow_Shortcut. Their keys, Ctrl+S and Ctrl+N, are given in the
    /// Window.InputBindings of MainWindow.xaml.
    /// </summary>
    public static class CustomCommands
    {
        public static readonly RoutedCommand SaveFile = new RoutedCommand("SaveFile", typeof(MainWindow));
        public static readonly RoutedCommand AddElement = new RoutedCommand("AddElement", typeof(MainWindow));
    }
    public partial class MainWindow : Window
    {
        private ObservableCollection<AbbreviationEntry> _entries;
        private ICollectionView _filteredEntriesView;
        /// <summary>
        /// Holds the path of the file being edited (null for a new file) and whether entries
        /// changed since the last save or load; UpdateWindowTitle shows both.
        /// </summary>
        public struct FileStatus
        {
            public string currentFilePath;
            public bool isFileModified;
            public FileStatus(string filePath, bool fileModified)
            {
                currentFilePath = filePath;
                isFileModified = fileModified;
            }
        }
        /// <summary>
        /// fileStatus is a mutable struct field, so member assignments such as
        /// fileStatus.isFileModified = true change the window's own copy.
        /// </summary>
        public FileStatus fileStatus;

        public ObservableCollection<AbbreviationEntry> Entries
        {
            get { return _entries; }
            set { _entries = value; }
        }
        public MainWindow()
        {
            fileStatus = new FileStatus(null, false);

            InitializeComponent();

            // The collection must exist before LoadLastUsedFile fills it. The same instance is
            // kept afterwards, so the view built below follows later Clear and Add calls.
            Entries = new ObservableCollection<AbbreviationEntry>();
            DataContext = this;
            LoadLastUsedFile();

            // Initialize Filter
            _filteredEntriesView = CollectionViewSource.GetDefaultView(_entries);
            // The filter is set before the view becomes ItemsSource and is re-run on every refresh
            // of the view.
            _filteredEntriesView.Filter = EntryFilter;
            lvEntries.ItemsSource = _filteredEntriesView;

            InitializeAsync();

            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(4);
            timer.Tick += AutoSwitchTimer_Tick;
            timer.Start();

            Init_MainWindow_Shortcut();
        }

        private async void InitializeAsync()
        {
            // The core WebView2 must exist before Source is set; null uses the default
            // environment.
            await webView2.EnsureCoreWebView2Async(null);
            webView2.Source = new Uri("http://www.notes-intro.example/rosevinenote");
        }

        private void AutoSwitchTimer_Tick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();
            // Calls the toggle handler with the button as sender so its caption changes too. If
            // the main content is already showing at that moment, this switches back to the web
            // page.
            SwitchToMainView_Click(autoswitchBtn, null);
            autoswitchBtn.Visibility = Visibility.Visible;
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke in a search box re-runs EntryFilter over every entry.
            _filteredEntriesView.Refresh();
        }

        private void UpdateWindowTitle()
        {
            // Example: no path with unsaved changes gives "*** Rosevine Note - New File".
            Title = "Rosevine Note - " + (fileStatus.currentFilePath ?? "New File");
            if (fileStatus.isFileModified)
            {
                Title = "*** " + Title;
            }
        }
        /// <summary>
        /// An entry passes only if every non-empty search box matches. The abbreviation, full name
        /// and description boxes each need a case-insensitive substring of their field, and the tag
        /// box needs a match in any one of the five tags. Example: an abbreviation box of "ui" and
        /// a tag box of "net" keep an entry "GUI" only if one of its tags contains "net".
        /// </summary>
        private bool EntryFilter(object obj)
        {
            if (obj is AbbreviationEntry entry)
            {
                if (string.IsNullOrEmpty(txtSearchAbbreviation.Text) || entry.Abbreviation.IndexOf(txtSearchAbbreviation.Text, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if ((string.IsNullOrEmpty(txtSearchFullName.Text) || entry.FullName.IndexOf(txtSearchFullName.Text, StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        if (string.IsNullOrEmpty(txtSearchDescription.Text) || entry.Description.IndexOf(txtSearchDescription.Text, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            if ((string.IsNullOrEmpty(txtSearchTag.Text) || entry.Tags.Any(tag => tag.IndexOf(txtSearchTag.Text, StringComparison.OrdinalIgnoreCase) >= 0)))
                                return true;
                        }
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Renumbers entries 0, 1, 2 … in collection order. For example, after deleting the middle
        /// one of indexes 0, 1, 2, the remaining two become 0 and 1.
        /// </summary>
        private void ReindexEntries()
        {
            int index = 0;
            foreach (var entry in _entries)
            {
                entry.Index = index++;
            }
        }

        /// <summary>
        /// Any failure, such as a missing lastFilePath.dat or a line that cannot be parsed, is
        /// swallowed. Entries are replaced only after the whole file has been read into a separate
        /// collection.
        /// </summary>
        private void LoadLastUsedFile()
        {
            try
            {
                fileStatus.currentFilePath = System.IO.File.ReadAllText("lastFilePath.dat");
                // If the recorded path no longer exists, currentFilePath still takes that text
                // while the entries and title stay as they were.
                if (!string.IsNullOrEmpty(fileStatus.currentFilePath) && System.IO.File.Exists(fileStatus.currentFilePath))
                {
                    var loadedEntries = FileIO.LoadEntriesFromFile(fileStatus.currentFilePath);
                    if (loadedEntries != null)
                    {
                        _entries.Clear();
                        foreach (var entry in loadedEntries)
                        {
                            _entries.Add(entry);
                        }
                    }
                    UpdateWindowTitle();
                }
            }
            catch { }
        }

        /* Event Handlers */
        // Control - Button
        private void SwitchToMainView_Click(object sender, RoutedEventArgs e)
        {
            // sender must be a Button, since its Content is set below.
            Button button = sender as Button;

            if (webView2.Visibility == Visibility.Visible)
            {
                webView2.Visibility = Visibility.Collapsed;
                MainContent.Visibility = Visibility.Visible;
                button.Content = "소개 및 메뉴얼로 전환";
                // Going back to the list resets the web page to the intro address, so the next
                // switch shows it from the start.
                if(webView2.Source != new Uri("http://www.notes-intro.example/rosevinenote"))
                    webView2.Source = new Uri("http://www.notes-intro.example/rosevinenote");
            }
            else
            {
                MainContent.Visibility = Visibility.Collapsed;
                webView2.Visibility = Visibility.Visible;
                button.Content = "Rosevine Note로 전환";
            }
        }

        // Menu - Button
        private void NewFile_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("정말 새로 만드시겠습니까?", "New File Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // With the path cleared, the next Ctrl+S asks for a file name.
                fileStatus.currentFilePath = null;
                _entries.Clear();
                fileStatus.isFileModified = false;
                UpdateWindowTitle();
            }
        }
        private void Save_Simple_Click(object sender, RoutedEventArgs e)
        {
            // With a known path the file is overwritten without a dialog; otherwise this behaves
            // like Save_Click.
            if (fileStatus.currentFilePath != null)
            {
                if (FileIO.SaveSimple(_entries, fileStatus.currentFilePath))
                {
                    // Reloads the entries from the file just written and takes the path from
                    // lastFilePath.dat, which is how a first save learns its path.
                    LoadLastUsedFile();
                    fileStatus.isFileModified = false;
                    UpdateWindowTitle();
                }
            }
            else
            {
                if (FileIO.SaveEntriesToFile(_entries))
                {
                    LoadLastUsedFile();
                    fileStatus.isFileModified = false;
                    UpdateWindowTitle();
                }
            }
        }
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (FileIO.SaveEntriesToFile(_entries))
            {
                LoadLastUsedFile();
                fileStatus.isFileModified = false;
                UpdateWindowTitle();
            }
        }
        private void Load_Click(object sender, RoutedEventArgs e)
        {
            var loadedEntries = FileIO.LoadEntriesFromFile(null);
            if (loadedEntries != null)
            {
                _entries.Clear();
                foreach (var entry in loadedEntries)
                {
                    _entries.Add(entry);
                }
                // Reads the same file a second time; this is what sets fileStatus.currentFilePath
                // to the opened file.
                LoadLastUsedFile();
                fileStatus.isFileModified = false;
                UpdateWindowTitle();
            }
        }

        // LV - Button
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            Editor editWindow = new Editor();
            if (editWindow.ShowDialog() == true)
            {
                int newId = 0;
                if (Entries.Any())
                {
                    // New indexes continue after the highest one: existing indexes 0, 1, 4 give 5,
                    // and an empty list starts at 0.
                    newId = Entries.Max(entry => entry.Index) + 1;
                }
                editWindow.CurrentEntry.Index = newId;
                Entries.Add(editWindow.CurrentEntry);
                // Re-applies the filter, so the new entry shows only if it matches the search
                // boxes.
                lvEntries.Items.Refresh();
                fileStatus.isFileModified = true;
                UpdateWindowTitle();
            }
        }
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            if (lvEntries.SelectedItem is AbbreviationEntry selectedAbbreviation)
            {
                // The Editor writes into this same object when saved, so cancelling the dialog
                // leaves it unchanged.
                Editor editWindow = new Editor(selectedAbbreviation);
                if (editWindow.ShowDialog() == true)
                {
                    selectedAbbreviation.Abbreviation = editWindow.CurrentEntry.Abbreviation;
                    selectedAbbreviation.FullName = editWindow.CurrentEntry.FullName;
                    selectedAbbreviation.Description = editWindow.CurrentEntry.Description;
                    selectedAbbreviation.Tags = editWindow.CurrentEntry.Tags;
                    lvEntries.Items.Refresh();
                    fileStatus.isFileModified = true;
                    UpdateWindowTitle();
                }
            }
        }
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (lvEntries.SelectedItem != null)
            {
                MessageBoxResult result = MessageBox.Show("진짜 삭제하시겠습니까?", "삭제 확인", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result == MessageBoxResult.Yes)
                {
                    // The selection comes from the filtered view but is removed from the
                    // underlying collection. Renumbering afterwards keeps the indexes contiguous
                    // for the next save.
                    AbbreviationEntry selectedEntry = lvEntries.SelectedItem as AbbreviationEntry;
                    _entries.Remove(selectedEntry);
                    ReindexEntries();

                    fileStatus.isFileModified = true;
                    UpdateWindowTitle();
                }
            }
        }

        // LV - DoubleClick
        private void lvEntries_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lvEntries.SelectedItem is AbbreviationEntry selectedAbbreviation)
            {
                // Follows the same flow as Edit_Click, reached by double-clicking a row.
                Editor editWindow = new Editor(selectedAbbreviation);
                if (editWindow.ShowDialog() == true)
                {
                    selectedAbbreviation.Abbreviation = editWindow.CurrentEntry.Abbreviation;
                    selectedAbbreviation.FullName = editWindow.CurrentEntry.FullName;
                    selectedAbbreviation.Description = editWindow.CurrentEntry.Description;
                    selectedAbbreviation.Tags = editWindow.CurrentEntry.Tags;
                    lvEntries.Items.Refresh();
                    fileStatus.isFileModified = true;
                    UpdateWindowTitle();
                }
            }
        }

        /* Shortcut */
        public ICommand SaveCommand { get; private set; }
        public ICommand OpenCommand { get; private set; }

        // 초기화
        public void Init_MainWindow_Shortcut()
        {
            this.CommandBindings.Add(new CommandBinding(CustomCommands.SaveFile, Save_Executed));
            this.CommandBindings.Add(new CommandBinding(CustomCommands.AddElement, Add_Element_Executed));
        }

        // 실행 함수들
        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Ctrl+S uses the path-aware save, so it shows a dialog only when no file path is
            // known yet.
            Save_Simple_Click(sender, e);
        }

        private void Add_Element_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Ctrl+N adds a new entry rather than starting a new file.
            Add_Click(sender, e);
        }
    }

}
