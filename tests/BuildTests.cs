/*
 * Checks that a pooled hit effect hides itself between 0.2 and 0.35 seconds, and that it is handed
 * out again with its timer back at 0.3.
 */
using Cysano;
using UnityEngine;
using Xunit;

public class BuildTests : GameTest
{
    [Fact]
    public void PooledEffectHidesAfterItsTimeAndGetsItBackWhenReused()
    {
        Launch();
        GameObject fx = ObjectPooling.instance.GetPooledObject("HitEffect");
        fx.SetActive(true);
        FrameDriver.Advance(0.2f);
        Assert.True(fx.activeSelf);
        FrameDriver.Advance(0.15f);
        Assert.False(fx.activeSelf);
        Assert.Same(fx, ObjectPooling.instance.GetPooledObject("HitEffect"));
        fx.SetActive(true);
        Assert.Equal(0.3f, fx.GetComponent<DeactivateTime>().currentTime, 3);
    }
}
