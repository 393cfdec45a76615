/*
 * A plain record of one queued flow particle: its start, its two targets in order, and its colour,
 * all set by the constructor.
 */
using UnityEngine;

//排队中的经验流动粒子
public class EconomyFlowEffect
{
    public Vector3 startPosition;
    public Vector3 targetPosition1;
    public Vector3 targetPosition2;
    public Color color;

    public EconomyFlowEffect(Vector3 startPosition, Vector3 targetPosition1, Vector3 targetPosition2, Color color)
    {
        this.startPosition = startPosition;
        this.targetPosition1 = targetPosition1;
        this.targetPosition2 = targetPosition2;
        this.color = color;
    }
}
