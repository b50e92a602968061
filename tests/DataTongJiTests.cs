/*
 * Checks DataTongJi's byte-pattern search on small lists, and captures console output to check the
 * lines its CeShi routine prints.
 */
using CommonEntity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class DataTongJiTests
    {
        private static List<byte> Bytes(params byte[] bytes)
        {
            return bytes.ToList();
        }

        [Fact]
        public void FindAllMatchesAndContainsSubsequence()
        {
            // Matches may overlap: in 1,1,1 the pattern 1,1 is found at start indexes 0 and 1.
            Assert.Equal(new[] { 0, 1 }, DataTongJi.FindAllMatches(Bytes(1, 1, 1), Bytes(1, 1)));
            Assert.True(DataTongJi.ContainsSubsequence(Bytes(1, 2, 3), Bytes(2, 3)));
            Assert.False(DataTongJi.ContainsSubsequence(Bytes(1, 2, 3), Bytes(3, 2)));

            // An empty pattern yields no match positions but still counts as contained.
            Assert.Empty(DataTongJi.FindAllMatches(Bytes(1, 2), Bytes()));
            Assert.True(DataTongJi.ContainsSubsequence(Bytes(1, 2), Bytes()));

            // A pattern longer than the source matches nowhere.
            Assert.Empty(DataTongJi.FindAllMatches(Bytes(1), Bytes(1, 1)));
            Assert.False(DataTongJi.ContainsSubsequence(Bytes(1), Bytes(1, 1)));
        }

        [Fact]
        public void CeShiPrintsEachMatchedSlice()
        {
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            DataTongJi.CeShi();
            Console.SetOut(console);

            var lines = output.ToString().Split(Environment.NewLine);
            // Each expected line is a match's start index followed by six bytes in
            // hyphen-separated hex.
            Assert.Contains("2: 04-00-01-FF-FF-FF", lines);
            Assert.Contains("8: 04-00-01-AA-BB-CC", lines);
            Assert.Contains("14: 04-00-01-CC-DD-01", lines);
        }
    }
}
