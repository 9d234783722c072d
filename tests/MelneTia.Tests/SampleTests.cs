/*
 * Runs two example scripts in a scene. Benchmark03 spawns five labels, either TextMeshPro or
 * TextMesh depending on SpawnType. OrbitCam turns around a target under the mouse axes and clamps
 * its pitch. Each test builds its objects, runs Player.Frame and then reads the result.
 */
using System.Linq;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using Xunit;

public class SampleTests
{
    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void Benchmark03SpawnsItsLabelsOfTheKindSpawnTypeSelects(int spawnType)
    {
        Engine.Start();
        // The font carries a material because the TextMesh case checks that each renderer shares
        // it.
        var font = new Font("Arial") { material = new Material((Shader)null) };
        var bench = new GameObject("Benchmark").AddComponent<Benchmark03>();
        bench.SpawnType = spawnType;
        bench.NumberOfNPC = 5;
        bench.TheFont = font;
        Player.Frame();

        var tmp = Object.FindObjectsOfType<TextMeshPro>();
        var meshes = Object.FindObjectsOfType<TextMesh>();
        // SpawnType 0 spawns only TextMeshPro labels; the other value tested here, 1, spawns only
        // TextMesh ones.
        if (spawnType == 0)
        {
            Assert.Empty(meshes);
            Assert.Equal(5, tmp.Length);
            Assert.All(tmp, t => Assert.True(t.text == "@" && t.fontSize == 96 && t.alignment == TextAlignmentOptions.Center && (Color32)t.color is { r: 255, g: 255, b: 0 }));
        }
        else
        {
            Assert.Empty(tmp);
            Assert.Equal(5, meshes.Length);
            Assert.All(meshes, m => Assert.True(m.text == "@" && m.font == font && m.fontSize == 96 && m.GetComponent<Renderer>().sharedMaterial == font.material));
        }
    }

    [Fact]
    public void OrbitsTheTargetWithTheMouseAndClampsThePitch()
    {
        Engine.Start();
        var target = new GameObject("target");
        target.transform.position = new Vector3(1, 2, 3);
        var cam = new GameObject("cam").AddComponent<OrbitCam>();
        var body = cam.gameObject.AddComponent<Rigidbody>();
        cam.target = target.transform;
        // Input axes are static, so the finally block sets them back to 0 for later tests.
        Input.SetAxis("Mouse X", 2f);
        Input.SetAxis("Mouse Y", -10f);
        try
        {
            Player.Frame();
            Assert.True(body.freezeRotation);
            Assert.Equal(24f, cam.transform.eulerAngles.x, 3);
            // A Mouse X of 2 turns the yaw 10 degrees per frame: 10 after one frame and 40 after
            // four.
            Assert.Equal(10f, cam.transform.eulerAngles.y, 3);
            for (int i = 0; i < 3; i++) Player.Frame();
            // The pitch stops at the 80-degree upper limit.
            Assert.Equal(80f, cam.transform.eulerAngles.x, 3);
            Assert.Equal(40f, cam.transform.eulerAngles.y, 3);
            // The camera stays 10 units from the target and faces it.
            Assert.Equal(10f, Vector3.Distance(cam.transform.position, target.transform.position), 3);
            Assert.True(cam.transform.position + cam.transform.forward * 10f == target.transform.position);
        }
        finally
        {
            Input.SetAxis("Mouse X", 0f);
            Input.SetAxis("Mouse Y", 0f);
        }
        // 370 comes back as 10, wrapped by 360 into -20..80, and -380 comes back as the lower
        // bound -20.
        Assert.Equal(10f, OrbitCam.ClampAngle(370f, -20f, 80f));
        Assert.Equal(-20f, OrbitCam.ClampAngle(-380f, -20f, 80f));
    }
}
