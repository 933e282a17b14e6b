/*
 * Types queued lines into a TextMeshPro text one letter at a time. On enable it queues a fixed set
 * of lines chosen by isBubble, and each line is shown in turn with a pause after it. Once the
 * queue empties, the object deactivates itself two seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using KBCore.Refs;
using PrimeTween;
using UnityEngine;

public class WtchText : MonoBehaviour
{
    [SerializeField]
    private TMPro.TMP_Text tmpText;
    
    [Header("Settings")]
    [SerializeField, Min(0)] private float letterDelay = .05f;
    [SerializeField, Min(0)] private float fadeoutDelay = 5f;
    [SerializeField, Min(0)] private float fadeoutDuration = 0.5f;
    [SerializeField] private Vector4 padding = new Vector4(50, 50, 50, 50);
    [TextArea(3, 5), SerializeField] private List<string> randomSpeech = new();
    [SerializeField] private FloatRange randomSpeechDelayRange = new FloatRange(10, 30);
    
    [Header("Refs")]
    [SerializeField] private Transform witchTransform;
    

    
    private readonly Queue<string> sentencesQueue = new Queue<string>();
    private int letterIndex = 0;
    /// <summary>
    /// Selects which of the two fixed line sets OnEnable queues.
    /// </summary>
    public bool isBubble;
    private Coroutine sayCoroutine;

    private float nextRandomBubbleTime;

    private void OnValidate() => this.ValidateRefs();
    
    private void OnEnable()
    {
        if (isBubble)
        {
            Say("Ah, I got kicked out! I have to go back to my mother ");
            Say("after all, we are essential ingredients of SOUP");
            Say("I have to help my mom ");
            Say("and bring my bottled brothers back to the cauldron!");
            Say("I'm too small, I have to soap myself to gain weight");
        }
        else
        {
        Say("My precious Bubbles");
        Say("Tiny bubbles, glowing bright, " );
        Say("show me your strength, your power, your light. "  );
        Say("Infuse this brew with mystic might, " );
            Say("and grant my wish with your bubbling flight.");
        }
    }

    /// <summary>
    /// Stops any running typing and types the given text directly, without adding it to the queue.
    /// </summary>
    public void ForceSay(string text)
    {
        StopAllCoroutines();
        tmpText.text = "";
        sayCoroutine = StartCoroutine(ESay(text));
    }

    /// <summary>
    /// Only a call made while idle starts typing; later calls just queue, and the running coroutine
    /// picks those lines up when it finishes.
    /// </summary>
    public void Say(string text)
    {
        sentencesQueue.Enqueue(text);
        if (sayCoroutine != null)
        {
            return;
        }
        
        tmpText.text = "";
        sayCoroutine = StartCoroutine(ESay());
    }


    IEnumerator ESay()
    {
        // Peek rather than dequeue, so the line stays queued while it is being typed.
        string textToDisplay = sentencesQueue.Peek();
        
        yield return ESay(textToDisplay);
    }
    
    IEnumerator ESay(string textToDisplay)
    {
        letterIndex = 0;
        
        
        // The inclusive bound lets the full text appear; for example, "Hi" shows "", "H", then
        // "Hi" over three delays.
        while (letterIndex <= textToDisplay.Length)
        {
            tmpText.text = textToDisplay.Substring(0, letterIndex);
            letterIndex++;
            yield return new WaitForSeconds(letterDelay);

        }
        // The typed line is removed before the pause, so the count check below sees only the lines
        // still waiting.
        sentencesQueue.TryDequeue(out _);
        
        yield return new WaitForSeconds(fadeoutDelay);
        
        if (sentencesQueue.Count > 0)
        {
            // The next line runs as a new coroutine and sayCoroutine points at it, which keeps Say
            // from starting a second one.
            sayCoroutine = StartCoroutine(ESay());
            yield break;
        }

        nextRandomBubbleTime = Time.time + randomSpeechDelayRange.RandomValueInRange;
        sayCoroutine = null;
        yield return new WaitForSeconds(2);
        // Deactivating also ends this coroutine, and the next OnEnable queues the lines again.
        gameObject.SetActive(false);
    }
}
