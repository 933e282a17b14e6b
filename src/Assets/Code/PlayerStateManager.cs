/*
 * Switches the player between three tier forms, each a GameObject with its own Animator. Number
 * keys request a tier, gated by the global unlock flags, and other code can call SetTier. SetTier
 * plays a sound and a transition effect, then after a delay SetStateReal records the state in
 * GameManager, updates the UI, shows only the chosen tier and raises OnTierChanged.
 */
using System;
using System.Collections;
using UnityEngine;

public class PlayerStateManager : MonoBehaviour
{
    [Header("Refs")]
    [SerializeField] private Tier tier1;
    [SerializeField] private Tier tier2;
    [SerializeField] private Tier tier3;
    
    [SerializeField, Min(0)] private float bubblePower;
    
    [Header("Transitions")]
    public ParticleSystem tier23;

    public ParticleSystem tier32;

    public ParticleSystem tier21;
    public ParticleSystem tier12;
    
    [Header("Stats")]
    [SerializeField, Min(0)] private float maxBubblePower = 100;
    [SerializeField, Min(0)] private float tier2Threshold = 25f;
    [SerializeField, Min(0)] private float tier3Threshold = 75f;

    [Header("Other")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] MainUiManager mainUiManager;

    /// <summary>
    /// It starts with an empty handler, so Invoke needs no null check when nothing has subscribed.
    /// </summary>
    public event Action<PlayerStateEnum, Animator> OnTierChanged = (_, _) => { };

    /// <summary>
    /// Keeps tier2Threshold no higher than tier3Threshold in the Inspector, so 80 and 75 becomes 75
    /// and 75.
    /// </summary>
    private void OnValidate()
    {
        if (tier2Threshold > tier3Threshold)
        {
            tier2Threshold = tier3Threshold;
        }
    }
    

    private bool canChangeState = true;
    private PlayerStateEnum prevState;
    
    private void Start()
    {
        // With noAnimations set, the sound, the effect, the delay and the same-state check are all
        // skipped, so the first tier is applied even if GameManager already reports it.
        SetTier(PlayerStateEnum.First,true);
        prevState = PlayerStateEnum.First;
    }

    /// <summary>
    /// Key 1 is always allowed, but keys 2 and 3 work only once their tier is unlocked, and only
    /// one key is handled per frame.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            SetTier(PlayerStateEnum.First);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2) && GameManager.Tier2Unlocked)
        {
            SetTier(PlayerStateEnum.Second);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3) && GameManager.Tier3Unlocked)
        {
            SetTier(PlayerStateEnum.Third);
        }
    }


    public void SetTier(PlayerStateEnum state, bool noAnimations = false)
    {
        if (noAnimations)
        {
            SetStateReal(state);
            return;
        }
        
        // GameManager's state changes only when the delayed switch runs, so this check uses the
        // state from before any pending transition.
        PlayerStateEnum current = GameManager.PlayerState;
        if (current == state) return;
        audioSource.Play();
        canChangeState = false;
        // Going to First is immediate, and so is Third to Second. First to Second waits 0.7 s, and
        // any move to Third plays tier23 and waits 0.95 s.
        switch (state)
        {
            case PlayerStateEnum.First:
                
                if (current == PlayerStateEnum.Third)
                {
                    tier32.Play();
                }
                else
                {
                    tier21.Play();
                }
                StartCoroutine(SetStateRealEnum(state, 0));
                break;
            case PlayerStateEnum.Second:
                if (current == PlayerStateEnum.Third)
                {
                    tier32.Play();
                    StartCoroutine(SetStateRealEnum(state, 0));
                }
                else
                {
                    tier12.Play();
                    StartCoroutine(SetStateRealEnum(state, 0.7f));
                }

                break;
            case PlayerStateEnum.Third:
                
                tier23.Play();
                StartCoroutine(SetStateRealEnum(state, 0.95f));
                
                break;
        }
    }

    /// <summary>
    /// Delays the real switch so that the transition effect can play first.
    /// </summary>
    private IEnumerator SetStateRealEnum(PlayerStateEnum state, float secondsDelay)
    {
        yield return new WaitForSeconds(secondsDelay);
        SetStateReal(state);
    }        
    
    private void SetStateReal(PlayerStateEnum state)
    {
        GameManager.ChangePlayerState(state);
        mainUiManager.SetPlayerUi(state);
        canChangeState = true;

        // Exactly one tier object is left active. A value outside the three tiers throws only
        // after GameManager and the UI have already been updated.
        switch (state)
        {
            case PlayerStateEnum.First:
                tier1.go.SetActive(true);
                tier2.go.SetActive(false);
                tier3.go.SetActive(false);
                OnTierChanged.Invoke(PlayerStateEnum.First, tier1.animator);
                break;

            case PlayerStateEnum.Second:
                tier1.go.SetActive(false);
                tier2.go.SetActive(true);
                tier3.go.SetActive(false);
                OnTierChanged.Invoke(PlayerStateEnum.Second, tier2.animator);
                break;

            case PlayerStateEnum.Third:
                tier1.go.SetActive(false);
                tier2.go.SetActive(false);
                tier3.go.SetActive(true);
                OnTierChanged.Invoke(PlayerStateEnum.Third, tier3.animator);
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }
    }

    /// <summary>
    /// Pairs a tier's Animator, which is passed out through OnTierChanged, with the GameObject that
    /// gets shown or hidden.
    /// </summary>
    [Serializable]
    private struct Tier
    {
        public Animator animator;
        public GameObject go;
    }
}
