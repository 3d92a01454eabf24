/*
 * Turns a serialized WebLink, a link type plus a handle or address, into a labelled button with a
 * type icon and a target address. Start applies the inspector default when its link is non-empty.
 * SetWebLink builds the label, address and icon for each type. OnClick opens the store address
 * directly and routes every other type through the external link panel.
 */
using System;
using UnityEngine;

[Serializable]
public class WebLink
{
    public WebLinkType type;

    public string link;
}

public class UIWebLinkLabelButton : UIButton
{
    public WebLink m_defaultLink;

    public UnityEngine.Sprite m_webLinkSprite;

    public UnityEngine.Sprite m_twitterLinkSprite;

    public UnityEngine.Sprite m_instagramLinkSprite;

    public UnityEngine.Sprite m_facebookLinkSprite;

    public UnityEngine.Sprite m_linkedInLinkSprite;

    public UIImage m_linkTypeImage;

    public string m_storeLinkAddress = string.Empty;

    private WebLinkType m_linkType;

    private string m_webAddress = string.Empty;

    protected override void Start()
    {
        base.Start();
        // An empty default link leaves the button as authored.
        if (this.m_defaultLink.link != string.Empty)
        {
            this.SetWebLink(this.m_defaultLink);
        }
    }

    public void SetWebLink(WebLink link)
    {
        // The type is stored before the branch, so a type with no case here still changes
        // OnClick's routing while the label, address and icon keep their old values.
        this.m_linkType = link.type;
        WebLinkType type = link.type;
        if (type == WebLinkType.none)
        {
            this.m_buttonLabel.SetText(link.link);
            this.m_webAddress = link.link;
            this.m_linkTypeImage.SetVisible(false);
        }
        else if (type == WebLinkType.website)
        {
            this.m_buttonLabel.SetText(link.link);
            this.m_webAddress = "http://" + link.link;
            this.m_linkTypeImage.SetImage(this.m_webLinkSprite);
            this.m_linkTypeImage.SetVisible(true);
        }
        else if (type == WebLinkType.twitter)
        {
            // Social handles get an "@" on the label, while the address is the site's profile URL
            // with the handle appended.
            this.m_buttonLabel.SetText("@" + link.link);
            this.m_webAddress = "http://www.twitter.com/" + link.link;
            this.m_linkTypeImage.SetImage(this.m_twitterLinkSprite);
            this.m_linkTypeImage.SetVisible(true);
        }
        else if (type == WebLinkType.instagram)
        {
            this.m_buttonLabel.SetText("@" + link.link);
            this.m_webAddress = "http://www.instagram.com/" + link.link;
            this.m_linkTypeImage.SetImage(this.m_instagramLinkSprite);
            this.m_linkTypeImage.SetVisible(true);
        }
        else if (type == WebLinkType.facebook)
        {
            this.m_buttonLabel.SetText(link.link);
            this.m_webAddress = "www.facebook.com/" + link.link;
            this.m_linkTypeImage.SetImage(this.m_facebookLinkSprite);
            this.m_linkTypeImage.SetVisible(true);
        }
        else if (type == WebLinkType.linkedin)
        {
            this.m_buttonLabel.SetText(link.link);
            this.m_webAddress = "www.linkedin.com/in/" + link.link;
            this.m_linkTypeImage.SetImage(this.m_linkedInLinkSprite);
            this.m_linkTypeImage.SetVisible(true);
        }
        else if (type == WebLinkType.storePage)
        {
            this.m_buttonLabel.SetText(link.link);
            // Store links show link.link as the label but always target m_storeLinkAddress.
            this.m_webAddress = this.m_storeLinkAddress;
            this.m_linkTypeImage.SetVisible(false);
        }
    }

    public void OnClick()
    {
        // The store page opens directly; any other address goes through the external link popup
        // first.
        if (this.m_linkType != WebLinkType.storePage)
        {
            UISystem.Get().m_externalLinkPanel.PopUpExternalLinkPanel(this.m_webAddress);
        }
        else
        {
            UnityEngine.Application.OpenURL(this.m_webAddress);
        }
    }
}
