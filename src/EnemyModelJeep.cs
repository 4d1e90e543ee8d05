/*
 * Builds an enemy jeep's gameplay parts onto its spawned model. Optional hit colliders go on the
 * car body. The shooter and the driver each get an audio source and body and head hit targets.
 * Movement is either a physics-driven Car with a Rigidbody or a SplineController with wrapped
 * front wheels. OnInstantiate sets up the body, shooter and driver first, then stores the model in
 * m_jeep, and only then picks the movement mode from m_usePhysics. The throttle, steer and
 * velocity accessors afterwards read the Car and the Rigidbody that the physics path creates.
 */
using UnityEngine;

public class EnemyModelJeep : EnemyModel
{
    public EnemyModelDataJeep m_modelData;

    public GameObject m_jeepHitEffectObject;
    public GameObject m_enemyHitEffectObject;

    public GameObject m_burnJeepObject;

    /// <summary>
    /// Read once in OnInstantiate. True gives a Rigidbody-driven Car; false gives spline movement
    /// with no Car, so the throttle and steer accessors need true.
    /// </summary>
    public bool m_usePhysics = false;

    private GameObject m_jeep;
    private GameObject m_driver;
    private GameObject m_shooter;

    /// <summary>
    /// Set only by CreateJeepPhysics and stays null in spline mode.
    /// </summary>
    private Car m_jeepCar;

    /// <summary>
    /// Uniform local scale given to the shooter's muzzle flash after it is parented to the fire
    /// dummy.
    /// </summary>
    public float m_muzzleSplashScale;
    public float m_muzzleSplashTime;

    /// <summary>
    /// Clip for the shooter's AudioSource, which is passed to CarShooterBehaviour through
    /// SetAudioSource.
    /// </summary>
    public AudioClip m_shooterShotSound;

    public override EnemyModelData ModelData()
    {
        return m_modelData;
    }

    protected override void OnInstantiate(GameObject model, EnemyTypeData.ThreatStatusType threatStatus)
    {
        PrepareCarBody();
        PrepareShooter();
        PrepareDriver();

        // m_jeep must be set before CreateJeepPhysics, which adds the Car and Rigidbody to it. The
        // Prepare steps above search from this component's transform and don't need it.
        m_jeep = model;

        if (m_usePhysics)
            CreateJeepPhysics();
        else
            CreateJeepControls();
    }

    /// <summary>
    /// Spline mode wraps only the two front wheels in steer columns. The SplineController is added
    /// with AutoStart off, so the jeep stays still until another caller starts it.
    /// </summary>
    private void CreateJeepControls()
    {
        Transform frontWheelLTransform = Utils.FindTransform(transform, "Wheel_F_L");
        Transform frontWheelRTransform = Utils.FindTransform(transform, "Wheel_F_R");

        CreateSteerColumn(frontWheelLTransform);
        CreateSteerColumn(frontWheelRTransform);

        SplineController controller = gameObject.AddComponent<SplineController>();
        controller.AutoStart = false;
    }

