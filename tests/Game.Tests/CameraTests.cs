/*
 * Covers the camera and background. The camera follows the controlled astronaut, zooms, turns with
 * its position around the planet and shakes. The background layer tracks the camera's position and
 * rotation. Sprites are ordered by kind. The star-sign search must end when no star is visible.
 * Each test builds a space-only scene.
 */
using System.Linq;
using GeneralNameSpace;
using UnityEngine;
using Xunit;

/// <summary>S15: the camera follows, turns and zooms to the controlled object and shakes; the
/// background follows the camera; sprites draw in order of their kind.</summary>
public class CameraTests
{
    /// <summary>
    /// Largest distance from a point to any sprite under the layer, used to check that stars and
    /// rocks stay within reach of the camera.
    /// </summary>
    static float Farthest(Transform layer, Vector3 from) => layer.GetComponentsInChildren<SpriteRenderer>().Max(r => Vector2.Distance(r.transform.position, from));

    [Fact]
    public void CameraFollowsTurnsAndZoomsAndTheBackgroundFollowsIt()
    {
        SpaceScene scene = new SpaceScene().Space();
        scene.Frames(2);
        SC sc = scene.sc;
        Transform camera = sc.mainCameraT, astronaut = sc.controledObject.transform;
        Background background = sc.background;
        // The background fills 700 dynamic stars and 100 dynamic rocks.
        Assert.Equal((700, 100), (background.dynamicStars.GetComponentsInChildren<DynamicStar>().Length, background.dynamicRocks.GetComponentsInChildren<DynamicRock>().Length));
        scene.Seconds(3f);
        // At the start point, after three seconds the orthographic size is 14. The camera sits
        // within 0.3 of two units above the astronaut.
        Assert.Equal(14f, sc.mainCamera.orthographicSize, 0);
        Assert.True(Vector2.Distance(camera.position, astronaut.position + new Vector3(0, 2)) < 0.3f, camera.position.ToString());
        Assert.True(background.spaceCrafts.GetComponentsInChildren<SpaceCraft>().Length > 0);

        // The astronaut is moved 45 units to the right of the planet's centre.
        astronaut.position = sc.elysiumT.position + new Vector3(45, 0);
        scene.Seconds(4f);
        // Four seconds later the size is 10 and the camera's up points along world right. The
        // offset is now (2, 0), still two units along the camera's up.
        Assert.Equal(10f, sc.mainCamera.orthographicSize);
        Assert.True(Vector2.Distance(camera.position, astronaut.position + new Vector3(2, 0)) < 0.3f, camera.position.ToString());
        Assert.True(Vector2.Dot(camera.up, Vector2.right) > 0.999f);
        Assert.Equal((Vector2)camera.position, (Vector2)background.relativeBackground.position);
        Assert.True(background.relativeBackground.rotation == camera.rotation);
        // Reach is AspectDistance × 1.1 + 0.5. No star or rock sprite may lie farther from the
        // camera than that.
        float reach = sc.AspectDistance() * 1.1f + 0.5f;
        Assert.True(Farthest(background.dynamicStars, camera.position) < reach);
        Assert.True(Farthest(background.dynamicRocks, camera.position) < reach);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void ShakeJoltsTheCameraAndDiesAway()
    {
        SpaceScene scene = new SpaceScene().Space();
        scene.Frames(2);
        // Six seconds give the camera time to come to rest, so the shake is measured from a still
        // position.
        scene.Seconds(6f);
        Transform camera = scene.sc.mainCameraT;
        Vector2 still = camera.position;
        scene.sc.mainCameraControl.SetCameraShake(0.5f);
        float jolt = 0;
        // The largest displacement over ten frames must exceed 0.05. By 2.5 seconds later the
        // camera is back within 0.01 of where it was.
        for (int i = 0; i < 10; i++)
        {
            scene.Frames(1);
            jolt = Mathf.Max(jolt, Vector2.Distance(still, camera.position));
        }
        Assert.True(jolt > 0.05f);
        scene.Seconds(2.5f);
        Assert.True(Vector2.Distance(still, camera.position) < 0.01f);
    }

    [Fact]
    public void SpritesDrawByKindWithTheControlledAstronautOnTop()
    {
        SpaceScene scene = new SpaceScene().Space();
        scene.Frames(2);
        SC sc = scene.sc;
        Vector3 at = sc.controledObject.transform.position + new Vector3(3, 0);
        SpaceObject rock = sc.spawner.Create(SpaceType.Rock, at);
        SpaceObject box = sc.spawner.Create(SpaceType.EnergyBox, at);
        // An object's order is the highest sortingOrder among its sprites.
        int Order(SpaceObject o) => o.GetComponentsInChildren<SpriteRenderer>().Max(r => r.sortingOrder);
        int astronaut = Order(sc.controledObject);
        // A rock and a box spawned at the same point must sort rock below box below the astronaut.
        // Every box under spaceT must sort below the astronaut.
        Assert.True(astronaut > Order(box) && Order(box) > Order(rock), astronaut + " " + Order(box) + " " + Order(rock));
        Assert.True(sc.spaceT.GetComponentsInChildren<Box>().All(b => Order(b) < astronaut));
    }

    [Fact]
    public async System.Threading.Tasks.Task NoStarSignWhileNoStarIsVisible()
    {
        SpaceScene scene = new SpaceScene().Space();
        scene.Frames(2);
        DynamicStars stars = scene.sc.background.dynamicStarsController;
        // Every star's renderer is disabled, so no star counts as visible.
        foreach (DynamicStar star in scene.sc.background.dynamicStars.GetComponentsInChildren<DynamicStar>()) star.rnd.enabled = false;

        // Run aside, so a search that never ends fails the test instead of stopping the run.
        var sign = System.Threading.Tasks.Task.Run(stars.StarSign);
        // WhenAny returns whichever task completes first, so the assertion passes only if the sign
        // search finishes within five seconds.
        Assert.Same(sign, await System.Threading.Tasks.Task.WhenAny(sign, System.Threading.Tasks.Task.Delay(5000)));
        scene.AssertNoExceptions();
    }
}
