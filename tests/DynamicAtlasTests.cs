/*
 * Tests the dynamic atlas from the loader queue up to the sprite manager. ResourceLoader hands
 * queued requests to its onLoaded callback when Update runs. TexturePack places rectangles on a
 * page with padding between them. DynamicSpriteManager ties each sprite transform to a named load,
 * reports completion or failure, and takes a texture off its page when the last sprite using it
 * cancels. The sprite tests share the static Loader and DynamicAtlasManager.Packs, so each uses
 * its own texture name and cancels its sprites at the end.
 */
using System.Collections.Generic;
using DynamicAtlas;
using UnityEngine;
using Xunit;
using PRIORITY = DynamicAtlas.ResourceLoader.PRIORITY;

public class DynamicAtlasTests
{
    /// <summary>
    /// Assigns onLoaded, replacing any earlier callback, so the list records request names in the
    /// order they are served; call it before the first Update.
    /// </summary>
    static List<string> Served(ResourceLoader loader)
    {
        var served = new List<string>();
        loader.onLoaded = r => served.Add(r.name);
        return served;
    }

    [Fact]
    public void LoadsAreServedByPriorityThenInOrderAskedAFewPerFrame()
    {
        var loader = new ResourceLoader();
        var served = Served(loader);
        loader.Load("low", 0, 8, 8, PRIORITY.LOW);
        loader.Load("mid1", 0, 8, 8, PRIORITY.MIDDLE);
        loader.Load("now", 0, 8, 8, PRIORITY.IMMEDIATE);
        loader.Load("mid2", 0, 8, 8, PRIORITY.MIDDLE);
        loader.Load("high", 0, 8, 8, PRIORITY.HIGH);
        // With nothing served yet, this Update serves four requests: IMMEDIATE, then HIGH, then
        // the two MIDDLE ones in the order they were asked. LOW is left for the next Update.
        loader.Update();
        Assert.Equal(new[] { "now", "high", "mid1", "mid2" }, served);
        loader.Update();
        Assert.Equal("low", served[4]);
    }

    [Fact]
    public void SharedLoadTakesTheSoonerPriorityAndSetPriorityMovesIt()
    {
        var loader = new ResourceLoader();
        var served = Served(loader);
        var a = loader.Load("a", 0, 8, 8, PRIORITY.MIDDLE);
        loader.Load("b", 0, 8, 8, PRIORITY.HIGH);
        var c = loader.Load("c", 0, 8, 8, PRIORITY.IMMEDIATE);
        loader.Load("d", 0, 8, 8, PRIORITY.MIDDLE);
        // Asking again for a queued name returns the same request, and a later priority is lower,
        // here LOW, leaves it in place. The IMMEDIATE ask on the next line moves it up.
        // SetPriority then drops c from IMMEDIATE to LOW, which gives the order a, b, d, c.
        Assert.Same(a, loader.Load("a", 0, 8, 8, PRIORITY.LOW));
        loader.Load("a", 0, 8, 8, PRIORITY.IMMEDIATE);
        loader.SetPriority(c, PRIORITY.LOW);
        loader.Update();
        Assert.Equal(new[] { "a", "b", "d", "c" }, served);
    }

    [Fact]
    public void PackedTexturesNeitherOverlapNorLeaveThePageAndFreedSpaceIsReused()
    {
        var pack = new TexturePack();
        var rects = new List<Rect>();
        Rect r;
        // Packs until Pack returns false, so rects[i] holds the place of "t"+i; the removal of
        // "t5" below depends on that.
        for (int i = 0; pack.Pack("t" + i, 300, 200, out r); i++) rects.Add(r);
        Assert.Equal(15, rects.Count);   // 3 x 5 with padding on a 1024 page
        foreach (var a in rects)
        {
            Assert.True(a.x >= 0 && a.y >= 0 && a.x + a.width <= pack.width && a.y + a.height <= pack.height);
            // Each pair apart from a rectangle with itself must be separated on at least one side
            // by PADDING or more.
            foreach (var b in rects)
                Assert.True(a.Equals(b) || a.x + a.width + TexturePack.PADDING <= b.x || b.x + b.width + TexturePack.PADDING <= a.x
                    || a.y + a.height + TexturePack.PADDING <= b.y || b.y + b.height + TexturePack.PADDING <= a.y);
        }
        // The full page rejects the larger size. Removing t5 frees exactly its slot, and the next
        // 300x200 pack lands in rects[5].
        Assert.False(pack.Pack("big", 400, 400, out r));
        pack.Remove("t5");
        Assert.True(pack.Pack("again", 300, 200, out r));
        Assert.Equal(rects[5], r);
    }

