/*
 * Holds one shared manager, reached through Active, that decides which ColorTable the UI controls
 * paint with, along with static state: the detected Windows theme style, a system-colour table and
 * a blank background image. An instance's RenderStyle selects its table. Blue, Silver and Olive
 * map to fixed palettes, Themed maps to the palette for the detected Luna colour scheme or to
 * system colours, Custom maps to a skin's table or the caller's, and anything else maps to system
 * colours. Each palette is filled in two passes: a Fill*ColorTable method sets the base entries,
 * then FillPaintedColors derives the caption, tab, border and background entries from them. Tables
 * are built lazily on first read and cached per instance, and DefaultColorTable hands out that
 * same cached object, not a copy. A RenderStyle change raises RenderStyleChanged on its instance,
 * and on the active instance it also raises a static event that every other undisposed instance
 * re-raises on itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using EvroVio.Base;
using EvroVio.UI.Win32;

namespace EvroVio.UI
{
    #region Delegates

    /// <summary>
    /// Represents a method for handling the RenderStyleChanged event of the UserInterfaceManager class.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">An <see cref="RenderStyleChangedEventArgs"/> that contains the event data.</param>
    public delegate void RenderStyleChangedEventHandler(object sender, RenderStyleChangedEventArgs e);

    #endregion
    
    #region UserInterfaceManager class

    /// <summary>
    /// Provides singleton support for user interface features.
    /// </summary>
    [LicenseProvider(typeof(GlobalLicenseProvider))]
    public class UserInterfaceManager : IDisposable
    {
        #region Static members

        /// <summary>
        /// The instance Active returns; it stays null until Active is first read or first assigned
        /// a non-null value.
        /// </summary>
        private static UserInterfaceManager _Active;
        /// <summary>
        /// Remembers the instance Active created for itself, so the setter can tell it apart from
        /// caller-supplied instances and dispose only that one.
        /// </summary>
        private static UserInterfaceManager _DefaultActive;
        /// <summary>
        /// Shared by every instance: both the Themed fallback and the None/default style hand out
        /// this one object.
        /// </summary>
        private static ColorTable _SystemColorTable;
        /// <summary>
        /// Detected in the static constructor and again by RefreshThemeStyle; InitDefaultColorTable
        /// and GetStyledColorTable read it only when the style is Themed.
        /// </summary>
        private static ThemeStyle _ThemeStyle;
        /// <summary>
        /// Created on first read and then kept and shared for the life of the process.
        /// </summary>
        private static Image _EmptyBackgroundImage;

        #region Events

        /// <summary>
        /// Static event that every instance subscribes to in its constructor; OnRenderStyleChanged
        /// raises it only from the active instance.
        /// </summary>
        private static event RenderStyleChangedEventHandler _ActiveRenderStyleChanged;

        /// <summary>
        /// Raised by RefreshThemeStyle with a null sender, since no instance is involved.
        /// </summary>
        private static event EventHandler _SystemColorsChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="UserInterfaceManager"/> the active instance of this class.
        /// </summary>
        public static UserInterfaceManager Active
        {
            get
            {
                // When nothing has been assigned, the first read creates a default instance; its
                // constructor subscribes it to the static render-style event like any other
                // instance.
                if (_Active == null)
                {
                    // Both fields point to the same object, so a later assignment to Active
                    // recognizes it as self-created and disposes it.
                    _Active = _DefaultActive = new UserInterfaceManager();
                }

                return _Active;
            }
            set
            {
                // A null value is ignored, so Active can never be cleared back to lazy creation.
                // A replaced instance that the class created itself is disposed; one the caller
                // set is the caller's to dispose.
                if ((value != null) && (value != _Active))
                {
                    // Disposing the old default unsubscribes it from the static event, so it stops
                    // re-raising the active instance's render-style changes.
                    if ((_Active != null) && (_Active == _DefaultActive))
                    {
                        _DefaultActive.Dispose();
                    }

                    // Code that cached the previous instance keeps using it; only later reads of
                    // Active see the new value.
                    _Active = value;
                }
            }
        }

        /// <summary>
        /// Gets the default system color table.
        /// </summary>
        public static ColorTable SystemColorTable
        {
            get
            {
                // Built from SystemColors on the first read; nothing in this class rebuilds it
                // later, not even RefreshThemeStyle.
                if (_SystemColorTable == null)
                {
                    _SystemColorTable = new ColorTable();
                    // One call sets both the system base entries and the derived painted entries.
                    FillSystemColorTable(_SystemColorTable);
                }

                return _SystemColorTable;
            }
        }
        
        /// <summary>
        /// Returns the currently selected theme style.
        /// </summary>
        public ThemeStyle ThemeStyle
        {
            get
            {
                // Returns the static value, so every instance reports the last detected theme, not
                // a per-instance setting.
                return _ThemeStyle;
            }
        }
        
        /// <summary>
        /// Gets an empty background image.
        /// </summary>
        public static Image EmptyBackgroundImage
        {
            get
            {
                if (_EmptyBackgroundImage == null)
                {
                    // A 1x1 bitmap made transparent; every caller receives this same object, so
                    // disposing it would break every later reader of the property.
                    _EmptyBackgroundImage = new Bitmap(1, 1);
                    ((Bitmap)_EmptyBackgroundImage).MakeTransparent();
                }

                return _EmptyBackgroundImage;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the render style of the <see cref="Active"/> instance is changed.
        /// </summary>
        public static event RenderStyleChangedEventHandler ActiveRenderStyleChanged
        {
            add
            {
                // The handler is stored in a static event, so its target stays reachable until the
                // handler is removed.
                _ActiveRenderStyleChanged += value;
            }
            remove
            {
                _ActiveRenderStyleChanged -= value;
            }
        }

        /// <summary>
        /// Occurs when the system colors change.
        /// </summary>
        public static event EventHandler SystemColorsChanged
        {
            add
            {
                // Handlers run each time RefreshThemeStyle is called.
                _SystemColorsChanged += value;
            }
            remove
            {
                _SystemColorsChanged -= value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Called when the class is first accessed this constructor checks the license of the component.
        /// </summary>
        /// <remarks>
        /// The license check is placed in a static constructor wo increase performance because the component can be be used very often
        /// throughout the user interface controls.
        /// </remarks>
        static UserInterfaceManager()
        {
            // Demand a valid license for this component...
            CheckLicense();

            // Get the current theme style...
            _ThemeStyle = GetCurrentThemeStyle();
        }

        #endregion

        #region License related methods

        /// <summary>
        /// Checks the license and shows a message box.
        /// </summary>
        public static void CheckLicense()
        {
            // Asks LicenseManager, which uses the GlobalLicenseProvider named in the class
            // attribute. An invalid license only shows a message and the method returns normally.
            // Because the static constructor calls this method, the message appears on first use
            // of the class, and callers may invoke it again.
            if (!LicenseManager.IsLicensed(typeof(UserInterfaceManager)))
            {
                // The box is modal, so the calling thread waits until the user dismisses it.
                MessageBox.Show(
                    "A valid license for the EvroVio component library could not be found.\n" +
                    "Without a valid license the library can only be used for demo purposes.\n" +
                    "Licenses can be purchased at http://www.componentvendor.example",
                    "EvroVio: Invalid License",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        #endregion

        #region Color table overwrites

        /// <summary>
        /// Fills the colortable with the blue theme colors.
        /// </summary>
        public static void FillBlueColorTable(ColorTable colorTable)
        {
            // Base palette entries. FillPaintedColors, called at the end, reads
            // InactiveCaptionGradientBegin/End, ActiveBackground, ActiveCaption, HotTrack,
            // ActiveCaptionGradientFirstColorBegin and ActiveCaptionButtonBorder, so all of these
            // must be set before that call.
            colorTable[SkinColors.CaptionIcon] = Color.FromArgb(0, 0, 0);
            colorTable[SkinColors.CaptionIconBackground] = Color.White;

            // FillPaintedColors also uses this gradient as the unselected caption colours and the
            // unselected and hovered-selected tab colours.
            colorTable[SkinColors.InactiveCaptionGradientBegin] = Color.FromArgb(227, 239, 255);
            colorTable[SkinColors.InactiveCaptionGradientEnd] = Color.FromArgb(123, 164, 224);

            colorTable[SkinColors.InactiveCaptionButtonBorderHot] = Color.FromArgb(255, 223, 154);
            colorTable[SkinColors.InactiveCaptionButtonBorderPressed] = Color.FromArgb(255, 166, 76);

            // The hot gradient runs from the darker colour to the lighter one, and the pressed
            // gradient uses the same two colours in reverse.
            colorTable[SkinColors.InactiveCaptionButtonGradientHotBegin] = Color.FromArgb(255, 166, 76);
            colorTable[SkinColors.InactiveCaptionButtonGradientHotEnd] = Color.FromArgb(255, 223, 154);

            colorTable[SkinColors.InactiveCaptionButtonGradientPressedBegin] = Color.FromArgb(255, 223, 154);
            colorTable[SkinColors.InactiveCaptionButtonGradientPressedEnd] = Color.FromArgb(255, 166, 76);

            colorTable[SkinColors.ActiveCaptionButtonBorder] = Color.FromArgb(172, 168, 153);
            colorTable[SkinColors.InactiveCaptionButtonBorder] = Color.FromArgb(172, 168, 153);
            colorTable[SkinColors.ActiveWindowCaptionButtonBorder] = Color.FromArgb(172, 168, 153);
            colorTable[SkinColors.InactiveWindowCaptionButtonBorder] = Color.FromArgb(172, 168, 153);
     
            // The background is repeated below as the second active and the first and third
            // inactive caption gradient colours; FillPaintedColors also copies it to ControlBack.
            colorTable[SkinColors.ActiveBackground] = Color.FromArgb(236, 233, 216);
            colorTable[SkinColors.InactiveBackground] = Color.FromArgb(236, 233, 216);

            colorTable[SkinColors.ActiveCaptionGradientFirstColorBegin] = Color.White;
            colorTable[SkinColors.ActiveCaptionGradientFirstColorEnd] = Color.White;

            colorTable[SkinColors.ActiveCaptionGradientSecondColorBegin] = Color.FromArgb(236, 233, 216);
            colorTable[SkinColors.ActiveCaptionGradientSecondColorEnd] = Color.FromArgb(236, 233, 216);

            colorTable[SkinColors.ActiveCaptionGradientThirdColorBegin] = Color.White;
            colorTable[SkinColors.ActiveCaptionGradientThirdColorEnd] = Color.White;

            colorTable[SkinColors.InactiveCaptionGradientFirstColorBegin] = Color.FromArgb(236, 233, 216);
            colorTable[SkinColors.InactiveCaptionGradientFirstColorEnd] = Color.FromArgb(236, 233, 216);

            colorTable[SkinColors.InactiveCaptionGradientSecondColorBegin] = Color.White;
            colorTable[SkinColors.InactiveCaptionGradientSecondColorEnd] = Color.White;

            colorTable[SkinColors.InactiveCaptionGradientThirdColorBegin] = Color.FromArgb(236, 233, 216);
            colorTable[SkinColors.InactiveCaptionGradientThirdColorEnd] = Color.FromArgb(236, 233, 216);

            colorTable[SkinColors.ActiveCaptionButtonText] = Color.White;
            colorTable[SkinColors.InactiveCaptionButtonText] = Color.White;

            colorTable[SkinColors.ActiveCaptionText] = Color.White;
            colorTable[SkinColors.InactiveCaptionText] = Color.White;

            colorTable[SkinColors.ActiveWindowCaptionButtonBackground] = Color.FromArgb(172, 168, 153);
            colorTable[SkinColors.InactiveWindowCaptionButtonBackground] = Color.FromArgb(172, 168, 153);
 
            colorTable[SkinColors.ActiveCaption] = Color.FromArgb(127, 157, 185);
            colorTable[SkinColors.InactiveCaption] = Color.FromArgb(127, 157, 185);

            // HotTrack feeds every hovered caption, tab and border colour and the docking select
            // area, so changing it recolours all hover states.
            colorTable[SkinColors.HotTrack] = Color.CornflowerBlue;

            // Must stay last, because it copies from the entries set above.
            FillPaintedColors(colorTable);
        }

        /// <summary>
        /// Fills the colortable with the silver theme colors.
        /// </summary>
        public static void FillSilverColorTable(ColorTable colorTable)
        {
            // Same keys and layout as the blue palette. Only the inactive caption gradient, the
            // background (and the gradient entries that repeat it) and HotTrack differ.
            colorTable[SkinColors.CaptionIcon] = Color.FromArgb(0, 0, 0);
            colorTable[SkinColors.CaptionIconBackground] = Color.White;

            colorTable[SkinColors.InactiveCaptionGradientBegin] = Color.FromArgb(249, 249, 255);
            colorTable[SkinColors.InactiveCaptionGradientEnd] = Color.FromArgb(147, 145, 176);

            colorTable[SkinColors.InactiveCaptionButtonBorderHot] = Color.FromArgb(255, 223, 154);
            colorTable[SkinColors.InactiveCaptionButtonBorderPressed] = Color.FromArgb(255, 166, 76);

            colorTable[SkinColors.InactiveCaptionButtonGradientHotBegin] = Color.FromArgb(255, 166, 76);
            colorTable[SkinColors.InactiveCaptionButtonGradientHotEnd] = Color.FromArgb(255, 223, 154);

            colorTable[SkinColors.InactiveCaptionButtonGradientPressedBegin] = Color.FromArgb(255, 223, 154);
            colorTable[SkinColors.InactiveCaptionButtonGradientPressedEnd] = Color.FromArgb(255, 166, 76);

            colorTable[SkinColors.ActiveCaptionButtonBorder] = Color.FromArgb(172, 168, 153);
            colorTable[SkinColors.InactiveCaptionButtonBorder] = Color.FromArgb(172, 168, 153);
            colorTable[SkinColors.ActiveWindowCaptionButtonBorder] = Color.FromArgb(172, 168, 153);
            colorTable[SkinColors.InactiveWindowCaptionButtonBorder] = Color.FromArgb(172, 168, 153);
     
            colorTable[SkinColors.ActiveBackground] = Color.FromArgb(224, 223, 223);
            colorTable[SkinColors.InactiveBackground] = Color.FromArgb(224, 223, 223);

            colorTable[SkinColors.ActiveCaptionGradientFirstColorBegin] = Color.White;
            colorTable[SkinColors.ActiveCaptionGradientFirstColorEnd] = Color.White;

            colorTable[SkinColors.ActiveCaptionGradientSecondColorBegin] = Color.FromArgb(224, 223, 223);
            colorTable[SkinColors.ActiveCaptionGradientSecondColorEnd] = Color.FromArgb(224, 223, 223);

            colorTable[SkinColors.ActiveCaptionGradientThirdColorBegin] = Color.White;
            colorTable[SkinColors.ActiveCaptionGradientThirdColorEnd] = Color.White;

            colorTable[SkinColors.InactiveCaptionGradientFirstColorBegin] = Color.FromArgb(224, 223, 223);
            colorTable[SkinColors.InactiveCaptionGradientFirstColorEnd] = Color.FromArgb(224, 223, 223);

            colorTable[SkinColors.InactiveCaptionGradientSecondColorBegin] = Color.White;
            colorTable[SkinColors.InactiveCaptionGradientSecondColorEnd] = Color.White;

            colorTable[SkinColors.InactiveCaptionGradientThirdColorBegin] = Color.FromArgb(224, 223, 223);
            colorTable[SkinColors.InactiveCaptionGradientThirdColorEnd] = Color.FromArgb(224, 223, 223);

            colorTable[SkinColors.ActiveCaptionButtonText] = Color.White;
            colorTable[SkinColors.InactiveCaptionButtonText] = Color.White;

            colorTable[SkinColors.ActiveCaptionText] = Color.White;
            colorTable[SkinColors.InactiveCaptionText] = Color.White;

            colorTable[SkinColors.ActiveWindowCaptionButtonBackground] = Color.FromArgb(172, 168, 153);
            colorTable[SkinColors.InactiveWindowCaptionButtonBackground] = Color.FromArgb(172, 168, 153);
 
            colorTable[SkinColors.ActiveCaption] = Color.FromArgb(127, 157, 185);
            colorTable[SkinColors.InactiveCaption] = Color.FromArgb(127, 157, 185);

            // Silver (192,192,192) has a lightness of (192+192)/2/255 ≈ 0.75, so ReadableOn gives
            // black text on hovered tabs.
            colorTable[SkinColors.HotTrack] = Color.Silver;

            // Must stay last, because it derives entries from those set above.
            FillPaintedColors(colorTable);
        }

        /// <summary>
        /// Fills the colortable with the olive theme colors.
        /// </summary>
        public static void FillOliveColorTable(ColorTable colorTable)
        {
            // Same keys as the blue and silver palettes; the olive-specific values are the
            // inactive caption gradient, the background and HotTrack.
            colorTable[SkinColors.CaptionIcon] = Color.FromArgb(0, 0, 0);
            colorTable[SkinColors.CaptionIconBackground] = Color.White;

            colorTable[SkinColors.InactiveCaptionGradientBegin] = Color.FromArgb(255, 255, 237);
            colorTable[SkinColors.InactiveCaptionGradientEnd] = Color.FromArgb(181, 196, 143);

            colorTable[SkinColors.InactiveCaptionButtonBorderHot] = Color.FromArgb(255, 223, 154);
            colorTable[SkinColors.InactiveCaptionButtonBorderPressed] = Color.FromArgb(255, 166, 76);

            colorTable[SkinColors.InactiveCaptionButtonGradientHotBegin] = Color.FromArgb(255, 166, 76);
            colorTable[SkinColors.InactiveCaptionButtonGradientHotEnd] = Color.FromArgb(255, 223, 154);

            colorTable[SkinColors.InactiveCaptionButtonGradientPressedBegin] = Color.FromArgb(255, 223, 154);
            colorTable[SkinColors.InactiveCaptionButtonGradientPressedEnd] = Color.FromArgb(255, 166, 76);

            colorTable[SkinColors.ActiveCaptionButtonBorder] = Color.FromArgb(172, 168, 153);
            colorTable[SkinColors.InactiveCaptionButtonBorder] = Color.FromArgb(172, 168, 153);
            colorTable[SkinColors.ActiveWindowCaptionButtonBorder] = Color.FromArgb(172, 168, 153);
            colorTable[SkinColors.InactiveWindowCaptionButtonBorder] = Color.FromArgb(172, 168, 153);
     
            colorTable[SkinColors.ActiveBackground] = Color.FromArgb(236, 233, 233);
            colorTable[SkinColors.InactiveBackground] = Color.FromArgb(236, 233, 233);

            colorTable[SkinColors.ActiveCaptionGradientFirstColorBegin] = Color.White;
            colorTable[SkinColors.ActiveCaptionGradientFirstColorEnd] = Color.White;

            colorTable[SkinColors.ActiveCaptionGradientSecondColorBegin] = Color.FromArgb(236, 233, 233);
            colorTable[SkinColors.ActiveCaptionGradientSecondColorEnd] = Color.FromArgb(236, 233, 233);

            colorTable[SkinColors.ActiveCaptionGradientThirdColorBegin] = Color.White;
            colorTable[SkinColors.ActiveCaptionGradientThirdColorEnd] = Color.White;

            colorTable[SkinColors.InactiveCaptionGradientFirstColorBegin] = Color.FromArgb(236, 233, 233);
            colorTable[SkinColors.InactiveCaptionGradientFirstColorEnd] = Color.FromArgb(236, 233, 233);

            colorTable[SkinColors.InactiveCaptionGradientSecondColorBegin] = Color.White;
            colorTable[SkinColors.InactiveCaptionGradientSecondColorEnd] = Color.White;

            colorTable[SkinColors.InactiveCaptionGradientThirdColorBegin] = Color.FromArgb(236, 233, 233);
            colorTable[SkinColors.InactiveCaptionGradientThirdColorEnd] = Color.FromArgb(236, 233, 233);

            colorTable[SkinColors.ActiveCaptionButtonText] = Color.White;
            colorTable[SkinColors.InactiveCaptionButtonText] = Color.White;

            colorTable[SkinColors.ActiveCaptionText] = Color.White;
            colorTable[SkinColors.InactiveCaptionText] = Color.White;

            colorTable[SkinColors.ActiveWindowCaptionButtonBackground] = Color.FromArgb(172, 168, 153);
            colorTable[SkinColors.InactiveWindowCaptionButtonBackground] = Color.FromArgb(172, 168, 153);
 
            colorTable[SkinColors.ActiveCaption] = Color.FromArgb(127, 157, 185);
            colorTable[SkinColors.InactiveCaption] = Color.FromArgb(127, 157, 185);

            // Olive (128,128,0) has a lightness of (128+0)/2/255 ≈ 0.25, so ReadableOn gives white
            // text on hovered floating tabs in this palette.
            colorTable[SkinColors.HotTrack] = Color.Olive;

            // Must stay last, because it derives entries from those set above.
            FillPaintedColors(colorTable);
        }

        /// <summary>
        /// Fills the colortable with the system theme colors.
        /// </summary>
        public static void FillSystemColorTable(ColorTable colorTable)
        {
            // Maps every base key to a SystemColors value instead of a fixed ARGB colour, so this
            // palette follows the user's Windows colour settings.
            colorTable[SkinColors.CaptionIcon] = SystemColors.AppWorkspace;
            colorTable[SkinColors.CaptionIconBackground] = SystemColors.Window;

            colorTable[SkinColors.InactiveCaptionGradientBegin] = SystemColors.GradientInactiveCaption;
            colorTable[SkinColors.InactiveCaptionGradientEnd] = SystemColors.InactiveCaption;

            // The hot and pressed button entries reuse the inactive and active caption colours,
            // not fixed highlight colours.
            colorTable[SkinColors.InactiveCaptionButtonBorderHot] = SystemColors.GradientInactiveCaption;
            colorTable[SkinColors.InactiveCaptionButtonBorderPressed] = SystemColors.InactiveCaption;

            colorTable[SkinColors.InactiveCaptionButtonGradientHotBegin] = SystemColors.GradientActiveCaption;
            colorTable[SkinColors.InactiveCaptionButtonGradientHotEnd] = SystemColors.ActiveCaption;

            colorTable[SkinColors.InactiveCaptionButtonGradientPressedBegin] = SystemColors.GradientActiveCaption;
            colorTable[SkinColors.InactiveCaptionButtonGradientPressedEnd] = SystemColors.ActiveCaption;

            colorTable[SkinColors.ActiveCaptionButtonBorder] = SystemColors.InactiveBorder;
            colorTable[SkinColors.InactiveCaptionButtonBorder] = SystemColors.InactiveBorder;
            colorTable[SkinColors.ActiveWindowCaptionButtonBorder] = SystemColors.ActiveBorder;
            colorTable[SkinColors.InactiveWindowCaptionButtonBorder] = SystemColors.ActiveBorder;
     
            colorTable[SkinColors.ActiveBackground] = SystemColors.Control;
            colorTable[SkinColors.InactiveBackground] = SystemColors.Control;

            colorTable[SkinColors.ActiveCaptionGradientFirstColorBegin] = SystemColors.ControlLightLight;
            colorTable[SkinColors.ActiveCaptionGradientFirstColorEnd] = SystemColors.ControlLightLight;

            colorTable[SkinColors.ActiveCaptionGradientSecondColorBegin] = SystemColors.Control;
            colorTable[SkinColors.ActiveCaptionGradientSecondColorEnd] = SystemColors.Control;

            colorTable[SkinColors.ActiveCaptionGradientThirdColorBegin] = SystemColors.ControlLightLight;
            colorTable[SkinColors.ActiveCaptionGradientThirdColorEnd] = SystemColors.ControlLightLight;

            colorTable[SkinColors.InactiveCaptionGradientFirstColorBegin] = SystemColors.Control;
            colorTable[SkinColors.InactiveCaptionGradientFirstColorEnd] = SystemColors.Control;

            colorTable[SkinColors.InactiveCaptionGradientSecondColorBegin] = SystemColors.ControlLightLight;
            colorTable[SkinColors.InactiveCaptionGradientSecondColorEnd] = SystemColors.ControlLightLight;

            colorTable[SkinColors.InactiveCaptionGradientThirdColorBegin] = SystemColors.Control;
            colorTable[SkinColors.InactiveCaptionGradientThirdColorEnd] = SystemColors.Control;

            colorTable[SkinColors.ActiveCaptionButtonText] = SystemColors.ControlLightLight;
            colorTable[SkinColors.InactiveCaptionButtonText] = SystemColors.ControlLightLight;

            colorTable[SkinColors.ActiveCaptionText] = SystemColors.ControlLightLight;
            colorTable[SkinColors.InactiveCaptionText] = SystemColors.ControlLightLight;

            colorTable[SkinColors.ActiveWindowCaptionButtonBackground] = SystemColors.InactiveBorder;
            colorTable[SkinColors.InactiveWindowCaptionButtonBackground] = SystemColors.InactiveBorder;
 
            // ActiveCaption takes the border colour here, so the selected caption end and the
            // selected tab borders derived from it appear in that colour.
            colorTable[SkinColors.ActiveCaption] = SystemColors.ActiveBorder;
            colorTable[SkinColors.InactiveCaption] = SystemColors.ActiveBorder;
            colorTable[SkinColors.HotTrack] = SystemColors.HotTrack;

            // Must stay last, because it derives entries from those set above.
            FillPaintedColors(colorTable);
        }
        /// <summary>
        /// Fills the colours that the painting code reads (headings, captions, tabs, borders) from
        /// the colours the table already holds: its inactive caption gradient, background, caption
        /// and hot-track colours. Caption texts are black or white, whichever reads on the heading.
        /// </summary>
        private static void FillPaintedColors(ColorTable colorTable)
        {
            // All seven source colours are read before any entry is written, so overwriting
            // entries below cannot change these inputs.
            Color gradientBegin = colorTable[SkinColors.InactiveCaptionGradientBegin];
            Color gradientEnd = colorTable[SkinColors.InactiveCaptionGradientEnd];
            Color background = colorTable[SkinColors.ActiveBackground];
            Color caption = colorTable[SkinColors.ActiveCaption];
            Color hotTrack = colorTable[SkinColors.HotTrack];
            Color light = colorTable[SkinColors.ActiveCaptionGradientFirstColorBegin];
            Color border = colorTable[SkinColors.ActiveCaptionButtonBorder];

            // The unselected caption uses the inactive caption gradient, and both hovered states
            // end in the hot-track colour.
            colorTable[SkinColors.CaptionUnselected] = gradientBegin;
            colorTable[SkinColors.CaptionUnselectedEnd] = gradientEnd;
            colorTable[SkinColors.CaptionHoveredUnselected] = gradientBegin;
            colorTable[SkinColors.CaptionHoveredUnselectedEnd] = hotTrack;
            // The selected caption runs from hot track to the caption colour; hovered-selected is
            // a flat hot-track fill.
            colorTable[SkinColors.CaptionSelected] = hotTrack;
            colorTable[SkinColors.CaptionSelectedEnd] = caption;
            colorTable[SkinColors.CaptionHoveredSelected] = hotTrack;
            colorTable[SkinColors.CaptionHoveredSelectedEnd] = hotTrack;

            // Each floating-tab state gets a single fill colour, and its text colour is derived
            // from that fill.
            colorTable[SkinColors.FloatingTabUnselected] = gradientEnd;
            colorTable[SkinColors.FloatingTabHoveredUnselected] = hotTrack;
            colorTable[SkinColors.FloatingTabSelected] = caption;
            colorTable[SkinColors.FloatingTabHoveredSelected] = hotTrack;
            // With the blue palette, gradientEnd (123,164,224) has a lightness of (224+123)/2/255
            // ≈ 0.68, which is above 0.5, so unselected floating-tab text is black.
            colorTable[SkinColors.FloatingTabUnselectedText] = ReadableOn(gradientEnd);
            colorTable[SkinColors.FloatingTabHoveredUnselectedText] = ReadableOn(hotTrack);
            colorTable[SkinColors.FloatingTabSelectedText] = ReadableOn(caption);
            colorTable[SkinColors.FloatingTabHoveredSelectedText] = ReadableOn(hotTrack);

            // Each inner array lists one tab kind's keys in the fixed order selected,
            // hovered-selected, unselected, hovered-unselected; the loop body assigns colours by
            // those positions.
            foreach (SkinColors[] tab in new SkinColors[][] {
                new SkinColors[] { SkinColors.TabSelected, SkinColors.TabHoveredSelected, SkinColors.TabUnselected, SkinColors.TabHoveredUnselected },
                new SkinColors[] { SkinColors.AutoHideTabSelected, SkinColors.AutoHideTabHoveredSelected, SkinColors.AutoHideTabUnselected, SkinColors.AutoHideTabHoveredUnselected },
                new SkinColors[] { SkinColors.DockTabSelected, SkinColors.DockTabHoveredSelected, SkinColors.DockTabUnselected, SkinColors.DockTabHoveredUnselected },
                new SkinColors[] { SkinColors.DocumentTabSelected, SkinColors.DocumentTabHoveredSelected, SkinColors.DocumentTabUnselected, SkinColors.DocumentTabHoveredUnselected } })
            {
                // Selected gets the light caption colour, hovered-selected the gradient start,
                // unselected the gradient end, and hovered-unselected the hot-track colour.
                colorTable[tab[0]] = light;
                colorTable[tab[1]] = gradientBegin;
                colorTable[tab[2]] = gradientEnd;
                colorTable[tab[3]] = hotTrack;
            }

            // Only dock and document tabs get border entries; auto-hide and plain tabs have none
            // here.
            colorTable[SkinColors.DockTabSelectedBorder] = caption;
            colorTable[SkinColors.DockTabHoveredSelectedBorder] = hotTrack;
            colorTable[SkinColors.DockTabUnselectedBorder] = border;
            colorTable[SkinColors.DockTabHoveredUnselectedBorder] = hotTrack;
            colorTable[SkinColors.DocumentTabSelectedBorder] = caption;
            colorTable[SkinColors.DocumentTabHoveredSelectedBorder] = hotTrack;
            colorTable[SkinColors.DocumentTabUnselectedBorder] = border;
            colorTable[SkinColors.DocumentTabHoveredUnselectedBorder] = hotTrack;

            // ControlBack mirrors the palette background, and the docking select area uses the
            // hot-track colour.
            colorTable[SkinColors.ControlBack] = background;
            colorTable[SkinColors.DockingSelectAreaBackColor] = hotTrack;
        }

        /// <summary>
        /// Black on a light colour, white on a dark one.
        /// </summary>
        private static Color ReadableOn(Color color)
        {
            // GetBrightness is the HSL lightness (max+min)/2 on a 0–1 scale; a value of exactly
            // 0.5 counts as dark and yields white.
            return (color.GetBrightness() > 0.5f) ? Color.Black : Color.White;
        }
        #endregion

        /// <summary>
        /// Gets the current theme style used.
        /// </summary>
        /// <returns></returns>
        public static ThemeStyle GetCurrentThemeStyle()
        {
            // Read even when visual styles are off, where the value goes unused.
            string colorScheme = VisualStyleInformation.ColorScheme;

            // Stays empty unless the application renders with visual styles.
            string themeName = string.Empty;

            if (Application.RenderWithVisualStyles)
            {
                // The builder's capacity is passed to the call as the maximum length of the theme
                // path.
                StringBuilder themeFileName = new StringBuilder(512);

                // Fetch current theme name...
                UxTheme.GetCurrentThemeName(themeFileName, themeFileName.Capacity, null, 0, null, 0);

                // The API fills in a full path to the theme file; only the file name is compared.
                themeName = Path.GetFileName(themeFileName.ToString());

                // The comparison ignores case; any other theme file falls through to None.
                if (String.Equals("luna.msstyles", themeName, StringComparison.OrdinalIgnoreCase))
                {
                    // The switch on the scheme name is case-sensitive, and any scheme not listed
                    // also yields None.
                    switch (colorScheme)
                    {
                        case "NormalColor":
                            return ThemeStyle.Blue;

                        case "Metallic":
                            return ThemeStyle.Silver;

                        case "HomeStead":
                            return ThemeStyle.Olive;
                    }
                }
            }

            // Reached when visual styles are off, the theme is not Luna, or the scheme is unknown;
            // None makes Themed fall back to SystemColorTable.
            return ThemeStyle.None;
        }

        /// <summary>
        /// Refreshes this instance by obtaining the current system theme and applying a new color table if the theme changed.
        /// </summary>
        public static void RefreshThemeStyle()
        {
            // The style is detected again on every call; nothing is cached between refreshes.
            ThemeStyle themeStyle = GetCurrentThemeStyle();

            // The theme style is always stored; the default table is rebuilt only while the active
            // instance renders Themed, and a later switch to Themed rebuilds it from this style.
            if (themeStyle != _ThemeStyle)
            {
                _ThemeStyle = themeStyle;
                // Reading Active here creates the default instance if none exists. Only the active
                // instance's default table is re-resolved; other Themed instances keep the table
                // they already resolved.
                if (Active._RenderStyle == RenderStyle.Themed)
                {
                    // The field is passed by ref, so InitDefaultColorTable stores the newly chosen
                    // cached palette directly.
                    Active.InitDefaultColorTable(ref Active._DefaultColorTable);
                }
            }

            // Raised on every call, whether or not the theme changed, so listeners run on each
            // refresh.
            OnSystemColorsChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="SystemColorsChanged"/> event.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected static void OnSystemColorsChanged(EventArgs e)
        {
            // The sender is null because the event is static.
            if (_SystemColorsChanged != null)
                _SystemColorsChanged(null, e);
        }
        #endregion

        #region Instance members

        /// <summary>
        /// Holds the table resolved for the current RenderStyle. It references one of the palette
        /// tables below or SystemColorTable, never its own copy. Null means the table is resolved
        /// again on the next read.
        /// </summary>
        private ColorTable _DefaultColorTable;
        /// <summary>
        /// This class's getters build each palette at most once per instance, on first read.
        /// </summary>
        private ColorTable _BlueColorTable;
        private ColorTable _SilverColorTable;
        private ColorTable _OliveColorTable;
        /// <summary>
        /// A table assigned by the caller, or a blue-filled one built on demand; the getter ignores
        /// it while the skin supplies a table.
        /// </summary>
        private ColorTable _CustomColorTable;
        /// <summary>
        /// Used only by the CustomColorTable getter and setter logic; its colour table overrides
        /// the custom table.
        /// </summary>
        private Skin _Skin;
        /// <summary>
        /// Set to Themed or None in the constructor; changed afterwards only through the
        /// RenderStyle setter.
        /// </summary>
        private RenderStyle _RenderStyle;

        #region Events

        /// <summary>
        /// Per-instance event. OnRenderStyleChanged raises it for this instance's own changes and
        /// when this instance re-raises the active instance's change.
        /// </summary>
        private event RenderStyleChangedEventHandler _RenderStyleChanged;
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets the default color table for the current RenderStyle. Read-only.
        /// </summary>
        public ColorTable DefaultColorTable
        {
            get
            {
                // The field is null after construction and after every RenderStyle change, so the
                // table is resolved on the next read.
                if (_DefaultColorTable == null)
                {
                    // Resolving may trigger lazy creation of a palette, such as BlueColorTable on
                    // first use.
                    InitDefaultColorTable(ref _DefaultColorTable);
                }

                return _DefaultColorTable;
            }
        }

        /// <summary>
        /// Gets the blue color table.
        /// </summary>
        public ColorTable BlueColorTable
        {
            get
            {
                if (_BlueColorTable == null)
                {
                    // The Init methods are protected virtual, so a subclass can supply different
                    // palettes to these getters.
                    InitBlueColorTable(ref _BlueColorTable);
                }

                return _BlueColorTable;
            }
        }

        /// <summary>
        /// Gets the silver color table.
        /// </summary>
        public ColorTable SilverColorTable
        {
            get
            {
                if (_SilverColorTable == null)
                {
                    // Built on demand, like the blue palette.
                    InitSilverColorTable(ref _SilverColorTable);
                }

                return _SilverColorTable;
            }
        }

        /// <summary>
        /// Gets the olive color table.
        /// </summary>
        public ColorTable OliveColorTable
        {
            get
            {
                if (_OliveColorTable == null)
                {
                    // Built on demand, like the blue palette.
                    InitOliveColorTable(ref _OliveColorTable);
                }

                return _OliveColorTable;
            }
        }

        /// <summary>
        /// Gets or sets the CustomColorTable of the object.
        /// </summary>
        /// <value>The custom color table.</value>
        /// <remarks>
        /// The custom color table will be used when <see cref="RenderStyle"/> is <see cref="RenderStyle.Custom"/>.
        /// </remarks>
        public ColorTable CustomColorTable
        {
            get
            {
                // A custom table that was never assigned starts as a copy of the blue colours, not
                // an empty table.
                // A skin set on the manager gives the colours painted under Custom.
                if ((_Skin != null) && (_Skin.ColorTable != null))
                {
                    // The skin's table is returned as is, so edits made through CustomColorTable
                    // change the skin's table.
                    return _Skin.ColorTable;
                }

                if (_CustomColorTable == null)
                {
                    // Built on first read, starting from the blue palette.
                    InitCustomColorTable(ref _CustomColorTable);
                }

                return _CustomColorTable;
            }
            set
            {
                // Assigning the table already held does nothing.
                if (_CustomColorTable != value)
                {
                    // Null may be assigned; the next read then builds a fresh blue-filled table.
                    _CustomColorTable = value;

                    // Under Custom the default table is re-resolved at once instead of being
                    // cleared; a table swap raises no RenderStyleChanged.
                    if (_RenderStyle == RenderStyle.Custom)
                    {
                        InitDefaultColorTable(ref _DefaultColorTable);                        
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the RenderStyle of the object.
        /// </summary>
        /// <value>The render style.</value>
        public RenderStyle RenderStyle        
        {
            get
            {
                if (_RenderStyle == RenderStyle.Themed)
                {
                    return RenderStyle.Themed;
                }

                return _RenderStyle;
            }
            set
            {
                // Only a real change updates state and notifies handlers; assigning the current
                // style is a no-op.
                if (_RenderStyle != value)
                {
                    // The arguments capture the old and new style before the field is overwritten.
                    RenderStyleChangedEventArgs e = new RenderStyleChangedEventArgs(_RenderStyle, value);
                    _RenderStyle = value;
                    // Clearing the field instead of re-resolving defers building any palette until
                    // DefaultColorTable is next read.
                    _DefaultColorTable = null;

                    // Handlers run after the new style is stored, so reading DefaultColorTable
                    // inside a handler already returns the new table.
                    OnRenderStyleChanged(e);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the Skin when <see cref="RenderStyle" /> is <see cref="EvroVio.UI.RenderStyle.Custom" />.
        /// </summary>
        /// <value>The skin.</value>
        public Skin Skin
        {
            get
            {
                // Under Custom the skin's colour table is the one painted with (CustomColorTable).
                return _Skin;
            }
            set
            {
                if (_Skin != value)
                {
                    // Null is accepted; it makes the CustomColorTable getter fall back to the
                    // assigned or blue-filled custom table.
                    _Skin = value;

                    // Under Custom the default table is re-resolved, so DefaultColorTable follows
                    // the skin's table or returns to the custom one when the skin is cleared. In
                    // other styles the skin has no effect until Custom is chosen.
                    if (_RenderStyle == RenderStyle.Custom)
                    {
                        InitDefaultColorTable(ref _DefaultColorTable);
                    }
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the <see cref="RenderStyle"/> property is changed.
        /// </summary>
        public event RenderStyleChangedEventHandler RenderStyleChanged
        {
            add
            {
                // Per-instance handlers, unlike the static ActiveRenderStyleChanged handlers.
                _RenderStyleChanged += value;
            }
            remove
            {
                _RenderStyleChanged -= value;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructs a new instance of this class. Uses visual styles if possible.
        /// </summary>
        public UserInterfaceManager() : this(Application.RenderWithVisualStyles)
        {}


        /// <summary>
        /// Constructs a new instance of this class.
        /// </summary>
        /// <param name="useThemes">Indicates whether themes should be used when available.</param>
        public UserInterfaceManager(bool useThemes)
        {
            // When useThemes is true the style is Themed, whose palette comes from the detected
            // ThemeStyle; when false it is None, which paints with SystemColorTable.
            if (useThemes)
            {
                _RenderStyle = RenderStyle.Themed;
            }
            else
            {
                _RenderStyle = RenderStyle.None;
            }

            // Add the OnActiveRenderStyleChanged method as RenderStyleChangedEvent handler
            _ActiveRenderStyleChanged += new RenderStyleChangedEventHandler(OnActiveRenderStyleChanged);
        }
        #endregion

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // Remove the OnActiveRenderStyleChanged method as RenderStyleChangedEvent handler
            _ActiveRenderStyleChanged -= new RenderStyleChangedEventHandler(OnActiveRenderStyleChanged);
        }

        #region Methods

        #region Protected methods

        /// <summary>
        /// Initializes the default color table.
        /// </summary>
        /// <param name="colorTable">The color table to initalize.</param>
        protected virtual void InitDefaultColorTable(ref ColorTable colorTable)
        {
            // Assigns a cached table, not a copy. Afterwards DefaultColorTable and, for example,
            // BlueColorTable are the same object, and a change made through either shows in both.
            switch (_RenderStyle)
            {
                case RenderStyle.Blue:
                    colorTable = this.BlueColorTable;
                    break;

                case RenderStyle.Silver:
                    colorTable = this.SilverColorTable;
                    break;

                case RenderStyle.Olive:
                    colorTable = this.OliveColorTable;
                    break;

                // Themed goes through the static theme style; for example, a Luna "Metallic"
                // scheme yields ThemeStyle.Silver and therefore the silver palette.
                case RenderStyle.Themed:
                    switch (_ThemeStyle)
                    {
                        case ThemeStyle.Blue:
                            colorTable = this.BlueColorTable;
                            break;

                        case ThemeStyle.Silver:
                            colorTable = this.SilverColorTable;
                            break;

                        case ThemeStyle.Olive:
                            colorTable = this.OliveColorTable;
                            break;

                        // ThemeStyle.None, meaning no recognized Luna scheme, falls back to system
                        // colours.
                        default:
                            colorTable = SystemColorTable;
                            break;
                    }
                    break;

                // Goes through the CustomColorTable getter, so a skin's table takes precedence
                // over the assigned one.
                case RenderStyle.Custom:
                    colorTable = this.CustomColorTable;
                    break;

                // RenderStyle.None and any value not listed above land here.
                default:
                    colorTable = SystemColorTable;
                    break;
            }
        }

        /// <summary>
        /// Initializes the blue color table.
        /// </summary>
        /// <param name="colorTable">The color table to initalize.</param>
        protected virtual void InitBlueColorTable(ref ColorTable colorTable)
        {
            // Replaces whatever the ref argument held with a new table, then fills it with base
            // and derived entries.
            colorTable = new ColorTable();

            FillBlueColorTable(colorTable);
        }

        /// <summary>
        /// Initializes the silver color table.
        /// </summary>
        /// <param name="colorTable">The color table to initalize.</param>
        protected virtual void InitSilverColorTable(ref ColorTable colorTable)
        {
            // Replaces the ref argument with a new table filled with the silver palette.
            colorTable = new ColorTable();

            FillSilverColorTable(colorTable);
        }

        /// <summary>
        /// Initializes the olive color table.
        /// </summary>
        /// <param name="colorTable">The color table to initalize.</param>
        protected virtual void InitOliveColorTable(ref ColorTable colorTable)
        {
            // Replaces the ref argument with a new table filled with the olive palette.
            colorTable = new ColorTable();

            FillOliveColorTable(colorTable);
        }

        /// <summary>
        /// Initializes the custom color table.
        /// </summary>
        /// <param name="colorTable">The color table to initalize.</param>
        protected virtual void InitCustomColorTable(ref ColorTable colorTable)
        {
            // The custom table starts from the blue palette, not from an empty table.
            colorTable = new ColorTable();

            FillBlueColorTable(colorTable);
        }

        /// <summary>
        /// Raises the <see cref="RenderStyleChanged"/> event.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnRenderStyleChanged(RenderStyleChangedEventArgs e)
        {
            // Raise the RenderStyleChanged event on this instance...
            if (_RenderStyleChanged != null)
                _RenderStyleChanged(this, e);

            // Raise the ActiveRenderStyleChanged event if this is the active instance...
            if ((Active == this) && (_ActiveRenderStyleChanged != null))
                _ActiveRenderStyleChanged(this, e);
        }

        #region Events

        /// <summary>
        /// Handles the <see cref="ActiveRenderStyleChanged"/> event raised by the <see cref="UserInterfaceManager.Active"/> instance.
        /// </summary>
        private void OnActiveRenderStyleChanged(object sender, RenderStyleChangedEventArgs e)
        {
            // The active instance is also subscribed to the static event, so without this check it
            // would raise its own RenderStyleChanged twice.
            if (sender == this)
                return;

            // Only re-raises the event; this instance's own _RenderStyle and cached table are
            // unchanged. It cannot loop, because OnRenderStyleChanged fires the static event only
            // when this instance is Active, and the sender was the active one.
            OnRenderStyleChanged(e);
        }

        #endregion // Events

        #endregion // Protected methods

        #region Public methods

        /// <summary>
        /// Gets the styled color table.
        /// </summary>
        /// <param name="style"></param>
        public ColorTable GetStyledColorTable(RenderStyle style)
        {
            ColorTable colorTable = null;

            // Same mapping as InitDefaultColorTable, but for any requested style, and without
            // touching _RenderStyle or _DefaultColorTable; palettes read here are still created
            // and cached on demand.
            switch (style)
            {
                case RenderStyle.Blue:
                    colorTable = this.BlueColorTable;
                    break;

                case RenderStyle.Silver:
                    colorTable = this.SilverColorTable;
                    break;

                case RenderStyle.Olive:
                    colorTable = this.OliveColorTable;
                    break;

                // Themed depends on the static theme style, so the result can change after
                // RefreshThemeStyle.
                case RenderStyle.Themed:
                    switch (_ThemeStyle)
                    {
                        case ThemeStyle.Blue:
                            colorTable = this.BlueColorTable;
                            break;

                        case ThemeStyle.Silver:
                            colorTable = this.SilverColorTable;
                            break;

                        case ThemeStyle.Olive:
                            colorTable = this.OliveColorTable;
                            break;

                        default:
                            colorTable = SystemColorTable;
                            break;
                    }
                    break;

                case RenderStyle.Custom:
                    colorTable = this.CustomColorTable;
                    break;

                default:
                    // For example, RenderStyle.None returns the shared SystemColorTable.
                    colorTable = SystemColorTable;
                    break;
            }

            // Every branch assigns a table from a getter that builds one on demand, so with this
            // class's Init methods the result is not null.
            return colorTable;
        }
        #endregion // Public methods

        #endregion // Methods

        #endregion // Instance members
    }

    #endregion // class UserInterfaceManager
}
