/*
 * Checks that the node list's ToString gives the ticked titles and that Sort orders the nodes by
 * title in place.
 */
using NodeList;
using Xunit;

namespace Tests
{
    public class NodeListTests
    {
        private static ObservableNodeList List(params string[] titles)
        {
            ObservableNodeList list = new ObservableNodeList();
            foreach (string title in titles)
            {
                list.Add(new Node(title, "S-1-5-21-" + title));
            }
            return list;
        }

        [Fact]
        public void ToStringJoinsTheTickedTitles()
        {
            ObservableNodeList list = List("Anna", "Bert", "Carl");
            // With nothing ticked the result is empty, which the Send To box shows as blank text.
            Assert.Equal("", list.ToString());

            list[0].IsSelected = true;
            list[2].IsSelected = true;
            // Titles are joined by a bare comma, in list order.
            Assert.Equal("Anna,Carl", list.ToString());
        }

        [Fact]
        public void SortOrdersByTitleAndKeepsTheNodes()
        {
            ObservableNodeList list = List("Carl", "Anna", "Bert");
            Node anna = list[1];
            int changes = 0;
            list.CollectionChanged += (sender, e) => changes++;

            list.Sort();

            Assert.Equal(new[] { "Anna", "Bert", "Carl" }, new[] { list[0].Title, list[1].Title, list[2].Title });
            // Same proves that the node object itself moved, not a copy of it.
            Assert.Same(anna, list[0]);
            // Sorting raises CollectionChanged at least once.
            Assert.True(changes > 0);
        }
    }
}
