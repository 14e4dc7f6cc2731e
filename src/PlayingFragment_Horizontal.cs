/*
 * Landscape variant of the playing menu: it loads the _H prefab and hides the side at (0, 360).
 * Content turns 180 degrees for rotation 1 and back to 0 for rotation 3, and other values keep the
 * last angle.
 */
using UnityEngine;
public class PlayingFragment_Horizontal : PlayingFragment
{
	public override string path
	{
		get
		{
			return "Prefabs/Widgets/PlayingFragment_H";
		}
	}
	public override void OnCreate()
	{
		base.OnCreate();
		sideHidePos = new Vector2(0,360);
	}
	public override void OnUpdate()
	{
		base.OnUpdate();

		switch (App.Ins.Orientation.rotation)
		{
			case 1:
				content.transform.localEulerAngles = new Vector3(0, 0, 180);
				break;
			case 3:
				content.transform.localEulerAngles = new Vector3(0, 0, 0);
				break;
			default:
				break;
		}
		
	}
	
}
