/*
 * Fits an enemy tank model with its gameplay parts on spawn. The root gets a looping engine
 * AudioSource, and the hull and turret get hidden convex mesh colliders that route hits to
 * EnemyBehaviourTank. The gun's barrel and dummies are cached, with shot and movement sounds and a
 * muzzle flash, along with nine road wheels per side and their radii. OnInstantiate stores the
 * model and runs the body, gun and wheel setup in turn. The getters then hand the cached objects
 * to other code.
 */
using UnityEngine;

public class EnemyModelTank : EnemyModel
{
    public EnemyModelDataTank m_modelData;

    public GameObject m_hitEffectObject;

    /// <summary>
    /// Uniform local scale given to the muzzle flash spawned under fire_dummy.
    /// </summary>
    public float m_muzzleFlashScale = 2.0f;

    private GameObject m_tank;

    private GameObject m_tankGunBarrel;
    private GameObject m_tankArmor;

    private GameObject m_tankFireDummy;
    private GameObject m_tankGunDummyHoriz;
    private GameObject m_tankGunDummyVert;

    private MuzzleFlash m_muzzleFlash;

    public GameObject m_destroyedTank;

    private GameObject m_leftTrack;
    private GameObject m_rightTrack;

    /// <summary>
    /// Nine entries per side, filled by PrepareTankWheels and null until OnInstantiate runs.
    /// </summary>
    private WheelData[] m_rightWheels;
    private WheelData[] m_leftWheels;

    public override EnemyModelData ModelData()
    {
        return m_modelData;
    }

    protected override void OnInstantiate(GameObject model, EnemyTypeData.ThreatStatusType threatStatus)
    {
        m_tank = model;
        // Keeps the model's default clip from starting on its own, so animation waits for an
        // explicit call.
        m_tank.animation.playAutomatically = false;

        // The engine loop is configured but not started, since playOnAwake is off; other code has
        // to play it.
        AudioSource audioSource = model.AddComponent<AudioSource>();
        audioSource.clip = EnemiesManager.Data.TankMoveSound;
        audioSource.minDistance = 1.0f;
        audioSource.maxDistance = 100;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.playOnAwake = false;
        audioSource.bypassEffects = true;
        audioSource.loop = true;

        PrepareTankBody();
        PrepareTankGun();
        PrepareTankWheels();
    }

    private void PrepareTankWheels()
    {
        m_leftTrack = Utils.FindTransform(transform,"track_L").gameObject;
        m_rightTrack = Utils.FindTransform(transform,"track_R").gameObject;

        m_leftWheels = new WheelData[9];
        m_rightWheels = new WheelData[9];

        for (int i = 0; i < 9; i++)
        {
            // Left wheels are wheel_01_L to wheel_09_L, while right wheels continue the count as
            // wheel_10_R to wheel_18_R; for example, i = 0 gives "01" and "10". The "0" prefix
            // fits only single digits, so the loop count of 9 and this naming depend on each
            // other.
            string idx = "0" + (i + 1);
            string idxRight = "" + (i + 1 + 9);
            m_leftWheels[i] = new WheelData();
            m_leftWheels[i].wheelTransform = Utils.FindTransform(transform, "wheel_" + idx + "_L");
            // The radius is half the height of the renderer's world-space bounds, so a wheel 0.8
            // units tall gets 0.4. The model's rotation or scale at setup time therefore affects
            // the value.
            m_leftWheels[i].radius = m_leftWheels[i].wheelTransform.renderer.bounds.size.y / 2;
            m_rightWheels[i] = new WheelData();
            m_rightWheels[i].wheelTransform = Utils.FindTransform(transform, "wheel_" + idxRight + "_R");
            m_rightWheels[i].radius = m_rightWheels[i].wheelTransform.renderer.bounds.size.y / 2;
        }
    }

    private void PrepareTankBody()
    {
        GameObject tankCollider = Utils.FindTransform(transform,"tank_collider").gameObject;

        // The collider mesh is hidden but kept as a convex MeshCollider. With a kinematic,
        // gravity-free body, it moves with the tank and still registers hits.
        tankCollider.renderer.enabled = false;
        MeshCollider collider = tankCollider.AddComponent<MeshCollider>();
        collider.convex = true;
        collider.tag = "Enemy";
        collider.gameObject.layer = LayerMask.NameToLayer("Enemy");

        EnemyTargetBehaviour targetBehaviour = tankCollider.AddComponent<EnemyTargetBehaviour>();
        targetBehaviour.bodyPart = HitParametersObject.BodyPart.Body;
        targetBehaviour.enemyBase = GetComponent<EnemyBehaviourTank>();

        HitEffect hitEffect = tankCollider.AddComponent<HitEffect>();
        hitEffect.m_hitEffectPrefab = m_hitEffectObject;

        Rigidbody body = tankCollider.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;

        // ctrl_armor is cached only for GetArmorTransform and gets no collider.
        m_tankArmor = Utils.FindTransform(transform,"ctrl_armor").gameObject;
    }

