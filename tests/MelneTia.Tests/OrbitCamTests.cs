using UnityEngine;
using Xunit;

public class OrbitCamTests
{
    [Fact]
    public void OrbitsTheTargetWithTheMouseAndClampsThePitch()
    {
        Engine.Start();
        var target = new GameObject("target");
        target.transform.position = new Vector3(1, 2, 3);
        var cam = new GameObject("cam").AddComponent<OrbitCam>();
        var body = cam.gameObject.AddComponent<Rigidbody>();
        cam.target = target.transform;
        Input.SetAxis("Mouse X", 2f);
        Input.SetAxis("Mouse Y", -10f);
        try
        {
            Player.Frame();
            Assert.True(body.freezeRotation);
            Assert.Equal(24f, cam.transform.eulerAngles.x, 3);
            Assert.Equal(10f, cam.transform.eulerAngles.y, 3);
            for (int i = 0; i < 3; i++) Player.Frame();
            Assert.Equal(80f, cam.transform.eulerAngles.x, 3);
            Assert.Equal(40f, cam.transform.eulerAngles.y, 3);
            Assert.Equal(10f, Vector3.Distance(cam.transform.position, target.transform.position), 3);
            Assert.True(cam.transform.position + cam.transform.forward * 10f == target.transform.position);
        }
        finally
        {
            Input.SetAxis("Mouse X", 0f);
            Input.SetAxis("Mouse Y", 0f);
        }
        Assert.Equal(10f, OrbitCam.ClampAngle(370f, -20f, 80f));
        Assert.Equal(-20f, OrbitCam.ClampAngle(-380f, -20f, 80f));
    }
}
