/*
 * Builds a dialog widget from a prefab. OnCreate looks up its child buttons, texts and image once.
 * OnShow applies the DialogFragmentSetting passed as its first argument. Both buttons run the
 * matching optional callback from the setting and then ask the owning panel to hide this fragment.
 * An image named by an asset path is loaded through the app's resource manager when shown, and the
 * path is kept so that OnDestroy can unload it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogFragment : BaseFragment
{
    public Button backBtn;
    public Button centerBtn;
    public Text centerBtnTxt;
    public Text contentTxt;
    public Text titleTxt;
    public Image contentImg;

    public string contentImgAssetPath;

    public object payload;

    /// <summary>
    /// Prefab path this fragment reports to its base class; the child names looked up in OnCreate
    /// must exist under that prefab's root.
    /// </summary>
    public override string path
    {
        get
        {
            return "Prefabs/Widgets/DialogFragment";
        }
    }

    public override void OnCreate()
    {
        base.OnCreate();
        // Each lookup uses a fixed child name; a missing child makes Find return null, and the
        // GetComponent call then throws.
        this.backBtn = this.transform.Find("btn_back").GetComponent<Button>();
        this.centerBtn = this.transform.Find("btn").GetComponent<Button>();
        this.centerBtnTxt = this.transform.Find("btn/Text").GetComponent<Text>();
        this.contentTxt = this.transform.Find("txt_content").GetComponent<Text>();
        this.contentImg = this.transform.Find("img_content").GetComponent<Image>();
        this.titleTxt = this.transform.Find("txt_title").GetComponent<Text>();
    }

    public override void OnShow(params object[] args)
    {
        base.OnShow(args);

        // With no arguments, every widget keeps the values and listeners left by the previous
        // show.
        if (args.Length > 0)
        {
            var setting = args[0] as DialogFragmentSetting;

            this.centerBtn.gameObject.SetActive(setting.centerBtnActive);
            // Listeners are cleared before new ones are added so that, if OnShow runs again,
            // callbacks from an earlier setting do not also fire.
            this.centerBtn.onClick.RemoveAllListeners();
            this.centerBtn.onClick.AddListener(() =>
            {
                if (setting.centerOnClick != null)
                {
                    setting.centerOnClick();
                }

                this.panel.HideFragment(this);
            });

            this.backBtn.onClick.RemoveAllListeners();
            this.backBtn.onClick.AddListener(() =>
            {
                if (setting.backOnClick != null)
                {
                    setting.backOnClick();
                }

                this.panel.HideFragment(this);
            });

            this.centerBtnTxt.text = setting.centerBtnTxt;

            this.contentTxt.gameObject.SetActive(setting.contextTxtActive);
            this.contentTxt.text = setting.contentTxt;

            // A null or empty path leaves the previous sprite and the stored path as they were;
            // visibility of the image is still taken from the setting below.
            if (!string.IsNullOrEmpty(setting.contentImgAssetPath))
            {
                this.contentImg.sprite = App.Ins.ResMgr.Load(setting.contentImgAssetPath, typeof(Sprite)) as Sprite;
                this.contentImg.SetNativeSize();
                this.contentImgAssetPath = setting.contentImgAssetPath;
            }

            this.contentImg.gameObject.SetActive(setting.contentImgActive);

            this.titleTxt.text = setting.titleTxt;

            this.payload = setting.payload;
        }
    }

    public override void OnHide()
    {
        base.OnHide();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // Unloading happens only when a path was stored by OnShow, and the field is cleared
        // afterwards so a second call does nothing.
        if (!string.IsNullOrEmpty(this.contentImgAssetPath))
        {
            App.Ins.ResMgr.Unload(this.contentImgAssetPath);
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            this.contentImgAssetPath = null;
        }
    }
}
