using System.Collections;
using System.Collections.Generic;
using System.Linq;
using KBCore.Refs;
using PrimeTween;
using UnityEngine;

public class SpeechBubble : MonoBehaviour
{
    [SerializeField] private TMPro.TMP_Text tmpText;
    
    [Header("Settings")]
    [SerializeField, Min(0)] private float letterDelay = .05f;
    [SerializeField, Min(0)] private float fadeoutDelay = 5f;
    [SerializeField, Min(0)] private float fadeoutDuration = 0.5f;
    [SerializeField] private Vector4 padding = new Vector4(50, 50, 50, 50);
    [TextArea(3, 5), SerializeField] private List<string> randomSpeech = new();
    [SerializeField] private FloatRange randomSpeechDelayRange = new FloatRange(10, 30);
    
    [Header("Refs")]
    [SerializeField, Self] private CanvasGroup canvasGroup;
    [SerializeField] private Transform witchTransform;
    [SerializeField, Child] private AudioSource audioSource;
    
    
    private readonly Queue<string> sentencesQueue = new Queue<string>();
    private int letterIndex = 0;
    
    private Coroutine sayCoroutine;

    private float nextRandomBubbleTime;

    private void OnValidate() => this.ValidateRefs();

    private void OnEnable()
    {
        canvasGroup.alpha = 0f;
        
        nextRandomBubbleTime = Time.time + Random.Range(randomSpeechDelayRange.min, randomSpeechDelayRange.max);
    }

    private void OnDisable()
    {
        // Clearing the handle lets Update and Say start speech again after re-enabling.
        sentencesQueue.Clear();
        sayCoroutine = null;
    }

    void Update()
    {
        PositionBubble();

        if (randomSpeech.Count == 0) return;
        
        // Random lines start only while nothing is being said.
        if (sayCoroutine == null && Time.time > nextRandomBubbleTime)
        {
            Say(randomSpeech[Random.Range(0,randomSpeech.Count)]);
        }
    }
    
    public void ForceSay(string text)
    {
        // Cuts off the current sentence; the forced text is not queued, yet finishing it dequeues
        // the head of the queue.
        StopAllCoroutines();
        tmpText.text = "";
        sayCoroutine = StartCoroutine(ESay(text));
    }

    public void Say(string text)
    {
        sentencesQueue.Enqueue(text);
        // A running sentence chains to queued ones when it ends.
        if (sayCoroutine != null)
        {
            return;
        }
        
        tmpText.text = "";
        sayCoroutine = StartCoroutine(ESay());
    }


    IEnumerator ESay()
    {
        // Peek, not Dequeue: the sentence stays at the head until fully typed, so the count check
        // after it sees only later sentences.
        string textToDisplay = sentencesQueue.Peek();
        
        yield return ESay(textToDisplay);
    }
    
    IEnumerator ESay(string textToDisplay)
    {
        letterIndex = 0;
        
        canvasGroup.alpha = 1;
        
        audioSource?.Play();
        
        // The <= makes the last pass show the whole string: "Hi" shows "", "H", "Hi", with three
        // waits of letterDelay.
        while (letterIndex <= textToDisplay.Length)
        {
            tmpText.text = textToDisplay.Substring(0, letterIndex);
            letterIndex++;
            yield return new WaitForSeconds(letterDelay);

        }
        audioSource?.Stop();
        sentencesQueue.TryDequeue(out _);
        
        // This pause also separates queued sentences.
        yield return new WaitForSeconds(fadeoutDelay);
        
        if (sentencesQueue.Count > 0)
        {
            // A new coroutine takes over, so sayCoroutine stays non-null until the queue is empty.
            sayCoroutine = StartCoroutine(ESay());
            yield break;
        }
        
        Tween.Alpha(canvasGroup, 0, fadeoutDuration);
        nextRandomBubbleTime = Time.time + randomSpeechDelayRange.RandomValueInRange;
        sayCoroutine = null;
    }

