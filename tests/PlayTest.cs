/*
 * Exercises the play screen opened from the test menu. A fake detector pose from Scene.SetPose
 * flows into the device stream, then the player manager, then the per-player effects under
 * App/PlayerEffect/Canvas. Poses are flat arrays of 14 (x, y) points per person, so SetPose takes
 * the person count from length / 28 and passes a 720x1280 frame. OpenWithTest1 must run first,
 * since it opens the screen and steps the frames its loops need. Later tests step single frames to
 * check the frame-count rules: speed from the eighth frame, calibration on the ninety-first,
 * clearing after a hundred empty frames.
 */
using System.Collections.Generic;
using System.Linq;
using com.vallanix.skeleton;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTest : AppTest
{
    const string Panel = "App/UI/Canvas/Panel/Full/PlayingPanel1(Clone)";
    const string Fragment = Panel + "/PlayingFragment_V(Clone)";

    // 14 (x, y) points a person in the detector's order: head, shoulder centre, left shoulder,
    // elbow, wrist, right shoulder, elbow, wrist, left hip, knee, ankle, right hip, knee, ankle.
    static readonly float[] Person = { 200, 200, 200, 300, 150, 300, 130, 400, 120, 500, 250, 300, 270, 400, 280, 500, 170, 600, 165, 800, 160, 1000, 230, 600, 235, 800, 240, 1000 };

    /// <summary>
    /// Moves every x, the even indices, by dx and leaves y alone; Shifted(300) puts the head at
    /// (500, 200).
    /// </summary>
    static float[] Shifted(float dx) => Person.Select((v, i) => i % 2 == 0 ? v + dx : v).ToArray();

    /// <summary>
    /// Two people: Person, then the same pose 300 to the right.
    /// </summary>
    static float[] Two => Person.Concat(Shifted(300)).ToArray();

    /// <summary>
    /// Two, for example, holds 56 values, so 2 people.
    /// </summary>
    static void SetPose(params float[] points) => Scene.SetPose(points.Length / 28, points, 720, 1280, 0);

    void OpenWithTest1()
    {
        Start(new Scene.Options { test = true });
        Host.TapGUI("Test1");
        // This Step lets the tap open the play panel.
        Host.Step();
        // The play screen's loops start two frames later (App's MonoDispatcher, then Task).
        Host.Step();
        Host.Step();
    }

    static void AssertAt(float x, float y, GameObject joint)
    {
        // Positions are compared to three decimal places.
        Assert.Equal(x, joint.transform.localPosition.x, 3);
        Assert.Equal(y, joint.transform.localPosition.y, 3);
    }

    /// <summary>The player effects under App/PlayerEffect/Canvas of this name, player 1's first.</summary>
    static List<GameObject> Effects(string name) =>
        GameObject.Find("App/PlayerEffect/Canvas").transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.name == name).ToList();

    [Fact]
    public void Test1ShowsThePreviewAndTheTrackedPlayers()
    {
        OpenWithTest1();
        Wait(0.5f);
        Assert.Contains("Panel/Full/PlayingPanel1(Clone)/PlayingFragment_V(Clone)/content/btn_back [button]", Screen());
        Texture preview = GameObject.Find("App/PlayerEffect/Canvas/RawImage").GetComponent<RawImage>().texture;
        Assert.IsType<WebCamTexture>(preview);
        // The preview is the camera texture, 720 wide, and the detect canvas shows the same
        // texture object.
        Assert.Equal(720, preview.width);
        Assert.Same(preview, GameObject.Find("App/PlayerDetect/Canvas/RawImage").GetComponent<RawImage>().texture);

        SetPose(Two);
        Wait(0.5f);
        Assert.Equal(new[] { 1, 2 }, app.PlayerMgr.GetAllPlayerInfo().Keys.OrderBy(k => k));
        List<GameObject> joints = Effects("Joint(Clone)");
        // 40 joints are 20 per player for 2 players; player 2's joints start at index 20.
        Assert.Equal(40, joints.Count);
        Assert.All(joints, j => Assert.True(j.activeSelf));
        // Detector (x, y) to the canvas: y flipped, origin at the screen centre (360, 640).
        AssertAt(-160, 440, joints[3]);       // head
        // Joint 0 is the hip midpoint: (170, 600) and (230, 600) give (200, 600), which maps to
        // (200 - 360, 640 - 600) = (-160, 40).
        AssertAt(-160, 40, joints[0]);        // hip centre
        // Player 2's head (500, 200) maps to (140, 440).
        AssertAt(140, 440, joints[20 + 3]);   // player 2's head
        Assert.Equal(38, Effects("Skeleton").Count(s => s.activeSelf));
        List<GameObject> hats = Effects("Hat(Clone)");
        Assert.All(hats, h => Assert.True(h.activeSelf));
        // Each hat turns on the child named for its player, p1 or p2.
        Assert.True(hats[0].transform.Find("p1").gameObject.activeSelf);
        Assert.True(hats[1].transform.Find("p2").gameObject.activeSelf);
        // Head stickers stay off until an effect cell sets one.
        Assert.All(Effects("Head(Clone)"), h => Assert.False(h.activeSelf));

        // Hats are still on 2.4 s later and off 0.2 s after that.
        Wait(2.4f);
        Assert.All(hats, h => Assert.True(h.activeSelf));
        Wait(0.2f);
        Assert.All(hats, h => Assert.False(h.activeSelf));

        // With an empty pose, joints stay on for 0.9 s and are off by 1.1 s, along with every
        // skeleton line.
        SetPose();
        Wait(0.9f);
        Assert.All(joints, j => Assert.True(j.activeSelf));
        Wait(0.2f);
        Assert.All(joints, j => Assert.False(j.activeSelf));
        Assert.All(Effects("Skeleton"), s => Assert.False(s.activeSelf));
    }

    [Fact]
    public void GravityTurnsTheFragmentAndBackReturnsToMain()
    {
        OpenWithTest1();
        // Gravity along +x turns the screen to the horizontal fragment; it takes two Steps before
        // the vertical one is hidden.
        Host.SetGravity(1, 0);
        Host.Step();
        Host.Step();
        Assert.False(GameObject.Find(Panel).transform.Find("PlayingFragment_V(Clone)").gameObject.activeSelf);
        Assert.NotNull(GameObject.Find(Panel + "/PlayingFragment_H(Clone)/content/side/btn_record"));

        // Back from the horizontal fragment returns to the launch screen and logs the gaming time
        // event.
        Tap(Panel + "/PlayingFragment_H(Clone)/content/btn_back");
        Assert.Contains("Panel/Full/MainPanel2(Clone)/dialog/LaunchFragment(Clone)", Screen());
        Assert.DoesNotContain("PlayingPanel1", Screen());
        Assert.True(Logged("Umeng Event KW_Event_Gaming {\"KW_Key_UseTime\":\"少于1分钟\"}"));
    }

    [Fact]
    public void EffectCellsSetAndClearTheHeadStickerAndTheBoneTexture()
    {
        OpenWithTest1();
        SetPose(Two);
        Wait(0.5f);
        // The effect menu is hidden in this build (PlayingFragment.flag_effect), so its buttons
        // are pressed through their click events.
        Transform fragment = GameObject.Find(Fragment).transform;
        // Re-reads the active cells on each call, because switching the skeleton toggle changes
        // which cells are active.
        List<Button> Cells() => fragment.Find("content/side/effect/sv_effect/Viewport/Content").Cast<Transform>()
            .Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<Button>()).ToList();
        List<GameObject> heads = Effects("Head(Clone)");

        Assert.Equal(2, Cells().Count);
        // The second cell sets the head_2 sprite on every head; pressing it again hides the heads
        // and clears their sprite.
        Cells()[1].onClick.Invoke();
        Host.Step();
        Assert.All(heads, h => Assert.True(h.activeSelf));
        Assert.All(heads, h => Assert.Equal("head_2", h.GetComponent<Image>().sprite.name));
        Cells()[1].onClick.Invoke();
        Host.Step();
        Assert.All(heads, h => Assert.False(h.activeSelf));
        Assert.All(heads, h => Assert.Null(h.GetComponent<Image>().sprite));

        // Turning the skeleton toggle on switches the list to bone textures; its first cell gives
        // every Skeleton line bone_1.
        fragment.Find("content/side/effect/tog_effect/tog_skeleton").GetComponent<Toggle>().isOn = true;
        Assert.Equal(2, Cells().Count);
        Cells()[0].onClick.Invoke();
        Assert.All(Effects("Skeleton"), s => Assert.Equal("bone_1", s.GetComponent<LineRenderer>().material.mainTexture.name));
    }

    [Fact]
    public void DetectorMapsTheFourteenPointsToTwentyJointsAndClearsAfter100EmptyFrames()
    {
        OpenWithTest1();
        // Values 1 to 28 make each joint's source point readable from its value.
        float[] points = Enumerable.Range(0, 28).Select(i => (float)(i + 1)).ToArray();
        SetPose(points.Concat(Person).ToArray());
        Host.Step();
        // The array is kept and later checks see it change, so the stream updates the same
        // instances in place.
        HjStream.ImiSkeletonData[] people = app.Device.streamData.skeletonFrame.skeletonData;
        // Joint i takes point map[i]; joints 0 and 1 are the hip centre and the spine.
        int[] map = { -1, -1, 1, 0, 2, 3, 4, 4, 5, 6, 7, 7, 8, 9, 10, 10, 11, 12, 13, 13 };
        // The loop starts at 2 because joints 0 and 1 are derived rather than copied.
        for (int j = 2; j < 20; j++)
        {
            // For joint 3, map gives point 0, so x = points[0] = 1 and y = points[1] = 2.
            Assert.Equal(points[map[j] * 2], people[0].skeletonPositions[j].x);
            Assert.Equal(points[map[j] * 2 + 1], people[0].skeletonPositions[j].y);
        }
        // Hip centre is the mean of point 8 (17, 18) and point 11 (23, 24), which is (20, 21).
        Assert.Equal(new[] { 20f, 21f }, new[] { people[0].skeletonPositions[0].x, people[0].skeletonPositions[0].y });
        // Spine is the mean of the shoulder centre, point 1 at (3, 4), and the hip centre (20,
        // 21), which is (11.5, 12.5).
        Assert.Equal(new[] { 11.5f, 12.5f }, new[] { people[0].skeletonPositions[1].x, people[0].skeletonPositions[1].y });
        Assert.All(people[0].skeletonPositionTrackingState, s => Assert.Equal(HjStream.ImiSkeletonPositionTrackingState.Tracked, s));
        Assert.Equal(new[] { 1, 2 }, people.Select(p => p.trackingID));

        SetPose(Person);
        Host.Step();
        // With one person, the second slot drops to ID -1 and all its joints to NotTracked.
        Assert.Equal(new[] { 1, -1 }, people.Select(p => p.trackingID));
        Assert.All(people[1].skeletonPositionTrackingState, s => Assert.Equal(HjStream.ImiSkeletonPositionTrackingState.NotTracked, s));

        SetPose();
        // For 99 empty frames the last data stays (head x 200 from Person); the 100th clears the
        // ID and the positions.
        for (int i = 0; i < 99; i++) Host.Step();
        Assert.Equal(1, people[0].trackingID);
        Assert.Equal(200f, people[0].skeletonPositions[3].x);
        Host.Step();
        Assert.Equal(-1, people[0].trackingID);
        Assert.Equal(0f, people[0].skeletonPositions[3].x);
    }

    IPlayerInfo Player1 => app.PlayerMgr.GetPlayerInfoByID(1);

    [Fact]
    public void PlayerSpeedsStartOnTheEighthFrameAndLimbAnglesFollowThePose()
    {
        OpenWithTest1();
        // Each frame moves the pose 3 px further right; speed is zero for the first seven frames
        // and points along +x only from the eighth.
        for (int frame = 1; frame <= 8; frame++)
        {
            SetPose(Shifted(3 * frame));
            Host.Step();
            Vector3 speed = Player1.GetSkeletons()[3].speed;
            if (frame < 8) Assert.Equal(Vector3.zero, speed);
            else Assert.True(speed.x > 0 && speed.y == 0 && speed.z == 0, "speed " + speed);
        }
        Vector3[] angles = Player1.GetPlayerLimbsAngular();
        // Left forearm: wrist (144, 500) from elbow (154, 400), y flipped; every joint has the
        // same depth, so the depth angles are -90 here.
        Assert.Equal(84.289f, angles[(int)Limb.Left_Forearm].x, 3);
        Assert.Equal(new Vector2(-90, -90), new Vector2(angles[(int)Limb.Left_Forearm].y, angles[(int)Limb.Left_Forearm].z));
        // Shoulder centre and hip centre share x 224 after the last shift, so the spine is
        // vertical and its angle is -90.
        Assert.Equal(-90f, angles[(int)Limb.Spine].x, 3);
    }

    [Fact]
    public void StandingStillCalibratesOnTheNinetyFirstFrameAndRestartsAfter1000()
    {
        OpenWithTest1();
        // Player 2 has the knees level with the hips: not standing straight.
        float[] crouching = Shifted(300);
        // Indices 19 and 25 are the y values of points 9 and 12, the knees, moved from 800 up to
        // the hips' 600.
        crouching[19] = crouching[25] = 600;
        SetPose(Person.Concat(crouching).ToArray());
        // Ninety standing frames are not enough; the ninety-first calibrates.
        for (int i = 0; i < 90; i++) Host.Step();
        Assert.False(Player1.GetOrigFixRec());
        Host.Step();
        Assert.True(Player1.GetOrigFixRec());
        JointInfo fix = Player1.GetJointInfo();
        Assert.Equal(1, fix.fixFrameCount);
        Assert.Equal(1.6f, fix.fixPosZ);
        // The stored y values are flipped against the 1280 frame height: hip 1280 - 600 = 680,
        // knees 1280 - 800 = 480.
        Assert.Equal(new[] { 680f, 480f, 480f }, new[] { fix.fixHipPosY, fix.fixLeftKneePosY, fix.fixRightKneePosY });
        // Each further standing frame adds a sample; past 1000 it starts over.
        for (int i = 0; i < 1000; i++) Host.Step();
        // 1 from calibration plus 1000 frames gives 1001; the next frame starts the count over at
        // 1.
        Assert.Equal(1001, Player1.GetJointInfo().fixFrameCount);
        Host.Step();
        Assert.Equal(1, Player1.GetJointInfo().fixFrameCount);
        // The crouching player 2 never calibrates.
        Assert.False(app.PlayerMgr.GetPlayerInfoByID(2).GetOrigFixRec());
    }
}
