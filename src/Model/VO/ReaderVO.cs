/*
 * Wraps a native reader handle for one opened book and mirrors its page, screen, zoom and
 * annotation state as properties that raise change notifications. The constructor runs Init, which
 * creates the native reader through CreateReader and stops early when creation fails, the reader
 * is invalid or the book is password protected, leaving lists and display settings at their
 * defaults. Callers then feed sizes and zoom choices into the setters; the Zoom, ViewPort and
 * NavigationMatrix setters push values to the engine or recompute the margin offset. Close hands
 * the last-read state to the book, and when the book raises ContentChanged the handler unhooks
 * events, disposes the lists, closes the native reader and raises ReaderClosed.
 */
namespace DE.Model.VO
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows;
    using DE.Model.Events;
    using DE.Model.Utils;
    using DE.Utils;

    /// <summary>
    /// Engine calls throughout take Handle, which keeps its default value when CreateReader does
    /// not succeed.
    /// </summary>
    public class ReaderVO : ValueObjectBase
    {
	/// <summary>
	/// Raised after the reader has been torn down in response to the book's ContentChanged event;
	/// it is invoked with null EventArgs.
	/// </summary>
	public event EventHandler ReaderClosed;

	string _content = "";
	/// <summary>
	/// -1 until UpdatePagePosition stores the engine's current page position.
	/// </summary>
	double _pagePosition = -1;
	string _pageName = "";
	uint _pageCount = 0;

	/// <summary>
	/// Kept in step with highlightRangeMap, so each annotation contributes at most one range.
	/// </summary>
	List<RangeVO> _activatedHighlightRangelList = new List<RangeVO>();

	/// <summary>
	/// Lets RemoveActivateHighlight find and drop the same RangeVO instance that
	/// AddActivateHighlight put in the list.
	/// </summary>
	Dictionary<AnnotationVO, RangeVO> highlightRangeMap = new Dictionary<AnnotationVO, RangeVO>();

	/// <summary>
	/// While true, UpdateCurrentPageBookmarkAndCurrentScreenAnnotation returns without touching the
	/// lists.
	/// </summary>
	bool _isInvalidBookmarkUpdate = false; // Used for create/delete bookmark

	public bool IsShowRemoveBookmarkDialog = true; // Used for remove page mark

	/// <summary>
	/// -1 means no index; the class only stores this value.
	/// </summary>
	int _selectionHighlightIndex = -1;

	// UNKNOWN until the first size is set, so that a saved SMALL (0) is still sent to the engine.
	uint _fontSize = (uint)TEXT_SIZE.UNKNOWN;
	bool _pageNumberVisible = false;
	PAGING_MODE _pagingMode = PAGING_MODE.PM_SCROLL_PAGES;

	/// <summary>
	/// Its scale is set to Zoom and sent to the engine by the Zoom setter.
	/// </summary>
	Matrix2D _envMatrix = new Matrix2D();
	/// <summary>
	/// Last navigation offset stored through NavigationMatrix; only X and Y are copied, and
	/// UpdateMarginOffset reads them.
	/// </summary>
	Matrix2D _navMatrix = new Matrix2D();

	/// <summary>
	/// Active name, value and mode; ZoomMode, Zoom and ZoomName read and write through this one
	/// object.
	/// </summary>
	ReaderZoom _zoom = new ReaderZoom(ZOOM_NAME.FIT_PAGE, 0, ZOOM_MODE.FIT_PAGE);
	/// <summary>
	/// Reused results whose Value is recomputed on each get of ZoomForFitPage and ZoomForFitWidth,
	/// so callers receive the same instance each time.
	/// </summary>
	ReaderZoom _zoomForFitPage = new ReaderZoom(ZOOM_NAME.FIT_PAGE, 0, ZOOM_MODE.FIT_PAGE);
	ReaderZoom _zoomForFitWidth = new ReaderZoom(ZOOM_NAME.FIT_WIDTH, 0, ZOOM_MODE.FIT_WIDTH);

	nint _handle;
	bool _isValid;
	bool _isPasswordProtected;
	RET_CODE _errorCode;
	string _drmUserID;
	string _operatorUrl;

	Size _viewPort;
	/// <summary>
	/// Bookmark strings of the first and last visible locations, compared in UpdateScreenPosition
	/// to detect a screen move.
	/// </summary>
	string _screenBeginningLocation;
	string _screenEndLocation;

	READER_STATUS _status;

	PAGE_DIRECTION _pageDirection;

	Size _readerSize;
	Size _scrollPageBookSize;
	Size _currentPageSize;

	/// <summary>
	/// Screen-space gap from the view edge to the page, recomputed when the zoom mode or navigation
	/// matrix changes.
	/// </summary>
	Point _marginOffset;

	PageDecoration _pageDecoration;

	BookRecordVO _currentBook;

	List<BookmarkVOBase> _currentPageBookmarkList;
	List<BookmarkVOBase> _currentScreenAnnotationList;
	List<RangeVO> _linkItemList;
	List<RangeVO> _currentPageLinkItemList;

	/// <summary>
	/// Screen pixels per engine natural unit, set by InitDPI.
	/// </summary>
	double _pixelsPerUnit_X;
	double _pixelsPerUnit_Y;

	public ReaderVO(BookRecordVO book)
	{
	    Init(book);
	}

	/// <summary>
	/// Captures the last-read state while the native reader is still open, since IsAtEnd and the
	/// bookmark string query the engine through Handle.
	/// </summary>
	public void Close()
	{
	    CloseBookArgs args = new CloseBookArgs
		{
		    isAtEnd = this.IsAtEnd,
		    lastReadPageName = this.PageName,
		    lastReadPagePosition = this.PagePosition,
		    lastReadFontSize = this.FontSize,
		    lastReadPageNumberVisible = this.PageNumberVisible,
		    lastReadZoom = this.ZoomName,
		    lastReadBookmark = ModelUtils.GetMutableString(GetCurrentBookmark)
		};

	    // Attached before CurrentBook.Close so that a ContentChanged raised during or after that
	    // call reaches the teardown handler.
	    CurrentBook.ContentChanged += new EventHandler(CurrentBook_OnContentChanged);

	    CurrentBook.Close(args);
	}

	/// <summary>
	/// CurrentPageLinkItemList holds the same RangeVO objects as LinkItemList, so it is only
	/// cleared, not disposed a second time. Activated highlight ranges are cleared without being
	/// disposed.
	/// </summary>
	public override void Dispose()
	{
	    base.Dispose();

	    if (LinkItemList != null)
	    {
		foreach (RangeVO item in LinkItemList)
		    item.Dispose();

		LinkItemList.Clear();
		CurrentPageLinkItemList.Clear();
	    }

	    CurrentPageBookmarkList?.Clear();

	    ActivatedHighlightRangeList.Clear();
	}

	/// <summary>
	/// Rebuilds the bookmark and annotation lists for the visible screen from the book's annotation
	/// XML. It is skipped while a bookmark create or delete is in progress or when the book has no
	/// library handle. If either screen-edge location is zero the lists stay empty, but both change
	/// notifications are still raised.
	/// </summary>
	public void UpdateCurrentPageBookmarkAndCurrentScreenAnnotation()
	{
	    if (_isInvalidBookmarkUpdate || !IsLaunchfromLibrary)
		return;

	    this.CurrentPageBookmarkList.Clear();
	    this.CurrentScreenAnnotationList.Clear();

	    nint begin = RMSDK_API.reader_getScreenBeginning(this.Handle);
	    nint end = RMSDK_API.reader_getScreenEnd(this.Handle);

	    if (begin != IntPtr.Zero && end != IntPtr.Zero)
	    {

		int result;
		foreach (BookmarkVOBase bm in this.CurrentBook.AnnotationXML.ItemList)
		{
		    // EPUB keeps an item only when its comparison with begin is 0 or 1 and with end is 0
		    // or -1; any other result skips it.
		    if (this.CurrentBook.Type == RECORD_TYPE.EPUB)
		    {
			result = bm.CompareLocation(this.Handle, begin);
			if (result != 0 && result != 1)
			    continue;

			result = bm.CompareLocation(this.Handle, end);
			if (result != 0 && result != -1)
			    continue;
		    }
		    else if (this.CurrentBook.Type == RECORD_TYPE.PDF)
		    {
			// PDF bookmarks must compare equal to the screen beginning.
			if (bm.Type == BOOKMARK_TYPE.BOOKMARK)
			{
			    result = bm.CompareLocation(Handle, begin);
			    if (result != 0)
				continue;
			}
			else if (bm.Type == BOOKMARK_TYPE.ANNOTATION)
			{
			    // PDF annotations are kept when PagePosition lies between the start position and
			    // the position of the end location, inclusive. For example start 3.2, end 5.0 and
			    // PagePosition 4 keeps it; PagePosition 5.5 skips it.
			    double startPosition = bm.Position;
			    nint endLocation = RMSDK_API.reader_getLocationByBookmark(Handle, (bm as AnnotationVO).EndLocation);
			    double endPosition = RMSDK_API.location_getPagePosition(endLocation);
			    RMSDK_API.location_release(endLocation);

			    if (startPosition > PagePosition || endPosition < PagePosition)
				continue;
			}
		    }

		    // Items of any other bookmark type pass the filters but are added to neither list.
		    if (bm.Type == BOOKMARK_TYPE.BOOKMARK)
			this.CurrentPageBookmarkList.Add(bm);
		    else if (bm.Type == BOOKMARK_TYPE.ANNOTATION)
			this.CurrentScreenAnnotationList.Add(bm);
		}

		RMSDK_API.location_release(begin);
		RMSDK_API.location_release(end);
	    }

	    this.OnPropertyChanged("CurrentPageBookmarkList");
	    this.OnPropertyChanged("CurrentScreenAnnotationList");
	}

	/// <summary>
	/// For EPUB, rebuilds LinkItemList from the engine and copies every range into
	/// CurrentPageLinkItemList, so both lists share the same RangeVO objects.
	/// </summary>
	public void UpdateCurrentPageLinkItemList()
	{
	    if (CurrentBook.Type == RECORD_TYPE.EPUB)
	    {
		// Re-init LinkItemList to use for PageFlip
		InitLinkItemList();

		this.CurrentPageLinkItemList.Clear();

		foreach (RangeVO range in LinkItemList)
		    this.CurrentPageLinkItemList.Add(range);

		this.OnPropertyChanged("CurrentPageLinkItemList");
	    }
	    else if (CurrentBook.Type == RECORD_TYPE.PDF)
	    {
	    }
	}

	/// <summary>
	/// For a PDF in fit-page mode the text is read as the range from PagePosition to PagePosition +
	/// 1, for example 4.0 to 5.0; otherwise the engine's page-text call is used.
	/// </summary>
	public void UpdateContent()
	{
	    // This is work around for RM PDF.
	    if (CurrentBook.Type == RECORD_TYPE.PDF && ZoomMode == ZOOM_MODE.FIT_PAGE)
	    {
		RangeVO CurrentPageRange = new RangeVO();
		CurrentPageRange.StartLocation = RMSDK_API.reader_getLocationByPosition(Handle, PagePosition);
		CurrentPageRange.EndLocation = RMSDK_API.reader_getLocationByPosition(Handle, PagePosition + 1);

		Content = ModelUtils.GetMutableString((byte[] buffer, ref uint size) =>
		{
		    RMSDK_API.reader_getRangeText(Handle, CurrentPageRange.StartLocation, CurrentPageRange.EndLocation, buffer, ref size);
		});

		// The temporary range is disposed once its text has been read.
		CurrentPageRange.Dispose();
	    }
	    else
	    {
		Content = ModelUtils.GetMutableString((byte[] buffer, ref uint size) =>
		{
		    RMSDK_API.reader_getPageText(Handle, buffer, ref size);
		});
	    }
	}

	public void UpdatePageData()
	{
	    // Position comes first because UpdatePageName looks the name up by PagePosition.
	    UpdatePagePosition();

	    UpdatePageName();
	}

	public void UpdatePagePosition()
	{
	    PagePosition = RMSDK_API.reader_getCurrentPagePosition(Handle);
	}

	public void UpdatePageName()
	{
	    PageName = ModelUtils.GetMutableString((byte[] buffer, ref uint size) =>
	    {
		RMSDK_API.reader_getPageNameByPosition(Handle, PagePosition, buffer, ref size);
	    });
	}

	/// <summary>
	/// Stores whichever screen-edge bookmark string differs from the cached one and raises a single
	/// ScreenPosition notification if either changed. A zero location leaves its cached string
	/// untouched; each non-zero location is released after use.
	/// </summary>
	public void UpdateScreenPosition()
	{
	    bool isPositionChanged = false;

	    nint loc = RMSDK_API.reader_getScreenBeginning(Handle);
	    if (loc != IntPtr.Zero)
	    {
		string _currentScreenBeginning = ModelUtils.GetMutableString((byte[] buffer, ref uint size) =>
		{
		    RMSDK_API.location_getBookmark(loc, buffer, ref size);
		});

		if (_screenBeginningLocation != _currentScreenBeginning)
		{
		    isPositionChanged = true;
		    _screenBeginningLocation = _currentScreenBeginning;
		}
		RMSDK_API.location_release(loc);
	    }

	    loc = RMSDK_API.reader_getScreenEnd(Handle);
	    if (loc != IntPtr.Zero)
	    {
		string _currentScreenEnd = ModelUtils.GetMutableString((byte[] buffer, ref uint size) =>
		{
		    RMSDK_API.location_getBookmark(loc, buffer, ref size);
		});

		if (_screenEndLocation != _currentScreenEnd)
		{
		    isPositionChanged = true;
		    _screenEndLocation = _currentScreenEnd;
		}
		RMSDK_API.location_release(loc);
	    }

	    if (isPositionChanged)
	    {
		OnPropertyChanged("ScreenPosition");
	    }
	}

	/// <summary>
	/// In FIT_ZOOM mode the explicitly set value stays; the other two modes recompute it from the
	/// current sizes.
	/// </summary>
	public void UpdateZoom()
	{
	    if (ZoomMode == ZOOM_MODE.FIT_ZOOM)
	    {
		// Do nothing, using Zoom directly
	    }
	    else if (ZoomMode == ZOOM_MODE.FIT_PAGE)
	    {
		Zoom = ZoomForFitPage.Value;
	    }
	    else if (ZoomMode == ZOOM_MODE.FIT_WIDTH)
	    {
		Zoom = ZoomForFitWidth.Value;
	    }
	}

	/// <summary>
	/// Reads the engine's navigation matrix and clamps its offset, in page units, so the page
	/// cannot scroll past an 8 margin on either side. When a correction is written back,
	/// NavigationMatrix is not updated on that call; it is stored only when no correction was
	/// needed or a size or Zoom is zero. Returns a CUSTOM fit-zoom value only when the scales
	/// differed in fit-zoom mode, otherwise null.
	/// </summary>
	public ReaderZoom UpdateNavigation(bool useMarginOffsetLimit)
	{
	    Matrix2D matrix = new Matrix2D();
	    RMSDK_API.reader_getNavigationMatrix(Handle, ref matrix.Value);

	    Size size = NeedDisplayBookSize;
	    if (size.Width != 0 && size.Height != 0 && Zoom != 0)
	    {
		Matrix2D filteredMatrix = new Matrix2D();

		// Fit-page mode reserves an extra 8 below the book for the vertical limit.
		int bottomMargin = ZoomMode == ZOOM_MODE.FIT_PAGE ? 8 : 0;
		// Upper bound is 8 / Zoom, lower bound is that minus the overflow divided by Zoom. With
		// Zoom 2, book width 1016 and viewport 800: upper 4, lower 4 - 108 = -104, so an offset of
		// -150 becomes -104.
		filteredMatrix.X = Math.Max(
		    Math.Min(8 / Zoom, matrix.X / matrix.ScaleX),
		    8 / Zoom - (size.Width - ViewPort.Width) / Zoom);
		filteredMatrix.Y = Math.Max(
		    Math.Min(8 / Zoom, matrix.Y / matrix.ScaleY),
		    8 / Zoom - (size.Height + bottomMargin - ViewPort.Height) / Zoom);

		// Make sure that view port top, left match with gap or margin offset
		if (useMarginOffsetLimit && ZoomMode == ZOOM_MODE.FIT_ZOOM && _marginOffset.X > 0 && Math.Round(filteredMatrix.X) != Math.Round(_marginOffset.X / Zoom))
		{
		    // Applies only in fit-zoom mode with a positive horizontal margin, and only when the
		    // rounded values disagree.
		    filteredMatrix.X = _marginOffset.X / Zoom;
		}

		if (useMarginOffsetLimit && ZoomMode != ZOOM_MODE.FIT_PAGE && _marginOffset.Y > 0 && Math.Round(filteredMatrix.Y) != Math.Round(_marginOffset.Y / Zoom))
		{
		    // Vertical snapping applies in every mode except fit page.
		    filteredMatrix.Y = _marginOffset.Y / Zoom;
		}

		// Set new matrix
		if (Math.Round(matrix.X) != Math.Round(filteredMatrix.X) || Math.Round(matrix.Y) != Math.Round(filteredMatrix.Y) || matrix.ScaleX != filteredMatrix.ScaleX || matrix.ScaleY != filteredMatrix.ScaleY)
		{
		    // Values are compared after rounding, so sub-unit differences in X or Y do not trigger
		    // a write.
		    RMSDK_API.reader_setNavigationMatrix(Handle, ref filteredMatrix.Value);

		    if (matrix.ScaleX != filteredMatrix.ScaleX && ZoomMode == ZOOM_MODE.FIT_ZOOM)
		    {
			// Reports the engine's own scale as a CUSTOM fit-zoom value to the caller.
			return new ReaderZoom(ZOOM_NAME.CUSTOM, matrix.ScaleX, ZOOM_MODE.FIT_ZOOM);
		    }

		    return null;
		}
	    }

	    NavigationMatrix = matrix;
	    return null;
	}

	/// <summary>
	/// When the value is unchanged but the mode switches into or out of fit page, the Zoom setter
	/// returns early without notifying, so a Zoom notification is raised here instead. Setting
	/// ZoomMode before Zoom means the viewport update inside the Zoom setter already sees the new
	/// mode.
	/// </summary>
	public void SetZoom(ReaderZoom zoom)
	{
	    bool zoomValueChanged = false;
	    if (Zoom == zoom.Value && ZoomMode != zoom.ZoomMode && (ZoomMode == ZOOM_MODE.FIT_PAGE || zoom.ZoomMode == ZOOM_MODE.FIT_PAGE))
		zoomValueChanged = true;

	    ZoomName = zoom.Name;
	    ZoomMode = zoom.ZoomMode;
	    Zoom = zoom.Value;

	    if (zoomValueChanged)
		OnPropertyChanged("Zoom");
	}

	public void ApplyPageDecoration()
	{
	    // Edit the _pageDecoration fields first; this only sends the struct to the engine.
	    RMSDK_API.reader_setPageDecoration(Handle, ref _pageDecoration);
	}

	/// <summary>
	/// On a failed create, ErrorCode and possibly DRMUserID or OperatorURL tell why; on an invalid
	/// or password-protected reader, IsValid or IsPasswordProtected do. In those cases the bookmark
	/// and link lists stay null.
	/// </summary>
	protected void Init(BookRecordVO book)
	{
	    CurrentBook = book;

	    if (!CreateReader(book))
		return;

	    _isValid = RMSDK_API.reader_isValid(_handle);
	    if (!_isValid) return;

	    _isPasswordProtected = RMSDK_API.reader_isPasswordProtected(Handle) == 1 ? true : false;
	    if (_isPasswordProtected) return;

	    RMSDK_API.reader_allowExternalLinks(Handle, true);

	    CurrentPageBookmarkList = new List<BookmarkVOBase>();
	    CurrentScreenAnnotationList = new List<BookmarkVOBase>();
	    CurrentPageLinkItemList = new List<RangeVO>();

	    PageCount = RMSDK_API.reader_getPageCount(Handle);

	    // Annotation changes in the book rebuild the visible bookmark and annotation lists.
	    CurrentBook.AnnotationChanged += new EventHandler(CurrentBook_OnAnnotationChanged);

	    // The saved strings are parsed directly, so text that is not a valid unsigned number or
	    // boolean throws here.
	    FontSize = uint.Parse(book.LastReadFontSize);
	    PageNumberVisible = bool.Parse(book.LastReadPageNumberVisible);

	    PageDirection = RMSDK_API.reader_getPageProgressionDirection(_handle);

	    InitPageDecoration();

	    // DPI must be known before InitZoom, which scales fixed zoom levels by PixelsPerUnit_X.
	    InitDPI();

	    InitZoom();
	}

	/// <summary>
	/// Retries once with a larger buffer when the engine reports a needed size above the 256-byte
	/// default. Library books pass ContentURL as is; others pass it as null-terminated UTF-8 bytes.
	/// Any result code is kept in ErrorCode.
	/// </summary>
	protected bool CreateReader(BookRecordVO book)
	{
	    nint handle = default(nint);
	    byte[] buffer = new byte[256];
	    uint size = (uint)buffer.Length;

	    RET_CODE ret;

	    if (IsLaunchfromLibrary)
	    {
		ret = RMSDK_API.reader_create(book.ContentURL, book.Type, ref handle, buffer, ref size);
		if (size > (long)buffer.Length)
		{
		    buffer = new byte[size];
		    ret = RMSDK_API.reader_create(book.ContentURL, book.Type, ref handle, buffer, ref size);
		}
	    }
	    else
	    {
		byte[] data = Encoding.UTF8.GetBytes(book.ContentURL + "\0");

		ret = RMSDK_API.reader_create(data, book.Type, ref handle, buffer, ref size);
		if (size > (long)buffer.Length)
		{
		    buffer = new byte[size];
		    ret = RMSDK_API.reader_create(data, book.Type, ref handle, buffer, ref size);
		}
	    }

	    _errorCode = ret;

	    if (ret == RET_CODE.SUCCESS)
	    {
		_handle = handle;
		return true;
	    }
	    else
	    {
		// For these two codes the buffer holds space-separated details and the second token is
		// taken; the last byte counted by size is excluded. Details with a single token leave the
		// field null.
		if (ret == RET_CODE.RET_RECORD_CORE_USER_NOT_ACTIVATED)
		{
		    string details = System.Text.Encoding.UTF8.GetString(buffer, 0, (int)size - 1);
		    string[] properties = details.Split(' ');

		    if (properties != null && properties.Length > 1)
			_drmUserID = properties[1];
		}
		else if (ret == RET_CODE.RET_RECORD_CORE_PASSHASH_NOT_FOUND)
		{
		    string details = System.Text.Encoding.UTF8.GetString(buffer, 0, (int)size - 1);
		    string[] properties = details.Split(' ');

		    if (properties != null && properties.Length > 1)
			_operatorUrl = properties[1];
		}
	    }

	    return false;
	}

	/// <summary>
	/// Walks the engine's link ranges, storing at most 100 in LinkItemList. Each begin and end pair
	/// is assigned to a RangeVO and then released, and the variables are zeroed before the next
	/// call. If the loop stops at the cap with a pair still pending, that pair is released without
	/// being stored. Active highlights are removed at the end.
	/// </summary>
	protected void InitLinkItemList()
	{
	    this.ResetLinkItemList();

	    IntPtr begin = IntPtr.Zero, end = IntPtr.Zero;
	    bool isSuccess = true;
	    int i = 0;

	    isSuccess = RMSDK_API.reader_getFirstLinkRange(Handle, ref begin, ref end);
	    while (isSuccess && i < 100)
	    {
		RangeVO range = new RangeVO();
		i += 1;
		range.StartLocation = begin;
		range.EndLocation = end;
		RMSDK_API.location_release(begin);
		RMSDK_API.location_release(end);
		LinkItemList.Add(range);
		begin = end = IntPtr.Zero;
		isSuccess = RMSDK_API.reader_getNextLinkRange(Handle, ref begin, ref end);
	    }

	    if (isSuccess)
	    {
		RMSDK_API.location_release(begin);
		RMSDK_API.location_release(end);
	    }

	    RMSDK_API.reader_removeAllHighlights(Handle, HIGHLIGHT_TYPE.HT_ACTIVE);
	}

	/// <summary>
	/// Disposes and clears the existing ranges, or creates the list on first use.
	/// </summary>
	protected void ResetLinkItemList()
	{
	    if (LinkItemList != null)
	    {
		foreach (RangeVO range in LinkItemList)
		    range.Dispose();

		LinkItemList.Clear();
	    }
	    else
	    {
		LinkItemList = new List<RangeVO>();
	    }
	}

	/// <summary>
	/// Every colour and width is zero and the page gap is 8, the same 8 used as the margin
	/// elsewhere in this class.
	/// </summary>
	protected void InitPageDecoration()
	{
	    _pageDecoration.borderColorBR = 0x00000000;
	    _pageDecoration.borderColorTL = 0x00000000;
	    _pageDecoration.borderWidth = 0;
	    _pageDecoration.pageBackgroundColor = 0x00000000;
	    _pageDecoration.pageGap = 8;
	    _pageDecoration.shadowColor = 0x00000000;
	    _pageDecoration.shadowOffset = 0;
	    _pageDecoration.shadowWidth = 0;

	    ApplyPageDecoration();
	}

	protected void InitDPI()
	{
	    // Point-based engines get DPI / 72 pixels per unit; other units use the detector's own
	    // per-unit values.
	    if (NaturalUnit.NU_POINT == RMSDK_API.reader_getNaturalUnit(Handle))
	    {
		PixelsPerUnit_X = OSDPIDector.Instance.DPI_X / 72;
		PixelsPerUnit_Y = OSDPIDector.Instance.DPI_Y / 72;
	    }
	    else
	    {
		PixelsPerUnit_X = OSDPIDector.Instance.PixelPerUnit_X;
		PixelsPerUnit_Y = OSDPIDector.Instance.PixelPerUnit_Y;
	    }
	}

	/// <summary>
	/// FIT_PAGE and CUSTOM both reopen in fit-page mode, with CUSTOM renamed to FIT_PAGE; fixed
	/// levels switch to fit-zoom and set Zoom to the factor times PixelsPerUnit_X, for example TWO
	/// at 1.5 gives 3.0. Fields of _zoom are written directly, bypassing the setter notifications
	/// and margin update, while Zoom goes through its setter and reaches the engine.
	/// </summary>
	protected void InitZoom()
	{
	    _zoom.Name = CurrentBook.LastReadZoom;
	    switch (ZoomName)
	    {
		case ZOOM_NAME.FIT_PAGE:
		case ZOOM_NAME.CUSTOM: //fall through
		    _zoom.ZoomMode = ZOOM_MODE.FIT_PAGE;
		    _zoom.Name = ZOOM_NAME.FIT_PAGE;
		    break;
		case ZOOM_NAME.FIT_WIDTH:
		    _zoom.ZoomMode = ZOOM_MODE.FIT_WIDTH;
		    break;
		case ZOOM_NAME.ONE:
		    _zoom.ZoomMode = ZOOM_MODE.FIT_ZOOM;
		    Zoom = 1.0 * PixelsPerUnit_X;
		    break;
		case ZOOM_NAME.ONE_POINT_FIVE:
		    _zoom.ZoomMode = ZOOM_MODE.FIT_ZOOM;
		    Zoom = 1.5 * PixelsPerUnit_X;
		    break;
		case ZOOM_NAME.TWO:
		    _zoom.ZoomMode = ZOOM_MODE.FIT_ZOOM;
		    Zoom = 2.0 * PixelsPerUnit_X;
		    break;
		case ZOOM_NAME.FOUR:
		    _zoom.ZoomMode = ZOOM_MODE.FIT_ZOOM;
		    Zoom = 4.0 * PixelsPerUnit_X;
		    break;
	    }
	}

	/// <summary>
	/// PDF fit-page uses the page size as viewport; other PDF modes divide the screen viewport by
	/// Zoom, so 800x600 at zoom 2 gives 400x300; EPUB uses the screen viewport unchanged.
	/// </summary>
	protected void UpdateRMSDKViewPort()
	{
	    if (CurrentBook.Type == RECORD_TYPE.PDF)
	    {
		if (ZoomMode == ZOOM_MODE.FIT_PAGE)
		{
		    RMSDK_API.reader_setViewport(Handle, _currentPageSize.Width, _currentPageSize.Height, true);
		}
		else
		{
		    RMSDK_API.reader_setViewport(Handle, _viewPort.Width / Zoom, _viewPort.Height / Zoom, true);
		}
	    }
	    else if (CurrentBook.Type == RECORD_TYPE.EPUB)
	    {
		RMSDK_API.reader_setViewport(Handle, _viewPort.Width, _viewPort.Height, true);
	    }
	}

	/// <summary>
	/// Horizontal margin is a fixed 8 outside fit-zoom; in fit-zoom it is navigation X times Zoom
	/// but at least 8, or 0 when X is not positive. Vertical follows the same rule but is fixed
	/// only in fit page. Example: fit zoom, X 3, Zoom 2 gives max(6, 8) = 8.
	/// </summary>
	protected void UpdateMarginOffset()
	{
	    Point marginOffset = new Point();
	    if (ZoomMode != ZOOM_MODE.FIT_ZOOM)
	    {
		marginOffset.X = 8;
	    }
	    else
	    {
		marginOffset.X = NavigationMatrix.X > 0 ? Math.Max(NavigationMatrix.X * Zoom, 8) : 0;
	    }

	    if (ZoomMode == ZOOM_MODE.FIT_PAGE)
	    {
		marginOffset.Y = 8;
	    }
	    else
	    {
		marginOffset.Y = NavigationMatrix.Y > 0 ? Math.Max(NavigationMatrix.Y * Zoom, 8) : 0;
	    }

	    MarginOffset = marginOffset;
	}

	void CurrentBook_OnContentChanged(object sender, EventArgs e)
	{
	    // Removal with a new delegate works because delegates for the same method and target
	    // compare equal.
	    CurrentBook.ContentChanged -= new EventHandler(CurrentBook_OnContentChanged);
	    CurrentBook.AnnotationChanged -= new EventHandler(CurrentBook_OnAnnotationChanged);

	    Dispose();

	    RMSDK_API.reader_close(Handle);

	    ReaderClosed(this, null);
	}

	void CurrentBook_OnAnnotationChanged(object sender, EventArgs e)
	{
	    UpdateCurrentPageBookmarkAndCurrentScreenAnnotation();
	}

	// Library state
	public bool IsLaunchfromLibrary { get { return CurrentBook.Handle != IntPtr.Zero; } }

	public nint Handle { get { return _handle; } private set { _handle = value; } }

	public bool IsValid { get { return _isValid; } private set { _isValid = value; } }

	public bool IsPasswordProtected { get { return _isPasswordProtected; } private set { _isPasswordProtected = value; } }

	public RET_CODE ErrorCode { get { return _errorCode; } private set { _errorCode = value; } }

	public string DRMUserID { get { return _drmUserID; } private set { _drmUserID = value; } }

	public string OperatorURL { get { return _operatorUrl; } private set { _operatorUrl = value; } }

	public List<BookmarkVOBase> CurrentPageBookmarkList { get { return _currentPageBookmarkList; } private set { _currentPageBookmarkList = value; } }

	public List<BookmarkVOBase> CurrentScreenAnnotationList { get { return _currentScreenAnnotationList; } private set { _currentScreenAnnotationList = value; } }

	public List<RangeVO> LinkItemList { get { return _linkItemList; } private set { _linkItemList = value; } }

	public List<RangeVO> CurrentPageLinkItemList { get { return _currentPageLinkItemList; } private set { _currentPageLinkItemList = value; } }

	public double PixelsPerUnit_X { get { return _pixelsPerUnit_X; } private set { _pixelsPerUnit_X = value; } }

	public double PixelsPerUnit_Y { get { return _pixelsPerUnit_Y; } private set { _pixelsPerUnit_Y = value; } }

	public uint PageCount
	{
	    get { return _pageCount; }
	    private set
	    {
		if (value == _pageCount)
		    return;

		_pageCount = value;
		OnPropertyChanged("PageCount");
	    }
	}
	/// <summary>
	/// Changes that vanish when both dimensions are rounded to three decimals are ignored;
	/// otherwise the engine viewport is updated before the notification.
	/// </summary>
	public Size ViewPort
	{
	    get { return _viewPort; }
	    set
	    {
		if (Math.Round(_viewPort.Width, 3) == Math.Round(value.Width, 3) && Math.Round(_viewPort.Height, 3) == Math.Round(value.Height, 3))
		    return;

		_viewPort.Width = value.Width;
		_viewPort.Height = value.Height;

		UpdateRMSDKViewPort();

		OnPropertyChanged("ViewPort");
	    }
	}

	// Reader State

	public BookRecordVO CurrentBook { get { return _currentBook; } private set { _currentBook = value; } }

	public double PagePosition
	{
	    get { return _pagePosition; }
	    set
	    {
		if (_pagePosition == value)
		    return;

		_pagePosition = value;
		OnPropertyChanged("PagePosition");
	    }
	}

	public string PageName
	{
	    get { return _pageName; }
	    set
	    {
		if (_pageName == value)
		    return;

		_pageName = value;
		OnPropertyChanged("PageName");
	    }
	}

	/// <summary>
	/// Unknown or null annotations are ignored; the removed range is not disposed here.
	/// </summary>
	public void RemoveActivateHighlight(AnnotationVO annotation)
	{
	    if (annotation != null && highlightRangeMap.ContainsKey(annotation))
	    {
		_activatedHighlightRangelList.Remove(highlightRangeMap[annotation]);
		highlightRangeMap.Remove(annotation);
	    }
	}

	/// <summary>
	/// A repeated annotation is ignored. Its start and end bookmark strings are resolved to engine
	/// locations, which are released after being assigned to the RangeVO.
	/// </summary>
	public void AddActivateHighlight(AnnotationVO annotation)
	{
	    if (annotation != null && !highlightRangeMap.ContainsKey(annotation))
	    {
		IntPtr begin = RMSDK_API.reader_getLocationByBookmark(_handle, annotation.StartLocation);
		IntPtr end = RMSDK_API.reader_getLocationByBookmark(_handle, annotation.EndLocation);

		RangeVO range = new RangeVO();
		range.StartLocation = begin;
		range.EndLocation = end;
		highlightRangeMap.Add(annotation, range);
		_activatedHighlightRangelList.Add(range);

		RMSDK_API.location_release(begin);
		RMSDK_API.location_release(end);
	    }
	}

	public List<RangeVO> ActivatedHighlightRangeList { get { return _activatedHighlightRangelList; } }

	/// <summary>
	/// Both query the engine on every read rather than caching.
	/// </summary>
	public bool IsAtBeginning { get { return RMSDK_API.reader_isAtBeginning(Handle) == 1; } }

	public bool IsAtEnd { get { return RMSDK_API.reader_isAtEnd(Handle) == 1; } }

	/// <summary>
	/// The getter is private, so outside code can only set the flag.
	/// </summary>
	public bool IsInvalidBookmarkUpdate { private get { return _isInvalidBookmarkUpdate; } set { if (_isInvalidBookmarkUpdate == value) return; _isInvalidBookmarkUpdate = value; } }

	public int SelectionHighlightIndex { get { return _selectionHighlightIndex; } set { _selectionHighlightIndex = value; } }

	public PAGE_DIRECTION PageDirection { get { return _pageDirection; } set { if (_pageDirection == value) return; _pageDirection = value; } }

	public READER_STATUS Status
	{
	    get { return _status; }
	    set
	    {
		if (_status == value)
		    return;

		_status = value;
		OnPropertyChanged("Status");
	    }
	}

	public bool IsSpeaking { get { return _status == READER_STATUS.SPEAK_PAUSED || _status == READER_STATUS.SPEAK_PLAYING; } }

	public string Content
	{
	    get { return _content; }
	    set
	    {
		if (_content == value)
		    return;

		_content = value;
		OnPropertyChanged("Content");
	    }
	}

	// Console State
	public uint FontSize
	{
	    get { return _fontSize; }
	    set
	    {
		// Non-EPUB books always stay UNKNOWN. The check also runs before the range clamp, so an
		// out-of-range value can still set it.
		if (_fontSize == value || CurrentBook.Type != RECORD_TYPE.EPUB)
		    return;

		// Out-of-range indices fall back to 1 before the matching entry of TEXT_SIZE_VALUES is
		// sent to the engine.
		if (value < 0 || value >= TextSizeUtil.TEXT_SIZE_VALUES.Length)
		    value = 1;

		_fontSize = value;
		RMSDK_API.reader_setFontSize(Handle, TextSizeUtil.TEXT_SIZE_VALUES[_fontSize]);

		OnPropertyChanged("FontSize");
	    }
	}

	/// <summary>
	/// No equality check here, so each assignment on an EPUB book re-sends the value to the engine
	/// and notifies.
	/// </summary>
	public bool PageNumberVisible
	{
	    get { return _pageNumberVisible; }
	    set
	    {
		if (CurrentBook.Type != RECORD_TYPE.EPUB)
		    return;

		_pageNumberVisible = value;
		RMSDK_API.reader_showPageNumbers(Handle, _pageNumberVisible);

		OnPropertyChanged("PageNumberVisible");
	    }
	}

	public PAGING_MODE PagingMode
	{
	    get { return _pagingMode; }
	    set
	    {
		if (_pagingMode == value)
		    return;

		_pagingMode = value;
		OnPropertyChanged("PagingMode");
	    }
	}

	/// <summary>
	/// Changing the mode recomputes MarginOffset, which depends on it.
	/// </summary>
	public ZOOM_MODE ZoomMode
	{
	    get { return _zoom.ZoomMode; }
	    private set
	    {
		if (_zoom.ZoomMode == value)
		    return;

		_zoom.ZoomMode = value;
		UpdateMarginOffset();
		OnPropertyChanged("ZoomMode");
	    }
	}

	/// <summary>
	/// Each change sets both scales of the environment matrix, sends it to the engine and refreshes
	/// the viewport, which for PDF depends on Zoom.
	/// </summary>
	public double Zoom
	{
	    get { return _zoom.Value; }
	    private set
	    {
		if (_zoom.Value == value)
		    return;

		_zoom.Value = value;

		//displayMatrix
		_envMatrix.ScaleX = value;
		_envMatrix.ScaleY = value;
		RMSDK_API.reader_setEnvironmentMatrix(Handle, ref _envMatrix.Value);
		UpdateRMSDKViewPort();

		OnPropertyChanged("Zoom");
	    }
	}

	public ZOOM_NAME ZoomName
	{
	    get { return _zoom.Name; }
	    private set
	    {
		if (_zoom.Name == value)
		    return;

		_zoom.Name = value;
		OnPropertyChanged("ZoomName");
	    }
	}

	/// <summary>
	/// Only X and Y are compared and copied; the scale fields of the assigned matrix are ignored.
	/// </summary>
	public Matrix2D NavigationMatrix
	{
	    get { return _navMatrix; }
	    set
	    {
		if (_navMatrix.X == value.X && _navMatrix.Y == value.Y)
		    return;

		_navMatrix.X = value.X;
		_navMatrix.Y = value.Y;

		UpdateMarginOffset();

		OnPropertyChanged("NavigationMatrix");
	    }
	}

	public Size ReaderSize
	{
	    get { return _readerSize; }

	    set
	    {
		if (_readerSize == value)
		    return;

		_readerSize.Width = value.Width;
		_readerSize.Height = value.Height;

		OnPropertyChanged("ReaderSize");
	    }
	}

	/// <summary>
	/// Write-only; read by NeedDisplayBookSize and ZoomForFitWidth.
	/// </summary>
	public Size ScrollPageBookSize
	{
	    set
	    {
		if (_scrollPageBookSize == value)
		    return;

		_scrollPageBookSize.Width = value.Width;
		_scrollPageBookSize.Height = value.Height;
		OnPropertyChanged("ScrollPageBookSize");
	    }
	}

	public Size CurrentPageSize
	{
	    set
	    {
		if (this._currentPageSize == value)
		    return;

		this._currentPageSize.Width = value.Width;
		this._currentPageSize.Height = value.Height;

		OnPropertyChanged("CurrentPageSize");
	    }
	}

	/// <summary>
	/// Width gets 16 extra for the two 8 margins, height none; a 600x800 page at zoom 1.5 gives
	/// 916x1200.
	/// </summary>
	public Size NeedDisplayPageSize
	{
	    get
	    {
		Size size = _currentPageSize;

		size.Width = size.Width * Zoom + 16;
		size.Height = size.Height * Zoom;

		return size;
	    }

	}

	/// <summary>
	/// Hard pages use the page size; scrolling uses the scroll book size, except fit page takes its
	/// width from the current page. Both dimensions are scaled by Zoom and padded by 16, so an
	/// unmatched paging mode yields 16x16.
	/// </summary>
	public Size NeedDisplayBookSize
	{
	    get
	    {
		Size size = new Size();

		if (_pagingMode == PAGING_MODE.PM_HARD_PAGES)
		{
		    size = _currentPageSize;
		}
		else if (_pagingMode == PAGING_MODE.PM_SCROLL_PAGES)
		{
		    if (ZoomMode == ZOOM_MODE.FIT_PAGE)
		    {
			size.Width = _currentPageSize.Width;
			size.Height = _scrollPageBookSize.Height;
		    }
		    else
		    {
			size = _scrollPageBookSize;
		    }
		}

		size.Width = size.Width * Zoom + 16;
		size.Height = size.Height * Zoom + 16;

		return size;
	    }
	}

	public Point MarginOffset
	{
	    get { return _marginOffset; }

	    private set
	    {
		if (_marginOffset.X == value.X && _marginOffset.Y == value.Y)
		    return;

		_marginOffset.X = value.X;
		_marginOffset.Y = value.Y;

		OnPropertyChanged("MarginOffset");
	    }
	}

	/// <summary>
	/// Fits the page inside the reader minus 16 in each dimension using the tighter ratio. For a
	/// reader 816x1016 and page 400x800: 1000 * 400 &lt; 800 * 800, so height limits and the value
	/// is 1000 / 800 = 1.25.
	/// </summary>
	public ReaderZoom ZoomForFitPage
	{
	    get
	    {
		double width = this._readerSize.Width - 16;
		double height = this._readerSize.Height - 16;

		// Until the page size is measured it is 0, and the current zoom is kept.
		bool isHeightLimiting = height * this._currentPageSize.Width < width * this._currentPageSize.Height;
		_zoomForFitPage.Value = this._currentPageSize.Width == 0 || this._currentPageSize.Height == 0 ? Zoom : isHeightLimiting ?
		    height / this._currentPageSize.Height :
		    width / this._currentPageSize.Width;

		return _zoomForFitPage;
	    }
	}

	/// <summary>
	/// For example, reader width 816 and scroll width 400 give (816 - 16) / 400 = 2.
	/// </summary>
	public ReaderZoom ZoomForFitWidth
	{
	    get
	    {
		double width = this._readerSize.Width - 16;
		// Until ScrollPageBookSize is set its width is 0, and the current zoom is kept.
		_zoomForFitWidth.Value = this._scrollPageBookSize.Width == 0 ? Zoom : width / this._scrollPageBookSize.Width;

		return _zoomForFitWidth;
	    }
	}

	/// <summary>
	/// Passed to GetMutableString in Close to fetch the bookmark string for the current
	/// PagePosition.
	/// </summary>
	private void GetCurrentBookmark(byte[] buffer, ref uint size)
	{
	    RMSDK_API.reader_getBookmarkByPosition(Handle, PagePosition, buffer, ref size);
	}
    }
}
