/*
 * Holds five bindable settings: an integer type, a file flag, a comparison flag, an integer
 * comparison and a string value. Each change is reported through PropertyChanged so WPF bindings
 * refresh. Every setter stores the new value before raising the event, so handlers that read the
 * property see the new value. No setter compares the old and new values, so assigning the same
 * value again still raises the event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace IxneVan
{
    public class EliminateWin : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts at 0, while IsFile and IsComparison start true, so a new instance holds these
        /// values before any binding writes to it.
        /// </summary>
        private int _type = 0;
        public int Type
        {
            get { return _type; }
            set
            {
                _type = value;
                // The name passed below must match the property name exactly, or bound controls
                // listening for "Type" are not refreshed.
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Type"));
            }
        }
        private bool _isfile = true;
        public bool IsFile
        {
            get { return _isfile; }
            set
            {
                _isfile = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsFile"));
            }
        }
        private bool _isComparison = true;
        public bool IsComparison
        {
            get { return _isComparison; }
            set
            {
                _isComparison = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsComparison"));
            }
        }
        private int _comparison;
        public int Comparison
        {
            get { return _comparison; }
            set
            {
                _comparison = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Comparison"));
            }
        }
        /// <summary>
        /// Has no initial value and stays null until something assigns it.
        /// </summary>
        private string _value;
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Value"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
