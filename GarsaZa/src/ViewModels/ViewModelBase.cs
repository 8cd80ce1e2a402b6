/*
 * Shared base for the wizard page view models. It provides change notification with a
 * property-name check, an Active flag, and virtual lifecycle hooks for showing, destroying,
 * releasing and disposing a page, which subclasses override as needed.
 */
namespace GarsaZa.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;

    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        #region Fields

        private bool m_Active;

        #endregion
        #region Properties

        public abstract string DisplayName { get; }

        /// <summary>
        /// Raises a change on every set, even when the value is unchanged.
        /// </summary>
        public bool Active
        {
            get
            {
                return this.m_Active;
            }

            set
            {
                this.m_Active = value;
                this.OnPropertyChanged("Active");
            }
        }

        #endregion

        #region Protected properties

        /// <summary>
        /// Defaults to false, so unknown property names are tolerated unless a subclass overrides
        /// this.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; set; }

        #endregion

        #region Public methods

        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // A null or empty name passes, matching the WPF convention that it means all
            // properties changed.
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            // Looks the name up among the instance's TypeDescriptor properties; for example,
            // "Progress" exists on InstallProgressViewModel, while a misspelt name does not.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                var msg = "Invalid property name: " + propertyName;

                if (this.ThrowOnInvalidPropertyName)
                {
                    throw new Exception(msg);
                }
            }
        }
        
        #endregion

        #region Protected methods

        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.VerifyPropertyName(propertyName);

            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var handler = this.PropertyChanged;

            if (handler == null)
            {
                return;
            }

            var e = new PropertyChangedEventArgs(propertyName);
            handler(this, e);
        }

        #endregion

        public virtual void OnShowView()
        {           
        }

        /// <summary>
        /// Logs the DisplayName, so an overriding subclass keeps this log entry only by calling
        /// base.
        /// </summary>
        public virtual void OnDestroyView()
        {
            SollenixBootstrap.Instance.Logger.Message("Destroy view: {0}", this.DisplayName);
        }

        public virtual void Release()
        {
        }

        #region Events

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #endregion

        #region Dispose

        /// <summary>
        /// Invoked when this object is being removed from the application
        /// and will be subject to garbage collection.
        /// </summary>
        public void Dispose()
        {
            // Runs the subclass clean-up hook; the base version does nothing.
            this.OnDispose();
        }

        /// <summary>
        /// Child classes can override this method to perform
        /// clean-up logic, such as removing event handlers.
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        #endregion
    }
}
