/*
 * Animates ambient sky effects as particle systems: birds or seagulls fly in random directions
 * with flipped, frame-cycled sprites, and a rain layer of angled drops fades in and out on a
 * timer. Birds builds a table of atlas sprite indexes by direction and frame once, in its
 * constructor. The virtual OnInit hook runs first inside that constructor, so Seagulls can swap in
 * its own counts, speeds and names. Update then picks one table entry per bird. The rain's on/off
 * cycle lives in static fields advanced by the static Update, which only starts a fade once Create
 * has set instance.
 */
using System;
using System.Linq;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class Birds : GJParticleSystem
{
    [NonSerialized]
    protected static int MAX_BIRDS = 10;

    [NonSerialized]
    public static float PARALLAX_K = 1.4f;

    /// <summary>
    /// Margin given to SetRandomPos at spawn; doubled to 1000, it is also the bounds for Move and
    /// MoveBy.
    /// </summary>
    protected int PADDING;

    /// <summary>
    /// Global animation tick, raised once per elapsed FRAME_LEN; each bird adds its own phase from
    /// param1.
    /// </summary>
    protected int counter;

    /// <summary>
    /// Highest frame number, inclusive: Birds cycles 11 frames (0..10) and Seagulls 17.
    /// </summary>
    protected int FRAME_MAX;

    /// <summary>
    /// Left at its default of 0 by both classes here, so the table fill starts at frame 0.
    /// </summary>
    protected int FRAME_0;

    /// <summary>
    /// Seconds between animation ticks; 0.05 allows at most 20 ticks per second.
    /// </summary>
    protected float FRAME_LEN;

    protected float SPEED_X;

    protected float SPEED_Y;

    /// <summary>
    /// Highest direction index, inclusive; directions run 0..MAX_DIRECTION and name the rows of
    /// sprite_indexes.
    /// </summary>
    protected int MAX_DIRECTION;

    /// <summary>
    /// Atlas sprite index per [direction, frame]. Its 20 by 50 size caps MAX_DIRECTION at 19 and
    /// FRAME_MAX at 49; beyond that the fill throws IndexOutOfRangeException.
    /// </summary>
    protected int[,] sprite_indexes;

    protected float last_time = GJCommon.ticks_in_seconds;

    public Birds()
        : base(Birds.MAX_BIRDS, string.Empty)
    {
        PADDING = 500;
        FRAME_MAX = 10;
        FRAME_LEN = 0.05f;
        SPEED_X = 0.6f;
        SPEED_Y = 0.15f;
        MAX_DIRECTION = 4;
        sprite_indexes = (int[,])System.Array.CreateInstance(typeof(int), new int[] { 20, 50 });
        // Runs after the defaults above, so an override such as Seagulls.OnInit replaces them. It
        // must also come before the loops below, which read MAX_DIRECTION and FRAME_MAX and call
        // the virtual direction and sprite-name methods.
        this.OnInit();
        exAtlas atlas = GJCommon.LoadResource("SpriteAtlases/flying_objects") as exAtlas;
        int index = 0;
        while (index < particles.Count)
        {
            GJParticle particle = particles[index];
            // Every particle gets the same atlas, and the table fill reads it back from
            // particles[0], so at least one particle is needed.
            particle.spr.SetSprite(atlas, 0, false);
            particle.SetRandomPos((float)PADDING);
            this.RandomDirection(particle);
            // The int overload of Random.Range excludes its upper bound, so param1 is 0..6: a
            // per-bird phase offset that Update adds to counter.
            particle.param1 = UnityEngine.Random.Range(0, 7);
            index += 1;
        }
        index = 0;
        while (index <= MAX_DIRECTION)
        {
            for (int frame = FRAME_0; frame <= FRAME_MAX; frame++)
            {
                string spriteName = this.GetSpriteName(index, frame);
                int spriteIndex = particles[0].spr.atlas.GetIndexByName(spriteName);
                // A missing name gives -1, which is logged and then stored as is.
                if (spriteIndex == -1)
                {
                    Debug.LogError("Couldn\'t find sprite for a bird dir: " + index + ", n: " + frame + ", spr_name: " + spriteName);
                }
                sprite_indexes[index, frame] = spriteIndex;
            }
            index += 1;
        }
    }

    public static void Create()
    {
        new Birds();
    }

    protected virtual void OnInit()
    {
    }

    /// <summary>
    /// Pads nn to two digits. Example: dir 2 with nn 7 gives bird_up_r_0007, and with nn 10 gives
    /// bird_up_r_0010.
    /// </summary>
    protected virtual string GetSpriteName(int dir, int nn)
    {
        string number = nn + string.Empty;
        if (nn < 10)
        {
            number = "0" + number;
        }
        return "bird_" + this.GetSpriteNameByDirection(dir) + "_00" + number;
    }

    /// <summary>
    /// Directions 0 and 1 share the r sprites, 2 and 4 share up_r, and 3 uses down_r;
    /// RandomDirection flips the sprite for the ones moving left. Any other d gives an empty name.
    /// </summary>
    protected virtual string GetSpriteNameByDirection(int d)
    {
        string name = string.Empty;
        if (d == 0)
        {
            name = "r";
        }
        else
        {
            if (d == 1)
            {
                name = "r";
            }
            else
            {
                if (d == 2)
                {
                    name = "up_r";
                }
                else
                {
                    if (d == 3)
                    {
                        name = "down_r";
                    }
                    else
                    {
                        if (d == 4)
                        {
                            name = "up_r";
                        }
                    }
                }
            }
        }
        return name;
    }

    protected virtual int GenerateRandomDirN()
    {
        int dir = default(int);
        while (true)
        {
            // The int overload excludes MAX_DIRECTION + 1, so the draw lies in 0..MAX_DIRECTION.
            dir = UnityEngine.Random.Range(0, MAX_DIRECTION + 1);
            if (dir <= MAX_DIRECTION)
            {
                break;
            }
        }
        return dir;
    }

    /// <summary>
    /// Directions 1 and 4 get a negative vx and a flipped sprite; the others get a positive vx and
    /// an unflipped one. HFlip toggles, so each branch tests isHFlipped first, and repeated calls
    /// end in the required state. Directions 2 to 4 use SPEED_X on both axes.
    /// </summary>
    protected virtual void RandomDirection(GJParticle p)
    {
        int dir = this.GenerateRandomDirN();
        if (dir == 0)
        {
            if (p.spr.isHFlipped)
            {
                p.spr.HFlip();
            }
            p.vx = SPEED_X;
            p.vy = -SPEED_Y;
        }
        else
        {
            if (dir == 1)
            {
                if (!p.spr.isHFlipped)
                {
                    p.spr.HFlip();
                }
                p.vx = -SPEED_X;
                p.vy = SPEED_Y;
            }
            else
            {
                if (dir == 2)
                {
                    if (p.spr.isHFlipped)
                    {
                        p.spr.HFlip();
                    }
                    p.vx = SPEED_X;
                    p.vy = SPEED_X;
                }
                else
                {
                    if (dir == 3)
                    {
                        if (p.spr.isHFlipped)
                        {
                            p.spr.HFlip();
                        }
                        p.vx = SPEED_X;
                        p.vy = -SPEED_X;
                    }
                    else
                    {
                        if (dir == 4)
                        {
                            if (!p.spr.isHFlipped)
                            {
                                p.spr.HFlip();
                            }
                            p.vx = -SPEED_X;
                            p.vy = SPEED_X;
                        }
                    }
                }
            }
        }
        // Update uses this as the bird's row in sprite_indexes, so it must match the velocity
        // chosen above.
        p.param2 = dir;
    }

    public override void OnSetCameraOffset(float x, float y)
    {
        float bounds = PADDING * 2;
        foreach (GJParticle particle in particles)
        {
            particle.MoveBy(x * PARALLAX_K, y * PARALLAX_K, bounds);
        }
        base.OnSetCameraOffset(x, y);
    }

    protected override void Update()
    {
        float bounds = PADDING * 2;
        // The gap is measured from the last tick, so one long frame gives one tick, not several.
        bool nextFrame = GJCommon.ticks_in_seconds - last_time > FRAME_LEN;
        if (nextFrame)
        {
            counter++;
            last_time = GJCommon.ticks_in_seconds;
        }
        foreach (GJParticle particle in particles)
        {
            // When Move returns true, the bird gets a fresh random direction and the matching
            // sprite row.
            if (particle.Move(bounds))
            {
                this.RandomDirection(particle);
            }
            if (nextFrame)
            {
                // Example: counter 12, param1 3 and FRAME_MAX 10 give (12 + 3) % 11 = 4.
                int frame = (counter + particle.param1) % (FRAME_MAX + 1);
                particle.spr.SetSprite(particle.spr.atlas, sprite_indexes[particle.param2, frame], false);
            }
        }
        if (fading_alpha != 0)
        {
            this.UpdateAlpha();
        }
    }
}

