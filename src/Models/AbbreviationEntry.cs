/*
 * Holds one abbreviation record for binding: index, abbreviation, full name, description and five
 * tags. Each setter raises PropertyChanged so bound list rows update.
 */
using System.ComponentModel;

namespace RosevineNote.Models
{
    public class AbbreviationEntry : INotifyPropertyChanged
    {
        private int index;
        private string abbreviation;
        private string fullName;
        private string description;
        /// <summary>
        /// Starts as five null slots; the Editor and the file writer index slots 0 to 4.
        /// </summary>
        private string[] tags = new string[5];

        public int Index
        {
            get { return index; }
            set
            {
                // Assigning an equal value raises nothing, and the string setters below compare by
                // content the same way.
                if (index != value)
                {
                    index = value;
                    OnPropertyChanged(nameof(Index));
                }
            }
        }

        public string Abbreviation
        {
            get { return abbreviation; }
            set
            {
                if (abbreviation != value)
                {
                    abbreviation = value;
                    OnPropertyChanged(nameof(Abbreviation));
                }
            }
        }

        public string FullName
        {
            get { return fullName; }
            set
            {
                if (fullName != value)
                {
                    fullName = value;
                    OnPropertyChanged(nameof(FullName));
                }
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    OnPropertyChanged(nameof(Description));
                }
            }
        }

        public string[] Tags
        {
            get { return tags; }
            set
            {
                // Unlike the other setters, this raises a notice on every assignment, even of the
                // same array. Changing an item inside the array raises none.
                tags = value;
                OnPropertyChanged(nameof(Tags));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
