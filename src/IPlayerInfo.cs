/*
 * Holds one tracked user's skeleton and derives motion data from it. Each frame the manager calls
 * SetSkeletons, then CalcJointsSpeed, then CalcLimbsAngular, then FixNeedPos, and each later step
 * reads what the earlier steps wrote. Speeds come from timed position windows per joint, and limb
 * angles come from pairs of joints. FixNeedPos keeps running means of reference positions while
 * the user stands straight and still. The Get methods copy values from the skeleton array into
 * arrays that are reused between calls.
 */
using System;
using System.Collections.Generic;
using HjStream;
using UnityEngine;
public class IPlayerInfo
{
	/// <summary>
	/// Sizes every per-joint array. SetSkeletons reads this many entries from the frame's arrays.
	/// </summary>
	private const int TOTAL_JOINTS = 20;

	private const int USER_NUM = 10;

	private int userId;

	private bool playerTracked;

	private bool isOrigFixRec;

	private ImiSkeletonTrackingState trackingState;

	private JointInfo jointInfo = default(JointInfo);

	private Vector3 playerPosition;

	private Vector3 playerGround;

	private Vector3[] playerLimbsAngular;

	private ImiSkeleton[] skeletons;

	private Vector3[] normalizedSkeletonPos;

	private Vector3[] playerJointsPos;

	private Vector3[] playerJointsSpeed;

	private Quaternion[] playerJointsOri;

	private bool[] playerJointsTracked;

	/// <summary>
	/// For each joint these lists hold the last two positions, their timestamps, and up to
	/// speedFrameLimit displacement-and-time samples, all used by CalcJointsSpeed.
	/// </summary>
	private List<Vector3>[] distanceDatas;

	private List<Vector4>[] speedDatas;

	private List<DateTime>[] timeDatas;

	private Vector3 mLastPlayerPos = new Vector3(0f, 0f, 0f);

	/// <summary>
	/// The number of displacement samples summed into one speed value; see CalcJointsSpeed.
	/// </summary>
	public int speedFrameLimit = 5;

	/// <summary>
	/// The game time of the last SetPlayerPosition call, which GetIsLostTime reads.
	/// </summary>
	private float lastTime;

	private int confidenceP = 0;

	/// <summary>
	/// A ring buffer of the last 100 standStraight results, with confidenceP pointing at the next
	/// slot to write.
	/// </summary>
	private bool[] confidenceArr = new bool[100];

	private bool isMirror = true;

	public IPlayerInfo()
	{
		userId = 0;
		playerTracked = false;
		isOrigFixRec = false;
		trackingState = ImiSkeletonTrackingState.IMI_SKELETON_TRACKING_STATE_ORIGINAL_NONE;
		jointInfo.fixPosZ = 0f;
		jointInfo.fixHipPosY = 0f;
		jointInfo.fixLeftKneePosY = 0f;
		jointInfo.fixRightKneePosY = 0f;
		jointInfo.fixFrameCount = 0L;
		playerPosition = default(Vector3);
		playerGround = default(Vector3);
		playerLimbsAngular = new Vector3[(int)Limb.Count];
		for (int j = 0; j < (int)Limb.Count; j++)
		{
			// The value (-1,-1,-1) marks a limb angle that was not computed. It is the same value
			// CalcLimbAngular returns when a joint is untracked.
			playerLimbsAngular[j] = new Vector3(-1f, -1f, -1f);
		}
		normalizedSkeletonPos = new Vector3[TOTAL_JOINTS];
		playerJointsPos = new Vector3[TOTAL_JOINTS];
		playerJointsSpeed = new Vector3[TOTAL_JOINTS];
		playerJointsTracked = new bool[TOTAL_JOINTS];
		playerJointsOri = new Quaternion[TOTAL_JOINTS];
		skeletons = new ImiSkeleton[TOTAL_JOINTS];
		for (int i = 0; i < TOTAL_JOINTS; i++)
		{
			// Each slot's id matches its index. SetSkeletons assigns the ids again on every frame.
			skeletons[i].id = (ImiSkeleton.Index)i;
		}
		distanceDatas = new List<Vector3>[TOTAL_JOINTS];
		speedDatas = new List<Vector4>[TOTAL_JOINTS];
		timeDatas = new List<DateTime>[TOTAL_JOINTS];
		for (int k = 0; k < TOTAL_JOINTS; k++)
		{
			distanceDatas[k] = new List<Vector3>();
			speedDatas[k] = new List<Vector4>();
			timeDatas[k] = new List<DateTime>();
		}
		lastTime = Time.time;
	}

