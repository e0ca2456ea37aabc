/*
 * Routes Windows messages to targets through one application-wide filter. The first MessageFilter
 * built creates a hidden handler instance and registers it with Application.AddMessageFilter.
 * Every ordinary filter adds a weak reference to itself to a shared list, and the handler forwards
 * each incoming message to every live entry. An entry calls its target only while Active and only
 * for message numbers in its array. The result is always false, so no message is swallowed here.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvroVio.UI
{
    public sealed class MessageFilter : IMessageFilter
    {
        /// <summary>
        /// Created lazily together with _MessageFilters, which is why the constructor reads the
        /// property before locking the list.
        /// </summary>
        static private MessageFilter _MessageFilterHandler = null;
        /// <summary>
        /// Holds weak references so the list never keeps a filter alive. Access is guarded by
        /// locking the list itself.
        /// </summary>
        static private List<WeakReference> _MessageFilters = null;

        static private MessageFilter MessageFilterHandler
        {
            get
            {
                if (_MessageFilterHandler == null)
                {
                    _MessageFilterHandler = new MessageFilter(true);
                    _MessageFilters = new List<WeakReference>();

                    Application.AddMessageFilter(_MessageFilterHandler);
                }

                return _MessageFilterHandler;
            }
        }

        private int[] _Messages = null;
        private IMessageFilterTarget _Target = null;
        private bool _Active = false;
        private bool _Handler = false;

        /// <summary>
        /// Linear scan. A null array throws, so an active filter needs a message array.
        /// </summary>
        private bool ContainsInt(int[] array, int value)
        {
            int i = array.Length;

            for (int j = 0; j < i; j++)
            {
                if (array[j] == value)
                {
                    return true;
                }
            }

            return false;
        }

        public bool Active
        {
            get { return _Active; }
            set { _Active = value; }
        }

        private MessageFilter()
            : this(null, null, false, false)
        {
        }

        private MessageFilter(bool bHandler)
            : this(null, null, false, bHandler)
        {
        }

        public MessageFilter(int message, IMessageFilterTarget target)
            : this(new int[] { message }, target)
        {
        }

        public MessageFilter(int[] messages, IMessageFilterTarget target)
            : this(messages, target, false, false)
        {
        }

        public MessageFilter(int[] messages, IMessageFilterTarget target, bool bActive)
            : this(messages, target, bActive, false)
        {
        }

        /// <summary>
        /// The handler instance skips registration so it never forwards to itself. For any other
        /// instance, reading MessageFilterHandler here creates the handler on first use.
        /// </summary>
        private MessageFilter(int[] messages, IMessageFilterTarget target, bool bActive, bool bHandler)
        {
            _Messages = messages;
            _Target = target;
            _Active = bActive;
            _Handler = bHandler;

            if ((!_Handler) && (MessageFilterHandler != null))
            {
                // Held weakly, so a filter its owner dropped is finalized and taken out.
                lock (_MessageFilters)
                {
                    _MessageFilters.Add(new WeakReference(this));
                }
            }
        }

        /// <summary>
        /// A finalized ordinary filter prunes every dead reference from the list, including its
        /// own. The lock matters because finalizers run on their own thread. The handler instead
        /// removes itself from the application's filters.
        /// </summary>
        ~MessageFilter()
        {
            if (!_Handler)
            {
                lock (_MessageFilters)
                {
                    _MessageFilters.RemoveAll(r => !r.IsAlive);
                }
            }
            else
            {
                Application.RemoveMessageFilter(this);
            }
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (!_Handler)
            {
                if ((_Active) && ContainsInt(_Messages, m.Msg) && (_Target != null))
                {
                    _Target.PreFilterMessage(ref m);
                }
            }
            else
            {
                WeakReference[] filters;

                // Copies the list under the lock and forwards outside it, so a finalizer pruning
                // the list cannot disturb the loop.
                lock (_MessageFilters)
                {
                    filters = _MessageFilters.ToArray();
                }

                foreach (WeakReference r in filters)
                {
                    MessageFilter mf = r.Target as MessageFilter;

                    if (mf != null)
                    {
                        mf.PreFilterMessage(ref m);
                    }
                }
            }

            return false;
        }
    }
}