    private void PrepareTankGun()
    {
        GameObject tankGunCollider = Utils.FindTransform(transform,"tank_tower_collider").gameObject;

        tankGunCollider.renderer.enabled = false;
        MeshCollider collider = tankGunCollider.AddComponent<MeshCollider>();
        collider.convex = true;
        collider.tag = "Enemy";
        collider.gameObject.layer = LayerMask.NameToLayer("Enemy");

        EnemyTargetBehaviour targetBehaviour = tankGunCollider.AddComponent<EnemyTargetBehaviour>();
        targetBehaviour.bodyPart = HitParametersObject.BodyPart.Body;
        targetBehaviour.enemyBase = GetComponent<EnemyBehaviourTank>();

        HitEffect hitEffect = tankGunCollider.AddComponent<HitEffect>();
        hitEffect.m_hitEffectPrefab = m_hitEffectObject;

        Rigidbody body = tankGunCollider.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;

        // The barrel, the two gun dummies and fire_dummy are cached for the getters. The barrel
        // carries the one-shot firing sound, and the horizontal dummy carries a looping movement
        // sound.
        m_tankGunBarrel = Utils.FindTransform(transform,"ctrl_barrel").gameObject;
        m_tankGunDummyHoriz = Utils.FindTransform(transform, "ctrl_gun_horiz").gameObject;
        m_tankGunDummyVert = Utils.FindTransform(transform, "ctrl_gun_vert").gameObject;
        m_tankFireDummy = Utils.FindTransform(transform, "fire_dummy").gameObject;

        AudioSource barrelAudio = m_tankGunBarrel.AddComponent<AudioSource>();
        barrelAudio.clip = EnemiesManager.Data.TankShotSound;
        barrelAudio.minDistance = 1.0f;
        barrelAudio.maxDistance = 100;
        barrelAudio.rolloffMode = AudioRolloffMode.Linear;
        barrelAudio.playOnAwake = false;
        barrelAudio.bypassEffects = true;

        AudioSource gunAudio = m_tankGunDummyHoriz.AddComponent<AudioSource>();
        gunAudio.clip = EnemiesManager.Data.TankGunMoveSound;
        gunAudio.minDistance = 1.0f;
        gunAudio.maxDistance = 100;
        gunAudio.rolloffMode = AudioRolloffMode.Linear;
        gunAudio.playOnAwake = false;
        gunAudio.bypassEffects = true;
        gunAudio.loop = true;

        // The flash is spawned at fire_dummy's pose, parented to it and scaled, then rotated 270
        // degrees about its local up axis.
        GameObject muzzleFlashObject = (GameObject)Instantiate(EnemiesManager.Data.MuzzleFlashPrefab,m_tankFireDummy.transform.position,m_tankFireDummy.transform.rotation);
        muzzleFlashObject.transform.parent = m_tankFireDummy.transform;
        muzzleFlashObject.transform.localScale = new Vector3(m_muzzleFlashScale,m_muzzleFlashScale,m_muzzleFlashScale);
        muzzleFlashObject.transform.Rotate(Vector3.up,270);
        m_muzzleFlash = muzzleFlashObject.AddComponent<MuzzleFlash>();
    }


    public GameObject GetGunBarrel()
    {
        return m_tankGunBarrel;
    }

    public GameObject GetModel()
    {
        return m_tank;
    }

    public Transform GetModelTransform()
    {
        return m_tank.transform;
    }

    public Transform GetGunDummyHorizTransform()
    {
        return m_tankGunDummyHoriz.transform;
    }

    public Transform GetGunDummyVertTransform()
    {
        return m_tankGunDummyVert.transform;
    }

    public Transform GetFireDummyTransform()
    {
        return m_tankFireDummy.transform;
    }

    public Transform GetArmorTransform()
    {
        return m_tankArmor.transform;
    }

    public MuzzleFlash GetGunMuzzleFlash()
    {
        return m_muzzleFlash;
    }

    public GameObject GetLeftTrack()
    {
        return m_leftTrack;
    }

    public GameObject GetRightTrack()
    {
        return m_rightTrack;
    }

    public WheelData[] GetLeftWheels()
    {
        return m_leftWheels;
    }

    public WheelData[] GetRightWheels()
    {
        return m_rightWheels;
    }

    /// <summary>
    /// Pairs a road wheel's transform with the radius measured when the wheels are set up.
    /// </summary>
    public class WheelData
    {
        public Transform wheelTransform;
        public float radius;
    }
}
