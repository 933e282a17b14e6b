/*
 * Starts the game by playing the IntroAnim animator state, or quits the application.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public Animator anim;
    public void StartGame()
    {

        anim.Play("IntroAnim");
        
    }


    public void QuitGame()
    {
        Application.Quit();
    }
}
