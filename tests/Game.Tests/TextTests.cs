/*
 * Checks TextFetcher: the English table it loads at start, the | and % format, missing ids and
 * comment lines, and picking from a list of ids. NewFetcher gives a fresh scene with the constants
 * filled and one frame run, so the fetcher has already started.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// TextFetcher reading data/text/English.txt through the Constants' text assets.
    /// </summary>
    [Collection("Engine")]
    public class TextTests
    {
        static TextFetcher NewFetcher()
        {
            TestBed.NewScene();
            TestBed.Constants();
            var fetcher = new GameObject("Text").AddComponent<TextFetcher>();
            // This frame runs the fetcher's start, which loads English.
            Engine.Frame();
            return fetcher;
        }

        /// <summary>
        /// A table of the format's cases, which the English asset holds while a fetcher loads it.
        /// </summary>
        static TextFetcher FormatFetcher()
        {
            var fetcher = NewFetcher();
            var english = Core.Constants.TextAssets[0];
            string table = english.text;
            // The sample table is in place only while Load reads it. Putting the real table back
            // afterwards lets later fetchers read it.
            Engine.SetField(english, "content", "# FormatComment: never an entry.\nFormatSample: Found % of %.|Well done!\n");
            fetcher.Load(Languages.English);
            Engine.SetField(english, "content", table);
            return fetcher;
        }

        [Fact]
        public void StartLoadsTheEnglishTableAndFetchReturnsAnEntry()
        {
            var fetcher = NewFetcher();
            Assert.Equal(Languages.English, fetcher.Language);
            Assert.Equal("Ah, warm again.", fetcher.Fetch("OldManThawed"));
        }

        [Theory]
        [InlineData(null, "Found % of %.\nWell done!")]
        [InlineData(new[] { "3", "5" }, "Found 3 of 5.\nWell done!")]
        [InlineData(new[] { "3" }, "Found 3 of .\nWell done!")]
        public void BarsBecomeNewLinesAndParametersFillThePercentSlots(string[] parameters, string expected)
        {
            // With one parameter, the second % becomes empty; with none, both % marks stay.
            Assert.Equal(expected, FormatFetcher().Fetch("FormatSample", parameters));
        }

        [Theory]
        [InlineData("NoSuchText")]
        [InlineData("# FormatComment")]
        public void MissingIdsAndCommentsComeBackAsTheId(string id)
        {
            // A line starting with # is no entry, so its id comes back like an unknown one.
            Assert.Equal(id, FormatFetcher().Fetch(id));
        }

        [Fact]
        public void FetchBeforeStartLoadsEnglishAndAListPicksOneOfItsEntries()
        {
            TestBed.NewScene();
            TestBed.Constants();
            // No frame runs here, so Fetch comes before start and loads English itself.
            var fetcher = new GameObject("Text").AddComponent<TextFetcher>();
            Assert.Contains(fetcher.Fetch(new[] { "OldManFrozen", "OldManBombed" }),
                new[] { "Brr! Who let the winter in?", "My ears are ringing!" });
        }
    }
}
