using System.Collections.Generic;
using System.ComponentModel;

namespace VallaLio.Seed.ViewModel.Observable
{
    /// <summary>
    /// Raises PropertyChanged for the properties it sets; needs no WPF at run time.
    /// </summary>
    public abstract class ObservableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True while a designer hosts the object.
        /// </summary>
        public bool IsInDesignerMode
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }

        /// <summary>
        /// Stores the value and notifies, unless it equals the current one.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));

            OnPropertyChangedCompleted(propertyName);
        }

        protected virtual void OnPropertyChangedCompleted(string propertyName)
        {
        }
    }

    /// <summary>
    /// Observable object whose data annotations decide IsValid.
    /// </summary>
    public abstract class ValidatableBase : ObservableBase
    {
        public bool IsValid
        {
            get
            {
                return System.ComponentModel.DataAnnotations.Validator.TryValidateObject(this,
                    new System.ComponentModel.DataAnnotations.ValidationContext(this), null, true);
            }
        }
    }
}
