/*
 * Checks how NAVRecordLink rewrites record addresses into client links, leaves other addresses
 * alone and keeps its children unique.
 */
using RecordLink;
using Xunit;

namespace Tests
{
    public class RecordLinkTests
    {
        [Fact]
        public void RewritesTheAddressToTheClientsRunPageLink()
        {
            NAVRecordLink link = new NAVRecordLink("anna@example.com", "bert", "2026-12-13", "Call back", "21", "7",
                "http://server:7046/nav/runpage?page=21 bookmark=23;ABC", "", "");

            // Everything before "runpage" is replaced by the client prefix and the space before
            // "bookmark" becomes "&"; the bookmark value is kept as given.
            Assert.Equal("dynamicsnav://///runpage?page=21&bookmark=23;ABC", link.URL);
        }

        [Theory]
        [InlineData("https://example.com/prices.pdf")]
        [InlineData(@"C:\Shared Notes\call.txt")]
        [InlineData(null)]
        public void KeepsAnAddressWithoutTheRunPageMarker(string address)
        {
            NAVRecordLink link = new NAVRecordLink("anna", "bert", "", "", "", "7", address, "", "");

            Assert.Equal(address, link.URL);
        }

        [Fact]
        public void AddChildKeepsChildrenUnique()
        {
            NAVRecordLink link = new NAVRecordLink("anna", "bert", "", "", "", "7", "runpage?page=21", "", "");

            link.AddChild("8");
            link.AddChild("9");
            link.AddChild("8");

            // A repeated child is ignored, and the order in which children were first added is
            // kept.
            Assert.Equal(new[] { "8", "9" }, link.children);
        }
    }
}
