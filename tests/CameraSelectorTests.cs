/*
 * Checks VirtualCameraSelector built through Program.Selector. After Awake the first of three
 * cameras has priority 20 and the others 1. Changing to the third swaps them. Changing to a camera
 * not in the list logs a message, raises that camera to 20 and leaves every listed camera at 1.
 */
using System;
using System.IO;
using System.Linq;
using Cinemachine;
using UnityEngine;
using Xunit;

public class CameraSelectorTests
{
    [Fact]
    public void SelectorRaisesTheCameraGivenAndLowersTheOneBefore()
    {
        Engine.Reset();
        CinemachineVirtualCamera[] cameras = Enumerable.Range(0, 3).Select(i => new GameObject("Camera" + i).AddComponent<CinemachineVirtualCamera>()).ToArray();
        VirtualCameraSelector selector = Program.Selector(cameras);
        Assert.Equal(new[] { 20, 1, 1 }, cameras.Select(c => c.Priority));
        selector.ChangeCamera(cameras[2]);
        Assert.Equal(new[] { 1, 1, 20 }, cameras.Select(c => c.Priority));
        Assert.Equal(2, selector.CurrentCameraNum());
        Assert.Same(cameras[2], selector.CurrentCamera());

        CinemachineVirtualCamera other = new GameObject("Other").AddComponent<CinemachineVirtualCamera>();
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Debug.Log writes to Console here, so redirecting Console.Out captures the selector's
        // message; the writer is restored before the asserts run.
        Console.SetOut(log);
        selector.ChangeCamera(other);
        Console.SetOut(console);
        Assert.Contains("カメラはリストにありません", log.ToString());
        Assert.Equal(20, other.Priority);
        Assert.Equal(new[] { 1, 1, 1 }, cameras.Select(c => c.Priority));
    }
}
