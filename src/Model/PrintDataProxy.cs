/*
 * Prints a book through the platform print dialog and an XPS document writer. OpenPrintDialog
 * shows the dialog and rejects an offline queue, a driver on a fixed name list or oversized paper
 * by showing a message and reopening the dialog. It then charges the print permission for the
 * pages chosen, builds a fresh PrintVO (InitPrint) and paginator (ConfigPrint), and writes
 * asynchronously. Reset disposes the previous job's PrintVO and paginator, so these members hold
 * one job's state at a time. The writer's handlers either stop the paginator and re-enable the
 * main window, or hand the writer to a progress dialog. Property changes and reader messages for
 * the print reader keep PrintVO's page data current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Printing;

using DE.Model.VO;
using DE.Model.Utils;
using DE.View.Dialogs;
using DE.Model.Print;

namespace DE.Model
{
    public class PrintDataProxy : DataProxy, IDisposable
    {
        /// <summary>
        /// One dialog is kept for the proxy's life, so InitPrint, ConfigPrint and the handlers read
        /// the printer, ticket and page range chosen last.
        /// </summary>
        protected PrintDialog _printDialog;
        /// <summary>
        /// Null between jobs; ConfigPrint creates it for the current book type and Reset disposes
        /// it.
        /// </summary>
        protected PrintDocumentPaginatorBase _printDocumentPaginator = null;

        /// <summary>
        /// Taken off each side of the printable area in InitPrint: 48 left and 48 right, so a width
        /// of 816 leaves 720 before scaling.
        /// </summary>
        public Thickness PageMargin = new Thickness( 48 );

        public PrintDataProxy()
        {
            // Nothing is held yet, so this only clears state; Reset runs again before every job.
            Reset();
            _printDialog = new PrintDialog();
            // Lets the user pick a page range, which OpenPrintDialog uses to count the pages to
            // charge and ConfigPrint passes to the paginator.
            _printDialog.UserPageRangeEnabled = true;

        }

        public void Dispose()
        {
            Reset();
        }

        #region Avoid Virtual Printers
        /// <summary>
        /// Driver names that IsVirtualPrinter matches exactly, alongside the further prefixes and
        /// names written in that method.
        /// </summary>
        protected List<String> _virtualPrinterList = new List<string>( new string[]{"Adobe PDF Converter", 
            "Microsoft XPS Document Writer",
            "Microsoft Office Document Image Writer Driver"});
        /// <summary>
        /// Resolution allowed by the book's permissions, set in InitPrint before PPI is read: zero
        /// stops the job, a negative value puts no permission cap on PPI, and a positive value caps
        /// it.
        /// </summary>
        protected int _permissionDPI;

        #endregion
        public void OpenPrintDialog( BookRecordVO book )
        {
            _printDialog.MinPage = 1;
            // PageCount is held as text and parsed here; the dialog then accepts page numbers from
            // 1 to that count.
            _printDialog.MaxPage = UInt32.Parse( book.PageCount );

            // ShowDialog returns a nullable result, and only an explicit true goes on, so closing
            // or cancelling the dialog ends the call.
            Nullable<Boolean> showDialog = _printDialog.ShowDialog();
            if ( showDialog == true)
            {
                // Each rejection below shows its message and calls this method again, so the
                // dialog keeps reopening until a usable printer and paper are chosen or the user
                // cancels.
                if (PrintQueue.IsOffline)
                {
                    DialogFactory.PrinterOffline();
                    OpenPrintDialog(book);
                }
                else if ( IsVirtualPrinter() )
                {
                    DialogFactory.FailtoPrint();
                    OpenPrintDialog( book );
                }
                else if (IsPaperTooLarge())
                {
                    DialogFactory.PrintTooLargePaper();
                    OpenPrintDialog(book);
                }
                else
                {
                    // Remaining print allowance for this book under its print permission.
                    int currentBalance = PermissionEnforceHelper.getCurrentCount(book, book.getPermissions().PrintPermission);

                    // -1 is considered as a positive infinity
                    if (currentBalance != -1)
                    {
                        int pageWillBePrinted;
                        if (_printDialog.PageRangeSelection == PageRangeSelection.AllPages)
                        {
                            pageWillBePrinted = Int32.Parse(book.PageCount);
                        }
                        else
                        {
                            // The range is inclusive: pages 3 to 7 count 1 + 7 - 3 = 5.
                            pageWillBePrinted = 1 + _printDialog.PageRange.PageTo - _printDialog.PageRange.PageFrom;
                        }

                        // With a balance of 4, the 5 pages above are refused: the balance is
                        // shown, the dialog reopens, and nothing is charged.
                        if (pageWillBePrinted > currentBalance)
                        {
                            DialogFactory.PrintTooManyPages(currentBalance);
                            OpenPrintDialog(book);
                            return;
                        }
                        RET_CODE retCode = RET_CODE.SUCCESS;
                        // Rights are taken through the main reader's handle; if none come back,
                        // the job is dropped with no message.
                        IntPtr rightPtr = MainDataProxy.Instance.PermissionDataProxy.getRights(MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.Handle, ref retCode);
                        if (rightPtr == IntPtr.Zero)
                        {
                            return;
                        }
                        // The page count is consumed against the print permission, and then the
                        // rights handle is released.
                        MainDataProxy.Instance.PermissionDataProxy.consume(rightPtr, book.getPermissions().PrintPermission, pageWillBePrinted);
                        MainDataProxy.Instance.PermissionDataProxy.releaseRights(rightPtr);
                    }
                    
                    // Drops any earlier job's PrintVO and paginator before new ones are built.
                    Reset();
                    // InitPrint refuses protected or invalid books and books with no permitted
                    // resolution, and the job then ends without a message.
                    if ( !InitPrint(book) )
                    {
                        return;
                    }
                    // Must follow InitPrint, whose PrintVO supplies the book type that picks the
                    // paginator.
                    ConfigPrint();

                    
                    // The job appears in the queue under the book's title.
                    _printDialog.PrintQueue.CurrentJobSettings.Description = PrintVO.CurrentBook.Title;

                    System.Windows.Xps.XpsDocumentWriter docWriter = System.Printing.PrintQueue.CreateXpsDocumentWriter( _printDialog.PrintQueue );
                    // The cancel and completion handlers detach all four of these again, and so
                    // does the first progress event.
                    docWriter.WritingCancelled += new System.Windows.Documents.Serialization.WritingCancelledEventHandler( writer_OnWritingCancelled );
                    docWriter.WritingProgressChanged += new System.Windows.Documents.Serialization.WritingProgressChangedEventHandler( writer_OnProgressChanged );
                    docWriter.WritingCompleted += new System.Windows.Documents.Serialization.WritingCompletedEventHandler( writer_OnWritingCompleted );
                    docWriter.WritingPrintTicketRequired += new System.Windows.Documents.Serialization.WritingPrintTicketRequiredEventHandler( writer_OnWritingPrintTicketRequired );
                    try
                    {
                        // WriteAsync returns once writing has started; results arrive through the
                        // handlers, and only errors raised while starting are caught here.
                        docWriter.WriteAsync( _printDocumentPaginator );
                    }
                    catch ( Exception e )
                    {
                        Console.WriteLine( "PrintDocument: " + e.Message );
                        DialogFactory.FailtoPrint();
                        return;
                    }

                    // The main window stays disabled while the job runs; the cancel, completion
                    // and zero-page progress paths enable it again.
                    MainWindow.Instance.IsEnabled = false;
                }
            }
        }

        private void writer_OnWritingCancelled( object sender, System.Windows.Documents.Serialization.WritingCancelledEventArgs e )
        {
            System.Windows.Xps.XpsDocumentWriter writer = (System.Windows.Xps.XpsDocumentWriter)sender;
            // The paginator is stopped, and then the window is restored and all four handlers are
            // detached.
            CancelPrint();
            MainWindow.Instance.IsEnabled = true;
            // A new delegate over the same method and instance compares equal to the one added in
            // OpenPrintDialog, so -= removes that one.
            writer.WritingProgressChanged -= new System.Windows.Documents.Serialization.WritingProgressChangedEventHandler( writer_OnProgressChanged );
            writer.WritingCancelled -= new System.Windows.Documents.Serialization.WritingCancelledEventHandler( writer_OnWritingCancelled );
            writer.WritingCompleted -= new System.Windows.Documents.Serialization.WritingCompletedEventHandler( writer_OnWritingCompleted );
            writer.WritingPrintTicketRequired -= new System.Windows.Documents.Serialization.WritingPrintTicketRequiredEventHandler( writer_OnWritingPrintTicketRequired );
        }

        private void writer_OnProgressChanged( object sender, System.Windows.Documents.Serialization.WritingProgressChangedEventArgs e )
        {
            System.Windows.Xps.XpsDocumentWriter writer = (System.Windows.Xps.XpsDocumentWriter)sender;
            // On the first progress report, a paginator with no pages cancels the write and
            // re-enables the window; otherwise the writer and the page total go to the print
            // progress dialog.
            if (_printDocumentPaginator.TotalPageCount == 0)
            {
                writer.CancelAsync();
                MainWindow.Instance.IsEnabled = true;
            }
            else
                DialogFactory.ShowPrintProgress( writer, _printDocumentPaginator.TotalPageCount );
            // All four handlers are detached after this first report, so this class handles no
            // later progress, cancel or completion event for the writer.
            writer.WritingProgressChanged -= new System.Windows.Documents.Serialization.WritingProgressChangedEventHandler( writer_OnProgressChanged );
            writer.WritingCancelled -= new System.Windows.Documents.Serialization.WritingCancelledEventHandler( writer_OnWritingCancelled );
            writer.WritingCompleted -= new System.Windows.Documents.Serialization.WritingCompletedEventHandler( writer_OnWritingCompleted );
            writer.WritingPrintTicketRequired -= new System.Windows.Documents.Serialization.WritingPrintTicketRequiredEventHandler( writer_OnWritingPrintTicketRequired );
        }

        private void writer_OnWritingCompleted( object sender, System.Windows.Documents.Serialization.WritingCompletedEventArgs e )
        {
            System.Windows.Xps.XpsDocumentWriter writer = (System.Windows.Xps.XpsDocumentWriter)sender;
            // Writing finished, so this runs the same cleanup as cancellation: stop the paginator,
            // restore the window, detach the handlers.
            CancelPrint();
            MainWindow.Instance.IsEnabled = true;
            writer.WritingProgressChanged -= new System.Windows.Documents.Serialization.WritingProgressChangedEventHandler( writer_OnProgressChanged );
            writer.WritingCancelled -= new System.Windows.Documents.Serialization.WritingCancelledEventHandler( writer_OnWritingCancelled );
            writer.WritingCompleted -= new System.Windows.Documents.Serialization.WritingCompletedEventHandler( writer_OnWritingCompleted );
            writer.WritingPrintTicketRequired -= new System.Windows.Documents.Serialization.WritingPrintTicketRequiredEventHandler( writer_OnWritingPrintTicketRequired );
        }

        private void writer_OnWritingPrintTicketRequired( object sender, System.Windows.Documents.Serialization.WritingPrintTicketRequiredEventArgs e )
        {
            // Gives the writer the dialog's ticket, so the job uses the settings the user chose.
            e.CurrentPrintTicket = _printDialog.PrintTicket;
        }


        // The _printDialog.PrintableAreaWidth/_printDialog.PrintableAreaHeight is the actual printable area and the 
        // PrintData.PrintSize is the the size member of the PrintData 

        public void NavigateToPagePosition( double pagePosition )
        {
            // Skips the reader call when the print reader is already at that position.
            if (pagePosition != this.PrintVO.PagePosition)
            {
                RMSDK_API.reader_navigateToPagePosition( this.PrintVO.ReaderHandle, pagePosition );
            }
        }

        public void NextScreen()
        {
            RMSDK_API.reader_nextPage( this.PrintVO.ReaderHandle );
        }
 
        public void CancelPrint()
        {

            // Needs a paginator, which exists only between ConfigPrint and the next Reset.
            _printDocumentPaginator.StopPrint();
        }

        protected void Reset()
        {
            if ( _printDocumentPaginator != null )
            {
                _printDocumentPaginator.Dispose();
                _printDocumentPaginator = null;
            }
            

            if ( PrintVO != null )
            {
                // Disposes the PrintVO and then clears it through the property setter, which also
                // detaches Print_OnPropertyChanged and closes it.
                PrintVO.Dispose();
                PrintVO = null;
            }
            
        }

        
        protected bool IsVirtualPrinter()
        {
            // Compares the queue's driver name, not the queue name, against the fixed list and
            // further prefixes and exact names; every comparison is case-sensitive.
            String queueName = _printDialog.PrintQueue.QueueDriver.Name;
            if (_virtualPrinterList.Contains(queueName) || queueName.StartsWith("Send To Microsoft OneNote")
                || queueName.StartsWith("pdfFactory") || queueName.StartsWith("FinePrint") 
                || queueName.StartsWith("novaPDF") || queueName.Equals("TinyPDF") 
                || queueName.StartsWith("SnagIt") || queueName.Equals("ImagePrinter Pro") 
                || queueName.StartsWith("doPDF") || queueName.StartsWith("TIFF Image Printer")
                || queueName.Equals("PrimoPDF") || queueName.Equals("Nitro PDF Driver 2")
                || queueName.Equals("Nitro Reader Driver 2")) return true;
            else return false;
        }

        protected bool IsPaperTooLarge()
        {
            // Width times height of the ticket's media size; only the area is tested, so a long
            // narrow sheet passes as long as its area stays under the fixed threshold.
            double area = _printDialog.PrintTicket.PageMediaSize.Width.Value * _printDialog.PrintTicket.PageMediaSize.Height.Value;

            if (area > 1.78189e+06)
            {
                return true;
            }
            else return false;
        }

        protected bool InitPrint( BookRecordVO book )
        {
            // Assigning through the property subscribes to the new PrintVO's property changes.
            PrintVO = new PrintVO( book );
            
            if ( PrintVO.IsDRMProtected || !PrintVO.IsValid || PrintVO.IsPasswordProtected )
            {
                return false;
            }

            // Must be set before PPI is used below, since PPI caps the device resolution with it.
            _permissionDPI = (int)PermissionEnforceHelper.getPermitedResolution(PrintVO.CurrentBook);

            if ( _permissionDPI == 0 )
            {
                return false;
            }

            // Printable area less margins, scaled from 96 per inch to PPI: a printable width of
            // 816 at PPI 288 gives (816 - 96) * 288 / 96 = 2160.
            PrintVO.PrintSize = new Size(
                ( _printDialog.PrintableAreaWidth - PageMargin.Left - PageMargin.Right ) * PPI / 96,
                ( _printDialog.PrintableAreaHeight - PageMargin.Top - PageMargin.Bottom ) * PPI / 96 );
            // The reader gets the scale PPI / 96.0, which is 3.0 for PPI 288, and the scaled size
            // truncated to whole units.
            RMSDK_API.print_initReaderBeforePrint( PrintVO.ReaderHandle, 
                PrintVO.CurrentBook.Type, PPI / 96.0, 
                (int)PrintVO.PrintSize.Width, (int)PrintVO.PrintSize.Height );

            // The font size scale seems the epub print font size is not of hundred percentage
            if ( PrintVO.CurrentBook.Type == RECORD_TYPE.EPUB )
            {
                // The reader's current text size index picks a value from the size table, which is
                // raised by half and truncated: a table value of 12 gives 18.
                double fontSize = DE.Utils.TextSizeUtil.TEXT_SIZE_VALUES[MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.FontSize] * 1.5;
                RMSDK_API.reader_setFontSize( PrintVO.ReaderHandle, (uint)fontSize );
                // Page number display follows the main reader's setting.
                RMSDK_API.reader_showPageNumbers( PrintVO.ReaderHandle, MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.PageNumberVisible);
            }

            return true;
        }
        // Config the PrintDocumentPaginator
        protected void ConfigPrint()
        {
            _printDocumentPaginator = PrintDocumentPaginatorFactory.GetPrintDocumentPaginatorByBookType( PrintVO.CurrentBook.Type );
            // The page is the printable area, while PageMediaSize carries the whole sheet from the
            // ticket.
            _printDocumentPaginator.PageSize = new Size( _printDialog.PrintableAreaWidth, _printDialog.PrintableAreaHeight );
            _printDocumentPaginator.PageMediaSize = new Size( PrintTicket.PageMediaSize.Width.Value, PrintTicket.PageMediaSize.Height.Value );
            _printDocumentPaginator.SetPageRange( _printDialog.PageRangeSelection, _printDialog.PageRange );
        }

        public void HandleRMSDKMessage(MSG_TYPE msg, IntPtr param1, IntPtr param2)
        {   
            // Only messages whose first parameter is this job's reader handle are handled, and of
            // those only internal navigation reports refresh page data.
            if (param1 != PrintVO.ReaderHandle)
            {
                return;
            }
            switch (msg)
            {
                case MSG_TYPE.READER_REPORT_INTERNAL_NAVIGATION:
                    UpdatePageData();
                    break;
                default:
                    break;
            }
        }

        protected void Print_OnPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            switch ( e.PropertyName )
            {
                case "PagePosition":
                    UpdatePrintData();
                    break;
                default:
                    break;
            }
        }

        protected void UpdatePageData()
        {
            PrintVO.UpdatePageData();
        }

        protected void UpdatePrintData()
        {
            // A page position change refreshes PDF data or the EPUB screen position; other book
            // types change nothing.
            if ( PrintVO.CurrentBook.Type == RECORD_TYPE.PDF )
            {
                PrintVO.UpdatePDFData();
            }
            else if (PrintVO.CurrentBook.Type == RECORD_TYPE.EPUB )
            {
                PrintVO.UpdateScreenPosition();
            }
        }
        

        #region public properties
        public PrintVO PrintVO
        {
            get 
            {
                // The PrintVO is stored in the base class's _data field.
                return (PrintVO)_data;
            }

            set
            {
                // Reassigning the same object does nothing, so it is never subscribed twice.
                if ( PrintVO == value )
                {
                    return;
                }

                if ( PrintVO != null )
                {
                    // The outgoing PrintVO is detached and closed before the new one is stored.
                    PrintVO.PropertyChanged -= new PropertyChangedEventHandler( Print_OnPropertyChanged );
                    PrintVO.Close();
                }

                _data = value;

                if ( PrintVO != null )
                {
                    PrintVO.PropertyChanged += new PropertyChangedEventHandler( Print_OnPropertyChanged );
                }
            }
        }
        
        public int PPI
        {
            get
            {
                // Resolution is capped at 288, and a ticket without a resolution also uses 288.
                int maxPPI = 288;
                int devicePPI;
                if ( PrintTicket.PageResolution != null )
                {                
                    // Takes the larger of the two resolutions, capped: 600 by 300 gives 288, and
                    // 200 by 150 gives 200.
                    devicePPI = Math.Min( maxPPI, Math.Max(
                        PrintTicket.PageResolution.X.Value, PrintTicket.PageResolution.Y.Value ) );
                }
                else
                {
                    devicePPI = maxPPI;
                }

                // A negative permission means no cap; otherwise the lower of the device and
                // permitted resolutions wins, so device 288 with permission 150 gives 150.
                if ( _permissionDPI < 0 )
                {
                    return devicePPI;
                }

                return ( devicePPI < _permissionDPI ? devicePPI : _permissionDPI );
            }
        }

        public PrintTicket PrintTicket 
        {
            get 
            {
                // Live view of the dialog's ticket, so it reflects the user's last choice.
                return _printDialog.PrintTicket;
            }
        }

        public PrintQueue PrintQueue
        {
            get 
            {
                return _printDialog.PrintQueue;
            }
        }
        #endregion
    }
}
