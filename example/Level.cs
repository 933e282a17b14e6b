// Unity's part: the level that the scene would hold, built in code on the engine stand-in.
using System;
using System.Reflection;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

/// <summary>
/// Builds the whole playable level in code and then starts it. After World.Reset, Make creates each
/// named GameObject, components are added to it, and Set fills their serialized fields by name
/// through reflection, including private and inherited fields. Helpers build the repeated pieces:
/// soap pickups, bottles, fans, canvases and the moving platform. Nested creates instances of the
/// components' non-public nested types, such as per-tier settings and waypoints. Objects are linked
/// by passing references made earlier in Build, so an object must be created before anything that
/// needs it, and World.Play runs only once every field is filled.
/// </summary>
public static class Level
{
    /// <summary>
    /// Build creates these three actions again on every run. The same Attack action is wrapped in a
    /// separate reference for PlayerMovement, PlayerBubbleAttack and PlayerMeleeAttack.
    /// </summary>
    public static InputAction Move, Jump, Attack;

    public static void Build()
    {
        World.Reset();
        (Move, Jump, Attack) = (new InputAction("Move"), new InputAction("Jump"), new InputAction("Attack"));
        // The center sits half a unit down and the size is one unit tall, so the box spans y -1 to
        // 0 and its top face is the floor at y = 0.
        Make("Ground").AddComponent<BoxCollider>().Set("center", new Vector3(0, -0.5f, 0), "size", new Vector3(200, 1, 200));
        GameObject cam = Make("Main Camera", new Vector3(0, 3, -8), null, "MainCamera");
        cam.AddComponent<Camera>();
        // Both Cinemachine cameras are handed to BubbleCamera further down, as cineCam and
        // cineCam2.
        CinemachineCamera introCam = Make("IntroCam").AddComponent<CinemachineCamera>().Set("Priority", 10);
        CinemachineCamera bubbleCam = Make("BubbleCam").AddComponent<CinemachineCamera>();

        // The UI root starts inactive, so everything made under it (the bottle counter and the
        // three tier panels) is inactive in the hierarchy until the root is switched on.
        // BubbleCamera receives this root as "UI".
        GameObject ui = Make("UI", active: false);
        TMP_Text bottles = Make("BottlesText", default, ui).AddComponent<TMP_Text>();
        ui.AddComponent<MainUiManager>().Set("tier1Ui", Make("Tier1Ui", default, ui), "tier2Ui", Make("Tier2Ui", default, ui), "tier3Ui", Make("Tier3Ui", default, ui));
        // The victory zone starts inactive, with a trigger collider and an inactive end screen.
        // The same object goes to BubbleCamera as "endgame", and its collider goes to GameManager.
        GameObject victory = Make("VictoryZone", new Vector3(0, 0, 30), active: false);
        victory.AddComponent<BoxCollider>().Set("isTrigger", true);
        victory.AddComponent<WinConditionTrigger>().Set("endgame", Make("EndScreen", active: false));
        Make("GameManager").AddComponent<GameManager>().Set("winConditionTrigger", victory.GetComponent<Collider>(), "breakablesLeftUIText", bottles);

        GameObject witch = Make("Witch", new Vector3(-6, 2, 12));
        GameObject witchCanvas = Canvas("WitchCanvas", false);
        GameObject introBubble = Make("IntroBubble", new Vector3(0, 0, 2));
        Animator bubbleAnim = introBubble.AddComponent<Animator>();
        // The method names in these entries are plain strings, so the compiler does not check
        // them; renaming a target method breaks the entry without any build error.
        bubbleAnim.events.AddRange(new[] { ("Bubble", 1f, "FollowBubble"), ("Bubble", 2f, "StartGame") });
        GameObject menu = Make("Menu");
        Animator menuAnim = menu.AddComponent<Animator>();
        menuAnim.events.AddRange(new[] { ("IntroAnim", 1f, "MoveWitch"), ("IntroAnim", 2f, "StartBubble") });
        menu.AddComponent<UIManager>().anim = menuAnim;
        // C# evaluates arguments left to right, so the WitchHand object is made before the later
        // Find("WitchHand") call in the same argument list looks it up. WitchEyes and WitchHand
        // are children of the witch, placed at its origin.
        menu.AddComponent<CameraIntroEvents>().Set("witchTransform", witch.transform, "destinationTransform", Make("WitchDestination", new Vector3(-3, 2, 12)).transform,
            "witchEyesTransform", Make("WitchEyes", default, witch).transform, "destinationEyesTransform", Make("EyesDestination", new Vector3(-3, 3, 12)).transform,
            "witchAnimator", witch.AddComponent<Animator>(), "witchHandTransform", Make("WitchHand", default, witch).transform,
            "witchHandDestination", Make("HandDestination", new Vector3(-2, 2, 11)).transform, "witchHandAnimator", Find("WitchHand").AddComponent<Animator>(),
            "witchCanvas", witchCanvas, "Bubble", bubbleAnim);

        // This object is made without Make, so it has no parent, the default tag and position
        // zero. The RectTransform type replaces its plain Transform, and its TMP_Text is the one
        // passed to SpeechBubble as tmpText.
        GameObject speech = new GameObject("SpeechBubble", typeof(RectTransform), typeof(CanvasGroup), typeof(TMP_Text));
        Make("Voice", default, speech).AddComponent<AudioSource>();
        SpeechBubble bubbleSpeech = speech.AddComponent<SpeechBubble>().Set("tmpText", speech.GetComponent<TMP_Text>(), "witchTransform", witch.transform,
            "randomSpeech", new System.Collections.Generic.List<string> { "Hurry up, little bubble!", "Bring my bottles back!", "Soap makes you strong." });

        GameObject player = Make("Player", new Vector3(0, 0, -4), null, "Player");
        player.AddComponent<Rigidbody>();
        player.AddComponent<BoxCollider>().Set("center", new Vector3(0, 0.5f, 0));
        player.AddComponent<AudioSource>();
        // Make sets the parent before the local position. The pivot therefore sits at (0, 0.5, 1)
        // relative to the player, which puts it at (0, 0.5, -3) in the world.
        GameObject pivot = Make("Pivot", new Vector3(0, 0.5f, 1), player);
        pivot.AddComponent<AudioSource>();
        // The per-tier entries are held as object because their type is a non-public nested type
        // of PlayerStateManager.
        object[] tiers = new object[3];
        for (int i = 0; i < 3; i++)
        {
            // This makes Tier1, Tier2 and Tier3, and only Tier1 starts active. Later Find calls
            // for Tier2 and Tier3 match no active object and so fall back to these inactive ones
            // by name.
            GameObject model = Make("Tier" + (i + 1), default, player, active: i == 0);
            tiers[i] = Nested<PlayerStateManager>("Tier", "animator", model.AddComponent<Animator>(), "go", model);
        }
        foreach (string arm in new[] { "LeftArm", "RightArm" })
        {
            // The arms hang under Tier3, so they are active in the hierarchy only while that model
            // is. The left arm sits at x -0.6 and the right at x 0.6.
            GameObject go = Make(arm, new Vector3(arm == "LeftArm" ? -0.6f : 0.6f, 0.5f, 0), Find("Tier3"));
            go.AddComponent<BoxCollider>().Set("size", new Vector3(0.3f, 0.3f, 0.8f));
            go.AddComponent<ArmAttack>();
        }
        // GetComponent searches only the player object itself, so audioSource gets the player's
        // own AudioSource, not the pivot's or the footsteps'.
        PlayerStateManager state = player.AddComponent<PlayerStateManager>().Set("tier1", tiers[0], "tier2", tiers[1], "tier3", tiers[2],
            "audioSource", player.GetComponent<AudioSource>(), "mainUiManager", ui.GetComponent<MainUiManager>());
        // Type.GetField with only a name finds public fields only. Unlike Set, this loop needs the
        // four transition fields to be public. Each field gets its own ParticleSystem on a child
        // named after it.
        foreach (string t in new[] { "tier12", "tier21", "tier23", "tier32" })
        {
            typeof(PlayerStateManager).GetField(t).SetValue(state, Make(t, default, player).AddComponent<ParticleSystem>());
        }
        // The numbers are mass, max speed, jump force and acceleration. For example, tier 3 is
        // heavy (10) but fast (15) and jumps with 1500.
        player.AddComponent<PlayerMovement>().Set("moveAction", InputActionReference.Create(Move), "jumpAction", InputActionReference.Create(Jump),
            "attackAction", InputActionReference.Create(Attack), "tier1Settings", Settings(3, 8, 600, 100), "tier2Settings", Settings(5, 14, 1000, 120),
            "tier3Settings", Settings(10, 15, 1500, 80));
        // The bubble attack drives Tier2's animator and the melee attack drives Tier3's, and both
        // listen to the same Attack action.
        player.AddComponent<PlayerBubbleAttack>().Set("attackAction", InputActionReference.Create(Attack), "animator", Find("Tier2").GetComponent<Animator>(),
            "pivot", pivot.transform, "audioSource", pivot.GetComponent<AudioSource>());
        player.AddComponent<PlayerMeleeAttack>().Set("attackAction", InputActionReference.Create(Attack), "animator", Find("Tier3").GetComponent<Animator>());
        // AddComponent returns the AudioSource, and .gameObject leads back to the Footsteps object
        // so that PlayerFootsteps goes on that same child.
        Make("Footsteps", default, player).AddComponent<AudioSource>().gameObject.AddComponent<PlayerFootsteps>();
        introBubble.AddComponent<BubbleCamera>().Set("anim", bubbleAnim, "player", player, "cineCam", introCam, "cineCam2", bubbleCam,
            "endgame", victory, "BubbleBubbleCanvas", Canvas("BubbleCanvas", true), "UI", ui);

        // The projectile template starts inactive with a kinematic body. The Pool gets it as a
        // PoolItem with amount 2, marked expandable. Its Explosion effect is a separate inactive
        // object, not a child.
        GameObject prefab = Make("BubbleProjectile", active: false);
        prefab.tag = "BubbleProjectile";
        prefab.AddComponent<Rigidbody>().isKinematic = true;
        prefab.AddComponent<BoxCollider>().Set("center", new Vector3(0, 0.5f, 0));
        Make("Pop", default, prefab).AddComponent<AudioSource>().clip = new AudioClip { name = "Pop", length = 0.5f };
        prefab.AddComponent<BubbleProjectile>().explosionEffect = Make("Explosion", active: false).AddComponent<ParticleSystem>();
        // The pool and the listener must hold this same Event instance, since it is the only link
        // between onPoolReady and the listener's response.
        Event poolReady = ScriptableObject.CreateInstance<Event>();
        Make("Pool").AddComponent<Pool>().Set("onPoolReady", poolReady, "items", new System.Collections.Generic.List<PoolItem> { new PoolItem { prefab = prefab, amount = 2, expandable = true } });
        EventListener listener = Make("PoolListener").AddComponent<EventListener>();
        listener.gameEvent = poolReady;
        listener.response = new UnityEvent();
        // The lambda captures bubbleSpeech, so the line is said through the SpeechBubble built
        // above.
        listener.response.AddListener(() => bubbleSpeech.ForceSay("The bubbles are ready!"));

        // Soap2 leads to the second tier and leaves tier 3 locked; Soap3 leads to the third tier
        // and unlocks all three.
        Soap(Make("Soap2", new Vector3(4, 0, 0)), PlayerStateEnum.Second, false);
        Soap(Make("Soap3", new Vector3(-4, 0, 0)), PlayerStateEnum.Third, true);
        // Fan2 is made before the bottles because Bottle2 needs its reference. It starts off,
        // while Fan1 starts on and is tied to no bottle.
        Fan fan2 = Fan(Make("Fan2", new Vector3(-8, 0, 8)), false);
        Bottle(Make("Bottle1", new Vector3(3, 0, 6)), null);
        Bottle(Make("Bottle2", new Vector3(-3, 0, 6)), fan2);
        Fan(Make("Fan1", new Vector3(8, 0, 8)), true);
        GameObject crate = Make("Crate", new Vector3(8, 0, 5), null, "Dynamic");
        crate.AddComponent<Rigidbody>();
        crate.AddComponent<BoxCollider>().Set("center", new Vector3(0, 0.5f, 0));
        Platform();
        // Set returns the BoxCollider it was called on, so .gameObject gets back to the Pickup
        // object to add Collect.
        Make("Pickup", new Vector3(0, 0, 8)).AddComponent<BoxCollider>().Set("isTrigger", true).gameObject.AddComponent<Collect>();
        // Play runs only after all objects exist and every field is filled.
        World.Play();
    }

