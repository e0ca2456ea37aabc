using System;

namespace EvroVio.UI.Docking.Layout
{
   /// <summary>
   /// Class used to group various properties of a ContentEventArgs instance.
   /// </summary>
   public class ContentEventArgs : EventArgs
   {
      ContentChangedReason _Reason;
      /// <summary>
      /// Starts false in the constructor; a handler sets it to ask the firing container to skip its
      /// layout pass.
      /// </summary>
      bool _SuppressLayout;
      ICompactContainer _FiringContainer;
      ICompactContent _Content;
      /// <summary>
      /// Filled only for reasons that carry replacement content; otherwise it may be null.
      /// </summary>
      ICompactContent _NewContent;

      /// <summary>
      /// Returns the reason for this event being fired.
      /// </summary>
      public ContentChangedReason Reason { get { return _Reason; } }

      /// <summary>
      /// Get or set whether further layout for the firing event should be suppressed.
      /// </summary>
      public bool SuppressLayout
      {
         get { return _SuppressLayout; }
         set { _SuppressLayout = value; }
      }

      /// <summary>
      /// Returns the container firing this event.
      /// </summary>
      public ICompactContainer FiringContainer { get { return _FiringContainer; } }

      /// <summary>
      /// Returns the associated content (if any) that fired this event.
      /// </summary>
      public ICompactContent Content { get { return _Content; } }

      /// <summary>
      /// Returns any new content as part of the event (only applies to certain events)
      /// </summary>
      public ICompactContent NewContent { get { return _NewContent; } }

      /// <summary>
      /// Creates a new instance of the ContentEventArgs class.
      /// </summary>
      public ContentEventArgs(ContentChangedReason reason, ICompactContainer firingContainer, ICompactContent content, ICompactContent newContent)
      {
         _Reason = reason;
         _SuppressLayout = false;
         _FiringContainer = firingContainer;
         _Content = content;
         _NewContent = newContent;
      }
   }

   /// <summary>
   /// Class used to group various properties of a CompactContainerChangedEventArgs instance.
   /// </summary>
   public class CompactContainerChangedEventArgs : EventArgs
   {
      ICompactContainer _Container;

      /// <summary>
      /// Returns the associated container (if any)
      /// </summary>
      public ICompactContainer Container { get { return _Container; } }

      /// <summary>
      /// Creates a new instance of the CompactContainerChangedEventArgs class.
      /// </summary>
      public CompactContainerChangedEventArgs(ICompactContainer container)
      {
         _Container = container;
      }
   }
}	
