/*
 * Moves the stage camera off y = 0 and checks one frame and 0.1 s later that only y was set back
 * to 0.
 */
using UnityEngine;
using Xunit;

public class CameraLockTests : GameTest
{
    [Fact]
    public void HoldsYAtZeroAndKeepsXAndZ()
    {
        Stage();
        Transform cam = Find("Main Camera").transform;
        cam.position = new Vector3(2f, 3f, -10f);
        Play("wait 0.02");
        Assert.Equal(new Vector3(2f, 0f, -10f), cam.position);
        Play("wait 0.1");
        Assert.Equal(new Vector3(2f, 0f, -10f), cam.position);
    }
}
