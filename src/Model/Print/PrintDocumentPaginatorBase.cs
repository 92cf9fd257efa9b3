/*
 * Renders a book for WPF printing, one page for each GetPage call. SetPageRange fixes the page
 * count and moves the shared print data proxy to the first page of the range. Each GetPage call
 * then checks the last job in the print queue, paints the reader's current view into an RGB bitmap
 * and wraps that bitmap, centered, in a DocumentPage. The bitmap and the printed-page counter are
 * shared between these steps, and StopPrint cuts PageCount down to the pages already handed out.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Printing;
using System.Linq;

using System.Globalization;
using DE.Model;
using DE.Model.Print;
using DE.Model.Utils;

namespace DE.Model.Print
{
  public abstract class PrintDocumentPaginatorBase : DocumentPaginator, IDisposable
  {
    /// <summary>
    /// Taken from the MainDataProxy singleton when the paginator is constructed; all queue,
    /// viewport, resolution and navigation access goes through it.
    /// </summary>
    protected PrintDataProxy _printDataProxy = MainDataProxy.Instance.PrintDataProxy;

    protected PageRange _pageRange;

    /// <summary>
    /// Rgb24 uses three bytes per pixel, which is what the stride calculation in CreateSourceBitmap
    /// assumes.
    /// </summary>
    protected static PixelFormat PixelFormat = PixelFormats.Rgb24;

    protected WriteableBitmap _sourceBitmap;

    private Size _pageSize;

    private Size _pageMediaSize;

    private int _totalPageCount = 0;

    protected int _printedPageCount = 0;

    private static Typeface Typeface = new Typeface(new FontFamily("Times New Roman"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

    #region Properties

    public override Size PageSize
    {
      get
      {
        return _pageSize;
      }
      set
      {
        _pageSize = value;
      }
    }

    public Size PageMediaSize
    {
      get
      {
        return _pageMediaSize;
      }
      set
      {
        _pageMediaSize = value;
      }
    }

    public int TotalPageCount
    {
      get
      {
        return _totalPageCount;
      }
      protected set
      {
        _totalPageCount = value;
      }
    }
    #endregion

    #region Methods

    public void Dispose()
    {
      _sourceBitmap = null;
    }

    /// <summary>
    /// Makes PageCount report only the pages produced so far, so a consumer that reads the count
    /// afterwards stops there.
    /// </summary>
    public void StopPrint()
    {
      TotalPageCount = _printedPageCount;
    }

    /// <summary>
    /// With AllPages, the count comes from parsing the book's PageCount string and the range
    /// becomes 1 to that count. Otherwise a range of 3 to 7 gives 1 + 7 - 3 = 5 pages. The proxy
    /// then navigates to PageFrom - 1, which is 2 for that range.
    /// </summary>
    public void SetPageRange(PageRangeSelection pageRangeSelection, PageRange pageRange)
    {
      if (pageRangeSelection == PageRangeSelection.AllPages)
      {
        TotalPageCount = int.Parse(_printDataProxy.PrintVO.CurrentBook.PageCount);

        _pageRange.PageFrom = 1;
        _pageRange.PageTo = TotalPageCount;
      }
      else
      {
        _pageRange = pageRange;

        TotalPageCount = 1 + _pageRange.PageTo - _pageRange.PageFrom;
      }

      _printDataProxy.NavigateToPagePosition(_pageRange.PageFrom - 1d);
    }

    #endregion

    #region Override

    /// <inheritdoc cref="System.Windows.Documents.DocumentPaginator.PageCount"/>
    public override int PageCount
    {
      get { return TotalPageCount; }
    }

    /// <inheritdoc cref="System.Windows.Documents.DocumentPaginator.GetPage(int)"/>
    public override DocumentPage GetPage(int pageNumber)
    {
      var printQueue = _printDataProxy.PrintQueue;
      var printJobInfoCollection = printQueue.GetPrintJobInfoCollection();       
      // Reverse puts the collection's last entry first, and the unconditional break means only
      // that one job is inspected; if it is being deleted, printing stops and no page is returned.
      foreach (var job in printJobInfoCollection.Reverse())
      {
        if (job.IsDeleting)
        {
          StopPrint();
          return null;
        }
        break;
      }

      // The page that is painted is the reader's current view at the viewport's pixel size; it is
      // not looked up by pageNumber.
      CreateSourceBitmap((int)_printDataProxy.PrintVO.ViewPort.Width, (int)_printDataProxy.PrintVO.ViewPort.Height);

      _printedPageCount++;

      // The base CheckIsPrintComplete always returns true, so unless a subclass overrides it,
      // every call ends with PageCount set to the pages printed so far.
      if (CheckIsPrintComplete())
      {
        StopPrint();
      }
                
      return GenerateDocumentPage();
    }

    #endregion

    protected virtual void CreateSourceBitmap(int pixelWidth, int pixelHeight)
    {
      _sourceBitmap = new WriteableBitmap(pixelWidth, pixelHeight, _printDataProxy.PPI, _printDataProxy.PPI, PixelFormat, null);

      // Stride in bytes: an 800-pixel-wide viewport gives 2400 bytes per row, and the buffer holds
      // that amount times the height.
      var arraySizeInByte = _sourceBitmap.PixelWidth * 3;
      var rgbData = new byte[arraySizeInByte * _sourceBitmap.PixelHeight];

      RMSDK_API.reader_paint(_printDataProxy.PrintVO.ReaderHandle, 0, 0, (uint)_sourceBitmap.PixelWidth, (uint)_sourceBitmap.PixelHeight, rgbData, ModelUtils.GetColorNumber(Colors.White));

      _sourceBitmap.WritePixels(
        new Int32Rect(0, 0, _sourceBitmap.PixelWidth, _sourceBitmap.PixelHeight), 
        rgbData, 
        arraySizeInByte,
        0
      );
    }

    protected DocumentPage GenerateDocumentPage()
    {
      var drawingVisual = new DrawingVisual();
      DrawingContext dc = drawingVisual.RenderOpen();
      // The offsets center the bitmap on the page in device-independent units: a page width of 816
      // and a bitmap width of 600 give x = 108. A bitmap wider than the page gets a negative
      // offset.
      dc.DrawImage(_sourceBitmap, new Rect((PageSize.Width - _sourceBitmap.Width) / 2, (PageSize.Height - _sourceBitmap.Height) / 2, _sourceBitmap.Width, _sourceBitmap.Height));
      dc.Close();
      return new DocumentPage(drawingVisual);
    }
     
    protected virtual bool CheckIsPrintComplete()
    {
      return true;
    }

    /// <inheritdoc cref="System.Windows.Documents.DocumentPaginator.IsPageCountValid"/>
    public override bool IsPageCountValid
    {
      get { return true; }
    }

    /// <inheritdoc cref="System.Windows.Documents.DocumentPaginator.Source"/>
    public override IDocumentPaginatorSource Source
    {
      get { return null; }
    }

    public static FormattedText GenerateFormattedText(string str)
    {
      return new FormattedText(str, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface, 12d, Brushes.Black);
    }

  }
}