	public ImiSkeleton[] GetSkeletons()
	{
		return skeletons;
	}

	public void SetSkeletons(ImiSkeletonData userSkeletons)
	{
		for (int i = 0; i < TOTAL_JOINTS; i++)
		{
			skeletons[i].id = (ImiSkeleton.Index)i;
			skeletons[i].isTracked = userSkeletons.skeletonPositionTrackingState[i] == ImiSkeletonPositionTrackingState.IMI_SKELETON_POSITION_TRACKED;
			skeletons[i].jointTrackingState = userSkeletons.skeletonPositionTrackingState[i];
			skeletons[i].position.x = userSkeletons.skeletonPositions[i].x;
			// Flips y against the device height so that y grows upward; for example, height 480
			// and raw y 100 give 380. Every joint gets the fixed z of 1.8 instead of a z from the
			// frame.
			skeletons[i].position.y = App.Ins.Device.height - userSkeletons.skeletonPositions[i].y;
			skeletons[i].position.z = 1.8f;
			skeletons[i].positionV4.x = userSkeletons.skeletonPositions[i].x;
			skeletons[i].positionV4.y = App.Ins.Device.height - userSkeletons.skeletonPositions[i].y;
			skeletons[i].positionV4.z = 1.8f;
			skeletons[i].positionV4.w = userSkeletons.skeletonPositions[i].w;
		}
	}

	private Vector4 VecVector4(Vector3 v3, float seconds)
	{
		return new Vector4(v3.x, v3.y, v3.z, seconds);
	}

	private Vector4 CalcDisTime(List<Vector4> datas)
	{
		float sumX = 0f;
		float sumY = 0f;
		float sumZ = 0f;
		float sumW = 0f;
		for (int i = 0; i < datas.Count; i++)
		{
			sumX += datas[i].x;
			sumY += datas[i].y;
			sumZ += datas[i].z;
			sumW += datas[i].w;
		}
		return new Vector4(sumX, sumY, sumZ, sumW);
	}

	public void CalcJointsSpeed()
	{
		for (int i = 0; i < TOTAL_JOINTS; i++)
		{
			if (!skeletons[i].isTracked)
			{
				continue;
			}
			// Untracked joints are skipped and keep their last speed. A joint's first two tracked
			// frames only fill the position window.
			if (distanceDatas[i].Count < 2)
			{
				distanceDatas[i].Add(skeletons[i].position);
				timeDatas[i].Add(DateTime.Now);
				continue;
			}
			// The timestamps come from DateTime.Now, which is wall-clock time, not Unity's
			// Time.time.
			TimeSpan timeSpan = timeDatas[i][1] - timeDatas[i][0];
			// The delta is built from the stored pair before the newest position is appended, so
			// it lags one frame behind. Its w is the elapsed milliseconds divided by 100, so 33 ms
			// gives 0.33.
			Vector4 delta = VecVector4(distanceDatas[i][1] - distanceDatas[i][0], (float)(timeSpan.TotalMilliseconds / 100.0));
			distanceDatas[i].RemoveAt(0);
			distanceDatas[i].Add(skeletons[i].position);
			timeDatas[i].RemoveAt(0);
			timeDatas[i].Add(DateTime.Now);
			// The first five deltas only fill the list. With speedFrameLimit at 5, a joint's speed
			// is first written on its eighth tracked frame.
			if (speedDatas[i].Count < speedFrameLimit)
			{
				speedDatas[i].Add(delta);
				continue;
			}
			Vector4 sum = CalcDisTime(speedDatas[i]);
			// Summed displacement divided by summed time gives a speed in units per 100 ms. For
			// example, x displacements totalling 10 over w values totalling 5 (500 ms) give an x
			// speed of 2.
			skeletons[i].speed = new Vector3(sum.x / sum.w, sum.y / sum.w, sum.z / sum.w);
			speedDatas[i].RemoveAt(0);
			speedDatas[i].Add(delta);
		}
	}

