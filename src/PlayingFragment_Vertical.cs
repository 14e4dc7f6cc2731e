/*
 * Portrait variant of the playing menu: it loads the _V prefab and hides the side at (0, 340).
 * Content stays upright for rotation 0 and turns 180 degrees for rotation 2, and other values keep
 * the last angle.
 */
using UnityEngine;
public class PlayingFragment_Vertical : PlayingFragment
{
	public override string path
	{
		get
		{
			return "Prefabs/Widgets/PlayingFragment_V";
		}
	}
	public override void OnCreate()
	{
		base.OnCreate();
		sideHidePos = new Vector2(0, 340);
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		switch (App.Ins.Orientation.rotation)
		{
			case 0:
				content.transform.localEulerAngles = new Vector3(0, 0, 0);
				break;
			case 2:
				content.transform.localEulerAngles = new Vector3(0, 0, 180);
				break;
			default:
				break;
		}
	}

}
