// The standalone components and helpers no game code calls, put on scene objects as a scene would.
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static TestRun;

public class ComponentTests
{
    /// <summary>
    /// An empty behaviour that gives the fade test's audio object a MonoBehaviour next to its
    /// AudioSource.
    /// </summary>
    class Host : MonoBehaviour { }

    // Adds T with its serialized fields set before Awake, as a scene loads it.
    internal static T Put<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        // Deactivated first, so AddComponent does not run Awake yet. Reactivating afterwards runs
        // Awake and OnEnable with the fields already set.
        go.SetActive(false);
        var c = go.AddComponent<T>();
        // The field is looked up on T itself. If T does not declare a field with that name,
        // GetField returns null and SetValue throws, which fails the test at this line.
        foreach (var (f, v) in fields) typeof(T).GetField(f, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(c, v);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// The MainCamera tag is what lets Camera.main find this camera.
    /// </summary>
    static Camera MainCamera() => new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) => Assert.InRange(Vector3.Distance(expected, actual), 0, tolerance);

    [Fact]
    public void RotatorsTurnTenDegreesASecondPerSpeedAndLookersFaceAwayFromTheCameraOnFreeAxes()
    {
        NewRun();
        // Speed 3 at ten degrees per second per unit of speed gives 30 degrees around y after one
        // second.
        var steady = Put<ObjectRotator>(new GameObject(), ("_randomizeStartRotation", false), ("_rotationSpeed", 3f), ("_y", true)).transform;
        // The start rotation is randomised by default, so start is checked to be non-zero. Only
        // the size of the change is asserted, not its direction.
        var random = Put<ObjectRotator>(new GameObject(), ("_rotationSpeed", 3f), ("_z", true)).transform;
        var start = random.eulerAngles.z;
        Engine.Run(1);
        Assert.Equal(30f, steady.eulerAngles.y, 0.1f);
        Assert.NotEqual(0f, start);
        Assert.Equal(30f, Math.Abs(Delta(random.eulerAngles.z, start)), 0.1f);

        // The camera is at (0, 10, 0) and the objects at (10, 0, 0). The free looker's forward is
        // the camera-to-object direction (10, -10, 0) normalised. Setting _lookAxis to up makes
        // the second looker end at (0, -1, 1) normalised instead.
        MainCamera().transform.position = new Vector3(0, 10, 0);
        var free = Put<LookAtCamera>(new GameObject()).transform;
        var keepY = Put<LookAtCamera>(new GameObject(), ("_lookAxis", Vector3.up)).transform;
        free.position = keepY.position = new Vector3(10, 0, 0);
        Engine.Step();
        Near(new Vector3(1, -1, 0).normalized, free.forward);
        Near(new Vector3(0, -1, 1).normalized, keepY.forward);
    }

    [Fact]
    public void SpriteAnimationsPlayInTurnLoopTheLastAndStopWhenAsked()
    {
        NewRun();
        var s = Enumerable.Range(0, 5).Select(_ => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero)).ToArray();
        var go = new GameObject();
        var image = go.AddComponent<Image>();
        var animations = new List<SpriteAnimation>
        {
            new SpriteAnimation { Frames = s.Take(2).ToList(), FPS = 10, Loop = false },
            new SpriteAnimation { Frames = s.Skip(2).Take(2).ToList(), FPS = 10 },
            new SpriteAnimation { Frames = s.Skip(4).ToList(), FPS = 10, Loop = false },
        };
        // Played once on awake, though its enable plays too.
        var controller = Put<SpriteAnimationController>(go, ("Animations", animations), ("PlayOnAwake", true));
        var seen = new List<Sprite>();
        // Records a sprite only when the displayed sprite changes, so seen holds the sequence of
        // frames shown, not one entry per step.
        void Watch(int frames) { for (int i = 0; i < frames; i++) { if (seen.LastOrDefault() != image.sprite) seen.Add(image.sprite); Engine.Step(); } }
        Watch(60);
        // The first animation shows s[0] then s[1] once. The looping second one repeats s[2] and
        // s[3], so within 60 steps the third animation's s[4] never appears.
        Assert.Equal(new[] { s[0], s[1], s[2], s[3], s[2], s[3] }, seen.Take(6));
        Assert.DoesNotContain(s[4], seen);

        // A new play stops the loop, which starts no other animation: the new one runs, then the next in the list.
        seen.Clear();
        controller.Play(animations[0]);
        Watch(30);
        // Leftover loop frames are skipped first. After that the order is s[0], s[1], then s[4].
        Assert.Equal(new[] { s[0], s[1], s[4] }, seen.SkipWhile(x => x == s[2] || x == s[3]));