    /// <summary>
    /// Prefers an object with this exact name that is active in the hierarchy, then falls back to
    /// any object with that name, then to null. When names repeat, the earliest in World.Objects
    /// wins.
    /// </summary>
    public static GameObject Find(string name) =>
        World.Objects.Find(g => g.name == name && g.activeInHierarchy) ?? World.Objects.Find(g => g.name == name);

    /// <summary>
    /// The parent is set before the local position so the position is read relative to the parent.
    /// The active flag is set last.
    /// </summary>
    private static GameObject Make(string name, Vector3 position = default, GameObject parent = null, string tag = "Untagged", bool active = true)
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent?.transform);
        go.transform.localPosition = position;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The canvas starts inactive, and its WtchText gets the TMP_Text added on the same object.
    /// </summary>
    private static GameObject Canvas(string name, bool isBubble)
    {
        GameObject canvas = Make(name, active: false);
        canvas.AddComponent<WtchText>().Set("tmpText", canvas.AddComponent<TMP_Text>(), "isBubble", isBubble);
        return canvas;
    }

    /// <summary>
    /// Builds PlayerMovement's non-public nested TierMassSettings. The values are given in the same
    /// order as the parameters.
    /// </summary>
    private static object Settings(float mass, float maxSpeed, float jumpForce, float acceleration) =>
        Nested<PlayerMovement>("TierMassSettings", "mass", mass, "maxSpeed", maxSpeed, "jumpForce", jumpForce, "accelerationForce", acceleration);

    private static void Soap(GameObject soap, PlayerStateEnum tier, bool all)
    {
        soap.layer = LayerMask.NameToLayer("Soap");
        soap.AddComponent<BoxCollider>().isTrigger = true;
        // Tiers 1 and 2 are always unlocked here; the all flag controls only tier 3.
        soap.AddComponent<Soap>().Set("playerStateTransition", tier, "tier1unlocked", true, "tier2unlocked", true, "tier3unlocked", all);
    }

    private static void Bottle(GameObject bottle, Fan fan)
    {
        bottle.tag = "Breakable";
        bottle.AddComponent<BoxCollider>().Set("center", new Vector3(0, 0.5f, 0));
        // The broken version is an inactive child holding two piece objects, named after the
        // bottle, such as Bottle1Broken.
        GameObject broken = Make(bottle.name + "Broken", default, bottle, active: false);
        Make(bottle.name + "Piece1", default, broken);
        Make(bottle.name + "Piece2", default, broken);
        bottle.AddComponent<Breakable>().Set("brokenVersion", broken, "activateFan", fan);
        // This method adds no Rigidbody itself. The line needs one to be on the bottle already;
        // AddComponent also adds any type named by a RequireComponent attribute. Otherwise
        // GetComponent gives null and setting mass throws.
        bottle.GetComponent<Rigidbody>().mass = 3;
    }

    private static Fan Fan(GameObject fan, bool active)
    {
        // The center is 2.5 up and the height is 5, so the trigger reaches from the ground to y =
        // 5 over a 2 by 2 footprint.
        fan.AddComponent<BoxCollider>().Set("isTrigger", true, "center", new Vector3(0, 2.5f, 0), "size", new Vector3(2, 5, 2));
        // The particles child starts in the same on or off state as the fan.
        Make(fan.name + "Particles", default, fan, active: active).AddComponent<ParticleSystem>();
        return fan.AddComponent<Fan>().Set("active", active, "fanStrength", 30f);
    }

    private static void Platform()
    {
        GameObject platform = Make("Platform", new Vector3(10, 0.5f, 0));
        platform.AddComponent<BoxCollider>().Set("center", new Vector3(0, -0.25f, 0), "size", new Vector3(3, 0.5f, 3));
        // The array is created with the real nested Waypoint type, because FieldInfo.SetValue
        // rejects an object[] for a field typed as that array.
        Type waypoint = typeof(MovingPlatform).GetNestedType("Waypoint", BindingFlags.NonPublic);
        Array waypoints = Array.CreateInstance(waypoint, 2);
        waypoints.SetValue(Nested<MovingPlatform>("Waypoint", "transform", Make("PlatformA", new Vector3(10, 0.5f, 0)).transform, "waitTime", 1f), 0);
        // Point A matches the platform's own start at (10, 0.5, 0); point B lies 6 units further
        // along z. Each has a 1 second wait.
        waypoints.SetValue(Nested<MovingPlatform>("Waypoint", "transform", Make("PlatformB", new Vector3(10, 0.5f, 6)).transform, "waitTime", 1f), 1);
        platform.AddComponent<MovingPlatform>().Set("platformSpeed", 2f, "waypoints", waypoints);
    }

    /// <summary>
    /// Set reads the runtime type through GetType, so it fills the nested instance even though it
    /// is typed only as object here. Activator needs a parameterless constructor on that type.
    /// </summary>
    private static object Nested<TOwner>(string type, params object[] fields) =>
        Activator.CreateInstance(typeof(TOwner).GetNestedType(type, BindingFlags.NonPublic)).Set(fields);

    // What the inspector would hold: fields set by name, private ones too.
    private static T Set<T>(this T target, params object[] fields)
    {
        // Arguments come in name-value pairs. An odd count makes the last fields[i + 1] read throw
        // IndexOutOfRangeException.
        for (int i = 0; i < fields.Length; i += 2)
        {
            // A value of the wrong type makes SetValue throw ArgumentException.
            Field(target.GetType(), (string)fields[i]).SetValue(target, fields[i + 1]);
        }
        // Returning the target lets calls chain, and a caller can keep the component in one
        // expression, as the Fan helper does.
        return target;
    }

    /// <summary>
    /// GetField on a derived type does not return private fields declared in a base class, so the
    /// lookup walks BaseType. A name found nowhere ends in a call on a null type, which throws
    /// NullReferenceException.
    /// </summary>
    private static FieldInfo Field(Type type, string name) =>
        type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) ?? Field(type.BaseType, name);
}
