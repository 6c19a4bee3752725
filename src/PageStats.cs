/*
 * Builds the statistics page as one centered pseudo-HTML text showing totals for all play and for
 * the current session. Each section is followed by a framed block of per-item pick counts and
 * per-enemy kill counts. Start assembles the markup; each framed block is its own text wrapped in
 * a slice container and embedded in the outer text by tag. Layout rewraps the blocks and then the
 * outer text to the current screen width. The right button shares a screenshot with a line of
 * text.
 */
using System.Collections.Generic;

public class PageStats : PageNav
{
    public PageStats()
    {

    }

    public override void Start()
    {
        base.Start();
        
        SetupRightButton("Share", HandleShare);

        // The outer text receives this list and Layout walks it, so both embedded blocks must be
        // added before _pseudoHtml is built.
        _listContainers = new List<FSizedContainer>();
        string html = string.Empty;

        string colorGrey = "<style text-color='#CCCCCC'>";
        string colorWhite = "<style text-color='#FFFFFF'>";

        // A zero-width sprite adds a spacer one band tall at the top of the content.
        html += "<fsprite src='empty' width='0' height='" + PageNav.bandSize + "'/><br/>";

        html += colorGrey;
        
        double totalSecondsPlayed = GenericProgressData.Instance.playDuration;
        System.TimeSpan ts0 = System.TimeSpan.FromSeconds(totalSecondsPlayed);
        // Hours are the total minus the minute and second parts, so whole days stay counted as
        // hours. For example, 3725 s gives Minutes 2 and Seconds 5, so (3725 - 5 - 120) / 3600 =
        // 1, shown as 1h:02m:05s.
        int hours0 = (int) ((totalSecondsPlayed - ts0.Seconds - 60 * ts0.Minutes) / 3600);
        string duration0 = string.Format("{0:D1}h:{1:D2}m:{2:D2}s", hours0, ts0.Minutes, ts0.Seconds);

        GameSessionData globalSessionData = GenericProgressData.Instance.GetGlobalGameSessionData();

        html += "<style text-scale='" + 1.25f + "'>Total</style><br/><br/>";
        html += "Play duration " + colorWhite + duration0 + "</style>";
        // The session count shown is sessionId + 1, and the plural s is dropped only when that
        // count equals 1.
        html += "   Played " + colorWhite + (GenericProgressData.Instance.sessionId + 1) + " session" + (((GenericProgressData.Instance.sessionId + 1) != 1) ? "s" : string.Empty) + "</style>";
        html += "   Killed " + colorWhite + globalSessionData.kills + " skeleton" + ((globalSessionData.kills != 1) ? "s" : string.Empty) + "</style><br/>";
        html += "Best score " + colorWhite + GenericProgressData.Instance.maxKills + " kill" + ((GenericProgressData.Instance.maxKills == 1) ? string.Empty : "s") + "</style>";
        if (globalSessionData.rewindCount > 0) {
            html += "   Rewinded " + colorWhite + Main.GetNTimes(globalSessionData.rewindCount) + "</style>";
        }
        html += "<br/>";

        FPseudoHtmlText pseudoHtmlContent = new FPseudoHtmlText(
            "helvetica48",
            SessionPicksStats(globalSessionData),
            Config.pseudoHtmlTextParams,
            new List<FSizedContainer>(),
            Futile.screen.width - 50.0f,
            PseudoHtmlTextAlign.Left,
            1.0f,
            this
        );

        // Tag 1 links this container to the fcontainer tag='1' placeholder written next. The inner
        // text wraps 50 units under screen width, narrower than the outer text's 20.
        FSliceContainer container = new FSliceContainer(pseudoHtmlContent, "button_bg_down", 20.0f);
        container.tag = 1;
        _listContainers.Add(container);
        html += "<fcontainer tag='1'/>";

        GameSessionData currentSession = GenericProgressData.Instance.currentGameSession;
        // Session length is the gap between the play-duration marks stored at session start and
        // end.
        double sessionSecondsPlayed = currentSession.endingPlayDuration - currentSession.startingPlayDuration;
        System.TimeSpan ts1 = System.TimeSpan.FromSeconds(sessionSecondsPlayed);
        int hours1 = (int) ((sessionSecondsPlayed - ts1.Seconds - 60 * ts1.Minutes) / 3600);
        string duration1 = string.Format("{0:D1}h:{1:D2}m:{2:D2}s", hours1, ts1.Minutes, ts1.Seconds);

        html += "<br/><br/><br/><style text-scale='" + 1.25f + "'>Current session</style><br/><br/>";
        html += "Play duration " + colorWhite + duration1 + "</style>";
        html += "   Killed " + colorWhite + currentSession.kills + " skeleton" + ((currentSession.kills != 1) ? "s" : string.Empty) + "</style>";
        if (currentSession.rewindCount > 0) {
            html += "   Rewinded " + colorWhite + Main.GetNTimes(currentSession.rewindCount) + "</style>";
        }
        html += "<br/>";

        pseudoHtmlContent = new FPseudoHtmlText(
            "helvetica48",
            SessionPicksStats(currentSession),
            Config.pseudoHtmlTextParams,
            new List<FSizedContainer>(),
            Futile.screen.width - 50.0f,
            PseudoHtmlTextAlign.Left,
            1.0f,
            this
        );

        container = new FSliceContainer(pseudoHtmlContent, "button_bg_down", 20.0f);
        container.tag = 2;
        _listContainers.Add(container);
        html += "<fcontainer tag='2'/>";

        // Closes the grey style opened before the totals.
        html += "</style>";

        _pseudoHtml = new FPseudoHtmlText(
            "helvetica48",
            html,
            Config.pseudoHtmlTextParams,
            _listContainers,
            Futile.screen.width - 20.0f,
            PseudoHtmlTextAlign.Center,
            1.0f,
            this
        );
        
        _scrollContainer.contentContainer.AddChild(_pseudoHtml);

        _title.text = "Statistics";
        Main.PageEventLog("pagestats_" + Main.GetLogPlayTime());
    }
    
