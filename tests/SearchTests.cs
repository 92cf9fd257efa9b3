/*
 * Searches a three-page book for a term with SearchProcessor over a reader handle from
 * Engine.OpenReader, in both directions, and for a term that never occurs.
 */
using System;
using DE.Model.Utils;
using DE.Model.VO;
using DE.Tests.Support;
using Xunit;

namespace DE.Tests
{
    [Collection("engine")]
    public class SearchTests
    {
        private readonly Engine engine;

        public SearchTests(Engine engine)
        {
            this.engine = engine;
        }

        [Fact]
        public void SearchGoesRoundTheBookBothWaysAndStopsOnceAllHitsAreFound()
        {
            BookRecordVO book = engine.AddBook("search.epub", "text: The cat sat", "text: no match", "text: a cat again");
            IntPtr reader = Engine.OpenReader(book);
            SearchProcessor search = new SearchProcessor();
            // "CAT" must match "cat" on the first and third pages, so matching ignores case.
            search.Init(reader, "CAT", 0);

            RangeVO first = search.Search(true);
            // A backward search from the start wraps round to the last hit, which lies after the
            // first.
            RangeVO last = search.Search(false);
            Assert.Equal(1, ModelUtils.CompareLocation(last.StartLocation, first.StartLocation));
            // After the wrap, searching forward gives the first hit again and then a range with a
            // zero start location, once every hit has been found.
            Assert.Equal(0, ModelUtils.CompareLocation(search.Search(true).StartLocation, first.StartLocation));
            Assert.Equal(IntPtr.Zero, search.Search(true).StartLocation);

            search.Init(reader, "dog", 0);
            // A term with no hits gives null.
            Assert.Null(search.Search(true));
            search.Dispose();
            // The reader handle came from a native import, so it is closed through one after the
            // processor is disposed.
            Engine.Call("reader_close", reader);
        }
    }
}
