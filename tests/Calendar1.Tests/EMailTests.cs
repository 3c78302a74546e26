/*
 * Checks that EMail.IsAddr accepts only a bare address with a dotted domain, and rejects a missing
 * or dotless domain, a display-name form, inner spaces and the empty string.
 */
using PrivoVan;

using Xunit;

namespace Calendar1.Tests
{
    /// <summary>
    /// Address check of the buy request mail.
    /// </summary>
    public class EMailTests
    {
        [Fact]
        public void IsAddr_TakesPlainAddressOnly()
        {
            Assert.True(EMail.IsAddr("max.muster@example.de"));
            Assert.False(EMail.IsAddr("max.muster"));
            Assert.False(EMail.IsAddr("max@localhost"));
            Assert.False(EMail.IsAddr("Max <max@example.de>"));
            Assert.False(EMail.IsAddr("max muster@example.de"));
            Assert.False(EMail.IsAddr(""));
        }
    }
}
