/*
 * Checks that the language list read by Languages holds exactly one entry, en-GB.
 */
using LanguageCore;
using NUnit.Framework;

namespace Elrofen.Tests
{
    [TestFixture]
    public class LanguageCoreTests
    {
        [Test]
        public void LanguagesReadsTheShippedList()
        {
            Assert.That(Languages.languages(), Is.EqualTo(new[] { "en-GB" }));
        }
    }
}
