/*
 * Two scene tests drive frames through World and read back the results. The first starts Main and
 * checks that two sprite-sequence images advance one frame per fixed step and wrap around. The
 * second builds a canvas at scale 2 with a drag item and a target, then checks where drops land.
 * Index reads a frame number from a sprite's name.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AnimationTests
{
    /// <summary>
    /// Takes the digits after the last underscore of the sprite's name as the frame number, so
    /// cat_12 gives 12. A name with no underscore is parsed whole, because LastIndexOf gives -1 and
    /// the substring then starts at 0.
    /// </summary>
    static int Index(Image image)
    {
        string name = image.sprite.name;
        return int.Parse(name.Substring(name.LastIndexOf('_') + 1));
    }

    [Fact]
    public void XlzFramesAdvanceEachFixedStepAndWrap()
    {
        World.Start("Main");
        Transform xlz = World.Find("Xlz").transform;
        Image cat = xlz.Find("cat").GetComponent<Image>(), boy = xlz.Find("boy").GetComponent<Image>();
        bool catWrapped = false, boyWrapped = false;
        // 130 steps is more than either cycle length (128 and 37), so both images must pass their
        // last frame at least once; the final assertion checks this.
        for (int i = 0; i < 130; i++)
        {
            int catWas = Index(cat), boyWas = Index(boy);
            World.Frame();
            // Each frame must move exactly one index on: the cat goes from 127 to 0 and the boy
            // from 36 to 0.
            Assert.Equal((catWas + 1) % 128, Index(cat));
            Assert.Equal((boyWas + 1) % 37, Index(boy));
            catWrapped |= catWas == 127;
            boyWrapped |= boyWas == 36;
        }
        Assert.True(catWrapped && boyWrapped);
    }

    [Fact]
    public void DragByInterfaceKeepsADropNearItsTarget()
    {
        World.Start("Main");
        GameObject root = new GameObject("DragRoot");
        Canvas canvas = root.AddComponent<Canvas>();
        // At scaleFactor 2 the screen movement is halved in local space, so a drag of (400, 100)
        // should leave the item at (200, 50).
        canvas.scaleFactor = 2;
        GameObject target = new GameObject("Target");
        target.transform.SetParent(root.transform);
        target.transform.localPosition = new Vector3(300, 0, 0);
        GameObject item = new GameObject("Item");
        item.transform.SetParent(root.transform);
        item.AddComponent<CanvasGroup>();
        DragByInterface drag = item.AddComponent<DragByInterface>();
        // The canvas field is private, so reflection sets it before the first frame runs.
        typeof(DragByInterface).GetField("canvas", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(drag, canvas);
        drag.PzObj = target.transform;
        World.Frame();

        Runtime.Drag(item, new Vector2(400, 100));
        Assert.Equal(new Vector3(200, 50, 0), item.transform.localPosition);
        // This drop would land at (-100, 50), far from the target at (300, 0), and the item is
        // expected back at the origin where it started. The first drop, about 112 units from the
        // target, stayed where it fell.
        Runtime.Drag(item, new Vector2(-600, 0));
        Assert.Equal(new Vector3(0, 0, 0), item.transform.localPosition);
    }
}
