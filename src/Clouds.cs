using UnityEngine;
using UnityScript.Lang;
using System;
using Boo.Lang.Runtime;

[Serializable]
public class Clouds : GJParticleSystem
{
    [NonSerialized]
    public static Material material;
    [NonSerialized]
    private static GameObject cloud_prefab;
    [NonSerialized]
    protected static Clouds me;
    [NonSerialized]
    protected static int[] MAX_CLOUDS = new int[4];
    [NonSerialized]
    private static int PADDING = 500;

    public static void Create()
    {
        if(MainGame.prefs.clouds) new Clouds();
    }
    
    public static void SetAlpha(float alpha)
    {
    }

    public override void OnSetCameraOffset(float x, float y)
    {
        int i = 0;
        float distance = PADDING * 2;
        foreach(GJParticle p in particles)
        {
            // Inclusive test, so the first MAX_CLOUDS[0]+1 particles move twice as far.
            float f = (i <= MAX_CLOUDS[0] ? 2 : 1);
            // Offset is scaled by 2*f/retina_factor, so with x=10 and retina_factor 2 the first
            // group moves 20, the rest 10.
            p.MoveBy(x*f*2/MainGame.prefs.retina_factor, y*f*2/MainGame.prefs.retina_factor, distance);
            i++;
        }
        base.OnSetCameraOffset(x, y);
    }

    protected override void Update()
    {
        float distance = PADDING * 2;
        foreach(GJParticle p in particles)
        {
            p.Move(distance);
        }
        // Alpha is only recomputed while a fade is running.
        if(fading_alpha != 0)
            UpdateAlpha();
    }

    static Clouds()
    {
        // Clouds of each sprite cloud_1..cloud_4, in this order; group 0 is the near layer.
        MAX_CLOUDS[0] = 2;
        MAX_CLOUDS[1] = 2;
        MAX_CLOUDS[2] = 3;
        MAX_CLOUDS[3] = 3;
    }

    /// <summary>
    /// As Birds: the base builds the sprites, then each group takes its sprite from the
    /// flying_objects atlas. Clouds start anywhere in the padded area and drift right, the near
    /// ones twice as fast.
    /// </summary>
    public Clouds()
        : base(MAX_CLOUDS[0] + MAX_CLOUDS[1] + MAX_CLOUDS[2] + MAX_CLOUDS[3], string.Empty)
    {
        me = this;
        exAtlas atlas = GJCommon.LoadResource("SpriteAtlases/flying_objects") as exAtlas;
        int i = 0;
        for (int group = 0; group < MAX_CLOUDS.Length; group++)
        {
            int index = atlas.GetIndexByName("cloud_" + (group + 1));
            if (index == -1)
                Debug.LogError("Couldn't find sprite for a cloud: cloud_" + (group + 1));
            for (int n = 0; n < MAX_CLOUDS[group]; n++, i++)
            {
                GJParticle p = particles[i];
                if (index != -1)
                    p.spr.SetSprite(atlas, index, false);
                p.vx = group == 0 ? 0.3f : 0.15f;
                p.SetRandomPos(PADDING);
            }
        }
    }
}
