using System.Collections.Generic;
using System.Linq;

namespace RescueChopper
{
    /// <summary>
    /// Keeps an ordered list of items and an index into it for the current selection.
    /// </summary>
    public class GameMenuManager
    {
        List<GameMenuItem> m_menuItems;

        GameMenuItem m_currentSelection;

        /// <summary>
        /// Gets and sets the current selection index
        /// </summary>
        public int CurrentSelectionIndex { get; set; }

        /// <summary>
        /// gets and sets if the menu is hidden
        /// </summary>
        public bool Hidden { get; set; }

        /// <summary>
        /// Gets and sets the current selection
        /// </summary>
        public GameMenuItem CurrentSelection
        {
            get {return m_currentSelection;}
            set {m_currentSelection = value;}
        }

        /// <summary>
        /// The list of menu items accosiated with this menu manager
        /// </summary>
        public List<GameMenuItem> MenuItems
        {
            get { return m_menuItems; }
            set { m_menuItems = value; }
        }

        public GameMenuManager()
        {
            MenuItems = new List<GameMenuItem>();
            CurrentSelectionIndex = 0;
        }

        /// <summary>
        /// Adds an item to the list
        /// </summary>
        public GameMenuItem AddMenuItem(string itemName)
        {
            GameMenuItem menuItem = new GameMenuItem(itemName);

            MenuItems.Add(menuItem);
            // Refreshes the selection on every add so the first item added becomes current while
            // the index is 0.
            m_currentSelection = MenuItems[CurrentSelectionIndex];

            return menuItem;
        }

        /// <summary>
        /// Moves menu selection up
        /// </summary>
        public void MoveSelectionUp()
        {
            // Stops at the first item instead of wrapping; Highlight is only called when the
            // selection moves.
            if (CurrentSelectionIndex > 0)
            {
                CurrentSelectionIndex--;
                m_currentSelection = m_menuItems[CurrentSelectionIndex];
                m_currentSelection.Highlight();
            }
        }

        /// <summary>
        /// Moves menu selection down
        /// </summary>
        public void MoveSelectionDown()
        {
            // Stops at the last item; an empty list never passes this check.
            if (CurrentSelectionIndex < m_menuItems.Count - 1)
            {
                CurrentSelectionIndex++;
                m_currentSelection = m_menuItems[CurrentSelectionIndex];
                m_currentSelection.Highlight();
            }
        }

        /// <summary>
        /// Activates the current selection
        /// </summary>
        public void ActivateSelection()
        {
            // Reads from the index again, so it fails on an empty list or an index changed to out
            // of range.
            m_currentSelection = m_menuItems[CurrentSelectionIndex];
            m_currentSelection.Select();
        }

    }
}
