/*
 * Builds the credits screen as pseudo-HTML inside PageNav's scroll container: role lines with name
 * buttons, thanks, a rate button, contact buttons and the app version. Each button's action string
 * names a public method on this page, which is passed as the handler target, and those methods
 * open URLs. Layout re-wraps the text to the screen width and sizes the scroll content to fit.
 */
using System.Collections.Generic;
using UnityEngine;

public class PageCredits : PageNav
{
    public override void Start()
    {
        // base.Start builds the bands, scroll container and back button that this page fills in.
        base.Start();

        _listContainers = new List<FSizedContainer>();

        string pseudoHtml = string.Empty;
        string style1 = "<style text-color='#CCCCCC'>";
        string style2 = "<style text-color='#FFFFFF'>";

        // An empty sprite of height bandSize pushes the text below the top band.
        pseudoHtml += "<fsprite src='empty' width='0' height='" + bandSize + "'/><br/>";
        pseudoHtml += style1;
        string fennetroButton = "<fslicebutton " + Config.htmlFSliceButtonsGenParamsWithoutSound + " label='Alex Martin' action='FenneTro' data='0'/>";
        string gartazaButton = "<fslicebutton " + Config.htmlFSliceButtonsGenParamsWithoutSound + " label='Sam Rivera' action='GartaZa' data='0'/>";
        pseudoHtml += "Game design : " + fennetroButton + " & " + gartazaButton + string.Empty;
        pseudoHtml += "<br/>";
        pseudoHtml += "Graphics design : " + gartazaButton + string.Empty;
        pseudoHtml += "<br/>";
        pseudoHtml += "Programmation : " + fennetroButton + string.Empty;
        pseudoHtml += "<br/>";
        pseudoHtml += "<br/>";
        pseudoHtml += "Thanks to all testers, friends and familly for their support.";
        pseudoHtml += "<br/>";
        pseudoHtml += "Powered by " + style2 +"Futile</style>, " + style2 + "TexturePacker</style> and " + style2 + "Unity3D</style>.";
        pseudoHtml += "<br/>";
        pseudoHtml += "<fslicebutton " + Config.htmlFSliceButtonsGenParamsWithoutSound + " label='Rate the game' action='Rate' data='0'/>";
        pseudoHtml += "<br/>Contact<br/>";
        pseudoHtml += "<fslicebutton " + Config.htmlFSliceButtonsGenParamsWithoutSound + " label='Twitter' action='Twitter' data='0'/> ";
        pseudoHtml += "<fslicebutton " + Config.htmlFSliceButtonsGenParamsWithoutSound + " label='Facebook' action='Facebook' data='0'/> ";
        pseudoHtml += "<fslicebutton " + Config.htmlFSliceButtonsGenParamsWithoutSound + " label='Email' action='Email' data='0'/> " +
            "<fslicebutton " + Config.htmlFSliceButtonsGenParamsWithoutSound + " label='Newsletter' action='SubscribeNewsletter' data='0'/>";
        pseudoHtml += "<br/><br/>V" + Application.version;
        pseudoHtml += "</style>";
        // The text wraps at screen width minus 20, and Layout applies the same width when the
        // screen changes. This page is the target for the button actions.
        _pseudoHtml = new FPseudoHtmlText("helvetica48", pseudoHtml, Config.pseudoHtmlTextParams, _listContainers, Futile.screen.width - 20.0f, PseudoHtmlTextAlign.Left, 1, this);
        _scrollContainer.contentContainer.AddChild(_pseudoHtml);

       _title.text = "Credits";

       Main.PageEventLog("pagecredits_" + Main.GetLogPlayTime());
    }
    public void FenneTro(object o)
    {
        Application.OpenURL("http://twitter.com/example_developer");
    }
   public void GartaZa(object o)
    {
        Application.OpenURL("http://www.artist.example/");
    }
   public static string RateUrl(string forcePlatform = null)
   {
       // The first value is overwritten immediately, so the default query is platform=android. A
       // non-null forcePlatform replaces it with that value.
       string platformStr = "?platform=web";
       platformStr = "?platform=android";
       if (forcePlatform != null) platformStr = "?platform=" + forcePlatform;
       return "http://boneswiper.example/store.php" + platformStr;
   }
    public void Rate(object o)
    {
        Application.OpenURL(RateUrl());
    }
   public static string TwitterUrl()
   {
       return "https://twitter.com/boneswiper";
    }
    public void Twitter(object o)
    {
        Application.OpenURL(TwitterUrl());
    }
   public static string FacebookUrl()
   {
       return "https://www.facebook.com/ExampleGames";
    }
    public void Facebook(object o)
    {
        Application.OpenURL(FacebookUrl());
    }
    public void Email(object o)
    {
        Application.OpenURL("mailto:contact@games.example?Subject=BoneSwiper%20v" + 1 + "%20feedback");
    }
   public static string NewsletterUrl()
   {
       return "mailto:subscribe@games.example?Subject=Subscribe%20me%20BoneSwiper%20v" + 1 + string.Empty;
   }
    public static void SubscribeNewsletter(object o)
    {
        Application.OpenURL(NewsletterUrl());
    }
    /// <summary>
    /// Re-wraps the text for the current width before measuring it. The content height is the text
    /// height plus 20 plus bandSize, so the last line can scroll clear of the bottom band.
    /// </summary>
    public override bool Layout()
    {
        _pseudoHtml.SetMaxWidth(Futile.screen.width - 20.0f);
        _pseudoHtml.Layout();
        float top = bandSize;
        _scrollContainer.SetContentSize(Futile.screen.width, _pseudoHtml.height + 20.0f + top);
        // The text is shifted down by half the top band inside the content.
        _pseudoHtml.y = top*0.5f;

        base.Layout();

        return false;
    }
}
