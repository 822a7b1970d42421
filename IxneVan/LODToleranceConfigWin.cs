/*
 * Holds bindable settings for a configuration window: an integer type, a file flag, a string of
 * information and six separate on/off flags numbered one to six. Each setter stores the value and
 * then raises PropertyChanged with its own property name, which is what lets WPF bindings refresh.
 * No setter checks whether the value changed, so repeated assignments still notify. The six flags
 * are not tied to one another, so any combination can be set, including none or all.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace IxneVan
{
    public class LODToleranceConfigWin : INotifyPropertyChanged
    {
        private int _type = 0;
        public int Type
        {
            get { return _type; }
            set
            {
                _type = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Type"));
            }
        }
        /// <summary>
        /// IsFile starts true while the six level flags default to false, so a new instance has
        /// every level off.
        /// </summary>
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
        /// <summary>
        /// Info has no initial value and stays null until assigned.
        /// </summary>
        private string _info;
        public string Info
        {
            get { return _info; }
            set
            {
                _info = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Info"));
            }
        }
        /// <summary>
        /// Each level flag repeats the same pattern. Adding another needs a backing field, a
        /// property and a matching name string in its event arguments.
        /// </summary>
        private bool _level1;
        public bool Level1
        {
            get { return _level1; }
            set
            {
                _level1 = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Level1"));
            }
        }
        private bool _level2;
        public bool Level2
        {
            get { return _level2; }
            set
            {
                _level2 = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Level2"));
            }
        }
        private bool _level3;
        public bool Level3
        {
            get { return _level3; }
            set
            {
                _level3 = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Level3"));
            }
        }
        private bool _level4;
        public bool Level4
        {
            get { return _level4; }
            set
            {
                _level4 = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Level4"));
            }
        }
        private bool _level5;
        public bool Level5
        {
            get { return _level5; }
            set
            {
                _level5 = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Level5"));
            }
        }
        private bool _level6;
        public bool Level6
        {
            get { return _level6; }
            set
            {
                _level6 = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Level6"));
            }
        }

        /// <summary>
        /// Stays null while nothing is subscribed, which is why every setter tests it before
        /// raising.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
