/*
 * Returns a returnable borrowed book through ReturnItemWorkflow. It checks that the workflow
 * reports done, that MainDataProxy raises BookRecordRemoved with that same record object, and that
 * the library no longer lists it.
 */
using System.Linq;
using DE.Model;
using DE.Model.Events;
using DE.Model.Fulfillment;
using DE.Model.VO;
using DE.Tests.Support;
using Xunit;

namespace DE.Tests
{
    [Collection("engine")]
    public class ReturnTests
    {
        private readonly Engine engine;

        public ReturnTests(Engine engine)
        {
            this.engine = engine;
        }

        [Fact]
        public void ReturnedLoanLeavesTheLibrary()
        {
            BookRecordVO loan = engine.AddBook("loan.epub", "text: page", "fulfillment: borrowed", "returnable: true", "right: display");
            // Returnable is kept as the string "true".
            Assert.Equal("true", loan.Returnable);

            BookRecordVO removed = null;
            System.EventHandler<BookRecordEventArgs> handler = (s, e) => removed = e.BookRecord;
            MainDataProxy.Instance.BookRecordRemoved += handler;
            bool done = false;
            ReturnItemWorkflow workflow = new ReturnItemWorkflow(loan, engine.Library);
            workflow.ReturnDone += (s, e) => done = true;
            // The workflow must finish within this call, since the handler is taken off right
            // after and the results are checked then.
            workflow.StartReturnItemWorkflow();
            MainDataProxy.Instance.BookRecordRemoved -= handler;

            Assert.True(done);
            Assert.Same(loan, removed);
            Assert.DoesNotContain(loan, engine.Library.BookList);
        }
    }
}
