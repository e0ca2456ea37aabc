using System;

namespace EvroVio.UI.Docking
{

   /// <summary>
   /// Class used to group various properties of a DockTypeChangedEventArgs instance.
   /// </summary>
   public class DockTypeChangedEventArgs : EventArgs
   {
      IDockControl _DockControl;
      DockType _OldDockType;
      DockType _NewDockType;

      /// <summary>
      /// Returns the dock control firing the event.
      /// </summary>
      public IDockControl DockControl { get { return _DockControl; } }

      /// <summary>
      /// Returns the specified dock control's previous dock type.
      /// </summary>
      public DockType OldDockType { get { return _OldDockType; } }

      /// <summary>
      /// Returns the specified dock control's new dock type.
      /// </summary>
      public DockType NewDockType { get { return _NewDockType; } }

      /// <summary>
      /// Creates a new instance of the DockTypeChangedEventArgs class.
      /// </summary>
      public DockTypeChangedEventArgs(IDockControl dockControl, DockType oldDockType, DockType newDockType)
      {
         _DockControl = dockControl;
         _OldDockType = oldDockType;
         _NewDockType = newDockType;
      }
   }

   /// <summary>
   /// Event data naming the dock control an event concerns.
   /// </summary>
   public class DockControlEventArgs : EventArgs
   {
      IDockControl _DockControl;
      public DockControlEventArgs(IDockControl control)
      {
         _DockControl = control;
      }
      public IDockControl DockControl { get { return _DockControl; } }
   }
}
