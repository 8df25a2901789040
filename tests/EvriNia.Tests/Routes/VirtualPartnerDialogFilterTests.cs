/*
 * Tests the partner dialog's filter. Names are trimmed and lowercased, and a blank name becomes
 * null. Only one sort key stays active at a time, and only sort changes call SortChanged.
 */
using EvriNia.Routes.PreTraining.VirtualPartners;
using Xunit;

namespace EvriNia.Tests.Routes
{
    public class VirtualPartnerDialogFilterTests
    {
        [Fact]
        public void OneSortKeyIsActiveAtATime_AndOnlySortChangesAreAnnounced()
        {
            int sortChanges = 0;
            VirtualPartnerDialogFilter filter = new VirtualPartnerDialogFilter() { SortChanged = () => sortChanges++ };

            // Trimmed and lowercased; a name change calls no SortChanged.
            filter.UserName = "  Ann ";
            Assert.Equal(("ann", 0), (filter.Filter.UserName, sortChanges));
            // Whitespace only clears the name filter to null.
            filter.UserName = " ";
            Assert.Null(filter.Filter.UserName);

            filter.SortDuration = true;
            filter.SortUserName = false;
            // Turning on the user-name sort clears the duration sort. Both sort settings were
            // announced, so the count is two.
            Assert.Equal((false, (bool?)null, 2), (filter.Filter.SortUserName.Value, filter.Filter.SortDuration, sortChanges));
        }
    }
}
