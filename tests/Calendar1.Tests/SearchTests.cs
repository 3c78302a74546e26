using System;
using System.Collections.Generic;

using Calendar1.Entities;
using Calendar1.Handler;

using Xunit;

namespace Calendar1.Tests
{
    /// <summary>
    /// Search of entries by a text in their name, with the search dialog's options for case and
    /// comments, over the entry list a group tab hands over.
    /// </summary>
    public class SearchTests
    {
        [Fact]
        public void Search_FindsTextInName_CaseAsChosen_CommentsWhenIncluded()
        {
            Entry annabel = new Entry(null, new DateTime(1980, 4, 2), DateTime.MinValue, "ANNAbel", "sister");
            Entry dentist = new Entry(null, new DateTime(2025, 5, 1), DateTime.MinValue, "Dentist", "with Anna");
            Entry bert = new Entry(null, new DateTime(1975, 7, 9), DateTime.MinValue, "Bert", "neighbour");
            List<Entry> entries = new List<Entry> { annabel, dentist, bert };

            Assert.Equal(new[] { annabel }, new Searcher("Anna", false, false, entries).Search());
            Assert.Empty(new Searcher("anna", true, false, entries).Search());
            Assert.Equal(new[] { annabel, dentist }, new Searcher("ANNA", false, true, entries).Search());
            Assert.Equal(new[] { dentist }, new Searcher("Anna", true, true, entries).Search());
        }
    }
}
