using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SceneStartTests
{
    [Fact]
    public void NewGameStarts()
    {
        var scene = new SpaceScene().Space();
        scene.Seconds(140);
        scene.AssertNoExceptions();
    }
}
