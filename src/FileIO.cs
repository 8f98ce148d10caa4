/*
 * Writes and reads lists of abbreviation entries as text, one entry per line, with each field
 * preceded by a fixed marker. Saving goes either to a given path or to one picked in a save
 * dialog, and loading reads either a given path or one picked in an open dialog. Every successful
 * save or load records the path in lastFilePath.dat, which the main window reads back to learn the
 * current file. ParseLine and ExtractValue search for the same markers the save methods write, so
 * the two sides must change together.
 */
using Microsoft.Win32;
using RosevineNote.Models;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace RosevineNote
{
    public static class FileIO
    {
        /// <summary>
        /// Overwrites the file at filePath. On any exception it shows the error text and returns
        /// false, and the recorded last path is left as it was.
        /// </summary>
        public static bool SaveSimple(ObservableCollection<AbbreviationEntry> entries, string filePath)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(filePath))
                {
                    foreach (var entry in entries)
                    {
                        // Each entry needs a Tags array of at least five items. Example: Index 3,
                        // abbreviation "UI", full name "User Interface" and an empty description
                        // give "[$NV_RVN_INDEX$]3[$NV_RVN_ABBREVIATION$]UI[$NV_RVN_FULLNAME$]User
                        // Interface[$NV_RVN_DES$]", followed by the five tag markers.
                        string rvnLine = $"[$NV_RVN_INDEX$]{entry.Index}[$NV_RVN_ABBREVIATION$]{entry.Abbreviation}[$NV_RVN_FULLNAME$]{entry.FullName}[$NV_RVN_DES$]{entry.Description}[$NV_RVN_Tag1$]{entry.Tags[0]}[$NV_RVN_Tag2$]{entry.Tags[1]}[$NV_RVN_Tag3$]{entry.Tags[2]}[$NV_RVN_Tag4$]{entry.Tags[3]}[$NV_RVN_Tag5$]{entry.Tags[4]}";
                        // Escaping line breaks and tabs over the whole line keeps each entry on
                        // one line, because the reader splits entries with ReadLine.
                        rvnLine = rvnLine.Replace("\r\n", @"\r\n").Replace("\t", @"\t");
                        writer.WriteLine(rvnLine);
                    }
                }
                // The path is recorded only after the writer has been disposed without error.
                SaveLastUsedFilePath(filePath);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Fail Save File :");
                return false;
            }
        }

        /// <summary>
        /// Writes the same format as SaveSimple, but the path comes from a save dialog. Cancelling
        /// the dialog returns false without writing anything.
        /// </summary>
        public static bool SaveEntriesToFile(ObservableCollection<AbbreviationEntry> entries)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "텍스트 파일 (*.rvn)|*.rvn";

            if (saveFileDialog.ShowDialog() == true)
            {
                string filePath = saveFileDialog.FileName;

                try
                {
                    using (StreamWriter writer = new StreamWriter(filePath))
                    {
                        foreach (var entry in entries)
                        {
                            string rvnLine = $"[$NV_RVN_INDEX$]{entry.Index}[$NV_RVN_ABBREVIATION$]{entry.Abbreviation}[$NV_RVN_FULLNAME$]{entry.FullName}[$NV_RVN_DES$]{entry.Description}[$NV_RVN_Tag1$]{entry.Tags[0]}[$NV_RVN_Tag2$]{entry.Tags[1]}[$NV_RVN_Tag3$]{entry.Tags[2]}[$NV_RVN_Tag4$]{entry.Tags[3]}[$NV_RVN_Tag5$]{entry.Tags[4]}";
                            rvnLine = rvnLine.Replace("\r\n", @"\r\n").Replace("\t", @"\t");
                            writer.WriteLine(rvnLine);
                        }
                    }
                    SaveLastUsedFilePath(filePath);
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString(), "Fail Save File :");
                    return false;
                }
            }
            return false;
        }

        private static void SaveLastUsedFilePath(string filePath)
        {
            // This is a relative name, so the file lands in the process's current working
            // directory, and its previous content is replaced.
            System.IO.File.WriteAllText("lastFilePath.dat", filePath);
        }

        /// <summary>
        /// A non-null before_filePath is read directly, with no dialog, and any read or parse error
        /// propagates to the caller. Null opens a dialog, and cancelling it returns null. An empty
        /// file yields an empty collection.
        /// </summary>
        public static ObservableCollection<AbbreviationEntry> LoadEntriesFromFile(string before_filePath)
        {
            ObservableCollection<AbbreviationEntry> loadedEntries = new ObservableCollection<AbbreviationEntry>();
            string filePath;

            if (before_filePath != null)
            {
                filePath = before_filePath;

                using (StreamReader reader = new StreamReader(filePath))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        AbbreviationEntry entry = ParseLine(line);
                        loadedEntries.Add(entry);
                    }
                }

                // Recording the path here is how a later LoadLastUsedFile finds the file that was
                // just opened.
                SaveLastUsedFilePath(filePath);
            }

            else
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "텍스트 파일 (*.rvn)|*.rvn";

                if (openFileDialog.ShowDialog() == true)
                {
                    filePath = openFileDialog.FileName; using (StreamReader reader = new StreamReader(filePath))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            AbbreviationEntry entry = ParseLine(line);
                            loadedEntries.Add(entry);
                        }
                    }
                    SaveLastUsedFilePath(filePath);
                }
                else
                {
                    return null;
                }
            }
            return loadedEntries;
        }

        /// <summary>
        /// Each field is found by searching for its marker, so marker order within the line does
        /// not affect reading. Index must parse as an int, otherwise int.Parse throws. Escaped \r\n
        /// and \t in the description are turned back into real line breaks and tabs.
        /// </summary>
        private static AbbreviationEntry ParseLine(string line)
        {
            AbbreviationEntry entry = new AbbreviationEntry();
            entry.Index = int.Parse(ExtractValue(line, "[$NV_RVN_INDEX$]"));
            entry.Abbreviation = ExtractValue(line, "[$NV_RVN_ABBREVIATION$]");
            entry.FullName = ExtractValue(line, "[$NV_RVN_FULLNAME$]");
            entry.Description = ExtractValue(line, "[$NV_RVN_DES$]").Replace(@"\r\n", "\r\n").Replace(@"\t", "\t");
            entry.Tags = new string[]
            {
                ExtractValue(line, "[$NV_RVN_Tag1$]"),
                ExtractValue(line, "[$NV_RVN_Tag2$]"),
                ExtractValue(line, "[$NV_RVN_Tag3$]"),
                ExtractValue(line, "[$NV_RVN_Tag4$]"),
                ExtractValue(line, "[$NV_RVN_Tag5$]")
            };
            return entry;
        }

        /// <summary>
        /// A value runs from just after its key up to the next marker, "[$NV_RVN_", or the end of
        /// the line, so a '[' inside a value is kept. Example: in
        /// "[$NV_RVN_INDEX$]7[$NV_RVN_ABBREVIATION$]..." the INDEX value is "7".
        /// </summary>
        private static string ExtractValue(string line, string key)
        {
            // The key is expected to be in the line, and the value starts right after its first
            // occurrence. For example, key "[$NV_RVN_INDEX$]" (16 characters) at position 0 gives
            // a startIndex of 16.
            int startIndex = line.IndexOf(key) + key.Length;
            // A value that itself contains "[$NV_RVN_" is cut off at that point.
            int endIndex = line.IndexOf("[$NV_RVN_", startIndex);
            // Tag5 is last on a written line, so no marker follows it and its value runs to the
            // end of the line.
            endIndex = endIndex == -1 ? line.Length : endIndex;
            return line.Substring(startIndex, endIndex - startIndex);
        }
    }

}
