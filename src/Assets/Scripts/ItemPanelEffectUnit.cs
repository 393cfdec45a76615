/*
 * Expanding, fading image effect that destroys itself. Start sets the end targets, and
 * StartAnimation sizes it and starts the animation. Each frame the scale grows by scaleSpeed and
 * the alpha drops by colorSpeed per second, with a full turn per second when intensity is above 1.
 * It is destroyed once the x scale reaches 5 and the alpha is at or below 0.02.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPanelEffectUnit : MonoBehaviour {
    public float intensity = 1;
    public float scaleSpeed = 20;
    public float colorSpeed = 1;
    public Image img;
    public Vector3 targetScale;
    public Color targetColor;
    bool animationStart;
    float t;
    void Start()
    {
        img = GetComponent<Image>();
        targetScale = new Vector3(5, 5, 1);
        targetColor = new Color(1, 1, 1, 0.02f);
    }
    void Update()
    {
        CheckAnimation();
    }
    void CheckAnimation() {
        if (animationStart == true) {
            t += Time.deltaTime;
            transform.localScale = new Vector3(transform.localScale.x + scaleSpeed * Time.deltaTime, transform.localScale.y + scaleSpeed * Time.deltaTime, 1);
            if (intensity > 1) {
                transform.localRotation = Quaternion.Euler(0, 0, t * 360);
            }
            img.color = new Color(img.color.r, img.color.g, img.color.b, img.color.a - colorSpeed * Time.deltaTime);
            if (transform.localScale.x >= targetScale.x && img.color.a <= targetColor.a) {
                Destroy(gameObject);
            }
        }
    }
    public void StartAnimation() {
        t = 0;
        // Below 0.99, intensity shrinks the 128-unit base size. Example: 0.5 gives 64.
        if (intensity < 0.99f) {
            GetComponent<RectTransform>().sizeDelta = new Vector2(128 * intensity, 128 * intensity);
        }
        animationStart = true;
    }
}
