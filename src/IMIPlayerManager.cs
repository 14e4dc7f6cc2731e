/*
 * Turns depth-device skeleton frames into one IPlayerInfo record per user. Init subscribes
 * SetSkeletonFrame to the device's frame event, and that handler only stores the newest frame.
 * Start queues the Update coroutine on the dispatcher. On each tick the coroutine folds the stored
 * frame into a dictionary keyed by tracking ID, and callers read the results through the getters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HjStream;
using UnityEngine;
public class IMIPlayerManager
{
		private Task task;

		private StreamData m_LatestSkeletonFrame;

		/// <summary>
		/// Keyed by the device's tracking ID. A user is added the first time that ID is tracked,
		/// and no code in this class removes entries.
		/// </summary>
		private Dictionary<int, IPlayerInfo> m_PlayerInfos = new Dictionary<int, IPlayerInfo>();

		public void Init()
		{
			App.Ins.Device.FrameDepthEvent += SetSkeletonFrame;
		}

		public void Start()
		{
			if (task == null)
			{
				// The null check stops a second Start from queuing a second coroutine. Stop sets
				// task back to null, so a later Start queues a fresh one.
				task = App.Ins.Mono.Call(Update());
			}
		}

		public void Stop()
		{
			if (task != null)
			{
				task.Stop();
			}
			task = null;
		}

		public IEnumerator Update()
		{
			while (true)
			{
				if (m_LatestSkeletonFrame != null)
				{
					ImiSkeletonData[] skeletonData = m_LatestSkeletonFrame.skeletonFrame.skeletonData;
					foreach (ImiSkeletonData userinfo in skeletonData)
					{
						if (userinfo.trackingState == ImiSkeletonTrackingState.IMI_SKELETON_TRACKING_STATE_TRACKED)
						{
							IPlayerInfo playerInfo;
							int trackingID = userinfo.trackingID;
							IPlayerInfo value = null;
							if (!m_PlayerInfos.TryGetValue(trackingID, out value))
							{
								playerInfo = new IPlayerInfo();
								playerInfo.SetUserId(trackingID);
								m_PlayerInfos.Add(trackingID, playerInfo);
							}
							else
							{
								playerInfo = value;
							}
							playerInfo.SetPlayerTracked(tracked: true);
							playerInfo.SetTrackingState(userinfo.trackingState);
							playerInfo.SetPlayerPosition(userinfo.position.x, userinfo.position.y, userinfo.position.z);
							// The order matters. Positions are set first because the speed and
							// angle steps read them, and FixNeedPos reads the limb angles computed
							// on the line just before it.
							playerInfo.SetSkeletons(userinfo);
							playerInfo.CalcJointsSpeed();
							playerInfo.CalcLimbsAngular();
							playerInfo.FixNeedPos();
						}
					}
					// Clearing the field marks the frame as used, so it is processed only once. If
					// several frames arrive between two ticks, only the last one is processed.
					m_LatestSkeletonFrame = null;
				}
				yield return null;
			}
		}

		public void SetSkeletonFrame(StreamData frame)
		{
			m_LatestSkeletonFrame = frame;
		}

		public Dictionary<int, IPlayerInfo> GetAllPlayerInfo()
		{
			return m_PlayerInfos;
		}

		public IPlayerInfo GetPlayerInfoByID(int id)
		{
			if (m_PlayerInfos == null || m_PlayerInfos.Count <= 0)
			{
				return null;
			}
			if (m_PlayerInfos.ContainsKey(id))
			{
				return m_PlayerInfos[id];
			}
			return null;
		}

		public int GetPlayerCount()
		{
			return m_PlayerInfos?.Count ?? 0;
		}
}
