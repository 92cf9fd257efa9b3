/*
 * Checks how a book's "right:" lines limit printing and loans. PermissionEnforceHelper gives the
 * page count left and the capped resolution, and PermissionDataProxy deducts printed pages. Books
 * with an unlimited print right, or with no rights at all, are not limited, and a borrowed book
 * past its expiry is EXPIRED both before and after a reload.
 */
using System;
using System.Linq;
using DE.Model;
using DE.Model.Utils;
using DE.Model.VO;
using DE.Tests.Support;
using Xunit;

namespace DE.Tests
{
    [Collection("engine")]
    public class PermissionTests
    {
        private readonly Engine engine;

        public PermissionTests(Engine engine)
        {
            this.engine = engine;
        }

        [Fact]
        public void PrintRightLimitsPagesAndResolution()
        {
            // The print right allows 5 pages at up to 300 dpi.
            BookRecordVO book = engine.AddBook("print.pdf", "text: page", "right: display", "right: print count=5 resolution=300");
            PrintPermissionVO print = book.getPermissions().PrintPermission;
            Assert.Equal(5, PermissionEnforceHelper.getCurrentCount(book, print));
            // The permitted resolution is the smaller of the request and the cap: 600 becomes 300,
            // and 150 stays 150.
            Assert.Equal(300, PermissionEnforceHelper.getPermitedResolution(book, 600));
            Assert.Equal(150, PermissionEnforceHelper.getPermitedResolution(book, 150));

            // Printing deducts the pages first, as PrintDataProxy.OpenPrintDialog does.
            PermissionDataProxy proxy = MainDataProxy.Instance.PermissionDataProxy;
            RET_CODE error = RET_CODE.SUCCESS;
            // The rights handle from getRights is released with releaseRights once the consuming
            // is done.
            IntPtr rights = proxy.getRights(book.Handle, book.Type, ref error);
            // Taking 3 of 5 leaves 2, so a second 3 exceeds what is left and fails, as does a
            // negative count; the failures deduct nothing, which is why 2 remain.
            Assert.Equal(RET_CODE.SUCCESS, proxy.consume(rights, print, 3));
            Assert.Equal(RET_CODE.FAILED, proxy.consume(rights, print, 3));
            Assert.Equal(RET_CODE.FAILED, proxy.consume(rights, print, -1));
            proxy.releaseRights(rights);

            Assert.Equal(2, PermissionEnforceHelper.getCurrentCount(book, print));
        }

        [Fact]
        public void UnlimitedOrMissingPrintRightDoesNotLimit()
        {
            BookRecordVO unlimited = engine.AddBook("unlimited.pdf", "text: page", "right: print");
            PrintPermissionVO print = unlimited.getPermissions().PrintPermission;
            // A print right with no count reports -1 for unlimited and leaves the resolution as
            // asked.
            Assert.Equal(-1, PermissionEnforceHelper.getCurrentCount(unlimited, print));
            Assert.Equal(600, PermissionEnforceHelper.getPermitedResolution(unlimited, 600));

            // A book without rights of its own has every right, without limits.
            BookRecordVO free = engine.AddBook("free.pdf", "text: page");
            // With no right lines at all, the permissions are still valid and include an excerpt
            // right.
            Assert.True(free.getPermissions().IsValid);
            Assert.NotNull(free.getPermissions().ExcerptPermission);
            Assert.Equal(-1, PermissionEnforceHelper.getCurrentCount(free, free.getPermissions().PrintPermission));
            Assert.Equal(600, PermissionEnforceHelper.getPermitedResolution(free, 600));
        }

        [Fact]
        public void LoanPastItsEndIsExpiredAndStaysExpiredOnReload()
        {
            // Expiry times are written as UTC milliseconds, one day in the past here and one day
            // ahead for the running loan.
            BookRecordVO ended = engine.AddBook("ended.epub", "text: page", "fulfillment: borrowed",
                "right: display expires=" + Engine.UtcMilliseconds(DateTime.Now.AddDays(-1)));
            BookRecordVO running = engine.AddBook("running.epub", "text: page", "fulfillment: borrowed",
                "right: display expires=" + Engine.UtcMilliseconds(DateTime.Now.AddDays(1)));
            // UpdateExpiration sets the status from the expiry: a past expiry gives EXPIRED and a
            // future one BORROWED.
            ended.UpdateExpiration();
            running.UpdateExpiration();

            Assert.Equal(BOOK_STATUS_PERMISSION.EXPIRED, ended.Status.Permission);
            Assert.Equal(BOOK_STATUS_PERMISSION.BORROWED, running.Status.Permission);
            // The reload rebuilds the record, and the expired status and expiry value must come
            // back equal.
            MainDataProxy.Instance.LoadLibrary();
            BookRecordVO reloaded = engine.Library.BookList.Single(b => b.ContentURL == ended.ContentURL);
            Assert.Equal(BOOK_STATUS_PERMISSION.EXPIRED, reloaded.Status.Permission);
            Assert.Equal(ended.Expiration, reloaded.Expiration);
        }
    }
}
