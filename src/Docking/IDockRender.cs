/*
 * Contract for painting dock windows: headings, captions, buttons, borders and tab strips, plus
 * measuring caption and tab text before layout. Most drawing operations come in pairs: one takes
 * the IDockControl, the other takes explicit WindowStatus and DockType values. The pairs let the
 * same look be painted for something that is not yet a control, such as a drag preview.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvroVio.UI.Docking
{
	public interface IDockRender : IComponent, IDisposable
	{
		/// <summary>
		/// headingRect is the heading band; backgrounds go under the caption and buttons.
		/// </summary>
		void DrawHeadingBackground(Graphics g, IDockControl c, Rectangle headingRect);

		void DrawHeadingBackground(Graphics g, WindowStatus status, DockType dockType, Rectangle headingRect);

		/// <summary>
		/// proposedRectangle is the space left for text inside headingRect.
		/// </summary>
		void DrawCaption(Graphics g, IDockControl c, Rectangle headingRect, Rectangle proposedRectangle, StringFormat stringFormat);

		void DrawCaption(Graphics g, string caption, Font font, bool multiline, WindowStatus status, DockType dockType, Rectangle headingRect, Rectangle proposedRectangle, StringFormat stringFormat);

		/// <summary>
		/// buttonStatus is separate from the window status, so a hovered button can sit on an
		/// inactive heading.
		/// </summary>
		void DrawButton(Graphics g, IDockControl c, Rectangle buttonRectangle, ButtonType buttonType, WindowStatus buttonStatus);

		void DrawButton(Graphics g, WindowStatus status, DockType dockType, Rectangle buttonRectangle, ButtonType buttonType, WindowStatus buttonStatus);

		/// <summary>
		/// borderSide picks which edges get a line borderSize pixels wide.
		/// </summary>
		void DrawBorder(Graphics g, IDockControl c, Rectangle clientRect, Rectangle headingRect, BorderSide borderSide, int borderSize);

		void DrawBorder(Graphics g, WindowStatus status, DockType dockType, Rectangle clientRect, Rectangle headingRect, BorderSide borderSide, int borderSize);

		/// <summary>
		/// Vẽ sẵn background cho các Button của tập tab
		/// Các thao tác dành cho ButtonTab sẽ ko dùng ở đây
		/// </summary>
		void DrawTabListBackground(Graphics g, ITabContainer tabContainer, Rectangle tabsRect, TabType selectorType, WindowStatus status);

		/// <summary>
		/// Vẽ sẵn background cho mỗi tab
		/// </summary>
		void DrawTabBackground(Graphics g, ITab tab, int colPosition, Rectangle tabRect, Rectangle tabsRect, TabType selectorType, WindowStatus status);

		/// <summary>
		/// Vẽ nội dung, image, nhãn cho tab
		/// </summary>
		void DrawTabContent(Graphics g, ITab tab, int colPosition, Rectangle tabRect, Rectangle tabsRect, TabType selectorType, WindowStatus status, Font textFont, StringFormat stringFormat);

		/// <summary>
		/// Takes the same arguments as DrawCaption, so a caller can size text before painting it.
		/// </summary>
		SizeF MeasureCaption(Graphics g, IDockControl c, Rectangle headingRect, Rectangle proposedRectangle, StringFormat stringFormat);

		/// <summary>
		/// Mirrors DrawTabContent's arguments, so the width a tab needs can be measured first.
		/// </summary>
		SizeF MeasureTabContent(Graphics g, ITab tab, int colPosition, Rectangle tabRect, Rectangle tabsRect, TabType selectorType, WindowStatus status, Font textFont, StringFormat stringFormat);
	}
}