    /// <summary>
    /// Builds one row each of weapon, shield and food icons with pick counts, then one row of enemy
    /// kill counts. Item keys are powers of two from 2 up to 64 for the six icons. A row stops
    /// after the highest key with a positive count, but always shows the first icon. Missing keys
    /// print 0.
    /// </summary>
    protected string SessionPicksStats(GameSessionData data) {
        string k = string.Empty;
        
        int tag = 2;
        int maxTag = 2;
        foreach (KeyValuePair<int, int> kp in data.weaponPicks) {
            if (kp.Value > 0 && kp.Key > maxTag) {
                maxTag = kp.Key;
            }
        }
        // Worked example: weaponPicks {2:5, 8:1} gives maxTag 8. The loop writes icons 0 to 2 with
        // 5, 0 and 1, then breaks when tag reaches 16, after the three-space separator.
        for (int i = 0; i < 6; i++) {
            k += "<fsprite src='" + AttackTile.ElementName(i) + "' width='32'/>";
            if (data.weaponPicks.ContainsKey(tag)) {
                k +=  string.Empty + data.weaponPicks[tag];
            } else {
                k += "0";
            }
            if (i < 5) {
                k += "   ";
            }
            tag *= 2;
            if (tag > maxTag) {
                break;
            }
        }
        k += "<br/>";
        
        tag = 2;
        maxTag = 2;
        foreach (KeyValuePair<int, int> kp in data.shieldPicks) {
            if (kp.Value > 0 && kp.Key > maxTag) {
                maxTag = kp.Key;
            }
        }
        for (int i = 0; i < 6; i++) {
            k += "<fsprite src='" + DefenseTile.ElementName(i) + "' width='32'/>";
            if (data.shieldPicks.ContainsKey(tag)) {
                k +=  string.Empty + data.shieldPicks[tag];
            } else {
                k += "0";
            }
            if (i < 5) {
                k += "   ";
            }
            tag *= 2;
            if (tag > maxTag) {
                break;
            }
        }
        k += "<br/>";
        
        tag = 2;
        maxTag = 2;
        foreach (KeyValuePair<int, int> kp in data.foodPicks) {
            if (kp.Value > 0 && kp.Key > maxTag) {
                maxTag = kp.Key;
            }
        }
        for (int i = 0; i < 6; i++) {
            k += "<fsprite src='" + HealthTile.ElementName(i) + "' width='32'/>";
            if (data.foodPicks.ContainsKey(tag)) {
                k +=  string.Empty + data.foodPicks[tag];
            } else {
                k += "0";
            }
            if (i < 5) {
                k += "   ";
            }
            tag *= 2;
            if (tag > maxTag) {
                break;
            }
        }
        k += "<br/>";
        
        // Enemy keys are 1000 + index. Because maxTag starts at 1001, at least two enemy icons are
        // always listed.
        maxTag = 1001;
        foreach (KeyValuePair<int, int> kp in data.enemyKills) {
            if (kp.Value > 0 && kp.Key > maxTag) {
                maxTag = kp.Key;
            }
        }
        for (int i = 0; i < 6; i++) {
            k += "<fsprite src='enemy" + i + "_health0' width='32'/>";
            if (data.enemyKills.ContainsKey(1000 + i)) {
                k +=  string.Empty + data.enemyKills[1000 + i];
            } else {
                k += "0";
            }
            // The break comes after the icon at maxTag is written and before its separator, so
            // this row has no trailing spaces.
            if ((1000  + i) >= maxTag) {
                break;
            }
            k += "   ";
        }
        k += "<br/>";
        
        return "<style>" + k + "</style>";
    }

    protected void HandleShare(FSliceButton button) {
        // Taps are ignored while the page is exiting.
        if (exiting) {
            return;
        }
        
        string shareText = "My BoneSwiper stats ( available for iOS and Android " + PageCredits.RateUrl("auto") + " )";
        NativeShare.Instance().ShareScreenshotWithText(shareText);
    }
    
    public override bool Layout() {
        // Each embedded text is rewrapped and its slice frame updated first, so the outer text
        // lays out with the containers' new sizes.
        foreach (FSizedContainer container in _listContainers) {
            FSliceContainer sliceContainer = container as FSliceContainer;
            if (sliceContainer != null) {
                FPseudoHtmlText fphContent = sliceContainer.content as FPseudoHtmlText;
                if (fphContent != null) {
                    fphContent.SetMaxWidth(Futile.screen.width - 50.0f);
                    fphContent.Layout();
                }
                sliceContainer.UpdateLayout();
            }
        }
        _pseudoHtml.SetMaxWidth(Futile.screen.width - 20.0f);
        _pseudoHtml.Layout();

        float rightSpace = PageNav.bandSize;
        // The scroll height is the text height plus 20 plus one band. The text is offset by half a
        // band within that space.
        _scrollContainer.SetContentSize(Futile.screen.width, _pseudoHtml.height + 20 + rightSpace);
        _pseudoHtml.y = rightSpace * 0.5f;

        base.Layout();
        return false;
    }
}