    [Fact]
    public void SpriteIsToldWhereItsTextureWasBlittedOnceLoaded()
    {
        var sprite = new GameObject("s1").transform;
        Texture2D page = null;
        Rect place = default(Rect);
        DynamicSpriteManager.LoadDynamicSprite(sprite, "da_tex1", 64, 32, PRIORITY.HIGH, (t, rc) => { page = t; place = rc; });
        bool failed;
        // Before Update the load is still queued, so it is incomplete and no blit can be reported.
        Assert.False(DynamicSpriteManager.IsLoadComplete(sprite, out failed));
        Assert.False(DynamicSpriteManager.NotifyBlitComplete(sprite));
        DynamicSpriteManager.Loader.Update();
        Assert.True(DynamicSpriteManager.IsLoadComplete(sprite, out failed));
        Assert.False(failed);
        Assert.True(DynamicSpriteManager.NotifyBlitComplete(sprite, "da_tex1"));
        var request = DynamicSpriteManager.Loader.Find("da_tex1");
        // The callback receives the page texture of the request's pack and a rectangle the size
        // that was asked for.
        Assert.Same(request.pack.texture, page);
        Assert.Equal(64, place.width);
        Assert.Equal(32, place.height);
        Assert.Contains(request.pack, DynamicAtlasManager.Packs);
        // Releases the shared static state for the later tests.
        DynamicSpriteManager.CancelLoad(sprite);
    }

    [Fact]
    public void TextureLeavesItsPageOnlyWhenTheLastSpriteCancels()
    {
        var first = new GameObject("s2").transform;
        var second = new GameObject("s3").transform;
        DynamicSpriteManager.LoadDynamicSprite(first, "da_shared", 16, 16, PRIORITY.LOW, null);
        DynamicSpriteManager.LoadDynamicSprite(second, "da_shared", 16, 16, PRIORITY.LOW, null);
        DynamicSpriteManager.Loader.Update();
        var pack = DynamicSpriteManager.Loader.Find("da_shared").pack;
        // The texture has two sprites, so the first cancel keeps it on the page. The second cancel
        // removes it from the page and from the loader, and the emptied pack leaves
        // DynamicAtlasManager.Packs.
        DynamicSpriteManager.CancelLoad(first);
        Assert.True(pack.Contains("da_shared"));
        Assert.True(DynamicSpriteManager.NotifyBlitComplete(second));
        DynamicSpriteManager.CancelLoad(second);
        Assert.False(pack.Contains("da_shared"));
        Assert.Null(DynamicSpriteManager.Loader.Find("da_shared"));
        Assert.DoesNotContain(pack, DynamicAtlasManager.Packs);
        Assert.False(DynamicSpriteManager.NotifyBlitComplete(second));
    }

    [Fact]
    public void CancelledWaitingLoadIsNeverServed()
    {
        var sprite = new GameObject("s4").transform;
        DynamicSpriteManager.LoadDynamicSprite(sprite, "da_cancel", 16, 16, PRIORITY.LOW, null);
        int before = DynamicSpriteManager.Loader.QueueCount;
        DynamicSpriteManager.CancelLoad(sprite);
        // The load never reached an Update, so cancelling it takes it out of the queue.
        Assert.Equal(before - 1, DynamicSpriteManager.Loader.QueueCount);
        Assert.Null(DynamicSpriteManager.Loader.Find("da_cancel"));
    }

    [Fact]
    public void LoadFailsWithoutArtOrSizeAndWhenLargerThanAPage()
    {
        var none = new GameObject("s5").transform;
        var huge = new GameObject("s6").transform;
        // Zero size and a width of 4096, wider than any page, both end complete with failed set,
        // and they need no blit.
        DynamicSpriteManager.LoadDynamicSprite(none, "da_none", 0, 0, PRIORITY.IMMEDIATE, null);
        DynamicSpriteManager.LoadDynamicSprite(huge, "da_huge", 4096, 16, PRIORITY.IMMEDIATE, null);
        DynamicSpriteManager.Loader.Update();
        bool failed;
        Assert.True(DynamicSpriteManager.IsLoadComplete(none, out failed) && failed);
        Assert.True(DynamicSpriteManager.IsLoadComplete(huge, out failed) && failed);
        Assert.False(DynamicSpriteManager.NotifyBlitComplete(huge));
        DynamicSpriteManager.CancelLoad(none);
        DynamicSpriteManager.CancelLoad(huge);
    }

    [Fact]
    public void CompressedAtlasGetsItsOwnPagesAndNewerVersionReloads()
    {
        var sprite = new GameObject("s7").transform;
        // A static switch; the finally block restores it together with the version dictionary.
        DynamicAtlasManager.IsCompressAtlas = true;
        try
        {
            DynamicSpriteManager.LoadDynamicSprite(sprite, "da_comp", 16, 16, PRIORITY.IMMEDIATE, null);
            DynamicSpriteManager.Loader.Update();
            var request = DynamicSpriteManager.Loader.Find("da_comp");
            Assert.IsType<TexturePackChild>(request.pack);

            // Version 2 for this name makes loading the same sprite again incomplete until the
            // next Update. That Update raises Version on the same request object instead of
            // creating a new one.
            DynamicSpriteManager.SetVersionDic(new Dictionary<string, int> { { "da_comp", 2 } });
            DynamicSpriteManager.LoadDynamicSprite(sprite, "da_comp", 16, 16, PRIORITY.IMMEDIATE, null);
            bool failed;
            Assert.False(DynamicSpriteManager.IsLoadComplete(sprite, out failed));
            DynamicSpriteManager.Loader.Update();
            Assert.Equal(2, request.Version);
            Assert.True(DynamicSpriteManager.NotifyBlitComplete(sprite));
        }
        finally
        {
            DynamicAtlasManager.IsCompressAtlas = false;
            DynamicSpriteManager.SetVersionDic(null);
            DynamicSpriteManager.CancelLoad(sprite);
        }
    }
}
