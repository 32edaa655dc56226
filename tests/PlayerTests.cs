/*
 * Drives Move, MouseLook, SceneChanger and Building one frame at a time. Each test sets that
 * frame's input with Input.SetFrame, calls the script's private Start or Update by reflection
 * through Call, and checks transforms with AssertNear. Input, Cursor and Application.quitting are
 * static, so each test first sets or resets what it reads. Call and AssertNear are internal, and
 * CityTests uses them too.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Tests of later files change the working directory and the engine stand-in's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlayerTests
{
    // Unity calls a component's private Start and Update by name.
    internal static void Call(object component, string method) =>
        component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(component, null);

    /// <summary>
    /// SetFrame replaces the whole frame, so only this axis is set; GetAxis reads any other axis as
    /// 0, and the keys pass straight through.
    /// </summary>
    static void Frame(string axis, float value, params KeyCode[] keysDown) =>
        Input.SetFrame(new Dictionary<string, float> { [axis] = value }, keysDown);

    /// <summary>
    /// The tolerance on each axis is 1e-5 of the expected value plus 1e-3: expected 444.54 allows
    /// about ±0.0054, and expected 0 allows ±0.001.
    /// </summary>
    internal static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, Math.Abs(expected.x) * 1e-5f + 1e-3f);
        Assert.Equal(expected.y, actual.y, Math.Abs(expected.y) * 1e-5f + 1e-3f);
        Assert.Equal(expected.z, actual.z, Math.Abs(expected.z) * 1e-5f + 1e-3f);
    }

    [Fact]
    public void MoveWalksRightAndForwardOfTheFacingBySpeedTimesDeltaTime()
    {
        var player = new GameObject();
        player.transform.localRotation = Quaternion.Euler(0, 90, 0);
        var move = player.AddComponent<Move>();
        move.controller = player.AddComponent<CharacterController>();

        // No keys are passed, so the params array is empty. Vertical 0.5 gives 0.5 × 20 × 0.02 =
        // 0.2 along forward, which is +x. Horizontal 1 gives 1 × 20 × 0.02 = 0.4 along right,
        // which is -z.
        Input.SetFrame(new Dictionary<string, float> { ["Horizontal"] = 1, ["Vertical"] = 0.5f });
        Call(move, "Update");

        // Facing +x, right is -z: 20 units a second for 0.02 s.
        AssertNear(new Vector3(0.2f, 0, -0.4f), player.transform.position);
    }

    [Fact]
    public void MouseLookLocksTheCursorPitchesWithinNinetyDegreesAndTurnsTheBody()
    {
        // Cursor is static, so the lock is cleared first; otherwise a Locked value left by an
        // earlier run would let the next assertion pass without Start.
        Cursor.lockState = CursorLockMode.None;
        var body = new GameObject();
        var look = new GameObject().AddComponent<MouseLook>();
        look.playerBody = body.transform;

        Call(look, "Start");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        // At 200 × 0.02 per unit, Mouse Y 100 asks for 400° and then -200 asks for a further
        // -800°. Forward ends straight up and then straight down, so the pitch stops at ±90°.
        Frame("Mouse Y", 100);
        Call(look, "Update");
        AssertNear(new Vector3(0, 1, 0), look.transform.forward);
        Frame("Mouse Y", -200);
        Call(look, "Update");
        AssertNear(new Vector3(0, -1, 0), look.transform.forward);

        // 22.5 × 200 × 0.02 s = 90° of yaw.
        Frame("Mouse X", 22.5f);
        // Mouse Y is 0 in this frame, so only yaw changes, and it is seen on the body, whose
        // forward turns from +z to +x.
        Call(look, "Update");
        AssertNear(new Vector3(1, 0, 0), body.transform.forward);
    }

    [Fact]
    public void EscapeQuitsFromTheMenuAndFromTheMap()
    {
        int quits = 0;
        Action quit = () => quits++;
        // The handler is added to a static event and removed in finally, so Quit calls in later
        // tests do not reach it, even after a failed assertion.
        Application.quitting += quit;
        try
        {
            foreach (MonoBehaviour script in new MonoBehaviour[] { new GameObject().AddComponent<SceneChanger>(), new GameObject().AddComponent<Building>() })
            {
                // The count is reset for each script. A frame without Escape must not quit, and
                // one with Escape must raise quitting exactly once.
                quits = 0;
                Frame("Vertical", 1);
                Call(script, "Update");
                Assert.Equal(0, quits);
                Frame("Vertical", 0, KeyCode.Escape);
                Call(script, "Update");
                Assert.Equal(1, quits);
            }
        }
        finally
        {
            Application.quitting -= quit;
        }
    }
}
