/*
 * Checks three static ArrayPlus.ArrayPlus helpers on small arrays: Insert and Remove take the
 * array by ref and replace it, and an index past their range leaves it unchanged, while Search
 * gives the first matching index or -1.
 */
using Xunit;

namespace MultiWinWeb.Tests
{
    public class ArrayPlusTests
    {
        [Fact]
        public void Insert_AppendsAtLength_IgnoresPastLength()
        {
            string[] a = { "a", "b" };
            ArrayPlus.ArrayPlus.Insert(ref a, 2, "c");
            Assert.Equal(new[] { "a", "b", "c" }, a);

            // Index 4 lies past the length 3, so nothing is added, whereas index 2 above equalled
            // the length 2 and appended.
            ArrayPlus.ArrayPlus.Insert(ref a, 4, "z");
            Assert.Equal(new[] { "a", "b", "c" }, a);
        }

        [Fact]
        public void Remove_TakesOutTheIndex_IgnoresPastTheEnd()
        {
            int[] a = { 1, 2, 3 };
            // Index 3 equals the length, one past the last element, so nothing is removed.
            ArrayPlus.ArrayPlus.Remove(ref a, 3);
            Assert.Equal(new[] { 1, 2, 3 }, a);

            ArrayPlus.ArrayPlus.Remove(ref a, 1);
            Assert.Equal(new[] { 1, 3 }, a);
        }

        [Fact]
        public void Search_GivesFirstMatch_OrMinusOne()
        {
            string[] a = { "x", "y", "x" };
            Assert.Equal(0, ArrayPlus.ArrayPlus.Search(a, "x"));
            Assert.Equal(-1, ArrayPlus.ArrayPlus.Search(a, "z"));
        }
    }
}
