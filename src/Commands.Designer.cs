namespace DE {
    #region Using Directives

    using System.Windows.Input;

    #endregion

    public static class Commands {
        public static RoutedUICommand SetFontSize { get; private set; }
        public static RoutedUICommand IncFontSize { get; private set; }
        public static RoutedUICommand DecFontSize { get; private set; }
        public static RoutedUICommand GoToDocHome { get; private set; }
        public static RoutedUICommand GoToDocEnd { get; private set; }
        public static RoutedUICommand GoToNext { get; private set; }
        public static RoutedUICommand GoToPrevious { get; private set; }
        public static RoutedUICommand ShowTOC { get; private set; }
        public static RoutedUICommand ShowPageNumbers { get; private set; }
        public static RoutedUICommand ShowActivations { get; private set; }
        public static RoutedUICommand ActivateComputer { get; private set; }
        public static RoutedUICommand DeactivateComputer { get; private set; }
        public static RoutedUICommand CopyText { get; private set; }
        public static RoutedUICommand RemoveHighlight { get; private set; }
        public static RoutedUICommand ClearAnnotationNotes { get; private set; }
        public static RoutedUICommand EditNote { get; private set; }
        public static RoutedUICommand ShowNotePanel { get; private set; }
        public static RoutedUICommand FullScreen { get; private set; }
        public static RoutedUICommand AddNoteToSelection { get; private set; }
        public static RoutedUICommand ShowGoToPageWindow { get; private set; }
        public static RoutedUICommand DisplaySinglePage { get; private set; }
        public static RoutedUICommand DisplaySinglePageContinue { get; private set; }
        public static RoutedUICommand ZoomToFitPage { get; private set; }
        public static RoutedUICommand ZoomToFitWidth { get; private set; }
        public static RoutedUICommand ZoomToActualSize { get; private set; }
        public static RoutedUICommand ZoomToSize { get; private set; }
        public static RoutedUICommand ZoomIn { get; private set; }
        public static RoutedUICommand ZoomOut { get; private set; }
        public static RoutedUICommand SetFocusToContentArea { get; private set; }
        public static RoutedUICommand AddBookmark { get; private set; }
        public static RoutedUICommand RemoveCurrentPageBookmark { get; private set; }
        public static RoutedUICommand RemoveSelectedBookmark { get; private set; }
        public static RoutedUICommand RenameBookmark { get; private set; }
        public static RoutedUICommand ScrollUpScrollBar { get; private set; }
        public static RoutedUICommand ScrollDownScrollBar { get; private set; }
        public static RoutedUICommand ScrollLeftScrollBar { get; private set; }
        public static RoutedUICommand ScrollRightScrollBar { get; private set; }
        public static RoutedUICommand Search { get; private set; }
        public static RoutedUICommand SearchForward { get; private set; }
        public static RoutedUICommand SearchBackward { get; private set; }
        public static RoutedUICommand Print { get; private set; }
        public static RoutedUICommand ShowLinkList { get; private set; }
        public static RoutedUICommand LaunchHelp { get; private set; }
        public static RoutedUICommand ExpandAllTocItem { get; private set; }
        public static RoutedUICommand CollapseAllTocItem { get; private set; }
        public static RoutedUICommand SwitchToLibraryView { get; private set; }
        public static RoutedUICommand SwitchToReadingView { get; private set; }
        public static RoutedUICommand CopyAndAddBookToLibrary { get; private set; }
        public static RoutedUICommand HighlightText { get; private set; }
        public static RoutedUICommand AddBook { get; private set; }
        public static RoutedUICommand OpenBook { get; private set; }
        public static RoutedUICommand OpenItemInfo { get; private set; }
        public static RoutedUICommand RemoveBook { get; private set; }
        public static RoutedUICommand OpenExplorer { get; private set; }
        public static RoutedUICommand CloseBook { get; private set; }
        public static RoutedUICommand SortBookByTitle { get; private set; }
        public static RoutedUICommand SortBookByAuthor { get; private set; }
        public static RoutedUICommand SortBookByPublisher { get; private set; }
        public static RoutedUICommand SortBookByLastRead { get; private set; }
        public static RoutedUICommand SortBookByDateAdded { get; private set; }
        public static RoutedUICommand SortBookByPages { get; private set; }
        public static RoutedUICommand SortBookByStatus { get; private set; }
        public static RoutedUICommand ExitApp { get; private set; }
        public static RoutedUICommand DeselectAll { get; private set; }
        public static RoutedUICommand ReadRecentBook { get; private set; }
        public static RoutedUICommand ViewasList { get; private set; }
        public static RoutedUICommand ViewasThumbnail { get; private set; }
        public static RoutedUICommand AddBookshelf { get; private set; }
        public static RoutedUICommand RemoveBookshelf { get; private set; }
        public static RoutedUICommand RenameBookshelf { get; private set; }
        public static RoutedUICommand RemoveFromBookshelf { get; private set; }
        public static RoutedUICommand CopyToBookshelf { get; private set; }
        public static RoutedUICommand ReturnBorrowedItem { get; private set; }
        public static RoutedUICommand ShowAbout { get; private set; }
        public static RoutedUICommand AuthorizeDevice { get; private set; }
        public static RoutedUICommand EraseDeviceAuth { get; private set; }
        public static RoutedUICommand DeviceAuthInfo { get; private set; }
        public static RoutedUICommand CopyToComputerDevice { get; private set; }
        public static RoutedUICommand GoToBookListView { get; private set; }
        public static RoutedUICommand StartSpeaker { get; private set; }
        public static RoutedUICommand ExitSpeaker { get; private set; }
        public static RoutedUICommand PlaySpeaker { get; private set; }
        public static RoutedUICommand PauseSpeaker { get; private set; }
        public static RoutedUICommand IncSpeed { get; private set; }
        public static RoutedUICommand DecSpeed { get; private set; }
        static Commands() {
            Commands.IncFontSize = new RoutedUICommand("IncFontSize", "IncFontSize", typeof(Commands));
            Commands.DecFontSize = new RoutedUICommand("DecFontSize", "DecFontSize", typeof(Commands));
            Commands.SetFontSize = new RoutedUICommand("SetFontSize", "SetFontSize", typeof(Commands));
            Commands.GoToDocHome = new RoutedUICommand("GoToDocHome", "GoToDocHome", typeof(Commands));
            Commands.GoToDocEnd = new RoutedUICommand("GoToDocEnd", "GoToDocEnd", typeof(Commands));
            Commands.GoToNext = new RoutedUICommand("GoToNext", "GoToNext", typeof(Commands));
            Commands.GoToPrevious = new RoutedUICommand("GoToPrevious", "GoToPrevious", typeof(Commands));
            Commands.ShowTOC = new RoutedUICommand("ShowTOC", "ShowTOC", typeof(Commands));
            Commands.ShowPageNumbers = new RoutedUICommand("ShowPageNumbers", "ShowPageNumbers", typeof(Commands));
            Commands.ShowActivations = new RoutedUICommand("ShowActivations", "ShowActivations", typeof(Commands));
            Commands.ActivateComputer = new RoutedUICommand("ActivateComputer", "ActivateComputer", typeof(Commands));
            Commands.DeactivateComputer = new RoutedUICommand("DeactivateComputer", "DeactivateComputer", typeof(Commands));
            Commands.CopyText = new RoutedUICommand("CopyText", "CopyText", typeof(Commands));
            Commands.RemoveHighlight = new RoutedUICommand("RemoveHighlight", "RemoveHighlight", typeof(Commands));
            Commands.ClearAnnotationNotes = new RoutedUICommand("ClearAnnotationNotes", "ClearAnnotationNotes", typeof(Commands));
            Commands.EditNote = new RoutedUICommand("EditNote", "EditNote", typeof(Commands));
            Commands.FullScreen = new RoutedUICommand("FullScreen", "FullScreen", typeof(Commands));
            Commands.ShowNotePanel = new RoutedUICommand("ShowNotePanel", "ShowNotePanel", typeof(Commands));
            Commands.AddNoteToSelection = new RoutedUICommand("AddNoteToSelection", "AddNoteToSelection", typeof(Commands));
            Commands.ShowGoToPageWindow = new RoutedUICommand("ShowGoToPageWindow", "ShowGoToPageWindow", typeof(Commands));
            Commands.DisplaySinglePage = new RoutedUICommand("Single Page", "DisplaySinglePage", typeof(Commands));
            Commands.DisplaySinglePageContinue = new RoutedUICommand("Single Page Continuous", "DisplaySinglePageContinue", typeof(Commands));
            Commands.ZoomToFitPage = new RoutedUICommand("Zoom To Fit Page", "ZoomToFitPage", typeof(Commands));
            Commands.ZoomToFitWidth = new RoutedUICommand("Zoom To Fit Width", "ZoomToFitWidth", typeof(Commands));
            Commands.ZoomToActualSize = new RoutedUICommand("Zoom To Actual Size", "ZoomToActualSize", typeof(Commands));
            Commands.ZoomToSize = new RoutedUICommand("Zoom To Size", "ZoomToSize", typeof(Commands));
            Commands.ZoomIn = new RoutedUICommand("Zoom In", "ZoomIn", typeof(Commands));
            Commands.ZoomOut = new RoutedUICommand("Zoom Out", "ZoomOut", typeof(Commands));
            Commands.SetFocusToContentArea = new RoutedUICommand("SetFocusToContentArea", "SetFocusToContentArea", typeof(Commands));
            Commands.AddBookmark = new RoutedUICommand("AddBookmark", "AddBookmark", typeof(Commands));
            Commands.RemoveCurrentPageBookmark = new RoutedUICommand("RemoveCurrentPageBookmark", "RemoveCurrentPageBookmark", typeof(Commands));
            Commands.RemoveSelectedBookmark = new RoutedUICommand("RemoveSelectedBookmark", "RemoveSelectedBookmark", typeof(Commands));
            Commands.RenameBookmark = new RoutedUICommand("RenameBookmark", "RenameBookmark", typeof(Commands));
            Commands.ScrollUpScrollBar = new RoutedUICommand("ScrollUpScrollBar", "ScrollUpScrollBar", typeof(Commands));
            Commands.ScrollDownScrollBar = new RoutedUICommand("ScrollDownScrollBar", "ScrollDownScrollBar", typeof(Commands));
            Commands.ScrollLeftScrollBar = new RoutedUICommand("ScrollLeftScrollBar", "ScrollLeftScrollBar", typeof(Commands));
            Commands.ScrollRightScrollBar = new RoutedUICommand("ScrollRightScrollBar", "ScrollRightScrollBar", typeof(Commands));
            Commands.Search = new RoutedUICommand("Search", "Search", typeof(Commands));
            Commands.SearchForward = new RoutedUICommand("SearchForward", "SearchForward", typeof(Commands));
            Commands.SearchBackward = new RoutedUICommand("SearchBackward", "SearchBackward", typeof(Commands));
            Commands.Print = new RoutedUICommand("Print", "Print", typeof(Commands));
            Commands.ShowLinkList = new RoutedUICommand("ShowLinkList", "ShowLinkList", typeof(Commands));
            Commands.LaunchHelp = new RoutedUICommand("LaunchHelp", "LaunchHelp", typeof(Commands));
            Commands.ExpandAllTocItem = new RoutedUICommand("ExpandAll", "ExpandAll", typeof(Commands));
            Commands.CollapseAllTocItem = new RoutedUICommand("CollapseAll", "CollapseAll", typeof(Commands));
            Commands.SwitchToLibraryView = new RoutedUICommand("SwitchToLibraryView", "SwitchToLibraryView", typeof(Commands));
            Commands.SwitchToReadingView = new RoutedUICommand("SwitchToReadingView", "SwitchToReadingView", typeof(Commands));
            Commands.CopyAndAddBookToLibrary = new RoutedUICommand("CopyAndAddBookToLibrary", "CopyAndAddBookToLibrary", typeof(Commands));
            Commands.HighlightText = new RoutedUICommand("HighlightText", "HighlightText", typeof(Commands));
            Commands.AddBook = new RoutedUICommand("Add Book", "AddBook", typeof(Commands));
            Commands.OpenBook = new RoutedUICommand("Open Book", "OpenBook", typeof(Commands));
            Commands.OpenItemInfo = new RoutedUICommand("Open ItemInfo", "OpenItemInfo", typeof(Commands));
            Commands.RemoveBook = new RoutedUICommand("Remove Book", "RemoveBook", typeof(Commands));
            Commands.OpenExplorer = new RoutedUICommand("OpenExplorer", "OpenExplorer", typeof(Commands));
            Commands.CloseBook = new RoutedUICommand("Close Book", "CloseBook", typeof(Commands));
            Commands.SortBookByTitle = new RoutedUICommand("Sort Book", "SortBook", typeof(Commands));
            Commands.SortBookByAuthor = new RoutedUICommand("Sort Book", "SortBook", typeof(Commands));
            Commands.SortBookByPublisher = new RoutedUICommand("Sort Book", "SortBook", typeof(Commands));
            Commands.SortBookByLastRead = new RoutedUICommand("Sort Book", "SortBook", typeof(Commands));
            Commands.SortBookByDateAdded = new RoutedUICommand("Sort Book", "SortBook", typeof(Commands));
            Commands.SortBookByPages = new RoutedUICommand("Sort Book", "SortBook", typeof(Commands));
            Commands.SortBookByStatus = new RoutedUICommand("Sort Book", "SortBook", typeof(Commands));
            Commands.ExitApp = new RoutedUICommand("Exit App", "ExitApp", typeof(Commands));
            Commands.DeselectAll = new RoutedUICommand("Deselect All", "DeselectAll", typeof(Commands));
            Commands.ReadRecentBook = new RoutedUICommand("Read Recent Book", "ReadRecentBook", typeof(Commands));
            Commands.ViewasList = new RoutedUICommand("View as List", "ViewasList", typeof(Commands));
            Commands.ViewasThumbnail = new RoutedUICommand("View as Thumbnail", "ViewasThumbnail", typeof(Commands));
            Commands.AddBookshelf = new RoutedUICommand("Add Bookshelf", "AddBookshelf", typeof(Commands));
            Commands.RemoveBookshelf = new RoutedUICommand("Remove Bookshelf", "RemoveBookshelf", typeof(Commands));
            Commands.RenameBookshelf = new RoutedUICommand("Rename Bookshelf", "RenameBookshelf", typeof(Commands));
            Commands.RemoveFromBookshelf = new RoutedUICommand("Remove From Bookshelf", "RemoveFromBookshelf", typeof(Commands));
            Commands.CopyToBookshelf = new RoutedUICommand("Copy To Bookshelf", "CopyToBookshelf", typeof(Commands));
            Commands.ReturnBorrowedItem = new RoutedUICommand("Return Borrowed Item", "ReturnBorrowedItem", typeof(CommandBinding));
            Commands.ShowAbout = new RoutedUICommand("Show About Dialog", "ShowAbout", typeof(CommandBinding));
            Commands.AuthorizeDevice = new RoutedUICommand("Authorize Device", "AuthorizeDevice", typeof(CommandBinding));
            Commands.EraseDeviceAuth = new RoutedUICommand("Erase Device Authorization", "EraseDeviceAuth", typeof(CommandBinding));
            Commands.DeviceAuthInfo = new RoutedUICommand("Device Authorization Info", "DeviceAuthInfo", typeof(CommandBinding));
            Commands.CopyToComputerDevice = new RoutedUICommand("Copy To Computer/Device", "CopyToComputerDevice", typeof(Commands));
            Commands.GoToBookListView = new RoutedUICommand("Go To Book List View", "GoToBookListView", typeof(Commands));
            Commands.StartSpeaker = new RoutedUICommand("StartSpeaker", "StartSpeaker", typeof(Commands));
            Commands.ExitSpeaker = new RoutedUICommand("ExitSpeaker", "ExitSpeaker", typeof(Commands));
            Commands.PlaySpeaker = new RoutedUICommand("PlaySpeaker", "PlaySpeaker", typeof(Commands));
            Commands.PauseSpeaker = new RoutedUICommand("PauseSpeaker", "PauseSpeaker", typeof(Commands));
            Commands.IncSpeed = new RoutedUICommand("IncSpeed", "IncSpeed", typeof(Commands));
            Commands.DecSpeed = new RoutedUICommand("DecSpeed", "DecSpeed", typeof(Commands));
        }
    }
}
