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
        var font = new Font("Arial") { material = new Material((Shader)null) };
        var bench = new GameObject("Benchmark").AddComponent<Benchmark03>();
        bench.SpawnType = spawnType;
        bench.NumberOfNPC = 5;
        bench.TheFont = font;
        Player.Frame();

        var tmp = Object.FindObjectsOfType<TextMeshPro>();
        var meshes = Object.FindObjectsOfType<TextMesh>();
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
}
