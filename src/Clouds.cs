using UnityEngine;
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
}
