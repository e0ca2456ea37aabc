using System;

namespace EvroVio.UI
{
	#region FormFactoryChangedEventArgs class
	/// <summary>
	/// Class used to group various properties of a FormFactoryChangedEventArgs instance.
	/// </summary>
	public class FormFactoryChangedEventArgs : EventArgs
	{
		IFormFactory _NewFormFactory;
		/// <summary>
		/// Starts false; a handler sets it to reject the proposed form factory.
		/// </summary>
		bool _Cancel;

		/// <summary>
		/// Get or set whether to cancel the event.
		/// </summary>
		public bool Cancel
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}

		/// <summary>
		/// Creates a new instance of the FormFactoryChangedEventArgs.
		/// </summary>
		public FormFactoryChangedEventArgs(IFormFactory newFormFactory)
		{
			_NewFormFactory = newFormFactory;
			_Cancel = false;
		}
	}
	#endregion
}