[Serializable]
public class Rain : GJParticleSystem
{
    [NonSerialized]
    public static bool raining;

    [NonSerialized]
    private static Rain instance;

    /// <summary>
    /// Time the current dry or rainy period began; reset by Create and whenever a fade finishes.
    /// </summary>
    [NonSerialized]
    private static float time_started;

    [NonSerialized]
    private static bool fading;

    /// <summary>
    /// Alpha step per Update call. Its sign sets the direction: positive fades in, negative fades
    /// out. At 0.01, moving between 0 and 1 takes about 100 calls.
    /// </summary>
    [NonSerialized]
    private static float fade = 0.01f;

    [NonSerialized]
    private static float cur_fade;

    /// <summary>
    /// Seconds of dry weather before rain may start.
    /// </summary>
    [NonSerialized]
    private static int MIN_NO_RAIN_PERIOD = 120;

    /// <summary>
    /// Seconds of rain before it may stop.
    /// </summary>
    [NonSerialized]
    private static int MIN_RAIN_PERIOD = 30;

    private float angle;

    private float part_speed;

    public Rain(int max_part, string sprite_name)
        : base(max_part, sprite_name)
    {
        part_speed = 200;
        // 3.4906585 radians is 200 degrees, so sin gives about -0.342 and cos about -0.940. With
        // part_speed 200, the base velocity is about (-68.4, -187.9).
        angle = 3.4906585f;
        this.CreateDrops();
    }

