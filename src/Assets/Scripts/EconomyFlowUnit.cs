/*
 * Moves a particle towards targetPosition1 for about half a second, then towards targetPosition2
 * for about half a second, and then destroys it. Both targets must be set before StartAnimation
 * starts the coroutine.
 */
using System.Collections;
using UnityEngine;

//经验流动粒子：先飞到targetPosition1，再飞到targetPosition2，然后消失
public class EconomyFlowUnit : MonoBehaviour
{
    public Vector3 targetPosition1;
    public Vector3 targetPosition2;

    public void StartAnimation()
    {
        StartCoroutine(FlowCR());
    }

    IEnumerator FlowCR()
    {
        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            // Each frame covers 10*deltaTime of the remaining distance, capped at all of it, so
            // the particle eases in; at 60 fps that is a sixth per frame.
            transform.localPosition = Vector3.Lerp(transform.localPosition, targetPosition1, Mathf.Min(1, 10 * Time.deltaTime));
            yield return 0;
        }
        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, targetPosition2, Mathf.Min(1, 10 * Time.deltaTime));
            yield return 0;
        }
        Destroy(gameObject);
    }
}
