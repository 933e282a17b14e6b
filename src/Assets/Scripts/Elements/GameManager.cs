/*
 * Holds the global game state as statics: player tier, game phase and tier-unlock flags. A scene
 * instance tracks how many Breakable objects remain. Awake resets the statics, counts the
 * Breakables and hides the win trigger. Each break lowers the count through the property, which
 * updates the on-screen number and enables the win trigger once the count reaches zero or below.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{

    public static PlayerStateEnum PlayerState;
    public static GameManager Instance { get; private set; }
    public static bool Tier1Unlocked;
    public static bool Tier2Unlocked;
    public static bool Tier3Unlocked;
    public static bool LockTier3;
    public static bool AllTiersUnlocked;
    public static GameStateEnum GameState = GameStateEnum.Game;

    [SerializeField] private Collider winConditionTrigger;
    [SerializeField] private TMP_Text breakablesLeftUIText;

    private int breakableBottlesLeft;
    public int BreakableBottlesLeft
    {
        get
        {
            return breakableBottlesLeft;
        }

        // Every write refreshes the UI text, so breakablesLeftUIText must be assigned before Awake
        // first sets the count.
        set
        {
            breakableBottlesLeft = value;
            breakablesLeftUIText.text = breakableBottlesLeft.ToString();
            if (breakableBottlesLeft <= 0)
            {
                winConditionTrigger.enabled = true;
            }
        }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(this);
        }

        DontDestroyOnLoad(gameObject);
        PlayerState = PlayerStateEnum.First;
        GameState = GameStateEnum.MainMenu;
        Tier1Unlocked = false;
        Tier2Unlocked = false;
        Tier3Unlocked = false;
        LockTier3 = false;
        winConditionTrigger.enabled = false;
        // FindObjectsByType skips inactive objects by default, so only active Breakables are
        // counted.
        BreakableBottlesLeft = FindObjectsByType<Breakable>(FindObjectsSortMode.None).Length;
        AllTiersUnlocked = false;
    }

    public static void StartGame()
    {
        GameState = GameStateEnum.Game;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    public static void ChangePlayerState(PlayerStateEnum newState)
    {
        PlayerState = newState;
    }

    public static PlayerStateEnum GetPlayerState()
    {
        return PlayerState;
    }
}
