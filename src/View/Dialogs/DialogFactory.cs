/*
 * Builds and shows the application's message and confirmation dialogs. Each static method sets up
 * one WarningDialog, ConfirmDialog or FulfillmentProgressDialog with a width, a localized title
 * and body, and, for confirm dialogs, a view model that handles the user's choice. Most methods
 * block in ShowDialog until the user closes the dialog. The two progress methods call Show and
 * return at once. CopyAndAddBookToLibrary is the only method that reads a result back.
 */
using DE.Utils;
using System;
using System.Windows;
using System.Windows.Xps;
namespace DE.View.Dialogs
{
    public class DialogFactory
    {
        /// <summary>
        /// A narrow, title-only warning. The name is passed as a format argument, so braces inside
        /// it are printed literally rather than parsed.
        /// </summary>
        public static void RenameBookshelf(String name)
        {
            WarningDialog renameBookshelf = new WarningDialog()
            {
                Width = 355.0,
                TitleTxt = String.Format(LocalResources.SystemDialogRes.STR_RENAMEBOOKSHELF_TITLE, name),
            };
            renameBookshelf.ShowDialog();
        }

        /// <summary>
        /// The body is empty; any action on confirm is left to RemoveBookshelfDialogViewModel,
        /// because this method ignores the outcome.
        /// </summary>
        public static void RemoveBookshelf(String name)
        {
            ConfirmDialog removeBookshelf = new ConfirmDialog()

            {
                Width = 445.0,
                ViewModel = new ViewModel.Dialogs.RemoveBookshelfDialogViewModel(),
                TitleTxt = String.Format(LocalResources.SystemDialogRes.STR_REMOVEBOOKSHELF_TITLE, name),
                ContentTxt = String.Empty,
            };
            removeBookshelf.ShowDialog();
        }

        /// <summary>
        /// Cancel is hidden and the title gets a space before the book title, for example the
        /// failure title + " " + "Atlas".
        /// </summary>
        public static void AddExistBook(String bookTitle)
        {
            ConfirmDialog addBook = new ConfirmDialog()
            {
                Width = 445.0,
                ViewModel = new ViewModel.Dialogs.AddBookDialogViewModel(),
                IsCancelable = false,
                TitleTxt = LocalResources.SystemDialogRes.STR_ADDBOOKFAILED_TITLE + " " + bookTitle,
                ContentTxt = LocalResources.SystemDialogRes.STR_ADDEXISTBOOK_CONTENT,
                ConfirmBtn = { Content = LocalResources.SystemDialogRes.STR_OK_BTN },
            };
            addBook.ShowDialog();
        }

        /// <summary>
        /// Uses the same body text as OpenErrorBook, but without a book title or path.
        /// </summary>
        public static void AddErrorBook()
        {
            WarningDialog addBookFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_ADDBOOKFAILED_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_BOOKERROR_CONTENT,
            };
            addBookFailed.ShowDialog();
        }

