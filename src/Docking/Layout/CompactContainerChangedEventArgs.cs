using System;

namespace EvroVio.UI.Docking.Layout
{
    /// <summary>
    /// All fields are set once in the constructor; there are no setters.
    /// </summary>
    [Serializable]
    public class CompactContainerChangedEventArgs : EventArgs
    {
        private ICompactContainer _container;

        private ContainerNotification _notification;

        public ICompactContainer Container
        {
            get
            {
                return _container;
            }
        }

        public ContainerNotification Notification
        {
            get
            {
                return _notification;
            }
        }

        /// <summary>
        /// Either value may be passed as given; the constructor does no checks.
        /// </summary>
        public CompactContainerChangedEventArgs(ICompactContainer container, ContainerNotification notification)
        {
            _container = container;
            _notification = notification;
        }
    }
}
