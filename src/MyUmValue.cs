/// <summary>
/// Holds string constants in Chinese that label screens, the help and photo buttons, connection
/// results, network status, the confirm and back buttons of several check dialogs and of a restart
/// dialog, the update choices, and the start and stop recording buttons. All are compile-time
/// constants, so their text is copied into any code that uses them when that code is compiled.
/// </summary>
public class MyUmValue
{
    public const string DownloadPanel = "更新界面";
    public const string MainPanel = "主界面";
    public const string PlayingPanel = "游戏界面";

    public const string HelpButton = "帮助按钮";
    public const string PhotoButton = "相册按钮";

    // 开机连接售货机成功
    public const string TVKPConnectSuccess = "连接成功";
    // 开机连接售货机未连接
    public const string TVKPConnectFailure = "连接失败";

    public const string WIFIConnect = "已连接";
    public const string WIFINotConnect = "未连接";

    // 点击连接按钮
    public const string TVKPConnectButton = "连接按钮";

    // 检测是否打开热舞对话框
    public const string CheckTVKPOpenSureButton = "检测热舞是否打开对话框确认按钮";
    public const string CheckTVKPOpenBackButton = "检测热舞是否打开对话框返回按钮";

    // 检测无线网名对话框
    public const string CheckWIFINameSureButton = "检测无线网名对话框确认按钮";
    public const string CheckWIFINameBackButton = "检测无线网名对话框返回按钮";

    // 检测是否插网线对话框
    public const string CheckNetLinePlugSureButton = "检测是否插网线对话框确认按钮";
    public const string CheckNetLinePlugBackButton = "检测是否插网线对话框返回按钮";

    // 重启对话框
    public const string RestartSureButton = "重启对话框确认按钮";
    public const string RestartBackButton = "重启对话框返回按钮";

    // 更新面板按钮
    public const string SelectUpdate = "选择更新";
    public const string SkipUpdate = "跳过更新";
    public const string InstallUpdate = "安装更新";

    // 录制按钮
    public const string StartRecordButton = "开始录制按钮";
    public const string StopRecordButton = "结束录制按钮";
}
