/*
 * Exercises UseDB's per-browser hearts and bookmark registration in SQLite. Every call uses a new
 * UseDB instance, so whatever one call writes can only reach the next one through the database
 * under the temporary config folder. The constructor points XDG_CONFIG_HOME at that folder before
 * any test runs, and Dispose removes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using Xunit;
using ブックマークのまとめ.Models;

namespace BookmarkSearcher.Tests;

/// <summary>
/// Each test gets a fresh roaming AppData folder (XDG_CONFIG_HOME), so no real MyBookmarks.db is touched.
/// </summary>
public sealed class UseDBTests : IDisposable
{
    /// <summary>
    /// Browser indices handed to UseDB; the tests check that what is stored under one index does
    /// not show up under the other.
    /// </summary>
    const int Chrome = 0, Edge = 1;
    /// <summary>
    /// The "N" format gives 32 hex digits with no hyphens, so each test instance gets its own
    /// folder.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "bookmarks-" + Guid.NewGuid().ToString("N"));

    public UseDBTests()
    {
        // The folder must exist for ApplicationData to resolve to it; UseDB's "\BookmarkSearcher"
        // paths then stay inside the temporary folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(folder, "config")).FullName);
    }

    public void Dispose()
    {
        // Pooled SQLite connections can keep the database file open and make the delete below
        // fail, so the pools are cleared first.
        SqliteConnection.ClearAllPools();
        Directory.Delete(folder, recursive: true);
    }

    [Fact]
    public void HeartIsSetPerBrowserAndTakenOff()
    {
        // The heart is written by one UseDB and read by others, so it must persist in the database
        // rather than in the object.
        new UseDB().HeartChecked(Chrome, 5);
        Assert.Equal(1, new UseDB().CheckHeart(Chrome, 5));
        // The same bookmark Id 5 under Edge was never hearted and reads 0.
        Assert.Equal(0, new UseDB().CheckHeart(Edge, 5));

        new UseDB().HeartUnChecked(Chrome, 5);
        Assert.Equal(0, new UseDB().CheckHeart(Chrome, 5));
    }

    [Fact]
    public void HeartsListHoldsTheHeartedBookmarkOnceAfterEachReload()
    {
        var bookmarks = new List<Bookmark>
        {
            new() { Id = 1, Name = "Alpha", Url = "https://alpha.example/" },
            new() { Id = 2, Name = "Beta", Url = "https://beta.example/" },
        };
        // Set once, before the reloads, so the heart has to survive each drop and re-registration.
        new UseDB().HeartChecked(Chrome, 2);

        // Two passes show that dropping DB_Heart and registering the bookmarks again neither loses
        // the heart nor adds a second copy.
        for (int reload = 0; reload < 2; reload++)
        {
            // As Page1.ReloadChrome writes DB_Heart.
            new UseDB().DropDB_Heart();
            new UseDB().ブックマークのデータベースへの登録(Chrome, bookmarks);

            // Assert.Single fails on zero entries as well as on more than one.
            Bookmark heart = Assert.Single(new UseDB().CollectHeart(Chrome));
            Assert.Equal((2, "Beta", "https://beta.example/"), (heart.Id, heart.Name, heart.Url));
        }
    }

    [Fact]
    public void HeartsAndBookmarksAreReadForTheAskedBrowserOnly()
    {
        // The same Id in both browsers, hearted in Chrome only.
        new UseDB().ブックマークのデータベースへの登録(Chrome, new List<Bookmark> { new() { Id = 1, Name = "Chrome page", Url = "https://c.example/" } });
        new UseDB().ブックマークのデータベースへの登録(Edge, new List<Bookmark> { new() { Id = 1, Name = "Edge page", Url = "https://e.example/" } });
        new UseDB().HeartChecked(Chrome, 1);

        Assert.Equal("Chrome page", Assert.Single(new UseDB().CollectHeart(Chrome)).Name);

        Bookmark edge = Assert.Single(new UseDB().ブックマークの読み出し(Edge, new List<Bookmark>()));
        // Edge's bookmark with Id 1 reads Heart 0 even though Chrome's Id 1 is hearted.
        Assert.Equal(("Edge page", 0), (edge.Name, edge.Heart));
    }
}
