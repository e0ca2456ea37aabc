/*
 * Size, location and name contract for each item a compact container lays out. SuspendLayout and
 * ResumeLayout bracket batches of size changes; the bool overload chooses whether layout runs on
 * resume.
 */
using System.Drawing;

namespace EvroVio.UI.Docking.Layout
{
	public interface ICompactContent
	{
		ICompactContainer Container { get; }

		CompactPosition Position { get; }

		Point Location { get; set; }

		int Width { get; set; }

		int Height { get; set; }

		Size Size { get; set; }

		Size MinimumSize { get; set; }

		Size OptimalSize { get; set; }

		string Name { get; set; }

		void SuspendLayout();

		void ResumeLayout();

		void ResumeLayout(bool performLayout);
	}
}
