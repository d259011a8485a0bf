/*
 * These xUnit tests drive the camera_movement and connection scripts through the stubbed engine,
 * with a websocket server standing in for the controller. In each test the constructor builds the
 * scene and starts the server. Play then runs Start and waits for the scene to connect. Send
 * broadcasts each command, waits for the script to see it and runs one Update. The checks look at
 * lamp intensities and colours, the blinds' height and the device names the scene sends back.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using UnityEngine;
using WebSocketSharp;
using WebSocketSharp.Server;
using Xunit;

// The tests all use port 3000, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Controller : WebSocketBehavior
{
    /// <summary>
    /// The server makes its own behaviour object for each session, so replies go into this static
    /// queue for the test to read; it outlives each test, hence the draining at construction.
    /// </summary>
    public static readonly BlockingCollection<string> Replies = new BlockingCollection<string>();

    protected override void OnMessage(MessageEventArgs e) => Replies.Add(e.Data);
}

// Each test plays the engine's part: a controller of its own on ws://localhost:3000, the scene's
// objects by the names the scripts look up, then Start and Update on the real scripts.
public sealed class SceneTests : IDisposable
{
    /// <summary>
    /// This private field of connection is read through reflection, so a rename in the script
    /// breaks every test that uses Deliver.
    /// </summary>
    static readonly FieldInfo messageReceived =
        typeof(connection).GetField("messageReceived", BindingFlags.Instance | BindingFlags.NonPublic);

    readonly WebSocketServer server = new WebSocketServer("ws://localhost:3000");
    /// <summary>
    /// Each test instance makes fresh objects, and GameObject.Find returns the newest of a name, so
    /// these hide the objects left by earlier tests.
    /// </summary>
    readonly Light right = Lamp("Point light desna");
    readonly Light left = Lamp("Point light leva");
    readonly GameObject blinds = new GameObject("Blinds");
    readonly GameObject camera = new GameObject("Main Camera");

    WebSocketSessionManager Sessions => server.WebSocketServices["/"].Sessions;

    public SceneTests()
    {
        new GameObject("Directional Light").AddComponent<Light>();
        blinds.transform.position = new Vector3(0, 27, 0);
        camera.AddComponent<camera_movement>();
        camera.AddComponent<connection>();
        server.AddWebSocketService<Controller>("/");
        server.Start();
        // Replies left over from an earlier test are dropped, so Reply sees only this test's.
        while (Controller.Replies.TryTake(out _)) { }
    }

    public void Dispose() => server.Stop();

    static Light Lamp(string name)
    {
        var lamp = new GameObject(name).AddComponent<Light>();
        lamp.intensity = 3;
        lamp.color = Color.white;
        return lamp;
    }

    void Play()
    {
        camera.SendMessage("Start");
        // The wait allows up to five seconds for Start to open exactly one session; SpinUntil
        // returns false on timeout, which fails the assert.
        Assert.True(SpinWait.SpinUntil(() => Sessions.Count == 1, 5000));
    }

    // Each command is handled by the first Update after it has arrived.
    void Deliver(string text)
    {
        Sessions.Broadcast(text);
        // Update only runs once the flag reads true, so a command can't be missed because it is
        // still in flight.
        Assert.True(SpinWait.SpinUntil(() => (bool)messageReceived.GetValue(camera.GetComponent<connection>()), 5000));
        camera.SendMessage("Update");
    }

    void Send(params string[] commands)
    {
        foreach (var command in commands)
        {
            // The quotes make the command a JSON string, as the controller sends it; Deliver stays
            // public to the tests so that an unquoted text can be tried as well.
            Deliver("\"" + command + "\"");
        }
    }

    static string Reply()
    {
        Assert.True(Controller.Replies.TryTake(out var reply, 5000));
        return reply;
    }

    void AssertIntensities(float expectedRight, float expectedLeft)
    {
        // Three decimals of precision absorb float error, since 3 + 0.2 is not exactly 3.2.
        Assert.Equal(expectedRight, right.intensity, 3);
        Assert.Equal(expectedLeft, left.intensity, 3);
    }

    void AssertColourCycle(params Light[] lamps)
    {
        // Starting from white, six CHANGE_COLOR commands step through red, green, blue, magenta
        // and yellow and end back on white.
        foreach (var colour in new[] { Color.red, Color.green, Color.blue, Color.magenta, Color.yellow, Color.white })
        {
            Send("CHANGE_COLOR");
            Assert.All(lamps, lamp => Assert.Equal(colour, lamp.color));
        }
    }

    [Fact]
    public void CameraPansAtSpeedAndOppositeKeysCancel()
    {
        Time.deltaTime = 0.5f;
        Input.heldKeys.Clear();
        Input.heldKeys.UnionWith(new[] { KeyCode.RightArrow, KeyCode.UpArrow });
        camera.SendMessage("Update");
        // With deltaTime 0.5 each held arrow moves 1.5, which is 3 units a second, +x for Right
        // and +y for Up.
        Assert.Equal(new Vector3(1.5f, 1.5f, 0), camera.transform.position);

        // With all four arrows held, the opposite pairs cancel and the camera stays put.
        Input.heldKeys.UnionWith(new[] { KeyCode.LeftArrow, KeyCode.DownArrow });
        camera.SendMessage("Update");
        Input.heldKeys.Clear();
        Assert.Equal(new Vector3(1.5f, 1.5f, 0), camera.transform.position);
    }

    [Fact]
    public void ConnectsAtStartAndTakesTheControllersCommands()
    {
        Play();
        Send("TURN_OFF");
        AssertIntensities(0, 0);
    }

    [Fact]
    public void AllLampsTakeEachCommandTogether()
    {
        Play();
        Send("INCREASE");
        AssertIntensities(3.2f, 3.2f);
        Send("DECREASE", "DECREASE");
        // 3 + 0.2 = 3.2, then two steps of 0.2 down give 2.8.
        AssertIntensities(2.8f, 2.8f);
        AssertColourCycle(right, left);
        Send("CHANGE_COLOR", "TURN_OFF");
        AssertIntensities(0, 0);
        Send("TURN_ON");
        AssertIntensities(3, 3);
        Assert.Equal(Color.white, right.color);
        Assert.Equal(Color.white, left.color);

        Send("ONE_DEVICE", "TURN_OFF", "ALL_LIGHTS", "TURN_ON");
        AssertIntensities(3, 3);
    }

    [Fact]
    public void OneLampTakesTheCommandsAloneAndTurnsOnAtItsRememberedIntensity()
    {
        Play();
        Send("ONE_DEVICE", "INCREASE", "INCREASE", "DECREASE");
        // After ONE_DEVICE only the left lamp moves: 3 + 0.2 + 0.2 − 0.2 = 3.2.
        AssertIntensities(3, 3.2f);
        Send("TURN_OFF");
        AssertIntensities(3, 0);
        Send("TURN_ON");
        // TURN_ON brings back the 3.2 held before TURN_OFF, not the starting 3.
        AssertIntensities(3, 3.2f);
        AssertColourCycle(left);
        Assert.Equal(Color.white, right.color);
    }

    [Fact]
    public void BlindsMoveByOneStep()
    {
        Play();
        Send("BLINDS", "INCREASE");
        Assert.Equal(27.2f, blinds.transform.position.y, 3);
        Send("DECREASE", "DECREASE");
        Assert.Equal(26.8f, blinds.transform.position.y, 3);
        AssertIntensities(3, 3);
        // At height 35 an INCREASE leaves the blinds where they are.
        blinds.transform.position = new Vector3(0, 35, 0);
        Send("INCREASE");
        Assert.Equal(35f, blinds.transform.position.y, 3);
    }

    [Fact]
    public void StepsRoundTheDevicesAndReportsEach()
    {
        Play();
        Send("ONE_DEVICE");
        // Stepping right goes left lamp, right lamp, blinds, left lamp; the two LEFT steps then
        // end on the right lamp, which the TURN_OFF confirms.
        foreach (var expected in new[] { "RIGHT LIGHT", "BLINDS", "LEFT LIGHT" })
        {
            Send("RIGHT");
            Assert.Equal(expected, Reply());
        }
        foreach (var expected in new[] { "BLINDS", "RIGHT LIGHT" })
        {
            Send("LEFT");
            Assert.Equal(expected, Reply());
        }
        Send("TURN_OFF");
        AssertIntensities(0, 3);
    }

    [Fact]
    public void DirectChoiceSelectsADeviceAndAllLightsGoesBackToBothWhite()
    {
        Play();
        Send("RIGHT_LIGHT", "TURN_OFF");
        AssertIntensities(0, 3);
        AssertColourCycle(right);
        Send("CHANGE_COLOR", "LEFT_LIGHT", "CHANGE_COLOR");
        Assert.Equal(Color.red, left.color);

        Send("ALL_LIGHTS");
        Assert.Equal(Color.white, right.color);
        Assert.Equal(Color.white, left.color);
        Send("TURN_ON");
        AssertIntensities(3, 3);

        Send("BLINDS", "ALL_DEVICES", "INCREASE");
        AssertIntensities(3.2f, 3.2f);
        Send("ONE_DEVICE", "INCREASE");
        Assert.Equal(27.2f, blinds.transform.position.y, 3);
        Send("ALL_LIGHTS", "ONE_DEVICE", "RIGHT");
        Assert.Equal("RIGHT LIGHT", Reply());
    }

    [Fact]
    public void UnknownOrUnquotedCommandsChangeNothing()
    {
        Play();
        Deliver("TURN_OFF");
        Send("DIM");
        AssertIntensities(3, 3);
    }

    [Fact]
    public void IncreaseStopsAboveSixAndOnlyTheRightLampIsChecked()
    {
        Play();
        right.intensity = 6.1f;
        Send("INCREASE");
        // At 6.1 neither lamp rises, even though the left is at 3; at exactly 6 both rise by 0.2.
        AssertIntensities(6.1f, 3);
        right.intensity = 6;
        Send("INCREASE");
        AssertIntensities(6.2f, 3.2f);
    }

    [Fact]
    public void WithNoControllerStartReturnsAndTheCameraStillPans()
    {
        // With the server stopped first, Start has nothing to connect to; the pan still moves 0.5
        // × 3 = 1.5.
        server.Stop();
        camera.SendMessage("Start");
        Time.deltaTime = 0.5f;
        Input.heldKeys.Add(KeyCode.RightArrow);
        camera.SendMessage("Update");
        Input.heldKeys.Clear();
        Assert.Equal(new Vector3(1.5f, 0, 0), camera.transform.position);
    }
}
