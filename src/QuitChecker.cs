/*
 * Quits once Escape is released twice within three seconds. The first release, or a release after
 * a longer gap, shows a toast and restarts the three-second window.
 */
using UnityEngine;

public class QuitChecker : BaseService
{
    private float? lastTime;

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (lastTime == null || Time.time - lastTime.Value > 3)
            {
                App.Ins.ToastMgr.Show("再按一次退出程序");
                lastTime = Time.time;
            }
            else
            {
                App.Ins.Phone.Quit();
            }
        }
    }
}
