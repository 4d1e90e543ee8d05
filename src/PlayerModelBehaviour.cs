/*
 * Drives a character's legacy Animation component and sets up its hit colliders, body rigidbody
 * and equipped outfit meshes. Awake caches components, builds kinematic colliders on the head and
 * upper-spine bones, and stores itself as the static Instance. Start then instantiates outfit
 * prefabs onto the same skeleton. Most actions pick a clip from a four-entry table indexed by the
 * current ModelState, so SetModelState must be called before the action it should affect. Update
 * counts down two timers: one behind IsReloading, and one behind AnimationComplete and the
 * cover-entered or cover-exited checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerModelBehaviour : MonoBehaviour
{
    /// <summary>
    /// Holds whichever instance ran Awake most recently; with several in a scene the last one wins.
    /// </summary>
    private static PlayerModelBehaviour s_instance;
    /// <summary>
    /// Each table below is indexed by (int)ModelState: Left=0, Center=1, Right=2, CenterStand=3.
    /// For example, Right picks entry 2, which is "normal_to_right" in COVER_ENTER.
    /// </summary>
    public static string[] STAY = { "normal_stay", "block_stay", "normal_stay", "normal_stay" };
    private static string[] STAY_IRONSIGHT = { "normal_ironsight_stay", "block_ironsight_stay", "normal_ironsight_stay", "normal_ironsight_stay" };
    private static string[] HIT = { "normal_hit", "block_hit", "normal_hit", "normal_hit" };
    private static string[] RELOAD = { "normal_reload", "block_reload", "normal_reload", "normal_reload" };

    private static string[] SWAP_COVER_01 = { "cover_left_swap_01", "cover_block_swap_01", "cover_right_swap_01", "cover_block_swap_01" };
    private static string[] SWAP_COVER_02 = { "cover_left_swap_02", "cover_block_swap_02", "cover_right_swap_02", "cover_block_swap_02" };
    private static string[] COVER_ENTER = { "normal_to_left", "block_to_cover", "normal_to_right", "stand_to_cover_block" };
    private static string[] COVER_EXIT = { "left_to_normal", "cover_to_block", "right_to_normal", "cover_block_to_stand" };
    private static string[] COVER_STAY = { "cover_left_stay", "cover_block_stay", "cover_right_stay", "cover_block_stay" };
    private static string[] COVER_REFILL = { "cover_left_take", "cover_block_take", "cover_right_take", "cover_block_take" };
    private static string[] COVER_RELOAD = { "cover_left_reload", "cover_block_reload", "cover_right_reload", "cover_block_reload" };
    private static string[] SWAP_01 = { "normal_swap_01", "block_swap_01", "normal_swap_01", "normal_swap_01" };
    private static string[] SWAP_02 = { "normal_swap_02", "block_swap_02", "normal_swap_02", "normal_swap_02" };
    private static string[] DEATH = { "cover_left_death", "normal_death", "cover_right_death", "cover_block_death" };

    public enum ModelState { Left, Center, Right, CenterStand }

    public GameObject model;
    private Animation m_anim;
    private SkinnedMeshRenderer m_renderer;
    private readonly List<GameObject> m_outfitItems = new List<GameObject>();
    private FlashLight m_light;
       
    private float m_reloadTimeLeft;
    private CapsuleCollider m_headCollider;
    private CapsuleCollider m_bodyCollider;

    public static PlayerModelBehaviour Instance { get { return s_instance; } }

    /// <summary>
    /// One WaitForEndOfFrame object, shared by every frame-delayed animation coroutine.
    /// </summary>
    private static YieldInstruction m_endOfFrameWaiter = new WaitForEndOfFrame();

    /// <summary>
    /// Waits until the end of the current frame, then crossfades to the clip, rather than starting
    /// it immediately.
    /// </summary>
    private IEnumerator DoFrameDelayedAnim(string animName)
    {
        yield return m_endOfFrameWaiter;
        m_anim.CrossFade(animName);
    }

    public float reloadTimeLeft
    {
        get { return m_reloadTimeLeft; }
    }

    public CapsuleCollider headCollider { get { return m_headCollider; } }
    public CapsuleCollider bodyCollider { get { return m_bodyCollider; } }

    private ModelState m_modelState;
    private float m_animationTimeLeft;

    public void SetModelState(ModelState state) { m_modelState = state; }

    void Awake()
    {
        s_instance = this;
        m_anim = model.animation;
        // Left is the starting state, so the tables use entry 0 until SetModelState is called.
        m_modelState = ModelState.Left;
        m_renderer = model.GetComponentInChildren<SkinnedMeshRenderer>();
        m_light = (FlashLight)FindObjectOfType(typeof(FlashLight));
        CreateColliders();
        AttachRigidBody();
        CollectSpineBone();
    }

    /// <summary>
    /// Bones that are not found are skipped, and headCollider or bodyCollider then stays null.
    /// </summary>
    void CreateColliders()
    {
        var headTransform = Utils.FindTransform(transform, "Bip01 Head");
        if (headTransform)
        {
            headTransform.gameObject.AddComponent<CapsuleCollider>();
            // Reads back the collider that the previous line just added to this bone.
            var headCollider = headTransform.GetComponent("CapsuleCollider") as CapsuleCollider;
            m_headCollider = headCollider;
            // Direction 0 lays the capsule along the bone's local X axis.
            headCollider.direction = 0;
            headCollider.radius = 0.15f;
            headCollider.height = 0.36f;
            var center = headCollider.center;
            center.x = -0.09f;
            headCollider.center = center;
            // The kinematic rigidbody makes the collider follow the animated bone rather than be
            // moved by physics.
            Rigidbody rigidbody = headTransform.gameObject.AddComponent<Rigidbody>();
            rigidbody.isKinematic = true;
            var hitEffect = headTransform.gameObject.AddComponent<HitEffect>();
            hitEffect.m_hitEffectPrefab = m_hitEffectObject;

            // Puts the bone on the "Player" layer, the same layer the outfit items use.
            headTransform.gameObject.layer = LayerMask.NameToLayer("Player");
        }
        var bodyTransform = Utils.FindTransform(transform, "Bip01 Spine2");
        if (bodyTransform)
        {
            bodyTransform.gameObject.AddComponent<CapsuleCollider>();
            var bodyCollider = bodyTransform.GetComponent("CapsuleCollider") as CapsuleCollider;
            m_bodyCollider = bodyCollider;
            bodyCollider.direction = 0;
            bodyCollider.radius = 0.28f;
            bodyCollider.height = 0.85f;
            var center = bodyCollider.center;
            center.y = -0.03f;
            bodyCollider.center = center;
            Rigidbody rigidbody = bodyTransform.gameObject.AddComponent<Rigidbody>();
            rigidbody.isKinematic = true;
            var hitEffect = bodyTransform.gameObject.AddComponent<HitEffect>();
            hitEffect.m_hitEffectPrefab = m_hitEffectObject;

            bodyTransform.gameObject.layer = LayerMask.NameToLayer("Player");
        }
    }
    public GameObject m_hitEffectObject;

    /// <summary>
    /// Adds an 80-unit-mass body to the "Bip01" root bone. useGravity is set, but it has no effect
    /// while isKinematic stays true.
    /// </summary>
    void AttachRigidBody()
    {
        Transform pelvisTransform = Utils.FindTransform(transform, "Bip01");
        var rigidBody = pelvisTransform.gameObject.AddComponent<Rigidbody>();
        rigidBody.mass = 80.0f;
        rigidBody.useGravity = true;
        rigidBody.isKinematic = true;
    }

    void Start()
    {
        m_reloadTimeLeft = 0.0f;
        AttachOutfitItems();
        var simLighted = GetComponent<SimLighted>();
        if (simLighted) simLighted.Init(model.transform);
        
    }

    /// <summary>
    /// Builds one visual item for each backpack entry that has an outfit config. Entries without
    /// one are skipped.
    /// </summary>
    void AttachOutfitItems()
    {        
        int layerIndex = LayerMask.NameToLayer("Player");
        foreach (var item in SaveManager.backpack.Items)
        {            
            var outfitItem = Config.outfit.GetItemByID(item.ID);
            if (outfitItem == null) continue;
                       

            GameObject prefab = (GameObject)outfitItem.GetPrefab();
            
            var content = (GameObject)Instantiate(prefab);
            // Keeping the instance in the list lets SetVisible show or hide it together with the
            // body.
            m_outfitItems.Add(content);
            var transforms = content.GetComponentsInChildren<Transform>();            
            foreach (var childTransform in transforms)
            {
                childTransform.gameObject.layer = layerIndex;
            }
              
            // Rebinds the item's skinned meshes to the character's skeleton, so they deform with
            // the body's animation.
            Utils.ReplaceBonesByRootBones(content, model.gameObject);

            content.transform.parent = transform;
            content.transform.localPosition = Vector3.zero;
            content.transform.localRotation = Quaternion.identity;
            
            // Keeps these skinned meshes updating even when they are off screen.
            Utils.GetSkinnedMeshes(content).ForEach(mesh => mesh.updateWhenOffscreen = true);
        }
    }

    void Update()
    {
        // Both timers stop once they reach zero or below. They may end slightly negative, which
        // both readers treat as finished.
        if (m_animationTimeLeft > 0.0f) m_animationTimeLeft -= Time.deltaTime;
        if (m_reloadTimeLeft > 0.0f) m_reloadTimeLeft -= Time.deltaTime;        
    }

    public Transform GetModelTransform()
    {
        return model.transform;
    }

    public void DoIdle(bool inIronSight)
    {
        // Returning to idle is faster in iron sight (0.1 s) than otherwise (0.3 s).
        float blendTime = inIronSight ? 0.1f : 0.3f;

        m_anim.CrossFade(inIronSight ? STAY_IRONSIGHT[(int)m_modelState] : STAY[(int)m_modelState], blendTime);
    }

    /// <summary>
    /// Queues the idle clip to crossfade in after the currently playing clip finishes.
    /// </summary>
    void DoIdleQueued(bool inIronSight)
    {
        float blendTime = inIronSight ? 0.1f : 0.3f;
        m_anim.CrossFadeQueued(inIronSight ? STAY_IRONSIGHT[(int)m_modelState] : STAY[(int)m_modelState], blendTime);
    }

    public void DoShoot(WeaponParameters weaponParams, bool inIronSight)
    {
        if (m_light != null) m_light.Flash();

        // Starts with the default shot clip. The switch below replaces it for the shotgun, sniper
        // rifle and launcher.
        var shootAnim = inIronSight ? "normal_ironsight_shoot" : "normal_fire";
        var exit = false;
        switch (weaponParams.m_weaponType)
        {
            case WeaponParameters.WeaponType.Shotgun:
                {                    
                    shootAnim = inIronSight ? "normal_ironsight_shoot_shotgun" : "normal_shoot_shotgun";
                    // Stopping before playing rewinds the clip, so every shotgun shot restarts it
                    // from the beginning.
                    m_anim.Stop(shootAnim);
                    m_anim.Play(shootAnim);
                    exit = true;
                    break;
                }
            case WeaponParameters.WeaponType.SniperRifle:
                {
                    if (inIronSight)
                    {
                        // A sniper rifle in iron sight returns here, with no shot clip and no idle
                        // queued.
                        return;
                    }
                    shootAnim = "normal_shoot_sniper";
                    break;
                }
            case WeaponParameters.WeaponType.Launcher:
                {
                    shootAnim = inIronSight ? "normal_ironsight_shoot_grenade" : "normal_shoot_grenade";
                    break;
                }
        }
        if (!exit)
        {
            if (!weaponParams.m_isFullAutomatic)
            {
                // Semi-automatic weapons restart the clip on every shot.
                m_anim.Stop(shootAnim);
                m_anim.Play(shootAnim);
            }
            else
            {
                // Full-automatic fire lets a running clip continue, so rapid calls don't restart
                // it each frame.
                if (!m_anim.IsPlaying(shootAnim))
                    m_anim.Play(shootAnim);
            }
        }

        // Queues idle after a non-looping shot clip. A looping clip is left running.
        if (m_anim[shootAnim].wrapMode != WrapMode.Loop)
        {
            DoIdleQueued(inIronSight);
        }
    }
    public void DoReload(float time)
    {        
        var animation = RELOAD[(int)m_modelState];
        // Scales playback so the clip spans the requested time. For example, a 2 s clip with time
        // 1 plays at speed 2.
        m_anim[animation].speed = m_anim[animation].length / time;
        // IsReloading stays true until Update has counted this down past zero.
        m_reloadTimeLeft = time;                        
        StartCoroutine(DoFrameDelayedAnim(animation));
    }
    public void DoHit()
    {        
        m_anim.CrossFade(HIT[(int)m_modelState]);        
    }
    public void DoRun(string animationName, float runTime, bool wasInCoverBeforeRun)
    {          
        Debug.Log(animationName);
        // Speeds up or slows down the run clip so it lasts exactly runTime.
        m_anim[animationName].speed = m_anim[animationName].length / runTime;
        m_anim.CrossFade(animationName);
    }
    public bool IsReloading()
    {
        return m_reloadTimeLeft > 0.0f;
    }
    public bool AnimationComplete { get { return m_animationTimeLeft <= 0; } }
    /// <summary>
    /// Sets the countdown to the clip's length, so AnimationComplete turns true once Update has
    /// counted it down. The value ignores the clip's speed setting.
    /// </summary>
    private void PlayAnimation(string animName)
    {
        m_animationTimeLeft = m_anim[animName].length;
        m_anim.CrossFade(animName);
    }
    public void DoWeaponSwapPart01()
    {
        PlayAnimation(SWAP_01[(int)m_modelState]);
    }
    public void DoWeaponSwapPart02()
    {
        PlayAnimation(SWAP_02[(int)m_modelState]);
    }

    public void DoWeaponSwapCoverPart01()
    {
        PlayAnimation(SWAP_COVER_01[(int)m_modelState]);
    }
    public void DoWeaponSwapCoverPart02()
    {
        PlayAnimation(SWAP_COVER_02[(int)m_modelState]);
    }

    public void DoWin(float animationTime)
    {        
        var animation = "normal_win";
        // An animationTime of zero keeps normal speed and avoids dividing by zero. Otherwise the
        // clip is stretched to that duration.
        m_anim[animation].speed = animationTime == 0.0f ? 1.0f : m_anim[animation].length / animationTime;
        StartCoroutine(DoFrameDelayedAnim(animation));
    }
    public void DoLose(float animationTime)
    {        
        var animation = "normal_loose";
        if (animationTime == 0.0f)
        {
            m_anim[animation].speed = 1.0f;
        }
        else
        {
            m_anim[animation].speed = m_anim[animation].length / animationTime;
        }
        StartCoroutine(DoFrameDelayedAnim(animation));
    }
    public void DoDeath(bool inCover)
    {
        // Outside cover this is always "normal_death". In cover, the Center entry resolves to the
        // same clip.
        string animation = inCover ? DEATH[(int)m_modelState] : "normal_death";
        StartCoroutine(DoFrameDelayedAnim(animation));
    }
    /// <summary>
    /// Returns the clip's length in seconds, whatever speed it is set to play at.
    /// </summary>
    public float EnterCoverDuration()
    {        
        return m_anim[COVER_ENTER[(int)m_modelState]].length;
    }
    public void DoEnterCover()
    {
        PlayAnimation(COVER_ENTER[(int)m_modelState]);
    }
    public void DoExitCover()
    {
        PlayAnimation(COVER_EXIT[(int)m_modelState]);
    }
    public float ExitCoverDuration()
    {
        return m_anim[COVER_EXIT[(int)m_modelState]].length;
    }
    /// <summary>
    /// Refill, cover idle and cover reload use CrossFade directly, so they don't reset
    /// AnimationComplete.
    /// </summary>
    public void DoRefillCover()
    {        
        m_anim.CrossFade(COVER_REFILL[(int)m_modelState]);
    }
    public void DoIdleCover()
    {
        m_anim.CrossFade(COVER_STAY[(int)m_modelState]);
    }
    public void DoReloadCover()
    {
        m_anim.CrossFade(COVER_RELOAD[(int)m_modelState]);
        // The reload timer is set from the cover reload clip's length, without changing its speed.
        m_reloadTimeLeft = m_anim[COVER_RELOAD[(int)m_modelState]].length;
    }
    /// <summary>
    /// This and IsExitedCover both report whether the countdown last set by PlayAnimation has run
    /// out.
    /// </summary>
    public bool IsEnteredCover()
    {
        return AnimationComplete;
    }
    public bool IsExitedCover()
    {
        return AnimationComplete;
    }

    public void SetVisible(bool visible)
    {
        m_renderer.enabled = visible;
        // Outfit items are switched on or off as whole hierarchies, while the body only toggles
        // its renderer.
        m_outfitItems.ForEach(item => item.SetActiveRecursively(visible));
    }

    private Transform m_spineBoneTransform;
    private void CollectSpineBone()
    {
        m_spineBoneTransform = Utils.FindTransform(transform, "Bip01 Spine1");
    }

    public void LateRotateSpineBone(Vector3 axis, float angleRad)
    {
        // Rotates only while an animation is playing and the body is visible. A playing Animation
        // rewrites bone poses as it samples, so this offset lasts only until the next sample.
        if (m_anim.isPlaying && m_renderer.enabled)
        {
            m_spineBoneTransform.RotateAround(axis, angleRad);
        }
    }
}
