/*
 * Checks that CompareUpdaterVersions orders versions by number rather than by text.
 */
using System.IO;
using com.obrefen.mivatia.beautywall.core;
using Xunit;

namespace UpdatingUpdator.Tests
{
    public class DBWUpdaterTests
    {
        [Fact]
        public void CompareUpdaterVersionsComparesVersionsAsNumbers()
        {
            var newFile = Path.GetTempFileName();
            var currentFile = Path.GetTempFileName();
            UpdatorTests.WriteInfo(newFile, "1.10", "update");

            // Rewriting the current file lets one pair of files cover both cases.
            UpdatorTests.WriteInfo(currentFile, "1.9");
            Assert.True(DBWUpdater.CompareUpdaterVersions(newFile, currentFile).IsNewer);

            // Equal versions are not newer, because the comparison is strictly greater.
            UpdatorTests.WriteInfo(currentFile, "1.10");
            Assert.False(DBWUpdater.CompareUpdaterVersions(newFile, currentFile).IsNewer);
        }
    }
}
