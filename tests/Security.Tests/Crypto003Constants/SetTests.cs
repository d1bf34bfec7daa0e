using System;
using Xunit;

namespace Security.Tests.Crypto003Constants
{
    public class SetTests
    {
        // A set stores bit indices; reading its members turns each index back into an element.
        [Fact]
        public void MembersComeBackInIndexOrder()
        {
            SBSet.Set<DayOfWeek> days = new[] { DayOfWeek.Friday, DayOfWeek.Monday };
            Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Friday }, (DayOfWeek[])days);

            SBSet.Set<byte> bytes = new byte[] { 200, 3 };
            Assert.Equal(new byte[] { 3, 200 }, (byte[])bytes);
        }

        // The intersection holds only common members, also where the left set is the longer one.
        [Fact]
        public void IntersectionKeepsOnlyCommonMembers()
        {
            SBSet.Set<byte> left = new byte[] { 3, 200 };
            SBSet.Set<byte> right = new byte[] { 3 };
            Assert.Equal(new byte[] { 3 }, (byte[])(left * right));
        }

        // A set of several members is a superset (>=) of a set holding one of them, not a subset (<=).
        [Fact]
        public void SupersetAndSubsetAreNotSwapped()
        {
            SBSet.Set<byte> several = new byte[] { 3, 200 };
            SBSet.Set<byte> one = new byte[] { 3 };
            Assert.True(several >= one);
            Assert.False(one >= several);
            Assert.True(one <= several);
            Assert.False(several <= one);
        }
    }
}