	public bool[] GetPlayerJointsTracked()
	{
		for (int i = 0; i < skeletons.Length; i++)
		{
			playerJointsTracked[i] = skeletons[i].isTracked;
		}
		return playerJointsTracked;
	}

	/// <summary>
	/// The values are copied into one reused array, so each call overwrites the array an earlier
	/// caller received.
	/// </summary>
	public Vector3[] GetPlayerJointsPos()
	{
		for (int i = 0; i < skeletons.Length; i++)
		{
			playerJointsPos[i] = skeletons[i].position;
		}
		return playerJointsPos;
	}

	public Vector3[] GetPlayerJointsSpeed()
	{
		for (int i = 0; i < skeletons.Length; i++)
		{
			playerJointsSpeed[i] = skeletons[i].speed;
		}
		return playerJointsSpeed;
	}

	/// <summary>
	/// The matrix is converted directly. No joint data is used, and isMirror is the only stored
	/// state that affects the result.
	/// </summary>
	public Quaternion GetPlayerJointsOri(Matrix4x4 rotationMatrix)
	{
		return GetQuaternion(rotationMatrix);
	}

	internal void SetPlayerLimbsAngular(int limb, Vector3 angular)
	{
		// There is no range check, so a limb index at or above Limb.Count throws.
		playerLimbsAngular[limb] = angular;
	}

	public Vector3[] GetPlayerLimbsAngular()
	{
		return playerLimbsAngular;
	}

	internal void SetUserId(int id)
	{
		userId = id;
	}

	public int GetUserId()
	{
		return userId;
	}

	internal void SetPlayerTracked(bool tracked)
	{
		playerTracked = tracked;
	}

	public bool GetPlayerTracked()
	{
		return playerTracked;
	}

	internal void SetPlayerPosition(float x, float y, float z)
	{
		playerPosition.x = x;
		playerPosition.y = y;
		playerPosition.z = z;
		lastTime = Time.time;
	}

	public Vector3 GetPlayerPosition()
	{
		return playerPosition;
	}

	public void SetTrackingState(ImiSkeletonTrackingState trackingS)
	{
		trackingState = trackingS;
	}

	public ImiSkeletonTrackingState GetTrackingState()
	{
		return trackingState;
	}

	public void SetOrigFixRec(bool bOrigFixRec)
	{
		isOrigFixRec = bOrigFixRec;
	}

	public bool GetOrigFixRec()
	{
		return isOrigFixRec;
	}

	public void SetJointInfo(JointInfo jInfo)
	{
		jointInfo = jInfo;
	}

	public JointInfo GetJointInfo()
	{
		return jointInfo;
	}

	private bool standStraight()
	{
		// SetSkeletons gives every joint a z of 1.8, so the z difference here is 0. Limb angles 8
		// and 11 come from CalcLimbsAngular earlier in the same frame. When those angles are ±90,
		// the second alternative holds.
		bool straight = (skeletons[12].isTracked && skeletons[13].isTracked && skeletons[16].isTracked && skeletons[17].isTracked && Math.Abs(skeletons[12].position.z - skeletons[16].position.z) < 0.04f && playerLimbsAngular[8].y < 0f && playerLimbsAngular[11].y < 0f) || (Math.Abs(playerLimbsAngular[8].y) > 83f && Math.Abs(playerLimbsAngular[11].y) > 83f);
		confidenceArr[confidenceP++] = straight;
		if (confidenceP == 100)
		{
			confidenceP = 0;
		}
		// Counts the true results across all 100 slots. The buffer starts all false, so this needs
		// at least 91 passing calls before it returns true.
		int passed = 0;
		for (int i = 0; i < 100; i++)
		{
			if (confidenceArr[i])
			{
				passed++;
			}
		}
		return passed > 90;
	}

