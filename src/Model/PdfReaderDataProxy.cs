/*
 * Keeps a native reader's paging mode, navigation matrix, zoom and sizes in step with ReaderVO.
 * Setters raise IsMonitorActive only around their assignment, so Reader_OnPropertyChanged reacts
 * to that one change and chains the viewport, zoom, page-size and scrollbar updates.
 * IsInvalidInternalNavigation is raised around this class's own native calls, so the navigation
 * reports those calls produce are dropped instead of reaching the base class. Page sizes are read
 * by switching the native paging mode for a moment and then restoring both the mode and the saved
 * navigation matrix.
 */
using System.ComponentModel;
using DE.Model.Utils;
using System.Windows;
using DE.Model.VO;
using DE.Model;


namespace DE.Model
{
    public class PdfReaderDataProxy : ReaderDataProxy
    {
        /// <summary>
        /// Becomes true only in SetReaderSize and false again in Reset. While it is false,
        /// UpdateCurrentPageSize turns monitoring off before it stores the page size, so that
        /// assignment is not handled as a monitored change.
        /// </summary>
        private bool IsInitReaderSize = false;
       /// <summary>
       /// While true, RMSDK_OnReaderReportInternalNavigation returns without calling the base
       /// handler, so navigation reports caused by this class's own native calls are ignored.
       /// </summary>
       private bool IsInvalidInternalNavigation = false;

        /// <summary>
        /// Monitoring is raised only around the assignment, so the ReaderSize case of
        /// Reader_OnPropertyChanged runs for it. Setting the flag first lets UpdateCurrentPageSize
        /// leave monitoring alone from then on.
        /// </summary>
        override public void SetReaderSize(Size newSize)
        {
            IsInitReaderSize = true;
            IsMonitorActive = true;
            ReaderVO.ReaderSize = newSize;
            IsMonitorActive = false;
            DelayedContentChanged();
        }

        /// <summary>
        /// Equal positions are skipped, so a repeated request neither re-navigates nor rewrites the
        /// navigation matrix.
        /// </summary>
        override public void NavigateToPagePosition(double pagePosition)
        {
            if (pagePosition != ReaderVO.PagePosition)
            {
                resetNavigateMatrixToPagePosition(pagePosition);
            }
        }
        /// <summary>
        /// 设置出书方式
        /// </summary>
        /// <param name="pagingMode"></param>
        public override void SetPagingMode(DE.Model.Utils.PAGING_MODE pagingMode)
        {
            // With monitoring raised, the PagingMode case pushes the new mode to the native reader
            // and realigns the matrix to the current page position.
            IsMonitorActive = true;
            ReaderVO.PagingMode = pagingMode;
            IsMonitorActive = false;
        }

        /// <summary>
        /// Passes the matrix values straight to the native reader without touching ReaderVO. Any
        /// report this causes is filtered by IsInvalidInternalNavigation.
        /// </summary>
        public override void SetNavigateMatrix(DE.Model.Utils.Matrix2D matrix)
        {
            DE.Model.Utils.RMSDK_API.reader_setNavigationMatrix(ReaderVO.Handle, ref matrix.Value);
        }
        /// <summary>
        /// 设置区域缩放
        /// </summary>
        /// <param name="zoom">区域参数</param>
        public override void SetZoom(DE.Model.Utils.ReaderZoom zoom)
        {
            // With monitoring on, the Zoom case updates the viewport and, in FIT_ZOOM, the
            // navigation, before the delayed content change is raised.
            IsMonitorActive = true;
            ReaderVO.SetZoom(zoom);
            IsMonitorActive = false;
            DelayedContentChanged();
        }
        public override bool Init(BookRecordVO book)
        {
            // A failed base initialization stops here, before any native call is made on the
            // handle.
            if (!base.Init(book))
            {
                return false;
            }
            //初始化后更新Reader的页面和缩放状态
            IsInvalidInternalNavigation = true;
            // The stored paging mode is pushed with reports suppressed. The scrolled size is then
            // read, which itself switches modes for a moment.
            DE.Model.Utils.RMSDK_API.reader_setPagingMode(
                ReaderVO.Handle, ReaderVO.PagingMode
                );
            IsInvalidInternalNavigation = false;
            UpdateScrollPageBookSize();

            return true;

        }
        /// <summary>
        /// Clears both local flags after the base reset, so a reused proxy starts with reports
        /// unsuppressed and with IsInitReaderSize false until SetReaderSize runs again.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            IsInitReaderSize = false;
            IsInvalidInternalNavigation = false;
            
        }

