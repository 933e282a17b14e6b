/*
 * Shows the tier UI object matching the given player state and hides the other two; an undefined
 * state value hides all three.
 */
using UnityEngine;

public class MainUiManager : MonoBehaviour
{
    [SerializeField] private GameObject tier1Ui;
    [SerializeField] private GameObject tier2Ui;
    [SerializeField] private GameObject tier3Ui;

    public void SetPlayerUi(PlayerStateEnum state)
    {
        tier1Ui.SetActive(state == PlayerStateEnum.First);
        tier2Ui.SetActive(state == PlayerStateEnum.Second);
        tier3Ui.SetActive(state == PlayerStateEnum.Third);
    }
}
