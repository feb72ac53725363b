/*
 * Tests model rules that need no pager. ButtonDescription's constructor cuts names to ten
 * characters, strips diacritics and lifts a negative button number to 1. AddSorted of
 * SortedObservableCollection keeps buttons ordered by number and then surname, keeps history
 * newest first and then by pager, and refuses an item that counts as a twin of one already there.
 */
using System;
using System.Linq;
using Miviro.SiriusConfig;
using Miviro.SiriusConfig.Config;
using Xunit;
using static Miviro.SiriusConfig.Enums;

namespace SIRIUScfg.Tests
{
    public class ModelRuleTests
    {
        [Fact]
        public void ButtonNamesAreCutToTenAndLoseDiacritics()
        {
            var button = new ButtonDescription(-5, "Novotná-Králová", "Čeněk", 1, ButtonTypes.Tl, false);
            // "Novotná-Králová" loses its accents and is cut to its first ten characters,
            // "Novotna-Kr". The number -5 becomes 1.
            Assert.Equal("Novotna-Kr", button.Surname);
            Assert.Equal("Cenek", button.Name);
            Assert.Equal(1, button.ButtonNumber);
        }

        [Fact]
        public void ButtonsSortByNumberThenNamesAndKeepNoTwin()
        {
            var buttons = new SortedObservableCollection<ButtonDescription>();
            buttons.AddSorted(new ButtonDescription(2, "B", "x", 1, ButtonTypes.Tl, false));
            buttons.AddSorted(new ButtonDescription(1, "Z", "x", 1, ButtonTypes.Tl, false));
            buttons.AddSorted(new ButtonDescription(2, "A", "x", 1, ButtonTypes.Tl, false));
            // This button differs from the one before only in type and priority, yet it is refused
            // and the list stays at three.
            buttons.AddSorted(new ButtonDescription(2, "A", "x", 1, ButtonTypes.Br, true));
            Assert.Equal(new[] { "1Z", "2A", "2B" }, buttons.Select(x => x.ButtonNumber + x.Surname));
        }

        [Fact]
        public void HistorySortsNewestFirstThenByPager()
        {
            var events = new SortedObservableCollection<HistoryEvent>();
            events.AddSorted(new HistoryEvent(new DateTime(2024, 1, 1), "2", "1", "a"));
            events.AddSorted(new HistoryEvent(new DateTime(2024, 2, 1), "1", "1", "b"));
            events.AddSorted(new HistoryEvent(new DateTime(2024, 1, 1), "1", "1", "c"));
            // This is an exact duplicate of the line before, so the collection still holds three
            // events, and 1 Jan pager "1" sorts before pager "2".
            events.AddSorted(new HistoryEvent(new DateTime(2024, 1, 1), "1", "1", "c"));
            Assert.Equal(new[] { "b", "c", "a" }, events.Select(x => x.EventText));
        }
    }
}