        protected override void Reader_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Reader_OnPropertyChanged(sender, e);

            // Only changes made while a setter or this handler has raised IsMonitorActive are
            // acted on; all others stop after the base handling.
            if (!IsMonitorActive)
                return;

            switch (e.PropertyName)
            {              
                case "ZoomMode":
                    // In FIT_PAGE the matrix is realigned to the current page position, keeping
                    // the old matrix's X, with reports suppressed.
                    if (ReaderVO.ZoomMode == DE.Model.Utils.ZOOM_MODE.FIT_PAGE)
                    {
                        IsInvalidInternalNavigation = true;
                        resetNavigateMatrixToPagePosition(ReaderVO.PagePosition);

                        IsInvalidInternalNavigation = false;
                    }
                    RequestUpdateScrollBarUI();
                    DispatchReaderBufferChangedEvent();
                    break;
                case "NavigationMatrix":
                    // this happens whenever we call navigateToPage or navigateMatrix,
                    // but they are already handling the other updates
                    break;
                case "PagePosition":
                    // the updated regions are directly dependent on the pagePosition value changed.
                    // We need to recalculate the CurrentFilePageSize by pagePosition.
                    UpdateCurrentPageSize();
                    break;
                case "ScreenPosition":

                    // when reader scale or is updated, it will update it, so we must keep the ReaderState.screenPosition correct
                    UpdateCurrentPageBookmarkAndCurrentScreenAnnotation();
                    DispatchScreenPositionChangedEvent();
                    break;
                case "PagingMode":
                    // The new mode is applied to the native reader with reports suppressed, and
                    // the matrix is then realigned to the same page position. For hard pages, a
                    // newly constructed Matrix2D then replaces that realigned matrix.
                    IsInvalidInternalNavigation = true;
                    DE.Model.Utils.RMSDK_API.reader_setPagingMode(
                        ReaderVO.Handle, ReaderVO.PagingMode);
                    IsInvalidInternalNavigation = false;
                    if (ReaderVO.PagingMode == DE.Model.Utils.PAGING_MODE.PM_SCROLL_PAGES)
                        {
                            resetNavigateMatrixToPagePosition(ReaderVO.PagePosition);
                        }
                    else if (ReaderVO.PagingMode == DE.Model.Utils.PAGING_MODE.PM_HARD_PAGES)
                        {
                            resetNavigateMatrixToPagePosition(ReaderVO.PagePosition);
                            SetNavigateMatrix(new DE.Model.Utils.Matrix2D());
                        }
                    break;
                // Monitoring is dropped first, so any notification raised while UpdateZoom runs
                // stops at the IsMonitorActive check above. The same holds in the ReaderSize case.
                case "CurrentPageSize":
                    IsMonitorActive = false;
                    ReaderVO.UpdateZoom();
                    RequestUpdateViewPort();
                    break;
                case "ReaderSize":
                    IsMonitorActive = false;
                    ReaderVO.UpdateZoom();
                    RequestUpdateViewPort();
                    // In FIT_ZOOM the navigation is recomputed after the zoom. The false argument
                    // here differs from the true passed in the Zoom case.
                    if (ReaderVO.ZoomMode == DE.Model.Utils.ZOOM_MODE.FIT_ZOOM)
                    {
                            ReaderVO.UpdateNavigation(false);
                    }
                    break;
                case "Zoom":
                    RequestUpdateViewPort();

                    if (ReaderVO.ZoomMode == DE.Model.Utils.ZOOM_MODE.FIT_ZOOM)
                    {
                            ReaderVO.UpdateNavigation(true);
                    }
                    RequestUpdateScrollBarUI();
                    break;
                case "ViewPort":
                    // after get the viewPort we need update the pageData.
                    UpdatePageData();

                    // because the hardPage mode will update the zoom accord to viewPort,
                    // so we also update viewPort when the zoom changed.
                    RequestUpdateScrollBarUI();

                    DispatchReaderBufferChangedEvent();

                    // when we get the viewPort we always request repaint,because we donnot know is it will change the page.
                    RequestRepaint(new System.Windows.Int32Rect(0, 0, 100, 100));
                    break;
            }
        }

        
        /// <summary>
        /// Reports raised while this class drives navigation itself are dropped; all others reach
        /// the base handler.
        /// </summary>
        protected override void RMSDK_OnReaderReportInternalNavigation()
        {
            if (IsInvalidInternalNavigation)
            {
                return;
            }
            base.RMSDK_OnReaderReportInternalNavigation();
        }
        /// <summary>
        /// After the base refresh, realigns the page in FIT_PAGE and then asks ReaderVO to
        /// recompute navigation. A non-null result is a corrected zoom, applied with monitoring on
        /// so the Zoom case reacts to it; null only refreshes the scrollbar value. Monitoring is
        /// off on return.
        /// </summary>
        protected override void UpdatePageData()
        {
            base.UpdatePageData();

            if (ReaderVO.ZoomMode == DE.Model.Utils.ZOOM_MODE.FIT_PAGE)
            {
                IsInvalidInternalNavigation = true;
                resetNavigateMatrixToPagePosition(ReaderVO.PagePosition);
                IsInvalidInternalNavigation = false;
            }
            IsMonitorActive = true;
            ReaderZoom correctedZoom = ReaderVO.UpdateNavigation(false);
            if (correctedZoom != null)
            {
                IsMonitorActive = true;
                ReaderVO.SetZoom(correctedZoom);
            }
            else
            {
                RequestUpdateScrollBarValue();
            }
            IsMonitorActive = false;
        }
        /// <summary>
        /// Reads the natural size in hard-page mode. In scroll mode it saves the matrix, switches
        /// to hard pages, reads the size, switches back and restores the matrix, all with reports
        /// suppressed. Any other mode stores a size of 0 by 0.
        /// </summary>
        private void UpdateCurrentPageSize()
        {
            double width = 0;
            double height = 0;
            if (ReaderVO.PagingMode == DE.Model.Utils.PAGING_MODE.PM_HARD_PAGES)
            {
                DE.Model.Utils.RMSDK_API.reader_getNaturalSize(ReaderVO.Handle, ref width, ref height);
                
            }
            else if (ReaderVO.PagingMode == DE.Model.Utils.PAGING_MODE.PM_SCROLL_PAGES)
            {
                IsInvalidInternalNavigation = true;
                DE.Model.Utils.Matrix2D matrix = new DE.Model.Utils.Matrix2D();
                DE.Model.Utils.RMSDK_API.reader_getNavigationMatrix(
                    ReaderVO.Handle, ref matrix.Value);
                DE.Model.Utils.RMSDK_API.reader_setPagingMode(
                    ReaderVO.Handle, DE.Model.Utils.PAGING_MODE.PM_HARD_PAGES);
                DE.Model.Utils.RMSDK_API.reader_getNaturalSize(ReaderVO.Handle, ref width, ref height);
                
                //恢复为PM_SCROLL_PAGES模式
                DE.Model.Utils.RMSDK_API.reader_setPagingMode(
                    ReaderVO.Handle, DE.Model.Utils.PAGING_MODE.PM_SCROLL_PAGES);
                DE.Model.Utils.RMSDK_API.reader_setNavigationMatrix(
                    ReaderVO.Handle, ref matrix.Value);
                IsInvalidInternalNavigation = false;
            }

            // Before SetReaderSize has run, monitoring is turned off here so the CurrentPageSize
            // assignment does not start a zoom and viewport update. After that, monitoring is left
            // as the caller set it.
            if (!IsInitReaderSize)
                IsMonitorActive = false;
            ReaderVO.CurrentPageSize = new Size(width, height);
           

        }
        /// <summary>
        /// Works like UpdateCurrentPageSize with the modes swapped: the natural size in scroll mode
        /// is stored as ScrollPageBookSize. In hard-page mode it is read by switching to scroll
        /// mode and back, with the matrix restored. Any other mode stores 0 by 0.
        /// </summary>
        private void UpdateScrollPageBookSize()
        {
            double width = 0;
            double height = 0;
            if (ReaderVO.PagingMode == DE.Model.Utils.PAGING_MODE.PM_SCROLL_PAGES)
            {
                DE.Model.Utils.RMSDK_API.reader_getNaturalSize(ReaderVO.Handle, ref width, ref height);
                
            }
            else if (ReaderVO.PagingMode == DE.Model.Utils.PAGING_MODE.PM_HARD_PAGES)
            {
                IsInvalidInternalNavigation = true;
                DE.Model.Utils.Matrix2D matrix = new DE.Model.Utils.Matrix2D();
                DE.Model.Utils.RMSDK_API.reader_getNavigationMatrix(
                    ReaderVO.Handle, ref matrix.Value);
                DE.Model.Utils.RMSDK_API.reader_setPagingMode(
                    ReaderVO.Handle, DE.Model.Utils.PAGING_MODE.PM_SCROLL_PAGES);
                DE.Model.Utils.RMSDK_API.reader_getNaturalSize(ReaderVO.Handle, ref width, ref height);
                // set back the hard pages mode
                DE.Model.Utils.RMSDK_API.reader_setPagingMode(
                    ReaderVO.Handle, DE.Model.Utils.PAGING_MODE.PM_HARD_PAGES);
                DE.Model.Utils.RMSDK_API.reader_setNavigationMatrix(
                    ReaderVO.Handle, ref matrix.Value);
                IsInvalidInternalNavigation = false;
            }
            ReaderVO.ScrollPageBookSize = new Size(width, height);
        }
        /// <summary>
        /// Navigates to pagePosition but keeps the old matrix's X. For example, if the old X is
        /// -120, the matrix read after navigation keeps its new values except X, which is set back
        /// to -120 before the matrix is applied.
        /// </summary>
        private void resetNavigateMatrixToPagePosition(
            double pagePosition)
        {
            DE.Model.Utils.Matrix2D oldMatrix = new DE.Model.Utils.Matrix2D();
            DE.Model.Utils.RMSDK_API.reader_getNavigationMatrix(
                ReaderVO.Handle, ref oldMatrix.Value);

            // The caller's flag is restored before SetNavigateMatrix, so reports from applying the
            // matrix are suppressed only if the caller had already suppressed them. The flag is
            // cleared on return either way.
            bool callerIsInvalidInternalNavigation = IsInvalidInternalNavigation;
            IsInvalidInternalNavigation = true;


            DE.Model.Utils.RMSDK_API.reader_navigateToPagePosition(ReaderVO.Handle,
                pagePosition);
            DE.Model.Utils.Matrix2D matrix = new DE.Model.Utils.Matrix2D();
            DE.Model.Utils.RMSDK_API.reader_getNavigationMatrix(
                ReaderVO.Handle, ref matrix.Value);
            matrix.X = oldMatrix.X;
            IsInvalidInternalNavigation = callerIsInvalidInternalNavigation;
            SetNavigateMatrix(matrix);
            IsInvalidInternalNavigation = false;
        }
    }
}
