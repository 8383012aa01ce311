using TelroNor.Model;
using Xunit;

namespace TelroNor.Tests
{
    public class PagerTests
    {
        [Fact]
        public void Pages_round_up_and_an_index_past_the_last_page_resets_to_the_first()
        {
            var pager = new Pager(3, 41, 20);
            Assert.Equal(3, pager.TotalPageCount);
            Assert.True(pager.HasPreviousPage);
            Assert.False(pager.HasNextPage);

            var past = new Pager(4, 41, 20);
            Assert.Equal(1, past.CurrentPageIndex);
            Assert.False(new Pager(1, 0, 20).IsShow);
        }
    }
}
