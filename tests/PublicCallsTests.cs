/*
 * Calls game entry points directly on a running game and checks what they do through the screen
 * dump, the printed lines, the scene graph and the game's singletons. Each test starts from
 * Play.ToGame or Play.Start, so it gets a fresh save folder and a captured console. Game time
 * moves only through the "wait" lines given to Play.Do, so a check made between two waits sees the
 * state at that point of an animation. The popup and progress singletons carry over between tests,
 * which is why some tests hide a bubble before they tap.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Calls that nothing in the game makes, made on a running game.</summary>
public class PublicCallsTests
{
    [Fact]
    public void TestsWarningPopupOpensTheFeedbackAddressesAndCloseClosesIt()
    {
        Play.ToGame();
        // The wait lets the popup appear before the top popup is read.
        Main.instance.TestsWarning();
        Play.Do("wait 1");
        Popup popup = PopupManager.Instance.TopPopup();
        FContainer popups = Main.instance.popupsContainer;

        Assert.Contains("\"Alpha tests version 1\"", Play.Screen());
        // The popup is the last child of the popups container and a Veil sits right under it, so
        // the popup is drawn over the veil that covers the page.
        Assert.Same(popup, popups.GetChildAt(popups.GetChildCount() - 1));
        Assert.IsType<Veil>(popups.GetChildAt(popups.GetChildCount() - 2));
        // TapLabel finds the label's position in the screen dump and taps there; the game prints
        // the address it opens as a "url:" line, which comes back in Play.Do's output.
        Assert.Contains("url: mailto:feedback@games.example?Subject=MiniDungeons%20v1%20feedback", Play.TapLabel("Email"));
        Assert.Contains("url: https://docs.google.com/forms/d/FORM_ID/viewform", Play.TapLabel("Form"));
        // Opening either address leaves the popup up and on top.
        Assert.Same(popup, PopupManager.Instance.TopPopup());

        Play.TapLabel("Close");
        // After Close the popup is neither on top nor attached to any container.
        Assert.NotSame(popup, PopupManager.Instance.TopPopup());
        Assert.Null(popup.container);
    }

    [Fact]
    public void DoorClosesThenThePageChangesThenItOpensAndContinueChangesThePageAtOnce()
    {
        Play.ToGame();
        Main.instance.DoorToPage(PageType.PageTitle, false);
        // At 0.7 s the leaves are shut: with a screen half-width of 160 they would sit at -80 and
        // 80, compared to one decimal place.
        Play.Do("wait 0.7");
        FDoor door = Play.Nodes(Futile.stage).OfType<FDoor>().Single();

        // Both leaves meet at the centre.
        Assert.Equal(-Futile.screen.halfWidth * 0.5f, door.GetChildAt(0).x, 1);
        Assert.Equal(Futile.screen.halfWidth * 0.5f, door.GetChildAt(1).x, 1);
        // The page is still the game page while the door is shut; it switches within the next
        // second, and the door leaves the stage 1.5 s after that.
        Assert.IsType<PageGame>(Main.instance.currentPage);
        Play.Do("wait 1");
        Assert.IsType<PageTitle>(Main.instance.currentPage);
        Play.Do("wait 1.5");
        Assert.Null(door.container);

        Main.instance.DoorToPage(PageType.PageGame, false);
        Play.Do("wait 0.25");
        // Called 0.25 s into the closing, the continue call switches the page at once instead of
        // waiting for the door to shut.
        Main.instance.DoorToPageTransitionContinue();
        Assert.IsType<PageGame>(Main.instance.currentPage);
        Play.Do("wait 1");
        Assert.Empty(Play.Nodes(Futile.stage).OfType<FDoor>());

        // A layout while the door closes still runs the transition.
        Main.instance.DoorToPage(PageType.PageTitle, false);
        Play.Do("wait 0.2");
        // Update is called by hand on the closing door; the page still has to reach the title once
        // the remaining time has run.
        Play.Nodes(Futile.stage).OfType<FDoor>().Single().Update();
        Play.Do("wait 1.5");
        Assert.IsType<PageTitle>(Main.instance.currentPage);
    }

    [Fact]
    public void TestPageTapStartsItsPostProcessingTestAndBackGoesToTheTitle()
    {
        Play.ToGame();
        Main.instance.GoToPage(PageType.PageTest);
        Play.Do("wait 0.5");
        Assert.IsType<PageTest>(Main.instance.currentPage);
        // The test page draws the colour-grid image.
        Assert.Contains("FSprite Images/colorgrid", Play.Screen());

        // Each tap runs the next effect where it landed: wave, then impact.
        Play.Do("tap 30 40");
        // The tap position becomes the effect centre unchanged: "tap 30 40" gives (30, 40).
        Assert.Equal(new Vector2(30f, 40f), WaveExploPostProcessing.Get(false).center);
        Assert.True(WaveExploPostProcessing.Get(false).enabled);
        Play.Do("tap -30 -40");
        Assert.Equal(new Vector2(-30f, -40f), ImpactPostProcessing.Get().center);

        Play.TapLabel("BACK");
        Play.Do("wait 0.5");
        Assert.IsType<PageTitle>(Main.instance.currentPage);
    }

    [Fact]
    public void RewindModeShowsItsVeilAndButtonsAndRewindMoreRewindsTheSavedSessionOneTurn()
    {
        Play.ToGame();
        GameSessionData session = GenericProgressData.Instance.currentGameSession;
        // Saved turns 2 (day), 3 and 4 (night): one rewind goes back to the start of the night.
        for (int turn = 2; turn <= 4; turn++)
        {
            // Each TrySaving writes the session with its current turn and countdown, so the saved
            // turns 2, 3 and 4 are all there when rewind mode reads them.
            session.turns = turn;
            session.dayCountdown = turn >= 3 ? -1 : 5;
            Main.instance.TrySaving();
        }
        // Kept so the test can check that exactly one rewind is counted.
        int rewinds = session.rewindCount;

        // The flag is set before the fade, so the page built by the fade starts in rewind mode.
        PageGame.nextPageRewindMode = true;
        Main.instance.FadeToPage(PageType.PageGame, true);
        Play.Do("wait 2");
        // Hides any tutorial bubble that would lie over the rewind buttons.
        ContextualPopupManager.Instance.Hide();
        PageGame page = (PageGame)Main.instance.currentPage;
        string screen = Play.Screen();
        Assert.True(page.rewindMode);
        Assert.Single(Play.Nodes(page).OfType<Veil>());
        Assert.Contains("FLabel \"I'm fine\"", screen);

        // Both buttons sit at the centre, "I'm fine" in front: "Rewind more" shows past its sides.
        FSliceButton more = Play.Nodes(page).OfType<FSliceButton>().Single(b => b.labelA != null && b.labelA.text == "Rewind more");
        Assert.Contains("sound: rewind0", Play.Do(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", more.x + more.hitRect.xMax - 2f, more.y)));
        GameSessionData rewound = GenericProgressData.Instance.currentGameSession;
        // From the saved turn 4, one rewind gives turn 3 and raises rewindCount by one.
        Assert.Equal(3, rewound.turns);
        Assert.Equal(rewinds + 1, rewound.rewindCount);

        // Nothing is left to rewind: the next page plays normally.
        Play.Do("wait 2");
        Assert.False(((PageGame)Main.instance.currentPage).rewindMode);
        Assert.DoesNotContain("\"Rewind more\"", Play.Screen());
    }

    [Fact]
    public void SocialProductGivesOneCreditUntilDoneForThirtyDaysAndAlwaysOpensItsAddress()
    {
        // Only the scene is needed here, not the game page.
        Play.Start();
        int credits = ProductsManager.Instance.credits;
        List<SocialProduct> products = SocialProductsManager.Instance.GetProducts(true);
        Assert.Equal(4, products.Count);

        foreach (SocialProduct product in products)
        {
            // Printed captures just this call, so the output has to be the url line alone.
            Assert.Equal("url: " + product.actionUrl, Play.Printed(product.DoAction));
        }
        // The first action of each of the four products gives one credit: four in all.
        Assert.Equal(credits + 4, ProductsManager.Instance.credits);
        Assert.True(SocialProductsManager.Instance.IsAllDone());
        Assert.Equal("Done", products[0].RewardOrDoneText());

        // Done products still open their address but give nothing.
        Assert.Equal("url: " + products[0].actionUrl, Play.Printed(products[0].DoAction));
        Assert.Equal(credits + 4, ProductsManager.Instance.credits);

        // Moving the saved time back 2,600,000 s, a little over thirty days (2,592,000 s), makes
        // the first product give a credit again.
        PlayerPrefs.SetFloat("soc_time_" + products[0].title, (float)TimeUtils.DateTimeToUnixTimestamp() - 2600000f);
        Assert.Equal("+1 credit", products[0].RewardOrDoneText());
        products[0].DoAction();
        Assert.Equal(credits + 5, ProductsManager.Instance.credits);
    }

    [Fact]
    public void DynamicBackgroundGoesThroughDayNightWeatherScrollDungeonAndResize()
    {
        Play.ToGame();
        // Sized to the screen and added to the current page, so the dump lists its sprites.
        DynamicBackground bg = new DynamicBackground(Futile.screen.width, Futile.screen.height, Main.instance.currentPage);
        Main.instance.currentPage.AddChild(bg);
        bg.dayProgress = 0.2f;
        // At day progress 0.2 the sun is drawn.
        Assert.Contains("FSprite soleil ", Play.Do("wait 0.5", "dump"));
        bg.dayProgress = 0.8f;
        bg.weather = WeatherType.Bad;
        bg.Scroll(2000f);
        // Day progress 0.8 with bad weather and a scroll gives the half moon and a cloud after 3
        // s, and no sun.
        string night = Play.Do("wait 3", "dump");
        Assert.Contains("FSprite demi_lune ", night);
        Assert.DoesNotContain("FSprite soleil ", night);
        Assert.Contains("FSprite nuages/nuage5 ", night);

        bg.weather = WeatherType.Good;
        bg.modeDungeon = true;
        // Dungeon mode with a 480 by 320 resize shows the wall sub-sprite and drops the clouds and
        // the moon.
        bg.Resize(480f, 320f);
        string dungeon = Play.Do("wait 2", "dump");
        Assert.Contains("FSubSprite Images/mur ", dungeon);
        Assert.DoesNotContain("nuages/nuage5", dungeon);
        Assert.DoesNotContain("demi_lune ", dungeon);
    }

    [Fact]
    public void APooledCharacterComesBackWithoutTheGlowOfItsLastOwner()
    {
        CharacterTile hero = Play.GridOf(Play.ToGame()).GetRemainingHero();
        Character character = hero.character;
        character.Glow(true);
        // The glow is turned on, then the same Character object is reused for the hero.
        character.Reuse(hero.characterData, "hero", hero);
        Assert.True(character.status.isVisible);
        // After the reuse the sprite is visible and back on the holes shader, so the glow's shader
        // is not kept.
        Assert.IsType<FAtlasHolesShader>(character.sprite.shader);
    }

    [Fact]
    public void CountersTimersStarsAndDizzyStarsEndWhereTheyWereSent()
    {
        Play.ToGame();
        FDigitCounter counter = new FDigitCounter(2, "helvetica48", Config.textParams, 40f);
        FTimer timer = new FTimer("helvetica48", Config.textParams, 40f);
        DizzyStars dizzy = new DizzyStars(6);
        Futile.stage.AddChild(counter);
        Futile.stage.AddChild(timer);
        Futile.stage.AddChild(dizzy);

        // Back to the shown digit before its squash ends.
        counter.val = 5;
        // The value goes to 5 and back to 0 within 0.02 s, in the middle of the squash; the last
        // digit label still has to end on "0".
        Play.Do("wait 0.02");
        counter.val = 0;
        Play.Do("wait 0.5");
        Assert.Equal("0", Play.Nodes(counter).OfType<FLabel>().Last().text);

        // The count-down follows real time down to 0.
        timer.seconds = 1.5f;
        timer.CountDownGo();
        // Each step sleeps 100 ms of real time and plays 0.1 s of game time, for up to 30 steps (3
        // s); the timer must stop at exactly 0, not below it.
        for (int i = 0; i < 30 && timer.seconds > 0; i++)
        {
            System.Threading.Thread.Sleep(100);
            Play.Do("wait 0.1");
        }
        Assert.Equal(0f, timer.seconds);

        // A horizontal speed is kept.
        FxParticles.Stars(Vector2.zero, 1, 0f, Color.white, FxParticles.COLOR_ZERO, new Vector2(60f, 0f), 1f, true);
        // The star just emitted is the last particle in the system.
        FParticleSystem.Particle star = Main.instance.particles.particles.Last();
        Play.Do("wait 0.2");
        // At a speed of 60 for 0.2 s the star ends at x 12, and its y stays 0.
        Assert.Equal(12f, star.x, 1);
        Assert.Equal(0f, star.y, 1);

        // Started again while fading out, the stars still stop.
        dizzy.Start(80f, 5f, 0.2f, false);
        Play.Do("wait 0.5");
        dizzy.Stop();
        dizzy.Start(80f, 5f, 0.2f, false);
        Play.Do("wait 0.5");
        dizzy.Stop();
        Play.Do("wait 0.5");
        // Two reads of the first star's x, 0.5 s apart, match: the stars are no longer moving.
        float x = dizzy.GetChildAt(0).x;
        Play.Do("wait 0.5");
        Assert.Equal(x, dizzy.GetChildAt(0).x);
    }
}