    /// <summary>
    /// While fading, each call moves cur_fade by fade and applies it as alpha. Otherwise, once the
    /// current period has lasted its minimum, each call makes one random roll to decide whether the
    /// next fade starts.
    /// </summary>
    public static void Update()
    {
        if (!MainGame.prefs.rain)
        {
            return;
        }
        if (Rain.fading)
        {
            Rain.cur_fade += Rain.fade;
            Rain.instance.SetAlpha(Rain.cur_fade);
            // The fade ends at either bound because this one branch handles both fade-in and
            // fade-out.
            if (Rain.cur_fade <= 0 || Rain.cur_fade >= 1)
            {
                Rain.fading = false;
                Rain.time_started = GJCommon.ticks_in_seconds;
            }
        }
        else
        {
            if (!Rain.raining)
            {
                if (GJCommon.ticks_in_seconds - Rain.time_started > Rain.MIN_NO_RAIN_PERIOD)
                {
                    // Only draws of 0, 1 or 2 pass: a 3 in 4500 chance per call after the dry
                    // minimum.
                    if (UnityEngine.Random.Range(0, 4500) > 2)
                    {
                        return;
                    }
                    if (Rain.instance == null)
                    {
                        return;
                    }
                    Rain.raining = true;
                    Rain.fading = true;
                    Rain.cur_fade = 0;
                    // Abs makes the step positive for the fade-in, whatever sign the last fade-out
                    // left.
                    Rain.fade = Mathf.Abs(Rain.fade);
                }
            }
            else
            {
                if (GJCommon.ticks_in_seconds - Rain.time_started > Rain.MIN_RAIN_PERIOD)
                {
                    // A 3 in 1000 chance per call once the rain minimum has passed.
                    if (UnityEngine.Random.Range(0, 1000) > 2)
                    {
                        return;
                    }
                    if (Rain.instance == null)
                    {
                        return;
                    }
                    Rain.raining = false;
                    Rain.fading = true;
                    Rain.cur_fade = 1;
                    // A negative step fades alpha from 1 down to 0.
                    Rain.fade = -Mathf.Abs(Rain.fade);
                }
            }
        }
    }

    /// <summary>
    /// When the rain preference is off, nothing is created, and Update returns before it touches instance.
    /// </summary>
    public static void Create()
    {
        if (!MainGame.prefs.rain)
        {
            return;
        }
        Rain.instance = new Rain(120, "rain_drop");
        // Rain starts hidden and dry; the first shower needs MIN_NO_RAIN_PERIOD seconds counted
        // from here.
        Rain.raining = false;
        Rain.instance.SetAlpha(0f);
        Rain.time_started = GJCommon.ticks_in_seconds;
    }

    /// <summary>
    /// Destroys each drop's GameObject, empties the list and removes the system from systems. It
    /// returns early when the rain preference is off, the case in which Create made no instance.
    /// </summary>
    private static void Destroy()
    {
        if (!MainGame.prefs.rain)
        {
            return;
        }
        foreach (GJParticle particle in Rain.instance.particles)
        {
            UnityEngine.Object.Destroy(particle.spr.gameObject);
        }
        Rain.instance.particles.Clear();
        systems.Remove(Rain.instance);
    }