    void PositionBubble()
    {
        // posizione della strega in screen point, come se fosse uno schermo sovrimposto allo schermo dove giochiamo.
        // adesso start da 0, 0 in basso a sinistra e arriva a quanto è la dimensione dello schermo.
        Vector3 screenPos = Camera.main.WorldToScreenPoint(witchTransform.position);

        // dimensione dello schermo, serve per capire meglio la posizione relativa della strega nella window.
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;

        // calcoliamo quanto dista la witch a dx, sx, dw
        // se distanza a dx è < distanza a sx allora comparirà il baloon a dx della witch e vice versa per sx
        // se distanza dal alto è < dal basso allora il baloon apparirà sopra
        float totaldistxleft = screenPos.x;
        float totaldistxright = screenWidth - screenPos.x;
        float totaldistytop = screenHeight - screenPos.y;
        float totaldistybottom = screenPos.y;

        // le poszioni della witch possono anche eccedere il range nello schermo quindi facciamo un clamp di ciò
        screenPos.x = Mathf.Clamp(screenPos.x, 0, screenWidth);
        screenPos.y = Mathf.Clamp(screenPos.y, 0, screenHeight);

        // calcoliamo la posizione della witch in termini relativi, dove uno è il max e zero il minimo
        // questo serve perchè primo, vogliamo il pivot del baloon in relazione con la posizione della witch
        // secondo, serve ad aggiustare la posizione in generale in modo che quando la witch è al bordo, il baloon non vada fuori dallo screen 
        Vector2 witchScreenPosRelative = new Vector2(screenPos.x / screenWidth, screenPos.y / screenHeight);

        // get dal component rect transform del game object
        // questa parte serve perchè posizione all'interno dello schermo di un objetto è relativa "all'offset" del suo rect transform
        // method solo per cast. in unity puoi avere una reference con il tipo tranform di un oggettom ma se dietro c'è un rect transfomr anzichè un normal transfomr 
        // allora c'è differenza nel comportamento durante i calcoli. quindi per piacere del compilatore facciamo un cast di ciò

        RectTransform rect = (RectTransform)transform;
        // il method pivot permette di offsettare la final position di un rect, in  relazione alla sua posizione originale
        // è come dire che rect può spawnare a destra del suo center al punto 0.25, 0.75 del suo "rect"
        // vogliamo aggiustare il pivot alla witch
        if (totaldistxleft <= totaldistxright && totaldistxleft <= totaldistytop && totaldistxleft <= totaldistybottom)
        {
            rect.pivot = new Vector2(0, witchScreenPosRelative.y);
            // Lerp runs from +padding.y with the witch at the bottom to −padding.y at the top:
            // with padding 50 and the witch mid-height, no offset.
            transform.position = new Vector3(0 + padding.x, screenPos.y + Mathf.Lerp(padding.y, -padding.y, witchScreenPosRelative.y), 0);
        }
        else if (totaldistxright <= totaldistxleft && totaldistxright <= totaldistytop && totaldistxright <= totaldistybottom)
        {
            rect.pivot = new Vector2(1, witchScreenPosRelative.y);
            transform.position = new Vector3(screenWidth - padding.z, screenPos.y + Mathf.Lerp(padding.y, -padding.y, witchScreenPosRelative.y), 0);
        }
        else if (totaldistytop <= totaldistxleft && totaldistytop <= totaldistxright && totaldistytop <= totaldistybottom)
        {
            rect.pivot = new Vector2(witchScreenPosRelative.x, 1);
            transform.position = new Vector3(screenPos.x + Mathf.Lerp(padding.x, -padding.x, witchScreenPosRelative.x), screenHeight - padding.w, 0);
        }
        else
        {
            rect.pivot = new Vector2(witchScreenPosRelative.x, 0);
            // The bottom edge adds 20 extra to the left-side offset.
            transform.position = new Vector3(screenPos.x + Mathf.Lerp(padding.x + 20f, -padding.x, witchScreenPosRelative.x), 0 + padding.y, 0);
        }
    }
}
