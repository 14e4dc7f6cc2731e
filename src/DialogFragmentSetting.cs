/*
 * Fluent builder for dialog contents: each Set method fills fields and returns the same instance
 * so calls chain, and Show passes the finished object to the panel for DialogFragment.OnShow to
 * read. The center-button, content-text and content-image setters also turn on the matching
 * visibility flag. Fields that are never set keep their defaults, so those parts of the dialog
 * stay hidden.
 */
using UnityEngine;

public class DialogFragmentSetting
{
    public System.Action centerOnClick;
    public System.Action backOnClick;

    public string centerBtnTxt;
    public string titleTxt;
    public string contentTxt;

    public bool centerBtnActive;
    public bool contextTxtActive;
    public bool contentImgActive;

    public string contentImgAssetPath;

    public object payload;

    public BaseFragment Show(BasePanel panel, GameObject parent)
    {
        // This object becomes the only show argument; DialogFragment.OnShow casts args[0] back to
        // this type.
        return panel.ShowFragment<DialogFragment>(parent, this);
    }

    /// <summary>
    /// No visibility flag is set here, because OnShow never toggles the back button.
    /// </summary>
    public DialogFragmentSetting SetBackButton(System.Action onClick)
    {
        this.backOnClick = onClick;
        return this;
    }

    public DialogFragmentSetting SetCenterButton(string text, System.Action onClick)
    {
        this.centerOnClick = onClick;
        this.centerBtnTxt = text;
        // Giving the button a callback also makes it visible; a null onClick still shows it, and a
        // click then only hides the dialog.
        this.centerBtnActive = true;
        return this;
    }
    public DialogFragmentSetting SetContentText(string text)
    {
        this.contentTxt = text;
        this.contextTxtActive = true;
        return this;
    }

    public DialogFragmentSetting SetContentImage(string assetPath)
    {
        this.contentImgAssetPath = assetPath;
        this.contentImgActive = true;
        return this;
    }

    public DialogFragmentSetting SetTitleText(string text)
    {
        this.titleTxt = text;
        return this;
    }

    public DialogFragmentSetting SetPayload(object payload)
    {
        this.payload = payload;
        return this;
    }
}