        /// <summary>
        /// The add-failure warnings from here down differ only in their body text; none of them
        /// shows the book title.
        /// </summary>
        public static void AddPasswordProtectedBook()
        {
            WarningDialog addBookFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_ADDBOOKFAILED_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_UNSUPPORTPASSWORDPROTECTEDBOOK_CONTENT,
            };
            addBookFailed.ShowDialog();
        }

        public static void AddTransferLoanBook()
        {
            WarningDialog addBookFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_ADDBOOKFAILED_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_TRANSFERLOANBOOK_CONTENT,
            };
            addBookFailed.ShowDialog();
        }

        public static void AddReturnedBook()
        {
            WarningDialog addBookFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_ADDBOOKFAILED_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_BOOKRETURNED_CONTENT,
            };
            addBookFailed.ShowDialog();
        }

        public static void AddInvalidTypeBook()
        {
            WarningDialog addBookFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_ADDBOOKFAILED_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_ADDINVALIDTYPEBOOK_CONTENT,
            };
            addBookFailed.ShowDialog();
        }

        /// <summary>
        /// The title goes into the body after a blank line, for example the body text + "\n\n" +
        /// "Atlas", and the dialog title stays generic.
        /// </summary>
        public static void AddInvalidNameBook(String bookTitle)
        {
            WarningDialog addBookFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_ADDBOOKFAILED_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_ADDINVALIDNAMEBOOK_CONTENT + "\n\n" + bookTitle,
            };
            addBookFailed.ShowDialog();
        }

        /// <summary>
        /// The book title is appended right after the failure title with no separator, so any
        /// spacing has to come from the resource string. The path goes on its own line below the
        /// body.
        /// </summary>
        public static void OpenMissingBook(String bookTitle, String bookPath)
        {
            WarningDialog openBookFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_OPENBOOKFAILED_TITLE + bookTitle,
                ContentTxt = LocalResources.SystemDialogRes.STR_OPENBOOKFAILED_CONTENT + "\n" + bookPath,
            };
            openBookFailed.ShowDialog();
        }

        /// <summary>
        /// Same layout as OpenMissingBook, with the general book-error body above the path.
        /// </summary>
        public static void OpenErrorBook(String bookTitle, String bookPath)
        {
            WarningDialog openBookFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_OPENBOOKFAILED_TITLE + bookTitle,
                ContentTxt = LocalResources.SystemDialogRes.STR_BOOKERROR_CONTENT + "\n" + bookPath,
            };
            openBookFailed.ShowDialog();
        }

        /// <summary>
        /// Unlike the other open failures, the book is passed to a view model and an extra message
        /// is formatted with the title. Cancel is hidden, so confirm is the only button.
        /// </summary>
        public static void OpenExpiredBook(String bookTitle, ViewModel.BookViewModel book)
        {
            ConfirmDialog openBookFailed = new ConfirmDialog()
            {
                Width = 445.0,
                ViewModel = new ViewModel.Dialogs.OpenExpiredBookDialogViewModel(book),
                TitleTxt = LocalResources.SystemDialogRes.STR_OPENBOOKFAILED_TITLE + bookTitle,
                ContentTxt = LocalResources.SystemDialogRes.STR_OPENEXPIREDBOOK_CONTENT,
                ConfirmTxt = String.Format(LocalResources.SystemDialogRes.STR_OPENEXPIREDBOOK_CONFIRM_MSG, bookTitle),
                ConfirmBtnTxt = LocalResources.SystemDialogRes.STR_OK_BTN,
                IsCancelable = false,
            };
            openBookFailed.ShowDialog();
        }

        /// <summary>
        /// Same texts as OpenExpiredBook, but a plain warning with no view model, so closing it
        /// triggers nothing.
        /// </summary>
        public static void OpenExpiredBookNotInLibrary(String bookTitle)
        {
            WarningDialog openBookFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_OPENBOOKFAILED_TITLE + bookTitle,
                ContentTxt = LocalResources.SystemDialogRes.STR_OPENEXPIREDBOOK_CONTENT,
            };
            openBookFailed.ShowDialog();
        }

        /// <summary>
        /// This method and the next differ only in their device-related body text.
        /// </summary>
        public static void OpenBookWithInvalidDevice(String bookTitle)
        {
            WarningDialog openBookFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_OPENBOOKFAILED_TITLE + bookTitle,
                ContentTxt = LocalResources.SystemDialogRes.STR_BOOKERROR_INVALID_DEVICE,
            };
            openBookFailed.ShowDialog();
        }

        public static void OpenBookWithInvalidDeviceType(String bookTitle)
        {
            WarningDialog openBookFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_OPENBOOKFAILED_TITLE + bookTitle,
                ContentTxt = LocalResources.SystemDialogRes.STR_BOOKERROR_INVALID_DEVICE_TYPE,
            };
            openBookFailed.ShowDialog();
        }

        /// <summary>
        /// Shares its body with AddPasswordProtectedBook; only the title differs.
        /// </summary>
        public static void OpenPasswordProtectedBook(String bookTitle)
        {
            WarningDialog openBookFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_OPENBOOKFAILED_TITLE + bookTitle,
                ContentTxt = LocalResources.SystemDialogRes.STR_UNSUPPORTPASSWORDPROTECTEDBOOK_CONTENT,
            };
            openBookFailed.ShowDialog();
        }

        /// <summary>
        /// Shares its body with AddTransferLoanBook.
        /// </summary>
        public static void OpenTransferLoanBook(String bookTitle)
        {
            WarningDialog openBookFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_OPENBOOKFAILED_TITLE + bookTitle,
                ContentTxt = LocalResources.SystemDialogRes.STR_TRANSFERLOANBOOK_CONTENT,
            };

            openBookFailed.ShowDialog();
        }

        /// <summary>
        /// Its body text is also used by AddReturnedBook and DownloadReturnedBook.
        /// </summary>
        public static void OpenReturnedBook(String bookTitle)
        {
            WarningDialog openBookFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_OPENBOOKFAILED_TITLE + bookTitle,
                ContentTxt = LocalResources.SystemDialogRes.STR_BOOKRETURNED_CONTENT,
            };
            openBookFailed.ShowDialog();
        }

        public static void OpenInvalidNameBook(String bookTitle)
        {
            WarningDialog openBookFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_OPENBOOKFAILED_TITLE + bookTitle,
                ContentTxt = LocalResources.SystemDialogRes.STR_OPENINVALIDNAMEBOOK_CONTENT,
            };
            openBookFailed.ShowDialog();
        }

        /// <summary>
        /// A narrow, title-only warning with the page name formatted into the title.
        /// </summary>
        public static void GoToInvalidPage(String pageName)
        {
            WarningDialog gotoPageFailed = new WarningDialog()
            {
                Width = 355.0,
                TitleTxt = String.Format(LocalResources.SystemDialogRes.STR_GOTOINVALIDPAGE_TITLE, pageName),
            };
            gotoPageFailed.ShowDialog();
        }

        /// <summary>
        /// Its view model comes from the ViewModel namespace, not ViewModel.Dialogs like most
        /// others.
        /// </summary>
        public static void RemoveMultiBookmark()
        {
            ConfirmDialog removeBookmark = new ConfirmDialog()
            {
                Width = 445.0,
                ViewModel = new ViewModel.RemoveBookmarkDialogViewModel(),
                TitleTxt = LocalResources.SystemDialogRes.STR_REMOVEMULTIBOOKMARK_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_REMOVEMULTIBOOKMARK_CONTENT,
            };
            removeBookmark.ShowDialog();
        }
        /// <summary>
        /// This method and the next two all use RemoveBookDialogViewModel; only their texts differ.
        /// </summary>
        public static void RemoveBook()
        {
            ConfirmDialog removeBook = new ConfirmDialog()
            {
                Width = 445.0,
                ViewModel = new ViewModel.Dialogs.RemoveBookDialogViewModel(),
                TitleTxt = LocalResources.SystemDialogRes.STR_REMOVEBOOK_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_REMOVEBOOK_CONTENT
            };
            removeBook.ShowDialog();
        }

        /// <summary>
        /// The body is the standard removal text, a blank line, the borrowed-book note, and a
        /// trailing newline.
        /// </summary>
        public static void RemoveBorrowedBook()
        {
            ConfirmDialog removeBorrowedBook = new ConfirmDialog()
            {
                Width = 445.0,
                ViewModel = new ViewModel.Dialogs.RemoveBookDialogViewModel(),
                TitleTxt = LocalResources.SystemDialogRes.STR_REMOVEBOOK_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_REMOVEBOOK_CONTENT + "\n\n" + LocalResources.SystemDialogRes.STR_REMOVEBOOK_BORROWED + "\n"
            };
            removeBorrowedBook.ShowDialog();
        }

        public static void RemoveDeviceBook()
        {
            ConfirmDialog removeDeviceBook = new ConfirmDialog()
            {
                Width = 445.0,
                ViewModel = new ViewModel.Dialogs.RemoveBookDialogViewModel(),
                TitleTxt = LocalResources.SystemDialogRes.STR_REMOVEDEVICEBOOK_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_REMOVEDEVICEBOOK_CONTENT
            };
            removeDeviceBook.ShowDialog();
        }

        /// <summary>
        /// Non-modal with a fixed height of 155. The writer and the total page count go to the view
        /// model, and the caller continues while the dialog stays open.
        /// </summary>
        public static void ShowPrintProgress(XpsDocumentWriter writer, int totalPageCount)
        {
            FulfillmentProgressDialog progress = new FulfillmentProgressDialog()
            {
                Width = 445.0,
                Height = 155.0,
                ViewModel = new ViewModel.Dialogs.PrintProgressDialogViewModel(writer, totalPageCount),
            };
            progress.Show();
        }

        /// <summary>
        /// The printable page count is formatted into the title.
        /// </summary>
        public static void PrintTooManyPages(int printablePageCount)
        {
            WarningDialog tooManyPages = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = String.Format(LocalResources.SystemDialogRes.STR_PRINTTOOMANYPAGE_TITLE, printablePageCount),
            };
            tooManyPages.ShowDialog();
        }

        public static void PrintTooLargePaper()
        {
            WarningDialog tooLargePaper = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_PRINTTOOLARGEPAPER_TITLE,
            };
            tooLargePaper.ShowDialog();
        }

        /// <summary>
        /// The argument is cast directly, so an object of another type throws InvalidCastException,
        /// while null passes through as a null ViewModel.
        /// </summary>
        public static void ShowProgress(Object viewModel)
        {
            FulfillmentProgressDialog progress = new FulfillmentProgressDialog()
            {
                Width = 445.0,
                Height = 180.0,
                ViewModel = (ViewModel.Dialogs.IProgressDialogViewModel)viewModel,
            };
            progress.Show();

            // Turning Topmost on and straight back off raises the window above the others once
            // without pinning it there. Focus then moves to its title text.
            progress.Activate();
            progress.Topmost = true;
            progress.Topmost = false;
            progress.TitleTextBlock.Focus();
        }

        public static void FailtoConnect()
        {
            WarningDialog connectFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_CONNECTIONERROR_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_CONNECTIONERROR_CONTENT,
            };
            connectFailed.ShowDialog();
        }

        /// <summary>
        /// This method and the next are title-only warnings.
        /// </summary>
        public static void FailtoPrint()
        {
            WarningDialog printError = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_PRINTERROR_TITLE,
            };
            printError.ShowDialog();
        }

        public static void PrinterOffline()
        {
            WarningDialog printerOfflineError = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_PRINTEROFFLINE_ERROR,
            };
            printerOfflineError.ShowDialog();
        }

        /// <summary>
        /// The error code is shown on its own line under the body text.
        /// </summary>
        public static void FailtoDownload(String errorCode)
        {
            WarningDialog downloadFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_DOWNLOADERROR_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_DOWNLOADERROR_CONTENT + "\n" + errorCode,
            };
            downloadFailed.ShowDialog();
        }

        /// <summary>
        /// Uses the download-error title with the returned-book body.
        /// </summary>
        public static void DownloadReturnedBook()
        {
            WarningDialog downloadReturnedBook = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_DOWNLOADERROR_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_BOOKRETURNED_CONTENT,
            };
            downloadReturnedBook.ShowDialog();
        }

        /// <summary>
        /// Same layout as FailtoDownload: the error code goes on a new line under the return-error
        /// body.
        /// </summary>
        public static void FailtoReturn(String errorCode)
        {
            WarningDialog returnFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_RETURNERROR_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_RETURNERROR_CONTENT + "\n" + errorCode,
            };
            returnFailed.ShowDialog();
        }

        /// <summary>
        /// Shares the return-error title with FailtoReturn but has a fixed body and no error code.
        /// </summary>
        public static void NotActivatedtoReturn()
        {
            WarningDialog returnFailed = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_RETURNERROR_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_NOTACTIVATEDRETURNERROR_CONTENT,
            };
            returnFailed.ShowDialog();
        }

        /// <summary>
        /// The button label comes from Properties.Resources, not from the SystemDialogRes set used
        /// everywhere else.
        /// </summary>
        public static void ReturnBook(String bookTitle)
        {
            ConfirmDialog returnBook = new ConfirmDialog()
            {
                Width = 445.0,
                ViewModel = new ViewModel.Dialogs.ReturnBookDialogViewModel(),
                TitleTxt = String.Format(LocalResources.SystemDialogRes.STR_RETURNBOOK_TITLE, bookTitle),
                ContentTxt = LocalResources.SystemDialogRes.STR_RETURNBOOK_CONTENT,
                ConfirmBtn = { Content = Properties.Resources.STR_RETURN },
            };
            returnBook.ShowDialog();
        }

        /// <summary>
        /// The confirm button is widened to 100 to fit its label.
        /// </summary>
        public static bool CopyAndAddBookToLibrary(String bookTitle)
        {
            ConfirmDialog copyAndAdd = new ConfirmDialog()
            {
                Width = 445.0,
                ViewModel = new ViewModel.CopyAndAddBookToLibraryDialogViewModel(),
                TitleTxt = String.Format(LocalResources.SystemDialogRes.STR_COPYANDADDBOOKTOLIBRARY_TITLE, bookTitle),
                ContentTxt = LocalResources.SystemDialogRes.STR_COPYANDADDBOOKTOLIBRARY_CONTENT,
                ConfirmBtn = { Content = LocalResources.SystemDialogRes.STR_COPYTOLIBRARY, Width = 100 },
            };
            copyAndAdd.ShowDialog();
            // Read only after ShowDialog has returned, so IsConfirm reflects how the user closed
            // the dialog.
            return (copyAndAdd.ViewModel as ViewModel.CopyAndAddBookToLibraryDialogViewModel).IsConfirm;
        }

        /// <summary>
        /// The link is quoted on its own line, for example the body text + "\n\"" + link + "\"".
        /// </summary>
        public static void ActivateInvalidLink(String linkUrl)
        {
            WarningDialog invalidLink = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_ACTIVATEINVALIDLINK_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_ACTIVATEINVALIDLINK_CONTENT + "\n\"" + linkUrl + "\"",
            };
            invalidLink.ShowDialog();
        }

        /// <summary>
        /// This method and the next share a body and differ only in their titles.
        /// </summary>
        public static void DeviceUnpluggedErase()
        {
            WarningDialog deviceUnpluggedErase = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_DEVICE_UNPLUGGED_ERASE_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_DEVICE_UNPLUGGED_CONTENT,
            };
            deviceUnpluggedErase.ShowDialog();
        }

        public static void DeviceUnpluggedAct()
        {
            WarningDialog deviceUnpluggedAct = new WarningDialog()
            {
                Width = 445.0,
                TitleTxt = LocalResources.SystemDialogRes.STR_DEVICE_UNPLUGGED_ACT_TITLE,
                ContentTxt = LocalResources.SystemDialogRes.STR_DEVICE_UNPLUGGED_CONTENT,
            };
            deviceUnpluggedAct.ShowDialog();
        }
    }
}
