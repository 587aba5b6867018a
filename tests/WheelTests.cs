using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

public class WheelTests
{
    [Fact]
    public void ArrowsSpinTheWheelPastTheDefaultCapToTheMotionLimitAndUpWinsOverDown()
    {
        Game.Open("Wheel");
        Rigidbody wheel = Game.Find<ExampleWheelController>().GetComponent<Rigidbody>();
        for (int i = 0; i < 40; i++) Game.Play("UpArrow");
        // Forty up-arrow presses must push the x angular velocity below -25, past the default cap,
        // while the last shown line reports the motion amount as 0.25.
        Assert.True(wheel.angularVelocity.x < -25);
        Assert.EndsWith("material PostFX - Motion Vectors: _MotionAmount = 0.25\n", Game.Shown);

        float spin = wheel.angularVelocity.x;
        // Both arrows in one play still lower x further, so up outweighs down.
        Game.Play("UpArrow DownArrow");
        Assert.True(wheel.angularVelocity.x < spin);
        // Eighty down presses reverse the spin until the motion amount shows -0.25.
        for (int i = 0; i < 80; i++) Game.Play("DownArrow");
        Assert.Contains("_MotionAmount = -0.25", Game.Shown);
    }

    [Fact]
    public void MaterialFactoryCachesOneMaterialAShaderAndDisposesThemAll()
    {
        Game.Open("Wheel");
        var factory = new MaterialFactory();
        Material material = factory.Get("Hidden/Post FX/Motion Vectors");
        Assert.Same(material, factory.Get("Hidden/Post FX/Motion Vectors"));
        Assert.Equal("PostFX - Motion Vectors", material.name);
        Assert.Equal(HideFlags.DontSave, material.hideFlags);

        // Unknown shaders throw until Host registers them; names take the last path segment after
        // "PostFX - ".
        Assert.Throws<ArgumentException>(() => factory.Get("Custom"));
        Host.AddShader("Custom");
        Assert.Equal("PostFX - Custom", factory.Get("Custom").name);

        factory.Dispose();
        // Unity's == reports the destroyed material as null, and Get then builds a fresh one.
        Assert.True(material == null);
        Assert.NotSame(material, factory.Get("Hidden/Post FX/Motion Vectors"));
    }
}
