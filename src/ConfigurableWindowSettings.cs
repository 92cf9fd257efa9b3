/*
 * Exposes the program's saved user settings as typed properties behind one lazily created shared
 * instance. Each property pairs a fixed key string with the generic GetValue reader and the
 * SetValue writer, and both go through Settings.Default. Reads cast the stored object straight to
 * the property type. Every write saves the whole settings store at once, so a property change is
 * stored without a separate save call. The key strings must match property names defined in the
 * Settings class.
 */
using DE.Properties;
using System.Configuration;
using System.Windows;

namespace DE
{
    /// <summary>
    /// Manages single point of access for Settings metadata on program.
    /// </summary>
    public class ConfigurableWindowSettings
    {
        /// <summary>
        /// Created on the first read of Instance and null until then.
        /// </summary>
        private static ConfigurableWindowSettings instance = null;
        /// <summary>
        /// Builds the single instance on first access, and every later call returns that same
        /// object.
        /// </summary>
        public static ConfigurableWindowSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ConfigurableWindowSettings();
                }
                return instance;
            }
        }

        /// <summary>
        /// Captured once when the instance is built. Every read and write below goes to this store,
        /// so the values are shared with any other code that uses Settings.Default.
        /// </summary>
        private readonly ApplicationSettingsBase _settings = Settings.Default;
        /// <summary>
        /// Each of these strings is a settings key and has to equal a property name in Settings. A
        /// mismatch makes the indexer throw SettingsPropertyNotFoundException on the first get or
        /// set of that property.
        /// </summary>
        private readonly string _isFirstRunProp = "IsFirstRun";
        private readonly string _windowLocationProp = "MainWindowLocation";
        private readonly string _windowSizeProp = "MainWindowSize";
        private readonly string _windowStateProp = "MainWindowState";
        private readonly string _libraryLeftColumnWidth = "LibraryLeftColumnWidth";
        private readonly string _libraryContentView = "LibraryContentView";
        private readonly string _isBookOpen = "IsBookOpen";
        private readonly string _allItemsSortOrder = "AllItemsSortOrder";
        private readonly string _defaultAccount = "DefaultAccount";
        private readonly string _borrowedSortOrder = "BorrowedSortOrder";
        private readonly string _purchasedSortOrder = "PurchasedSortOrder";
        private readonly string _allItemsSortDir = "AllItemsSortDir";
        private readonly string _borrowedSortDir = "BorrowedSortDir";
        private readonly string _purchasedSortDir = "PurchasedSortDir";
        private readonly string _hideBookmarkAfterUse = "HideBookmarkAfterUse";
        private readonly string _hideTOCAfterUse = "HideTOCAfterUse";
        private readonly string _selectTOC = "SelectTOC";
        private readonly string _showReadingLeftPanel = "ShowReadingLeftPanel";
        private readonly string _readingViewLeftColumnWidth = "ReadingViewLeftColumnWidth";

        // Private constructor so that only a single instance can exist.
        private ConfigurableWindowSettings()
        {

        }

        // Helpers. Participate in single point of access for settings for property getters and setters. 
        protected T GetValue<T>(string propName)
        {
            // The stored object is cast, not converted, so the settings entry must already hold
            // exactly type T. For example, an int entry read as double fails with
            // InvalidCastException instead of widening.
            return (T)_settings[propName];
        }

        /// <summary>
        /// Writes one value and then saves all settings, so each property set costs a full save.
        /// Assigning ten properties in a row saves ten times.
        /// </summary>
        protected void SetValue(string propName, object value)
        {
            _settings[propName] = value;
            _settings.Save();
        }

        public bool IsFirstRun
        {
            get { return GetValue<bool>(_isFirstRunProp); }
            set { SetValue(_isFirstRunProp, value); }
        }

        /// <summary>
        /// Point, Size and WindowState are stored and cast back as the WPF types, so the settings
        /// entries must be declared with those same types.
        /// </summary>
        public Point WindowLocation
        {
            get { return GetValue<Point>(_windowLocationProp); }
            set { SetValue(_windowLocationProp, value); }
        }

        public System.Windows.Size WindowSize
        {
            // Size here resolves to System.Windows.Size through the using directive, which is the
            // type the property declares.
            get { return GetValue<Size>(_windowSizeProp); }
            set { SetValue(_windowSizeProp, value); }
        }

        public WindowState WindowState
        {
            get { return GetValue<WindowState>(_windowStateProp); }
            set { SetValue(_windowStateProp, value); }
        }

        public double LibraryLeftColumnWidth
        {
            get { return GetValue<double>(_libraryLeftColumnWidth); }
            set { SetValue(_libraryLeftColumnWidth, value); }
        }

        public string LibraryContentView
        {
            get { return GetValue<string>(_libraryContentView); }
            set { SetValue(_libraryContentView, value); }
        }

        public bool IsBookOpen
        {
            get { return GetValue<bool>(_isBookOpen); }
            set { SetValue(_isBookOpen, value); }
        }
        /// <summary>
        /// Sort order and sort direction are kept as plain integers for each list (all items,
        /// borrowed, purchased). What the numbers mean is decided by the code that reads them, not
        /// here.
        /// </summary>
        public int AllItemsSortOrder
        {
            get { return GetValue<int>(_allItemsSortOrder); }
            set { SetValue(_allItemsSortOrder, value); }
        }
        public string DefaultAccount
        {
            get { return GetValue<string>(_defaultAccount); }
            set { SetValue(_defaultAccount, value); }
        }
        public int BorrowedSortOrder
        {
            get { return GetValue<int>(_borrowedSortOrder); }
            set { SetValue(_borrowedSortOrder, value); }
        }
        public int PurchasedSortOrder
        {
            get { return GetValue<int>(_purchasedSortOrder); }
            set { SetValue(_purchasedSortOrder, value); }
        }
        public int AllItemsSortDir
        {
            get { return GetValue<int>(_allItemsSortDir); }
            set { SetValue(_allItemsSortDir, value); }
        }
        public int BorrowedSortDir
        {
            get { return GetValue<int>(_borrowedSortDir); }
            set { SetValue(_borrowedSortDir, value); }
        }
        public int PurchasedSortDir
        {
            get { return GetValue<int>(_purchasedSortDir); }
            set { SetValue(_purchasedSortDir, value); }
        }
        public bool HideBookmarkAfterUse
        {
            get { return GetValue<bool>(_hideBookmarkAfterUse); }
            set { SetValue(_hideBookmarkAfterUse, value); }
        }
        public bool HideTOCAfterUse
        {
            get { return GetValue<bool>(_hideTOCAfterUse); }
            set { SetValue(_hideTOCAfterUse, value); }
        }
        public bool SelectTOC
        {
            get { return GetValue<bool>(_selectTOC); }
            set { SetValue(_selectTOC, value); }
        }
        public bool ShowReadingLeftPanel
        {
            get { return GetValue<bool>(_showReadingLeftPanel); }
            set { SetValue(_showReadingLeftPanel, value); }
        }
        public double ReadingViewLeftColumnWidth
        {
            get { return GetValue<double>(_readingViewLeftColumnWidth); }
            set { SetValue(_readingViewLeftColumnWidth, value); }
        }

    }
}
