using System.Collections.Generic;
using Xunit;

// The bag board as a player uses it in story mode: the pointer pressed and released over a cell acts on that cell.
// Screen (540x960, origin bottom-left): cell p's centre is (90 + (p-1)%4*120, 780 - ceil(p/4)*120); each cell is 120x120.
public class BoardTests
{
    const string NewStory = GameHost.ToFirstMission;

    static string Tap(int x, int y) => GameHost.Tap(x, y);

    static string Drag(int x1, int y1, int x2, int y2) => GameHost.Drag(x1, y1, x2, y2);

    static string Shown(Dictionary<string, string> texts, string name) => texts.TryGetValue(name, out var t) ? t : "";

    [Fact]
    public void PointerWithin60PxOfACentreActsOnThatCell()
    {
        var host = new GameHost().Run(NewStory
            + Tap(490, 260)   // cell 16 (centre 450,300), lower right: empty -> a crystal is made there
            + Tap(450, 370)   // cell 12 (centre 450,420), bottom edge: empty -> another crystal, no panel
            + "texts\n"
            + Tap(410, 340)   // cell 16, upper left: occupied -> its item panel opens
            + "frames 60\ntexts\n");
        var texts = host.Texts();
        Assert.Equal("", Shown(texts[texts.Count - 2], "itemName"));
        Assert.NotEqual("", Shown(texts[texts.Count - 1], "itemName"));
    }

    [Fact]
    public void DraggingAnItemOntoAnotherCombinesThemInTheTarget()
    {
        var host = new GameHost().Run(NewStory
            + Tap(450, 300) + Tap(330, 300)            // crystals in cells 16 and 15
            + Tap(450, 300) + "frames 60\ntexts\n"     // panel of cell 16 before
            + "click COPanelList.CloseInfoPanel\nframes 60\n"
            + Drag(330, 300, 450, 300)                  // cell 15 onto cell 16
            + Tap(450, 300) + "frames 60\ntexts\n");   // panel of cell 16 after
        var texts = host.Texts();
        var before = texts[texts.Count - 2];
        var after = texts[texts.Count - 1];
        Assert.NotEqual("", Shown(before, "itemName"));
        Assert.NotEqual(Shown(before, "itemName") + Shown(before, "itemProgressValue"), Shown(after, "itemName") + Shown(after, "itemProgressValue"));
    }

    [Fact]
    public void AnItemRemovedWhileItsChangeShowsStaysGone()
    {
        // F2's copier (cell 6) copies the red crystal (cell 16) and turns red; at once it is dragged onto the green crystal
        var host = new GameHost().Run(NewStory + Tap(450, 300) + "key F2\nframes 5\n"
            + "mouse 210 540\ndown\nframes 3\nmouse 450 300\nframes 3\nup\nframes 2\n" + Drag(210, 540, 90, 630) + "texts\n");
        Assert.Contains("sentence: 好黄晶，我收下了。", host.Output);
        Assert.DoesNotContain("Sprite.Create", host.Errors);   // the change's second half would show item 0 in the empty cell
    }
}
