/*
 * Shows a popup with up to three buttons, a title and a description, all configured from an
 * AlertPanelSetting passed as the first show argument. OnCreate caches the child widgets under
 * "bg". OnShow wires the buttons, fills the text and sets the starting rotation of the "bg"
 * object. OnUpdate then reapplies that rotation each frame from the stored direction and the
 * current App.Ins.Orientation.rotation. Any button click runs its callback and then destroys the
 * panel through the panel manager.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// 提示框界面
/// </summary>
public class AlertPanel : BasePanel
{
    public override PanelLevel level { get { return PanelLevel.Popup; } }
    public override string path { get { return "Prefabs/Panels/AlertPanel"; } }
    public Button leftBtn;
    public Button centerBtn;
    public Button rightBtn;

    public Text leftTxt;
    public Text centerTxt;
    public Text rightTxt;

    public Text titleTxt;
    public Text descTxt;

    /// <summary>
    /// The "bg" object. Rotating it turns the whole dialog without touching the panel's root
    /// transform.
    /// </summary>
    public GameObject content;
    /// <summary>
    /// Copied from the setting at the end of OnShow, and read every frame by OnUpdate.
    /// </summary>
    public AlertPanelDirection direction;

    public override void OnCreate()
    {
        base.OnCreate();
        leftBtn = transform.Find("bg/btn_left").GetComponent<Button>();
        centerBtn = transform.Find("bg/btn_center").GetComponent<Button>();
        rightBtn = transform.Find("bg/btn_right").GetComponent<Button>();

        leftTxt = transform.Find("bg/btn_left/Text").GetComponent<Text>();
        centerTxt = transform.Find("bg/btn_center/Text").GetComponent<Text>();
        rightTxt = transform.Find("bg/btn_right/Text").GetComponent<Text>();

        titleTxt = transform.Find("bg/txt_title").GetComponent<Text>();
        descTxt = transform.Find("bg/txt_desc").GetComponent<Text>();
        content = transform.Find("bg").gameObject;
    }

    public override void OnUpdate()
    {
        // Rotation values map to Z angles as 0 to 0, 1 to 90, 2 to 180 and 3 to -90. Vertical
        // reacts only to 0 and 2, and Horizontal only to 1 and 3, so for the other values the
        // dialog keeps the angle it last had. Top always pins it upright.
        switch (this.direction)
        {
            case AlertPanelDirection.Auto:
                switch (App.Ins.Orientation.rotation)
                {
                    case 0:
                        this.content.transform.localEulerAngles = new Vector3(0, 0, 0);
                        break;
                    case 1:
                        this.content.transform.localEulerAngles = new Vector3(0, 0, 90);
                        break;
                    case 2:
                        this.content.transform.localEulerAngles = new Vector3(0, 0, 180);
                        break;
                    case 3:
                        this.content.transform.localEulerAngles = new Vector3(0, 0, -90);
                        break;
                }
                break;
            case AlertPanelDirection.Vertical:
                switch (App.Ins.Orientation.rotation)
                {
                    case 0:
                        this.content.transform.localEulerAngles = new Vector3(0, 0, 0);
                        break;
                    case 2:
                        this.content.transform.localEulerAngles = new Vector3(0, 0, 180);
                        break;
                }
                break;
            case AlertPanelDirection.Horizontal:
                switch (App.Ins.Orientation.rotation)
                {
                    case 1:
                        this.content.transform.localEulerAngles = new Vector3(0, 0, 90);
                        break;
                    case 3:
                        this.content.transform.localEulerAngles = new Vector3(0, 0, -90);
                        break;
                }
                break;
            case AlertPanelDirection.Top:
                this.content.transform.localEulerAngles = new Vector3(0, 0, 0);
                break;
        }
    }

    public override void OnShow(params object[] args)
    {
        base.OnShow(args);
        // The first argument must be an AlertPanelSetting. Any other value makes the cast null,
        // and the next line then throws a NullReferenceException.
        AlertPanelSetting setting = args[0] as AlertPanelSetting;

        //左按钮
        leftBtn.gameObject.SetActive(setting.leftActive);
        // Clearing listeners first keeps a single handler per button if OnShow runs again on the
        // same instance.
        leftBtn.onClick.RemoveAllListeners();
        leftBtn.onClick.AddListener(() =>
        {
            // A null callback is skipped, so a button set with no action still closes the dialog.
            // The callback runs before Destroy, so it can open another panel while this one still
            // exists.
            if (setting.leftOnClick != null) setting.leftOnClick();
            App.Ins.PanelMgr.Destroy(this);
        });

        //中按钮
        centerBtn.gameObject.SetActive(setting.centerActive);
        centerBtn.onClick.RemoveAllListeners();
        centerBtn.onClick.AddListener(() =>
        {
            if (setting.centerOnClick != null) setting.centerOnClick();
            App.Ins.PanelMgr.Destroy(this);
        });
        //右按钮
        rightBtn.gameObject.SetActive(setting.rightActive);
        rightBtn.onClick.RemoveAllListeners();
        rightBtn.onClick.AddListener(() =>
        {
            if (setting.rightOnClick != null) setting.rightOnClick();
            App.Ins.PanelMgr.Destroy(this);
        });

        leftTxt.text = setting.leftText;
        centerTxt.text = setting.centerText;
        rightTxt.text = setting.rightText;
        titleTxt.text = setting.titleText;
        // The title and the description are hidden when their text is null or empty. For example,
        // a setting built only with SetDescribe shows no title row.
        titleTxt.gameObject.SetActive(!string.IsNullOrEmpty(setting.titleText));
        descTxt.text = setting.descText;
        descTxt.alignment = setting.descAnchor;
        descTxt.gameObject.SetActive(!string.IsNullOrEmpty(setting.descText));

        // Uses the same mapping as OnUpdate, applied at once so the dialog is oriented correctly
        // before the first update call.
        switch (setting.direction)
        {
            case AlertPanelDirection.Auto:
                switch (App.Ins.Orientation.rotation)
                {
                    case 0:
                        this.content.transform.localEulerAngles = new Vector3(0, 0, 0);
                        break;
                    case 1:
                        this.content.transform.localEulerAngles = new Vector3(0, 0, 90);
                        break;
                    case 2:
                        this.content.transform.localEulerAngles = new Vector3(0, 0, 180);
                        break;
                    case 3:
                        this.content.transform.localEulerAngles = new Vector3(0, 0, -90);
                        break;
                }
                break;
            case AlertPanelDirection.Vertical:
                switch (App.Ins.Orientation.rotation)
                {
                    case 0:
                        this.content.transform.localEulerAngles = new Vector3(0, 0, 0);
                        break;
                    case 2:
                        this.content.transform.localEulerAngles = new Vector3(0, 0, 180);
                        break;
                }
                break;
            case AlertPanelDirection.Horizontal:
                switch (App.Ins.Orientation.rotation)
                {
                    case 1:
                        this.content.transform.localEulerAngles = new Vector3(0, 0, 90);
                        break;
                    case 3:
                        this.content.transform.localEulerAngles = new Vector3(0, 0, -90);
                        break;
                }
                break;
            case AlertPanelDirection.Top:
                this.content.transform.localEulerAngles = new Vector3(0, 0, 0);
                break;

        }
        // Stored after the starting rotation so that OnUpdate keeps following orientation changes
        // with the same rule.
        this.direction = setting.direction;
    }
}