    /// <summary>
    /// Wraps all four wheels in columns and gives the Car the column transforms, not the wheel
    /// meshes, as its front and rear wheels. SetupCar runs last, after the wheel arrays, the tuning
    /// values and the Rigidbody are all in place.
    /// </summary>
    private void CreateJeepPhysics()
    {
        Transform frontWheelLTransform = Utils.FindTransform(transform, "Wheel_F_L");
        Transform frontWheelRTransform = Utils.FindTransform(transform, "Wheel_F_R");
        Transform rearWheelLTransform = Utils.FindTransform(transform, "Wheel_B_L02");
        Transform rearWheelRTransform = Utils.FindTransform(transform, "Wheel_B_L01");

        GameObject frontWheelL = CreateSteerColumn(frontWheelLTransform);
        GameObject frontWheelR = CreateSteerColumn(frontWheelRTransform);
        GameObject rearWheelL = CreateSteerColumn(rearWheelLTransform);
        GameObject rearWheelR = CreateSteerColumn(rearWheelRTransform);

        m_jeepCar = m_jeep.AddComponent<Car>();
        m_jeepCar.frontWheels = new Transform[2];
        m_jeepCar.frontWheels[0] = frontWheelL.transform;
        m_jeepCar.frontWheels[1] = frontWheelR.transform;

        m_jeepCar.rearWheels = new Transform[2];
        m_jeepCar.rearWheels[0] = rearWheelL.transform;
        m_jeepCar.rearWheels[1] = rearWheelR.transform;

        // The front springs are stiffer than the rear ones (12000 against 9000). Throttle and
        // steer are later clamped to [-1, 1] by the setters.
        m_jeepCar.topSpeed = 50.0f;
        m_jeepCar.suspensionRange = 0.2f;
        m_jeepCar.suspensionDamper = 100.0f;
        m_jeepCar.suspensionSpringFront = 12000.0f;
        m_jeepCar.suspensionSpringRear = 9000.0f;

        Rigidbody jeepRigidbody = m_jeep.AddComponent<Rigidbody>();
        jeepRigidbody.isKinematic = false;
        jeepRigidbody.useGravity = true;
        jeepRigidbody.mass = 2000.0f;
        // Continuous collision detection keeps the 2000-mass body from passing through thin
        // geometry at speed.
        jeepRigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;

        m_jeepCar.SetupCar();

        Debug.Log("Jeep Physics created");
    }

    /// <summary>
    /// A kinematic body lets the collider follow its animated parent and still take part in
    /// collisions without being pushed by physics.
    /// </summary>
    private void AttachRigidBody(GameObject gameObject)
    {
        Rigidbody body = gameObject.AddComponent<Rigidbody>();
        body.isKinematic = true;
    }

    /// <summary>
    /// Makes a named child a hit surface: a BoxCollider, the Enemy tag and layer, a kinematic body
    /// and a HitEffect that uses the jeep hit prefab. It adds no EnemyTargetBehaviour, so that is
    /// left to the caller.
    /// </summary>
    private void AttachCollider(GameObject gameObject)
    {
        BoxCollider collider = gameObject.AddComponent<BoxCollider>();
        collider.tag = "Enemy";
        collider.gameObject.layer = LayerMask.NameToLayer("Enemy");

        AttachRigidBody(gameObject);

        HitEffect hitEffect = gameObject.AddComponent<HitEffect>();
        hitEffect.m_hitEffectPrefab = m_jeepHitEffectObject;
    }

    /// <summary>
    /// Each collider child is optional and is skipped when it isn't found. Only engine_collider
    /// gets an EnemyTargetBehaviour that routes hits to the EnemyBehaviourJeep on this object; the
    /// car and armor colliders forward no hit to the enemy.
    /// </summary>
    private void PrepareCarBody()
    {
        Transform carColliderTransform = Utils.FindTransform(transform, "car_collider");
        if (carColliderTransform)
            AttachCollider(carColliderTransform.gameObject);

        Transform engineColliderTransform = Utils.FindTransform(transform, "engine_collider");
        if (engineColliderTransform)
        {
            AttachCollider(engineColliderTransform.gameObject);

            EnemyTargetBehaviour targetBehaviour = engineColliderTransform.gameObject.AddComponent<EnemyTargetBehaviour>();
            targetBehaviour.bodyPart = HitParametersObject.BodyPart.Body;
            targetBehaviour.enemyBase = GetComponent<EnemyBehaviourJeep>();
        }

        Transform armorCollider = Utils.FindTransform(transform, "armor_collider01");
        if (armorCollider)
        {
            AttachCollider(armorCollider.gameObject);
        }

        armorCollider = Utils.FindTransform(transform, "armor_collider02");
        if (armorCollider)
        {
            AttachCollider(armorCollider.gameObject);
        }

        armorCollider = Utils.FindTransform(transform, "armor_collider03");
        if (armorCollider)
        {
            AttachCollider(armorCollider.gameObject);
        }

        armorCollider = Utils.FindTransform(transform, "armor_collider04");
        if (armorCollider)
        {
            AttachCollider(armorCollider.gameObject);
        }
    }

