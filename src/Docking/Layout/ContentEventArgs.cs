using System;

namespace EvroVio.UI.Docking.Layout
{
    [Serializable]
    public class ContentEventArgs : EventArgs
    {
        #region Fields

        private ICompactContainer _container;
        private ICompactContent _content;
        /// <summary>
        /// OldContent and NewContent describe a replacement; Content is the item being added or
        /// removed.
        /// </summary>
        private ICompactContent _oldContent;
        private ICompactContent _newContent;
        /// <summary>
        /// For the replace reasons, a null NewPanel means the panel is being removed.
        /// </summary>
        private ICompactContainer _panel;
        private ICompactContainer _newPanel;
        private CompactPosition _newPosition;
        private ContentChangedReason _reason;
        #endregion


        #region Properties

        public ICompactContainer Container
        {
            get
            {
                return _container;
            }
        }
        public ICompactContent Content
        {
            get
            {
                return _content;
            }
        }

        public ICompactContainer Panel
        {
            get
            {
                return _panel;
            }
        }

        public ICompactContainer NewPanel
        {
            get
            {
                return _newPanel;
            }
        }

        public ICompactContent OldContent
        {
            get
            {
                return _oldContent;
            }
        }

        public ICompactContent NewContent
        {
            get
            {
                return _newContent;
            }
        }

        /// <summary>
        /// Sự thay đổi nhắm đến vị trí mới cần đặt Content
        /// Hỗ trợ cho mục đích Cut/Paste (Remove/Put Content)
        /// </summary>
        public CompactPosition NewPosition
        {
            // Target position for a move done as remove then put.
            get
            {
                return _newPosition;
            }
        }

        public ContentChangedReason Reason
        {
            get
            {
                return _reason;
            }
        }

        #endregion


        #region Constructors

        /// <summary>
        /// Fields that do not apply to the given reason are passed as null or default; nothing is
        /// validated.
        /// </summary>
        public ContentEventArgs(ICompactContainer container, ICompactContent content, ICompactContent oldContent, ICompactContent newContent, ICompactContainer panel, ICompactContainer newPanel, CompactPosition newPosition, ContentChangedReason reason)
        {
            _container = container;
            _content = content;
            _oldContent = oldContent;
            _newContent = newContent;
            _panel = panel;
            _newPanel = newPanel;
            _newPosition = newPosition;
            _reason = reason;
        }
        #endregion
    }
}