    /// <summary>
    /// Each drop draws 400..999. Divided by 1000, that is alpha 0.4..0.999; divided again by 4, it
    /// is scale 0.1..0.25. Speed scales with scale squared. Example: size 0.8 gives scale 0.2 and
    /// factor 0.04, so velocity is about (-2.74, -7.52). Smaller drops are fainter and slower.
    /// </summary>
    private void CreateDrops()
    {
        float speedX = Mathf.Sin(angle) * part_speed;
        float speedY = Mathf.Cos(angle) * part_speed;
        foreach (GJParticle particle in particles)
        {
            particle.SetRandomPos();
            float size = UnityEngine.Random.Range(400, 1000) / 1000f;
            particle.alpha = size;
            size = size / 4;
            particle.scale = size;
            particle.vx = size * size * speedX;
            particle.vy = size * size * speedY;
            // Each sprite is turned by the same angle as the fall direction.
            particle.rotation = angle;
        }
    }

    /// <summary>
    /// Shifts only x, by ten times the drop's scale. A scale-0.25 drop moves 2.5 times the camera's
    /// x offset; a scale-0.1 drop moves once that offset.
    /// </summary>
    public override void OnSetCameraOffset(float x, float y)
    {
        foreach (GJParticle particle in particles)
        {
            particle.x = particle.x + x * particle.scale * 10;
        }
        base.OnSetCameraOffset(x, y);
    }
}

/// <summary>
/// Reuses the Birds constructor, table fill and Update; only the tuning values, sprite names and
/// four directions differ.
/// </summary>
[Serializable]
public class Seagulls : Birds
{
    public Seagulls()
    {
    }

    public static void Create()
    {
        new Seagulls();
    }

    /// <summary>
    /// Called from the Birds constructor after its defaults, so these values are set before
    /// particles get directions and the sprite table is filled. PADDING and the atlas stay as Birds
    /// sets them.
    /// </summary>
    protected override void OnInit()
    {
        MAX_DIRECTION = 3;
        FRAME_MAX = 16;
        SPEED_X = 0.6f;
        SPEED_Y = 0.4f;
        // About 1/30 second per frame, so up to 30 ticks per second across 17 frames.
        FRAME_LEN = 0.033333335f;
    }

    /// <summary>
    /// Example: dir 2 with nn 5 gives seagull_2_00005.
    /// </summary>
    protected override string GetSpriteName(int dir, int nn)
    {
        string number = nn + string.Empty;
        if (nn < 10)
        {
            number = "0" + number;
        }
        return "seagull_" + this.GetSpriteNameByDirection(dir) + "_000" + number;
    }

    /// <summary>
    /// Directions 0 and 1 share set 1, and 2 and 3 share set 2; RandomDirection flips the ones
    /// moving left. Any other d is logged and gives an empty name.
    /// </summary>
    protected override string GetSpriteNameByDirection(int d)
    {
        string name = string.Empty;
        if (d == 0)
        {
            name = "1";
        }
        else
        {
            if (d == 1)
            {
                name = "1";
            }
            else
            {
                if (d == 2)
                {
                    name = "2";
                }
                else
                {
                    if (d == 3)
                    {
                        name = "2";
                    }
                    else
                    {
                        Debug.LogError("no dir for d=" + d);
                    }
                }
            }
        }
        return name;
    }

    /// <summary>
    /// All four directions use SPEED_X horizontally and SPEED_Y vertically. Directions 0 and 2 get
    /// a positive vx; 1 and 3 get a negative vx and a flipped sprite. Directions 0 and 1 take a
    /// negative vy; 2 and 3 take a positive one.
    /// </summary>
    protected override void RandomDirection(GJParticle p)
    {
        int dir = base.GenerateRandomDirN();
        if (dir == 0)
        {
            if (p.spr.isHFlipped)
            {
                p.spr.HFlip();
            }
            p.vx = SPEED_X;
            p.vy = -SPEED_Y;
        }
        else
        {
            if (dir == 1)
            {
                if (!p.spr.isHFlipped)
                {
                    p.spr.HFlip();
                }
                p.vx = -SPEED_X;
                p.vy = -SPEED_Y;
            }
            else
            {
                if (dir == 2)
                {
                    if (p.spr.isHFlipped)
                    {
                        p.spr.HFlip();
                    }
                    p.vx = SPEED_X;
                    p.vy = SPEED_Y;
                }
                else
                {
                    if (dir == 3)
                    {
                        if (!p.spr.isHFlipped)
                        {
                            p.spr.HFlip();
                        }
                        p.vx = -SPEED_X;
                        p.vy = SPEED_Y;
                    }
                }
            }
        }
        p.param2 = dir;
    }
}
