/*
 * Component that hands out controls through QueryControl, takes them back through ReleaseControl,
 * and has a settable capacity.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace EvroVio.UI
{
	public interface IControlFactory : IComponent, IDisposable
	{
		int MaxCapacity { get; set; }
		Control QueryControl();
		void ReleaseControl( Control control );
	}
}
