/*
 * Wraps one double in an object that raises PropertyChanged with the name "Value" each time the
 * Value setter runs, so a data binding to Value sees every update.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.ComponentModel;

namespace TeldaLin.GARTEFENClasses
{
    public class GARTEFENDoubleValue : INotifyPropertyChanged
    { 
        private double _value;
        public double Value
        {
            get { return this._value; }
            set
            {
                this._value = value;
                // Raised on every assignment, even when the new value equals the old one.
                OnPropertyChanged("Value");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so a caller can raise a change notification for any property name without
        /// setting Value.
        /// </summary>
        public void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
