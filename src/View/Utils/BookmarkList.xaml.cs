/*
 * Shows the current book's valid bookmarks as a list of BookmarkItemViewModel objects bound to the
 * `list` control. The list is rebuilt whenever the book's annotations change. Selection, focus and
 * mouse hover are passed on to the item view models and, for AnnotationVO bookmarks, to
 * activation, temporary activation and note editing. At most one item is tracked in title-edit
 * mode, and that tracking carries over when the list is rebuilt. Init must be called once after
 * construction to subscribe and build, and Dispose unsubscribes from the book and stops the rename
 * timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;
using System.Collections.ObjectModel;
using DE.Model;
using DE.Model.VO;
using DE.Model.Utils;
using DE.ViewModel;
using DE.View.Automation;

namespace DE.View.Utils
{
	/// <summary>
	/// 书签列表
	/// </summary>
	public partial class BookmarkList : UserControl, IDisposable
	{
        /// <summary>
        /// Pixels subtracted from the scroll viewer width in UpdateUI to get each item's content
        /// width; the scrollbar margin is subtracted only while the vertical scrollbar is visible.
        /// </summary>
        private static readonly int CONTENTCONTAINER_MARGIN = 30;
        private static readonly int SCROLLBAR_MARGIN = 16;
		/// <summary>
		/// 数据源
		/// </summary>
        private ObservableCollection<BookmarkItemViewModel> _bookmarkItemList =
			new ObservableCollection<BookmarkItemViewModel>();

		/// <summary>
		/// ReaderDataProxy
		/// </summary>
		private ReaderDataProxy _readerDataProxy =
			MainDataProxy.Instance.MainReaderDataProxy;

		/// <summary>
		/// 处于可编辑状态的项目，Original的
		/// </summary>
        private BookmarkItemViewModel _currentEditableItem;

		/// <summary>
		/// One-shot delay between a title double-click and RenameBookmark; Timer_OnTick stops it on
		/// its first tick.
		/// </summary>
		private DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// Item captured by the title double-click and read when the timer fires; each new
        /// double-click overwrites it, so only the last one is renamed.
        /// </summary>
        private BookmarkItemViewModel _itemToEdit;

		/// <summary>
		/// Constructor
		/// </summary>
		public BookmarkList()
		{
			this.InitializeComponent();

			// 100 ms, so the rename starts after the double-click's own mouse handling has
			// finished.
			_timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
			_timer.Tick += Timer_OnTick;
		}

		/// <summary>
		/// Initail
		/// </summary>
		public void Init()
		{
			// Each call to Init adds these handlers again, so it is meant to run once per
			// instance.
			CurrentBook.AnnotationChanged += CurrentBook_OnAnnotationChanged;
			UpdateBookmarkList();

			list.SizeChanged += List_OnSizeChanged;
			list.VerticalScrollVisibleChanged += List_OnVerticalScrollVisibleChanged;
			list.SelectionChanged += List_OnSelectionChanged;

			// May return early if the list's ScrollViewer is not yet available; the SizeChanged
			// handler then sizes the items once layout happens.
			UpdateUI();
		}

		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			_readerDataProxy.ReaderVO.CurrentBook.AnnotationChanged -= CurrentBook_OnAnnotationChanged;

			_timer.Stop();
			_timer.Tick -= Timer_OnTick;
		}

		#region Public
		/// <summary>
		/// 重命名书签
		/// </summary>
		/// <param name="item"></param>
		public void RenameBookmark(BookmarkItemViewModel item)
		{
			// Asking to rename the item already being edited does nothing; otherwise the previous
			// item leaves edit mode before the new one enters it, so no two items are editable at
			// once.
			if (CurrentEditableItem == item)
			{
			}
			else
			{
				if (CurrentEditableItem != null)
				{
					CurrentEditableItem.TitleEditable = false;
				}
				item.TitleEditable = true;

				// The setter moves the PropertyChanged subscription to the new item, so leaving
				// edit mode later clears the tracking.
				CurrentEditableItem = item;
			}
		}
		#endregion

		#region Timer
		/// <summary>
		/// 触发编辑书签状态，Only for vo.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Timer_OnTick(object sender, EventArgs e)
		{
			// Stopped before renaming so each started countdown renames only once.
			_timer.Stop();
			RenameBookmark(_itemToEdit);
		}
		#endregion

		#region FocusEvent
		/// <summary>
		/// 书签列表获得焦点
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void This_OnGotFocus(object sender, RoutedEventArgs e)
		{
			// Mirrors the control's focus into every item so their templates can show a focused
			// style.
			foreach (BookmarkItemViewModel item in _bookmarkItemList)
			{
				item.IsFocused = true;
			}
		}

		/// <summary>
		/// 书签列表失去焦点
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void This_OnLostFocus(object sender, RoutedEventArgs e)
		{
			// Leaving the list commits the pending title through IsApplyTitleText before edit mode
			// is turned off.
			if (CurrentEditableItem != null)
			{
				CurrentEditableItem.IsApplyTitleText = true;
				CurrentEditableItem.TitleEditable = false;
			}
			foreach (BookmarkItemViewModel item in _bookmarkItemList)
			{
				item.IsFocused = false;
			}
		}
		#endregion

		#region Event: Change mode
		/// <summary>
		/// 改变item模式，附带Vo编辑跳转，
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TitleTextBlock_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
            // Uses the first selected item, which a double-click has normally just selected.
            _itemToEdit = SelectedItems[0] as BookmarkItemViewModel;

            // Stopping before starting restarts the full 100 ms countdown on repeated
            // double-clicks.
            _timer.Stop();
            _timer.Start();
		}

		/// <summary>
		/// 编辑备注，跳转
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BookmarkText_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// The 0 one index is to judge
			BookmarkItemViewModel item = SelectedItems[0] as BookmarkItemViewModel;

			// Only AnnotationVO bookmarks get note editing; other bookmark kinds are ignored
			// there.
			EditAnnotationNote(item);
		}

        /// <summary>
        /// 编辑备注，仅支持AnnotationVO
        /// </summary>
        /// <param name="item"></param>
		public void EditAnnotationNote(BookmarkItemViewModel item)
		{
			if (item != null &&
			    item.Bookmark != null &&
			    item.Bookmark is AnnotationVO)
			{
				AnnotationVO vo = item.Bookmark as AnnotationVO;
				// IsNoteEditing is set before Activate so the annotation is already in
				// note-editing state when it becomes active.
				vo.IsNoteEditing = true;

				vo.Activate();
			}
		}
		#endregion

		#region EventHandler
		/// <summary>
		/// 激活Annotation
		/// </summary>
		/// <param name="item"></param>
		private void ActivateAnnotation(BookmarkItemViewModel item)
		{
			// An AnnotationVO item is activated on its own here, without touching the others; a
			// null or non-annotation item instead deactivates every annotation in the list.
			if (item != null &&
			    item.Bookmark != null &&
			    item.Bookmark is AnnotationVO)
			{
				AnnotationVO vo = item.Bookmark as AnnotationVO;
				vo.Activate();
			}
			else
			{
				foreach (BookmarkItemViewModel bvoItem in _bookmarkItemList)
				{
					if (bvoItem != null &&
					    bvoItem.Bookmark != null &&
					    bvoItem.Bookmark is AnnotationVO)
					{
						AnnotationVO vo = bvoItem.Bookmark as AnnotationVO;
						vo.DeActivate();
					}
				}
			}
		}
		#endregion

		#region Current Book Event Handler
		/// <summary>
		/// 当CurrentBook的Annotation改变时
		/// </summary>
		private void CurrentBook_OnAnnotationChanged(object sender, EventArgs e)
		{
			// The list is rebuilt first so UpdateUI sizes the new view models, not the discarded
			// ones.
			UpdateBookmarkList();
			UpdateUI();
		}
		#endregion

		#region CurrentEditableItem: TitleEditable
		/// <summary>
		/// 当与那个可编辑的BookmarkItemViewModel内容改变时
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CurrentEditableItem_OnPropertyChanged(
			object sender,
			PropertyChangedEventArgs e)
		{
			// 变为不可编辑状态
			if (e.PropertyName == "TitleEditable" &&
				!CurrentEditableItem.TitleEditable)
			{
				// Once the tracked item leaves edit mode its tracking is dropped, and the setter
				// also unsubscribes this handler.
				CurrentEditableItem = null;
			}
		}
		#endregion

		#region UI Update
		/// <summary>
		/// 改变大小事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void List_OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// 垂直滚动条改变时
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void List_OnVerticalScrollVisibleChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// 改变被选择项
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void List_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The cast assumes every list entry is a BookmarkItemViewModel, which holds because
			// ItemsSource is _bookmarkItemList.
			foreach (object bookmarkItem in e.RemovedItems)
			{
				BookmarkItemViewModel itemVM = (BookmarkItemViewModel)bookmarkItem;
				itemVM.IsSelected = false;
			}

			foreach (object bookmarkItem in e.AddedItems)
			{
				BookmarkItemViewModel itemVM = (BookmarkItemViewModel)bookmarkItem;
				itemVM.IsSelected = true;
			}

			// Exactly one selected item activates its annotation; for example, selecting two items
			// or clearing the selection calls ActivateAnnotation(null), which deactivates them
			// all.
			if (SelectedItems != null && SelectedItems.Count == 1)
			{
				BookmarkItemViewModel item = SelectedItems[0] as BookmarkItemViewModel;
				ActivateAnnotation(item);
			}
			else
			{
				ActivateAnnotation(null);
			}
		}
		#endregion

		#region Render Event Handler
		/// <summary>
		/// 鼠标经过Render
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BookmarkRender_MouseEnter(object sender, MouseEventArgs e)
		{
			// Hovering gives an annotation a temporary activation, and MouseLeave undoes it,
			// without changing the persistent activation made by selection.
			FrameworkElement element = sender as FrameworkElement;
			if (element != null)
			{
				BookmarkItemViewModel item = element.DataContext as BookmarkItemViewModel;

				if (item != null &&
					item.Bookmark != null &&
					item.Bookmark is AnnotationVO)
				{
					AnnotationVO vo = item.Bookmark as AnnotationVO;
					vo.TmpActivate();
				}
			}
		}

		/// <summary>
		/// 鼠标离开Render
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BookmarkRender_MouseLeave(object sender, MouseEventArgs e)
		{
			// Pairs with BookmarkRender_MouseEnter; non-annotation items are ignored in both
			// handlers.
			FrameworkElement element = sender as FrameworkElement;
			if (element != null)
			{
				BookmarkItemViewModel item = element.DataContext as BookmarkItemViewModel;

				if (item != null &&
					item.Bookmark != null &&
					item.Bookmark is AnnotationVO)
				{
					AnnotationVO vo = item.Bookmark as AnnotationVO;
					vo.TmpDeactivate();
				}
			}
		}
		#endregion

		#region Heler
		/// <summary>
		/// 更新Bookmarklist
		/// </summary>
		private void UpdateBookmarkList()
		{
			// The list is rebuilt with new view models, so the edited bookmark's model is kept and
			// compared by reference to find its new wrapper.
			bool isEditableItemRestored = false;
			BookmarkItemViewModel itemVM;
			BookmarkVOBase vo = null;

			if (CurrentEditableItem != null)
			{
				vo = CurrentEditableItem.Bookmark;
			}

			// clear
			_bookmarkItemList.Clear();

			// Bookmarks
			AnnotationXmlDocument xml = CurrentBook.AnnotationXML;
			// Keeps the order of the document's ItemList and skips entries whose IsVaild is not
			// true.
			foreach (BookmarkVOBase item in xml.ItemList)
			{
				// 判断可用性，插入列表
				if (item.IsVaild == true)
				{
					itemVM = new BookmarkItemViewModel(item);

					// A rebuild creates new view models, so the one wrapping the bookmark that was
					// being renamed is put back into title-edit mode and becomes the tracked item.
					if (vo == item)
					{
						itemVM.TitleEditable = true;
						CurrentEditableItem = itemVM;
						isEditableItemRestored = true;
					}

					_bookmarkItemList.Add(itemVM);
				}
			}

			// Bind Item Source
			list.ItemsSource = _bookmarkItemList;

			// Clear vo
			if (isEditableItemRestored == false)
			{
				// The edited bookmark was not found among the valid items, for example because it
				// was removed, so nothing stays tracked.
				CurrentEditableItem = null;
			}
		}

		/// <summary>
		/// Update UI
		/// </summary>
		private void UpdateUI()
		{
			// With no items there is nothing to size.
			if (_bookmarkItemList.Count == 0)
			{
			}
			else
			{				
				// ScrollViewer is null until the list's template has been applied.
				if (list.ScrollViewer == null)
				{
					return;
				}

				GridLength width;
				if (list.IsVerticalScrollVisible)
				{
					// For example, a ScrollViewerWidth of 300 gives 300 - 30 - 16 = 254 when the
					// scrollbar is visible and 270 when it is not.
					width = new GridLength(list.ScrollViewerWidth - CONTENTCONTAINER_MARGIN - SCROLLBAR_MARGIN);
				}
				else
				{
					width = new GridLength(list.ScrollViewerWidth - CONTENTCONTAINER_MARGIN);
				}
				foreach (BookmarkItemViewModel item in _bookmarkItemList)
				{
					// All items get the same width so their content columns line up.
					item.ContentContainerWidth = width;
				}
			}
		}
		#endregion

		#region Props
		/// <summary>
		/// Selected items
		/// </summary>
		public System.Collections.IList SelectedItems
		{
			get
			{
				return list.SelectedItems;
			}
		}

		/// <summary>
		/// 当前书本
		/// </summary>
		private BookRecordVO CurrentBook
		{
			get
			{
				// Read fresh on every access, so it always reflects the reader's current book.
				return _readerDataProxy.ReaderVO.CurrentBook;
			}
		}

		/// <summary>
		/// 变为可编辑状态的处理
		/// </summary>
		private BookmarkItemViewModel CurrentEditableItem
		{
			get
			{
				return _currentEditableItem;
			}
			set
			{
				// Returning on an equal value keeps the handler from being subscribed twice to the
				// same item.
				if (_currentEditableItem == value)
				{
					return;
				}

				if (_currentEditableItem != null)
				{
					// Only the tracked item stays subscribed, so a previously edited item can no
					// longer clear the tracking.
					_currentEditableItem.PropertyChanged -= CurrentEditableItem_OnPropertyChanged;
				}
				_currentEditableItem = value;
				if (_currentEditableItem != null)
				{
					_currentEditableItem.PropertyChanged += CurrentEditableItem_OnPropertyChanged;
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// 书签列表的GridView
	/// </summary>
	public class BookmarkListGridView : GridView
	{
		/// <summary>
		/// Supplies the list's UI Automation peer for this view, so automation clients see the
		/// bookmark list through BookmarkListGridViewAutomationPeer.
		/// </summary>
		protected override System.Windows.Automation.Peers.IViewAutomationPeer GetAutomationPeer(System.Windows.Controls.ListView parent)
		{
			return new BookmarkListGridViewAutomationPeer(this, parent);
		}
	}
}
