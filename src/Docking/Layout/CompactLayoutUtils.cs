/*
 * Static helpers over the tree of split containers: they find a control's container, encode where
 * a piece of content sits relative to the root, and measure how deeply containers nest in one
 * direction.
 */
using System.Windows.Forms;

namespace EvroVio.UI.Docking.Layout
{
    public static class CompactLayoutUtils
    {
        /// <summary>
        /// Finds the container which is holding the specified control, if any.
        /// </summary>
        public static ICompactContainer GetContainerForControl(Control c)
        {
            // Both tests are needed: the parent must be a compact container and the control must
            // be compact content. Otherwise, including when the control has no parent, the result
            // is null.
            if (((c.Parent as ICompactContainer) != null) && 
                ((c as ICompactContent) != null))
            {
                return ((c.Parent as ICompactContainer).GetContainer(c as ICompactContent));
            }

            return null;
        }

        /// <summary>
        /// Walks from the content's container up to the root. Each step adds one to Level and
        /// shifts Value left two bits, then adds 2 when the parent splits vertically and 1 when the
        /// child is the parent's second panel. Content with no container gets None, and content
        /// directly in the root stays Self. Example: content in container A, where A is the second
        /// panel of a vertical root, gives one level above Self and a Value of Self's value shifted
        /// left by two, plus 3.
        /// </summary>
        public static CompactPosition GetPositionForContent(ICompactContent content)
        {
            CompactPosition cp = CompactPosition.None;

            if (content.Container != null)
            {
                ICompactContainer cur = content.Container, root = cur.RootContainer;

                cp = CompactPosition.Self;

                while ((cur != null) && (cur != root))
                {
                    cp.Level++;
                    cp.Value <<= 2;

                    content = cur;
                    cur = cur.Container;

                    if (cur.Direction == LayoutDirection.Vertical)
                    {
                        cp.Value |= 2;
                    }

                    if (cur.SecondPanel == content)
                    {
                        cp.Value |= 1;
                    }
                }
            }

            return cp;
        }

        /// <summary>
        /// Counting starts at -1, so a null or empty tree gives -1 and a lone matching non-empty
        /// container gives 0. A container adds one only when its Direction matches, or always when
        /// None is asked for, and the deeper branch wins. Example: a matching root whose first
        /// panel is a non-empty matching container and whose second panel is empty gives 1.
        /// </summary>
        public static int GetMaximumLevel(ICompactContainer c, LayoutDirection direction)
        {
            return GetMaximumLevel(c, direction, -1);
        }

        private static int GetMaximumLevel(ICompactContainer c, LayoutDirection direction, int level)
        {            
            if ((c != null) && (!c.IsEmpty(false)))
            {
                if ((direction == LayoutDirection.None) || (c.Direction == direction))
                {
                    level++;
                }

                int l, r;

                l = GetMaximumLevel(c.FirstPanel, direction, level);
                r = GetMaximumLevel(c.SecondPanel, direction, level);

                if ((l > level) || (r > level))
                {
                    level = ((l > r) ? l : r);
                }
            }

            return level;
        }
    }
}
