/*
 * Paints and hit-tests a docking selector made of two parts: a near cross of five arms (left,
 * right, top, bottom, center) held as static paths in fixed pixel coordinates, and four far
 * targets placed along the edges of ScreenFarBounds. The static constructor builds the arm paths
 * and merges them into one path. GetSelectorRegion and GetSelectorFarRegion turn these shapes into
 * cached regions. The drag-over handlers map a point to a DockSelectorArea and store it in
 * SelectorArea. The draw methods paint resource images and outline the area that is selected. Each
 * draw method does nothing until its matching region getter has created the cached region.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using EvroVio.Properties;

namespace EvroVio.UI.Docking
{
	public class DefaultDockSelectorHandler : DockSelectorHandler
	{
		/// <summary>
		/// The arm paths are static, so every instance hit-tests against the same objects.
		/// GetSelectorAreaPath returns these shared objects for near areas, so callers must not
		/// dispose them.
		/// </summary>
		static private GraphicsPath _LeftRect;
		static private GraphicsPath _RightRect;
		static private GraphicsPath _TopRect;
		static private GraphicsPath _BottomRect;
		static private GraphicsPath _CenterRect;
		/// <summary>
		/// Union of the five arm paths, built once in the static constructor. AddPath copies the
		/// figures, so rebuilding the arm paths later does not change this path.
		/// </summary>
		static private GraphicsPath _RegionPath;
		/// <summary>
		/// Per-instance cache of the near selector shape. It stays null until GetSelectorRegion
		/// runs, and DrawSelector draws nothing while it is null.
		/// </summary>
		private Region _SelectorRegion;
		private Region _SelectorFarRegion;
		/// <summary>
		/// Records the bounds the far region was built for, so GetSelectorFarRegion can tell when
		/// it must rebuild.
		/// </summary>
		private Rectangle _SelectorFarBounds;
		static DefaultDockSelectorHandler()
		{
			// The arm paths must exist before they are merged below, so CalculatePaths runs first.
			DefaultDockSelectorHandler.CalculatePaths();

			_RegionPath = new System.Drawing.Drawing2D.GraphicsPath();
			_RegionPath.AddPath(_LeftRect, true);
			_RegionPath.AddPath(_RightRect, true);
			_RegionPath.AddPath(_TopRect, true);
			_RegionPath.AddPath(_BottomRect, true);
			_RegionPath.AddPath(_CenterRect, true);
		}
		/// <summary>
		/// Builds the five arms in a fixed layout that spans 0 to 89 pixels on each axis. Existing
		/// paths are disposed first, so a rebuild releases their GDI+ handles.
		/// </summary>
		private static void CalculatePaths()
		{
			if (_LeftRect != null)
			{
				_LeftRect.Dispose();
				_LeftRect = null;
			}

			if (_RightRect != null)
			{
				_RightRect.Dispose();
				_RightRect = null;
			}

			if (_TopRect != null)
			{
				_TopRect.Dispose();
				_TopRect = null;
			}

			if (_BottomRect != null)
			{
				_BottomRect.Dispose();
				_BottomRect = null;
			}

			if (_CenterRect != null)
			{
				_CenterRect.Dispose();
				_CenterRect = null;
			}

			// Each arm is an eight-point polygon. It starts as a 29-pixel bar at the outer edge
			// (the left one covers y 30 to 59 from x 0) and flares into an angled end beside the
			// center square.
			_LeftRect = new GraphicsPath();
			_LeftRect.AddPolygon(new Point[] {
			                                 	new Point(30, 33),
			                                 	new Point(25, 28),
			                                 	new Point(23, 30),
			                                 	new Point(0, 30),
			                                 	new Point(0, 59),
			                                 	new Point(24, 59),
			                                 	new Point(26, 61),
			                                 	new Point(31, 56)
			                                 });

			_RightRect = new GraphicsPath();
			_RightRect.AddPolygon(new Point[] {
			                                 	new Point(58, 33),
			                                 	new Point(64, 28),
			                                 	new Point(66, 30),
			                                 	new Point(89, 30),
			                                 	new Point(89, 59),
			                                 	new Point(65, 59),
			                                 	new Point(63, 61),
			                                 	new Point(58, 56)
			                                 });

			_TopRect = new GraphicsPath();
			_TopRect.AddPolygon(new Point[] {
			                                	new Point(33, 30),
			                                	new Point(28, 25),
			                                	new Point(30, 23),
			                                	new Point(30, 0),
			                                	new Point(59, 0),
			                                	new Point(59, 23),
			                                	new Point(61, 25),
			                                	new Point(56, 30)
			                                });

			_BottomRect = new GraphicsPath();
			_BottomRect.AddPolygon(new Point[] {
			                                   	new Point(56, 58),
			                                   	new Point(61, 63),
			                                   	new Point(59, 65),
			                                   	new Point(59, 89),
			                                   	new Point(30, 89),
			                                   	new Point(30, 65),
			                                   	new Point(28, 63),
			                                   	new Point(33, 58)
			                                   });

			// The center is the square from 33 to 56 on both axes. The arms stop just short of it
			// (the left arm reaches x 31), so most points fall inside one shape only.
			_CenterRect = new GraphicsPath();
			_CenterRect.AddPolygon(new Point[] {
			                                   	new Point(33, 33),
			                                   	new Point(33, 56),
			                                   	new Point(56, 56),
			                                   	new Point(56, 33)
			                                   });
		}

		/// <summary>
		/// Builds the same five shapes from sizes instead of fixed points. It draws the left arrow
		/// once, then clones it and rotates the clones to get the top, right and bottom arrows.
		/// Example with w=30, m=3, h=24: cellDif is 33, halfW is 15 and quartW is 7 (integer
		/// division), so the center square spans 33 to 57.
		/// </summary>
		private static void CalculatePathsByRotation(int w, int h, int m, int b)
		{
			Matrix matrix = new Matrix();

			int cellDif = w + m;
			int halfW = w/2;
			int quartW = halfW/2;

			int halfH = h/2;

			// mid is the center of the square that runs from cellDif to cellDif+h. Both
			// coordinates use halfH, so mid lies on the diagonal; with the example sizes it is
			// (45,45).
			PointF mid = new PointF(cellDif + halfH, cellDif + halfH);

			float midY = mid.Y;

			if (_LeftRect != null)
			{
				_LeftRect.Dispose();
				_LeftRect = null;
			}

			if (_RightRect != null)
			{
				_RightRect.Dispose();
				_RightRect = null;
			}

			if (_TopRect != null)
			{
				_TopRect.Dispose();
				_TopRect = null;
			}

			if (_BottomRect != null)
			{
				_BottomRect.Dispose();
				_BottomRect = null;
			}

			if (_CenterRect != null)
			{
				_CenterRect.Dispose();
				_CenterRect = null;
			}

			// Left arrow with its apex at (0, midY) and a bar from halfW to w. With the example
			// sizes the apex is (0,45), the bar covers x 15 to 30 and y 35 to 55, and the
			// shoulders reach y 28 and 62.
			_LeftRect = new GraphicsPath();
			_LeftRect.AddPolygon( new Point[] {
											 	new Point( 0, (int)midY ),
											 	new Point( halfW, cellDif + h + quartW - 2),
											 	new Point( halfW, cellDif + h - 2),
											 	new Point( w, cellDif + h - 2),
											 	new Point( w, cellDif + 2),
											 	new Point( halfW , cellDif + 2 ),
											 	new Point( halfW, cellDif + 2 - quartW ),
											 	new Point( 0, (int)midY )
											 } );

			// RotateAt with Append adds to the same matrix each time, so the three clones are
			// turned 90, 180 and 270 degrees about mid. GDI+ turns positive angles clockwise on
			// screen, so the left arrow becomes top, then right, then bottom.
			matrix.RotateAt( 90.0f, mid, MatrixOrder.Append );
			_TopRect = _LeftRect.Clone() as GraphicsPath;
			_TopRect.Transform( matrix );

			matrix.RotateAt( 90.0f, mid, MatrixOrder.Append );
			_RightRect = _LeftRect.Clone() as GraphicsPath;
			_RightRect.Transform( matrix );

			matrix.RotateAt( 90.0f, mid, MatrixOrder.Append );
			_BottomRect = _LeftRect.Clone() as GraphicsPath;
			_BottomRect.Transform( matrix );

			_CenterRect = new GraphicsPath();
			_CenterRect.AddPolygon( new Point[] {
											   	new Point( cellDif, cellDif ),
											   	new Point( cellDif, cellDif + h ),
											   	new Point( cellDif + h, cellDif + h ),
											   	new Point( cellDif + h, cellDif ),
											   } );
		}

		public DefaultDockSelectorHandler()
		{
			_SelectorRegion = null;
			_SelectorFarRegion = null;
		}

		/// <summary>
		/// Near areas return the shared static paths, which the caller must not dispose. Far areas
		/// return a new rectangle path that the caller owns. None, or any other value, returns
		/// null. Only the width and height of bounds are used, so far rectangles are placed
		/// relative to (0,0), not to bounds.Location.
		/// </summary>
		protected virtual GraphicsPath GetSelectorAreaPath( Rectangle bounds, DockSelectorArea area )
		{
			GraphicsPath path = null;
			int w = bounds.Width;
			int h = bounds.Height;
			// Each far target is 32 pixels deep from its edge and 29 pixels wide, centered along
			// that edge; top and bottom swap the two sizes.
			int halfW = 32;
			int halfH = 29;

			switch ( area )
			{
				case DockSelectorArea.Left :
					path = _LeftRect;
					break;

				case DockSelectorArea.Top :
					path = _TopRect;
					break;

				case DockSelectorArea.Right :
					path = _RightRect;
					break;

				case DockSelectorArea.Bottom :
					path = _BottomRect;
					break;

				case DockSelectorArea.Center :
					path = _CenterRect;
					break;

				// Example for bounds of 400x300: FarLeft is (0,135,32,29), FarTop is
				// (185,0,29,32), FarRight is (368,135,32,29) and FarBottom is (185,268,29,32).
				case DockSelectorArea.FarLeft :
					path = new GraphicsPath();
					path.AddRectangle( new Rectangle( 0, (h - halfH) / 2, halfW, halfH ) );
					break;

				case DockSelectorArea.FarTop :
					path = new GraphicsPath();
					path.AddRectangle( new Rectangle( (w - halfH) / 2, 0, halfH, halfW ) );
					break;

				case DockSelectorArea.FarRight :
					path = new GraphicsPath();
					path.AddRectangle( new Rectangle( w - halfW, ( h - halfH ) / 2, halfW, halfH ) );
					break;

				case DockSelectorArea.FarBottom :
					path = new GraphicsPath();
					path.AddRectangle( new Rectangle( (w - halfH) / 2, h - halfW, halfH, halfW ) );
					break;
			}

			return path;
		}

		/// <summary>
		/// Built once per instance and then returned as the same object each time.
		/// </summary>
		protected override Region GetSelectorRegion()
		{
			if ( _SelectorRegion == null )
			{
				// This octagon spans x 25 to 64 and y 25 to 63. Adding it to the union fills the
				// gaps between the arms, so the region is one solid cross shape.
				GraphicsPath ce = new GraphicsPath();
				ce.AddPolygon( new Point[]
			                 	{
			                 		new Point( 25, 28 ),
			                 		new Point( 28, 25 ),
			                 		new Point( 61, 25 ),
			                 		new Point( 64, 28 ),
									new Point( 64, 60 ),
									new Point( 61, 63 ),
									new Point( 28, 63 ),
									new Point( 25, 60 )
			                 	} );

				_SelectorRegion = new Region( _RegionPath );
				_SelectorRegion.Union( ce );
			}

			return _SelectorRegion;
		}

		/// <summary>
		/// Rebuilt only when there is no region yet or ScreenFarBounds has changed since the last
		/// build; otherwise the cached region is returned.
		/// </summary>
		protected override Region GetSelectorFarRegion()
		{
			Rectangle bounds = this.ScreenFarBounds;

			if (_SelectorFarRegion == null || _SelectorFarBounds != bounds)
			{
				_SelectorFarBounds = bounds;
				// The region of the old bounds is replaced on the far form by the caller, Display.
				if (_SelectorFarRegion != null)
					_SelectorFarRegion.Dispose();
				// A new Region starts out infinite, so it is emptied before the four far
				// rectangles are added. Each far path is a fresh object, so it is disposed right
				// after use.
				_SelectorFarRegion = new Region();
				_SelectorFarRegion.MakeEmpty();
				using ( GraphicsPath path = GetSelectorAreaPath( bounds, DockSelectorArea.FarLeft ) )
					_SelectorFarRegion.Union( path );
				using ( GraphicsPath path = GetSelectorAreaPath( bounds, DockSelectorArea.FarTop ) )
					_SelectorFarRegion.Union( path );
				using ( GraphicsPath path = GetSelectorAreaPath( bounds, DockSelectorArea.FarRight ) )
					_SelectorFarRegion.Union( path );
				using ( GraphicsPath path = GetSelectorAreaPath( bounds, DockSelectorArea.FarBottom ) )
					_SelectorFarRegion.Union( path );
			}

			return _SelectorFarRegion;
		}

		/// <summary>
		/// Draws the DockSel image at the origin, then outlines the selected arm in MidnightBlue
		/// with an inset 1-pixel pen.
		/// </summary>
		protected override void DrawSelector( Graphics g )
		{
			if (_SelectorRegion != null)
			{
				g.CompositingQuality = CompositingQuality.HighQuality;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;
				g.SmoothingMode = SmoothingMode.HighQuality;
				g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

				Point[] points = null;

				// The arm cases trace three sides of the outer bar and leave the side facing the
				// center open. Center repeats its first point, so its outline closes. Any other
				// area leaves points null, and only the image is drawn.
				switch ( this.SelectorArea )
				{
					case DockSelectorArea.Left :
						points = new Point[] {
						                     	new Point(23, 30),
						                     	new Point(0, 30),
						                     	new Point(0, 59),
						                     	new Point(23, 59)
						                     };
						break;

					case DockSelectorArea.Right :
						points = new Point[] {
						                     	new Point(65, 30),
						                     	new Point(89, 30),
						                     	new Point(89, 59),
						                     	new Point(65, 59)
						                     };
						break;

					case DockSelectorArea.Top :
						points = new Point[] {
						                     	new Point(30, 23),
						                     	new Point(30, 0),
						                     	new Point(59, 0),
						                     	new Point(59, 23)
						                     };
						break;

					case DockSelectorArea.Bottom :
						points = new Point[] {
						                     	new Point(30, 65),
						                     	new Point(30, 89),
						                     	new Point(59, 89),
						                     	new Point(59, 65)
						                     };
						break;

					case DockSelectorArea.Center :
						points = new Point[] {
						                     	new Point(33, 33),
						                     	new Point(33, 56),
						                     	new Point(56, 56),
						                     	new Point(56, 33),
						                     	new Point(33, 33)
						                     };
						break;
				}

				Image image = Resources.DockSel;
				// The image is drawn first so the outline lands on top of it.
				g.DrawImage( image, 0f, 0f, image.Width, image.Height );

				if ( points != null )
				{
					using (Pen p = new Pen( Color.MidnightBlue, 1f ))
					{
						p.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
						p.EndCap = LineCap.Square;
						p.LineJoin = LineJoin.MiterClipped;
						p.StartCap = LineCap.Square;
						g.DrawLines( p, points );
					}
				}
			}
		}

		/// <summary>
		/// Computes the bounding rectangle of each far target, draws that direction's image at the
		/// rectangle's top-left at the image's own size, and outlines the selected target.
		/// </summary>
		protected override void DrawFarSelector( Graphics g )
		{
			if ( _SelectorFarRegion != null )
			{
				Rectangle bounds = this.ScreenFarBounds;
				Rectangle leftRect, topRect, rightRect, bitRect;
				// Ceiling rounds the float bounds up to whole pixels. Each path is a new object,
				// so each is disposed after its bounds are read.
				using ( GraphicsPath path = GetSelectorAreaPath( bounds, DockSelectorArea.FarLeft ) )
					leftRect = Rectangle.Ceiling( path.GetBounds() );
				using ( GraphicsPath path = GetSelectorAreaPath( bounds, DockSelectorArea.FarTop ) )
					topRect = Rectangle.Ceiling( path.GetBounds() );
				using ( GraphicsPath path = GetSelectorAreaPath( bounds, DockSelectorArea.FarRight ) )
					rightRect = Rectangle.Ceiling( path.GetBounds() );
				using ( GraphicsPath path = GetSelectorAreaPath( bounds, DockSelectorArea.FarBottom ) )
					bitRect = Rectangle.Ceiling( path.GetBounds() );
				// Stays Empty when a near area or None is selected, and then no outline is drawn.
				Rectangle currentRect = Rectangle.Empty;

				g.CompositingQuality = CompositingQuality.HighQuality;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;
				g.SmoothingMode = SmoothingMode.HighQuality;
				g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

				g.DrawImage( Resources.SelLeftSingle, leftRect.Left, leftRect.Top, Resources.SelLeftSingle.Width, Resources.SelLeftSingle.Height );
				g.DrawImage( Resources.SelTopSingle, topRect.Left, topRect.Top, Resources.SelTopSingle.Width, Resources.SelTopSingle.Height );
				g.DrawImage( Resources.SelRightSingle, rightRect.Left, rightRect.Top, Resources.SelRightSingle.Width, Resources.SelRightSingle.Height );
				g.DrawImage( Resources.SelBottomSingle, bitRect.Left, bitRect.Top, Resources.SelBottomSingle.Width, Resources.SelBottomSingle.Height );

				switch ( this.SelectorArea )
				{
					case DockSelectorArea.FarLeft :
						currentRect = leftRect;
						break;

					case DockSelectorArea.FarTop :
						currentRect = topRect;
						break;

					case DockSelectorArea.FarRight :
						currentRect = rightRect;
						break;

					case DockSelectorArea.FarBottom :
						currentRect = bitRect;
						break;
				}

				if ( currentRect != Rectangle.Empty )
				{
					using ( Pen p = new Pen( Color.MidnightBlue, 1f ) )
					{
						p.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
						p.EndCap = LineCap.Square;
						p.LineJoin = LineJoin.MiterClipped;
						p.StartCap = LineCap.Square;

						g.DrawRectangle( p, currentRect );
					}
				}
			}
		}

		/// <summary>
		/// Tests the arms in the order left, right, top, bottom, center, and the first hit wins.
		/// The point must be in the same pixel space as the static paths. A point that hits nothing
		/// sets None.
		/// </summary>
		protected override void OnDragOverSelector( Point clientPoint )
		{
			DockSelectorArea newArea = DockSelectorArea.None;

			if ( _LeftRect.IsVisible( clientPoint ) )
			{
				newArea = DockSelectorArea.Left;
			}
			else if ( _RightRect.IsVisible( clientPoint ) )
			{
				newArea = DockSelectorArea.Right;
			}
			else if ( _TopRect.IsVisible( clientPoint ) )
			{
				newArea = DockSelectorArea.Top;
			}
			else if ( _BottomRect.IsVisible( clientPoint ) )
			{
				newArea = DockSelectorArea.Bottom;
			}
			else if ( _CenterRect.IsVisible( clientPoint ) )
			{
				newArea = DockSelectorArea.Center;
			}

			this.SelectorArea = newArea;
		}

		/// <summary>
		/// Each test overwrites the previous one, so if shapes overlap, the last hit wins. The
		/// rectangles start at (0,0), so clientPoint must be relative to the far area's top-left
		/// corner. The four fresh paths are disposed before the area is stored.
		/// </summary>
		protected override void OnDragOverFarSelector( Point clientPoint )
		{
			DockSelectorArea newArea = DockSelectorArea.None;
			Rectangle bounds = this.ScreenFarBounds;
			GraphicsPath leftPath = GetSelectorAreaPath( bounds, DockSelectorArea.FarLeft );
			GraphicsPath topPath = GetSelectorAreaPath( bounds, DockSelectorArea.FarTop );
			GraphicsPath rightPath = GetSelectorAreaPath( bounds, DockSelectorArea.FarRight );
			GraphicsPath bitPath = GetSelectorAreaPath( bounds, DockSelectorArea.FarBottom );

			if ( leftPath.IsVisible( clientPoint ) )
			{
				newArea = DockSelectorArea.FarLeft;
			}

			if ( topPath.IsVisible( clientPoint ) )
			{
				newArea = DockSelectorArea.FarTop;
			}

			if ( rightPath.IsVisible( clientPoint ) )
			{
				newArea = DockSelectorArea.FarRight;
			}

			if ( bitPath.IsVisible( clientPoint ) )
			{
				newArea = DockSelectorArea.FarBottom;
			}

			leftPath.Dispose();
			topPath.Dispose();
			rightPath.Dispose();
			bitPath.Dispose();
			this.SelectorArea = newArea;
		}

		protected override void OnLeaveSelector()
		{
			this.SelectorArea = DockSelectorArea.None;
		}
	}
}
