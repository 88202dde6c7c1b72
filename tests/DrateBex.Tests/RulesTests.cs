/*
 * Covers helpers that need no hardware. These are the NetString and ValidName name rules, and
 * CPUAffinity mask arithmetic against this machine's core mask. It also covers the
 * CircularIndexesLock ring of slots, which a writer fills and a reader empties in order.
 */
using System;
using Common;
using DrateBex;
using Xunit;

namespace DrateBex.Tests
{
    public class RulesTests
    {
        [Fact]
        public void NetNamesKeepOnlyLettersDigitsDashAndUnderscore()
        {
            // Space and dot become underscores and the dash stays, so "1.-" turns into "1_-"; the
            // slash becomes an underscore in a name but stays in a path, and an empty name gives
            // null.
            Assert.Equal("Studio_1_-x_y", NetString.MakeNameValid("Studio 1.-x/y"));
            Assert.Equal("Studio_1_-x/y", NetString.MakePathValid("Studio 1.-x/y"));
            Assert.Null(NetString.MakeNameValid(""));
        }

        [Theory]
        [InlineData("1st take", "_1st_take")]
        [InlineData("Канал 2 (HD)", "Канал_2_HD")]
        [InlineData("a_b-c", "a_bc")]
        [InlineData("!!", "_")]
        public void ValidNamesStartWithNoDigitAndDropPunctuation(string name, string valid)
        {
            // A leading digit gets an underscore in front, spaces become underscores, non-Latin
            // letters stay, and a dash or parentheses are dropped: "Канал 2 (HD)" gives
            // "Канал_2_HD", and "!!" leaves a single underscore.
            Assert.Equal(valid, ValidName.GetValidName(name));
        }

        [Fact]
        public void AffinityKeepsStoredCoresThisMachineLacks()
        {
            // outside holds every bit that is not a core of this machine; with only those bits
            // set, CalculateActual falls back to the first core, and -1, all bits, narrows to the
            // machine's mask.
            long outside = ~CPUAffinity.SysMask;
            Assert.Equal(CPUAffinity.SysFirst, CPUAffinity.CalculateActual(outside));
            Assert.Equal(CPUAffinity.SysMask, CPUAffinity.CalculateActual(-1));
            // Storing the first core over an old value of -1 replaces the bits of this machine but
            // keeps every outside bit as stored, so a mask saved on a larger machine is not lost.
            long stored = CPUAffinity.CalculateStored(-1, CPUAffinity.SysFirst);
            Assert.Equal(CPUAffinity.SysFirst, stored & CPUAffinity.SysMask);
            Assert.Equal(outside, stored & outside);
        }

        [Fact]
        public void CircularSlotsPassFromWriterToReaderInOrder()
        {
            // A ring of two slots: GetFree hands out one slot at a time until MarkUsed commits it,
            // and GetUsed gives nothing while no slot is committed.
            var ix = new CircularIndexesLock(2);
            Assert.False(ix.GetUsed(out int index, out int remains));

            Assert.True(ix.GetFree(out index, out remains));
            Assert.Equal(0, index);
            Assert.Equal(1, remains);
            Assert.False(ix.GetFree(out index, out remains));   // one slot at a time
            ix.MarkUsed();
            Assert.True(ix.GetFree(out index, out remains));
            Assert.Equal(1, index);
            ix.MarkUsed();
            Assert.False(ix.GetFree(out index, out remains));   // full
            Assert.Equal(2, ix.UsedCount);

            // The reader gets the oldest committed slot, 0; once it is marked free, the writer
            // gets slot 0 again.
            Assert.True(ix.GetUsed(out index, out remains));
            Assert.Equal(0, index);
            ix.MarkFree();
            Assert.True(ix.GetFree(out index, out remains));
            Assert.Equal(0, index);                              // wraps around
            ix.MarkUsed();
            Assert.True(ix.GetUsed(out index, out remains));
            Assert.Equal(1, index);
        }
    }
}