	private bool standStill()
	{
		// Reads playerJointsSpeed, the array that GetPlayerJointsSpeed fills, not
		// skeletons[0].speed.
		return skeletons[0].isTracked && Math.Abs(playerJointsSpeed[0].z) < 0.05f && Math.Abs(playerJointsSpeed[0].y) < 0.05f;
	}

	public void FixNeedPos()
	{
		if (!isOrigFixRec)
		{
			// The || chain short-circuits. standStraight runs, and records a sample, only when z
			// is above 1.2. standStill runs only after standStraight passes.
			if (!(playerPosition.z > 1.2f) || !standStraight() || !standStill())
			{
				return;
			}
			jointInfo.fixFrameCount++;
			isOrigFixRec = true;
			// Each value is a running mean: new = (old*(n-1)+sample)/n. When the count starts at
			// 0, as the constructor sets it, n becomes 1 and the mean equals the sample. Later, an
			// old mean of 2.0 with n now 3 and a sample of 2.3 gives (4.0+2.3)/3 = 2.1.
			jointInfo.fixPosZ = (jointInfo.fixPosZ * (jointInfo.fixFrameCount - 1) + playerPosition.z) / jointInfo.fixFrameCount;
			jointInfo.fixHipPosY = (jointInfo.fixHipPosY * (jointInfo.fixFrameCount - 1) + skeletons[0].position.y) / jointInfo.fixFrameCount;
			jointInfo.fixLeftKneePosY = (jointInfo.fixLeftKneePosY * (jointInfo.fixFrameCount - 1) + skeletons[13].position.y) / jointInfo.fixFrameCount;
			jointInfo.fixRightKneePosY = (jointInfo.fixRightKneePosY * (jointInfo.fixFrameCount - 1) + skeletons[17].position.y) / jointInfo.fixFrameCount;
		}
		else
		{
			// After more than 1000 samples, or when the user's z is more than 0.2 from the stored
			// mean, the count resets to 1 but the means are kept. The next qualifying sample then
			// weighs half against them.
			if (jointInfo.fixFrameCount > 1000 || Math.Abs(playerPosition.z - jointInfo.fixPosZ) > 0.2f)
			{
				jointInfo.fixFrameCount = 1L;
				return;
			}
			if (!(playerPosition.z > 1.2f) || !standStraight() || !standStill())
			{
				return;
			}
			jointInfo.fixFrameCount++;
			jointInfo.fixPosZ = (jointInfo.fixPosZ * (jointInfo.fixFrameCount - 1) + playerPosition.z) / jointInfo.fixFrameCount;
			jointInfo.fixHipPosY = (jointInfo.fixHipPosY * (jointInfo.fixFrameCount - 1) + skeletons[0].position.y) / jointInfo.fixFrameCount;
			jointInfo.fixLeftKneePosY = (jointInfo.fixLeftKneePosY * (jointInfo.fixFrameCount - 1) + skeletons[13].position.y) / jointInfo.fixFrameCount;
			jointInfo.fixRightKneePosY = (jointInfo.fixRightKneePosY * (jointInfo.fixFrameCount - 1) + skeletons[17].position.y) / jointInfo.fixFrameCount;
		}
	}

	private Vector3 CalcLimbAngular(int joint1, int joint2)
	{
		if (skeletons[joint1].isTracked && skeletons[joint2].isTracked)
		{
			// The angles are in degrees, since the factor is 180/π. x comes from dy/dx, z from
			// dx/dz and y from dy/dz. Math.Atan returns only -90 to 90, so opposite directions
			// give the same angle. With every z at 1.8, dz is 0, so y is ±90 when dy is nonzero
			// and NaN when dy is 0, and z behaves the same way with dx.
			float x = (float)(Math.Atan((skeletons[joint1].position.y - skeletons[joint2].position.y) / (skeletons[joint1].position.x - skeletons[joint2].position.x)) * 57.295779513082323);
			float z = (float)(Math.Atan((skeletons[joint1].position.x - skeletons[joint2].position.x) / (skeletons[joint1].position.z - skeletons[joint2].position.z)) * 57.295779513082323);
			float y = (float)(Math.Atan((skeletons[joint1].position.y - skeletons[joint2].position.y) / (skeletons[joint1].position.z - skeletons[joint2].position.z)) * 57.295779513082323);
			return new Vector3(x, y, z);
		}
		return new Vector3(-1f, -1f, -1f);
	}

