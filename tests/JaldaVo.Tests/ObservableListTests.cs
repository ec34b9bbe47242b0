/*
 * Checks which CollectionChanged events ObservableList<T> raises for Remove, AddRange and an
 * out-of-range RemoveAt, recording every event argument in a list.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using JaldaVo;
using Xunit;

namespace JaldaVo.Tests
{
    public class ObservableListTests
    {
        [Fact]
        public void Remove_reports_the_item_and_its_index()
        {
            var list = new ObservableList<string> { "a", "b", "c" };
            var events = new List<NotifyCollectionChangedEventArgs>();
            list.CollectionChanged += (s, e) => events.Add(e);

            Assert.True(list.Remove("b"));
            // Removing an absent item returns false and raises nothing, so only the event for b is
            // recorded.
            Assert.False(list.Remove("x"));

            var e0 = Assert.Single(events);
            Assert.Equal(NotifyCollectionChangedAction.Remove, e0.Action);
            Assert.Equal("b", e0.OldItems[0]);
            Assert.Equal(1, e0.OldStartingIndex);
            Assert.Equal(new[] { "a", "c" }, list);
        }

        [Fact]
        public void AddRange_reports_each_item_in_its_own_event()
        {
            var list = new ObservableList<string> { "a" };
            var events = new List<NotifyCollectionChangedEventArgs>();
            list.CollectionChanged += (s, e) => events.Add(e);

            // Each added item comes in its own Add event rather than one event for the whole
            // range.
            list.AddRange(new List<string> { "b", "c" });

            Assert.Equal(new[] { "a", "b", "c" }, list);
            Assert.Equal(2, events.Count);
            Assert.Equal("b", Assert.Single(events[0].NewItems));
            Assert.Equal("c", Assert.Single(events[1].NewItems));
        }

        [Fact]
        public void RemoveAt_past_the_end_is_ignored_without_an_event()
        {
            var list = new ObservableList<int> { 1 };
            int raised = 0;
            list.CollectionChanged += (s, e) => raised++;

            // Index 1 equals Count here; the call neither throws nor changes the list.
            list.RemoveAt(1);

            Assert.Single(list);
            Assert.Equal(0, raised);
        }
    }
}
