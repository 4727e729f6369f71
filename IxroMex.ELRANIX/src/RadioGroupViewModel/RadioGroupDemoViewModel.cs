/*
 * Holds a keyed list of strings and a selected index for a radio-group view, and raises change
 * notifications so bound controls refresh when the list is replaced or the selection changes.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace IxroMex.ELRANIX.RadioGroupViewModel
{
    public class RadioGroupDemoViewModel : INotifyPropertyChanged
    {

        Dictionary<int, string> myList;
        int selectedIndex;

        public RadioGroupDemoViewModel()
        {
            this.myList = new Dictionary<int, string>();
            // A value of -1 means nothing is selected yet, so any real selection differs from it
            // and raises a notification.
            this.selectedIndex = -1;
            this.LoadData();
        }

        void LoadData()
        {
        }

        public Dictionary<int, string> MyList
        {
            get { return this.myList; }
            set
            {
                this.myList = value;
                this.NotifyPropertyChanged("MyList");
            }
        }

        public int SelectedIndex
        {
            get { return this.selectedIndex; }
            set
            {
                // Raises the event only on a real change, so setting the same index twice notifies
                // once.
                if (value != this.selectedIndex)
                {
                    this.selectedIndex = value;
                    this.NotifyPropertyChanged("SelectedIndex");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
