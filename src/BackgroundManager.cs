/*
 * Draws the scrolling scenery behind play: two mountain strips that move at different rates as the
 * player advances, a pulsing sun, drifting clouds, and sky, platform and floating-item art for
 * each theme. BackgroundManager finds its child objects in Awake, and SetTheme loads textures from
 * Resources and swaps them in. Each frame, Update spawns, moves and removes clouds and animates
 * the sun. AnimateMountain is driven from outside with a running distance, while TileBackground
 * and AnimateTile hold the state of each layer and sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class BackgroundTheme
{
    /// <summary>
    /// Picks the Resources folder Background/Theme{themeIdx+1}, so 0 loads from Theme1.
    /// </summary>
    public int themeIdx;
    
    /// <summary>
    /// Index into texSun; in SetTheme a negative value hides the sun.
    /// </summary>
    public int sunIdx;
    
    /// <summary>
    /// Picks the folder Background/Platform Theme{platformIdx+1} for both platform materials.
    /// </summary>
    public int platformIdx;
    
    /// <summary>
    /// Index into both floatingItemPrefab and floatingItemPos; a negative value means no floating
    /// item.
    /// </summary>
    public int floatingIdx;
}

/// <summary>
/// A strip of two side-by-side parts whose materials show two consecutive images from allTiles.
/// Shifting the strip left, then jumping back by one part width while stepping the images, makes
/// the sequence loop without a visible seam.
/// </summary>
[Serializable]
public class TileBackground
{
    [NonSerialized]
    public UnityEngine.GameObject plain;

    [NonSerialized]
    public UnityEngine.Material tile1;

    [NonSerialized]
    public UnityEngine.Material tile2;

    [NonSerialized]
    public UnityEngine.Texture2D[] allTiles;

    [NonSerialized]
    public int curTile;

    public virtual void SetTileImages(UnityEngine.Texture2D[] allTiles)
    {
        // Resets to the first image and x = 0, so a theme change always starts the strip from the
        // beginning.
        this.allTiles = allTiles;
        this.UpdateTileImage(0);
        UnityEngine.Vector3 position = this.plain.transform.localPosition;
        position.x = 0;
        this.plain.transform.localPosition = position;
    }
    
    public virtual void Animate(float offset, float nextTileThreshold)
    {
        UnityEngine.Vector3 position = this.plain.transform.localPosition;
        position.x = position.x - offset;
        this.plain.transform.localPosition = position;
        // At most one wrap happens per call. With threshold 247.5, x at -240 and offset 10 gives
        // -250, which is pulled back to -2.5 while the images advance, so Part 1 now shows what
        // Part 2 showed.
        if (this.plain.transform.localPosition.x < -nextTileThreshold)
        {
            position = this.plain.transform.localPosition;
            position.x = position.x + nextTileThreshold;
            this.plain.transform.localPosition = position;
            // The modulo wraps the index, so with five images index 4 steps back to 0.
            this.UpdateTileImage((this.curTile + 1) % this.allTiles.Length);
        }
    }
    
    private void UpdateTileImage(int curTile)
    {
        this.curTile = curTile;
        this.tile1.mainTexture = this.allTiles[curTile];
        // Part 2 always shows the image after Part 1's, wrapping to the first image after the
        // last.
        this.tile2.mainTexture = this.allTiles[(curTile + 1) % this.allTiles.Length];
    }
}

/// <summary>
/// One animated sprite. Type 1 drifts left by a fixed step per call until it leaves its bounds;
/// type 2 pulses its scale between two limits while slowly turning.
/// </summary>
[Serializable]
public class AnimateTile
{
    private UnityEngine.GameObject plain;
    
    private int animType;
    
    private UnityEngine.Vector2 speed;
    
    private UnityEngine.Rect bounds;
    
    /// <summary>
    /// x is the minimum scale, y the maximum and z the signed step added on each call; Animate
    /// flips the sign of z at each limit.
    /// </summary>
    private UnityEngine.Vector3 scaleRange;
    
    public virtual void InitWithFlyAnim(UnityEngine.GameObject prefab, Texture2D image, float scale, UnityEngine.Rect bounds)
    {
        this.bounds = bounds;
        this.animType = 1;
        this.plain = UnityEngine.Object.Instantiate(prefab) as GameObject;
        // Parents the new object under the object found at this path, so its local position is in
        // that object's space.
        this.plain.transform.parent = UnityEngine.GameObject.Find("/Main Camera/Background Manager").transform;
        this.SetMainTexture(image);
        this.plain.transform.localScale = new UnityEngine.Vector3(scale, 1, scale);
        // Starts on the right edge of bounds. For clouds, the bounds (-120,-80,240,160) give x =
        // 120 and y = 16 + Random(-80,80) * 0.6, which lies between -32 and 64.
        this.plain.transform.localPosition = new UnityEngine.Vector3(bounds.x + bounds.width, bounds.height * 0.1f + UnityEngine.Random.Range(bounds.y, bounds.y + bounds.height) * 0.6f, this.plain.transform.localPosition.z);
        // The horizontal step lies between -0.4 and -0.15 per call and is not scaled by frame
        // time.
        this.speed = new UnityEngine.Vector2(-0.25f + UnityEngine.Random.Range(-0.15f, 0.1f), 0);
    }
    
    public virtual void InitWithZoomAnim(UnityEngine.GameObject go, Texture2D image, UnityEngine.Vector3 scaleRange)
    {
        this.scaleRange = scaleRange;
        this.animType = 2;
        this.plain = go;
        this.SetMainTexture(image);
        // Starts at the minimum scale; only x and z scale, and y stays 1.
        this.plain.transform.localScale = new UnityEngine.Vector3(scaleRange.x, 1, scaleRange.x);
    }
    
    public virtual void Animate()
    {
        if (this.animType == 1)
        {
            this.plain.transform.localPosition = this.plain.transform.localPosition + (UnityEngine.Vector3)this.speed;
        }
        else if (this.animType == 2)
        {
            // For the sun's range (13, 16, 0.02), the scale grows by 0.02 per frame for roughly
            // 150 frames, then shrinks back the same way.
            float scale = this.plain.transform.localScale.x + this.scaleRange.z;
            this.plain.transform.localScale = new UnityEngine.Vector3(scale, 1, scale);
            if (scale > this.scaleRange.y)
            {
                this.scaleRange.z = -UnityEngine.Mathf.Abs(this.scaleRange.z);
            }
            else if (scale < this.scaleRange.x)
            {
                this.scaleRange.z = UnityEngine.Mathf.Abs(this.scaleRange.z);
            }
            // Turns 0.2 degrees about the up axis on every call.
            this.plain.transform.Rotate(UnityEngine.Vector3.up * 0.2f);
        }
    }
    
    public virtual bool IsOutOfBounds()
    {
        // Only fly tiles set bounds; for a zoom tile the rect keeps its default value.
        return !this.bounds.Contains(new UnityEngine.Vector2(this.plain.transform.localPosition.x, this.plain.transform.localPosition.y));
    }
    
    public virtual void SetMainTexture(UnityEngine.Texture2D image)
    {
        if (this.plain != null)
        {
            // A null image hides the renderer instead of clearing its texture. Reading
            // renderer.material gives this object its own material instance, so the prefab's
            // shared material is left unchanged.
            if (image == null)
            {
                this.plain.renderer.enabled = false;
            }
            else
            {
                this.plain.renderer.enabled = true;
                this.plain.renderer.material.mainTexture = image;
            }
        }
    }
    
    public virtual void Destroy()
    {
        if (this.plain != null)
        {
            // Unity removes the object at the end of the frame, with the material instance that
            // SetMainTexture gave it; UpdateClouds also drops the AnimateTile from its list.
            UnityEngine.Object.Destroy(this.plain.renderer.material);
            UnityEngine.Object.Destroy(this.plain);
        }
    }
}

[Serializable]
public class BackgroundManager : MonoBehaviour
{
    public GameLogic gameLogic;
    
    public BackgroundTheme[] themes;
    
    public Texture2D[] texSun;
    
    public Texture2D[] texCloud;
    
    public GameObject cloudPrefab;
    
    public Material mtlPlatformSurface;
    
    public Material mtlPlatformBase;
    
    public GameObject[] floatingItemPrefab;
    
    public Vector3[] floatingItemPos;
    
    private int curTheme;
    
    private Material mtlSky;
    
    private TileBackground mountain1;
    
    private TileBackground mountain2;
    
    private UnityScript.Lang.Array clouds;
    
    /// <summary>
    /// Holds the Time.time after which the next cloud spawns; starting at 0 makes the first Update
    /// spawn one.
    /// </summary>
    private float newCloudDelay;
    
    private AnimateTile sun;
    
    private GameObject floatingItem;
    
    /// <summary>
    /// The largest distance already applied to the mountains since the last reset; AnimateMountain
    /// moves them only by growth beyond it.
    /// </summary>
    private float lastAdvanceDistance;
    
    public virtual void Awake()
    {
        // Expects children named Sky, Mountain 1 and Mountain 2, with Part 1 and Part 2 renderers
        // under each mountain.
        this.mtlSky = this.transform.Find("Sky").renderer.material;
        this.mountain1 = new TileBackground();
        this.mountain1.plain = this.transform.Find("Mountain 1").gameObject;
        this.mountain1.tile1 = this.mountain1.plain.transform.Find("Part 1").renderer.material;
        this.mountain1.tile2 = this.mountain1.plain.transform.Find("Part 2").renderer.material;
        this.mountain2 = new TileBackground();
        this.mountain2.plain = this.transform.Find("Mountain 2").gameObject;
        this.mountain2.tile1 = this.mountain2.plain.transform.Find("Part 1").renderer.material;
        this.mountain2.tile2 = this.mountain2.plain.transform.Find("Part 2").renderer.material;
        this.clouds = new UnityScript.Lang.Array();
        this.newCloudDelay = 0;
        this.sun = new AnimateTile();
        // curTheme is still 0 here, so themes must be non-empty and theme 0's sunIdx must be a
        // valid texSun index, even though SetTheme accepts a negative one.
        this.sun.InitWithZoomAnim(this.transform.Find("Sun").gameObject, this.texSun[this.themes[this.curTheme].sunIdx], new UnityEngine.Vector3(13, 16, 0.02f));
        this.SetTheme(0);
    }
    
    public virtual void Update()
    {
        this.UpdateClouds();
        this.sun.Animate();
    }
    
    public virtual void SetTheme(int theme)
    {
        // Wraps larger indices, so 5 with three themes selects theme 2. The argument must not be
        // negative, because the C# remainder keeps the sign.
        this.curTheme = theme % this.themes.Length;
        int themeIdx = this.themes[this.curTheme].themeIdx;
        this.mtlSky.mainTexture = UnityEngine.Resources.Load("Background/Theme" + (themeIdx + 1) + "/sky") as UnityEngine.Texture2D;
        Texture2D[] mountain1Tiles = new UnityEngine.Texture2D[5];
        Texture2D[] mountain2Tiles = new UnityEngine.Texture2D[5];
        for (int i = 0; i < 5; i = i + 1)
        {
            // Loads five images per layer; for example, themeIdx 0 loads Background/Theme1/m1_01
            // to m1_05 and m2_01 to m2_05.
            mountain1Tiles[i] = UnityEngine.Resources.Load("Background/Theme" + (themeIdx + 1) + "/m1_0" + (i + 1)) as UnityEngine.Texture2D;
            mountain2Tiles[i] = UnityEngine.Resources.Load("Background/Theme" + (themeIdx + 1) + "/m2_0" + (i + 1)) as UnityEngine.Texture2D;
        }
        this.mountain1.SetTileImages(mountain1Tiles);
        this.mountain2.SetTileImages(mountain2Tiles);
        this.sun.SetMainTexture(this.themes[this.curTheme].sunIdx < 0 ? null : this.texSun[this.themes[this.curTheme].sunIdx]);
        // These materials are assets assigned in the inspector, so every renderer that uses them
        // changes together.
        this.mtlPlatformBase.mainTexture = UnityEngine.Resources.Load("Background/Platform Theme" + (this.themes[this.curTheme].platformIdx + 1) + "/base") as UnityEngine.Texture2D;
        this.mtlPlatformSurface.mainTexture = UnityEngine.Resources.Load("Background/Platform Theme" + (this.themes[this.curTheme].platformIdx + 1) + "/surface") as UnityEngine.Texture2D;
        // The previous theme's item is removed before a new one may be created, so at most one
        // exists.
        if (this.floatingItem != null)
        {
            UnityEngine.Object.Destroy(this.floatingItem);
        }
        if (this.themes[this.curTheme].floatingIdx >= 0 && this.floatingItemPrefab[this.themes[this.curTheme].floatingIdx] != null)
        {
            this.floatingItem = UnityEngine.Object.Instantiate(this.floatingItemPrefab[this.themes[this.curTheme].floatingIdx]) as GameObject;
            this.floatingItem.transform.parent = this.transform;
            this.floatingItem.transform.localPosition = this.floatingItemPos[this.themes[this.curTheme].floatingIdx];
        }
        // After this reset, the next AnimateMountain call counts its distance from zero.
        this.lastAdvanceDistance = 0;
    }
    
    public virtual void SaveAnimation()
    {
        this.lastAdvanceDistance = 0;
    }
    
    public virtual void AnimateMountain(float newAdvanceDistance)
    {
        // Creates parallax: the near strip moves 2x the advance and wraps every 247.5 units, the
        // far one 1.2x and every 495. A distance of 10 then 15 moves mountain 1 by 10 and mountain
        // 2 by 6. A smaller distance is ignored and does not lower lastAdvanceDistance.
        if (newAdvanceDistance > this.lastAdvanceDistance)
        {
            float advance = newAdvanceDistance - this.lastAdvanceDistance;
            this.mountain1.Animate(advance * 2f, 247.5f);
            this.mountain2.Animate(advance * 1.2f, 495f);
            this.lastAdvanceDistance = newAdvanceDistance;
        }
    }
    
    private void UpdateClouds()
    {
        float now = UnityEngine.Time.time;
        // i advances only when no cloud was removed, because RemoveAt shifts the next cloud into
        // slot i.
        for (int i = 0; i < this.clouds.length; )
        {
            AnimateTile cloud = this.clouds[i] as AnimateTile;
            cloud.Animate();
            // Animate runs before the test, so a new cloud placed on the right edge has already
            // moved inward when it is first checked.
            if (cloud.IsOutOfBounds())
            {
                cloud.Destroy();
                this.clouds.RemoveAt(i);
            }
            else
            {
                i = i + 1;
            }
        }
        if (now > this.newCloudDelay)
        {
            AnimateTile newCloud = new AnimateTile();
            // Random.Range with int arguments excludes the upper bound, so every texCloud entry
            // can be picked; the scale is between 2 and 5.
            newCloud.InitWithFlyAnim(this.cloudPrefab, this.texCloud[UnityEngine.Random.Range(0, this.texCloud.Length)], UnityEngine.Random.Range(2f, 5f), new UnityEngine.Rect(-120, -80, 240, 160));
            this.clouds.Add(newCloud);
            // The next cloud arrives 4.5 to 8.5 seconds later.
            this.newCloudDelay = now + 4.5f + UnityEngine.Random.Range(0, 4f);
        }
    }
}
