/*
 * Checks that the app's Utilities.CompressString and DecompressString round-trip a long text, with
 * the compressed form differing from the text and shorter than it. Both methods are called by
 * reflection, since the class is internal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>The first commit's own code going through the outside code: LZMA.</summary>
    public class OutsideCodeTests
    {
        [Fact]
        public void UtilitiesCompressStringThenDecompressStringGivesTheTextBack()
        {
            // Utilities is internal to Assembly-CSharp (declared "class Utilities"): reach it by name.
            Type utilities = typeof(SQLConnection).Assembly.GetType("Utilities", true);
            // Each method is public and static, takes one string and returns one; the lambda calls
            // either by name.
            Func<string, string, string> call = (name, value) =>
                (string)utilities.GetMethod(name, BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { value });
            // Twenty copies of one JSON line make the text compressible, and the accented letters,
            // dash and chess symbol check that non-ASCII characters survive.
            string text = "1. e4 e5 2. Nf3 Nc6 3. Bb5 a6 — Ruy López ♞ " + string.Concat(Enumerable.Repeat("{\"fen\":\"rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1\"}", 20));

            string compressed = call("CompressString", text);

            Assert.NotEqual(text, compressed);
            Assert.True(compressed.Length < text.Length);
            Assert.Equal(text, call("DecompressString", compressed));
        }
    }
}
