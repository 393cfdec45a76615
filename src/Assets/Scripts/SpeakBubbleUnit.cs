/*
 * Shows one dialogue line in a bubble: StartAnimation loads text, colours and timing from a
 * MapStorySentence and starts the clock t, and Update calls CheckAnimation each frame while the
 * scene is playing or playing_story and the line is a real sentence. CheckAnimation moves t
 * through a timeline: slide in from the left while t is negative, type out speaker and sentence,
 * hold, slide right for one second, then destroy. Awake caches the components StartAnimation uses.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeakBubbleUnit : MonoBehaviour {

    public GameObject speaker;
    public GameObject sentence;
    public GameObject hint;
    [SerializeField]
    private GameObject fix1;
    [SerializeField]
    private GameObject fix2;

    private Image backgroundImage;
    private Text speakerText;
    public Text sentenceText;

    private string fullSpeakerStr;
    public string fullStr;

    public int speed;

    private int speakerSpeed;

    private int waitMS;

    public int sentenceType;

    public float textFlowTime;

    public float totalTime;

    public float t;

    private bool isAnimationStart;

    bool isManualSentence;

    public bool hasClickManualComplete;

    public Vector3 startPosition = Vector3.zero;

    public bool hasDead;

    public int currentLine;

    public int displaySide;

	// Use this for initialization
	private void Awake () {
        speakerText = speaker.GetComponent<Text>();
        sentenceText = sentence.GetComponent<Text>();
        backgroundImage = this.GetComponent<Image>();
	}

    // Update is called once per frame
    void Update()
    {
        if (isAnimationStart
            && (
            GameStatus.CurrentSceneState == SceneState.playing ||
            GameStatus.CurrentSceneState == SceneState.playing_story))
        {
            if (sentenceType == (int) SentenceDisplayType.real_sentences)
            {
                CheckAnimation();
            }
        }
    }

    public void StartAnimation(MapStorySentence mss)
    {
        backgroundImage.color = Color.white;
        speakerText.color = mss.speakerFontColor;
        sentenceText.color = mss.sentenceFontColor;
        speakerText.text = mss.speaker;

        fullSpeakerStr = mss.speaker;

        this.fullStr = mss.Sentence;
        this.sentenceText.text = "";

        this.speed = mss.msPerWord;

        this.waitMS = mss.msAfterSentence;

        this.sentenceType = mss.sentenceType;

        // Seconds to type the whole sentence, e.g. 50 ms per character and 20 characters give 1.0
        // s; with msAfterSentence 2000 the next line makes totalTime 3.0 s.
        textFlowTime = this.speed * 0.001f * fullStr.Length;

        totalTime = this.waitMS * 0.001f + textFlowTime;

        this.t = -GameSlot.bubbleShiftInTime;

        if (sentenceType == (int)SentenceDisplayType.real_sentences)
        {
            speakerText.text = "";
            // Real sentences ignore the shift-in time above and start 1.5 s early, which puts the
            // bubble at x = -1500 on the first frame.
            t = -1.5f;
            // Milliseconds per speaker character, chosen so the name finishes in the same
            // textFlowTime as the sentence: 1.0 s over a 3-character name gives 333.
            speakerSpeed = Mathf.RoundToInt(textFlowTime * 1000f / fullSpeakerStr.Length);
        }

        isManualSentence = GameSlot.IsRealManualRead; 

        startPosition = this.transform.localPosition;

        currentLine = 1;

        if(mss.diaBoxType <= 2)
        {
            displaySide = 1;
        } else
        {
            displaySide = -1;
        }

        this.isAnimationStart = true;
    }

    public void CheckAnimation()
    {
        if(sentenceType == (int)SentenceDisplayType.real_sentences)
        {
            t += Time.deltaTime;

            // Added once per frame with no deltaTime scaling, so it moves the timeline forward
            // faster.
            t += GameSlot.RealReadRushPower;

            if (t < 0)
            {
                fix1.transform.localScale = new Vector3(0f, 0f, 1f);
                fix2.transform.localScale = new Vector3(0f, 0f, 1f);

                fix1.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                fix2.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
            } else if(t >= 0f && t <= 1f)
            {
                // Scale is set only inside this window, so after t = 1 the pieces keep what they
                // reached; if textFlowTime exceeds 1 s that is less than full size.
                fix1.transform.localScale = new Vector3(Mathf.Min(1f, t / textFlowTime), Mathf.Min(1f, t / textFlowTime), 1f);
                fix2.transform.localScale = new Vector3(Mathf.Min(1f, t / textFlowTime), Mathf.Min(1f, t / textFlowTime), 1f);
                fix2.transform.localRotation = Quaternion.Euler(0f, 0f, (90f - t * 90f));
            } else if(t > 1f)
            {
                fix1.transform.localRotation = Quaternion.Euler(0f, 0f, t * 90f);
            }


            if (t < 0)
            {
                transform.localPosition = new Vector3(t * 1000f, 0, 0);
                return;
            }

            if (t < textFlowTime)
            {
                transform.localPosition = new Vector3(0, 0, 0);
                // Characters shown is t divided by the per-character time, rounded up and capped
                // at the string length; at t = 0.52 with 333 ms per speaker character and 50 ms
                // per sentence character that is 2 and 11.
                speakerText.text = fullSpeakerStr.Substring(0, Mathf.Min(fullSpeakerStr.Length, Mathf.CeilToInt(t / (speakerSpeed * 0.001f))));
                sentenceText.text = fullStr.Substring(0, Mathf.Min(fullStr.Length, Mathf.CeilToInt(t / (speed * 0.001f))));
            }
            else if (t < this.totalTime)
            {
                return;
            }
            else if (t < this.totalTime + 1f)
            {
                // The offset equals t - totalTime, so the bubble moves from x = 0 to x = 1000
                // during the last second.
                transform.localPosition = new Vector3((t - (textFlowTime + waitMS * 0.001f)) * 1000f, 0, 0);
                return;
            }
            else 
            {
                transform.localScale = new Vector3(0f, 0f, 0f);
                this.hasDead = true;
                Destroy(gameObject);
            }
        }
    }
}
