/*
 * Turns the output of a native skeleton library into a two-slot skeleton frame, refreshed on each
 * pass of a coroutine that Start hands to App.Ins.Mono.Call and that Stop halts. Each pass reads
 * the person count and frame size from the native side. When someone is present,
 * getKeyPointsFromNative copies 14 image points per person from one float buffer into reusable
 * PoseKeyPoint objects, and Update maps them onto 20 joint slots, derives two centre joints and
 * publishes the frame. Slots beyond the current count are cleared with clearSkeletonData, and
 * every slot is cleared after 100 empty passes in a row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using UnityEngine;
using HjStream;

/// <summary>
/// Polls the native skeleton library once per frame and turns up to MAX_PERSON_NUM people into a
/// StreamData that holds 20 joints per person. The result goes to FrameDepthEvent and
/// m_LatestStreamData.
/// </summary>
public class ImiDecive
{
    /// <summary>
    /// Width, height, orientation and skeleton count are each queried once per pass of Update,
    /// before any point data is read.
    /// </summary>
    [DllImport("native-lib-kw")]
    public static extern int getWidth();
    [DllImport("native-lib-kw")]
    public static extern int getHeight();
    /// <summary>
    /// The native export is named getOrientation, and EntryPoint binds it to this C# name, so
    /// renaming the export breaks the lookup.
    /// </summary>
    [DllImport("native-lib-kw", EntryPoint = "getOrientation")]
    public static extern int getRotation();
    [DllImport("native-lib-kw")]
    public static extern int getSkeletonNum();

    /// <summary>
    /// Takes a reference to the first float of a caller-owned buffer, which the native side fills
    /// in place; the buffer must already have room for every person written, 28 floats each.
    /// </summary>
    [DllImport("native-lib-kw")]
    public static extern void getData(ref float pData);

    /// <summary>
    /// Built once on the first pass of Update and then updated field by field on every later pass.
    /// </summary>
    public StreamData streamData;
    /// <summary>
    /// Guards the one-time build of streamData; Stop and Start leave it set, so a restarted loop
    /// keeps the existing slots and their contents.
    /// </summary>
    public bool firstInit = false;
    /// <summary>
    /// Created lazily with MAX_PERSON_NUM entries on the first pass that sees anyone; entries are
    /// overwritten rather than replaced, and entries past the current count keep old values that
    /// Update does not read.
    /// </summary>
    public List<PoseKeyPoint> keypoints;

    /// <summary>
    /// 14 points per person, each stored as x then y, gives 28 floats; with MAX_PERSON_NUM at 2 the
    /// buffer holds 56 floats and person 1 starts at offset 28.
    /// </summary>
    public const int POINTSXY_NUM = 28;
    public const int MAX_PERSON_NUM = 2;
    public float[] pointsArray = new float[POINTSXY_NUM * MAX_PERSON_NUM];

    /// <summary>
    /// Counts consecutive passes with no skeleton; it goes back to 0 whenever someone is seen or
    /// once the slots are cleared at 100.
    /// </summary>
    public int missCount = 0;

    public int width = 0;
    public int height = 0;
    public int rotation = 0;
    public int skeletonNum = 0;

    /// <summary>
    /// Handle to the running loop; null means no loop was started or Stop has been called since.
    /// </summary>
    Task task;

    /// <summary>
    /// Raised only on passes that saw at least one skeleton; passes with nobody present raise
    /// nothing, even the pass that clears the slots.
    /// </summary>
    public event Action<StreamData> FrameDepthEvent;

    public void Start()
    {
        // A non-null task means a loop was started and not stopped, so a second Start does nothing
        // rather than running two loops.
        if (task == null)
        {
            task = App.Ins.Mono.Call(Update());
        }
    }

    public void Stop()
    {
        // The handle is cleared even when there was none, so the next Start can launch a fresh
        // loop.
        if (task != null)
        {
            task.Stop();
        }
        task = null;
    }
    
    public IEnumerator Update()
    {
        // Runs until the task is stopped, and each iteration reads one native snapshot before
        // yielding.
        while (true)
        {
            // Every slot starts empty: trackingID -1, NotTracked, and 20 positions with NotTracked
            // states; clearSkeletonData later restores exactly this state.
            if (!firstInit)
            {
                streamData = new StreamData();
                streamData.skeletonFrame = new ImiSkeletonFrame();

                streamData.skeletonFrame.skeletonData = new ImiSkeletonData[MAX_PERSON_NUM];
                for(int i = 0; i < MAX_PERSON_NUM; ++i)
                {
                    streamData.skeletonFrame.skeletonData[i].skeletonPositions = new ImiVector4[20];
                    streamData.skeletonFrame.skeletonData[i].trackingID = -1;
                    streamData.skeletonFrame.skeletonData[i].trackingState = ImiSkeletonTrackingState.NotTracked;
                    streamData.skeletonFrame.skeletonData[i].skeletonPositionTrackingState = new ImiSkeletonPositionTrackingState[20];
                    for(int j = 0; j < streamData.skeletonFrame.skeletonData[i].skeletonPositionTrackingState.Length; ++j)
                    {
                        streamData.skeletonFrame.skeletonData[i].skeletonPositionTrackingState[j] = ImiSkeletonPositionTrackingState.NotTracked;
                    }
                }
                firstInit = true;
            }

            // The count and frame size must be read before getKeyPointsFromNative, which copies
            // width and height into each keypoint; rotation is kept only in its field and never
            // copied into a keypoint.
            skeletonNum = ImiDecive.getSkeletonNum();
            width = ImiDecive.getWidth();
            height = ImiDecive.getHeight();
            rotation = ImiDecive.getRotation();

            
            // With nobody seen, the slots keep the last pose and no frame is published. Example:
            // 99 empty passes leave the old pose in place, and the 100th clears both slots and
            // resets the count to 0.
            if (skeletonNum <= 0)
            {
                this.missCount++;

                if (this.missCount >= 100)
                {
                    for (int i = 0; i < MAX_PERSON_NUM; ++i)
                    {
                        clearSkeletonData(i);
                    }
                    this.missCount = 0;
                }

            }
            else
            {
                // Any pass with someone in it restarts the 100-pass countdown.
                this.missCount = 0;

                getKeyPointsFromNative(skeletonNum);

                for(int i = 0; i < MAX_PERSON_NUM; ++i)
                {
                    // Empties slots past the current count that still hold a person. Example:
                    // skeletonNum 1 with slot 1 holding trackingID 2 clears slot 1, and slot 0 is
                    // left alone because it is refilled below.
                    if (i > skeletonNum - 1 && streamData.skeletonFrame.skeletonData[i].trackingID != -1)
                    {
                        clearSkeletonData(i);
                    }
                }

                for (int i = 0; i < skeletonNum; ++i)
                {
                    int personIndex = i;

                    // IDs are the slot index plus one, so 1 or 2, which keeps -1 free to mark an
                    // empty slot for the check above.
                    streamData.skeletonFrame.skeletonData[personIndex].trackingID = personIndex + 1;
                    streamData.skeletonFrame.skeletonData[personIndex].trackingState = ImiSkeletonTrackingState.Tracked;

                    PoseKeyPoint keypoint = keypoints[personIndex];
                    
                    // Both values come from the last person processed: the frame size that
                    // getKeyPointsFromNative copies from the native side.
                    streamData.width = keypoint.width;
                    streamData.height = keypoint.height;

                    // Only x and y are written for each joint; z and w are left as they were, and
                    // this class only ever sets them to zero.
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[2].x = keypoint.shouler_center_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[2].y = keypoint.shouler_center_y;
                    // Joint states are only raised to Tracked here; they return to NotTracked only
                    // in the initial build and in clearSkeletonData, so a tracked joint stays
                    // tracked until its slot is cleared.
                    if (keypoint.shouler_center_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[2] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[4].x = keypoint.shouler_left_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[4].y = keypoint.shouler_left_y;
                    if (keypoint.shouler_left_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[4] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[5].x = keypoint.elbow_left_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[5].y = keypoint.elbow_left_y;
                    if (keypoint.elbow_left_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[5] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[6].x = keypoint.wrist_left_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[6].y = keypoint.wrist_left_y;
                    if (keypoint.wrist_left_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[6] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    // Slot 7 repeats the left wrist point and flag of slot 6, and slots 11, 15 and
                    // 19 repeat the right wrist and the two ankles in the same way, so 14 native
                    // points plus 4 repeats plus 2 derived points fill all 20 slots.
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[7].x = keypoint.wrist_left_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[7].y = keypoint.wrist_left_y;
                    if (keypoint.wrist_left_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[7] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[8].x = keypoint.shouler_right_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[8].y = keypoint.shouler_right_y;
                    if (keypoint.shouler_right_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[8] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[9].x = keypoint.elbow_right_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[9].y = keypoint.elbow_right_y;
                    if (keypoint.elbow_right_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[9] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[10].x = keypoint.wrist_right_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[10].y = keypoint.wrist_right_y;
                    if (keypoint.wrist_right_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[10] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[11].x = keypoint.wrist_right_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[11].y = keypoint.wrist_right_y;
                    if (keypoint.wrist_right_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[11] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    // Slot order does not follow the native order: the head, native point 0, lands
                    // in slot 3, and the shoulder centre, point 1, lands in slot 2.
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[3].x = keypoint.head_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[3].y = keypoint.head_y;
                    if (keypoint.head_is_detect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[3] = ImiSkeletonPositionTrackingState.Tracked;
                    }


                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[12].x = keypoint.hip_left_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[12].y = keypoint.hip_left_y;
                    if (keypoint.hip_left_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[12] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[13].x = keypoint.knee_left_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[13].y = keypoint.knee_left_y;
                    if (keypoint.knee_left_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[13] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[14].x = keypoint.ankle_left_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[14].y = keypoint.ankle_left_y;
                    if (keypoint.ankle_left_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[14] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[15].x = keypoint.ankle_left_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[15].y = keypoint.ankle_left_y;
                    if (keypoint.ankle_left_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[15] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[16].x = keypoint.hip_right_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[16].y = keypoint.hip_right_y;
                    if (keypoint.hip_right_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[16] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[17].x = keypoint.knee_right_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[17].y = keypoint.knee_right_y;
                    if (keypoint.knee_right_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[17] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[18].x = keypoint.ankle_right_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[18].y = keypoint.ankle_right_y;
                    if (keypoint.ankle_right_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[18] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[19].x = keypoint.ankle_right_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[19].y = keypoint.ankle_right_y;
                    if (keypoint.ankle_right_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[19] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    //Calc others
                    float hip_center_x = (keypoint.hip_left_x + keypoint.hip_right_x) / 2.0f;
                    float hip_center_y = (keypoint.hip_left_y + keypoint.hip_right_y) / 2.0f;
                    bool isDetected_hip_center = keypoint.hip_left_isdetect && keypoint.hip_right_isdetect;

                    // Slot 0 is the midpoint of the two hips and counts as tracked only when both
                    // hips are. Example: hips at (100, 200) and (140, 210) give (120, 205).
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[0].x = hip_center_x;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[0].y = hip_center_y;
                    if (isDetected_hip_center)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[0] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    // Slot 1 is the midpoint between the shoulder centre and the derived hip
                    // centre. Example: a shoulder centre at (120, 100) with a hip centre at (120,
                    // 205) gives (120, 152.5), tracked only when both hips and the shoulder centre
                    // are detected.
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[1].x = (keypoint.shouler_center_x + hip_center_x) / 2.0f;
                    streamData.skeletonFrame.skeletonData[personIndex].skeletonPositions[1].y = (keypoint.shouler_center_y + hip_center_y) / 2.0f;
                    if (isDetected_hip_center && keypoint.shouler_center_isdetect)
                    {
                        streamData.skeletonFrame.skeletonData[personIndex].skeletonPositionTrackingState[1] = ImiSkeletonPositionTrackingState.Tracked;
                    }

                    // The body position is the same fixed value for every tracked person and does
                    // not depend on the keypoints.
                    streamData.skeletonFrame.skeletonData[personIndex].position.x = -0.2f;
                    streamData.skeletonFrame.skeletonData[personIndex].position.y = -0.5f;
                    streamData.skeletonFrame.skeletonData[personIndex].position.z = 1.6f;
                }
                // Published once per pass, only after every present person has been written.
                SetDepthFrameData(streamData);
            }



            // Hands control back once per pass; without this yield the endless loop would never
            // return.
            yield return null;



        }//while
    }

    /// <summary>
    /// The latest frame is stored before subscribers are notified, so a handler can also read
    /// m_LatestStreamData.
    /// </summary>
    private void SetDepthFrameData(StreamData frame)
    {
        SetDepthEvent(frame);
        if (this.FrameDepthEvent != null)
        {
            this.FrameDepthEvent(frame);
        }
    }

    public StreamData m_LatestStreamData;

    /// <summary>
    /// Stores the frame without raising FrameDepthEvent; SetDepthFrameData calls it first.
    /// </summary>
    public void SetDepthEvent(StreamData frame)
    {
            m_LatestStreamData = frame;
    }
    /// <summary>
    /// Does nothing for a count of zero or less. Person i's points start at i * 28: head at +0,
    /// shoulder centre +2, left shoulder, elbow and wrist at +4, +6, +8, the right ones at +10,
    /// +12, +14, left hip, knee and ankle at +16, +18, +20, the right ones at +22, +24, +26, each
    /// stored as x then y.
    /// </summary>
    public void getKeyPointsFromNative(int skeletonNum)
    {
        if (skeletonNum > 0)
        {
            if (keypoints == null)
            {
                keypoints = new List<PoseKeyPoint>();
                for (int i = 0; i < MAX_PERSON_NUM; i++)
                {
                    keypoints.Add(new PoseKeyPoint());
                }
            }

            // One call fills the buffer for every person at once, before any keypoint is updated.
            getData(ref pointsArray[0]);

            for (int i = 0; i < skeletonNum; ++i)
            {
                // These are the values Update read on this pass, so all people share one frame
                // size.
                keypoints[i].width = width;
                keypoints[i].height = height;
                keypoints[i].head_x = pointsArray[i * POINTSXY_NUM];
                keypoints[i].head_y = pointsArray[i * POINTSXY_NUM + 1];
                // Every detect flag is set true for each reported person, so Update marks every
                // mapped joint as Tracked.
                keypoints[i].head_is_detect = true;

                keypoints[i].shouler_center_x = pointsArray[i * POINTSXY_NUM + 2];
                keypoints[i].shouler_center_y = pointsArray[i * POINTSXY_NUM + 3];
                keypoints[i].shouler_center_isdetect = true;

                keypoints[i].shouler_left_x = pointsArray[i * POINTSXY_NUM + 4];
                keypoints[i].shouler_left_y = pointsArray[i * POINTSXY_NUM + 5];
                keypoints[i].shouler_left_isdetect = true;

                keypoints[i].elbow_left_x = pointsArray[i * POINTSXY_NUM + 6];
                keypoints[i].elbow_left_y = pointsArray[i * POINTSXY_NUM + 7];
                keypoints[i].elbow_left_isdetect = true;

                keypoints[i].wrist_left_x = pointsArray[i * POINTSXY_NUM + 8];
                keypoints[i].wrist_left_y = pointsArray[i * POINTSXY_NUM + 9];
                keypoints[i].wrist_left_isdetect = true;

                keypoints[i].shouler_right_x = pointsArray[i * POINTSXY_NUM + 10];
                keypoints[i].shouler_right_y = pointsArray[i * POINTSXY_NUM + 11];
                keypoints[i].shouler_right_isdetect = true;

                keypoints[i].elbow_right_x = pointsArray[i * POINTSXY_NUM + 12];
                keypoints[i].elbow_right_y = pointsArray[i * POINTSXY_NUM + 13];
                keypoints[i].elbow_right_isdetect = true;

                keypoints[i].wrist_right_x = pointsArray[i * POINTSXY_NUM + 14];
                keypoints[i].wrist_right_y = pointsArray[i * POINTSXY_NUM + 15];
                keypoints[i].wrist_right_isdetect = true;

                keypoints[i].hip_left_x = pointsArray[i * POINTSXY_NUM + 16];
                keypoints[i].hip_left_y = pointsArray[i * POINTSXY_NUM + 17];
                keypoints[i].hip_left_isdetect = true;

                keypoints[i].knee_left_x = pointsArray[i * POINTSXY_NUM + 18];
                keypoints[i].knee_left_y = pointsArray[i * POINTSXY_NUM + 19];
                keypoints[i].knee_left_isdetect = true;

                keypoints[i].ankle_left_x = pointsArray[i * POINTSXY_NUM + 20];
                keypoints[i].ankle_left_y = pointsArray[i * POINTSXY_NUM + 21];
                keypoints[i].ankle_left_isdetect = true;

                keypoints[i].hip_right_x = pointsArray[i * POINTSXY_NUM + 22];
                keypoints[i].hip_right_y = pointsArray[i * POINTSXY_NUM + 23];
                keypoints[i].hip_right_isdetect = true;

                keypoints[i].knee_right_x = pointsArray[i * POINTSXY_NUM + 24];
                keypoints[i].knee_right_y = pointsArray[i * POINTSXY_NUM + 25];
                keypoints[i].knee_right_isdetect = true;

                keypoints[i].ankle_right_x = pointsArray[i * POINTSXY_NUM + 26];
                keypoints[i].ankle_right_y = pointsArray[i * POINTSXY_NUM + 27];
                keypoints[i].ankle_right_isdetect = true;
            }
        }
    }

    /// <summary>
    /// Resets one slot to its initial empty state, and returns early when the first pass has not
    /// yet built the slot arrays.
    /// </summary>
    void clearSkeletonData(int index)
    {
        if (!firstInit)
        {
            return;
        }

        streamData.skeletonFrame.skeletonData[index].trackingID = -1;
        streamData.skeletonFrame.skeletonData[index].trackingState = ImiSkeletonTrackingState.NotTracked;

        // 20 matches the length of the joint arrays allocated in Update.
        for (int j = 0; j < 20; ++j)
        {
            streamData.skeletonFrame.skeletonData[index].skeletonPositions[j].x = 0f;
            streamData.skeletonFrame.skeletonData[index].skeletonPositions[j].y = 0f;
            streamData.skeletonFrame.skeletonData[index].skeletonPositions[j].z = 0f;
            streamData.skeletonFrame.skeletonData[index].skeletonPositions[j].w = 0f;

            streamData.skeletonFrame.skeletonData[index].skeletonPositionTrackingState[j] = ImiSkeletonPositionTrackingState.NotTracked;
        }
    }

}


/// <summary>
/// Holds one person's 14 image points, each as x, y and a detected flag, plus the frame size;
/// Update copies these fields into joint slots, and ImiDecive never sets rotation.
/// </summary>
public class PoseKeyPoint
{
    public int width;
    public int height;
    public int rotation;

    public float head_x;
    public float head_y;
    public bool head_is_detect;

    public float shouler_center_x;
    public float shouler_center_y;
    public bool shouler_center_isdetect;

    public float shouler_left_x;
    public float shouler_left_y;
    public bool shouler_left_isdetect;

    public float elbow_left_x;
    public float elbow_left_y;
    public bool elbow_left_isdetect;

    public float wrist_left_x;
    public float wrist_left_y;
    public bool wrist_left_isdetect;

    public float shouler_right_x;
    public float shouler_right_y;
    public bool shouler_right_isdetect;

    public float elbow_right_x;
    public float elbow_right_y;
    public bool elbow_right_isdetect;

    public float wrist_right_x;
    public float wrist_right_y;
    public bool wrist_right_isdetect;

    public float hip_left_x;
    public float hip_left_y;
    public bool hip_left_isdetect;

    public float knee_left_x;
    public float knee_left_y;
    public bool knee_left_isdetect;

    public float ankle_left_x;
    public float ankle_left_y;
    public bool ankle_left_isdetect;

    public float hip_right_x;
    public float hip_right_y;
    public bool hip_right_isdetect;

    public float knee_right_x;
    public float knee_right_y;
    public bool knee_right_isdetect;

    public float ankle_right_x;
    public float ankle_right_y;
    public bool ankle_right_isdetect;
}