    /// <summary>
    /// jeep_shooter, Bip01 and Bip01 Head are dereferenced without a check, unlike the optional car
    /// colliders.
    /// </summary>
    private void PrepareShooter()
    {
        m_shooter = Utils.FindTransform(transform, "jeep_shooter").gameObject;

        CarShooterBehaviour carShooter = m_shooter.AddComponent<CarShooterBehaviour>();
        AudioSource audioSource = m_shooter.AddComponent<AudioSource>();
        audioSource.clip = m_shooterShotSound;
        audioSource.minDistance = 1.0f;
        audioSource.maxDistance = 100;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.playOnAwake = false;
        audioSource.bypassEffects = true;

        carShooter.SetAudioSource(audioSource);

        GameObject bip01 = Utils.FindTransform(m_shooter.transform, "Bip01").gameObject;

        AttachRigidBody(bip01);

        SphereCollider bodyCollider = bip01.AddComponent<SphereCollider>();
        bodyCollider.center = new Vector3(0, 0.0f, 0.0370820481f);
        bodyCollider.radius = 0.5f;
        bodyCollider.tag = "Enemy";
        bodyCollider.gameObject.layer = LayerMask.NameToLayer("Enemy");

        // The body and head targets both report to the CarShooterBehaviour, not to
        // EnemyBehaviourJeep. The head gets the Enemy Head tag and BodyPart.Head.
        EnemyTargetBehaviour targetBehaviour = bip01.AddComponent<EnemyTargetBehaviour>();
        targetBehaviour.bodyPart = HitParametersObject.BodyPart.Body;
        targetBehaviour.enemyBase = carShooter;

        HitEffect hitEffect = bip01.AddComponent<HitEffect>();
        hitEffect.m_hitEffectPrefab = m_enemyHitEffectObject;

        GameObject bip01Head = Utils.FindTransform(bip01.transform, "Bip01 Head").gameObject;

        AttachRigidBody(bip01Head);

        SphereCollider headCollider = bip01Head.AddComponent<SphereCollider>();
        headCollider.radius = 0.15f;
        headCollider.center = new Vector3(-0.07f, 0, 0);
        headCollider.tag = "Enemy Head";
        headCollider.gameObject.layer = LayerMask.NameToLayer("Enemy");

        targetBehaviour = bip01Head.AddComponent<EnemyTargetBehaviour>();
        targetBehaviour.bodyPart = HitParametersObject.BodyPart.Head;
        targetBehaviour.enemyBase = carShooter;

        hitEffect = bip01Head.AddComponent<HitEffect>();
        hitEffect.m_hitEffectPrefab = m_enemyHitEffectObject;

        Transform dummyJeepFire = Utils.FindTransform(m_shooter.transform,"dummy_car_fire");
        if (dummyJeepFire)
        {
            Vector3 newRotateGizmo = new Vector3(0, 0, 90);

            // The flash is spawned at the fire dummy's pose and turned 90 degrees about its own Z
            // axis. It is then parented to the dummy so it follows the gun, and its local scale
            // multiplies with the dummy's own scale.
            GameObject muzzleFlash = (GameObject)Instantiate(EnemiesManager.Data.MuzzleFlashPrefab,dummyJeepFire.transform.position,dummyJeepFire.transform.rotation);
            muzzleFlash.transform.Rotate(newRotateGizmo);
            muzzleFlash.transform.parent = dummyJeepFire.transform;
            muzzleFlash.transform.localScale = new Vector3(m_muzzleSplashScale, m_muzzleSplashScale, m_muzzleSplashScale);
            carShooter.muzzleFlash = muzzleFlash.AddComponent<MuzzleFlash>();
        }
        else
        {
            Debug.LogWarning("Can't find Dummy_splash object. Can't add muzzle flash to helicopter's gun");
        }
    }

