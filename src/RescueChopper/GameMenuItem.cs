/*
 * GameMenuItem pairs a read-only name with two events; Select and Highlight raise Selected and
 * Highlighted, so the subscribers decide what a menu choice does.
 */
namespace RescueChopper 
{
    public class GameMenuItem
    {
        public delegate void SelectedDelegate();
        public delegate void HighlightedDelegate();

        public event SelectedDelegate Selected;
        public event HighlightedDelegate Highlighted;

        public string ItemName { get; private set; }

        public GameMenuItem(string itemName)
        {
            ItemName = itemName;
        }

        public void Select()
        {
            // The null check skips the call when no handler is attached, since invoking an event
            // that has no subscribers throws a NullReferenceException.
            if (Selected != null)
            {
                Selected();
            }            
        }

        public void Highlight()
        {
            if (Highlighted != null)
            {
                Highlighted();
            }
        }
    }
}
