/*
 * A sort option for a combo box that pairs an internal name with the text shown to the user. Both
 * are plain settable fields without change notification.
 */
namespace DE.ViewModel
{
    public class SortComboboxItem
    {
        #region Variable
        private string _name;
        private string _displayName;
        #endregion

        public SortComboboxItem(string name, string displayName)
        {
            this.Name = name;
            this.DisplayName = displayName;
        }

        #region Properties
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }
        #endregion
    }
}