	public void CalcLimbsAngular()
	{
		for (int i = 0; i < (int)Limb.Count; i++)
		{
			Vector3 angular = new Vector3(-1f, -1f, -1f);
			// Any Limb value not listed in the switch keeps (-1,-1,-1).
			switch ((Limb)i)
			{
			case Limb.Left_Forearm:
				angular = CalcLimbAngular(7, 5);
				break;
			case Limb.Left_Forearm_Wrist:
				angular = CalcLimbAngular(6, 5);
				break;
			case Limb.Left_Postbrachium:
				angular = CalcLimbAngular(5, 4);
				break;
			case Limb.Left_Calf:
				angular = CalcLimbAngular(15, 13);
				break;
			case Limb.Left_Calf_Ankle:
				angular = CalcLimbAngular(14, 13);
				break;
			case Limb.Left_Thigh:
				angular = CalcLimbAngular(13, 12);
				break;
			case Limb.Right_Forearm:
				angular = CalcLimbAngular(11, 9);
				break;
			case Limb.Right_Forearm_Wrist:
				angular = CalcLimbAngular(10, 9);
				break;
			case Limb.Right_Postbrachium:
				angular = CalcLimbAngular(9, 8);
				break;
			case Limb.Right_Calf:
				angular = CalcLimbAngular(19, 17);
				break;
			case Limb.Right_Calf_Ankle:
				angular = CalcLimbAngular(18, 17);
				break;
			case Limb.Right_Thigh:
				angular = CalcLimbAngular(17, 16);
				break;
			case Limb.Spine:
				angular = CalcLimbAngular(1, 2);
				break;
			}
			SetPlayerLimbsAngular(i, angular);
		}
	}

	private Quaternion GetQuaternion(Matrix4x4 jointMatrix4x4)
	{
		// Column 2 of the matrix is used as forward and column 1 as up. isMirror is private,
		// initialized to true and never reassigned in this class, so the first branch is the one
		// taken.
		Vector4 forward = jointMatrix4x4.GetColumn(2);
		Vector4 upwards = jointMatrix4x4.GetColumn(1);
		if (isMirror)
		{
			forward.y = -forward.y;
			upwards.x = -upwards.x;
			upwards.z = -upwards.z;
		}
		else
		{
			forward.x = -forward.x;
			forward.y = -forward.y;
			upwards.z = -upwards.z;
		}
		// Axes that are NaN, infinite, too large or zero fall back to the identity rotation
		// instead of being passed to LookRotation.
		if (!IsLegal(forward) || !IsLegal(upwards) || forward == Vector4.zero || upwards == Vector4.zero)
		{
			return Quaternion.identity;
		}
		return Quaternion.LookRotation(forward, upwards);
	}

	public static bool IsLegal(Vector4 v)
	{
		if (float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z) || float.IsNaN(v.w))
		{
			return false;
		}
		if (float.IsInfinity(v.x) || float.IsInfinity(v.y) || float.IsInfinity(v.z) || float.IsInfinity(v.w))
		{
			return false;
		}
		// Besides NaN and infinity, any component beyond ±100000 is rejected.
		if (v.x > 100000f || v.y > 100000f || v.z > 100000f || v.w > 100000f)
		{
			return false;
		}
		if (v.x < -100000f || v.y < -100000f || v.z < -100000f || v.w < -100000f)
		{
			return false;
		}
		return true;
	}

	public bool GetIsLostTime()
	{
		// Returns true once more than one second of game time has passed since the last
		// SetPlayerPosition call, or since construction if it was never called.
		if (Time.time - lastTime > 1f)
		{
			return true;
		}
		return false;
	}
}
