using System;

namespace EvroVio.UI
{
	#region RenderStyleChangedEventArgs class
	/// <summary>
	/// Class used to group various properties of a RenderStyleChangedEventArgs
	/// instance.
	/// </summary>
	public class RenderStyleChangedEventArgs : EventArgs
	{
		RenderStyle _OldRenderStyle;
		RenderStyle _NewRenderStyle;

		/// <summary>
		/// Returns the previous render style.
		/// </summary>
		public RenderStyle OldRenderStyle { get { return _OldRenderStyle; } }

		/// <summary>
		/// Returns the new render style.
		/// </summary>
		public RenderStyle NewRenderStyle { get { return _NewRenderStyle; } }

		/// <summary>
		/// Carries both styles so listeners can compare the previous and new rendering style.
		/// </summary>
		public RenderStyleChangedEventArgs(RenderStyle oldRenderStyle, RenderStyle newRenderStyle)
		{
			_OldRenderStyle = oldRenderStyle;
			_NewRenderStyle = newRenderStyle;
		}
	}
	#endregion
}
