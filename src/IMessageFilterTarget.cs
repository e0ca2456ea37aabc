using System.Windows.Forms;

namespace EvroVio.UI
{
    /// <summary>
    /// A receiver of the messages that a <see cref="MessageFilter"/> lets through: the filter calls
    /// its <see cref="IMessageFilter.PreFilterMessage"/>.
    /// </summary>
    public interface IMessageFilterTarget : IMessageFilter
    {
    }
}