        // A stop with nothing playing leaves the next play free to run.
        seen.Clear();
        // Nothing is playing at this point, since the third animation does not loop and has
        // finished. Play must still start the next animation after this stop.
        controller.StopAnimating();
        controller.Play(animations[1]);
        Watch(10);
        Assert.Contains(s[2], seen);

        controller.StopAnimating();
        // 0.2 seconds lets any frame change that was already due take effect. After that, the
        // sprite must stay the same for the next 0.5 seconds.
        Engine.Run(0.2f);
        var last = image.sprite;
        Engine.Run(0.5f);
        Assert.Same(last, image.sprite);
    }

    [Fact]
    public void PickUpsFlyToTheScreenCentreThenToTheirTargetAndAreDestroyed()
    {
        NewRun();
        var cam = MainCamera();
        var anim = Put<PickUpAnimation>(new GameObject(), ("_centreScale", Vector3.one * 2), ("_endScale", Vector3.one * 0.5f), ("_delayInCentre", 0.2f));
        var item = new GameObject().transform;
        var target = new GameObject().transform;
        item.position = new Vector3(3, 0, 10);
        target.position = new Vector3(-4, 3, 6);
        anim.Move(item, target);
        var path = new List<Vector3>();
        // Records the item's position every step until it is destroyed. The check !item uses
        // Unity's destroyed-object test.
        Assert.True(Engine.RunUntil(() => { if (item) path.Add(item.position); return !item; }, 10));
        // The centre point is half the screen's width and the height divided by 1.6, taken one
        // unit in front of the camera. The path must pass within 0.02 of it.
        var centre = cam.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 1.6f, 1f));
        Assert.Contains(path, p => Vector3.Distance(p, centre) < 0.02f);
        // The last recorded point is the one before the item is destroyed, which is why the
        // tolerance here is 0.3.
        Near(target.position, path.Last(), 0.3f);

        var other = new GameObject().transform;
        anim.Move(other, target);
        Engine.Step();
        // Deactivating the animation's object while a second item is in flight must destroy that
        // item as well.
        anim.gameObject.SetActive(false);
        Engine.Step();
        Assert.False(other);
    }

    [Fact]
    public void WheelSpinsWithTheArrowKeysPastThePhysicsLimitAndDrivesItsMotionBlur()
    {
        NewRun();
        var go = new GameObject();
        var body = go.AddComponent<Rigidbody>();
        var blur = new GameObject().AddComponent<MeshRenderer>();
        blur.material = new Material(Shader.Find("Standard"));
        Put<ExampleWheelController>(go, ("acceleration", 50f), ("motionVectorRenderer", blur));
        void Hold(KeyCode key, int frames) { for (int i = 0; i < frames; i++) { Engine.PressKey(key); Engine.Step(); } }
        float Motion() => blur.material.GetFloat("_MotionAmount");
        // Twenty frames of Up set the motion amount to 0.2, and ten of Down bring it back to 0.1.
        // After forty more Up frames, motion stops at 0.25 while the x angular velocity reaches
        // -50, above Rigidbody's default maximum of 7.
        Hold(KeyCode.UpArrow, 20);
        Assert.Equal(0.2f, Motion(), 0.001f);
        Hold(KeyCode.DownArrow, 10);
        Assert.Equal(0.1f, Motion(), 0.001f);
        Hold(KeyCode.UpArrow, 40);
        Assert.Equal(-50f, body.angularVelocity.x, 0.01f);
        Assert.Equal(0.25f, Motion());
    }

    [Fact]
    public void ChopperBobsOnASineWaveAndHooksToTheCurrentPlatform()
    {
        // Start is used here rather than NewRun, because the chopper reads Level.middlePos from a
        // loaded level.
        Start();
        var go = new GameObject("Chopper");
        go.transform.position = new Vector3(3, 0, 4);
        var chopper = Put<Chopper>(go, ("amplitude", 2f), ("verticalSpeed", 3f));
        for (int i = 0; i < 50; i++)
        {
            Engine.Step();
            // Expects y = amplitude × sin(realtimeSinceStartup × verticalSpeed), that is
            // 2·sin(3t), with x and z unchanged.
            Near(new Vector3(3, 2 * Mathf.Sin(Time.realtimeSinceStartup * 3), 4), go.transform.position);
        }
        Assert.Same(Level.middlePos, chopper.centerOfPlatform);
    }

    [Fact]
    public void IdsCountUpAcrossRunsAndRandomStringsDiffer()
    {
        // The same directory is given to both runs, so the saved counter carries over from the
        // first run to the second.
        var dir = Directory.CreateTempSubdirectory("ids").FullName;
        NewRun(dir);
        Assert.Equal(new[] { 1, 2, 3 }, new[] { IdFactory.NextId, IdFactory.NextId, IdFactory.NextId });
        NewRun(dir);
        // Three ids were handed out in the first run, so the second run continues at 4.
        Assert.Equal(4, IdFactory.NextId);
        var strings = Enumerable.Range(0, 50).Select(_ => IdFactory.RandomString).ToList();
        Assert.All(strings, s => Assert.Matches("^[A-Z0-9]{8}$", s));
        // All 50 strings are eight uppercase letters or digits, and no two are the same.
        Assert.Equal(50, strings.Distinct().Count());
    }

    [Fact]
    public void FadeOutSilencesASourceOverItsDurationThenStopsItAndRestoresItsVolume()
    {
        NewRun();
        var source = new GameObject().AddComponent<AudioSource>();
        source.gameObject.AddComponent<Host>();
        source.volume = 0.8f;
        source.Play();
        source.FadeOut(1);
        Engine.Run(0.5f);
        // The fade is linear: halfway through a one-second fade, a volume of 0.8 has dropped to
        // 0.4.
        Assert.Equal(0.4f, source.volume, 0.02f);
        Assert.True(source.isPlaying);
        // The source stops within a further 0.6 seconds. It then has its starting volume of 0.8
        // back.
        Assert.True(Engine.RunUntil(() => !source.isPlaying, 0.6f));
        Assert.Equal(0.8f, source.volume);
    }

    [Fact]
    public void TimersFireOnScaledTimeAndARestartOrStopCancelsTheOldOne()
    {
        NewRun();
        var timers = new GameObject().AddComponent<TimersHelper>();
        var fired = new List<string>();
        timers.DelayedCall(0.5f, () => fired.Add("delay"));
        // A null callback must not throw; this is checked by the empty Engine.Exceptions at the
        // end.
        timers.DelayedCall(0.1f, null);
        timers.StartTimer("a", 1, () => fired.Add("a1"));
        timers.StartTimer("b", 1, () => fired.Add("b"));
        Engine.Run(0.6f);
        Assert.Equal(new[] { "delay" }, fired);
        // Restarting "a" at 0.6 seconds cancels a1. The new timer is due one scaled second later.
        timers.StartTimer("a", 1, () => fired.Add("a2"));
        timers.StopTimer("b");
        Engine.Run(0.6f);
        // During one real second at timeScale 0, no scaled time passes, so a2 stays pending. After
        // 0.5 more seconds at scale 1 its total reaches 1.1 ≥ 1, so it fires.
        Time.timeScale = 0;
        Engine.Run(1);
        Assert.Equal(new[] { "delay" }, fired);
        Time.timeScale = 1;
        Engine.Run(0.5f);
        Assert.Equal(new[] { "delay", "a2" }, fired);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ScreensFadeOnUnscaledTimeAndCallBackEvenWhenNothingChanges()
    {
        NewRun();
        // With timeScale at 0, the fade still running shows that it uses unscaled time.
        Time.timeScale = 0;
        var go = new GameObject("Screen");
        var screen = Put<ScreenBase>(go);
        int hidden = 0, shown = 0;
        screen.Hide(onHide: () => hidden++);
        Engine.Run(0.04f);
        var group = go.GetComponent<CanvasGroup>();
        // After 0.04 seconds the fade is under way: the object is still active, alpha is below 1,
        // and raycasts are already off.
        Assert.True(go.activeSelf && group.alpha < 1 && !group.blocksRaycasts);
        Assert.True(Engine.RunUntil(() => !go.activeSelf, 0.2f));
        Assert.Equal((0f, 1), (group.alpha, hidden));
        screen.Hide(onHide: () => hidden++);
        // Hiding a screen that is already hidden calls onHide at once, without waiting for a
        // frame.
        Assert.Equal(2, hidden);

        screen.Show(onShown: () => shown++);
        Assert.True(go.activeSelf);
        Assert.True(Engine.RunUntil(() => shown == 1, 0.3f));
        Assert.True(group.alpha == 1 && group.blocksRaycasts);
        // Passing false hides the screen at once: it is deactivated and the callback runs before
        // any frame.
        screen.Hide(false, () => hidden++);
        Assert.False(go.activeSelf);
        Assert.Equal(3, hidden);
    }
}