    /// <summary>
    /// Same as PrepareShooter, but for the driver: DriverBehaviour gets this jeep's GameObject and
    /// an AudioSource with no clip. The body and head targets report to the driver.
    /// </summary>
    private void PrepareDriver()
    {
        m_driver = Utils.FindTransform(transform, "jeep_driver").gameObject;

        DriverBehaviour driver = m_driver.AddComponent<DriverBehaviour>();
        driver.m_jeep = gameObject;

        AudioSource audioSource = m_driver.AddComponent<AudioSource>();
        audioSource.minDistance = 1.0f;
        audioSource.maxDistance = 100;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.playOnAwake = false;
        audioSource.bypassEffects = true;

        driver.SetAudioSource(audioSource);

        GameObject bip01 = Utils.FindTransform(m_driver.transform, "Bip01").gameObject;

        AttachRigidBody(bip01);

        CapsuleCollider bodyCollider = bip01.AddComponent<CapsuleCollider>();
        bodyCollider.center = new Vector3(0, 0.0f, 0.350000024f);
        bodyCollider.radius = 0.220000014f;
        bodyCollider.height = 0.470000029f;
        // Direction 2 lays the capsule along the bone's local Z axis, the same axis as its center
        // offset.
        bodyCollider.direction = 2;
        bodyCollider.tag = "Enemy";
        bodyCollider.gameObject.layer = LayerMask.NameToLayer("Enemy");

        EnemyTargetBehaviour targetBehaviour = bip01.AddComponent<EnemyTargetBehaviour>();
        targetBehaviour.enemyBase = driver;
        targetBehaviour.bodyPart = HitParametersObject.BodyPart.Body;

        HitEffect hitEffect = bip01.AddComponent<HitEffect>();
        hitEffect.m_hitEffectPrefab = m_enemyHitEffectObject;

        GameObject bip01Head = Utils.FindTransform(bip01.transform, "Bip01 Head").gameObject;

        AttachRigidBody(bip01Head);

        SphereCollider headCollider = bip01Head.AddComponent<SphereCollider>();
        headCollider.radius = 0.13f;
        headCollider.center = new Vector3(-0.0899999961f, 0, 0);
        headCollider.tag = "Enemy Head";
        headCollider.gameObject.layer = LayerMask.NameToLayer("Enemy");

        targetBehaviour = bip01Head.AddComponent<EnemyTargetBehaviour>();
        targetBehaviour.enemyBase = driver;
        targetBehaviour.bodyPart = HitParametersObject.BodyPart.Head;

        hitEffect = bip01Head.AddComponent<HitEffect>();
        hitEffect.m_hitEffectPrefab = m_enemyHitEffectObject;
    }

    /// <summary>
    /// Inserts a new parent between the wheel and its old parent, placed at the wheel and rotated
    /// like the old parent. The wheel keeps its world pose, and turning the column turns the wheel
    /// about that pivot. For example, Wheel_F_L becomes a child of "Wheel_F_L Disk Column".
    /// </summary>
    private GameObject CreateSteerColumn(Transform wheelTransform)
    {
        GameObject parent = new GameObject(wheelTransform.name + " Disk Column");
        parent.transform.position = wheelTransform.position;
        parent.transform.rotation = wheelTransform.parent.rotation;
        parent.transform.parent = wheelTransform.parent;
        wheelTransform.parent = parent.transform;
        return parent;
    }

    public GameObject GetDriver()
    {
        return m_driver;
    }

    public GameObject GetShooter()
    {
        return m_shooter;
    }

    public GameObject GetJeep()
    {
        return m_jeep;
    }

    /// <summary>
    /// The throttle and steer accessors read or write m_jeepCar, so they work only after
    /// CreateJeepPhysics has run. The setters clamp, so SetSteer(1.7) stores 1.0.
    /// </summary>
    public float GetThrottle()
    {
        return m_jeepCar.throttle;
    }

    public void SetThrottle(float value)
    {
        m_jeepCar.throttle = Mathf.Clamp(value, -1.0f, 1.0f);
    }

    public float GetSteer()
    {
        return m_jeepCar.steer;
    }

    public void SetSteer(float value)
    {
        m_jeepCar.steer = Mathf.Clamp(value, -1.0f, 1.0f);
    }

    /// <summary>
    /// Squared speed skips the square root, which suits comparing against a squared threshold. The
    /// velocity and drag members read the Rigidbody on m_jeep, and CreateJeepPhysics is the only
    /// code here that adds one.
    /// </summary>
    public float GetSqrVelocity()
    {
        return m_jeep.rigidbody.velocity.sqrMagnitude;
    }

    public float GetVelocity()
    {
        return m_jeep.rigidbody.velocity.magnitude;
    }

    public void SetDrag(float value)
    {
        m_jeep.rigidbody.drag = value;
    }
}
